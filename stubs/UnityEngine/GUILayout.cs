// Stand-in for Unity's GUILayout (IMGUI, Unity engine, not available here): no layout engine; areas move what
// is inside them, items are recorded with the rect of the area or window holding them, and a button or
// toggle answers a click the host's part queued for its text (GUIFrame.ClickText).
namespace UnityEngine
{
	/// <summary>A size option; with no layout engine here it changes nothing.</summary>
	public sealed class GUILayoutOption
	{
		internal GUILayoutOption() { }
	}

	public static class GUILayout
	{
		public static void Label(string text, params GUILayoutOption[] options) { Label(text, GUI.skin.label, options); }
		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { GUIFrame.Record("Label", GUIFrame.LayoutRect, text, null); }
		public static void Label(Texture image, GUIStyle style, params GUILayoutOption[] options) { GUIFrame.Record("Label", GUIFrame.LayoutRect, null, image); }

		public static bool Button(string text, params GUILayoutOption[] options) { return GUIFrame.Control("Button", new Rect(), new GUIContent(text), true); }
		public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { return GUIFrame.Control("Button", new Rect(), new GUIContent(text), true); }
		public static bool Toggle(bool value, GUIContent content, GUIStyle style, params GUILayoutOption[] options)
		{
			return GUIFrame.Control("Toggle", new Rect(), content, true) ? !value : value;
		}

		public static void BeginArea(Rect screenRect) { GUI.BeginGroup(screenRect); }
		public static void EndArea() { GUI.EndGroup(); }
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static void BeginVertical(params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		public static void FlexibleSpace() { }
		public static void Space(float pixels) { }

		/// <summary>Moves the items inside up and left by the scroll position, which is returned as given.</summary>
		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options)
		{
			Rect view = GUIFrame.LayoutRect;
			GUIFrame.PushGroup(new Vector2(-scrollPosition.x, -scrollPosition.y), new Rect(view.x - scrollPosition.x, view.y - scrollPosition.y, view.width, view.height));
			return scrollPosition;
		}
		public static void EndScrollView() { GUIFrame.PopGroup(); }

		/// <summary>Opens the window for this pass; func runs after OnGUI returns. The rect comes back as given.</summary>
		public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, GUIStyle style, params GUILayoutOption[] options)
		{
			return GUIFrame.AddWindow(id, screenRect, func, text);
		}

		public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
		public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }
		public static GUILayoutOption ExpandWidth(bool expand) { return new GUILayoutOption(); }
		public static GUILayoutOption ExpandHeight(bool expand) { return new GUILayoutOption(); }
	}
}
