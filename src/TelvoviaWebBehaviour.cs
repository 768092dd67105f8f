/*
 * Downloads a content list and three news lists from servers chosen through ApplicationServers,
 * and writes each response to a file under the app's persistent data folder. Each load adds one to
 * a shared counter and then starts a coroutine. Every coroutine shows the loading UI, posts the
 * device identifier, and either saves the response or raises onDownloadFail, then subtracts one
 * from the counter. The last coroutine to finish hides the UI and raises onDownloadDone, even if
 * some downloads failed. Resuming the app runs the full load again when reloadAfterPause is set.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Collections.Generic;

public class TelvoviaWebBehaviour : MonoBehaviour
{
		public ApplicationServers.Servers						mainWebServiceLink;
		public ApplicationServers.Servers						contentWebServiceLink;
		public string											destinationFolder =		"/cache/";
		public string											contentFilename =		"contents.json";
		public string											newsFilename =			"newslist.json";
		public string											partnersFilename =		"partnerslist.json";
		public string											gameslistFilename =		"gameslist.json";
		private string											plateformIdRequest =	"plateformid";
		/// <summary>
		/// Maps each news service name, which is sent as the "class" form field, to the file its
		/// response is saved in. It is filled in Awake from the filename fields as they are at that
		/// moment.
		/// </summary>
		private Dictionary<string, string>						serviceMap = new Dictionary<string, string>();
		public bool												reloadAfterPause =		true;

		public System.Action									onDownloadDone;
		public System.Action									onDownloadFail;
		public LoadingGui										uiLoading;
		public GameObject										loadingPage;

		/// <summary>
		/// Counts the coroutines still running. A load started while another batch runs delays
		/// onDownloadDone until both batches finish.
		/// </summary>
		private int												numberOfDonwload = 0;
		
		void Awake()
		{
				serviceMap.Add("MusicNews", newsFilename);
				serviceMap.Add("PartnerNews", partnersFilename);
				serviceMap.Add("GameNews", gameslistFilename);
		}
	
		// Use this for initialization
		void Start ()
		{
		}
	
		// Update is called once per frame
		void Update ()
		{
	
		}
	
		/// <summary>
		/// Starts four downloads at once, so from idle the counter goes to 4.
		/// </summary>
		public void	LoadAllContent()
		{
				LoadContentJson();
				LoadAllNewsJson ();
		}
	
		public void	LoadAllNewsJson()
		{
				foreach (string service in serviceMap.Keys)
				{
						LoadNewsJson(service);
				}
		}
	
		public void	LoadNewsJson(string service) 
		{
				// Counted before the coroutine starts so that the coroutine's own decrement always
				// pairs with it. service must be a serviceMap key, or the save step throws after
				// the download.
				numberOfDonwload++;
				StartCoroutine(LoadNewsJsonCoroutine(service));
		}
	
		public IEnumerator LoadNewsJsonCoroutine(string service)
		{
				Debug.Log ("Start News Json Coroutine -> " + service);
		
				if (uiLoading != null)
				{
						uiLoading.LoadingBarType = LoadingGui.LoadingGuiType.UndeterminedSoftware;
						uiLoading.enabled = true;
				}
				if (loadingPage != null)
				{
						loadingPage.SetActive(true);
				}
		
				string deviceID = SystemInfo.deviceUniqueIdentifier;
		
				WWWForm form = new WWWForm();
				form.AddField("class", service);
				form.AddField(plateformIdRequest, deviceID);
		
				WWW www = new WWW(ApplicationServers.GetServer(mainWebServiceLink), form);
				yield return www;
		
				if (www.isDone)
				{
						if (string.IsNullOrEmpty(www.error))
						{
								// Leading slashes are trimmed because Path.Combine returns a
								// rooted second path on its own. "/cache/" becomes "cache/", so
								// "MusicNews" is saved to persistentDataPath/cache/newslist.json.
								// The folder must already exist, because File.WriteAllBytes does
								// not create directories.
								string path = Path.Combine(Application.persistentDataPath, destinationFolder.TrimStart('/', '\\'));
				path = Path.Combine(path, serviceMap[service]);
								File.WriteAllBytes(path, www.bytes);
					
								Debug.Log("News Json downloaded -> " + service);
								Debug.Log ("file path : " + path);
						}
						else
						{
								Debug.Log ("Error while downloading news : " + service);
								Debug.Log (www.error);

								if (onDownloadFail != null)
										onDownloadFail();
						}
				}
		
				// Runs on success and on failure alike.
				numberOfDonwload--;
				if (numberOfDonwload <= 0)
				{
						if (uiLoading != null)
								uiLoading.enabled = false;
			
						if (loadingPage != null)
								loadingPage.SetActive(false);
			
						if (onDownloadDone != null)
								onDownloadDone();
				}
		}
	
		public void	LoadContentJson()
		{
				numberOfDonwload++;
				StartCoroutine(LoadContentJsonCoroutine());
		}
	
		public IEnumerator LoadContentJsonCoroutine()
		{
				Debug.Log ("Start Content Json Coroutine");
		
				if (uiLoading != null)
				{
						uiLoading.LoadingBarType = LoadingGui.LoadingGuiType.UndeterminedSoftware;
						uiLoading.enabled = true;
				}
				if (loadingPage != null)
				{
						loadingPage.SetActive(true);
				}
		
				string deviceID = SystemInfo.deviceUniqueIdentifier;
		
				WWWForm form = new WWWForm();
				form.AddField(plateformIdRequest, deviceID);
		
				// Unlike the news requests, this form carries only the platform id and no "class"
				// field.
				WWW www = new WWW(ApplicationServers.GetServer(contentWebServiceLink), form);
				yield return www;
		
				if (www.isDone)
				{
						if (string.IsNullOrEmpty(www.error))
						{
								string path = Path.Combine(Application.persistentDataPath, destinationFolder.TrimStart('/', '\\'));
								path = Path.Combine(path, contentFilename);
								File.WriteAllBytes(path, www.bytes);
					
								Debug.Log("Content Json downloaded");
								Debug.Log ("file path : " + path);
						}
						else
						{
								Debug.Log ("Error while downloading content :");
								Debug.Log (www.error);

								if (onDownloadFail != null)
										onDownloadFail();
						}
				}
		
				numberOfDonwload--;
				if (numberOfDonwload <= 0)
				{
						if (uiLoading != null)
								uiLoading.enabled = false;
			
						if (loadingPage != null)
								loadingPage.SetActive(false);
			
						if (onDownloadDone != null)
								onDownloadDone();
				}
		}
	
		void OnApplicationPause(bool pauseStatus)
		{
				// A false pauseStatus means the app is resuming.
				if (pauseStatus == false && reloadAfterPause == true)
				{
						LoadAllContent();
				}
		}
}
