// Stand-in for UnityEngine's LocationService, LocationInfo and LocationServiceStatus (Unity engine, not available
// here): Start asks for a fix (Initializing, then Running on the next frame when the user allows it, Failed when
// not); the host's part gives positions with SetFix. Stop stops it.
using System;

namespace UnityEngine
{
	public enum LocationServiceStatus { Stopped, Initializing, Running, Failed }

	public struct LocationInfo
	{
		public float latitude { get; set; }
		public float longitude { get; set; }
		public float altitude { get; set; }
		public float horizontalAccuracy { get; set; }
		public float verticalAccuracy { get; set; }
		public double timestamp { get; set; }
	}

	public class LocationService
	{
		public bool isEnabledByUser { get; set; } = true;
		public LocationServiceStatus status { get; set; }
		public LocationInfo lastData { get; private set; }

		public void Start() { Start(10f, 10f); }
		public void Start(float desiredAccuracyInMeters, float updateDistanceInMeters)
		{
			status = LocationServiceStatus.Initializing;
			Host.Post(() =>
			{
				if (status == LocationServiceStatus.Initializing)
					status = isEnabledByUser ? LocationServiceStatus.Running : LocationServiceStatus.Failed;
			});
		}

		public void Stop() { status = LocationServiceStatus.Stopped; }

		// The host's part: a new position, stamped with the current time in seconds since 1970.
		public void SetFix(float latitude, float longitude, float altitude, float horizontalAccuracy, float verticalAccuracy)
		{
			lastData = new LocationInfo
			{
				latitude = latitude, longitude = longitude, altitude = altitude,
				horizontalAccuracy = horizontalAccuracy, verticalAccuracy = verticalAccuracy,
				timestamp = (DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds
			};
		}
	}
}
