/*
 * Opens and closes the ranking pop-up, resetting the shared overlay through Degradado.Ini before
 * showing it.
 */
using UnityEngine;

public class MenuEmergenteRanking : MonoBehaviour {

	public GameObject degradado;
	public GameObject menuRanking;

	public void PlayMenuRanking() {
		Degradado.Ini (degradado);
		Degradado.Mostrar ();
		menuRanking.SetActive (true);
	}
	
	public void HideMenuRanking() {
		Degradado.Ocultar ();
		menuRanking.SetActive (false);
	}
}
