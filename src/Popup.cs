/*
 * Shows a modal window with its backdrop and, for tipo 0, the play-ranking question. The visible
 * flag turns a repeated Mostrar or Ocultar into a no-op.
 */
using UnityEngine;

public class Popup : MonoBehaviour {
	public GameObject ventana;
	public GameObject degradado;
	public GameObject preguntarPlayRanking;

	bool visible;

	public void Mostrar(int tipo) {
		if(!visible) {
			ventana.transform.parent.gameObject.SetActive(true);
			ventana.SetActive(true);
			degradado.SetActive(true);
			switch(tipo) {
				case 0:
					preguntarPlayRanking.SetActive(true);
					Debug.Log("ENTRA");
					break;
			}
			visible = true;
		}
	}

	public void Ocultar() {
		if(visible) {
			// Hiding deactivates the window's parent, and ventana itself stays active.
			ventana.transform.parent.gameObject.SetActive(false);
			preguntarPlayRanking.SetActive(false);
			degradado.SetActive(false);
			visible = false;
		}
	}
}
