/*
 * Pairs one PolygonRat with a PolygonsRat collection, both created empty by the constructor, and
 * checks the type's license once, before its first use.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace norvoTia.sdGeometry
{
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    public class PolygonExtRat
    {
        public PolygonRat face;

        public PolygonsRat shellist;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public PolygonExtRat()
        {
            face = new PolygonRat();
            shellist = new PolygonsRat();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static PolygonExtRat()
        {
            // Validate throws when no license is granted, and a failing static constructor leaves
            // the type unusable for the rest of the process.
            LicenseManager.Validate(typeof(PolygonExtRat));
        }
    }
}
