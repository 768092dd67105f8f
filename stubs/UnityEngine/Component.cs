// Stand-in for UnityEngine.Component (Unity engine, not available here): a part of a GameObject, with the
// GetComponent family, messages and the old shortcuts handed on to its GameObject.

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject engineGameObject;

		internal void Attach(GameObject go) { engineGameObject = go; }
		internal virtual void ResetEngineState(GameObject go) { engineGameObject = go; destroyed = false; }

		public GameObject gameObject { get { return engineGameObject; } }
		public Transform transform { get { return engineGameObject == null ? null : engineGameObject.transform; } }
		/// <summary>
		/// Unlike Unity, where a component's name is always its GameObject's, a component with no
		/// GameObject here reads and sets a name of its own.
		/// </summary>
		public override string name { get { return engineGameObject == null ? base.name : engineGameObject.name; } set { if (engineGameObject != null) engineGameObject.name = value; else base.name = value; } }

		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }

		public void SendMessage(string methodName) { gameObject.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { gameObject.SendMessage(methodName, value); }
		public void SendMessage(string methodName, SendMessageOptions options) { gameObject.SendMessage(methodName, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { gameObject.SendMessage(methodName, value, options); }

		internal override void DestroyNow() { Host.DestroyComponent(this); }

		public Renderer renderer { get { return gameObject.renderer; } }
		public Camera camera { get { return gameObject.camera; } }
		public AudioSource audio { get { return gameObject.audio; } }
		public GUIText guiText { get { return gameObject.guiText; } }
		public ParticleSystem particleSystem { get { return gameObject.particleSystem; } }
	}
}
