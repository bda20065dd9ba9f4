/*
 * Exposes a drawing surface's pixel width and height as read-only, and its orthographic size as
 * read-write.
 */
using System.Windows.Forms;
using norvoTia.sdGeometry;
using norvoTia;
using norvoTia.Utility;
using norvoTia.Constants; 

namespace norvoTia.External.Rendering
{
    public interface IDrawArea
    {
        int Width { get; }
        int Height { get; }

        double OrthoSize { get; set; }
    }
}
