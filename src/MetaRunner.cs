/*
 * Reports a passed challenge to RunnerManager when a PlayerMine-tagged collider enters its
 * trigger, and starts its tweens once rendered.
 */
using UnityEngine;

public class MetaRunner : MonoBehaviour 
{	
	bool visible;

	void OnTriggerEnter(Collider c){
		Debug.Log(" ** "+ c.name + " " + c.tag);
		if (c.tag == "PlayerMine"){
			RunnerManager.instance.NotificarRetoPasado();
		}
	}

	void Update () {
		// visible latches, so the tweens are enabled only once.
		if (gameObject.renderer.isVisible && !visible){
			visible = true;
			gameObject.GetComponent<TweenPosition>().enabled = true;
			gameObject.GetComponent<TweenScale>().enabled = true;
		}
	}
}
