/*
 * Holds one packed RGB colour and, when one has been set, copies its red, green and blue channels
 * into an entity's line colour. The default of -1 means no colour was set, so the entity is left
 * untouched. The static constructor checks the license through LicenseManager once, before the
 * type is first used.
 */
namespace DxfEntityStore
{

    using LicenseKeyProvider = Licensing3.LicenseKeyProvider;
    using sdBase = norvoTia.Objects.sdBase;

    [global::System.ComponentModel.LicenseProviderAttribute(typeof(LicenseKeyProvider))]
    internal class ColorApplier
    {
        public int PackedRgbColor = -1;

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ColorApplier()
        {
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static ColorApplier()
        {
            global::System.ComponentModel.LicenseManager.Validate(typeof(ColorApplier));
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ApplyLineColor(sdBase entity)
        {
            if (PackedRgbColor != -1)
            {
                // Bits 16 to 23 give red, 8 to 15 green and 0 to 7 blue, and any higher bits are
                // dropped. For example, 0x00FF8000 gives red 255, green 128 and blue 0.
                byte red = (byte)((PackedRgbColor >> 16) & 0xff);
                byte green = (byte)((PackedRgbColor >> 8) & 0xff);
                byte blue = (byte)(PackedRgbColor & 0xff);
                entity.LineColor.FromRGB(red, green, blue);
            }
        }
    }
}
