// Stand-in for Photon PUN 1.x's client side: PhotonNetwork (connection, lobby, rooms, view ids),
// PhotonTargets, ConnectionState, DisconnectCause, ServerSettings and the peer. Operations go to
// the in-process cloud (PhotonCloud) and are answered on a later frame, as the real server does.
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

public enum PhotonTargets { All, Others, AllBuffered, OthersBuffered }
public enum ConnectionState { Disconnected, Connecting, Connected, Disconnecting, InitializingApplication }
public enum DisconnectCause { ExceptionOnConnect, Exception, TimeoutDisconnect, DisconnectByServer, InternalReceiveException }

public class ServerSettings { public string ServerAddress = "app-eu.exitgamescloud.com"; }

public class PhotonPeer
{
	public int DisconnectTimeout = 10000;
	// The cloud's time less the local tick count, known once a timestamp was fetched.
	internal int? desfase;
	/// <summary>The cloud's time as this client reckons it; 0 until a timestamp was fetched.</summary>
	public int ServerTimeInMilliSeconds { get { return desfase.HasValue ? unchecked (Environment.TickCount + desfase.Value) : 0; } }
}

public static class PhotonNetwork
{
	public static ServerSettings PhotonServerSettings;
	public static PhotonPeer networkingPeer;
	public static bool autoJoinLobby, autoCleanUpPlayerObjects, isMessageQueueRunning;
	public static PhotonPlayer player { get; internal set; }
	public static Room room { get; internal set; }
	public static ConnectionState connectionState { get; internal set; }
	public static bool insideLobby { get; internal set; }
	static int ultimoViewId;

	static PhotonNetwork () { Reiniciar (); }
	internal static void Reiniciar ()
	{
		PhotonServerSettings = new ServerSettings ();
		networkingPeer = new PhotonPeer ();
		autoJoinLobby = autoCleanUpPlayerObjects = isMessageQueueRunning = true;
		player = new PhotonPlayer (true, "");
		room = null;
		connectionState = ConnectionState.Disconnected;
		insideLobby = false;
		ultimoViewId = 0;
	}

	public static bool connected { get { return connectionState == ConnectionState.Connected; } }
	public static string playerName { get { return player.name; } set { player.name = value; } }
	public static bool isMasterClient { get { return room != null && room.master == player; } }
	/// <summary>Everyone in the cloud's rooms, plus this client while it is outside a room.</summary>
	public static int countOfPlayers { get { return PhotonCloud.rooms.Sum (r => r.playerCount) + (connected && room == null ? 1 : 0); } }
	public static int GetPing () { return PhotonCloud.ping; }
	/// <summary>Asks the cloud its time; the answer (half a ping on its way) sets the peer's reckoning.</summary>
	public static void FetchServerTimestamp ()
	{
		if (!connected) { Debug.Log ("FetchServerTimestamp() was skipped. Client is not connected."); return; }
		PhotonCloud.Responder (() => {
			if (connected) networkingPeer.desfase = unchecked (PhotonCloud.serverTime + PhotonCloud.ping / 2 - Environment.TickCount);
		});
	}

	/// <summary>The lobby's list: the visible rooms, each with only its lobby-listed properties.</summary>
	public static RoomInfo[] GetRoomList ()
	{
		if (!insideLobby) return new RoomInfo[0];
		return PhotonCloud.rooms.Where (r => r.visible).Select (r => r.EnLobby ()).ToArray ();
	}

	/// <summary>
	/// gameVersion is ignored in this stub, unlike PUN, where only clients that connect with the
	/// same version string see and join each other's rooms.
	/// </summary>
	public static void ConnectUsingSettings (string gameVersion)
	{
		if (connectionState != ConnectionState.Disconnected) {
			Debug.LogWarning ("ConnectUsingSettings() failed. Can only connect while in state 'Disconnected'. Current state: " + connectionState);
			return;
		}
		connectionState = ConnectionState.Connecting;
		PhotonCloud.Responder (() => {
			if (!PhotonCloud.reachable) {
				connectionState = ConnectionState.Disconnected;
				PhotonCloud.Avisar ("OnFailedToConnectToPhoton", DisconnectCause.ExceptionOnConnect);
				return;
			}
			connectionState = ConnectionState.Connected;
			PhotonCloud.Avisar ("OnConnectedToPhoton");
			AlMaster ();
		});
	}

	// Back on the master server: into the lobby, or just connected to it.
	static void AlMaster ()
	{
		if (!autoJoinLobby) { PhotonCloud.Avisar ("OnConnectedToMaster"); return; }
		insideLobby = true;
		PhotonCloud.Avisar ("OnJoinedLobby");
		PhotonCloud.Avisar ("OnReceivedRoomListUpdate");
	}

	public static void Disconnect ()
	{
		if (connectionState == ConnectionState.Disconnected) return;
		connectionState = ConnectionState.Disconnecting;
		PhotonCloud.Responder (() => Desconectado (null));
	}

	internal static void Desconectado (object causa)
	{
		PhotonCloud.Salir (player);
		room = null;
		insideLobby = false;
		connectionState = ConnectionState.Disconnected;
		if (causa != null) PhotonCloud.Avisar ("OnConnectionFail", causa);
		PhotonCloud.Avisar ("OnDisconnectedFromPhoton");
	}

	static bool Listo (string op)
	{
		if (connected) return true;
		Debug.LogError (op + " failed. Client is not connected to Photon.");
		return false;
	}

	public static void CreateRoom (string roomName, bool isVisible, bool isOpen, int maxPlayers)
	{
		CreateRoom (roomName, isVisible, isOpen, maxPlayers, null, null);
	}
	public static void CreateRoom (string roomName, bool isVisible, bool isOpen, int maxPlayers, Hashtable customRoomProperties, string[] propsToListInLobby)
	{
		if (!Listo ("CreateRoom")) return;
		Hashtable props = PhotonCloud.Copia (customRoomProperties);
		PhotonCloud.Responder (() => {
			if (!connected) return; // the connection dropped before the answer
			string nombre = roomName ?? Guid.NewGuid ().ToString ();
			if (PhotonCloud.Buscar (nombre) != null) { PhotonCloud.Avisar ("OnPhotonCreateGameFailed"); return; }
			Room r = PhotonCloud.NuevaSala (nombre, isVisible, isOpen, maxPlayers, props, propsToListInLobby);
			Entrar (r, "OnCreatedRoom");
		});
	}

	public static void JoinRoom (string roomName)
	{
		if (!Listo ("JoinRoom")) return;
		PhotonCloud.Responder (() => {
			if (!connected) return;
			Room r = PhotonCloud.Buscar (roomName);
			if (r == null || !r.open || r.playerCount >= r.maxPlayers) PhotonCloud.Avisar ("OnPhotonJoinRoomFailed");
			else Entrar (r, null);
		});
	}

	public static void JoinRandomRoom () { JoinRandomRoom (null, 0); }
	/// <summary>Joins the first open, visible room with space whose lobby-listed properties equal the
	/// expected ones (and whose size is maxPlayers, unless 0).</summary>
	public static void JoinRandomRoom (Hashtable expectedCustomRoomProperties, byte maxPlayers)
	{
		if (!Listo ("JoinRandomRoom")) return;
		Hashtable esperadas = PhotonCloud.Copia (expectedCustomRoomProperties);
		PhotonCloud.Responder (() => {
			if (!connected) return;
			Room r = PhotonCloud.rooms.FirstOrDefault (s => s.open && s.visible && s.playerCount < s.maxPlayers
				&& (maxPlayers == 0 || s.maxPlayers == maxPlayers) && s.Cumple (esperadas));
			if (r == null) PhotonCloud.Avisar ("OnPhotonRandomJoinFailed");
			else Entrar (r, null);
		});
	}

	static void Entrar (Room r, string aviso)
	{
		if (room != null) PhotonCloud.Salir (player);
		insideLobby = false;
		player.ID = r.siguienteId++;
		player.sala = r;
		r.jugadores.Add (player);
		room = r;
		if (aviso != null) PhotonCloud.Avisar (aviso);
		PhotonCloud.Avisar ("OnJoinedRoom");
		foreach (PhotonRpc b in r.buffer) {
			PhotonRpc rpc = b;
			PhotonCloud.Responder (() => PhotonCloud.Ejecutar (rpc.viewID, rpc.method, rpc.args));
		}
	}

	public static void LeaveRoom ()
	{
		if (room == null) { Debug.LogWarning ("PhotonNetwork.room is null. You don't have to call LeaveRoom() when you're not in one."); return; }
		PhotonCloud.Responder (() => {
			if (room == null) return;
			PhotonCloud.Salir (player);
			room = null;
			PhotonCloud.Avisar ("OnLeftRoom");
			AlMaster ();
		});
	}

	public static int AllocateViewID () { return player.ID * 1000 + ++ultimoViewId; }
	/// <summary>
	/// The body is empty here, so a released ID is never handed out again, unlike PUN, which frees
	/// the ID for a later AllocateViewID.
	/// </summary>
	public static void UnAllocateViewID (int viewID) { }
	/// <summary>
	/// Only this client's copy is destroyed and nothing is sent, unlike PUN, which also removes the
	/// object on the other clients and clears its buffered instantiation.
	/// </summary>
	public static void Destroy (GameObject go) { UnityEngine.Object.Destroy (go); }

	internal static void RPC (PhotonView vista, string metodo, PhotonTargets? destino, PhotonPlayer jugador, object[] args)
	{
		if (room == null) { Debug.LogWarning ("Cannot send RPCs in Lobby! RPC dropped."); return; }
		PhotonRpc rpc = new PhotonRpc (player, vista.viewID, metodo, destino, jugador, args);
		if (jugador == null || !jugador.isLocal) PhotonCloud.sent.Add (rpc);
		if (destino == PhotonTargets.AllBuffered || destino == PhotonTargets.OthersBuffered) room.buffer.Add (rpc);
		if (destino == PhotonTargets.All || destino == PhotonTargets.AllBuffered || (jugador != null && jugador.isLocal))
			PhotonCloud.Ejecutar (vista, metodo, args);
	}
}
