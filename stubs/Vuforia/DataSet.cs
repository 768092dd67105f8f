// Stand-in for Vuforia's (QCAR) DataSet (AR SDK, not available here): a target database read from its .xml
// (the names of the targets under <Tracking>), which loads only when its .dat lies beside it.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

public class DataSet
{
	public enum StorageType { STORAGE_ABSOLUTE }

	internal readonly List<Trackable> trackables = new List<Trackable>();
	internal readonly List<TrackableBehaviour> behaviours = new List<TrackableBehaviour>();

	static string FullPath(string path, StorageType storageType)
	{
		return storageType == StorageType.STORAGE_ABSOLUTE ? path : Path.Combine(Application.streamingAssetsPath, path);
	}

	public static bool Exists(string path, StorageType storageType)
	{
		return File.Exists(FullPath(path, storageType));
	}

	public bool Load(string path, StorageType storageType)
	{
		path = FullPath(path, storageType);
		if (!File.Exists(path) || !File.Exists(Path.ChangeExtension(path, ".dat"))) return false;
		List<string> names;
		try
		{
			names = XDocument.Load(path).Descendants().Where(e => e.Parent != null && e.Parent.Name.LocalName == "Tracking" && e.Attribute("name") != null)
				.Select(e => e.Attribute("name").Value).ToList();
		}
		catch (System.Xml.XmlException)
		{
			return false;
		}
		trackables.Clear();
		foreach (var name in names) trackables.Add(new Trackable { Name = name });
		return true;
	}

	public bool Contains(Trackable trackable)
	{
		return trackables.Contains(trackable);
	}
}
