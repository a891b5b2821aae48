/*
 * Holds the game setup in static fields that other classes read, and draws the setup screen that
 * edits them while GUINavegation.loading is false. Island and track are each chosen from stacked
 * single-column SelectionGrids, drawn with top, middle and bottom skins and offset so that each
 * stack works as one selector. From these it derives selectionGame and countercourse. The option
 * toggles are greyed out through GUI.enabled, depending on hideoptions, selectionMode and
 * selectIsland. Switching to a mode other than 2 requests a restart, and a download button appears
 * when the published version differs.
 */
using System;
using Boo.Lang;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class GUISettingss : MonoBehaviour
{
	public static int selectionGame;

	public static int selectionMode;

	public static int selectIsland;

	public static int selectTrack;

	public static int selectCar;

	private int prevGame;

	/// <summary>
	/// The mode seen on the previous frame, used to detect a mode change.
	/// </summary>
	private int prevMode;

	public static bool disabled;

	public static bool onlinemode;

	public static bool hideoptions;

	public static float volumeFX = 1f;

	public static float shootline = 0.5f;

	public static string player1 = "Player 1";

	public static string player2 = "Player 2";

	public static string[] Game = new string[6]
	{
		"Randomized On-Road",
		"Randomized Off-Road",
		"Tropical On-Road",
		"Tropical Off-Road",
		"Mediterranean On-Road",
		"Mediterranean Off-Road"
	};

	public static string[] Island = new string[3]
	{
		"Randomized",
		"Tropical",
		"Mediterranean"
	};

	public static string[] Track = new string[4]
	{
		"On-Road A",
		"On-Road B",
		"Off-Road A",
		"Off-Road B"
	};

	public static string[] GameMode = new string[3]
	{
		"Practice",
		"Match",
		"Online"
	};

	public static string[] Car = new string[7]
	{
		"Muscle",
		"Touring",
		"Rally",
		"Exotic",
		"All Terrain",
		"Fantasy",
		"Nissan"
	};

	public GUIStyle colorStyle;

	public Texture2D[] colorsList;
	public static bool showsettings;

	public static bool music;

	public static int myturn = 1;

	public static int selectedColor = 8;

	public GUIStyle titleStyle;

	public static bool sameCar = true;

	public static bool sameIsland;

	public static bool newisland = true;

	public GUISkin quabetixSkin;

	public GUISkin skintop;

	public GUISkin skinmiddle;

	public GUISkin skinbottom;

	public GUISkin skinrest;

	public static bool countercourse;

	public static bool proracer;

	public static bool noshadows;

	public static bool activateProxyUse;

	public static bool proxyUse;

	public static bool netbook;

	public static bool lite;

	public GUISettingss()
	{
	}

	public virtual void OnGUI()
	{
		if (!GUINavegation.loading)
		{
			if (hideoptions)
			{
				GUI.enabled = false;
			}
			prevGame = selectionGame;
			// The island and track column sits 300 pixels left of the screen centre, and the
			// options column sits 200 pixels right of it.
			GUI.Label(checked(new Rect(Screen.width / 2 - 300, Screen.height / 2 - 200, 80, 20)), "Island", titleStyle);
			GUI.skin = skintop;
			// A grid that is not clicked returns the value passed to it, so each grid leaves
			// selectIsland alone unless its own button is pressed. An index outside a grid's range
			// simply shows no highlight there.
			selectIsland = GUI.SelectionGrid(checked(new Rect(Screen.width / 2 - 300, Screen.height / 2 - 180, 100, 30)), selectIsland, new string[1]
			{
				Island[0]
			}, 1);
			GUI.skin = skinmiddle;
			// The offset maps this grid's button to index 1. With selectIsland 2 it is passed 1,
			// returns 1 unclicked and gives 2 again; clicked, it returns 0 and gives 1.
			selectIsland = checked(1 + GUI.SelectionGrid(new Rect(Screen.width / 2 - 300, Screen.height / 2 - 150, 100, 30), selectIsland - 1, new string[1]
			{
				Island[1]
			}, 1));
			GUI.skin = skinbottom;
			selectIsland = checked(2 + GUI.SelectionGrid(new Rect(Screen.width / 2 - 300, Screen.height / 2 - 120, 100, 30), selectIsland - 2, new string[1]
			{
				Island[2]
			}, 1));
			GUI.Label(checked(new Rect(Screen.width / 2 - 300, Screen.height / 2 - 80, 80, 20)), "Track", titleStyle);
			GUI.skin = skintop;
			selectTrack = GUI.SelectionGrid(checked(new Rect(Screen.width / 2 - 300, Screen.height / 2 - 60, 80, 30)), selectTrack, new string[1]
			{
				Track[0]
			}, 1);
			GUI.skin = skinmiddle;
			// This middle grid holds two buttons, On-Road B and Off-Road A, which map to track
			// indices 1 and 2.
			selectTrack = checked(1 + GUI.SelectionGrid(new Rect(Screen.width / 2 - 300, Screen.height / 2 - 30, 80, 60), selectTrack - 1, new string[2]
			{
				Track[1],
				Track[2]
			}, 1));
			GUI.skin = skinbottom;
			selectTrack = checked(3 + GUI.SelectionGrid(new Rect(Screen.width / 2 - 300, Screen.height / 2 + 30, 80, 30), selectTrack - 3, new string[1]
			{
				Track[3]
			}, 1));
			// Each island has an on-road and an off-road game. For example, island 1 with track 2
			// gives 1*2 + 1 = 3, "Tropical Off-Road", and track 1 gives 2, "Tropical On-Road".
			selectionGame = checked(selectIsland * 2 + selectTrack / 2);
			// Both B tracks (indices 1 and 3) run the course in reverse.
			if (selectTrack == 1 || selectTrack == 3)
			{
				countercourse = true;
			}
			else
			{
				countercourse = false;
			}
			GUI.skin = skinrest;
			GUI.Label(checked(new Rect(Screen.width / 2 + 200, Screen.height / 2 - 200, 80, 30)), "Options", titleStyle);
			showsettings = GUI.Toggle(checked(new Rect(Screen.width / 2 + 200, Screen.height / 2 - 180, 110, 30)), showsettings, "Settings First");
			music = GUI.Toggle(checked(new Rect(Screen.width / 2 + 200, Screen.height / 2 - 140, 100, 30)), music, "Play Music");
			noshadows = GUI.Toggle(checked(new Rect(Screen.width / 2 + 200, Screen.height / 2 - 100, 110, 30)), noshadows, "Faster Render");
			// Same Car and Pro Racer can only be edited in mode 1.
			if (selectionMode != 1)
			{
				GUI.enabled = false;
			}
			sameCar = GUI.Toggle(checked(new Rect(Screen.width / 2 + 200, Screen.height / 2 - 60, 100, 30)), sameCar, "Same Car");
			proracer = GUI.Toggle(checked(new Rect(Screen.width / 2 + 200, Screen.height / 2 - 20, 120, 30)), proracer, "Pro Racer");
			// Re-enabling is skipped when hideoptions is set, so that everything stays greyed out.
			if (selectionMode != 1 && !hideoptions)
			{
				GUI.enabled = true;
			}
			// New Island can only be edited while the Randomized island (0) is chosen.
			if (selectIsland != 0)
			{
				GUI.enabled = false;
			}
			newisland = GUI.Toggle(checked(new Rect(Screen.width / 2 + 200, Screen.height / 2 + 20, 100, 30)), newisland, "New Island");
			if (selectIsland != 0 && !hideoptions)
			{
				GUI.enabled = true;
			}
			// The paint of the car: colours 0-7 tint it, the last cell (8) keeps its own paint.
			selectedColor = GUI.SelectionGrid(checked(new Rect(Screen.width / 2 - 135, Screen.height / 2 + 130, 270, 30)), selectedColor, colorsList, 9, colorStyle);
			// The Proxy toggle appears only in mode 2, and only when activateProxyUse allows it.
			if (selectionMode == 2 && activateProxyUse)
			{
				proxyUse = GUI.Toggle(checked(new Rect(Screen.width / 2 + 200, Screen.height / 2 + 60, 100, 30)), proxyUse, "Proxy");
			}
			// GUI.enabled is restored so that GUI drawn after this method is not left greyed out.
			if (hideoptions)
			{
				GUI.enabled = true;
			}
			// Switching into mode 2 never restarts. Because prevMode starts at 0, a first frame in
			// mode 1 also counts as a change.
			if (selectionMode != 2 && selectionMode != prevMode)
			{
				GUINavegation.gamestate = "RESTART";
			}
			prevMode = selectionMode;
			// The notice appears only when the published major version differs from the running
			// one and macappstore is false.
			if (!RuntimeServices.EqualityOperator(PlayIntroSound.publmayorversion, PlayIntroSound.mayorversion) && !RuntimeServices.ToBool(GUIAbout.macappstore))
			{
				UnityRuntimeServices.Invoke(typeof(GUI), "Label", new object[] { new Rect(checked(Screen.width / 2 - 100), Camera.main.pixelRect.height - 75, 350, 50), RuntimeServices.InvokeBinaryOperator("op_Addition", "There is a new game version ", PlayIntroSound.publishedversion) }, typeof(MonoBehaviour));
				string updaterSuffix = string.Empty;
				// On the OS X player the button reads "Download Updater" when gameversion equals
				// previousversion.
				if (Application.platform == RuntimePlatform.OSXPlayer && RuntimeServices.EqualityOperator(PlayIntroSound.gameversion, PlayIntroSound.previousversion))
				{
					updaterSuffix = " Updater";
				}
				if (GUI.Button(checked(new Rect(Screen.width / 2 - 75, Camera.main.pixelRect.height - 50, 150, 30)), RuntimeServices.op_Addition("Download", updaterSuffix)))
				{
					// Opens a download link for the running platform. Platforms other than these
					// three get no link.
					if (Application.platform == RuntimePlatform.OSXDashboardPlayer)
					{
						Application.OpenURL("http://www.racer-downloads.example/IslandRacer/downloads/MacWidget/IslandRacer.wdgt.zip");
					}
					if (Application.platform == RuntimePlatform.OSXPlayer && RuntimeServices.EqualityOperator(PlayIntroSound.gameversion, PlayIntroSound.previousversion))
					{
						Application.OpenURL("http://www.racer-downloads.example/IslandRacer/downloads/MacOSX/IslandRacer.zip");
					}
					if (Application.platform == RuntimePlatform.OSXPlayer && !RuntimeServices.EqualityOperator(PlayIntroSound.gameversion, PlayIntroSound.previousversion))
					{
						Application.OpenURL("http://www.racer-downloads.example/IslandRacer/downloads/MacOSX/IslandRacer.zip");
					}
					if (Application.platform == RuntimePlatform.WindowsPlayer)
					{
						Application.OpenURL("http://www.racer-downloads.example/IslandRacer/downloads/Windows/IslandRacer.zip");
					}
				}
			}
		}
	}

	public virtual void Main()
	{
	}
}
