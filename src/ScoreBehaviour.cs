/*
 * Fetches a leaderboard from a score server and fills an NGUI grid with one row per entry, and
 * posts the player's score to a second server. GetTopScoreList and GetUserScoreList clear the
 * grid, send the same POST with a different offset and set the heading texts. The response
 * callback parses the body into a ScoreList and starts the UpdateScoreTable coroutine, which adds
 * the rows over several frames. Every network or parse failure writes the error label and calls
 * Next on gotoOnError when one is set.
 */
using UnityEngine;
using System.Collections;
using System.Xml.Serialization;
using System.Collections.Generic;
using System;
using BestHTTP;




/**
 * Score Manager
 * Gere le module de score : Affichage du tableau, envoi/reception des score
 */
public class ScoreBehaviour : MonoBehaviour {

	//Reference UI
	public UIScrollView		uiScrollView;
	public UIGrid			uiGrid;			//Reference vers la grille utilisé pour l'affichage des scores
	public UILabel			uiErrorLabel;	//Reference vers le label d'affichage des erreurs reseaux
	public UILabel			uiRankingLabel;
	public UILabel			uiSwitchRankingBtnLabel;
	
	public GameObject		playerScorePrefab;		//La reference du prefab ligne de score
	public Color			playerColor = Color.red;/// La couleur de surbrillance d'un score

	/// <summary>
	/// Sent as the maxrecords field of every list request.
	/// </summary>
	public int				maxItem=20;
	public ApplicationServers.Servers 			serverAdressBestScores;
    public ApplicationServers.Servers 			serverAdressSaveScores;
	
	public string gameId = "1";
	
	public string topRankingText = "Top 20";
	public string userRankingText = "Ton Classement";
	public string topRankingButton = "[b]ACCÉDER À VOTRE SCORE[/b]";
	public string userRankingButton = "[b]TOP 20[/b]";
	
	public GotoNextBehaviour	gotoOnError;
	
	/// <summary>
	/// Stays false until GetUserScoreList runs, so the first ToggleScoreList call shows the
	/// player's own ranking.
	/// </summary>
	private bool is_user_ranking;
	
	public void OnEnable () {
		uiErrorLabel.gameObject.SetActive(false);
		uiGrid.Reposition();		
		uiScrollView.ResetPosition();
	}
	
	public void ResetUi () {
		uiGrid.Reposition();		
		uiScrollView.ResetPosition();
	}
	
	/// <summary>
	/// Sends the score held by TelletiaManagerTemplate&lt;ScoreManager&gt;.instance, not a value
	/// passed in.
	/// </summary>
	public void SendPlayerScore () {
		SendPlayerScoreRequest(TelletiaManagerTemplate<ScoreManager>.instance.Score);	
	}
	
	/// <summary>
	/// Each Get method sets is_user_ranking itself, so calling them directly keeps this toggle in
	/// step.
	/// </summary>
	public void ToggleScoreList () {
		if (is_user_ranking) {
			GetTopScoreList();
		} else {
			GetUserScoreList();
		}
	}
	
	public void GetTopScoreList () {
		uiErrorLabel.gameObject.SetActive(false);
		ClearScoreTable();
		// Offset 0 here and -10 in GetUserScoreList is the only difference between the two list
		// requests.
		GetScoreListRequest(0);
		
		uiRankingLabel.text = topRankingText;
		// While the top list shows, the button reads topRankingButton; GetUserScoreList sets the
		// reverse pair of texts.
		uiSwitchRankingBtnLabel.text = topRankingButton;
		
		is_user_ranking = false;
	}

	public void GetUserScoreList () {
		uiErrorLabel.gameObject.SetActive(false);
		ClearScoreTable();
		GetScoreListRequest(-10);
		
		uiRankingLabel.text = userRankingText;
		uiSwitchRankingBtnLabel.text = userRankingButton;
		
		is_user_ranking = true;
	}
	
	/// <summary>
	/// The device identifier goes out as plateform; rows come back with an isplayer flag that
	/// UpdateScoreTable highlights.
	/// </summary>
	private void GetScoreListRequest (int offset) {
		HTTPRequest request = new HTTPRequest(new System.Uri(ApplicationServers.GetServer(serverAdressBestScores)), 
			HTTPMethods.Post,
			GetScoreListResponse);      
		request.DisableCache = true;
		request.AddField("game", gameId);
		request.AddField("plateform", SystemInfo.deviceUniqueIdentifier);
		request.AddField("offset", offset.ToString());
		request.AddField("maxrecords", maxItem.ToString());
		request.Send();
	}

	void GetScoreListResponse(HTTPRequest req, HTTPResponse resp) {
		// A null response means the request itself failed, so the message comes from req.Exception
		// rather than from the body.
		if (resp == null) {
			// A timeout or an abort gives no Exception.
			string error = req.Exception != null ? req.Exception.Message : "no response";
			Debug.Log("Score Manager Error : "+error);
			uiErrorLabel.text = "Probleme de connexion :\n"+error;
			uiErrorLabel.gameObject.SetActive(true);
			if (gotoOnError != null) {
				gotoOnError.Next();
			}
		} else {
			// A null result counts as a parse failure, and the raw body is then shown in the error
			// label.
			ScoreList scorelist = ApplicationDataManager.deserialize<ScoreList>(resp.DataAsText);
			
			if (scorelist == null) {
				Debug.Log("Score Manager Error : Unable to parse data");
				Debug.Log("Score Manager Error :\n"+resp.DataAsText);
				uiErrorLabel.text = "Probleme de connexion :\n"+resp.DataAsText;
				uiErrorLabel.gameObject.SetActive(true);
				if (gotoOnError != null) {
					gotoOnError.Next();
				}
				return;
			}
			// Runs as a coroutine because rows are added with frame waits between them. Rows left by
			// an earlier answer are removed first.
			ClearScoreTable();
			StartCoroutine(UpdateScoreTable(scorelist));
		}
	}
	
	public void SendPlayerScoreRequest (int userScore) {
		HTTPRequest request = new HTTPRequest(new System.Uri(ApplicationServers.GetServer(serverAdressSaveScores)), 
			HTTPMethods.Post, 
			SendPlayerScoreResponse);      
		request.DisableCache = true;
		request.AddField("game", gameId);
		request.AddField("score", userScore.ToString());
		request.AddField("plateform", SystemInfo.deviceUniqueIdentifier);
		
		Debug.Log("Sending player score : "+userScore);
		
		request.Send();
	}

	void SendPlayerScoreResponse(HTTPRequest req, HTTPResponse resp) {
		if (resp == null) {
			// A timeout or an abort gives no Exception.
			string error = req.Exception != null ? req.Exception.Message : "no response";
			Debug.Log("Score Manager Error : "+error);
			uiErrorLabel.text = "Probleme de connexion :\n"+error;
			uiErrorLabel.gameObject.SetActive(true);
			if (gotoOnError != null) {
				gotoOnError.Next();
			}
		} else if (resp.DataAsText != "OK") {
			Debug.Log("Score Manager Error : Unable to send user Score");
			Debug.Log("Score Manager Error :\n"+resp.DataAsText);
			uiErrorLabel.text = "Probleme de connexion :\n"+resp.DataAsText;
			uiErrorLabel.gameObject.SetActive(true);
			if (gotoOnError != null) {
				gotoOnError.Next();
			}
		} else {
			Debug.Log("Sending player score success");
		}
	}
	
	/*****************************************************
	* Private Members
	*****************************************************/
	
	private void ClearScoreTable () {
		// Stops the table still being built, then removes every row under the grid; Unity's Destroy
		// takes effect at the end of the current frame.
		StopAllCoroutines();
		foreach (Transform child in uiGrid.transform) {
			Destroy(child.gameObject);
		}
	}
	
	IEnumerator UpdateScoreTable (ScoreList scores) {
		// Every row is stretched to the panel's visible width, e.g. a 640-unit view gives each row
		// width 640.
		int iWidth = (int)uiScrollView.GetComponent<UIPanel>().GetViewSize().x;
		
		foreach(ScoreItem item in scores.scores) {
			GameObject go = Instantiate(playerScorePrefab) as GameObject;
			go.transform.parent = uiGrid.transform;
			// Parks the row far outside the view; the grid's Reposition below moves it into its
			// slot.
			go.transform.localPosition = new Vector3(10000, 1000, 0);
			go.transform.rotation = Quaternion.identity;
			go.transform.localScale = Vector3.one;
			
			// The prefab needs children named Name, Score and BG, or the label lines below throw.
			Transform trName = go.transform.FindChild("Name");
			Transform trScore = go.transform.FindChild("Score");
			Transform trBG = go.transform.FindChild("BG");

			trName.GetComponent<UILabel>().text = item.position+"."+item.playerName;
			trScore.GetComponent<UILabel>().text = item.scoreValue.ToString()+" points";
			
			// Only the row flagged isplayer 1 turns its BG on; the prefab's own state decides the
			// other rows.
			if (item.isPlayer == 1) {
				trBG.gameObject.SetActive(true);	
			}
			
			go.GetComponent<UIWidget>().width = iWidth;
			
			// Three end-of-frame waits per row mean a full list of 20 rows takes about 60 frames
			// to build.
			yield return new WaitForEndOfFrame();
			uiGrid.Reposition();
			yield return new WaitForEndOfFrame();
			uiScrollView.ResetPosition();
			yield return new WaitForEndOfFrame();
		}
	}
}

[XmlTypeAttribute("ScoresList")]
public class ScoreList {
	[XmlAttributeAttribute("game")]
	public int game = 1;
	[XmlAttributeAttribute("maxrecords")]
	public int maxRecords;
	[XmlAttributeAttribute("offset")]
	public int offset;
	[XmlAttributeAttribute("scorescount")]
	public int scoresCount;
	[XmlElementAttribute("Score")]
	public List<ScoreItem> scores;
	
	/// <summary>
	/// Copies only the list, into a new List holding the same ScoreItem objects; the other fields
	/// keep their defaults.
	/// </summary>
	public ScoreList(ScoreList data) {
		scores = new List<ScoreItem>(data.scores);
	}
	
	/// <summary>
	/// Starts with an empty list so scores is never null on a fresh instance.
	/// </summary>
	public ScoreList() {
		scores = new List<ScoreItem>();
	}
}

[XmlTypeAttribute("ScoreItem")]
public class ScoreItem {
	[XmlAttributeAttribute("position")]
	public int position;
	[XmlAttributeAttribute("player")]
	public string playerName = string.Empty;
	[XmlAttributeAttribute("isplayer")]
	public int isPlayer;
	/// <summary>
	/// date and scoreValue stay -1 until deserialization sets them.
	/// </summary>
	[XmlAttributeAttribute("date")]
	public int date = -1;
	[XmlAttributeAttribute("value")]
	public int scoreValue = -1;
}
