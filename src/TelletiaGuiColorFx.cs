using System;
using System.Linq;
using UnityEngine;

[Serializable]
public class TelletiaGuiColorFx 
{	
	public Color startColor = Color.white;				// default color at start
	public Color endColor = new Color(1.0f,1.0f,1.0f,0.0f);	// color at end of fade
	public float fadeTime = 1f;	// how long (in seconds) to fade from startColor to endColor

	private float currentTime;								// internal timer
	private Color fromColor;					// internal color storage;
	private Color toColor;					// internal color storage;
	
	// Begin fading from endColor to startColor
	public void FadeToStart()
	{
		fromColor = endColor;
		toColor = startColor;
		currentTime = 0;
	}
	
	// Begin fading from startColor to endColor
	public void FadeToEnd()
	{
		toColor = endColor;
		fromColor = startColor;
		currentTime = 0;
	}
	
	/// <summary>
	/// Process a fading from start color to end color
	/// </summary>
	/// <returns><c>true</c>, if color transition is over , <c>false</c> otherwise.</returns>
	public bool processFade()
	{
		Color fadeColor = Color.Lerp(fromColor, toColor, (currentTime) / fadeTime);

		GUI.color =  fadeColor;
		if (Event.current.type == EventType.Repaint)
			currentTime += Time.deltaTime;

		return currentTime > fadeTime;
	}

	/// <summary>
	/// Process the blinking (Ping-pong) beetween start color and end color
	/// </summary>
	/// <returns><c>true</c>, if transition start to end, or  <c>false</c> otherwise.</returns>
	public bool processBlink()
	{
		Color fadeColor = Color.Lerp(fromColor, toColor, 
		                             Mathf.SmoothStep(0f, 1f, (currentTime) / fadeTime));
		
		GUI.color =  fadeColor;
		if (Event.current.type == EventType.Repaint)
			currentTime += Time.deltaTime;
		
		if (currentTime > fadeTime)
		{
			if (fromColor.Equals(startColor))
			{
				FadeToStart();
				
			}
			else
			{
				FadeToEnd();
				return true;
			}
		}

		return false;
	}

	public float animationProgressRatio
	{
		get { return currentTime / fadeTime;}
	}
}
