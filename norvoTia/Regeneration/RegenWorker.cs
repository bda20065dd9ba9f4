/*
 * Holds one batch of sdBase objects and finds the axis-aligned bounding box of its unfrozen
 * members in MinCorner and MaxCorner. UpdateBounds runs the bounds pass directly. ProcessBatch
 * runs the same pass with an object-state signature suited to a worker-thread callback, then
 * raises a counter that all workers share. When that counter reaches the total set by
 * SetExpectedCount, ProcessBatch sets the shared AllDone event. So SetExpectedCount has to run
 * before any batch is started. RegenerateAll regenerates every object in the batch, frozen or not.
 */
using norvoTia.Objects;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace Regeneration
{
  [LicenseProvider(typeof (Licensing3.LicenseKeyProvider))]
  internal class RegenWorker
  {
    /// <summary>
    /// The corners keep their previous values when the batch has no unfrozen object.
    /// </summary>
    public norvoTia.sdGeometry.Point3D MinCorner;
    public norvoTia.sdGeometry.Point3D MaxCorner;
    /// <summary>
    /// A private list, so later adds or removes on the caller's list don't change this batch; the
    /// objects in it are still shared.
    /// </summary>
    private List<sdBase> objects;
    /// <summary>
    /// Shared by all workers and changed only through Interlocked in ProcessBatch, or reset by
    /// SetExpectedCount.
    /// </summary>
    private static int completedCount;
    public static ManualResetEvent AllDone;
    /// <summary>
    /// The number of ProcessBatch calls that must finish before AllDone is set.
    /// </summary>
    private static int expectedCount;

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public RegenWorker(List<sdBase> a)
    {
      this.MinCorner = new norvoTia.sdGeometry.Point3D();
      this.MaxCorner = new norvoTia.sdGeometry.Point3D();
      this.objects = new List<sdBase>();
      this.objects.AddRange(a);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static int GetExpectedCount()
    {
      return RegenWorker.expectedCount;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static void SetExpectedCount(int count)
    {
      RegenWorker.expectedCount = count;
      // Resets the completion count together with the total. If this runs after batches have
      // started, increments already made are lost.
      RegenWorker.completedCount = 0;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private sdBase FindFirstUnfrozen()
    {
      for (int index = 0; index < this.objects.Count; ++index)
      {
        if (!this.objects[index].Frozen)
          return this.objects[index];
      }
      return null;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void UpdateBounds()
    {
      // The first unfrozen object's first point sets both corners, so ExpandBounds widens the box
      // from a real point and not from the corners' starting coordinates. If that point is
      // (2,3,1), both corners start at (2,3,1).
      sdBase sdBase = this.FindFirstUnfrozen();
      norvoTia.sdGeometry.Point3DList point3DList = new norvoTia.sdGeometry.Point3DList();
      if (sdBase != null)
        point3DList.Add(sdBase.GetFirstPoint());
      if (point3DList.Count == 0)
        return;
      this.MinCorner.X = point3DList[0].X;
      this.MinCorner.Y = point3DList[0].Y;
      this.MinCorner.Z = point3DList[0].Z;
      this.MaxCorner.X = this.MinCorner.X;
      this.MaxCorner.Y = this.MinCorner.Y;
      this.MaxCorner.Z = this.MinCorner.Z;
      // Frozen objects neither set the starting point nor widen the box.
      for (int index = 0; index < this.objects.Count; ++index)
      {
        sdBase obj = this.objects[index];
        if (!obj.Frozen)
          obj.ExpandBounds(ref this.MinCorner, ref this.MaxCorner);
      }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void RegenerateAll()
    {
      for (int index = 0; index < this.objects.Count; ++index)
      {
        // Objects that implement IRegenAll get RegenAll in place of Regen.
        if (this.objects[index] is norvoTia.Interface.IRegenAll)
          (this.objects[index] as norvoTia.Interface.IRegenAll).RegenAll();
        else
          this.objects[index].Regen();
      }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void ProcessBatch(object state)
    {
      sdBase sdBase = this.FindFirstUnfrozen();
      norvoTia.sdGeometry.Point3DList point3DList = new norvoTia.sdGeometry.Point3DList();
      if (sdBase != null)
        point3DList.Add(sdBase.GetFirstPoint());
      // A batch with no unfrozen objects skips the bounds pass but still counts as completed, so
      // AllDone is set for that run.
      if (point3DList.Count == 0)
      {
        if (Interlocked.Increment(ref RegenWorker.completedCount) == RegenWorker.GetExpectedCount())
          RegenWorker.AllDone.Set();
        return;
      }
      this.MinCorner.X = point3DList[0].X;
      this.MinCorner.Y = point3DList[0].Y;
      this.MinCorner.Z = point3DList[0].Z;
      this.MaxCorner.X = this.MinCorner.X;
      this.MaxCorner.Y = this.MinCorner.Y;
      this.MaxCorner.Z = this.MinCorner.Z;
      for (int index = 0; index < this.objects.Count; ++index)
      {
        sdBase obj = this.objects[index];
        if (!obj.Frozen)
          obj.ExpandBounds(ref this.MinCorner, ref this.MaxCorner);
      }
      // Interlocked.Increment returns the new total, so only the call that brings it exactly to
      // expectedCount sets AllDone. With three batches, that is whichever batch finishes third.
      if (Interlocked.Increment(ref RegenWorker.completedCount) != RegenWorker.GetExpectedCount())
        return;
      RegenWorker.AllDone.Set();
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    static RegenWorker()
    {
      LicenseManager.Validate(typeof (RegenWorker));
      RegenWorker.completedCount = 0;
      // AllDone starts unsignaled and this class never resets it.
      RegenWorker.AllDone = new ManualResetEvent(false);
      RegenWorker.expectedCount = 0;
    }
  }
}
