// Stand-in for the Photon cloud, in process: rooms, players, the lobby list, buffered RPCs and its
// clock, and PUN's PhotonHandler, which hands the answers to the scene's scripts a frame later
// (held while PhotonNetwork.isMessageQueueRunning is false). The host (a test or the start) plays
// the other players through the public calls below and reads back what this client sent.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>An RPC as it went through the cloud.</summary>
public class PhotonRpc
{
	public readonly PhotonPlayer sender, target;
	public readonly int viewID;
	public readonly string method;
	public readonly PhotonTargets? targets;
	public readonly object[] args;
	internal PhotonRpc (PhotonPlayer de, int vista, string metodo, PhotonTargets? destino, PhotonPlayer a, object[] argumentos)
	{
		sender = de; viewID = vista; method = metodo; targets = destino; target = a;
		// Copied as the wire would: later changes to the caller's arrays do not reach it.
		args = (argumentos ?? new object[0]).Select (x => x is Array ? ((Array)x).Clone () : x).ToArray ();
	}
	public override string ToString () { return method + "(" + string.Join (", ", args.Select (a => a is Array ? "[" + string.Join (",", ((Array)a).Cast<object> ()) + "]" : a)) + ") view " + viewID + " to " + (target != null ? target.ToString () : targets.ToString ()); }
}

public static class PhotonCloud
{
	/// <summary>The cloud's rooms, oldest first.</summary>
	public static readonly List<Room> rooms = new List<Room> ();
	/// <summary>What this client sent to other players, oldest first.</summary>
	public static readonly List<PhotonRpc> sent = new List<PhotonRpc> ();
	/// <summary>The ping PhotonNetwork.GetPing gives, in milliseconds.</summary>
	public static int ping = 30;
	/// <summary>While false, connecting fails (OnFailedToConnectToPhoton).</summary>
	public static bool reachable = true;
	/// <summary>The cloud's clock in milliseconds (Unix time, wrapping as the server's int timestamps do).</summary>
	public static int serverTime { get { return unchecked ((int)DateTimeOffset.UtcNow.ToUnixTimeMilliseconds ()); } }

	class Mensaje { public int frame; public Action accion; }
	static readonly List<Mensaje> cola = new List<Mensaje> ();
	static PhotonHandler handler;

	/// <summary>Clears the cloud and the client's state.</summary>
	public static void Reset ()
	{
		rooms.Clear (); sent.Clear (); cola.Clear ();
		ping = 30; reachable = true;
		if (handler != null) UnityEngine.Object.Destroy (handler.gameObject);
		handler = null;
		PhotonNetwork.Reiniciar ();
	}

	/// <summary>A room made by another player, its master client (returned), seen in the lobby.</summary>
	public static PhotonPlayer CreateRemoteRoom (string name, Hashtable props, string[] lobbyProps, string owner = "Remote", int maxPlayers = 4, bool open = true, bool visible = true)
	{
		NuevaSala (name, visible, open, maxPlayers, Copia (props), lobbyProps);
		if (PhotonNetwork.insideLobby) Responder (() => Avisar ("OnReceivedRoomListUpdate"));
		return AddRemotePlayer (owner, null, name);
	}

	/// <summary>Another player joins a room (by default this client's); this client is told
	/// (OnPhotonPlayerConnected) if it is in that room.</summary>
	public static PhotonPlayer AddRemotePlayer (string name, Hashtable props = null, string roomName = null)
	{
		Room r = roomName == null ? PhotonNetwork.room : Buscar (roomName);
		PhotonPlayer p = new PhotonPlayer (false, name) { ID = r.siguienteId++, sala = r };
		p.customProperties = Copia (props);
		r.jugadores.Add (p);
		if (r == PhotonNetwork.room) Responder (() => Avisar ("OnPhotonPlayerConnected", p));
		return p;
	}

	/// <summary>Another player leaves its room (OnPhotonPlayerDisconnected, and
	/// OnMasterClientSwitched if it was the master client).</summary>
	public static void RemoveRemotePlayer (PhotonPlayer player) { Salir (player); }

	/// <summary>An RPC from another player to this client, run on the view with that id.</summary>
	public static void DeliverRpc (PhotonPlayer from, int viewID, string method, params object[] args)
	{
		Responder (() => Ejecutar (viewID, method, args));
	}

	/// <summary>A buffered RPC from another player to its room (AllBuffered/OthersBuffered): this
	/// client runs it now if it is there, or when it joins.</summary>
	public static void BufferRpc (PhotonPlayer from, int viewID, string method, params object[] args)
	{
		from.sala.buffer.Add (new PhotonRpc (from, viewID, method, PhotonTargets.AllBuffered, null, args));
		if (from.sala == PhotonNetwork.room) DeliverRpc (from, viewID, method, args);
	}

	/// <summary>The connection drops (OnConnectionFail, then OnDisconnectedFromPhoton).</summary>
	public static void DropConnection (DisconnectCause cause)
	{
		Responder (() => PhotonNetwork.Desconectado (cause));
	}

	// A copy, as the wire would take it at the call.
	internal static Hashtable Copia (Hashtable h) { return h == null ? new Hashtable () : (Hashtable)h.Clone (); }

	internal static Room Buscar (string nombre) { return rooms.FirstOrDefault (r => r.name == nombre); }

	internal static Room NuevaSala (string nombre, bool visible, bool abierta, int max, Hashtable props, string[] lobby)
	{
		Room r = new Room (nombre, visible, abierta, (byte)max, props, lobby ?? new string[0]);
		rooms.Add (r);
		return r;
	}

	internal static void Salir (PhotonPlayer p)
	{
		Room r = p.sala;
		if (r == null) return;
		bool eraMaster = r.master == p;
		r.jugadores.Remove (p);
		p.sala = null;
		if (r.jugadores.Count == 0) rooms.Remove (r);
		if (p.isLocal || r != PhotonNetwork.room) return;
		Responder (() => {
			Avisar ("OnPhotonPlayerDisconnected", p);
			if (eraMaster && r.master != null) Avisar ("OnMasterClientSwitched", r.master);
		});
	}

	/// <summary>Queues an answer or event for this client, handed over on a later frame.</summary>
	internal static void Responder (Action accion)
	{
		if (handler == null) {
			GameObject g = new GameObject ("PhotonMono");
			handler = g.AddComponent<PhotonHandler> ();
			UnityEngine.Object.DontDestroyOnLoad (g);
		}
		cola.Add (new Mensaje { frame = Time.frameCount, accion = accion });
	}

	internal static void Despachar ()
	{
		while (PhotonNetwork.isMessageQueueRunning && cola.Count > 0 && cola [0].frame < Time.frameCount) {
			Mensaje m = cola [0];
			cola.RemoveAt (0);
			try { m.accion (); } catch (Exception e) { Debug.LogException (e); }
		}
	}

	/// <summary>Sends a PUN callback to every active GameObject of the scene.</summary>
	internal static void Avisar (string metodo, object arg = null)
	{
		foreach (GameObject g in UnityEngine.Object.FindObjectsOfType (typeof(GameObject)))
			g.SendMessage (metodo, arg, SendMessageOptions.DontRequireReceiver);
	}

	internal static void Ejecutar (int viewID, string metodo, object[] args)
	{
		PhotonView v = UnityEngine.Object.FindObjectsOfType (typeof(PhotonView)).Cast<PhotonView> ().FirstOrDefault (x => x.viewID == viewID);
		if (v == null) Debug.LogError ("Received RPC \"" + metodo + "\" for viewID " + viewID + " but this PhotonView does not exist!");
		else Ejecutar (v, metodo, args);
	}

	/// <summary>Runs an RPC on the [RPC] methods of that name of the view's scripts; a method with one
	/// array parameter gets all the arguments as that array.</summary>
	internal static void Ejecutar (PhotonView v, string metodo, object[] args)
	{
		args = args ?? new object[0];
		bool hecho = false;
		foreach (MonoBehaviour mb in v.GetComponents<MonoBehaviour> ()) {
			object[] a = null;
			MethodInfo mi = mb.GetType ().GetMethods (BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
				.FirstOrDefault (m => m.Name == metodo && m.IsDefined (typeof(RPC), true) && (a = Ajustar (m.GetParameters (), args)) != null);
			if (mi == null) continue;
			hecho = true;
			try {
				IEnumerator r = mi.Invoke (mb, a) as IEnumerator;
				if (r != null) mb.StartCoroutine (r);
			} catch (TargetInvocationException e) { Debug.LogException (e.InnerException); }
		}
		if (!hecho) Debug.LogError ("PhotonView with ID " + v.viewID + " has no method \"" + metodo + "\" marked with the [RPC] attribute that takes " + args.Length + " argument(s)");
	}

	static object[] Ajustar (ParameterInfo[] ps, object[] args)
	{
		if (ps.Length == args.Length && ps.Select ((p, i) => args [i] == null || p.ParameterType.IsInstanceOfType (args [i])).All (b => b)) return args;
		if (ps.Length != 1 || !ps [0].ParameterType.IsArray) return null;
		Type e = ps [0].ParameterType.GetElementType ();
		if (!args.All (x => x == null || e.IsInstanceOfType (x))) return null;
		Array arr = Array.CreateInstance (e, args.Length);
		Array.Copy (args, arr, args.Length);
		return new object[] { arr };
	}
}

/// <summary>PUN's hidden persistent object: dispatches the cloud's answers each frame.</summary>
sealed class PhotonHandler : MonoBehaviour
{
	void Update () { PhotonCloud.Despachar (); }
}
