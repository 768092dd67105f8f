using UnityEngine;

/// <summary>
/// Holds an API key, a server choice and debug text, with no behaviour.
/// </summary>
public class TelletiaIosNotifications : MonoBehaviour
{
		public string apiKey;
		public ApplicationServers.Servers serverAdress;
		public TelletiaGuiText debugText;
		private string myRegistrationId;
}
