using UnityEngine;
using System.Collections;
using Array = UnityScript.Lang.Array;

public partial class track : MonoBehaviour {

	// Key nodes (KeyNode) of the road, in road order, and the spline points sampled so far.
	public static Array keyNodeArray = new Array();
	public static Array innerNodes = new Array();
	// The road's own mesh; roadSurface, roadSurrounding and roadinnerSurrounding hold the road
	// surface and the roadside strips beyond its left and right edge.
	public static GameObject road;
	public GameObject roadSurface;
	public GameObject roadSurrounding;
	public GameObject roadinnerSurrounding;
	public Transform cube;
	public Transform LookatTransform;
	// Road width, and the spline's sampling distance along x and z.
	public static float pathWidth;
	public static float trackSampleWidth;
	public static float trackSampleHeight;
	// Road, surfaces and roadsides together.
	public static float totalwidth;
	// Fly-by speed and camera height above the road.
	public static float speed = 1;
	public static float camHeight = 3;
	// -1 while no key node is selected.
	public static int selectedNode = -1;
	public static bool terrainDone;
	public static bool roadInit;
	public static bool updateModeFlag;
	// Surface width beyond each road edge, and roadside width beyond the surface.
	public float pathIndent;
	public float startHeightAdjustAt;
	// The road texture repeats every roadUVY units along the road.
	public float roadUVY = 10;
	public float roadHeight = 5;
	// The terrain under the road is lowered this far below it.
	public float lowerPath = 0.5f;
	public int roadlayer = 8;
	// Spline points (Point) of the last rebuild.
	public Array points = new Array();
	// Build progress: 20 once the road is built, 30 and 40 as the terrain is fitted to it.
	public int statusval;
	public float terrainPerc;
	public bool builtTerrain;
	public bool addFlag;
	public bool smoothFlag;
	public int totalPoints;
	public int nodeCountDone;
	public int cubeCount;
	public int faces;
	public int faceCount;
	public int i;
	public float roadLength;
	public float tiltingLeftDistance;
	public float tiltingRightDistance;
	public Vector3 lastPosition;
	public Vector3 lastInnerPoint;
	public Vector3 helperDir;
	public Vector3 startPosCam;
	public Vector3 startPosLookAt;
	public Vector3 camPosBeforeFlyBy;
	public Vector3 camLookAtBeforeFlyBy;
	// The active terrain, its heightmap cell size, size and start corner.
	public Terrain terrain;
	public TerrainData terrainInfo;
	public float sampleWidth;
	public float sampleHeight;
	public float terrainWidth;
	public float terrainHeight;
	public float terrainStartLeft;
	public float terrainStartForward;
	// Working heights, row by row (z * heightmapWidth + x), and the heights kept before the road
	// changed them.
	public float[] tmpHeightmap;
	public float[,] heightmap;
	// Heightmap cells (tPoint) already fitted to the road and to its path.
	public Array tPointsDone = new Array();
	public Array tPointsPathDone = new Array();
	public Texture2D[] backupTexs;
	public ArrayList curveVerticesLeft = new ArrayList();
	public ArrayList curveVerticesRight = new ArrayList();
	public ArrayList roadVerticesLeft = new ArrayList();
	public ArrayList roadVerticesRight = new ArrayList();
	public ArrayList surVerticesLeftInner = new ArrayList();
	public ArrayList surVerticesLeftOuter = new ArrayList();
	public ArrayList surVerticesRightInner = new ArrayList();
	public ArrayList surVerticesRightOuter = new ArrayList();
	public ArrayList roadUV = new ArrayList();
	public ArrayList roadTriangles = new ArrayList();
	public ArrayList roadColors = new ArrayList();
	public ArrayList curveUV = new ArrayList();
	public ArrayList curveTriangles = new ArrayList();
	public ArrayList curveColors = new ArrayList();
	public ArrayList surUV = new ArrayList();
	public ArrayList surTriangles = new ArrayList();
	public ArrayList surColors = new ArrayList();
	public ArrayList surinUV = new ArrayList();
	public ArrayList surinTriangles = new ArrayList();
	public ArrayList surinColors = new ArrayList();
	// Mesh data of the road surface (r), its left roadside (rs) and its right roadside (ris).
	public Vector3[] rv;
	public Vector2[] ru;
	public int[] rt;
	public Color[] rc;
	public Vector3[] rsv;
	public Vector2[] rsu;
	public int[] rst;
	public Color[] rsc;
	public Vector3[] risv;
	public Vector2[] risu;
	public int[] rist;
	public Color[] risc;

	/// <summary>
	/// Builds the road through the waypoints in positions: one key node at each, raised by its
	/// entry in heights and tilted by its entry in tiltings; the spline between them; the road
	/// points, surfaces and meshes; then the terrain fitted to the road (when adjustTerrain is
	/// set), after which RoadMeshUpdate raises ModifyTerrain.alldone. sampleSize is the spline's
	/// sampling distance in heightmap cells and textureScale the road texture's repeat length;
	/// divisions, border and mask are not used.
	/// </summary>
	public virtual void CreateTrack (Array positions, float width, float indent, float surrounding, Array tiltings, Array heights, int sampleSize, int divisions, int border, bool adjustTerrain, Texture2D[] textures, Texture2D mask, float textureScale) {
		TerrainDetails();
		pathWidth = width;
		pathIndent = indent;
		startHeightAdjustAt = surrounding;
		totalwidth = width + 2 * (indent + surrounding);
		trackSampleWidth = sampleSize * sampleWidth;
		trackSampleHeight = sampleSize * sampleHeight;
		roadUVY = textureScale;
		if (textures != null && textures.Length >= 4) {
			StoreTerrainTexs(textures);
		}
		road = RoadObject(road, "Road");
		roadSurface = RoadObject(roadSurface, "RoadSurface");
		roadSurrounding = RoadObject(roadSurrounding, "RoadSurrounding");
		roadinnerSurrounding = RoadObject(roadinnerSurrounding, "RoadInnerSurrounding");
		if (!LookatTransform) {
			LookatTransform = new GameObject("LookAt").transform;
		}
		if (Camera.main) {
			startPosCam = Camera.main.transform.position;
			startPosLookAt = startPosCam + Camera.main.transform.forward * 100;
		}
		keyNodeArray.Clear();
		innerNodes.Clear();
		tPointsPathDone.Clear();
		for (int n = 0; n < positions.length; n++) {
			KeyNode keyNode = new KeyNode();
			keyNode.position = (Vector3)positions[n] + Vector3.up * System.Convert.ToSingle((object)heights[n]);
			keyNode.num = n;
			// A tilted node raises its left edge and lowers its right edge.
			keyNode.leftTilting = System.Convert.ToSingle((object)tiltings[n]);
			keyNode.rightTilting = -keyNode.leftTilting;
			keyNode.ResetTiltingChange();
			keyNode.leftIndent = indent;
			keyNode.rightIndent = indent;
			keyNode.leftSurrounding = surrounding;
			keyNode.rightSurrounding = surrounding;
			keyNodeArray.Add(keyNode);
		}
		// The spline hands its points to StartActionAfterSpline, which builds the road points.
		((cubicHermite)GetComponent("cubicHermite")).RunSpline(true, 0, new Array(), -1);
		InitRoadParams();
		BuiltTriangles();
		statusval = 20;
		if (adjustTerrain) {
			StartCoroutine(GenerateDefaultTerrain(KeyNodeAt(0).position));
		}
		else {
			// Without fitting the terrain the road is finished at once.
			statusval = 40;
			RoadMeshUpdate(1, 0, "", true);
		}
	}

	/// <summary>
	/// A road mesh object that the scene does not hold is made here, on the road layer.
	/// </summary>
	GameObject RoadObject (GameObject roadObject, string objectName) {
		if (roadObject) {
			return roadObject;
		}
		roadObject = new GameObject(objectName);
		roadObject.AddComponent(typeof(MeshFilter));
		roadObject.AddComponent(typeof(MeshRenderer));
		roadObject.layer = roadlayer;
		// GenerateDefaultTerrain casts its rays at the surfaces; the road gets its collider when built.
		if (objectName != "Road") {
			roadObject.AddComponent(typeof(MeshCollider));
		}
		return roadObject;
	}

	/// <summary>
	/// Takes the spline's points and rebuilds the road points of the key nodes they belong to,
	/// starting from lastPosition. Key nodes without new points keep theirs, so totalPoints counts
	/// the road points of every key node.
	/// </summary>
	public virtual void StartActionAfterSpline (Array splinePoints, Vector3 lastPosition) {
		points = splinePoints;
		BuiltSlopes(0, lastPosition);
		totalPoints = 0;
		foreach (KeyNode keyNode in keyNodeArray) {
			totalPoints += keyNode.rightRoadArray.length;
		}
	}

	/// <summary>
	/// Reads the active terrain: its data, heightmap cell size, size and start corner, and copies
	/// its heights into tmpHeightmap. The first read after a reset also keeps them for Restore.
	/// </summary>
	public virtual void TerrainDetails () {
		terrain = Terrain.activeTerrain;
		terrainInfo = terrain.terrainData;
		terrainWidth = terrainInfo.size.x;
		terrainHeight = terrainInfo.size.z;
		sampleWidth = terrainWidth / (terrainInfo.heightmapWidth - 1);
		sampleHeight = terrainHeight / (terrainInfo.heightmapHeight - 1);
		terrainStartLeft = terrain.transform.position.x;
		terrainStartForward = terrain.transform.position.z;
		float[,] heights = terrainInfo.GetHeights(0, 0, terrainInfo.heightmapWidth, terrainInfo.heightmapHeight);
		if (heightmap == null) {
			heightmap = heights;
		}
		CopyToTmpHeightmap(heights);
	}

	/// <summary>
	/// Puts back the heights kept before the road changed them.
	/// </summary>
	public virtual void Restore () {
		if (heightmap == null) {
			return;
		}
		terrainInfo.SetHeights(0, 0, heightmap);
		CopyToTmpHeightmap(heightmap);
	}

	void CopyToTmpHeightmap (float[,] heights) {
		int width = heights.GetLength(1);
		tmpHeightmap = new float[heights.Length];
		for (int z = 0; z < heights.GetLength(0); z++) {
			for (int x = 0; x < width; x++) {
				tmpHeightmap[z * width + x] = heights[z, x];
			}
		}
	}

	static KeyNode KeyNodeAt (int index) {
		return (KeyNode)keyNodeArray[index];
	}

	public virtual void BuiltSlopes (int start, Vector3 innerPoint) {
		if (start == 0) {
			nodeCountDone = 0;
			roadUV.Clear();
			roadTriangles.Clear();
			roadColors.Clear();
			curveUV.Clear();
			curveTriangles.Clear();
			curveColors.Clear();
			surUV.Clear();
			surTriangles.Clear();
			surColors.Clear();
			surinUV.Clear();
			surinTriangles.Clear();
			surinColors.Clear();
			
			nodeCountDone = 0;
			tPointsDone.Clear();
			tPointsPathDone.Clear();		
		}
		else {
			nodeCountDone = start;
		}
		roadLength = 0;
		start = 0;
		int ind = 0;
		int iTotal = 0;
		
		int lastTime = -1;
		int index = keyNodeArray.length-3;
		bool IsTiltingRight = false;
		Vector3 lastPt;
		tiltingLeftDistance = 0;
		bool addTriangles = false;
		tiltingRightDistance = 0;
		int it = 0;
		
		foreach (Point point in points) {
			if (ind >= start) {
				// The first point of each key node clears that node's arrays, so its geometry
				// holds only points from this rebuild.
				if (lastTime != point.Time) {
					tiltingLeftDistance = 0;
					if (keyNodeArray.length > point.Time) {
						KeyNode timeNode = KeyNodeAt((int)point.Time);
						timeNode.leftIntervalArray.Clear();
						timeNode.rightIntervalArray.Clear();
						timeNode.leftRoadArray.Clear();
						timeNode.leftRoadTempArray.Clear();
						timeNode.rightRoadArray.Clear();
						timeNode.rightRoadTempArray.Clear();
						timeNode.leftSurfaceRoadArray.Clear();
						timeNode.rightSurfaceRoadArray.Clear();
						timeNode.leftSurroundingArray.Clear();
						timeNode.rightSurroundingArray.Clear();	
						timeNode.verticeDirArray.Clear();
						timeNode.leftRoadIndentArray.Clear();
						timeNode.rightRoadIndentArray.Clear();
						timeNode.rightSurroundingNodeArray.Clear();
						timeNode.leftSurroundingNodeArray.Clear();
						timeNode.pointsArray.Clear();
						timeNode.ResetTiltingChange(); 
					}
					index += 1;
				}
				innerPoint = GetTerrainPoint(point.position, (int)point.Time, innerPoint, point.curveFlag, it, IsTiltingRight, addTriangles);
				
				// After the first point "it" stays 1, so GetTerrainPoint sees 0 only once.
				if (it == 0) {
					it += 1;
				}
				lastTime = (int)point.Time;
				lastPt = point.position;
				ind += 1;
			}
			else {
				Debug.Log("skipped!");
			}
			iTotal += 1;
		}
		//Special Case to hanlde new nodes added after path keys had been created 
	  	if (keyNodeArray.length>2 && addFlag) {
			Array softSelectArray = new Array(new object[] {keyNodeArray.length - 2,keyNodeArray.length - 1});
			if (KeyNodeAt(keyNodeArray.length - 1).leftTilting!=0 || KeyNodeAt(keyNodeArray.length - 2).leftTilting!=0 || KeyNodeAt(keyNodeArray.length - 3).leftTilting!=0) {
				HandleNodeParams(KeyNodeAt(keyNodeArray.length - 2), softSelectArray, 0, 1);
			}
			if (KeyNodeAt(keyNodeArray.length - 1).rightTilting!=0 || KeyNodeAt(keyNodeArray.length - 2).rightTilting!=0 || KeyNodeAt(keyNodeArray.length - 3).rightTilting!=0) {
				HandleNodeParams(KeyNodeAt(keyNodeArray.length - 2), softSelectArray, 0, 0);
			}
			if (KeyNodeAt(keyNodeArray.length - 1).leftIndent!=pathIndent || KeyNodeAt(keyNodeArray.length - 2).leftIndent!=pathIndent || KeyNodeAt(keyNodeArray.length - 3).leftIndent!=pathIndent) {
				HandleNodeParams(KeyNodeAt(keyNodeArray.length - 2), softSelectArray, 1, 1);
			}
			if (KeyNodeAt(keyNodeArray.length - 1).rightIndent!=pathIndent || KeyNodeAt(keyNodeArray.length - 2).rightIndent!=pathIndent || KeyNodeAt(keyNodeArray.length - 3).rightIndent!=pathIndent) {
				HandleNodeParams(KeyNodeAt(keyNodeArray.length - 2), softSelectArray, 1, 0);
			}
			if (KeyNodeAt(keyNodeArray.length - 1).leftSurrounding!=startHeightAdjustAt || KeyNodeAt(keyNodeArray.length - 2).leftSurrounding!=startHeightAdjustAt || KeyNodeAt(keyNodeArray.length - 3).leftSurrounding!=startHeightAdjustAt) {
				HandleNodeParams(KeyNodeAt(keyNodeArray.length - 2), softSelectArray, 2, 1);
			}
			if (KeyNodeAt(keyNodeArray.length - 1).rightSurrounding!=startHeightAdjustAt || KeyNodeAt(keyNodeArray.length - 2).rightSurrounding!=startHeightAdjustAt || KeyNodeAt(keyNodeArray.length - 3).rightSurrounding!=startHeightAdjustAt) {
				HandleNodeParams(KeyNodeAt(keyNodeArray.length - 2), softSelectArray, 2, 0);
			}
		}
		// Bridge heights have to be set before BuiltTriangles reads the surface arrays.
		HandleBridges();

		if (addFlag) {
			BuiltTriangles();
		}
		
		lastInnerPoint = innerPoint;
		addFlag = false;
	}
	
	/// <summary>
	/// Only key nodes that are not rendered and have distHeightsFlag set get new heights. Starting
	/// at 2 and stopping before the last node means both neighbours i-1 and i+1 always exist.
	/// </summary>
	public virtual void HandleBridges () {
		for (int i = 2;i<keyNodeArray.length-1;i++){
			if (KeyNodeAt(i).renderFlag==false && KeyNodeAt(i).distHeightsFlag) {
				float distance = 0;
				Array DistArray = new Array();
				int l = 0;
				while (l<KeyNodeAt(i).pointsArray.length-1) {
					if (l==0) {
						distance = Vector3.Distance(KeyNodeAt(i-1).position, (Vector3)KeyNodeAt(i).pointsArray[l]);
					}
					else {
						distance += Vector3.Distance((Vector3)KeyNodeAt(i).pointsArray[l-1], (Vector3)KeyNodeAt(i).pointsArray[l]);
					}
					DistArray.Add(distance);
					l++;
				}
				
				// "distance" now holds the length up to the last point that gets a height, so
				// DistArray[l]/distance rises to 1 along the node. The last point in pointsArray
				// gets no new height.
				l = 0;
				while (l<KeyNodeAt(i).pointsArray.length-1) {
					// If the previous node is rendered, heights run from its height toward the
					// terrain under this node. Otherwise they are taken from the next rendered
					// node.
					if (KeyNodeAt(i-1).renderFlag==true) {
						float hdistanceA;
						hdistanceA = (KeyNodeAt(i-1).position.y - terrain.SampleHeight(KeyNodeAt(i).position));
						SetSurfaceHeight(KeyNodeAt(i), l, KeyNodeAt(i-1).position.y - (hdistanceA * ((float)DistArray[l]/distance)));
					}
					else if (KeyNodeAt(i+1).renderFlag==true) {
						float hdistanceB;
						hdistanceB = (terrain.SampleHeight(KeyNodeAt(i-1).position) - KeyNodeAt(i).position.y);
						SetSurfaceHeight(KeyNodeAt(i), l, KeyNodeAt(i).position.y + (hdistanceB * (1 - ((float)DistArray[l]/distance))));
					}
					l++;
				}
				
			}
		}
	}

	/// <summary>
	/// The right edge copies the left edge's height, so the road surface stays level across its
	/// width.
	/// </summary>
	void SetSurfaceHeight (KeyNode keyNode, int index, float height) {
		Vector3 leftPoint = (Vector3)keyNode.leftSurfaceRoadArray[index];
		leftPoint.y = height;
		keyNode.leftSurfaceRoadArray[index] = leftPoint;
		Vector3 rightPoint = (Vector3)keyNode.rightSurfaceRoadArray[index];
		rightPoint.y = leftPoint.y;
		keyNode.rightSurfaceRoadArray[index] = rightPoint;
	}

	public virtual void InitRoadParams() {
	   bool IsTiltingLeft = false;
	   bool IsTiltingRight = false;
	   bool IsLeftIndenting = false;
	   bool IsRightIndenting = false;
	   bool IsLeftHeight = false;
	   bool IsRightHeight = false;
	   //set common params for path creation
	   if (keyNodeArray.length>1) {
			int j = 0;
			while (j<=keyNodeArray.length-1) {
				if (KeyNodeAt(j).leftTilting!=0) {
					 IsTiltingLeft = true;
				}
				if (KeyNodeAt(j).rightTilting!=0) {
					 IsTiltingRight = true;
				}
				if (KeyNodeAt(j).leftIndent!=pathIndent) {
					IsLeftIndenting = true;
				}
				if (KeyNodeAt(j).rightIndent!=pathIndent) {
					IsRightIndenting = true;
				}
				if (KeyNodeAt(j).leftSurrounding!=startHeightAdjustAt) {
					IsLeftHeight = true;
				}
				if (KeyNodeAt(j).rightSurrounding!=startHeightAdjustAt) {
					IsRightHeight = true;
				}
				j++;
			}
			Array softSelArray = new Array(new object[] {2,keyNodeArray.length-1});
			if (IsTiltingLeft) {
				  HandleNodeParams(KeyNodeAt(2), softSelArray, 0, 1);
			}
			if (IsTiltingRight) {
				 HandleNodeParams(KeyNodeAt(2), softSelArray, 0, 0);
			}
			// Indent follows tilting and surrounding height follows both. The passes run in that
			// order from node 2 to the last node.
			if (IsLeftIndenting || IsTiltingLeft) {
			    HandleNodeParams(KeyNodeAt(2), softSelArray,1,1);
			}
			if (IsRightIndenting || IsTiltingRight) {
				HandleNodeParams(KeyNodeAt(2), softSelArray,1,0);
			}
			if (IsLeftHeight || IsLeftIndenting || IsTiltingLeft) {
				HandleNodeParams(KeyNodeAt(2), softSelArray,2,1);
			}
			if (IsRightHeight || IsRightIndenting || IsTiltingRight) {
				HandleNodeParams(KeyNodeAt(2), softSelArray,2,0);
			}
		}
	}

	/// <summary>
	/// Resolves a node range and applies one setting to it. With {2, 7} and node 9 the range is 2 to
	/// 9; an empty selection gives
	/// a range of just the node.
	/// </summary>
	public virtual void HandleNodeParams (KeyNode keyNode, Array softSelArray, int target, int side) {
		int highest;
		int lowest;
		if (softSelArray.length > 0) {
			highest = 0;
			lowest = 10000000;
			foreach (int num in softSelArray) {
				if (num > highest) {
					highest = num;
				}
				if (num < lowest) {
					lowest = num;
				}
			}
			if (keyNode.num>highest) {
				highest = keyNode.num;
			}
			else if (keyNode.num<lowest) {
				lowest = keyNode.num;
			}
		}
		else {
			lowest = keyNode.num;
			highest = keyNode.num;
		}
		// Only target 0 (tilting) calls a routine here. Side 0 is right and any other value is
		// left; the range goes in lowest first.
		if (target==0) {
			if (side==0) {
				AdjustHeights2TiltingRight(lowest,highest);
			}
			else {
				AdjustHeights2TiltingLeft(lowest,highest);
			}
		}
	}
}
