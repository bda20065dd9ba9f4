/*
 * Splits one face into pieces by tracing closed loops of its edge uses, then hands the pieces to
 * solids. Loops that start in EdgePointers2 step through both use lists via SelectNextEdge and get
 * copied uses. Loops that start in EdgePointers step through that list only via FindNextEdge and
 * reuse the same use objects. A piece whose normal agrees with this face goes to an outer list;
 * the rest, and loops too small for a plane, go to an inverted list, and any inverted piece makes
 * a FaceSet resolve the whole pool in this face's coordinate system. BuildFaces, RelinkEdges,
 * MergeFaces and AssignFaces do these stages one at a time through the InvertedFaces and
 * OuterFaces fields, SplitFace does them in one pass on local lists, and ExtractFaces keeps every
 * piece in the owning solid; the IsVisited marks on uses keep each use in a single loop.
 */
namespace norvoTia.Objects.Solid
{
    #region Using Directives
        using System;
        using System.Collections.Generic;
        using System.Runtime.CompilerServices;

        using norvoTia.sdGeometry;
        using Support;

    #endregion

        public partial class sd3dFace
        {
            /// <summary>
            /// Traces every closed loop of this face's uses into a new face, sorts the pieces into
            /// InvertedFaces and OuterFaces, marks this face processed and returns true. It returns
            /// false as soon as a loop cannot be continued; the two fields are then not assigned,
            /// and visited marks set so far stay set. Unlike SplitFace it does not unlink this face
            /// from edges or vertices, build display faces, resolve or assign pieces. RelinkEdges,
            /// MergeFaces and AssignFaces read the two lists it stores, so those lists must be set
            /// before those methods run.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal bool BuildFaces(sd3dSolid targetSolid, List<sd3dFace> keptFaces, BooleanOperations.BooleanOperation2 operation, App.Geometry.Splitting.FaceRegistry registry, sd3dSolid firstSolid, sd3dSolid secondSolid, List<sd3dFace> resultFaces, ObjectListRat objectList)
            {
                var face = default(sd3dFace);
                var outerFaces = new List<sd3dFace>();
                IsBuilt = true;
                IsClipped = true;

                ResetEdgeMarks();
                // EdgePointers2 is replaced by what MergeEdgeUses returns for mode 1 with
                // EdgePointers as companion list, and the first pass runs over that returned list;
                // SelectNextEdge still draws next steps from both lists.
                EdgePointers2 = MergeEdgeUses(EdgePointers2, 1, EdgePointers);
                var invertedFaces = new List<sd3dFace>();
                for (int index = 0; index < EdgePointers2.Count; index++)
                {
                    if (!EdgePointers2[index].IsVisited)
                    {
                        // The start use is marked visited before tracing so no later step can pick
                        // it again; the loop is closed by the vertex test below, not by coming
                        // back to this use.
                        EdgePointers2[index].IsVisited = true;
                        face = new sd3dFace();
                        face.IsFlipped = true;
                        // Each piece starts with its own empty FaceRegion, shares this face's
                        // FaceId and records this face's OwnerSolid as its SourceSolid.
                        face.Intersections = new Support.FaceRegion();
                        face.IsProcessed = true;
                        face.FaceId = FaceId;
                        face.SourceSolid = OwnerSolid;
                        HasOpenLoop = false;
                        sd3dEdgePointer edgePointer = EdgePointers2[index];
                        while (true)
                        {
                            // A null step means no unvisited use leaves the current end vertex, so
                            // the loop cannot close and the whole build gives up with false.
                            if (edgePointer == null)
                            {
                                return false;
                            }
                            // The use is copied onto the piece as a new use through
                            // AddEdgePointer, and its intersect value and copyNewEdge data are
                            // then carried over to that last-added copy.
                            face.AddEdgePointer(edgePointer.GetEdge(), edgePointer.get_dir(), edgePointer.onFace);
                            face.EdgePointers2[face.EdgePointers2.Count - 1].intersect = edgePointer.intersect;
                            face.EdgePointers2[face.EdgePointers2.Count - 1].copyNewEdge(edgePointer);
                            bool found = false;
                            // This scan keeps the vertex list free of repeats before
                            // AddVertexUnique; each use adds its start vertex, so a loop A→B, B→C,
                            // C→A yields A, B, C.
                            for (int vertexIndex = 0; vertexIndex < face.VertexList.Count; vertexIndex++)
                            {
                                if (face.VertexList[vertexIndex] == edgePointer.FirstVertex())
                                {
                                    found = true;
                                    break;
                                }
                            }
                            if (!found)
                            {
                                face.AddVertexUnique(edgePointer.FirstVertex());
                            }
                            // The loop ends when the current use reaches the start vertex of the
                            // loop's first use: in the A→B, B→C, C→A example the third use ends at
                            // A and the piece holds three uses. A use whose two vertices are the
                            // same closes at once.
                            if (edgePointer.SecondVertex() == EdgePointers2[index].FirstVertex())
                            {
                                break;
                            }
                            // SelectNextEdge looks in EdgePointers before EdgePointers2, so one
                            // loop can mix uses of both lists. The use it returns is marked
                            // visited, which keeps it from starting its own loop later in this
                            // pass.
                            sd3dEdgePointer nextEdge = SelectNextEdge(edgePointer, EdgePointers, EdgePointers2);
                            edgePointer = nextEdge;
                        }

                        // With holes present, the plane is recomputed from the new loop
                        // (AlignPlaneWith). Without holes the parent's plane is copied, because every
                        // piece lies on it.
                        if (HoleList.Count > 0)
                        {
                            face.AlignPlaneWith(this);
                        }
                        else
                        {
                            face.Plane2.CopyFrom(Plane2);
                        }
                        // The side test is stored before sorting; a same-direction piece keeps
                        // this value and goes to outerFaces whichever side it is on.
                        face.IsFlagged = face.IsOnOuterSide(this);
                        face.ResetEdgeUseFlags();
                        face.IsBuilt = true;
                        // DotProductDirection compares this face's normal with the piece's normal.
                        // A piece whose normal disagrees is marked IsInside and held in
                        // invertedFaces, which later sends every piece through the FaceSet
                        // resolve.
                        bool sameDirection = sdGeometry.sdMath.DotProductDirection(GetRationalNormal(), face.GetRationalNormal());
                        if (sameDirection)
                        {
                            if (face.IsFlagged)
                            {
                                face.IsFlagged = true;
                                outerFaces.Add(face);
                            }
                            else
                            {
                                face.IsFlagged = false;
                                outerFaces.Add(face);
                            }
                        }
                        else
                        {
                            face.IsInside = true;
                            invertedFaces.Add(face);
                        }
                    }
                }
                // The second pass merges EdgePointers with mode 2 and no companion list, then
                // traces loops inside that list alone.
                EdgePointers = MergeEdgeUses(EdgePointers, 2, null);
                for (int index = 0; index < EdgePointers.Count; index++)
                {
                    // A use still marked visited, for example one taken by a first-pass
                    // SelectNextEdge step, does not start a loop here.
                    if (!EdgePointers[index].IsVisited)
                    {
                        EdgePointers[index].IsVisited = true;
                        HasOpenLoop = false;
                        face = new sd3dFace();
                        face.IsFlipped = true;
                        face.FaceId = FaceId;
                        face.Intersections = new Support.FaceRegion();

                        face.SourceSolid = OwnerSolid;
                        face.IsProcessed = true;
                        sd3dEdgePointer edgePointer = EdgePointers[index];
                        while (true)
                        {
                            if (edgePointer == null)
                            {
                                return false;
                            }
                            // Here the use object itself goes onto the piece, not a copy, so the
                            // piece and this face's EdgePointers list hold the same object.
                            face.EdgePointers2.Add(edgePointer);
                            face.AddVertexUnique(edgePointer.FirstVertex());
                            if (edgePointer.SecondVertex() == EdgePointers[index].FirstVertex())
                            {
                                break;
                            }
                            // FindNextEdge takes the first unvisited match in list order, with no
                            // angle comparison, so the order of EdgePointers decides the path at a
                            // branching vertex.
                            sd3dEdgePointer nextEdge = FindNextEdge(edgePointer, EdgePointers);
                            edgePointer = nextEdge;
                        }

                        bool degenerate = false;
                        // Fewer than three distinct vertices cannot span a plane, so
                        // AlignPlaneWith is skipped. For example, uses A→B and B→A give only two
                        // vertices.
                        if (face.VertexList.Count >= 3)
                        {
                            face.AlignPlaneWith(this);
                        }
                        else
                        {
                            degenerate = true;
                        }

                        face.IsBuilt = true;
                        face.ResetEdgeUseFlags();
                        if (degenerate)
                        {
                            // A degenerate loop joins invertedFaces without a direction or side
                            // test, so it is passed to the FaceSet resolve along with the other
                            // pieces.
                            invertedFaces.Add(face);
                        }
                        else
                        {
                            bool sameDirection = sdGeometry.sdMath.DotProductDirection(GetRationalNormal(), face.GetRationalNormal());
                            if (sameDirection)
                            {
                                // The side is computed for every new piece, since a fresh face
                                // carries no flag from an earlier step.
                                face.IsFlagged = face.IsOnOuterSide(this);
                                if (face.IsFlagged)
                                {
                                    face.IsFlagged = true;
                                    outerFaces.Add(face);
                                }
                                else
                                {
                                    face.IsFlagged = false;
                                    outerFaces.Add(face);
                                }
                            }
                            else
                            {
                                // A piece whose normal disagrees still has its side recorded
                                // before it joins invertedFaces.
                                face.IsFlagged = face.IsOnOuterSide(this);
                                invertedFaces.Add(face);
                            }
                        }
                    }
                }
                // Copies of the local lists become the fields the later stages read. IsProcessed
                // makes a later SplitFace call on this face return at once.
                this.InvertedFaces = new List<sd3dFace>(invertedFaces);
                this.OuterFaces = new List<sd3dFace>(outerFaces);
                IsProcessed = true;
                return true;
            }

            /// <summary>
            /// Detaches the pieces stored by BuildFaces from this face and builds display faces for
            /// the outer ones; it reads OuterFaces and InvertedFaces as BuildFaces left them.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void RelinkEdges()
            {
                // Every new piece's uses are pointed away from this face (RemoveFaceFromEdge), and the
                // start vertex drops its link to this face. Only outer faces get their display face
                // (BuildDisplayFace, which also links edges and vertices back).
                for (int faceIndex = 0; faceIndex < OuterFaces.Count; faceIndex++)
                {
                    var face = OuterFaces[faceIndex];
                    for (int edgeIndex = 0; edgeIndex < face.EdgePointers2.Count; edgeIndex++)
                    {
                        face.EdgePointers2[edgeIndex].RemoveFaceFromEdge(this);
                        face.EdgePointers2[edgeIndex].FirstVertex().RemoveFace(this);
                    }
                    face.BuildDisplayFace();
                }
                // Inverted pieces are unlinked the same way, but no display face is built for them
                // here.
                for (int faceIndex = 0; faceIndex < InvertedFaces.Count; faceIndex++)
                {
                    var face = InvertedFaces[faceIndex];
                    for (int edgeIndex = 0; edgeIndex < face.EdgePointers2.Count; edgeIndex++)
                    {
                        face.EdgePointers2[edgeIndex].RemoveFaceFromEdge(this);
                        face.EdgePointers2[edgeIndex].FirstVertex().RemoveFace(this);
                    }
                }
            }

            /// <summary>
            /// When any inverted piece exists, pools all pieces and lets a FaceSet resolve them
            /// into a new OuterFaces list. With no inverted piece, both lists stay as BuildFaces
            /// left them.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void MergeFaces()
            {
                if (InvertedFaces.Count > 0)
                {
                    // BuildCoordinateSystem sets ForwardMatrix and InverseMatrix for this face;
                    // ResolveFaces takes both below.
                    BuildCoordinateSystem();
                    // The outer pieces are appended to the InvertedFaces field itself, so after
                    // this call that field holds the whole pool, not only the inverted pieces.
                    InvertedFaces.AddRange(OuterFaces);
                    var faceSet = new Algorithms.FaceSet(InvertedFaces);
                    OuterFaces.Clear();
                    // If resolving throws, the failure is passed on, so the boolean operation
                    // fails instead of silently dropping every piece of this face.
                    try
                    {
                        OuterFaces = faceSet.ResolveFaces(ForwardMatrix, InverseMatrix);
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                    // Each resolved face gets its side again from IsOnOuterSide against this face,
                    // replacing whatever flag it carried.
                    for (int index = 0; index < OuterFaces.Count; index++)
                    {
                        OuterFaces[index].IsFlagged = OuterFaces[index].IsOnOuterSide(this);
                    }
                }
            }

            /// <summary>
            /// Hands each outer piece to a solid: flagged pieces are added to targetSolid.Faces,
            /// the rest to this face's OwnerSolid.Faces. Each piece is first unlinked from this
            /// face, as RelinkEdges does, so calling both repeats that step.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void AssignFaces(sd3dSolid targetSolid, App.Geometry.Splitting.FaceRegistry registry)
            {
                for (int faceIndex = 0; faceIndex < OuterFaces.Count; faceIndex++)
                {
                    var face = OuterFaces[faceIndex];
                    for (int edgeIndex = 0; edgeIndex < face.EdgePointers2.Count; edgeIndex++)
                    {
                        face.EdgePointers2[edgeIndex].RemoveFaceFromEdge(this);
                        face.EdgePointers2[edgeIndex].FirstVertex().RemoveFace(this);
                    }
                    // When IntersectionCount is -1 and no edge of the piece is Visited or IsFresh,
                    // the piece is flagged whatever IsOnOuterSide said.
                    if (IntersectionCount == -1 && face.AllEdgesPlain())
                    {
                        face.IsFlagged = true;
                    }
                    // With inner faces present, the piece is registered through registry.GetBucket
                    // and keeps this face's OwnerSolid as owner even when added to targetSolid's
                    // list. Without them, a flagged piece's owner becomes targetSolid.
                    if (InnerFaces.Count > 0)
                    {
                        registry.GetBucket(face);
                        if (face.IsFlagged)
                        {
                            targetSolid.Faces.Add(face);
                            face.OwnerSolid = OwnerSolid;
                        }
                        else
                        {
                            OwnerSolid.Faces.Add(face);
                            face.OwnerSolid = OwnerSolid;
                        }
                    }
                    else
                    {
                        if (face.IsFlagged)
                        {
                            targetSolid.Faces.Add(face);
                            face.OwnerSolid = targetSolid;
                        }
                        else
                        {
                            OwnerSolid.Faces.Add(face);
                            face.OwnerSolid = OwnerSolid;
                        }
                    }
                }
            }

            /// <summary>
            /// Splits this face and places the pieces in one pass. It does the work of BuildFaces,
            /// RelinkEdges, MergeFaces and AssignFaces on local lists. It returns true when done or
            /// when already processed, and false when a loop cannot be closed. A face with no
            /// EdgePointers2 is removed or kept depending on the operation. A face with no
            /// EdgePointers is not split, only repaired and given an owner.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal bool SplitFace(sd3dSolid targetSolid, List<sd3dFace> keptFaces, BooleanOperations.BooleanOperation2 operation, App.Geometry.Splitting.FaceRegistry registry, sd3dSolid firstSolid, sd3dSolid secondSolid, List<sd3dFace> resultFaces, ObjectListRat objectList)
            {
                if (IsProcessed)
                {
                    return true;
                }
                // With no uses in EdgePointers2, Union and Subtract remove the face from its solid
                // and detach it from its edges; any other operation adds it to keptFaces whole.
                if (EdgePointers2.Count == 0)
                {
                    if (operation == BooleanOperations.BooleanOperation2.Union || operation == BooleanOperations.BooleanOperation2.Subtract)
                    {
                        OwnerSolid.RemoveFace(this);
                        DetachFromEdges();
                    }
                    else
                    {
                        keptFaces.Add(this);
                    }
                    IsProcessed = true;
                    return true;
                }
                if (EdgePointers.Count == 0)
                {
                    // With no uses in EdgePointers the face stays whole. RepairFace runs first,
                    // and if it reports false while IntersectionCount is -1 the face is flagged.
                    bool result = RepairFace();
                    if (!result && IntersectionCount == -1)
                    {
                        IsFlagged = true;
                    }
                    // With inner faces, the face is registered, IsInside is cleared and each use's
                    // s is set to OwnerSolid. A flagged face then goes to MarkForRemoval with
                    // targetSolid, and an unflagged one is repaired again.
                    if (InnerFaces.Count > 0)
                    {
                        registry.GetBucket(this);
                        IsInside = false;
                        for (int index = 0; index < EdgePointers2.Count; index++)
                        {
                            EdgePointers2[index].s = OwnerSolid;
                        }
                        if (IsFlagged)
                        {
                            MarkForRemoval(targetSolid);
                        }
                        else
                        {
                            RepairFace();
                        }
                    }
                    else
                    {
                        bool decided;
                        // CheckEdgeCrossing sets the flag only when it reports a decision; when it
                        // does not, the flag from RepairFace or from earlier stays.
                        bool crossing = CheckEdgeCrossing(SourceSolid, out decided);
                        if (decided)
                        {
                            IsFlagged = crossing;
                        }
                        if (IsFlagged)
                        {
                            SourceSolid = OwnerSolid;
                            MarkForRemoval(targetSolid);
                            // The previous owner is kept in SourceSolid before ownership passes to
                            // the target solid.
                            OwnerSolid = targetSolid;
                        }
                        // RepairFace runs here on both flagged and unflagged paths.
                        RepairFace();
                    }
                    return true;
                }
                ResetEdgeMarks();
                var face = default(sd3dFace);
                var outerFaces = new List<sd3dFace>();
                IsBuilt = true;
                IsClipped = true;
                if (InnerFaces.Count > 0)
                {
                    // This face is taken out of the registry before it is split; each outer piece
                    // is registered near the end through GetBucket.
                    registry.RemoveFace(this);
                }
                EdgePointers2 = MergeEdgeUses(EdgePointers2, 1, EdgePointers);
                var invertedFaces = new List<sd3dFace>();
                for (int index = 0; index < EdgePointers2.Count; index++)
                {
                    if (!EdgePointers2[index].IsVisited)
                    {
                        EdgePointers2[index].IsVisited = true;
                        face = new sd3dFace();
                        face.IsFlipped = true;
                        face.Intersections = new Support.FaceRegion();
                        face.IsProcessed = true;
                        face.FaceId = FaceId;
                        face.SourceSolid = OwnerSolid;
                        HasOpenLoop = false;
                        sd3dEdgePointer edgePointer = EdgePointers2[index];
                        while (true)
                        {
                            if (edgePointer == null)
                            {
                                return false;
                            }
                            // Unlike BuildFaces, each use is unlinked from this face and its start
                            // vertex drops this face while the loop is traced. A false return
                            // partway through leaves those earlier uses already unlinked.
                            edgePointer.RemoveFaceFromEdge(this);
                            face.AddEdgePointer(edgePointer.GetEdge(), edgePointer.get_dir(), edgePointer.onFace);
                            face.EdgePointers2[face.EdgePointers2.Count - 1].intersect = edgePointer.intersect;
                            face.EdgePointers2[face.EdgePointers2.Count - 1].copyNewEdge(edgePointer);
                            edgePointer.FirstVertex().RemoveFace(this);
                            bool found = false;
                            for (int vertexIndex = 0; vertexIndex < face.VertexList.Count; vertexIndex++)
                            {
                                if (face.VertexList[vertexIndex] == edgePointer.FirstVertex())
                                {
                                    found = true;
                                    break;
                                }
                            }
                            if (!found)
                            {
                                face.AddVertexUnique(edgePointer.FirstVertex());
                            }
                            if (edgePointer.SecondVertex() == EdgePointers2[index].FirstVertex())
                            {
                                break;
                            }
                            sd3dEdgePointer nextEdge = SelectNextEdge(edgePointer, EdgePointers, EdgePointers2);
                            edgePointer = nextEdge;
                        }

                        if (HoleList.Count > 0)
                        {
                            face.AlignPlaneWith(this);
                        }
                        else
                        {
                            face.Plane2.CopyFrom(Plane2);
                        }
                        face.IsFlagged = face.IsOnOuterSide(this);
                        face.ResetEdgeUseFlags();
                        face.IsBuilt = true;
                        bool sameDirection = sdGeometry.sdMath.DotProductDirection(GetRationalNormal(), face.GetRationalNormal());
                        if (sameDirection)
                        {
                            if (face.IsFlagged)
                            {
                                face.IsFlagged = true;
                                // Same-direction pieces get their display face at once, as
                                // RelinkEdges does after BuildFaces.
                                face.BuildDisplayFace();
                                outerFaces.Add(face);
                            }
                            else
                            {
                                outerFaces.Add(face);
                                face.IsFlagged = false;
                                face.BuildDisplayFace();
                            }
                        }
                        else
                        {
                            face.IsInside = true;
                            invertedFaces.Add(face);
                        }
                    }
                }
                // The second pass matches BuildFaces, except that each shared use object is
                // unlinked from this face before the piece takes it over.
                EdgePointers = MergeEdgeUses(EdgePointers, 2, null);
                for (int index = 0; index < EdgePointers.Count; index++)
                {
                    if (!EdgePointers[index].IsVisited)
                    {
                        EdgePointers[index].IsVisited = true;
                        HasOpenLoop = false;
                        face = new sd3dFace();
                        face.IsFlipped = true;
                        face.FaceId = FaceId;
                        face.Intersections = new Support.FaceRegion();
                        face.SourceSolid = OwnerSolid;
                        face.IsProcessed = true;
                        sd3dEdgePointer edgePointer = EdgePointers[index];
                        while (true)
                        {
                            if (edgePointer == null)
                            {
                                return false;
                            }
                            edgePointer.RemoveFaceFromEdge(this);
                            face.EdgePointers2.Add(edgePointer);
                            edgePointer.FirstVertex().RemoveFace(this);
                            face.AddVertexUnique(edgePointer.FirstVertex());
                            if (edgePointer.SecondVertex() == EdgePointers[index].FirstVertex())
                            {
                                break;
                            }
                            sd3dEdgePointer nextEdge = FindNextEdge(edgePointer, EdgePointers);
                            edgePointer = nextEdge;
                        }

                        bool degenerate = false;
                        if (face.VertexList.Count >= 3)
                        {
                            face.AlignPlaneWith(this);
                        }
                        else
                        {
                            degenerate = true;
                        }

                        face.IsBuilt = true;
                        face.ResetEdgeUseFlags();
                        if (degenerate)
                        {
                            // As in BuildFaces, a loop with fewer than three vertices skips the
                            // plane and direction tests and goes to invertedFaces.
                            invertedFaces.Add(face);
                        }
                        else
                        {
                            bool sameDirection = sdGeometry.sdMath.DotProductDirection(GetRationalNormal(), face.GetRationalNormal());
                            if (sameDirection)
                            {
                                face.IsFlagged = face.IsOnOuterSide(this);
                                if (face.IsFlagged)
                                {
                                    face.IsFlagged = true;
                                    face.BuildDisplayFace();
                                    outerFaces.Add(face);
                                }
                                else
                                {
                                    face.IsFlagged = false;
                                    outerFaces.Add(face);
                                    face.BuildDisplayFace();
                                }
                            }
                            else
                            {
                                face.IsFlagged = face.IsOnOuterSide(this);
                                invertedFaces.Add(face);
                            }
                        }
                    }
                }
                // This works like MergeFaces, but on the local lists. A throw is passed on to
                // the caller.
                if (invertedFaces.Count > 0)
                {
                    BuildCoordinateSystem();
                    invertedFaces.AddRange(outerFaces);
                    var faceSet = new Algorithms.FaceSet(invertedFaces);
                    outerFaces.Clear();
                    try
                    {
                        outerFaces = faceSet.ResolveFaces(ForwardMatrix, InverseMatrix);
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                    for (int index = 0; index < outerFaces.Count; index++)
                    {
                        outerFaces[index].IsFlagged = outerFaces[index].IsOnOuterSide(this);
                    }
                }
                // Placement follows AssignFaces, including the rule for IntersectionCount -1 and
                // inner faces. The unlinking step is absent here because tracing already did it.
                for (int index = 0; index < outerFaces.Count; index++)
                {
                    var outerFace = outerFaces[index];
                    if (IntersectionCount == -1 && outerFace.AllEdgesPlain())
                    {
                        outerFace.IsFlagged = true;
                    }
                    if (InnerFaces.Count > 0)
                    {
                        registry.GetBucket(outerFace);
                        if (outerFace.IsFlagged)
                        {
                            targetSolid.Faces.Add(outerFace);
                            outerFace.OwnerSolid = OwnerSolid;
                        }
                        else
                        {
                            OwnerSolid.Faces.Add(outerFace);
                            outerFace.OwnerSolid = OwnerSolid;
                        }
                    }
                    else
                    {
                        if (outerFace.IsFlagged)
                        {
                            targetSolid.Faces.Add(outerFace);
                            outerFace.OwnerSolid = targetSolid;
                        }
                        else
                        {
                            OwnerSolid.Faces.Add(outerFace);
                            outerFace.OwnerSolid = OwnerSolid;
                        }
                    }
                }
                IsProcessed = true;
                return true;
            }

            /// <summary>
            /// Splits this face into pieces and keeps them all in its own solid, returning the
            /// list. It returns null when the face is already processed, when either use list is
            /// empty, or when a loop cannot close. No MergeEdgeUses step runs here. The pieces
            /// replace this face in OwnerSolid.Faces and are left unprocessed.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            private List<sd3dFace> ExtractFaces()
            {
                if (IsProcessed)
                {
                    return null;
                }
                if (EdgePointers2.Count == 0)
                {
                    return null;
                }
                if (EdgePointers.Count == 0)
                {
                    return null;
                }
                ResetEdgeMarks();
                var face = default(sd3dFace);
                var outerFaces = new List<sd3dFace>();
                IsBuilt = true;
                IsClipped = true;
                var invertedFaces = new List<sd3dFace>();
                for (int index = 0; index < EdgePointers2.Count; index++)
                {
                    if (!EdgePointers2[index].IsVisited)
                    {
                        EdgePointers2[index].IsVisited = true;
                        face = new sd3dFace();
                        face.IsFlipped = true;
                        face.Intersections = new Support.FaceRegion();
                        face.IsProcessed = true;
                        face.FaceId = FaceId;
                        face.SourceSolid = OwnerSolid;
                        HasOpenLoop = false;
                        sd3dEdgePointer edgePointer = EdgePointers2[index];
                        while (true)
                        {
                            if (edgePointer == null)
                            {
                                return null;
                            }
                            face.AddEdgePointer(edgePointer.GetEdge(), edgePointer.get_dir(), edgePointer.onFace);
                            face.EdgePointers2[face.EdgePointers2.Count - 1].intersect = edgePointer.intersect;
                            face.EdgePointers2[face.EdgePointers2.Count - 1].copyNewEdge(edgePointer);
                            bool found = false;
                            for (int vertexIndex = 0; vertexIndex < face.VertexList.Count; vertexIndex++)
                            {
                                if (face.VertexList[vertexIndex] == edgePointer.FirstVertex())
                                {
                                    found = true;
                                    break;
                                }
                            }
                            if (!found)
                            {
                                face.AddVertexUnique(edgePointer.FirstVertex());
                            }
                            // Reaching the start vertex does not close the loop outright. A probe
                            // with an empty primary list asks whether another unvisited
                            // EdgePointers2 use leaves this vertex; if there is none, the loop
                            // closes.
                            if (edgePointer.SecondVertex() == EdgePointers2[index].FirstVertex())
                            {
                                var noCandidates = new List<sd3dEdgePointer>();
                                sd3dEdgePointer continuation = SelectNextEdge(edgePointer, noCandidates, EdgePointers2);
                                if (continuation == null)
                                {
                                    break;
                                }
                                // The probe marked its find visited, so that mark is cleared to
                                // leave the use for a real step. The loop still closes if the
                                // piece has an intersecting edge or holds as many uses as
                                // EdgePointers2, e.g. 6 of 6. Otherwise tracing goes on through
                                // the start vertex, so one piece can pass it more than once.
                                continuation.IsVisited = false;
                                if (face.HasIntersectingEdge() || face.EdgePointers2.Count == EdgePointers2.Count)
                                {
                                    break;
                                }
                            }
                            sd3dEdgePointer nextEdge = SelectNextEdge(edgePointer, EdgePointers, EdgePointers2);
                            edgePointer = nextEdge;
                        }

                        // Here the plane is always recomputed by AlignPlaneWith, with or without
                        // holes.
                        face.AlignPlaneWith(this);
                        face.IsFlagged = face.IsOnOuterSide(this);
                        face.ResetEdgeUseFlags();
                        face.IsBuilt = true;
                        bool sameDirection = sdGeometry.sdMath.DotProductDirection(GetRationalNormal(), face.GetRationalNormal());
                        if (sameDirection)
                        {
                            if (face.IsFlagged)
                            {
                                face.IsFlagged = true;
                                face.BuildDisplayFace();
                                outerFaces.Add(face);
                            }
                            else
                            {
                                outerFaces.Add(face);
                                face.IsFlagged = false;
                                face.BuildDisplayFace();
                            }
                        }
                        else
                        {
                            face.IsInside = true;
                            invertedFaces.Add(face);
                        }
                    }
                }
                for (int index = 0; index < EdgePointers.Count; index++)
                {
                    if (!EdgePointers[index].IsVisited)
                    {
                        EdgePointers[index].IsVisited = true;
                        HasOpenLoop = false;
                        face = new sd3dFace();
                        face.IsFlipped = true;
                        face.FaceId = FaceId;
                        face.Intersections = new Support.FaceRegion();
                        face.SourceSolid = OwnerSolid;
                        face.IsProcessed = true;
                        sd3dEdgePointer edgePointer = EdgePointers[index];
                        while (true)
                        {
                            if (edgePointer == null)
                            {
                                return null;
                            }
                            face.EdgePointers2.Add(edgePointer);
                            face.AddVertexUnique(edgePointer.FirstVertex());
                            if (edgePointer.SecondVertex() == EdgePointers[index].FirstVertex())
                            {
                                break;
                            }
                            sd3dEdgePointer nextEdge = FindNextEdge(edgePointer, EdgePointers);
                            edgePointer = nextEdge;
                        }

                        // No vertex-count check is made in this pass; every loop is aligned and
                        // then sorted by direction.
                        face.AlignPlaneWith(this);
                        face.IsBuilt = true;
                        face.ResetEdgeUseFlags();
                        bool sameDirection = sdGeometry.sdMath.DotProductDirection(GetRationalNormal(), face.GetRationalNormal());
                        if (sameDirection)
                        {
                            face.IsFlagged = face.IsOnOuterSide(this);
                            if (face.IsFlagged)
                            {
                                face.IsFlagged = true;
                                face.BuildDisplayFace();
                                outerFaces.Add(face);
                            }
                            else
                            {
                                face.IsFlagged = false;
                                outerFaces.Add(face);
                                face.BuildDisplayFace();
                            }
                        }
                        else
                        {
                            face.IsFlagged = face.IsOnOuterSide(this);
                            invertedFaces.Add(face);
                        }
                    }
                }
                if (invertedFaces.Count > 0)
                {
                    invertedFaces.AddRange(outerFaces);
                    // Pieces whose normal IsOrigin, a zero vector, are dropped before resolving.
                    // The loop runs backward so RemoveAt never shifts an entry not yet checked.
                    for (int index = invertedFaces.Count - 1; index >= 0; index--)
                    {
                        if (invertedFaces[index].GetRationalNormal().IsOrigin())
                        {
                            invertedFaces.RemoveAt(index);
                        }
                    }
                    var faceSet = new Algorithms.FaceSet(invertedFaces);
                    outerFaces.Clear();
                    // ResolveFaces gets the ForwardMatrix and InverseMatrix last built by
                    // BuildCoordinateSystem on this face; this method does not build them. Unlike
                    // MergeFaces, no side is recomputed afterward.
                    outerFaces = faceSet.ResolveFaces(ForwardMatrix, InverseMatrix);
                }
                // Every piece is unlinked from this face, owned by and added to OwnerSolid, and
                // set unprocessed, so SplitFace will work on it instead of returning early.
                for (int faceIndex = 0; faceIndex < outerFaces.Count; faceIndex++)
                {
                    var outerFace = outerFaces[faceIndex];
                    for (int edgeIndex = 0; edgeIndex < outerFace.EdgePointers2.Count; edgeIndex++)
                    {
                        sd3dEdgePointer edgePointer = outerFace.EdgePointers2[edgeIndex];
                        edgePointer.RemoveFaceFromEdge(this);
                        edgePointer.FirstVertex().RemoveFace(this);
                    }
                    outerFace.OwnerSolid = OwnerSolid;
                    OwnerSolid.Faces.Add(outerFace);
                    outerFace.IsProcessed = false;
                }
                // This face leaves its solid's face list once its pieces are in, and IsProcessed
                // keeps a repeat call from splitting it again.
                OwnerSolid.Faces.Remove(this);
                IsProcessed = true;
                return outerFaces;
            }

            /// <summary>
            /// Returns false as soon as any use's edge is Visited or IsFresh, and true otherwise,
            /// including for a face with no uses.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal bool AllEdgesPlain()
            {
                for (int index = 0; index < EdgePointers2.Count; index++)
                {
                    sd3dEdge edge = EdgePointers2[index].GetEdge();
                    if (edge.Visited || edge.IsFresh)
                    {
                        return false;
                    }
                }
                return true;
            }

            /// <summary>
            /// Returns the first unvisited candidate that starts at current's end vertex and lies
            /// on a different edge, marking it visited. When several match, list order decides;
            /// null means none. It reads no state of the face.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static sd3dEdgePointer FindNextEdge(sd3dEdgePointer current, List<sd3dEdgePointer> candidates)
            {
                for (int index = 0; index < candidates.Count; index++)
                {
                    var candidate = candidates[index];
                    if (!candidate.IsVisited && candidate.FirstVertex() == current.SecondVertex() && candidate.GetEdge() != current.GetEdge())
                    {
                        candidate.IsVisited = true;
                        return candidate;
                    }
                }
                return null;
            }

            /// <summary>
            /// Picks the next use after current among unvisited uses that start at current's end
            /// vertex, marks it visited and returns it, or returns null when none qualifies.
            /// Candidates are gathered in tiers, each tried only if the one before found nothing:
            /// uses on a different edge from primary and secondary together, then same-edge uses
            /// allowed in secondary, then in primary.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal sd3dEdgePointer SelectNextEdge(sd3dEdgePointer current, List<sd3dEdgePointer> primary, List<sd3dEdgePointer> secondary)
            {
                var candidates = new List<sd3dEdgePointer>();
                try
                {
                    for (int index = 0; index < primary.Count; index++)
                    {
                        if (!primary[index].IsVisited && primary[index].FirstVertex() == current.SecondVertex() && primary[index].GetEdge() != current.GetEdge())
                        {
                            candidates.Add(primary[index]);
                        }
                    }
                    for (int index = 0; index < secondary.Count; index++)
                    {
                        if (!secondary[index].IsVisited && secondary[index].FirstVertex() == current.SecondVertex() && secondary[index].GetEdge() != current.GetEdge())
                        {
                            candidates.Add(secondary[index]);
                        }
                    }
                    if (candidates.Count == 0)
                    {
                        // These relaxed tiers admit a use on current's own edge, which, starting
                        // at current's end vertex, runs back along it, so a loop can turn around
                        // when nothing else continues.
                        for (int index = 0; index < secondary.Count; index++)
                        {
                            if (!secondary[index].IsVisited && secondary[index].FirstVertex() == current.SecondVertex())
                            {
                                candidates.Add(secondary[index]);
                            }
                        }
                    }
                    if (candidates.Count == 0)
                    {
                        for (int index = 0; index < primary.Count; index++)
                        {
                            if (!primary[index].IsVisited && primary[index].FirstVertex() == current.SecondVertex())
                            {
                                candidates.Add(primary[index]);
                            }
                        }
                    }
                    if (candidates.Count > 0)
                    {
                        // A single candidate is taken without building the coordinate system or
                        // measuring angles.
                        if (candidates.Count == 1)
                        {
                            candidates[0].IsVisited = true;
                            return candidates[0];
                        }
                        // With several candidates the turn is measured in this face's frame.
                        // BuildCoordinateSystem refreshes InverseMatrix, the reference angle comes
                        // from current's start-to-end, and each candidate is measured
                        // end-to-start.
                        BuildCoordinateSystem();
                        sdMatrixRat matrix = InverseMatrix;
                        sd3dEdgePointer best = candidates[0];
                        Point3DRat start = current.GetFirstVertex();
                        Point3DRat end = current.GetSecondVertex();
                        double referenceAngle = GetAngleRat(start, end, matrix);
                        start = candidates[0].GetFirstVertex();
                        end = candidates[0].GetSecondVertex();
                        double angle = GetAngleRat(end, start, matrix);
                        // An angle below the reference is raised by 360, and the smallest turn
                        // wins. For example, a reference of 90 with candidates at 45 and 180 gives
                        // turns 315 and 90, so the 180 candidate is chosen. On equal turns the
                        // earlier candidate stays, since the comparison is strict.
                        if (angle < referenceAngle)
                        {
                            angle += 360d;
                        }
                        double bestTurn = angle - referenceAngle;
                        for (int index = 1; index < candidates.Count; index++)
                        {
                            start = candidates[index].GetFirstVertex();
                            end = candidates[index].GetSecondVertex();
                            angle = GetAngleRat(end, start, matrix);
                            if (angle < referenceAngle)
                            {
                                angle += 360d;
                            }
                            double turn = angle - referenceAngle;
                            if (turn < bestTurn)
                            {
                                bestTurn = turn;
                                best = candidates[index];
                            }
                        }
                        best.IsVisited = true;
                        return best;
                    }
                }
                catch (Exception)
                {
                }
                return null;
            }
        }
    }
