// Stand-in for Vuforia's (QCAR) TrackerManager, ImageTracker and StateManager (AR SDK, not available here):
// datasets created, activated and destroyed as asked; activating a dataset the first time makes one GameObject
// with a TrackableBehaviour per target, which the StateManager lists until the dataset is destroyed.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TrackerManager
{
	static TrackerManager instance;
	static TrackerManager() { Host.Resetting += () => instance = null; }
	public static TrackerManager Instance { get { return instance ?? (instance = new TrackerManager()); } }

	readonly ImageTracker imageTracker = new ImageTracker();
	readonly StateManager stateManager = new StateManager();

	public T GetTracker<T>() where T : class { return imageTracker as T; }
	public StateManager GetStateManager() { return stateManager; }
}

public class StateManager
{
	internal readonly List<TrackableBehaviour> behaviours = new List<TrackableBehaviour>();

	public IEnumerable<TrackableBehaviour> GetTrackableBehaviours()
	{
		return behaviours.Where(b => b != null).ToList();
	}
}

public class ImageTracker
{
	readonly List<DataSet> dataSets = new List<DataSet>();
	readonly List<DataSet> activeDataSets = new List<DataSet>();

	/// <summary>
	/// Start always reports success here and Stop does nothing, unlike Vuforia's tracker, which
	/// starts and stops detection. Target status changes only through OnTrackerUpdate.
	/// </summary>
	public bool Start() { return true; }
	public void Stop() { }

	public DataSet CreateDataSet()
	{
		var dataSet = new DataSet();
		dataSets.Add(dataSet);
		return dataSet;
	}

	public bool ActivateDataSet(DataSet dataSet)
	{
		if (!dataSets.Contains(dataSet) || activeDataSets.Contains(dataSet)) return false;
		activeDataSets.Add(dataSet);
		if (dataSet.behaviours.Count > 0) return true;
		foreach (var trackable in dataSet.trackables)
		{
			var tb = new GameObject().AddComponent<TrackableBehaviour>();
			tb.TrackableName = trackable.Name;
			tb.Trackable = trackable;
			dataSet.behaviours.Add(tb);
			TrackerManager.Instance.GetStateManager().behaviours.Add(tb);
		}
		return true;
	}

	public bool DeactivateDataSet(DataSet dataSet)
	{
		return activeDataSets.Remove(dataSet);
	}

	public IEnumerable<DataSet> GetActiveDataSets()
	{
		return new List<DataSet>(activeDataSets);
	}

	public bool DestroyDataSet(DataSet dataSet, bool destroyGameObjects)
	{
		if (activeDataSets.Contains(dataSet) || !dataSets.Remove(dataSet)) return false;
		foreach (var tb in dataSet.behaviours)
		{
			TrackerManager.Instance.GetStateManager().behaviours.Remove(tb);
			if (destroyGameObjects && tb != null) Object.Destroy(tb.gameObject);
		}
		dataSet.behaviours.Clear();
		return true;
	}
}
