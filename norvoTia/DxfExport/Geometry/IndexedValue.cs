/*
 * Pairs an integer index with a double value, both set by the constructor and left as public
 * fields that callers can change afterwards. A license check in the static constructor runs before
 * the type is first used, and a failed check stops the type from loading.
 */
namespace DxfExport.Geometry
{

    using LicenseKeyProvider = Licensing3.LicenseKeyProvider;

    [global::System.ComponentModel.LicenseProviderAttribute(typeof(LicenseKeyProvider))]
    internal class IndexedValue
    {
        public int Index = 0;
        public double Value = 0;

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal IndexedValue(int index, double value)
        {
            this.Index = index;
            this.Value = value;
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static IndexedValue()
        {
            global::System.ComponentModel.LicenseManager.Validate(typeof(IndexedValue));
        }
    }
}
