/*
 * Fits terrain heights to a generated path and builds the road meshes that sit on it. tmpHeightmap
 * is a flat, row-major copy of the heightmap. Three coroutines edit it and then write the whole
 * buffer back with SetHeights, and CheckPoint limits the edits to cells listed in tPointsPathDone.
 * On the mesh side, BuiltCurvedRoad gathers per-node vertices. BuiltTriangles turns the samples of
 * keyNodeArray into index lists and then calls MeshUpdate, which fills the road surface and the
 * two surrounding meshes. RoadMeshUpdate builds the drivable road mesh at a chosen detail level,
 * and it copies the roadTriangles or curveTriangles lists, so those must be built first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class track : MonoBehaviour {
   
	/// <summary>
	/// Coroutine that sets each path cell to the midpoint of the lowest and highest of its eight
	/// neighbours, counting only neighbours that are path cells themselves, then pushes the buffer
	/// to the terrain.
	/// </summary>
	public virtual IEnumerator SmoothenPath () {
        yield return null;
        foreach(tPoint p in tPointsPathDone){
            int cz = p.z;
            int cx = p.x;
            // Flat index is row times width plus column: with a width of 513, cell x=3, z=2 is at
            // 2*513+3 = 1029. The value read here is only logged.
            float height = tmpHeightmap[cz*terrainInfo.heightmapWidth + cx];
            // The starting values are the ends of the normalized 0..1 height range, so any real
            // neighbour replaces them; if no neighbour passes CheckPoint the result is (0+1)*0.5 =
            // 0.5.
            float lowest = 1;
            float highest = 0;
            int ltx = cx -1;
            int ltz = cz +1;
            if(CheckPoint(ltx , ltz)){
                float ltH =  tmpHeightmap[ltz*terrainInfo.heightmapWidth + ltx];
                if(ltH < lowest ) lowest = ltH;
                if(ltH > highest ) highest = ltH;
            }
            int rtx = cx +1;
            int rtz = cz +1;
            if(CheckPoint(rtx , rtz)){
                float rtH =  tmpHeightmap[rtz*terrainInfo.heightmapWidth + rtx];
                if(rtH < lowest ) lowest = rtH;
                if(rtH > highest ) highest = rtH;
            }
            int lbx = cx -1;
            int lbz = cz -1;
            if(CheckPoint(lbx , lbz)){
                float lbH =  tmpHeightmap[lbz*terrainInfo.heightmapWidth + lbx];
                if(lbH < lowest ) lowest = lbH;
                if(lbH > highest ) highest = lbH;
            }
            int rbx = cx +1;
            int rbz = cz -1;
            if(CheckPoint(rbx , rbz)){
                float rbH =  tmpHeightmap[rbz*terrainInfo.heightmapWidth + rbx];
                if(rbH < lowest ) lowest = rbH;
                if(rbH > highest ) highest = rbH;
            }
            int tx = cx;
            int tz = cz +1;
            if(CheckPoint(tx , tz)){
                float tH =  tmpHeightmap[tz*terrainInfo.heightmapWidth + tx];
                if(tH < lowest ) lowest = tH;
                if(tH > highest ) highest = tH;
            }
            int rx = cx +1;
            int rz = cz;
            if(CheckPoint(rx , rz)){
                float rH =  tmpHeightmap[rz*terrainInfo.heightmapWidth + rx];
                if(rH < lowest ) lowest = rH;
                if(rH > highest ) highest = rH;
            }
            int bx = cx;
            int bz = cz -1;
            if(CheckPoint(bx , bz)){
                float bH =  tmpHeightmap[bz*terrainInfo.heightmapWidth + bx];
                if(bH < lowest ) lowest = bH;
                if(bH > highest ) highest = bH;
            }
            int lx = cx -1;
            int lz = cz;
            if(CheckPoint(lx , lz)){
                float lH =  tmpHeightmap[lz*terrainInfo.heightmapWidth + lx];
                if(lH < lowest ) lowest = lH;
                if(lH > highest ) highest = lH;
            }
            // Neighbours 0.2, 0.3 and 0.25 give (0.3+0.2)*0.5 = 0.25; only the extremes count, not
            // the mean of all neighbours.
            float av = (highest + lowest)*0.5f;
            Debug.Log(cz+" - "+cx+" - "+height+" - "+av);
            // Written in place, so points later in the loop read neighbours that were already
            // smoothed, and the order of tPointsPathDone changes the result.
            tmpHeightmap[cz*terrainInfo.heightmapWidth + cx] = av;
            // One point per frame, so a path of 500 cells takes at least 500 frames before the
            // terrain is updated.
            yield return null;
        }
        // GetHeights only supplies an array of the right shape; every element is overwritten from
        // tmpHeightmap, with the first index being the row (z) and the second the column (x).
        float[,] tData = terrainInfo.GetHeights (0,0, terrainInfo.heightmapWidth, terrainInfo.heightmapHeight);
        // i is not declared in this method, so this loop uses and changes a member of the class.
        for (i = 0; i < terrainInfo.heightmapHeight; i++) {
            for (int j = 0; j < terrainInfo.heightmapWidth; j++) {
                tData.SetValue(tmpHeightmap[i*terrainInfo.heightmapWidth + j], new int[] { i,j});
            }
        }
        terrainInfo.SetHeights(0, 0, tData);
    }
    /// <summary>
    /// Coroutine that lowers the heightmap cell under each path point to the surface found by a
    /// downward raycast, minus lowerPath, then writes the buffer to the terrain. After the first
    /// yield the whole loop runs in one frame.
    /// </summary>
    public virtual IEnumerator AdjustTerrain2Path () {
        yield return null;
        foreach(Point p in points){
            // World position to grid index by truncation: with terrainStartLeft 0 and sampleWidth
            // 2, x = 7.9 gives column 3.
            int centerX = (int) ((p.position.x - terrainStartLeft ) / sampleWidth );
            int centerZ = (int) ((p.position.z - terrainStartForward ) / sampleHeight );
            float height = tmpHeightmap[centerZ*terrainInfo.heightmapWidth + centerX];
            // Rebuilds the world position of the sample; size.y turns the normalized height back
            // into world units.
            Vector3 vect = Terrain.activeTerrain.gameObject.transform.position + new Vector3(centerX*sampleWidth,height*terrainInfo.size.y,centerZ*sampleHeight);
            vect.y += 1;
            // ~1 keeps every layer except layer 0 in the raycast.
            int layerMask =  1;
            layerMask = ~layerMask;
            RaycastHit hit = new RaycastHit();
            // The ray starts 201 units above the sample and reaches 300 units down, so it stops
            // about 99 units below it.
            vect.y += 200;
            if ( Physics.Raycast( vect, -Vector3.up, out hit, 300,layerMask ) ){
                // Hits at or within 10 units below the ray start are ignored, and the cell keeps
                // its height.
                if(!(hit.point.y >= (vect.y -10))){
                    float newHeight = hit.point.y - lowerPath;
                    // Back to the normalized range: with the terrain at y = 0, size.y = 600, a hit
                    // at 120 and lowerPath 0.5, the result is 119.5/600 ≈ 0.199.
                    newHeight = (newHeight-Terrain.activeTerrain.gameObject.transform.position.y)/terrainInfo.size.y;
                    tmpHeightmap[centerZ*terrainInfo.heightmapWidth + centerX] = newHeight;
                }
            }
        }
        float[,] tData = terrainInfo.GetHeights (0,0, terrainInfo.heightmapWidth, terrainInfo.heightmapHeight);
        for (i = 0; i < terrainInfo.heightmapHeight; i++) {
            for (int j = 0; j < terrainInfo.heightmapWidth; j++) {
                tData.SetValue(tmpHeightmap[i*terrainInfo.heightmapWidth + j], new int[] { i,j});
            }
        }
        terrainInfo.SetHeights(0, 0, tData);
    }
   
    /// <summary>
    /// Same raycast fitting as AdjustTerrain2Path, but only for the 3x3 block of cells around one
    /// world position, with a tighter 2-unit threshold.
    /// </summary>
    public virtual IEnumerator AdjustTerrain2Curve (Vector3 pos) {
        int centerX = (int) ((pos.x - terrainStartLeft ) / sampleWidth );
        int centerZ = (int) ((pos.z - terrainStartForward ) / sampleHeight );
        float height = tmpHeightmap[centerZ*terrainInfo.heightmapWidth + centerX];
        float norHeight;
        Vector3 vect;
        RaycastHit hit;
        int layerMask;
        // This local i hides the member of the same name, so the write-back loop below leaves that
        // member untouched.
        int i=0;
        // The centre comes first, then the eight neighbours; each is changed only when CheckPoint
        // finds it among the path cells.
        int[,] offsets = new [,] {{0,0},{-1,-1},{-1,0},{-1,1},{1,1},{1,0},{1,-1},{0,1},{0,-1}};
        while (i < 9){
            int rx = offsets[i,0];
            int rz = offsets[i,1];
            if(CheckPoint(centerX+rx,centerZ+rz)){
                height = tmpHeightmap[(centerZ+rz)*terrainInfo.heightmapWidth + (centerX+rx)];
                vect = Terrain.activeTerrain.gameObject.transform.position + new Vector3((centerX+rx)*sampleWidth,height*terrainInfo.size.y,(centerZ+rz)*sampleHeight);
                vect.y += 1;
                layerMask =  1;
                layerMask = ~layerMask;
                hit = new RaycastHit();
                vect.y += 200;
                if ( Physics.Raycast( vect, -Vector3.up, out hit, 300,layerMask ) ){
                    if(!(hit.point.y >= (vect.y -2)) ){
                        float newHeight = hit.point.y - lowerPath;
                        norHeight = (newHeight-Terrain.activeTerrain.gameObject.transform.position.y)/terrainInfo.size.y;
                        tmpHeightmap[(centerZ+rz)*terrainInfo.heightmapWidth + (centerX+rx)] = norHeight;
                    }
                }
            }
            // One offset per frame, so the terrain is written after nine frames.
            yield return null;
            i+=1;
        }
        float[,] tData = terrainInfo.GetHeights (0,0, terrainInfo.heightmapWidth, terrainInfo.heightmapHeight);
        for (i = 0; i < terrainInfo.heightmapHeight; i++) {
            for (int j = 0; j < terrainInfo.heightmapWidth; j++) {
                tData.SetValue(tmpHeightmap[i*terrainInfo.heightmapWidth + j], new int[] { i,j});
            }
        }
        terrainInfo.SetHeights(0, 0, tData);
    }
    /// <summary>
    /// Linear scan of tPointsPathDone; an empty list gives false. SmoothenPath calls it eight times
    /// per path cell, so the cost grows with the square of the path length.
    /// </summary>
    public virtual bool CheckPoint(int x ,int z){
        bool flag = false;
        foreach(tPoint p in tPointsPathDone){
            if(p.x==x && p.z==z){
                flag=true;
                break;
            }
        }
        return flag ? true : false;
    }
    /// <summary>
    /// Returns, boxed, the ground height under a position, skipping layer 8 (mask 256). The ray
    /// starts 10 above and reaches 20 down; on a miss it returns the raised y, so an input y of 5
    /// gives 15. The argument must be a boxed Vector3, or the cast throws.
    /// </summary>
    public virtual object CheckHeight(object vect){
        int layerMask =  256;
        layerMask = ~layerMask;
        RaycastHit hit = new RaycastHit();
        Vector3 v = (Vector3)vect;
        v.y += 10; 
        if(Physics.Raycast(v, -Vector3.up, out hit, 20,layerMask)){
            return hit.point.y;
        }else{
            return v.y;
        }
    }
  
    /// <summary>
    /// Appends one cross-section of vertices for the current node. Once nodeCountDone reaches
    /// points.length, further calls change nothing.
    /// </summary>
    public virtual void BuiltCurvedRoad (Vector3 rightVert,Vector3 leftVert,Vector3 rightMarginVert,Vector3 leftMarginVert,Vector3 roadRight,Vector3 roadLeft) {
        if(nodeCountDone < points.length){
            curveVerticesRight.Add(rightVert);
            curveVerticesLeft.Add(leftVert);
            surVerticesRightOuter.Add(rightMarginVert);
            // The same right and left vertices feed both the curve lists and the inner surround
            // lists, so those strips share their edge positions.
            surVerticesRightInner.Add(rightVert);
            surVerticesLeftInner.Add(leftVert);
            surVerticesLeftOuter.Add(leftMarginVert);
            roadVerticesRight.Add(roadRight);
            roadVerticesLeft.Add(roadLeft);
            // Two UVs per call, one for each side of the cross-section, to keep them in step with
            // the vertex pairs.
            roadUV.Add(new Vector2(0,0));
            roadUV.Add(new Vector2(1,1));
            faces+=2;
            nodeCountDone+=1;
        }
    }
    /// <summary>
    /// Rebuilds the four index lists from scratch. Every sample after the first joins its vertex
    /// pair to the previous pair with two triangles.
    /// </summary>
    public virtual void BuiltTriangles () {
        roadTriangles.Clear();
        curveTriangles.Clear();
        surTriangles.Clear();
        surinTriangles.Clear();
        // count is the sample number across all nodes; sample n owns vertices 2n (right) and 2n+1
        // (left).
        int count =0;
        for (int x=0;x<keyNodeArray.length;x++){
            for (int y=0;y<keyNodeArray[x].rightRoadArray.length;y++){
                // The first sample has no earlier pair to join.
                if(count>0){
                    if(keyNodeArray[x].renderFlag || keyNodeArray[x].distHeightsFlag){
                        bool flag = true;
                        // A distHeightsFlag node adds no surround triangles when the previous node
                        // renders, or at its first or last sample when the next node renders. Such
                        // nodes never add curve triangles.
                        if(keyNodeArray[x].distHeightsFlag)
                            if(keyNodeArray[x-1].renderFlag || ((y ==(keyNodeArray[x].rightRoadArray.length-1)) && keyNodeArray[x+1].renderFlag) || ((y ==0) && keyNodeArray[x+1].renderFlag)) flag=false;
                        if(flag){
                            if(!keyNodeArray[x].distHeightsFlag){
                                // For count = 3 this adds triangles (4,5,6) and (7,6,5), the quad
                                // between pairs 2 and 3.
                                curveTriangles.Add(count*2 -2);
                                curveTriangles.Add(count*2 -1);
                                curveTriangles.Add(count*2);
                                curveTriangles.Add(count*2 +1);
                                curveTriangles.Add(count*2);                    	
                                curveTriangles.Add(count*2 -1);
                            }
                            surinTriangles.Add(count*2 -2);
                            surinTriangles.Add(count*2 -1);
                            surinTriangles.Add(count*2);
                            surinTriangles.Add(count*2 +1);
                            surinTriangles.Add(count*2);                    	
                            surinTriangles.Add(count*2 -1);
                            surTriangles.Add(count*2 -2);
                            surTriangles.Add(count*2 -1);
                            surTriangles.Add(count*2);
                            surTriangles.Add(count*2 +1);
                            surTriangles.Add(count*2);                    	
                            surTriangles.Add(count*2 -1);
                        }
                    }
                    // Road triangles are added for every pair regardless of flags, so this list
                    // covers bridges and gaps too.
                    roadTriangles.Add(count*2 -2);
                    roadTriangles.Add(count*2 -1);
                    roadTriangles.Add(count*2);
                    roadTriangles.Add(count*2 +1);
                    roadTriangles.Add(count*2);                    	
                    roadTriangles.Add(count*2 -1);
                }         
                count+=1; 
            }
        }	
        // Reads the last two nodes, so keyNodeArray needs at least two entries here.
        SetPathHelper(keyNodeArray[keyNodeArray.length-2].position,keyNodeArray[keyNodeArray.length-1].position);
        // Mesh arrays are rebuilt only once there are at least three samples.
        if(count>2) {
            MeshUpdate();
        }
    }
  
    /// <summary>
    /// Fills the road surface, outer surrounding and inner surrounding meshes from keyNodeArray,
    /// each as a strip of vertex pairs.
    /// </summary>
    public virtual void MeshUpdate () {
        int j=0;	
        Vector3 last = new Vector3();
        // Arrays are reallocated only when totalPoints is positive; otherwise the arrays from an
        // earlier call are reused.
        if(totalPoints>0){
            rv = new Vector3[totalPoints*2];rc = new Color[totalPoints*2];
            ru = new Vector2[totalPoints*2];
            // Two triangles, six indices, for each gap between consecutive pairs.
            rt = new int[(totalPoints-1)*6];
            rsv = new Vector3[totalPoints*2];
            rsu = new Vector2[totalPoints*2];
            rst = new int[(totalPoints-1)*6];
            rsc = new Color[totalPoints*2];
            risv = new Vector3[totalPoints*2];
            risu = new Vector2[totalPoints*2];
            rist = new int[(totalPoints-1)*6];
            risc = new Color[totalPoints*2];
        }
		// Starts at node 1, so node 0 adds no vertices here; j counts pairs across nodes.
		for(int x=1;x<keyNodeArray.length;x++){                    
            for(int dist=0; dist < keyNodeArray[x].rightRoadArray.length;dist++){
                // roadLength is added to and not reset here, so each call adds the full length
                // again.
                if((dist>0) || (x >1) ) roadLength += Vector3.Distance(keyNodeArray[x].pointsArray[dist],last);
                last = keyNodeArray[x].pointsArray[dist];
                rv[j*2] =  keyNodeArray[x].rightSurfaceRoadArray[dist];				
                rv[j*2+1] =  keyNodeArray[x].leftSurfaceRoadArray[dist];					
                rsv[j*2] =  keyNodeArray[x].leftSurfaceRoadArray[dist];					
                rsv[j*2+1] =  keyNodeArray[x].leftSurroundingArray[dist];				
                risv[j*2] =  keyNodeArray[x].rightSurroundingArray[dist];				
                risv[j*2+1] =  keyNodeArray[x].rightSurfaceRoadArray[dist];	
                j+=1;				
            }

        }
        // Copies all but the last six indices, and the road mesh takes surTriangles as well.
        // Entries left unwritten in a new array stay 0 and form the empty triangle (0,0,0).
        for(int t = 0; t <surTriangles.Count-6;t++){
            rt[t] = (int) surTriangles[t];
            rst[t] = (int) surTriangles[t];
            rist[t] = (int) surinTriangles[t];
        }
        roadSurface.active = true;
        roadSurrounding.active = true;
        roadinnerSurrounding.active = true;
        Mesh roadMesh = ((MeshFilter)roadSurface.GetComponent(typeof(MeshFilter))).mesh;
        // Clear comes first so the old triangle indices never refer past the new vertex count
        // while vertices are replaced.
        roadMesh.Clear();
        roadMesh.vertices = rv;roadMesh.colors = rc;
        roadMesh.uv = ru;
        roadMesh.triangles = rt;
        roadMesh.RecalculateNormals();
        // The collider, when present, gets the same mesh that was just built.
        if(roadSurface.GetComponent(typeof(MeshCollider))) ((MeshCollider)roadSurface.GetComponent(typeof(MeshCollider))).sharedMesh =  roadMesh;
        roadMesh = ((MeshFilter)roadSurrounding.GetComponent(typeof(MeshFilter))).mesh;
        roadMesh.Clear();
        roadMesh.vertices = rsv;roadMesh.colors = rsc;
        roadMesh.uv = rsu;
        roadMesh.triangles = rst;
        roadMesh.RecalculateNormals();
        if(roadSurrounding.GetComponent(typeof(MeshCollider))) ((MeshCollider)roadSurrounding.GetComponent(typeof(MeshCollider))).sharedMesh =  roadMesh;
        roadMesh = ((MeshFilter)roadinnerSurrounding.GetComponent(typeof(MeshFilter))).mesh;
        roadMesh.Clear();
        roadMesh.vertices = risv;roadMesh.colors = risc;
        roadMesh.uv = risu;
        roadMesh.triangles = rist;
        roadMesh.RecalculateNormals();
        if(roadinnerSurrounding.GetComponent(typeof(MeshCollider))) ((MeshCollider)roadinnerSurrounding.GetComponent(typeof(MeshCollider))).sharedMesh =  roadMesh;
	}

    /// <summary>
    /// Builds the drivable road mesh, keeping every level-th vertex pair. Unless extraVertices is
    /// 0, it adds small triangles at the four terrain corners.
    /// </summary>
    public virtual void RoadMeshUpdate (int level, int extraVertices, string path, bool renderBridges) {
        rv = new Vector3[totalPoints *2];rc = new Color[totalPoints *2];
        ru = new Vector2[totalPoints *2];
        rt = new int[(totalPoints-1) *6];
        int j=0;	
        float lp = 0;
        Vector3 last = new Vector3();
        float uvVertical = 0;
        for(int x=1;x<keyNodeArray.length;x++){
            for(int dist=0; dist < keyNodeArray[x].rightRoadArray.length;dist++){
                if((dist>0) || (x >1) ) {
                    lp =lp+ Vector3.Distance(last,keyNodeArray[x].pointsArray[dist]);
                    // V grows with the distance travelled along the path: with roadUVY 10, 25
                    // units along gives v = 2.5, so the texture repeats. The first sample of node
                    // 1 gets v = 0.
                    uvVertical =lp/roadUVY;
                }else{
                    uvVertical =0;
                }
                last = keyNodeArray[x].pointsArray[dist];
                rv[j*2] =  keyNodeArray[x].rightRoadArray[dist];				
                rv[j*2+1] =  keyNodeArray[x].leftRoadArray[dist];	
                ru[j*2] = new Vector2(0,uvVertical);					
                ru[j*2+1] = new Vector2(1,uvVertical);
                j+=1;
            }
        }		
        if(renderBridges){
            // renderBridges picks roadTriangles, which cover every pair, over curveTriangles,
            // which leave out some nodes.
            for(int t = 0; t <roadTriangles.Count-6;t++)
                rt[t] = (int) roadTriangles[t];
        }else{
            for(int t = 0; t <curveTriangles.Count-6;t++)
                    rt[t] = (int) curveTriangles[t];
        }
        // Pair-aligned count: rv.Length 200 at level 3 gives 66, already even; 202 at level 3
        // gives 67, bumped to 68.
        int nextLevel = rv.Length/level;
        if(((nextLevel /2.0f) != Mathf.Round(nextLevel/2.0f))) nextLevel +=1;
        Vector3[] vert = new Vector3[nextLevel+extraVertices];
        Vector2[] uv = new Vector2[nextLevel+extraVertices];
        // At level 1 with no extras and N points, this is 3*2N-6 = 6N-6, the same size as rt.
        int[] tri = new int[3*nextLevel-6+extraVertices];
        Color[] col = new Color[nextLevel+extraVertices];
        int count =0;
        // A step of level * 2 moves over whole pairs.
        for(int t = 0; t <rv.Length;t+=level*2){
            vert[count]=rv[t];
            vert[count+1]=rv[t+1];
            uv[count]=ru[t];
            uv[count+1]=ru[t+1];
            col[count]=rc[t];
            col[count+1]=rc[t+1];
            count +=2;
            // Stops when the target is full, even if rv has samples left.
            if(count >= vert.Length) {
                break;
            }
        }

        // Makes sure the first pair of the source is kept.
        if(rv[0] != vert[0]){
            vert[0] = rv[0];
            vert[1] = rv[1];
        }
        // Puts the last source pair into the last two slots before the extra vertices, so the road
        // ends where the path ends.
        if(rv[rv.Length-1 -extraVertices] != vert[vert.Length-1]){
            vert[vert.Length-2 -extraVertices] = rv[rv.Length-2];
            vert[vert.Length-1-extraVertices] = rv[rv.Length-1];
        }

        count =0;
        // Copies the first entries of rt unchanged, so the indices follow the full-resolution
        // numbering.
        for(int t = 0; t <tri.Length-extraVertices;t++){
            tri[count] = rt[t];
            count +=1;
        }
        // The block below writes indices c to c+11 and s to s+11, so extraVertices must be at
        // least 12 when it is not zero.
        if(extraVertices >0){
            int ext = 50;
            int c = vert.Length-extraVertices;
            // Each of the four terrain corners gets a right triangle with 50-unit legs pointing
            // into the terrain along x and z.
            vert[c] = terrain.transform.position + new Vector3(0,0,terrainHeight);
            vert[c+1] = vert[c+0] + new Vector3(ext,0,0);
            vert[c+2] = vert[c+0] + new Vector3(0, 0,-ext);
            vert[c+3] = terrain.transform.position + new Vector3(terrainWidth,0,terrainHeight);
            vert[c+4] = vert[c+3] + new Vector3(-ext,0,0);
            vert[c+5] = vert[c+3] + new Vector3(0, 0,-ext);
            vert[c+6] = terrain.transform.position;
            vert[c+7] = vert[c+6] + new Vector3(ext,0,0);
            vert[c+8] = vert[c+6] + new Vector3(0,0,ext);
            vert[c+9] = terrain.transform.position + new Vector3(terrainWidth,0,0);
            vert[c+10] = vert[c+9] + new Vector3(-ext,0,0);
            vert[c+11] = vert[c+9] + new Vector3(0, 0,ext);
            for(int t =0;t <12;t+=2){
                uv[c+t] = new Vector2(0,0);
                uv[c+t+1] = new Vector2(1,1);
            }
            int s = tri.Length - extraVertices;
            tri[s] = c+1;	tri[s+1] = c+0 ;	tri[s+2] = c+2;	            tri[s+3] = c+3;	tri[s+4] = c+4 ;	tri[s+5] = c+5;	            tri[s+6] = c+6;	tri[s+7] = c+7 ;	tri[s+8] = c+8;	            tri[s+9] = c+11;	tri[s+10] = c+10;	tri[s+11] = c+9;
        }
        // The two end vertices and the extras are not counted; with 40 road vertices this gives
        // 38.
        faceCount = vert.Length-2-extraVertices;

        // The position is reset first, so the lift below is exactly roadHeight*0.01, for example
        // 0.05 for a roadHeight of 5.
        road.transform.position = new Vector3(0,0,0);
        Mesh roadMesh = ((MeshFilter)road.GetComponent(typeof(MeshFilter))).mesh;
        roadMesh.Clear();
        roadMesh.vertices = vert;
        roadMesh.uv = uv;
        roadMesh.triangles = tri;
        roadMesh.RecalculateNormals();
        float upheight = road.transform.position.y + roadHeight * 0.01f;
        Vector3 tempVect =  road.transform.position;
        tempVect.y = upheight;
        road.transform.position = tempVect;
        road.renderer.enabled = true;
        // Rebuilds at full detail with bridges. The empty path passed in stops the recursion after
        // one level.
        if(path != "" && level != GetComponent<ModifyTerrain>().geoQualityFloat){
            RoadMeshUpdate(1,0,"",true);
        }
        // Raises the road by a further 0.06, adds a collider, and sets the shared
        // ModifyTerrain.alldone flag.
        if(statusval==40){
            upheight = road.transform.position.y + 0.06f;
            tempVect =  road.transform.position;
            tempVect.y = upheight;
            road.transform.position = tempVect;
            road.AddComponent(typeof(MeshCollider));
            ModifyTerrain.alldone = true;
        }
    }
}
