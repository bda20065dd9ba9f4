/*
 * Parses a string of backslash format codes and brace groups into a tree of nodes, turns that tree
 * into flat text segments that each own an sdText, and then wraps, stacks, positions and draws
 * those segments. ParseContent fills Blocks with brace groups and Runs with plain text that
 * carries the style in effect when it was read. CollectDescendants flattens the tree, and
 * RebuildSegments or RemoveEmptySegments fill Segments and drop empty ones. WrapText or
 * WrapObjects then group Segments into Lines, breaking at paragraph starts or at a width limit,
 * and AlignLines, ArrangeLines or PositionSegments give each line a vertical step and move its
 * text objects into place. Many other members loop over Segments to restyle, recolor, transform,
 * measure or draw their text objects, and several of them assume every segment already has one, as
 * ParseText ensures.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Collections;
using System.IO;
using norvoTia.sdGeometry;
using norvoTia.SymbolTable;
using norvoTia.Utility;
using norvoTia.Objects;
using norvoTia.Main;
using norvoTia.Constants;
using norvoTia.External.Rendering;
using Layout;

namespace Layers2
{
    [System.ComponentModel.LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    internal partial class MTextNode
    {
        #region Paste
        /// <summary>
        /// Passes the flag to SetPurged on each segment's text object. Segments without a text
        /// object are skipped, and nodes in Blocks or Runs are not visited.
        /// </summary>
        internal void SetTextVisibility(bool purged)
        {
            foreach (MTextNode e in Segments)
            {
                if (e.TextObject != null)
                {
                    e.TextObject.SetPurged(purged);
                }
            }
        }
        #endregion

        #region Property

        /// <summary>
        /// Rows of segments built by WrapText or WrapObjects, cleared and refilled on every wrap.
        /// The layout methods read item offsets from these rows, and ComputeBounds measures them.
        /// </summary>
        internal System.Collections.Generic.List<StackLayout> Lines = new System.Collections.Generic.List<StackLayout>();
        #endregion

        #region Constructor/Destructor
        /// <summary>
        /// Sets the defaults that every parsed node starts from. Height -1 marks the height as
        /// unset until CreateTextObject fills it, and DrawArea stays null. Unlike the draw-area
        /// constructor, this one does not add to InstanceCount.
        /// </summary>
        public MTextNode()
        {
            TextColor = Color.White;
            FontFile = "";
            Text = "";
            Scale = 1;
            HeightRatio = 1;
            Height = -1;
            ObliqueAngle = 1.0;
        }
        /// <summary>
        /// Counts only the nodes made with the draw-area constructor. Nothing in this class ever
        /// lowers it, Release included.
        /// </summary>
        public static int InstanceCount = 0;
        public MTextNode(sdDrawArea whichDrawArea)
        {
            TextColor = Color.White;
            FontFile = "";
            Text = "";
            Scale = 1;
            HeightRatio = 1;
            Height = -1;
            ObliqueAngle = 1.0;

            DrawArea = whichDrawArea;
            InstanceCount++;
        }
        /// <summary>
        /// Releases nested blocks, runs and segments depth-first, then disposes this node's own
        /// text object and drops its draw-area and owning-entity references. CreateTextObject and
        /// ApplyColor need those references set again before the node can build or color text.
        /// </summary>
        public void Release()
        {
            foreach (MTextNode block in Blocks)
            {
                block.Release();

            }
            foreach (MTextNode run in Runs)
            {
                run.Release();

            }
            foreach (MTextNode segment in Segments)
            {
                segment.Release();

            }
            DrawArea = null;
            if (TextObject != null)
            {
                TextObject.Dispose(true);
                TextObject = null;
            }
            SourceEntity = null;
        }
        #endregion

        #region Data
        /// <summary>
        /// OffsetX and OffsetY give the segment's position inside the laid-out text. WrapText and
        /// WrapObjects set OffsetX to the running width of the earlier segments on the same line,
        /// and ArrangeLines and PositionSegments read both offsets when they place the text object.
        /// </summary>
        public double OffsetX;
        public double OffsetY;
        /// <summary>
        /// Child nodes for brace groups, in the order ParseContent closed them. The list is
        /// private, so outside code reaches their runs only through CollectDescendants.
        /// </summary>
        private System.Collections.ArrayList Blocks = new ArrayList();
        /// <summary>
        /// Plain-text nodes parsed at this level, each a snapshot of the style in effect when its
        /// text was read. CopyTo also appends its target here.
        /// </summary>
        public System.Collections.ArrayList Runs = new ArrayList();
        //子節点（文字リスト）
        internal System.Collections.ArrayList Segments = new ArrayList();
        //sdDrawAreaへの参照。新規に加えられた文字のレイアウト長計算や新規図形
        //定義のために利用される。
        internal sdDrawArea DrawArea = null;
        /// <summary>
        /// The drawable text built by CreateTextObject. It is null before that call and after
        /// Release, and many loops below skip segments whose TextObject is null.
        /// </summary>
        internal sdText TextObject = null;
        /// <summary>
        /// Points set by ComputeBounds, two per line. Draw draws them as lines whenever the array
        /// is not null.
        /// </summary>
        internal Point3D[] Outline = null;
        internal Color TextColor;//色
        internal bool IsBoldStyle = false;
        internal bool IsItalicStyle = false;
        /// <summary>
        /// Indexed color stored next to TextColor. ApplyColor uses it to choose by-block (0),
        /// by-layer (-1 or 256) or an explicit color.
        /// </summary>
        internal int ColorIndex;//色番号
        /// <summary>
        /// Number of paragraph codes read since the previous run. WrapText and WrapObjects copy it
        /// into the GapCount of the line that this segment starts.
        /// </summary>
        internal int Level = 0;
        internal bool NewParagraph = false; //段落先頭文字か否か
        internal string FontFile = "";//外部フォント
        internal double LineSpacing = 0;
        internal double TrackingSpacing = 0;
        public string Text = "";//文字列
        internal double Scale = 1;//幅係数
        internal double HeightRatio = 1;//高さ比率
        /// <summary>
        /// A negative value means no height was given; CreateTextObject then takes the height
        /// passed to it.
        /// </summary>
        internal double Height = -1; //文字高さ
        internal double ObliqueAngle = 1.0;
        internal int Justification = 0;//文字配置位置
        internal double Tracking = 0;
        internal norvoTia.Objects.sdBase SourceEntity; //このオブジェクトの所属オブジェクト
        internal bool IsUnderlined = false;
        #endregion

        #region コピー
        /// <summary>
        /// Copies the style fields and deep-clones Segments. It does not copy ColorIndex, Level,
        /// IsUnderlined, SourceEntity, Blocks, Runs or the text object, so the cloned segments need
        /// a SourceEntity and a CreateTextObject call before they can be drawn.
        /// </summary>
        internal MTextNode Clone()
        {
            MTextNode copy = new MTextNode();
            copy.Text = Text;
            copy.DrawArea = DrawArea;
            copy.IsBoldStyle = IsBoldStyle;
            copy.IsItalicStyle = IsItalicStyle;
            copy.TextColor = TextColor;
            copy.NewParagraph = NewParagraph;
            copy.FontFile = FontFile;
            copy.LineSpacing = LineSpacing;
            copy.TrackingSpacing = TrackingSpacing;
            copy.Scale = Scale;
            copy.HeightRatio = HeightRatio;
            copy.Height = Height;
            copy.ObliqueAngle = ObliqueAngle;
            copy.Justification = Justification;
            copy.Tracking = Tracking;
            foreach (MTextNode e in Segments)
            {
                copy.Segments.Add(e.Clone());
            }
            return copy;
        }
        #endregion

        #region 文字列解釈
        /// <summary>
        /// Reads characters up to the next ';' and skips each '|' code together with the character
        /// after its letter. Without a ';' it stops at the end of the string, leaving i there.
        /// </summary>
        internal string ReadToken(string s, ref int i)
        {
            char[] buffer = new char[s.Length];
            int j = 0;
            do
            {
                // If '|' is followed by any other letter, only the '|' is dropped here and that
                // letter is copied on the next pass.
                if (s[i] == '|')
                {
                    i++;
                    if (s[i] == 'b')
                    {
                        i++;
                        i++;
                    }
                    else if (s[i] == 'i')
                    {
                        i++;
                        i++;
                    }
                    else if (s[i] == 'c')
                    {
                        i++;
                        i++;
                    }
                    else if (s[i] == 'p')
                    {
                        i++;
                        i++;
                    }
                }
                else
                {
                    buffer[j++] = s[i];
                    i++;
                }
            } while (i < s.Length && s[i] != ';');
            return new string(buffer, 0, j);
        }

        /// <summary>
        /// Reads a font-file argument: it copies characters until a ';' or a backslash that starts
        /// a new code, dropping '|' codes along the way. On ';' it stops with i on the ';', which
        /// the caller's index++ then skips. On a new code it steps i back one, so the caller's
        /// index++ lands on that backslash. If the string runs out first, i ends equal to its
        /// length.
        /// </summary>
        internal string ReadText(string s, ref int i)
        {
            char[] buffer = new char[s.Length];
            int j = 0;
            do
            {
                if (s[i] == '|')
                {
                    i++;
                    if (s[i] == 'b')
                    {
                        i++;
                        i++;
                    }
                    else if (s[i] == 'i')
                    {
                        i++;
                        i++;
                    }
                    else if (s[i] == 'c')
                    {
                        i++;
                        i++;
                    }
                    else if (s[i] == 'p')
                    {
                        // Unlike ReadToken, a '|p' code carries a number here, and ReadInt
                        // consumes it up to its ';'.
                        i++;
                        ReadInt(s, ref i);
                    }
                }
                else
                {
                    if (s[i] == ';')
                        break;
                    else if (s[i] == '\\' && s[i + 1] != '\\')
                    {
                        // A doubled backslash does not stop the read, so the first backslash is
                        // copied as text; a single backslash stops it.
                        i--;
                        break;
                    }
                    buffer[j++] = s[i];
                    i++;
                }
            } while (i < s.Length);
            return new string(buffer, 0, j);
        }

        /// <summary>
        /// Reads a number up to ';' or a brace. An 'x' anywhere sets bx and is dropped, so "2x"
        /// returns 2 with bx true. An empty or non-numeric field makes double.Parse throw, and the
        /// number is read in the invariant culture.
        /// </summary>
        internal double ReadNumber(string s, ref int i, out bool bx)
        {
            bx = false;
            char[] buffer = new char[s.Length];
            int j = 0;
            do
            {
                if (s[i] == ';')
                    break;
                if (s[i] == '{' || s[i] == '}')
                {
                    // Stepping back one leaves the brace for the caller: ParseContent's index++
                    // moves onto it, so the group opens or closes there.
                    i--;
                    break;
                }
                else if (s[i] != 'x')
                    buffer[j++] = s[i];
                else
                    bx = true;
                i++;
            } while (i < s.Length);
            string text = new string(buffer, 0, j);
            return double.Parse(text, System.Globalization.CultureInfo.InvariantCulture);
        }
        /// <summary>
        /// Uses the same stopping rules as ReadNumber but has no 'x' flag and uses int.TryParse, so
        /// an empty or non-numeric field gives 0 instead of throwing. For example, "\C;" gives
        /// color index 0, which ApplyColor treats as by-block.
        /// </summary>
        internal int ReadInt(string s, ref int i)
        {
            char[] buffer = new char[s.Length];
            int j = 0;
            do
            {
                if (s[i] == ';')
                    break;
                if (s[i] == '{' || s[i] == '}')
                {
                    i--;
                    break;
                }
                buffer[j++] = s[i++];
            } while (i < s.Length);
            string text = new string(buffer, 0, j);
            int value = 0;
            int.TryParse(text, out value);

            return value;
        }
        /// <summary>
        /// Copies plain text until any backslash or brace, then steps i back one so the caller's
        /// index++ lands on that character; at the end of the string i is left at its length. If a
        /// backslash is the very last character, the look-ahead at s[i + 1] throws; the exception
        /// is logged and the text read so far is returned.
        /// </summary>
        internal string ReadSegmentText(string s, ref int i)
        {
            char[] buffer = new char[s.Length + 1];
            int j = 0;
            try
            {
                do
                {
                    if (s[i] == '\\' && s[i + 1] != '\\')
                    {
                        i--;
                        break;
                    }
                    if (s[i] == '{' || s[i] == '}' || s[i] == '\\')
                    {
                        i--;
                        break;
                    }
                    buffer[j++] = s[i++];
                } while (i < s.Length);
            }
            catch (Exception err)
            {
                new norvoTia.Diagnostics.BugLogger(err);
            }
            string text = new string(buffer, 0, j);
            return text;
        }
        /// <summary>
        /// Maps an indexed color to an RGB value through the DXF reader, using this node's draw
        /// area.
        /// </summary>
        private Color GetColor(int p)
        {
            return DxfImport.DxfEntityReader.GetColorByIndex(p, DrawArea);
        }


        #endregion

        /// <summary>
        /// Walks the string from index, updating this node's style fields as codes appear, opening
        /// a child node for each '{' and adding a run for each stretch of plain text. Every branch
        /// leaves index on the last character it used, because the index++ at the bottom of the
        /// loop moves past it. Returns this at the matching '}', with index left on the brace, and
        /// returns null when the string ends first, so an unclosed group is never added to Blocks.
        /// </summary>
        public MTextNode ParseContent(string stContext, ref int index)
        {
            // Every occurrence of one string-table entry is replaced with another before reading.
            // Nested calls repeat the replacement on the already-replaced string they receive.
            stContext = stContext.Replace(Resources.StringTable.GetString2(40024), Resources.StringTable.GetString2(16422));
            // Counts paragraph codes since the last run. The count becomes the Level of the next
            // run, or of a nested group's first run.
            int e = 0;
            while (index < stContext.Length)
            {
                // If the backslash is followed by a letter not handled below, only the backslash
                // is consumed, and that letter is then read as text.
                if (stContext[index] == '\\')
                {
                    if (stContext[index + 1] == 'A')
                    {
                        // A code with an argument skips the backslash and the letter, reads up to
                        // ';', and the index++ at the bottom steps over the ';'. For example,
                        // "\A1;" sets Justification to 1 and leaves index just past the ';'.
                        index += 2;
                        Justification = ReadInt(stContext, ref index);
                    }
                    else if (stContext[index + 1] == 'C')
                    {
                        index += 2;
                        int s = ReadInt(stContext, ref index);
                        TextColor = GetColor(s);
                        ColorIndex = s;
                    }
                    else if (stContext[index + 1] == 'c')
                    {
                        index += 2;
                        int s = ReadInt(stContext, ref index);
                        TextColor = GetColor(s);
                        ColorIndex = s;
                    }
                    else if (stContext[index + 1] == 'F')
                    {
                        index += 2;
                        FontFile = ReadText(stContext, ref index);

                    }
                    else if (stContext[index + 1] == 'f')
                    {
                        index += 2;
                        FontFile = ReadText(stContext, ref index);

                    }
                    else if (stContext[index + 1] == 'H')
                    {
                        index += 2;
                        bool bx;
                        // A trailing x makes the height relative. "\H0.5x;" multiplies HeightRatio
                        // by 0.5, so CreateTextObject draws at half of Height, while "\H2.5;" sets
                        // Height directly.
                        double d = ReadNumber(stContext, ref index, out bx);
                        if (bx)
                            HeightRatio *= d;

                        else
                            Height = d;
                    }
                    else if (stContext[index + 1] == 'L')
                    {
                        // A code without an argument adds only 1, because the index++ at the
                        // bottom takes the second step. Underline stays set for the runs read
                        // after it at this level.
                        index += 1;
                        IsUnderlined = true;
                    }
                    else if (stContext[index + 1] == 'l')
                        index += 1;
                    else if (stContext[index + 1] == 'M') index += 1;
                    else if (stContext[index + 1] == 'O') index += 1;
                    else if (stContext[index + 1] == 'o') index += 1;
                    else if (stContext[index + 1] == 'P')
                    {
                        // Marks the next run, or the first run of the next group, as a paragraph
                        // start. e counts repeated codes, so "\P\P" gives that run Level 2.
                        index += 1;
                        NewParagraph = true;
                        e++;
                    }
                    else if (stContext[index + 1] == 'Q')
                    {
                        index += 2;
                        bool bx;
                        // Any 'x' in the number is dropped, and its flag is ignored here.
                        ObliqueAngle = ReadNumber(stContext, ref index, out bx);
                    }
                    else if (stContext[index + 1] == 'S')
                        index += 1;
                    else if (stContext[index + 1] == 'T')
                    {
                        index += 2;
                        bool bx;
                        Tracking = ReadNumber(stContext, ref index, out bx);
                    }
                    else if (stContext[index + 1] == 'U')
                        index += 1;
                    else if (stContext[index + 1] == 'W')
                    {
                        index += 2;
                        bool bx;
                        Scale = ReadNumber(stContext, ref index, out bx);
                    }
                }
                else if (stContext[index] == '{')
                {
                    // The child inherits color, font, height, height ratio and oblique angle.
                    // Width scale, tracking, bold, italic, underline and justification inside the
                    // group start from the constructor defaults.
                    index += 1;
                    MTextNode child = new MTextNode();
                    child.TextColor = TextColor;
                    child.ColorIndex = ColorIndex;
                    child.FontFile = FontFile;
                    child.Height = Height;
                    child.HeightRatio = HeightRatio;
                    child.ObliqueAngle = ObliqueAngle;
                    // The child reads up to its own '}' and leaves index there; the index++ below
                    // then resumes after the brace.
                    MTextNode cr = child.ParseContent(stContext, ref index);
                    if (cr != null)
                    {
                        // A paragraph code read before the group is passed to the group and to its
                        // first run, then cleared so that it applies only once.
                        cr.NewParagraph = NewParagraph;
                        if (cr.Runs.Count > 0)
                        {
                            (cr.Runs[0] as MTextNode).NewParagraph = NewParagraph;
                            (cr.Runs[0] as MTextNode).Level = e;
                        }
                        Blocks.Add(cr);
                        NewParagraph = false;
                    }
                }
                else if (stContext[index] == '}')
                {
                    // index stays on the '}' so that the caller's index++ steps over it.
                    return this;
                }
                else
                {
                    // Each stretch of plain text becomes a run that copies every style field now
                    // in effect, so later codes change only later runs.
                    string ctl = ReadSegmentText(stContext, ref index);

                    MTextNode run = new MTextNode();
                    run.Text = ctl;
                    run.IsBoldStyle = IsBoldStyle;
                    run.IsItalicStyle = IsItalicStyle;
                    run.TextColor = TextColor;
                    run.ColorIndex = ColorIndex;
                    run.NewParagraph = NewParagraph;
                    run.Level = e;
                    run.FontFile = FontFile;
                    run.LineSpacing = LineSpacing;
                    run.TrackingSpacing = TrackingSpacing;
                    run.Scale = Scale;
                    run.HeightRatio = HeightRatio;
                    run.Height = Height;
                    run.ObliqueAngle = ObliqueAngle;
                    run.Justification = Justification;
                    run.Tracking = Tracking;
                    run.IsUnderlined = IsUnderlined;
                    Runs.Add(run);
                    // Paragraph state applies to this run only, and the code counter restarts for
                    // the next paragraph codes.
                    NewParagraph = false;
                    e = 0;
                }
                index++;
            }
            // Reached when the string ends, which is the normal end for the top-level call from
            // ParseText.
            return null;
        }
        /// <summary>
        /// Re-attaches each segment's text object to the new draw area before storing it. Nested
        /// blocks and runs keep their old draw-area reference.
        /// </summary>
        internal void SetDrawArea(sdDrawArea area)
        {
            foreach (MTextNode i in Segments)
            {
                if (i.TextObject != null)
                {
                    i.TextObject.AttachToDocument(area);
                }
            }
            DrawArea = area;
        }

        /// <summary>
        /// Only updates the stored index on each segment; the text objects keep their old color
        /// until ReapplyLineColors runs.
        /// </summary>
        internal void SetColorIndex(int i)
        {
            foreach (MTextNode e in Segments)
                e.ColorIndex = i;
        }
        /// <summary>
        /// Builds this node's text object at the origin; layout moves it later through
        /// SetWorldVertex. The draw area's active layer is switched to the owning entity's layer
        /// around CreateText and restored afterwards, so DrawArea and SourceEntity must both be
        /// set. A font file selects, or adds, a text style named after the file without its
        /// extension, so "fonts/abc.shx" gives "abc".
        /// </summary>
        internal void CreateTextObject(
          double height)
        {
            // A negative Height means no \H code set one, so the caller's default is taken and
            // kept on the node.
            if (Height < 0)
                Height = height;
            string activeLayer = DrawArea.ActiveLayerStr;
            DrawArea.ActiveLayerStr = SourceEntity.LayerName;
            string styleName = Path.GetFileNameWithoutExtension(FontFile);

            sdTextStyle style = null;

            if (FontFile != "")
            {
                style = DrawArea.defaultTextStyles.Find(styleName);

                if (style == null)
                {
                    style = DrawArea.defaultTextStyles.Add(FontFile, styleName, CodePageEnum.ANSI_1200,
                    1.0, 1.0);
                }
            }
            // The drawn height is HeightRatio times Height, so a ratio of 0.5 with Height 2.5
            // gives 1.25. If the product is 0, CreateText falls back to the draw area's active
            // text height.
            TextObject = CreateText(
                Text,
                new Point3D(0, 0, 0),
                HeightRatio * Height,
                Scale,
                TextHoriJustification.Left,
                TextVertJustification.Top,
                0,
                DrawArea);
            DrawArea.ActiveLayerStr = activeLayer;
            if (style != null)
            {
                TextObject.TextStyleData = style;
            }

            ApplyColor(TextObject, ColorIndex);
            // Geometry is rebuilt only for nodes with their own font, after the style was assigned
            // above.
            if (FontFile != "")
            {
                TextObject.RebuildGeometry();
            }

        }
        /// <summary>
        /// Makes a text object in the draw area's active style, and height 0 falls back to the
        /// active text height. After ResetAxes, the four object-space points are shifted by
        /// beginPoint and vertex 0 is set to it. Rotation is set only when non-zero, and Regen runs
        /// last so the geometry reflects all the settings.
        /// </summary>
        public static sdText CreateText(
            string strLine,
            Point3D beginPoint,
            double height,
            double widthRatio,
            TextHoriJustification horiJust,
            TextVertJustification vertJust,
            double angle,
            sdDrawArea whichDrw)
        {
            sdText retval = new sdText(
                strLine,
                beginPoint);
            retval.document = whichDrw;
            retval.SetTextStyle(whichDrw.ActiveTextStyle);
            retval.WidthScale = widthRatio;
            if (height == 0)
                retval.TextHeight = whichDrw.ActiveTextHeight;
            else
                retval.TextHeight = height;
            retval.HorizJustification = horiJust;
            retval.VertJustification = vertJust;
            retval.ResetAxes();
            for (int i = 0; i < 4; i++)
            {
                retval.ocsPoints[i].X += beginPoint.X;
                retval.ocsPoints[i].Y += beginPoint.Y;
                retval.ocsPoints[i].Z += beginPoint.Z;
            }
            retval.VertexList[0] = beginPoint;
            if (angle != 0)
                retval.Rotation = angle;
            retval.Regen();
            return retval;
        }
        /// <summary>
        /// Takes the same steps as CreateText, but with the given style instead of the draw area's
        /// active one.
        /// </summary>
        internal static sdText CreateTextWithStyle(
          string s,
          Point3D p,
          double dw,
          double widthRatio,
          TextHoriJustification horiJust,
          TextVertJustification vertJust,
          double angle,
          sdDrawArea whichDrw, sdTextStyle ts)
        {
            sdText retval = new sdText(
                s,
                p);
            retval.document = whichDrw;
            retval.SetTextStyle(ts);
            retval.WidthScale = widthRatio;
            if (dw == 0)
                retval.TextHeight = whichDrw.ActiveTextHeight;
            else
                retval.TextHeight = dw;
            retval.HorizJustification = horiJust;
            retval.VertJustification = vertJust;
            retval.ResetAxes();
            for (int i = 0; i < 4; i++)
            {
                retval.ocsPoints[i].X += p.X;
                retval.ocsPoints[i].Y += p.Y;
                retval.ocsPoints[i].Z += p.Z;
            }
            retval.VertexList[0] = p;
            if (angle != 0)
                retval.Rotation = angle;
            retval.Regen();
            return retval;
        }

        /// <summary>
        /// Puts each segment's stored ColorIndex back onto its text object, for example after
        /// SetColorIndex.
        /// </summary>
        internal void ReapplyLineColors()
        {
            foreach (MTextNode e in Segments)
            {
                if (e.TextObject != null)
                {
                    e.ApplyColor(e.TextObject, e.ColorIndex);
                }
            }
        }
        //色を何番にするか
        public void ApplyColor(sdBase s, int index)
        {

            // Index 0 means by-block and copies the owning entity's RGB; -1 or 256 means by-layer;
            // any other index becomes an explicit color looked up for the owning entity's
            // document. SourceEntity must be set in every case except by-layer.
            if (index == 0)
            {
                s.LineColor.ByColor = ByType.ByBlock;
                s.LineColor.RGBColor = SourceEntity.LineColor.RGBColor;
            }

            else if ((index == -1) || (index == 256))
            {
                s.LineColor.ByColor = ByType.ByLayer;
            }
            else
            {
                s.LineColor.ByColor = ByType.ByOwn;
                s.LineColor.RGBColor
                = DxfImport.DxfEntityReader.GetColorByIndex(index, SourceEntity.Document);
            }
        }
        /// <summary>
        /// Multiplies each nested group's width scale by r, then recurses with that group's new
        /// scale, so the factors compound with depth; each group's own runs are multiplied by r.
        /// Example: with r 2, a group whose \W gave 1.5 becomes 3, a run in it read at 1.5 becomes
        /// 3, and a group nested inside it at scale 1 becomes 3, with its runs multiplied by 3.
        /// Runs directly on this node are not changed.
        /// </summary>
        internal void ScaleWidths(double r)
        {
            for (int i = 0; i < Blocks.Count; i++)
            {
                MTextNode block = Blocks[i] as MTextNode;
                block.Scale *= r;

                block.ScaleWidths(block.Scale);

                for (int j = 0; j < block.Runs.Count; j++)
                {
                    MTextNode run = block.Runs[j] as MTextNode;
                    run.Scale *= r;
                }

            }

        }

        /// <summary>
        /// Distance from Corners[0] to Corners[1] of the text object, or 0 when none exists yet.
        /// </summary>
        internal double GetBaseLength()
        {
            if (TextObject == null)
                return 0;

            double length = TextObject.Corners[0].Distance(
                TextObject.Corners[1]);
            return length;
        }
        /// <summary>
        /// Distance from Corners[0] to Corners[3] of the text object, or 0 when none exists yet.
        /// </summary>
        internal double GetDiagonalLength()
        {
            if (TextObject == null)
                return 0;

            double length = TextObject.Corners[0].Distance(
                TextObject.Corners[3]);
            return length;
        }

        /// <summary>
        /// Moves the text object's first world vertex; a node without a text object is left alone.
        /// </summary>
        internal void SetOrigin(Point3D BeginPoint)
        {
            if (TextObject == null)
                return;
            TextObject.SetWorldVertex(0, BeginPoint);
        }

        #region テキスト要素を列挙する
        /// <summary>
        /// Appends this node's runs first and then each group's runs, depth-first, so the order
        /// follows nesting rather than position in the text: "a{b}c" gives a, c, b.
        /// </summary>
        public void CollectDescendants(System.Collections.ArrayList l)
        {
            foreach (MTextNode run in Runs)
            {
                l.Add(run);
            }
            foreach (MTextNode block in Blocks)
            {
                block.CollectDescendants(l);
            }
        }
        #endregion
        /// <summary>
        /// Copies the style fields and the owning entity to target, leaving its text and text
        /// object unchanged, and also appends target to this node's Runs.
        /// </summary>
        internal void CopyTo(MTextNode target)
        {
            target.SourceEntity = SourceEntity;
            target.IsBoldStyle = IsBoldStyle;
            target.IsItalicStyle = IsItalicStyle;
            target.TextColor = TextColor;
            target.ColorIndex = ColorIndex;
            target.NewParagraph = NewParagraph;
            target.Level = Level;
            target.FontFile = FontFile;
            target.LineSpacing = LineSpacing;
            target.TrackingSpacing = TrackingSpacing;
            target.Scale = Scale;
            target.HeightRatio = HeightRatio;
            target.Height = Height;
            target.ObliqueAngle = ObliqueAngle;
            target.Justification = Justification;
            target.Tracking = Tracking;
            Runs.Add(target);
        }

        /// <summary>
        /// Splits on any character of a string-table entry into at most 100 parts; the last part
        /// holds the rest of the string.
        /// </summary>
        private string[] SplitLines(string s)
        {
            string separators = Resources.StringTable.GetString2(90);
            return s.Split(separators.ToCharArray(), 100);
        }
        /// <summary>
        /// Applies the matrix to every segment's text object, so each segment must already have
        /// one.
        /// </summary>
        internal void ApplyTransform(sdMatrix matrix)
        {
            foreach (MTextNode z in Segments)
            {
                z.TextObject.ApplyMatrix(matrix);
            }
        }

        /// <summary>
        /// Updates the bounds of every segment's text object, so each segment must already have
        /// one.
        /// </summary>
        internal void RefreshTextObjects()
        {
            foreach (MTextNode z in Segments)
                z.TextObject.UpdateBounds();
        }

        #region Layout
        /// <summary>
        /// Flattens the tree with CollectDescendants and lets each run append its segments, then
        /// builds a text object for each segment, with height as the default. Segments with empty
        /// text are removed instead of built.
        /// </summary>
        internal void RebuildSegments(
          double height,
          norvoTia.Objects.sdBase parent)
        {
            ArrayList arr = new ArrayList();
            CollectDescendants(arr);
            foreach (MTextNode run in arr)
            {
                run.AppendSegments(Segments);
            }
            // Walking backwards keeps RemoveAt from shifting entries that have not been visited
            // yet; it also means text objects are created from last to first.
            for (int i = Segments.Count - 1; i >= 0; i--)
            {
                MTextNode segment = Segments[i] as MTextNode;
                if (segment.Text == "")
                {
                    Segments.RemoveAt(i);
                }
                else
                {
                    segment.DrawArea = DrawArea;
                    segment.SourceEntity = parent;
                    segment.CreateTextObject(height);
                }
            }
        }
        /// <summary>
        /// Returns true when s contains at least one of the separator characters.
        /// </summary>
        internal bool TrySplitLines(string s, out string[] s2)
        {
            string separators = Resources.StringTable.GetString2(40042);
            // Only the first break splits: the second part keeps the later breaks as they were.
            s2 = s.Split(separators.ToCharArray(), 2);
            if (s2.Length > 1)
                return true;
            return false;
        }
        /// <summary>
        /// Keeps the first part and joins all the rest. TrySplitLines gives at most two parts, so
        /// the rest comes whole with its breaks: lines a, b, c give {"a", b break c}. Callers
        /// pass at least two parts, so sv[1] is never left null.
        /// </summary>
        internal string[] MergeSplitParts(string[] s)
        {
            string[] sv = new string[2];
            sv[0] = s[0];
            for (int i = 1; i < s.Length; i++)
            {
                sv[1] += s[i];
            }
            return sv;
        }
        /// <summary>
        /// Splits the first segment whose text holds a break character into the text before the
        /// break, a node holding the break string, and the text after it, inserting the new nodes
        /// right after the segment. Example: segment 3 holding "ab", a break and "cd" becomes "ab"
        /// at 3, the break at 4 and "cd" at 5, and the break node is returned. Only one break is
        /// handled per call; later breaks stay in the tail.
        /// </summary>
        internal MTextNode SplitAtBreak()
        {
            if (Segments.Count == 0)
                return null;
            // The first segment's style is captured before any change and reapplied on both exits
            // to all segments without their own font. The first segment must have a text object.
            sdTextStyle firstStyle = (Segments[0] as MTextNode).TextObject.TextStyleData;

            int position = 0;
            foreach (MTextNode segment in Segments)
            {
                string[] parts = null;
                if (segment.TrySplitLines(segment.Text, out parts))
                {
                    string[] merged = MergeSplitParts(parts);
                    int insertAt = position;
                    MTextNode cr1 = null;
                    if (merged[0] != "")
                    {
                        segment.Text = merged[0];
                        segment.TextObject.Dispose(true);
                        segment.CreateTextObject(segment.Height);
                        cr1 = new MTextNode();
                        // CopyTo also adds the new node to the segment's Runs.
                        segment.CopyTo(cr1);
                        cr1.DrawArea = DrawArea;
                        cr1.Text = Resources.StringTable.GetString2(40042);
                        insertAt++;
                        Segments.Insert(insertAt, cr1);
                        cr1.CreateTextObject(segment.Height);
                    }
                    else
                    {
                        // When the break comes first, the segment keeps empty text and is itself
                        // returned, and no break node is inserted.
                        segment.Text = merged[0];
                        segment.TextObject.Dispose(true);
                        segment.CreateTextObject(segment.Height);
                        cr1 = segment;
                    }
                    if (merged[1] != "")
                    {
                        MTextNode cr2 = new MTextNode();
                        segment.CopyTo(cr2);
                        cr2.DrawArea = DrawArea;
                        cr2.Text = merged[1];
                        insertAt++;
                        Segments.Insert(insertAt, cr2);
                        cr2.CreateTextObject(segment.Height);
                        // The tail continues the same paragraph, so it does not start a new line
                        // of its own.
                        cr2.NewParagraph = false;
                    }
                    ApplyFontStyle(firstStyle);
                    // Returning right after the inserts ends the foreach before it advances over
                    // the changed list, which ArrayList's enumerator would reject with an
                    // exception.
                    return cr1;
                }
                position++;
            }
            ApplyFontStyle(firstStyle);
            return null;
        }
        /// <summary>
        /// Resets the axes of every segment's text object, so each segment must already have one.
        /// </summary>
        internal void LayoutSegments()
        {
            foreach (MTextNode z in Segments)
                z.TextObject.ResetAxes();
        }
        /// <summary>
        /// Runs the full path from string to drawable segments: it parses from the start, scales
        /// the groups' widths by the top-level scale, then builds segments with d as the height for
        /// nodes without \H. Widths are scaled before RebuildSegments builds the segments and their
        /// text objects.
        /// </summary>
        internal void ParseText(string s, double d, norvoTia.Objects.sdBase parent)
        {
            int index = 0;
            ParseContent(s, ref index);
            ScaleWidths(Scale);
            RebuildSegments(d, parent);        
        }
        /// <summary>
        /// When the first group is underlined, gives each line two points: the min point and the
        /// lower-right point of the box around its items' text. Without underline, Outline becomes
        /// an empty array; with no groups, it is left as it was.
        /// </summary>
        internal void ComputeBounds()
        {
            if (Blocks.Count > 0)
            {
                Outline = null;
                Point3DList pts1 = new Point3DList();
                MTextNode tc = Blocks[0] as MTextNode;
                if (tc.IsUnderlined)
                {
                    for (int i = 0; i < Lines.Count; i++)
                    {
                        Point3DList pts2 = new Point3DList();
                        for (int j = 0; j < Lines[i].Items.Count; j++)
                        {
                            sdText sdt = Lines[i].Items[j].TextObject;
                            string txt = sdt.Text;
                            if (j == Lines[i].Items.Count - 1)
                            {
                                // The last item of each line is measured with the characters of
                                // one string-table entry removed from its text, and its original
                                // text is put back right after measuring.
                                sdt.Text = sdt.Text.Replace(Resources.StringTable.GetString2(90), "");
                            }

                            if (sdt != null)
                            {
                                sdBox box = sdt.GetBoundingBox();
                                pts2.Add(box.max);
                                pts2.Add(box.min);
                            }
                            if (j == Lines[i].Items.Count - 1)
                                sdt.Text = txt;
                        }
                        sdBox box1 = new sdBox();
                        box1.SetBoundingBox(pts2, pts2.Count);
                        pts1.Add(box1.min);
                        pts1.Add(box1.GetLowerRight());
                    }
                }

                Outline = pts1.ToArray();
            }
        }
        /// <summary>
        /// Does the same flattening as RebuildSegments, but only removes empty segments and creates
        /// no text objects.
        /// </summary>
        internal void RemoveEmptySegments(double dd)
        {
            ArrayList arr = new ArrayList();
            CollectDescendants(arr);
            foreach (MTextNode run in arr)
            {
                run.AppendSegments(Segments);
            }
            for (int i = Segments.Count - 1; i >= 0; i--)
            {
                MTextNode segment = Segments[i] as MTextNode;
                if (segment.Text == "")
                {
                    Segments.RemoveAt(i);
                }
            }
        }
        /// <summary>
        /// Stacks the lines from y = 0, with each StackLayout returning its vertical step and
        /// updating the running height. Every item's text object is then placed at its offsets plus
        /// the line's justification offset. parent must be an sdMText, since its Height and
        /// alignment are read.
        /// </summary>
        internal void ArrangeLines(double w, norvoTia.Objects.sdBase parent)
        {
            double y = 0;

            if (Lines.Count == 0) return;

            double height = Lines[0].GetNegativeHeight();
            for (int i = 0; i < Lines.Count; i++)
            {
                // The modulo makes the last line use the first line's height as its next-line
                // height.
                double nextHeight = Lines[(i + 1) % Lines.Count].GetNegativeHeight();
                double step = Lines[i].StackWithHeight(
                    y,
                    w,
                    ref height,
                    (parent as sdMText).Height,
                    nextHeight);
                y += step;             
            }
            for (int i = 0; i < Lines.Count; i++)
            {
                if (Lines[i].Items.Count != 0)
                {
                    double offset = GetJustificationOffset(parent as sdMText, Lines[i]);
                    for (int j = 0; j < Lines[i].Items.Count; j++)
                    {
                        MTextNode tc = Lines[i].Items[j];
                        tc.TextObject.SetWorldVertex(0,
                            new Point3D(tc.OffsetX + offset, tc.OffsetY, 0));
                    }
                }
            }
        }
        /// <summary>
        /// Fills lines greedily, using widths from a bitmap text style: segments go onto the
        /// current line until one starts a paragraph or would pass foldw. A width break happens
        /// only when the line already has content and foldw is not 0, so 0 turns width wrapping off
        /// and an over-wide segment still sits alone on its line. Example: with foldw 10 and widths
        /// 4, 4, 4, the first two go at x 0 and 4, and the third starts a new line at x 0.
        /// </summary>
        public void WrapText(double w, ref double foldw, norvoTia.SymbolTable.sdBitTextStyle btextSt)
        {
            // Collects the segments and drops empty ones before wrapping.
            RemoveEmptySegments(1);
            Lines.Clear();

            double x = 0;
            StackLayout line = new StackLayout();

            // The first line exists before the loop starts, so a paragraph start on the very first
            // segment leaves that line empty.
            Lines.Add(line);


            for (int i = 0; i < Segments.Count; i++)
            {
                MTextNode segment = Segments[i] as MTextNode;
                bool canBreak = true;
                double width = btextSt.GetTextWidth(segment.Text);
                if (segment.NewParagraph)
                {
                    x = 0;
                    line = new StackLayout();
                    // The new line takes the paragraph-code count as its gap count.
                    line.GapCount = segment.Level;
                    Lines.Add(line);
                }
                else if (x + width > foldw)
                {
                    if (canBreak && (x > 0) && (foldw != 0))
                    {
                        x = 0;
                        line = new StackLayout();
                        Lines.Add(line);
                    }
                }

                segment.OffsetX = x;
       
                x += System.Math.Abs(btextSt.GetTextWidth(segment.Text));
                line.Items.Add(segment);
            }
            AlignLines(w, btextSt);
        }
        /// <summary>
        /// Fills lines greedily like WrapText, but each width is the horizontal distance from the
        /// text object's first vertex to Corners[1], and the break test subtracts the object's
        /// ScaledWidth from the candidate width. Segments without a text object are skipped and
        /// never placed on a line. ArrangeLines then stacks and justifies the lines.
        /// </summary>
        internal void WrapObjects(double f, ref double fold, norvoTia.Objects.sdBase parent)
        {                  
            Lines.Clear();

            double x = 0;
            StackLayout line = new StackLayout();

            Lines.Add(line);

            for (int i = 0; i < Segments.Count; i++)
            {
                MTextNode segment = Segments[i] as MTextNode;
                if (segment.TextObject != null)
                {
                    bool canBreak = true;
                    double width = System.Math.Abs(segment.TextObject.Corners[1].x - segment.TextObject.VertexList[0].x);
                    if (segment.NewParagraph)
                    {
                        x = 0;
                        line = new StackLayout();
                        line.GapCount = segment.Level;
                        Lines.Add(line);
                    }
                    else if (x + width - segment.TextObject.ScaledWidth > f)
                    {
                        if (canBreak && (x > 0) && (f != 0))
                        {
                            x = 0;
                            line = new StackLayout();
                            Lines.Add(line);
                        }
                    }
                    segment.OffsetX = x;
                    x += System.Math.Abs(segment.TextObject.Corners[1].x - segment.TextObject.VertexList[0].x);
                    line.Items.Add(segment);
                }
            }
            ArrangeLines(f, parent);
            // When fold equals 1000000, it is lowered to the largest right edge among the last
            // items of non-empty lines if that edge is smaller, and returned through ref.
            if (fold == 1000000)
            {
                double maxX = 0;
                for (int i = 0; i < Lines.Count; i++)
                {
                    if (Lines[i].Items.Count != 0)
                    {
                        GetJustificationOffset(
                            parent as sdMText, Lines[i]);
                        MTextNode last = Lines[i].Items[Lines[i].Items.Count - 1];
                        norvoTia.Utility.sdBox bbox1 = last.TextObject.GetBoundingBox();
                        if (bbox1.max.x > maxX)
                        {
                            maxX = bbox1.max.x;                          
                        }                        
                    }
                }
                if (maxX < fold)
                    fold = maxX;
            }
        }

        /// <summary>
        /// Stacks the lines from y = 0 using heights measured with the bitmap style, as
        /// ArrangeLines does, but places no text objects. The running height is passed both by
        /// reference and as a value; the value is read before the call.
        /// </summary>
        internal void AlignLines(double dd, norvoTia.SymbolTable.sdBitTextStyle bsd)
        {
            double y = 0;
            if (Lines.Count == 0) 
                return;
   
            double height = Lines[0].GetNegativeTextHeight(bsd);
            for (int i = 0; i < Lines.Count; i++)
            {    
                double nextHeight = Lines[(i + 1) % Lines.Count].GetNegativeTextHeight(bsd);
                double step = Lines[i].StackWithText(
                    y,
                    dd,
                    ref height,
                    height,
                    nextHeight,
                    bsd);
                y += step;
            }
        }
        /// <summary>
        /// Returns the shift that, added to each item's OffsetX, aligns the line within
        /// mtext.RectWidth; left alignments give 0. For centre and right, the line width is the
        /// last item's end minus the first item's start. Example: with RectWidth 100 and items from
        /// 0 to 30 plus a last length of 10, the width is 40, so centre gives 30 and right gives
        /// 60. The line needs at least one item, and any other alignment gives 0.
        /// </summary>
        internal double GetJustificationOffset(
            norvoTia.Objects.sdMText mtext,            
            StackLayout line)
        {
            TextJustification align = mtext.Align;

            if (align == TextJustification.topLeft
                || align == TextJustification.left
                || align == TextJustification.middleLeft
                || align == TextJustification.bottomLeft)
            {
                return 0;
            }
            else if (align == TextJustification.topCenter
                || align == TextJustification.center
                || align == TextJustification.middleCenter
                || align == TextJustification.bottomCenter)

            {
                double lineWidth = 
                    line.Items[line.Items.Count - 1].OffsetX +
                    line.Items[line.Items.Count - 1].TextObject.Length -
                    line.Items[0].OffsetX;
                double gap = (mtext.RectWidth - lineWidth) / 2.0;
                // Subtracting the first item's offset also pulls back a line that starts past 0,
                // so the line starts exactly at the gap.
                gap -= line.Items[0].OffsetX;
                return gap;
            }
            else if (align == TextJustification.topRight
                    || align == TextJustification.right
                    || align == TextJustification.middleRight
                    || align == TextJustification.bottomRight)
            {               
                double lineWidth =
                    line.Items[line.Items.Count - 1].OffsetX +
                    line.Items[line.Items.Count - 1].TextObject.Length -
                    line.Items[0].OffsetX;
                double gap = mtext.RectWidth - lineWidth;
                gap -= line.Items[0].OffsetX;
                return gap;
            }
            return 0;
        }
        /// <summary>
        /// Stacks the lines with ArrangeItems from y = 0, then moves each text object to its plain
        /// offsets; unlike ArrangeLines, it applies no justification.
        /// </summary>
        internal void PositionSegments(double w)
        {
            double y = 0;

            for (int i = 0; i < Lines.Count; i++)
            {
                double step = Lines[i].ArrangeItems(
                    y,
                    w);
                y += step;
            }

            for (int i = 0; i < Lines.Count; i++)
            {
                if (Lines[i].Items.Count != 0)
                {
                    for (int j = 0; j < Lines[i].Items.Count; j++)
                    {
                        MTextNode tc = Lines[i].Items[j];
                        tc.TextObject.SetWorldVertex(0,
                            new Point3D(tc.OffsetX, tc.OffsetY, 0));
                    }
                }
            
            }
        }
        #endregion

        #region Bounds
        /// <summary>
        /// Returns a closed rectangle of five points around all segment text objects, starting and
        /// ending at the lower-right corner, with z set to 0. With no segments, all five points sit
        /// at the origin. The first segment's Corners[0] seeds the min and max, so that segment
        /// must have a text object.
        /// </summary>
        internal Point3DList GetBoundingPoints()
        {
            Point3DList p = new Point3DList();

            Point3D mi = new Point3D(0, 0, 0);
            Point3D ma = new Point3D(0, 0, 0);
            if (Segments.Count == 0)
            {
                p.Add(new Point3D(ma.x, mi.y, 0));
                p.Add(new Point3D(ma.x, ma.y, 0));
                p.Add(new Point3D(mi.x, ma.y, 0));
                p.Add(new Point3D(mi.x, mi.y, 0));
                p.Add(new Point3D(ma.x, mi.y, 0));
                return p;
            }
            MTextNode first = Segments[0] as MTextNode;
            mi.X = first.TextObject.Corners[0].x;
            mi.Y = first.TextObject.Corners[0].y;
            mi.Z = first.TextObject.Corners[0].z;
            ma.X = first.TextObject.Corners[0].x;
            ma.Y = first.TextObject.Corners[0].y;
            ma.Z = first.TextObject.Corners[0].z;

            foreach (MTextNode x in Segments)
            {
                if (x.TextObject != null)
                {
                    x.TextObject.ExpandBounds(ref mi, ref ma);
                }
            }
            p.Add(new Point3D(ma.x, mi.y, 0));
            p.Add(new Point3D(ma.x, ma.y, 0));
            p.Add(new Point3D(mi.x, ma.y, 0));
            p.Add(new Point3D(mi.x, mi.y, 0));
            p.Add(new Point3D(ma.x, mi.y, 0));
            return p;
        }
        #endregion

        #region Style
        /// <summary>
        /// Sets the given style on segments that have a text object and no font file of their own,
        /// leaving \F-styled text as it was built. It then recurses into each segment's own
        /// Segments.
        /// </summary>
        internal void ApplyFontStyle(norvoTia.SymbolTable.sdTextStyle sd)
        {
            foreach (MTextNode z in Segments)
            {
                if (z.TextObject != null)
                {
                    if (z.FontFile == "")
                    {
                        z.TextObject.FontType = sd;
                    }
                }
                for (int d = 0; d < z.Segments.Count; d++)
                {
                    (z.Segments[d] as MTextNode).ApplyFontStyle(sd);
                }
            }
        }
        /// <summary>
        /// Uses only the first segment: its world length minus GetTextWidthWithFlag, or 0 when
        /// there are no segments.
        /// </summary>
        public double GetTotalWidth()
        {
            if (Segments.Count == 0)
                return 0;
            MTextNode first = Segments[0] as MTextNode;
            double width = first.TextObject.GetWorldLength() - first.TextObject.GetTextWidthWithFlag();
            return width;
        }
        public MTextNode GetFirstSegment()
        {
            if (Segments.Count == 0)
                return null;
            MTextNode first = Segments[0] as MTextNode;
            return first;
        }
        #endregion

        #region Draw
        /// <summary>
        /// In XOR mode, each segment whose color is not by-block is drawn inside a pushed attribute
        /// with its own color, then popped, so the next segment starts from the renderer's state.
        /// By-block segments use whatever color is current. The outline from ComputeBounds is drawn
        /// last when present.
        /// </summary>
        internal void Draw(IRenderer drw, bool isXor)
        {          
            if (isXor)
            {
                bool pushed;
                foreach (MTextNode x in Segments)
                {
                    if (x.TextObject != null)
                    {
                        pushed = false;
                        if (x.TextObject.LineColor.ByColor != ByType.ByBlock)
                        {
                            pushed = true;
                            drw.PushAttribute();
                            drw.Set2DColor(x.TextObject.LineColor._colorOgl);
                        }
                        x.TextObject.DrawTextBody(drw);
                        if (pushed)
                            drw.PopAttribute();
                    }
                }

            }
            else
            {
                foreach (MTextNode x in Segments)
                {
                    if (x.TextObject != null)
                    {
                        x.TextObject.DrawTextBody(drw);
                    }
                }
            }            
            if (Outline != null)
            {
                drw.DrawLines(Outline);
            }
        }

        /// <summary>
        /// Renders the geometry of each segment that has a text object.
        /// </summary>
        internal void Render(IRenderer drw)
        {
            foreach (MTextNode x in Segments)
                if (x.TextObject != null)
                    x.TextObject.RenderGeometry(drw);
        }

        /// <summary>
        /// Draws wireframes of the segments' text objects; in XOR mode, each segment first sets the
        /// XOR background color from its own line color.
        /// </summary>
        internal void DrawHighlight(IRenderer drw, bool isXor)
        {
            if (isXor)
            {
                foreach (MTextNode x in Segments)
                    if (x.TextObject != null)
                    {  
                        drw.SetXORBackgroundColor(x.TextObject.LineColor._colorOgl);
                        x.TextObject.DrawWireframe();
                    }
            }
            else
            {
                foreach (MTextNode x in Segments)
                    if (x.TextObject != null)
                        x.TextObject.DrawWireframe();
            }
        }

        #endregion

        /// <summary>
        /// Disposes this node's own text object but leaves the field set, then empties the three
        /// lists; the removed children are not released here.
        /// </summary>
        internal void ClearAll()
        {
            if (TextObject != null)
                TextObject.Dispose(true);
            Blocks.Clear();
            Runs.Clear();
            Segments.Clear();
        }

        #region Licenser
        /// <summary>
        /// Runs once before the type is first used. LicenseManager.Validate throws LicenseException
        /// when no valid license is granted, and then no MTextNode can be created.
        /// </summary>
        static MTextNode()
        {
            System.ComponentModel.LicenseManager.Validate(typeof(MTextNode));
        }
        #endregion
    }
}
