// Stand-in for UnityEngine.Debug (Unity engine, not available here): the log keeps its entries in History
// for the host's part, and prints them when Echo is set.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Debug
	{
		public static readonly List<string> History = new List<string>();
		public static bool Echo;

		static void Write(string kind, object message)
		{
			var line = kind + ": " + message;
			lock (History) History.Add(line);
			if (Echo) Console.WriteLine(line);
		}
		public static void Log(object message) { Write("Log", message); }
		public static void LogWarning(object message) { Write("Warning", message); }
		public static void LogError(object message) { Write("Error", message); }
		public static void LogException(Exception exception) { Write("Error", exception); }
		public static void DrawLine(Vector3 start, Vector3 end) { }
	}
}
