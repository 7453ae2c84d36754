/*
 * Restarts a networked match with the same settings. The coroutine leaves the current Photon room,
 * waits until the client is connected and in the lobby, then joins a random room matching
 * NetworkManager.customGameProperties. Photon callbacks then retry, return to scene 0, or reload
 * the game scene. The static repetirPartida flag is cleared in Awake and set just before joining,
 * so those callbacks act only during a restart.
 */
using UnityEngine;
using System.Collections;

public class NetworkMiniGamePlay : MonoBehaviour
{
	public static bool repetirPartida;	
	public static NetworkMiniGamePlay instance = null;
	
	void Awake(){
		instance = this;
		repetirPartida = false;
	}

	public IEnumerator IniciarRepetirPartida() {

		if (PhotonNetwork.room != null) {
			PhotonNetwork.LeaveRoom();
		}

		// LeaveRoom is asynchronous, so this waits until room becomes null before checking the
		// connection.
		while (PhotonNetwork.room != null)
			yield return 0;


		// The join waits for CheckConexion, which returns only once the client is inside the
		// lobby.
		yield return StartCoroutine(CheckConexion());
		RepetirPartida();
		StartCoroutine (WebServices.ReportGame (NetworkManager.uniqueRoomId, NetworkManager.SeleccionNivel () + string.Empty, "1", 0, "1", false, GameConfig.GetIdUsuario(), false, 0));
	}
	
	private void RepetirPartida()
	{
		repetirPartida = true;
		PhotonNetwork.JoinRandomRoom(NetworkManager.customGameProperties, GameConfig.MAX_PLAYERS);
		//JOIN RANDOM ROOM
	}

	public IEnumerator CheckConexion() {
		while (PhotonNetwork.connectionState == ConnectionState.InitializingApplication) {
			yield return null;
		}

		while (PhotonNetwork.connectionState == ConnectionState.Connecting) {
			yield return null;
		}

		while (PhotonNetwork.connectionState == ConnectionState.Disconnecting) {
			yield return null;
		}

		// Connects only when no connection attempt is under way, passing the configured game
		// version as a string.
		if (!PhotonNetwork.connected && PhotonNetwork.connectionState != ConnectionState.Connecting) {
			PhotonNetwork.ConnectUsingSettings (GameConfig.GetValue ((int)Tag.GameConfigType.GAME_VERSION) + string.Empty);
		}

		while (PhotonNetwork.connectionState == ConnectionState.Connecting || !PhotonNetwork.connected) {
			yield return null;
		}

		while (!PhotonNetwork.insideLobby)
			yield return null;
	}

	public void OnPhotonRandomJoinFailed()
	{
		if(repetirPartida)
			NetworkManager.CreateRepetirPartida();
	}

	public void OnPhotonJoinRoomFailed(){
		if (repetirPartida) {
			Application.LoadLevel (0);
		}
	}

	// A failed connect leaves CheckConexion waiting: back to the menu, as a failed join does.
	public void OnFailedToConnectToPhoton(){
		Application.LoadLevel (0);
	}
	
	public void OnPhotonCreateGameFailed()
	{
		if (repetirPartida) {
			Debug.Log("OnPhotonCreateGameFailed "+ PhotonNetwork.connected);
			// Room creation failed, so this retries the random join.
			PhotonNetwork.JoinRandomRoom(NetworkManager.customGameProperties, GameConfig.MAX_PLAYERS);
		}

	}

	public void OnJoinedRoom(){ 
		if (repetirPartida) {
			Debug.Log ("JOINED ROOM ");
			// Pausing the message queue stops incoming network messages from being handled while
			// the scene loads.
			PhotonNetwork.isMessageQueueRunning = false;
			if((int)NetworkManager.customGameProperties["Tipo"] == 3){
				Debug.Log("JOINED ROOM "+((int)NetworkManager.customGameProperties["RetoNum"]-1) +" "+ GameConfig.RETO_ESCENARIO [(int)NetworkManager.customGameProperties ["RetoNum"] - 1]);
				// RetoNum is 1-based: RetoNum 2 reads RETO_ESCENARIO[1], and the scene loaded is
				// that entry plus one.
				Application.LoadLevel (GameConfig.RETO_ESCENARIO [(int)NetworkManager.customGameProperties ["RetoNum"] - 1] + 1);
			}else{
				Application.LoadLevel(Application.loadedLevel);
			}
			
		}
	}
	
}
