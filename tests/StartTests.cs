/*
 * Each test starts the game in-process with Play.Start and drives it the way a user would, with
 * Play.Do commands such as waits, clicks at the Settings coordinates above, sent mouse messages
 * and held keys. The tests check what the "screen" and "where" commands print, the static
 * GUISettingss and selector fields, and the car body textures. Paint, Same and Shown read the
 * painted body pixel, compare colours and name the texture a selector shows. Play.Start gives each
 * test a fresh working folder, so saved preferences carry over only when a test passes the same
 * folder again.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

// The start: splash, Settings, navigation, Instructions and About, driven as a user does.
// Settings at 1024x768: islands x 262 (y 219, 249, 279), tracks x 252 (y 339, 369, 399, 429),
// options x 767 (Settings First 219 ... New Island 419), colours y 529 (x 392 + 30 * n),
// bar y 15 (Game 392, Settings 472, Instructions 552, About 632), Windowed Mode 512 753.
public class StartTests {
	/// <summary>
	/// Reads column 0 of the named car's Carroceria body texture; the tests expect row 0 to take
	/// the chosen colour and row 1000 to keep the car's own paint.
	/// </summary>
	static Color Paint(string car, int y) { return ((Texture2D)Commands.Find(car).transform.Find("Carroceria").renderer.material.mainTexture).GetPixel(0, y); }
	/// <summary>
	/// Compares the printed forms with got's alpha replaced by want's, so only red, green and blue
	/// must match to the printed precision.
	/// </summary>
	static void Same(Color want, Color got) { Assert.Equal(want.ToString(), new Color(got.r, got.g, got.b, want.a).ToString()); }
	/// <summary>
	/// Mode and key selectors show state by swapping textures, so the texture name tells normal,
	/// over or active apart.
	/// </summary>
	static string Shown(string name) { return Commands.Find(name).renderer.material.mainTexture.name; }

	[Fact]
	public void SplashOpensSettingsWithEveryControl() {
		Play.Start();
		string screen = Play.Do("wait 3", "screen");
		Assert.Contains("level Settings", screen);
		// With nothing saved, the colour grid ends in OwnPaint and has index 8 selected.
		foreach (string text in new[] { "\"Tropical\"", "\"Off-Road B\"", "\"Settings First\"", "\"New Island\"", "\"Game\"", "\"Settings\" = 0", "\"Instructions\"", "\"About\"", "|OwnPaint\" = 8" })
			Assert.Contains(text, screen);
		foreach (string o in new[] { "ModePractice", "ModeMatch", "ModeOnline", "CarPrevious", "CarNext" }) Assert.Contains("object " + o, screen);
	}

	[Fact]
	public void LaunchRestoresPreferencesAndOpensTheSavedLevel() {
		// The prefs hold ShowSettings 0, so the game skips Settings and loads the saved game's
		// level after the splash; the asserts pin Mode 2 to selectionMode 1 and Game 5 to
		// Mediterranean Off-Road.
		Play.Start(prefs: "ShowSettings i 0;Game i 5;Mode i 2;Car i 3;CounterCourse i 1");
		Assert.Contains("level Splash", Play.Do("wait 0.5", "screen"));
		Assert.Contains("level Mediterranean Off-Road", Play.Do("wait 2", "screen"));
		Assert.Equal(1, GUISettingss.selectionMode);
		Assert.Equal(3, GUISettingss.selectCar);
		Assert.Equal(3, GUISettingss.selectTrack);
	}

	[Fact]
	public void SettingsChoicesPaintTheCarAndSurviveARestart() {
		Play.Start();
		// The folder is kept so that the second Play.Start reads the PlayerPrefs.txt that quit
		// writes.
		string dir = Directory.GetCurrentDirectory();
		Play.Do("wait 3");
		Color own = Paint("Touring", 0);
		// The colour click at x 452 is 392 + 30 * 2, colour 2; CarNext switches the showroom from
		// Muscle to Touring.
		string screen = Play.Do("click 262 249", "click 252 429", "send ModeMatch OnMouseUp", "send CarNext OnMouseUp", "click 452 529", "wait 0.1", "screen");
		Assert.Contains("\"Tropical\" = 0", screen);
		Assert.Contains("\"Off-Road B\" = 0", screen);
		Assert.Contains("OwnPaint\" = 2", screen);
		Assert.True(Commands.Find("Touring").active && !Commands.Find("Muscle").active);
		Same(Scenes.Colors[2], Paint("Touring", 0));
		Same(own, Paint("Touring", 1000));
		// Quit saves the preferences that the restart below must restore.
		Play.Do("quit");
		Play.Start(dir);
		screen = Play.Do("wait 3", "screen");
		Assert.Contains("\"Tropical\" = 0", screen);
		Assert.Contains("\"Off-Road B\" = 0", screen);
		Assert.Contains("object ModeMatch \"ModeMatch.activeText\"", screen);
		Assert.True(Commands.Find("Touring").active);
	}

	[Fact]
	public void BarButtonsLoadTheirLevelsWindowedModeAndQuitSaves() {
		Play.Start();
		// The click turns Settings First off, which quit saves as ShowSettings 0.
		Play.Do("wait 3", "click 767 219");
		// Each pair is a bar x at y 15 and the level it loads; Game loads the current game,
		// Tropical Off-Road.
		foreach (string[] b in new[] { new[] { "552", "Instructions" }, new[] { "632", "About" }, new[] { "472", "Settings" }, new[] { "392", "Tropical Off-Road" } })
			Assert.Contains("level " + b[1], Play.Do("click " + b[0] + " 15", "wait 0.2", "screen"));
		Assert.Contains("screen 800x600 windowed", Play.Do("click 512 753", "screen"));
		// The password is set just before the save to prove it is not written out.
		GUIQuabetix.password = "my secret";
		Play.Do("quit");
		string saved = File.ReadAllText("PlayerPrefs.txt");
		Assert.Contains("ShowSettings\ti\t0", saved);
		Assert.DoesNotContain("my secret", saved);
	}

	[Fact]
	public void InstructionsTextCameraKeysAndScroller() {
		Play.Start();
		Assert.Contains(" is easy and fun. Just select your island,", Play.Do("wait 3", "click 552 15", "wait 0.2", "screen"));
		Transform cam = Commands.Find("MainCamera").transform, target = Commands.Find("CameraTarget").transform;
		// 345 and 340 are -15 and -20 written in the 0 to 360 range.
		Assert.Contains("rotation (20, 20, 0)", Play.Do("hold up", "hold left", "wait 2", "where MainCamera"));
		Assert.Contains("rotation (345, 340, 0)", Play.Do("release up", "release left", "hold down", "hold right", "wait 2", "where MainCamera"));
		Assert.Equal(10f, Vector3.Distance(cam.position, target.position), 3);
		string screen = Play.Do("send KeyC OnMouseEnter", "screen");
		Assert.Contains("object KeyC \"KeyC.overText\"", screen);
		Assert.Contains("KeyDescription \"Letter C: toggles between three different cameras\"", screen);
		// Each scroll click turns the Cylinder 30 degrees about y.
		Assert.Contains("rotation (0, 30, 0)", Play.Do("send ScrollRight OnMouseUp", "wait 1", "where Cylinder"));
		Assert.Contains("rotation (0, 0, 0)", Play.Do("send ScrollLeft OnMouseUp", "wait 1", "where Cylinder"));
		// A click keeps the car index within the cars: Settings then shows a car.
		Assert.DoesNotContain("Exception", Play.Do("send ScrollLeft OnMouseUp", "wait 1", "click 472 15", "wait 0.2"));
		Assert.InRange(GUISettingss.selectCar, 0, GUISettingss.Car.Length - 1);
	}

	[Fact]
	public void AboutShowsTheLiteTextAndOpensItsLinks() {
		Play.Start();
		string screen = Play.Do("wait 3", "click 632 15", "wait 0.1", "screen");
		Assert.Contains(" Lite\" enabled", screen);
		Assert.Contains("\"Version " + PlayIntroSound.gameversion + "\"", screen);
		Assert.Contains("\"If you enjoy this Lite version, please support our efforts by purchasing the full version.\"", screen);
		Assert.DoesNotContain("\"Blog\"", screen);
		// The five links sit 40 pixels apart from y 429, and each click prints one OpenURL line.
		string opened = Play.Do("click 650 429", "click 650 469", "click 650 509", "click 650 549", "click 650 589");
		// The back-reference \1 requires the mail domain to match the domain of the site, licence
		// and support links.
		Assert.Matches(@"^OpenURL: http://[\w.]+/app/[\w-]+/id\d+\?mt=12\|OpenURL: mailto:\w+@([\w.]+)\|OpenURL: http://www\.\1/\|OpenURL: http://www\.\1/License/License\.html\|OpenURL: http://www\.\1/Support/index\.html$",
			string.Join("|", opened.Trim().Split('\n', StringSplitOptions.TrimEntries)));
	}

	// ---- the rules these rest on ----

	[Fact]
	public void SplashDefaultsWhenNothingIsSaved() {
		Play.Start();
		// A short wait is enough for the splash to set the defaults; the lite flag is checked only
		// after a further second.
		Play.Do("wait 0.1");
		// Nothing saved: game 3 (island 1, track 2), Practice, Settings first, music and a new island
		// on; the run is behind the trial check.
		Assert.Equal((1, 2, 0), (GUISettingss.selectIsland, GUISettingss.selectTrack, GUISettingss.selectionMode));
		Assert.True(GUISettingss.showsettings && GUISettingss.music && GUISettingss.newisland && !GUISettingss.proracer && !GUISettingss.noshadows);
		Play.Do("wait 1");
		Assert.True(GUISettingss.lite);
		Assert.False(Convert.ToBoolean(GUIAbout.unlocked));
	}

	[Fact]
	public void SettingsMapIslandAndTrackToTheGameAndGateTheOptions() {
		Play.Start();
		// The expected games fit game = island * 2 + track / 2: island 2 (y 279) with track 1 (y
		// 369) gives 4, and island 0 with track 2 gives 1; track 1 is a B track and turns on
		// counter course.
		Play.Do("wait 3", "click 262 279", "click 252 369", "click 767 419", "click 767 379");
		Assert.Equal(4, GUISettingss.selectionGame);
		Assert.True(GUISettingss.countercourse);
		Assert.True(GUISettingss.newisland);
		Assert.False(GUISettingss.proracer);
		// The click at 767 379 left proracer off in Practice and turns it on here in Match.
		Play.Do("click 262 219", "click 252 399", "click 767 419", "send ModeMatch OnMouseUp", "click 767 379");
		Assert.Equal(1, GUISettingss.selectionGame);
		Assert.False(GUISettingss.countercourse);
		Assert.False(GUISettingss.newisland);
		Assert.True(GUISettingss.proracer);
		// A change of mode restarts the game state; options hidden for an invitation stay as they are.
		GUINavegation.gamestate = "FINISHED";
		GUISettingss.hideoptions = true;
		// With hideoptions set, the New Island click must not change newisland.
		Play.Do("send ModePractice OnMouseUp", "click 767 419", "wait 0.1");
		Assert.Equal("RESTART", GUINavegation.gamestate);
		Assert.False(GUISettingss.newisland);
	}

	[Fact]
	public void ModeSelectorsShowOneSelectionKeepHoverAndIgnoreClicksWhileDisabled() {
		Play.Start();
		// Match is selected and Practice hovered, so three different textures must show at once.
		Play.Do("wait 3", "send ModeMatch OnMouseUp", "send ModePractice OnMouseEnter", "wait 0.1");
		Assert.Equal(("ModePractice.overText", "ModeMatch.activeText", "ModeOnline.normalText"), (Shown("ModePractice"), Shown("ModeMatch"), Shown("ModeOnline")));
		Play.Do("send ModePractice OnMouseExit");
		// While disabled, hover and click on Practice change neither the texture nor
		// selectionMode.
		GUISettingss.disabled = true;
		Play.Do("send ModePractice OnMouseEnter", "send ModePractice OnMouseUp");
		Assert.Equal(1, GUISettingss.selectionMode);
		Assert.Equal("ModePractice.normalText", Shown("ModePractice"));
	}

	[Fact]
	public void ShowroomKeepsEachCarsColourAndOwnPaintRestoresIt() {
		Play.Start();
		Play.Do("wait 3");
		Color own = Paint("Muscle", 0);
		// x 542 is 392 + 30 * 5, colour 5, blue.
		Play.Do("click 542 529", "wait 0.1");
		Same(Color.blue, Paint("Muscle", 0));
		Play.Do("send CarNext OnMouseUp", "wait 0.1");
		// Each car keeps its own colour index: Touring has OwnPaint (8), and going back to Muscle
		// brings back 5.
		Assert.Equal(8, GUISettingss.selectedColor);
		Play.Do("send CarPrevious OnMouseUp", "wait 0.1");
		Assert.Equal(5, GUISettingss.selectedColor);
		Same(Color.blue, Paint("Muscle", 0));
		// x 632 is 392 + 30 * 8, the OwnPaint entry.
		Play.Do("click 632 529", "wait 0.1");
		Same(own, Paint("Muscle", 0));
	}

	[Fact]
	public void BarIsDisabledOnlineAndNetbookWindowModesToggle() {
		Play.Start();
		// In Online mode the bar is disabled, so the About click leaves Settings loaded.
		string screen = Play.Do("wait 3", "send ModeOnline OnMouseUp", "click 632 15", "wait 0.2", "screen");
		Assert.Contains("level Settings", screen);
		Assert.Contains("\"About\" disabled", screen);
		GUISettingss.netbook = true;
		Assert.Contains("screen 600x450 windowed", Play.Do("send ModePractice OnMouseUp", "click 512 753", "screen"));
		// On a netbook, the click at 300 435 switches to 1024x600 full screen.
		Assert.Contains("screen 1024x600 full screen", Play.Do("click 300 435", "screen"));
	}

	[Fact]
	public void InstructionsKeysFakeSelectorsAndCameraAngles() {
		Play.Start();
		Play.Do("wait 3", "click 552 15", "wait 0.1", "send KeyC OnMouseEnter");
		Assert.Equal("KeyC.overTextBorder", Shown("KeyCBorder"));
		Assert.Contains("KeyDescription \"" + Scenes.KeysHint + "\"", Play.Do("send KeyC OnMouseExit", "screen"));
		Assert.Equal("KeyC.normalTextBorder", Shown("KeyCBorder"));
		Play.Do("send FakeMatch OnMouseUp", "wait 0.1");
		// Coming back to Instructions starts the fake selection over (none selected).
		Play.Do("click 632 15", "wait 0.1", "click 552 15", "wait 0.1");
		Assert.Equal((3, "FakeMatch.normalText"), (FakeSelector.selectionMode, Shown("FakeMatch")));
		// One wrap of 360 degrees before the clamp.
		Assert.Equal((10f, -10f, 20f), (InstructionsCameraControl.ClampAngle(370, -15, 20), InstructionsCameraControl.ClampAngle(-370, -15, 20), InstructionsCameraControl.ClampAngle(30, -15, 20)));
	}
}
