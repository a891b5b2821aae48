/*
 * Builds a race island when the scene starts. It either generates a random heightmap and a closed
 * loop of waypoints, or reads both back from a zipped save file or a downloaded copy, then lays a
 * road along the waypoints and paints, plants and places checkpoints on the terrain. GatherData
 * chooses the path. The expimp flag, set by StoreTerrainData or ApplyTerrainInformation, releases
 * CreateTheWorld, which builds the road and then waits for the static alldone flag before
 * painting, planting and placing checkpoints. Saved data are one line of waypoint x values, one of
 * y values and one of heights. In networked mode the server uploads this text and the other
 * players fetch it through the IslandReady RPC.
 */
using UnityEngine;
using UnityScript.Lang;
using System.Collections;
using System.IO;

[System.Serializable]
public partial class ModifyTerrain : MonoBehaviour
{
	/// <summary>
	/// Heightmap that is generated, saved, imported and painted in place; plainterrain supplies
	/// base heights of the same size, which are added on top.
	/// </summary>
	public TerrainData terrain;
	public TerrainData plainterrain;
	
	/// <summary>
	/// Scales the random offset of each diamond-square step by the current step size a, so the
	/// range is ±a*variation; for a=256 that is ±1.28 before smoothing.
	/// </summary>
	public float variation = 0.005f;
	/// <summary>
	/// Number of waypoints around the loop before the two wrap entries. CreateCheckPoints uses
	/// fixed indices up to 256, which exist only when numberofrays+2 exceeds 256.
	/// </summary>
	public int numberofrays = 257;
	/// <summary>
	/// Largest height change BuildTrack allows between consecutive road points.
	/// </summary>
	public float roadvariation = 0.5f;
	
	/// <summary>
	/// Angle between neighbouring rays; with 257 rays it is 2π/256, so ray 256 sits at 2π, the same
	/// angle as ray 0.
	/// </summary>
	float tf;
	/// <summary>
	/// Rotates the whole loop by a quarter of π radians.
	/// </summary>
	float offset = Mathf.PI * 0.25f;
	
	public Texture2D[] terrainTextures;
	/// <summary>
	/// Road mask texture: PlotTrack draws the road into it and BuildTrack hands it to the track
	/// component.
	/// </summary>
	public Texture2D splatmap;
	
	public static bool progressBarFlag;
	public GameObject loadingText;
	
	/// <summary>
	/// Static flags outlive this component across scene loads, which is why Start resets them.
	/// </summary>
	public static bool islandcreated;
	public static bool splatready;
	public static bool alldone;
	
	public GameObject spawn;
	
	/// <summary>
	/// Copy of the road mask that the blur component widens; CreateTheWorld passes it to PlaceTrees
	/// and PlaceDetails.
	/// </summary>
	public static Texture2D widesplatmap;
	
	public Transform waypointsparent;
	public Transform checkPoint;
	public Transform checkpointsparent;
	public GUITimer timer;
	public Transform torre;
	public Material skyMaterial;
	
	/// <summary>
	/// Becomes true once heights and waypoints are in place, whether generated or imported;
	/// CreateTheWorld waits on it.
	/// </summary>
	bool expimp;
	
	/// <summary>
	/// Waypoint positions, shifted by 1000 on x and z when turned into world points; the last two
	/// entries repeat entries 1 and 2 so the loop closes.
	/// </summary>
	public float[] waypointx;
	public float[] waypointy;
	
	// Detail level of the road mesh that RoadMeshUpdate keeps when it is given a path.
	public float geoQualityFloat = 1;
	
	Zipper zipper;
	
	public ModifyTerrain()
	{
		// Uses the field initializer value of numberofrays, because the constructor body runs
		// after initializers.
		tf = (Mathf.PI * 2)/(numberofrays-1);
	}
	
	public void Start ()
	{
		// Static fields keep their values from an earlier run of the scene, so each one is cleared
		// here.
		splatready = false;
		alldone = false;
		islandcreated = false;
		GUINavegation.loading = false;
		
		expimp = false;
		
		// Two extra slots hold the wrap entries that GenerateTrack and ApplyTerrainInformation
		// fill.
		waypointx = new float[numberofrays+2];
		waypointy = new float[numberofrays+2];
		
		zipper = new Zipper();
		
		StartCoroutine(GatherData());
		
	}
	
	public System.Collections.IEnumerator GatherData() {
		// A saved island was asked for but none exists, so one is generated instead.
		if (!GUISettingss.newisland && !File.Exists(GetPath())) {
			GUISettingss.newisland = true;
		}
		
		yield return null;
		
		// && binds tighter than ||, so this reads mode<2, or (mode 2 and server), or sameisland.
		// Other mode-2 players do nothing here and wait for IslandReady.
		if (GUISettingss.selectionMode < 2 || (GUISettingss.selectionMode==2 && GUIQuabetix.server || GUINavegation.sameisland)) {
			
			// StoreTerrainData sets expimp at once, so CreateTheWorld can proceed in its first
			// frame.
			if (GUISettingss.newisland && !GUINavegation.sameisland) {
				GenerateTerrain();
				GenerateTrack();
				PlotTrack();
				StoreTerrainData();
			}
			else {
				// Both coroutines run without yielding on success, and StartCoroutine runs a
				// coroutine up to its first yield, so the imported waypoints are already set when
				// PlotTrack runs next.
				StartCoroutine(ImportTerrainData());
				PlotTrack();
			}
		
			StartCoroutine(CreateTheWorld());
		}
	}
	
	public System.Collections.IEnumerator CreateTheWorld() {
		while (!expimp) yield return null;
		BuildTrack();
		while (!alldone)
			yield return null;
		CreateSplatmap();
		// SendMessage reaches PlaceTrees and PlaceDetails on every component of this object, this
		// one included.
		gameObject.SendMessage("PlaceTrees",widesplatmap);
		gameObject.SendMessage("PlaceDetails",widesplatmap);
		CreateCheckPoints();
		loadingText.active = false;
		yield return null;
		Terrain theTerrain = Terrain.activeTerrain;
		theTerrain.gameObject.active = false;
		theTerrain.gameObject.active = true;
		
		islandcreated = true;

		RenderSettings.skybox = skyMaterial;
	}
	
	public void GenerateTerrain() {
		// Diamond-square needs a side of 2^k+1, such as 513, so that a starts at 512 and halves
		// cleanly down to 1.
		int x = terrain.heightmapWidth;
		int y = terrain.heightmapHeight;
		float[,] terrainData = terrain.GetHeights(0, 0, x, y);
		float[,] plainTerrainData = plainterrain.GetHeights(0, 0, x, y);
		int a = x-1;
		// Every point, corners included, starts at zero before the midpoint passes.
		for (int i=0; i<x; i++)
			for (int j=0; j<y; j++)
				terrainData[i,j] = 0;
		// Each pass sets square centres from their four corners, then edge midpoints from their
		// four neighbours, then halves a: 512, 256, … 2, stopping at 1.
		while (a>1) { // Diamond     Square
			float half = a * 0.5f;
			for (float i = half; i < x; i += a)
				for (float j = half; j < y; j += a) {
					// Noise shrinks with step size, so large features vary more than fine detail.
					float random = Random.Range(-a*variation, a*variation);
					terrainData[(int)i, (int)j] = (terrainData[(int)(i - half), (int)(j - half)] + terrainData[(int)(i - half), (int)(j + half)] + terrainData[(int)(i + half), (int)(j - half)] + terrainData[(int)(i + half), (int)(j + half)]) / 4 + random;
				}
			for (float i = 0; i < x; i += half) {
				int startY = 0;
				// Rows at even multiples of half start at half and odd rows start at 0, which
				// staggers the midpoints; i=0 gives startY=half.
				if ((i/half)%2==0) startY = (int)half;
				for (float j = startY; j < y; j += a) {
					float random = Random.Range(-a*variation, a*variation);
					// Only points more than half away from every edge are set; points on or near
					// the border keep their current value.
					if (i > half && i < x - half && j > half && j < y - half)
					terrainData[(int)i, (int)j] = (terrainData[(int)i, (int)(j - half)] + terrainData[(int)i, (int)(j + half)] + terrainData[(int)(i + half), (int)j] + terrainData[(int)(i - half), (int)j]) / 4 + random;
				}
			}
			a = (int)half;
		}
		for (int i=0; i<x; i++)
			for (int j=0; j<y; j++)
				terrainData[i,j] += plainTerrainData[i,j];
		// Averages the eight neighbours in place, so already-smoothed cells feed the later ones;
		// the outer ring stays unchanged.
		for (int i=1; i<x-1; i++)
			for (int j=1; j<y-1; j++)
				terrainData[i,j] = (terrainData[i-1,j-1]+terrainData[i-1,j+1]+terrainData[i+1,j-1]+terrainData[i+1,j+1]+terrainData[i,j-1]+terrainData[i,j+1]+terrainData[i+1,j]+terrainData[i-1,j])/8;
		terrain.SetHeights(0, 0, terrainData);
	}
	
	public void CreateSplatmap()	{
		
		int x = terrain.heightmapWidth;
		int y = terrain.heightmapHeight;
		float[,] terrainData = terrain.GetHeights(0, 0, x, y);
		// Reads an alphamap one smaller than the heightmap, for example 512 for 513, and indexes
		// both with the same [i,j].
		float [,,] splatmap = terrain.GetAlphamaps(0,0, x-1, y-1);
		// Largest height step, as a fraction of terrain height, between neighbours before a cell
		// counts as steep.
		float max=0.007f;
		
		for (int i=0; i<x-1; i++)
			for (int j=0; j<y-1; j++) {
				// Assumes four splat layers; every cell starts with none.
				for (int k=0;k<4;k++) splatmap[i,j,k] = 0;
				// Steep cells take layer 2; flat cells take a layer by height band: below 0.1
				// layer 3, below 0.35 layer 0, below 0.45 layer 2.
				if ((j>0 && Mathf.Abs(terrainData[i,j]-terrainData[i,j-1])>max) || (i>0 && Mathf.Abs(terrainData[i,j]-terrainData[i-1,j])>max)){ 
					splatmap[i,j,2] = 1;	
				} else {			
					if (terrainData[i,j]<0.1f) {
						splatmap[i,j,3] = 1;	
					}
					if (terrainData[i,j]>=0.1f && terrainData[i,j]<0.35f) {
						splatmap[i,j,0] = 1;
					}
					if (terrainData[i,j]>=0.35f && terrainData[i,j]<0.45f) {
						splatmap[i,j,2] = 1;				
					}
				} if (terrainData[i,j]>=0.45f) {
						splatmap[i,j,1] = 1;
						splatmap[i,j,2] = 0;
				}

			}
		terrain.SetAlphamaps(0,0, splatmap);
	}
	
	public void GenerateTrack() {
		
		float[] rays = new float[numberofrays+2];
		
		// Base radius swings 680±100 through four lobes around the loop.
		for (int i=0;i<numberofrays;i++) rays[i] = 680 + 100 * Mathf.Cos(4*i*tf);
		
		// The first quarter of rays, 0..64 for 257 rays, is pushed in or out by one constant
		// amount.
		float rand1 = Random.Range(-80f,80f);
		int order = 4 * Random.Range(2,4);
		for (int i=0; i<numberofrays*0.25f; i++) 
			rays[i] += rand1 * 1;
		
		float rand2 = Random.Range(20f,80f);
		int order2 = 4 * Random.Range(2,4);
		// Each later quarter, 65..128, 129..192 and 193..256 for 257 rays, adds a ripple of random
		// amplitude with 8 or 12 cycles per full turn.
		for (int i=(int)(1+numberofrays*0.25f); i<numberofrays*0.5f; i++) 
			rays[i] += rand2 * Mathf.Cos(order2*i*tf);
		
		float rand3 = Random.Range(20f,80f);
		int order3 = 4 * Random.Range(2,4);
		for (int i=(int)(1+numberofrays*0.5f); i<numberofrays*0.75f; i++) 
			rays[i] += rand3 * Mathf.Cos(order3*i*tf);
		
		float rand4 = Random.Range(20f,80f);
		int order4 = 4 * Random.Range(2,4);
		for (int i=(int)(1+numberofrays*0.75f); i<numberofrays; i++) 
			rays[i] += rand4 * Mathf.Cos(order4*i*tf);
		
		// Wrap entries copy rays 1 and 2; their angles, 2π+tf and 2π+2tf, land on those of rays 1
		// and 2.
		rays[numberofrays] = rays[1];
		rays[numberofrays+1] = rays[2];
		
		for (int i=0;i<numberofrays+2;i++) {
			// Converts polar to planar coordinates, rotated by offset.
			float offsetrad = i*tf;
			float ray = rays[i];
			waypointx[i] = ray*Mathf.Cos(offsetrad+offset);
			waypointy[i] = ray*Mathf.Sin(offsetrad+offset);
		}
	}
	
	public void BuildTrack() {

		Array pos = new Array();
		Array zero = new Array();
		Array up = new Array();
				
		float y1=0;
		float y2=0;
		float y3=0;
		
		for (int i=0;i<numberofrays+2;i++) {
			
			float x = waypointx[i];
			float z = waypointy[i];
			// Waypoints are shifted by 1000 on x and z into world space before the height is
			// sampled.
			float y = Terrain.activeTerrain.SampleHeight(new Vector3(x+1000,0,z+1000));
			
			// y1 is the previous point's height and y3 the first point's height.
			if (i==0) {
				y1 = y;
				y3 = y;
			}
			
			// Most points may climb or drop at most roadvariation from the previous one. The last
			// 19 before the wrap ramp linearly from y2 to y3; for 257 rays, index 238 gets 1/19 of
			// the gap and index 256 reaches y3.
			if (i<=numberofrays-20 || i>=numberofrays) {
				if (y-y1>roadvariation) y = y1+roadvariation;
				if (y1-y>roadvariation) y = y1-roadvariation;
				if (i==numberofrays-20) y2 = y;
			}
			else y = y2+((y3-y2)/19)*(i-(numberofrays-20));
			
			// Points 30 to 33 all take point 29's height, since each copies the previous one,
			// which keeps the start area level.
			switch (i) {
			case 30:
			case 31:
			case 32:
			case 33:
				y = y1;
				break;
			}
			
			// Road points never go below height 22.
			if (y<22) y = 22;
			
			pos.Add(new Vector3(x+1000,y,z+1000));
			// zero and up get one 0 entry for each road point.
			zero.Add(0);
			up.Add(0);
			
			// Spawn sits 4 units above point 31 and 2 units further along z.
			if (i==31) spawn.transform.position = new Vector3(x+1000,y+4,z+1002);
			y1 = y;
			
		}
		int size = 1;
		int ndivs = 2;
		int nborder = 1;
		int tscale = 10;
		
		track theTrack = (track)gameObject.GetComponent("track");
		theTrack.CreateTrack(pos,20,6,20,zero,up,size,ndivs,nborder,true,terrainTextures,splatmap,tscale);
	}
	
	public void CreateCheckPoints() {
		// Checkpoints go at fixed indices: 32 starts the timer, 64, 128, 192 and 256 are numbered
		// 1 to 4 with yaw alternating 315 and 45, and 30 finishes, just before the start.
		for (int i=0;i<numberofrays+2;i++) {
			float x = waypointx[i];
			float z = waypointy[i];
			float y = Terrain.activeTerrain.SampleHeight(new Vector3(x+1000,0,z+1000));
			// Same floor as BuildTrack, so the gates sit on the road.
			if (y<22) y = 22;
			if (i==32) {
				Transform newcp = (Transform)Instantiate(checkPoint,new Vector3(x+1000,y+4.8f,z+1000),transform.rotation);
				newcp.name = "CP"+0;
				GameObject findcp = GameObject.Find(newcp.name);
				findcp.transform.parent = checkpointsparent;
				CheckPointsControl CPc = (CheckPointsControl)findcp.GetComponent("CheckPointsControl");
				CPc.mynumber = 0;
				timer.startCheckPoint = findcp;
				// The tower is placed 10 units above the start gate and 10 units back on z.
				torre.position = new Vector3(x+1000,y+10,z+990);
			}
			if (i==64) {
				Transform newcp = (Transform)Instantiate(checkPoint,new Vector3(x+1000,y+4.8f,z+1000),transform.rotation);
				newcp.name = "CP"+1;
				GameObject findcp = GameObject.Find(newcp.name);
				findcp.transform.parent = checkpointsparent;
				int yangle = 315;
				Vector3 cpangle = findcp.transform.eulerAngles;
				cpangle.y = yangle;
				findcp.transform.eulerAngles = cpangle;
				CheckPointsControl CPc = (CheckPointsControl)findcp.GetComponent("CheckPointsControl");
				CPc.mynumber = 1;
			}
			if (i==128) {
				Transform newcp = (Transform)Instantiate(checkPoint,new Vector3(x+1000,y+4.8f,z+1000),transform.rotation);
				newcp.name = "CP"+2;
				GameObject findcp = GameObject.Find(newcp.name);
				findcp.transform.parent = checkpointsparent;
				int yangle = 45;
				Vector3 cpangle = findcp.transform.eulerAngles;
				cpangle.y = yangle;
				findcp.transform.eulerAngles = cpangle;
				CheckPointsControl CPc = (CheckPointsControl)findcp.GetComponent("CheckPointsControl");
				CPc.mynumber = 2;
			}
			if (i==192) {
				Transform newcp = (Transform)Instantiate(checkPoint,new Vector3(x+1000,y+4.8f,z+1000),transform.rotation);
				newcp.name = "CP"+3;
				GameObject findcp = GameObject.Find(newcp.name);
				findcp.transform.parent = checkpointsparent;
				int yangle = 315;
				Vector3 cpangle = findcp.transform.eulerAngles;
				cpangle.y = yangle;
				findcp.transform.eulerAngles = cpangle;
				CheckPointsControl CPc = (CheckPointsControl)findcp.GetComponent("CheckPointsControl");
				CPc.mynumber = 3;
			}
			if (i==256) {
				Transform newcp = (Transform)Instantiate(checkPoint,new Vector3(x+1000,y+4.8f,z+1000),transform.rotation);
				newcp.name = "CP"+4;
				GameObject findcp = GameObject.Find(newcp.name);
				findcp.transform.parent = checkpointsparent;
				int yangle = 45;
				Vector3 cpangle = findcp.transform.eulerAngles;
				cpangle.y = yangle;
				findcp.transform.eulerAngles = cpangle;
				CheckPointsControl CPc = (CheckPointsControl)findcp.GetComponent("CheckPointsControl");
				CPc.mynumber = 4;
			}
			if (i==30) {
				Transform newcp = (Transform)Instantiate(checkPoint,new Vector3(x+1000,y+4.8f,z+1000),transform.rotation);
				newcp.name = "CP"+5;
				GameObject findcp = GameObject.Find(newcp.name);
				findcp.transform.parent = checkpointsparent;
				CheckPointsControl CPc = (CheckPointsControl)findcp.GetComponent("CheckPointsControl");
				CPc.mynumber = 5;
				timer.finishCheckPoint = findcp;
			}
		}
	}
	
	public void StoreTerrainData() {
		
		string path = GetPath();
		
		GameObject terrainObject = Terrain.activeTerrain.gameObject;
		int x = terrain.heightmapWidth;
		int y = terrain.heightmapHeight;
		float[,] terrainData = terrain.GetHeights(0, 0, x, y);
		System.Text.StringBuilder terrainInfo = new System.Text.StringBuilder();
		
		for (int i=0;i<numberofrays+2;i++) terrainInfo.Append(waypointx[i]+" ");
		terrainInfo.Append("\n");
		for (int i=0;i<numberofrays+2;i++) terrainInfo.Append(waypointy[i]+" ");
		terrainInfo.Append("\n");
		
		// Heights go first-index-major, the same order in which ApplyTerrainInformation reads them
		// back as i*width+j.
		for (int columnIndex=0; columnIndex<y; columnIndex++) {
			for (int rowIndex=0; rowIndex<x; rowIndex++) {
				terrainInfo.Append(terrainData[columnIndex,rowIndex]+" ");
			}
		}

		// Overwrites any earlier island at the same path.
		StreamWriter sfile = new StreamWriter(path);
		string finalinfo = Zipper.ZipString(terrainInfo.ToString());
		sfile.WriteLine(finalinfo);
		sfile.Close();

		// Releases CreateTheWorld.
		expimp = true;
		// Only the server of a networked game shares a freshly generated island.
		if (GUISettingss.selectionMode==2 && GUIQuabetix.server && !GUINavegation.sameisland)
			StartCoroutine(UploadTerrainData(finalinfo));
	}
	
	public string GetPath()
	{
		
		// Default folder is "Saved" beside the data path.
		string path = Application.dataPath + "/Saved";
		if (Application.platform==RuntimePlatform.OSXEditor)
			path = Application.dataPath.Substring(0,Application.dataPath.Length-7)+"/Saved";
		string slash = "/";
		if (Application.platform==RuntimePlatform.OSXPlayer) {
			if (Boo.Lang.Runtime.RuntimeServices.ToBool(GUIAbout.macappstore)) {
				path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "/Library/Application Support/Sample Studio/Island Racer";
				Directory.CreateDirectory(path);
			}
			else
				path = Application.dataPath + "/Saved";
		}
		if (Application.platform==RuntimePlatform.WindowsPlayer) {
			string newpath = Application.dataPath;
			// Windows player paths use backslashes throughout.
			newpath = newpath.Replace("/","\\");
			path = newpath + "\\Saved";
			slash = "\\";
		}
		// Creates the folder if it is missing, except on the dashboard player.
		if (Application.platform != RuntimePlatform.OSXDashboardPlayer && !Directory.Exists(path)) Directory.CreateDirectory(path);
		
		path += slash + "Randomized.bkn";
		
		return path;
	}
	
	public System.Collections.IEnumerator ImportTerrainData()
	{
		
		string path = GetPath();
		
		GameObject terrainObject = Terrain.activeTerrain.gameObject; 
		
		if (File.Exists(path)) {
			string terrainInfo = File.ReadAllText(path);
			
			// The file text is already zipped, so it is uploaded as it is.
			if (GUISettingss.selectionMode==2 && GUIQuabetix.server && !GUINavegation.sameisland)
				StartCoroutine(UploadTerrainData(terrainInfo));
			StartCoroutine(ApplyTerrainInformation(terrainInfo));
		
		} else {
			
			// No saved island: in networked mode the game is stopped first, then the Settings
			// scene loads.
			if (GUISettingss.selectionMode == 2) {
				GUINavegation.StopGame();
				yield return new WaitForSeconds(2);
			}
			Application.LoadLevel("Settings");
		}
	}
	
	public System.Collections.IEnumerator UploadTerrainData(string terraindata) {
		
		string gameID = string.Empty;
		// Asks the server for a game id; if the request fails, a random number is used instead.
		WWW hs_id = new WWW("http://www.islandserver.example/IslandRacer/getid.php");
		yield return hs_id;
		if (!string.IsNullOrEmpty(hs_id.error))
			gameID = Random.Range(0,999999999).ToString();
		else
			gameID = hs_id.text;
		
		WWWForm form = new WWWForm();
		form.AddField("gameID", gameID);
		form.AddField("data", terraindata);
		WWW hs_post = new WWW("http://www.islandserver.example/IslandRacer/addisland.php", form);
		yield return hs_post;
		// One retry after a second if the upload fails.
		if (!string.IsNullOrEmpty(hs_post.error)) {
			Debug.Log("ERROR " + hs_post.error);
			yield return new WaitForSeconds(1);
			hs_post = new WWW("http://www.islandserver.example/IslandRacer/addisland.php", form);
			yield return hs_post;
		}
		
		Debug.Log(hs_post.text);
		// Other players receive the id in IslandReady and download the island.
		networkView.RPC("IslandReady",RPCMode.Others,gameID);
	}
	
	public System.Collections.IEnumerator DownloadTerrainData(string gid) {

		string shot_url = "http://www.islandserver.example/IslandRacer/getisland.php?gameID="+gid;
		WWW hs_post = new WWW(shot_url);
		yield return hs_post;
		// On failure the game returns to Settings, as ImportTerrainData does.
		if (!string.IsNullOrEmpty(hs_post.error)){
			print("Error "+hs_post.error);
			
			if (GUISettingss.selectionMode == 2) {
				GUINavegation.StopGame();
				yield return new WaitForSeconds(2);
			}
			Application.LoadLevel("Settings");
			
		} else {
			
			string tdata = hs_post.text;
			StartCoroutine(ApplyTerrainInformation(tdata));
		
		}
		
		// The delete request is sent whether or not the download worked.
		WWW hs_del = new WWW("http://www.islandserver.example/IslandRacer/deleteisland.php?gameID="+gid);
		yield return hs_del;
	}
		
	public System.Collections.IEnumerator ApplyTerrainInformation(string str)
	{
		float myFloat = 0f;
		
		// Every failed check below logs the same message, stops a networked game and loads
		// Settings.
		string text = Zipper.UnzipString(str);
		if (text == null) {
			Debug.Log("Corrupted data detected, terrain import is cancelled!");
			if (GUISettingss.selectionMode == 2) {
				GUINavegation.StopGame();
				yield return new WaitForSeconds(2);
			}
			Application.LoadLevel("Settings");
			yield break;
		}
		// Needs three lines: x values, y values and heights.
		Array linesArr = text.Split("\n"[0]);
		if (linesArr.length < 3) {
			Debug.Log("Corrupted data detected, terrain import is cancelled!");
			if (GUISettingss.selectionMode == 2) {
				GUINavegation.StopGame();
				yield return new WaitForSeconds(2);
			}
			Application.LoadLevel("Settings");
			yield break;
		}
		string line = (string)linesArr[0];
		
		Array arr = line.Split(" "[0]);
		// Each value is followed by a space, so Split also gives a trailing empty entry; only the
		// first numberofrays+2 entries are parsed.
		if (arr.length < numberofrays+2) {
			Debug.Log("Corrupted data detected, terrain import is cancelled!");
			if (GUISettingss.selectionMode == 2) {
				GUINavegation.StopGame();
				yield return new WaitForSeconds(2);
			}
			Application.LoadLevel("Settings");
			yield break;
		}
		
		for (int i=0; i<numberofrays+2; i++) {
			string arri = (string)arr[i];
			// Commas become dots and the invariant culture is used, so values written where a
			// comma is the decimal mark still parse.
			if (float.TryParse(arri.Replace(",","."), System.Globalization.NumberStyles.Float, System.Globalization.NumberFormatInfo.InvariantInfo, out myFloat))
				waypointx[i] = myFloat;
			else {
				Debug.Log("Corrupted data detected, terrain import is cancelled!");
				if (GUISettingss.selectionMode == 2) {
					GUINavegation.StopGame();
					yield return new WaitForSeconds(2);
				}
				Application.LoadLevel("Settings");
				yield break;
			}
		}
		
		line = (string)linesArr[1];
		
		arr = line.Split(" "[0]);
		if (arr.length < numberofrays+2) {
			Debug.Log("Corrupted data detected, terrain import is cancelled!");
			if (GUISettingss.selectionMode == 2) {
				GUINavegation.StopGame();
				yield return new WaitForSeconds(2);
			}
			Application.LoadLevel("Settings");
			yield break;
		}
		
		for (int i=0; i<numberofrays+2; i++) {
			string arri = (string)arr[i];
			if (float.TryParse(arri.Replace(",","."), System.Globalization.NumberStyles.Float, System.Globalization.NumberFormatInfo.InvariantInfo, out myFloat))
				waypointy[i] = myFloat;
			else {
				Debug.Log("Corrupted data detected, terrain import is cancelled!");
				if (GUISettingss.selectionMode == 2) {
					GUINavegation.StopGame();
					yield return new WaitForSeconds(2);
				}
				Application.LoadLevel("Settings");
				yield break;
			}
		}
		
		line = (string)linesArr[2];
		arr = line.Split(" "[0]);
		// Drops the empty entry left after the last space.
		arr.pop();	
		
		float[]	heightData = new float[arr.length];
		
		for (int i=0; i<arr.length; i++) {
			string arri = (string)arr[i];
			if (float.TryParse(arri.Replace(",","."), System.Globalization.NumberStyles.Float, System.Globalization.NumberFormatInfo.InvariantInfo, out myFloat))
				heightData[i] = myFloat;
			else {
				Debug.Log("Corrupted data detected, terrain import is cancelled!");
				if (GUISettingss.selectionMode == 2) {
					GUINavegation.StopGame();
					yield return new WaitForSeconds(2);
				}
				Application.LoadLevel("Settings");
				yield break;
			}
		}
				
		// Needs at least width*height values; extra values are ignored.
		if (heightData.Length < terrain.heightmapHeight * terrain.heightmapWidth) {
			Debug.Log("Corrupted data detected, terrain import is cancelled!");
			if (GUISettingss.selectionMode == 2) {
				GUINavegation.StopGame();
				yield return new WaitForSeconds(2);
			}
			Application.LoadLevel("Settings");
			yield break;
		}
		
		float[,] tData = terrain.GetHeights(0, 0, terrain.heightmapWidth, terrain.heightmapHeight);
		
		for (int i=0; i<terrain.heightmapHeight; i++) {
			for(int j=0; j<terrain.heightmapWidth; j++) {
				// Row-major order: with width 513, tData[1,0] comes from heightData[513].
				tData[i,j] = heightData[(i*terrain.heightmapWidth)+j];
			}
		}
		
		terrain.SetHeights(0, 0, tData);
		expimp = true;
		// Networked players other than the server were skipped in GatherData, so they plot, save
		// locally and build the world here.
		if (GUISettingss.selectionMode==2 && !GUIQuabetix.server && !GUINavegation.sameisland) {
			PlotTrack();
			StoreTerrainData();
			StartCoroutine(CreateTheWorld());
		}
	}
	
	/// <summary>
	/// Draws the waypoint loop, as wide as the road, into the splatmap road mask (road opaque
	/// black, the rest clear) and makes widesplatmap from it, widened by the blur component.
	/// </summary>
	public void PlotTrack() {
		int w = splatmap.width;
		int h = splatmap.height;
		// A new Color array is all (0,0,0,0), so the mask starts fully clear.
		splatmap.SetPixels(new Color[w*h]);
		Vector3 corner = Terrain.activeTerrain.transform.position;
		// Pixels per world unit along each axis.
		float scalex = w/terrain.size.x;
		float scalez = h/terrain.size.z;
		// Half the road width that BuildTrack gives the track, in pixels.
		float radius = Mathf.Max(1, 10*scalex);
		for (int i=0; i<numberofrays+1; i++) {
			Vector2 from = new Vector2((waypointx[i]+1000-corner.x)*scalex, (waypointy[i]+1000-corner.z)*scalez);
			Vector2 to = new Vector2((waypointx[i+1]+1000-corner.x)*scalex, (waypointy[i+1]+1000-corner.z)*scalez);
			// About two samples per pixel of segment length leave no gaps; a 10-pixel segment
			// gives 21 samples.
			int steps = (int)(Vector2.Distance(from, to)*2)+1;
			for (int s=0; s<=steps; s++) {
				Vector2 p = Vector2.Lerp(from, to, (float)s/steps);
				// Tests each pixel centre in the bounding square of the sample against the radius,
				// which gives round caps.
				for (int px=(int)(p.x-radius); px<=(int)(p.x+radius); px++)
					for (int pz=(int)(p.y-radius); pz<=(int)(p.y+radius); pz++)
						if (px>=0 && pz>=0 && px<w && pz<h && Vector2.Distance(p, new Vector2(px+0.5f, pz+0.5f))<=radius)
							splatmap.SetPixel(px, pz, Color.black);
			}
		}
		splatmap.Apply();
		// The plain mask keeps the exact road; the widened copy keeps plants away from its edges.
		widesplatmap = new Texture2D(w, h);
		widesplatmap.SetPixels(splatmap.GetPixels());
		blur widen = (blur)GetComponent("blur");
		widen.ExpandTexture(widen.expandLevel, widesplatmap, splatmap);
		// Tells other scripts that the road mask is ready.
		splatready = true;
	}
	
	/// <summary>
	/// Puts trees at random places on grass where the road mask shows no road.
	/// </summary>
	public void PlaceTrees(Texture2D roadmask) {
		if (terrain.treePrototypes.Length == 0) return;
		System.Collections.Generic.List<TreeInstance> trees = new System.Collections.Generic.List<TreeInstance>();
		// 3000 random tries, so there are at most 3000 trees; tries that land on road or off grass
		// are dropped.
		for (int n=0; n<3000; n++) {
			float u = Random.value;
			float v = Random.value;
			if (!OffRoadGrass(roadmask, u, v)) continue;
			TreeInstance tree = new TreeInstance();
			// Tree positions are 0 to 1 over the terrain, so the height is divided by terrain
			// height.
			tree.position = new Vector3(u, terrain.GetInterpolatedHeight(u, v)/terrain.size.y, v);
			tree.prototypeIndex = Random.Range(0, terrain.treePrototypes.Length);
			tree.widthScale = Random.Range(0.8f, 1.2f);
			tree.heightScale = tree.widthScale;
			tree.color = Color.white;
			tree.lightmapColor = Color.white;
			trees.Add(tree);
		}
		terrain.treeInstances = trees.ToArray();
	}
	
	/// <summary>
	/// Fills every detail layer on grass where the road mask shows no road, and clears it
	/// elsewhere.
	/// </summary>
	public void PlaceDetails(Texture2D roadmask) {
		int res = terrain.detailResolution;
		for (int layer=0; layer<terrain.detailPrototypes.Length; layer++) {
			// A new array for each layer, 1 on off-road grass and 0 elsewhere, indexed [row z,
			// column x].
			int[,] detail = new int[res, res];
			for (int z=0; z<res; z++)
				for (int x=0; x<res; x++)
					if (OffRoadGrass(roadmask, (x+0.5f)/res, (z+0.5f)/res)) detail[z,x] = 1;
			terrain.SetDetailLayer(0, 0, layer, detail);
		}
	}
	
	/// <summary>
	/// u and v run from 0 to 1 over the terrain. Grass is the height band that CreateSplatmap
	/// paints with layer 0; a mask pixel with alpha above 0.5 is road.
	/// </summary>
	bool OffRoadGrass(Texture2D roadmask, float u, float v) {
		// Normalized to 0 to 1 so the bands match CreateSplatmap.
		float height = terrain.GetInterpolatedHeight(u, v)/terrain.size.y;
		// Without a mask, all grass counts as off-road.
		return height>=0.1f && height<0.35f && (roadmask == null || roadmask.GetPixel((int)(u*roadmask.width), (int)(v*roadmask.height)).a <= 0.5f);
	}
	
	[RPC] public void IslandReady(string GameID) {
		Debug.Log(GameID);
		// Players staying on the same island keep the one they already have.
		if (!GUINavegation.sameisland)
			StartCoroutine(DownloadTerrainData(GameID));
	}
}
