/*
 * Keeps a UITexture sized to fit inside or fill its parent widget. Init hooks both widgets'
 * onChange to WidgetTargetChange, and Update also calls WidgetTargetChange when the parent's size
 * differs from the size cached at its last run.
 */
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
		// Assigning these replaces any onChange callback already set on either widget.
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

	private void Update()
	{
		if (this.uiParent != null && (this.uiParent.width != this.parentSizeWidth || this.uiParent.height != this.parentSizeHeight))
		{
			this.WidgetTargetChange();
		}
	}

	private void WidgetTargetChange()
	{
		Rect parentRect = new Rect(0f, 0f, this.uiParent.width, this.uiParent.height);
		// The texture's current size supplies the aspect ratio that is kept.
		Rect textureRect = new Rect(0f, 0f, this.uiTex.width, this.uiTex.height);
		Rect targetRect;
		if (this.aspect == UiTextureRatio.TextureAspectRatio.FillParent)
		{
			targetRect = TelletiaUiRect.getFillRect(textureRect, parentRect);
		}
		else
		{
			targetRect = TelletiaUiRect.getFitRect(textureRect, parentRect);
		}
		// Resizes only when the rounded size actually differs, so repeated calls do not reapply
		// the same size.
		if (this.uiTex.width != Mathf.RoundToInt(targetRect.width) || this.uiTex.height != Mathf.RoundToInt(targetRect.height))
		{
			this.uiTex.SetDimensions(Mathf.RoundToInt(targetRect.width), Mathf.RoundToInt(targetRect.height));
		}
		this.parentSizeWidth = this.uiParent.width;
		this.parentSizeHeight = this.uiParent.height;
	}
}
