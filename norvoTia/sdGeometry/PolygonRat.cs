/*
 * Holds a polygon with exact Rational vertices in profile and derives measures from it: area
 * (cached behind a dirty flag that the mutating members set), centroid, bounds and an interior
 * point. Point containment sends a vertical line through InsidePolygon, which uses
 * AddIntersectionPoints and GetPointSideOfEdge per edge. The containment, overlap and
 * line-clipping members build on that result. GetNormal finds the winding at the highest vertex,
 * and GetClockWise, GetAntiClockWise and the offset routines rely on it. Triangulation passes the
 * outline and holes to a TriangleNetR mesher, boolean operations go to PolygonWindingRat, and
 * binary serialization is versioned.
 */
using System;
using System.Collections.Generic;
using System.IO;

using norvoTia.MeshIndex;
using norvoTia.Utility;
using TriangleNetR.Geometry;
using TriangleNetR.Meshing;
using Meshing.Quality;
using Mathematics.RationalNumbers;
using Ordering;
using Edges;

namespace norvoTia.sdGeometry
{
    [System.ComponentModel.LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    public class PolygonRat
    {
        /// <summary>
        /// Ordered vertices. Consecutive entries, plus the pair from last back to first, form the
        /// edges for the closed-polygon members, while the open branches of OffsetPolygon and
        /// Shrink leave out the closing edge. Members that read profile[0] directly expect a
        /// non-empty list.
        /// </summary>
        public List<Point2DRat> profile;
        public bool Explore;
        /// <summary>
        /// The value is a sum of absolute triangle areas from _Area, so it is never negative and
        /// does not depend on the winding.
        /// </summary>
        public double Area
        {
            get
            {
                // The flag is cleared before the area is computed. Add, the indexer's setter,
                // TransformPoints and Deserialize (which reads the points from a stream) set it
                // again. After the profile list is changed directly, Area keeps returning the old
                // value.
                if (isAreaDirty)
                {
                    isAreaDirty = false;
                    _Area();
                }
                return area;
            }
        }
        /// <summary>
        /// Starts true so that the first read of Area computes the value.
        /// </summary>
        bool isAreaDirty = true;
        double area = 0;
        /// <summary>
        /// Triangulates the outline with Polygon.TriangulateWithFlags and adds up each triangle as
        /// half of base times height. Face indices come back one-based, hence the -1 on each
        /// lookup. Example: a face over (0,0), (4,0), (0,3) has base length 4 between the first two
        /// vertices and perpendicular distance 3 to the third, giving 4 × 3 × 0.5 = 6.
        /// </summary>
        void _Area()
        {
            // Identity map: outline vertex i keeps index i, so face indices point straight into
            // profile and vList.
            int[] OutLineIndex = new int[profile.Count];

            for (int i = 0; i < profile.Count; i++)
            {
                OutLineIndex[i] = i;
            }
            List<Point2D> vList = new List<Point2D>();
            for (int i = 0; i < profile.Count; i++)
            {
                vList.Add(profile[i].To2D);
            }
            // Receives the triangulator's regrouped output; nothing here reads it.
            List<List<Point2D>> ReOrganize = new List<List<Point2D>>();
            List<MeshIndex.Face3dDecoy> mList = Polygon.TriangulateWithFlags(true, ReOrganize, vList, OutLineIndex, false);

            // Reset so that a recomputation does not add onto the stale total.
            area = 0;
            for (int i = 0; i < mList.Count; i++)
            {
                MeshIndex.Face3dDecoy pPosition = mList[i];
                Point2DRat pv1 = profile[pPosition.Index[0] - 1];
                Line2D pPerpendLine = new Line2D(pv1.To2D, profile[pPosition.Index[1] - 1].To2D);
                double PerpendDist = pPerpendLine.PerpendicularDist(new Point2D(vList[pPosition.Index[2] - 1]));
                // Math.Abs makes every triangle count positively whatever its corner order.
                area += pPerpendLine.Length * Math.Abs(PerpendDist) * 0.5;
            }
        }
        /// <summary>
        /// Picks a point inside the polygon as the average of the corners of the first triangle
        /// from TriangulateWithHoles, called with an empty hole set and test false. Example: a
        /// first triangle (0,0), (3,0), (0,3) gives (1,1). With no triangles the origin is
        /// returned, and it is not checked against the polygon.
        /// </summary>
        public Point2DRat GetInternal
        {
            get
            {
                int[] OutLineIndex = new int[profile.Count];
                for (int i = 0; i < profile.Count; i++)
                {
                    OutLineIndex[i] = i;
                }
                List<Point2DRat> vList = new List<Point2DRat>();
                for (int i = 0; i < profile.Count; i++)
                {
                    vList.Add(profile[i]);
                }
                PolygonsRat poly = new PolygonsRat();
                // The RealIndex entries of the face are used directly as positions in vList.
                List<MeshIndex.Face3dDecoy> mList = TriangulateWithHoles(true, poly, vList, OutLineIndex, false);
                if (mList.Count > 0)
                {
                    Point2DRat pt = new Point2DRat((Rational)0, (Rational)0);
                    pt += vList[mList[0].RealIndex[0]];
                    pt += vList[mList[0].RealIndex[1]];
                    pt += vList[mList[0].RealIndex[2]];
                    pt.X /= (Rational)3;
                    pt.Y /= (Rational)3;
                    return pt;
                }
                return new Point2DRat((Rational)0, (Rational)0);
            }
        }
        /// <summary>
        /// Shoelace centroid. Each edge contributes its cross product x_i·y_{i+1} − x_{i+1}·y_i,
        /// weighted by the summed coordinates of its ends, and the totals are divided by 6 × Area.
        /// Example for the order (0,0), (1,0), (1,1), (0,1): the cross terms 0, 1, 1, 0 give X and
        /// Y totals of 3, and with Area 1 the result is (0.5, 0.5). Area is unsigned, so the
        /// traversal order of the copy decides the sign of the totals.
        /// </summary>
        public Point2DRat Centroid
        {
            get
            {
                PolygonRat a = new PolygonRat();
                a = GetAntiClockWise();
                int number = a.profile.Count;

                Point2DRat averge = new Point2DRat((Rational)0, (Rational)0);
                Rational temp = (Rational)0;
                for (int i = 0; i < number; i++)
                {
                    int i1 = (i + 1) % number;

                    temp = a.profile[i].X * a.profile[i1].Y - a.profile[i1].X * a.profile[i].Y;
                    averge.X += (a.profile[i].X + a.profile[i1].X) * temp;
                    averge.Y += (a.profile[i].Y + a.profile[i1].Y) * temp;
                }
                // Area is a double, so 6 × Area is formed in floating point before it becomes a
                // Rational.
                temp = (Rational)(6 * Area);
                averge.X /= temp;
                averge.Y /= temp;
                return averge;
            }
        }
        /// <summary>
        /// LicenseManager.Validate asks the provider named in the class attribute for a license.
        /// Because the call sits in the static constructor, a refusal surfaces on first use of the
        /// type as a TypeInitializationException wrapping the LicenseException.
        /// </summary>
        static PolygonRat()
        {
            System.ComponentModel.LicenseManager.Validate(typeof(PolygonRat));
        }
        public PolygonRat()
        {
            profile = new List<Point2DRat>();
            isAreaDirty = true;
        }
        /// <summary>
        /// Each 3D point is projected to 2D by dropping its z through To2DRat and wrapped in a new
        /// Point2DRat.
        /// </summary>
        public PolygonRat(Point3DRatList pList)
        {
            profile = new List<Point2DRat>();
            isAreaDirty = true;
            for (int i = 0; i < pList.Count; i++)
            {
                profile.Add(new Point2DRat(pList[i].To2DRat));
            }
        }

        /// <summary>
        /// Bounds in double precision. Top is the largest y and Bottom the smallest, and the
        /// rectangle is built from the bottom-left corner with width Right−Left and height
        /// Top−Bottom. Example: points (1,2) and (4,7) give RectangleD(1, 2, 3, 5). With an empty
        /// profile the start values remain, and −MaxValue − MaxValue overflows to negative
        /// infinity.
        /// </summary>
        public RectangleD RectBound()
        {
            double Left = double.MaxValue, Right = -double.MaxValue, Top = -double.MaxValue, Bottom = double.MaxValue;
            foreach (Point2DRat pt in profile)
            {
                Point2D po = pt.To2D;
                Left = Math.Min(Left, po.X);
                Right = Math.Max(Right, po.X);
                Top = Math.Max(Top, po.Y);
                Bottom = Math.Min(Bottom, po.Y);
            }
            return new RectangleD(Left, Bottom, Right - Left, Top - Bottom);
        }
        /// <summary>
        /// Smallest x after conversion to double; double.MaxValue when the profile is empty.
        /// </summary>
        public double GetLeft()
        {
            double Left = double.MaxValue;
            foreach (Point2DRat pt in profile)
            {
                Left = Math.Min(Left, pt.To2D.X);
            }
            return Left;
        }
        /// <summary>
        /// Largest x after conversion to double; −double.MaxValue when the profile is empty.
        /// </summary>
        public double GetRight()
        {
            double Right = -double.MaxValue;
            foreach (Point2DRat pt in profile)
            {
                Right = Math.Max(Right, pt.To2D.X);
            }
            return Right;
        }

        /// <summary>
        /// Largest y, found in double and only then converted to Rational, so the result carries
        /// the double rounding of the vertex.
        /// </summary>
        public Rational GetTop()
        {
            double Top = -double.MaxValue;
            foreach (Point2DRat pt in profile)
            {
                Top = Math.Max(Top, pt.To2D.Y);
            }

            return (Rational)Top;
        }
        /// <summary>
        /// Smallest y after conversion to double; double.MaxValue when the profile is empty.
        /// </summary>
        public double GetBottom()
        {
            double Bottom = double.MaxValue;
            foreach (Point2DRat pt in profile)
            {
                Bottom = Math.Min(Bottom, pt.To2D.Y);
            }
            return Bottom;
        }

        /// <summary>
        /// Appending marks the cached area stale; the new point joins back to profile[0] as the
        /// closing edge.
        /// </summary>
        public void Add(Point2DRat pt)
        {
            profile.Add(pt);
            isAreaDirty = true;
        }

        public void Add(Rational x, Rational y)
        {
            profile.Add(new Point2DRat(x, y));
            isAreaDirty = true;
        }
        public static bool DisplayAssert;

        /// <summary>
        /// Writing through the indexer marks the area stale; reading does not.
        /// </summary>
        public Point2DRat this[int val]
        {
            get
            {
                return profile[val];
            }
            set
            {
                profile[val] = value;
                isAreaDirty = true;
            }
        }

        /// <summary>
        /// Returns the first entry whose Segment passes IsLineParallelEx against temp with
        /// tolerance 0.1, or null. When several entries match, list order decides.
        /// </summary>
        internal EdgeEntry FindParallelEntry(Line2D temp, List<EdgeEntry> OrigLines)
        {
            for (int i = 0; i < OrigLines.Count; i++)
            {
                if (OrigLines[i].Segment.IsLineParallelEx(temp, 0.1))
                {
                    return OrigLines[i];
                }
            }
            return null;
        }
        /// <summary>
        /// Shifts each edge sideways and rebuilds the corners from the meeting points of
        /// neighbouring shifted edges. With DontReverse the profile is closed, its copy's winding
        /// follows the sign of distance, and an edge parallel to an entry of OrigLines uses that
        /// entry's Parameter instead of distance. Otherwise the profile is an open chain of Count−1
        /// edges, all shifted by distance. Both branches return as many points as the input has.
        /// </summary>
        internal PolygonRat OffsetPolygon(double distance, bool DontReverse, List<EdgeEntry> OrigLines)
        {
            PolygonRat retPoly;

            // The winding of the copy is chosen by the sign of distance, and the signed value is
            // still what reaches PerpendicularPointEx below.
            if (DontReverse)
            {
                if (distance < 0)
                {
                    retPoly = GetAntiClockWise();
                }
                else
                {
                    retPoly = GetClockWise();
                }

                List<Line2D> retLines = new List<Line2D>();
                for (int i = 0; i < retPoly.profile.Count; i++)
                {
                    Point2DRat pt = retPoly.profile[i];
                    Line2D ln = new Line2D(pt.To2D, retPoly.profile[(i + 1) % retPoly.profile.Count].To2D);
                    double dis = distance;
                    EdgeEntry entry = FindParallelEntry(ln, OrigLines);
                    if (entry != null)
                    {
                        dis = entry.Parameter;
                    }
                    // Takes the point at parameter 0 offset by dis perpendicular to the edge;
                    // moving by its difference from StartPoint translates the whole edge parallel
                    // to itself.
                    Point2D pt0 = ln.PerpendicularPointEx(0, dis, true);
                    ln.Move(pt0 - ln.StartPoint);
                    retLines.Add(ln);
                }
                retPoly.profile.Clear();
                for (int i = 0; i < retLines.Count; i++)
                {
                    Point2D inter = default(Point2D);
                    double a1 = 0, a2 = 0;
                    // Corner i is where shifted edge i meets shifted edge i+1, so output point i
                    // sits at the corner of input vertex i+1 and the list is rotated by one place.
                    // When the two lines have no meeting point, as with collinear neighbours, the
                    // end of edge i is kept instead.
                    if (!retLines[i].LineIntersectionAtAny(retLines[(i + 1) % retLines.Count], out inter, out a1, out a2))
                    {
                        inter = retLines[i].EndPoint;
                    }
                    retPoly.profile.Add(inter.To2DRat);
                }
            }
            else
            {
                // Open chain: the first and last points are the moved outer ends of the first and
                // last edges, and the points between are meets of consecutive edges. With fewer
                // than two points retLines stays empty and retLines[0] throws
                // ArgumentOutOfRangeException.
                retPoly = new PolygonRat();
                retPoly.profile.AddRange(profile);
                List<Line2D> retLines = new List<Line2D>();
                for (int i = 0; i < retPoly.profile.Count - 1; i++)
                {
                    Point2DRat pt = retPoly.profile[i];
                    Line2D ln = new Line2D(pt.To2D, retPoly.profile[i + 1].To2D);
                    Point2D pt0 = ln.PerpendicularPointEx(0, distance, true);
                    ln.Move(pt0 - ln.StartPoint);
                    retLines.Add(ln);
                }
                retPoly.profile.Clear();
                retPoly.profile.Add(retLines[0].StartPoint.To2DRat);
                for (int i = 0; i < retLines.Count - 1; i++)
                {
                    Point2D inter = default(Point2D);
                    double a1 = 0, a2 = 0;
                    bool b = retLines[i].LineIntersectionAtAny(retLines[i + 1], out inter, out a1, out a2);
                    if (b)
                    {
                        retPoly.profile.Add(inter.To2DRat);
                    }
                    else
                    {
                        retPoly.profile.Add(retLines[i].EndPoint.To2DRat);
                    }
                }
                retPoly.profile.Add(retLines[retLines.Count - 1].EndPoint.To2DRat);
            }
            return retPoly;
        }
        /// <summary>
        /// Same construction as OffsetPolygon, but in exact Rational arithmetic with Line2DRat and
        /// one distance for every edge. closed selects the wrapped polygon whose winding follows
        /// the sign of distance; otherwise the profile is an open chain.
        /// </summary>
        public PolygonRat Shrink(double distance, bool closed)
        {
            PolygonRat retPoly;

            if (closed)
            {
                if (distance < 0)
                {
                    retPoly = GetAntiClockWise();
                }
                else
                {
                    retPoly = GetClockWise();
                }

                List<Line2DRat> retLines = new List<Line2DRat>();
                for (int i = 0; i < retPoly.profile.Count; i++)
                {
                    Point2DRat pt = retPoly.profile[i];
                    Line2DRat ln = new Line2DRat(pt, retPoly.profile[(i + 1) % retPoly.profile.Count]);
                    // The closed branch always passes true as the third argument of
                    // PerpendicularPointEx.
                    Point2DRat pt0 = ln.PerpendicularPointEx(0, distance, true);
                    ln.Move(pt0 - ln.StartPoint);
                    retLines.Add(ln);
                }
                retPoly.profile.Clear();
                for (int i = 0; i < retLines.Count; i++)
                {
                    Point2DRat inter = new Point2DRat();
                    Rational a1 = (Rational)0;
                    Rational a2 = (Rational)0;
                    // When the neighbouring lines do not meet, the end of edge i is used; output
                    // point i again belongs to the corner at input vertex i+1.
                    if (!retLines[i].LineIntersectionAtAny(retLines[(i + 1) % retLines.Count], ref inter, ref a1, ref a2, true))
                    {
                        inter = retLines[i].EndPoint;
                    }
                    retPoly.profile.Add(inter);
                }
            }
            else
            {
                retPoly = new PolygonRat();
                retPoly.profile.AddRange(profile);
                List<Line2DRat> retLines = new List<Line2DRat>();
                for (int i = 0; i < retPoly.profile.Count - 1; i++)
                {
                    Point2DRat pt = retPoly.profile[i];
                    Line2DRat ln = new Line2DRat(pt, retPoly.profile[i + 1]);
                    // Here the third argument follows the sign of distance, unlike the closed
                    // branch.
                    Point2DRat pt0 = ln.PerpendicularPointEx(0, distance, distance > 0);
                    ln.Move(pt0 - ln.StartPoint);
                    retLines.Add(ln);
                }
                retPoly.profile.Clear();
                // As in OffsetPolygon, fewer than two points leaves retLines empty and this index
                // throws.
                retPoly.profile.Add(retLines[0].StartPoint);
                for (int i = 0; i < retLines.Count - 1; i++)
                {
                    Point2DRat inter = new Point2DRat();
                    Rational a1 = (Rational)0;
                    Rational a2 = (Rational)0;
                    bool b = retLines[i].LineIntersectionAtAny(retLines[i + 1], ref inter, ref a1, ref a2, true);
                    if (b)
                    {
                        retPoly.profile.Add(inter);
                    }
                    else
                    {
                        retPoly.profile.Add(retLines[i].EndPoint);
                    }
                }
                retPoly.profile.Add(retLines[retLines.Count - 1].EndPoint);
            }
            return retPoly;
        }
        /// <summary>
        /// Translates every vertex by vec in place. The dirty flag is not set, and a translation
        /// leaves the area unchanged.
        /// </summary>
        public void Move(Point2DRat vec)
        {
            for (int i = 0; i < profile.Count; i++)
            {
                profile[i] += vec;
            }
        }
        /// <summary>
        /// Public entry to TriangulateWithHoles with test set, so triangles with a directed edge
        /// that matches a segment's direction are dropped.
        /// </summary>
        public static List<MeshIndex.Face3dDecoy> Triangulation(bool DontReverse, List<Point2DRat> vList, PolygonsRat holes, int[] OutLineIndex)
        {
            return TriangulateWithHoles(DontReverse, holes, vList, OutLineIndex, true);
        }

        /// <summary>
        /// Builds a TriangleNetR polygon from the outline vList followed by each hole's points,
        /// joins every ring into a closed chain of segments, marks each hole by one interior point,
        /// and meshes incrementally. Only triangles whose three vertex indices are all below
        /// OutLineIndex.Length are kept, mapped through OutLineIndex into one-based faces. When
        /// OutLineIndex is as long as vList, a triangle that uses a hole vertex is left out.
        /// </summary>
        internal static List<MeshIndex.Face3dDecoy> TriangulateWithHoles(bool DontReverse, PolygonsRat holes, List<Point2DRat> vList, int[] OutLineIndex, bool test)
        {
            List<Face3dDecoy> faceList = new List<Face3dDecoy>();

            int i, j;

            Rational[] pPoints = null;
            int nPoints = 0;
            int nSegments = 0;
            int[] pSegments = null;
            int nHoles = 0;
            Rational[] pHoles = null;

            int nIndex = 0;
            int usedPoints = 0;
            i = 0;
            // Each point fills two entries of pPoints, x then y, with the outline first and the
            // holes after it in order.
            nPoints = vList.Count;
            if (holes != null)
            {
                for (i = 0; i < holes.Count; i++)
                {
                    nPoints += holes[i].profile.Count;
                }
            }
            pPoints = new Rational[nPoints * 2];
            for (i = 0; i < vList.Count; i++)
            {
                pPoints[nIndex++] = vList[i].x;
                pPoints[nIndex++] = vList[i].y;
                usedPoints++;

            }
            if (holes != null)
            {
                for (i = 0; i < holes.Count; i++)
                {
                    for (j = 0; j < holes[i].profile.Count; j++)
                    {
                        Point2DRat pv = holes[i].profile[j];
                        pPoints[nIndex++] = pv.x;
                        pPoints[nIndex++] = pv.y;
                        usedPoints++;
                    }
                }
            }
            //******** create segments ***********

            nSegments = nPoints;
            // A closed ring of k points has k segments, so the segment count equals the point
            // count. Example: an outline of 4 points and one hole of 3 give 7 points and the
            // segments 0-1, 1-2, 2-3, 3-0, 4-5, 5-6, 6-4.
            pSegments = new int[nSegments * 2];

            nIndex = 0;
            // Reused as the global index of the next vertex, which shifts each hole's segments
            // past the outline and the earlier holes.
            usedPoints = 0;
            for (i = 0; i < vList.Count - 1; i++)
            {
                pSegments[nIndex++] = i;
                pSegments[nIndex++] = i + 1;
                usedPoints++;

            }
            // Closing segment of the outline, from its last point back to 0.
            pSegments[nIndex++] = vList.Count - 1;
            pSegments[nIndex++] = 0;
            usedPoints++;
            if (holes != null)
            {
                for (i = 0; i < holes.Count; i++)
                {
                    // First global index of this hole, kept so that its last segment can close the
                    // ring.
                    int iSS = usedPoints;
                    for (j = 0; j < holes[i].profile.Count - 1; j++)
                    {
                        pSegments[nIndex++] = usedPoints;
                        pSegments[nIndex++] = usedPoints + 1;
                        usedPoints++;
                    }
                    pSegments[nIndex++] = usedPoints;
                    pSegments[nIndex++] = iSS;
                    usedPoints++;
                }
            }
            //******** create holes ***********

            if (holes != null)
            {
                nIndex = 0;
                nHoles = holes.Count;
                pHoles = new Rational[holes.Count * 2];

                for (i = 0; i < holes.Count; i++)
                {
                    // Each hole reaches the mesher as one point, taken from GetInternalPoint of
                    // the hole ring.
                    Point2DRat pt = holes[i].GetInternalPoint();
                    pHoles[nIndex++] = pt.x;
                    pHoles[nIndex++] = pt.y;

                }
            }
            else
            {
                nHoles = 0;
            }
            TriangleNetR.Mesh mesh = new TriangleNetR.Mesh();
            TriangleNetR.Geometry.IPolygon mPolygon = new TriangleNetR.Geometry.Polygon();
            for (i = 0; i < nPoints * 2; i += 2)
            {
                // Rational coordinates become doubles here, so the mesher works in floating point
                // while its vertex indices keep the order of pPoints.
                mPolygon.Points.Add(new TriangleNetR.Geometry.Vertex((double)pPoints[i], (double)pPoints[i + 1]));
            }
            for (i = 0; i < nHoles * 2; i += 2)
            {
                mPolygon.Holes.Add(new TriangleNetR.Geometry.Point((double)pHoles[i], (double)pHoles[i + 1]));
            }

            for (i = 0; i < nSegments * 2; i += 2)
            {
                mPolygon.Segments.Add(new TriangleNetR.Geometry.Edge(pSegments[i], pSegments[i + 1]));
            }
            // Any exception from triangulation is dropped; mesh then keeps the instance made
            // before the try, and the loop below runs over its triangles.
            try
            {

                ConstraintOptions options = new ConstraintOptions();
                QualityOptions quality = new QualityOptions(false, 0);
                mesh = mPolygon.Triangulate(options, quality, new TriangleNetR.Meshing.Algorithm.Incremental());
            }
            catch (Exception)
            {
            }

            foreach (var item in mesh.Triangles)
            {
                // A triangle is kept only when all three vertex indices fall below
                // OutLineIndex.Length.
                if (item.P0 < OutLineIndex.Length && item.P1 < OutLineIndex.Length && item.P2 < OutLineIndex.Length)
                {
                    // Drops a triangle when any of its directed edges P0→P1, P1→P2 or P2→P0 equals
                    // a segment's Vertex0→Vertex1. Example: with outline segment 0→1, triangle
                    // (0,1,2) is dropped, while (1,0,3) is kept because its edge runs 1→0.
                    if (test)
                    {
                        List<int> pnts = new List<int>();
                        pnts.Add(item.P0);
                        pnts.Add(item.P1);
                        pnts.Add(item.P2);

                        bool bb = true;

                        for (int k = 0; k < mPolygon.Segments.Count; k++)
                        {
                            for (int k1 = 0; k1 < pnts.Count; k1++)
                            {
                                if (mPolygon.Segments[k].Vertex1 == pnts[(k1 + 1) % 3] && mPolygon.Segments[k].Vertex0 == pnts[k1])
                                {
                                    bb = false;
                                    break;
                                }
                            }
                            if (!bb)
                            {
                                break;
                            }
                        }
                        if (!bb)
                        {
                            continue;
                        }
                    }

                    int a = OutLineIndex[item.P0];
                    int b = OutLineIndex[item.P1];
                    int c = OutLineIndex[item.P2];
                    // One-based indices with the first repeated as the fourth entry; _Area undoes
                    // the offset with -1.
                    Face3dDecoy ct = new Face3dDecoy(a + 1, b + 1, c + 1, a + 1);
                    ct.isValid = false;

                    faceList.Add(ct);

                    // Reverse is called after the face has already been stored in faceList.
                    if (!DontReverse)
                    {
                        ct.Reverse();
                    }
                }
            }
            return faceList;
        }
        /// <summary>
        /// Finds a point inside the polygon by crossing it with a horizontal line at the middle
        /// height of its bounds, extended 100 units past each side. The crossing positions along
        /// that line are sorted, and the first midpoint between neighbouring crossings that
        /// ContainTest reports IN is returned. Example: the square (0,0) to (10,10) is crossed at x
        /// 0 and x 10 on y 5, and the midpoint (5,5) is returned.
        /// </summary>
        public Point2DRat GetInternalPoint()
        {
            // Tolerance so that a crossing exactly at an edge end, parameter 0 or 1, still counts.
            Rational a = (Rational)0.0000000001;

            List<Point2DRat> points = new List<Point2DRat>();

            Point2DRat minPoint = new Point2DRat();
            Point2DRat maxPoint = new Point2DRat();
            GetBoundingExtremes(ref minPoint, ref maxPoint);
            Point2DRat interPoint = minPoint.midPoint(maxPoint);
            Line2DRat travellingLine = new Line2DRat(new Point2DRat(minPoint.x - 100, interPoint.y), new Point2DRat(maxPoint.x + 100, interPoint.y));

            List<Rational> xCoordinates = new List<Rational>();
            Rational nu = (Rational)0;
            Rational de = (Rational)0;

            for (int i = 0; i < profile.Count; i++)
            {

                Line2DRat line = new Line2DRat(profile[i], profile[(i + 1) % profile.Count]);
                Point2DRat ipos = new Point2DRat(0, 0);
                // Horizontal edges are skipped; the travelling line is horizontal as well, so they
                // have no single crossing with it.
                if (!((line.StartPoint.y == line.EndPoint.y)))
                {
                    line.LineIntersection(travellingLine, ref ipos,
                                                             out nu, out de, false);


                    if (nu >= (Rational)0 - a && nu <= 1 + a && de >= (Rational)0 - a && de <= (Rational)1 + a)
                    {
                        xCoordinates.Add(travellingLine.GetIpos(ipos));
                    }

                }
            }

            // With fewer than two crossings the origin is returned without a containment check.
            if (xCoordinates.Count < 2)
            {
                return new Point2DRat(0, 0);
            }

            // The sort order comes from RationalReverseComparer with descending set, and the
            // midpoints pair neighbours in that order.
            RationalReverseComparer comparer = new RationalReverseComparer();

            comparer.descending = true;
            xCoordinates.Sort(comparer);

            for (int i = 0; i < xCoordinates.Count - 1; i++)
            {
                Rational value = (xCoordinates[i] + xCoordinates[i + 1]) / (Rational)2.0;
                Point2DRat po = travellingLine.GetPoint(value);
                if (ContainTest(po) == PolygonContainSts.IN)
                {
                    return po;
                }
            }

            // When no midpoint tests IN, the midpoint of the first two sorted crossings is
            // returned unchecked.
            Rational value2 = (xCoordinates[0] + xCoordinates[1]) / (Rational)2.0;

            return travellingLine.GetPoint(value2);
        }

        /// <summary>
        /// Exact match through Equal, whereas IsTouch compares with EqualEx.
        /// </summary>
        public bool IsPointExist(Point2DRat pt)
        {
            for (int i = 0; i < profile.Count; i++)
            {
                if (profile[i].Equal(pt))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Lifts each vertex to 3D, transforms the list with TransFormPts2D and replaces the
        /// profile with the results projected back to 2D. The area is marked stale because a scale
        /// changes it.
        /// </summary>
        internal void TransformPoints(sdMatrixRat m)
        {
            Point3DRatList Pts = new Point3DRatList();

            for (int i = 0; i < profile.Count; i++)
            {
                Pts.Add(profile[i].To3DRat);
            }

            m.TransFormPts2D(Pts, Pts.Count);

            profile.Clear();

            for (int i = 0; i < Pts.Count; i++)
            {
                profile.Add(Pts[i].To2DRat);
            }
            isAreaDirty = true;
        }

        /// <summary>
        /// Self-intersections are resolved with a union of the polygon alone. It is first moved and
        /// scaled so its bounding box is centred on the origin with length 100, and the results are
        /// mapped back with the inverse transform. A copy is transformed, so this instance keeps its
        /// profile.
        /// </summary>
        public PolygonsRat SubdivideIntersectedPolygon()
        {
            PolygonsRat p = new PolygonsRat();
            PolygonRat copy = new PolygonRat();
            copy.profile.AddRange(profile);
            p.Add(copy);
            sdMatrixRat SourceForm1 = new sdMatrixRat();
            SourceForm1.SetIdentity();

            Point2DRat minPoint = new Point2DRat(), maxPoint = new Point2DRat();
            p[0].GetBoundingExtremes(ref minPoint, ref maxPoint);
            Point3DList ps = new Point3DList();
            ps.Add(minPoint.To2D.To3D);
            ps.Add(maxPoint.To2D.To3D);
            sdBox box = new sdBox();
            // The box is built from the two extreme corners only, and its MidPoint becomes the
            // translation.
            box.SetBoundingBox(ps, 2);
            Point3D midPoint = box.MidPoint();

            SourceForm1.Translate(-midPoint.x, -midPoint.y, -midPoint.z);

            double wantedLen = 100;
            // A box with zero Length, as for a polygon whose points all coincide, makes scl
            // infinite.
            double scl = wantedLen / box.Length;

            SourceForm1.Scale(scl, scl, scl, new Point3D(0, 0, 0));

            p[0].TransformPoints(SourceForm1);
            BooleanOperation.PolygonWindingRat polyWinding = new BooleanOperation.PolygonWindingRat();
            // A union with one operand leaves the merged regions of that polygon. The third
            // argument is true here, while the two-operand wrappers pass false.
            PolygonsRat ret = polyWinding.Execute(p, BooleanOperation.BooleanOperateType.Union, true);


            // The inverse takes the union's points back to the original coordinates.
            sdMatrixRat ez = SourceForm1.Inverse();

            for (int i = 0; i < ret.Count; i++)
            {
                ret[i].TransformPoints(ez);
            }
            return ret;
        }

        /// <summary>
        /// Passes this as the first operand and poly as the second. The polygons themselves go into
        /// the operand list.
        /// </summary>
        public PolygonsRat Intersect(PolygonRat poly)
        {
            PolygonsRat operands = new PolygonsRat();
            operands.Add(this);
            operands.Add(poly);
            BooleanOperation.PolygonWindingRat polyWinding = new BooleanOperation.PolygonWindingRat();
            return polyWinding.Execute(operands, BooleanOperation.BooleanOperateType.Intersect, false);
        }

        /// <summary>
        /// Operand order is this, then poly, so the result is this minus poly.
        /// </summary>
        public PolygonsRat Subtract(PolygonRat poly)
        {
            PolygonsRat operands = new PolygonsRat();
            operands.Add(this);
            operands.Add(poly);
            BooleanOperation.PolygonWindingRat polyWinding = new BooleanOperation.PolygonWindingRat();
            return polyWinding.Execute(operands, BooleanOperation.BooleanOperateType.Subtract, false);
        }

        /// <summary>
        /// Both polygons go in as operands of one Union call; the result may hold one or several
        /// polygons.
        /// </summary>
        public PolygonsRat Union(PolygonRat poly)
        {
            PolygonsRat operands = new PolygonsRat();
            operands.Add(this);
            operands.Add(poly);
            BooleanOperation.PolygonWindingRat polyWinding = new BooleanOperation.PolygonWindingRat();
            return polyWinding.Execute(operands, BooleanOperation.BooleanOperateType.Union, false);
        }

        /// <summary>
        /// True when the vertex counts match and every vertex of this polygon matches some vertex
        /// of poly under EqualEx. Order and multiplicity are not compared. Example: p, p, q against
        /// p, q, q counts as equal.
        /// </summary>
        public bool IsEqual(PolygonRat poly)
        {
            if (poly.profile.Count != profile.Count)
            {
                return false;
            }
            for (int i = 0; i < profile.Count; i++)
            {
                if (!poly.IsTouch(profile[i]))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// True when any vertex equals pt under EqualEx; points on edges between vertices are not
        /// matched.
        /// </summary>
        public bool IsTouch(Point2DRat pt)
        {
            for (int i = 0; i < profile.Count; i++)
            {
                if (profile[i].EqualEx(pt))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Only the vertices of poly are tested against this polygon, and the first one that is IN
        /// or TOUCH returns true.
        /// </summary>
        public bool IsOverlap(PolygonRat poly)
        {
            int n = poly.profile.Count;
            for (int i = 0; i < n; i++)
            {
                PolygonContainSts sts = InsidePolygon(poly.profile[i]);
                if (sts == PolygonContainSts.IN || sts == PolygonContainSts.TOUCH)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Shared-vertex test: true as soon as a vertex of poly matches a vertex of this polygon.
        /// </summary>
        public bool IsTouch(PolygonRat poly)
        {
            for (int i = 0; i < poly.profile.Count; i++)
            {
                if (IsTouch(poly.profile[i]))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Alias of InsidePolygon.
        /// </summary>
        public PolygonContainSts ContainTest(Point2DRat pt)
        {
            return InsidePolygon(pt);
        }

        /// <summary>
        /// Reports whether any edge pair crosses, with the crossing parameters in [0,1] inclusive,
        /// so touching counts. Every edge of this polygon is tested against every edge of poly but
        /// itself.
        /// </summary>
        public bool IsIntersected(PolygonRat poly)
        {
            Rational i1 = (Rational)0;
            Rational i2 = (Rational)0;
            bool b = false;
            Point2DRat ipos = new Point2DRat(0, 0);
            for (int i = 0; i < profile.Count; i++)
            {
                Line2DRat ln1 = new Line2DRat(profile[i], profile[(i + 1) % profile.Count]);
                for (int j = 0; j < poly.profile.Count; j++)
                {
                    // When poly is this same instance, an edge is not tested against itself.
                    if (poly != this || i != j)
                    {
                        Line2DRat ln2 = new Line2DRat(poly.profile[j], poly.profile[(j + 1) % poly.profile.Count]);
                        ln1.LineIntersection(ln2, ref ipos, out i1, out i2, true);
                        // Closed range, so segments that share only an end point at parameter 0 or
                        // 1 count.
                        if (!((i1 < 0) || (i1 > 1) || (i2 < 0) || (i2 > 1)))
                        {
                            b = true;
                            break;
                        }
                    }
                }
                if (b)
                {
                    break;
                }
            }
            if (b)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Proper crossing only. Both parameters must lie strictly between 0.000001 and 0.99999, so
        /// contact at or very near an end of either segment is ignored.
        /// </summary>
        public bool IsIntersected(Line2DRat temp)
        {
            Rational i1 = (Rational)0;
            Rational i2 = (Rational)0;
            bool b = false;
            Point2DRat ipos = new Point2DRat(0, 0);
            for (int i = 0; i < profile.Count; i++)
            {
                Line2DRat ln1 = new Line2DRat(profile[i], profile[(i + 1) % profile.Count]);
                ln1.LineIntersection(temp, ref ipos, out i1, out i2, true);
                Rational ddd = (Rational)0.000001;
                if (i1 > ddd && i1 < (Rational)0.99999 && i2 > ddd && i2 < (Rational)0.99999)
                {
                    b = true;
                    break;
                }
                if (b)
                {
                    break;
                }
            }
            if (b)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Tests each unordered edge pair once (j &gt; i), with wrapping. A pair counts when both
        /// parameters are strictly inside (0,1), which is a proper crossing, or when one is
        /// strictly inside and the other lies in [0,1], which is a vertex resting on another edge's
        /// interior. Neighbouring edges meet at their shared vertex with parameters 1 and 0, so
        /// they are not flagged.
        /// </summary>
        public bool IsSelfIntersected()
        {
            Rational i1, i2;
            bool b = false;
            Point2DRat ipos = new Point2DRat(0, 0);
            for (int i = 0; i < profile.Count; i++)
            {
                Line2DRat ln1 = new Line2DRat(profile[i], profile[(i + 1) % profile.Count]);
                for (int j = i + 1; j < profile.Count; j++)
                {
                    if (i != j)
                    {
                        Line2DRat ln2 = new Line2DRat(profile[j], profile[(j + 1) % profile.Count]);
                        ln1.LineIntersection(ln2, ref ipos, out i1, out i2, true);
                        if ((i1 > 0 && i1 < 1) && (i2 > 0 && i2 < 1))
                        {
                            b = true;
                            break;
                        }
                        if ((i1 >= 0 && i1 <= 1) && (i2 > 0 && i2 < 1) || (i2 >= 0 && i2 <= 1) && (i1 > 0 && i1 < 1))
                        {
                            b = true;
                            break;
                        }
                    }
                }
                if (b)
                {
                    break;
                }
            }
            if (b)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// New polygon holding the same points in stored or reversed order, chosen by IsClockwise;
        /// this instance is unchanged.
        /// </summary>
        public PolygonRat GetClockWise()
        {
            PolygonRat ret = new PolygonRat();
            if (IsClockwise())
            {
                for (int i = 0; i < profile.Count; i++)
                {
                    ret.profile.Add(profile[i]);
                }

            }
            else
            {
                for (int i = profile.Count - 1; i >= 0; i--)
                {
                    ret.profile.Add(profile[i]);
                }

            }
            return ret;
        }
        /// <summary>
        /// New polygon holding the same points in stored or reversed order, the opposite choice of
        /// GetClockWise; this instance is unchanged.
        /// </summary>
        public PolygonRat GetAntiClockWise()
        {
            PolygonRat ret = new PolygonRat();
            if (!IsClockwise())
            {
                for (int i = 0; i < profile.Count; i++)
                {
                    ret.profile.Add(profile[i]);
                }

            }
            else
            {
                for (int i = profile.Count - 1; i >= 0; i--)
                {
                    ret.profile.Add(profile[i]);
                }

            }
            return ret;
        }

        /// <summary>
        /// Vertices of poly that coincide with vertices of this polygon are skipped. Any other
        /// vertex that is OUT returns OUT, and otherwise the result is IN, so TOUCH is never
        /// returned and the edges of poly are not checked.
        /// </summary>
        public PolygonContainSts IsContain(PolygonRat poly)
        {
            int pointCount = poly.profile.Count;
            for (int i = 0; i < pointCount; i++)
            {
                if (!IsTouch(poly.profile[i]))
                {
                    PolygonContainSts sts = InsidePolygon(poly.profile[i]);
                    if (sts == PolygonContainSts.OUT)
                    {
                        return sts;
                    }
                }
            }
            return PolygonContainSts.IN;
        }
       
        /// <summary>
        /// Decides from the GetInternalPoint of poly alone; TOUCH is reported as IN.
        /// </summary>
        public PolygonContainSts IsContainInternalPt(PolygonRat poly)
        {
            PolygonContainSts sts = InsidePolygon(poly.GetInternalPoint());
            if (sts == PolygonContainSts.OUT)
            {
                return sts;
            }
            return PolygonContainSts.IN;
        }
        /// <summary>
        /// Single-point form of the same test: TOUCH is folded into IN.
        /// </summary>
        public PolygonContainSts IsContainInternalPt(Point2DRat pt)
        {
            PolygonContainSts sts = InsidePolygon(pt);
            if (sts == PolygonContainSts.OUT)
            {
                return sts;
            }
            return PolygonContainSts.IN;
        }

        /// <summary>
        /// Any vertex that is OUT gives OUT. When every vertex is TOUCH, as for a polygon identical
        /// to this one, the vertices cannot decide, so the interior point of poly is tested
        /// instead. Otherwise the result is IN.
        /// </summary>
        public PolygonContainSts IsAllPointIn(PolygonRat poly)
        {
            int touchCount = 0;
            int pointCount = poly.profile.Count;
            for (int i = 0; i < pointCount; i++)
            {
                PolygonContainSts sts = InsidePolygon(poly.profile[i]);
                if (sts == PolygonContainSts.OUT)
                {
                    return sts;
                }
                if (sts == PolygonContainSts.TOUCH)
                {
                    touchCount++;
                }
            }
            if (touchCount == poly.profile.Count)
            {
                return IsContainInternalPt(poly);
            }
            return PolygonContainSts.IN;
        }

        /// <summary>
        /// Writes a text file and replaces any existing one: a header line, then one line per
        /// vertex with x and y converted to double, placed between texts from the string table.
        /// </summary>
        public void Write(string filename)
        {
            StreamWriter writer = new StreamWriter(filename);

            writer.WriteLine(Resources.StringTable.GetString2(2246));

            for (int i = 0; i < profile.Count; i++)
            {
                writer.WriteLine(Resources.StringTable.GetString2(2316) + profile[i].x.ToDouble() + Resources.StringTable.GetString2(78) + profile[i].y.ToDouble() + Resources.StringTable.GetString2(2114));
            }

            writer.Close();
        }

        /// <summary>
        /// Removes the middle one of three consecutive vertices when the two edge vectors pass
        /// EqualVec as equal or opposite, wrapping past the end. Each removal restarts the scan
        /// until a full pass removes nothing. Example: (0,0), (1,0), (2,0), (2,2) has equal vectors
        /// (1,0) and (1,0) at i = 0, so (1,0) is removed. The opposite case removes the tip of a
        /// spike that doubles back.
        /// </summary>
        public void RemoveStraightRedundantPts()
        {
            bool redo = true;
            while(redo)
            {
                redo = false;
                for(int i=0;i<profile.Count;i++)
                {
                    Point2DRat p1 = profile[(i+1)%profile.Count]-profile[i];
                    Point2DRat p2 = profile[(i+2)%profile.Count]-profile[(i+1)%profile.Count];

                    if(p1.EqualVec(p2)||p1.EqualVec(p2.Inverse()))
                    {
                        // The wrapped index means that the point after the last vertex,
                        // profile[0], is the one removed.
                        profile.RemoveAt((i+1)%profile.Count);
                        redo = true;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Drops each point that equals the last point kept, which collapses runs of duplicates.
        /// The last point is not compared with the first, and an empty profile throws at
        /// pointList[0]. The area flag is left as it is.
        /// </summary>
        public void RemoveZeroLenEdge()
        {
            List<Point2DRat> pointList = new List<Point2DRat>(profile);
            profile.Clear();
            profile.Add(pointList[0]);
            for (int i = 1; i < pointList.Count; i++)
            {
                if (!profile[profile.Count - 1].Equal(pointList[i]))
                {
                    profile.Add(pointList[i]);
                }
            }
        }
        /// <summary>
        /// Point-in-polygon by a vertical line through testPoint. Every edge adds the y values
        /// where it meets x = testPoint.x, the values are sorted, and consecutive pairs bound the
        /// inside spans. An ipossize of −100 from AddIntersectionPoints means the point lies on the
        /// boundary. Example: for the square (0,0), (10,0), (10,10), (0,10) and the point (5,5),
        /// the crossings are at y 0 and 10, and 5 lies strictly between them, so IN. For (5,0) the
        /// bottom crossing has y 0, which gives TOUCH.
        /// </summary>
        public PolygonContainSts InsidePolygon(Point2DRat testPoint)
        {
            // With fewer than three vertices, IN is returned without any test.
            if (profile.Count < 3)
            {
                return PolygonContainSts.IN;
            }

            int a = profile.Count;

            // Fixed buffer of 100 crossings; a polygon that produces more throws
            // IndexOutOfRangeException.
            Point2DRat[] ipos = new Point2DRat[100];
            int ipossize = 0;

            // Upward direction vector for the side tests; its inverse gives the downward
            // direction.
            Point2DRat right = new Point2DRat(0, 10);
            // Margin so that a point within 1e-12 of a crossing is not reported IN.
            Rational eps = (Rational)1e-12;

            int change = 1;
            // Each call handles the edge change→change+1 with one neighbouring vertex on either
            // side. The loop covers edges 1–2 through (Count−3)–(Count−2), and the three calls
            // after it handle (Count−2)–(Count−1), (Count−1)–0 and 0–1, so each edge is seen once.
            // Example with four vertices: the loop does edge 1–2, and the following calls do 2–3,
            // 3–0 and 0–1.
            for (; change < a - 2; change++)
            {
                AddIntersectionPoints(ipos, ref ipossize, testPoint, profile[change - 1], profile[change], profile[change + 1], profile[change + 2], right);
                if (ipossize == -100)
                {
                    return PolygonContainSts.TOUCH;
                }
            }
            AddIntersectionPoints(ipos, ref ipossize, testPoint, profile[change - 1], profile[change], profile[change + 1], profile[0], right);
            change++;
            if (ipossize == -100)
            {
                return PolygonContainSts.TOUCH;
            }
            AddIntersectionPoints(ipos, ref ipossize, testPoint, profile[change - 1], profile[change], profile[0], profile[1], right);
            change++;
            if (ipossize == -100)
            {
                return PolygonContainSts.TOUCH;
            }
            AddIntersectionPoints(ipos, ref ipossize, testPoint, profile[change - 1], profile[0], profile[1], profile[2], right);
            change++;
            if (ipossize == -100)
            {
                return PolygonContainSts.TOUCH;
            }
            Point2DRat vertex = new Point2DRat(0, 0);
            // Bubble sort by ascending y, so each pair (0,1), (2,3) and so on gives the entry and
            // exit of one span.
            for (int i = 1; i < ipossize; i++)
            {
                for (int j = 0; j < ipossize - 1; j++)
                {
                    if (ipos[j].y > ipos[j + 1].y)
                    {
                        vertex = ipos[j];
                        ipos[j] = ipos[j + 1];
                        ipos[j + 1] = vertex;
                    }
                }
            }
            if (ipossize == -100)
            {
                return PolygonContainSts.TOUCH;
            }
            // With fewer than two crossings no span exists, so the point is outside.
            if (ipossize < 2)
            {
                return PolygonContainSts.OUT;
            }

            for (change = 0; change < ipossize; change += 2)
            {
                if (testPoint.y > ipos[change].y + eps && testPoint.y < ipos[change + 1].y - (eps))
                {
                    return PolygonContainSts.IN;
                }
                else
                {
                    // Exact equality with a span end is boundary contact. A value within eps but
                    // unequal falls through to the later spans and finally to OUT.
                    if (testPoint.y == ipos[change].y || testPoint.y == ipos[change + 1].y)
                    {
                        return PolygonContainSts.TOUCH;
                    }
                }
            }

            return PolygonContainSts.OUT;
        }

        /// <summary>
        /// Returns the parts of ln that lie outside the polygon. Crossing parameters along ln are
        /// collected without duplicates, bracketed by 0 and 1, sorted and taken in pairs. Example:
        /// an ln from outside to outside that crosses edges at 0.25 and 0.75 gives 0, 0.25, 0.75, 1
        /// and the pieces 0–0.25 and 0.75–1.
        /// </summary>
        public List<Line2DRat> Subtract(Line2DRat ln)
        {
            List<Line2DRat> retLns = new List<Line2DRat>();

            List<Line2DRat> lns = new List<Line2DRat>();
            for (int i = 0; i < profile.Count; i++)
            {
                lns.Add(new Line2DRat(profile[i], profile[(i + 1) % profile.Count]));
            }
            Point2DRat ipos = new Point2DRat(0, 0);
            List<Rational> crosses = new List<Rational>();
            for (int i = 0; i < lns.Count; i++)
            {
                Rational i1 = (Rational)0, i2 = (Rational)0;
                // i2 is the parameter on ln, which is what GetPoint takes below.
                if (lns[i].LineIntersection(ln, ref ipos, out i1, out i2, true))
                {
                    if (!InList(crosses, i2))
                    {
                        crosses.Add(i2);
                    }
                }
            }
            // No crossing, so the start point decides. A start IN adds 0 and 1 here. A start on
            // the boundary with an end that is not OUT gives no pieces. A start OUT, or a start on
            // the boundary with the end OUT, leaves the list empty, and ln is returned whole.
            if (crosses.Count == 0)
            {
                PolygonContainSts sts = InsidePolygon(ln.StartPoint);
                if (sts == PolygonContainSts.IN)
                {
                    crosses.Add((Rational)0);
                    crosses.Add((Rational)1);
                }
                else if (sts == PolygonContainSts.TOUCH)
                { // Start & End Edge are on Polygon Edge
                    // Check another point
                    sts = InsidePolygon(ln.EndPoint);

                    if (sts != PolygonContainSts.OUT)
                    {
                        return retLns;
                    }
                }
            }
            else if (crosses.Count == 1)
            {
                // One crossing: a start IN adds 0 and a start OUT adds 1, so the count stays even
                // once the brackets are added. A start on the boundary returns ln whole if the end
                // is OUT and nothing otherwise.
                PolygonContainSts sts = InsidePolygon(ln.StartPoint);
                if (sts == PolygonContainSts.IN)
                {
                    crosses.Add((Rational)0);
                }
                else if (sts == PolygonContainSts.OUT)
                {
                    crosses.Add((Rational)1);
                }
                else
                {
                    sts = InsidePolygon(ln.EndPoint);
                    if (sts == PolygonContainSts.OUT)
                    {
                        retLns.Add(ln);
                        return retLns;
                    }
                    else
                    {
                        return retLns;
                    }
                }
            }
            if (crosses.Count == 0)
            {
                retLns.Add(ln);
                return retLns;
            }
            
            RationalReverseComparer comparer = new RationalReverseComparer();
            comparer.descending = true;
            // The brackets include the outside pieces before the first crossing and after the last
            // one.
            crosses.Insert(0, (Rational)0);
            crosses.Add((Rational)1);

            crosses.Sort(comparer);

            for (int i = 0; i < crosses.Count; i += 2)
            {
                retLns.Add(new Line2DRat(ln.GetPoint(crosses[i]), ln.GetPoint(crosses[i + 1])));
            }

            return retLns;
        }

        /// <summary>
        /// Returns the parts of ln that lie inside the polygon, using the same crossing parameters
        /// as Subtract but without the 0 and 1 brackets. Example: crossings at 0.25 and 0.75 give
        /// the single piece 0.25–0.75.
        /// </summary>
        public List<Line2DRat> Intersect(Line2DRat ln)
        {
            List<Line2DRat> retLns = new List<Line2DRat>();

            List<Line2DRat> lns = new List<Line2DRat>();
            for (int i = 0; i < profile.Count; i++)
            {
                lns.Add(new Line2DRat(profile[i], profile[(i + 1) % profile.Count]));
            }
            Point2DRat ipos = new Point2DRat((Rational)0, (Rational)0);
            List<Rational> crosses = new List<Rational>();
            for (int i = 0; i < lns.Count; i++)
            {


                Rational cross1 = (Rational)0;
                Rational cross2 = (Rational)0;
                if (lns[i].LineIntersection(ln, ref ipos, out cross1, out cross2, true))
                {
                    if (!InList(crosses, cross2))
                    {
                        crosses.Add(cross2);
                    }


                }
            }
            // No crossing: a start IN keeps ln whole through 0 and 1, and a start OUT gives
            // nothing. A start on the boundary gives nothing when the end is not OUT; otherwise
            // the list stays empty and ln is returned whole below.
            if (crosses.Count == 0)
            {
                PolygonContainSts sts = InsidePolygon(ln.StartPoint);
                if (sts == PolygonContainSts.IN)
                {
                    crosses.Add((Rational)0);
                    crosses.Add((Rational)1);
                }
                else if (sts == PolygonContainSts.TOUCH)
                { // Start & End Edge are on Polygon Edge
                    // Check another point

                    sts = InsidePolygon(ln.EndPoint);

                    if (sts != PolygonContainSts.OUT)
                    {
                        return retLns;
                    }
                }
                else
                {
                    return retLns;
                }
            }
            else if (crosses.Count == 1)
            {
                // One crossing: a start IN pairs it with 0, and a start OUT returns nothing. A
                // start on the boundary returns ln whole when the end is not OUT.
                PolygonContainSts sts = InsidePolygon(ln.StartPoint);
                if (sts == PolygonContainSts.IN)
                {
                    crosses.Add((Rational)0);
                }
                else if (sts == PolygonContainSts.OUT)
                {
                    return retLns;
                }
                else
                {
                    sts = InsidePolygon(ln.EndPoint);
                    if (sts != PolygonContainSts.OUT)
                    {
                        retLns.Add(ln);
                        return retLns;
                    }
                    else
                    {
                        return retLns;
                    }
                }
            }
            if (crosses.Count == 0)
            {
                retLns.Add(ln);
                return retLns;
            }
            
            // An odd number of crossings cannot be paired into spans, so nothing is returned.
            if (crosses.Count % 2 != 0)
            {
                return retLns;
            }

            RationalReverseComparer comparer = new RationalReverseComparer();
            comparer.descending = true;
            crosses.Sort(comparer);

            for (int i = 0; i < crosses.Count; i += 2)
            {
                retLns.Add(new Line2DRat(ln.GetPoint(crosses[i]), ln.GetPoint(crosses[i + 1])));
            }
            return retLns;
        }
        /// <summary>
        /// Converts each point to double and gives every point the same z.
        /// </summary>
        public Point3DList Convert2Point3Ds(double z)
        {
            Point3DList ret = new Point3DList();
            for (int i = 0; i < profile.Count; i++)
            {
                ret.Add(new Point3D(profile[i].To2D, z));
            }
            return ret;
        }
        /// <summary>
        /// Builds each point through Point3D's 2D constructor, which supplies z.
        /// </summary>
        public Point3DList Convert2Point3Ds()
        {
            Point3DList ret = new Point3DList();
            for (int i = 0; i < profile.Count; i++)
            {
                ret.Add(new Point3D(profile[i].To2D));
            }
            return ret;
        }

        /// <summary>
        /// True exactly when the unit normal from GetNormal equals (0,0,1).
        /// </summary>
        public bool IsClockwise()
        {
            if (GetNormal().Equal(new Point3DRat((Rational)0, (Rational)0, (Rational)1)))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Collects the points where line meets each edge according to LineIntersectionAtAny with
        /// the last flag false. A meeting at a shared vertex can be added once for each edge that
        /// reports it.
        /// </summary>
        public List<Point2DRat> GetIntersectionPts(Line2DRat line)
        {
            List<Point2DRat> rt = new List<Point2DRat>();
            Point2DRat pt = new Point2DRat((Rational)0, (Rational)0);
            for (int i = 0; i < profile.Count; i++)
            {
                Line2DRat ln = new Line2DRat(profile[i], profile[(i + 1) % profile.Count]);
                Rational i1 = (Rational)0, i2 = (Rational)0;
                if (line.LineIntersectionAtAny(ln, ref pt, ref i1, ref i2, false))
                {
                    rt.Add(pt);
                }
            }
            return rt;
        }

        /// <summary>
        /// Matches l in either direction against every edge, including the closing one.
        /// </summary>
        internal bool HasEdge(Line2DRat l)
        {
            for (int i = 0; i < profile.Count; i++)
            {
                if ((profile[i].Equal(l.StartPoint)) && (profile[(i + 1) % profile.Count].Equal(l.EndPoint)) || profile[i].Equal(l.EndPoint) && profile[(i + 1) % profile.Count].Equal(l.StartPoint))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Bounds in double precision, starting from the first vertex. Comparisons are made as
        /// Rationals, and accepted values are stored through To2D. The else-if is enough because
        /// min and max start equal. An empty profile throws at profile[0].
        /// </summary>
        public sdBox GetBoundBox()
        {
            sdBox bound = new sdBox();
            bound.min = profile[0].To3D;
            bound.max = profile[0].To3D;
            for (int i = 1; i < profile.Count; i++)
            {
                Point2DRat tt = profile[i];
                if ((Rational)bound.max.x < tt.x)
                {
                    bound.max.x = tt.To2D.x;
                }
                else if ((Rational)bound.min.x > tt.x)
                {
                    bound.min.x = tt.To2D.x;
                }
                if ((Rational)bound.max.y < tt.y)
                {
                    bound.max.y = tt.To2D.y;
                }
                else if ((Rational)bound.min.y > tt.y)
                {
                    bound.min.y = tt.To2D.y;
                }
            }
            return bound;
        }
        /// <summary>
        /// Exact Rational equality, so Subtract and Intersect skip a crossing that a neighbouring
        /// edge already reported at the same vertex.
        /// </summary>
        bool InList(List<Rational> wnd, Rational rz)
        {
            for (int i = 0; i < wnd.Count; i++)
            {
                if (rz == wnd[i])
                {
                    return true;
                }
            }
            return false;
        }

        internal bool IsLessOrEqual(Rational a, Rational b)
        {
            if (a <= b)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Both corners start at profile[0] and are widened per axis. The else is enough because,
        /// with min and max starting equal, a value above max cannot also be below min. An empty
        /// profile throws.
        /// </summary>
        internal void GetBoundingExtremes(ref Point2DRat min, ref Point2DRat max)
        {
            min = profile[0];
            max = profile[0];

            for (int i = 1; i < profile.Count; i++)
            {
                Point2DRat po = profile[i];
                if (max.x < po.x)
                {
                    max.x = po.x;
                }
                else
                {
                    if (min.x > po.x)
                    {
                        min.x = po.x;
                    }
                }

                if (max.y < po.y)
                {
                    max.y = po.y;
                }
                else
                {
                    if (min.y > po.y)
                    {
                        min.y = po.y;
                    }
                }
            }
        }

        /// <summary>
        /// Orientation normal taken at the highest vertex. The copy has straight runs removed
        /// first, so the chosen vertex and its neighbours do not lie on one line. The highest
        /// vertex, one at least as high as both neighbours, lies on the polygon's convex hull. The
        /// normal of the triangle it forms with its previous and next vertices comes from
        /// sdMath.NormalSolid and is normalised.
        /// </summary>
        internal Point3DRat GetNormal()
        {
            int indexf = 0;

            Point3DRatList spt = new Point3DRatList();
            for (int i = 0; i < profile.Count; i++)
            {
                spt.Add(profile[i].To3DRat);
            }

            // Start value for the highest y. A vertex at or below −999999 never replaces it, and
            // index 0 is then used.
            Rational pmn = new Rational(-999999d);

            PolygonRat newpol = new PolygonRat();
            for (int i = 0; i < spt.Count; i++)
            {
                newpol.Add(spt[i].To2DRat);
            }
            newpol.RemoveStraightRedundantPts();
            // The z of the first point is given to every rebuilt point.
            Rational zVal = spt[0].z;
            spt.Clear();
            for (int i = 0; i < newpol.profile.Count; i++)
            {
                spt.Add(new Point3DRat(newpol.profile[i].x, newpol.profile[i].y, zVal));
            }

            for (int i = 0; i < spt.Count; i++)
            {
                if (i == 0)
                {
                    // The best height only changes when y is strictly greater, so among tied
                    // vertices the first one is kept.
                    if (spt[i].y > pmn && IsLessOrEqual(spt[spt.Count - 1].y, spt[i].y) && spt[i].y >= spt[(i + 1) % spt.Count].y)
                    {

                        indexf = i;
                        pmn = spt[i].y;
                    }
                }
                else
                {
                    if (spt[i].y > pmn && IsLessOrEqual(spt[i - 1].y, spt[i].y) && spt[i].y >= spt[(i + 1) % spt.Count].y)
                    {

                        indexf = i;
                        pmn = spt[i].y;

                    }
                }
            }

            Point3DRat[] pntst = new Point3DRat[3];

            if (indexf == 0)
            {
                pntst[0] = spt[spt.Count - 1];
                pntst[1] = spt[indexf];
                pntst[2] = spt[(indexf + 1) % spt.Count];
            }
            else
            {
                pntst[0] = spt[indexf - 1];
                pntst[1] = spt[indexf];
                pntst[2] = spt[(indexf + 1) % spt.Count];
            }

            Point3DRat normal = sdMath.NormalSolid(pntst);
            normal.Normalize();
            return normal;
        }
        /// <summary>
        /// Point on the vertical line x = xx at fraction percent of the way from start.y to end.y;
        /// start.x and end.x are not read. Example: percent 0.5 from (0,0) to (10,4) with xx 5
        /// gives (5,2).
        /// </summary>
        internal static Point2DRat InterpolatePoint(Rational percent, Point2DRat start, Point2DRat end, Rational xx)
        {
            Point2DRat po1 = new Point2DRat((Rational)0, (Rational)0);
            po1.x = xx;
            po1.y = start.y + (((end.y - start.y)) * (percent));
            return po1;
        }


        /// <summary>
        /// Handles one edge ep1→ep2 for the vertical line test, with ep0 before it and ep3 after
        /// it. percent places pt.x along the edge's x range: strictly between 0 and 1 is a plain
        /// crossing, and 0 means the line passes through ep1, which is handled here. A value of 1
        /// means ep2, which is left to the next edge's call, and 100 marks a vertical edge.
        /// Boundary contact sets ipossize to −100.
        /// </summary>
        internal static void AddIntersectionPoints(Point2DRat[] ipos, ref int ipossize, Point2DRat pt, Point2DRat ep0, Point2DRat ep1, Point2DRat ep2, Point2DRat ep3, Point2DRat verr)
        {
            int a, b, c;

            Rational percent = ComputeRatio(pt.x, ep1.x, ep2.x);


            // At ep1 the up and down directions are each tested against the angle formed by the
            // two edges meeting at ep1. Each direction that lies inside adds ep1 once, so the
            // pairing by y stays consistent. A direction along an edge (result 2) adds nothing.
            if ((percent == (Rational)0) && (ep1.x == pt.x))
            { // Start edge touch ray
                Point2DRat raydir = sdMath.Vector2D(ep0, ep1);
                Point2DRat secondraydir = sdMath.Vector2D(ep2, ep1);
                a = GetPointSideOfEdge(raydir, secondraydir, verr);
                Point2DRat reversedverr;
                reversedverr = verr.Inverse();
                b = GetPointSideOfEdge(raydir, secondraydir, reversedverr);

                if (a == 2 || b == 2)
                {
                    return;
                }
                else
                {
                    if (a == 1)
                    {
                        ipos[ipossize++] = ep1;
                    }
                    if (b == 1)
                    {
                        ipos[ipossize++] = ep1;
                    }
                    // pt is the vertex itself, and neither direction lies inside the corner, so
                    // this is boundary contact.
                    if ((a != 1) && (b != 1) && (ep1.Equal(pt)))
                    {

                        ipossize = -100;
                        return;
                    }
                }

            }
            // The crossing at ep2 is counted as ep1 of the next edge, so returning here avoids
            // counting it twice.
            if (percent == (Rational)1 && ep2.x == pt.x)
            { // End edge touch ray
                return;
            }

            // Vertical edge lying on the line. A pt strictly between its ends is on the boundary.
            // Otherwise both ends are added, and each end is added once more when either direction
            // lies inside the corner at that end.
            if (percent == (Rational)100 && ep1.x == pt.x)
            {
                Rational minIY; Rational maxIY;
                if (ep1.y > ep2.y)
                {
                    maxIY = ep1.y;
                    minIY = ep2.y;
                }
                else
                {
                    maxIY = ep2.y;
                    minIY = ep1.y;
                }
                if (pt.y > minIY && pt.y < maxIY)
                {
                    ipossize = -100;
                    return;
                }
                Point2DRat raydir = sdMath.Vector2D(ep0, ep1);
                Point2DRat secondraydir = sdMath.Vector2D(ep2, ep1);
                c = GetPointSideOfEdge(raydir, secondraydir, verr);
                Point2DRat reversedverr = verr.Inverse();
                int e = GetPointSideOfEdge(raydir, secondraydir, reversedverr);

                if (c == 1 || e == 1)
                {
                    ipos[ipossize++] = ep1;
                }
                ipos[ipossize++] = ep1;
                ipos[ipossize++] = ep2;
                raydir = sdMath.Vector2D(ep1, ep2);
                secondraydir = sdMath.Vector2D(ep3, ep2);

                c = GetPointSideOfEdge(raydir, secondraydir, verr);
                reversedverr = verr.Inverse();
                e = GetPointSideOfEdge(raydir, secondraydir, reversedverr);
                if (c == 1 || e == 1)
                {
                    ipos[ipossize++] = ep2;
                }
            }
            else
            {
                // Proper crossing: y is interpolated at pt.x.
                if (percent > (Rational)0 && percent < (Rational)1)
                {
                    ipos[ipossize++] = (InterpolatePoint(percent, ep1, ep2, pt.x));
                }// Ray penetrate
            }
        }
        /// <summary>
        /// Fraction of the way from x0 to x1 at which x lies. Example: x 5, x0 0 and x1 10 give
        /// 0.5. Equal x0 and x1 return 100 as a vertical-edge marker, which AddIntersectionPoints
        /// checks together with ep1.x == pt.x.
        /// </summary>
        internal static Rational ComputeRatio(Rational x, Rational x0, Rational x1)
        {
            if (x1 == x0)
            {
                return (Rational)100;
            }
            else
            {
                Rational retz = ((x - x0) / (x1 - x0));
                return retz;
            }
        }
        /// <summary>
        /// Tests whether direction p2 lies strictly inside the angle swept from direction p0 to p1
        /// as the FindAngle value increases, wrapping by 360. Returns 2 when p2 equals either
        /// bounding vector under EqualVec, 1 when it lies inside, and 0 otherwise. Example: p0 at
        /// 350, p1 at 10 and p2 at 5 give max 370 and angle 365, which is inside, so 1.
        /// </summary>
        internal static int GetPointSideOfEdge(Point2DRat p0, Point2DRat p1, Point2DRat p2)
        {
            double y2 = sdMath.FindAngle(p0.To2D);
            double angle = sdMath.FindAngle(p2.To2D);
            double x = sdMath.FindAngle(p1.To2D);
            double min = 0;
            double max = 0;
            min = y2;
            max = x;

            if (x < y2)
            {
                max = max + 360;
            }

            if (x < y2 && angle < x)
            {
                angle = angle + 360;
            }

            if (p2.EqualVec(p0) || p2.EqualVec(p1))
            {
                return 2;
            }
            else
            {
                if (angle > min && angle < max)
                {
                    return 1; ;
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Version 1 layout: the version int, the point count, then each point's own serialization.
        /// Deserialize reads it back.
        /// </summary>
        public void Serialize(BinaryWriter writer)
        {
            // Serialize a version number that we can use when deserializing
            Int32 iVersion = 1;
            writer.Write(iVersion);

            writer.Write(profile.Count);

            for (int i = 0; i < profile.Count; i++)
            {
                profile[i].Serialize(writer);
            }
        }

        /// <summary>
        /// Version 1 reads the points. Version 2 is accepted but reads nothing, so the profile
        /// stays as it was. Any other version throws with a message from the string table.
        /// </summary>
        public void Deserialize(BinaryReader reader)
        {
            // Deserialize the version number first.
            Int32 iVersion = reader.ReadInt32();
            switch(iVersion)
            {
                case 1:
                {
                    DeserializeVersion1(reader);
                    break;
                }
                case 2:
                {
                    DeserializeVersion2(reader);
                    break;
                }
                default:
                {
                    throw new Exception(Resources.StringTable.GetString2(16));
                }
            }
        }
 
        /// <summary>
        /// Replaces the profile with count points read in order and marks the area stale.
        /// </summary>
        internal void DeserializeVersion1(BinaryReader dr)
        {
            profile.Clear();
            isAreaDirty = true;
            int count = dr.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                Point2DRat temp = new Point2DRat();
                temp.Deserialize(dr);
                profile.Add(temp);
            }
        }

        internal void DeserializeVersion2(BinaryReader dr)
        {
        }
    }
}
