/*
 * Keeps a solid face's geometry consistent. It sets the face plane, tests which side of the plane
 * a point lies on, computes the face area, pairs edge pointers, moves the face with a rollback
 * when faces self-intersect, and builds triangles. The members share the face state in VertexList,
 * EdgePointers2, CandidateVertices, Triangles, Area2 and the bounds. Triangulate fills
 * CandidateVertices, which UpdateOutline and CopyGeometryTo later read. UpdateArea runs the
 * floating-point area first and falls back to the rational one. MoveFace changes vertices shared
 * with neighbouring faces, so it refreshes their planes and display data before the owner solid's
 * triangles and bounds.
 */
using System;
using System.Collections.Generic;
using norvoTia.sdGeometry;
using Mathematics.RationalNumbers;
using System.Security.Permissions;
using norvoTia.MeshIndex;


namespace norvoTia.Objects.Solid
{
    public partial class sd3dFace
    {

        #region Methods

        /// <summary>
        /// Sets the face plane. When Triangulate left exactly three candidate vertices, their exact
        /// rational points define it. Otherwise the enclose points of the current Plane2 go through
        /// R2WMatrix first and are then passed to SetPlane.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void UpdateOutline(sdGeometry.sdMatrixRat R2WMatrix)
        {
            if (CandidateVertices.Count == 3)
            {
                sdGeometry.Point3DRat[] enclosePoints = new Point3DRat[3];
                for (int i = 0; i < 3; ++i)
                {
                    enclosePoints[i] = CandidateVertices[i].rationalPoint;
                }
                SetPlane(enclosePoints);
            }
            else
            {
                sdGeometry.Point3DRat[] enclosePoints = new sdGeometry.Point3DRat[3];
                enclosePoints = Plane2.GetEnclosePoints();
                R2WMatrix.TransFormPts(enclosePoints);
                SetPlane(enclosePoints);
            }
        }

        /// <summary>
        /// Rebuilds each triangle of Triangles from the owner solid's vertices through RealIndex
        /// and takes its unit normal. It returns false at the first triangle whose normal is not
        /// Equal to CenterPoint within the 0.001 tolerance. A face with no triangles returns true.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool IsFace3dStillSameDir()
        {
            for (int i = 0; i < Triangles.Count; ++i)
            {
                sdGeometry.Point3DList points = new sdGeometry.Point3DList();
                for (int j = 0; j < 3; ++j)
                {
                    points.Add(OwnerSolid.Vertices[Triangles[i].RealIndex[j]].Point);
                }
                if (sdMath.TriangleUnitNormal(points.ToArray()).Equal(CenterPoint, 0.001) == false)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Check At point position--
        /// if = 0, then on the face's plane
        /// if &lt; 0, then lie below the plane
        /// if &gt; 0, then lie above the plane
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal int GetSideOf(Point3DRat at)
        {
            // The value comes from a plane equation that is not normalised, and only its sign is
            // used. Scaling the equation by a positive factor therefore leaves the result
            // unchanged, and the rational type lets the zero test be exact with no tolerance.
            Rational pos = Plane2.PointDistanceFromNonnormalizePlane(at);
            if (pos == 0) return 0;
            else if (pos < 0) return -1;
            else return 1;
        }

        /// <summary>
        /// Only the points held in Intersections are transformed; the vertices and the plane of
        /// this face are left as they are.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void TransformBy(sdGeometry.sdMatrixRat m)
        {
            Intersections.TransformPoints(m);
        }

        /// <summary>
        /// Uses only the first three entries of VertexList, so the face needs at least three
        /// vertices, or the List indexer throws.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal sdGeometry.Point3DRat ComputeNormal()
        {
            return norvoTia.sdGeometry.sdMath.NormalSolid(new sdGeometry.Point3DRat[] { VertexList[0].rationalPoint, VertexList[1].rationalPoint, VertexList[2].rationalPoint });
        }

        /// <summary>
        /// Walks the list in order and returns the first pointer that is still unvisited, starts
        /// where a ends (FirstVertex == a.SecondVertex), lies on a different edge and belongs to a
        /// face whose rational normal EqualVec matches a's. The match is marked visited, so
        /// repeated calls follow a chain of pointers without reusing any. Null means no pointer
        /// continues the chain.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static sd3dEdgePointer FindAdjacentPointer(sd3dEdgePointer a, List<sd3dEdgePointer> face3dedgelst, decimal error)
        {
            for (int i = 0; i < face3dedgelst.Count; ++i)
            {
                if (face3dedgelst[i].IsVisited == false)
                {
                    if (face3dedgelst[i].FirstVertex() == a.SecondVertex() && face3dedgelst[i].GetEdge() != a.GetEdge())
                    {
                        if (face3dedgelst[i].lf.GetRationalNormal().EqualVec(a.lf.GetRationalNormal()))
                        {
                            face3dedgelst[i].IsVisited = true;
                            return face3dedgelst[i];
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// A direction counts in either sense. For example, ptPos (1,0,0) matches an edge whose
        /// direction vector is (-1,0,0), because the inverted vector is tested too.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal bool ContainsEdgeDirection(sdGeometry.Point3DRat ptPos)
        {
            for (int i = 0; i < EdgePointers2.Count; ++i)
            {
                sdGeometry.Point3DRat vec = EdgePointers2[i].GetEdge().GetDirectionVector();
                if (ptPos.Equal(vec) || ptPos.Equal(vec.InverseVec()))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Gathers every edge pointer of the given faces and leaves in face3dedgelst only those
        /// with no partner. The output list is appended to, not cleared.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void CollectBoundaryEdges(List<sd3dFace> _face3dLst, List<sd3dEdgePointer> face3dedgelst)
        {
            List<sd3dEdgePointer> tmpEdgeList = new List<sd3dEdgePointer>();
            for (int i = 0; i < _face3dLst.Count; i++)
            {
                for (int j = 0; j < _face3dLst[i].EdgePointers2.Count; ++j)
                {
                    // Both flags are reset first, so marks left by an earlier pass or by
                    // FindAdjacentPointer cannot hide a pairing.
                    _face3dLst[i].EdgePointers2[j].IsVisited = false;
                    _face3dLst[i].EdgePointers2[j].IsPaired = false;
                    tmpEdgeList.Add(_face3dLst[i].EdgePointers2[j]);
                }
            }
            for (int i = 0; i < tmpEdgeList.Count; ++i)
            {
                if (!tmpEdgeList[i].IsVisited)
                {
                    for (int j = i + 1; j < tmpEdgeList.Count; ++j)
                    {
                        if (!tmpEdgeList[j].IsVisited)
                        {
                            // Two pointers pair when they lie on the same edge with opposite
                            // get_dir, as when two neighbouring faces in the list share that edge.
                            // The break plus the visited marks let each pointer take at most one
                            // partner.
                            if (tmpEdgeList[i].GetEdge() == tmpEdgeList[j].GetEdge() && tmpEdgeList[i].get_dir() != tmpEdgeList[j].get_dir())
                            {
                                tmpEdgeList[i].IsVisited = true;
                                tmpEdgeList[i].IsPaired = true;
                                tmpEdgeList[j].IsVisited = true;
                                tmpEdgeList[j].IsPaired = true;
                                break;
                            }
                        }
                    }
                }
            }
            // Pointers that found no partner have IsVisited still false here, so they are ready
            // for a walk with FindAdjacentPointer.
            for (int i = 0; i < tmpEdgeList.Count; ++i)
            {
                if (!tmpEdgeList[i].IsPaired)
                {
                    face3dedgelst.Add(tmpEdgeList[i]);
                }
            }
        }
        /// <summary>
        /// Steps back one position with wrap-around: i = 0 with count = 5 gives 4, and i = 3 gives
        /// 2. Only the step below zero wraps, so i is expected to be in [0, count).
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int GetPreviousInd(int i, int count)
        {
            int prev = i - 1;
            if (prev < 0) prev = count - 1;
            return prev;
        }

        /// <summary>
        /// Same wrap as GetPreviousInd but returns the vertex itself: i = 0 gives the last element
        /// of verts. An empty array makes the index -1 and throws.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public sd3dVertex GetPreviousVert(int i, sd3dVertex[] verts)
        {
            int prev = i - 1;
            if (prev < 0) return verts[verts.Length - 1];
            return verts[prev];
        }

        /// <summary>
        /// Returns 1 or 0. The first loop checks edges near 90 whose neighbouring face has a corner
        /// normal EqualVec to this face's normal. The second loop checks the remaining edges'
        /// angles. The last part finds the nearest edge that runs along vec from a vertex of this
        /// face and tests where the shifted vertex falls on it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int CanMoveFurther(norvoTia.sdGeometry.Point3D vec)
        {
            Point3DRat faceNormal = GetRationalNormal();
            //check if the face can move without problem
            for (int j = 0; j < EdgePointers2.Count; ++j)
            {
                // The dihedral angle is compared as a double with a tolerance of 0.1 on each side
                // of 90.
                double angle = (double)EdgePointers2[j].GetEdge().GetDihedralAngle();
                if (System.Math.Abs(angle - 90) < 0.1)
                {
                    sd3dEdge edge = EdgePointers2[j].GetEdge();
                    // Takes the face on the other side of the edge: FacePointers[0], unless that
                    // is this face, in which case FacePointers[1].
                    sd3dFace otherFace = edge.FacePointers[0].GetFace();
                    if (edge.FacePointers[0].GetFace() == this)
                    {
                        otherFace = edge.FacePointers[1].GetFace();
                    }
                    sd3dEdgePointer otherEdgePointer = otherFace.FindEdgePointer(edge);
                    Point3DRat otherFaceNormal = otherFace.GetCornerNormal(otherEdgePointer.FirstVertex());
                    if (faceNormal.EqualVec(otherFaceNormal))
                    {
                        return 1;
                    }
                }
            }

            for (int j = 0; j < EdgePointers2.Count; ++j)
            {
                double angle = (double)EdgePointers2[j].GetEdge().GetDihedralAngle();
                // Edges within 0.1 of 90 or of 270 are skipped. Any other edge with an angle below
                // 90, such as 60, ends the check with 1.
                if (System.Math.Abs(angle - 90) > 0.1 && System.Math.Abs(angle - 270) > 0.1)
                {
                    if (angle < 90 || System.Math.Abs(angle - 90) < 0.1)
                    {
                        return 1;
                    }
                }
            }
            sdGeometry.Point3DRat ptVec = new Point3DRat(vec);
            //check if has hit point
            List<sd3dEdge> edgelst = new List<sd3dEdge>();
            // Each vertex adds to one shared list the edges it finds along ptVec. If none is
            // found, 0 is returned below without any distance test.
            for (int i = 0; i < VertexList.Count; ++i)
            {
                VertexList[i].CollectEdgesAlong(ptVec, edgelst);
            }
            if (edgelst.Count == 0)
            {
                return 0;
            }

            //how much we can move
            double minDis = edgelst[0].GetEndpointDistance();
            sd3dEdge minEdgePtr = edgelst[0];
            // The strict < keeps the first of several edges with the same smallest endpoint
            // distance.
            for (int j = 1; j < edgelst.Count; ++j)
            {
                if (edgelst[j].GetEndpointDistance() < minDis)
                {
                    minDis = edgelst[j].GetEndpointDistance();
                    minEdgePtr = edgelst[j];
                }
            }
            sd3dVertex minVert = minEdgePtr.Vertices[0];
            sd3dVertex otherVert = minEdgePtr.Vertices[1];
            // When Vertices[0] belongs to this face, the roles are swapped so that otherVert is
            // the face-side end and minVert the far end.
            if (VertexList.Contains(minEdgePtr.Vertices[0]))
            {
                minVert = minEdgePtr.Vertices[1];
                otherVert = minEdgePtr.Vertices[0];
            }
            Line3DRat hitLine = new Line3DRat(minVert.rationalPoint, otherVert.rationalPoint);
            // Moves the face-side vertex by vec and finds its position on the line from minVert to
            // otherVert. A negative position gives 1, anything else 0.
            Rational pos = hitLine.GetIpos(otherVert.rationalPoint + new Point3DRat(vec));
            if (pos < 0)
            {
                return 1;
            }
            return 0;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool ContainsVertex(sd3dVertex vertex)
        {
            for (int i = 0; i < VertexList.Count; ++i)
            {
                if (VertexList[i] == vertex)
                {
                    return true;
                }
            }
            return false;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool IsSelfIntersection()
        {
    	    // LMatrix is built from the face normal and TMatrix is its inverse. The vertices are
    	    // carried into that frame so their edges can be tested as 2D lines, and LMatrix is
    	    // applied at the end to bring them back.
    	    sdGeometry.sdMatrixRat LMatrix = new sdGeometry.sdMatrixRat();
            sdGeometry.sdMath.BuildRationalAxisMatrix(GetRationalNormal(), LMatrix);
            sdGeometry.sdMatrixRat TMatrix = LMatrix.Inverse();

	        Rational span, pos;
	        sdGeometry.Point2DRat interPt = new sdGeometry.Point2DRat(0, 0);
            // This moves the shared vertex objects themselves, so neighbouring faces see these
            // coordinates until the LMatrix call below restores them.
            VertexTransforms.VertexTransformer.TransformParallel(VertexList, TMatrix);

            bool bIntersect = false;
            for (int i = 0; i < EdgePointers2.Count; ++i)
            {
                sdGeometry.Line2DRat edg1 = new sdGeometry.Line2DRat(EdgePointers2[i].VertexList[0].rationalPoint, EdgePointers2[i].VertexList[1].rationalPoint);
                for (int j = i + 1; j < EdgePointers2.Count; ++j)
                {
                    if (i != j)
                    {
                        sdGeometry.Line2DRat edg2 = new sdGeometry.Line2DRat(EdgePointers2[j].VertexList[0].rationalPoint, EdgePointers2[j].VertexList[1].rationalPoint);
                        edg1.LineIntersection(edg2, ref interPt, out span, out pos, true);
                        // An intersection needs one parameter strictly inside (0,1) and the other
                        // within [0,1]. Two edges that only meet at a shared endpoint give values
                        // such as span 1 and pos 0 and are not counted. Edges crossing at their
                        // middles give 0.5 and 0.5 and are counted.
                        if ((span > 0 && span < 1 && pos >= 0 && pos <= 1) || (span >= 0 && span <= 1 && pos > 0 && pos < 1))
                        {
                            bIntersect = true;
                            break;
                        }
                    }
                }
                if (bIntersect)
                {
                    break;
                }
            }
            // This must run after the loops on every return path, because the vertices are still
            // in the face frame.
            VertexTransforms.VertexTransformer.TransformParallel(VertexList, LMatrix);
            if (bIntersect)
            {
                return true;
            }
            return false;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool HasOffPlaneNeighbor(sd3dVertex vertex)
        {
            // Collects the neighbours reached through the vertex's edges that are not themselves
            // vertices of this face. Vertices on the face outline are skipped.
            List<sd3dVertex> otherVertexLst = new List<sd3dVertex>();
            for (int j = 0; j < vertex.EdgeList.Count; ++j)
            {
                sd3dVertex otherVertex = vertex.EdgeList[j].GetOtherVertex(vertex);
                if (!VertexList.Contains(otherVertex))
                {
                    otherVertexLst.Add(otherVertex);
                }
            }
            for (int j = 0; j < otherVertexLst.Count; ++j)
            {
                Point3DRat vec1 = vertex.rationalPoint - otherVertexLst[j].rationalPoint;
                // Returns true as soon as the vector from one such neighbour to the vertex is not
                // EqualVec to the face normal.
                if (!GetRationalNormal().EqualVec(vec1))
                {
                    return true;
                }
            }
            return false;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool MoveFace(sdGeometry.Point3D offset, out bool createFace)
        {
            // createFace ends true only when a vertex has an off-plane neighbour and the
            // normalised offset equals the face normal within 0.0001. Every other exit sets it to
            // false.
            createFace = true;
            for (int i = 0; i < VertexList.Count; ++i)
            {
                // A vertex tied to a neighbour off the normal stops the move before any vertex
                // changes.
                if (HasOffPlaneNeighbor(VertexList[i]))
                {
                    offset.Normalize();
                    if (offset.Equal(GetRationalNormal().To3D, 0.0001))
                    {
                        return false;
                    }
                    createFace = false;
                    return false;
                }
            }

            //store all the other faces
            List<sd3dFace> otherFaceLst = new List<sd3dFace>();
            // The faces that share any vertex of this face are gathered without duplicates. Their
            // shapes change with the move, so they are the ones tested and refreshed below.
            for (int i = 0; i < VertexList.Count; ++i)
            {
                for (int j = 0; j < VertexList[i].FaceList.Count; ++j)
                {
                    if (VertexList[i].FaceList[j] != this)
                    {
                        if (!otherFaceLst.Contains(VertexList[i].FaceList[j]))
                        {
                            otherFaceLst.Add(VertexList[i].FaceList[j]);
                        }
                    }
                }
            }
            for (int i = 0; i < VertexList.Count; ++i)
            {
                // The vertices are shared, so this one move also reshapes every face in
                // otherFaceLst.
                VertexList[i].MovePoint(new sdGeometry.Point3DRat(offset));
            }
            bool foundIntersection = false;
            // The neighbours are tested first and this face only when none of them intersects
            // itself.
            for (int i = 0; i < otherFaceLst.Count; ++i)
            {
                if (otherFaceLst[i].IsSelfIntersection())
                {
                    foundIntersection = true;
                    break;
                }
            }
            if (!foundIntersection)
            {
                if (IsSelfIntersection())
                {
                    foundIntersection = true;
                }
            }
            if (foundIntersection)
            {
                // Undoes the move by applying the inverted offset to every vertex, so the solid is
                // left as it was before the call.
                for (int i = 0; i < VertexList.Count; ++i)
                {
                    VertexList[i].MovePoint(new sdGeometry.Point3DRat(offset.InverseVec()));
                }
                createFace = false;
                return false;
            }
            for (int i = 0; i < otherFaceLst.Count; ++i)
            {
                // Neighbours are refreshed before this face. The owner solid's triangles and
                // bounds are rebuilt last, after every affected plane is current.
                otherFaceLst[i].CalculatePlane();
                otherFaceLst[i].BuildDisplayFace();
                otherFaceLst[i].AttachEdgesToFace();
            }
            CalculatePlane();
            BuildDisplayFace();
            AttachEdgesToFace();
            OwnerSolid.RebuildTriangles();
            OwnerSolid.UpdateBounds();
            createFace = false;
            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void UpdateBounds()
        {
            // An empty face keeps its previous bounds.
            if (VertexList.Count == 0) return;

            // Both corners start at the first vertex. Max only grows and min only shrinks, so min
            // never exceeds max, and a coordinate above the max cannot also be below the min; the
            // else-if loses nothing. For x values 3, 5 and 1 the result is max 5 and min 1.
            BoundsMax = VertexList[0].ToPoint3D();
            BoundsMin = VertexList[0].ToPoint3D();
            for (int i = 1; i < VertexList.Count; ++i)
            {
                sdGeometry.Point3D pt = VertexList[i].ToPoint3D();
                if (BoundsMax.x < pt.x)
                {
                    BoundsMax.x = pt.x;
                }
                else if (BoundsMin.x > pt.x)
                {
                    BoundsMin.x = pt.x;
                }

                if (BoundsMax.y < pt.y)
                {
                    BoundsMax.y = pt.y;
                }
                else if (BoundsMin.y > pt.y)
                {
                    BoundsMin.y = pt.y;
                }

                if (BoundsMax.z < pt.z)
                {
                    BoundsMax.z = pt.z;
                }
                else if (BoundsMin.z > pt.z)
                {
                    BoundsMin.z = pt.z;
                }
            }
        }

        /// <summary>
        /// Generate mesh for preliminary check
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal bool TryCalculateArea()
        {
            // Floating-point area path. The vertices are mapped into 2D through the inverse of the
            // GetMatrixDxf matrix for the face normal, then triangulated, and the triangle areas
            // are summed into Area2. Returning false sends UpdateArea to CalculateAreaRat, which
            // resets Area2 itself.
            sdGeometry.sdMatrix m = new sdGeometry.sdMatrix();
            sdGeometry.sdMath.GetMatrixDxf(GetRationalNormal().To3D, m);
            sdGeometry.sdMatrix TMatrix = m.Inverse();
            List<int> vertexIdLst = new List<int>();
            List<sdGeometry.Point2D> prof = new List<sdGeometry.Point2D>();
            for (int i = 0; i < VertexList.Count; ++i)
            {
                sdGeometry.Point3D pt = VertexList[i].ToPoint3D();
                TMatrix.TransFormPts(ref pt);
                prof.Add(pt.To2D);
            }
            sdGeometry.Polygon poly = new sdGeometry.Polygon();
            poly.profile.AddRange(prof);
            // Removing zero-length edges can drop points, so the ids below are numbered from the
            // cleaned profile, not from VertexList.
            poly.RemoveZeroLenEdge();
            prof.Clear();
            prof.AddRange(poly.profile);
            for (int i = 0; i < prof.Count; ++i)
            {
                vertexIdLst.Add(i);
            }
            List<List<sdGeometry.Point2D>> holes = new List<List<sdGeometry.Point2D>>();
            int[] ids = new int[vertexIdLst.Count];
            ids = vertexIdLst.ToArray();
            // Because a true result returns here, TriangulateCore below is always called with
            // hasDuplicates false.
            bool hasDuplicates = HasNearDuplicatePoints(prof);
            if (hasDuplicates)
            {
                return false;
            }

            try
            {
            bool incomplete = false;
            List<norvoTia.MeshIndex.Face3dDecoy> val = sdGeometry.Polygon.TriangulateCore(true, holes, prof, ids, hasDuplicates, out incomplete);
            // When incomplete comes back false, the method returns before Area2 is touched.
            if (!incomplete)
            {
                return false;
            }
            else
            { // compute area
                try
                {
                    Area2 = 0;
                    for (int i = 0; i < val.Count; ++i)
                    {
                        norvoTia.MeshIndex.Face3dDecoy tr = val[i];
                        // Triangle indices are 1-based: Index {1,2,3} reads prof[0], prof[1] and
                        // prof[2]. Each area is base times height over two, so a base of 4 with a
                        // height of 3 adds 6.
                        sdGeometry.Line2D line = new sdGeometry.Line2D(prof[tr.Index[0] - 1], prof[tr.Index[1] - 1]);
                        double height = line.PerpendicularDist(prof[tr.Index[2] - 1]);

                        // A NaN height adds nothing to Area2.
                        if (!Double.IsNaN(height))
                        {
                            Area2 += line.Length * Math.Abs(height) * 0.5;
                        }
                    }
                }
                catch (Exception)
                {
                    return false;
                }
            }
            }catch(Exception)
            {
                return false;
            }

            // When an exception stops the triangulation or the summing, false is returned so the
            // rational path is used instead.
            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void CalculateAreaRat()
        {
            // Rational area path. It is used when the floating-point one fails, through
            // BuildRationalAxisMatrix and exact duplicate tests. No zero-length edges are removed,
            // so the ids are positions in VertexList.
            sdGeometry.sdMatrixRat LMatrix = new sdGeometry.sdMatrixRat();
            sdGeometry.sdMath.BuildRationalAxisMatrix(GetRationalNormal(), LMatrix);
            sdGeometry.sdMatrixRat TMatrix = LMatrix.Inverse();
                                
            List<int> vertexIdLst = new List<int>();
            List<Point2DRat> prof = new List<Point2DRat>();
            for (int i = 0; i < VertexList.Count; ++i)
            {
                Point3DRat pt = VertexList[i].rationalPoint;
                TMatrix.TransFormPts(ref pt);
                prof.Add(pt.To2DRat);
                vertexIdLst.Add(i);
            }
            sdGeometry.PolygonsRat holes = new PolygonsRat();
            int[] ids = new int[vertexIdLst.Count];
            ids = vertexIdLst.ToArray();
            bool hasDuplicates = HasDuplicatePoints(prof);
	
            try
            {		
                Area2 = 0;
                // With fewer than three points Area2 stays 0.
                if(prof.Count < 3)
				{
					return;
				}		
			
                List<norvoTia.MeshIndex.Face3dDecoy> val = norvoTia.sdGeometry.PolygonRat.TriangulateWithHoles(true, holes, prof, ids, hasDuplicates);
                for (int i = 0; i < val.Count; ++i)
                {
                    norvoTia.MeshIndex.Face3dDecoy tr = val[i];
                    sdGeometry.Line2DRat line = new sdGeometry.Line2DRat(prof[tr.Index[0] - 1], prof[tr.Index[1] - 1]);
                    // The height comes back as a double and the rational length is cast to double,
                    // so Area2 is summed in floating point like the other path.
                    double height = line.PerpendicularDist(prof[tr.Index[2] - 1]);

                    if (!Double.IsNaN(height))
                    {
                        Area2 += (double)line.Length * Math.Abs(height) * 0.5;
                    }
                }
            
            }
            catch (Exception)
            {
                // An exception leaves in Area2 whatever was summed before it.
                return;
            }
        }

        /// <summary>
        /// Get a point inside the face
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public sdGeometry.Point3D GetInternalPoint()
        {
            // Triangulates the face projected into 2D and returns the 3D centroid of the first
            // triangle. For corners (0,0,0), (3,0,0) and (0,3,0) that is (1,1,0), a point inside
            // that triangle.
            sdGeometry.sdMatrix LMatrix = new sdGeometry.sdMatrix();
            sdGeometry.sdMath.GetMatrixDxf(GetRationalNormal().To3D, LMatrix);
            sdGeometry.sdMatrix TMatrix = LMatrix.Inverse();
            List<int> vertexIdLst = new List<int>();
            List<sdGeometry.Point2D> prof = new List<sdGeometry.Point2D>();
            for (int i = 0; i < VertexList.Count; ++i)
            {
                sdGeometry.Point3D pt = VertexList[i].ToPoint3D();
                TMatrix.TransFormPts(ref pt);
                prof.Add(pt.To2D);
                vertexIdLst.Add(i);
            }
            int[] ids = new int[vertexIdLst.Count];
            ids = vertexIdLst.ToArray();
            bool hasDuplicates = HasNearDuplicatePoints(prof);

            try
            {
                // Nothing is removed from prof, so Index - 1 maps straight onto VertexList below.
                List<norvoTia.MeshIndex.Face3dDecoy> val = sdGeometry.Polygon.TriangulateWithFlags(true, null, prof, ids, hasDuplicates);
                // An empty triangulation returns Point3D.Zero. An exception falls through to the
                // origin returned at the end.
                if (val.Count == 0)
                {
                    return sdGeometry.Point3D.Zero;
                }
                sdGeometry.Point3DList pt3dLst = new norvoTia.sdGeometry.Point3DList();
                pt3dLst.Add(VertexList[val[0].Index[0] - 1].ToPoint3D());
                pt3dLst.Add(VertexList[val[0].Index[1] - 1].ToPoint3D());
                pt3dLst.Add(VertexList[val[0].Index[2] - 1].ToPoint3D());
                sdGeometry.Point3D avg = new sdGeometry.Point3D(0, 0, 0);
                for (int i = 0; i < pt3dLst.Count; ++i)
                {
                    avg += pt3dLst[i];
                }
                double dcount = pt3dLst.Count;
                avg /= dcount;
                return avg;
            }
            catch (Exception)
            {
            }
            return new sdGeometry.Point3D(0, 0, 0);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool CheckDisplayFaceVaridation()
        {
            // A face with no display face passes. Otherwise every edge of the first display face
            // must be found in the owner solid's Edges.
            if (DisplayFaceList.Count == 0)
            {
                return true;
            }
            for (int i = 0; i < DisplayFaceList[0].EdgePointers.Count; ++i)
            {
                if (OwnerSolid.Edges.IndexOf(DisplayFaceList[0].EdgePointers[i].GetEdge()) == -1)
                {
                    return false;
                }
            }
            return true;
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void UpdateArea()
        {
            // CalculateAreaRat runs only when the floating-point attempt returns false.
            if (!TryCalculateArea())
            {
                CalculateAreaRat();
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal bool HasSameEdgesAndDirection(sd3dFace face3d)
        {
            // Different pointer counts fail at once.
            if (face3d.EdgePointers2.Count != EdgePointers2.Count)
            {
                return false;
            }
            int count = 0;
            for (int i = 0; i < EdgePointers2.Count; ++i)
            {
                bool hasMatch = false;
                for (int j = 0; j < face3d.EdgePointers2.Count; ++j)
                {
                    // Every pointer of this face needs a pointer in face3d on the same edge with
                    // the same get_dir. Matches are not used up, so one pointer of face3d may
                    // match several of these.
                    if (EdgePointers2[i].GetEdge() == face3d.EdgePointers2[j].GetEdge())
                    {
                        if (EdgePointers2[i].get_dir() == face3d.EdgePointers2[j].get_dir())
                        {
                            hasMatch = true;
                            ++count;
                            break;
                        }
                    }
                }
                if (!hasMatch)
                {
                    return false;
                }
            }
            // Reaching this point means each pointer found a match, so count equals the pointer
            // count.
            if (count == EdgePointers2.Count)
            {
                return true;
            }
            return false;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal bool HasSameEdgesOppositeDirection(sd3dFace face3d)
        {
            // Same test as HasSameEdgesAndDirection, but each shared edge must be traversed with
            // the opposite get_dir in face3d.
            if (face3d.EdgePointers2.Count != EdgePointers2.Count)
            {
                return false;
            }
            int count = 0;
            for (int i = 0; i < EdgePointers2.Count; ++i)
            {
                bool hasMatch = false;
                for (int j = 0; j < face3d.EdgePointers2.Count; ++j)
                {
                    if (EdgePointers2[i].GetEdge() == face3d.EdgePointers2[j].GetEdge())
                    {
                        if (EdgePointers2[i].get_dir() != face3d.EdgePointers2[j].get_dir())
                        {
                            hasMatch = true;
                            ++count;
                            break;
                        }
                    }
                }
                if (!hasMatch)
                {
                    return false;
                }
            }
            if (count == EdgePointers2.Count)
            {
                return true;
            }
            return false;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void CopyGeometryTo(sd3dFace face3d)
        {
            // The triangles of face3d are replaced by clones, so later changes to either face's
            // triangles do not reach the other's.
            face3d.Triangles.Clear();
            for (int i = 0; i < Triangles.Count; ++i)
            {
                face3d.Triangles.Add(Triangles[i].Clone());
            }
            // Candidate vertices are looked up by Id in face3d's own owner solid, so that solid's
            // Vertices must use the same Ids. They are appended without clearing face3d's list.
            if (CandidateVertices.Count == 3)
            {
                face3d.CandidateVertices.Add(face3d.OwnerSolid.Vertices[CandidateVertices[0].Id]);
                face3d.CandidateVertices.Add(face3d.OwnerSolid.Vertices[CandidateVertices[1].Id]);
                face3d.CandidateVertices.Add(face3d.OwnerSolid.Vertices[CandidateVertices[2].Id]);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal List<Triangle3d> TriangulateDisplayFace()
        {
            List<Triangle3d> val = new List<Triangle3d>();
            if (DisplayFaceList.Count == 0)
            {
                return val;
            }

            // Vertex Ids become 1-based triangle indices by adding 1, as the triangles elsewhere
            // here use.
            List<int> trilst = new List<int>();
            for (int i = 0; i < DisplayFaceList[0].VertexList.Count; ++i)
            {
                trilst.Add(DisplayFaceList[0].VertexList[i].Id);
            }
            // A quad is split from its first vertex: Ids 4, 5, 6, 7 give triangles (5,6,7) and
            // (5,7,8). Any other count builds one triangle from the first three vertices.
            if (DisplayFaceList[0].VertexList.Count == 4)
            {
                Triangle3d tri = new Triangle3d(trilst[0] + 1, trilst[1] + 1, trilst[2] + 1);
                val.Add(tri);
                Triangle3d tri1 = new Triangle3d(trilst[0] + 1, trilst[2] + 1, trilst[3] + 1);
                val.Add(tri1);
                // The new triangles are also appended to Triangles, which Triangulate clears
                // before calling.
                Triangles.Add(tri);
                Triangles.Add(tri1);
            }
            else
            {

                Triangle3d tri = new Triangle3d(trilst[0] + 1, trilst[1] + 1, trilst[2] + 1);
                val.Add(tri);
                Triangles.Add(tri);
            }
            return val;
        }
				
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal List<Triangle3d> Triangulate()
        {
            List<Triangle3d> val = new List<Triangle3d>();
            // CandidateVertices is emptied first, so a failed run leaves no stale vertices for
            // UpdateOutline.
            CandidateVertices.Clear();
            if (OwnerSolid.Vertices.Count == 0)
            {
                return val;
            }
            
            try
            {
            Triangles.Clear();
            // Faces with three or fewer vertices use their own vertices as candidates and take the
            // display face triangles, whose Reverse is called. These are the same objects that
            // TriangulateDisplayFace added to Triangles.
            if (VertexList.Count <= 3)
            {
                CandidateVertices.AddRange(VertexList);
                val = TriangulateDisplayFace();
                for (int i = 0; i < val.Count; ++i)
                {
                    val[i].Reverse();
                }
                return val;
            }

            // The floating-point triangulation comes first. The rational one runs only when it
            // yields no triangles.
            val = TriangulateInPlane();

            if (val.Count == 0)
            {
                val = TriangulateInPlaneRational();
            }


            if (val.Count > 0)
            {
                // The three candidates come from the first triangle in reverse index order.
                // UpdateOutline later sets the plane from them.
                CandidateVertices.Add(OwnerSolid.Vertices[val[0].RealIndex[2]]);
                CandidateVertices.Add(OwnerSolid.Vertices[val[0].RealIndex[1]]);
                CandidateVertices.Add(OwnerSolid.Vertices[val[0].RealIndex[0]]);

            }
            IsFlipped = false;
            Triangles.AddRange(val);
            }
            catch (Exception)
            {
                // An exception writes a message from the string table and returns whatever val
                // held at that point.
                Console.WriteLine(Resources.StringTable.GetString2(22160));
            }
            return val;
        }		
		#endregion
    }
}
