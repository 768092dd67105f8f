// Stand-in for UnityEngine.Component (Unity engine, not available here): a part of a GameObject, with the
// GetComponent family, messages and the old shortcuts handed on to its GameObject.
using System;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject engineGameObject;

		internal void Attach(GameObject go) { engineGameObject = go; }
		internal virtual void ResetEngineState(GameObject go) { engineGameObject = go; destroyed = false; }

		public GameObject gameObject { get { return engineGameObject; } }
		public Transform transform { get { return engineGameObject == null ? null : engineGameObject.transform; } }
		public override string name { get { return engineGameObject == null ? base.name : engineGameObject.name; } set { if (engineGameObject != null) engineGameObject.name = value; else base.name = value; } }
		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }

		public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public Component GetComponent(string type) { return gameObject.GetComponent(type); }
		public Component[] GetComponents(Type type) { return gameObject.GetComponents(type); }
		public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
		public Component GetComponentInChildren(Type type) { return gameObject.GetComponentInChildren(type); }
		public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return gameObject.GetComponentsInChildren(type, includeInactive); }
		public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return gameObject.GetComponentsInChildren<T>(includeInactive); }

		public void SendMessage(string methodName) { gameObject.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { gameObject.SendMessage(methodName, value); }
		public void SendMessage(string methodName, SendMessageOptions options) { gameObject.SendMessage(methodName, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { gameObject.SendMessage(methodName, value, options); }

		internal override void DestroyNow() { Host.DestroyComponent(this); }

		public Renderer renderer { get { return gameObject.renderer; } }
		public Camera camera { get { return gameObject.camera; } }
		public AudioSource audio { get { return gameObject.audio; } }
		public Animation animation { get { return gameObject.animation; } }
		public GUIText guiText { get { return gameObject.guiText; } }
		public GUITexture guiTexture { get { return gameObject.guiTexture; } }
		public ParticleSystem particleSystem { get { return gameObject.particleSystem; } }
		public Light light { get { return gameObject.light; } }
		public Collider collider { get { return gameObject.collider; } }
	}
}
