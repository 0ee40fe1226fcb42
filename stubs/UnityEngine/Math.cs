// Stand-in for the Unity engine's math types (UnityEngine): vectors, rotations, matrices, colours
// and the helpers that the game calls, and no more.
namespace UnityEngine
{
	public static class Mathf
	{
		public const float PI = (float)System.Math.PI;
		public const float Deg2Rad = PI / 180.0f;

		public static float Sin(float f)
		{
			return (float)System.Math.Sin(f);
		}

		public static float Cos(float f)
		{
			return (float)System.Math.Cos(f);
		}

		public static float Tan(float f)
		{
			return (float)System.Math.Tan(f);
		}

		public static float Abs(float f)
		{
			return System.Math.Abs(f);
		}

		public static float Min(float a, float b)
		{
			return System.Math.Min(a, b);
		}

		public static int Max(int a, int b)
		{
			return System.Math.Max(a, b);
		}

		public static float Clamp(float value, float min, float max)
		{
			// System.Math.Clamp throws ArgumentException when min exceeds max, for example when a
			// tick is wider than the screen, whereas Unity's Mathf.Clamp returns a bound instead
			// of throwing.
			return System.Math.Clamp(value, min, max);
		}
	}

	public static class Random
	{
		private static System.Random generator = new System.Random();

		/// <summary>
		/// An int from min up to, but not including, max.
		/// </summary>
		public static int Range(int min, int max)
		{
			return generator.Next(min, max);
		}
	}

	public struct Vector2
	{
		public float x;
		public float y;

		public static Vector2 zero = new Vector2(0.0f, 0.0f);

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		public static implicit operator Vector3(Vector2 v)
		{
			return new Vector3(v.x, v.y, 0.0f);
		}

		public static implicit operator Vector2(Vector3 v)
		{
			return new Vector2(v.x, v.y);
		}
	}

	public struct Vector3
	{
		public float x;
		public float y;
		public float z;

		/// <summary>
		/// These are writable static fields, where Unity's are read-only properties, so an
		/// assignment here would change the value for every caller.
		/// </summary>
		public static Vector3 zero = new Vector3(0.0f, 0.0f, 0.0f);
		public static Vector3 one = new Vector3(1.0f, 1.0f, 1.0f);
		public static Vector3 forward = new Vector3(0.0f, 0.0f, 1.0f);

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public float magnitude
		{
			get { return (float)System.Math.Sqrt(x * x + y * y + z * z); }
		}

		public static Vector3 operator +(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		}

		public static Vector3 operator -(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		}

		public static Vector3 operator *(Vector3 a, float d)
		{
			return new Vector3(a.x * d, a.y * d, a.z * d);
		}

		public static Vector3 Cross(Vector3 a, Vector3 b)
		{
			return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
		}

		public static float Distance(Vector3 a, Vector3 b)
		{
			return (a - b).magnitude;
		}

		/// <summary>
		/// Moves current towards target by at most maxDistanceDelta; returns target itself once it
		/// is within reach.
		/// </summary>
		public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
		{
			float distance = Distance(current, target);
			if (distance <= maxDistanceDelta)
			{
				return target;
			}
			return current + (target - current) * (maxDistanceDelta / distance);
		}
	}

	public struct Quaternion
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public static Quaternion identity = new Quaternion(0.0f, 0.0f, 0.0f, 1.0f);

		public Quaternion(float x, float y, float z, float w)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		/// <summary>
		/// Degrees about z, then x, then y, as the engine applies Euler angles.
		/// </summary>
		public static Quaternion Euler(Vector3 angles)
		{
			Vector3 half = angles * (Mathf.Deg2Rad / 2.0f);
			Quaternion qx = new Quaternion(Mathf.Sin(half.x), 0.0f, 0.0f, Mathf.Cos(half.x));
			Quaternion qy = new Quaternion(0.0f, Mathf.Sin(half.y), 0.0f, Mathf.Cos(half.y));
			Quaternion qz = new Quaternion(0.0f, 0.0f, Mathf.Sin(half.z), Mathf.Cos(half.z));
			return qy * qx * qz;
		}

		public static Quaternion Inverse(Quaternion q)
		{
			return new Quaternion(-q.x, -q.y, -q.z, q.w);
		}

		public static Quaternion operator *(Quaternion a, Quaternion b)
		{
			return new Quaternion(
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
				a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		public static Vector3 operator *(Quaternion q, Vector3 v)
		{
			Vector3 axis = new Vector3(q.x, q.y, q.z);
			Vector3 t = Vector3.Cross(axis, v) * 2.0f;
			return v + t * q.w + Vector3.Cross(axis, t);
		}
	}

	/// <summary>
	/// Row-major 4x4; every operation makes a new array, so copies never share a change.
	/// </summary>
	public struct Matrix4x4
	{
		/// <summary>
		/// A default or new Matrix4x4() leaves this array null here, so its operations throw
		/// NullReferenceException, unlike Unity, where such a matrix is all zeros; use identity or
		/// SetTRS first.
		/// </summary>
		private float[] m;

		public static Matrix4x4 identity
		{
			get { return new Matrix4x4 { m = new float[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 } }; }
		}

		public void SetTRS(Vector3 pos, Quaternion q, Vector3 s)
		{
			Vector3 right = q * new Vector3(s.x, 0.0f, 0.0f);
			Vector3 up = q * new Vector3(0.0f, s.y, 0.0f);
			Vector3 forward = q * new Vector3(0.0f, 0.0f, s.z);
			m = new float[] { right.x, up.x, forward.x, pos.x, right.y, up.y, forward.y, pos.y, right.z, up.z, forward.z, pos.z, 0, 0, 0, 1 };
		}

		public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b)
		{
			float[] product = new float[16];
			for (int i = 0; i < 16; i++)
			{
				for (int k = 0; k < 4; k++)
				{
					product[i] += a.m[i / 4 * 4 + k] * b.m[k * 4 + i % 4];
				}
			}
			return new Matrix4x4 { m = product };
		}

		public Vector3 MultiplyPoint(Vector3 p)
		{
			float w = m[12] * p.x + m[13] * p.y + m[14] * p.z + m[15];
			return new Vector3(m[0] * p.x + m[1] * p.y + m[2] * p.z + m[3], m[4] * p.x + m[5] * p.y + m[6] * p.z + m[7], m[8] * p.x + m[9] * p.y + m[10] * p.z + m[11]) * (1.0f / w);
		}
	}

	public struct Rect
	{
		public float x;
		public float y;
		public float width;
		public float height;

		public Rect(float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}
	}

	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public static Color yellow = new Color(1.0f, 0.92f, 0.016f, 1.0f);
		public static Color red = new Color(1.0f, 0.0f, 0.0f, 1.0f);
		public static Color green = new Color(0.0f, 1.0f, 0.0f, 1.0f);
		public static Color blue = new Color(0.0f, 0.0f, 1.0f, 1.0f);
		public static Color white = new Color(1.0f, 1.0f, 1.0f, 1.0f);

		public Color(float r, float g, float b, float a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static Color operator /(Color c, float d)
		{
			return new Color(c.r / d, c.g / d, c.b / d, c.a / d);
		}
	}
}
