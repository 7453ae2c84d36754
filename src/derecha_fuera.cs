using UnityEngine;

public class derecha_fuera : MonoBehaviour {
	public AnimationClip anim;
	
	// Update is called once per frame
	void Update () {
	// GetKeyDown is true only on the press frame, so holding Up plays once.
	if (Input.GetKeyDown(KeyCode.UpArrow)){
		animation.Play("anim_derecha_fuera");}
		
	}
}
