/*
 * Handles taps on the AR camera view to control focus and the torch, and shows a short icon for
 * each. Half a second after the component is enabled or the app resumes, OnEnableDelayed applies
 * focusMode, falls back to trigger-auto or normal if it is refused, and turns the torch off.
 * Update reads single-finger taps outside the ignoring zones. A single tap schedules
 * DoTriggerFocus after 0.3 s, and a double tap cancels that pending focus and toggles the torch. A
 * successful action starts an icon that OnGUI draws through fadeIn, display and fadeOut back to
 * idle, with remainingTime counting down each phase.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(QCARBehaviour)), AddComponentMenu("Telletia/QCAR/Camera Focus Behaviour")]
public class CameraFocusBehaviour : MonoBehaviour
{
	/// <summary>
	/// Phases of the on-screen icon. When a phase's remainingTime runs out, OnGUI moves to the next
	/// phase and reloads the timer.
	/// </summary>
	private enum CameraFocusBehaviourState
	{
		idle,
		fadeIn,
		fadeOut,
		display
	}

	/// <summary>
	/// If focusMode is refused, trigger-auto is tried so that taps can drive focus.
	/// </summary>
	public bool useTriggerModeIfNotAvailable = true;

	public bool doubleTapFlash = true;

	public int guiDepth;

	public Vector2 size = new Vector2(300f, 300f);

	public float fadeTime = 0.5f;

	public float displayTime = 1f;

	public CameraDevice.FocusMode focusMode;

	/// <summary>
	/// Rectangles in GUI coordinates, with the origin at the top-left, where touches are ignored.
	/// </summary>
	public Rect[] ignoringZone;

	public Texture2D focusTexture;

	public Texture2D flashOnTexture;

	public Texture2D flashOffTexture;

	private bool flashMode;

	private bool triggerMode;

	private bool cancelTrigger;

	/// <summary>
	/// Seconds left in the current icon phase. The value drops only on Repaint events.
	/// </summary>
	private float remainingTime;

	private Texture2D currentTexture;

	public TelletiaUiManager uiManager;

	private CameraFocusBehaviour.CameraFocusBehaviourState myState;

	private void OnEnable()
	{
		base.Invoke("OnEnableDelayed", 0.5f);
	}

	private void OnEnableDelayed()
	{
		// If the mode is refused and useTriggerModeIfNotAvailable is false, triggerMode keeps its
		// previous value and no other mode is set.
		if (CameraDevice.Instance.SetFocusMode(this.focusMode))
		{
			this.triggerMode = false;
		}
		else if (this.useTriggerModeIfNotAvailable)
		{
			if (CameraDevice.Instance.SetFocusMode(CameraDevice.FocusMode.FOCUS_MODE_TRIGGERAUTO))
			{
				this.triggerMode = true;
			}
			else
			{
				CameraDevice.Instance.SetFocusMode(CameraDevice.FocusMode.FOCUS_MODE_NORMAL);
				this.triggerMode = false;
			}
		}
		if (this.doubleTapFlash)
		{
			CameraDevice.Instance.SetFlashTorchMode(false);
			this.flashMode = false;
		}
	}

	private void OnDisable()
	{
		CameraDevice.Instance.SetFlashTorchMode(false);
		this.flashMode = false;
	}

	private void OnApplicationPause(bool pauseStatus)
	{
		if (!pauseStatus)
		{
			// Reapplies the focus and torch settings on resume, with the same delay as OnEnable.
			base.Invoke("OnEnableDelayed", 0.5f);
		}
	}

	private void Update()
	{
		// Touch handling is skipped entirely when neither tap focus nor double-tap flash is
		// enabled.
		if (this.triggerMode || this.doubleTapFlash)
		{
			if (Input.touchCount == 1)
			{
				if (this.isInputZoneOk(Input.GetTouch(0).position))
				{
					if (this.triggerMode && Input.GetTouch(0).tapCount == 1 && Input.GetTouch(0).phase == TouchPhase.Began)
					{
						this.cancelTrigger = false;
						// The 0.3 s delay leaves time for a second tap to set cancelTrigger before
						// the focus runs.
						base.Invoke("DoTriggerFocus", 0.3f);
					}
					else if (this.doubleTapFlash && Input.GetTouch(0).tapCount == 2 && Input.GetTouch(0).phase == TouchPhase.Began)
					{
						// Cancels the focus that the first tap of this double tap scheduled.
						this.cancelTrigger = true;
						this.flashMode = !this.flashMode;
						bool torchSet = CameraDevice.Instance.SetFlashTorchMode(this.flashMode);
						// flashMode is toggled whatever the result. The icon appears only if the
						// torch call succeeded and both textures are assigned.
						if (torchSet && this.flashOnTexture != null && this.flashOffTexture != null)
						{
							if (this.flashMode)
							{
								this.startDisplay(ref this.flashOnTexture);
							}
							else
							{
								this.startDisplay(ref this.flashOffTexture);
							}
						}
					}
				}
			}
		}
	}

	private void OnGUI()
	{
		GUI.depth = this.guiDepth;
		if (this.uiManager != null)
		{
			this.uiManager.setUiMatrix();
		}
		switch (this.myState)
		{
		case CameraFocusBehaviour.CameraFocusBehaviourState.fadeIn:
			this.GuiFadeIn();
			break;
		case CameraFocusBehaviour.CameraFocusBehaviourState.fadeOut:
			this.GuiFadeOut();
			break;
		case CameraFocusBehaviour.CameraFocusBehaviourState.display:
			this.GuiDisplay();
			break;
		}
	}

	private void GuiDisplay()
	{
		if (this.remainingTime > 0f)
		{
			Rect screenRect = new Rect(0f, 0f, Screen.width, Screen.height);
			Rect position = new Rect(0f, 0f, this.size.x, this.size.y);
			position.center = screenRect.center;
			GUI.DrawTexture(position, this.currentTexture, ScaleMode.ScaleToFit);
			// OnGUI can run several times per frame, so the time is subtracted only on Repaint to
			// count each frame once.
			if (Event.current.type == EventType.Repaint)
			{
				this.remainingTime -= Time.deltaTime;
			}
		}
		else
		{
			this.myState = CameraFocusBehaviour.CameraFocusBehaviourState.fadeOut;
			this.remainingTime = this.fadeTime;
		}
	}

	private void GuiFadeIn()
	{
		if (this.remainingTime > 0f)
		{
			Rect screenRect = new Rect(0f, 0f, Screen.width, Screen.height);
			Rect position = new Rect(0f, 0f, this.size.x, this.size.y);
			position.center = screenRect.center;
			// Alpha rises from 0 to 1 as time runs out. For example, fadeTime 0.5 with 0.125 s
			// left gives 0.75.
			float alpha = 1f - this.remainingTime / this.fadeTime;
			GUI.color = new Color(1f, 1f, 1f, alpha);
			GUI.DrawTexture(position, this.currentTexture, ScaleMode.ScaleToFit);
			if (Event.current.type == EventType.Repaint)
			{
				this.remainingTime -= Time.deltaTime;
			}
		}
		else
		{
			this.myState = CameraFocusBehaviour.CameraFocusBehaviourState.display;
			this.remainingTime = this.displayTime;
		}
	}

	private void DoTriggerFocus()
	{
		// Set when a double tap arrives within the 0.3 s delay.
		if (this.cancelTrigger)
		{
			return;
		}
		bool focusSet = CameraDevice.Instance.SetFocusMode(CameraDevice.FocusMode.FOCUS_MODE_TRIGGERAUTO);
		// The focus icon is shown only when the mode call succeeds and focusTexture is assigned.
		if (focusSet && this.focusTexture != null)
		{
			this.startDisplay(ref this.focusTexture);
		}
	}

	private void GuiFadeOut()
	{
		if (this.remainingTime > 0f)
		{
			Rect screenRect = new Rect(0f, 0f, Screen.width, Screen.height);
			Rect position = new Rect(0f, 0f, this.size.x, this.size.y);
			position.center = screenRect.center;
			// Mirror of the fade-in: alpha falls from 1 to 0.
			float alpha = this.remainingTime / this.fadeTime;
			GUI.color = new Color(1f, 1f, 1f, alpha);
			GUI.DrawTexture(position, this.currentTexture, ScaleMode.ScaleToFit);
			if (Event.current.type == EventType.Repaint)
			{
				this.remainingTime -= Time.deltaTime;
			}
		}
		else
		{
			this.myState = CameraFocusBehaviour.CameraFocusBehaviourState.idle;
			this.remainingTime = 0f;
		}
	}

	/// <summary>
	/// Restarts from fadeIn even if an icon is already showing, and replaces its texture.
	/// </summary>
	private void startDisplay(ref Texture2D img)
	{
		this.currentTexture = img;
		this.myState = CameraFocusBehaviour.CameraFocusBehaviourState.fadeIn;
		this.remainingTime = this.fadeTime;
	}

	private bool isInputZoneOk(Vector2 pos)
	{
		// Touch positions have their origin at the bottom-left and GUI rects at the top-left. For
		// example, touch y 100 on a 1920-pixel-high screen becomes 1820.
		pos.y = Screen.height - pos.y;
		bool result = true;
		for (int i = 0; i < this.ignoringZone.Length; i++)
		{
			if (this.ignoringZone[i].Contains(pos))
			{
				result = false;
				break;
			}
		}
		return result;
	}
}
