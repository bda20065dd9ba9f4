/*
 * Holds one public DisplayStatus value, DispStatus, which the empty constructor leaves at its
 * default; the static constructor runs a license check that must pass before any instance is
 * created.
 */
using norvoTia.External.Rendering;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace norvoTia.External.External
{
    [LicenseProviderAttribute(typeof(Licensing3.LicenseKeyProvider))]
    public class InterAttrib
    {
        public DisplayStatus DispStatus;
        /// <summary>
        /// [ko-KR] 디폴트 생성자입니다.
        /// [en-US] 
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public InterAttrib()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static InterAttrib()
        {
            LicenseManager.Validate(typeof(InterAttrib));
        }
     }
}
