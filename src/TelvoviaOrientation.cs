/*
 * Chooses between a phone and a tablet orientation setting by the screen diagonal in inches, and
 * applies it to Unity's Screen rotation settings. Each item sets the four autorotate flags and the
 * fixed orientation. If the resulting orientation is not one the item permits, it falls back,
 * trying landscape left, portrait, landscape right, then upside down. The component applies the
 * chosen item on enable and, when a fallback was used, applies it again after 0.1 seconds.
 */
using UnityEngine;

[System.Serializable]
public class TelvoviaOrientationItem
{
	public ScreenOrientation orientation = ScreenOrientation.AutoRotation;
	public bool autorotateToPortrait = true;
	public bool autorotateToPortraitUpsideDown = true;
	public bool autorotateToLandscapeLeft = true;
	public bool autorotateToLandscapeRight = true;
	
	//if current orientation is not allowed, apply an orientation
	//return true if the <orientation> changed
	public bool ApplyOrientation ()
	{
		Screen.autorotateToPortrait = autorotateToPortrait;
		Screen.autorotateToPortraitUpsideDown = autorotateToPortraitUpsideDown;
		Screen.autorotateToLandscapeLeft = autorotateToLandscapeLeft;
		Screen.autorotateToLandscapeRight = autorotateToLandscapeRight;
		
		Screen.orientation = orientation;
	
		//If the current orientation is not allowed
		if (!isAllowedOrientation (Screen.orientation)) 
		{
			if (isAllowedOrientation (ScreenOrientation.LandscapeLeft)) 
			{ 
				Screen.orientation = ScreenOrientation.LandscapeLeft; 
			} 
			else if (isAllowedOrientation (ScreenOrientation.Portrait))
			{ 
				Screen.orientation = ScreenOrientation.Portrait; 
			}
			else if (isAllowedOrientation (ScreenOrientation.LandscapeRight))
			{ 
				Screen.orientation = ScreenOrientation.LandscapeRight; 
			}
			else if (isAllowedOrientation (ScreenOrientation.PortraitUpsideDown))
			{
				Screen.orientation = ScreenOrientation.PortraitUpsideDown; 
			}
			else
			{ 
				return false; 
			}
			
			return true;
		}
		
		return false;
	}
	
	//check if an orientation is allowed
	public bool isAllowedOrientation (ScreenOrientation pOrientation)
	{
		// An orientation passes if it is the configured one or its autorotate flag is on, so with
		// AutoRotation and every flag off only AutoRotation passes.
		return 
		(pOrientation == orientation)
		|| ((pOrientation == ScreenOrientation.LandscapeLeft) && (autorotateToLandscapeLeft == true))
		|| ((pOrientation == ScreenOrientation.LandscapeRight) && (autorotateToLandscapeRight == true))
		|| ((pOrientation == ScreenOrientation.Portrait) && (autorotateToPortrait == true))
		|| ((pOrientation == ScreenOrientation.PortraitUpsideDown ) && (autorotateToPortraitUpsideDown == true));	
	}
	
	public ScreenOrientation convertDeviceOrientation (DeviceOrientation dOrientation)
	{
		switch (dOrientation)
		{
			// Flat and unknown device orientations carry no screen direction, so the current
			// orientation is kept.
			case DeviceOrientation.FaceDown : 
				return Screen.orientation;
			case DeviceOrientation.FaceUp : 
				return Screen.orientation;
			case DeviceOrientation.LandscapeLeft : 
				return ScreenOrientation.LandscapeLeft;
			case DeviceOrientation.LandscapeRight : 
				return ScreenOrientation.LandscapeRight;
			case DeviceOrientation.Portrait : 
				return ScreenOrientation.Portrait;
			case DeviceOrientation.PortraitUpsideDown : 
				return ScreenOrientation.PortraitUpsideDown;
			case DeviceOrientation.Unknown :  
				return Screen.orientation;
			default: return Screen.orientation;		
		}
	}
}

public class TelvoviaOrientation: MonoBehaviour {
	public TelvoviaOrientationItem phone;
	public TelvoviaOrientationItem tablet;
	public float switchInchSize = 6f;
	
	void OnEnable()
	{
		//Something have to be improoved, on ios it install another view controller, wait 0.1 sec to give him time
		//to change back our view controller
		if (Init ())
		{
			Invoke("Init", 0.1f);
		}
	}
	
	public void Apply ()
	{
		Init ();
	}
	
	bool Init ()
	{
		bool changed = false;
		
		// For example, 1080 by 1920 pixels at 400 dpi is about 2203 / 400 = 5.5 inches, which is
		// not over 6, so the phone setting is used.
		if (GetScreenSize () > switchInchSize)
		{
			changed = tablet.ApplyOrientation();
		}
		else
		{
			changed = phone.ApplyOrientation();
		}
		
		return changed;
	}
	
	float GetScreenSize()
	{
		Vector2 size = new Vector2 (Screen.width, Screen.height);
		// Screen.dpi is 0 when unknown, which makes the result infinity and picks the tablet
		// setting.
		float inches = size.magnitude / Screen.dpi;
		
		return inches;
	}
}
