// The host's part: what Unity does for the AR scene. It starts the stand-in service on loopback, points the HTTP
// stand-ins at it, builds the scene from the real classes as the scene file would, and runs the frames: the config
// is read, the datasets and the model bundle loaded and the camera started; then a marker is tracked.
using System;
using System.IO;
using System.Linq;
using StandIn;
using UnityEngine;

static class Program
{
	/// <summary>
	/// The new object stays inactive while the component is added and setup fills its fields, so
	/// code that runs on activation already sees them; with active false the object stays off until
	/// something enables it.
	/// </summary>
	static T Make<T>(string name, Action<T> setup = null, bool active = true) where T : Component
	{
		var go = new GameObject(name);
		go.SetActive(false);
		var c = go.AddComponent<T>();
		if (setup != null) setup(c);
		go.SetActive(active);
		return c;
	}

	static UILabel Label(string name) { return new GameObject(name).AddComponent<UILabel>(); }

	static int Main()
	{
		Debug.Echo = true;
		// Each run gets its own folder under the temp path, named with a fresh GUID, so runs share
		// no files; the folder is deleted only on the path that returns 0.
		Application.DataRoot = Path.Combine(Path.GetTempPath(), "ar-example-" + Guid.NewGuid().ToString("N"));
		using (var service = new StandInService(StandInService.DefaultFolder))
		{
			service.Start();
			service.UseAsProxy();
			Console.WriteLine("Stand-in service on " + service.Url);

			Make<MyGuiWindowManager>("WindowManager");
			Make<TelvoviaStatsManager>("Stats", s => s.server = ApplicationServers.Servers.Stats);
			var button = new GameObject("DialogButton");
			button.AddComponent<UIButton>();
			button.AddComponent<UILabel>();
			Make<NguiDialogManager>("Dialogs", d =>
			{
				d.panel = new GameObject("DialogPanel").AddComponent<UIPanel>();
				d.title = Label("DialogTitle");
				d.textContent = Label("DialogText");
				d.buttonGrid = new GameObject("DialogGrid").AddComponent<UIGrid>();
				d.buttonPrefabs = button;
			});
			var loading = Make<LoadingGui>("Loading", l =>
			{
				l.panelPage = new GameObject("LoadingPanel").AddComponent<UIPanel>();
				l.wheelSprite = new GameObject("Wheel").AddComponent<UISprite>();
				l.progressBar = new GameObject("Bar").AddComponent<UIProgressBar>();
				l.loadInfoLabel = Label("Info");
				l.displayPercentLabel = Label("Percent");
			});
			// Four download managers: below, index 0 serves the XML config, 1 the datasets, 2 the
			// models and 3 the media, and index 1 is shared by the dataset loader and the scene
			// loader.
			var managers = Enumerable.Range(0, 4).Select(i => Make<TelletiaDownloadManager>("Downloads" + i)).ToArray();
			Host.Frame();
			var home = new GameObject("Home");
			var arRoot = new GameObject("ArRoot");
			// Both roots start inactive; the GotoNext commands enable them, and the run later
			// waits on arRoot turning active as its sign that the AR scene started.
			home.SetActive(false);
			arRoot.SetActive(false);
			var gotoHome = Make<GotoNextBehaviour>("GotoHome", g => g.commands = new[] { new GotoNextItem { target = home, action = GotoNextItem.gotoAction.Enable } });
			var gotoRA = Make<GotoNextBehaviour>("GotoRA", g => g.commands = new[] { new GotoNextItem { target = arRoot, action = GotoNextItem.gotoAction.Enable } });
			var prefab = Make<TelvoviaCloudAnimeBehaviour>("CloudAnimePrefab", c => c.modelPrefabs = new GameObject("ModelPrefab"));
			// Made with active false, so the dataset loader waits until something enables it; its
			// loadingDoneMsg is filled in the scene loader's setup.
			var datasets = Make<TelletiaDataSetLoader>("DataSetLoader", l =>
			{
				l.useOnlineVersion = true;
				l.dlManagerDataSet = managers[1];
				l.sendMessageAfterLoading = true;
			}, false);
			Make<TelvoviaArSceneLoader>("ArSceneLoader", s =>
			{
				s.baseAdress = ApplicationServers.Servers.CloudAnim;
				s.maxAssetVersion = 1;
				s.CloudAnimePrefabs = prefab.gameObject;
				s.WarningDlMessage = new TextAsset("Download %%%% ?");
				s.WaitMessage = new TextAsset("Please wait");
				s.loadingUi = loading;
				s.gotoHome = gotoHome;
				s.gotoRA = gotoRA;
				s.dlManagerXmlConfig = managers[0];
				s.dlManagerDataSet = managers[1];
				s.dlManagerModel = managers[2];
				s.dlManagerMedia = managers[3];
				s.datasetLoader = datasets;
				// After the datasets load, LoadModels is sent to the scene loader's own transform,
				// and this target is set before the scene loader's object is activated.
				datasets.loadingDoneMsg = new[] { new SendMessageObject { target = s.transform, message = "LoadModels" } };
			});

			// Frames run until arRoot is active or the limit of 20000 passes; false ends the run
			// with exit code 1.
			if (!Host.RunUntil(() => arRoot.activeSelf, 20000))
			{
				Console.WriteLine("The AR scene did not start.");
				return 1;
			}
			Console.WriteLine("Camera running: " + CameraDevice.Instance.IsRunning);

			// The first trackable the state manager reports; First throws when it reports none.
			var marker = TrackerManager.Instance.GetStateManager().GetTrackableBehaviours().First();
			Console.WriteLine("Tracking marker " + marker.TrackableName);
			// Reporting TRACKED and then running one second of frames lets the cloud behaviour
			// react before its model, visibility and animation are read.
			marker.OnTrackerUpdate(TrackableBehaviour.Status.TRACKED);
			Host.RunFor(1f);
			var cloud = UnityEngine.Object.FindObjectsOfType<TelvoviaCloudAnimeBehaviour>().First(c => c.trackableTargets.Contains(marker));
			Console.WriteLine("Model " + cloud.model3D.name + " on " + cloud.model3D.parent.name + ", shown: " + cloud.arObject.activeSelf
				+ ", animation playing: " + cloud.animeController.IsPlaying("Take 001"));
			Host.ApplicationQuit();
			// BestHTTP, Etcetera, GCM and Localization hook Host.Resetting to clear their static
			// state and drop pending request callbacks.
			Host.Reset();
		}
		Directory.Delete(Application.DataRoot, true);
		return 0;
	}
}
