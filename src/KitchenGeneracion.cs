/*
 * Builds a 100-entry table of random move sequences for a kitchen minigame, each a string of
 * numbers 0–11 joined by underscores that gets longer with the index, and a timeout for each
 * entry. It also gives random helpers for choosing plates and fruits, and spawns a coin on a
 * randomized timer. Awake allocates the arrays and publishes the static instance. GenerarSecuencia
 * must run before GenerarSecuenciaTimeOut, because the timeouts multiply by the lengths it stores.
 * Update spawns coins only while KitchenManager reports a started, unpaused, live game and Photon
 * is connected.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using System.Collections;

public class KitchenGeneracion : MonoBehaviour 
{
	/// <summary>
	/// Size shared by every array and loop in this class.
	/// </summary>
	public const int SECUENCIAMAX = 100;
	public string[] secuenciaMovimientos;
	/// <summary>
	/// Move count per entry, written by GenerarSecuencia and read by GenerarSecuenciaTimeOut; until
	/// then every length is zero, so every timeout would be zero.
	/// </summary>
	private int[] secuenciaSizeMovimientos;
	public float[] secuenciaMovimientosTimeOut;
	public int indiceSecuencia;
	
	
	public static KitchenGeneracion instance;
	
	// VARIABLE COINS	
	private float timeUltimoRespawn;
	/// <summary>
	/// The first coin waits 10.5 s; each later interval is drawn in Update.
	/// </summary>
	private float timeRespawn = 10.5f;
	public GameObject moneda;
	public Animation monedaFrigo;
	public GameObject efecto;
	
	private float timeIni;
	
	
	void Awake () 
	{
		secuenciaMovimientos = new string[SECUENCIAMAX];
		secuenciaMovimientosTimeOut = new float[SECUENCIAMAX];
		secuenciaSizeMovimientos = new int[SECUENCIAMAX];

		instance = this;
	}

	void Start()
	{
		timeIni = Time.time;
}
	
	void Update () 
	{		
		if (KitchenManager.instance == null || !KitchenManager.instance.iniciado || KitchenManager.instance.muerto || !PhotonNetwork.connected)
			return;
		
		if (KitchenManager.instance.pausar)
			return;
		
		// Times are measured from Start. Example: timeIni 2, now 13, last spawn 0 gives 11 > 10.5,
		// so a coin appears and timeUltimoRespawn becomes 11.
		if ((Time.time-timeIni)-timeUltimoRespawn>timeRespawn)
		{
			timeUltimoRespawn = (Time.time-timeIni);
			timeRespawn = Random.Range(13.5f, 20.5f);
			MostrarMoneda();
		}
	}
	
	
	/************************************/
	/********* GENERACION SECUENCIA *****/
	/************************************/
	
	public string[] GenerarSecuencia()
	{

		// The integer Random.Range excludes its upper bound, so lengths by index are: 0–1 are 2–3
		// before the kitchen tutorial is done and exactly 3 after; 2–3 are 3–4; 4–5 are 3–5; 6–8
		// are 4–5; 9–11 are 4–6; 12–19 are 4–7; from 20 they are 5–9. Example: drawing 7 then 3
		// builds "7" and then "7_3".
		string acum = string.Empty;
		int num = 0;
		ArrayList temporal = new ArrayList();
		
		for(int i=0; i<SECUENCIAMAX; i++)
		{
			if (i < 2)
			{
				if (!GameConfig.GetTutorialHecho(TF.KITCHEN))
				{
					secuenciaSizeMovimientos[i] = Random.Range(2, 4);
				}
				else 
				{
					secuenciaSizeMovimientos[i] = 3;
				}
				acum = string.Empty;
				temporal.Clear();
				for (int j = 0; j < secuenciaSizeMovimientos[i]; j++) 
				{
					// Values run from 0 to 11 and may repeat within one entry.
					num = Random.Range(0, 12);
					
					if (j!=0)
						acum=acum+"_"+num;
					else
						acum=num+string.Empty;
				}
				secuenciaMovimientos[i] = acum;
			}
			else if (i < 4)
			{
				secuenciaSizeMovimientos[i] = Random.Range(3, 5);
				acum = string.Empty;
				temporal.Clear();
				for (int j = 0; j < secuenciaSizeMovimientos[i]; j++) 
				{
					num = Random.Range(0, 12);
					
					if (j!=0)
						acum=acum+"_"+num;
					else
						acum=num+string.Empty;
				}
				secuenciaMovimientos[i] = acum;
			}
			else if(i<6)
			{
				secuenciaSizeMovimientos[i] = Random.Range(3, 6);
				acum = string.Empty;
				temporal.Clear();
				for (int j = 0; j < secuenciaSizeMovimientos[i]; j++) 
				{
					num = Random.Range(0, 12);
					
					if (j!=0)
						acum=acum+"_"+num;
					else
						acum=num+string.Empty;
				}
				secuenciaMovimientos[i] = acum;
			}
			else if (i < 9)
		 	{
				secuenciaSizeMovimientos[i] = Random.Range(4, 6);
				
				acum = string.Empty;
				temporal.Clear();
				for (int j = 0; j < secuenciaSizeMovimientos[i]; j++) 
				{
					num = Random.Range(0, 12);
					
					if (j!=0)
						acum=acum+"_"+num;
					else
						acum=num+string.Empty;
				}
				secuenciaMovimientos[i] = acum;
			}
			else if(i<12)
			{
				secuenciaSizeMovimientos[i] = Random.Range(4, 7);
				acum = string.Empty;
				temporal.Clear();
				for (int j = 0; j < secuenciaSizeMovimientos[i]; j++) 
				{
					num = Random.Range(0, 12);
					
					if (j!=0)
						acum=acum+"_"+num;
					else
						acum=num+string.Empty;
				}
				secuenciaMovimientos[i] = acum;
			}
			else if(i<20)
			{
				secuenciaSizeMovimientos[i] = Random.Range(4, 8);
				acum = string.Empty;
				temporal.Clear();
				for (int j = 0; j < secuenciaSizeMovimientos[i]; j++) 
				{
					num = Random.Range(0, 12);
					
					if (j!=0)
 						acum=acum+"_"+num;
					else
						acum=num+string.Empty;
				}
				secuenciaMovimientos[i] = acum;
			}
			else
			{
				secuenciaSizeMovimientos[i] = Random.Range(5, 10);
				acum = string.Empty;
				temporal.Clear();
				for (int j = 0; j < secuenciaSizeMovimientos[i]; j++) 
				{
					num = Random.Range(0, 12);
					
					if (j!=0)
						acum=acum+"_"+num;
					else
						acum=num+string.Empty;
				}
				secuenciaMovimientos[i] = acum;
			}
		}
		// Returns the field array itself, so a caller's reference sees any later regeneration.
		return secuenciaMovimientos;
	}
	
	/************************************/
	/********* TIME-OUT SECUENCIA ***/
	/************************************/
	
	
	public float[] GenerarSecuenciaTimeOut()
	{
		// Each timeout is length × (unit time + random margin), and the margin shrinks as the
		// index grows. Example: index 0 with 3 moves and a margin of 0.8 gives 3 × 1.75 = 5.25 s.
		// From index 30 the margin can be negative.
		float acum = 1.2f;
		for(int i=0; i<SECUENCIAMAX; i++)
		{
			if (i < 5)
			{
				acum = GetTiempoUnitarioAnimacionMaster(i) + Random.Range(0.7f,0.9f);
			}
			else if (i < 10)
			{
				acum = GetTiempoUnitarioAnimacionMaster(i) + Random.Range(0.6f,0.8f);
			}
			else if (i < 15)
			{
				acum = GetTiempoUnitarioAnimacionMaster(i) + Random.Range(0.5f,0.75f);
			}
			else if (i < 20)
			{
				acum = GetTiempoUnitarioAnimacionMaster(i) + Random.Range(0.4f,0.65f);
			}
			else if (i < 25)
			{
				acum = GetTiempoUnitarioAnimacionMaster(i) + Random.Range(0.3f,0.6f);
			}
			else if (i < 30)
			{
				acum = GetTiempoUnitarioAnimacionMaster(i) + Random.Range(0.2f,0.5f);
			}
			else
			{
				acum = GetTiempoUnitarioAnimacionMaster(i) + Random.Range(-0.2f,0.2f);
			}
			secuenciaMovimientosTimeOut[i] = secuenciaSizeMovimientos[i] * acum;
		}
		return secuenciaMovimientosTimeOut;
	}

	public float GetTiempoUnitarioAnimacionMaster(int i)
	{
		// The per-move time drops in steps from 0.95 at the start to 0.65 from index 50.
		if (i<5)
		{
			return 0.95f;
		}
		else if (i<10)
		{
			return 0.90f;
		}
		else if (i<15)
		{
			return 0.85f;
		}
		else if (i<20)
		{
			return 0.8f;
		}
		else if (i<30)
		{
			return 0.75f;
		}
		else if (i<50)
		{
			return 0.7f;
		}
		else
		{
			return 0.65f;
		}
	}

	public float ConversorTiempoAnimacionMaster(int i)
	{
		// Reduces to 1 + unit time; for example 0.95 gives 1.95.
		return (1.0f + (2.0f * (GetTiempoUnitarioAnimacionMaster(i)*5.0f / 10.0f)));
	}



	/************************************/
	/********* GENERACION PLATOS  *******/
	/************************************/
	
	public int RandomPositionAcierto(int posPosibles)
	{
		return(Random.Range(0,posPosibles));
	}
	
	public int RandomNumPlatosPosibles()
	{
		// Plate counts are 2–3 for the first two entries, 2–4 up to index 4, and 3–4 after that.
		if (indiceSecuencia<2)
		{
			return(Random.Range(2,4));
		}
		else if (indiceSecuencia<5)
		{
			return(Random.Range(2,5));
		}
		else
		{
			return(Random.Range(3,5));
		}
	}
	
	public int RandomFrutaAleatoria(int cogido, int[] cogidas)
	{
		// Redraws until the value differs from cogido and is not in cogidas. If those two cover
		// all twelve values, the loop never returns.
		int aux = Random.Range(0,12);
		while (aux == cogido || cogidas.Contains(aux))
		{
			aux = Random.Range(0,12);
		}
		Debug.Log("**** Num Aleatorio entrado y saliente" + cogido + " " + aux);
		return(aux);
	}
	
	
	
	
	
	
	/************************************/
	/********** GENERACION COINS  *******/
	/************************************/
	
	public void MostrarMoneda()
	{	
		moneda.GetComponent<TouchMoneda> ().Mostrar (6);
		monedaFrigo.Play ();
		
		if (!GameConfig.GetTutorialHecho(TF.KITCHEN))
			return;
		
	}
	
	public void DestruirMoneda()
	{
		moneda.SetActive(false);
		// Runs on this component, so it stops if this object is disabled within the 0.75 s.
		StartCoroutine(ActivarDesactivarEfecto());
	}
	
	private IEnumerator ActivarDesactivarEfecto()
	{
		efecto.SetActive(true);
		
		// Runs after activation, so it finds the emitters that are now active.
		foreach(ParticleEmitter pe in efecto.GetComponentsInChildren<ParticleEmitter>())
		{
			pe.emit = true;
		}
		// Length of the particle burst.
		yield return new WaitForSeconds(0.75f);
		
		efecto.SetActive(false);
		
		// Passes true to include inactive children, since efecto was just deactivated.
		foreach(ParticleEmitter pe in efecto.GetComponentsInChildren<ParticleEmitter>(true))
		{
			pe.emit = false;
		}
	}
}
