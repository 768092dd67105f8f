using UnityEngine;

[RequireComponent(typeof(UITexture))]
public class UiTextureRatio : MonoBehaviour
{
	public enum TextureAspectRatio
	{
		FitParent,
		FillParent
	}

	public UiTextureRatio.TextureAspectRatio aspect;

	private UITexture uiTex;

	private UIWidget uiParent;

	public bool isInit;

	private int parentSizeWidth;

	private int parentSizeHeight;

	private void Init()
	{
		this.uiTex = base.GetComponent<UITexture>();
		if (this.uiTex == null)
		{
			Debug.LogError("No UITexture Widget found on " + base.name);
			base.enabled = false;
			return;
		}
		this.uiParent = NGUITools.FindInParents<UIWidget>(this.uiTex.transform.parent);
		if (this.uiParent == null)
		{
			Debug.LogError("No Parent Widget found on " + base.name);
			base.enabled = false;
			return;
		}
		// These assignments replace any onChange handler already set on either widget.
		this.uiTex.onChange = new UIWidget.OnDimensionsChanged(this.WidgetTargetChange);
		this.uiParent.onChange = new UIWidget.OnDimensionsChanged(this.WidgetTargetChange);
	}

	private void OnEnable()
	{
		if (!this.isInit)
		{
			this.Init();
		}
	}

	/// <summary>
	/// Polling catches parent size changes that do not raise onChange.
	/// </summary>
	private void Update()
	{
		if (this.uiParent != null && (this.uiParent.width != this.parentSizeWidth || this.uiParent.height != this.parentSizeHeight))
		{
			this.WidgetTargetChange();
		}
	}

	private void WidgetTargetChange()
	{
		Rect rect = new Rect(0f, 0f, (float)this.uiParent.width, (float)this.uiParent.height);
		Rect rect2 = new Rect(0f, 0f, (float)this.uiTex.width, (float)this.uiTex.height);
		Rect rect3;
		if (this.aspect == UiTextureRatio.TextureAspectRatio.FillParent)
		{
			rect3 = TelletiaUiRect.getFillRect(rect2, rect);
		}
		else
		{
			rect3 = TelletiaUiRect.getFitRect(rect2, rect);
		}
		// Dimensions are set only when the rounded size differs, which avoids setting the same
		// size again and firing onChange in a loop.
		if (this.uiTex.width != Mathf.RoundToInt(rect3.width) || this.uiTex.height != Mathf.RoundToInt(rect3.height))
		{
			this.uiTex.SetDimensions(Mathf.RoundToInt(rect3.width), Mathf.RoundToInt(rect3.height));
		}
		this.parentSizeWidth = this.uiParent.width;
		this.parentSizeHeight = this.uiParent.height;
	}
}
