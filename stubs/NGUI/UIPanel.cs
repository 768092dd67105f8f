// Stand-in for NGUI's UIPanel, UIScrollView and UIGrid (NGUI plug-in, not available here): the panel's view
// size (the screen), a scroll view that goes back to where it started, and a grid that lays its active children
// out in a row of cells.
using UnityEngine;

public class UIPanel : UIRect
{
	[SerializeField] float mAlpha = 1f;

	public override float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }

	public Vector2 GetViewSize()
	{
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
	public float cellWidth = 200f;
	/// Set to lay the grid out again at its next Update.
	public bool repositionNow = false;

	void Update()
	{
		if (!repositionNow) return;
		repositionNow = false;
		Reposition();
	}

	/// Places the active children in their order on one line, x to the right.
	public void Reposition()
	{
		int x = 0;
		foreach (Transform t in transform)
		{
			if (!t.gameObject.activeSelf) continue;
			float z = t.localPosition.z;
			t.localPosition = new Vector3(cellWidth * x++, 0f, z);
		}
	}
}
