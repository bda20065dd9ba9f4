/*
 * Runs solid Boolean operations (union, intersection, subtraction) between a target solid and one
 * figure solid, and builds primitive and revolved solids for the draw area. ExecuteBoolean applies
 * any pending transform to each input, splits it into unconnected parts and takes a backup. It
 * then combines the parts for the chosen operation and merges the surviving parts into one new
 * attached solid. On any failed step the inputs are restored from their backups and null is
 * returned. The helpers collect face pairs whose bounds overlap, choosing a strategy by face
 * count, and process those pairs in parallel and sequential passes, restoring both solids if
 * anything throws.
 */
using norvoTia;
using norvoTia.Main;
using norvoTia.External.Rendering;
using norvoTia.sdGeometry;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Dynamic;
using norvoTia.Time;
using System.Runtime.CompilerServices;
using norvoTia.Objects.Solid;
using norvoTia.Objects;
using System.Linq;


namespace norvoTia.Main
{
    #region Solid Object Drawing

    public partial class sdDrawArea : IDrawArea
    {
        /// <summary>
        /// and, sub, or 연산을 실행한다.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal norvoTia.Objects.Solid.sd3dSolid ExecuteBoolean(norvoTia.Objects.Solid.sd3dSolid _TargetSolid, List<norvoTia.Objects.Solid.sd3dSolid> ListFigureSolid, BooleanOperations.BooleanOperation2 actionkind, bool KeepTargetSolid, bool KeepListFigureSolid, norvoTia.Objects.Solid.ObjectListRat InterSegObj, bool createsolid)
        {
            // A null InterSegObj is replaced with an empty list, because the union branch passes
            // it straight into ComputeInterferencePairs, which reads its flags.
            if (InterSegObj == null) InterSegObj = new norvoTia.Objects.Solid.ObjectListRat();
            // With no figure, the target is returned as it is, and no transform, backup or removal
            // is applied to it.
            if (ListFigureSolid.Count == 0) return _TargetSolid;
            // Only a single figure is processed. Any other count returns null, which is also why
            // ListFigureSolid[0] can be used at the end as the figure.
            if (ListFigureSolid.Count != 1) return null;

            TimeGetTimeObj test = new TimeGetTimeObj();
            test.GetBeginTime();
            // 여러개의 교차 솔리드 UI 노드를 따로 분리하여 각 노드별로 개별적으로 and  or sub 연산을 수행한다.

            List<norvoTia.Objects.Solid.sd3dSolid> ListSeparateTargetSolid = new List<norvoTia.Objects.Solid.sd3dSolid>();
            List<norvoTia.Objects.Solid.sd3dSolid> ListSeparateFigureSolid = new List<norvoTia.Objects.Solid.sd3dSolid>();

            // The pending transform is applied first, so both the separated parts and the backup
            // hold the transformed geometry. Every failure path later calls RestoreBackup to
            // return to this state.
            _TargetSolid.ApplyPendingTransform();
            // A target made of disjoint pieces yields one part per piece. Each part then takes
            // part in the operation on its own.
            ListSeparateTargetSolid.AddRange(_TargetSolid.SeparateUnConnectedPart());
            _TargetSolid.CreateBackup();

            int i;
            // The figures get the same preparation as the target. Because of the count check
            // above, this loop runs exactly once.
            for (i = 0; i < ListFigureSolid.Count; i++)
            {
                ListFigureSolid[i].ApplyPendingTransform();
                ListSeparateFigureSolid.AddRange(ListFigureSolid[i].SeparateUnConnectedPart());
                ListFigureSolid[i].CreateBackup();
            }

            test.GetEndTime();

            int j;

            if (actionkind == BooleanOperations.BooleanOperation2.Union)
            {
                int p, p2;
                norvoTia.Objects.Solid.sd3dSolid sd;


                // Containment pruning only happens when either side split into several parts. With
                // one part on each side, the pair goes straight to the fold below.
                if (ListSeparateFigureSolid.Count != 1 || ListSeparateTargetSolid.Count != 1)
                {
                    // Indices are rebuilt on every part before ComputeInterferencePairs reads
                    // their faces.
                    for (p = ListSeparateFigureSolid.Count - 1; p >= 0; p--)
                        ListSeparateFigureSolid[p].RebuildIndices();
                    for (p = ListSeparateTargetSolid.Count - 1; p >= 0; p--)
                        ListSeparateTargetSolid[p].RebuildIndices();

                    int k;
                    double anDist;
                    List<norvoTia.Objects.Solid.sdInterectPairRat> ls;
                    double andDist;

                    // Both loops run backwards, so a RemoveAt at the current index does not shift
                    // any part still to be visited.
                    for (k = ListSeparateFigureSolid.Count - 1; k >= 0; k--)
                    {
                        // The bounding-box diagonal serves as a size measure. For example, min
                        // (0,0,0) and max (3,4,0) give 5.
                        anDist = ListSeparateFigureSolid[k].maxBoundPoint.Distance(ListSeparateFigureSolid[k].minBoundPoint);

                        for (p2 = ListSeparateTargetSolid.Count - 1; p2 >= 0; p2--)
                        {
                            ls = new List<norvoTia.Objects.Solid.sdInterectPairRat>();
                            andDist = ListSeparateTargetSolid[p2].maxBoundPoint.Distance(ListSeparateTargetSolid[p2].minBoundPoint);

                            // ls gets the face pairs whose bounds overlap. An empty list means no
                            // faces meet, so the two parts are either apart or one lies wholly
                            // inside the other.
                            ComputeInterferencePairs(ls, ListSeparateFigureSolid[k], ListSeparateTargetSolid[p2], InterSegObj);

                            if (ls.Count == 0)
                            {
                                // Only the larger part can enclose the smaller one, so only that
                                // direction is tested. For example, a figure diagonal of 10
                                // against a target diagonal of 4 checks whether the figure
                                // contains the target. If it does, the target part is dropped
                                // because it adds nothing to the union.
                                if (anDist > andDist)
                                {
                                    if (ListSeparateFigureSolid[k].ContainsSolid(ListSeparateTargetSolid[p2]) == true)
                                        ListSeparateTargetSolid.RemoveAt(p2);

                                }
                                else
                                {
                                    if (ListSeparateTargetSolid[p2].ContainsSolid(ListSeparateFigureSolid[k]) == true)
                                    {
                                        // A figure part inside a target part is dropped. The break
                                        // is needed because index k no longer names a valid part
                                        // for the inner loop; the outer loop continues with k - 1.
                                        ListSeparateFigureSolid.RemoveAt(k);
                                        break;
                                    }
                                }
                            }

                        }
                    }
                }
                // All remaining parts are folded left to right into one solid, so unionParts[0] is
                // the seed. The order of targets followed by figures decides which part comes
                // first.
                List<norvoTia.Objects.Solid.sd3dSolid> unionParts = new List<norvoTia.Objects.Solid.sd3dSolid>();
                unionParts.AddRange(ListSeparateTargetSolid);
                unionParts.AddRange(ListSeparateFigureSolid);

                // The target list is emptied here so that after the fold it holds only the copy of
                // the result. As a consequence, the failure cleanup below clears only the figure
                // parts.
                ListSeparateTargetSolid.Clear();

                sd = unionParts[0];
                for (p = 1; p < unionParts.Count; p++)
                {
                    // The running solid sd is combined with the next part in turn. With parts [T,
                    // F], this means one call on (T, F). A null result at any step abandons the
                    // whole operation.
                    sd = SubtractKeepingResult(sd, unionParts[p], null);
                    if (sd == null)
                    {
                        // Failure path: the separated parts lose their geometry, and each original
                        // is restored from its backup and re-initialised before null is returned.
                        List<norvoTia.Objects.Solid.sd3dSolid> InitalizeAllSolid = new List<norvoTia.Objects.Solid.sd3dSolid>();
                        InitalizeAllSolid.AddRange(ListSeparateFigureSolid);
                        InitalizeAllSolid.AddRange(ListSeparateTargetSolid);
                        DisposeSolids(InitalizeAllSolid);

                        _TargetSolid.RestoreBackup();
                        _TargetSolid.SetInitialize();

                        for (j = 0; j < ListFigureSolid.Count; j++)
                        {
                            ListFigureSolid[j].RestoreBackup();
                            ListFigureSolid[j].SetInitialize();
                        }
                        return null;
                    }
                }

                // The fold result is cloned into the now empty target list, so the shared assembly
                // code below sees exactly one part.
                norvoTia.Objects.Solid.sd3dSolid copyAndSolid = (sd.Clone() as norvoTia.Objects.Solid.sd3dSolid);
                ListSeparateTargetSolid.Add(copyAndSolid);

            }
            else if (actionkind == BooleanOperations.BooleanOperation2.Intersection)
            {
                // Pieces from every pair of target part and figure part are gathered here. They
                // replace the target parts only after all pairs are done.
                List<norvoTia.Objects.Solid.sd3dSolid> newListSolid = new List<norvoTia.Objects.Solid.sd3dSolid>();

                for (int k = 0; k < ListSeparateFigureSolid.Count; k++)
                {
                    for (int p = ListSeparateTargetSolid.Count - 1; p >= 0; p--)
                    {
                        // In this branch, target parts are split with SplitSolids2 but are never
                        // removed from the list. The emptiness check after the inner loop
                        // therefore only exits when there were no target parts to begin with.
                        List<norvoTia.Objects.Solid.sd3dSolid> lists = SplitSolids2(ListSeparateTargetSolid[p], ListSeparateFigureSolid[k]);
                        if (lists == null)
                        {
                            // A null split means failure: the original inputs are restored from
                            // their backups and null is returned.
                            _TargetSolid.RestoreBackup();
                            _TargetSolid.SetInitialize();

                            for (j = 0; j < ListFigureSolid.Count; j++)
                            {
                                ListFigureSolid[j].RestoreBackup();
                                ListFigureSolid[j].SetInitialize();
                            }
                            return null;
                        }
                        else
                        {
                            newListSolid.AddRange(lists);
                        }

                    }
                    if (ListSeparateTargetSolid.Count == 0)
                        break;
                }

                // The target parts are swapped for the collected pieces; these pieces form the
                // intersection result.
                ListSeparateTargetSolid.Clear();
                ListSeparateTargetSolid.AddRange(newListSolid);
            }
            else    // Then 뺴기
            {
                // Each figure part cuts all current target parts, and each cut target part is
                // replaced by its pieces. With figure parts F1 and F2, F2 therefore cuts the
                // pieces left over from F1, not the original part.
                for (int k = 0; k < ListSeparateFigureSolid.Count; k++)
                {
                    // New pieces are collected per figure part and only added after the inner
                    // loop, so that loop never re-cuts pieces it has just produced.
                    List<norvoTia.Objects.Solid.sd3dSolid> newListSolid = new List<norvoTia.Objects.Solid.sd3dSolid>();
                    for (int p = ListSeparateTargetSolid.Count - 1; p >= 0; p--)
                    {
                        List<norvoTia.Objects.Solid.sd3dSolid> lists = SplitSolids(ListSeparateTargetSolid[p], ListSeparateFigureSolid[k]);

                        if (lists == null)
                        {

                            // Failure path: all separated parts are cleared, and the originals are
                            // restored and re-initialised before null is returned.
                            List<norvoTia.Objects.Solid.sd3dSolid> InitalizeAllSolid = new List<norvoTia.Objects.Solid.sd3dSolid>();
                            InitalizeAllSolid.AddRange(ListSeparateFigureSolid);
                            InitalizeAllSolid.AddRange(ListSeparateTargetSolid);
                            DisposeSolids(InitalizeAllSolid);

                            _TargetSolid.RestoreBackup();
                            _TargetSolid.SetInitialize();

                            for (j = 0; j < ListFigureSolid.Count; j++)
                            {
                                ListFigureSolid[j].RestoreBackup();
                                ListFigureSolid[j].SetInitialize();
                            }
                            return null;
                        }
                        else
                        {
                            // The target part that was cut is cleared and removed. Iterating
                            // backwards keeps the remaining indices valid.
                            ListSeparateTargetSolid[p].ClearGeometry();
                            ListSeparateTargetSolid.RemoveAt(p);

                            for (j = 0; j < lists.Count; j++)
                            {
                                // The pieces' bounds are refreshed so the next figure part splits
                                // them against their actual extent.
                                lists[j].UpdateBounds();
                            }

                            newListSolid.AddRange(lists);
                        }
                    }
                    ListSeparateTargetSolid.AddRange(newListSolid);
                    // Once nothing of the target is left, the remaining figure parts are skipped.
                    if (ListSeparateTargetSolid.Count == 0)
                        break;
                }
            }

            sd3dSolid resultSolid = new sd3dSolid();
            // A single part is returned as a clone. Several parts are merged into one solid by
            // moving their faces, vertices and edges across. Either way the result is initialised:
            // a part that SplitSolids copied with Clone2 (no face was cut) has no triangles.
            if (ListSeparateTargetSolid.Count == 1)
            {
                resultSolid = (ListSeparateTargetSolid[0].Clone() as norvoTia.Objects.Solid.sd3dSolid);
                resultSolid.SetInitialize();
            }
            else
            {
                // If no target part is left, for example after a subtraction that removed
                // everything, resultSolid stays empty but is still initialised, attached and
                // returned.
                for (j = 0; j < ListSeparateTargetSolid.Count; j++)
                {
                    // The faces, vertices and edges are moved into resultSolid by appending the
                    // same objects. Each face's OwnerSolid is then pointed at resultSolid, so the
                    // faces stop referring to the part they came from.
                    resultSolid.Faces.AddRange(ListSeparateTargetSolid[j].Faces);
                    for (int t = 0; t < ListSeparateTargetSolid[j].Faces.Count; t++)
                    {
                        ListSeparateTargetSolid[j].Faces[t].OwnerSolid = resultSolid;
                    }

                    resultSolid.Vertices.AddRange(ListSeparateTargetSolid[j].Vertices);
                    resultSolid.Edges.AddRange(ListSeparateTargetSolid[j].Edges);
                }
                resultSolid.SetInitialize();
            }

            // An input that is not kept loses its geometry and is removed from the draw area. An
            // input that is kept goes back to its pre-operation backup.
            if (KeepTargetSolid == false)
            {
                _TargetSolid.ClearGeometry();
                RemoveObj(_TargetSolid);
            }
            else
            {
                _TargetSolid.RestoreBackup();
                _TargetSolid.SetInitialize();
            }

            if (KeepListFigureSolid == false)
            {
                for (j = 0; j < ListFigureSolid.Count; j++)
                {
                    ListFigureSolid[j].ClearGeometry();
                    RemoveObj(ListFigureSolid[j]);
                }
            }
            else
            {
                for (j = 0; j < ListFigureSolid.Count; j++)
                {
                    ListFigureSolid[j].RestoreBackup();
                    ListFigureSolid[j].SetInitialize();
                }
            }

            // The separated figure parts are disposed through a separate list built from the
            // figure parts.
            List<norvoTia.Objects.Solid.sd3dSolid> list = new List<norvoTia.Objects.Solid.sd3dSolid>();
            list.AddRange(ListSeparateFigureSolid);
            for (int i2 = 0; i2 < list.Count; i2++)
            {
                list[i2].Dispose();
            }

            // The leftover target parts are cleared with ClearAndDeleteFile(true). By this point
            // their content has already been cloned or moved into resultSolid.
            for (i = 0; i < ListSeparateTargetSolid.Count; i++)
            {
                ListSeparateTargetSolid[i].ClearAndDeleteFile(true);
            }

            ListSeparateTargetSolid.Clear();
            ListSeparateFigureSolid.Clear();
            // The merged solid is attached only after all the temporary parts have been cleared.
            AttachEntity(resultSolid);

            BooleanOperations.BooleanOperation2 method;
            // All three branches copy the target's line colour, which is still readable even if
            // the target was removed. Any operation other than Union or Intersection is recorded
            // as Subtraction.
            if (actionkind == BooleanOperations.BooleanOperation2.Union)
            {
                method = BooleanOperations.BooleanOperation2.Union;
                resultSolid.LineColor.FromSystemColor(_TargetSolid.LineColor.RGBColor);
            }
            else if (actionkind == BooleanOperations.BooleanOperation2.Intersection)
            {
                method = BooleanOperations.BooleanOperation2.Intersection;
                resultSolid.LineColor.FromSystemColor(_TargetSolid.LineColor.RGBColor);
            }
            else
            {
                method = BooleanOperations.BooleanOperation2.Subtraction;
                resultSolid.LineColor.FromSystemColor(_TargetSolid.LineColor.RGBColor);
            }
            // When createsolid is set, the Boolean result is recorded against the target and the
            // single figure.
            if (createsolid)
                SetBooleanResult(_TargetSolid, ListFigureSolid[0], resultSolid, method);

            return resultSolid;
        }

        /// <summary>
        /// Chooses a pair-finding strategy from the product of the face counts, computed in ulong
        /// so that large counts cannot overflow. For example, 6000 × 6000 = 36,000,000, which
        /// exceeds the 30,000,000 limit and uses the brute-force registry path. 5000 × 5000 =
        /// 25,000,000 goes through parallel preparation and the pair matrix instead.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ComputeInterferencePairs(List<norvoTia.Objects.Solid.sdInterectPairRat> InterPair, norvoTia.Objects.Solid.sd3dSolid s1, norvoTia.Objects.Solid.sd3dSolid s2, norvoTia.Objects.Solid.ObjectListRat InterSegObj)
        {
            PairBuffer buffer = new PairBuffer();
            ulong countA = (ulong)s1.Faces.Count;
            ulong countB = (ulong)s2.Faces.Count;
            ulong product = countA * countB;
            if (product > 30 * 1000 * 1000)
            {
                ComputeInterferencePairsBruteForce(InterPair, s1, s2, InterSegObj);
            }
            else
            {
                TimeGetTimeObj test = new TimeGetTimeObj();
                test.GetBeginTime();

                buffer.tempParallel = new List<norvoTia.Objects.Solid.sd3dSolid>();
                buffer.tempParallel.Add(s1);
                buffer.tempParallel.Add(s2);
                // RunSolidTask runs on both solids at once: index 0 is s1 and index 1 is s2.
                // Parallel.For returns only after both have finished, so CollectPairsWithTree sees
                // both solids fully prepared.
                Parallel.For(0, buffer.tempParallel.Count, buffer.RunSolidTask);

                test.GetEndTime();
                CollectPairsWithTree(InterPair, s1, s2, InterSegObj);
            }
        }

        /// <summary>
        /// Prepares both solids in parallel and builds a spatial registry on s2. It then queries
        /// the registry for each face of s1 and keeps the candidates whose bounds really overlap,
        /// adding them as pairs with Priority 2.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ComputeInterferencePairsBruteForce(List<norvoTia.Objects.Solid.sdInterectPairRat> InterPair, norvoTia.Objects.Solid.sd3dSolid s1, norvoTia.Objects.Solid.sd3dSolid s2, norvoTia.Objects.Solid.ObjectListRat InterSegObj)
        {
            BruteForceBuffer buffer = new BruteForceBuffer();
            norvoTia.Objects.Solid.sdInterectPairRat newPair = null;

            TimeGetTimeObj test = new TimeGetTimeObj();
            test.GetBeginTime();

            buffer.tempParallel = new List<norvoTia.Objects.Solid.sd3dSolid>();
            buffer.tempParallel.Add(s1);
            buffer.tempParallel.Add(s2);
            Parallel.For(0, buffer.tempParallel.Count, buffer.RunSolidTaskAlt);

            // The registry on s2 must be refreshed before any query; its index is cleared again
            // after the loop.
            s2.RefreshRegistry();



            int i, j;
            Point3D pnt;
            double r;
            List<norvoTia.Objects.Solid.sd3dFace> cList;
            for (i = 0; i < s1.Faces.Count; i++)
            {
                var f = s1.Faces[i];
                // The query sphere is centred on the face's box and its radius is the box's full
                // diagonal. For example, bounds (0,0,0) to (2,0,0) give centre (1,0,0) and r = 2.
                pnt = f.BoundsMax.midPoint(f.BoundsMin);
                r = f.BoundsMax.Distance(f.BoundsMin);
                cList = s2.Registry.QueryFacesBetween(pnt, r, f.BoundsMin, f.BoundsMax);
                for (j = 0; j < cList.Count; j++)
                {
                    // Registry hits are only candidates. BoundsOverlap is the final test that
                    // decides whether a pair is added.
                    if ((f.BoundsOverlap(cList[j].BoundsMin, cList[j].BoundsMax, cList[j]) != false))
                    {
                        newPair = new norvoTia.Objects.Solid.sdInterectPairRat(f, cList[j]);
                        // In this path the pair stores face ids, in EdgeIndexA2 and EdgeIndexB
                        // only. The matrix path stores list positions instead, in all four index
                        // fields.
                        newPair.EdgeIndexA2 = f.FaceId;
                        newPair.EdgeIndexB = cList[j].FaceId;
                        newPair.Priority = 2;
                        InterPair.Add(newPair);
                    }
                }
            }
            s2.Registry.ClearIndex();
        }

        /// <summary>
        /// Allocates a pA × pB boolean matrix, but fills and reads it only when HalfSpaceTesting or
        /// NoObtree is set. Otherwise no pairs are added. At the 30,000,000-pair limit the matrix
        /// alone holds thirty million entries.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CollectPairsWithTree(List<norvoTia.Objects.Solid.sdInterectPairRat> InterPair, norvoTia.Objects.Solid.sd3dSolid pA, norvoTia.Objects.Solid.sd3dSolid pB, norvoTia.Objects.Solid.ObjectListRat InterSegObj)
        {
            FacePairMatrix matrix = new FacePairMatrix();
            matrix.SolidA = pA;
            matrix.SolidB = pB;

            TimeGetTimeObj test2 = new TimeGetTimeObj();
            test2.GetBeginTime();

            norvoTia.Objects.Solid.sdInterectPairRat newPair = null;

            matrix.allPair = new bool[pA.Faces.Count, pB.Faces.Count];

            if (InterSegObj.HalfSpaceTesting || InterSegObj.NoObtree)
            {
                TimeGetTimeObj test = new TimeGetTimeObj();
                test.GetBeginTime();
                // ComputeFacePairs is called once per pA face index and fills matrix.allPair.
                Parallel.For(0, pA.Faces.Count, matrix.ComputeFacePairs);

                test.GetEndTime();

                test.GetBeginTime();
                int i, k;
                // The scan after the parallel fill is sequential and row-major. Pairs are
                // therefore added ordered by pA face and then by pB face.
                for (i = 0; i < pA.Faces.Count; i++)
                {
                    for (k = 0; k < pB.Faces.Count; k++)
                    {
                        if (matrix.allPair[i, k] == true)
                        {
                            newPair = new norvoTia.Objects.Solid.sdInterectPairRat(pA.Faces[i], pB.Faces[k]);
                            newPair.Priority = 2;
                            newPair.EdgeIndexA2 = i;
                            newPair.EdgeIndexB = k;
                            newPair.EdgeIndexA = i;
                            newPair.EdgeIndexB2 = k;
                            InterPair.Add(newPair);
                        }
                    }
                }
                test.GetEndTime();
                test2.GetEndTime();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ProcessInterferencePairs(List<norvoTia.Objects.Solid.sdInterectPairRat> InterPair, norvoTia.Objects.Solid.sd3dSolid pA, norvoTia.Objects.Solid.sd3dSolid pB, norvoTia.Objects.Solid.sd3dSolid andSolid, norvoTia.Objects.Solid.ObjectListRat InterSegObj, BooleanOperations.BooleanOperation2 actionkind)
        {
            return ProcessInterferencePairsCore(InterPair, pA, pB, andSolid, InterSegObj, actionkind);
        }

        /// <summary>
        /// Intersects the faces of every pair in several passes, some parallel and some sequential,
        /// registering the faces involved with InterSegObj. It then lets InterSegObj compute the
        /// operation on pA, pB and andSolid. Both solids must already have a backup, because every
        /// failure path restores them from it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ProcessInterferencePairsCore(List<norvoTia.Objects.Solid.sdInterectPairRat> InterPair, norvoTia.Objects.Solid.sd3dSolid pA, norvoTia.Objects.Solid.sd3dSolid pB, norvoTia.Objects.Solid.sd3dSolid andSolid, norvoTia.Objects.Solid.ObjectListRat InterSegObj, BooleanOperations.BooleanOperation2 actionkind)
        {
            int i;
            bool _TempResult;

            InterPairContext context = new InterPairContext();
            context.InterPair = InterPair;
            context.andSolid = andSolid;
            context.InterSegObj = InterSegObj;
            context.Owner = this;

            TimeGetTimeObj test = new TimeGetTimeObj();
            TimeGetTimeObj test2 = new TimeGetTimeObj();

            // Both solids are marked closed before any intersection work.
            pA.isClosed = true;
            pB.isClosed = true;

            // Each face in a pair gets its coordinate system and intersection storage. A face that
            // appears in several pairs is prepared once per pair.
            for (i = 0; i < InterPair.Count; i++)
            {
                InterPair[i].FaceA.BuildCoordinateSystem();
                InterPair[i].FaceB.BuildCoordinateSystem();

                InterPair[i].FaceA.EnsureIntersections();
                InterPair[i].FaceB.EnsureIntersections();
            }

            // The vertex index maps are cleared in a separate pass, after all the faces have been
            // prepared.
            for (i = 0; i < InterPair.Count; i++)
            {
                InterPair[i].FaceA.VertexIndexMap.Clear();
                InterPair[i].FaceB.VertexIndexMap.Clear();
            }

            try
            {
                FaceBatch batch = new FaceBatch();
                batch.ParentContext = context;

                test2.GetBeginTime();

                //// 제대로 겹쳐지지 않고 스쳐 지나가는 경우를 필터링
                var removedPairs = new List<sdInterectPairRat>();
                // Pairs whose face normals are parallel are pulled out of the list, working
                // backwards. They are then intersected one at a time with IntersectFacesTimed,
                // before any parallel pass runs.
                for (i = InterPair.Count - 1; i >= 0; i--)
                {
                    if (InterPair[i].AreNormalsParallel())
                    {
                        removedPairs.Add(InterPair[i]);
                        InterPair.RemoveAt(i);
                    }
                }
                foreach (var removedPair in removedPairs)
                {
                    bool tempResult = removedPair.IntersectFacesTimed(andSolid, InterSegObj, this);
                    if (tempResult == true)
                    {
                        InterSegObj.AddFace(removedPair.FaceA);
                        InterSegObj.AddFace(removedPair.FaceB);
                    }

                }
                test2.GetEndTime();


                // ComputeInterPair runs on every remaining pair in parallel. Pairs flagged
                // HasIntersection have their faces registered and are dropped from the later
                // passes.
                Parallel.For(0, InterPair.Count, context.ComputeInterPair);
                for (i = InterPair.Count - 1; i >= 0; i--)
                {
                    if (InterPair[i].HasIntersection == true)
                    {
                        InterSegObj.AddFace(InterPair[i].FaceA);
                        InterSegObj.AddFace(InterPair[i].FaceB);

                        InterPair.RemoveAt(i);
                    }
                }


                test2.GetBeginTime();
                // faceSet works as a set, so ProcessFaceBatch runs once per face even when that
                // face appears in several pairs. For example, faceLists {f1, f2} and {f2, f3} give
                // fList {f1, f2, f3}.
                Dictionary<norvoTia.Objects.Solid.sd3dFace, bool> faceSet = new Dictionary<norvoTia.Objects.Solid.sd3dFace, bool>();
                Parallel.For(0, InterPair.Count, context.IntersectSegments);

                for (i = 0; i < InterPair.Count; i++)
                {
                    for (int j = 0; j < InterPair[i].faceList.Count; j++)
                    {
                        if (faceSet.ContainsKey(InterPair[i].faceList[j]) == false)
                        {
                            faceSet.Add(InterPair[i].faceList[j], true);
                        }
                    }
                }
                batch.fList = new List<norvoTia.Objects.Solid.sd3dFace>();
                foreach (var f in faceSet.Keys)
                {
                    batch.fList.Add(f);
                }
                Parallel.For(0, batch.fList.Count, batch.ProcessFaceBatch);
                test2.GetEndTime();


                test2.GetBeginTime();
                // Contact flags are computed per pair in parallel, after the face batch has
                // finished.
                Parallel.For(0, InterPair.Count, context.ComputeContactFlag);
                test2.GetEndTime();


                for (i = 0; i < InterPair.Count; i++)
                {
                    InterPair[i].CopyDistToVert();
                }

                // Intersection storage is ensured again, but only for pairs still enabled after
                // the contact pass.
                for (i = 0; i < InterPair.Count; i++)
                {
                    if (InterPair[i].IsEnabled == true)
                    {
                        InterPair[i].FaceA.EnsureIntersections();
                        InterPair[i].FaceB.EnsureIntersections();
                    }
                }

                test.GetBeginTime();
                // The static instance counter is reset before the final sequential pass over the
                // pairs.
                norvoTia.Objects.Solid.sdInterectPairRat.InstanceCount = 0;

                for (i = 0; i < InterPair.Count; i++)
                {
                    norvoTia.Objects.Solid.sdInterectPairRat interPair = InterPair[i];
                    // Faces of every pair that this call reports as successful are registered with
                    // InterSegObj.
                    _TempResult = interPair.ComputeIntersection(andSolid, InterSegObj, this, true);
                    if (_TempResult == true)
                    {
                        InterSegObj.AddFace(interPair.FaceA);
                        InterSegObj.AddFace(interPair.FaceB);
                    }
                }

                test.GetEndTime();
            }
            catch (Exception)
            {
                // An exception in any pass resets the pairs and InterSegObj, clears both solids
                // and restores them from backup, then returns false.
                ResetInterferencePairs(InterPair, InterSegObj);
                pA.ClearGeometry();
                pB.ClearGeometry();
                pA.RestoreBackup();
                pB.RestoreBackup();
                return false;
            }

            // For Imprint, the faces are subdivided and vertex points refreshed on both solids.
            // The method then returns false, so an imprint's effect is in the solids, not in the
            // return value.
            if (actionkind == BooleanOperations.BooleanOperation2.Imprint)
            {
                InterSegObj.SubdivideFaces();
                for (int h1 = 0; h1 < pA.Vertices.Count; h1++)
                    pA.Vertices[h1].UpdatePoint();
                for (int h2 = 0; h2 < pB.Vertices.Count; h2++)
                    pB.Vertices[h2].UpdatePoint();
                return false;
            }

            // If the operation succeeds, any face whose first display face has a different vertex
            // count from the face itself is repaired.
            bool FindIntersectionPointSucceed = InterSegObj.TryOperateParallel(pA, pB, andSolid, actionkind);

            if (FindIntersectionPointSucceed == true)
            {
                for (i = 0; i < pA.Faces.Count; i++)
                {
                    norvoTia.Objects.Solid.sd3dFace af = pA.Faces[i];
                    if (af.DisplayFaceList.Count > 0 && af.DisplayFaceList[0].VertexList.Count != af.VertexList.Count) af.RepairFace();
                }

                for (i = 0; i < pB.Faces.Count; i++)
                {
                    norvoTia.Objects.Solid.sd3dFace bf = pB.Faces[i];
                    if (bf.DisplayFaceList.Count > 0 && bf.DisplayFaceList[0].VertexList.Count != bf.VertexList.Count) bf.RepairFace();
                }
            }

            // The coordinate systems of the remaining pairs are rebuilt whether or not the
            // operation succeeded.
            for (i = 0; i < InterPair.Count; i++)
            {
                InterPair[i].FaceA.BuildCoordinateSystem();
                InterPair[i].FaceB.BuildCoordinateSystem();
            }

            if (FindIntersectionPointSucceed == false)
            {
                // On failure, andSolid is cleared and its file deleted, and pA and pB are restored
                // from backup.
                ResetInterferencePairs(InterPair, InterSegObj);
                andSolid.ClearGeometry();
                andSolid.ClearAndDeleteFile(true);
                pA.ClearGeometry();
                pB.ClearGeometry();
                pA.RestoreBackup();
                pB.RestoreBackup();
                return false;
            }
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DisposeSolids(List<norvoTia.Objects.Solid.sd3dSolid> solids)
        {
            // Only the geometry is cleared; the solids are neither removed from the draw area nor
            // disposed.
            for (int i = 0; i < solids.Count; i++) solids[i].ClearGeometry();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ResetInterferencePairs(List<norvoTia.Objects.Solid.sdInterectPairRat> InterPair, norvoTia.Objects.Solid.ObjectListRat InterSegObj)
        {
            // Each pair's faces are reset before the list and InterSegObj are emptied.
            for (int i = 0; i < InterPair.Count; i++) InterPair[i].ResetFaces();
            InterPair.Clear();
            InterSegObj.ClearAll();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<norvoTia.Objects.Solid.sd3dSolid> AddMultipleRevolveSolid(norvoTia.Objects.Solid.sd3dSolid pSolid, int NumberOfRevolveSolid, double Rotation, Point3D rotP1, Point3D rotP2)
        {
            // Every copy is added to the draw area; pSolid itself is neither added nor changed.
            List<norvoTia.Objects.Solid.sd3dSolid> resultSolid = CreateMultipleRevolveSolid(pSolid, NumberOfRevolveSolid, Rotation, rotP1, rotP2);
            for (int i = 0; i < resultSolid.Count; i++)
                AddObject(resultSolid[i]);
            return resultSolid;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<norvoTia.Objects.Solid.sd3dSolid> CreateMultipleRevolveSolid(norvoTia.Objects.Solid.sd3dSolid pSolid, int NumberOfRevolveSolid, double Rotation, Point3D rotP1, Point3D rotP2)
        {
            List<norvoTia.Objects.Solid.sd3dSolid> resultSolid = new List<norvoTia.Objects.Solid.sd3dSolid>();
            if (pSolid == null) return resultSolid;
            Point3D pos1 = rotP1;
            // The axis runs from rotP1 to rotP1 + rotP2, so rotP2 acts as a direction, not as a
            // second point.
            Point3D pos2 = rotP1 + rotP2;
            norvoTia.sdGeometry.sdMatrix matrix = new norvoTia.sdGeometry.sdMatrix();
            // The total rotation is split into equal steps. For example, Rotation 360 with 4
            // solids gives a step of 90. A count of 0 makes the division non-finite, but the loop
            // then does not run and an empty list comes back.
            double angle = (double)(Rotation / NumberOfRevolveSolid);
            for (int i = 0; i < NumberOfRevolveSolid; i++)
            {
                // The matrix is reset on each pass, so each copy is rotated by angle × i from the
                // original rather than accumulating rotations.
                matrix.SetIdentity();
                matrix.Rotate(pos1, pos2, angle * i);
                // Index 0 would be the unrotated original, so it is skipped. N solids therefore
                // give N - 1 copies, for example at 90, 180 and 270.
                if (i != 0)
                {
                    norvoTia.Objects.sdBase dbase = pSolid.Clone();
                    dbase.ApplyMatrix(matrix);
                    resultSolid.Add((norvoTia.Objects.Solid.sd3dSolid)dbase);
                }
            }
            return resultSolid;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public norvoTia.Objects.Solid.sd3dSolid AddSolidTorus(Point3D pos, double R, double r, int numOfPoints = 28, int numOfPolygon = 28)
        {
            // Builds the torus with the given segment counts and adds it to the draw area before
            // returning it.
            norvoTia.Objects.Solid.sd3dSolid newSolid = CreateSolidTorus(pos, R, r, numOfPoints, numOfPolygon);
            AddObject(newSolid);
            return newSolid;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public norvoTia.Objects.Solid.sd3dSolid AddSolidCone(Point3D pos, double r, double H, int numOfPolygon = 28)
        {
            // The cone is created from its base position, radius and height, then added to the
            // draw area.
            norvoTia.Objects.Solid.sd3dSolid newSolid = CreateSolidCone(pos, r, H, numOfPolygon);
            AddObject(newSolid);
            return newSolid;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public norvoTia.Objects.Solid.sd3dSolid AddSolidSphere(Point3D pos, double r, int numOfPoints = 25, int numOfPolygon = 28)
        {
            // The sphere is created with 25 points and 28 polygons unless other counts are passed,
            // then added.
            norvoTia.Objects.Solid.sd3dSolid newSolid = CreateSolidSphere(pos, r, numOfPoints, numOfPolygon);
            AddObject(newSolid);
            return newSolid;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public norvoTia.Objects.Solid.sd3dSolid AddSolidCylinder(Point3D pos, double r, double H, int numOfPoints = 28)
        {
            // The cylinder is created and added to the draw area in one step; the created solid is
            // returned.
            norvoTia.Objects.Solid.sd3dSolid newSolid = CreateSolidCylinder(pos, r, H, numOfPoints);
            AddObject(newSolid);
            return newSolid;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public norvoTia.Objects.Solid.sd3dSolid AddSolidBox(Point3D center, double x, double y, double z)
        {
            // The box is built around its centre with the three given extents, then added to the
            // draw area.
            norvoTia.Objects.Solid.sd3dSolid newSolid = CreateSolidBox(center, x, y, z);
            AddObject(newSolid);
            return newSolid;
        }
    }
    #endregion
}
