/*
 * A static class whose only code is a static constructor that runs LicenseManager.Validate once,
 * on first use of the type.
 */
using System.Runtime.CompilerServices;
using System.ComponentModel;
namespace Licensing2
{
    [LicenseProviderAttribute(typeof(Licensing3.LicenseKeyProvider))]
    internal static class LicenseValidator
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        static LicenseValidator()
        {
            LicenseManager.Validate(typeof(LicenseValidator));
        }
    }
}
