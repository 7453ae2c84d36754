/*
 * A static show/hide switch for one shared overlay object. Ini stores the object and clears the
 * shown flag, Mostrar activates it only when initialized and not already shown, and Ocultar
 * deactivates it only while shown; a mismatched call logs instead.
 */
using UnityEngine;

public class Degradado {

	private static bool ini = false;
	private static bool activa;
	private static GameObject ventEmergente;
	
	public static void Ini(GameObject v) {
		activa = false;
		
		if (v != null) {
			ini = true;
			ventEmergente = v;
		}
	}
	
	public static void Mostrar() {
		if (ini == true && activa == false) {
			activa = true;
			ventEmergente.SetActive (true);
		} else {
			Debug.Log ("ERROR INTERNO: Ventana Emergente ya activada! " + ini);
		}
	}
	
	public static void Ocultar() {
		if (activa == true) {
			activa = false;
			ventEmergente.SetActive (false);
		} else {
			Debug.Log ("ERROR INTERNO: Ventana Emergente no activada! " + ini);
		}
	}
}
