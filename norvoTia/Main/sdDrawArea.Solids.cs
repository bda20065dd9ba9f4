/*
 * Builds solids for the draw area (boxes, tori, cones, spheres, cylinders, extrusions along paths,
 * tapered and revolved profiles) and can close an open solid by extruding its boundary into walls
 * and a cap. Each "Create" method builds and attaches a solid; the matching "Add" method calls it
 * and passes any non-null result to AddObject. Many builders also store a SolidNode whose Leaf
 * keeps the construction inputs (profile, path, height, angles). The handler methods at the end
 * add or remove delegates on shared event fields with a lock-free compare-and-swap loop.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using Mathematics.RationalNumbers;
using norvoTia.Objects;
using norvoTia.Objects.Solid;
using norvoTia.sdGeometry;
using norvoTia.External.Rendering;
using norvoTia.Utility;
using App.Solids.Csg;
using App.Solids.PolylineExtrusion;
using App.Solids.PointSweep;
using App.Solids.LinearExtrusion;
using App.EdgeLoops;
namespace norvoTia.Main
{
    public partial class sdDrawArea : IDrawArea
    {
        /// <summary>
        /// Attaches the new solid before it is built, then moves it by pos with z lowered by half
        /// the box height; with pos.z = 10 and z = 4 the move vector's z is 8.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public sd3dSolid CreateSolidBox(Point3D pos, double x, double y, double z)
        {
            sd3dSolid solid = new sd3dSolid();
            AttachEntity(solid);
            solid.CreateBox(x, y, z);
            solid.Move(new Point3D(pos.x, pos.y, pos.z - z / 2));
            return solid;
        }
        /// <summary>
        /// Builds the torus by revolution from the radii R and r, then places it with a pure
        /// translation matrix instead of Move.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public sd3dSolid CreateSolidTorus(Point3D pos, double R, double r, int numOfPoints = 28, int numOfPolygon = 28)
        {
            sd3dSolid solid = new sd3dSolid();
            AttachEntity(solid);
            solid.BuildRevolution(R, r, numOfPoints, numOfPolygon, true);
            // Reset to identity first so that after Translate the matrix carries only the pos
            // offset.
            sdMatrix matrix = new sdMatrix();
            matrix.SetIdentity();
            matrix.Translate(pos.x, pos.y, pos.z);
            solid.ApplyMatrix(matrix);
            return solid;
        }
        /// <summary>
        /// Same pattern as the torus, but with BuildRingSolid using base radius r and height H.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public sd3dSolid CreateSolidCone(Point3D pos, double r, double H, int numOfPolygon = 28)
        {
            sd3dSolid solid = new sd3dSolid();
            AttachEntity(solid);
            solid.BuildRingSolid(r, H, numOfPolygon, true);
            sdMatrix matrix = new sdMatrix();
            matrix.SetIdentity();
            matrix.Translate(pos.x, pos.y, pos.z);
            solid.ApplyMatrix(matrix);
            return solid;
        }
        /// <summary>
        /// Same pattern as the torus, with BuildArcPie taking only the radius r.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public sd3dSolid CreateSolidSphere(Point3D pos, double r, int numOfPoints = 28, int numOfPolygon = 28)
        {
            sd3dSolid solid = new sd3dSolid();
            AttachEntity(solid);
            solid.BuildArcPie(r, numOfPoints, numOfPolygon, true);
            sdMatrix matrix = new sdMatrix();
            matrix.SetIdentity();
            matrix.Translate(pos.x, pos.y, pos.z);
            solid.ApplyMatrix(matrix);
            return solid;
        }
        /// <summary>
        /// Unlike the torus, cone and sphere, the cylinder is placed with Move(pos) rather than a
        /// matrix.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public sd3dSolid CreateSolidCylinder(Point3D pos, double r, double H, int numOfPoints = 28)
        {
            sd3dSolid solid = new sd3dSolid();
            AttachEntity(solid);
            solid.BuildCylinder(r, H, numOfPoints, true);
            solid.Move(pos);
            return solid;
        }
        /// <summary>
        /// Builds a one-face solid from the polygon's points: one vertex per point, one edge per
        /// consecutive pair, and a single face over them all. The solid is not passed to
        /// AttachEntity here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal sd3dSolid CreateSolidFromPolygon(Polygon poly)
        {
            sd3dSolid solid = new sd3dSolid();
            sd3dVertex[] vertexArray = new sd3dVertex[poly.profile.Count];
            int i = 0;
            for (int k = 0; k < poly.profile.Count; k++)
            {
                vertexArray[i] = new sd3dVertex(new Point3DRat(poly.profile[k].To3D), solid);
                solid.AddVertex(vertexArray[i]);
                i++;
            }
            sd3dEdge[] edgeArray = new sd3dEdge[poly.profile.Count];
            i = 0;
            for (int k = 0; k < poly.profile.Count; k++)
            {
                // The modulo closes the ring: with 4 points, edge 3 joins vertex 3 back to vertex
                // 0.
                edgeArray[i] = new sd3dEdge(vertexArray[k], vertexArray[(k + 1) % poly.profile.Count]);
                solid.Edges.Add(edgeArray[i]);
                edgeArray[i].Flagged = true;
                i++;
            }
            sd3dFace face = new sd3dFace();
            for (int j = 0; j < poly.profile.Count; j++)
            {
                face.AddVertex(vertexArray[j]);
                face.AddEdge(edgeArray[j], true);
            }
            solid.Faces.Add(face);
            // The face plane is set from a fixed +Z normal, whatever the order of the profile
            // points.
            face.CalculatePlaneFromNormal(new Point3DRat(0, 0, 1));
            face.OwnerSolid = solid;
            // The display face gets each face vertex once, plus the face's edge pointers in the
            // same order.
            DisplayFaceCsRat faceCoordinateSys = new DisplayFaceCsRat();
            face.DisplayFaceList.Add(faceCoordinateSys);
            int VertexCnt = face.VertexList.Count;
            for (int j = 0; j < VertexCnt; j++)
            {
                faceCoordinateSys.AddVertexOnce(face.VertexList[j]);
            }
            faceCoordinateSys.EdgePointers.AddRange(face.EdgePointers2);
            return solid;
        }
        /// <summary>
        /// Index -1 is passed through to the extrusion and to the stored leaf. A null from the
        /// builder is returned unchanged, and AddObject is skipped.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public sd3dSolid AddSolidExtruded(sdBase profile, sdLwPolyline path)
        {
            sd3dSolid solid = BuildExtrudedSolid(profile, path, -1);
            if (solid == null)
            {
                return null;
            }
            AddObject(solid);
            return solid;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public sd3dSolid CreateSolidExtruded(sdBase profile, sdLwPolyline path)
        {
            return BuildExtrudedSolid(profile, path, -1);
        }
        /// <summary>
        /// ExtrudePolyline may return null. Only a non-null solid gets the SolidNode leaf that
        /// records profile, path and index, and only then is it attached.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal sd3dSolid BuildExtrudedSolid(sdBase profile, sdLwPolyline path, int index)
        {
            sd3dSolid solid = PlanarPolylineSolid.ExtrudePolyline(profile, path, index);
            if (solid != null)
            {
                solid.AuxiliaryData = new SolidNode();
                solid.AuxiliaryData.Leaf = new PlanarPolylineSolid(profile, path, index);
                AttachEntity(solid);
            }
            return solid;
        }
        /// <summary>
        /// Sweeps along a point list instead of a polyline; AddObject runs only for a non-null
        /// result.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public sd3dSolid AddSolidExtruded(sdBase profile, Point3DList path)
        {
            sd3dSolid solid = CreateSolidExtruded(profile, path);
            if (solid == null)
            {
                return null;
            }
            AddObject(solid);
            return solid;
        }
        /// <summary>
        /// RemoveZeroLenEdge changes the caller's polygon in place (tolerance 1e-09) before its
        /// points are copied into a temporary closed polyline. That polyline is extruded by height
        /// h and disposed once the solid exists.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public sd3dSolid CreateSolidExtruded(Polygon poly, double h)
        {
            poly.RemoveZeroLenEdge(1e-09);
            sdLwPolyline polyline = CreateLwPolyline();
            for (int k = 0; k < poly.profile.Count; k++)
            {
                polyline.AddVertex(new Point3D(poly.profile[k]));
            }
            polyline.Closed = true;
            sd3dSolid solid = CreateSolidExtruded(polyline, h);
            polyline.Dispose();
            return solid;
        }
        /// <summary>
        /// Same as the Polygon overload but with no zero-length-edge cleanup: the points are copied
        /// into a temporary closed polyline, extruded, then disposed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public sd3dSolid CreateSolidExtruded(List<Point2D> poly, double h)
        {
            sdLwPolyline polyline = CreateLwPolyline();
            for (int k = 0; k < poly.Count; k++)
            {
                polyline.AddVertex(new Point3D(poly[k]));
            }
            polyline.Closed = true;
            sd3dSolid solid = CreateSolidExtruded(polyline, h);
            polyline.Dispose();
            return solid;
        }
        /// <summary>
        /// Sweeps the profile through the points, records a PointListSolid leaf with the same
        /// inputs, and attaches the result.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public sd3dSolid CreateSolidExtruded(sdBase profile, Point3DList path)
        {
            sd3dSolid solid = PointListSolid.SweepPoints(profile, path);
            solid.AuxiliaryData = new SolidNode();
            solid.AuxiliaryData.Leaf = new PointListSolid(profile, path);
            AttachEntity(solid);
            return solid;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public sd3dSolid AddSolidExtruded(sdBase profile, double height)
        {
            sd3dSolid solid = CreateSolidExtruded(profile, height);
            if (solid == null)
            {
                return null;
            }
            AddObject(solid);
            return solid;
        }
        /// <summary>
        /// Extrudes straight up by height; unlike the tapered overload, no SolidNode leaf is
        /// recorded here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public sd3dSolid CreateSolidExtruded(sdBase profile, double height)
        {
            sd3dSolid solid = ExtrudedSolids.ExtrudedSolid.ExtrudeProfile(profile, height);
            AttachEntity(solid);
            return solid;
        }
        /// <summary>
        /// Builds a rational prism straight from a rational polygon. It returns null for fewer than
        /// 3 points, or for a self-intersecting outline unless the static ignore flag is set.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public sd3dSolid CreateSolidExtruded(PolygonRat poly, double height)
        {
            if (poly.profile.Count < 3)
            {
                return null;
            }
            sd3dSolid solid = new sd3dSolid();
            AttachEntity(solid);
            // Drops a closing point that repeats the first one, which changes the caller's list: 5
            // points with last equal to first become 4.
            if (poly.profile[0].Equal(poly.profile[poly.profile.Count - 1]))
            {
                poly.profile.Remove(poly.profile[poly.profile.Count - 1]);
            }
            if (!sd3dSolid.IgnoreSolidExtrudedSelfIntersectCheck && poly.IsSelfIntersected())
            {
                return null;
            }
            // The profile is put in clockwise order before the prism is built from it, with height
            // converted to Rational.
            poly = poly.GetClockWise();
            solid.BuildRationalPrism(poly.profile, (Rational)height, 0);
            // Adds two points at the bounding-box centre, at z = 0 and z = height; bounds
            // (0,0)-(4,2) with height 3 give (2,1,0) and (2,1,3).
            Point3D mid = solid.maxBoundPoint.midPoint(solid.minBoundPoint);
            solid.VertexList.Add(new Point3D(mid.x, mid.y, 0));
            solid.VertexList.Add(new Point3D(mid.x, mid.y, height));
            return solid;
        }
        /// <summary>
        /// Delegates to the tapered builder and adds the solid only when it is non-null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public sd3dSolid AddSolidExtruded(sdBase profile, double height, double TaperAngle)
        {
            sd3dSolid solid = CreateSolidExtruded(profile, height, TaperAngle);
            if (solid == null)
            {
                return null;
            }
            AddObject(solid);
            return solid;
        }
        /// <summary>
        /// Builds with TwistExtrudeProfile from height and TaperAngle and stores an ExtrudedSolid
        /// leaf with the same three inputs.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public sd3dSolid CreateSolidExtruded(sdBase profile, double height, double TaperAngle)
        {
            sd3dSolid solid = ExtrudedSolids.ExtrudedSolid.TwistExtrudeProfile(profile, height, TaperAngle);
            solid.AuxiliaryData = new SolidNode();
            solid.AuxiliaryData.Leaf = new ExtrudedSolids.ExtrudedSolid(profile, height, TaperAngle);
            AttachEntity(solid);
            return solid;
        }
        /// <summary>
        /// Delegates to CreateSolidRevolved and adds the solid only when it is non-null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public sd3dSolid AddSolidRevolved(sdBase profile, int numOfPolygon, double RotationAngle, Point3D p0, Point3D p1)
        {
            sd3dSolid solid = CreateSolidRevolved(profile, numOfPolygon, RotationAngle, p0, p1);
            if (solid == null)
            {
                return null;
            }
            AddObject(solid);
            return solid;
        }
        /// <summary>
        /// Builds through LinearExtrusionSolid.ExtrudeAlongLine with numOfPolygon, RotationAngle
        /// and the line p0-p1, and keeps the same arguments in the leaf.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public sd3dSolid CreateSolidRevolved(sdBase profile, int numOfPolygon, double RotationAngle, Point3D p0, Point3D p1)
        {
            sd3dSolid solid = LinearExtrusionSolid.ExtrudeAlongLine(profile, numOfPolygon, RotationAngle, p0, p1);
            solid.AuxiliaryData = new SolidNode();
            solid.AuxiliaryData.Leaf = new LinearExtrusionSolid(profile, numOfPolygon, RotationAngle, p0, p1);
            AttachEntity(solid);
            return solid;
        }
        /// <summary>
        /// Returns null, without creating a polyline, when the box area is at most 0.1. Otherwise
        /// it adds a closed four-corner outline; box (0,0)-(2,3) gives (0,0), (2,0), (2,3), (0,3).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public sdPolyline AddPolyline(sdBox box)
        {
            if (box.GetArea() <= 0.1)
            {
                return null;
            }
            sdPolyline pl = AddPolyline();
            pl.Closed = true;
            pl.AddVertex(box.min);
            // The two built corners use z = 0, while box.min and box.max keep their own z.
            pl.AddVertex(new Point3D(box.max.X, box.min.Y, 0));
            pl.AddVertex(box.max);
            pl.AddVertex(new Point3D(box.min.X, box.max.Y, 0));
            pl.Regen();
            return pl;
        }
        /// <summary>
        /// Turns each edge into a rational line between its two vertices and lets TraceLoop chain
        /// them into one ordered point loop.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Point3DRatList GetEdgeLoopPoints(List<sd3dEdge> edgeListIn)
        {
            List<EdgeLinkNode> lineList = new List<EdgeLinkNode>();
            for (int i = 0; i < edgeListIn.Count; i++)
            {
                lineList.Add(new EdgeLinkNode(new Line3DRat(edgeListIn[i].PVertexList[0].rationalPoint, edgeListIn[i].PVertexList[1].rationalPoint)));
            }
            return EdgeLinkNode.TraceLoop(lineList);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool EdgeContainsVertex(sd3dEdge edge, sd3dVertex v0)
        {
            if (edge.Vertices.Contains(v0))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Extends the boundary downward; the assumePlanar overload passes its flag on but also
        /// extends downward.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ExtrudeSolidBoundary(sd3dSolid solid, double h)
        {
            ExtrudeSolidBoundaryCore(solid, h, true, false);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ExtrudeSolidBoundary(sd3dSolid solid, double h, bool assumePlanar)
        {
            ExtrudeSolidBoundaryCore(solid, h, true, assumePlanar);
        }
        /// <summary>
        /// Closes an open solid. Its boundary edges (those used by exactly one face) are traced
        /// into a loop and copied a distance h below or above the bounding box. A wall quad joins
        /// each boundary edge to its copy, and one cap face spans all the copies.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ExtrudeSolidBoundaryCore(sd3dSolid solid, double h, bool extendDown, bool assumePlanargon)
        {
            // The box is read before any new vertices exist, so the offset is measured from the
            // original extent.
            sdBox bBox = solid.GetBoundingBox();
            List<sd3dEdge> edgeList = new List<sd3dEdge>();
            for (int i = 0; i < solid.EEdgeList.Count; i++)
            {
                if (solid.EEdgeList[i].GetFaceCount() == 1)
                {
                    edgeList.Add(solid.EEdgeList[i]);
                }
            }
            // Both endpoints of every boundary edge are kept, duplicates included; the list only
            // maps traced points back to vertex objects.
            List<sd3dVertex> vList = new List<sd3dVertex>();
            for (int i = 0; i < edgeList.Count; i++)
            {
                vList.Add(edgeList[i].Vertices[0]);
                vList.Add(edgeList[i].Vertices[1]);
            }
            Point3DRatList ptOutline = GetEdgeLoopPoints(edgeList);
            List<sd3dVertex> olVertex = new List<sd3dVertex>();
            // For each traced point in loop order, the first vertex with an equal rational point
            // is taken, so olVertex follows the loop order.
            for (int i = 0; i < ptOutline.Count; i++)
            {
                for (int j = 0; j < vList.Count; j++)
                {
                    if (ptOutline[i].Equal(vList[j].rationalPoint))
                    {
                        olVertex.Add(vList[j]);
                        break;
                    }
                }
            }
            List<sd3dEdge> olEdge = new List<sd3dEdge>();
            // olEdge[i] is the boundary edge joining olVertex[i] and olVertex[i+1] in either
            // direction, wrapping from last to first.
            for (int i = 0; i < olVertex.Count; i++)
            {
                for (int j = 0; j < edgeList.Count; j++)
                {
                    if (((edgeList[j].Vertices[0] == olVertex[i]) && (edgeList[j].Vertices[1] == olVertex[(i + 1) % olVertex.Count])) || ((edgeList[j].Vertices[1] == olVertex[i]) && (edgeList[j].Vertices[0] == olVertex[(i + 1) % olVertex.Count])))
                    {
                        olEdge.Add(edgeList[j]);
                        break;
                    }
                }
            }
            List<sd3dVertex> bVerts = new List<sd3dVertex>();
            // Copies keep x and y. With extendDown, z is bBox.min.z - h: min z 0 and h 5 give z =
            // -5. Otherwise z is bBox.max.z + h.
            for (int i = 0; i < olVertex.Count; i++)
            {
                sd3dVertex v;
                if (extendDown)
                {
                    v = new sd3dVertex(olVertex[i].rationalPoint.x, olVertex[i].rationalPoint.y, (Rational)(bBox.min.z - h), solid);
                }
                else
                {
                    v = new sd3dVertex(olVertex[i].rationalPoint.x, olVertex[i].rationalPoint.y, (Rational)(bBox.max.z + h), solid);
                }
                bVerts.Add(v);
            }
            // ve[i] runs from outline vertex i to its copy; be[i] joins copy i to copy i+1,
            // wrapping.
            sd3dEdge[] ve = new sd3dEdge[olVertex.Count];
            sd3dEdge[] be = new sd3dEdge[olVertex.Count];
            for (int i = 0; i < olVertex.Count; i++)
            {
                ve[i] = new sd3dEdge(olVertex[i], bVerts[i]);
            }
            for (int i = 0; i < bVerts.Count; i++)
            {
                be[i] = new sd3dEdge(bVerts[i], bVerts[(i + 1) % bVerts.Count]);
            }
            sd3dFace face = null;
            List<sd3dFace> wallFaceList = new List<sd3dFace>();
            // Each wall uses olEdge[i] with the opposite orientation to its existing face's
            // pointer, so the shared edge is walked in reverse.
            for (int i = 0; i < olEdge.Count; i++)
            {
                face = new sd3dFace();
                wallFaceList.Add(face);
                olEdge[i].FacePointers[0].GetFace().FindEdgePointer(olEdge[i]);
                face.AddEdge(olEdge[i], !olEdge[i].FacePointers[0].IsOn());
                // If the first edge ends on ve[i], the wall goes down ve[i], across be[i] and up
                // ve[i+1]; otherwise it goes down ve[i+1], across be[i] and back up ve[i].
                bool isTailHeadAttached = EdgeContainsVertex(ve[i], face.EdgePointers2[0].SecondVertex());
                if (isTailHeadAttached)
                {
                    sd3dEdgePointer edgePointer = face.AddEdge(ve[i], true);
                    bool isTailAttached = false;
                    // be[i] is added forward only when the preceding edge pointer ends at be[i]'s
                    // first vertex.
                    if (edgePointer.SecondVertex() == be[i].Vertices[0])
                    {
                        isTailAttached = true;
                    }
                    face.AddEdge(be[i], isTailAttached);
                    face.AddEdge(ve[(i + 1) % ve.Length], false);
                }
                else
                {
                    sd3dEdgePointer edgePointer = face.AddEdge(ve[(i + 1) % ve.Length], true);
                    bool isTailAttached = false;
                    if (edgePointer.SecondVertex() == be[i].Vertices[0])
                    {
                        isTailAttached = true;
                    }
                    face.AddEdge(be[i], isTailAttached);
                    face.AddEdge(ve[i], false);
                }
                // The face's vertex list is the first vertex of each edge pointer, in loop order.
                for (int j = 0; j < face.EdgePointers2.Count; j++)
                {
                    face.AddVertex(face.EdgePointers2[j].FirstVertex());
                }
            }
            // The cap face is built after the walls because its orientation reads be[0]'s first
            // face pointer, which comes from a wall face built above.
            face = new sd3dFace();
            wallFaceList.Add(face);
            // A negative dot product between be[0]'s direction and that pointer's side direction
            // keeps the base edges in forward order; otherwise they are added in reverse.
            Rational n = sdMath.Dot(be[0].Vertices[1].rationalPoint - be[0].Vertices[0].rationalPoint, be[0].FacePointers[0].GetFace().FindEdgePointer(be[0]).first_side_direction());
            if (n < 0)
            {
                for (int i = 0; i < be.Length; i++)
                {
                    face.AddEdge(be[i], !be[0].FacePointers[0].IsOn());
                }
            }
            else
            {
                for (int i = be.Length - 1; i >= 0; i--)
                {
                    face.AddEdge(be[i], !be[0].FacePointers[0].IsOn());
                }
            }
            for (int j = 0; j < face.EdgePointers2.Count; j++)
            {
                face.AddVertex(face.EdgePointers2[j].FirstVertex());
            }
            // New faces, edges and vertices join the solid only after every face is complete.
            solid.Faces.AddRange(wallFaceList);
            solid.Edges.AddRange(ve);
            solid.Edges.AddRange(be);
            solid.Vertices.AddRange(bVerts);
            for (int i = 0; i < wallFaceList.Count; i++)
            {
                wallFaceList[i].UpdateNormal();
                wallFaceList[i].OwnerSolid = solid;
                var faceCsRat = new DisplayFaceCsRat();
                wallFaceList[i].DisplayFaceList.Add(faceCsRat);
                int VertexCnt = wallFaceList[i].VertexList.Count;
                for (int j = 0; j < VertexCnt; j++)
                {
                    faceCsRat.AddVertexOnce(wallFaceList[i].VertexList[j]);
                }
                faceCsRat.EdgePointers.AddRange(wallFaceList[i].EdgePointers2);
            }
            // The cap is the last face; its plane is set from a -Z normal after UpdateNormal,
            // whichever direction the extrusion went.
            wallFaceList[wallFaceList.Count - 1].CalculatePlaneFromNormal(new Point3DRat(0, 0, -1));
            // Topology is rebuilt before SetInitialize, so initialization sees the new faces and
            // edges.
            solid.RebuildTopology();
            solid.SetInitialize();
            return;
        }
        /// <summary>
        /// Lock-free add: combine onto the current delegate and publish with CompareExchange. If
        /// another thread changed the field in between, retry from the value it now holds.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void AddObjectChangedHandler(ObjectChangedHandler value)
        {
            ObjectChangedHandler seen = navigationHandler;
            ObjectChangedHandler before;
            do
            {
                before = seen;
                ObjectChangedHandler updated = (ObjectChangedHandler)Delegate.Combine(before, value);
                seen = Interlocked.CompareExchange(ref navigationHandler, updated, before);
            }
            while (!ReferenceEquals(seen, before));
        }
        /// <summary>
        /// Same retry loop with Delegate.Remove, which drops the last matching entry and leaves the
        /// list unchanged when value is absent.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void RemoveObjectChangedHandler(ObjectChangedHandler value)
        {
            ObjectChangedHandler seen = navigationHandler;
            ObjectChangedHandler before;
            do
            {
                before = seen;
                ObjectChangedHandler updated = (ObjectChangedHandler)Delegate.Remove(before, value);
                seen = Interlocked.CompareExchange(ref navigationHandler, updated, before);
            }
            while (!ReferenceEquals(seen, before));
        }
        /// <summary>
        /// Same lock-free combine loop, applied to the viewChanged field.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void AddViewChangedHandler(ViewChangedHandler value)
        {
            ViewChangedHandler seen = viewChanged;
            ViewChangedHandler before;
            do
            {
                before = seen;
                ViewChangedHandler updated = (ViewChangedHandler)Delegate.Combine(before, value);
                seen = Interlocked.CompareExchange(ref viewChanged, updated, before);
            }
            while (!ReferenceEquals(seen, before));
        }
        /// <summary>
        /// Same lock-free removal loop, applied to the viewChanged field.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void RemoveViewChangedHandler(ViewChangedHandler value)
        {
            ViewChangedHandler seen = viewChanged;
            ViewChangedHandler before;
            do
            {
                before = seen;
                ViewChangedHandler updated = (ViewChangedHandler)Delegate.Remove(before, value);
                seen = Interlocked.CompareExchange(ref viewChanged, updated, before);
            }
            while (!ReferenceEquals(seen, before));
        }
        /// <summary>
        /// Same lock-free combine loop, applied to the panHandler field.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void AddSelectionChangedHandler(GenericEventHandler value)
        {
            GenericEventHandler seen = panHandler;
            GenericEventHandler before;
            do
            {
                before = seen;
                GenericEventHandler updated = (GenericEventHandler)Delegate.Combine(before, value);
                seen = Interlocked.CompareExchange(ref panHandler, updated, before);
            }
            while (!ReferenceEquals(seen, before));
        }
    }
}
