/*
 * Orders doubles for sorting through IComparer<double>, ascending when the public Ascend flag is
 * set and descending otherwise, and the flag defaults to false. The static constructor validates
 * the license before the type can be used.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace norvoTia.Comparer
{
    [LicenseProviderAttribute(typeof(Licensing3.LicenseKeyProvider))]
    public class DoubleComparer : IComparer<double>
    {
        public bool Ascend;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DoubleComparer()
        {
            
        }
       
        [MethodImpl(MethodImplOptions.NoInlining)]
        int IComparer<double>.Compare(double a, double b)
        {
           
                // Ascend is read on every call, so Compare(2, 5) gives -1 when it is true and 1
                // when it is false.
                if (Ascend)
                {
                    if (a > b) return 1;
                    else if (a == b) return 0;
                    else return -1;
                }
                else
                {
                    if (a < b) return 1;
                    else if (a == b) return 0;
                    else return -1;
                }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static DoubleComparer()
        {
            LicenseManager.Validate(typeof(DoubleComparer));
        }
    }
}
