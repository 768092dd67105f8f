// Stand-in for UnityEngine.Transform (Unity engine, not available here): the hierarchy with local and world
// position, rotation and scale.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		Vector3 localPos = Vector3.zero;
		Quaternion localRot = Quaternion.identity;
		Vector3 localScl = Vector3.one;
		Transform parentValue;
		internal readonly List<Transform> children = new List<Transform>();

		internal Transform() { }

		public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
		public Quaternion localRotation { get { return localRot; } set { localRot = value; } }
		public Vector3 localScale { get { return localScl; } set { localScl = value; } }
		public Vector3 localEulerAngles { get { return localRot.eulerAngles; } set { localRot = Quaternion.Euler(value); } }

		public Vector3 position
		{
			get { return parentValue == null ? localPos : parentValue.TransformPoint(localPos); }
			set { localPos = parentValue == null ? value : parentValue.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return parentValue == null ? localRot : parentValue.rotation * localRot; }
			set { localRot = parentValue == null ? value : Quaternion.Inverse(parentValue.rotation) * value; }
		}
		/// <summary>
		/// Private in this stub; Unity exposes lossyScale as a public read-only property.
		/// </summary>
		Vector3 lossyScale
		{
			get { return parentValue == null ? localScl : Vector3.Scale(parentValue.lossyScale, localScl); }
		}

		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
		public Vector3 up { get { return rotation * Vector3.up; } }
		public Vector3 right { get { return rotation * Vector3.right; } }

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				var local = Matrix4x4.TRS(localPos, localRot, localScl);
				return parentValue == null ? local : parentValue.localToWorldMatrix * local;
			}
		}

		public Vector3 TransformPoint(Vector3 p)
		{
			var v = localPos + localRot * Vector3.Scale(localScl, p);
			return parentValue == null ? v : parentValue.TransformPoint(v);
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			var v = parentValue == null ? p : parentValue.InverseTransformPoint(p);
			v = Quaternion.Inverse(localRot) * (v - localPos);
			return new Vector3(Div(v.x, localScl.x), Div(v.y, localScl.y), Div(v.z, localScl.z));
		}
		static float Div(float a, float b) { return b == 0f ? 0f : a / b; }
		/// <summary>
		/// Private in this stub; Unity's TransformDirection is public.
		/// </summary>
		Vector3 TransformDirection(Vector3 d) { return rotation * d; }

		public void Translate(Vector3 translation) { position += TransformDirection(translation); }

		public void Rotate(Vector3 eulerAngles) { localRot = localRot * Quaternion.Euler(eulerAngles); }

		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			var dir = worldPosition - position;
			if (dir != Vector3.zero) rotation = Quaternion.LookRotation(dir, worldUp);
		}

		public Transform parent
		{
			get { return parentValue; }
			set
			{
				SetParentInternal(value, true);
				Host.Refresh(gameObject);
			}
		}
		internal void SetParentInternal(Transform p, bool worldPositionStays)
		{
			var pos = position;
			var rot = rotation;
			var scale = lossyScale;
			if (parentValue != null) parentValue.children.Remove(this);
			parentValue = p;
			if (p != null) p.children.Add(this);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				var ps = p == null ? Vector3.one : p.lossyScale;
				localScl = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
		}
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public Transform Find(string name)
		{
			var t = this;
			foreach (var part in name.Split('/'))
			{
				t = t.children.FirstOrDefault(c => c.name == part);
				if (t == null) return null;
			}
			return t;
		}
		public Transform FindChild(string name) { return Find(name); }
		/// <summary>
		/// Enumerates a copy of the children taken when the loop starts, so moving or removing
		/// children inside it still visits each original child; Unity walks the live list by index
		/// and can skip some.
		/// </summary>
		public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }
	}
}
