/*
 * Maps an integer palette index to an RGB Color, using a fixed table for a few indices and a
 * computed hue, saturation and brightness scheme for the rest. The static constructor runs license
 * validation before the type's first use, so the first call to GetXtermColor can throw if no
 * license is granted.
 */
namespace Colors {
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Runtime.CompilerServices;
    /// <summary>
    /// LicenseManager.Validate in the static constructor consults this provider type.
    /// </summary>
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    internal class ColorPalette2 {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal ColorPalette2() {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Color GetXtermColor(int index) {
            // Math.Abs throws OverflowException for int.MinValue.
            index = Math.Abs(index);
            float hue, saturationFactor, brightness, red, green, blue;
            int shade, parity;
            float maxComponent;
            // Indices 1–9 and 250–255 are fixed colors; 0 and anything above 255 fall through to
            // the computed path.
            if (index < 10 || index > 249) {
                switch (index) {
                    case 1:
                        return Color.FromArgb(255, 0, 0);
                    case 2:
                        return Color.FromArgb(255, 255, 0);
                    case 3:
                        return Color.FromArgb(0, 255, 0);
                    case 4:
                        return Color.FromArgb(0, 255, 255);
                    case 5:
                        return Color.FromArgb(0, 0, 255);
                    case 6:
                        return Color.FromArgb(255, 0, 255);
                    case 7:
                        return Color.FromArgb(255, 255, 255);
                    case 8:
                        return Color.FromArgb(128, 128, 128);
                    case 9:
                        return Color.FromArgb(192, 192, 192);
                    case 250:
                        return Color.FromArgb(51, 51, 51);
                    case 251:
                        return Color.FromArgb(91, 91, 91);
                    case 252:
                        return Color.FromArgb(132, 132, 132);
                    case 253:
                        return Color.FromArgb(173, 173, 173);
                    case 254:
                        return Color.FromArgb(214, 214, 214);
                    case 255:
                        return Color.FromArgb(255, 255, 255);
                    default:
                        break;
                }
            }
            hue = 0.0f;
            saturationFactor = 0.0f;
            brightness = 0.0f;
            red = 0.0f;
            green = 0.0f;
            blue = 0.0f;
            // The last digit picks the shade, and each group of ten steps hue by 15 degrees: 10–19
            // give hue 0, 20–29 give 15, and so on up to 345 for 240–249.
            shade = index % 10;
            hue = 1.5f * (index - shade - 10);
            // Even indices blend halfway toward the strongest component, giving a paler variant;
            // odd indices keep the pure hue.
            parity = index % 2;
            if (parity == 0) {
                saturationFactor = 0.5f;
            } else {
                saturationFactor = 1.0f;
            }
            // Pairs of shades share a brightness, so each group holds five brightness levels in
            // pale and full forms.
            if (shade == 0 || shade == 1) {
                brightness = 1.0f;
            }
            if (shade == 2 || shade == 3) {
                brightness = 0.8f;
            }
            if (shade == 4 || shade == 5) {
                brightness = 0.6f;
            }
            if (shade == 6 || shade == 7) {
                brightness = 0.5f;
            }
            if (shade == 8 || shade == 9) {
                brightness = 0.3f;
            }
            // Index 0 yields hue −15 here, so green goes negative before blending. Hues above 360
            // (indices 260 and up) match no branch and end as black.
            if (hue <= 120) {
                red = (120 - hue) / 60f;
                green = hue / 60f;
                blue = 0.0f;
            }
            if ((hue > 120) && (hue <= 240)) {
                red = 0.0f;
                green = (240 - hue) / 60f;
                blue = (hue - 120) / 60f;
            }
            if ((hue > 240) && (hue <= 360)) {
                red = (hue - 240) / 60f;
                green = 0.0f;
                blue = (360 - hue) / 60f;
            }
            // Only values above 1 are clamped; negatives pass through.
            red = Math.Min(red, 1.0f);
            green = Math.Min(green, 1.0f);
            blue = Math.Min(blue, 1.0f);
            maxComponent = Math.Max(red, Math.Max(green, blue));
            // Index 10 gives max 1, saturation 0.5 and brightness 1, so red 255, green and blue
            // (1−0.5)·255 = 127.5, truncated to 127.
            red = (maxComponent - saturationFactor * (maxComponent - red)) * brightness * 255;
            green = (maxComponent - saturationFactor * (maxComponent - green)) * brightness * 255;
            blue = (maxComponent - saturationFactor * (maxComponent - blue)) * brightness * 255;
            // Abs guards the casts against negative components.
            return Color.FromArgb((int)Math.Abs(red), (int)Math.Abs(green), (int)Math.Abs(blue));
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        static ColorPalette2() {
            // Throws a LicenseException when validation fails, so the type becomes unusable.
            LicenseManager.Validate(typeof(ColorPalette2));
        }
    }
}
