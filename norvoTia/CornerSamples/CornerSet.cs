/*
 * Holds a sort key, an origin starting at zero and a three-slot corner array; the static
 * constructor validates the license once before the type is first used.
 */
using System.ComponentModel;

using norvoTia.sdGeometry;

namespace CornerSamples
{
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    internal class CornerSet
        //----------------------------------------
        // CLASS CornerSet
        //----------------------------------------
    {
        //Variables
        internal int SortKey;
        internal Point3D Origin = new Point3D(0, 0, 0);

        internal Point3D[] Corners = new Point3D[3];

        static CornerSet()
        {
            LicenseManager.Validate(typeof(CornerSet));
        }
    }
}
