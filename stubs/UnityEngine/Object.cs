// Stand-in for Unity 4's UnityEngine.Object, Component, Behaviour and MonoBehaviour: destroyed
// objects compare equal to null, Instantiate deep-copies a hierarchy, messages go by reflection,
// and MonoBehaviour keeps coroutines and invokes that the frame loop (Host) drives.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		string nombre;
		internal bool destroyed;
		static int nextId = 1;
		readonly int id = nextId++;

		public virtual string name { get { return nombre; } set { nombre = value; } }
		public int GetInstanceID () { return id; }
		/// <summary>
		/// Uses the short type name, giving "Cube (GameObject)", where Unity writes "Cube
		/// (UnityEngine.GameObject)".
		/// </summary>
		public override string ToString () { return name + " (" + GetType ().Name + ")"; }
		public override bool Equals (object o) { return ReferenceEquals (this, o) || (o == null && destroyed); }
		public override int GetHashCode () { return id; }

		static bool Nulo (Object o) { return ReferenceEquals (o, null) || o.destroyed; }
		public static bool operator == (Object a, Object b)
		{
			if (Nulo (a) || Nulo (b)) return Nulo (a) && Nulo (b);
			return ReferenceEquals (a, b);
		}
		public static bool operator != (Object a, Object b) { return !(a == b); }
		public static implicit operator bool (Object o) { return !Nulo (o); }

		public static void Destroy (Object obj) { Destroy (obj, 0f); }
		public static void Destroy (Object obj, float t) { if (!Nulo (obj)) Host.DestroyLater (obj, t); }
		public static void DestroyImmediate (Object obj) { if (!Nulo (obj)) Host.DestroyNow (obj); }
		public static void DontDestroyOnLoad (Object obj)
		{
			GameObject go = obj as GameObject ?? (obj is Component ? ((Component)obj).gameObject : null);
			if (go != null) go.transform.root.gameObject.persistente = true;
		}

		public static Object Instantiate (Object original) { return Host.Clone (original, null, null); }
		public static Object Instantiate (Object original, Vector3 position, Quaternion rotation) { return Host.Clone (original, position, rotation); }

		public static Object FindObjectOfType (Type type)
		{
			Object[] all = FindObjectsOfType (type);
			return all.Length > 0 ? all [0] : null;
		}
		public static Object[] FindObjectsOfType (Type type) { return Host.FindObjects (type, false); }

		internal virtual Object CloneObject () { return (Object)MemberwiseClone (); }
		internal Object CopyWithNewId ()
		{
			Object c = CloneObject ();
			typeof(Object).GetField ("id", BindingFlags.NonPublic | BindingFlags.Instance).SetValue (c, nextId++);
			return c;
		}
	}

	public class Component : Object
	{
		internal GameObject go;
		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public override string name { get { return go != null ? go.name : base.name; } set { if (go != null) go.name = value; else base.name = value; } }
		public string tag { get { return go.tag; } set { go.tag = value; } }
		public bool CompareTag (string t) { return go.CompareTag (t); }
		public Renderer renderer { get { return go.renderer; } }
		public Collider collider { get { return go.collider; } }
		public Animation animation { get { return go.animation; } }
		public AudioSource audio { get { return go.audio; } }
		public Rigidbody rigidbody { get { return go.rigidbody; } }
		public Camera camera { get { return go.camera; } }
		public ParticleSystem particleSystem { get { return go.particleSystem; } }
		public ParticleEmitter particleEmitter { get { return go.particleEmitter; } }
		public T GetComponent<T> () where T : Component { return go.GetComponent<T> (); }
		public Component GetComponent (Type t) { return go.GetComponent (t); }
		public Component GetComponent (string t) { return go.GetComponent (t); }
		public T[] GetComponents<T> () where T : Component { return go.GetComponents<T> (); }
		public Component[] GetComponents (Type t) { return go.GetComponents (t); }
		public T GetComponentInChildren<T> () where T : Component { return go.GetComponentInChildren<T> (); }
		public Component GetComponentInChildren (Type t) { return go.GetComponentInChildren (t); }
		public T[] GetComponentsInChildren<T> () where T : Component { return go.GetComponentsInChildren<T> (false); }
		public T[] GetComponentsInChildren<T> (bool includeInactive) where T : Component { return go.GetComponentsInChildren<T> (includeInactive); }
		public Component[] GetComponentsInChildren (Type t) { return go.GetComponentsInChildren (t, false); }
		public Component[] GetComponentsInChildren (Type t, bool includeInactive) { return go.GetComponentsInChildren (t, includeInactive); }
		public void SendMessage (string m) { go.SendMessage (m); }
		public void SendMessage (string m, object v) { go.SendMessage (m, v); }
		public void SendMessage (string m, SendMessageOptions o) { go.SendMessage (m, o); }
		public void SendMessage (string m, object v, SendMessageOptions o) { go.SendMessage (m, v, o); }
		public void BroadcastMessage (string m) { go.BroadcastMessage (m); }
		public void BroadcastMessage (string m, object v) { go.BroadcastMessage (m, v); }
		public void BroadcastMessage (string m, object v, SendMessageOptions o) { go.BroadcastMessage (m, v, o); }
		public void BroadcastMessage (string m, SendMessageOptions o) { go.BroadcastMessage (m, o); }
		public void SendMessageUpwards (string m, object v = null, SendMessageOptions o = SendMessageOptions.RequireReceiver) { go.SendMessageUpwards (m, v, o); }
		// Called after a copy, with the map from the original's objects to the copy's.
		internal virtual void AfterClone (Dictionary<Object, Object> map) { }
	}

	public class Behaviour : Component
	{
		bool habilitado = true;
		public bool enabled {
			get { return habilitado; }
			set {
				if (habilitado == value) return;
				habilitado = value;
				if (this is MonoBehaviour && go != null && go.activeInHierarchy && ((MonoBehaviour)this).despierto)
					Host.Call (this, value ? "OnEnable" : "OnDisable");
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool despierto, iniciado;
		internal readonly List<Coroutine> corrutinas = new List<Coroutine> ();
		public bool useGUILayout = true;

		public Coroutine StartCoroutine (IEnumerator rutina) { return Host.StartCoroutine (this, rutina, null); }
		public Coroutine StartCoroutine (string metodo) { return StartCoroutine (metodo, null); }
		public Coroutine StartCoroutine (string metodo, object valor)
		{
			MethodInfo mi = Host.FindMethod (GetType (), metodo);
			if (mi == null) { Debug.LogError ("Coroutine '" + metodo + "' couldn't be started!"); return null; }
			object r = mi.Invoke (this, mi.GetParameters ().Length == 0 ? null : new object[] { valor });
			return Host.StartCoroutine (this, (IEnumerator)r, metodo);
		}
		public Coroutine StartCoroutine_Auto (IEnumerator rutina) { return StartCoroutine (rutina); }
		public void StopCoroutine (string metodo)
		{
			foreach (Coroutine c in corrutinas.ToArray ()) if (c.nombre == metodo) c.Parar ();
		}
		public void StopAllCoroutines () { foreach (Coroutine c in corrutinas.ToArray ()) c.Parar (); }

		public void Invoke (string metodo, float t) { Host.AddInvoke (this, metodo, t, -1f); }
		public void InvokeRepeating (string metodo, float t, float rate) { Host.AddInvoke (this, metodo, t, rate); }
		public void CancelInvoke () { Host.CancelInvoke (this, null); }
		public void CancelInvoke (string metodo) { Host.CancelInvoke (this, metodo); }
		public bool IsInvoking (string metodo) { return Host.IsInvoking (this, metodo); }
		public static void print (object m) { Debug.Log (m); }

		internal override Object CloneObject ()
		{
			MonoBehaviour c = (MonoBehaviour)base.CloneObject ();
			typeof(MonoBehaviour).GetField ("corrutinas", BindingFlags.NonPublic | BindingFlags.Instance).SetValue (c, new List<Coroutine> ());
			c.despierto = c.iniciado = false;
			return c;
		}
	}
}
