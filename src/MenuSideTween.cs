/*
 * Slides a menu transform between closeTarget and openTarget through four states, optionally
 * fading a background widget. Setting State runs DoAction, which snaps into place for Closed and
 * Opened or starts NGUI tweens for Opening and Closing; each tween then calls OnAnimationTweenEnd,
 * which settles into the matching rest state. Open, Close, Toggle and their wrappers only choose
 * the next state. On first enable, init resolves tweenTarget and captures the background alpha
 * before anything moves.
 */
using UnityEngine;

/// <summary>
/// Ngui Tween Position Script.
/// This script is in charge of sliding in and out the platform menu
/// when a platform is selected or unselected
/// </summary>
public class MenuSideTween : MonoBehaviour 
{
	/// <summary>
	/// The duration.
	/// </summary>
	public float duration = 0.4f;
	
	/// <summary>
	/// The open target.
	/// </summary>
	public Transform openTarget;
	/// <summary>
	/// The close target.
	/// </summary>
	public Transform closeTarget;
	
	/// <summary>
	/// The tween target.
	/// </summary>
	public Transform tweenTarget;
	
	public UIWidget menuBackground;
	
	public bool disableAfterClose = true;
	
	public bool parentWhenFinished = true;
	
	/// <summary>
	/// The menu side states.
	/// CLOSED, CLOSING, OPENING, OPENED
	/// </summary>
	public enum MenuSideState{
		Closed,
		Closing,
		Opening,
		Opened
	}
	
	
	/// <summary>
	/// Alpha the background returns to when open, read once in init; stays 1 when no background is
	/// assigned.
	/// </summary>
	float defautBackgroundAlpha = 1.0f;
	
	/// <summary>
	/// The current state.
	/// </summary>
	[SerializeField]
	private MenuSideState currentState = MenuSideState.Closed;
	
	void Start () 
	{
	
	}
	
	bool isInit = false;
	
	void OnEnable()
	{
		
		if(!isInit)
			init();
		
		// On first enable DoAction runs twice, once inside init and once here; enabling while
		// Closed with disableAfterClose deactivates tweenTarget again.
		DoAction();
		
	}
	
	void init()
	{
		isInit = true;
		
		if(tweenTarget == null)
			tweenTarget = transform;
		
		if(menuBackground != null)
			defautBackgroundAlpha = menuBackground.alpha;
		
		DoAction();
	}
	
	
	/// <summary>
	/// Gets or sets the state.
	/// </summary>
	/// <value>
	/// The state.
	/// </value>
	public MenuSideState State{
		get{
			return currentState;
		}
		set{
			// Assigning the current state does nothing, so Open and Close call DoAction directly
			// to re-apply it.
			if(value!=currentState){
				currentState = value;
				DoAction();
			}
		}
	}
	
	/// <summary>
	/// Do the action according to the current state
	/// </summary>
	void DoAction()
	{
		
		if(currentState == MenuSideState.Closed)
		{
			tweenTarget.transform.position = closeTarget.position;
			
			if(disableAfterClose)
				tweenTarget.gameObject.SetActive(false);
			
			if(menuBackground != null)
			{
				menuBackground.alpha = 0;	
				menuBackground.gameObject.SetActive(false);
			}
			
			
			// Reparenting makes the menu follow the anchor afterwards; position is set first, and
			// the parent change keeps that world position.
			if(parentWhenFinished)
			{
				tweenTarget.transform.parent = closeTarget;
			}
			
			
		}
		else if(currentState == MenuSideState.Opened)
		{
			
			tweenTarget.transform.position = openTarget.position;
			
			tweenTarget.gameObject.SetActive(true);
			
			if(menuBackground != null)
			{
				menuBackground.alpha = defautBackgroundAlpha;			
				menuBackground.gameObject.SetActive(true);
			}
			
			if(parentWhenFinished)
			{
				tweenTarget.transform.parent = openTarget;
			}
			
			
		}
		else if(currentState == MenuSideState.Opening)
		{
			tweenTarget.gameObject.SetActive(true);
			
			// Tweens from closeTarget to openTarget over duration seconds; the true flag removes
			// the finish callback after it fires once.
			TweenTransform t =  TweenTransform.Begin(tweenTarget.gameObject,duration,closeTarget,openTarget);
			EventDelegate.Add(t.onFinished, OnAnimationTweenEnd,true);
			
			if(menuBackground != null)
			{
				menuBackground.gameObject.SetActive(true);
				TweenAlpha.Begin(menuBackground.gameObject,duration,defautBackgroundAlpha);
			}
			
		}
		else if(currentState == MenuSideState.Closing)
		{
			tweenTarget.gameObject.SetActive(true);
			
			TweenTransform t =  TweenTransform.Begin(tweenTarget.gameObject,duration,openTarget,closeTarget);
			EventDelegate.Add(t.onFinished, OnAnimationTweenEnd,true);
			
			if(menuBackground != null)
			{
				menuBackground.gameObject.SetActive(true);
				TweenAlpha.Begin(menuBackground.gameObject,duration,0);
			}
			
		}
	}
	
	/// <summary>
	/// Raises the animation tween end event.
	/// </summary>
	void OnAnimationTweenEnd() 
	{
		
		// Branches on the state at finish time, not on the tween direction: a Close during Opening
		// leaves state Closing, so the menu ends closed.
		if(currentState == MenuSideState.Closed || currentState == MenuSideState.Closing)
		{
			currentState = MenuSideState.Closed;
			tweenTarget.transform.position = closeTarget.position;
			if(disableAfterClose)
				tweenTarget.gameObject.SetActive(false);
			
			
			if(menuBackground != null)
			{
				menuBackground.alpha = 0;
				menuBackground.gameObject.SetActive(false);
			}
			
			if(parentWhenFinished)
				tweenTarget.transform.parent = closeTarget;
			
		}
		else if(currentState == MenuSideState.Opened || currentState == MenuSideState.Opening)
		{
			currentState = MenuSideState.Opened;
			tweenTarget.transform.position = openTarget.position;
			
			tweenTarget.gameObject.SetActive(true);
			
			if(menuBackground != null)
			{
				menuBackground.alpha = defautBackgroundAlpha;
				menuBackground.gameObject.SetActive(true);	
			}
			
			if(parentWhenFinished)
				tweenTarget.transform.parent = openTarget;
		}
		
	}
	
	public void Open(bool anim=true)
	{
		// Re-requesting while Opening restarts the slide from closeTarget, since DoAction begins a
		// fresh tween; Opened just snaps again.
		if(currentState == MenuSideState.Opened || currentState == MenuSideState.Opening)
		{
			DoAction();
			return;
		}
		
		// anim false skips the tween and snaps straight to openTarget.
		if(anim)
			State = MenuSideState.Opening;
		else
			State = MenuSideState.Opened;
	}
	
	public void Close(bool anim=true)
	{
		
		if(currentState == MenuSideState.Closed || currentState == MenuSideState.Closing)
		{
			DoAction();
			return;
		}
		
		if(anim)
			State = MenuSideState.Closing;
		else
			State = MenuSideState.Closed;
	}
	
	public void OpenWithAnimation()
	{
		Open(true);
	}
	
	public void OpenImmediate ()
	{
		Open(false);
	}
	
	public void CloseWithAnimation()
	{
		Close(true);
	}
	
	public void CloseImmediate ()
	{
		Close(false);
	}
	
	public void Toggle (bool anim=true)
	{
		// A moving menu counts as its destination: Closing is treated as closed, so toggling
		// mid-close reopens it.
		if(currentState == MenuSideState.Closed || currentState == MenuSideState.Closing)
		{
			Open(anim);
		}
		else if(currentState == MenuSideState.Opened || currentState == MenuSideState.Opening)
		{
			Close(anim);
		}
			
	}
		
	public void ToggleWithAnimation()
	{
		Toggle(true);
	}
	
	public void ToggleImmediate ()
	{
		Toggle(false);
	}
}
