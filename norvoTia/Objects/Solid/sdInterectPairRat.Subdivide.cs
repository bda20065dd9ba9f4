/*
 * Subdivides a pair of intersecting faces, using contour nodes that carry a Kind, a State, an edge
 * pointer, a vertex and a Parameter. ResolveIntersectionCase and TryResolveOverlap test node
 * configurations in a fixed order and dispatch the first match to one of the helpers. Those
 * helpers add intersection edges to FaceA and FaceB, register edges on a face, split edges, or
 * merge vertices. Both dispatchers return 1 when a case matched and 0 otherwise.
 * SplitEdgeAtVertex, SubdivideSharedEdge and SubdivideChainedEdges follow one sequence: link the
 * new edges, read the newest pointer of OtherFace.EdgePointers2 as the replacement, retarget the
 * live Links, then rewire endpoints and call DetachEdge. RebuildFaceLinks rebuilds both faces'
 * vertex lists from EdgePointers2 and links each face into the other's InnerFaces.
 */
using System;
using norvoTia.sdGeometry;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace norvoTia.Objects.Solid
{
    public partial class sdInterectPairRat
    {
        /// <summary>
        /// When IsSorted or IsProcessed is set, each face's VertexList is rebuilt with one
        /// FirstVertex per entry of EdgePointers2, so the two lists end up the same length, and
        /// both faces are marked built. In that branch and in the IsClosed branch, each face is
        /// added to the other's InnerFaces. If none of the three flags is set, nothing changes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void RebuildFaceLinks(sd3dFace first, sd3dFace second)
        {
            if (IsSorted || IsProcessed)
            {
                // The list is cleared before refilling; otherwise vertices from an earlier build
                // would stay ahead of the new ones and the list would no longer line up with
                // EdgePointers2.
                first.VertexList.Clear();
                var i = 0;
                while (i < first.EdgePointers2.Count)
                {
                    var vertex = first.EdgePointers2[i].FirstVertex();
                    first.VertexList.Add(vertex);
                    i++;
                }

                second.VertexList.Clear();
                i = 0;
                while (i < second.EdgePointers2.Count)
                {
                    var vertex = second.EdgePointers2[i].FirstVertex();
                    second.VertexList.Add(vertex);
                    i++;
                }

                second.IsBuilt = true;
                first.IsBuilt = true;
                // The Contains checks keep the mutual InnerFaces link unique when this method runs
                // more than once for the same pair.
                if (!second.InnerFaces.Contains(first)) second.InnerFaces.Add(first);
                if (!first.InnerFaces.Contains(second)) first.InnerFaces.Add(second);
            }
            else if (IsClosed)
            {
                if (!second.InnerFaces.Contains(first)) second.InnerFaces.Add(first);
                if (!first.InnerFaces.Contains(second)) first.InnerFaces.Add(second);
            }
        }


        /// <summary>
        /// Passes the node's OtherFace and the pointer's first_side_direction to the edge's
        /// IsPointVisible and returns its answer unchanged. Every caller uses the result only as a
        /// gate before registering or splitting.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool TestEdgeSide(IntersectionEvents.ContourNode node, sd3dEdgePointer pointer)
        {
            var result = pointer.GetEdge().IsPointVisible(node.OtherFace, pointer.first_side_direction());
            return result;
        }


        /// <summary>
        /// If node.Face already holds a pointer to the same edge object, in either direction, the
        /// method returns with nothing changed, so a second call for the same edge adds no
        /// pointers. Otherwise it tags the node's pointer and both edge vertices as intersecting,
        /// flags the edge, and adds a pointer in each direction to the face.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void RegisterEdgeIntersection(IntersectionEvents.ContourNode node)
        {
            // Edges are matched by reference, so a distinct edge object with the same endpoints
            // does not count as already present.
            var edge = node.EdgePointer.GetEdge();
            int i;
            for (i = 0; i < node.Face.EdgePointers.Count; i++)
                if (node.Face.EdgePointers[i].GetEdge() == edge)
                    return;

            // The node's own pointer gets intersect 1, while the two pointers added below get
            // intersect 2, which keeps the original pointer distinguishable from the added ones.
            node.EdgePointer.intersect = 1;
            node.EdgePointer.GetEdge().Vertices[0].Intersect = true;
            node.EdgePointer.GetEdge().Vertices[1].Intersect = true;
            edge.Flagged = true;
            edge.NotifyFace(node.Face);
            // Both directions of the edge are added to the face, each tagged with intersect 2 and
            // with the node's face in hf.
            var pointer = new sd3dEdgePointer(edge, true);
            pointer.intersect = 2;
            pointer.hf = node.OtherFace;
            node.Face.EdgePointers.Add(pointer);
            pointer = new sd3dEdgePointer(edge, false);
            pointer.intersect = 2;
            pointer.hf = node.OtherFace;
            node.Face.EdgePointers.Add(pointer);
            // The face is marked built only after both pointers are in EdgePointers.
            node.Face.IsBuilt = true;
        }

        /// <summary>
        /// Creates one edge from start.Vertex to end.Vertex and stores it once in solid.Edges,
        /// although four pointers refer to it. It then splits at the two contour ends according to
        /// each end node's State.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SplitFacesWithEdge(IntersectionEvents.ContourNode start, IntersectionEvents.ContourNode end, sd3dSolid solid,
            IntersectionEvents.ContourNode startNeighbor, IntersectionEvents.ContourNode endNeighbor)
        {
            // The new intersection edge is added to the solid and to both faces, once in each
            // direction. Each face gets a forward and a reverse pointer, and every pointer's
            // hf is set to the opposite face.
            var n_Edge = new sd3dEdge(start.Vertex, end.Vertex);
            solid.Edges.Add(n_Edge);
            start.Vertex.Intersect = true;
            end.Vertex.Intersect = true;
            // Each endpoint records both FaceA and FaceB, so either vertex can be found from
            // either face of the pair.
            start.Vertex.AddFace(FaceA);
            start.Vertex.AddFace(FaceB);
            end.Vertex.AddFace(FaceA);
            end.Vertex.AddFace(FaceB);
            n_Edge.Flagged = true;
            n_Edge.intersect = 2;
            n_Edge.NotifyFace(FaceB);
            n_Edge.NotifyFace(FaceA);
            var pointerA = new sd3dEdgePointer(n_Edge, true);
            pointerA.intersect = 2;
            pointerA.hf = FaceB;

            var pointerB = new sd3dEdgePointer(n_Edge, true);
            pointerB.intersect = 2;
            pointerB.hf = FaceA;
            // IsFresh is set on the edge before any of its pointers is added to a face.
            n_Edge.IsFresh = true;
            FaceA.EdgePointers.Add(pointerA);
            FaceB.EdgePointers.Add(pointerB);

            pointerA = new sd3dEdgePointer(n_Edge, false);
            pointerA.intersect = 2;
            pointerA.hf = FaceB;

            pointerB = new sd3dEdgePointer(n_Edge, false);
            pointerB.intersect = 2;
            pointerB.hf = FaceA;
            FaceA.EdgePointers.Add(pointerA);
            FaceB.EdgePointers.Add(pointerB);

            // With State equal to 1 the end is split only if Kind is not 1. With 2
            // the end is always split, and its neighbour is split too when the neighbour has
            // State equal to 1.
            if (start.State == 1)
            {
                if (start.Kind != 1)
                {
                    SplitEdgeAtIntersection(start);
                }
            }
            else if (start.State == 2)
            {
                SplitEdgeAtIntersection(start);
                if (startNeighbor.State == 1)
                {
                    SplitEdgeAtIntersection(startNeighbor);
                }
            }

            // The end node follows the same State and Kind rules as the start node, using
            // endNeighbor in place of startNeighbor.
            if (end.State == 1)
            {
                if (end.Kind != 1)
                {
                    SplitEdgeAtIntersection(end);
                }
            }
            else if (end.State == 2)
            {
                SplitEdgeAtIntersection(end);
                if (endNeighbor.State == 1)
                {
                    SplitEdgeAtIntersection(endNeighbor);
                }
            }
        }

        /// <summary>
        /// Cases are tried top to bottom, and the first one that matches returns 1. A matched case
        /// still returns 1 when TestEdgeSide reports not visible, and then only its unconditional
        /// splits run. Because the two on-edge cases come first, a configuration that also fits a
        /// later general case is handled by the earlier one.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int ResolveIntersectionCase(IntersectionEvents.ContourNode first, IntersectionEvents.ContourNode second, sd3dSolid solid,
            IntersectionEvents.ContourNode otherFirst, IntersectionEvents.ContourNode otherSecond,
            IntersectionEvents.ContourNode startNode, IntersectionEvents.ContourNode endNode, bool firstOnEdge, bool secondOnEdge)
        {
            bool visible;
            // Handles first on an edge while second is not, with second of Kind 1 and its
            // counterpart of Kind 0. For example, firstOnEdge true, secondOnEdge false,
            // second.Kind 1 and otherSecond.Kind 0 selects this branch.
            if (firstOnEdge && !secondOnEdge && second.Kind == 1 && otherSecond.Kind == 0)
            {
                visible = TestEdgeSide(otherSecond, second.EdgePointer);
                if (visible) RegisterEdgeIntersection(second);

                // This split of otherFirst does not depend on the visibility result above; it runs
                // whenever otherFirst.State is 1.
                if (otherFirst.State == 1)
                {
                    SplitEdgeAtIntersection(otherFirst);
                    return 1;
                }

                return 1;
            }

            // Mirror of the previous case with first and second swapped, so secondOnEdge must be
            // true and firstOnEdge false.
            if (secondOnEdge && !firstOnEdge && first.Kind == 1 && otherFirst.Kind == 0)
            {
                visible = TestEdgeSide(otherFirst, first.EdgePointer);
                if (visible) RegisterEdgeIntersection(first);
                if (otherSecond.State == 1)
                {
                    SplitEdgeAtIntersection(otherSecond);
                    return 1;
                }

                return 1;
            }

            // The nested ifs act as one conjunction. The innermost test needs one of second and
            // otherSecond to have Kind 1 and the other Kind 0. For example, second.Kind 0 with
            // otherSecond.Kind 1 passes, and both at 1 fails.
            if (first.Kind == 0)
                if (secondOnEdge && !firstOnEdge)
                    if (second.Kind == 1 && otherSecond.Kind == 0 || second.Kind == 0 && otherSecond.Kind == 1)
                    {
                        visible = TestEdgeSide(first, otherFirst.EdgePointer);
                        if (visible)
                        {
                            // The split of the other contour's node through SplitEdge comes before
                            // the State-1 split of first itself.
                            if (otherFirst.State == 1) SplitEdge(otherFirst, first);
                            if (first.State == 1) SplitEdgeAtIntersection(first);
                        }

                        return 1;
                    }

            // Mirror of the case above, with the roles of first and second exchanged and
            // firstOnEdge required instead of secondOnEdge.
            if (second.Kind == 0)
                if (firstOnEdge && !secondOnEdge)
                    if (first.Kind == 1 && otherFirst.Kind == 0 || first.Kind == 0 && otherFirst.Kind == 1)
                    {
                        visible = TestEdgeSide(second, otherSecond.EdgePointer);
                        if (visible)
                        {
                            if (otherSecond.State == 1) SplitEdge(otherSecond, second);
                            if (second.State == 1) SplitEdgeAtIntersection(second);
                        }

                        return 1;
                    }

            // The general cases below apply only when exactly one of the start and end nodes has
            // Kind equal to 1.
            if (startNode.Kind == 1 && endNode.Kind == 0 || startNode.Kind == 0 && endNode.Kind == 1)
            {
                // Both nodes of this contour have Kind 1, and visibility is tested from otherFirst
                // against first's edge.
                if (first.Kind == 1 && second.Kind == 1)
                {
                    visible = TestEdgeSide(otherFirst, first.EdgePointer);
                    if (visible)
                    {
                        RegisterEdgeIntersection(first);
                        // Only other-contour nodes whose Parameter falls inside the
                        // closed range from first to second are split. For example, with first at
                        // 2 and second at 5, nodes at 2, 3 or 5 are split and a node at 6 is
                        // skipped.
                        if (otherFirst.State == 1 && otherFirst.Parameter >= first.Parameter && otherFirst.Parameter <= second.Parameter)
                            SplitEdgeAtIntersection(otherFirst);

                        if (otherSecond.State == 1 && otherSecond.Parameter >= first.Parameter && otherSecond.Parameter <= second.Parameter)
                            SplitEdgeAtIntersection(otherSecond);
                    }

                    return 1;
                }

                // All four nodes must match: both other-contour nodes Kind 1 and both of these
                // Kind 0. The five-node overload also receives the lastPointA and lastPointB
                // fields.
                if (otherFirst.Kind == 1 && otherSecond.Kind == 1 && first.Kind == 0 && second.Kind == 0)
                {
                    visible = TestEdgeSide(first, otherFirst.EdgePointer);
                    if (visible) SplitEdgeAtIntersection(otherFirst, otherSecond, first, second, solid, lastPointA, lastPointB);
                    return 1;
                }

                // Only one node here lies on an edge and neither is flagged as on an edge. For
                // example, first.Kind 1, second.Kind 0 and both flags false selects this branch,
                // which splits first's edge using second.
                if (first.Kind == 1 && second.Kind == 0 && !firstOnEdge && !secondOnEdge)
                {
                    visible = TestEdgeSide(second, first.EdgePointer);
                    if (visible)
                    {
                        SplitEdge(first, second);
                        if (second.State == 1) SplitEdgeAtIntersection(second);
                    }

                    return 1;
                }

                // Mirror of the previous case: second carries the edge and first is the node split
                // afterwards when its State is 1.
                if (first.Kind == 0 && second.Kind == 1 && !firstOnEdge && !secondOnEdge)
                {
                    visible = TestEdgeSide(first, second.EdgePointer);
                    if (visible)
                    {
                        SplitEdge(second, first);
                        if (first.State == 1) SplitEdgeAtIntersection(first);
                    }

                    return 1;
                }
            }

            // Reached only when no branch matched, so no call has run and the graph is unchanged.
            // The 0 tells the caller this configuration was not handled here.
            return 0;
        }


        /// <summary>
        /// Handles configurations where startNode and endNode both have Kind 1, or where all four
        /// contour nodes do. As in ResolveIntersectionCase, the first matching case wins and
        /// returns 1, and 0 means no case matched.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int TryResolveOverlap(IntersectionEvents.ContourNode first, IntersectionEvents.ContourNode second, sd3dSolid solid,
            IntersectionEvents.ContourNode otherFirst, IntersectionEvents.ContourNode otherSecond,
            IntersectionEvents.ContourNode startNode, IntersectionEvents.ContourNode endNode, bool firstOnEdge, bool secondOnEdge,
            sdMatrixRat matrix)
        {
            // Any exception raised by a subdivision is passed on to the caller, not reported as 0.
            // A graph change that was partly done before the throw is not undone.
            try
            {
                // For example, startNode.Kind 1, endNode.Kind 1, firstOnEdge true and secondOnEdge
                // false splits otherSecond's edge at second's vertex.
                if (startNode.Kind == 1 && !secondOnEdge && endNode.Kind == 1 && firstOnEdge)
                {
                    SplitEdgeAtVertex(second, otherSecond, solid);
                    return 1;
                }

                if (startNode.Kind == 1 && !firstOnEdge && endNode.Kind == 1 && secondOnEdge)
                {
                    SplitEdgeAtVertex(first, otherFirst, solid);
                    return 1;
                }

                // With both nodes on edges, the other contour's nodes are passed into the first
                // and second parameters of ConnectEdgePairs, so inside it the roles are swapped.
                if (startNode.Kind == 1 && endNode.Kind == 1 && firstOnEdge && secondOnEdge)
                {
                    ConnectEdgePairs(otherFirst, otherSecond, first, second, solid);
                    return 1;
                }

                // The last two cases require all four nodes to have Kind equal to 1 and
                // neither node on an edge. They differ only in which pointers coincide: first and
                // second share one pointer, or otherFirst and second share one.
                if (otherFirst.Kind == 1 && otherSecond.Kind == 1 && first.Kind == 1 && second.Kind == 1 && !firstOnEdge && !secondOnEdge &&
                    first.EdgePointer == second.EdgePointer)
                {
                    SubdivideSharedEdge(first, second, otherFirst, otherSecond, solid);
                    return 1;
                }

                if (otherFirst.Kind == 1 && otherSecond.Kind == 1 && first.Kind == 1 && second.Kind == 1 && !firstOnEdge && !secondOnEdge &&
                    otherFirst.EdgePointer == second.EdgePointer)
                {
                    SubdivideChainedEdges(first, second, otherFirst, otherSecond, solid);
                    return 1;
                }
            }
            catch (Exception)
            {
                throw;
            }

            return 0;
        }

        /// <summary>
        /// source.Vertex is joined into the edge of target. tNVertex3 is the far end of source's
        /// edge. Whichever end of the target edge has the same rational point as tNVertex3 is
        /// merged into it. The new edge then runs from source.Vertex to the other end. For example,
        /// if Vertices[1] matches, the new edge goes to Vertices[0] and Vertices[1] merges into
        /// tNVertex3.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SplitEdgeAtVertex(IntersectionEvents.ContourNode source, IntersectionEvents.ContourNode target, sd3dSolid solid)
        {
            // The energy status is cleared and re-enabled before any early return, so the target
            // pointer is reset even when the method then returns without splitting.
            target.EdgePointer.CLEAR_ENERGY_STATUS();
            target.EdgePointer.ENABLE_ENERGY_STATUS();
            sd3dEdge n_Edge = null;
            var tNVertex3 = source.EdgePointer.GetOtherVertex(source.Vertex);
            var n_Vertex = tNVertex3;
            var tNVertex4 = target.EdgePointer.GetEdge().Vertices[1];
            var tNVertex5 = target.EdgePointer.GetEdge().Vertices[0];
            var n_Edge1 = source.EdgePointer.GetEdge();
            n_Edge1.Marked = true;
            // Endpoints are compared by exact rational point equality, not by vertex reference.
            if (tNVertex4.rationalPoint.Equal(tNVertex3.rationalPoint))
            {
                // When findVertextEdge reports true the method returns with nothing changed on the
                // target, although the source edge has already been marked.
                if (target.EdgePointer.findVertextEdge(source.Vertex, tNVertex5)) return;
                n_Edge = new sd3dEdge(source.Vertex, tNVertex5);
                source.Vertex.Merged = true;
                target.EdgePointer.LinkEdgeToFaces(n_Edge1);
                target.EdgePointer.LinkEdgeToFaces(n_Edge);
                tNVertex4.MergeInto(tNVertex3);
            }
            else
            {
                if (target.EdgePointer.findVertextEdge(source.Vertex, tNVertex4)) return;
                n_Edge = new sd3dEdge(source.Vertex, tNVertex4);
                source.Vertex.Merged = true;
                target.EdgePointer.LinkEdgeToFaces(n_Edge1);
                target.EdgePointer.LinkEdgeToFaces(n_Edge);
                tNVertex5.MergeInto(tNVertex3);
            }

            // Both branches either assign n_Edge or return, so n_Edge is never null from here on.
            target.EdgePointer.GetEdge().CopyFlagTo(n_Edge);
            // Both endpoint replacements run in this order: the far source vertex first, then
            // source.Vertex.
            target.EdgePointer.GetEdge().ReplaceEndpoint(tNVertex3);
            target.EdgePointer.GetEdge().ReplaceEndpoint(source.Vertex);
            target.EdgePointer.DetachEdge();
            // The new edge takes the index of the target's edge as it stands after DetachEdge.
            n_Edge.Index = target.EdgePointer.GetEdge().Index;
            // The pointer left last in EdgePointers2 of OtherFace is taken as the replacement
            // for the pointer that was split, so this read must stay after DetachEdge; reading it
            // earlier would pick up a pointer that existed before the split.
            var replacementPointer = target.OtherFace.EdgePointers2[target.OtherFace.EdgePointers2.Count - 1];
            // Only the first LinkCount entries of Links are live. Every node that still
            // refers to the old pointer is moved to the new one, and a node sitting on the merged
            // point is also given the source vertex and its Parameter, so later ordering tests
            // see the merged vertex.
            for (var index = 0; index < target.LinkCount; index++)
                if (target.EdgePointer == target.Links[index].EdgePointer)
                {
                    target.Links[index].EdgePointer = replacementPointer;
                    // The node is matched by point equality against n_Vertex, which is the same
                    // object as tNVertex3. SubdivideSharedEdge and SubdivideChainedEdges compare
                    // vertices by reference instead.
                    if (target.Links[index].Vertex.rationalPoint.Equal(n_Vertex.rationalPoint))
                    {
                        target.Links[index].Vertex = source.Vertex;
                        target.Links[index].Parameter = source.Parameter;
                    }
                }
        }

        /// <summary>
        /// Returns at once if the two first pointers already share an edge. Otherwise the edge of
        /// otherSecond is linked into the faces of first's pointer. Both vertex pairs are then
        /// merged and first's pointer is detached, after the links are made.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ConnectEdgePairs(IntersectionEvents.ContourNode first, IntersectionEvents.ContourNode second,
            IntersectionEvents.ContourNode otherFirst, IntersectionEvents.ContourNode otherSecond, sd3dSolid solid)
        {
            if (first.EdgePointer.GetEdge() == otherFirst.EdgePointer.GetEdge()) return;
            var edge = otherSecond.EdgePointer.GetEdge();
            edge.Marked = true;
            first.EdgePointer.LinkEdgeToFaces(edge);
            first.Vertex.MergeInto(otherFirst.Vertex);
            second.Vertex.MergeInto(otherSecond.Vertex);
            first.EdgePointer.DetachEdge();
        }

        /// <summary>
        /// first and second lie on one edge, n_Edge2. The edge of otherFirst is replaced by a chain
        /// of three edges: otherFirst.Vertex to first.Vertex, then n_Edge2, then second.Vertex to
        /// otherSecond.Vertex. Both new end pieces copy the flag of otherFirst's edge.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SubdivideSharedEdge(IntersectionEvents.ContourNode first, IntersectionEvents.ContourNode second,
            IntersectionEvents.ContourNode otherFirst, IntersectionEvents.ContourNode otherSecond, sd3dSolid solid)
        {
            var n_Edge = new sd3dEdge(otherFirst.Vertex, first.Vertex);
            var n_Edge1 = new sd3dEdge(second.Vertex, otherSecond.Vertex);
            first.Vertex.Merged = true;
            second.Vertex.Merged = true;
            otherFirst.EdgePointer.GetEdge().CopyFlagTo(n_Edge);
            otherFirst.EdgePointer.GetEdge().CopyFlagTo(n_Edge1);
            var n_Edge2 = first.EdgePointer.GetEdge();
            var edgeFaces = new List<sd3dFace>();
            var i = 0;
            while (i < n_Edge2.FacePointers.Count)
            {
                edgeFaces.Add(n_Edge2.FacePointers[i].GetFace());
                ++i;
            }

            var pointer1 = otherFirst.EdgePointer;
            n_Edge2.Marked = true;
            // The three pieces are linked in chain order, from otherFirst.Vertex toward
            // otherSecond.Vertex, so the last pointer appended is for the final piece.
            pointer1.LinkEdgeToFaces(n_Edge);
            pointer1.LinkEdgeToFaces(n_Edge2);
            pointer1.LinkEdgeToFaces(n_Edge1);
            // As in SplitEdgeAtVertex, the newest pointer in EdgePointers2 stands in for the split
            // pointer, so it has to be read after the three LinkEdgeToFaces calls. A node holding the
            // old first vertex is moved to the second node's vertex and position.
            var replacementPointer = otherFirst.OtherFace.EdgePointers2[otherFirst.OtherFace.EdgePointers2.Count - 1];
            for (var linkIndex = 0; linkIndex < otherFirst.LinkCount; ++linkIndex)
                if (pointer1 == otherFirst.Links[linkIndex].EdgePointer)
                {
                    otherFirst.Links[linkIndex].EdgePointer = replacementPointer;
                    // This vertex test compares references, so only nodes holding the very
                    // otherFirst vertex object are moved to second's vertex and Parameter.
                    if (otherFirst.Links[linkIndex].Vertex == otherFirst.Vertex)
                    {
                        otherFirst.Links[linkIndex].Vertex = second.Vertex;
                        otherFirst.Links[linkIndex].Parameter = second.Parameter;
                    }
                }

            // The old edge's endpoints are replaced with first.Vertex and then second.Vertex
            // before its pointer is detached.
            var n_Edge3 = otherFirst.EdgePointer.GetEdge();
            n_Edge3.ReplaceEndpoint(first.Vertex);
            n_Edge3.ReplaceEndpoint(second.Vertex);
            otherFirst.EdgePointer.DetachEdge();
            // Both end pieces get the same index, read from the pointer's edge after DetachEdge.
            n_Edge.Index = otherFirst.EdgePointer.GetEdge().Index;
            n_Edge1.Index = otherFirst.EdgePointer.GetEdge().Index;
            first.Vertex.FindFaceWithoutEdge(n_Edge2);
        }


        /// <summary>
        /// This case applies when otherFirst and second share a pointer. It builds three
        /// consecutive edges: otherFirst.Vertex to first.Vertex, first.Vertex to second.Vertex, and
        /// second.Vertex to otherSecond.Vertex. Each takes its index and flag from the edge it
        /// replaces. The indices are read before any DetachEdge, unlike in SubdivideSharedEdge.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SubdivideChainedEdges(IntersectionEvents.ContourNode first, IntersectionEvents.ContourNode second,
            IntersectionEvents.ContourNode otherFirst, IntersectionEvents.ContourNode otherSecond, sd3dSolid solid)
        {
            var n_Edge = new sd3dEdge(otherFirst.Vertex, first.Vertex);
            var middleEdge = new sd3dEdge(first.Vertex, second.Vertex);
            var n_Edge1 = new sd3dEdge(second.Vertex, otherSecond.Vertex);
            first.Vertex.Merged = true;
            second.Vertex.Merged = true;
            n_Edge.Index = otherFirst.EdgePointer.GetEdge().Index;
            middleEdge.Index = first.EdgePointer.GetEdge().Index;
            n_Edge1.Index = second.EdgePointer.GetEdge().Index;
            otherFirst.EdgePointer.GetEdge().CopyFlagTo(n_Edge);
            first.EdgePointer.GetEdge().CopyFlagTo(middleEdge);
            second.EdgePointer.GetEdge().CopyFlagTo(n_Edge1);

            int i;

            var firstEdgeFaces = new List<sd3dFace>();
            var n_Edge2 = first.EdgePointer.GetEdge();
            for (i = 0; i < n_Edge2.FacePointers.Count; i++) firstEdgeFaces.Add(n_Edge2.FacePointers[i].GetFace());

            var otherEdgeFaces = new List<sd3dFace>();
            var n_Edge3 = otherFirst.EdgePointer.GetEdge();
            for (i = 0; i < n_Edge3.FacePointers.Count; i++) otherEdgeFaces.Add(n_Edge3.FacePointers[i].GetFace());
            // otherFirst's pointer receives the first piece and the middle edge. first's pointer
            // receives the middle edge and the last piece, so middleEdge is linked through both
            // pointers.
            otherFirst.EdgePointer.LinkEdgeToFaces(n_Edge);
            otherFirst.EdgePointer.LinkEdgeToFaces(middleEdge);
            first.EdgePointer.LinkEdgeToFaces(middleEdge);
            first.EdgePointer.LinkEdgeToFaces(n_Edge1);
            // Only the middle edge is marked; the two outer pieces are left unmarked.
            middleEdge.Marked = true;
            // The nodes are retargeted between inserting the pieces and rewiring the endpoints, so
            // they already refer to the final pointer before DetachEdge runs on both edges.
            var replacementPointer = first.OtherFace.EdgePointers2[first.OtherFace.EdgePointers2.Count - 1];
            for (i = 0; i < first.LinkCount; i++)
                if (first.EdgePointer == first.Links[i].EdgePointer)
                {
                    first.Links[i].EdgePointer = replacementPointer;
                    if (first.Links[i].Vertex == first.Vertex)
                    {
                        first.Links[i].Vertex = second.Vertex;
                        first.Links[i].Parameter = second.Parameter;
                    }
                }

            otherFirst.EdgePointer.GetEdge().ReplaceEndpoint(first.Vertex);
            first.EdgePointer.GetEdge().ReplaceEndpoint(second.Vertex);
            // Detaching second's pointer also detaches otherFirst's, because the caller selects
            // this case only when the two pointers are the same object.
            first.EdgePointer.DetachEdge();
            second.EdgePointer.DetachEdge();
        }
    }
}
