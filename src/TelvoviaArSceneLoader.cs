/*
 * Loads an AR scene from a remote XML description and prepares its tracking datasets and 3D models
 * before the camera starts. Enabling the component clears cached videos, stops the camera and
 * starts a coroutine that downloads and parses the configuration into appData. Next,
 * CheckDownloadSizeCoroutine adds up the bytes still missing from the cache and shows a message,
 * then configureDatasetLoader hands the selected dataset files to the dataset loader. As each
 * dataset becomes ready, ConfigureArObjects links its trackables to shared model objects.
 * LoadModels then starts them loading and polls until all are loaded, when the camera restarts and
 * the AR view opens.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using System;
using System.IO;

public class TelvoviaArSceneLoader: MonoBehaviour
{
	/// <summary>
	/// When false, the configuration URL is prefixed with the streaming assets path.
	/// </summary>
	public bool useOnlineVersion = true;
	public bool developerMode;

	public string configFileName="FenvoNoRaBehaviour.xml";
	public string MakersFolder = "Markers/",ModelsFolder="Models/";

	/// <summary>
	/// Together with maxAssetVersion, this forms an inclusive range that dataset and model versions
	/// must fall within.
	/// </summary>
	public int minAssetVersion;
	public int maxAssetVersion;

	public ApplicationServers.Servers baseAdress;

	public GameObject CloudAnimePrefabs;


	public  TextAsset WarningDlMessage;
	public TextAsset WaitMessage;

	public LoadingGui loadingUi;
	public TelletiaGuiText uiText;
	public UILabel label;
	public Vector2 windowSize=new Vector2(450, 150);

	public GotoNextBehaviour gotoHome, gotoRA;

	public TelletiaDownloadManager dlManagerXmlConfig, dlManagerDataSet, dlManagerModel, dlManagerMedia;

	public TelletiaDataSetLoader datasetLoader;

	/// <summary>
	/// Holds one entry per distinct model bundle name; markers that share a model are added to the
	/// same entry.
	/// </summary>
	List<TelvoviaCloudAnimeBehaviour> modelList=new List<TelvoviaCloudAnimeBehaviour>();

	void OnEnable() {
		CleanUpCache ();
		// A button click in window 123 sends the user home.
		MyGuiWindowManager.instance.onButtonWindowChanged+= (object sender, WindowManagerEvent e) => {
			if (e.windowID==123) {
				gotoHome.Next();
			}
		};
		// The camera stays stopped until UpdateModelState sees that every model has loaded.
		CameraDevice.Instance.Stop();
        TelletiaManagerTemplate<TelvoviaStatsManager>.instance.SendStats("AR_SCENE", "Ar Scene Start");
        StartCoroutine (loadConfig ());
	}

	void OnApplicationPause (bool pause) {
		TelletiaManagerTemplate<TelvoviaStatsManager>.instance.SendStats ("AR_SCENE", "Ar Scene Pause :" + pause);
	}

	void OnDestroy() {
		TelletiaManagerTemplate<TelvoviaStatsManager>.instance.SendStats ("AR_SCENE", "Ar Scene Stop");
	}

	void RestartApplication() {
        TelletiaManagerTemplate<TelvoviaStatsManager>.instance.SendStats("AR_SCENE", "Ar Scene ReStart");
        StartCoroutine (loadConfig ());
	}

	IEnumerator loadConfig()
	{
		string link = string.Empty;
		if (!useOnlineVersion) {
			link = Application.streamingAssetsPath+"/";
		}
		// Offline, the path is streamingAssetsPath + "/" + server + "/" + configFileName; online
		// it is only the server, a slash and the file name.
		link += ApplicationServers.GetServer (baseAdress)+"/";
		Debug.Log("loading file: "+link+configFileName);
		
		Uri urlXml=new Uri(link+configFileName);


		loadingUi.LoadingBarType= LoadingGui.LoadingGuiType.UndeterminedSoftware;
		loadingUi.LoadingPercent=0;
		
		loadingUi.enabled = true;
		// Waits one frame so the loading bar is drawn before the download starts.
		yield return new WaitForEndOfFrame(); 


		TelletiaDownLoadItem iDlXml = dlManagerXmlConfig.download(urlXml.AbsoluteUri);
		iDlXml.ProcessDl();
			
		// Polls once per frame with no timeout, so the coroutine waits for as long as the download
		// takes.
		while(!iDlXml.IsFinish)
		{
			yield return new WaitForEndOfFrame();
		}

		loadingUi.enabled =false;
		bool allFilesOk = true;


		if(!iDlXml.HasError) {
			// A parse result of null counts as an invalid configuration, just as a download error
			// does.
			appData= ApplicationDataManager.deserialize<TelvoviaArData>(iDlXml.DataText);
			if (appData==null) {
				allFilesOk=false;
			}
		} else {
			allFilesOk=false;	
		}

		if (!allFilesOk) {
			// A download error replaces this default text, so only a file that fails to parse
			// shows it.
			string errorMsg="Fichier de configuration non valide.";
			if (iDlXml.HasError) {
				errorMsg=iDlXml.ErrorMessage;
			}
			TelletiaManagerTemplate<NguiDialogManager>.instance.CreateDialog("Erreur",
			   	"Impossible de changer les données\nVeuillez ressayer plus tard svp\n\n"+errorMsg,
				null,
				TelletiaManagerTemplate<NguiDialogManager>.instance.OK
				);

		} else {
			CheckDownloadSize();
		}
	}

	/// <summary>
	/// Runs the same flow as loadConfig but fetches the file with Unity's WWW class, where a
	/// non-empty error string means failure.
	/// </summary>
	IEnumerator loadConfigWWW()
	{

		string link = string.Empty;
		if (!useOnlineVersion) {
			link = Application.streamingAssetsPath+"/";
		}
		link += ApplicationServers.GetServer (baseAdress)+"/";
		Debug.Log("loading file: "+link+configFileName);
		
		Uri urlXml=new Uri(link+configFileName);
		
		

		loadingUi.LoadingBarType= LoadingGui.LoadingGuiType.UndeterminedSoftware;
		loadingUi.LoadingPercent=0;
		
		loadingUi.enabled = true;
		yield return new WaitForEndOfFrame(); 
		
		WWW wwwXml=new WWW(urlXml.AbsoluteUri);
		while (!wwwXml.isDone){
			yield return new WaitForEndOfFrame(); 
		}
		loadingUi.enabled =false;
		bool allFilesOk = true;

		if(string.IsNullOrEmpty(wwwXml.error)) {
			appData= ApplicationDataManager.deserialize<TelvoviaArData>(wwwXml.text);
			if (appData==null) {
				allFilesOk=false;
			}
		} else {
			allFilesOk=false;	
		}
		
		if (!allFilesOk) {
			string errorMsg="Fichier de configuration non valide.";
			if (!string.IsNullOrEmpty (wwwXml.error)) {
				errorMsg=wwwXml.error;
			}
			TelletiaManagerTemplate<NguiDialogManager>.instance.CreateDialog("Erreur",
			                                                                  "Impossible de changer les données\nVeuillez ressayer plus tard svp\n\n"+errorMsg,
			                                                                  null,
			                                                                  TelletiaManagerTemplate<NguiDialogManager>.instance.OK
			                                                                  );
		}else{
			CheckDownloadSize();
		}
	}


	/// <summary>
	/// Stays null until a configuration has been downloaded and parsed.
	/// </summary>
	public TelvoviaArData ApplicationData{
		get{
			return appData;
		}
	}

	TelvoviaArData appData;

	void configureDatasetLoader()
	{
		datasetLoader.baseAdress= ApplicationServers.GetServer (baseAdress) + MakersFolder;
		// Precedence makes the rule ((date valid and not devMode) or developerMode) and version in
		// range, so developerMode overrides only the date and devMode checks, not the version
		// range.
		datasetLoader.dataSetFilesName=appData.datasets.FindAll(obj => (obj.isDatasetDateValide () && !obj.devMode || developerMode)  
		                                                        && obj.version>=minAssetVersion 
		                                                        && obj.version<=maxAssetVersion).ConvertAll(delegate(TelvoviaDataset input) 
		{
			return input.dsFile;
		}).ToArray();
		// ConfigureArObjects runs once per dataset the loader reports as ready.
		datasetLoader.onDataSetReady += ConfigureArObjects;
		datasetLoader.gameObject.SetActive (true);
		TelletiaManagerTemplate<TelvoviaStatsManager>.instance.SendStats ("AR_SCENE", "Preparing dataSets to load : "+string.Join(".", datasetLoader.dataSetFilesName));
	}

	public void ConfigureArObjects(DataSet dataSet, string name)
	{
		Debug.Log ("Configuring Dataset "+name);
		IEnumerable<TrackableBehaviour> activeTrackables = TrackerManager.Instance.GetStateManager().GetTrackableBehaviours();
		TelvoviaDataset xmlDs = appData.datasets.Find (obj => (obj.name==name));
		if (xmlDs==null) {
			Debug.Log("Xml dataset info not found");
			return;
		}
		foreach (TrackableBehaviour tb in activeTrackables) {
			if (dataSet.Contains(tb.Trackable)) {
				Debug.Log("Found Trackable "+tb.TrackableName);
				tb.name = tb.TrackableName;
				// Here the dataset date is checked without the developerMode override, so every
				// trackable of an out-of-date dataset is disabled.
				if (!xmlDs.isDatasetDateValide()) {
					Debug.Log("dataSetIsNoteValide");
					tb.gameObject.SetActive(false);
					continue;
				}
				TelvoviaMarqueur marqueur=xmlDs.marqueurs.Find(obj => (obj.name==tb.TrackableName));
				if (marqueur == null) {
					Debug.Log("No infomations found");
					tb.gameObject.SetActive(false);
				} else {
					ModelData modelData=appData.models.Find(obj => (obj.name==marqueur.modelBundleName));
					if (modelData==null) {
						Debug.Log("No ModelData found");
						tb.gameObject.SetActive(false);
						continue;
					}

					// Bounds are inclusive: with a range of 2 to 4, versions 2 and 4 pass and
					// version 5 is disabled.
					if (modelData.version<minAssetVersion || modelData.version>maxAssetVersion) {
						Debug.Log("Model version not Valide for this application");
						tb.gameObject.SetActive(false);
						continue;
					}
					if (modelData.isDatasetDateValide() && !modelData.devMode || developerMode) {
						TelletiaManagerTemplate<TelvoviaStatsManager>.instance.SendStats ("AR_SCENE", "Configuring Marker : "+marqueur.name+" - "+marqueur.modelBundleName);
						GameObject container = tb.gameObject;
						container.name = tb.TrackableName;
						Debug.Log("Found infomations with model "+marqueur.modelBundleName);
						// then look for the corresponding model, and loads it.
						int indexAr=modelList.FindIndex(obj => (obj.name==marqueur.modelBundleName));
						if (indexAr != -1) {
							// already loaded
							modelList[indexAr].trackableTargets.Add(tb);
							modelList[indexAr].marqueurData.Add(marqueur);
						}else{
							GameObject cloudObject=(GameObject)Instantiate(CloudAnimePrefabs);
							TelvoviaCloudAnimeBehaviour cloud=cloudObject.GetComponent<TelvoviaCloudAnimeBehaviour>();
							cloud.trackableTargets.Add (tb);
							cloud.marqueurData.Add (marqueur);
							// Looks up the same model entry as modelData above.
							cloud.xmlModel=appData.models.Find (obj => (obj.name==marqueur.modelBundleName));
						
							cloud.BaseAdress=ApplicationServers.GetServer (baseAdress)+ModelsFolder;
							cloud.dlManagerMedia=dlManagerMedia;
							cloud.dlManagerModel=dlManagerModel;
							// This name is the key that FindIndex uses above to reuse the object
							// for later markers.
							cloud.name = marqueur.modelBundleName;
							modelList.Add (cloud);
						}
						continue;
					} else {
						Debug.Log("Model not Valide");
						tb.gameObject.SetActive(false);
						continue;
					}
				}
			}
		}
	}

	/// <summary>
	/// Models not flagged onlyLoadOnDemand stay loaded, and so does the model passed in.
	/// </summary>
	public void UnloadOthers(TelvoviaCloudAnimeBehaviour model) {
		foreach(TelvoviaCloudAnimeBehaviour m in modelList) {
			if (m!=model) {
				if (m.onlyLoadOnDemand) {
					m.UnloadModel();
				}
			}
		}
	}

	public void LoadModels() {
		foreach(TelvoviaCloudAnimeBehaviour m in modelList) {
			m.Init();
			m.LoadModel();
		}
		// UpdateModelState is first called after 0.1 s and then every 0.1 s until it cancels
		// itself.
		InvokeRepeating ("UpdateModelState", 0.1f, 0.1f);
	}

	public void Unload() 
	{
		foreach(TelvoviaCloudAnimeBehaviour m in modelList) {
			m.UnloadModel();
		}
		gotoHome.Next();
	}

	public void UpdateModelState() {
		// TrueForAll returns true on an empty list, so with no models configured the AR starts on
		// the first check.
		if (modelList.TrueForAll(obj => obj.isFullyLoaded))
		{
			Debug.Log("All models loaded, starting the AR");
			CancelInvoke ("UpdateModelState");
			CameraDevice.Instance.Start ();
			CameraDevice.Instance.SetFocusMode (CameraDevice.FocusMode.FOCUS_MODE_CONTINUOUSAUTO);
			loadingUi.enabled =false;
			gotoRA.Next();
			// Disabling the component stops any further work driven by its enable cycle.
			this.enabled=false;

		}
	}

	public void CheckDownloadSize() {
		StartCoroutine (CheckDownloadSizeCoroutine ());
	}
	public IEnumerator CheckDownloadSizeCoroutine()
	{
		loadingUi.LoadingBarType= LoadingGui.LoadingGuiType.UndeterminedSoftware;
		loadingUi.loadingInfo = string.Empty;
		loadingUi.enabled=true;
		// Counts bytes still to download: for each item, nothing if the cache is valid, the
		// server-reported size if known, and otherwise the size declared in the XML.
		int totalSize = 0;
		foreach(TelvoviaDataset ds in appData.datasets)
		{
			if (ds.version < minAssetVersion || ds.version > maxAssetVersion)
			{
				Debug.Log("DataSet version not Valide for this application");
				continue;
			}
			if(ds.isDatasetDateValide() && !ds.devMode || developerMode)
			{
				Debug.Log ("Checking cache for : " + ApplicationServers.GetServer (baseAdress) + MakersFolder+ds.name);
				TelletiaDownLoadItemInfo info = dlManagerDataSet.downloadInfo(ApplicationServers.GetServer (baseAdress) + MakersFolder+ds.name+".dat");

				info.ProcessDl();
				while(!info.IsFinish){
					// Each cache check is polled at fixed-update steps and awaited before the next
					// item, so the checks run one at a time.
					yield return new WaitForFixedUpdate();
				}
				if (info.HasError)
				{
					// When the size request fails, the size declared in the XML is used.
					totalSize += ds.size;
				}else{
					if (!info.IsCacheValide) {
						// A Size of -1 means the server gave no size, so the declared size is
						// used.
						if (info.Size!=-1) {
							totalSize+=(int)info.Size;
						}else{
							totalSize += ds.size;
						}
					}
				}
			}
		}
		foreach(ModelData d in appData.models)
		{
			if (d.version < minAssetVersion || d.version > maxAssetVersion)
			{
				continue;
			}
			// This is the negation of the dataset filter, so models follow the same date, devMode
			// and developerMode rule.
			if((!d.isDatasetDateValide() || d.devMode) && !developerMode)
			{
				continue;
			}
			string link = ApplicationServers.GetServer (baseAdress) + ModelsFolder + d.url;
			// For a url of "x", the file checked is server + ModelsFolder + "x_android.unity3d".
			link += "_android.unity3d";
			Debug.Log ("Checking cache for : " + link);
			TelletiaDownLoadItemInfo info = dlManagerModel.downloadInfo(link);
			
			info.ProcessDl();
			while(!info.IsFinish){
				yield return new WaitForFixedUpdate();
			}
			if (info.HasError)
			{
				totalSize += d.size;
			}else{
				if (!info.IsCacheValide) {
					if (info.Size!=-1) {
						totalSize+=(int)info.Size;
					}else{
						totalSize += d.size;
					}
				}
			}
			// Only models with a non-empty video URL add their video to the total.
			if (d.video!=null && !string.IsNullOrEmpty(d.video.url)) {
				Debug.Log ("Checking cache for : " + d.video.url);
				TelletiaDownLoadItemInfo infoVideo = dlManagerMedia.downloadInfo(d.video.url);
				infoVideo.ProcessDl();
				while(!infoVideo.IsFinish){
					yield return new WaitForFixedUpdate();
				}
				if (infoVideo.HasError)
				{
					totalSize += d.video.size;
				}else{
					if (!infoVideo.IsCacheValide) {
						if (infoVideo.Size!=-1) {
							totalSize+=(int)infoVideo.Size;
						}else{
							totalSize += d.video.size;
						}
					}
				}
			}
		}
		Debug.Log ("Download size is : " + ByteFileSizeToString (totalSize)+"/ "+totalSize);

		// A total of zero means everything is cached, so the plain wait text is shown; otherwise
		// "%%%%" in the warning text is replaced with the formatted size.
		if (totalSize == 0)
		{
			loadingUi.loadingInfo = WaitMessage.text;
		} else {
			loadingUi.loadingInfo = WarningDlMessage.text.Replace("%%%%", ByteFileSizeToString (totalSize));
		}
		// The dataset loader is configured right after the message is set, without waiting for a
		// user answer.
		configureDatasetLoader();
	}

	void HandleIOSEtceteraManageralertButtonClickedEvent (string obj)
	{
		Debug.Log("User Response is "+obj);
		// The handler unsubscribes before acting, so one alert answer is handled only once.
		iOSEtceteraManager.alertButtonClickedEvent -= HandleIOSEtceteraManageralertButtonClickedEvent;
		if (obj=="Oui") {
			Debug.Log("User Response is positive");
			configureDatasetLoader();
		}else{
			gotoHome.Next();
		}
	}

	void CleanUpCache() {
		DirectoryInfo myDirectoryInfo=new DirectoryInfo(Application.temporaryCachePath);
		// Only files directly in the temporary cache folder that match *.m4v are deleted.
		foreach(FileInfo f in myDirectoryInfo.GetFileSystemInfos("*.m4v")) {
			f.Delete();
		}
	}

	string ByteFileSizeToString (long sz) 
		{
			string[] sizes = { " o", " Ko", " Mo", " Go", " To" };
			int order = 0;
			double s=sz;
			// Example: 3,500,000 gives 3417.97 with order 1, then sz becomes 3417; the next pass
			// gives 3.34 with order 2, and rounding yields "3 Mo". Values up to 1024 stay in " o".
			if (sz>1024) {
				while (sz > (1024) && order < sizes.Length) {
					s=sz/1024f;
					order++;
					sz = sz/(1024);
				}
			}
			return Mathf.RoundToInt((float)s)+sizes[order];
		}

}
