// Stand-in for UnityEngine.GameObject (Unity engine, not available here): components, activation, tags,
// messages and the static finders over the objects the frame loop (Host) keeps.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfValue = true;
		Transform transformValue;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, true) { Host.Refresh(this); }
		internal GameObject(string name, bool register)
		{
			this.name = name;
			tag = "Untagged";
			transformValue = new Transform();
			transformValue.Attach(this);
			components.Add(transformValue);
			Host.Objects.Add(this);
		}

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return transformValue; } }
		public string tag { get; set; }
		public int layer { get; set; }
		public bool activeSelf { get { return activeSelfValue; } }
		public bool activeInHierarchy
		{
			get { return !destroyed && activeSelfValue && (transformValue.parent == null || transformValue.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			if (activeSelfValue == value) return;
			activeSelfValue = value;
			Host.Refresh(this);
		}

		public Component AddComponent(Type type) { return Host.AddComponent(this, type); }
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(string className) { return AddComponent(Host.FindType(className)); }

		public Component GetComponent(Type type)
		{
			return components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
		}
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(string type) { return components.FirstOrDefault(c => !c.destroyed && c.GetType().Name == type); }
		public Component[] GetComponents(Type type) { return components.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray(); }
		public T[] GetComponents<T>() { return components.Where(c => !c.destroyed && c is T).Cast<T>().ToArray(); }
		public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>(false).FirstOrDefault(); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			var found = new List<Component>();
			Collect(this, type, includeInactive, found);
			return found.ToArray();
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }
		static void Collect(GameObject go, Type type, bool includeInactive, List<Component> found)
		{
			if (!includeInactive && !go.activeInHierarchy) return;
			found.AddRange(go.GetComponents(type));
			foreach (var child in go.transform.children.ToArray()) Collect(child.gameObject, type, includeInactive, found);
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!Host.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			// An undefined tag gives an empty array here, unlike Unity, which throws because the
			// tag is not defined.
			return Host.Objects.Where(g => g.activeInHierarchy && g.tag == tag).ToArray();
		}

		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			var go = new GameObject(type.ToString());
			go.AddComponent("MeshFilter");
			go.AddComponent("MeshRenderer");
			// The MeshFilter gets no mesh and the renderer no material here, unlike Unity, which
			// gives the primitive its mesh and the default material.
			go.AddComponent(type == PrimitiveType.Sphere ? "SphereCollider" : type == PrimitiveType.Cube ? "BoxCollider" : "CapsuleCollider");
			return go;
		}

		internal override void DestroyNow() { Host.DestroyGameObject(this); }

		// The old shortcuts.
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public GUIText guiText { get { return GetComponent<GUIText>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
	}

	public enum PrimitiveType { Sphere, Cylinder, Cube }
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
}
