using UnityEngine;
using System.Collections;

/// <summary>
/// Builds the balance round's 100 winds (strength with its side as the sign) with how long each
/// lasts, and shows the bonus coins.
/// </summary>
public class BalanceGeneracion : MonoBehaviour {

	public const int SECUENCIAMAX = 100;
	// Steps of a challenge whose label gives no count of its own.
	public const int PASOSRETO = 30;

	public int[] secuenciaMovimientos;
	public float[] secuenciaMovimientosTimeOut;
	public int indiceSecuencia;
	// The strongest wind; a full tilt pushes twice as hard.
	public int maxFuerzaViento = 20;

	public static BalanceGeneracion instance;

	public TouchMoneda[] monedas;

	private float timeUltimoRespawn;
	private float timeRespawn = 10.5f;
	private float timeIni;

	void Awake () {
		secuenciaMovimientos = new int[SECUENCIAMAX];
		secuenciaMovimientosTimeOut = new float[SECUENCIAMAX];
		instance = this;
	}

	void Start () {
		timeIni = Time.time;
	}

	void Update () {
		if (BalanceManager.instance == null || !BalanceManager.instance.iniciado || BalanceManager.instance.muerto || !PhotonNetwork.connected || !GameConfig.GetTutorialHecho((int)Game.Balance)) {
			return;
		}
		// Times are measured from Start: the first coin after 10.5 s, then every 5.5 to 8.5 s.
		if (Time.time - timeIni - timeUltimoRespawn > timeRespawn) {
			timeUltimoRespawn = Time.time - timeIni;
			timeRespawn = Random.Range(5.5f, 8.5f);
			monedas[Random.Range(0, monedas.Length)].Mostrar(timeRespawn);
		}
	}

	/// <summary>
	/// Strengths grow by band from 1..3 up to 8..maxFuerzaViento, never 0, on a random side. In a
	/// challenge, -99 at the step count its label shows (or PASOSRETO) ends it as won.
	/// </summary>
	public int[] GenerarSecuencia () {
		for (int i = 0; i < SECUENCIAMAX; i++) {
			if (i < 4) {
				secuenciaMovimientos[i] = Random.Range(1, 4);
			} else if (i < 10) {
				secuenciaMovimientos[i] = Random.Range(2, 6);
			} else if (i < 20) {
				secuenciaMovimientos[i] = Random.Range(3, 8);
			} else if (i < 30) {
				secuenciaMovimientos[i] = Random.Range(4, 10);
			} else if (i < 50) {
				secuenciaMovimientos[i] = Random.Range(5, 13);
			} else if (i < 70) {
				secuenciaMovimientos[i] = Random.Range(6, 17);
			} else {
				secuenciaMovimientos[i] = Random.Range(8, maxFuerzaViento + 1);
			}
			if (Random.Range(0, 2) == 0) {
				secuenciaMovimientos[i] = -secuenciaMovimientos[i];
			}
		}
		if (NetworkManager.retoGame && GameConfig.GetTutorialHecho((int)Game.Balance)) {
			int pasos = GameConfig.RETO_ESCENARIO_INFO[NetworkManager.numReto - 1];
			secuenciaMovimientos[pasos > 2 && pasos < SECUENCIAMAX ? pasos : PASOSRETO] = -99;
		}
		return secuenciaMovimientos;
	}

	/// <summary>
	/// Seconds each wind lasts, shrinking by band from 3.5..4.5 down to 2..2.8.
	/// </summary>
	public float[] GenerarSecuenciaTimeOut () {
		for (int i = 0; i < SECUENCIAMAX; i++) {
			if (i < 4) {
				secuenciaMovimientosTimeOut[i] = Random.Range(3.5f, 4.5f);
			} else if (i < 10) {
				secuenciaMovimientosTimeOut[i] = Random.Range(3f, 4f);
			} else if (i < 20) {
				secuenciaMovimientosTimeOut[i] = Random.Range(2.8f, 3.6f);
			} else if (i < 30) {
				secuenciaMovimientosTimeOut[i] = Random.Range(2.5f, 3.4f);
			} else if (i < 50) {
				secuenciaMovimientosTimeOut[i] = Random.Range(2.3f, 3.2f);
			} else if (i < 70) {
				secuenciaMovimientosTimeOut[i] = Random.Range(2.1f, 3f);
			} else {
				secuenciaMovimientosTimeOut[i] = Random.Range(2f, 2.8f);
			}
		}
		return secuenciaMovimientosTimeOut;
	}
}
