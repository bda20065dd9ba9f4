/*
 * Holds one text style of a drawing's style table and turns its font choice into renderer fonts,
 * text measurements, bounding boxes, binary data and a DXF STYLE record. A style runs in one of
 * two modes, chosen by ChangeFont. When m_UseFTFont is set, glyphs come from a TextElement loaded
 * from an .shx file and are compiled into display lists by RebuildGlyphs. Otherwise the renderer
 * builds a 2D or 3D font from an sdFont, per-character sizes are read from GlyphMetricsTable, and
 * a FreeType polygon and outline font can be opened on demand by EnsureFreeTypeFonts. Measuring
 * and drawing methods branch on the same flag, and the bounding-box methods scale measured boxes
 * by requested height divided by BaseHeight, which FillText or EnsureFreeTypeFonts must set first;
 * ChangeFont, UpdateFont and 3D font building also need Owner, through which they reach the
 * drawing area.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.ComponentModel;
using norvoTia.sdGeometry;
using norvoTia.Utility;
using System.Windows.Forms;

using norvoTia.External.Rendering;
using DxfText;
using norvoTia.SymbolTable.Collections;
using norvoTia.Main;
using norvoTia.Constants;
using norvoTia.Objects;
using FontGlyphs;
using Export;

namespace norvoTia.SymbolTable
{
    /// <summary>
    /// Serializable lets the type take part in serialization, the license provider is the one
    /// checked by the static constructor at the end of the class, and ExpandableObjectConverter
    /// lets a property grid expand the style's public properties.
    /// </summary>
    [Serializable,
    LicenseProvider(typeof(Licensing3.LicenseKeyProvider)),
    TypeConverter(typeof(ExpandableObjectConverter))]
    public class sdTextStyle : ITextStyle
    {
        /// <summary>
        /// Selects the shape-font path. True when ChangeFont resolved an existing .shx file and
        /// loaded it through FontFileHandler; false when the font is an sdFont built by the
        /// renderer, possibly backed by a FreeType file. Nearly every draw and measure method
        /// branches on it.
        /// </summary>
        internal bool m_UseFTFont;
        /// <summary>
        /// Compiled glyphs of the shape font. Each RebuildGlyphs replaces it; its BaseListId
        /// becomes FontId, and its glyph count tells the renderer how many lists to free.
        /// </summary>
        internal GlyphCollection GlyphSet;
        /// <summary>
        /// Loaded shape font for the .shx path. The FontFile setter creates it, ReleaseFromRenderer
        /// clears it, and FontFile, BigFont and CodePage read and write through it while
        /// m_UseFTFont is set.
        /// </summary>
        internal TextElement FontFileHandler;
        /// <summary>
        /// Filled FreeType font with face size 1 and depth 1, opened by EnsureFreeTypeFonts; used
        /// for drawing, bounding boxes, line height and BaseHeight.
        /// </summary>
        internal sap.ftgl.FTFont PolygonFont;
        /// <summary>
        /// FreeType outline font opened together with PolygonFont; DrawWireText uses it for wire
        /// text on the FreeType path.
        /// </summary>
        internal sap.ftgl.FTFont OutlineFont;
        /// <summary>
        /// Per-character metrics indexed by character code 0 to 255. The non-shape measuring
        /// methods read black box width and height, glyph origin and cell advance from it.
        /// </summary>
        internal GLYPHMETRICSFLOAT[] GlyphMetricsTable;
        /// <summary>
        /// Reference glyph height. The bounding-box methods divide the requested text size by it to
        /// get a scale ratio. FillText sets it from '#'; EnsureFreeTypeFonts sets it from the
        /// FreeType box of the text it is given.
        /// </summary>
        internal double BaseHeight;
        /// <summary>
        /// Deepest descent below the baseline, measured by FillText from the character 'l'.
        /// </summary>
        internal double BaseDepth;

        internal int WeightValue;
        /// <summary>
        /// Receives the DXF handle given to this record the last time WriteDxfEntries ran for a
        /// supported DXF version.
        /// </summary>
        internal string TextValue;
        /// <summary>
        /// Lists per renderer font on the sdFont path, 256 by default; ReleaseFromRenderer frees
        /// this many lists for both the main font and the wire font.
        /// </summary>
        internal int ListSize;
        /// <summary>
        /// Style name; serialized first and written as DXF group 2.
        /// </summary>
        internal string m_style;
        /// <summary>
        /// Style table holding this style; the drawing area, its renderer, support paths and bitmap
        /// mode are all reached through it. ReleaseFromRenderer sets it to null.
        /// </summary>
        internal sdTextStyles Owner;
        internal sdFont CurrentFont;
        /// <summary>
        /// Base display-list id of the main font. On the shape path 0 means there are no compiled
        /// glyph lists to free.
        /// </summary>
        internal int FontIdField;
        /// <summary>
        /// Base display-list id of the wire font used by DrawWireText on the non-FreeType path.
        /// </summary>
        internal int WireFontIdField;
        /// <summary>
        /// Backs WidthFactor: 1.0 by default, written last in version 2 data and read back only
        /// from version 2.
        /// </summary>
        private double freetypeScale;
        /// <summary>
        /// Backs Height; 0 until ChangeFont or Deserialize sets it.
        /// </summary>
        private double freetypeHeight;
        internal bool IsPurged;
        /// <summary>
        /// Flag that is written and read back with the style's binary data.
        /// </summary>
        internal bool IsSerializedFlag;
        /// <summary>
        /// Backs WireSize, 0.5 by default; the path-based ChangeFont overloads raise it to 50 for
        /// gdt font names.
        /// </summary>
        private double exFactorSelf;
        public double SmallLimitWireTextSize;
        /// <summary>
        /// Starts true so the first EnsureFreeTypeFonts call opens the FreeType fonts; it is
        /// cleared only after a successful open and set again by GetTextBox when PolygonFont is
        /// missing.
        /// </summary>
        internal bool NeedsFontReload;
        /// <summary>
        /// Existing non-.shx font file used as the FreeType source; set by the last branch of the
        /// path-based ChangeFont overloads and empty otherwise.
        /// </summary>
        internal string FreeTypeFilePath;
        /// <summary>
        /// Font file name on the sdFont path; the FontFile setter also mirrors it on the shape
        /// path. Its base name without extension is written as DXF group 3.
        /// </summary>
        internal string FontFileName;
        /// <summary>
        /// Big font path; its base name without extension is written as DXF group 4.
        /// </summary>
        internal string BigFontName;
        /// <summary>
        /// Code page kept while m_UseFTFont is false; the CodePage setter stores the value here on
        /// both paths.
        /// </summary>
        internal CodePageEnum CodePageValue;

        public int IDWireFont
        {
            get { return WireFontIdField; }
            set { WireFontIdField = value; }
        }

        public sdFont Font
        {
            get { return CurrentFont; }
            set { CurrentFont = value; }
        }

        public int FontId
        {
            get { return FontIdField; }
            set { FontIdField = value; }
        }

        public GLYPHMETRICSFLOAT[] GlyphMetrics
        {
            get { return GlyphMetricsTable; }
            set { GlyphMetricsTable = value; }
        }

        /// <summary>
        /// The setter discards its value; the charset is read from the current sdFont, so Font must
        /// be set before reading.
        /// </summary>
        public int GdiCharSet
        {
            get { return Font.GdiCharSet; }
            set { }
        }

        /// <summary>
        /// Like GdiCharSet, the setter discards its value and the name comes from the current
        /// sdFont.
        /// </summary>
        public string FontFamilyName
        {
            get { return Font.Name; }
            set { }
        }

        public int NumList
        {
            get { return ListSize; }
            set { ListSize = value; }
        }

        /// <summary>
        /// Setting this to true makes the next EnsureFreeTypeFonts call reopen the polygon and
        /// outline fonts.
        /// </summary>
        public bool ReOpenFreeType
        {
            get { return NeedsFontReload; }
            set { NeedsFontReload = value; }
        }

        public int FontWeight
        {
            get { return WeightValue; }
            set { WeightValue = value; }
        }

        #region internal constructor and destructor

        /// <summary>
        /// Builds a style owned by the given table, with a 256-entry metrics table, weight 400,
        /// width factor 1, wire size 0.5 and the FreeType reload flag set.
        /// </summary>
        internal sdTextStyle(sdTextStyles p)
        {
            GlyphSet = new GlyphCollection();
            GlyphMetricsTable = new GLYPHMETRICSFLOAT[256];

            WeightValue = 400;
            TextValue = "";
            ListSize = 256;
            m_style = "";

            freetypeScale = 1.0;
            exFactorSelf = 0.5;
            SmallLimitWireTextSize = 1.0;
            NeedsFontReload = true;

            FreeTypeFilePath = "";
            FontFileName = "";
            BigFontName = "";
            FontId = 0;

            Owner = p;
        }

        /// <summary>
        /// Same defaults as the owning constructor but with Owner left null, so ChangeFont,
        /// UpdateFont and 3D font building need an owner assigned first.
        /// </summary>
        internal sdTextStyle()
        {
            GlyphSet = new GlyphCollection();
            GlyphMetricsTable = new GLYPHMETRICSFLOAT[256];

            WeightValue = 400;
            TextValue = "";
            ListSize = 256;
            m_style = "";

            freetypeScale = 1.0;
            exFactorSelf = 0.5;
            SmallLimitWireTextSize = 1.0;
            NeedsFontReload = true;

            FreeTypeFilePath = "";
            FontFileName = "";
            BigFontName = "";
            FontId = 0;
        }
        #endregion

        /// <summary>
        /// On the shape path the file comes from FontFileHandler.Source, or an empty string when no
        /// handler exists; otherwise FontFileName is returned.
        /// </summary>
        public virtual string FontFile
        {
            get
            {
                if (m_UseFTFont)
                {
                    if (FontFileHandler != null)
                        return FontFileHandler.Source;

                    return "";
                }
                else
                    return FontFileName;
            }
            // On the shape path every assignment loads a new TextElement from the path, so
            // m_UseFTFont must be set before assigning when a handler is wanted, as ChangeFont
            // does.
            internal set
            {
                if (m_UseFTFont)
                {
                    FontFileHandler = new TextElement(value);
                    FontFileName = value;
                }
                else
                    FontFileName = value;
            }
        }

        /// <summary>
        /// On the shape path the big font is the handler's FallbackSource, or empty without a
        /// handler; otherwise BigFontName.
        /// </summary>
        public virtual string BigFont
        {
            get
            {
                if (m_UseFTFont)
                {
                    if (FontFileHandler != null)
                        return FontFileHandler.FallbackSource;

                    return "";
                }
                else
                    return BigFontName;
            }
            // The value is forwarded to the handler when one exists, and BigFontName is always
            // updated, because DXF output reads that field.
            internal set
            {
                if (m_UseFTFont)
                {
                    if (FontFileHandler != null)
                        FontFileHandler.FallbackSource = value;
                }

                BigFontName = value;
            }
        }

        /// <summary>
        /// On the shape path this reads FontFileHandler directly, so a handler must already exist.
        /// </summary>
        public virtual CodePageEnum CodePage
        {
            get
            {
                if (m_UseFTFont)
                    return FontFileHandler.CodePage;

                return CodePageValue;
            }
            // Deserialize assigns FontFile before CodePage, so on the shape path the handler
            // exists by the time this setter writes to it.
            internal set
            {
                if (m_UseFTFont)
                    FontFileHandler.CodePage = value;

                CodePageValue = value;
            }
        }

        public double WireSize
        {
            get { return exFactorSelf; }
            set { exFactorSelf = value; }
        }

        /// <summary>
        /// Horizontal stretch, written as DXF group 41; the justified bounding-box methods compare
        /// it with 1 to decide how the horizontal justification offset is scaled.
        /// </summary>
        public double WidthFactor
        {
            get { return freetypeScale; }
            set { freetypeScale = value; }
        }

        /// <summary>
        /// Text height, written as DXF group 40 and serialized after the flag.
        /// </summary>
        public double Height
        {
            get { return freetypeHeight; }
            set { freetypeHeight = value; }
        }

        public bool Purged
        {
            get { return IsPurged; }
            set { IsPurged = value; }
        }

        /// <summary>
        /// No setter; the name changes only through the m_style field or Deserialize.
        /// </summary>
        public string Style
        {
            get { return m_style; }
        }

        #region update the font parameter according to the symbol table

        /// <summary>
        /// Only the shape path is refreshed: the renderer context is made current, glyph lists are
        /// recompiled, and BaseHeight and BaseDepth are measured again from the new glyphs. Styles
        /// on the sdFont path are left unchanged.
        /// </summary>
        public virtual void UpdateFont()
        {
            if (m_UseFTFont)
            {
                Owner.drawArea.Renderer.MakeCurrent();
                RebuildGlyphs(Owner.drawArea.Renderer);
                FillText();
            }
        }

        /// <summary>
        /// Frees display lists only when the renderer context can be made current. On the shape
        /// path the count freed is the glyph count, skipped when FontId is 0; otherwise both the
        /// main and the wire font lists are freed, ListSize each. The handler and Owner are then
        /// dropped, so the style cannot redraw or change fonts until it is attached again.
        /// </summary>
        internal void ReleaseFromRenderer(IRenderer a)
        {
            if (a.MakeCurrent())
            {
                if (m_UseFTFont)
                {
                    if ((FontId != 0) && (GlyphSet != null))
                    {
                        a.RemoveFontEx(FontId, GlyphSet.Glyphs.Count);
                    }
                }
                else
                {
                    a.RemoveFontEx(FontId, ListSize);
                    a.RemoveFontEx(IDWireFont, ListSize);
                }

                FontFileHandler = null;

                Owner = null;
            }
        }

        /// <summary>
        /// The argument is not used; removal goes through Owner, so this must run while Owner is
        /// still set, before ReleaseFromRenderer clears it.
        /// </summary>
        internal void RemoveFromOwner(sdBase a)
        {
            Owner.Remove(this);
        }

        /// <summary>
        /// Loads the shape file, frees the previous glyph lists from this renderer, then compiles
        /// new lists and stores their base id in FontId. The old lists are freed first because
        /// FontId and GlyphSet are overwritten right afterwards. Does nothing on the sdFont path.
        /// </summary>
        internal void RebuildGlyphs(IRenderer a)
        {
            if (m_UseFTFont)
            {
                FontFileHandler.EnsureLoaded();

                a.MakeCurrent();
                if ((FontId != 0) && (GlyphSet != null))
                {
                    a.RemoveFontEx(FontId, GlyphSet.Glyphs.Count);
                }

                GlyphSet = FontFileHandler.Layout.CompileDisplayLists(null, a);
                FontId = GlyphSet.BaseListId;
            }
        }
        #endregion

        /// <summary>
        /// change the font without wire font
        /// </summary>
        /// <param name="fontFile">the name of the font file</param>
        /// <param name="widthFactor">the width factor</param>
        /// <param name="Height">the height of the font</param>
        public virtual void ChangeFont(string fontFile, double widthFactor, double Height)
        {
            // Delegates with no big font and CodePageEnum.ANSI_1200.
            ChangeFont(fontFile, "", CodePageEnum.ANSI_1200, widthFactor, Height);
        }

        /// <summary>
        /// change the font without wire font
        /// </summary>
        /// <param name="fontFile">the name of the font file</param>
        /// <param name="widthFactor">the width factor</param>
        /// <param name="Height">the height of the font</param>
        internal virtual void ChangeFont(string fontFile, string bigFont, CodePageEnum codepage, double widthFactor, double Height)
        {
            // Resolves the font in stages and then picks one of three modes. The font and big-font
            // names are each tried under every support path in order, and the first existing file
            // wins. A name not ending in .shx is retried as an .shx with the same base name, so
            // 'romans.ttf' becomes 'romans.shx' if one is found. If no file exists, the name goes
            // to sdFont and the renderer; an existing .shx takes the shape path; any other
            // existing file becomes the FreeType source behind a txt.shx sdFont.
            freetypeScale = widthFactor;
            freetypeHeight = Height;

            // Owner must be set: the support paths and the renderer come from its drawing area.
            sdDrawArea view = Owner.drawArea;

            for (int i = 0; i < view.SupportPath.Count; i++)
            {
                string newFontFile = Path.Combine(view.SupportPath[i], fontFile);

                if (File.Exists(newFontFile))
                {
                    fontFile = newFontFile;
                    break;
                }
            }

            // An empty big font name combines to the support folder itself, and File.Exists
            // reports false for a directory, so bigFont stays empty.
            for (int i = 0; i < view.SupportPath.Count; i++)
            {
                string newBigFontFile = Path.Combine(view.SupportPath[i], bigFont);

                if (File.Exists(newBigFontFile))
                {
                    bigFont = newBigFontFile;
                    break;
                }
            }

            //直接使用 ft 字体
            if (!fontFile.ToLower().EndsWith(".shx"))
            {
                // Only the base name is kept, so a font given with a folder elsewhere is still
                // looked up as .shx under the support paths.
                string fontFileName = Path.GetFileNameWithoutExtension(fontFile);
                fontFileName += ".shx";

                for (int i = 0; i < view.SupportPath.Count; i++)
                {
                    string candidate = Path.Combine(view.SupportPath[i], fontFileName);

                    if (File.Exists(candidate))
                    {
                        fontFile = candidate;
                        break;
                    }
                }
            }

            //自制字体
            if (!File.Exists(fontFile))
            {
                // No file matched, so the name is treated as a renderer font. Bitmap mode builds a
                // 2D font; otherwise a 3D font is built, with the drawing's default text style
                // passed along.
                sdFont kfont = new sdFont(fontFile, 10);
                m_UseFTFont = false;
                CurrentFont = kfont;
                FontFileName = kfont.Name;

                // gdt font names get a wire size of 50; other names keep whatever WireSize already
                // holds.
                switch (kfont.Name.ToLower())
                {
                    case "gdt":
                    case "gdt.shx":
                    case "gdt_cn.shx":
                        this.WireSize = 50.0;
                        break;
                }

                if (this.Owner.bitmapMode)
                    view.Renderer.Build2DFont(this);
                else
                    view.Renderer.Build3DFont(this, this.Owner.drawArea.DefaultTextStyle);

                // All blocks of the drawing are rebuilt after the new font is built, on every path
                // that changes the font file.
                this.Owner.drawArea.Blocks.RebuildAll();

                return;
            }

            if (fontFile.ToLower().EndsWith(".shx"))
            {
                if (!File.Exists(fontFile))
                    return;

                // The flag is set before FontFile so that the setter creates the TextElement,
                // which the next line needs in order to set its code page.
                m_UseFTFont = true;
                FontFile = fontFile;
                FontFileHandler.CodePage = codepage;

                // The big font is attached only when the resolved path exists; otherwise the
                // previous BigFont value is kept.
                if (File.Exists(bigFont))
                    BigFont = bigFont;

                // Glyph lists are compiled before FillText, because FillText measures '#' and 'l'
                // from the new GlyphSet.
                RebuildGlyphs(view.Renderer);
                FillText();

                this.Owner.drawArea.Blocks.RebuildAll();

                return;
            }

            // An existing non-.shx file: text is built by the renderer from txt.shx, while the
            // file is kept in FreeTypeFilePath for the polygon and outline fonts that
            // EnsureFreeTypeFonts opens later.
            m_UseFTFont = false;

            this.CurrentFont = new sdFont("txt.shx", 10);
            this.FreeTypeFilePath = fontFile;
            this.FontFileName = fontFile;

            switch (this.CurrentFont.Name.ToLower())
            {
                case "gdt":
                case "gdt.shx":
                case "gdt_cn.shx":
                    this.WireSize = 50.0;
                    break;
            }

            view.Renderer.Build3DFont(this, this.Owner.drawArea.DefaultTextStyle);

            this.Owner.drawArea.Blocks.RebuildAll();
        }

        /// <summary>
        /// Same resolution and three outcomes as the five-argument overload, but the big font name
        /// is always empty, so the shape path keeps whatever BigFont already holds.
        /// </summary>
        internal virtual void ChangeFont(string fontFile, CodePageEnum codepage, double widthFactor, double Height)
        {
            string bigFont = "";
            freetypeScale = widthFactor;
            this.freetypeHeight = Height;
            sdDrawArea view = this.Owner.drawArea;

            for (int i = 0; i < view.SupportPath.Count; i++)
            {
                string newFontFile = Path.Combine(view.SupportPath[i], fontFile);

                if (File.Exists(newFontFile))
                {
                    fontFile = newFontFile;
                    break;
                }
            }

            for (int i = 0; i < view.SupportPath.Count; i++)
            {
                string newBigFontFile = Path.Combine(view.SupportPath[i], bigFont);

                if (File.Exists(newBigFontFile))
                {
                    bigFont = newBigFontFile;
                    break;
                }
            }

            //直接使用 ft 字体
            if (!fontFile.ToLower().EndsWith(".shx"))
            {
                string fontFileName = Path.GetFileNameWithoutExtension(fontFile);
                fontFileName += ".shx";

                for (int i = 0; i < view.SupportPath.Count; i++)
                {
                    string candidate = Path.Combine(view.SupportPath[i], fontFileName);

                    if (File.Exists(candidate))
                    {
                        fontFile = candidate;
                        break;
                    }
                }
            }

            //自制字体
            if (!File.Exists(fontFile))
            {
                sdFont kfont = new sdFont(fontFile, 10);
                m_UseFTFont = false;
                CurrentFont = kfont;
                FontFileName = kfont.Name;

                switch (kfont.Name.ToLower())
                {
                    case "gdt":
                    case "gdt.shx":
                    case "gdt_cn.shx":
                        this.WireSize = 50.0;
                        break;
                }

                if (this.Owner.bitmapMode)
                    view.Renderer.Build2DFont(this);
                else
                    view.Renderer.Build3DFont(this, this.Owner.drawArea.DefaultTextStyle);

                this.Owner.drawArea.Blocks.RebuildAll();

                return;
            }

            if (fontFile.ToLower().EndsWith(".shx"))
            {

                if (!File.Exists(fontFile))
                    return;

                m_UseFTFont = true;
                FontFile = fontFile;
                FontFileHandler.CodePage = codepage;

                if (File.Exists(bigFont))
                    BigFont = bigFont;

                RebuildGlyphs(view.Renderer);
                FillText();

                this.Owner.drawArea.Blocks.RebuildAll();

                return;
            }

            m_UseFTFont = false;
            this.CurrentFont = new sdFont("txt.shx", 10);
            this.FreeTypeFilePath = fontFile;
            this.FontFileName = fontFile;

            switch (this.CurrentFont.Name.ToLower())
            {
                case "gdt":
                case "gdt.shx":
                case "gdt_cn.shx":
                    this.WireSize = 50.0;
                    break;
            }

            view.Renderer.Build3DFont(this, this.Owner.drawArea.DefaultTextStyle);

            this.Owner.drawArea.Blocks.RebuildAll();
        }

        /// <summary>
        /// change the font size with built-in font
        /// </summary>
        /// <param name="fs">the sdFont</param>
        /// <param name="h">the height of the font</param>
        /// <param name="w">the width factor of the font</param>
        public virtual void ChangeFont(sdFont fs, double h, double w)
        {
            // Switches to a renderer-built font without any file lookup. Unlike the path-based
            // overloads it sets WireSize to 10 for every name except gdt and gdt.shx, always
            // builds a 3D font whatever the bitmap mode, leaves m_UseFTFont as it was, and
            // rebuilds sdText objects in Objects2 instead of all blocks.
            CurrentFont = fs;
            freetypeHeight = h;
            freetypeScale = w;

            switch (fs.Name.ToLower())
            {
                case "gdt":
                case "gdt.shx":
                    this.WireSize = 50.0;
                    break;
                default:
                    this.WireSize = 10.0;
                    break;
            }

            FontFileName = fs.Name;

            Owner.drawArea.Renderer.Build3DFont(this, this.Owner.drawArea.DefaultTextStyle);

            sdDrawArea view = this.Owner.drawArea;

            // Only sdText entries are regenerated; other objects in Objects2 are not touched.
            foreach (sdBase e in view.Objects2)
            {
                if (e is sdText)
                {
                    (e as sdText).RebuildGeometry();
                }
            }
        }

        /// <summary>
        /// Recreates this style's font on the given renderer: the shape path recompiles its glyph
        /// lists, otherwise Bitmap true builds a 2D font and false a 3D font, the latter needing
        /// Owner.
        /// </summary>
        internal virtual void BuildFont(IRenderer render, bool Bitmap)
        {
            if (m_UseFTFont)
            {
                RebuildGlyphs(render);
                return;
            }

            if (Bitmap)
            {
                render.Build2DFont(this);
                return;
            }

            render.Build3DFont(this, this.Owner.drawArea.DefaultTextStyle);
        }

        /// <summary>
        /// Writes version 2: style name, font name, flag, height, font file, big font, code page as
        /// a 16-bit value and finally the width factor. LoadVersion1 reads the same fields in the
        /// same order, and version 2 only appends the width factor, so a new field belongs after it
        /// under a higher version. CurrentFont must be set.
        /// </summary>
        internal virtual void Serialize(BinaryWriter writer)
        {
            int version = 2;
            writer.Write(version);

            writer.Write(m_style);
            writer.Write(CurrentFont.Name);

            writer.Write(IsSerializedFlag);
            writer.Write(freetypeHeight);
            writer.Write(FontFile);
            writer.Write(BigFont);

            writer.Write((short)this.CodePage);
            writer.Write(freetypeScale);
        }

        /// <summary>
        /// Dispatches on the leading version number; any version other than 1 or 2 throws after the
        /// number has been read.
        /// </summary>
        internal virtual void Deserialize(BinaryReader reader)
        {
            int version = reader.ReadInt32();

            switch (version)
            {
                case 1:
                    LoadVersion1(reader);
                    break;
                case 2:
                    LoadVersion2(reader);
                    break;
                default:
                    throw new Exception("The type of this file is not supported");
            }
        }

        #region load version 2
        private void LoadVersion2(BinaryReader a)
        {
            // Version 2 is version 1 followed by the width factor, so the shared fields are read
            // first.
            LoadVersion1(a);

            freetypeScale = a.ReadDouble();
        }
        #endregion

        #region load version 1
        private void LoadVersion1(BinaryReader a)
        {
            // The font is recreated from its stored name at size 10. FontFile and BigFont go
            // through their setters, so if m_UseFTFont is already true a new TextElement is loaded
            // from the stored path and CodePage then writes into it.
            this.m_style = a.ReadString();
            this.CurrentFont = new sdFont(a.ReadString(), 10);
            this.IsSerializedFlag = a.ReadBoolean();
            this.freetypeHeight = a.ReadDouble();
            this.FontFile = a.ReadString();
            this.BigFont = a.ReadString();
            this.CodePage = (norvoTia.Constants.CodePageEnum)a.ReadInt16();
        }
        #endregion

        /// <summary>
        /// Writes one DXF STYLE table record. On a supported version the record also gets the
        /// writer's next handle, kept in TextValue, and the two subclass markers. Flags, oblique
        /// angle and generation flags are written as 0 and last height as 0.2; font files are cut
        /// to their base names without folder or extension, so 'fonts\romans.shx' becomes 'romans'.
        /// </summary>
        internal void WriteDxfEntries(StreamWriter a, DxfWriter b)
        {
            b.WriteStringValue(0, "STYLE");

            if (b.IsSupportedVersion())
            {
                TextValue = b.EntityIdCounter.ToString();

                b.NextEntityId();

                b.WriteStringValue(100, "AcDbSymbolTableRecord");
                b.WriteStringValue(100, "AcDbTextStyleTableRecord");
            }

            b.WriteStringValue(2, this.m_style);
            b.WriteIntValue(70, 0);

            b.WriteDoubleValue(40, Height);
            b.WriteDoubleValue(41, WidthFactor);
            b.WriteDoubleValue(50, 0);
            b.WriteIntValue(71, 0);
            b.WriteDoubleValue(42, 0.2);

            string a1 = Path.GetFileName(this.FontFileName);
            a1 = Path.GetFileNameWithoutExtension(a1);
            b.WriteStringValue(3, a1);

            a1 = Path.GetFileName(this.BigFontName);
            a1 = Path.GetFileNameWithoutExtension(a1);
            b.WriteStringValue(4, a1);
        }

        #region Open FreeType and Draw all symbols with the polygon method
        /// <summary>
        /// Opens the polygon and outline fonts only when a reload is flagged. It returns false if
        /// there is no existing FreeType path or its fonts cannot be opened, and the flag stays set
        /// so the next call tries again.
        /// </summary>
        internal bool EnsureFreeTypeFonts(string text)
        {
            if (NeedsFontReload)
            {

                string freetypefile = "";

                if (FreeTypeFilePath != "" && File.Exists(FreeTypeFilePath))
                    freetypefile = FreeTypeFilePath;

                if (freetypefile == "")
                    return false;

                // Both fonts use face size 1, and the BaseHeight measured below at that size later
                // divides requested text heights in the bounding-box methods.
                var faceSize = (uint)1;

                // A font file that FreeType cannot open counts as no FreeType path.
                try
                {
                    //生成多边形字体
                    this.PolygonFont = new sap.ftgl.PolygonFont(freetypefile);
                    this.PolygonFont.FaceSize(faceSize);
                    this.PolygonFont.Depth(1);

                    //生成轮廓线字体
                    this.OutlineFont = new sap.ftgl.OutlineFont(freetypefile);
                    this.OutlineFont.FaceSize(faceSize);
                }
                catch (Exception)
                {
                    return false;
                }

                //最新文本高度
                this.BaseHeight = MeasureBoxHeight(text);
                // The flag is cleared only after both fonts opened; the reference height is
                // measured from whatever text the caller passed, so GetBoundingBox and GetTextBox
                // set BaseHeight from different strings.
                NeedsFontReload = false;
            }

            return true;
        }

        /// <summary>
        /// The shape path draws the glyph lists at FontId. Otherwise freetype true draws with the
        /// FreeType polygon font, drawing nothing while it is not open, and false draws the
        /// renderer's font lists at FontId.
        /// </summary>
        internal virtual void DrawText(IRenderer render, string str, double[] mat, Point3D pos, bool freetype)
        {
            if (m_UseFTFont)
            {
                render.DrawText3D(str, FontId, mat, pos);
            }
            else
            {
                if (freetype)
                {
                    if (PolygonFont != null)
                        RenderFreeTypeText(render, str, PolygonFont, mat, pos);
                }
                else
                {
                    render.DrawText3D(str, FontId, mat, pos);
                }
            }
        }

        /// <summary>
        /// Draws through the given TextElement instead of this style's fonts, inside a pushed
        /// matrix translated to the position and multiplied by the 16-value matrix; a null element
        /// draws nothing but the matrix is still restored.
        /// </summary>
        internal void DrawWithBridgeFont(IRenderer a, string b, TextElement c, double[] d, Point3D e)
        {
            a.PushMatrix();

            a.Translate(e.x, e.y, e.z);
            a.MultMatrix16(d);

            if (c != null)
            {
                c.Render(null, a, null, b);
            }

            a.PopMatrix();
        }

        /// <summary>
        /// Same branching as DrawText, except that the FreeType path uses the outline font and the
        /// renderer path draws the wire font lists at IDWireFont; the shape path draws the same
        /// lists as DrawText.
        /// </summary>
        internal virtual void DrawWireText(IRenderer render, string str, double[] mat, Point3D pos, bool freetype)
        {
            if (m_UseFTFont)
            {
                render.DrawText3D(str, FontId, mat, pos);
            }
            else
            {
                if (freetype)
                {
                    RenderFreeTypeText(render, str, OutlineFont, mat, pos);
                }
                else
                {
                    render.DrawText3D(str, IDWireFont, mat, pos);
                }
            }
        }

        #region draw one text
        /// <summary>
        /// The translation is applied before the 16-value matrix, so that matrix acts about the
        /// insertion point; push and pop keep the caller's transform intact.
        /// </summary>
        internal void RenderFreeTypeText(IRenderer a, string b, sap.ftgl.FTFont c, double[] d, Point3D e)
        {
            a.PushMatrix();

            a.Translate(e.x, e.y, e.z);
            a.MultMatrix16(d);
            if (c != null)
                c.Render(b);

            a.PopMatrix();
        }

        /// <summary>
        /// Renders at the current transform without push or pop; skipped while the polygon font is
        /// not open.
        /// </summary>
        internal void RenderPolygonString(string a)
        {
            if (this.PolygonFont != null)
                this.PolygonFont.RenderString(a);
        }

        internal void NoOperation()
        {

        }
        #endregion
        #endregion


        #region get character information

        #region get the width of one text
        /// <summary>
        /// Sets BaseHeight from the height of '#' and BaseDepth from the descent of 'l', using
        /// whichever path m_UseFTFont selects; the bounding-box methods divide by BaseHeight, so a
        /// value of 0 here turns their ratios infinite.
        /// </summary>
        public void FillText()
        {
            BaseHeight = MeasureMaxHeight("#");
            BaseDepth = MeasureMaxDepth("l");
        }

        /// <summary>
        /// Scans all 256 entries for the largest distance between glyph origin Y and black box
        /// height, the part below the baseline; origin 0.6 with box height 0.8 gives 0.2.
        /// </summary>
        internal double GetMaxGlyphDepth()
        {
            double maxY = 0;
            for (int i = 0; i < 256; i++)
            {
                var max_y = Math.Abs(GlyphMetricsTable[i].gmfptGlyphOrigin.Y - GlyphMetricsTable[i].gmfBlackBoxY);
                if (max_y > maxY) maxY = max_y;
            }

            return maxY;
        }

        internal double GetBaseHeight()
        {
            return BaseHeight;
        }

        /// <summary>
        /// Shape path: the tallest outline among the characters, with missing ones measured as '?'.
        /// Other path: the tallest black box from GlyphMetricsTable, skipping codes above 256. In
        /// both, the first character seeds the maximum; empty or null text gives 0.
        /// </summary>
        internal virtual double MeasureMaxHeight(string text)
        {
            if (m_UseFTFont)
            {
                if ((text == null) || text.Length == 0)
                    return 0;

                char[] pch = text.ToCharArray();

                double maxY = GetGlyphEntry(pch[0]).Outline.GetHeight();

                for (int i = 0; i < text.Length; i++)
                {
                    CharacterGlyph gFont = GetGlyphEntry(pch[i]);

                    double abdY = gFont.Outline.GetHeight();
                    if (abdY > maxY)
                        maxY = abdY;
                }

                return maxY;
            }
            else
            {
                if ((text == null) || text.Length == 0)
                    return 0;

                char[] pch = text.ToCharArray();

                double maxY = GlyphMetricsTable[pch[0]].gmfBlackBoxY;

                for (int i = 0; i < text.Length; i++)
                {
                    if (pch[i] > 256)
                        continue;

                    if (GlyphMetricsTable[pch[i]].gmfBlackBoxY > maxY)
                        maxY = GlyphMetricsTable[pch[i]].gmfBlackBoxY;
                }

                return maxY;
            }
        }

        /// <summary>
        /// Sums cell advances for codes up to 256, so 'ab' with advances 0.5 and 0.6 gives 1.1. The
        /// shape path and empty text give 0, and an exception in the loop returns the width summed
        /// so far.
        /// </summary>
        internal double MeasureCellWidth(string text)
        {
            if (m_UseFTFont)
                return 0;

            if (text == null || text.Length == 0)
                return 0;

            var width = 0f;
            var pch = text.ToCharArray();

            try
            {
                for (int i = 0; i < text.Length; i++)
                {
                    if (pch[i] > 256)
                        continue;

                    width += GlyphMetricsTable[pch[i]].gmfCellIncX;
                }
            }
            catch
            {

            }

            return width;
        }

        /// <summary>
        /// The polygon font must be open; EnsureFreeTypeFonts opens it.
        /// </summary>
        internal double GetLineHeight()
        {
            return PolygonFont.LineHeight();
        }

        internal GLYPHMETRICSFLOAT GetGlyphMetrics(char a)
        {
            return GlyphMetricsTable[a];
        }


        /// <summary>
        /// Height of the polygon font's bounding box for the text, high Y minus low Y; the polygon
        /// font must be open.
        /// </summary>
        internal double MeasureBoxHeight(string a)
        {
            float lowX = 0, lowY = 0, lowZ = 0, highX = 0, highY = 0, highZ = 0;
            PolygonFont.BBox(a, ref lowX, ref lowY, ref lowZ, ref highX, ref highY, ref highZ);

            return (highY - lowY);
        }


        /// <summary>
        /// A trailing space is followed by an 'A' before measuring so the box reaches past the
        /// space, the 'A' adding its own extent; the result is the box's right X, not its width.
        /// </summary>
        internal double MeasureMaxX(string a)
        {
            //if shxtext.Length=0;return 0
            if ((a == null) || a.Length == 0)
                return 0;

            var pch = a.ToCharArray();

            if (pch[a.Length - 1] == ' ')
                a = a + "A";

            float lowX = 0, lowY = 0, lowZ = 0, highX = 0, highY = 0, highZ = 0;
            this.PolygonFont.BBox(a, ref lowX, ref lowY, ref lowZ, ref highX, ref highY, ref highZ);

            return highX;
        }

        /// <summary>
        /// Same trailing-space padding as MeasureMaxX, so the text must not be empty. When the
        /// polygon font is missing a reload is forced, and an empty box comes back if the fonts
        /// cannot be opened. The box starts at X 0 and spans the FreeType low and high Y.
        /// </summary>
        internal sdBox GetTextBox(string a)
        {
            var pch = a.ToCharArray();

            if (pch[a.Length - 1] == ' ')
                a = a + "A";

            if (this.PolygonFont == null)
            {
                this.NeedsFontReload = true;

                if (!EnsureFreeTypeFonts(""))
                    return new sdBox();
            }

            float lowX = 0, lowY = 0, lowZ = 0, highX = 0, highY = 0, highZ = 0;
            this.PolygonFont.BBox(a, ref lowX, ref lowY, ref lowZ, ref highX, ref highY, ref highZ);

            sdBox box = new sdBox();
            box.min.x = 0;
            box.min.y = lowY;
            box.max.x = highX;
            box.max.y = highY;

            return box;
        }

        /// <summary>
        /// Shape path: freetype returns a fixed 10, otherwise each glyph's outline width is added,
        /// with '?' for missing glyphs. Other path: freetype returns FreeType's right edge;
        /// otherwise every character but the last adds its cell advance and the last adds its black
        /// box width, so 'ab' is advance(a) plus black box(b). Codes above 256 are skipped, empty
        /// text gives 0, and an exception returns the partial sum.
        /// </summary>
        internal virtual double MeasureTextWidth(string text, bool freetype)
        {
            if (m_UseFTFont)
            {
                if (freetype)
                    return 10;

                if ((text == null) || text.Length == 0)
                    return 0;

                var width = 0f;
                var pch = text.ToCharArray();

                try
                {
                    if (text.Length == 1)
                    {
                        for (int i = 0; i < text.Length; i++)
                        {
                            width += (float)GetGlyphEntry(pch[i]).Outline.GetWidth();
                        }
                    }
                    else
                    {
                        for (int i = 0; i < text.Length; i++)
                        {
                            if (i == text.Length - 1)
                                width += (float)GetGlyphEntry(pch[i]).Outline.GetWidth();
                            else
                                width += (float)GetGlyphEntry(pch[i]).Outline.GetWidth();
                        }
                    }
                }
                catch
                {

                }

                return width;
            }
            else
            {
                if (freetype)
                    return MeasureMaxX(text);

                if ((text == null) || text.Length == 0)
                    return 0;

                var width = 0f;
                var pch = text.ToCharArray();

                try
                {
                    if (text.Length == 1)
                    {
                        for (int i = 0; i < text.Length; i++)
                        {
                            if (pch[i] > 256)
                                continue;

                            width += GlyphMetricsTable[pch[i]].gmfBlackBoxX;
                        }
                    }
                    else
                    {
                        for (int i = 0; i < text.Length; i++)
                        {
                            if (pch[i] > 256)
                                continue;

                            if (i == text.Length - 1)
                                width += GlyphMetricsTable[pch[i]].gmfBlackBoxX;
                            else
                                width += GlyphMetricsTable[pch[i]].gmfCellIncX;
                        }
                    }
                }
                catch
                {

                }

                return width;
            }
        }

        /// <summary>
        /// 删除字符串中 文本中没有的文本
        /// </summary>
        /// <param name="text"></param>
        internal void StripUnsupportedChars(ref string text)
        {
            //大字体
            if (m_UseFTFont)
            {
                // On the shape path each character without a glyph becomes a space, keeping the
                // length, so 'café' with no 'é' glyph becomes 'caf '. On the other path the text
                // is left as it is.
                string sout = "";
                var pch = text.ToCharArray();

                for (int i = 0; i < text.Length; i++)
                {
                    if (GlyphSet.Glyphs[pch[i]] == null)
                        sout += " ";
                    else
                        sout += pch[i];

                }

                text = sout;
            }
        }

        /// <summary>
        /// Falls back to the '?' glyph for characters the shape font lacks; the result is null when
        /// '?' is missing as well.
        /// </summary>
        internal CharacterGlyph GetGlyphEntry(char a)
        {
            var tfd = this.GlyphSet.Glyphs[a] as CharacterGlyph;
            if (tfd == null)
                return this.GlyphSet.Glyphs['?'] as CharacterGlyph;

            return tfd;
        }

        /// <summary>
        /// Unlike GetGlyphEntry this reports a missing glyph instead of substituting '?'.
        /// </summary>
        internal bool HasGlyph(char a)
        {
            var tfd = this.GlyphSet.Glyphs[a] as CharacterGlyph;
            if (tfd == null)
                return false;

            return true;
        }

        /// <summary>
        /// Returns the text's box in unscaled font units and, through minimumY, the lowest glyph
        /// bottom. Four cases: shape path with freetype uses the extremes of the handler's glyph
        /// path; shape path without it walks glyph outlines with 'T' as the reference top; the
        /// other path with freetype calls GetTextBox; otherwise GlyphMetricsTable supplies origins,
        /// black boxes and advances.
        /// </summary>
        internal virtual sdBox MeasureTextBox(string text, bool freetype, out double minimumY)
        {
            if (m_UseFTFont)
            {
                if (freetype)
                {
                    var box = new sdBox();
                    // The handler builds the glyph path of the whole text; the box spans its
                    // minimum and maximum corners and minimumY is its bottom.
                    var ilist = this.FontFileHandler.CreateGlyphPath(text, null);

                    box.min = ilist.GetMin();
                    box.max = ilist.GetMax();

                    minimumY = box.min.y;

                    return box;
                }
                else
                {
                    minimumY = 0;
                    var box = new sdBox();
                    if ((text == null) || text.Length == 0)
                        return box;

                    var width = 0f;
                    var pch = text.ToCharArray();

                    // 'T' seeds the top and the reference bottom, so the box is at least as tall
                    // as that capital even for lowercase text.
                    var tfd = GetGlyphEntry('T');

                    if (tfd == null)
                        return box;

                    // The first glyph's minimum X and Y seed the box's left and bottom edges.
                    var firFontData = GetGlyphEntry(pch[0]);

                    box.min.x = firFontData.Outline.GetMin().x;
                    box.min.y = firFontData.Outline.GetMin().y;

                    box.max.y = tfd.Outline.GetMax().y;
                    minimumY = tfd.Outline.GetMin().y;

                    // A single character uses its own outline's right edge and adds no advance.
                    if (text.Length == 1)
                    {
                        box.max.x = firFontData.Outline.GetMax().x;
                        return box;
                    }

                    // Every character but the last adds its advance; the last adds its outline's
                    // right edge, or its advance when it is a space, so a trailing space still
                    // widens the box. Advances 0.6 and 0.5 followed by a last right edge of 0.55
                    // add 1.65. Tops and bottoms of all glyphs widen the box vertically.
                    for (int i = 0; i < text.Length; i++)
                    {
                        tfd = GetGlyphEntry(pch[i]);

                        var maxY = tfd.Outline.GetMax().y;

                        if (maxY > box.max.y)
                            box.max.y = maxY;

                        // Keeps the bottom at or below the baseline.
                        if (0 < box.min.y)
                            box.min.y = 0;

                        if (tfd.Outline.GetMin().y < minimumY)
                            minimumY = tfd.Outline.GetMin().y;

                        if (i == 0)
                            width += (float)tfd.Advance;
                        else if (i == text.Length - 1)
                        {
                            if (pch[i] == ' ')
                                width += (float)tfd.Advance;
                            else
                                width += (float)tfd.Outline.GetMax().x;
                        }
                        else
                            width += (float)tfd.Advance;
                    }

                    box.max.x += width;
                    // The final bottom is the lower of the clamped bottom and the deepest glyph
                    // bottom found in the loop.
                    box.min.y = Math.Min(box.min.y, minimumY);

                    return box;
                }

            }
            else
            {
                minimumY = 0;

                if (freetype)
                    return GetTextBox(text);

                var box = new sdBox();
                if ((text == null) || text.Length == 0)
                    return box;

                var width = 0f;
                var pch = text.ToCharArray();

                // 'T' fixes the reference top; characters beyond the table are measured with '?'
                // metrics.
                var tff = 'T';
                char glyphChar = '?';

                //filter chinese word
                int charCode = pch[0];
                // Only codes inside the 256-entry table index it directly; a larger code such as a
                // CJK character uses '?'.
                if (charCode < GlyphMetricsTable.Length)
                    glyphChar = pch[0];

                box.min.x = GlyphMetricsTable[glyphChar].gmfptGlyphOrigin.X;
                box.min.y = GlyphMetricsTable[glyphChar].gmfptGlyphOrigin.Y;

                box.max.x = GlyphMetricsTable[glyphChar].gmfptGlyphOrigin.X;
                // Left and right start at the first glyph's origin X, and the summed width is
                // added to the right edge afterwards.
                box.max.y = GlyphMetricsTable[tff].gmfptGlyphOrigin.Y;
                minimumY = box.min.y;

                if (text.Length == 1)
                {
                    // A single space has no black box, so its cell advance is used as the width.
                    if (text == " ")
                    {
                        width += GlyphMetricsTable[pch[0]].gmfCellIncX;
                        box.max.x += width;
                    }
                    else
                    {
                        //handle chinese word
                        glyphChar = '?';
                        charCode = pch[0];
                        if (charCode < GlyphMetricsTable.Length)
                            glyphChar = pch[0];

                        width += GlyphMetricsTable[glyphChar].gmfBlackBoxX;
                        box.max.x += width;

                        // yv is the glyph top and yy its bottom, origin Y minus black box height;
                        // origin 0.7 with box height 0.9 gives a bottom of -0.2, which widens the
                        // box downward and becomes minimumY.
                        double yv = GlyphMetricsTable[glyphChar].gmfptGlyphOrigin.Y;
                        double yy = yv - GlyphMetricsTable[glyphChar].gmfBlackBoxY;
                        if (yv > box.max.y)
                            box.max.y = yv;
                        if (yy < box.min.y)
                        {
                            box.min.y = yy;
                            minimumY = box.min.y;
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < text.Length; i++)
                    {
                        // Codes above 256 are skipped and add neither height nor width.
                        if (pch[i] > 256)
                            continue;

                        charCode = pch[i];
                        if (charCode < GlyphMetricsTable.Length)
                            glyphChar = pch[i];
                        else
                        {
                            glyphChar = '?';
                        }

                        double yv = GlyphMetricsTable[glyphChar].gmfptGlyphOrigin.Y;
                        double yy = yv - GlyphMetricsTable[glyphChar].gmfBlackBoxY;
                        if (yv > box.max.y)
                            box.max.y = yv;
                        if (yy < box.min.y)
                        {
                            box.min.y = yy;
                            minimumY = box.min.y;
                        }

                        // Every character but the last adds its cell advance; the last adds its
                        // black box width plus origin X, or its advance plus origin X when it is a
                        // space. For 'ab', advance(a) 0.5 plus b's black box 0.4 and origin 0.05
                        // adds 0.95 to the right edge that already holds the first origin X.
                        if (i == 0)
                            width += GlyphMetricsTable[glyphChar].gmfCellIncX;
                        else if (i == text.Length - 1)
                        {
                            if (glyphChar == ' ')
                                width += GlyphMetricsTable[glyphChar].gmfCellIncX + GlyphMetricsTable[glyphChar].gmfptGlyphOrigin.X;
                            else
                                width += GlyphMetricsTable[glyphChar].gmfBlackBoxX + GlyphMetricsTable[glyphChar].gmfptGlyphOrigin.X;
                        }
                        else
                            width += GlyphMetricsTable[glyphChar].gmfCellIncX;
                    }

                    box.max.x += width;
                }

                return box;
            }
        }

        /// <summary>
        /// Returns a box at the origin whose length is ratio times measured width times
        /// _widthFactor and whose height is the ratio itself, where ratio is _textScale divided by
        /// BaseHeight. With BaseHeight 0.8, width 4, _textScale 2.5 and width factor 1, the ratio
        /// is 3.125, the length 12.5 and the height 3.125.
        /// </summary>
        public sdBox GetBoundingBox(string text, double _textScale, double _widthFactor)
        {

            // Any code above 256 marks text the 256-entry metrics table cannot measure.
            var ch_word = false;
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] > 256)
                {
                    ch_word = true;
                    break;
                }
            }

            // If the FreeType fonts cannot be opened the flag becomes false and the metrics path
            // is used anyway; if they open, BaseHeight is replaced by this text's FreeType box
            // height.
            if (ch_word)
                ch_word = EnsureFreeTypeFonts(text);

            double box_miny;
            sdBox box;
            box = this.MeasureTextBox(text, ch_word, out box_miny);

            double widthTemp = box.GetWidth();
            double normalizeWith = GetBaseHeight();
            // From here on _textScale holds the ratio, and that ratio becomes the box's height
            // below.
            _textScale = _textScale / normalizeWith;

            double len = _textScale * widthTemp * _widthFactor;

            box.min = new Point3D(0, 0, 0);
            box.max = new Point3D(len, _textScale, 0);

            return box;
        }

        /// <summary>
        /// 获取文本边界
        /// </summary>
        /// <returns></returns>
        public sdBox GetBoundingBox(string text, double _textSize, double _widthFactor, Point3D ptr,
            TextHoriJustification horiJust, TextVertJustification verJust, double angle)
        {
            // Measures the text with the renderer metrics after MarkerText.DecodeMarkers processes
            // it and the '{\H0.7x;' prefix is removed, scales it by height over BaseHeight,
            // offsets it for justification, rotates it by -angle about the box centre and moves it
            // to ptr. A single space is measured as 'l' so it has a box at all.
            double height = 0;
            height = _textSize;
            double textWidth = 0;
            string detectT = text;
            MarkerText.DecodeMarkers(ref detectT);
            if (text == " ") detectT = "l";
            detectT = detectT.Replace("{\\H0.7x;", "");
            double boxminY;
            sdBox box = MeasureTextBox(detectT, false, out boxminY);
            textWidth = box.GetWidth();

            double normalizeWith = GetBaseHeight();
            double ratio = 1.0;
            ratio = height / normalizeWith;
            ComputeScaledWidth(ratio);
            double len = ratio * textWidth * _widthFactor;

            Point3D[] pn = new Point3D[4];
            pn[0] = new Point3D(box.min.x, box.min.y, 0);
            pn[1] = new Point3D(box.max.x, box.min.y, 0);
            pn[2] = new Point3D(box.max.x, box.max.y, 0);
            pn[3] = new Point3D(box.min.x, box.max.y, 0);

            sdMatrix mat = new sdMatrix();
            Point3D trans = new Point3D(0, 0, 0);

            double maxX = box.max.x * ratio;

            // The justification length is at least the scaled right edge of the box, so glyphs
            // reaching past the summed width still count.
            if (len < maxX) len = maxX;
            //set the trans vector 
            if (horiJust != TextHoriJustification.Left)
            {
                // With len 12, Center shifts X by -6 and Right by -12; Left and any other value
                // leave 0.
                if (horiJust == TextHoriJustification.Center)
                    trans.X = -len / 2;
                else if (horiJust == TextHoriJustification.Right)
                    trans.X = -len;
            }

            // Top shifts down by the full requested height and Middle by half; Bottom lifts the
            // box so its scaled bottom sits at 0; any other value leaves 0.
            if (verJust == TextVertJustification.Top)
            {
                trans.Y = -height;
            }
            else if (verJust == TextVertJustification.Middle)
            {
                trans.Y = -height / 2;
            }
            else if (verJust == TextVertJustification.Bottom)
            {
                trans.y = -box.min.y * ratio;
            }
            else { }


            // Combines scaling by the ratio, with X also scaled by the passed width factor, and
            // the justification offset. When this style's WidthFactor is at most 1 the X offset is
            // multiplied by the passed width factor, otherwise it is used as it is.
            mat.ScaleDirect(ratio * _widthFactor, ratio, ratio);

            if (WidthFactor <= 1)
                mat.Translate(trans.x * _widthFactor, trans.y, 0);
            else
                mat.Translate(trans.x, trans.y, 0);

            mat.TransFormPts(pn, 4);

            // Rotation is about the midpoint of corners 0 and 2 of the scaled box, and only those
            // two corners form the returned box.
            Point3D rot = pn[0].midPoint(pn[2]);
            mat.SetIdentity();
            mat.Rotate(rot, rot + new Point3D(0, 0, 1), -angle);

            mat.TransFormPts(pn, 4);

            sdBox bbox = new sdBox();
            bbox.min = new Point3D(pn[0].x, pn[0].y, 0);
            bbox.max = new Point3D(pn[2].x, pn[2].y, 0);
            // The box is moved to the insertion point last, after scaling, justification and
            // rotation.
            bbox.Move(ptr);

            return bbox;
        }
        #endregion

        /// <summary>
        /// Same measuring, scaling and justification as the justified GetBoundingBox, without
        /// rotation; returns the four corners bottom-left, bottom-right, top-right, top-left, each
        /// moved by ptr.
        /// </summary>
        public Point3D[] GetBoundPoints(string text, double _textSize, double _widthFactor, Point3D ptr,
            TextHoriJustification horiJust, TextVertJustification verJust)
        {
            double height = 0;
            height = _textSize;
            double textWidth = 0;
            string detectT = text;
            MarkerText.DecodeMarkers(ref detectT);
            if (text == " ") detectT = "l";
            detectT = detectT.Replace("{\\H0.7x;", "");
            double boxminY;
            sdBox box = MeasureTextBox(detectT, false, out boxminY);
            textWidth = box.GetWidth();

            double normalizeWith = GetBaseHeight();
            double ratio = 1.0;
            ratio = height / normalizeWith;
            ComputeScaledWidth(ratio);
            double len = ratio * textWidth * _widthFactor;

            Point3D[] pn = new Point3D[4];
            pn[0] = new Point3D(box.min.x, box.min.y, 0);
            pn[1] = new Point3D(box.max.x, box.min.y, 0);
            pn[2] = new Point3D(box.max.x, box.max.y, 0);
            pn[3] = new Point3D(box.min.x, box.max.y, 0);

            sdMatrix mat = new sdMatrix();
            Point3D trans = new Point3D(0, 0, 0);

            double maxX = box.max.x * ratio;

            if (len < maxX) len = maxX;
            //set the trans vector 
            if (horiJust != TextHoriJustification.Left)
            {
                if (horiJust == TextHoriJustification.Center)
                    trans.X = -len / 2;
                else if (horiJust == TextHoriJustification.Right)
                    trans.X = -len;
            }

            if (verJust == TextVertJustification.Top)
            {
                trans.Y = -height;
            }
            else if (verJust == TextVertJustification.Middle)
            {
                trans.Y = -height / 2;
            }
            else if (verJust == TextVertJustification.Bottom)
            {
                trans.y = -box.min.y * ratio;
            }
            else { }


            mat.ScaleDirect(ratio * _widthFactor, ratio, ratio);

            if (WidthFactor <= 1)
                mat.Translate(trans.x * _widthFactor, trans.y, 0);
            else
                mat.Translate(trans.x, trans.y, 0);

            mat.TransFormPts(pn, 4);

            for (int i = 0; i < 4; i++)
            {
                pn[i] = pn[i] + ptr;
            }

            return pn;
        }

        /// <summary>
        /// Width of 'l' from the renderer metrics times the given ratio; ratio 3 with an 'l' width
        /// of 0.2 gives 0.6.
        /// </summary>
        internal float ComputeScaledWidth(double a)
        {
            double ax;
            var tty = MeasureTextBox("l", false, out ax);
            var width = a * tty.GetWidth();

            return (float)width;
        }

        /// <summary>
        /// Largest distance below the baseline over the text. The shape path takes the absolute
        /// bottom of each glyph outline, skipping missing glyphs; the other path uses the absolute
        /// difference of origin Y and black box height, so 'l' with origin 0.7 and box 0.7 has
        /// depth 0. Empty or null text gives 0.
        /// </summary>
        internal virtual double MeasureMaxDepth(string text)
        {
            if (m_UseFTFont)
            {
                if ((text == null) || text.Length == 0)
                    return 0;

                char[] pch = text.ToCharArray();

                double maxY = 0;

                for (int i = 0; i < text.Length; i++)
                {
                    CharacterGlyph gFont = GlyphSet.Glyphs[pch[i]] as CharacterGlyph;

                    if (gFont != null)
                    {
                        double abdY = Math.Abs(gFont.Outline.GetMin().y);
                        if (abdY > maxY)
                            maxY = abdY;
                    }
                }

                return maxY;
            }
            else
            {
                if ((text == null) || text.Length == 0)
                    return 0;

                char[] pch = text.ToCharArray();

                double maxY = 0;

                for (int i = 0; i < text.Length; i++)
                {
                    double i_x;
                    i_x = Math.Abs(GlyphMetricsTable[pch[i]].gmfptGlyphOrigin.Y - GlyphMetricsTable[pch[i]].gmfBlackBoxY);

                    if (i_x > maxY)
                        maxY = i_x;
                }

                return maxY;
            }
        }
        #endregion

        /// <summary>
        /// Runs once before the type is first used; LicenseManager.Validate throws a
        /// LicenseException when no valid license is granted, and then no sdTextStyle can be
        /// created.
        /// </summary>
        static sdTextStyle()
        {
            LicenseManager.Validate(typeof(sdTextStyle));
        }
    }
}
