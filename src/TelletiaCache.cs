/*
 * XML-serializable records describe cached downloads, one per URL, holding the server ETag, the
 * byte size, the on-disk file name and the last access time. The download manager writes and reads
 * the whole list at once as its index file.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

[XmlTypeAttribute("TelletiaCacheItemDataList")]
public class TelletiaCacheItemDataList
{
	[XmlElementAttribute("Caches")]
	public List<TelletiaCacheItem> caches= new List<TelletiaCacheItem>();

	public TelletiaCacheItemDataList() { }

	public TelletiaCacheItemDataList (TelletiaCacheItemDataList data)
	{ 
		// A new list is built, but it holds the same TelletiaCacheItem objects as the source.
		caches = new List<TelletiaCacheItem>(data.caches);
	}
}


[XmlTypeAttribute("TelletiaCacheItem")]
public class TelletiaCacheItem
{
	[XmlAttributeAttribute("Url")]
	public string urlAdress= string.Empty;
	
	[XmlAttributeAttribute("Etag")]
	public string etag = string.Empty;

	[XmlAttributeAttribute("FileSize")]
	public long fileSize= -1;

	[XmlAttributeAttribute("FileName")]
	public string fileName = string.Empty;

	[XmlAttributeAttribute("LastAccessDate")]
	public DateTime lastAccessDate		= new DateTime();

	public TelletiaCacheItem() {}
	public TelletiaCacheItem (TelletiaCacheItem data)
	{
		this.urlAdress = data.urlAdress;
		this.etag = data.etag;
		this.fileSize = data.fileSize;
		this.fileName = data.fileName;
		this.lastAccessDate = data.lastAccessDate;
	}
	
}
