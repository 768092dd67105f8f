using System.Collections.Generic;
using System.Xml.Serialization;

/// <summary>
/// AR configuration read by TelvoviaArSceneLoader: the marker datasets and the model bundles they show.
/// </summary>
public class TelvoviaArData
{
	[XmlElementAttribute("Dataset")]
	public List<TelvoviaDataset> datasets = new List<TelvoviaDataset>();

	[XmlElementAttribute("Model")]
	public List<ModelData> models = new List<ModelData>();
}
