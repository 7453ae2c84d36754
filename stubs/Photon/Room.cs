// Stand-in for Photon PUN 1.x's RoomInfo (a lobby entry), Room (the room this client is in, as the
// in-process cloud keeps it) and PhotonPlayer.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class RoomInfo
{
	internal bool abierta, visibleLobby;
	internal byte maxPlayers;
	internal Hashtable propiedades;
	internal int cuenta;
	public string name { get; internal set; }
	public bool open { get { return abierta; } }
	public bool visible { get { return visibleLobby; } }
	public virtual int playerCount { get { return cuenta; } }
	public Hashtable customProperties { get { return propiedades; } }
}

public class Room : RoomInfo
{
	internal readonly List<PhotonPlayer> jugadores = new List<PhotonPlayer> ();
	internal readonly List<PhotonRpc> buffer = new List<PhotonRpc> ();
	internal readonly string[] lobby;
	internal int siguienteId = 1;

	internal Room (string nombre, bool visible, bool abierta, byte max, Hashtable props, string[] lobby)
	{
		name = nombre; visibleLobby = visible; this.abierta = abierta; maxPlayers = max; propiedades = props; this.lobby = lobby;
	}

	/// <summary>
	/// Setting open here only changes this flag; in PUN the setter also sends the room's new open
	/// state to the server, so other clients and the lobby see it.
	/// </summary>
	public new bool open { get { return abierta; } set { abierta = value; } }
	public override int playerCount { get { return jugadores.Count; } }
	/// <summary>The master client: the player with the lowest ID.</summary>
	internal PhotonPlayer master { get { return jugadores.OrderBy (p => p.ID).FirstOrDefault (); } }

	Hashtable PropiedadesLobby ()
	{
		Hashtable h = new Hashtable ();
		foreach (string k in lobby) if (propiedades.ContainsKey (k)) h [k] = propiedades [k];
		return h;
	}
	internal RoomInfo EnLobby ()
	{
		return new RoomInfo { name = name, abierta = abierta, visibleLobby = visibleLobby, maxPlayers = maxPlayers, cuenta = playerCount, propiedades = PropiedadesLobby () };
	}
	internal bool Cumple (Hashtable esperadas)
	{
		Hashtable h = PropiedadesLobby ();
		return esperadas.Keys.Cast<object> ().All (k => h.ContainsKey (k) && Equals (h [k], esperadas [k]));
	}
}

public class PhotonPlayer
{
	public readonly bool isLocal;
	public string name;
	public int ID { get; internal set; }
	public Hashtable customProperties = new Hashtable ();
	internal Room sala;

	internal PhotonPlayer (bool local, string nombre) { isLocal = local; name = nombre; ID = -1; }

	/// <summary>The player with that ID in this client's room, or null.</summary>
	public static PhotonPlayer Find (int ID)
	{
		return PhotonNetwork.room == null ? null : PhotonNetwork.room.jugadores.FirstOrDefault (p => p.ID == ID);
	}
	public override string ToString () { return "#" + ID + " '" + name + "'"; }
}
