// Stand-in for UnityEngine's Application, SystemInfo, RuntimePlatform, NetworkReachability and ThreadPriority
// (Unity engine, not available here): platform, reachability and device facts set by the host's part; the data
// folders are real folders under one settable root (DataRoot); LoadLevel(Async), OpenURL and Quit record what
// was asked (no scenes exist).
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform { IPhonePlayer, Android }

	public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

	public enum ThreadPriority { Normal }

	public static class Application
	{
		public static string DataRoot = Path.Combine(Path.GetTempPath(), "unity-standin-data");
		public static readonly List<string> OpenedUrls = new List<string>();
		public static readonly List<string> LoadedLevels = new List<string>();
		public static bool QuitCalled;

		static Application() { Reset(); Host.Resetting += Reset; }
		static void Reset()
		{
			OpenedUrls.Clear();
			LoadedLevels.Clear();
			QuitCalled = false;
			platform = RuntimePlatform.Android;
			isEditor = false;
			internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			backgroundLoadingPriority = ThreadPriority.Normal;
		}

		public static RuntimePlatform platform { get; set; }
		public static bool isEditor { get; set; }
		public static bool isPlaying { get { return true; } }
		public static NetworkReachability internetReachability { get; set; }
		public static ThreadPriority backgroundLoadingPriority { get; set; }

		public static string persistentDataPath { get { return Folder("persistent"); } }
		public static string temporaryCachePath { get { return Folder("cache"); } }
		public static string streamingAssetsPath { get { return Folder("StreamingAssets"); } }
		static string Folder(string name)
		{
			string p = Path.Combine(DataRoot, name);
			Directory.CreateDirectory(p);
			return p;
		}

		public static void LoadLevel(string name)
		{
			LoadedLevels.Add(name);
		}
		// The level is "loaded" at the start of the next frame.
		public static AsyncOperation LoadLevelAsync(string name)
		{
			LoadedLevels.Add(name);
			var op = new AsyncOperation();
			Host.Post(() => { op.isDone = true; });
			return op;
		}

		public static void OpenURL(string url) { OpenedUrls.Add(url); }
		public static void Quit() { QuitCalled = true; }
	}

	public static class SystemInfo
	{
		static SystemInfo() { Reset(); Host.Resetting += Reset; }
		static void Reset()
		{
			deviceUniqueIdentifier = "0123456789abcdef0123456789abcdef";
			deviceModel = "Stand-in Phone";
			operatingSystem = "Android OS 4.4.2 / API-19";
			supportsGyroscope = true;
		}
		public static string deviceUniqueIdentifier { get; set; }
		public static string deviceModel { get; set; }
		public static string operatingSystem { get; set; }
		public static bool supportsGyroscope { get; set; }
	}
}
