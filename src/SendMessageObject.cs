using System;
using UnityEngine;

/// <summary>
/// A message to send to a target, set in the inspector: Send() calls the named method on the target's
/// GameObject, and does nothing without a target.
/// </summary>
[Serializable]
public class SendMessageObject
{
	public Transform target;
	public string message = string.Empty;

	public void Send()
	{
		if (target != null)
		{
			target.SendMessage(message);
		}
	}
}
