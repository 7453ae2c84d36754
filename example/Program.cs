// The start: plays Unity's part for scene 0. Starts the game web server stand-in in this process,
// points WWW at it, builds scene 0, runs frames until the main menu is shown (or 60 s of game
// time), then prints the game's log and the texts of the labels on screen.
using System;
using UnityEngine;

public static class Program
{
	public static int Main ()
	{
		int puerto = GameServerStandIn.Start ();
		WWW.standIn = "http://127.0.0.1:" + puerto;
		Debug.toConsole = false;
		Host.RegisterLevel (0, Escena0.Construir);
		Escena0.Construir ();
		// Frames a few milliseconds apart, so the web replies come in game time as they would.
		bool menu = Host.Run (60f, () => { System.Threading.Thread.Sleep (5); return Escena0.MenuVisible (); });
		Host.Run (1.5f);
		GameServerStandIn.Stop ();
		Console.WriteLine ("== Log");
		foreach (string l in Debug.lines.ToArray ()) Console.WriteLine (l);
		Console.WriteLine ("== Labels on screen");
		foreach (string t in Escena0.TextosActivos ()) Console.WriteLine (t);
		Console.WriteLine (menu ? "== Main menu shown at " + Time.time + " s, frame " + Time.frameCount : "== Main menu not reached");
		return menu ? 0 : 1;
	}
}
