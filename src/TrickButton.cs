/*
 * Turns an NGUI button on or off by polling a speed bar, and passes clicks to the game as a named
 * trick.
 */
using UnityEngine;

[RequireComponent(typeof(UIButton))]
public class TrickButton : MonoBehaviour {
	
	
	public string trickName;
	public PELSADEX_GameBehaviour_ART gamePlay;
	public UIProgressBar speedBar;
	UIButton btn;
	public AudioClip onBtnEnableSound;
	public AudioClip onBtnDisableSound;
	
	public float minSpeedLevel = 0.2f;
	public float refreshTimeout = 0.1f;
	
	void OnEnable()
	{
		Init();
		
		// Polls every refreshTimeout seconds while enabled, and OnDisable cancels it so that
		// re-enabling does not stack a second repeat.
		InvokeRepeating("RefreshButtonState", refreshTimeout, refreshTimeout);
	}
		
	void OnDisable()
	{
		CancelInvoke("RefreshButtonState");
	}
	
	void Init()
	{
		btn = GetComponent<UIButton>();
	}
	
	void RefreshButtonState()
	{
		// Sounds play only when the state changes, not on every poll.
		if (speedBar.value > minSpeedLevel)
		{
			if (!btn.isEnabled)
			{
				btn.isEnabled = true;
				
				if (onBtnEnableSound != null) {
					NGUITools.PlaySound(onBtnEnableSound);
				}
			}
		}
		else
		{
			if (btn.isEnabled)
			{
				btn.state = UIButtonColor.State.Disabled;
				btn.isEnabled = false;
				
				if (onBtnDisableSound != null) {
					NGUITools.PlaySound(onBtnDisableSound);
				}
			}
		}
	}
	
	void OnClick()
	{
		if (enabled) gamePlay.OnTricksButtonClick (trickName);
	}
}
