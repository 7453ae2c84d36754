// Minigames Kitchen (scene 7) and LumberJack (scene 8): the host builds each scene's objects with the
// game's components and the inspector references they read, joins a room and plays the taps and the
// remote players; the game's managers, generators and tutorials do the rest.
using System.Collections;
using System.Linq;
using UnityEngine;
using Xunit;

[Collection ("juego")]
public class KitchenLumberJackTest
{
	// The other player of an online match, his number in the room, and whether he made the room.
	static PhotonPlayer rival;
	static int numRival;

	// A room of this game (Map = scene - 1) as NetworkManager leaves it before the scene loads: a
	// private one for the tutorial, else made by this player or joined in another's.
	static void Sala (int map, bool tutorialHecho, bool suya = false)
	{
		Juego.Nuevo ();
		PhotonCloud.Reset ();
		Random.seed = 7;
		WWW.standIn = "http://127.0.0.1:9";
		XMLManager.Ini ();
		GameConfig.Ini ();
		if (tutorialHecho) GameConfig.SetTutorialHecho (map + 1, "1");
		Hashtable p = new Hashtable { { "Ranked", 0 }, { "Map", map }, { "Tipo", 0 } };
		NetworkManager.customGameProperties = p;
		PhotonNetwork.ConnectUsingSettings ("1.20");
		Host.Run (5, () => PhotonNetwork.connected);
		rival = suya ? PhotonCloud.CreateRemoteRoom ("sala", p, null) : null;
		if (suya) PhotonNetwork.JoinRoom ("sala");
		else if (tutorialHecho) PhotonNetwork.CreateRoom ("sala", true, true, 4, p, null);
		else NetworkManager.CreatePrivateTestRoom ();
		Host.Run (5, () => PhotonNetwork.room != null);
		PhotonNetwork.isMessageQueueRunning = false;
	}

	static GameObject Hijo (string nombre, Transform padre)
	{
		GameObject g = new GameObject (nombre);
		g.transform.parent = padre;
		return g;
	}

	// Four objects under one parent, each with a first child (waiting marks, vote marks, places).
	static GameObject[] Cuatro (string nombre)
	{
		Transform padre = new GameObject (nombre).transform;
		return Enumerable.Range (0, 4).Select (i => { GameObject g = Hijo (nombre + i, padre); Hijo ("p", g.transform); return g; }).ToArray ();
	}

	static T[] Varios<T> (string nombre, int n, Transform padre) where T : Component
	{
		return Enumerable.Range (0, n).Select (i => Hijo (nombre + i, padre).AddComponent<T> ()).ToArray ();
	}

	// HUD and results screen, replay helper, vote marks and the audio prefab.
	static GameObject Comunes ()
	{
		GamePlayGui gui = new GameObject ("GamePlayGui").AddComponent<GamePlayGui> ();
		Host.FillReferences (gui);
		Host.FillReferences (gui.ganarGui);
		gui.ganarGui.levelVerde.gameObject.AddComponent<TweenScale> ();
		gui.ganarGui.botonMenu.AddComponent<TweenPosition> ();
		gui.ganarGui.botonRepetir.AddComponent<TweenPosition> ();
		gui.botonVotaEmpezar.SetActive (false);
		gui.menuGanar.SetActive (false);
		foreach (UILabel l in gui.GetComponentsInChildren<UILabel> (true)) Host.FillReferences (l);
		new GameObject ("NetworkMiniGamePlay").AddComponent<NetworkMiniGamePlay> ();
		Cuatro ("VoteOponents");
		GameObject a = Host.Prefab ("AudioManager");
		a.AddComponent<AudioSource> ();
		a.AddComponent<AudioSource> ();
		a.AddComponent<AudioManager> ();
		return a;
	}

	// A hidden coin of the given game: renderer, collider, animation and its effect.
	static GameObject Moneda (int tipo)
	{
		GameObject m = new GameObject ("Moneda" + tipo);
		m.AddComponent<MeshRenderer> ().enabled = false;
		m.AddComponent<BoxCollider> ().enabled = false;
		m.AddComponent<Animation> ();
		TouchMoneda t = m.AddComponent<TouchMoneda> ();
		t.tipo = tipo;
		Host.FillReferences (t);
		return m;
	}

	// The shared player prefab: the dresser with every game's player script; the game keeps its own.
	static GameObject Jugador<T> () where T : Component
	{
		GameObject j = Host.Prefab ("Jugador");
		T p = j.AddComponent<T> ();
		PlayerConfigurador c = j.AddComponent<PlayerConfigurador> ();
		Host.FillReferences (p, 5);
		typeof(PlayerConfigurador).GetFields ().First (f => f.FieldType == typeof(T)).SetValue (c, p);
		Host.FillReferences (c);
		c.playerRig.AddComponent<Animation> ();
		foreach (string n in new[] { "pr", "pf", "pb", "prope", "pcr", "pfac", "pkit", "plum" })
			if (j.transform.Find (n) != null) Object.DestroyImmediate (j.transform.Find (n).gameObject);
		((GameObject)typeof(T).GetField ("refObject").GetValue (p)).AddComponent<MeshFilter> ();
		typeof(T).GetField ("colores").SetValue (p, new Color32[5]);
		GameObject sombra = (GameObject)typeof(T).GetField ("prefabSombra").GetValue (p);
		Hijo ("s", sombra.transform);
		sombra.AddComponent<MeshRenderer> ();
		return j;
	}

	static KitchenManager Cocina ()
	{
		KitchenManager km = null;
		Host.Build (() => {
			GameObject audio = Comunes ();
			KitchenGeneracion gen = new GameObject ("KitchenGeneracion").AddComponent<KitchenGeneracion> ();
			gen.moneda = Moneda (7);
			Host.FillReferences (gen);
			GameObject go = new GameObject ("KitchenManager");
			go.AddComponent<PhotonView> ();
			km = go.AddComponent<KitchenManager> ();
			km.prefabAudioManager = audio;
			km.jugadorPrefab = Jugador<PlayerKitchen> ();
			km.waitinOpponents = Cuatro ("Waiting");
			km.platos = Varios<BotonPlatoKitchen> ("Plato", 4, go.transform);
			foreach (BotonPlatoKitchen b in km.platos) {
				b.gameObject.AddComponent<BoxCollider> ();
				Hijo ("fruta", b.transform).AddComponent<UISprite> ();
				Host.FillReferences (b);
			}
			km.comanda = Varios<UISprite> ("Comanda", 9, go.transform);
			Host.FillReferences (km, 12);
			Object.DestroyImmediate (km.coronaAsignada);
			km.botonTestMode.SetActive (false);
			foreach (AnimationClip c in km.animacionesChico.Concat (km.animacionesChica)) c.name = "clip";
			Tutorial<TutorialKitchen> ();
		});
		return km;
	}

	// The tutorial's presenter and labels, hidden until it shows them.
	static T Tutorial<T> () where T : Component
	{
		T t = new GameObject (typeof(T).Name).AddComponent<T> ();
		Host.FillReferences (t);
		foreach (UIWidget w in t.GetComponentsInChildren<UIWidget> ()) w.gameObject.SetActive (false);
		return t;
	}

	// The tutorial's "now alone" message, once it shows.
	static bool Solo (string tutorial)
	{
		Transform l = GameObject.Find (tutorial).transform.Find ("tutoHecho");
		return l.gameObject.activeSelf && l.GetComponent<UILabel> ().text == "TUTO_ALONE";
	}

	static LumberJackManager Bosque ()
	{
		LumberJackManager lm = null;
		Host.Build (() => {
			GameObject audio = Comunes ();
			LumberJackGeneracion gen = new GameObject ("LumberJackGeneracion").AddComponent<LumberJackGeneracion> ();
			gen.monedas = new[] { Moneda (8).GetComponent<TouchMoneda> () };
			Host.FillReferences (gen);
			GameObject go = new GameObject ("LumberJackManager");
			go.AddComponent<PhotonView> ();
			lm = go.AddComponent<LumberJackManager> ();
			lm.prefabAudioManager = audio;
			lm.jugadorPrefab = Jugador<PlayerLumberJack> ();
			lm.waitinOpponents = Cuatro ("Waiting");
			lm.guiBotones = new GameObject ("Botones");
			Hijo ("Hacha", lm.guiBotones.transform).AddComponent<BotonHachaLumberJack> ().gameObject.AddComponent<BoxCollider> ();
			Transform medidor = new GameObject ("Medidor").transform;
			lm.inicioMedidor = Hijo ("Inicio", medidor).transform;
			lm.finMedidor = Hijo ("Fin", medidor).transform;
			lm.finMedidor.localPosition = new Vector3 (100, 0, 0);
			lm.aguja = Hijo ("Aguja", medidor).transform;
			lm.zonaAcierto = Hijo ("Zona", medidor).transform;
			lm.tutoLumber = Tutorial<TutorialLumberJack> ();
			lm.tutoLumber.enabled = false;
			lm.troncos = Varios<Animation> ("Tronco", 4, go.transform);
			PalomoLumberjack palomo = new GameObject ("Palomo").AddComponent<PalomoLumberjack> ();
			palomo.pos = new GameObject ("SalidaPalomo");
			PalomoForward vuelo = Hijo ("Vuelo", palomo.transform).AddComponent<PalomoForward> ();
			vuelo.sombra = Hijo ("Sombra", vuelo.transform);
			Host.FillReferences (lm, 10);
			Object.DestroyImmediate (lm.coronaAsignada);
			lm.botonTestMode.SetActive (false);
			foreach (AnimationClip c in lm.animacionesChico.Concat (lm.animacionesChica)) c.name = "clip";
			lm.guiBotones.SetActive (false);
		});
		return lm;
	}

	// Tutorial (first play, private room): the first order waits, paused and without a time-out, until
	// it is done (a wrong plate is only ignored); then the tutorial is saved as done and the next order
	// runs alone, its time-out ending the game.
	[Fact]
	public void CocinaTutorial ()
	{
		Sala (6, false);
		KitchenManager km = Cocina ();
		Assert.True (Host.Run (15, () => km.iniciado && km.botonesSecuencia != null));
		Host.Run (8);
		Plato (km, false);
		Assert.True (GamePlayGui.instance.pausar && !km.muerto && km.pausar);
		Assert.True (Host.Run (5, () => { Plato (km, true); return !km.pausar; }));
		Assert.Equal ("1", XMLManager.LeerFichero ("/game.xml") [15 + 6]);
		Assert.True (Host.Run (3, () => Solo ("TutorialKitchen")));
		Assert.True (Host.Run (3, () => KitchenGeneracion.instance.indiceSecuencia == 1));
		Assert.True (Host.Run (10, () => km.muerto));
		Assert.True (Host.Run (5, () => GamePlayGui.instance.mostradoMenuGanar));
	}

	[Fact]
	public void LenadorTutorial ()
	{
		Sala (7, false);
		LumberJackManager lm = Bosque ();
		Assert.True (Host.Run (15, () => lm.iniciado));
		Host.Run (5);
		Hacha (lm, false);
		Host.Step ();
		Assert.True (!lm.muerto && LumberJackGeneracion.instance.indiceSecuencia == 0);
		for (int i = 1; i <= 3; i++) {
			Assert.False (GameConfig.GetTutorialHecho (TF.LUMBERJACK));
			Hacha (lm, true);
			Assert.True (Host.Run (2, () => LumberJackGeneracion.instance.indiceSecuencia == i));
		}
		Assert.Equal ("1", XMLManager.LeerFichero ("/game.xml") [15 + 7]);
		Assert.True (Host.Run (3, () => Solo ("TutorialLumberJack")));
		Assert.True (Host.Run (10, () => lm.muerto));
		Assert.True (Host.Run (5, () => GamePlayGui.instance.mostradoMenuGanar));
	}

	// Training: the orders come from the generator, a right order goes on, a wrong plate ends the
	// game with the time survived, and a tapped coin counts in the bonus.
	[Fact]
	public void CocinaEntrenamiento ()
	{
		Sala (6, true);
		KitchenManager km = Cocina ();
		Assert.True (Host.Run (10, () => km.botonTestMode.activeSelf));
		Host.Call (km, "TestMode");
		Assert.True (Host.Run (20, () => km.iniciado && km.botonesSecuencia != null));
		Assert.StartsWith ("test_", PhotonNetwork.room.name);
		int ronda = KitchenGeneracion.instance.indiceSecuencia;
		Assert.Equal (KitchenGeneracion.instance.secuenciaMovimientos [ronda], string.Join ("_", km.botonesSecuencia));
		Moneda (KitchenGeneracion.instance.moneda);
		Assert.True (Host.Run (10, () => { Plato (km, true); return KitchenGeneracion.instance.indiceSecuencia > ronda; }));
		Assert.True (Host.Run (3, () => km.platos [0].gameObject.activeSelf));
		Plato (km, false);
		Final (() => km.tiempoFinal);
		Assert.True (km.muerto);
	}

	[Fact]
	public void LenadorEntrenamiento ()
	{
		Sala (7, true);
		LumberJackManager lm = Bosque ();
		Assert.True (Host.Run (10, () => lm.botonTestMode.activeSelf));
		Host.Call (lm, "TestMode");
		Assert.True (Host.Run (20, () => lm.iniciado));
		Assert.StartsWith ("test_", PhotonNetwork.room.name);
		Moneda (LumberJackGeneracion.instance.monedas [0].gameObject);
		Hacha (lm, true);
		Assert.True (Host.Run (1, () => LumberJackGeneracion.instance.indiceSecuencia == 1));
		Hacha (lm, false);
		Final (() => lm.tiempoFinal);
		Assert.True (lm.muerto);
		// The pigeons fly across the scene and start again from their perch when they hit the edge.
		Transform palomo = GameObject.Find ("Palomo").transform;
		Assert.True (palomo.position.x > 10 && palomo.Find ("Vuelo").localPosition.x > 5);
		palomo.gameObject.SendMessage ("OnTriggerEnter", palomo.gameObject.AddComponent<BoxCollider> ());
		Assert.Equal (Vector3.zero, palomo.position);
	}

	// Presses the axe when the moving needle is (or is not) inside the range the meter shows.
	static void Hacha (LumberJackManager lm, bool bien)
	{
		Host.Run (5, () => {
			float antes = lm.aguja.localPosition.x;
			Host.Step ();
			float x = lm.aguja.localPosition.x, c = lm.zonaAcierto.localPosition.x, m = lm.zonaAcierto.localScale.x / 2;
			return x != antes && (bien ? x >= c - m + 1 && x <= c + m - 1 : x < c - m - 1 || x > c + m + 1);
		});
		lm.guiBotones.GetComponentInChildren<BotonHachaLumberJack> ().gameObject.SendMessage ("OnPress", true);
	}

	// Online with a second player: ready, vote, countdown, the master's rounds reaching the other by
	// RPC (here the other made the room and is the master); the other's death makes this player win.
	[Fact]
	public void CocinaEnLinea ()
	{
		Sala (6, true, true);
		KitchenManager km = Cocina ();
		string[] rondas = Enumerable.Repeat ("3_8", 100).ToArray ();
		PhotonCloud.BufferRpc (rival, km.photonView.viewID, "SendSecuencia", rondas, Enumerable.Repeat (4f, 100).ToArray ());
		Partida (km);
		Assert.Equal (rondas, KitchenGeneracion.instance.secuenciaMovimientos);
		Assert.True (Host.Run (5, () => { Plato (km, true); return KitchenGeneracion.instance.indiceSecuencia == 1; }));
		Assert.Contains (PhotonCloud.sent, r => r.method == "SendFrutaCaldero");
		Ganar (km, () => km.muerto);
	}

	[Fact]
	public void LenadorEnLinea ()
	{
		Sala (7, true);
		LumberJackManager lm = Bosque ();
		Partida (lm);
		Assert.Equal (LumberJackGeneracion.instance.secuenciaMovimientos, PhotonCloud.sent.Single (r => r.method == "SendSecuencia").args [0]);
		Hacha (lm, true);
		Assert.True (Host.Run (1, () => LumberJackGeneracion.instance.indiceSecuencia == 1));
		Assert.Contains (PhotonCloud.sent, r => r.method == "SendCortar");
		Ganar (lm, () => lm.muerto);
	}

	// The other player (joining, or already in his room) sends his data, both vote and the match
	// starts; only the master client sent the rounds, to everyone and buffered.
	static void Partida (Photon.MonoBehaviour m)
	{
		int vista = m.photonView.viewID;
		numRival = rival == null ? 2 : 1;
		if (rival == null) rival = PhotonCloud.AddRemotePlayer ("Rival");
		PhotonCloud.DeliverRpc (rival, vista, "SendReady", numRival + "", "Rival", PlayerConfig.GetFormatRPCConfig (), rival.ID + "", "-1", "1", "0");
		Assert.True (Host.Run (10, () => GamePlayGui.instance.botonVotaEmpezar.activeSelf));
		Host.Call (m, "VoteStart");
		PhotonCloud.DeliverRpc (rival, vista, "SendVoto", numRival);
		Assert.True (Host.Run (10, () => (bool)m.GetType ().GetField ("iniciado").GetValue (m)));
		Assert.Equal (3 - numRival, NetworkManager.numJugadorRoom);
		Assert.Equal (PhotonNetwork.isMasterClient ? 1 : 0, PhotonCloud.sent.Count (r => r.method == "SendSecuencia" && r.targets == PhotonTargets.AllBuffered));
		Assert.Contains (PhotonCloud.sent, r => r.method == "SendForzeReady");
	}

	static void Ganar (Photon.MonoBehaviour m, System.Func<bool> muerto)
	{
		PhotonCloud.DeliverRpc (rival, m.photonView.viewID, "SendMuerte", numRival, 2, 1f);
		Assert.True (Host.Run (5, () => GamePlayGui.instance.mostradoMenuGanar));
		Assert.False (muerto ());
		Assert.Equal ("WINNER_POS 1", GamePlayGui.instance.ganarGui.textCabecera.text);
	}

	// A coin shows up and is tapped.
	static void Moneda (GameObject m)
	{
		Assert.True (Host.Run (15, () => m.collider.enabled && m.renderer.enabled));
		m.SendMessage ("OnClick");
	}

	// The results screen with one bonus coin and the time survived on the HUD (its clock starts a
	// frame before the manager's).
	static void Final (System.Func<float> t)
	{
		Assert.True (Host.Run (5, () => GamePlayGui.instance.mostradoMenuGanar));
		float tiempo = t ();
		Host.Run (3);
		Assert.Equal ("+1", GamePlayGui.instance.ganarGui.textMonedas.text);
		string hud = GamePlayGui.instance.time.text;
		Assert.InRange (int.Parse (hud.Substring (hud.Length - 5, 2)) * 60 + int.Parse (hud.Substring (hud.Length - 2)), (int)tiempo, (int)tiempo + 1);
	}

	// Taps a shown plate holding (or not) the fruit the order asks for next.
	static void Plato (KitchenManager km, bool bien)
	{
		int[] s = km.botonesSecuencia;
		BotonPlatoKitchen b = km.platos.FirstOrDefault (p => p.gameObject.activeSelf && km.indiceSecuenciaSecuencia < s.Length && (p.fruta == s [km.indiceSecuenciaSecuencia]) == bien);
		if (b != null) b.gameObject.SendMessage ("OnClick");
		Host.Step ();
	}
}
