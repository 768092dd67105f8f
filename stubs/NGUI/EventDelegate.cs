// Stand-in for NGUI's EventDelegate (NGUI plug-in, not available here): a callback kept in a list; Add skips one
// already there, Execute runs the list in order and drops the one-shot ones after they ran.
using System.Collections.Generic;

public class EventDelegate
{
	public delegate void Callback();

	Callback mCallback;
	public bool oneShot;

	public EventDelegate(Callback call) { mCallback = call; }

	public void Execute() { if (mCallback != null) mCallback(); }

	public static EventDelegate Add(List<EventDelegate> list, Callback callback) { return Add(list, callback, false); }

	public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
	{
		EventDelegate del = list.Find(d => d.mCallback == callback);
		if (del != null) return del;
		del = new EventDelegate(callback);
		del.oneShot = oneShot;
		list.Add(del);
		return del;
	}

	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		foreach (EventDelegate del in list.ToArray())
		{
			if (del == null) continue;
			if (del.oneShot) list.Remove(del);
			del.Execute();
		}
	}
}
