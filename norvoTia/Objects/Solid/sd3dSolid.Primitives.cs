/*
 * Builds primitive solids on this partial sd3dSolid: boxes and cylinders by extrusion, ring solids
 * by revolving about Z, and a triangulated mesh revolved from a profile. It also fillets an edge
 * by subtracting a generated solid, and answers point queries by casting a line parallel to Z
 * through the point and intersecting face triangles. The builders fill the shared Vertices, Edges
 * and Faces lists, and several depend on the order in which edges are appended, because later
 * steps pick edges by index. The ray queries read Triangles, so they only see geometry once
 * triangles have been built, as BuildRevolvedMesh does at its end. With save set, each builder
 * first records its parameters as a Leaf of a new SolidNode in AuxiliaryData.
 */
using norvoTia;
using norvoTia.Interface;
using norvoTia.MeshIndex;
using norvoTia.Objects;
using norvoTia.Professional;
using norvoTia.sdGeometry;
using Mathematics.RationalNumbers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace norvoTia.Objects.Solid
{
    public partial class sd3dSolid : sdBase, ILit, IShadingstatus, Drawing2.GouraudObject, IParallel
    {
        /// <summary>
        /// Fillets edge edgeIndex, from its first vertex, by finding a face around that vertex
        /// whose rational normal equals the edge direction, so the face is perpendicular to the
        /// edge. In that face it picks the edge pointer that starts at the vertex and the one that
        /// ends there. A fillet solid is then built from the vertex, those two side directions, the
        /// inverted face normal and the edge length, and it is subtracted from this solid. Only the
        /// first matching face is used. An index at or past Edges.Count does nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Fillet(int edgeIndex, double radius)
        {
            if (edgeIndex >= Edges.Count)
            {
                return;
            }
            Point3DRat Line = this.Edges[edgeIndex].GetDirectionVector();
            var Vertex = this.Edges[edgeIndex].Vertices[0];
            // Stops at the first face whose two edge pointers are both found. When no face
            // qualifies, the solid is left unchanged.
            for (int i = 0; i < Vertex.FaceList.Count; i++)
            {
                var Face = Vertex.FaceList[i].GetRationalNormal();
                if (Face.Equal(Line))
                {
                    sd3dEdgePointer edge1 = null;
                    sd3dEdgePointer edge2 = null;
                    for (int j = 0; j < Vertex.FaceList[i].EdgePointers2.Count; j++)
                    {
                        if (Vertex.FaceList[i].EdgePointers2[j].FirstVertex() == Vertex)
                        {
                            edge1 = Vertex.FaceList[i].EdgePointers2[j];
                        }
                        if (Vertex.FaceList[i].EdgePointers2[j].SecondVertex() == Vertex)
                        {
                            edge2 = Vertex.FaceList[i].EdgePointers2[j];
                        }
                    }
                    // Both neighbouring edges are needed to give CreateFillet its two side
                    // directions. If either is missing, the search moves on to the next face.
                    if (edge1 != null && edge2 != null)
                    {
                        var sd3dsolid = CreateFillet(Vertex.rationalPoint.To3D, edge1.first_side_direction().To3D, edge2.first_side_direction().InverseVec().To3D, Vertex.FaceList[i].GetRationalNormal().InverseVec().To3D, (double)this.Edges[edgeIndex].GetEndpointDistance(), radius);
                        // A failed fillet or subtraction breaks out before ClearGeometry, so the
                        // original geometry is kept.
                        if (sd3dsolid == null)
                        {
                            break;
                        }
                        var Solid2 = document.ApplyBooleanOperation(this, sd3dsolid, BooleanOperations.BooleanOperation2.Subtract, true, false, null, false); 
                        if (Solid2 == null)
                        {
                            break;
                        }
                        // The result's faces, edges and vertices are added to this solid's lists
                        // first. Solid2 is only cleared and disposed afterwards, and SetInitialize
                        // runs on the replaced geometry.
                        this.ClearGeometry();
                        this.Faces.AddRange(Solid2.Faces);
                        this.Edges.AddRange(Solid2.Edges);
                        this.Vertices.AddRange(Solid2.Vertices);
                        Solid2.ClearAndDeleteFile(true);
                        Solid2.Dispose();
                        this.SetInitialize();
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Revolves a ring of points from sdCircle.GetCirclePoint, centred at (-Diameter, 0, 0),
        /// through a full 360 degrees about Z. When depth is not smaller than Diameter it returns
        /// false and builds nothing, but with save set the parameters are still recorded.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool BuildRevolution(double Diameter, double depth, int sides, int resolution, bool save)
        {
            if (save)
            {
                this.AuxiliaryData = new App.Solids.Csg.SolidNode();
                this.AuxiliaryData.Leaf = new TiledSolids.TiledSolid(Diameter, depth, sides, resolution);
            }
            if (depth >= Diameter)
            {
                return false;
            }
            Point3DList point3DList = sdCircle.GetCirclePoint(sides, new Point3D(-Diameter, 0.0, 0.0), depth);
            this.RevolveAroundZ(point3DList.ToArray(), sides, resolution, 360.0);
            return true;
        }
        /// <summary>
        /// Builds a box and always records its parameters, by calling BuildBox with save set to
        /// true.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void CreateBox(double width, double height, double depth)
        {
            BuildBox(width, height, depth, true);
        }
        /// <summary>
        /// Builds a box centred on the origin by extruding a rectangle of half-extents. For
        /// example, width 4 and height 2 give corners (-2,-1), (-2,1), (2,1) and (2,-1). Depth 6 is
        /// halved to 3 and doubled back to 6 for the extrusion length.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void BuildBox(double width, double height, double depth, bool save)
        {
            if (save)
            {
                this.AuxiliaryData = new App.Solids.Csg.SolidNode();
                this.AuxiliaryData.Leaf = new BoxSolids.BoxSolid(width, height, depth);
            }
            width /= 2.0;
            height /= 2.0;
            depth /= 2.0;
            Point2DList point2DList = new Point2DList
            {
                new Point2D(-width, -height),
                new Point2D(-width, height),
                new Point2D(width, height),
                new Point2D(width, -height)
            };
            this.BuildExtrusion(point2DList, depth * 2.0);
            // Flags edges 8 to 11 of the extrusion result, so BuildExtrusion must produce at least
            // twelve edges in a fixed order.
            for (int i = 8; i < 12; i++)
            {
                this.Edges[i].Flagged = true;
            }
            // VertexList is rebuilt from scratch with every vertex flagged, so it mirrors Vertices
            // one for one.
            this.VertexList.Clear();
            for (int j = 0; j < this.Vertices.Count; j++)
            {
                this.Vertices[j].IsFlagged = true;
                this.VertexList.Add(this.Vertices[j].rationalPoint.To3D);
            }
        }
        /// <summary>
        /// Writes each triangle as an STL facet to the given stream, in Triangles order. Nothing
        /// besides the facets is written here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void WriteTriangles(StreamWriter attribute)
        {
            for (int i = 0; i < Triangles.Count; i++)
            {
                this.Triangles[i].ExportStlFacet(attribute, this);
            }
        }
        /// <summary>
        /// Returns the first point where a line parallel to Z through vec meets a triangle. The
        /// segment tested runs between the points at -10,000,000 and 10,000,000 along that line.
        /// Only faces whose bounds contain the point are searched, and the first hit ends both
        /// loops. When nothing is hit it returns (999, 999, 999), which callers must tell apart
        /// from a real hit.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal Point3DRat FindSurfacePointRat(Point3DRat vec)
        {
            Line3DRat line3D = new Line3DRat(new Point3DRat(vec.x, vec.y, vec.z), new Point3DRat(vec.x, vec.y, vec.z + 1L));
            Point3DRat[] array = new Point3DRat[]
            {
                line3D.GetPointAbsLen(-10000000L),
                line3D.GetPointAbsLen(10000000L)
            };
            Point3D point3D = vec.To3D;
            Point3DRatList point3DRatList = new Point3DRatList();
            for (int i = 0; i < Faces.Count; i++)
            {
                // The bounds test uses the floating-point copy of vec. This only decides which
                // faces get the rational ray test.
                if (Faces[i].IsPointInBounds(point3D))
                {
                    for (int j = 0; j < Faces[i].Triangles.Count; j++)
                    {
                        Point3DRat item = default(Point3DRat);
                        int hit = sdMath.RayTriangleRational(array[0], array[1], Faces[i].Triangles[j].GetRationalPoints(this), ref item);
                        if (hit == 1)
                        {
                            point3DRatList.Add(item);
                            break;
                        }
                    }
                    if (point3DRatList.Count > 0)
                    {
                        break;
                    }
                }
            }
            if (point3DRatList.Count == 0)
            {
                return new Point3DRat(999L, 999L, 999L);
            }
            return point3DRatList[0];
        }
        /// <summary>
        /// Floating-point counterpart of FindSurfacePointRat. It scans every triangle of the solid
        /// with no face-bounds filter, returns the first hit, and returns (999, 999, 999) when
        /// there is none.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal Point3D FindSurfacePoint(Point3D p)
        {
            Line3D line3D = new Line3D(new Point3D(p.x, p.y, p.z), new Point3D(p.x, p.y, p.z + 1.0));
            Point3D[] array = new Point3D[2];
            array[0] = line3D.GetPointAbsLen(-10000000.0);
            array[1] = line3D.GetPointAbsLen(10000000.0);
            Point3DList point3DList = new Point3DList();
            for (int i = 0; i < Triangles.Count; i++)
            {
                Point3D item = default(Point3D);
                int hit = sdMath.intersect_RayTriangle(array[0], array[1], Triangles[i].GetSolidPoints(this), ref item);
                if (hit == 1)
                {
                    point3DList.Add(item);
                    break;
                }
                if (point3DList.Count > 0)
                {
                    break;
                }
            }
            if (point3DList.Count == 0)
            {
                return new Point3D(999.0, 999.0, 999.0);
            }
            return point3DList[0];
        }
        /// <summary>
        /// Casts the same vertical segment through p and, for the first triangle hit that belongs
        /// to some face, returns that face's Plane2. A hit triangle found in no face's Triangles
        /// list is skipped, and the search continues. Returns null if no hit maps to a face.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal sdPlaneRat FindHitPlane(Point3DRat p)
        {
            Line3DRat line3D = new Line3DRat(new Point3DRat(p.x, p.y, p.z), new Point3DRat(p.x, p.y, p.z + 1L));
            Point3DRat[] array = new Point3DRat[2];
            array[0] = line3D.GetPointAbsLen(-10000000L);
            array[1] = line3D.GetPointAbsLen(10000000L);
            for (int i = 0; i < Triangles.Count; i++)
            {
                Point3DRat item = default(Point3DRat);
                int hit = sdMath.RayTriangleRational(array[0], array[1], Triangles[i].GetRationalPoints(this), ref item);
                if (hit == 1)
                {
                    for (int j = 0; j < Faces.Count; j++)
                    {
                        if (Faces[j].Triangles.Contains(Triangles[i]))
                        {
                            return Faces[j].Plane2;
                        }
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Judges whether solid2 lies inside this solid by testing one sample point of it. That
        /// point is the centroid of its first triangle, or, when it has no triangles, the midpoint
        /// of its first edge's two vertices. A solid2 with no vertices gives false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool ContainsSolid(sd3dSolid solid2)
        {
            if (solid2.Vertices.Count == 0)
            {
                return false;
            }
            if (solid2.Triangles.Count > 0)
            {
                return IsContain(solid2.Triangles[0].GetRationalCentroid(solid2));
            }
            return IsContain(solid2.EEdgeList[0].PVertexList[0].rationalPoint.midPoint(solid2.EEdgeList[0].PVertexList[1].rationalPoint));
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void PrepareContainmentCheck()
        {
        }
        /// <summary>
        /// Point-in-solid test by ray parity along Z. Hits from a vertical segment between the
        /// points at -1e17 and +1e17 through pt are collected, with at most one hit per face,
        /// because the inner loop breaks on the first triangle hit. The hits are converted to
        /// positions along the line and sorted. The point is inside when it falls strictly between
        /// hit 0 and hit 1, between hit 2 and hit 3, and so on.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsContain(Point3DRat pt)
        {
            this.PrepareContainmentCheck();
            Line3DRat line3D = new Line3DRat(new Point3DRat(pt.x, pt.y, pt.z), new Point3DRat(pt.x, pt.y, pt.z + 1L));
            Point3DRat[] array = new Point3DRat[2];
            Point3DRatList point3DRatList = new Point3DRatList();
            Rational max = (Rational)100000000000000000m;
            array[0] = line3D.GetPointAbsLen(-max);
            array[1] = line3D.GetPointAbsLen(max);
            Point3D point3D = pt.To3D;
            Point3DRat item = default(Point3DRat);
            for (int i = 0; i < Faces.Count; i++)
            {
                // Faces whose bounds exclude the point are skipped without any ray test.
                if (Faces[i].IsPointInBounds(point3D))
                {
                    for (int j = 0; j < Faces[i].Triangles.Count; j++)
                    {
                        int hit = sdMath.RayTriangleRational(array[0], array[1], Faces[i].Triangles[j].GetRationalPoints(this), ref item);
                        if (hit == 1)
                        {
                            point3DRatList.Add(item);
                            break;
                        }
                    }
                }
            }
            List<Rational> list = new List<Rational>();
            for (int k = 0; k < point3DRatList.Count; k++)
            {
                list.Add(line3D.GetIpos(point3DRatList[k]));
            }
            // With fewer than two crossings no interval can enclose the point, so it counts as
            // outside.
            if (list.Count < 2)
            {
                return false;
            }
            // Bubble sort of the hit positions into ascending order. The pairing below relies on
            // that order.
            for (int l = 1; l < list.Count; l++)
            {
                for (int m = 0; m < list.Count - 1; m++)
                {
                    if (list[m] > list[m + 1])
                    {
                        Rational value = list[m];
                        list[m] = list[m + 1];
                        list[m + 1] = value;
                    }
                }
            }
            Rational ipos = line3D.GetIpos(pt);
            // Example: sorted hits at 2, 5, 9 and 12 form the intervals (2,5) and (9,12). A point
            // at 3 is inside, while one at 7, or exactly at 5, is outside because the comparisons
            // are strict. With an odd count, the last hit has no partner and is ignored.
            for (int n = 0; n < list.Count; n += 2)
            {
                if (n + 1 < list.Count)
                {
                    if (ipos > list[n] && ipos < list[n + 1])
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Builds a cylinder by extruding the circle points from sdCircle.GetCirclePoint about the
        /// origin by poleLength. It always returns true. With save set, a PyramidSolid leaf holding
        /// the parameters is recorded.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool BuildCylinder(double Diameter, double poleLength, int subdivisions, bool save)
        {
            if (save)
            {
                this.AuxiliaryData = new App.Solids.Csg.SolidNode();
                this.AuxiliaryData.Leaf = new PyramidSolids.PyramidSolid(Diameter, poleLength, subdivisions);
            }
            List<Point2D> circlePoint = sdCircle.GetCirclePoint(subdivisions, new Point2D(0.0, 0.0), Diameter, true);
            Point2DList point2DList = new Point2DList(circlePoint.ToArray());
            this.BuildExtrusion(point2DList, poleLength);
            // One edge in every markInterval stays flagged, so about four edges of the range stand
            // out. The interval is at least 1, which keeps the modulo below from dividing by zero
            // when there are fewer than four points.
            int markInterval = circlePoint.Count / 4;
            if (markInterval == 0)
            {
                markInterval = 1;
            }
            // Only edges with indexes from 2n to 3n-1 are touched, where n is the number of circle
            // points. The test uses the absolute index. For example, n = 10 gives an interval of 2
            // and flags edges 20, 22, 24, 26 and 28. n = 16 gives an interval of 4 and flags edges
            // 32, 36, 40 and 44.
            for (int i = circlePoint.Count * 2; i < circlePoint.Count * 3; i++)
            {
                if (i % markInterval == 0)
                {
                    this.Edges[i].Flagged = true;
                }
                else
                {
                    this.Edges[i].Flagged = false;
                }
            }
            return true;
        }
        /// <summary>
        /// Builds a closed triangulated mesh by revolving the profile in TempPoints Subdiv times
        /// about the axis from point to point + vec. The profile's two end points become the shared
        /// poles, Vertices[0] and Vertices[1]. TempPoints is reversed in place and left rotated, so
        /// the caller's list is changed. With P points, each slice adds P - 2 inner vertices, with
        /// slice m starting at index m*(P-2)+2.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void BuildRevolvedMesh(int Resolution, int Subdiv, Point3DList TempPoints, Point3D point, Point3D vec)
        {
            Point3DList point3DList = new Point3DList();
            for (int i = TempPoints.Count - 1; i >= 0; i--)
            {
                point3DList.Add(TempPoints[i]);
            }
            TempPoints.Clear();
            TempPoints.AddRange(point3DList);
            int j = 0;
            sdMatrix sdMatrix = new sdMatrix();
            double stepAngle = (double)(360.0 / Subdiv);
            this.Vertices.Add(new sd3dVertex(new Point3DRat(TempPoints[0]), this));
            this.Vertices.Add(new sd3dVertex(new Point3DRat(TempPoints[TempPoints.Count - 1]), this));
            // Slice 0 uses the unrotated profile. Each later slice rotates the already-rotated
            // list by one more step, so slice k lies at k * 360 / Subdiv degrees.
            for (int k = 0; k < Subdiv; k++)
            {
                if (k != 0)
                {
                    sdMatrix.SetIdentity();
                    sdMatrix.Rotate(point, point + vec, stepAngle);
                    sdMatrix.TransFormPts(TempPoints, TempPoints.Count);
                }
                for (int l = 1; l < TempPoints.Count - 1; l++)
                {
                    this.Vertices.Add(new sd3dVertex(new Point3DRat(TempPoints[l]), this));
                }
            }
            // Profile edges are added per slice: the top pole to the first inner vertex, then P -
            // 3 edges along the profile, then the last inner vertex to the bottom pole. That makes
            // P - 1 edges per slice, and slice m's edges start at m*(P-1). Slices where m is a
            // multiple of Subdiv/4 are flagged, capped at four. For example, Subdiv = 10 gives an
            // interval of 2, so slices 0, 2, 4 and 6 are flagged but slice 8 is not.
            int markInterval = Subdiv / 4;
            if (markInterval == 0)
            {
                markInterval = 1;
            }
            int markedSlices = 0;
            for (int m = 0; m < Subdiv; m++)
            {
                sd3dEdge sd3dEdge = new sd3dEdge(this.Vertices[0], this.Vertices[m * (TempPoints.Count - 2) + 2]);
                this.Edges.Add(sd3dEdge);
                if (m % markInterval == 0 && markedSlices < 4)
                {
                    sd3dEdge.Flagged = true;
                }
                else
                {
                    sd3dEdge.Flagged = false;
                }
                for (int l = 1; l < TempPoints.Count - 2; l++)
                {
                    sd3dEdge = new sd3dEdge(this.Vertices[m * (TempPoints.Count - 2) + l + 1], this.Vertices[m * (TempPoints.Count - 2) + l + 2]);
                    this.Edges.Add(sd3dEdge);
                    if (m % markInterval == 0 && markedSlices < 4)
                    {
                        sd3dEdge.Flagged = true;
                    }
                    else
                    {
                        sd3dEdge.Flagged = false;
                    }
                }
                sd3dEdge = new sd3dEdge(this.Vertices[m * (TempPoints.Count - 2) + 2 + TempPoints.Count - 3], this.Vertices[1]);
                this.Edges.Add(sd3dEdge);
                if (m % markInterval == 0 && markedSlices < 4)
                {
                    sd3dEdge.Flagged = true;
                }
                else
                {
                    sd3dEdge.Flagged = false;
                }
                if (m % markInterval == 0 && markedSlices < 4)
                {
                    markedSlices++;
                }
            }
            // Ring edges join each inner level between neighbouring slices, and (i + 1) % Subdiv
            // closes the ring back to slice 0. Level l, slice i sits at Subdiv*(P-1) + Subdiv*l +
            // i. Levels l > 0 with (l-1) divisible by P/5 are flagged. For example, P = 12 gives
            // an interval of 2, so levels 1, 3, 5, 7 and 9 are flagged.
            markInterval = TempPoints.Count / 5;
            if (markInterval == 0)
            {
                markInterval = 1;
            }
            for (int l = 0; l < TempPoints.Count - 2; l++)
            {
                for (int i = 0; i < Subdiv; i++)
                {
                    sd3dEdge sd3dEdge2 = new sd3dEdge(this.Vertices[i * (TempPoints.Count - 2) + 2 + l], this.Vertices[(i + 1) % Subdiv * (TempPoints.Count - 2) + 2 + l]);
                    this.Edges.Add(sd3dEdge2);
                    if ((l - 1) % markInterval == 0 && l > 0 && l < TempPoints.Count - 2)
                    {
                        sd3dEdge2.Flagged = true;
                    }
                    else
                    {
                        sd3dEdge2.Flagged = false;
                    }
                }
            }
            // Top cap fan: one triangle per slice from Vertices[0] to the first inner vertex of
            // slices i and i+1. In each face, true marks an edge stored in the same direction as
            // the face's vertex order, and false marks one walked backwards.
            for (int i = 0; i < Subdiv; i++)
            {
                sd3dFace sd3dFace = new sd3dFace();
                sd3dFace.AddVertex(this.Vertices[0]);
                sd3dFace.AddVertex(this.Vertices[i * (TempPoints.Count - 2) + 2]);
                sd3dFace.AddVertex(this.Vertices[(i + 1) % Subdiv * (TempPoints.Count - 2) + 2]);
                sd3dFace.AddEdge(this.Edges[i * (TempPoints.Count - 1)], true);
                sd3dFace.AddEdge(this.Edges[Subdiv * (TempPoints.Count - 1) + i], true);
                sd3dFace.AddEdge(this.Edges[(i + 1) % Subdiv * (TempPoints.Count - 1)], false);
                this.Faces.Add(sd3dFace);
            }
            // Bottom cap fan around Vertices[1]. It uses each slice's last inner vertex, the last
            // profile edge of each slice, and the ring edges of the last level, P - 3.
            for (int i = 0; i < Subdiv; i++)
            {
                sd3dFace sd3dFace2 = new sd3dFace();
                sd3dFace2.AddVertex(this.Vertices[1]);
                sd3dFace2.AddVertex(this.Vertices[(i + 1) % Subdiv * (TempPoints.Count - 2) + TempPoints.Count - 1]);
                sd3dFace2.AddVertex(this.Vertices[i * (TempPoints.Count - 2) + TempPoints.Count - 1]);
                sd3dFace2.AddEdge(this.Edges[(i + 1) % Subdiv * (TempPoints.Count - 1) + TempPoints.Count - 2], false);
                sd3dFace2.AddEdge(this.Edges[Subdiv * (TempPoints.Count - 1) + Subdiv * (TempPoints.Count - 3) + i], false);
                sd3dFace2.AddEdge(this.Edges[i * (TempPoints.Count - 1) + TempPoints.Count - 2], true);
                this.Faces.Add(sd3dFace2);
            }
            // Each quad between levels v and v+1 of slices i and i+1 is split into two triangles.
            // They share a new diagonal edge from slice i level v to slice i+1 level v+1. These
            // diagonals are appended after all ring edges, so the index formulas above stay valid.
            for (int v = 0; v < TempPoints.Count - 3; v++)
            {
                for (int i = 0; i < Subdiv; i++)
                {
                    sd3dEdge sd3dEdge3 = new sd3dEdge(this.Vertices[i * (TempPoints.Count - 2) + 2 + v], this.Vertices[(i + 1) % Subdiv * (TempPoints.Count - 2) + 2 + v + 1]);
                    this.Edges.Add(sd3dEdge3);
                    sd3dFace sd3dFace3 = new sd3dFace();
                    sd3dFace3.AddVertex(this.Vertices[i * (TempPoints.Count - 2) + 2 + v]);
                    sd3dFace3.AddVertex(this.Vertices[i * (TempPoints.Count - 2) + 2 + v + 1]);
                    sd3dFace3.AddVertex(this.Vertices[(i + 1) % Subdiv * (TempPoints.Count - 2) + 2 + v + 1]);
                    sd3dFace3.AddEdge(this.Edges[i * (TempPoints.Count - 1) + v + 1], true);
                    sd3dFace3.AddEdge(this.Edges[Subdiv * (TempPoints.Count - 1) + Subdiv * (v + 1) + i], true);
                    sd3dFace3.AddEdge(sd3dEdge3, false);
                    this.Faces.Add(sd3dFace3);
                    sd3dFace sd3dFace4 = new sd3dFace();
                    sd3dFace4.AddVertex(this.Vertices[i * (TempPoints.Count - 2) + 2 + v]);
                    sd3dFace4.AddVertex(this.Vertices[(i + 1) % Subdiv * (TempPoints.Count - 2) + 2 + v + 1]);
                    sd3dFace4.AddVertex(this.Vertices[(i + 1) % Subdiv * (TempPoints.Count - 2) + 2 + v]);
                    sd3dFace4.AddEdge(sd3dEdge3, true);
                    sd3dFace4.AddEdge(this.Edges[(i + 1) % Subdiv * (TempPoints.Count - 1) + v + 1], false);
                    sd3dFace4.AddEdge(this.Edges[Subdiv * (TempPoints.Count - 1) + Subdiv * v + i], false);
                    this.Faces.Add(sd3dFace4);
                }
            }
            // Every face gets its normal, its owner and a single display face holding its vertices
            // once each along with its edge pointers. RebuildTriangles then fills Triangles, which
            // the ray queries need.
            for (j = 0; j < this.Faces.Count; j++)
            {
                this.Faces[j].UpdateNormal();
                this.Faces[j].OwnerSolid = this;
                DisplayFaceCsRat displayFaceCsRat = new DisplayFaceCsRat();
                this.Faces[j].DisplayFaceList.Add(displayFaceCsRat);
                int count = this.Faces[j].VertexList.Count;
                for (int l = 0; l < count; l++)
                {
                    displayFaceCsRat.AddVertexOnce(this.Faces[j].VertexList[l]);
                }
                displayFaceCsRat.EdgePointers.AddRange(this.Faces[j].EdgePointers2);
            }
            this.RebuildTriangles();
        }
    }
}
