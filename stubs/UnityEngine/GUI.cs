// Stand-in for Unity's GUI (IMGUI, Unity engine, not available here): the GUI state (skin, matrix, color,
// enabled, depth, tooltip), groups, scroll views, labels, textures, buttons, toggles and windows, run by GUIFrame.
namespace UnityEngine
{
	public static class GUI
	{
		public delegate void WindowFunction(int id);

		static GUISkin currentSkin;
		internal static GUISkin defaultSkin = new GUISkin();

		/// <summary>Setting null gives the built-in skin back.</summary>
		public static GUISkin skin
		{
			get { return currentSkin != null ? currentSkin : defaultSkin; }
			set { currentSkin = value; }
		}
		public static Matrix4x4 matrix = Matrix4x4.identity;
		public static Color color = Color.white;
		public static bool enabled = true;
		/// <summary>
		/// Here it is only stored, and reset to 0 before each pass; Unity uses it to order the
		/// OnGUI calls of different behaviours.
		/// </summary>
		public static int depth;
		public static string tooltip = string.Empty;

		/// <summary>
		/// The style argument is ignored here, as it is in Button and Toggle below; Unity draws and
		/// sizes the content with it.
		/// </summary>
		public static void Label(Rect position, string text, GUIStyle style) { GUIFrame.Record("Label", GUIFrame.ToScreen(position), text, null); }
		public static void Label(Rect position, Texture image, GUIStyle style) { GUIFrame.Record("Label", GUIFrame.ToScreen(position), null, image); }

		public static void DrawTexture(Rect position, Texture image) { DrawTexture(position, image, ScaleMode.StretchToFill); }
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode)
		{
			if (image == null)
			{
				Debug.LogWarning("null texture passed to GUI.DrawTexture");
				return;
			}
			GUIFrame.Record("Texture", GUIFrame.ToScreen(position), null, image);
		}

		public static bool Button(Rect position, string text, GUIStyle style) { return Button(position, new GUIContent(text), style); }
		public static bool Button(Rect position, GUIContent content, GUIStyle style) { return GUIFrame.Control("Button", position, content, false); }
		public static bool RepeatButton(Rect position, GUIContent content) { return GUIFrame.Control("RepeatButton", position, content, false); }
		public static bool Toggle(Rect position, bool value, GUIContent content, GUIStyle style)
		{
			return GUIFrame.Control("Toggle", position, content, false) ? !value : value;
		}

		public static void BeginGroup(Rect position) { GUIFrame.PushGroup(new Vector2(position.x, position.y), GUIFrame.ToScreen(position)); }
		public static void EndGroup() { GUIFrame.PopGroup(); }

		/// <summary>The scroll position is kept within the part of viewRect that does not fit in position.</summary>
		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect)
		{
			scrollPosition.x = Mathf.Clamp(scrollPosition.x, 0f, Mathf.Max(0f, viewRect.width - position.width));
			scrollPosition.y = Mathf.Clamp(scrollPosition.y, 0f, Mathf.Max(0f, viewRect.height - position.height));
			GUIFrame.PushGroup(new Vector2(position.x - scrollPosition.x - viewRect.x, position.y - scrollPosition.y - viewRect.y), GUIFrame.ToScreen(position));
			return scrollPosition;
		}
		public static void EndScrollView() { GUIFrame.PopGroup(); }

		public static void BringWindowToFront(int windowID) { GUIFrame.BringToFront(windowID); }
	}
}
