// Stand-in for the GCM push plug-in (Google Cloud Messaging on the device, not available here): keeps what
// it was asked (sender ids, registered on server) and the callbacks; the host's part raises
// the device's answers with the Raise methods.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class GCM
{
	public static string[] SenderIds;
	public static string RegistrationId;
	public static bool RegisteredOnServer;

	static Action<string> onError, onRegistered, onUnregistered;
	static Action<Dictionary<string, object>> onMessage;
	static Action<int> onDeleteMessages;

	static GCM()
	{
		Host.Resetting += () =>
		{
			RegisteredOnServer = false;
			SenderIds = null;
			RegistrationId = null;
			onError = onRegistered = onUnregistered = null;
			onMessage = null;
			onDeleteMessages = null;
		};
	}

	public static void Initialize() { }
	public static void SetErrorCallback(Action<string> callback) { onError = callback; }
	public static void SetMessageCallback(Action<Dictionary<string, object>> callback) { onMessage = callback; }
	public static void SetRegisteredCallback(Action<string> callback) { onRegistered = callback; }
	public static void SetUnregisteredCallback(Action<string> callback) { onUnregistered = callback; }
	public static void SetDeleteMessagesCallback(Action<int> callback) { onDeleteMessages = callback; }
	public static bool IsRegistered() { return RegistrationId != null; }
	public static string GetRegistrationId() { return RegistrationId; }
	public static bool IsRegisteredOnServer() { return RegisteredOnServer; }
	public static void Register(string[] senderIds) { SenderIds = senderIds; }
	public static void SetRegisteredOnServer(bool registered) { RegisteredOnServer = registered; }

	// The device answered the registration with this id.
	public static void RaiseRegistered(string registrationId)
	{
		RegistrationId = registrationId;
		if (onRegistered != null)
			onRegistered(registrationId);
	}

	public static void RaiseUnregistered(string registrationId)
	{
		RegistrationId = null;
		if (onUnregistered != null)
			onUnregistered(registrationId);
	}

	public static void RaiseError(string errorId)
	{
		if (onError != null)
			onError(errorId);
	}

	public static void RaiseMessage(Dictionary<string, object> message)
	{
		if (onMessage != null)
			onMessage(message);
	}

	public static void RaiseDeleteMessages(int total)
	{
		if (onDeleteMessages != null)
			onDeleteMessages(total);
	}
}
