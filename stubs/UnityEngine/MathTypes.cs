// Stand-in for Unity 4's maths types (Vector2, Vector3, Quaternion, Matrix4x4, Color, Color32,
// Mathf, Rect, Ray): the plain arithmetic that the game uses.
using System;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;
		public Vector2 (float x, float y) { this.x = x; this.y = y; }
		public static Vector2 zero { get { return new Vector2 (0, 0); } }
		public static Vector2 one { get { return new Vector2 (1, 1); } }
		public float magnitude { get { return (float)Math.Sqrt (x * x + y * y); } }
		public float sqrMagnitude { get { return x * x + y * y; } }
		public Vector2 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : zero; } }
		public static float Distance (Vector2 a, Vector2 b) { return (a - b).magnitude; }
		public static Vector2 Lerp (Vector2 a, Vector2 b, float t) { t = Mathf.Clamp01 (t); return a + (b - a) * t; }
		public static Vector2 operator + (Vector2 a, Vector2 b) { return new Vector2 (a.x + b.x, a.y + b.y); }
		public static Vector2 operator - (Vector2 a, Vector2 b) { return new Vector2 (a.x - b.x, a.y - b.y); }
		public static Vector2 operator - (Vector2 a) { return new Vector2 (-a.x, -a.y); }
		public static Vector2 operator * (Vector2 a, float d) { return new Vector2 (a.x * d, a.y * d); }
		public static Vector2 operator * (float d, Vector2 a) { return new Vector2 (a.x * d, a.y * d); }
		public static Vector2 operator / (Vector2 a, float d) { return new Vector2 (a.x / d, a.y / d); }
		/// <summary>
		/// Equality holds when the squared distance is below 1e-9, here and in Vector3. That is a
		/// looser tolerance than Unity's 1e-10.
		/// </summary>
		public static bool operator == (Vector2 a, Vector2 b) { return (a - b).sqrMagnitude < 1e-9f; }
		public static bool operator != (Vector2 a, Vector2 b) { return !(a == b); }
		public static implicit operator Vector3 (Vector2 v) { return new Vector3 (v.x, v.y, 0); }
		public static implicit operator Vector2 (Vector3 v) { return new Vector2 (v.x, v.y); }
		public override bool Equals (object o) { return o is Vector2 && this == (Vector2)o; }
		public override int GetHashCode () { return x.GetHashCode () ^ (y.GetHashCode () << 2); }
		public override string ToString () { return string.Format ("({0:F1}, {1:F1})", x, y); }
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3 (float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public Vector3 (float x, float y) { this.x = x; this.y = y; this.z = 0; }
		/// <summary>
		/// Any index other than 0 or 1 reads and writes z. Unity throws IndexOutOfRangeException
		/// for such an index.
		/// </summary>
		public float this [int i] {
			get { return i == 0 ? x : i == 1 ? y : z; }
			set { if (i == 0) x = value; else if (i == 1) y = value; else z = value; }
		}
		public static Vector3 zero { get { return new Vector3 (0, 0, 0); } }
		public static Vector3 one { get { return new Vector3 (1, 1, 1); } }
		public static Vector3 up { get { return new Vector3 (0, 1, 0); } }
		public static Vector3 down { get { return new Vector3 (0, -1, 0); } }
		public static Vector3 right { get { return new Vector3 (1, 0, 0); } }
		public static Vector3 left { get { return new Vector3 (-1, 0, 0); } }
		public static Vector3 forward { get { return new Vector3 (0, 0, 1); } }
		public static Vector3 back { get { return new Vector3 (0, 0, -1); } }
		public float magnitude { get { return (float)Math.Sqrt (x * x + y * y + z * z); } }
		public float sqrMagnitude { get { return x * x + y * y + z * z; } }
		public Vector3 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : zero; } }
		public void Normalize () { this = normalized; }
		public void Set (float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static float Distance (Vector3 a, Vector3 b) { return (a - b).magnitude; }
		public static float Dot (Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }
		public static Vector3 Cross (Vector3 a, Vector3 b) { return new Vector3 (a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x); }
		public static Vector3 Scale (Vector3 a, Vector3 b) { return new Vector3 (a.x * b.x, a.y * b.y, a.z * b.z); }
		public static Vector3 Lerp (Vector3 a, Vector3 b, float t) { t = Mathf.Clamp01 (t); return a + (b - a) * t; }
		/// <summary>
		/// Unity's Slerp turns direction and length along an arc. Here Slerp is the same
		/// straight-line, clamped Lerp.
		/// </summary>
		public static Vector3 Slerp (Vector3 a, Vector3 b, float t) { return Lerp (a, b, t); }
		public static Vector3 MoveTowards (Vector3 a, Vector3 b, float d)
		{
			Vector3 v = b - a; float m = v.magnitude;
			return (m <= d || m == 0) ? b : a + v / m * d;
		}
		public static Vector3 operator + (Vector3 a, Vector3 b) { return new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator - (Vector3 a, Vector3 b) { return new Vector3 (a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator - (Vector3 a) { return new Vector3 (-a.x, -a.y, -a.z); }
		public static Vector3 operator * (Vector3 a, float d) { return new Vector3 (a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator * (float d, Vector3 a) { return new Vector3 (a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator / (Vector3 a, float d) { return new Vector3 (a.x / d, a.y / d, a.z / d); }
		public static bool operator == (Vector3 a, Vector3 b) { return (a - b).sqrMagnitude < 1e-9f; }
		public static bool operator != (Vector3 a, Vector3 b) { return !(a == b); }
		public override bool Equals (object o) { return o is Vector3 && this == (Vector3)o; }
		public override int GetHashCode () { return x.GetHashCode () ^ (y.GetHashCode () << 2) ^ (z.GetHashCode () >> 2); }
		public override string ToString () { return string.Format ("({0:F1}, {1:F1}, {2:F1})", x, y, z); }
	}

	public struct Quaternion
	{
		public float x, y, z, w;
		public Quaternion (float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
		public static Quaternion identity { get { return new Quaternion (0, 0, 0, 1); } }
		public static Quaternion operator * (Quaternion a, Quaternion b)
		{
			return new Quaternion (
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
				a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}
		public static Vector3 operator * (Quaternion q, Vector3 v)
		{
			Vector3 u = new Vector3 (q.x, q.y, q.z);
			Vector3 t = 2f * Vector3.Cross (u, v);
			return v + q.w * t + Vector3.Cross (u, t);
		}
		public static bool operator == (Quaternion a, Quaternion b) { return Math.Abs (Dot (a, b)) > 0.999999f; }
		public static bool operator != (Quaternion a, Quaternion b) { return !(a == b); }
		public static float Dot (Quaternion a, Quaternion b) { return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w; }
		public static Quaternion Inverse (Quaternion q) { return new Quaternion (-q.x, -q.y, -q.z, q.w); }
		public static Quaternion AngleAxis (float angle, Vector3 axis)
		{
			axis = axis.normalized; float h = angle * Mathf.Deg2Rad * 0.5f; float s = (float)Math.Sin (h);
			return new Quaternion (axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos (h));
		}
		// Unity order: z, then x, then y.
		public static Quaternion Euler (float x, float y, float z)
		{
			return AngleAxis (y, Vector3.up) * AngleAxis (x, Vector3.right) * AngleAxis (z, Vector3.forward);
		}
		public static Quaternion Euler (Vector3 e) { return Euler (e.x, e.y, e.z); }
		public Vector3 eulerAngles {
			get {
				float sinx = 2f * (w * x - y * z);
				float ex = Math.Abs (sinx) >= 1f ? Math.Sign (sinx) * 90f : (float)Math.Asin (sinx) * Mathf.Rad2Deg;
				float ey = (float)Math.Atan2 (2f * (w * y + x * z), 1f - 2f * (x * x + y * y)) * Mathf.Rad2Deg;
				float ez = (float)Math.Atan2 (2f * (w * z + x * y), 1f - 2f * (x * x + z * z)) * Mathf.Rad2Deg;
				return new Vector3 (Mathf.Repeat (ex, 360f), Mathf.Repeat (ey, 360f), Mathf.Repeat (ez, 360f));
			}
			set { this = Euler (value); }
		}
		/// <summary>
		/// Unity's Slerp turns along the great arc at a steady angular speed. This one first flips
		/// b into a's hemisphere, then blends the four components linearly and normalizes. The
		/// result ends at the same points, but the speed of turning varies with t.
		/// </summary>
		public static Quaternion Slerp (Quaternion a, Quaternion b, float t)
		{
			t = Mathf.Clamp01 (t); float d = Dot (a, b);
			if (d < 0) { b = new Quaternion (-b.x, -b.y, -b.z, -b.w); d = -d; }
			Quaternion r = new Quaternion (a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t, a.w + (b.w - a.w) * t);
			float m = (float)Math.Sqrt (Dot (r, r));
			return new Quaternion (r.x / m, r.y / m, r.z / m, r.w / m);
		}
		public static Quaternion Lerp (Quaternion a, Quaternion b, float t) { return Slerp (a, b, t); }
		public override bool Equals (object o) { return o is Quaternion && this == (Quaternion)o; }
		public override int GetHashCode () { return x.GetHashCode () ^ y.GetHashCode () ^ z.GetHashCode () ^ w.GetHashCode (); }
		public override string ToString () { return string.Format ("({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w); }
	}

	public struct Matrix4x4
	{
		/// <summary>
		/// In Unity, new Matrix4x4() is all zeros. Here the array is made lazily as the identity,
		/// so identity and any default matrix read as the identity. The array is a reference: once
		/// it exists, a copy of the struct shares it, and writing through one copy changes the
		/// other. Unity's Matrix4x4 holds its sixteen values in the struct itself.
		/// </summary>
		float[] m; // row-major 4x4
		float[] M { get { if (m == null) m = new float[16] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 }; return m; } }
		public float this [int row, int col] { get { return M [row * 4 + col]; } set { M [row * 4 + col] = value; } }
		public static Matrix4x4 identity { get { return new Matrix4x4 (); } }
		public static Matrix4x4 TRS (Vector3 pos, Quaternion q, Vector3 s)
		{
			Matrix4x4 r = new Matrix4x4 ();
			Vector3 cx = q * new Vector3 (s.x, 0, 0), cy = q * new Vector3 (0, s.y, 0), cz = q * new Vector3 (0, 0, s.z);
			for (int i = 0; i < 3; i++) { r [i, 0] = cx [i]; r [i, 1] = cy [i]; r [i, 2] = cz [i]; r [i, 3] = pos [i]; }
			return r;
		}
		public static Matrix4x4 operator * (Matrix4x4 a, Matrix4x4 b)
		{
			Matrix4x4 r = new Matrix4x4 ();
			for (int i = 0; i < 4; i++)
				for (int j = 0; j < 4; j++) {
					float s = 0;
					for (int k = 0; k < 4; k++) s += a [i, k] * b [k, j];
					r [i, j] = s;
				}
			return r;
		}
		public Vector3 MultiplyPoint3x4 (Vector3 p)
		{
			return new Vector3 (this [0, 0] * p.x + this [0, 1] * p.y + this [0, 2] * p.z + this [0, 3],
				this [1, 0] * p.x + this [1, 1] * p.y + this [1, 2] * p.z + this [1, 3],
				this [2, 0] * p.x + this [2, 1] * p.y + this [2, 2] * p.z + this [2, 3]);
		}
		/// <summary>
		/// Unity's MultiplyPoint divides by the projective w taken from the bottom row. Here that
		/// row is ignored, as in MultiplyPoint3x4.
		/// </summary>
		public Vector3 MultiplyPoint (Vector3 p) { return MultiplyPoint3x4 (p); }
		public Vector3 MultiplyVector (Vector3 p) { return MultiplyPoint3x4 (p) - MultiplyPoint3x4 (Vector3.zero); }
		// Inverse of an affine matrix (upper 3x3 by cofactors, then the translation).
		public Matrix4x4 inverse {
			get {
				float a = this [0, 0], b = this [0, 1], c = this [0, 2], d = this [1, 0], e = this [1, 1], f = this [1, 2], g = this [2, 0], h = this [2, 1], k = this [2, 2];
				float det = a * (e * k - f * h) - b * (d * k - f * g) + c * (d * h - e * g);
				Matrix4x4 r = new Matrix4x4 ();
				// The bottom row is taken as 0, 0, 0, 1, unlike Unity's full 4x4 inverse. A
				// determinant smaller than 1e-12 in size returns r untouched, which reads as the
				// identity.
				if (Math.Abs (det) < 1e-12f) return r;
				float id = 1f / det;
				r [0, 0] = (e * k - f * h) * id; r [0, 1] = (c * h - b * k) * id; r [0, 2] = (b * f - c * e) * id;
				r [1, 0] = (f * g - d * k) * id; r [1, 1] = (a * k - c * g) * id; r [1, 2] = (c * d - a * f) * id;
				r [2, 0] = (d * h - e * g) * id; r [2, 1] = (b * g - a * h) * id; r [2, 2] = (a * e - b * d) * id;
				Vector3 t = r.MultiplyVector (new Vector3 (this [0, 3], this [1, 3], this [2, 3]));
				r [0, 3] = -t.x; r [1, 3] = -t.y; r [2, 3] = -t.z;
				return r;
			}
		}
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color (float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public Color (float r, float g, float b) : this (r, g, b, 1f) { }
		public static Color white { get { return new Color (1, 1, 1, 1); } }
		public static Color black { get { return new Color (0, 0, 0, 1); } }
		public static Color red { get { return new Color (1, 0, 0, 1); } }
		public static Color green { get { return new Color (0, 1, 0, 1); } }
		public static Color blue { get { return new Color (0, 0, 1, 1); } }
		public static Color yellow { get { return new Color (1, 0.92f, 0.016f, 1); } }
		public static Color gray { get { return new Color (0.5f, 0.5f, 0.5f, 1); } }
		public static Color grey { get { return gray; } }
		public static Color clear { get { return new Color (0, 0, 0, 0); } }
		public static Color Lerp (Color x, Color y, float t)
		{
			t = Mathf.Clamp01 (t);
			return new Color (x.r + (y.r - x.r) * t, x.g + (y.g - x.g) * t, x.b + (y.b - x.b) * t, x.a + (y.a - x.a) * t);
		}
		public static Color operator * (Color c, float d) { return new Color (c.r * d, c.g * d, c.b * d, c.a * d); }
		public static bool operator == (Color x, Color y) { return x.r == y.r && x.g == y.g && x.b == y.b && x.a == y.a; }
		public static bool operator != (Color x, Color y) { return !(x == y); }
		public static implicit operator Color (Color32 c) { return new Color (c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f); }
		public override bool Equals (object o) { return o is Color && this == (Color)o; }
		public override int GetHashCode () { return r.GetHashCode () ^ g.GetHashCode () ^ b.GetHashCode () ^ a.GetHashCode (); }
		public override string ToString () { return string.Format ("RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a); }
	}

	public struct Color32
	{
		public byte r, g, b, a;
		public Color32 (byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static Color32 Lerp (Color32 a, Color32 b, float t) { return Color.Lerp (a, b, t); }
		public static implicit operator Color32 (Color c)
		{
			return new Color32 ((byte)Mathf.Round (Mathf.Clamp01 (c.r) * 255), (byte)Mathf.Round (Mathf.Clamp01 (c.g) * 255),
				(byte)Mathf.Round (Mathf.Clamp01 (c.b) * 255), (byte)Mathf.Round (Mathf.Clamp01 (c.a) * 255));
		}
	}

	public struct Rect
	{
		public float x, y, width, height;
		public Rect (float x, float y, float w, float h) { this.x = x; this.y = y; width = w; height = h; }
		public float xMin { get { return x; } }
		public float yMin { get { return y; } }
		public float xMax { get { return x + width; } }
		public float yMax { get { return y + height; } }
		public bool Contains (Vector2 p) { return p.x >= x && p.x < x + width && p.y >= y && p.y < y + height; }
		public bool Contains (Vector3 p) { return Contains ((Vector2)p); }
	}

	public struct Ray
	{
		public Vector3 origin, direction;
		public Ray (Vector3 o, Vector3 d) { origin = o; direction = d.normalized; }
		public Vector3 GetPoint (float d) { return origin + direction * d; }
	}

	public static class Mathf
	{
		public const float PI = (float)Math.PI;
		public const float Deg2Rad = PI / 180f;
		public const float Rad2Deg = 180f / PI;
		public const float Infinity = float.PositiveInfinity;
		public const float Epsilon = float.Epsilon;
		public static float Abs (float f) { return Math.Abs (f); }
		public static int Abs (int f) { return Math.Abs (f); }
		public static float Min (float a, float b) { return a < b ? a : b; }
		public static int Min (int a, int b) { return a < b ? a : b; }
		public static float Max (float a, float b) { return a > b ? a : b; }
		public static int Max (int a, int b) { return a > b ? a : b; }
		public static float Clamp (float v, float min, float max) { return v < min ? min : v > max ? max : v; }
		public static int Clamp (int v, int min, int max) { return v < min ? min : v > max ? max : v; }
		public static float Clamp01 (float v) { return Clamp (v, 0f, 1f); }
		public static float Lerp (float a, float b, float t) { return a + (b - a) * Clamp01 (t); }
		public static float Round (float f) { return (float)Math.Round (f, MidpointRounding.ToEven); }
		public static int RoundToInt (float f) { return (int)Math.Round (f, MidpointRounding.ToEven); }
		public static float Floor (float f) { return (float)Math.Floor (f); }
		public static int FloorToInt (float f) { return (int)Math.Floor (f); }
		public static float Ceil (float f) { return (float)Math.Ceiling (f); }
		public static int CeilToInt (float f) { return (int)Math.Ceiling (f); }
		public static float Sqrt (float f) { return (float)Math.Sqrt (f); }
		public static float Pow (float f, float p) { return (float)Math.Pow (f, p); }
		public static float Log (float f) { return (float)Math.Log (f); }
		public static float Log (float f, float p) { return (float)Math.Log (f, p); }
		public static float Sin (float f) { return (float)Math.Sin (f); }
		public static float Cos (float f) { return (float)Math.Cos (f); }
		public static float Atan2 (float y, float x) { return (float)Math.Atan2 (y, x); }
		public static float Sign (float f) { return f >= 0f ? 1f : -1f; }
		public static float Repeat (float t, float length) { return t - Floor (t / length) * length; }
		public static float PingPong (float t, float length) { t = Repeat (t, length * 2f); return length - Abs (t - length); }
		public static float MoveTowards (float a, float b, float d) { return Abs (b - a) <= d ? b : a + Sign (b - a) * d; }
		/// <summary>
		/// Unity's floor for the tolerance is Mathf.Epsilon * 8, but here it is 1e-6. So 0 and 1e-7
		/// count as equal here (1e-7 &lt; 1e-6), while Unity calls them different.
		/// </summary>
		public static bool Approximately (float a, float b) { return Abs (b - a) < Max (1e-6f * Max (Abs (a), Abs (b)), 1e-6f); }
	}
}
