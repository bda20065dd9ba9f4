/*
 * Decides whether two planar faces, FaceA and FaceB, overlap along the line where their planes
 * meet, working with exact rational points and parameters. Each face is tested against the other
 * by CollectEndPointIntersections, which gives one list of contour nodes per face. Edge-face
 * crossings are recorded into EdgeList and appended as nodes. After ComputeRationalLine,
 * AssignRationalValues and sorting, both lists are read as consecutive start/end pairs. The first
 * pair of intervals whose overlap has positive length sets IsEnabled and leaves its ends in
 * lastPointA and lastPointB; the EdgeIndexA and EdgeIndexB2 fields carry the walk position.
 */
namespace norvoTia.Objects.Solid
{
    using norvoTia;
    using norvoTia.Main;
    using norvoTia.Objects;
    using norvoTia.sdGeometry;
    using IntersectionEvents;
    using Licensing3;
    using VertexLabeling;
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using IntersectionRecords;
    using PlaneSplitting;

    public partial class sdInterectPairRat
    {
        /// <summary>
        /// Returns false when either plane normal is zero or when either face yields fewer than two
        /// nodes. Otherwise it returns true and sets AllowPassThrough, and IsEnabled tells whether
        /// an overlapping interval was found. Argument a is stored in the solid field, and d is
        /// forwarded to both collection calls.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool Intersect(sd3dSolid a, ObjectListRat b, norvoTia.Main.sdDrawArea c, bool d)
        {
            // The flags are cleared first, so every early return below leaves IsEnabled and
            // AllowPassThrough false and Phase at 0.
            this.IsEnabled = false;
            this.AllowPassThrough = false;
            this.Phase = 0;
            this.IntersectVertices.Clear();
            this.solid = a;
            // The normals are taken crosswise: NormalA comes from FaceB's plane and NormalB from
            // FaceA's plane.
            this.NormalA = this.FaceB.Plane2.normal();
            this.NormalB = this.FaceA.Plane2.normal();
            // A zero normal gives the plane no direction, so no intersection line can be formed
            // and the pair is rejected before any lists are built.
            if (this.NormalA.IsOrigin() || this.NormalB.IsOrigin())
            {
                return false;
            }
            this.IsDegenerate = false;
            // These counts start as the vertex totals of each face and are passed by ref into the
            // collection calls, which may change them.
            int facetPointCount = this.FaceB.VertexList.Count;
            int objPointCount = this.FaceA.VertexList.Count;
            List<ContourNode> objs1 = new List<ContourNode>();
            List<ContourNode> objs2 = new List<ContourNode>();
            List<sd3dVertex> facetInterIntersections = new List<sd3dVertex>();
            List<sd3dVertex> objInterIntersections = new List<sd3dVertex>();
            ContourNode pairB = new ContourNode();
            ContourNode objD = new ContourNode();
            ContourNode objE = new ContourNode();
            ContourNode objF = new ContourNode();
            List<PlaneSplitting.EdgeFaceCrossing> allBoundary = new List<PlaneSplitting.EdgeFaceCrossing>();
            List<PlaneSplitting.EdgeFaceCrossing> objOuterIntersection = new List<PlaneSplitting.EdgeFaceCrossing>();
            List<Candidate> listPair = new List<Candidate>();
            List<Candidate> objtouching = new List<Candidate>();
            // FaceA is tested against FaceB within BoundsB. Nodes go to objs1 and edge-face
            // crossings go to allBoundary.
            this.CollectEndPointIntersections(this.FaceA, this.FaceB, objs1, ref objPointCount, facetInterIntersections, allBoundary, listPair, d, this.BoundsB, null);
            // An overlap interval needs a start and an end, so fewer than two results in total
            // means FaceA cannot contribute a segment. For example, one node and no crossing
            // returns false here, before FaceB is examined.
            if ((objs1.Count + allBoundary.Count) < 2)
            {
                return false;
            }
            // The same collection with the roles swapped: FaceB against FaceA within BoundsA, into
            // objs2 and objOuterIntersection.
            this.CollectEndPointIntersections(this.FaceB, this.FaceA, objs2, ref facetPointCount, objInterIntersections, objOuterIntersection, objtouching, d, this.BoundsA, null);
            if ((objs2.Count + objOuterIntersection.Count) < 2)
            {
                return false;
            }
            // The crossings of both faces are merged so that each is recorded into the shared
            // EdgeList in one pass, FaceA's crossings first.
            List<PlaneSplitting.EdgeFaceCrossing> segs = new List<PlaneSplitting.EdgeFaceCrossing>();
            segs.AddRange(allBoundary);
            segs.AddRange(objOuterIntersection);
            for (int i = 0; i < segs.Count; i++)
            {
                segs[i].AddRecordEvent(this.EdgeList);
            }
            // Each crossing's Event node is appended to the node list of the face that produced
            // it, so the sort below orders edge crossings together with the other nodes.
            for (int i = 0; i < allBoundary.Count; i++)
            {
                objs1.Add(allBoundary[i].Event);
            }
            for (int i = 0; i < objOuterIntersection.Count; i++)
            {
                objs2.Add(objOuterIntersection[i].Event);
            }
            // Order matters here: the line is computed first, then both lists get their values
            // against it, and only then are the lists sorted.
            this.ComputeRationalLine();
            this.AssignRationalValues(objs1, objs2);
            this.SortNodesByPositionAndOffset(objs1);
            this.SortNodesByPositionAndOffset(objs2);
            int count = objs1.Count;
            int otherCount = objs2.Count;
            // Both lists need at least one complete start/end pair. Otherwise the walk is skipped
            // and the method still returns true with IsEnabled false.
            if ((count >= 2) && (otherCount >= 2))
            {
                this.EdgeIndexA = 0;
                // Nodes are read two at a time: indices 0 and 1 form a list's first interval, 2
                // and 3 the next, and so on. EdgeIndexA and EdgeIndexB2 are fields, so their final
                // values stay readable after the call.
                while (this.EdgeIndexA < count)
                {
                    // A trailing odd node has no partner. With count 5, index 4 stops the walk
                    // here.
                    if ((this.EdgeIndexA + 1) >= count)
                    {
                        break;
                    }
                    this.EdgeIndexB2 = 0;
                    while (this.EdgeIndexB2 < otherCount)
                    {
                        if ((this.EdgeIndexB2 + 1) >= otherCount)
                        {
                            break;
                        }
                        // Kind is set to -1 before each pass, so a scratch node that no branch
                        // below refills is left with Kind -1.
                        pairB.Kind = -1;
                        objD.Kind = -1;
                        // Start of the overlap. When both interval starts sit at the same exact
                        // rational point, the choice depends on Kind. Otherwise the start with the
                        // larger Parameter wins, since the overlap of two intervals begins at the
                        // later start.
                        if (objs1[this.EdgeIndexA].Vertex.rationalPoint.Equal(objs2[this.EdgeIndexB2].Vertex.rationalPoint))
                        {
                            // With one Kind 1 node and one Kind 0 node, the Kind 1 node becomes
                            // the start and the Kind 0 partner in objE is given its vertex,
                            // whichever list each came from.
                            if ((objs1[this.EdgeIndexA].Kind == 1) && (objs2[this.EdgeIndexB2].Kind == 0))
                            {
                                pairB.CopyFrom(objs1[this.EdgeIndexA]);
                                pairB.Links = objs1;
                                pairB.LinkCount = count;
                                objE.CopyFrom(objs2[this.EdgeIndexB2]);
                                objE.Links = objs2;
                                objE.LinkCount = otherCount;
                                objE.Vertex = pairB.Vertex;
                            }
                            else if ((objs1[this.EdgeIndexA].Kind == 0) && (objs2[this.EdgeIndexB2].Kind == 1))
                            {
                                objE.CopyFrom(objs1[this.EdgeIndexA]);
                                objE.Links = objs1;
                                objE.LinkCount = count;
                                pairB.CopyFrom(objs2[this.EdgeIndexB2]);
                                pairB.Links = objs2;
                                pairB.LinkCount = otherCount;
                                objE.Vertex = pairB.Vertex;
                            }
                            else if ((objs1[this.EdgeIndexA].Kind == 0) && (objs2[this.EdgeIndexB2].Kind == 0))
                            {
                                // For two Kind 0 nodes, the one with State 1 is preferred as the
                                // start, checking objs1 first. If neither has State 1, the node
                                // from objs1 is used.
                                if (objs1[this.EdgeIndexA].State == 1)
                                {
                                    pairB.CopyFrom(objs1[this.EdgeIndexA]);
                                    pairB.Links = objs1;
                                    pairB.LinkCount = count;
                                    objE.CopyFrom(objs2[this.EdgeIndexB2]);
                                    objE.Links = objs2;
                                    objE.LinkCount = otherCount;
                                }
                                else if (objs2[this.EdgeIndexB2].State == 1)
                                {
                                    objE.CopyFrom(objs1[this.EdgeIndexA]);
                                    objE.Links = objs1;
                                    objE.LinkCount = count;
                                    pairB.CopyFrom(objs2[this.EdgeIndexB2]);
                                    pairB.Links = objs2;
                                    pairB.LinkCount = otherCount;
                                }
                                else
                                {
                                    pairB.CopyFrom(objs1[this.EdgeIndexA]);
                                    pairB.Links = objs1;
                                    pairB.LinkCount = count;
                                    objE.CopyFrom(objs2[this.EdgeIndexB2]);
                                    objE.Links = objs2;
                                    objE.LinkCount = otherCount;
                                }
                                // A State value of 1 on the chosen start node is raised to 2
                                // so that later steps can tell a shared start apart.
                                if (pairB.State == 1)
                                {
                                    pairB.State = 2;
                                }
                                // This makes both nodes refer to one vertex instead of two
                                // equal copies. The direction depends on VertexFlag of the
                                // partner.
                                if (objE.VertexFlag)
                                {
                                    pairB.Vertex = objE.Vertex;
                                }
                                else
                                {
                                    objE.Vertex = pairB.Vertex;
                                }
                            }
                            else if ((objs1[this.EdgeIndexA].Kind == 1) && (objs2[this.EdgeIndexB2].Kind == 1))
                            {
                                // Two Kind 1 nodes keep their own vertices, and the node from
                                // objs1 becomes the start.
                                pairB.CopyFrom(objs1[this.EdgeIndexA]);
                                pairB.Links = objs1;
                                pairB.LinkCount = count;
                                objE.CopyFrom(objs2[this.EdgeIndexB2]);
                                objE.Links = objs2;
                                objE.LinkCount = otherCount;
                            }
                        }
                        else if (objs1[this.EdgeIndexA].Parameter > objs2[this.EdgeIndexB2].Parameter)
                        {
                            // Example: starts at Parameter 4 on objs1 and 3 on objs2 give pairB
                            // from objs1 at 4.
                            pairB.CopyFrom(objs1[this.EdgeIndexA]);
                            pairB.Links = objs1;
                            pairB.LinkCount = count;
                            objE.CopyFrom(objs2[this.EdgeIndexB2]);
                            objE.Links = objs2;
                            objE.LinkCount = otherCount;
                        }
                        else if (objs1[this.EdgeIndexA].Parameter < objs2[this.EdgeIndexB2].Parameter)
                        {
                            // Example: starts at Parameter 1 on objs1 and 3 on objs2 give pairB
                            // from objs2 at 3.
                            pairB.CopyFrom(objs2[this.EdgeIndexB2]);
                            pairB.Links = objs2;
                            pairB.LinkCount = otherCount;
                            objE.CopyFrom(objs1[this.EdgeIndexA]);
                            objE.Links = objs1;
                            objE.LinkCount = count;
                        }
                        // End of the overlap, built like the start but with objD and objF. Equal
                        // end points are settled by Kind; otherwise the smaller Parameter wins,
                        // since the overlap ends at the earlier end.
                        if (objs1[this.EdgeIndexA + 1].Vertex.rationalPoint.Equal(objs2[this.EdgeIndexB2 + 1].Vertex.rationalPoint))
                        {
                            // As at the start, the Kind 1 node becomes objD and its vertex is
                            // shared with the Kind 0 partner in objF.
                            if ((objs1[this.EdgeIndexA + 1].Kind == 1) && (objs2[this.EdgeIndexB2 + 1].Kind == 0))
                            {
                                objD.CopyFrom(objs1[this.EdgeIndexA + 1]);
                                objD.Links = objs1;
                                objD.LinkCount = count;
                                objF.CopyFrom(objs2[this.EdgeIndexB2 + 1]);
                                objF.Links = objs2;
                                objF.LinkCount = otherCount;
                                objF.Vertex = objD.Vertex;
                            }
                            else if ((objs1[this.EdgeIndexA + 1].Kind == 0) && (objs2[this.EdgeIndexB2 + 1].Kind == 1))
                            {
                                objF.CopyFrom(objs1[this.EdgeIndexA + 1]);
                                objF.Links = objs1;
                                objF.LinkCount = count;
                                objD.CopyFrom(objs2[this.EdgeIndexB2 + 1]);
                                objD.Links = objs2;
                                objD.LinkCount = otherCount;
                                objF.Vertex = objD.Vertex;
                            }
                            else if ((objs1[this.EdgeIndexA + 1].Kind == 0) && (objs2[this.EdgeIndexB2 + 1].Kind == 0))
                            {
                                // State 1 picks the end node just as it picks the start node; the
                                // node from objs1 is used when neither has it.
                                if (objs1[this.EdgeIndexA + 1].State == 1)
                                {
                                    objD.CopyFrom(objs1[this.EdgeIndexA + 1]);
                                    objD.Links = objs1;
                                    objD.LinkCount = count;
                                    objF.CopyFrom(objs2[this.EdgeIndexB2 + 1]);
                                    objF.Links = objs2;
                                    objF.LinkCount = otherCount;
                                }
                                else if (objs2[this.EdgeIndexB2 + 1].State == 1)
                                {
                                    objF.CopyFrom(objs1[this.EdgeIndexA + 1]);
                                    objF.Links = objs1;
                                    objF.LinkCount = count;
                                    objD.CopyFrom(objs2[this.EdgeIndexB2 + 1]);
                                    objD.Links = objs2;
                                    objD.LinkCount = otherCount;
                                }
                                else
                                {
                                    objD.CopyFrom(objs1[this.EdgeIndexA + 1]);
                                    objD.Links = objs1;
                                    objD.LinkCount = count;
                                    objF.CopyFrom(objs2[this.EdgeIndexB2 + 1]);
                                    objF.Links = objs2;
                                    objF.LinkCount = otherCount;
                                }
                                if (objD.State == 1)
                                {
                                    objD.State = 2;
                                }
                                // Same direction rule as for the start vertex, here driven by
                                // objF.VertexFlag.
                                if (objF.VertexFlag)
                                {
                                    objD.Vertex = objF.Vertex;
                                }
                                else
                                {
                                    objF.Vertex = objD.Vertex;
                                }
                            }
                            else if ((objs1[this.EdgeIndexA + 1].Kind == 1) && (objs2[this.EdgeIndexB2 + 1].Kind == 1))
                            {
                                objD.CopyFrom(objs1[this.EdgeIndexA + 1]);
                                objD.Links = objs1;
                                objD.LinkCount = count;
                                objF.CopyFrom(objs2[this.EdgeIndexB2 + 1]);
                                objF.Links = objs2;
                                objF.LinkCount = otherCount;
                            }
                        }
                        else if (objs1[this.EdgeIndexA + 1].Parameter < objs2[this.EdgeIndexB2 + 1].Parameter)
                        {
                            // Example: ends at Parameter 5 on objs1 and 8 on objs2 give objD from
                            // objs1 at 5.
                            objD.CopyFrom(objs1[this.EdgeIndexA + 1]);
                            objD.Links = objs1;
                            objD.LinkCount = count;
                            objF.CopyFrom(objs2[this.EdgeIndexB2 + 1]);
                            objF.Links = objs2;
                            objF.LinkCount = otherCount;
                        }
                        else if (objs1[this.EdgeIndexA + 1].Parameter > objs2[this.EdgeIndexB2 + 1].Parameter)
                        {
                            // Example: ends at Parameter 9 on objs1 and 6 on objs2 give objD from
                            // objs2 at 6.
                            objD.CopyFrom(objs2[this.EdgeIndexB2 + 1]);
                            objD.Links = objs2;
                            objD.LinkCount = otherCount;
                            objF.CopyFrom(objs1[this.EdgeIndexA + 1]);
                            objF.Links = objs1;
                            objF.LinkCount = count;
                        }
                        // Both ends are stored before the test, so after a full walk with no
                        // overlap they hold the points of the last pair tried.
                        this.lastPointA = pairB.Vertex.rationalPoint;
                        this.lastPointB = objD.Vertex.rationalPoint;
                        // A positive-length overlap ends the search. Trace: objs1 [1, 5] and objs2
                        // [3, 8] give start 3 and end 5, and 3 < 5 sets IsEnabled. With objs1 [1,
                        // 2], start 3 and end 2 fail the test, so the next interval is tried.
                        // Equal parameters, as when two intervals only touch, also fail.
                        if (pairB.Parameter < objD.Parameter)
                        {
                            this.IsEnabled = true;
                            break;
                        }
                        // Moves to the next start/end pair of objs2.
                        this.EdgeIndexB2 += 2;
                    }
                    // The inner break leaves only the objs2 loop, so this check stops the objs1
                    // loop too. Without it, later pairs would overwrite lastPointA, lastPointB and
                    // the index fields.
                    if (this.IsEnabled)
                    {
                        break;
                    }
                    // Every objs1 interval is compared with every objs2 interval. Lists of 4 and 6
                    // nodes give up to 2 × 3 = 6 comparisons.
                    this.EdgeIndexA += 2;
                }
            }
            // Reached whether or not an overlap was found. A true result alone does not mean an
            // overlap exists; IsEnabled holds that, while false comes only from the early
            // rejections.
            this.AllowPassThrough = true;
            return true;
        }
    }
}
