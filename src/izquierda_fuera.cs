using UnityEngine;

public class izquierda_fuera : MonoBehaviour {
	public AnimationClip anim;
	
	// Update is called once per frame
	void Update () {
	if (Input.GetKeyDown(KeyCode.DownArrow)){
		// The clip is played by name, so the Animation component must hold it.
		animation.Play("anim_izquierda_fuera");}
		
	}
}
