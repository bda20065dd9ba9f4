/*
 * Builds polygon and revolved solid topology, picks the face under a screen point, and moves faces
 * of one solid into another during a boolean operation. In that operation this solid is the
 * container, A gives up faces and B receives them. The face flags IsProcessed, IsBuilt and
 * IsClipped are the shared state: SetFacesFlag and GetUnmarkedFaces set IsProcessed before
 * ApplyBooleanOperation reads it. Containment queries on Backup run only after
 * Backup.SetInitialize and Backup.PrepareFaces. The rest handles disposal, cloning, the end of a
 * vertex drag and an integral over the solid's planes.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using norvoTia.sdGeometry;
using norvoTia.View;
using Geometry.Integration;
using Geometry.Topology;
using Geometry2;
using Volume;

#pragma warning disable IDE0066 // Use 'switch' expression
namespace norvoTia.Objects.Solid
{
    public partial class sd3dSolid
    {

        /// <summary>
        /// Appends one closed polygon face built from the point loop, with its own vertices, edges
        /// and one display face.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void AddPolygonFace2(Point3DList dot)
        {
            // If turning the normal into rational form throws, the method returns before any
            // vertex, edge or face is created, so the solid is left unchanged.
            Point3D normal = sdMath.Normal(dot.ToArray());
            Point3DRat nml;
            nml = default;
            try
            {
                nml = normal.To3DRat;
            }
            catch
            {
                return;
            }
            // A new sd3dVertex is created for every input point, one per index, so sv[i] matches
            // dot[i].
            sd3dVertex[] sv = new sd3dVertex[dot.Count];
            int j = 0;
            int i;
            for (i = 0; i < dot.Count; i++)
            {
                sv[j] = new sd3dVertex(new Point3DRat(dot[i]), this);
                AddVertex(sv[j]);
                j++;
            }
            sd3dEdge[] se = new sd3dEdge[dot.Count];
            j = 0;
            int ig;
            for (ig = 0; ig < dot.Count; ig++)
            {
                // Edge ig runs from point ig to the next one, and the modulo closes the loop: for
                // 4 points the edges are 0-1, 1-2, 2-3 and 3-0.
                se[j] = new sd3dEdge(sv[ig], sv[(ig + 1) % dot.Count]);
                Edges.Add(se[j]);
                se[j].Flagged = true;
                j++;
            }

            sd3dFace face = new sd3dFace();
            int k;
            for (k = 0; k < dot.Count; k++)
            {
                face.AddVertex(sv[k]);
                // Vertex k and edge k are added in pairs in list order with true, the value the
                // revolved solid's top face also passes; its reversed bottom face passes false.
                face.AddEdge(se[k], true);
            }
            // The plane comes from the normal computed from the points, not from the new vertices.
            face.CalculatePlaneFromNormal(nml);
            face.OwnerSolid = this;

            // The display face must be filled after the face holds all its vertices and edges,
            // because it copies them from the face.
            DisplayFaceCsRat ds = new DisplayFaceCsRat();
            face.DisplayFaceList.Add(ds);

            int sl;
            for (sl = face.VertexList.Count, k = 0; k < sl; k++) { ds.AddVertexOnce(face.VertexList[k]); }
            ds.EdgePointers.AddRange(face.EdgePointers2);
            Faces.Add(face);

        }

        /// <summary>
        /// Create the corner points of a square centered on the origin.
        /// </summary>
        /// <param name="dim"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Point3DList CreateSquarePoints(double dim)
        {

            // The corners follow the order (-d,-d), (-d,d), (d,d), (d,-d) on z = 0, so dim is half
            // the side: dim = 1 gives a square of side 2.
            Point3DList points = new Point3DList();
            points.Add(new Point3D(-dim, -dim, 0));
            points.Add(new Point3D(-dim, dim, 0));
            points.Add(new Point3D(dim, dim, 0));
            points.Add(new Point3D(dim, -dim, 0));

            return points;
        }



        /// <summary>
        /// Determine the precise Face.
        /// </summary>
        /// <param name="pnt"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal sd3dFace PickFace(Point3D pnt)
        {

            // The pick ray is built in the active viewport only.
            sdViewport vp = Document.Viewports[Document.ActiveViewIndex];

            Point3DEx[] dot = new Point3DEx[2];
            // The screen point is unprojected at depth 0.01 and 0.99, giving two world points that
            // span a ray from near to far.
            dot[0] = new Point3DEx((decimal)pnt.X, (decimal)pnt.Y, 0.01m);
            dot[0] = new Point3DEx(Document.Renderer.GetWorldPointEx(dot[0].To3D, vp));
            dot[1] = new Point3DEx((decimal)pnt.X, (decimal)pnt.Y, 0.99m);
            dot[1] = new Point3DEx(Document.Renderer.GetWorldPointEx(dot[1].To3D, vp));

            Point3DExList pex = new Point3DExList();
            List<sd3dFace> vstk = new List<sd3dFace>();

            int i;
            Point3DRat p;

            // Each face's plane is cut by the line through the two ray points, and a face is kept
            // as a candidate when IsPointOutside returns true for that hit point.
            for (i = 0; i < Faces.Count; i++)
            {
                p = Faces[i].Plane.intersectPoint(dot[0].To3DRat, dot[1].To3DRat);
                if (Faces[i].IsPointOutside(p))
                {
                    // pex and vstk are filled in step, so index i in one matches index i in the
                    // other.
                    pex.Add(p.To3D.To3DEx);
                    vstk.Add(Faces[i]);
                }
            }

            // No candidate face means nothing was hit, and null is returned.
            if (pex.Count == 0)
            {
                return null;
            }
            int istk = 0;
            Line3DEx l = new Line3DEx(dot[0], dot[1]);
            // The nearest hit has the smallest position along the line from the near point. For
            // positions 0.4 then 0.2 the second face wins. The strict comparison keeps the earlier
            // face on a tie.
            decimal dst = l.GetIpos(pex[0]);
            decimal posn;

            for (i = 0; i < pex.Count; i++)
            {
                posn = l.GetIpos(pex[i]);
                if (posn < dst)
                {
                    dst = posn;
                    istk = i;
                }
            }
            if (vstk.Count > 0)
            {
                return vstk[istk];
            }
            return null;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ClearState()
        {

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void OffsetVertices(double z)
        {
            // The same z is passed to RebuildHull on every vertex of the solid.
            for (int i = 0; i < Vertices.Count; i++)
            {
                Vertices[i].RebuildHull(z);
            }
        }


        /// <summary>
        /// Initialize the flag to perform the subdivision process.
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal List<sd3dFace> GetUnmarkedFaces()
        {
            List<sd3dFace> vstk = new List<sd3dFace>();

            // The order matters: this solid's faces are cleared first and the children's faces are
            // marked after. A face object that also sits in a child's list therefore ends up
            // marked, and only faces not shared with a child are returned.
            SetFacesFlag(false);

            for (int i = 0; i < childSolids.Count; i++)
            {
                childSolids[i].SetFacesFlag(true);
            }

            for (int j = 0; j < Faces.Count; j++)
            {
                if (!Faces[j].IsProcessed)
                {
                    vstk.Add(Faces[j]);
                }
            }

            return vstk;
        }
        /// <summary>
        /// Check if any of the faces is already built.
        /// </summary>
        /// <param name="At"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool AnyFaceFlagged(List<sd3dFace> At)
        {
            // Stops at the first face whose IsBuilt is set; an empty list gives false.
            for (int j = 0; j < At.Count; j++)
            {
                if (At[j].IsBuilt) { return true; }
            }
            return false;
        }


        /// <summary>
        ///  Check for containment between two intersection surfaces.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool ApplyBooleanOperation(sd3dSolid A, sd3dSolid B, ObjectListRat dsi)
        {
            // Only the first branch can set ret to true, when a whole solid or child solid is
            // moved. The other branches move single faces and return false.
            bool ret = false;
            // The whole-solid test runs only when DirectFace is off and B has no EFaceList
            // entries.
            if (!dsi.DirectFace && B.EFaceList.Count == 0)
            {
                double diagonal, otherDiagonal;
                // The bounding box diagonal stands for size: this solid must be strictly larger
                // than A before it can contain it.
                diagonal = maxBoundPoint.Distance(minBoundPoint);
                otherDiagonal = A.maxBoundPoint.Distance(A.minBoundPoint);

                // Besides building the list, this call resets IsProcessed on this solid's faces
                // and sets it on its children's faces.
                List<sd3dFace> unmarkedFaces = GetUnmarkedFaces();
                bool anyFlagged = false;


                anyFlagged = AnyFaceFlagged(unmarkedFaces);

                if (diagonal > otherDiagonal && !anyFlagged && ContainsSolid(A))
                {
                    ret = true;
                    // B's faces and the faces of A's children are marked first. The loop below
                    // then moves only A's unmarked faces into B and makes B their owner.
                    B.SetFacesFlag(true);
                    for (int j = 0; j < A.childSolids.Count; j++)
                    {
                        A.childSolids[j].SetFacesFlag(true);
                    }

                    for (int i = 0; i < A.Faces.Count; i++)
                    {
                        if (!A.Faces[i].IsProcessed)
                        {
                            B.Faces.Add(A.Faces[i]);
                            A.Faces[i].OwnerSolid = B;
                        }
                    }
                }

                // The children's faces are unmarked again so each child can be tested on its own.
                // B's faces stay marked.
                for (int j = 0; j < A.childSolids.Count; j++)
                {
                    A.childSolids[j].SetFacesFlag(false);
                }
                B.SetFacesFlag(true);

                // A child with no built face has its bounds refreshed and is sized against this
                // solid's diagonal. If contained, its unprocessed faces move to B and are marked,
                // so a face shared by two children moves once.
                for (int j = 0; j < A.childSolids.Count; j++)
                {
                    anyFlagged = AnyFaceFlagged(A.childSolids[j].Faces);
                    if (!anyFlagged)
                    {
                        A.childSolids[j].UpdateBounds();
                        otherDiagonal = A.childSolids[j].maxBoundPoint.Distance(A.childSolids[j].minBoundPoint);

                        if (diagonal > otherDiagonal && ContainsSolid(A.childSolids[j]))
                        {
                            ret = true;
                            for (int k = 0; k < A.childSolids[j].Faces.Count; k++)
                            {
                                if (!A.childSolids[j].Faces[k].IsProcessed)
                                {
                                    B.Faces.Add(A.childSolids[j].Faces[k]);
                                    A.childSolids[j].Faces[k].OwnerSolid = B;
                                    A.childSolids[j].Faces[k].IsProcessed = true;
                                }
                            }
                        }
                    }
                }
            }
            // heightMap use IMHS
            else if (dsi.HeightMapUse)
            {
                // In half-space mode only a source of Kind 10 is handled, and built, processed,
                // clipped or empty faces are skipped.
                if (dsi.HalfSpaceTesting)
                {
                    if (A.Kind == 10)
                    {
                        for (int i = 0; i < A.Faces.Count; i++)
                        {
                            sd3dFace f = A.Faces[i];
                            if (f.VertexList.Count == 0) { continue; }
                            if (f.IsProcessed) { continue; }
                            if (f.IsBuilt) { continue; }
                            if (f.IsClipped) { continue; }
                            for (int j = 0; j < f.VertexList.Count; j++)
                            {
                                // Each vertex is measured against this solid's first face plane
                                // without normalising. Zero distances are passed over, and the
                                // first negative one clips the face into B. For distances 0, 0, -3
                                // the face moves on the third vertex; a face with no negative
                                // distance stays in A.
                                Mathematics.RationalNumbers.Rational r1 =
                                    Faces[0].Plane2.PointDistanceFromNonnormalizePlane(f.VertexList[j].rationalPoint);
                                if (r1 == 0) { continue; }
                                if (r1 < 0)
                                {
                                    f.IsClipped = true;
                                    B.Faces.Add(f);
                                    f.OwnerSolid = B;
                                    break;
                                }
                            }
                        }
                    }

                }
                else if (dsi.IgnoreFailFaceSubdivision && !dsi.IgnoreFailFaceContainment)
                {
                    if (A.Kind == 10)
                    {
                        // Without Backup nothing can be tested, so the method returns false before
                        // touching any face.
                        if (Backup == null) { return false; }
                        // Backup has to be initialised and have its face bounds computed before
                        // FindHitPlane or FindSurfacePointRat are called.
                        Backup.SetInitialize();
                        Backup.PrepareFaces();
                        for (int i = 0; i < A.Faces.Count; i++)
                        {
                            sd3dFace f = A.Faces[i];
                            if (f.VertexList.Count == 0) { continue; }
                            if (f.IsProcessed) { continue; }
                            if (f.IsBuilt) { continue; }
                            if (f.IsClipped) { continue; }
                            for (int j = 0; j < f.VertexList.Count; j++)
                            {
                                Point3DRat point = f.VertexList[j].rationalPoint;
                                sdPlaneRat pln;
                                if (dsi.UnderFaceContainment)
                                {

                                    // With UnderFaceContainment, the vertex is tested against the
                                    // Backup plane it hits. A vertex with no hit plane is skipped,
                                    // and the continue below keeps the surface-point test from
                                    // running in this mode.
                                    pln = Backup.FindHitPlane(point);
                                    if (pln == null) { continue; }
                                    if (pln.PointDistanceFromNonnormalizePlane(point) < 0)
                                    {
                                        f.IsClipped = true;
                                        B.Faces.Add(f);
                                        f.OwnerSolid = B;
                                        break;
                                    }
                                    continue;
                                }
                                // Otherwise the face is clipped when Backup's surface point for
                                // the vertex lies higher in z than the vertex itself.
                                Point3DRat rt = new Point3DRat(Backup.FindSurfacePointRat(point));
                                if (rt.z > f.VertexList[j].rationalPoint.z
                                        && rt.x != 999
                                        && rt.y != 999
                                        && rt.z != 999)
                                {
                                    f.IsClipped = true;
                                    B.Faces.Add(f);
                                    f.OwnerSolid = B;
                                    break;
                                }
                            }
                        }
                    }

                }
            }
            // no HeightMap use IMRS
            else
            {
                // containment calc
                bool prepareBackup = true;
                // Here a face of A is tested only if it is not built or clipped, has no inner
                // faces, and every vertex is marked Intersect or Merged. With 4 vertices and 3
                // marked it is skipped. A face with no vertices passes this count, since 0 equals
                // 0.
                for (int i = 0; i < A.Faces.Count; i++)
                {
                    sd3dFace f = A.Faces[i];
                    if (f.IsBuilt) { continue; }
                    if (f.IsClipped) { continue; }
                    if (f.InnerFaces.Count != 0) { continue; }
                    int l = 0;
                    for (int j = 0; j < f.VertexList.Count; j++)
                    {
                        if (f.VertexList[j].Intersect || f.VertexList[j].Merged) { l++; }
                    }
                    if (f.VertexList.Count != l) { continue; }

                    // Backup is prepared once, on the first face that qualifies, so no work is
                    // done when none does; a missing Backup ends the method there.
                    if (prepareBackup)
                    {
                        if (Backup == null) { return ret; }
                        Backup.SetInitialize();
                        Backup.PrepareFaces();
                        prepareBackup = false;
                    }
                    // The face's own coordinate system is built first, because the transformed
                    // vertices and their average point depend on its matrices. That average is the
                    // point tested for containment in Backup.
                    f.BuildCoordinateSystem();
                    Point3DRat[] pw = f.GetTransformedVertices(f.ForwardMatrix, f.InverseMatrix);
                    Point3DRat fcor = f.AveragePoint(pw);
                    if (Backup.IsContain(fcor))
                    {
                        f.IsClipped = true;
                        B.Faces.Add(f);
                        f.OwnerSolid = B;
                    }
                }
            }
            return ret;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ResetTopology()
        {

        }

        /// <summary>
        /// Marks the vertices that are determined to be containment in the process of
        /// subdivision for each containment element.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void MarkVertexOwners()
        {
            // The dictionary serves as a set, so a vertex shared by several faces calls
            // AddFacesToSolid once. Faces with cached data are skipped.
            Dictionary<sd3dVertex, bool> hd = new Dictionary<sd3dVertex, bool>();
            for (int i = 0; i < Faces.Count; i++)
            {
                if (Faces[i].HasCachedData) { continue; }
                for (int j = 0; j < Faces[i].VertexList.Count; j++)
                {
                    sd3dVertex v = Faces[i].VertexList[j];
                    if (hd.ContainsKey(v)) { continue; }
                    hd.Add(v, true);
                    v.AddFacesToSolid(this);
                }
            }
        }

        /// <summary>
        /// Compute the bounds of every face.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void PrepareFaces()
        {
            // Called on Backup before its hit and containment queries, which rely on these bounds.
            for (int i = 0; i < Faces.Count; i++)
            {
                Faces[i].ComputeBounds();
            }
        }




        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void SetFacesFlag(bool flg)
        {
            for (int i = 0; i < Faces.Count; i++)
            {
                // Sets IsProcessed on every face; the callers above use it to mark a whole solid
                // at once before testing faces.
                Faces[i].IsProcessed = flg;
            }
        }


        /// <summary>
        /// Finishing state(Releasing the occupied buffer etc.).
        /// </summary>
        /// <param name="disposing"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Dispose(bool disposing)
        {
            // Geometry is cleared before the base dispose runs, and the buffer references are
            // dropped afterwards.
            ClearGeometry();
            base.Dispose(disposing);
            indexBuffer = null;
            faceFlags = null;
            colorData = null;
            normals = null;
            lightValues = null;
            texture = null;
            indexBuffer = null;
            edgeLengths = null;
            cornerIndices = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal sd3dSolid Clone2()
        {
            // The copy's vertices are indexed by this solid's order. The loop therefore needs
            // CloneInto and CopyInto to leave at least as many vertices in the same order.
            sd3dSolid ss = new sd3dSolid();
            CloneInto(ss);
            CopyInto(ss);

            for (int i = 0; i < Vertices.Count; i++)
            {
                // Intersect and IsFlagged are copied by hand after the two copy calls.
                ss.Vertices[i].Intersect = Vertices[i].Intersect;
                ss.Vertices[i].IsFlagged = Vertices[i].IsFlagged;
            }
            return ss;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void EndMoveMotion(bool undo)
        {
            motionState.Selection.m_sObject.Clear();
            motionState.Selection.EndMotion();
            if (editEntities == null) { return; }

            // p2 starts as the vertex's current position. Object snap wins over polar tracking,
            // and either one gives a world point that becomes p2.
            Point3D p2 = GetVertex(motionState.Index);
            if (document.ObjectSnap && document.Osnap.SnapType != norvoTia.External.Rendering.OSnapType.none)
            {
                p2 = document.Osnap.WorldPoint;
                SetWorldVertex(motionState.Index, document.Osnap.WorldPoint);
            }
            else if (document.Polar.PolarStatus)
            {
                p2 = document.Polar.LastPoint;
                SetWorldVertex(motionState.Index, p2);
            }
            else
            {
                // Without snap or polar the vertex is placed from the screen point. p2 keeps the
                // position read before the move, and that value goes to MoveObject.
                SetWindowVertex(motionState.Index, motionState.ScreenPoint);
            }


            if (undo)
            {
                // The move is reported to the document only when undo is requested.
                document.MoveObject(this, p2, motionState.Index);
            }

            motionState.ScreenPoint.x = 10000;
            if (editEntities != null)
            {
                for (int i = 0; i < editEntities.Count; i++)
                {
                    // Edit entities that are sdInsert are removed from the list without being
                    // disposed.
                    if (!(editEntities[i] is sdInsert))
                    {
                        editEntities[i].Dispose(true);
                    }
                }
                editEntities.Clear();
                editEntities = null;
            }
            motionState.Release();
            motionState = null;
            if (editVertexIndices != null)
            {
                editVertexIndices.Clear();
                editVertexIndices = null;
            }
            // All edit state, the motion state and the document's object list are cleared before
            // Regen redraws the solid.
            document.Objects.Clear();
            Regen();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal double ComputeArea()
        {
            // The integrator runs over the planes built from this solid, and the absolute value
            // makes the result independent of the total's sign.
            FaceIntegrator integrator = new FaceIntegrator();
            SolidPlaneBuilder planes = new SolidPlaneBuilder(this);
            integrator.Integrate(planes);
            return Math.Abs(integrator.TotalIntegral);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void WriteWireVertex(float[] wireLine, float[] colorLine, ref int count, ref int NumVert)
        {

        }

        /// <summary>
        /// Builds the solid by copying a profile c times, each copy rotated about the z axis and
        /// raised, then closing both ends with cap faces.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void CreateRevolvedSolid(Point2DList pl2, sdMatrix t3, double ag, int c, double hth)
        {
            int i, j;
            Point3DList al3 = new Point3DList();
            for (i = 0; i < pl2.Count; i++)
            {
                al3.Add(new Point3D(pl2[i]));
            }
            // The profile is lifted to z = 0 and moved by t3 before any copy is made.
            t3.TransFormPts(al3, al3.Count);

            int l = al3.Count;
            SolidMesh[] rings = new SolidMesh[l];
            EdgeSet[] edgeSets = new EdgeSet[l * 3];

            for (i = 0; i < rings.Length; i++)
            {
                rings[i] = new SolidMesh();
            }
            for (i = 0; i < edgeSets.Length; i++)
            {
                edgeSets[i] = new EdgeSet();
            }
            Point3D p3 = new Point3D(0, 0, 1);
            Point3D p4 = new Point3D(0, 0, -1);
            Point3DList al2 = new Point3DList();
            sdMatrix t2 = new sdMatrix();

            Point3DList l1 = new Point3DList(al3);
            // Copy i is rotated by i times ag about the z axis through the origin and raised by i
            // times hth/c. For c = 4 and hth = 8 the heights are 0, 2, 4 and 6, so the last copy
            // stays below hth.
            double h2 = hth / c;

            double ag1 = 0;
            for (i = 0; i < c; i++)
            {
                l1 = new Point3DList(al3);
                t2.SetIdentity();
                t2.Rotate(new Point3D(0, 0, 1), new Point3D(0, 0, 0), ag1);
                t2.Translate(0, 0, h2 * i);
                t2.TransFormPts(l1, l1.Count);
                // al2 holds c blocks of l points each, so al2[i + l*j] is profile point i in copy
                // j.
                al2.AddRange(l1);
                ag1 += ag;
            }

            for (i = 0; i < l; i++)
            {
                for (j = 0; j < c; j++)
                {
                    // Ring i gathers profile point i across all c copies, giving c vertices per
                    // ring, with vertex 0 from the first copy.
                    Point3D p1 = al2[i + l * j];
                    sd3dVertex v = new sd3dVertex(new Point3DRat(p1), this);
                    Vertices.Add(v);
                    rings[i].Points[j] = p1;
                    rings[i].Vertices.Add(v);
                }
                rings[i].Index = c;
            }

            // The edge sets are filled here. The cap loops below read Edges[0] and the last entry
            // of the sets they index.
            BuildRevolvedTopology(l, rings, edgeSets, false);

            // The first cap joins vertex 0 of each ring, which comes from the unraised copy, in
            // profile order, with normal +z.
            sd3dFace face = new sd3dFace();
            Faces.Add(face);
            for (i = 0; i < l; i++)
            {
                face.AddVertex(rings[i].Vertices[0]);
                face.AddEdge(edgeSets[i * 2 + 1 % l].Edges[0], true);
                edgeSets[i * 2 + 1 % l].Edges[0].Flagged = true;
            }
            face.CalculatePlaneFromNormal(new Point3DRat(p3));
            face.OwnerSolid = this;

            face = new sd3dFace();
            Faces.Add(face);

            // The second cap walks the rings in reverse and uses each ring's last vertex and last
            // edge with false, with normal -z, so it faces the other way.
            for (i = l - 1; i >= 0; i--)
            {
                int num = edgeSets[i * 2 + 1 % l].Edges.Count;
                face.AddVertex(rings[i].Vertices[rings[i].Vertices.Count - 1]);
                face.AddEdge(edgeSets[i * 2 + 1 % l].Edges[num - 1], false);
                edgeSets[i * 2 + 1 % l].Edges[num - 1].Flagged = true;
            }
            face.CalculatePlaneFromNormal(new Point3DRat(p4));
            face.OwnerSolid = this;

            // Every face in Faces gets a display face filled the same way as in AddPolygonFace2.
            for (i = 0; i < Faces.Count; i++)
            {
                Faces[i].OwnerSolid = this;
                DisplayFaceCsRat ds = new DisplayFaceCsRat();
                Faces[i].DisplayFaceList.Add(ds);

                int sl = Faces[i].VertexList.Count;
                for (j = 0; j < sl; j++)
                {
                    ds.AddVertexOnce(Faces[i].VertexList[j]);
                }
                ds.EdgePointers.AddRange(Faces[i].EdgePointers2);
            }
            // Bounds and triangles are rebuilt only after all faces are complete.
            UpdateBounds();
            RebuildTriangles();

            return;
        }
    }
}
