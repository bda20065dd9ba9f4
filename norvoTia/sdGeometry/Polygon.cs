/*
 * Stores a planar polygon as an ordered ring of Point2D vertices in profile and offers
 * measurement, orientation, containment, offsetting, clipping and boolean operations on it. Area
 * is cached: the members that rewrite the ring set areaDirty, and the Area getter recomputes it by
 * removing duplicate vertices and summing the triangles from TriangulateCore, which passes the
 * outer ring, the hole rings and a seed point per hole from GetInternalPoint to the Triangle.NET
 * mesher. Point containment goes through InsidePolygon. It hands every edge and its neighbours to
 * ClassifyEdgeCrossings, which collects where the ring meets the vertical line through the test
 * point, and then sorts and pairs those crossings into inside spans. Most overlap and containment
 * helpers build on that test, boolean operations are delegated to PolygonWinding, and the static
 * constructor validates a license before the type is first used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.ComponentModel;
using norvoTia.sdGeometry;
using norvoTia.MeshIndex;
using norvoTia.Utility;
using norvoTia.Comparer;
using norvoTia.sdGeometry.BooleanOperation;
using System.Runtime.CompilerServices;
using TriangleNet.Topology;
using TriangleNet.Geometry;
using TriangleNet.Meshing;
using TriangleNet;
using Meshing.Quality;

namespace norvoTia.sdGeometry
{
    /// <summary>
    /// The LicenseProvider attribute names the provider that LicenseManager.Validate consults in
    /// the static constructor at the end of the class.
    /// </summary>
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    public class Polygon
    {
        /// <summary>
        /// The vertices in ring order. The ring is closed implicitly: every edge loop uses (i + 1)
        /// % Count, so the last point connects back to the first and no repeated closing point is
        /// needed.
        /// </summary>
        public List<Point2D> profile;

        /// <summary>
        /// Indexes straight into profile. Only the setter marks the cached area dirty, so the next
        /// read of Area recomputes it.
        /// </summary>
        public Point2D this[int val]
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return profile[val]; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { profile[val] = value; this.areaDirty = true; }
        }
        /// <summary>
        /// Set by the constructors, the indexer setter, both Add overloads, Move, ApplyMatrix and
        /// DeserializeVersion1. It is cleared only by the Area getter.
        /// </summary>
        private bool areaDirty;
        /// <summary>
        /// The cached area, written only by ComputeArea as a sum of triangle areas.
        /// </summary>
        private double area;
        /// <summary>
        /// Within this class it is only copied, onto the polygon that SubdivideIntersectedPolygon
        /// builds before it subdivides.
        /// </summary>
        public bool Explore;
        public double Area
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // The flag is cleared before computing and is set again by the members that change
                // the profile, so direct edits of the profile list are not reflected in Area.
                if (this.areaDirty)
                {
                    this.areaDirty = false;
                    this.ComputeArea();
                }
                return this.area;
            }
        }

        /// <summary>
        /// Returns false as soon as any vertex has a NaN x or y. Infinite coordinates pass, and an
        /// empty profile returns true.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsPointsValid()
        {
            for (int i = 0; i < this.profile.Count; i++)
            {
                if (double.IsNaN(this.profile[i].x) || double.IsNaN(this.profile[i].y))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Keeps the first occurrence of every point and drops any later point within 1e-4 of one
        /// already kept, anywhere in the ring and not only next to it. Order is preserved. Each
        /// point is checked against every kept point, so the cost grows with the square of the
        /// count.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<Point2D> RemoveDuplicatePoints(List<Point2D> points)
        {
            Point2DList point2DList = new Point2DList();
            for (int i = 0; i < points.Count; i++)
            {
                if (!point2DList.ContainsValue(points[i], 0.0001))
                {
                    point2DList.Add(points[i]);
                }
            }
            return new List<Point2D>(point2DList.ToArray());
        }

        /// <summary>
        /// Gets the area by triangulating the deduplicated ring and adding up its triangles as half
        /// base times height. For example, the triangle (0,0), (4,0), (0,3) has base length 4 and
        /// perpendicular distance 3 from the third corner, which gives 6. Math.Abs on the distance
        /// makes the sum independent of which side the third corner lies on, so winding does not
        /// change the result.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ComputeArea()
        {
            List<Point2D> uniquePts = this.RemoveDuplicatePoints(this.profile);
            // An identity index map, so that the indices in each face point straight back into
            // uniquePts instead of into the original profile.
            int[] array = new int[uniquePts.Count];
            for (int i = 0; i < uniquePts.Count; i++)
            {
                array[i] = i;
            }
            if (uniquePts.Count < 3)
            {
                return;
            }
            // No holes: the area is that of the outer ring alone.
            List<List<Point2D>> holes = new List<List<Point2D>>();
            // DontReverse is true and no self-intersection filtering is applied, so every triangle
            // the mesher returns over the input vertices is counted.
            List<Face3dDecoy> list = Polygon.TriangulateWithFlags(true, holes, uniquePts, array, false);
            this.area = 0.0;
            for (int j = 0; j < list.Count; j++)
            {
                Face3dDecoy face3dDecoy = list[j];
                // Face indices are 1-based, so subtract 1 to index uniquePts.
                Line2D line2D = new Line2D(uniquePts[face3dDecoy.Index[0] - 1], uniquePts[face3dDecoy.Index[1] - 1]);
                double dist = line2D.PerpendicularDist(new Point2D(uniquePts[face3dDecoy.Index[2] - 1]));
                this.area += line2D.Length * Math.Abs(dist) * 0.5;
            }
        }

        /// <summary>
        /// Numbers every vertex, outer ring first and then each hole in order, as 0, 1, 2 and so
        /// on, and uses that as OutLineIndex. Because the map covers the hole vertices too,
        /// triangles that touch a hole vertex are kept, and the face indices refer to the combined
        /// outer-plus-holes sequence.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<Face3dDecoy> Triangulation(bool DontReverse, List<Point2D> vList, List<List<Point2D>> holes)
        {
            List<int> list = new List<int>();
            int nextIndex = 0;
            for (int i = 0; i < vList.Count; i++)
            {
                list.Add(nextIndex++);
            }
            for (int j = 0; j < holes.Count; j++)
            {
                for (int k = 0; k < holes[j].Count; k++)
                {
                    list.Add(nextIndex++);
                }
            }
            Point2DList point2DList = new Point2DList(vList.ToArray());
            return Polygon.TriangulateInternal(DontReverse, holes, point2DList, list.ToArray());
        }

        /// <summary>
        /// The caller's OutLineIndex maps each mesh vertex position to the index written into the
        /// faces. Triangles that use a position at or beyond its length are dropped.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<Face3dDecoy> Triangulation(bool DontReverse, List<Point2D> vList, List<List<Point2D>> holes, int[] OutLineIndex)
        {
            Point2DList vList2 = new Point2DList(vList.ToArray());
            return Polygon.TriangulateInternal(DontReverse, holes, vList2, OutLineIndex);
        }

        /// <summary>
        /// Passes the Point2DList through unchanged. TriangulateInternal copies it into a new list
        /// before meshing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<Face3dDecoy> Triangulation(bool DontReverse, Point2DList vList, List<List<Point2D>> holes, int[] OutLineIndex)
        {
            return Polygon.TriangulateInternal(DontReverse, holes, vList, OutLineIndex);
        }

        /// <summary>
        /// Copies the points into a new List&lt;Point2D&gt; with the Point2D copy constructor, so
        /// the mesher input is separate from the caller's list, then triangulates with
        /// self-intersection filtering off.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static List<Face3dDecoy> TriangulateInternal(bool DontReverse, List<List<Point2D>> holes, Point2DList tmpVert, int[] OutLineIndex)
        {
            List<Point2D> list = new List<Point2D>();
            for (int i = 0; i < tmpVert.Count; i++)
            {
                list.Add(new Point2D(tmpVert[i]));
            }
            return Polygon.TriangulateWithFlags(DontReverse, holes, list, OutLineIndex, false);
        }

        /// <summary>
        /// Same as TriangulateCore, but the success flag is discarded, so a failure shows only as
        /// an empty or shortened face list.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static List<Face3dDecoy> TriangulateWithFlags(bool DontReverse, List<List<Point2D>> holes, List<Point2D> outVert, int[] OutLineIndex, bool byPassSelfIntersect)
        {
            bool b;
            return Polygon.TriangulateCore(DontReverse, holes, outVert, OutLineIndex, byPassSelfIntersect, out b);
        }

        /// <summary>
        /// Builds a Triangle.NET input from the outer ring and the holes, meshes it with the
        /// incremental algorithm, and turns each resulting triangle into a Face3dDecoy whose
        /// indices come from OutLineIndex. triangulationSuccess is false when the ring is
        /// degenerate, when a hole has no interior seed, when the mesher throws, or when any
        /// triangle uses a vertex outside OutLineIndex.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static List<Face3dDecoy> TriangulateCore(bool DontReverse, List<List<Point2D>> holes, List<Point2D> outVert, int[] OutLineIndex, bool byPassSelfIntersect, out bool triangulationSuccess)
        {
            // A null holes argument is replaced by an empty list, so the hole loops below see zero
            // holes instead of failing.
            if (holes == null)
            {
                holes = new List<List<Point2D>>();
            }
            List<Face3dDecoy> list = new List<Face3dDecoy>();
            bool degenerate = true;
            // If every consecutive point is within 1e-4 of the next, the ring is degenerate, so
            // nothing is triangulated and the result is an empty list with success false.
            for (int i = 0; i < outVert.Count; i++)
            {
                if (outVert[i].Distance(outVert[(i + 1) % outVert.Count]) > 0.0001)
                {
                    degenerate = false;
                    break;
                }
            }
            if (degenerate)
            {
                triangulationSuccess = false;
                return list;
            }
            // The mesher input is built as flat arrays first: coordinates interleaved as x0, y0,
            // x1, y1, pairs of vertex indices for the segments, and interleaved seed coordinates
            // for the holes.
            double[] vertexCoords = null;
            int vertexCount = 0;
            int[] segmentIndices = null;
            int segmentCount = 0;
            double[] holeSeeds = null;
            int holeCount = 0;
            int vertexIndex = 0;
            // The mesh vertex numbering is the outer ring first and then each hole's points in
            // order. The segments and OutLineIndex depend on this order.
            vertexCount = outVert.Count;
            if (holes != null)
            {
                for (int i = 0; i < holes.Count; i++)
                {
                    vertexCount += holes[i].Count;
                }
            }
            vertexCoords = new double[vertexCount * 2];
            int writeIndex = 0;
            for (int i = 0; i < outVert.Count; i++)
            {
                vertexCoords[writeIndex++] = outVert[i].x;
                vertexCoords[writeIndex++] = outVert[i].y;
                vertexIndex++;
            }
            Point2D point2D;
            if (holes != null)
            {
                for (int i = 0; i < holes.Count; i++)
                {
                    for (int k = 0; k < holes[i].Count; k++)
                    {
                        point2D = holes[i][k];
                        vertexCoords[writeIndex++] = point2D.x;
                        vertexCoords[writeIndex++] = point2D.y;
                        vertexIndex++;
                    }
                }
            }
            // Every ring is closed, so each vertex starts exactly one segment and there are as
            // many segments as vertices. A 4-point outer ring with one 3-point hole gives 7
            // segments.
            segmentCount = vertexCount;
            segmentIndices = new int[segmentCount * 2];
            writeIndex = 0;
            vertexIndex = 0;
            // Segments close each ring back to its first vertex. For example, a 4-point outer ring
            // gives (0,1)(1,2)(2,3)(3,0), and a following 3-point hole gives (4,5)(5,6)(6,4).
            for (int i = 0; i < outVert.Count - 1; i++)
            {
                segmentIndices[writeIndex++] = i;
                segmentIndices[writeIndex++] = i + 1;
                vertexIndex++;
            }
            // The closing segment of the outer ring, from its last vertex back to vertex 0.
            segmentIndices[writeIndex++] = outVert.Count - 1;
            segmentIndices[writeIndex++] = 0;
            vertexIndex++;
            int holeStart;
            if (holes != null)
            {
                for (int i = 0; i < holes.Count; i++)
                {
                    // holeStart remembers the first vertex of this hole so the closing segment returns
                    // to it rather than to vertex 0.
                    holeStart = vertexIndex;
                    for (int k = 0; k < holes[i].Count - 1; k++)
                    {
                        segmentIndices[writeIndex++] = vertexIndex;
                        segmentIndices[writeIndex++] = vertexIndex + 1;
                        vertexIndex++;
                    }
                    segmentIndices[writeIndex++] = vertexIndex;
                    segmentIndices[writeIndex++] = holeStart;
                    vertexIndex++;
                }
            }
            // One seed per hole, written in the same order as the holes, so seed i belongs to hole
            // i.
            if (holes != null)
            {
                writeIndex = 0;
                holeCount = holes.Count;
                holeSeeds = new double[holes.Count * 2];
                // Triangle.NET removes a hole by flood-filling from a seed point inside it. If no
                // interior point can be found for any hole, the whole triangulation is abandoned.
                for (int i = 0; i < holes.Count; i++)
                {
                    // A temporary Polygon is built from the hole's points only so that
                    // GetInternalPoint can find a point inside that hole.
                    Polygon polygon = new Polygon();
                    polygon.profile.AddRange(holes[i]);
                    bool seedFound;
                    point2D = polygon.GetInternalPoint(out seedFound);
                    if (!seedFound)
                    {
                        triangulationSuccess = false;
                        return list;
                    }
                    holeSeeds[writeIndex++] = point2D.x;
                    holeSeeds[writeIndex++] = point2D.y;
                }
            }
            else
            {
                holeCount = 0;
            }
            // This empty mesh is replaced by the result of Triangulate. It is not read if
            // triangulation throws, because that path returns first.
            TriangleNet.Mesh mesh = new TriangleNet.Mesh();
            // The namespace-qualified name is needed because this class is also called Polygon.
            IPolygon inputPolygon = new TriangleNet.Geometry.Polygon();
            for (int i = 0; i < vertexCount * 2; i += 2)
            {
                TriangleNet.Geometry.Vertex vertex = new TriangleNet.Geometry.Vertex(vertexCoords[i], vertexCoords[i + 1]);
                inputPolygon.Points.Add(vertex);
            }
            // Each seed becomes a hole marker in the input polygon.
            for (int i = 0; i < holeCount * 2; i += 2)
            {
                TriangleNet.Geometry.Point seed = new TriangleNet.Geometry.Point(holeSeeds[i], holeSeeds[i + 1]);
                inputPolygon.Holes.Add(seed);
            }
            // Each index pair becomes a constraining edge, so the ring and hole boundaries are
            // kept in the mesh.
            for (int i = 0; i < segmentCount * 2; i += 2)
            {
                TriangleNet.Geometry.Edge segment = new TriangleNet.Geometry.Edge(segmentIndices[i], segmentIndices[i + 1]);
                inputPolygon.Segments.Add(segment);
            }
            try
            {
                ConstraintOptions constraintOptions = new ConstraintOptions();
                QualityOptions qualityOptions = new QualityOptions(false, 0);
                // Default constraint and quality options add no area or angle limits. Any
                // exception from the mesher is reported as failure instead of being propagated.
                mesh = inputPolygon.Triangulate(constraintOptions, qualityOptions, new TriangleNet.Meshing.Algorithm.Incremental());
            }
            catch (Exception ex)
            {
                // Only the message is written to the console, and the caller sees a failure flag
                // with an empty face list.
                Console.WriteLine(ex.Message);
                triangulationSuccess = false;
                return list;
            }
            // Success is assumed from here on and is cleared again by any triangle with an
            // out-of-range vertex.
            triangulationSuccess = true;
            // Each triangle's P0, P1 and P2 are checked against OutLineIndex.Length and then used
            // to index it, so they are treated as positions in the input vertex order.
            foreach (TriangleNet.Topology.Triangle triangle in mesh.Triangles)
            {
                // A triangle that uses a vertex beyond OutLineIndex, for example one added by the
                // mesher, marks the result unsuccessful and is dropped. The other triangles are
                // still returned.
                if (triangle.P0 >= OutLineIndex.Length || triangle.P1 >= OutLineIndex.Length || triangle.P2 >= OutLineIndex.Length)
                {
                    triangulationSuccess = false;
                }
                else
                {
                    // With byPassSelfIntersect set, a triangle is dropped when any of its directed
                    // edges P0->P1, P1->P2 or P2->P0 matches an input segment in the same
                    // direction.
                    if (byPassSelfIntersect)
                    {
                        // The corners in triangle order, so that corners[c] to corners[(c + 1) %
                        // 3] walks the triangle's three directed edges.
                        List<int> corners = new List<int>();
                        corners.Add(triangle.P0);
                        corners.Add(triangle.P1);
                        corners.Add(triangle.P2);
                        bool keep = true;
                        for (int segmentIndex = 0; segmentIndex < inputPolygon.Segments.Count; segmentIndex++)
                        {
                            for (int cornerIndex = 0; cornerIndex < corners.Count; cornerIndex++)
                            {
                                // Matches only when the segment runs from corner c to the next
                                // corner, so a triangle that holds a segment in the opposite
                                // direction is kept.
                                if (inputPolygon.Segments[segmentIndex].P1 == corners[(cornerIndex + 1) % 3] && inputPolygon.Segments[segmentIndex].P0 == corners[cornerIndex])
                                {
                                    keep = false;
                                    break;
                                }
                            }
                            if (!keep)
                            {
                                break;
                            }
                        }
                        if (!keep)
                        {
                            continue;
                        }
                    }
                    // Maps mesh positions to the caller's indices. With the identity maps built by
                    // ComputeArea or Triangulation, these are the positions themselves.
                    int p0Index = OutLineIndex[triangle.P0];
                    int p1Index = OutLineIndex[triangle.P1];
                    int p2Index = OutLineIndex[triangle.P2];
                    // The face stores 1-based indices, with the first vertex repeated as a fourth.
                    // ComputeArea subtracts 1 again when it reads them. isValid is cleared on
                    // every face produced here.
                    Face3dDecoy face3dDecoy = new Face3dDecoy(p0Index + 1, p1Index + 1, p2Index + 1, p0Index + 1);
                    face3dDecoy.isValid = false;
                    list.Add(face3dDecoy);
                    // Without DontReverse the face winding is flipped.
                    if (!DontReverse)
                    {
                        face3dDecoy.Reverse();
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Returns one point per triangle of the profile: the average of the triangle's three
        /// corners. For the triangle (0,0), (3,0), (0,3) this is (1,1). The profile is triangulated
        /// as it stands, with no duplicate removal and no holes. IsContain uses these points as
        /// samples of the polygon's interior.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<Point2D> GetInternalPts()
        {
            List<Point2D> list = new List<Point2D>();
            int[] array = new int[this.profile.Count];
            for (int i = 0; i < this.profile.Count; i++)
            {
                array[i] = i;
            }
            List<List<Point2D>> holes = new List<List<Point2D>>();
            List<Face3dDecoy> faces = Polygon.TriangulateWithFlags(true, holes, this.profile, array, false);
            for (int j = 0; j < faces.Count; j++)
            {
                Face3dDecoy face3dDecoy = faces[j];
                Point2D item = new Point2D(0.0, 0.0);
                for (int k = 0; k < 3; k++)
                {
                    // Reads RealIndex, not Index, from Face3dDecoy. The shown code does not set
                    // RealIndex.
                    item += this.profile[face3dDecoy.RealIndex[k]];
                }
                item.X /= 3.0;
                item.Y /= 3.0;
                list.Add(item);
            }
            return list;
        }

        /// <summary>
        /// A vertex match within tol using Point2D.Equal. Points on an edge between vertices do not
        /// match.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ContainValue(Point2D pt, double tol)
        {
            for (int i = 0; i < this.profile.Count; i++)
            {
                if (this.profile[i].Equal(pt, tol))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The plain average of the vertices, not the area centroid. The square (0,0), (4,0),
        /// (4,4), (0,4) gives (2,2), but adding extra vertices along one side pulls the result
        /// toward that side.
        /// </summary>
        public Point2D Centroid
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                Point2D result = new Point2D(0.0, 0.0);
                for (int i = 0; i < this.profile.Count; i++)
                {
                    result += this.profile[i];
                }
                result.X /= profile.Count;
                result.Y /= profile.Count;
                return result;
            }
        }

        /// <summary>
        /// Starts with an empty ring and the area marked dirty, so the first read of Area computes
        /// it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Polygon()
        {
            this.profile = new List<Point2D>();
            this.areaDirty = true;
        }

        /// <summary>
        /// Each Point3D is converted with the Point2D constructor, and the area is marked dirty for
        /// the first read.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Polygon(Point3DList pList)
        {
            this.profile = new List<Point2D>();
            this.areaDirty = true;
            for (int i = 0; i < pList.Count; i++)
            {
                this.profile.Add(new Point2D(pList[i]));
            }
        }

        /// <summary>
        /// Returns the x and y minima as the position and the extents as width and height. The
        /// points (1,2) and (4,6) give position (1,2) with width 3 and height 4.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public RectangleD RectBound()
        {
            // Starting values are the extreme doubles, so an empty profile yields a rectangle with
            // MaxValue position and a negative size.
            double minX = double.MaxValue;
            double maxX = double.MinValue;
            double maxY = double.MinValue;
            double minY = double.MaxValue;
            foreach (Point2D point2D in this.profile)
            {
                minX = Math.Min(minX, point2D.X);
                maxX = Math.Max(maxX, point2D.X);
                maxY = Math.Max(maxY, point2D.Y);
                minY = Math.Min(minY, point2D.Y);
            }
            return new RectangleD(minX, minY, maxX - minX, maxY - minY);
        }

        /// <summary>
        /// The smallest x. An empty profile returns double.MaxValue.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public double GetLeft()
        {
            double left = double.MaxValue;
            foreach (Point2D point2D in this.profile)
            {
                left = Math.Min(left, point2D.X);
            }
            return left;
        }

        /// <summary>
        /// The largest x. An empty profile returns double.MinValue.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public double GetRight()
        {
            double right = double.MinValue;
            foreach (Point2D point2D in this.profile)
            {
                right = Math.Max(right, point2D.X);
            }
            return right;
        }

        /// <summary>
        /// Top is the largest y, so y grows upward in this naming. An empty profile returns
        /// double.MinValue.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public double GetTop()
        {
            double top = double.MinValue;
            foreach (Point2D point2D in this.profile)
            {
                top = Math.Max(top, point2D.Y);
            }
            return top;
        }

        /// <summary>
        /// Bottom is the smallest y. An empty profile returns double.MaxValue.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public double GetBottom()
        {
            double bottom = double.MaxValue;
            foreach (Point2D point2D in this.profile)
            {
                bottom = Math.Min(bottom, point2D.Y);
            }
            return bottom;
        }

        /// <summary>
        /// Appends after the last vertex, which closes the ring through the new point, and marks
        /// the area dirty.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Add(Point2D pt)
        {
            this.profile.Add(pt);
            this.areaDirty = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Add(double x, double y)
        {
            this.profile.Add(new Point2D(x, y));
            this.areaDirty = true;
        }


        /// <summary>
        /// Returns the first entry whose line passes IsLineParallelEx against ln with 0.1 as the
        /// tolerance, or null when none does. Shrink uses the match to take a per-edge offset
        /// distance.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ShrinkCls GetShrink(Line2D ln, List<ShrinkCls> shs)
        {
            for (int i = 0; i < shs.Count; i++)
            {
                if (shs[i].line.IsLineParallelEx(ln, 0.1))
                {
                    return shs[i];
                }
            }
            return null;
        }

        /// <summary>
        /// One Line2D per vertex, the last running from the final point back to the first, so n
        /// points give n edges.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<Line2D> GetLineList()
        {
            List<Line2D> list = new List<Line2D>();
            for (int i = 0; i < this.profile.Count; i++)
            {
                Line2D item = new Line2D(this.profile[i], this.profile[(i + 1) % this.profile.Count]);
                list.Add(item);
            }
            return list;
        }

        /// <summary>
        /// Offsets the polygon edge by edge. In closed mode the ring is first copied in a winding
        /// chosen from the sign of distance. Each edge is shifted sideways by its distance, which
        /// is taken from a matching ShrinkCls when there is one, and each new corner is where an
        /// offset edge meets the next one. In open mode the ring's winding is kept and the ends are
        /// not joined. The result is always a new Polygon, and this one is not changed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Polygon Shrink(double distance, bool closed, List<ShrinkCls> shs)
        {
            Polygon polygon;
            // The winding is picked by the sign: negative gives the anticlockwise copy, and zero
            // or positive gives the clockwise copy. Both come from GetAntiClockWise or
            // GetClockWise, which return new polygons.
            if (closed)
            {
                if (distance < 0.0)
                {
                    polygon = this.GetAntiClockWise();
                }
                else
                {
                    polygon = this.GetClockWise();
                }
                List<Line2D> offsetLines = new List<Line2D>();
                for (int i = 0; i < polygon.profile.Count; i++)
                {
                    Line2D edge = new Line2D(polygon.profile[i], polygon.profile[(i + 1) % polygon.profile.Count]);
                    double dist = distance;
                    ShrinkCls shrink = this.GetShrink(edge, shs);
                    if (shrink != null)
                    {
                        dist = shrink.dist;
                    }
                    // The point at parameter 0 of the edge, displaced sideways by dist. Moving the
                    // edge by the difference from its start translates the whole edge by that
                    // perpendicular offset.
                    Point2D perpPoint = edge.PerpendicularPointEx(0.0, dist, true);
                    edge.Move(perpPoint - edge.StartPoint);
                    offsetLines.Add(edge);
                }
                polygon.profile.Clear();
                // Corner j is where offset edge j meets offset edge j+1, so it stands for original
                // vertex j+1 and the output ring starts at the corner after the original first
                // vertex. Parallel neighbours that do not intersect fall back to the end of edge
                // j.
                for (int j = 0; j < offsetLines.Count; j++)
                {
                    Point2D corner = default(Point2D);
                    double ipos;
                    double nextIpos;
                    if (!offsetLines[j].LineIntersectionAtAny(offsetLines[(j + 1) % offsetLines.Count], out corner, out ipos, out nextIpos))
                    {
                        corner = offsetLines[j].EndPoint;
                    }
                    polygon.profile.Add(corner);
                }
            }
            else
            {
                polygon = new Polygon();
                polygon.profile.AddRange(this.profile);
                List<Line2D> offsetLines = new List<Line2D>();
                // An open polyline of n points has n-1 edges, and there is no closing edge.
                for (int k = 0; k < polygon.profile.Count - 1; k++)
                {
                    Line2D edge = new Line2D(polygon.profile[k], polygon.profile[k + 1]);
                    Point2D perpPoint = edge.PerpendicularPointEx(0.0, distance, true);
                    edge.Move(perpPoint - edge.StartPoint);
                    offsetLines.Add(edge);
                }
                polygon.profile.Clear();
                // The open ends are not trimmed: the first point is the start of the first offset
                // edge and the last is the end of the last one. Interior corners come from
                // intersections found with a 0.001 tolerance.
                polygon.profile.Add(offsetLines[0].StartPoint);
                for (int l = 0; l < offsetLines.Count - 1; l++)
                {
                    Point2D corner = default(Point2D);
                    double ipos;
                    double nextIpos;
                    bool intersects = offsetLines[l].LineIntersectionAtAny(offsetLines[l + 1], out corner, out ipos, out nextIpos, 0.001);
                    if (intersects)
                    {
                        polygon.profile.Add(corner);
                    }
                    else
                    {
                        polygon.profile.Add(offsetLines[l].EndPoint);
                    }
                }
                polygon.profile.Add(offsetLines[offsetLines.Count - 1].EndPoint);
            }
            return polygon;
        }

        /// <summary>
        /// Works like the overload that takes ShrinkCls entries, but every edge uses the same
        /// distance, and both modes pass 1e-7 as the intersection tolerance.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Polygon Shrink(double distance, bool closed)
        {
            // The tolerance passed to LineIntersectionAtAny for every corner in both modes.
            double ptIN = 1E-07;
            Polygon polygon;
            if (closed)
            {
                if (distance < 0.0)
                {
                    polygon = this.GetAntiClockWise();
                }
                else
                {
                    polygon = this.GetClockWise();
                }
                List<Line2D> offsetLines = new List<Line2D>();
                for (int i = 0; i < polygon.profile.Count; i++)
                {
                    Line2D edge = new Line2D(polygon.profile[i], polygon.profile[(i + 1) % polygon.profile.Count]);
                    Point2D perpPoint = edge.PerpendicularPointEx(0.0, distance, true);
                    edge.Move(perpPoint - edge.StartPoint);
                    offsetLines.Add(edge);
                }
                polygon.profile.Clear();
                for (int j = 0; j < offsetLines.Count; j++)
                {
                    Point2D corner = default(Point2D);
                    double ipos;
                    double nextIpos;
                    if (offsetLines[j].LineIntersectionAtAny(offsetLines[(j + 1) % offsetLines.Count], out corner, out ipos, out nextIpos, ptIN))
                    {
                        polygon.profile.Add(corner);
                    }
                    else
                    {
                        polygon.profile.Add(offsetLines[j].EndPoint);
                    }
                }
            }
            else
            {
                polygon = new Polygon();
                polygon.profile.AddRange(this.profile);
                List<Line2D> offsetLines = new List<Line2D>();
                for (int k = 0; k < polygon.profile.Count - 1; k++)
                {
                    Line2D edge = new Line2D(polygon.profile[k], polygon.profile[k + 1]);
                    // In open mode the last argument follows the sign of distance, whereas the
                    // other overload always passes true.
                    Point2D perpPoint = edge.PerpendicularPointEx(0.0, distance, distance > 0.0);
                    edge.Move(perpPoint - edge.StartPoint);
                    offsetLines.Add(edge);
                }
                polygon.profile.Clear();
                polygon.profile.Add(offsetLines[0].StartPoint);
                for (int l = 0; l < offsetLines.Count - 1; l++)
                {
                    Point2D corner = default(Point2D);
                    double ipos;
                    double nextIpos;
                    bool intersects = offsetLines[l].LineIntersectionAtAny(offsetLines[l + 1], out corner, out ipos, out nextIpos, ptIN);
                    if (intersects)
                    {
                        polygon.profile.Add(corner);
                    }
                    else
                    {
                        polygon.profile.Add(offsetLines[l].EndPoint);
                    }
                }
                polygon.profile.Add(offsetLines[offsetLines.Count - 1].EndPoint);
            }
            return polygon;
        }
        /// <summary>
        /// Translates every vertex by vec and marks the area dirty.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Move(Point2D vec)
        {
            for (int i = 0; i < this.profile.Count; i++)
            {
                this.profile[i] += vec;
            }
            this.areaDirty = true;
        }

        /// <summary>
        /// Discards the success flag. On failure the returned point is (0,0), which the caller
        /// cannot tell apart from a real interior point at the origin.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Point2D GetInternalPoint()
        {
            bool b;
            return this.GetInternalPoint(out b);
        }

        /// <summary>
        /// Looks for a point inside the ring along a horizontal scan line at the bounding box's
        /// middle y, extended 100 units past the box on each side. Each crossing is recorded as a
        /// parameter along that line. After sorting, the midpoint between each pair of neighbouring
        /// crossings is tested and the first that is IN is returned. For the square (0,0) to
        /// (10,10) the line runs from (-100,5) to (110,5), the crossings fall at x = 0 and x = 10,
        /// and the midpoint (5,5) is IN.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Point2D GetInternalPoint(out bool success)
        {
            // Tolerance for skipping horizontal edges and for accepting parameters just outside 0
            // to 1, so that hits at edge endpoints are counted.
            double pt = 1E-09;
            Point2D min = default(Point2D);
            Point2D max = default(Point2D);
            this.GetBoundBox(ref min, ref max);
            Point2D pt2 = min.midPoint(max);
            Line2D line2D = new Line2D(new Point2D(min.x - 100.0, pt2.y), new Point2D(max.x + 100.0, pt2.y));
            List<double> crossings = new List<double>();
            double edgeIpos = 0.0;
            double scanIpos = 0.0;
            for (int i = 0; i < this.profile.Count; i++)
            {
                Line2D edge = new Line2D(this.profile[i], this.profile[(i + 1) % this.profile.Count]);
                Point2D item = new Point2D(0.0, 0.0);
                // Horizontal edges are skipped because they are parallel to the scan line.
                if (Math.Abs(edge.StartPoint.y - edge.EndPoint.y) > pt)
                {
                    edge.LineIntersection(line2D, out item, out edgeIpos, out scanIpos, false);
                    if (edgeIpos >= 0.0 - pt && edgeIpos <= 1.0 + pt && scanIpos >= 0.0 - pt && scanIpos <= 1.0 + pt)
                    {
                        double crossingIpos = line2D.GetIpos(item);
                        bool duplicate = false;
                        for (int j = 0; j < crossings.Count; j++)
                        {
                            // Crossings within 1e-7 are merged, so a vertex shared by two edges
                            // counts once.
                            if (Math.Abs(crossings[j] - crossingIpos) < 1E-07)
                            {
                                duplicate = true;
                                break;
                            }
                        }
                        if (!duplicate)
                        {
                            crossings.Add(crossingIpos);
                        }
                    }
                }
            }
            // With fewer than two distinct crossings there is no span to sample, so the result is
            // (0,0) with success false.
            if (crossings.Count < 2)
            {
                success = false;
                return new Point2D(0.0, 0.0);
            }
            // Crossings are sorted by ascending position along the scan line so that neighbouring
            // entries bound the spans.
            DoubleComparer comparer = new DoubleComparer
            {
                Ascend = true
            };
            crossings.Sort(comparer);
            success = true;
            for (int l = 0; l < crossings.Count - 1; l++)
            {
                double u = (crossings[l] + crossings[l + 1]) / 2.0;
                Point2D point2D = line2D.GetPoint(u);
                if (this.ContainTest(point2D) == PolygonContainSts.IN)
                {
                    return point2D;
                }
            }
            // When no midpoint tests IN, the midpoint of the outermost crossings is returned and
            // success stays true.
            double u2 = (crossings[0] + crossings[crossings.Count - 1]) / 2.0;
            return line2D.GetPoint(u2);
        }

        /// <summary>
        /// Uses Point2D.Equal without a tolerance argument, so only that overload's own comparison
        /// applies.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsPointExist(Point2D pt)
        {
            for (int i = 0; i < this.profile.Count; i++)
            {
                if (this.profile[i].Equal(pt))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True when pt lies within tol of the line through some edge and its parameter along that
        /// edge is strictly between 1e-4 and 0.9999. Points at or next to a vertex are therefore
        /// not counted, which lets IsSelfTouching test each vertex against all edges, including the
        /// two edges that end at it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsTouching(Point2D pt, double tol)
        {
            for (int i = 0; i < this.profile.Count; i++)
            {
                Line2D line2D = new Line2D(this.profile[i], this.profile[(i + 1) % this.profile.Count]);
                if (Math.Abs(line2D.PerpendicularDist(pt)) < tol)
                {
                    double ipos = line2D.GetIpos(pt);
                    if (ipos > 0.0001 && ipos < 0.9999)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Lifts each vertex to 3D, transforms the list in place with TransFormPts2D, and rebuilds
        /// the profile from the results in the same order. The area is marked dirty because the
        /// transform can change it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ApplyMatrix(sdMatrix mat)
        {
            Point3DList point3DList = new Point3DList();
            for (int i = 0; i < this.profile.Count; i++)
            {
                point3DList.Add(this.profile[i].To3D);
            }
            mat.TransFormPts2D(point3DList, point3DList.Count);
            this.profile.Clear();
            for (int j = 0; j < point3DList.Count; j++)
            {
                this.profile.Add(point3DList[j].To2D);
            }
            this.areaDirty = true;
        }

        /// <summary>
        /// Works on a copy: the copy's bounding box midpoint is moved to the origin and the copy is
        /// scaled by 100 divided by the box Length. PolygonWinding then runs a one-polygon union
        /// with simplify true. The resulting polygons are still in that normalized frame, so each
        /// one is mapped back by the inverse matrix. This polygon is never modified.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Polygons SubdivideIntersectedPolygon()
        {
            Polygons polygons = new Polygons();
            Polygon copy = new Polygon();
            copy.profile.AddRange(this.profile);
            copy.Explore = this.Explore;
            polygons.Add(copy);
            sdMatrix sdMatrix = new sdMatrix();
            sdMatrix.SetIdentity();
            Point2D min = default(Point2D);
            Point2D max = default(Point2D);
            // The min and max corners of the copy's 2D bounding box become the two points of an
            // sdBox, which supplies the midpoint and Length used for normalizing.
            polygons[0].GetBoundBox(ref min, ref max);
            Point3DList point3DList = new Point3DList();
            point3DList.Add(min.To3D);
            point3DList.Add(max.To3D);
            sdBox sdBox = new sdBox();
            sdBox.SetBoundingBox(point3DList, 2);
            Point3D point3D = sdBox.MidPoint();
            sdMatrix.Translate(-point3D.x, -point3D.y, -point3D.z);
            double targetSize = 100.0;
            double s = targetSize / sdBox.Length;
            sdMatrix.Scale(s, s, s, new Point3D(0.0, 0.0, 0.0));
            polygons[0].ApplyMatrix(sdMatrix);
            PolygonWinding polygonWinding = new PolygonWinding();
            Polygons subdivided = polygonWinding.Execute(polygons, BooleanOperateType.Union, true);
            sdMatrix inverse = sdMatrix.Inverse();
            for (int i = 0; i < subdivided.Count; i++)
            {
                subdivided[i].ApplyMatrix(inverse);
            }
            return subdivided;
        }

        /// <summary>
        /// This polygon is the first input and poly the second, with simplify false. This polygon
        /// itself is added, not a copy.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Polygons Intersect(Polygon poly)
        {
            Polygons polygons = new Polygons();
            polygons.Add(this);
            polygons.Add(poly);
            return new PolygonWinding().Execute(polygons, BooleanOperateType.Intersect, false);
        }

        /// <summary>
        /// The operand order matters for subtraction: this polygon is first and poly second.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Polygons Subtract(Polygon poly)
        {
            Polygons polygons = new Polygons();
            polygons.Add(this);
            polygons.Add(poly);
            return new PolygonWinding().Execute(polygons, BooleanOperateType.Subtract, false);
        }

        /// <summary>
        /// Writes "pline" and then one "x,y" line per vertex, using the current culture's number
        /// format. Each line already ends with "\n" before WriteLine adds its own line terminator,
        /// so the point lines are separated by blank lines.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void SaveToFile(string fileName)
        {
            StreamWriter streamWriter = new StreamWriter(fileName);
            streamWriter.WriteLine("pline");
            for (int i = 0; i < this.profile.Count; i++)
            {
                string[] array = new string[5];
                array[0] = "";
                double coordinate = this.profile[i].x;
                array[1] = coordinate.ToString();
                array[2] = ",";
                coordinate = this.profile[i].y;
                array[3] = coordinate.ToString();
                array[4] = "\n";
                streamWriter.WriteLine(string.Concat(array));
            }
            streamWriter.Close();
        }

        /// <summary>
        /// With a null poly this polygon is unioned with itself alone and simplify is true. With
        /// two polygons simplify is false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Polygons Union(Polygon poly)
        {
            bool simplify = true;
            Polygons polygons = new Polygons();
            polygons.Add(this);
            if (poly != null)
            {
                simplify = false;
                polygons.Add(poly);
            }
            return new PolygonWinding().Execute(polygons, BooleanOperateType.Union, simplify);
        }

        /// <summary>
        /// Delegates to WallPolygonBuilder.MergePolygons with the polygons and the lines.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Polygons Break(Polygons polys, List<Line2D> lns)
        {
            PolygonBuilding.WallPolygonBuilder polygonBreaker = new PolygonBuilding.WallPolygonBuilder();
            return polygonBreaker.MergePolygons(polys, lns);
        }

        /// <summary>
        /// True when both rings have the same number of points and every vertex of this one lies
        /// within 1e-5 of some vertex of poly. Each vertex is looked up on its own, so the starting
        /// point and the direction of the rings do not matter.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsEqual(Polygon poly)
        {
            if (poly.profile.Count != this.profile.Count)
            {
                return false;
            }
            for (int i = 0; i < this.profile.Count; i++)
            {
                if (!poly.IsTouch(this.profile[i]))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Vertex match with a default tolerance of 1e-5.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsTouch(Point2D pt)
        {
            return this.IsTouch(pt, 1E-05);
        }

        /// <summary>
        /// Compares pt only with the vertices, not with points along the edges.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsTouch(Point2D pt, double tol)
        {
            for (int i = 0; i < this.profile.Count; i++)
            {
                if (this.profile[i].Equal(pt, tol))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Only poly's vertices are tested against this polygon. The result is true when any of
        /// them is IN, or TOUCH when touch is set.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsOverlap(Polygon poly, bool touch)
        {
            int count = poly.profile.Count;
            for (int i = 0; i < count; i++)
            {
                PolygonContainSts polygonContainSts = this.InsidePolygon(poly.profile[i]);
                if (polygonContainSts == PolygonContainSts.IN || (touch && polygonContainSts == PolygonContainSts.TOUCH))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The same test as above with tol passed to InsidePolygon as the boundary tolerance.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsOverlap(Polygon poly, bool touch, double tol)
        {
            int count = poly.profile.Count;
            for (int i = 0; i < count; i++)
            {
                PolygonContainSts polygonContainSts = this.InsidePolygon(poly.profile[i], tol);
                if (polygonContainSts == PolygonContainSts.IN || (touch && polygonContainSts == PolygonContainSts.TOUCH))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Both IN and TOUCH count as overlap.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsOverlap(Polygon poly)
        {
            int count = poly.profile.Count;
            for (int i = 0; i < count; i++)
            {
                PolygonContainSts polygonContainSts = this.InsidePolygon(poly.profile[i]);
                if (polygonContainSts == PolygonContainSts.IN || polygonContainSts == PolygonContainSts.TOUCH)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True when any vertex of poly coincides with a vertex of this polygon within 1e-5.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsTouch(Polygon poly)
        {
            for (int i = 0; i < poly.profile.Count; i++)
            {
                if (this.IsTouch(poly.profile[i]))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// InsidePolygon with its default boundary tolerance of 1e-6.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public PolygonContainSts ContainTest(Point2D pt)
        {
            return this.InsidePolygon(pt);
        }

        /// <summary>
        /// Tests every edge of this polygon against every edge of poly. A pair counts only when
        /// both segment parameters lie in [tol, 1 - tol], so meetings at or near the edge ends are
        /// ignored. With tol 0.01, two edges crossing at their midpoints (0.5, 0.5) count, while a
        /// T-junction at parameter 0 of one edge does not.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsIntersected(Polygon poly, double tol)
        {
            double t = 0.0;
            double t2 = 0.0;
            bool intersected = false;
            Point2D item = new Point2D(0.0, 0.0);
            for (int i = 0; i < this.profile.Count; i++)
            {
                Line2D line2D = new Line2D(this.profile[i], this.profile[(i + 1) % this.profile.Count]);
                for (int j = 0; j < poly.profile.Count; j++)
                {
                    Line2D otherEdge = new Line2D(poly.profile[j], poly.profile[(j + 1) % poly.profile.Count]);
                    line2D.LineIntersection(otherEdge, out item, out t, out t2, true);
                    if (t >= tol && t <= 1.0 - tol && t2 >= tol && t2 <= 1.0 - tol)
                    {
                        intersected = true;
                        break;
                    }
                }
                if (intersected)
                {
                    break;
                }
            }
            if (intersected)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// A default tolerance of 1e-6.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsIntersected(Line2D temp)
        {
            return this.IsIntersected(temp, 1E-06);
        }

        /// <summary>
        /// The same interior-only rule as the polygon overload, but with strict inequalities, and
        /// each edge of the ring is tested against the single line temp.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsIntersected(Line2D temp, double tol)
        {
            double t = 0.0;
            double t2 = 0.0;
            bool intersected = false;
            Point2D item = new Point2D(0.0, 0.0);
            for (int i = 0; i < this.profile.Count; i++)
            {
                Line2D line2D = new Line2D(this.profile[i], this.profile[(i + 1) % this.profile.Count]);
                line2D.LineIntersection(temp, out item, out t, out t2, true);
                if (t > tol && t < 1.0 - tol && t2 > tol && t2 < 1.0 - tol)
                {
                    intersected = true;
                    break;
                }
                if (intersected)
                {
                    break;
                }
            }
            if (intersected)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// True when any vertex lies on the interior of some edge within tol. IsTouching excludes
        /// the parameter ranges near the vertices.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsSelfTouching(double tol)
        {
            for (int i = 0; i < this.profile.Count; i++)
            {
                if (this.IsTouching(this.profile[i], tol))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Tests each edge against every later edge with Line3D.Intersection. The first condition
        /// flags a proper crossing inside both edges, and the second flags one edge's end touching
        /// the other edge's interior. Neighbouring edges meet only at a shared end, at t = 1 and t2
        /// = 0, or at t = 0 and t2 = 1 for the last and first edges, and 1 lies above the 1 - 1e-10
        /// bound, so both conditions fail for them.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsSelfIntersected()
        {
            double t;
            double t2;
            bool intersected = false;
            Point3D vst = new Point3D(0.0, 0.0, 0.0);
            double ptIN = 1E-10;
            for (int i = 0; i < this.profile.Count; i++)
            {
                Line3D line3D = new Line3D(this.profile[i], this.profile[(i + 1) % this.profile.Count]);
                for (int j = i + 1; j < this.profile.Count; j++)
                {
                    if (i != j)
                    {
                        Line3D otherEdge = new Line3D(this.profile[j], this.profile[(j + 1) % this.profile.Count]);
                        line3D.Intersection(otherEdge, ref vst, out t, out t2);
                        if (t > 1E-06 && t < 0.99999 && t2 > 1E-06 && t2 < 0.99999)
                        {
                            intersected = true;
                            break;
                        }
                        if ((t >= -ptIN && t <= 1.0 - ptIN && t2 > 1E-06 && t2 < 0.99999) || (t2 >= -ptIN && t2 <= 1.0 - ptIN && t > 1E-06 && t < 0.99999))
                        {
                            intersected = true;
                            break;
                        }
                    }
                }
                if (intersected)
                {
                    break;
                }
            }
            if (intersected)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns a new polygon whose vertices are in the order that IsClockwise reports as true,
        /// reversing when needed. This polygon is not changed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Polygon GetClockWise()
        {
            Polygon polygon = new Polygon();
            if (this.IsClockwise())
            {
                for (int i = 0; i < this.profile.Count; i++)
                {
                    polygon.profile.Add(this.profile[i]);
                }
            }
            else
            {
                for (int j = this.profile.Count - 1; j >= 0; j--)
                {
                    polygon.profile.Add(this.profile[j]);
                }
            }
            return polygon;
        }

        /// <summary>
        /// Returns a new polygon in the order for which IsClockwise is false, reversing when
        /// needed. This polygon is not changed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Polygon GetAntiClockWise()
        {
            Polygon polygon = new Polygon();
            if (!this.IsClockwise())
            {
                for (int i = 0; i < this.profile.Count; i++)
                {
                    polygon.profile.Add(this.profile[i]);
                }
            }
            else
            {
                for (int j = this.profile.Count - 1; j >= 0; j--)
                {
                    polygon.profile.Add(this.profile[j]);
                }
            }
            return polygon;
        }

        /// <summary>
        /// Uses a boundary tolerance of 1e-6.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public PolygonContainSts IsContain(Polygon poly)
        {
            return this.IsContain(poly, 1E-06);
        }
        /// <summary>
        /// Samples poly's interior with the triangle centroids from GetInternalPts. Centroids that
        /// coincide with a vertex of this polygon are skipped, and a centroid that is TOUCH counts
        /// as inside. The result is OUT as soon as any sample is OUT, and IN otherwise, including
        /// when poly yields no triangles, so only IN or OUT is ever returned.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public PolygonContainSts IsContain(Polygon poly, double tol)
        {
            List<Point2D> internalPts = poly.GetInternalPts();
            int count = internalPts.Count;
            for (int i = 0; i < count; i++)
            {
                if (!this.IsTouch(internalPts[i]))
                {
                    PolygonContainSts polygonContainSts = this.InsidePolygon(internalPts[i], tol);
                    if (polygonContainSts == PolygonContainSts.OUT)
                    {
                        return polygonContainSts;
                    }
                }
            }
            return PolygonContainSts.IN;
        }

        /// <summary>
        /// Tests a single interior point of poly. The success flag is ignored, so a failed search
        /// tests (0,0), and TOUCH is reported as IN.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public PolygonContainSts IsContainInternalPt(Polygon poly)
        {
            bool b;
            PolygonContainSts polygonContainSts = this.InsidePolygon(poly.GetInternalPoint(out b));
            if (polygonContainSts == PolygonContainSts.OUT)
            {
                return polygonContainSts;
            }
            return PolygonContainSts.IN;
        }

        /// <summary>
        /// Folds TOUCH into IN, so only OUT and IN are returned.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public PolygonContainSts IsContainInternalPt(Point2D pt)
        {
            PolygonContainSts polygonContainSts = this.InsidePolygon(pt);
            if (polygonContainSts == PolygonContainSts.OUT)
            {
                return polygonContainSts;
            }
            return PolygonContainSts.IN;
        }

        /// <summary>
        /// OUT as soon as any vertex of poly is OUT. When every vertex is only TOUCH, for example a
        /// polygon whose corners all lie on this one's boundary, the vertices cannot decide, so one
        /// interior point of poly settles the result.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public PolygonContainSts IsAllPointIn(Polygon poly)
        {
            int touchCount = 0;
            for (int i = 0; i < poly.profile.Count; i++)
            {
                PolygonContainSts polygonContainSts = this.InsidePolygon(poly.profile[i]);
                if (polygonContainSts == PolygonContainSts.OUT)
                {
                    return polygonContainSts;
                }
                if (polygonContainSts == PolygonContainSts.TOUCH)
                {
                    touchCount++;
                }
            }
            if (touchCount == poly.profile.Count)
            {
                return this.IsContainInternalPt(poly);
            }
            return PolygonContainSts.IN;
        }

        /// <summary>
        /// Writes the same "pline" text format as SaveToFile, but is public.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Write(string filename)
        {
            StreamWriter streamWriter = new StreamWriter(filename);
            streamWriter.WriteLine("pline");
            for (int i = 0; i < this.profile.Count; i++)
            {
                string[] array = new string[5];
                array[0] = "";
                double coordinate = this.profile[i].x;
                array[1] = coordinate.ToString();
                array[2] = ",";
                coordinate = this.profile[i].y;
                array[3] = coordinate.ToString();
                array[4] = "\n";
                streamWriter.WriteLine(string.Concat(array));
            }
            streamWriter.Close();
        }

        /// <summary>
        /// Repeatedly removes the middle vertex of any three consecutive points whose two edge
        /// vectors give GetAngleBetween2Vec below tol. Vertices within 0.001 of a point in
        /// ignorePts are kept. After each removal the scan restarts from the start of the ring, and
        /// the loop ends after a full pass that removes nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveStraightRedundantPts(double tol, Point2DList ignorePts)
        {
            bool removed = true;
            while (removed)
            {
                removed = false;
                for (int i = 0; i < this.profile.Count; i++)
                {
                    Point2D vec = this.profile[(i + 1) % this.profile.Count] - this.profile[i];
                    Point2D vec2 = this.profile[(i + 2) % this.profile.Count] - this.profile[(i + 1) % this.profile.Count];
                    double angleBetween2Vec = sdMath.GetAngleBetween2Vec(vec, vec2);
                    if (angleBetween2Vec < tol)
                    {
                        if (ignorePts != null && ignorePts.ContainsValue(this.profile[(i + 1) % this.profile.Count], 0.001))
                        {
                            // A protected vertex is skipped without setting removed, so it never
                            // forces another pass.
                            continue;
                        }
                        this.profile.RemoveAt((i + 1) % this.profile.Count);
                        removed = true;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Defaults: tol 0.01 and no protected points.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveStraightRedundantPts()
        {
            this.RemoveStraightRedundantPts(0.01, null);
        }

        /// <summary>
        /// A default tolerance of 1e-4.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveZeroLenEdge()
        {
            this.RemoveZeroLenEdge(0.0001);
        }

        /// <summary>
        /// Keeps the first point and then each point that is not within tol of the last point kept,
        /// so runs of near-equal neighbours collapse to their first member. For (0,0), (0,0.00005),
        /// (1,0) with tol 1e-4 this leaves (0,0), (1,0). The last point is compared only with its
        /// predecessor, not with the first point.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveZeroLenEdge(double tol)
        {
            List<Point2D> list = new List<Point2D>(this.profile);
            this.profile.Clear();
            this.profile.Add(list[0]);
            for (int i = 1; i < list.Count; i++)
            {
                if (!this.profile[this.profile.Count - 1].Equal(list[i], tol))
                {
                    this.profile.Add(list[i]);
                }
            }
        }

        /// <summary>
        /// The default boundary tolerance of 1e-6 for InsidePolygon.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public PolygonContainSts InsidePolygon(Point2D testPoint)
        {
            double ptIN = 1E-06;
            return this.InsidePolygon(testPoint, ptIN);
        }

        /// <summary>
        /// Collects the points where the ring meets the vertical line x = testPoint.x, sorts them
        /// by y and treats each consecutive pair as a span inside the polygon. julat is the margin
        /// that separates IN from TOUCH at a span's ends.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public PolygonContainSts InsidePolygon(Point2D testPoint, double julat)
        {
            if (this.profile.Count < 3)
            {
                return PolygonContainSts.IN;
            }
            int pointCount = this.profile.Count;

            // The crossing buffer is sized at 4 per vertex with a minimum of 100. A vertical-edge
            // step can add up to 4 entries, so a smaller buffer could overflow on polygons made
            // mostly of vertical edges.
            Point2D[] array = new Point2D[Math.Max(100, pointCount * 4)];
            int count = 0;
            // The ray direction (0,10) points straight up. Its inverse is straight down, so
            // tangency is tested along the scan line itself.
            Point2D point2D = new Point2D(0.0, 10.0);
            // For 4 points the loop handles only edge (1,2), and the three calls below handle
            // (2,3), (3,0) and (0,1). For 3 points the loop does not run at all.
            int i = 1;
            // The main loop covers edges whose four-point window does not wrap. The three explicit
            // calls below close the ring, and together they visit every edge exactly once. This
            // needs at least 3 points.
            while (i < pointCount - 2)
            {
                Polygon.ClassifyEdgeCrossings(array, ref count, testPoint, this.profile[i - 1], this.profile[i], this.profile[i + 1], this.profile[i + 2], point2D);
                // -100 is the value ClassifyEdgeCrossings writes when the test point is on the
                // boundary. It is checked after each call because the next call would write at
                // that negative index.
                if (count == -100)
                {
                    return PolygonContainSts.TOUCH;
                }
                i++;
            }
            Polygon.ClassifyEdgeCrossings(array, ref count, testPoint, this.profile[i - 1], this.profile[i], this.profile[i + 1], this.profile[0], point2D);
            i++;
            if (count == -100)
            {
                return PolygonContainSts.TOUCH;
            }
            Polygon.ClassifyEdgeCrossings(array, ref count, testPoint, this.profile[i - 1], this.profile[i], this.profile[0], this.profile[1], point2D);
            i++;
            if (count == -100)
            {
                return PolygonContainSts.TOUCH;
            }
            Polygon.ClassifyEdgeCrossings(array, ref count, testPoint, this.profile[i - 1], this.profile[0], this.profile[1], this.profile[2], point2D);
            i++;
            if (count == -100)
            {
                return PolygonContainSts.TOUCH;
            }
            int pass = 1;
            Point2D item = new Point2D(0.0, 0.0);
            // A bubble sort by y, repeated count-1 times, so the crossings pair up as (enter,
            // exit) along the scan line.
            while (pass < count)
            {
                for (int j = 0; j < count - 1; j++)
                {
                    if (array[j].y > array[j + 1].y)
                    {
                        item = array[j];
                        array[j] = array[j + 1];
                        array[j + 1] = item;
                    }
                }
                pass++;
            }
            if (count == -100)
            {
                return PolygonContainSts.TOUCH;
            }
            // Fewer than two crossings means the vertical line misses the interior, so the point
            // is outside.
            if (count < 2)
            {
                return PolygonContainSts.OUT;
            }
            // Consecutive sorted crossings form inside spans. A point strictly within a span, with
            // julat margin, is IN, and a point within julat of a span end is TOUCH. An odd count
            // would read past the last valid entry.
            for (i = 0; i < count; i += 2)
            {
                // For the square (0,0), (10,0), (10,10), (0,10) and the point (5,5), the bottom
                // and top edges give crossings at y = 0 and y = 10, so 5 lies strictly inside the
                // span and the result is IN. The point (5,10) is within julat of 10, so it is
                // TOUCH.
                if (testPoint.y > array[i].y + julat && testPoint.y < array[i + 1].y - julat)
                {
                    return PolygonContainSts.IN;
                }
                if (Math.Abs(testPoint.y - array[i].y) < julat || Math.Abs(testPoint.y - array[i + 1].y) < julat)
                {
                    return PolygonContainSts.TOUCH;
                }
            }
            return PolygonContainSts.OUT;
        }

        /// <summary>
        /// Returns the pieces of ln that lie outside the polygon. Crossings are parameters along
        /// ln, merged within 1e-9. The values 0 and 1 are added and everything is sorted, then
        /// pairs are taken: (0, c1), (c2, c3) and so on. For a line from (-5,5) to (15,5) across
        /// the square (0,0) to (10,10), the crossings 0.25 and 0.75 give the pieces (-5,5)-(0,5)
        /// and (10,5)-(15,5).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<Line2D> Subtract(Line2D ln)
        {
            List<Line2D> list = new List<Line2D>();
            List<Line2D> edges = new List<Line2D>();
            for (int i = 0; i < this.profile.Count; i++)
            {
                edges.Add(new Line2D(this.profile[i], this.profile[(i + 1) % this.profile.Count]));
            }
            Point2D item = new Point2D(0.0, 0.0);
            List<double> crossings = new List<double>();
            for (int j = 0; j < edges.Count; j++)
            {
                double edgeIpos = 0.0;
                double lineIpos = 0.0;
                if (edges[j].LineIntersection(ln, out item, out edgeIpos, out lineIpos, true) && !this.ContainsNearlyEqual(crossings, lineIpos))
                {
                    crossings.Add(lineIpos);
                }
            }
            // With no crossing, the start point decides. When the start is OUT, the list stays
            // empty and the whole line is returned below. When both ends lie on or in the polygon,
            // nothing is returned.
            if (crossings.Count == 0)
            {
                PolygonContainSts polygonContainSts = this.InsidePolygon(ln.StartPoint);
                if (polygonContainSts == PolygonContainSts.IN)
                {
                    crossings.Add(0.0);
                    crossings.Add(1.0);
                }
                else if (polygonContainSts == PolygonContainSts.TOUCH)
                {
                    polygonContainSts = this.InsidePolygon(ln.EndPoint);
                    if (polygonContainSts != PolygonContainSts.OUT)
                    {
                        return list;
                    }
                }
            }
            else if (crossings.Count == 1)
            {
                PolygonContainSts polygonContainSts = this.InsidePolygon(ln.StartPoint);
                if (polygonContainSts == PolygonContainSts.IN)
                {
                    crossings.Add(0.0);
                }
                else if (polygonContainSts == PolygonContainSts.OUT)
                {
                    crossings.Add(1.0);
                }
                else
                {
                    polygonContainSts = this.InsidePolygon(ln.EndPoint);
                    if (polygonContainSts == PolygonContainSts.OUT)
                    {
                        list.Add(ln);
                        return list;
                    }
                    return list;
                }
            }
            if (crossings.Count == 0)
            {
                list.Add(ln);
                return list;
            }
            DoubleComparer comparer = new DoubleComparer
            {
                Ascend = true
            };
            crossings.Insert(0, 0.0);
            crossings.Add(1.0);
            crossings.Sort(comparer);
            for (int k = 0; k < crossings.Count; k += 2)
            {
                list.Add(new Line2D(ln.GetPoint(crossings[k]), ln.GetPoint(crossings[k + 1])));
            }
            return list;
        }

        /// <summary>
        /// Returns the pieces of ln that lie inside the polygon, found as in Subtract(Line2D), but
        /// the sorted crossings are paired without adding 0 and 1. For the line from (-5,5) to
        /// (15,5) over the square (0,0) to (10,10), the crossings 0.25 and 0.75 give the single
        /// piece (0,5)-(10,5).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<Line2D> Intersect(Line2D ln)
        {
            List<Line2D> list = new List<Line2D>();
            List<Line2D> edges = new List<Line2D>();
            for (int i = 0; i < this.profile.Count; i++)
            {
                edges.Add(new Line2D(this.profile[i], this.profile[(i + 1) % this.profile.Count]));
            }
            Point2D item = new Point2D(0.0, 0.0);
            List<double> crossings = new List<double>();
            for (int j = 0; j < edges.Count; j++)
            {
                double edgeIpos = 0.0;
                double lineIpos = 0.0;
                if (edges[j].LineIntersection(ln, out item, out edgeIpos, out lineIpos, true) && !this.ContainsNearlyEqual(crossings, lineIpos))
                {
                    crossings.Add(lineIpos);
                }
            }
            // With no crossing, a start that is IN gives the whole line as one piece (0 to 1), and
            // a start that is OUT gives nothing.
            if (crossings.Count == 0)
            {
                PolygonContainSts polygonContainSts = this.InsidePolygon(ln.StartPoint);
                if (polygonContainSts == PolygonContainSts.IN)
                {
                    crossings.Add(0.0);
                    crossings.Add(1.0);
                }
                else if (polygonContainSts == PolygonContainSts.TOUCH)
                {
                    polygonContainSts = this.InsidePolygon(ln.EndPoint);
                    if (polygonContainSts != PolygonContainSts.OUT)
                    {
                        return list;
                    }
                }
                else
                {
                    return list;
                }
            }
            else if (crossings.Count == 1)
            {
                PolygonContainSts polygonContainSts = this.InsidePolygon(ln.StartPoint);
                if (polygonContainSts == PolygonContainSts.IN)
                {
                    crossings.Add(0.0);
                }
                else
                {
                    if (polygonContainSts == PolygonContainSts.OUT)
                    {
                        return list;
                    }
                    polygonContainSts = this.InsidePolygon(ln.EndPoint);
                    if (polygonContainSts != PolygonContainSts.OUT)
                    {
                        list.Add(ln);
                    }
                    return list;
                }
            }
            if (crossings.Count == 0)
            {
                list.Add(ln);
                return list;
            }
            // An odd number of crossings cannot be paired into spans, so nothing is returned.
            if (crossings.Count % 2 != 0)
            {
                return list;
            }
            DoubleComparer comparer = new DoubleComparer
            {
                Ascend = true
            };
            crossings.Sort(comparer);
            for (int k = 0; k < crossings.Count; k += 2)
            {
                list.Add(new Line2D(ln.GetPoint(crossings[k]), ln.GetPoint(crossings[k + 1])));
            }
            return list;
        }

        /// <summary>
        /// Each vertex becomes a Point3D at height z, in the same order.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Point3DList Convert2Point3Ds(double z)
        {
            Point3DList point3DList = new Point3DList();
            for (int i = 0; i < this.profile.Count; i++)
            {
                point3DList.Add(new Point3D(this.profile[i], z));
            }
            return point3DList;
        }

        /// <summary>
        /// Each vertex is converted with the Point3D constructor that takes a Point2D.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Point3DList Convert2Point3Ds()
        {
            Point3DList point3DList = new Point3DList();
            for (int i = 0; i < this.profile.Count; i++)
            {
                point3DList.Add(new Point3D(this.profile[i]));
            }
            return point3DList;
        }

        /// <summary>
        /// Used to merge crossing parameters that differ by less than 1e-9, so an intersection at a
        /// vertex shared by two edges counts once.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ContainsNearlyEqual(List<double> values, double value)
        {
            for (int i = 0; i < values.Count; i++)
            {
                if (Math.Abs(value - values[i]) < 1E-09)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True when a is below b or within tol of it. For example, a = 1.000000001, b = 1 and tol
        /// = 1e-8 gives true.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool IsLessOrNearlyEqual(double a, double b, double tol)
        {
            if (a < b || Math.Abs(a - b) < tol)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// True only when GetTopNormal, with +Z as the reference, returns a normal that
        /// Point3D.Equal matches to (0,0,1). Any other normal, including (0,0,-1), gives false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsClockwise()
        {
            if (this.GetTopNormal(new Point3D(0.0, 0.0, 1.0)).Equal(new Point3D(0.0, 0.0, 1.0)))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Every edge that LineIntersectionAtAny reports as meeting line, with a tolerance of 0.01,
        /// adds its point. Points are not merged, so a line through a vertex can report it once for
        /// each edge that ends there.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<Point2D> GetIntersectionPts(Line2D line)
        {
            List<Point2D> list = new List<Point2D>();
            Point2D item = new Point2D(0.0, 0.0);
            for (int i = 0; i < this.profile.Count; i++)
            {
                Line2D line2D = new Line2D(this.profile[i], this.profile[(i + 1) % this.profile.Count]);
                double lineIpos;
                double edgeIpos;
                if (line.LineIntersectionAtAny(line2D, out item, out lineIpos, out edgeIpos, 0.01))
                {
                    list.Add(item);
                }
            }
            return list;
        }

        /// <summary>
        /// Needs at least one vertex, because it starts from profile[0], which throws on an empty
        /// list. The else-if is enough because min never exceeds max, so a value above max cannot
        /// also be below min.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public sdBox GetBoundBox()
        {
            sdBox box = new sdBox();
            box.min = this.profile[0].To3D;
            box.max = this.profile[0].To3D;
            for (int i = 1; i < this.profile.Count; i++)
            {
                Point2D point2D = this.profile[i];
                if (box.max.x < point2D.x)
                {
                    box.max.x = point2D.x;
                }
                else if (box.min.x > point2D.x)
                {
                    box.min.x = point2D.x;
                }
                if (box.max.y < point2D.y)
                {
                    box.max.y = point2D.y;
                }
                else if (box.min.y > point2D.y)
                {
                    box.min.y = point2D.y;
                }
            }
            return box;
        }

        /// <summary>
        /// The same scan as GetBoundBox, writing the corners into min and max. It also needs a
        /// non-empty profile.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GetBoundBox(ref Point2D min, ref Point2D max)
        {
            min = this.profile[0];
            max = this.profile[0];
            for (int i = 1; i < this.profile.Count; i++)
            {
                Point2D point2D = this.profile[i];
                if (max.x < point2D.x)
                {
                    max.x = point2D.x;
                }
                else if (min.x > point2D.x)
                {
                    min.x = point2D.x;
                }
                if (max.y < point2D.y)
                {
                    max.y = point2D.y;
                }
                else if (min.y > point2D.y)
                {
                    min.y = point2D.y;
                }
            }
        }

        /// <summary>
        /// Transforms the vertices into the frame built from normal, finds a vertex at the top of
        /// the local y range, and computes the unit normal of that vertex with its two neighbours
        /// back in the original frame. At an extreme vertex the turn of the ring has the same sense
        /// as the whole ring, so the sign of this normal shows the winding.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal Point3D GetTopNormal(Point3D normal)
        {
            Point3DList point3DList = new Point3DList();
            sdMatrix sdMatrix = new sdMatrix();
            sdMath.GetMatrixDxf(normal, sdMatrix);
            for (int i = 0; i < this.profile.Count; i++)
            {
                point3DList.Add(new Point3D(this.profile[i]));
            }
            sdMatrix inverse = sdMatrix.Inverse();
            inverse.TransFormPts(point3DList, point3DList.Count);
            // Vertex 0 is the default choice. Another vertex is taken only when it is strictly
            // higher than the best so far, its predecessor is not higher within 1e-8, and its
            // successor is strictly lower. For the square (0,0), (10,0), (10,10), (0,10) in an
            // unchanged frame, vertex 2 fails because its successor is as high as it is, so vertex
            // 3 is chosen: the last vertex of a flat top.
            double topY = point3DList[0].y;
            int topIndex = 0;
            double tol = 1E-08;
            for (int j = 0; j < point3DList.Count; j++)
            {
                if (j == 0)
                {
                    if (point3DList[j].y > topY && this.IsLessOrNearlyEqual(point3DList[point3DList.Count - 1].y, point3DList[j].y, tol) && point3DList[j].y > point3DList[(j + 1) % point3DList.Count].y)
                    {
                        topIndex = j;
                        topY = point3DList[j].y;
                    }
                }
                else if (point3DList[j].y > topY && this.IsLessOrNearlyEqual(point3DList[j - 1].y, point3DList[j].y, tol) && point3DList[j].y > point3DList[(j + 1) % point3DList.Count].y)
                {
                    topIndex = j;
                    topY = point3DList[j].y;
                }
            }
            // The chosen vertex and its neighbours in ring order, wrapping to the last point when
            // the top is vertex 0.
            Point3D[] array = new Point3D[3];
            if (topIndex == 0)
            {
                array[0] = point3DList[point3DList.Count - 1];
                array[1] = point3DList[topIndex];
                array[2] = point3DList[(topIndex + 1) % point3DList.Count];
            }
            else
            {
                array[0] = point3DList[topIndex - 1];
                array[1] = point3DList[topIndex];
                array[2] = point3DList[(topIndex + 1) % point3DList.Count];
            }
            // Maps the three points back with the forward matrix so that the normal is expressed
            // in the caller's coordinates.
            sdMatrix.TransFormPts(array);
            Point3D point3D = sdMath.TriangleUnitNormal(array);
            point3D.Normalize();
            return point3D;
        }

        /// <summary>
        /// True when some edge joins the two end points of edge in either direction, using
        /// Point2D.Equal without a tolerance argument.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool HasEdge(Line2D edge)
        {
            for (int i = 0; i < this.profile.Count; i++)
            {
                if ((this.profile[i].Equal(edge.StartPoint) && this.profile[(i + 1) % this.profile.Count].Equal(edge.EndPoint)) || (this.profile[i].Equal(edge.EndPoint) && this.profile[(i + 1) % this.profile.Count].Equal(edge.StartPoint)))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Keeps x fixed and moves y linearly from start toward end by ratio. With ratio 0.25 from
        /// (0,0) to (4,8) at x = 1, the result is (1,2).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Point2D InterpolateAtX(double ratio, Point2D start, Point2D end, double x)
        {
            Point2D result = new Point2D(0.0, 0.0);
            result.x = x;
            result.y = start.y + (end.y - start.y) * ratio;
            return result;
        }

        /// <summary>
        /// Handles the edge from current to next. It appends to crossings each place where the ring
        /// meets the vertical line through testPoint, advances count, and sets count to -100 when
        /// testPoint is on the boundary. The ratio 1 case, where next lies on the line, is left out
        /// of the plain crossing branch because that vertex becomes current in the next window, so
        /// no vertex is counted twice.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ClassifyEdgeCrossings(Point2D[] crossings, ref int count, Point2D testPoint, Point2D prev, Point2D current, Point2D next, Point2D afterNext, Point2D direction)
        {
            double tolerance = 1E-12;
            // The position of testPoint.x along the edge's x span: 0 at current and 1 at next. A
            // vertical edge gives the value 100.
            double ratio = Polygon.ComputeEdgeRatio(testPoint.x, current.x, next.x);
            double xOffset = Math.Abs(current.x - testPoint.x);
            // The test line passes exactly through vertex current (ratio near 0 and same x). The
            // vertex counts once for each side that the ray or its inverse falls strictly between
            // the two adjacent edges, so a tangent vertex adds 0 or 2 entries and parity is kept.
            if (ratio > -tolerance && ratio < tolerance && xOffset < tolerance)
            {
                Point2D vecPrev = sdMath.Vector2D(prev, current);
                Point2D vecNext = sdMath.Vector2D(next, current);
                int rayBetween = Polygon.IsAngleBetween(vecPrev, vecNext, direction);
                Point2D inverseDirection = direction.Inverse();
                int inverseBetween = Polygon.IsAngleBetween(vecPrev, vecNext, inverseDirection);
                // A ray direction that lies along an adjacent edge is ambiguous (IsAngleBetween
                // returns 2). Such a vertex is skipped here and the vertical-edge branch handles
                // it when that edge is processed.
                if (rayBetween == 2 || inverseBetween == 2)
                {
                    return;
                }
                if (rayBetween == 1)
                {
                    crossings[count++] = current;
                }
                if (inverseBetween == 1)
                {
                    crossings[count++] = current;
                }
                // Neither side straddles the ray, but the point itself coincides with the vertex,
                // so it is reported as on the boundary.
                if (rayBetween != 1 && inverseBetween != 1 && current.Distance(testPoint) < tolerance)
                {
                    count = -100;
                    return;
                }
            }
            else if (ratio == 100.0 && xOffset < tolerance)
            {
                double maxY;
                double minY;
                if (current.y > next.y)
                {
                    maxY = current.y;
                    minY = next.y;
                }
                else
                {
                    maxY = next.y;
                    minY = current.y;
                }
                // The test point lies strictly inside the vertical edge's y-range, so it is on the
                // boundary.
                if (testPoint.y > minY + tolerance && testPoint.y < maxY - tolerance)
                {
                    count = -100;
                    return;
                }
                Point2D vecA = sdMath.Vector2D(prev, current);
                Point2D vecB = sdMath.Vector2D(next, current);
                int rayBetween = Polygon.IsAngleBetween(vecA, vecB, direction);
                Point2D inverseDirection = direction.Inverse();
                int inverseBetween = Polygon.IsAngleBetween(vecA, vecB, inverseDirection);
                if (rayBetween == 1 || inverseBetween == 1)
                {
                    crossings[count++] = current;
                }
                // Both ends of a collinear vertical edge are always recorded. Each end is recorded
                // again when the polygon actually crosses the line there, so after sorting, the
                // pairs of entries bracket the correct inside spans.
                crossings[count++] = current;
                crossings[count++] = next;
                vecA = sdMath.Vector2D(current, next);
                vecB = sdMath.Vector2D(afterNext, next);
                rayBetween = Polygon.IsAngleBetween(vecA, vecB, direction);
                inverseDirection = direction.Inverse();
                inverseBetween = Polygon.IsAngleBetween(vecA, vecB, inverseDirection);
                if (rayBetween == 1 || inverseBetween == 1)
                {
                    crossings[count++] = next;
                    return;
                }
            }
            else if (ratio > 0.0 && ratio < 1.0)
            {
                crossings[count++] = Polygon.InterpolateAtX(ratio, current, next, testPoint.x);
            }
        }

        /// <summary>
        /// Gives (value - start) / (end - start), for example 0.25 for value 1 between 0 and 4.
        /// Spans narrower than 1e-12 return 100, a value outside 0 to 1 that ClassifyEdgeCrossings
        /// checks for by name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static double ComputeEdgeRatio(double value, double start, double end)
        {
            if (Math.Abs(end - start) < 1E-12)
            {
                return 100.0;
            }
            return (value - start) / (end - start);
        }

        /// <summary>
        /// Returns 1 when test lies strictly inside the sweep from `from` to `to` in increasing
        /// angle, 2 when it lies within 1e-8 of either bound, and 0 otherwise. The sweep always
        /// runs from `from` toward `to`, so swapping the two arguments selects the other sector.
        /// With `from` at 0 and `to` at 90, a test at 45 gives 1 and a test at 180 gives 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int IsAngleBetween(Point2D from, Point2D to, Point2D test)
        {
            double tolerance = 1E-08;
            double fromAngle = sdMath.FindAngle(from);
            double testAngle = sdMath.FindAngle(test);
            double toAngle = sdMath.FindAngle(to);
            double lower = 0.0;
            double upper = 0.0;
            lower = fromAngle;
            upper = toAngle;
            // When the sweep wraps past 360, the upper bound is unwrapped. For example, from 300
            // to 30 becomes 300..390, and a test at 10 is lifted to 370 so that it counts as
            // inside.
            if (toAngle < fromAngle)
            {
                upper += 360.0;
            }
            if (toAngle < fromAngle && testAngle < toAngle)
            {
                testAngle += 360.0;
            }
            if (Math.Abs(testAngle - lower) < tolerance || Math.Abs(testAngle - upper) < tolerance)
            {
                return 2;
            }
            if (testAngle > lower && testAngle < upper)
            {
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Writes format number 1, then the vertex count, then each vertex with Point2D.Serialize.
        /// Deserialize reads that layout back through DeserializeVersion1.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Serialize(BinaryWriter writer)
        {
            int value = 1;
            writer.Write(value);
            writer.Write(this.profile.Count);
            for (int i = 0; i < this.profile.Count; i++)
            {
                this.profile[i].Serialize(writer);
            }
        }

        /// <summary>
        /// The leading integer selects the layout. Any value other than 1 or 2 throws an Exception
        /// with an empty message.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Deserialize(BinaryReader reader)
        {
            int version = reader.ReadInt32();
            if (version == 1)
            {
                this.DeserializeVersion1(reader);
                return;
            }
            if (version != 2)
            {
                throw new Exception(string.Empty);
            }
            this.DeserializeVersion2(reader);
        }

        /// <summary>
        /// Replaces the current ring instead of appending to it, and marks the area dirty because
        /// the points have changed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DeserializeVersion1(BinaryReader reader)
        {
            this.profile.Clear();
            int pointCount = reader.ReadInt32();
            for (int i = 0; i < pointCount; i++)
            {
                Point2D item = default(Point2D);
                item.Deserialize(reader);
                this.profile.Add(item);
            }
            this.areaDirty = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DeserializeVersion2(BinaryReader reader)
        {
        }

        /// <summary>
        /// Runs once, before the type is first used. LicenseManager.Validate consults the
        /// LicenseProvider attribute on the class and throws a LicenseException when no valid
        /// license is granted, so the type then cannot be used.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static Polygon()
        {
            LicenseManager.Validate(typeof(Polygon));
        }
    }
}
