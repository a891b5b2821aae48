/*
 * Plays the splash video and its audio, loads saved preferences into the static settings, and sets
 * allchecks after one more second. Update keeps polling until the video and audio have stopped and
 * allchecks is set, then loads either the Settings scene or the scene chosen by the saved game
 * index.
 */
using UnityEngine;
using System.Collections;

// Plays the intro video while the saved settings are loaded, then opens the settings or the chosen game.
[System.Serializable]
public class SplashScreen : MonoBehaviour {

	public MovieTexture MyVideoTexture;
	public bool netbook;
	public bool lite;
	public static bool allchecks;

	public void Start () {
		allchecks = false;
		GUIAbout.macappstore = true;
		StartCoroutine(InitializeGame());
	}

	public IEnumerator InitializeGame () {
		while (Screen.width == 0 || Screen.height == 0) yield return null;

		if (!MyVideoTexture.isPlaying) {
			MyVideoTexture.Play();
			audio.Play();
		}

		GUISettingss.selectionGame = PlayerPrefs.GetInt("Game", 3);
		GUISettingss.selectionMode = PlayerPrefs.GetInt("Mode", 0);
		// A saved mode of 2 is never restored at launch and loads as 1.
		if (GUISettingss.selectionMode == 2) GUISettingss.selectionMode = 1;
		GUISettingss.selectCar = PlayerPrefs.GetInt("Car", 0);
		GUIQuabetix.username = PlayerPrefs.GetString("Username", string.Empty);
		GUIQuabetix.password = PlayerPrefs.GetString("Password", string.Empty);
		GUISettingss.showsettings = PlayerPrefs.GetInt("ShowSettings", 1) == 1;
		GUISettingss.music = PlayerPrefs.GetInt("Music", 1) == 1;
		GUISettingss.newisland = PlayerPrefs.GetInt("Randomizer", 1) == 1;
		GUISettingss.countercourse = PlayerPrefs.GetInt("CounterCourse", 0) == 1;
		GUISettingss.proracer = PlayerPrefs.GetInt("ProRacer", 0) == 1;
		if (netbook)
			GUISettingss.noshadows = PlayerPrefs.GetInt("FasterRender", 1) == 1;
		else
			GUISettingss.noshadows = PlayerPrefs.GetInt("FasterRender", 0) == 1;

		// Integer division already rounds down; for example, the default game 3 gives island 1 and
		// track 3 % 2 * 2 = 2, or 3 with the counter course.
		GUISettingss.selectIsland = Mathf.RoundToInt(GUISettingss.selectionGame / 2);
		int counter = GUISettingss.countercourse ? 1 : 0;
		GUISettingss.selectTrack = GUISettingss.selectionGame % 2 * 2 + counter;
		GUISettingss.netbook = netbook;
		GUISettingss.lite = lite;

		yield return new WaitForSeconds(1);
		GUIAbout.unlocked = !lite;
		allchecks = true;
	}

	public void Update () {
		// This check runs every frame, so a scene load is only requested once the video and audio
		// have ended and the settings are loaded.
		if (!MyVideoTexture.isPlaying && !audio.isPlaying && allchecks) {
			if (GUISettingss.showsettings)
				Application.LoadLevel("Settings");
			else
				Application.LoadLevel(GUISettingss.Game[GUISettingss.selectionGame]);
		}
	}

	public void OnGUI () {
		// Draws the video in a 600 by 400 box centered on the screen.
		GUI.Box(new Rect(Screen.width / 2 - 300, Screen.height / 2 - 200, 600, 400), MyVideoTexture);
	}
}
