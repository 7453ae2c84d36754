/*
 * Generates randomized gameplay data and periodically shows a random coin. Awake allocates three
 * arrays of SECUENCIAMAX entries and publishes the static instance, so the two Generar methods
 * must run after Awake. Each Generar call overwrites those same arrays and returns them, fills its
 * entries in index bands, and leaves later entries with tighter limits. Update spawns a coin only
 * while the manager reports a started, living game and Photon is connected.
 */
using UnityEngine;
using System.Collections;

public class LumberJackGeneracion : MonoBehaviour {
	
	/// <summary>
	/// Sizes all three arrays and caps the end value of every generated range.
	/// </summary>
	public const int SECUENCIAMAX = 100;

    public TouchMoneda[] monedas;

    public string[] secuenciaMovimientos;
    public float[] secuenciaMovimientosVelocidad;
    public float[] secuenciaMovimientosTimeOut;

    public int indiceSecuencia;

    /// <summary>
    /// Assigned in Awake, so whichever instance wakes last is the one referenced.
    /// </summary>
    public static LumberJackGeneracion instance;

    /// <summary>
    /// Measured in seconds since Start (relative to timeIni), not as raw Time.time.
    /// </summary>
    private float timeUltimoRespawn;
    public GameObject efecto;
    /// <summary>
    /// The first coin waits 10.5 s; each later interval is redrawn between 5.5 and 8.5 s.
    /// </summary>
    private float timeRespawn = 10.5f;
    private float timeIni;

    void Awake() {
        secuenciaMovimientos = new string[SECUENCIAMAX];
        secuenciaMovimientosTimeOut = new float[SECUENCIAMAX];
        secuenciaMovimientosVelocidad = new float[SECUENCIAMAX];
        instance = this;
    }

	void  Start () {
        timeIni = Time.time;
	}
	
	void  Update () {
        // Elapsed time keeps growing while this guard returns, so a coin can appear on the first
        // frame after play resumes if the interval has already passed.
        if (LumberJackManager.instance == null || !LumberJackManager.instance.iniciado || LumberJackManager.instance.muerto || !PhotonNetwork.connected) {
            return;
        }
        // Example: timeIni 2, timeUltimoRespawn 0, Time.time 12.6 gives 10.6 > 10.5, so a coin
        // shows and timeUltimoRespawn becomes 10.6.
        if ((Time.time - timeIni - timeUltimoRespawn) > timeRespawn) {
            timeUltimoRespawn = Time.time - timeIni;
            // The freshly drawn interval is also handed to the coin as timeProxMoneda.
            timeRespawn = Random.Range(5.5f, 8.5f);
            MostrarMoneda(timeRespawn);
        }
    }

    /// <summary>
    /// Each entry is a string "start_end" of integers. The index bands are 0–1, 2–4, 5–9, 10–19,
    /// 20–44 and 45–99, and their span sizes shrink from 20–29 down to 3–7 as the index rises. The
    /// speed drawn for the same index falls from 3.3–3.8 to 1.85–2.5.
    /// </summary>
    public string[] GenerarSecuencia() {
        string s = string.Empty;
        int ini = 0;
        int tam = 0;
        for (int i = 0; i < SECUENCIAMAX; i++) {
            if (i < 2) {
                // The integer Random.Range excludes its maximum, so ini is 0–69 and tam is 20–29.
                // Float ranges include both ends.
                ini = Random.Range(0, 70);
                tam = Random.Range(20, 30);
                // The trim keeps ini + tam within SECUENCIAMAX. In this band it never fires (69 +
                // 29 = 98); later bands can overflow: ini 94, tam 7 gives 101, trimmed to 6, so the
                // range is "94_100".
                if ((ini + tam) > SECUENCIAMAX) {
                    tam = tam - ((ini + tam) - SECUENCIAMAX);
                }
                if (tam < 3) {
                    tam = 3;
                }
                s = ini + "_" + (ini + tam);
                secuenciaMovimientosVelocidad[i] = Random.Range(3.3f, 3.8f);
                secuenciaMovimientos[i] = s;
            } else if (i < 5) {
                ini = Random.Range(0, 70);
                tam = Random.Range(18, 26);
                if ((ini + tam) > SECUENCIAMAX) {
                    tam = tam - ((ini + tam) - SECUENCIAMAX);
                }
                if (tam < 3) {
                    tam = 3;
                }
                s = ini + "_" + (ini + tam);
                secuenciaMovimientosVelocidad[i] = Random.Range(2.9f, 3.4f);
                secuenciaMovimientos[i] = s;
            } else if (i < 10) {
                ini = Random.Range(0, 80);
                tam = Random.Range(15, 25);
                if ((ini + tam) > SECUENCIAMAX) {
                    tam = tam - ((ini + tam) - SECUENCIAMAX);
                }
                if (tam < 3) {
                    tam = 3;
                }
                s = ini + "_" + (ini + tam);
                secuenciaMovimientosVelocidad[i] = Random.Range(2.7f, 3.2f);
                secuenciaMovimientos[i] = s;
            } else if (i < 20) {
                ini = Random.Range(0, 90);
                tam = Random.Range(10, 20);
                if ((ini + tam) > SECUENCIAMAX) {
                    tam = tam - ((ini + tam) - SECUENCIAMAX);
                }
                if (tam < 3) {
                    tam = 3;
                }
                s = ini + "_" + (ini + tam);
                secuenciaMovimientosVelocidad[i] = Random.Range(2.6f, 3f);
                secuenciaMovimientos[i] = s;
            } else if (i < 45) {
                ini = Random.Range(0, 90);
                tam = Random.Range(5, 15);
                if ((ini + tam) > SECUENCIAMAX) {
                    tam = tam - ((ini + tam) - SECUENCIAMAX);
                }
                if (tam < 3) {
                    tam = 3;
                }
                s = ini + "_" + (ini + tam);
                secuenciaMovimientosVelocidad[i] = Random.Range(2.2f, 2.8f);
                secuenciaMovimientos[i] = s;
            } else {
                ini = Random.Range(0, 95);
                tam = Random.Range(3, 8);
                if ((ini + tam) > SECUENCIAMAX) {
                    tam = tam - ((ini + tam) - SECUENCIAMAX);
                }
                if (tam < 3) {
                    tam = 3;
                }
                s = ini + "_" + (ini + tam);
                secuenciaMovimientosVelocidad[i] = Random.Range(1.85f, 2.5f);
                secuenciaMovimientos[i] = s;
            }
        }

        return secuenciaMovimientos;
    }

    /// <summary>
    /// Uses seven index bands (0–3, 4–9, 10–19, 20–29, 30–49, 50–69, 70–99) whose limits drop from
    /// 3.2–4 to 2.2–2.9, so timeouts tend to shorten as the sequence advances.
    /// </summary>
    public float[] GenerarSecuenciaTimeOut() {
        for (int i = 0; i < SECUENCIAMAX; i++) {
            if (i < 4) {
                secuenciaMovimientosTimeOut[i] = Random.Range(3.2f, 4f);
            } else if (i < 10) {
                secuenciaMovimientosTimeOut[i] = Random.Range(3f, 3.8f);
            } else if (i < 20) {
                secuenciaMovimientosTimeOut[i] = Random.Range(2.8f, 3.6f);
            } else if (i < 30) {
                secuenciaMovimientosTimeOut[i] = Random.Range(2.6f, 3.5f);
            } else if (i < 50) {
                secuenciaMovimientosTimeOut[i] = Random.Range(2.5f, 3.4f);
            } else if (i < 70) {
                secuenciaMovimientosTimeOut[i] = Random.Range(2.4f, 3.3f);
            } else if (i < SECUENCIAMAX) {
                secuenciaMovimientosTimeOut[i] = Random.Range(2.2f, 2.9f);
            }
        }
        return secuenciaMovimientosTimeOut;
    }

    public void MostrarMoneda(float timeProxMoneda) {
        // The exclusive integer maximum keeps the index within 0..monedas.Length-1.
        int i = Random.Range(0, monedas.Length);
        monedas[i].Mostrar(timeProxMoneda);
    }

    /// <summary>
    /// Shows efecto and makes its child emitters emit for 0.75 s, then hides it and stops emission.
    /// </summary>
    IEnumerator ActivarDesactivarEfecto() {
        efecto.SetActive(true);
        ParticleEmitter[] pej = efecto.GetComponentsInChildren<ParticleEmitter>();
        foreach (ParticleEmitter pe in pej) {
            pe.emit = true;
        }
        yield return new WaitForSeconds(0.75f);
        efecto.SetActive(false);
        // Passing true includes inactive children; efecto was just deactivated, and without it the
        // emitters would not be found and emit would stay true.
        foreach (ParticleEmitter pe in efecto.GetComponentsInChildren<ParticleEmitter>(true)) {
            pe.emit = false;
        }
    }
}
