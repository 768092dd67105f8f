// Stand-in for the Facebook sign-in and share plug-in (social SDK, not available here): keeps every text it was
// asked to share; GetUserInfoWithCallback waits until the host's part gives the profile with ReceiveUserInfo.
using System;
using System.Collections.Generic;
using UnityEngine;

public class FaceBookShare : MonoBehaviour
{
	/// The text ShareDefaultText shares.
	public string defaultText = "";
	/// What was shared, in order.
	public List<string> shared = new List<string>();
	/// The signed-in user's profile (first_name, last_name, email, birthday, ...), once given.
	public Dictionary<string, string> userProfile;
	Action mUserInfoCallback;

	public void ShareText(string text) { shared.Add(text); }

	public void ShareDefaultText() { ShareText(defaultText); }

	public void GetUserInfoWithCallback(Action callback) { mUserInfoCallback = callback; }

	/// Host's part: the service answered the user-info request with this profile (null when it failed).
	public void ReceiveUserInfo(Dictionary<string, string> profile)
	{
		userProfile = profile;
		Action callback = mUserInfoCallback;
		mUserInfoCallback = null;
		if (callback != null) callback();
	}
}
