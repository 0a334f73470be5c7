/*
 * Tests for input and UI components, run against a simulated engine: joystick maps saved to and
 * loaded from JSON, the input manager's joysticks for Unity and XInput pads, tab navigation,
 * orientation-dependent canvas scaling and fonts, the fullscreen toggle, a fill slider and focus
 * scrolling. Each test resets the scene and builds its objects while inactive. It fills private
 * fields through Set before activating them, then drives frames with EngineLoop while setting
 * static Input, Screen and GamePad state. Tests that change that shared state put it back at the
 * end so later tests start from rest.
 */
using System.IO;
using RhoTools.RhoInput;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using XInputDotNetPure;
using Xunit;
using Axis = RhoTools.RhoInput.CJoystick.Axis;

public class InputTests
{
	/// <summary>
	/// Returns a map that has been through a JSON round trip: a map with one entry in each list is
	/// saved to aFile, and a fresh instance loads it. The result is named "Generic pad", has A on
	/// button 1, LeftStickY on axis 1 with multiplier -1, and A named "Cross".
	/// </summary>
	private static CJoystickMap SavedAndLoadedMap(string aFile)
	{
		CJoystickMap tSaved = ScriptableObject.CreateInstance<CJoystickMap>();
		tSaved.mapName = "Generic pad";
		tSaved.buttonList = new[] { new CJoystickMap.AxisAssign { axis = Axis.A, button = 1 } };
		tSaved.axisList = new[] { new CJoystickMap.AxisAssign { axis = Axis.LeftStickY, button = 1 } };
		tSaved.axisMultiplierList = new[] { new CJoystickMap.AxisMultiplier { axis = Axis.LeftStickY, multiplier = -1f } };
		tSaved.namesList = new[] { new CJoystickMap.AxisName { axis = Axis.A, name = "Cross" } };
		tSaved.SaveAsJSON(aFile);
		CJoystickMap tMap = ScriptableObject.CreateInstance<CJoystickMap>();
		tMap.LoadJSON(aFile);
		return tMap;
	}

	[Fact]
	public void JoystickButtonsAndAxesReachTheManagersJoysticksThroughASavedMap()
	{
		TestScene.Reset();
		CInputConfig tConfig = ScriptableObject.CreateInstance<CInputConfig>();
		tConfig.xboxNames = new[] { "Xbox" };
		// The config entry's name is lowercase and shorter than the reported "Generic USB
		// Gamepad", yet the assertion below expects that device to get the saved map.
		tConfig.maps = new[] { new CInputConfig.JoystickMap { names = new[] { "usb gamepad" }, map = SavedAndLoadedMap(Path.Combine(Application.persistentDataPath, "maps", "generic.json")) } };
		tConfig.defaultMap = tConfig.xboxMap = ScriptableObject.CreateInstance<CJoystickMap>();
		Input.SetJoystickNames("Xbox 360 Controller", "Generic USB Gamepad");
		GameObject tGo = TestScene.Inactive("Input");
		CInputManager tManager = tGo.AddComponent<CInputManager>().Set("_inputConfig", tConfig);
		// _joystickNum 1 makes the tester draw the second joystick, whose lines are checked below.
		tGo.AddComponent<CInputTester>().Set("_joystickNum", 1);
		tGo.AddComponent<CRawInputTester>();
		tGo.SetActive(true);
		EngineLoop.Step(1);

		// Joystick2Button1 and Joystick2Axis1 are the second device's button 1 and axis 1, which
		// the map assigns to A and LeftStickY; the -1 multiplier turns 0.75 into -0.75.
		Input.SetKey(KeyCode.Joystick2Button1, true);
		Input.SetAxis("Joystick2Axis1", 0.75f);
		EngineLoop.Step(1);
		// GUI.drawn records labels in drawing order, so only the first six are compared.
		Assert.Equal(new[] { "1", "2", "Unity Input", "Enable XInput", "2: Generic USB Gamepad: Generic pad", "Cross: True" }, GUI.drawn.GetRange(0, 6));
		// The first device, although its name is in xboxNames, yields no joystick at index 0.
		Assert.Null(tManager.GetJoystick(0));
		CJoystick tPad = tManager.GetJoystick(1);
		Assert.Equal("Generic pad", tPad.mapName);
		Assert.True(tPad.GetButton(Axis.A));
		Assert.False(tPad.GetButton(Axis.B));
		Assert.Equal(-0.75f, tPad.GetAxis(Axis.LeftStickY));
		Assert.Equal("Cross", tPad.GetAxisHumanName(Axis.A));

		bool tChanged = false;
		tManager.SetJoystickChangeCallback(() => tChanged = true);
		// With only the generic pad left, the change callback fires and the one joystick reads A
		// from Joystick1Button1, so the still-held Joystick2Button1 no longer presses it.
		Input.SetJoystickNames("Generic USB Gamepad");
		EngineLoop.Step(1);
		Assert.True(tChanged);
		Assert.Single(CInputManager.joysticks);
		Assert.Equal(KeyCode.Joystick1Button1, CInputManager.joysticks[0].GetButtonKey(Axis.A));
		Assert.False(CInputManager.joysticks[0].GetButton(Axis.A));
		// Releasing the keys and axis and clearing all names leaves no input held for later frames
		// and tests.
		Input.SetKey(KeyCode.Joystick2Button1, false);
		Input.SetAxis("Joystick2Axis1", 0f);
		Input.SetJoystickNames();
		// With no joystick left, the raw panel draws frame after frame without one.
		int tThrown = 0;
		// Counts logged exceptions over the two frames; zero is expected.
		Application.LogCallback tLog = (m, t, k) => { if (k == LogType.Exception) tThrown++; };
		Application.logMessageReceived += tLog;
		EngineLoop.Step(2);
		Application.logMessageReceived -= tLog;
		Assert.Equal(0, tThrown);
	}

	// With XInput on, the four XInput pads come first, each read through the shared Xbox map: the second pad,
	// connected, gives its pressed button and stick; the first, not connected, reads at rest.
	[Fact]
	public void AConnectedXInputPadReachesItsJoystickThroughTheXboxMap()
	{
		TestScene.Reset();
		CInputConfig tConfig = ScriptableObject.CreateInstance<CInputConfig>();
		tConfig.defaultMap = tConfig.xboxMap = ScriptableObject.CreateInstance<CJoystickMap>();
		tConfig.xboxMap.buttonList = new[] { new CJoystickMap.AxisAssign { axis = Axis.A, button = 0 }, new CJoystickMap.AxisAssign { axis = Axis.Start, button = 7 } };
		tConfig.xboxMap.axisList = new[] { new CJoystickMap.AxisAssign { axis = Axis.LeftStickX, button = 0 } };
		// Pad two is connected with A pressed and left stick X at 0.5; Start, mapped to button 7,
		// stays released.
		GamePad.SetState(PlayerIndex.Two, new GamePadState { IsConnected = true, Buttons = new GamePadButtons { A = ButtonState.Pressed },
			ThumbSticks = new GamePadThumbSticks { Left = new GamePadThumbSticks.StickValue { X = 0.5f } } });
		GameObject tGo = TestScene.Inactive("Input");
		CInputManager tManager = tGo.AddComponent<CInputManager>().Set("_inputConfig", tConfig);
		tManager.useXInput = true;
		tGo.SetActive(true);
		EngineLoop.Step(2);
		// Clearing the pad after the update still leaves the asserted values, so the joystick
		// keeps what it read during the frame; clearing also frees the shared GamePad state for
		// other tests.
		GamePad.SetState(PlayerIndex.Two, new GamePadState());
		CJoystick tPad = tManager.GetJoystick(1);
		Assert.True(tPad.GetButton(Axis.A));
		Assert.False(tPad.GetButton(Axis.Start));
		Assert.Equal(0.5f, tPad.GetAxis(Axis.LeftStickX));
		Assert.False(tManager.GetJoystick(0).GetButton(Axis.A));
	}

	[Fact]
	public void AMapFileKeepsKnownInputsAndAMissingFileLeavesTheMap()
	{
		TestScene.Reset();
		string tFile = Path.Combine(Application.persistentDataPath, "pad.json");
		CJoystickMap tMap = SavedAndLoadedMap(tFile);
		// The new file names the inputs "Turbo", "3" and "B", but only B survives the load.
		File.WriteAllText(tFile, "{\"name\": \"Other\", \"buttons\": [{\"input\": \"Turbo\", \"button\": 4}, {\"input\": \"3\", \"button\": 5}, {\"input\": \"B\", \"button\": 2}]}");
		tMap.LoadJSON(tFile);
		Assert.Equal("Other", tMap.mapName);
		Assert.Equal(new[] { Axis.B }, tMap.GetButtonList());
		// The file has no axes, and LeftStickY, assigned axis 1 before, now reads -1.
		Assert.Equal(-1, tMap.GetAxis(Axis.LeftStickY));
		// A missing file changes nothing: B keeps button 2 from the last load.
		tMap.LoadJSON(tFile + ".missing");
		Assert.Equal(2, tMap.GetButton(Axis.B));
	}

	[Fact]
	public void TabSelectsTheNextFieldAndShiftTabThePreviousOne()
	{
		TestScene.Reset();
		new GameObject("EventSystem", typeof(EventSystem));
		GameObject tForm = TestScene.Inactive("Form");
		Selectable[] tList = { Scenes.Ui("User", tForm.transform, typeof(InputField)).GetComponent<InputField>(),
			Scenes.Ui("Password", tForm.transform, typeof(InputField)).GetComponent<InputField>(), Scenes.Button("Enter", tForm.transform, null) };
		tForm.AddComponent<CTextInputNav>().Set("_list", tList);
		tForm.SetActive(true);
		string tSeen = "";
		// Tab, Tab, Shift+Tab, Shift+Tab: with nothing selected the first Tab picks User, then
		// Password; Shift+Tab goes back to User and then wraps from the first field to the last,
		// Enter.
		foreach (bool tShift in new[] { false, false, true, true })
		{
			Input.SetKey(KeyCode.LeftShift, tShift);
			Input.SetKey(KeyCode.Tab, true);
			EngineLoop.Step(1);
			Input.SetKey(KeyCode.Tab, false);
			tSeen += EventSystem.current.currentSelectedGameObject.name + " ";
		}
		// Shift is released so later tests see no modifier held.
		Input.SetKey(KeyCode.LeftShift, false);
		Assert.Equal("User Password User Enter ", tSeen);
	}

	[Fact]
	public void AScreenTurnedToPortraitRescalesTheCanvasAndRelaysOutItsTexts()
	{
		TestScene.Reset();
		TestScene.StartApp();
		Screen.width = 1280;
		Screen.height = 720;
		FontData tLandscape = ScriptableObject.CreateInstance<FontData>(), tPortrait = ScriptableObject.CreateInstance<FontData>();
		tLandscape.applyFontSize = tPortrait.applyFontSize = true;
		tLandscape.fontSize = 30;
		tPortrait.fontSize = 20;
		GameObject tCanvas = Scenes.Ui("Canvas", null, typeof(Canvas), typeof(CanvasScaler));
		tCanvas.SetActive(false);
		CCanvasScalerCorrector tCorrector = tCanvas.AddComponent<CCanvasScalerCorrector>();
		Text tText = Scenes.Ui("Title", tCanvas.transform, typeof(Text)).GetComponent<Text>();
		tText.gameObject.AddComponent<OrientationDependentFont>().Set("_landscapeData", tLandscape).Set("_portraitData", tPortrait);
		tCanvas.SetActive(true);
		// StepUntil returns true once the corrector stops adjusting; the landscape font data then
		// sets size 30.
		Assert.True(EngineLoop.StepUntil(() => !tCorrector.Adjusting));
		Assert.Equal(30, tText.fontSize);

		// Turning the screen to portrait makes the corrector start adjusting on the next frame,
		// after which the portrait font size and a 600 by 1200 reference resolution are expected.
		Screen.width = 500;
		Screen.height = 1000;
		EngineLoop.Step(1);
		Assert.True(tCorrector.Adjusting);
		Assert.True(EngineLoop.StepUntil(() => !tCorrector.Adjusting));
		Assert.Equal(20, tText.fontSize);
		CanvasScaler tScaler = tCanvas.GetComponent<CanvasScaler>();
		Assert.Equal(CanvasScaler.ScaleMode.ScaleWithScreenSize, tScaler.uiScaleMode);
		Assert.Equal(new Vector2(600, 1200), tScaler.referenceResolution);
		// The landscape size is restored for later tests.
		Screen.width = 1280;
		Screen.height = 720;
	}

	[Fact]
	public void TheFullscreenToggleShowsTheScreensModeEachTimeItsPanelOpens()
	{
		TestScene.Reset();
		Screen.fullScreen = false;
		GameObject tPanel = Scenes.Ui("OptionsPanel", null);
		Toggle tToggle = Scenes.Ui("Fullscreen", tPanel.transform, typeof(CFullscreenToggle)).GetComponent<Toggle>();
		Assert.False(tToggle.isOn);
		// Turning the toggle on switches the screen to fullscreen.
		tToggle.isOn = true;
		Assert.True(Screen.fullScreen);
		tPanel.SetActive(false);
		// The mode changes while the panel is hidden, and reopening the panel brings the toggle
		// back in line with the screen.
		Screen.fullScreen = false;
		tPanel.SetActive(true);
		Assert.False(tToggle.isOn);
	}

	[Fact]
	public void ARatingSliderFollowsTheMouseOrASingleTouch()
	{
		TestScene.Reset();
		GameObject tCanvas = Scenes.Ui("RatingCanvas", null, typeof(Canvas));
		tCanvas.SetActive(false);
		RectTransform tArea = (RectTransform)Scenes.Ui("FillArea", tCanvas.transform).transform;
		tArea.sizeDelta = new Vector2(400, 40);
		tArea.position = new Vector3(640, 360, 0);
		Image tFill = Scenes.Ui("Fill", tArea, typeof(Image)).GetComponent<Image>();
		FillSlider tSlider = tCanvas.AddComponent<FillSlider>().Set("_fillArea", tArea).Set("_fillImage", tFill).Set("_discrete", true);
		tCanvas.SetActive(true);

		// Across the 400-wide area centred on x 640, x 540 is a quarter of the way in, and the
		// discrete slider reports value 1.
		Input.mousePosition = new Vector3(540, 360, 0);
		Input.SetMouseButton(0, true);
		EngineLoop.Step(1);
		Assert.Equal(1f, tSlider.value);
		Input.SetMouseButton(0, false);
		// A single moving touch at x 780, 0.85 of the way in, snaps the fill down to 0.75.
		Input.touches = new[] { new Touch { position = new Vector2(780, 350), phase = TouchPhase.Moved } };
		EngineLoop.Step(1);
		Assert.Equal(0.75f, tFill.fillAmount);
		// Neither the two-touch frame nor the following ended touch near the left edge moves the
		// value off 3.
		Input.touches = new[] { new Touch { position = new Vector2(450, 350) }, new Touch { position = new Vector2(460, 350) } };
		EngineLoop.Step(1);
		Input.touches = new[] { new Touch { position = new Vector2(450, 350), phase = TouchPhase.Ended } };
		EngineLoop.Step(1);
		Assert.Equal(3f, tSlider.value);
		// Touches are cleared for later tests.
		Input.touches = new Touch[0];
	}

	[Fact]
	public void AFocusedUnitIsScrolledIntoViewUntilTheUserScrolls()
	{
		TestScene.Reset();
		RectTransform tView = (RectTransform)Scenes.Ui("UnitList", null).transform;
		tView.sizeDelta = new Vector2(400, 100);
		RectTransform tContent = (RectTransform)Scenes.Ui("Content", tView).transform;
		tContent.sizeDelta = new Vector2(1600, 100);
		RectTransform tUnit = (RectTransform)Scenes.Ui("Unit5", tContent).transform;
		// The unit sits at x 1400 in content 1600 wide, seen through a view 400 wide, so it starts
		// out of view.
		tUnit.anchoredPosition = new Vector2(1400, 0);
		ScrollRect tScroll = tView.gameObject.AddComponent<ScrollRect>();
		tScroll.content = tContent;
		tScroll.viewport = tView;
		tScroll.vertical = false;
		UIFocusScroll tFocus = tView.gameObject.AddComponent<UIFocusScroll>();
		tFocus.scrollTarget = tScroll;
		tFocus.rectContainer = tContent;
		tFocus.focusSpeed = 10;
		EngineLoop.Step(1);

		tFocus.FocusOnElement(tUnit);
		// After 60 frames at focusSpeed 10 the scroll settles between 0.87 and 0.88.
		EngineLoop.Step(60);
		Assert.InRange(tScroll.horizontalNormalizedPosition, 0.87f, 0.88f);
		// OnScroll stops the focus scroll, so the position set by hand stays at 0.1 over the next
		// five frames.
		tFocus.OnScroll();
		tScroll.horizontalNormalizedPosition = 0.1f;
		EngineLoop.Step(5);
		Assert.Equal(0.1f, tScroll.horizontalNormalizedPosition, 2);

		// In a vertical list, whose position runs from 1 at the top, the unit near the bottom is scrolled to.
		tScroll.vertical = true;
		tView.sizeDelta = new Vector2(100, 400);
		tContent.sizeDelta = new Vector2(100, 1600);
		tUnit.anchoredPosition = new Vector2(0, -1400);
		// A new FocusOnElement call scrolls again after the user has scrolled.
		tFocus.FocusOnElement(tUnit);
		EngineLoop.Step(60);
		Assert.InRange(tScroll.verticalNormalizedPosition, 0.12f, 0.13f);
	}
}
