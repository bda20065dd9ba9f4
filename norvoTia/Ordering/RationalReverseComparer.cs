/*
 * Orders Rational values through IComparer, with the descending flag choosing the direction; the
 * type's first use triggers a license check.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using Mathematics.RationalNumbers;
namespace Ordering
{
    [LicenseProviderAttribute(typeof(Licensing3.LicenseKeyProvider))]
    internal class RationalReverseComparer : IComparer<Rational>
    {
        /// <summary>
        /// When true, Compare returns 1 for the larger x, so smaller values sort first; when false
        /// (the default) the signs swap and larger values sort first.
        /// </summary>
        public bool descending;
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public RationalReverseComparer()
        {
        }
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        int IComparer<Rational>.Compare(Rational x, Rational y)
        {
            if (descending == true)
            {
                if (x > y)
                    return 1;
                else
                    if (x == y)
                    return 0;
                else
                    return -1;
            }
            else
            {
                if (x < y)
                    return 1;
                else
                    if (x == y)
                    return 0;
                else
                    return -1;
            }
        }
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        static RationalReverseComparer()
        {
            // LicenseManager.Validate throws when no valid license is granted, which makes every
            // later use of the type fail.
            LicenseManager.Validate(typeof(RationalReverseComparer));
        }
    }
}
