// Stand-in for UnityEngine.Time (Unity engine, not available here): advanced by the frame loop (Host).
namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float realtimeSinceStartup { get; internal set; }
		public static int frameCount { get; internal set; }

		internal static void Reset()
		{
			time = deltaTime = realtimeSinceStartup = 0f;
			frameCount = 0;
		}
	}
}
