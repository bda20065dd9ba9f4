/*
 * Handles several jobs for one rational-coordinate boundary solid made of Vertices, Edges and
 * Faces lists: comparing and cloning it, dragging it by a vertex, checking its topology, splitting
 * it into separate bodies, drawing its shaded, reflected and wire passes, turning it into a
 * polyface, and cutting a cross-section. Most methods walk those three lists by position, so list
 * order matters. For example, ValidateSolid renumbers ids to match list positions, and
 * IsGeometryEqual then compares those ids position by position. The NeedsRebuild flag is set when
 * the faces change and cleared by DrawSolidBody once the mesh is rebuilt. CreateSection runs a
 * fixed sequence: clone the solid, move it into the plane's frame, subtract a large flat cutter,
 * then move both back.
 */
using System;
using System.Collections.Generic;
using norvoTia.sdGeometry;
using Mathematics.RationalNumbers;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using norvoTia.SymbolTable;

namespace norvoTia.Objects.Solid
{
    public partial class sd3dSolid : sdBase, norvoTia.Interface.ILit, norvoTia.Interface.IShadingstatus, Drawing2.GouraudObject, norvoTia.Professional.IParallel
    {
        #region Clone
        /// <summary>
        /// Compares the two solids element by element in list order, so solids holding the same
        /// parts in a different order count as unequal. The cheap checks come first: counts, then
        /// vertex ids, edge indices and face ids. The costly SameAs and IsEquivalentTo checks run
        /// only if all of those match. The other solid is dereferenced straight away, so it must
        /// not be null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool IsGeometryEqual(sd3dSolid other)
        {
            if (Vertices.Count != other.Vertices.Count)
            {
                return false;
            }
            for (int a = 0; a < Vertices.Count; a++)
            {
                if (Vertices[a].Id != other.Vertices[a].Id)
                {
                    return false;
                }
            }
            if (Edges.Count != other.Edges.Count)
            {
                return false;
            }
            for (int a = 0; a < Edges.Count; a++)
            {
                if (Edges[a].Index != other.Edges[a].Index)
                {
                    return false;
                }
            }
            if (Faces.Count != other.Faces.Count)
            {
                return false;
            }
            for (int a = 0; a < Faces.Count; a++)
            {
                if (Faces[a].FaceId != other.Faces[a].FaceId)
                {
                    return false;
                }
            }
            // Reached only when every count and id already matches, so the deep checks can pair
            // elements by index without further guarding.
            for (int a = 0; a < Vertices.Count; a++)
            {
                if (!Vertices[a].SameAs(other.Vertices[a]))
                {
                    return false;
                }
            }
            for (int a = 0; a < Edges.Count; a++)
            {
                if (!Edges[a].IsEquivalentTo(other.Edges[a]))
                {
                    return false;
                }
            }
            for (int a = 0; a < Faces.Count; a++)
            {
                if (!Faces[a].IsEquivalentTo(other.Faces[a]))
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Calls ReverseWinding on each face in list order; the loop itself changes nothing else on
        /// the solid.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ResetFaces()
        {
            for (int a = 0; a < Faces.Count; a++)
            {
                Faces[a].ReverseWinding();
            }
        }
        /// <summary>
        /// Builds a new solid in three copy steps whose order is fixed: CloneInto, then CopyInto,
        /// then CopyTopologyTo. It regenerates the copy and adds the elapsed time, including the
        /// Regen, to cloneTime.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override sdBase Clone()
        {
            Time.TimeGetTimeObj timer = new Time.TimeGetTimeObj();
            timer.GetBeginTime();
            sd3dSolid ret = new sd3dSolid();
            try
            {
                // Any exception while copying is passed on to the caller, so a partly filled
                // clone is never returned.
                CloneInto(ret);
                CopyInto(ret);
                CopyTopologyTo(ret);
            }
            catch (Exception)
            {
                throw;
            }
            // Regen runs only when all three copy steps finished, so derived data is built from a
            // complete copy.
            ret.Regen();
            timer.GetEndTime();
            // cloneTime is a running total that grows by one measurement on every Clone call.
            cloneTime += timer.GetDisplayTime();
            return ret;
        }

        /// <summary>
        /// Both the target point and the vertex's round-tripped position go through the same
        /// GetMapPoint call, so their difference is measured in one consistent frame. For example,
        /// if the vertex maps back to (3,2,0) and the target maps to (5,2,0), the offset is (2,0,0)
        /// and the vertex is asked to move to loc + (2,0,0).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SetWindowVertex(int vertexNum, norvoTia.sdGeometry.Point2D pt1)
        {
            norvoTia.sdGeometry.Point3D pos = document.GetMapPoint(new norvoTia.sdGeometry.Point2D(pt1.X, pt1.Y));
            norvoTia.sdGeometry.Point3D loc = GetVertex(vertexNum);
            norvoTia.sdGeometry.Point3D win = document.GetWindowPoint(loc);
            norvoTia.sdGeometry.Point3D win1 = document.GetMapPoint(new norvoTia.sdGeometry.Point2D(win.X, win.Y));
            norvoTia.sdGeometry.Point3D offset = pos - win1;
            SetWorldVertex(vertexNum, loc + offset);
        }
        /// <summary>
        /// Reports no vertex hit for any point and size.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int SelectVertexNum(norvoTia.sdGeometry.Point2D point, int size)
        {
            return -1;
        }
        /// <summary>
        /// Moves the whole solid, not just one vertex, by the gap between the target and the chosen
        /// VertexList entry. An index at or past the list's end leaves the solid unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SetWorldVertex(int vertexNum, norvoTia.sdGeometry.Point3D point)
        {
            if (vertexNum >= VertexList.Count)
            {
                return;
            }
            norvoTia.sdGeometry.Point3D offset = point - VertexList[vertexNum];
            Move(offset);
            // The flag is raised before Regen so the regeneration runs with the solid marked as
            // changed.
            needsRegen = true;
            Regen();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Regen()
        {
            // Adds nothing to the base regeneration.
            base.Regen();
            return;
        }
        #endregion

        #region solid varidation
        /// <summary>
        /// Runs ValidateSolid with null, which makes it use a fresh default ObjectListRat.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool VaridationSolid()
        {
            return ValidateSolid(null);
        }
        /// <summary>
        /// Returns true at the first face whose Plane2 normal equals the rational zero vector
        /// exactly; a very small nonzero normal does not count. An empty face list gives false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool HasZeroNormalFace()
        {
            for (int a = 0; a < Faces.Count; a++)
            {
                if (Faces[a].Plane2.normal().Equal(norvoTia.sdGeometry.Point3DRat.Zero))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Collects failing faces, edges and vertices, then returns only a pass or fail result; the
        /// failure lists are thrown away.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool ValidateSolid(ObjectListRat objectList)
        {
            // A null option set is replaced by a default one, so callers may pass null.
            if (objectList == null)
            {
                objectList = new ObjectListRat();
            }
            // NoVaridation returns true before SetInitialize and the renumbering, so the solid is
            // left exactly as it was.
            if (objectList.NoVaridation)
            {
                return true;
            }
            SetInitialize();
            int a;
            List<sd3dFace> FailFaceList = new List<sd3dFace>();
            List<sd3dEdge> FailEdgeList = new List<sd3dEdge>();
            List<sd3dVertex> FailVertexList = new List<sd3dVertex>();
            List<sd3dFace> failEmptyLoop = new List<sd3dFace>();
            List<sd3dFace> failExcepDisplayFace = new List<sd3dFace>();
            // Ids and indices are reset to list positions. After this, the id checks in
            // IsGeometryEqual compare positions within the two lists.
            for (a = 0; a < Vertices.Count; a++) Vertices[a].SetId(a);
            for (a = 0; a < Edges.Count; a++) Edges[a].SetIndex(a);
            for (a = 0; a < Faces.Count; a++) Faces[a].SetPartIndex(a);
            // A face fails if it has no display face or no triangles. The extra display-face check
            // runs only when the options ask for it.
            for (a = 0; a < Faces.Count; a++)
            {
                if (Faces[a].DisplayFaceList.Count == 0)
                {
                    FailFaceList.Add(Faces[a]);
                }
                if (Faces[a].Triangles.Count == 0)
                {
                    failEmptyLoop.Add(Faces[a]);
                }
                if (objectList.CheckDisplayFaceVaridation)
                {
                    if (!Faces[a].CheckDisplayFaceVaridation())
                    {
                        failExcepDisplayFace.Add(Faces[a]);
                    }
                }
            }
            // Each edge must be shared by an even number of faces, and at least two. For example,
            // counts 2 and 4 pass, while 0, 1 and 3 fail.
            for (a = 0; a < Edges.Count; a++)
            {
                if (Edges[a].FacePointers.Count < 2 || Edges[a].FacePointers.Count % 2 != 0)
                {
                    FailEdgeList.Add(Edges[a]);
                }
            }
            // A vertex used by fewer than two faces is recorded as a failure.
            for (a = 0; a < Vertices.Count; a++)
            {
                if (Vertices[a].FaceList.Count < 2)
                {
                    FailVertexList.Add(Vertices[a]);
                }
            }
            // The order of these checks does not change the result: any non-empty failure list
            // makes the solid invalid.
            if (FailFaceList.Count > 0)
            {
                return false;
            }
            if (FailEdgeList.Count > 0)
            {
                return false;
            }
            if (FailVertexList.Count > 0)
            {
                return false;
            }
            if (failEmptyLoop.Count > 0)
            {
                return false;
            }
            if (failExcepDisplayFace.Count > 0)
            {
                return false;
            }
            return true;
        }
        #endregion

        /// <summary>
        /// Splits the solid into parts by claiming faces, then nests any part that lies inside
        /// another part into that part. The result is a list of new solids.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<sd3dSolid> SeparateUnConnectedPart()
        {
            List<sd3dSolid> ret = new List<sd3dSolid>();
            sd3dSolid solid;
            int a, b;
            // In the single-body case the new solid takes the same face and vertex objects, not
            // copies, and each face's OwnerSolid is changed to the new solid.
            if (IsSingleBody)
            {
                solid = new sd3dSolid();
                solid.Transform = new norvoTia.sdGeometry.sdMatrix(this.Transform.mat);
                ret.Add(solid);
                solid.document = document;
                for (a = 0; a < Faces.Count; a++)
                {
                    solid.Faces.Add(Faces[a]);
                    Faces[a].OwnerSolid = solid;
                }
                solid.Vertices.AddRange(Vertices);
                solid.Edges.AddRange(Edges);
                solid.EDisplayFace.AddRange(EDisplayFace);
                solid.UpdateBounds();
                solid.PrepareFaces();
                solid.document = document;
                solid.NeedsRebuild = true;
                solid.IsSeparated = true;
                solid.smoothNormalsDirty = true;
                solid.IsCached = true;
                // Renumbers the shared vertices 0 to n-1 in list order.
                for (b = 0; b < Vertices.Count; b++) Vertices[b].Id = b;
                return ret;
            }
            // Clears both face flags so the claiming pass below starts with every face unclaimed.
            for (a = 0; a < Faces.Count; a++)
            {
                Faces[a].IsProcessed = false;
                Faces[a].IsClipped = false;
            }
            sd3dSolid newSolid;
            // A face not yet marked IsClipped seeds a new part. MarkVertexOwners is then called on
            // that part while it holds only its seed face. How many parts result depends on which
            // faces that call marks as claimed.
            for (a = 0; a < Faces.Count; a++)
            {
                if (Faces[a].IsClipped == false)
                {
                    newSolid = new sd3dSolid();
                    newSolid.Transform = new norvoTia.sdGeometry.sdMatrix(this.Transform.mat);
                    ret.Add(newSolid);
                    newSolid.Faces.Add(Faces[a]);
                    Faces[a].IsClipped = true;
                    Faces[a].OwnerSolid = newSolid;
                    newSolid.MarkVertexOwners();
                }
            }
            // One part means the solid is connected, so a full Clone of this solid is returned in
            // place of the part built from the moved faces.
            if (ret.Count == 1)
            {
                ret.Clear();
                ret.Add(this.Clone() as sd3dSolid);
                return ret;
            }
            // Parts are removed back to front so the indices still to be visited stay valid.
            for (b = ret.Count - 1; b >= 0; b--)
            {
                if (ret[b].Faces.Count == 0)
                {
                    ret.RemoveAt(b);
                }
            }
            // Each remaining part gets its topology, bounds and face data rebuilt, and is tied to
            // this document.
            for (a = 0; a < ret.Count; a++)
            {
                ret[a].RebuildTopology();
                ret[a].UpdateBounds();
                ret[a].PrepareFaces();
                ret[a].SetInitialize();
                ret[a].document = document;
            }
            // The parts are sorted with the volume comparer, using Descending set to false.
            Geometry.Sorting.VolumeComparer disp = new Geometry.Sorting.VolumeComparer();
            disp.Descending = false;
            ret.Sort(disp);
            // Both loops run backwards. When part b contains part a, a's faces, edges and vertices
            // are appended to b, a is added to b's childSolids, and a is removed. For example, an
            // outer shell around an inner shell becomes one solid holding both.
            for (a = ret.Count - 1; a >= 0; a--)
            {
                for (b = ret.Count - 1; b >= 0; b--)
                {
                    if (a != b)
                    {
                        if (ret[b].ContainsSolid(ret[a]))
                        {
                            ret[b].childSolids.Add(ret[a]);
                            ret[b].Faces.AddRange(ret[a].Faces);
                            ret[b].Edges.AddRange(ret[a].Edges);
                            ret[b].Vertices.AddRange(ret[a].Vertices);
                            ret.RemoveAt(a);
                            break;
                        }
                    }
                }
            }
            return ret;
        }

        #region ObjectType and ObjectDraw
        /// <summary>
        /// Returns false and draws nothing when the solid is frozen or not visible in this
        /// renderer. Shaded mode draws with mesh mode 1 and takes priority over Gouraud mode, which
        /// uses mode 2. The method returns true even when neither mode is on.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        bool Drawing2.GouraudObject.DrawPolyfaceFast(norvoTia.External.Rendering.IRenderer render)
        {
            if (Frozen) return false;

            if (!IsVisibleIn(render))
                return false;
            if (ShadedOn || GouraudOn)
            {
                render.NoLightColor(LineColor._colorOgl);
            }
            if (ShadedOn)
            {
                DrawMesh(render, 1, false, false);
            }
            else if (GouraudOn)
            {
                DrawMesh(render, 2, false, false);
            }
            return true;
        }

        /// <summary>
        /// Accepts the interface call and draws nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void Drawing2.GouraudObject.DrawShadowStencil(norvoTia.External.Rendering.IRenderer render)
        {
        }

        /// <summary>
        /// For each flagged triangle, each of its three edges is pushed away to form a quad, drawn
        /// directly through OpenGL immediate mode rather than through the renderer. Each endpoint v
        /// gets a far point v + (v - dir) * 100. For example, with v = (1,0,0) and dir = (0,0,1),
        /// the far point is (101,0,-100).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DrawShadowVolumes(float[] LightSourceNegDir)
        {
            for (int i = 0; i < Triangles.Count; i++)
            {
                if (Triangles[i].IsFlagged)
                    for (int j = 0; j < 3; j++)
                    {
                        int index1 = Triangles[i].RealIndex[j];
                        // Wraps the triangle's corner positions so the third edge runs from corner
                        // 2 back to corner 0.
                        int index2 = (j + 1) % 3;
                        int index3 = Triangles[i].RealIndex[index2];
                        Point3D maxPoint1 = new Point3D();
                        Point3D maxPoint2 = new Point3D();
                        maxPoint1.x = ((double)Vertices[index1].rationalPoint.x - LightSourceNegDir[0]) * 100.0;
                        maxPoint1.y = ((double)Vertices[index1].rationalPoint.y - LightSourceNegDir[1]) * 100.0;
                        maxPoint1.z = ((double)Vertices[index1].rationalPoint.z - LightSourceNegDir[2]) * 100.0;
                        maxPoint2.x = ((double)Vertices[index3].rationalPoint.x - LightSourceNegDir[0]) * 100.0;
                        maxPoint2.y = ((double)Vertices[index3].rationalPoint.y - LightSourceNegDir[1]) * 100.0;
                        maxPoint2.z = ((double)Vertices[index3].rationalPoint.z - LightSourceNegDir[2]) * 100.0;
                        // Four vertices in the order near1, far1, near2, far2 make a triangle
                        // strip of two triangles that covers the extruded edge.
                        OpenGl.Gl.glBegin(OpenGl.Gl.GL_TRIANGLE_STRIP);
                        OpenGl.Gl.glVertex3d((double)Vertices[index1].rationalPoint.x, (double)Vertices[index1].rationalPoint.y, (double)Vertices[index1].rationalPoint.z);
                        OpenGl.Gl.glVertex3d((double)Vertices[index1].rationalPoint.x + maxPoint1.x, (double)Vertices[index1].rationalPoint.y + maxPoint1.y, (double)Vertices[index1].rationalPoint.z + maxPoint1.z);
                        OpenGl.Gl.glVertex3d((double)Vertices[index3].rationalPoint.x, (double)Vertices[index3].rationalPoint.y, (double)Vertices[index3].rationalPoint.z);
                        OpenGl.Gl.glVertex3d((double)Vertices[index3].rationalPoint.x + maxPoint2.x, (double)Vertices[index3].rationalPoint.y + maxPoint2.y, (double)Vertices[index3].rationalPoint.z + maxPoint2.z);
                        OpenGl.Gl.glEnd();
                    }
            }
        }

        /// <summary>
        /// Accepts the interface call and draws nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void Drawing2.GouraudObject.DrawShadow(norvoTia.External.Rendering.IRenderer render)
        {
        }

        /// <summary>
        /// Draws the body four times. Each pass reloads the given matrix, translates it by (4,0,0),
        /// (-4,0,0), (0,4,0) or (0,-4,0), and sends the result as the object matrix uniform.
        /// Reloading each time keeps the offsets from adding up. The uniform goes to whichever
        /// shader program is current.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DrawShadowOffsets(norvoTia.External.Rendering.IRenderer render, double[,] matrix)
        {
            norvoTia.sdGeometry.sdMatrix RotateMat = new norvoTia.sdGeometry.sdMatrix();
            float[] FMatrix = new float[16];
            double[] DMatrix = new double[16];
            double x = 0.0;
            norvoTia.sdGeometry.sdMatrix.Past4x4to16Matrix(matrix, DMatrix);
            double method = 4.0;
            RotateMat.SetIdentity();
            norvoTia.sdGeometry.sdMatrix.PastOpenGL16to4x4Matrix(DMatrix, RotateMat.mat);
            // method holds the offset distance of 4, and x holds 0 for the other two axes.
            RotateMat.Translate(method, x, x);
            norvoTia.sdGeometry.sdMatrix.Past4x4to16MatrixOpenGL(RotateMat.mat, DMatrix);
            // The uniform call takes floats, so the double matrix is narrowed element by element.
            for (int i = 0; i < 16; i++)
            {
                FMatrix[i] = (float)DMatrix[i];
            }
            OpenGl.Gl.glUniformMatrix4fvARB(render.DepthShadersEx.ObjectMvpIndex, 1, OpenGl.Gl.GL_FALSE, FMatrix);
            DrawSolidBody(render);
            norvoTia.sdGeometry.sdMatrix.Past4x4to16Matrix(matrix, DMatrix);
            RotateMat.SetIdentity();
            norvoTia.sdGeometry.sdMatrix.PastOpenGL16to4x4Matrix(DMatrix, RotateMat.mat);
            RotateMat.Translate(-method, x, x);
            norvoTia.sdGeometry.sdMatrix.Past4x4to16MatrixOpenGL(RotateMat.mat, DMatrix);
            for (int i = 0; i < 16; i++)
            {
                FMatrix[i] = (float)DMatrix[i];
            }
            OpenGl.Gl.glUniformMatrix4fvARB(render.DepthShadersEx.ObjectMvpIndex, 1, OpenGl.Gl.GL_FALSE, FMatrix);
            DrawSolidBody(render);
            norvoTia.sdGeometry.sdMatrix.Past4x4to16Matrix(matrix, DMatrix);
            RotateMat.SetIdentity();
            norvoTia.sdGeometry.sdMatrix.PastOpenGL16to4x4Matrix(DMatrix, RotateMat.mat);
            RotateMat.Translate(x, method, x);
            norvoTia.sdGeometry.sdMatrix.Past4x4to16MatrixOpenGL(RotateMat.mat, DMatrix);
            for (int i = 0; i < 16; i++)
            {
                FMatrix[i] = (float)DMatrix[i];
            }
            OpenGl.Gl.glUniformMatrix4fvARB(render.DepthShadersEx.ObjectMvpIndex, 1, OpenGl.Gl.GL_FALSE, FMatrix);
            DrawSolidBody(render);
            norvoTia.sdGeometry.sdMatrix.Past4x4to16Matrix(matrix, DMatrix);
            RotateMat.SetIdentity();
            norvoTia.sdGeometry.sdMatrix.PastOpenGL16to4x4Matrix(DMatrix, RotateMat.mat);
            RotateMat.Translate(x, -method, x);
            norvoTia.sdGeometry.sdMatrix.Past4x4to16MatrixOpenGL(RotateMat.mat, DMatrix);
            for (int i = 0; i < 16; i++)
            {
                FMatrix[i] = (float)DMatrix[i];
            }
            OpenGl.Gl.glUniformMatrix4fvARB(render.DepthShadersEx.ObjectMvpIndex, 1, OpenGl.Gl.GL_FALSE, FMatrix);
            DrawSolidBody(render);
        }

        /// <summary>
        /// The mesh is rebuilt at most once per change: the flag is cleared right after
        /// PrepareMeshForVersion.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DrawSolidBody(norvoTia.External.Rendering.IRenderer render)
        {
            if (NeedsRebuild)
            {
                PrepareMeshForVersion(render);
                NeedsRebuild = false;
            }
            // Shaded and Gouraud modes draw the prepared mesh and stop there. Otherwise only edges
            // marked Flagged are drawn, such as those set by BuildFromOutline.
            if (GouraudOn || ShadedOn)
            {
                render.DrawShadeMesh(m_draw, true, true);
                return;
            }


            for (int C = 0; C < Edges.Count; C++)
            {
                if (Edges[C].Flagged)
                    Edges[C].DrawEdge(render);
            }
        }

        /// <summary>
        /// Draws only if the solid has a reflection and the cache reports reflectionDrawn. It draws
        /// a mirrored copy by scaling z by -1 about the point (middlePoint.x, middlePoint.y, ground
        /// height).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void Drawing2.GouraudObject.DrawReflection(norvoTia.External.Rendering.IRenderer render)
        {
            if (HasReflection)
            {
                if (!Document.RenderCache.reflectionDrawn)
                {
                    return;
                }
                double zHeight = Document.Ground.Height;
                // PushMatrix and PopMatrix bracket the mirror so it does not affect later drawing.
                render.PushMatrix();
                norvoTia.sdGeometry.sdMatrix vrrorMatirx = new norvoTia.sdGeometry.sdMatrix();
                vrrorMatirx.SetIdentity();
                vrrorMatirx.Scale(1, 1, -1, new norvoTia.sdGeometry.Point3D(middlePoint.x, middlePoint.y, Document.Ground.Height));
                double[] matrix = new double[16];
                norvoTia.sdGeometry.sdMatrix.Past4x4to16MatrixOpenGL(vrrorMatirx.mat, matrix);
                render.MultMatrix16(matrix);
                render.EnableLight();
                // A mirror matrix reverses triangle winding, so the front-face rule is switched
                // while the mirrored copy is drawn and set back afterward.
                render.glFrontFace(true);
                if (ShadedOn || GouraudOn)
                {
                    render.NoLightColor(LineColor._colorOgl);
                }
                if (ShadedOn)
                {
                    ((Drawing2.GouraudObject)this).DrawShadedObj(render);
                }
                else if (GouraudOn)
                {
                    ((Drawing2.GouraudObject)this).DrawGouroundObj(render);
                }
                if (WireFrameOn)
                {
                    DrawWireframe();
                }
                render.glFrontFace(false);
                render.PopMatrix();
            }
        }


        /// <summary>
        /// Draws only with wireframe on. Over shading, it draws unlit black lines and applies
        /// PenWidth only from 1.5 up, so a width of 1.0 keeps the current line width. Without
        /// shading, it uses the object's own draw colors. Triangle outlines are added in both cases
        /// when DrawTriangleEdges is set.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void Drawing2.GouraudObject.DrawWireEx(norvoTia.External.Rendering.IRenderer render)
        {
            if (WireFrameOn)
            {
                if (ShadedOn || GouraudOn)
                {
                    render.DisableLight();
                    render.Set2DColor(new float[4] { 0, 0, 0, 1 });
                    if (PenWidth >= 1.5)
                    {
                        render.SetLineWidth(PenWidth);
                    }
                    DrawWireframe();
                    if (DrawTriangleEdges)
                    {
                        for (int i = 0; i < Triangles.Count; i++)
                        {
                            Triangles[i].DrawOutline(this, render);
                        }
                    }
                    // The early return keeps the shaded case from drawing the wireframe a second
                    // time in the block below.
                    return;
                }
            }
            if (WireFrameOn)
            {
                render.DisableLight();
                SetDrawColors(render);
                DrawWireframe();
                if (DrawTriangleEdges)
                {
                    for (int i = 0; i < Triangles.Count; i++)
                    {
                        Triangles[i].DrawOutline(this, render);
                    }
                }

            }

        }
        #endregion
        #region Draw

        /// <summary>
        /// During the overlay pass nothing is drawn directly. With ShowReflection on, the solid and
        /// the current matrix are queued in reflectionDrawables for later drawing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Draw(bool color)
        {
            if (Document.IsDrawingOverlay)
            {
                if (ShowReflection)
                {
                    double[] currentMat = document.ActiveRenderer.GetCurrentMatrix();
                    Transforms2.TransformedDrawable var = new Transforms2.TransformedDrawable(this, currentMat);
                    document.RenderCache.reflectionDrawables.Add(var);
                }
                return;
            }
            base.Draw(color);
        }
        #endregion

        #region ConvertToPolyface
        /// <summary>
        /// Solid를 Polyface로 변환해준다.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public sdPolyface ConvertToPolyface()
        {
            int i;
            // The exact vertices are read below, so a pending lazy transform is baked in first.
            ApplyPendingTransform();
            // Vertices are added in list order, then each face adds its own Face3d list.
            // TextureSize is passed only when texturing is on and a texture item exists; otherwise
            // -1 is passed.
            sdPolyface poly = Document.CreatePolyface();
            for (i = 0; i < Vertices.Count; i++)
            {
                poly.AddVertex(Vertices[i].rationalPoint.To3D);
            }
            for (i = 0; i < Faces.Count; i++)
            {
                List<MeshIndex.Face3d> faces = null;
                if (m_draw.TextureOn && this.TextureItem != null)
                {
                    faces = Faces[i].ToFace3dList(TextureSize);
                }
                else
                {
                    faces = Faces[i].ToFace3dList(-1);
                }
                poly.AddFaces(faces);
            }
            // The line color is copied to the polyface. The texture id, on flag and path follow
            // only under the same texture condition used for the faces.
            this.LineColor.CopyTo(poly.LineColor);
            if (m_draw.TextureOn && this.TextureItem != null)
            {
                poly.MeshData.TextureID = TextureItem.ID;
                poly.MeshData.TextureOn = true;
                poly.TexturePath = this.TextureItem.Path;
            }
            return poly;
        }
        #endregion


        /// <summary>
        /// Returns a sectioned copy of this solid. Edges the cut marks with intersect == 2 are
        /// returned in silhouette, and when unsilhouette is given, other edges touching an
        /// intersected vertex are added to it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal sd3dSolid CreateSection(Point3D[] plane, out List<Line3D> silhouette, List<Line3D> unsilhouette)
        {
            silhouette = new List<Line3D>();
            Point3DRat normal = sdMath.Normal(plane).To3DRat;
            norvoTia.Utility.sdBox bBox = GetBoundingBox();
            // The square is 100 times the box length across. The 2D outline is copied before the
            // transform, so the cutter is built untransformed in its own frame.
            norvoTia.sdGeometry.Point3DList p3dList = CreateSquarePoints(bBox.Length * 100);
            Point2DList p2dList = new Point2DList();

            for (int i = 0; i < p3dList.Count; i++)
            {
                p2dList.Add(new Point2D(p3dList[i]));
            }

            // Projects the box midpoint onto the plane along the normal and uses the gap between
            // the two to place the frame's translation.
            Point3D interPt = sdMath.TriangleOffsetAlongNormal(bBox.MidPoint(), plane, normal.To3D);
            Point3D offset = bBox.MidPoint() - interPt;
            norvoTia.sdGeometry.sdMatrix trMat = new norvoTia.sdGeometry.sdMatrix();
            sdMath.GetMatrixDxf(normal.To3D, trMat);
            trMat.Translate(offset.x, offset.y, offset.z);
            trMat.TransFormPts(p3dList);

            sd3dSolid ret = new sd3dSolid();
            // Becomes one flat face with normal (0,0,1) and flagged ring edges.
            ret.BuildFromOutline(p2dList);

            // The subtraction skips validation, ignores failed face subdivision, and uses
            // half-space testing.
            ObjectListRat ol = new ObjectListRat();
            ol.IgnoreFailFaceSubdivision = true;
            ol.NoVaridation = true;
            ol.HalfSpaceTesting = true;
            // All cutting happens on a clone, so this solid is never changed.
            sd3dSolid worldTs = this.Clone() as sd3dSolid;

            document.AttachEntity(ret);
            norvoTia.sdGeometry.sdMatrix invMat = trMat.Inverse();
            bool bDebug = false;
            // The clone is moved into the cutter's frame by the inverse matrix, cut, and then both
            // solids are moved back by trMat.
            worldTs.ApplyMatrix(invMat);
            // With bDebug set to true, both solids are added to the document and the file is
            // written before the subtraction.
            if (bDebug)
            {
                document.AddObject(worldTs);
                document.AddObject(ret);
                document.WriteFile(Resources.StringTable.GetString2(22220));
            }
            document.TrySubtractInPlace(worldTs, ret, false, ol);
            worldTs.ApplyMatrix(trMat);
            ret.ApplyMatrix(trMat);

            // Both branches fill silhouette the same way; only the first also fills unsilhouette
            // with edges that have an intersected endpoint.
            if (unsilhouette != null)
            {
                for (int i = 0; i < worldTs.Edges.Count; i++)
                {
                    if (worldTs.Edges[i].intersect == 2)
                    {
                        silhouette.Add(new Line3D(worldTs.Edges[i].Vertices[0].ToPoint3D(), worldTs.Edges[i].Vertices[1].ToPoint3D()));
                    }
                    else
                        if (worldTs.Edges[i].Vertices[0].Intersect || worldTs.Edges[i].Vertices[1].Intersect)
                    {
                        unsilhouette.Add(new Line3D(worldTs.Edges[i].Vertices[0].ToPoint3D(), worldTs.Edges[i].Vertices[1].ToPoint3D()));
                    }
                }
            }
            else
            {
                for (int i = 0; i < worldTs.Edges.Count; i++)
                {
                    if (worldTs.Edges[i].intersect == 2)
                    {
                        silhouette.Add(new Line3D(worldTs.Edges[i].Vertices[0].ToPoint3D(), worldTs.Edges[i].Vertices[1].ToPoint3D()));
                    }
                }

            }
            // A fresh clone of the cut copy is returned, and the working copy is disposed.
            sd3dSolid ret1 = worldTs.Clone() as sd3dSolid;
            worldTs.Dispose();
            ret1.Regen();
            return ret1;
        }
        /// <summary>
        /// Gives the same section as CreateSection without collecting the other edges.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public sd3dSolid Cutsection(Point3D[] plane, out List<Line3D> edges)
        {
            return CreateSection(plane, out edges, null);
        }

        /// <summary>
        /// Makes one vertex per point, one edge from each point to the next with the last closing
        /// back to the first, and a single face. For example, four points give edges 0-1, 1-2, 2-3
        /// and 3-0.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BuildFromOutline(Point2DList p2dList)
        {
            sd3dVertex[] vertex = new sd3dVertex[p2dList.Count];
            int i = 0;
            for (int j = 0; j < p2dList.Count; j++)
            {
                vertex[i] = new sd3dVertex(new Point3DRat(p2dList[j]), this);
                AddVertex(vertex[i]);
                i++;
            }
            sd3dEdge[] edge = new sd3dEdge[p2dList.Count];
            i = 0;
            for (int j = 0; j < p2dList.Count; j++)
            {
                edge[i] = new sd3dEdge(vertex[j], vertex[(j + 1) % p2dList.Count]);
                Edges.Add(edge[i]);
                edge[i].Flagged = true;
                i++;
            }
            sd3dFace face = new sd3dFace();
            for (int j = 0; j < p2dList.Count; j++)
            {
                face.AddVertex(vertex[j]);
                face.AddEdge(edge[j], true);
            }
            // The plane is fixed to the +z normal, so the outline is expected to lie flat in its
            // own frame.
            face.CalculatePlaneFromNormal(new Point3DRat((Mathematics.RationalNumbers.Rational)0, (Mathematics.RationalNumbers.Rational)0, (Mathematics.RationalNumbers.Rational)1));
            face.OwnerSolid = this;
            // A single display face holds the same vertices and edges as the face, so
            // ValidateSolid's display-face check finds one.
            DisplayFaceCsRat df1 = new DisplayFaceCsRat();
            face.DisplayFaceList.Add(df1);
            int count = face.VertexList.Count;
            for (int j = 0; j < count; j++)
            {
                df1.AddVertexOnce(face.VertexList[j]);
            }
            df1.EdgePointers.AddRange(face.EdgePointers2);
            Faces.Add(face);
        }
    }
}
