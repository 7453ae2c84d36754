// Stand-in for Unity 4's GameObject and Transform: the hierarchy (parenting, local and world
// position, rotation and scale, Find, GetChild), components, activation and messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> componentes = new List<Component> ();
		internal bool activo = true, persistente, enEscena = true;
		/// <summary>
		/// Any string is accepted as a tag in this stub, unlike Unity, which throws when a tag that
		/// is not defined is set.
		/// </summary>
		public string tag = "Untagged";
		public int layer;

		public GameObject () : this ("New Game Object") { }
		public GameObject (string nombre) : this (nombre, true) { }
		internal GameObject (string nombre, bool registrar)
		{
			name = nombre;
			Transform t = new Transform ();
			t.go = this;
			componentes.Add (t);
			if (registrar) Host.Register (this);
		}
		public GameObject (string nombre, params Type[] tipos) : this (nombre) { foreach (Type t in tipos) AddComponent (t); }

		public Transform transform { get { return (Transform)componentes [0]; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return activo; } }
		public bool activeInHierarchy { get { return activo && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
		public bool active { get { return activeInHierarchy; } set { SetActive (value); } }
		public void SetActive (bool valor)
		{
			if (activo == valor) return;
			bool antes = activeInHierarchy;
			activo = valor;
			if (antes != activeInHierarchy) Host.ActivationChanged (this, !antes);
		}
		public void SetActiveRecursively (bool valor) { foreach (Transform t in transform.Todos ()) t.gameObject.SetActive (valor); }
		public bool CompareTag (string t) { return tag == t; }

		public Renderer renderer { get { return GetComponent<Renderer> (); } }
		public Collider collider { get { return GetComponent<Collider> (); } }
		public Animation animation { get { return GetComponent<Animation> (); } }
		public AudioSource audio { get { return GetComponent<AudioSource> (); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody> (); } }
		public Camera camera { get { return GetComponent<Camera> (); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem> (); } }
		public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter> (); } }

		public T AddComponent<T> () where T : Component { return (T)AddComponent (typeof(T)); }
		public Component AddComponent (Type tipo)
		{
			Component c = (Component)Activator.CreateInstance (tipo, true);
			c.go = this;
			componentes.Add (c);
			Host.ComponentAdded (c);
			return c;
		}
		public Component AddComponent (string tipo) { return AddComponent (Host.FindType (tipo)); }

		IEnumerable<Component> Vivos { get { return componentes.Where (c => !c.destroyed); } }
		public T GetComponent<T> () where T : Component { return (T)GetComponent (typeof(T)); }
		public Component GetComponent (Type t) { return Vivos.FirstOrDefault (c => t.IsInstanceOfType (c)); }
		public Component GetComponent (string t) { return Vivos.FirstOrDefault (c => c.GetType ().Name == t); }
		public T[] GetComponents<T> () where T : Component { return Vivos.OfType<T> ().ToArray (); }
		public Component[] GetComponents (Type t) { return Vivos.Where (c => t.IsInstanceOfType (c)).ToArray (); }
		public T GetComponentInChildren<T> () where T : Component { return (T)GetComponentInChildren (typeof(T)); }
		public Component GetComponentInChildren (Type t) { return GetComponentsInChildren (t, false).FirstOrDefault (); }
		public T[] GetComponentsInChildren<T> () where T : Component { return GetComponentsInChildren<T> (false); }
		public T[] GetComponentsInChildren<T> (bool includeInactive) where T : Component
		{
			return GetComponentsInChildren (typeof(T), includeInactive).Cast<T> ().ToArray ();
		}
		public Component[] GetComponentsInChildren (Type t, bool includeInactive)
		{
			return transform.Todos ().Where (x => includeInactive || x.gameObject.activeInHierarchy)
				.SelectMany (x => x.gameObject.GetComponents (t)).ToArray ();
		}

		public void SendMessage (string m) { SendMessage (m, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage (string m, object v) { SendMessage (m, v, SendMessageOptions.RequireReceiver); }
		public void SendMessage (string m, SendMessageOptions o) { SendMessage (m, null, o); }
		public void SendMessage (string m, object v, SendMessageOptions o) { Host.Message (new[] { this }, m, v, o); }
		public void BroadcastMessage (string m) { BroadcastMessage (m, null, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage (string m, object v) { BroadcastMessage (m, v, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage (string m, SendMessageOptions o) { BroadcastMessage (m, null, o); }
		public void BroadcastMessage (string m, object v, SendMessageOptions o)
		{
			Host.Message (transform.Todos ().Where (x => x.gameObject.activeInHierarchy).Select (x => x.gameObject).ToArray (), m, v, o);
		}
		public void SendMessageUpwards (string m, object v = null, SendMessageOptions o = SendMessageOptions.RequireReceiver)
		{
			List<GameObject> l = new List<GameObject> ();
			for (Transform t = transform; t != null; t = t.parent) l.Add (t.gameObject);
			Host.Message (l.ToArray (), m, v, o);
		}

		public static GameObject Find (string nombre)
		{
			if (nombre.Contains ("/")) {
				string[] partes = nombre.TrimStart ('/').Split (new[] { '/' }, 2);
				foreach (GameObject r in Host.Raices ())
					if (r.name == partes [0] && r.activeInHierarchy) {
						Transform t = partes.Length > 1 ? r.transform.Find (partes [1]) : r.transform;
						if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
					}
				return null;
			}
			return Host.Escena ().FirstOrDefault (g => g.name == nombre && g.activeInHierarchy);
		}
		public static GameObject FindWithTag (string t) { return FindGameObjectWithTag (t); }
		public static GameObject FindGameObjectWithTag (string t) { return FindGameObjectsWithTag (t).FirstOrDefault (); }
		/// <summary>
		/// A tag that is not defined gives an empty array in this stub, unlike Unity, which throws.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag (string t) { return Host.Escena ().Where (g => g.tag == t && g.activeInHierarchy).ToArray (); }
	}

	public sealed class Transform : Component, IEnumerable
	{
		Transform padre;
		internal List<Transform> hijos = new List<Transform> ();
		Vector3 posLocal = Vector3.zero, escalaLocal = Vector3.one;
		Quaternion rotLocal = Quaternion.identity;

		public Transform parent {
			get { return padre; }
			set {
				Vector3 p = position; Quaternion r = rotation;
				SetParentLocal (value);
				// Only world position and rotation are restored, so under a scaled parent the
				// world scale changes, unlike Unity, which also keeps the world scale when the
				// parent is set.
				position = p; rotation = r;
			}
		}
		// Parenting that keeps the local values, as a copy is built.
		internal void SetParentLocal (Transform nuevo)
		{
			bool antes = gameObject.activeInHierarchy;
			if (padre != null) padre.hijos.Remove (this);
			padre = nuevo;
			if (padre != null) padre.hijos.Add (this);
			if (antes != gameObject.activeInHierarchy) Host.ActivationChanged (gameObject, !antes);
		}
		public Transform root { get { return padre == null ? this : padre.root; } }
		public int childCount { get { return hijos.Count; } }
		public Transform GetChild (int i) { return hijos [i]; }
		public IEnumerator GetEnumerator () { return hijos.ToList ().GetEnumerator (); }
		public void DetachChildren () { foreach (Transform h in hijos.ToArray ()) h.parent = null; }
		public bool IsChildOf (Transform p) { for (Transform t = this; t != null; t = t.padre) if (t == p) return true; return false; }
		internal IEnumerable<Transform> Todos ()
		{
			yield return this;
			foreach (Transform h in hijos.ToArray ()) foreach (Transform x in h.Todos ()) yield return x;
		}
		public Transform Find (string camino)
		{
			Transform t = this;
			foreach (string parte in camino.Split ('/')) {
				t = t.hijos.FirstOrDefault (h => h.name == parte && !h.destroyed);
				if (t == null) return null;
			}
			return t;
		}
		public Transform FindChild (string camino) { return Find (camino); }

		public Vector3 localPosition { get { return posLocal; } set { posLocal = value; } }
		public Quaternion localRotation { get { return rotLocal; } set { rotLocal = value; } }
		public Vector3 localScale { get { return escalaLocal; } set { escalaLocal = value; } }
		public Vector3 localEulerAngles { get { return rotLocal.eulerAngles; } set { rotLocal = Quaternion.Euler (value); } }
		public Matrix4x4 localToWorldMatrix {
			get {
				Matrix4x4 m = Matrix4x4.TRS (posLocal, rotLocal, escalaLocal);
				return padre == null ? m : padre.localToWorldMatrix * m;
			}
		}
		public Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.inverse; } }
		public Vector3 position {
			get { return padre == null ? posLocal : padre.localToWorldMatrix.MultiplyPoint3x4 (posLocal); }
			set { posLocal = padre == null ? value : padre.localToWorldMatrix.inverse.MultiplyPoint3x4 (value); }
		}
		public Quaternion rotation {
			get { return padre == null ? rotLocal : padre.rotation * rotLocal; }
			set { rotLocal = padre == null ? value : Quaternion.Inverse (padre.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler (value); } }
		public Vector3 lossyScale { get { return padre == null ? escalaLocal : Vector3.Scale (padre.lossyScale, escalaLocal); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }
		public Vector3 TransformPoint (Vector3 p) { return localToWorldMatrix.MultiplyPoint3x4 (p); }
		public Vector3 InverseTransformPoint (Vector3 p) { return worldToLocalMatrix.MultiplyPoint3x4 (p); }
		public Vector3 TransformDirection (Vector3 d) { return rotation * d; }
		public void Translate (Vector3 d) { Translate (d, Space.Self); }
		public void Translate (float x, float y, float z) { Translate (new Vector3 (x, y, z)); }
		public void Translate (Vector3 d, Space s) { position += s == Space.Self ? rotation * d : d; }
		public void Translate (float x, float y, float z, Space s) { Translate (new Vector3 (x, y, z), s); }
		public void Rotate (Vector3 e) { Rotate (e, Space.Self); }
		public void Rotate (float x, float y, float z) { Rotate (new Vector3 (x, y, z)); }
		public void Rotate (Vector3 e, Space s)
		{
			if (s == Space.Self) rotLocal = rotLocal * Quaternion.Euler (e);
			else rotation = Quaternion.Euler (e) * rotation;
		}
		public void Rotate (float x, float y, float z, Space s) { Rotate (new Vector3 (x, y, z), s); }
		public void Rotate (Vector3 axis, float angle) { rotLocal = rotLocal * Quaternion.AngleAxis (angle, axis); }
		public void RotateAround (Vector3 punto, Vector3 eje, float angulo)
		{
			Quaternion q = Quaternion.AngleAxis (angulo, eje);
			position = punto + q * (position - punto);
			rotation = q * rotation;
		}
		public void LookAt (Transform t) { LookAt (t.position); }
		public void LookAt (Vector3 p)
		{
			Vector3 d = (p - position).normalized;
			if (d == Vector3.zero) return;
			float yaw = Mathf.Atan2 (d.x, d.z) * Mathf.Rad2Deg;
			float pitch = -(float)Math.Asin (Mathf.Clamp (d.y, -1f, 1f)) * Mathf.Rad2Deg;
			rotation = Quaternion.Euler (pitch, yaw, 0);
		}

		internal override Object CloneObject ()
		{
			Transform c = (Transform)base.CloneObject ();
			c.padre = null;
			c.hijos = new List<Transform> ();
			return c;
		}
	}
}
