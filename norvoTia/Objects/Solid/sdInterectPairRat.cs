/*
 * Represents a pair of faces, FaceA and FaceB, and works out where their planes meet.
 * ComputeRationalLine builds cuttingLine with Rational arithmetic, and ComputeDoubleLine builds a
 * double copy in ResultLine. DrawIntersectionLine draws a mirrored version of that line for
 * display. CacheVertexParameters and ComputeParameters project contour-node vertices onto
 * cuttingLine to get their positions along it. SplitEdge uses those positions, plus lastPointA and
 * lastPointB, to cut a face edge at a node's vertex and relink the two halves, so cuttingLine has
 * to be computed before the parameter and split methods run.
 */
using System;
using System.Collections.Generic;
using norvoTia.sdGeometry;
using norvoTia.Objects.Solid;
using System.Drawing.Text;
using System.Linq;
using System.Dynamic;
using norvoTia.Main;
using Mathematics.RationalNumbers;
using System.ComponentModel;
using IntersectionEvents;
using VertexLabeling;
using IntersectionRecords;
using EdgeRegistry;
using SegmentParameters;
using ParallelLines;
namespace norvoTia.Objects.Solid
{
	[Serializable]
	[LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
	public partial class sdInterectPairRat
    {
        /// <summary>
        /// Joins both face ids and the IsEnabled, HasOverlap, AllowPassThrough and IsComputed flags
        /// with spaces, putting two spaces before AllowPassThrough. Both faces must be non-null, as
        /// they are after the second constructor and before ResetFaces.
        /// </summary>
        public override string ToString()
        {
            return FaceA.FaceId.ToString()+" "+FaceB.FaceId.ToString()+" "+ IsEnabled.ToString()+" "+ HasOverlap.ToString()+"  "+AllowPassThrough.ToString()+" "+IsComputed.ToString();
        }
 #region PRIVATE FIELDS
        /// <summary>
        /// Creates a pair with no faces: FaceA, FaceB, BoundsA and BoundsB stay null until they are
        /// assigned.
        /// </summary>
        public sdInterectPairRat()
        {
            // -1 marks these two edge indices as unset; EdgeIndexA and EdgeIndexB2 keep the
            // default 0.
            EdgeIndexA2 = -1;
            EdgeIndexB = -1;
            IntersectVertices = new List<sd3dVertex>();
            // A placeholder line from the origin to the origin, which ComputeRationalLine
            // replaces.
            cuttingLine = new Line3DRat(new Point3DRat(0, 0, 0), new Point3DRat(0, 0, 0));
            lastPointA = new Point3DRat(0, 0, 0);
            lastPointB = new Point3DRat(0, 0, 0);
            // Lets the first ComputeRationalLine call do its work.
            NeedsUpdate = true;
            CoordinateCache = new Dictionary<string, Mathematics.RationalNumbers.Rational>();
            EdgeList = new List<SegmentRecord>();
            ResultLine = new sdGeometry.Line3D();
            IsEnabled = true;
            AllowPassThrough = true;
            HasOverlap = true;
            IsComputed = true;
            faceList = new List<sd3dFace>();
            Analyzer = new EdgePairRegistry();
            ExtraVertices = new List<sd3dVertex>();
            FaceStates = new Dictionary<sd3dFace, VertexLabelMap>();
            return;
        }
        /// <summary>
        /// Sets up the same initial state as the parameterless constructor, then stores both faces
        /// and builds a VertexLabelMap from each.
        /// </summary>
        public sdInterectPairRat(sd3dFace pF, sd3dFace pG)
        {
            EdgeIndexA2 = -1;
            EdgeIndexB = -1;
            IntersectVertices = new List<sd3dVertex>();
            cuttingLine = new Line3DRat(new Point3DRat(0, 0, 0), new Point3DRat(0, 0, 0));
            lastPointA = new Point3DRat(0, 0, 0);
            lastPointB = new Point3DRat(0, 0, 0);
            NeedsUpdate = true;
            CoordinateCache = new Dictionary<string, Mathematics.RationalNumbers.Rational>();
            EdgeList = new List<SegmentRecord>();
            ResultLine = new sdGeometry.Line3D();
            IsEnabled = true;
            AllowPassThrough = true;
            HasOverlap = true;
            IsComputed = true;
            faceList = new List<sd3dFace>();
            Analyzer = new EdgePairRegistry();
            ExtraVertices = new List<sd3dVertex>();
            FaceStates = new Dictionary<sd3dFace, VertexLabelMap>();
            this.FaceA = pF;
            this.FaceB = pG;
            this.Phase = 0;
            this.BoundsA = new VertexLabelMap(pF);
            this.BoundsB = new VertexLabelMap(pG);
            return;
        }
        /// <summary>
        /// Drops the face references and the collected intersection vertices; cuttingLine, the
        /// caches and the flags are left as they are.
        /// </summary>
        internal void ResetFaces()
        {
            this.FaceA = null;
            this.FaceB = null;
            this.IntersectVertices.Clear();
            return;
        }
        private void SplitEdge(ContourNode a, ContourNode b)
        {
            // The edge to split comes from a's pointer, but the index and flags of the new halves
            // are copied from the edge behind b's pointer.
            var pt1 = a.EdgePointer.GetEdge().Vertices[0];
            var pt2 = a.EdgePointer.GetEdge().Vertices[1];
            sd3dEdge firstEdge;
            sd3dEdge secondEdge;
            Point3DRat p1 = pt1.rationalPoint, p2 = pt2.rationalPoint;
            // b.Vertex becomes the shared endpoint of the two halves, pt1 to b and b to pt2.
            firstEdge = new sd3dEdge(pt1, b.Vertex);
            b.Vertex.Intersect = true;
            secondEdge = new sd3dEdge(b.Vertex, pt2);
            firstEdge.Index = b.EdgePointer.GetEdge().Index;
            secondEdge.Index = b.EdgePointer.GetEdge().Index;
            b.EdgePointer.GetEdge().CopyFlagTo(firstEdge);
            b.EdgePointer.GetEdge().CopyFlagTo(secondEdge);
            firstEdge.IsFresh = true;
            secondEdge.IsFresh = true;
            sd3dEdge changedEdge;
            // Only the first half's endpoints, p1 and b.Vertex, are compared with lastPointA and
            // lastPointB, in either order. If they match, the first half is the one marked;
            // otherwise the second half is.
            if (p1.Equal(lastPointA) && b.Vertex.rationalPoint.Equal(lastPointB) || p1.Equal(lastPointB) && b.Vertex.rationalPoint.Equal(lastPointA))
            {
                changedEdge = firstEdge;
            }
            else
            {
                changedEdge = secondEdge;
            }
            changedEdge.Vertices[0].Intersect = true;
            changedEdge.Vertices[1].Intersect = true;
            changedEdge.NotifyFace(a.Face);
            changedEdge.Flagged = true;
            sd3dEdgePointer edgePointer;
            // The marked half gets two pointers on a.Face, one built with true and one with false,
            // both tagged intersect 2 and pointing at a.OtherFace.
            edgePointer = new sd3dEdgePointer(changedEdge, true);
            edgePointer.intersect = 2;
            edgePointer.hf = a.OtherFace;
            a.Face.EdgePointers.Add(edgePointer);
            edgePointer = new sd3dEdgePointer(changedEdge, false);
            edgePointer.intersect = 2;
            edgePointer.hf = a.OtherFace;
            a.Face.EdgePointers.Add(edgePointer);
            Rational startParam, endParam;
            // The old endpoints' parameters along cuttingLine decide the link order. For example,
            // p1 at 0 and p2 at 4 give 0 < 4, so pt1 to b is linked before b to pt2; reversed or
            // equal parameters take the else branch.
            startParam = cuttingLine.GetIposNonNormalize(p1);
            endParam = cuttingLine.GetIposNonNormalize(p2);
            if (startParam < endParam)
            {
                a.EdgePointer.LinkEdgeToFaces(firstEdge);
                a.EdgePointer.LinkEdgeToFaces(secondEdge);
            }
            else
            {
                a.EdgePointer.LinkEdgeToFaces(secondEdge);
                a.EdgePointer.LinkEdgeToFaces(firstEdge);
            }
			var lastPair = a.OtherFace.EdgePointers2[a.OtherFace.EdgePointers2.Count - 1];
            int i;
            // Links that pointed at a's vertex on this same edge pointer are moved to b's vertex
            // and parameter, because that is where the edge is now cut.
            for (i = 0; i < a.LinkCount; i++)
                if ((a.EdgePointer == a.Links[i].EdgePointer) &&
                    (a.Links[i].Vertex == a.Vertex))
                {
                    a.Links[i].Vertex = b.Vertex;
                    a.Links[i].Parameter = b.Parameter;
                }

            // Runs after the loop, which matches links against a.EdgePointer: the pointer's edge
            // is detached and its endpoint is replaced by b.Vertex.
            a.EdgePointer.DetachEdge();
            a.EdgePointer.GetEdge().ReplaceEndpoint(b.Vertex);
            return;
        }
        /// <summary>
        /// Turns each face's rational plane into a double plane through its three enclose points
        /// and intersects the two with tolerance 1e-07. It negates every coordinate of the
        /// resulting line's two points, then adds the segment between parameters -100 and 100 of
        /// that mirrored line to the draw area in red. cuttingLine and ResultLine are not changed.
        /// </summary>
        internal void DrawIntersectionLine(sdDrawArea a)
        {

            Point3DRat[] pointsA = new Point3DRat[3], pointsB = new Point3DRat[3];
            pointsA = this.FaceA.Plane2.GetEnclosePoints();
            pointsB = this.FaceB.Plane2.GetEnclosePoints();
            norvoTia.sdGeometry.sdPlane planeA = new norvoTia.sdGeometry.sdPlane(), planeB = new sdGeometry.sdPlane();
            planeA.Set(pointsA[0].To3D, pointsA[1].To3D, pointsA[2].To3D);
            planeB.Set(pointsB[0].To3D, pointsB[1].To3D, pointsB[2].To3D);
            sdGeometry.Line3D line = new sdGeometry.Line3D();
            planeA.intersect(planeB, line, 1e-07);
            sdGeometry.Point3D start = line.Start;
            // Negating all three coordinates mirrors the point through the origin.
            start.x = -start.x;
            start.y = -start.y;
            start.z = -start.z;
            sdGeometry.Point3D end = line.End;
            end.x = -end.x;
            end.y = -end.y;
            end.z = -end.z;
            sdGeometry.Line3D mirrored = new sdGeometry.Line3D(start, end);
            sdLine drawnLine = a.AddLine(mirrored.GetPoint(-100), mirrored.GetPoint(100));
            drawnLine.LineColor.FromSystemColor(System.Drawing.Color.Red);
        }
        #region *calculate intersect's line
		
		/// <summary>
		/// Computes cuttingLine, where the two face planes meet, and then skips further work until
		/// NeedsUpdate is set again. The planes must not be parallel, since then every component of
		/// Direction is zero.
		/// </summary>
		internal void ComputeRationalLine()
        {
            if (!NeedsUpdate) return;
            NeedsUpdate = false;
            // NormalA comes from FaceB and NormalB from FaceA. Their product, Direction, acts as
            // the line direction, and its components are the 2x2 determinants divided by below.
            NormalA = FaceB.Plane2.normal();
            NormalB = FaceA.Plane2.normal();
            Direction = NormalA * NormalB;
            AbsX = Direction.x >= 0 ? Direction.x : -Direction.x;
            AbsY = Direction.y >= 0 ? Direction.y : -Direction.y;
            AbsZ = Direction.z >= 0 ? Direction.z : -Direction.z;
            int axis;
            // Picks the axis where Direction is largest in size, so the division uses the biggest
            // determinant. Ties go to the later axis: equal x and y fall to the y or z branch.
            if (AbsX > AbsY)
            {
                if (AbsX > AbsZ)
                    axis = 1; // x is the largest
                else
                    axis = 3;
            }
            else
            {
                if (AbsY > AbsZ)
                    axis = 2;
                else
                    axis = 3;
            }
            // A zero plane offset is recomputed as minus the dot of the normal with the first
            // vertex and written back into the face's plane; a face with no vertices keeps 0.
            if (FaceB.VertexList.Count > 0
               && FaceB.Plane2.Dot == 0)
            {
                FaceB.Plane2.Dot = -sdMath.Dot(FaceB.Plane2.normal(), FaceB.VertexList[0].rationalPoint);
            }
            if (FaceA.VertexList.Count > 0
               && FaceA.Plane2.Dot == 0)
            {
                FaceA.Plane2.Dot = -sdMath.Dot(FaceA.Plane2.normal(), FaceA.VertexList[0].rationalPoint);
            }
            Point3DRat point = new Point3DRat(0, 0, 0);
            Rational dotB = FaceB.Plane2.Dot;
            Rational dotA = FaceA.Plane2.Dot;
            // Sets the chosen coordinate to 0 and solves n·p + Dot = 0 for both planes in the
            // other two coordinates. Example: FaceB on z = 0 (normal (0,0,1), Dot 0) and FaceA on
            // x = 1 (normal (1,0,0), Dot -1) give Direction (0,1,0) and axis 2. Then point.x =
            // (0·0 − (−1)·1)/1 = 1 and point.z = 0, so the line passes through (1,0,0).
            switch (axis)
            {
                case 1:
                    point.x = 0;
                    point.y = (dotA * NormalA.z - dotB * NormalB.z) / Direction.x;
                    point.z = (dotB * NormalB.y - dotA * NormalA.y) / Direction.x;
                    break;
                case 2:
                    point.x = (dotB * NormalB.z - dotA * NormalA.z) / Direction.y;
                    point.y = 0;
                    point.z = (dotA * NormalA.x - dotB * NormalB.x) / Direction.y;
                    break;
                case 3:
                    point.x = (dotA * NormalA.y - dotB * NormalB.y) / Direction.z;
                    point.y = (dotB * NormalB.x - dotA * NormalA.x) / Direction.z;
                    point.z = 0;
                    break;
            }
            // Stores the line as the solved point and that point plus Direction.
            cuttingLine.SetLine(point, point + Direction);

        }
        /// <summary>
        /// Double-precision counterpart of ComputeRationalLine that writes ResultLine. It has no
        /// NeedsUpdate guard and ignores Plane2.Dot, taking each offset from the face's first
        /// vertex instead, so both faces need at least one vertex.
        /// </summary>
        internal void ComputeDoubleLine()
        {
            sdGeometry.Point3D normalF, normalG;
            Point3DRat p1 = FaceB.Plane2.normal();
            normalF =p1.To3D;
            normalG = FaceA.Plane2.normal().To3D;
            sdGeometry.Point3D N = normalF * normalG;
            double absX = N.x >= 0 ? N.x : -N.x;
            double absY = N.y >= 0 ? N.y : -N.y;
            double absZ = N.z >= 0 ? N.z : -N.z;
            int axis;
            if (absX > absY)
            {
                if (absX > absZ)
                    axis = 1; // x is the largest
                else
                    axis = 3;
            }
            else
            {
                if (absY > absZ)
                    axis = 2;
                else
                    axis = 3;
            }
            double dF = -sdGeometry.sdMath.Dot(normalF, FaceB.VertexList[0].rationalPoint.To3D);
            double dG = -sdGeometry.sdMath.Dot(normalG, FaceA.VertexList[0].rationalPoint.To3D);
            sdGeometry.Point3D point = new sdGeometry.Point3D(0, 0, 0);
            switch (axis)
            {
                case 1:
                    point.x = 0;
                    point.y = (dG * normalF.z - dF * normalG.z) / N.x;
                    point.z = (dF * normalG.y - dG * normalF.y) / N.x;
                    break;
                case 2:
                    point.x = (dF * normalG.z - dG * normalF.z) / N.y;
                    point.y = 0;
                    point.z = (dG * normalF.x - dF * normalG.x) / N.y;
                    break;
                case 3:
                    point.x = (dG * normalF.y - dF * normalG.y) / N.z;
                    point.y = (dF * normalG.x - dG * normalF.x) / N.z;
                    point.z = 0;
                    break;
            }
            ResultLine.SetLine(point, point + N);

        }
        /// <summary>
        /// Sets Parameter and EndParameter of every node in both lists to its vertex's position
        /// along cuttingLine. One Hashtable keyed by vertex is shared across both lists, so a
        /// vertex seen more than once, as a start or an end in either list, is projected only once.
        /// </summary>
        private void CacheVertexParameters(List<ContourNode> a, List<ContourNode> b)
        {
            System.Collections.Hashtable cache = new System.Collections.Hashtable();
            for (int i = 0; i < a.Count; i++)
            {
                if (cache.Contains(a[i].Vertex))
                {
                    a[i].Parameter = (Rational)cache[a[i].Vertex];
                }
                else
                {
                    a[i].Parameter = cuttingLine.GetIposNonNormalize(a[i].Vertex.rationalPoint);
                    cache.Add(a[i].Vertex, a[i].Parameter);
                }

                if (a[i].EndVertex != null)
                {
                    if (cache.Contains(a[i].EndVertex))
                    {
                        a[i].EndParameter = (Rational)cache[a[i].EndVertex];
                    }
                    else
                    {
                        a[i].EndParameter = cuttingLine.GetIposNonNormalize(a[i].EndVertex.rationalPoint);
                        cache.Add(a[i].EndVertex, a[i].EndParameter);
                    }
                }
            }
            for (int i = 0; i < b.Count; i++)
            {
                if (cache.Contains(b[i].Vertex))
                {
                    b[i].Parameter = (Rational)cache[b[i].Vertex];
                }
                else
                {
                    b[i].Parameter = cuttingLine.GetIposNonNormalize(b[i].Vertex.rationalPoint);
                    cache.Add(b[i].Vertex, b[i].Parameter);
                }

                if (b[i].EndVertex != null)
                {
                    if (cache.Contains(b[i].EndVertex))
                    {
                        b[i].EndParameter = (Rational)cache[b[i].EndVertex];
                    }
                    else
                    {
                        b[i].EndParameter = cuttingLine.GetIposNonNormalize(b[i].EndVertex.rationalPoint);
                        cache.Add(b[i].EndVertex, b[i].EndParameter);
                    }
                }
            }
        }
        /// <summary>
        /// Sets node parameters along cuttingLine. When c is true, a sequential pass reuses values
        /// found in CoordinateCache; otherwise a Parallel.For pass projects each node on its own
        /// without the cache.
        /// </summary>
        private void ComputeParameters(List<ContourNode> a, List<ContourNode> b, bool c)
        {
            var parallelPts = new List<ContourNode>();
            parallelPts.AddRange(a);
            parallelPts.AddRange(b);
            if (c)
            {
                //*******************sequence
                for (int i = 0; i < parallelPts.Count; i++)
                {
                    // The key is the vertex's x, y and z text joined by single spaces; this method
                    // only reads CoordinateCache and never adds to it.
                    string key = parallelPts[i].Vertex.rationalPoint.x.ToString() + " " + parallelPts[i].Vertex.rationalPoint.y.ToString() + " " + parallelPts[i].Vertex.rationalPoint.z.ToString();
                    if (CoordinateCache.ContainsKey(key))
                        parallelPts[i].Parameter = CoordinateCache[key];
                    else
                        parallelPts[i].Parameter = this.cuttingLine.GetIposNonNormalize(parallelPts[i].Vertex.rationalPoint);
                }
            }
            else
            {
                // Each iteration writes only to the node at its own index.
                System.Threading.Tasks.Parallel.For(0, parallelPts.Count, delegate(int index)
                {
                    parallelPts[index].Parameter = this.cuttingLine.GetIposNonNormalize(parallelPts[index].Vertex.rationalPoint);
                });
            }


            // Maps each vertex to the parameter of its first node in the combined list, with a
            // before b. End vertices that are also start vertices reuse that value, and unseen end
            // vertices are projected and added.
            System.Collections.Hashtable cache = new System.Collections.Hashtable();
            for (int i = 0; i < parallelPts.Count; i++)
            {
                if (!cache.Contains(parallelPts[i].Vertex))
                    cache.Add(parallelPts[i].Vertex, parallelPts[i].Parameter);
            }
            for (int i = 0; i < a.Count; i++)
            {
                if (a[i].EndVertex != null)
                {
                    if (cache.Contains(a[i].EndVertex))
                    {
                        a[i].EndParameter = (Rational)cache[a[i].EndVertex];
                    }
                    else
                    {
                        a[i].EndParameter = this.cuttingLine.GetIposNonNormalize(a[i].EndVertex.rationalPoint);
                        cache.Add(a[i].EndVertex, a[i].EndParameter);
                    }
                }
            }
            for (int i = 0; i < b.Count; i++)
            {
                if (b[i].EndVertex != null)
                {
                    if (cache.Contains(b[i].EndVertex))
                    {
                        b[i].EndParameter = (Rational)cache[b[i].EndVertex];
                    }
                    else
                    {
                        b[i].EndParameter = this.cuttingLine.GetIposNonNormalize(b[i].EndVertex.rationalPoint);
                        cache.Add(b[i].EndVertex, b[i].EndParameter);
                    }
                }
            }
        }
			#endregion
        public System.Collections.Generic.List<norvoTia.Objects.Solid.sd3dFace> faceList;
        /// <summary>
        /// Together with lastPointA, the endpoint pair SplitEdge compares against to pick the half
        /// it marks; both start at the origin.
        /// </summary>
        private Point3DRat lastPointB;
        /// <summary>
        /// The two faces of the pair; null after the parameterless constructor or after ResetFaces.
        /// </summary>
        internal sd3dFace FaceA;
        internal sd3dFace FaceB;
        private bool IsClosed;
        private sd3dEdgePointer EdgePointer;
        private bool IsSorted;
        internal bool IsEnabled;
        internal bool AllowPassThrough;
        internal bool HasOverlap;
        internal bool IsComputed;
        internal bool IsClipped;
        internal bool IsOnEdgeB;
        internal int EdgeIndexB2;
        internal int EdgeIndexA;
        internal bool IsOnEdgeA;
        internal bool HasIntersection;
        private bool NeedsRefresh;
        private Dictionary<sd3dFace, VertexLabelMap> FaceStates;
        /// <summary>
        /// Static, so it is shared by all instances; it starts as null.
        /// </summary>
        internal static List<SegmentPair> Intersections = null;
        internal static double Tolerance;
        private bool IsProcessed;
        private bool IsSwapped;
        private sd3dSolid solid;
        private List<sd3dVertex> IntersectVertices;
        internal int Priority;
        internal int EdgeIndexA2;
        internal int EdgeIndexB;
        private int Phase;
        private bool IsDegenerate;
        /// <summary>
        /// cuttingLine is recomputed only while this is true, and ComputeRationalLine clears it.
        /// </summary>
        private bool NeedsUpdate = true;
        private VertexLabelMap BoundsA;
        private VertexLabelMap BoundsB;
        /// <summary>
        /// The Rational intersection line; every parameter this class computes is a position along
        /// it.
        /// </summary>
        private Line3DRat cuttingLine;
        private List<SegmentRecord> EdgeList;
        /// <summary>
        /// Kept from the last ComputeRationalLine run, together with Direction and the absolute
        /// components below.
        /// </summary>
        private norvoTia.sdGeometry.Point3DRat NormalA;
        private norvoTia.sdGeometry.Point3DRat NormalB;
        private norvoTia.sdGeometry.Point3DRat Direction;
        private Mathematics.RationalNumbers.Rational AbsX;
        private Mathematics.RationalNumbers.Rational AbsY;
        private Mathematics.RationalNumbers.Rational AbsZ;
        private List<sd3dVertex> ExtraVertices;
        internal static Dictionary<string, double> ParameterMap;
        private EdgePairRegistry Analyzer;
        /// <summary>
        /// Parameters keyed by "x y z" coordinate text, read by ComputeParameters in its sequential
        /// mode.
        /// </summary>
        private Dictionary<string, Rational> CoordinateCache;
        private norvoTia.sdGeometry.Point3DRat lastPointA;
        /// <summary>
        /// Double-precision line written by ComputeDoubleLine.
        /// </summary>
        private norvoTia.sdGeometry.Line3D ResultLine;
        internal static int InstanceCount;
        private ParameterPoint ContourA;
        private ParameterPoint ContourB;
        #endregion
    }
}
