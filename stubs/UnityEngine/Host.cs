// The engine stand-in's frame loop: what Unity's player does for the game's scripts. A host (the
// start program or a test) builds a scene's objects, registers a loader per level and calls
// Step/Run; Host keeps the scene, calls the MonoBehaviour callbacks by reflection (OnGUI after
// LateUpdate), runs coroutines, invokes, end-of-frame destruction and level loads. An exception
// in a callback is logged and the loop goes on, as in Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Host
	{
		static readonly List<GameObject> objetos = new List<GameObject> ();
		static readonly List<Coroutine> corrutinas = new List<Coroutine> ();
		static readonly List<Invocacion> invocaciones = new List<Invocacion> ();
		static readonly List<KeyValuePair<Object, float>> destruir = new List<KeyValuePair<Object, float>> ();
		static readonly Dictionary<int, Action> cargadores = new Dictionary<int, Action> ();
		static readonly Dictionary<(Type, string), MethodInfo> metodos = new Dictionary<(Type, string), MethodInfo> ();
		static List<MonoBehaviour> pendientesDespertar;
		static int nivelPendiente = -1;

		class Invocacion { public MonoBehaviour mb; public string metodo; public float tiempo, ritmo; }

		/// <summary>Seconds a frame lasts in Run.</summary>
		public static float frameTime = 1f / 30f;

		/// <summary>Registers the code that builds a level's objects, called by Application.LoadLevel.</summary>
		public static void RegisterLevel (int nivel, Action cargador) { cargadores [nivel] = cargador; }

		/// <summary>Builds objects without waking them; their Awake/OnEnable run when the build ends,
		/// after the inspector references are set, as when Unity loads a scene.</summary>
		public static void Build (Action construir)
		{
			bool externo = pendientesDespertar == null;
			if (externo) pendientesDespertar = new List<MonoBehaviour> ();
			try { construir (); }
			finally {
				if (externo) {
					List<MonoBehaviour> l = pendientesDespertar;
					pendientesDespertar = null;
					foreach (MonoBehaviour mb in l) Despertar (mb);
				}
			}
		}

		/// <summary>A GameObject that is an asset (a prefab), outside the scene.</summary>
		public static GameObject Prefab (string nombre)
		{
			GameObject g = new GameObject (nombre, false);
			g.enEscena = false;
			objetos.Add (g);
			return g;
		}

		/// <summary>Ends the run as quitting does (OnDisable/OnDestroy), then clears the scene, the loop
		/// and the engine's static state.</summary>
		public static void Reset ()
		{
			pendientesDespertar = null;
			foreach (GameObject g in Raices ().ToArray ()) DestroyNow (g);
			foreach (GameObject g in objetos.ToArray ()) g.destroyed = true;
			objetos.Clear (); corrutinas.Clear (); invocaciones.Clear (); destruir.Clear (); cargadores.Clear ();
			nivelPendiente = -1; pendientesDespertar = null;
			Time.Reiniciar (); Input.Reiniciar (); PlayerPrefs.Recargar (); Resources.Vaciar (); GUI.Reiniciar ();
			Application.loadedLevel = 0;
		}

		public static void Run (float segundos) { Run (segundos, null); }
		/// <summary>Steps frames for some seconds of game time, or until the condition holds.</summary>
		public static bool Run (float segundos, Func<bool> hasta)
		{
			float fin = Time.time + segundos;
			while (Time.time < fin) {
				if (hasta != null && hasta ()) return true;
				Step ();
			}
			return hasta != null && hasta ();
		}

		public static void Step () { Step (frameTime); }
		public static void Step (float dt)
		{
			WWW.Esperar ();
			Time.Avanzar (dt);
			Input.EmpezarFrame ();
			foreach (MonoBehaviour mb in Activos ().Where (m => !m.iniciado).ToArray ()) {
				if (!Vivo (mb) || mb.iniciado) continue;
				mb.iniciado = true;
				Call (mb, "Start");
			}
			// FixedUpdate runs exactly once per Step whatever dt is, whereas Unity runs it as many
			// times as its fixed timestep fits into the frame, which can be none or several.
			foreach (MonoBehaviour mb in Activos ().ToArray ()) if (Vivo (mb)) Call (mb, "FixedUpdate");
			foreach (MonoBehaviour mb in Activos ().ToArray ()) if (Vivo (mb)) Call (mb, "Update");
			foreach (Invocacion i in invocaciones.ToArray ()) {
				if (i.tiempo > Time.time || !invocaciones.Contains (i)) continue;
				if (i.ritmo >= 0) i.tiempo += Math.Max (i.ritmo, 0.0001f); else invocaciones.Remove (i);
				if (i.mb.destroyed) { invocaciones.Remove (i); continue; }
				Call (i.mb, i.metodo);
			}
			foreach (Coroutine c in corrutinas.ToArray ()) if (!c.alFinal) c.Seguir ();
			foreach (MonoBehaviour mb in Activos ().ToArray ()) if (Vivo (mb)) Call (mb, "LateUpdate");
			GUI.EmpezarFrame ();
			// OnGUI is called once per frame here, whereas Unity calls it once per GUI event, at
			// least for layout and repaint, so it often runs several times in a frame.
			foreach (MonoBehaviour mb in Activos ().ToArray ()) if (Vivo (mb)) Call (mb, "OnGUI");
			foreach (Coroutine c in corrutinas.ToArray ()) if (c.alFinal) c.Seguir ();
			corrutinas.RemoveAll (c => c.terminada);
			foreach (var d in destruir.ToArray ())
				if (d.Value <= Time.time) { destruir.Remove (d); DestroyNow (d.Key); }
			Input.AcabarFrame ();
			if (nivelPendiente >= 0) CargarNivel ();
		}

		static bool Vivo (MonoBehaviour mb) { return !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy; }

		static IEnumerable<MonoBehaviour> Activos ()
		{
			return Escena ().Where (g => g.activeInHierarchy)
				.SelectMany (g => g.componentes.OfType<MonoBehaviour> ()).Where (m => m.despierto && m.enabled && !m.destroyed);
		}

		internal static IEnumerable<GameObject> Escena ()
		{
			return objetos.Where (g => !g.destroyed && g.transform.root.gameObject.enEscena).ToArray ();
		}
		internal static IEnumerable<GameObject> Raices () { return Escena ().Where (g => g.transform.parent == null); }

		internal static void Register (GameObject g) { objetos.Add (g); }

		internal static void ComponentAdded (Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null) return;
			if (pendientesDespertar != null) pendientesDespertar.Add (mb);
			else Despertar (mb);
		}

		static void Despertar (MonoBehaviour mb)
		{
			if (mb.destroyed || mb.despierto || !mb.gameObject.transform.root.gameObject.enEscena || !mb.gameObject.activeInHierarchy) return;
			mb.despierto = true;
			Call (mb, "Awake");
			if (mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) Call (mb, "OnEnable");
		}

		internal static void ActivationChanged (GameObject g, bool activado)
		{
			if (!g.transform.root.gameObject.enEscena) return;
			foreach (Transform t in g.transform.Todos ().ToArray ()) {
				if (t.gameObject.activeInHierarchy != activado) continue;
				foreach (MonoBehaviour mb in t.gameObject.componentes.OfType<MonoBehaviour> ().ToArray ()) {
					if (activado) {
						if (!mb.despierto) { if (pendientesDespertar != null) pendientesDespertar.Add (mb); else Despertar (mb); }
						else if (mb.enabled) Call (mb, "OnEnable");
					} else if (mb.despierto) {
						mb.StopAllCoroutines ();
						if (mb.enabled) Call (mb, "OnDisable");
					}
				}
			}
		}

		internal static Type FindType (string nombre)
		{
			return AppDomain.CurrentDomain.GetAssemblies ().SelectMany (a => { try { return a.GetTypes (); } catch { return new Type[0]; } })
				.FirstOrDefault (t => t.Name == nombre && typeof(Component).IsAssignableFrom (t));
		}

		internal static MethodInfo FindMethod (Type tipo, string nombre)
		{
			var clave = (tipo, nombre);
			MethodInfo mi;
			if (metodos.TryGetValue (clave, out mi)) return mi;
			for (Type t = tipo; t != null && mi == null; t = t.BaseType)
				mi = t.GetMethods (BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly)
					.Where (m => m.Name == nombre && m.GetParameters ().Length <= 1).OrderBy (m => m.GetParameters ().Length).FirstOrDefault ();
			metodos [clave] = mi;
			return mi;
		}

		/// <summary>Calls a script's method by name, as Unity calls its callbacks; true if it has one.</summary>
		public static bool Call (Component c, string metodo) { return Invocar (c, FindMethod (c.GetType (), metodo), null, false); }

		static bool Invocar (Component c, MethodInfo mi, object valor, bool conValor)
		{
			if (mi == null) return false;
			try {
				object[] args = mi.GetParameters ().Length == 0 ? null : new object[] { conValor ? valor : null };
				object r = mi.Invoke (c, args);
				if (r is IEnumerator && c is MonoBehaviour) StartCoroutine ((MonoBehaviour)c, (IEnumerator)r, mi.Name);
			} catch (TargetInvocationException e) {
				Debug.LogException (e.InnerException);
			} catch (ArgumentException e) {
				Debug.LogException (e);
			}
			return true;
		}

		internal static void Message (GameObject[] gos, string metodo, object valor, SendMessageOptions o)
		{
			bool recibido = false;
			foreach (GameObject g in gos) {
				if (g == null || !g.activeInHierarchy) continue;
				foreach (MonoBehaviour mb in g.componentes.OfType<MonoBehaviour> ().ToArray ())
					if (!mb.destroyed && Invocar (mb, FindMethod (mb.GetType (), metodo), valor, true)) recibido = true;
			}
			if (!recibido && o == SendMessageOptions.RequireReceiver)
				Debug.LogError ("SendMessage " + metodo + " has no receiver!");
		}

		internal static Coroutine StartCoroutine (MonoBehaviour mb, IEnumerator rutina, string nombre)
		{
			if (rutina == null) return null;
			Coroutine c = new Coroutine (mb, rutina, nombre);
			if (!mb.gameObject.activeInHierarchy) {
				Debug.LogError ("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
				return c;
			}
			mb.corrutinas.Add (c);
			corrutinas.Add (c);
			c.Seguir ();
			return c;
		}

		internal static void AddInvoke (MonoBehaviour mb, string metodo, float t, float ritmo)
		{
			invocaciones.Add (new Invocacion { mb = mb, metodo = metodo, tiempo = Time.time + t, ritmo = ritmo });
		}
		internal static void CancelInvoke (MonoBehaviour mb, string metodo)
		{
			invocaciones.RemoveAll (i => i.mb == mb && (metodo == null || i.metodo == metodo));
		}
		internal static bool IsInvoking (MonoBehaviour mb, string metodo) { return invocaciones.Any (i => i.mb == mb && i.metodo == metodo); }

		internal static void DestroyLater (Object o, float t) { destruir.Add (new KeyValuePair<Object, float> (o, Time.time + t)); }

		internal static void DestroyNow (Object o)
		{
			if (o.destroyed) return;
			GameObject g = o as GameObject;
			Component c = o as Component;
			if (g != null) {
				foreach (Transform t in g.transform.Todos ().Reverse ().ToArray ())
					foreach (Component x in t.gameObject.componentes.ToArray ()) DestroyComponent (x);
				foreach (Transform t in g.transform.Todos ().ToArray ()) t.gameObject.destroyed = true;
				g.transform.SetParentLocal (null);
				objetos.RemoveAll (x => x.destroyed);
			} else if (c is Transform) {
				DestroyNow (c.gameObject);
			} else if (c != null) {
				DestroyComponent (c);
				c.gameObject.componentes.Remove (c);
			} else o.destroyed = true;
		}

		static void DestroyComponent (Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && mb.despierto) {
				mb.StopAllCoroutines ();
				CancelInvoke (mb, null);
				if (mb.enabled && mb.gameObject.activeInHierarchy) Call (mb, "OnDisable");
				Call (mb, "OnDestroy");
			}
			c.destroyed = true;
		}

		internal static Object[] FindObjects (Type tipo, bool todo)
		{
			IEnumerable<GameObject> gos = todo ? objetos.Where (g => !g.destroyed) : Escena ().Where (g => g.activeInHierarchy);
			if (typeof(GameObject).IsAssignableFrom (tipo)) return gos.ToArray ();
			if (!typeof(Component).IsAssignableFrom (tipo)) return new Object[0];
			Component[] l = gos.SelectMany (g => g.GetComponents (tipo)).Where (c => todo || !(c is Behaviour) || ((Behaviour)c).enabled).ToArray ();
			Array r = Array.CreateInstance (tipo, l.Length);
			Array.Copy (l, r, l.Length);
			return (Object[])r;
		}

		internal static Object Clone (Object original, Vector3? pos, Quaternion? rot)
		{
			if (original == null) throw new ArgumentException ("The Object you want to instantiate is null.");
			GameObject raiz = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
			if (raiz == null) return original.CopyWithNewId ();
			Dictionary<Object, Object> mapa = new Dictionary<Object, Object> ();
			List<GameObject> nuevos = new List<GameObject> ();
			foreach (Transform t in raiz.transform.Todos ()) {
				GameObject g = t.gameObject, n = (GameObject)g.CopyWithNewId ();
				n.persistente = false; n.enEscena = true;
				typeof(GameObject).GetField ("componentes", BindingFlags.NonPublic | BindingFlags.Instance).SetValue (n, new List<Component> ());
				mapa [g] = n;
				nuevos.Add (n);
				foreach (Component c in g.componentes.Where (x => !x.destroyed)) {
					Component nc = (Component)c.CopyWithNewId ();
					nc.go = n;
					n.componentes.Add (nc);
					mapa [c] = nc;
				}
			}
			foreach (Transform t in raiz.transform.Todos ())
				if (t != raiz.transform) ((Transform)mapa [t]).SetParentLocal ((Transform)mapa [t.parent]);
			GameObject copia = (GameObject)mapa [raiz];
			copia.name = raiz.name + "(Clone)";
			if (pos.HasValue) { copia.transform.position = pos.Value; copia.transform.rotation = rot.Value; }
			foreach (Component c in mapa.Values.OfType<Component> ().ToArray ()) {
				Remapear (c, mapa);
				c.AfterClone (mapa);
			}
			objetos.AddRange (nuevos);
			foreach (GameObject n in nuevos)
				foreach (MonoBehaviour mb in n.componentes.OfType<MonoBehaviour> ()) {
					if (pendientesDespertar != null) pendientesDespertar.Add (mb); else Despertar (mb);
				}
			return mapa [original];
		}

		// The copy's fields point into the copy where the original's pointed into the original, and
		// its arrays and lists are its own, as Unity's serialized copy gives.
		static void Remapear (Component c, Dictionary<Object, Object> mapa)
		{
			for (Type t = c.GetType (); t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields (BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly)) {
					if (f.IsInitOnly) continue;
					object v = f.GetValue (c);
					if (v is Object) {
						Object o;
						if (mapa.TryGetValue ((Object)v, out o)) f.SetValue (c, o);
					} else if (v is Array) {
						Array a = (Array)((Array)v).Clone ();
						for (int i = 0; i < a.Length && a.Rank == 1; i++) {
							Object o, e = a.GetValue (i) as Object;
							if (e != null && mapa.TryGetValue (e, out o)) a.SetValue (o, i);
						}
						f.SetValue (c, a);
					} else if (v is IList && v.GetType ().IsGenericType) {
						IList l = (IList)Activator.CreateInstance (v.GetType ());
						foreach (object e in (IList)v) {
							Object o;
							l.Add (e is Object && mapa.TryGetValue ((Object)e, out o) ? o : e);
						}
						f.SetValue (c, l);
					}
				}
		}

		/// <summary>The application goes to the background (true) or comes back (false):
		/// OnApplicationPause on every active script, as the device sends it.</summary>
		public static void ApplicationPause (bool pausa)
		{
			foreach (MonoBehaviour mb in Activos ().ToArray ())
				Invocar (mb, FindMethod (mb.GetType (), "OnApplicationPause"), pausa, true);
		}

		internal static void LoadLevel (int nivel) { nivelPendiente = nivel; }

		static void CargarNivel ()
		{
			int nivel = nivelPendiente;
			nivelPendiente = -1;
			foreach (GameObject r in Raices ().ToArray ()) if (!r.persistente) DestroyNow (r);
			foreach (var d in destruir.ToArray ()) if (d.Key.destroyed) destruir.Remove (d);
			Application.loadedLevel = nivel;
			Action cargador;
			if (cargadores.TryGetValue (nivel, out cargador)) Build (cargador);
			foreach (MonoBehaviour mb in Activos ().ToArray ()) {
				MethodInfo mi = FindMethod (mb.GetType (), "OnLevelWasLoaded");
				if (mi != null) Invocar (mb, mi, nivel, true);
			}
		}

		/// <summary>Fills a component's unset inspector references (public fields of engine or
		/// script types) with blank objects, as a scene would have set them; arrays get the given length.</summary>
		public static void FillReferences (Component c, int largoArrays = 4)
		{
			for (Type t = c.GetType (); t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields (BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)) {
					Type ft = f.FieldType;
					if (typeof(Object).IsAssignableFrom (ft) && (f.GetValue (c) as Object) == null) {
						Object o = Blanco (ft, f.Name, c);
						if (o != null) f.SetValue (c, o);
					} else if (ft.IsArray && typeof(Object).IsAssignableFrom (ft.GetElementType ())) {
						Array a = f.GetValue (c) as Array;
						if (a != null && a.Length > 0) continue;
						a = Array.CreateInstance (ft.GetElementType (), largoArrays);
						for (int i = 0; i < largoArrays; i++) a.SetValue (Blanco (ft.GetElementType (), f.Name + i, c), i);
						f.SetValue (c, a);
					}
				}
		}

		static Object Blanco (Type t, string nombre, Component duenio)
		{
			if (t == typeof(GameObject)) return Hijo (nombre, duenio);
			if (t == typeof(Transform)) return Hijo (nombre, duenio).transform;
			if (typeof(Component).IsAssignableFrom (t) && !t.IsAbstract) return Hijo (nombre, duenio).AddComponent (t);
			if (t == typeof(Material)) return new Material ();
			if (t == typeof(Texture) || t == typeof(Texture2D)) return new Texture2D (1, 1);
			if (t == typeof(AudioClip)) return new AudioClip ();
			if (t == typeof(AnimationClip)) return new AnimationClip ();
			return null;
		}

		static GameObject Hijo (string nombre, Component duenio)
		{
			GameObject g = new GameObject (nombre);
			g.transform.SetParentLocal (duenio.transform);
			return g;
		}
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float segundos;
		public WaitForSeconds (float s) { segundos = s; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		readonly MonoBehaviour mb;
		readonly Stack<IEnumerator> pila = new Stack<IEnumerator> ();
		internal readonly string nombre;
		internal bool terminada, alFinal;
		object espera;
		float hasta;
		int frame = -1;

		internal Coroutine (MonoBehaviour mb, IEnumerator rutina, string nombre)
		{
			this.mb = mb; this.nombre = nombre;
			pila.Push (rutina);
		}

		internal void Parar () { terminada = true; mb.corrutinas.Remove (this); }

		bool Lista ()
		{
			if (espera is WaitForSeconds) return Time.time >= hasta;
			if (espera is WWW) return ((WWW)espera).isDone;
			if (espera is Coroutine) return ((Coroutine)espera).terminada;
			// WaitForFixedUpdate, null and any other yielded value resume on a later frame here,
			// whereas Unity resumes WaitForFixedUpdate right after the next FixedUpdate.
			return Time.frameCount > frame || alFinal;
		}

		internal void Seguir ()
		{
			if (terminada || mb.destroyed) { terminada = true; return; }
			if (frame >= 0 && !Lista ()) return;
			alFinal = false;
			while (pila.Count > 0) {
				bool sigue;
				try { sigue = pila.Peek ().MoveNext (); } catch (Exception e) { Debug.LogException (e); sigue = false; pila.Clear (); break; }
				if (terminada) return;
				if (!sigue) { pila.Pop (); continue; }
				object y = pila.Peek ().Current;
				if (y is IEnumerator) { pila.Push ((IEnumerator)y); continue; }
				espera = y;
				frame = Time.frameCount;
				if (y is WaitForSeconds) hasta = Time.time + ((WaitForSeconds)y).segundos;
				alFinal = y is WaitForEndOfFrame;
				return;
			}
			terminada = true;
			mb.corrutinas.Remove (this);
		}
	}
}
