// Stand-in for UnityEngine's Physics.Raycast, RaycastHit and the colliders (Unity engine, not available here):
// there is no physics step; a ray is tested against every enabled collider on an active object whose layer is
// in the mask, each taken as its box in the object's space (a BoxCollider's center and size; a sphere, capsule
// or character controller as the box around it), scaled, turned and moved by the transform.
// The nearest hit within the distance wins.
namespace UnityEngine
{
	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get; internal set; }
		public Transform transform { get { return collider == null ? null : collider.transform; } }
	}

	public abstract class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		internal abstract void LocalBox(out Vector3 center, out Vector3 size);
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
		internal override void LocalBox(out Vector3 c, out Vector3 s) { c = center; s = size; }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		internal override void LocalBox(out Vector3 c, out Vector3 s) { c = center; s = Vector3.one * (2f * radius); }
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		/// <summary>The axis the capsule runs along: 0 x, 1 y, 2 z.</summary>
		public int direction { get; set; } = 1;
		internal override void LocalBox(out Vector3 c, out Vector3 s)
		{
			c = center;
			s = Vector3.one * (2f * radius);
			float length = Mathf.Max(height, 2f * radius);
			if (direction == 0) s.x = length; else if (direction == 1) s.y = length; else s.z = length;
		}
	}

	public class CharacterController : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		internal override void LocalBox(out Vector3 c, out Vector3 s)
		{
			c = center;
			s = new Vector3(2f * radius, Mathf.Max(height, 2f * radius), 2f * radius);
		}
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2);

		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray.origin, ray.direction, out hitInfo, Mathf.Infinity, DefaultRaycastLayers); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) { return Raycast(ray.origin, ray.direction, out hitInfo, distance, DefaultRaycastLayers); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask) { return Raycast(ray.origin, ray.direction, out hitInfo, distance, layerMask); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance) { return Raycast(origin, direction, out hitInfo, distance, DefaultRaycastLayers); }

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit();
			direction = direction.normalized;
			bool found = false;
			foreach (Collider c in Object.FindObjectsOfType(typeof(Collider)))
			{
				if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
				float t;
				Vector3 normal;
				if (HitBox(c, origin, direction, out t, out normal) && t <= distance && (!found || t < hitInfo.distance))
				{
					hitInfo = new RaycastHit { point = origin + direction * t, normal = normal, distance = t, collider = c };
					found = true;
				}
			}
			return found;
		}

		// Slab test in the collider's space; the ray's parameter is kept, so t stays a world distance. A ray that
		// starts inside a box does not hit it, as in Unity.
		static bool HitBox(Collider c, Vector3 origin, Vector3 direction, out float t, out Vector3 normal)
		{
			Vector3 center, size;
			c.LocalBox(out center, out size);
			var tr = c.transform;
			Vector3 lo = tr.InverseTransformPoint(origin);
			float[] o = { lo.x, lo.y, lo.z }, d = new float[3], mid = { center.x, center.y, center.z }, half = { size.x / 2f, size.y / 2f, size.z / 2f };
			Vector3 ld = tr.InverseTransformPoint(origin + direction) - lo;
			d[0] = ld.x; d[1] = ld.y; d[2] = ld.z;
			float near = float.NegativeInfinity, far = float.PositiveInfinity;
			int axis = 0;
			t = 0f;
			normal = Vector3.zero;
			for (int i = 0; i < 3; i++)
			{
				float min = mid[i] - half[i], max = mid[i] + half[i];
				if (Mathf.Abs(d[i]) < 1e-9f)
				{
					if (o[i] < min || o[i] > max) return false;
					continue;
				}
				float t1 = (min - o[i]) / d[i], t2 = (max - o[i]) / d[i];
				if (Mathf.Min(t1, t2) > near) { near = Mathf.Min(t1, t2); axis = i; }
				far = Mathf.Min(far, Mathf.Max(t1, t2));
			}
			if (near < 0f || near > far) return false;
			t = near;
			float sign = d[axis] > 0f ? -1f : 1f;
			normal = tr.TransformDirection(new Vector3(axis == 0 ? sign : 0f, axis == 1 ? sign : 0f, axis == 2 ? sign : 0f));
			return true;
		}
	}
}
