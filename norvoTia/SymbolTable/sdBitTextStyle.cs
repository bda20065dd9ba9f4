/*
 * Wraps an FTGL bitmap font, loaded from a file path resolved through the owning drawing area, and
 * measures and draws text with it. Measurements take the font's bounding box in window space and
 * map points through the area's renderer to get world-unit lengths for the current view. Drawing
 * follows one of three routes: a custom TextElement, the FTGL font, or the renderer's own font
 * addressed by FontId. Most work goes through owner.Owner, so the style needs an owner before
 * fonts are loaded, changed or measured. Changing the font reloads the file and rebuilds the
 * area's text objects.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Text;
using sap.ftgl;
using FontGlyphs;
using norvoTia.sdGeometry;
using norvoTia.Utility;
using norvoTia.External.Rendering;
using norvoTia.Objects;
using norvoTia.Constants;
using norvoTia.Main;
using norvoTia.SymbolTable.Collections;

namespace norvoTia.SymbolTable
{
    [Serializable, System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter)),
    System.ComponentModel.LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    public class sdBitTextStyle : ITextStyle
    {
        /// <summary>
        /// When true, measuring uses glyphMap and drawing uses textRenderer or DrawText3D instead
        /// of the FTGL font.
        /// </summary>
        internal bool UseCustomRenderer = false;

        /// <summary>
        /// Looked up by character in MeasureMaxAdvance, and each entry is cast to CharacterGlyph.
        /// </summary>
        internal GlyphCollection glyphMap = new GlyphCollection();

        internal TextElement textRenderer;

        internal FTFont bitmapFont;
        /// <summary>
        /// Indexed by character code, so characters at or above 256 are skipped wherever this table
        /// is read.
        /// </summary>
        internal GLYPHMETRICSFLOAT[] glyphMetrics = new GLYPHMETRICSFLOAT[256];
        /// <summary>
        /// Set by LoadFontFile or FillText, using different measures, and returned by
        /// GetFilledWidth.
        /// </summary>
        internal double filledWidth = 0;
        internal double extraSpacing = 0;

        internal int fontWeight = 400;
        internal string displayName = "";
        /// <summary>
        /// Passed with FontId to RemoveFontEx when the font is released.
        /// </summary>
        public int numList = 256;
        internal string style = "";
        internal sdBitTextStyles owner;
        internal sdFont currentFont;
        private double widthFactor = 1;
        internal bool purged = false;
        internal bool isAntialiased = false;
        private double obliqueRatio = 0.5;
        internal double sizeScale = 1;
        /// <summary>
        /// Starts true and is cleared by LoadFontFile once a font path was found, even if loading
        /// that path fails.
        /// </summary>
        internal bool reopenNeeded = true;
        /// <summary>
        /// Used only when it is non-empty and names an existing file.
        /// </summary>
        internal string fontPathOverride = "";
        internal string fontFileName = "";
        internal string fallbackName = "";
        internal CodePageEnum codePage;

        static sdBitTextStyle()
        {
            System.ComponentModel.LicenseManager.Validate(typeof(sdBitTextStyle));
        }

        /// <summary>
        /// Always reads 0, and assignments are ignored.
        /// </summary>
        public int IDWireFont
        {
            get { return 0; }
            set { }
        }
        /// <summary>
        /// 字型。
        /// </summary>
        public sdFont Font
        {
            get { return currentFont; }
            set	{ currentFont = value; }
        }
        /// <summary>
        /// 字型ID。
        /// </summary>
        internal int fontId;
        public int FontId
        {
            get{ return fontId; }
            set	{ fontId = value; }
        }
        public GLYPHMETRICSFLOAT[] GlyphMetrics
        {
            get {  return glyphMetrics; }
            set {  glyphMetrics = value;}
        }
        /// <summary>
        /// 字符集 gdi 字型之屬性。
        /// </summary>
        public int GdiCharSet
        {
            // Both this and FontFamilyName read through Font, and their setters discard the value.
            get	{ return Font.GdiCharSet; }
            set	{}
        }
        /// <summary>
        /// 字体名称
        /// </summary>
        public string FontFamilyName
        {
            get { return Font.Name; }
            set	{}
        }
        public int NumList
        {
            get	{ return numList; }
            set	{  numList = value;}
        }
        public bool ReOpenFreeType
        {
            get { return reopenNeeded; }
            set { reopenNeeded = value; }
        }
        public int FontWeight
        {
            get { return fontWeight; }
            set
            {
                fontWeight = value;
            }
        }
        /// <summary>
        /// 取得此字体之像素高
        /// </summary>
        public double Height
        {
            // The height is the current sdFont's Size, and setting it writes straight into that
            // font.
            get { return Font.Size; }
            set { Font.Size = value; }
        }

        /// <summary>
        /// 字體是否被Purge
        /// </summary>
        public bool Purged
        {
            get { return purged; }
            set { purged = value; }
        }
        public string Style
        {
            get { return style; }
        }
        /// <summary>
        /// The parameterless constructor below leaves owner null, and every method that goes
        /// through owner.Owner dereferences it.
        /// </summary>
        internal sdBitTextStyle(sdBitTextStyles p)
        {
            FontId = 0;
            owner = p;
        }
        internal sdBitTextStyle()
        {
            FontId = 0;
        }
        /// <summary>
        /// 刪除此字型。
        /// </summary>
        internal void ReleaseFont(IRenderer a)
        {
            // The renderer's font list is removed only if the renderer context can be made
            // current. The FTGL font is disposed either way, and owner is cleared.
            if (a.MakeCurrent())
            {
                a.RemoveFontEx(FontId, numList);
            }
            if (bitmapFont != null)
            {
                bitmapFont.Dispose();
            }
            textRenderer = null;
            owner = null;
        }

        /// <summary>
        /// Removes this style from the collection that owns it.
        /// </summary>
        internal void RemoveFromOwner(sdBase b)
        {
            owner.Remove(this);
        }

        /// <summary>
        /// 改變字型。
        /// </summary>
        public virtual void ChangeFont(sdFont fs)
        {
            // The font file is reloaded first, so each sdText in the area's Objects2 rebuilds
            // against the new font.
            currentFont = fs;
            fontFileName = fs.Name;
            LoadFontFile();
            string curFontName = fs.Name.ToLower();
            sdDrawArea v = owner.Owner;
            foreach (sdBase b in v.Objects2)
            {
                if (b is sdText)
                {
                    (b as sdText).RebuildGeometry();
                }
            }
        }
        /// <summary>
        /// Hands this style to the renderer to build its 2D font.
        /// </summary>
        internal virtual void BuildFont(IRenderer render, bool Bitmap)
        {
            render.Build2DFont(this);
        }

        /// <summary>
        /// The width in window units is the bounding box's upperX. The window origin and the point
        /// (width, 0, 0) are both mapped to world space, and their distance is returned. For
        /// example, 40 pixels at 0.5 world units per pixel gives 20. With no FTGL font loaded the
        /// width is 0 and so is the result.
        /// </summary>
        public double GetTextWidth(string Text)
        {
            double m_Ascent = 0, m_Descent = 0;
            sdSize fontsize = new sdSize(0, 0);
            if (bitmapFont != null)
            {
                float lowerX = 0, lowerY = 0, lowerZ = 0, upperX = 0, upperY = 0, upperZ = 0;
                bitmapFont.BBox(Text, ref lowerX, ref lowerY, ref lowerZ, ref upperX, ref upperY, ref upperZ);
                m_Ascent = bitmapFont.Ascender();
                m_Descent = Math.Abs(bitmapFont.Descender());//保持为正
                sdBox bb = new sdBox();
                {
                    bb.min.x = 0;
                    bb.min.y = lowerY;
                    bb.max.x = upperX;
                    bb.max.y = upperY;
                }
                fontsize.Width = upperX;
                fontsize.Height = m_Ascent + m_Descent;
            }


            double width = fontsize.Width;

            Point3D cent = new Point3D(0.0, 0.0, 0.0);
            Point3D pw = new Point3D(width, 0.0, 0.0);

            Point3D wpos = owner.Owner.Renderer.GetWorldPointCurrent(cent);
            Point3D wpos2 = owner.Owner.Renderer.GetWorldPointCurrent(pw);
            return wpos.Distance(wpos2);
        }
        /// <summary>
        /// The result depends only on Font.Size, not on Text: the window point (0, Size, 0) and the
        /// origin are mapped to world space and their distance is returned.
        /// </summary>
        public double GetTextHeight(string Text)
        {
            double m_Ascent = 0, m_Descent = 0;
            sdSize fontsize = new sdSize(0, 0);
            if (bitmapFont != null)
            {
                float lowerX = 0, lowerY = 0, lowerZ = 0, upperX = 0, upperY = 0, upperZ = 0;
                bitmapFont.BBox(Text, ref lowerX, ref lowerY, ref lowerZ, ref upperX, ref upperY, ref upperZ);
                m_Ascent = bitmapFont.Ascender();
                m_Descent = Math.Abs(bitmapFont.Descender());//保持为正
                sdBox bb = new sdBox();
                {
                    bb.min.x = 0;
                    bb.min.y = lowerY;
                    bb.max.x = upperX;
                    bb.max.y = upperY;
                }
                fontsize.Width = upperX;
                fontsize.Height = m_Ascent + m_Descent;
            }
            Point3D cent = new Point3D(0.0, 0.0, 0.0);
            Point3D ph = new Point3D(0.0, Font.Size, 0.0);

            Point3D wpos = owner.Owner.Renderer.GetWorldPointCurrent(cent);
            Point3D wpos2 = owner.Owner.Renderer.GetWorldPointCurrent(ph);
            return wpos.Distance(wpos2);
        }
        /// <summary>
        /// Projects pos into window space, shifts it by an offset chosen from the justification,
        /// and maps it back to world space. The width is the bounding box's upperX and the height
        /// is Font.Size. For example, middleCenter with width 40 and size 12 gives the offset (-20,
        /// 6).
        /// </summary>
        public Point3D GetActualPos(Point3D pos, TextJustification Align, string Text)
        {
            double m_Ascent = 0, m_Descent = 0;
            sdSize fontsize = new sdSize(0, 0);
            if (bitmapFont != null)
            {
                float lowerX = 0, lowerY = 0, lowerZ = 0, upperX = 0, upperY = 0, upperZ = 0;
                bitmapFont.BBox(Text, ref lowerX, ref lowerY, ref lowerZ, ref upperX, ref upperY, ref upperZ);
                m_Ascent = bitmapFont.Ascender();
                m_Descent = Math.Abs(bitmapFont.Descender());//保持为正
                sdBox bb = new sdBox();
                {
                    bb.min.x = 0;
                    bb.min.y = lowerY;
                    bb.max.x = upperX;
                    bb.max.y = upperY;
                }
                fontsize.Width = upperX;
                fontsize.Height = m_Ascent + m_Descent;
            }
            
            double width = fontsize.Width;
            double height = fontsize.Height;
            // The measured ascent-plus-descent height is replaced by the font size for every
            // alignment.
            height = Font.Size;

            Point3D TopLeft = new Point3D(0.0, 0.0, 0.0);
            if (Align == TextJustification.right)
            {
                TopLeft.X = -width;
            }
            else if (Align == TextJustification.center)
            {
                TopLeft.X = -width / 2.0;
            }
            else if (Align == TextJustification.middleCenter)
            {
                TopLeft.X = -width / 2.0;
                TopLeft.Y = height / 2;
            }
            else if (Align == TextJustification.middleLeft)
            {
                TopLeft.Y = height / 2;
            }
            else if (Align == TextJustification.middleRight)
            {
                TopLeft.X = -width;
                TopLeft.Y = height / 2;
            }
            else if (Align == TextJustification.topLeft)
            {
                TopLeft.Y = height;
            }
            else if (Align == TextJustification.topCenter)
            {
                TopLeft.X = -width / 2;
                TopLeft.Y = height;
            }
            else if (Align == TextJustification.topRight)
            {
                TopLeft.X = -width;
                TopLeft.Y = height;
            }
            else if (Align == TextJustification.bottomLeft)
            {

            }
            else if (Align == TextJustification.bottomCenter)
            {
                TopLeft.X = -width / 2.0;
            }
            else if (Align == TextJustification.bottomRight)
            {
                TopLeft.X = -width;
            }
            Point3D wleft = owner.Owner.Renderer.GetWindowPoint(pos, true);
            wleft += TopLeft;
            Point3D wa = owner.Owner.Renderer.GetWorldPointCurrent(wleft);
            return wa;
        }

        #region 默认字体缩放
        /// <summary>
        /// 默认字体缩放
        /// </summary>
        /// <param name="h">字体大小</param>
        public void ChangeBitmapSize(double h)
        {
            // h is truncated by the int cast, so 12.7 becomes 12. Only sdBitmapText objects are
            // updated, whereas ChangeFont rebuilds sdText objects.
            currentFont = new sdFont(Font.Name, (int)h);
            LoadFontFile();
            sdDrawArea v = owner.Owner;
            foreach (sdBase b in v.Objects2)
            {
                if (b is sdBitmapText)
                {
                    (b as sdBitmapText).UpdateGeometry();
                }
            }
        }
        #endregion
        internal virtual void Serialize(BinaryWriter writer)
        {
            // Version-1 layout is int version, style, font name, antialias flag, then height as a
            // double, and readV1 reads them in this order.
            int nVersion = 1;
            writer.Write(nVersion);//版本
            writer.Write(style);
            writer.Write(currentFont.Name);
            writer.Write(isAntialiased);
            writer.Write(Height);
        }
        internal virtual void Deserialize(BinaryReader reader)
        {
            // Only version 1 is recognised. Anything else throws with a localised message.
            int nVersion = reader.ReadInt32();
            switch (nVersion)
            {
                case 1://
                    {
                        readV1(reader);
                        break;
                    }
                default:
                    throw new System.Exception(Res.GetString("m_ERR_VERSION"));
            }
        }
        private void readV1(BinaryReader reader)
        {
            style = reader.ReadString();
            // The font is rebuilt at size 10 and then set to the saved height once that has been
            // read.
            currentFont = new sdFont(reader.ReadString(), 10);
            isAntialiased = reader.ReadBoolean();
            double real = reader.ReadDouble();
            // Setting Height writes into the new font's Size. LoadFontFile is not called here, so
            // the FTGL font is not rebuilt while reading.
            Height = real;


        }
        internal void WriteTextInfo(StreamWriter writer, Export.DxfWriter swf)
        {
        }
        internal void LoadFontFile()
        {
            // The path table is refreshed before the font name is mapped to a file. If neither the
            // table nor the override gives a path, the method returns with bitmapFont and
            // reopenNeeded unchanged.
            owner.Owner.measureString.LoadFontPath();
            string m_File = owner.Owner.measureString.GetFontPath(currentFont.Name);
            if (fontPathOverride != "" && File.Exists(fontPathOverride))
            {
                m_File = fontPathOverride;
            }
            if (m_File == "")
            {
                return;
            }
            string pp = Environment.GetFolderPath(Environment.SpecialFolder.Startup);
            try
            {
                // Any exception is swallowed. If the constructor throws, the previous bitmapFont
                // stays; if FaceSize or the measurement throws, the new font stays without a
                // measured filledWidth. The face size is Font.Size truncated to a whole number.
                bitmapFont = new BitmapFont(m_File);
                bitmapFont.FaceSize((uint)(currentFont.Size));
                filledWidth = MeasureBoundsWidth(Res.GetString("m_rendTextCharExtent"));
            }
            catch (System.Exception)
            {
            }
            reopenNeeded = false;
        }
        /// <summary>
        /// Custom renderer with freetype draws through the TextElement, and custom without freetype
        /// uses the renderer font by FontId. Otherwise freetype draws with FTGL, and nothing is
        /// drawn if no FTGL font is loaded; without freetype the renderer font by FontId is used.
        /// </summary>
        internal virtual void DrawText(IRenderer render, string str, double[] mat, Point3D pos, bool freetype)
        {
            if (UseCustomRenderer)
            {
                if (freetype)
                {
                    DrawTextWithMatrix(render, str, textRenderer, mat, pos);
                    return;
                }
                render.DrawText3D(str, FontId, mat, pos);
                return;
            }
            if (freetype)
            {
                if (bitmapFont != null)
                {
                    RenderFtglText(render, str, bitmapFont, mat, pos);
                }
            }
            else
                render.DrawText3D(str, FontId, mat, pos);
        }
        /// <summary>
        /// Push and Pop bracket the translation and matrix so they do not leak into later drawing.
        /// The translation to pos comes before mat, so mat acts in the text's local frame at pos.
        /// </summary>
        internal void DrawTextWithMatrix(IRenderer render, string str, TextElement element, double[] mat, Point3D pos)
        {
            render.PushMatrix();
            {
                render.Translate(pos.x, pos.y, pos.z);
                render.MultMatrix16(mat);
                if (element != null)
                {
                    element.Render(null, render, null, str);
                }
            }
            render.PopMatrix();
        }
        /// <summary>
        /// Unlike DrawText, a custom renderer always uses the FontId font here, and a non-custom
        /// call without freetype draws nothing.
        /// </summary>
        internal virtual void DrawTextOrFont(IRenderer render, string str, double[] mat, Point3D pos, bool freetype)
        {
            if (UseCustomRenderer)
            {
                render.DrawText3D(str, FontId, mat, pos);
            }
            else if (freetype)
            {
                RenderFtglText(render, str, bitmapFont, mat, pos);
            }
        }
        /// <summary>
        /// Same matrix bracketing as DrawTextWithMatrix. With a null font, only the matrix
        /// operations run.
        /// </summary>
        internal void RenderFtglText(IRenderer render, string str, FTFont ftf, double[] mat, Point3D pos)
        {
            render.PushMatrix();
            {
                render.Translate(pos.x, pos.y, pos.z);
                render.MultMatrix16(mat);
                if (ftf != null)
                {
                    ftf.Render(str);
                }
            }
            render.PopMatrix();
        }        
        internal void RenderString(string str)
        {
            if (bitmapFont != null)
            {
                bitmapFont.RenderString(str);
            }
        }
        /// <summary>
        /// Stores the tallest glyph black box of the sample string from the glyph table, rather
        /// than the FTGL bounding-box span used by LoadFontFile.
        /// </summary>
        public void FillText()
        {
            filledWidth = MeasureMaxAdvance(Res.GetString("m_rendTextCharExtent"));
        }
        internal double GetFilledWidth()
        {
            return filledWidth;
        }
        #region 计算最大宽度

        /// <summary>
        /// 当前视口中文字的最大宽度。
        /// </summary>
        /// <param name="text">要绘制的文字</param>
        internal virtual double MeasureMaxAdvance(string text)
        {
            // The custom path returns the largest glyph advance, seeded with the first character's
            // advance.
            if (UseCustomRenderer)
            {
                if (text == null || text.Length == 0)
                    return 0.0;
                char[] p = text.ToCharArray();
                double width = (glyphMap.Glyphs[p[0]] as CharacterGlyph).Metrics.GetAdvance();
                for (int i = 0; i < text.Length; i++)
                {
                    CharacterGlyph glyph = glyphMap.Glyphs[p[i]] as CharacterGlyph;
                    if (glyph.Metrics.GetAdvance() > width)
                        width = glyph.Metrics.GetAdvance();
                }
                return width;
            }
            else
            {
                if (text == null || text.Length == 0)
                    return 0.0;

                char[] p = text.ToCharArray();
                // The table path returns the largest gmfBlackBoxY, which is the black-box height,
                // over characters below 256. For example, heights 0.7 and 0.9 give 0.9. If every
                // character is 256 or above, the result is 0.
                double width = p[0] < 256 ? glyphMetrics[p[0]].gmfBlackBoxY : 0.0;
                for (int i = 0; i < text.Length; i++)
                {
                    if (p[i] >= 256)
                        continue;
                    if (glyphMetrics[p[i]].gmfBlackBoxY > width)
                        width = glyphMetrics[p[i]].gmfBlackBoxY;
                }
                return width;
            }
        }

        /// <summary>
        /// 计算文本练习的长度
        /// </summary>
        /// <param name="s">文本</param>
        /// <returns></returns>
        internal double MeasureCellWidth(string s)
        {
            // A custom renderer always yields 0. Otherwise gmfCellIncX is summed over characters
            // below 256, so advances of 0.5 and 0.55 give 1.05. Any exception ends the loop and
            // returns the partial sum.
            if (UseCustomRenderer)
            {
                return 0.0;
            }
            else
            {
                if (s == null || s.Length == 0)
                    return 0.0;
                float move = 0.0f;
                char[] tmp = s.ToCharArray();
                try
                {
                    for (int i = 0; i < s.Length; i++)
                    {
                        if (tmp[i] >= 256)
                            continue;
                        move += glyphMetrics[tmp[i]].gmfCellIncX;
                    }
                }
                catch { }
                return move;
            }
        }


        #endregion
        /// <summary>
        /// Returns the vertical span of the FTGL bounding box, so lowerY -2 and upperY 10 give 12.
        /// The method dereferences bitmapFont, so a font must be loaded first.
        /// </summary>
        internal double MeasureBoundsWidth(string text)
        {
            float lowerX = 0;
            float lowerY = 0;
            float lowerZ = 0;
            float upperX = 0;
            float upperY = 0;
            float upperZ = 0;
            bitmapFont.BBox(text, ref lowerX, ref lowerY, ref lowerZ, ref upperX, ref upperY, ref upperZ);
            return upperY - lowerY;
        }

        /// <summary>
        /// The returned box hangs down from y = 0: x runs from 0 to upperX and y from minus the
        /// ascent-plus-descent height to 0. For example, upperX 40, ascender 9 and descender -3
        /// give (0, -12) to (40, 0). With no FTGL font loaded the box is zero-sized at the origin.
        /// </summary>
        internal virtual sdBox GetTextBox(string text)
        {
            double m_Ascent = 0, m_Descent = 0;
            sdBox bb = new sdBox();
            sdSize fontsize = new sdSize(0, 0);
            if (bitmapFont != null)
            {
                float lowerX = 0, lowerY = 0, lowerZ = 0, upperX = 0, upperY = 0, upperZ = 0;
                bitmapFont.BBox(text, ref lowerX, ref lowerY, ref lowerZ, ref upperX, ref upperY, ref upperZ);
                m_Ascent = bitmapFont.Ascender();
                m_Descent = Math.Abs(bitmapFont.Descender());//保持为正
                bb.min.x = 0;
                bb.min.y = lowerY;
                bb.max.x = upperX;
                bb.max.y = upperY;
                fontsize.Width = upperX;
                fontsize.Height = m_Ascent + m_Descent;
            }
            double width = fontsize.Width;
            double height = fontsize.Height;
            bb.min = new Point3D(0, -height, 0);
            bb.max = new Point3D(width, 0, 0);
            return bb;
        }
    }
}
