/*
 * Lowers the terrain under the road to just below the road mesh, restores terrain textures from
 * backups, and provides a clickable texture-swapping selector. GenerateDefaultTerrain builds a
 * grid of heightmap samples around the road surface's center, raycasts down onto the road layer at
 * each one, and writes the adjusted height into tmpHeightmap. It then copies tmpHeightmap into
 * terrainInfo and hides and deactivates the road helper objects. backToOriginal copies backupTexs
 * pixels back into the ModifyTerrain textures, yielding once per texture. Both are coroutines, so
 * they only advance when run through StartCoroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class track : MonoBehaviour
{
   public IEnumerator GenerateDefaultTerrain (Vector3 pos) {
		yield return null;
  		EnableKeynodes(false);
		yield return null;
		builtTerrain=true;

		Mesh mesh;
		mesh=(roadSurface.GetComponent(typeof(MeshFilter)) as MeshFilter).mesh;
		var surfaceBounds= mesh.bounds;

		mesh=(roadinnerSurrounding.GetComponent(typeof(MeshFilter)) as MeshFilter).mesh;
		var innerbounds= mesh.bounds;

		mesh=(roadSurrounding.GetComponent(typeof(MeshFilter)) as MeshFilter).mesh;
		var surroundingbounds= mesh.bounds;

		float leftmost;
		float rightmost;
		float topmost;
		float bottommost;

		// The sampled area is the union of the inner and outer surrounding bounds in x and z.
		leftmost =innerbounds.min.x < surroundingbounds.min.x?innerbounds.min.x: surroundingbounds.min.x ;
		rightmost= innerbounds.max.x > surroundingbounds.max.x?innerbounds.max.x:surroundingbounds.max.x;
		topmost = innerbounds.min.z < surroundingbounds.min.z?innerbounds.min.z:surroundingbounds.min.z;
		bottommost = innerbounds.max.z > surroundingbounds.max.z?innerbounds.max.z:surroundingbounds.max.z;

		// The road surface center is converted to heightmap sample indices. For example, center.x
		// 50 with terrainStartLeft 0 and sampleWidth 2 gives 25.
		int centerX = (int)((surfaceBounds.center.x -terrainStartLeft)/sampleWidth);
		int centerZ = (int)((surfaceBounds.center.z -terrainStartForward)/sampleHeight);

		int posX = (int)((pos.x - terrainStartLeft)/sampleWidth);

		int posZ = (int)((pos.z - terrainStartForward)/sampleHeight);

		float ArcRadius = startHeightAdjustAt+pathIndent*2+pathWidth*10;

		// The width in samples covers the combined extent plus a 10-unit margin and the indent
		// padding. For example, an extent of 90 with pathIndent 5 and startHeightAdjustAt 0 gives
		// (90+10+10)/2 = 55.
		int width = (int)(((rightmost-leftmost+10 )+(pathIndent*2+startHeightAdjustAt))/sampleWidth);
		int height = (int)(((bottommost-topmost+10)+(pathIndent*2+startHeightAdjustAt))/sampleHeight);

		List<tPoint> tPoints;
		tPoints= new List<tPoint>();

		for (int firstj = 0; firstj < height; firstj++)
		{
			for (int firsti = 0; firsti < width; firsti++)
			{
					tPoint newPoint = new tPoint();
				    // The grid is centered on centerX, so with centerX 25 and width 55 it starts
				    // at (int)(-2.5) = -2. Negative indices are dropped by the bounds check below.
				    newPoint.x=(int)(centerX-width*0.5f+firsti);
				    newPoint.z=(int)(centerZ-height*0.5f+firstj);
				    tPoints.Add(newPoint);
			}
		}

		int progressCount = 0;
		int count = 0 ;
		int pointsSinceYield = 0;
		foreach (tPoint tmpPoint in tPoints)
		{
			// Points outside the heightmap are skipped rather than written.
			if (tmpPoint.x < 0 || tmpPoint.z < 0 || tmpPoint.x >= terrainInfo.heightmapWidth || ((tmpPoint.z)*terrainInfo.heightmapWidth + (tmpPoint.x)) >=tmpHeightmap.Length)
					continue;
			// tmpHeightmap is row-major, with z as the row and x as the column.
			float terrainHeight = tmpHeightmap[((tmpPoint.z)*terrainInfo.heightmapWidth + (tmpPoint.x))];

			Vector3 sourcePos = Terrain.activeTerrain.transform.position+new Vector3(tmpPoint.x*sampleWidth,terrainHeight*terrainInfo.size.y,tmpPoint.z*sampleHeight);

			var layerMask = 1 << roadlayer;
			RaycastHit hit;
			// The ray starts 100 units above the terrain sample and looks down 410 units, hitting
			// only roadlayer.
			sourcePos.y+=100;
			if (Physics.Raycast(sourcePos , Vector3.down , out hit ,410.0f,layerMask) ) {
				float heightRequired = hit.point.y -lowerPath;
				// The world height is normalized against the terrain's position and height, and
				// lowerPath sinks it below the road. Samples without a hit keep their existing
				// height.
				heightRequired =(heightRequired-Terrain.activeTerrain.transform.position.y)/(terrainInfo.size.y) ;

				tmpHeightmap [(tmpPoint.z)*terrainInfo.heightmapWidth + (tmpPoint.x)]= heightRequired;
				count ++  ;
			}

			pointsSinceYield+=1;
			progressCount+=1;
			// The coroutine yields after every 1001 samples and updates terrainPerc for progress
			// display.
			if(pointsSinceYield > 1000)
			{
				yield return null;

				pointsSinceYield=0;

				terrainPerc = progressCount*1.0f/tPoints.Count;
			}
		}

        float[,] heights = terrainInfo.GetHeights(0,0, terrainInfo.heightmapWidth, terrainInfo.heightmapHeight);

        for (int i = 0; i < terrainInfo.heightmapHeight; i++)
        {
            for (int j = 0; j < terrainInfo.heightmapWidth; j++)
            {
                // GetHeights returns a [row, column] array, so i walks z and j walks x, matching
                // tmpHeightmap's layout.
                heights.SetValue(tmpHeightmap[i*terrainInfo.heightmapWidth+j], i, j);
            }
        }

        terrainInfo.SetHeights(0,0,heights);

        statusval =statusval+10;
        // This first refresh runs while builtTerrain is still true. The second runs after it is
        // cleared and passes true as its last argument.
        RoadMeshUpdate(1,0,"",false);

		(roadinnerSurrounding.renderer).enabled=false;
		(roadSurrounding.renderer).enabled=false;
		(roadSurface.renderer).enabled=false;

        roadSurface.active=false;
        roadSurrounding.active=false;
        roadinnerSurrounding.active=false;

		builtTerrain=false;
		terrainDone=true;

		ModifyTerrain.progressBarFlag=false;

		statusval =statusval+10;
		RoadMeshUpdate(1,0,"",true);
	}

		public IEnumerator backToOriginal () {
    	Texture2D[] textures;
    	textures = new Texture2D[(this.backupTexs.Length)];
    	for (int i = 0 ; i < textures.Length ; i ++ )
    	{
    		textures[i]=(this.gameObject.GetComponent("ModifyTerrain") as ModifyTerrain).terrainTextures[i];
		 	// Only Alpha8, RGB24 and ARGB32 textures are copied pixel by pixel, and they must
		 	// match the size of their backupTexs entry. Other formats are still applied.
		 	if(textures[i].format == TextureFormat.Alpha8 || textures[i].format == TextureFormat.RGB24 || textures[i].format == TextureFormat.ARGB32) {
    			for(int j = 0 ; j < textures[i].width ; j ++ )
    			{
    				for(int k = 0 ; k < textures[i].height ; k ++ )
    				{
    					textures[i].SetPixel(j,k,this.backupTexs[i].GetPixel(j,k));
    				}
    			}
			}
			// Apply runs only after the yield, so each texture updates on the following frame.
			yield return null;
			textures[i].Apply();
		}
		}
}

[System.Serializable]
public class FakeSelector : MonoBehaviour
{
	public int myNumber=0;
	/// <summary>
	/// This value is static, so every FakeSelector shares it. Releasing the mouse on one selector
	/// changes which selector counts as active for all of them.
	/// </summary>
	public static int selectionMode=3;
    public Texture2D normalText;
	public Texture2D overText;
	public Texture2D clickText;
	public Texture2D activeText;
	private bool isnormal=true;
	private bool isover=false;
	public void Start () {
		selectionMode=3;
	}

	public void OnMouseOver () {
	if(isnormal)
	{
		renderer.material.SetTexture("_MainTex",overText);

		isnormal=false;
		isover=true;
	}
	}
	public void OnMouseUp () {

		selectionMode=myNumber;

		renderer.material.SetTexture("_MainTex",normalText);

			isnormal =true;
	}

      public void OnMouseEnter () {
		renderer.material.SetTexture("_MainTex",overText);

			isnormal =false;
			isover = true ;
   }
   	public void OnMouseExit (){
		renderer.material.SetTexture("_MainTex",normalText);

			isnormal =true;
			isover = false;
	}
	public void OnMouseDown () {

		renderer.material.SetTexture("_MainTex",clickText);

			isnormal =false;
	}
	public void Update () {
		if(selectionMode == myNumber && isnormal)
			{
				renderer.material.SetTexture("_MainTex",activeText);

			isnormal =false;
			}
	// A selector that is not selected is reset to its normal texture unless the mouse is over it.
	if(selectionMode != myNumber && ! isover )
			{
				renderer.material.SetTexture("_MainTex",normalText);

			isnormal =true;
			}
	}
	}
