// Stand-in for Unity 4's static services: Time (driven by Host), Input (set by the host),
// Screen, SystemInfo, Application (data folder from a setting, LoadLevel through Host), PlayerPrefs
// (kept in a file), Debug (to the console), Random (seedable) and Resources (blank placeholders).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		/// <summary>
		/// This stub returns deltaTime with no smoothing, unlike Unity, which averages it over
		/// recent frames.
		/// </summary>
		public static float smoothDeltaTime { get { return deltaTime; } }
		public static float fixedDeltaTime = 0.02f;
		public static float timeScale = 1f;
		public static float realtimeSinceStartup { get; private set; }
		public static int frameCount { get; private set; }
		internal static void Avanzar (float dt)
		{
			// realtimeSinceStartup grows by the dt the host passes rather than by wall-clock time
			// as in Unity.
			deltaTime = dt * timeScale; time += deltaTime; realtimeSinceStartup += dt; frameCount++;
		}
		internal static void Reiniciar () { time = deltaTime = realtimeSinceStartup = 0; frameCount = 0; timeScale = 1f; }
	}

	public struct Touch
	{
		public int fingerId;
		public Vector2 position, deltaPosition;
		public float deltaTime;
		public int tapCount;
		public TouchPhase phase;
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> pulsadas = new HashSet<KeyCode> (), abajo = new HashSet<KeyCode> (), arriba = new HashSet<KeyCode> ();
		static readonly HashSet<KeyCode> porPulsar = new HashSet<KeyCode> (), porSoltar = new HashSet<KeyCode> ();
		static readonly List<Touch> toques = new List<Touch> ();
		/// <summary>Set by the host: the device's acceleration.</summary>
		public static Vector3 acceleration { get; set; }
		/// <summary>Set by the host: the mouse position.</summary>
		public static Vector3 mousePosition { get; set; }

		/// <summary>Host: a key goes down on the next frame (and stays held until released).</summary>
		public static void PressKey (KeyCode k) { porPulsar.Add (k); }
		/// <summary>Host: a key goes up on the next frame.</summary>
		public static void ReleaseKey (KeyCode k) { porSoltar.Add (k); }
		/// <summary>Host: the touches that the next frames see.</summary>
		public static void SetTouches (params Touch[] t) { toques.Clear (); toques.AddRange (t); }

		public static bool GetKeyDown (KeyCode k) { return abajo.Contains (k); }
		public static bool GetKeyUp (KeyCode k) { return arriba.Contains (k); }
		public static bool GetKey (KeyCode k) { return pulsadas.Contains (k); }
		public static Touch[] touches { get { return toques.ToArray (); } }
		public static int touchCount { get { return toques.Count; } }
		public static Touch GetTouch (int i) { return toques [i]; }
		/// <summary>
		/// Always false in this stub, unlike Unity, which reports a mouse button pressed this
		/// frame.
		/// </summary>
		public static bool GetMouseButtonDown (int b) { return false; }

		internal static void EmpezarFrame ()
		{
			foreach (KeyCode k in porPulsar) { abajo.Add (k); pulsadas.Add (k); }
			foreach (KeyCode k in porSoltar) { arriba.Add (k); pulsadas.Remove (k); }
			porPulsar.Clear (); porSoltar.Clear ();
		}
		internal static void AcabarFrame () { abajo.Clear (); arriba.Clear (); }
		internal static void Reiniciar () { pulsadas.Clear (); abajo.Clear (); arriba.Clear (); porPulsar.Clear (); porSoltar.Clear (); toques.Clear (); acceleration = Vector3.zero; }
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed at 960 by 640 in this stub, where Unity reports the real screen size.
		/// </summary>
		public static int width = 960, height = 640;
		public static int sleepTimeout;
	}

	public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

	public static class SystemInfo
	{
		/// <summary>From the setting GAME_DEVICE_ID, else a fixed stand-in id.</summary>
		public static string deviceUniqueIdentifier = Environment.GetEnvironmentVariable ("GAME_DEVICE_ID") ?? "standin-device-0001";
		public static string deviceModel = "stand-in";
		public static int systemMemorySize = 1024;
	}

	public static class Application
	{
		static string carpeta;
		/// <summary>The data folder: the setting GAME_DATA_PATH, else ./gamedata; a host may set it.</summary>
		public static string persistentDataPath {
			get {
				if (carpeta == null) carpeta = Environment.GetEnvironmentVariable ("GAME_DATA_PATH") ?? Path.GetFullPath ("gamedata");
				Directory.CreateDirectory (carpeta);
				return carpeta;
			}
			set { carpeta = value; PlayerPrefs.Recargar (); }
		}
		public static int loadedLevel { get; internal set; }
		public static void LoadLevel (int nivel) { Debug.Log ("[engine] LoadLevel " + nivel); Host.LoadLevel (nivel); }
		/// <summary>Scene names are the host's: "Level" + number, or the number itself.</summary>
		public static void LoadLevel (string nombre) { LoadLevel (int.Parse (nombre.Replace ("Level", ""))); }
		/// <summary>The URLs opened, newest last.</summary>
		public static readonly List<string> openedURLs = new List<string> ();
		public static void OpenURL (string url) { Debug.Log ("[engine] OpenURL " + url); openedURLs.Add (url); }
		public static RuntimePlatform platform = RuntimePlatform.Android;
		public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static int targetFrameRate = -1;
		public static bool isPlaying { get { return true; } }
		/// <summary>
		/// Only logs here, while Unity ends the player.
		/// </summary>
		public static void Quit () { Debug.Log ("[engine] Quit"); }
		public static void CaptureScreenshot (string fichero)
		{
			File.WriteAllBytes (Path.Combine (persistentDataPath, fichero), Texture2D.BlankPng);
		}
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, string> valores;
		static string Fichero { get { return Path.Combine (Application.persistentDataPath, "playerprefs.json"); } }
		static Dictionary<string, string> V {
			get {
				if (valores == null)
					valores = File.Exists (Fichero) ? JsonSerializer.Deserialize<Dictionary<string, string>> (File.ReadAllText (Fichero)) : new Dictionary<string, string> ();
				return valores;
			}
		}
		internal static void Recargar () { valores = null; }
		/// <summary>
		/// Every set writes the file at once, where Unity keeps values in memory until Save or
		/// quitting.
		/// </summary>
		static void Poner (string k, string v) { V [k] = v; Save (); }
		public static void Save () { File.WriteAllText (Fichero, JsonSerializer.Serialize (V)); }
		public static void SetInt (string k, int v) { Poner (k, v.ToString ()); }
		public static void SetFloat (string k, float v) { Poner (k, v.ToString (System.Globalization.CultureInfo.InvariantCulture)); }
		public static void SetString (string k, string v) { Poner (k, v); }
		public static int GetInt (string k) { return GetInt (k, 0); }
		public static int GetInt (string k, int d) { int r; return V.ContainsKey (k) && int.TryParse (V [k], out r) ? r : d; }
		public static float GetFloat (string k) { return GetFloat (k, 0f); }
		public static float GetFloat (string k, float d) { float r; return V.ContainsKey (k) && float.TryParse (V [k], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out r) ? r : d; }
		public static string GetString (string k) { return GetString (k, ""); }
		public static string GetString (string k, string d) { return V.ContainsKey (k) ? V [k] : d; }
		public static bool HasKey (string k) { return V.ContainsKey (k); }
		public static void DeleteKey (string k) { V.Remove (k); Save (); }
		public static void DeleteAll () { V.Clear (); Save (); }
	}

	public static class Debug
	{
		/// <summary>Every line logged, for a host to read; each also goes to the console.</summary>
		public static readonly List<string> lines = new List<string> ();
		public static bool toConsole = true;
		static void Escribir (string s) { lock (lines) lines.Add (s); if (toConsole) Console.WriteLine (s); }
		public static void Log (object m) { Escribir (m == null ? "Null" : m.ToString ()); }
		public static void Log (object m, Object contexto) { Log (m); }
		public static void LogWarning (object m) { Escribir ("Warning: " + m); }
		public static void LogError (object m) { Escribir ("Error: " + m); }
		public static void LogException (Exception e) { Escribir ("Exception: " + e); }
		public static void DrawLine (Vector3 a, Vector3 b, Color c) { }
	}

	public static class Random
	{
		static System.Random r = new System.Random ();
		public static int seed { set { r = new System.Random (value); } }
		/// <summary>
		/// NextDouble is below 1, so value lies in [0, 1), while Unity's value can be exactly 1.
		/// </summary>
		public static float value { get { return (float)r.NextDouble (); } }
		public static int Range (int min, int max) { return max <= min ? min : r.Next (min, max); }
		/// <summary>
		/// max itself is never returned here, unlike Unity's float Range, which includes it.
		/// </summary>
		public static float Range (float min, float max) { return min + (float)r.NextDouble () * (max - min); }
		/// <summary>
		/// Each axis is drawn in [-0.57, 0.57], so points fill a cube whose corners sit at 0.57 ×
		/// √3 ≈ 0.99. They stay inside the unit sphere but are not spread evenly through it as
		/// Unity's are.
		/// </summary>
		public static Vector3 insideUnitSphere { get { return new Vector3 (Range (-1f, 1f), Range (-1f, 1f), Range (-1f, 1f)) * 0.57f; } }
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> cargados = new Dictionary<string, Object> ();
		static string raiz;
		/// <summary>The placeholder folder: the setting GAME_RESOURCES_PATH, else Resources
		/// found upward from the working folder or the program's folder.</summary>
		public static string rootPath {
			get {
				if (raiz == null) raiz = Environment.GetEnvironmentVariable ("GAME_RESOURCES_PATH") ?? Buscar (Directory.GetCurrentDirectory ()) ?? Buscar (AppContext.BaseDirectory);
				return raiz;
			}
			set { raiz = value; cargados.Clear (); }
		}
		static string Buscar (string d)
		{
			for (DirectoryInfo i = new DirectoryInfo (d); i != null; i = i.Parent) {
				string p = Path.Combine (i.FullName, "Resources");
				if (Directory.Exists (p)) return p;
			}
			return null;
		}
		internal static void Vaciar () { cargados.Clear (); }

		public static Object Load (string ruta)
		{
			Object o;
			if (cargados.TryGetValue (ruta, out o) && o) return o;
			// As in Unity, the path's case does not matter.
			string r = rootPath ?? ".";
			string f = Directory.Exists (r) ? Directory.EnumerateFiles (r, "*", SearchOption.AllDirectories).FirstOrDefault (x =>
				string.Equals (Path.ChangeExtension (Path.GetRelativePath (r, x), null).Replace ('\\', '/'), ruta, StringComparison.OrdinalIgnoreCase)) : null;
			if (f == null) return null;
			string ext = Path.GetExtension (f).ToLowerInvariant ();
			string nombre = Path.GetFileName (ruta);
			if (ext == ".png" || ext == ".jpg") o = new Texture2D (1, 1) { name = nombre };
			else if (ext == ".wav" || ext == ".mp3" || ext == ".ogg") o = new AudioClip { name = nombre };
			else if (ext == ".txt") o = new TextAsset (File.ReadAllText (f)) { name = nombre };
			else {
				GameObject g = Host.Prefab (nombre);
				g.AddComponent<MeshRenderer> ().material = new Material { name = nombre };
				o = g;
			}
			cargados [ruta] = o;
			return o;
		}
		/// <summary>
		/// The type is ignored here, while Unity returns only an asset of that type.
		/// </summary>
		public static Object Load (string ruta, Type tipo) { return Load (ruta); }
		public static Object[] FindObjectsOfTypeAll (Type tipo) { return Host.FindObjects (tipo, true); }
		public static void UnloadUnusedAssets () { }
	}

	public class TextAsset : Object
	{
		public readonly string text;
		public TextAsset (string t) { text = t; }
	}
}
