using UnityEngine;

/// <summary>
/// Holds the shapes the Geometrizer makes: each added shape becomes a child of this object, so the shape's
/// local position is taken from here.
/// </summary>
public class Anamorphosis : MonoBehaviour
{
	public void AddShape(GameObject shape)
	{
		shape.transform.parent = transform;
	}
}
