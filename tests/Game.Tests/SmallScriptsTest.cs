// The small scripts of issue 15, each on the objects its scene would hold.
using System.Linq;
using System.Threading;
using ExitGames.Client.DemoParticle;
using UnityEngine;
using Xunit;

[Collection ("juego")]
public class SmallScriptsTest
{
	/// <summary>
	/// Takes T from the new object when it is among the extra types, otherwise adds it, so T is
	/// never added twice; the component goes through Host.FillReferences before it is returned.
	/// </summary>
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
		PhotonNetwork.ConnectUsingSettings ("1");
		Host.Run (1, () => PhotonNetwork.connected);
		// A room for up to four players, so a remote player can be added to it later.
		PhotonNetwork.CreateRoom ("sala", true, true, 4);
		Host.Run (1, () => PhotonNetwork.room != null);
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
		// Up is held for half a second across many frames and must still play the right part only
		// once.
		Input.PressKey (KeyCode.UpArrow);
		Host.Run (0.5f);
		Input.ReleaseKey (KeyCode.UpArrow);
		// Down pressed, released after one frame and pressed again is two presses, so the left
		// part's animation is played twice.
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
			// The audio object holds two AudioSources; the touch sound is expected on the second
			// one.
			fuentes = new GameObject ("Audio", typeof(AudioSource), typeof(AudioSource), typeof(AudioManager)).GetComponents<AudioSource> ();
			saco = Objeto<Touch3D> ("Saco", typeof(Animation));
			saco.strAnimation = "anim_golpe";
		});
		// One frame passes before the clicks.
		Host.Step ();
		saco.gameObject.SendMessage ("OnClick");
		// The second click comes while anim_saco is playing, and the expected list shows it plays
		// anim_golpe1 instead of anim_golpe; the sound still plays on both clicks.
		saco.animation.Play ("anim_saco");
		saco.gameObject.SendMessage ("OnClick");
		Assert.Equal (new[] { saco.sonidoTouch, saco.sonidoTouch }, fuentes [1].played);
		Assert.Equal (new[] { "anim_golpe", "anim_saco", "anim_golpe1" }, saco.animation.played);
	}

	[Fact]
	public void TimeKeeperFiresAfterItsIntervalOrWhenForced ()
	{
		// Not due while the interval has not passed; setting ShouldExecute forces it until Reset.
		TimeKeeper t = new TimeKeeper (60000);
		Assert.False (t.ShouldExecute);
		t.ShouldExecute = true;
		Assert.True (t.ShouldExecute);
		t.Reset ();
		Assert.False (t.ShouldExecute);
		// Interval 20 is passed by the 50 ms sleep, so the unit is the millisecond; disabling then
		// makes it false even though it is due.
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
		Texture2D[] texturas = { new Texture2D (8, 8), new Texture2D (16, 8), new Texture2D (4, 16) };
		// The three textures hold 64 + 128 + 64 = 256 pixels.
		AtlasImageRuntime.Ini (3);
		foreach (Texture2D t in texturas) AtlasImageRuntime.AddTexture2D (t);
		Texture2D atlas = AtlasImageRuntime.GenerateAtlas ();
		Rect[] r = AtlasImageRuntime.GetCoordenadas ();
		// Each texture at its size, inside the atlas, none over another; the atlas no larger than
		// needed (256 pixels of textures fit no power-of-two atlas under 32x16).
		Assert.Equal (512, atlas.width * atlas.height);
		for (int i = 0; i < 3; i++) {
			// The rects are fractions of the atlas, so a width times the atlas width gives the
			// texture's pixels back, e.g. 0.5 × 32 = 16.
			Assert.Equal (texturas [i].width, r [i].width * atlas.width);
			Assert.Equal (texturas [i].height, r [i].height * atlas.height);
			Assert.True (r [i].xMin >= 0 && r [i].yMin >= 0 && r [i].xMax <= 1 && r [i].yMax <= 1);
			// Each rect is checked against every earlier one for strict overlap; shared edges
			// pass.
			for (int j = 0; j < i; j++)
				Assert.False (r [i].xMin < r [j].xMax && r [j].xMin < r [i].xMax && r [i].yMin < r [j].yMax && r [j].yMin < r [i].yMax);
		}
		// A second call after packing returns null.
		Assert.Null (AtlasImageRuntime.GenerateAtlas ());
		// A second atlas starts from its first slot.
		AtlasImageRuntime.Ini (1);
		AtlasImageRuntime.AddTexture2D (texturas [1]);
		// The 16x8 texture alone gives an atlas 16 wide, so no earlier texture is carried over.
		Assert.Equal (16, AtlasImageRuntime.GenerateAtlas ().width);
	}

	[Fact]
	public void MutingTheMusicPausesTheThemeAndPlaysNothingElse ()
	{
		Juego.Nuevo ();
		AudioSource[] fuentes = null;
		Host.Build (() => fuentes = new GameObject ("Audio", typeof(AudioSource), typeof(AudioSource), typeof(AudioManager)).GetComponents<AudioSource> ());
		// The manager starts a clip; after muting, the first source must no longer be playing.
		AudioManager.instance.PlayUpComparerLoop (1, true, new AudioClip (), 1f);
		// The second source holds a theme played once, now over.
		fuentes [1].clip = new AudioClip ();
		AudioManager.SetMuteMusica (true);
		Assert.False (fuentes [0].isPlaying);
		// Muting must not start the finished theme on the second source.
		Assert.Empty (fuentes [1].played);
	}

	[Fact]
	public void MergedSkinKeepsEachPartOnItsTextureAndInItsPlace ()
	{
		Juego.Nuevo ();
		SkinnedMeshCombiner merge = null;
		Host.Build (() => {
			merge = Objeto<SkinnedMeshCombiner> ("Personaje");
			// The character stands at (5,0,0) and its bone one unit above, at (5,1,0) in the
			// world.
			merge.transform.position = new Vector3 (5, 0, 0);
			Transform hueso = new GameObject ("Hueso").transform;
			hueso.parent = merge.transform;
			hueso.localPosition = new Vector3 (0, 1, 0);
			// Two parts on the bone, each a segment with UVs from 0,0 to 1,1: the first has no
			// texture, the second a 16x16 one.
			for (int i = 0; i < 2; i++) {
				SkinnedMeshRenderer r = new GameObject ("Parte" + i, typeof(SkinnedMeshRenderer)).GetComponent<SkinnedMeshRenderer> ();
				r.transform.parent = merge.transform;
				r.transform.localPosition = Vector3.zero;
				// Part 0 runs from its origin to (1,0,0) and part 1 to (2,0,0), both skinned fully
				// to bone 0.
				r.sharedMesh = new Mesh { vertices = new[] { Vector3.zero, new Vector3 (i + 1, 0, 0) }, uv = new[] { Vector2.zero, Vector2.one } };
				r.sharedMesh.boneWeights = new[] { new BoneWeight { weight0 = 1 }, new BoneWeight { weight0 = 1 } };
				r.bones = new[] { hueso };
				if (i == 1) r.material.mainTexture = new Texture2D (16, 16);
			}
		});
		// Ini is called by hand; the merged renderer is then looked up on the character itself.
		merge.Ini ();
		SkinnedMeshRenderer s = merge.GetComponent<SkinnedMeshRenderer> ();
		Mesh m = s.sharedMesh;
		Texture atlas = s.sharedMaterial.mainTexture;
		// The second part's UVs span its texture's 16 pixels of the atlas.
		Assert.Equal (new Vector2 (16f / atlas.width, 16f / atlas.height), m.uv [3] - m.uv [2]);
		// Skinned at the bind pose, each vertex is where its part put it.
		Vector3[] donde = Enumerable.Range (0, 4).Select (k => (s.bones [m.boneWeights [k].boneIndex0].localToWorldMatrix * m.bindposes [m.boneWeights [k].boneIndex0]).MultiplyPoint (m.vertices [k])).ToArray ();
		// Parts sit at the character's origin, so part 0 gives 5 and 6, part 1 gives 5 and 7.
		Assert.Equal (new[] { new Vector3 (5, 0, 0), new Vector3 (6, 0, 0), new Vector3 (5, 0, 0), new Vector3 (7, 0, 0) }, donde);
	}

	[Fact]
	public void PhotonSampleScriptsDoTheirJobs ()
	{
		Juego.Nuevo ();
		TestBase prueba = null;
		Host.Build (() => {
			// TestBase connects by itself and must end up alone in a room, outside the lobby.
			prueba = Objeto<TestBase> ("Test", typeof(PhotonView));
			prueba.AutoConnect = true;
			// This object must be the only one of its type left after the level load near the end.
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
		// The allocator's copy is expected five units above this hit point, at (1,5,0).
		InputToEvent.inputHitPos = new Vector3 (1, 0, 0);
		alloc.AllocateManualPhotonView ();
		// Of the OnClickDestroy objects, the copy is found as the one with DestroyByRpc set.
		PhotonView copia = Object.FindObjectsOfType (typeof(OnClickDestroy)).Cast<OnClickDestroy> ().First (o => o.DestroyByRpc).photonView;
		// The first manual view of a player is its ID times 1000 plus 1, e.g. 1001 for player 1.
		Assert.Equal (PhotonNetwork.player.ID * 1000 + 1, copia.viewID);
		Assert.Equal (new Vector3 (1, 5, 0), copia.transform.position);
		InputToEvent.goPointedAt = copia.gameObject;
		Objeto<PointedAtGameObjectInfo> ("Info", typeof(InputToEvent));
		Objeto<ServerTime> ("Hora");
		// The frame draws the pointed-at object's info label and the time label read by Desfase.
		Host.Step ();
		Assert.Contains ("GUI: ViewID " + copia.viewID + " InstID 0 Lvl -1 mine", Comandos.Ejecutar ("labels"));
		// No server time yet: the offset is the tick count's opposite; "fetch" asks the cloud's time.
		Assert.InRange (Desfase () + System.Environment.TickCount, -1000, 1000);
		Assert.Equal (new[] { "pressed the GUI button fetch" }, Comandos.Ejecutar ("button fetch"));
		Host.Step ();
		// After the fetch, the offset is the server time plus half the ping, less the tick count.
		Assert.InRange (Desfase () - (PhotonCloud.serverTime + PhotonCloud.ping / 2 - System.Environment.TickCount), -1000, 1000);
		copia.gameObject.SendMessage ("OnClick");
		directo.gameObject.SendMessage ("OnClick");
		// Both are gone after a frame, but the only RPCs sent are the copy's instantiation and the
		// copy's destruction, so the direct object is destroyed without one.
		Host.Step ();
		Assert.True (copia == null && directo == null);
		Assert.Equal (new[] { "InstantiateRpc", "DestroyRpc" }, PhotonCloud.sent.Select (r => r.method));

		// These two are built outside Host.Build; the scene option loads Level1 by its name.
		OnClickLoadSomething web = Objeto<OnClickLoadSomething> ("Web"), escena = Objeto<OnClickLoadSomething> ("Escena");
		web.ResourceTypeToLoad = OnClickLoadSomething.ResourceTypeOption.Web;
		web.ResourceToLoad = "http://example.org/";
		escena.ResourceToLoad = "Level1";
		web.gameObject.SendMessage ("OnClick");
		Assert.Equal ("http://example.org/", Application.openedURLs.Last ());
		escena.gameObject.SendMessage ("OnClick");
		Host.Step ();
		Assert.Equal (1, Application.loadedLevel);
		// After the load, the persistent object is the only one of its type left and TestBase's
		// object compares equal to null as a destroyed object.
		Assert.Equal (new[] { "Persistente" }, Object.FindObjectsOfType (typeof(TestDontDestroyOnLoad)).Select (o => o.name));
		Assert.True (prueba == null);
		Assert.DoesNotContain (Debug.lines, l => l.StartsWith ("Exception") || l.StartsWith ("Error"));
	}

	// The offset ServerTime drew in the last frame, as the start's labels command prints it.
	static int Desfase ()
	{
		// Single throws unless exactly one label starts with the prefix; the rest is parsed as an
		// int.
		return int.Parse (Comandos.Ejecutar ("labels").Single (l => l.StartsWith ("GUI: Time Offset: ")).Substring ("GUI: Time Offset: ".Length));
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
			// The checkboxes are given UISlicedSprites, whose sprite names are asserted below.
			check.checkBox1.AddComponent<UISlicedSprite> ();
			check.checkBox2.AddComponent<UISlicedSprite> ();
		});
		// ventana is checked with activeInHierarchy, so its parents must be active too.
		popup.Mostrar (0);
		Assert.True (popup.ventana.activeInHierarchy && popup.degradado.activeSelf && popup.preguntarPlayRanking.activeSelf);
		popup.Ocultar ();
		Assert.False (popup.ventana.activeInHierarchy || popup.degradado.activeSelf || popup.preguntarPlayRanking.activeSelf);

		ranking.PlayMenuRanking ();
		Assert.True (ranking.degradado.activeSelf && ranking.menuRanking.activeSelf);
		ranking.HideMenuRanking ();
		Assert.False (ranking.degradado.activeSelf || ranking.menuRanking.activeSelf);
		// Degradado shows the very object the ranking menu holds as its gradient.
		Degradado.Ini (null);
		Degradado.Mostrar ();
		Assert.True (ranking.degradado.activeSelf);
		Degradado.Ocultar ();

		// Box 1 is checked from the start; SetCheckBox2 moves the check, and the sprite names swap
		// to match.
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
		// The local player is number 1; the remote one sends ready as number 2.
		NetworkManager.numJugadorRoom = 1;
		GameObject prefab = Host.Prefab ("Runner");
		// The prefab's PlayerRunner starts disabled; the game enables it on every player once it
		// starts.
		prefab.AddComponent<PlayerRunner> ().enabled = false;
		GameManager gm = null;
		SmoothFollow2D rig = null;
		Host.Build (() => {
			rig = Objeto<SmoothFollow2D> ("Rig");
			// The rig stays disabled until the game starts and gives it the local player as
			// target.
			rig.enabled = false;
			GameObject cam = new GameObject ("Camara", typeof(Camera)) { tag = "MainCamera" };
			cam.transform.parent = rig.transform;
			gm = Objeto<GameManager> ("GameManager", typeof(PhotonView));
			gm.jugadorPrefab = prefab;
			// P1 at the origin and P2 at (3,0,0); player 2 must be placed on P2.
			gm.jugadoresPosiciones = new[] { new GameObject ("P1"), new GameObject ("P2") };
			gm.jugadoresPosiciones [1].transform.position = new Vector3 (3, 0, 0);
		});
		Host.Step ();
		// After one frame the local side has sent its ready, as player 1, to all, and the game has
		// not started.
		Assert.Equal ("SendReady(1) view " + gm.photonView.viewID + " to All", PhotonCloud.sent.Last ().ToString ());
		Assert.False (gm.iniciado);
		PhotonCloud.DeliverRpc (otro, gm.photonView.viewID, "SendReady", 2);
		// Once the remote ready arrives, both players exist and run.
		Host.Run (1, () => gm.jugadores.All (j => j != null && j.GetComponent<PlayerRunner> ().enabled));
		Assert.True (gm.iniciado);
		Assert.Equal (new Vector3 (3, 0, 0), gm.jugadores [1].transform.position);
		// Only the local player's runner is owned.
		Assert.Equal (new[] { true, false }, gm.jugadores.Select (j => j.GetComponent<PlayerRunner> ().owner));
		Assert.True (rig.enabled && rig.target == gm.jugadores [0].transform);
	}

	// The menu's promotion objects: banner and popup hidden until the promotion shows them.
	static CrossPromo promo;
	/// <summary>
	/// Built as level 0: the UIButtonMessages send the buttons' OnClick to the promotion as
	/// OnPulsadoDownload and OnPulsadoCancel.
	/// </summary>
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
		// A 5 ms sleep in each frame lets real time pass for web replies; Host.Run's result says
		// whether the condition was met in time.
		return Host.Run (segundos, () => { Thread.Sleep (5); return hasta (); });
	}

	static void Sesion (int numSesion)
	{
		Juego.Nuevo ();
		// The session count is set before level 0 loads, so the promotion reads it on start.
		PlayerPrefs.SetInt ("numSesion", numSesion);
		Host.RegisterLevel (0, EscenaPromo);
		Application.LoadLevel (0);
		Host.Step ();
	}

	[Fact]
	public void ServerStatusHoldsTheStartThenOffersTheMinigamesPack ()
	{
		WWW.standIn = "http://127.0.0.1:" + GameServerStandIn.Start ();
		// Both variables are cleared in finally, with the frame time and standIn, so other tests
		// see neither.
		System.Environment.SetEnvironmentVariable ("GAME_SERVER_MAINTENANCE", "1");
		System.Environment.SetEnvironmentVariable ("GAME_SERVER_OFFER", "1");
		Host.frameTime = 0.1f;	// the start waits seconds of game time: fewer, longer frames
		try {
			Juego.Nuevo ();
			Escena.Registrar ();
			Escena0.Construir ();
			// The server holds the start: the loading text says why, and the status is asked again.
			Assert.True (Esperar (() => Escena0.textLoading.text.StartsWith ("MULTICUENTA")));
			// Four more seconds of retries, and the menu must still be hidden.
			Esperar (() => false, 4);
			Assert.False (Escena0.MenuVisible ());
			// With maintenance cleared, a repeated status check lets the start go on to the menu.
			System.Environment.SetEnvironmentVariable ("GAME_SERVER_MAINTENANCE", null);
			Assert.True (Esperar (Escena0.MenuVisible));
			// The offer: the minigames pack for 20 diamonds, with its badge.
			MenuEmergenteMiniJuegos pack = Escena0.menuPrincipal.GetComponent<MenuEmergenteMiniJuegos> ();
			Assert.True (Esperar (() => pack.precioDiamantes.text == "20" && pack.oferta.activeSelf));
		} finally {
			System.Environment.SetEnvironmentVariable ("GAME_SERVER_MAINTENANCE", null);
			System.Environment.SetEnvironmentVariable ("GAME_SERVER_OFFER", null);
			Host.frameTime = 1f / 30f;
			WWW.standIn = null;
		}
	}

	[Fact]
	public void CrossPromotionShowsItsBannerAndItsPopupOncePerRunFromTheThreshold ()
	{
		WWW.standIn = "http://127.0.0.1:" + GameServerStandIn.Start ();
		try {
			// Session 3 reaches the threshold: banner and popup, and the count goes up by one.
			Sesion (3);
			Assert.True (Esperar (() => promo.fondoPopupIMG.gameObject.activeSelf));
			Assert.Equal (4, PlayerPrefs.GetInt ("numSesion"));
			Assert.True (promo.crossPromoIMG.gameObject.activeSelf && promo.blackFondo.activeSelf && promo.botonPopupIMG.gameObject.activeSelf);
			// The banner and the download button pulse (scale 1.1, ping-pong) as they fade in.
			foreach (UITexture t in new[] { promo.crossPromoIMG, promo.botonPopupIMG }) {
				// Each tween is keyed by method name; the first one's Hashtable holds the pulse's
				// arguments.
				Assert.Equal (new[] { "ScaleTo", "ColorTo" }, iTween.tweens [t.gameObject].Select (w => w.Key));
				System.Collections.Hashtable pulso = iTween.tweens [t.gameObject] [0].Value;
				Assert.True ((Vector3)pulso ["scale"] == t.transform.localScale * 1.1f && (string)pulso ["looptype"] == "PingPong");
			}
			// Download closes the popup, logs an event with the promotion's URL and opens that
			// URL.
			promo.botonPopupIMG.gameObject.SendMessage ("OnClick");
			Assert.False (promo.fondoPopupIMG.gameObject.activeSelf || promo.blackFondo.activeSelf);
			Assert.Equal ("http://crosspromo.example/", FlurryAgent.events.Last ().Value ["url"]);
			Assert.Equal ("http://crosspromo.example/", Application.openedURLs.Last ());

			// After a cancel, reloading level 0 in the same run shows the banner again but not the
			// popup, and the count rises only once, 7 to 8.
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

			// Session 2 is under the threshold: banner only.
			Sesion (2);
			Assert.True (Esperar (() => promo.crossPromoIMG.gameObject.activeSelf));
			Esperar (() => false, 1);
			Assert.False (promo.fondoPopupIMG.gameObject.activeSelf);
		} finally {
			WWW.standIn = null;
		}
	}
}
