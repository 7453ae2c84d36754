using UnityEngine;
using System.Collections;

/// <summary>
/// Builds the fitness round's 100 moves (values of movimientos) and shows the bonus coins.
/// </summary>
public class FitnessGeneracion : MonoBehaviour {

	public const int SECUENCIAMAX = 100;
	// Steps of a challenge whose label gives no count of its own.
	public const int PASOSRETO = 30;

	// 0 and 1 raise an arm; 2 and 3 are feints, answered with the arm on the same side.
	public enum movimientos { BRAZOIZQ, BRAZODER, TRONCOIZQ, TRONCODER }

	public int[] secuenciaMovimientos;
	public int indiceSecuencia;

	public static FitnessGeneracion instance;

	public TouchMoneda[] monedas;

	private float timeUltimoRespawn;
	private float timeRespawn = 10.5f;
	private float timeIni;

	void Awake () {
		secuenciaMovimientos = new int[SECUENCIAMAX];
		instance = this;
	}

	void Start () {
		timeIni = Time.time;
	}

	void Update () {
		if (FitnessManager.instance == null || !FitnessManager.instance.iniciado || FitnessManager.instance.muerto || !PhotonNetwork.connected || !GameConfig.GetTutorialHecho(TF.FITNESS)) {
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
	/// The first four moves only raise arms; feints come after. In a challenge, -1 at the step
	/// count its label shows (or PASOSRETO) ends it as passed.
	/// </summary>
	public int[] GenerarSecuencia () {
		for (int i = 0; i < SECUENCIAMAX; i++) {
			if (i < 4) {
				secuenciaMovimientos[i] = Random.Range(0, 2);
			} else {
				secuenciaMovimientos[i] = Random.Range(0, 4);
			}
		}
		if (NetworkManager.retoGame && GameConfig.GetTutorialHecho(TF.FITNESS)) {
			int pasos = GameConfig.RETO_ESCENARIO_INFO[NetworkManager.numReto - 1];
			secuenciaMovimientos[pasos > 2 && pasos < SECUENCIAMAX ? pasos : PASOSRETO] = -1;
		}
		return secuenciaMovimientos;
	}
}
