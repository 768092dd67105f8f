/*
 * Registers the player with a server, either from a form or from a Facebook profile. Both paths
 * build a field dictionary starting with the device identifier as PlateformId, check the required
 * login and mail entries, then either pass the fields to RegisterPlayer or show an error dialog
 * through NguiDialogManager. RegisterPlayer posts each field as form data, and OnHttpFinished
 * reads the JSON reply: a success key calls Next on gotoOnRegistrationOk, an error key shows its
 * message in a dialog.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Text.RegularExpressions;
using BestHTTP;

public class ScoreRegistrationBehaviour : MonoBehaviour {

	public ApplicationServers.Servers serverAdress;
	
	public UIInput login, mail;
	public UIPopupList gender;
	public UIInput lastName, firstName, phone;
	
	public FaceBookShare fbShare;
	
	public GotoNextBehaviour gotoOnRegistrationOk;
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// Only login and mail are read from the form; both are checked before anything is sent, so the
	/// dialog lists every failing check at once.
	/// </summary>
	public void SubmitResgistration () {
		// check input
		bool inputOk = true;
		Dictionary<string, string> fields = new Dictionary<string, string>();
		
		fields.Add("PlateformId", SystemInfo.deviceUniqueIdentifier);

		string log = string.Empty;
		if (string.IsNullOrEmpty(login.value)) {
			inputOk = false;
			log += "Login incorrect\n";
		} else {
			fields.Add("Login", login.value);
		}
		if (!IsEmailValid(mail.value)) {
			inputOk = false;
			log += "mail not valid\n";
		} else {
			fields.Add("MailAddress", mail.value);
		}
		
		if (inputOk) {
			Debug.Log("Submitting...");
			RegisterPlayer(fields);
		} else {
			// Messages are joined with newlines and the trailing one is trimmed, e.g. "Login
			// incorrect\nmail not valid".
			log = log.Trim('\n');
			Debug.Log("Can't Submit errors has been found");
			Debug.Log(log);
			
			TelletiaManagerTemplate<NguiDialogManager>.instance.CreateDialog("Erreur Inscription", log, null, new string[] {TelletiaManagerTemplate<NguiDialogManager>.instance.OK});
		}
	}
	
	/// <summary>
	/// OnFacebookResponse is passed as the callback and reads fbShare.userProfile.
	/// </summary>
	public void RegisterWithFacebook () {
		fbShare.GetUserInfoWithCallback(new Action(OnFacebookResponse));
	}
	
	void OnFacebookResponse () {
		// A missing or empty profile stops here with the dialog, before any field is built.
		if (fbShare.userProfile == null || fbShare.userProfile.Count == 0) {
			Debug.Log("Facebook registration failed");
			TelletiaManagerTemplate<NguiDialogManager>.instance.CreateDialog("Erreur Inscription", "Impossible de récupérer les informations utilisateur via Facebook", null, new string[] {TelletiaManagerTemplate<NguiDialogManager>.instance.OK});
			return;
		}
		// check input
		bool inputOk = true;
		Dictionary<string, string> fields = new Dictionary<string, string>();
		
		fields.Add("PlateformId", SystemInfo.deviceUniqueIdentifier);

		string log = string.Empty;
		if (fbShare.userProfile.ContainsKey("first_name") && fbShare.userProfile.ContainsKey("last_name")) {
			// The login is the first name, a space and the first letter of the last name:
			// first_name "Sam" and last_name "Lee" give "Sam L".
			fields.Add("Login", fbShare.userProfile["first_name"] + " " + fbShare.userProfile["last_name"].Substring(0,1));
		} else {
			inputOk = false;
		}
		if (fbShare.userProfile.ContainsKey("email")) {
			// first_name, last_name and email are required; FamilyName, FirstName and BirthDay
			// below are added only when present.
			fields.Add("MailAddress", fbShare.userProfile["email"]);
		} else {
			inputOk = false;
		}
		
		if (fbShare.userProfile.ContainsKey("last_name")) {
			fields.Add("FamilyName", fbShare.userProfile["last_name"]);
		}
		if (fbShare.userProfile.ContainsKey("first_name")) {
			fields.Add("FirstName", fbShare.userProfile["first_name"]);
		}
	

		if (fbShare.userProfile.ContainsKey("birthday")) {
			DateTime birthday = new DateTime();
			// Sent only when DateTime.TryParse accepts the value, reformatted as four-digit year,
			// month and day joined by dashes.
			if (DateTime.TryParse(fbShare.userProfile["birthday"], out birthday)) {
				fields.Add("BirthDay", birthday.ToString("yyyy-MM-dd"));
			}
		}
		
		if (inputOk) {
			Debug.Log("Submitting...");
			RegisterPlayer(fields);
		} else {
			log = log.Trim('\n');
			Debug.Log("Facebook registration failed");
			TelletiaManagerTemplate<NguiDialogManager>.instance.CreateDialog("Erreur Inscription", "Impossible de récupérer les informations utilisateur via Facebook", null, new string[] {TelletiaManagerTemplate<NguiDialogManager>.instance.OK});
			return;
		}
	}
	
	void RegisterPlayer (Dictionary<string, string> fields) {
		HTTPRequest request = new HTTPRequest(new System.Uri(ApplicationServers.GetServer(serverAdress)), HTTPMethods.Post, OnHttpFinished);      

		request.DisableCache = true;
		// Every dictionary entry becomes one POST field under the same key.
		foreach (KeyValuePair<string, string> field in fields) {
			Debug.Log("Field : "+field.Key+" / value : "+field.Value);
			request.AddField(field.Key, field.Value);
		}
		
		request.Send();
	}
	
	public bool IsEmailValid (string emailaddress) {
        // Accepts word characters, dots and hyphens before the @, one domain label of word
        // characters or hyphens, then one or more dot-parts of two or more word characters each.
        Regex regex = new Regex( @"^([\w\.\-]+)@([\w\-]+)((\.(\w){2,})+)$" );
        Match match = regex.Match( emailaddress ) ;
        if( match.Success )
            return true ;
            
       return false ;
    }
	
	void OnHttpFinished(HTTPRequest req, HTTPResponse resp) {
		// A failed request is only logged; no dialog is shown on this path.
		if (resp == null) {
			Debug.Log("Registration error "+(req.Exception != null ? req.Exception.Message : "no response"));
			return;
		}
		Debug.Log("Lenght : "+resp.DataAsText.Length+" / "+resp.DataAsText);
		
		// The reply is turned into UTF-8 bytes and decoded as UTF-8 before parsing.
		byte[] bytes = System.Text.Encoding.UTF8.GetBytes(resp.DataAsText);
		
		string data_text = System.Text.Encoding.UTF8.GetString(bytes);
		
		// The cast yields null when the JSON root is not an object, which falls through to the
		// unknown-response log.
		var response = MiniJSON.Json.Deserialize(data_text) as Dictionary<string, object>;
		
		if (response != null) {
			// success is checked first, so a reply holding both keys counts as success.
			if (response.ContainsKey( "success" )) {
				Debug.Log("Registration success : "+resp.DataAsText);
				if (gotoOnRegistrationOk) {
					gotoOnRegistrationOk.Next();
				}
				return;
			} else if (response.ContainsKey( "error" )) {
				Debug.Log("Registration failed : "+response["error"]);
				TelletiaManagerTemplate<NguiDialogManager>.instance.CreateDialog("Erreur Inscription", (string)response["error"], null, new string[] {TelletiaManagerTemplate<NguiDialogManager>.instance.OK});
				return;
			}
		}
		Debug.LogError("Unknown server response "+resp.DataAsText);
	}
}
