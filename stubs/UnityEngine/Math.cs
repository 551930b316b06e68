// Stand-in for the Unity 4 engine (UnityEngine.dll): the math types that the game's scripts use.
// Left-handed like Unity: x right, y up, z forward; Euler angles apply z, then x, then y.
using System;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
		public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
		public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public Vector3(float x, float y) : this(x, y, 0) { }
		public static Vector3 zero => new Vector3(0, 0, 0);
		public static Vector3 one => new Vector3(1, 1, 1);
		public static Vector3 forward => new Vector3(0, 0, 1);
		public static Vector3 up => new Vector3(0, 1, 0);
		public static Vector3 down => new Vector3(0, -1, 0);
		public static Vector3 right => new Vector3(1, 0, 0);
		public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
		public Vector3 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : zero; } }
		/// <summary>
		/// An index past 2 gives z, and the indexer cannot be written, unlike Unity, whose indexer
		/// also sets and throws on an index outside 0 to 2.
		/// </summary>
		public float this[int i] => i == 0 ? x : i == 1 ? y : z;
		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
		public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
		public static Vector3 operator *(float d, Vector3 a) => a * d;
		public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
		public static bool operator ==(Vector3 a, Vector3 b) => (a - b).magnitude < 1e-5f;
		public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
		public override bool Equals(object o) => o is Vector3 v && v == this;
		public override int GetHashCode() => HashCode.Combine(x, y, z);
		public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
		public static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
		public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
		public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
		public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { t = Mathf.Clamp01(t); return a + (b - a) * t; }
		public static Vector3 Slerp(Vector3 a, Vector3 b, float t)
		{
			// Turns the direction by a share t of the angle between, and lerps the length.
			t = Mathf.Clamp01(t);
			float ma = a.magnitude, mb = b.magnitude;
			if (ma < 1e-5f || mb < 1e-5f) return Lerp(a, b, t);
			Vector3 na = a / ma, nb = b / mb;
			float angle = (float)Math.Acos(Mathf.Clamp(Dot(na, nb), -1, 1));
			if (angle < 1e-4f || angle > Math.PI - 1e-4f) return Lerp(a, b, t);
			float s = (float)Math.Sin(angle);
			Vector3 dir = na * (float)(Math.Sin((1 - t) * angle) / s) + nb * (float)(Math.Sin(t * angle) / s);
			return dir * Mathf.Lerp(ma, mb, t);
		}
	}

	public struct Quaternion
	{
		public float x, y, z, w;
		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
		public static Quaternion identity => new Quaternion(0, 0, 0, 1);

		public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
			a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
			a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
			a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
			a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

		public static Vector3 operator *(Quaternion q, Vector3 v)
		{
			Vector3 u = new Vector3(q.x, q.y, q.z);
			Vector3 t = Vector3.Cross(u, v) * 2;
			return v + t * q.w + Vector3.Cross(u, t);
		}

		public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);

		public static Quaternion AngleAxis(float angle, Vector3 axis)
		{
			axis = axis.normalized;
			float h = angle * Mathf.Deg2Rad * 0.5f, s = (float)Math.Sin(h);
			return new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos(h));
		}

		public static Quaternion Euler(float x, float y, float z) =>
			AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
		public static Quaternion Euler(Vector3 e) => Euler(e.x, e.y, e.z);

		public Vector3 eulerAngles
		{
			get
			{
				float sinX = 2 * (w * x - y * z);
				float ex, ey, ez;
				if (Math.Abs(sinX) > 0.99999f)
				{
					ex = Math.Sign(sinX) * 90;
					ey = (float)Math.Atan2(2 * (w * y - x * z), 1 - 2 * (y * y + z * z)) * Mathf.Rad2Deg;
					ez = 0;
				}
				else
				{
					ex = (float)Math.Asin(sinX) * Mathf.Rad2Deg;
					ey = (float)Math.Atan2(2 * (w * y + x * z), 1 - 2 * (x * x + y * y)) * Mathf.Rad2Deg;
					ez = (float)Math.Atan2(2 * (w * z + x * y), 1 - 2 * (x * x + z * z)) * Mathf.Rad2Deg;
				}
				return new Vector3(Mathf.Repeat(ex, 360), Mathf.Repeat(ey, 360), Mathf.Repeat(ez, 360));
			}
		}

		public static Quaternion LookRotation(Vector3 forward) => LookRotation(forward, Vector3.up);
		public static Quaternion LookRotation(Vector3 forward, Vector3 up)
		{
			Vector3 zA = forward.normalized;
			if (zA.magnitude < 0.5f) return identity;
			Vector3 xA = Vector3.Cross(up, zA).normalized;
			if (xA.magnitude < 0.5f) xA = Vector3.Cross(Vector3.forward, zA).normalized;
			Vector3 yA = Vector3.Cross(zA, xA);
			float m00 = xA.x, m10 = xA.y, m20 = xA.z, m01 = yA.x, m11 = yA.y, m21 = yA.z, m02 = zA.x, m12 = zA.y, m22 = zA.z;
			float tr = m00 + m11 + m22;
			if (tr > 0)
			{
				float s = 0.5f / (float)Math.Sqrt(tr + 1);
				return new Quaternion((m21 - m12) * s, (m02 - m20) * s, (m10 - m01) * s, 0.25f / s);
			}
			if (m00 > m11 && m00 > m22)
			{
				float s = 2 * (float)Math.Sqrt(1 + m00 - m11 - m22);
				return new Quaternion(0.25f * s, (m01 + m10) / s, (m02 + m20) / s, (m21 - m12) / s);
			}
			if (m11 > m22)
			{
				float s = 2 * (float)Math.Sqrt(1 + m11 - m00 - m22);
				return new Quaternion((m01 + m10) / s, 0.25f * s, (m12 + m21) / s, (m02 - m20) / s);
			}
			float s2 = 2 * (float)Math.Sqrt(1 + m22 - m00 - m11);
			return new Quaternion((m02 + m20) / s2, (m12 + m21) / s2, 0.25f * s2, (m10 - m01) / s2);
		}
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public Color(float r, float g, float b) : this(r, g, b, 1) { }
		public static Color red => new Color(1, 0, 0);
		public static Color green => new Color(0, 1, 0);
		public static Color black => new Color(0, 0, 0);
		public static Color white => new Color(1, 1, 1);
		public static Color operator *(Color c, float d) => new Color(c.r * d, c.g * d, c.b * d, c.a * d);
		/// <summary>
		/// Compares exactly, unlike Unity, which tests the colours as four-vectors and counts
		/// nearly equal ones as equal.
		/// </summary>
		public static bool operator ==(Color p, Color q) => p.r == q.r && p.g == q.g && p.b == q.b && p.a == q.a;
		public static bool operator !=(Color p, Color q) => !(p == q);
		public override bool Equals(object o) => o is Color c && c == this;
		public override int GetHashCode() => HashCode.Combine(r, g, b, a);
	}

	public struct Color32
	{
		public byte r, g, b, a;
		public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
	}

	public struct Rect
	{
		public float x, y, width, height;
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
		public bool Contains(Vector3 p) => p.x >= x && p.x < x + width && p.y >= y && p.y < y + height;
	}

	public struct Bounds
	{
		public Vector3 center, size;
		public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
		public Vector3 extents => size * 0.5f;
		public Vector3 min => center - extents;
		public Vector3 max => center + extents;
	}

	public struct Ray
	{
		public Vector3 origin, direction;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
	}

	public struct Matrix4x4
	{
		/// <summary>
		/// A Matrix4x4 made with default or new Matrix4x4() has a null array here, so multiplying
		/// it throws; in Unity such a matrix is all zeros.
		/// </summary>
		public float[] m;
		public static Matrix4x4 identity => Scale(Vector3.one);
		public static Matrix4x4 Scale(Vector3 v) => new Matrix4x4 { m = new float[] { v.x, 0, 0, 0, 0, v.y, 0, 0, 0, 0, v.z, 0, 0, 0, 0, 1 } };
		public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b)
		{
			var r = new float[16];
			for (int i = 0; i < 4; i++)
				for (int j = 0; j < 4; j++)
					for (int k = 0; k < 4; k++) r[i * 4 + j] += a.m[i * 4 + k] * b.m[k * 4 + j];
			return new Matrix4x4 { m = r };
		}
	}

	public static class Mathf
	{
		public const float PI = (float)Math.PI, Deg2Rad = PI / 180f, Rad2Deg = 180f / PI;
		public static float Abs(float f) => Math.Abs(f);
		public static float Max(float a, float b) => Math.Max(a, b);
		public static int Max(int a, int b) => Math.Max(a, b);
		public static float Sin(float f) => (float)Math.Sin(f);
		public static float Floor(float f) => (float)Math.Floor(f);
		public static int FloorToInt(float f) => (int)Math.Floor(f);
		public static int RoundToInt(float f) => (int)Math.Round(f, MidpointRounding.ToEven);
		public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
		public static float Clamp01(float v) => Clamp(v, 0, 1);
		public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
		public static float Repeat(float t, float length) => t - Floor(t / length) * length;
		public static float DeltaAngle(float current, float target)
		{
			float d = Repeat(target - current, 360);
			return d > 180 ? d - 360 : d;
		}
		public static float LerpAngle(float a, float b, float t) => a + DeltaAngle(a, b) * Clamp01(t);
	}

	public static class Random
	{
		static System.Random rng = new System.Random();
		public static int seed { set { rng = new System.Random(value); } }
		/// <summary>
		/// NextDouble never returns 1, so value lies in [0, 1) and the float Range below never
		/// returns max; Unity includes both ends in each.
		/// </summary>
		public static float value => (float)rng.NextDouble();
		public static float Range(float min, float max) => min + (max - min) * value;
		public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);
		public static Vector3 onUnitSphere => insideUnitSphere.normalized is var v && v.magnitude > 0.5f ? v : Vector3.up;
		public static Vector3 insideUnitSphere
		{
			get
			{
				Vector3 v;
				do v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)); while (v.magnitude > 1);
				return v;
			}
		}
	}
}
