/*
 * Counts frames and elapsed time every Update and, once more than a second has built up, shows
 * their ratio on the attached label and starts counting again.
 */
using UnityEngine;
 
/// <summary>
/// Simple FPS (Frames Per Second) counter.
/// It calculates frames/second over intervals of about one second,
/// so the display does not keep changing wildly.
///
/// The result is written to the GUIText component on the same object.
/// </summary>

[AddComponentMenu("Telletia/Debug/Fps Counter")]
[RequireComponent(typeof(GUIText))]
public class FpsCounter : MonoBehaviour
{
	#region Properties


	#endregion

	#region Fields

	private GUIText thisGuiText;

	// how much frames/second?
	private float fps;

	// images counter
	private int imagesCount;

	// timer
	private float imagesTime;

	#endregion

	#region Methods

	void Start()
	{
		// Cached once so Update avoids the guiText lookup every frame.
		this.thisGuiText = guiText;
	}

    void Update()
    {
		// count
		++imagesCount;
		imagesTime += Time.deltaTime;
      
        // Dividing by the real elapsed time rather than one second keeps the rate accurate: 62
        // frames over 1.02 s shows "60.78 FPS".
        if( imagesTime > 1 )
        {
			// more than one second has passed, calculate the rate
			fps = imagesCount / imagesTime;
         
			// create text string for gui... format it a bit, too
            string text = string.Format("{0:F2} FPS", fps);

			this.thisGuiText.text = text;

			Reset();
		}
	}

	/// <summary>
	/// Zeroes both counters so each reading covers only frames since the previous one.
	/// </summary>
	private void Reset()
	{
		imagesCount = 0;
		imagesTime = 0;
	}
	#endregion
}
