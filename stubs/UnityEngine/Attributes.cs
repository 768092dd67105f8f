// Stand-in for Unity's script attributes (Unity engine, not available here); RequireComponent is honoured
// by AddComponent.
using System;

namespace UnityEngine
{
	/// <summary>
	/// Attribute classes for marking code; of these, only RequireComponent keeps its argument, in
	/// m_Type0.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute { }

	[AttributeUsage(AttributeTargets.Method)]
	public sealed class ContextMenu : Attribute { public ContextMenu(string name) { } }
}
