/*
 * Runs the license check for sdRenderMisc once, in its static constructor, before the type is
 * first used.
 */
using System.ComponentModel;

namespace norvoTia.External.Rendering
{
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    public partial class sdRenderMisc
    {
        static sdRenderMisc()
        {
            LicenseManager.Validate(typeof(sdRenderMisc));
        }
    }
}
