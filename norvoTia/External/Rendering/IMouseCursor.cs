/*
 * Holds a 2D cursor position that can be set, and shows the cursor.
 */
using norvoTia.sdGeometry;
using norvoTia.Utility;

namespace norvoTia.External.Rendering
{
    public interface IMouseCursor 
    {
	    Point2D Position { get; set; }
        void Show();
    }
}
