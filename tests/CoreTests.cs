using System.Linq;
using UnityEngine;
using Xunit;

// Core jobs: the project's own small classes and behaviours, run through the engine stand-in's frames.
public class CoreTests : EngineTest
{
	/// <summary>
	/// The object is created inactive so that fields set on the returned component are in place
	/// before its enable callbacks fire. The caller activates go itself once the fields are filled,
	/// unlike Make in the base class, which takes a setup delegate.
	/// </summary>
	static T Inactive<T>(out GameObject go) where T : Component
	{
		go = new GameObject(typeof(T).Name);
		go.SetActive(false);
		return go.AddComponent<T>();
	}

	/// <summary>
	/// The second argument picks the debug address when true and the release one when false. The
	/// NONE entry returns a placeholder string and also logs it at error level, which the last
	/// assertion finds in the history.
	/// </summary>
	[Fact]
	public void ApplicationServers_GivesReleaseOrDebugUrl_AndNoneLogsAnError()
	{
		Assert.Equal("http://www.service.example/services/getPlayer.php", ApplicationServers.GetServer(ApplicationServers.Servers.PlayerInfo, false));
		Assert.Equal("http://apps.service.example/ra_devV2/", ApplicationServers.GetServer(ApplicationServers.Servers.CloudAnim, true));
		Assert.Equal("!!!! SERVER NOT SET !!!!!", ApplicationServers.GetServer(ApplicationServers.Servers.NONE));
		Assert.Contains("Error: !!!! SERVER NOT SET !!!!!", Debug.History);
	}

	[Fact]
	public void LTBezier_PointIsSpacedByArcLength()
	{
		// x = 10 t^3: by curve parameter the middle would be at 1.25, by length it is at 5.
		var bezier = new LTBezier(Vector3.zero, Vector3.zero, Vector3.zero, new Vector3(10f, 0f, 0f), 0.01f);
		// The control points give x = 10 t^3, so the measured length is the full 10, and point()
		// walks the curve by distance rather than by the raw parameter.
		Assert.Equal(10f, bezier.length, 3);
		Assert.Equal(5f, bezier.point(0.5f).x, 1);
		Assert.Equal(10f, bezier.point(1f).x, 3);
	}

	[Fact]
	public void Limit_ClampsTestsAndMapsItsRange()
	{
		// With Limit(10, 50), Clamp(60) gives 50 and Clamp(-5) gives 10. IsIn includes the upper
		// bound itself. InverseLerp(30) is (30 - 10) / 40 = 0.5, and 90 lies past the top, so the
		// result clamps to 1.
		var limit = new Limit(10, 50);
		Assert.Equal(50f, limit.Clamp(60f));
		Assert.Equal(10f, limit.Clamp(-5f));
		Assert.True(limit.IsIn(50f));
		Assert.False(limit.IsIn(50.1f));
		Assert.Equal(0.5f, limit.InverseLerp(30f));
		Assert.Equal(1f, limit.InverseLerp(90f));
	}

	[Fact]
	public void GotoNext_AutoStartsAfterDelay_SwitchesTargets_SendsMessage_AndDisablesItself()
	{
		var a = new GameObject("a");
		var b = new GameObject("b");
		var child = new GameObject("child");
		child.transform.parent = b.transform;
		a.SetActive(false);
		var toggled = new GameObject("toggled");
		var enabler = new GameObject("enabler").AddComponent<EnableObject>();
		enabler.targets = new[] { toggled };

		var go = new GameObject("next");
		var next = go.AddComponent<GotoNextBehaviour>();
		next.autoStart = true;
		next.delay = 0.5f;
		next.autoDisable = true;
		next.commands = new[]
		{
			new GotoNextItem { target = a, action = GotoNextItem.gotoAction.Enable },
			new GotoNextItem { target = b, action = GotoNextItem.gotoAction.DisableChild },
		};
		next.sendMessageWhenDone = true;
		next.message.target = enabler.transform;
		next.message.message = "Toggle";

		// With a 0.5 s delay nothing has run at 0.4 s. The next 0.2 s crosses the delay: the
		// commands enable a and disable only b's child while b stays active. The Toggle message
		// then flips toggled off, and autoDisable switches the behaviour's own object off.
		Host.RunFor(0.4f);
		Assert.False(a.activeSelf);
		Host.RunFor(0.2f);
		Assert.True(a.activeSelf);
		Assert.True(b.activeSelf);
		Assert.False(child.activeSelf);
		Assert.False(toggled.activeSelf);
		Assert.False(go.activeSelf);
	}

	[Fact]
	public void SendMessageObject_WithoutTargetSendsNothing()
	{
		var next = new GameObject("next").AddComponent<GotoNextBehaviour>();
		next.sendMessageWhenDone = true;
		next.message.message = "Toggle";
		// Next() runs with sendMessageWhenDone set but no target on the message; the test checks
		// that this path logs no error.
		next.Next();
		Assert.DoesNotContain(Debug.History, l => l.StartsWith("Error"));
	}

	[Fact]
	public void EnableObject_EnablesDisablesAndTogglesEachTarget()
	{
		var on = new GameObject("on");
		var off = new GameObject("off");
		off.SetActive(false);
		var go = new GameObject("switch");
		go.AddComponent<EnableObject>().targets = new[] { on, off };

		// Toggle flips each target separately, so the active one goes off and the inactive one
		// comes on. SetEnable and SetDisable then force both the same way.
		go.SendMessage("Toggle");
		Assert.False(on.activeSelf);
		Assert.True(off.activeSelf);
		go.SendMessage("SetEnable");
		Assert.True(on.activeSelf && off.activeSelf);
		go.SendMessage("SetDisable");
		Assert.False(on.activeSelf || off.activeSelf);
	}

	[Fact]
	public void ManagerTemplate_InstanceIsTheLastAwakeManager()
	{
		var score = new GameObject("score").AddComponent<ScoreManager>();
		Assert.Same(score, TelletiaManagerTemplate<ScoreManager>.instance);

		// The template's instance is assigned as each manager wakes, so a second MusicManager
		// replaces the first instead of being refused.
		var first = new GameObject("music1").AddComponent<MusicManager>();
		Assert.Same(first, MusicManager.instance);
		var second = new GameObject("music2").AddComponent<MusicManager>();
		Assert.Same(second, MusicManager.instance);
	}

	[Fact]
	public void ApplicationDataManager_RoundTripsWithXmlAttributes_AndRejectsOtherText()
	{
		var list = new TelletiaCacheItemDataList();
		list.caches.Add(new TelletiaCacheItem { urlAdress = "http://x/a.zip", etag = "\"e1\"", fileSize = 42, fileName = "a.zip" });

		// The cache item's fields are written as XML attributes such as Url and FileSize, and
		// reading the text back returns the quoted etag and the size unchanged.
		string xml = ApplicationDataManager.serialize(list);
		Assert.Contains("<Caches Url=\"http://x/a.zip\"", xml);
		Assert.Contains("FileSize=\"42\"", xml);
		var back = ApplicationDataManager.deserialize<TelletiaCacheItemDataList>(xml);
		Assert.Equal("\"e1\"", back.caches.Single().etag);
		Assert.Equal(42, back.caches[0].fileSize);

		// Text that is not XML, such as JSON, and a null input both give null rather than an
		// exception.
		Assert.Null(ApplicationDataManager.deserialize<TelletiaCacheItemDataList>("{\"caches\":[]}"));
		Assert.Null(ApplicationDataManager.deserialize<TelvoviaArData>(null));
	}

	[Fact]
	public void Cryptography_GivesMd5BytesAndSha1Base64()
	{
		// The MD5 result is compared as the dash-separated hex that BitConverter.ToString
		// produces, while the SHA-1 helper already returns a Base64 string.
		Assert.Equal("90-01-50-98-3C-D2-4F-B0-D6-96-3F-7D-28-E1-7F-72", System.BitConverter.ToString(CryptographyMD5.EncryptStringToByte("abc")));
		Assert.Equal("qZk+NkcGgWq6PiVxeFDCbJzQ2J0=", CryptographySHA1.EncryptStringToString("abc"));
	}

	[Fact]
	public void GuiTimer_CountsDown_ThenRunsNextAndTheAction()
	{
		var target = new GameObject("target");
		target.SetActive(false);
		var next = new GameObject("next").AddComponent<GotoNextBehaviour>();
		next.commands = new[] { new GotoNextItem { target = target, action = GotoNextItem.gotoAction.Enable } };

		GameObject go;
		var timer = Inactive<GuiTimerBehaviour>(out go);
		timer.startOnEnable = true;
		timer.startTime = 1f;
		timer.label = go.AddComponent<UILabel>();
		timer.spriteFill = go.AddComponent<UISprite>();
		timer.gotoOnTimeout = next;
		int timeouts = 0;
		timer.onTimeoutAction = () => timeouts++;
		// Activating the object with startOnEnable set starts the one-second countdown.
		go.SetActive(true);

		// After 0.3 s of a 1 s countdown, the label still reads 1 and the fill equals the elapsed
		// share, 0.3 / 1.
		Host.RunFor(0.3f);
		Assert.Equal("1", timer.label.text);
		Assert.Equal(0.3f, timer.spriteFill.fillAmount, 2);
		// Two seconds pass while paused without the timeout firing, so the target stays off.
		timer.Pause();
		Host.RunFor(2f);
		Assert.False(target.activeSelf);
		timer.Pause(false);
		// After resuming, 0.8 s more brings the elapsed time to 1.1 s, past the start time. The
		// action therefore runs exactly once, the linked Next enables target, the label reads 0
		// and the fill is full.
		Host.RunFor(0.8f);
		Assert.Equal(1, timeouts);
		Assert.True(target.activeSelf);
		Assert.Equal("0", timer.label.text);
		Assert.Equal(1f, timer.spriteFill.fillAmount);
	}

	[Fact]
	public void SleepTime_KeepsScreenOn_AndRestoresOnDisable()
	{
		Screen.sleepTimeout = 120;
		GameObject go;
		var sleep = Inactive<TelletiaMobileSleepTimeBehaviour>(out go);
		sleep.autoDisable = false;
		sleep.restoreValueOnDisable = true;
		sleep.useSleepTime = 0;
		// A useSleepTime of 0 becomes SleepTimeout.NeverSleep on enable, and with
		// restoreValueOnDisable set, the earlier 120 comes back when the object is disabled.
		go.SetActive(true);
		Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);
		go.SetActive(false);
		Assert.Equal(120, Screen.sleepTimeout);

		// A positive value is applied as given. autoDisable then switches the object off at once,
		// and because restoring is off, the 30 stays in place.
		sleep.useSleepTime = 30;
		sleep.autoDisable = true;
		sleep.restoreValueOnDisable = false;
		go.SetActive(true);
		Assert.Equal(30, Screen.sleepTimeout);
		Assert.False(go.activeSelf);
	}

	[Fact]
	public void Orientation_PhoneFallsBackToUpsideDown_AndAppliesAgainLater()
	{
		// 720 x 1280 at 320 dpi is 4.6 inches: a phone.
		Screen.width = 720; Screen.height = 1280; Screen.dpi = 320f;
		Screen.orientation = ScreenOrientation.Portrait;
		GameObject go;
		var o = Inactive<TelvoviaOrientation>(out go);
		// With portrait and both landscape sides turned off for the phone, upside-down portrait is
		// the only orientation left. The behaviour sets it and clears Screen.autorotateToPortrait.
		o.phone.autorotateToPortrait = o.phone.autorotateToLandscapeLeft = o.phone.autorotateToLandscapeRight = false;
		o.tablet.orientation = ScreenOrientation.LandscapeRight;
		go.SetActive(true);

		Assert.Equal(ScreenOrientation.PortraitUpsideDown, Screen.orientation);
		Assert.False(Screen.autorotateToPortrait);
		// Forcing Portrait back is undone within 0.15 s, so the orientation is applied again over
		// time, not only on enable.
		Screen.orientation = ScreenOrientation.Portrait;
		Host.RunFor(0.15f);
		Assert.Equal(ScreenOrientation.PortraitUpsideDown, Screen.orientation);
	}

	[Fact]
	public void Orientation_LargeScreenUsesTabletItem()
	{
		// Lowering dpi to 100 makes the same pixel count measure far more inches, so the tablet
		// item's LandscapeRight is used instead of the phone's Portrait.
		Screen.dpi = 100f;
		GameObject go;
		var o = Inactive<TelvoviaOrientation>(out go);
		o.tablet.orientation = ScreenOrientation.LandscapeRight;
		o.phone.orientation = ScreenOrientation.Portrait;
		go.SetActive(true);
		Assert.Equal(ScreenOrientation.LandscapeRight, Screen.orientation);
	}

	[Fact]
	public void MobileVideos_PlayById_PlaysThatPath_AndSendsTheDoneMessage()
	{
		var toggled = new GameObject("toggled");
		var videos = new GameObject("videos").AddComponent<PlayMobileVideos>();
		videos.paths = new[] { "intro.mp4", "outro.mp4" };
		videos.sendMsgWhenDone = true;
		videos.message.target = new GameObject("switch").AddComponent<EnableObject>().transform;
		videos.message.target.GetComponent<EnableObject>().targets = new[] { toggled };
		videos.message.message = "Toggle";
		Host.Frame();

		// Ids index paths from zero, so 1 plays outro.mp4, and the done message toggles the object
		// off.
		videos.PlayVideoById(1);
		Assert.Equal(new[] { "outro.mp4" }, Handheld.PlayedMovies);
		Assert.False(toggled.activeSelf);

		// Id 2 is past the end of the two paths. Nothing more is played, and a plain log line is
		// written instead of an error.
		videos.PlayVideoById(2);
		Assert.Single(Handheld.PlayedMovies);
		Assert.Contains("Log: Video Id does not exist", Debug.History);
	}

	[Fact]
	public void MobileVideos_AutoPlayPlaysAllInOrder()
	{
		GameObject go;
		var videos = Inactive<PlayMobileVideos>(out go);
		videos.autoPlay = true;
		videos.paths = new[] { "a.mp4", "b.mp4" };
		go.SetActive(true);
		// With autoPlay set, enabling the object plays every path in array order within 0.2 s.
		Host.RunFor(0.2f);
		Assert.Equal(new[] { "a.mp4", "b.mp4" }, Handheld.PlayedMovies);
	}

	[Fact]
	public void Geometrizer_AddsShapesUnderTheAnamorphosis_MovesTheSelected_AndStopsAtTheMaximum()
	{
		var anamorphosis = new GameObject("anamorphosis").AddComponent<Anamorphosis>();
		anamorphosis.transform.position = new Vector3(0f, 0f, 5f);
		var geometrizer = new GameObject("geometrizer").AddComponent<Geometrizer>();
		geometrizer.m_Anamorphosis = anamorphosis;
		new GameObject("listener").AddComponent<GeometrizerListenerGUI>();
		Host.Frame();

		int added = 0, refused = 0;
		// The guard refuses once the geometrizer reports that the shape maximum is reached.
		System.Func<bool> allowed = () => !geometrizer.isNumberMaxShapeReached();
		geometrizer.AddShape("small_cube", allowed, () => added++, () => refused++);
		var shape = anamorphosis.transform.GetChild(0);
		// A new shape is parented under the anamorphosis, 0.8 in front of it on z (5 + 0.8),
		// scaled to 0.3 and turned 15 and 40 degrees about x and y.
		Assert.Equal(new Vector3(0f, 0f, 5.8f), shape.position);
		Assert.Equal(new Vector3(0.3f, 0.3f, 0.3f), shape.localScale);
		Assert.Equal(new Vector3(15f, 40f, 0f), shape.localEulerAngles);

		geometrizer.SelectShape(shape);
		Input.SetTouches(new Touch { phase = TouchPhase.Moved, deltaPosition = new Vector2(100f, -40f) });
		// The touch delta (100, -40) moves the selected shape 0.005 per pixel in x and y, giving
		// (0.5, -0.2) while z stays at 0.8.
		geometrizer.MoveShape();
		Assert.Equal(new Vector3(0.5f, -0.2f, 0.8f), shape.localPosition);
		Host.Frame(); // the listener moves it once a frame, whatever the GUI events
		Assert.Equal(new Vector3(1f, -0.4f, 0.8f), shape.localPosition);

		// One shape already exists, so of four more calls, three are accepted and the fourth is
		// refused. That makes four shapes, four added callbacks in all, and one refusal.
		for (int i = 0; i < 4; i++) geometrizer.AddShape("sphere", allowed, () => added++, () => refused++);
		Assert.Equal(4, added);
		Assert.Equal(1, refused);
		Assert.Equal(4, geometrizer.numberShape);
		Assert.Equal(4, anamorphosis.transform.childCount);
	}
}
