// Stand-in for the Twitter share plug-in (social SDK, not available here): keeps every text it was asked to share.
using System.Collections.Generic;
using UnityEngine;

public class TwitterShare : MonoBehaviour
{
	/// The text ShareDefaultText shares.
	public string defaultText = "";
	/// What was shared, in order.
	public List<string> shared = new List<string>();

	public void ShareText(string text) { shared.Add(text); }

	public void ShareDefaultText() { ShareText(defaultText); }
}
