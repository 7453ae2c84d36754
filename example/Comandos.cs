// The player's part and the other players': one command a line, each a host action on the engine and
// Photon stand-ins (a tap, a key, touches, tilt, time going by, a remote player's move), answered
// with one line saying what was done or why not. No game logic: the game's scripts do the rest.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Comandos
{
	// The remote players by nick.
	static readonly Dictionary<string, PhotonPlayer> jugadores = new Dictionary<string, PhotonPlayer> ();
	static int lineasLeidas;

	public const string Ayuda = "commands: tap NAME [N] | text NAME WORDS | key KEYCODE | touch X Y | release | swipe up|down|left|right | tilt X Y"
		+ " | button TEXT | wait SECONDS | room NICK MAP TIPO [ranked] | join NICK | rpc NICK METHOD ARGS... | leave NICK | drop | labels | log";

	/// <summary>Runs one command line and gives the lines to print.</summary>
	public static string[] Ejecutar (string linea)
	{
		string[] p = linea.Trim ().Split ((char[])null, StringSplitOptions.RemoveEmptyEntries);
		if (p.Length == 0 || p [0].StartsWith ("#")) return new string[0];
		try {
			switch (p [0].ToLowerInvariant ()) {
			case "tap":
				// A number after the name picks the Nth of the active objects of that name.
				int n = 0;
				bool enesimo = p.Length > 2 && int.TryParse (p [p.Length - 1], out n);
				return Uno (Tap (string.Join (" ", p.Skip (1).Take (p.Length - (enesimo ? 2 : 1))), n));
			case "text": return Uno (Texto (p [1], Resto (p, 2)));
			case "key": return Uno (Tecla ((KeyCode)Enum.Parse (typeof(KeyCode), p [1], true)));
			case "touch": return Uno (Tocar (Num (p [1]), Num (p [2])));
			case "release": return Uno (Soltar ());
			case "swipe": return Uno (Deslizar (p [1].ToLowerInvariant ()));
			case "button": return Uno (Boton (Resto (p, 1)));
			case "tilt":
				Input.acceleration = new Vector3 (Num (p [1]), Num (p [2]), 0);
				return Uno ("tilt " + Input.acceleration);
			case "wait": return Uno (Esperar (Num (p [1])));
			case "room": return Uno (Sala (p [1], int.Parse (p [2]), int.Parse (p [3]), p.Length > 4 && p [4] == "ranked"));
			case "join": return Uno (Entrar (p [1]));
			case "rpc": return Uno (Rpc (p [1], p [2], p.Skip (3).ToArray ()));
			case "leave": return Uno (Salir (p [1]));
			case "drop":
				PhotonCloud.DropConnection (DisconnectCause.DisconnectByServer);
				return Uno ("the connection drops");
			case "labels": return Etiquetas ();
			case "log": return Registro ();
			default: return Uno ("unknown command: " + linea.Trim () + "; " + Ayuda);
			}
		} catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException || e is OverflowException) {
			return Uno ("bad command: " + linea.Trim () + "; " + Ayuda);
		}
	}

	static string[] Uno (string s) { return new[] { s }; }
	static string Resto (string[] p, int desde) { return string.Join (" ", p.Skip (desde)); }
	static float Num (string s) { return float.Parse (s, CultureInfo.InvariantCulture); }

	/// <summary>The active object with that name, or whose path ends with it (Parent/Child).</summary>
	public static GameObject[] Buscar (string nombre)
	{
		return UnityEngine.Object.FindObjectsOfType (typeof(GameObject)).Cast<GameObject> ()
			.Where (g => Ruta (g) == nombre || Ruta (g).EndsWith ("/" + nombre)).ToArray ();
	}

	static string Ruta (GameObject g) { return g.transform.parent == null ? g.name : Ruta (g.transform.parent.gameObject) + "/" + g.name; }

	static string Uno (string nombre, out GameObject g, int n = 0)
	{
		GameObject[] gs = Buscar (nombre);
		g = gs.Length == 1 && n <= 1 ? gs [0] : n >= 1 && n <= gs.Length ? gs [n - 1] : null;
		if (gs.Length == 0) return "no such active object: " + nombre;
		if (g == null) return gs.Length + " active objects are named " + nombre + " (a number after the name picks one): " + string.Join (", ", gs.Select (Ruta));
		return null;
	}

	/// <summary>NGUI's tap on the object: the press, the release and the click. An object whose
	/// collider is off takes no tap, as on a phone. True if tapped.</summary>
	public static bool Tocar (GameObject g)
	{
		if (g == null || !g.activeInHierarchy || (g.collider != null && !g.collider.enabled)) return false;
		g.SendMessage ("OnPress", true, SendMessageOptions.DontRequireReceiver);
		g.SendMessage ("OnPress", false, SendMessageOptions.DontRequireReceiver);
		g.SendMessage ("OnClick", SendMessageOptions.DontRequireReceiver);
		return true;
	}

	static string Tap (string nombre, int n)
	{
		GameObject g;
		string error = Uno (nombre, out g, n);
		if (error != null) return error;
		return Tocar (g) ? "tapped " + Ruta (g) : Ruta (g) + ": its collider is off";
	}

	static string Texto (string nombre, string palabras)
	{
		GameObject g;
		string error = Uno (nombre, out g);
		if (error != null) return error;
		UIInput input = g.GetComponent<UIInput> ();
		if (input == null) return Ruta (g) + " is not a text field";
		input.text = palabras;
		g.SendMessage ("OnSubmit", SendMessageOptions.DontRequireReceiver);
		return "typed \"" + palabras + "\" into " + Ruta (g);
	}

	/// <summary>A key held for one frame (Escape is the phone's back).</summary>
	public static string Tecla (KeyCode k)
	{
		Input.PressKey (k);
		Host.Step ();
		Input.ReleaseKey (k);
		Host.Step ();
		return "key " + k;
	}

	// The finger on the screen: it begins, then stays until released.
	static Vector2 dedo;
	static bool tocando;

	static string Tocar (float x, float y)
	{
		dedo = new Vector2 (x, y);
		tocando = true;
		Input.SetTouches (new Touch { phase = TouchPhase.Began, position = dedo });
		Host.Step ();
		Input.SetTouches (new Touch { phase = TouchPhase.Stationary, position = dedo });
		return "touch at " + x + " " + y;
	}

	static string Soltar ()
	{
		if (!tocando) return "no finger on the screen";
		tocando = false;
		Input.SetTouches (new Touch { phase = TouchPhase.Ended, position = dedo });
		Host.Step ();
		Input.SetTouches ();
		return "released";
	}

	/// <summary>A swipe over three frames: the finger goes down, moves 100 points that way, lifts.</summary>
	public static string Deslizar (string hacia)
	{
		Vector2 d = hacia == "up" ? new Vector2 (0, 100) : hacia == "down" ? new Vector2 (0, -100)
			: hacia == "left" ? new Vector2 (-100, 0) : hacia == "right" ? new Vector2 (100, 0) : Vector2.zero;
		if (d == Vector2.zero) return "swipe up, down, left or right";
		Vector2 inicio = new Vector2 (Screen.width / 2, Screen.height / 2);
		foreach (TouchPhase f in new[] { TouchPhase.Began, TouchPhase.Moved, TouchPhase.Ended }) {
			Input.SetTouches (new Touch { phase = f, position = f == TouchPhase.Began ? inicio : inicio + d, deltaPosition = f == TouchPhase.Moved ? d : Vector2.zero });
			Host.Step ();
		}
		// A frame with no touch, which ends the gesture.
		Input.SetTouches ();
		Host.Step ();
		return "swiped " + hacia;
	}

	/// <summary>A press on the GUI button (OnGUI) with that text, drawn in the last frame; it takes
	/// the press in the next frame.</summary>
	static string Boton (string texto)
	{
		if (!GUI.buttons.Contains (texto)) return "no GUI button says " + texto + " on screen";
		GUI.Press (texto);
		Host.Step ();
		return "pressed the GUI button " + texto;
	}

	static string Esperar (float segundos)
	{
		Host.Run (segundos);
		return "waited " + segundos.ToString (CultureInfo.InvariantCulture) + " s (game time " + Time.time.ToString ("0.0", CultureInfo.InvariantCulture) + " s, level " + Application.loadedLevel + ")";
	}

	/// <summary>A remote player's room, as NetworkManager.CreatePartida makes it: a friends' game (Tipo 1)
	/// shows its owner (the id of the seeded player with that nick) and nick; a ranked one shows
	/// Ranked and Tipo, and its name starts with its scene.</summary>
	static string Sala (string nick, int mapa, int tipo, bool ranked)
	{
		Hashtable p = new Hashtable { { "Map", ranked ? mapa + 1 : mapa }, { "Tipo", tipo }, { "Ranked", ranked ? 1 : 0 } };
		string[] lobby = ranked ? new[] { "Ranked", "Tipo" } : tipo == 1 ? new[] { "Map", "Tipo", "Own", "Nick" } : new[] { "Map", "Tipo", "Ranked" };
		if (tipo == 1) {
			p ["Own"] = GameServerStandIn.Sembrados.Where (j => j [1] == nick).Select (j => j [0]).FirstOrDefault () ?? nick;
			p ["Nick"] = nick;
		}
		string nombre = (ranked ? mapa + 1 + "_" : "") + "room_" + nick;
		jugadores [nick] = PhotonCloud.CreateRemoteRoom (nombre, p, lobby, nick);
		return nick + " opens the room " + nombre + " (Map " + p ["Map"] + ", Tipo " + tipo + (ranked ? ", ranked" : "") + ")";
	}

	static string Entrar (string nick)
	{
		if (PhotonNetwork.room == null) return "the player is in no room";
		PhotonPlayer p = jugadores [nick] = PhotonCloud.AddRemotePlayer (nick);
		return nick + " joins " + PhotonNetwork.room.name + " as player ID " + p.ID;
	}

	static string Salir (string nick)
	{
		PhotonPlayer p;
		if (!jugadores.TryGetValue (nick, out p)) return "no such player: " + nick;
		jugadores.Remove (nick);
		PhotonCloud.RemoveRemotePlayer (p);
		return nick + " leaves";
	}

	/// <summary>A remote player's RPC to the scene's view that has the method, the words converted to
	/// its parameters (an array parameter takes the rest, or a comma-separated word).</summary>
	static string Rpc (string nick, string metodo, string[] args)
	{
		PhotonPlayer p;
		if (!jugadores.TryGetValue (nick, out p)) return "no such player: " + nick;
		foreach (PhotonView v in UnityEngine.Object.FindObjectsOfType (typeof(PhotonView)))
			foreach (MonoBehaviour mb in v.GetComponents<MonoBehaviour> ())
				foreach (MethodInfo mi in mb.GetType ().GetMethods (BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
					.Where (m => m.Name == metodo && m.IsDefined (typeof(RPC), true))) {
					object[] valores = Convertir (mi.GetParameters (), args);
					if (valores == null) continue;
					PhotonCloud.DeliverRpc (p, v.viewID, metodo, valores);
					return nick + " sends " + metodo + "(" + string.Join (", ", args) + ") to view " + v.viewID;
				}
		return "no view of the scene takes " + metodo + " with " + args.Length + " argument(s)";
	}

	static object[] Convertir (ParameterInfo[] ps, string[] args)
	{
		try {
			if (ps.Length == 1 && ps [0].ParameterType.IsArray && args.Length != 1)
				return new object[] { Lista (ps [0].ParameterType.GetElementType (), args) };
			if (ps.Length != args.Length) return null;
			return ps.Select ((q, i) => q.ParameterType.IsArray ? Lista (q.ParameterType.GetElementType (), args [i].Split (',')) : Valor (q.ParameterType, args [i])).ToArray ();
		} catch (FormatException) {
			return null;
		}
	}

	static object Lista (Type e, string[] args)
	{
		Array a = Array.CreateInstance (e, args.Length);
		for (int i = 0; i < args.Length; i++) a.SetValue (Valor (e, args [i]), i);
		return a;
	}

	static object Valor (Type t, string s) { return t == typeof(string) ? s : Convert.ChangeType (s, t, CultureInfo.InvariantCulture); }

	/// <summary>What the screen shows: the texts of the labels, the sprites the game set, the clip
	/// each animation plays, the objects a tap reaches that show neither text nor sprite, then what
	/// OnGUI drew in the last frame.</summary>
	public static string[] Etiquetas ()
	{
		return Activos<UILabel> ().Where (Muestra).Select (l => Ruta (l.gameObject) + ": " + l.text)
			.Concat (Activos<UISprite> ().Where (Muestra).Select (s => Ruta (s.gameObject) + ": sprite " + s.spriteName))
			.Concat (Activos<Animation> ().Where (a => a.isPlaying && a.played.Count > 0).Select (a => Ruta (a.gameObject) + ": plays " + a.played.Last ()))
			.Concat (Activos<Collider> ().Where (c => c.enabled && Tocable (c.gameObject)).Select (c => Ruta (c.gameObject) + ": can be tapped"))
			.Concat (GUI.labels.Select (t => "GUI: " + t)).ToArray ();
	}

	static T[] Activos<T> () where T : Component { return (T[])UnityEngine.Object.FindObjectsOfType (typeof(T)); }

	// Shows a text or a sprite; faded out (alpha 0) it is not seen.
	static bool Muestra (UIWidget w) { return Tiene (w) && w.alpha > 0f; }

	static bool Tiene (UIWidget w)
	{
		return w is UILabel ? !string.IsNullOrEmpty (((UILabel)w).text) : w is UISprite && !string.IsNullOrEmpty (((UISprite)w).spriteName);
	}

	// Takes NGUI's tap (has OnClick or OnPress) and has no text or sprite of its own or its children's,
	// shown or faded out.
	static bool Tocable (GameObject g)
	{
		const BindingFlags todos = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
		return g.GetComponents<MonoBehaviour> ().Any (mb => mb.GetType ().GetMethods (todos).Any (m => m.Name == "OnClick" || m.Name == "OnPress"))
			&& !g.GetComponentsInChildren<UIWidget> ().Any (Tiene);
	}

	static string[] Registro ()
	{
		string[] l = Debug.lines.ToArray ();
		if (lineasLeidas > l.Length) lineasLeidas = 0;
		string[] nuevas = l.Skip (lineasLeidas).ToArray ();
		lineasLeidas = l.Length;
		return nuevas;
	}
}
