/// <summary>
/// One heightmap cell (x, z) already handled, with the distance it was handled at.
/// </summary>
[System.Serializable]
public class tPoint {
	public int x;
	public int z;
	public float dist;
	public bool done;
}
