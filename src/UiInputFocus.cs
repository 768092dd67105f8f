using UnityEngine;

/// <summary>
/// UI input focus.
/// This script will move a target transform based on the input selection
/// Each time an UiInput is selected, the target will translate to the Focus Transform
/// or to the Unfocus Transform if nothing is selected
/// </summary>
public class UiInputFocus : MonoBehaviour
{

	/// <summary>
	/// The target.
	/// </summary>
	public Transform Target;
	
	/// <summary>
	/// The focus position.
	/// </summary>
	public Transform FocusPosition;
	
	/// <summary>
	/// The un focus position.
	/// </summary>
	public Transform UnFocusPosition;
	
	/// <summary>
	/// The duration of the translation
	/// </summary>
	public float duration=0.1f;
	
	/// <summary>
	/// Cache the UI Input
	/// </summary>
	UIInput _input;
	
	/// <summary>
	/// The init flag.
	/// </summary>
	bool isInit=false;
	
	/// <summary>
	/// The input selected flag.
	/// </summary>
	bool inputSelected=false;
	
	/// <summary>
	/// The start position
	/// </summary>
	Vector3 startPosition;

	/// <summary>
	/// Init this instance.
	/// </summary>
	void Init ()
	{
		isInit=true;
	}
	
	/// <summary>
	/// Raises the enable event.
	/// </summary>
	void OnEnable ()
	{
		if(!isInit)
			Init();
		
		// Snaps to the current focus state on enable, whether or not an input was selected while
		// disabled.
		OnInputSelected(UIInput.selection!=null);
	}
	
	/// <summary>
	/// Raises the disable event.
	/// </summary>
	void OnDisable ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
		// Tweens only when the selection state changes, not on every frame.
		if(UIInput.selection!=null)
		{
			if(!inputSelected)
			{
				inputSelected=true;
				OnInputSelected(true);	
			}
		}
		else
		{
			if(inputSelected)
			{
				inputSelected=false;
				OnInputSelected(false);	
			}
		}
						
	}
	
	/// <summary>
	/// Raises the input selected event.
	/// </summary>
	/// <param name="state">
	/// A <see cref="System.Boolean"/>
	/// </param>
	void OnInputSelected (bool state)
	{
		if(state)
		{
			TweenTransform.Begin(Target.gameObject,duration,FocusPosition);
		}
		else
		{
			TweenTransform.Begin(Target.gameObject,duration,UnFocusPosition);
		}
		
		// Keeps the flag in step when this is called from OnEnable.
		inputSelected=state;
	}
}
