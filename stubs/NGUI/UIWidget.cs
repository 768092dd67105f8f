// Stand-in for NGUI's widgets (UIRect, UIWidget, UILabel, UISprite with its atlas, UITexture; NGUI plug-in,
// not available here): keep their size, colour, text, fill and texture; a size change fires onChange only when
// the size really changes; localCorners come from the size, centred on the widget.
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	Transform mAnchor;

	public abstract float alpha { get; set; }

	/// Anchors the rectangle to a target; null removes the anchor.
	public void SetAnchor(Transform t) { mAnchor = t; }
}

public class UIWidget : UIRect
{
	public delegate void OnDimensionsChanged();
	public OnDimensionsChanged onChange;

	public Color color = Color.white;
	[SerializeField] int mWidth = 100;
	[SerializeField] int mHeight = 100;

	public override float alpha
	{
		get { return color.a; }
		set { Color c = color; c.a = value; color = c; }
	}

	public int width { get { return mWidth; } set { SetDimensions(value, mHeight); } }
	public int height { get { return mHeight; } set { SetDimensions(mWidth, value); } }

	public void SetDimensions(int w, int h)
	{
		if (w == mWidth && h == mHeight) return;
		mWidth = w;
		mHeight = h;
		if (onChange != null) onChange();
	}

	/// Bottom-left, top-left, top-right, bottom-right, in the widget's local space.
	public Vector3[] localCorners
	{
		get
		{
			float x0 = -0.5f * mWidth;
			float y0 = -0.5f * mHeight;
			float x1 = x0 + mWidth, y1 = y0 + mHeight;
			return new Vector3[] { new Vector3(x0, y0, 0f), new Vector3(x0, y1, 0f), new Vector3(x1, y1, 0f), new Vector3(x1, y0, 0f) };
		}
	}
}

public class UILabel : UIWidget
{
	[SerializeField] string mText = "";

	public string text { get { return mText; } set { mText = value ?? ""; } }
}

[Serializable]
public class UISpriteData
{
	public string name;
	public int width, height;
}

public class UIAtlas : MonoBehaviour
{
	public List<UISpriteData> spriteList = new List<UISpriteData>();

	public UISpriteData GetSprite(string name) { return spriteList.Find(s => s.name == name); }
}

public class UISprite : UIWidget
{
	public UIAtlas atlas;
	public string spriteName;
	[SerializeField] float mFillAmount = 1f;

	public float fillAmount { get { return mFillAmount; } set { mFillAmount = Mathf.Clamp01(value); } }

	public UISpriteData GetAtlasSprite() { return atlas == null ? null : atlas.GetSprite(spriteName); }
}

public class UITexture : UIWidget
{
	public Texture mainTexture;
}
