using System;
using norvoTia.sdGeometry;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace norvoTia.Objects.Solid
{
    public partial class sdInterectPairRat
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void RebuildFaceLinks(sd3dFace first, sd3dFace second)
        {
            // For sorted or processed pairs, each face's VertexList is rebuilt from the first
            // vertex of each entry in EdgePointers2, so it keeps the same order and length as
            // those pointers. An empty pointer list gives an empty vertex list.
            if (IsSorted || IsProcessed)
            {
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
                    var vertex2 = second.EdgePointers2[i].FirstVertex();
                    second.VertexList.Add(vertex2);
                    i++;
                }

                second.IsBuilt = true;
                first.IsBuilt = true;
                // The faces are linked in both directions, and the Contains checks keep repeated
                // calls from adding duplicates.
                if (!second.InnerFaces.Contains(first)) second.InnerFaces.Add(first);
                if (!first.InnerFaces.Contains(second)) first.InnerFaces.Add(second);
            }
            else if (IsClosed)
            {
                if (!second.InnerFaces.Contains(first)) second.InnerFaces.Add(first);
                if (!first.InnerFaces.Contains(second)) first.InnerFaces.Add(second);
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool TestEdgeSide(IntersectionEvents.ContourNode node, sd3dEdgePointer pointer)
        {
            var result = pointer.GetEdge().IsPointVisible(node.DOjwBefMkxS, pointer.n2XwQhPA9R2());
            return result;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void RegisterEdgeIntersection(IntersectionEvents.ContourNode node)
        {
            var edge = node.Ea7wBTmURXK.GetEdge();
            int i;
            // The method returns early if the face already holds a pointer to this edge, so
            // calling it again adds no duplicate pair.
            for (i = 0; i < node.k9AwBrVNIbX.EdgePointers.Count; i++)
                if (node.k9AwBrVNIbX.EdgePointers[i].GetEdge() == edge)
                    return;

            node.Ea7wBTmURXK.intersect = 1;
            node.Ea7wBTmURXK.GetEdge().Vertices[0].Intersect = true;
            node.Ea7wBTmURXK.GetEdge().Vertices[1].Intersect = true;
            edge.Flagged = true;
            edge.NotifyFace(node.k9AwBrVNIbX);
            // Both directions of the edge are added to the face, each tagged with intersect 2 and
            // with the node's face in yyIwDQXYu0L.
            var item = new sd3dEdgePointer(edge, true);
            item.intersect = 2;
            item.yyIwDQXYu0L = node.DOjwBefMkxS;
            node.k9AwBrVNIbX.EdgePointers.Add(item);
            item = new sd3dEdgePointer(edge, false);
            item.intersect = 2;
            item.yyIwDQXYu0L = node.DOjwBefMkxS;
            node.k9AwBrVNIbX.EdgePointers.Add(item);
            node.k9AwBrVNIbX.IsBuilt = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SplitFacesWithEdge(IntersectionEvents.ContourNode start, IntersectionEvents.ContourNode end, sd3dSolid solid,
            IntersectionEvents.ContourNode startNeighbor, IntersectionEvents.ContourNode endNeighbor)
        {
            // The new intersection edge is added to the solid and to both faces, once in each
            // direction. Each face gets a forward and a reverse pointer, and every pointer's
            // yyIwDQXYu0L is set to the opposite face.
            var n_Edge = new sd3dEdge(start.AD8wB5Ux43g, end.AD8wB5Ux43g);
            solid.Edges.Add(n_Edge);
            start.AD8wB5Ux43g.Intersect = true;
            end.AD8wB5Ux43g.Intersect = true;
            start.AD8wB5Ux43g.AddFace(FaceA);
            start.AD8wB5Ux43g.AddFace(FaceB);
            end.AD8wB5Ux43g.AddFace(FaceA);
            end.AD8wB5Ux43g.AddFace(FaceB);
            n_Edge.Flagged = true;
            n_Edge.intersect = 2;
            n_Edge.NotifyFace(FaceB);
            n_Edge.NotifyFace(FaceA);
            var item = new sd3dEdgePointer(n_Edge, true);
            item.intersect = 2;
            item.yyIwDQXYu0L = FaceB;

            var item1 = new sd3dEdgePointer(n_Edge, true);
            item1.intersect = 2;
            item1.yyIwDQXYu0L = FaceA;
            n_Edge.IsFresh = true;
            FaceA.EdgePointers.Add(item);
            FaceB.EdgePointers.Add(item1);

            item = new sd3dEdgePointer(n_Edge, false);
            item.intersect = 2;
            item.yyIwDQXYu0L = FaceB;

            item1 = new sd3dEdgePointer(n_Edge, false);
            item1.intersect = 2;
            item1.yyIwDQXYu0L = FaceA;
            FaceA.EdgePointers.Add(item);
            FaceB.EdgePointers.Add(item1);

            // With QeCwBypoucS equal to 1 the end is split only if N2twBMRT5fN is not 1. With 2
            // the end is always split, and its neighbour is split too when the neighbour has
            // QeCwBypoucS equal to 1.
            if (start.QeCwBypoucS == 1)
            {
                if (start.N2twBMRT5fN != 1)
                {
                    SplitEdgeAtIntersection(start);
                }
            }
            else if (start.QeCwBypoucS == 2)
            {
                SplitEdgeAtIntersection(start);
                if (startNeighbor.QeCwBypoucS == 1)
                {
                    SplitEdgeAtIntersection(startNeighbor);
                }
            }

            if (end.QeCwBypoucS == 1)
            {
                if (end.N2twBMRT5fN != 1)
                {
                    SplitEdgeAtIntersection(end);
                }
            }
            else if (end.QeCwBypoucS == 2)
            {
                SplitEdgeAtIntersection(end);
                if (endNeighbor.QeCwBypoucS == 1)
                {
                    SplitEdgeAtIntersection(endNeighbor);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private int ResolveIntersectionCase(IntersectionEvents.ContourNode first, IntersectionEvents.ContourNode second, sd3dSolid solid,
            IntersectionEvents.ContourNode otherFirst, IntersectionEvents.ContourNode otherSecond,
            IntersectionEvents.ContourNode startNode, IntersectionEvents.ContourNode endNode, bool firstOnEdge, bool secondOnEdge)
        {
            bool visible;
            // The branches are tried in order and the first match returns 1; 0 means that no case
            // applied. The two mixed on-edge cases come first, so a pair that matches them never
            // reaches the later start and end tests.
            if (firstOnEdge && !secondOnEdge && second.N2twBMRT5fN == 1 && otherSecond.N2twBMRT5fN == 0)
            {
                visible = TestEdgeSide(otherSecond, second.Ea7wBTmURXK);
                if (visible) RegisterEdgeIntersection(second);

                if (otherFirst.QeCwBypoucS == 1)
                {
                    SplitEdgeAtIntersection(otherFirst);
                    return 1;
                }

                return 1;
            }

            if (secondOnEdge && !firstOnEdge && first.N2twBMRT5fN == 1 && otherFirst.N2twBMRT5fN == 0)
            {
                visible = TestEdgeSide(otherFirst, first.Ea7wBTmURXK);
                if (visible) RegisterEdgeIntersection(first);
                if (otherSecond.QeCwBypoucS == 1)
                {
                    SplitEdgeAtIntersection(otherSecond);
                    return 1;
                }

                return 1;
            }

            if (first.N2twBMRT5fN == 0)
                if (secondOnEdge && !firstOnEdge)
                    if (second.N2twBMRT5fN == 1 && otherSecond.N2twBMRT5fN == 0 || second.N2twBMRT5fN == 0 && otherSecond.N2twBMRT5fN == 1)
                    {
                        visible = TestEdgeSide(first, otherFirst.Ea7wBTmURXK);
                        if (visible)
                        {
                            if (otherFirst.QeCwBypoucS == 1) SplitEdge(otherFirst, first);
                            if (first.QeCwBypoucS == 1) SplitEdgeAtIntersection(first);
                        }

                        return 1;
                    }

            if (second.N2twBMRT5fN == 0)
                if (firstOnEdge && !secondOnEdge)
                    if (first.N2twBMRT5fN == 1 && otherFirst.N2twBMRT5fN == 0 || first.N2twBMRT5fN == 0 && otherFirst.N2twBMRT5fN == 1)
                    {
                        visible = TestEdgeSide(second, otherSecond.Ea7wBTmURXK);
                        if (visible)
                        {
                            if (otherSecond.QeCwBypoucS == 1) SplitEdge(otherSecond, second);
                            if (second.QeCwBypoucS == 1) SplitEdgeAtIntersection(second);
                        }

                        return 1;
                    }

            // The general cases below apply only when exactly one of the start and end nodes has
            // N2twBMRT5fN equal to 1.
            if (startNode.N2twBMRT5fN == 1 && endNode.N2twBMRT5fN == 0 || startNode.N2twBMRT5fN == 0 && endNode.N2twBMRT5fN == 1)
            {
                if (first.N2twBMRT5fN == 1 && second.N2twBMRT5fN == 1)
                {
                    visible = TestEdgeSide(otherFirst, first.Ea7wBTmURXK);
                    if (visible)
                    {
                        RegisterEdgeIntersection(first);
                        // Only other-contour nodes whose position hgdwBHtn1U6 falls inside the
                        // closed range from first to second are split. For example, with first at
                        // 2 and second at 5, nodes at 2, 3 or 5 are split and a node at 6 is
                        // skipped.
                        if (otherFirst.QeCwBypoucS == 1 && otherFirst.hgdwBHtn1U6 >= first.hgdwBHtn1U6 && otherFirst.hgdwBHtn1U6 <= second.hgdwBHtn1U6)
                            SplitEdgeAtIntersection(otherFirst);

                        if (otherSecond.QeCwBypoucS == 1 && otherSecond.hgdwBHtn1U6 >= first.hgdwBHtn1U6 && otherSecond.hgdwBHtn1U6 <= second.hgdwBHtn1U6)
                            SplitEdgeAtIntersection(otherSecond);
                    }

                    return 1;
                }

                if (otherFirst.N2twBMRT5fN == 1 && otherSecond.N2twBMRT5fN == 1 && first.N2twBMRT5fN == 0 && second.N2twBMRT5fN == 0)
                {
                    visible = TestEdgeSide(first, otherFirst.Ea7wBTmURXK);
                    if (visible) SplitEdgeAtIntersection(otherFirst, otherSecond, first, second, solid, lastPointA, lastPointB);
                    return 1;
                }

                if (first.N2twBMRT5fN == 1 && second.N2twBMRT5fN == 0 && !firstOnEdge && !secondOnEdge)
                {
                    visible = TestEdgeSide(second, first.Ea7wBTmURXK);
                    if (visible)
                    {
                        SplitEdge(first, second);
                        if (second.QeCwBypoucS == 1) SplitEdgeAtIntersection(second);
                    }

                    return 1;
                }

                if (first.N2twBMRT5fN == 0 && second.N2twBMRT5fN == 1 && !firstOnEdge && !secondOnEdge)
                {
                    visible = TestEdgeSide(first, second.Ea7wBTmURXK);
                    if (visible)
                    {
                        SplitEdge(second, first);
                        if (first.QeCwBypoucS == 1) SplitEdgeAtIntersection(first);
                    }

                    return 1;
                }
            }

            return 0;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private int TryResolveOverlap(IntersectionEvents.ContourNode first, IntersectionEvents.ContourNode second, sd3dSolid solid,
            IntersectionEvents.ContourNode otherFirst, IntersectionEvents.ContourNode otherSecond,
            IntersectionEvents.ContourNode startNode, IntersectionEvents.ContourNode endNode, bool firstOnEdge, bool secondOnEdge,
            sdMatrixRat matrix)
        {
            // Any exception raised by a subdivision is swallowed and reported as 0, the same as no
            // match. A graph change that was partly done before the throw is not undone.
            try
            {
                if (startNode.N2twBMRT5fN == 1 && !secondOnEdge && endNode.N2twBMRT5fN == 1 && firstOnEdge)
                {
                    SplitEdgeAtVertex(second, otherSecond, solid);
                    return 1;
                }

                if (startNode.N2twBMRT5fN == 1 && !firstOnEdge && endNode.N2twBMRT5fN == 1 && secondOnEdge)
                {
                    SplitEdgeAtVertex(first, otherFirst, solid);
                    return 1;
                }

                if (startNode.N2twBMRT5fN == 1 && endNode.N2twBMRT5fN == 1 && firstOnEdge && secondOnEdge)
                {
                    ConnectEdgePairs(otherFirst, otherSecond, first, second, solid);
                    return 1;
                }

                // The last two cases require all four nodes to have N2twBMRT5fN equal to 1 and
                // neither node on an edge. They differ only in which pointers coincide: first and
                // second share one pointer, or otherFirst and second share one.
                if (otherFirst.N2twBMRT5fN == 1 && otherSecond.N2twBMRT5fN == 1 && first.N2twBMRT5fN == 1 && second.N2twBMRT5fN == 1 && !firstOnEdge && !secondOnEdge &&
                    first.Ea7wBTmURXK == second.Ea7wBTmURXK)
                {
                    SubdivideSharedEdge(first, second, otherFirst, otherSecond, solid);
                    return 1;
                }

                if (otherFirst.N2twBMRT5fN == 1 && otherSecond.N2twBMRT5fN == 1 && first.N2twBMRT5fN == 1 && second.N2twBMRT5fN == 1 && !firstOnEdge && !secondOnEdge &&
                    otherFirst.Ea7wBTmURXK == second.Ea7wBTmURXK)
                {
                    SubdivideChainedEdges(first, second, otherFirst, otherSecond, solid);
                    return 1;
                }
            }
            catch (Exception)
            {
            }

            return 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SplitEdgeAtVertex(IntersectionEvents.ContourNode source, IntersectionEvents.ContourNode target, sd3dSolid solid)
        {
            target.Ea7wBTmURXK.onywQrvvamQ();
            target.Ea7wBTmURXK.o2fwQTsWZvK();
            sd3dEdge n_Edge = null;
            var tNVertex3 = source.Ea7wBTmURXK.w6vwQMcfjLc(source.AD8wB5Ux43g);
            var n_Vertex = tNVertex3;
            var tNVertex4 = target.Ea7wBTmURXK.GetEdge().Vertices[1];
            var tNVertex5 = target.Ea7wBTmURXK.GetEdge().Vertices[0];
            var n_Edge1 = source.Ea7wBTmURXK.GetEdge();
            n_Edge1.Marked = true;
            // Whichever end of the target edge matches the source point by exact rational
            // comparison is merged into the source vertex, and the new edge runs from the source
            // vertex to the opposite end. The check is exact, so a point that differs by any
            // amount takes the else branch.
            if (tNVertex4.rationalPoint.Equal(tNVertex3.rationalPoint))
            {
                // When go9wQqXB28B reports true the method returns with nothing changed on the
                // target, although the source edge has already been marked.
                if (target.Ea7wBTmURXK.go9wQqXB28B(source.AD8wB5Ux43g, tNVertex5)) return;
                n_Edge = new sd3dEdge(source.AD8wB5Ux43g, tNVertex5);
                source.AD8wB5Ux43g.Merged = true;
                target.Ea7wBTmURXK.FWawQFVsnWy(n_Edge1);
                target.Ea7wBTmURXK.FWawQFVsnWy(n_Edge);
                tNVertex4.MergeInto(tNVertex3);
            }
            else
            {
                if (target.Ea7wBTmURXK.go9wQqXB28B(source.AD8wB5Ux43g, tNVertex4)) return;
                n_Edge = new sd3dEdge(source.AD8wB5Ux43g, tNVertex4);
                source.AD8wB5Ux43g.Merged = true;
                target.Ea7wBTmURXK.FWawQFVsnWy(n_Edge1);
                target.Ea7wBTmURXK.FWawQFVsnWy(n_Edge);
                tNVertex5.MergeInto(tNVertex3);
            }

            target.Ea7wBTmURXK.GetEdge().CopyFlagTo(n_Edge);
            // The endpoint is replaced twice, first by the vertex on the source edge and then by
            // the source node's vertex; these two calls must stay in this order.
            target.Ea7wBTmURXK.GetEdge().ReplaceEndpoint(tNVertex3);
            target.Ea7wBTmURXK.GetEdge().ReplaceEndpoint(source.AD8wB5Ux43g);
            target.Ea7wBTmURXK.eXXwQPCv3Zh();
            n_Edge.Index = target.Ea7wBTmURXK.GetEdge().Index;
            // The pointer left last in EdgePointers2 of DOjwBefMkxS is taken as the replacement
            // for the pointer that was split, so this read must stay after eXXwQPCv3Zh; reading it
            // earlier would pick up a pointer that existed before the split.
            var item = target.DOjwBefMkxS.EdgePointers2[target.DOjwBefMkxS.EdgePointers2.Count - 1];
            // Only the first bGJwBqxptFD entries of U8twBFrEApr are live. Every node that still
            // refers to the old pointer is moved to the new one, and a node sitting on the merged
            // point is also given the source vertex and its hgdwBHtn1U6, so later ordering tests
            // see the merged vertex.
            for (var index = 0; index < target.bGJwBqxptFD; index++)
                if (target.Ea7wBTmURXK == target.U8twBFrEApr[index].Ea7wBTmURXK)
                {
                    target.U8twBFrEApr[index].Ea7wBTmURXK = item;
                    if (target.U8twBFrEApr[index].AD8wB5Ux43g.rationalPoint.Equal(n_Vertex.rationalPoint))
                    {
                        target.U8twBFrEApr[index].AD8wB5Ux43g = source.AD8wB5Ux43g;
                        target.U8twBFrEApr[index].hgdwBHtn1U6 = source.hgdwBHtn1U6;
                    }
                }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ConnectEdgePairs(IntersectionEvents.ContourNode first, IntersectionEvents.ContourNode second,
            IntersectionEvents.ContourNode otherFirst, IntersectionEvents.ContourNode otherSecond, sd3dSolid solid)
        {
            // Nothing is done when both pointers already refer to the same edge.
            if (first.Ea7wBTmURXK.GetEdge() == otherFirst.Ea7wBTmURXK.GetEdge()) return;
            var edge = otherSecond.Ea7wBTmURXK.GetEdge();
            edge.Marked = true;
            first.Ea7wBTmURXK.FWawQFVsnWy(edge);
            // The vertices on the first pair are merged into the matching vertices on the other
            // pair, so those points end up as shared vertices.
            first.AD8wB5Ux43g.MergeInto(otherFirst.AD8wB5Ux43g);
            second.AD8wB5Ux43g.MergeInto(otherSecond.AD8wB5Ux43g);
            first.Ea7wBTmURXK.eXXwQPCv3Zh();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SubdivideSharedEdge(IntersectionEvents.ContourNode first, IntersectionEvents.ContourNode second,
            IntersectionEvents.ContourNode otherFirst, IntersectionEvents.ContourNode otherSecond, sd3dSolid solid)
        {
            var n_Edge = new sd3dEdge(otherFirst.AD8wB5Ux43g, first.AD8wB5Ux43g);
            var n_Edge1 = new sd3dEdge(second.AD8wB5Ux43g, otherSecond.AD8wB5Ux43g);
            first.AD8wB5Ux43g.Merged = true;
            second.AD8wB5Ux43g.Merged = true;
            otherFirst.Ea7wBTmURXK.GetEdge().CopyFlagTo(n_Edge);
            otherFirst.Ea7wBTmURXK.GetEdge().CopyFlagTo(n_Edge1);
            var n_Edge2 = first.Ea7wBTmURXK.GetEdge();
            var arrayList2 = new List<sd3dFace>();
            var index1 = 0;
            while (index1 < n_Edge2.FacePointers.Count)
            {
                arrayList2.Add(n_Edge2.FacePointers[index1].AlEwxR85MMt());
                ++index1;
            }

            var pointer1 = otherFirst.Ea7wBTmURXK;
            n_Edge2.Marked = true;
            pointer1.FWawQFVsnWy(n_Edge);
            pointer1.FWawQFVsnWy(n_Edge2);
            pointer1.FWawQFVsnWy(n_Edge1);
            // As in SplitEdgeAtVertex, the newest pointer in EdgePointers2 stands in for the split
            // pointer, so it has to be read after the three FWawQFVsnWy calls. A node holding the
            // old first vertex is moved to the second node's vertex and position.
            var item = otherFirst.DOjwBefMkxS.EdgePointers2[otherFirst.DOjwBefMkxS.EdgePointers2.Count - 1];
            for (var index2 = 0; index2 < otherFirst.bGJwBqxptFD; ++index2)
                if (pointer1 == otherFirst.U8twBFrEApr[index2].Ea7wBTmURXK)
                {
                    otherFirst.U8twBFrEApr[index2].Ea7wBTmURXK = item;
                    if (otherFirst.U8twBFrEApr[index2].AD8wB5Ux43g == otherFirst.AD8wB5Ux43g)
                    {
                        otherFirst.U8twBFrEApr[index2].AD8wB5Ux43g = second.AD8wB5Ux43g;
                        otherFirst.U8twBFrEApr[index2].hgdwBHtn1U6 = second.hgdwBHtn1U6;
                    }
                }

            var n_Edge3 = otherFirst.Ea7wBTmURXK.GetEdge();
            // The original edge shrinks to the span between the two inner vertices, while n_Edge
            // and n_Edge1 cover the outer pieces and share its Index.
            n_Edge3.ReplaceEndpoint(first.AD8wB5Ux43g);
            n_Edge3.ReplaceEndpoint(second.AD8wB5Ux43g);
            otherFirst.Ea7wBTmURXK.eXXwQPCv3Zh();
            n_Edge.Index = otherFirst.Ea7wBTmURXK.GetEdge().Index;
            n_Edge1.Index = otherFirst.Ea7wBTmURXK.GetEdge().Index;
            // The return value is not used; only side effects of this call on the vertex can
            // matter here.
            first.AD8wB5Ux43g.FindFaceWithoutEdge(n_Edge2);
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SubdivideChainedEdges(IntersectionEvents.ContourNode first, IntersectionEvents.ContourNode second,
            IntersectionEvents.ContourNode otherFirst, IntersectionEvents.ContourNode otherSecond, sd3dSolid solid)
        {
            var n_Edge = new sd3dEdge(otherFirst.AD8wB5Ux43g, first.AD8wB5Ux43g);
            var sdEdge2 = new sd3dEdge(first.AD8wB5Ux43g, second.AD8wB5Ux43g);
            var n_Edge1 = new sd3dEdge(second.AD8wB5Ux43g, otherSecond.AD8wB5Ux43g);
            first.AD8wB5Ux43g.Merged = true;
            second.AD8wB5Ux43g.Merged = true;
            n_Edge.Index = otherFirst.Ea7wBTmURXK.GetEdge().Index;
            // Each new piece takes the Index and the flags of the edge it replaces, so the pieces
            // stay grouped with their original edges.
            sdEdge2.Index = first.Ea7wBTmURXK.GetEdge().Index;
            n_Edge1.Index = second.Ea7wBTmURXK.GetEdge().Index;
            otherFirst.Ea7wBTmURXK.GetEdge().CopyFlagTo(n_Edge);
            first.Ea7wBTmURXK.GetEdge().CopyFlagTo(sdEdge2);
            second.Ea7wBTmURXK.GetEdge().CopyFlagTo(n_Edge1);

            int index1;

            var arrayList1 = new List<sd3dFace>();
            var n_Edge2 = first.Ea7wBTmURXK.GetEdge();
            for (index1 = 0; index1 < n_Edge2.FacePointers.Count; index1++) arrayList1.Add(n_Edge2.FacePointers[index1].AlEwxR85MMt());

            var arrayList2 = new List<sd3dFace>();
            var n_Edge3 = otherFirst.Ea7wBTmURXK.GetEdge();
            for (index1 = 0; index1 < n_Edge3.FacePointers.Count; index1++) arrayList2.Add(n_Edge3.FacePointers[index1].AlEwxR85MMt());
            otherFirst.Ea7wBTmURXK.FWawQFVsnWy(n_Edge);
            otherFirst.Ea7wBTmURXK.FWawQFVsnWy(sdEdge2);
            first.Ea7wBTmURXK.FWawQFVsnWy(sdEdge2);
            first.Ea7wBTmURXK.FWawQFVsnWy(n_Edge1);
            sdEdge2.Marked = true;
            // The nodes are retargeted between inserting the pieces and rewiring the endpoints, so
            // they already refer to the final pointer before eXXwQPCv3Zh runs on both edges.
            var item = first.DOjwBefMkxS.EdgePointers2[first.DOjwBefMkxS.EdgePointers2.Count - 1];
            for (index1 = 0; index1 < first.bGJwBqxptFD; index1++)
                if (first.Ea7wBTmURXK == first.U8twBFrEApr[index1].Ea7wBTmURXK)
                {
                    first.U8twBFrEApr[index1].Ea7wBTmURXK = item;
                    if (first.U8twBFrEApr[index1].AD8wB5Ux43g == first.AD8wB5Ux43g)
                    {
                        first.U8twBFrEApr[index1].AD8wB5Ux43g = second.AD8wB5Ux43g;
                        first.U8twBFrEApr[index1].hgdwBHtn1U6 = second.hgdwBHtn1U6;
                    }
                }

            otherFirst.Ea7wBTmURXK.GetEdge().ReplaceEndpoint(first.AD8wB5Ux43g);
            first.Ea7wBTmURXK.GetEdge().ReplaceEndpoint(second.AD8wB5Ux43g);
            first.Ea7wBTmURXK.eXXwQPCv3Zh();
            second.Ea7wBTmURXK.eXXwQPCv3Zh();
        }
    }
}
