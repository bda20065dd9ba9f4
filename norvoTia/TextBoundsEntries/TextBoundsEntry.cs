/*
 * One cache record used by TextBoundsCache2, pairing a text style with a measured box. In box
 * entries Extent holds the width the box was measured with; in extent entries it holds the
 * measured string width and Size is 0.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

using System.Windows.Forms;
using norvoTia.Objects;
using norvoTia.sdGeometry;
using norvoTia.Utility;
using norvoTia.SymbolTable;
using norvoTia.External;
using norvoTia.External.Rendering;
namespace TextBoundsEntries
{
    class TextBoundsEntry
    {
        public sdTextStyle Style;
        public sdBox Box = new sdBox();
        public double Extent;
        public double Size;
        public TextBoundsEntry(sdTextStyle style, sdBox box, double extent, double size)  
        {
            Style = style;
            Box = box;
            Extent = extent;
            Size = size;
        }
    }
}
