// Stand-in for Unity's GUIUtility and GUILayoutUtility (IMGUI, Unity engine, not available here): rotation of
// GUI.matrix about a pivot, and a rect for content (no layout engine: at the holder's top-left, content-sized).
namespace UnityEngine
{
	public static class GUIUtility
	{
		/// <summary>Turns what is drawn next by angle degrees about pivot (a point in the current group).</summary>
		public static void RotateAroundPivot(float angle, Vector2 pivotPoint)
		{
			Vector2 p = GUIFrame.Unclip(pivotPoint);
			Vector3 pivot = new Vector3(p.x, p.y, 0f);
			GUI.matrix = Matrix4x4.TRS(pivot, Quaternion.Euler(0f, 0f, angle), Vector3.one) * Matrix4x4.TRS(-pivot, Quaternion.identity, Vector3.one) * GUI.matrix;
		}
	}

	public static class GUILayoutUtility
	{
		public static Rect GetRect(GUIContent content, GUIStyle style)
		{
			Vector2 size = style.CalcSize(content);
			return new Rect(0f, 0f, size.x, size.y);
		}
	}
}
