// Stand-in for Vuforia's (QCAR) TrackableBehaviour, Trackable and ITrackableEventHandler (AR SDK, not available
// here): a tracked target on a GameObject; the host's part sets its status with OnTrackerUpdate, which tells every
// registered handler of a change. Registering does not call the handler.
using System.Collections.Generic;
using UnityEngine;

public interface ITrackableEventHandler
{
	void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus);
}

public class Trackable
{
	public string Name { get; internal set; }
}

public class TrackableBehaviour : MonoBehaviour
{
	public enum Status { NOT_FOUND = -1, UNKNOWN = 0, UNDEFINED = 1, DETECTED = 2, TRACKED = 3, EXTENDED_TRACKED = 4 }

	readonly List<ITrackableEventHandler> handlers = new List<ITrackableEventHandler>();

	public string TrackableName { get; set; }
	public Status CurrentStatus { get; private set; }
	public Trackable Trackable { get; internal set; }

	public void RegisterTrackableEventHandler(ITrackableEventHandler handler)
	{
		if (!handlers.Contains(handler)) handlers.Add(handler);
	}

	public bool UnregisterTrackableEventHandler(ITrackableEventHandler handler)
	{
		return handlers.Remove(handler);
	}

	public void OnTrackerUpdate(Status newStatus)
	{
		Status previous = CurrentStatus;
		CurrentStatus = newStatus;
		if (previous == newStatus) return;
		foreach (var handler in handlers.ToArray()) handler.OnTrackableStateChanged(previous, newStatus);
	}
}
