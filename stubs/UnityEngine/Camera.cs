// Stand-in for UnityEngine's Camera (Unity engine, not available here): a perspective camera that renders
// nothing; it keeps its settings, finds the main camera by the "MainCamera" tag and turns screen points into
// rays from its pose, its field of view and the screen's size.
using System.Linq;

namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		public float fieldOfView { get; set; } = 60f;
		public float fov { get { return fieldOfView; } set { fieldOfView = value; } }
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		/// <summary>Kept as set; rays are cast from the field of view.</summary>
		public Matrix4x4 projectionMatrix { get; set; }

		/// <summary>The first enabled camera tagged "MainCamera".</summary>
		public static Camera main
		{
			get
			{
				return GameObject.FindGameObjectsWithTag("MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
			}
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			float w = Screen.width, h = Screen.height;
			float tan = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			var local = new Vector3((position.x / w * 2f - 1f) * tan * w / h, (position.y / h * 2f - 1f) * tan, 1f);
			return new Ray(transform.position + transform.rotation * (local * nearClipPlane), transform.rotation * local);
		}
	}
}
