/*
 * Holds one button of a MainMenuSimple menu and animates how it appears. InitItem must run first:
 * it copies the menu's style and default size and, when the menu does not auto-open, places the
 * item at its closed offset. FadeIn and FadeOut reset a timer. UpdateItem advances that timer each
 * frame, and after a delay it moves alpha and position offset between the in or out offset and
 * zero. showItem then draws the toggle with those values and reports a click only when the item is
 * fully shown.
 */
using UnityEngine;

[System.Serializable]
public class MainMenuItem
{
	public string name;
	
	public string styleName = "Button";
	
	public Vector2 size;
	
	public GUIContent itemContent;
	
	public SendMessageObject message;
	

	public bool isVisible = true;

	public int groupButton = -1;
	
	//In
	public float fadeInTime;
	
	public float fadeInDelay;
	
	public Vector2 offsetPosIn;
	
	//Out
	public float fadeOutTime;
	
	public float fadeOutDelay;
	
	public Vector2 offsetPosOut;
	
	public bool isActive = false;
	
	//Private vars
	private float currentAlpha;
	
	private bool isFadingIn = false;
	
	private bool isFadingOut = false;
	
	private float currentTime;
	
	private Vector2 currentOffset;
	
	private GUIStyle defaultStyle;
	
	private GUIStyle itemStyle;
	
	private MainMenuSimple menu  = null;
	
	
	public void InitItem(MainMenuSimple _menu)
	{
		menu = _menu;
		
		// An empty styleName falls back to the menu's style name. The style is looked up only when
		// the menu has a skin; otherwise itemStyle stays null.
		if(styleName == string.Empty ) styleName = menu.useStyle;
		
		if(menu.guiSkin != null) itemStyle = menu.guiSkin.FindStyle(styleName);
	
		// Kept so ResetStyle can undo ChangeStyle.
		defaultStyle = itemStyle;
		
		if(size == Vector2.zero ) size = menu.itemSize;
		
		if(!menu.autoOpen)
			this.currentOffset = new Vector2(offsetPosOut.x, offsetPosOut.y);
			
	}
	
	public void UpdateItem(float myTime)
	{
		if(isFadingIn)
		{
			// Example: fadeInDelay 0.5 and fadeInTime 1. At 1.0 s alpha is 0.5 and the offset is
			// halfway from offsetPosIn to zero. At 1.5 s both snap to alpha 1 and zero offset.
			// During the delay alpha stays at 0.
			currentTime += myTime;
			if(currentTime >= fadeInTime + fadeInDelay)
			{
				isFadingIn = false;
				currentAlpha = 1.0f;
				currentOffset = new Vector2(0.0f,0.0f);
			}
			else if(currentTime >= fadeInDelay)
			{
				currentAlpha = (currentTime - fadeInDelay)/fadeInTime;
				
				currentOffset = new Vector2(Mathf.Lerp(offsetPosIn.x, 0.0f, currentAlpha), Mathf.Lerp(offsetPosIn.y, 0.0f, currentAlpha));
			}
		}
		else if (isFadingOut)
		{
			currentTime += myTime;
			
			if(currentTime >= fadeOutTime + fadeOutDelay)
			{
				isFadingOut = false;
				currentAlpha = 0.0f;
				currentOffset = new Vector2(offsetPosOut.x, offsetPosOut.y);
			}
			else if(currentTime >= fadeOutDelay)
			{
				// Example: fadeOutDelay 0 and fadeOutTime 2. At 0.5 s the ratio is 0.25, alpha is
				// 0.75, and the offset is a quarter of offsetPosOut, because the offset lerps
				// toward offsetPosOut as alpha falls.
				float fadeOutRatio = (currentTime - fadeOutDelay)/fadeOutTime;
				currentAlpha = 1.0f - fadeOutRatio;
				
				currentOffset = new Vector2(Mathf.Lerp(offsetPosOut.x, 0.0f, currentAlpha), Mathf.Lerp(offsetPosOut.y, 0.0f, currentAlpha));
			}
		}
	}
	
	public void FadeIn()
	{
		currentAlpha = 0.0f;
		currentTime = 0;
		
		isFadingIn = true;
		
		isFadingOut = false;
	}
	
	public void FadeOut()
	{
		currentAlpha = 1.0f;
		currentTime = 0;
		isFadingIn = false;
		isFadingOut = true;
	
	}
	
	/// <summary>
	/// Only alpha jumps here. The offset and timer keep their current values.
	/// </summary>
	public void OpenImmediate()
	{
		isFadingOut = false;
		currentAlpha = 1.0f;
	}
	
	public void CloseImmediate()
	{
		isFadingIn = false;
		currentAlpha = 0.0f;
	}
	
	public bool showItem()
	{
		// An alpha of exactly zero skips the toggle entirely, so it is neither drawn nor laid out.
		if(currentAlpha == 0) return false;
		
		Matrix4x4 previousMatrix = GUI.matrix;
		
		// The item's offset is combined with whatever matrix the caller has set.
		GUI.matrix = previousMatrix*Matrix4x4.TRS(currentOffset,Quaternion.identity, new Vector3(1f,1f,1f));
		
		// The fade is carried by GUI.color alpha. It is not reset here; the menu sets white after
		// drawing all items.
		GUI.color = new Color(1.0f,1.0f,1.0f,currentAlpha);
		
		bool newState = isActive;
		
		// Only text and image are copied, so itemContent's tooltip is not passed to the toggle.
		GUIContent tmpContent = new GUIContent(itemContent.text, itemContent.image);
		
		newState = GUILayout.Toggle(isActive, tmpContent, itemStyle, GUILayout.Width(size.x), GUILayout.Height(size.y));
		
		// Clicks during a fade are ignored. isActive is not changed here; the menu's group logic
		// sets it after this returns true.
		if(newState != isActive && currentAlpha >= 1.0f)
		{
			message.Send();
			return true;
		}
		
		GUI.matrix = previousMatrix;
		
		return false;
	}
	
	public Vector2 GetCurrentOffset()
	{
		return currentOffset;
	}
	
	public void ChangeStyle(string newStyleName)
	{
		// Needs InitItem to have stored the menu, and the menu to have a skin.
		itemStyle = menu.guiSkin.FindStyle(newStyleName);
	}
	
	public void ResetStyle()
	{
		itemStyle = this.defaultStyle;
	}
	
}
