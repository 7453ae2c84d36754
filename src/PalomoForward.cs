/*
 * Snaps the shadow to y = 0, then moves right locally at one unit per second.
 */
using UnityEngine;

public class PalomoForward : MonoBehaviour {

	public GameObject sombra;

	void Start () {
		sombra.transform.position = new Vector3(sombra.transform.position.x, 0, sombra.transform.position.z);
	}

	void Update () {
		transform.Translate(Vector3.right * Time.deltaTime);
	}
}
