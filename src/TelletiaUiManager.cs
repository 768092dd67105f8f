using UnityEngine;

/// <summary>
/// Scales IMGUI laid out for a reference screen size to the real screen, by the same factor on both
/// axes so nothing is stretched; example: a 1024x768 layout on a 2048x1152 screen is scaled by 1.5.
/// </summary>
[AddComponentMenu("Telletia/GUI/Ui Manager")]
public class TelletiaUiManager : MonoBehaviour
{
	public Vector2 referenceScreenSize = new Vector2(1024f, 768f);

	/// <summary>
	/// The smaller of the two screen to reference ratios, on both axes, so the whole layout fits.
	/// </summary>
	public Vector2 ScaleFactor
	{
		get
		{
			float scale = Mathf.Min(Screen.width / referenceScreenSize.x, Screen.height / referenceScreenSize.y);
			return new Vector2(scale, scale);
		}
	}

	/// <summary>
	/// The screen size in UI units, at least the reference size on both axes.
	/// </summary>
	public Vector2 ScaledScreenSize
	{
		get
		{
			Vector2 scale = ScaleFactor;
			return new Vector2(Screen.width / scale.x, Screen.height / scale.y);
		}
	}

	/// <summary>
	/// Sets (does not multiply) GUI.matrix, so callers may multiply their own offsets in afterwards.
	/// </summary>
	public void setUiMatrix()
	{
		Vector2 scale = ScaleFactor;
		GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(scale.x, scale.y, 1f));
	}

	/// <summary>
	/// The same rect in screen pixels, for drawing with an identity GUI.matrix.
	/// </summary>
	public TelletiaUiRect mapToNativeCoord(TelletiaUiRect rect)
	{
		Vector2 scale = ScaleFactor;
		TelletiaUiRect native = new TelletiaUiRect();
		native.position = Vector2.Scale(rect.position, scale);
		native.size = Vector2.Scale(rect.size, scale);
		return native;
	}
}
