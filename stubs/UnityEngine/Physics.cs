// Stand-in for UnityEngine's Physics.Raycast, RaycastHit and the colliders (Unity engine, not available here):
// there is no physics step; a ray is tested against every enabled collider on an active object whose layer is
// in the mask, each taken as its box in the object's space (a BoxCollider's center and size; the primitive
// sphere and capsule and a character controller as the box around them), scaled, turned and moved by the
// transform. The nearest hit within the distance wins; a ray starting inside a box does not hit it.
namespace UnityEngine
{
	public struct RaycastHit
	{
		public Vector3 point { get; internal set; }
		public float distance { get; internal set; }
		public Collider collider { get; internal set; }
		public Transform transform { get { return collider == null ? null : collider.transform; } }
	}

	public abstract class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		internal abstract Vector3 BoxCenter { get; }
		internal abstract Vector3 BoxSize { get; }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
		internal override Vector3 BoxCenter { get { return center; } }
		internal override Vector3 BoxSize { get { return size; } }
	}

	public class SphereCollider : Collider
	{
		internal override Vector3 BoxCenter { get { return Vector3.zero; } }
		internal override Vector3 BoxSize { get { return Vector3.one; } }
	}

	public class CapsuleCollider : Collider
	{
		internal override Vector3 BoxCenter { get { return Vector3.zero; } }
		internal override Vector3 BoxSize { get { return new Vector3(1f, 2f, 1f); } }
	}

	public class CharacterController : Collider
	{
		public Vector3 center { get; set; }
		internal override Vector3 BoxCenter { get { return center; } }
		internal override Vector3 BoxSize { get { return new Vector3(1f, 2f, 1f); } }
	}

	public static class Physics
	{
		const int DefaultRaycastLayers = ~(1 << 2);

		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray.origin, ray.direction, out hitInfo, Mathf.Infinity, DefaultRaycastLayers); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask) { return Raycast(ray.origin, ray.direction, out hitInfo, distance, layerMask); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance) { return Raycast(origin, direction, out hitInfo, distance, DefaultRaycastLayers); }

		static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit();
			direction = direction.normalized;
			bool found = false;
			foreach (Collider c in Object.FindObjectsOfType(typeof(Collider)))
			{
				float t;
				if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0 || !HitBox(c, origin, direction, out t)) continue;
				if (t <= distance && (!found || t < hitInfo.distance))
				{
					hitInfo = new RaycastHit { point = origin + direction * t, distance = t, collider = c };
					found = true;
				}
			}
			return found;
		}

		// Slab test in the collider's space; the ray's parameter is kept, so t stays a world distance.
		static bool HitBox(Collider c, Vector3 origin, Vector3 direction, out float t)
		{
			var tr = c.transform;
			Vector3 lo = tr.InverseTransformPoint(origin), ld = tr.InverseTransformPoint(origin + direction) - lo;
			Vector3 min = c.BoxCenter - c.BoxSize * 0.5f, max = c.BoxCenter + c.BoxSize * 0.5f;
			float[] o = { lo.x, lo.y, lo.z }, d = { ld.x, ld.y, ld.z }, a = { min.x, min.y, min.z }, b = { max.x, max.y, max.z };
			float near = float.NegativeInfinity, far = float.PositiveInfinity;
			t = 0f;
			for (int i = 0; i < 3; i++)
			{
				if (Mathf.Abs(d[i]) < 1e-9f)
				{
					if (o[i] < a[i] || o[i] > b[i]) return false;
					continue;
				}
				float t1 = (a[i] - o[i]) / d[i], t2 = (b[i] - o[i]) / d[i];
				near = Mathf.Max(near, Mathf.Min(t1, t2));
				far = Mathf.Min(far, Mathf.Max(t1, t2));
			}
			t = near;
			return near >= 0f && near <= far;
		}
	}
}
