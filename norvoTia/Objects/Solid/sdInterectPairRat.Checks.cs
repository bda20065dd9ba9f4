/*
 * Decides how two faces of a solid relate before and during their intersection: whether they are
 * coplanar, identical or touching, or whether their spans along a shared line fail to overlap. It
 * also assigns parameters along a cutting line to contour nodes. The entry methods
 * IntersectFacesTimed, IntersectFacesWithSplit and IntersectAndCollect reset the per-pair state
 * (Phase, IntersectVertices, solid), then either merge, split, or collect end points. Helper
 * checks write shared fields: ChooseIntersectionSide sets ContourA and ContourB, and
 * AreNormalsParallel and IntersectAndCollect set NormalA and NormalB, so later code depends on
 * these calls having run first.
 */
namespace norvoTia.Objects.Solid
{
    using Mathematics.RationalNumbers;
    using Resources;
    using System;
    using System.Collections.Generic;
    using System.Collections;
    using System.Runtime.CompilerServices;
    using norvoTia.sdGeometry;
    using norvoTia.Main;
    using PlaneSplitting;
    using SegmentParameters;
    using Time;
    using IntersectionEvents;

    public partial class sdInterectPairRat
    {
        /// <summary>
        /// Gives every node in a and b a Parameter projected onto cuttingLine, then sets each
        /// node's EndParameter. When a node's end vertex is also some node's Vertex, or an earlier
        /// end vertex, the stored value is reused; otherwise it is computed once and stored. Both
        /// lists are updated in place.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AssignRationalValues(
          List<ContourNode> a,
          List<ContourNode> b)
        {
            // Merges both lists so one pass assigns parameters to nodes of both faces.
            List<ContourNode> nodes = new List<ContourNode>();
            nodes.AddRange(a);
            nodes.AddRange(b);
            for (int index = 0; index < nodes.Count; ++index)
            {
                nodes[index].Parameter = this.cuttingLine.GetIposNonNormalize(nodes[index].Vertex.rationalPoint);
                // The key joins x, y and z with one separator string, so nodes at equal
                // coordinates map to the same cache entry.
                string str = nodes[index].Vertex.rationalPoint.x.ToString() + StringTable.GetString2(78) + nodes[index].Vertex.rationalPoint.y.ToString() + StringTable.GetString2(78) + nodes[index].Vertex.rationalPoint.z.ToString();
                // The first parameter stored for a coordinate is kept; later duplicates are
                // skipped instead of making Add throw.
                if (!this.CoordinateCache.ContainsKey(str))
                    this.CoordinateCache.Add(str, nodes[index].Parameter);
            }
            // Maps each vertex object to its parameter so end parameters can reuse values instead
            // of projecting again.
            Hashtable hashtable = new Hashtable();
            for (int index = 0; index < nodes.Count; ++index)
            {
                if (!hashtable.Contains(nodes[index].Vertex))
                    hashtable.Add(nodes[index].Vertex, nodes[index].Parameter);
            }
            for (int index = 0; index < a.Count; ++index)
            {
                // A node with no end vertex keeps whatever EndParameter it already had.
                if (a[index].EndVertex != null)
                {
                    if (hashtable.Contains(a[index].EndVertex))
                    {
                        a[index].EndParameter = (Rational) hashtable[a[index].EndVertex];
                    }
                    else
                    {
                        a[index].EndParameter = this.cuttingLine.GetIposNonNormalize(a[index].EndVertex.rationalPoint);
                        // Stored so a later node in a or b with the same end vertex takes this
                        // value.
                        hashtable.Add(a[index].EndVertex, a[index].EndParameter);
                    }
                }
            }
            for (int index = 0; index < b.Count; ++index)
            {
                if (b[index].EndVertex != null)
                {
                    if (hashtable.Contains(b[index].EndVertex))
                    {
                        b[index].EndParameter = (Rational) hashtable[b[index].EndVertex];
                    }
                    else
                    {
                        b[index].EndParameter = this.cuttingLine.GetIposNonNormalize(b[index].EndVertex.rationalPoint);
                        hashtable.Add(b[index].EndVertex, b[index].EndParameter);
                    }
                }
            }
        }

        /// <summary>
        /// Needs exactly two nodes per list and returns -1 otherwise. Both pairs are projected onto
        /// ResultLine and sorted. ContourA becomes the larger of the two first parameters and
        /// ContourB the smaller of the two second ones. For example, with sorted pairs (2, 8) and
        /// (5, 10), ContourA is 5 and ContourB is 8; 5 &gt; 8 fails, so the result is -1.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int ChooseIntersectionSide(
          List<ContourNode> faceVertexList1,
          List<ContourNode> faceVertexList2)
        {
            if (faceVertexList1.Count != 2 || faceVertexList2.Count != 2)
                return -1;
            // ResultLine must be computed before any point is projected onto it.
            this.ComputeDoubleLine();
            List<ParameterPoint> pointList1 = new List<ParameterPoint>();
            List<ParameterPoint> pointList2 = new List<ParameterPoint>();
            for (int index = 0; index < faceVertexList1.Count; ++index)
            {
                ParameterPoint point = new ParameterPoint();
                point.Position = faceVertexList1[index].Vertex.rationalPoint.To3D;
                point.Parameter = this.ResultLine.GetIposNonNormalize(point.Position);
                pointList1.Add(point);
            }
            for (int index = 0; index < faceVertexList2.Count; ++index)
            {
                ParameterPoint point = new ParameterPoint();
                point.Position = faceVertexList2[index].Vertex.rationalPoint.To3D;
                point.Parameter = this.ResultLine.GetIposNonNormalize(point.Position);
                pointList2.Add(point);
            }
            this.SortParameterPoints(pointList1);
            this.SortParameterPoints(pointList2);
            if (pointList1[0].Parameter > pointList2[0].Parameter)
                this.ContourA = pointList1[0];
            else
                this.ContourA = pointList2[0];
            if (pointList1[1].Parameter < pointList2[1].Parameter)
                this.ContourB = pointList1[1];
            else
                this.ContourB = pointList2[1];
            // Endpoints closer than 0.5 are treated as a single point, which gives -1.
            if (this.ContourA.Position.Distance(this.ContourB.Position) < 0.5)
                return -1;
            // Parameters within 0.01 of each other count as equal, which also gives -1.
            if (Math.Abs(this.ContourA.Parameter - this.ContourB.Parameter) < 0.01)
                return -1;
            // Returns 0 only when ContourA's parameter is strictly greater than ContourB's.
            return this.ContourA.Parameter > this.ContourB.Parameter ? 0 : -1;
        }

        /// <summary>
        /// Works on copies of a and b, so TryIntersectPlane gets these copies rather than the
        /// caller's lists. Each crossing in cc is tried against FaceB's plane and each in c2
        /// against FaceA's plane. The first failure returns true at once. Otherwise the faces count
        /// as disjoint unless ChooseIntersectionSide returns 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool AreDisjoint(
          List<ContourNode> a,
          List<ContourNode> b,
          List<PlaneSplitting.EdgeFaceCrossing> cc,
          List<PlaneSplitting.EdgeFaceCrossing> c2)
        {
            List<ContourNode> nodesA = new List<ContourNode>();
            List<ContourNode> nodesB = new List<ContourNode>();
            nodesA.AddRange(a);
            nodesB.AddRange(b);
            sdPlane plane1 = this.FaceA.Plane2.ToPlane();
            sdPlane plane2 = this.FaceB.Plane2.ToPlane();
            for (int index = 0; index < cc.Count; ++index)
            {
                if (!cc[index].TryIntersectPlane(nodesA, plane2))
                    return true;
            }
            for (int index = 0; index < c2.Count; ++index)
            {
                if (!c2[index].TryIntersectPlane(nodesB, plane1))
                    return true;
            }
            return this.ChooseIntersectionSide(nodesA, nodesB) != 0;
        }

        /// <summary>
        /// Rejects the pair when vertex counts differ, then requires FindFaceVertex to find each
        /// vertex of fc1 and FindEdgePointer to find, in fc2, an edge with the same endpoints as
        /// each edge of fc1.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool AreFacesIdentical(sd3dFace fc1, sd3dFace fc2)
        {
            if (fc1.VertexList.Count != fc2.VertexList.Count)
                return false;
            for (int index = 0; index < fc1.VertexList.Count; ++index)
            {
                if (this.FindFaceVertex(fc1.VertexList[index], fc1) == null)
                    return false;
            }
            for (int index = 0; index < fc1.EdgePointers2.Count; ++index)
            {
                if (this.FindEdgePointer(fc1.EdgePointers2[index], fc2) == null)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the first vertex of the edge whose rational point equals v1's, or null when none
        /// does.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private sd3dVertex FindEdgeVertex(sd3dVertex v1, sd3dEdge ed1)
        {
            for (int index = 0; index < ed1.Vertices.Count; ++index)
            {
                if (ed1.Vertices[index].rationalPoint.Equal(v1.rationalPoint))
                    return ed1.Vertices[index];
            }
            return null;
        }

        /// <summary>
        /// Returns the first face vertex whose rational point equals v1's, compared exactly, or
        /// null when none matches.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private sd3dVertex FindFaceVertex(sd3dVertex v1, sd3dFace fc1)
        {
            for (int index = 0; index < fc1.VertexList.Count; ++index)
            {
                if (fc1.VertexList[index].rationalPoint.Equal(v1.rationalPoint))
                    return fc1.VertexList[index];
            }
            return null;
        }

        /// <summary>
        /// Returns the first edge pointer of fc1 whose edge has the same endpoints as ed1's edge,
        /// or null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private sd3dEdgePointer FindEdgePointer(sd3dEdgePointer ed1, sd3dFace fc1)
        {
            for (int index = 0; index < fc1.EdgePointers2.Count; ++index)
            {
                if (fc1.EdgePointers2[index].GetEdge().HasEqualEndpoints(ed1.GetEdge()))
                    return fc1.EdgePointers2[index];
            }
            return null;
        }

        /// <summary>
        /// Returns true at once when every edge of both faces is Marked. Otherwise it looks for a
        /// vertex of fc2 at the same coordinates as a vertex of fc1 and belonging to a face other
        /// than fc1 whose normal is parallel or opposite to fc1's. That match counts only if
        /// IsOnOneSide also holds for fc1's plane.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool TouchesFromOutside(sd3dFace fc1, sd3dFace fc2)
        {
            Point3DRat normal = fc1.GetNormalVector();
            Point3DRat reversedNormal = fc1.GetNormalVector().InverseVec();
            // Builds a floating-point copy of fc1's rational plane coefficients for the side test
            // in IsOnOneSide.
            sdPlane plane = new sdPlane();
            plane.NormalX = fc1.Plane2.CoeffA.ToDouble();
            plane.NormalY = fc1.Plane2.CoeffB.ToDouble();
            plane.NormalZ = fc1.Plane2.CoeffC.ToDouble();
            plane.Distance = fc1.Plane2.ConstantTerm.ToDouble();
            bool allMarked1 = false;
            bool allMarked2 = false;
            int markedCount1 = 0;
            for (int index = 0; index < fc1.EdgePointers2.Count; ++index)
            {
                if (fc1.EdgePointers2[index].GetEdge().Marked)
                    ++markedCount1;
            }
            // A face with no edge pointers gives 0 == 0 here, so it counts as fully marked.
            if (fc1.EdgePointers2.Count == markedCount1)
                allMarked1 = true;
            int markedCount2 = 0;
            for (int index = 0; index < fc2.EdgePointers2.Count; ++index)
            {
                if (fc2.EdgePointers2[index].GetEdge().Marked)
                    ++markedCount2;
            }
            if (fc2.EdgePointers2.Count == markedCount2)
                allMarked2 = true;
            if (allMarked1 && allMarked2)
                return true;
            for (int index1 = 0; index1 < fc1.VertexList.Count; ++index1)
            {
                sd3dVertex v1 = fc1.VertexList[index1];
                for (int index2 = 0; index2 < fc2.VertexList.Count; ++index2)
                {
                    sd3dVertex v2 = fc2.VertexList[index2];
                    if (v1.rationalPoint.Equal(v2.rationalPoint))
                    {
                        for (int index3 = 0; index3 < v2.FaceList.Count; ++index3)
                        {
                            // fc1 itself is excluded, so only another face through the shared
                            // point with a parallel or opposite normal can match.
                            if (v2.FaceList[index3] != fc1 && (normal.Equal(v2.FaceList[index3].GetNormalVector()) || reversedNormal.Equal(v2.FaceList[index3].GetNormalVector())) && this.IsOnOneSide(plane))
                                return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Sorts FaceB's vertices by the sign of their distance from Plane1 and ignores those with
        /// distance zero. Returns true when no vertex lies on one of the two sides. For example,
        /// signs +, +, 0 give true, while +, − give false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsOnOneSide(sdPlane Plane1)
        {
            List<int> intList1 = new List<int>();
            List<int> intList2 = new List<int>();
            for (int index = 0; index < this.FaceB.VertexList.Count; ++index)
            {
                sd3dVertex v = this.FaceB.VertexList[index];
                bool isConvert;
                int side = Plane1.PointDistanceFromNonnormalizePlaneInt(v.rationalPoint.To3D, out isConvert);
                // When isConvert is set, the side comes instead from the exact rational distance
                // to FaceA.Plane2.
                if (isConvert)
                    side = this.FaceA.Plane2.PointDistanceFromNonnormalizePlaneInt(v.rationalPoint);
                if (side > 0)
                    intList1.Add(side);
                else if (side < 0)
                    intList2.Add(side);
            }
            // Also true when every vertex lies on the plane, because both lists are then empty.
            return intList1.Count <= 0 || intList2.Count <= 0;
        }

        /// <summary>
        /// Stores FaceB's normal in NormalA and FaceA's in NormalB, then reports whether they are
        /// equal or exactly opposite.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool AreNormalsParallel()
        {
            this.NormalA = this.FaceB.Plane2.normal();
            this.NormalB = this.FaceA.Plane2.normal();
            return this.NormalA.EqualVec(this.NormalB) || this.NormalA.EqualVec(this.NormalB.InverseVec());
        }

        /// <summary>
        /// Resets the pair state and returns false unless FaceA.AreAllPointsOnPlane accepts the
        /// points taken from FaceB. For a coplanar pair it merges identical faces, or else ensures
        /// both faces have intersections and splits them, timing the split.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool IntersectFacesTimed(sd3dSolid Obj1, ObjectListRat ObjectList, sdDrawArea DrawArea)
        {
            this.Phase = 0;
            this.IntersectVertices.Clear();
            this.solid = Obj1;
            Point3DRat[] Point3DRats = new Point3DRat[this.FaceB.VertexList.Count];
            for (int index = 0; index < this.FaceB.VertexList.Count; ++index)
            {
                Point3DRats[index] = this.FaceB.VertexList[index].rationalPoint;
                break;
            }
            // On false, IsDegenerate is left as it was and no merge or split runs.
            if (!this.FaceA.AreAllPointsOnPlane(Point3DRats, 1))
                return false;
            // Marks the pair as coplanar before the merge or split reads the state.
            this.IsDegenerate = true;
            if (this.AreFacesIdentical(this.FaceA, this.FaceB))
            {
                this.MergeFaces(this.solid, this.FaceA, this.FaceB);
            }
            else
            {
                TimeGetTimeObj timer = new TimeGetTimeObj();
                timer.GetBeginTime();
                // Both faces must have their intersections in place before SplitFaces works on
                // them.
                this.FaceA.EnsureIntersections();
                this.FaceB.EnsureIntersections();
                this.SplitFaces(this.solid, this.FaceA, this.FaceB);
                timer.GetEndTime();
            }
            return true;
        }

        /// <summary>
        /// Clears ParameterMap before adding seven StringTable keys, each with weight 0.0. Without
        /// the Clear, a second call would throw on duplicate keys.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void InitWeightTable()
        {
            sdInterectPairRat.ParameterMap.Clear();
            sdInterectPairRat.ParameterMap.Add(StringTable.GetString2(22606), 0.0);
            sdInterectPairRat.ParameterMap.Add(StringTable.GetString2(22650), 0.0);
            sdInterectPairRat.ParameterMap.Add(StringTable.GetString2(22674), 0.0);
            sdInterectPairRat.ParameterMap.Add(StringTable.GetString2(22720), 0.0);
            sdInterectPairRat.ParameterMap.Add(StringTable.GetString2(22788), 0.0);
            sdInterectPairRat.ParameterMap.Add(StringTable.GetString2(22824), 0.0);
            sdInterectPairRat.ParameterMap.Add(StringTable.GetString2(22840), 0.0);
        }

        /// <summary>
        /// Does the same coplanarity check as IntersectFacesTimed, but records the branch in
        /// IsOnEdgeA: false after a merge, true before InitializeFaceSplit. It does not time the
        /// work.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool IntersectFacesWithSplit(sd3dSolid Obj1, ObjectListRat ObjectList, sdDrawArea DrawArea)
        {
            this.Phase = 0;
            this.IntersectVertices.Clear();
            this.solid = Obj1;
            Point3DRat[] Point3DRats = new Point3DRat[this.FaceB.VertexList.Count];
            for (int index = 0; index < this.FaceB.VertexList.Count; ++index)
            {
                Point3DRats[index] = this.FaceB.VertexList[index].rationalPoint;
                break;
            }
            if (!this.FaceA.AreAllPointsOnPlane(Point3DRats, 1))
                return false;
            this.IsDegenerate = true;
            if (this.AreFacesIdentical(this.FaceA, this.FaceB))
            {
                this.MergeFaces(this.solid, this.FaceA, this.FaceB);
                this.IsOnEdgeA = false;
            }
            else
            {
                this.IsOnEdgeA = true;
                this.FaceA.EnsureIntersections();
                this.FaceB.EnsureIntersections();
                this.InitializeFaceSplit(this.solid, this.FaceA, this.FaceB);
            }
            return true;
        }

        /// <summary>
        /// Clears IsEnabled, AllowPassThrough, Phase and IntersectVertices, then refreshes NormalA
        /// and NormalB the same way AreNormalsParallel does. It collects end-point intersections
        /// twice: FaceA against FaceB using BoundsB, then FaceB against FaceA using BoundsA. Each
        /// pass gets its own lists, and both share faceList and usePlane.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool IntersectAndCollect(
          sd3dSolid Obj1,
          ObjectListRat ObjectList,
          sdDrawArea DrawArea,
          bool usePlane)
        {
            this.IsEnabled = false;
            this.AllowPassThrough = false;
            this.Phase = 0;
            this.IntersectVertices.Clear();
            this.solid = Obj1;
            this.NormalA = this.FaceB.Plane2.normal();
            this.NormalB = this.FaceA.Plane2.normal();
            // A zero normal means the face has no usable plane, so the pair is rejected before any
            // collection.
            if (this.NormalA.IsOrigin() || this.NormalB.IsOrigin())
                return false;
            this.IsDegenerate = false;
            // The vertex counts are passed by ref, so CollectEndPointIntersections may change
            // them.
            int count1 = this.FaceB.VertexList.Count;
            int count2 = this.FaceA.VertexList.Count;
            List<ContourNode> nodeList1 = new List<ContourNode>();
            List<ContourNode> nodeList2 = new List<ContourNode>();
            List<sd3dVertex> sd3dVertexList3 = new List<sd3dVertex>();
            List<sd3dVertex> sd3dVertexList4 = new List<sd3dVertex>();
            List<PlaneSplitting.EdgeFaceCrossing> splitterList1 = new List<PlaneSplitting.EdgeFaceCrossing>();
            List<PlaneSplitting.EdgeFaceCrossing> splitterList2 = new List<PlaneSplitting.EdgeFaceCrossing>();
            List<sdInterectPairRat.Candidate> candidateList1 = new List<sdInterectPairRat.Candidate>();
            List<sdInterectPairRat.Candidate> candidateList2 = new List<sdInterectPairRat.Candidate>();
            this.CollectEndPointIntersections(this.FaceA, this.FaceB, nodeList1, ref count2, sd3dVertexList3, splitterList1, candidateList1, usePlane, this.BoundsB, this.faceList);
            this.CollectEndPointIntersections(this.FaceB, this.FaceA, nodeList2, ref count1, sd3dVertexList4, splitterList2, candidateList2, usePlane, this.BoundsA, this.faceList);
            return true;
        }
    }
}
