// Minigames ClassRoom (scene 5) and Factory (scene 6): the host builds each scene's objects, joins a room,
// taps the board and the belt, sends the engine's triggers and collisions, and plays the remote player.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[Collection ("juego")]
public class FactoryClassRoomTest : IDisposable
{
	// Longer frames keep these scenes fast; the next test gets the default back.
	public FactoryClassRoomTest () { Host.frameTime = 0.1f; }
	public void Dispose () { Host.frameTime = 1f / 30f; }

	// A room of this game before the scene loads, as NetworkManager leaves it: the tutorial's is
	// private, a match's is this client's own or one whose master is another player (returned).
	static PhotonPlayer Sala (int map, bool tutorialHecho, bool remota = false)
	{
		PhotonPlayer remoto = null;
		xAntes.Clear ();
		Juego.Nuevo ();
		PhotonCloud.Reset ();
		WWW.standIn = "http://127.0.0.1:9";
		UnityEngine.Random.seed = 7;
		XMLManager.Ini ();
		GameConfig.Ini ();
		if (tutorialHecho) GameConfig.SetTutorialHecho (map + 1, "1");
		NetworkManager.customGameProperties = new Hashtable { { "Ranked", 0 }, { "Map", map }, { "Tipo", 0 } };
		PhotonNetwork.ConnectUsingSettings ("1.20");
		Host.Run (5, () => PhotonNetwork.connected);
		if (remota) {
			remoto = PhotonCloud.CreateRemoteRoom ("remota", NetworkManager.customGameProperties, new[] { "Map", "Tipo" });
			PhotonNetwork.JoinRoom ("remota");
		} else if (tutorialHecho) PhotonNetwork.CreateRoom ("sala", true, true, 4, NetworkManager.customGameProperties, null);
		else NetworkManager.CreatePrivateTestRoom ();
		Host.Run (5, () => PhotonNetwork.room != null);
		PhotonNetwork.isMessageQueueRunning = false;
		return remoto;
	}

	static GameObject Go (string nombre, Transform padre = null, float x = 0, float z = 0)
	{
		GameObject g = new GameObject (nombre);
		g.transform.parent = padre;
		g.transform.position = new Vector3 (x, 0, z);
		return g;
	}

	static GameObject[] Varios (string nombre, int n = 4)
	{
		Transform padre = Go (nombre).transform;
		return Enumerable.Range (0, n).Select (i => { GameObject g = Go (nombre + i, padre); Go ("p", g.transform); return g; }).ToArray ();
	}

	// A button the scene shows later.
	static void Boton (GameObject b, Component destino, string funcion)
	{
		b.SetActive (false);
		b.AddComponent<BoxCollider> ();
		UIButtonMessage m = b.AddComponent<UIButtonMessage> ();
		m.target = destino.gameObject;
		m.functionName = funcion;
	}

	// A finger on the object: NGUI sends the press, the release and the click.
	static void Tocar (GameObject g)
	{
		Assert.True (g.activeInHierarchy, g.name);
		g.SendMessage ("OnPress", true);
		g.SendMessage ("OnPress", false);
		g.SendMessage ("OnClick", SendMessageOptions.DontRequireReceiver);
	}

	// The scene's shared parts: HUD and results screen, replay helper, vote marks.
	static GamePlayGui Comunes ()
	{
		GamePlayGui gui = Go ("GamePlayGui").AddComponent<GamePlayGui> ();
		Host.FillReferences (gui);
		Host.FillReferences (gui.ganarGui);
		gui.ganarGui.levelVerde.gameObject.AddComponent<TweenScale> ();
		foreach (UILabel l in gui.GetComponentsInChildren<UILabel> (true)) Host.FillReferences (l);
		Go ("NetworkMiniGamePlay").AddComponent<NetworkMiniGamePlay> ();
		Varios ("VoteOponents");
		return gui;
	}

	static GamePlayGui Gui { get { return GamePlayGui.instance; } }

	static GameObject Audio ()
	{
		GameObject a = Host.Prefab ("AudioManager");
		a.AddComponent<AudioSource> ();
		a.AddComponent<AudioSource> ();
		return a.AddComponent<AudioManager> ().gameObject;
	}

	// The shared player prefab: the dresser with this game's player script (the others are not on it).
	static GameObject Jugador<T> () where T : MonoBehaviour
	{
		GameObject j = Host.Prefab ("Jugador");
		dynamic p = j.AddComponent<T> ();
		PlayerConfigurador c = j.AddComponent<PlayerConfigurador> ();
		c.player = j;
		Host.FillReferences (p, 5);
		Host.FillReferences (c);
		foreach (var f in typeof(PlayerConfigurador).GetFields ().Where (f => f.FieldType.IsSubclassOf (typeof(MonoBehaviour)) && f.FieldType != typeof(SkinnedMeshCombiner))) {
			UnityEngine.Object.DestroyImmediate (((Component)f.GetValue (c)).gameObject);
			f.SetValue (c, f.FieldType == typeof(T) ? p : null);
		}
		c.playerRig = p.animationTarget.gameObject;
		p.refObject.AddComponent<MeshFilter> ();
		p.colores = new Color32[5];
		Go ("s", p.prefabSombra.transform);
		p.prefabSombra.AddComponent<MeshRenderer> ();
		return j;
	}

	// ---------------------------------------------------------------- ClassRoom

	static ClassRoomManager EscenaClassRoom ()
	{
		ClassRoomManager cm = null;
		Host.Build (() => {
			GamePlayGui gui = Comunes ();
			GameObject go = Go ("ClassRoomManager");
			go.AddComponent<PhotonView> ();
			cm = go.AddComponent<ClassRoomManager> ();
			ClassRoomGeneracion gen = Go ("ClassRoomGeneracion").AddComponent<ClassRoomGeneracion> ();
			Host.FillReferences (gen);
			cm.prefabAudioManager = Audio ();
			cm.jugadorPrefab = Jugador<PlayerClassRoom> ();
			cm.animacionesChico = cm.animacionesChica = new[] { new AnimationClip { name = "idle" } };
			cm.waitinOpponents = Varios ("Waiting");
			cm.jugadoresPosiciones = Varios ("Pupitres");
			Transform pizarra = Go ("Pizarra").transform;
			cm.botonesPizarra = Enumerable.Range (0, 8).Select (i => {
				GameObject b = Go ("Boton" + i, pizarra);
				b.AddComponent<BoxCollider> ();
				BotonPizarraClassRoom bp = b.AddComponent<BotonPizarraClassRoom> ();
				bp.circulo = Go ("circulo", b.transform).AddComponent<UISprite> ();
				bp.numero = Go ("numero", b.transform).AddComponent<UISprite> ();
				foreach (UISprite s in new[] { bp.circulo, bp.numero }) { s.gameObject.AddComponent<TweenAlpha> (); s.gameObject.AddComponent<TweenAlpha> (); }
				return bp;
			}).ToArray ();
			cm.efectoBotonesOk = Varios ("Ok", 8);
			cm.efectoBotonesWrong = Varios ("Wrong", 8);
			cm.prefabBorrador = Host.Prefab ("Borrador");
			cm.prefabBorrador.tag = "Obstaculos";
			Host.FillReferences (cm, 10);
			Boton (cm.botonTestMode, cm, "TestMode");
			Boton (gui.botonVotaEmpezar, cm, "VoteStart");
			Host.FillReferences (Go ("Tutorial").AddComponent<TutorialClassRoom> ());
		});
		return cm;
	}

	static BotonPizarraClassRoom[] Mostrados (ClassRoomManager cm)
	{
		return cm.botonesPizarra.Where (b => b.mostrado).OrderBy (b => b.valor).ToArray ();
	}

	// Taps the shown numbers 1..n in order (and the coin, if there is one).
	static void Resolver (ClassRoomManager cm)
	{
		Assert.True (Host.Run (5, () => Mostrados (cm).Length > 0));
		foreach (BotonPizarraClassRoom b in Mostrados (cm).Where (b => b.valor >= 0).ToArray ()) Tocar (b.gameObject);
	}

	[Fact]
	public void ClassRoomTutorial ()
	{
		Sala (4, false);
		ClassRoomManager cm = EscenaClassRoom ();
		ClassRoomGeneracion gen = ClassRoomGeneracion.instance;
		UILabel hecho = ((TutorialClassRoom)UnityEngine.Object.FindObjectOfType (typeof(TutorialClassRoom))).tutoHecho;
		Assert.True (Host.Run (20, () => cm.iniciado));
		// A number out of order is not an error yet: the step waits for the right order.
		Assert.True (Host.Run (5, () => Mostrados (cm).Length > 0));
		Tocar (Mostrados (cm).Last ().gameObject);
		Host.Run (5);
		Assert.False (cm.muerto);
		Assert.Equal (0, gen.indiceSecuencia);
		for (int paso = 0; paso < 4; paso++) {
			Resolver (cm);
			Assert.True (Host.Run (3, () => gen.indiceSecuencia == paso + 1), "paso " + paso);
		}
		Assert.True (Host.Run (2, () => hecho.text == "TUTO_ALONE"));
		GameConfig.Ini ();
		Assert.True (GameConfig.GetTutorialHecho (5));
		// Alone now: the step after next no longer waits, and not tapping it is a fault.
		Resolver (cm);
		Assert.True (Host.Run (10, () => cm.muerto));
		Assert.Equal (5, gen.indiceSecuencia);
	}

	// The engine's collision when the teacher's eraser reaches a pupil.
	static bool Borrador (GameObject jugador)
	{
		GameObject b = GameObject.Find ("Borrador(Clone)");
		if (b == null || Vector3.Distance (b.transform.position, jugador.transform.position + Vector3.up) > 0.01f) return false;
		jugador.SendMessage ("OnCollisionEnter", new Collision { gameObject = b });
		return true;
	}

	[Fact]
	public void ClassRoomEntrenamiento ()
	{
		Sala (4, true);
		ClassRoomManager cm = EscenaClassRoom ();
		Assert.True (Host.Run (10, () => cm.botonTestMode.activeSelf));
		Tocar (cm.botonTestMode);
		Assert.True (Host.Run (20, () => cm.iniciado));
		Assert.True (cm.testMode && PhotonNetwork.room.name.StartsWith ("test_"));
		Resolver (cm);
		Assert.True (Host.Run (6, () => ClassRoomGeneracion.instance.indiceSecuencia == 1));
		Assert.False (cm.muerto);
		// A number out of order is an error: the teacher throws the eraser and the game ends.
		Host.Run (3, () => Mostrados (cm).Length > 0);
		Tocar (Mostrados (cm).Last ().gameObject);
		Assert.True (cm.muerto);
		GameObject yo = cm.jugadores [0];
		Assert.True (Host.Run (3, () => Borrador (yo)));
		Assert.True (yo.GetComponent<PlayerClassRoom> ().efectoParticulas.activeSelf);
		Assert.True (Host.Run (5, () => Gui.mostradoMenuGanar));
		Assert.Matches ("NEW_RECORD TIME 00:0[1-9]", Gui.ganarGui.tiempoActual.text);
	}

	// The remote master's room: its board sequence comes buffered and its ready reaches this client.
	static PhotonPlayer SalaRemota (int map, string[] secuencia = null, string[] posiciones = null, float tiempo = 60)
	{
		PhotonPlayer remoto = Sala (map, true, true);
		if (secuencia != null)
			PhotonCloud.BufferRpc (remoto, 1, "SendSecuencia", secuencia, posiciones, secuencia.Select (x => tiempo).ToArray ());
		PhotonCloud.DeliverRpc (remoto, 1, "SendReady", (object)new[] { "1", "Remoto", "1_1_1_1_1_1_1_1_1", "" + remoto.ID, "-1", "3", "0" });
		return remoto;
	}

	// Both vote to start without waiting for more players: the countdown runs and the game starts.
	static void Votar (PhotonPlayer remoto, GameObject boton, Func<bool> iniciado)
	{
		Assert.True (Host.Run (10, () => boton.activeSelf));
		Tocar (boton);
		PhotonCloud.DeliverRpc (remoto, 1, "SendVoto", 1);
		Assert.True (Host.Run (10, iniciado));
		Assert.Contains (PhotonCloud.sent, r => r.method == "SendForzeReady");
	}

	// The remote player (1) dies while alive: this client wins, first.
	static void GanaPorMuerte (PhotonPlayer remoto, bool[] vivos, Func<bool> antes)
	{
		Assert.True (vivos [0]);
		PhotonCloud.DeliverRpc (remoto, 1, "SendMuerte", 1, 2, 3.5f);
		Assert.True (Host.Run (3, antes));
		Assert.True (Host.Run (5, () => Gui.mostradoMenuGanar));
		Assert.Equal ("WINNER_POS 1", Gui.ganarGui.textCabecera.text);
	}

	[Fact]
	public void ClassRoomOnline ()
	{
		string[] sec = Enumerable.Repeat ("1_2_-1", 100).ToArray ();
		PhotonPlayer remoto = SalaRemota (4, sec, Enumerable.Repeat ("3_8_5", 100).ToArray ());
		ClassRoomManager cm = EscenaClassRoom ();
		Assert.True (Host.Run (5, () => cm.jugadores [0] != null && cm.jugadores [1] != null));
		Assert.Equal (2, NetworkManager.numJugadorRoom);
		Votar (remoto, Gui.botonVotaEmpezar, () => cm.iniciado);
		// The master's sequence is on the board: the decoy -1 in slot 5, 1 in slot 3, 2 in slot 8.
		Assert.True (Host.Run (2, () => Mostrados (cm).Length == 3));
		Assert.Equal (new[] { 4, 2, 7 }, Mostrados (cm).Select (b => b.posicion));
		GanaPorMuerte (remoto, cm.jugadoresVivos, () => Borrador (cm.jugadores [0]));
		Assert.False (cm.muerto);
	}

	// Number order on the master's board: a decoy need not be tapped, the coin that the generator puts
	// in place of a step's last number gives a bonus, a tapped decoy is an error.
	[Fact]
	public void ClassRoomNumeros ()
	{
		string[] sec = Enumerable.Range (0, 100).Select (i => i % 2 == 0 ? "1_2_-1" : "1_2_3").ToArray ();
		PhotonPlayer remoto = SalaRemota (4, sec, Enumerable.Repeat ("3_8_5", 100).ToArray (), 1.5f);
		ClassRoomManager cm = EscenaClassRoom ();
		Votar (remoto, Gui.botonVotaEmpezar, () => cm.iniciado);
		Resolver (cm);
		Assert.Contains (PhotonCloud.sent, r => r.method == "SendAcierto" && (int)r.args [0] == 2);
		Assert.True (Host.Run (30, () => {
			if (Mostrados (cm).Any (b => b.valor == 0)) return true;
			foreach (BotonPizarraClassRoom b in Mostrados (cm).Where (b => b.valor > 0)) Tocar (b.gameObject);
			return false;
		}));
		Assert.Equal (new[] { 0, 1, 2 }, Mostrados (cm).Select (b => b.valor));
		Resolver (cm);
		Assert.Equal (1, cm.bonusExtraMoneda);
		Assert.True (Host.Run (3, () => Mostrados (cm).Length == 3));
		Tocar (Mostrados (cm) [0].gameObject);
		Assert.True (cm.muerto);
		Assert.True (Host.Run (3, () => Borrador (cm.jugadores [1])));
	}

	// ---------------------------------------------------------------- Factory

	// An object of the belt (0 bomb, 1 box, 2 bomb box, 3 coin box), turned to ride toward +x.
	static GameObject Obstaculo (int tipo)
	{
		GameObject g = Host.Prefab ("Obstaculo" + tipo);
		g.tag = "Obstaculos";
		g.transform.rotation = Quaternion.Euler (0, 180, 0);
		Go ("tapa", Go ("caja", g.transform).transform).AddComponent<Animation> ();
		g.AddComponent<BoxCollider> ();
		g.AddComponent<Animation> ();
		ObstaculoFactory o = g.AddComponent<ObstaculoFactory> ();
		o.renderer = g.AddComponent<MeshRenderer> ();
		o.colliders = new Collider[0];
		Host.FillReferences (o);
		return g;
	}

	static FactoryManager EscenaFactory ()
	{
		FactoryManager fm = null;
		Host.Build (() => {
			GamePlayGui gui = Comunes ();
			GameObject go = Go ("FactoryManager");
			go.AddComponent<PhotonView> ();
			fm = go.AddComponent<FactoryManager> ();
			FactoryGeneracion gen = go.AddComponent<FactoryGeneracion> ();
			gen.obstaculosPrefab = Enumerable.Range (0, 4).Select (Obstaculo).ToArray ();
			gen.respawnPositions = Enumerable.Range (0, 4).Select (i => Go ("Respawn" + i, null, -3, i)).ToArray ();
			Host.FillReferences (gen);
			fm.prefabAudioManager = Audio ();
			fm.jugadorPrefab = Jugador<PlayerFactory> ();
			fm.animacionesChico = fm.animacionesChica = new[] { new AnimationClip { name = "idle" } };
			fm.waitinOpponents = Varios ("Waiting");
			fm.jugadoresPosiciones = Varios ("Puestos");
			TutorialFactory t = Go ("TutorialDetector", null, -1).AddComponent<TutorialFactory> ();
			t.gameObject.AddComponent<BoxCollider> ();
			Host.FillReferences (t);
			t.dedo.AddComponent<TweenAlpha> ();
			t.dedo.AddComponent<TweenRotation> ();
			fm.tutorialDetector = t.gameObject;
			Host.FillReferences (fm, 10);
			Boton (fm.botonTestMode, fm, "TestMode");
			Boton (gui.botonVotaEmpezar, fm, "VoteStart");
			Host.FillReferences (Go ("Cinta").AddComponent<CintaFactory> ());
		});
		return fm;
	}

	// The engine's trigger: an object of the belt entering the tutorial's detector or a player.
	static readonly Dictionary<ObstaculoFactory, float> xAntes = new Dictionary<ObstaculoFactory, float> ();
	static ObstaculoFactory[] Cinta (params GameObject[] zonas)
	{
		ObstaculoFactory[] todos = UnityEngine.Object.FindObjectsOfType (typeof(ObstaculoFactory)).Cast<ObstaculoFactory> ().ToArray ();
		foreach (ObstaculoFactory o in todos) {
			float x = o.transform.position.x, x0;
			if (xAntes.TryGetValue (o, out x0))
				foreach (GameObject z in zonas.Where (z => z != null && z.activeInHierarchy && x0 < z.transform.position.x && x >= z.transform.position.x))
					if (o.collider.enabled) z.SendMessage ("OnTriggerEnter", o.collider, SendMessageOptions.DontRequireReceiver);
			xAntes [o] = x;
		}
		return todos;
	}

	// The belt's shown objects of a type, the one nearest the player first.
	static ObstaculoFactory[] EnCinta (int tipo)
	{
		return Cinta ().Where (o => o.tipo == tipo && o.renderer.enabled).OrderByDescending (o => o.transform.position.x).ToArray ();
	}

	[Fact]
	public void FactoryTutorial ()
	{
		Sala (5, false);
		FactoryManager fm = EscenaFactory ();
		Assert.True (Host.Run (20, () => fm.iniciado));
		GameObject yo = fm.jugadores [0];
		for (int i = 0; i < 3; i++) {
			// A bomb at the detector pauses the belt until the player taps it.
			Assert.True (Host.Run (15, () => { Cinta (fm.tutorialDetector, yo); return fm.pausar; }), "bomba " + i);
			Host.Run (1);
			Assert.True (fm.pausar);
			Tocar (EnCinta (0) [0].gameObject);
			Assert.True (Host.Run (2, () => !fm.pausar), "sigue " + i);
		}
		Assert.True (Host.Run (6, () => { Cinta (fm.tutorialDetector, yo); return GameConfig.GetTutorialHecho (6); }));
		Assert.Equal ("TUTO_ALONE", fm.tutorialDetector.GetComponent<TutorialFactory> ().tutoHecho.text);
		Assert.False (fm.muerto);
		// Alone now: bombs pass the detector and one reaching the player ends the game.
		Assert.True (Host.Run (30, () => { Cinta (fm.tutorialDetector, yo); Assert.False (fm.pausar); return fm.muerto; }));
	}

	static FactoryManager EntrenamientoFactory ()
	{
		Sala (5, true);
		FactoryManager fm = EscenaFactory ();
		Assert.True (Host.Run (10, () => fm.botonTestMode.activeSelf));
		Tocar (fm.botonTestMode);
		Assert.True (Host.Run (20, () => fm.iniciado));
		Assert.True (fm.testMode && PhotonNetwork.room.name.StartsWith ("test_"));
		return fm;
	}

	[Fact]
	public void FactoryEntrenamiento ()
	{
		FactoryManager fm = EntrenamientoFactory ();
		// Boxes ride the belt; a tap on a plain box is a wrong tap.
		Assert.True (Host.Run (10, () => EnCinta (1).Any (o => o.transform.position.x > -1)));
		Tocar (EnCinta (1) [0].gameObject);
		Assert.True (fm.muerto);
		Assert.True (Host.Run (5, () => Gui.mostradoMenuGanar));
		Assert.Matches ("NEW_RECORD TIME 00:0[1-9]", Gui.ganarGui.tiempoActual.text);
	}

	[Fact]
	public void FactoryOnline ()
	{
		PhotonPlayer remoto = SalaRemota (5);
		FactoryManager fm = EscenaFactory ();
		Assert.True (Host.Run (5, () => fm.jugadores [0] != null && fm.jugadores [1] != null));
		Assert.Equal (2, NetworkManager.numJugadorRoom);
		Votar (remoto, Gui.botonVotaEmpezar, () => fm.iniciado);
		// The other player's wave rides its own lane (respawn 1) as a copy this client cannot tap.
		PhotonCloud.DeliverRpc (remoto, 1, "SpawnObstacle", 1, "0_1", "0_0", 1.125f);
		Host.Run (0.2f);
		GameObject bomba = GameObject.Find ("1_0_0_0");
		Assert.True (bomba != null && GameObject.Find ("1_1_0_1") != null);
		Assert.True (bomba.transform.position.x > -3 && bomba.transform.position.z == 1);
		Tocar (bomba);
		Host.Run (1);
		Assert.True (bomba.activeSelf);
		// This client's own waves go to everyone.
		Assert.True (Host.Run (6, () => PhotonCloud.sent.Any (r => r.method == "SpawnObstacle" && (int)r.args [0] == 2)));
		// The other player taps its bomb away, then dies: this client is the winner.
		PhotonCloud.DeliverRpc (remoto, 1, "SendEliminarObjeto", "1_0_0_0");
		Host.Run (0.1f);
		Assert.False (bomba.activeSelf);
		GanaPorMuerte (remoto, fm.jugadoresVivos, () => !fm.jugadoresVivos [0]);
		Assert.False (fm.muerto);
	}

	static bool Abierta (ObstaculoFactory o)
	{
		return (bool)typeof(ObstaculoFactory).GetField ("sorpresaAbierta", BindingFlags.NonPublic | BindingFlags.Instance).GetValue (o);
	}

	// Tap judging as the waves speed up: bombs and opened bomb boxes are tapped away, an opened coin
	// box gives a bonus, plain boxes reaching the player do no harm; a bomb reaching the player kills.
	[Fact]
	public void FactoryToques ()
	{
		FactoryManager fm = EntrenamientoFactory ();
		GameObject yo = fm.jugadores [0];
		int bombas = 0;
		Assert.True (Host.Run (60, () => {
			foreach (ObstaculoFactory o in Cinta (yo).Where (o => o.transform.position.x > -1 && o.collider.enabled && o.renderer.enabled))
				if (o.IsBomba () || (o.tipo == 3 && Abierta (o))) {
					bombas += o.IsBomba () ? 1 : 0;
					Tocar (o.gameObject);
				}
			return fm.bonusExtraMoneda > 0 || fm.muerto;
		}));
		Assert.False (fm.muerto);
		Assert.True (bombas > 3 && FactoryGeneracion.instance.velocidadObjetos >= 1.6f);
		Assert.True (Host.Run (30, () => { Cinta (yo); return fm.muerto; }));
		Assert.True (Host.Run (5, () => Gui.mostradoMenuGanar));
	}
}
