// The main menu (issue 6): pages, settings, friends and Facebook, daily streak, lives, online counts,
// privacy policy; tapped on the scene-0 objects that example/Escena0 builds and boots.
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Xunit;
using P = NavigatorMenu.PAGINAS_NAV;

[Collection ("juego")]
public class MainMenuTest : IDisposable
{
	string carpeta;
	MenuPrincipal mp { get { return Escena0.menuPrincipal; } }

	public MainMenuTest ()
	{
		carpeta = Juego.Nuevo ();
		Host.frameTime = 0.1f;	// the menu waits seconds of game time: fewer, longer frames
		GameServerStandIn.Stop ();	// a fresh store of players
		WWW.standIn = "http://127.0.0.1:" + GameServerStandIn.Start ();
	}

	public void Dispose ()
	{
		GameServerStandIn.Stop ();
		Host.frameTime = 1f / 30f;
		WWW.standIn = null;
		PhotonCloud.reachable = true;
		Social.localUser = new LocalUser ();
		SystemInfo.deviceUniqueIdentifier = "standin-device-0001";
		Application.platform = RuntimePlatform.Android;
	}

	static bool Hasta (Func<bool> c) { System.Threading.Thread.Sleep (1); return c (); }
	static void Esperar (Func<bool> c, float segundos = 10f) { Assert.True (Host.Run (segundos, () => Hasta (c))); }
	static bool Log (string texto) { return Debug.lines.ToArray ().Any (l => l.Contains (texto)); }

	// Boots scene 0 to the main menu; again keeps the data folder (a restart of the game).
	void Arrancar (bool otraVez = false)
	{
		if (otraVez) {
			Juego.Nuevo ();
			Application.persistentDataPath = carpeta;
		}
		Juego.Menu ();
	}

	static void Escape ()
	{
		Input.PressKey (KeyCode.Escape);
		Host.Step ();
		Input.ReleaseKey (KeyCode.Escape);
		Host.Step ();
	}

	[Fact]
	public void EachPageOpensWithItsTweenAndEscapeOrBackReturns ()
	{
		Arrancar ();
		GameConfig.SetValue (11, "5");	// ranked play opens from level 5
		var paginas = new (string, P, GameObject)[] {
			("NavigatorPrePlayMenu", P.MENU_PLAY, mp.menuPlay), ("NavigatorPlayRanking", P.MENU_PLAY_RANKING, mp.menuPlayRanking),
			("NavigatorPlayMiniGameMenu", P.MENU_SELECTMINIGAME, mp.menuSelectMiniGames), ("NavigatorRanking", P.MENU_RANKING, mp.menuRanking),
			("NavigatorSetting", P.MENU_SETTING, mp.menuSetting), ("NavigatorLogros", P.MENU_LOGROS, mp.menuLogros),
			("NavigatorTienda", P.MENU_TIENDA, mp.menuTienda), ("NavigatorTiendaNoItem", P.MENU_TIENDANOITEM, mp.menuTiendaNoItem),
			("NavigatorRetos", P.MENU_RETOS, mp.menuRetos) };
		foreach (var (boton, pagina, menu) in paginas) {
			// Ranked play and the minigames open from the play page.
			if (pagina == P.MENU_PLAY_RANKING || pagina == P.MENU_SELECTMINIGAME) Juego.Tocar ("NavigatorPrePlayMenu");
			if (pagina == P.MENU_PLAY_RANKING) Juego.Tocar ("botonRankGame");
			Juego.Tocar (boton);
			Assert.Equal (pagina, NavigatorMenu.GetMenu ());
			Assert.True (menu.activeSelf && menu.GetComponent<TweenPosition> ().enabled, boton);
			Host.Step ();
			Juego.Tocar (menu.name + "/MoveBack");
			if (NavigatorMenu.GetMenu () == P.MENU_PLAY) Juego.Tocar ("MenuPlay/MoveBack");
			Assert.Equal (P.MENU_PRINCIPAL, NavigatorMenu.GetMenu ());
		}
		Juego.Tocar ("NavigatorPrePlayMenu");
		Juego.Tocar ("NavigatorPlayMiniGameMenu");
		Escape ();
		Assert.Equal (P.MENU_PLAY, NavigatorMenu.GetMenu ());
		Escape ();
		Assert.Equal (P.MENU_PRINCIPAL, NavigatorMenu.GetMenu ());
		Assert.True (mp.refTweenMenuPrincipal1.GetComponents<TweenPosition> () [1].enabled);
		Assert.False (Log ("[engine] Quit"));
		Escape ();
		Assert.True (Log ("[engine] Quit"));
		Assert.DoesNotContain (Debug.lines.ToArray (), l => l.StartsWith ("Exception"));
	}

	// The settings page and its sound and music checkboxes.
	static CheckboxAudioMusica[] Ajustes ()
	{
		Juego.Tocar ("NavigatorSetting");
		Host.Step ();
		return new[] { "CheckAudio", "CheckMusica" }.Select (n => Comandos.Buscar (n).Single ().GetComponent<CheckboxAudioMusica> ()).ToArray ();
	}

	[Fact]
	public void SettingsMuteAndNickSurviveARestartAndLinksOpen ()
	{
		Arrancar ();
		CheckboxAudioMusica[] casillas = Ajustes ();
		Assert.All (casillas, c => Assert.Equal ("check", c.imagen.spriteName));
		foreach (CheckboxAudioMusica c in casillas) Juego.Tocar (c.gameObject);
		Assert.All (casillas, c => Assert.Equal ("casilla_check", c.imagen.spriteName));
		Assert.True (PlayerPrefs.GetInt ("audio") == 1 && PlayerPrefs.GetInt ("musica") == 1);
		Assert.True (AudioManager.GetMuteAudio () && AudioManager.GetMuteMusica () && NGUITools.soundVolume == 0);

		MenuSetting ms = mp.GetComponent<MenuSetting> ();
		UIInput nick = ms.inputNick.GetComponent<UIInput> ();
		Assert.Equal ("GUEST", nick.text);
		foreach (string malo in new[] { "", "Ana:", "www.ana.com" }) {
			nick.text = malo;
			Juego.Tocar (ms.botonEnviar);
			Assert.True (ms.botonEnviar.collider.enabled);
			Assert.Equal (Color.red, nick.label.color);
		}
		Assert.False (Log (" REPORT GAME :"));
		nick.text = "Ana";
		Juego.Tocar (ms.botonEnviar);
		Assert.False (ms.botonEnviar.collider.enabled);
		Esperar (() => Log ("SEG PASADA REPORT VARIOS"));
		Assert.True (Log ("\"acc\":\"3\",\"val\":\"Ana\""));

		int abiertas = EtceteraAndroid.webViewsShown.Count;
		foreach (string boton in new[] { "OpenFollowFacebook", "OpenFollowTwitter", "OpenFollowWeb", "OpenHelpWindow", "OpenVoteNewMinigames" }) Juego.Tocar (boton);
		// Each button opens its own page in the web view.
		Assert.Equal (5, EtceteraAndroid.webViewsShown.Skip (abiertas).Distinct ().Count (u => u.StartsWith ("http")));

		Arrancar (true);
		casillas = Ajustes ();
		Assert.All (casillas, c => Assert.Equal ("casilla_check", c.imagen.spriteName));
		Assert.True (AudioManager.GetMuteAudio () && AudioManager.GetMuteMusica ());
		Assert.Equal ("Ana", ms.inputNick.GetText ());
		Assert.False (mp.GetComponent<MenuSetting> ().botonEnviar.collider.enabled);
	}

	// Taps the Facebook button not yet linked: signs in as the stand-in's account and links it.
	void ConectarFacebook (string idFace, string nombre, string amigosFace = "")
	{
		FacebookCombo.graph ["me"] = "{\"id\":\"" + idFace + "\",\"name\":\"" + nombre + "\"}";
		FacebookCombo.graph ["me/friends"] = "{\"data\":[" + amigosFace + "]}";
		GameObject boton = mp.mensajeInviteFriendsFacebook.transform.parent.gameObject;
		Juego.Tocar (boton);
		Esperar (() => boton.GetComponent<UIButtonMessage> ().functionName == "SendInvitationFriends");
	}

	[Fact]
	public void FacebookConnectLinksTheAccountThenInvitingPaysTheDailyGold ()
	{
		Arrancar ();
		Assert.True (mp.mensajeConnectToFacebook.gameObject.activeSelf && mp.iconoFacebookDiamonddIcon.gameObject.activeSelf);
		ConectarFacebook ("100007", "Ana Face");
		Assert.True (Log ("[Facebook stand-in] login") && Log (" Connect FACE :") && Log ("Face  : Seguridad basica pasada"));
		Assert.True (GameConfig.IsIntegradoFacebook () && !GameConfig.IsInvitado ());
		Assert.Equal ("100007", GameConfig.GetIdUsuario ());
		Assert.False (mp.mensajeConnectToFacebook.gameObject.activeSelf || mp.iconoFacebookDiamonddIcon.gameObject.activeSelf);
		Assert.True (mp.iconoFacebookGoldIcon.gameObject.activeSelf);
		// No longer a guest: the friends' game box takes a tap again, as at a linked player's start.
		Assert.True (mp.imagenCheckAmigos.transform.parent.collider.enabled && mp.imagenCheckAmigos.color.a == 1);

		Juego.Tocar (mp.mensajeInviteFriendsFacebook.transform.parent.gameObject);
		Assert.Equal ("apprequests", FacebookCombo.dialogsShown.Last ().Key);
		Esperar (() => GameConfig.invitadoAmigoToday);
		Assert.True (Log ("\"acc\":\"1\""));
		// 100 for the day's invite.
		Assert.Equal (100, GameConfig.GetGold ());
		Assert.Equal (GameConfig.GetGold () + "", mp.coins.text);
		Assert.DoesNotContain (Debug.lines.ToArray (), l => l.StartsWith ("Exception"));
	}

	[Fact]
	public void LinkingFacebookListsTheFriendsWhoPlay ()
	{
		Arrancar ();
		// The Facebook account's friends are players of the game: the friends box is rebuilt.
		Juego.Tocar (mp.mensajeInviteFriendsFacebook.transform.parent.gameObject);
		Esperar (() => mp.grid.GetComponentsInChildren<Friend> ().Length == 4, 30f);
		Assert.Equal (new[] { "Lola", "Max", "Yuki", "Pablo" }, mp.grid.GetComponentsInChildren<Friend> ().Select (a => a.nombre.text));
	}

	[Fact]
	public void GameCenterConnectRefreshesThePlayer ()
	{
		Application.platform = RuntimePlatform.IPhonePlayer;	// a guest on iOS is offered GameCenter
		Arrancar ();
		Arrancar (true);
		Debug.lines.Clear ();
		Juego.Tocar (mp.botonGameCenter);
		Esperar (() => Log ("Refres Seguridad basica pasada"));
		Assert.True (Log ("\"id_user_old\":\"standin-device-0001\""));
		Assert.False (mp.botonGameCenter.activeSelf);
		Assert.True (mp.connectToFacebook.activeSelf);
	}

	[Fact]
	public void FriendsShowTheirOnlineDotAndFacebookPicture ()
	{
		// Ana links her Facebook account on her device; Beto, a Facebook friend of hers, then links his.
		SystemInfo.deviceUniqueIdentifier = "dispositivo-ana";
		Arrancar ();
		ConectarFacebook ("fb-ana", "Ana");
		SystemInfo.deviceUniqueIdentifier = "dispositivo-beto";
		carpeta = Juego.Nuevo ();
		Social.localUser = new LocalUser { friends = new IUserProfile[] { new LocalUser { id = "demo_1", userName = "Lola" } } };
		Arrancar ();
		ConectarFacebook ("fb-beto", "Beto", "{\"id\":\"fb-ana\",\"name\":\"Ana\"}");
		// The next start: the saved friends, the check-in marks them online, Ana's picture arrives.
		Arrancar (true);
		Friend[] amigos = mp.grid.GetComponentsInChildren<Friend> ();
		Assert.Equal (new[] { "Lola", "dispositivo-ana" }, amigos.Select (a => a.nombre.text == "Lola" ? "Lola" : a.key));
		Esperar (() => amigos.All (a => a.nombre.transform.parent.name.StartsWith ("0_")));
		Assert.True (amigos.All (a => a.circuloActivo.gameObject.activeSelf && !a.circuloInactivo.gameObject.activeSelf));
		Friend ana = amigos.First (a => a.key == "dispositivo-ana");
		Esperar (() => ana.texture.mainTexture != null);
		Assert.DoesNotContain (Debug.lines.ToArray (), l => l.StartsWith ("Exception"));
	}

	[Fact]
	public void DailyStreakShowsItsCellsAndRewardAndCloses ()
	{
		// The first day: the player registers, links Facebook and invites friends; a restart that
		// day shows no streak, and the invite stays done.
		Arrancar ();
		ConectarFacebook ("fb-racha", "Ana");
		Juego.Tocar (mp.mensajeInviteFriendsFacebook.transform.parent.gameObject);
		Esperar (() => GameConfig.invitadoAmigoToday);
		Arrancar (true);
		Host.Run (1);
		Assert.False (mp.GetComponent<MenuRachaDiaria> ().panel.activeSelf);
		Assert.True (GameConfig.invitadoAmigoToday);
		// Then a day skipped, and two days in a row: the stored last check-in is two days back, then one.
		for (int dia = 1; dia <= 3; dia++) {
			GameServerStandIn.UltimaEntrada (GameConfig.GetIdUsuario (), DateTime.Today.AddDays (dia == 1 ? -2 : -1));
			Arrancar (true);
			MenuRachaDiaria racha = mp.GetComponent<MenuRachaDiaria> ();
			Esperar (() => racha.panel.activeSelf && racha.textoRacha.text != "");
			Assert.Equal (Enumerable.Range (0, 5).Select (i => i < dia), racha.celdas.Take (5).Select (c => c.spriteName == "boton_recompensa_verde"));
			Assert.Equal (" +" + dia + " = " + BalanceoJuego.GetRecompensaRacha (dia), racha.textoRacha.text);
			Assert.Equal (dia, GameConfig.rachaEntrarJuegoLogro);
			Assert.False (GameConfig.invitadoAmigoToday);	// a new day's invite pays again
			Juego.Tocar ("ClickAndCloseDiaria");
			Assert.False (racha.panel.activeSelf);
		}
	}

	[Fact]
	public void LivesCountDownAndTwoComeBackEachHour ()
	{
		Arrancar ();
		// Back from challenges that cost two lives, the last ones given an hour ago less 5 s.
		GameConfig.numVidas = 8;
		GameConfig.ultimoTimeCobradoVidas = Time.time - 3595;
		Application.LoadLevel (0);
		Esperar (() => mp.tiempoRespawnVidas.text != "");
		Assert.Matches ("^00:0[0-5]$", mp.tiempoRespawnVidas.text);
		Assert.True (mp.numVidasHoras.text == "+2" && mp.icoMiniCorazon.enabled);
		Esperar (() => mp.labelVidas.text == "10");
		Assert.True (mp.tiempoRespawnVidas.text == "" && mp.numVidasHoras.text == "" && !mp.icoMiniCorazon.enabled);
	}

	[Fact]
	public void OnlineCountAndOpenRoomsPerMinigame ()
	{
		Arrancar ();
		// The counts go on after a time without a connection (the cloud out of reach, then back).
		PhotonCloud.reachable = false;
		PhotonCloud.DropConnection (DisconnectCause.DisconnectByServer);
		Host.Run (1.5f);
		PhotonCloud.reachable = true;
		PhotonCloud.DropConnection (DisconnectCause.DisconnectByServer);
		Esperar (() => PhotonNetwork.insideLobby);
		string[] claves = { "Map", "Tipo", "Ranked" };
		foreach (int mapa in new[] { 1, 1, 3, 6 })
			PhotonCloud.CreateRemoteRoom ("sala" + mapa + Guid.NewGuid (), new Hashtable { { "Map", mapa }, { "Tipo", 0 }, { "Ranked", 0 } }, claves);
		PhotonCloud.CreateRemoteRoom ("amigos", new Hashtable { { "Map", 2 }, { "Tipo", 1 }, { "Ranked", 0 } }, claves);
		Host.Run (2.1f);
		UILabel[] salas = mp.labelNumPartidasMiniJuego;
		Assert.Equal (new[] { "0 games", "2 games", "0 games", "", "", "", "1 games", "" }, salas.Select (l => l.text));
		int online = int.Parse (mp.labelNumJugadoresConectados.text.Substring ("ONLINE ".Length));
		Assert.InRange (online - PhotonNetwork.countOfPlayers, 51, 54);
		Assert.Equal (6, PhotonNetwork.countOfPlayers);
		TiendaConfig.packMinijuegos1Comprado = true;
		Host.Run (2.1f);
		Assert.Equal ("1 games", salas [3].text);
	}

	[Fact]
	public void PrivacyPolicyOpensTheWebView ()
	{
		Arrancar ();
		Juego.Tocar ("NavigatorSetting");
		Juego.Tocar ("OpenPrivacyPolicy");
		Assert.Equal ("http://studio.example/?page_id=4101", EtceteraAndroid.webViewsShown.Last ());
	}
}
