// Stand-in for UnityEngine's Quaternion (Unity engine, not available here): unit quaternion rotations with
// Unity's conventions (Euler applies z, then x, then y, in degrees; left-handed LookRotation).
using System;
using System.Globalization;

namespace UnityEngine
{
	public struct Quaternion
	{
		public float x, y, z, w;
		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

		public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

		public static Quaternion AngleAxis(float angle, Vector3 axis)
		{
			axis = axis.normalized;
			if (axis == Vector3.zero) return identity;
			double h = angle * Mathf.Deg2Rad * 0.5;
			float s = (float)Math.Sin(h);
			return new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos(h));
		}

		public static Quaternion Euler(float x, float y, float z)
		{
			return AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
		}
		public static Quaternion Euler(Vector3 e) { return Euler(e.x, e.y, e.z); }

		public Vector3 eulerAngles
		{
			get
			{
				// Rotation matrix R = Ry * Rx * Rz; read the angles back from its elements.
				float m02 = 2f * (x * z + w * y), m22 = 1f - 2f * (x * x + y * y);
				float m12 = 2f * (y * z - w * x);
				float m10 = 2f * (x * y + w * z), m11 = 1f - 2f * (x * x + z * z);
				float m00 = 1f - 2f * (y * y + z * z), m20 = 2f * (x * z - w * y);
				float ex = (float)Math.Asin(Mathf.Clamp(-m12, -1f, 1f));
				float ey, ez;
				if (Math.Abs(m12) < 0.99999f)
				{
					ey = (float)Math.Atan2(m02, m22);
					ez = (float)Math.Atan2(m10, m11);
				}
				else
				{
					ey = (float)Math.Atan2(-m20, m00);
					ez = 0f;
				}
				return new Vector3(Wrap(ex * Mathf.Rad2Deg), Wrap(ey * Mathf.Rad2Deg), Wrap(ez * Mathf.Rad2Deg));
			}
			set { this = Euler(value); }
		}
		static float Wrap(float a) { a %= 360f; if (a < 0f) a += 360f; return a >= 360f ? 0f : a; }

		public static Quaternion Inverse(Quaternion q)
		{
			float n = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
			if (n < 1e-12f) return q;
			return new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n);
		}

		static float Dot(Quaternion a, Quaternion b) { return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w; }

		public static float Angle(Quaternion a, Quaternion b)
		{
			float d = Math.Min(Math.Abs(Dot(a, b)), 1f);
			return (float)Math.Acos(d) * 2f * Mathf.Rad2Deg;
		}

		public static Quaternion Slerp(Quaternion a, Quaternion b, float t) { return SlerpUnclamped(a, b, Mathf.Clamp01(t)); }
		static Quaternion SlerpUnclamped(Quaternion a, Quaternion b, float t)
		{
			float d = Dot(a, b);
			if (d < 0f) { b = new Quaternion(-b.x, -b.y, -b.z, -b.w); d = -d; }
			float ka, kb;
			if (d > 0.9995f) { ka = 1f - t; kb = t; }
			else
			{
				double th = Math.Acos(d), s = Math.Sin(th);
				ka = (float)(Math.Sin((1 - t) * th) / s);
				kb = (float)(Math.Sin(t * th) / s);
			}
			return Norm(new Quaternion(a.x * ka + b.x * kb, a.y * ka + b.y * kb, a.z * ka + b.z * kb, a.w * ka + b.w * kb));
		}
		static Quaternion Norm(Quaternion q)
		{
			float n = (float)Math.Sqrt(Dot(q, q));
			return n < 1e-12f ? identity : new Quaternion(q.x / n, q.y / n, q.z / n, q.w / n);
		}

		public static Quaternion LookRotation(Vector3 forward) { return LookRotation(forward, Vector3.up); }
		public static Quaternion LookRotation(Vector3 forward, Vector3 up)
		{
			Vector3 f = forward.normalized;
			// A zero forward gives identity with no message here; Unity also returns identity but
			// logs that the look rotation viewing vector is zero.
			if (f == Vector3.zero) return identity;
			Vector3 r = Vector3.Cross(up, f).normalized;
			if (r == Vector3.zero) r = Vector3.Cross(Math.Abs(f.y) < 0.9f ? Vector3.up : Vector3.forward, f).normalized;
			Vector3 u = Vector3.Cross(f, r);
			return FromColumns(r, u, f);
		}

		// Quaternion of the rotation matrix whose columns are r, u, f.
		internal static Quaternion FromColumns(Vector3 r, Vector3 u, Vector3 f)
		{
			float m00 = r.x, m10 = r.y, m20 = r.z, m01 = u.x, m11 = u.y, m21 = u.z, m02 = f.x, m12 = f.y, m22 = f.z;
			float tr = m00 + m11 + m22;
			Quaternion q;
			if (tr > 0f)
			{
				float s = (float)Math.Sqrt(tr + 1f) * 2f;
				q = new Quaternion((m21 - m12) / s, (m02 - m20) / s, (m10 - m01) / s, 0.25f * s);
			}
			else if (m00 > m11 && m00 > m22)
			{
				float s = (float)Math.Sqrt(1f + m00 - m11 - m22) * 2f;
				q = new Quaternion(0.25f * s, (m01 + m10) / s, (m02 + m20) / s, (m21 - m12) / s);
			}
			else if (m11 > m22)
			{
				float s = (float)Math.Sqrt(1f + m11 - m00 - m22) * 2f;
				q = new Quaternion((m01 + m10) / s, 0.25f * s, (m12 + m21) / s, (m02 - m20) / s);
			}
			else
			{
				float s = (float)Math.Sqrt(1f + m22 - m00 - m11) * 2f;
				q = new Quaternion((m02 + m20) / s, (m12 + m21) / s, 0.25f * s, (m10 - m01) / s);
			}
			return Norm(q);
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
			// v + 2w(q×v) + 2q×(q×v)
			Vector3 u = new Vector3(q.x, q.y, q.z);
			Vector3 t = Vector3.Cross(u, v) * 2f;
			return v + t * q.w + Vector3.Cross(u, t);
		}

		/// <summary>
		/// Equals matches when the dot product exceeds 0.999999, the test Unity uses for ==;
		/// Unity's Equals compares the four components exactly, and this stub defines no ==
		/// operator.
		/// </summary>
		public override bool Equals(object o) { return o is Quaternion && Dot(this, (Quaternion)o) > 0.999999f; }
		public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1); }
		public override string ToString()
		{
			return "(" + Vector2.F(x) + ", " + Vector2.F(y) + ", " + Vector2.F(z) + ", " + Vector2.F(w) + ")";
		}
	}
}
