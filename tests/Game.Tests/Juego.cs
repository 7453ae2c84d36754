// Test helper: each test starts as a new run of the game, with its own empty data folder (inside one
// folder for the whole run, removed when the run ends), a clear engine scene and cloud, and the
// statics of the game and of the plug-ins' stand-ins as the program loads them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

[CollectionDefinition ("juego", DisableParallelization = true)]
public class ColeccionJuego : ICollectionFixture<ColeccionJuego.Carpeta>
{
	/// <summary>When the run's tests are done, its data folders go.</summary>
	public class Carpeta : IDisposable
	{
		public void Dispose () { if (Directory.Exists (Juego.raiz)) Directory.Delete (Juego.raiz, true); }
	}
}

public static class Juego
{
	static Dictionary<FieldInfo, object> inicial;
	internal static readonly string raiz = Path.Combine (Path.GetTempPath (), "gametest-" + Guid.NewGuid ().ToString ("N"));

	/// <summary>A fresh start: empty data folder, empty scene and cloud, the statics as first loaded.</summary>
	public static string Nuevo ()
	{
		Host.Reset ();
		PhotonCloud.Reset ();
		Debug.toConsole = false;
		Debug.lines.Clear ();
		string carpeta = Path.Combine (raiz, Guid.NewGuid ().ToString ("N"));
		Application.persistentDataPath = carpeta;
		if (inicial == null) {
			inicial = new Dictionary<FieldInfo, object> ();
			foreach (Type t in new[] { typeof(GameConfig), typeof(IAP) }.SelectMany (a => a.Assembly.GetTypes ()).Where (t => !t.ContainsGenericParameters)) {
				RuntimeHelpers.RunClassConstructor (t.TypeHandle);
				foreach (FieldInfo f in t.GetFields (BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					object v = f.IsLiteral ? null : f.GetValue (null);
					if (!f.IsLiteral && !f.IsInitOnly) inicial [f] = v;
					else if ((v is IList || v is IDictionary) && !(v is Array)) inicial [f] = Copia (v);
				}
			}
		}
		foreach (var e in inicial) {
			if (!e.Key.IsInitOnly) e.Key.SetValue (null, Copia (e.Value));
			else if (e.Value is IList) {
				IList l = (IList)e.Key.GetValue (null);
				l.Clear ();
				foreach (object x in (IList)e.Value) l.Add (x);
			} else {
				IDictionary d = (IDictionary)e.Key.GetValue (null);
				d.Clear ();
				foreach (DictionaryEntry x in (IDictionary)e.Value) d.Add (x.Key, x.Value);
			}
		}
		return carpeta;
	}

	/// <summary>A fresh run signed in to the cloud, in a room of this game (Map = scene - 1) as
	/// NetworkManager leaves it before the scene loads: a private test room for the tutorial (not
	/// done), the room of a remote master (remota, returned), or a public one of its own. No web
	/// server answers unless the caller sets one: the reports fail, as offline.</summary>
	public static PhotonPlayer Sala (int map, bool tutorialHecho, int tipo = 0, int reto = 0, bool remota = false)
	{
		Nuevo ();
		UnityEngine.Random.seed = 7;
		WWW.standIn = "http://127.0.0.1:9";
		XMLManager.Ini ();
		GameConfig.Ini ();
		if (tutorialHecho) GameConfig.SetTutorialHecho (map + 1, "1");
		Hashtable p = new Hashtable { { "Ranked", 0 }, { "Map", map }, { "Tipo", tipo } };
		if (tipo == 3) { p ["RetoNum"] = reto; NetworkManager.retoGame = true; NetworkManager.numReto = reto; }
		NetworkManager.customGameProperties = p;
		PhotonNetwork.ConnectUsingSettings ("1.20");
		Host.Run (5, () => PhotonNetwork.insideLobby);
		PhotonPlayer remoto = null;
		if (remota) {
			remoto = PhotonCloud.CreateRemoteRoom ("remota", p, new[] { "Map", "Tipo" });
			PhotonNetwork.JoinRoom ("remota");
		} else if (!tutorialHecho) NetworkManager.CreatePrivateTestRoom ();
		else PhotonNetwork.CreateRoom ("sala", true, true, 4, p, new[] { "Map", "Tipo" });
		Host.Run (5, () => PhotonNetwork.room != null);
		PhotonNetwork.isMessageQueueRunning = false;
		return remoto;
	}

	/// <summary>Loads the scene as the game does (Application.LoadLevel) with the start's builders.</summary>
	public static void Cargar (int nivel)
	{
		Escena.Registrar ();
		Application.LoadLevel (nivel);
		Host.Step ();
	}

	/// <summary>Boots scene 0 to the main menu, frames a millisecond apart at least, so a slow web
	/// reply does not take many seconds of game time.</summary>
	public static void Menu ()
	{
		Escena.Registrar ();
		Escena0.Construir ();
		Assert.True (Host.Run (30f, () => { System.Threading.Thread.Sleep (1); return Escena0.MenuVisible (); }));
	}

	/// <summary>The player's tap (Comandos.Tocar) on an object that must take it.</summary>
	public static void Tocar (GameObject g)
	{
		Assert.True (Comandos.Tocar (g), g == null ? "null" : g.name);
	}

	/// <summary>The player's tap on the one active object of that name (or end of path, Parent/Child).</summary>
	public static void Tocar (string nombre)
	{
		GameObject[] g = Comandos.Buscar (nombre);
		Assert.True (g.Length == 1, nombre + ": " + g.Length + " active objects");
		Tocar (g [0]);
	}

	static object Copia (object v)
	{
		if (v is Array) return ((Array)v).Clone ();
		if (v is IList || v is IDictionary) return Activator.CreateInstance (v.GetType (), v);
		return v;
	}
}
