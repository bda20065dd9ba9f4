using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using norvoTia.Objects;
using norvoTia.sdGeometry;

using norvoTia.External;
using norvoTia.External.Rendering;

using norvoTia.Utility;
using norvoTia.SymbolTable;


namespace TextBoundsCache
{
    /// <summary>
    /// Caches text measurements in two lists: one for bounding boxes keyed by size and one for
    /// string extents.
    /// </summary>
    class TextBoundsCache2
    {
        public List<TextBoundsEntries.TextBoundsEntry> ExtentEntries = new List<TextBoundsEntries.TextBoundsEntry>();
        public List<TextBoundsEntries.TextBoundsEntry> BoxEntries = new List<TextBoundsEntries.TextBoundsEntry>();

        /// <summary>
        /// Clears only the box cache; cached extents are kept.
        /// </summary>
        public void ClearBoxes()
        {
            BoxEntries.Clear();
        }
        public void ClearAll()
        {
            ExtentEntries.Clear();
            BoxEntries.Clear();
        }

        /// <summary>
        /// Looks up a bounding box by text size, style and width. A box entry keeps the width it
        /// was measured with in Extent.
        /// </summary>
        public sdBox GetCachedBox(sdTextStyle style, double size, double width)
        {
            sdBox ret;
             
            // On an empty cache the first box is measured and stored here. The loop below then
            // finds it by the same size, width and style.
            if (BoxEntries.Count == 0)
            {
                ret = style.GetBoundingBox(Strings.StringTable.StringThree, size, width);                
                BoxEntries.Add(new TextBoundsEntries.TextBoundsEntry(style, ret, width, size));
            }
            TextBoundsEntries.TextBoundsEntry stord = null;
            for (int i = 0; i < BoxEntries.Count; i++)
            {
                // Exact double equality is used, so sizes such as 2.5 and 2.5000001 get separate
                // entries.
                if (BoxEntries[i].Size == size && BoxEntries[i].Extent == width && BoxEntries[i].Style == style)
                {
                    stord = BoxEntries[i];
                    break;
                }
            }

            // On a miss the box is measured once and appended, so a later call with the same size,
            // width and style returns this same stored box.
            if (stord == null)
            {

                ret = style.GetBoundingBox(Strings.StringTable.StringThree, size, width);
                stord = new TextBoundsEntries.TextBoundsEntry(style, ret, width, size);
                BoxEntries.Add(stord);
            }
            return stord.Box;
        }

        /// <summary>
        /// Only the fixed reference string measured box-only is cached, one entry per style; any
        /// other text or boxOnly false is measured on every call. Call ClearAll to force a new
        /// measurement.
        /// </summary>
        public sdBox GetCachedExtent(sdTextStyle style, string text, out double stringWidth, bool boxOnly)
        {
            if (text != Strings.StringTable.StringThree || !boxOnly)
            {
                return style.MeasureTextBox(text, boxOnly, out stringWidth);
            }
            TextBoundsEntries.TextBoundsEntry stord = null;
            for (int i = 0; i < ExtentEntries.Count; i++)
            {
                if (ExtentEntries[i].Style == style)
                {
                    stord = ExtentEntries[i];
                    break;
                }
            }

            if (stord == null)
            {
                sdBox box = style.MeasureTextBox(text, boxOnly, out stringWidth);
                stord = new TextBoundsEntries.TextBoundsEntry(style, box, stringWidth, 0);
                ExtentEntries.Add(stord);
            }

            // This also covers the first call, where the value equals the width just measured.
            stringWidth = stord.Extent;
            return stord.Box;
        }
    }
}
