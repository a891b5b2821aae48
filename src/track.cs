using UnityEngine;
using Array = UnityScript.Lang.Array;

public partial class track : MonoBehaviour {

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
						distance += Vector3.Distance((Vector3)KeyNodeAt(i).pointsArray[l], (Vector3)KeyNodeAt(i).pointsArray[l+1]);
					}
					DistArray.Add(distance);
					l++;
				}
				
				// "distance" now holds the full length, so DistArray[l]/distance rises toward 1
				// along the node. The last point in pointsArray gets no new height.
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
	/// Resolves a node range and applies one setting to it. Afterwards "first" is the highest index
	/// and "last" the lowest. With {2, 7} and node 9 the range is 2 to 9; an empty selection gives
	/// a range of just the node.
	/// </summary>
	public virtual void HandleNodeParams (KeyNode keyNode, Array softSelArray, int target, int side) {
		int first;
		int last;
		if (softSelArray.length > 0) {
			first = 0;
			last = 10000000;
			foreach (int num in softSelArray) {
				if (num > first) {
					first = num;
				}
				if (num < last) {
					last = num;
				}
			}
			if (keyNode.num>first) {
				first = keyNode.num;
			}
			else if (keyNode.num<last) {
				last = keyNode.num;
			}
		}
		else {
			last = keyNode.num;
			first = keyNode.num;
		}
		// Only target 0 (tilting) calls a routine here. Side 0 is right and any other value is
		// left; the range goes in lowest first.
		if (target==0) {
			if (side==0) {
				AdjustHeights2TiltingRight(last,first);
			}
			else {
				AdjustHeights2TiltingLeft(last,first);
			}
		}
	}
}
