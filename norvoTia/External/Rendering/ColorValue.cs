using System.Drawing;

namespace norvoTia.External.Rendering
{
    /// <summary>
    /// A colour held as four 0..1 components (red, green, blue, alpha), the form the renderer
    /// takes, built from and turned back into a System.Drawing colour.
    /// </summary>
    public class ColorValue
    {
        float[] components = new float[4];

        public ColorValue(Color c)
        {
            components[0] = c.R / 255.0f;
            components[1] = c.G / 255.0f;
            components[2] = c.B / 255.0f;
            components[3] = c.A / 255.0f;
        }

        /// <summary>
        /// Rounds each component back to a byte, so a colour made from a System.Drawing colour
        /// comes back unchanged.
        /// </summary>
        public Color ToSystemColor()
        {
            return Color.FromArgb((int)(components[3] * 255.0f + 0.5f), (int)(components[0] * 255.0f + 0.5f), (int)(components[1] * 255.0f + 0.5f), (int)(components[2] * 255.0f + 0.5f));
        }
    }
}
