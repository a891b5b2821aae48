using UnityEngine;
using Array = UnityScript.Lang.Array;

/// <summary>
/// One key node of the road. The road points that the spline puts between the previous key node
/// and this one are kept here, with the edge, surface and roadside points built from them.
/// </summary>
[System.Serializable]
public class KeyNode {
	public Vector3 position;
	/// <summary>
	/// Index of this node in track.keyNodeArray.
	/// </summary>
	public int num;
	/// <summary>
	/// Height offsets of the left and right road edge. The Change values are the part not yet
	/// applied to the edge points.
	/// </summary>
	public float leftTilting;
	public float rightTilting;
	public float leftTiltingChange;
	public float rightTiltingChange;
	/// <summary>
	/// Width of the road surface beyond each road edge.
	/// </summary>
	public float leftIndent;
	public float rightIndent;
	/// <summary>
	/// Width of the roadside beyond each side of the road surface.
	/// </summary>
	public float leftSurrounding;
	public float rightSurrounding;
	public bool renderFlag = true;
	/// <summary>
	/// Set on an unrendered node whose heights bridge from its rendered neighbour.
	/// </summary>
	public bool distHeightsFlag;
	public bool deformTerrain;
	public Array pointsArray = new Array();
	public Array leftIntervalArray = new Array();
	public Array rightIntervalArray = new Array();
	public Array leftRoadArray = new Array();
	public Array rightRoadArray = new Array();
	public Array leftRoadTempArray = new Array();
	public Array rightRoadTempArray = new Array();
	public Array leftSurfaceRoadArray = new Array();
	public Array rightSurfaceRoadArray = new Array();
	public Array leftSurroundingArray = new Array();
	public Array rightSurroundingArray = new Array();
	public Array verticeDirArray = new Array();
	public Array leftRoadIndentArray = new Array();
	public Array rightRoadIndentArray = new Array();
	public Array leftSurroundingNodeArray = new Array();
	public Array rightSurroundingNodeArray = new Array();

	/// <summary>
	/// The edge points were just rebuilt flat, so the whole tilting is pending again.
	/// </summary>
	public virtual void ResetTiltingChange () {
		leftTiltingChange = leftTilting;
		rightTiltingChange = rightTilting;
	}
}
