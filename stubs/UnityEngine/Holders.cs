// Stand-in for Unity 4's rendering, animation, audio, particle, physics and camera components and
// the immediate-mode GUI: plain holders that keep what is set, played and drawn, and draw nothing.
// CharacterController.Move moves the transform; no physics engine runs (collisions and triggers
// are sent by the host).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Material : Object
	{
		public Color color = Color.white;
		public Texture mainTexture;
		public Vector2 mainTextureOffset, mainTextureScale = Vector2.one;
		public Shader shader;
		readonly Dictionary<string, object> propiedades = new Dictionary<string, object> ();
		public Material () { name = "Material"; }
		public Material (Shader s) { name = "Material"; shader = s; }
		public Material (Material m) { name = m.name; color = m.color; mainTexture = m.mainTexture; shader = m.shader; }
		public void SetColor (string p, Color c) { propiedades [p] = c; if (p == "_Color") color = c; }
		public Color GetColor (string p) { object o; return propiedades.TryGetValue (p, out o) ? (Color)o : color; }
		public void SetTexture (string p, Texture t) { propiedades [p] = t; if (p == "_MainTex") mainTexture = t; }
		public void SetFloat (string p, float f) { propiedades [p] = f; }
	}
	/// <summary>
	/// Find gives a new shader for any name here, whereas Unity returns null for a shader it cannot
	/// find.
	/// </summary>
	public class Shader : Object { public static Shader Find (string n) { return new Shader { name = n }; } }

	public class Texture : Object
	{
		public int width = 1, height = 1;
	}
	public class Texture2D : Texture
	{
		/// <summary>A 1x1 blank PNG.</summary>
		public static readonly byte[] BlankPng = Convert.FromBase64String (
			"iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8/5+hHgAHggJ/PchI7wAAAABJRU5ErkJggg==");
		public static readonly Texture2D whiteTexture = new Texture2D (4, 4);
		public Texture2D (int w, int h) { width = w; height = h; name = "Texture2D"; }
		public Texture2D (int w, int h, TextureFormat f, bool mipmap) : this (w, h) { }
		// Packs the textures at their sizes in rows, tallest first, into the smallest power-of-two
		// atlas that holds them, up to maximo a side (past that they are scaled down by halves);
		// this texture takes the atlas's size; the rects are their places in 0..1, in list order.
		public Rect[] PackTextures (Texture2D[] texturas, int margen, int maximo = 2048)
		{
			// Only this texture's width and height change and no pixels are copied, whereas
			// Unity's PackTextures also writes the packed textures into this texture.
			int[] lados = Enumerable.Range (0, 31).Select (i => 1 << i).TakeWhile (l => l <= maximo).ToArray ();
			var tamanios = lados.SelectMany (w => lados.Select (h => new { w, h })).OrderBy (t => t.w * t.h).ThenByDescending (t => t.w).ToArray ();
			for (float escala = 1; escala * maximo >= 1; escala /= 2)
				foreach (var t in tamanios) {
					Rect[] r = Colocar (texturas, margen, escala, t.w, t.h);
					if (r == null) continue;
					width = t.w; height = t.h;
					return r;
				}
			return null;
		}
		static Rect[] Colocar (Texture2D[] texturas, int margen, float escala, int ancho, int alto)
		{
			Rect[] r = new Rect[texturas.Length];
			int x = 0, y = 0, fila = 0;
			foreach (int i in Enumerable.Range (0, texturas.Length).Where (i => texturas [i] != null).OrderByDescending (i => texturas [i].height)) {
				int w = Math.Max (1, (int)(texturas [i].width * escala)), h = Math.Max (1, (int)(texturas [i].height * escala));
				if (x > 0 && x + w > ancho) { x = 0; y += fila + margen; fila = 0; }
				if (x + w > ancho || y + h > alto) return null;
				r [i] = new Rect ((float)x / ancho, (float)y / alto, (float)w / ancho, (float)h / alto);
				x += w + margen;
				fila = Math.Max (fila, h);
			}
			return r;
		}
		/// <summary>
		/// Any non-empty bytes give true and the width and height stay as they were; Unity decodes
		/// the image, resizes the texture to it and returns false for data it cannot read.
		/// </summary>
		public bool LoadImage (byte[] datos) { return datos != null && datos.Length > 0; }
		public void Apply () { }
	}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public int[] triangles = new int[0];
		public Vector2[] uv = new Vector2[0];
		public Matrix4x4[] bindposes = new Matrix4x4[0];
		public BoneWeight[] boneWeights = new BoneWeight[0];
		public int subMeshCount = 1;
		public int vertexCount { get { return vertices.Length; } }
		public void Clear () { vertices = new Vector3[0]; triangles = new int[0]; uv = new Vector2[0]; }
		public void RecalculateBounds () { }
		public void RecalculateNormals () { }
		// Appends the meshes' vertices, UVs and triangles in order, moved by their matrices.
		public void CombineMeshes (CombineInstance[] c, bool merge, bool matrices)
		{
			// The merge flag and each instance's subMeshIndex are ignored, so the result is always
			// one submesh; Unity with merge false keeps a submesh per instance.
			List<Vector3> v = new List<Vector3> (); List<Vector2> u = new List<Vector2> (); List<int> t = new List<int> ();
			foreach (CombineInstance i in c) {
				if (i.mesh == null) continue;
				t.AddRange (i.mesh.triangles.Select (x => x + v.Count));
				v.AddRange (i.mesh.vertices.Select (x => matrices ? i.transform.MultiplyPoint3x4 (x) : x));
				u.AddRange (i.mesh.uv);
			}
			vertices = v.ToArray (); uv = u.ToArray (); triangles = t.ToArray (); subMeshCount = 1;
		}
	}
	public struct BoneWeight
	{
		public int boneIndex0, boneIndex1, boneIndex2, boneIndex3;
		public float weight0, weight1, weight2, weight3;
	}
	public enum TextureFormat { Alpha8, ARGB4444, RGB24, RGBA32, ARGB32, DXT1 }
	public enum CollisionDetectionMode { Discrete, Continuous, ContinuousDynamic }
	public struct CombineInstance { public Mesh mesh; public int subMeshIndex; public Matrix4x4 transform; }
	public class MeshFilter : Component { public Mesh mesh = new Mesh (), sharedMesh; }

	public class Renderer : Component
	{
		public bool enabled = true, castShadows, receiveShadows;
		Material[] materiales = { new Material () };
		/// <summary>
		/// Unity's material getter gives the renderer its own copy on first use, apart from
		/// sharedMaterial; here both return the same object.
		/// </summary>
		public Material material { get { return materiales [0]; } set { materiales = new[] { value }; } }
		public Material sharedMaterial { get { return material; } set { material = value; } }
		public Material[] materials { get { return materiales; } set { materiales = value; } }
		public Material[] sharedMaterials { get { return materiales; } set { materiales = value; } }
		/// <summary>
		/// Unity's isVisible is true only while some camera sees the renderer; here being enabled
		/// and active is enough.
		/// </summary>
		public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
		internal override void AfterClone (Dictionary<Object, Object> mapa) { materiales = materiales.Select (m => m == null ? null : new Material (m)).ToArray (); }
	}
	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh;
		public Transform[] bones = new Transform[0];
		public Transform rootBone;
	}

	public class AnimationClip : Object
	{
		public float length = 1f;
		public WrapMode wrapMode;
	}

	public class AnimationState
	{
		public string name;
		public AnimationClip clip;
		public float speed = 1f, time, weight, normalizedSpeed = 1f;
		public bool enabled;
		public int layer;
		public WrapMode wrapMode;
		public float length { get { return clip != null ? clip.length : 1f; } }
		public float normalizedTime { get { return time / length; } set { time = value * length; } }
	}

	/// <summary>Keeps its clips and what is playing; a state is made for a clip name on first use.</summary>
	public class Animation : Behaviour, IEnumerable
	{
		Dictionary<string, AnimationState> estados = new Dictionary<string, AnimationState> ();
		public AnimationClip clip;
		public WrapMode wrapMode;
		public bool playAutomatically = true;
		/// <summary>The clip names played, in order, for a host to read.</summary>
		public List<string> played = new List<string> ();
		string actual;
		float inicio;

		public AnimationState this [string nombre] {
			get {
				AnimationState s;
				if (!estados.TryGetValue (nombre, out s)) estados [nombre] = s = new AnimationState { name = nombre, clip = new AnimationClip { name = nombre } };
				return s;
			}
		}
		public void AddClip (AnimationClip c, string nombre) { this [nombre].clip = c; }
		public AnimationClip GetClip (string nombre) { return estados.ContainsKey (nombre) ? estados [nombre].clip : null; }
		public int GetClipCount () { return estados.Count; }
		public bool Play () { return Play (clip != null ? clip.name : actual); }
		public bool Play (string nombre) { return Play (nombre, PlayMode.StopSameLayer); }
		public bool Play (string nombre, PlayMode modo)
		{
			if (nombre == null) return false;
			actual = nombre; inicio = Time.time; played.Add (nombre);
			AnimationState s = this [nombre];
			s.enabled = true; s.time = 0;
			return true;
		}
		/// <summary>
		/// Cross-fades play at once with no fade, and the fade time and play mode are ignored,
		/// whereas Unity blends the weights over that time.
		/// </summary>
		public void CrossFade (string nombre) { Play (nombre); }
		public void CrossFade (string nombre, float t) { Play (nombre); }
		public void CrossFade (string nombre, float t, PlayMode m) { Play (nombre); }
		/// <summary>
		/// Queued clips start at once here instead of after the current clip ends, as they do in
		/// Unity.
		/// </summary>
		public AnimationState PlayQueued (string nombre) { Play (nombre); return this [nombre]; }
		public AnimationState PlayQueued (string nombre, QueueMode q) { return PlayQueued (nombre); }
		public AnimationState CrossFadeQueued (string nombre) { return PlayQueued (nombre); }
		public void Blend (string nombre) { this [nombre].enabled = true; }
		public void Blend (string nombre, float w) { this [nombre].weight = w; }
		public void Blend (string nombre, float w, float t) { this [nombre].weight = w; }
		/// <summary>
		/// Stop only forgets the current clip; Unity's Stop also rewinds and disables the states.
		/// </summary>
		public void Stop () { actual = null; }
		public void Stop (string nombre) { if (actual == nombre) actual = null; }
		public void Rewind (string nombre) { this [nombre].time = 0; }
		public void Sample () { }
		public bool isPlaying { get { return actual != null && (this [actual].wrapMode == WrapMode.Loop || wrapMode == WrapMode.Loop || Time.time - inicio < this [actual].length / Math.Max (Math.Abs (this [actual].speed), 0.0001f)); } }
		public bool IsPlaying (string nombre) { return actual == nombre && isPlaying; }
		public IEnumerator GetEnumerator () { return estados.Values.ToList ().GetEnumerator (); }
		internal override void AfterClone (Dictionary<Object, Object> mapa)
		{
			estados = estados.ToDictionary (e => e.Key, e => new AnimationState { name = e.Value.name, clip = e.Value.clip, speed = e.Value.speed, wrapMode = e.Value.wrapMode, layer = e.Value.layer });
			played = new List<string> ();
		}
	}

	public class AudioClip : Object
	{
		public float length = 1f;
		public AudioClip () { name = "AudioClip"; }
	}
	public class AudioListener : Behaviour { public static float volume = 1f; public static bool pause; }

	/// <summary>Keeps the clip, volume and what was played.</summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f, pitch = 1f, time;
		public bool loop, mute, playOnAwake;
		public List<AudioClip> played = new List<AudioClip> ();
		float inicio = -1;
		public bool isPlaying { get { return inicio >= 0 && (loop || Time.time - inicio < (clip != null ? clip.length : 0f)); } }
		public void Play () { inicio = Time.time; played.Add (clip); }
		/// <summary>
		/// The delay is ignored and the clip starts at once.
		/// </summary>
		public void Play (ulong retraso) { Play (); }
		public void Stop () { inicio = -1; }
		/// <summary>
		/// Pause forgets the start time as Stop does, so a later Play starts from zero instead of
		/// resuming as it would in Unity.
		/// </summary>
		public void Pause () { inicio = -1; }
		public void PlayOneShot (AudioClip c) { played.Add (c); }
		public void PlayOneShot (AudioClip c, float v) { played.Add (c); }
		/// <summary>
		/// Nothing is played or recorded here; Unity makes a temporary object that plays the clip
		/// at that point.
		/// </summary>
		public static void PlayClipAtPoint (AudioClip c, Vector3 p) { }
		internal override void AfterClone (Dictionary<Object, Object> mapa) { played = new List<AudioClip> (); }
	}

	public class ParticleSystem : Component
	{
		public bool loop = true, playOnAwake = true, enableEmission = true;
		public float emissionRate = 10f, startSpeed, startSize = 1f, startLifetime = 1f;
		public Color startColor = Color.white;
		public bool isPlaying { get; private set; }
		public int emitted;
		public void Play () { isPlaying = true; }
		public void Play (bool hijos) { Play (); }
		public void Stop () { isPlaying = false; }
		public void Stop (bool hijos) { Stop (); }
		public void Pause () { isPlaying = false; }
		public void Clear () { }
		public void Emit (int n) { emitted += n; }
		/// <summary>
		/// IsAlive follows isPlaying only; in Unity a stopped system stays alive while its
		/// particles last.
		/// </summary>
		public bool IsAlive () { return isPlaying; }
	}
	public class ParticleEmitter : Component
	{
		public bool emit = true, enabled = true;
		public float minSize, maxSize, minEnergy, maxEnergy, minEmission, maxEmission;
		public int emitted;
		public void Emit () { emitted++; }
		public void Emit (int n) { emitted += n; }
		public void ClearParticles () { }
	}
	public class ParticleAnimator : Component { public bool autodestruct; }

	public class Collider : Component
	{
		public bool enabled = true, isTrigger;
		/// <summary>
		/// The box comes from the transform's position and scale whatever the shape, center or
		/// size, whereas Unity gives the world box of the collider's own shape.
		/// </summary>
		public Bounds bounds { get { return new Bounds (transform.position, transform.lossyScale); } }
	}
	public class BoxCollider : Collider { public Vector3 center, size = Vector3.one; }
	public class SphereCollider : Collider { public Vector3 center; public float radius = 0.5f; }
	public class CapsuleCollider : Collider { public Vector3 center; public float radius = 0.5f, height = 2f; public int direction = 1; }
	public class MeshCollider : Collider { public Mesh sharedMesh; }

	public struct Bounds
	{
		public Vector3 center, size;
		public Bounds (Vector3 c, Vector3 s) { center = c; size = s; }
		public Vector3 extents { get { return size * 0.5f; } }
		public Vector3 min { get { return center - extents; } }
		public Vector3 max { get { return center + extents; } }
	}

	/// <summary>Keeps velocity and forces; no physics engine moves it.</summary>
	public class Rigidbody : Component
	{
		public Vector3 velocity, angularVelocity;
		public bool isKinematic, useGravity = true, detectCollisions = true;
		public float mass = 1f, drag, angularDrag;
		public RigidbodyConstraints constraints;
		public CollisionDetectionMode collisionDetectionMode;
		public void AddForce (Vector3 f) { velocity += f / mass * Time.fixedDeltaTime; }
		/// <summary>
		/// Velocity changes at once and nothing moves the body by it, whereas Unity applies forces
		/// during its physics step.
		/// </summary>
		public void AddForce (Vector3 f, ForceMode m) { velocity += m == ForceMode.VelocityChange || m == ForceMode.Impulse ? f / (m == ForceMode.Impulse ? mass : 1f) : f / mass * Time.fixedDeltaTime; }
		public void AddForce (float x, float y, float z) { AddForce (new Vector3 (x, y, z)); }
		public void AddTorque (Vector3 t) { }
		public void MovePosition (Vector3 p) { transform.position = p; }
		public void Sleep () { velocity = Vector3.zero; }
		public void WakeUp () { }
	}

	/// <summary>Move moves the transform; isGrounded is what the host sets (no physics).</summary>
	public class CharacterController : Collider
	{
		public bool isGrounded;
		public float height = 2f, radius = 0.5f, slopeLimit = 45f, stepOffset = 0.3f;
		public Vector3 center, velocity;
		public CollisionFlags Move (Vector3 d)
		{
			// Move passes through everything and never reports a hit, whereas Unity's controller
			// stops and slides against colliders.
			transform.position += d;
			velocity = Time.deltaTime > 0 ? d / Time.deltaTime : Vector3.zero;
			return CollisionFlags.None;
		}
		/// <summary>
		/// SimpleMove here moves along y as well and adds no gravity; Unity's ignores the y speed
		/// and applies gravity.
		/// </summary>
		public bool SimpleMove (Vector3 v) { Move (v * Time.deltaTime); return isGrounded; }
	}

	public class Collision
	{
		public GameObject gameObject;
		public Collider collider { get { return gameObject.collider; } }
		public Transform transform { get { return gameObject.transform; } }
		public Rigidbody rigidbody { get { return gameObject.rigidbody; } }
		public Vector3 relativeVelocity;
	}
	public class ControllerColliderHit
	{
		public CharacterController controller;
		public Collider collider;
		public Vector3 point, normal, moveDirection;
		public float moveLength;
		public GameObject gameObject { get { return collider.gameObject; } }
		public Transform transform { get { return collider.transform; } }
		public Rigidbody rigidbody { get { return collider.rigidbody; } }
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f, orthographicSize = 5f, nearClipPlane = 0.3f, farClipPlane = 1000f, depth, aspect = 1.5f;
		public bool orthographic;
		public Color backgroundColor;
		public int cullingMask = -1;
		public Rect rect = new Rect (0, 0, 1, 1);
		public static Camera main { get { return Host.FindObjects (typeof(Camera), false).Cast<Camera> ().FirstOrDefault (c => c.CompareTag ("MainCamera")); } }
		/// <summary>
		/// current always returns main here; in Unity it is the camera that is rendering at that
		/// moment.
		/// </summary>
		public static Camera current { get { return main; } }
		public static Camera[] allCameras { get { return Host.FindObjects (typeof(Camera), false).Cast<Camera> ().ToArray (); } }
		// A plain orthographic mapping: a screen pixel is 2*orthographicSize/Screen.height units.
		float Escala { get { return 2f * orthographicSize / Screen.height; } }
		/// <summary>
		/// The mapping ignores rotation, fieldOfView and the orthographic flag, so a perspective
		/// camera gets the same flat result; Unity projects through the camera's full matrices.
		/// </summary>
		public Vector3 ScreenToWorldPoint (Vector3 p)
		{
			return transform.position + new Vector3 ((p.x - Screen.width / 2f) * Escala, (p.y - Screen.height / 2f) * Escala, p.z);
		}
		public Vector3 WorldToScreenPoint (Vector3 p)
		{
			Vector3 d = p - transform.position;
			return new Vector3 (d.x / Escala + Screen.width / 2f, d.y / Escala + Screen.height / 2f, d.z);
		}
		public Vector3 ScreenToViewportPoint (Vector3 p) { return new Vector3 (p.x / Screen.width, p.y / Screen.height, p.z); }
		public Vector3 WorldToViewportPoint (Vector3 p) { return ScreenToViewportPoint (WorldToScreenPoint (p)); }
		public Vector3 ViewportToWorldPoint (Vector3 p) { return ScreenToWorldPoint (new Vector3 (p.x * Screen.width, p.y * Screen.height, p.z)); }
		public Ray ScreenPointToRay (Vector3 p) { return new Ray (ScreenToWorldPoint (p), transform.forward); }
	}

	public class Light : Behaviour { public float intensity = 1f; public Color color = Color.white; }

	/// <summary>Draws nothing; keeps what OnGUI drew in the last frame (labels, button texts) and
	/// the buttons the host pressed, which return true in the next frame.</summary>
	public static class GUI
	{
		public static Color color = Color.white;
		public static int depth;
		/// <summary>The text of every label drawn (GUI and GUILayout) in the last frame, in order.</summary>
		public static readonly List<string> labels = new List<string> ();
		/// <summary>The text of every button drawn in the last frame, in order.</summary>
		public static readonly List<string> buttons = new List<string> ();
		static readonly List<string> pulsados = new List<string> (), pulsando = new List<string> ();
		/// <summary>Host: the player presses the button with that text; it returns true in the next frame.</summary>
		public static void Press (string texto) { pulsados.Add (texto); }
		// Before the frame's OnGUI calls: the last frame's drawing goes, this frame's presses come in.
		internal static void EmpezarFrame ()
		{
			labels.Clear (); buttons.Clear (); pulsando.Clear ();
			pulsando.AddRange (pulsados); pulsados.Clear ();
		}
		internal static void Reiniciar () { EmpezarFrame (); pulsando.Clear (); }
		internal static bool Boton (string t) { buttons.Add (t); return pulsando.Contains (t); }
		public static void Label (Rect r, string t) { labels.Add (t); }
		public static void Label (Rect r, string t, GUIStyle s) { labels.Add (t); }
		public static bool Button (Rect r, string t) { return Boton (t); }
		public static void DrawTexture (Rect r, Texture t) { }
		public static void Box (Rect r, string t) { }
	}
	public class GUIStyle { public int fontSize; public Color normalTextColor; }
	public static class GUILayout
	{
		public static void Label (string t, params GUILayoutOption[] o) { GUI.labels.Add (t); }
		public static bool Button (string t, params GUILayoutOption[] o) { return GUI.Boton (t); }
		public static void BeginArea (Rect r) { }
		public static void EndArea () { }
		public static void BeginHorizontal () { }
		public static void EndHorizontal () { }
		public static void BeginVertical () { }
		public static void EndVertical () { }
		public static void Space (float p) { }
	}
	public sealed class GUILayoutOption { }
	public class GUIText : Behaviour { public string text; }
	public class GUITexture : Behaviour { public Texture texture; public Color color; }
}
