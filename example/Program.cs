// The start: plays Unity's part. Unless GAME_WEB_STANDIN points WWW at a game server stand-in run
// alone, starts one in this process and points WWW at it; registers the nine scenes, loads scene 0
// and runs frames until the main menu is shown (or 60 s of game time), then prints the game's log and
// the texts of the labels on screen. Then it reads the player's commands from standard input, one a
// line, until the input ends (see Comandos).
using System;
using UnityEngine;

public static class Program
{
	public static int Main ()
	{
		if (WWW.standIn == null)
			WWW.standIn = "http://127.0.0.1:" + GameServerStandIn.Start ();
		Debug.toConsole = false;
		Escena.Registrar ();
		Escena0.Construir ();
		// Frames a few milliseconds apart, so the web replies come in game time as they would.
		bool menu = Host.Run (60f, () => { System.Threading.Thread.Sleep (5); return Escena0.MenuVisible (); });
		Host.Run (1.5f);
		Console.WriteLine ("== Log");
		foreach (string l in Comandos.Ejecutar ("log")) Console.WriteLine (l);
		Console.WriteLine ("== Labels on screen");
		foreach (string t in Comandos.Etiquetas ()) Console.WriteLine (t);
		Console.WriteLine (menu ? "== Main menu shown at " + Time.time + " s, frame " + Time.frameCount : "== Main menu not reached");
		string linea;
		while (menu && (linea = Console.ReadLine ()) != null)
			foreach (string l in Comandos.Ejecutar (linea)) Console.WriteLine ("> " + l);
		GameServerStandIn.Stop ();
		return menu ? 0 : 1;
	}
}
