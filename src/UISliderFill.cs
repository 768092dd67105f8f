using UnityEngine;

/// <summary>
/// UI slider fill.
/// This script link a UISlider.value to the UISprite fillAmount
/// </summary>
[RequireComponent(typeof(UIProgressBar))]
public class UISliderFill : MonoBehaviour {
	
	/// <summary>
	/// The sprite.
	/// </summary>
	public UISprite sprite;
	
	/// <summary>
	/// The m bar.
	/// </summary>
	UIProgressBar mBar;

	// Use this for initialization
	void Start () {
		// Update runs immediately so the fill is correct on the first frame.
		mBar = GetComponent<UIProgressBar> ();
		Update ();
	}
	
	// Update is called once per frame
	void Update () {
		
		if (sprite == null) {
			return;
		}
		
		// Both values run from 0 to 1, so they are copied over directly.
		sprite.fillAmount = mBar.value;
	}
}
