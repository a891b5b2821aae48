// Builds each scene of the game from the components and inspector fields that its scripts use,
// with placeholders for the art and the sound (blank textures, movies and clips of length 0).
using System;
using System.Reflection;
using UnityEngine;

public static class Scenes
{
	// Assets shared by every scene, as the engine loads them once: the cars' own paint, their paint
	// masks (0 takes the colour, 1 keeps the paint: the lower half of each body is painted) and the
	// eight colours of the colour choice.
	public static readonly string[] CarNames = { "Muscle", "Touring", "Rally", "Exotic", "AllTerrain", "Fantasy", "Nissan" };
	public static readonly Color[] Colors = { Color.red, new Color(1f, 0.5f, 0f, 1f), new Color(1f, 1f, 0f, 1f), Color.green, new Color(0f, 1f, 1f, 1f), Color.blue, new Color(1f, 0f, 1f, 1f), Color.black };
	static Texture2D[] carTextures, masks;

	public static Texture2D[] CarTextures
	{
		get
		{
			if (carTextures != null) return carTextures;
			carTextures = new Texture2D[CarNames.Length];
			masks = new Texture2D[CarNames.Length];
			Texture2D mask = Tex("Mask", 1024);
			Color[] m = mask.GetPixels();
			for (int i = m.Length / 2; i < m.Length; i++) m[i] = Color.white;
			mask.SetPixels(m);
			for (int c = 0; c < CarNames.Length; c++)
			{
				carTextures[c] = Tex(CarNames[c], 1024, new Color(0.5f + 0.05f * c, 0.5f, 0.5f, 1f));
				masks[c] = mask;
			}
			return carTextures;
		}
	}
	public static Texture2D[] Masks { get { return CarTextures != null ? masks : null; } }
	public static void Reset() { carTextures = masks = null; }

	public static void Build(string name)
	{
		switch (name)
		{
			case "Splash": Splash(); break;
			case "Settings": Settings(); break;
			case "About": About(); break;
			case "Instructions": Instructions(); break;
			case "Randomized On-Road": case "Randomized Off-Road": RandomizedLevel(); break;
			case "Tropical On-Road": case "Tropical Off-Road": case "Mediterranean On-Road": case "Mediterranean Off-Road": FixedIslandLevel(); break;
			default: Debug.LogError("Level '" + name + "' is not in the build"); break;
		}
	}

	// ---- the menus ----

	static void Splash()
	{
		MainCamera(Vector3.zero);
		GameObject g = new GameObject("Splash", typeof(AudioSource));
		g.audio.clip = Clip("IntroSound");
		SplashScreen s = g.AddComponent<SplashScreen>();
		s.MyVideoTexture = new MovieTexture { name = "IntroMovie" };
		s.lite = true;
	}

	static void Settings()
	{
		MainCamera(new Vector3(0, 2, -8));
		GameObject gui = Navigation();
		GUISettingss set = gui.AddComponent<GUISettingss>();
		set.titleStyle = Style("title");
		set.colorStyle = Style("colors");
		set.colorsList = new Texture2D[Colors.Length + 1];
		for (int i = 0; i < Colors.Length; i++) set.colorsList[i] = Tex("Colour" + i, 8, Colors[i]);
		set.colorsList[Colors.Length] = Tex("OwnPaint", 8);
		set.quabetixSkin = Skin("quabetix");
		set.skintop = Skin("top");
		set.skinmiddle = Skin("middle");
		set.skinbottom = Skin("bottom");
		set.skinrest = Skin("rest");

		// The online lobby; GUINavegation destroys it (by name) on the way back to Settings.
		GUIQuabetix q = new GameObject("ConnectionGUI", typeof(NetworkView)).AddComponent<GUIQuabetix>();
		q.friendslist = new string[0];
		q.statuslist = new string[0];
		q.listStyle = Style("list");
		q.listStyleCopy = Style("listcopy");
		q.titleStyleRed = Style("titlered");
		q.quabetixSkin = Skin("quabetix");
		q.skinrest = Skin("rest");
		q.gameObject.AddComponent<NetworkLevelLoad>();

		// The 3D mode selectors and the car arrows take mouse events (send NAME OnMouseUp).
		for (int i = 0; i < GUISettingss.GameMode.Length; i++)
			Button3D<ModeSelector>("Mode" + GUISettingss.GameMode[i], new Vector3(-3 + 3 * i, -2.5f, 0)).myNumber = i;
		Button3D<CarSelector>("CarPrevious", new Vector3(-2.5f, 0.5f, 0)).addition = -1;
		Button3D<CarSelector>("CarNext", new Vector3(2.5f, 0.5f, 0)).addition = 1;

		// The turntable with every car (Showroom shows the selected one and paints it).
		GameObject room = new GameObject("Showroom", typeof(AudioSource));
		room.audio.clip = Clip("ShowroomIntro");
		Showroom sr = room.AddComponent<Showroom>();
		sr.carTextures = CarTextures;
		sr.masks = Masks;
		sr.theColors = Colors;
		sr.cars = new GameObject[CarNames.Length];
		for (int c = 0; c < CarNames.Length; c++)
		{
			sr.cars[c] = new GameObject(CarNames[c]);
			sr.cars[c].transform.parent = room.transform;
			Body(sr.cars[c], c);
		}
		sr.BDrive = Clip("BDrive");
		sr.vocals = new AudioClip[6];
		for (int i = 0; i < 6; i++) sr.vocals[i] = Clip("Vocal" + i);
		GameObject alt = new GameObject("AltSound", typeof(AudioSource));
		alt.transform.parent = room.transform;
		sr.altSound = alt.audio;
		sr.mainSpray1 = Spray("MainSpray1", new Vector3(-4, 0, 2));
		sr.mainSpray2 = Spray("MainSpray2", new Vector3(4, 0, 2));
	}

	static void About()
	{
		MainCamera(Vector3.zero);
		GUIAbout a = Navigation().AddComponent<GUIAbout>();
		a.CustomTextBox = Style("textbox");
		a.CustomText = Style("text");
		a.TitleText = Style("titletext");
		a.titleStyleRed = Style("titlered");
		a.VideoLogo = new MovieTexture { name = "LogoMovie" };
		a.skinrest = Skin("rest");
		a.quabetixSkin = Skin("quabetix");
		a.quabetixSkin2 = Skin("quabetix2");
	}

	static readonly string[][] Keys = {
		new[] { "KeyUp", "Up arrow: accelerates forward" }, new[] { "KeyDown", "Down arrow: accelerates backwards" },
		new[] { "KeyLeft", "Left arrow: steers left" }, new[] { "KeyRight", "Right arrow: steers right" },
		new[] { "KeySpace", "Spacebar: applies the brakes to stop the car" }, new[] { "KeyC", "Letter C: toggles between three different cameras" },
		new[] { "KeyB", "Letter B: temporarily looks back" }, new[] { "KeyT", "Letter T: top view, to get back on track" },
		new[] { "KeyCmd", "Command-F: toggles between fullscreen and normal mode" }, new[] { "KeyF", "Command-F: toggles between fullscreen and normal mode" },
	};
	public const string KeysHint = "Move the mouse over a key to see what it does";

	static void Instructions()
	{
		// The camera orbits its target at a fixed distance (arrow keys, or right drag).
		Camera cam = MainCamera(new Vector3(0, 0, -10));
		cam.gameObject.AddComponent<InstructionsCameraControl>().target = new GameObject("CameraTarget").transform;
		GameObject gui = Navigation();
		gui.AddComponent<GUIInstructions>().CustomTextBox = Style("textbox");

		TextMesh hint = new GameObject("KeyDescription", typeof(TextMesh), typeof(MeshRenderer)).GetComponent<TextMesh>();
		hint.text = KeysHint;
		hint.transform.position = new Vector3(0, -3, 0);
		for (int i = 0; i < Keys.Length; i++)
		{
			KeysController k = Button3D<KeysController>(Keys[i][0], new Vector3(-4.5f + i, -2, 0));
			GameObject border = new GameObject(Keys[i][0] + "Border", typeof(MeshRenderer));
			border.transform.parent = k.transform;
			border.renderer.material = Mat(Keys[i][0] + "Border", null);
			k.borderButton = border.renderer;
			k.textMesh = hint;
			k.description = Keys[i][1];
			k.genericDesc = KeysHint;
		}

		// The cylinder with the pictures turns one degree a frame for as many frames as the arrow's addition.
		GameObject cyl = new GameObject("Cylinder", typeof(MeshRenderer));
		cyl.renderer.material = Mat("Cylinder", Tex("CylinderPictures", 8));
		cyl.transform.position = new Vector3(0, 1, 3);
		InstructionsScroller left = Button3D<InstructionsScroller>("ScrollLeft", new Vector3(-2, 1, 2));
		left.addition = -30;
		left.cilinder = cyl.transform;
		InstructionsScroller right = Button3D<InstructionsScroller>("ScrollRight", new Vector3(2, 1, 2));
		right.addition = 30;
		right.cilinder = cyl.transform;
		for (int i = 0; i < GUISettingss.GameMode.Length; i++)
			Button3D<FakeSelector>("Fake" + GUISettingss.GameMode[i], new Vector3(-3 + 3 * i, 3, 0)).myNumber = i;
	}

	// ---- the game levels ----

	// What every game level has: the camera that follows the car, the bar and chat, the race texts,
	// the radar, the smoke colours and the car spawn with its prefabs. Returns the spawn.
	static CarSpawnPrefab GameCommon(out GUITimer timer)
	{
		Camera cam = MainCamera(new Vector3(1000, 120, 800));
		cam.gameObject.AddComponent<CameraFollow>();
		cam.gameObject.AddComponent<UnderwaterEffects>();
		GameObject gui = Navigation();
		gui.AddComponent<GUIQuabetixGame>();
		GUIText finish = Text("FinishText", "");
		gui.GetComponent<GUINavegation>().finishtext = finish;

		GameObject t = Text("Timer", "").gameObject;
		t.AddComponent<AudioSource>();
		timer = t.AddComponent<GUITimer>();
		timer.finishtext = finish;
		timer.lowertime = 60;
		timer.uppertime = 90;
		timer.waypoints = 20;
		GameObject counter = Text("Counter", "").gameObject;
		counter.AddComponent<NetworkView>();
		counter.AddComponent<GUICounter>();
		Text("Position", "").gameObject.AddComponent<GUIPosition>().cone = Tex("Cone", 8);
		GUIRadar radar = new GameObject("Radar").AddComponent<GUIRadar>();
		radar.radartext = Tex("Radar", 8);
		radar.radarpoint = Tex("RadarPoint", 8);
		radar.radarTriangle = Tex("RadarTriangle", 8);
		MaterialSwap smoke = new GameObject("Smoke").AddComponent<MaterialSwap>();
		smoke.smokeMaterial = Mat("Smoke", null);
		smoke.whitec = new Color(1f, 1f, 1f, 0.5f);
		smoke.brownc = new Color(0.6f, 0.45f, 0.3f, 0.5f);
		smoke.darkbrownc = new Color(0.35f, 0.25f, 0.15f, 0.5f);

		GameObject spawnObj = new GameObject("Spawn", typeof(AudioSource));
		spawnObj.audio.clip = Clip("StartSound");
		CarSpawnPrefab spawn = spawnObj.AddComponent<CarSpawnPrefab>();
		spawn.splatMap = Tex("RoadMask", 64);
		spawn.playerPrefab = new Transform[CarNames.Length];
		spawn.computerPrefab = new Transform[CarNames.Length];
		for (int c = 0; c < CarNames.Length; c++)
		{
			spawn.playerPrefab[c] = CarPrefab(c, true);
			spawn.computerPrefab[c] = CarPrefab(c, false);
		}
		return spawn;
	}

	// A car: the player's (CarNetworkInit sends it to the camera and the radar, the speed text shows
	// its speed, its body reflects) or the rival's. The body "Carroceria" wears the car's texture.
	static Transform CarPrefab(int c, bool player)
	{
		// A peer makes the other player's car from the prefab of the same name: the rival's has its own.
		GameObject car = new GameObject(CarNames[c] + (player ? "" : "AI"), typeof(Rigidbody), typeof(BoxCollider), typeof(AudioSource), typeof(Car));
		car.GetComponent<BoxCollider>().size = new Vector3(2, 1.5f, 4);
		car.audio.clip = Clip("Engine");
		GameObject body = Body(car, c);
		if (player)
		{
			car.AddComponent<NetworkView>();
			car.AddComponent<NetworkRigidbody>();
			car.AddComponent<CarNetworkInit>();
			car.AddComponent<TestSound>();
			body.AddComponent<OneFaceReflection>();
			GUIText speed = Text("SpeedText", "");
			speed.transform.parent = car.transform;
			speed.gameObject.AddComponent<SpeedScript>().car = car;
		}
		return Engine.MakePrefab(car).transform;
	}

	// A terrain of 2000 x 600 x 2000 with an island that rises from the coast (`radius` from the
	// middle) to the height `top` (0..1) over `slope` units.
	static TerrainData IslandData(int resolution, float top, float radius, float slope)
	{
		TerrainData d = new TerrainData { name = "Island" };
		d.heightmapResolution = resolution;
		float[,] h = new float[resolution, resolution];
		for (int z = 0; z < resolution; z++)
			for (int x = 0; x < resolution; x++)
			{
				float r = new Vector2(x - (resolution - 1) / 2f, z - (resolution - 1) / 2f).magnitude * d.size.x / (resolution - 1);
				h[z, x] = top * Mathf.Clamp01((radius - r) / slope);
			}
		d.SetHeights(0, 0, h);
		return d;
	}

	static Terrain TerrainObject(TerrainData data)
	{
		Terrain t = new GameObject("Terrain").AddComponent<Terrain>();
		t.terrainData = data;
		return t;
	}

	// Tropical and Mediterranean: a fixed island with the checkpoints CP0..CP5 round a loop. The car
	// starts between CP5 (the finish) and CP0 (the start) and goes anticlockwise.
	static void FixedIslandLevel()
	{
		GUITimer timer;
		CarSpawnPrefab spawn = GameCommon(out timer);
		TerrainObject(IslandData(129, 0.05f, 1000, 200));
		Vector3 mid = new Vector3(1000, 30, 1000);
		float[] angles = { 0.05f, Mathf.PI / 2, Mathf.PI, Mathf.PI * 1.5f, Mathf.PI * 2 - 0.8f, Mathf.PI * 2 - 0.05f };
		GameObject parent = new GameObject("CheckPoints");
		for (int i = 0; i < angles.Length; i++)
		{
			GameObject cp = CheckPoint("CP" + i, i);
			cp.transform.parent = parent.transform;
			cp.transform.position = mid + new Vector3(Mathf.Cos(angles[i]) * 600, 4.8f, Mathf.Sin(angles[i]) * 600);
			cp.transform.eulerAngles = new Vector3(0, -angles[i] * Mathf.Rad2Deg, 0);
		}
		timer.startCheckPoint = GameObject.Find("CP0");
		timer.finishCheckPoint = GameObject.Find("CP5");
		spawn.transform.position = mid + new Vector3(600, 4, 0);
	}

	static GameObject CheckPoint(string name, int number)
	{
		GameObject cp = new GameObject(name, typeof(BoxCollider));
		BoxCollider box = cp.GetComponent<BoxCollider>();
		box.isTrigger = true;
		box.size = new Vector3(40, 20, 4);
		cp.AddComponent<CheckPointsControl>().mynumber = number;
		return cp;
	}

	// Randomized: ModifyTerrain makes the island, the track and the road (with track, cubicHermite
	// and blur on the same object), then the checkpoints from its prefab, and moves the spawn.
	static void RandomizedLevel()
	{
		GUITimer timer;
		CarSpawnPrefab spawn = GameCommon(out timer);
		const int res = 257;
		Terrain terrain = TerrainObject(IslandData(res, 0f, 950, 950));
		TerrainData data = terrain.terrainData;
		Texture2D[] textures = new Texture2D[4];
		SplatPrototype[] splats = new SplatPrototype[4];
		for (int i = 0; i < 4; i++)
		{
			textures[i] = Tex("Ground" + i, 16);
			splats[i] = new SplatPrototype { texture = textures[i] };
		}
		data.splatPrototypes = splats;
		data.alphamapResolution = res - 1;
		data.treePrototypes = new[] { new TreePrototype { prefab = Engine.MakePrefab(new GameObject("PalmTree")) }, new TreePrototype { prefab = Engine.MakePrefab(new GameObject("Bush")) } };
		data.detailPrototypes = new[] { new DetailPrototype { prototypeTexture = Tex("Grass", 8) } };
		data.SetDetailResolution(128, 16);

		GameObject island = new GameObject("Island", typeof(NetworkView));
		ModifyTerrain mt = island.AddComponent<ModifyTerrain>();
		mt.terrain = data;
		mt.plainterrain = IslandData(res, 0.15f, 950, 300);
		mt.variation = 0.0003f;
		mt.terrainTextures = textures;
		mt.splatmap = Tex("Splatmap", 256);
		spawn.splatMap = mt.splatmap;
		mt.loadingText = Text("LoadingText", "Creating the island...").gameObject;
		mt.spawn = spawn.gameObject;
		mt.checkpointsparent = new GameObject("CheckPoints").transform;
		mt.checkPoint = Engine.MakePrefab(CheckPoint("CheckPoint", 0)).transform;
		mt.timer = timer;
		mt.torre = new GameObject("Tower").transform;
		mt.skyMaterial = Mat("Sky", null);

		// track makes the road parts (Road, RoadSurface, RoadSurrounding, RoadInnerSurrounding) as it builds.
		island.AddComponent<track>();
		island.AddComponent<cubicHermite>();
		blur b = island.AddComponent<blur>();
		b.expandLevel = 1;
		island.AddComponent<TerrainDataTransfer>();
	}

	// ---- parts ----

	static Camera MainCamera(Vector3 position)
	{
		GameObject g = new GameObject("MainCamera", typeof(Camera));
		g.tag = "MainCamera";
		g.transform.position = position;
		return g.camera;
	}

	// The bar (New Game, Settings, Instructions, About), the window mode button and the chat.
	static GameObject Navigation()
	{
		GameObject g = new GameObject("GUI", typeof(AudioSource));
		GUINavegation n = g.AddComponent<GUINavegation>();
		GameObject loading = new GameObject("Loading");
		loading.active = false;
		n.loadingImage = loading;
		n.chatStyle = Style("chat");
		n.quabetixSkin = Skin("quabetix");
		n.skinleft = Skin("left");
		n.skincenter = Skin("center");
		n.skinright = Skin("right");
		n.skinalone = Skin("alone");
		return g;
	}

	// A 3D button: a box with its own material, and a blank texture for each of its texture fields
	// (normal, over, click, active, and the key borders).
	static T Button3D<T>(string name, Vector3 position) where T : MonoBehaviour
	{
		GameObject g = new GameObject(name, typeof(MeshRenderer), typeof(BoxCollider));
		g.transform.position = position;
		g.renderer.material = Mat(name, null);
		T c = g.AddComponent<T>();
		foreach (FieldInfo f in typeof(T).GetFields())
			if (f.FieldType == typeof(Texture2D)) f.SetValue(c, Tex(name + "." + f.Name, 4));
		g.renderer.material.mainTexture = (Texture2D)typeof(T).GetField("normalText").GetValue(c);
		return c;
	}

	static GameObject Body(GameObject car, int c)
	{
		GameObject body = new GameObject("Carroceria", typeof(MeshRenderer));
		body.transform.parent = car.transform;
		body.renderer.material = Mat("Carroceria", CarTextures[c]);
		return body;
	}

	// A spray can of the showroom: its second material shows the unpainted texture of the car.
	static GameObject Spray(string name, Vector3 position)
	{
		GameObject g = new GameObject(name, typeof(MeshRenderer));
		g.transform.position = position;
		g.renderer.sharedMaterials = new[] { Mat(name + "Can", null), Mat(name + "Paint", null) };
		return g;
	}

	static GUIText Text(string name, string text)
	{
		GUIText t = new GameObject(name).AddComponent<GUIText>();
		t.text = text;
		return t;
	}

	static Texture2D Tex(string name, int size, Color? fill = null)
	{
		Texture2D t = new Texture2D(size, size) { name = name };
		if (fill.HasValue)
		{
			Color[] p = t.GetPixels();
			for (int i = 0; i < p.Length; i++) p[i] = fill.Value;
			t.SetPixels(p);
		}
		return t;
	}

	static Material Mat(string name, Texture texture)
	{
		Material m = new Material(Shader.Find("Diffuse")) { name = name };
		if (texture != null) m.mainTexture = texture;
		return m;
	}

	static AudioClip Clip(string name) { return new AudioClip { name = name }; }
	static GUIStyle Style(string name) { return new GUIStyle { name = name }; }
	static GUISkin Skin(string name) { return new GUISkin { name = name }; }
}
