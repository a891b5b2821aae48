/*
 * Re-fits the heights of one road edge over a span of key nodes once tilting changes are pending.
 * Each method takes control points from the last vertex of each key node's road array on its side.
 * It adds the node's pending tilting change to that point's y and then sets the change to 0. It
 * also adds two points before the span and two after it, and builds a list of per-node interval
 * fractions. The cubicHermite component on the same object turns these into heights, which are
 * written back vertex by vertex into the nodes from start onward, with RecalculateRoadSurface
 * called after each write.
 */
using System;
using UnityEngine;
public partial class track : MonoBehaviour {
	
	
	
	/// <summary>
	/// Re-fits left edge heights for key nodes start through end. Each leftTiltingChange used is
	/// added to a control point's y and then set to 0, so a second call does not apply the same
	/// change again.
	/// </summary>
	virtual public  void AdjustHeights2TiltingLeft ( int  start ,   int  end  ){
		// Control points in order: two leading points, one per node in the span, then two trailing
		// points.
		UnityScript.Lang.Array vertexcolummns = new UnityScript.Lang.Array();
		
		UnityEngine.Vector3 v;
		// For start 3 or more, the leading pair is the last vertices of the two nodes before
		// start, taken without tilting changes. Otherwise the first point is node 1's first vertex
		// raised by node 0's pending change, which is then cleared. Start 0 or 1 repeats that
		// point in both slots, while start 2 pairs it with node 1's last vertex.
		if ((start > 2)) {
			vertexcolummns.Add(((UnityEngine.Vector3)((KeyNode)keyNodeArray[(start - 2)]).leftRoadArray[(((KeyNode)keyNodeArray[(start - 2)]).leftRoadArray.length - 1)]));
			
			vertexcolummns.Add(((UnityEngine.Vector3)((KeyNode)keyNodeArray[(start - 1)]).leftRoadArray[(((KeyNode)keyNodeArray[(start - 1)]).leftRoadArray.length - 1)]));
			
		}
		else {
			v = ((UnityEngine.Vector3)((KeyNode)keyNodeArray[1]).leftRoadArray[0]);
			v.y = (v.y + ((KeyNode)keyNodeArray[0]).leftTiltingChange);
			vertexcolummns.Add(v);
			
			if ((start < 2)) {
				vertexcolummns.Add(v);
			}
			else {
				vertexcolummns.Add(((UnityEngine.Vector3)((KeyNode)keyNodeArray[(start - 1)]).leftRoadArray[(((KeyNode)keyNodeArray[(start - 1)]).leftRoadArray.length - 1)]));
				
			}
			((KeyNode)keyNodeArray[0]).leftTiltingChange = 0;
		}
		UnityScript.Lang.Array splinearray = new UnityScript.Lang.Array();
		
		float  skipintervall = 0;
		
		// A start of 0 is treated as 1, so node 0 contributes no intervals and the height
		// write-back below also begins at node 1.
		if ((start == 0)) {
			start = 1;
		}
		int  drawend ;
		// drawend keeps drawend+1 inside the array, because the loop reads intervals of node
		// drawend+1. Example: with 5 nodes and end 4, drawend is 3, so intervals come from nodes
		// start..4 and points from nodes start..3.
		if ((end + 1 >= keyNodeArray.length)) {
			drawend  = (keyNodeArray.length - 2);
		}
		else {
			drawend  = end;
		}
		for (int i = (start);i <= (drawend + 1);i++) {
			int  lastindex = (((KeyNode)keyNodeArray[i]).leftIntervalArray.length - 1);
			
			// Each node's intervals are divided by its last entry, so every node contributes
			// fractions ending at 1. For example, 0, 2, 5, 10 become 0, 0.2, 0.5, 1. A last entry
			// of 0 gives infinite or NaN fractions.
			skipintervall = ((float)((KeyNode)keyNodeArray[i]).leftIntervalArray[lastindex]);
			for (int j = 0;(j < ((KeyNode)keyNodeArray[i]).leftIntervalArray.length);j++) {
				splinearray.Add((((float)((KeyNode)keyNodeArray[i]).leftIntervalArray[j])/skipintervall));
				
			}
			// Node drawend+1 adds only its intervals here; its point comes from the block below.
			if ((i <= drawend)) {
				v = ((UnityEngine.Vector3)((KeyNode)keyNodeArray[i]).leftRoadArray[(((KeyNode)keyNodeArray[i]).leftRoadArray.length - 1)]);
				v.y = (v.y + ((KeyNode)keyNodeArray[i]).leftTiltingChange);
				((KeyNode)keyNodeArray[i]).leftTiltingChange = 0;
				vertexcolummns.Add(v);
				
			}
			skipintervall = 0;
		}
		// ischangedfunktion is set when the point after the span has to come from the final node
		// because end+1 is past the array.
		bool  ischangedfunktion = false;
		// Point after the span: node end+1's last vertex plus its change, or the final node's last
		// vertex plus its change when end+1 is out of range. Either way, that node's change is
		// cleared.
		if ((keyNodeArray.length > (end + 1))) {
			v = ((UnityEngine.Vector3)((KeyNode)keyNodeArray[(end + 1)]).leftRoadArray[(((KeyNode)keyNodeArray[(end + 1)]).leftRoadArray.length - 1)]);
			v.y = (v.y + ((KeyNode)keyNodeArray[(end + 1)]).leftTiltingChange);
			((KeyNode)keyNodeArray[(end + 1)]).leftTiltingChange = 0;
			vertexcolummns.Add(v);
			
		}
		else if ((keyNodeArray.length > end)) {
			v = ((UnityEngine.Vector3)((KeyNode)keyNodeArray[(keyNodeArray.length - 1)]).leftRoadArray[(((KeyNode)keyNodeArray[(keyNodeArray.length - 1)]).leftRoadArray.length - 1)]);
			v.y = (v.y + ((KeyNode)keyNodeArray[(keyNodeArray.length - 1)]).leftTiltingChange);
			((KeyNode)keyNodeArray[(keyNodeArray.length - 1)]).leftTiltingChange = 0;
			ischangedfunktion = true;
			
			vertexcolummns.Add(v);
			
		}
		else {
			v = ((UnityEngine.Vector3)((KeyNode)keyNodeArray[(keyNodeArray.length - 1)]).leftRoadArray[(((KeyNode)keyNodeArray[(keyNodeArray.length - 1)]).leftRoadArray.length - 1)]);
			v.y = (v.y + ((KeyNode)keyNodeArray[(keyNodeArray.length - 1)]).leftTiltingChange);
			((KeyNode)keyNodeArray[(keyNodeArray.length - 1)]).leftTiltingChange = 0;
			ischangedfunktion = true;
			
			vertexcolummns.Add(v);
			
		}
		// Trailing point: node end+2's last vertex, or else node end+1's, with no tilting change
		// added. Near the array's end the final node's last vertex is reused, so the spline still
		// has a point beyond the span. Because that node's change was already zeroed above, it is
		// effectively taken as stored.
		if ((keyNodeArray.length > (end + 2))) {
			vertexcolummns.Add(((UnityEngine.Vector3)((KeyNode)keyNodeArray[(end + 2)]).leftRoadArray[(((KeyNode)keyNodeArray[(end + 2)]).leftRoadArray.length - 1)]));
			
		}
		else if ((keyNodeArray.length > (end + 1))) {
			vertexcolummns.Add(((UnityEngine.Vector3)((KeyNode)keyNodeArray[(end + 1)]).leftRoadArray[(((KeyNode)keyNodeArray[(end + 1)]).leftRoadArray.length - 1)]));
			
		}
		else if ((keyNodeArray.length > end)) {
			if ((v == UnityEngine.Vector3.zero || !ischangedfunktion)) {
				v = ((UnityEngine.Vector3)((KeyNode)keyNodeArray[(keyNodeArray.length - 1)]).leftRoadArray[(((KeyNode)keyNodeArray[(keyNodeArray.length - 1)]).leftRoadArray.length - 1)]);
				v.y = (v.y + ((KeyNode)keyNodeArray[(keyNodeArray.length - 1)]).leftTiltingChange);
			}
			else {
				v = ((UnityEngine.Vector3)((KeyNode)keyNodeArray[(keyNodeArray.length - 1)]).leftRoadArray[(((KeyNode)keyNodeArray[(keyNodeArray.length - 1)]).leftRoadArray.length - 1)]);
			}
			vertexcolummns.Add(v);
			
		}
		else {
			if ((v == UnityEngine.Vector3.zero || !ischangedfunktion)) {
				v = ((UnityEngine.Vector3)((KeyNode)keyNodeArray[(keyNodeArray.length - 1)]).leftRoadArray[(((KeyNode)keyNodeArray[(keyNodeArray.length - 1)]).leftRoadArray.length - 1)]);
				v.y = (v.y + ((KeyNode)keyNodeArray[(keyNodeArray.length - 1)]).leftTiltingChange);
			}
			else {
				v = ((UnityEngine.Vector3)((KeyNode)keyNodeArray[(keyNodeArray.length - 1)]).leftRoadArray[(((KeyNode)keyNodeArray[(keyNodeArray.length - 1)]).leftRoadArray.length - 1)]);
			}
			vertexcolummns.Add(v);
			
		}
		// RunSplineInterval gets the points and the concatenated fractions. Its result is read as
		// one height per vertex, in node order starting at start.
		UnityScript.Lang.Array heights = ((cubicHermite)this.GetComponent("cubicHermite")).RunSplineInterval(vertexcolummns, (splinearray), 0 );
		int  count = 0;
		int  r = 0;
		// count walks the vertices of node start+r and moves on to the next node after the last
		// one, so heights must not hold more entries than those nodes have vertices. Only y is
		// replaced. RecalculateRoadSurface then receives the node and the index just written.
		for (int i = (0);i < (heights.length);i++) {
			UnityEngine.Vector3 point = ((UnityEngine.Vector3)((KeyNode)keyNodeArray[(start + r)]).leftRoadArray[count]);
			point.y = ((float)heights[i]);
			((KeyNode)keyNodeArray[(start + r)]).leftRoadArray[count] = point;
			this.RecalculateRoadSurface(((KeyNode)keyNodeArray[(start + r)] ), count);
			if ((count == (((KeyNode)keyNodeArray[(start + r)]).leftRoadArray.length - 1))) {
				r= (r + 1);
				count= 0;
			}
			else {
				count= (count + 1);
			}
		}
	}
	/// <summary>
	/// Same procedure as the left method, using rightRoadArray, rightIntervalArray and
	/// rightTiltingChange. Each right change is consumed once in the same way.
	/// </summary>
	virtual public  void AdjustHeights2TiltingRight ( int  start ,   int  end  ){
		UnityScript.Lang.Array vertexcolummns = new UnityScript.Lang.Array();
		
		UnityEngine.Vector3 v;
		// Leading pair for the right edge, using the same start cases as the left: start 3 or more
		// uses the two preceding nodes, and smaller starts use node 1's first vertex plus node 0's
		// change.
		if ((start > 2)) {
			vertexcolummns.Add(((UnityEngine.Vector3)((KeyNode)keyNodeArray[(start - 2)]).rightRoadArray[(((KeyNode)keyNodeArray[(start - 2)]).rightRoadArray.length - 1)]));
			
			vertexcolummns.Add(((UnityEngine.Vector3)((KeyNode)keyNodeArray[(start - 1)]).rightRoadArray[(((KeyNode)keyNodeArray[(start - 1)]).rightRoadArray.length - 1)]));
			
		}
		else {
			v = ((UnityEngine.Vector3)((KeyNode)keyNodeArray[1]).rightRoadArray[0]);
			v.y = (v.y + ((KeyNode)keyNodeArray[0]).rightTiltingChange);
			vertexcolummns.Add(v);
			
			if ((start < 2)) {
				vertexcolummns.Add(v);
			}
			else {
				vertexcolummns.Add(((UnityEngine.Vector3)((KeyNode)keyNodeArray[(start - 1)]).rightRoadArray[(((KeyNode)keyNodeArray[(start - 1)]).rightRoadArray.length - 1)]));
				
			}
			((KeyNode)keyNodeArray[0]).rightTiltingChange = 0;
		}
		UnityScript.Lang.Array splinearray = new UnityScript.Lang.Array();
		
		float  skipintervall = 0;
		
		// As on the left, a start of 0 becomes 1, and the write-back below begins there.
		if ((start == 0)) {
			start = 1;
		}
		int  drawend ;
		// Keeps node drawend+1 readable for the interval loop. With 5 nodes and end 4, drawend
		// becomes 3.
		if ((end + 1 >= keyNodeArray.length)) {
			drawend  = (keyNodeArray.length - 2);
		}
		else {
			drawend  = end;
		}
		for (int i = (start);i <= (drawend + 1);i++) {
			int  lastindex = (((KeyNode)keyNodeArray[i]).rightIntervalArray.length - 1);
			
			// Per-node normalization of right intervals by their last entry, giving fractions that
			// end at 1 for each node.
			skipintervall = ((float)((KeyNode)keyNodeArray[i]).rightIntervalArray[lastindex]);
			for (int j = 0;(j < ((KeyNode)keyNodeArray[i]).rightIntervalArray.length);j++) {
				splinearray.Add((((float)((KeyNode)keyNodeArray[i]).rightIntervalArray[j])/skipintervall));
				
			}
			if ((i <= drawend)) {
				v = ((UnityEngine.Vector3)((KeyNode)keyNodeArray[i]).rightRoadArray[(((KeyNode)keyNodeArray[i]).rightRoadArray.length - 1)]);
				v.y = (v.y + ((KeyNode)keyNodeArray[i]).rightTiltingChange);
				((KeyNode)keyNodeArray[i]).rightTiltingChange = 0;
				vertexcolummns.Add(v);
				
			}
			skipintervall = 0;
		}
		bool  ischangedfunktion = false;
		// Point after the span, from node end+1 or from the final node, with that node's right
		// change folded in and cleared.
		if ((keyNodeArray.length > (end + 1))) {
			v = ((UnityEngine.Vector3)((KeyNode)keyNodeArray[(end + 1)]).rightRoadArray[(((KeyNode)keyNodeArray[(end + 1)]).rightRoadArray.length - 1)]);
			v.y = (v.y + ((KeyNode)keyNodeArray[(end + 1)]).rightTiltingChange);
			((KeyNode)keyNodeArray[(end + 1)]).rightTiltingChange = 0;
			vertexcolummns.Add(v);
			
		}
		else if ((keyNodeArray.length > end)) {
			v = ((UnityEngine.Vector3)((KeyNode)keyNodeArray[(keyNodeArray.length - 1)]).rightRoadArray[(((KeyNode)keyNodeArray[(keyNodeArray.length - 1)]).rightRoadArray.length - 1)]);
			v.y = (v.y + ((KeyNode)keyNodeArray[(keyNodeArray.length - 1)]).rightTiltingChange);
			((KeyNode)keyNodeArray[(keyNodeArray.length - 1)]).rightTiltingChange = 0;
			ischangedfunktion = true;
			vertexcolummns.Add(v);
			
		}
		else {
			v = ((UnityEngine.Vector3)((KeyNode)keyNodeArray[(keyNodeArray.length - 1)]).rightRoadArray[(((KeyNode)keyNodeArray[(keyNodeArray.length - 1)]).rightRoadArray.length - 1)]);
			v.y = (v.y + ((KeyNode)keyNodeArray[(keyNodeArray.length - 1)]).rightTiltingChange);
			((KeyNode)keyNodeArray[(keyNodeArray.length - 1)]).rightTiltingChange = 0;
			ischangedfunktion = true;
			vertexcolummns.Add(v);
			
		}
		// Trailing right point past the span, falling back to the final node's last vertex near
		// the array's end.
		if ((keyNodeArray.length > (end + 2))) {
			vertexcolummns.Add(((UnityEngine.Vector3)((KeyNode)keyNodeArray[(end + 2)]).rightRoadArray[(((KeyNode)keyNodeArray[(end + 2)]).rightRoadArray.length - 1)]));
			
		}
		else if ((keyNodeArray.length > (end + 1))) {
			vertexcolummns.Add(((UnityEngine.Vector3)((KeyNode)keyNodeArray[(end + 1)]).rightRoadArray[(((KeyNode)keyNodeArray[(end + 1)]).rightRoadArray.length - 1)]));
			
		}
		else if ((keyNodeArray.length > end)) {
			if ((v == UnityEngine.Vector3.zero || !ischangedfunktion)) {
				v = ((UnityEngine.Vector3)((KeyNode)keyNodeArray[(keyNodeArray.length - 1)]).rightRoadArray[(((KeyNode)keyNodeArray[(keyNodeArray.length - 1)]).rightRoadArray.length - 1)]);
				v.y = (v.y + ((KeyNode)keyNodeArray[(keyNodeArray.length - 1)]).rightTiltingChange);
			}
			else {
				v = ((UnityEngine.Vector3)((KeyNode)keyNodeArray[(keyNodeArray.length - 1)]).rightRoadArray[(((KeyNode)keyNodeArray[(keyNodeArray.length - 1)]).rightRoadArray.length - 1)]);
			}
			vertexcolummns.Add(v);
			
		}
		else {
			if ((v == UnityEngine.Vector3.zero || !ischangedfunktion)) {
				v = ((UnityEngine.Vector3)((KeyNode)keyNodeArray[(keyNodeArray.length - 1)]).rightRoadArray[(((KeyNode)keyNodeArray[(keyNodeArray.length - 1)]).rightRoadArray.length - 1)]);
				v.y = (v.y + ((KeyNode)keyNodeArray[(keyNodeArray.length - 1)]).rightTiltingChange);
			}
			else {
				v = ((UnityEngine.Vector3)((KeyNode)keyNodeArray[(keyNodeArray.length - 1)]).rightRoadArray[(((KeyNode)keyNodeArray[(keyNodeArray.length - 1)]).rightRoadArray.length - 1)]);
			}
			vertexcolummns.Add(v);
			
		}
		// Heights returned here map one to one onto right-edge vertices, starting at node start.
		UnityScript.Lang.Array heights = ((cubicHermite)this.GetComponent("cubicHermite")).RunSplineInterval(vertexcolummns, (splinearray), 0 );
		int  count = 0;
		int  r = 0;
		// Writes each height into the y of the matching right vertex, advancing to the next node
		// after each node's last vertex, and calls RecalculateRoadSurface for each vertex written.
		for (int i = (0);i < (heights.length);i++) {
			UnityEngine.Vector3 point = ((UnityEngine.Vector3)((KeyNode)keyNodeArray[(start + r)]).rightRoadArray[count]);
			point.y = ((float)heights[i]);
			((KeyNode)keyNodeArray[(start + r)]).rightRoadArray[count] = point;
			this.RecalculateRoadSurface(((KeyNode)keyNodeArray[(start + r)] ), count);
			if ((count == (((KeyNode)keyNodeArray[(start + r)]).rightRoadArray.length - 1))) {
				r= (r + 1);
				count= 0;
			}
			else {
				count= (count + 1);
			}
		}
	}
	
}
