// Stand-in for UnityEngine.Object (Unity engine, not available here): names, Instantiate (clones the hierarchy
// and its components, references inside the clone remapped), Destroy, FindObjectOfType; a destroyed object is null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		string objName;

		public virtual string name { get { return objName; } set { objName = value; } }

		public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
		public override bool Equals(object other) { return other is Object ? this == (Object)other : other == null && IsNull(this); }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }

		// Destruction
		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			Host.ScheduleDestroy(obj, t);
		}
		public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			if (IsNull(obj)) return;
			obj.DestroyNow();
		}
		internal virtual void DestroyNow() { destroyed = true; }

		// Finding
		public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
		public static Object[] FindObjectsOfType(Type type)
		{
			var found = new List<Object>();
			foreach (var go in Host.Objects.ToArray())
			{
				if (go.destroyed || !go.activeInHierarchy) continue;
				if (type.IsAssignableFrom(typeof(GameObject))) found.Add(go);
				foreach (var c in go.components)
					if (type.IsInstanceOfType(c) && !c.destroyed) found.Add(c);
			}
			return found.ToArray();
		}
		public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }

		// Instantiation
		public static Object Instantiate(Object original) { return Clone(original, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, position, rotation); }

		static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
			if (srcGo == null)
			{
				var copy = (Object)original.MemberwiseClone();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object>();
			var rootCopy = CloneHierarchy(srcGo, null, map);
			rootCopy.name = srcGo.name + "(Clone)";
			foreach (var pair in map.ToArray())
				if (pair.Key is Component && !(pair.Key is Transform))
					CopyFields((Component)pair.Key, (Component)pair.Value, map);
			if (position.HasValue) rootCopy.transform.position = position.Value;
			if (rotation.HasValue) rootCopy.transform.rotation = rotation.Value;
			Host.Refresh(rootCopy);
			return original is GameObject ? rootCopy : map[original];
		}

		static GameObject CloneHierarchy(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			var go = new GameObject(src.name, true);
			go.tag = src.tag;
			go.layer = src.layer;
			go.activeSelfValue = src.activeSelf;
			map[src] = go;
			map[src.transform] = go.transform;
			go.transform.localPosition = src.transform.localPosition;
			go.transform.localRotation = src.transform.localRotation;
			go.transform.localScale = src.transform.localScale;
			if (parent != null) go.transform.SetParentInternal(parent, false);
			foreach (var c in src.components)
			{
				if (c is Transform || c.destroyed) continue;
				// Every field, private and unserialized ones included, is carried into the clone
				// here, unlike Unity, which copies only serialized fields and leaves the others at
				// the values the component's initializers give.
				var copy = (Component)c.MemberwiseClone();
				copy.ResetEngineState(go);
				go.components.Add(copy);
				map[c] = copy;
			}
			foreach (Transform child in src.transform.children.ToArray())
				CloneHierarchy(child.gameObject, go.transform, map);
			return go;
		}

		static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
		{
			for (var t = src.GetType(); t != null && t != typeof(Component); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.FieldType.IsPrimitive || f.FieldType == typeof(string) || f.FieldType.IsEnum) continue;
					// The engine's own state (fields named engine...) is copied by ResetEngineState.
					if (f.DeclaringType.Assembly == typeof(Object).Assembly && f.Name.StartsWith("engine")) continue;
					f.SetValue(dst, Remap(f.GetValue(src), map, 0));
				}
		}

		static object Remap(object value, Dictionary<Object, Object> map, int depth)
		{
			if (value == null || depth > 4) return value;
			var o = value as Object;
			if (!ReferenceEquals(o, null)) { Object m; return map.TryGetValue(o, out m) ? m : value; }
			var type = value.GetType();
			if (type.IsArray)
			{
				var arr = (Array)((Array)value).Clone();
				for (int i = 0; i < arr.Length; i++) arr.SetValue(Remap(arr.GetValue(i), map, depth + 1), i);
				return arr;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				var list = (IList)Activator.CreateInstance(type);
				foreach (var item in (IList)value) list.Add(Remap(item, map, depth + 1));
				return list;
			}
			if (type.IsClass && type.IsSerializable && type.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(type))
			{
				var copy = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(value, null);
				foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if (!f.FieldType.IsPrimitive && f.FieldType != typeof(string))
						f.SetValue(copy, Remap(f.GetValue(value), map, depth + 1));
				return copy;
			}
			return value;
		}
	}
}
