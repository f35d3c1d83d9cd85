// Stand-in for UnityEngine.Quaternion: rotations, with Euler angles in degrees as Unity gives them.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Quaternion
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

		public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

		/// <summary>Rotation by z, then x, then y degrees, as Unity applies them.</summary>
		public static Quaternion Euler(float x, float y, float z)
		{
			return AngleAxis(y, 1) * AngleAxis(x, 0) * AngleAxis(z, 2);
		}

		public static Quaternion Euler(Vector3 euler) { return Euler(euler.x, euler.y, euler.z); }

		static Quaternion AngleAxis(float degrees, int axis)
		{
			var half = degrees * Mathf.Deg2Rad * 0.5f;
			float s = (float)Math.Sin(half), c = (float)Math.Cos(half);
			return new Quaternion(axis == 0 ? s : 0f, axis == 1 ? s : 0f, axis == 2 ? s : 0f, c);
		}

		public Vector3 eulerAngles
		{
			get
			{
				// inverse of Euler(): z, x, y order
				var sinX = 2f * (w * x - y * z);
				var ex = Math.Abs(sinX) >= 1f ? Math.Sign(sinX) * Math.PI / 2 : Math.Asin(sinX);
				var ey = Math.Atan2(2f * (w * y + x * z), 1f - 2f * (x * x + y * y));
				var ez = Math.Atan2(2f * (w * z + x * y), 1f - 2f * (x * x + z * z));
				return new Vector3(Degrees(ex), Degrees(ey), Degrees(ez));
			}
		}

		static float Degrees(double radians)
		{
			var d = (float)(radians * Mathf.Rad2Deg) % 360f;
			return d < 0f ? d + 360f : d;
		}

		public static Quaternion Inverse(Quaternion q) { return new Quaternion(-q.x, -q.y, -q.z, q.w); }

		public static Quaternion Slerp(Quaternion a, Quaternion b, float t)
		{
			t = Mathf.Clamp01(t);
			var dot = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
			if (dot < 0f) { b = new Quaternion(-b.x, -b.y, -b.z, -b.w); dot = -dot; }
			if (dot > 0.9995f)
			{
				var q = new Quaternion(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t, a.w + (b.w - a.w) * t);
				var n = (float)Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
				return new Quaternion(q.x / n, q.y / n, q.z / n, q.w / n);
			}
			var theta = Math.Acos(dot);
			var sa = (float)(Math.Sin((1 - t) * theta) / Math.Sin(theta));
			var sb = (float)(Math.Sin(t * theta) / Math.Sin(theta));
			return new Quaternion(a.x * sa + b.x * sb, a.y * sa + b.y * sb, a.z * sa + b.z * sb, a.w * sa + b.w * sb);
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
			var p = q * new Quaternion(v.x, v.y, v.z, 0f) * Inverse(q);
			return new Vector3(p.x, p.y, p.z);
		}

		/// <summary>
		/// Takes the absolute dot product, so q and -q, the same rotation, count as equal here;
		/// Unity's operator compares the plain dot product with the same 0.999999 threshold.
		/// </summary>
		public static bool operator ==(Quaternion a, Quaternion b) { return Math.Abs(a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w) > 0.999999f; }
		public static bool operator !=(Quaternion a, Quaternion b) { return !(a == b); }

		public override bool Equals(object other) { return other is Quaternion q && x == q.x && y == q.y && z == q.z && w == q.w; }
		public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1); }
	}
}
