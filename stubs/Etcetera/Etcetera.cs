// Stand-in for the Etcetera device plug-in (native alerts and web view, not available here): keeps what it
// was asked (alerts, the web page shown); the host's part answers through the
// managers' Raise methods, as the device would.
using System.Collections.Generic;
using UnityEngine;

public enum backButtonPosition { BottomRight }

public static class Etcetera
{
	// Each alert shown: title, message, then its button labels.
	public static readonly List<string[]> Alerts = new List<string[]>();
	// The page the web view shows; null when it is closed.
	public static string WebPageUrl;

	static Etcetera()
	{
		Host.Resetting += () =>
		{
			Alerts.Clear();
			WebPageUrl = null;
		};
	}

	public static void SetCallbackGameObjectName(string name)
	{
	}

	public static void ShowAlert(string title, string message, string button)
	{
		Alerts.Add(new string[] { title, message, button });
	}

	public static void ShowAlert(string title, string message, string positiveButton, string negativeButton)
	{
		Alerts.Add(new string[] { title, message, positiveButton, negativeButton });
	}

	public static void ShowWebPage(string url, bool showControls, string title, backButtonPosition backButton, bool disableTitle)
	{
		WebPageUrl = url;
	}

	public static void CloseWebPage(bool animated)
	{
		WebPageUrl = null;
	}
}

public static class EtceteraAndroidManager
{
	public static event System.Action<string> alertButtonClickedEvent;
	public static event System.Action<string> webViewUrlLoadingEvent;

	static EtceteraAndroidManager()
	{
		Host.Resetting += () =>
		{
			alertButtonClickedEvent = null;
			webViewUrlLoadingEvent = null;
		};
	}

	// The user pressed the alert button with this label.
	public static void RaiseAlertButtonClicked(string button)
	{
		if (alertButtonClickedEvent != null)
			alertButtonClickedEvent(button);
	}

	// The web view is about to load this url (a link was followed).
	public static void RaiseWebViewUrlLoading(string url)
	{
		if (webViewUrlLoadingEvent != null)
			webViewUrlLoadingEvent(url);
	}
}

public static class iOSEtceteraManager
{
	public static event System.Action<string> alertButtonClickedEvent;

	static iOSEtceteraManager()
	{
		Host.Resetting += () => alertButtonClickedEvent = null;
	}

	public static void RaiseAlertButtonClicked(string button)
	{
		if (alertButtonClickedEvent != null)
			alertButtonClickedEvent(button);
	}
}
