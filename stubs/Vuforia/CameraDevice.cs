// Stand-in for Vuforia's (QCAR) CameraDevice (the device camera through the AR SDK, not available here): keeps
// running, focus mode and torch as asked and answers as a device does: focus and torch fail while the camera is
// stopped or when the device lacks them (Available, HasTorch, SupportedFocusModes are set by the host's part);
// stopping turns the torch off. VideoWidth/VideoHeight/FieldOfView describe the camera's frames.
using System;
using System.Collections.Generic;
using UnityEngine;

public class CameraDevice
{
	public enum FocusMode { FOCUS_MODE_NORMAL, FOCUS_MODE_TRIGGERAUTO, FOCUS_MODE_CONTINUOUSAUTO }

	static CameraDevice instance;
	static CameraDevice() { Host.Resetting += () => instance = null; }
	public static CameraDevice Instance { get { return instance ?? (instance = new CameraDevice()); } }

	public bool Available = true;
	public bool HasTorch = true;
	public List<FocusMode> SupportedFocusModes = new List<FocusMode>((FocusMode[])Enum.GetValues(typeof(FocusMode)));
	public int VideoWidth = 640, VideoHeight = 480;
	public float FieldOfView = 45f;

	public bool IsRunning { get; private set; }
	public FocusMode CurrentFocusMode { get; private set; }
	public bool TorchOn { get; private set; }

	public bool Start()
	{
		if (!Available) return false;
		IsRunning = true;
		return true;
	}

	public bool Stop()
	{
		if (!IsRunning) return false;
		IsRunning = false;
		TorchOn = false;
		return true;
	}

	public bool SetFocusMode(FocusMode mode)
	{
		if (!IsRunning || !SupportedFocusModes.Contains(mode)) return false;
		CurrentFocusMode = mode;
		return true;
	}

	public bool SetFlashTorchMode(bool on)
	{
		if (!IsRunning || !HasTorch) return false;
		TorchOn = on;
		return true;
	}

	internal bool Portrait(ScreenOrientation orientation)
	{
		return orientation == ScreenOrientation.Portrait || orientation == ScreenOrientation.PortraitUpsideDown;
	}
}
