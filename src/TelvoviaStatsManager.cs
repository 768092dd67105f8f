/*
 * Queues usage events and posts them to the selected server one at a time from a single coroutine.
 * SendStats enqueues an event and starts the coroutine only if none is running. The coroutine
 * drains the queue, including items added while it waits on a request, and then clears the flag.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TelvoviaStatsManagerItem
{
	public string eventStr;
	public string valueStr;
	
	public TelvoviaStatsManagerItem (string _eventStr, string _valueStr)
	{
		eventStr = _eventStr;
		valueStr = _valueStr;
	}
}

public class TelvoviaStatsManager : TelletiaManagerTemplate<TelvoviaStatsManager>
{
	private Queue<TelvoviaStatsManagerItem> stats = new Queue<TelvoviaStatsManagerItem>();
	private bool sendIsRunning = false;
	public ApplicationServers.Servers server;
	
	public void OnEnable ()
	{
		SendStats ("APPLICATION", "START");
	}
	
	// The sending coroutine ends here, so OnEnable starts a new one for what is still queued.
	public void OnDisable ()
	{
		StopAllCoroutines ();
		sendIsRunning = false;
	}
	
	public void SendStats (string eventStr, string valueStr)
	{
		stats.Enqueue (new TelvoviaStatsManagerItem (eventStr, valueStr));
		
		if (!sendIsRunning)
		{
			StartCoroutine(SendStatsCoroutine());
		}
	}
	
	public IEnumerator SendStatsCoroutine ()
	{
		sendIsRunning = true;
		
		// The same device identifier goes with every event, in the form field named plateform.
		string deviceID = SystemInfo.deviceUniqueIdentifier;
		
		while (stats.Count != 0)
		{
			// The item is dequeued before sending, so one that fails is logged and dropped, not
			// retried.
			TelvoviaStatsManagerItem item = stats.Dequeue ();
				
			WWWForm form = new WWWForm();
			form.AddField("plateform", deviceID);
			form.AddField("event", item.eventStr);
			form.AddField("value", item.valueStr);
			form.AddField("devicemodel", SystemInfo.deviceModel);
			form.AddField("operatingsystem", SystemInfo.operatingSystem);
			
			WWW www = new WWW(ApplicationServers.GetServer(server), form);
			
			yield return  www;
			
			if (www.isDone)
			{
				if (string.IsNullOrEmpty(www.error) == false)
				{
					Debug.Log("Error while sending stats to the server");
					Debug.Log(www.error);
				}
			}
		}
		
		sendIsRunning = false;
	}
}
