/*
 * Keeps four separate pools of reusable classroom objects: bombs, normal boxes, bomb boxes and
 * coin boxes. Each Add puts an object at the back of its own queue, and each Get takes the oldest
 * one or returns null when the queue is empty, leaving creation to the caller. Nothing checks for
 * duplicates or object type, so an object added twice comes back twice.
 */
using System.Collections;
using UnityEngine;

public class GestorObjetosClassRoom {


	Queue colaLibreBombas = new Queue ();
	Queue colaLibreCajas = new Queue ();
	Queue colaLibreCajasBombas = new Queue ();
	Queue colaLibreCajasMonedas = new Queue ();
	
	public GestorObjetosClassRoom ()
	{
		
	}
	
	public GameObject GetBomba ()
	{
		if (colaLibreBombas.Count > 0) {
			return (GameObject)colaLibreBombas.Dequeue ();
		} else
			return null;
	}
	
	public void AddBomba (GameObject obj)
	{
		colaLibreBombas.Enqueue (obj);
	}
	


	public GameObject GetCajaNormal ()
	{
		if (colaLibreCajas.Count > 0) {
			return (GameObject)colaLibreCajas.Dequeue ();
		} else
			return null;
	}
	
	public void AddCajaNormal (GameObject obj)
	{
		colaLibreCajas.Enqueue (obj);
	}


	
	public GameObject GetCajaBomba ()
	{
		if (colaLibreCajasBombas.Count > 0) {
			return (GameObject)colaLibreCajasBombas.Dequeue ();
		} else
			return null;
	}
	
	public void AddCajaBomba (GameObject obj)
	{
		colaLibreCajasBombas.Enqueue (obj);
	}


	
	public GameObject GetCajaMoneda ()
	{
		if (colaLibreCajasMonedas.Count > 0) {
			return (GameObject)colaLibreCajasMonedas.Dequeue ();
		} else
			return null;
	}
	
	public void AddCajaMoneda (GameObject obj)
	{
		colaLibreCajasMonedas.Enqueue (obj);
	}


}
