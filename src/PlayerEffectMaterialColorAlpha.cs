/*
 * Fades renderers by scaling each material colour's alpha from the value captured at Init, and
 * hides the renderers entirely at 0. Setting addChild includes child renderers.
 */
using UnityEngine;

public class PlayerEffectMaterialColorAlpha : PlayerEffect {
	
	private Renderer[] mRenderers;
	private float[] mRenderersAlpha;
	
	protected override void Init()
	{
		if(addChild)
		{
			mRenderers = GetComponentsInChildren<Renderer>();
		}
		else
		{
			mRenderers = GetComponents<Renderer>();
		}
		
		mRenderersAlpha = new float[mRenderers.Length];
		
		for (int i = 0; i < mRenderers.Length; i++) 
		{
			// Reading material gives each renderer its own material instance, so the alpha changes
			// do not affect shared materials.
			mRenderersAlpha[i] = mRenderers[i].material.color.a;
		}	
	}
	
	protected override void SetEffectValue(float v)
	{
		v = Mathf.Clamp01(v);
		if (v == 0)
		{
			for (int i = 0; i < mRenderers.Length; i++) 
			{
				mRenderers[i].enabled = false;
			}
		}
		else
		{
			for (int i = 0; i < mRenderers.Length; i++) 
			{
				mRenderers[i].enabled = true;
				Color c = mRenderers[i].material.color;
				c.a = v * mRenderersAlpha[i];
				mRenderers[i].material.color = c;
			}	
		}
		
	}
}
