/*
 * Tests the IMGUI screens by running them through the frame loop and reading back what they drew.
 * Receiver collects the names of messages the screens send; Msg points a SendMessageObject at it,
 * so tests can assert on receiver.got. Clicks and presses are queued with GUIFrame and handled on
 * the next Host.Frame. Drawn and Windows then search the last repaint's drawings by kind and text.
 * Builders such as Text, ClickableHello, Menu and Focus configure components through Make before
 * activation, and touch tests set Input touches frame by frame, with touch y measured up from the
 * screen bottom while drawn rects use y down.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// IMGUI screens, run through the frame loop; clicks are queued with GUIFrame and what the last Repaint drew
// is read back from GUIFrame.Drawn.
public class ImguiTests : EngineTest
{
	/// <summary>
	/// The private methods are reached by name through SendMessage. Each records its own name, so
	/// tests can check both the order and the count of messages.
	/// </summary>
	public class Receiver : MonoBehaviour
	{
		public List<string> got = new List<string>();
		void Hit() { got.Add("Hit"); }
		void Up() { got.Add("Up"); }
		void Open() { got.Add("Open"); }
		void Close() { got.Add("Close"); }
	}

	readonly Receiver receiver;

	/// <summary>
	/// xunit builds a new instance for every test, and the base constructor has already reset the
	/// scene, so every test gets an empty receiver.
	/// </summary>
	public ImguiTests() { receiver = new GameObject("receiver").AddComponent<Receiver>(); }

	SendMessageObject Msg(string message) { return new SendMessageObject { target = receiver.transform, message = message }; }

	/// <summary>
	/// Returns the first drawing that matches both kind and text, or null when nothing matches.
	/// Tests use the null result to show that something is not on screen.
	/// </summary>
	static GUIFrame.Drawing Drawn(string kind, string text)
	{
		return GUIFrame.Drawn.FirstOrDefault(d => d.kind == kind && d.text == text);
	}

	static IEnumerable<GUIFrame.Drawing> Windows { get { return GUIFrame.Drawn.Where(d => d.kind == "Window"); } }

	/// <summary>
	/// The click is given in drawn GUI pixels. One frame is run so that OnGUI handles it and
	/// GUIFrame.Drawn reflects the result.
	/// </summary>
	static void Click(float x, float y)
	{
		GUIFrame.Click(new Vector2(x, y));
		Host.Frame();
	}

	static void ClickText(string text)
	{
		GUIFrame.ClickText(text);
		Host.Frame();
	}

	// Window manager ---------------------------------------------------------------------------------------

	[Fact]
	public void WindowManager_OkWindowIsCentredAndOkClosesItAndRaisesTheEvent()
	{
		var manager = Make<MyGuiWindowManager>();
		int raised = 0;
		manager.onButtonWindowChanged += (sender, e) => raised++;
		// Only a size is given, so the window is centred on the 720x1280 screen: (720 - 400) / 2 =
		// 160 across and (1280 - 150) / 2 = 565 down.
		manager.createMessageWindow(1, new Vector2(400f, 150f), "Title", "Hello", MyGuiWindowManager.WindowType.okBtn);
		Host.Frame();

		Assert.Equal(new Rect(160f, 565f, 400f, 150f), Drawn("Window", "Title").rect);
		Assert.NotNull(Drawn("Label", "Hello"));

		// Ok closes the window and raises onButtonWindowChanged once; nothing is left drawn.
		ClickText("Ok");
		Assert.Equal(1, raised);
		Assert.False(manager.isWindowVisible(1));
		Assert.Empty(Windows);
	}

	[Fact]
	public void WindowManager_YesNoAndOkCancelKeepTheirWindowAndStoreTheAnswer_OneWindowAtATime()
	{
		var manager = Make<MyGuiWindowManager>();
		manager.createMessageWindow(1, new Rect(0f, 0f, 300f, 100f), "First", "a", MyGuiWindowManager.WindowType.YesNoBtn);
		manager.createMessageWindow(2, new Rect(0f, 200f, 300f, 100f), "Second", "b", MyGuiWindowManager.WindowType.OkCancelBtn);
		// Only First is drawn while drawOnlyOneWindow is on, so No goes to it. Unlike Ok, a Yes/No
		// answer leaves the window open and stores the answer for getWindowBtnState.
		ClickText("No");

		Assert.Equal(new[] { "First" }, Windows.Select(w => w.text));
		Assert.Equal(MyGuiWindowManager.WindowBtnState.No, manager.getWindowBtnState(1));

		// Removing window 1 lets window 2 be drawn, and Cancel is stored for it the same way.
		manager.removeWindow(1);
		ClickText("Cancel");
		Assert.Equal(new[] { "Second" }, Windows.Select(w => w.text));
		Assert.Equal(MyGuiWindowManager.WindowBtnState.Cancel, manager.getWindowBtnState(2));

		// With one-at-a-time drawing off, the remaining Second window and the new Third window are
		// both drawn.
		manager.drawOnlyOneWindow = false;
		manager.createMessageWindow(3, new Rect(0f, 400f, 300f, 100f), "Third", "c", MyGuiWindowManager.WindowType.normal);
		Host.Frame();
		Assert.Equal(2, Windows.Count());
	}

	[Fact]
	public void WindowManager_OneFingerDragScrollsOnlyTheWindowUnderIt()
	{
		var manager = Make<MyGuiWindowManager>();
		manager.createMessageWindow(1, new Rect(0f, 0f, 300f, 200f), "Top", "long", MyGuiWindowManager.WindowType.normal);
		Host.Frame();
		float top = Drawn("Label", "long").rect.y;

		// Touch y runs up from the bottom of the screen: y 1200 lies in the window at the top, y 40 far below it.
		foreach (float y in new[] { 1200f, 40f })
		{
			Input.SetTouches(new Touch { position = new Vector2(100f, y) });
			Host.Frame();
			Input.SetTouches(new Touch { position = new Vector2(100f, y + 60f) });
			Host.Frame();
			Input.SetTouches();
			Host.Frame();
			// Moving the finger up 60 scrolls the content up by 60. The second pass starts below
			// the window and must not scroll, so the label stays at the first pass's top - 60.
			Assert.Equal(top - 60f, Drawn("Label", "long").rect.y, 3);
		}
	}

	[Fact]
	public void WindowManager_DragOnAWindowScaledByTheUiManagerScrollsIt()
	{
		// The UI manager scales the window, so touches must be mapped through that scale before
		// the hit test.
		var manager = Make<MyGuiWindowManager>(m => m.uiManager = Make<TelletiaUiManager>());
		manager.createMessageWindow(1, new Rect(400f, 400f, 300f, 200f), "Scaled", "long", MyGuiWindowManager.WindowType.normal);
		Host.Frame();
		float top = Drawn("Label", "long").rect.y;

		// Scaled by 0.7 the window covers screen pixels 281 to 492 across and 281 to 422 down: the finger stays in it.
		Input.SetTouches(new Touch { position = new Vector2(300f, 880f) });
		Host.Frame();
		Input.SetTouches(new Touch { position = new Vector2(300f, 940f) });
		Host.Frame();
		// Only the direction of the scroll is checked here, not its amount.
		Assert.True(Drawn("Label", "long").rect.y < top);
	}

	[Fact]
	public void AndroidExit_EscapeAsksAndNoKeepsTheAppButYesQuits()
	{
		Make<MyGuiWindowManager>();
		var exit = Make<AndroidExitBehaviour>();
		exit.askForConfirmation = true;
		exit.windowTitle = new TextAsset("Quit?");
		exit.textMessage = new TextAsset("Really?");
		Host.Frame();

		// Escape opens the confirmation window. No removes it, and 0.2 s later the app has still
		// not quit.
		Escape();
		Assert.NotNull(Drawn("Window", "Quit?"));
		ClickText("No");
		Assert.Null(Drawn("Window", "Quit?"));
		Host.RunFor(0.2f);
		Assert.False(Application.QuitCalled);

		Escape();
		// Yes quits after a short delay, which is checked after 0.2 s.
		ClickText("Yes");
		Host.RunFor(0.2f);
		Assert.True(Application.QuitCalled);
	}

	static void Escape()
	{
		// The key is held for exactly one frame and then released, so the press counts once.
		Input.SetKey(KeyCode.Escape, true);
		Host.Frame();
		Input.SetKey(KeyCode.Escape, false);
	}

	[Fact]
	public void Updater_SameServedVersionAsksNothing_ANewerOneOnResumeAsksAndYesOpensItsUrl()
	{
		StartService();
		// The served file holds the version on its first line and the page to open on its second.
		File.WriteAllText(Path.Combine(www, "version.txt"), "7\nhttp://store.example/app\n");
		Make<MyGuiWindowManager>();
		var updater = Make<TelletiaUpdater>();
		updater.currentVersion = 7;
		updater.updateUrl = service.Url + "version.txt";
		updater.windowTitle = new TextAsset("Update");
		updater.textMessage = new TextAsset("A new version is out");
		// This is a bounded wait for the check to find that the served 7 equals currentVersion; no
		// window should be open.
		Assert.True(Host.RunUntil(() => Debug.History.Contains("Log: No update found"), 100000));
		Assert.False(MyGuiWindowManager.instance.isAnyWindowVisible());

		File.WriteAllText(Path.Combine(www, "version.txt"), "8\nhttp://store.example/app\n");
		// Resuming from pause runs the check again. The served 8 is now newer, so window 321
		// appears, and one more frame draws its text.
		Host.ApplicationPause(false);
		Assert.True(Host.RunUntil(() => MyGuiWindowManager.instance.isWindowVisible(321), 100000));
		Host.Frame();
		Assert.NotNull(Drawn("Label", "A new version is out"));

		// Yes opens the URL from the file's second line and closes the window.
		ClickText("Yes");
		Assert.Equal(new[] { "http://store.example/app" }, Application.OpenedUrls);
		Assert.False(MyGuiWindowManager.instance.isWindowVisible(321));
	}

	// Text, map, render texture, colour effects -------------------------------------------------------------

	TelletiaGuiText Text(string text)
	{
		// The screen is set to twice the UI manager's 1024x768 reference, so every reference size
		// is drawn doubled.
		Screen.width = 2048;
		Screen.height = 1536;
		return Make<TelletiaGuiText>(gui =>
		{
			gui.Text = new TextAsset(text);
			gui.uiManager = Make<TelletiaUiManager>();
			gui.area.position = new Vector2(10f, 20f);
			gui.area.size = new Vector2(200f, 100f);
		});
	}

	// "Hello" that sends Hit when clicked, after its first frame.
	TelletiaGuiText ClickableHello()
	{
		var text = Text("Hello");
		text.sendMessageOnClick = true;
		text.message = Msg("Hit");
		// One frame is run so the text has been drawn once before a test clicks it.
		Host.Frame();
		return text;
	}

	[Fact]
	public void GuiText_ShowsItsTextAssetScaledByTheUiManager_AndAClickInItSendsTheMessage()
	{
		ClickableHello();

		// Reference 1024x768 on a 2048x1536 screen: everything twice as big.
		Assert.Equal(new Rect(20f, 40f, 400f, 200f), Drawn("Label", "Hello").rect);

		// The click (1000, 1000) falls outside the drawn rect (20, 40, 400, 200), while (100, 100)
		// falls inside it.
		Click(1000f, 1000f);
		Assert.Empty(receiver.got);
		Click(100f, 100f);
		Assert.Equal(new[] { "Hit" }, receiver.got);
	}

	[Fact]
	public void GuiText_HiddenDrawsNothing_AndAClickMeanwhileIsGone()
	{
		var text = ClickableHello();
		// A click made while the text is hidden is dropped: after Show and another frame, nothing
		// has arrived.
		text.Hide();
		Click(100f, 100f);
		Assert.Empty(GUIFrame.Drawn);
		text.Show();
		Host.Frame();
		Assert.Empty(receiver.got);
	}

	[Fact]
	public void GuiText_LongTextScrollsWithAOneFingerDrag()
	{
		// Thirty lines make the label taller than the 200-pixel drawn area, which gives it room to
		// scroll.
		var text = Text(string.Join("\n", Enumerable.Range(1, 30).Select(i => "line " + i)));
		Host.Frame();
		Rect before = GUIFrame.Drawn.Single(d => d.kind == "Label").rect;
		Assert.True(before.height > 200f);

		// Touch y runs up from the bottom of the screen: (100, 1436) is inside the text area at (20, 40, 400, 200).
		Input.SetTouches(new Touch { position = new Vector2(100f, 1436f) });
		Host.Frame();
		Input.SetTouches(new Touch { position = new Vector2(100f, 1466f) });
		Host.Frame();
		Rect after = GUIFrame.Drawn.Single(d => d.kind == "Label").rect;
		// The finger moves 30 pixels up and the label moves 60, twice the finger's move.
		Assert.Equal(before.y - 60f, after.y, 3);
	}

	[Fact]
	public void GuiColorFx_FadesTheTextInAndBlinksIt()
	{
		var text = Text("Hello");
		// FadeIn lasts 0.25 s, and ten frames cover it. The alpha starts under 0.2, never drops
		// from one frame to the next, and ends at 1.
		text.fadeFX.fadeTime = 0.25f;
		text.FadeIn();
		var alphas = new List<float>();
		for (int i = 0; i < 10; i++)
		{
			Host.Frame();
			alphas.Add(Drawn("Label", "Hello").color.a);
		}
		Assert.True(alphas[0] < 0.2f);
		Assert.Equal(1f, alphas.Last());
		Assert.Equal(alphas.OrderBy(a => a), alphas);

		// While blinking, the alpha falls close to 0 within 20 frames and then rises back above
		// 0.95 after its lowest point.
		text.isBlinking = true;
		alphas.Clear();
		for (int i = 0; i < 20; i++)
		{
			Host.Frame();
			alphas.Add(Drawn("Label", "Hello").color.a);
		}
		Assert.True(alphas.Min() < 0.05f);
		int low = alphas.IndexOf(alphas.Min());
		Assert.True(alphas.Skip(low).Max() > 0.95f);
	}

	[Fact]
	public void GuiMap_ClickingAnItemSendsItsMessage_FadeOutHidesTheMapAndItsButtons()
	{
		var map = Make<TelletiaGuiMap>();
		var button = Make<BasicMenuButton>();
		// The control buttons follow the map's fades, as the end of the test checks.
		map.controlButtons = new[] { button };
		map.background = new Texture2D(200, 100);
		map.items = new[] { new TelletiaGuiMapItem { name = "castle", message = Msg("Hit"), position = new Vector2(50f, 50f) } };
		Host.Frame();

		// 200x100 fitted in 720x1280 is scaled by 3.6 and centred at y 460; the 20x20 item is at (50, 50).
		Assert.Equal(new Rect(144f, 604f, 72f, 72f), GUIFrame.Drawn.Single(d => d.kind == "Button" && d.rect.width < 100f).rect);
		// The item is centred on (50, 50), so its 20x20 box starts at (40, 40). Scaled by 3.6 that
		// is 144, and adding the 460 offset gives y 604 with a size of 72. The point (100, 500)
		// misses the box, and (180, 640) hits it.
		Click(100f, 500f);
		Assert.Empty(receiver.got);
		Click(180f, 640f);
		Assert.Equal(new[] { "Hit" }, receiver.got);

		// FadeOut disables the map and its buttons within 1.5 s, and FadeIn enables the buttons
		// again at once.
		map.FadeOut();
		Host.RunFor(1.5f);
		Assert.False(map.enabled);
		Assert.False(button.enabled);
		map.FadeIn();
		Assert.True(button.enabled);
	}

	[Fact]
	public void GuiRenderTexture_FitsTheImageInItsArea_AndOnlyTheImageTakesTheClick()
	{
		var view = Make<TelletiaGuiRenderTexture>();
		view.image = new RenderTexture(400, 200, 0);
		view.area.size = new Vector2(200f, 200f);
		view.sendMessageOnClick = true;
		view.message = Msg("Hit");
		Host.Frame();

		// The 400x200 image keeps its 2:1 ratio inside the 200x200 area, so it is drawn 200x100
		// and centred (200 - 100) / 2 = 50 down.
		Assert.Equal(new Rect(0f, 50f, 200f, 100f), view.imageScreenRectangle);
		Assert.Same(view.image, GUIFrame.Drawn.Single(d => d.kind == "Texture").texture);
		// The point (100, 20) lies in the area but above the image, so it sends nothing.
		Click(100f, 20f);
		Assert.Empty(receiver.got);
		Click(100f, 100f);
		Assert.Equal(new[] { "Hit" }, receiver.got);
	}

	[Fact]
	public void GuiText_NativeResolutionDrawsInScreenPixels_AutoFitTakesTheScaledScreenWidth()
	{
		var text = Text("Hello");
		Screen.width = 2048;
		Screen.height = 1024;
		text.useNativeResolutionTextRendering = true;
		text.autoFitWidth = true;
		Host.Frame();

		// Scale is min(2048/1024, 1024/768) = 1.33: the UI screen is 1536 wide, drawn at 2048 pixels.
		Assert.Equal(1536f, text.area.size.x, 3);
		Rect label = Drawn("Label", "Hello").rect;
		// The label is drawn at 1536 * 4/3 = 2048 pixels wide, and its y is the area's 20 scaled
		// by 4/3.
		Assert.Equal(2048f, label.width, 2);
		Assert.Equal(20f * 4f / 3f, label.y, 3);
	}

	// Menu ---------------------------------------------------------------------------------------------------

	MainMenuSimple Menu(params string[] items)
	{
		var menu = Make<MainMenuSimple>();
		menu.guiSkin = new GUISkin();
		menu.menuSize = new Vector2(100f, 50f);
		menu.itemSize = new Vector2(100f, 40f);
		menu.onOpenMenuMessage = Msg("Open");
		menu.onCloseMenuMessage = Msg("Close");
		// Each item fades in and out over 0.5 s, so a one-second run always leaves it fully shown
		// or fully gone.
		menu.verticalItems = items.Select(i => new MainMenuItem
		{
			name = i, itemContent = new GUIContent(i), message = Msg("Hit"), fadeInTime = 0.5f, fadeOutTime = 0.5f
		}).ToArray();
		Host.Frame();
		return menu;
	}

	[Fact]
	public void MainMenu_ToggleOpensTheMenuAndAFullyShownItemSendsItsMessage()
	{
		var menu = Menu("Map");
		// While closed, only the toggle is drawn, labelled Set On.
		Assert.NotNull(Drawn("Toggle", "Set On"));
		Assert.Null(Drawn("Toggle", "Map"));

		// A click inside the 100x50 toggle opens the menu and sends Open. A click on Map while its
		// fade-in is still running is ignored.
		Click(50f, 25f);
		Assert.True(menu.IsOpened());
		Assert.Equal(new[] { "Open" }, receiver.got);
		ClickText("Map");
		Assert.Equal(new[] { "Open" }, receiver.got);

		// After 1 s the item is fully shown, so the click sends Hit and sets lastClickedItem.
		Host.RunFor(1f);
		ClickText("Map");
		Assert.Equal(new[] { "Open", "Hit" }, receiver.got);
		Assert.Equal("Map", menu.lastClickedItem.name);

		// Clicking the toggle again closes the menu. Once the fade ends, Close has been sent and
		// the item is no longer drawn.
		Click(50f, 25f);
		Host.RunFor(1f);
		Assert.Equal("Close", receiver.got.Last());
		Assert.Null(Drawn("Toggle", "Map"));
	}

	[Fact]
	public void MainMenu_VerticalMaxStepsByItemHeight()
	{
		var menu = Menu("a", "b");
		// 130 is the menu height of 50 plus two item heights of 40.
		Assert.Equal(new Vector2(0f, 130f), menu.GetVerticalMax());
	}

	[Fact]
	public void MainMenu_ImmediateOpenOrCloseStopsTheFadeGoingTheOtherWay()
	{
		var menu = Menu("Map");
		// A fade-in is started and then cut by an immediate close. When the menu is opened again
		// later, the item must end up drawn, so the cut fade did not carry on or fight the new
		// one.
		menu.OpenMenu(false);
		menu.CloseMenu(true);
		Host.Run(3);
		menu.OpenMenu(false);
		Host.RunFor(1f);
		Assert.NotNull(Drawn("Toggle", "Map"));

		// This mirrors the case above: an immediate open must stop the closing fade, so a later
		// close ends with the item gone.
		menu.CloseMenu(false);
		menu.OpenMenu(true);
		Host.Run(3);
		menu.CloseMenu(false);
		Host.RunFor(1f);
		Assert.Null(Drawn("Toggle", "Map"));
	}

	// Arrows, camera focus, point of interest -----------------------------------------------------------------

	[Fact]
	public void ScreenArrows_HeldArrowSendsItsMessagesAndItsAxisGrowsWithTime_DisabledArrowDoesNothing()
	{
		var arrows = Make<ScreenArrowsGui>();
		arrows.aera.size = new Vector2(300f, 300f);
		arrows.referenceTime = 1f;
		arrows.messagesUpArrow = new[] { Msg("Up") };

		// (150, 50) lies in the top middle of the 300x300 area, on the up arrow.
		GUIFrame.Press(new Vector2(150f, 50f));
		Host.Run(15);
		// Held for 15 frames, the axis reaches half the reference time, and one Up is sent per
		// frame.
		Assert.Equal(0.5f, arrows.Axis.y, 3);
		Assert.Equal(15, receiver.got.Count);

		GUIFrame.Release();
		Host.Frame();
		Assert.Equal(Vector2.zero, arrows.Axis);
		int sent = receiver.got.Count;

		// A disabled arrow ignores the press entirely: the axis stays zero and no message is sent.
		arrows.setArrow(ScreenArrowsGui.ScreenArrows.up, false);
		GUIFrame.Press(new Vector2(150f, 50f));
		Host.Run(5);
		Assert.Equal(Vector2.zero, arrows.Axis);
		Assert.Equal(sent, receiver.got.Count);
	}

	CameraFocusBehaviour Focus()
	{
		var focus = Make<CameraFocusBehaviour>();
		focus.focusTexture = new Texture2D(4, 4);
		focus.flashOnTexture = new Texture2D(4, 4);
		focus.flashOffTexture = new Texture2D(4, 4);
		return focus;
	}

	static void Tap(int taps)
	{
		// A single began touch at the screen centre for one frame; the touches are then cleared so
		// the next frame sees none.
		Input.SetTouches(new Touch { tapCount = taps, phase = TouchPhase.Began, position = new Vector2(360f, 640f) });
		Host.Frame();
		Input.SetTouches();
	}

	[Fact]
	public void CameraFocus_DoubleTapTurnsTheTorchOnAndShowsItsIconCentred()
	{
		var focus = Focus();
		Host.RunFor(0.6f);
		// Focus is set 0.6 s after start.
		Assert.Equal(CameraDevice.FocusMode.FOCUS_MODE_NORMAL, CameraDevice.Instance.CurrentFocusMode);

		// A double tap toggles the torch. Its icon is a 300x300 square centred on the screen at
		// (210, 490), and it disappears within 3 s.
		Tap(2);
		Assert.True(CameraDevice.Instance.TorchOn);
		Host.Run(5);
		var icon = GUIFrame.Drawn.Single(d => d.kind == "Texture");
		Assert.Same(focus.flashOnTexture, icon.texture);
		Assert.Equal(new Rect(210f, 490f, 300f, 300f), icon.rect);
		Host.RunFor(3f);
		Assert.Empty(GUIFrame.Drawn);

		Tap(2);
		Assert.False(CameraDevice.Instance.TorchOn);
	}

	[Fact]
	public void CameraFocus_UnsupportedModeFallsBackToTriggerFocusOnASingleTap()
	{
		// With continuous auto removed from the supported modes, the requested mode falls back to
		// trigger auto. A single tap then shows the focus texture.
		CameraDevice.Instance.SupportedFocusModes.Remove(CameraDevice.FocusMode.FOCUS_MODE_CONTINUOUSAUTO);
		var focus = Focus();
		focus.focusMode = CameraDevice.FocusMode.FOCUS_MODE_CONTINUOUSAUTO;
		Host.RunFor(0.6f);
		Assert.Equal(CameraDevice.FocusMode.FOCUS_MODE_TRIGGERAUTO, CameraDevice.Instance.CurrentFocusMode);

		Tap(1);
		Host.RunFor(0.4f);
		Assert.Same(focus.focusTexture, GUIFrame.Drawn.Single(d => d.kind == "Texture").texture);
	}

	[Fact]
	public void Poi_ShowLoadsTexturesFromResourcesAndItsCloseButtonHidesIt()
	{
		string folder = Path.Combine(DataRoot, "Resources", "poi");
		Directory.CreateDirectory(folder);
		var png = new byte[33];
		new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R', 0, 0, 0, 64, 0, 0, 0, 32 }.CopyTo(png, 0);
		// The file is named like the shader of the target's material, and it is read from the
		// Resources folder under the data root.
		File.WriteAllBytes(Path.Combine(folder, "wall.png"), png);

		var target = new GameObject("target").AddComponent<MeshRenderer>();
		target.materials = new[] { new Material(Shader.Find("wall")) };
		var camera360 = new GameObject("camera360").AddComponent<Camera>();
		camera360.gameObject.SetActive(false);
		var poi = Make<PoiBehaviour>();
		poi.camera360 = camera360;
		poi.target = target.transform;
		poi.useResourceLoad = true;
		poi.resourcePath = "poi";
		poi.ShowHideButton = true;
		poi.buttonContent = new GUIContent("Close");
		Host.Frame();

		// ShowPoi turns camera360 on, puts the loaded texture on the target's material and draws a
		// 100x100 Close button at the origin.
		poi.ShowPoi();
		Host.Run(5);
		Assert.True(camera360.gameObject.activeSelf);
		Assert.Equal(64, target.materials[0].mainTexture.width);
		Assert.Equal(new Rect(0f, 0f, 100f, 100f), Drawn("Button", "Close").rect);

		// Clicking the button hides the view: isOn is cleared, the camera goes off, the texture is
		// removed and the button is no longer drawn.
		Click(50f, 50f);
		Host.Run(3);
		Assert.False(poi.isOn);
		Assert.False(camera360.gameObject.activeSelf);
		Assert.Null(target.materials[0].mainTexture);
		Assert.Null(Drawn("Button", "Close"));
	}

	// Debug panels and the geometry listener ------------------------------------------------------------------

	[Fact]
	public void GeometrizerListener_SelectsTheShapeUnderTheMouse_AndShowsAnErrorWindowPastTheMaximum()
	{
		var geometrizer = Make<Geometrizer>();
		geometrizer.m_Anamorphosis = Make<Anamorphosis>();
		Make<MyGuiWindowManager>();
		var listener = Make<GeometrizerListenerGUI>();
		listener.m_CameraForRayCast = Make<Camera>();
		Host.Frame();

		listener.AddShape("cube");
		// With the mouse at the screen centre, pressing the button selects the shape the camera's
		// ray hits, and releasing it clears the selection.
		Input.mousePosition = new Vector3(360f, 640f, 0f);
		Input.SetMouseButton(0, true);
		Host.Frame();
		Assert.True(geometrizer.hasShapeSelected);
		Input.SetMouseButton(0, false);
		Host.Frame();
		Assert.False(geometrizer.hasShapeSelected);

		// The maximum is four shapes, so the extra add opens the Error window through the window
		// manager.
		for (int i = 0; i < 4; i++)
			listener.AddShape("sphere");
		Host.Frame();
		Assert.Equal(4, geometrizer.numberShape);
		Assert.NotNull(Drawn("Window", "Error"));
		Assert.NotNull(Drawn("Label", "EPIC FAIL !"));
	}

	[Fact]
	public void InertialDebugPanel_ShowsTheModeAndItsButtonsChangeIt()
	{
		var imu = Make<InertialMouvementUnit>();
		imu.showDebugInfo = true;
		Host.Frame();
		// The default mode is RAW_MAGNETOMETER, which switches the compass on; the label fills
		// 500x600 from the origin.
		Assert.Equal(new Rect(0f, 0f, 500f, 600f), Drawn("Label", "Current Mode :RAW_MAGNETOMETER").rect);
		Assert.True(Input.compass.enabled);

		// Choosing None stores NONE and switches the compass off.
		ClickText("None");
		Assert.Equal(InertialMouvementUnit.gyroCorrectionType.NONE, imu.gCorrection);
		Assert.False(Input.compass.enabled);
		Assert.NotNull(Drawn("Label", "Current Mode :NONE"));
	}

	[Fact]
	public void GpsDebugLabel_ShowsTheFixOnceTheServiceRuns()
	{
		var gps = Make<BrarilixGps>();
		gps.showDebugInfo = true;
		gps.area.position = new Vector2(5f, 5f);
		Host.Frame();
		// Before the location service runs, the label shows the not-OK state at the area's
		// position with a 100x100 size.
		Assert.Equal(new Rect(5f, 5f, 100f, 100f), Drawn("Label", "GPS state   not OK : ").rect);

		// Once the service is started and a fix is set, the label shows the latitude and
		// longitude.
		Input.location.Start();
		Input.location.SetFix(48.5f, 2.25f, 30f, 5f, 8f);
		Host.Frame();
		Assert.Contains("Latitude 48.5 : Longitude 2.25", GUIFrame.Drawn.Single(d => d.kind == "Label").text);
	}
}
