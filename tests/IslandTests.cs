using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using Array = UnityScript.Lang.Array;

// The Randomized island, the road calls on its track, the road mask and
// the rules they rest on: the island file, the spline and the tilting.
public class IslandTests {
	static readonly string[] Cps = { "CP0", "CP1", "CP2", "CP3", "CP4", "CP5" };

	// From the splash: Randomized, On-Road A, then the Game button.
	static string NewRandomizedGame(bool newIsland = true) {
		Play.Do("wait 3", "click 262 219", "click 252 339");
		if (Play.Screen().Contains("\"New Island\" = on") != newIsland) Play.Do("click 762 419");
		return Play.Do("click 392 15", "wait 0.05", "screen");
	}

	static Vector3 Pos(string where) {
		float[] v = Regex.Match(where, @"position \(([^)]*)\)").Groups[1].Value.Split(", ").Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
		return new Vector3(v[0], v[1], v[2]);
	}

	static float[,] Heights() { TerrainData d = Terrain.activeTerrain.terrainData; return d.GetHeights(0, 0, d.heightmapWidth, d.heightmapHeight); }
	static bool Same(float[,] a, float[,] b) { return a.Cast<float>().SequenceEqual(b.Cast<float>()); }

	[Fact]
	public void RandomizedIslandIsBuiltSavedAndReloadedAndACorruptFileGoesBackToSettings() {
		Play.Start();
		Assert.Contains("text GUIText LoadingText \"Creating the island...\"", NewRandomizedGame());
		string built = Play.Do("wait 3", "screen");
		Assert.Contains("\"\\nCheckpoints\\n0 / 6\"", built);
		Assert.DoesNotContain("LoadingText", built);
		string cps = Play.Do(Cps.Select(c => "where " + c).ToArray());
		foreach (string line in cps.Trim().Split('\n')) {
			Vector3 p = Pos(line);
			float r = new Vector2(p.x - 1000, p.z - 1000).magnitude;
			Assert.InRange(r, 480, 880);
			Assert.EndsWith(" active", line);
		}
		// The car stands at the spawn, which BuildTrack put on the loop beside the start.
		Vector3 spawn = Pos(Play.Do("where Spawn"));
		Assert.Equal(spawn, Pos(Play.Do("where Car")));
		Assert.InRange(Vector3.Distance(spawn, Pos(cps.Split('\n')[0])), 1, 60);
		Assert.NotEmpty(Terrain.activeTerrain.terrainData.treeInstances);
		Assert.True(File.Exists("Saved/Randomized.bkn"));

		// A second start with New Island off rebuilds the same island from the file.
		Play.Start(Directory.GetCurrentDirectory());
		NewRandomizedGame(false);
		Play.Do("wait 3");
		Assert.Equal(cps, Play.Do(Cps.Select(c => "where " + c).ToArray()));

		File.WriteAllText("Saved/Randomized.bkn", "not an island\n");
		string back = Play.Do("click 392 15", "wait 0.5", "screen");
		Assert.Contains("Corrupted data detected, terrain import is cancelled!", back);
		Assert.Contains("level Settings", back);
	}

	[Fact]
	public void RoadCallsOnTheBuiltTrackChangeWhatTheyName() {
		Play.Start();
		NewRandomizedGame();
		Play.Do("wait 3");
		track tr = GameObject.Find("Island").GetComponent<track>();
		ModifyTerrain mt = tr.GetComponent<ModifyTerrain>();
		float[,] built = Heights();

		Assert.EndsWith("inactive\n", Play.Do("where RoadSurface"));
		Play.Do("send Island RefreshSurfaces");
		Assert.EndsWith(" active\n", Play.Do("where RoadSurface"));
		Assert.Equal(2 * tr.totalPoints, tr.roadSurface.GetComponent<MeshFilter>().mesh.vertices.Length);

		// UpdateGeometry rebuilds the road round a key node that was raised.
		// The spline restarts from the last point of the node two before, so both need points.
		int n = 100;
		while (((KeyNode)track.keyNodeArray[n - 2]).pointsArray.length == 0 || ((KeyNode)track.keyNodeArray[n]).pointsArray.length == 0) n++;
		KeyNode node = (KeyNode)track.keyNodeArray[n];
		float before = ((Vector3)node.pointsArray[node.pointsArray.length - 1]).y;
		node.position += Vector3.up * 3;
		tr.UpdateGeometry(n, new Array());
		Assert.InRange(((Vector3)node.pointsArray[node.pointsArray.length - 1]).y - before, 1, 3);

		Play.Do("send Island Smoothen", "wait 0.1");
		Assert.False(Same(built, Heights()));
		Play.Do("send Island ResetToSurfaceGeometry");
		Assert.True(Same(built, Heights()));
		Assert.False(track.road.renderer.enabled);
		Assert.True(tr.roadSurface.active && tr.roadSurface.renderer.enabled);

		// SmoothenPath gives each recorded path cell the middle of its recorded neighbours, in order.
		float[] h = { 0.1f, 0.5f, 0.2f };
		for (int x = 0; x < 3; x++) {
			tr.tmpHeightmap[100 * 257 + 100 + x] = h[x];
			tr.AddTotPointPathArray(100 + x, 100, 1);
		}
		Play.Do("send Island SmoothenPath", "wait 0.1");
		float[,] path = Terrain.activeTerrain.terrainData.GetHeights(100, 100, 3, 1);
		Assert.Equal(new[] { 0.5f, 0.35f, 0.35f }, path.Cast<float>().Select(v => (float)Math.Round(v, 4)));
		// No ray hits the road in the stand-in, so this leaves the ground as it is.
		Play.Do("send Island AdjustTerrain2Path", "wait 0.1");

		// The fly-by (sped up) takes the main camera along the road; ResetCamAfterFlyby puts it back 3 s
		// after the end.
		Camera.main.GetComponent<CameraFollow>().SetTarget(null);
		Vector3 cam = Camera.main.transform.position;
		Play.Do("send Island RoadTest");
		Vector3 start = ((KeyNode)track.keyNodeArray[0]).position + Vector3.up * track.camHeight;
		Assert.InRange(Vector3.Distance(Camera.main.transform.position, start), 0, 1);
		track.speed = 400;
		Play.Do("wait 1");
		Vector3 flying = Camera.main.transform.position;
		Assert.InRange(Vector3.Distance(flying, start), 50, 2000);
		Assert.InRange(new Vector2(flying.x - 1000, flying.z - 1000).magnitude, 480, 880);
		Play.Do("wait 30");
		track.speed = 1;
		Assert.Equal(cam, Camera.main.transform.position);

		// backToOriginal paints the terrain textures back from the copies StoreTerrainTexs keeps.
		Texture2D ground = mt.terrainTextures[0];
		Color kept = ground.GetPixel(3, 3);
		ground.SetPixel(3, 3, Color.red);
		Play.Do("send Island backToOriginal", "wait 0.1");
		Assert.Equal(kept, ground.GetPixel(3, 3));
		Texture2D blue = new Texture2D(16, 16);
		blue.SetPixels(Enumerable.Repeat(Color.blue, 256).ToArray());
		tr.StoreTerrainTexs(new[] { blue, blue, blue, blue });
		Play.Do("send Island backToOriginal", "wait 0.1");
		Assert.Equal(Color.blue, mt.terrainTextures[3].GetPixel(3, 3));

		Play.Do("send Island Smoothen", "wait 0.1", "send Island ResetRoad");
		Assert.True(Same(built, Heights()));
		Assert.Equal(0, track.keyNodeArray.length);
		Assert.False(track.road.renderer.enabled || tr.roadSurface.renderer.enabled);
		Assert.DoesNotContain("Exception", Play.output.ToString());
	}

	[Fact]
	public void RoadMaskIsExpandedSmoothedAndSavedAsPng() {
		Play.Start();
		blur b = new GameObject("Mask").AddComponent<blur>();
		Texture2D road = new Texture2D(16, 16), wide = new Texture2D(16, 16), soft = new Texture2D(16, 16);
		road.SetPixel(8, 8, Color.black);
		b.ExpandTexture(1, wide, road);
		Assert.Equal(25, wide.GetPixels().Count(c => c == Color.black));
		Assert.Equal(1f, wide.GetPixel(6, 10).a);
		b.SmoothTexture(0, soft, road);
		Assert.Equal(new[] { 1f, 0.5f, 0.5f, 0f, 0f }, new[] { soft.GetPixel(8, 8), soft.GetPixel(7, 8), soft.GetPixel(8, 9), soft.GetPixel(7, 7), soft.GetPixel(10, 8) }.Select(c => c.a));
		b.SaveTexture(soft, "Road");
		byte[] png = File.ReadAllBytes("smoothTexRoad.png");
		Assert.Equal(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10, 0, 0, 0, 13, 73, 72, 68, 82, 0, 0, 0, 16, 0, 0, 0, 16 }, png.Take(24));
		int length = png[33] << 24 | png[34] << 16 | png[35] << 8 | png[36];
		MemoryStream raw = new MemoryStream();
		new ZLibStream(new MemoryStream(png, 41, length), CompressionMode.Decompress).CopyTo(raw);
		// Rows run from the top: y 8 is row 7; each row is a filter byte and 16 RGBA pixels.
		byte[] rows = raw.ToArray();
		Assert.Equal(16 * 65, rows.Length);
		Assert.Equal(new byte[] { 255, 128, 0 }, new[] { rows[7 * 65 + 1 + 8 * 4 + 3], rows[7 * 65 + 1 + 7 * 4 + 3], rows[6 * 65 + 1 + 7 * 4 + 3] });
	}

	// A terrain and an island object that is never started (it would build a new island).
	static ModifyTerrain IslandObject() {
		if (!Terrain.activeTerrain) new GameObject("Terrain").AddComponent<Terrain>().terrainData = new TerrainData();
		GameObject g = new GameObject("Island");
		g.active = false;
		ModifyTerrain mt = g.AddComponent<ModifyTerrain>();
		mt.terrain = Terrain.activeTerrain.terrainData;
		mt.numberofrays = 8;
		mt.waypointx = new float[10];
		mt.waypointy = new float[10];
		return mt;
	}

	static void Run(System.Collections.IEnumerator routine) { while (routine.MoveNext()) { } }

	[Fact]
	public void IslandFileRoundTripsInAnyCultureAndEveryCorruptFormGoesBackToSettings() {
		Play.Start();
		Play.Do("wait 3");
		CultureInfo culture = CultureInfo.CurrentCulture;
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		try {
			ModifyTerrain mt = IslandObject();
			TerrainData data = mt.terrain;
			float[,] h = new float[33, 33];
			for (int i = 0; i < 33 * 33; i++) h[i / 33, i % 33] = i / 2000f;
			data.SetHeights(0, 0, h);
			for (int i = 0; i < 10; i++) { mt.waypointx[i] = i + 0.5f; mt.waypointy[i] = -i; }
			mt.StoreTerrainData();
			string saved = File.ReadAllText("Saved/Randomized.bkn");
			string[] lines = Zipper.UnzipString(saved).Split('\n');
			Assert.Equal(3, lines.Length);
			Assert.StartsWith("0,5 1,5 ", lines[0]);
			data.SetHeights(0, 0, new float[33, 33]);
			mt.waypointx = new float[10];
			Run(mt.ApplyTerrainInformation(saved));
			Assert.True(Same(h, data.GetHeights(0, 0, 33, 33)));
			Assert.Equal(9.5f, mt.waypointx[9]);
			Assert.Equal(-9f, mt.waypointy[9]);
			Play.Do("wait 0.05");
			Assert.True(mt);

			string w = string.Concat(Enumerable.Repeat("1 ", 10)), heights = string.Concat(Enumerable.Repeat("0.5 ", 33 * 33));
			string[] corrupt = { Zipper.ZipString(w + "\n" + w), Zipper.ZipString("1 2\n" + w + "\n" + heights),
				Zipper.ZipString("x " + w + "\n" + w + "\n" + heights), Zipper.ZipString(w + "\n1 2\n" + heights), Zipper.ZipString(w + "\n" + w + "\n0.5 0.5 ") };
			foreach (string text in corrupt) {
				mt = IslandObject();
				string log = Play.output.ToString();
				Run(mt.ApplyTerrainInformation(text));
				Play.Do("wait 0.05");
				Assert.False(mt);
				Assert.Contains("Corrupted data detected", Play.output.ToString().Substring(log.Length));
			}
		}
		finally { CultureInfo.CurrentCulture = culture; }
	}

	[Fact]
	public void SplinePassesItsNodesAndTiltingBanksTheRoadAtTheNode() {
		Play.Start();
		Play.Do("wait 3");
		cubicHermite spline = new GameObject("Spline").AddComponent<cubicHermite>();
		Vector3 up = Vector3.up;
		Assert.Equal(new[] { 0f, 1.125f, 2f }, new[] { 0f, 0.5f, 1f }.Select(t => spline.GetCubicHermitePos(Vector3.zero, Vector3.zero, 2 * up, Vector3.zero, t, 0.5f).y));
		Array ys = spline.RunSplineInterval(new Array(new object[] { Vector3.zero, Vector3.zero, 2 * up, Vector3.zero, Vector3.zero }), new Array(new object[] { 0.5f, 1f, 0.5f }), 0);
		Assert.Equal(new[] { 1.125f, 2f, 1.125f }, ys.Cast<float>());

		// A straight road of six key nodes along x at height 30, the fourth tilted by 2.
		TerrainData d = new TerrainData();
		d.heightmapResolution = 257;
		new GameObject("Terrain").AddComponent<Terrain>().terrainData = d;
		GameObject g = new GameObject("Island");
		track tr = g.AddComponent<track>();
		g.AddComponent<cubicHermite>();
		Array pos = new Array(), tilt = new Array(), raise = new Array();
		for (int i = 0; i < 6; i++) { pos.Add(new Vector3(900 + 40 * i, 30, 1000)); tilt.Add(i == 3 ? 2 : 0); raise.Add(0); }
		ModifyTerrain.alldone = false;
		tr.CreateTrack(pos, 10, 2, 5, tilt, raise, 1, 2, 1, false, null, null, 10);
		Assert.True(ModifyTerrain.alldone);
		Assert.NotNull(track.road.GetComponent<MeshCollider>());
		Assert.Equal(2 * tr.totalPoints, track.road.GetComponent<MeshFilter>().mesh.vertices.Length);
		KeyNode first = (KeyNode)track.keyNodeArray[1], tilted = (KeyNode)track.keyNodeArray[3], last = (KeyNode)track.keyNodeArray[5];
		Assert.Equal(0, ((KeyNode)track.keyNodeArray[0]).pointsArray.length);
		// Road edges half the width either side of the line, the surfaces the indent beyond.
		Vector3 p = (Vector3)first.pointsArray[2];
		Assert.Equal(new[] { 1005f, 995f, 1007f, 993f, 30f, 30f }, new[] { ((Vector3)first.leftRoadArray[2]).z, ((Vector3)first.rightRoadArray[2]).z, ((Vector3)first.leftSurfaceRoadArray[2]).z, ((Vector3)first.rightSurfaceRoadArray[2]).z, ((Vector3)first.leftRoadArray[2]).y, p.y }.Select(v => (float)Math.Round(v, 3)));
		Assert.Equal(1000f, p.z);
		int n = tilted.leftRoadArray.length - 1;
		Assert.Equal(new[] { 32f, 28f, 30f, 30f }, new[] { ((Vector3)tilted.leftRoadArray[n]).y, ((Vector3)tilted.rightRoadArray[n]).y, ((Vector3)last.leftRoadArray[last.leftRoadArray.length - 1]).y, ((Vector3)last.rightRoadArray[last.rightRoadArray.length - 1]).y }.Select(v => (float)Math.Round(v, 3)));
		Assert.InRange(((Vector3)tilted.leftSurfaceRoadArray[n]).y, 32.5f, 33f);

		// Rebuilt round node 3 with the last node tilted too, the right edge mirrors the left.
		last.leftTilting = 2;
		last.rightTilting = -2;
		tr.UpdateGeometry(3, new Array());
		for (int k = 2; k < 6; k++) {
			KeyNode kn = (KeyNode)track.keyNodeArray[k];
			for (int m = 0; m < kn.leftRoadArray.length; m++) Assert.Equal(60, ((Vector3)kn.leftRoadArray[m]).y + ((Vector3)kn.rightRoadArray[m]).y, 3);
		}
		// A strict peak takes the height of the line between its neighbours at its distance.
		System.Collections.ArrayList peak = new System.Collections.ArrayList { Vector3.zero, new Vector3(1, 2, 0), new Vector3(3, 1, 0), new Vector3(4, 3, 0) };
		Assert.Equal(0.5f, ((Vector3)tr.CheckAngle(peak, 1)[1]).y, 4);

		// Fitting the terrain to a road along its near edge skips the cells beyond the edge.
		for (int i = 0; i < 6; i++) pos[i] = new Vector3(900 + 40 * i, 30, 10);
		ModifyTerrain.alldone = false;
		tr.CreateTrack(pos, 10, 2, 5, tilt, raise, 1, 2, 1, true, null, null, 10);
		Play.Do("wait 0.2");
		Assert.True(ModifyTerrain.alldone);
	}
}
