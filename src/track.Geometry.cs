/*
 * Geometry helpers for the partial track class: they judge where the next key node may go,
 * straighten folds and height spikes in the parallel edge-vertex lists, rebuild the stretch of
 * road around edited key nodes, and reset the road, surfaces and camera. SetPathHelper stores
 * helperDir, which CheckMouseAngle later uses to limit how sharply a new node may turn. RoadTest
 * saves the camera pose and look-at point, and ResetCamAfterFlyby later puts them back. Spline
 * evaluation and the fly-by run on the cubicHermite component, reached through dynamic invoke,
 * while the mesh is rebuilt through MeshUpdate or BuiltTriangles.
 */
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

public partial class track : MonoBehaviour
{
    /// <summary>
    /// Tests the three points in the horizontal plane: v1-v2 and v2-v3 both point backwards along
    /// the path, so a straight run gives about 0 degrees and more than 90 degrees means v3 doubles
    /// back. In that case curveVerticesRight[el-1] becomes v3 and the old value of that slot moves
    /// to [el], so el must be at least 1.
    /// </summary>
    public virtual bool CheckRoadOverlap(Vector3 v1, Vector3 v2, Vector3 v3, int el)
    {
        Vector3 firstDir = (v1 - v2);
        Vector3 secondDir = (v2 - v3);
        firstDir.y = 0;
        secondDir.y = 0;
        float angle = Vector3.Angle(firstDir, secondDir);
        int result;
        if (angle > 90)
        {
            Vector3 previous = (Vector3)this.curveVerticesRight[checked(el - 1)];
            this.curveVerticesRight[checked(el - 1)] = v3;
            this.curveVerticesRight[el] = previous;
            result = 0;
        }
        else
        {
            result = 1;
        }
        // False means the right curve list was rewritten, and true means the turn was accepted
        // unchanged.
        return result != 0;
    }

    /// <summary>
    /// Records the horizontal heading from v1 to v2 in helperDir and samples terrain heights at
    /// points 1.5 and 3 units ahead of v2, and 1.5 units ahead and to each side.
    /// </summary>
    public virtual void SetPathHelper(Vector3 v1, Vector3 v2)
    {
        float helperAngle = 38f;
        Vector3 direction = v2 - v1;
        direction.Normalize();
        this.helperDir = direction;
        // helperDir keeps the x and z of the unit 3D direction, so it is shorter than 1 when v1
        // and v2 differ in height; CheckMouseAngle only takes its angle, so the length has no
        // effect there.
        this.helperDir.y = 0;
        Vector3 helperPos = v2 + direction * 1.5f;
        // A null terrain is filled in through TerrainDetails before SampleHeight is called;
        // ResetRoad sets it to null.
        if (this.terrain == null)
        {
            this.TerrainDetails();
        }
        helperPos.y = this.terrain.SampleHeight(helperPos);
        // tan(38°) * 1.5 is about 1.17 units.
        float sideOffset = (Mathf.Tan(helperAngle * Mathf.Deg2Rad) * 1.5f);
        // (z, y, -x) and (-z, y, x) turn the heading 90 degrees each way in the xz plane, so the
        // side points are about 1.17 units left and right of the point 1.5 units ahead.
        Vector3 sidePos = helperPos + new Vector3(direction.z, direction.y, - direction.x) * sideOffset;
        sidePos.y = this.terrain.SampleHeight(sidePos);
        sidePos = helperPos + new Vector3(- direction.z, direction.y, direction.x) * sideOffset;
        sidePos.y = this.terrain.SampleHeight(sidePos);
        helperPos = v2 + direction * 3;
        helperPos.y = this.terrain.SampleHeight(helperPos);
    }

    /// <summary>
    /// Accepts any position while points holds at most one entry. Otherwise it rejects a position
    /// that is too close to the last key node, or one whose horizontal direction from that node
    /// turns more than 38 degrees away from helperDir, so new nodes must fall in a 76-degree cone
    /// ahead.
    /// </summary>
    public virtual bool CheckMouseAngle(Vector3 pos)
    {
        float maxAngle = 38f;
        if (this.points.length > 1)
        {
            float distance = Vector3.Distance(pos, (Vector3)UnityRuntimeServices.GetProperty(track.keyNodeArray[checked(track.keyNodeArray.length - 1)], "position"));
            // The minimum gap is pathWidth plus two sample widths. For example, with pathWidth 6
            // and trackSampleWidth 1, positions nearer than 8 units are refused.
            if (distance < (track.pathWidth + 2 * track.trackSampleWidth))
            {
                return false;
            }
            object offset = RuntimeServices.InvokeBinaryOperator("op_Subtraction", pos, UnityRuntimeServices.GetProperty(track.keyNodeArray[checked(track.keyNodeArray.length - 1)], "position"));
            // The offset is flattened so that a height difference between the mouse hit and the
            // node cannot widen the angle.
            RuntimeServices.SetProperty(offset, "y", 0);
            float angle = Vector3.Angle((Vector3)offset, this.helperDir);
            if (angle > maxAngle)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// The argument i is not read. For each interior index j from 2 to Count-5, every one of the
    /// eight edge lists is passed through OverLap, and the mesh is rebuilt afterwards. All eight
    /// lists are bounded by curveVerticesRight.Count, so each of them needs at least that many
    /// entries.
    /// </summary>
    public virtual void TestGeo(int i)
    {
        for (int j = 0; j < this.curveVerticesRight.Count; j = checked(j + 1))
        {
            if (j >= 2 && j < checked(this.curveVerticesRight.Count - 4))
            {
                // The lists are updated in place as j increases, so the j-2 and j-1 values passed
                // to OverLap have already been corrected on this pass.
                this.curveVerticesRight[j] = checked(this.OverLap((Vector3)this.curveVerticesRight[j - 2], (Vector3)this.curveVerticesRight[j - 1], (Vector3)this.curveVerticesRight[j], (Vector3)this.curveVerticesRight[j + 1]));
                this.curveVerticesLeft[j] = checked(this.OverLap((Vector3)this.curveVerticesLeft[j - 2], (Vector3)this.curveVerticesLeft[j - 1], (Vector3)this.curveVerticesLeft[j], (Vector3)this.curveVerticesLeft[j + 1]));
                this.roadVerticesLeft[j] = checked(this.OverLap((Vector3)this.roadVerticesLeft[j - 2], (Vector3)this.roadVerticesLeft[j - 1], (Vector3)this.roadVerticesLeft[j], (Vector3)this.roadVerticesLeft[j + 1]));
                this.roadVerticesRight[j] = checked(this.OverLap((Vector3)this.roadVerticesRight[j - 2], (Vector3)this.roadVerticesRight[j - 1], (Vector3)this.roadVerticesRight[j], (Vector3)this.roadVerticesRight[j + 1]));
                this.surVerticesLeftInner[j] = checked(this.OverLap((Vector3)this.surVerticesLeftInner[j - 2], (Vector3)this.surVerticesLeftInner[j - 1], (Vector3)this.surVerticesLeftInner[j], (Vector3)this.surVerticesLeftInner[j + 1]));
                this.surVerticesLeftOuter[j] = checked(this.OverLap((Vector3)this.surVerticesLeftOuter[j - 2], (Vector3)this.surVerticesLeftOuter[j - 1], (Vector3)this.surVerticesLeftOuter[j], (Vector3)this.surVerticesLeftOuter[j + 1]));
                this.surVerticesRightOuter[j] = checked(this.OverLap((Vector3)this.surVerticesRightOuter[j - 2], (Vector3)this.surVerticesRightOuter[j - 1], (Vector3)this.surVerticesRightOuter[j], (Vector3)this.surVerticesRightOuter[j + 1]));
                this.surVerticesRightInner[j] = checked(this.OverLap((Vector3)this.surVerticesRightInner[j - 2], (Vector3)this.surVerticesRightInner[j - 1], (Vector3)this.surVerticesRightInner[j], (Vector3)this.surVerticesRightInner[j + 1]));
            }
        }
        this.MeshUpdate();
    }

    /// <summary>
    /// Returns v3 unchanged unless the path folds back at v2, using the same backwards-direction
    /// test as CheckRoadOverlap. On a fold it returns the point halfway between v2 and v4 in the xz
    /// plane, at their average height.
    /// </summary>
    public virtual Vector3 OverLap(Vector3 v1, Vector3 v2, Vector3 v3, Vector3 v4)
    {
        Vector3 incoming = (v1 - v2);
        incoming.Normalize();
        Vector3 outgoing = (v2 - v3);
        outgoing.y = 0;
        Vector3 result;
        if (Vector3.Angle(incoming, outgoing) > 90)
        {
            // Worked example: v2 = (0,2,0) and v4 = (4,4,0) give height 3 and horizontal distance
            // 4, so the result is (2,3,0).
            float height = ((v2.y + v4.y) * 0.5f);
            v2.y = 0;
            v4.y = 0;
            float distance = Vector3.Distance(v2, v4);
            Vector3 direction = (v4 - v2);
            direction.Normalize();
            Vector3 midPoint = v2 + direction * distance * 0.5f;
            midPoint.y = height;
            result = midPoint;
        }
        else
        {
            result = v3;
        }
        return result;
    }

    /// <summary>
    /// Evens out one vertex pair across the road. The side whose el-1 to el+1 chord is longer gets
    /// its vertex el moved onto that straight chord. The other side is used as the reference, and a
    /// tie moves the right vertex.
    /// </summary>
    public virtual void DistributeVertices(System.Collections.ArrayList rvertices, System.Collections.ArrayList lvertices, int el)
    {
        float rightSpan = checked(Vector3.Distance((Vector3)rvertices[el - 1], (Vector3)rvertices[el + 1]));
        float leftSpan = checked(Vector3.Distance((Vector3)lvertices[el - 1], (Vector3)lvertices[el + 1]));
        if (rightSpan < leftSpan)
        {
            float rightStep = Vector3.Distance((Vector3)rvertices[checked(el - 1)], (Vector3)rvertices[el]);
            float rightRatio = rightStep / rightSpan;
            Vector3 leftDirection = (Vector3)checked(RuntimeServices.InvokeBinaryOperator("op_Subtraction", lvertices[el + 1], lvertices[el - 1]));
            leftDirection.Normalize();
            // rightSpan * rightRatio reduces to rightStep. For example, if the right vertex is 2
            // units from its predecessor, the left vertex is placed 2 units from lvertices[el-1]
            // along the left chord.
            lvertices[el] = RuntimeServices.InvokeBinaryOperator("op_Addition", lvertices[checked(el - 1)], leftDirection * rightSpan * rightRatio);
        }
        else
        {
            float leftStep = Vector3.Distance((Vector3)lvertices[checked(el - 1)], (Vector3)lvertices[el]);
            float leftRatio = leftStep / leftSpan;
            Vector3 rightDirection = (Vector3)checked(RuntimeServices.InvokeBinaryOperator("op_Subtraction", rvertices[el + 1], rvertices[el - 1]));
            rightDirection.Normalize();
            rvertices[el] = RuntimeServices.InvokeBinaryOperator("op_Addition", rvertices[checked(el - 1)], rightDirection * leftSpan * leftRatio);
        }
    }

    /// <summary>
    /// Smooths heights around index el and needs entries el-1 through el+2. Each angle is the
    /// incline in degrees between a segment and its horizontal projection, which is 0 for flat
    /// ground. The same list is returned after its entries' y values are written.
    /// </summary>
    public virtual System.Collections.ArrayList CheckAngle(System.Collections.ArrayList mvertices, int el)
    {
        Vector3 slope = (Vector3)RuntimeServices.InvokeBinaryOperator("op_Subtraction", mvertices[el], mvertices[checked(el + 1)]);
        slope.Normalize();
        Vector3 flat = slope;
        flat.y = 0;
        float currentAngle = Vector3.Angle(slope, flat);
        slope = (Vector3)checked(RuntimeServices.InvokeBinaryOperator("op_Subtraction", mvertices[el + 1], mvertices[el + 2]));
        slope.Normalize();
        flat = slope;
        flat.y = 0;
        float nextAngle = Vector3.Angle(slope, flat);
        slope = (Vector3)RuntimeServices.InvokeBinaryOperator("op_Subtraction", mvertices[checked(el - 1)], mvertices[el]);
        slope.Normalize();
        flat = slope;
        flat.y = 0;
        float previousAngle = Vector3.Angle(slope, flat);
        // The el to el+1 segment is changed only if it is strictly steeper than both the segment
        // before it and the segment after it.
        if (Mathf.Abs(currentAngle) > Mathf.Abs(nextAngle) && Mathf.Abs(currentAngle) > Mathf.Abs(previousAngle))
        {
            slope = (Vector3)checked(RuntimeServices.InvokeBinaryOperator("op_Subtraction", mvertices[el + 2], mvertices[el - 1]));
            slope.Normalize();
            float totalLength = checked(Vector3.Distance((Vector3)mvertices[el - 1], (Vector3)mvertices[el]) + Vector3.Distance((Vector3)mvertices[el], (Vector3)mvertices[el + 1]) + Vector3.Distance((Vector3)mvertices[el + 1], (Vector3)mvertices[el + 2]));
            float firstLength = Vector3.Distance((Vector3)mvertices[checked(el - 1)], (Vector3)mvertices[el]);
            float secondLength = firstLength + Vector3.Distance((Vector3)mvertices[el], (Vector3)mvertices[checked(el + 1)]);
            // The points at el and el+1 take the heights of the points found by walking their path
            // distances from el-1 along the straight line toward el+2, so the steep step is spread
            // over three segments.
            Vector3 projected = (Vector3)RuntimeServices.InvokeBinaryOperator("op_Addition", mvertices[checked(el - 1)], slope * firstLength);
            RuntimeServices.SetProperty(mvertices[el], "y", projected.y);
            projected = (Vector3)RuntimeServices.InvokeBinaryOperator("op_Addition", mvertices[checked(el - 1)], slope * secondLength);
            RuntimeServices.SetProperty(mvertices[checked(el + 1)], "y", projected.y);
        }

        // This handles the case where el is still a local peak or dip compared with both
        // neighbours.
        if ((RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_GreaterThan", UnityRuntimeServices.GetProperty(mvertices[el], "y"), UnityRuntimeServices.GetProperty(mvertices[checked(el - 1)], "y"))) && RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_GreaterThan", UnityRuntimeServices.GetProperty(mvertices[el], "y"), UnityRuntimeServices.GetProperty(mvertices[checked(el + 1)], "y")))) || (RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_LessThan", UnityRuntimeServices.GetProperty(mvertices[el], "y"), UnityRuntimeServices.GetProperty(mvertices[checked(el - 1)], "y"))) && RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_LessThan", UnityRuntimeServices.GetProperty(mvertices[el], "y"), UnityRuntimeServices.GetProperty(mvertices[checked(el + 1)], "y")))))
        {
            float spanLength = checked(Vector3.Distance((Vector3)mvertices[el - 1], (Vector3)mvertices[el]) + Vector3.Distance((Vector3)mvertices[el], (Vector3)mvertices[el + 1]));
            float partLength = Vector3.Distance((Vector3)mvertices[checked(el - 1)], (Vector3)mvertices[el]);
            // y is interpolated by the share of path length. For example, with heights 0, 5, 2 and
            // segment lengths 3 and 1, the ratio is 0.75 and the new y is 0 + 0.75 × 2 = 1.5.
            float ratio = partLength / spanLength;
            RuntimeServices.SetProperty(mvertices[el], "y", checked(RuntimeServices.InvokeBinaryOperator("op_Addition", RuntimeServices.InvokeBinaryOperator("op_Multiply", ratio, RuntimeServices.InvokeBinaryOperator("op_Subtraction", UnityRuntimeServices.GetProperty(mvertices[el + 1], "y"), UnityRuntimeServices.GetProperty(mvertices[el - 1], "y"))), UnityRuntimeServices.GetProperty(mvertices[el - 1], "y"))));
        }

        return mvertices;
    }

    public virtual void InnerPathHeightCheck()
    {
        this.MeshUpdate();
    }

    /// <summary>
    /// Intersects line AB with line CD after projecting both onto the xz plane, and solves A +
    /// t(A-B) = C + s(C-D) for t.
    /// </summary>
    public virtual void LineIntersection(Vector3 a1, Vector3 b1, Vector3 c1, Vector3 d1)
    {
        Vector2 pointA = new Vector2(a1.x, a1.z);
        Vector2 pointB = new Vector2(b1.x, b1.z);
        Vector2 pointC = new Vector2(c1.x, c1.z);
        Vector2 pointD = new Vector2(d1.x, d1.z);
        Vector2 va = pointA - pointB;
        Vector2 vb = pointC - pointD;
        Vector2 va2 = new Vector2(pointC.x - pointA.x, pointC.y - pointA.y);
        float factor;
        // Only direction vectors that are exactly equal or exactly opposite are caught here, and
        // they receive a large fixed factor instead of the ratio.
        if (va.x == vb.x && va.y == vb.y || va.x == - vb.x && va.y == - vb.y)
        {
            factor = 1000000f;
        }
        else
        {
            // Crossing both sides of the equation with vb removes s, which leaves t = perp(C-A,
            // vb) / perp(va, vb).
            factor = (this.Perp(va2, vb) / this.Perp(va, vb));
        }

        Vector2 intersection = default(Vector2);
        intersection.x = pointA.x + va.x * factor;
        intersection.y = pointA.y + va.y * factor;
    }

    /// <summary>
    /// This is the z component of the 2D cross product. It is zero for parallel vectors, and for
    /// example (1,0) and (0,1) give 1.
    /// </summary>
    public virtual float Perp(Vector2 va, Vector2 vb)
    {
        return va.x * vb.y - va.y * vb.x;
    }

    /// <summary>
    /// Rebuilds only the stretch of road around key node num and the edited nodes in extraNodes. It
    /// then re-tilts and retriangulates that stretch.
    /// </summary>
    public virtual void UpdateGeometry(int num, Array extraNodes)
    {
        // updateModeFlag stays true while the partial rebuild runs and is cleared once the
        // triangles have been rebuilt.
        track.updateModeFlag = true;
        this.points.Clear();
        System.Collections.ArrayList sortedNodes = new System.Collections.ArrayList();
        Array nodeIndices = new Array();
        if (extraNodes.length > 0)
        {
            System.Collections.IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(extraNodes);
            while (enumerator.MoveNext())
            {
                int index = RuntimeServices.UnboxInt32(enumerator.Current);
                sortedNodes.Add(index);
            }

            // num is added after the edited nodes and the whole list is sorted. If num is also in
            // extraNodes, it appears twice.
            sortedNodes.Add(num);
            sortedNodes.Sort();
            System.Collections.IEnumerator sortedEnumerator = UnityRuntimeServices.GetEnumerator(sortedNodes);
            while (sortedEnumerator.MoveNext())
            {
                int index = RuntimeServices.UnboxInt32(sortedEnumerator.Current);
                nodeIndices.Add(index);
            }

            // At index 0 the first entry is repeated, because the index before it does not exist.
            if (RuntimeServices.EqualityOperator(nodeIndices[0], 0)) nodeIndices.Unshift(nodeIndices[0]);
            else nodeIndices.Unshift(RuntimeServices.InvokeBinaryOperator("op_Subtraction", nodeIndices[0], 1));
            if (!RuntimeServices.EqualityOperator(nodeIndices[checked(nodeIndices.length - 1)], checked(track.keyNodeArray.length - 1))) nodeIndices.Add(RuntimeServices.InvokeBinaryOperator("op_Addition", nodeIndices[checked(nodeIndices.length - 1)], 1));
        }
        else
        {
            // With no extra nodes, the starting set is num with whichever of its two neighbours
            // exist. For num = 0 this gives [0, 0, 1].
            if (num == 0) sortedNodes.Add(0);
            else sortedNodes.Add(checked(num - 1));
            if (num != checked(track.keyNodeArray.length - 1)) sortedNodes.Add(checked(num + 1));
            sortedNodes.Add(num);
            sortedNodes.Sort();
            System.Collections.IEnumerator sortedEnumerator = UnityRuntimeServices.GetEnumerator(sortedNodes);
            while (sortedEnumerator.MoveNext())
            {
                int index = RuntimeServices.UnboxInt32(sortedEnumerator.Current);
                nodeIndices.Add(index);
            }
        }

        // Padding adds one or two more indices on each side, and at an end of keyNodeArray the end
        // index is repeated. Example: num = 5 with 10 nodes gives [4,5,6], then [3..7], then
        // [2..8].
        if (!RuntimeServices.EqualityOperator(nodeIndices[0], 0)) nodeIndices.Unshift(RuntimeServices.InvokeBinaryOperator("op_Subtraction", nodeIndices[0], 1));
        if (RuntimeServices.EqualityOperator(nodeIndices[checked(nodeIndices.length - 1)], checked(track.keyNodeArray.length - 1))) nodeIndices.Add(nodeIndices[checked(nodeIndices.length - 1)]);
        else nodeIndices.Add(RuntimeServices.InvokeBinaryOperator("op_Addition", nodeIndices[checked(nodeIndices.length - 1)], 1));
        if (RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_GreaterThan", nodeIndices[0], 0))) nodeIndices.Unshift(RuntimeServices.InvokeBinaryOperator("op_Subtraction", nodeIndices[0], 1));
        else if (num > 0) nodeIndices.Unshift(0);
        if (RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_LessThan", nodeIndices[checked(nodeIndices.length - 1)], checked(track.keyNodeArray.length - 1)))) nodeIndices.Add(RuntimeServices.InvokeBinaryOperator("op_Addition", nodeIndices[checked(nodeIndices.length - 1)], 1));
        else if (RuntimeServices.EqualityOperator(nodeIndices[checked(nodeIndices.length - 1)], checked(track.keyNodeArray.length - 1)) && !RuntimeServices.EqualityOperator(nodeIndices[checked(nodeIndices.length - 2)], checked(track.keyNodeArray.length - 1))) nodeIndices.Add(nodeIndices[checked(nodeIndices.length - 1)]);
        Array positions = new Array();
        System.Collections.IEnumerator indexEnumerator = UnityRuntimeServices.GetEnumerator(nodeIndices);
        while (indexEnumerator.MoveNext())
        {
            int index = RuntimeServices.UnboxInt32(indexEnumerator.Current);
            positions.Add(UnityRuntimeServices.GetProperty(track.keyNodeArray[index], "position"));
        }

        // Only the positions of the padded index range go to RunSpline, together with the second
        // index in the range (3 in the example above).
        UnityRuntimeServices.Invoke(this.GetComponent("cubicHermite"), "RunSpline", new object[]
        {
            false,
            0,
            positions,
            nodeIndices[1]
        }, typeof(MonoBehaviour));
        int firstNode = RuntimeServices.UnboxInt32(nodeIndices[0]);
        int lastNode = RuntimeServices.UnboxInt32(nodeIndices[checked(nodeIndices.length - 1)]);
        bool tiltLeft = false;
        bool tiltRight = false;
        // Tilt handling runs if any node in the padded range has a nonzero left or right tilt.
        for (int i = firstNode; i <= lastNode; i = checked(i + 1))
        {
            if (!RuntimeServices.EqualityOperator(UnityRuntimeServices.GetProperty(track.keyNodeArray[i], "leftTilting"), 0)) tiltLeft = true;
            if (!RuntimeServices.EqualityOperator(UnityRuntimeServices.GetProperty(track.keyNodeArray[i], "rightTilting"), 0)) tiltRight = true;
        }

        // Heights are tilted only over the inner range, which skips two padding entries at each
        // end. In the num = 5 example this is nodes 4 to 6.
        firstNode = RuntimeServices.UnboxInt32(nodeIndices[2]);
        lastNode = RuntimeServices.UnboxInt32(nodeIndices[checked(nodeIndices.length - 3)]);
        if (tiltLeft) this.AdjustHeights2TiltingLeft(firstNode, lastNode);
        if (tiltRight) this.AdjustHeights2TiltingRight(firstNode, lastNode);
        this.BuiltTriangles();
        track.updateModeFlag = false;
    }

    /// <summary>
    /// Activates the terrain object first, because this.terrain is read directly here with no null
    /// check. It then runs the whole spline with an empty position list and -1, resets the road
    /// parameters and rebuilds the triangles, in that order.
    /// </summary>
    public virtual void RefreshSurfaces()
    {
        this.terrain.gameObject.active = true;
        UnityRuntimeServices.Invoke(this.GetComponent("cubicHermite"), "RunSpline", new object[]
        {
            true,
            0,
            new Array(),
            - 1
        }, typeof(MonoBehaviour));
        this.InitRoadParams();
        this.BuiltTriangles();
    }

    /// <summary>
    /// Compares the two values at a resolution of 0.01. For example, 1.234 and 1.236 round to 123
    /// and 124 and count as a change, while 1.231 and 1.234 do not. In the checked context, values
    /// beyond about ±21 million throw OverflowException.
    /// </summary>
    public virtual bool CheckInputChange(float f1, float f2)
    {
        int rounded1 = checked((int)Mathf.Round(f1 * 100));
        int rounded2 = checked((int)Mathf.Round(f2 * 100));
        return (rounded1 != rounded2);
    }

    /// <summary>
    /// n is a bearing in degrees, measured clockwise from +y. For example, n = 0 gives (cx, cy + r)
    /// and n = 90 gives (cx + r, cy). The point is returned in x and y, with z set to 0.
    /// </summary>
    public virtual Vector3 Circle(Vector2 center, float n, float radius)
    {
        float x = center.x + radius * Mathf.Cos((90 - n) * Mathf.Deg2Rad);
        float y = center.y + radius * Mathf.Sin((90 - n) * Mathf.Deg2Rad);
        return new Vector3(x, y);
    }

    public virtual void SizeHelpers()
    {
    }

    /// <summary>
    /// Saves the camera position and a look-at point 100 units in front of the camera before the
    /// fly-by starts, so that ResetCamAfterFlyby(true) can restore them.
    /// </summary>
    public virtual void RoadTest()
    {
        this.EnableKeynodes(false);
        this.camPosBeforeFlyBy = Camera.main.transform.position;
        this.LookatTransform.position = Camera.main.transform.position + Camera.main.transform.forward * 100;
        this.camLookAtBeforeFlyBy = this.LookatTransform.position;
        UnityRuntimeServices.Invoke(this.GetComponent("cubicHermite"), "RunRoadTest", new object[]
        {
            UnityRuntimeServices.GetProperty(this.GetComponent("track"), "keyNodeArray")
        }, typeof(MonoBehaviour));
    }

    /// <summary>
    /// A coroutine. With wait set to true it yields one frame at a time until at least 3 seconds
    /// have passed, then restores the pose saved by RoadTest. With wait set to false it returns at
    /// once to the start pose.
    /// </summary>
    public virtual System.Collections.IEnumerator ResetCamAfterFlyby(bool wait)
    {
        if (wait)
        {
            float startTime = Time.time;
            bool waited = false;
            while (!waited)
            {
                yield return null;
                // Time.time is checked only after each yield, so at least one frame always passes
                // before the restore.
                if (Time.time - startTime >= 3) waited = true;
            }
            this.LookatTransform.position = this.camLookAtBeforeFlyBy;
            Camera.main.transform.position = this.camPosBeforeFlyBy;
            Camera.main.transform.LookAt(this.LookatTransform.position);
        }
        else
        {
            this.LookatTransform.position = this.startPosLookAt;
            Camera.main.transform.position = this.startPosCam;
            Camera.main.transform.LookAt(this.LookatTransform.position);
        }
    }

    /// <summary>
    /// Restore is called both before and after every object tagged keynode is destroyed. The key
    /// node list, points, counters, flags and renderers are then cleared, and selectedNode is set
    /// to -1, which means no selection.
    /// </summary>
    public virtual void ResetRoad()
    {
        this.Restore();
        GameObject[] keynodes = GameObject.FindGameObjectsWithTag("keynode");
        int j = 0;
        int count = keynodes.Length;
        while (j < count)
        {
            // Object.Destroy takes effect at the end of the frame, so the destroyed objects can
            // still be found until then.
            UnityEngine.Object.Destroy(keynodes[j]);
            j = checked(j + 1);
        }

        this.Restore();
        this.heightmap = null;
        track.road.renderer.enabled = false;
        this.cubeCount = 0;
        this.points.Clear();
        track.keyNodeArray.Clear();
        track.selectedNode = -1;
        track.terrainDone = false;
        track.roadInit = false;
        this.totalPoints = 0;
        this.roadinnerSurrounding.renderer.enabled = false;
        this.roadSurrounding.renderer.enabled = false;
        this.roadSurface.renderer.enabled = false;
        // Terrain is set to null here, so later SetPathHelper calls fetch it again through
        // TerrainDetails.
        this.terrain = null;
        this.tPointsDone.Clear();
    }

    /// <summary>
    /// Returns to editing the flat surface: the road mesh is hidden, the three surrounding surface
    /// objects are shown again, and EnableKeynodes(true) is called.
    /// </summary>
    public virtual void ResetToSurfaceGeometry()
    {
        this.Restore();
        track.terrainDone = false;
        track.road.renderer.enabled = false;
        this.roadinnerSurrounding.active = true;
        this.roadinnerSurrounding.renderer.enabled = true;
        this.roadSurrounding.active = true;
        this.roadSurrounding.renderer.enabled = true;
        this.roadSurface.active = true;
        this.roadSurface.renderer.enabled = true;
        this.EnableKeynodes(true);
    }

    public virtual void EnableKeynodes(bool flag)
    {
        System.Collections.IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(track.keyNodeArray);
        while (enumerator.MoveNext())
        {
            object current = enumerator.Current;
        }
    }

    /// <summary>
    /// Replaces backupTexs with a new four-entry array. It holds Instantiate copies of entries 0 to
    /// 3 of tTexs, so tTexs must have at least four entries that can be coerced to Texture2D.
    /// </summary>
    public virtual void StoreTerrainTexs(object tTexs)
    {
        this.backupTexs = new Texture2D[4];
        int i = 0;
        int length = this.backupTexs.Length;
        while (i < length)
        {
            object slice = RuntimeServices.GetSlice(tTexs, "", new object[]
            {
                i
            });
            if (!(slice is UnityEngine.Object)) slice = RuntimeServices.Coerce(slice, typeof(UnityEngine.Object));
            object copy = UnityEngine.Object.Instantiate((UnityEngine.Object)slice);
            if (!(copy is Texture2D)) copy = RuntimeServices.Coerce(copy, typeof(Texture2D));
            this.backupTexs[i] = (Texture2D)copy;
            i = checked(i + 1);
        }
    }
}
