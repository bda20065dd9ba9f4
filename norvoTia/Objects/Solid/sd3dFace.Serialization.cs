/*
 * Stores and restores polyhedron face topology as versioned binary records, and keeps a face's
 * edge and vertex links up to date during an intersection pass. Records refer to edges and
 * vertices by index into OwnerSolid's Edges and Vertices, so the owner solid's lists must already
 * be filled, in the same order, before any Deserialize or CopyTo call. Each reader switches on a
 * leading version number and throws for unknown ones, and each writer emits the highest version
 * its reader accepts. During intersection, SplitIntersectingEdges swaps edge pointers that match
 * the other face's boundary for paired split pointers, and RefreshVertices re-registers edges and
 * rebuilds each vertex's edge pairs. DisplayFaceCsRat uses the same index-based layout for its own
 * lists, and the two matcher classes test whether a stored pair holds two given edges in either
 * order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using norvoTia.Objects;
using Mathematics.RationalNumbers;
using norvoTia.sdGeometry;
using System.ComponentModel;

namespace norvoTia.Objects.Solid
{
    /// <summary>
    /// sd3dFace is a class that defines the face of a polyhedron
    /// </summary>
    public partial class sd3dFace
    {
        /// <summary>
        /// Runs once before sd3dFace is first used; LicenseManager.Validate throws when no license
        /// can be granted, so the shared defaults below are set only after validation succeeds.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static sd3dFace()
        {
            LicenseManager.Validate(typeof(sd3dFace));
            MaxIterations = 10;
            Triangualtion4Counter = 0;
            Triangualtion4CounterR = 0;
            faceTol = 1.0;
        }

        #region Private Methods
        /// <summary>
        /// Gathers the distinct edges behind both pointer lists, marks each as not temporary and
        /// registers it with its end vertices, then has each distinct end vertex rebuild its edge
        /// pairs against the given faces. All edges are registered before the first BuildEdgePairs
        /// call, so every vertex sees this face's edges already in place.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]

        internal void RefreshVertices(List<sd3dFace> faces, ObjectListRat hObjectListRat)
        {
            int i, j;
            List<sd3dVertex> VertexList = new List<sd3dVertex>();
            List<sd3dEdge> sd3dEdgeList = new List<sd3dEdge>();
            // Duplicates are expected, for example the two pointers AddEdgeSplitPointers adds for
            // one edge in opposite directions; List.Contains is a linear scan, so this dedup is
            // quadratic in the pointer count.
            for (i = 0; i < EdgePointers.Count; i++)
            {
                if (!sd3dEdgeList.Contains(EdgePointers[i].GetEdge()))
                    sd3dEdgeList.Add(EdgePointers[i].GetEdge());
            }
            for (i = 0; i < EdgePointers2.Count; i++)
            {
                if (!sd3dEdgeList.Contains(EdgePointers2[i].GetEdge()))
                    sd3dEdgeList.Add(EdgePointers2[i].GetEdge());
            }

            for (i = 0; i < sd3dEdgeList.Count; i++)
            {
                sd3dEdgeList[i].IsTemporary = false;
                sd3dEdgeList[i].RegisterWithVertices();
            }
            // The dictionary gives fast membership tests, while VertexList keeps first-seen order;
            // for example, edges (A,B) and (B,C) yield A, B, C.
            Dictionary<sd3dVertex, bool> Vertexdic = new Dictionary<sd3dVertex, bool>();

            for (i = 0; i < sd3dEdgeList.Count; i++)
            {
                sd3dVertex V0 = sd3dEdgeList[i].Vertices[0];
                if (!Vertexdic.ContainsKey(V0))
                {
                    VertexList.Add(V0);
                    Vertexdic.Add(V0, true);
                }
                V0 = sd3dEdgeList[i].Vertices[1];
                if (!Vertexdic.ContainsKey(V0))
                {
                    VertexList.Add(V0);
                    Vertexdic.Add(V0, true);
                }
            }
            // Runs only after every edge above has been registered.
            for (j = 0; j < VertexList.Count; j++)
                VertexList[j].BuildEdgePairs(faces, hObjectListRat);
        }

        /// <summary>
        /// For each pointer that has an other face hf, asks that face for a boundary edge with the
        /// same vertex references. Matching pointers are dropped from this face, and each matched
        /// edge this face does not already point at is added back as a pair of split pointers.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]

        internal void SplitIntersectingEdges()
        {
            List<sd3dEdge> sd3dEdgeList = new List<sd3dEdge>();
            List<sd3dEdgePointer> sd3dEdgePointerList = new List<sd3dEdgePointer>();
            for (int i = 0; i < EdgePointers.Count; i++)
            {
                // An exception while checking one pointer is swallowed, so that pointer is not
                // treated as shared and the scan goes on to the next one.
                try
                {
                    if (EdgePointers[i].hf != null)
                    {//look for a intersection edge that intersect edge of this face
                        sd3dEdge sharededge = EdgePointers[i].hf.FindMatchingBoundaryEdge(EdgePointers[i].GetEdge());
                        if (sharededge != null)
                        {
                            // Pointers are only collected here and removed after the loop, so
                            // indices into EdgePointers stay valid while it is scanned.
                            sd3dEdgePointerList.Add(EdgePointers[i]);
                            if (!sd3dEdgeList.Contains(sharededge))
                                sd3dEdgeList.Add(sharededge);
                        }
                    }
                }
                catch (Exception) { }
            }
            //remove intersection edge from the list of current face
            for (int i = 0; i < sd3dEdgePointerList.Count; i++)
                EdgePointers.Remove(sd3dEdgePointerList[i]);
            //remove intersected edge from the edge intersection list
            for (int i = sd3dEdgeList.Count - 1; i >= 0; i--)
            {
                // Runs after the removal above, so an edge is kept only when no remaining pointer
                // of this face already refers to it. The outer loop walks backward so RemoveAt(i)
                // does not skip an entry, and break stops the inner loop because index i is gone.
                for (int j = 0; j < EdgePointers.Count; j++)
                {
                    if (EdgePointers[j].GetEdge() == sd3dEdgeList[i])
                    {
                        sd3dEdgeList.RemoveAt(i);
                        break;
                    }
                }
            }
            //route from each intersected edge
            for (int u = 0; u < sd3dEdgeList.Count; u++)
            {
                // The other face comes from the edge's first face pointer, and Face is this face,
                // so the split pointers are added to this face.
                IntersectionEvents.ContourNode junction = new IntersectionEvents.ContourNode();
                junction.OtherFace = sd3dEdgeList[u].FacePointers[0].GetFace();
                junction.Face = this;
                AddEdgeSplitPointers(junction, sd3dEdgeList[u]);
            }
        }

        /// <summary>
        /// Flags both end vertices as intersecting and appends two pointers for the edge to the
        /// junction's face, one with direction true and one with false. Both get intersect set to 2
        /// and hf set to the other face, so the edge is covered in both directions.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]

        private void AddEdgeSplitPointers(IntersectionEvents.ContourNode junction, sd3dEdge edge)
        {
            edge.Vertices[0].Intersect = true;
            edge.Vertices[1].Intersect = true;
            sd3dEdgePointer epointer = new sd3dEdgePointer(edge, true);
            epointer.intersect = 2;
            epointer.hf = junction.OtherFace;
            junction.Face.EdgePointers.Add(epointer);
            epointer = new sd3dEdgePointer(edge, false);
            epointer.intersect = 2;
            epointer.hf = junction.OtherFace;
            junction.Face.EdgePointers.Add(epointer);
        }


        /// <summary>
        /// Scans only EdgePointers2 and returns the first edge whose vertex references match
        /// oldEdge, or null when none does, which SplitIntersectingEdges treats as "no shared
        /// edge".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]

        internal sd3dEdge FindMatchingBoundaryEdge(sd3dEdge oldEdge)
        {
            for (int i = 0; i < EdgePointers2.Count; i++)
            {
                if (EdgePointers2[i].GetEdge().HasSameVertexReferences(oldEdge))
                    return EdgePointers2[i].GetEdge();
            }
            return null;
        }
        /// <summary>
        /// Walks backward so that every pointer to the edge, duplicates included, is removed
        /// without index shifts skipping one.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]

        internal void RemoveEdgePointers(sd3dEdge edge)
        {
            for (int i = EdgePointers.Count - 1; i >= 0; i--)
            {
                if (EdgePointers[i].GetEdge() == edge)
                    EdgePointers.RemoveAt(i);
            }
        }

        /// <summary>
        /// Swaps only the first occurrence and keeps its position, so [A,B,C] with B replaced by D
        /// becomes [A,D,C]; an absent vertex leaves the list unchanged. The change also reaches
        /// only the first display face and every hole.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]

        internal void ReplaceVertex(sd3dVertex newvertex, sd3dVertex oldvertex)
        {
            int index = VertexList.IndexOf(oldvertex);
            if (index >= 0)
            {
                VertexList.Remove(oldvertex);
                VertexList.Insert(index, newvertex);
            }
            if (DisplayFaceList.Count > 0)
                DisplayFaceList[0].ReplaceVertex(newvertex, oldvertex);
            for (int i = 0; i < HoleList.Count; i++)
                HoleList[i].ReplaceVertex(newvertex, oldvertex);
        }

        /// <summary>
        /// Rational arithmetic is exact, so a point counts as on the plane only when the distance
        /// is exactly zero, with no tolerance. Because the plane is not normalized, the value is
        /// scaled, but the zero test is unaffected.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]

        internal bool IsPointOnPlane(Point3DRat p)
        {
            Rational d = Plane2.PointDistanceFromNonnormalizePlane(p);
            if (d != (Rational)0)
                return false;
            return true;
        }

        /// <summary>
        /// Checks every listed vertex, then every end vertex of each edge in EdgePointers, and
        /// returns false at the first point off Plane2. Empty lists give true.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]

        internal bool IsPlanar()
        {
            for (int i = 0; i < VertexList.Count; i++)
            {
                if (!IsPointOnPlane(VertexList[i].rationalPoint))
                    return false;
            }
            for (int i = 0; i < EdgePointers.Count; i++)
            {
                sd3dEdge edg = EdgePointers[i].GetEdge();
                for (int j = 0; j < edg.Vertices.Count; j++)
                {
                    if (!IsPointOnPlane(edg.Vertices[j].rationalPoint))
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Layout: int version 3, int FaceId, int pointer count, int vertex count, the plane, then
        /// an int edge index, a bool direction and a bool onFace for each EdgePointers2 entry, then
        /// an int id for each vertex. EdgePointers itself is not written.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]

        internal void SerializeFace(BinaryWriter Bw)
        {
            int version = 3;
            Bw.Write(version);
            Bw.Write(FaceId);
            Bw.Write(EdgePointers2.Count);
            Bw.Write(VertexList.Count);
            Plane2.Serialize(Bw);
            for (int i = 0; i < EdgePointers2.Count; i++)
            {
                Bw.Write(EdgePointers2[i].GetEdge().GetIndex());
                Bw.Write(EdgePointers2[i].get_dir());
                Bw.Write(EdgePointers2[i].onFace);
            }
            // Readers use these ids as positions in OwnerSolid.Vertices, so a vertex's id must
            // equal its index there.
            for (int i = 0; i < VertexList.Count; i++)
                Bw.Write(VertexList[i].GetId());
        }

        /// <summary>
        /// Reads only the version int before dispatching; an unknown version throws with the stream
        /// positioned just after it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]

        internal void DeserializeFace(BinaryReader Br)
        {
            int version = Br.ReadInt32();
            switch (version)
            {
                case 1:
                    ReadVersion1Data(Br);
                    break;
                case 2:
                    ReadVersion2Data(Br);
                    break;
                case 3:
                    ReadVersion3Data(Br);
                    break;
                default:
                    throw new Exception(Resources.StringTable.GetString2(16));
            }
        }

        /// <summary>
        /// Mirrors SerializeFace field by field. The edge and vertex indices resolve against
        /// OwnerSolid, which must be set and already loaded.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]

        private void ReadVersion3Data(BinaryReader Br)
        {
            FaceId = Br.ReadInt32();
            int edgepointercount = Br.ReadInt32();
            int vertexcount = Br.ReadInt32();
            Plane2.Deserialize(Br);

            for (int i = 0; i < edgepointercount; i++)
            {
                int edgeindex = Br.ReadInt32();
                bool dir = Br.ReadBoolean();
                bool otherface = Br.ReadBoolean();
                AddEdgePointer(OwnerSolid.Edges[edgeindex], dir, otherface);
            }
            for (int i = 0; i < vertexcount; i++)
            {
                int vertexindex = Br.ReadInt32();
                AddVertexUnique(OwnerSolid.Vertices[vertexindex]);
            }
        }

        /// <summary>
        /// Same as version 3, except the plane is stored as three rational points and rebuilt with
        /// Plane2.Set instead of being read whole.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]

        private void ReadVersion2Data(BinaryReader Br)
        {
            FaceId = Br.ReadInt32();
            int edgepointercount = Br.ReadInt32();
            int vertexcount = Br.ReadInt32();
            Point3DRat[] p = new Point3DRat[3];
            for (int i = 0; i < 3; i++)
                p[i].Deserialize(Br);
            Plane2.Set(p[0], p[1], p[2]);

            for (int i = 0; i < edgepointercount; i++)
            {
                int edgeindex = Br.ReadInt32();
                bool dir = Br.ReadBoolean();
                bool otherface = Br.ReadBoolean();
                AddEdgePointer(OwnerSolid.Edges[edgeindex], dir, otherface);
            }
            for (int i = 0; i < vertexcount; i++)
            {
                int vertexindex = Br.ReadInt32();
                AddVertexUnique(OwnerSolid.Vertices[vertexindex]);
            }
        }

        /// <summary>
        /// Version 1 stores the two flags as ints, where only 1 means true; for example, dir 0 with
        /// otherface 1 gives false and true.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]

        private void ReadVersion1Data(BinaryReader Br)
        {
            FaceId = Br.ReadInt32();
            int outeredgecount = Br.ReadInt32();
            int vertexcount = Br.ReadInt32();
            Point3DRat[] p = new Point3DRat[3];
            for (int i = 0; i < 3; i++)
                p[i].Deserialize(Br);
            Plane2.Set(p[0], p[1], p[2]);

            for (int i = 0; i < outeredgecount; i++)
            {
                int edgeindex = Br.ReadInt32();
                int dir = Br.ReadInt32();
                int otherface = Br.ReadInt32();
                AddEdgePointer(OwnerSolid.Edges[edgeindex], dir == 1, otherface == 1);
            }
            for (int i = 0; i < vertexcount; i++)
            {
                int vertexindex = Br.ReadInt32();
                AddVertexUnique(OwnerSolid.Vertices[vertexindex]);
            }
        }

        /// <summary>
        /// Copies the scalar state and the plane, then rebinds each pointer and vertex by index to
        /// the copy's own OwnerSolid, so that solid must hold matching edges and vertices at the
        /// same positions. Vertices go straight into VertexList, so the source order and any
        /// repeats carry over unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]

        internal void CopyTo(sd3dFace copyobj)
        {
            copyobj.HasCachedData = HasCachedData;
            copyobj.FaceId = FaceId;
            copyobj.IsFlipped = IsFlipped;
            copyobj.Plane2.CopyFrom(Plane2);
            for (int i = 0; i < EdgePointers2.Count; i++)
                copyobj.AddEdgePointer(copyobj.OwnerSolid.Edges[EdgePointers2[i].GetEdge().Index], EdgePointers2[i].Direction, EdgePointers2[i].onFace);
            for (int i = 0; i < VertexList.Count; i++)
                copyobj.VertexList.Add(copyobj.OwnerSolid.Vertices[VertexList[i].GetId()]);
        }

        /// <summary>
        /// Layout: int version 2, int pointer count, then an int edge index and a bool direction
        /// per pointer. Neither onFace nor the vertices are written, because the version 2 reader
        /// rebuilds the vertices from the pointers.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]

        internal void SerializeBoundary(BinaryWriter Bw)
        {
            int version = 2;
            Bw.Write(version);
            Bw.Write(EdgePointers2.Count);
            for (int i = 0; i < EdgePointers2.Count; i++)
            {
                Bw.Write(EdgePointers2[i].GetEdge().GetIndex());
                Bw.Write(EdgePointers2[i].get_dir());
            }
        }

        /// <summary>
        /// Only versions 1 and 2 are accepted; anything else throws after the version int has been
        /// read.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]

        internal void DeserializeBoundary(BinaryReader Br)
        {
            int version = Br.ReadInt32();
            switch (version)
            {
                case 1:
                    ReadBoundaryVersion1(Br);
                    break;
                case 2:
                    ReadBoundaryVersion2(Br);
                    break;
                default:
                    throw new Exception(Resources.StringTable.GetString2(16));
            }
        }

        /// <summary>
        /// The copy's pointers always get onFace false. Vertex i is taken from the copy's i-th
        /// pointer, which is the pointer just added when the copy starts with no pointers.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]

        internal void CopyBoundaryTo(sd3dFace copyobj)
        {
            for (int i = 0; i < EdgePointers2.Count; i++)
                copyobj.AddEdgePointer(copyobj.OwnerSolid.Edges[EdgePointers2[i].GetEdge().GetIndex()], EdgePointers2[i].get_dir(), false);
            for (int i = 0; i < EdgePointers2.Count; i++)
                copyobj.AddVertexUnique(copyobj.EdgePointers2[i].FirstVertex());
        }

        /// <summary>
        /// Clears VertexList after reading the pointers and refills it with each pointer's first
        /// vertex; pointers A→B, B→C, C→A give A, B, C.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]

        private void ReadBoundaryVersion2(BinaryReader Br)
        {
            int outeredgecount = Br.ReadInt32();
            for (int i = 0; i < outeredgecount; i++)
            {
                int edgeindex = Br.ReadInt32();
                bool dir = Br.ReadBoolean();
                AddEdgePointer(OwnerSolid.Edges[edgeindex], dir, false);
            }
            VertexList.Clear();
            for (int i = 0; i < EdgePointers2.Count; i++)
                AddVertexUnique(EdgePointers2[i].FirstVertex());
        }

        /// <summary>
        /// Version 1 carries an explicit vertex list, read after the pointers, and VertexList is
        /// not cleared first.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]

        private void ReadBoundaryVersion1(BinaryReader Br)
        {
            int outeredgecount = Br.ReadInt32();
            int vertexcount = Br.ReadInt32();
            for (int i = 0; i < outeredgecount; i++)
            {
                int edgeindex = Br.ReadInt32();
                int dir = Br.ReadInt32();
                int otherface = Br.ReadInt32();
                AddEdgePointer(OwnerSolid.Edges[edgeindex], dir == 1, otherface == 1);
            }
            for (int i = 0; i < vertexcount; i++)
            {
                int vertexindex = Br.ReadInt32();
                AddVertexUnique(OwnerSolid.Vertices[vertexindex]);
            }
        }

        /// <summary>
        /// Compares the id, then the pointer count, then the pointers pair by pair at the same
        /// position with isLikeTwin, then the vertex ids in order, and returns false at the first
        /// mismatch.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]

        internal bool IsEquivalentTo(sd3dFace v)
        {
            if (FaceId != v.FaceId)
                return false;
            if (EdgePointers2.Count != v.EdgePointers2.Count)
                return false;
            for (int i = 0; i < EdgePointers2.Count; i++)
            {
                if (!v.EdgePointers2[i].isLikeTwin(EdgePointers2[i]))
                    return false;
            }
            for (int i = 0; i < VertexList.Count; i++)
            {
                if (v.VertexList[i].GetId() != VertexList[i].GetId())
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Holds an edge and an edge pointer together as one value; its static constructor runs the
        /// same license check as the outer class.
        /// </summary>
        [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
        internal class EdgeBinding
        {
            public sd3dEdgePointer Pointer;
            public sd3dEdge Edge;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public EdgeBinding(sd3dEdge edge, sd3dEdgePointer pointer)
            {
                Edge = edge;
                Pointer = pointer;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            static EdgeBinding()
            {
                LicenseManager.Validate(typeof(sd3dFace.EdgeBinding));
            }
        }
        #endregion

    }
}

namespace EdgePairMatching
{/// <summary>
    /// internal class used only in intersection process
    /// </summary>
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    internal class EdgePairMatcher
    {
        /// <summary>
        /// MatchesEdgePair reads positions 0 and 1, so at least two edges must be added before it
        /// is called; any further entries are ignored.
        /// </summary>
        internal List<norvoTia.Objects.Solid.sd3dEdge> Edges;

        [MethodImpl(MethodImplOptions.NoInlining)]

        internal EdgePairMatcher()
        {
            Edges = new List<norvoTia.Objects.Solid.sd3dEdge>();
        }

        /// <summary>
        /// Uses reference equality and ignores order, so the stored pair [b,a] matches the
        /// arguments (a,b).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]

        internal bool MatchesEdgePair(norvoTia.Objects.Solid.sd3dEdge f1, norvoTia.Objects.Solid.sd3dEdge f2)
        {
            if (Edges[0] == f1 && Edges[1] == f2 ||
                Edges[1] == f1 && Edges[0] == f2)
                return true;
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]

        static EdgePairMatcher()
        {
            LicenseManager.Validate(typeof(EdgePairMatcher));
        }
    }
}

namespace EdgePointerMatching
{/// <summary>
    /// internal class used only in intersection process
    /// </summary>
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    internal class EdgePointerPairMatcher
    {
        /// <summary>
        /// MatchesEdgePair compares the edges behind positions 0 and 1, so at least two pointers
        /// must be present; further entries are ignored.
        /// </summary>
        internal List<norvoTia.Objects.Solid.sd3dEdgePointer> EdgePointers;

        [MethodImpl(MethodImplOptions.NoInlining)]

        internal EdgePointerPairMatcher()
        {
            EdgePointers = new List<norvoTia.Objects.Solid.sd3dEdgePointer>();
        }

        /// <summary>
        /// Compares the edges behind the pointers, not the pointers themselves, so two pointers
        /// with opposite directions on the same edges still match, in either order.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]

        internal bool MatchesEdgePair(norvoTia.Objects.Solid.sd3dEdge f1, norvoTia.Objects.Solid.sd3dEdge f2)
        {
            if (EdgePointers[0].GetEdge() == f1 && EdgePointers[1].GetEdge() == f2 ||
                EdgePointers[1].GetEdge() == f1 && EdgePointers[0].GetEdge() == f2)
                return true;
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]

        static EdgePointerPairMatcher()
        {
            LicenseManager.Validate(typeof(EdgePointerPairMatcher));
        }
    }
}
namespace norvoTia.Objects.Solid
{
    /// <summary>
    /// DisplayFaceCsRat is a class defines the face with triangular vertices with rational number coordinate values
    /// </summary>
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    public class DisplayFaceCsRat
    {
        /// <summary>
        /// VertexList is a set of vertices that defines the face triangle
        /// </summary>
        public List<sd3dVertex> VertexList;
        /// <summary>
        /// List of sd3dEdgePointer objects that defines the boundary edges of a face where the contour direction is defined by first to third vertex
        /// </summary>
        internal List<sd3dEdgePointer> EdgePointers;
        /// <summary>
        /// Used to turn stored indices back into edges and vertices, so it must be set before
        /// DeserializeData runs or before this object is a CopyTo target.
        /// </summary>
        internal sd3dSolid OwnerSolid;
        internal int DisplayIndex;

        [MethodImpl(MethodImplOptions.NoInlining)]

        public DisplayFaceCsRat()
        {
            VertexList = new List<sd3dVertex>();
            EdgePointers = new List<sd3dEdgePointer>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]

        static DisplayFaceCsRat()
        {
            LicenseManager.Validate(typeof(DisplayFaceCsRat));
        }

        /// <summary>
        /// A match means the same edge object sits behind some pointer, whatever that pointer's
        /// direction.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]

        public bool Contains(sd3dEdge e)
        {
            for (int i = 0; i < EdgePointers.Count; i++)
            {
                if (EdgePointers[i].GetEdge() == e)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Removes only the first occurrence; an absent vertex leaves the list unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]

        internal void RemoveVertex(sd3dVertex vertex)
        {
            for (int i = 0; i < VertexList.Count; i++)
            {
                if (VertexList[i] == vertex)
                {
                    VertexList.RemoveAt(i);
                    break;
                }
            }
        }

        /// <summary>
        /// Keeps the new vertex at the old one's position; only the first occurrence is replaced.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]

        internal void ReplaceVertex(sd3dVertex newvertex, sd3dVertex oldvertex)
        {
            int index = VertexList.IndexOf(oldvertex);
            if (index >= 0)
            {
                VertexList.Remove(oldvertex);
                VertexList.Insert(index, newvertex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]

        internal void Clear()
        {
            VertexList.Clear();
            EdgePointers.Clear();
        }

        /// <summary>
        /// Same layout as the face boundary record: version 2, count, then edge index and direction
        /// per pointer. Vertices are rebuilt on read.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]

        internal void SerializeEdges(BinaryWriter Bw)
        {
            int version = 2;
            Bw.Write(version);
            Bw.Write(EdgePointers.Count);
            for (int i = 0; i < EdgePointers.Count; i++)
            {
                Bw.Write(EdgePointers[i].GetEdge().GetIndex());
                Bw.Write(EdgePointers[i].get_dir());
            }
        }

        /// <summary>
        /// Reads the version int and dispatches; any version other than 1 or 2 throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]

        internal void DeserializeData(BinaryReader Br)
        {
            int version = Br.ReadInt32();
            switch (version)
            {
                case 1:
                    ReadVersion1Data(Br);
                    break;
                case 2:
                    ReadVersion2Data(Br);
                    break;
                default:
                    throw new Exception(Resources.StringTable.GetString2(16));
            }
        }

        /// <summary>
        /// The pointer's intersect value is taken from the edge when it is added, and onFace comes
        /// from the otherface argument.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]

        internal void AddEdgePointer(sd3dEdge edge, bool dir, bool otherface)
        {
            sd3dEdgePointer epointer = new sd3dEdgePointer(edge, dir);
            EdgePointers.Add(epointer);
            epointer.intersect = edge.IntersectionValue;
            epointer.onFace = otherface;
        }

        /// <summary>
        /// A linear Contains check skips repeats while keeping first-seen order.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]

        internal void AddVertexOnce(sd3dVertex vertex)
        {
            if (!VertexList.Contains(vertex))
                VertexList.Add(vertex);
        }

        /// <summary>
        /// After reading the pointers, the vertex list is cleared and refilled with each pointer's
        /// first vertex, skipping repeats.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]

        private void ReadVersion2Data(BinaryReader Br)
        {
            int outeredgecount = Br.ReadInt32();
            for (int i = 0; i < outeredgecount; i++)
            {
                int edgeindex = Br.ReadInt32();
                bool dir = Br.ReadBoolean();
                AddEdgePointer(OwnerSolid.Edges[edgeindex], dir, false);
            }
            VertexList.Clear();
            for (int i = 0; i < EdgePointers.Count; i++)
                AddVertexOnce(EdgePointers[i].FirstVertex());
        }

        /// <summary>
        /// Flags are stored as ints, where only 1 means true, and the vertices come from an
        /// explicit index list added without clearing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]

        private void ReadVersion1Data(BinaryReader Br)
        {
            int outeredgecount = Br.ReadInt32();
            int vertexcount = Br.ReadInt32();
            for (int i = 0; i < outeredgecount; i++)
            {
                int edgeindex = Br.ReadInt32();
                int dir = Br.ReadInt32();
                int otherface = Br.ReadInt32();
                AddEdgePointer(OwnerSolid.Edges[edgeindex], dir == 1, otherface == 1);
            }
            for (int i = 0; i < vertexcount; i++)
            {
                int vertexindex = Br.ReadInt32();
                AddVertexOnce(OwnerSolid.Vertices[vertexindex]);
            }
        }

        /// <summary>
        /// Rebinds the edges and vertices by index to the copy's OwnerSolid; vertices are appended
        /// directly, so repeats in the source carry over.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]

        internal void CopyTo(DisplayFaceCsRat copyobj)
        {
            for (int i = 0; i < EdgePointers.Count; i++)
                copyobj.AddEdgePointer(copyobj.OwnerSolid.Edges[EdgePointers[i].GetEdge().Index], EdgePointers[i].Direction, EdgePointers[i].onFace);
            for (int i = 0; i < VertexList.Count; i++)
                copyobj.VertexList.Add(copyobj.OwnerSolid.Vertices[VertexList[i].GetId()]);
        }
    }
}
