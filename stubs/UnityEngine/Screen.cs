// Stand-in for UnityEngine's Screen, ScreenOrientation, DeviceOrientation and SleepTimeout (Unity engine, not
// available here): size, dpi, orientation, autorotate flags and sleep timeout, set by the host's part or the
// scripts. As on a device, setting AutoRotation keeps the current orientation until the device turns (the host
// sets a fixed orientation for that); a fixed orientation applies at once.
namespace UnityEngine
{
	public enum ScreenOrientation { Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5 }

	public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown }

	public sealed class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Screen
	{
		static ScreenOrientation actual;

		static Screen() { Reset(); Host.Resetting += Reset; }
		static void Reset()
		{
			width = 720; height = 1280; dpi = 320f;
			actual = ScreenOrientation.Portrait;
			autorotateToPortrait = autorotateToPortraitUpsideDown = autorotateToLandscapeLeft = autorotateToLandscapeRight = true;
			sleepTimeout = SleepTimeout.SystemSetting;
		}

		public static int width { get; set; }
		public static int height { get; set; }
		public static float dpi { get; set; }
		public static int sleepTimeout { get; set; }
		public static bool autorotateToPortrait { get; set; }
		public static bool autorotateToPortraitUpsideDown { get; set; }
		public static bool autorotateToLandscapeLeft { get; set; }
		public static bool autorotateToLandscapeRight { get; set; }

		public static ScreenOrientation orientation
		{
			get { return actual; }
			set { if (value != ScreenOrientation.AutoRotation) actual = value; }
		}
	}
}
