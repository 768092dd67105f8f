/*
 * Fades trails by setting each trail's length in seconds to the value times trailTime, so 0.5 with
 * a trailTime of 1 gives a half-second trail. At 0 the trail time is zeroed and the renderer is
 * disabled.
 */
using UnityEngine;

public class PlayerEffectTrailRenderer : PlayerEffect {

	private TrailRenderer[] mTrailRenderer;
	public float trailTime = 1f;
	
	protected override void Init()
	{
		if(addChild)
		{
			mTrailRenderer = GetComponentsInChildren<TrailRenderer>();
		}
		else
		{
			mTrailRenderer = GetComponents<TrailRenderer>();
		}
	}
	
	protected override void SetEffectValue(float v)
	{
		v = Mathf.Clamp01(v);
		if(v == 0)
		{
			for (int i = 0; i < mTrailRenderer.Length; i++) 
			{
				mTrailRenderer[i].time = 0;
				mTrailRenderer[i].enabled = false;

			}	
		}
		else
		{
			for (int i = 0; i < mTrailRenderer.Length; i++) 
			{
					if(!mTrailRenderer[i].enabled)
					{
						mTrailRenderer[i].enabled = true;
					}
				mTrailRenderer[i].time = v * trailTime;
			}	
		}
	}
}
