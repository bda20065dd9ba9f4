namespace norvoTia.External.Rendering
{
    /// <summary>
    /// An image produced by a renderer (SaveImage, PrintingEx, PrintHatchPattern). The GDI
    /// implementation is norvoTia.Professional.ImageGeneral, which holds a System.Drawing image.
    /// </summary>
    public interface IImageGeneral
    {
    }
}
