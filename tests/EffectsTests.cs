using System;
using System.Linq;
using UnityEngine;
using Xunit;

// The effects on the objects of the levels the host builds.
public class EffectsTests {
	static Color Tint() { return Commands.Find("Smoke").GetComponent<MaterialSwap>().smokeMaterial.GetColor("_TintColor"); }

	// On the Randomized island: the body's cubemap follows the car, the smoke takes its three tints (a
	// repeated one is not set again), space raises the engine pitch, the speed text shows the speed,
	// the checkpoints sort by name and the island's RPC logs what it gets.
	[Fact]
	public void RaceLevelEffects() {
		RaceTests.NewGame(island: 219);
		Play.Do("wait 20");
		GameObject car = Commands.Find("Car"), body = car.transform.Find("Carroceria").gameObject;
		Assert.True(((RenderTexture)body.renderer.sharedMaterial.GetTexture("_Cube")).isCubemap);
		Play.Do("move Car 900 80 900", "wait 0.2");
		Assert.Equal(body.transform.position, Commands.Find("CubemapCamera").transform.position);

		MaterialSwap smoke = Commands.Find("Smoke").GetComponent<MaterialSwap>();
		Play.Do("send Smoke SetBrown");
		Assert.Equal(smoke.brownc, Tint());
		smoke.smokeMaterial.SetColor("_TintColor", Color.clear);
		Play.Do("send Smoke SetBrown");
		Assert.Equal(Color.clear, Tint());
		Play.Do("send Smoke SetDarkBrown");
		Assert.Equal(smoke.darkbrownc, Tint());
		Play.Do("send Smoke SetWhite");
		Assert.Equal(smoke.whitec, Tint());

		Play.Do("hold space");
		Assert.Equal(1.3625f, car.audio.pitch, 4);
		Assert.Equal(0.8f * (1 - 1.3625f * 0.05f), car.audio.volume, 4);
		Play.Do("release space");
		Assert.Equal(0.2125f, car.audio.pitch, 4);

		car.rigidbody.velocity = new Vector3(3, 0, 4);
		Play.Do("wait 0.05");
		Assert.Equal("5", Commands.Find("SpeedText").guiText.text);

		GameObject[] cps = Enumerable.Range(0, 6).Select(i => Commands.Find("CP" + (5 - i))).ToArray();
		Array.Sort(cps, new SortElements());
		Assert.Equal("CP0 CP1 CP2 CP3 CP4 CP5", string.Join(" ", cps.Select(c => c.name)));

		Commands.Find("Island").networkView.RPC("ApplyTerrainInfo", RPCMode.All, "terrain info");
		Assert.Contains("terrain info", Play.output.ToString());
	}

	// Instructions: the fake mode selectors show hover, click and the chosen one.
	[Fact]
	public void FakeSelectorsInInstructions() {
		Play.Start();
		Play.Do("wait 3", "click 550 15", "wait 0.1", "send FakeMatch OnMouseEnter");
		Assert.Contains("object FakeMatch \"FakeMatch.overText\"", Play.Screen());
		Play.Do("send FakeMatch OnMouseDown");
		Assert.Contains("object FakeMatch \"FakeMatch.clickText\"", Play.Screen());
		string s = Play.Do("send FakeMatch OnMouseUp", "send FakeMatch OnMouseExit", "wait 0.05", "screen");
		Assert.Equal(1, FakeSelector.selectionMode);
		Assert.Contains("object FakeMatch \"FakeMatch.activeText\"", s);
		Assert.Contains("object FakePractice \"FakePractice.normalText\"", s);
		s = Play.Do("send FakeOnline OnMouseUp", "wait 0.05", "screen");
		Assert.Contains("object FakeMatch \"FakeMatch.normalText\"", s);
		Assert.Contains("object FakeOnline \"FakeOnline.activeText\"", s);
	}
}
