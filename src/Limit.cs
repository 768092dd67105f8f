using System;
using UnityEngine;

/// <summary>
/// A range from Min to Max, set in the inspector or in code.
/// </summary>
[Serializable]
public class Limit
{
	public float Min;
	public float Max;

	public Limit()
	{
	}

	public Limit(float min, float max)
	{
		Min = min;
		Max = max;
	}

	public float Clamp(float value)
	{
		return Mathf.Clamp(value, Min, Max);
	}

	public bool IsIn(float value)
	{
		return value >= Min && value <= Max;
	}

	/// <summary>
	/// Where value lies between Min (0) and Max (1), clamped to 0..1.
	/// </summary>
	public float InverseLerp(float value)
	{
		return Mathf.InverseLerp(Min, Max, value);
	}
}
