/*
 * Registers the device for push messages through GCM and sends the resulting registration id to
 * the app's server. Start sets callbacks that log each event and also append it to debugText when
 * that is set. The registered callback stores the id and starts SendRegistrationIdCoroutine. After
 * a successful post, the library is marked as registered on the server, so later starts skip the
 * post; a failed post leaves that flag unset, and the next start sends the id again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
	
public class TelletiaGCM : MonoBehaviour
{
		public string senderID;
		public ApplicationServers.Servers serverGcmAdress;
		public TelletiaGuiText debugText;
		
		/// <summary>
		/// Filled by the registered callback, or read back from the library, before each send.
		/// </summary>
		private string myRegistrationId;
		

		public TextAsset NotificationSubscribeTitle;

		public TextAsset NotificationSubscribeText;
		void Start ()
		{	
				GCM.Initialize ();
				GCM.SetErrorCallback ((string errorId) => {
						if (debugText != null) {
								debugText.stringText += errorId + "\n";
						}
						Debug.Log ("Error!!! " + errorId);
				});

				GCM.SetMessageCallback ((Dictionary<string, object> table) => {
						if (debugText != null) {
								debugText.stringText += table.ToString () + "\n";
						}
						Debug.Log ("Message!!! " + table.ToString ());
				});

				GCM.SetRegisteredCallback ((string registrationId) => {
						if (debugText != null) {
								debugText.stringText += registrationId + "\n";
						}	
						myRegistrationId = registrationId;
						
						//HERE REGISTER TO OUR SERVER FOR PUSH
						SendRegistrationId ();
					
						Debug.Log ("Registered!!! " + registrationId);
				});

				GCM.SetUnregisteredCallback ((string registrationId) => {
						if (debugText != null) {
								debugText.stringText += registrationId + "\n";
						}
						Debug.Log ("Unregistered!!! " + registrationId);
				});

				GCM.SetDeleteMessagesCallback ((int total) => {
						if (debugText != null) {
								debugText.stringText += total + "\n";
						}
						Debug.Log ("DeleteMessages!!! " + total);
				});

				// Register is skipped when already registered, so the registered callback only runs
				// for a fresh registration; an id the server has not taken yet is sent again.
				if (!GCM.IsRegistered ()) {
						if (debugText != null) {
								// Assigns rather than appends, so any earlier text in debugText is
								// replaced.
								debugText.stringText = "Registering\n";
						}
						GCM.Register (new string[1]{senderID});
				} else if (!GCM.IsRegisteredOnServer ()) {
						myRegistrationId = GCM.GetRegistrationId ();
						SendRegistrationId ();
				}
		}

		public void SendRegistrationId ()
		{
				StartCoroutine (SendRegistrationIdCoroutine ());
		}

		public IEnumerator SendRegistrationIdCoroutine ()
		{
				Debug.Log ("Start Server Registration Coroutine");
				string deviceID = SystemInfo.deviceUniqueIdentifier;
		
				WWWForm wwwForm = new WWWForm ();
				// Field names and values are sent as written; "tocken" carries the registration id
				// and "plateformid" carries the device identifier.
				wwwForm.AddField ("type", "G");
				wwwForm.AddField ("tocken", myRegistrationId);
				wwwForm.AddField ("plateformid", deviceID);
		
				WWW www = new WWW (ApplicationServers.GetServer (serverGcmAdress), wwwForm);
				yield return www;
				
				if (www.isDone) {
						if (string.IsNullOrEmpty (www.error)) {
								Debug.Log ("Registration OK -> " + www.text);
								// Only a reply with no error sets this flag, which makes the next
								// Start skip the resend.
								GCM.SetRegisteredOnServer (true);
						} else {
								Debug.Log ("Error while registering to the server");
								Debug.Log (www.error);
						}
				}
		}
}
