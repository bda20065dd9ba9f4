/*
 * Rebuilds a Color from its own alpha, red, green and blue values; both methods do exactly the
 * same thing.
 */
using System.Drawing;
using System.Runtime.CompilerServices;

namespace norvoTia.Professional
{
    public class ColorConv
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Color ColorUniToColor(Color c)
        {
            // FromArgb yields an unnamed color, so any known-color name on the input is dropped.
            return Color.FromArgb(c.A, c.R, c.G, c.B);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Color ColorToColorUni(Color c)
        {
            return Color.FromArgb(c.A, c.R, c.G, c.B);
        }
    }
}
