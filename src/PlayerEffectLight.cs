/*
 * Fades lights on this object, or on its children too when addChild is set, by scaling each
 * light's intensity captured at Init. At 0 the lights are disabled.
 */
using UnityEngine;

public class PlayerEffectLight : PlayerEffect {

	private Light[] mLights;
	private float[] mLightIntensity;
	
	protected override void Init()
	{
		if(addChild)
		{
			mLights = GetComponentsInChildren<Light>();
		}
		else
		{
			mLights = GetComponents<Light>();
		}
		
		mLightIntensity = new float[mLights.Length];
		
		for (int i = 0; i < mLights.Length; i++) 
		{
			mLightIntensity[i] = mLights[i].intensity;
		}	
	}
	
	protected override void SetEffectValue(float v)
	{
		// Clamped because the base Update can go slightly past 1 or below 0.
		v = Mathf.Clamp01(v);
		if(v == 0)
		{
			for (int i = 0; i < mLights.Length; i++) 
			{
				mLights[i].enabled = false;
			}	
		}
		else
		{
			for (int i = 0; i < mLights.Length; i++) 
			{
				mLights[i].enabled = true;
				mLights[i].intensity = v * mLightIntensity[i];
			}	
		}
		
	}
}
