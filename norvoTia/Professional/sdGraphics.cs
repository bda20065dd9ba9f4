/*
 * Maps installed font family names to their font files and measures rendered string widths.
 * LoadFontPath scans the system Fonts folder into fontPathName, and GetFontPath loads it on demand
 * before looking a name up. Both return early when the process is named "designer". Dispose treats
 * obj as a Graphics and releases it.
 */
using System;
using System.Collections.Generic;



using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.IO;

using norvoTia.External.Rendering;

namespace norvoTia.Professional
{
    public class sdGraphics : IMeasureString
    {
        public Dictionary<string, string> fontPathName;

        public object obj;

        public sdGraphics(object o)
        {
            
            fontPathName = new Dictionary<string, string>();
            this.obj = o;
        }

        public string GetFontPath(string fontName)
        {
            if (System.Diagnostics.Process.GetCurrentProcess().ProcessName.ToLower() == "designer") { return string.Empty; }
            LoadFontPath();

            // The Font is built so the lookup uses the family name GDI+ resolves, which may differ
            // from the requested name.
            Font font = new Font(fontName, 10);

            if (fontPathName.ContainsKey(font.FontFamily.Name))
            {
                return fontPathName[font.FontFamily.Name];
            }
            else
            {
                return string.Empty;
            }
        }

        public void LoadFontPath()
        {
            if (System.Diagnostics.Process.GetCurrentProcess().ProcessName.ToLower() == "designer") { return ; }
            // The scan runs only while the map is empty, so it happens once unless no font file
            // yields a family.
            if (fontPathName.Count == 0)
            {
                string path = Environment.GetFolderPath(Environment.SpecialFolder.Fonts);
                DirectoryInfo directoryInfo = new DirectoryInfo(path);
                FileInfo[] files = directoryInfo.GetFiles();

                for (int i = 0; i < files.Length; i++)
                {
                    PrivateFontCollection collection = new PrivateFontCollection();
                    // Files that cannot be loaded as fonts are skipped; only the first family of
                    // each file is recorded, and the first file seen for a family name keeps the
                    // entry.
                    try { collection.AddFontFile(files[i].FullName); }
                    catch (Exception) { continue; }

                    if (collection.Families.Length > 0)
                    {
                        string name = collection.Families[0].Name;
                        if (fontPathName.ContainsKey(name) == false)
                        {
                            fontPathName.Add(name, files[i].FullName);
                        }
                    }
                }
            }
        }

        public static int MeasureDisplayStringWidth(Graphics graphics, string text, Font font)
        {
            StringFormat format = new StringFormat();
            RectangleF rect = new RectangleF(0, 0, 10000, 10000);
            CharacterRange[] ranges = { new CharacterRange(0, text.Length) };
            Region[] regions = new Region[4];

            format.SetMeasurableCharacterRanges(ranges);

            regions = graphics.MeasureCharacterRanges(text, font, rect, format);
            rect = regions[0].GetBounds(graphics);

            // Width is the right edge of the measured text inside a 10000-unit layout box plus
            // one, truncated: a right edge of 52.3 gives 53.
            return (int)(rect.Right + 1.0f);
        }

        public void Dispose()
        {
            System.Drawing.Graphics g = (obj as System.Drawing.Graphics);
            g.Dispose();
        }

    }
}
