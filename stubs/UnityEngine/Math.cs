// Stand-in for the Unity engine (UnityEngine): vectors, quaternions, colours, rects and Mathf,
// written for running the app's scripts outside Unity.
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

		public static Vector2 operator + (Vector2 a, Vector2 b) { return new Vector2 (a.x + b.x, a.y + b.y); }
		public static Vector2 operator - (Vector2 a, Vector2 b) { return new Vector2 (a.x - b.x, a.y - b.y); }
		public static Vector2 operator - (Vector2 a) { return new Vector2 (-a.x, -a.y); }
		public static Vector2 operator * (Vector2 a, float d) { return new Vector2 (a.x * d, a.y * d); }
		public static Vector2 operator / (Vector2 a, float d) { return new Vector2 (a.x / d, a.y / d); }
		/// <summary>
		/// Components are compared exactly here, so vectors that differ only by float rounding are
		/// unequal; Unity's Vector2 == counts two vectors as equal when the squared length of their
		/// difference is below 1e-10.
		/// </summary>
		public static bool operator == (Vector2 a, Vector2 b) { return a.x == b.x && a.y == b.y; }
		public static bool operator != (Vector2 a, Vector2 b) { return !(a == b); }
		public static implicit operator Vector3 (Vector2 v) { return new Vector3 (v.x, v.y, 0); }
		public static implicit operator Vector2 (Vector3 v) { return new Vector2 (v.x, v.y); }
		public static Vector2 Scale (Vector2 a, Vector2 b) { return new Vector2 (a.x * b.x, a.y * b.y); }

		public override bool Equals (object o) { return o is Vector2 && this == (Vector2)o; }
		public override int GetHashCode () { return x.GetHashCode () ^ (y.GetHashCode () << 2); }
		public override string ToString () { return string.Format (System.Globalization.CultureInfo.InvariantCulture, "({0:0.##}, {1:0.##})", x, y); }
	}

	public struct Vector3
	{
		public float x, y, z;

		public Vector3 (float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

		public static Vector3 zero { get { return new Vector3 (0, 0, 0); } }
		public static Vector3 one { get { return new Vector3 (1, 1, 1); } }
		public static Vector3 forward { get { return new Vector3 (0, 0, 1); } }
		public static Vector3 up { get { return new Vector3 (0, 1, 0); } }
		public static Vector3 right { get { return new Vector3 (1, 0, 0); } }
		public float magnitude { get { return (float)Math.Sqrt (x * x + y * y + z * z); } }
		public Vector3 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : zero; } }

		public static Vector3 operator + (Vector3 a, Vector3 b) { return new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator - (Vector3 a, Vector3 b) { return new Vector3 (a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator - (Vector3 a) { return new Vector3 (-a.x, -a.y, -a.z); }
		public static Vector3 operator * (Vector3 a, float d) { return new Vector3 (a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator * (float d, Vector3 a) { return a * d; }
		public static Vector3 operator / (Vector3 a, float d) { return new Vector3 (a.x / d, a.y / d, a.z / d); }
		public static bool operator == (Vector3 a, Vector3 b) { return (a - b).magnitude < 1e-5f; }
		public static bool operator != (Vector3 a, Vector3 b) { return !(a == b); }
		public static Vector3 Scale (Vector3 a, Vector3 b) { return new Vector3 (a.x * b.x, a.y * b.y, a.z * b.z); }

		public override bool Equals (object o) { return o is Vector3 && this == (Vector3)o; }
		public override int GetHashCode () { return x.GetHashCode () ^ (y.GetHashCode () << 2) ^ (z.GetHashCode () >> 2); }
		public override string ToString () { return string.Format (System.Globalization.CultureInfo.InvariantCulture, "({0:0.##}, {1:0.##}, {2:0.##})", x, y, z); }
	}

	public struct Quaternion
	{
		public float x, y, z, w;

		public Quaternion (float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

		public static Quaternion identity { get { return new Quaternion (0, 0, 0, 1); } }

		/// <summary>Rotation by z, then x, then y degrees, as Unity composes Euler angles.</summary>
		public static Quaternion Euler (Vector3 e)
		{
			return AngleAxis (e.y, Vector3.up) * AngleAxis (e.x, Vector3.right) * AngleAxis (e.z, Vector3.forward);
		}

		public static Quaternion Euler (float x, float y, float z) { return Euler (new Vector3 (x, y, z)); }

		public static Quaternion AngleAxis (float angle, Vector3 axis)
		{
			Vector3 n = axis.normalized;
			double half = angle * Math.PI / 360.0;
			float s = (float)Math.Sin (half);
			return new Quaternion (n.x * s, n.y * s, n.z * s, (float)Math.Cos (half));
		}

		public static Quaternion Inverse (Quaternion q) { return new Quaternion (-q.x, -q.y, -q.z, q.w); }

		public static float Dot (Quaternion a, Quaternion b) { return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w; }

		public static float Angle (Quaternion a, Quaternion b)
		{
			float d = Math.Min (Math.Abs (Dot (a, b)), 1f);
			return d > 0.999999f ? 0f : (float)(Math.Acos (d) * 2.0 * 180.0 / Math.PI);
		}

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
			Quaternion r = q * new Quaternion (v.x, v.y, v.z, 0) * Inverse (q);
			return new Vector3 (r.x, r.y, r.z);
		}

		public static bool operator == (Quaternion a, Quaternion b) { return Dot (a, b) > 0.999999f; }
		public static bool operator != (Quaternion a, Quaternion b) { return !(a == b); }
		public override bool Equals (object o) { return o is Quaternion && this == (Quaternion)o; }
		public override int GetHashCode () { return x.GetHashCode () ^ y.GetHashCode () ^ z.GetHashCode () ^ w.GetHashCode (); }
		public override string ToString () { return string.Format (System.Globalization.CultureInfo.InvariantCulture, "({0:0.###}, {1:0.###}, {2:0.###}, {3:0.###})", x, y, z, w); }
	}

	public struct Color
	{
		public float r, g, b, a;

		public Color (float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public Color (float r, float g, float b) : this (r, g, b, 1f) { }

		public static Color white { get { return new Color (1, 1, 1, 1); } }
		public static Color black { get { return new Color (0, 0, 0, 1); } }
		public static Color clear { get { return new Color (0, 0, 0, 0); } }

		/// <summary>
		/// Channels are compared exactly here, unlike Unity, whose Color == compares the colours as
		/// Vector4s and so allows a difference of about 1e-5.
		/// </summary>
		public static bool operator == (Color x, Color y) { return x.r == y.r && x.g == y.g && x.b == y.b && x.a == y.a; }
		public static bool operator != (Color x, Color y) { return !(x == y); }
		public override bool Equals (object o) { return o is Color && this == (Color)o; }
		public override int GetHashCode () { return r.GetHashCode () ^ g.GetHashCode () ^ b.GetHashCode () ^ a.GetHashCode (); }
		public override string ToString () { return string.Format (System.Globalization.CultureInfo.InvariantCulture, "RGBA({0:0.###}, {1:0.###}, {2:0.###}, {3:0.###})", r, g, b, a); }
	}

	public struct Color32
	{
		public byte r, g, b, a;

		public Color32 (byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }

		public static implicit operator Color (Color32 c) { return new Color (c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f); }
		public static implicit operator Color32 (Color c)
		{
			return new Color32 ((byte)Mathf.Round (Mathf.Clamp01 (c.r) * 255), (byte)Mathf.Round (Mathf.Clamp01 (c.g) * 255), (byte)Mathf.Round (Mathf.Clamp01 (c.b) * 255), (byte)Mathf.Round (Mathf.Clamp01 (c.a) * 255));
		}
	}

	public struct Rect
	{
		public float x, y, width, height;

		public Rect (float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }

		public Vector2 position { get { return new Vector2 (x, y); } }
		public Vector2 size { get { return new Vector2 (width, height); } }
		public Vector2 min { get { return new Vector2 (x, y); } }
		public override string ToString () { return string.Format (System.Globalization.CultureInfo.InvariantCulture, "(x:{0:0.##}, y:{1:0.##}, width:{2:0.##}, height:{3:0.##})", x, y, width, height); }
	}

	public static class Mathf
	{
		public static float Abs (float f) { return Math.Abs (f); }
		public static float Clamp (float v, float min, float max) { return v < min ? min : (v > max ? max : v); }
		public static float Clamp01 (float v) { return Clamp (v, 0f, 1f); }
		public static float Round (float f) { return (float)Math.Round (f); }
	}
}
