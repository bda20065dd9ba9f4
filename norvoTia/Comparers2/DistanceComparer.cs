/*
 * Sorts WeightedPoint instances by their Distance field alone, ascending when Ascending is true
 * and descending otherwise. Because Ascending starts false, a new comparer puts the largest
 * distance first. The constructor sets IsEnabled to true, but Compare never reads it.
 */
using Distances;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace Comparers2
{
  [LicenseProvider(typeof (Licensing3.LicenseKeyProvider))]
  internal class DistanceComparer : IComparer<WeightedPoint>
  {
    public bool Ascending;
    public bool IsEnabled;

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public DistanceComparer()
    {
      this.IsEnabled = true;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    int IComparer<WeightedPoint>.Compare(WeightedPoint a, WeightedPoint b)
    {
      // In both branches equal distances return 0, so ties get no order of their own.
      if (this.Ascending)
      {
        if (a.Distance > b.Distance)
          return 1;
        else if (a.Distance == b.Distance)
          return 0;
        else
          return -1;
      }
      else
      {
        // Reversed test: with a.Distance 5 and b.Distance 2 this returns -1, so the larger
        // distance comes first.
        if (a.Distance < b.Distance)
          return 1;
        else if (a.Distance == b.Distance)
          return 0;
        else
          return -1;
      }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    static DistanceComparer()
    {
      // Runs once before the type is first used; LicenseManager.Validate throws a LicenseException
      // if no valid license is granted.
      LicenseManager.Validate(typeof (DistanceComparer));
    }
  }
}
