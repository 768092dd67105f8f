// The host's side of the engine stand-in (Unity's player loop, not available here): keeps the objects, runs
// their messages frame by frame, Invoke timers and coroutines, and destroys what was destroyed.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Host
	{
		/// <summary>
		/// Every frame advances time by exactly this step, unlike Unity, where deltaTime follows
		/// the real frame time and realtimeSinceStartup follows the wall clock.
		/// </summary>
		const float FrameStep = 1f / 30f;
		public static event Action Resetting;

		internal static readonly List<GameObject> Objects = new List<GameObject>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
		static readonly List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();
		static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
		static readonly Dictionary<string, MethodInfo[]> methodCache = new Dictionary<string, MethodInfo[]>();
		static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();

		class InvokeEntry
		{
			public MonoBehaviour owner;
			public string method;
			public float at, repeat;
		}

		public static void Reset()
		{
			foreach (var go in Objects)
			{
				go.destroyed = true;
				foreach (var c in go.components) c.destroyed = true;
			}
			Objects.Clear();
			coroutines.Clear();
			invokes.Clear();
			pendingDestroys.Clear();
			Action a;
			while (posted.TryDequeue(out a)) { }
			Time.Reset();
			lock (Debug.History) Debug.History.Clear();
			if (Resetting != null) Resetting();
		}

		public static void Post(Action action) { posted.Enqueue(action); }

		public static void Run(int frames) { for (int i = 0; i < frames; i++) Frame(); }
		public static void RunFor(float seconds)
		{
			float end = Time.time + seconds;
			while (Time.time < end - 1e-5f) Frame();
		}
		public static bool RunUntil(Func<bool> condition, int maxFrames = 3000)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (condition()) return true;
				Frame();
				if (maxFrames > 100 && i % 10 == 9) System.Threading.Thread.Sleep(1);
			}
			return condition();
		}

		public static void Frame()
		{
			Time.frameCount++;
			Time.deltaTime = FrameStep;
			Time.time += Time.deltaTime;
			Time.realtimeSinceStartup += FrameStep;

			Action a;
			while (posted.TryDequeue(out a)) Safe(a);

			foreach (var b in Live())
				if (!b.started && b.awoken && b.engineEnabled)
				{
					b.started = true;
					Call(b, "Start", null);
				}
			// FixedUpdate runs exactly once per frame here, unlike Unity, which runs it zero or
			// more times per frame at its own fixed timestep.
			Broadcast("FixedUpdate");
			Resume(c => c.waitingOn is WaitForFixedUpdate);
			Broadcast("Update");
			Resume(c => !(c.waitingOn is WaitForFixedUpdate || c.waitingOn is WaitForEndOfFrame) && c.steppedFrame < Time.frameCount && Ready(c));
			RunInvokes();
			Broadcast("LateUpdate");
			foreach (var b in Live())
			{
				var animator = b.gameObject.GetComponent("Animator") as Animator;
				if (animator != null && animator.enabled && b != animator) { animator.inIKPass = true; Call(b, "OnAnimatorIK", 0); animator.inIKPass = false; }
			}
			var guis = Live().Where(b => FindMethods(b.GetType(), "OnGUI").Length > 0).ToList();
			// OnGUI runs once per frame here, unlike Unity, which calls it for each GUI event,
			// layout and repaint included.
			GUIFrame.Run(() => { foreach (var b in guis) if (b.engineEnabled && !b.destroyed) Call(b, "OnGUI", null); });
			Resume(c => c.waitingOn is WaitForEndOfFrame);
			foreach (var d in pendingDestroys.ToArray())
				if (d.Value <= Time.time + 1e-5f)
				{
					pendingDestroys.Remove(d);
					Object.DestroyImmediate(d.Key);
				}
		}

		public static void ApplicationPause(bool paused) { foreach (var b in Live()) Call(b, "OnApplicationPause", paused); }
		public static void ApplicationQuit() { foreach (var b in Live()) Call(b, "OnApplicationQuit", null); }

		static List<Behaviour> Live()
		{
			var list = new List<Behaviour>();
			foreach (var go in Objects.ToArray())
				if (go.activeInHierarchy)
					foreach (var c in go.components.ToArray())
					{
						var b = c as Behaviour;
						if (b != null && b.engineEnabled && !b.destroyed) list.Add(b);
					}
			return list;
		}

		static void Broadcast(string message)
		{
			foreach (var b in Live())
				if (b.engineEnabled && !b.destroyed && (b.started || !(b is MonoBehaviour))) Call(b, message, null);
		}

		static void Safe(Action a)
		{
			try { a(); }
			catch (Exception e) { Debug.LogException(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e); }
		}

		// Messages
		internal static MethodInfo[] FindMethods(Type type, string name)
		{
			var key = type.AssemblyQualifiedName + ":" + name;
			MethodInfo[] found;
			if (!methodCache.TryGetValue(key, out found))
			{
				var list = new List<MethodInfo>();
				for (var t = type; t != null && t != typeof(object); t = t.BaseType)
					list.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethod && !list.Any(x => x.GetBaseDefinition() == m.GetBaseDefinition())));
				methodCache[key] = found = list.ToArray();
			}
			return found;
		}

		internal static MethodInfo FindMethod(Type type, string name, object value)
		{
			var methods = FindMethods(type, name);
			return methods.FirstOrDefault(m => m.GetParameters().Length == 1 && value != null && m.GetParameters()[0].ParameterType.IsInstanceOfType(value))
				?? methods.FirstOrDefault(m => m.GetParameters().Length == (value == null ? 0 : 1))
				?? methods.FirstOrDefault(m => m.GetParameters().Length == 0)
				?? methods.FirstOrDefault(m => value == null && !m.GetParameters()[0].ParameterType.IsValueType);
		}

		internal static bool Call(Component target, string name, object value)
		{
			var m = FindMethod(target.GetType(), name, value);
			if (m == null) return false;
			Safe(() =>
			{
				object[] args = null;
				if (m.GetParameters().Length == 1)
				{
					var pt = m.GetParameters()[0].ParameterType;
					args = new[] { value != null && !pt.IsInstanceOfType(value) ? Convert.ChangeType(value, pt) : value ?? (pt.IsValueType ? Activator.CreateInstance(pt) : null) };
				}
				var result = m.Invoke(target, args);
				var routine = result as IEnumerator;
				var mb = target as MonoBehaviour;
				if (routine != null && mb != null) StartCoroutine(mb, routine, name);
			});
			return true;
		}

		internal static bool Send(GameObject go, string name, object value)
		{
			if (go == null || !go.activeInHierarchy) return false;
			bool received = false;
			foreach (var c in go.components.ToArray())
				if (c is Behaviour && !c.destroyed) received |= Call(c, name, value);
			return received;
		}

		// Components and activation
		internal static Type FindType(string name)
		{
			Type t;
			if (!typeCache.TryGetValue(name, out t))
			{
				t = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null).ToArray(); } })
					.FirstOrDefault(x => (x.Name == name || x.FullName == name) && typeof(Component).IsAssignableFrom(x));
				if (t != null) typeCache[name] = t;
			}
			return t;
		}

		internal static Component AddComponent(GameObject go, Type type)
		{
			if (type == null || type.IsAbstract) { Debug.LogError("AddComponent: no such component type"); return null; }
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (go.GetComponent(req.m_Type0) == null) AddComponent(go, req.m_Type0.IsAbstract ? FindConcrete(req.m_Type0) : req.m_Type0);
			var c = (Component)Activator.CreateInstance(type, true);
			c.Attach(go);
			FillSerialized(c, 0);
			go.components.Add(c);
			Refresh(go);
			return c;
		}

		static Type FindConcrete(Type t)
		{
			return t == typeof(Collider) ? FindType("BoxCollider") : t == typeof(Renderer) ? FindType("MeshRenderer") : t;
		}

		static void FillSerialized(object obj, int depth)
		{
			if (depth > 3) return;
			for (var t = obj.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsNotSerialized || f.GetValue(obj) != null) continue;
					if (!f.IsPublic && f.GetCustomAttributes(typeof(SerializeField), true).Length == 0) continue;
					var ft = f.FieldType;
					object value = null;
					if (ft.IsArray) value = Array.CreateInstance(ft.GetElementType(), 0);
					else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) value = Activator.CreateInstance(ft);
					else if (ft.IsClass && ft.IsSerializable && !typeof(Object).IsAssignableFrom(ft) && ft != typeof(string)
						&& !typeof(Delegate).IsAssignableFrom(ft) && ft.Assembly != typeof(object).Assembly && ft.GetConstructor(Type.EmptyTypes) != null)
					{
						value = Activator.CreateInstance(ft);
						FillSerialized(value, depth + 1);
					}
					if (value != null) f.SetValue(obj, value);
				}
		}

		// Brings every behaviour under go in line with its GameObject's activity: Awake once, then OnEnable/OnDisable.
		internal static void Refresh(GameObject go)
		{
			if (go == null || go.destroyed) return;
			bool active = go.activeInHierarchy;
			foreach (var c in go.components.ToArray())
			{
				var b = c as Behaviour;
				if (b == null || b.destroyed) continue;
				if (active && !b.awoken)
				{
					b.awoken = true;
					Call(b, "Awake", null);
				}
				bool want = active && b.enabled && b.awoken && !b.destroyed;
				if (want != b.engineEnabled)
				{
					b.engineEnabled = want;
					if (!want) StopCoroutines(b as MonoBehaviour, co => !co.owner.gameObject.activeInHierarchy);
					Call(b, want ? "OnEnable" : "OnDisable", null);
				}
			}
			foreach (var child in go.transform.children.ToArray()) Refresh(child.gameObject);
		}

		internal static void ScheduleDestroy(Object obj, float t)
		{
			if (!pendingDestroys.Any(p => ReferenceEquals(p.Key, obj)))
				pendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
		}

		internal static void DestroyGameObject(GameObject go)
		{
			if (go.destroyed) return;
			foreach (var child in go.transform.children.ToArray()) DestroyGameObject(child.gameObject);
			foreach (var c in go.components.ToArray()) if (!(c is Transform)) DestroyComponent(c);
			go.destroyed = true;
			go.transform.destroyed = true;
			if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
			Objects.Remove(go);
		}

		internal static void DestroyComponent(Component c)
		{
			if (c.destroyed) return;
			if (c is Transform) { DestroyGameObject(c.gameObject); return; }
			var b = c as Behaviour;
			if (b != null)
			{
				if (b.engineEnabled) { b.engineEnabled = false; Call(b, "OnDisable", null); }
				if (b.awoken) Call(b, "OnDestroy", null);
				coroutines.RemoveAll(co => co.owner == b);
				invokes.RemoveAll(i => i.owner == b);
			}
			c.destroyed = true;
			c.gameObject.components.Remove(c);
		}

		// Invoke
		internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
		{
			invokes.Add(new InvokeEntry { owner = owner, method = method, at = Time.time + time, repeat = repeat });
		}
		internal static void CancelInvoke(MonoBehaviour owner, string method)
		{
			invokes.RemoveAll(i => i.owner == owner && (method == null || i.method == method));
		}
		static void RunInvokes()
		{
			foreach (var i in invokes.ToArray())
			{
				if (!invokes.Contains(i) || i.at > Time.time + 1e-5f) continue;
				if (i.owner.destroyed) { invokes.Remove(i); continue; }
				if (i.repeat > 0f) i.at += i.repeat; else invokes.Remove(i);
				if (i.owner.gameObject.activeInHierarchy) Call(i.owner, i.method, null);
			}
		}

		// Coroutines
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			var c = new Coroutine { owner = owner, methodName = name };
			if (routine == null) { c.done = true; return c; }
			c.stack.Push(routine);
			coroutines.Add(c);
			Step(c);
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
		{
			if (owner == null) return;
			foreach (var c in coroutines.Where(c => c.owner == owner && which(c)).ToArray())
			{
				c.done = true;
				coroutines.Remove(c);
			}
		}

		static bool Ready(Coroutine c)
		{
			var w = c.waitingOn;
			if (w is WaitForSeconds) return Time.time + 1e-5f >= c.resumeAt;
			var y = w as YieldInstruction;
			return y == null || !y.keepWaiting;
		}

		static void Resume(Func<Coroutine, bool> which)
		{
			foreach (var c in coroutines.ToArray())
				if (!c.done && coroutines.Contains(c) && !c.owner.destroyed && c.owner.gameObject.activeInHierarchy && which(c))
					Step(c);
		}

		static void Step(Coroutine c)
		{
			c.steppedFrame = Time.frameCount;
			while (!c.done)
			{
				var top = c.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e)
				{
					Debug.LogException(e);
					more = false;
					c.stack.Clear();
				}
				if (!more)
				{
					if (c.stack.Count > 0) c.stack.Pop();
					if (c.stack.Count == 0) { c.done = true; coroutines.Remove(c); }
					continue;
				}
				var current = top.Current;
				var nested = current as IEnumerator;
				if (nested != null) { c.stack.Push(nested); continue; }
				c.waitingOn = current;
				var wait = current as WaitForSeconds;
				if (wait != null) c.resumeAt = Time.time + wait.seconds;
				return;
			}
		}
	}
}
