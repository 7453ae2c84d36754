/*
 * Builds the rope game's random timing tables and runs the coin spawn timer, with the static
 * instance set in Awake. GenerarSecuencia and GenerarSecuenciaTimeOut each refill a 100-entry
 * field array and return that same array, so a later call overwrites what an earlier caller holds.
 * The coin is shown for a random period and hidden after half of it, and DestruirMoneda hides it
 * with a short particle burst.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RopeGeneracion : MonoBehaviour {

	public const int SECUENCIAMAX = 100;
	public float[] secuenciaMovimientos;
	public float[] secuenciaMovimientosTimeOut;
	public static RopeGeneracion instance;

	public int indiceSecuencia;

	public GameObject moneda;
	public GameObject efecto;

	private float timeUltimoRespawn;
	private float timeIni;
	private float timeRespawn = 4.5f;

	void Awake () {
		secuenciaMovimientos = new float[SECUENCIAMAX];
		secuenciaMovimientosTimeOut = new float[SECUENCIAMAX];
		instance = this;
	}

	void Start () {
		timeIni = Time.time;
	}

	void Update () {
		if (RopeManager.instance == null || !RopeManager.instance.iniciado || RopeManager.instance.muerto || !PhotonNetwork.connected) {
			return;
		}

		// timeUltimoRespawn is the number of seconds since Start at the last spawn. The clock runs
		// before the game starts, so if play begins at 6 s the first check (6 - 0 > 4.5) spawns a
		// coin at once; each later interval is 5.5–8.5 s.
		if (Time.time - timeIni - timeUltimoRespawn > timeRespawn) {
			timeUltimoRespawn = Time.time - timeIni;
			timeRespawn = Random.Range(5.5f, 8.5f);
			// If the tutorial is not done, MostrarMoneda returns at once, but the timer above has
			// already been reset.
			MostrarMoneda(timeRespawn);
		}
	}

	public float[] GenerarSecuencia () {
		for (int a = 0; a < SECUENCIAMAX; a++) {

			// Ranges widen and rise with the index, from 0.7–1.3 for the first four entries up to
			// 1.9–4.0 from index 65 on.
			if (a < 4) {
				secuenciaMovimientos[a] = Random.Range(0.7f, 1.3f);
			} else if (a < 9) {
				secuenciaMovimientos[a] = Random.Range(0.9f, 1.6f);					
			} else if (a < 18) {
				secuenciaMovimientos[a] = Random.Range(1.2f, 2.2f);					
			} else if (a < 25) {
				secuenciaMovimientos[a] = Random.Range(1.4f, 2.45f);					
			} else if (a < 45) {
				secuenciaMovimientos[a] = Random.Range(1.5f, 3.1f);					
			} else if (a < 65) {
				secuenciaMovimientos[a] = Random.Range(1.6f, 3.4f);					
			} else {
				secuenciaMovimientos[a] = Random.Range(1.9f, 4.0f);					
			}
		}
		return secuenciaMovimientos;
	}

	public float[] GenerarSecuenciaTimeOut () {
		for (int a = 0; a < SECUENCIAMAX; a++) {
			// These ranges shrink with the index instead, from 1.3–2 for the first four entries
			// down to 0.4–0.8 from index 70 on.
			if (a < 4) {
				secuenciaMovimientosTimeOut[a] = Random.Range(1.3f, 2f);
			} else if (a < 10) {
				secuenciaMovimientosTimeOut[a] = Random.Range(1.1f, 1.6f);					
			} else if (a < 20) {
				secuenciaMovimientosTimeOut[a] = Random.Range(0.8f, 1.4f);					
			} else if (a < 30) {
				secuenciaMovimientosTimeOut[a] = Random.Range(0.6f, 1.3f);					
			} else if (a < 50) {
				secuenciaMovimientosTimeOut[a] = Random.Range(0.5f, 1.1f);					
			} else if (a < 70) {
				secuenciaMovimientosTimeOut[a] = Random.Range(0.5f, 0.9f);					
			} else if (a < SECUENCIAMAX) {
				secuenciaMovimientosTimeOut[a] = Random.Range(0.4f, 0.8f);					
			}
		}
		return secuenciaMovimientosTimeOut;
	}

	public void MostrarMoneda (float timeProxMoneda) {
		if (!GameConfig.GetTutorialHecho(TF.ROPE)) {
			return;
		}
		moneda.SetActive(true);
		StartCoroutine (OcultarPorPesado(timeProxMoneda));
	}

	private IEnumerator OcultarPorPesado (float timeProxMoneda) {
		// A 7 s period, for example, leaves the coin visible for 3.5 s unless it is collected
		// first.
		yield return new WaitForSeconds(timeProxMoneda / 2);
		if (moneda.activeSelf) {
			moneda.SetActive(false);
		}
	}

	public void DestruirMoneda () {
		moneda.SetActive(false);
		StartCoroutine (ActivarDesactivarEfecto());
	}

	private IEnumerator ActivarDesactivarEfecto () {
		efecto.SetActive (true);
		foreach(ParticleEmitter pe in efecto.GetComponentsInChildren<ParticleEmitter>()){
			pe.emit = true;
		}
		yield return new WaitForSeconds(0.75f);
		efecto.SetActive (false);
		// This search passes true because efecto has just been deactivated; without it the
		// inactive children would not be found.
		foreach(ParticleEmitter pe in efecto.GetComponentsInChildren<ParticleEmitter>(true)){
			pe.emit = false;
		}
	}
}
