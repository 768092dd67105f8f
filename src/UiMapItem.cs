/*
 * Places an NGUI element at a point inside its parent widget, such as a marker on a map. position
 * runs from the chosen pivot corner toward the opposite corner. It is either a 0 to 1 fraction or
 * a pixel count on the parent's texture, sprite or widget size. At runtime, Update reruns
 * UpdatePosition whenever the parent's size changes, including the first frame, because the cached
 * size starts at zero. In the editor, ticking setToCurrentPosition makes SetToCurrent read the
 * current location back into position.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
public class UiMapItem : MonoBehaviour
{
	public enum pivotPoint
	{
		topLeft,
		topRight,
		bottomLeft,
		bottomRight
	}

	public enum posistionType
	{
		PIXELS,
		PERCENTS
	}

	public UiMapItem.posistionType unitType;

	/// <summary>
	/// A trigger for edit mode, cleared after use and also cleared on Start.
	/// </summary>
	public bool setToCurrentPosition;

	public UiMapItem.pivotPoint pivot;

	public Vector2 position;

	private UIWidget uiParent;

	/// <summary>
	/// The parent's size at the last placement, compared in Update to detect resizes.
	/// </summary>
	private int parentSizeWidth;

	private int parentSizeHeight;

	private bool isInit;

	public SendMessageObject[] messages;

	public Action<string> onClickDelegate;

	private void Start()
	{
		this.setToCurrentPosition = false;
	}

	private void OnEnable()
	{
		if (!this.isInit)
		{
			this.Init();
		}
	}

	private void Init()
	{
		UIWidget widget = base.GetComponent<UIWidget>();
		if (widget != null)
		{
			// Removes this widget's anchoring, since this component sets its position directly.
			widget.SetAnchor(null);
		}
		// The search starts at the transform's parent, so this object's own widget is never taken.
		this.uiParent = NGUITools.FindInParents<UIWidget>(base.transform.parent);
		if (this.uiParent == null)
		{
			return;
		}
		// isInit stays false when no parent widget is found, so OnEnable and the runtime Update
		// retry Init.
		this.isInit = true;
	}

	public void UpdatePosition()
	{
		// NGUI corners run bottom-left, top-left, top-right, bottom-right. Each pivot is paired
		// with its diagonal opposite.
		Vector3 pivotCorner = this.uiParent.localCorners[1];
		Vector2 oppositeCorner = this.uiParent.localCorners[3];
		switch (this.pivot)
		{
		case UiMapItem.pivotPoint.topLeft:
			pivotCorner = this.uiParent.localCorners[1];
			oppositeCorner = this.uiParent.localCorners[3];
			break;
		case UiMapItem.pivotPoint.topRight:
			pivotCorner = this.uiParent.localCorners[2];
			oppositeCorner = this.uiParent.localCorners[0];
			break;
		case UiMapItem.pivotPoint.bottomLeft:
			pivotCorner = this.uiParent.localCorners[0];
			oppositeCorner = this.uiParent.localCorners[2];
			break;
		case UiMapItem.pivotPoint.bottomRight:
			pivotCorner = this.uiParent.localCorners[3];
			oppositeCorner = this.uiParent.localCorners[1];
			break;
		}
		Vector2 ratio = this.position;
		if (this.unitType == UiMapItem.posistionType.PIXELS)
		{
			// Pixel units are divided by the texture size first, then the sprite size, then the
			// widget size. For example, 256 on a 1024-wide texture gives 0.25, even if the widget
			// is drawn 500 wide.
			ratio = new Vector2(this.position.x / this.uiParent.width, this.position.y / this.uiParent.height);
			UITexture texture = this.uiParent.GetComponent<UITexture>();
			if (texture != null && texture.mainTexture != null)
			{
				ratio = new Vector2(this.position.x / texture.mainTexture.width, this.position.y / texture.mainTexture.height);
				Debug.LogWarning("MAIN MAP TEXTURE :" + texture.mainTexture.width + " " + texture.mainTexture.height);
			}
			else
			{
				UISprite sprite = this.uiParent.GetComponent<UISprite>();
				if (sprite != null)
				{
					ratio = new Vector2(this.position.x / sprite.GetAtlasSprite().width, this.position.y / sprite.GetAtlasSprite().height);
					Debug.LogWarning("MAIN MAP SPRITE :" + sprite.GetAtlasSprite().width + " " + sprite.GetAtlasSprite().height);
				}
			}
		}
		// Mathf.Lerp clamps each ratio to 0 to 1, so the item stays within the parent rectangle.
		base.transform.localPosition = UiMapItem.Lerp2D(pivotCorner, oppositeCorner, ratio);
		this.parentSizeWidth = this.uiParent.width;
		this.parentSizeHeight = this.uiParent.height;
	}

	public void SetToCurrent()
	{
		this.Init();
		Vector3 pivotCorner = this.uiParent.localCorners[1];
		Vector2 oppositeCorner = this.uiParent.localCorners[3];
		switch (this.pivot)
		{
		case UiMapItem.pivotPoint.topLeft:
			pivotCorner = this.uiParent.localCorners[1];
			oppositeCorner = this.uiParent.localCorners[3];
			break;
		case UiMapItem.pivotPoint.topRight:
			pivotCorner = this.uiParent.localCorners[2];
			oppositeCorner = this.uiParent.localCorners[0];
			break;
		case UiMapItem.pivotPoint.bottomLeft:
			pivotCorner = this.uiParent.localCorners[0];
			oppositeCorner = this.uiParent.localCorners[2];
			break;
		case UiMapItem.pivotPoint.bottomRight:
			pivotCorner = this.uiParent.localCorners[3];
			oppositeCorner = this.uiParent.localCorners[1];
			break;
		}
		// InverseLerp also clamps, so a point outside the parent is stored as the nearest edge.
		Vector2 ratio = new Vector2(Mathf.InverseLerp(pivotCorner.x, oppositeCorner.x, base.transform.localPosition.x), Mathf.InverseLerp(pivotCorner.y, oppositeCorner.y, base.transform.localPosition.y));
		this.position = ratio;
		// Converts with the same size UpdatePosition divides by: the texture or sprite when there
		// is one, else the parent widget.
		if (this.unitType == UiMapItem.posistionType.PIXELS)
		{
			this.position = new Vector2(ratio.x * this.uiParent.width, ratio.y * this.uiParent.height);
			UITexture texture = this.uiParent.GetComponent<UITexture>();
			if (texture != null && texture.mainTexture != null)
			{
				this.position = new Vector2(ratio.x * texture.mainTexture.width, ratio.y * texture.mainTexture.height);
			}
			else
			{
				UISprite sprite = this.uiParent.GetComponent<UISprite>();
				if (sprite != null)
				{
					this.position = new Vector2(ratio.x * sprite.GetAtlasSprite().width, ratio.y * sprite.GetAtlasSprite().height);
				}
			}
		}
	}

	private static Vector2 Lerp2D(Vector2 from, Vector2 to, Vector2 percent)
	{
		return new Vector2(Mathf.Lerp(from.x, to.x, percent.x), Mathf.Lerp(from.y, to.y, percent.y));
	}

	private void Update()
	{
		// Works only in edit mode. Play mode ignores this flag.
		if (!Application.isPlaying && Application.isEditor && this.setToCurrentPosition)
		{
			this.setToCurrentPosition = false;
			this.SetToCurrent();
		}
		if (Application.isEditor && !Application.isPlaying)
		{
			return;
		}
		if (!this.isInit)
		{
			this.Init();
		}
		if (this.uiParent != null && (this.uiParent.width != this.parentSizeWidth || this.uiParent.height != this.parentSizeHeight))
		{
			this.UpdatePosition();
		}
	}

	public void OnClick()
	{
		foreach (SendMessageObject message in this.messages)
		{
			message.Send();
		}
		if (this.onClickDelegate != null)
		{
			this.onClickDelegate(base.name);
		}
	}
}
