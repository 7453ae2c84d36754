// End of a match (issue 14): the HUD (GamePlayGui) and the results screen (GanarGui) that the eight
// minigames share, run from a Fitness scene (scene 2) built by the start's builder
// (example/EscenaFitness.cs), the web server stand-in answering the reports and purchases.
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using Xunit;

[Collection ("juego")]
public class EndOfMatchTest : IDisposable
{
	public void Dispose () { GameServerStandIn.Stop (); WWW.standIn = null; }

	// A registered player (as the start leaves it) in a room of Fitness (Map 1), the web server
	// stand-in answering.
	static void Sala (int tipo, int ranked = 0, int reto = 0, int diamantes = 0)
	{
		Juego.Sala (1, true, tipo, reto);
		NetworkManager.customGameProperties ["Ranked"] = ranked;
		UnityEngine.Random.seed = 3;
		WWW.standIn = "http://127.0.0.1:" + GameServerStandIn.Start ();
		string id = "fin-" + Guid.NewGuid ().ToString ("N");
		GameConfig.SetUsuario (id, "Yo");
		Pedir (WebServices.Registro (id, "Yo", 1));
		if (diamantes > 0) { // bought earlier in the shop
			Pedir (WebServices.ShopNoTienda (id, "t_" + diamantes));
			Pedir (WebServices.Registro (id, "Yo", 1));
		}
		Pedir (WebServices.CheckStatus (id));
		// The store's products, loaded at the boot (Inicializacion).
		new GameObject ("IAPManager").AddComponent<IAPManager> ().Ini ();
		Assert.True (Host.Run (2, IAPManager.GetCargados));
	}

	static void Pedir (IEnumerator r)
	{
		new GameObject ("web").AddComponent<WebServices> ().StartCoroutine (r);
		Assert.True (Host.Run (10, Web));
	}

	// Scene 2 as the level loader builds it.
	static FitnessManager Escena ()
	{
		Juego.Cargar (2);
		return FitnessManager.instance;
	}

	static GamePlayGui Gui { get { return GamePlayGui.instance; } }
	static GanarGui Ganar { get { return GamePlayGui.instance.ganarGui; } }
	static string Xml (string f, int i) { XMLManager.Ini (); return XMLManager.LeerFichero (f) [i]; }
	static bool Web () { System.Threading.Thread.Sleep (1); return !WebServices.GetCargando (); }
	static void Rpc (PhotonPlayer de, string rpc, params object[] args) { PhotonCloud.DeliverRpc (de, FitnessManager.instance.photonView.viewID, rpc, args); }

	// Remote players of the room: each joins and sends its ready (nick, level 3).
	static PhotonPlayer[] Rivales (int n)
	{
		return Enumerable.Range (2, n).Select (num => {
			PhotonPlayer r = PhotonCloud.AddRemotePlayer ("Rival" + num);
			Host.Run (0.5f);
			Rpc (r, "SendReady", (object)new[] { num + "", "Rival" + num, "1_1_1_1_1_1_1_1_1", r.ID + "", "-1", "3", "0" });
			Host.Run (0.2f);
			return r;
		}).ToArray ();
	}

	// Both vote to start: the countdown runs and the match begins.
	static void Empezar (FitnessManager fm, PhotonPlayer rival)
	{
		Assert.True (Host.Run (10, () => Gui.botonVotaEmpezar.activeSelf));
		Juego.Tocar (Gui.botonVotaEmpezar);
		Rpc (rival, "SendVoto", 2);
		Assert.True (Host.Run (10, () => fm.iniciado));
	}

	static int Enviados (string texto) { return Debug.lines.ToArray ().Count (l => l.Contains (texto)); }

	[Fact]
	public void Hud ()
	{
		Sala (0);
		FitnessManager fm = Escena ();
		Assert.True (Host.Run (5, () => Gui.nicksLabels [0].text == "Yo (1)"));
		Assert.Equal ("WAITING_OPPONENTS (3)", Gui.mensaje.text);
		Assert.Equal ("TIME 00:00", Gui.time.text);
		PhotonCloud.ping = 42;
		Host.Step ();
		Assert.Equal ("Ping :42  ", Gui.ping.text);
		PhotonPlayer rival = Rivales (1) [0];
		Assert.Equal ("Rival2 (3)", Gui.nicksLabels [1].text);
		Assert.Equal ("WAITING_OPPONENTS (2)", Gui.mensaje.text);
		Assert.True (Host.Run (10, () => Gui.botonVotaEmpezar.activeSelf));
		Juego.Tocar (Gui.botonVotaEmpezar);
		Rpc (rival, "SendVoto", 2);
		// 3-2-1: the countdown plays, then the game starts and the clock runs.
		Animation cuenta = Gui.cuentaAtrasAnimacion;
		Assert.True (Host.Run (1, () => cuenta.played.Count > 0));
		Host.Run (3.5f);
		Assert.False (Gui.iniciada);
		Assert.True (Host.Run (1, () => Gui.iniciada && fm.iniciado));
		Assert.True (cuenta == null);
		Host.Run (2);
		Assert.Equal ("TIME 00:02", Gui.time.text);
		// Escape toggles the leave confirmation; yes goes back to the menu.
		foreach (bool visible in new[] { true, false, true }) {
			Input.PressKey (KeyCode.Escape);
			Host.Step ();
			Input.ReleaseKey (KeyCode.Escape);
			Host.Step ();
			Assert.Equal (visible, Gui.mensajeConfirmar.activeSelf);
		}
		Juego.Tocar (Gui.mensajeConfirmar.transform.Find ("Si").gameObject);
		Assert.True (Host.Run (1, () => Application.loadedLevel == 0));
		Assert.Null (PhotonNetwork.room);
	}

	[Fact]
	public void Resultados ()
	{
		Sala (0);
		GameConfig.SetRecord (1, 1);
		FitnessManager fm = Escena ();
		PhotonPlayer rival = Rivales (1) [0];
		Empezar (fm, rival);
		Host.Run (2.5f);
		Rpc (rival, "SendMuerte", 2, 2, 2.5f);
		Assert.True (Host.Run (5, () => Gui.mostradoMenuGanar && Gui.menuGanar.activeSelf));
		Assert.True (Host.Run (5, Web));
		Assert.Equal (1, Enviados ("\"mapa\":\"2\",\"is_ranked\":\"0\",\"update\":\"1\",\"pos\":\"1\""));
		Assert.Equal (20, GameConfig.GetGold ());
		Assert.Equal (25, GameConfig.GetExperiencia ());
		Assert.Equal ("WINNER_POS 1", Ganar.textCabecera.text);
		Assert.Equal ("1", Ganar.textLevel.text);
		TweenScale barra = Ganar.levelVerde.GetComponent<TweenScale> ();
		// The bar grows by the reward: 25 of the 40 points to level 2.
		Assert.Equal (0f, barra.from.x);
		Assert.Equal (25 / 40f * 163.5f, barra.to.x, 3);
		Assert.Equal ("BEST_TIME 00:01", Ganar.tiempoRecord.text);
		Assert.Equal ("NEW_RECORD 00:02", Ganar.tiempoActual.text);
		Assert.Equal ("2", Xml ("/estadisticas.xml", 1));
		Assert.Equal ("0", Ganar.textMonedas.text);
		Host.Run (3);
		Assert.Equal ("+20", Ganar.textMonedas.text);
		Assert.True (Ganar.copa [0].activeSelf && Ganar.estela.activeSelf);
		Assert.False (Ganar.copa [1].activeSelf || Ganar.textRanking.transform.parent.gameObject.activeSelf);
	}

	[Fact]
	public void ResultadosRanked ()
	{
		Sala (0, 1);
		FitnessManager fm = Escena ();
		PhotonPlayer[] rivales = Rivales (3);
		Assert.True (Host.Run (10, () => fm.iniciado));
		for (int i = 0; i < 3; i++) Rpc (rivales [i], "SendMuerte", i + 2, 4 - i, 1f + i);
		Assert.True (Host.Run (5, () => Gui.mostradoMenuGanar));
		Assert.True (Host.Run (5, Web));
		Assert.Equal (1, Enviados ("\"acc\":\"3\",\"id_partida\":\"sala\",\"mapa\":\"2\",\"pos\":\"1\""));
		Assert.Equal ("20", GameConfig.GetRanking ());
		Assert.Equal (250, GameConfig.GetGold ());
		Assert.Equal (100, GameConfig.GetExperiencia ());
		Assert.Equal ("20", Ganar.textRanking.text);
		Assert.True (Ganar.textRanking.transform.parent.gameObject.activeSelf);
		Assert.False (Ganar.botonRepetir.activeSelf);
		Assert.True (Host.Run (12, () => Ganar.textMonedas.text == "+250"));
		// The level shown follows the ranked experience, as the bar and the save do.
		Assert.Equal (GameConfig.GetLevel () + "", Ganar.textLevel.text);
		Assert.NotEqual (1, GameConfig.GetLevel ());
	}

	// Training and a challenge are played alone: the player is first of one.
	[Fact]
	public void EntrenamientoYReto ()
	{
		Sala (0);
		GameConfig.SetRecord (1, 500);
		GameConfig.SetValue (10, "25");
		FitnessManager fm = Escena ();
		Assert.True (Host.Run (10, () => fm.botonTestMode.activeSelf));
		Juego.Tocar (fm.botonTestMode);
		Assert.True (Host.Run (20, () => fm.iniciado));
		Assert.True (Host.Run (10, () => Gui.mostradoMenuGanar)); // the first move is missed
		Assert.True (Host.Run (5, Web));
		Assert.Equal (1, Enviados ("\"mapa\":\"-1\",\"is_ranked\":\"0\",\"update\":\"1\",\"pos\":\"1\""));
		Assert.Equal ("TRAINING", Ganar.textCabecera.text);
		Assert.False (Ganar.botonFacebook.activeSelf || Ganar.botonTwitter.activeSelf);
		Assert.Matches ("^TIME 00:0[1-9]$", Ganar.tiempoActual.text);
		Assert.Equal ("500", Xml ("/estadisticas.xml", 1));
		TweenScale barra = Ganar.levelVerde.GetComponent<TweenScale> ();
		Assert.Equal (barra.from, barra.to);
		Host.Run (3);
		Assert.Equal ("0", Ganar.textMonedas.text);
		Assert.Equal ("1", Ganar.textLevel.text); // no experience, no level-up
		Assert.False (Ganar.copa [0].activeSelf);

		Sala (3, reto: 2);
		fm = Escena ();
		Assert.True (Host.Run (15, () => fm.iniciado));
		Assert.True (Host.Run (10, () => Gui.mostradoMenuGanar));
		Assert.Equal (9, GameConfig.numVidas);
		Assert.Equal (1, GameConfig.retoAbierto);
		Assert.Equal (1, Enviados ("\"pos\":\"1\",\"nplayer\":\"1\",\"ext\":\"0\",\"reto\":\"2\""));
		Assert.Equal ("RETO_FAIL", Ganar.textCabecera.text);
		Host.Run (3);
		Assert.Equal ("+20", Ganar.textMonedas.text);
		Assert.True (Ganar.copa [4].activeSelf && Ganar.copa [4].transform.GetChild (1).gameObject.activeSelf);
	}

	[Fact]
	public void Compartir ()
	{
		Sala (3, reto: 2);
		FitnessManager fm = Escena ();
		Assert.True (Host.Run (15, () => fm.iniciado));
		Assert.True (Host.Run (10, () => Gui.mostradoMenuGanar));
		Assert.True (Host.Run (5, Web));
		int oro = GameConfig.GetGold ();
		Assert.True (Ganar.textPayShare.gameObject.activeSelf);
		Juego.Tocar (Ganar.botonFacebook);
		Assert.Equal ("stream.publish", FacebookCombo.dialogsShown.Last ().Key);
		Assert.StartsWith ("http://www.game.example/", FacebookCombo.dialogsShown.Last ().Value ["link"]);
		Assert.False (Ganar.textPayShare.gameObject.activeSelf);
		Assert.True (Host.Run (5, Web));
		Assert.True (GameConfig.shareFaceTwitterToday);
		Assert.Equal (oro + 100, GameConfig.GetGold ());
		// The tweet: a screenshot, then the tweet page; the day's reward was already given.
		Juego.Tocar (Ganar.botonTwitter);
		Assert.False (Ganar.botonTwitter.activeSelf);
		Host.Run (2);
		Assert.Single (System.IO.Directory.GetFiles (Application.persistentDataPath, "*_Fitness.png"));
		string tweet = WWW.UnEscapeURL (Application.openedURLs.Last ());
		Assert.StartsWith ("http://twitter.com/intent/tweet?text=", tweet);
		Assert.Contains ("#Fitness is 1?? &url=http://www.game.example/", tweet);
		TwitterManager.CompleteTweetSheet (true);
		Host.Run (1, Web);
		Assert.Equal (1, Enviados ("\"acc\":\"2\""));
		Assert.Equal (oro + 100, GameConfig.GetGold ());
	}

	// A lost challenge with the last life: replay offers the lives packs.
	[Fact]
	public void ComprarVidas ()
	{
		Sala (3, reto: 2, diamantes: 1);
		GameConfig.numVidas = 1;
		FitnessManager fm = Escena ();
		Assert.True (Host.Run (15, () => fm.iniciado));
		Assert.True (Host.Run (10, () => Gui.mostradoMenuGanar));
		Assert.True (Host.Run (5, Web));
		Assert.Equal (20, GameConfig.GetGoldPremium ());
		Juego.Tocar (Ganar.botonRepetir);
		Assert.True (Gui.comprarVidasPopUp.activeSelf);
		// 50 diamonds: 30 missing, the store is asked for the 50 pack and does not charge.
		int pedidas = IAP.purchasesAsked.Count;
		Juego.Tocar (Gui.comprarVidasPopUp.transform.Find ("Pack3").gameObject);
		Host.Run (1);
		Assert.Equal (new[] { "2" }, IAP.purchasesAsked.Skip (pedidas));
		Assert.Equal (0, GameConfig.numVidas);
		Assert.Equal (0, Enviados ("\"id_item\":\"v_"));
		Assert.False (Gui.loadingCompraMiniJuegos.activeSelf);
		Juego.Tocar (Ganar.botonRepetir);
		Assert.True (Gui.comprarVidasPopUp.activeSelf);
		// 5 diamonds: paid with those the player has.
		Juego.Tocar (Gui.comprarVidasPopUp.transform.Find ("Pack1").gameObject);
		Assert.True (Host.Run (5, () => GameConfig.numVidas == 10));
		Assert.Equal (15, GameConfig.GetGoldPremium ());
		Assert.Equal (1, Enviados ("\"id_item\":\"v_1\""));
		Assert.Equal (1, IAP.purchasesAsked.Count - pedidas);
		Assert.True (Host.Run (10, () => FitnessManager.instance != fm && FitnessManager.instance != null));
	}

	// The fifth replay offers the minigames pack; here the store's answer is paid.
	[Fact]
	public void ComprarPackMiniJuegos ()
	{
		Sala (0);
		FitnessManager fm = Escena ();
		Assert.True (Host.Run (10, () => fm.botonTestMode.activeSelf));
		Juego.Tocar (fm.botonTestMode);
		Assert.True (Host.Run (30, () => Gui.mostradoMenuGanar));
		Assert.True (Host.Run (5, Web));
		GameConfig.numRepeticiones = 4;
		Juego.Tocar (Ganar.botonRepetir);
		Host.Run (1);
		Assert.True (Gui.compraMiniJuegos.activeSelf);
		Assert.Equal ("50", Gui.labelPrecioDiamantes.text);
		IAP.testNextPurchaseSucceeds = true;
		Juego.Tocar (Gui.compraMiniJuegos.transform.Find ("Comprar").gameObject);
		Assert.True (Host.Run (5, () => TiendaConfig.packMinijuegos1Comprado));
		Assert.Equal ("2", IAP.purchasesAsked.Last ());
		Assert.Equal (1, Enviados ("\"id_item\":\"t_2\""));
		Assert.Equal (1, Enviados ("\"id_item\":\"1\""));
		Assert.Equal (0, GameConfig.GetGoldPremium ());
		Assert.True (Host.Run (10, () => FitnessManager.instance != fm && FitnessManager.instance != null));
		Assert.False (Gui.compraMiniJuegos.activeSelf);
	}
}
