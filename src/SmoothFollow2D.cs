using UnityEngine;

/// <summary>
/// Camera rig: eases its x and y towards the target each frame, keeping its own z.
/// </summary>
public class SmoothFollow2D : MonoBehaviour {
	public Transform target;
	public float suavizado = 5f;

	void LateUpdate () {
		if (target == null)
			return;
		transform.position = new Vector3(Mathf.Lerp(transform.position.x, target.position.x, suavizado * Time.deltaTime),
		                                 Mathf.Lerp(transform.position.y, target.position.y, suavizado * Time.deltaTime),
		                                 transform.position.z);
	}

	/// <summary>
	/// Stops following once the match is over.
	/// </summary>
	public void Terminar () {
		enabled = false;
	}
}
