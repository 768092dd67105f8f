// Stand-in for the Android orientation sensor plug-in (a device sensor, not available here): keeps the
// orientation the host's part reports, in Euler degrees, and hands it out once one has been reported.
using UnityEngine;

public class AndroidOrientationSensor : MonoBehaviour
{
	Vector3 orientation;
	bool hasReading;

	/// <summary>The host's part: the device reports its orientation.</summary>
	public void SetOrientation(Vector3 eulerAngles)
	{
		orientation = eulerAngles;
		hasReading = true;
	}

	public bool getOrientation(ref Vector3 result)
	{
		if (hasReading) result = orientation;
		return hasReading;
	}
}
