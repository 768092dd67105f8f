/*
 * Downloads URLs through an on-disk cache that is checked against the server with HEAD requests.
 * TelletiaDownloadManager loads its cache index in a coroutine at Start. Until loading ends, items
 * that call ProcessDl are parked in wait lists and then started. A TelletiaDownLoadItem compares
 * the server's ETag and Content-Length with its entry, then either serves the stored file or
 * downloads it with GET and writes the bytes back through the manager; a failed GET falls back to
 * the stored file. TelletiaDownLoadItemInfo does only the HEAD step and reports size and cache
 * validity. The manager limits the index by count and age, deletes files no entry names, and saves
 * the index on disable and after each write.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using BestHTTP;
using BestHTTP.Authentication;

/// <summary>
/// Obtained from the manager's download methods. The caller sets OnDownloadFinish and
/// OnDownloadProgress and then calls ProcessDl; nothing is sent before that.
/// </summary>
public class TelletiaDownLoadItem{
	string fileUrl = string.Empty;
	private string authLogin = string.Empty;
	private string authPwd = string.Empty;
	
	/// <summary>
	/// The HEAD request is built in the constructor and sent by ProcessDl.
	/// </summary>
	private HTTPRequest httpReqInfo;
	private HTTPRequest httpReq;
	private HTTPResponse httpResp;
	
	public bool IsFromCache { get; protected set; }
	public bool IsFinish { get; protected set; }
	public bool HasError { get; protected set; }
	public string ErrorMessage { get; protected set; }
	
	public Action<TelletiaDownLoadItem> OnDownloadFinish;
	public Action<int, int> OnDownloadProgress;
	
	private TelletiaCacheItem	cacheItem;
	
	private TelletiaDownloadManager manager;

	/// <summary>
	/// Returns null until IsFinish is set, and also when HasError is set. A cache hit reads the
	/// file through the manager on first access, while a network result takes the response body.
	/// Either way the bytes are kept in cachedData, so later reads skip the file or response.
	/// </summary>
	public byte[] Data
	{
		get
		{
			if(!IsFinish)
			{
				Debug.Log("Download not finished");
				return null;
			}
			
			if(HasError)
			{
				Debug.Log("Download has error cannot get data");
				return null;
			}
			
			if(IsFromCache)
			{
				if(cachedData == null)
					cachedData = manager.CacheFileBytes(cacheItem);
				return cachedData;
			}
			
			if(cachedData == null)
				cachedData = httpResp.Data;
			
			return cachedData;
			
		}
	}
	
	private byte[] cachedData;
	
	/// <summary>
	/// Follows the same rules as Data but keeps its own field, so reading both bytes and text of a
	/// cache hit reads the file twice.
	/// </summary>
	public string DataText
	{
		get
		{
			if(!IsFinish)
			{
				Debug.Log("Download not finished");
				return null;
			}
			
			if(HasError)
			{
				Debug.Log("Download has error cannot get data");
				return null;
			}
			
			if(IsFromCache)
			{
				if(cachedDataText == null)
					cachedDataText = manager.CacheFileText(cacheItem);
				return cachedDataText;
			}
			
			if(cachedDataText == null)
				cachedDataText = httpResp.DataAsText;
			
			return cachedDataText;
			
		}
	}
	
	private string cachedDataText;

	
	/// <summary>
	/// Only builds the HEAD request. Credentials are attached only when both login and password are
	/// non-empty, and new Uri throws here on a malformed url.
	/// </summary>
	public TelletiaDownLoadItem(string url, TelletiaDownloadManager _manager, string _login = "", string _pwd = "")
	{
		
		fileUrl = url;
		manager = _manager;
		authLogin = _login;
		authPwd = _pwd;
		
		IsFromCache = false;
		IsFinish = false;
		HasError = false;
		ErrorMessage = null;
		
		
		httpReqInfo = new HTTPRequest(new Uri(fileUrl), HTTPMethods.Head, OnHttpInfoFinished);
		httpReqInfo.DisableCache = false;
		
		if(!string.IsNullOrEmpty(authLogin) && !string.IsNullOrEmpty(authPwd))
		{
			httpReqInfo.Credentials = new Credentials(authLogin, authPwd);
		}
		
	}
	
	/// <summary>
	/// When the index is loaded, this finds or creates the URL's entry before sending the HEAD, so
	/// both callbacks have a cacheItem to compare and update. A new entry goes into the index with
	/// an empty etag, size -1 and no file name. When the index is not loaded, the item is handed to
	/// the manager, which calls ProcessDl again after loading.
	/// </summary>
	public void ProcessDl()
	{
		
		if(manager.IsInit)
		{
			cacheItem = manager.GetCacheItem (fileUrl);
			
			if(cacheItem == null)
			{
				cacheItem = new TelletiaCacheItem();
				cacheItem.urlAdress = fileUrl;
				manager.AddCacheItem(cacheItem);
			}
			
			httpReqInfo.Send();
			
		}else{
			Debug.LogWarning("!!!!!! Manager not initialized !!!!!!");
			Debug.LogWarning("!!!!!! Registering to the manager to be launch later!!!!!!");
			manager.AddToDownloadList(this);
		}
		
	}
	
	/// <summary>
	/// When no headers come back at all, the item goes straight to a full download rather than
	/// trusting the cache.
	/// </summary>
	private void OnHttpInfoFinished (HTTPRequest req, HTTPResponse resp) {

		if(resp == null)
		{
			Debug.Log(fileUrl + " /// Error getting file header : " + (req.Exception != null ? req.Exception.Message : "no response"));
			DownloadFile ();
			return;
		}
		
		string headerValue;
		
		string pageEtag = string.Empty;
		int pageSize = -1;
		
		
		headerValue = resp.GetFirstHeaderValue("etag");
		if(!string.IsNullOrEmpty(headerValue))
		{
			pageEtag = headerValue;
		}
		
		headerValue = resp.GetFirstHeaderValue("content-length");
		if(!string.IsNullOrEmpty(headerValue))
		{
			// A length above int range, over 2,147,483,647 bytes, fails TryParse and forces a
			// download.
			if(int.TryParse(headerValue,out pageSize))
			{
				Debug.Log(fileUrl + " /// Content-Length " + headerValue);
			}else{
				Debug.Log(fileUrl + " /// can't parse size " + headerValue);
				DownloadFile ();
				return;
			}
			
		}
		
		// Both checks must pass to use the cache. An empty server ETag matches only an entry whose
		// etag is also empty.
		if(pageEtag != cacheItem.etag)
		{
			Debug.Log(fileUrl + " /// etag file not match");
			Debug.Log("Server etag is : " + pageEtag);
			Debug.Log("Cache etag is : " + cacheItem.etag);
			
			DownloadFile();
			return;
		}
		
		// fileSize is the byte count stored by WriteNewFileInCache. Example: with 1024 bytes
		// cached and a matching ETag, a server length of 1024 serves the file from cache, while
		// 2048 triggers a download.
		if(pageSize != cacheItem.fileSize)
		{
			Debug.Log(fileUrl + " /// file size not match");
			Debug.Log("Server size is : " + pageSize);
			Debug.Log("Cache size is : " + cacheItem.fileSize);
			
			DownloadFile();
			return;
		}
		
		Debug.Log(fileUrl + " /// file seems to be in cache, try to get it from there");
		GetFileFromCache ();
		
	}
	
	/// <summary>
	/// Used both for a cache hit and as the fallback after a failed GET. Success needs the entry's
	/// file to exist on disk. It only sets flags and stamps the access date; Data and DataText read
	/// the bytes later. On failure the message adds the GET exception when there is one.
	/// </summary>
	private void GetFileFromCache()
	{
		
		if(manager.CacheFileExist(cacheItem))
		{
			IsFromCache = true;
			IsFinish = true;
			// A fresh access time keeps this entry from being dropped by CleanUpCache's count
			// limit or the age cleanup at start.
			cacheItem.lastAccessDate = System.DateTime.UtcNow;
			Debug.Log(fileUrl + "/// Get file from the cache");
		}else{
			
			HasError = true;
			IsFinish = true;
			Debug.Log(fileUrl + "/// Error cannot get file from the cache");
			ErrorMessage = "Server not responding and/or no cached file found";
			if(httpReq != null && httpReq.Exception != null)
			{
				ErrorMessage += "\n" + httpReq.Exception.Message;
			}
		}
		
		if(OnDownloadFinish != null)
			OnDownloadFinish(this);
	}
	
	
	/// <summary>
	/// Sends a full GET using the same credentials rule as the HEAD, and reports progress through
	/// OnProgress.
	/// </summary>
	private void DownloadFile()
	{
		
		httpReq = new HTTPRequest(new Uri(fileUrl), OnHttpFinished);
		httpReq.DisableCache = false;
		
		if(!string.IsNullOrEmpty(authLogin) && !string.IsNullOrEmpty(authPwd))
		{
			httpReq.Credentials = new Credentials(authLogin, authPwd);
		}
		
		httpReq.OnProgress = OnProgress;
		
		Debug.Log("Start downloading file : " + fileUrl);
		httpReq.Send();
		
	}
	
	/// <summary>
	/// On success the response is kept so Data can read its body. The entry takes the new ETag, and
	/// the bytes go into a new cache file before IsFinish is set and the callback fires.
	/// </summary>
	private void OnHttpFinished (HTTPRequest req, HTTPResponse resp) {
		
		// No response (Exception is null on a timeout or an abort) or an error status such as 404.
		if(resp == null || !resp.IsSuccess)
		{
			Debug.Log("Server Error try to get file from cache : " + (req.Exception != null ? req.Exception.Message : "no valid response"));
			GetFileFromCache();
			return;
		}
		
		httpResp = resp;
		cacheItem.lastAccessDate = System.DateTime.UtcNow;
		
		// When the GET response carries no ETag, the entry keeps its previous one.
		string cacheEtag = resp.GetFirstHeaderValue("etag");
		if(!string.IsNullOrEmpty(cacheEtag))
		{
			cacheItem.etag = cacheEtag;
		}
		
		// Also sets fileName and fileSize, replaces any entry with the same URL, trims the index
		// and saves it.
		manager.WriteNewFileInCache(cacheItem, resp.Data);
		
		IsFinish = true;
		
		if(OnDownloadFinish != null)
			OnDownloadFinish(this);
		
	}
	
	/// <summary>
	/// Forwards the library's downloaded and total byte counts unchanged.
	/// </summary>
	private void OnProgress(HTTPRequest req, int downloaded, int size) {
		
		if(OnDownloadProgress != null)
			OnDownloadProgress(downloaded, size);
		
	}
}

/// <summary>
/// Checks a URL without fetching the body. After the HEAD, Size holds the parsed Content-Length or
/// -1, IsInCache says an index entry exists, and IsCacheValide says that entry's ETag and size both
/// match. Unlike TelletiaDownLoadItem, it never creates an index entry.
/// </summary>
public class TelletiaDownLoadItemInfo{

	string fileUrl = string.Empty;
	private string authLogin = string.Empty;
	private string authPwd = string.Empty;
	
	private HTTPRequest httpReqInfo;
	private HTTPResponse httpResp;
	
	public bool IsInCache { get; protected set; }
	public bool IsCacheValide { get; protected set; }
	
	public long Size { get; protected set; }
	public bool IsFinish { get; protected set; }
	public bool HasError { get; protected set; }
	public string ErrorMessage { get; protected set; }
	
	public Action<TelletiaDownLoadItemInfo> OnDownloadFinish;
	
	private TelletiaCacheItem	cacheItem;
	
	private TelletiaDownloadManager manager;

	
	public TelletiaDownLoadItemInfo(string url, TelletiaDownloadManager _manager, string _login = "", string _pwd = "")
	{
		
		fileUrl = url;
		manager = _manager;
		authLogin = _login;
		authPwd = _pwd;
		
		IsInCache = false;
		IsCacheValide = false;
		Size = -1;
		IsFinish = false;
		HasError = false;
		ErrorMessage = null;
		
		
		httpReqInfo = new HTTPRequest(new Uri(fileUrl), HTTPMethods.Head, OnHttpInfoFinished);
		httpReqInfo.DisableCache = false;
		
		if(!string.IsNullOrEmpty(authLogin) && !string.IsNullOrEmpty(authPwd))
		{
			httpReqInfo.Credentials = new Credentials(authLogin, authPwd);
		}
		
	}
	
	public void ProcessDl()
	{
		
		if(manager.IsInit)
		{
			cacheItem = manager.GetCacheItem (fileUrl);
			
			if(cacheItem != null)
				IsInCache = true;
			
			httpReqInfo.Send();
			
		}else{
			Debug.LogWarning("!!!!!! Manager not initialized !!!!!!");
			Debug.LogWarning("!!!!!! Registering to the manager to be launch later!!!!!!");
			manager.AddToDownloadList(this);
		}
		
	}
	
	private void OnHttpInfoFinished (HTTPRequest req, HTTPResponse resp) {
		
		// Unlike the download item, an error status ends the check here with HasError and does not
		// fall back.
		if(resp == null || !resp.IsSuccess)
		{
			ErrorMessage = req.Exception != null ? req.Exception.Message : "no valid response";
			Debug.Log(fileUrl + " /// Error getting file header : " + ErrorMessage);
			HasError = true;
			IsFinish = true;
			if(OnDownloadFinish != null)
				OnDownloadFinish(this);
			return;
		}
		
		string headerValue;
		
		string pageEtag = string.Empty;
		int pageSize = -1;
		
		
		headerValue = resp.GetFirstHeaderValue("etag");
		if(!string.IsNullOrEmpty(headerValue))
		{
			pageEtag = headerValue;
		}
		
		headerValue = resp.GetFirstHeaderValue("content-length");
		if(!string.IsNullOrEmpty(headerValue))
		{
			// When TryParse fails it sets pageSize to 0, so the size check below compares 0 with
			// the cached size while Size stays -1.
			if(int.TryParse(headerValue,out pageSize))
			{
				Debug.Log(fileUrl + " /// Content-Length " + headerValue);
				Size = pageSize;
			}
		}
		
		// IsCacheValide stays false when there is no entry. It compares metadata only and does not
		// check that the cached file is on disk.
		if(cacheItem != null)
		{
			IsCacheValide = true;
			if(pageEtag != cacheItem.etag)
			{
				Debug.Log(fileUrl + " /// etag file not match");
				Debug.Log("Server etag is : " + pageEtag);
				Debug.Log("Cache etag is : " + cacheItem.etag);
				IsCacheValide = false;
			}
			
			if(pageSize != cacheItem.fileSize)
			{
				Debug.Log(fileUrl + " /// file size not match");
				Debug.Log("Server size is : " + pageSize);
				Debug.Log("Cache size is : " + cacheItem.fileSize);
				IsCacheValide = false;
			}
		}
		
		IsFinish = true;
		
		if(OnDownloadFinish != null)
			OnDownloadFinish(this);
		
	}
}


/// <summary>
/// Must live on an active GameObject: Start begins loading, and OnDisable trims and saves the
/// index. Calls that need the index return early or queue until IsInit is true.
/// </summary>
public class TelletiaDownloadManager : MonoBehaviour {
	
	private bool isInit				= false;
	private TelletiaCacheItemDataList	cacheItems;
	
	public string	cacheDirectory	= "cache";
	public string	cacheDataFilename	= "cache.dat";
	
	/// <summary>
	/// CleanUpCache keeps only this many of the most recently accessed entries.
	/// </summary>
	public int maxItemNumber = 30;
	public bool cleanAtStart = true;
	/// <summary>
	/// At start, entries not accessed for this many days are removed along with their files when
	/// cleanAtStart is set.
	/// </summary>
	public int maxDayValidity = 15;

	private List<TelletiaDownLoadItem> dlItemList = new List<TelletiaDownLoadItem>();
	private List<TelletiaDownLoadItemInfo> dlItemInfoList = new List<TelletiaDownLoadItemInfo>();
	/// <summary>
	/// Supplies the random hex part of each new cache file name.
	/// </summary>
	private System.Random rnd = new System.Random();

	void OnApplicationQuit()
	{


	}

	// Use this for initialization
	void Start () {
		
		isInit = false;
		
		StartCoroutine(LoadData());
	}
	
	public bool IsInit
	{
		get { return isInit;}
	}
	
	IEnumerator LoadData () {
		
		string link = string.Empty;
		
		
		FileInfo fi_cache = new FileInfo(Application.persistentDataPath + "/" + cacheDirectory + "/" + cacheDataFilename);
		
		cacheItems = new TelletiaCacheItemDataList();
		
		if(fi_cache.Exists)
		{
			link = "file://" + fi_cache.FullName;
			
			Debug.Log("loading " + link);
			
			WWW www = new WWW(link);
			yield return www;
			
			if(!string.IsNullOrEmpty(www.error))
			{
				Debug.Log ("Error while loading ");
				Debug.Log (www.error);
			}else{
				parseCacheDataFile(www.text);
			}
			
		}else{
			Debug.Log("File not exits " + fi_cache.FullName );
		}
		if(cleanAtStart)
			CleanCacheFiles(maxDayValidity);
		RemoveDeadLinkedFiles();
		isInit = true;
		
		ProcessWaitList();
	}

	/// <summary>
	/// When the index is already loaded, the item starts at once and anything still queued is
	/// drained.
	/// </summary>
	public void AddToDownloadList(TelletiaDownLoadItem i){
		
		if(isInit)
		{
			i.ProcessDl();
			ProcessWaitList();
			return;
		}

		dlItemList.Add(i);

	}

	public void AddToDownloadList(TelletiaDownLoadItemInfo i){
		
		if(isInit)
		{
			i.ProcessDl();
			ProcessWaitList();
			return;
		}
		
		dlItemInfoList.Add(i);
		
	}

	/// <summary>
	/// Each queued item runs and then the list is cleared. Because isInit is already true,
	/// ProcessDl sends immediately instead of queueing again.
	/// </summary>
	private void ProcessWaitList(){

		foreach(TelletiaDownLoadItem dli in dlItemList)
		{
			dli.ProcessDl();
		}

		dlItemList.Clear();


		foreach(TelletiaDownLoadItemInfo dli in dlItemInfoList)
		{
			dli.ProcessDl();
		}
		
		dlItemInfoList.Clear();

	}
	
	/// <summary>
	/// Trimming comes before saving so the count limit is applied to the written index.
	/// CleanUpCache skips its work when loading has not finished, but WriteData still runs.
	/// </summary>
	public void OnDisable()
	{
		
		CleanUpCache();
		
		WriteData();
		
	}
	
	private void WriteData()
	{
		
		FileInfo fi_cache = new FileInfo(Application.persistentDataPath + "/" + cacheDirectory + "/" + cacheDataFilename);
		fi_cache.Directory.Create();
		
		// Overwrites the whole index file each time.
		File.WriteAllText (fi_cache.FullName, ApplicationDataManager.serialize<TelletiaCacheItemDataList>(cacheItems));

	}
	
	/// <summary>
	/// After loading, the list is sorted so the oldest access comes first.
	/// </summary>
	void parseCacheDataFile(string txt)
	{
		
		cacheItems = ApplicationDataManager.deserialize<TelletiaCacheItemDataList>(txt);
		if(cacheItems == null)
		{
			Debug.LogError("Can't deserialise cache items list");
			cacheItems = new TelletiaCacheItemDataList();
		}
		
		cacheItems.caches.Sort((TelletiaCacheItem x, TelletiaCacheItem y)=>{
			return DateTime.Compare(x.lastAccessDate, y.lastAccessDate);
		});
		
	}
	
	/// <summary>
	/// Sorts newest access first, so RemoveRange drops the oldest entries beyond maxItemNumber, and
	/// RemoveDeadLinkedFiles then deletes their files. Example: 35 entries with a limit of 30 lose
	/// the 5 least recently accessed.
	/// </summary>
	void CleanUpCache()
	{ 
		
		if(!IsInit)
		{
			Debug.Log("[TelletiaDownloadManager] " + name + " is not ready, please wait to process this task");
			return;
		}
		
		cacheItems.caches.Sort((TelletiaCacheItem x, TelletiaCacheItem y)=>{
			return DateTime.Compare(y.lastAccessDate, x.lastAccessDate);
		});

		if(cacheItems.caches.Count > maxItemNumber)
		{

			cacheItems.caches.RemoveRange(maxItemNumber, cacheItems.caches.Count - maxItemNumber);

		}
		
		RemoveDeadLinkedFiles();
		
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	/// <summary>
	/// Only creates the item; the caller must still call ProcessDl.
	/// </summary>
	public TelletiaDownLoadItem download(string link)
	{
		return downloadWithCredentials(link, string.Empty, string.Empty);
	}
	
	public TelletiaDownLoadItem downloadWithCredentials(string link, string _login, string _pwd)
	{
		
		TelletiaDownLoadItem dl = new TelletiaDownLoadItem(link, this, _login, _pwd);
		
		return dl;
	}
	
	public TelletiaDownLoadItemInfo downloadInfo(string link)
	{
		return downloadInfoWithCredentials(link, string.Empty, string.Empty);
	}
	
	public TelletiaDownLoadItemInfo downloadInfoWithCredentials(string link, string _login, string _pwd)
	{
		
		TelletiaDownLoadItemInfo dl = new TelletiaDownLoadItemInfo(link, this, _login, _pwd);
		
		return dl;
	}
	
	/// <summary>
	/// Expired entries are collected and removed after the loop, because removing from a List while
	/// enumerating it throws. Example: with days = 15, entries last accessed more than 15 days
	/// before now (UTC) are dropped.
	/// </summary>
	private void CleanCacheFiles(int days)
	{
		DirectoryInfo di = new DirectoryInfo(Application.persistentDataPath + "/" + cacheDirectory + "/");
		DateTime limitdate = System.DateTime.UtcNow.AddDays(-1*days);
		
		if(!di.Exists)
			return;
		
		List<TelletiaCacheItem> ciList = new List<TelletiaCacheItem>();
		
		foreach(TelletiaCacheItem ci in cacheItems.caches)
		{
			if(ci.lastAccessDate < limitdate)
			{
				ciList.Add(ci);
				if(File.Exists(Application.persistentDataPath + "/" + cacheDirectory + "/" + ci.fileName))
				{
					File.Delete(Application.persistentDataPath + "/" + cacheDirectory + "/" + ci.fileName);
				}
			}
		}
		
		foreach(TelletiaCacheItem ci in ciList)
			cacheItems.caches.Remove(ci);
	}
	
	/// <summary>
	/// Deletes every file in the cache directory, except the index file, that no entry names. A
	/// file from WriteNewFileInCache survives because its entry is added before CleanUpCache runs.
	/// </summary>
	private void RemoveDeadLinkedFiles()
	{
		DirectoryInfo di = new DirectoryInfo(Application.persistentDataPath + "/" + cacheDirectory + "/");
		
		if(!di.Exists)
			return;
		
		foreach(FileInfo fi in di.GetFiles())
		{
			if(fi.Name == cacheDataFilename)
				continue;
			
			bool found = cacheItems.caches.Exists((TelletiaCacheItem obj)=>{ return obj.fileName == fi.Name; });
			
			if(!found)
				fi.Delete();
		}
		
	}
	
	/// <summary>
	/// Deletes every cached file, empties the index and saves it straight away.
	/// </summary>
	public void clearAllCache()
	{
		
		if(!IsInit)
		{
			Debug.Log("[TelletiaDownloadManager] " + name + " is not ready, please wait to process this task");
			return;
		}
		
		DirectoryInfo di = new DirectoryInfo(Application.persistentDataPath + "/" + cacheDirectory + "/");
		if(!di.Exists)
			return;
		
		foreach(FileInfo fi in di.GetFiles())
		{
			if(fi.Name == cacheDataFilename)
				continue;
			
			fi.Delete();
		}
		cacheItems.caches.Clear();
		WriteData();
	}
	
	/// <summary>
	/// True only when an entry exists and its file is on disk; the result says nothing about
	/// whether the server copy has changed.
	/// </summary>
	public bool IsUrlCached(string url)
	{
		
		if(!IsInit)
		{
			Debug.Log("[TelletiaDownloadManager] " + name + " is not ready, please wait to process this task");
			return false;
		}
		
		TelletiaCacheItem ci = GetCacheItem(url);
		
		if(ci == null)
			return false;
		
		bool found = CacheFileExist(ci);
		
		return found;
	}
	
	/// <summary>
	/// Reads the file synchronously and returns null when the index is not loaded or the URL is not
	/// cached.
	/// </summary>
	public byte[] GetUrlCachedFile(string url)
	{
		
		if(!IsInit)
		{
			Debug.Log("[TelletiaDownloadManager] " + name + " is not ready, please wait to process this task");
			return null;
		}
		
		if(IsUrlCached(url))
			return CacheFileBytes(GetCacheItem(url));
		
		return null;
		
	}

	internal TelletiaCacheItem	GetCacheItem(string url)
	{
		return cacheItems.caches.Find((TelletiaCacheItem obj)=>{ return obj.urlAdress == url; });
	}
	
	internal void	AddCacheItem(TelletiaCacheItem i)
	{
		cacheItems.caches.Add(i);
	}
	
	internal bool	CacheFileExist(TelletiaCacheItem c)
	{
		return File.Exists(Application.persistentDataPath + "/" + cacheDirectory + "/" +  c.fileName);
	}

	internal byte[]	CacheFileBytes(TelletiaCacheItem c)
	{
		return File.ReadAllBytes(Application.persistentDataPath + "/" + cacheDirectory + "/" +  c.fileName);
	}
	
	internal string CacheFileText(TelletiaCacheItem c)
	{
		return File.ReadAllText(Application.persistentDataPath + "/" + cacheDirectory + "/" +  c.fileName);
	}
	
	/// <summary>
	/// The name is the index file name without its extension, a random hex number, an underscore
	/// and a UTC timestamp. RemoveAll also removes c itself, which is then added back, leaving one
	/// entry per URL. A replaced file loses its entry and is deleted by the following CleanUpCache.
	/// </summary>
	internal void WriteNewFileInCache(TelletiaCacheItem c, byte[] bytes)
	{
		
		string newFilename = Path.GetFileNameWithoutExtension(cacheDataFilename) + rnd.Next().ToString("X")+"_" + DateTime.UtcNow.ToString("dd_MM_yyyy__HH_mm_ss");
		
		FileInfo fi_cache	= new FileInfo(Application.persistentDataPath + "/" + cacheDirectory + "/" +newFilename);
		fi_cache.Directory.Create();
		
		File.WriteAllBytes (fi_cache.FullName, bytes);
		
		c.fileName = newFilename;
		c.fileSize = bytes.Length;
		
		cacheItems.caches.RemoveAll((TelletiaCacheItem obj)=>{ return obj.urlAdress==c.urlAdress;});
		
		cacheItems.caches.Add(c);

		Debug.Log(" Write File : " + fi_cache.FullName);
		
		CleanUpCache();
		WriteData();
	}
	

}
