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
		UILabel component = base.GetComponent<UILabel>();
		TextAsset textAsset = (Application.platform == RuntimePlatform.IPhonePlayer) ? this.txt_iOS : this.txt_Android;
		if (component != null && textAsset != null)
		{
			component.text = textAsset.text;
		}
	}
}
