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

	public bool setToCurrentPosition;

	public UiMapItem.pivotPoint pivot;

	public Vector2 position;

	private UIWidget uiParent;

	private int parentSizeWidth;

	private int parentSizeHeight;

	private bool isInit;

	public SendMessageObject[] messages;

	public Action<string> onClickDelegate;

	private void Start()
	{
		// Clears the editor-only flag so a value saved in the scene never fires SetToCurrent at
		// runtime.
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
		UIWidget component = base.GetComponent<UIWidget>();
		if (component != null)
		{
			// Anchors are removed because localPosition is set directly here, and an anchor would
			// move the widget again.
			component.SetAnchor(null);
		}
		// The search starts at the parent transform so this widget itself is never picked as its
		// own frame.
		this.uiParent = NGUITools.FindInParents<UIWidget>(base.transform.parent);
		if (this.uiParent == null)
		{
			return;
		}
		this.isInit = true;
	}

	public void UpdatePosition()
	{
		// NGUI corners run bottom-left, top-left, top-right, bottom-right (0..3); each pivot pairs
		// a corner with the opposite one, so position (0,0) is the pivot and (1,1) the far corner.
		Vector3[] corners = this.uiParent.localCorners;
		Vector3 a = corners[1];
		Vector2 vector = this.uiParent.localCorners[3];
		switch (this.pivot)
		{
		case UiMapItem.pivotPoint.topLeft:
			a = this.uiParent.localCorners[1];
			vector = this.uiParent.localCorners[3];
			break;
		case UiMapItem.pivotPoint.topRight:
			a = this.uiParent.localCorners[2];
			vector = this.uiParent.localCorners[0];
			break;
		case UiMapItem.pivotPoint.bottomLeft:
			a = this.uiParent.localCorners[0];
			vector = this.uiParent.localCorners[2];
			break;
		case UiMapItem.pivotPoint.bottomRight:
			a = this.uiParent.localCorners[3];
			vector = this.uiParent.localCorners[1];
			break;
		}
		Vector2 vector2 = this.position;
		// Pixel positions are measured against the parent's source image when there is one, not
		// its on-screen size, so a marker keeps its spot on the map at any scale. Example: x 256
		// on a 1024 px texture gives 0.25 of the width.
		if (this.unitType == UiMapItem.posistionType.PIXELS)
		{
			vector2 = new Vector2(this.position.x / (float)this.uiParent.width, this.position.y / (float)this.uiParent.height);
			UITexture component = this.uiParent.GetComponent<UITexture>();
			if (component != null && component.mainTexture != null)
			{
				vector2 = new Vector2(this.position.x / (float)component.mainTexture.width, this.position.y / (float)component.mainTexture.height);
				Debug.LogWarning("MAIN MAP TEXTURE :" + component.mainTexture.width + " " + component.mainTexture.height);
			}
			else
			{
				UISprite component2 = this.uiParent.GetComponent<UISprite>();
				if (component2 != null)
				{
					vector2 = new Vector2(this.position.x / (float)component2.GetAtlasSprite().width, this.position.y / (float)component2.GetAtlasSprite().height);
					Debug.LogWarning("MAIN MAP SPRITE :" + component2.GetAtlasSprite().width + " " + component2.GetAtlasSprite().height);
				}
			}
		}
		// Lerp clamps the fraction to 0..1, so an item can never be placed outside the parent.
		Vector2 vector3 = UiMapItem.Lerp2D(a, vector, vector2);
		base.transform.localPosition = vector3;
		// Stored sizes let Update skip the work until the parent size changes.
		this.parentSizeWidth = this.uiParent.width;
		this.parentSizeHeight = this.uiParent.height;
	}

	public void SetToCurrent()
	{
		this.Init();
		Vector3[] corners = this.uiParent.localCorners;
		Vector3 a = corners[1];
		Vector2 vector = this.uiParent.localCorners[3];
		switch (this.pivot)
		{
		case UiMapItem.pivotPoint.topLeft:
			a = this.uiParent.localCorners[1];
			vector = this.uiParent.localCorners[3];
			break;
		case UiMapItem.pivotPoint.topRight:
			a = this.uiParent.localCorners[2];
			vector = this.uiParent.localCorners[0];
			break;
		case UiMapItem.pivotPoint.bottomLeft:
			a = this.uiParent.localCorners[0];
			vector = this.uiParent.localCorners[2];
			break;
		case UiMapItem.pivotPoint.bottomRight:
			a = this.uiParent.localCorners[3];
			vector = this.uiParent.localCorners[1];
			break;
		}
		// Reverse of UpdatePosition: the current local position becomes a fraction between the
		// pivot corner and the opposite corner.
		Vector2 vector2 = new Vector2(Mathf.InverseLerp(a.x, vector.x, base.transform.localPosition.x), Mathf.InverseLerp(a.y, vector.y, base.transform.localPosition.y));
		this.position = vector2;
		// Converts with the same size UpdatePosition divides by: the texture or sprite when there
		// is one, else the parent widget.
		if (this.unitType == UiMapItem.posistionType.PIXELS)
		{
			this.position = new Vector2(vector2.x * (float)this.uiParent.width, vector2.y * (float)this.uiParent.height);
			UITexture component = this.uiParent.GetComponent<UITexture>();
			if (component != null && component.mainTexture != null)
			{
				this.position = new Vector2(vector2.x * (float)component.mainTexture.width, vector2.y * (float)component.mainTexture.height);
			}
			else
			{
				UISprite component2 = this.uiParent.GetComponent<UISprite>();
				if (component2 != null)
				{
					this.position = new Vector2(vector2.x * (float)component2.GetAtlasSprite().width, vector2.y * (float)component2.GetAtlasSprite().height);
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
		// Editor-only: ticking the inspector box captures the current position once and then
		// clears itself.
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

	/// <summary>
	/// Runs every configured message first, then calls the delegate with this object's name.
	/// </summary>
	public void OnClick()
	{
		SendMessageObject[] array = this.messages;
		for (int i = 0; i < array.Length; i++)
		{
			SendMessageObject sendMessageObject = array[i];
			sendMessageObject.Send();
		}
		if (this.onClickDelegate != null)
		{
			this.onClickDelegate(base.name);
		}
	}
}
