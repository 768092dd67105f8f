/*
 * Shows a loading panel whose visible parts depend on the chosen mode: the platform's native
 * activity indicator, a wheel sprite, a progress bar with an optional percent label, or none of
 * these. Enabling the component applies the settings, Update reapplies them every frame, and
 * disabling stops the native indicator and hides the panel.
 */
using UnityEngine;

[AddComponentMenu("Telletia/GUI/Loading UI NGUI")]
public class LoadingGui : MonoBehaviour
{
	public enum LoadingGuiType { None, UndeterminedSoftware, UndeterminedNative, Normal }
	
	public string loadingInfo = string.Empty;
	
	public UIPanel panelPage;
	public UISprite wheelSprite;
	public UIProgressBar progressBar;
	
	public UILabel loadInfoLabel;
	public UILabel displayPercentLabel;
	
	LoadingGuiType loadingBarType;
	public LoadingGuiType LoadingBarType 
	{
		get { return loadingBarType; }
		set { loadingBarType = value; }
	}
	
	public bool displayPercent = true;
	
	
	// Use this for initialization
	void Start ()
	{
		
	}
	
	void OnEnable()
	{
		RefreshSetting();
		
	}
	
	void OnDisable()
	{
		Handheld.StopActivityIndicator();
		if(panelPage != null)
			panelPage.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Turns mode and info text into widget visibility. panelPage and all widgets must be assigned,
	/// because only OnDisable checks for null.
	/// </summary>
	void RefreshSetting()
	{
		panelPage.gameObject.SetActive(true);
		
		if(loadingBarType == LoadingGuiType.UndeterminedNative)
		{
			// The native indicator keeps running until OnDisable stops it.
			Handheld.StartActivityIndicator();
			wheelSprite.gameObject.SetActive(false);
			progressBar.gameObject.SetActive(false);
			displayPercentLabel.gameObject.SetActive(false);
		}
		else if(loadingBarType == LoadingGuiType.UndeterminedSoftware)
		{
			wheelSprite.gameObject.SetActive(true);
			progressBar.gameObject.SetActive(false);
			displayPercentLabel.gameObject.SetActive(false);
		}
		else if(loadingBarType == LoadingGuiType.Normal)
		{
			wheelSprite.gameObject.SetActive(false);
			progressBar.gameObject.SetActive(true);
			if(displayPercent)
				displayPercentLabel.gameObject.SetActive(true);
		}
		else
		{
			wheelSprite.gameObject.SetActive(false);
			progressBar.gameObject.SetActive(false);
			displayPercentLabel.gameObject.SetActive(false);
		}
		
		// A null or empty info string hides the label instead of showing blank text.
		if(string.IsNullOrEmpty(loadingInfo))
		{
			loadInfoLabel.gameObject.SetActive(false);
		}
		else
		{
			loadInfoLabel.text = loadingInfo;
			loadInfoLabel.gameObject.SetActive(true);
		}
	}
	
	public float LoadingPercent
	{ 
		get{ return progressBar.value;} 
		// Out-of-range values are clamped, so 1.5 shows a full bar and -0.2 an empty one.
		set{progressBar.value = Mathf.Clamp01(value);}
	}
	
	void Update()
	{
		// Running every frame means changes to LoadingBarType or loadingInfo appear without
		// disabling and enabling the component again.
		RefreshSetting();
	}
	
	public void ShowLoading()
	{
		// Setting enabled triggers OnEnable or OnDisable, which do the showing and hiding.
		this.enabled = true;
	}
	
	public void HideLoading()
	{
		this.enabled = false;
	}
}
