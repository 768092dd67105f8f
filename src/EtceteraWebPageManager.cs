using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public class EtceteraWebPageManager : MonoBehaviour
{
	public ApplicationServers.Servers baseOnlineAdress;

	public GotoNextBehaviour gotoRaMode;
	public GotoNextBehaviour gotoShareMode;

	/// <summary>
	/// List of all games
	/// </summary>
	public List<GotoGame> games = new List<GotoGame>();

	private string m_Url;
	// Used to lauch a local HTML file
	public string m_WebPageLocalBase = "data/";
	public bool useOnlineVersion = true;

	public TelvoviaWebBehaviour appBehaviour;
	public FaceBookShare FbShare;
	public TwitterShare TwShare;

	public bool refreshAndReloadHomeAfterPause = false;
	private string historyLink;
	private bool returnToHome = false;

	private string plateformIdRequest = "plateformid";

	public float applicationServerVersion = 1.50f;

	void Awake()
	{
		if (!useOnlineVersion)
		{
			m_Url = Path.Combine(Application.persistentDataPath, m_WebPageLocalBase);
			Debug.Log("EtceteraManager::Start : chemin absolu vers accueil = " + m_Url); 
			m_Url = "file://" + m_Url;
		}
		else
		{
			m_Url = ApplicationServers.GetServer(baseOnlineAdress);
			Debug.Log("EtceteraManager::Start : chemin absolu vers accueil = " + m_Url); 
		}
	}

	// Use this for initialization
	void Start () 
	{
		appBehaviour.onDownloadFail = Error;
	}
  
  // EtceteraManager componenet must be attached to an object called EtceteraAndroidManager
  // Because Etcetera plugin send GENERAL_MESSAGE "EtceteraAndroidManager"
  public void OnEnable()
  {
    EtceteraAndroidManager.webViewUrlLoadingEvent += ProcessWebLink;

		Etcetera.SetCallbackGameObjectName("EtceteraAndroidManager");
  }

  public void OnDisable()
  {
    EtceteraAndroidManager.webViewUrlLoadingEvent -= ProcessWebLink;
  }
  
  public void ShowWebPage(string p_s_Page)
  {
    ShowWebPageFromURL(null, p_s_Page);
  }

  private void ShowWebPageFromURL(string p_s_Url, string p_s_Page)
  {
    string l_s_URL;
    if (string.IsNullOrEmpty(p_s_Url))
      l_s_URL = m_Url;
    else
      l_s_URL = p_s_Url;

    l_s_URL = Path.Combine(l_s_URL, p_s_Page);
		refreshAndReloadHomeAfterPause = true;
    
		Etcetera.ShowWebPage(l_s_URL, false, string.Empty, backButtonPosition.BottomRight, false);
  }

  private void ShowWebPageFromHistory(string p_s_Url, string p_s_Page)
  {
		string l_s_URL;
    if (string.IsNullOrEmpty(p_s_Url))
      l_s_URL = m_Url;
    else
      l_s_URL = p_s_Url;

    l_s_URL = Path.Combine(l_s_URL, p_s_Page);
		refreshAndReloadHomeAfterPause = true;
    
		Etcetera.ShowWebPage(l_s_URL, false, string.Empty, backButtonPosition.BottomRight, false);
  }

  private void ShowWebHistoryPage()
  {
    ShowWebPageFromHistory(null, historyLink);
  }

	private void OnApplicationPause(bool pauseStatus)
	{
		if (!pauseStatus && refreshAndReloadHomeAfterPause)
		{
			Invoke("ProcessApplicationPause",0.1f);
		}
	}

	public void ProcessApplicationPause()
	{
		if (refreshAndReloadHomeAfterPause)
		{
			refreshAndReloadHomeAfterPause = false;
			RefreshAllPagesAndLoadHome();
		}
	}

	public void CloseWebPage()
	{
		refreshAndReloadHomeAfterPause = false;
		Etcetera.CloseWebPage(false);
	}

  private void ProcessWebLink(string p_s_Url)
  {
		Debug.Log("url : " + p_s_Url);
		returnToHome = false;

		if (hasUrlParam(p_s_Url,"historyback"))
		{
			historyLink = getUrlParam(p_s_Url,"historyback");
		}

		if (hasUrlParam(p_s_Url, "mod"))
		{
			string mod = getUrlParam(p_s_Url,"mod");

			if (mod == "RA")
			{
				refreshAndReloadHomeAfterPause = false;
				// la case RA remplace le mode web view par le mode RA 
				gotoRaMode.Next();
				Invoke("CloseWebPage",0.1f);
			}
			else if (mod == "game")
			{
				int gameID = int.Parse(getUrlParam(p_s_Url, "game"));
				if (games.Exists(obj => obj.gameId == gameID))
				{
					GotoGame gotoGame = games.Find(obj => obj.gameId == gameID);

					if (gotoGame.gotoObject == null)
					{
						Etcetera.ShowAlert("Erreur", "Le jeu " + gotoGame.name + " n'est pas défini", "Ok");
						return;
					}
					else
					{
						Invoke("CloseWebPage",0.1f);
						gotoGame.gotoObject.Next();
					}

				}
				else 
				{
					Etcetera.ShowAlert("Erreur", "Le jeu #" + gameID + " n'est pas défini", "Ok");
					return;
				}

			}
			else if (mod == "Share")
			{	refreshAndReloadHomeAfterPause = false;
				Share(getUrlParam(p_s_Url,"url"));
			}
			else if (mod == "ExternalLink")
			{
				refreshAndReloadHomeAfterPause = true;
				string url = getUrlParam(p_s_Url,"url");
				Debug.Log("External Link : " + url);
				Application.OpenURL(url);
				return;
			}
		}
  }

	// Verifie si le paramettre existe dans l'url
	public static bool hasUrlParam (string url, string paramKey)
	{
		// verifie d'abord s'il y a des paramettres
		if (!url.Contains("?")) 
		{
			return false;
		}

		// Position du premier paramettre
		int st = url.IndexOf('?');

		// decoupe les paramettres du type key=value
		string[] arrayParams = url.Substring(st+1).Split('&');
		// cherche dans l'array
		return Array.Exists(arrayParams, obj => obj.StartsWith(paramKey + "="));
	}


	// recupere la valeur du paramettre
	public static string getUrlParam (string url, string paramKey)
	{
		// Position du premier paramettre
		int st = url.IndexOf('?');
		
		// decoupe les paramettres du type key=value
		string[] arrayParams = url.Substring(st+1).Split('&');

		string fullData = Array.Find(arrayParams, obj => obj.StartsWith(paramKey + "="));

		// la valeur est decodee : une url passee en parametre garde ses propres parametres (%26)
		return Uri.UnescapeDataString(fullData.Substring(paramKey.Length+1));
	}


	// Share
	private string currentShareLink;
	public void Share(string shareLink)
	{
	 	Debug.Log("Sharing link : " + shareLink);
	 	currentShareLink = shareLink;
	 	gotoShareMode.Next();
		Invoke("CloseWebPage",0.1f);
	}

	public void ShareFacebook()
	{
		Debug.Log("Sharing Facebook with " + currentShareLink);
		if (!string.IsNullOrEmpty(currentShareLink))
		{
			FbShare.ShareDefaultText();
		}
	}

	public void ShareTwitter()
	{
		Debug.Log("Sharing Twitter with " + currentShareLink);
		if (!string.IsNullOrEmpty(currentShareLink))
		{
			TwShare.ShareDefaultText();
		}
	}

	public void RefreshAllPages()
	{
		appBehaviour.LoadAllContent();
	}

	public void RefreshAllPagesAndLoadHome()
	{
		appBehaviour.onDownloadDone = ShowHomePage;
		appBehaviour.LoadAllContent();
		appBehaviour.onDownloadDone = ShowHomePage;
	}

	public void ShowHomePage()
	{
		appBehaviour.onDownloadDone = null;

		string uuid = SystemInfo.deviceUniqueIdentifier;

		ShowWebPage("home.html?"+plateformIdRequest+"="+uuid+"&version="+applicationServerVersion.ToString("G3")+"&allowwininstant="+(ShowWinInstant() ? "1" : "0"));
	}

	/// <summary>
	/// Win instant indique if la popup de served_ingame doit etre affichee ou non. Lors de l'affichage,
	/// il passe a zero pour ne plus afficher dans la même session
	/// </summary>
	/// <returns><c>true</c>, if show well instant was gotten, <c>false</c> otherwise.</returns>
	public bool ShowWinInstant()
	{
		int winInstant = PlayerPrefs.GetInt("SHOW_WININSTANT",1);
		PlayerPrefs.SetInt("SHOW_WININSTANT", 0);

		return winInstant == 1;
	}

	public void ShowNewsPage()
	{
		ShowWebPage("newslist.html");
	}

	public void Error()
	{
	}
}

  [System.Serializable]
  public class GotoGame
  {
    public string name;
    public int gameId;
    public GotoNextBehaviour gotoObject;
  }
