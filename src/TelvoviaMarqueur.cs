using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// One marker of a dataset: the model bundle it shows and the model's local position, rotation (Euler angles) and
/// scale on the marker.
/// </summary>
public class TelvoviaMarqueur
{
	[XmlAttributeAttribute("name")]
	public string name = string.Empty;
	[XmlAttributeAttribute("modelBundleName")]
	public string modelBundleName = string.Empty;

	public Coordinates position = new Coordinates();
	public Coordinates rotation = new Coordinates();
	public Coordinates scale = new Coordinates(1f, 1f, 1f);

	public class Coordinates
	{
		[XmlAttributeAttribute("x")]
		public float x;
		[XmlAttributeAttribute("y")]
		public float y;
		[XmlAttributeAttribute("z")]
		public float z;

		public Coordinates() { }

		public Coordinates(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public Vector3 ToVector3()
		{
			return new Vector3(x, y, z);
		}
	}
}
