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
        /// Finds the first overlapping stretch between the sorted crossing points of FaceA and
        /// FaceB. It returns false when either face normal is at the origin or when a face yields
        /// fewer than two crossings. Otherwise it returns true, and IsEnabled tells whether an
        /// overlap was actually found.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool Intersect(sd3dSolid a, ObjectListRat b, norvoTia.Main.sdDrawArea c, bool d)
        {
            // State is reset on every call, so a failed early return leaves IsEnabled and
            // AllowPassThrough false and the Phase and IntersectVertices from any earlier call
            // cleared.
            this.IsEnabled = false;
            this.AllowPassThrough = false;
            this.Phase = 0;
            this.IntersectVertices.Clear();
            this.solid = a;
            this.H5QwbuneAnm = this.FaceB.Plane2.normal();
            this.NormalB = this.FaceA.Plane2.normal();
            // A zero normal means the face has no usable plane, so there is no line to order
            // crossings along.
            if (this.H5QwbuneAnm.IsOrigin() || this.NormalB.IsOrigin())
            {
                return false;
            }
            this.IsDegenerate = false;
            int num = this.FaceB.VertexList.Count;
            int num2 = this.FaceA.VertexList.Count;
            List<ContourNode> objs1 = new List<ContourNode>();
            List<ContourNode> objs2 = new List<ContourNode>();
            List<sd3dVertex> list5 = new List<sd3dVertex>();
            List<sd3dVertex> list6 = new List<sd3dVertex>();
            ContourNode pairB = new ContourNode();
            ContourNode objD = new ContourNode();
            ContourNode objE = new ContourNode();
            ContourNode objF = new ContourNode();
            List<SkkKpFwiorKGFeug41c> allBoundary = new List<SkkKpFwiorKGFeug41c>();
            List<SkkKpFwiorKGFeug41c> list11 = new List<SkkKpFwiorKGFeug41c>();
            List<Candidate> listPair = new List<Candidate>();
            List<Candidate> list13 = new List<Candidate>();
            // Collects FaceA's crossings against FaceB. At least two points, counting both direct
            // nodes and boundary segments, are needed to form one stretch.
            this.w6WwElshNq6(this.FaceA, this.FaceB, objs1, ref num2, list5, allBoundary, listPair, d, this.BoundsB, null);
            if ((objs1.Count + allBoundary.Count) < 2)
            {
                return false;
            }
            // The same collection is done for FaceB against FaceA, so each face gets its own list
            // of crossings.
            this.w6WwElshNq6(this.FaceB, this.FaceA, objs2, ref num, list6, list11, list13, d, this.BoundsA, null);
            if ((objs2.Count + list11.Count) < 2)
            {
                return false;
            }
            // Boundary segments of both faces record their events into EdgeList before those
            // events join the point lists below.
            List<SkkKpFwiorKGFeug41c> segs = new List<SkkKpFwiorKGFeug41c>();
            segs.AddRange(allBoundary);
            segs.AddRange(list11);
            for (int i = 0; i < segs.Count; i++)
            {
                segs[i].AddRecordEvent(this.EdgeList);
            }
            for (int i = 0; i < allBoundary.Count; i++)
            {
                objs1.Add(allBoundary[i].Event);
            }
            for (int i = 0; i < list11.Count; i++)
            {
                objs2.Add(list11[i].Event);
            }
            // The rational line must exist before values are assigned to the points, and the
            // values must be assigned before sorting, because the sort orders by them.
            this.ComputeRationalLine();
            this.AssignRationalValues(objs1, objs2);
            this.SortIntersectionPointsByOrder(objs1);
            this.SortIntersectionPointsByOrder(objs2);
            int count = objs1.Count;
            int num7 = objs2.Count;
            // Sorted points are taken in pairs (0,1), (2,3) and so on, each pair bounding one
            // stretch on its face. With an odd count the last point has no partner and is never
            // used.
            if ((count >= 2) && (num7 >= 2))
            {
                this.EdgeIndexA = 0;
                while (this.EdgeIndexA < count)
                {
                    // This stops before index+1 would run past the list, for example when count is
                    // 3 and the index reaches 2.
                    if ((this.EdgeIndexA + 1) >= count)
                    {
                        break;
                    }
                    this.EdgeIndexB2 = 0;
                    while (this.EdgeIndexB2 < num7)
                    {
                        if ((this.EdgeIndexB2 + 1) >= num7)
                        {
                            break;
                        }
                        // These flags are cleared for every pair so that a value copied for an
                        // earlier pair cannot decide this one.
                        pairB.N2twBMRT5fN = -1;
                        objD.N2twBMRT5fN = -1;
                        // When both stretches start at exactly the same rational point, the flags
                        // and not the order value decide which node becomes the start (pairB) and
                        // which becomes its partner (objE).
                        if (objs1[this.EdgeIndexA].AD8wB5Ux43g.rationalPoint.Equal(objs2[this.EdgeIndexB2].AD8wB5Ux43g.rationalPoint))
                        {
                            if ((objs1[this.EdgeIndexA].N2twBMRT5fN == 1) && (objs2[this.EdgeIndexB2].N2twBMRT5fN == 0))
                            {
                                pairB.igswBi4YAWX(objs1[this.EdgeIndexA]);
                                pairB.U8twBFrEApr = objs1;
                                pairB.bGJwBqxptFD = count;
                                objE.igswBi4YAWX(objs2[this.EdgeIndexB2]);
                                objE.U8twBFrEApr = objs2;
                                objE.bGJwBqxptFD = num7;
                                objE.AD8wB5Ux43g = pairB.AD8wB5Ux43g;
                            }
                            else if ((objs1[this.EdgeIndexA].N2twBMRT5fN == 0) && (objs2[this.EdgeIndexB2].N2twBMRT5fN == 1))
                            {
                                objE.igswBi4YAWX(objs1[this.EdgeIndexA]);
                                objE.U8twBFrEApr = objs1;
                                objE.bGJwBqxptFD = count;
                                pairB.igswBi4YAWX(objs2[this.EdgeIndexB2]);
                                pairB.U8twBFrEApr = objs2;
                                pairB.bGJwBqxptFD = num7;
                                objE.AD8wB5Ux43g = pairB.AD8wB5Ux43g;
                            }
                            else if ((objs1[this.EdgeIndexA].N2twBMRT5fN == 0) && (objs2[this.EdgeIndexB2].N2twBMRT5fN == 0))
                            {
                                if (objs1[this.EdgeIndexA].QeCwBypoucS == 1)
                                {
                                    pairB.igswBi4YAWX(objs1[this.EdgeIndexA]);
                                    pairB.U8twBFrEApr = objs1;
                                    pairB.bGJwBqxptFD = count;
                                    objE.igswBi4YAWX(objs2[this.EdgeIndexB2]);
                                    objE.U8twBFrEApr = objs2;
                                    objE.bGJwBqxptFD = num7;
                                }
                                else if (objs2[this.EdgeIndexB2].QeCwBypoucS == 1)
                                {
                                    objE.igswBi4YAWX(objs1[this.EdgeIndexA]);
                                    objE.U8twBFrEApr = objs1;
                                    objE.bGJwBqxptFD = count;
                                    pairB.igswBi4YAWX(objs2[this.EdgeIndexB2]);
                                    pairB.U8twBFrEApr = objs2;
                                    pairB.bGJwBqxptFD = num7;
                                }
                                else
                                {
                                    pairB.igswBi4YAWX(objs1[this.EdgeIndexA]);
                                    pairB.U8twBFrEApr = objs1;
                                    pairB.bGJwBqxptFD = count;
                                    objE.igswBi4YAWX(objs2[this.EdgeIndexB2]);
                                    objE.U8twBFrEApr = objs2;
                                    objE.bGJwBqxptFD = num7;
                                }
                                // A QeCwBypoucS value of 1 on the chosen start node is raised to 2
                                // so that later steps can tell a shared start apart.
                                if (pairB.QeCwBypoucS == 1)
                                {
                                    pairB.QeCwBypoucS = 2;
                                }
                                // This makes both nodes refer to one AD8wB5Ux43g instead of two
                                // equal copies. The direction depends on xsjwB8bqKep of the
                                // partner.
                                if (objE.xsjwB8bqKep)
                                {
                                    pairB.AD8wB5Ux43g = objE.AD8wB5Ux43g;
                                }
                                else
                                {
                                    objE.AD8wB5Ux43g = pairB.AD8wB5Ux43g;
                                }
                            }
                            else if ((objs1[this.EdgeIndexA].N2twBMRT5fN == 1) && (objs2[this.EdgeIndexB2].N2twBMRT5fN == 1))
                            {
                                pairB.igswBi4YAWX(objs1[this.EdgeIndexA]);
                                pairB.U8twBFrEApr = objs1;
                                pairB.bGJwBqxptFD = count;
                                objE.igswBi4YAWX(objs2[this.EdgeIndexB2]);
                                objE.U8twBFrEApr = objs2;
                                objE.bGJwBqxptFD = num7;
                            }
                        }
                        else if (objs1[this.EdgeIndexA].hgdwBHtn1U6 > objs2[this.EdgeIndexB2].hgdwBHtn1U6)
                        {
                            pairB.igswBi4YAWX(objs1[this.EdgeIndexA]);
                            pairB.U8twBFrEApr = objs1;
                            pairB.bGJwBqxptFD = count;
                            objE.igswBi4YAWX(objs2[this.EdgeIndexB2]);
                            objE.U8twBFrEApr = objs2;
                            objE.bGJwBqxptFD = num7;
                        }
                        else if (objs1[this.EdgeIndexA].hgdwBHtn1U6 < objs2[this.EdgeIndexB2].hgdwBHtn1U6)
                        {
                            pairB.igswBi4YAWX(objs2[this.EdgeIndexB2]);
                            pairB.U8twBFrEApr = objs2;
                            pairB.bGJwBqxptFD = num7;
                            objE.igswBi4YAWX(objs1[this.EdgeIndexA]);
                            objE.U8twBFrEApr = objs1;
                            objE.bGJwBqxptFD = count;
                        }
                        // The end side mirrors the start side. Equal end points are resolved by
                        // the flags, and otherwise the earlier end is kept.
                        if (objs1[this.EdgeIndexA + 1].AD8wB5Ux43g.rationalPoint.Equal(objs2[this.EdgeIndexB2 + 1].AD8wB5Ux43g.rationalPoint))
                        {
                            if ((objs1[this.EdgeIndexA + 1].N2twBMRT5fN == 1) && (objs2[this.EdgeIndexB2 + 1].N2twBMRT5fN == 0))
                            {
                                objD.igswBi4YAWX(objs1[this.EdgeIndexA + 1]);
                                objD.U8twBFrEApr = objs1;
                                objD.bGJwBqxptFD = count;
                                objF.igswBi4YAWX(objs2[this.EdgeIndexB2 + 1]);
                                objF.U8twBFrEApr = objs2;
                                objF.bGJwBqxptFD = num7;
                                objF.AD8wB5Ux43g = objD.AD8wB5Ux43g;
                            }
                            else if ((objs1[this.EdgeIndexA + 1].N2twBMRT5fN == 0) && (objs2[this.EdgeIndexB2 + 1].N2twBMRT5fN == 1))
                            {
                                objF.igswBi4YAWX(objs1[this.EdgeIndexA + 1]);
                                objF.U8twBFrEApr = objs1;
                                objF.bGJwBqxptFD = count;
                                objD.igswBi4YAWX(objs2[this.EdgeIndexB2 + 1]);
                                objD.U8twBFrEApr = objs2;
                                objD.bGJwBqxptFD = num7;
                                objF.AD8wB5Ux43g = objD.AD8wB5Ux43g;
                            }
                            else if ((objs1[this.EdgeIndexA + 1].N2twBMRT5fN == 0) && (objs2[this.EdgeIndexB2 + 1].N2twBMRT5fN == 0))
                            {
                                if (objs1[this.EdgeIndexA + 1].QeCwBypoucS == 1)
                                {
                                    objD.igswBi4YAWX(objs1[this.EdgeIndexA + 1]);
                                    objD.U8twBFrEApr = objs1;
                                    objD.bGJwBqxptFD = count;
                                    objF.igswBi4YAWX(objs2[this.EdgeIndexB2 + 1]);
                                    objF.U8twBFrEApr = objs2;
                                    objF.bGJwBqxptFD = num7;
                                }
                                else if (objs2[this.EdgeIndexB2 + 1].QeCwBypoucS == 1)
                                {
                                    objF.igswBi4YAWX(objs1[this.EdgeIndexA + 1]);
                                    objF.U8twBFrEApr = objs1;
                                    objF.bGJwBqxptFD = count;
                                    objD.igswBi4YAWX(objs2[this.EdgeIndexB2 + 1]);
                                    objD.U8twBFrEApr = objs2;
                                    objD.bGJwBqxptFD = num7;
                                }
                                else
                                {
                                    objD.igswBi4YAWX(objs1[this.EdgeIndexA + 1]);
                                    objD.U8twBFrEApr = objs1;
                                    objD.bGJwBqxptFD = count;
                                    objF.igswBi4YAWX(objs2[this.EdgeIndexB2 + 1]);
                                    objF.U8twBFrEApr = objs2;
                                    objF.bGJwBqxptFD = num7;
                                }
                                if (objD.QeCwBypoucS == 1)
                                {
                                    objD.QeCwBypoucS = 2;
                                }
                                if (objF.xsjwB8bqKep)
                                {
                                    objD.AD8wB5Ux43g = objF.AD8wB5Ux43g;
                                }
                                else
                                {
                                    objF.AD8wB5Ux43g = objD.AD8wB5Ux43g;
                                }
                            }
                            else if ((objs1[this.EdgeIndexA + 1].N2twBMRT5fN == 1) && (objs2[this.EdgeIndexB2 + 1].N2twBMRT5fN == 1))
                            {
                                objD.igswBi4YAWX(objs1[this.EdgeIndexA + 1]);
                                objD.U8twBFrEApr = objs1;
                                objD.bGJwBqxptFD = count;
                                objF.igswBi4YAWX(objs2[this.EdgeIndexB2 + 1]);
                                objF.U8twBFrEApr = objs2;
                                objF.bGJwBqxptFD = num7;
                            }
                        }
                        else if (objs1[this.EdgeIndexA + 1].hgdwBHtn1U6 < objs2[this.EdgeIndexB2 + 1].hgdwBHtn1U6)
                        {
                            objD.igswBi4YAWX(objs1[this.EdgeIndexA + 1]);
                            objD.U8twBFrEApr = objs1;
                            objD.bGJwBqxptFD = count;
                            objF.igswBi4YAWX(objs2[this.EdgeIndexB2 + 1]);
                            objF.U8twBFrEApr = objs2;
                            objF.bGJwBqxptFD = num7;
                        }
                        else if (objs1[this.EdgeIndexA + 1].hgdwBHtn1U6 > objs2[this.EdgeIndexB2 + 1].hgdwBHtn1U6)
                        {
                            objD.igswBi4YAWX(objs2[this.EdgeIndexB2 + 1]);
                            objD.U8twBFrEApr = objs2;
                            objD.bGJwBqxptFD = num7;
                            objF.igswBi4YAWX(objs1[this.EdgeIndexA + 1]);
                            objF.U8twBFrEApr = objs1;
                            objF.bGJwBqxptFD = count;
                        }
                        // Both points are written on every attempt. When no overlap is found they
                        // still hold the start and end of the last pair tried.
                        this.lastPointA = pairB.AD8wB5Ux43g.rationalPoint;
                        this.lastPointB = objD.AD8wB5Ux43g.rationalPoint;
                        // The overlap is real only if the start lies strictly before the end. 4 <
                        // 6 passes, while [2,3] against [4,9] gives a start of 4 and an end of 3,
                        // which fails. Touching stretches with start equal to end also fail.
                        if (pairB.hgdwBHtn1U6 < objD.hgdwBHtn1U6)
                        {
                            this.IsEnabled = true;
                            break;
                        }
                        // Only the second list advances inside this loop. Each stretch of the
                        // first list is tested against every stretch of the second before the
                        // first list moves on.
                        this.EdgeIndexB2 += 2;
                    }
                    // The first overlap found ends both loops, so later overlapping stretches are
                    // never recorded.
                    if (this.IsEnabled)
                    {
                        break;
                    }
                    this.EdgeIndexA += 2;
                }
            }
            // AllowPassThrough is set only when the crossing lists were built and scanned, whether
            // or not an overlap was found.
            this.AllowPassThrough = true;
            return true;
        }
    }
}
