/*
 * Builds and maintains road geometry on a terrain, then smooths the terrain heights around it.
 * GetTerrainPoint turns each path sample into left and right road edges, surface points and
 * surrounding points, and appends them to parallel per-sample arrays on a KeyNode. RightIndent2,
 * RecalculateRoadSurface and RecalculateSurrounding later rebuild those points from the stored
 * indents and widths. SplineSmooth thins a run of right-side curve vertices. CheckDone and the
 * AddTo methods keep lists of heightmap cells with a distance per cell, and the Smoothen coroutine
 * blends the tmpHeightmap cells around those road cells and writes the whole heightmap back to the
 * terrain.
 */
using UnityEngine;
using System.Collections;

public partial class track : MonoBehaviour
{
#region references
/// <summary>
/// Walks key nodes from start-1 through end inclusive and, for every sample except the last, sets
/// the right indent from the current geometry and then rebuilds that sample's surface and
/// surrounding points.
/// </summary>
public virtual void RightIndent2(int start, int end) {
       for (int j = start-1; j <= end; j++) {
           KeyNode keyNode = keyNodeArray[j] as KeyNode;
           if (keyNode.rightSurfaceRoadArray.length > 0) {
               for (int i = 0; i < keyNode.rightSurfaceRoadArray.length-1; i++) {
                   Debug.Log(j + " - " + i + " - " + keyNodeArray.length + " - " + keyNode.rightSurfaceRoadArray.length);
                   Debug.Log("right surface: " + keyNode.rightRoadArray[i]);
                   
                   float dist = Vector3.Distance((Vector3)keyNode.pointsArray[i],(Vector3)keyNode.rightRoadArray[i]);
                   // The indent is the centre-to-right-edge distance minus (surrounding width
                   // minus half the path width). For example, distance 5, surrounding 3 and
                   // pathWidth 4 give 5 - (3 - 2) = 4.
                   dist = dist - ((float)keyNode.rightSurroundingNodeArray[i]  - ((pathWidth)*0.5f));
                   keyNode.rightRoadIndentArray[i] = dist;
                   // Surface must be rebuilt before surrounding, because RecalculateSurrounding
                   // reads the new surface point.
                   RecalculateRoadSurface(keyNode,i);
                   RecalculateSurrounding(keyNode,i);
               }
           }
       }
}
/// <summary>
/// Gives the horizontal unit vector from the left edge toward the right edge at the key node's
/// latest sample. Both arrays are indexed by the right array's length, so they must be the same
/// length.
/// </summary>
public virtual Vector3 GetDir(KeyNode keyNode) {
   Vector3 dir  = (Vector3)keyNode.rightRoadArray[keyNode.rightRoadArray.length -1] - (Vector3)keyNode.leftRoadArray[keyNode.rightRoadArray.length -1];
   dir.y = 0;
   dir.Normalize();
   return dir;
}
/// <summary>
/// Pushes the surface points outward from the road edges along the left-to-right axis. For example,
/// right edge (10,0,0), left edge (0,0,0) and right indent 2 give a right surface point of
/// (12,0,0). A negative indent pulls the point inward.
/// </summary>
public virtual void RecalculateRoadSurface(KeyNode keyNode, int nodeNum) {
   ///"the road in direction direction pointing to the right"
   Vector3 direction  = (Vector3)keyNode.rightRoadArray[nodeNum] - (Vector3)keyNode.leftRoadArray[nodeNum];
   direction.Normalize();
   ///一番外側の進行可能地点。ここから外へ出ることはできない。
   keyNode.rightSurfaceRoadArray[nodeNum] = (Vector3)keyNode.rightRoadArray[nodeNum] + (float)keyNode.rightRoadIndentArray[nodeNum]*direction;
   keyNode.leftSurfaceRoadArray[nodeNum] = (Vector3)keyNode.leftRoadArray[nodeNum] + (float)keyNode.leftRoadIndentArray[nodeNum]*-direction;
}
/// <summary>
/// Places the surrounding points one per-sample surrounding width beyond the surface points, then
/// drops each onto the terrain height. It depends on the surface arrays already being current.
/// </summary>
public virtual void RecalculateSurrounding(KeyNode keyNode, int nodeNum) {
   ///"the road in direction direction pointing to the right"
   Vector3 direction  = (Vector3)keyNode.rightRoadArray[nodeNum] - (Vector3)keyNode.leftRoadArray[nodeNum];
   direction.Normalize();
   ///紙の向こう側　右手から見て右側から見える、進行可能地点の外側に表示される環境。
   Vector3 rightSurroundingPoint = (Vector3)keyNode.rightSurfaceRoadArray[nodeNum] + (float)keyNode.rightSurroundingNodeArray[nodeNum]*direction;
   rightSurroundingPoint.y = terrain.SampleHeight(rightSurroundingPoint);
   keyNode.rightSurroundingArray[nodeNum] = rightSurroundingPoint;
   Vector3 leftSurroundingPoint = (Vector3)keyNode.leftSurfaceRoadArray[nodeNum] + (float)keyNode.leftSurroundingNodeArray[nodeNum]*-direction;
   leftSurroundingPoint.y = terrain.SampleHeight(leftSurroundingPoint);
   keyNode.leftSurroundingArray[nodeNum] = leftSurroundingPoint;
}
/// <summary>
/// Same as RecalculateSurrounding, except the width comes from the key node's single
/// rightSurrounding and leftSurrounding values rather than the per-sample arrays.
/// </summary>
public virtual void RecalculateSurrounding2(KeyNode keyNode, int nodeNum) {
   ///"the road in direction direction pointing to the right"
   Vector3 direction  = (Vector3)keyNode.rightRoadArray[nodeNum] - (Vector3)keyNode.leftRoadArray[nodeNum];
   direction.Normalize();
   ///紙の向こう側　右手から見て右側から見える、進行可能地点の外側に表示される環境。
   Vector3 rightSurroundingPoint = (Vector3)keyNode.rightSurfaceRoadArray[nodeNum] + keyNode.rightSurrounding*direction;
   rightSurroundingPoint.y = terrain.SampleHeight(rightSurroundingPoint);
   keyNode.rightSurroundingArray[nodeNum] = rightSurroundingPoint;
   Vector3 leftSurroundingPoint = (Vector3)keyNode.leftSurfaceRoadArray[nodeNum] + keyNode.leftSurrounding*-direction;
   leftSurroundingPoint.y = terrain.SampleHeight(leftSurroundingPoint);
   keyNode.leftSurroundingArray[nodeNum] = leftSurroundingPoint;
}
/// <summary>
/// Computes one road cross-section at pos and records it on the key node. The horizontal direction
/// runs from pos back to lastPos, and its two perpendiculars serve as the left and right sides.
/// </summary>
public virtual Vector3 GetTerrainPoint(Vector3 pos, int keyNodeElement, Vector3 lastPos, int curveFlag, int count, bool tiltingLeftFlag, bool tiltingRightFlag) {
   var keyNode = keyNodeArray[keyNodeElement] as KeyNode;
	Vector3 dir = (lastPos - pos);
	dir.y = 0;
	dir.Normalize();
	Vector3 offset = new Vector3(dir.z,0,-dir.x);
	Vector3 leftForward;
	Vector3 rightForward;

	// The two branches swap which perpendicular counts as right. The swap happens only when count
	// is 0 and nodeCountDone differs from it. In the else branch, dir (0,0,1) gives right (-1,0,0)
	// and left (1,0,0).
	if (nodeCountDone != count && count == 0) {
		leftForward = new Vector3(-dir.z,0,dir.x);
		rightForward  = new Vector3(dir.z,0,-dir.x);
		var tangum = false;
	}else{
		rightForward  = new Vector3(-dir.z,0,dir.x);
		leftForward = new Vector3(dir.z,0,-dir.x);
	}
	float height = 0;
	// 頂点生成
	var rightSurfacePoint = pos + (rightForward ) * (keyNode.rightIndent + ((pathWidth)*0.5f));
	// Surrounding points sit a further surrounding width beyond the surface points and take their
	// height from the active terrain, not from pos.
	var rightSurroundingPoint = pos + (rightForward ) * (keyNode.rightIndent + ((pathWidth)*0.5f) + keyNode.rightSurrounding);
	rightSurroundingPoint.y = Terrain.activeTerrain.SampleHeight(rightSurroundingPoint);

	var leftSurfacePoint = pos + (leftForward) * (keyNode.leftIndent + ((pathWidth)*0.5f));
	var leftSurroundingPoint = pos + (leftForward) * (keyNode.leftIndent + ((pathWidth)*0.5f) + keyNode.leftSurrounding);
	leftSurroundingPoint.y = Terrain.activeTerrain.SampleHeight(leftSurroundingPoint);

	// Surface points stay at the sample's own height, so the edges derived from them are level
	// with pos.
	rightSurfacePoint.y = pos.y;
	leftSurfacePoint.y = pos.y;
	dir = leftSurfacePoint - rightSurfacePoint;
	dir.Normalize();

	//リアルな数値を出すための再調整
	var rightEdge  = rightSurfacePoint + dir * (keyNode.rightIndent + 0);
	// Both edges are measured inward from the right surface point, so they always lie pathWidth
	// apart. With pathWidth 4 and both indents 1, the surface points are 3 units either side of
	// pos, and the edges land 2 units either side.
	var leftEdge = rightSurfacePoint + dir * (keyNode.rightIndent + pathWidth );
	///"distance" with tilting
	if (keyNode.leftRoadArray.length != 0){
		//カウントはpointsではない。しょうがない。count 0で足し算できないので調整
		tiltingLeftDistance += Vector3.Distance(leftEdge,(Vector3)keyNode.leftRoadArray[keyNode.leftRoadArray.length-1]);
		// While this key node already has edges, the distances accumulate as a running total of
		// how far each edge has moved since the previous sample.
		tiltingRightDistance += Vector3.Distance(rightEdge,(Vector3)keyNode.rightRoadArray[keyNode.rightRoadArray.length-1]);  	
	}else if(keyNodeElement > 0 && keyNodeArray.length > 1 && (keyNodeArray[keyNodeElement-1] as KeyNode).leftRoadArray.length > 0){
		// For a key node's first sample, the totals restart from the distance to the previous key
		// node's last edges, which carries the measurement across the node boundary.
		tiltingLeftDistance = Vector3.Distance(leftEdge,(Vector3)(keyNodeArray[keyNodeElement-1] as KeyNode).leftRoadArray[(keyNodeArray[keyNodeElement-1] as KeyNode).leftRoadArray.length-1]);
		tiltingRightDistance = Vector3.Distance(rightEdge,(Vector3)(keyNodeArray[keyNodeElement-1] as KeyNode).rightRoadArray[(keyNodeArray[keyNodeElement-1] as KeyNode).rightRoadArray.length-1]);  	
	}
	// The interval arrays grow on every call, outside the points check below.
	keyNode.leftIntervalArray.Add(tiltingLeftDistance);
	keyNode.rightIntervalArray.Add(tiltingRightDistance);
	//頂点登録
	if (points.length > 0) {
		///本来左!　カメラ使う人から右
		keyNode.leftRoadArray.Add(leftEdge);
		// Each array in this block gets one entry per call, so index i refers to the same sample
		// in all of them. RightIndent2 and the Recalculate methods rely on that alignment.
		keyNode.leftRoadTempArray.Add(leftEdge);

		keyNode.rightRoadArray.Add(rightEdge);
		keyNode.rightRoadTempArray.Add(rightEdge);

		keyNode.leftSurfaceRoadArray.Add(leftSurfacePoint);
		keyNode.rightSurfaceRoadArray.Add(rightSurfacePoint);

		keyNode.leftSurroundingArray.Add(leftSurroundingPoint);
		keyNode.rightSurroundingArray.Add(rightSurroundingPoint);

		keyNode.verticeDirArray.Add(rightForward);

		keyNode.leftRoadIndentArray.Add(keyNode.leftIndent);
		keyNode.rightRoadIndentArray.Add(keyNode.rightIndent);
		keyNode.rightSurroundingNodeArray.Add(keyNode.rightSurrounding);
		keyNode.leftSurroundingNodeArray.Add(keyNode.leftSurrounding);
		keyNode.pointsArray.Add(pos);

		//ノードのやりとりが終わったらterrainの更新始める
		keyNode.deformTerrain = true;
	}
	// The returned pos is also kept in lastPosition for the next call.
	lastPosition = pos;
	return lastPosition;
}
// "determine heights of tilting"
public virtual int TiltingHeight(Point p) {
   // Reads the key nodes at p.Time-1 and p.Time after truncating to int, so p.Time must be between
   // 1 and the last key node index.
   if(((KeyNode)keyNodeArray[(int)(p.Time -1)]).leftTilting != 0 || ((KeyNode)keyNodeArray[(int)(p.Time-1)]).rightTilting != 0 || ((KeyNode)keyNodeArray[(int)p.Time]).leftTilting != 0 || ((KeyNode)keyNodeArray[(int)p.Time]).rightTilting != 0 ) {
       return 0;
   }
   return 0;
}

/// <summary>
/// Keeps only turning points of the right-side curve between curveStartNode and curveEndNode. It
/// tracks whether the step length between consecutive vertices is growing or shrinking, and keeps
/// the vertex where that trend reverses. curveStartNode must be at least 1, because the vertex
/// before it seeds the result.
/// </summary>
public virtual void SplineSmooth(int curveStartNode, int curveEndNode) {
       #region splinesmooth

       UnityScript.Lang.Array newVerticesRight = new UnityScript.Lang.Array();
       newVerticesRight.Add(curveVerticesRight[curveStartNode-1]);
       newVerticesRight.Add(curveVerticesRight[curveStartNode]);
       float dist = 0;
       string direction = string.Empty;
       int straightPoints = 0;
       Vector3 prevPos = (Vector3)curveVerticesRight[curveStartNode-1];
       Vector3 lastKeptPos = (Vector3)curveVerticesRight[curveStartNode-1];
       // A reversal vertex is kept only if it lies more than this many units from the last kept
       // vertex.
       int distance = 1;
       for (int i = curveStartNode; i <= curveEndNode ;i++) {
           var newDist = Vector3.Distance((Vector3)curveVerticesRight[i],prevPos);
           // Example with step lengths 1,2,3,4,2: the first step only counts, the second sets
           // "incr", the third and fourth bring straightPoints to 3, and the fifth reverses and
           // keeps the vertex after step four, then resets the count.
           if (newDist > dist && direction == "decr" && straightPoints > 2) {
               if (Vector3.Distance(lastKeptPos,(Vector3)curveVerticesRight[i-1]) > distance) {
                   newVerticesRight.Add(curveVerticesRight[i-1]);
                   lastKeptPos = (Vector3)curveVerticesRight[i-1];
                   direction = "incr";
                   straightPoints = 0;
               }
           }else if (newDist < dist && direction == "incr" && straightPoints > 2) {
               if (Vector3.Distance(lastKeptPos,(Vector3)curveVerticesRight[i-1]) > distance) {
                   newVerticesRight.Add(curveVerticesRight[i-1]);
                   lastKeptPos = (Vector3)curveVerticesRight[i-1];
                   direction = "decr";
                   straightPoints = 0;
               }
           }else if (direction == string.Empty && dist != 0){
               if(dist > newDist) {
                   direction = "decr";
               }else{
                   direction = "incr";
               }
           }else{
               straightPoints++;
           }
           dist = newDist;
           prevPos = (Vector3)curveVerticesRight[i];
       }
       // Unity's Vector3 inequality compares approximately, so an end vertex already within a tiny
       // distance is not appended again.
       if ((Vector3)newVerticesRight[newVerticesRight.length-1] != (Vector3)curveVerticesRight[curveEndNode]) {
           newVerticesRight.Add(curveVerticesRight[curveEndNode]);
       }
       #endregion

       innerNodes.Clear();
       UnityScript.Lang.Array innerVerticesRight = new UnityScript.Lang.Array();

       int farNodesBefore = curveEndNode - curveStartNode;
       int innerNodesCount = innerNodes.length;
       int counter = 1;
       ArrayList list = new ArrayList();
       list = curveVerticesRight;
       for (int j = curveStartNode; j < curveStartNode + innerNodesCount-2 ; j++) {
           if ((j - 1) - farNodesBefore > 0) {
               curveVerticesRight[j-1] = innerNodes[counter];
           }else if(curveStartNode + innerNodesCount-2 < curveVerticesRight.Count) {
               curveVerticesRight.Insert(j, innerNodes[counter]);
           }else{
               curveVerticesRight.Add(innerNodes[counter]);
           }
           Instantiate(cube,(Vector3)curveVerticesRight[j-1],cube.rotation);
           if (j < curveVerticesRight.Count) { 
               Debug.Log(curveVerticesRight[j]);
           }

           Vector3 flatPos = ((Vector3)curveVerticesRight[j]);
           flatPos.y = 0;     
           Vector3 flatPrevPos = ((Vector3)curveVerticesRight[j-1]);
           flatPrevPos.y = 0;         

           Vector3 dir = flatPos - flatPrevPos;
           dir.Normalize();
           Vector3 offset = new Vector3(-dir.z,0,dir.x);
           // The left vertex is offset from the right one along the flattened segment's
           // perpendicular by pathWidth plus twice pathIndent.
           var newPos = (Vector3)curveVerticesRight[j] + offset*(2*pathIndent + pathWidth);
           if ((j - 1) - farNodesBefore > 0) {
               curveVerticesLeft[j-1] = newPos;
           }else if(curveStartNode + innerNodesCount-2 < curveVerticesRight.Count) {
               curveVerticesLeft.Insert(j, newPos);
           }else{
               curveVerticesLeft.Add(newPos);
           }
           counter++;
       }
       MeshUpdate();
}


/// <summary>
/// Returns false when a cell at (x,z) is already recorded with a smaller distance in tPointsDone.
/// It also returns false when the cell is in tPointsPathDone with a smaller distance and dist2Node
/// is within dist2Pos plus 1.3 sample sizes. Otherwise it returns true.
/// </summary>
public virtual bool CheckDone(float z, float x, float dist, float dist2Node, float dist2Pos, float biggestSample) {
   bool check = false;
   foreach(tPoint done in tPointsDone) {
       if(done.x == x && done.z == z && done.dist < dist) {
           check = true;
           break;
       }
   }
   
   if(!check) {
       foreach(tPoint pathDone in tPointsPathDone) { 
           // For example, biggestSample 2 gives a tolerance of 2.6 added to dist2Pos.
           if(pathDone.x == x && pathDone.z == z && pathDone.dist < dist && dist2Node < dist2Pos + (biggestSample*1.3f)) {
               check = true;
               break;
           }
       }
   }
   return !check;
}

/// <summary>
/// Records a cell's distance, raising the stored distance of the first matching cell whose value is
/// smaller than dist.
/// </summary>
public virtual void AddTotPointArray(int x, int z, float dist) {
   var flag = true;
   var change = false;
   for (int k = 0; k < tPointsDone.length; k++) {
       tPoint done = (tPoint)tPointsDone[k];
       if(done.x == x && done.z == z) {
           if(done.dist < dist) {
               change = true;
               done.dist = dist;
               tPointsDone[k] = done;
               break;
           }
       }
   }
   // A new entry is appended whenever no raise happened, including when a match exists with an
   // equal or larger distance, so one cell can appear more than once.
   if(!(change == flag )) {
       tPoint newPoint = new tPoint();
       newPoint.x = x;
       newPoint.z = z;
       newPoint.done = true;
       newPoint.dist = dist;
       tPointsDone.Add(newPoint);
   }
}
/// <summary>
/// Same rule as AddTotPointArray, applied to the path cell list.
/// </summary>
public virtual void AddTotPointPathArray(int x, int z, float dist) {
   var flag = true;
   var change = false;
   for (int k = 0; k < tPointsPathDone.length; k++) { 
       tPoint done = (tPoint)tPointsPathDone[k];
       if(done.x == x && done.z == z) {
           if(done.dist < dist) {
               change = true;
               done.dist = dist;
               tPointsPathDone[k] = done;
               break;
           }
       }
   }
   if(!(change == flag)) {
       tPoint newPoint = new tPoint();
       newPoint.x = x;
       newPoint.z = z;
       newPoint.done = true;
       newPoint.dist = dist;
       tPointsPathDone.Add(newPoint);
   }
}


/// <summary>
/// Smooths the heightmap around road cells in tmpHeightmap and pushes the whole map to the terrain.
/// </summary>
public virtual IEnumerator Smoothen() {
   // Waits one frame before any work starts.
   yield return null;
   smoothFlag = true;
   // An empty list is seeded with four cells per sample: both surface points and both surrounding
   // points of every key node.
   if (tPointsDone.length == 0) {
       foreach(KeyNode keynode in keyNodeArray) {
           for (int i = 0; i < keynode.rightSurfaceRoadArray.length ; i++) {
               tPoint newPoint = new tPoint();
               /// キーノードにあるrightSurfaceRoadArray[i] マイナス terrainstartleft割る samplewidth;
               int posX = System.Convert.ToInt32((((Vector3)keynode.rightSurfaceRoadArray[i]).x -terrainStartLeft)/sampleWidth);
               // World position converts to a cell by offset over sample size, rounded to the
               // nearest integer. For example, x 12.5, start 10 and width 0.5 give cell 5.
               int posZ = System.Convert.ToInt32((((Vector3)keynode.rightSurfaceRoadArray[i]).z -terrainStartForward)/sampleHeight);
               newPoint.x = posX;
               newPoint.z = posZ;
               tPointsDone.Add(newPoint);
               newPoint = new tPoint();

               posX = System.Convert.ToInt32((((Vector3)keynode.leftSurfaceRoadArray[i]).x -terrainStartLeft)/sampleWidth);
               posZ = System.Convert.ToInt32((((Vector3)keynode.leftSurfaceRoadArray[i]).z -terrainStartForward)/sampleHeight);
               newPoint.x = posX;
               newPoint.z = posZ;
               tPointsDone.Add(newPoint);
               newPoint = new tPoint();

               posX = System.Convert.ToInt32((((Vector3)keynode.leftSurroundingArray[i]).x -terrainStartLeft)/sampleWidth);
               posZ = System.Convert.ToInt32((((Vector3)keynode.leftSurroundingArray[i]).z -terrainStartForward)/sampleHeight);
               newPoint.x = posX;
               newPoint.z = posZ;
               tPointsDone.Add(newPoint);
               newPoint = new tPoint();

               posX = System.Convert.ToInt32((((Vector3)keynode.rightSurroundingArray[i]).x -terrainStartLeft)/sampleWidth);
               posZ = System.Convert.ToInt32((((Vector3)keynode.rightSurroundingArray[i]).z -terrainStartForward)/sampleHeight);
               newPoint.x = posX;
               newPoint.z = posZ;
               tPointsDone.Add(newPoint);
           }
       }
   }
   //スムーズに処理
   foreach (tPoint tPoints in tPointsDone) {
       int cz = tPoints.z;
       int cx = tPoints.x;
       // tmpHeightmap is row-major, with z as the row and x as the column. Each cell needs all
       // eight neighbours, so it must lie at least one cell inside the map edge.
       float height = tmpHeightmap[cz * terrainInfo.heightmapWidth + cx];
       // Starting values that assume normalised heights between 0 and 1, so the first neighbour
       // read replaces both.
       float lowest = 1;
       float highest = 0;
       int ltx;
       int ltz;
       if(smoothFlag) {
           ltx = cx-1;
           ltz = cz+1;
       }else{
           ltx = cx;
           ltz = cz+1;
       }
       float ltH = tmpHeightmap[ltz * terrainInfo.heightmapWidth + ltx];
       if (ltH < lowest) lowest = ltH;
       if (ltH > highest) highest = ltH;

       int rtx;
       int rtz;
       if(smoothFlag) {
           rtx = cx+1;
           rtz = cz+1;
       }else{
           rtx = cx+1;
           rtz = cz;
       }
       float rtH = tmpHeightmap[rtz * terrainInfo.heightmapWidth + rtx];
       if (rtH < lowest) lowest = rtH;
       if (rtH > highest) highest = rtH;

       //bottom
       int lbx;
       int lbz;
       if(smoothFlag) {
           lbx = cx-1;
           lbz = cz-1;
       }else{
           lbx = cx;
           lbz = cz-1;
       }
       float lbH = tmpHeightmap[lbz * terrainInfo.heightmapWidth + lbx];
       if (lbH < lowest) lowest = lbH;
       if (lbH > highest) highest = lbH;

       int rbx;
       int rbz;
       if(smoothFlag) {
           rbx = cx+1;
           rbz = cz-1;
       }else{
           rbx = cx+1;
           rbz = cz-1;
       }
       float rbH = tmpHeightmap[rbz * terrainInfo.heightmapWidth + rbx];
       if (rbH < lowest) lowest = rbH;
       if (rbH > highest) highest = rbH;

       //上
       int tx = cx;
       int tz = cz+1;
       float tH = tmpHeightmap[tz * terrainInfo.heightmapWidth + tx];
       if (tH < lowest) lowest = tH;
       if (tH > highest) highest = tH;

       //右
       int rx = cx+1;
       int rz = cz;
       float rH = tmpHeightmap[rz * terrainInfo.heightmapWidth + rx];
       if (rH < lowest) lowest = rH;
       if (rH > highest) highest = rH;

       //下
       int bx = cx;
       int bz = cz-1;
       float bH = tmpHeightmap[bz * terrainInfo.heightmapWidth + bx];
       if (bH < lowest) lowest = bH;
       if (bH > highest) highest = bH;

       //左
       int lx = cx-1;
       int lz = cz;
       float lH = tmpHeightmap[lz * terrainInfo.heightmapWidth + lx];
       if (lH < lowest) lowest = lH;
       if (lH > highest) highest = lH;

       float av =(highest + lowest)*0.5f;

       // The new height is 80 percent of the cell plus 20 percent of the neighbours' min-max
       // midpoint. For example, height 0.5 with neighbours ranging 0.4 to 0.8 gives av 0.6 and
       // (2.0 + 0.6) * 0.2 = 0.52. Updates happen in place, so later cells read neighbours that
       // may already be smoothed.
       tmpHeightmap[cz * terrainInfo.heightmapWidth + cx] = (height*4 + av)*0.2f;
   }

   // The full heightmap is copied into the [row, column] array that SetHeights expects and written
   // back from the origin.
   float[,] tData = terrainInfo.GetHeights(0, 0, terrainInfo.heightmapWidth, terrainInfo.heightmapHeight);
       for(int k = 0; k < terrainInfo.heightmapHeight; k++) {
           for(int j = 0; j < terrainInfo.heightmapWidth; j++) tData.SetValue(tmpHeightmap[k * terrainInfo.heightmapWidth + j], k, j);
       }

   terrainInfo.SetHeights(0, 0, tData);
}
#endregion


}
