using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

/// <summary>
/// Reads and writes the application's data classes as XML, following their Xml* attributes.
/// </summary>
public class ApplicationDataManager
{
	public static string serialize<T>(T data)
	{
		XmlSerializer serializer = new XmlSerializer(typeof(T));
		using (MemoryStream stream = new MemoryStream())
		{
			using (XmlWriter writer = XmlWriter.Create(stream, new XmlWriterSettings { Encoding = new UTF8Encoding(false), Indent = true }))
			{
				serializer.Serialize(writer, data);
			}
			return Encoding.UTF8.GetString(stream.ToArray());
		}
	}

	/// <summary>
	/// Returns null when the text is not an XML document of T.
	/// </summary>
	public static T deserialize<T>(string xml) where T : class
	{
		try
		{
			XmlSerializer serializer = new XmlSerializer(typeof(T));
			using (StringReader reader = new StringReader(xml))
			{
				return serializer.Deserialize(reader) as T;
			}
		}
		catch (Exception)
		{
			return null;
		}
	}
}
