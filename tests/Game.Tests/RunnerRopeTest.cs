// Minigames Runner (scene 1) and Rope (scene 4): the host builds each scene's objects with the
// game's components and their inspector references, loads the level and plays the player.
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using Xunit;

[Collection ("juego")]
public class RunnerRopeTest : IDisposable
{
	// Frames of 0.1 s keep the long runs short; the engine's default comes back after each test.
	public void Dispose () { Host.frameTime = 1f / 30f; }

	static GameObject Obj (string nombre, Transform padre, params Type[] tipos)
	{
		GameObject g = new GameObject (nombre);
		if (padre != null) g.transform.parent = padre;
		foreach (Type t in tipos) g.AddComponent (t);
		return g;
	}

	static GameObject Prefab (string nombre, params Type[] tipos)
	{
		GameObject g = Host.Prefab (nombre);
		foreach (Type t in tipos) g.AddComponent (t);
		return g;
	}

	static GameObject[] Varios (string nombre, Transform padre, int n, bool conHijo = false)
	{
		GameObject[] r = new GameObject[n];
		for (int i = 0; i < n; i++) {
			r [i] = Obj (nombre + i, padre);
			if (conHijo) Obj ("hijo", r [i].transform);
		}
		return r;
	}

	static GameObject Boton (string nombre, GameObject destino, string funcion)
	{
		GameObject b = Obj (nombre, null, typeof(UIButtonMessage));
		b.GetComponent<UIButtonMessage> ().target = destino;
		b.GetComponent<UIButtonMessage> ().functionName = funcion;
		b.SetActive (false);
		return b;
	}

	static AnimationClip[] Clips (string juego)
	{
		return new[] { "idle", "saltar" }.Select (n => new AnimationClip { name = "anim_" + juego + "_chico_" + n }).ToArray ();
	}

	static T Llenar<T> (T c, int largo = 4) where T : Component { Host.FillReferences (c, largo); return c; }

	static GameObject audio;

	/// <summary>What both scenes hold besides the game's own manager and generator.</summary>
	static void Comunes ()
	{
		UIFont fuente = Obj ("Fuente", null, typeof(UIFont)).GetComponent<UIFont> ();
		audio = Prefab ("AudioManager", typeof(AudioSource), typeof(AudioSource), typeof(AudioSource), typeof(AudioManager));
		Llenar (audio.GetComponent<AudioManager> ());
		GameObject gui = Obj ("GamePlayGui", null, typeof(GamePlayGui));
		GamePlayGui g = gui.GetComponent<GamePlayGui> ();
		GanarGui gg = g.ganarGui = Obj ("GanarGui", gui.transform, typeof(GanarGui)).GetComponent<GanarGui> ();
		gg.textRanking = Obj ("Texto", Obj ("Ranking", gg.transform).transform, typeof(UILabel)).GetComponent<UILabel> ();
		gg.tiempoActual = Obj ("Texto", Obj ("Tiempos", gg.transform).transform, typeof(UILabel)).GetComponent<UILabel> ();
		gg.botonMenu = Obj ("Menu", gg.transform, typeof(TweenPosition));
		gg.botonRepetir = Obj ("Repetir", gg.transform, typeof(TweenPosition));
		Obj ("0", gg.botonRepetir.transform);
		Obj ("1", gg.botonRepetir.transform, typeof(UILabel), typeof(LanguageTagLabel));
		Llenar (gg);
		g.ganarGui.levelVerde.gameObject.AddComponent<TweenScale> ();
		g.contenedorBotonesGanar = Obj ("Botones", gui.transform, typeof(TweenPosition));
		Llenar (g);
		GamePlayGui.instance = g;
		foreach (UILabel l in Resources.FindObjectsOfTypeAll (typeof(UILabel))) l.font = fuente;
		Obj ("InputManager", null, typeof(InputManager));
		Obj ("NetworkMiniGamePlay", null, typeof(NetworkMiniGamePlay));
		GameObject voto = Obj ("VoteOponents", null);
		Varios ("voto", voto.transform, 4);
		GameObject rig = Obj ("Rig", null, typeof(SmoothFollow2D));
		rig.GetComponent<SmoothFollow2D> ().enabled = false;
		Obj ("Camara", rig.transform, typeof(Camera)).tag = "MainCamera";
	}

	static GameObject[] Esperando (Transform padre)
	{
		return Varios ("Waiting", Obj ("WaitingOpponents", padre).transform, 4, true);
	}

	static void EscenaRunner ()
	{
		Comunes ();
		GameObject m = Obj ("RunnerManager", null, typeof(PhotonView), typeof(RunnerManager));
		RunnerManager rm = m.GetComponent<RunnerManager> ();
		rm.waitinOpponents = Esperando (m.transform);
		rm.botonTestMode = Boton ("BotonTestMode", m, "TestMode");
		GamePlayGui.instance.botonVotaEmpezar = Boton ("BotonVotar", m, "VoteStart");
		rm.tutorialDetector = Obj ("TutorialDetector", null, typeof(TutorialRunner), typeof(BoxCollider));
		TutorialRunner tr = rm.tutorialDetector.GetComponent<TutorialRunner> ();
		tr.flechaArriba = Obj ("FlechaArriba", null, typeof(TweenAlpha), typeof(TweenPosition), typeof(TweenScale), typeof(TweenScale));
		tr.flechaAbajo = Obj ("FlechaAbajo", null, typeof(TweenAlpha), typeof(TweenPosition), typeof(TweenScale), typeof(TweenScale));
		Llenar (tr);
		foreach (UIWidget w in new UIWidget[] { tr.consejo, tr.tutoHecho, tr.bocadillo, tr.presentador, tr.mensajeBienvenida1, tr.mensajeBienvenida2 }) w.gameObject.SetActive (false);
		rm.jugadorPrefab = JugadorRunner ();
		rm.prefabAudioManager = audio;
		rm.animacionesChico = Clips ("runner"); rm.animacionesChica = Clips ("runner");
		rm.efectos = new AudioClip[8];
		rm.efectosLocuciones = new AudioClip[4];
		Llenar (rm, 4);

		GameObject gen = Obj ("Generacion", null, typeof(PhotonView), typeof(GeneracionObstaculosRunner));
		GeneracionObstaculosRunner go = gen.GetComponent<GeneracionObstaculosRunner> ();
		go.obstaculosPrefab = new GameObject[14];
		for (int i = 0; i < 14; i++) {
			go.obstaculosPrefab [i] = Prefab ("Obs" + i, typeof(MeshRenderer), typeof(BoxCollider), typeof(Obstaculo), typeof(AutoDestruccion));
			go.obstaculosPrefab [i].tag = "Obstaculos";
			go.obstaculosPrefab [i].GetComponent<Obstaculo> ().colliders = new Collider[] { go.obstaculosPrefab [i].collider };
			go.obstaculosPrefab [i].GetComponent<AutoDestruccion> ().targerRenderer = go.obstaculosPrefab [i];
		}
		go.monedaExtra = Prefab ("Moneda", typeof(MeshRenderer), typeof(BoxCollider), typeof(Obstaculo));
		go.monedaExtra.tag = "Moneda";
		Obj ("0", go.monedaExtra.transform); Obj ("Efecto", go.monedaExtra.transform);
		go.prefabMeta = Prefab ("Meta", typeof(MeshRenderer), typeof(BoxCollider), typeof(TweenPosition), typeof(TweenScale), typeof(MetaRunner));
		go.indicePrefabFaciles = new[] { 0, 1, 2, 3 };
		go.indicePrefabMedios = new[] { 4, 5, 6, 7 };
		go.indicePrefabDificiles = new[] { 8, 9, 10 };
		go.indicePrefabMuyDificiles = new[] { 11, 12, 13 };
		go.monedaExtra.GetComponent<Obstaculo> ().colliders = new Collider[0];
		go.respawnPositions = Varios ("Respawn", GameObject.Find ("Rig").transform, 4);
		foreach (GameObject r in go.respawnPositions) r.transform.localPosition = new Vector3 (25, 0, 0);
	}

	static GameObject Jugador<T> () where T : MonoBehaviour
	{
		GameObject p = Prefab ("Jugador", typeof(CharacterController), typeof(T), typeof(PlayerConfigurador));
		T pr = p.GetComponent<T> ();
		pr.enabled = false;
		PlayerConfigurador pc = p.GetComponent<PlayerConfigurador> ();
		pc.player = p;
		pc.playerRig = Obj ("Rig", p.transform, typeof(Animation));
		pc.playerMerge = Obj ("Merge", p.transform);
		pc.huesosChico = Obj ("HuesosChico", p.transform);
		pc.huesosChica = Obj ("HuesosChica", p.transform);
		pc.mergeSkin = Obj ("Skin", p.transform, typeof(SkinnedMeshCombiner)).GetComponent<SkinnedMeshCombiner> ();
		pc.patinesChico = Varios ("PatinChico", p.transform, 4);
		pc.patinesChica = Varios ("PatinChica", p.transform, 4);
		pc.pesasChico = new GameObject[0]; pc.pesasChica = new GameObject[0];
		typeof(T).GetField ("animationTarget").SetValue (pr, pc.playerRig.animation);
		typeof(T).GetField ("refObject").SetValue (pr, Obj ("Marcador", p.transform, typeof(MeshFilter)));
		GameObject sombra = Prefab ("Sombra", typeof(MeshRenderer));
		Obj ("Circulo", sombra.transform, typeof(MeshRenderer));
		typeof(T).GetField ("prefabSombra").SetValue (pr, sombra);
		typeof(T).GetField ("colores").SetValue (pr, new Color32[5]);
		return p;
	}

	static GameObject JugadorRunner ()
	{
		GameObject p = Jugador<PlayerRunner> ();
		PlayerRunner pr = p.GetComponent<PlayerRunner> ();
		pr.efectoParticulasCaerAlSuelo = Obj ("Caida", p.transform, typeof(ParticleEmitter));
		Obj ("Suelo", pr.efectoParticulasCaerAlSuelo.transform);
		pr.efectoParticulasCaerAlSuelo.SetActive (false);
		Llenar (pr);
		pr.efectoParticulas.SetActive (false);
		p.GetComponent<PlayerConfigurador> ().pr = pr;
		return p;
	}

	static void EscenaRope ()
	{
		Comunes ();
		GameObject m = Obj ("RopeManager", null, typeof(PhotonView), typeof(RopeManager));
		RopeManager rm = m.GetComponent<RopeManager> ();
		rm.waitinOpponents = Esperando (m.transform);
		rm.botonTestMode = Boton ("BotonTestMode", m, "TestMode");
		GamePlayGui.instance.botonVotaEmpezar = Boton ("BotonVotar", m, "VoteStart");
		rm.prefabAudioManager = audio;
		rm.animacionesChico = Clips ("rope"); rm.animacionesChica = Clips ("rope");
		rm.efectos = new AudioClip[10];
		rm.efectosLocuciones = new AudioClip[4];
		rm.cuerda = Obj ("Cuerda", null, typeof(CuerdaFx)).transform;
		Obj ("Tramo", rm.cuerda, typeof(BoxCollider)).transform.localPosition = new Vector3 (0, 1, 0);
		rm.cuerda.GetChild (0).tag = "Obstaculos";
		GameObject j = Jugador<PlayerRope> ();
		PlayerRope pr = j.GetComponent<PlayerRope> ();
		Llenar (pr);
		pr.efectoParticulas.SetActive (false);
		j.GetComponent<PlayerConfigurador> ().prope = pr;
		rm.jugadorPrefab = j;
		Llenar (rm);
		Llenar (rm.cuerda.GetComponent<CuerdaFx> ()).fx.AddComponent<ParticleSystem> ();

		Llenar (Obj ("RopeGeneracion", null, typeof(RopeGeneracion)).GetComponent<RopeGeneracion> ());
		TutorialRope tr = Obj ("TutorialRope", null, typeof(BoxCollider), typeof(TutorialRope)).GetComponent<TutorialRope> ();
		tr.dedo = Obj ("Dedo", null, typeof(TweenAlpha), typeof(TweenRotation));
		Llenar (tr);
		foreach (UIWidget w in new UIWidget[] { tr.consejo, tr.tutoHecho, tr.bocadillo, tr.presentador, tr.mensajeBienvenida1, tr.mensajeBienvenida2, tr.mensajeBienvenida3 }) w.gameObject.SetActive (false);
	}

	static bool cuerdaAbajo;
	static readonly System.Collections.Generic.HashSet<GameObject> tocados = new System.Collections.Generic.HashSet<GameObject> ();

	/// <summary>No physics engine runs: the host grounds the controllers at y 0, as the floor would,
	/// and sends the hits and triggers of the local runner against the obstacles of its lane.</summary>
	static void Suelo ()
	{
		foreach (CharacterController c in UnityEngine.Object.FindObjectsOfType (typeof(CharacterController))) {
			if (c.transform.position.y < 0) c.transform.position = new Vector3 (c.transform.position.x, 0, c.transform.position.z);
			c.isGrounded = c.transform.position.y <= 0.001f;
		}
		if (RopeManager.instance != null) {
			Transform tramo = RopeManager.instance.cuerda.GetChild (0);
			GameObject tuto = GameObject.Find ("TutorialRope");
			if (tramo.position.y < 0 && !cuerdaAbajo && tuto != null) tuto.SendMessage ("OnTriggerEnter", tramo.collider);
			cuerdaAbajo = tramo.position.y < 0;
		}
		GameObject yo = GameObject.FindGameObjectWithTag ("PlayerMine");
		PlayerRunner pr = yo == null ? null : yo.GetComponent<PlayerRunner> ();
		if (pr == null) return;
		tocados.RemoveWhere (o => o == null || !o.activeInHierarchy);
		foreach (MetaRunner m in UnityEngine.Object.FindObjectsOfType (typeof(MetaRunner)))
			if (m.transform.position.x <= yo.transform.position.x && tocados.Add (m.gameObject)) m.SendMessage ("OnTriggerEnter", yo.collider);
		foreach (Obstaculo o in obstaculos) {
			float dx = o.transform.position.x - yo.transform.position.x;
			if (o.tag != "Obstaculos" || Mathf.Abs (o.transform.position.z - yo.transform.position.z) > 1) continue;
			GameObject tuto = RunnerManager.instance.tutorialDetector;
			if (dx > 0 && dx < 3 && tuto.activeInHierarchy && tocados.Add (o.gameObject)) tuto.SendMessage ("OnTriggerEnter", o.collider);
			if (Mathf.Abs (dx) < 0.8f && yo.transform.position.y < 0.5f && !pr.agachado)
				yo.SendMessage ("OnControllerColliderHit", new ControllerColliderHit { collider = o.collider });
		}
	}

	static Action cadaFrame;
	static Obstaculo[] obstaculos;

	static bool Correr (float segundos, Func<bool> hasta)
	{
		float fin = Time.time + segundos;
		while (Time.time < fin) {
			if (hasta ()) return true;
			obstaculos = UnityEngine.Object.FindObjectsOfType (typeof(Obstaculo)).Cast<Obstaculo> ().Where (o => o.tag == "Obstaculos").ToArray ();
			Suelo ();
			if (cadaFrame != null) cadaFrame ();
			Host.Step ();
		}
		return hasta ();
	}

	static void Swipe (bool arriba)
	{
		foreach (TouchPhase f in new[] { TouchPhase.Began, TouchPhase.Moved, TouchPhase.Ended }) {
			Input.SetTouches (new Touch { phase = f, position = new Vector2 (0, f == TouchPhase.Began ? 300 : arriba ? 400 : 200) });
			Host.Step ();
		}
		Input.SetTouches ();
	}

	/// <summary>A fresh run, signed in to the cloud as the menu leaves it, with the given tutorials done.</summary>
	static void Inicio (int juego, bool tutorial, int tipo = 0)
	{
		Juego.Nuevo ();
		cadaFrame = null;
		tocados.Clear ();
		cuerdaAbajo = false;
		Host.frameTime = 0.1f;
		PhotonCloud.Reset ();
		UnityEngine.Random.seed = 7;
		XMLManager.Ini ();
		XMLManager.EscribirFichero ("/game.xml", 10, "500");
		GameConfig.Ini ();
		if (tutorial) GameConfig.SetTutorialHecho (juego, "1");
		NetworkManager.customGameProperties = new Hashtable { { "Ranked", 0 }, { "Map", juego - 1 }, { "Tipo", tipo } };
		PhotonNetwork.ConnectUsingSettings ("1");
		Correr (5, () => PhotonNetwork.insideLobby);
	}

	static dynamic Cargar (int nivel)
	{
		Host.RegisterLevel (nivel, nivel == 1 ? EscenaRunner : EscenaRope);
		Application.LoadLevel (nivel);
		Correr (1, () => RunnerManager.instance != null || RopeManager.instance != null);
		return nivel == 1 ? RunnerManager.instance : RopeManager.instance;
	}

	static void SalaPublica ()
	{
		PhotonNetwork.CreateRoom ("sala", true, true, 4, NetworkManager.customGameProperties, new[] { "Map", "Tipo" });
		Correr (2, () => PhotonNetwork.room != null);
	}

	[Theory]
	[InlineData (1)]
	[InlineData (4)]
	public void TrainingRunsAloneUntilThePlayerFails (int nivel)
	{
		Inicio (nivel, true);
		SalaPublica ();
		dynamic rm = Cargar (nivel);
		GameObject boton = rm.botonTestMode;
		Correr (8, () => boton.activeSelf);
		boton.SendMessage ("OnClick");
		Assert.True (Correr (60, () => GamePlayGui.instance.mostradoMenuGanar));
		Assert.True (rm.testMode && rm.muerto && rm.finalizada);
		Assert.False (PhotonNetwork.room.visible);
		if (nivel == 1) Assert.Contains (PhotonCloud.sent, r => r.method == "SpawnObstacle");
		else Assert.Equal (1, RopeGeneracion.instance.indiceSecuencia);
		Assert.True (GamePlayGui.instance.menuGanar.activeSelf);
		Assert.Contains ("NEW_RECORD TIME 00:0", GamePlayGui.instance.ganarGui.tiempoActual.text);
	}

	[Theory]
	[InlineData (1)]
	[InlineData (4)]
	public void TutorialWaitsForEachMoveThenSavesItsFlag (int nivel)
	{
		Inicio (nivel, false);
		NetworkManager.CreatePrivateTestRoom ();
		Correr (2, () => PhotonNetwork.room != null);
		dynamic rm = Cargar (nivel);
		dynamic tuto = nivel == 1 ? RunnerManager.instance.tutorialDetector.GetComponent<TutorialRunner> () : UnityEngine.Object.FindObjectOfType (typeof(TutorialRope));
		UILabel consejo = tuto.consejo;
		int pasos = 0;
		while (pasos < 7 && Correr (20, () => GameConfig.GetTutorialHecho (nivel) || consejo.gameObject.activeSelf) && !GameConfig.GetTutorialHecho (nivel)) {
			Assert.True (rm.pausar && GamePlayGui.instance.pausar);
			Correr (0.5f, () => false);
			if (nivel == 1) Swipe (consejo.text.EndsWith ("UP"));
			else {
				Assert.Equal ("TOUCH_HOLD", consejo.text);
				Pulsar ();
			}
			pasos++;
		}
		Assert.Equal (5, pasos);
		Assert.Contains ("TUTO_ALONE", tuto.tutoHecho.text);
		Assert.True (rm.testMode && !rm.muerto);
		Assert.True (Correr (30, () => rm.muerto), "alone, a miss now ends the run");
		string carpeta = Application.persistentDataPath;
		Juego.Nuevo ();
		Application.persistentDataPath = carpeta;
		XMLManager.Ini ();
		GameConfig.Ini ();
		Assert.True (GameConfig.GetTutorialHecho (nivel));
	}

	/// <summary>A second player joins the room and plays through the cloud: ready, vote, alive.</summary>
	static PhotonPlayer Rival (PhotonView vista)
	{
		PhotonPlayer rival = PhotonCloud.AddRemotePlayer ("Rival");
		Correr (0.2f, () => false);
		PhotonCloud.DeliverRpc (rival, vista.viewID, "SendReady", (object)new[] { "2", "Rival", PlayerConfig.GetFormatRPCConfig (), rival.ID + "", "-1", "3", "100" });
		float ultimo = 0;
		cadaFrame = () => {
			if (Time.time - ultimo < 1) return;
			ultimo = Time.time;
			PhotonCloud.DeliverRpc (rival, vista.viewID, "SendConnected", 2);
		};
		Assert.True (Correr (10, () => GamePlayGui.instance.botonVotaEmpezar.activeSelf));
		GamePlayGui.instance.botonVotaEmpezar.SendMessage ("OnClick");
		PhotonCloud.DeliverRpc (rival, vista.viewID, "SendVoto", 2);
		return rival;
	}

	[Theory]
	[InlineData (1, true)]
	[InlineData (1, false)]
	[InlineData (4, true)]
	[InlineData (4, false)]
	public void MatchAgainstASecondPlayer (int nivel, bool rivalCaeAntes)
	{
		Inicio (nivel, true);
		SalaPublica ();
		dynamic rm = Cargar (nivel);
		PhotonView vista = rm.photonView;
		PhotonPlayer rival = Rival (vista);
		Assert.True (Correr (10, () => rm.iniciado));
		Assert.False (PhotonNetwork.room.open);
		Assert.Contains (PhotonCloud.sent, r => r.method == "SendReady" && r.target == rival);
		Assert.Equal ("Rival (3)", GamePlayGui.instance.nicksLabels [1].text);
		GameObject yo = rm.jugadores [0], otro = rm.jugadores [1], corona = rm.coronaAsignada;
		Assert.Same (yo.transform, corona.transform.parent);
		if (rivalCaeAntes)
			PhotonCloud.DeliverRpc (rival, vista.viewID, "SendMuerte", 2, 2, 0.5f);
		else {
			// The remote copy jumps by RPC and comes back to the ground by itself.
			PhotonCloud.DeliverRpc (rival, vista.viewID, nivel == 1 ? "SendSalto" : "SendSaltar", 2);
			Assert.True (Correr (1, () => otro.transform.position.y >= 0.95f));
			Assert.True (Correr (2, () => otro.transform.position.y <= 0));
		}
		Assert.True (Correr (30, () => GamePlayGui.instance.mostradoMenuGanar));
		Assert.Equal (rivalCaeAntes ? 0 : 2, GanarGui.tuPosicionFinal);
		Assert.Equal (rivalCaeAntes, !rm.muerto);
		Assert.Equal (rivalCaeAntes ? "WINNER_POS 1" : "LOOSER_POS 2", GamePlayGui.instance.ganarGui.textCabecera.text);
	}

	/// <summary>The player's thumb: swipes up when an obstacle of its lane comes close.</summary>
	static Action Piloto ()
	{
		int fase = 0;
		return () => {
			GameObject yo = GameObject.FindGameObjectWithTag ("PlayerMine");
			if (fase > 0) {
				Input.SetTouches (fase == 3 ? new Touch[0] : new[] { new Touch { phase = fase == 1 ? TouchPhase.Moved : TouchPhase.Ended, position = new Vector2 (0, 400) } });
				fase = (fase + 1) % 4;
			} else if (yo != null && yo.transform.position.y <= 0 && obstaculos.Any (o => Mathf.Abs (o.transform.position.z - yo.transform.position.z) < 1 && o.transform.position.x - yo.transform.position.x is > 0f and < 6f)) {
				Input.SetTouches (new Touch { phase = TouchPhase.Began, position = new Vector2 (0, 300) });
				fase = 1;
			}
		};
	}

	[Theory]
	[InlineData (1)]
	[InlineData (4)]
	public void RunnerChallengeIsWonAtTheLineOrByLasting (int reto)
	{
		Inicio (1, true, 3);
		NetworkManager.customGameProperties ["RetoNum"] = reto;
		NetworkManager.retoGame = true;
		NetworkManager.numReto = reto;
		NetworkManager.CreatePrivateRetoRoom ();
		Correr (2, () => PhotonNetwork.room != null);
		Host.RegisterLevel (1, EscenaRunner);
		Application.LoadLevel (1);
		Correr (1, () => RunnerManager.instance != null);
		RunnerManager rm = RunnerManager.instance;
		Correr (1, () => false);
		Assert.NotEqual ("", rm.retoLabel.text);
		cadaFrame = Piloto ();
		Assert.True (Correr (90, () => GamePlayGui.instance.mostradoMenuGanar));
		Assert.True (rm.retoGanado);
		Assert.Equal (2, GanarGui.retoMode);
		Assert.Equal ("RETO_WIN", GamePlayGui.instance.ganarGui.textCabecera.text);
		// Speed rises by 1 every 13 s of run.
		Assert.Equal (rm.tiempoFinal / 13, rm.extraVel, 1);
		int[] tipos = PhotonCloud.sent.Where (r => r.method == "SpawnObstacle").Select (r => (int)r.args [1]).ToArray ();
		if (reto == 1) Assert.Equal (new[] { 0, 1, 2, 0, 1, 2 }, tipos);
		else {
			// Random spawns: easy kinds while no scenery block is crossed, never one of the last two.
			Assert.True (tipos.Length > 10);
			Assert.All (tipos, t => Assert.InRange (t, 0, 3));
			for (int i = 2; i < tipos.Length; i++) Assert.Equal (3, tipos.Skip (i - 2).Take (3).Distinct ().Count ());
		}
	}

	static void Pulsar ()
	{
		foreach (TouchPhase f in new[] { TouchPhase.Began, TouchPhase.Stationary, TouchPhase.Stationary, TouchPhase.Ended }) {
			Input.SetTouches (new Touch { phase = f });
			Host.Step ();
		}
		Input.SetTouches ();
	}
}
