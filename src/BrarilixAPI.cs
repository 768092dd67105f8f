/*
 * Asks the user whether to turn on GPS-based notifications and builds signed search requests for
 * the API. If the user refused earlier, it asks again once that answer is old enough. Start either
 * shows an alert and waits for HandleEtceteraManageralertButtonClickedEvent, or reads the stored
 * answer; in every case it ends by calling gotoStart.Next. WriteUserResponse stores the answer and
 * the time it was given in PlayerPrefs, and ShouldAskForNotification and ActiveNotifications read
 * them back. Each search URL carries the timestamp and token from getBaseQuery, and
 * BrarilixRequestCoroutine waits for the reply, parses it into res and then sets searchDone.
 */
using UnityEngine;
using System.Collections;
using Pathfinding.Serialization.JsonFx;
using System.Security.Cryptography;
using System.Text;
using System;
using System.Collections.Generic;
using System.Globalization;

public class BrarilixAPI : MonoBehaviour
{
		public ApplicationServers.Servers urlApi;
		public string login;
		public string password;
		public string apiKey;
		
		/// <summary>
		/// Cleared by GetOfferByLocation and set when BrarilixRequestCoroutine ends, on error as
		/// well as on success, so it marks that the request finished, not that res is usable.
		/// </summary>
		public bool searchDone;

		/// <summary>
		/// Last parsed search result; a failed or unparsable reply leaves the earlier value in
		/// place.
		/// </summary>
		public BrarilixSearchResult res;

		public TextAsset NotificationSubscribeTitle;

		public TextAsset NotificationSubscribeText;

		public BrarilixGps brarilixGps;

		public GotoNextBehaviour gotoStart;

		/// <summary>
		/// A refused answer is asked again only once more than this many whole days have passed.
		/// </summary>
		public int notificationRepeatDayDelay = 7;

		void Start ()
		{	
				if (ShouldAskForNotification ()) {
						// The handler is attached just before the alert and removed after the
						// first button click, so one alert gets exactly one response.
						EtceteraAndroidManager.alertButtonClickedEvent += HandleEtceteraManageralertButtonClickedEvent;
						Etcetera.ShowAlert (NotificationSubscribeTitle.text, NotificationSubscribeText.text, "Accepter", "Refuser");
				} else {
						if (ActiveNotifications ()) {
								brarilixGps.enabled = true;
								gotoStart.Next ();
						} else {
								gotoStart.Next ();
						}
				}
		}

		void HandleEtceteraManageralertButtonClickedEvent (string button)
		{
				// Any button other than "Accepter" counts as a refusal and turns the GPS component
				// off.
				if (button == "Accepter") {
						brarilixGps.enabled = true;
						WriteUserResponse (true);
				} else {
						WriteUserResponse (false);
						brarilixGps.enabled = false;
				}

				EtceteraAndroidManager.alertButtonClickedEvent -= HandleEtceteraManageralertButtonClickedEvent;

				gotoStart.Next ();
		}
			
		private Dictionary<string, string> getBaseQuery ()
		{
				return getBaseQuery (login, password, apiKey);
		}

		private Dictionary<string, string> getBaseQuery ( string login, string password, string apiKey )
		{
				// Generate timestamp
				TimeSpan span = (DateTime.UtcNow - new DateTime (1970, 1, 1));
				// Seconds since 1970 UTC, truncated to a whole number, so requests made in the
				// same second share a timestamp.
				int timestamp = (int)span.TotalSeconds;
		
				// Convert timestamp to string
				string formatted_ts = timestamp.ToString ();
		
				// Generate session salt
				string raw = password + "{" + apiKey + "}";
				// The MD5 bytes come out as dash-separated upper-case hex, e.g. "AB-0F-...", which
				// the next line turns into "ab0f...".
				string saltHash = BitConverter.ToString (CryptographyMD5.EncryptStringToByte (raw));
				saltHash = saltHash.Replace ("-", String.Empty).ToLower ();
		
				// Generate token
				string tokenRaw = saltHash + formatted_ts + apiKey;
				// The token is the SHA1 of salt, timestamp and key, URL-escaped because it is
				// placed straight into the query string.
				string token = System.Uri.EscapeDataString (CryptographySHA1.EncryptStringToString (tokenRaw));

				Dictionary<string, string> query = new Dictionary<string, string> ();
				query.Add ("ts", formatted_ts);
				query.Add ("login", login);
				query.Add ("token", token);

				return query;
		}

		public WWW GetSearchCityWWW ( int postalCode )
		{
				Dictionary<string, string> query = getBaseQuery ();
				query.Add ("cp", postalCode.ToString ());
				string url = ApplicationServers.GetServer (urlApi) + "search?" + Dict2String (query);
				WWW curWWW = new WWW (url);
				Debug.Log ("Starting acces : " + curWWW.url);
				return curWWW;
		}

		public WWW GetSearchGpsWWW ( float lat, float lon, int diameter )
		{
				Dictionary<string, string> query = getBaseQuery ();
				query.Add ("lat", lat.ToString ("F8"));
				query.Add ("lon", lon.ToString ("F8"));
				query.Add ("diameter", diameter.ToString ());
				string url = ApplicationServers.GetServer (urlApi) + "search?" + Dict2String (query);
				// Any '@' in the built URL becomes %40; of the query values, only the login is not
				// already escaped or numeric.
				WWW curWWW = new WWW (url.Replace ("@", "%40"));
				Debug.Log ("Starting acces : " + curWWW.url);
				return curWWW;
		}

		public WWWForm Dict2WWWForm ( Dictionary<string, string> _dict )
		{
				WWWForm post = new WWWForm ();
				foreach (var param in _dict) {

						post.AddField (param.Key, param.Value);
				}
				return post;
		}

		/// <summary>
		/// Joins the pairs as key=value&amp;key=value and drops the trailing '&amp;'; values are
		/// added as given. Callers here always pass at least the base query's three keys.
		/// </summary>
		public string Dict2String ( Dictionary<string, string> _dict )
		{
				string postString = string.Empty;
				foreach (var param in _dict) {
				
						postString += param.Key + "=" + param.Value + "&";
				}
				postString = postString.Remove (postString.Length - 1);
				return postString;
		}

		public IEnumerator TestCoroutine ()
		{
				// Uses a fixed postal code, and unlike BrarilixRequestCoroutine it never touches
				// searchDone.
				WWW curWWW = GetSearchCityWWW (35000);
				yield return curWWW;
		
				if (curWWW.isDone) {
						if (!string.IsNullOrEmpty (curWWW.error)) {
								Debug.LogError ("Api Access Error");
								Debug.LogError (curWWW.error);
						} else {
								Debug.Log ("Api Access Sucessed");
								Debug.Log (curWWW.text);

								try {

										String jsonText = curWWW.text;
										jsonText = jsonText.Replace ("\"0\":{", "\"zero\":{");
										res = JsonReader.Deserialize<BrarilixSearchResult> (jsonText);
								} catch ( Exception e ) {
										Debug.Log ("Error : " + e.Message);
								}		
						}
				}		
		}
	
		public IEnumerator BrarilixRequestCoroutine ( WWW curWWW )
		{
				yield return curWWW;
		
				if (curWWW.isDone) {
						if (!string.IsNullOrEmpty (curWWW.error)) {
								Debug.LogError ("Api Access Error");
								Debug.LogError (curWWW.error);
						} else {
								Debug.Log ("Api Access Sucessed");
								Debug.Log (curWWW.text);
							 
								try {

										String jsonText = curWWW.text;
										// A key "0" holding an object is renamed to "zero" before
										// deserializing, since a C# member can't be named by a
										// bare digit.
										jsonText = jsonText.Replace ("\"0\":{", "\"zero\":{");
										res = JsonReader.Deserialize<BrarilixSearchResult> (jsonText);
								} catch ( Exception e ) {
										Debug.Log ("Error : " + e.Message);
								}	
						}
				}		

				searchDone = true;
		}
	
		public void GetOfferByLocation ( float lat, float lon, int diameter )
		{
				searchDone = false;
				StartCoroutine (BrarilixRequestCoroutine (GetSearchGpsWWW (lat, lon, diameter)));
		}

		public bool ShouldAskForNotification ()
		{
				bool userAccepted = false;
				if (PlayerPrefs.HasKey ("USER_NOTIFICATION_RESPOSE")) {
						userAccepted = PlayerPrefs.GetInt ("USER_NOTIFICATION_RESPOSE") == 1 ? true : false;
				} else {
						return true;
				}
		
				if (userAccepted)
						return false;
		
				if (PlayerPrefs.HasKey ("LAST_NOTIFICATION_REQUEST")) {
						// The date is stored and parsed with the invariant culture, so a culture
						// change between runs reads it the same; one that can't be read, such as
						// one stored in another culture, asks again.
						DateTime lastRequestDate;
						if (!DateTime.TryParse (PlayerPrefs.GetString ("LAST_NOTIFICATION_REQUEST"), CultureInfo.InvariantCulture, DateTimeStyles.None, out lastRequestDate))
								return true;
						// Counts whole days, truncated: with the default delay of 7, a refusal 8.5
						// days ago gives 8 and asks again, while one 7.9 days ago gives 7 and does
						// not.
						int days = (int)(DateTime.Now - lastRequestDate).TotalDays;
			
						if (days > notificationRepeatDayDelay)
								return true;
						else
								return false;
				} else {
						return true;
				}
		}

		public bool ActiveNotifications ()
		{
				// With no stored answer GetInt returns 0, so this is false.
				return PlayerPrefs.GetInt ("USER_NOTIFICATION_RESPOSE") == 1 ? true : false;
		}
	
		public void WriteUserResponse ( bool userRes )
		{
				PlayerPrefs.SetInt ("USER_NOTIFICATION_RESPOSE", userRes ? 1 : 0);
				// Stores local time in the invariant culture, to match the parse and the
				// DateTime.Now comparison in ShouldAskForNotification.
				PlayerPrefs.SetString ("LAST_NOTIFICATION_REQUEST", DateTime.Now.ToString (CultureInfo.InvariantCulture));
		}
}
