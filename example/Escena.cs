// The host's part shared by the scenes: the nine levels that Program registers, and the small
// builders of the objects the scenes hold (blank objects, buttons, the HUD and results screen, the
// audio and player prefabs). No game logic: the game's scripts do the rest.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Escena
{
	/// <summary>The loaders of levels 0-8, so that Application.LoadLevel(n) loads scene n.</summary>
	public static void Registrar ()
	{
		Host.RegisterLevel (0, Escena0.Construir);
		Host.RegisterLevel (1, EscenaRunner.Construir);
		Host.RegisterLevel (2, EscenaFitness.Construir);
		Host.RegisterLevel (3, EscenaBalance.Construir);
		Host.RegisterLevel (4, EscenaRope.Construir);
		Host.RegisterLevel (5, EscenaClassRoom.Construir);
		Host.RegisterLevel (6, EscenaFactory.Construir);
		Host.RegisterLevel (7, EscenaKitchen.Construir);
		Host.RegisterLevel (8, EscenaLumberJack.Construir);
	}

	public static GameObject Hijo (string nombre, Transform padre = null, bool activo = true)
	{
		GameObject g = new GameObject (nombre);
		g.transform.parent = padre;
		g.SetActive (activo);
		return g;
	}

	public static T Widget<T> (string nombre, Transform padre, bool activo = true) where T : Component
	{
		return Hijo (nombre, padre, activo).AddComponent<T> ();
	}

	/// <summary>A tween that stays still until the game plays it.</summary>
	public static T Tween<T> (GameObject g) where T : UITweener
	{
		T t = g.AddComponent<T> ();
		t.enabled = false;
		return t;
	}

	/// <summary>n objects under one parent, each with a first child (waiting and vote marks, places).</summary>
	public static GameObject[] Varios (string nombre, int n = 4)
	{
		Transform padre = Hijo (nombre).transform;
		return Enumerable.Range (0, n).Select (i => { GameObject g = Hijo (nombre + i, padre); Hijo ("p", g.transform); return g; }).ToArray ();
	}

	/// <summary>An NGUI button: a collider and the message it sends to the target's object.</summary>
	public static GameObject Boton (GameObject b, Component destino, string funcion)
	{
		if (b.GetComponent<Collider> () == null) b.AddComponent<BoxCollider> ();
		UIButtonMessage m = b.AddComponent<UIButtonMessage> ();
		m.target = destino.gameObject;
		m.functionName = funcion;
		return b;
	}

	public static GameObject Boton (string nombre, Transform padre, Component destino, string funcion, bool activo = true)
	{
		return Boton (Hijo (nombre, padre, activo), destino, funcion);
	}

	/// <summary>The AudioManager prefab: its two sources.</summary>
	public static GameObject Audio ()
	{
		GameObject a = Host.Prefab ("AudioManager");
		a.AddComponent<AudioSource> ();
		a.AddComponent<AudioSource> ();
		a.AddComponent<AudioManager> ();
		return a;
	}

	static readonly string[] guiones = { "pr", "pf", "pb", "prope", "pcr", "pfac", "pkit", "plum" };

	/// <summary>The player prefab: the dresser with the game's player script (T), its controller, rig,
	/// marker, shadow and colours, its hit effect hidden.</summary>
	public static GameObject Jugador<T> () where T : MonoBehaviour
	{
		GameObject j = Host.Prefab ("Jugador");
		T p = j.AddComponent<T> ();
		PlayerConfigurador c = j.AddComponent<PlayerConfigurador> ();
		c.player = j;
		c.characterController = j.AddComponent<CharacterController> ();	// the games that don't move it drop it
		Host.FillReferences (p, 5);
		typeof(PlayerConfigurador).GetFields ().First (f => f.FieldType == typeof(T)).SetValue (c, p);
		Host.FillReferences (c);
		foreach (string n in guiones)
			if (j.transform.Find (n) != null) UnityEngine.Object.DestroyImmediate (j.transform.Find (n).gameObject);
		c.playerRig = ((Component)Campo (p, "animationTarget")).gameObject;
		((GameObject)Campo (p, "refObject")).AddComponent<MeshFilter> ();
		Campo (p, "colores", new Color32[5]);
		((GameObject)Campo (p, "efectoParticulas")).SetActive (false);	// shown when hit
		GameObject sombra = (GameObject)Campo (p, "prefabSombra");
		Hijo ("s", sombra.transform).AddComponent<MeshRenderer> ();	// the local player's coloured circle
		sombra.AddComponent<MeshRenderer> ();
		return j;
	}

	/// <summary>A field of a script by name, read, or set when a value is given.</summary>
	public static object Campo (object o, string nombre, object valor = null)
	{
		FieldInfo f = o.GetType ().GetField (nombre);
		if (valor != null) f.SetValue (o, valor);
		return f.GetValue (o);
	}

	/// <summary>The HUD and results screen that every game scene holds, with their buttons, popups,
	/// cups and labels, the replay helper (NetworkMiniGamePlay), the vote marks and the store.</summary>
	public static GamePlayGui Gui ()
	{
		GamePlayGui gui = Hijo ("GamePlayGui").AddComponent<GamePlayGui> ();
		Host.FillReferences (gui);
		gui.cuentaAtrasAnimacion.clip = new AnimationClip { name = "321" };
		GanarGui g = gui.ganarGui;
		Host.FillReferences (g, 5);
		g.colorRecordTexto = Color.yellow;
		g.levelVerde.gameObject.AddComponent<TweenScale> ();
		// The ranking shows in its own box, which the results screen hides outside ranked games.
		g.textRanking.transform.parent = Hijo ("Ranking", g.transform).transform;
		foreach (GameObject b in new[] { g.botonMenu, g.botonRepetir, gui.contenedorBotonesGanar }) b.AddComponent<TweenPosition> ();
		// The fifth cup (challenges) and the replay button each hold three parts, the third a label.
		for (int i = 0; i < 3; i++) {
			Hijo ("c" + i, g.copa [4].transform);
			Hijo ("b" + i, g.botonRepetir.transform);
		}
		g.copa [4].transform.GetChild (2).gameObject.AddComponent<UILabel> ();
		g.botonRepetir.transform.GetChild (1).gameObject.AddComponent<UILabel> ();
		g.botonRepetir.transform.GetChild (1).gameObject.AddComponent<LanguageTagLabel> ();
		// The menu button shown after resuming: its box holds two parts, the second hidden in ranked games.
		Transform caja = Hijo ("b", gui.botonMenuTrasResume.transform).transform;
		Hijo ("b0", caja);
		Hijo ("b1", caja);
		foreach (UILabel l in gui.GetComponentsInChildren<UILabel> (true)) Host.FillReferences (l);
		gui.labelPrecioDiamantes.text = "{0}";
		// The central message fades with its backdrop; the pack's price sits on its popup.
		gui.mensaje.transform.parent = gui.degraMensaje.transform;
		gui.labelPrecioDiamantes.transform.parent = gui.compraMiniJuegos.transform;
		// Shown later by the game.
		foreach (GameObject o in g.copa.Append (g.estela).Concat (new[] { gui.mensajeConfirmar, gui.comprarVidasPopUp, gui.compraMiniJuegos,
			gui.loadingCompraMiniJuegos, gui.menuGanar, gui.botonVotaEmpezar, gui.botonMenuInicio, gui.botonMenuTrasResume, gui.msgDC }))
			o.SetActive (false);
		// The buttons and what they send.
		Boton (gui.botonSalir, gui, "MostrarMensajeConfirmar");
		Boton ("Si", gui.mensajeConfirmar.transform, gui, "SalirMenuPrincipal");
		Boton ("No", gui.mensajeConfirmar.transform, gui, "OcultarMensajeConfirmar");
		Boton (gui.botonMenuInicio, gui, "SalirMenuPrincipal");
		Boton (gui.botonMenuTrasResume, gui, "ExitToMenu");
		Boton (g.botonMenu, gui, "ExitToMenu");
		Boton (g.botonResume, gui, "ContinueViewingGame");
		Boton (g.botonRepetir, gui, "RepetirPartidaBoton");
		for (int i = 1; i <= 3; i++) Boton ("Pack" + i, gui.comprarVidasPopUp.transform, gui, "ComprarPackVidas" + i);
		Boton ("NoVidas", gui.comprarVidasPopUp.transform, gui, "NoComprarVidas");
		Boton ("Comprar", gui.compraMiniJuegos.transform, gui, "ComprarMiniJuegos");
		Boton ("NoComprar", gui.compraMiniJuegos.transform, gui, "NoComprarMiniJuegos");
		Boton (g.botonFacebook, g, "ShareFacebook");
		Hijo ("Pago", g.botonFacebook.transform);
		g.botonTwitter.name = "BotonTwiter";
		Boton (g.botonTwitter, g, "ShareTwiter");
		Hijo ("NetworkMiniGamePlay").AddComponent<NetworkMiniGamePlay> ();
		Varios ("VoteOponents");
		Hijo ("IAPManager").AddComponent<IAPManager> ();
		Chat ();
		return gui;
	}

	/// <summary>The room's chat: its input, the lines, the arrow that opens it, and the delegate on its
	/// own scene view (id 2) that takes the other players' lines.</summary>
	static void Chat ()
	{
		GameObject c = Hijo ("Chat");
		c.AddComponent<UIInput> ();
		ChatRoom chat = c.AddComponent<ChatRoom> ();
		chat.mInput = c.GetComponent<UIInput> ();
		chat.chatDelegate = Hijo ("ChatDelegate").AddComponent<ChatRoomDelegate> ();
		chat.chatDelegate.gameObject.AddComponent<PhotonView> ().viewID = 2;
		Host.FillReferences (chat);
		chat.colorConMensajes = Color.yellow;
		chat.textList.textLabel = Widget<UILabel> ("Lineas", chat.textList.transform);
		chat.chatDelegate.chat = chat;
		chat.chatDelegate.textList = chat.textList;
		Host.FillReferences (chat.chatDelegate);
		Boton (chat.flecha.gameObject, chat, "OnChatPress");
	}

	/// <summary>A minigame's manager on its scene view (id 1): the audio and player prefabs, the
	/// waiting marks and the places, what the game adds (propio), the rest of its inspector
	/// references as blanks, and its training and vote buttons.</summary>
	public static M Manager<M, P> (GamePlayGui gui, Action<M> propio) where M : MonoBehaviour where P : MonoBehaviour
	{
		GameObject go = Hijo (typeof(M).Name);
		go.AddComponent<PhotonView> ().viewID = 1;
		M m = go.AddComponent<M> ();
		Campo (m, "prefabAudioManager", Audio ());
		Campo (m, "jugadorPrefab", Jugador<P> ());
		Campo (m, "waitinOpponents", Varios ("Waiting"));
		if (m.GetType ().GetField ("jugadoresPosiciones") != null) Campo (m, "jugadoresPosiciones", Varios ("Posiciones"));
		propio (m);
		Host.FillReferences (m, 10);
		// Left unset: the game sets these while it runs.
		foreach (string n in new[] { "playerPrincipal", "coronaAsignada" })
			if (m.transform.Find (n) != null) UnityEngine.Object.DestroyImmediate (m.transform.Find (n).gameObject);
		// Shown later by the game.
		foreach (GameObject g in ((GameObject[])Campo (m, "efectosConectarse")).Append ((GameObject)Campo (m, "textoTestModeReady"))) g.SetActive (false);
		if (m.GetType ().GetField ("retoLabel") != null) ((UILabel)Campo (m, "retoLabel")).gameObject.SetActive (false);
		GameObject test = (GameObject)Campo (m, "botonTestMode");
		test.SetActive (false);
		Boton (test, m, "TestMode");
		Boton (gui.botonVotaEmpezar, m, "VoteStart");
		return m;
	}

	/// <summary>A minigame's tutorial: its references filled, its presenter, speech bubble and labels
	/// hidden until it shows them.</summary>
	public static T Tutorial<T> (T t) where T : MonoBehaviour
	{
		Host.FillReferences (t);
		foreach (FieldInfo f in typeof(T).GetFields ().Where (f => typeof(UIWidget).IsAssignableFrom (f.FieldType)))
			((UIWidget)f.GetValue (t)).gameObject.SetActive (false);
		return t;
	}

	/// <summary>The floor's part of the physics stand-ins: the character controllers stand on it, at y 0.</summary>
	public static void Suelo ()
	{
		foreach (CharacterController c in UnityEngine.Object.FindObjectsOfType (typeof(CharacterController))) {
			if (c.transform.position.y < 0) c.transform.position = new Vector3 (c.transform.position.x, 0, c.transform.position.z);
			c.isGrounded = c.transform.position.y <= 0.001f;
		}
	}

	/// <summary>A bonus coin of a game, hidden until the generator shows it: renderer, collider,
	/// animation and its effect.</summary>
	public static TouchMoneda Moneda (int tipo, string nombre = "Moneda")
	{
		GameObject m = Hijo (nombre);
		m.AddComponent<MeshRenderer> ().enabled = false;
		m.AddComponent<BoxCollider> ().enabled = false;
		m.AddComponent<Animation> ();
		TouchMoneda t = m.AddComponent<TouchMoneda> ();
		t.tipo = tipo;
		Host.FillReferences (t);
		return t;
	}
}
