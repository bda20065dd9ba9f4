/*
 * Holds a list of sdPortionImage objects that starts empty in the constructor; callers add to the
 * list field directly.
 */
using System.Windows.Forms;
using System.ComponentModel;
using norvoTia.Utility;
using norvoTia.sdGeometry;
namespace NorvoTia.Portions
{
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    internal class PortionImageCollection
    {
        internal System.Collections.Generic.List<sdPortionImage> PortionImages;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal PortionImageCollection()
        {
            PortionImages = new System.Collections.Generic.List<sdPortionImage>();
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static PortionImageCollection()
        {
            // LicenseManager.Validate throws a LicenseException when no valid license is granted,
            // which makes the type fail to initialize before any instance can be made.
            LicenseManager.Validate(typeof(PortionImageCollection));
        }
    }
}
