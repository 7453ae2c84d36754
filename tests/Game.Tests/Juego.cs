// Test helper: each test starts as a new run of the game, with its own empty data folder, a clear
// engine scene and the game's static state as the program loads it.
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
public class ColeccionJuego { }

public static class Juego
{
	static Dictionary<FieldInfo, object> inicial;

	/// <summary>A fresh start: empty data folder, empty scene, the game's statics as first loaded.</summary>
	public static string Nuevo ()
	{
		Host.Reset ();
		Debug.toConsole = false;
		Debug.lines.Clear ();
		string carpeta = Path.Combine (Path.GetTempPath (), "gametest-" + Guid.NewGuid ().ToString ("N"));
		Application.persistentDataPath = carpeta;
		if (inicial == null) {
			inicial = new Dictionary<FieldInfo, object> ();
			foreach (Type t in typeof(GameConfig).Assembly.GetTypes ().Where (t => !t.ContainsGenericParameters)) {
				RuntimeHelpers.RunClassConstructor (t.TypeHandle);
				foreach (FieldInfo f in t.GetFields (BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsLiteral && !f.IsInitOnly) inicial [f] = f.GetValue (null);
			}
		}
		foreach (var e in inicial) e.Key.SetValue (null, Copia (e.Value));
		return carpeta;
	}

	static object Copia (object v)
	{
		if (v is Array) return ((Array)v).Clone ();
		if (v != null && (v is IList || v is IDictionary) && v.GetType ().IsGenericType)
			return Activator.CreateInstance (v.GetType (), v);
		return v;
	}
}
