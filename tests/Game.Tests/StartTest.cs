// The start (issue 5): scene 0 as example/ builds it, booting to the main menu.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

[Collection ("juego")]
public class StartTest : IDisposable
{
	/// <summary>
	/// The data folder Juego.Nuevo returns; game.xml is written there and a second start reads it
	/// again.
	/// </summary>
	readonly string carpeta;

	/// <summary>
	/// xUnit builds a new instance for every test, so each one gets a new game and a new
	/// GameServerStandIn, stopped in Dispose.
	/// </summary>
	public StartTest ()
	{
		carpeta = Juego.Nuevo ();
		WWW.standIn = "http://127.0.0.1:" + GameServerStandIn.Start ();
	}

	public void Dispose () { GameServerStandIn.Stop (); WWW.standIn = null; }

	// Frames a millisecond apart at least, so a slow web reply does not take many seconds of game time.
	static bool Hasta (Func<bool> c) { System.Threading.Thread.Sleep (1); return c (); }

	/// <summary>
	/// True when any line of a copy of Debug.lines starts with inicio.
	/// </summary>
	static bool Log (string inicio) { return Debug.lines.ToArray ().Any (l => l.StartsWith (inicio)); }

	// Boots scene 0 and notes each text the loading label shows.
	static List<string> Arrancar ()
	{
		List<string> textos = new List<string> ();
		Escena.Registrar ();
		Escena0.Construir ();
		Host.Run (30f, () => Hasta (() => {
			string t = Escena0.textLoading.text;
			// A text is noted only when it differs from the last one, so each change counts once.
			if (textos.LastOrDefault () != t) textos.Add (t);
			return Escena0.MenuVisible ();
		}));
		return textos;
	}

	[Fact]
	public void FirstStartAsGuestRegistersAndReachesTheMainMenu ()
	{
		List<string> textos = Arrancar ();
		Assert.True (Escena0.MenuVisible ());
		Assert.True (System.IO.File.Exists (System.IO.Path.Combine (carpeta, "game.xml")));
		Assert.Equal (SystemInfo.deviceUniqueIdentifier, GameConfig.GetIdUsuario ());
		Assert.Equal ("GUEST", GameConfig.GetValue (3));
		Assert.Equal ("ES", GameConfig.GetPais ());
		Assert.True (GameConfig.versionOk);
		Assert.NotEmpty (TiendaConfig.GetItemsCabeza ());
		Assert.NotEmpty (TiendaConfig.GetItemsNoTienda ());
		Assert.True (Log ("STATUS Seguridad basica pasada") && Log ("Registro ") && !Log ("Ref "));
		// textos[0] is the label as first seen; the loading text follows.
		Assert.Equal ("Loading", textos [1]);
		// All texts between the first and the welcome start with Loading.
		Assert.All (textos.Skip (1).SkipLast (1), t => Assert.StartsWith ("Loading", t));
		Assert.Equal ("Welcome GUEST!!!", textos.Last ());
		Assert.True (Inicializacion.inicializado);
		Assert.True (Log ("*** MEJOR REGION") && PhotonNetwork.connected);
		Assert.True (Chartboost.initialized);
		Assert.Same (Escena0.menuPrincipal, MenuPrincipal.instance);
		Assert.Equal (GameConfig.GetValue (8), Escena0.menuPrincipal.coins.text);
		Assert.Equal (GameConfig.GetValue (9), Escena0.menuPrincipal.coinsPremium.text);
		Assert.Equal ("1", Escena0.menuPrincipal.levelNum.text);
		Assert.DoesNotContain (Debug.lines.ToArray (), l => l.StartsWith ("Exception"));
	}

	[Fact]
	public void SecondStartRefreshesTheSamePlayer ()
	{
		Arrancar ();
		string id = GameConfig.GetIdUsuario ();
		// The game is reset but pointed at the same folder, so the saved player is refreshed with
		// "Ref " instead of registered again.
		Juego.Nuevo ();
		Application.persistentDataPath = carpeta;
		Arrancar ();
		Assert.True (Escena0.MenuVisible ());
		Assert.True (Log ("Ref ") && !Log ("Registro "));
		Assert.Equal (id, GameConfig.GetIdUsuario ());
	}

	[Fact]
	public void BackToSceneZeroFromAGameOpensTheMenuWithoutLogin ()
	{
		Arrancar ();
		Application.LoadLevel (0);
		// The log is cleared so the checks below see only this return; the menu is hidden in its
		// first frame.
		Debug.lines.Clear ();
		Host.Step ();
		Assert.False (Escena0.MenuVisible ());
		Assert.True (Host.Run (2f, Escena0.MenuVisible));
		Assert.False (Log ("Registro ") || Log ("Ref ") || Log (" STATUS"));
		Assert.Same (Escena0.menuPrincipal, MenuPrincipal.instance);
	}

	[Fact]
	public void ServerDownShowsTheTextAndRetries ()
	{
		GameServerStandIn.Stop ();
		Escena0.Construir ();
		Host.Run (20f, () => Hasta (() => Log ("** INI FAIL - STATUS CHECK IN")));
		// Three more seconds so the failure text is shown.
		Host.Run (3f);
		Assert.StartsWith ("SERVER_DONT_RESPONSE", Escena0.textLoading.text);
		Assert.True (Debug.lines.ToArray ().Count (l => l == "** INI FAIL - CONTINENTE") >= 3);
		Assert.True (Log ("** INI FAIL - STATUS CHECK IN"));
		Assert.False (Escena0.MenuVisible () || Inicializacion.inicializado);
		Assert.DoesNotContain (Debug.lines.ToArray (), l => l.StartsWith ("Exception"));
	}

	[Fact]
	public void ServerRefusingTheSignatureShowsTheTextAndRetries ()
	{
		GameServerStandIn.Stop ();
		// A server with another key refuses the signature and answers r 0.
		WWW.standIn = "http://127.0.0.1:" + GameServerStandIn.Start (0, "another key");
		Escena0.Construir ();
		Assert.True (Host.Run (20f, () => Hasta (() => Log ("** INI FAIL - STATUS CHECK IN"))));
		Assert.True (Log ("Resultado STATUS:{\"r\":\"0\"") && !Escena0.MenuVisible ());
	}

	[Fact]
	public void StarterReachesTheWelcome ()
	{
		Escena0.ConstruirConStarter ();
		Assert.True (Host.Run (10f, () => Hasta (Escena0.MenuVisible)));
		Assert.Equal ("Welcome GUEST!!!", Escena0.textLoading.text);
		Assert.Equal ("GUEST", GameConfig.GetValue (3));
	}
}
