using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Serialization;

/// <summary>
/// One marker dataset of the AR configuration: dsFile is the file name the dataset loader fetches, name the name it
/// reports back. The dataset is valid from startDate to endDate included (yyyy-MM-dd); an empty date sets no limit,
/// an unreadable one makes it invalid.
/// </summary>
public class TelvoviaDataset
{
	[XmlAttributeAttribute("name")]
	public string name = string.Empty;
	[XmlAttributeAttribute("dsFile")]
	public string dsFile = string.Empty;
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

	[XmlElementAttribute("Marker")]
	public List<TelvoviaMarqueur> marqueurs = new List<TelvoviaMarqueur>();

	public bool isDatasetDateValide()
	{
		return isDateValide(startDate, endDate);
	}

	/// <summary>
	/// True when today lies from startDate to endDate included; an empty date sets no limit, a date that is set but
	/// can't be read makes it false.
	/// </summary>
	public static bool isDateValide(string startDate, string endDate)
	{
		DateTime date;
		if (!string.IsNullOrEmpty(startDate) && (!DateTime.TryParse(startDate, CultureInfo.InvariantCulture, DateTimeStyles.None, out date) || DateTime.Today < date))
			return false;
		if (!string.IsNullOrEmpty(endDate) && (!DateTime.TryParse(endDate, CultureInfo.InvariantCulture, DateTimeStyles.None, out date) || DateTime.Today > date))
			return false;
		return true;
	}
}
