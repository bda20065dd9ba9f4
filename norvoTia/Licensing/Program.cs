/*
 * The static constructor validates LicenseGuard through its attributed provider once, throwing if
 * unlicensed.
 */
namespace Licensing
{
    using System.ComponentModel;

    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    internal class LicenseGuard
    {
        static LicenseGuard()
        {
            LicenseManager.Validate(typeof(LicenseGuard));
        }

        public LicenseGuard()
        {
        }
    }
}
