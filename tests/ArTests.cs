using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using StandIn;
using UnityEngine;
using Xunit;
using Status = TrackableBehaviour.Status;

// Records the messages the AR jobs send.
public class ArReceiver : MonoBehaviour
{
	/// <summary>
	/// Entries are kept in arrival order. The messages are delivered by method name, so these
	/// private method names must match the strings the components send.
	/// </summary>
	public readonly List<string> got = new List<string>();
	void TrackableFound(string p) { got.Add("found " + p); }
	void TrackableLost(string p) { got.Add("lost " + p); }
	void Visible() { got.Add("visible"); }
	void Hidden() { got.Add("hidden"); }
	void Loaded() { got.Add("loaded"); }
}

// AR jobs on the Vuforia stand-in; the downloading ones against the stand-in service on loopback.
public class ArTests : EngineTest
{
	const string Site = "http://www.service.example/raV2/";
	/// <summary>
	/// Maps a path under Site to the file on disk that the service returns for it, so a test can
	/// size or rewrite served content.
	/// </summary>
	string Served(string path) { return Path.Combine(www, "raV2", path); }
	/// <summary>
	/// Asserts that RunUntil saw the condition met within the limit of 20000, so a stalled job
	/// fails the test instead of hanging it.
	/// </summary>
	static void Wait(Func<bool> condition) { Assert.True(Host.RunUntil(condition, 20000)); }

	static TrackableBehaviour Target(string name)
	{
		// The behaviour belongs to no dataset, so StateManager does not list it, and its status
		// stays at the default UNKNOWN until a test sets it.
		TrackableBehaviour tb = new GameObject(name).AddComponent<TrackableBehaviour>();
		tb.TrackableName = name;
		return tb;
	}

	static SendMessageObject Msg(Component to, string message) { return new SendMessageObject { target = to.transform, message = message }; }
	static ArReceiver Receiver() { return new GameObject("receiver").AddComponent<ArReceiver>(); }
	static void Near(Vector3 expected, Vector3 actual)
	{
		Assert.True((expected - actual).magnitude < 1e-3f, "expected " + expected + " got " + actual);
	}

	static TelletiaDownloadManager Manager(string folder = "cache")
	{
		// Host.Frame runs one frame before the manager is returned, so the component has had a
		// frame before a test uses it.
		TelletiaDownloadManager m = Make<TelletiaDownloadManager>(d => d.cacheDirectory = folder);
		Host.Frame();
		return m;
	}

	static TelvoviaStatsManager Stats() { return Make<TelvoviaStatsManager>(s => s.server = ApplicationServers.Servers.Stats); }

	static List<string> Trackables()
	{
		// The names come in StateManager order: datasets in the order they were first activated,
		// then targets in the order of their .xml. GetTrackableBehaviours drops destroyed entries.
		return TrackerManager.Instance.GetStateManager().GetTrackableBehaviours().Select(t => t.TrackableName).ToList();
	}

	// Tracking

	[Fact]
	public void TrackableEventHandlerShowsRenderersOnlyWhileDetectedOrTracked()
	{
		TrackableBehaviour tb = Target("Poster");
		tb.gameObject.AddComponent<TrackableEventHandler>();
		GameObject content = new GameObject("content");
		content.transform.parent = tb.transform;
		Renderer r = content.AddComponent<MeshRenderer>();
		// A frame runs first, so the handler has hidden the child renderer before any status
		// arrives.
		Host.Frame();
		Assert.False(r.enabled);

		tb.OnTrackerUpdate(Status.TRACKED);
		Assert.True(r.enabled);
		tb.OnTrackerUpdate(Status.EXTENDED_TRACKED);
		// EXTENDED_TRACKED counts as lost for this handler, so the renderer turns off again.
		Assert.False(r.enabled);
	}

	[Fact]
	public void TrackableEventMessageHandlerSendsFoundAndLostWithItsParameter()
	{
		TrackableBehaviour tb = Target("Poster");
		ArReceiver recv = Receiver();
		TrackableEventMessageHandler h = tb.gameObject.AddComponent<TrackableEventMessageHandler>();
		// The second entry is left at its defaults, yet only two messages are expected, so an
		// entry with no target must send nothing.
		h.targetsList = new[] { new TargetMessageList { target = recv.transform, param = "poster" }, new TargetMessageList() };
		Host.Frame();
		// Registering the handler calls nothing, so the frame alone records no message.
		Assert.Empty(recv.got);

		tb.OnTrackerUpdate(Status.DETECTED);
		tb.OnTrackerUpdate(Status.NOT_FOUND);
		// DETECTED already counts as found, and each message carries the entry's param.
		Assert.Equal(new[] { "found poster", "lost poster" }, recv.got);
	}

	[Fact]
	public void CheckTrackableSendsVisibleOnlyForDetectedOrTracked()
	{
		TrackableBehaviour tb = Target("Poster");
		ArReceiver recv = Receiver();
		// The status is set before the component exists, so it starts from EXTENDED_TRACKED, which
		// counts as not visible.
		tb.OnTrackerUpdate(Status.EXTENDED_TRACKED);
		CheckTrackableBehaviour check = Make<CheckTrackableBehaviour>(c =>
		{
			c.trackable = tb;
			c.visibleMessages = new[] { Msg(recv, "Visible") };
			c.notVisibleMessages = new[] { Msg(recv, "Hidden") };
		});
		tb.OnTrackerUpdate(Status.TRACKED);
		check.CheckTrackable();
		// The order is the point of the test: the not-visible message for EXTENDED_TRACKED comes
		// first, then visible once the target is TRACKED.
		Assert.Equal(new[] { "hidden", "visible" }, recv.got);
	}

	// The AR camera at (0, 0, -2), the idle pose at (0, 5, 0).
	static CameraTrackingCopyBehaviour CameraCopy(ArReceiver recv, params TrackableBehaviour[] targets)
	{
		Camera ar = new GameObject("ARCamera").AddComponent<Camera>();
		QCARBehaviour qcar = ar.gameObject.AddComponent<QCARBehaviour>();
		ar.transform.position = new Vector3(0f, 0f, -2f);
		Transform idle = new GameObject("idle").transform;
		idle.position = new Vector3(0f, 5f, 0f);
		VuforiaCameraCalibration cal = Make<VuforiaCameraCalibration>(c => c.qcar = qcar);
		CameraTrackingCopyBehaviour copy = Make<CameraTrackingCopyBehaviour>(c =>
		{
			c.arCamera = ar;
			c.targetCamera = new GameObject("copy").AddComponent<Camera>();
			c.calibrationBehaviour = cal;
			c.idleCameraPosition = idle;
			c.trackablesList = targets.ToList();
			c.onFoundTrackingMsg = new[] { Msg(recv, "Visible") };
			c.onLostTrackingMsg = new[] { Msg(recv, "Hidden") };
		});
		// Half a second of frames gives the copy time to take its calibration and settle before a
		// test changes any status.
		Host.RunFor(0.5f);
		return copy;
	}

	[Fact]
	public void CameraTrackingCopyFollowsTheTrackedTargetCopiesCalibrationAndGlidesToIdle()
	{
		Screen.width = 1280;
		Screen.height = 720;
		Screen.orientation = ScreenOrientation.LandscapeLeft;
		TrackableBehaviour tb = Target("Poster");
		ArReceiver recv = Receiver();
		CameraTrackingCopyBehaviour behaviour = CameraCopy(recv, tb);
		Camera copy = behaviour.targetCamera;
		QCARBehaviour qcar = behaviour.calibrationBehaviour.qcar;
		// With the default 640 by 480 camera frame, f = 1 / tan(22.5°) ≈ 2.414 and the aspect is
		// 640 / 480 ≈ 1.333, so m00 ≈ 1.811 and m11 ≈ 2.414.
		Matrix4x4 gl = QCARUnity.GetProjectionGL(copy.nearClipPlane, copy.farClipPlane, Screen.orientation);
		Assert.Equal(gl.m00, copy.projectionMatrix.m00, 4);
		// The viewport scale is max(1280 / 640, 720 / 480) = 2, so its height is 960 and m11 is
		// expected to grow by 960 / 720: 2.414 × 4/3 ≈ 3.219. m00 is copied unchanged.
		Assert.Equal(gl.m11 * qcar.GetViewportRectangle().height / 720f, copy.projectionMatrix.m11, 4);

		tb.transform.position = new Vector3(1f, 0f, 0f);
		tb.OnTrackerUpdate(Status.TRACKED);
		Host.Frame();
		// The AR camera is at (0, 0, -2) and the target at (1, 0, 0). The copy is expected at (0,
		// 0, -2) − (1, 0, 0) = (-1, 0, -2), the camera seen from the target.
		Near(new Vector3(-1f, 0f, -2f), copy.transform.position);
		Assert.Equal(new[] { "visible" }, recv.got);

		tb.OnTrackerUpdate(Status.NOT_FOUND);
		// Once tracking is lost, 1.2 seconds is enough for the copy to glide all the way to the
		// idle pose at (0, 5, 0).
		Host.RunFor(1.2f);
		Near(behaviour.idleCameraPosition.position, copy.transform.position);
	}

	[Fact]
	public void CameraTrackingCopyStaysOnATargetStillTrackedAndHearsAgainOnceReEnabled()
	{
		TrackableBehaviour a = Target("A"), b = Target("B");
		ArReceiver recv = Receiver();
		CameraTrackingCopyBehaviour copy = CameraCopy(recv, a, b);
		a.OnTrackerUpdate(Status.TRACKED);
		b.OnTrackerUpdate(Status.TRACKED);
		b.OnTrackerUpdate(Status.NOT_FOUND);
		Host.RunFor(1.2f);
		// A is still tracked at the origin, so the copy stays at the AR camera's (0, 0, -2), and
		// losing B alone sends no Hidden.
		Near(new Vector3(0f, 0f, -2f), copy.targetCamera.transform.position);
		Assert.DoesNotContain("hidden", recv.got);

		copy.enabled = false;
		// Toggling enabled must leave the copy listening, so the later loss of A still reaches it
		// and sends Hidden.
		copy.enabled = true;
		a.OnTrackerUpdate(Status.NOT_FOUND);
		Assert.Contains("hidden", recv.got);
	}

	[Fact]
	public void CalibrationFallsBackToTheFieldOfViewWhenTheCameraGivesNoProjection()
	{
		// With the device unavailable, Start fails, the camera never runs, and GetProjectionGL
		// returns the zero matrix.
		CameraDevice.Instance.Available = false;
		Camera ar = new GameObject("ARCamera").AddComponent<Camera>();
		ar.fov = 50f;
		QCARBehaviour qcar = ar.gameObject.AddComponent<QCARBehaviour>();
		ar.gameObject.SetActive(false);
		Camera copy = new GameObject("copy").AddComponent<Camera>();
		VuforiaCameraCalibration cal = Make<VuforiaCameraCalibration>(c => c.qcar = qcar);
		cal.CopyArCam(copy);
		Host.Run(30);
		Assert.Equal(50f, copy.fov);
		Assert.Equal(Matrix4x4.zero, copy.projectionMatrix);
		Assert.False(ar.gameObject.activeSelf);
		// The copy takes the AR camera's 50 degree fov and a zero projection, the AR object stays
		// inactive through 30 frames, and the failure is logged.
		Assert.Contains("Error: Failed to get Projection Matrix", Debug.History);
	}

	// TelvoviaAnimeBehaviour

	TelvoviaAnimeBehaviour AnimeScene(params TrackableBehaviour[] targets)
	{
		GameObject model = new GameObject("model");
		GameObject arObject = new GameObject("ar");
		arObject.transform.parent = model.transform;
		// Both the AR object and the video plane start inactive, so any later activity comes from
		// the behaviour itself.
		arObject.SetActive(false);
		GameObject plane = new GameObject("VideoPlane");
		plane.transform.parent = model.transform;
		plane.SetActive(false);
		Animation anim = model.AddComponent<Animation>();
		anim.AddClip(new AnimationClip { name = "Take 001", length = 20f }, "Take 001");
		AudioSource audio = model.AddComponent<AudioSource>();
		// 44100 × 20 samples at 44100 Hz make a 20 second mono clip, the same length as the
		// animation clip, so neither ends during the tests.
		audio.clip = AudioClip.Create("a", 44100 * 20, 1, 44100, false, false);
		TextureVideoPlayer video = plane.AddComponent<TextureVideoPlayer>();
		TelvoviaAnimeBehaviour t = Make<TelvoviaAnimeBehaviour>(a =>
		{
			a.trackableTargets = targets;
			a.model3D = model.transform;
			a.arObject = arObject;
			a.arVideoPlane = plane;
			a.animeController = anim;
			a.videoPlayer = video;
			// The video window is read as seconds after the target is found: it plays by 1.2 s and
			// has stopped by 3.2 s.
			a.videoPlayTiming = new Limit(1f, 3f);
			a.audio = audio;
		});
		Host.Frame();
		return t;
	}

	[Fact]
	public void AnimeShowsModelOnTargetPlaysVideoInItsWindowAndStopsAfterTheDelay()
	{
		TrackableBehaviour a = Target("A"), b = Target("B");
		TelvoviaAnimeBehaviour t = AnimeScene(a, b);
		b.OnTrackerUpdate(Status.TRACKED);
		// The model is reparented under whichever target is found, here B, not the first target in
		// the list.
		Assert.Same(b.transform, t.model3D.parent);
		Assert.True(t.arObject.activeSelf);
		Assert.True(t.animeController.IsPlaying("Take 001"));
		Assert.True(t.audio.isPlaying);

		Host.RunFor(1.2f);
		Assert.True(t.videoPlayer.IsPlaying);
		Assert.True(t.arVideoPlane.activeSelf);
		Host.RunFor(2f);
		Assert.False(t.videoPlayer.IsPlaying);
		Assert.False(t.arVideoPlane.activeSelf);

		b.OnTrackerUpdate(Status.NOT_FOUND);
		Assert.False(t.arObject.activeSelf);
		// Losing the target hides the AR object at once, but the animation is still playing 4.5 s
		// later and has stopped by 5.5 s, so the stop delay falls between the two.
		Host.RunFor(4.5f);
		Assert.True(t.animeController.IsPlaying("Take 001"));
		Host.RunFor(1f);
		Assert.False(t.animeController.IsPlaying("Take 001"));
		Assert.False(t.audio.isPlaying);
	}

	[Fact]
	public void AnimeKeepsTheHeldTargetAndAQuickReturnCancelsTheStop()
	{
		TrackableBehaviour a = Target("A"), b = Target("B");
		TelvoviaAnimeBehaviour t = AnimeScene(a, b);
		b.OnTrackerUpdate(Status.DETECTED);
		a.OnTrackerUpdate(Status.TRACKED);
		// B was found first, so the model stays on B when A is tracked as well.
		Assert.Same(b.transform, t.model3D.parent);
		a.OnTrackerUpdate(Status.NOT_FOUND);
		// B is still detected when A is lost, so the AR object stays visible.
		Assert.True(t.arObject.activeSelf);

		b.OnTrackerUpdate(Status.NOT_FOUND);
		Host.RunFor(2f);
		b.OnTrackerUpdate(Status.TRACKED);
		// B returns 2 s after its loss and the run then goes 5 s more, past the 4.5 to 5.5 s stop
		// delay, so still playing means the return cancelled the pending stop.
		Host.RunFor(5f);
		Assert.True(t.arObject.activeSelf);
		Assert.True(t.animeController.IsPlaying("Take 001"));
	}

	// TelletiaDataSetLoader

	TelletiaDataSetLoader DataSetLoader(ArReceiver recv, List<string> ready, params string[] files)
	{
		StartService();
		TelletiaDownloadManager dl = Manager();
		Dialogs();
		LoadingGui loading = Loading();
		return Make<TelletiaDataSetLoader>(l =>
		{
			l.useOnlineVersion = true;
			l.baseAdress = Site + "Markers";
			l.dataSetFilesName = files;
			l.dlManagerDataSet = dl;
			l.loadingUi = loading;
			l.sendMessageAfterLoading = true;
			l.loadingDoneMsg = new[] { Msg(recv, "Loaded") };
			// The handler collects dataset names in the order their datasets become ready.
			l.onDataSetReady += (ds, name) => ready.Add(name);
		});
	}

	[Fact]
	public void DataSetLoaderActivatesAPairAndAZipWithProgress()
	{
		ArReceiver recv = Receiver();
		List<string> ready = new List<string>();
		// By the test's name, a bare name stands for a pair of files and the other entry is a zip.
		// The name of each comes back without an extension.
		TelletiaDataSetLoader loader = DataSetLoader(recv, ready, "Telvovia", "Flyer.zip");
		Wait(() => recv.got.Contains("loaded"));
		Assert.Equal(new[] { "Telvovia", "Flyer" }, ready);
		// Each dataset's targets are listed in turn, Poster from the pair and then Flyer from the
		// zip.
		Assert.Equal(new[] { "Poster", "Flyer" }, Trackables());
		Assert.Equal(2, TrackerManager.Instance.GetTracker<ImageTracker>().GetActiveDataSets().Count());
		Assert.False(loader.loadingUi.enabled);
		// When loading ends, the progress reads 1 and the loading UI is off.
		Assert.Equal(1f, loader.loadingUi.LoadingPercent);
	}

	[Theory]
	[InlineData("Telvovia")]
	[InlineData("Flyer.zip")]
	public void DataSetLoaderShowsAnErrorAndGoesOnWhenTheServerIsGone(string file)
	{
		ArReceiver recv = Receiver();
		List<string> ready = new List<string>();
		TelletiaDataSetLoader loader = DataSetLoader(recv, ready, file);
		// The server stops right after the loader is made, yet the done message still has to
		// arrive, so a failed download ends loading instead of stalling it.
		StopServer();
		Wait(() => recv.got.Contains("loaded"));
		// The extra frames give the error dialog time to open before it is checked.
		Host.Run(5);
		NguiDialogManager dialogs = TelletiaManagerTemplate<NguiDialogManager>.instance;
		Assert.True(dialogs.panel.gameObject.activeSelf);
		Assert.Equal("Erreur", dialogs.title.text);
		Assert.Empty(ready);
		Assert.Empty(Trackables());
		Assert.False(loader.loadingUi.enabled);
	}

	// TelvoviaArSceneLoader and TelvoviaCloudAnimeBehaviour

	TelvoviaArSceneLoader ArScene(out GameObject ra, bool developerMode = false)
	{
		Stats();
		Dialogs();
		LoadingGui loading = Loading();
		TelletiaDownloadManager dlXml = Manager(), dlData = Manager(), dlModel = Manager(), dlMedia = Manager();
		GameObject home = new GameObject("home"), raTarget = new GameObject("ra");
		home.SetActive(false);
		raTarget.SetActive(false);
		ra = raTarget;
		GotoNextBehaviour gotoHome = new GameObject("gotoHome").AddComponent<GotoNextBehaviour>();
		// Reaching home or the AR view shows up as the matching inactive object becoming active,
		// which the tests watch.
		gotoHome.commands = new[] { new GotoNextItem { target = home, action = GotoNextItem.gotoAction.Enable } };
		GotoNextBehaviour gotoRA = new GameObject("gotoRA").AddComponent<GotoNextBehaviour>();
		gotoRA.commands = new[] { new GotoNextItem { target = raTarget, action = GotoNextItem.gotoAction.Enable } };
		TelvoviaCloudAnimeBehaviour prefab = Make<TelvoviaCloudAnimeBehaviour>(c => c.modelPrefabs = new GameObject("modelPrefab"));
		TelletiaDataSetLoader dsLoader = Make<TelletiaDataSetLoader>(l =>
		{
			l.useOnlineVersion = true;
			l.dlManagerDataSet = dlData;
			l.sendMessageAfterLoading = true;
		}, false);
		TelvoviaArSceneLoader scene = Make<TelvoviaArSceneLoader>(s =>
		{
			s.baseAdress = ApplicationServers.Servers.CloudAnim;
			s.developerMode = developerMode;
			s.maxAssetVersion = 1;
			s.CloudAnimePrefabs = prefab.gameObject;
			// The test below expects %%%% to be replaced by the byte count followed by " o": with
			// N bytes the text reads "Download N o ?".
			s.WarningDlMessage = new TextAsset("Download %%%% ?");
			s.WaitMessage = new TextAsset("Wait");
			s.loadingUi = loading;
			s.gotoHome = gotoHome;
			s.gotoRA = gotoRA;
			s.dlManagerXmlConfig = dlXml;
			s.dlManagerDataSet = dlData;
			s.dlManagerModel = dlModel;
			s.dlManagerMedia = dlMedia;
			s.datasetLoader = dsLoader;
			// The dataset loader's done message goes to the scene loader's LoadModels, so model
			// loading starts only after the datasets are in.
			dsLoader.loadingDoneMsg = new[] { Msg(s, "LoadModels") };
		});
		return scene;
	}

	static TelvoviaCloudAnimeBehaviour Cloud(string name)
	{
		// Returns null when no instance has that name, which is how the tests check whether a
		// model's component was created at all.
		return UnityEngine.Object.FindObjectsOfType<TelvoviaCloudAnimeBehaviour>().FirstOrDefault(c => c.name == name);
	}

	[Fact]
	public void ArSceneLoadsConfigChecksSizesHandsDatasetsAndStartsTheCameraOnceModelsAreLoaded()
	{
		StartService();
		// The expected total is the sum of the sizes of the dataset, model bundle and media files
		// that are served.
		long size = new[] { "Markers/Telvovia.dat", "Models/Bear_android.unity3d", "Media/Bear.m4v" }.Sum(f => new FileInfo(Served(f)).Length);
		GameObject ra;
		TelvoviaArSceneLoader scene = ArScene(out ra);
		Wait(() => ra.activeSelf);
		Assert.Equal("Download " + size + " o ?", scene.loadingUi.loadingInfo);
		Assert.Equal(new[] { "Telvovia" }, scene.datasetLoader.dataSetFilesName);
		TelvoviaCloudAnimeBehaviour cloud = Cloud("Bear");
		Assert.Equal("Poster", cloud.trackableTargets.Single().name);
		Assert.True(cloud.isFullyLoaded);
		// Once the models are loaded, the device camera must be running in continuous autofocus,
		// and the scene loader must have turned itself and its UI off.
		Assert.True(CameraDevice.Instance.IsRunning);
		Assert.Equal(CameraDevice.FocusMode.FOCUS_MODE_CONTINUOUSAUTO, CameraDevice.Instance.CurrentFocusMode);
		Assert.False(scene.loadingUi.enabled);
		Assert.False(scene.enabled);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void DeveloperModeLetsOutdatedAndDevContentThroughButNeverOtherVersions(bool developerMode)
	{
		StartService();
		// The config is built so that only Telvovia and Bear are current. Past has an end date in
		// the past, DevSet and the model Dev are developer-only, and NextSet and the model Next
		// have version 2, above maxAssetVersion 1.
		File.WriteAllText(Served("FenvoNoRaBehaviour.xml"), "<TelvoviaArData>"
			+ "<Dataset name='Telvovia' dsFile='Telvovia' version='1'>"
			+ "<Marker name='Poster' modelBundleName='Bear'/><Marker name='Second' modelBundleName='Bear'/>"
			+ "<Marker name='Old' modelBundleName='Next'/><Marker name='Dev' modelBundleName='Dev'/></Dataset>"
			+ "<Dataset name='Past' dsFile='Past' version='1' endDate='2000-01-01'/>"
			+ "<Dataset name='DevSet' dsFile='DevSet' version='1' devMode='true'/>"
			+ "<Dataset name='NextSet' dsFile='NextSet' version='2'/>"
			+ "<Model name='Bear' url='Bear' version='1'/><Model name='Next' url='Bear' version='2'/>"
			+ "<Model name='Dev' url='Bear' version='1' devMode='true'/></TelvoviaArData>");
		// Five targets are declared here: Old points at the version 2 model, Dev at the developer
		// model, and Unknown at no marker in the config.
		File.WriteAllText(Served("Markers/Telvovia.xml"), "<QCARConfig><Tracking><ImageTarget name='Poster'/><ImageTarget name='Second'/>"
			+ "<ImageTarget name='Old'/><ImageTarget name='Dev'/><ImageTarget name='Unknown'/></Tracking></QCARConfig>");
		GameObject ra;
		TelvoviaArSceneLoader scene = ArScene(out ra, developerMode);
		// The wait counts all five targets of this .xml, active or not. The run after it lets the
		// remaining frames settle.
		Wait(() => Cloud("Bear") != null && scene.datasetLoader.dataSetFilesName.Length > 0 && Trackables().Count == 5);
		Host.Run(5);

		// Developer mode adds Past and DevSet but never NextSet, so only the version rule still
		// holds there.
		Assert.Equal(developerMode ? new[] { "Telvovia", "Past", "DevSet" } : new[] { "Telvovia" }, scene.datasetLoader.dataSetFilesName);
		Assert.Equal(new[] { "Poster", "Second" }, Cloud("Bear").trackableTargets.Select(t => t.name));
		Assert.Equal(developerMode, Cloud("Dev") != null);
		List<string> active = TrackerManager.Instance.GetStateManager().GetTrackableBehaviours().Where(t => t.gameObject.activeSelf).Select(t => t.name).ToList();
		// Only targets with a model left are active: Poster and Second, plus Dev in developer
		// mode. Old and Unknown stay inactive in both runs.
		Assert.Equal(developerMode ? new[] { "Poster", "Second", "Dev" } : new[] { "Poster", "Second" }, active);
	}

	[Fact]
	public void DatesSetNoLimitWhenEmptyButAnUnreadableOneInvalidates()
	{
		// An empty date sets no limit and a wide range passes, but an unreadable date, with month
		// 13 or a plain word, makes the whole check fail.
		Assert.True(new ModelData().isDatasetDateValide());
		Assert.True(new ModelData { startDate = "2000-01-01", endDate = "2999-12-31" }.isDatasetDateValide());
		Assert.False(new ModelData { endDate = "2999-13-45" }.isDatasetDateValide());
		Assert.False(new TelvoviaDataset { startDate = "someday" }.isDatasetDateValide());
	}

	[Fact]
	public void ArSceneStopsWithAnErrorOnAnInvalidConfig()
	{
		StartService();
		File.WriteAllText(Served("FenvoNoRaBehaviour.xml"), "not a configuration");
		GameObject ra;
		TelvoviaArSceneLoader scene = ArScene(out ra);
		NguiDialogManager dialogs = TelletiaManagerTemplate<NguiDialogManager>.instance;
		Wait(() => dialogs.panel.gameObject.activeSelf);
		Host.Run(10);
		Assert.Contains("Fichier de configuration non valide.", dialogs.textContent.text);
		// With an unreadable config the dataset loader's object stays inactive and the device
		// camera never starts.
		Assert.False(scene.datasetLoader.gameObject.activeSelf);
		Assert.False(CameraDevice.Instance.IsRunning);
	}

	TelvoviaCloudAnimeBehaviour CloudScene(TrackableBehaviour tb)
	{
		StartService();
		Stats();
		// The test reads the same served config the components use and takes its first model and
		// the first marker of its first dataset.
		TelvoviaArData config = ApplicationDataManager.deserialize<TelvoviaArData>(File.ReadAllText(Served("FenvoNoRaBehaviour.xml")));
		ModelData model = config.models[0];
		// The media manager is given its own folder, "media", separate from the model cache.
		TelletiaDownloadManager dlModel = Manager(), dlMedia = Manager("media");
		TelvoviaCloudAnimeBehaviour cloud = Make<TelvoviaCloudAnimeBehaviour>(c =>
		{
			c.name = "Bear";
			c.modelPrefabs = new GameObject("modelPrefab");
			c.xmlModel = model;
			c.BaseAdress = Site + "Models/";
			c.dlManagerModel = dlModel;
			c.dlManagerMedia = dlMedia;
			c.trackableTargets.Add(tb);
			c.marqueurData.Add(config.datasets[0].marqueurs[0]);
		});
		cloud.LoadModel();
		return cloud;
	}

	[Fact]
	public void CloudAnimeLoadsTheBundleAndShowsItOnItsMarkerWithAnimationAudioVideoAndStats()
	{
		TrackableBehaviour tb = Target("Poster");
		TelvoviaCloudAnimeBehaviour cloud = CloudScene(tb);
		Wait(() => cloud.isFullyLoaded);
		Assert.False(cloud.arObject.activeSelf);
		// Loading counts as complete only once the video file has been saved to the path the
		// player uses.
		Assert.Equal("stand-in movie\n", File.ReadAllText(cloud.videoPlayer.m_path));

		tb.OnTrackerUpdate(Status.TRACKED);
		Assert.Same(tb.transform, cloud.model3D.parent);
		Near(new Vector3(0f, 0.1f, 0f), cloud.model3D.localPosition);
		Near(new Vector3(2f, 2f, 2f), cloud.model3D.localScale);
		// Applying the local rotation to forward must give +x, so the model is expected to face
		// along the target's x axis, at scale 2 and 0.1 above the marker.
		Near(new Vector3(1f, 0f, 0f), cloud.model3D.localRotation * Vector3.forward);
		Assert.True(cloud.arObject.activeSelf);
		Assert.True(cloud.animeController.IsPlaying("Take 001"));
		Assert.True(cloud.audioSource.isPlaying);
		Host.RunFor(1.2f);
		Assert.True(cloud.videoPlayer.IsPlaying);
		Assert.Same(cloud.arVideoPlane.GetComponent<Renderer>(), cloud.videoPlayer.target);
		// The stats manager's POST to SendStats.php, with this value, reaches the service
		// asynchronously, so the test waits for it.
		Wait(() => service.Posted.TryGetValue("/services/SendStats.php", out var p) && p.Any(f => f["value"] == "Start Tracking Poster"));
	}

	[Fact]
	public void CloudAnimeWithoutAnAnimationRunsAndAQuickReturnLetsItsAudioGoOn()
	{
		TrackableBehaviour tb = Target("Poster");
		TelvoviaCloudAnimeBehaviour cloud = CloudScene(tb);
		// Replacing the served bundle with plain text gives a model with no animation, and the
		// prefab then supplies a 10 second clip of audio.
		File.WriteAllText(Served("Models/Bear_android.unity3d"), "model Bear");
		cloud.modelPrefabs.AddComponent<AudioSource>().clip = AudioClip.Create("a", 44100 * 10, 1, 44100, false, false);
		Wait(() => cloud.isFullyLoaded);
		tb.OnTrackerUpdate(Status.TRACKED);
		Host.RunFor(2f);
		tb.OnTrackerUpdate(Status.NOT_FOUND);
		Host.RunFor(1f);
		tb.OnTrackerUpdate(Status.TRACKED);
		Host.Frame();
		// The target is found for 2 s, lost for 1 s, then found again, so an audio time above 2.9
		// s means the sound played on through the short loss.
		Assert.True(cloud.audioSource.time > 2.9f);
		Assert.DoesNotContain(Debug.History, h => h.Contains("Exception"));
	}

	[Fact]
	public void CloudAnimeLoadsAgainAndHearsNoMarkerOnceUnloaded()
	{
		TrackableBehaviour tb = Target("Poster");
		TelvoviaCloudAnimeBehaviour cloud = CloudScene(tb);
		Wait(() => cloud.isFullyLoaded);
		// A second LoadModel after the first has finished must complete again and leave a model in
		// place.
		cloud.LoadModel();
		Wait(() => cloud.isFullyLoaded && cloud.model3D != null);
		tb.OnTrackerUpdate(Status.TRACKED);
		Assert.True(cloud.arObject.activeSelf);

		cloud.UnloadModel();
		tb.OnTrackerUpdate(Status.NOT_FOUND);
		tb.OnTrackerUpdate(Status.TRACKED);
		// After UnloadModel, later status changes on the marker must not bring a model back.
		Assert.Null(cloud.model3D);
	}

	[Fact]
	public void CloudAnimeShowsNothingWhenTheBundleCannotBeDownloaded()
	{
		TrackableBehaviour tb = Target("Poster");
		TelvoviaCloudAnimeBehaviour cloud = CloudScene(tb);
		StopServer();
		// The download failure shows only as a logged message, so the test waits on Debug.History.
		Wait(() => Debug.History.Any(h => h.StartsWith("Log: Error while downloading")));
		tb.OnTrackerUpdate(Status.TRACKED);
		Host.Run(5);
		// Finding the target after the failed download must neither mark the model loaded nor
		// create it.
		Assert.False(cloud.isFullyLoaded);
		Assert.Null(cloud.model3D);
	}
}
