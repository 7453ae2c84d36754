/*
 * Pools runner objects in 15 queues by type index, valid from 0 to 14. Get returns the oldest
 * queued object, or null and adds one to that index's counter, which starts at 1 and is read by
 * GetIndice. For example, after two empty Gets the counter reads 3.
 */
using System.Collections;
using UnityEngine;

public class GestorObjetosRunner {
	
	Queue[] objetosRunner = new Queue[15];
	int[] numObjetos = new int[15];
	
	public GestorObjetosRunner ()
	{
		for (int i=0; i<objetosRunner.Length; i++) {
			objetosRunner [i] = new Queue ();
			numObjetos[i] = 1;
		}

	}
	
	public GameObject Get (int index)
	{
		if (objetosRunner [index].Count > 0) {
			return (GameObject)objetosRunner [index].Dequeue ();
		} else {
			numObjetos[index]++;
			return null;
		}
	}
	
	public void Add (int index, GameObject obj)
	{
		objetosRunner [index].Enqueue (obj);
	}

	public int GetIndice (int index) {
		return numObjetos [index];
	}
	
}
