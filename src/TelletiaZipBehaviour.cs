using UnityEngine;
using System;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using Ionic.Zip;

/// <summary>
/// Telletia zip behaviour.
/// </summary>
public class TelletiaZipBehaviour : MonoBehaviour {
	
	/// <summary>
	/// is the unpacketed directory in the persistant directory of the application or in the cached directory.
	/// cached directory may be cleared by the os when needed, persistent dir is safer. For the moment only persistant directory is supported!
	/// </summary>
	public bool useCacheDirectory = false;
	
	/// <summary>
	/// Use online version (stored somewhere on the net instead of the streaming Asset path).
	/// </summary>
	public bool useOnlineVersion = true;


	/// <summary>
	/// The base online adress. (will use the defined servers  base adress + this path) .You may let it empty)
	/// </summary>
	public ApplicationServers.Servers baseOnlineAdress;

	
	/// <summary>
	/// The base local adress.
	/// </summary>
	public string baseLocalAdress =  "data/";

	/// <summary>
	/// The zip file.
	/// </summary>
	public string zipFile = "data.zip";
	/// <summary>
	/// The directory where to extract
	/// </summary>
	public string uncompressToFolder = "UnZippedDirectory";
	
	/// <summary>
	/// Automatically start the uncompressing process on OnEnable
	/// </summary>
	public bool autoStartOnEnable = true;

	/// <summary>
	/// Checks if the file exist. and check the file size. Not usefull for online version which will delete the zip file, but to check if the uncompress has been done seeing the UnZipped dir.
	/// </summary>
	public bool checkExistingFile = true;



	/// <summary>
	/// Used for online downloads and for streaming assets on Android; it must be assigned in those
	/// cases.
	/// </summary>
	public TelletiaDownloadManager dlManager;

	/// <summary>
	/// The window tilte. (Title of the dialog on error)
	/// </summary>
	public TextAsset windowTilte = null;

	/// <summary>
	/// The window error message. Text of the dialog on error.
	/// </summary>
	public TextAsset windowErrorMsg  = null;
	/// <summary>
	/// The size of the window.
	/// </summary>
	public Vector2 windowSize = new Vector2(450,150);

	/// <summary>
	/// The loading user interface.
	/// </summary>
	public LoadingGui loadingUi = null;

	/// <summary>
	/// FileStream on the zip file.
	/// </summary>
	FileStream fs_zip;


	/// <summary>
	/// Send a message when done.
	/// </summary>
	public bool sendMessageWhenDone = false;

	/// <summary>
	/// The message information.
	/// </summary>
	public SendMessageObject msg;

	// Use this for initialization
	void Start () {
	
	}
	
	/// <summary>
	/// Raises the enable event.
	/// </summary>
	void OnEnable(){
		if(autoStartOnEnable){
			// Runs every time the object is enabled, so re-enabling it unpacks again.
			StartCoroutine(ProcessUnzipCoroutine());
		}
	}

	
	// Update is called once per frame
	void Update () {
	
	}


	/// <summary>
	/// Manually process the unzip method.
	/// </summary>
	void ProcessUnzip(){
		StartCoroutine(ProcessUnzipCoroutine());
	}


	/// <summary>
	/// Performe the unzip coroutine.
	/// </summary>
	/// <returns>The unzip coroutine.</returns>
	IEnumerator ProcessUnzipCoroutine(){

		Debug.Log ("Starting Unzip Coroutine");

		// The stream of an earlier run is closed and dropped, whether that run finished, threw or
		// was stopped, so a failed download below cannot leave it in place.
		if(fs_zip!=null){
			fs_zip.Close();
			fs_zip=null;
		}

		if(loadingUi!=null){
			loadingUi.enabled=true;
			loadingUi.LoadingBarType = LoadingGui.LoadingGuiType.Normal;
			loadingUi.LoadingPercent=0;
			loadingUi.displayPercent=true;
			loadingUi.loadingInfo="Loading file";
		}

		// Must run before the entries are written, because the destination root is not created
		// anywhere else.
		CheckDestinationDirectory();


		string uncompressDirlink = String.Empty;
		if(useCacheDirectory){
			uncompressDirlink=Path.Combine(Application.temporaryCachePath, uncompressToFolder);
		}else{
			uncompressDirlink=Path.Combine(Application.persistentDataPath, uncompressToFolder);
		}

		string link = String.Empty;
		if(!useOnlineVersion){
			link=Path.Combine(Application.streamingAssetsPath,baseLocalAdress);
		}else{
			link=ApplicationServers.GetServer(baseOnlineAdress);
		}

		link=Path.Combine(link, zipFile);		

		Debug.Log("loading url: "+link);

		if(useOnlineVersion){
			// The download coroutines set fs_zip only on success; a failure leaves it null and the
			// check below stops the unzip.
			yield return StartCoroutine(DownloadFileCoroutineWithCacheManager(new Uri(link)));
		}else{

			//android, use www and the jar archive

			if(Application.platform == RuntimePlatform.Android){
				// Android streaming assets live inside the packed archive and cannot be opened
				// with FileStream, so they are fetched like a download.
				yield return StartCoroutine(DownloadFileCoroutineWithCacheManager(new Uri(link)));
			}else{

				// Throws if the file is missing; the null check below does not cover that case.
				fs_zip = new FileStream(link,FileMode.Open,FileAccess.Read);
			}

		}
	
		//error, no filestream
		if(fs_zip==null){

			Debug.Log ("Zip File stream is null");
			if(loadingUi!=null){
				loadingUi.enabled=false;
			}

			yield break;
		}
		


		//uncompressing
		if(loadingUi!=null){
			loadingUi.enabled=true;
			loadingUi.LoadingBarType = LoadingGui.LoadingGuiType.Normal;
			loadingUi.LoadingPercent=0;
			loadingUi.displayPercent=true;
			loadingUi.loadingInfo="Uncompressing Data";
		}

		ReadOptions opt = new ReadOptions();
		opt.Encoding = System.Text.Encoding.UTF8;		

		// Entry names are decoded as UTF-8 so non-ASCII names come out right.
		ZipFile zip = ZipFile.Read(fs_zip,opt);

		yield return new WaitForEndOfFrame();


		Debug.Log ("Found "+zip.Count);

		int idx = 0;
		foreach (ZipEntry entry in zip) {

			// Entries whose resolved path leaves the destination, for example through "..", are
			// logged and skipped.
			if(!IsInsideFolder(uncompressDirlink, Path.Combine(uncompressDirlink, entry.FileName))){
				Debug.Log ("Skipping entry outside destination : "+entry.FileName);
			}else if(entry.IsDirectory){
				Debug.Log ("Found directory : "+entry.FileName);
				string tmpDir =Path.Combine(uncompressDirlink, entry.FileName);
				if(!Directory.Exists(tmpDir)){
					Debug.Log ("Create dir : "+tmpDir);
					Directory.CreateDirectory(tmpDir);
				}
			}else{
				Debug.Log("found file in zip : "+entry.FileName + " modification time is :"+entry.ModifiedTime +" File size : "+entry.UncompressedSize);

				string tmpfile = Path.Combine(uncompressDirlink,entry.FileName);
				FileInfo fi = new FileInfo(tmpfile);

				bool extractFile = true;

				// Only the size is compared: a file of the same length is treated as up to date
				// even if its contents differ.
				if(fi.Exists && checkExistingFile){
					Debug.Log ("File Existe, checking file");
					//check Size
					extractFile=false;
					if(fi.Length!=entry.UncompressedSize){
						Debug.Log ("Size not match :"+fi.Length +" / "+entry.UncompressedSize);
						extractFile=true;
					}
				}

				if(extractFile){
					Debug.Log ("Extract File : "+tmpfile);
					fi.Directory.Create();
					FileStream fs = File.Create(tmpfile);
					entry.Extract(fs);
					fs.Close();
				}else{
					Debug.Log ("File Already Exist");
				}
			}
		

			idx++;
			if(loadingUi!=null){
				// Progress runs from 0 to 1 by entry count, so a large file and an empty directory
				// count the same. Example: entry 3 of 12 gives 0.25.
				loadingUi.LoadingPercent=(float)idx/zip.Count;
			}
			// One frame per entry, so progress is drawn and the game keeps responding while
			// unpacking.
			yield return new WaitForEndOfFrame();
		}

		fs_zip.Close();

		Debug.Log ("Unzip Done");

		if(useOnlineVersion || Application.platform==RuntimePlatform.Android){
			Debug.Log ("Deleting file");
			// The name is still readable after Close. Deleting means an online archive is
			// downloaded again on the next run.
			File.Delete(fs_zip.Name);
		}
		if(loadingUi!=null){
			loadingUi.enabled=false;
			loadingUi.loadingInfo=String.Empty;
			loadingUi.displayPercent=false;	
		}

		if(sendMessageWhenDone){
			// msg must be assigned when sendMessageWhenDone is true.
			msg.Send();
		}
		
		yield break;
	}


	/// <summary>
	/// Creates the directory if it dosen't exist.
	/// </summary>
	void CheckDestinationDirectory(){

		// Same path rule as in ProcessUnzipCoroutine; the two must be kept in step.
		string uncompressDirlink = String.Empty;
		if(useCacheDirectory){
			uncompressDirlink=Path.Combine(Application.temporaryCachePath, uncompressToFolder);
		}else{
			uncompressDirlink=Path.Combine(Application.persistentDataPath, uncompressToFolder);
		}		
		Debug.Log("Uncompressed to directory"+uncompressDirlink);

		DirectoryInfo di = new DirectoryInfo(uncompressDirlink);
		if(!di.Exists){
			Debug.Log("Creating Directory" );
			di.Create();
		}
	}


	/// <summary>
	/// Downloads the file coroutine using the telletia download manager.
	/// </summary>
	/// <returns>The file coroutine with cache manager.</returns>
	/// <param name="url">URL.</param>
	IEnumerator DownloadFileCoroutineWithCacheManager(Uri url){

		// loadingUi is used here with no null check, so it must be assigned on the download paths.
		loadingUi.LoadingBarType = LoadingGui.LoadingGuiType.Normal;
		loadingUi.LoadingPercent = 0;
		loadingUi.enabled=true;

		yield return new WaitForEndOfFrame();

		bool dlFailed = false;

		// Every download is written to data.zip in the persistent folder whatever zipFile is
		// named, and it replaces the previous archive.
		FileInfo fi = new FileInfo(Application.persistentDataPath+"/data.zip");
		fi.Directory.Create();//Ensure directory is there

		TelletiaDownLoadItem iDl = dlManager.download(url.AbsoluteUri);
		// On error only the flag is set and an ok dialog is shown; nothing is retried.
		iDl.OnDownloadFinish = (TelletiaDownLoadItem obj) => {							
			if(obj.HasError){
				dlFailed = true;
				Debug.Log (obj.ErrorMessage);
				MyGuiWindowManager.instance.removeWindow(123);
				MyGuiWindowManager.instance.createMessageWindow(123,windowSize,windowTilte.text,windowErrorMsg.text+"\n\n"+obj.ErrorMessage,MyGuiWindowManager.WindowType.okBtn);	
			}			
		};
		iDl.OnDownloadProgress = (downloaded,size)=>{
			
			// Example: 512 of 2048 received gives 0.25.
			loadingUi.LoadingPercent=(float)downloaded/size;
		};
		
		iDl.ProcessDl();
		// Polled once per frame until the manager reports it is finished.
		while(!iDl.IsFinish){
			yield return new WaitForEndOfFrame();
		}

		loadingUi.enabled=false;

		if(!dlFailed){
			// The whole archive is held in memory before it is written to disk.
			File.WriteAllBytes(fi.FullName,iDl.Data);
			fs_zip = new FileStream(fi.FullName,FileMode.Open,FileAccess.Read);			
		}
					
	}

	/// <summary>
	/// Downloads the file coroutine.
	/// </summary>
	/// <returns>The file coroutine.</returns>
	/// <param name="url">URL.</param>
	IEnumerator DownloadFileCoroutine(Uri url){
		
		loadingUi.LoadingBarType = LoadingGui.LoadingGuiType.Normal;
		loadingUi.LoadingPercent = 0;
		loadingUi.enabled=true;

		yield return new WaitForEndOfFrame();

		bool dlFailed = false;

		FileInfo fi = new FileInfo(Application.persistentDataPath+"/data.zip");
		fi.Directory.Create();//Ensure directory is there

		System.Net.WebClient wClient = new System.Net.WebClient();
		// WebClient raises its events on another thread, and these handlers touch Unity objects
		// from there.
		wClient.DownloadFileCompleted += (object sender, System.ComponentModel.AsyncCompletedEventArgs e) => {
			if(e.Error!=null){
				dlFailed = true;
				Debug.Log (e.Error.ToString());
				MyGuiWindowManager.instance.removeWindow(123);
				MyGuiWindowManager.instance.createMessageWindow(123,windowSize,windowTilte.text,windowErrorMsg.text+"\n\n"+e.Error.ToString(),MyGuiWindowManager.WindowType.okBtn);	
			}
		};
		wClient.DownloadProgressChanged += (object sender, System.Net.DownloadProgressChangedEventArgs e) => {
			
			loadingUi.LoadingPercent=e.ProgressPercentage/100f;
		};

		wClient.DownloadFileAsync(url,fi.FullName);
		// IsBusy goes false when the transfer ends, whether it succeeded or failed.
		while(wClient.IsBusy){
			yield return new WaitForEndOfFrame();
		}

		loadingUi.enabled=false;

		if(!dlFailed){
			fs_zip = new FileStream(fi.FullName,FileMode.Open,FileAccess.Read);
		}
	}

		/// <summary>
	/// Downloads the file coroutine with www class.
	/// </summary>
	/// <returns>The file coroutine with www.</returns>
	/// <param name="url">URL.</param>
	IEnumerator DownloadFileCoroutineWithWWW(Uri url){


		loadingUi.LoadingBarType = LoadingGui.LoadingGuiType.Normal;
		loadingUi.LoadingPercent = 0;
		loadingUi.enabled=true;

		yield return new WaitForEndOfFrame();

		WWW www = new WWW(url.AbsoluteUri);
		// progress is read each frame to drive the bar until the request is done.
		while(!www.isDone){
			loadingUi.LoadingPercent=www.progress;
			yield return new WaitForEndOfFrame();
		}
		
		loadingUi.enabled=false;

		if(www.error==null){

			FileInfo fi = new FileInfo(Application.persistentDataPath+"/data.zip");
			fi.Directory.Create();

			File.WriteAllBytes(fi.FullName,www.bytes);

			Debug.Log(" Write File : "+fi.FullName);
			
			fs_zip = new FileStream(fi.FullName,FileMode.Open,FileAccess.Read);

		}else{
			MyGuiWindowManager.instance.removeWindow(123);
			MyGuiWindowManager.instance.createMessageWindow(123,windowSize,windowTilte.text,windowErrorMsg.text+"\n\n"+www.error,MyGuiWindowManager.WindowType.okBtn);	
		}
		yield break;
	}
	


	/// <summary>
	/// Basic unzip file.
	/// </summary>
	/// <param name="filePath">path to the file to unzip.</param>
	/// <param name="destination">Destination.</param>
	public static List<string> UnzipFile(string filePath, string destination){
		// The stream opened here is closed by the overload it is passed to, or here when it throws.
		using(FileStream fs = new FileStream(filePath,FileMode.Open,FileAccess.Read)){
			return UnzipFile(fs,destination,true);
		}
	}
	/// <summary>
	/// Unzips the file.
	/// </summary>
	/// <returns>The file.</returns>
	/// <param name="data">Data.</param>
	/// <param name="destination">Destination.</param>
	public static List<string> UnzipFile(byte[] data, string destination){
		MemoryStream ms = new MemoryStream(data);
		return UnzipFile(ms,destination,true);
	}

	/// <summary>
	/// Unzips the file.
	/// </summary>
	/// <returns>The file.</returns>
	/// <param name="_stream">Stream.</param>
	/// <param name="destination">Destination.</param>
	/// <param name="overWriteFile">overwrite the file.</param>
	public static List<string> UnzipFile(Stream _stream, string destination, bool overWriteFile = true){

		ReadOptions opt = new ReadOptions();
		opt.Encoding = System.Text.Encoding.UTF8;
		
		ZipFile zip = ZipFile.Read(_stream,opt);

		List<string> retour = new List<string>();


		if(!Directory.Exists(destination)){
			Debug.Log ("Create dir : "+destination);
			Directory.CreateDirectory(destination);
		}

		Debug.Log ("Found "+zip.Count);
		
		int idx = 0;
		foreach (ZipEntry entry in zip) {
			
			// Same rule as the coroutine: entries resolving outside destination are skipped.
			if(!IsInsideFolder(destination, Path.Combine(destination,entry.FileName))){
				Debug.Log ("Skipping entry outside destination : "+entry.FileName);
			}else if(entry.IsDirectory){
				Debug.Log ("Found directory : "+entry.FileName);
				string tmpDir = Path.Combine(destination,entry.FileName);
				if(!Directory.Exists(tmpDir)){
					Debug.Log ("Create dir : "+tmpDir);
					Directory.CreateDirectory(tmpDir);
				}
			}else{
				
				string tmpfile = Path.Combine(destination,entry.FileName);
				FileInfo fi = new FileInfo(tmpfile);

				// With overwrite on, existing files are always replaced; the returned list holds
				// only the files actually written.
				if(fi.Exists && !overWriteFile){
					Debug.Log ("File Already exists, "+tmpfile);
				}else{
					fi.Directory.Create();
					FileStream fs = File.Create(tmpfile);
					entry.Extract(fs);
					fs.Close();
					retour.Add(tmpfile);
				}
			
			}		
			idx++;
		}
		
		// The stream is closed only when the loop completes; an exception above leaves it open.
		_stream.Close();
		return retour;
	}

	/// <summary>
	/// Tells whether a path resolves to a location inside the given folder.
	/// </summary>
	private static bool IsInsideFolder(string baseFolder, string path){
		string root = Path.GetFullPath(baseFolder);
		// The trailing separator keeps a sibling such as "data2" from matching the root "data".
		if(!root.EndsWith(Path.DirectorySeparatorChar.ToString())){
			root += Path.DirectorySeparatorChar;
		}
		string full = Path.GetFullPath(path);
		// The second test accepts the root folder itself. The comparison is ordinal, so case must
		// match exactly.
		return full.StartsWith(root, StringComparison.Ordinal) || full + Path.DirectorySeparatorChar == root;
	}
}
