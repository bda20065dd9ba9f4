/*
 * Holds a 2D segment together with a double value, storing both constructor arguments unchecked;
 * the static constructor validates the license, so the first use of the type fails without one.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Edges
{
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    internal class EdgeEntry
    {
        #region Static Elements
        static EdgeEntry()
        {
            LicenseManager.Validate(typeof(EdgeEntry));
        }
        #endregion
        public norvoTia.sdGeometry.Line2D Segment;
        public double Parameter;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public EdgeEntry(norvoTia.sdGeometry.Line2D a, double b)
        {
            Segment = a;
            Parameter = b;

        }
    }
}
