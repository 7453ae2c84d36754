/*
 * While a collider tagged ComponentePlayer is inside this trigger, its model is hidden through
 * that object's ItemRenderer, and it is shown again when the collider leaves.
 */
using UnityEngine;

public class OcultarSkinnedGUI : MonoBehaviour 
{
	void Start () 
	{

    }

	void Update () {
	
	}

	void OnTriggerEnter(Collider c)
	{
		if(c.gameObject.tag == "ComponentePlayer")
		{
			c.gameObject.GetComponent<ItemRenderer>().Ocultar();
		}
	}

	void OnTriggerExit(Collider c)
	{
		if(c.gameObject.tag == "ComponentePlayer")
		{
			c.gameObject.GetComponent<ItemRenderer>().Mostrar();
		}
	}
}
