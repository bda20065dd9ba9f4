/*
 * Resolves how two faces of a solid meet when they lie in the same plane. All the arithmetic is
 * exact, using rational numbers. ProcessEdgePairs walks the unique edges of one face and builds
 * ordered contour nodes along each edge, from both faces. It pairs these nodes into intervals and
 * passes each overlap to split or overlap resolvers. MergeFaces folds the matching edges of a
 * second face into the first face's own edges. SplitFaces moves the vertices into faceB's frame
 * with its inverse matrix, traces the intersection loop, classifies each face's edges against the
 * other face and moves everything back with the forward matrix. InitializeFaceSplit then
 * SplitFacesByEdges split that same sequence into two calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.Runtime.CompilerServices;
using norvoTia.sdGeometry;
using Mathematics.RationalNumbers;
using norvoTia.Time;

namespace norvoTia.Objects.Solid
{
    /// <summary>
    /// 相交对象 信息
    /// </summary>
    public partial class sdInterectPairRat
    {
        /// <summary>
        /// Runs ProcessEdgePairs. For each unique edge of face, it builds two sorted node lists
        /// along the edge's 2D line. nodesA comes from AddEdgeEndNodes and holds the edge's own
        /// ends. nodesB comes from CollectIntersections and holds where otherFace crosses the edge.
        /// The method reads both lists two nodes at a time as intervals. For every A interval and B
        /// interval it computes where they overlap and hands the result to SplitEdgeAtIntersection,
        /// TryResolveOverlap or ResolveEndPointCases. Every path that returns gives 1. Exceptions
        /// from the resolvers propagate.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int ProcessEdgePairs(norvoTia.sdGeometry.sdMatrixRat matrix, sd3dFace face, sd3dFace otherFace, Hashtable vertexTable)
        {
            #region << 注 释 >>
            //修改插入型相交图形
            #endregion

            bool repeat = false;

            repeat = true;
            int iteration = 0;
            while (repeat)
            {
                iteration += 1;
                repeat = false;
                // Reused for each edge. Index 0 always holds the point that comes first along the
                // pointer's direction of travel.
                Point3DRat[] endPoints = new Point3DRat[2];
                int countB;
                int countA;
                bool stop = false;

                int edgeIndex = 0;
                // The list is taken once per pass of the outer loop. Later edges are read from
                // this list, not from face.EdgePointers2.
                List<sd3dEdgePointer> edgePointers = face.FilterUniqueEdges(face.EdgePointers2);
                List<IntersectionEvents.ContourNode> nodesA = new List<IntersectionEvents.ContourNode>();
                List<IntersectionEvents.ContourNode> nodesB = new List<IntersectionEvents.ContourNode>();   //依据面相交点集合<面字典>

                // These four scratch nodes are overwritten by CopyFrom for every interval pair.
                // Links points back to the list a node was copied from, and LinkCount is that
                // list's size at copy time. This lets the resolvers find a node's neighbours.
                IntersectionEvents.ContourNode firstNode = new IntersectionEvents.ContourNode();
                IntersectionEvents.ContourNode firstOther = new IntersectionEvents.ContourNode();

                IntersectionEvents.ContourNode secondNode = new IntersectionEvents.ContourNode();

                IntersectionEvents.ContourNode secondOther = new IntersectionEvents.ContourNode();
                bool firstOnBoundary;
                bool secondOnBoundary;

                int overlapCount = 0;

                for (edgeIndex = 0; edgeIndex < edgePointers.Count; edgeIndex++)
                {
                    //寻找面相交边
                    if (edgePointers[edgeIndex].Direction)
                    {
                        // When Direction is false the ends are swapped. The interval parameters
                        // below then always grow from endPoints[0] towards endPoints[1].
                        endPoints[0] = edgePointers[edgeIndex].GetEdgeStartPoint();
                        endPoints[1] = edgePointers[edgeIndex].GetEdgeEndPoint();
                    }
                    else
                    {
                        endPoints[0] = edgePointers[edgeIndex].GetEdgeEndPoint();
                        endPoints[1] = edgePointers[edgeIndex].GetEdgeStartPoint();
                    }
                    // Publishes the edge being processed in the shared EdgePointer field before
                    // the helper calls below run.
                    EdgePointer = edgePointers[edgeIndex];

                    // Cleared for each edge so nodes from the previous edge are never paired with
                    // this one.
                    nodesA.Clear();
                    nodesB.Clear();
                    countA = 0;
                    countB = 0;

                    // The shared cuttingLine takes this edge's 3D ends. The local Line2DRat uses
                    // the same two points and provides the GetIpos positions used below.
                    cuttingLine.SetLine(endPoints[0], endPoints[1]);

                    Line2DRat line = new Line2DRat(endPoints[0], endPoints[1]);

                    // The same line object is passed to both collectors, so nodesA and nodesB are
                    // measured on one common line.
                    AddEdgeEndNodes(face, otherFace, nodesA, ref countA, edgePointers[edgeIndex], line);

                    List<sd3dVertex> insideVertices = new List<sd3dVertex>();
                    CollectIntersections(otherFace, face, nodesB, endPoints, ref countB, matrix, insideVertices, vertexTable, line, edgePointers[edgeIndex]);

                    int nodeCountA = nodesA.Count;
                    int nodeCountB = nodesB.Count;

                    // Handles the case where otherFace gave fewer than two crossing nodes but
                    // CollectIntersections reported vertices inside. Only the first inside vertex
                    // is used. This step reads nodesA[1], so it relies on AddEdgeEndNodes having
                    // added at least two nodes.
                    if (nodeCountB < 2 && insideVertices.Count > 0)
                    {
                        //插入型对插入型进行修改

                        Rational ratio = line.GetIpos(insideVertices[0].rationalPoint.To2DRat);
                        // The split happens only when GetIpos is strictly between 0 and 1. An
                        // inside vertex that projects onto either endpoint, or beyond it, leaves
                        // the edge unchanged.
                        if (ratio > 0 && ratio < 1)
                        {
                            // The split node copies the second edge-end node and then takes the
                            // inside vertex in its place.
                            secondNode.CopyFrom(nodesA[1]);
                            secondNode.Vertex = insideVertices[0];
                            secondNode.Links = nodesA;
                            secondNode.LinkCount = nodeCountA;

                            SplitEdgeAtIntersection(secondNode);
                        }

                    }
                    // Intervals exist only when each list has at least one complete pair. An edge
                    // where either side has under two nodes skips the overlap search.
                    if (nodeCountA >= 2 && nodeCountB >= 2)
                    {
                        // EdgeIndexA and EdgeIndexB2 are class fields, not locals, so their last
                        // values stay visible on the instance after this loop. For example, with
                        // nodeCountA = 4 and nodeCountB = 3, A gives pairs (0,1) and (2,3). B
                        // gives only (0,1), because index 2 has no partner and hits the break.
                        for (EdgeIndexA = 0; EdgeIndexA < nodeCountA;)
                        {
                            if (EdgeIndexA + 1 >= nodeCountA)
                            {
                                break;
                            }
                            // Every A interval is compared with every B interval, so the work
                            // grows with the product of the two pair counts.
                            for (EdgeIndexB2 = 0; EdgeIndexB2 < nodeCountB; EdgeIndexB2 += 2)
                            {
                                if (EdgeIndexB2 + 1 >= nodeCountB)
                                {
                                    break;
                                }
                                // Reset before each B interval so kinds and boundary flags from
                                // the previous pair do not carry over.
                                firstNode.Kind = -1;
                                secondNode.Kind = -1;
                                firstOnBoundary = false;
                                secondOnBoundary = false;

                                // The overlap starts where both intervals start, when their start
                                // points are exactly equal. How the two start nodes merge depends
                                // on their Kind values. For 1 with 0, A's node leads and B's copy
                                // takes A's vertex. For 0 with 1, the roles are mirrored. For 0
                                // with 0, an A node in State 1 makes the lead node State 2, and
                                // the vertex comes from whichever side has VertexFlag set. For 1
                                // with 1, both are copied unchanged.
                                if (nodesA[EdgeIndexA].Vertex.rationalPoint.Equal(nodesB[EdgeIndexB2].Vertex.rationalPoint))
                                {
                                    // lastPointA always records the point where the overlap
                                    // starts. ResolveEndPointCases receives it later.
                                    lastPointA = nodesA[EdgeIndexA].Vertex.rationalPoint;
                                    if (nodesA[EdgeIndexA].Kind == 1 && nodesB[EdgeIndexB2].Kind == 0)
                                    {
                                        firstNode.CopyFrom(nodesA[EdgeIndexA]);
                                        firstNode.Links = nodesA;
                                        firstNode.LinkCount = nodeCountA;

                                        firstOther.CopyFrom(nodesB[EdgeIndexB2]);
                                        firstOther.Links = nodesB;
                                        firstOther.LinkCount = nodeCountB;

                                        firstOther.Vertex = firstNode.Vertex;
                                    }
                                    else if (nodesA[EdgeIndexA].Kind == 0 && nodesB[EdgeIndexB2].Kind == 1)
                                    {
                                        lastPointA = nodesA[EdgeIndexA].Vertex.rationalPoint;
                                        firstOther.CopyFrom(nodesA[EdgeIndexA]);
                                        firstOther.Links = nodesA;
                                        firstOther.LinkCount = nodeCountA;

                                        firstNode.CopyFrom(nodesB[EdgeIndexB2]);
                                        firstNode.Links = nodesB;
                                        firstNode.LinkCount = nodeCountB;

                                        firstOther.Vertex = firstNode.Vertex;
                                    }
                                    else if (nodesA[EdgeIndexA].Kind == 0 && nodesB[EdgeIndexB2].Kind == 0)
                                    {
                                        firstNode.CopyFrom(nodesA[EdgeIndexA]);
                                        firstNode.Links = nodesA;
                                        firstNode.LinkCount = nodeCountA;

                                        firstOther.CopyFrom(nodesB[EdgeIndexB2]);
                                        firstOther.Links = nodesB;
                                        firstOther.LinkCount = nodeCountB;

                                        if (nodesA[EdgeIndexA].State == 1)
                                        {
                                            firstNode.State = 2;               //边在面内部
                                            if (firstOther.VertexFlag)
                                            {
                                                firstNode.Vertex = firstOther.Vertex;

                                            }
                                            else
                                            {
                                                firstOther.Vertex = firstNode.Vertex;
                                            }
                                        }


                                    }
                                    else if (nodesA[EdgeIndexA].Kind == 1 && nodesB[EdgeIndexB2].Kind == 1)
                                    {
                                        firstNode.CopyFrom(nodesA[EdgeIndexA]);
                                        firstNode.Links = nodesA;
                                        firstNode.LinkCount = nodeCountA;

                                        firstOther.CopyFrom(nodesB[EdgeIndexB2]);
                                        firstOther.Links = nodesB;
                                        firstOther.LinkCount = nodeCountB;
                                    }

                                    firstOnBoundary = true;
                                }
                                else if (nodesA[EdgeIndexA].Parameter > nodesB[EdgeIndexB2].Parameter)
                                {
                                    lastPointA = nodesA[EdgeIndexA].Vertex.rationalPoint;
                                    firstNode.CopyFrom(nodesA[EdgeIndexA]);
                                    firstNode.Links = nodesA;
                                    firstNode.LinkCount = nodeCountA;

                                    firstOther.CopyFrom(nodesB[EdgeIndexB2]);
                                    firstOther.Links = nodesB;
                                    firstOther.LinkCount = nodeCountB;
                                }
                                else if (nodesA[EdgeIndexA].Parameter < nodesB[EdgeIndexB2].Parameter)
                                {
                                    lastPointA = nodesB[EdgeIndexB2].Vertex.rationalPoint;
                                    firstNode.CopyFrom(nodesB[EdgeIndexB2]);
                                    firstNode.Links = nodesB;
                                    firstNode.LinkCount = nodeCountB;

                                    firstOther.CopyFrom(nodesA[EdgeIndexA]);
                                    firstOther.Links = nodesA;
                                    firstOther.LinkCount = nodeCountA;
                                }
                                else
                                {
                                    continue;
                                }
                                // The end of the overlap follows the same rules as its start.
                                // Equal points merge according to Kind. Otherwise the smaller end
                                // parameter wins. For example, A ending at 0.8 and B at 0.6 make
                                // B's node secondNode and B's point lastPointB.
                                if (nodesA[EdgeIndexA + 1].Vertex.rationalPoint.Equal(nodesB[EdgeIndexB2 + 1].Vertex.rationalPoint))
                                {
                                    lastPointB = nodesA[EdgeIndexA + 1].Vertex.rationalPoint;
                                    lastPointB.y = nodesA[EdgeIndexA + 1].Vertex.rationalPoint.y;

                                    if (nodesA[EdgeIndexA + 1].Kind == 1 && nodesB[EdgeIndexB2 + 1].Kind == 0)
                                    {
                                        secondNode.CopyFrom(nodesA[EdgeIndexA + 1]);
                                        secondNode.Links = nodesA;
                                        secondNode.LinkCount = nodeCountA;

                                        secondOther.CopyFrom(nodesB[EdgeIndexB2 + 1]);
                                        secondOther.Links = nodesB;
                                        secondOther.LinkCount = nodeCountB;

                                        secondOther.Vertex = secondNode.Vertex;
                                    }
                                    else if (nodesA[EdgeIndexA + 1].Kind == 0 && nodesB[EdgeIndexB2 + 1].Kind == 1)
                                    {
                                        secondOther.CopyFrom(nodesA[EdgeIndexA + 1]);
                                        secondOther.Links = nodesA;
                                        secondOther.LinkCount = nodeCountA;

                                        secondNode.CopyFrom(nodesB[EdgeIndexB2 + 1]);
                                        secondNode.Links = nodesB;
                                        secondNode.LinkCount = nodeCountB;

                                        secondOther.Vertex = secondNode.Vertex;
                                    }
                                    else if (nodesA[EdgeIndexA + 1].Kind == 0 && nodesB[EdgeIndexB2 + 1].Kind == 0)
                                    {
                                        secondNode.CopyFrom(nodesA[EdgeIndexA + 1]);
                                        secondNode.Links = nodesA;
                                        secondNode.LinkCount = nodeCountA;

                                        secondOther.CopyFrom(nodesB[EdgeIndexB2 + 1]);
                                        secondOther.Links = nodesB;
                                        secondOther.LinkCount = nodeCountB;

                                        if (nodesA[EdgeIndexA + 1].State == 1)
                                        {
                                            secondNode.State = 2;
                                            if (secondOther.VertexFlag)
                                            {
                                                secondNode.Vertex = secondOther.Vertex;

                                            }
                                            else
                                            {
                                                secondOther.Vertex = secondNode.Vertex;
                                            }
                                        }
                                    }
                                    else if (nodesA[EdgeIndexA + 1].Kind == 1 && nodesB[EdgeIndexB2 + 1].Kind == 1)
                                    {
                                        secondNode.CopyFrom(nodesA[EdgeIndexA + 1]);
                                        secondNode.Links = nodesA;
                                        secondNode.LinkCount = nodeCountA;

                                        secondOther.CopyFrom(nodesB[EdgeIndexB2 + 1]);
                                        secondOther.Links = nodesB;
                                        secondOther.LinkCount = nodeCountB;
                                    }
                                    secondOnBoundary = true;
                                }
                                else if (nodesA[EdgeIndexA + 1].Parameter < nodesB[EdgeIndexB2 + 1].Parameter)
                                {
                                    lastPointB = nodesA[EdgeIndexA + 1].Vertex.rationalPoint;

                                    secondNode.CopyFrom(nodesA[EdgeIndexA + 1]);
                                    secondNode.Links = nodesA;
                                    secondNode.LinkCount = nodeCountA;

                                    secondOther.CopyFrom(nodesB[EdgeIndexB2 + 1]);
                                    secondOther.Links = nodesB;
                                    secondOther.LinkCount = nodeCountB;
                                }
                                else if (nodesA[EdgeIndexA + 1].Parameter > nodesB[EdgeIndexB2 + 1].Parameter)
                                {
                                    lastPointB = nodesB[EdgeIndexB2 + 1].Vertex.rationalPoint;

                                    secondNode.CopyFrom(nodesB[EdgeIndexB2 + 1]);
                                    secondNode.Links = nodesB;
                                    secondNode.LinkCount = nodeCountB;

                                    secondOther.CopyFrom(nodesA[EdgeIndexA + 1]);
                                    secondOther.Links = nodesA;
                                    secondOther.LinkCount = nodeCountA;
                                }
                                else
                                {
                                    // Equal end parameters with unequal points skip the pair, as
                                    // at the start.
                                    continue;
                                }


                                // With start = max(starts) and end = min(ends), a start past the
                                // end means the intervals are disjoint and nothing happens. For
                                // example, A = [0.1, 0.3] and B = [0.5, 0.9] give start 0.5 and
                                // end 0.3, so the pair is skipped.
                                if (!(firstNode.Parameter > secondNode.Parameter))
                                {
                                    // Equal start and end means the intervals touch at a single
                                    // point.
                                    if (firstNode.Parameter == secondNode.Parameter)
                                    {
                                        // The point case is handled only when the touching vertex
                                        // is A's own start node, by reference.
                                        if (firstNode.Vertex == nodesA[EdgeIndexA].Vertex)
                                        {
                                            sd3dEdgePointer foundPointer = null;
                                            // FaceA is the class field, not the face parameter.
                                            // The neighbours are searched around the touching
                                            // vertex along its edge.
                                            List<sd3dVertex> neighbors = FaceA.FindNeighborVertices(firstNode.Vertex, firstNode.EdgePointer.GetEdge(), ref foundPointer);
                                            // With exactly one neighbour, the other edge's
                                            // direction is tested against the area spanned at the
                                            // edge start by the neighbour vector and this edge's
                                            // vector. The direction is also tested reversed, so
                                            // the other edge's orientation does not change the
                                            // outcome.
                                            if (neighbors.Count == 1)
                                            {
                                                sd3dVertex neighbor = neighbors[0];
                                                Point3DRat toNeighbor = sdMath.Vector(neighbor.rationalPoint, endPoints[0]);
                                                Point3DRat edgeDirection = sdMath.Vector(endPoints[1], endPoints[0]);
                                                Point3DRat otherDirection = sdMath.Vector(secondNode.EdgePointer.VertexList[0].rationalPoint, secondNode.EdgePointer.VertexList[1].rationalPoint);
                                                int side = SplitEnclosingArea(toNeighbor, edgeDirection, otherDirection);
                                                Point3DRat inverseDirection = otherDirection.InverseVec();
                                                int inverseSide = SplitEnclosingArea(toNeighbor, edgeDirection, inverseDirection);
                                                // If either direction lies in the area, the split
                                                // below needs two more conditions. The touching
                                                // vertex must lie strictly inside the other edge,
                                                // and the original start nodes must be an A node of
                                                // Kind 1 and a B node of Kind 0.
                                                if (side == 1 || inverseSide == 1)
                                                {
                                                    //判断边与线的关系
                                                    Line2DRat otherLine = new Line2DRat(secondNode.EdgePointer.VertexList[0].rationalPoint.To2DRat, secondNode.EdgePointer.VertexList[1].rationalPoint.To2DRat);
                                                    Rational position = otherLine.GetIpos(firstNode.Vertex.rationalPoint.To2DRat);
                                                    if (0 < position && position < 1)
                                                    {
                                                        if (nodesA[EdgeIndexA].Kind == 1 && nodesB[EdgeIndexB2].Kind == 0)
                                                        {
                                                            SplitEdgeAtIntersection(secondNode);
                                                        }
                                                    }

                                                }
                                            }
                                            else
                                            {
                                                // With zero or several neighbours, this edge's
                                                // second vertex is added to the set. The vertices
                                                // are then ordered by angle around endPoints[0], so
                                                // FindEnclosingSide can find the sector the other
                                                // edge points into.
                                                neighbors.Add(edgePointers[edgeIndex].SecondVertex());
                                                Point3DRatList points = new Point3DRatList();
                                                for (int pointIndex = 0; pointIndex < neighbors.Count; pointIndex++)
                                                {
                                                    points.Add(neighbors[pointIndex].rationalPoint);
                                                }
                                                List<AngleSortedPoint> segments = BuildAngularSegments(points, endPoints[0], neighbors, matrix, FaceA);
                                                Point3DRat edgeVector = new Point3DRat();
                                                edgeVector = sdMath.Vector(secondNode.EdgePointer.VertexList[0].rationalPoint, secondNode.EdgePointer.VertexList[1].rationalPoint);
                                                int segmentSide = FindEnclosingSide(segments, edgeVector);
                                                Point3DRat inverseVector = edgeVector.InverseVec();
                                                int inverseSegmentSide = FindEnclosingSide(segments, inverseVector);
                                                // The same two-way direction test, strict-interior
                                                // check and Kind 1/0 condition apply as in the
                                                // single-neighbour branch.
                                                if (segmentSide == 1 || inverseSegmentSide == 1)
                                                {
                                                    Line2DRat segmentLine = new Line2DRat(secondNode.EdgePointer.VertexList[0].rationalPoint.To2DRat, secondNode.EdgePointer.VertexList[1].rationalPoint.To2DRat);
                                                    Rational segmentPosition = segmentLine.GetIpos(firstNode.Vertex.rationalPoint.To2DRat);
                                                    if (0 < segmentPosition && segmentPosition < 1)
                                                    {
                                                        if (nodesA[EdgeIndexA].Kind == 1 && nodesB[EdgeIndexB2].Kind == 0)
                                                        {
                                                            SplitEdgeAtIntersection(secondNode);
                                                        }
                                                    }

                                                }
                                            }

                                        }
                                    }
                                    else
                                    {
                                        // A failure in either overlap resolver is passed on.
                                        // ResolveEndPointCases runs only when TryResolveOverlap
                                        // does not return 1.
                                        overlapCount++;
                                        try
                                        {
                                            // Receives both node pairs, the solid, the original
                                            // start nodes of the A and B intervals, the two
                                            // boundary flags and the matrix. A result of 1 counts
                                            // as resolved.
                                            if (TryResolveOverlap(firstNode, secondNode, solid, firstOther, secondOther, nodesA[EdgeIndexA], nodesB[EdgeIndexB2], firstOnBoundary, secondOnBoundary, matrix) != 1)
                                            {
                                                // The fallback also receives lastPointA and
                                                // lastPointB, the overlap's start and end points
                                                // recorded above.
                                                ResolveEndPointCases(firstNode, secondNode, solid, firstOther,
                                                            secondOther                //相交的边界线型
                                                    , lastPointA                //第一个相交点
                                                    , lastPointB                //第二个相交点
                                                    , nodesA[EdgeIndexA], nodesB[EdgeIndexB2]
                                                    , firstOnBoundary                //交点1是边界点
                                                    , secondOnBoundary                //交点2是边界点。
                                                     );
                                            }
                                        }
                                        catch (System.Exception)
                                        {
                                            throw;
                                        }

                                    }



                                }


                            }
                            if (stop == true)
                            {
                                break;
                            }
                            // The step is made in the body rather than the for header, so the
                            // check at the top can break before an odd trailing node is paired.
                            EdgeIndexA += 2;
                        }
                        if (stop == true)
                        {
                            break;
                        }
                    }
                }
            }
            return 1;
        }

        /// <summary>
        /// 是否有重复边：重复则返回true
        /// </summary>
        /// <param name="edgeList"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsRepeatedEdgeFound(List<sd3dEdgePointer> edgeList)
        {
            // Compares every pair of entries once. For each pair, the edge vertices of the earlier
            // entry are checked against the pointer VertexList of the later entry, by reference,
            // in both orders. So an edge listed once forwards and once reversed still counts as
            // repeated. An empty or one-entry list returns false.
            for (int first = 0; first < edgeList.Count; first++)
            {
                for (int second = first + 1; second < edgeList.Count; second++)
                {
                    if (edgeList[first].GetEdge().Vertices[0] == edgeList[second].VertexList[0] && edgeList[first].GetEdge().Vertices[1] == edgeList[second].VertexList[1])
                    {
                        return true;
                    }
                    if (edgeList[first].GetEdge().Vertices[0] == edgeList[second].VertexList[1] && edgeList[first].GetEdge().Vertices[1] == edgeList[second].VertexList[0])
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool HasUnmatchedEdges(List<IntersectionEvents.ContourNode> nodes)     //判断是否有边不在所属面内（true 有；false 无）
        {
            // Returns true at the first node whose OtherFace does not contain that node's edge. An
            // empty list returns false.
            for (int nodeIndex = 0; nodeIndex < nodes.Count; nodeIndex++)
            {
                bool containsEdge = nodes[nodeIndex].OtherFace.ContainsEdge(nodes[nodeIndex].EdgePointer.GetEdge());
                if (containsEdge == false)
                {
                    return true;
                }
            }
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool MergeFaces(sd3dSolid solidObject, sd3dFace faceA, sd3dFace faceB)
        {
            // IsSwapped records whether the two normals point in opposite directions.
            if (sdMath.DotProductDirection(faceA.GetRationalNormal(), faceB.GetRationalNormal()) == true)   //法向形状为正
            {
                IsSwapped = false;
            }
            else
            {
                IsSwapped = true;
            }

            int edgeIndex;
            // Count is read again on every step, so the loop bound follows any change the merge
            // calls make to faceA.EdgePointers2.
            for (edgeIndex = 0; edgeIndex < faceA.EdgePointers2.Count; edgeIndex++)
            {
                // The faceB pointer matching this faceA edge is found. When both pointers already
                // refer to the same edge object, there is nothing to merge.
                sd3dEdgePointer matchPointer = FindEdgePointer(faceA.EdgePointers2[edgeIndex], faceB);
                if (faceA.EdgePointers2[edgeIndex].GetEdge() == matchPointer.GetEdge())
                {
                    continue;
                }
                sd3dEdge matchEdge = matchPointer.GetEdge();
                sd3dEdge ownEdge = faceA.EdgePointers2[edgeIndex].GetEdge();

                // The face's own edge is kept and marked: it goes into the matching edge's faces,
                // the vertices merge, and the matching edge leaves its faces, solid and vertices
                // (as sd3dVertex.MergeEdges does), so both faces end up on one edge.
                ownEdge.Marked = true;
                matchEdge.PropagateOrientation(ownEdge);



                sd3dVertex edgeVertex;

                // Each end of the matching edge is merged into whichever of ownEdge's vertices
                // FindEdgeVertex picks for it. This is done before the matching edge is removed
                // from the solid.
                edgeVertex = FindEdgeVertex(matchEdge.Vertices[0], ownEdge);
                matchEdge.Vertices[0].MergeInto(edgeVertex);
                edgeVertex = FindEdgeVertex(matchEdge.Vertices[1], ownEdge);
                matchEdge.Vertices[1].MergeInto(edgeVertex);

                matchEdge.RemoveFromSolid();
            }

            // Run in both directions with each face's own edge list, passed by ref so the method
            // may replace the list.
            MarkCoplanarEdges(faceA, faceB, ref faceA.EdgePointers2);
            MarkCoplanarEdges(faceB, faceA, ref faceB.EdgePointers2);


            // IsClosed is set true before the test, so MergeFaces always links the two faces
            // through InnerFaces. Contains keeps each link single. The method always returns true.
            IsClosed = true;

            if (IsClosed == true)
            {
                if (!faceB.InnerFaces.Contains(faceA))
                {
                    faceB.InnerFaces.Add(faceA);
                }
                if (!faceA.InnerFaces.Contains(faceB))
                {
                    faceA.InnerFaces.Add(faceB);
                }
            }

            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool SplitFaces(sd3dSolid solidObject, sd3dFace faceA, sd3dFace faceB)
        {
            // Phase and ExtraVertices are shared fields, reset at the start of each split.
            Phase = 0;

            ExtraVertices.Clear();            //相交体的顶点集合初始化
            List<sd3dVertex> verticesB = new List<sd3dVertex>();      //相交1面顶点集合
            List<sd3dVertex> verticesA = new List<sd3dVertex>();      //相交2面顶点集合

            int vertexCountB = faceB.VertexList.Count;
            int vertexCountA = faceA.VertexList.Count;
            int index;

            // Fills ExtraVertices with faceB's vertices first and then faceA's. Each vertex
            // appears once, by reference: a vertex both faces share keeps its place among faceB's
            // vertices.
            Dictionary<sd3dVertex, bool> seenVertices = new Dictionary<sd3dVertex, bool>();
            for (index = 0; index < vertexCountB; index++)
            {
                sd3dVertex vertexB = faceB.VertexList[index];
                verticesB.Add(vertexB);
                if (!seenVertices.ContainsKey(vertexB))
                {
                    ExtraVertices.Add(vertexB);
                    seenVertices.Add(vertexB, true);
                }
            }

            for (index = 0; index < vertexCountA; index++)
            {
                sd3dVertex vertexA = faceA.VertexList[index];
                verticesA.Add(vertexA);
                if (!seenVertices.ContainsKey(vertexA))
                {
                    ExtraVertices.Add(vertexA);
                    seenVertices.Add(vertexA, true);
                }
            }

            // SavePoint runs on each vertex before the transform below changes it.
            for (index = 0; index < ExtraVertices.Count; index++)
            {
                ExtraVertices[index].SavePoint();
            }

            // faceB's matrices define the working frame. The inverse takes the vertices into that
            // frame, and the forward matrix brings them back.
            sdMatrixRat forwardMatrix = faceB.ForwardMatrix;
            sdMatrixRat inverseMatrix = faceB.InverseMatrix;

            TimeGetTimeObj timer = new TimeGetTimeObj();

            timer.GetBeginTime();//获取开始时间
            VertexTransforms.VertexTransformer.TransformParallel(ExtraVertices, inverseMatrix);
            timer.GetEndTime();

            Hashtable vertexTable = new Hashtable();



            timer.GetBeginTime();//获取开始时间

            PrepareFacePair(faceA, faceB);


            // The intersection loop is traced after ExtraVertices are in faceB's frame, but before
            // the faces themselves are transformed below.
            TraceIntersectionLoop(forwardMatrix, faceA, faceB, vertexTable);


            timer.GetEndTime();

            // The normals are compared after the trace.
            if (sdMath.DotProductDirection(faceA.GetRationalNormal(), faceB.GetRationalNormal()) == true)   //法向形状为正
            {
                IsSwapped = false;
            }
            else
            {
                IsSwapped = true;
            }
            // IsClosed is cleared here and read only at the end, after ClassifyFaceEdges has run.
            IsClosed = false;

            // These copies fix the edge lists and counts before classification, so
            // ClassifyFaceEdges iterates over the edges as they were.
            List<sd3dEdgePointer> edgesA = new List<sd3dEdgePointer>();    //相交对象的边界线集合
            List<sd3dEdgePointer> edgesB = new List<sd3dEdgePointer>();        //相交对象的边界线集合

            int edgeCountA = faceA.EdgePointers2.Count;
            for (index = 0; index < edgeCountA; index++)
            {
                edgesA.Add(faceA.EdgePointers2[index]);
            }
            int edgeCountB = faceB.EdgePointers2.Count;
            for (index = 0; index < edgeCountB; index++)
            {
                edgesB.Add(faceB.EdgePointers2[index]);
            }
            timer.GetBeginTime();//获取开始时间
            faceB.TransformBy(inverseMatrix);
            faceA.TransformBy(inverseMatrix);
            timer.GetEndTime();
            List<sd3dEdge> stateEdgesA = new List<sd3dEdge>();
            List<sd3dEdge> stateEdgesB = new List<sd3dEdge>();
            timer.GetBeginTime();//获取开始时间
            // Before each classification, the face used as the reference has its boundary
            // included: faceB when classifying faceA's edges, then faceA when classifying faceB's
            // edges.
            faceB.SetIncludeBoundary(true);
            // IsProcessed holds the result for faceA's edges, and IsSorted the result for faceB's.
            IsProcessed = ClassifyFaceEdges(faceA, faceB, edgesA, edgeCountA, forwardMatrix, stateEdgesA);
            faceA.SetIncludeBoundary(true);
            IsSorted = ClassifyFaceEdges(faceB, faceA, edgesB, edgeCountB, forwardMatrix, stateEdgesB);

            timer.GetEndTime();

            // IntersectVertices and ExtraVertices go back to world coordinates with the forward
            // matrix.
            VertexTransforms.VertexTransformer.TransformParallel(IntersectVertices, forwardMatrix);
            VertexTransforms.VertexTransformer.TransformParallel(ExtraVertices, forwardMatrix);



            timer.GetBeginTime();//获取开始时间
            faceB.TransformBy(forwardMatrix);
            faceA.TransformBy(forwardMatrix);
            timer.GetEndTime();
            // If either classification returned true, both vertex lists are rebuilt from the first
            // vertex of each edge pointer, in edge order. Each face then has one vertex per edge
            // pointer. Both faces are marked built and linked to each other through InnerFaces,
            // once each. If neither returned true, the faces are linked only when IsClosed is set.
            if (IsSorted == true || IsProcessed == true)
            {
                //是否从边创建模型，是则执行边模型操作,否则执行面转换

                faceA.VertexList.Clear();
                for (index = 0; index < faceA.EdgePointers2.Count; index++)
                {
                    sd3dVertex firstVertexA = faceA.EdgePointers2[index].FirstVertex();
                    faceA.VertexList.Add(firstVertexA);
                }


                faceB.VertexList.Clear();
                for (index = 0; index < faceB.EdgePointers2.Count; index++)
                {
                    sd3dVertex firstVertexB = faceB.EdgePointers2[index].FirstVertex();
                    faceB.VertexList.Add(firstVertexB);
                }


                faceB.IsBuilt = true;//创建
                faceA.IsBuilt = true;

                if (!faceB.InnerFaces.Contains(faceA))
                {
                    faceB.InnerFaces.Add(faceA);
                }
                if (!faceA.InnerFaces.Contains(faceB))
                {
                    faceA.InnerFaces.Add(faceB);
                }
            }
            else
            {
                if (IsClosed == true)
                {
                    if (!faceB.InnerFaces.Contains(faceA))
                    {
                        faceB.InnerFaces.Add(faceA);
                    }
                    if (!faceA.InnerFaces.Contains(faceB))
                    {
                        faceA.InnerFaces.Add(faceB);
                    }
                }
            }


            // SplitFaces returns true on every path.
            return true;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PrepareFacePair(sd3dFace faceA, sd3dFace faceB)
        {
        }
        /// <summary>
        /// Performs the first part of SplitFaces: it collects and saves ExtraVertices, moves them
        /// into faceB's frame, traces the loop and sets IsSwapped and IsClosed. ExtraVertices are
        /// left in faceB's inverse frame when it returns.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeFaceSplit(sd3dSolid solidObject, sd3dFace faceA, sd3dFace faceB)
        {
            Phase = 0;

            ExtraVertices.Clear();            //相交体的顶点集合初始化
            List<sd3dVertex> verticesB = new List<sd3dVertex>();      //相交1面顶点集合
            List<sd3dVertex> verticesA = new List<sd3dVertex>();      //相交2面顶点集合

            int vertexCountB = faceB.VertexList.Count;
            int vertexCountA = faceA.VertexList.Count;
            int index;
            Dictionary<sd3dVertex, bool> seenVertices = new Dictionary<sd3dVertex, bool>();
            for (index = 0; index < vertexCountB; index++)
            {
                sd3dVertex vertexB = faceB.VertexList[index];
                verticesB.Add(vertexB);
                if (!seenVertices.ContainsKey(vertexB))
                {
                    ExtraVertices.Add(vertexB);
                    seenVertices.Add(vertexB, true);
                }
            }

            for (index = 0; index < vertexCountA; index++)
            {
                sd3dVertex vertexA = faceA.VertexList[index];
                verticesA.Add(vertexA);
                if (!seenVertices.ContainsKey(vertexA))
                {
                    ExtraVertices.Add(vertexA);
                    seenVertices.Add(vertexA, true);
                }
            }

            for (index = 0; index < ExtraVertices.Count; index++)
            {
                ExtraVertices[index].SavePoint();
            }

            sdMatrixRat forwardMatrix = faceB.ForwardMatrix;
            sdMatrixRat inverseMatrix = faceB.InverseMatrix;
            VertexTransforms.VertexTransformer.TransformParallel(ExtraVertices, inverseMatrix);

            Hashtable vertexTable = new Hashtable();
            TraceIntersectionLoop(forwardMatrix, faceA, faceB, vertexTable);

            if (sdMath.DotProductDirection(faceA.GetRationalNormal(), faceB.GetRationalNormal()) == true)   //法向形状为正
            {
                IsSwapped = false;
            }
            else
            {
                IsSwapped = true;
            }

            IsClosed = false;


        }


        /// <summary>
        /// Performs the second part of SplitFaces: snapshotting the edges, classifying them in
        /// faceB's frame and restoring everything with the forward matrix. It applies the forward
        /// matrix to ExtraVertices without first applying the inverse, so it expects them still in
        /// the frame InitializeFaceSplit leaves them in. Unlike SplitFaces, it does not rebuild the
        /// vertex lists or link InnerFaces.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void SplitFacesByEdges(sd3dFace faceA, sd3dFace faceB)
        {
            sdMatrixRat forwardMatrix = faceB.ForwardMatrix;
            sdMatrixRat inverseMatrix = faceB.InverseMatrix;

            int index;
            List<sd3dEdgePointer> edgesA = new List<sd3dEdgePointer>();    //相交对象的边界线集合
            List<sd3dEdgePointer> edgesB = new List<sd3dEdgePointer>();        //相交对象的边界线集合

            int edgeCountA = faceA.EdgePointers2.Count;
            for (index = 0; index < edgeCountA; index++)
            {
                edgesA.Add(faceA.EdgePointers2[index]);
            }

            int edgeCountB = faceB.EdgePointers2.Count;
            for (index = 0; index < edgeCountB; index++)
            {
                edgesB.Add(faceB.EdgePointers2[index]);
            }

            faceB.TransformBy(inverseMatrix);
            faceA.TransformBy(inverseMatrix);

            List<sd3dEdge> stateEdgesA = new List<sd3dEdge>();
            List<sd3dEdge> stateEdgesB = new List<sd3dEdge>();

            // The boundary flags and the order of the two classifications match SplitFaces, so
            // IsProcessed and IsSorted mean the same thing after either path.
            faceB.SetIncludeBoundary(true);
            IsProcessed = ClassifyFaceEdges(faceA, faceB, edgesA, edgeCountA, forwardMatrix, stateEdgesA);
            faceA.SetIncludeBoundary(true);

            IsSorted = ClassifyFaceEdges(faceB, faceA, edgesB, edgeCountB, forwardMatrix, stateEdgesB);


            VertexTransforms.VertexTransformer.TransformParallel(IntersectVertices, forwardMatrix);
            VertexTransforms.VertexTransformer.TransformParallel(ExtraVertices, forwardMatrix);

            faceB.TransformBy(forwardMatrix);
            faceA.TransformBy(forwardMatrix);
        }
    }
}
