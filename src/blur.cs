/*
 * Builds road alpha masks on Unity textures from the opaque pixels of a source texture. Each
 * source pixel with alpha above 0.5 acts as a centre. ExpandTexture paints a solid black square
 * around it, while SmoothTexture stamps a falloff kernel so the road edge fades out. Both scan the
 * source but write into a separate target, clipping to the target's size, and call Apply once
 * after the scan. SaveTexture writes a result to disk as PNG.
 */
using UnityEngine;
using System.IO;

[System.Serializable]
public class blur : MonoBehaviour
{
	/// <summary>
	/// Square kernels stored row by row, 3x3, 5x5 and 7x7, each with alpha 1 at the centre and
	/// falling off outward.
	/// </summary>
	private float[] level1;
	private float[] level2;
	private float[] level3;
	
	public int smoothLevel;
	public int expandLevel;
	
	public Texture2D sourceTex;
	public Texture2D expandTex;
	public Texture2D targetTex;
		
	// alpha array for smoothing
	public blur()
	{
		level1 = new float[] { 0f, 0.5f, 0f, 0.5f, 1f, 0.5f, 0f, 0.5f, 0f };
		level2 = new float[] { 0f, 0.125f, 0.25f, 0.125f, 0f, 0.125f, 0.25f, 0.5f, 0.25f, 0.125f, 0.25f, 0.5f, 1f, 0.5f, 0.25f, 0.125f, 0.25f, 0.5f, 0.25f, 0.125f, 0f, 0.125f, 0.25f, 0.125f, 0f };
		level3 = new float[] { 0f, 0f, 0.0625f, 0.125f, 0.0625f, 0f, 0f, 0f, 0.0875f, 0.1875f, 0.25f, 0.1875f, 0.0875f, 0f, 0.0625f, 0.1875f, 0.375f, 0.5f, 0.375f, 0.1875f, 0.0625f, 0.125f, 0.25f, 0.5f, 1f, 0.5f, 0.25f, 0.125f, 0.0625f, 0.1875f, 0.375f, 0.5f, 0.375f, 0.1875f, 0.0625f, 0f, 0.0875f, 0.1875f, 0.25f, 0.1875f, 0.0875f, 0f, 0f, 0f, 0.0625f, 0.125f, 0.0625f, 0f, 0f };

	}

	// expands the alpha method for roads when ray is within close boundary of an object
	public virtual void ExpandTexture ( int expandInt, Texture2D tex, Texture2D sourceTex  )
	{ 
		int startInt = 0;
		float[] usedArray = new float[]{};
		int newSize = 0;
		// Levels 0, 1 and 2 give a radius of 1, 2 or 3 and a side of twice the radius plus one.
		// Any other non-negative level leaves the side at 0, so the scan and Apply still run but
		// nothing is written. Negative levels skip both.
		if (expandInt == 0)
		{ 
			startInt = 1;
			usedArray = level1;
			newSize = 3;
		} 
		else if (expandInt == 1)
		{
			startInt = 2;
			usedArray = level2;
			newSize = 5;
		} 
		else if (expandInt == 2)
		{
			startInt = 3;
			usedArray = level3;
			newSize = 7;
		}
		if (expandInt >= 0)
		{
			for (int i = 0; i < sourceTex.width; i++)
			{
				for (int j = 0; j < sourceTex.height; j++)
				{
					if (sourceTex.GetPixel(i,j).a > 0.5f)
					{
						ExpandTextureColor(i,j,startInt, usedArray,newSize,tex,sourceTex);
					}
				}
			}	
			tex.Apply();
		}
	}

	// sets which color to be used in the boundary of the road texture
	public virtual void ExpandTextureColor ( int iPos, int jPos, int startInt, float[] alphaArray, int size, Texture2D tex, Texture2D sourceTex  ){ 

		int counter = 0;
		Color usedColor = new Color(0,0,0,1);
		for (int i = 0; i < size; i++) {
			for (int j = 0; j < size; j++) {
				// Offsets run from minus to plus the radius. With radius 2 at column 0, the two
				// columns left of the edge are skipped rather than wrapped.
				if ((iPos-startInt+i) >= 0 && (jPos-startInt+j) >= 0 && ( iPos-startInt+i) < tex.width && ( jPos-startInt+j) < tex.height ){
					int iUsed = ( iPos-startInt+i );
					int jUsed = ( jPos-startInt+j );
					tex.SetPixel(iUsed, jUsed, usedColor);
				}
				counter += 1;
			}
		}
	}

	// smooth method for roads when ray is within close boundary of an object
	public virtual void SmoothTexture ( int smoothInt, Texture2D tex, Texture2D sourceTex  )
	{ 
		int startInt = 0;
		float[] usedArray = new float[]{};
		int newSize = 0;
		if (smoothInt == 0)
		{ 
			startInt = 1;
			usedArray = level1;
			newSize = 3;
		} 
		else if (smoothInt == 1)
		{
			startInt = 2;
			usedArray = level2;
			newSize = 5;
		} 
		else if (smoothInt == 2)
		{
			startInt = 3;
			usedArray = level3;
			newSize = 7;
		}

		if (smoothInt >= 0)
		{
			for (int i = 0; i < sourceTex.width; i++)
			{
				for (int j = 0; j < sourceTex.height; j++)
				{
					if (sourceTex.GetPixel(i,j).a > 0.5f && smoothInt > -1)
					{
						SetTextureColor(i, j, startInt, usedArray, newSize, tex, sourceTex);
					}
					else if ( newSize > 512 ){
						// This branch counts up to four opaque neighbours. When at least two are
						// opaque, it writes the last neighbour read at half brightness and alpha
						// 0.5.
						Color usedColor = new Color (0,0,0,0);
						int val = 0;
						if (i > 1){
							usedColor = sourceTex.GetPixel(i -1,j);
							if ( usedColor.a > 0.5f ){
								val += 1;
							}
						}
						if ( j > 0 ){
							usedColor = sourceTex.GetPixel(i,j -1);
							if ( usedColor.a > 0.5f ){
								val += 1;
							}
						}
						if ( j < sourceTex.height - 1 ){
							usedColor = sourceTex.GetPixel(i,j+1);
							if ( usedColor.a > 0.5f ){
								val += 1;
							}
						}
						if ( i < sourceTex.width - 1 ){
							usedColor = sourceTex.GetPixel(i+1,j);
							if ( usedColor.a > 0.5f ){
								val += 1;
							}
						}
						if ( val > 1 ){
							usedColor.r *= 0.5f;
							usedColor.b *= 0.5f;
							usedColor.g *= 0.5f;
							usedColor.a = 0.5f;
							tex.SetPixel(i,j, usedColor);
						}
					}
				}	
			}
			tex.Apply();
		}
	}
	
	// sets which color to be used in the boundary of the road texture
	public virtual void SetTextureColor ( int iPos, int jPos, int startInt, float[] alphaArray, int size, Texture2D tex, Texture2D sourceTex  ){ 

		int counter = 0;
		Color usedColor = new Color(0,0,0,1);
		for (int i = 0; i < size; i++) {
			for (int j = 0; j < size; j++) {
				if ((iPos-startInt+i) >= 0 && (jPos-startInt+j) >= 0 && ( iPos-startInt+i) < tex.width && ( jPos-startInt+j) < tex.height ){
					// counter follows the loop order, so the index is i*size+j. At level 1, i=0
					// and j=1 read 0.5, which goes to the pixel one column left of the centre.
					usedColor.a = alphaArray[counter];
					int iUsed = ( iPos-startInt+i );
					int jUsed = ( jPos-startInt+j );
					Color currCol = tex.GetPixel(iUsed,jUsed) ;
					// Writing only a higher alpha keeps the maximum over overlapping stamps. This
					// makes the result independent of scan order, and kernel zeros never overwrite
					// anything.
					if (usedColor.a > currCol.a){
						// The colour starts black, so scaling by 1-alpha leaves RGB at zero and
						// only alpha varies.
						usedColor.r *= (1-usedColor.a);
						usedColor.b *= (1-usedColor.a);
						usedColor.g *= (1-usedColor.a);
						tex.SetPixel(iUsed, jUsed, usedColor);
					}
				}
				counter += 1;
			}
		}
	}
	
	// saves a texture after it is processed
	public virtual void SaveTexture ( Texture2D myTexture, string name  )
	{
		byte[] bytes = null;
		bytes = myTexture.EncodeToPNG();
		// The file goes to the process working directory, and File.WriteAllBytes replaces any
		// existing file of that name.
		string usedName = Directory.GetCurrentDirectory() + "/smoothTex" + name + ".png";
		File.WriteAllBytes(usedName, bytes);
	}
	
	public virtual void Main (  ) {
	}
}
