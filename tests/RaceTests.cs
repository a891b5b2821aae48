using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// The offline race on the levels the host builds: Settings, New Game, then the cars are moved
// through the checkpoints as the README shows.
public class RaceTests {
	// Settings clicks: the island (Randomized 219, Tropical 249), the track (On-Road A 339, B 369), then
	// the mode and New Game.
	internal static string NewGame(int island = 249, int track = 339, string mode = "Practice", params string[] before) {
		Play.Start();
		Play.Do("wait 3", "click 262 " + island, "click 252 " + track, "send Mode" + mode + " OnMouseUp");
		Play.Do(before);
		return Play.Do("click 390 15", "wait 0.5");
	}

	internal static string Move(string car, int cp) { Vector3 p = Commands.Find("CP" + cp).transform.position; return Play.Do($"move {car} {p.x} {p.y} {p.z}"); }
	static string Text(string name) { return Commands.Find(name).guiText.text; }
	static Transform T(string name) { return Commands.Find(name).transform; }

	[Fact]
	public void PracticeLapCountsCheckpointsAndRates() {
		NewGame();
		Assert.Equal(T("Spawn").position, T("Car").position);
		string counts = "";
		for (int i = 0; i < 30; i++) { string c = Text("Counter"); if (c != "" && !counts.EndsWith(c + " ")) counts += c + " "; Play.Do("wait 0.2"); }
		Assert.Equal("3 2 1 GO ", counts);
		Move("Car", 0);
		Play.Do("wait 2.5");
		Assert.Matches(@"Lap Time\n00:02:\d", Text("Timer"));
		Move("Car", 2);
		Play.Do("wait 0.1");
		Assert.Equal("\nCheckpoints\n1 / 6", Text("Position"));
		for (int i = 1; i < 6; i++) Move("Car", i);
		Play.Do("wait 0.1");
		Assert.Equal("\nCheckpoints\n6 / 6", Text("Position"));
		Assert.Equal("Professional\nRacer", Text("FinishText"));
	}

	[Fact]
	public void MatchRivalBesideCarOnRadarWinsFirst() {
		NewGame(mode: "Match");
		Assert.Equal(4f, Vector3.Distance(T("Car").position, T("CarAI").position), 3);
		string screen = Play.Do("wait 3", "screen");
		Assert.Contains("gui DrawTexture [0,668,100,100] \"Radar\"", screen);
		Assert.Contains("\"RadarPoint\"", screen);
		for (int i = 0; i < 6; i++) Move("CarAI", i);
		Play.Do("wait 0.1");
		Assert.StartsWith("2Nd Place", Text("Position"));
		for (int i = 0; i < 6; i++) Move("Car", i);
		Play.Do("wait 0.1");
		Assert.Equal("2Nd Place\n\nCheckpoints\n6 / 6", Text("Position"));
		Assert.Equal("Sorry\nYou lost the race", Text("FinishText"));
	}

	// A checkpoint counts only in order (the B track runs CP5 down to CP0); on a level count the car that
	// got there first keeps the place.
	[Fact]
	public void CheckpointOrderAndPlace() {
		NewGame(mode: "Match");
		Play.Do("wait 5");
		Move("Car", 1); Move("Car", 0); Move("CarAI", 0);
		Assert.Equal((1, 1, "1St"), (CheckPointsControl.currentnumber, CheckPointsControl.opponentnumber, CheckPointsControl.myposition));
		Move("CarAI", 1); Move("CarAI", 2);
		Assert.Equal("2Nd", CheckPointsControl.myposition);
		Move("Car", 2); Move("Car", 1); Move("Car", 2);
		Assert.Equal((3, "2Nd"), (CheckPointsControl.currentnumber, CheckPointsControl.myposition));
		Move("Car", 3); Move("Car", 4); Move("Car", 5);
		Play.Do("wait 0.1");
		Assert.Equal("1St Place\n\nCheckpoints\n6 / 6", Text("Position"));
		Assert.Equal("Congratulations\nYou won the race", Text("FinishText"));
		for (int i = 3; i < 6; i++) Move("CarAI", i);
		Assert.Equal("1St", CheckPointsControl.myposition);

		NewGame(track: 369);
		Play.Do("wait 5");
		Move("Car", 0);
		Assert.Equal(0, CheckPointsControl.currentnumber);
		for (int i = 5; i >= 0; i--) Move("Car", i);
		Play.Do("wait 0.1");
		Assert.Equal("\nCheckpoints\n6 / 6", Text("Position"));
	}

	// The level's limits: below 60 s Professional (the practice lap), from 60 s Intermediate, from 90 s Amateur.
	[Fact]
	public void ResultBandsAgainstTheLevelLimits() {
		NewGame();
		GUITimer timer = Commands.Find("Timer").GetComponent<GUITimer>();
		FieldInfo raceTime = typeof(GUITimer).GetField("raceTime", BindingFlags.NonPublic | BindingFlags.Instance);
		foreach ((float time, string band) in new[] { (60f, "Intermediate"), (90f, "Amateur") }) {
			timer.Start();
			CheckPointsControl.currentnumber = 6;
			raceTime.SetValue(timer, time);
			Play.Do("wait 0.02");
			Assert.Equal(band + "\nRacer", Text("FinishText"));
		}
	}

	// A trial session ends at About: on a fixed island after 120 s, on the Randomized island after the
	// fifth checkpoint (CP4); an unlocked machine plays on.
	[Fact]
	public void TrialLimitEndsAtAbout() {
		NewGame();
		Assert.Contains("level Tropical", Play.Do("wait 119", "screen"));
		Assert.Contains("level About", Play.Do("wait 1.5", "screen"));

		NewGame();
		GUIAbout.unlocked = true;
		Assert.Contains("level Tropical", Play.Do("wait 121", "screen"));

		NewGame(island: 219);
		Play.Do("wait 20");
		for (int i = 0; i < 4; i++) Move("Car", i);
		Assert.Contains("level Randomized On-Road", Play.Do("wait 0.1", "screen"));
		Move("Car", 4);
		Assert.Contains("level About", Play.Do("wait 0.1", "screen"));
	}

	// The colour paints the body through the mask (0 takes the colour, 1 keeps the paint, between
	// blends), and the spawned car carries the colour chosen in Settings.
	[Fact]
	public void PaintBlendsThroughTheMask() {
		Play.Start();
		Play.Do("wait 3");
		Texture2D t = new Texture2D(2, 2), mask = new Texture2D(2, 2);
		t.SetPixels(new[] { new Color(0.8f, 0.8f, 0.8f, 1), Color.white, Color.white, Color.white });
		mask.SetPixels(new[] { new Color(0.25f, 0.25f, 0.25f, 1), Color.white, Color.white, Color.black });
		Commands.Find("Showroom").GetComponent<Showroom>().ModifyTexture(t, mask, new Color(0.4f, 0.4f, 0.4f, 1));
		Assert.Equal(0.5f, t.GetPixel(0, 0).r, 4);
		Assert.Equal(Color.white, t.GetPixel(1, 0));
		Assert.Equal(new Color(0.4f, 0.4f, 0.4f, 1), t.GetPixel(1, 1));

		Play.Do("click 482 529", "click 262 249", "click 252 339", "click 390 15", "wait 2");
		Texture2D body = (Texture2D)T("Car").Find("Carroceria").renderer.material.mainTexture;
		Assert.Equal(Color.green, body.GetPixel(5, 5));
		Assert.Equal(new Color(0.5f, 0.5f, 0.5f, 1), body.GetPixel(5, 1000));
	}
}
