/*
 * Checks a remote text file for a newer version at start and each time the app resumes, and offers
 * a yes/no window that opens the download link. The file's first line must be an integer version
 * and its second line the URL. Window ID 321 ties the window created in the coroutine to the
 * button handler registered in Start.
 */
using UnityEngine;
using System.Collections;

public class TelletiaUpdater : MonoBehaviour {

	public int currentVersion;
	public string updateUrl;

	public TextAsset windowTitle;
	public TextAsset textMessage;

	private Vector2 windowSize = new Vector2(400,150f);

	private string newVersionUrl;

	// Use this for initialization
	void Start () {

		// The Yes button opens the stored URL; either button closes the window.
		MyGuiWindowManager.instance.onButtonWindowChanged += delegate(object sender, WindowManagerEvent e) {
			if(e.windowID == 321)
			{
				if(e.buttonState == MyGuiWindowManager.WindowBtnState.Yes)
					Application.OpenURL(newVersionUrl);

				MyGuiWindowManager.instance.removeWindow(321);
			}

		};

		StartCoroutine(UpdaterCoroutine());

	}

	public IEnumerator UpdaterCoroutine()
	{

		if(Application.internetReachability == NetworkReachability.NotReachable)
			yield break;

		// A random query value makes each request URL differ, so no HTTP cache returns an old
		// copy.
		string url = updateUrl+"?"+UnityEngine.Random.Range(0,int.MaxValue);
		
		// Fetch the URL
		WWW www = new WWW(url);
		
		// Wait for download to complete
		yield return www;
		
		if(!string.IsNullOrEmpty(www.error))
		{
			Debug.LogError("Updater error : " + www.error);
			yield break;
		}

		// Splitting on both \n and \r and dropping empty entries handles LF and CRLF line endings.
		// With fewer than two lines nothing happens.
		string[] lines = www.text.Split(new string[]{"\n","\r"}, System.StringSplitOptions.RemoveEmptyEntries);
		if(lines.Length >= 2)
		{
			int updateVersion = currentVersion;
			if(int.TryParse(lines[0],out updateVersion))
			{
				if(updateVersion > currentVersion)
				{
					Debug.Log ("Found new version");

					newVersionUrl = lines[1];

					// Removes any window left from an earlier check so resuming does not stack
					// duplicates.
					MyGuiWindowManager.instance.removeWindow(321);
					
					MyGuiWindowManager.instance.createMessageWindow(321, windowSize, windowTitle.text, textMessage.text, MyGuiWindowManager.WindowType.YesNoBtn);
				}else{
					Debug.Log("No update found");
				}

			}else{
				Debug.Log ("Invalide File");
			}
		}


	
	}

	/// <summary>
	/// Runs the check again whenever the app comes back from pause.
	/// </summary>
	void OnApplicationPause(bool pause)
	{
		if(pause == false)
		{
			StartCoroutine(UpdaterCoroutine());
		}
	}

}
