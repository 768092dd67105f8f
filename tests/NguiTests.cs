/*
 * Drives NGUI screens and two skate games by building their object trees by hand, then using
 * Host's frames, timed runs and sent messages. Go can create objects inactive, so components are
 * wired before Unity runs their Awake and OnEnable on activation, and several tests rely on this.
 * The Near helpers compare floats, positions and colours within 0.01. SkateScene builds the
 * augmented reality game for four tests. A tracking marker sends found and lost messages to the
 * game, an intro hands over to a pause countdown, and a speed bar, trick zones and a trick button
 * feed the score and the final page.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// NGUI screens and the skate game, run through the frame loop as a scene would run them.
public class NguiTests : EngineTest
{
	/// <summary>
	/// An inactive object defers Awake and OnEnable of components added to it until
	/// SetActive(true), so fields set in between are seen at start.
	/// </summary>
	static GameObject Go(string name, Transform parent = null, bool active = true)
	{
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.parent = parent;
		go.SetActive(active);
		return go;
	}

	static T Add<T>(string name, Transform parent = null) where T : Component { return Go(name, parent).AddComponent<T>(); }

	static Transform At(string name, float x, float y)
	{
		Transform t = Go(name).transform;
		t.position = new Vector3(x, y, 0f);
		return t;
	}

	/// <summary>
	/// The 0.01 tolerance absorbs float error from tweens and layout.
	/// </summary>
	static void Near(float expected, float actual) { Assert.InRange(actual, expected - 0.01f, expected + 0.01f); }

	static void Near(Vector3 expected, Vector3 actual) { Assert.True(Vector3.Distance(expected, actual) < 0.01f, expected + " != " + actual); }

	/// <summary>
	/// Compares only r, g and b; alpha is ignored.
	/// </summary>
	static void Near(Color e, Color a) { Near(new Vector3(e.r, e.g, e.b), new Vector3(a.r, a.g, a.b)); }

	// ---- Jobs -------------------------------------------------------------------------------

	[Fact]
	public void LoadingGuiShowsTheBarOfItsTypeAndHidesThePanel()
	{
		// Normal type shows the bar and the percent label and hides the wheel, and a percent above
		// 1 is clamped to a bar value of 1. UndeterminedNative needs a frame to show the device
		// activity indicator and hide the bar. HideLoading hides the panel and the indicator.
		GameObject go = Go("Loading", null, false);
		LoadingGui gui = go.AddComponent<LoadingGui>();
		gui.panelPage = Add<UIPanel>("Panel");
		gui.wheelSprite = Add<UISprite>("Wheel");
		gui.progressBar = Add<UIProgressBar>("Bar");
		gui.loadInfoLabel = Add<UILabel>("Info");
		gui.displayPercentLabel = Add<UILabel>("Percent");
		gui.loadingInfo = "Loading models";
		gui.LoadingBarType = LoadingGui.LoadingGuiType.Normal;
		go.SetActive(true);

		Assert.True(gui.progressBar.gameObject.activeSelf);
		Assert.True(gui.displayPercentLabel.gameObject.activeSelf);
		Assert.False(gui.wheelSprite.gameObject.activeSelf);
		Assert.Equal("Loading models", gui.loadInfoLabel.text);
		gui.LoadingPercent = 1.5f;
		Assert.Equal(1f, gui.progressBar.value);

		gui.LoadingBarType = LoadingGui.LoadingGuiType.UndeterminedNative;
		Host.Frame();
		Assert.True(Handheld.ActivityIndicatorShown);
		Assert.False(gui.progressBar.gameObject.activeSelf);

		gui.HideLoading();
		Assert.False(gui.panelPage.gameObject.activeSelf);
		Assert.False(Handheld.ActivityIndicatorShown);
	}

	/// <summary>
	/// The tree is built inactive. The button prefab has a child label whose text is what a click
	/// reports to the answer callback.
	/// </summary>
	NguiDialogManager Dialogs()
	{
		GameObject root = Go("Dialogs", null, false);
		NguiDialogManager m = root.AddComponent<NguiDialogManager>();
		m.panel = Add<UIPanel>("Panel");
		m.title = Add<UILabel>("Title", m.panel.transform);
		m.textContent = Add<UILabel>("Text", m.panel.transform);
		m.buttonGrid = Add<UIGrid>("Grid", m.panel.transform);
		UIButton prefab = Add<UIButton>("ButtonPrefab");
		Add<UILabel>("Label", prefab.transform);
		m.buttonPrefabs = prefab.gameObject;
		return m;
	}

	/// <summary>
	/// The YES and NO buttons are laid out along the grid, the second one cell width to the right.
	/// Clicking it passes its label "No" to the callback, and the panel hides on the next frame
	/// because no dialog is left.
	/// </summary>
	[Fact]
	public void DialogButtonLabelReachesOnResponseAndThePanelHidesWhenNoneIsLeft()
	{
		NguiDialogManager m = Dialogs();
		string answer = null;
		m.CreateDialog("Quit", "Leave the game?", r => answer = r, m.YES, m.NO);
		m.gameObject.SetActive(true);
		Host.Frame();

		Assert.True(m.panel.gameObject.activeSelf);
		Assert.Equal("Quit", m.title.text);
		Assert.Equal("Leave the game?", m.textContent.text);
		UIButton[] buttons = m.buttonGrid.GetComponentsInChildren<UIButton>();
		Assert.Equal(2, buttons.Length);
		Near(new Vector3(m.buttonGrid.cellWidth, 0f, 0f), buttons[1].transform.localPosition);

		buttons[1].SendMessage("OnClick");
		Assert.Equal("No", answer);
		Host.Frame();
		Assert.False(m.panel.gameObject.activeSelf);
	}

	/// <summary>
	/// Activation closes the menu at once, and the object turns itself off. Opening tweens from the
	/// close point to the open point. At 0.2 s the x lies between the two and the backdrop alpha is
	/// partway to its 0.6. At the end the menu sits under the open point with the alpha restored.
	/// Closing puts it under the close point and hides it and its backdrop.
	/// </summary>
	[Fact]
	public void MenuSideTweenSlidesOpenAndClosedWithItsBackdrop()
	{
		Transform open = At("Open", 0f, 0f), close = At("Close", -300f, 0f);
		GameObject go = Go("Menu", null, false);
		MenuSideTween menu = go.AddComponent<MenuSideTween>();
		menu.openTarget = open;
		menu.closeTarget = close;
		menu.menuBackground = Add<UIWidget>("Backdrop");
		menu.menuBackground.alpha = 0.6f;
		go.SetActive(true);
		Assert.False(go.activeSelf);

		menu.OpenWithAnimation();
		Host.RunFor(0.2f);
		Assert.InRange(go.transform.position.x, -250f, -50f);
		Assert.InRange(menu.menuBackground.alpha, 0.1f, 0.5f);
		Host.RunFor(0.3f);
		Assert.Equal(MenuSideTween.MenuSideState.Opened, menu.State);
		Near(open.position, go.transform.position);
		Assert.Same(open, go.transform.parent);
		Near(0.6f, menu.menuBackground.alpha);

		menu.CloseWithAnimation();
		Host.RunFor(0.5f);
		Assert.Equal(MenuSideTween.MenuSideState.Closed, menu.State);
		Assert.False(go.activeSelf);
		Assert.False(menu.menuBackground.gameObject.activeSelf);
		Assert.Same(close, go.transform.parent);
	}

	/// <summary>
	/// While UIInput.selection holds an input the form moves to FocusPosition (y 200), and clearing
	/// it moves the form back.
	/// </summary>
	[Fact]
	public void UiInputFocusMovesTheFormWhileAnInputIsSelected()
	{
		GameObject go = Go("Focus", null, false);
		UiInputFocus focus = go.AddComponent<UiInputFocus>();
		focus.Target = At("Form", 0f, 0f);
		focus.FocusPosition = At("Up", 0f, 200f);
		focus.UnFocusPosition = At("Down", 0f, 0f);
		go.SetActive(true);

		UIInput.selection = Add<UIInput>("Login");
		Host.RunFor(0.2f);
		Near(200f, focus.Target.position.y);
		UIInput.selection = null;
		Host.RunFor(0.2f);
		Near(0f, focus.Target.position.y);
	}

	/// <summary>
	/// Width follows the parent plus the offset: 300 - 10 gives 290. After switching to Vertical,
	/// height 80 gives 70 and the width keeps its last value.
	/// </summary>
	[Fact]
	public void MimicParentSizeFollowsTheParentWidthWithItsOffset()
	{
		UIWidget parent = Add<UIWidget>("Parent");
		GameObject child = Go("Child", parent.transform, false);
		MimicParentSize mimic = child.AddComponent<MimicParentSize>();
		mimic.offset = -10;
		child.SetActive(true);
		parent.width = 300;
		Assert.Equal(290, child.GetComponent<UIWidget>().width);

		mimic.type = MimicParentSize.mimicType.Vertical;
		parent.height = 80;
		Assert.Equal(70, child.GetComponent<UIWidget>().height);
		Assert.Equal(290, child.GetComponent<UIWidget>().width);
	}

	/// <summary>
	/// By default the texture is sized 200 by 200, the smaller side of the 400 by 200 parent.
	/// FillParent takes the larger side instead: at width 600 both sides become 600.
	/// </summary>
	[Fact]
	public void UiTextureRatioFitsOrFillsTheParent()
	{
		UIWidget parent = Add<UIWidget>("Frame");
		parent.SetDimensions(400, 200);
		UiTextureRatio ratio = Add<UiTextureRatio>("Picture", parent.transform);
		UITexture tex = ratio.GetComponent<UITexture>();
		Host.Frame();
		Assert.Equal(200, tex.width);
		Assert.Equal(200, tex.height);

		ratio.aspect = UiTextureRatio.TextureAspectRatio.FillParent;
		parent.width = 600;
		Assert.Equal(600, tex.width);
		Assert.Equal(600, tex.height);
	}

	/// <summary>
	/// position is in texture pixels with a bottom-left pivot. The local position is that pixel
	/// scaled to the widget, measured from its centre. For 256,128 on a 1024 by 512 texture shown
	/// at 400 by 200: 256/1024*400 - 200 = -100 and 128/512*200 - 100 = -50. At 800 by 400 the same
	/// pixel lands at -200,-100, and SetToCurrent turns that back into 256,128.
	/// </summary>
	[Fact]
	public void UiMapItemSitsOnItsMapPixelCapturesItBackAndReportsClicks()
	{
		UITexture map = Add<UITexture>("Map");
		map.SetDimensions(400, 200);
		map.mainTexture = new Texture2D(1024, 512);
		UiMapItem item = Go("Shop", map.transform).AddComponent<UIWidget>().gameObject.AddComponent<UiMapItem>();
		item.pivot = UiMapItem.pivotPoint.bottomLeft;
		item.position = new Vector2(256f, 128f);
		string clicked = null;
		item.onClickDelegate = n => clicked = n;
		Host.Frame();
		Near(new Vector3(-100f, -50f, 0f), item.transform.localPosition);

		map.SetDimensions(800, 400);
		Host.Frame();
		Near(new Vector3(-200f, -100f, 0f), item.transform.localPosition);
		item.SetToCurrent();
		Near(new Vector3(256f, 128f, 0f), item.position);
		item.SendMessage("OnClick");
		Assert.Equal("Shop", clicked);
	}

	/// <summary>
	/// A click turns the toggle on, tweens the targets to the pressed colour and runs doOnClick
	/// once. A second click, with the pointer no longer hovering, tweens them back to white.
	/// </summary>
	[Fact]
	public void ToogleColorTweensItsTargetsWithTheToggle()
	{
		UISprite bg = Add<UISprite>("Background");
		ToogleColor tc = Add<ToogleColor>("Option");
		tc.tweenTargets = new[] { bg.gameObject };
		int clicks = 0;
		tc.doOnClick = new[] { new EventDelegate(() => clicks++) };
		Host.Frame();

		tc.SendMessage("OnClick");
		Host.RunFor(0.3f);
		Assert.True(tc.GetComponent<UIToggle>().value);
		Near(tc.pressed, bg.color);
		Assert.Equal(1, clicks);

		tc.SendMessage("OnClick");
		tc.SendMessage("OnHover", false);
		Host.RunFor(0.3f);
		Assert.False(tc.GetComponent<UIToggle>().value);
		Near(Color.white, bg.color);
	}

	/// <summary>
	/// After a frame the sprite's fill amount equals the progress bar value.
	/// </summary>
	[Fact]
	public void UISliderFillCopiesTheBarIntoTheSprite()
	{
		UISliderFill fill = Add<UISliderFill>("Bar");
		fill.sprite = Add<UISprite>("Fill");
		fill.GetComponent<UIProgressBar>().value = 0.25f;
		Host.Frame();
		Assert.Equal(0.25f, fill.sprite.fillAmount);
	}

	/// <summary>
	/// Enabling the object puts its local position back to zero.
	/// </summary>
	[Fact]
	public void ResetScrollViewScrollsBackOnEnable()
	{
		ResetScrollView reset = Add<ResetScrollView>("Scores");
		reset.transform.localPosition = new Vector3(0f, 350f, 0f);
		reset.gameObject.SetActive(false);
		reset.gameObject.SetActive(true);
		Near(Vector3.zero, reset.transform.localPosition);
	}

	/// <summary>
	/// On the default platform the Android text is used; after switching to IPhonePlayer, a call to
	/// LoadTextAsset reloads the label.
	/// </summary>
	[Fact]
	public void UiTextAssetPutsItsPlatformsTextIntoItsLabel()
	{
		GameObject go = Go("Terms", null, false);
		go.AddComponent<UILabel>();
		UiTextAsset terms = go.AddComponent<UiTextAsset>();
		terms.txt_Android = new TextAsset("Terms of use");
		terms.txt_iOS = new TextAsset("iOS terms");
		go.SetActive(true);
		Assert.Equal("Terms of use", go.GetComponent<UILabel>().text);
		Application.platform = RuntimePlatform.IPhonePlayer;
		terms.LoadTextAsset();
		Assert.Equal("iOS terms", go.GetComponent<UILabel>().text);
	}

	[Fact]
	public void UiButtonWebLinkOpensItsUrlOnClick()
	{
		UiButtonWebLink link = Add<UiButtonWebLink>("Site");
		link.url = "http://www.example.com/";
		link.SendMessage("OnClick");
		Assert.Equal(new[] { "http://www.example.com/" }, Application.OpenedUrls);
	}

	/// <summary>
	/// Score screen kept inactive until wired: the label at y 300, a parent for popups, the player
	/// point that popups start from, and a label prefab for them.
	/// </summary>
	ScoreManager Scores()
	{
		GameObject go = Go("Score", null, false);
		ScoreManager s = go.AddComponent<ScoreManager>();
		s._scoreUI = Add<UILabel>("ScoreLabel");
		s._scoreUI.transform.position = new Vector3(0f, 300f, 0f);
		s.parentScore = Go("Popups").transform;
		s.fromTarget = At("Player", 0f, -100f);
		s.plusScorePrefab = Add<UILabel>("PlusPrefab").gameObject;
		go.SetActive(true);
		return s;
	}

	/// <summary>
	/// The label is written on enable: 0 takes the singular POINT and 12 the plural, and a new
	/// score shows only after the page is enabled again.
	/// </summary>
	[Fact]
	public void CopyScoreWritesTheScoreWithItsSuffix()
	{
		ScoreManager s = Scores();
		GameObject page = Go("Page", null, false);
		UILabel label = page.AddComponent<CopyScore>().GetComponent<UILabel>();
		page.SetActive(true);
		Assert.Equal("0 POINT !", label.text);
		s.Score = 12;
		page.SetActive(false);
		page.SetActive(true);
		Assert.Equal("12 POINTS !", label.text);
	}

	/// <summary>
	/// Add(50, "Combo") puts a popup reading "+50" and the reason under parentScore at the player
	/// point, and the counter climbs over frames, between 1 and 49 after one. After 3.1 s the
	/// counter reads 50, and the popup has flown to the score label and faded out. A second later
	/// it is destroyed, which Unity's overloaded == reports as null. Sharing replaces %%% with the
	/// score.
	/// </summary>
	[Fact]
	public void ScoreManagerCountsShowsThePopupAndSharesTheScore()
	{
		ScoreManager s = Scores();
		s.shareMsgFacebook = new TextAsset("I scored %%% points");
		s.shareMsgTwitter = new TextAsset("%%% points!");
		s.FbShare = Add<FaceBookShare>("Facebook");
		s.TwShare = Add<TwitterShare>("Twitter");

		s.Add(50, "Combo");
		UILabel popup = s.parentScore.GetComponentInChildren<UILabel>();
		Assert.Equal("+50\nCombo", popup.text);
		Near(s.fromTarget.position, popup.transform.position);
		Host.Frame();
		Assert.InRange(int.Parse(s._scoreUI.text), 1, 49);

		Host.RunFor(3.1f);
		Assert.Equal("50", s._scoreUI.text);
		Near(s._scoreUI.transform.position, popup.transform.position);
		Near(0f, popup.alpha);
		Host.RunFor(1f);
		Assert.True(popup == null);

		s.ShareFacebook();
		s.ShareTwitter();
		Assert.Equal(new[] { "I scored 50 points" }, s.FbShare.shared);
		Assert.Equal(new[] { "50 points!" }, s.TwShare.shared);
	}

	/// <summary>
	/// ShowBonusLabel is reached through the shared instance. The label spawned under parentScore
	/// reaches tweenTarget in about a second and is destroyed a second later.
	/// </summary>
	[Fact]
	public void ScoreLabelManagerFliesTheBonusLabelAndRemovesIt()
	{
		GameObject go = Go("Bonus", null, false);
		ScoreLabelManager m = go.AddComponent<ScoreLabelManager>();
		m.parentScore = At("From", 0f, 0f);
		m.tweenTarget = At("To", 100f, 50f);
		m.scoreInfoPrefab = Add<UILabel>("BonusPrefab").gameObject;
		go.SetActive(true);

		TelletiaManagerTemplate<ScoreLabelManager>.instance.ShowBonusLabel("x2");
		UILabel label = m.parentScore.GetComponentInChildren<UILabel>();
		Assert.Equal("x2", label.text);
		Host.RunFor(1.05f);
		Near(m.tweenTarget.position, label.transform.position);
		Host.RunFor(1f);
		Assert.True(label == null);
	}

	// ---- The AR skate game ------------------------------------------------------------------

	class Skate
	{
		/// <summary>
		/// References the skate tests read back once SkateScene has built and activated the scene.
		/// </summary>
		public PELSADEX_GameBehaviour_ART game;
		public TrackableBehaviour marker;
		public Animator player, intro;
		public PELSADEX_GameTrigger leftZone, midZone;
		public TrickButton trick;
		public AudioSource music, fx;
		public UILabel finalScore;
	}

	/// <summary>
	/// A one-minute mono clip at 44100 Hz, named so the tests can tell which track or effect is
	/// set.
	/// </summary>
	static AudioClip Clip(string name) { return AudioClip.Create(name, 44100 * 60, 1, 44100, false, false); }

	/// <summary>
	/// Wires the whole scene under an inactive root and activates it once at the end, so every
	/// component starts with its references set. gameTime 3 and speedButtonIncrement 0.5 set the
	/// timings the tests use.
	/// </summary>
	static Skate SkateScene()
	{
		Skate s = new Skate();
		GameObject root = Go("Scene", null, false);
		Transform r = root.transform;
		s.game = Go("Game", r).AddComponent<PELSADEX_GameBehaviour_ART>();
		PELSADEX_GameBehaviour_ART g = s.game;
		g.gameTime = 3f;
		g.speedButtonIncrement = 0.5f;
		g.halfPipeRoot = Go("HalfPipe", r);
		g.playerRoot = Go("PlayerRoot", r);
		g.introRoot = Go("IntroRoot", r);
		s.player = g.playerAnimator = Go("Player", g.playerRoot.transform).AddComponent<Animator>();
		s.player.gameObject.AddComponent<EventAnimator>().m_GameBehaviour = g;
		s.intro = g.introAnimator = Go("Intro", g.introRoot.transform).AddComponent<Animator>();
		s.intro.gameObject.AddComponent<IntroController>().gameplay = g;
		g.gameTimer = Go("GameTimer", r).AddComponent<GuiTimerBehaviour>();
		g.pauseTimer = Go("PauseTimer", r).AddComponent<GuiTimerBehaviour>();
		g.speedBar = Go("SpeedBar", r).AddComponent<UIProgressBar>();

		g.tricksBehaviour = Go("Tricks", r).AddComponent<TricksBehaviour>();
		g.tricksBehaviour.m_GameBehaviour = g;
		g.tricksBehaviour.targetPlayer = s.player;
		// 180_Front has no points set and Kickflip is worth 30; the tricks test depends on these
		// values.
		g.tricksBehaviour.tricks.Add(new TricksItem { animationName = "180_Front", m_s_TricksName = "180", effects = new PlayerEffect[0] });
		g.tricksBehaviour.tricks.Add(new TricksItem { animationName = "Kickflip", m_i_TricksPoint = 30, m_s_TricksName = "Kickflip", effects = new PlayerEffect[0] });

		// The left zone changes state on enter and on exit, the mid zone only on enter. Both
		// colliders go into m_Trigger, which is no longer a trigger once the game has ended.
		s.leftZone = Go("LeftZone", g.halfPipeRoot.transform).AddComponent<PELSADEX_GameTrigger>();
		s.leftZone.onTriggerEnterState = PELSADEX_GameBehaviour_ART.PELSADEX_GameState.TricksTriggerLeftZone;
		s.leftZone.changeGameStateOnTriggerExit = true;
		s.leftZone.onTriggerExitState = PELSADEX_GameBehaviour_ART.PELSADEX_GameState.TricksTriggerLeftZoneExit;
		s.midZone = Go("MidZone", g.halfPipeRoot.transform).AddComponent<PELSADEX_GameTrigger>();
		s.midZone.onTriggerEnterState = PELSADEX_GameBehaviour_ART.PELSADEX_GameState.MidPipeZone;
		g.m_Trigger = new[] { s.leftZone.gameObject.AddComponent<BoxCollider>(), s.midZone.gameObject.AddComponent<BoxCollider>() };
		foreach (PELSADEX_GameTrigger t in new[] { s.leftZone, s.midZone }) t.game = g;

		g.scorePage = Go("ScorePage", r).AddComponent<UIPanel>();
		g.scorePage.gameObject.AddComponent<TweenAlpha>().enabled = false;
		// CopyScore writes on enable, so the final label shows the score when the page is
		// activated.
		s.finalScore = Go("Final", g.scorePage.transform).AddComponent<CopyScore>().GetComponent<UILabel>();
		g.scorePage.gameObject.SetActive(false);

		s.trick = Go("TrickButton", r).AddComponent<TrickButton>();
		s.trick.trickName = "Kickflip";
		s.trick.gamePlay = g;
		s.trick.speedBar = g.speedBar;

		MusicManager music = Go("Music", r).AddComponent<MusicManager>();
		music.clips.Add(Clip("ComeLoveMe"));
		music.clips.Add(Clip("WorkingFullTime"));
		SoundFxManager fx = Go("Fx", r).AddComponent<SoundFxManager>();
		FxGroup bonus = new FxGroup { groupName = "Bonus" };
		bonus.clips.Add(Clip("Bonus1"));
		fx.Groups.Add(bonus);

		ScoreManager score = Go("Score", r).AddComponent<ScoreManager>();
		score.parentScore = Go("Popups", r).transform;
		score.fromTarget = s.player.transform;
		score.plusScorePrefab = Add<UILabel>("PlusPrefab").gameObject;

		s.marker = Go("Marker", r).AddComponent<TrackableBehaviour>();
		TrackableEventMessageHandler handler = s.marker.gameObject.AddComponent<TrackableEventMessageHandler>();
		// Both targets are the game: a found marker sends OnTrackingFound and ResumeGame, and a
		// lost one sends PauseGame twice.
		handler.targetsList = new[]
		{
			new TargetMessageList { target = g.transform, foundMessage = "OnTrackingFound", lostMessage = "PauseGame" },
			new TargetMessageList { target = g.transform, foundMessage = "ResumeGame", lostMessage = "PauseGame" },
		};

		root.SetActive(true);
		// The music manager holds two AudioSources. The intro track is checked on index 1, and the
		// game test later finds the second track on index 0.
		s.music = music.GetComponents<AudioSource>()[1];
		s.fx = fx.GetComponent<AudioSource>();
		return s;
	}

	/// <summary>
	/// Runs one round. Before tracking only the intro shows and the trick button is off. Tracking
	/// starts the intro animation and the first track. OnIntroDone shows the half pipe and a 5 s
	/// pause countdown, after which the second track plays.
	/// </summary>
	[Fact]
	public void SkateGameRunsFromTrackingThroughATrickToTheScorePage()
	{
		Skate s = SkateScene();
		PELSADEX_GameBehaviour_ART g = s.game;
		Host.RunFor(1.1f);
		Assert.False(g.halfPipeRoot.activeSelf);
		Assert.True(g.introRoot.activeSelf);
		Assert.False(s.trick.GetComponent<UIButton>().isEnabled);

		s.marker.OnTrackerUpdate(TrackableBehaviour.Status.TRACKED);
		Assert.True(s.intro.GetBool("Start"));
		Assert.Equal("ComeLoveMe", s.music.clip.name);

		s.intro.SendMessage("OnIntroDone");
		Assert.True(g.halfPipeRoot.activeSelf);
		Assert.False(g.introRoot.activeSelf);
		Assert.True(g.pauseTimer.gameObject.activeSelf);
		s.player.Play("Depart_Left");
		Host.RunFor(5.1f);
		Assert.False(g.pauseTimer.gameObject.activeSelf);
		Assert.Equal("WorkingFullTime", s.music.GetComponents<AudioSource>()[0].clip.name);

		// Holding the speed button for 1 s fills the bar to about 0.5, and the player's animator
		// speed becomes 1 plus the bar times animatorSpeedScale; a nonzero bar enables the trick
		// button.
		g.OnSpeedButtonPressed();
		Host.RunFor(1f);
		g.OnSpeedButtonReleased();
		Assert.InRange(g.speedBar.value, 0.45f, 0.55f);
		Near(1f + g.speedBar.value * g.animatorSpeedScale, s.player.speed);
		Assert.True(s.trick.GetComponent<UIButton>().isEnabled);

		// Entering the left zone, clicking the trick and leaving the zone plays Kickflip, adds its
		// 30 points, plays the bonus effect and empties the bar.
		Collider board = s.player.gameObject.AddComponent<BoxCollider>();
		s.leftZone.SendMessage("OnTriggerEnter", board);
		s.trick.SendMessage("OnClick");
		s.leftZone.SendMessage("OnTriggerExit", board);
		Assert.True(s.player.GetBool("Kickflip"));
		Assert.Equal(30, ScoreManager.instance.Score);
		Assert.True(s.fx.isPlaying);
		Assert.InRange(g.speedBar.value, 0f, 0.01f);

		// 2.2 s more ends the 3 s game. The score page shows 30 and the zone colliders stop being
		// triggers. The player animator stays on through Line_Left2Right and is off after
		// Line_Right2Left.
		Host.RunFor(2.2f);
		Assert.True(g.scorePage.gameObject.activeSelf);
		Assert.Equal("30 POINTS !", s.finalScore.text);
		Assert.False(g.m_Trigger[0].isTrigger);
		s.player.Play("Line_Left2Right");
		Host.Run(2);
		Assert.True(s.player.enabled);
		s.player.Play("Line_Right2Left");
		Host.Run(2);
		Assert.False(s.player.enabled);
		Assert.Equal("Line_Left2Right", g.m_s_LastLineName);
	}

	/// <summary>
	/// The button follows the bar: disabled at 0 and enabled at 0.5. Clicked while the game is in
	/// the left zone state, it sets Kickflip as the current trick.
	/// </summary>
	[Fact]
	public void TrickButtonFollowsTheSpeedBarAndAsksForItsTrickInAZone()
	{
		Skate s = SkateScene();
		UIButton btn = s.trick.GetComponent<UIButton>();
		Host.RunFor(0.2f);
		Assert.False(btn.isEnabled);
		Assert.Equal(UIButtonColor.State.Disabled, btn.state);
		s.game.speedBar.value = 0.5f;
		Host.RunFor(0.2f);
		Assert.True(btn.isEnabled);

		s.game.State = PELSADEX_GameBehaviour_ART.PELSADEX_GameState.TricksTriggerLeftZone;
		s.trick.SendMessage("OnClick");
		Assert.Equal("Kickflip", s.game.tricksBehaviour.CurrentTricks.animationName);
	}

	// ---- The half-pipe game -----------------------------------------------------------------

	static SplinesBezierBehaviour Curve(string name, Transform parent, float y)
	{
		// Builds a four-point curve at height y, with points on the corners of a 10 by 10 square,
		// plus the target it moves. The object stays inactive until the points exist.
		GameObject go = Go(name, parent, false);
		SplinesBezierBehaviour c = go.AddComponent<SplinesBezierBehaviour>();
		c.target = Go(name + "Target", parent).transform;
		c.pointsParent = Go(name + "Points", parent).transform;
		float[] xs = { 0f, 10f, 10f, 0f };
		float[] zs = { 0f, 0f, 10f, 10f };
		for (int i = 0; i < 4; i++) Go("P" + i, c.pointsParent).transform.position = new Vector3(xs[i], y, zs[i]);
		go.SetActive(true);
		return c;
	}

	/// <summary>
	/// A detected marker starts the pause countdown. Depart is set after 5 s and cleared within 0.8
	/// s, as the countdown hides. The target then follows curveLinear at its Ratio, and the player
	/// copies the target. A speed click gives 10 points and a bar of 0.05. After the score page
	/// shows, the curve keeps moving until Ratio is about 0.5 and stays there for ten more frames.
	/// </summary>
	[Fact]
	public void HalfPipeGameRunsFromTrackingAlongItsSplineToTheScorePage()
	{
		GameObject root = Go("Scene", null, false);
		Transform r = root.transform;
		PELSADEX_GameBehaviour g = Go("Game", r).AddComponent<PELSADEX_GameBehaviour>();
		g.gameTime = 2f;
		g.curveHigh = Curve("High", r, 2f);
		g.curveLow = Curve("Low", r, 1f);
		g.curveLinear = Curve("Linear", r, 0f);
		g.playerAnimator = Go("Player", r).AddComponent<Animator>();
		g.lerpBehaviours = Go("Lerp", r).AddComponent<CurveLerpBehaviour>();
		g.lerpBehaviours.targetTransform = g.playerAnimator.transform;
		g.lerpBehaviours.lerpTime = 0.1f;
		g.gameTimer = Go("GameTimer", r).AddComponent<GuiTimerBehaviour>();
		g.pauseTimer = Go("PauseTimer", r).AddComponent<GuiTimerBehaviour>();
		g.speedBar = Go("SpeedBar", r).AddComponent<UIProgressBar>();
		g.tricksBehaviour = Go("Tricks", r).AddComponent<TricksBehaviour>();
		g.scorePage = Go("ScorePage", r).AddComponent<UIPanel>();
		g.scorePage.gameObject.SetActive(false);
		ScoreManager score = Go("Score", r).AddComponent<ScoreManager>();
		score.parentScore = r;
		score.fromTarget = g.playerAnimator.transform;
		score.plusScorePrefab = Add<UILabel>("PlusPrefab").gameObject;
		TrackableBehaviour marker = Go("Marker", r).AddComponent<TrackableBehaviour>();
		marker.gameObject.AddComponent<TrackableEventMessageHandler>().targetsList = new[] { new TargetMessageList { target = g.transform, foundMessage = "OnTrackingFound" } };
		root.SetActive(true);
		Host.Frame();

		marker.OnTrackerUpdate(TrackableBehaviour.Status.DETECTED);
		Assert.True(g.pauseTimer.gameObject.activeSelf);
		Host.RunFor(5.1f);
		Assert.True(g.playerAnimator.GetBool("Depart"));
		Host.RunFor(0.8f);
		Assert.False(g.playerAnimator.GetBool("Depart"));
		Assert.False(g.pauseTimer.gameObject.activeSelf);

		Host.RunFor(0.5f);
		Assert.True(g.curveLinear.Ratio > 0f);
		Near(g.curveLinear.GetPoint(g.curveLinear.Ratio), g.curveLinear.target.position);
		Near(g.curveLinear.target.position, g.playerAnimator.transform.position);
		g.OnSpeedButtonClicked();
		Assert.Equal(10, ScoreManager.instance.Score);
		Near(0.05f, g.speedBar.value);

		Assert.True(Host.RunUntil(() => g.scorePage.gameObject.activeSelf, 100));
		Assert.True(Host.RunUntil(() => g.curveLinear.Ratio >= 0.48f, 300));
		float stopped = g.curveLinear.Ratio;
		Host.Run(10);
		Assert.InRange(stopped, 0.48f, 0.52f);
		Assert.Equal(stopped, g.curveLinear.Ratio);
	}

	// ---- Rules, branches and error paths ----------------------------------------------------

	[Fact]
	public void DialogsQueuedBeforeInitShowInTurnAndTheCloseButtonAnswersWithItsLabel()
	{
		// The first dialog is queued before the manager is active, and a second one waits behind
		// it. The close button answers with its label X and brings up the next dialog. That
		// dialog's Ok button answers "Ok", and with the queue empty the panel hides.
		NguiDialogManager m = Dialogs();
		m.buttonClose = Add<UIButton>("Close");
		Add<UILabel>("X", m.buttonClose.transform).text = "X";
		List<string> answers = new List<string>();
		m.CreateDialog("One", "first", answers.Add, m.OK);
		m.gameObject.SetActive(true);
		Host.Frame();
		m.CreateDialog("Two", "second", answers.Add, m.OK);
		Host.Frame();
		Assert.Equal("One", m.title.text);

		m.buttonClose.SendMessage("OnClick");
		Host.Frame();
		Assert.Equal("Two", m.title.text);
		Assert.True(m.panel.gameObject.activeSelf);
		m.buttonGrid.GetComponentInChildren<UIButton>().SendMessage("OnClick");
		Host.Frame();
		Assert.Equal(new[] { "X", "Ok" }, answers);
		Assert.False(m.panel.gameObject.activeSelf);
	}

	/// <summary>
	/// Writes a Localization.csv into the Resources folder under DataRoot. YES stays the plain key
	/// until useLocalization is on and then reads Oui, while CANCEL, which has no row, stays
	/// Cancel.
	/// </summary>
	[Fact]
	public void DialogButtonsAreLocalizedWhenAskedAndAMissingKeyStaysAsIs()
	{
		System.IO.Directory.CreateDirectory(System.IO.Path.Combine(DataRoot, "Resources"));
		System.IO.File.WriteAllText(System.IO.Path.Combine(DataRoot, "Resources", "Localization.csv"), "KEY,Francais\nYes,Oui\nNo,Non\n");
		NguiDialogManager m = Dialogs();
		Assert.Equal("Yes", m.YES);
		m.useLocalization = true;
		Assert.Equal("Oui", m.YES);
		Assert.Equal("Cancel", m.CANCEL);
	}

	/// <summary>
	/// After about half a second of play the marker is lost: the player stops, and for 5 s neither
	/// the game clock nor the bar moves. Finding it again restarts the pause countdown without the
	/// intro. After that the player resumes, the bar drops below its paused value, and 2.6 s covers
	/// the rest of the 3 s game.
	/// </summary>
	[Fact]
	public void LosingTheMarkerPausesTheSkateGameAndFindingItRestartsThePauseTimer()
	{
		Skate s = SkateScene();
		PELSADEX_GameBehaviour_ART g = s.game;
		Host.RunFor(1.1f);
		s.marker.OnTrackerUpdate(TrackableBehaviour.Status.TRACKED);
		s.intro.SendMessage("OnIntroDone");
		Host.RunFor(5.1f);
		g.OnSpeedButtonPressed();
		Host.RunFor(0.5f);
		g.OnSpeedButtonReleased();
		float bar = g.speedBar.value;

		s.marker.OnTrackerUpdate(TrackableBehaviour.Status.NOT_FOUND);
		Assert.False(s.player.enabled);
		Host.RunFor(5f);
		Assert.False(g.scorePage.gameObject.activeSelf);
		Assert.Equal(bar, g.speedBar.value);

		s.marker.OnTrackerUpdate(TrackableBehaviour.Status.TRACKED);
		Assert.True(g.pauseTimer.gameObject.activeSelf);
		Assert.False(g.introRoot.activeSelf);
		Host.RunFor(5.1f);
		Assert.True(s.player.enabled);
		Assert.True(g.speedBar.value < bar);
		Host.RunFor(2.6f);
		Assert.True(g.scorePage.gameObject.activeSelf);
	}

	/// <summary>
	/// With speed 0.5 the shown counter closes half the gap each frame, rounded up: 0 to 50, then
	/// 75, then 75 + 12.5 rounded up to 88. A negative score is reset to 0 on the next frame, and
	/// the counter settles at 0.
	/// </summary>
	[Fact]
	public void ScoreCounterClosesItsShareOfTheGapRoundedUpAndANegativeScoreResets()
	{
		ScoreManager s = Scores();
		s.speed = 0.5f;
		s.Add(100);
		List<string> shown = new List<string>();
		for (int i = 0; i < 3; i++)
		{
			Host.Frame();
			shown.Add(s._scoreUI.text);
		}
		Assert.Equal(new[] { "50", "75", "88" }, shown);

		s.Score = -5;
		Host.Frame();
		Assert.Equal(0, s.Score);
		Host.Run(10);
		Assert.Equal("0", s._scoreUI.text);
	}

	/// <summary>
	/// PlayTricks is ignored while choice is off and for an unknown name; once a trick is chosen,
	/// later choices are ignored. StartTricks with no choice plays the default 180_Front, leaves
	/// the bar and the score as they were, and turns choice off. With defaultTrick2 set to Kickflip
	/// and the bar at 0.31, StartTricks plays Kickflip instead, worth 30 points, again without
	/// taking from the bar.
	/// </summary>
	[Fact]
	public void TricksFirstChoiceWinsAndWithoutOneTheDefaultTrickPlaysFree()
	{
		Skate s = SkateScene();
		TricksBehaviour t = s.game.tricksBehaviour;
		Host.Frame();
		s.game.speedBar.value = 0.3f;

		t.PlayTricks("Kickflip");
		Assert.Null(t.CurrentTricks);
		t.m_b_TrickChoiceActive = true;
		t.PlayTricks("Unknown");
		Assert.Null(t.CurrentTricks);
		t.PlayTricks("Kickflip");
		t.PlayTricks("180_Front");
		Assert.Equal("Kickflip", t.CurrentTricks.animationName);
		t.ResetCurrentTricks();

		t.StartTricks();
		Assert.Equal("180_Front", t.CurrentTricks.animationName);
		Assert.True(s.player.GetBool("180_Front"));
		Assert.Equal(0.3f, s.game.speedBar.value);
		Assert.Equal(0, ScoreManager.instance.Score);
		Assert.False(t.m_b_TrickChoiceActive);

		s.game.defaultTrick2 = "Kickflip";
		s.game.speedBar.value = 0.31f;
		t.ResetCurrentTricks();
		t.StartTricks();
		Assert.True(s.player.GetBool("Kickflip"));
		Assert.False(s.player.GetBool("180_Front"));
		Assert.Equal(0.31f, s.game.speedBar.value);
		Assert.Equal(30, ScoreManager.instance.Score);
	}

	/// <summary>
	/// Toggling during a close turns it around from where it is: a frame later x is still near the
	/// close point at -300. CloseImmediate then jumps straight to the close point.
	/// </summary>
	[Fact]
	public void MenuToggledWhileClosingOpensFromTheClosePoseAndClosedAtOnceGoesToIt()
	{
		Transform open = At("Open", 0f, 0f), close = At("Close", -300f, 0f);
		GameObject go = Go("Menu", null, false);
		MenuSideTween menu = go.AddComponent<MenuSideTween>();
		menu.openTarget = open;
		menu.closeTarget = close;
		go.SetActive(true);
		// Puts the menu under the open point without a tween.
		menu.OpenImmediate();
		Assert.Same(open, go.transform.parent);

		menu.CloseWithAnimation();
		Host.RunFor(0.2f);
		menu.ToggleWithAnimation();
		Assert.Equal(MenuSideTween.MenuSideState.Opening, menu.State);
		Host.Frame();
		Assert.InRange(go.transform.position.x, -300f, -250f);
		Host.RunFor(0.5f);
		Assert.Equal(MenuSideTween.MenuSideState.Opened, menu.State);
		Assert.True(go.activeSelf);

		menu.CloseImmediate();
		Near(close.position, go.transform.position);
	}
}
