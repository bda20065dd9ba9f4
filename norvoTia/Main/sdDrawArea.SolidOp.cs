/*
 * Runs Boolean operations (intersection, subtraction, union) on pairs or lists of solids for the
 * draw area. Most entry points wrap the second operand in a list and hand everything to
 * ExecuteBoolean with an operation code, and some then add the result with AddObject. The routines
 * that do the work here follow a fixed sequence: apply pending transforms, rebuild indices, tag
 * the operands with role values 10, 11 and 12, reset state, compute interference pairs, and
 * process them into a working solid. After that they rebuild topology, clear face data, rebuild
 * again and validate, and on a failed step they call RestoreBackup on the inputs.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using norvoTia.External.Rendering;
using norvoTia.Objects;
using norvoTia.Objects.Solid;
using norvoTia.Time;

#pragma warning disable 1591

namespace norvoTia.Main
{
    public partial class sdDrawArea : IDrawArea
    {
        /// <summary>
        /// Intersects a with b, with c receiving the processed faces. With isDelA the result ends
        /// up in a, so SetBooleanResult reports a as both first operand and result. creatingA
        /// decides whether b leaves Objects2 or has its backup restored, and b's backup is disposed
        /// on every success path.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool TryIntersectInPlace(sd3dSolid a, sd3dSolid b, sd3dSolid c, bool creatingA, bool isDelA, bool isDelC,
            ObjectListRat intBuffer)
        {
            // Transforms go first, then indices, then bounds, so the pair search below sees the
            // final geometry.
            a.ApplyPendingTransform();
            b.ApplyPendingTransform();

            a.RebuildIndices();
            b.RebuildIndices();

            a.UpdateBounds();
            b.UpdateBounds();

            // These role tags are the same values in every routine in this file that processes
            // pairs itself.
            a.Kind = 10;
            b.Kind = 11;
            c.Kind = 12;

            AttachEntity(c);

            // intBuffer is not filled directly; it only seeds the interSegments list used for this
            // call.
            a.ResetState();
            b.ResetState();

            var intr = new List<sdInterectPairRat>();
            var interSegments = new ObjectListRat(intBuffer);

            // Pairs are collected into intr and interSegments first, and ProcessInterferencePairs then
            // consumes both to fill c.
            ComputeInterferencePairs(intr, a, b, interSegments);
            // Passes Intersetc, a separate member from the Intersection code used by the other
            // intersect routines. On failure only a is rolled back; b is left as it was.
            if (!ProcessInterferencePairs(intr, a, b, c, interSegments, BooleanOperations.BooleanOperation2.Intersetc))
            {
                a.RestoreBackup();
                a.DisposeBackup();
                return false;
            }


            // An empty result (no faces in interSegments or c) returns false without restoring either
            // backup, so the callers see both inputs in their prepared state.
            if ((interSegments.Faces.Count == 0) && (c.Faces.Count == 0))
            {
                return false;
            }

            // Moves the faces gathered in c into a, so a carries the intersection from here on.
            if (isDelA)
            {
                c.MoveFacesTo(a);
            }

            // c is attached a second time here and then rebuilt and repaired as an object of its
            // own.
            if (isDelC)
            {
                AttachEntity(c);
                c.RebuildTopology();
                c.RepairFaces();
            }
            // Topology is rebuilt, the intersection face data cleared, then rebuilt again before
            // validation against interSegments; every routine here uses this rebuild-clear-rebuild
            // order.
            a.RebuildTopology();
            interSegments.ClearFaceData();

            a.RebuildTopology();
            if (!a.ValidateSolid(interSegments))
            {
                a.RestoreBackup();
                b.RestoreBackup();
                return false;
            }


            // When a is not being created, b is removed from the object list; when it is, b is put
            // back from its backup instead.
            if (!creatingA)
            {
                Objects2.Remove(b);
            }

            a.UpdateBounds();
            if (creatingA)
            {
                b.RestoreBackup();
            }

            b.DisposeBackup();

            SetBooleanResult(a, b, a, BooleanOperations.BooleanOperation2.Intersetc);
            return true;
        }

        /// <summary>
        /// Public intersection that adds the result to the area; no buffer is passed, so
        /// IntersectCore creates one.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public sd3dSolid AddSolidOpIntersect(sd3dSolid pA, sd3dSolid pB, bool KeepA = false, bool KeepBs = false)
        {

            return IntersectAndAdd(pA, pB, KeepA, KeepBs, null);
        }

        /// <summary>
        /// Wraps b in a one-item list so the list-based core can be reused; a null result is passed
        /// back without adding anything.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal sd3dSolid IntersectAndAdd(sd3dSolid a, sd3dSolid b, bool keepA, bool keepBs, ObjectListRat intBuffer)
        {
            var lb = new List<sd3dSolid>();
            lb.Add(b);
            var u = IntersectCore(a, lb, keepA, keepBs, intBuffer);

            if (u == null)
            {
                return null;
            }
            AddObject(u);

            return u;
        }

        /// <summary>
        /// Same as AddSolidOpIntersect but returns the result without calling AddObject.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public sd3dSolid CreateSolidOpIntersect(sd3dSolid pA, sd3dSolid pB, bool KeepA = false, bool KeepBs = false)
        {
            var lb = new List<sd3dSolid>();
            lb.Add(pB);
            var u = IntersectCore(pA, lb, KeepA, KeepBs, null);

            if (u == null)
            {
                return null;
            }


            return u;
        }

        /// <summary>
        /// Intersects a with every solid in b through the core, with a fresh buffer created there.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal sd3dSolid IntersectMany(sd3dSolid a, List<sd3dSolid> b, bool keepA,
            bool keepBs)
        {

            return IntersectCore(a, b, keepA, keepBs, null);
        }

        /// <summary>
        /// A null buffer is replaced so ExecuteBoolean always gets a list. For example,
        /// IntersectMany(a, [b1, b2], false, false) becomes ExecuteBoolean(a, [b1, b2],
        /// Intersection, false, false, new ObjectListRat(), true).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal sd3dSolid IntersectCore(sd3dSolid a, List<sd3dSolid> b, bool keepA,
            bool keepBs, ObjectListRat intBuffer)
        {
            if (intBuffer == null)
                intBuffer = new ObjectListRat();

            return ExecuteBoolean(a, b, BooleanOperations.BooleanOperation2.Intersection,
                keepA, keepBs, intBuffer, true);
        }


        /// <summary>
        /// Intersects two solids directly, timing only the transform step, then removes both inputs
        /// and adds a clone of the result.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal sd3dSolid IntersectTimed(sd3dSolid a, sd3dSolid b)
        {
            // The timed span covers just the two ApplyPendingTransform calls; the message comes
            // from the string table.
            var timer = new TimeGetTimeObj();
            timer.GetBeginTime();


            a.ApplyPendingTransform();
            b.ApplyPendingTransform();

            timer.GetEndTime();

            timer.DisplayTime(Resources.StringTable.GetString2(23542));


            // c is a working solid; callers get a clone of it, not c itself.
            var c = new sd3dSolid();

            a.RebuildIndices();
            b.RebuildIndices();

            a.Kind = 10;
            b.Kind = 11;
            c.Kind = 12;

            a.ResetState();
            b.ResetState();

            var intr = new List<sdInterectPairRat>();

            var interSegments = new ObjectListRat();

            ComputeInterferencePairs(intr, a, b, interSegments);

            if (!ProcessInterferencePairs(intr, a, b, c, interSegments, BooleanOperations.BooleanOperation2.Intersection))
            {
                return null;
            }
            c.RebuildTopology();
            interSegments.ClearFaceData();

            c.RebuildTopology();
            // On validation failure the working solid is disposed and both inputs are cleared
            // before their backups are restored.
            if (!c.ValidateSolid(interSegments))
            {
                c.Dispose();
                a.ClearGeometry();
                b.ClearGeometry();
                a.RestoreBackup();

                b.RestoreBackup();


                return null;
            }

            AttachEntity(c);

            // On success both inputs leave Objects2 and are cleared with ClearAndDeleteFile(true)
            // before the clone is made.
            Objects2.Remove(a);
            Objects2.Remove(b);

            a.ClearAndDeleteFile(true);
            b.ClearAndDeleteFile(true);

            var c1 = c.Clone() as sd3dSolid;

            AddObject(c1);

            SetBooleanResult(a, b, c1, BooleanOperations.BooleanOperation2.Intersection);
            return c1;
        }

        /// <summary>
        /// Forwards to IntersectSolids with broadCastAdd set to true.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal sd3dSolid IntersectKeepingList(sd3dSolid a, sd3dSolid b, ObjectListRat intBuffer, bool updateCopy)
        {
            return IntersectSolids(a, b, intBuffer, updateCopy, true);
        }

        /// <summary>
        /// Same sequence as IntersectTimed without timing, with interSegments seeded from
        /// intBuffer.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal sd3dSolid IntersectSolids(sd3dSolid a, sd3dSolid b, ObjectListRat intBuffer,
            bool updateCopy, bool broadCastAdd)
        {
            a.ApplyPendingTransform();
            b.ApplyPendingTransform();


            var c = new sd3dSolid();

            a.RebuildIndices();
            b.RebuildIndices();
            a.Kind = 10;
            b.Kind = 11;
            c.Kind = 12;


            a.ResetState();
            b.ResetState();

            var intr = new List<sdInterectPairRat>();

            var interSegments = new ObjectListRat(intBuffer);

            ComputeInterferencePairs(intr, a, b, interSegments);
            if (!ProcessInterferencePairs(intr, a, b, c, interSegments, BooleanOperations.BooleanOperation2.Intersection))
            {
                return null;
            }

            c.RebuildTopology();
            interSegments.ClearFaceData();
            c.RebuildTopology();
            if (!c.ValidateSolid(interSegments))
            {
                c.Dispose();
                a.ClearGeometry();
                b.ClearGeometry();
                a.RestoreBackup();

                b.RestoreBackup();

                return null;
            }

            AttachEntity(c);

            Objects2.Remove(a);
            Objects2.Remove(b);

            a.ClearAndDeleteFile(true);
            b.ClearAndDeleteFile(true);

            var c1 = c.Clone() as sd3dSolid;

           
           

            // With updateCopy false the clone is returned but not added, although both inputs have
            // already been removed and SetBooleanResult still runs.
            if (updateCopy)
            {
                AddObject(c1);
            }

            SetBooleanResult(a, b, c1, BooleanOperations.BooleanOperation2.Intersection);
            return c1;
        }

        /// <summary>
        /// Splits by intersection and returns null on failure, an empty list when nothing overlaps,
        /// or a list with one clone of the intersection. Pending transforms are not applied first,
        /// and the inputs stay in the object list.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<sd3dSolid> SplitSolids2(sd3dSolid a, sd3dSolid b)
        {
            var c = new sd3dSolid();
            a.RebuildIndices();
            b.RebuildIndices();
            a.Kind = 10;
            b.Kind = 11;
            c.Kind = 12;

            a.ResetState();
            b.ResetState();

            var intr = new List<sdInterectPairRat>();

            var interSegments = new ObjectListRat();

            ComputeInterferencePairs(intr, a, b, interSegments);
            var parts = new List<sd3dSolid>();
            if (!ProcessInterferencePairs(intr, a, b, c, interSegments, BooleanOperations.BooleanOperation2.Intersection))
            {
                return null;
            }
            // An empty result gives an empty list rather than null, so callers can tell no overlap
            // from failure.
            if (c.Faces.Count == 0)
            {
                return parts;
            }
            c.RebuildTopology();
            interSegments.ClearFaceData();

            c.RebuildTopology();
            // Here validation failure returns null without restoring either input.
            if (!c.ValidateSolid(interSegments))
            {
                return null;
            }

            AttachEntity(c);

            var c1 = c.Clone() as sd3dSolid;

            parts.Add(c1);

            c.Dispose();

            // After a successful split both inputs are put back from their backups, b first.
            b.RestoreBackup();
            a.RestoreBackup();

            return parts;
        }

        /// <summary>
        /// Subtracts every solid in b from a and adds the result; SubtractAndAdd supplies the
        /// buffer.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal sd3dSolid SubtractMany(sd3dSolid a, List<sd3dSolid> b, bool keepA, bool keepBs)
        {
            return SubtractAndAdd(a, b, keepA, keepBs, null);
        }

        /// <summary>
        /// Replaces a null buffer, runs the subtraction and adds a non-null result with AddObject.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal sd3dSolid SubtractAndAdd(sd3dSolid a, List<sd3dSolid> b, bool keepA, bool keepBs,
            ObjectListRat intBuffer)
        {
            if (intBuffer == null)
                intBuffer = new ObjectListRat();
            var u = SubtractCore(a, b, keepA, keepBs, intBuffer);

            if (u == null)
            {
                return null;
            }
            AddObject(u);

            return u;
        }

        /// <summary>
        /// Subtraction with a fresh buffer whose result is returned without being added.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal sd3dSolid SubtractAll(sd3dSolid a, List<sd3dSolid> b, bool keepA, bool keepBs)
        {
            return SubtractCore(a, b, keepA, keepBs, new ObjectListRat());
        }

        /// <summary>
        /// Unlike IntersectCore, no null check on intBuffer here; both callers shown pass a list.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal sd3dSolid SubtractCore(sd3dSolid a, List<sd3dSolid> b, bool keepA, bool keepBs,
            ObjectListRat intBuffer)
        {
            return ExecuteBoolean(a, b, BooleanOperations.BooleanOperation2.Subtract,
                keepA, keepBs, intBuffer, true);
        }

        /// <summary>
        /// Passes a null buffer straight through UnionCore to ExecuteBoolean, unlike UnionAndAdd,
        /// which replaces it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public sd3dSolid CreateSolidOpUnion(sd3dSolid pA, sd3dSolid pB, bool KeepA = false, bool KeepB = false)
        {
            return UnionCore(pA, pB, KeepA, KeepB, null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal sd3dSolid UnionCore(sd3dSolid a, sd3dSolid b, bool keepA, bool keepBs,
            ObjectListRat intBuffer)
        {
            // The single second operand is wrapped in a list for ExecuteBoolean.
            var lst = new List<sd3dSolid>();
            lst.Add(b);

            var u = ExecuteBoolean(a, lst, BooleanOperations.BooleanOperation2.Union,
                keepA, keepBs, intBuffer, true);

            if (u == null)
            {
                return null;
            }

            return u;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public sd3dSolid AddSolidOpUnion(sd3dSolid pA, sd3dSolid pB, bool KeepA = false, bool KeepB = false)
        {
            return UnionAndAdd(pA, pB, KeepA, KeepB, null);
        }

        /// <summary>
        /// Replaces a null buffer, runs the union and adds a non-null result.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal sd3dSolid UnionAndAdd(sd3dSolid a, sd3dSolid b, bool keepA, bool keepBs,
            ObjectListRat intBuffer)
        {
            if (intBuffer == null)
                intBuffer = new ObjectListRat();
            var u = UnionCore(a, b, keepA, keepBs, intBuffer);

            if (u == null)
            {
                return null;
            }
            AddObject(u);

            return u;
        }

        /// <summary>
        /// Subtraction of one solid with keepA and keepBs both false; the result is added.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal sd3dSolid SubtractOne(sd3dSolid a, sd3dSolid b, ObjectListRat intBuffer)
        {
            var lst = new List<sd3dSolid>();
            lst.Add(b);
            return SubtractAndAdd(a, lst, false, false, intBuffer);
        }

        /// <summary>
        /// Processes the pair with the Union code, then moves b's faces into a and returns a clone
        /// of a. The result is not added, and the inputs are not removed from Objects2.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal sd3dSolid SubtractKeepingResult(sd3dSolid a, sd3dSolid b, ObjectListRat intBuffer)
        {
            if (intBuffer == null)
                intBuffer = new ObjectListRat();

            var c = new sd3dSolid();

            a.RebuildIndices();
            b.RebuildIndices();

            a.Kind = 10;
            b.Kind = 11;
            c.Kind = 12;

            a.ResetState();
            b.ResetState();

            var intr = new List<sdInterectPairRat>();

            // Uses the caller's buffer directly instead of a copy, so pair data lands in the
            // caller's list.
            ComputeInterferencePairs(intr, a, b, intBuffer);
            if (!ProcessInterferencePairs(intr, a, b, c, intBuffer, BooleanOperations.BooleanOperation2.Union))
            {
                return null;
            }

            b.TransferFacesTo(a);

            a.RebuildTopology();
            intBuffer.ClearFaceData();

            a.RebuildTopology();
            if (!a.ValidateSolid(intBuffer))
            {
                a.RestoreBackup();
                b.RestoreBackup();
                return null;
            }

            // The clone is taken before a is disposed, because a and b are both disposed right
            // after.
            var result = a.Clone() as sd3dSolid;
            a.Dispose();
            b.Dispose();

            c.Dispose();
            return result;
        }

        /// <summary>
        /// Single-operand entry where the caller picks the operation and the broadcast flag.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal sd3dSolid ApplyBooleanOperation(sd3dSolid a, sd3dSolid b,
            BooleanOperations.BooleanOperation2 cse, bool keepA, bool keepBs, ObjectListRat intBuffer,
            bool brCast)
        {
            var lst = new List<sd3dSolid>();
            lst.Add(b);

            return ExecuteBoolean(a, lst, cse, keepA, keepBs, intBuffer, brCast);
        }
    }
}
