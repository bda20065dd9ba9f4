/*
 * Keeps the edge and vertex bookkeeping of one face of a solid whose coordinates are exact
 * rationals, and reconciles the face's boundary edges (EdgePointers2) with the split edges
 * gathered in EdgePointers. Lookups are linear scans by reference, and the Add methods create edge
 * pointers and usually link the face back onto the edge. BuildDisplayFace, AttachToSolid and
 * RegisterWithSolid publish the face's edges and vertices to a display face and to the owning
 * solid. Split edges enter through AddSplitEdgePair. MergeCoincidentVertices or
 * MergeCoincidentEndpoints then fuse vertices at equal points, RemoveDegenerateEdges drops edges
 * that became zero length, and ResolveSplitEdges folds split edges that coincide with boundary
 * edges. The two pointer lists, VertexList, HoleList and the Marked, Processed and Intersect flags
 * are the state these methods share.
 */
using System;
using System.Collections.Generic;
using Mathematics.RationalNumbers;
using Support;
using norvoTia.sdGeometry;
using IntersectionEvents;
using EdgePointerMatching;

namespace norvoTia.Objects.Solid
{
    public partial class sd3dFace
    {
        /// <summary>
        /// Tests whether an axis-aligned box (min, max) overlaps this face's bounds, with each side
        /// widened by sdInterectPairRat.Tolerance. The axes are tried in turn and the first
        /// separated axis rejects. For example, face bounds 0..10 on x and a box 10.5..12 are
        /// separated only if the tolerance is below 0.5. A box that just touches a bound counts as
        /// overlapping, because the tests use strict comparisons.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal bool BoundsOverlap(Point3D min, Point3D max, sd3dFace face)
        {
            if(max.x < BoundsMin.x - sdInterectPairRat.Tolerance ||
                min.x > BoundsMax.x + sdInterectPairRat.Tolerance)
            {
                return false;
            }
            else if(max.y < BoundsMin.y - sdInterectPairRat.Tolerance ||
                min.y > BoundsMax.y + sdInterectPairRat.Tolerance)
            {
                return false;
            }
            else if(max.z < BoundsMin.z - sdInterectPairRat.Tolerance ||
                min.z > BoundsMax.z + sdInterectPairRat.Tolerance)
            {
                return false;
            }
            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void UpdateRange(int start, int count)
        {
        }

        /// <summary>
        /// Removes the first list entry that is this exact vertex object, compared by reference,
        /// not by coordinates. Later duplicates stay, and a vertex that isn't in the list leaves it
        /// unchanged.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void RemoveVertex(sd3dVertex vertex)
        {
            for(int g = 0; g < VertexList.Count; g++)
            {
                if(VertexList[g] == vertex)
                {
                    VertexList.RemoveAt(g);
                    return;
                }
            }
        }

        /// <summary>
        /// Returns the position of the first boundary pointer whose edge is this edge object. Only
        /// EdgePointers2 is searched, not the split list.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal int IndexOfEdge(sd3dEdge edge)
        {
            for(int g = 0; g < EdgePointers2.Count; g++)
            {
                if(EdgePointers2[g].GetEdge() == edge)
                {
                    return g;
                }
            }
            return 0;
        }

        /// <summary>
        /// Same search as IndexOfEdge, but it returns the pointer itself so its direction and flags
        /// can be read or changed. It returns null when the edge has no pointer on this face's
        /// boundary.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal sd3dEdgePointer FindEdgePointer(sd3dEdge edge)
        {
            for(int g = 0; g < EdgePointers2.Count; g++)
            {
                if(EdgePointers2[g].GetEdge() == edge)
                {
                    return EdgePointers2[g];
                }
            }
            return null;
        }

        /// <summary>
        /// Reference search in VertexList, matching RemoveVertex; two vertices at equal coordinates
        /// are still different entries.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal int IndexOfVertex(sd3dVertex vertex)
        {
            for(int g = 0; g < VertexList.Count; g++)
            {
                if(VertexList[g] == vertex)
                {
                    return g;
                }
            }
            return 0;
        }

        /// <summary>
        /// Creates the FaceRegion lazily and loads it from this face at most once; the Loaded flag
        /// stops later calls from loading the face again.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void EnsureIntersections()
        {
            if(Intersections == null)
            {
                Intersections = new FaceRegion();
            }

            if(Intersections.Loaded)
            {
                return;
            }

            Intersections.LoadFromFace(this);
        }

        /// <summary>
        /// Unlike FindEdgePointer, the loop does not stop at the first match, so every boundary
        /// pointer that refers to this edge gets the new value.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void SetEdgeIntersect(sd3dEdge edge, int value)
        {
			for(int g = 0; g < EdgePointers2.Count; g++)
			{
				if(EdgePointers2[g].GetEdge() == edge)
				{
					EdgePointers2[g].intersect = value;
				}
			}
		}

        /// <summary>
        /// Walks the boundary in list order and returns the first edge other than the given one
        /// that has this vertex at either end. It yields a neighbour at a corner, and null when no
        /// other boundary edge touches the vertex. The ref parameter is read but never reassigned.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal sd3dEdge FindOtherEdgeAtVertex(ref sd3dVertex vertex, sd3dEdge edge)
        {
            for(int g = 0; g < EdgePointers2.Count; g++)
            {
                if(EdgePointers2[g].GetEdge().Vertices[0] == vertex && EdgePointers2[g].GetEdge() != edge)
                {
                    return EdgePointers2[g].GetEdge();
                }
                else if(EdgePointers2[g].GetEdge().Vertices[1] == vertex && EdgePointers2[g].GetEdge() != edge)
                {
                    return EdgePointers2[g].GetEdge();
                }
            }

            return null;
        }

        /// <summary>
        /// Checks only the split list EdgePointers, by edge reference; HasSplitEdge runs the same
        /// test.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal bool IsSplitEdge(sd3dEdge edge)
        {

            for(int g = 0; g < EdgePointers.Count; g++)
            {
                if(EdgePointers[g].GetEdge() == edge)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Rebuilds the display data from scratch: any earlier display faces are dropped and
        /// exactly one new one is created. Each boundary edge gets a face pointer back to this face
        /// with the pointer's direction and registers its endpoints. The display face receives the
        /// same pointer objects, not copies, so later changes to those pointers show in both
        /// places. Each vertex records this face and is added to the display face through
        /// AddVertexOnce.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void BuildDisplayFace()
        {
            if(DisplayFaceList.Count > 0)
            {
                DisplayFaceList.Clear();
            }

            DisplayFaceCsRat displayFace = new DisplayFaceCsRat();
            DisplayFaceList.Add(displayFace);

            IsBuilt = true;

            for(int i = 0; i < EdgePointers2.Count; i++)
            {
                EdgePointers2[i].GetEdge().AddFacePointer(this, EdgePointers2[i].get_dir());
                EdgePointers2[i].GetEdge().RegisterEndpoints();
            }
            displayFace.EdgePointers.AddRange(EdgePointers2);

            for(int i = 0; i < VertexList.Count; i++)
            {
                VertexList[i].AddFace(this);
                displayFace.AddVertexOnce(VertexList[i]);
            }
        }

        /// <summary>
        /// Order matters here. The solid lists the face first, OwnerSolid is then set
        /// (MoveToOwnerSolid depends on it), and the face's own edges and vertices are registered
        /// before those of each hole.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void AttachToSolid(sd3dSolid solid)
        {
            solid.AddFace(this);

            OwnerSolid = solid;

            RegisterWithSolid(solid);
            for(int g = 0; g < HoleList.Count; g++)
            {
                HoleList[g].RegisterWithSolid(solid);
            }
        }

        /// <summary>
        /// Merges a hole face into this one. Every hole edge gets a pointer on this face with the
        /// same direction, copied from the hole's pointer through copyNewEdge, and every hole
        /// vertex learns about this face and is added once to VertexList. The hole is also kept in
        /// HoleList, so AttachToSolid later registers its elements with the solid too.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void AddHole(sd3dFace face)
        {
            for(int g = 0; g < face.EdgePointers2.Count; g++)
            {
                face.EdgePointers2[g].GetEdge().RegisterEndpoints();
                sd3dEdgePointer pointer = AddEdgePointer(face.EdgePointers2[g].GetEdge(), face.EdgePointers2[g].get_dir());
                pointer.copyNewEdge(face.EdgePointers2[g]);
            }

            for(int g = 0; g < face.VertexList.Count; g++)
            {
                face.VertexList[g].AddFace(this);
                AddVertexUnique(face.VertexList[g]);
            }

            HoleList.Add(face);
        }

        /// <summary>
        /// Registers boundary edges through AddEdgeIfMissing and vertices through AddVertex. Split
        /// edges in EdgePointers are not passed to the solid here.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void RegisterWithSolid(sd3dSolid solid)
        {
            for(int g = 0; g < EdgePointers2.Count; g++)
            {
                solid.AddEdgeIfMissing(EdgePointers2[g].GetEdge());
            }
            for(int g = 0; g < VertexList.Count; g++)
            {
                solid.AddVertex(VertexList[g]);
            }
        }

        /// <summary>
        /// Resets the processed flag on each boundary pointer and the Marked flag on each vertex;
        /// MoveToOwnerSolid sets Marked to true on the same vertices.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void ClearMarks()
        {
            for(int g = 0; g < EdgePointers2.Count; g++)
            {
                EdgePointers2[g].SetEdgeProcessed(false);
            }

            for(int g = 0; g < VertexList.Count; g++)
            {
                VertexList[g].Marked = false;
            }
        }

        /// <summary>
        /// Needs OwnerSolid to be set first, as AttachToSolid does. With a null owner and a
        /// non-empty edge or vertex list, the first call throws a NullReferenceException. Edges are
        /// flagged Processed and vertices Marked, with their Owner changed to this solid.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void MoveToOwnerSolid()
        {
            for(int g = 0; g < EdgePointers2.Count; g++)
            {
                sd3dEdge edge = EdgePointers2[g].GetEdge();
                OwnerSolid.AddEdge(edge);
                edge.Processed = true;
            }

            for(int g = 0; g < VertexList.Count; g++)
            {
                OwnerSolid.AddUniqueVertex(VertexList[g]);
                VertexList[g].Marked = true;
                VertexList[g].Owner = OwnerSolid;
            }

            // The value 1000 is written as is into every display face and every hole.
            for(int g = 0; g < DisplayFaceList.Count; g++)
            {
                DisplayFaceList[g].DisplayIndex = 1000;
            }
            for(int g = 0; g < HoleList.Count; g++)
            {
                HoleList[g].TriangleCount = 1000;
            }
        }

        /// <summary>
        /// Links each boundary edge back to this face through AttachEdgesToFace, then makes each
        /// vertex record the face.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void AttachToEdgesAndVertices()
        {
            AttachEdgesToFace();
            for(int g = 0; g < VertexList.Count; g++)
            {
                VertexList[g].AddFace(this);
            }
        }

        /// <summary>
        /// Three variants of adding a boundary pointer follow. All of them append to EdgePointers2
        /// and copy the edge's IntersectionValue into the pointer. This variant marks the pointer
        /// onFace and adds a face pointer on the edge.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void AddAttachedEdge(sd3dEdge edge, bool edgedir)
        {
            sd3dEdgePointer edge_ptr = new sd3dEdgePointer(edge, edgedir);

            edge_ptr.onFace = true;
            EdgePointers2.Add(edge_ptr);
            edge_ptr.intersect = edge.IntersectionValue;

            edge.AddFacePointer(this, edgedir);
        }

        /// <summary>
        /// Same as AddAttachedEdge, except that the caller chooses onFace and the edge gets no face
        /// pointer, so the edge does not know about this face.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void AddEdgeWithFlag(sd3dEdge edge, bool edgedir, bool attedge)
        {
            sd3dEdgePointer edge_ptr = new sd3dEdgePointer(edge, edgedir);
            EdgePointers2.Add(edge_ptr);
            edge_ptr.intersect = edge.IntersectionValue;
            edge_ptr.onFace = attedge;
        }

        /// <summary>
        /// The pointer is marked off-face, and the edge records this face through
        /// AddFacePointerUnique instead of AddFacePointer. The new pointer is returned so the
        /// caller can adjust it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal sd3dEdgePointer AddEdgeUnique(sd3dEdge edge, bool edgedir)
        {
            sd3dEdgePointer edge_ptr = new sd3dEdgePointer(edge, edgedir);
            EdgePointers2.Add(edge_ptr);
            edge_ptr.intersect = edge.IntersectionValue;

            edge_ptr.onFace = false;

            edge.AddFacePointerUnique(this, edgedir);

            return edge_ptr;
        }

        /// <summary>
        /// Fuses vertices of different edges that lie at exactly the same rational point, then
        /// removes edges that became zero length, and always returns true. Both pointer lists are
        /// scanned in every unordered pair. Only the first vertex of the earlier pointer is
        /// compared with the second vertex of the later one, so one edge's start is matched with
        /// another edge's end, and pointers that share an edge are skipped.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal bool MergeCoincidentEndpoints()
        {
            List<sd3dEdgePointer> pointers = new List<sd3dEdgePointer>();

            pointers.AddRange(EdgePointers);
            pointers.AddRange(EdgePointers2);

            for(int i = 0; i < pointers.Count; i++)
            {
                for(int j = i + 1; j < pointers.Count; j++)
                {
                    if(pointers[i].GetEdge() != pointers[j].GetEdge())
                    {
                        if(pointers[i].FirstVertex().rationalPoint.Equal(pointers[j].SecondVertex().rationalPoint))
                        {
                            pointers[i].FirstVertex().TransferTo(pointers[j].SecondVertex());
                        }
                    }
                }
            }

            RemoveDegenerateEdges();

            return true;
        }

        /// <summary>
        /// Same test as IsSplitEdge: it searches the split list EdgePointers for this edge object.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal bool HasSplitEdge(sd3dEdge edge)
        {
            for(int i = 0; i < EdgePointers.Count; i++)
            {
                if(EdgePointers[i].GetEdge() == edge)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Reports a split pointer whose two vertex slots hold the same vertex object. This is a
        /// reference test, while RemoveDegenerateEdges compares coordinates.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal bool HasDegenerateSplitEdge()
        {
            for(int i = 0; i < EdgePointers.Count; i++)
            {
                if(EdgePointers[i].VertexList[0] == EdgePointers[i].VertexList[1])
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// True as soon as any edge in either list reports HasUnlinkedVertex; with both lists empty
        /// it returns false.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal bool HasUnlinkedEdge()
        {
            List<sd3dEdgePointer> pointers = new List<sd3dEdgePointer>();
            pointers.AddRange(EdgePointers2);
            pointers.AddRange(EdgePointers);

            for(int i = 0; i < pointers.Count; i++)
            {
                if(pointers[i].GetEdge().HasUnlinkedVertex())
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Drops edges whose two endpoints have equal rational coordinates. Matches are detached
        /// first and collected in a separate list, then removed, so neither pointer list changes
        /// while it is being scanned. Each collected pointer is removed from both lists; Remove has
        /// no effect on the list that does not hold it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void RemoveDegenerateEdges()
        {
            List<sd3dEdgePointer> pointers = new List<sd3dEdgePointer>();
            pointers.AddRange(EdgePointers);
            pointers.AddRange(EdgePointers2);

            List<sd3dEdgePointer> subItem = new List<sd3dEdgePointer>();

            for(int g = 0; g < pointers.Count; g++)
            {
                sd3dEdge edge = pointers[g].GetEdge();
                if(edge.Vertices[0].rationalPoint.Equal(edge.Vertices[1].rationalPoint))
                {
                    pointers[g].DetachEdge();
                    subItem.Add(pointers[g]);
                }
            }

            for(int g = 0; g < subItem.Count; g++)
            {
                EdgePointers.Remove(subItem[g]);
                EdgePointers2.Remove(subItem[g]);
            }
        }

        /// <summary>
        /// Keeps one split edge per pair of vertex objects. Edges are first made distinct by
        /// reference. For each pair sharing the same vertex references, the one with fewer face
        /// pointers is queued for removal, and on a tie the later one is queued. For example, e1
        /// with 2 face pointers and e2 with 3 would queue e1. Then every split pointer to a queued
        /// edge is removed.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void RemoveDuplicateSplitEdges()
        {
            List<sd3dEdge> edgeinout = new List<sd3dEdge>();
            List<sd3dEdge> removeedge = new List<sd3dEdge>();

            for(int g = 0; g < EdgePointers.Count; g++)
            {
                if(!edgeinout.Contains(EdgePointers[g].GetEdge()))
                {
                    edgeinout.Add(EdgePointers[g].GetEdge());
                }
            }

            for(int g = 0; g < edgeinout.Count; g++)
            {
                edgeinout[g].IsTemporary = false;
            }

            for(int g = 0; g < edgeinout.Count; g++)
            {
                if(!edgeinout[g].IsTemporary)
                {
                    for(int h = g + 1; h < edgeinout.Count; h++)
                    {
                        if(!edgeinout[h].IsTemporary)
                        {
                            if(edgeinout[g].HasSameVertexReferences(edgeinout[h]))
                            {
                                if(edgeinout[g].FacePointers.Count < edgeinout[h].FacePointers.Count)
                                {
                                    removeedge.Add(edgeinout[g]);
                                }
                                else
                                {
                                    removeedge.Add(edgeinout[h]);
                                }
                            }
                        }
                    }
                }
            }


            // Walks backwards so that RemoveAt does not shift entries that are still to be
            // checked.
            for(int g = EdgePointers.Count - 1; g >= 0; g--)
            {
                for(int h = 0; h < removeedge.Count; h++)
                {
                    if(EdgePointers[g].GetEdge() == removeedge[h])
                    {
                        EdgePointers.RemoveAt(g);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Adds a split edge as two pointers, one for each direction, both with intersect 2 and the
        /// hf value of the given pointer. Both endpoints are flagged Intersect, and
        /// MergeCoincidentVertices keeps that flag when vertices merge.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void AddSplitEdgePair(sd3dEdge edge, sd3dEdgePointer splitedge)
        {
            edge.Vertices[0].Intersect = true;
            edge.Vertices[1].Intersect = true;

            sd3dEdgePointer item = new sd3dEdgePointer(edge, true);
            item.intersect = 2;
            item.hf = splitedge.hf;
            EdgePointers.Add(item);
            item = new sd3dEdgePointer(edge, false);
            item.intersect = 2;
            item.hf = splitedge.hf;
            EdgePointers.Add(item);
        }

        /// <summary>
        /// Fuses vertices that lie at exactly the same rational point across both pointer lists,
        /// then drops edges that collapsed, and always returns true. Every edge is registered with
        /// its vertices before any merge happens.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal bool MergeCoincidentVertices()
        {
            List<sd3dVertex> vertices = new List<sd3dVertex>();
            List<sd3dEdgePointer> pointers = new List<sd3dEdgePointer>();
            pointers.AddRange(EdgePointers2);
            pointers.AddRange(EdgePointers);

            for(int i = 0; i < pointers.Count; i++)
            {
                pointers[i].GetEdge().RegisterWithVertices();
            }

            // Same first-seen, duplicate-free gathering as CollectVertices, done inline.
            Dictionary<sd3dVertex, bool> seen = new Dictionary<sd3dVertex, bool>();

            for(int i = 0; i < pointers.Count; i++)
            {
                sd3dVertex vertex = pointers[i].VertexList[0];
                if(!seen.ContainsKey(vertex))
                {
                    vertices.Add(vertex);
                    seen.Add(vertex, true);
                }
                vertex = pointers[i].VertexList[1];
                if(!seen.ContainsKey(vertex))
                {
                    vertices.Add(vertex);
                    seen.Add(vertex, true);
                }
            }

            // Pairwise exact comparison. The later vertex is transferred into the earlier one, and
            // the Intersect flag is first made true on both if either had it. For example, if A
            // (false) and B (true) are at the same point, A becomes true and B transfers to A.
            for(int i = 0; i < vertices.Count; i++)
            {
                for(int j = i + 1; j < vertices.Count; j++)
                {
                    if(vertices[i].rationalPoint.Equal(vertices[j].rationalPoint))
                    {
                        if(vertices[i].Intersect)
                        {
                            vertices[j].Intersect = true;
                        }
                        else if(vertices[j].Intersect)
                        {
                            vertices[i].Intersect = true;
                        }
                        vertices[j].TransferTo(vertices[i]);
                    }
                }
            }

            RemoveDegenerateEdges();

            return true;
        }

        /// <summary>
        /// Resolves split edges in four steps. First, a split edge with the same vertex references
        /// as a boundary edge is taken out of EdgePointers, and if its Index is not -1 it is
        /// recorded once as a (boundary, split) pair. Second, each pair is merged through
        /// MergeEdgePair. Third, the remaining split pointers are grouped by edge. Fourth, of any
        /// two groups whose edges share vertex references, the group with fewer face pointers on
        /// its edge is removed entirely. faces and inout are only passed on.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void ResolveSplitEdges(List<sd3dFace> faces, ObjectListRat inout)
        {
            List<EdgePointerPairMatcher> pairs = new List<EdgePointerPairMatcher>();

            // Walks backwards because RemoveAt(g) runs inside the loop; the break means only the
            // first matching boundary edge is used.
            for(int g = EdgePointers.Count - 1; g >= 0; g--)
            {
                sd3dEdge splitedge = EdgePointers[g].GetEdge();

                for(int h = 0; h < EdgePointers2.Count; h++)
                {
                    if(splitedge.HasSameVertexReferences(EdgePointers2[h].GetEdge()))
                    {
                        if(splitedge.Index != -1)
                        {
                            bool paired = false;
                            for(int k = 0; k < pairs.Count; k++)
                            {
                                if(pairs[k].MatchesEdgePair(EdgePointers2[h].GetEdge(), splitedge))
                                {
                                    paired = true;
                                    break;
                                }
                            }

                            if(!paired)
                            {
                                EdgePointerPairMatcher pair = new EdgePointerPairMatcher();
                                pairs.Add(pair);
                                pair.EdgePointers.Add(EdgePointers2[h]);
                                pair.EdgePointers.Add(EdgePointers[g]);
                            }
                        }
                        EdgePointers.RemoveAt(g);
                        break;
                    }
                }
            }

            for(int g = 0; g < pairs.Count; g++)
            {
                // Nodes one and two are the boundary pointer's endpoints, and nodes three and four
                // are the split pointer's endpoints, each with its own pointer.
                ContourNode first = new ContourNode();
                ContourNode second = new ContourNode();
                ContourNode third = new ContourNode();
                ContourNode fourth = new ContourNode();

                first.Vertex = pairs[g].EdgePointers[0].FirstVertex();
                second.Vertex = pairs[g].EdgePointers[0].SecondVertex();
                first.EdgePointer = pairs[g].EdgePointers[0];
                second.EdgePointer = pairs[g].EdgePointers[0];

                third.Vertex = pairs[g].EdgePointers[1].FirstVertex();
                fourth.Vertex = pairs[g].EdgePointers[1].SecondVertex();
                third.EdgePointer = pairs[g].EdgePointers[1];
                fourth.EdgePointer = pairs[g].EdgePointers[1];

                MergeEdgePair(first, second, third, fourth, faces, inout);
            }

            List<EdgePointerPairMatcher> groups = new List<EdgePointerPairMatcher>();

            // The first pointer's edge is the key of each group; a pointer joins the group whose
            // key is its own edge object, or else starts a new group.
            for(int g = 0; g < EdgePointers.Count; g++)
            {
                bool exist = false;
                for(int k = 0; k < groups.Count; k++)
                {
                    if(groups[k].EdgePointers[0].GetEdge() == EdgePointers[g].GetEdge())
                    {
                        exist = true;
                        groups[k].EdgePointers.Add(EdgePointers[g]);
                    }
                }

                if(!exist)
                {
                    EdgePointerPairMatcher group = new EdgePointerPairMatcher();
                    group.EdgePointers.Add(EdgePointers[g]);
                    groups.Add(group);
                }
            }

            List<EdgePointerPairMatcher> duplicates = new List<EdgePointerPairMatcher>();
            // When counts are equal, the earlier group g is dropped. A group that matches several
            // others may be queued more than once, which is harmless because Remove ignores
            // pointers that are already gone.
            for(int g = 0; g < groups.Count; g++)
            {
                for(int h = g + 1; h < groups.Count; h++)
                {
                    if(groups[g].EdgePointers[0].GetEdge().HasSameVertexReferences(groups[h].EdgePointers[0].GetEdge()))
                    {
                        if(groups[g].EdgePointers[0].GetEdge().FacePointers.Count > groups[h].EdgePointers[0].GetEdge().FacePointers.Count)
                        {
                            duplicates.Add(groups[h]);
                        }
                        else
                        {
                            duplicates.Add(groups[g]);
                        }
                    }
                }
            }

            for(int g = 0; g < duplicates.Count; g++)
            {
                for(int h = 0; h < duplicates[g].EdgePointers.Count; h++)
                {
                    EdgePointers.Remove(duplicates[g].EdgePointers[h]);
                }
            }
        }

        /// <summary>
        /// Coplanar means that the normals are exactly equal or exactly opposite, and that the
        /// other face's first vertex lies on this face's plane. The exact test against zero stays
        /// valid without normalizing the plane, because scaling the normal scales the distance but
        /// leaves zero at zero. The other face needs at least one vertex.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal bool IsCoplanar(sd3dFace face)
        {
            Rational distance;

            Point3DRat normal = face.GetRationalNormal();
            if(!normal.EqualVec(GetRationalNormal()))
            {
                Point3DRat otherNormal = face.GetRationalNormal();
                if(!otherNormal.EqualVec(GetRationalNormal().InverseVec()))
                {
                    return false;
                }
            }

            distance = Plane2.PointDistanceFromNonnormalizePlane(face.VertexList[0].rationalPoint);
            if(distance == (Rational)0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Does nothing when both nodes refer to the same edge. Otherwise the split edge (fourth's)
        /// is marked and the boundary pointer's edge is linked to faces through it. Matching
        /// endpoint vertices, compared by reference, are merged straight across or crossed,
        /// depending on which split endpoint equals first.Vertex. If neither matches, no vertices
        /// are merged. The boundary pointer's edge is then detached.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void MergeEdgePair(ContourNode first, ContourNode second, ContourNode third, ContourNode fourth, List<sd3dFace> faces, ObjectListRat inout)
        {
            if(first.EdgePointer.GetEdge() == third.EdgePointer.GetEdge())
            {
                return;
            }

            sd3dEdge markedEdge = fourth.EdgePointer.GetEdge();
            markedEdge.Marked = true;

            first.EdgePointer.LinkEdgeToFaces(markedEdge);

            if(first.Vertex == third.Vertex)
            {
                first.Vertex.MergeInto(third.Vertex);
                second.Vertex.MergeInto(fourth.Vertex);
            }
            else if(first.Vertex == fourth.Vertex)
            {
                first.Vertex.MergeInto(fourth.Vertex);
                second.Vertex.MergeInto(third.Vertex);
            }

            first.EdgePointer.DetachEdge();
        }

        /// <summary>
        /// Returns each distinct vertex object from both slots of every pointer, in order of first
        /// appearance; for example, pointers (A,B) and (B,C) give A, B, C. An empty input gives an
        /// empty list.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        List<sd3dVertex> CollectVertices(List<sd3dEdgePointer> pointers)
        {
            Dictionary<sd3dVertex, bool> seen = new Dictionary<sd3dVertex, bool>();
            List<sd3dVertex> vertices = new List<sd3dVertex>();

            sd3dVertex vex = null;
            for(int i = 0; i < pointers.Count; i++)
            {
                vex = pointers[i].VertexList[0];
                if(!seen.ContainsKey(vex))
                {
                    vertices.Add(vex);
                    seen.Add(vex, true);
                }
                vex = pointers[i].VertexList[1];
                if(!seen.ContainsKey(vex))
                {
                    vertices.Add(vex);
                    seen.Add(vex, true);
                }
            }

            return vertices;
        }

		/// <summary>
		/// Reference check against the boundary list only; split edges are not counted.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool IsEdgeExist(sd3dEdge edge)
		{
			for(int g = 0; g < EdgePointers2.Count; g++)
			{
				if(EdgePointers2[g].GetEdge() == edge)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Matches by coordinates in either orientation, so (p0,p1) finds a boundary edge stored as
		/// (p1,p0) as well.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool IsEdgeExist(Point3DRat p0, Point3DRat p1)
		{
			for(int g = 0; g < EdgePointers2.Count; g++)
			{
				if(EdgePointers2[g].VertexList[0].rationalPoint.Equal(p0) &&
					EdgePointers2[g].VertexList[1].rationalPoint.Equal(p1))
				{
					return true;
				}

				if(EdgePointers2[g].VertexList[0].rationalPoint.Equal(p1) &&
					EdgePointers2[g].VertexList[1].rationalPoint.Equal(p0))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Returns a different boundary edge object with the same vertex references, or null when
		/// the only such edge is this one or there is none.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal sd3dEdge FindDuplicateEdge(sd3dEdge edge)
		{
			for(int g = 0; g < EdgePointers2.Count; g++)
			{
				if(edge.HasSameVertexReferences(EdgePointers2[g].GetEdge()))
				{
					if(edge != EdgePointers2[g].GetEdge())
					{
						return EdgePointers2[g].GetEdge();
					}
				}
			}
			return null;
		}
	}
}
