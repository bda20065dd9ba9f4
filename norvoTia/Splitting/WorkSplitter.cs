/*
 * Splits a list of sdBase objects into cpu batches and wraps each batch in a RegenWorker. The
 * first cpu-1 workers each get Count/cpu objects, and the last gets all the rest. With 10 objects
 * and cpu 3, the batches hold 3, 3 and 4. With 2 objects and cpu 4, the batch size is 0: three
 * workers are empty and the last holds both objects.
 */
using norvoTia.Objects;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace Splitting
{
  [LicenseProvider(typeof (Licensing3.LicenseKeyProvider))]
  internal class WorkSplitter
  {
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public WorkSplitter()
    {
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static Regeneration.RegenWorker[] SplitIntoBatches(List<sdBase> other, int cpu)
    {
      // Integer division; a cpu of zero throws DivideByZeroException here.
      int batchSize = other.Count / cpu;
      Regeneration.RegenWorker[] workers = new Regeneration.RegenWorker[cpu];
      int startIndex = 0;
      List<sdBase> a = new List<sdBase>();
      for (int workerIndex = 0; workerIndex < cpu - 1; ++workerIndex)
      {
        // Reusing one list across workers works because the RegenWorker constructor copies its
        // contents into its own list.
        a.Clear();
        a.AddRange(other.GetRange(startIndex, batchSize));
        workers[workerIndex] = new Regeneration.RegenWorker(a);
        startIndex += batchSize;
      }
      a.Clear();
      // The last batch takes the remainder left over by the integer division.
      a.AddRange(other.GetRange(startIndex, other.Count - startIndex));
      workers[cpu - 1] = new Regeneration.RegenWorker(a);
      return workers;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    static WorkSplitter()
    {
      LicenseManager.Validate(typeof (WorkSplitter));
    }
  }
}
