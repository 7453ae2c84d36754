// The small scripts of issue 15, each on the objects its scene would hold.
using System.Linq;
using System.Threading;
using ExitGames.Client.DemoParticle;
using UnityEngine;
using Xunit;

[Collection ("juego")]
public class SmallScriptsTest
{
	static T Objeto<T> (string nombre, params System.Type[] otros) where T : Component
	{
		GameObject g = new GameObject (nombre, otros);
		T c = g.GetComponent<T> () ?? g.AddComponent<T> ();
		Host.FillReferences (c);
		return c;
	}

	// In a room of its own, as the Photon samples are.
	static void EnSala ()
	{
		PhotonCloud.Reset ();
		PhotonNetwork.ConnectUsingSettings ("1");
		Host.Run (1, () => PhotonNetwork.connected);
		PhotonNetwork.CreateRoom ("sala", true, true, 4);
		Host.Run (1, () => PhotonNetwork.room != null);
	}

	[Fact]
	public void AnalyticsAndAdsReachTheirServices ()
	{
		Juego.Nuevo ();
		FlurryAgent.events.Clear ();
		Chartboost.initialized = false;
		FlurryManagerCombo flurry = null;
		Host.Build (() => { flurry = Objeto<FlurryManagerCombo> ("Flurry"); Objeto<ChartboostComboManager> ("Chartboost"); });
		Host.Step ();
		Assert.True (Chartboost.initialized);
		flurry.LanzarEventoMiniJuego (4);
		flurry.LanzarEventoMiniJuego (-1);
		flurry.LanzarEventoBotonPreComprarMoney ();
		flurry.LanzarEventoCompraPackMiniJuego (2);
		flurry.LanzarEventoBotonComprarMonedas ("pack", "0.99", "100");
		flurry.LanzarEventoBotonComprarDiamantes ("gemas", "1.99", "EUR");
		flurry.LanzarEventoCrossPromo ("http://x");
		Assert.Equal (new[] { "MiniJuego", "MiniJuego", "BotonPreComprarMoney", "CompraPackMiniJuego", "BotonComprarMonedas", "BotonComprarDiamantes", "CrossPromo" },
			FlurryAgent.events.Select (e => e.Key));
		Assert.Equal ("Rope", FlurryAgent.events [0].Value ["juego"]);
		Assert.Equal ("Ranked", FlurryAgent.events [1].Value ["juego"]);
	}

	[Fact]
	public void ArrowKeysPlayThePartAnimationsOncePerPress ()
	{
		Juego.Nuevo ();
		Animation der = null, izq = null;
		Host.Build (() => {
			der = Objeto<derecha_fuera> ("Derecha", typeof(Animation)).animation;
			izq = Objeto<izquierda_fuera> ("Izquierda", typeof(Animation)).animation;
		});
		Input.PressKey (KeyCode.UpArrow);
		Host.Run (0.5f);
		Input.ReleaseKey (KeyCode.UpArrow);
		Input.PressKey (KeyCode.DownArrow);
		Host.Step ();
		Input.ReleaseKey (KeyCode.DownArrow);
		Host.Step ();
		Input.PressKey (KeyCode.DownArrow);
		Host.Step ();
		Assert.Equal (new[] { "anim_derecha_fuera" }, der.played);
		Assert.Equal (new[] { "anim_izquierda_fuera", "anim_izquierda_fuera" }, izq.played);
	}

	[Fact]
	public void TouchingA3DObjectPlaysItsSoundAndAnimation ()
	{
		Juego.Nuevo ();
		AudioSource[] fuentes = null;
		Touch3D saco = null;
		Host.Build (() => {
			fuentes = new GameObject ("Audio", typeof(AudioSource), typeof(AudioSource), typeof(AudioManager)).GetComponents<AudioSource> ();
			saco = Objeto<Touch3D> ("Saco", typeof(Animation));
			saco.strAnimation = "anim_golpe";
		});
		Host.Step ();
		saco.gameObject.SendMessage ("OnClick");
		saco.animation.Play ("anim_saco");
		saco.gameObject.SendMessage ("OnClick");
		Assert.Equal (new[] { saco.sonidoTouch, saco.sonidoTouch }, fuentes [1].played);
		Assert.Equal (new[] { "anim_golpe", "anim_saco", "anim_golpe1" }, saco.animation.played);
	}

	[Fact]
	public void TimeKeeperFiresAfterItsIntervalOrWhenForced ()
	{
		TimeKeeper t = new TimeKeeper (60000);
		Assert.False (t.ShouldExecute);
		t.ShouldExecute = true;
		Assert.True (t.ShouldExecute);
		t.Reset ();
		Assert.False (t.ShouldExecute);
		t.Interval = 20;
		Thread.Sleep (50);
		Assert.True (t.ShouldExecute);
		t.IsEnabled = false;
		Assert.False (t.ShouldExecute);
	}

	[Fact]
	public void AtlasPacksTheAddedTexturesOnce ()
	{
		Juego.Nuevo ();
		AtlasImageRuntime.Ini (2);
		AtlasImageRuntime.AddTexture2D (new Texture2D (8, 8));
		AtlasImageRuntime.AddTexture2D (new Texture2D (16, 8));
		Assert.NotNull (AtlasImageRuntime.GenerateAtlas ());
		Assert.Equal (2, AtlasImageRuntime.GetCoordenadas ().Length);
		Assert.Null (AtlasImageRuntime.GenerateAtlas ());
	}

	[Fact]
	public void PhotonSampleScriptsDoTheirJobs ()
	{
		Juego.Nuevo ();
		Debug.lines.Clear ();
		PhotonCloud.Reset ();
		TestBase prueba = null;
		Host.Build (() => {
			prueba = Objeto<TestBase> ("Test", typeof(PhotonView));
			prueba.AutoConnect = true;
			Objeto<TestDontDestroyOnLoad> ("Persistente");
		});
		Assert.True (Host.Run (2, () => PhotonNetwork.room != null));
		Assert.False (PhotonNetwork.autoJoinLobby);
		Assert.Equal (1, PhotonNetwork.room.playerCount);

		GameObject bola = Host.Prefab ("Bola");
		bola.AddComponent<PhotonView> ();
		bola.AddComponent<OnClickDestroy> ();
		ManualPhotonViewAllocator alloc = null;
		OnClickDestroy directo = null;
		Host.Build (() => {
			alloc = Objeto<ManualPhotonViewAllocator> ("Alloc", typeof(PhotonView));
			alloc.Prefab = bola;
			directo = Objeto<OnClickDestroy> ("Directo", typeof(PhotonView));
		});
		InputToEvent.inputHitPos = new Vector3 (1, 0, 0);
		alloc.AllocateManualPhotonView ();
		PhotonView copia = Object.FindObjectsOfType (typeof(OnClickDestroy)).Cast<OnClickDestroy> ().First (o => o.DestroyByRpc).photonView;
		Assert.Equal (PhotonNetwork.player.ID * 1000 + 1, copia.viewID);
		Assert.Equal (new Vector3 (1, 5, 0), copia.transform.position);
		InputToEvent.goPointedAt = copia.gameObject;
		GUI.labels.Clear ();
		Host.Call (Objeto<PointedAtGameObjectInfo> ("Info", typeof(InputToEvent)), "OnGUI");
		Host.Call (Objeto<ServerTime> ("Hora"), "OnGUI");
		Assert.Equal ("ViewID " + copia.viewID + " InstID 0 Lvl -1 mine", GUI.labels [0]);
		Assert.StartsWith ("Time Offset: ", GUI.labels [1]);
		copia.gameObject.SendMessage ("OnClick");
		directo.gameObject.SendMessage ("OnClick");
		Host.Step ();
		Assert.True (copia == null && directo == null);
		Assert.Equal (new[] { "InstantiateRpc", "DestroyRpc" }, PhotonCloud.sent.Select (r => r.method));

		OnClickLoadSomething web = Objeto<OnClickLoadSomething> ("Web"), escena = Objeto<OnClickLoadSomething> ("Escena");
		web.ResourceTypeToLoad = OnClickLoadSomething.ResourceTypeOption.Web;
		web.ResourceToLoad = "http://example.org/";
		escena.ResourceToLoad = "Level1";
		web.gameObject.SendMessage ("OnClick");
		Assert.Equal ("http://example.org/", Application.openedURLs.Last ());
		escena.gameObject.SendMessage ("OnClick");
		Host.Step ();
		Assert.Equal (1, Application.loadedLevel);
		Assert.Equal (new[] { "Persistente" }, Object.FindObjectsOfType (typeof(TestDontDestroyOnLoad)).Select (o => o.name));
		Assert.True (prueba == null);
		Assert.DoesNotContain (Debug.lines, l => l.StartsWith ("Exception") || l.StartsWith ("Error"));
	}

	[Fact]
	public void PopupsShowAndHideAsAsked ()
	{
		Juego.Nuevo ();
		Popup popup = null;
		MenuEmergenteRanking ranking = null;
		CheckboxBinario check = null;
		Host.Build (() => {
			popup = Objeto<Popup> ("Popup");
			ranking = Objeto<MenuEmergenteRanking> ("Ranking");
			check = Objeto<CheckboxBinario> ("Check");
			check.checkBox1.AddComponent<UISlicedSprite> ();
			check.checkBox2.AddComponent<UISlicedSprite> ();
		});
		popup.Mostrar (0);
		Assert.True (popup.ventana.activeInHierarchy && popup.degradado.activeSelf && popup.preguntarPlayRanking.activeSelf);
		popup.Ocultar ();
		Assert.False (popup.ventana.activeInHierarchy || popup.degradado.activeSelf || popup.preguntarPlayRanking.activeSelf);

		ranking.PlayMenuRanking ();
		Assert.True (ranking.degradado.activeSelf && ranking.menuRanking.activeSelf);
		ranking.HideMenuRanking ();
		Assert.False (ranking.degradado.activeSelf || ranking.menuRanking.activeSelf);

		Assert.True (check.IsCheckBox (1));
		check.gameObject.SendMessage ("SetCheckBox2");
		Assert.True (check.IsCheckBox (2) && !check.IsCheckBox (1));
		Assert.Equal ("check", check.checkBox2.GetComponent<UISlicedSprite> ().spriteName);
		Assert.Equal ("casilla_check", check.checkBox1.GetComponent<UISlicedSprite> ().spriteName);
	}

	[Fact]
	public void RunnerPrototypeStartsWhenBothPlayersAreReady ()
	{
		Juego.Nuevo ();
		EnSala ();
		PhotonPlayer otro = PhotonCloud.AddRemotePlayer ("Otro");
		NetworkManager.numJugadorRoom = 1;
		GameObject prefab = Host.Prefab ("Runner");
		prefab.AddComponent<PlayerRunner> ().enabled = false;
		GameManager gm = null;
		SmoothFollow2D rig = null;
		Host.Build (() => {
			rig = Objeto<SmoothFollow2D> ("Rig");
			rig.enabled = false;
			GameObject cam = new GameObject ("Camara", typeof(Camera)) { tag = "MainCamera" };
			cam.transform.parent = rig.transform;
			gm = Objeto<GameManager> ("GameManager", typeof(PhotonView));
			gm.jugadorPrefab = prefab;
			gm.jugadoresPosiciones = new[] { new GameObject ("P1"), new GameObject ("P2") };
			gm.jugadoresPosiciones [1].transform.position = new Vector3 (3, 0, 0);
		});
		Host.Step ();
		Assert.Equal ("SendReady(1) view " + gm.photonView.viewID + " to All", PhotonCloud.sent.Last ().ToString ());
		Assert.False (gm.iniciado);
		PhotonCloud.DeliverRpc (otro, gm.photonView.viewID, "SendReady", 2);
		Host.Run (1, () => gm.jugadores.All (j => j != null && j.GetComponent<PlayerRunner> ().enabled));
		Assert.True (gm.iniciado);
		Assert.Equal (new Vector3 (3, 0, 0), gm.jugadores [1].transform.position);
		Assert.Equal (new[] { true, false }, gm.jugadores.Select (j => j.GetComponent<PlayerRunner> ().owner));
		Assert.True (rig.enabled && rig.target == gm.jugadores [0].transform);
	}

	// The menu's promotion objects: banner and popup hidden until the promotion shows them.
	static CrossPromo promo;
	static void EscenaPromo ()
	{
		promo = Objeto<CrossPromo> ("CrossPromo");
		foreach (UITexture t in new[] { promo.crossPromoIMG, promo.fondoPopupIMG, promo.botonPopupIMG, promo.botonCancelPopupIMG })
			t.gameObject.SetActive (false);
		promo.blackFondo.SetActive (false);
		foreach (var b in new[] { new { t = promo.botonPopupIMG, f = "OnPulsadoDownload" }, new { t = promo.botonCancelPopupIMG, f = "OnPulsadoCancel" } }) {
			UIButtonMessage m = b.t.gameObject.AddComponent<UIButtonMessage> ();
			m.target = promo.gameObject;
			m.functionName = b.f;
		}
	}

	// Frames go on while the stand-in server answers in real time.
	static bool Esperar (System.Func<bool> hasta, float segundos = 30)
	{
		return Host.Run (segundos, () => { Thread.Sleep (5); return hasta (); });
	}

	static void Sesion (int numSesion)
	{
		Juego.Nuevo ();
		PlayerPrefs.SetInt ("numSesion", numSesion);
		Host.RegisterLevel (0, EscenaPromo);
		Application.LoadLevel (0);
		Host.Step ();
	}

	[Fact]
	public void CrossPromotionShowsItsBannerAndItsPopupOncePerRunFromTheThreshold ()
	{
		WWW.standIn = "http://127.0.0.1:" + GameServerStandIn.Start ();
		try {
			FlurryAgent.events.Clear ();
			Sesion (3);
			Assert.True (Esperar (() => promo.fondoPopupIMG.gameObject.activeSelf));
			Assert.Equal (4, PlayerPrefs.GetInt ("numSesion"));
			Assert.True (promo.crossPromoIMG.gameObject.activeSelf && promo.blackFondo.activeSelf && promo.botonPopupIMG.gameObject.activeSelf);
			Assert.True (iTween.tweens.ContainsKey (promo.crossPromoIMG.gameObject) && iTween.tweens.ContainsKey (promo.botonPopupIMG.gameObject));
			promo.botonPopupIMG.gameObject.SendMessage ("OnClick");
			Assert.False (promo.fondoPopupIMG.gameObject.activeSelf || promo.blackFondo.activeSelf);
			Assert.Equal ("http://crosspromo.example/", FlurryAgent.events.Last ().Value ["url"]);
			Assert.Equal ("http://crosspromo.example/", Application.openedURLs.Last ());

			Sesion (7);
			Assert.True (Esperar (() => promo.fondoPopupIMG.gameObject.activeSelf));
			promo.botonCancelPopupIMG.gameObject.SendMessage ("OnClick");
			Assert.False (promo.fondoPopupIMG.gameObject.activeSelf || promo.botonCancelPopupIMG.gameObject.activeSelf || promo.blackFondo.activeSelf);
			Application.LoadLevel (0);
			Host.Step ();
			Assert.True (Esperar (() => promo.crossPromoIMG.gameObject.activeSelf));
			Esperar (() => false, 1);
			Assert.False (promo.fondoPopupIMG.gameObject.activeSelf);
			Assert.Equal (8, PlayerPrefs.GetInt ("numSesion"));

			Sesion (2);
			Assert.True (Esperar (() => promo.crossPromoIMG.gameObject.activeSelf));
			Esperar (() => false, 1);
			Assert.False (promo.fondoPopupIMG.gameObject.activeSelf);
		} finally {
			WWW.standIn = null;
		}
	}
}
