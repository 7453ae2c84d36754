// Stand-ins for Chartboost (ads), Flurry (analytics) and iTween (tweens): plain stand-ins that
// record what they are asked; iTween keeps every tween asked of each object.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class Chartboost
{
	public static bool initialized;
	public static void init (string androidId, string androidSignature, string iosId, string iosSignature, bool automatico)
	{
		initialized = true;
		Debug.Log ("[Chartboost stand-in] init");
	}
}

public static class FlurryAgent
{
	/// <summary>Each event logged, with its parameters.</summary>
	public static readonly List<KeyValuePair<string, Dictionary<string, string>>> events = new List<KeyValuePair<string, Dictionary<string, string>>> ();
	public static void logEvent (string nombre) { logEvent (nombre, new Dictionary<string, string> ()); }
	public static void logEvent (string nombre, Dictionary<string, string> parametros)
	{
		events.Add (new KeyValuePair<string, Dictionary<string, string>> (nombre, parametros));
		Debug.Log ("[Flurry stand-in] " + nombre);
	}
}

public static class iTween
{
	/// <summary>The tweens asked of each object, oldest first: their kind and parameters.</summary>
	public static readonly Dictionary<GameObject, List<KeyValuePair<string, Hashtable>>> tweens = new Dictionary<GameObject, List<KeyValuePair<string, Hashtable>>> ();
	public static Hashtable Hash (params object[] args)
	{
		Hashtable h = new Hashtable ();
		for (int i = 0; i + 1 < args.Length; i += 2) h [args [i]] = args [i + 1];
		return h;
	}
	public static void ScaleTo (GameObject go, Hashtable h) { Pedir (go, "ScaleTo", h); }
	public static void ColorTo (GameObject go, Color c, float t) { Pedir (go, "ColorTo", Hash ("color", c, "time", t)); }
	static void Pedir (GameObject go, string tipo, Hashtable h)
	{
		if (!tweens.ContainsKey (go)) tweens [go] = new List<KeyValuePair<string, Hashtable>> ();
		tweens [go].Add (new KeyValuePair<string, Hashtable> (tipo, h));
	}
}
