using norvoTia.External.Rendering;

namespace norvoTia.Professional
{
    /// <summary>
    /// A rendered image held as a System.Drawing image, as returned by the renderer's
    /// SaveImage, PrintingEx and PrintHatchPattern.
    /// </summary>
    public class ImageGeneral : IImageGeneral
    {
        /// <summary>
        /// The wrapped image; null when rendering produced none.
        /// </summary>
        public System.Drawing.Image image;

        public ImageGeneral(System.Drawing.Image image)
        {
            this.image = image;
        }
    }
}
