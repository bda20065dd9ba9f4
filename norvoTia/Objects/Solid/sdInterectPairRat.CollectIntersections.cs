/*
 * Walks the boundary edges of one face against a hit line and appends ContourNode entries for
 * every place the line meets them to InstL0Store, which is sorted once the walk ends. Each edge's
 * two endpoints get a side label relative to the line, taken from the cached VertexLabels of the
 * face across fLref when present, otherwise from a floating-point test refined with exact
 * rationals. An edge crossed strictly inside yields a new vertex. An edge starting on the line is
 * judged by how the face's neighbouring edges at that vertex enclose the line direction, via
 * SplitEnclosingArea or the angle-sorted rays from BuildAngularSegments, AlignStartPoint and
 * FindEnclosingSide. An edge lying on the line yields nodes for both endpoints.
 */
namespace norvoTia.Objects.Solid
{
    using norvoTia.External;
    using norvoTia.Objects;
    using norvoTia.sdGeometry;
    using norvoTia.Time;
    using Mathematics.RationalNumbers;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;

    public partial class sdInterectPairRat
    {
        /// <summary>
        /// Besides filling InstL0Store, sets Intersect on touched vertices, lists on-line start
        /// vertices in NeedSplitVtxs and adds new crossing vertices to IntersectVertices. Matrix
        /// maps face points into the cutting line's frame, and is applied only when IsDegenerate is
        /// false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CollectIntersections(sd3dFace face, sd3dFace facex, List<IntersectionEvents.ContourNode> InstL0Store, 
            Point3DRat[] NeedSplitLineEx, ref int NeedSplitIdx, sdMatrixRat Matrix, List<sd3dVertex> NeedSplitVtxs, 
            Hashtable TempAreaDic, Line2DRat HitLine, sd3dEdgePointer fLref)
        {
            int FindCount = face.EdgePointers2.Count;
            // The loop bound is taken from the filtered list, so only the edges returned by
            // FilterUniqueEdges are visited.
            List<sd3dEdgePointer> FindItems = face.FilterUniqueEdges(face.EdgePointers2);
            FindCount = FindItems.Count;
            Point3DRat midCut = new Point3DRat((Rational)0, (Rational)0, (Rational)0);
            Point3DRat TempDir = new Point3DRat((Rational)0, (Rational)0, (Rational)0);
            Rational TempDir2_x = (Rational)0;
            Rational TempDir2_y = (Rational)0;
            Line2D HitLine2D = null;
            double TempDir2D_x = 0d;
            double TempDir2D_y = 0d;
            bool isFirstPair = true;
            // otherFace is the face on the other side of fLref; its FaceStates entry, when
            // present, supplies precomputed side labels that override the geometric test below.
            sd3dFace otherFace = fLref.get_other_face_in_pointer(face);
            Rational rt_OneSideHIT1 = (Rational)(-1);
            Rational rt_OneSideHIT2 = (Rational)(-1);
            for (int i = 0; i < FindCount; i++)
            {
                try
                {
                    // Edges the analyzer declines to pair with fLref are skipped before any
                    // geometry is computed for them.
                    if (!this.Analyzer.TryAddPair(fLref, FindItems[i]))
                    {
                        continue;
                    }

                    // Direction values are derived once, on the first accepted edge, and reused
                    // for all later edges: TempDir follows the split line, TempDir2 and TempDir2D
                    // follow HitLine in exact and double precision.
                    if (isFirstPair)
                    {
                        isFirstPair = false;
                        midCut = new Point3DRat((Rational)0, (Rational)0, (Rational)0);
                        TempDir = sdMath.Vector(NeedSplitLineEx[1], NeedSplitLineEx[0]);
                        TempDir2_x = HitLine.EndPoint.x - HitLine.StartPoint.x;
                        TempDir2_y = HitLine.EndPoint.y - HitLine.StartPoint.y;
                        HitLine2D = new Line2D(HitLine.StartPoint.To2D, HitLine.EndPoint.To2D);
                        TempDir2D_x = HitLine2D.EndPoint.x - HitLine2D.StartPoint.x;
                        TempDir2D_y = HitLine2D.EndPoint.y - HitLine2D.StartPoint.y;
                    }

                    sd3dEdge tmpE = FindItems[i].GetEdge();
                    sd3dVertex FoundEndV0;
                    sd3dVertex FoundEndV1;
                    // Orient the edge by its pointer so that FoundEndV0 is its start and
                    // FoundEndV1 its end in this face's traversal.
                    if (FindItems[i].Direction)
                    {
                        FoundEndV0 = tmpE.Vertices[0];
                        FoundEndV1 = tmpE.Vertices[1];
                    }
                    else
                    {
                        FoundEndV0 = tmpE.Vertices[1];
                        FoundEndV1 = tmpE.Vertices[0];
                    }

                    Point3DRat FoundEndEx0 = FoundEndV0.rationalPoint;
                    Point3DRat FoundEndEx1 = FoundEndV1.rationalPoint;
                    bool IsSameLinearEx = false;

                    int posInt;
                    // A cached label for the vertex on otherFace wins over recomputing its side,
                    // so both faces agree on vertices they share.
                    if (FaceStates.ContainsKey(otherFace) && FaceStates[otherFace].VertexLabels.ContainsKey(FoundEndV0))
                        posInt = FaceStates[otherFace].VertexLabels[FoundEndV0];
                    else
                    {
                        bool isOnLine = false;
                        posInt = HitLine2D.PositionOnLine(FoundEndEx0.To2D, TempDir2D_x, TempDir2D_y, out isOnLine);

                        // The cheap double test decides clear cases; when it reports the point on
                        // the line, the exact rational test decides the label instead.
                        if (isOnLine)
                        {
                            posInt = HitLine.PositionOnLine(FoundEndEx0.To2DRat, TempDir2_x, TempDir2_y);
                        }
                    }

                    int posInt2;
                    if (FaceStates.ContainsKey(otherFace) && FaceStates[otherFace].VertexLabels.ContainsKey(FoundEndV1))
                        posInt2 = FaceStates[otherFace].VertexLabels[FoundEndV1];
                    else
                    {
                        bool isOnLine = false;
                        posInt2 = HitLine2D.PositionOnLine(FoundEndEx1.To2D, TempDir2D_x, TempDir2D_y, out isOnLine);

                        if (isOnLine)
                        {
                            posInt2 = HitLine.PositionOnLine(FoundEndEx1.To2DRat, TempDir2_x, TempDir2_y);
                        }
                    }

                    // Case table: labels (0,0) mean the whole edge lies on the line; (1,1) or
                    // (-1,-1) mean both ends on one side and the edge is skipped; (1,-1) computes
                    // a crossing; (0,±1) falls through to the on-line start vertex branch.
                    if (posInt == 0 && posInt2 == 0)
                    {
                        IsSameLinearEx = true;
                    }
                    else
                    {
                        if (posInt * posInt2 > 0 && posInt != 0)
                        {
                            continue;
                        }
                        
                        // IsSameLinearEx is false here, so an edge whose end alone touches the
                        // line is dropped; a vertex on the line is handled only when it is the
                        // start vertex of some edge.
                        if (posInt2 == 0 && !IsSameLinearEx)
                        {
                            continue;
                        }

                        // Reaching here with posInt nonzero means the labels have opposite signs;
                        // rt_OneSideHIT2 receives the crossing parameter along the edge that is
                        // tested further down.
                        if (posInt != 0)
                        {
                            midCut = norvoTia.External.sdMathX.LineIntersection2DEx(ref NeedSplitLineEx[0], ref NeedSplitLineEx[1], ref FoundEndEx0, ref FoundEndEx1, out rt_OneSideHIT1, out rt_OneSideHIT2, ref TempDir2_x, ref TempDir2_y);
                        }
                    }

                    // Start vertex on the line, end vertex off it: whether this is a real crossing
                    // depends on the other edges of the face meeting at FoundEndV0.
                    if (posInt == 0 && !IsSameLinearEx)
                    {
                        Point3DRat tmpv1 = TempDir.InverseVec();
                        sd3dEdgePointer outC = null;
                        List<sd3dVertex> brokenBack = face.FindNeighborVertices(FoundEndV0, tmpE, ref outC);
                        // Exactly one neighbour: the vertex joins just two edges, the current one
                        // and the edge to A.
                        if (brokenBack.Count == 1)
                        {
                            sd3dVertex A = brokenBack[0];
                            int posinChk = HitLine.PositionOnLine(A.rationalPoint.To2DRat);
                            // If A also lies on the line, no node is added for this vertex from
                            // this edge.
                            if (posinChk == 0)
                            {
                                continue;
                            }

                            Rational tmp_d1IPos;
                            // The position along the cutting line is taken after transforming the
                            // point into the line's frame, or directly in 2D when the pair is
                            // degenerate.
                            if (!this.IsDegenerate)
                            {
                                Point3DRat Cpt = FoundEndEx0;
                                Matrix.TransFormPts(ref Cpt);
                                tmp_d1IPos = this.cuttingLine.GetIposNonNormalize(Cpt);
                            }
                            else
                            {
                                tmp_d1IPos = this.cuttingLine.GetIpos2DNonNormalize(FoundEndEx0);
                            }

                            // The vertex is listed once in NeedSplitVtxs, even when no node is
                            // added for it below.
                            if (!NeedSplitVtxs.Contains(FoundEndV0))
                            {
                                NeedSplitVtxs.Add(FoundEndV0);
                            }

                            Point3DRat tmpvC = sdMath.Vector(A.rationalPoint, FoundEndEx0);
                            Point3DRat tmpvD = sdMath.Vector(FoundEndV1.rationalPoint, FoundEndEx0);
                            // Opposite edge vectors mean the boundary runs straight through the
                            // vertex, so it is stored once as a crossing without the enclosure
                            // test.
                            if (tmpvC.EqualVec(tmpvD.InverseVec()))
                            {
                                InstL0Store.Add(new IntersectionEvents.ContourNode(face, facex, FindItems[i], FoundEndV0, 0, true, 0, 0, tmp_d1IPos,
                                    tmp_d1IPos, null));
                                FoundEndV0.Intersect = true;
                                continue;
                            }

                            // The corner at the vertex is tested against the line direction and
                            // its inverse; each result of 1 adds a node, so one vertex can be
                            // stored twice. Both results 2 skip the vertex, and other results add
                            // nothing.
                            int outAreaFlag1 = SplitEnclosingArea(tmpvC, tmpvD, TempDir);
                            int outAreaFlag2 = SplitEnclosingArea(tmpvC, tmpvD, tmpv1);

                            if (outAreaFlag1 == 2 && outAreaFlag2 == 2)
                            {
                                continue;
                            }

                            if (outAreaFlag1 == 1)
                            {
                                InstL0Store.Add(new IntersectionEvents.ContourNode(face, facex, FindItems[i], FoundEndV0, 0, true, 0, 0, tmp_d1IPos,
                                    tmp_d1IPos, null));
                                FoundEndV0.Intersect = true;
                            }

                            if (outAreaFlag2 == 1)
                            {
                                InstL0Store.Add(new IntersectionEvents.ContourNode(face, facex, FindItems[i], FoundEndV0, 0, true, 0, 0, tmp_d1IPos,
                                    tmp_d1IPos, null));
                                FoundEndV0.Intersect = true;
                            }
                        }
                        else
                        {
                            // Several neighbours: if any of them lies on the line, the vertex is
                            // skipped entirely.
                            bool isSame = false;
                            for(int j = 0; j < brokenBack.Count; j++)
                            {
                                int posinChk = HitLine.PositionOnLine(brokenBack[j].rationalPoint.To2DRat);
                                if (posinChk == 0)
                                {
                                    isSame = true;
                                    break;
                                }
                            }

                            if (isSame) continue;

                            Rational tmp_d1IPos = this.cuttingLine.GetIpos2DNonNormalize(FoundEndEx0);

                            // FoundEndV1 is appended so the current edge is one of the rays around
                            // FoundEndV0. With no neighbours this leaves a single ray,
                            // BuildAngularSegments returns it unsorted, FindEnclosingSide returns
                            // 0 for both directions, and no node is added.
                            brokenBack.Add(FoundEndV1);
                            Point3DRatList tmpPs = new Point3DRatList();
                            for(int j = 0; j < brokenBack.Count; j++)
                            {
                                tmpPs.Add(brokenBack[j].rationalPoint);
                            }

                            List<AngleSortedPoint> Costs = this.BuildAngularSegments(tmpPs, FoundEndEx0, brokenBack, Matrix, face);
                            int outAreaFlag1 = FindEnclosingSide(Costs, TempDir);
                            int outAreaFlag2 = FindEnclosingSide(Costs, tmpv1);
                            if (outAreaFlag1 == 2 && outAreaFlag2 == 2)
                            {
                                continue;
                            }

                            if (outAreaFlag1 == 1)
                            {
                                InstL0Store.Add(new IntersectionEvents.ContourNode(face, facex, FindItems[i], FoundEndV0, 0, true, 0, 0, tmp_d1IPos,
                                    tmp_d1IPos, null));
                                FoundEndV0.Intersect = true;
                            }

                            if (outAreaFlag2 == 1)
                            {
                                InstL0Store.Add(new IntersectionEvents.ContourNode(face, facex, FindItems[i], FoundEndV0, 0, true, 0, 0, tmp_d1IPos,
                                    tmp_d1IPos, null));
                                FoundEndV0.Intersect = true;
                            }
                        }
                    }
                    else if (rt_OneSideHIT2 > (Rational)0 && rt_OneSideHIT2 < (Rational)1 && !IsSameLinearEx)
                    {
                        //有相互割交線的情況
                        Rational rt_d1IPos = this.cuttingLine.GetIpos2DNonNormalize(midCut);
                        // Reached only with the start endpoint off the line, so midCut and
                        // rt_OneSideHIT2 come from this iteration's intersection call. The strict
                        // bounds 0 < t < 1 leave hits at the endpoints to the vertex branches.
                        sd3dVertex useVF0_NEW = new sd3dVertex(midCut, null);
                        this.IntersectVertices.Add(useVF0_NEW);
                        InstL0Store.Add(new IntersectionEvents.ContourNode(face, facex, FindItems[i], useVF0_NEW, 1, false, 0, 0, rt_d1IPos,
                            rt_d1IPos, null));
                    }
                    else if (IsSameLinearEx)
                    {
                        //共線的情況
                        TimeGetTimeObj timeObj = new TimeGetTimeObj();
                        timeObj.GetBeginTime();
                        norvoTia.sdGeometry.Point2DRat Dr = TempDir.To2DRat;               
                        norvoTia.sdGeometry.Point2DRat DrI = Dr.Inverse();
                        norvoTia.sdGeometry.Point2DRat D0;
                        norvoTia.sdGeometry.Point2DRat D1;               
                        Rational rt_2D_0;
                        Rational rt_2D_1;
                        Point3DRat OtherPt = new Point3DRat((Rational)0, (Rational)0, (Rational)0);

                        // Both endpoints' positions along the cutting line are computed up front;
                        // they become the paired positions of the two segment nodes below.
                        rt_2D_0 = this.cuttingLine.GetIpos2DNonNormalize(FoundEndEx0);
                        rt_2D_1 = this.cuttingLine.GetIpos2DNonNormalize(FoundEndEx1);
                        int Isflag1;
                        int Isflag2;
                        Point2DRat tmp0 = sdMath.Vector2D(FoundEndEx0, FoundEndEx1);
                        sd3dEdgePointer outOind = null;
                        sd3dVertex fromVtx;

                        // If the neighbour lookup returns the start vertex itself, the rest of
                        // this edge is skipped, including its segment nodes.
                        fromVtx = face.FindNeighborVertex(FoundEndV0, tmpE, ref outOind);
                        if (fromVtx != null)
                        {
                            OtherPt = fromVtx.rationalPoint;
                        }

                        if (fromVtx == FoundEndV0)
                        {
                            continue;
                        }
                        
                        // Flags default to 1. When no neighbour is found and at most two
                        // neighbours exist, no test runs, and the start-vertex node is still
                        // added.
                        Isflag1 = 1;
                        Isflag2 = 1;

                        List<sd3dVertex> brokenBack = face.FindNeighborVertices(FoundEndV0, tmpE, ref outOind);
                        // More than two neighbours: angle-sort the rays around FoundEndV0, with
                        // FoundEndV1 appended as the current edge's ray, and test both line
                        // directions.
                        if (brokenBack.Count > 2)
                        {
                            brokenBack.Add(FoundEndV1);
                            Point3DRatList tmpPs = new Point3DRatList();
                            for (int j = 0; j < brokenBack.Count; j++)
                            {
                                tmpPs.Add(brokenBack[j].rationalPoint);
                            }

                            List<AngleSortedPoint> Costs = this.BuildAngularSegments(tmpPs, FoundEndEx0, brokenBack, Matrix, face);
                            Isflag1 = FindEnclosingSide(Costs, TempDir);
                            Isflag2 = FindEnclosingSide(Costs, TempDir.InverseVec());

                        }
                        else if (fromVtx != null)
                        {
                            // Single-neighbour case: D0 points from the start vertex to its
                            // neighbour and D1 is the inverted edge vector, giving the two sides
                            // of the corner at FoundEndV0.
                            D0 = new Point2DRat(OtherPt.x - FoundEndEx0.x, OtherPt.y - FoundEndEx0.y);
                            D1 = tmp0.Inverse();
                            Isflag1 = SplitEnclosingAreaFastEx(D0, D1, Dr);
                            Isflag2 = SplitEnclosingAreaFastEx(D0, D1, DrI);
                        }

                        // Without an edge pointer from the neighbour lookup, the boundary node
                        // refers to the current edge.
                        if (outOind == null)
                        {
                            outOind = FindItems[i];
                        }

                        // The start vertex is stored as a boundary node when either line direction
                        // falls inside the corner there.
                        if (Isflag1 == 1 || Isflag2 == 1)
                        {
                            InstL0Store.Add(new IntersectionEvents.ContourNode(face, facex, outOind, FoundEndV0, 0, true, 0, 0, rt_2D_0,
                                 rt_2D_0, null));
                        }
                        // Two segment nodes describe the overlap. Their positions are swapped, so
                        // each node carries its own position first and the other endpoint's
                        // second; for example, rt_2D_0 = 2 and rt_2D_1 = 5 give (2,5) and (5,2).
                        InstL0Store.Add(new IntersectionEvents.ContourNode(face, facex, FindItems[i], FoundEndV0, 1, true, 1,
                            0, rt_2D_0, rt_2D_1, null));
                        InstL0Store.Add(new IntersectionEvents.ContourNode(face, facex, FindItems[i], FoundEndV1, 1, true, 1,
                            0, rt_2D_1, rt_2D_0, null));

                        sd3dEdgePointer outOind2 = null;

                        // Same treatment for the end vertex. A continue here only drops
                        // FoundEndV1's boundary node, since the segment nodes are already stored.
                        fromVtx = face.FindNeighborVertex(FoundEndV1, tmpE, ref outOind2);
                        if (fromVtx != null)
                        {
                            OtherPt = fromVtx.rationalPoint;
                        }

                        if (fromVtx == FoundEndV1)
                        {
                            continue;
                        }

                        Isflag1 = 1;
                        Isflag2 = 1;
                        List<sd3dVertex> brokenBack2 = face.FindNeighborVertices(FoundEndV1, tmpE, ref outOind);
                        if (brokenBack2.Count > 2)
                        {
                            // FoundEndV0 goes first, so the current edge is among the rays
                            // angle-sorted around FoundEndV1.
                            brokenBack2.Insert(0, FoundEndV0);
                            Point3DRatList tmpPs = new Point3DRatList();
                            for (int j = 0; j < brokenBack2.Count; j++)
                            {
                                tmpPs.Add(brokenBack2[j].rationalPoint);
                            }

                            List<AngleSortedPoint> Costs = this.BuildAngularSegments(tmpPs, FoundEndEx1, brokenBack2, Matrix, face);
                            Isflag1 = FindEnclosingSide(Costs, TempDir);
                            Isflag2 = FindEnclosingSide(Costs, TempDir.InverseVec());
                        }
                        else if (fromVtx != null)
                        {
                            // Mirror of the start case: D0 is the edge vector and D1 points from
                            // the neighbour toward FoundEndV1.
                            D0 = tmp0;
                            D1 = sdMath.Vector2D(OtherPt, FoundEndEx1);
                            Isflag1 = SplitEnclosingAreaFastEx(D0, D1, Dr);
                            Isflag2 = SplitEnclosingAreaFastEx(D0, D1, DrI);
                        }

                        if (outOind2 == null)
                        {
                            outOind2 = FindItems[i];
                        }

                        if (Isflag1 == 1 || Isflag2 == 1)
                        {
                            InstL0Store.Add(new IntersectionEvents.ContourNode(face, facex, outOind2, FoundEndV1, 0, true, 0, 0, rt_2D_1,
                                 rt_2D_1, null));
                        }
                        timeObj.GetEndTime();
                    }
                }
                catch (Exception)
                {
                }
            }

            // Sorting covers the whole list, including entries that were in InstL0Store before
            // this call.
            SortNodesByPositionAndOffset(InstL0Store);
        }

        /// <summary>
        /// Finds the triangle of F0 holding the edge of the first sorted ray, takes that triangle's
        /// third vertex as an inside reference, and moves the first ray to the end when the
        /// reference lies on side 1 of the line through that ray's direction.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void AlignStartPoint(List<AngleSortedPoint> items, sd3dFace F0, sdMatrixRat Matrix)
        {
            Point3DRat tmpD = new Point3DRat((Rational)0, (Rational)0, (Rational)0);
            // Stops at the first triangle containing the edge. If none matches, tmpD stays at the
            // origin and the direction below runs from bb toward it.
            for (int i = 0; i < F0.Triangles.Count; i++)
            {
                bool isFind = false;
                int RlIdxCount = F0.Triangles[i].RealIndex.Length;
                for (int j = 0; j < RlIdxCount; j++)
                {
                    Point3DRat testPt0 = F0.OwnerSolid.Vertices[F0.Triangles[i].RealIndex[j]].rationalPoint;
                    Point3DRat testPt1 = F0.OwnerSolid.Vertices[F0.Triangles[i].RealIndex[(j + 1) % RlIdxCount]].rationalPoint;
                    // The edge matches in either orientation, since triangle winding may run
                    // opposite to the ray's stored point order.
                    if ((items[0].Points[0].Equal(testPt0) && items[0].Points[1].Equal(testPt1)) ||
                        (items[0].Points[1].Equal(testPt0) && items[0].Points[0].Equal(testPt1)))
                    {
                        // Takes the vertex after the edge's end; for a triangle with j = 2, the
                        // edge is (2,0) and the reference is index 1.
                        tmpD = F0.OwnerSolid.Vertices[F0.Triangles[i].RealIndex[(j + 1 + 1) % RlIdxCount]].rationalPoint;
                        // When an index repeats the edge's end point, the next one is taken
                        // instead.
                        if (tmpD.Equal(F0.OwnerSolid.Vertices[F0.Triangles[i].RealIndex[(j + 1) % RlIdxCount]].rationalPoint))
                        {
                            tmpD = F0.OwnerSolid.Vertices[F0.Triangles[i].RealIndex[(j + 1 + 2) % RlIdxCount]].rationalPoint;
                        }
                        isFind = true;
                        break;
                    }
                }

                if (isFind)
                {
                    break;
                }
            }
            // Both points are moved into the cutting line's frame, unless the pair is degenerate,
            // so the direction is measured in the same frame as the ray origins.
            if (!this.IsDegenerate)
            {
                Matrix.TransFormPts(ref tmpD);
            }
            Point3DRat bb = items[0].Points[0];
            if (!this.IsDegenerate)
            {
                Matrix.TransFormPts(ref bb);
            }
            Point3DRat insideDirection = tmpD - bb;
            insideDirection.Normalize();
            Line2DRat line = new Line2DRat(new Point2DRat((Rational)0, (Rational)0), items[0].Origin.To2DRat);
            // Side test of the inside direction against the line from the origin along the first
            // ray's direction.
            int interVl = line.PositionOnLine(insideDirection.To2DRat);
            // Rotates rather than re-sorts: [a, b, c] becomes [b, c, a], keeping angular order but
            // changing which ray starts the pairs.
            if (interVl == 1)
            {
                AngleSortedPoint outBak = items[0];
                items.RemoveAt(0);
                items.Add(outBak);
            }
        }

        /// <summary>
        /// Scans consecutive ray pairs (0,1), (2,3) and so on, and returns the first nonzero
        /// SplitEnclosingArea result for outDir, or 0 when none is nonzero.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int FindEnclosingSide(List<AngleSortedPoint> Costs, Point3DRat outDir)
        {
            // An unpaired last entry is ignored; with five rays only (0,1) and (2,3) are tested,
            // and with one ray the result is 0.
            for (int j = 0; j < Costs.Count; j += 2)
            {
                if (j + 1 < Costs.Count)
                {
                    int outAreaFlag = SplitEnclosingArea(Costs[j].Origin, Costs[j + 1].Origin, outDir);
                    if (outAreaFlag != 0)
                    {
                        return outAreaFlag;
                    }
                }
            }

            return 0; 
        }

        /// <summary>
        /// Builds one AngleSortedPoint per point in tmpPs, holding the vector between that point
        /// and the centre Cvt. Sorting, angles, endpoint data and alignment happen only when there
        /// are more than two rays.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<AngleSortedPoint> BuildAngularSegments(Point3DRatList tmpPs, Point3DRat Cvt, List<sd3dVertex> brokenBack, sdMatrixRat Matrix, sd3dFace currentFace)
        {
            // Only the centre is transformed, unless the pair is degenerate. The caller's Cvt is
            // still used untransformed as the stored endpoint below.
            Point3DRat CvtEx = Cvt;
            if (!this.IsDegenerate)
            {
                Matrix.TransFormPts(ref CvtEx);
            }
            List<AngleSortedPoint> Costs = new List<AngleSortedPoint>();
            Point3DRatList vAr = new Point3DRatList();
            for (int ci = 0; ci < tmpPs.Count; ci++)
            {
                vAr.Add(sdMath.Vector(tmpPs[ci], CvtEx));
            }

            for (int j = 0; j < vAr.Count; j++)
            {
                AngleSortedPoint costItem = new AngleSortedPoint();
                costItem.Origin = vAr[j];
                Costs.Add(costItem);
            }

            // With two rays or fewer the list keeps input order and has no Points or Offset set,
            // so AlignStartPoint, which reads Points, is not called.
            if (Costs.Count > 2)
            {
                for (int i = 0; i < Costs.Count; i++)
                {
                    Costs[i].Origin.Normalize();
                    Costs[i].Offset = sdMath.FindAngle(Costs[i].Origin.To3D);
                }
                // Each ray stores the centre and its neighbour point, as an edge AlignStartPoint
                // can look up in the face's triangles; callers build tmpPs from brokenBack, so the
                // counts match.
                for (int k = 0; k < brokenBack.Count; k++)
                {
                    Costs[k].Points.Add(Cvt);
                    Costs[k].Points.Add(brokenBack[k].rationalPoint);
                }
                AngleSortedPoint tmpBak = new AngleSortedPoint();
                // Bubble sort on Offset, ascending. The strict comparison keeps rays with equal
                // angles in their input order.
                for (int i = 1; i < vAr.Count; i++)
                {
                    for (int j = 0; j < vAr.Count - 1; j++)
                    {
                        if (Costs[j].Offset > Costs[j + 1].Offset)
                        {
                            tmpBak = Costs[j];
                            Costs[j] = Costs[j + 1];
                            Costs[j + 1] = tmpBak;
                        }
                    }
                }

                // The first ray in angular order is aligned before pairing, because
                // FindEnclosingSide pairs rays from index 0.
                AlignStartPoint(Costs, currentFace, Matrix);
            }
            return Costs;
        }
    }
}
