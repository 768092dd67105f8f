/*
 * Downloads image-target data sets, writes them under persistentDataPath/tempFolderName and
 * activates them on the image tracker. Start can empty that folder, and it always removes every
 * active data set. With autoStart, OnEnable runs loadMarkerList, which fetches each entry of
 * dataSetFilesName in turn. Entries ending in .zip are downloaded and unzipped, while any other
 * entry is fetched as an .xml and .dat pair. Both paths end in LoadDataSet, which loads the XML
 * from disk into the tracker and raises onDataSetReady.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class TelletiaDataSetLoader : MonoBehaviour
{
	/// <summary>
	/// When false, baseAdress is resolved under StreamingAssets. When true, baseAdress must itself
	/// be a full URL.
	/// </summary>
	public bool useOnlineVersion;

	public string baseAdress = string.Empty;

	/// <summary>
	/// Base names. A name ending in .zip is fetched as it is, and any other name gets .xml and .dat
	/// appended.
	/// </summary>
	public string[] dataSetFilesName = new string[]
	{
		"DataSet"
	};

	public string tempFolderName = "TempDataSet";

	public bool autoStart = true;

	public bool cleanAtStart = true;

	public Vector2 windowSize = new Vector2(450f, 150f);

	public Transform trackableParent;

	public bool sendMessageAfterLoading;

	public SendMessageObject[] loadingDoneMsg;

	public LoadingGui loadingUi;

	public TelletiaDownloadManager dlManagerDataSet;

	/// <summary>
	/// Raised with the activated data set and the base name it was loaded from.
	/// </summary>
	public event Action<DataSet, string> onDataSetReady;

	private void Start()
	{
		// OnEnable runs before Start, but downloads yield before writing any file, so this cleanup
		// still happens before new files and data sets arrive.
		if (this.cleanAtStart)
		{
			this.CleanFolder();
		}
		this.DeactivateAndDestroyAllDatasets(true);
	}

	private void Update()
	{
	}

	private void OnEnable()
	{
		if (this.autoStart)
		{
			base.StartCoroutine(this.loadMarkerList());
		}
	}

	private IEnumerator loadMarkerList()
	{
		// Each download coroutine is awaited before the next entry starts.
		foreach (string file in this.dataSetFilesName)
		{
			UnityEngine.Debug.Log("Start download coroutine dataset " + file);
			if (file.EndsWith(".zip"))
			{
				yield return base.StartCoroutine(this.downloadDataSetCoroutineZIP(file));
			}
			else
			{
				yield return base.StartCoroutine(this.downloadDataSetCoroutine(file));
			}
		}
		// Sent after every entry has been tried, whether or not each one succeeded.
		if (this.sendMessageAfterLoading)
		{
			foreach (SendMessageObject msg in this.loadingDoneMsg)
			{
				msg.Send();
			}
		}
		yield break;
	}

	private IEnumerator downloadDataSetCoroutine(string filename)
	{
		string link = string.Empty;
		if (!this.useOnlineVersion)
		{
			link = Application.streamingAssetsPath + "/";
		}
		// For example, offline with baseAdress "markers", this gives streamingAssetsPath +
		// "/markers/" and then "DataSet.xml".
		link = link + this.baseAdress + "/";
		UnityEngine.Debug.Log("loading file: " + link + filename + ".dat");
		UnityEngine.Debug.Log("loading file: " + link + filename + ".xml");
		Uri urlDataSet = new Uri(link + filename + ".dat");
		Uri urlXml = new Uri(link + filename + ".xml");
		if (this.loadingUi != null)
		{
			this.loadingUi.LoadingBarType = LoadingGui.LoadingGuiType.UndeterminedSoftware;
			this.loadingUi.LoadingPercent = 0f;
			this.loadingUi.enabled = true;
		}
		yield return new WaitForEndOfFrame();
		// The XML is fetched completely before the .dat request begins.
		TelletiaDownLoadItem iXml = this.dlManagerDataSet.download(urlXml.AbsoluteUri);
		if (this.loadingUi != null)
		{
			iXml.OnDownloadProgress = delegate(int downloaded, int size)
			{
				// The XML fills the first half of the bar and the .dat the second half. For
				// example, 300 of 600 .dat bytes shows 0.75.
				this.loadingUi.LoadingPercent = (float)downloaded / size * 0.5f;
			};
		}
		iXml.ProcessDl();
		while (!iXml.IsFinish)
		{
			yield return new WaitForEndOfFrame();
		}
		TelletiaDownLoadItem iDataSet = this.dlManagerDataSet.download(urlDataSet.AbsoluteUri);
		if (this.loadingUi != null)
		{
			iDataSet.OnDownloadProgress = delegate(int downloaded, int size)
			{
				this.loadingUi.LoadingPercent = (float)downloaded / size * 0.5f + 0.5f;
			};
		}
		iDataSet.ProcessDl();
		while (!iDataSet.IsFinish)
		{
			yield return new WaitForEndOfFrame();
		}
		if (this.loadingUi != null)
		{
			this.loadingUi.enabled = false;
		}
		// Each file is saved if its own download worked, but the data set is loaded only when both
		// downloads succeeded.
		bool allFilesOk = !iDataSet.HasError && !iXml.HasError;
		// Stops a second error dialog from appearing when both downloads fail.
		bool errorAlreadyVisible = false;
		if (!iDataSet.HasError)
		{
			FileInfo fi = new FileInfo(string.Concat(new string[]
			{
				Application.persistentDataPath,
				"/",
				this.tempFolderName,
				"/",
				filename,
				".dat"
			}));
			// Creates the temp folder if needed before writing into it.
			fi.Directory.Create();
			File.WriteAllBytes(fi.FullName, iDataSet.Data);
			UnityEngine.Debug.Log(" Write File : " + fi.FullName);
		}
		else
		{
			errorAlreadyVisible = true;
			TelletiaManagerTemplate<NguiDialogManager>.instance.CreateDialog("Erreur", "Impossible de changer les donn\u00e9es\nVeuillez ressayer plus tard svp\n\n" + iDataSet.ErrorMessage, null, new string[]
			{
				TelletiaManagerTemplate<NguiDialogManager>.instance.OK
			});
		}
		if (!iXml.HasError)
		{
			FileInfo fi = new FileInfo(string.Concat(new string[]
			{
				Application.persistentDataPath,
				"/",
				this.tempFolderName,
				"/",
				filename,
				".xml"
			}));
			fi.Directory.Create();
			File.WriteAllBytes(fi.FullName, iXml.Data);
			UnityEngine.Debug.Log(" Write File : " + fi.FullName);
		}
		else if (!errorAlreadyVisible)
		{
			TelletiaManagerTemplate<NguiDialogManager>.instance.CreateDialog("Erreur", "Impossible de changer les donn\u00e9es\nVeuillez ressayer plus tard svp\n\n" + iXml.ErrorMessage, null, new string[]
			{
				TelletiaManagerTemplate<NguiDialogManager>.instance.OK
			});
		}
		if (allFilesOk)
		{
			yield return base.StartCoroutine(this.LoadDataSet(filename));
		}
		yield break;
	}

	private IEnumerator downloadDataSetCoroutineZIP(string filename)
	{
		string link = string.Empty;
		if (!this.useOnlineVersion)
		{
			link = Application.streamingAssetsPath + "/";
		}
		link = link + this.baseAdress + "/";
		UnityEngine.Debug.Log("loading file: " + link + filename);
		Uri urlDataSetZip = new Uri(link + filename);
		if (this.loadingUi != null)
		{
			this.loadingUi.LoadingBarType = LoadingGui.LoadingGuiType.Normal;
			this.loadingUi.LoadingPercent = 0f;
			this.loadingUi.enabled = true;
		}
		yield return new WaitForEndOfFrame();
		TelletiaDownLoadItem iZip = this.dlManagerDataSet.download(link + filename);
		if (this.loadingUi != null)
		{
			iZip.OnDownloadProgress = delegate(int downloaded, int size)
			{
				// A single download, so progress maps directly onto 0 to 1.
				this.loadingUi.LoadingPercent = (float)downloaded / size;
			};
		}
		iZip.ProcessDl();
		while (!iZip.IsFinish)
		{
			yield return new WaitForEndOfFrame();
		}
		if (this.loadingUi != null)
		{
			this.loadingUi.enabled = false;
		}
		string zipXmlFileName = string.Empty;
		if (!iZip.HasError)
		{
			List<string> files = TelletiaZipBehaviour.UnzipFile(iZip.Data, string.Concat(new string[]
			{
				Application.persistentDataPath,
				"/",
				this.tempFolderName,
				"/"
			}));
			// The archive must contain at least two files. The base name of the first .xml found
			// is what gets loaded, so it can differ from the zip's own name.
			if (files.Count >= 2)
			{
				int idx = files.FindIndex((string obj) => obj.EndsWith(".xml"));
				if (idx != -1)
				{
					zipXmlFileName = Path.GetFileNameWithoutExtension(files[idx]);
				}
			}
		}
		else
		{
			TelletiaManagerTemplate<NguiDialogManager>.instance.CreateDialog("Erreur", "Impossible de changer les donn\u00e9es\nVeuillez ressayer plus tard svp\n\n" + iZip.ErrorMessage, null, new string[]
			{
				TelletiaManagerTemplate<NguiDialogManager>.instance.OK
			});
		}
		if (!string.IsNullOrEmpty(zipXmlFileName))
		{
			yield return base.StartCoroutine(this.LoadDataSet(zipXmlFileName));
		}
		yield break;
	}

	private IEnumerator LoadDataSet(string filename)
	{
		// Reads from the folder the downloads were written to, whether the files came from a zip
		// or not.
		string dataSetPath = string.Concat(new string[]
		{
			Application.persistentDataPath,
			"/",
			this.tempFolderName,
			"/",
			filename,
			".xml"
		});
		if (!DataSet.Exists(dataSetPath, DataSet.StorageType.STORAGE_ABSOLUTE))
		{
			UnityEngine.Debug.LogError("Data set does not exist." + filename);
		}
		else
		{
			ImageTracker imageTracker = TrackerManager.Instance.GetTracker<ImageTracker>();
			DataSet dataSet = imageTracker.CreateDataSet();
			// If the load fails, the coroutine ends before the tracker is stopped.
			if (!dataSet.Load(dataSetPath, DataSet.StorageType.STORAGE_ABSOLUTE))
			{
				UnityEngine.Debug.LogError("Failed to load data set.");
				yield break;
			}
			imageTracker.Stop();
			imageTracker.ActivateDataSet(dataSet);
			imageTracker.Start();
			// onDataSetReady fires one physics step after the tracker restarts.
			yield return new WaitForFixedUpdate();
			if (this.onDataSetReady != null)
			{
				this.onDataSetReady(dataSet, filename);
			}
		}
		yield break;
	}

	/// <summary>
	/// Stops the tracker while data sets are removed and restarts it afterwards.
	/// </summary>
	private void DeactivateAndDestroyAllDatasets(bool destroyTrackables)
	{
		ImageTracker tracker = TrackerManager.Instance.GetTracker<ImageTracker>();
		tracker.Stop();
		foreach (DataSet current in tracker.GetActiveDataSets())
		{
			tracker.DeactivateDataSet(current);
			tracker.DestroyDataSet(current, destroyTrackables);
		}
		tracker.Start();
	}

	/// <summary>
	/// Deactivates one data set and destroys it along with its trackables, returning the result of
	/// the destroy call.
	/// </summary>
	private bool DestroyDataSet(DataSet dataSet)
	{
		ImageTracker tracker = TrackerManager.Instance.GetTracker<ImageTracker>();
		tracker.Stop();
		tracker.DeactivateDataSet(dataSet);
		bool result = tracker.DestroyDataSet(dataSet, true);
		tracker.Start();
		return result;
	}

	private void CleanFolder()
	{
		// Only files directly in the folder are deleted. Subfolders and their contents stay.
		DirectoryInfo directoryInfo = new DirectoryInfo(Application.persistentDataPath + "/" + this.tempFolderName + "/");
		if (!directoryInfo.Exists)
		{
			return;
		}
		foreach (FileInfo fileInfo in directoryInfo.GetFiles())
		{
			fileInfo.Delete();
		}
	}
}
