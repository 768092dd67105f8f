/*
 * Fades particle systems by scaling each system's emission rate, captured at Init. At 0 the
 * systems are stopped. Above 0, a stopped system is played again before its rate is set.
 */
using UnityEngine;

public class PlayerEffectParticleSystem : PlayerEffect {
	
	private ParticleSystem[] mParticleSystem;
	private float[] mEmissionRate;
	
	protected override void Init()
	{
		if(addChild)
		{
			mParticleSystem = GetComponentsInChildren<ParticleSystem>();
		}
		else
		{
			mParticleSystem = GetComponents<ParticleSystem>();
		}
		
		mEmissionRate = new float[mParticleSystem.Length];
		
		for (int i = 0; i < mParticleSystem.Length; i++) 
		{
			mEmissionRate[i] = mParticleSystem[i].emissionRate;
		}	
	}
	
	protected override void SetEffectValue(float v)
	{
		v = Mathf.Clamp01(v);
		if(v == 0)
		{
			for (int i = 0; i < mParticleSystem.Length; i++) 
			{
				mParticleSystem[i].Stop();
			}	
		}
		else
		{
			for (int i = 0; i < mParticleSystem.Length; i++) 
			{
				// A system that is already running is not played again; it only receives the new
				// rate.
				if(mParticleSystem[i].isStopped)
				{
					mParticleSystem[i].Play();
				}
				mParticleSystem[i].emissionRate = v * mEmissionRate[i];
			}	
		}
	}
}
