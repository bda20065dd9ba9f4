/*
 * Orders solids by their Volume property, ascending by default and descending when Descending is
 * true. Compare is implemented explicitly, so it is reachable only through an IComparer<sd3dSolid>
 * reference, such as one passed to a sort.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using norvoTia.sdGeometry;
using norvoTia.Objects.Solid;

namespace Geometry.Sorting
{
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    internal class VolumeComparer : IComparer<sd3dSolid>
    {
        public bool Descending;

        [MethodImpl(MethodImplOptions.NoInlining)]
        static VolumeComparer()
        {
            LicenseManager.Validate(typeof(VolumeComparer));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public VolumeComparer()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        int IComparer<sd3dSolid>.Compare(sd3dSolid x, sd3dSolid y)
        {
            if (!Descending)
            {
                // Ascending: volumes 5 and 2 give 1, so the 5 sorts after the 2.
                if (x.Volume > y.Volume)
                    return 1;
                if (x.Volume == y.Volume)
                    return 0;
                // Also reached when either volume is NaN, because both comparisons above are then
                // false; the descending branch likewise returns -1.
                return -1;
            }
            // With Descending, the larger volume compares as less, so larger solids sort first.
            if (x.Volume < y.Volume) return 1;
            if (x.Volume == y.Volume) return 0;
            return -1;
        }
    }
}
