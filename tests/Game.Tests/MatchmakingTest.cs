// Matchmaking and rooms (issue 9): NetworkManager in scene 0 as example/ builds it, NetworkMiniGamePlay,
// GamePlayGui and the chat in a game scene; the other players are played through the Photon stand-in.
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using Xunit;

[Collection ("juego")]
public class MatchmakingTest : IDisposable
{
	public MatchmakingTest ()
	{
		Juego.Nuevo ();
		WWW.standIn = "http://127.0.0.1:" + GameServerStandIn.Start ();
	}

	public void Dispose () { GameServerStandIn.Stop (); WWW.standIn = null; }

	static bool Log (string inicio) { return Debug.lines.ToArray ().Any (l => l.StartsWith (inicio)); }

	// A report to the game server that holds these JSON fields.
	static bool Reporte (params string[] campos) { return Debug.lines.ToArray ().Any (l => l.StartsWith (" REPORT GAME :") && campos.All (l.Contains)); }

	static GamePlayGui gui { get { return GamePlayGui.instance; } }

	// From the main menu to a minigame's quick match, through the play and minigames pages.
	static void Jugar (string boton)
	{
		foreach (string b in new[] { "NavigatorPrePlayMenu", "NavigatorPlayMiniGameMenu", boton }) Juego.Tocar (b);
	}

	// Boots scene 0 to the main menu.
	static void Menu ()
	{
		Juego.Menu ();
		Assert.True (PhotonNetwork.connected);
	}

	[Fact]
	public void AtStartTheRegionIsPingedAndChosenAndPhotonConnects ()
	{
		Menu ();
		Assert.Equal (8, PingPhoton.numPingsHechos);
		Assert.Equal ("app-eu.exitgamescloud.com", PingPhoton.regionElegida);
		Assert.Equal (PingPhoton.regionElegida, PhotonNetwork.PhotonServerSettings.ServerAddress);
		Assert.Equal (GameConfig.GetNickUsuario (), PhotonNetwork.playerName);
		Assert.True (PhotonNetwork.insideLobby);
	}

	// Back to the menu from a game, as its exit button does (the game's manager had turned the
	// message queue back on).
	static void Volver ()
	{
		PhotonNetwork.isMessageQueueRunning = true;
		PhotonNetwork.LeaveRoom ();
		Application.LoadLevel (0);
		Assert.True (Host.Run (5f, () => Escena0.MenuVisible () && PhotonNetwork.insideLobby));
	}

	static Room Sala () { return PhotonCloud.rooms.Single (r => r.name == PhotonNetwork.room.name); }

	[Fact]
	public void QuickMatchPlaysTheTutorialFirstThenJoinsOrCreatesARoom ()
	{
		Menu ();
		Jugar ("JugarRope");
		Assert.Equal ("Rope", FlurryAgent.events.Single (e => e.Key == "MiniJuego").Value ["juego"]);
		Assert.True (Host.Run (10f, () => Application.loadedLevel == 4));
		Assert.StartsWith ("test_", PhotonNetwork.room.name);
		Assert.False (Sala ().open || Sala ().visible);
		Volver ();
		GameConfig.SetTutorialHecho (4, "1");
		Jugar ("JugarRope");
		Assert.True (Host.Run (10f, () => Application.loadedLevel == 4));
		Assert.True (Sala ().open && Sala ().visible);
		Assert.Equal (3, (int)Sala ().customProperties ["Map"]);
		Assert.True (Reporte ("\"id_partida\":\"" + PhotonNetwork.room.name + "\"", "\"mapa\":\"4\""));
		Volver ();
		Hashtable p = new Hashtable { { "Map", 3 }, { "Tipo", 0 }, { "Ranked", 0 } };
		PhotonCloud.CreateRemoteRoom ("otra", new Hashtable { { "Map", 2 }, { "Tipo", 0 }, { "Ranked", 0 } }, new[] { "Map", "Tipo", "Ranked" });
		PhotonCloud.CreateRemoteRoom ("suya", p, new[] { "Map", "Tipo", "Ranked" });
		Jugar ("JugarRope");
		Assert.True (Host.Run (10f, () => Application.loadedLevel == 4));
		Assert.Equal ("suya", PhotonNetwork.room.name);
		Assert.Equal (2, NetworkManager.numJugadorRoom);
	}

	// The friends' games listed in the play menu.
	static PartidaAmigo[] Partidas () { return Escena0.menuPrincipal.gridPartidasAmigos.GetComponentsInChildren<PartidaAmigo> (); }

	[Fact]
	public void FriendsGameIsCreatedWithTheOwnerAndAFriendsGameIsListedAndJoined ()
	{
		Menu ();
		GameConfig.SetTutorialHecho (4, "1");
		// A player signed in (not a guest) may choose a friends' game.
		GameConfig.SetValue (6, "0");
		Application.LoadLevel (0);
		Host.Step ();
		Assert.True (Host.Run (5f, () => Escena0.MenuVisible ()));
		foreach (string boton in new[] { "NavigatorPrePlayMenu", "NavigatorPlayMiniGameMenu", "BotonCheckAmigos", "JugarRope" }) Juego.Tocar (boton);
		Assert.True (Host.Run (10f, () => Application.loadedLevel == 4));
		Hashtable p = Sala ().customProperties;
		Assert.Equal (1, (int)p ["Tipo"]);
		Assert.Equal (GameConfig.GetIdUsuario (), p ["Own"]);
		Assert.Equal (GameConfig.GetNickUsuarioLimited (), p ["Nick"]);
		// A friend of the player has opened two friends' games of Rope.
		SocialApi.SetFriends (new System.Collections.Generic.Dictionary<string, string> { { "amigo", "Ana" } });
		string[] lobby = { "Map", "Tipo", "Own", "Nick" };
		Hashtable suya = new Hashtable { { "Map", 3 }, { "Tipo", 1 }, { "Own", "amigo" }, { "Nick", "Ana" } };
		PhotonCloud.CreateRemoteRoom ("deAna", suya, lobby, "Ana");
		PhotonPlayer ana = PhotonCloud.CreateRemoteRoom ("deAna2", suya, lobby, "Ana");
		PhotonCloud.CreateRemoteRoom ("deOtro", new Hashtable { { "Map", 3 }, { "Tipo", 1 }, { "Own", "otro" }, { "Nick", "Otro" } }, lobby);
		Volver ();
		Juego.Tocar ("NavigatorPrePlayMenu");
		Assert.True (Host.Run (5f, () => Partidas ().Length == 2));
		PartidaAmigo b = Partidas () [1];
		Assert.Equal ("Ana", b.labelNickHost.text);
		Assert.Equal ("ROPE", b.labelMiniJuego.text);
		Assert.Equal ("1/4", b.labelNumPlayers.text);
		// The second game is gone when tapped: back to the menu.
		PhotonCloud.RemoveRemotePlayer (ana);
		Debug.lines.Clear ();
		Juego.Tocar (b.gameObject);
		Assert.True (Host.Run (5f, () => Log ("[engine] LoadLevel 0")));
		Assert.True (Host.Run (5f, () => Escena0.MenuVisible ()));
		Juego.Tocar ("NavigatorPrePlayMenu");
		Assert.True (Host.Run (5f, () => Partidas ().Length == 1));
		Juego.Tocar (Partidas () [0].gameObject);
		Assert.True (Host.Run (10f, () => Application.loadedLevel == 4));
		Assert.Equal ("deAna", PhotonNetwork.room.name);
	}

	// The play page's ranked button, then the ranked page's start.
	static void Ranked ()
	{
		Juego.Tocar ("NavigatorPrePlayMenu");
		Juego.Tocar (Escena0.menu.GetComponent<MenuJugarRanking> ().botonRankGame);
		Juego.Tocar ("NavigatorPlayRanking");
		Juego.Tocar (Escena0.menu.GetComponent<MenuJugarRanking> ().botonEmpezarJugarRanked.gameObject);
	}

	[Fact]
	public void RankedGoesToARandomMapAndAChallengeToItsScene ()
	{
		Menu ();
		UnityEngine.Random.seed = 3;
		GameConfig.SetValue (11, "5");	// ranked play opens from level 5
		Ranked ();
		Assert.Equal ("Ranked", FlurryAgent.events.Single (e => e.Key == "MiniJuego").Value ["juego"]);
		Assert.True (Host.Run (10f, () => PhotonNetwork.room != null && Application.loadedLevel > 0));
		int mapa = PhotonNetwork.room.name [0] - '0';
		Assert.Equal (mapa, Application.loadedLevel);
		Assert.Equal (mapa - 1, (int)NetworkManager.customGameProperties ["Map"]);
		Assert.True (GameConfig.GetTutorialHecho (mapa));
		Assert.True (Reporte ("\"acc\":\"1\"", "\"id_partida\":\"" + PhotonNetwork.room.name + "\"", "\"mapa\":\"" + (mapa - 1) + "\""));
		Volver ();
		PhotonCloud.CreateRemoteRoom ("6_suya", new Hashtable { { "Ranked", 1 }, { "Tipo", 0 }, { "Map", 6 } }, new[] { "Ranked", "Tipo" });
		Ranked ();
		Assert.True (Host.Run (10f, () => Application.loadedLevel == 6));
		Assert.Equal ("6_suya", PhotonNetwork.room.name);
		Volver ();
		GameConfig.SetTutorialHecho (2, "1");
		GameConfig.retoAbierto = 2;
		foreach (string b in new[] { "NavigatorRetos", "Reto2", "Reto2/botonGo" }) Juego.Tocar (b);
		Assert.True (Host.Run (10f, () => Application.loadedLevel == 2));
		Assert.StartsWith ("reto_", PhotonNetwork.room.name);
		Assert.False (Sala ().open || Sala ().visible);
		Assert.True (NetworkManager.retoGame);
		Assert.Equal (2, NetworkManager.numReto);
	}

	[Fact]
	public void PlayAgainLeavesTheRoomJoinsAnotherLikeItAndReloadsTheScene ()
	{
		Menu ();
		GameConfig.SetTutorialHecho (4, "1");
		Jugar ("JugarRope");
		Assert.True (Host.Run (10f, () => Application.loadedLevel == 4));
		string primera = PhotonNetwork.room.name;
		PhotonPlayer otro = PhotonCloud.CreateRemoteRoom ("suya", new Hashtable { { "Map", 3 }, { "Tipo", 0 }, { "Ranked", 0 } }, new[] { "Map", "Tipo", "Ranked" });
		Repetir ();
		Assert.Equal ("suya", PhotonNetwork.room.name);
		Assert.Null (PhotonCloud.rooms.FirstOrDefault (r => r.name == primera));
		Assert.True (Reporte ("\"mapa\":\"4\"", "\"update\":\"0\""));
		// Alone again: a new room like it is created.
		PhotonCloud.RemoveRemotePlayer (otro);
		Repetir ();
		Assert.True (Sala ().open && Sala ().visible);
		Assert.Equal (new[] { PhotonNetwork.room.name }, PhotonCloud.rooms.Select (r => r.name));
		Assert.Equal (3, (int)Sala ().customProperties ["Map"]);
	}

	// The replay button of the results screen, until the scene is loaded again.
	static void Repetir ()
	{
		PhotonNetwork.isMessageQueueRunning = true; // as the game's manager does in its Start
		GamePlayGui antes = gui;
		Debug.lines.Clear ();
		gui.RepetirPartidaBoton ();
		Assert.True (Host.Run (10f, () => gui != antes));
		Assert.Equal (4, Application.loadedLevel);
	}

	[Fact]
	public void PlayAgainWhenTheConnectionCannotBeMadeAgainGoesBackToTheMenu ()
	{
		EnCuerda ();
		gui.mostradoMenuGanar = true; // on the results screen
		// The connection drops as the player taps replay, and the cloud is out of reach.
		PhotonCloud.reachable = false;
		gui.RepetirPartidaBoton ();
		PhotonCloud.DropConnection (DisconnectCause.TimeoutDisconnect);
		Assert.True (Host.Run (5f, () => Application.loadedLevel == 0));
	}

	[Fact]
	public void ConnectionLostWhileJoiningShowsTheMessageAndReloadsTheMenu ()
	{
		Menu ();
		GameConfig.SetTutorialHecho (4, "1");
		// The connection drops and cannot be made again; the player taps Play; it drops twice more.
		PhotonCloud.reachable = false;
		PhotonCloud.DropConnection (DisconnectCause.TimeoutDisconnect);
		Host.Run (0.5f);
		Jugar ("JugarRope");
		for (int i = 0; i < 2; i++) {
			Host.Run (0.5f);
			Assert.False (Escena0.menuPrincipal.mensajeDesconectado.activeSelf);
			PhotonCloud.DropConnection (DisconnectCause.TimeoutDisconnect);
		}
		Assert.True (Host.Run (2f, () => Escena0.menuPrincipal.mensajeDesconectado.activeSelf));
		Assert.False (Escena0.menuPrincipal.panelLoading.activeSelf);
		Assert.True (Host.Run (5f, () => Log ("[engine] LoadLevel 0")));
		PhotonCloud.reachable = true;
		Assert.True (Host.Run (5f, () => Escena0.MenuVisible () && PhotonNetwork.connected));
		Assert.Equal (0, Application.loadedLevel);
	}

	// From the menu into a room of Rope, its scene with the game's manager and the chat.
	static void EnCuerda ()
	{
		Menu ();
		GameConfig.SetTutorialHecho (4, "1");
		Jugar ("JugarRope");
		Assert.True (Host.Run (10f, () => Application.loadedLevel == 4 && PhotonNetwork.isMessageQueueRunning));
	}

	[Fact]
	public void ConnectionLostInAGameShowsTheMessageAndGoesBackToTheMenu ()
	{
		EnCuerda ();
		PhotonCloud.DropConnection (DisconnectCause.DisconnectByServer);
		Assert.True (Host.Run (1f, () => gui.msgDC.activeSelf));
		Assert.True (Host.Run (5f, () => Application.loadedLevel == 0 && Escena0.MenuVisible () && PhotonNetwork.connected));
	}

	[Fact]
	public void ChatLinesGoBothWaysAndTooFastOnesAreDropped ()
	{
		EnCuerda ();
		PhotonPlayer ana = PhotonCloud.AddRemotePlayer ("Ana");
		PhotonCloud.DeliverRpc (ana, RopeManager.instance.photonView.viewID, "SendReady", "2", "Ana", PlayerConfig.GetFormatRPCConfig (), ana.ID + "", "-1", "3", "0");
		Assert.True (Host.Run (1f, () => gui.nicksLabels [1].text == "Ana (3)"));
		// The players' figures are not built here: the manager logs their exceptions.
		ChatRoom chat = (ChatRoom)UnityEngine.Object.FindObjectOfType (typeof(ChatRoom));
		UITextList lista = chat.textList;
		chat.mInput.text = "[ff0000]hola";
		chat.SendMessage ("OnSubmit");
		Assert.Equal ("[48abff]GUEST (1):\n[FFFFFF]hola", lista.textLabel.text);
		PhotonRpc rpc = PhotonCloud.sent.Last ();
		Assert.Equal ("SendTextChat(hola, 0) view " + chat.chatDelegate.photonView.viewID + " to Others", rpc.ToString ());
		chat.mInput.text = "otra";
		chat.SendMessage ("OnSubmit");
		Assert.Equal ("< Spamer, try again >", lista.lines.Last ());
		Assert.Same (rpc, PhotonCloud.sent.Last ());
		Assert.Equal ("", chat.mInput.text);
		PhotonCloud.DeliverRpc (ana, chat.chatDelegate.photonView.viewID, "SendTextChat", "que tal", 1);
		Host.Run (0.5f);
		Assert.EndsWith ("< Spamer, try again >\n[ff2b2b]Ana (3):\n[FFFFFF]que tal", lista.textLabel.text);
		Assert.NotEqual (Color.white, chat.flecha.color);
		// Opening the chat stops the arrow.
		Juego.Tocar (chat.flecha.gameObject);
		Host.Run (0.1f);
		Assert.Equal (Color.white, chat.flecha.color);
	}
}
