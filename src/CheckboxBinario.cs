/*
 * Keeps two mutually exclusive checkboxes in step: each setter flips both flags and swaps the
 * sprite names, so after either call exactly one box shows the checked sprite, and IsCheckBox
 * reads the flags back.
 */
using UnityEngine;

public class CheckboxBinario : MonoBehaviour {

	public GameObject checkBox1;
	public GameObject checkBox2;

	private bool check2 = false;
	private bool check1 = true;

	/// <summary>
	/// Any number other than 1 reads the second flag, so 0 or 3 both return checkbox 2.
	/// </summary>
	public bool IsCheckBox (int num) {
		if(num == 1) return check1;
		else return check2;
	}

	public void SetCheckBox1() {
		Debug.Log ("** Check Normal Games");
		check1 = true;
		check2 = false;
		
		UISprite sprite = checkBox1.GetComponent<UISlicedSprite> ();
		sprite.spriteName = "check";
		sprite = checkBox2.GetComponent<UISlicedSprite> ();
		sprite.spriteName = "casilla_check";
	}

	public void SetCheckBox2() {
		Debug.Log ("** Check Friend Games");
		check1 = false;
		check2 = true;
		
		UISprite sprite = checkBox1.GetComponent<UISlicedSprite> ();
		sprite.spriteName = "casilla_check";
		sprite = checkBox2.GetComponent<UISlicedSprite> ();
		sprite.spriteName = "check";
	}
}
