// Stand-in for UnityEngine's Handheld and its movie enums (Unity engine, not available here): records the
// full-screen movies asked for and whether the activity indicator shows; the host's part reads them.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum FullScreenMovieControlMode { }

	public enum FullScreenMovieScalingMode { AspectFit }

	public static class Handheld
	{
		public static readonly List<string> PlayedMovies = new List<string>();
		public static bool ActivityIndicatorShown;

		static Handheld() { Host.Resetting += () => { PlayedMovies.Clear(); ActivityIndicatorShown = false; }; }

		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
		{
			PlayedMovies.Add(path);
			return true;
		}

		public static void StartActivityIndicator() { ActivityIndicatorShown = true; }
		public static void StopActivityIndicator() { ActivityIndicatorShown = false; }
	}
}
