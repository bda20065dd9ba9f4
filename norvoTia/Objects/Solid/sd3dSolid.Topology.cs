/*
 * Maintains a solid's face, edge and vertex lists. It builds faces from rings of vertices, moves
 * faces between solids, prunes faces, rebuilds adjacency, computes bounds, and saves or restores
 * geometry through a backup clone or a temp file. MoveFacesTo, TransferFacesTo and CopyTo each
 * rewrite a face's OwnerSolid before handing the face to another solid. RebuildTopology runs in a
 * fixed order: faces are reassigned and cleared, then reattached to edges and vertices, then edges
 * register with vertices. Filleting builds one extruded tool solid per chosen edge, unions them
 * with this solid through the document, and takes over the result's lists before reinitializing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using Mathematics.RationalNumbers;
using norvoTia.sdGeometry;
using Geometry2;
using Geometry.Topology;

namespace norvoTia.Objects.Solid
{
    //
    // Summary:
    //     Entity of solid object.
    public partial class sd3dSolid
    {
        /// <summary>
        /// Converts the stored rational coordinate of the vertex to a Point3D. The index is not
        /// range-checked here; callers can test it with IsValidVertexIndex first.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Point3D GetVertex(int vertexNum)
        {
            return Vertices[vertexNum].rationalPoint.To3D;
        }
        /// <summary>
        /// Each of the three copy-motion steps forwards to its move-motion counterpart, so a copy
        /// drag behaves as a move drag on this solid.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void BeginCopyMotion(int vertexNum)
        {
            BeginMoveMotion(vertexNum);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void UpdateCopyMotion(Point2D pt0)
        {
            UpdateMoveMotion(pt0);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void EndCopyMotion(bool undo)
        {
            EndMoveMotion(undo);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void AddVertex(sd3dVertex a)
        {
            // The linear Contains check keeps duplicates out of the list, at the cost of a full
            // scan on every add.
            if (this.Vertices.Contains(a))
                return;
            this.Vertices.Add(a);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void RemoveDeletedFaces()
        {
            // Walks backward so that RemoveAt does not shift faces not yet visited; a forward loop
            // would skip the face after each removal.
            for (int i = this.Faces.Count - 1; i >= 0; --i)
            {
                if (this.Faces[i].IsClipped)
                    this.Faces.RemoveAt(i);
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ProcessVertices(ObjectListRat objectList)
        {
            // The dictionary serves as a visited set, so a vertex shared by several faces runs
            // CollectFaces only once.
            Dictionary<sd3dVertex, bool> vertexlist = new Dictionary<sd3dVertex, bool>();
            int idx;
            for (idx = 0; idx < Faces.Count; idx += 1)
            {
                // Every flag is cleared first because the next loop tests it per face; if a
                // CollectFaces call sets a later face's flag, that face is skipped when the loop
                // reaches it.
                Faces[idx].HasCachedData = false;
            }
            for (idx = 0; idx < Faces.Count; idx += 1)
            {
                if (!Faces[idx].HasCachedData)
                {
                    // When the object list requests it, faces whose source solid has Kind 11 are
                    // skipped entirely.
                    if (objectList.IgnoreSearchingSecondaryAndFace && Faces[idx].SourceSolid.Kind == 11)
                        continue;
                    int _idx;
                    for (_idx = 0; _idx < Faces[idx].VertexList.Count; _idx += 1)
                    {
                        sd3dVertex v = Faces[idx].VertexList[_idx];
                        // Vertices flagged Intersect or Merged are never passed to CollectFaces.
                        if (!vertexlist.ContainsKey(v) && !v.Intersect && !v.Merged)
                        {
                            vertexlist.Add(v, true);
                            v.CollectFaces(this, objectList);
                        }
                    }
                }
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void RemoveMarkedFaces()
        {
            // Prunes this solid, then recurses into every child solid, so the whole child tree is
            // pruned.
            this.Faces.RemoveAll(IsMarked);
            for (int i = 0; i < this.childSolids.Count; ++i)
            {
                this.childSolids[i].RemoveMarkedFaces();
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void MergeSolids(sd3dSolid a, sd3dSolid b)
        {
            // The flag is cleared on a and b before it is set on this solid. Any face held by both
            // this solid and a or b therefore ends with the value true, which is set last. a and b
            // are then pruned, including their children.
            a.SetFacesFlag(false);
            b.SetFacesFlag(false);
            this.SetFacesFlag(true);
            a.RemoveMarkedFaces();
            b.RemoveMarkedFaces();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void MoveFacesTo(sd3dSolid a)
        {
            // Faces are appended to a without being removed from this list, so afterwards both
            // solids reference them. Each moved face has its winding reversed before it is
            // repaired.
            for (int i = 0; i < Faces.Count; i += 1)
            {
                // Faces that came from the target (SourceSolid, the original Owner) are neither
                // moved nor reversed.
                if (Faces[i].SourceSolid != a)
                {
                    Faces[i].OwnerSolid = a;
                    a.Faces.Add(Faces[i]);
                    Faces[i].ReverseWinding();
                    Faces[i].RepairFace();
                }
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool ContainsFace(sd3dFace a)
        {
            // Linear scan using the == operator of sd3dFace; returns false for an empty list.
            for (int i = 0; i < Faces.Count; i += 1)
            {
                if (a == Faces[i])
                {
                    return true;
                }
            }
            return false;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool ContainsEdge(sd3dEdge a)
        {
            for (int i = 0; i < Edges.Count; i += 1)
            {
                if (a == Edges[i])
                    return true;
            }
            return false;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void TransferFacesTo(sd3dSolid a)
        {
            // Unlike MoveFacesTo, every face goes across with its winding kept, repair runs before
            // AddFace, and this solid's list is left as it was.
            for (int i = 0; i < Faces.Count; i += 1)
            {
                Faces[i].OwnerSolid = a;
                Faces[i].RepairFace();
                a.AddFace(Faces[i]);
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void RepairFaces()
        {
            // Only faces not yet built are repaired; built faces are left untouched.
            for (int i = 0; i < Faces.Count; i += 1)
            {
                if (!Faces[i].IsBuilt)
                    Faces[i].RepairFace();
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void RefreshRegistry()
        {
            // Face bounds are refreshed before the registry is rebuilt from this solid, so the
            // rebuild sees current bounds.
            for (int i = 0; i < this.Faces.Count; ++i)
            {
                this.Faces[i].UpdateBounds();
            }
            Registry.RebuildFromSolid(this);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool SetInitialize()
        {
            // Ownership is set on every face before triangles and bounds are rebuilt. The method
            // always returns true.
            int vCount = Faces.Count;
            for (int fIdx = 0; fIdx < vCount; ++fIdx)
            {
                Faces[fIdx].OwnerSolid = this;
            }
            RebuildTriangles();
            this.UpdateBounds();
            return true;
        }
        /// <summary>
        /// Builds the quad between rings Idx1 and Idx3 at columns CenterIndex and Idx2. If the
        /// fourth corner lies exactly on the plane of the first three, one four-sided face is
        /// added. Otherwise the quad is split along the diagonal from Idx1/CenterIndex to Idx3/Idx2
        /// into two triangles that share a new edge.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void AddQuadFace(SolidMesh[] rings, EdgeSet[] edgeSets, int CenterIndex, int Idx2, int Idx1, int Idx3, int TypeIdx1, int TypeIdx2, int TypeIdx3)
        {
            List<sd3dVertex> v = new List<sd3dVertex>();
            v.Add(rings[Idx1].Vertices[CenterIndex]);
            v.Add(rings[Idx1].Vertices[Idx2]);
            v.Add(rings[Idx3].Vertices[Idx2]);
            v.Add(rings[Idx3].Vertices[CenterIndex]);
            sdPlaneRat plane = new sdPlaneRat();
            plane.Set(v[0].rationalPoint, v[1].rationalPoint, v[2].rationalPoint);
            // The distance is measured from a non-normalized plane, so only its test against zero
            // matters, and rational arithmetic makes that test exact.
            Rational d = plane.PointDistanceFromNonnormalizePlane(v[3].rationalPoint);
            if (d == 0)
            {
                sd3dFace face = new sd3dFace();
                face.AddVertex(v[0]);
                face.AddVertex(v[1]);
                face.AddVertex(v[2]);
                face.AddVertex(v[3]);
                // Edges are looked up by TypeIdx and column: TypeIdx1 and TypeIdx3 at CenterIndex,
                // and TypeIdx2 at both Idx2 and CenterIndex, so edgeSets[TypeIdx2] supplies both
                // cross edges.
                face.AddEdge(edgeSets[TypeIdx1].Edges[CenterIndex], true);
                face.AddEdge(edgeSets[TypeIdx2].Edges[Idx2], true);
                face.AddEdge(edgeSets[TypeIdx3].Edges[CenterIndex], false);
                face.AddEdge(edgeSets[TypeIdx2].Edges[CenterIndex], false);
                face.Plane2.CopyFrom(plane);
                Faces.Add(face);
            }
            else
            {
                // The new diagonal runs from Idx1/CenterIndex to Idx3/Idx2 and is added to this
                // solid's edges. The first triangle closes by walking it backward (false); the
                // second starts by walking it forward (true).
                sd3dEdge Edge0 = new sd3dEdge(rings[Idx1].Vertices[CenterIndex], rings[Idx3].Vertices[Idx2]);
                Edges.Add(Edge0);
                sd3dFace face = new sd3dFace();
                Faces.Add(face);
                face.AddVertex(rings[Idx1].Vertices[CenterIndex]);
                face.AddVertex(rings[Idx1].Vertices[Idx2]);
                face.AddVertex(rings[Idx3].Vertices[Idx2]);
                face.AddEdge(edgeSets[TypeIdx1].Edges[CenterIndex], true);
                face.AddEdge(edgeSets[TypeIdx2].Edges[Idx2], true);
                face.AddEdge(Edge0, false);
                // The first triangle has the same three corners the plane was computed from, so
                // the plane is reused; the second triangle computes its own.
                face.Plane2.CopyFrom(plane);
                sd3dFace face1 = new sd3dFace();
                Faces.Add(face1);
                face1.AddVertex(rings[Idx1].Vertices[CenterIndex]);
                face1.AddVertex(rings[Idx3].Vertices[Idx2]);
                face1.AddVertex(rings[Idx3].Vertices[CenterIndex]);
                face1.AddEdge(Edge0, true);
                face1.AddEdge(edgeSets[TypeIdx3].Edges[CenterIndex], false);
                face1.AddEdge(edgeSets[TypeIdx2].Edges[CenterIndex], false);
                face1.Plane2.Set(rings[Idx1].Vertices[CenterIndex].rationalPoint, rings[Idx3].Vertices[Idx2].rationalPoint, rings[Idx3].Vertices[CenterIndex].rationalPoint);
            }
        }
        /// <summary>
        /// Always splits the quad into two triangles, as in AddQuadFace's non-planar branch. The
        /// diagonal is the existing edge edgeSets[TypeIdx4].Edges[CenterIndex], so no edge is added
        /// to Edges. The first triangle passes that edge as false and the second as true.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void AddTriangleFaces(SolidMesh[] rings, EdgeSet[] edgeSets, int CenterIndex, int Idx2, int Idx1, int Idx3, int TypeIdx1, int TypeIdx2, int TypeIdx3, int TypeIdx4)
        {
            sd3dFace face = new sd3dFace();
            Faces.Add(face);
            face.AddVertex(rings[Idx1].Vertices[CenterIndex]);
            face.AddVertex(rings[Idx1].Vertices[Idx2]);
            face.AddVertex(rings[Idx3].Vertices[Idx2]);
            face.Plane2.Set(rings[Idx1].Vertices[CenterIndex].rationalPoint, rings[Idx1].Vertices[Idx2].rationalPoint, rings[Idx3].Vertices[Idx2].rationalPoint);
            face.AddEdge(edgeSets[TypeIdx1].Edges[CenterIndex], true);
            face.AddEdge(edgeSets[TypeIdx2].Edges[Idx2], true);
            face.AddEdge(edgeSets[TypeIdx4].Edges[CenterIndex], false);
            face = new sd3dFace();
            Faces.Add(face);
            face.AddVertex(rings[Idx3].Vertices[Idx2]);
            face.AddVertex(rings[Idx3].Vertices[CenterIndex]);
            face.AddVertex(rings[Idx1].Vertices[CenterIndex]);
            face.Plane2.Set(rings[Idx3].Vertices[Idx2].rationalPoint, rings[Idx3].Vertices[CenterIndex].rationalPoint, rings[Idx1].Vertices[CenterIndex].rationalPoint);
            face.AddEdge(edgeSets[TypeIdx3].Edges[CenterIndex], false);
            face.AddEdge(edgeSets[TypeIdx2].Edges[CenterIndex], false);
            face.AddEdge(edgeSets[TypeIdx4].Edges[CenterIndex], true);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void MarkFaceHoleEdges()
        {
            // Ownership is reset on each face before MarkHoleEdges runs on it.
            for (int idx = 0; idx < Faces.Count; ++idx)
            {
                Faces[idx].OwnerSolid = this;
                Faces[idx].MarkHoleEdges();
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void NotifyPoint(Point3D prepos)
        {
        }

        /// <summary>
        /// Grows max and min with each vertex projected to window coordinates. When reflection is
        /// shown, it also includes the points mirrored in z about the ground height through
        /// middlePoint. For example, z = 5 with a ground height of 2 maps to 2 − 3 = −1 before
        /// projection.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void ExpandBounds(ref Point3D max, ref Point3D min, External.Rendering.IRenderer render)
        {
            for (int i = Vertices.Count, j = 0; j < i; ++j)
            {
                Point3D pt = render.GetWindowPointEx(this.Vertices[j].Point);
                if (max.x < pt.x) { max.x = pt.x; } else if (min.x > pt.x) { min.x = pt.x; }
                if (max.y < pt.y) { max.y = pt.y; } else if (min.y > pt.y) { min.y = pt.y; }
                if (max.z < pt.z) { max.z = pt.z; } else if (min.z > pt.z) { min.z = pt.z; }
            }

            if (ShowReflection)
            {
                // The one-element array is passed by ref, so CollectPointArray may substitute a
                // differently sized array; the loop below reads the resulting Length.
                Point3D[] _LogPts = new Point3D[1];
                CollectPointArray(ref _LogPts);
                sdMatrix scMatrix = new sdMatrix();
                scMatrix.SetIdentity();
                scMatrix.Scale(1, 1, -1, new Point3D(middlePoint.x, middlePoint.y, base.Document.Ground.Height));
                scMatrix.TransFormPts(_LogPts);
                for (int i = 0; i < _LogPts.Length; i++)
                {
                    Point3D p = _LogPts[i];
                    Point3D pt = render.GetWindowPointEx(p);
                    if (max.x < pt.x) { max.x = pt.x; } else if (min.x > pt.x) { min.x = pt.x; }
                    if (max.y < pt.y) { max.y = pt.y; } else if (min.y > pt.y) { min.y = pt.y; }
                    if (max.z < pt.z) { max.z = pt.z; } else if (min.z > pt.z) { min.z = pt.z; }
                }
            }
        }
        /// <summary>
        /// Frozen solids leave the bounds untouched. Otherwise this uses the vertices' world Point
        /// directly, with no projection.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void ExpandBounds(ref Point3D max, ref Point3D mini)
        {
            if (Frozen)
                return;
            for (int i = 0; i < this.Vertices.Count; ++i)
            {
                Point3D p = this.Vertices[i].Point;
                if (max.x < p.x) { max.x = p.x; }
                else if (mini.x > p.x) { mini.x = p.x; }
                if (max.y < p.y) { max.y = p.y; }
                else if (mini.y > p.y) { mini.y = p.y; }
                if (max.Z < p.Z) { max.Z = p.Z; }
                else if (mini.Z > p.Z) { mini.Z = p.Z; }
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void RemoveDegenerateFaces()
        {
            // Faces with fewer than three vertices are dropped. The reverse loop keeps the
            // remaining indices valid across RemoveAt.
            for (int idx = Faces.Count - 1; idx >= 0; --idx)
            {
                if (Faces[idx].VertexList.Count < 3)
                {
                    this.Faces.RemoveAt(idx);
                }
            }
        }
        /// <summary>
        /// An index is valid when 0 &lt;= a &lt; Count; with 4 vertices, 3 is valid while 4 and −1
        /// are not.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool IsValidVertexIndex(int a)
        {
            bool rt = false;
            if (a >= 0 && a < Vertices.Count)
                rt = true;
            return rt;
        }
        /// <summary>
        /// Same bounds test as IsValidVertexIndex, applied to Edges.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool IsValidEdgeIndex(int a)
        {
            bool rt = false;
            if (a >= 0 && a < Edges.Count)
                rt = true;
            return rt;
        }
        /// <summary>
        /// Same bounds test as IsValidVertexIndex, applied to Faces.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool IsValidFaceIndex(int a)
        {
            bool rt = false;
            if (a >= 0 && a < Faces.Count)
                rt = true;
            return rt;
        }
        /// <summary>
        /// Returns false as soon as any face reports side 1 for the point, and true otherwise,
        /// including when the solid has no faces.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool IsPointOutsideFaces(Point3DRat a)
        {
            for (int i = Faces.Count, j = 0; j < i; ++j)
            {
                if (Faces[j].GetSideOf(a) == 1)
                    return false;
            }
            return true;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void CopyTo(sd3dSolid target)
        {
            // Each face goes to target along with the edges from its edge pointers and its
            // vertices. AddVertex's Contains check keeps a vertex shared by several faces from
            // being added twice.
            for (int fIdx = 0; fIdx < Faces.Count; ++fIdx)
            {
                Faces[fIdx].OwnerSolid = target;
                // Flips the face's winding in place. The faces are moved into target, not
                // duplicated, so this solid's faces change as well.
                Faces[fIdx].ReverseWinding();
                target.AddFace(Faces[fIdx]);
                for (int eIdx = 0; eIdx < Faces[fIdx].EdgePointers2.Count; ++eIdx)
                {
                    target.AddEdgeIfMissing(Faces[fIdx].EdgePointers2[eIdx].GetEdge());
                }
                for (int vIdx = 0; vIdx < Faces[fIdx].VertexList.Count; ++vIdx)
                {
                    target.AddVertex(Faces[fIdx].VertexList[vIdx]);
                }
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal int GetComplexity()
        {
            // Counts each vertex once and each face as four; 8 vertices and 6 faces give 8 + 24 =
            // 32.
            int capacity = this.Vertices.Count;
            capacity += Faces.Count * 4;
            return capacity;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void RebuildTopology()
        {
            // The edge and vertex lists are emptied first, so after the face loops they hold only
            // what the faces' own calls add back.
            Edges.Clear();
            Vertices.Clear();
            for (int i = 0; i < Faces.Count; i++)
            {
                Faces[i].OwnerSolid = this;
                Faces[i].ClearMarks();
            }
            for (int i = 0; i < Faces.Count; i++)
            {
                Faces[i].TriangleCount = 2000;
                Faces[i].MoveToOwnerSolid();
            }
            // Old adjacency is cleared on whatever edges and vertices are now listed. Only then do
            // faces reattach and edges register, because clearing afterward would wipe the links
            // just made.
            for (int i = 0; i < Edges.Count; i++)
            {
                Edges[i].FacePointers.Clear();
            }
            for (int i = 0; i < Vertices.Count; i++)
            {
                Vertices[i].FaceList.Clear();
                Vertices[i].EdgeList.Clear();
            }
            for (int i = 0; i < Faces.Count; i++)
            {
                Faces[i].AttachToEdgesAndVertices();

            }
            for (int i = 0; i < Edges.Count; i++)
            {
                Edges[i].RegisterWithVertices();
            }


        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ResetState()
        {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ClearGeometry()
        {
            // The registry index is cleared first. Each face, edge, vertex and triangle is then
            // released or detached before its list is emptied.
            Registry.ClearIndex();
            for (int idx = 0; idx < Faces.Count; ++idx)
                Faces[idx].Release();
            Faces.Clear();
            for (int idx = 0; idx < Edges.Count; ++idx)
                Edges[idx].ReleaseData();
            Edges.Clear();
            for (int idx = 0; idx < Vertices.Count; ++idx)
                Vertices[idx].Detach();
            Vertices.Clear();
            for (int idx = 0; idx < Triangles.Count; ++idx)
                Triangles[idx].Release();
            Triangles.Clear();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DisposeBackup()
        {
            // Setting Backup to null after Dispose keeps a later call from disposing the same
            // object again.
            if (Backup != null)
            {
                Backup.Dispose();
                Backup = null;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ClearAndDeleteFile(bool DelFile)
        {
            // Unlike ClearGeometry, the lists are emptied without releasing their items. The file
            // at FilePath is deleted only when DelFile is true and the file exists.
            Vertices.Clear();
            Edges.Clear();
            Faces.Clear();
            if (DelFile == true)
            {
                if (File.Exists(this.FilePath))
                    File.Delete(this.FilePath);
            }
        }
        // <summary>
        /// <para>
        /// Make a temporary Solid
        /// </para>
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void CreateBackup()
        {
            // The backup is a Clone cast back to sd3dSolid. RestoreBackup copies it back into this
            // solid and DisposeBackup frees it.
            Backup = (sd3dSolid)this.Clone();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string SerializeToTempFile()
        {
            // The path is returned even if Serialize throws, since the exception is caught and
            // ignored; the file then holds whatever was written. Closing the writer flushes its
            // buffer before the stream is closed.
            String tmpFile = Path.GetTempFileName();
            Stream st = File.Create(tmpFile);
            BinaryWriter w = new BinaryWriter(st);
            try
            {
                Serialize(w);
            }
            catch (Exception)
            {
            }
            finally
            {
                w.Close();
                st.Close();
            }
            return tmpFile;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ExchangeWith(sd3dSolid requestsolid)
        {
            // Geometry is cleared even when requestsolid is null, leaving this solid empty.
            // Otherwise CopyInto and then CopyTopologyTo run on requestsolid with this solid as
            // target.
            ClearGeometry();
            if (requestsolid == null)
                return;
            requestsolid.CopyInto(this);
            requestsolid.CopyTopologyTo(this);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void RestoreBackup()
        {
            // Follows the same sequence as ExchangeWith with Backup as the source, then reapplies
            // this solid's Transform. With no backup, the solid is left empty.
            ClearGeometry();
            if (Backup == null)
                return;
            Backup.CopyInto(this);
            Backup.CopyTopologyTo(this);
            this.ApplyMatrix(this.Transform);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void LoadFromFile(string fromfile)
        {
            // The leading string is read and discarded before Deserialize. Any exception is caught
            // and ignored, leaving the solid as far as Deserialize got, and the reader and stream
            // are closed in every case.
            Stream st = File.OpenRead(fromfile);
            BinaryReader r = new BinaryReader(st);
            try
            {
                r.ReadString();
                Deserialize(r);
            }
            catch
            {
            }
            finally
            {
                r.Close();
                st.Close();
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void AddEdge(sd3dEdge a)
        {
            // Uses the edge's Processed flag instead of a list search, so an edge already flagged
            // is ignored even if it is not in this list.
            if (a.Processed == false)
            {
                Edges.Add(a);
                a.Processed = true;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void AddUniqueVertex(sd3dVertex a)
        {
            // Uses the vertex's Marked flag as the duplicate test, unlike AddVertex, which scans
            // the list.
            if (a.Marked == false)
            {
                Vertices.Add(a);
                a.Marked = true;
            }
        }
        /// <summary>
        /// Builds a closed right-angle fillet profile of the given radius, extrudes it by height,
        /// orients it from AxisZ and AxisX, and moves it to corner. It returns the new solid and
        /// leaves this one unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public sd3dSolid CreateFillet(Point3D corner, Point3D AxisX, Point3D AxisZ, double height, double radius)
        {
            sdLwPolyline lwpolyline = sdLwPolyline.CreateRightAngleFilletPreview(radius, this.Document);
            lwpolyline.Closed = true;
            sd3dSolid solid = this.Document.CreateSolidExtruded(lwpolyline, height);

            sdMatrix matrix = new sdMatrix();
            sdMath.GetMatrixAx(AxisZ, AxisX, matrix);
            matrix.Translate(corner.x, corner.y, corner.z);
            solid.ApplyMatrix(matrix);
            return solid;
        }
        /// <summary>
        /// Works like the right-angle overload, but the profile is built from the angle between
        /// AxisX and Axis2.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public sd3dSolid CreateFillet(Point3D corner, Point3D AxisX, Point3D Axis2, Point3D AxisZ, double height, double radius)
        {
            double angle = sdMath.GetAngleBetween2Vec(AxisX, Axis2);
            sdLwPolyline lwpolyline = sdLwPolyline.CreateFilletPreview(radius, this.Document, angle);
            lwpolyline.Closed = true;

            sd3dSolid solid = this.Document.CreateSolidExtruded(lwpolyline, height);
            sdMatrix matrix = new sdMatrix();
            sdMath.GetMatrixAx(AxisZ, AxisX, matrix);
            matrix.Translate(corner.x, corner.y, corner.z);
            solid.ApplyMatrix(matrix);
            return solid;
        }
        /// <summary>
        /// Returns null for an index past the end of Edges. The fillet tool is built at the edge's
        /// first vertex, using the distance from GetEndpointDistance as its height.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private sd3dSolid CreateEdgeFillet(int edge, double radius)
        {
            if (edge >= Edges.Count)
                return null;
            Point3DRat e0 = Edges[edge].GetDirectionVector();
            e0.ReduceVectorSize();
            sd3dVertex cvertex = Edges[edge].Vertices[0];
            for (int fIdx = 0; fIdx < cvertex.FaceList.Count; ++fIdx)
            {
                // A face is considered only if its normal equals the edge direction or its
                // inverse.
                if (cvertex.FaceList[fIdx].GetRationalNormal().Equal(e0) == false)
                    if (cvertex.FaceList[fIdx].GetRationalNormal().Equal(e0.InverseVec()) == false)
                        continue;
                sd3dEdgePointer EdgePointe1 = null;
                sd3dEdgePointer EdgePointe2 = null;
                // The pointers leaving and arriving at the vertex are collected; if several match,
                // the last one found is kept.
                for (int cidx = 0; cidx < cvertex.FaceList[fIdx].EdgePointers2.Count; ++cidx)
                {
                    if (cvertex.FaceList[fIdx].EdgePointers2[cidx].FirstVertex() == cvertex)
                    {
                        EdgePointe1 = cvertex.FaceList[fIdx].EdgePointers2[cidx];
                    }
                    if (cvertex.FaceList[fIdx].EdgePointers2[cidx].SecondVertex() == cvertex)
                    {
                        EdgePointe2 = cvertex.FaceList[fIdx].EdgePointers2[cidx];
                    }
                }
                if (EdgePointe1 != null && EdgePointe2 != null)
                {
                    // The second axis is the reversed direction of the arriving pointer, and the
                    // face normal is reversed to give the extrusion axis.
                    sd3dSolid rt = this.CreateFillet(cvertex.rationalPoint.To3D, EdgePointe1.first_side_direction().To3D, EdgePointe2.first_side_direction().InverseVec().To3D, cvertex.FaceList[fIdx].GetRationalNormal().InverseVec().To3D, (double)Edges[edge].GetEndpointDistance(), radius);
                    if (rt != null)
                        return rt;
                    // Only the first face with both pointers is tried; if it yields null, the
                    // search stops and null is returned.
                    break;
                }
            }
            return null;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Fillet(List<int> edgeIndexes, double radius)
        {
            // Edges that yield no tool are skipped, and when none yields one the solid is left
            // unchanged.
            List<sd3dSolid> solids = new List<sd3dSolid>();
            for (int idx = 0; idx < edgeIndexes.Count; ++idx)
            {
                sd3dSolid target = CreateEdgeFillet(edgeIndexes[idx], radius);
                if (target != null)
                    solids.Add(target);
            }
            if (solids.Count == 0)
                return;

            // This solid's geometry is cleared before it takes over the union result's lists. The
            // result is then emptied without releasing those items and disposed, and SetInitialize
            // reassigns ownership and rebuilds triangles and bounds.
            sd3dSolid solid0 = document.ExecuteBoolean(this, solids, BooleanOperations.BooleanOperation2.Union, true, false, null, false);
            if (solid0 != null)
            {
                ClearGeometry();
                this.Faces.AddRange(solid0.Faces);
                this.Edges.AddRange(solid0.Edges);
                this.Vertices.AddRange(solid0.Vertices);
                solid0.ClearAndDeleteFile(true);
                solid0.Dispose();
                SetInitialize();
            }

        }
    }
}
