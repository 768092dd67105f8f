using UnityEngine;

/// <summary>
/// This script will automatically open a web site when the UIButton is clicked
/// </summary>
[RequireComponent(typeof(UIButton))]
public class UiButtonWebLink : MonoBehaviour {
	
	/// <summary>
	/// The URL.
	/// </summary>
	public string url;
	
	/// <summary>
	/// Handles onClick
	/// </summary>
	public void OnClick () {
		// An empty or unset url is still passed straight to the platform.
		Application.OpenURL(url);
	}
}
