using System;
using UnityEngine;

/// <summary>
/// A rect in UI units set in the inspector, and the fit and fill placements of content in a container.
/// </summary>
[Serializable]
public class TelletiaUiRect
{
	public Vector2 position = new Vector2(0f, 0f);
	public Vector2 size = new Vector2(100f, 100f);

	public Rect uiRect
	{
		get { return new Rect(position.x, position.y, size.x, size.y); }
	}

	/// <summary>
	/// Content scaled to lie wholly inside the container, keeping its ratio, centred; example: 200x100
	/// in a 100x100 container gives 100x50 at y 25.
	/// </summary>
	public static Rect getFitRect(Vector2 content, Rect container)
	{
		float scale = Mathf.Min(container.width / content.x, container.height / content.y);
		return centered(content * scale, container);
	}

	public static Rect getFitRect(Rect content, Rect container)
	{
		return getFitRect(new Vector2(content.width, content.height), container);
	}

	/// <summary>
	/// Content scaled to cover the whole container, keeping its ratio, centred, so it overflows on
	/// one axis; example: 200x100 in a 100x100 container gives 200x100 at x -50.
	/// </summary>
	public static Rect getFillRect(Rect content, Rect container)
	{
		float scale = Mathf.Max(container.width / content.width, container.height / content.height);
		return centered(new Vector2(content.width, content.height) * scale, container);
	}

	private static Rect centered(Vector2 size, Rect container)
	{
		Rect result = new Rect(0f, 0f, size.x, size.y);
		result.center = container.center;
		return result;
	}
}
