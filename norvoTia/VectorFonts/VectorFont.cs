/*
 * Loads vector fonts from binary files in three header formats into FontData tables, where each
 * glyph is a code, a name and a byte program. It then replays those programs as pen commands.
 * FromFile sends a file to the extended slot or the primary slot by its header. DrawCharacter
 * looks a code up in the primary font, then in the extended font, then uses the primary font's
 * fallback glyph. The interpreter in DrawCharacter and DrawGlyphAt turns offsets, direction
 * nibbles, octant arcs, fractional arcs and bulge arcs into LineTo calls on a CharacterGlyph
 * state, which gets the renderer, or null when only outline data is wanted. Arc geometry lives in
 * instance fields that each command overwrites, and glyphsBeingDrawn keeps a glyph from being
 * re-entered through its own subglyph chain, so concurrent drawing calls on one instance would
 * share all of this state.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;
using norvoTia.Constants;
using norvoTia.Diagnostics;
using norvoTia.External.Rendering;
using norvoTia.sdGeometry;
using FontGlyphs;
using TextFormatting;
using AngleMath;


namespace VectorFonts
{
    /// <summary>
    /// Holds one primary FontData and one optional extended FontData, together with the paths of
    /// the files they came from. The primary font supplies the reference height that extended
    /// glyphs are scaled against.
    /// </summary>
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    internal sealed class VectorFont
    {
        /// <summary>
        /// Starts with empty paths and no loaded fonts. An arcSegments value of 16 means every arc
        /// is sent as 17 LineTo points, because the arc loops run from segment 0 through segment 16
        /// inclusive.
        /// </summary>
        public VectorFont()
        {
            extendedFilePath = "";
            primaryFilePath = "";
            arcSegments = 16;
        }

        /// <summary>
        /// Runs once, before the first instance or static member of the type is used.
        /// LicenseManager.Validate throws when the provider named in the attribute refuses a
        /// license, and that failure then surfaces as a TypeInitializationException on every later
        /// use of the type.
        /// </summary>
        static VectorFont()
        {
            LicenseManager.Validate(typeof(VectorFont));
        }

        /// <summary>
        /// Drops both parsed fonts but leaves primaryFilePath and extendedFilePath as they are. The
        /// path getters still report the old files, and IsEmpty returns true until a setter loads a
        /// font again.
        /// </summary>
        internal void ResetFonts()
        {
            extendedFont = null;
            primaryFont = null;
        }


        /// <summary>
        /// Turns a two-byte font code into a character of the given code page. Codes below 255, and
        /// any code when codePage is 0, pass through unchanged; 255 itself takes the encoding path
        /// because the test is strict. Otherwise the high byte is placed first and the low byte
        /// second, and the pair is decoded, so code 0x8140 becomes the bytes {0x81, 0x40}. The
        /// decoded char is returned only when exactly one char results; otherwise the raw code
        /// comes back. GetEncoding throws for a code page number the runtime does not support.
        /// </summary>
        private static ushort DecodeCode(ushort code, int codePage)
        {
            if (codePage != 0)
            {
                if (code < 255) return code;
                else
                {
                    System.Text.Encoding enc = System.Text.Encoding.GetEncoding(codePage);
                    byte[] data2 = new byte[2];
                    data2[0] = (byte)((code >> 8) & 0XFF);
                    data2[1] = (byte)code;
                    char[] chars = enc.GetChars(data2);
                    if ((chars != null) && (chars.Length == 1)) return chars[0];
                }
            }
            return code;
        }

        /// <summary>
        /// Records one renderer display list per glyph of both fonts and returns a GlyphCollection
        /// that maps each character to the CharacterGlyph state used while recording it. The list
        /// for a glyph is listBase plus its code, so text can be replayed by character codes once
        /// the list base is set. Each recorded list ends with a translation by the glyph's advance,
        /// which places consecutive characters side by side. primaryFont must be loaded; the
        /// extended font may be null.
        /// </summary>
        internal GlyphCollection CompileDisplayLists(Object context, IRenderer renderer)
        {
            GlyphCollection tmpRes;
            int i;
            int listBase = 0;
            CharacterGlyph tmpF;

            // The renderer is made current before any list call, because list generation and
            // recording below all go through it.
            renderer.MakeCurrent();

            tmpRes = new GlyphCollection();

            // The block must cover every code, not just the glyph count. With codes 65, 66 and
            // 300, listCount is 301 and list indices 0 to 300 are reserved, most of them left
            // empty.
            int listCount = 0;
            foreach (Glyph g in primaryFont.Glyphs) listCount = Math.Max(listCount, g.Code + 1);
            if (extendedFont != null)
                foreach (Glyph g in extendedFont.Glyphs) listCount = Math.Max(listCount, g.Code + 1);
            listBase = renderer.glGenLists(listCount);

            renderer.glListBase(listBase);
            tmpRes.ListBase = listBase;
            // Primary glyphs go first, so for a code present in both fonts the collection keeps
            // the primary CharacterGlyph.
            for (i = 0; i < primaryFont.Glyphs.Length; i++)
            {
                // Each glyph gets a fresh state at unit scale and font size 1, with the position
                // stack reset to the origin. Recorded geometry is therefore in font units and does
                // not depend on glyphs recorded earlier.
                tmpF = new CharacterGlyph();
                tmpF.IsDisplayList = true;
                tmpF.Mode = 1;
                tmpF.PositionStack.Clear();
                tmpF.PositionStack.Push(default(Point3D));
                tmpF.Scale = 1;
                tmpF.IsDrawing = true;
                tmpF.FontSize = 1.0;
                // The ushort code is cast to char and then serves both as the list offset and as
                // the collection key.
                tmpF.Character = (char)primaryFont.Glyphs[i].Code;
                renderer.glNewList(listBase + tmpF.Character);

                // Drawing by array index bypasses FindGlyph, so each glyph is recorded as stored,
                // without code-page retry or fallback substitution.
                DrawGlyphAt(context, i, renderer, tmpF, false);
                // AdvanceX and AdvanceY hold the pen's end position inside the glyph. Translating
                // by them inside the list moves the origin for whichever list is executed next.
                renderer.Translate(tmpF.AdvanceX, tmpF.AdvanceY, 0);

                renderer.glEndList();

                // Ak neexistuje tento glyph, tak mozeme pridat novy do zoznamu..
                if (tmpRes.Glyphs[tmpF.Character] == null)
                {
                    tmpRes.Glyphs.Add(tmpF.Character, tmpF);
                }
            }
            if (extendedFont != null)
            {
                // Extended glyphs are recorded the same way. DrawGlyphAt with extended set divides
                // the state's scale by the ratio of the extended reference height to the primary
                // one, so these glyphs come out at primary height.
                for (i = 0; i < extendedFont.Glyphs.Length; i++)
                {
                    tmpF = new CharacterGlyph();
                    tmpF.IsDisplayList = true;
                    tmpF.Mode = 1;
                    tmpF.PositionStack.Clear();
                    tmpF.PositionStack.Push(default(Point3D));
                    tmpF.Scale = 1;
                    tmpF.IsDrawing = true;
                    tmpF.FontSize = 1.0;
                    tmpF.Character = (char)extendedFont.Glyphs[i].Code;


                    // Extended glyphs use the same listBase plus code indexing, so a code present
                    // in both fonts is recorded a second time under the same list index.
                    renderer.glNewList(listBase + tmpF.Character);

                    DrawGlyphAt(context, i, renderer, tmpF, true);
                    renderer.Translate(tmpF.AdvanceX, tmpF.AdvanceY, 0);

                    renderer.glEndList();

                    // Ak neexistuje tento glyph, tak mozeme pridat novy do zoznamu..
                    if (tmpRes.Glyphs[tmpF.Character] == null)
                    {
                        tmpRes.Glyphs.Add(tmpF.Character, tmpF);
                    }
                }
            }
            return tmpRes;
        }

        /// <summary>
        /// Draws text one character at a time through DrawCharacter, using one shared state. For
        /// each character the mode, position stack, scale and drawing flag are reset and the font
        /// size is set to size. AdvanceX and AdvanceY are not reset, so they accumulate over the
        /// whole string.
        /// </summary>
        internal void DrawString(Object context, IRenderer renderer, CharacterFormat format, string text, double size)
        {
            CharacterGlyph tmpF = new CharacterGlyph();

            char[] csin = text.ToCharArray();
            for (int i = 0; i < csin.Length; i++)
            {
                tmpF.Mode = 1;
                tmpF.PositionStack.Clear();
                tmpF.PositionStack.Push(default(Point3D));
                tmpF.Scale = 1;
                tmpF.IsDrawing = true;
                tmpF.FontSize = size;
                tmpF.Character = csin[i];
                DrawCharacter(context, csin[i], renderer, tmpF);
            }
        }

        /// <summary>
        /// Returns the code of the first primary glyph whose name matches name, ignoring case, with
        /// String.Compare's culture-sensitive comparison. The extended font is not searched, and x
        /// is 0 whenever false is returned.
        /// </summary>
        internal bool TryGetCodeByName(string name, out ushort x)
        {
            x = 0;
            if (primaryFont != null)
            {
                for (int i = 0; i < primaryFont.Glyphs.Length; i++)
                {
                    if (String.Compare(primaryFont.Glyphs[i].Name, name, true) == 0)
                    {
                        x = primaryFont.Glyphs[i].Code;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Reads a byte as a two's-complement value: 127 stays 127, 200 gives -56 and 255 gives -1.
        /// Glyph offsets, scale factors and bulges are read through this, so they range from -128
        /// to 127.
        /// </summary>
        int ToSigned(byte value)
        {
            if (value < 128) return value;
            return value - 256;
        }

        /// <summary>
        /// Builds the path of a whole string by running every character through DrawCharacter with
        /// no context and no renderer, then returns the state's Path. The path starts with one
        /// origin point, and the state's advance is not reset between characters, so it accumulates
        /// across the string.
        /// </summary>
        internal GlyphPath GetTextPath(string tmp, CharacterFormat format)
        {
            int i;
            CharacterGlyph f = new CharacterGlyph();
            f.Path.Add(default(Point3D));

            char[] ca = tmp.ToCharArray();
            for (i = 0; i < ca.Length; i++)
            {
                f.Mode = 1;
                f.PositionStack.Clear();
                f.PositionStack.Push(default(Point3D));
                f.Scale = 1;
                f.IsDrawing = true;
                f.Character = ca[i];
                DrawCharacter(null, ca[i], null, f);
            }

            return f.Path;
        }

        /// <summary>
        /// Reverses DecodeCode. A char below 255, or any char when codePage is 0, is returned as
        /// is. Otherwise the char is encoded with the code page, and when two bytes result the
        /// first becomes the high byte, so bytes {0x81, 0x40} give 0x8140. Any other byte count
        /// returns the char unchanged.
        /// </summary>
        private static ushort EncodeCode(char character, int codePage)
        {
            if (codePage!=0){
                if (character<255) return character;
                else{
                    System.Text.Encoding enc = System.Text.Encoding.GetEncoding(codePage);
                    byte[] sb = enc.GetBytes(new char[]{character});
                    if ((sb!=null)&&(sb.Length==2)) return (ushort)(sb[1]|(sb[0]<<8));
                }
            }
            return character;
        }

        internal static VectorFont GetNullFont()
        {
            return null;
        }

        /// <summary>
        /// Rewinds the reader to offset 0 and compares the null-terminated text at the start of the
        /// stream with a prefix from the resource string table. Afterwards the stream is left just
        /// past that text, so a caller that parses next must seek again.
        /// </summary>
        internal static bool HasHeaderOne(BinaryReader f)
        {
            f.BaseStream.Seek(0, SeekOrigin.Begin);
            string revision = ReadNullTerminatedString(f);
            bool res = false;
            if (revision.StartsWith(Resources.StringTable.GetString2(10048))) res = true;
            return res;
        }

        /// <summary>
        /// Opens the file only to run the header-one test and closes both reader and stream before
        /// returning. File.OpenRead throws for a missing or unreadable path.
        /// </summary>
        internal static bool HasHeaderOneFile(string path)
        {
            FileStream fs = File.OpenRead(path);
            BinaryReader f = new BinaryReader(fs);
            bool res = HasHeaderOne(f);
            f.Close();
            fs.Close();
            return res;
        }

        /// <summary>
        /// True when no primary font is loaded. This includes an instance that holds only an
        /// extended font.
        /// </summary>
        internal bool IsEmpty()
        {
            return primaryFont == null;
        }

        /// <summary>
        /// Works like HasHeaderOne, but either of two prefixes is accepted for this format.
        /// </summary>
        internal static bool HasHeaderTwo(BinaryReader f)
        {
            f.BaseStream.Seek(0, SeekOrigin.Begin);
            string revision = ReadNullTerminatedString(f);
            bool res = false;

            if ((revision.StartsWith(Resources.StringTable.GetString2(10096))) || (revision.StartsWith(Resources.StringTable.GetString2(10142))))
                res = true;
            return res;
        }

        internal static bool HasHeaderTwoFile(string path)
        {
            FileStream fs = File.OpenRead(path);
            BinaryReader f = new BinaryReader(fs);

            bool res = HasHeaderTwo(f);

            f.Close();
            fs.Close();
            return res;
        }

        /// <summary>
        /// Header test for the third format, which accepts one prefix. SetPrimaryFilePath runs it
        /// only after the format-two test has failed.
        /// </summary>
        internal static bool HasHeaderThree(BinaryReader f)
        {
            f.BaseStream.Seek(0, SeekOrigin.Begin);
            string revision = ReadNullTerminatedString(f);
            bool res = false;

            if ((revision.StartsWith(Resources.StringTable.GetString2(10188))))
                res = true;
            return res;
        }

        internal static bool HasHeaderThreeFile(string path)
        {
            FileStream fs = File.OpenRead(path);
            BinaryReader f = new BinaryReader(fs);

            bool res = HasHeaderThree(f);

            f.Close();
            fs.Close();
            return res;
        }

        /// <summary>
        /// Copies the two paths and the two FontData references, so both instances then share the
        /// same font tables. codePageProvider and arcSegments keep this instance's own values.
        /// </summary>
        internal void CopyFrom(VectorFont source)
        {
            primaryFilePath = source.primaryFilePath;
            extendedFilePath = source.extendedFilePath;
            primaryFont = source.primaryFont;
            extendedFont = source.extendedFont;
        }

        /// <summary>
        /// Runs a fixed sample string from the resource table through DrawCharacter. The state has
        /// both a Path and a SecondaryPath, each seeded with an origin point. Returns how much the
        /// secondary extent exceeds the primary one, with negative differences clamped to zero: a
        /// Path extent of 10 and a SecondaryPath extent of 12 give 2, while 12 and 10 give 0.
        /// </summary>
        internal double MeasureOverhang()
        {
            CharacterGlyph mFc = new CharacterGlyph();
            mFc.Path.Add(default(Point3D));
            mFc.SecondaryPath = new GlyphPath();
            mFc.SecondaryPath.Add(default(Point3D));

            char[] csin = Resources.StringTable.GetString2(10236).ToCharArray();
            for (int i = 0; i < csin.Length; i++)
            {
                mFc.Mode = 1;
                mFc.PositionStack.Clear();
                mFc.PositionStack.Push(default(Point3D));
                mFc.Scale = 1;
                mFc.IsDrawing = true;
                mFc.Character = csin[i];
                DrawCharacter(null, csin[i], null, mFc);
            }
            return Math.Max(0, mFc.SecondaryPath.GetExtent() - mFc.Path.GetExtent());
        }

        /// <summary>
        /// Falls back to 1 when no primary font is loaded. The extended-font scaling in
        /// DrawCharacter and DrawGlyphAt divides by this value.
        /// </summary>
        internal double GetReferenceHeight()
        {
            if (primaryFont == null) return 1;
            return primaryFont.ReferenceHeight;
        }

        internal string GetExtendedFilePath()
        {
            return extendedFilePath;
        }

        /// <summary>
        /// Takes the file only when it passes the header-one test; otherwise nothing changes. The
        /// code page comes from codePageProvider when one is set, else 0. LoadExtendedFont returns
        /// null on a parse error, in which case the path is still stored and extendedFont is null.
        /// </summary>
        internal void SetExtendedFilePath(string path)
        {
            if (HasHeaderOneFile(path))
            {
                extendedFilePath = path;
                extendedFont = LoadExtendedFont(path, (CodePageEnum)((codePageProvider != null) ? (int)codePageProvider.CodePage : 0));
            }
        }

        /// <summary>
        /// Returns the spacing read from the primary font's header, or 0 when no primary font is
        /// loaded.
        /// </summary>
        internal double GetSpacing()
        {
            if (primaryFont == null) return 0;
            return primaryFont.Spacing;
        }

        internal string GetPrimaryFilePath()
        {
            return primaryFilePath;
        }

        /// <summary>
        /// Tests format two first and format three only when that fails. A file that passes neither
        /// test leaves both path and font unchanged. Both loaders return null on a parse error, in
        /// which case the path is stored and primaryFont becomes null.
        /// </summary>
        internal void SetPrimaryFilePath(string path)
        {
            if (HasHeaderTwoFile(path))
            {
                primaryFilePath = path;
                primaryFont = LoadFontFormatTwo(path);
            }
            else if (HasHeaderThreeFile(path))
            {
                primaryFilePath = path;
                primaryFont = LoadFontFormatThree(path);
            }
        }

        /// <summary>
        /// Parses the extended layout. A count of auxiliary entries sits at offset 29 and is
        /// followed by the entries. Next comes a directory of 8-byte records, each holding a code,
        /// a length and an absolute data offset. A first pass counts records with a nonzero code to
        /// size Glyphs, and a second pass seeks to each record's data. Zero codes after the first
        /// record are skipped, and a record with code 0 is parsed as the font header.
        /// </summary>
        static FontData ReadExtendedFont(BinaryReader f, CodePageEnum cpEnum)
        {
            // cpInt is the code page number that DecodeCode uses to turn each stored code into a
            // character.
            int cpInt = TextElement.LookupCodePage((int)cpEnum);
            ushort CarToRead = 0;
            ushort chhn;
            FontData FontT = new FontData();
            System.Text.Encoding myEnc = new System.Text.ASCIIEncoding();

            Glyph header;
            header = default(Glyph);
            uint tmpINT3 = 0;
            uint i = 0;
            int ctdesc = 0;
            uint l = 0;
            // This bound is replaced by the first record's offset before it is ever compared.
            long tabsize = 0xffffffffL;
            ushort code = 0;

            f.BaseStream.Seek(29, SeekOrigin.Begin);
            // BinaryReader reads every multi-byte field little-endian. The 16-bit radius inside
            // glyph programs, by contrast, is assembled high byte first.
            CarToRead = f.ReadUInt16();

            // Each auxiliary entry reads itself from the reader in turn. The directory starts
            // right after the last entry, which is why that position is saved next.
            FontT.AuxiliaryEntries = new GlyphDirectoryEntry[CarToRead];
            for (int e = 0; e < CarToRead; e++) FontT.AuxiliaryEntries[e].Read(f);

            long tabpos = f.BaseStream.Position;

            l = 0;
            i = 0;
            while (true)
            {
                code = f.ReadUInt16();
                chhn = f.ReadUInt16();
                tmpINT3 = f.ReadUInt32();
                // Only the first record's offset is kept as tabsize. A record is processed only
                // while the position after reading it is at most tabsize. With a first offset of
                // 500, reading stops once a record ends past 500, while a record that ends exactly
                // at 500 is still processed.
                if (l == 0) tabsize = tmpINT3;
                if (f.BaseStream.Position > tabsize) break;
                // Zero codes after the first record are skipped without advancing l, and only
                // nonzero codes are counted, so the header record gets no slot in Glyphs.
                if (l > 0) if (code == 0) continue;
                if (code > 0)
                {
                    i++;
                }
                l++;
            }
            FontT.Glyphs = new Glyph[i];
            // The second pass rereads the same records from the saved position, so counting and
            // filling see the same data.
            f.BaseStream.Seek(tabpos, SeekOrigin.Begin);

            l = 0;
            i = 0;
            while (true)
            {
                code = f.ReadUInt16();
                chhn = f.ReadUInt16();
                tmpINT3 = f.ReadUInt32();
                if (l == 0) tabsize = tmpINT3;
                // m1 is the position just after the current record. It is restored once the data
                // has been read, so the next iteration continues in the directory.
                long m1 = f.BaseStream.Position;
                if (m1 > tabsize) break;

                if (l > 0) if (code == 0) continue;

                f.BaseStream.Seek(tmpINT3, SeekOrigin.Begin);


                if (code > 0)
                {
                    FontT.Glyphs[i].Code = code;
                    // The stored code is replaced by its code-page decoded form, so extended
                    // glyphs are keyed by characters rather than by raw two-byte codes.
                    FontT.Glyphs[i].Code = DecodeCode(code, cpInt);

                    ctdesc = 0;
                    // The name length is found by counting bytes up to the zero terminator; the
                    // reader then steps back to the start of the name.
                    while (f.ReadByte() != 0)
                    {
                        ctdesc++;
                    }
                    f.BaseStream.Seek(-(ctdesc + 1), SeekOrigin.Current);
                    if (ctdesc > 0)
                    {
                        // The name is decoded together with its terminator, so it ends with a zero
                        // char. The declared length then loses the name bytes plus the terminator,
                        // and the rest is the program: length 12 with name "AB" leaves 9 program
                        // bytes. With an empty name nothing is subtracted, and the zero byte
                        // becomes the first program byte.
                        byte[] data = f.ReadBytes(ctdesc + 1);
                        FontT.Glyphs[i].Name = myEnc.GetString(data, 0, data.Length);
                        chhn -= (ushort)(ctdesc + 1);
                    }
                    FontT.Glyphs[i].Data = f.ReadBytes(chhn);
                    i++;
                }
                else
                {
                    header.Code = code;
                    ctdesc = 0;
                    while (f.ReadByte() != 0)
                    {
                        ctdesc++;
                    }
                    f.BaseStream.Seek(-(ctdesc + 1), SeekOrigin.Current);
                    if (ctdesc > 0)
                    {
                        byte[] data = f.ReadBytes(ctdesc + 1);
                        header.Name = myEnc.GetString(data, 0, data.Length);
                        chhn -= (ushort)(ctdesc + 1);
                    }
                    header.Data = f.ReadBytes(chhn);
                    // toto by malo obsahovat body pre bounding box..
                    FontT.ReferenceHeight = header.Data[0];
                    _ = header.Data[1];
                    _ = header.Data[2];
                    _ = header.Data[3];
                }
                // Returning to m1 undoes the seek to the data offset.
                f.BaseStream.Seek(m1, SeekOrigin.Begin);
                l++;
            }
            return FontT;
        }

        /// <summary>
        /// Any exception from parsing, such as reading past the end, yields null, and the reader
        /// and stream are closed in both cases. Errors from File.OpenRead itself still propagate to
        /// the caller.
        /// </summary>
        static FontData LoadExtendedFont(String path, CodePageEnum cpEnum)
        {
            FileStream fs = File.OpenRead(path);
            BinaryReader f = new BinaryReader(fs);

            FontData FontT = null;
            try
            {
                FontT = ReadExtendedFont(f, cpEnum);
            }
            catch
            {
                FontT = null;
            }

            f.Close();
            fs.Close();
            return FontT;
        }

        /// <summary>
        /// Parses format two: 28 skipped bytes, an entry count and a skipped word come first. Then
        /// a table follows in which entry 0 has only a length and every later entry has a code and
        /// a length. The entry bodies come after the table, in the same order. Entry 0 is the
        /// header, so Glyphs has entryCount minus one slots, and any exception returns null.
        /// </summary>
        static FontData ReadFontFormatTwo(BinaryReader f)
        {
            try
            {
                FontData FontT = new FontData();
                Glyph header;
                header = default(Glyph);

                f.BaseStream.Seek(0, SeekOrigin.Begin);
                f.ReadBytes(28);
                ushort entryCount = f.ReadUInt16();
                f.ReadUInt16();

                // A count of 0 asks for an array of length -1, which throws OverflowException and
                // leads to the null return.
                FontT.Glyphs = new Glyph[entryCount - 1];

                ushort[] sl = new ushort[entryCount];

                for (int i = 0; i < entryCount; i++)
                {
                    // A read error in the table is swallowed for that entry, leaving its code and
                    // length at 0, so a short table still goes on to the body loop.
                    try
                    {
                        if (i != 0) FontT.Glyphs[i - 1].Code = f.ReadUInt16();
                        sl[i] = f.ReadUInt16();
                    }
                    catch { }
                }
                for (int i = 0; i < entryCount; i++)
                {
                    if (i == 0)
                    {
                        header.Data = f.ReadBytes(sl[i]);
                        // The header's last four bytes carry the metrics: the fourth from the end
                        // is the reference height and the third from the end the spacing. A
                        // 10-byte header, for example, takes them from bytes 6 and 7. A shorter
                        // header keeps the FontData default of 1 and a spacing of 0.
                        if (sl[i] >= 4)
                        {
                            FontT.ReferenceHeight = header.Data[sl[i] - 4];
                            FontT.Spacing = header.Data[sl[i] - 3];
                        }
                    }
                    else
                    {
                        // ReadNullTerminatedString consumes the terminator but strips it from the
                        // result, so Length plus one below is the number of bytes the name took.
                        // Length 20 with name "A" leaves 18 program bytes.
                        FontT.Glyphs[i - 1].Name = ReadNullTerminatedString(f);

                        ushort dl = sl[i];
                        dl -= (ushort)(FontT.Glyphs[i - 1].Name.Length + 1);


                        FontT.Glyphs[i - 1].Data = f.ReadBytes(dl);

                    }
                }
                return FontT;
            }
            catch
            {
                return null;
            }
        }

        static FontData LoadFontFormatTwo(string path)
        {
            FileStream fs = File.OpenRead(path);
            BinaryReader f = new BinaryReader(fs);

            FontData FontT = ReadFontFormatTwo(f);

            f.Close();
            fs.Close();
            return FontT;
        }

        /// <summary>
        /// Parses format three: an entry count at offset 25, a skipped word, a skipped
        /// null-terminated string and a 6-byte header. Then come entries that each hold a code, a
        /// length, a name and a program inline. Unlike format two, codes and lengths sit next to
        /// their data rather than in a separate table.
        /// </summary>
        static FontData ReadFontFormatThree(BinaryReader f)
        {
            try
            {
                FontData FontT = new FontData();
                Glyph R;
                R = default(Glyph);
                f.BaseStream.Seek(25, SeekOrigin.Begin);
                uint entryCount = f.ReadUInt32();
                FontT.Glyphs = new Glyph[entryCount - 1];
                f.ReadUInt16();
                uint i = 0;
                ReadNullTerminatedString(f);
                R.Data = f.ReadBytes(6);
                // The header's first byte is the reference height and the second the spacing. The
                // other four bytes are read only so the stream is positioned at the first entry.
                FontT.ReferenceHeight = R.Data[0];
                FontT.Spacing = R.Data[1];

                for (i = 1; i < entryCount; i++)
                {
                    ushort code = f.ReadUInt16();
                    FontT.Glyphs[i - 1].Code = code;
                    ushort chhn = f.ReadUInt16();
                    FontT.Glyphs[i - 1].Name = ReadNullTerminatedString(f);
                    chhn -= (ushort)(FontT.Glyphs[i - 1].Name.Length + 1);

                    FontT.Glyphs[i - 1].Data = f.ReadBytes(chhn);
                    // A short read means the stream ended inside this entry, so the loop stops
                    // early with i below entryCount.
                    if (FontT.Glyphs[i - 1].Data.Length < chhn)
                        break;
                }

                // A truncated file is rejected as a whole. With entryCount 5 and data ending
                // inside entry 3, i stays at 3 and null is returned instead of a partly filled
                // table.
                if (entryCount != i)
                    return null;
                return FontT;
            }
            catch
            {
                return null;
            }
        }

        static FontData LoadFontFormatThree(String path)
        {
            FileStream fs = File.OpenRead(path);
            BinaryReader f = new BinaryReader(fs);

            FontData FontT = ReadFontFormatThree(f);



            f.Close();
            fs.Close();
            return FontT;
        }


        /// <summary>
        /// Creates a font from one file. A header-one file fills only the extended slot; any other
        /// file is tried as format two and then format three for the primary slot. A file matching
        /// no format gives an instance with no fonts, for which IsEmpty is true.
        /// SetExtendedFilePath opens the file a second time for its own header test.
        /// </summary>
        internal static VectorFont FromFile(string path)
        {
            VectorFont tmpFnt = new VectorFont();
            bool isExtended = HasHeaderOneFile(path);
            if (isExtended)
                tmpFnt.SetExtendedFilePath(path);
            else
                tmpFnt.SetPrimaryFilePath(path);
            return tmpFnt;
        }

        /// <summary>
        /// Reads ASCII text up to a zero byte and leaves the reader just past that byte. It first
        /// scans to find the length, then seeks back and reads the bytes in one call. If the stream
        /// ends before a zero byte, the scan throws, the empty string is returned and the reader
        /// stays at the end. ASCIIEncoding turns bytes above 127 into '?'.
        /// </summary>
        static string ReadNullTerminatedString(BinaryReader f)
        {
            string line = "";
            int ctdesc = 0;
            System.Text.Encoding myEnc = new System.Text.ASCIIEncoding();

            long pos = f.BaseStream.Position;
            try
            {
                while (f.ReadByte() != 0)
                {
                    ctdesc++;
                }
            }
            catch
            {
                return line;
            }

            f.BaseStream.Seek(pos, SeekOrigin.Begin);
            byte[] data = f.ReadBytes(ctdesc + 1);
            line = myEnc.GetString(data, 0, data.Length);
            // The decoded text still contains the terminator, so it is cut at the first zero char.
            int tmpi = line.IndexOf((char)0);
            if (tmpi >= 0) line = line.Substring(0, tmpi);
            return line;
        }

        /// <summary>
        /// Copies a file while replacing the bytes from offset 31 up to the next zero byte with '.'
        /// characters, keeping the length and the terminator. If bytes 31 to 35 are nonzero and
        /// byte 36 is zero, offsets 31 to 35 become dots. The scan throws IndexOutOfRangeException
        /// when no zero byte follows offset 31.
        /// </summary>
        static void BlankHeaderName(string sourcePath,  string targetPath)
        {
            FileStream fs3 = File.OpenRead(sourcePath);
            BinaryReader f3 = new BinaryReader(fs3);

            FileStream fsSave = File.Create(targetPath);
            byte[] buffer = f3.ReadBytes((int)fs3.Length);
            f3.Close();
            fs3.Close();

            int j = 31;
            while (buffer[j] != 0) j++;
            for (int i = 31; i < j; i++)
            {
                buffer[i] = (byte)'.';
            }
            BinaryWriter sw = new BinaryWriter(fsSave);
            sw.Write(buffer);
            sw.Close();
            fsSave.Close();
        }

        /// <summary>
        /// Outlines one character with a PathBuilder between Begin and End. Unlike
        /// GetStringOutline, the state is not reset before drawing, so it starts from whatever
        /// Begin leaves. After drawing, maxx receives AdvanceX and minx receives AdvanceY.
        /// </summary>
        internal List<Point3DList> GetCharacterOutline(char character, out double maxx, out double minx)
        {
            PathBuilder tmpF = new PathBuilder();
            tmpF.Begin();
            DrawCharacter(null, character, null, tmpF);
            tmpF.End();
            maxx = tmpF.AdvanceX;
            minx = tmpF.AdvanceY;

            return tmpF.Paths;
        }

        /// <summary>
        /// Outlines a string with one PathBuilder. Mode, position stack, scale and drawing flag are
        /// reset for each character while the advance accumulates. End is called once, after the
        /// last character, and the collected paths are returned.
        /// </summary>
        internal List<Point3DList> GetStringOutline(Object context, String text, double size)
        {
            PathBuilder tmpF = new PathBuilder();
            tmpF.Begin();


            char[] csin = text.ToCharArray();
            for (int i = 0; i < csin.Length; i++)
            {
                tmpF.Mode = 1;
                tmpF.PositionStack.Clear();
                tmpF.PositionStack.Push(default(Point3D));
                tmpF.Scale = 1;
                tmpF.IsDrawing = true;
                tmpF.FontSize = size;

                tmpF.Character = csin[i];
                DrawCharacter(null, csin[i], null, tmpF);
            }
            tmpF.End();

            return tmpF.Paths;
        }

        /// <summary>
        /// These fields hold scratch values for the arc and vector commands. The interpreter writes
        /// bulge, deltaX, deltaY and chordLength, and DrawBulgeArc reads them back, so all four
        /// must be set right before each DrawBulgeArc call.
        /// </summary>
        double sagitta;
        double arcAngle;
        double chordAngle;
        double vectorAngle;
        double bulge;
        double chordLength;
        double centerX;
        double centerY;
        double sweepAngle;
        double deltaX;
        double deltaY;
        double vectorDirection;
        double endAngle;
        int startOctant;
        bool clockwise;
        int segmentIndex;
        double vectorLength;
        /// <summary>
        /// Paths of the files the two fonts were loaded from. They are kept even when loading
        /// produced no font.
        /// </summary>
        string extendedFilePath;
        FontData extendedFont;
        /// <summary>
        /// Optional source of the code page used for decoding codes and for FindGlyph's single-byte
        /// retry. When it is null, 0 is handed to LookupCodePage and FindGlyph skips its retry.
        /// </summary>
        internal TextElement codePageProvider;
        string primaryFilePath;
        FontData primaryFont;
        double chordMidX;
        double chordMidY;
        int octantCount;
        /// <summary>
        /// Number of straight segments per arc; each arc loop sends arcSegments plus one points.
        /// </summary>
        int arcSegments;
        double radius;
        double startAngle;
        /// <summary>
        /// Code of the subglyph named by the current opcode 7, taken either as one byte or as a
        /// decoded two-byte value.
        /// </summary>
        ushort subglyphCode;
        int directionQuadrant;
        double halfChordSquared;
        double sagittaSquared;
        /// <summary>
        /// Glyph programs that are currently drawing a subglyph. The set compares array references,
        /// not contents. DrawCharacter refuses any glyph whose program is in the set, which stops a
        /// chain such as A to B to A from recursing.
        /// </summary>
        readonly HashSet<byte[]> glyphsBeingDrawn = new HashSet<byte[]>();

        /// <summary>
        /// Interprets the program of the glyph at index in the primary font, or in the extended
        /// font when extended is set. Each byte is an opcode, and each case skips its operand bytes
        /// by advancing i. The loop stops one byte before the end, so the final byte is never
        /// interpreted. When the program is done, the pen position is added to AdvanceX and
        /// AdvanceY.
        /// </summary>
        private void DrawGlyphAt(object context, int index, IRenderer renderer, CharacterGlyph state, bool extended)
        {
            ushort ownCode;
            Glyph glyph;
            double zoomer = 1;
            if (!extended)
                glyph = primaryFont.Glyphs[index];
            else
            {
                glyph = extendedFont.Glyphs[index];
                double referenceHeight = extendedFont.ReferenceHeight;
                // An extended font without a reference height is treated as 8 high. zoomer is the
                // extended height over the primary height: with 8 and 16 it is 0.5, and dividing
                // the scale by it doubles the glyph to match the primary font.
                if (referenceHeight == 0) referenceHeight = 8;
                if (referenceHeight != 0)
                {
                    zoomer = Math.Abs(referenceHeight / GetReferenceHeight());
                    state.Scale /= zoomer;
                }
            }
            if (glyph.Data != null)
            {
                // The interpreter needs a current position, so an empty stack is given an origin.
                if (state.PositionStack.Count == 0) state.PositionStack.Push(default(Point3D));
                for (uint i = 0; i < glyph.Data.Length - 1; i++)
                {
                    switch (glyph.Data[i])
                    {

                        // IsDrawing works as a one-command switch. Opcode 14 clears it, the next
                        // command then consumes its operands without drawing, and every command
                        // sets the flag back to true afterwards.
                        case 0:
                            state.IsDrawing = true;
                            break;

                        case 14: // point up
                            state.IsDrawing = false;
                            break;

                        // When Mode is already 1, continue skips the reset of IsDrawing, so a
                        // preceding opcode 14 still suppresses the command after this one.
                        case 1:
                            if (state.Mode == 1) continue;
                            if (state.IsDrawing)
                            {
                                state.Mode = 1;
                            }
                            state.IsDrawing = true;

                            break;

                        case 2:
                            if (state.IsDrawing)
                            {
                                state.Mode = 0;
                            }
                            state.IsDrawing = true;

                            break;

                        // Opcodes 3 and 4 divide or multiply the scale by the next signed byte.
                        // Starting at scale 1, opcode 4 with 3 and then opcode 3 with 2 give 1.5.
                        // The operand is consumed even while drawing is off.
                        case 3:
                            if (state.IsDrawing) state.Scale /= ToSigned(glyph.Data[i + 1]);
                            i++;
                            state.IsDrawing = true;
                            break;

                        case 4:
                            if (state.IsDrawing) state.Scale *= ToSigned(glyph.Data[i + 1]);
                            i++;
                            state.IsDrawing = true;
                            break;

                        // Opcode 5 pushes a copy of the current position and opcode 6 pops the
                        // stack. Popping an empty stack is ignored.
                        case 5:
                            if (state.IsDrawing)
                            {
                                state.PositionStack.Push(new Point3D(state.GetCurrentPosition()));
                            }
                            state.IsDrawing = true;
                            break;

                        case 6:
                            if (state.IsDrawing)
                            {
                                if (state.PositionStack.Count > 0)
                                {
                                    state.PositionStack.Pop();
                                }
                            }
                            state.IsDrawing = true;
                            break;

                        // Opcode 7 draws another glyph in place. A nonzero next byte is the code
                        // itself, making the command two bytes long. A zero next byte is followed
                        // by the code, low byte first, and then four more bytes, eight bytes in
                        // all. A subglyph with this glyph's own code is skipped.
                        case 7:
                            if (glyph.Data[i + 1] != 0)
                            {
                                subglyphCode = glyph.Data[i + 1];

                                if (!extended) ownCode = primaryFont.Glyphs[index].Code;
                                else ownCode = extendedFont.Glyphs[index].Code;

                                if ((state.IsDrawing) && (subglyphCode != ownCode))
                                {
                                    // The advance is saved and restored so the subglyph's end
                                    // position does not add to this glyph's advance. Multiplying
                                    // zoomer back in undoes this glyph's extended-font scaling,
                                    // because DrawCharacter applies its own scaling if the
                                    // subglyph comes from the extended font.
                                    double savedAdvanceX = state.AdvanceX;
                                    double savedAdvanceY = state.AdvanceY;
                                    state.Scale *= zoomer;
                                    DrawSubglyph(context, glyph.Data, subglyphCode, renderer, state);
                                    state.AdvanceX = savedAdvanceX;
                                    state.AdvanceY = savedAdvanceY;
                                }
                                i++;
                            }
                            else
                            {
                                // Bytes 7, 0, 0x41, 0x01 give code 0x0141 before code-page
                                // decoding.
                                subglyphCode = (ushort)(((glyph.Data[i + 3] << 8) & 0xFF00) | (glyph.Data[i + 2] & 0xFF));
                                int codePage = TextElement.LookupCodePage(codePageProvider != null ? (int)codePageProvider.CodePage : 0);
                                subglyphCode = DecodeCode(subglyphCode, codePage);

                                if (!extended) ownCode = primaryFont.Glyphs[index].Code;
                                else ownCode = extendedFont.Glyphs[index].Code;

                                if ((state.IsDrawing) && (subglyphCode != ownCode))
                                {
                                    double savedAdvanceX = state.AdvanceX;
                                    double savedAdvanceY = state.AdvanceY;
                                    state.Scale *= zoomer;
                                    DrawSubglyph(context, glyph.Data, subglyphCode, renderer, state);
                                    state.AdvanceX = savedAdvanceX;
                                    state.AdvanceY = savedAdvanceY;
                                }
                                // Together with the loop's own increment, this moves past all
                                // eight bytes of the long form.
                                i += 7;
                            }
                            state.IsDrawing = true;
                            break;

                        // Opcode 8 moves once by a signed offset pair times the scale. Bytes 8,
                        // 0x05, 0xFE at scale 2 move by (10, -4) from the current position.
                        case 8: // line
                            {
                                if (state.IsDrawing)
                                {
                                    Point3D tmpPF77 = state.GetCurrentPosition();
                                    state.LineTo(context, renderer,
                                        ToSigned(glyph.Data[i + 1]) * state.Scale + tmpPF77.x,
                                        ToSigned(glyph.Data[i + 2]) * state.Scale + tmpPF77.y);
                                }

                                i += 2;
                                state.IsDrawing = true;
                                break;
                            }
                        // Opcode 9 repeats offset pairs until a pair of zeros. The test looks at
                        // the pair just drawn, so the terminating (0, 0) pair is also sent as a
                        // zero-length LineTo. The bytes 9, 3, 0, 0, 3, 0, 0 move by (3, 0), then
                        // (0, 3), then (0, 0).
                        case 9: // lineto
                            {
                                do
                                {
                                    if (state.IsDrawing)
                                    {
                                        Point3D tmpPF77 = state.GetCurrentPosition();
                                        state.LineTo(context, renderer,
                                            ToSigned(glyph.Data[i + 1]) * state.Scale + tmpPF77.x,
                                            ToSigned(glyph.Data[i + 2]) * state.Scale + tmpPF77.y);
                                    }
                                    i += 2;
                                }
                                while ((glyph.Data[i - 1] != 0) || (glyph.Data[i] != 0));

                                state.IsDrawing = true;
                                break;
                            }
                        // Opcode 10 is an arc in whole octants, with angles stepping in 45-degree
                        // units. A radius byte comes first, then a byte whose top bit selects
                        // clockwise, whose next three bits give the start octant and whose low
                        // four bits give the octant count. 0x23 starts at 90 degrees and sweeps
                        // three octants counterclockwise to 225 degrees; 0xA3 is the clockwise
                        // form with the same octant values.
                        case 10:
                            {
                                Point3D arcOrigin = state.GetCurrentPosition();
                                clockwise = glyph.Data[i + 2] > 127;
                                if (clockwise)
                                {
                                    startOctant = (glyph.Data[i + 2] - 128) / 16;
                                    octantCount = AngleMath2.Modulo(glyph.Data[i + 2] - 128, 16);
                                }
                                else
                                {
                                    startOctant = glyph.Data[i + 2] / 16;
                                    octantCount = AngleMath2.Modulo(glyph.Data[i + 2], 16);
                                }
                                radius = glyph.Data[i + 1] * state.Scale;
                                startAngle = startOctant * Math.PI / 4;
                                if (clockwise) endAngle = startAngle - octantCount * Math.PI / 4;
                                else endAngle = startAngle + octantCount * Math.PI / 4;

                                startAngle = AngleMath2.NormalizeAngle(startAngle);
                                endAngle = AngleMath2.NormalizeAngle(endAngle);

                                // The current point lies on the circle at startAngle, so the
                                // center is one radius away in the opposite direction. With a
                                // start of 90 degrees, radius 4 and the current point at (0, 0),
                                // the center is at (0, -4).
                                centerX = Math.Cos(startAngle + Math.PI) * radius + arcOrigin.x;
                                centerY = Math.Sin(startAngle + Math.PI) * radius + arcOrigin.y;
                                // For a clockwise arc the angles are swapped so the sweep is
                                // computed counterclockwise. The points are then produced from the
                                // last segment back to the first, which still starts the polyline
                                // at the current point.
                                if (clockwise)
                                {
                                    double swapAngle = startAngle;
                                    startAngle = endAngle;
                                    endAngle = swapAngle;
                                }

                                if (state.IsDrawing)
                                {
                                    sweepAngle = endAngle - startAngle;
                                    sweepAngle = AngleMath2.NormalizeAngle(sweepAngle);

                                    // A sweep of zero means a full circle, which is what an octant
                                    // count of 0 produces.
                                    if (sweepAngle == 0) sweepAngle += Math.PI * 2;
                                    segmentIndex = 0;
                                    if (clockwise) segmentIndex = arcSegments;
                                    // Points run from segment 0 to arcSegments inclusive, so with
                                    // 16 segments 17 points are sent, the first of them at the
                                    // current point.
                                    for (int x = 0; x <= arcSegments; x++)
                                    {
                                        state.LineTo(context, renderer, Math.Cos(startAngle + sweepAngle * segmentIndex / arcSegments) * radius + centerX, Math.Sin(startAngle + sweepAngle * segmentIndex / arcSegments) * radius + centerY);
                                        if (clockwise) segmentIndex--;
                                        else segmentIndex++;
                                    }
                                    if (clockwise)
                                    {
                                        arcOrigin.x = Math.Cos(startAngle) * radius + centerX;
                                        arcOrigin.y = Math.Sin(startAngle) * radius + centerY;
                                    }
                                    else
                                    {
                                        arcOrigin.x = Math.Cos(endAngle) * radius + centerX;
                                        arcOrigin.y = Math.Sin(endAngle) * radius + centerY;
                                    }
                                }
                                i += 2;
                                state.IsDrawing = true;
                                break;
                            }
                        // Opcode 11 is an arc with fractional ends, six bytes in all. It holds
                        // start and end offsets in 1/256 of an octant, a 16-bit radius with the
                        // high byte first, and a direction byte laid out as in opcode 10. Offsets
                        // 128 and 0 with start octant 1 and count 2, counterclockwise, give an arc
                        // from 67.5 to 135 degrees.
                        case 11:
                            {
                                Point3D arcOrigin = state.GetCurrentPosition();
                                clockwise = glyph.Data[i + 5] > 127;
                                if (clockwise)
                                {
                                    startOctant = (glyph.Data[i + 5] - 128) / 16;
                                    octantCount = AngleMath2.Modulo(glyph.Data[i + 5] - 128, 16);
                                }
                                else
                                {
                                    startOctant = glyph.Data[i + 5] / 16;
                                    octantCount = AngleMath2.Modulo(glyph.Data[i + 5], 16);
                                }
                                // Bytes 0x01 and 0x2C give a radius of 300 before scaling.
                                radius = (glyph.Data[i + 3] * 256 + glyph.Data[i + 4]) * state.Scale;
                                startAngle = glyph.Data[i + 1] * 45.0 / 256.0;
                                endAngle = glyph.Data[i + 2] * 45.0 / 256.0;

                                endAngle = endAngle + octantCount * 45.0;

                                if (clockwise)
                                {
                                    startAngle = startOctant * 45.0 - startAngle;
                                    endAngle = startOctant * 45.0 - endAngle;
                                }
                                else
                                {
                                    startAngle = startOctant * 45.0 + startAngle;
                                    endAngle = startOctant * 45.0 + endAngle;
                                }

                                startAngle *= Math.PI / 180;
                                endAngle *= Math.PI / 180;
                                startAngle = AngleMath2.NormalizeAngle(startAngle);
                                endAngle = AngleMath2.NormalizeAngle(endAngle);
                                centerX = Math.Cos(startAngle + Math.PI) * radius + arcOrigin.x;
                                centerY = Math.Sin(startAngle + Math.PI) * radius + arcOrigin.y;

                                if (clockwise)
                                {
                                    double swapAngle = startAngle;
                                    startAngle = endAngle;
                                    endAngle = swapAngle;
                                }

                                if (state.IsDrawing)
                                {
                                    sweepAngle = endAngle - startAngle;
                                    sweepAngle = AngleMath2.NormalizeAngle(sweepAngle);

                                    if (sweepAngle == 0) sweepAngle += Math.PI * 2;
                                    segmentIndex = 0;
                                    if (clockwise) segmentIndex = arcSegments;
                                    for (int x = 0; x <= arcSegments; x++)
                                    {
                                        state.LineTo(context, renderer, Math.Cos(startAngle + sweepAngle * segmentIndex / arcSegments) * radius + centerX, Math.Sin(startAngle + sweepAngle * segmentIndex / arcSegments) * radius + centerY);
                                        if (clockwise) segmentIndex--;
                                        else segmentIndex++;
                                    }
                                    if (clockwise)
                                    {
                                        arcOrigin.x = Math.Cos(startAngle) * radius + centerX;
                                        arcOrigin.y = Math.Sin(startAngle) * radius + centerY;
                                    }
                                    else
                                    {
                                        arcOrigin.x = Math.Cos(endAngle) * radius + centerX;
                                        arcOrigin.y = Math.Sin(endAngle) * radius + centerY;
                                    }
                                }
                                i += 5;
                                state.IsDrawing = true;
                                break;
                            }

                        // Opcode 12 is one chord with a bulge: signed dx and dy, then a signed
                        // bulge byte divided by 127, so 127 is a bulge of exactly 1. A zero bulge
                        // draws a straight line to the chord end. Otherwise DrawBulgeArc draws the
                        // arc, using deltaX, deltaY and chordLength set just above.
                        case 12:
                            {
                                Point3D chordOrigin = state.GetCurrentPosition();
                                bulge = ToSigned(glyph.Data[i + 3]) / 127.0;
                                deltaX = ToSigned(glyph.Data[i + 1]) * state.Scale;
                                deltaY = ToSigned(glyph.Data[i + 2]) * state.Scale;
                                chordLength = Math.Sqrt(deltaX * deltaX + deltaY * deltaY);
                                if (bulge != 0)
                                {
                                    DrawBulgeArc(context, renderer, state, ref chordOrigin);
                                }
                                else if (state.IsDrawing)
                                {
                                    state.LineTo(context, renderer, deltaX + chordOrigin.x, deltaY + chordOrigin.y);
                                }
                                i += 3;
                                state.IsDrawing = true;
                                break;
                            }

                        // Opcode 13 repeats bulge triples until the dx, dy pair of the next triple
                        // is (0, 0). That pair is then stepped over by i += 2 without being drawn,
                        // unlike the terminator of opcode 9.
                        case 13:
                            {
                                Point3D chordOrigin = state.GetCurrentPosition();
                                do
                                {
                                    bulge = ToSigned(glyph.Data[i + 3]) / 127.0;
                                    deltaX = ToSigned(glyph.Data[i + 1]) * state.Scale;
                                    deltaY = ToSigned(glyph.Data[i + 2]) * state.Scale;
                                    chordLength = Math.Sqrt(deltaX * deltaX + deltaY * deltaY);
                                    if (bulge == 0)
                                    {
                                        if (state.IsDrawing) state.LineTo(context, renderer, deltaX + chordOrigin.x, deltaY + chordOrigin.y);
                                    }
                                    else
                                    {
                                        DrawBulgeArc(context, renderer, state, ref chordOrigin);
                                    }
                                    i += 3;
                                }
                                while ((glyph.Data[i + 1] != 0) || (glyph.Data[i + 2] != 0));
                                i += 2;
                                state.IsDrawing = true;
                                break;
                            }

                        // Any other byte is a short vector: the high nibble is a length and the
                        // low nibble one of 16 directions of increasing angle from 0. Multiples of
                        // 4 lie on the axes, and 2 modulo 4 lies on the diagonals with length
                        // times root 2. Odd directions lie atan(0.5) off an axis with length times
                        // root 1.25, so endpoints land on grid points. 0x24 moves (0, 2), 0x21
                        // moves (2, 1), 0x16 moves (-1, 1), and byte 15 has length 0.
                        default:
                            {
                                Point3D vectorOrigin = state.GetCurrentPosition();
                                if (state.IsDrawing)
                                {
                                    // ToSigned does not change the nibbles, because masking with
                                    // 0xf and 0xf0 keeps only bits that come from the original
                                    // byte.
                                    vectorDirection = ToSigned(glyph.Data[i]) & 0xf;
                                    vectorLength = ((ToSigned(glyph.Data[i]) & 0xf0) >> 4) * state.Scale;
                                    vectorAngle = 0;
                                    directionQuadrant = AngleMath2.Modulo(vectorDirection, 4);

                                    switch (directionQuadrant)
                                    {
                                        case 0:
                                            vectorAngle = Math.PI * 0.5 * (vectorDirection / 4.0);
                                            break;

                                        case 1:
                                            vectorLength *= Math.Sqrt(1.25);
                                            vectorAngle = Math.PI * 0.5 * ((vectorDirection - 1.0) / 4.0) + Math.Atan(0.5);
                                            break;
                                        case 2:
                                            vectorLength *= Math.Sqrt(2);
                                            vectorAngle = Math.PI * 0.5 * ((vectorDirection - 2.0) / 4.0) + Math.PI / 4;
                                            break;
                                        case 3:
                                            vectorLength *= Math.Sqrt(1.25);
                                            vectorAngle = Math.PI * 0.5 * ((vectorDirection - 3.0) / 4.0) + Math.PI * 0.5 - Math.Atan(0.5);
                                            break;
                                    }

                                    state.LineTo(context, renderer, Math.Cos(vectorAngle) * vectorLength + vectorOrigin.x, Math.Sin(vectorAngle) * vectorLength + vectorOrigin.y);
                                }
                                state.IsDrawing = true;
                                break;
                            }
                    }
                }
                // The end position is added rather than assigned, so a state reused across
                // characters keeps a running advance.
                state.AdvanceX += state.GetCurrentPosition().x;
                state.AdvanceY += state.GetCurrentPosition().y;
            }
        }

        /// <summary>
        /// Draws an arc from origin to origin plus (deltaX, deltaY), reading deltaX, deltaY,
        /// chordLength and bulge from the fields. The included angle is four times atan of the
        /// bulge, and the sagitta is half the chord times the bulge. On return, origin holds the
        /// chord end. A chord of 1e-8 or shorter draws nothing and clears IsDrawing, which the
        /// calling opcode sets again afterwards.
        /// </summary>
        private void DrawBulgeArc(object context, IRenderer renderer, CharacterGlyph state, ref Point3D origin)
        {
            if (chordLength > 1e-08)
            {
                sagitta = Math.Abs(bulge * chordLength / 2.0);
                halfChordSquared = chordLength / 2.0 * (chordLength / 2.0);
                sagittaSquared = sagitta * sagitta;
                // With chord half-length h and sagitta s, the radius is (h*h + s*s) / 2s. A bulge
                // of 1 and a chord of 10 give sagitta 5, radius 5 and an included angle of 180
                // degrees, a half circle.
                radius = Math.Abs((halfChordSquared + sagittaSquared) / (sagitta * 2));
                arcAngle = Math.Atan(Math.Abs(bulge)) * 4;
                arcAngle = AngleMath2.NormalizeAngle(arcAngle);

                chordAngle = Math.Atan2(deltaY, deltaX);
                chordMidX = deltaX / 2 + origin.x;
                chordMidY = deltaY / 2 + origin.y;
                // The sagitta stays within the radius exactly when the bulge magnitude is at most
                // 1. Only the bulge byte -128 reaches the else branch, where the arc exceeds a
                // half circle and the center is offset by half the included angle instead.
                if (sagitta <= radius)
                {
                    if (bulge < 0)
                    {
                        centerX = Math.Cos(chordAngle - (Math.PI - arcAngle) / 2) * radius + origin.x;
                        centerY = Math.Sin(chordAngle - (Math.PI - arcAngle) / 2) * radius + origin.y;
                    }
                    else
                    {
                        // The center lies one radius from origin, turned off the chord direction
                        // by half the angle the arc leaves out. In the half-circle example that
                        // turn is 0, so the center is the chord midpoint (5, 0).
                        centerX = Math.Cos(chordAngle + (Math.PI - arcAngle) / 2) * radius + origin.x;
                        centerY = Math.Sin(chordAngle + (Math.PI - arcAngle) / 2) * radius + origin.y;
                    }
                }
                else
                {
                    if (bulge < 0)
                    {
                        centerX = Math.Cos(chordAngle - arcAngle / 2) * radius + origin.x;
                        centerY = Math.Sin(chordAngle - arcAngle / 2) * radius + origin.y;
                    }
                    else
                    {
                        centerX = Math.Cos(chordAngle + arcAngle / 2) * radius + origin.x;
                        centerY = Math.Sin(chordAngle + arcAngle / 2) * radius + origin.y;
                    }
                }
                // For a positive bulge the angles run from origin to the chord end. For a negative
                // bulge they are swapped and the loop counts segments down, so the points still
                // start at origin.
                if (bulge > 0.0)
                {
                    startAngle = Math.Atan2(origin.y - centerY, origin.x - centerX);
                    endAngle = Math.Atan2(origin.y + deltaY - centerY, origin.x + deltaX - centerX);
                }
                else
                {
                    endAngle = Math.Atan2(origin.y - centerY, origin.x - centerX);
                    startAngle = Math.Atan2(origin.y + deltaY - centerY, origin.x + deltaX - centerX);
                }

                sweepAngle = endAngle - startAngle;
                sweepAngle = AngleMath2.NormalizeAngle(sweepAngle);
                if (sweepAngle == 0) sweepAngle += Math.PI * 2;
                segmentIndex = 0;
                if (bulge < 0) segmentIndex = arcSegments;
                for (int x = 0; x <= arcSegments; x++)
                {
                    state.LineTo(context, renderer, Math.Cos(startAngle + sweepAngle * segmentIndex / arcSegments) * radius + centerX, Math.Sin(startAngle + sweepAngle * segmentIndex / arcSegments) * radius + centerY);

                    if (bulge < 0) segmentIndex--;
                    else segmentIndex++;
                }

                // Both branches put origin at the chord end: through endAngle for a positive bulge
                // and, after the swap, through startAngle for a negative one.
                if (bulge > 0.0)
                {
                    origin.x = Math.Cos(endAngle) * radius + centerX;
                    origin.y = Math.Sin(endAngle) * radius + centerY;
                }
                else
                {
                    origin.x = Math.Cos(startAngle) * radius + centerX;
                    origin.y = Math.Sin(startAngle) * radius + centerY;
                }
            }
            else
            {
                state.IsDrawing = false;
            }
        }

        /// <summary>
        /// Draws another glyph by code while the parent's program is registered in
        /// glyphsBeingDrawn. The parent is removed afterwards only if this call added it, so an
        /// outer call that registered the same array keeps its entry. The finally block removes it
        /// even when drawing throws.
        /// </summary>
        private void DrawSubglyph(object context, byte[] parentData, ushort code, IRenderer renderer, CharacterGlyph state)
        {
            bool added = glyphsBeingDrawn.Add(parentData);
            try
            {
                DrawCharacter(context, code, renderer, state);
            }
            finally
            {
                if (added) glyphsBeingDrawn.Remove(parentData);
            }
        }

        /// <summary>
        /// Searches with the code-page retry enabled.
        /// </summary>
        private int FindGlyph(ushort code, FontData font)
        {
            return FindGlyph(code, font, true);
        }

        /// <summary>
        /// Returns the index of the first glyph with the given code, or -1; a null font also gives
        /// -1. For codes above 255, when codePageProvider is set and the code page is positive, the
        /// code is encoded as a char in that page. A one-byte result is searched again with the
        /// retry disabled, so the recursion stops after one level. Exceptions from the encoding are
        /// handed to a new BugLogger, and the result is -1.
        /// </summary>
        private int FindGlyph(ushort code, FontData font, bool tryCodePage)
        {
            if (font != null)
            {
                for (int i = 0; i < font.Glyphs.Length; i++)
                {
                    if (font.Glyphs[i].Code == code) return i;
                }

                if ((tryCodePage) && (code > 255) && (codePageProvider != null))
                {
                    try
                    {
                        int cpInt = TextElement.LookupCodePage((int)codePageProvider.CodePage);
                        if (cpInt > 0)
                        {
                            byte[] data2 = System.Text.Encoding.GetEncoding(cpInt).GetBytes(new char[] { (char)code });

                            if (data2.Length == 1)
                            {
                                return FindGlyph(data2[0], font, false);
                            }
                        }
                    }
                    catch(Exception eerr)
                    {
                        new norvoTia.Diagnostics.BugLogger(eerr);
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// Draws one character by code. It searches the primary font, then the extended font, then
        /// the primary font's glyph 63; if none is found, nothing is drawn and the advance is
        /// unchanged. Extended glyphs are scaled as in DrawGlyphAt. The program runs only if it is
        /// not already being drawn higher in a subglyph chain. The interpreter matches DrawGlyphAt,
        /// except that a subglyph is skipped when it equals the requested code.
        /// </summary>
        private void DrawCharacter(object context, ushort code, IRenderer renderer, CharacterGlyph state)
        {
            Glyph glyph;
            int tmp = -1;
            double zoomer = 1.0;
            tmp = FindGlyph(code, primaryFont); // hlada font specifickych Unicode
            if (tmp == -1){
                tmp = FindGlyph(code, extendedFont); // hlada vseobecne Unicode
                if (tmp == -1)
                {
                    if (tmp == -1) tmp = FindGlyph(63, primaryFont); //63 == ?
                    if (tmp == -1) return;
                    // When the fallback glyph is used, zoomer stays 1, because the scaling applies
                    // only to glyphs taken from the extended font.
                    glyph = primaryFont.Glyphs[tmp];
                }
                else
                {
                    glyph = extendedFont.Glyphs[tmp];


                    // Same ratio as in DrawGlyphAt: the extended height, or 8 when it is 0, over
                    // the primary height.
                    double referenceHeight = extendedFont.ReferenceHeight;
                    if (referenceHeight == 0) referenceHeight = 8;
                    if (referenceHeight != 0)
                    {
                        zoomer = Math.Abs(referenceHeight / GetReferenceHeight());
                        state.Scale /= zoomer;
                    }
                }
            }
            else glyph = primaryFont.Glyphs[tmp];
            // The check uses the program array reference that DrawSubglyph registers for each
            // parent.
            if ((glyph.Data != null) && !glyphsBeingDrawn.Contains(glyph.Data))
            {
                if (state.PositionStack.Count == 0) state.PositionStack.Push(default(Point3D));
                for (uint i = 0; i < glyph.Data.Length - 1; i++)
                {
                    switch (glyph.Data[i])
                    {
                        case 0:
                            state.IsDrawing = true;
                            continue;

                        case 1:
                            if (state.Mode == 1) continue;
                            if (state.IsDrawing) state.Mode = 1;
                            state.IsDrawing = true;
                            continue;

                        case 2:
                            if (state.IsDrawing) state.Mode = 0;
                            state.IsDrawing = true;
                            continue;

                        case 3:
                            if (state.IsDrawing) state.Scale /= ToSigned(glyph.Data[i + 1]);
                            i++;
                            state.IsDrawing = true;
                            continue;

                        case 4:
                            if (state.IsDrawing) state.Scale *= ToSigned(glyph.Data[i + 1]);
                            i++;
                            state.IsDrawing = true;
                            continue;
                        case 5:
                            if (state.IsDrawing)
                            {
                                state.PositionStack.Push(new Point3D(state.GetCurrentPosition()));
                            }
                            state.IsDrawing = true;
                            continue;

                        case 6:
                            if (state.IsDrawing)
                            {
                                if (state.PositionStack.Count > 0)
                                {
                                    state.PositionStack.Pop();
                                }
                            }
                            state.IsDrawing = true;
                            continue;
                        case 7:
                            if (glyph.Data[i + 1] != 0)
                            {
                                subglyphCode = glyph.Data[i + 1];

                                // The self-reference test compares with the requested code, which
                                // differs from the glyph's own code when the fallback glyph or the
                                // single-byte retry supplied it.
                                if (state.IsDrawing && (subglyphCode != code))
                                {
                                    double savedAdvanceX = state.AdvanceX;
                                    double savedAdvanceY = state.AdvanceY;
                                    state.Scale *= zoomer;
                                    DrawSubglyph(context, glyph.Data, subglyphCode, renderer, state);
                                    state.AdvanceX = savedAdvanceX;
                                    state.AdvanceY = savedAdvanceY;
                                }

                                i++;
                            }
                            else
                            {
                                subglyphCode = (ushort)(((glyph.Data[i + 3] << 8) & 0xFF00) | (glyph.Data[i + 2] & 0xFF));
                                int codePage = TextElement.LookupCodePage(codePageProvider != null ? (int)codePageProvider.CodePage : 0);
                                subglyphCode = DecodeCode(subglyphCode, codePage);

                                if (state.IsDrawing && (subglyphCode != code))
                                {
                                    double savedAdvanceX = state.AdvanceX;
                                    double savedAdvanceY = state.AdvanceY;
                                    state.Scale *= zoomer;
                                    DrawSubglyph(context, glyph.Data, subglyphCode, renderer, state);
                                    state.AdvanceX = savedAdvanceX;
                                    state.AdvanceY = savedAdvanceY;
                                }

                                i += 7;
                            }
                            state.IsDrawing = true;
                            continue;

                        case 8: // line
                            if (state.IsDrawing)
                            {
                                Point3D tmp77 = state.GetCurrentPosition();
                                state.LineTo(context, renderer,
                                              ToSigned(glyph.Data[i + 1]) * state.Scale + tmp77.x,
                                              ToSigned(glyph.Data[i + 2]) * state.Scale + tmp77.y);
                            }
                            i += 2;
                            state.IsDrawing = true;
                            continue;
                        case 9: // lineto
                            do
                            {
                                if (state.IsDrawing)
                                {
                                    Point3D tmp77 = state.GetCurrentPosition();
                                    state.LineTo(context, renderer,
                                        ToSigned(glyph.Data[i+1]) * state.Scale + tmp77.x,
                                        ToSigned(glyph.Data[i+2]) * state.Scale + tmp77.y);
                                }
                                i+=2;
                            } while ((glyph.Data[i-1]!=0)||(glyph.Data[i]!=0));
                            state.IsDrawing=true;
                            continue;

                        case 10:
                            {
                                Point3D arcOrigin = state.GetCurrentPosition();
                                clockwise = glyph.Data[i + 2] > 127;
                                if (clockwise)
                                {
                                    startOctant = (glyph.Data[i + 2] - 128) / 16;
                                    octantCount = AngleMath2.Modulo(glyph.Data[i + 2] - 128, 16);
                                }
                                else
                                {
                                    startOctant = glyph.Data[i + 2] / 16;
                                    octantCount = AngleMath2.Modulo(glyph.Data[i + 2], 16);
                                }

                                // The radius byte is read unsigned, unlike the signed offsets of
                                // opcodes 8 and 9, so octant arcs reach 255 font units before
                                // scaling.
                                radius = glyph.Data[i + 1] * state.Scale;
                                startAngle = startOctant * Math.PI / 4;
                                if (clockwise) endAngle = startAngle - octantCount * Math.PI / 4;
                                else endAngle = startAngle + octantCount * Math.PI / 4;

                                startAngle = AngleMath2.NormalizeAngle(startAngle);
                                endAngle = AngleMath2.NormalizeAngle(endAngle);

                                centerX = Math.Cos(startAngle + Math.PI) * radius + arcOrigin.x;
                                centerY = Math.Sin(startAngle + Math.PI) * radius + arcOrigin.y;

                                if (clockwise)
                                {
                                    double swapAngle = startAngle;
                                    startAngle = endAngle;
                                    endAngle = swapAngle;
                                }

                                if (state.IsDrawing)
                                {
                                    sweepAngle = endAngle - startAngle;
                                    sweepAngle = AngleMath2.NormalizeAngle(sweepAngle);

                                    if (sweepAngle == 0) sweepAngle += Math.PI * 2;
                                    segmentIndex = 0;
                                    if (clockwise) segmentIndex = arcSegments;
                                    for (int x = 0; x <= arcSegments; x++)
                                    {
                                        state.LineTo(context, renderer, Math.Cos(startAngle + sweepAngle * segmentIndex / arcSegments) * radius + centerX, Math.Sin(startAngle + sweepAngle * segmentIndex / arcSegments) * radius + centerY);
                                        if (clockwise) segmentIndex--;
                                        else segmentIndex++;
                                    }

                                    if (clockwise)
                                    {
                                        arcOrigin.x = Math.Cos(startAngle) * radius + centerX;
                                        arcOrigin.y = Math.Sin(startAngle) * radius + centerY;
                                    }
                                    else
                                    {
                                        arcOrigin.x = Math.Cos(endAngle) * radius + centerX;
                                        arcOrigin.y = Math.Sin(endAngle) * radius + centerY;
                                    }
                                }

                                i += 2;
                                state.IsDrawing = true;
                                continue;
                            }

                        case 11:
                            {
                                Point3D arcOrigin = state.GetCurrentPosition();
                                clockwise = glyph.Data[i + 5] > 127;
                                if (clockwise)
                                {
                                    startOctant = (glyph.Data[i + 5] - 128) / 16;
                                    octantCount = AngleMath2.Modulo(glyph.Data[i + 5] - 128, 16);
                                }
                                else
                                {
                                    startOctant = glyph.Data[i + 5] / 16;
                                    octantCount = AngleMath2.Modulo(glyph.Data[i + 5], 16);
                                }
                                // High byte first here, the opposite of the long subglyph code in
                                // opcode 7, so bytes 0x01, 0x00 give 256.
                                radius = (glyph.Data[i + 3] * 256 + glyph.Data[i + 4]) * state.Scale;
                                startAngle = glyph.Data[i + 1] * 45.0 / 256.0;
                                endAngle = glyph.Data[i + 2] * 45.0 / 256.0;

                                endAngle = endAngle + octantCount * 45.0;

                                if (clockwise)
                                {
                                    startAngle = startOctant * 45.0 - startAngle;
                                    endAngle = startOctant * 45.0 - endAngle;
                                }
                                else
                                {
                                    startAngle = startOctant * 45.0 + startAngle;
                                    endAngle = startOctant * 45.0 + endAngle;
                                }

                                startAngle *= Math.PI / 180;
                                endAngle *= Math.PI / 180;
                                startAngle = AngleMath2.NormalizeAngle(startAngle);
                                endAngle = AngleMath2.NormalizeAngle(endAngle);
                                centerX = Math.Cos(startAngle + Math.PI) * radius + arcOrigin.x;
                                centerY = Math.Sin(startAngle + Math.PI) * radius + arcOrigin.y;
                                if (clockwise)
                                {
                                    double swapAngle = startAngle;
                                    startAngle = endAngle;
                                    endAngle = swapAngle;
                                }

                                if (state.IsDrawing)
                                {
                                    sweepAngle = endAngle - startAngle;
                                    sweepAngle = AngleMath2.NormalizeAngle(sweepAngle);

                                    if (sweepAngle == 0) sweepAngle += Math.PI * 2;
                                    segmentIndex = 0;
                                    if (clockwise) segmentIndex = arcSegments;
                                    for (int x = 0; x <= arcSegments; x++)
                                    {
                                        state.LineTo(context, renderer, Math.Cos(startAngle + sweepAngle * segmentIndex / arcSegments) * radius + centerX, Math.Sin(startAngle + sweepAngle * segmentIndex / arcSegments) * radius + centerY);
                                        if (clockwise) segmentIndex--;
                                        else segmentIndex++;
                                    }

                                    if (clockwise)
                                    {
                                        arcOrigin.x = Math.Cos(startAngle) * radius + centerX;
                                        arcOrigin.y = Math.Sin(startAngle) * radius + centerY;
                                    }
                                    else
                                    {
                                        arcOrigin.x = Math.Cos(endAngle) * radius + centerX;
                                        arcOrigin.y = Math.Sin(endAngle) * radius + centerY;
                                    }
                                }

                                i += 5;
                                state.IsDrawing = true;
                                continue;
                            }

                        case 12:
                            {
                                Point3D chordOrigin = state.GetCurrentPosition();
                                // Since ToSigned yields -128 to 127, the bulge ranges from about
                                // -1.008 up to exactly 1.
                                bulge = ToSigned(glyph.Data[i + 3]) / 127.0;
                                deltaX = ToSigned(glyph.Data[i + 1]) * state.Scale;
                                deltaY = ToSigned(glyph.Data[i + 2]) * state.Scale;
                                chordLength = Math.Sqrt(deltaX * deltaX + deltaY * deltaY);
                                if (bulge != 0)
                                {
                                    DrawBulgeArc(context, renderer, state, ref chordOrigin);
                                }
                                else if (state.IsDrawing)
                                {
                                    state.LineTo(context, renderer, deltaX + chordOrigin.x, deltaY + chordOrigin.y);
                                }
                                i += 3;
                                state.IsDrawing = true;
                                continue;
                            }

                        case 13:
                            {
                                Point3D chordOrigin = state.GetCurrentPosition();
                                do
                                {
                                    bulge = ToSigned(glyph.Data[i + 3]) / 127.0;
                                    deltaX = ToSigned(glyph.Data[i + 1]) * state.Scale;
                                    deltaY = ToSigned(glyph.Data[i + 2]) * state.Scale;
                                    chordLength = Math.Sqrt(deltaX * deltaX + deltaY * deltaY);
                                    if (bulge == 0)
                                    {
                                        if (state.IsDrawing) state.LineTo(context, renderer, deltaX + chordOrigin.x, deltaY + chordOrigin.y);
                                    }
                                    else
                                    {
                                        DrawBulgeArc(context, renderer, state, ref chordOrigin);
                                    }
                                    i += 3;
                                }
                                while ((glyph.Data[i + 1] != 0) || (glyph.Data[i + 2] != 0));
                                i += 2;
                                state.IsDrawing = true;
                                continue;
                            }

                        case 14: // point up
                            state.IsDrawing = false;
                            continue;

                        default:
                            {
                                Point3D vectorOrigin = state.GetCurrentPosition();
                                if (state.IsDrawing)
                                {
                                    vectorDirection = ToSigned(glyph.Data[i]) & 0xf;
                                    vectorLength = ((ToSigned(glyph.Data[i]) & 0xf0) >> 4) * state.Scale;
                                    vectorAngle = 0;
                                    directionQuadrant = AngleMath2.Modulo(vectorDirection, 4);
                                    switch (directionQuadrant)
                                    {
                                        case 0:
                                            vectorAngle = Math.PI * 0.5 * (vectorDirection / 4.0);
                                            break;

                                        case 1:
                                            vectorLength *= Math.Sqrt(1.25);
                                            vectorAngle = Math.PI * 0.5 * ((vectorDirection - 1.0) / 4.0) + Math.Atan(0.5);
                                            break;
                                        case 2:
                                            vectorLength *= Math.Sqrt(2);
                                            vectorAngle = Math.PI * 0.5 * ((vectorDirection - 2.0) / 4.0) + Math.PI / 4;
                                            break;
                                        case 3:
                                            vectorLength *= Math.Sqrt(1.25);
                                            vectorAngle = Math.PI * 0.5 * ((vectorDirection - 3.0) / 4.0) + Math.PI * 0.5 - Math.Atan(0.5);
                                            break;
                                    }

                                    state.LineTo(context, renderer, Math.Cos(vectorAngle) * vectorLength + vectorOrigin.x, Math.Sin(vectorAngle) * vectorLength + vectorOrigin.y);
                                }
                                state.IsDrawing = true;
                                break;
                            }
                    }
                }

                // The advance grows by the final pen position only when the program ran. A glyph
                // without data, or one refused by the recursion check, leaves AdvanceX and
                // AdvanceY unchanged.
                state.AdvanceX += state.GetCurrentPosition().x;
                state.AdvanceY += state.GetCurrentPosition().y;

            }


        }

        /// <summary>
        /// Holds the parsed content of one font file: metrics from its header and the glyph table
        /// that DrawCharacter and DrawGlyphAt search. CopyFrom shares instances between VectorFont
        /// objects instead of duplicating them.
        /// </summary>
        [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
        internal class FontData
        {
            /// <summary>
            /// Height in font units that extended glyphs are scaled against. It is 1 until a parser
            /// stores a header byte in it.
            /// </summary>
            internal double ReferenceHeight;
            internal double Spacing;
            internal Glyph[] Glyphs;
            /// <summary>
            /// The extended-format reader fills it from the entries before its directory; the other
            /// two readers leave it null.
            /// </summary>
            internal GlyphDirectoryEntry[] AuxiliaryEntries;

            /// <summary>
            /// ReferenceHeight starts at 1, so a format-two header shorter than four bytes still
            /// leaves a nonzero divisor.
            /// </summary>
            public FontData()
            {
                ReferenceHeight = 1;
            }

            /// <summary>
            /// Validates the nested type against the same license provider as VectorFont, once,
            /// before the type is first used.
            /// </summary>
            static FontData()
            {
                LicenseManager.Validate(typeof(VectorFont.FontData));
            }
        }
    }
}
