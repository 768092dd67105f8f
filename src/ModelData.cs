using System.Xml.Serialization;

/// <summary>
/// One model bundle of the AR configuration: url is the bundle's path under the models folder (without the
/// platform suffix), video an optional movie played between start and end seconds of the model's animation.
/// The model is valid from startDate to endDate included (yyyy-MM-dd); an empty date sets no limit, an unreadable
/// one makes it invalid.
/// </summary>
public class ModelData
{
	[XmlAttributeAttribute("name")]
	public string name = string.Empty;
	[XmlAttributeAttribute("url")]
	public string url = string.Empty;
	[XmlAttributeAttribute("version")]
	public int version;
	[XmlAttributeAttribute("devMode")]
	public bool devMode;
	[XmlAttributeAttribute("size")]
	public int size;
	[XmlAttributeAttribute("startDate")]
	public string startDate = string.Empty;
	[XmlAttributeAttribute("endDate")]
	public string endDate = string.Empty;

	public Video video;

	public class Video
	{
		[XmlAttributeAttribute("url")]
		public string url = string.Empty;
		[XmlAttributeAttribute("size")]
		public int size;
		[XmlAttributeAttribute("start")]
		public float start;
		[XmlAttributeAttribute("end")]
		public float end;
	}

	public bool isDatasetDateValide()
	{
		return TelvoviaDataset.isDateValide(startDate, endDate);
	}
}
