using UnityEngine;

/// <summary>
/// One road point sampled from the spline.
/// </summary>
[System.Serializable]
public class Point {
	public Vector3 position;
	public float timeCreated;
	/// <summary>
	/// Index of the key node whose stretch of road holds this point.
	/// </summary>
	public float Time;
	public int curveFlag;
}
