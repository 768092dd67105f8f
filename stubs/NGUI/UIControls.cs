// Stand-in for NGUI's controls (UIButtonColor, UIButton, UIToggle, UIProgressBar, UIInput, UIPopupList; NGUI
// plug-in, not available here): they keep their values; the OnClick message (sent by the host's part as NGUI's
// event system would) runs a button's onClick with UIButton.current set, or flips a toggle, whose onChange runs
// only on a real change.
using System.Collections.Generic;
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
	public enum State { Normal, Disabled }

	public State state { get; set; }
}

public class UIButton : UIButtonColor
{
	public static UIButton current;

	public List<EventDelegate> onClick = new List<EventDelegate>();
	bool mEnabled = true;

	public bool isEnabled
	{
		get { return enabled && mEnabled; }
		set { mEnabled = value; state = value ? State.Normal : State.Disabled; }
	}

	void OnClick()
	{
		if (!isEnabled) return;
		UIButton previous = current;
		current = this;
		EventDelegate.Execute(onClick);
		current = previous;
	}
}

public class UIToggle : MonoBehaviour
{
	public List<EventDelegate> onChange = new List<EventDelegate>();
	[SerializeField] bool mIsActive;

	public bool value
	{
		get { return mIsActive; }
		set
		{
			if (value == mIsActive) return;
			mIsActive = value;
			EventDelegate.Execute(onChange);
		}
	}

	void OnClick() { if (enabled) value = !value; }
}

public class UIProgressBar : MonoBehaviour
{
	[SerializeField] float mValue = 1f;

	public float value { get { return mValue; } set { mValue = Mathf.Clamp01(value); } }
}

public class UIInput : MonoBehaviour
{
	public enum KeyboardType { Default, NumberPad }
	public enum Validation { None, Integer }

	/// The input that has the focus (set by the host's part when the user selects one), or null.
	public static UIInput selection;

	static UIInput() { Host.Resetting += () => selection = null; }

	public KeyboardType keyboardType = KeyboardType.Default;
	public Validation validation = Validation.None;
	[SerializeField] string mValue = "";

	public string value { get { return mValue; } set { mValue = value ?? ""; } }
}

public class UIPopupList : MonoBehaviour
{
}
