// Stand-in for UnityEngine's Rect, Ray and LayerMask (Unity engine, not available here): a screen rectangle
// (x, y from the top-left in GUI use), a ray with a normalized direction, and a layer bit mask.
using System.Globalization;

namespace UnityEngine
{
	public struct Rect
	{
		public float x, y, width, height;
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }

		public Vector2 center
		{
			get { return new Vector2(x + width / 2f, y + height / 2f); }
			set { x = value.x - width / 2f; y = value.y - height / 2f; }
		}
		public float xMin { get { return x; } set { width += x - value; x = value; } }
		public float yMin { get { return y; } set { height += y - value; y = value; } }
		public float xMax { get { return x + width; } set { width = value - x; } }
		public float yMax { get { return y + height; } set { height = value - y; } }

		public bool Contains(Vector2 p) { return p.x >= xMin && p.x < xMax && p.y >= yMin && p.y < yMax; }
		public bool Contains(Vector3 p) { return Contains(new Vector2(p.x, p.y)); }

		public override bool Equals(object o) { return o is Rect b && x == b.x && y == b.y && width == b.width && height == b.height; }
		public override int GetHashCode() { return x.GetHashCode() ^ (width.GetHashCode() << 2) ^ (y.GetHashCode() >> 2) ^ (height.GetHashCode() >> 1); }
		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height);
		}
	}

	public struct Ray
	{
		Vector3 o, d;
		public Ray(Vector3 origin, Vector3 direction) { o = origin; d = direction.normalized; }
		public Vector3 origin { get { return o; } set { o = value; } }
		public Vector3 direction { get { return d; } set { d = value.normalized; } }
		public override string ToString() { return "Origin: " + o + ", Dir: " + d; }
	}

	public struct LayerMask
	{
		int mask;
		public int value { get { return mask; } set { mask = value; } }
		/// <summary>
		/// Only int converts to LayerMask here; Unity also converts a LayerMask to int implicitly,
		/// so passing a LayerMask where an int is wanted needs value in this stub.
		/// </summary>
		public static implicit operator LayerMask(int i) { return new LayerMask { mask = i }; }
	}
}
