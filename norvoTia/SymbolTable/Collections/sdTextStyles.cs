/*
 * Keeps an ordered list of text styles for one draw area and keeps each style's renderer font
 * resources in step with that list. New styles go through Add or TryAdd, which reject a blank name
 * or a name already present (compared case-insensitively), resolve font files against the draw
 * area's support paths, and build a 2D or 3D font depending on bitmapMode. Both Remove overloads,
 * RemoveAll, ReleaseFonts and RebuildFonts make the renderer current before freeing the FontId and
 * IDWireFont resources of a style. SaveBinary writes format 2; Deserialize reads format 1 or 2 and
 * re-creates styles through the same add paths. WriteTableSection emits the style table through a
 * DxfWriter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Collections;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using norvoTia.External.Rendering;

namespace norvoTia.SymbolTable.Collections
{
    /// <summary>
    /// ExpandableObjectConverter lets a property grid expand the object. LicenseProvider names the
    /// provider that LicenseManager.Validate consults in the static constructor.
    /// </summary>
    [Serializable, TypeConverter(typeof(ExpandableObjectConverter)), LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    public class sdTextStyles
    {
        /// <summary>
        /// Holds the styles in insertion order, which is the order used by this[int] and GetIndex.
        /// DisposeStyles sets it to null, and Reset assigns a new list.
        /// </summary>
        internal List<sdTextStyle> styles;
        /// <summary>
        /// When true, styles are built with Build2DFont and saved through each style's own
        /// Serialize. When false, they are built with Build3DFont and saved as flat records.
        /// Deserialize overwrites this value from the stream.
        /// </summary>
        internal bool bitmapMode;
        /// <summary>
        /// Supplies the Renderer, SupportPath, DefaultTextStyle, DimStyles and Objects2 that the
        /// methods below rely on.
        /// </summary>
        internal norvoTia.Main.sdDrawArea drawArea;

        [MethodImpl(MethodImplOptions.NoInlining)]
        static sdTextStyles()
        {
            // Runs once, before the type is first used. LicenseManager.Validate throws a
            // LicenseException when no valid license is granted, and the type then cannot be used.
            LicenseManager.Validate(typeof(sdTextStyles));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal sdTextStyles(bool bitmap, norvoTia.Main.sdDrawArea draw1)
        {
            // Starts empty; no default style is added here, since ResetToDefaultStyle does that.
            styles = new List<sdTextStyle>();
            bitmapMode = bitmap;
            drawArea = draw1;
        }

        /// <summary>
        /// An index outside 0..Count-1 throws ArgumentOutOfRangeException from List.
        /// </summary>
        public sdTextStyle this[int index]
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return styles[index]; }
        }

        public sdTextStyle this[string name]
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // The lookup uses Find, so the match ignores case and the first matching style
                // wins; null comes back when no style matches.
                sdTextStyle result = Find(name);
                if (result == null) return null;
                return result;
            }
        }

        /// <summary>
        /// Returns the live list, not a copy. Removing from it directly frees no renderer fonts.
        /// </summary>
        public List<sdTextStyle> FontStyles
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return styles; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Remove(string fontStyle)
        {
            // The lookup runs before the name check. The comparison lowercases the name, so any
            // casing of "standard" is left in place.
            sdTextStyle fs2 = Find(fontStyle);
            if (fontStyle.ToLower() == "standard") return;
            if (fs2 == null) return;
            // The renderer is made current before the list entry is dropped and both font
            // resources of the style are freed, each with the style's ListSize.
            drawArea.Renderer.MakeCurrent();
            styles.Remove(fs2);
            drawArea.Renderer.RemoveFontEx(fs2.FontId, fs2.ListSize);
            drawArea.Renderer.RemoveFontEx(fs2.IDWireFont, fs2.ListSize);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Remove(sdTextStyle pFont)
        {
            // A style named "standard" in any casing is kept. If pFont is not in the list,
            // List.Remove returns false quietly and the two RemoveFontEx calls still run.
            if (pFont.m_style.ToLower() == "standard") return;
            drawArea.Renderer.MakeCurrent();
            styles.Remove(pFont);
            drawArea.Renderer.RemoveFontEx(pFont.FontId, pFont.ListSize);
            drawArea.Renderer.RemoveFontEx(pFont.IDWireFont, pFont.ListSize);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ReleaseFonts()
        {
            // Frees the renderer fonts of every style but keeps the styles in the list, so
            // RebuildFonts can rebuild them later. The current renderer context is then removed,
            // which RemoveAll does not do.
            drawArea.Renderer.MakeCurrent();
            for (int i = 0; i < styles.Count; i++)
            {
                sdTextStyle fs = styles[i];
                drawArea.Renderer.RemoveFontEx(fs.FontId, fs.ListSize);
                drawArea.Renderer.RemoveFontEx(fs.IDWireFont, fs.ListSize);
            }
            drawArea.Renderer.RemoveCurrentContext();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveAll()
        {
            // Unlike the Remove overloads, this frees and clears every style, including
            // "standard". The renderer is left current.
            drawArea.Renderer.MakeCurrent();
            for (int i = 0; i < styles.Count; i++)
            {
                sdTextStyle fs = styles[i];
                drawArea.Renderer.RemoveFontEx(fs.FontId, fs.ListSize);
                drawArea.Renderer.RemoveFontEx(fs.IDWireFont, fs.ListSize);
            }
            styles.Clear();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DisposeStyles()
        {
            // Each style releases its own resources through ReleaseFromRenderer, and MakeCurrent
            // is not called here. Setting bi to null only clears the local variable.
            for (int i = 0; i < styles.Count; i++)
            {
                sdTextStyle bi = styles[i];
                bi.ReleaseFromRenderer(drawArea.Renderer);
                bi = null;
            }
            styles.Clear();
            // After this line any member that reads styles throws until Reset assigns a new list.
            styles = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ResetToDefaultStyle()
        {
            // Replaces the list held by drawArea.TextStyles, then adds "Standard" through TryAdd
            // with code page ANSI_1200 and width and height of 1.0.
            drawArea.TextStyles.styles = new List<sdTextStyle>();
            sdTextStyle ts = TryAdd(Resources.StringTable.GetString2(10680), "", "Standard", Constants.CodePageEnum.ANSI_1200, 1.0, 1.0);
            // Setting IsSerializedFlag keeps this style out of the canPurge list built by
            // PurgeElement, so Purge never removes it.
            ts.IsSerializedFlag = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsValidStyleName(string name)
        {
            // The name is passed unchanged to VectorFont.HasHeaderOneFile, whose result is
            // returned.
            return VectorFonts.VectorFont.HasHeaderOneFile(name);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void Reset()
        {
            // DisposeStyles leaves styles null, so a new list must follow at once for the object
            // to stay usable.
            DisposeStyles();
            styles = new List<sdTextStyle>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal sdTextStyle FindByFontName(string name)
        {
            // Compares TextValue with ==, which is ordinal and case-sensitive, unlike Find, which
            // lowercases Style. The first match is returned; null means no match.
            foreach (sdTextStyle fs2 in styles)
            {
                if (fs2.TextValue == name)
                {
                    return fs2;
                }
            }
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PurgeElement(out ArrayList canPurge, out ArrayList cantPurge)
        {
            // First marks every text style Purged, calls SetPurged(true) on every dim style and
            // SetPurged(false) on every object. Only then are the styles classified. The Purged
            // flags are read after all three passes.
            canPurge = new ArrayList();
            cantPurge = new ArrayList();
            foreach (sdTextStyle ls in styles)
                ls.Purged = true;

            foreach (sdDimStyle ds in drawArea.DimStyles.DimStyleList1)
                ds.SetPurged(true);

            foreach (norvoTia.Objects.sdBase b in drawArea.Objects2)
                b.SetPurged(false);

            {
                // Walks the list backwards, so both result lists come out in reverse insertion
                // order. For example, [Standard (flag set), A, B] with A and B still Purged gives
                // canPurge [B, A] and cantPurge [Standard].
                for (int i = styles.Count - 1; i >= 0; i--)
                {
                    sdTextStyle ls = styles[i];
                    if (ls.Purged && !ls.IsSerializedFlag)
                        canPurge.Add(ls);
                    else
                        cantPurge.Add(ls);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ArrayList Purge()
        {
            // The empty lists made here are replaced by the ones PurgeElement returns through its
            // out parameters.
            ArrayList canPurge = new ArrayList();
            ArrayList cantPurge = new ArrayList();
            PurgeElement(out canPurge, out cantPurge);
            for (int i = 0; i < canPurge.Count; i++)
            {
                // Only the list is changed; no renderer call is made here. The returned list holds
                // the styles that were removed.
                styles.Remove(canPurge[i] as sdTextStyle);
            }
            return canPurge;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void CopyFrom(sdTextStyles Styles)
        {
            // Copies each style of the other collection unless a style with the same name already
            // exists here (Find ignores case). File-backed styles are re-added from FontFile,
            // styles with a FreeTypeFilePath from that path, and all others from their sdFont.
            for (int i = 0; i < Styles.styles.Count; i++)
            {
                sdTextStyle fs = Styles.styles[i];
                if (Find(fs.Style) != null) continue;
                // A null BigFont becomes "" because TryAdd passes it to Path.Combine, which throws
                // ArgumentNullException on null.
                if (fs.m_UseFTFont)
                    TryAdd(fs.FontFile, fs.BigFont ?? "", fs.Style, (Constants.CodePageEnum)fs.CodePage, fs.WidthFactor, fs.Height);
                else if (!string.IsNullOrEmpty(fs.FreeTypeFilePath))
                    TryAdd(fs.FreeTypeFilePath, fs.BigFont ?? "", fs.Style, (Constants.CodePageEnum)fs.CodePage, fs.WidthFactor, fs.Height);
                else
                    Add(fs.CurrentFont, fs.Style, fs.WidthFactor, fs.Height);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal sdTextStyle AddFontStyle(sdFont fs, string fontName)
        {
            // Returns null for an empty name or for a name already in the list (ordinal, ignoring
            // case). An existing style is never replaced here.
            if (fontName == "") return null;
            for (int i = 0; i < styles.Count; i++)
            {
                sdTextStyle fs1 = styles[i];
                if (fs1.Style.Equals(fontName, StringComparison.OrdinalIgnoreCase))
                {
                    return null;
                }
            }
            sdTextStyle fs2 = new sdTextStyle(this);
            fs2.CurrentFont = fs;
            fs2.m_style = fontName;
            fs2.FontFileName = fs.Name;
            String fName = fs.Name.ToLower();
            // The font name is lowercased and compared with three string-table entries. Only those
            // fonts get WireSize 50.0; all others keep the style's default value.
            if (fName == Resources.StringTable.GetString2(10690) || fName == Resources.StringTable.GetString2(10680) || fName == Resources.StringTable.GetString2(10706))
            {
                fs2.WireSize = 50.0;
            }
            // The font is built before the style enters the list, so the list holds only built
            // styles.
            if (bitmapMode)
            {
                drawArea.Renderer.Build2DFont(fs2);
            }
            else
            {
                drawArea.Renderer.Build3DFont(fs2, drawArea.DefaultTextStyle);
            }
            styles.Add(fs2);
            return fs2;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public sdTextStyle Add(sdFont fs, string styleName, double widthFactor, double height, bool bold)
        {
            if (styleName == "") return null;
            // A null font is replaced by a size-10 sdFont named from the string table, so fs.Name
            // below is never read from null.
            if (fs == null) fs = new sdFont(Resources.StringTable.GetString2(10724), 10);
            {
                for (int i = 0; i < styles.Count; i++)
                {
                    sdTextStyle fs1 = styles[i];
                    if (fs1.Style.Equals(styleName, StringComparison.OrdinalIgnoreCase))
                    {
                        return null;
                    }
                }
            }
            sdTextStyle fs2 = new sdTextStyle(this);
            fs2.CurrentFont = fs;
            fs2.m_style = styleName;
            fs2.FontFileName = fs.Name;
            if (bold)
            {
                // 700 is the usual bold value on the common font-weight scale. Without bold,
                // WeightValue keeps the style's default.
                fs2.WeightValue = 700;
            }
            String fName = fs.Name.ToLower();
            fs2.Height = height;
            fs2.WidthFactor = widthFactor;
            if (bitmapMode)
            {
                drawArea.Renderer.Build2DFont(fs2);
            }
            else
            {
                drawArea.Renderer.Build3DFont(fs2, drawArea.DefaultTextStyle);
            }
            styles.Add(fs2);
            return fs2;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public sdTextStyle Add(sdFont fs, string styleName, double widthFactor, double height)
        {
            if (styleName == "") return null;
            // Same steps as the overload above except for bold, so WeightValue keeps the style's
            // default.
            if (fs == null) fs = new sdFont(Resources.StringTable.GetString2(10724), 10);
            {
                for (int i = 0; i < styles.Count; i++)
                {
                    sdTextStyle fs1 = styles[i];
                    if (fs1.Style.Equals(styleName, StringComparison.OrdinalIgnoreCase))
                    {
                        return null;
                    }
                }
            }
            sdTextStyle fs2 = new sdTextStyle(this);
            fs2.CurrentFont = fs;
            fs2.m_style = styleName;
            fs2.FontFileName = fs.Name;
            String fName = fs.Name.ToLower();
            fs2.Height = height;
            fs2.WidthFactor = widthFactor;
            if (bitmapMode)
            {
                drawArea.Renderer.Build2DFont(fs2);
            }
            else
            {
                drawArea.Renderer.Build3DFont(fs2, drawArea.DefaultTextStyle);
            }
            styles.Add(fs2);
            return fs2;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public sdTextStyle Add(string fontFile, string styleName, double widthFactor, double Height)
        {
            // Defaults the code page to ANSI_1200.
            return Add(fontFile, styleName, Constants.CodePageEnum.ANSI_1200, widthFactor, Height);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public sdTextStyle Add(string fontFile, string styleName, Constants.CodePageEnum codepage, double widthFactor, double Height)
        {
            // Passes "" as the big-font file; the support-path search in TryAdd leaves ""
            // unchanged.
            return TryAdd(fontFile, "", styleName, codepage, widthFactor, Height);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private sdTextStyle TryAdd(string fontFile, string bigFontFile, string styleName, Constants.CodePageEnum codepage, double widthFactor, double Height)
        {
            // For a duplicate name (ignoring case), "standard" is changed in place through
            // ChangeFont and returned. Any other duplicate yields null. This lets
            // ResetToDefaultStyle and Deserialize update the existing Standard style instead of
            // failing.
            if (styleName == "") return null;
            for (int i = 0; i < styles.Count; i++)
            {
                sdTextStyle fs2 = styles[i];
                if (fs2.Style.Equals(styleName, StringComparison.OrdinalIgnoreCase))
                {
                    if (styleName.ToLower() == "standard")
                    {
                        fs2.ChangeFont(fontFile, bigFontFile, codepage, widthFactor, Height);
                        return fs2;
                    }
                    else return null;
                }
            }
            // Takes the first support directory in which the file exists. For example, with
            // SupportPath [dirA, dirB] and "x.shx" present only in dirB, fontFile becomes
            // dirB\x.shx. Path.Combine returns a rooted fontFile unchanged.
            for (int i = 0; i < drawArea.SupportPath.Count; i++)
            {
                string temp = Path.Combine(drawArea.SupportPath[i], fontFile);
                if (File.Exists(temp))
                {
                    fontFile = temp;
                    break;
                }
            }
            for (int i = 0; i < drawArea.SupportPath.Count; i++)
            {
                // With bigFontFile "" Path.Combine returns the directory itself, and File.Exists
                // is false for a directory, so "" stays "".
                string temp = Path.Combine(drawArea.SupportPath[i], bigFontFile);
                if (File.Exists(temp))
                {
                    bigFontFile = temp;
                    break;
                }
            }
            // For a file without a .ttf extension, a .ttf of the same base name found in a support
            // directory takes precedence, even when the original file exists. For example,
            // "abc.shx" becomes dirA\abc.ttf if that file is there.
            if (!fontFile.ToLower().EndsWith(".ttf"))
            {
                String fn = Path.GetFileNameWithoutExtension(fontFile);
                fn += ".ttf";
                for (int i = 0; i < drawArea.SupportPath.Count; i++)
                {
                    string temp = Path.Combine(drawArea.SupportPath[i], fn);
                    if (File.Exists(temp))
                    {
                        fontFile = temp;
                        break;
                    }
                }
            }
            // If no file exists on disk, the bare name is tried as an installed font through
            // sdFont(name, 10). If that throws, a string-table font is used instead. Both routes
            // go through Add(sdFont, ...), which still rejects a duplicate name.
            if (!File.Exists(fontFile))
            {
                String fName = Path.GetFileNameWithoutExtension(fontFile);
                try
                {
                    sdFont fs = new sdFont(fName, 10);
                    return Add(fs, styleName, widthFactor, Height);
                }
                catch
                {
                    sdFont fs = new sdFont(Resources.StringTable.GetString2(10760), 10);
                    return Add(fs, styleName, widthFactor, Height);
                }
            }
            else if (fontFile.ToLower().EndsWith(".ttf"))
            {
                if (!File.Exists(fontFile))
                    return null;
                // A .ttf style is marked m_UseFTFont and gets its glyphs from RebuildGlyphs and
                // FillText instead of Build2DFont or Build3DFont. A big-font path is kept only if
                // that file exists.
                sdTextStyle fts = new sdTextStyle(this);
                fts.m_UseFTFont = true;
                fts.m_style = styleName;
                fts.FontFile = fontFile;
                fts.FontFileHandler.CodePage = codepage;
                fts.WidthFactor = widthFactor;
                fts.Height = Height;
                if (File.Exists(bigFontFile))
                    fts.BigFont = bigFontFile;
                fts.RebuildGlyphs(drawArea.Renderer);
                fts.FillText();
                styles.Add(fts);
                return fts;  // not SHX file
            }
            else
            {
                // A file that exists and is not .ttf gets a size-10 "Complex" sdFont. Its path is
                // stored in both FreeTypeFilePath and FontFileName, which lets CopyFrom send it
                // back through TryAdd. WireSize is fixed at 50.0.
                sdTextStyle fs2 = new sdTextStyle(this);
                fs2.m_UseFTFont = false;
                fs2.CurrentFont = new sdFont("Complex", 10);
                fs2.m_style = styleName;
                fs2.FreeTypeFilePath = fontFile;
                fs2.FontFileName = fontFile;
                fs2.WidthFactor = widthFactor;
                fs2.Height = Height;
                String fName = fs2.CurrentFont.Name.ToLower();
                fs2.WireSize = 50.0;
                if (bitmapMode)
                {
                    drawArea.Renderer.Build2DFont(fs2);
                }
                else
                {
                    drawArea.Renderer.Build3DFont(fs2, drawArea.DefaultTextStyle);
                }
                styles.Add(fs2);
                return fs2;
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void RebuildFonts()
        {
            // The first loop frees the fonts of every style before the second loop rebuilds any of
            // them through BuildFont with the current bitmapMode. The renderer stays current
            // afterwards.
            drawArea.Renderer.MakeCurrent();
            for (int i = 0; i < styles.Count; i++)
            {
                sdTextStyle fs = styles[i];
                drawArea.Renderer.RemoveFontEx(fs.FontId, fs.ListSize);
                drawArea.Renderer.RemoveFontEx(fs.IDWireFont, fs.ListSize);
            }
            for (int i = 0; i < styles.Count; i++)
            {
                sdTextStyle fs = styles[i];
                fs.BuildFont(drawArea.Renderer, bitmapMode);
            }
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public sdTextStyle Find(string fontStyle)
        {
            for (int i = 0; i < styles.Count; i++)
            {
                sdTextStyle fs2 = styles[i];
                // Both sides are lowercased with the current culture, and the first match wins. A
                // null fontStyle throws once the list is not empty, while an empty list returns
                // null.
                if (fs2.Style.ToLower() == fontStyle.ToLower())
                {
                    return fs2;
                }
            }
            return null;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetIndex(string fontStyle)
        {
            // Uses the same matching as Find and returns -1 when no style matches. The index is
            // valid for this[int] only until the list changes.
            for (int i = 0; i < styles.Count; i++)
            {
                sdTextStyle fs2 = styles[i];
                if (fs2.Style.ToLower() == fontStyle.ToLower())
                {
                    return i;
                }
            }
            return -1;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void SaveBinary(BinaryWriter writer)
        {
            // The header is the int 2, then bitmapMode, then the count. This is the layout
            // DeserializeVersion2 expects.
            int v = 2;
            writer.Write(v);
            writer.Write(bitmapMode);
            writer.Write(styles.Count);
            if (bitmapMode)
            {
                for (int i = 0; i < styles.Count; i++)
                {
                    sdTextStyle fs2 = styles[i];
                    fs2.Serialize(writer);
                }
            }
            else
            {
                for (int i = 0; i < styles.Count; i++)
                {
                    sdTextStyle fs2 = styles[i];
                    // Record order: name, IsSerializedFlag, Height, FontFile, BigFont, code page
                    // as short, WidthFactor. BinaryWriter.Write(string) throws on a null FontFile
                    // or BigFont.
                    writer.Write(fs2.m_style);
                    writer.Write(fs2.IsSerializedFlag);
                    writer.Write(fs2.Height);
                    writer.Write(fs2.FontFile);
                    writer.Write(fs2.BigFont);
                    writer.Write((short)fs2.CodePage);
                    writer.Write(fs2.WidthFactor);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void Deserialize(BinaryReader reader)
        {
            // Styles read from the stream are appended to the current list without clearing it
            // first. Duplicate names are skipped, and Standard is updated in place through TryAdd.
            // Any version other than 1 or 2 throws.
            int v = reader.ReadInt32();
            switch (v)
            {
                case 1:
                    DeserializeVersion1(reader);
                    break;
                case 2:
                    DeserializeVersion2(reader);
                    break;
                default:
                    throw new Exception(Resources.StringTable.GetString2(16));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void DeserializeVersion2(BinaryReader reader)
        {
            bitmapMode = reader.ReadBoolean();
            int count = reader.ReadInt32();
            if (bitmapMode)
            {
                for (int i = 0; i < count; i++)
                {
                    // The temporary style only carries the deserialized fields. It is re-added
                    // through Add with a fresh size-10 sdFont of the same name and is not kept
                    // itself.
                    sdTextStyle fs2 = new sdTextStyle(this);
                    fs2.Deserialize(reader);
                    Add(new sdFont(fs2.Font.Name, 10), fs2.m_style, fs2.WidthFactor, fs2.Height);
                }
            }
            else
            {
                for (int i = 0; i < count; i++)
                {
                    String name = reader.ReadString();
                    // The stored IsSerializedFlag is read and dropped, so it is not restored by
                    // this path.
                    reader.ReadBoolean();
                    double a1 = reader.ReadDouble();
                    String fontFile = reader.ReadString();
                    String bigFont = reader.ReadString();
                    Constants.CodePageEnum codepage;
                    codepage = (Constants.CodePageEnum)reader.ReadInt16();
                    double WidthFactor = reader.ReadDouble();
                    // a1 is the stored height, passed in TryAdd's Height position.
                    TryAdd(fontFile, bigFont, name, codepage, WidthFactor, a1);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void DeserializeVersion1(BinaryReader reader)
        {
            bitmapMode = reader.ReadBoolean();
            int count = reader.ReadInt32();
            if (bitmapMode)
            {
                for (int i = 0; i < count; i++)
                {
                    sdTextStyle fs2 = new sdTextStyle(this);
                    fs2.Deserialize(reader);
                    Add(new sdFont(fs2.Font.Name, 10), fs2.m_style, fs2.WidthFactor, fs2.Height);
                }
            }
            else
            {
                for (int i = 0; i < count; i++)
                {
                    String name = reader.ReadString();
                    reader.ReadBoolean();
                    // Version-1 records keep a height that is read and dropped and have no width
                    // factor, so these styles are added with width and height of 1.0.
                    reader.ReadDouble();
                    String fontFile = reader.ReadString();
                    String bigFont = reader.ReadString();
                    Constants.CodePageEnum codepage;
                    codepage = (Constants.CodePageEnum)reader.ReadInt16();
                    TryAdd(fontFile, bigFont, name, codepage, 1.0, 1.0);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void WriteTableSection(StreamWriter writer, Export.DxfWriter dxf)
        {
            try
            {
                // Group codes 0 and 2 open the table and give its name. For supported versions,
                // NextEntityId is called and two extra lines are written straight to the writer
                // before the style entries.
                dxf.WriteStringValue(0, Resources.StringTable.GetString2(10342));
                dxf.WriteStringValue(2, Resources.StringTable.GetString2(10356));
                if (dxf.IsSupportedVersion())
                {
                    dxf.NextEntityId();
                }
                if (dxf.IsSupportedVersion())
                {
                    writer.WriteLine(Resources.StringTable.GetString2(10370));
                    writer.WriteLine(Resources.StringTable.GetString2(10380));
                }

                writer.WriteLine(Resources.StringTable.GetString2(10414));
                writer.WriteLine(Resources.StringTable.GetString2(4816));
                for (int i = 0; i < styles.Count; i++)
                {
                    sdTextStyle fs = styles[i];
                    // Each style writes its own DXF entries, in list order.
                    fs.WriteDxfEntries(writer, dxf);
                }
                // Group code 0 closes the table section.
                dxf.WriteStringValue(0, Resources.StringTable.GetString2(10422));
            }
            catch (Exception e)
            {
                // Any exception is handed to BugLogger and not rethrown, so the caller gets no
                // error and the output may be left partly written.
                new norvoTia.Diagnostics.BugLogger(e);
            }
        }
    }
}
