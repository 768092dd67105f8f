// Stand-in for Unity's GUISkin, GUIStyle and GUIContent (IMGUI, Unity engine, not available here): a skin holds
// named styles found by name whatever the case (box, button, toggle, label, window); a style keeps its
// alignment and font size and measures text with a plain font model (glyphs half the font size wide, lines
// 1.25 times it high, words wrapped at the width).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class GUISkin : Object
	{
		readonly Dictionary<string, GUIStyle> styles = new Dictionary<string, GUIStyle>(StringComparer.OrdinalIgnoreCase);

		public GUISkin()
		{
			foreach (string styleName in new string[] { "box", "button", "toggle", "label", "window" })
				styles[styleName] = new GUIStyle();
		}

		public GUIStyle label { get { return styles["label"]; } }

		public GUIStyle FindStyle(string styleName)
		{
			GUIStyle style;
			if (styles.TryGetValue(styleName, out style))
				return style;
			Debug.LogWarning("Unable to find style '" + styleName + "' in skin '" + name + "'");
			return null;
		}
	}

	[Serializable]
	public class GUIStyle
	{
		/// <summary>Used when fontSize is 0, as the skin's font size.</summary>
		const int DefaultFontSize = 12;

		public TextAnchor alignment;
		public int fontSize;

		static readonly GUIStyle noStyle = new GUIStyle();
		public static GUIStyle none { get { return noStyle; } }

		public GUIStyle() { }
		public GUIStyle(GUIStyle other)
		{
			alignment = other.alignment;
			fontSize = other.fontSize;
		}

		float Size { get { return fontSize > 0 ? fontSize : DefaultFontSize; } }

		public float CalcHeight(GUIContent content, float width)
		{
			if (content.image != null)
				return content.image.height;
			return Lines(content.text, width) * Size * 1.25f;
		}

		internal Vector2 CalcSize(GUIContent content)
		{
			if (content.image != null)
				return new Vector2(content.image.width, content.image.height);
			int longest = 0;
			foreach (string line in (content.text ?? string.Empty).Split('\n'))
				longest = Math.Max(longest, line.Length);
			return new Vector2(longest * Size * 0.5f, Lines(content.text, float.MaxValue) * Size * 1.25f);
		}

		/// <summary>Lines the text takes at this width: each paragraph wraps between words.</summary>
		int Lines(string text, float width)
		{
			int perLine = Math.Max(1, (int)(width / (Size * 0.5f)));
			int lines = 0;
			foreach (string paragraph in (text ?? string.Empty).Split('\n'))
			{
				lines++;
				int used = 0;
				foreach (string word in paragraph.Split(' '))
				{
					int length = used == 0 ? word.Length : used + 1 + word.Length;
					if (used > 0 && length > perLine)
					{
						lines++;
						length = word.Length;
					}
					// A word longer than a line is broken across lines.
					while (length > perLine)
					{
						lines++;
						length -= perLine;
					}
					used = length;
				}
			}
			return lines;
		}
	}

	[Serializable]
	public class GUIContent
	{
		public string text = string.Empty;
		public Texture image;

		public GUIContent() { }
		public GUIContent(string text) { this.text = text; }
		public GUIContent(Texture image) { this.image = image; }
		public GUIContent(string text, Texture image)
		{
			this.text = text;
			this.image = image;
		}
	}
}
