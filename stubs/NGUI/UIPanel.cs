// Stand-in for NGUI's UIPanel, UIScrollView and UIGrid (NGUI plug-in, not available here): the panel's view
// size (its clip region, or the screen), a scroll view that goes back to where it started, and a grid that lays
// its active children out in cells.
using UnityEngine;

public class UIPanel : UIRect
{
	/// Size of the clip region; zero means no clipping.
	public Vector2 clipSize;
	[SerializeField] float mAlpha = 1f;

	public override float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }

	public Vector2 GetViewSize()
	{
		if (clipSize.x > 0f && clipSize.y > 0f) return clipSize;
		return new Vector2(Screen.width, Screen.height);
	}
}

[RequireComponent(typeof(UIPanel))]
public class UIScrollView : MonoBehaviour
{
	Vector3 mStartPosition;

	void Awake() { mStartPosition = transform.localPosition; }

	/// Scrolls back to the start: the content returns to where it was when the view was made.
	public void ResetPosition() { transform.localPosition = mStartPosition; }
}

public class UIGrid : MonoBehaviour
{
	public enum Arrangement { Horizontal, Vertical }

	public Arrangement arrangement = Arrangement.Horizontal;
	/// Cells per line; 0 puts every child on one line.
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	/// Set to lay the grid out again at its next Update.
	public bool repositionNow = false;

	void Update()
	{
		if (!repositionNow) return;
		repositionNow = false;
		Reposition();
	}

	/// Places the active children in their order, line by line: x to the right, y downwards.
	public void Reposition()
	{
		int x = 0, y = 0;
		foreach (Transform t in transform)
		{
			if (!t.gameObject.activeSelf) continue;
			float z = t.localPosition.z;
			t.localPosition = arrangement == Arrangement.Horizontal
				? new Vector3(cellWidth * x, -cellHeight * y, z)
				: new Vector3(cellWidth * y, -cellHeight * x, z);
			if (++x >= maxPerLine && maxPerLine > 0)
			{
				x = 0;
				++y;
			}
		}
	}
}
