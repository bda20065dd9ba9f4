/*
 * Classifies 2D directions against a counterclockwise angular sector, and traces how the edges of
 * one face overlap the crossings collected against another face, splitting edges where needed.
 * TraceIntersectionLoop orients each unique edge of the face and points the shared cuttingLine at
 * it. It gathers crossing nodes into a right list and the nodes AddEdgeEndNodes builds for the
 * edge into a left list, then intersects the left pair with each consecutive right pair to find
 * their shared interval along the edge. Intervals go to TryResolveOverlap or ResolveEndPointCases,
 * with bookkeeping held in instance fields such as EdgePointer, EdgeIndexA, EdgeIndexB2,
 * lastPointA and lastPointB. A split rewrites the face's edge lists, so the trace drops its edge
 * snapshot and starts a fresh pass until a pass finishes without requesting a restart.
 */
using System;
using System.Collections;
using Mathematics.RationalNumbers;
using System.Collections.Generic;
using norvoTia.Time;

namespace norvoTia.Objects.Solid
{
    public partial class sdInterectPairRat
    {
        /// <summary>
        /// Returns 2 when vek3 exactly equals vek1 or vek2, 1 when vek3 falls in the sector swept
        /// counterclockwise from vek1 to vek2 about the origin, and 0 otherwise. Quadrants from
        /// Region settle most cases, and PositionOnLine against the lines from the origin through
        /// vek1 and vek2 settles vek3 in a boundary quadrant. Equality is exact, so a vector
        /// parallel to vek1 but of a different length is not reported as 2.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static int SplitEnclosingAreaEx(norvoTia.sdGeometry.Point2DRat vek1, norvoTia.sdGeometry.Point2DRat vek2, norvoTia.sdGeometry.Point2DRat vek3)
        {
            // Coincidence is checked before any quadrant work; vek1 equal to vek2 on its own does
            // not return here.
            if (vek1.EqualVec(vek3) || vek2.EqualVec(vek3))
            {
                return 2;
            }

            // Both lines pass through the origin, so PositionOnLine reports which side of each
            // boundary direction's line a point lies on.
            norvoTia.sdGeometry.Line2DRat l1 = new norvoTia.sdGeometry.Line2DRat(new norvoTia.sdGeometry.Point2DRat(0, 0), vek1);
            norvoTia.sdGeometry.Line2DRat l2 = new norvoTia.sdGeometry.Line2DRat(new norvoTia.sdGeometry.Point2DRat(0, 0), vek2);

            // Quadrant indices 0 to 3 run counterclockwise, which lets the sector be built by
            // stepping the index upward modulo 4.
            int rs = Region(vek1);
            int rl = Region(vek2);
            int rt = Region(vek3);

            // insideRegions holds every quadrant the sector touches, including the boundary
            // quadrants of vek1 and vek2; outsideRegions holds the rest.
            List<int> insideRegions = new List<int>();
            List<int> outsideRegions = new List<int>();

            // With both boundaries in one quadrant, the sector is either a thin wedge inside that
            // quadrant or a near-full turn, and the side of l2 on which vek1 lies tells which.
            if (rs == rl)
            {
                // Result -1 is treated as the wide case, so all four quadrants count as inside and
                // nothing is outside.
                if (l2.PositionOnLine(vek1) == -1)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        insideRegions.Add(i);
                    }
                }
                else
                {
                    // Starting one below rs makes the first step land on rs; for rs = 0, (-1 + 1)
                    // % 4 gives 0. Since rl equals rs here, the loop adds only rs and stops.
                    int cy = rs - 1;

                    for (int i = 0; i < 4; i++)
                    {
                        cy = ((cy + 1) % 4);

                        insideRegions.Add(cy);

                        if (cy == rl) break;
                    }
                }
            }
            else
            {
                // Walks counterclockwise from rs up to and including rl. Example: rs = 3 and rl =
                // 1 step through 3, 0, 1, leaving quadrant 2 outside. The loop takes at most four
                // steps, so it ends even if rl were never met.
                int cy = rs - 1;

                for (int i = 0; i < 4; i++)
                {
                    cy = ((cy + 1) % 4);

                    insideRegions.Add(cy);

                    if (cy == rl) break;
                }
            }

            // Builds the complement of insideRegions among quadrants 0 to 3.
            for (int i = 0; i < 4; i++)
            {
                if (!insideRegions.Contains(i))
                {
                    outsideRegions.Add(i);
                }
            }

            // A quadrant the sector never reaches rules vek3 out at once.
            if (outsideRegions.Contains(rt))
            {
                return 0;
            }

            // A quadrant strictly between the two boundary quadrants lies wholly inside the
            // sector, so vek3 there counts as inside without any line test.
            if ((insideRegions.Contains(rt))
              && (rt != rs)
              && (rt != rl))
            {
                return 1;
            }

            // Only vek3 lying in a boundary quadrant remains, and the line tests decide on which
            // side of the boundary lines it falls.
            if (rs == rl)
            {
                // Thin wedge: vek3 must be on the -1 side of l1 and the +1 side of l2; any other
                // position drops through to the final return 0.
                if (l2.PositionOnLine(vek1) == 1)
                {
                    if (l1.PositionOnLine(vek3) == -1 && l2.PositionOnLine(vek3) == 1)
                    {
                        return 1;
                    }
                }
                else
                {
                    // Wide or collinear case: only the wedge on the +1 side of l1 and the -1 side
                    // of l2 is excluded; every other position in this quadrant counts as inside.
                    if (l1.PositionOnLine(vek3) == 1 && l2.PositionOnLine(vek3) == -1)
                    {
                        return 0;
                    }

                    return 1;
                }
            }
            else if (rs == rt)
            {
                // vek3 shares only vek1's quadrant, so only its side of l1 matters.
                if (l1.PositionOnLine(vek3) == -1)
                {
                    return 1;
                }
            }
            else if (rl == rt)
            {
                // vek3 shares only vek2's quadrant, so only its side of l2 matters.
                if (l2.PositionOnLine(vek3) == 1)
                {
                    return 1;
                }
            }

            // Boundary-quadrant positions that failed their line test end up here as outside.
            return 0;
        }

        /// <summary>
        /// Maps a vector to a quadrant index counterclockwise from the positive x axis, with each
        /// half-axis in exactly one quadrant: positive x in 0, positive y in 1, negative x in 2,
        /// negative y in 3. For example (0, 5) gives 1, (3, 0) gives 0 and (-3, 0) gives 2. The
        /// origin (0, 0) fails the first three tests and lands in 3.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static int Region(norvoTia.sdGeometry.Point2DRat v)
        {
            if (v.X > 0 && v.Y >= 0)
            {
                return 0;
            }
            else if (v.X <= 0 && v.Y > 0)
            {
                return 1;
            }
            else if (v.X < 0 && v.Y <= 0)
            {
                return 2;
            }
            else
            {
                return 3;
            }
        }

        /// <summary>
        /// Replaces the edge behind right.EdgePointer with three pieces joined at the intersection
        /// vertices vertex and vertex2. Unless the pair is degenerate, it also records the middle
        /// piece on right.Face as an intersection edge referring to right.OtherFace. Where each
        /// vertex goes along the edge is decided from cuttingLine, so that field must already hold
        /// the line being traced.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void SplitEdgeAtIntersection(IntersectionEvents.ContourNode right, IntersectionEvents.ContourNode left, IntersectionEvents.ContourNode vertex2,
            IntersectionEvents.ContourNode vertex, sd3dSolid solid, norvoTia.sdGeometry.Point3DRat pos, norvoTia.sdGeometry.Point3DRat tmpposvertex)
        {
            sd3dEdge edge1;
            sd3dEdge edge2;
            sd3dEdge edge3;

            norvoTia.sdGeometry.Point3DRat v1 = right.EdgePointer.GetEdgeStartPoint();
            norvoTia.sdGeometry.Point3DRat v2 = right.EdgePointer.GetEdgeEndPoint();

            // Both vertices are marked as intersections before any edge is rebuilt.
            vertex2.Vertex.Intersect = true;
            vertex.Vertex.Intersect = true;

            // The positions of the edge's two endpoints along cuttingLine show which way the edge
            // runs relative to the traced line.
            Rational iPos1 = cuttingLine.GetIposNonNormalize(v1);
            Rational iPos2 = cuttingLine.GetIposNonNormalize(v2);

            // Edge runs against the cutting line: vertex sits next to Vertices[0] and vertex2 next
            // to Vertices[1]. Pieces are inserted into the faces starting from the end with the
            // smaller cutting-line position, so edge3 goes first.
            if (iPos1 > iPos2)
            {
                edge1 = new sd3dEdge(right.EdgePointer.GetEdge().Vertices[0], vertex.Vertex);
                edge2 = new sd3dEdge(vertex.Vertex, vertex2.Vertex);
                edge3 = new sd3dEdge(vertex2.Vertex, right.EdgePointer.GetEdge().Vertices[1]);

                right.EdgePointer.InsertEdgeIntoFaces(edge3);
                right.EdgePointer.InsertEdgeIntoFaces(edge2);
                right.EdgePointer.InsertEdgeIntoFaces(edge1);
            }
            else
            {
                // Edge runs with the cutting line, or its ends sit at equal positions: vertex2
                // follows Vertices[0], and insertion goes edge1, edge2, edge3, again in increasing
                // cutting-line position.
                edge1 = new sd3dEdge(right.EdgePointer.GetEdge().Vertices[0], vertex2.Vertex);
                edge2 = new sd3dEdge(vertex2.Vertex, vertex.Vertex);
                edge3 = new sd3dEdge(vertex.Vertex, right.EdgePointer.GetEdge().Vertices[1]);

                right.EdgePointer.InsertEdgeIntoFaces(edge1);
                right.EdgePointer.InsertEdgeIntoFaces(edge2);
                right.EdgePointer.InsertEdgeIntoFaces(edge3);
            }

            // Each piece inherits the original edge's flags and is marked fresh.
            right.EdgePointer.GetEdge().CopyFlagTo(edge1);
            right.EdgePointer.GetEdge().CopyFlagTo(edge2);
            right.EdgePointer.GetEdge().CopyFlagTo(edge3);

            edge1.IsFresh = true;
            edge2.IsFresh = true;
            edge3.IsFresh = true;

            sd3dEdgePointer lastSectionPointer = right.OtherFace.EdgePointers2[right.OtherFace.EdgePointers2.Count - 1];

            // Links on the same edge pointer at right's own vertex are moved onto vertex, taking
            // its vertex object and parameter, so they keep pointing at a live end after the edge
            // is replaced.
            for (int i = 0; i < right.LinkCount; i++)
            {
                if (right.EdgePointer == right.Links[i].EdgePointer && right.Links[i].Vertex == right.Vertex)
                {
                    right.Links[i].Vertex = vertex.Vertex;
                    right.Links[i].Parameter = vertex.Parameter;
                }
            }

            // The old edge is detached and its endpoints are then replaced by the two intersection
            // vertices; all three pieces reuse its Index.
            right.EdgePointer.DetachEdge();

            right.EdgePointer.GetEdge().ReplaceEndpoint(vertex2.Vertex);
            right.EdgePointer.GetEdge().ReplaceEndpoint(vertex.Vertex);
            edge1.Index = right.EdgePointer.GetEdge().Index;
            edge2.Index = right.EdgePointer.GetEdge().Index;
            edge3.Index = right.EdgePointer.GetEdge().Index;

            // The middle piece is added to right.Face as a pair of edge pointers, one per
            // direction, each referring to right.OtherFace and marked intersect = 2; IsBuilt is
            // then set on the face.
            if (!IsDegenerate)
            {
                edge2.NotifyFace(right.Face);
                edge2.Flagged = true;

                sd3dEdgePointer sp = new sd3dEdgePointer(edge2, true);
                sp.hf = right.OtherFace;

                right.Face.EdgePointers.Add(sp);

                sp.intersect = 2;

                sp = new sd3dEdgePointer(edge2, false);
                sp.hf = right.OtherFace;
                right.Face.EdgePointers.Add(sp);
                sp.intersect = 2;

                right.Face.IsBuilt = true;
            }

            // A vertex whose State is 1 gets its own split through the single-argument overload,
            // vertex2 before vertex.
            if (vertex2.State == 1)
            {
                SplitEdgeAtIntersection(vertex2);
            }

            if (vertex.State == 1)
            {
                SplitEdgeAtIntersection(vertex);
            }

            return;
        }

        /// <summary>
        /// Returns 0 when TryResolveOverlap succeeds but leaves a repeated edge in
        /// FaceA.EdgePointers2, and 1 once a pass over every unique edge finishes without
        /// requesting a restart. processedEdgePairMap is kept across passes and handed to
        /// CollectIntersections each time. There is no pass limit; the loop ends only through one
        /// of those two returns.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private int TraceIntersectionLoop(norvoTia.sdGeometry.sdMatrixRat mat, sd3dFace face, sd3dFace m_face, Hashtable processedEdgePairMap)
        {
            bool startOver = true;

            while(startOver)
            {
                // startOver is cleared at the start of each pass; every branch that changes the
                // face's edges sets it again, together with brk.
                startOver = false;

                norvoTia.sdGeometry.Point3DRat[] v = new norvoTia.sdGeometry.Point3DRat[2];
                int insideCount, outsideCount;
                bool brk = false;

                List<sd3dEdgePointer> eps = new List<sd3dEdgePointer>();
                // Snapshot of the face's unique edges; it goes stale after any split, which is why
                // splits restart the pass instead of continuing the for loop.
                eps = face.FilterUniqueEdges(face.EdgePointers2);

                List<IntersectionEvents.ContourNode> left = new List<IntersectionEvents.ContourNode>();
                List<IntersectionEvents.ContourNode> right = new List<IntersectionEvents.ContourNode>();

                // These four nodes are reused for every pair examined, so each pair overwrites
                // what the previous one left.
                IntersectionEvents.ContourNode vertex1 = new IntersectionEvents.ContourNode(), vertex2 = new IntersectionEvents.ContourNode(),
                    rcross = new IntersectionEvents.ContourNode(), lcross = new IntersectionEvents.ContourNode();

                bool processedLeft, processedRight;
                for (int epsIndex = 0; epsIndex < eps.Count; epsIndex++)
                {
                    // v[0] to v[1] follows the pointer's direction, so the traced line runs the
                    // way the face orients this edge.
                    if (eps[epsIndex].Direction)
                    {
                        v[0] = eps[epsIndex].GetEdgeStartPoint();
                        v[1] = eps[epsIndex].GetEdgeEndPoint();
                    }
                    else
                    {
                        v[0] = eps[epsIndex].GetEdgeEndPoint();
                        v[1] = eps[epsIndex].GetEdgeStartPoint();
                    }

                    // EdgePointer and cuttingLine are instance fields, so both are set for the
                    // current edge before CollectIntersections and the resolution routines run.
                    EdgePointer = eps[epsIndex];

                    left.Clear();
                    right.Clear();
                    insideCount = 0;
                    outsideCount = 0;

                    cuttingLine.SetLine(v[0], v[1]);
                    norvoTia.sdGeometry.Line2DRat line = new norvoTia.sdGeometry.Line2DRat(v[0], v[1]);

                    TimeGetTimeObj timer = new TimeGetTimeObj();

                    List<sd3dVertex> vsd3dVertex = new List<sd3dVertex>();
            
                    // Fills right with crossing nodes along this edge and vsd3dVertex with
                    // vertices found on it.
                    CollectIntersections(m_face, face, right, v, ref outsideCount, mat, vsd3dVertex, processedEdgePairMap, line, eps[epsIndex]);

                    // The left list is treated as exactly two nodes, those AddEdgeEndNodes builds
                    // for this edge, rather than read from left.Count.
                    int leftcrosscount = 2;

                    int rightcrosscount = right.Count;

                    // With fewer than two crossings there is no right pair to match. If the first
                    // found vertex lies strictly inside the edge (ipos between 0 and 1,
                    // exclusive), the edge is split there using a copy of left[1] with that vertex
                    // swapped in, and the whole pass restarts. A vertex exactly at either end,
                    // ipos 0 or 1, causes no split.
                    if (rightcrosscount < 2)
                    {
                        if (vsd3dVertex.Count > 0)
                        {
                            Rational ipos = line.GetIpos(vsd3dVertex[0].rationalPoint.To2DRat);

                            if (ipos > 0 && ipos < 1)
                            {
                                AddEdgeEndNodes(face, m_face, left, ref insideCount, eps[epsIndex], line);

                                vertex2.CopyFrom(left[1]);
                                vertex2.Vertex = vsd3dVertex[0];
                                vertex2.Links = left;
                                vertex2.LinkCount = leftcrosscount;

                                SplitEdgeAtIntersection(vertex2);

                                brk = true;
                                startOver = true;

                                break;
                            }
                        }
                    }

                    // Left nodes are built only when there is at least one right pair to match
                    // against.
                    if (leftcrosscount >= 2 && rightcrosscount >= 2)
                    {
                        timer.GetBeginTime();
                        AddEdgeEndNodes(face, m_face, left, ref insideCount, eps[epsIndex], line);
                        timer.GetEndTime();
                    }

                    if(leftcrosscount>=2&&rightcrosscount>=2)
                    {
                        // EdgeIndexA and EdgeIndexB2 keep the current pair indices as instance
                        // state. With leftcrosscount fixed at 2, the outer loop runs once, with
                        // EdgeIndexA = 0.
                        EdgeIndexA = 0;

                        while (EdgeIndexA < leftcrosscount)
                        {
                            if (EdgeIndexA + 1 >= leftcrosscount)
                            {
                                break;
                            }

                            // Right nodes are taken two at a time as one interval along the edge,
                            // and a trailing unpaired node is ignored. Example: five right nodes
                            // give pairs (0,1) and (2,3), and node 4 is skipped.
                            for (EdgeIndexB2 = 0; EdgeIndexB2 < rightcrosscount; EdgeIndexB2 += 2)
                            {
                                if (EdgeIndexB2 + 1 >= rightcrosscount)
                                {
                                    break;
                                }

                                // Kind -1 marks both ends as not yet filled for this pair.
                                vertex1.Kind = -1;
                                vertex2.Kind = -1;

                                processedLeft = false;
                                processedRight = false;

                                // Start of the overlap. When the left and right start nodes sit on
                                // the same point, the node of Kind 1 becomes vertex1 and the other
                                // becomes rcross sharing vertex1's vertex object, so the two
                                // records describe one vertex.
                                if (left[EdgeIndexA].Vertex.rationalPoint.Equal(right[EdgeIndexB2].Vertex.rationalPoint))
                                {
                                    lastPointA = left[EdgeIndexA].Vertex.rationalPoint;

                                    if (left[EdgeIndexA].Kind == 1 && right[EdgeIndexB2].Kind == 0)
                                    {
                                        vertex1.CopyFrom(left[EdgeIndexA]);
                                        vertex1.Links = left;
                                        vertex1.LinkCount = leftcrosscount;

                                        rcross.CopyFrom(right[EdgeIndexB2]);
                                        rcross.Links = right;
                                        rcross.LinkCount = rightcrosscount;
                                        rcross.Vertex = vertex1.Vertex;
                                    }
                                    else if (left[EdgeIndexA].Kind == 0 && right[EdgeIndexB2].Kind == 1)
                                    {
                                        lastPointA = left[EdgeIndexA].Vertex.rationalPoint;

                                        rcross.CopyFrom(left[EdgeIndexA]);
                                        rcross.Links = left;
                                        rcross.LinkCount = leftcrosscount;

                                        vertex1.CopyFrom(right[EdgeIndexB2]);
                                        vertex1.Links = right;
                                        vertex1.LinkCount = rightcrosscount;
                                        rcross.Vertex = vertex1.Vertex;
                                    }
                                    else if (left[EdgeIndexA].Kind == 0 && right[EdgeIndexB2].Kind == 0)
                                    {
                                        vertex1.CopyFrom(left[EdgeIndexA]);
                                        vertex1.Links = left;
                                        vertex1.LinkCount = leftcrosscount;

                                        rcross.CopyFrom(right[EdgeIndexB2]);
                                        rcross.Links = right;
                                        rcross.LinkCount = rightcrosscount;

                                        // Both of Kind 0: if the left node has State 1, vertex1
                                        // becomes State 2 and both records are put on one vertex,
                                        // keeping rcross's vertex when its VertexFlag is set and
                                        // vertex1's otherwise.
                                        if (left[EdgeIndexA].State == 1)
                                        {
                                            vertex1.State = 2;

                                            if (rcross.VertexFlag)
                                            {
                                                vertex1.Vertex = rcross.Vertex;
                                            }
                                            else
                                            {
                                                rcross.Vertex = vertex1.Vertex;
                                            }
                                        }
                                    }
                                    else if (left[EdgeIndexA].Kind == 1 && right[EdgeIndexB2].Kind == 1)
                                    {
                                        vertex1.CopyFrom(left[EdgeIndexA]);
                                        vertex1.Links = left;
                                        vertex1.LinkCount = leftcrosscount;

                                        rcross.CopyFrom(right[EdgeIndexB2]);
                                        rcross.Links = right;
                                        rcross.LinkCount = rightcrosscount;
                                    }

                                    // Records that the start was a coincident point; the
                                    // resolution routines receive this as processedLeft.
                                    processedLeft = true;
                                }
                                else
                                {
                                    // Distinct start points: the later start, by larger Parameter,
                                    // begins the overlap and becomes vertex1, and the other
                                    // becomes rcross. Example: left starts at 2 and right at 4, so
                                    // vertex1 is the right node at 4.
                                    if (left[EdgeIndexA].Parameter > right[EdgeIndexB2].Parameter)
                                    {
                                        lastPointA = left[EdgeIndexA].Vertex.rationalPoint;

                                        vertex1.CopyFrom(left[EdgeIndexA]);
                                        vertex1.Links = left;
                                        vertex1.LinkCount = leftcrosscount;

                                        rcross.CopyFrom(right[EdgeIndexB2]);
                                        rcross.Links = right;
                                        rcross.LinkCount = rightcrosscount;
                                    }
                                    else if (left[EdgeIndexA].Parameter < right[EdgeIndexB2].Parameter)
                                    {
                                        lastPointA = right[EdgeIndexB2].Vertex.rationalPoint;

                                        vertex1.CopyFrom(right[EdgeIndexB2]);
                                        vertex1.Links = right;
                                        vertex1.LinkCount = rightcrosscount;

                                        rcross.CopyFrom(left[EdgeIndexA]);
                                        rcross.Links = left;
                                        rcross.LinkCount = leftcrosscount;
                                    }
                                    else
                                    {
                                        // Different points with equal parameters cannot be
                                        // ordered, so this pair is skipped.
                                        continue;
                                    }
                                }

                                // End of the overlap, mirroring the start with the second node of
                                // each pair; a coincident end sets lastPointB and processedRight.
                                if (left[EdgeIndexA + 1].Vertex.rationalPoint.Equal(right[EdgeIndexB2 + 1].Vertex.rationalPoint))
                                {
                                    lastPointB = left[EdgeIndexA + 1].Vertex.rationalPoint;
                                    lastPointB.y = left[EdgeIndexA + 1].Vertex.rationalPoint.y;

                                    if (left[EdgeIndexA + 1].Kind == 1 && right[EdgeIndexB2 + 1].Kind == 0)
                                    {
                                        vertex2.CopyFrom(left[EdgeIndexA + 1]);
                                        vertex2.Links = left;
                                        vertex2.LinkCount = leftcrosscount;

                                        lcross.CopyFrom(right[EdgeIndexB2 + 1]);
                                        lcross.Links = right;
                                        lcross.LinkCount = rightcrosscount;
                                        lcross.Vertex = vertex2.Vertex;
                                    }
                                    else if (left[EdgeIndexA + 1].Kind == 0 && right[EdgeIndexB2 + 1].Kind == 1)
                                    {
                                        lcross.CopyFrom(left[EdgeIndexA + 1]);
                                        lcross.Links = left;
                                        lcross.LinkCount = leftcrosscount;

                                        vertex2.CopyFrom(right[EdgeIndexB2 + 1]);
                                        vertex2.Links = right;
                                        vertex2.LinkCount = rightcrosscount;
                                        lcross.Vertex = vertex2.Vertex;
                                    }
                                    else if (left[EdgeIndexA + 1].Kind == 0 && right[EdgeIndexB2 + 1].Kind == 0)
                                    {
                                        vertex2.CopyFrom(left[EdgeIndexA + 1]);
                                        vertex2.Links = left;
                                        vertex2.LinkCount = leftcrosscount;

                                        lcross.CopyFrom(right[EdgeIndexB2 + 1]);
                                        lcross.Links = right;
                                        lcross.LinkCount = rightcrosscount;

                                        if (left[EdgeIndexA + 1].State == 1)
                                        {
                                            vertex2.State = 2;

                                            if (lcross.VertexFlag)
                                            {
                                                vertex2.Vertex = lcross.Vertex;
                                            }
                                            else
                                            {
                                                lcross.Vertex = vertex2.Vertex;
                                            }
                                        }
                                    }
                                    else if (left[EdgeIndexA + 1].Kind == 1 && right[EdgeIndexB2 + 1].Kind == 1)
                                    {
                                        vertex2.CopyFrom(left[EdgeIndexA + 1]);
                                        vertex2.Links = left;
                                        vertex2.LinkCount = leftcrosscount;

                                        lcross.CopyFrom(right[EdgeIndexB2 + 1]);
                                        lcross.Links = right;
                                        lcross.LinkCount = rightcrosscount;
                                    }

                                    processedRight = true;
                                }
                                else
                                {
                                    // Distinct end points: the earlier end, by smaller Parameter,
                                    // closes the overlap and becomes vertex2. Continuing the
                                    // example, left ending at 7 and right at 9 makes vertex2 the
                                    // left node at 7, so the overlap runs from 4 to 7.
                                    if (left[EdgeIndexA + 1].Parameter < right[EdgeIndexB2 + 1].Parameter)
                                    {
                                        lastPointB = left[EdgeIndexA + 1].Vertex.rationalPoint;

                                        vertex2.CopyFrom(left[EdgeIndexA + 1]);
                                        vertex2.Links = left;
                                        vertex2.LinkCount = leftcrosscount;

                                        lcross.CopyFrom(right[EdgeIndexB2 + 1]);
                                        lcross.Links = right;
                                        lcross.LinkCount = rightcrosscount;
                                    }
                                    else if (left[EdgeIndexA + 1].Parameter > right[EdgeIndexB2 + 1].Parameter)
                                    {
                                        lastPointB = right[EdgeIndexB2 + 1].Vertex.rationalPoint;

                                        vertex2.CopyFrom(right[EdgeIndexB2 + 1]);
                                        vertex2.Links = right;
                                        vertex2.LinkCount = rightcrosscount;

                                        lcross.CopyFrom(left[EdgeIndexA + 1]);
                                        lcross.Links = left;
                                        lcross.LinkCount = leftcrosscount;
                                    }
                                    else
                                    {
                                        // Equal parameters at distinct end points cannot be
                                        // ordered, so this pair is skipped.
                                        continue;
                                    }
                                }

                                // An overlap exists only when its start does not pass its end;
                                // when vertex1.Parameter is greater than vertex2.Parameter the
                                // pair is dropped without action.
                                if (vertex1.Parameter <= vertex2.Parameter)
                                {
                                    // Zero-length overlap: the intervals only touch at one point.
                                    // This case never reaches the overlap resolvers; it either
                                    // splits vertex2's edge and restarts, or moves on to the next
                                    // pair.
                                    if (vertex1.Parameter == vertex2.Parameter)
                                    {
                                        // Handled only when vertex1 holds the very vertex object
                                        // of the left start node, compared by reference.
                                        if (vertex1.Vertex != left[EdgeIndexA].Vertex)
                                        {
                                            continue;
                                        }

                                        sd3dEdgePointer f = null;

                                        // The number of neighbors of vertex1 within FaceA around
                                        // its edge decides which test is applied to the touching
                                        // edge.
                                        List<sd3dVertex> si = FaceA.FindNeighborVertices(vertex1.Vertex, vertex1.EdgePointer.GetEdge(), ref f);

                                        // Single neighbor: the test uses vectors relative to v[0]
                                        // from the neighbor and from v[1], plus the direction of
                                        // vertex2's edge.
                                        if (si.Count == 1)
                                        {
                                            sd3dVertex sd3dVertex = si[0];

                                            norvoTia.sdGeometry.Point3DRat v1 = norvoTia.sdGeometry.sdMath.Vector(sd3dVertex.rationalPoint, v[0]);
                                            norvoTia.sdGeometry.Point3DRat v2 = norvoTia.sdGeometry.sdMath.Vector(v[1], v[0]);
                                            norvoTia.sdGeometry.Point3DRat v3 = norvoTia.sdGeometry.sdMath.Vector(vertex2.EdgePointer.VertexList[0].rationalPoint, vertex2.EdgePointer.VertexList[1].rationalPoint);

                                            int hit = SplitEnclosingArea(v1, v2, v3);

                                            norvoTia.sdGeometry.Point3DRat ip = v3.InverseVec();

                                            // The edge direction is tested both ways; if neither
                                            // orientation gets 1 from SplitEnclosingArea, the
                                            // touching pair is ignored.
                                            int miss = SplitEnclosingArea(v1, v2, ip);

                                            if (hit != 1 && miss != 1)
                                            {
                                                continue;
                                            }

                                            norvoTia.sdGeometry.Line2DRat lss = new norvoTia.sdGeometry.Line2DRat(vertex2.EdgePointer.VertexList[0].rationalPoint.To2DRat, vertex2.EdgePointer.VertexList[1].rationalPoint.To2DRat);

                                            Rational ipos = lss.GetIpos(vertex1.Vertex.rationalPoint.To2DRat);

                                            // Splits vertex2's edge only when vertex1 lies
                                            // strictly inside that edge, with ipos between 0 and 1
                                            // exclusive, and the left start node is Kind 1 while
                                            // the right is Kind 0; a point at the edge's end gives
                                            // ipos 0 or 1 and no split.
                                            if (ipos > 0 && ipos < 1 && left[EdgeIndexA].Kind == 1 && right[EdgeIndexB2].Kind == 0)
                                            {
                                                SplitEdgeAtIntersection(vertex2);

                                                brk = true;
                                                startOver = true;

                                                break;
                                            }
                                        }
                                        else
                                        {
                                            // Zero or several neighbors: the traced edge's second
                                            // vertex is added, the points are arranged by
                                            // BuildAngularSegments around v[0], and
                                            // FindEnclosingSide tests vertex2's edge direction
                                            // both ways, as in the single-neighbor case.
                                            si.Add(eps[epsIndex].SecondVertex());

                                            norvoTia.sdGeometry.Point3DRatList point3DList = new norvoTia.sdGeometry.Point3DRatList();

                                            for (int i = 0; i < si.Count; i++)
                                            {
                                                point3DList.Add(si[i].rationalPoint);
                                            }

                                            List<sdInterectPairRat.AngleSortedPoint> anglePairList = BuildAngularSegments(point3DList, v[0], si, mat, FaceA);

                                            norvoTia.sdGeometry.Point3DRat v3 = norvoTia.sdGeometry.sdMath.Vector(vertex2.EdgePointer.VertexList[0].rationalPoint, vertex2.EdgePointer.VertexList[1].rationalPoint);

                                            int hit = FindEnclosingSide(anglePairList, v3);

                                            norvoTia.sdGeometry.Point3DRat ip = v3.InverseVec();

                                            int miss = FindEnclosingSide(anglePairList, ip);

                                            if (hit != 1 && miss != 1)
                                            {
                                                continue;
                                            }

                                            norvoTia.sdGeometry.Line2DRat l = new norvoTia.sdGeometry.Line2DRat(vertex2.EdgePointer.VertexList[0].rationalPoint.To2DRat, vertex2.EdgePointer.VertexList[1].rationalPoint.To2DRat);

                                            Rational ipos = l.GetIpos(vertex1.Vertex.rationalPoint.To2DRat);

                                            if (ipos > 0 && ipos < 1 && left[EdgeIndexA].Kind == 1 && right[EdgeIndexB2].Kind == 0)
                                            {
                                                SplitEdgeAtIntersection(vertex2);

                                                brk = true;
                                                startOver = true;

                                                break;
                                            }
                                        }

                                        // When a touching pair ends without a split, matching
                                        // moves on to the next right pair.
                                        continue;
                                    }

                                    try
                                    {
                                        // A positive-length overlap goes to TryResolveOverlap
                                        // first, and to ResolveEndPointCases only if that did not
                                        // return 1.
                                        if (TryResolveOverlap(vertex1, vertex2, solid, rcross, lcross, left[EdgeIndexA], right[EdgeIndexB2], processedLeft, processedRight, mat) == 1)
                                        {
                                            // A repeated edge in FaceA after resolution ends the
                                            // whole trace with 0.
                                            if (IsRepeatedEdgeFound(FaceA.EdgePointers2))
                                            {
                                                return 0;
                                            }

                                            // If the traced edge is no longer in the face, the
                                            // resolution replaced it and the eps snapshot is
                                            // stale, so a fresh pass starts.
                                            bool b = face.ContainsEdge(eps[epsIndex].GetEdge());

                                            if (b == false)
                                            {
                                                brk = true;
                                                startOver = true;

                                                break;
                                            }

                                            // Unmatched edges left among the right nodes also
                                            // force a fresh pass.
                                            if (HasUnmatchedEdges(right))
                                            {
                                                brk = true;
                                                startOver = true;

                                                break;
                                            }
                                        }
                                        else if (ResolveEndPointCases(vertex1, vertex2, solid, rcross, lcross, lastPointA, lastPointB, left[EdgeIndexA], right[EdgeIndexB2], processedLeft, processedRight) == 1)
                                        {
                                            // ResolveEndPointCases also receives lastPointA and
                                            // lastPointB, the points recorded while choosing the
                                            // overlap's ends. After it succeeds the same
                                            // containment and unmatched-edge checks apply, but not
                                            // the repeated-edge check.
                                            bool b = false;

                                            b = face.ContainsEdge(eps[epsIndex].GetEdge());

                                            if (b == false)
                                            {
                                                brk = true;
                                                startOver = true;

                                                break;
                                            }
                                            else
                                            {
                                                if (HasUnmatchedEdges(right))
                                                {
                                                    brk = true;
                                                    startOver = true;

                                                    break;
                                                }
                                            }
                                        }
                                    }
                                    catch(Exception)
                                    {
                                        throw;
                                    }
                                }
                            }

                            // brk carries a restart out of the right-pair loop, then the left-pair
                            // loop, then the edge loop, so the while loop can begin a fresh pass.
                            if (brk)
                            {
                                break;
                            }

                            // Left nodes advance by two, mirroring the right pairs.
                            EdgeIndexA += 2;
                        }

                        if(brk)
                        {
                            break;
                        }
                    }
                }
            }
         
            // Reached only after a pass in which no branch requested a restart.
            return 1;
        }
    }
}
