/*
 * Holds a length as a feet part and an inch part, both doubles, for the feet-inch parsers in
 * sdUnits to fill in. A license check runs once in the static constructor, before the type is
 * first used.
 */
using System.ComponentModel;
using norvoTia.Professional.Misc;
using norvoTia.Constants;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using Licensing3;
namespace Dimensions
{
    [LicenseProvider(typeof(LicenseKeyProvider))]
    internal class FeetInches
    {
        /// <summary>
        /// Plain fields, so that double.TryParse can write into them through out.
        /// </summary>
        internal double Feet;
        internal double Inches;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal FeetInches()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static FeetInches()
        {
            LicenseManager.Validate(typeof(FeetInches));
        }
    }
}
