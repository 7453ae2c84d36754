/*
 * Deactivates the object and hands it to RunnerManager.colaObjetos once its watched renderer has
 * been seen at least once and then stayed off-screen for over six seconds; the off-screen timer
 * starts and expires only while RunnerManager.instance.iniciado is true.
 */
using UnityEngine;

public class AutoDestruccion : MonoBehaviour {
	
	private float tiempoAutodestruccion = 6;
	private float tiempoInicioInvisible;
	private bool invisible;
	
	public GameObject targerRenderer;
	
	private bool fueVisibleUnaVez;
	
	
	// Update is called once per frame
	void Update () {
		if (targerRenderer.renderer.isVisible) {
			fueVisibleUnaVez = true;
			invisible = false;
		} else {
			if (fueVisibleUnaVez && !targerRenderer.renderer.isVisible) {
				if (!invisible && RunnerManager.instance.iniciado) {
					tiempoInicioInvisible = Time.time;
					invisible = true;
				}
				if (RunnerManager.instance.iniciado && Time.time - tiempoInicioInvisible > tiempoAutodestruccion) {
					gameObject.SetActive(false);
					// Stored under the Obstaculo player index and obstacle value; the flags below
					// reset so the object starts fresh when reused.
					RunnerManager.instance.colaObjetos[GetComponent<Obstaculo>().jugador].Add(GetComponent<Obstaculo>().obstaculo, gameObject);
					fueVisibleUnaVez = false;
					invisible = false;
					tiempoInicioInvisible = 0;
				}
			}
		}
	}
}
