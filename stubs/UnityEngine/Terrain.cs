// Stand-in for the engine's terrain (UnityEngine): heights, alphamaps, trees and detail layers held as plain data; SampleHeight interpolates the heights.
using System;

namespace UnityEngine
{
	public class SplatPrototype
	{
		public Texture2D texture;
	}

	public class TreePrototype
	{
		public GameObject prefab;
	}

	public class DetailPrototype
	{
		public Texture2D prototypeTexture;
	}

	public struct TreeInstance
	{
		public Vector3 position;
		public float widthScale, heightScale;
		public Color color, lightmapColor;
		public int prototypeIndex;
	}

	public class TerrainData : Object
	{
		float[,] heights = new float[33, 33];
		float[,,] alphamaps;
		int[][,] detailLayers = new int[0][,];
		int alphaRes = 16, detailRes = 32;
		SplatPrototype[] splats = new SplatPrototype[0];
		DetailPrototype[] details = new DetailPrototype[0];
		public Vector3 size = new Vector3(2000f, 600f, 2000f);
		public TreePrototype[] treePrototypes = new TreePrototype[0];
		public TreeInstance[] treeInstances = new TreeInstance[0];

		/// <summary>
		/// This stub takes any size as given and starts a fresh all-zero grid, while Unity clamps
		/// the resolution and rounds it to a power of two plus one.
		/// </summary>
		public int heightmapResolution { set { heights = new float[value, value]; } }
		public int heightmapWidth { get { return heights.GetLength(1); } }
		public int heightmapHeight { get { return heights.GetLength(0); } }

		public float[,] GetHeights(int xBase, int yBase, int width, int height)
		{
			float[,] r = new float[height, width];
			for (int z = 0; z < height; z++)
				for (int x = 0; x < width; x++) r[z, x] = heights[yBase + z, xBase + x];
			return r;
		}

		public void SetHeights(int xBase, int yBase, float[,] values)
		{
			for (int z = 0; z < values.GetLength(0); z++)
				for (int x = 0; x < values.GetLength(1); x++) heights[yBase + z, xBase + x] = Mathf.Clamp01(values[z, x]);
		}

		// x and y from 0 to 1 over the terrain; the height in world units.
		public float GetInterpolatedHeight(float x, float y)
		{
			float fx = Mathf.Clamp01(x) * (heightmapWidth - 1), fz = Mathf.Clamp01(y) * (heightmapHeight - 1);
			int x0 = Math.Min((int)fx, heightmapWidth - 2), z0 = Math.Min((int)fz, heightmapHeight - 2);
			float tx = fx - x0, tz = fz - z0;
			float a = Mathf.Lerp(heights[z0, x0], heights[z0, x0 + 1], tx), b = Mathf.Lerp(heights[z0 + 1, x0], heights[z0 + 1, x0 + 1], tx);
			return Mathf.Lerp(a, b, tz) * size.y;
		}

		public SplatPrototype[] splatPrototypes { get { return splats; } set { splats = value; alphamaps = null; } }
		public int alphamapLayers { get { return Math.Max(1, splats.Length); } }
		public int alphamapResolution { get { return alphaRes; } set { alphaRes = value; alphamaps = null; } }

		float[,,] Alphamaps()
		{
			if (alphamaps == null)
			{
				alphamaps = new float[alphaRes, alphaRes, alphamapLayers];
				for (int z = 0; z < alphaRes; z++)
					for (int x = 0; x < alphaRes; x++) alphamaps[z, x, 0] = 1f;
			}
			return alphamaps;
		}

		public float[,,] GetAlphamaps(int x, int y, int width, int height)
		{
			float[,,] a = Alphamaps(), r = new float[height, width, alphamapLayers];
			for (int z = 0; z < height; z++)
				for (int i = 0; i < width; i++)
					for (int l = 0; l < alphamapLayers; l++) r[z, i, l] = a[y + z, x + i, l];
			return r;
		}

		public void SetAlphamaps(int x, int y, float[,,] map)
		{
			float[,,] a = Alphamaps();
			for (int z = 0; z < map.GetLength(0); z++)
				for (int i = 0; i < map.GetLength(1); i++)
					for (int l = 0; l < Math.Min(map.GetLength(2), alphamapLayers); l++) a[y + z, x + i, l] = map[z, i, l];
		}

		public DetailPrototype[] detailPrototypes
		{
			get { return details; }
			set { details = value; detailLayers = new int[value.Length][,]; }
		}
		public int detailResolution { get { return detailRes; } }
		/// <summary>
		/// This stub ignores resolutionPerPatch, while Unity uses it to size the detail patches.
		/// </summary>
		public void SetDetailResolution(int detailResolution, int resolutionPerPatch) { detailRes = detailResolution; detailLayers = new int[details.Length][,]; }

		public void SetDetailLayer(int xBase, int yBase, int layer, int[,] details)
		{
			int[,] d = detailLayers[layer] ?? (detailLayers[layer] = new int[detailRes, detailRes]);
			for (int z = 0; z < details.GetLength(0); z++)
				for (int x = 0; x < details.GetLength(1); x++) d[yBase + z, xBase + x] = details[z, x];
		}
	}

	public class Terrain : Behaviour
	{
		public TerrainData terrainData;

		public static Terrain activeTerrain { get { Object[] a = Object.FindObjectsOfType(typeof(Terrain)); return a.Length > 0 ? (Terrain)a[0] : null; } }

		// The height under a world position, in world units above the terrain's base.
		public float SampleHeight(Vector3 worldPosition)
		{
			Vector3 p = worldPosition - transform.position;
			return terrainData.GetInterpolatedHeight(p.x / terrainData.size.x, p.z / terrainData.size.z);
		}
	}
}
