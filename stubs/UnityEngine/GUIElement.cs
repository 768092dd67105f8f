// Stand-in for UnityEngine's GUIElement, GUIText and GUITexture (Unity engine, not available here): nothing is
// drawn; GUIText keeps its text. A GUITexture covers the screen rect given by its transform in viewport units
// (position the centre, localScale the size) plus the pixel inset; HitTest tells whether a point is inside.
namespace UnityEngine
{
	public class GUIElement : Behaviour
	{
		internal virtual Rect GetScreenRect() { return new Rect(0f, 0f, 0f, 0f); }
		public bool HitTest(Vector3 screenPosition) { return GetScreenRect().Contains(screenPosition); }
	}

	public sealed class GUIText : GUIElement
	{
		public string text { get; set; }
	}

	public sealed class GUITexture : GUIElement
	{
		public Rect pixelInset { get; set; }

		internal override Rect GetScreenRect()
		{
			Vector3 p = transform.position, s = transform.localScale;
			float w = s.x * Screen.width, h = s.y * Screen.height;
			return new Rect(p.x * Screen.width - w / 2f + pixelInset.x, p.y * Screen.height - h / 2f + pixelInset.y,
				w + pixelInset.width, h + pixelInset.height);
		}
	}
}
