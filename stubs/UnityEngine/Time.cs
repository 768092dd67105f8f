// Stand-in for UnityEngine.Time (Unity engine, not available here): advanced by the frame loop (Host).
namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static float smoothDeltaTime { get { return deltaTime; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float realtimeSinceStartup { get; internal set; }
		public static float timeSinceLevelLoad { get { return time; } }
		public static int frameCount { get; internal set; }
		public static float timeScale { get; set; } = 1f;

		internal static void Reset()
		{
			time = deltaTime = unscaledDeltaTime = realtimeSinceStartup = 0f;
			frameCount = 0;
			timeScale = 1f;
		}
	}
}
