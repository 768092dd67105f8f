// Stand-in for Unity's IMGUI event dispatch (Unity engine, not available here): each frame OnGUI runs with a
// Layout then a Repaint event, before those with each mouse event the host's part queued (a Layout pass, then
// the event); windows opened in a pass run after OnGUI returns. The host's part queues clicks at a screen point
// (GUI coordinates: pixels, y down) or for a GUILayout control's text, and reads what the last Repaint drew.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class GUIFrame
	{
		/// <summary>
		/// One thing a Repaint drew. kind: Label, Button, RepeatButton, Toggle, Texture or Window; rect: on screen,
		/// after GUI.matrix, groups, areas and scroll views (GUILayout items, laid out by no engine here, get the
		/// rect of the area or window holding them); color: GUI.color when it was drawn.
		/// </summary>
		public sealed class Drawing
		{
			public string kind;
			public Rect rect;
			public string text;
			public Texture texture;
			public Color color;
			public override string ToString() { return kind + " " + rect + " " + (text ?? (texture != null ? texture.name : "")); }
		}

		class Group { public Vector2 offset; public Rect screen; }
		class Window { public int id; public Rect rect; public GUI.WindowFunction func; public string title; public Matrix4x4 matrix; public GUISkin skin; public Color color; public bool enabled; public int depth; }

		static readonly List<Event> queue = new List<Event>();
		static readonly List<Group> groups = new List<Group>();
		static readonly List<Window> windows = new List<Window>();
		static readonly List<int> windowOrder = new List<int>();
		static List<Drawing> drawing;
		static Vector2 pointer = new Vector2(float.NaN, float.NaN);
		static Vector2 queuedPointer = new Vector2(float.NaN, float.NaN);
		static int controlId;
		static int hotControl;

		/// <summary>What the last Repaint drew, in drawing order.</summary>
		public static List<Drawing> Drawn { get; private set; }

		static GUIFrame()
		{
			Drawn = new List<Drawing>();
			Host.Resetting += () =>
			{
				queue.Clear();
				windowOrder.Clear();
				Drawn = new List<Drawing>();
				GUI.defaultSkin = new GUISkin();
				pointer = queuedPointer = new Vector2(float.NaN, float.NaN);
				hotControl = 0;
			};
		}

		/// <summary>Queues a mouse-down then a mouse-up at a screen point for the next frame.</summary>
		public static void Click(Vector2 point) { Press(point); Release(); }

		/// <summary>Queues a mouse-down at a screen point; the button stays held (RepeatButton answers every Repaint) until Release.</summary>
		public static void Press(Vector2 point)
		{
			queuedPointer = point;
			queue.Add(new Event(EventType.MouseDown, point, null));
		}

		/// <summary>Queues a mouse-up where the mouse was last pressed.</summary>
		public static void Release() { queue.Add(new Event(EventType.MouseUp, queuedPointer, null)); }

		/// <summary>Queues a mouse-down then a mouse-up on the GUILayout button or toggle showing this text.</summary>
		public static void ClickText(string text)
		{
			Vector2 nowhere = new Vector2(float.NaN, float.NaN);
			queue.Add(new Event(EventType.MouseDown, nowhere, text));
			queue.Add(new Event(EventType.MouseUp, nowhere, text));
		}

		/// <summary>Called by the frame loop once a frame; onGUI calls OnGUI on every behaviour.</summary>
		public static void Run(Action onGUI)
		{
			Event[] events = queue.ToArray();
			queue.Clear();
			foreach (Event e in events)
			{
				if (e.text == null)
					pointer = e.point;
				Pass(onGUI, new Event(EventType.Layout, pointer, null));
				Pass(onGUI, e);
			}
			Pass(onGUI, new Event(EventType.Layout, pointer, null));
			drawing = new List<Drawing>();
			Pass(onGUI, new Event(EventType.Repaint, pointer, null));
			Drawn = drawing;
			drawing = null;
		}

		static void Pass(Action onGUI, Event e)
		{
			EventType type = e.type;
			windows.Clear();
			controlId = 0;
			GUI.tooltip = string.Empty;
			ResetState(null, Matrix4x4.identity, Color.white, true, 0);
			Event.current = e;
			onGUI();
			// Windows brought to the front run last, so they draw on top and their controls take the click.
			windows.Sort((a, b) => windowOrder.IndexOf(a.id).CompareTo(windowOrder.IndexOf(b.id)));
			foreach (Window w in windows.ToArray())
			{
				ResetState(w.skin, w.matrix, w.color, w.enabled, w.depth);
				Event.current = new Event(type, e.point, e.text);
				Rect screen = ToScreen(w.rect);
				Record("Window", screen, w.title, null);
				groups.Add(new Group { offset = new Vector2(w.rect.x, w.rect.y), screen = screen });
				try { w.func(w.id); }
				catch (Exception ex) { Debug.LogException(ex); }
			}
			windows.Clear();
			groups.Clear();
			Event.current = null;
		}

		static void ResetState(GUISkin skin, Matrix4x4 matrix, Color color, bool enabled, int depth)
		{
			groups.Clear();
			GUI.skin = skin;
			GUI.matrix = matrix;
			GUI.color = color;
			GUI.enabled = enabled;
			GUI.depth = depth;
		}

		internal static Rect AddWindow(int id, Rect rect, GUI.WindowFunction func, string title)
		{
			if (!windowOrder.Contains(id))
				windowOrder.Add(id);
			windows.Add(new Window { id = id, rect = rect, func = func, title = title, matrix = GUI.matrix, skin = GUI.skin, color = GUI.color, enabled = GUI.enabled, depth = GUI.depth });
			return rect;
		}

		internal static void BringToFront(int id)
		{
			windowOrder.Remove(id);
			windowOrder.Add(id);
		}

		static Vector2 Offset { get { return groups.Count > 0 ? groups[groups.Count - 1].offset : Vector2.zero; } }

		/// <summary>A point of the current group in the groups' outermost space (before GUI.matrix).</summary>
		internal static Vector2 Unclip(Vector2 local) { Vector2 o = Offset; return new Vector2(local.x + o.x, local.y + o.y); }

		/// <summary>A local rect (in the current group) on screen: its corners through GUI.matrix, bounded.</summary>
		internal static Rect ToScreen(Rect local)
		{
			Vector2 o = Offset;
			float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
			foreach (Vector2 c in new Vector2[] { new Vector2(local.xMin, local.yMin), new Vector2(local.xMax, local.yMin), new Vector2(local.xMin, local.yMax), new Vector2(local.xMax, local.yMax) })
			{
				Vector3 p = GUI.matrix.MultiplyPoint(new Vector3(c.x + o.x, c.y + o.y, 0f));
				minX = Mathf.Min(minX, p.x);
				minY = Mathf.Min(minY, p.y);
				maxX = Mathf.Max(maxX, p.x);
				maxY = Mathf.Max(maxY, p.y);
			}
			return new Rect(minX, minY, maxX - minX, maxY - minY);
		}

		/// <summary>Moves local drawing by offset for the group's contents; screen is the group's own rect.</summary>
		internal static void PushGroup(Vector2 offset, Rect screen)
		{
			Vector2 o = Offset;
			groups.Add(new Group { offset = new Vector2(o.x + offset.x, o.y + offset.y), screen = screen });
		}

		internal static void PopGroup()
		{
			if (groups.Count == 0)
				throw new InvalidOperationException("You are popping more GUIClips than you are pushing.");
			groups.RemoveAt(groups.Count - 1);
		}

		/// <summary>Where GUILayout items go: the innermost area, group or window, else the screen.</summary>
		internal static Rect LayoutRect
		{
			get { return groups.Count > 0 ? groups[groups.Count - 1].screen : new Rect(0f, 0f, Screen.width, Screen.height); }
		}

		internal static void Record(string kind, Rect screen, string text, Texture texture)
		{
			if (drawing != null && Event.current != null && Event.current.type == EventType.Repaint)
				drawing.Add(new Drawing { kind = kind, rect = screen, text = text, texture = texture, color = GUI.color });
		}

		/// <summary>
		/// A button, toggle or repeat button: a mouse-down on it makes it the hot control, and the mouse-up that
		/// follows on it clicks it. A rect control is hit at its screen rect, a layout control by its text.
		/// A repeat button also answers every Repaint while held down on it.
		/// </summary>
		internal static bool Control(string kind, Rect local, GUIContent content, bool layout)
		{
			int id = ++controlId;
			Event e = Event.current;
			Rect screen = layout ? LayoutRect : ToScreen(local);
			string text = content != null ? content.text : null;
			bool hit = layout ? e.text != null && e.text == text : e.text == null && screen.Contains(e.point);
			switch (e.type)
			{
				case EventType.MouseDown:
					if (hit && GUI.enabled)
					{
						hotControl = id;
						e.Use();
					}
					return false;
				case EventType.MouseUp:
					if (hotControl != id)
						return false;
					hotControl = 0;
					e.Use();
					return hit;
				case EventType.Repaint:
					Record(kind, screen, text, content != null ? content.image : null);
					return kind == "RepeatButton" && hotControl == id && hit;
			}
			return false;
		}
	}
}
