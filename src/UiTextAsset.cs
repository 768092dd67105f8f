/*
 * Fills the UILabel on this object with the iOS text on iPhone players and with the Android text
 * on any other platform.
 */
using UnityEngine;

public class UiTextAsset : MonoBehaviour
{
	public TextAsset txt_iOS;

	public TextAsset txt_Android;

	public void OnEnable()
	{
		this.LoadTextAsset();
	}

	[ContextMenu("Load Text Asset")]
	public void LoadTextAsset()
	{
		UILabel label = base.GetComponent<UILabel>();
		TextAsset textAsset = (Application.platform == RuntimePlatform.IPhonePlayer) ? this.txt_iOS : this.txt_Android;
		if (label != null && textAsset != null)
		{
			label.text = textAsset.text;
		}
	}
}
