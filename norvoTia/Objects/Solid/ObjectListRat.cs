/*
 * Runs a boolean operation between two solids over a shared working set of faces. Faces are
 * collected without duplicates and subdivided by a fixed sequence of per-face passes. They are
 * then processed into a result solid either in parallel or sequentially. Public flags switch
 * individual steps on or off and are copied between instances. SpatialIndex, SecondaryFaces and
 * pendingFaces are handed to every per-face step and to the final bucket check.
 */
namespace norvoTia.Objects.Solid
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using App.Geometry.Splitting;

    [Serializable]
    public class ObjectListRat
    {
        public bool NoObtree = true;
        public bool HeightMapUse;

        public bool HalfSpaceTesting;
        public bool IgnoreRemoveStraighLinePoint;
        public bool NoVaridation;
        public bool IgnoreFailFaceSubdivision;
        public bool IgnoreSearchingSecondaryAndFace;
        public bool IgnoreFailFaceContainment;
        public bool UnderFaceContainment;
        public bool CheckDisplayFaceVaridation;
        public bool DirectFace;

        public bool DontCheckForContainment;

        /// <summary>
        /// Handed to face processing and building, and read at the end by CheckAllBuckets and by
        /// MarkVertices through its Vertices list.
        /// </summary>
        internal FaceRegistry SpatialIndex = new FaceRegistry();
        internal List<sd3dFace> Faces = new List<sd3dFace>();

        internal List<sd3dFace> SecondaryFaces = new List<sd3dFace>();
        /// <summary>
        /// Cleared at the start of each TryOperate call and passed to every per-face step;
        /// ClearFaceData later walks it.
        /// </summary>
        private List<sd3dFace> pendingFaces = new List<sd3dFace>();

        /// <summary>
        /// Static, so one value is shared by every instance.
        /// </summary>
        public static double floatingPointFactor = 1;

        public ObjectListRat()
        {
        }

        /// <summary>
        /// Copies only the flags; the face lists and index of the new instance start empty.
        /// </summary>
        public ObjectListRat(ObjectListRat ol)
        {
            CopyStatesFromOtherObjectList(ol);
        }

        /// <summary>
        /// Copies all twelve public flags; faces, secondary faces, pending faces and the index are
        /// left untouched.
        /// </summary>
        internal void CopyStatesFromOtherObjectList(ObjectListRat a)
        {
            NoObtree = a.NoObtree;
            HalfSpaceTesting = a.HalfSpaceTesting;
            IgnoreRemoveStraighLinePoint = a.IgnoreRemoveStraighLinePoint;
            NoVaridation = a.NoVaridation;
            IgnoreFailFaceSubdivision = a.IgnoreFailFaceSubdivision;
            IgnoreSearchingSecondaryAndFace = a.IgnoreSearchingSecondaryAndFace;
            IgnoreFailFaceContainment = a.IgnoreFailFaceContainment;
            UnderFaceContainment = a.UnderFaceContainment;
            HeightMapUse = a.HeightMapUse;
            DirectFace = a.DirectFace;
            DontCheckForContainment = a.DontCheckForContainment;
            CheckDisplayFaceVaridation = a.CheckDisplayFaceVaridation;
        }

        /// <summary>
        /// Empties all four collections so the instance can be reused for another operation.
        /// </summary>
        internal void ClearAll()
        {
            Faces.Clear();
            SecondaryFaces.Clear();
            SpatialIndex.Clear();
            pendingFaces.Clear();
        }

        /// <summary>
        /// Linear scan, so adding n faces through AddFace costs on the order of n squared
        /// comparisons.
        /// </summary>
        internal bool ContainsFace(sd3dFace a)
        {
            for (int b = 0; b < Faces.Count; b++)
            {
                if (Faces[b] == a)
                {
                    return true;
                }
            }

            return false;
        }

        internal void AddFace(sd3dFace a)
        {
            if (!ContainsFace(a))
            {
                Faces.Add(a);
            }
        }

        /// <summary>
        /// The pass order matters: endpoints are merged and duplicate split edges removed before
        /// edges are resolved, and resolution runs a second time after intersecting edges are split
        /// and vertices merged. Faces created along the way go into newFaces and join Faces only at
        /// the end, so they skip every pass of this call.
        /// </summary>
        internal void SubdivideFaces()
        {
            var newFaces = new List<sd3dFace>();
            for (int b = 0; b < Faces.Count; b++)
            {
                Faces[b].MergeCoincidentEndpoints();
            }

            for (int b = 0; b < Faces.Count; b++)
            {
                Faces[b].RemoveDuplicateSplitEdges();
            }

            #region Void Containments

            for (int b = 0; b < Faces.Count; b++)
            {
                Faces[b].ResolveSplitEdges(newFaces, this);
            }

            for (int b = 0; b < Faces.Count; b++)
            {
                Faces[b].SplitIntersectingEdges();
            }

            for (int b = 0; b < Faces.Count; b++)
            {
                Faces[b].RefreshVertices(newFaces, this);
            }

            for (int b = 0; b < Faces.Count; b++)
            {
                Faces[b].MergeCoincidentVertices();
            }

            for (int b = 0; b < Faces.Count; b++)
            {
                Faces[b].RemoveDuplicateSplitEdges();
            }

            for (int b = 0; b < Faces.Count; b++)
            {
                Faces[b].ResolveSplitEdges(newFaces, this);
            }

            #endregion Void Containments

            Faces.AddRange(newFaces);
        }

        /// <summary>
        /// Returns false when any face fails to build, when the final bucket check fails, or when
        /// any exception is thrown.
        /// </summary>
        internal bool TryOperateParallel(sd3dSolid a, sd3dSolid b, sd3dSolid c, BooleanOperations.BooleanOperation2 d)
        {
            try
            {
                bool fail = false;
                pendingFaces.Clear();
                SubdivideFaces();

                // Walks backwards so RemoveAt does not shift unvisited faces; removing index 5
                // moves index 6 down to 5, which has already been visited.
                for (int e = Faces.Count - 1; e >= 0; e--)
                {
                    // With IgnoreFailFaceSubdivision on and HalfSpaceTesting off, faces whose
                    // source solid has Kind 11 are dropped without processing; the other faces are
                    // dropped when ProcessFace returns true.
                    if (IgnoreFailFaceSubdivision && !HalfSpaceTesting && Faces[e].SourceSolid.Kind == 11)
                    {
                        Faces.RemoveAt(e);
                    }
                    else if (Faces[e].ProcessFace(c, SecondaryFaces, d, SpatialIndex, a, b, pendingFaces, this))
                    {
                        Faces.RemoveAt(e);
                    }
                }

                // Iterations only ever set fail to true, so one failing face is enough to fail the
                // whole call. All iterations share SecondaryFaces, SpatialIndex and pendingFaces.
                Parallel.For(0, Faces.Count, m =>
                {
                    if (!Faces[m].BuildFaces(c, SecondaryFaces, d, SpatialIndex, a, b, pendingFaces, this))
                    {
                        fail = true;
                    }
                });

                // Runs sequentially, after every face is built and before any face is merged.
                for (int e = 0; e < Faces.Count; e++)
                {
                    Faces[e].RelinkEdges();
                }

                Parallel.For(0, Faces.Count, MergeFace);

                for (int e = 0; e < Faces.Count; e++)
                {
                    Faces[e].AssignFaces(c, SpatialIndex);
                }

                // Checked only after relinking, merging and assignment have run for every face, so
                // those steps happen even when building failed.
                if (fail)
                {
                    return false;
                }

                c.ProcessVertices(this);
                // Deleted faces are removed from both inputs whether or not the containment step
                // runs.
                if (!DontCheckForContainment)
                {
                    a.ApplyBooleanOperation(b, c, this);
                    b.ApplyBooleanOperation(a, c, this);
                    c.MergeSolids(a, b);
                }
                a.RemoveDeletedFaces();
                b.RemoveDeletedFaces();
                // This flag skips the final bucket check and reports success.
                if (IgnoreFailFaceSubdivision)
                {
                    return true;
                }

                return SpatialIndex.CheckAllBuckets(a, b, c, d, pendingFaces);
            }
            catch (Exception e)
            {
                Console.WriteLine("Fail");
                return false;
            }
        }

        /// <summary>
        /// Unlike the parallel path, no faces are removed from Faces: Kind 11 faces are skipped
        /// under the same flag conditions, and the first failing SplitFace ends the call before any
        /// vertices are processed.
        /// </summary>
        internal bool TryOperateSequential(sd3dSolid a, sd3dSolid b, sd3dSolid c, BooleanOperations.BooleanOperation2 d)
        {
            try
            {
                pendingFaces.Clear();
                SubdivideFaces();
                for (int e = 0; e < Faces.Count; e++)
                {
                    if (!IgnoreFailFaceSubdivision || HalfSpaceTesting || Faces[e].SourceSolid.Kind != 11)
                    {
                        if (!Faces[e].SplitFace(c, SecondaryFaces, d, SpatialIndex, a, b, pendingFaces, this))
                        {
                            return false;
                        }
                    }
                }

                c.ProcessVertices(this);
                if (!DontCheckForContainment)
                {
                    a.ApplyBooleanOperation(b, c, this);
                    b.ApplyBooleanOperation(a, c, this);
                    c.MergeSolids(a, b);
                }

                a.RemoveDeletedFaces();
                b.RemoveDeletedFaces();
                if (IgnoreFailFaceSubdivision)
                {
                    return true;
                }

                return SpatialIndex.CheckAllBuckets(a, b, c, d, pendingFaces);
            }
            catch (Exception e)
            {
                Console.WriteLine("Fail");
                return false;
            }
        }

        /// <summary>
        /// The dictionary holds vertices already handled, so a vertex is visited once across calls
        /// that share it. Vertices with Intersect set are skipped and never recorded. CollectFaces
        /// runs twice for each new vertex, once before and once after it is recorded.
        /// </summary>
        internal void MarkVertices(sd3dSolid a, Dictionary<sd3dVertex, bool> b)
        {
            for (int c = 0; c < SpatialIndex.Vertices.Count; c++)
            {
                sd3dVertex d = SpatialIndex.Vertices[c];
                if (!b.ContainsKey(d) && !d.Intersect)
                {
                    SpatialIndex.Vertices[c].CollectFaces(a, this);
                    b.Add(d, true);
                    SpatialIndex.Vertices[c].CollectFaces(a, this);
                }
            }
        }

        /// <summary>
        /// Returns at once when IgnoreRemoveStraighLinePoint is set. Otherwise an exception from
        /// one face is swallowed, so the remaining pending faces are still grouped.
        /// </summary>
        internal void ClearFaceData()
        {
            if (IgnoreRemoveStraighLinePoint)
            {
                return;
            }

            for (int a = 0; a < pendingFaces.Count; a++)
            {
                try
                {
                    pendingFaces[a].GroupCollinearEdges(null);
                }
                catch (Exception e)
                {
                }
            }
        }

        /// <summary>
        /// Same duplicate rule as AddFace, applied to the secondary list.
        /// </summary>
        internal void AddSecondaryFace(sd3dFace a)
        {
            for (int b = 0; b < SecondaryFaces.Count; b++)
            {
                if (SecondaryFaces[b] == a)
                {
                    return;
                }
            }

            SecondaryFaces.Add(a);
        }

        /// <summary>
        /// Wraps MergeFaces in the int-index form that Parallel.For takes.
        /// </summary>
        private void MergeFace(int a)
        {
            Faces[a].MergeFaces();
        }
    }
}
