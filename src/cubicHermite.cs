/*
 * Turns a track's key node positions into a sampled cubic Hermite curve and thins the samples into
 * road points for the track. RunSpline takes a padded position list, either given or built by
 * BuiltSplineArray, and evaluates each segment with GetCubicHermitePos. Every sample goes to
 * GetPoints, which keeps it only when it is far enough from the last kept point or the heading
 * turns past maxAngle. GetPoints' history fields carry over between calls, so sample order
 * matters. BuiltSplineArray also sets maxAngle and the flyby flag that RunSpline reads.
 * RunSplineInterval and RunRoadTest evaluate the same curve for heights, positions or a camera
 * flight.
 */
using UnityEngine;
using System.Collections;
using UnityScript.Lang;

[System.Serializable]
public class cubicHermite : MonoBehaviour
{
	private float Duration;
	private float maxAngle;
	private Vector3 lastPosition;
	private Vector3 lastlastPosition;
	/// <summary>
	/// History of the last 50 samples, oldest at 0 and newest at 49.
	/// </summary>
	private Vector3[] nodePos; 
	private Vector3 dirVector;
	private bool curveFlag;
	private Array innerNodes;
	private Vector3 lastP;
	private float totalDistance;
	private bool firstNodeFlag;
	/// <summary>
	/// Parameter step per segment, giving about 50 samples between two key nodes.
	/// </summary>
	private float timeIncr;
	private int startArrayEl;
	public Array points;
	public Array keyNodes;
	private bool flyby;
	public Array flybyArray;
	public float speed;


    public cubicHermite()
    {
        this.innerNodes = new Array();
        this.timeIncr = 0.02f;
        this.points = new Array();
        this.keyNodes = new Array();
    }
 		
	public virtual void Start (  ){
		// initialize nodepos
		nodePos = new Vector3[50];
		for (int i = 0; i <= 49; i++){
			nodePos[i] = Vector3.zero;
		}
	}
	
	// algorithm for cubic hermite's spline
	public virtual Vector3 GetHermite ( Vector3 p0, Vector3 m0, Vector3 p1, Vector3 m1, float t  ){
		float INTpow2 = t*t;
    	float INTpow3 = INTpow2 * t;
    	float hX = ( 2f * INTpow3 - 3f *  INTpow2 + 1f ) *  p0.x + ( INTpow3 - 2f * INTpow2 + t ) * m0.x + ( -2f * INTpow3 + 3f * INTpow2 ) * p1.x + ( INTpow3 - INTpow2 ) * m1.x;
    	float hY = ( 2f * INTpow3 - 3f *  INTpow2 + 1f ) *  p0.y + ( INTpow3 - 2f * INTpow2 + t ) * m0.y + ( -2f * INTpow3 + 3f * INTpow2 ) * p1.y + ( INTpow3 - INTpow2 ) * m1.y;
    	float hZ = ( 2f * INTpow3 - 3f *  INTpow2 + 1f ) *  p0.z + ( INTpow3 - 2f * INTpow2 + t ) * m0.z + ( -2f * INTpow3 + 3f * INTpow2 ) * p1.z + ( INTpow3 - INTpow2 ) * m1.z;
   		return new Vector3( hX,hY,hZ );
	}
	
	// loops through nodes in tract and sets a keynode array from it
	public virtual Array BuiltSplineArray ( bool doReset, float flybyTime  ){
		// maxAngle is in degrees, as Vector3.Angle returns. It is assigned only here, so GetPoints
		// depends on this method having run.
		maxAngle = 10;
		int counter = 0;
		Vector3 node = new Vector3();
		track myTrack = (track) GetComponent("track");
		Array nodeArray = new Array();

		points.Clear();
		firstNodeFlag = false;
		if (flybyTime > 0)
		{
			flyby = true;
		}
		else
		{
			flyby = false;
		}

		if (doReset){
			startArrayEl = 0;
			float time = 0;
			totalDistance = 0;
		}
		else{
			// Without a reset only the last three key nodes are splined. With nodes A to E,
			// nodeArray becomes C, D, E and startArrayEl is 2.
			startArrayEl = track.keyNodeArray.Count - 3;
		}
		foreach (KeyNode keynode in track.keyNodeArray){	 
			if (doReset){
				nodeArray.Add (keynode.position);
			}
			else if (counter >= track.keyNodeArray.Count - 3 ){
				nodeArray.Add (keynode.position);
			}
			if (counter > 1 && doReset != false ){
				totalDistance += Vector3.Distance(((Vector3) nodeArray[counter-2]),((Vector3) nodeArray[counter-1]));
			}
			else if ( counter > track.keyNodeArray.Count - 2){
				totalDistance += Vector3.Distance(((Vector3) nodeArray[nodeArray.length-2]),((Vector3) nodeArray[nodeArray.length-1]));
			}
			counter+=1;
		}
			
		// Padding gives each real segment a neighbour on both sides for its tangents. The front
		// gets a doubled first node or the node fourth from the end, and the last node is always
		// doubled, so A to E without reset gives B, C, D, E, E.
		if ( track.keyNodeArray.Count <= 3 || doReset){
			nodeArray.Unshift(((Vector3) nodeArray[0]));
		}
		else{
			nodeArray.Unshift(((KeyNode) track.keyNodeArray[track.keyNodeArray.Count-4]).position);
		}
		nodeArray.Add (((Vector3) nodeArray[nodeArray.length-1]));
		return nodeArray;
	}
	
	// calculates actual position for any time in spline
	public virtual Vector3 GetCubicHermitePos ( Vector3 P0, Vector3 P1, Vector3 P2, Vector3 P3, float t, float tension  )
	{
		float INTpow2 = t * t;
		float INTpow3 = INTpow2 * t;
		// Tension 0.5 makes this a Catmull-Rom curve running from P1 at t=0 to P2 at t=1. For
		// points at x=0, 1, 2, 3 and t=0.5, the weights are 0.5, 0.5, 0.125 and -0.125, giving
		// x=1.5.
		Vector3 m0 = tension * ( P2 - P0 );
		Vector3 m1 = tension * ( P3 - P1 );
		float K1 = 2f * INTpow3 - 3f * INTpow2 + 1f;
		float K2 = -2f * INTpow3 + 3f * INTpow2;
		float K3 = INTpow3 - 2f * INTpow2 + t;
		float K4 = INTpow3 - INTpow2;
		return K1 * P1 + K2 * P2 + K3 * m0 + K4 * m1;
	}
	
	// gets the points to render based on the hermite spline, they are added to an array which is the road that is rendered in play
	public virtual void GetPoints ( Vector3 pos, int cubeCountNode  ){
		float distUsed = Vector3.Distance(pos,lastPosition);
		Vector3 curDir = pos - lastPosition;
		curDir.Normalize();
		float angle = Vector3.Angle(dirVector, curDir);
		int counter;
		
		// On a gentle turn, the history is searched newest to oldest for a sample whose direction
		// to pos bends past maxAngle, so a slow curve made of small steps is still caught. angle
		// and curDir keep the values from where the search stopped.
		if (angle < maxAngle){
			for (counter = 49; counter >= 0; counter--){
				curDir = pos - nodePos[counter];
				curDir.Normalize();
				angle = Vector3.Angle(dirVector,curDir);
				if (angle > maxAngle){
					break;
				}
			}
		}
		lastP = pos;
		for (counter = 0; counter <= 49; counter++){
			if (counter < 49){
				nodePos[counter] = nodePos[counter+1];
			}
		}
		nodePos[49] = pos;
		float posUsed;
		// The threshold comes from the track's sample width or height, chosen by comparing the
		// signed x and z of the direction.
		if (curDir.x > curDir.z){
			posUsed = track.trackSampleWidth;
		}else{
			posUsed = track.trackSampleHeight;
		}
		if (distUsed > posUsed || angle > maxAngle){
			// The first qualifying sample only sets the flag. No point is stored and lastPosition
			// is not updated.
			if ( firstNodeFlag == false ){
				firstNodeFlag = true;
			}
			else{
				float timeUsed = track.totalwidth;
				Point newPoint1 = new Point();

				newPoint1.position = pos;
				newPoint1.timeCreated = Time.time;
				// Time is the segment index plus startArrayEl. For B, C, D, E, E, the segment C to
				// D gets 3.
				newPoint1.Time = cubeCountNode + startArrayEl;
				points.Add(newPoint1);
				track.innerNodes.Add(pos);
				dirVector = pos - lastPosition;
				dirVector.Normalize();
				lastlastPosition = lastPosition;
				lastPosition = pos;
				// Filling the history with pos makes the next angle search measure only from this
				// kept point.
				for (counter = 49; counter >= 0; counter--){
					nodePos[counter] = pos;
				}
			}
		}
	}
	
	// takes an array of keynodes and splines them and sets flag to make the camera fly down track
	public virtual Array RunSpline ( bool doReset, float rtime, Array tr, int start  ){

		points.Clear();
		nodePos = new Vector3[50];
		if (start != -1){
			startArrayEl = start;
		}
		else{
			startArrayEl = 0;
		}

		// This local shadows the field and only picks the start position passed to the track.
		// GetPoints still uses the field.
		Vector3 lastPosition;

		if ( doReset ) {
        	lastPosition = (((KeyNode) track.keyNodeArray[0]).position);
		}
		else if ( tr == null || tr.length == 0 ){
			if ( track.keyNodeArray.length > 3){
				lastPosition = (Vector3) (((KeyNode) track.keyNodeArray[track.keyNodeArray.length-3]).pointsArray[((KeyNode) track.keyNodeArray[track.keyNodeArray.length-3]).pointsArray.length-1]);
			}
			else if (track.keyNodeArray.length > 0){
				lastPosition = (((KeyNode) track.keyNodeArray[0]).position);
			}
			else{
				lastPosition = Vector3.zero;
			}
		}
		else{
			if ( start > 1 ){
				lastPosition = (Vector3) (((KeyNode) track.keyNodeArray[start]).pointsArray[((KeyNode) track.keyNodeArray[start]).pointsArray.length-1]);
			}
			else if ( track.keyNodeArray.length >= 0 ){
				lastPosition = (( (KeyNode) track.keyNodeArray[0]).position);
			}
			else{
				lastPosition = Vector3.zero;
			}
		}
		if (tr == null || tr.length == 0){
    		// BuiltSplineArray resets startArrayEl here, overriding the value taken from start.
    		tr = BuiltSplineArray( doReset, rtime);
		}
	
		if (tr.length < 1){
			return tr;
		}

		Vector3 temp = Vector3.zero;
		float tension;
		if (tr.length > 2){
			for (int i=1; i < (tr.length - 2); i++){
				tension = 0.5f;
				for (float t = 0; t < 1; t += timeIncr) {
        			Vector3 newPoint1= GetCubicHermitePos((Vector3) tr[i-1],(Vector3) tr[i], (Vector3) tr[i+1],(Vector3)tr[i+2], t, tension);
					// t=0 equals tr[i], which the previous segment submits as its end point.
					if (t > 0){
						GetPoints(newPoint1,i);
					}
					temp = newPoint1;
				}
				float dist = Vector3.Distance(temp, (Vector3) tr[i+1]);
				// When the last sample lands within 0.5 of the key node, the latest stored point
				// is dropped so the exact key node, submitted next, does not sit beside it.
				if (dist < 0.5f){
					points.pop ();
				}
				GetPoints(((Vector3) tr[i+1]), i);
			}
		}
		
		// A normal run hands the points and start position to the track and moves this object to
		// the origin. A flyby clears the flag and starts the track's camera reset coroutine.
		if (flyby == false){
			((track) GetComponent("track")).StartActionAfterSpline(points, lastPosition);
			transform.position = new Vector3( 0,0,0 );
		}
		else{
			flyby = false;
			StartCoroutine(((track) GetComponent("track")).ResetCamAfterFlyby(true));
		}
		return null;
	}
	
	// gets the intervals between splines for the car
	public virtual Array RunSplineInterval ( Array ndArray, Array intervalArray, int returnType  )
	{
		if (ndArray.length > 2){
			Array distArray = new Array();
			Array pt2Array = new Array();
			float tension;
			float t;
			int i=1;
			int k = 0;
			float tens = 0.5f;
			bool flag = false;
			while (flag == false){
				// A value lower than the previous one moves on to the next segment, so 0, 0.5,
				// 0.9, 0.2 gives three samples on the first segment and one on the second. ndArray
				// must be padded as BuiltSplineArray pads it, and i+2 must stay inside it.
				t = System.Convert.ToSingle(intervalArray[k]);
				Vector3 pt1 = GetCubicHermitePos((Vector3) ndArray[i-1],(Vector3) ndArray[i], (Vector3) ndArray[i+1],(Vector3) ndArray[i+2], t, tens);
				// returnType 0 returns heights as floats; any other value returns positions.
				if (returnType == 0){
					distArray.Add(pt1.y);
				}else{
					pt2Array.Add(pt1);
				}
				Vector3 pt2 = pt1;
				if (k == intervalArray.length -1){
					flag = true;
				}else if (System.Convert.ToSingle(intervalArray[k+1]) < t){
					i +=1;
				}
				k +=1;
			}
			if (returnType != 0 ){
				return pt2Array;
			}else{
				return distArray;
			}
		}
		return null;
	}
	
	// runs a camera test that flies the road. Used as a road test to verify the spline goes the way it's supposed to
	public virtual IEnumerator RunRoadTest ( Array arr ){
		Array ndArray = new Array();
		Array distArray = new Array();
		float totalDist = 0;
		// Each key node's length is the summed distance along its pointsArray polyline.
		foreach (KeyNode keynode in arr){
			ndArray.Add (keynode.position);
			int i = 0;
			float dist = 0;
			Vector3 oldPos = Vector3.zero;
			foreach (Vector3 pos in keynode.pointsArray){
				if (i > 0){
					dist += Vector3.Distance (pos, oldPos);
				}
				oldPos = pos;
				i+=1;
			}
			distArray.Add(dist);
			totalDist += dist;
		}
		ndArray.Unshift(((Vector3) ndArray[0]));
		ndArray.Add(((Vector3) ndArray[ndArray.length-1]));
		
		if (ndArray.length > 2){
			int i = 1;
			int k = 0;
			float tens = 0.5f;
			float t = 0;
			// One step is used for all segments: 10% of the second key node's share of the total
			// length, times track.speed per frame. For lengths 0, 40 and 60, the step is 0.04,
			// which is 25 frames per segment at speed 1.
			float segmentTime = (((float)  distArray[1])/totalDist)*0.1f;  
			bool flag = false;
			while (flag == false){
				t += segmentTime*track.speed;
				// Subtracting 1 keeps the overshoot, so the camera does not pause at key nodes.
				if (t > 1){
					t -= 1;
					i += 1;
				}
				Vector3 campos = GetCubicHermitePos((Vector3) ndArray[i-1],(Vector3) ndArray[i], (Vector3) ndArray[i+1],(Vector3) ndArray[i+2], t, tens);
				campos.y += track.camHeight;
				// The look target is one step ahead. Past t=1, the polynomial is evaluated beyond
				// the segment's end.
				float t2 = t+(segmentTime*track.speed);
				Vector3 lookpos = GetCubicHermitePos((Vector3) ndArray[i-1],(Vector3) ndArray[i], (Vector3) ndArray[i+1],(Vector3) ndArray[i+2], t2, tens);
				lookpos.y += track.camHeight;
				Camera.main.transform.position = campos;
				Camera.main.transform.LookAt(lookpos);
				yield return null;
				// The flight ends once the next step would pass the end of the last real segment.
				if ((t+(segmentTime*track.speed)) > 1 && i == ndArray.length -3){
					flag = true;
				}
			}
			StartCoroutine(((track) GetComponent("track")).ResetCamAfterFlyby(true));
			
		}
	}

	public virtual void Main (  ) {
	}

}
