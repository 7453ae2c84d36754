/*
 * Drives the obstacle waves of a networked game. While the match runs and the client is connected,
 * a timer that shortens over time picks a random obstacle pattern and broadcasts it by Photon RPC
 * to every client, including the sender. Each client then places that pattern in front of the
 * given player. Objects come from per-player pools in FactoryManager.instance.colaObjetos, which
 * Awake fills and DerstroyObjetoNoComunicar refills, and new ones are instantiated only when a
 * pool is empty. Spawned objects are named player_type_wave_index, and that name is what later
 * tells the return path which pool an object belongs to.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FactoryGeneracion : Photon.MonoBehaviour {
	public GameObject monedaExtra;
	private float timeRespawnMoneda =10f;
	
	private int indiceOleada;
	private int indiceSpawneados;
	private int indiceSpawneadosMonedas;
	private float timeUltimoRespawnMoneda;
	
	private float timeRespawn=4f;
	public GameObject[] obstaculosPrefab;
	public GameObject[] respawnPositions;
	public int ultimoIndiceSpawneado=-1;
	public int penultimoIndiceSpawneado=-1;
	public GameObject ultimoSpawneado;
	private float timeUltimoRespawn;
	public float velocidadObjetos=1f;
	private float timeIni;
	/// <summary>
	/// Set in Awake, so other scripts can reach the single spawner.
	/// </summary>
	public static FactoryGeneracion instance;
	/// <summary>
	/// Time.time when the current pause began; 0 means not paused.
	/// </summary>
	private float tiempoIniPausado;
	private float tiempoAddPausado;
	/// <summary>
	/// Per-player lock indexed by player number minus one; it is true while a pattern is being
	/// placed and for one second after.
	/// </summary>
	private bool[] spawneandoConDelay= new bool[FactoryManager.MAXPLAYERS];
	private string [] datos;//para eliminar objetos complejos
	// Use this for initialization
	void Awake(){
		instance= this;
		//pregeneramos todos los obstaculos en los respawns y esperamos a que se activen
		for (int k=0;k<FactoryManager.MAXPLAYERS;k++){
			// Builds five of each of the four prefabs per player slot, 20 inactive objects in all.
			// This needs FactoryManager.instance to be assigned already and obstaculosPrefab to
			// hold at least four entries. Prefab 0 goes to the bomb pool, 1 to the normal-box
			// pool, 2 to the bomb-box pool and 3 to the coin-box pool.
			for (int i=0;i<5;i++){
				GameObject obstaculo=(GameObject)Instantiate (obstaculosPrefab[1],respawnPositions[k].transform.position, obstaculosPrefab[1].transform.rotation) ;
				obstaculo.name= "pregenerado_"+k+"_1";
				obstaculo.SetActive (false);
				FactoryManager.instance.colaObjetos[k].AddCajaNormal (obstaculo);
				
				obstaculo=(GameObject)Instantiate (obstaculosPrefab[0],respawnPositions[k].transform.position, obstaculosPrefab[0].transform.rotation) ;
				obstaculo.name= "pregenerado_"+k+"_0";
				obstaculo.SetActive (false);
				FactoryManager.instance.colaObjetos[k].AddBomba (obstaculo);

				obstaculo=(GameObject)Instantiate (obstaculosPrefab[3],respawnPositions[k].transform.position, obstaculosPrefab[3].transform.rotation) ;
				obstaculo.name= "pregenerado_"+k+"_3";
				obstaculo.SetActive (false);
				FactoryManager.instance.colaObjetos[k].AddCajaMoneda (obstaculo);
				
				obstaculo=(GameObject)Instantiate (obstaculosPrefab[2],respawnPositions[k].transform.position, obstaculosPrefab[2].transform.rotation) ;
				obstaculo.name= "pregenerado_"+k+"_2";
				obstaculo.SetActive (false);
				FactoryManager.instance.colaObjetos[k].AddCajaBomba (obstaculo);
				
			}
		}
	}
	
	// Use this for initialization
	void Start () {
		timeIni = Time.time;		
	}
	
	// Update is called once per frame
	void Update () {
		if (FactoryManager.instance !=null && FactoryManager.instance.iniciado && !FactoryManager.instance.muerto && !FactoryManager.instance.finalizada) {

			if (PhotonNetwork.connected){
				// When a pause ends, the paused span is added to timeUltimoRespawn, so the spawn
				// interval does not count time spent paused.
				if(FactoryManager.instance.pausar && tiempoIniPausado==0){
					tiempoIniPausado=Time.time;
				}else if (!FactoryManager.instance.pausar && tiempoIniPausado!=0){
					timeUltimoRespawn+=Time.time-tiempoIniPausado;
					tiempoIniPausado=0;
				}
				if (!FactoryManager.instance.pausar) {
					//cada determinado tiempo lanza el spawn
					if (Time.time - timeIni - timeUltimoRespawn > timeRespawn) {
						if (PhotonNetwork.room!=null) {
							// StartCoroutine runs only up to the coroutine's first yield, so the
							// speed increase below happens before the RPC is sent, and the first
							// wave already carries 1.125.
							StartCoroutine (RandomDelaySpawn ());
						}

						timeUltimoRespawn = Time.time - timeIni;
						SwitchTimeSpawn ();
						// Speed rises by 0.125 per wave, so going from 1 to the cap of 5 takes 32
						// waves. It also selects the pattern tier in RandomSpawnObstacle.
						velocidadObjetos += 0.125f;
						if (velocidadObjetos > 5f)
							velocidadObjetos = 5f;
					}
				}
			}
		}
	}
	[RPC]
	void SpawnObstacle(int numJugador, string numObstaculo,string indiceSpawn, float velocidad){//numJugador va de 1 a n
		// RPC data comes from the network, so a malformed call is dropped before any index or
		// parse in the coroutine can throw.
		if (!DatosSpawnValidos (numJugador, numObstaculo, indiceSpawn)) {
			return;
		}
		StartCoroutine (SpawnearConDelay(numJugador, numObstaculo, indiceSpawn, velocidad));
	}
	/// <summary>
	/// Checks that the player is in 1..MAXPLAYERS, that the second '_' part of the spawn index is
	/// an integer, and that every obstacle token is a valid prefab index. The first part of the
	/// spawn index is not checked.
	/// </summary>
	private bool DatosSpawnValidos(int numJugador, string numObstaculo, string indiceSpawn){
		if (numJugador < 1 || numJugador > spawneandoConDelay.Length || numObstaculo == null || indiceSpawn == null) {
			return false;
		}
		int valor;
		string[] indiceSeparado = indiceSpawn.Split ('_');
		if (indiceSeparado.Length < 2 || !int.TryParse (indiceSeparado [1], out valor)) {
			return false;
		}
		foreach (string obstaculo in numObstaculo.Split ('_')) {
			if (!int.TryParse (obstaculo, out valor) || valor < 0 || valor >= obstaculosPrefab.Length) {
				return false;
			}
		}
		return true;
	}
	IEnumerator SpawnearConDelay(int numJugador, string numObstaculo,string indiceSpawn, float velocidad){
		// Patterns for one player are serialised: a later RPC waits frame by frame until the
		// previous pattern's lock clears.
		while (spawneandoConDelay[numJugador-1]) {
			yield return 0;		
		}
		spawneandoConDelay [numJugador - 1] = true;
		string[] separacionObstaculos=numObstaculo.Split ('_');
		string[] indiceSpawneadoSeparado = indiceSpawn.Split ('_');
		int o=0;
		Vector3 posiRef=Vector3.zero;
		while (o<separacionObstaculos.Length) {
			// Each piece gets the base index plus its position. For example, "1_0_2" with index
			// "3_7" yields suffixes 3_7, 3_8 and 3_9.
			InstanciarObstaculo(numJugador, int.Parse (separacionObstaculos [o]),indiceSpawneadoSeparado[0]+"_"+(int.Parse (indiceSpawneadoSeparado [1])+o), velocidad, posiRef);	
			// Offsets accumulate along x by each prefab's width divided by 1.3, so the pieces line
			// up behind one another instead of overlapping.
			posiRef += new Vector3 (obstaculosPrefab[int.Parse (separacionObstaculos [o])].transform.localScale.x / 1.3f, 0, 0);
			
			o++;
		}
		// The lock stays held one more second, which keeps consecutive patterns for the same
		// player at least that far apart.
		yield return new WaitForSeconds (1f);	
		spawneandoConDelay [numJugador - 1] = false;
	}
	IEnumerator RandomDelaySpawn(){
		yield return new WaitForSeconds (Random.Range (0f, 1f));
		// PhotonTargets.All includes this client, so the local copy is also placed through
		// SpawnObstacle.
		photonView.RPC ("SpawnObstacle", PhotonTargets.All, NetworkManager.numJugadorRoom, RandomSpawnObstacle (), indiceOleada + "_" + indiceSpawneados, velocidadObjetos);
		indiceOleada++;
	}
	IEnumerator RandomDelayCoin(){
		yield return new WaitForSeconds (Random.Range (0f, 1f));
	
	}
	void InstanciarObstaculo(int numJugador, int numObstaculo,string indiceSpawn, float velocidad, Vector3 posiRef){
	
		ultimoSpawneado = null;
		
		switch (numObstaculo) {
		case 0:
			ultimoSpawneado=FactoryManager.instance.colaObjetos[numJugador-1].GetBomba();
			break;
		case 1:
			ultimoSpawneado=FactoryManager.instance.colaObjetos[numJugador-1].GetCajaNormal();
			break;
		case 2:
			ultimoSpawneado=FactoryManager.instance.colaObjetos[numJugador-1].GetCajaBomba();
			break;
		case 3:
			ultimoSpawneado=FactoryManager.instance.colaObjetos[numJugador-1].GetCajaMoneda();
			break;
		}
		
		
		if (ultimoSpawneado==null) {//si es null es que no hay nada precacheado y hay que crearlo
			// Fallback when the pool is empty; only this branch advances indiceSpawneados.
			ultimoSpawneado = (GameObject)Instantiate (obstaculosPrefab[numObstaculo],respawnPositions[FactoryManager.instance.conversorPosiciones[numJugador-1]].transform.position, obstaculosPrefab[numObstaculo].transform.rotation) ;
			// DerstroyObjetoNoComunicar splits this name on '_', reading the player from part 0
			// and the pool type from part 1.
			ultimoSpawneado.name=""+numJugador+"_"+numObstaculo+"_"+indiceSpawn;
			indiceSpawneados++;
		} else {//solo activamos el que esperaba la cola
			ultimoSpawneado.name=""+numJugador+"_"+numObstaculo+"_"+indiceSpawn;
			ultimoSpawneado.SetActive(true);
		}
		
		// conversorPosiciones maps the player number to a respawn slot. Subtracting posiRef places
		// the later pieces of a pattern further along negative x.
		ultimoSpawneado.transform.position=respawnPositions[FactoryManager.instance.conversorPosiciones[numJugador-1]].transform.position-posiRef;

		// The first argument is true only for objects belonging to the local player.
		ultimoSpawneado.GetComponent<ObstaculoFactory> ().Iniciar (numJugador==NetworkManager.numJugadorRoom,velocidad, numObstaculo);	
	}
	
	void SwitchTimeSpawn(){
		// Shortens the interval by 0.1 to 0.3 seconds per wave, down to a floor of 2.6. Starting
		// from 4, the floor is reached after between 5 and 14 waves.
		timeRespawn-=Random.Range(0.1f,0.3f);
		if (timeRespawn<2.6f){
			timeRespawn=2.6f;
		}
	}
	string RandomSpawnObstacle(){
		// Patterns get longer as speed rises: 2–3 pieces below 1.6, 3–4 below 2, 4–5 below 2.5,
		// 5–6 below 3, and 7 above that. Integer Random.Range excludes its upper bound, so
		// Range(1,4) yields 1 to 3.
		int tipoSeleccionado= Random.Range(0, 5);
		if (velocidadObjetos <1.6f) {
			switch (tipoSeleccionado) {
			case 0:
				return "1_0";
			case 1:
				return "0_1";
			case 2:
				return "0_1_1";
			case 3:
				return "1_1_0";
			case 4:
				return "0_1_0";
			default:
				return "0_1_0";
			}
		} else if (velocidadObjetos <2f) {
			switch (tipoSeleccionado) {
      case 0:
        return "1_0_0";
			case 1:
				return "0_"+Random.Range(1,3)+"_0";
			case 2:
				return "0_1_1_2";
			case 3:
				return "1_"+Random.Range(0,4)+"_1_0";
			case 4:
				return "1_0_1_3";
			default:
				return "1_0_1_"+Random.Range(1,4);
			}
		} else if (velocidadObjetos <2.5f) {
			switch (tipoSeleccionado) {
			case 0:
				return "1_0_1_0";
			case 1:
				return "0_1_0_1";
			case 2:
				return "0_0_1_"+Random.Range(1,4)+"_1";
			case 3:
				return "0_1_"+Random.Range(1,4)+"_1_"+Random.Range(0,3);
			case 4:
				return "1_0_"+Random.Range(0,4)+"_1_0";
			default:
				return "0_"+Random.Range(0,3)+"_0_1_"+Random.Range(1,4);
			}
		} else if (velocidadObjetos <3) {
			switch (tipoSeleccionado) {
			case 0:
				return "1_0_"+Random.Range(0,3)+"_1_"+Random.Range(0,3);
			case 1:
				return "0_"+Random.Range(0,4)+"_1_0_1";
			case 2:
				return "1_0_0_1_0_1";
			case 3:
				return "1_"+Random.Range(0,4)+"_0_1_1_0";
			case 4:

				return "0_1_0_1_1_0";
			default:
				return "0_1_0_"+Random.Range(0,3)+"_1_"+Random.Range(0,3);
			}
		} else {
			// Every token's range stays within 0..3, so each generated pattern passes
			// DatosSpawnValidos when four prefabs are set.
			return 	Random.Range (0, 2)+"_"+ Random.Range (0, 4)+"_"+Random.Range (0, 3)+"_"+Random.Range (0, 2)+"_"+Random.Range (0, 4)+"_"+Random.Range (0, 3)+"_"+Random.Range (0, 3);
		}
	}
	public void DestroyMoneda(string idMoneda){
	}
	
	public void DestroyObjeto(string idObjeto){
		// Broadcasts only the id; every client receives it through the SendEliminarObjeto RPC.
		photonView.RPC("SendEliminarObjeto", PhotonTargets.All, idObjeto);
	}
	public void DerstroyObjetoNoComunicar(string idObjeto, GameObject go){
		// The id must be 1-based player then type. A null go changes nothing, and an unknown type
		// deactivates the object without pooling it.
		datos=idObjeto.Split ('_');
		if (go!=null){
			go.SetActive (false);
			
			if (datos [1] == "0") {
				FactoryManager.instance.colaObjetos[int.Parse( datos[0])-1].AddBomba (go);
			} else if (datos [1] == "1") {
				FactoryManager.instance.colaObjetos[int.Parse( datos[0])-1].AddCajaNormal (go);
			} else if (datos [1] == "2") {
				FactoryManager.instance.colaObjetos[int.Parse( datos[0])-1].AddCajaBomba (go);
			} else if (datos [1] == "3") {
				FactoryManager.instance.colaObjetos[int.Parse( datos[0])-1].AddCajaMoneda (go);
			}
		}
	}
	IEnumerator DestruirMoneda (GameObject go){
		// The object is hidden at once, but it stays in the scene for one more second before
		// Destroy removes it.
		go.renderer.enabled =false;
		yield return new WaitForSeconds(1.0f);
		Destroy(go);
	}
}
