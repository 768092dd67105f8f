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
		if (component != null && this.txt_Android != null)
		{
			component.text = this.txt_Android.text;
		}
	}
}
