/*
 * Sets up a two-player networked runner match with Photon. On Start, each client turns message
 * processing back on and broadcasts SendReady with its own room number. Each received call marks
 * ready slots and creates any player objects not yet created. Once both slots are ready, the
 * PlayerRunner components are switched on after a delay based on ping. Only the slot that equals
 * this client's room number is owned locally and followed by the camera.
 */
using UnityEngine;
using System.Collections;

public class GameManager : Photon.MonoBehaviour
{

	public bool iniciado = false;
	public bool pause = false;
	
	public GameObject jugadorPrefab;
	/// <summary>
	/// Both arrays are sized by the local MAXPLAYERS of 2. jugadoresPosiciones must hold at least
	/// two spawn points.
	/// </summary>
	public GameObject[] jugadores = new GameObject[MAXPLAYERS];
	public GameObject[] jugadoresPosiciones;

	
	private const int MAXPLAYERS = 2;
	public bool[] jugadoresReady = new bool[MAXPLAYERS];


	public GameManager(){
		for (int i=0;i<MAXPLAYERS;i++)
			jugadoresReady[i] = false;
	}

	// Use this for initialization
	void Start ()
	{
		// Turns message processing back on so that incoming RPCs on this view, including other
		// clients' SendReady calls, get handled.
		PhotonNetwork.isMessageQueueRunning = true;
		photonView.RPC ("SendReady", PhotonTargets.All, NetworkManager.numJugadorRoom);
	}

	// Update is called once per frame
	void Update ()
	{

	}

	/// <summary>
	/// Makes player slot 0 jump at 2, 5, 8 and 11 seconds after the coroutine starts. It needs
	/// jugadores[0] to exist already.
	/// </summary>
	IEnumerator IA ()
	{

		yield return new WaitForSeconds (2);
		jugadores [0].GetComponent<PlayerRunner> ().Saltar ();
		yield return new WaitForSeconds (3);
		jugadores [0].GetComponent<PlayerRunner> ().Saltar ();
		yield return new WaitForSeconds (3);
		jugadores [0].GetComponent<PlayerRunner> ().Saltar ();
		yield return new WaitForSeconds (3);
		jugadores [0].GetComponent<PlayerRunner> ().Saltar ();
		
	}
	
	
	/// <summary>
	/// A call with numJugador n marks slots 0 to n-1 as ready. For example, a call from player 2
	/// marks and creates both slots, while a call from player 1 covers only slot 0. Slots are never
	/// cleared, so each object is created once per client.
	/// </summary>
	[RPC] private void SendReady (int numJugador)
	{
		for (int i=0; i<numJugador; i++) {
			if (!jugadoresReady [i]) {
				jugadoresReady[i] = true;
				// The owner is this client's player, not the sender of the call.
				InstanciarPlayerLocal (i + 1, NetworkManager.numJugadorRoom);
			}
		}
		CheckAllReady (numJugador);
	}
	
	/// <summary>
	/// Finishes the setup only when every slot is ready, and it can start ActivarJugadores again on
	/// each later SendReady call.
	/// </summary>
	private bool CheckAllReady (int numJugador)
	{
		
		for (int i=0; i<MAXPLAYERS; i++) {
			if (!jugadoresReady [i]) {
				Debug.Log ("TODOS NO! READY");
			    return false;
			}
		}


		StartCoroutine (ActivarJugadores (numJugador));
		Debug.Log ("TODOS READY");
		iniciado = true;
		return false;
	}

	IEnumerator ActivarJugadores (int numJugador)
	{
		// The delay applies only when the call that completed the set came from player 2. It is
		// the ping in milliseconds divided by 350, so a ping of 175 ms gives a wait of 0.5 s.
		if (numJugador == 2)
			yield return new WaitForSeconds ((float)PhotonNetwork.GetPing () / 350);
		for (int i=0; i<MAXPLAYERS; i++) {
			jugadores [i].GetComponent<PlayerRunner> ().enabled = true;
			
		}
	}

	/// <summary>
	/// numJugador is 1-based. The object takes its position from the spawn point at the same slot
	/// and its rotation from the prefab.
	/// </summary>
	private void InstanciarPlayerLocal (int numJugador, int numOwner)
	{
		jugadores [numJugador - 1] = Instantiate (jugadorPrefab, jugadoresPosiciones [numJugador-1].transform.position, jugadorPrefab.transform.rotation) as GameObject;
		jugadores [numJugador - 1].GetComponent<PlayerRunner> ().owner = (numJugador == numOwner);
		if (numJugador == numOwner) {
			Camera.main.transform.parent.transform.GetComponent<SmoothFollow2D>().target = jugadores[numJugador - 1].transform;
			Camera.main.transform.parent.transform.GetComponent<SmoothFollow2D>().enabled = true;
		}
			
	}
	
}
