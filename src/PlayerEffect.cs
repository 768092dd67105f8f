/*
 * Base for effects that animate a 0..1 value over a duration. Subclasses capture their components
 * in Init and apply the value in SetEffectValue. A Play call sets the direction and duration and
 * enables the component. Its Update then ramps the value up or down and disables the component
 * once progress passes 1.
 */
using UnityEngine;

public abstract class PlayerEffect : MonoBehaviour {

	public Transform target;
	public bool addChild = true;

	public float duration = 1;
	private float currentDuration = 1;
	private float elapsedTime;

	private float _effectValue;

	private bool playForward = true;

	#region protected

	private float EffectValue
	{
		get
		{
			return _effectValue;
		}
		set
		{
			// Only a change reaches SetEffectValue. Because the value starts at 0, a first forward
			// frame at t 0 makes no call.
			if(_effectValue != value)
			{
				_effectValue = value;
				SetEffectValue(_effectValue);
			}
		}
	}

	protected abstract void Init();
	protected abstract void SetEffectValue(float v);

	#endregion

	#region Monobehaviour

	private void Start()
	{
		Init();
	}

	public void OnEnable()
	{
		// Keeps a finished effect off when the object is enabled again, until a Play call resets
		// elapsedTime.
		if(elapsedTime > currentDuration)
		{
			enabled = false;
		}
	}

	private void Update()
	{
		// Progress in units of currentDuration; EffectValue is set before elapsedTime advances so
		// the end value is reached, and the effect stops once t has passed 1.
		float t = elapsedTime/currentDuration;
		if (playForward)
		{
			EffectValue = t;
		}
		else
		{
			EffectValue = 1-t;
		}

		elapsedTime += Time.deltaTime;
		if (t > 1f)
		{
			enabled = false;
		}
	}

	#endregion

	#region public function

	public void PlayEffectForward()
	{
		PlayEffectForward(duration);
	}
	
	public void PlayEffectReverse()
	{
		PlayEffectReverse(duration);
	}

	public void PlayEffectForward(float _duration)
	{
		currentDuration = _duration;
		playForward = true;
		// Starts from the current value. At 0.4 with a duration of 2, the forward ramp begins at
		// 0.8 s elapsed.
		elapsedTime = EffectValue * currentDuration;
		this.enabled = true;
	}
	
	public void PlayEffectReverse(float _duration)
	{
		currentDuration = _duration;
		playForward = false;
		elapsedTime = (1-EffectValue) * currentDuration;
		this.enabled = true;
	}

	#endregion
}
