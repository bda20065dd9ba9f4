/*
 * Text entity that lays a string out in world space, draws it through an IRenderer, and writes it
 * to a binary stream or a DXF TEXT entity. Most setters store a value and then call
 * RebuildGeometry. That method measures the string with the text style and scales it by TextHeight
 * over the font base height. It then applies justification, any OCS rotation and the upside-down
 * and backward flips, and stores the result in Corners, underline and textMatrix, which every
 * drawing method reads. With IsStacked set and at least two characters, BuildStackedText instead
 * creates one child sdText per character in columns, held in ChildTexts, and drawing passes to
 * those children. UpdateBounds and GetTransformedBounds derive the bounds and textSize from
 * Corners; the draw methods use these to choose a single point, an outline box or the glyphs.
 */
namespace norvoTia.Objects
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Runtime.CompilerServices;

    using norvoTia.External.Rendering;
    using DxfText;
    using norvoTia.Frustum;
    using norvoTia.Interface;
    using norvoTia.SymbolTable;
    using norvoTia.sdGeometry;
    using norvoTia.Utility;

    using TextHolders;
    using DrawState;
    using OffsetTools;
    using Export;
    using CullingLines;
    using FrustumCulling;
    using SceneObjects;
    using Converters.TextStyle;

    /// <summary>
    /// 文本类型
    /// </summary>
    [Serializable, LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    public class sdText : sdBase, IComparable, IText, IRegenAll
    {
        #region "Class variable"

        /// <summary>
        /// DXF写出时使用的ID
        /// </summary>
        public static int Counter;

        /// <summary>
        /// True when the text needs wide-character handling. The Text setter sets it for any char
        /// above 0x100; RebuildGeometry recomputes it by its own rule and then replaces it with the
        /// result of EnsureFreeTypeFonts. It is passed to every measure and draw call on the style.
        /// </summary>
        internal bool HasWideChars; // unicode ?

        /// <summary>
        /// Written by UpdateWidth as the layout scale times the measured width of a fixed reference
        /// string, narrowed to float.
        /// </summary>
        internal float ScaledWidth; // text width

        /// <summary>
        /// When true and the text has two or more characters and a style, RebuildGeometry lays out
        /// one child text per character instead of a single run. The same flag, together with more
        /// than one child, makes AssignId and WriteDxfBody skip this entity.
        /// </summary>
        internal bool IsStacked;

        /// <summary>
        /// Set only by BuildStackedText; when true, the drawing methods draw the per-character
        /// children instead of drawing the string themselves.
        /// </summary>
        internal bool IsComposite;

        /// <summary>
        /// When true, the draw methods outline the four Corners as a closed loop in addition to the
        /// text.
        /// </summary>
        private bool drawFrame;

        /// <summary>
        /// Only the constructor that takes a parent assigns this here.
        /// </summary>
        internal sdBase ParentObject;

        /// <summary>
        /// Text after MarkerText.StripMarkers has run on it; Text returns this, and drawing and
        /// measuring start from it.
        /// </summary>
        internal string RawText;

        /// <summary>
        /// World height of the text. RebuildGeometry divides it by the font base height to get the
        /// scale from font units to world units.
        /// </summary>
        internal double TextHeight;
        /// <summary>
        /// Sixteen doubles passed to every DrawText and DrawWireText call. The constructors fill it
        /// with the identity, and RebuildGeometry overwrites it with the full layout transform.
        /// </summary>
        private double[] textMatrix; // transformation matrix

        /// <summary>
        /// Four world points of the text box. After RebuildGeometry they include the insertion
        /// point, so bounds, hit tests, frames and DXF export all read them directly.
        /// </summary>
        internal Point3D[] Corners;

        /// <summary>
        /// Supplies the font, the measurements and the glyph drawing. RebuildGeometry reads it
        /// without a null check, so it must be assigned before any setter that triggers a rebuild
        /// runs.
        /// </summary>
        internal sdTextStyle TextStyleData;
        /// <summary>
        /// Horizontal stretch multiplied into the x scale of the layout transform; the WidthFactor
        /// setter replaces any value of zero or less with 0.5.
        /// </summary>
        internal double WidthScale;
        /// <summary>
        /// Length of the Corners[1]–Corners[2] edge, the side of the box that runs along the text
        /// height. UpdateBounds or GetTransformedBounds sets it, and the draw paths compare it with
        /// the small-text limits.
        /// </summary>
        private double textSize;

        /// <summary>
        /// When set, RebuildGeometry rotates the box and the transform 180 degrees about the text's
        /// x direction. DXF export writes it as flag 4.
        /// </summary>
        protected bool _upsideDown;
        /// <summary>
        /// When set, RebuildGeometry rotates 180 degrees about the text's y direction. DXF export
        /// writes it as flag 2.
        /// </summary>
        protected bool _backward;

        /// <summary>
        /// Endpoints of the line DrawTextBody draws when either of two marker strings appears in
        /// RawText. RebuildGeometry places it just below the reference box and translates it with
        /// the corners.
        /// </summary>
        private Point3D[] underline;
        /// <summary>
        /// Column height limit for stacked layout; once the running vertical offset plus one text
        /// height would exceed it, BuildStackedText starts a new column. Defaults to 10.
        /// </summary>
        private double maxLineWidth;
        private List<Double> vectorList;

        /// <summary>
        /// Static multiplier on the vertical step between stacked characters, shared by every
        /// instance. The static constructor sets it to 1.0.
        /// </summary>
        internal static Double LineSpacing;

        // -------------------------------------
        internal TextHoriJustification HorizJustification;
        internal TextVertJustification VertJustification;
        /// <summary>
        /// Per-character children created by BuildStackedText. Each rebuild disposes and clears
        /// them first, and tempText exposes the same list.
        /// </summary>
        internal List<sdText> ChildTexts;

        /// <summary>
        /// Static switch. When true, single-character layout and UpdateWidth use the extent cached
        /// in DrawState for a fixed table string instead of measuring the actual text.
        /// </summary>
        public static Boolean FastGenBound;
        public static Boolean OnXYPlane;
        /// <summary>
        /// Read only by DrawTextBody on the non-FreeType path. When true, it wraps drawing in
        /// ImproveTextQuality and skips the wire pass.
        /// </summary>
        private Boolean antialias;
        /// <summary>
        /// Defaults to true. Only BuildStackedText reads it: true moves each new column toward
        /// negative x, false toward positive x.
        /// </summary>
        private Boolean rightToLeft;


        #endregion

        #region "Property"

        /// <summary>
        /// 文字水平排列方式
        /// </summary>
        public TextHoriJustification HoriJust
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return HorizJustification;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                HorizJustification = value;
                // Rebuilding is what turns the new justification into different Corners and
                // textMatrix offsets; without it the drawn text would keep the old placement.
                RebuildGeometry();
            }
        }

        /// <summary>
        /// 文字垂直排列方式
        /// </summary>
        public TextVertJustification VerJust
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return VertJustification;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                VertJustification = value;
                // Same reason as the horizontal case: the vertical offset is applied only during
                // the rebuild.
                RebuildGeometry();
            }
        }

        /// <summary>
        /// 当文本高度比较小时，关闭文本抗锯齿，以便更清楚的显示文本
        /// </summary>
        public Boolean Antialiase
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Affects only which drawing branch DrawTextBody takes, so the setter does not
                // rebuild geometry.
                return antialias;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                antialias = value;
            }
        }

        public List<sdText> tempText
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Returns the live ChildTexts list, not a copy; callers that change it affect what
                // the next draw and the next rebuild see.
                return ChildTexts;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // A list assigned here is disposed and cleared by the next RebuildGeometry.
                ChildTexts = value;
            }
        }

        /// <summary>
        /// 文字方向从左向右或从右向左
        /// </summary>
        public Boolean RightToLeft
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return rightToLeft;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                rightToLeft = value;
                // Rebuilds so that stacked columns are laid out again in the new direction;
                // single-run layout does not read this flag.
                RebuildGeometry();
            }
        }

        /// <summary>
        /// 是否对文字进行特殊字符解析
        /// </summary>
        /// <param name="value"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void SetStacked(Boolean value)
        {
            IsStacked = value;
            // Switching stacking on or off changes whether RebuildGeometry builds children or a
            // single run, so the layout is regenerated right away.
            RebuildGeometry();
        }

        /// <summary>
        /// 判断是否对文字进行特殊字符的解析
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal Boolean GetStacked()
        {
            return IsStacked;
        }

        /// <summary>
        /// 文字被指定的宽度
        /// </summary>
        /// <param name="value"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void SetMaxLineWidth(Double value)
        {
            maxLineWidth = value;
            // The new limit changes where stacked columns break, so the layout is rebuilt.
            RebuildGeometry();
        }

        /// <summary>
        /// 文字被指定的宽度
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal Double GetMaxLineWidth()
        {
            return maxLineWidth;
        }

        /// <summary>
        /// 文字旋转角度
        /// </summary>
        public Double Rotation
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // ocsPoints[0..2] are axis endpoints and ocsPoints[3] the origin. Subtracting
                // origin from the z endpoint gives the plane normal used to build the OCS matrix.
                Point3D normal = ocsPoints[2] - ocsPoints[3];
                normal.Normalize();

                sdMatrix ocs = new sdMatrix();
                sdMath.GetOcsMatrix(normal, ocs);
                // The inverse maps world points into the text plane, so the angle below is
                // measured within that plane rather than in world XY.
                sdMatrix ocsInv = ocs.Inverse();

                Point3D[] pts = new Point3D[2];
                pts[0] = ocsPoints[0]; // left point
                pts[1] = ocsPoints[3];
                ocsInv.TransFormPts(pts);

                // Vector from origin to the x-axis endpoint in plane coordinates; FindAngle turns
                // it into the returned rotation.
                Point3D direction = pts[0] - pts[1];

                Double angle = sdMath.FindAngle(direction);

                return angle;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Each axis scale is the current length of that axis from the origin. Axes of
                // length 2, 2 and 1 give scale (2, 2, 1), so changing the rotation keeps the
                // existing axis lengths.
                Point3D scale = new Point3D(1, 1, 1);
                scale.X = ocsPoints[0].Distance(ocsPoints[3]) / 1;
                scale.Y = ocsPoints[1].Distance(ocsPoints[3]) / 1;
                scale.Z = ocsPoints[2].Distance(ocsPoints[3]) / 1;

                ApplyScaleRotation(scale, value);
            }
        }

        /// <summary>
        /// 文字是否上下颠倒
        /// </summary>
        public Boolean UpsideDown
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _upsideDown;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _upsideDown = value;
                RebuildGeometry();
            }
        }

        /// <summary>
        /// 文字是否按书写方向相反的方向放置
        /// </summary>
        public Boolean Backward
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _backward;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _backward = value;
                RebuildGeometry();
            }
        }

        /// <summary>
        /// 文本长宽度的比例因子
        /// </summary>
        public Double WidthFactor
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return WidthScale;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                WidthScale = value;
                // Zero or negative factors would collapse or mirror the text; for example, a value
                // of 0 or -1 is stored as 0.5.
                if (WidthScale <= 0)
                {
                    WidthScale = 0.5;
                }
                RebuildGeometry();
            }
        }

        /// <summary>
        /// 字体类型
        /// </summary>
        public sdTextStyle FontType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return TextStyleData;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                TextStyleData = value;
                RebuildGeometry();
            }
        }

        /// <summary>
        /// 文本字体名称
        /// </summary>
        [TypeConverter(typeof(TextStyleConverter))]
        public String Style
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return TextStyleData.Style;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Without a document there is no style table to search, so the assignment is
                // silently ignored.
                if (document == null)
                {
                    return;
                }
                if (TextStyleData != null)
                    if (TextStyleData.Style == value)
                    {
                        // Assigning the current style name returns early and does not rebuild.
                        return;
                    }
                sdTextStyle temp = document.TextStyles.Find(value);
                // A name missing from the document's style table leaves the current style
                // unchanged.
                if (temp == null)
                {
                    return;
                }
                this.TextStyleData = temp;
                // A style height of 0 keeps the current TextHeight; any other height replaces it.
                if (temp.Height != 0)
                    TextHeight = temp.Height;
                RebuildGeometry();
            }
        }

        /// <summary>
        /// 是否画文本的包围盒
        /// </summary>
        public Boolean DrawFrame
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return drawFrame;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                drawFrame = value;
            }
        }

        /// <summary>
        /// 文本字符串
        /// </summary>
        public String Text
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return RawText;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                RawText = value;
                // Markers are stripped in place, so RawText and Text hold the text without them.
                MarkerText.StripMarkers(ref RawText);

                HasWideChars = false; // 检查是否有unicode 的字符, 如果有使用 unicode font

                char[] charlist = RawText.ToCharArray();
                for (int i = 0; i < charlist.Length; i++) // check this from unicode table
                {
                    // Only codes above 0x100 count as wide, so 0x100 itself does not. For example,
                    // "abc" leaves the flag false and any CJK character sets it. RebuildGeometry
                    // then recomputes the flag by its own rule.
                    if (charlist[i] > 0x100)
                    {
                        HasWideChars = true;
                        break;
                    }
                }
                RebuildGeometry();
            }
        }

        /// <summary>
        /// 文字高度
        /// </summary>
        public virtual Double Height
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return TextHeight;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                TextHeight = value;
                // A null RawText skips the rebuild, since layout begins by scanning its
                // characters.
                if (RawText != null)
                    RebuildGeometry();
            }
        }

        /// <summary>
        /// 文本长度
        /// </summary>
        public Double Length
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Bottom edge of the box from Corners[0] to Corners[1], in world units as of the
                // last rebuild, so it includes WidthFactor and the height scale.
                return (Corners[0].Distance(Corners[1]));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ApplyScaleRotation(Point3D scale, Double angle)
        {
            // The normal is taken before SetOcsOrigin runs, so the final plane mapping uses the
            // orientation the text had when this method was called.
            Point3D normal = ocsPoints[2] - ocsPoints[3];
            normal.Normalize();

            SetOcsOrigin(VertexList[0]);
            Point3D center = new Point3D(0, 0, 0);

            sdMatrix mat = new sdMatrix();
            mat.SetIdentity();
            // Absolute values keep a negative scale from mirroring the axes.
            mat.Scale(Math.Abs(scale.X), Math.Abs(scale.Y), Math.Abs(scale.Z), center);
            sdMatrix.TransFormPts(ocsPoints, mat.mat, 3);

            mat.SetIdentity();
            // Rotation uses the negated angle, about an axis through the origin and the z-axis
            // endpoint.
            mat.Rotate(center, ocsPoints[2], -(angle));
            sdMatrix.TransFormPts(ocsPoints, mat.mat, 3);

            mat.SetIdentity();
            sdMath.GetMatrixDxf(normal, mat);
            mat.TransFormPts(ocsPoints, 4);

            // Only the three axis endpoints are shifted by ocsPoints[3]. This turns them from
            // origin-relative vectors back into positions, and the origin itself stays as it is.
            for (Int32 ix = 0; ix < 3; ix++)
            {
                ocsPoints[ix].X = ocsPoints[ix].X + ocsPoints[3].X;
                ocsPoints[ix].Y = ocsPoints[ix].Y + ocsPoints[3].Y;
                ocsPoints[ix].Z = ocsPoints[ix].Z + ocsPoints[3].Z;
            }
            RebuildGeometry();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override String ToString()
        {
            return Text;
        }
        #endregion

        #region For Generic List
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal sdFont GetFontObject()
        {
            return TextStyleData.Font;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void SetFont(sdFont value)
        {
            // Sets CurrentFont on the style object itself rather than on this text, then rebuilds
            // because glyph metrics change with the font.
            TextStyleData.CurrentFont = value;
            RebuildGeometry();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override bool GetPurged()
        {
            return base.GetPurged();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void SetPurged(bool value)
        {
            // Marks the style as purged before passing the flag to the base object.
            TextStyleData.Purged = value;
            base.SetPurged(value);
        }

        #endregion

        #region Constructors
        // Constructor
        [MethodImpl(MethodImplOptions.NoInlining)]
        public sdText()
        {
            RawText = "";
            textMatrix = new double[16];
            // Later code depends on this order: Length reads corners 0–1, textSize reads 1–2, and
            // GetCenter and GetHalfDiagonalLength read 0–2.
            Corners = new Point3D[4]; // LL. LR. UR. UL

            WidthScale = 1;
            underline = new Point3D[2];
            maxLineWidth = 10;
            vectorList = new List<Double>();
            VertJustification = TextVertJustification.Bottom;
            ChildTexts = new List<sdText>();
            // New texts start right-to-left; this only affects stacked column direction.
            rightToLeft = true;
            // Holds the single insertion point. Most draw methods return when the count is not
            // exactly one, and this constructor leaves the list empty.
            VertexList = new Point3DList(1);
            Corners[0] = new Point3D(0, 0, 0);
            Corners[1] = new Point3D(0, 0, 0);
            Corners[2] = new Point3D(0, 0, 0);
            Corners[3] = new Point3D(0, 0, 0);
            //
            sdMatrix mat = new sdMatrix();
            sdMatrix.SetIdentity(mat.mat);
            // Identity transform, so textMatrix holds a valid matrix before the first rebuild.
            sdMatrix.Past4x4to16Matrix(mat.mat, textMatrix);
            // Counts constructions; OnSelected also increments it.
            Counter++;
        }

        /// <summary>
        /// 创建新的文本块
        /// </summary>
        /// <param name="pa">父生成对象</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public sdText(sdBase pa)
        {
            RawText = "";
            //
            textMatrix = new double[16];
            Corners = new Point3D[4]; // LL. LR. UR. UL
            //
            WidthScale = 1;
            underline = new Point3D[2];
            maxLineWidth = 10;
            vectorList = new List<Double>();
            VertJustification = TextVertJustification.Bottom;
            ChildTexts = new List<sdText>();
            rightToLeft = true;
            // Only this overload records a parent object.
            ParentObject = pa;
            VertexList = new Point3DList(1);
            Corners[0] = new Point3D(0, 0, 0);
            Corners[1] = new Point3D(0, 0, 0);
            Corners[2] = new Point3D(0, 0, 0);
            Corners[3] = new Point3D(0, 0, 0);
            //
            sdMatrix mat = new sdMatrix();
            sdMatrix.SetIdentity(mat.mat);
            sdMatrix.Past4x4to16Matrix(mat.mat, textMatrix);
            Counter++;
        }

        /// <summary>
        ///  创建新的文本块
        /// </summary>
        /// <param name="tmptext">对应的文本</param>
        /// <param name="pos">文本位置</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal sdText(String tmptext, Point3D pos)
        {
            RawText = "";
            //
            textMatrix = new double[16];
            Corners = new Point3D[4]; // LL. LR. UR. UL
            //
            WidthScale = 1;
            underline = new Point3D[2];
            maxLineWidth = 10;
            vectorList = new List<Double>();
            VertJustification = TextVertJustification.Bottom;
            ChildTexts = new List<sdText>();
            rightToLeft = true;
            VertexList = new Point3DList(1);
            // The insertion point is given here, but the constructor does not call
            // RebuildGeometry, so Corners stay at the origin until a setter or Regen lays the text
            // out.
            VertexList.Add(pos);
            Corners[0] = new Point3D(0, 0, 0);
            Corners[1] = new Point3D(0, 0, 0);
            Corners[2] = new Point3D(0, 0, 0);
            Corners[3] = new Point3D(0, 0, 0);

            RawText = tmptext;
            MarkerText.StripMarkers(ref RawText);
            //
            sdMatrix mat = new sdMatrix();
            mat.SetIdentity();
            sdMatrix.Past4x4to16Matrix(mat.mat, textMatrix);
            Counter++;
        }

        #endregion

        #region Selection
        /// <summary>
        /// Text adds nothing to the wire-line vertex buffers.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void WriteWireVertex(Single[] wireLine, Single[] colorLine, ref Int32 count,
            ref Int32 NumVert)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override Boolean IsAllPointsInFrustum(sdFrustumClass frus)
        {
            // The text is inside only when all four corners are; the first corner outside returns
            // false.
            for (Int32 i = 0; i < Corners.Length; i++)
            {
                if (!frus.PointInFrustum(Corners[i].x, Corners[i].y, Corners[i].z))
                {
                    return false;
                }
            }
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void AddToHold(ObjectGroups list, sdMatrix mat
            , sdBase p, sdBase topPa)
        {
            // Wraps this text with the parents and the accumulated transform in a TextHolder, so
            // the group can place it without changing its geometry.
            TextHolder line = new TextHolder(p, topPa);
            line.pObj = this;
            line.transform = mat;
            list.Objects.Add(line);
        }

        #endregion

        #region Drawing
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void RenderOverlay(IRenderer render)
        {
            if (Frozen) return;
            //
            render.SetXorColor(LineColor._colorOgl);
            DrawWithColor(render);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void RenderGeometry(IRenderer render)
        {
            if (Frozen) return;
            // Without exactly one insertion point there is nothing to anchor the text, so nothing
            // is drawn.
            if (VertexList.Count != 1)
                return;

            //
            render.SetXORBackgroundColor(LineColor._colorOgl);

            String temp = RawText;
            // Removes one marker string from a copy. If the copy differs, the marker was present
            // and the bottom edge Corners[0]–Corners[1] is drawn as a line.
            temp = temp.Replace(Resources.StringTable.GetString2(20126), "");

            if (temp != RawText)
            {
                Point3DList tmpPt = new Point3DList();
                tmpPt.Add(Corners[0]);
                tmpPt.Add(Corners[1]);
                render.DrawLine(tmpPt, false);
            }

            // Non-FreeType styles draw the wire glyphs and then the filled glyphs with the same
            // matrix. Composite text passes the work to each child's RenderGeometry instead.
            if (TextStyleData.m_UseFTFont == false)
            {
                if (IsComposite) // explore text function
                {
                    for (Int32 j = 0; j < tempText.Count; j++)
                    {
                        tempText[j].RenderGeometry(render);
                    }
                }
                else
                {
                    TextStyleData.DrawWireText(render, temp,
                                          textMatrix, VertexList[0], HasWideChars);
                    TextStyleData.DrawText(render, temp,
                                          textMatrix, VertexList[0], HasWideChars);
                }

            }
            else
            {
                // FreeType styles below the style's wire-size limit draw wire glyphs only, and
                // larger text draws filled glyphs. In both cases composite children are drawn with
                // RenderShaded.
                if (textSize < TextStyleData.SmallLimitWireTextSize)
                {
                    if (IsComposite) // explore text function
                    {
                        for (Int32 j = 0; j < tempText.Count; j++)
                        {
                            tempText[j].RenderShaded(render);
                        }
                    }
                    else
                    {
                        TextStyleData.DrawWireText(render, temp,
                            textMatrix, VertexList[0], HasWideChars);
                    }
                }
                else
                {
                    if (IsComposite) // explore text function
                    {
                        for (Int32 j = 0; j < tempText.Count; j++)
                        {
                            tempText[j].RenderShaded(render);
                        }
                    }
                    else
                    {
                        TextStyleData.DrawText(render, temp, textMatrix, VertexList[0], HasWideChars);
                    }
                }
            }

            // The frame is drawn last, over the glyphs.
            if (DrawFrame)
                render.DrawLineLoop(Corners);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void DrawColored(Boolean color)
        {
            IRenderer render = document.ActiveRenderer;
            // The colour is set before the Frozen check, so a frozen text still changes the
            // renderer's 2D colour when the flag is true.
            if (color)
                render.Set2DColor(LineColor._colorOgl);
            //
            if (Frozen) return;
            if (VertexList.Count != 1) return;

            if (DrawFrame)
            {
                render.Set2DColor(LineColor._colorOgl);
                render.DrawLineLoop(Corners);
            }

            // Marks this entity as displayed before the glyphs are drawn.
            InteractionAttributes.DispStatus = DisplayStatus.pass;

            DrawTextBody(render);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void RenderShaded(IRenderer render)
        {
            if (Frozen) return;
            // Texts outside the renderer's view are flagged as failed for display and skip
            // drawing.
            if (IsVisibleIn(render) == false)
            {
                InteractionAttributes.DispStatus = DisplayStatus.fail;
                return;
            }
            DrawWithColor(render);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void DrawWireframe()
        {
            IRenderer render = document.ActiveRenderer;
            if (DrawFrame)
                render.DrawLineLoop(Corners);
            // Tiny bounding spheres draw as one point at the insertion point. For example, a
            // radius below TooSmallLimit never reaches glyph drawing.
            if (BoundingSphereRadius < render.TooSmallLimit)
            {
                render.DrawSinglePoint(VertexList[0]);
            }
            else // There was strange phenomena when drawing zero length line
            {
                // When the text edge measured by textSize is below the renderer's small-text
                // limit, only the four-corner polygon is drawn instead of the glyphs.
                if (textSize < render.SmallLimitText)
                {
                    render.Draw2DPolygon(Corners, 4);
                }
                else
                {
                    // 很占用时间
                    DrawTextBody(render);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void DrawHighlight(IRenderer render)
        {
            if (Frozen) return;
            DrawWithColor(render);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void DrawBody(IRenderer render)
        {
            DrawTextBody(render);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void Draw(IRenderer render)
        {
            if (Frozen) return;
            DrawWithColor(render);
        }

        /// <summary>
        /// 提供给OpenGl的数据
        /// </summary>
        /// <param name="p"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void ExportTo(DrawLists p)
        {
            // Text goes into the flat-object list instead of the triangle buffers; the
            // GetTriangles and BuildWireLines overrides below add nothing.
            p.FlatObjects.Add(this);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void GetTriangles(Single[] vert, Single[] color, Single[] normal
             , ref Int32 count, ref Int32 NumVert)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void GetTriangles(Single[] vert, Single[] color, Single[] normal
             , ref Int32 count, ref Int32 NumVert, sdMatrix mat)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void BuildWireLines(Single[] wireLine, Single[] colorLine, ref Int32 count, ref Int32 NumVert, sdMatrix mat)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void OnSelected()
        {
            // Selecting a text increments the same static Counter the constructors use.
            Counter++;
        }

        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void OnVertexPress(Int32 vertexNum, Point2D pt0)
        {
            base.OnVertexPress(vertexNum, pt0);
            // The base class moves the vertex; the rebuild makes Corners and textMatrix follow the
            // new insertion point.
            RebuildGeometry();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void OnVertexRelease(Int32 vertexNum, Point2D pt0)
        {
            base.OnVertexRelease(vertexNum, pt0);
            // Rebuilds again when the drag ends, so the final position is laid out.
            RebuildGeometry();
        }

        #region Extends Functions
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DrawTextBody(IRenderer render)
        {
            String text = this.RawText;
            // Both marker strings are removed before drawing. If either was present, the
            // precomputed underline segment is drawn under the text.
            text = text.Replace(Resources.StringTable.GetString2(20126), "");
            text = text.Replace(Resources.StringTable.GetString2(20876), "");

            if (text != this.RawText)
            {
                render.DrawLine(underline, false);
            }

            // Markers are decoded only after the underline test, so that test still compares
            // against the undecoded RawText.
            MarkerText.DecodeMarkers(ref text); // 可以更换段落

            if (TextStyleData.m_UseFTFont == false)
            {
                if (IsComposite) // explore text function
                {
                    for (Int32 j = 0; j < tempText.Count; j++)
                    {
                        tempText[j].DrawTextBody(render);
                    }
                }
                else
                {
                    // With antialias, drawing is wrapped in ImproveTextQuality and
                    // DisableImproveTextQuality, and no wire pass is made.
                    if (antialias)
                    {
                        render.ImproveTextQuality();
                        // A style WeightValue of exactly 700 draws the filled text a second time
                        // over itself.
                        if (TextStyleData.WeightValue == 700) // border special
                        {
                            TextStyleData.DrawText(render, text, textMatrix, VertexList[0], HasWideChars);
                        }
                        TextStyleData.DrawText(render, text, textMatrix, VertexList[0], HasWideChars);
                        render.DisableImproveTextQuality();
                    }
                    else
                    {
                        // Without antialias, the wire outline is drawn first and the filled glyphs
                        // over it.
                        TextStyleData.DrawWireText(render, text,
                            textMatrix, VertexList[0], HasWideChars);
                        TextStyleData.DrawText(render, text, textMatrix, VertexList[0], HasWideChars);
                    }
                }

            }
            else // vectorized font
            {
                // Same size choice as RenderGeometry: below the style's wire-size limit draw wire
                // glyphs, otherwise filled glyphs. Children are drawn with DrawTextBody in both
                // cases.
                if (textSize < TextStyleData.SmallLimitWireTextSize)
                {
                    if (IsComposite) // explore text function
                    {
                        for (Int32 j = 0; j < tempText.Count; j++)
                        {
                            tempText[j].DrawTextBody(render);
                        }
                    }
                    else
                    {
                        TextStyleData.DrawWireText(render, text, textMatrix, VertexList[0], HasWideChars);
                    }
                }
                else
                {
                    if (IsComposite) // explore text function
                    {
                        for (Int32 j = 0; j < tempText.Count; j++)
                        {
                            tempText[j].DrawTextBody(render);
                        }
                    }
                    else
                    {
                        TextStyleData.DrawText(render, text, textMatrix, VertexList[0], HasWideChars);
                    }
                }
            }
        }

        /// <summary>
        /// IGetWorldPoints
        /// </summary>
        /// <param name="points"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void GetAllPoint(Point3DList points)
        {
            // Appends the four box corners in order and clears nothing already in the list.
            for (Int32 i = 0; i < Corners.Length; i++)
            {
                points.Add(Corners[i]);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DrawPointOrPolygon(IRenderer render, Double radius)
        {
            if (Frozen) return;
            if (VertexList.Count != 1) return;

            if (radius < render.TooSmallLimit)
            {
                render.DrawSinglePoint(VertexList[0]);
            }
            else // There was strange phenomena when drawing zero length line
            {
                render.Draw2DPolygon(Corners, 4);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DrawByZoom(IRenderer render, Double radius, Double size)
        {
            if (Frozen) return;
            if (VertexList.Count != 1) return;

            if (radius < render.TooSmallLimit)
            {
                render.DrawSinglePoint(VertexList[0]);
            }
            else // There was strange phenomena when drawing zero length line
            {
                if (size < render.SmallLimitText)
                {
                    render.Draw2DPolygon(Corners, 4);
                }
                else
                {
                    DrawTextBody(render);
                }
            }

            // Here the frame is drawn after the body, unlike in DrawWithColor.
            if (DrawFrame)
                render.DrawLineLoop(Corners);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DrawWithColor(IRenderer render)
        {
            // Every branch sets the line colour right before drawing, because DrawTextBody and the
            // child texts may change the renderer colour in between.
            if (DrawFrame)
            {
                render.Set2DColor(LineColor._colorOgl);
                render.DrawLineLoop(Corners);
            }
            if (BoundingSphereRadius < render.TooSmallLimit)
            {
                render.Set2DColor(LineColor._colorOgl);
                render.DrawSinglePoint(VertexList[0]);
                // The display status records that only a point was drawn; both larger branches
                // record pass.
                InteractionAttributes.DispStatus = DisplayStatus.point;
            }
            else // There was strange phenomena when drawing zero length line
            {
                if (textSize < render.SmallLimitText)
                {
                    render.Set2DColor(LineColor._colorOgl);
                    render.Draw2DPolygon(Corners, 4);
                }
                else
                {
                    render.Set2DColor(LineColor._colorOgl);
                    DrawTextBody(render);
                }
                InteractionAttributes.DispStatus = DisplayStatus.pass;
            }
        }

        /// <summary>
        /// Set Text Style
        /// </summary>
        /// <param name="style"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void SetTextStyle(sdTextStyle style)
        {
            // Takes the style's width factor but does not rebuild, so Corners and textMatrix keep
            // the previous layout until the next rebuild.
            TextStyleData = style;
            WidthScale = style.WidthFactor;
        }

        /// <summary>
        /// Get the text angle
        /// </summary>
        /// <param name="mat"></param>
        /// <param name="ptSize"></param>
        /// <param name="radius"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void GetRotationAndHeight(sdMatrix mat, out Double ptSize, out Double radius)
        {
            sdMatrix oec = GetOCSMatrix();
            // The caller's matrix is changed in place: the OCS matrix and its inverse are
            // multiplied into it, and later the plane matrix of the normal as well.
            mat.matrix4x4PreMultiply(mat.mat, oec.mat); // SMat *= OCSMat;
            sdMatrix oecInv = GetOCSMatrix(false);
            mat.matrix4x4PreMultiply(mat.mat, oecInv.mat); // SMat *= OCSMat;

            Point3D scale = new Point3D(0, 0, 0);
            // Column lengths of the inverse OCS matrix give the per-axis scale; only the y
            // component is used, to scale the height.
            sdMath.MatrixColumnMagnitudes(oecInv.mat, ref scale);

            // The axes are saved here and restored at the end, so resetting and transforming them
            // for this calculation leaves no lasting change.
            Point3D[] savedPoints = (Point3D[])ocsPoints.Clone();
            ResetOcsAxes();
            oec.TransFormPts(ocsPoints);

            Point3D normal = ocsPoints[2] - ocsPoints[3];
            normal.Normalize();

            Point3D[] pts = new Point3D[2];
            pts[0] = ocsPoints[0];
            pts[1] = ocsPoints[3];

            // Only an exact (0, 0, 1) normal skips the plane mapping; a normal such as (0, 0,
            // 0.9999999) takes the other branch.
            if (normal.x == 0 && normal.y == 0 && normal.z == 1)
            {
                oecInv.SetIdentity();
            }
            else
            {
                sdMatrix ocs = new sdMatrix();
                sdMath.GetOcsMatrix(normal, ocs);
                mat.matrix4x4PreMultiply(mat.mat, ocs.mat);// SMat *= OCSMat;
                oecInv = ocs.Inverse();
                oecInv.TransFormPts(pts);
            }

            Point3D direction = pts[0] - pts[1];
            // The out parameter radius receives the angle that FindAngle returns for the in-plane
            // x direction, not a length.
            radius = sdMath.FindAngle(direction);
            // For example, TextHeight 2.5 with a y column length of 2 gives ptSize 5.
            ptSize = TextHeight * scale.y;

            ocsPoints = (Point3D[])savedPoints.Clone();
        }

        /// <summary>
        /// 防止Rotation时画中文时方向值为0
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ApplyOcsScaleToHeight()
        {
            // Uses the same steps as GetRotationAndHeight but keeps the reset and transformed axes
            // and folds the y scale into TextHeight. ApplyMatrix calls it before rebuilding so a
            // scaling matrix changes the text height.
            sdMatrix oec = GetOCSMatrix();
            sdMatrix oecInv = GetOCSMatrix(false);

            Point3D scale = new Point3D(0, 0, 0);
            sdMath.MatrixColumnMagnitudes(oecInv.mat, ref scale);

            ResetOcsAxes();
            oec.TransFormPts(ocsPoints);

            Point3D normal = ocsPoints[2] - ocsPoints[3];
            normal.Normalize();

            Point3D[] pts = new Point3D[2];
            pts[0] = ocsPoints[0];
            pts[1] = ocsPoints[3];

            if (normal.x == 0 && normal.y == 0 && normal.z == 1)
            {
                oecInv.SetIdentity();
            }
            else
            {
                sdMatrix ocs = new sdMatrix();
                sdMath.GetOcsMatrix(normal, ocs);
                oecInv = ocs.Inverse();
                oecInv.TransFormPts(pts);
            }

            Point3D direction = pts[0] - pts[1];
            Double radius = sdMath.FindAngle(direction);
            // For example, height 2 under a matrix whose y column length is 3 becomes 6.
            TextHeight = TextHeight * scale.y;
            //
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void UpdateWidth(Double scale)
        {
            Double baseline;
            sdBox box;
            // Both branches measure a fixed reference string from the tables, not this text, so
            // ScaledWidth depends on the style and the scale only.
            if (FastGenBound)
            {
                box = Document.DrawState.GetCachedExtent(TextStyleData,
                    Strings.StringTable.StringThree, out baseline, true);
            }
            else
            {
                box = TextStyleData.MeasureTextBox(Resources.StringTable.GetString2(90), HasWideChars, out baseline);
            }
            // scale is the font-unit to world factor computed by RebuildGeometry.
            ScaledWidth = (Single)(scale * box.GetWidth());
        }

        #endregion

        #region Overriding

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void ApplyBackgroundColor()
        {
            base.ApplyBackgroundColor();
            // Children take both the background treatment and this text's line colour, so stacked
            // characters match their parent.
            for (Int32 j = 0; j < tempText.Count; j++)
            {
                tempText[j].ApplyBackgroundColor();
                tempText[j].LineColor.FromSystemColor(LineColor.RGBColor);
            }
        }

        // ------------ Advanced ---------- //
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Boolean BuildStackedText()
        {
            IsComposite = false;
            // Stacking needs at least two characters; otherwise IsComposite stays false and
            // RebuildGeometry goes on with single-run layout.
            if (IsStacked && Text.Length >= 2)
            {
                if (FontType != null)
                {
                    IsComposite = true;
                    String textString = Text;
                    // One particular table string is laid out as another table string when the
                    // text equals it.
                    if (Text == Resources.StringTable.GetString2(90))
                        textString = Strings.StringTable.StringThree;
                    Point3DList boxPoints = new Point3DList();
                    Double yOffset = 0;
                    Double xOffset = 0; // 宽度
                    // One cached box for the active style at this height and width factor sets the
                    // column width and vertical step for every character.
                    sdBox charBox = Document.DrawState.GetCachedBox(Document.ActiveTextStyle,
                        Height, WidthFactor); // 给定Height和WidthFactor计算普通字体的包围盒
                    Double charWidth = charBox.GetWidth(); // 获得普通字体的宽度
                    List<sdText> rotatedTexts = new List<sdText>();
                    for (Int32 ix = 0; ix < textString.Length; ix++)
                    {
                        // The break test adds one text height, while the step below uses the
                        // cached box height. With Height 1, LineSpacing 1, box height 1.2 and
                        // limit 10, offsets run 0, 1.2 … 8.4. At 9.6 the test gives 10.6 > 10, so
                        // each column holds eight characters.
                        if (yOffset + Height * LineSpacing > GetMaxLineWidth() + 1e-06)
                        {
                            yOffset = 0;
                            if (RightToLeft)
                                xOffset -= charWidth;
                            else
                                xOffset += charWidth;
                        }
                        String ch = textString.Substring(ix, 1);
                        // Each character becomes its own text, top-left justified at the insertion
                        // point shifted by the current column and row offsets, with this text's
                        // height, width factor and style.
                        sdText charText = Layers2.MTextNode.CreateTextWithStyle(ch,
                                                          new Point3D(VertexList[0].x + xOffset, VertexList[0].y - yOffset, VertexList[0].z),
                                                          Height, WidthFactor,
                                                          TextHoriJustification.Left,
                                                          TextVertJustification.Top,
                                                          0, Document, FontType);

                        Double step = 0;
                        // Characters equal to any of four table strings are rotated -90 and kept
                        // aside, so they can be shifted after the box of the ordinary characters
                        // is known.
                        if (ch == Resources.StringTable.GetString2(20886) ||
                            ch == Resources.StringTable.GetString2(9378) ||
                            ch == Strings.StringTable.StringOne ||
                            ch == Strings.StringTable.StringTwo)
                        {
                            charText.Rotation = -90;
                            rotatedTexts.Add(charText);
                            charText.GetBoundingBox();
                            step = charBox.GetHeight() * LineSpacing;
                        }
                        else
                        {
                            // Ordinary characters go straight into the children, and their box
                            // corners feed the overall bounding box.
                            tempText.Add(charText);
                            sdBox box = charText.GetBoundingBox();
                            boxPoints.Add(box.min);
                            boxPoints.Add(box.max);
                            step = charBox.GetHeight() * LineSpacing;
                        }
                        yOffset += step;
                        charText.LineColor.FromSystemColor(LineColor.RGBColor);
                    }
                    sdBox totalBox = new sdBox();
                    // At this point the box covers only the ordinary characters; the rotated ones
                    // are added next.
                    totalBox.SetBoundingBox(boxPoints, boxPoints.Count); // 前面的文字包围盒

                    if (rotatedTexts.Count != 0)
                    {
                        for (Int32 j = 0; j < rotatedTexts.Count; j++)
                        {
                            charBox = rotatedTexts[j].GetBoundingBox();
                            Double shift = charWidth;
                            // Each rotated character moves one column width along x, and its box
                            // moves with it before being added to the total.
                            rotatedTexts[j].Move(new Point3D(shift, 0, 0));
                            charBox.Move(new Point3D(shift, 0, 0));
                            boxPoints.Add(charBox.min);
                            boxPoints.Add(charBox.max);
                        }
                        tempText.AddRange(rotatedTexts); // 添加后面特殊字符的文字
                        totalBox.SetBoundingBox(boxPoints, boxPoints.Count); // 全部文字的包围盒
                    }

                    // Corners are set from the overall box with z forced to 0, in the same
                    // lower-left, lower-right, upper-right, upper-left order.
                    Corners[0] = new Point3D(totalBox.min.x, totalBox.min.y, 0);
                    Corners[1] = new Point3D(totalBox.max.x, totalBox.min.y, 0);
                    Corners[2] = new Point3D(totalBox.max.x, totalBox.max.y, 0);
                    Corners[3] = new Point3D(totalBox.min.x, totalBox.max.y, 0);

                    Point3D delta = new Point3D(0, 0, 0);
                    // Left puts the box's minimum x at the insertion x, Center its middle and
                    // Right its maximum. For example, a box from 0 to 4 centred on x = 10 shifts
                    // by +8.
                    if (HorizJustification == TextHoriJustification.Left)
                        delta.x = VertexList[0].x - totalBox.min.x;
                    else if (HorizJustification == TextHoriJustification.Center)
                        delta.x = VertexList[0].x - (totalBox.max.x + totalBox.min.x) / 2;
                    else if (HorizJustification == TextHoriJustification.Right)
                        delta.x = VertexList[0].x - totalBox.max.x;

                    switch (VertJustification)
                    {
                        // Top needs no shift because every child was already created top-justified
                        // at the insertion y.
                        case TextVertJustification.Top:
                            break;
                        case TextVertJustification.Middle:
                            delta.y = VertexList[0].y - (totalBox.min.midPoint(totalBox.max).y);
                            break;
                        case TextVertJustification.Bottom:
                            delta.y = VertexList[0].y - totalBox.min.y;
                            break;
                    }

                    for (Int32 k = 0; k < Corners.Length; k++)
                    {
                        Corners[k] = Corners[k] + delta;
                    }

                    // The same shift moves the children, so the drawn glyphs stay inside the moved
                    // Corners.
                    for (Int32 k = 0; k < tempText.Count; k++)
                    {
                        tempText[k].Move(delta);
                    }

                    // Bounds are refreshed here because RebuildGeometry returns right after this
                    // method succeeds.
                    UpdateBounds();
                    return true;
                }
            }
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override List<sdBase> GetChildren()
        {
            List<sdBase> children = new List<sdBase>();
            // No children gives null, not an empty list.
            if (tempText.Count == 0) // 空的文字
            {
                return null;
            }
            for (Int32 j = 0; j < tempText.Count; j++)
            {
                // Returns clones, not the live children, each given this text's colour and layer.
                sdBase p = tempText[j].Clone();
                p.LineColor.FromSystemColor(LineColor.RGBColor);
                p.LayerName = LayerName; // 层名
                children.Add(p);
            }
            return children;
        }



        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void RebuildGeometry()
        {
            // The old children are disposed first, so a rebuild that ends up with single-run
            // layout leaves no stale characters to draw.
            for (Int32 i = 0; i < tempText.Count; i++)
            {
                tempText[i].Dispose();
            }
            tempText.Clear();
            // Stacked layout fills Corners and the children itself and refreshes the bounds, so
            // the single-run steps below are skipped.
            if (BuildStackedText())
                return;

            HasWideChars = false;
            char[] charlist = RawText.ToCharArray();
            if (TextStyleData.m_UseFTFont)
            {
                sdTextStyle style = TextStyleData;
                for (Int32 i = 0; i < charlist.Length; i++) // check this from unicode table
                {
                    // FreeType styles count a character as wide when its code exceeds the glyph
                    // count. With 256 glyphs, code 233 is not wide and code 300 is.
                    if (charlist[i] > style.GlyphSet.Glyphs.Count)
                    {
                        HasWideChars = true;
                        break;
                    }
                }
            }
            else
            {
                for (Int32 i = 0; i < charlist.Length; i++) // check this from unicode table
                {
                    // Non-FreeType styles use the same rule as the Text setter: any code above
                    // 0x100.
                    if (charlist[i] > 0x100)
                    {
                        HasWideChars = true;
                        break;
                    }
                }
            }

            if (HasWideChars)
            {
                // The final flag is whatever EnsureFreeTypeFonts returns for the text, so a text
                // with wide characters can still end up with the flag false.
                HasWideChars = TextStyleData.EnsureFreeTypeFonts(Text);
            }

            Double ptSize = 0;
            ptSize = TextHeight;

            // No insertion point or no text leaves Corners and textMatrix as they were.
            if (VertexList.Count == 0) return;
            if (Text == null) return;

            Double textWidth = 0; // 文字的宽度
            String srcText = Text;
            // Markers are decoded and two marker strings removed before measuring, so the box
            // covers only visible characters. One table string is measured as a different table
            // string.
            MarkerText.DecodeMarkers(ref srcText);
            if (Text == Resources.StringTable.GetString2(90))
            {
                srcText = Resources.StringTable.GetString2(19818);
            }
            srcText = srcText.Replace(Resources.StringTable.GetString2(20126), "");
            srcText = srcText.Replace(Resources.StringTable.GetString2(20876), "");

            Double baseline = 0;
            sdBox textBox = null;
            // Only single-character texts use the cached extent when FastGenBound is set; longer
            // texts are always measured.
            if (FastGenBound&&srcText.Length==1)
            {
                textBox = Document.DrawState.GetCachedExtent(TextStyleData, Strings.StringTable.StringThree, out baseline, true);
            }
            else
            {
                textBox = TextStyleData.MeasureTextBox(srcText, HasWideChars,out baseline);
            }
            Double refBaseline;
            // A fixed reference string is measured as well. Its bottom sets the underline height
            // and the bottom-justification offset, so neither depends on which characters this
            // text contains.
            sdBox refBox = TextStyleData.MeasureTextBox(Resources.StringTable.GetString2(20114), HasWideChars, out refBaseline);

            textWidth = textBox.GetWidth();
            Double baseHeight = GetFontBaseHeight(); // 字体文件中显示当前字符的字宽

            Double scale = 1;
            // Font units to world units. For example, TextHeight 5 over a base height of 1000
            // gives 0.005. With no document, GetFontBaseHeight returns 0 and the double division
            // gives infinity, or NaN when the height is also 0.
            scale = ptSize / baseHeight;
            UpdateWidth(scale);

            // For example, scale 0.005, measured width 4000 and WidthScale 1 give a world width of
            // 20.
            Double worldWidth = scale * textWidth * WidthScale;
            Double bottomOffset = (textBox.max.y - textBox.min.y) / 100;

            bottomOffset = 0;

            //2013-04-14 调整文字的坐标系
            Corners[0] = new Point3D(textBox.min.x, textBox.min.y - bottomOffset, 0);
            // Corners are still in font units and relative to the origin here; the transform below
            // scales and places them.
            Corners[1] = new Point3D(textBox.max.x, textBox.min.y - bottomOffset, 0);
            Corners[2] = new Point3D(textBox.max.x, textBox.max.y, 0);
            Corners[3] = new Point3D(textBox.min.x, textBox.max.y, 0);

            // The underline sits 0.01 font units below the reference box's bottom and spans the
            // measured width.
            underline[0] = new Point3D(textBox.min.x, refBox.min.y - 0.01, 0);
            underline[1] = new Point3D(textBox.max.x, refBox.min.y - 0.01, 0);

            sdMatrix transform = new sdMatrix();
            Point3D offset = new Point3D(0, 0, 0);
            Double maxWidth = textBox.max.x * scale;
            // The justification width is at least the scaled right edge of the box. For example, a
            // max x of 4200 gives 21, which replaces 20.
            if (worldWidth < maxWidth) worldWidth = maxWidth;
            if (HorizJustification != TextHoriJustification.Left)
            {
                if (HorizJustification == TextHoriJustification.Center)
                {
                    // Center shifts left by half the width, for example -10.5 for width 21; Right
                    // shifts by the whole width; Left keeps 0.
                    offset.X = -worldWidth / 2;
                }
                else if (HorizJustification == TextHoriJustification.Right)
                {
                    offset.X = -worldWidth;
                }
            }

            switch (VertJustification)
            {
                case TextVertJustification.Top:
                    // Top moves down by the full height and Middle by half, so the insertion point
                    // lands on the top edge or the middle.
                    offset.Y = -ptSize;
                    break;
                case TextVertJustification.Middle:
                    offset.Y = -ptSize / 2;
                    break;
                case TextVertJustification.Bottom:
                    // Bottom places the reference box's bottom on the insertion point. A descender
                    // at -200 font units with scale 0.005 raises the text by 1.
                    offset.y = -refBox.min.y * scale;
                    break;
            }

            //2013-04-14 去掉文字的间距，不然文字在符号属性里面就没有对应关系
            Double offsetX = 0;
            // The x offset is multiplied by WidthFactor only when the factor is below 1. For
            // example, 0.5 turns -10.5 into -5.25, while a factor of 2 leaves -10.5.
            if (WidthFactor < 1)
                offsetX = offset.x * WidthFactor;
            else
                offsetX = offset.x;

            // Stretches x by scale times WidthScale, scales y and z by scale, and translates by
            // the justification offsets.
            transform.ScaleDirectTranslate(scale * WidthScale, scale, scale, offsetX,
                                             offset.y, 0);
            //
            var ocsMatrix = GetOcsMatrixIfRotated();
            // A null result adds no rotation; otherwise the OCS matrix is combined into the
            // transform, so corners and glyphs lie in the text plane.
            if (ocsMatrix != null)
            {
                transform.matrix4x4PreMultiply(ocsMatrix.mat, transform.mat);
            }
            //
            transform.TransFormPts(underline);
            // Corners and underline get the same transform that textMatrix will hold, so the box
            // stays aligned with the drawn glyphs.
            transform.TransFormPts(Corners, 4);
            if (UpsideDown || Backward)
            {
                // Turning 180 degrees about the x-axis direction from ocsPoints flips the text
                // over its baseline. The same matrix is also folded into the transform so the
                // glyphs flip with the box.
                if (UpsideDown)
                {
                    // 1. 以文本的包围带作为旋转轴所在的直线
                    Point3D pt0 = new Point3D(0, 0, 0);
                    Point3D pt1 = ocsPoints[0] - ocsPoints[3];
                    sdMatrix mat1 = new sdMatrix();
                    mat1.SetIdentity();
                    mat1.Rotate(pt0, pt1, 180);
                    mat1.TransFormPts(Corners, 4);
                    mat1.TransFormPts(underline);
                    transform.matrix4x4PreMultiply(mat1.mat, transform.mat);
                }

                // Turning 180 degrees about the y-axis direction mirrors the text left to right.
                // With both flags set, both turns are applied in sequence.
                if (Backward)
                {
                    // 2. 以文本的包围带作为旋转轴所在的直线
                    Point3D pt0 = new Point3D(0, 0, 0);
                    Point3D pt1 = ocsPoints[1] - ocsPoints[3];
                    sdMatrix mat1 = new sdMatrix();
                    mat1.SetIdentity();
                    mat1.Rotate(pt0, pt1, 180);
                    mat1.TransFormPts(Corners, 4);
                    mat1.TransFormPts(underline);
                    transform.matrix4x4PreMultiply(mat1.mat, transform.mat);
                }

                // Adding the insertion point makes Corners and underline world positions.
                // textMatrix gets no such translation, and every DrawText call receives
                // VertexList[0] as a separate argument.
                for (Int32 ix = 0; ix < 4; ix++)
                {
                    Corners[ix] = Corners[ix] + VertexList[0];
                }
                underline[0] = underline[0] + VertexList[0];
                underline[1] = underline[1] + VertexList[0];
            }
            else
            {
                for (Int32 ix = 0; ix < 4; ix++)
                {
                    Corners[ix] = Corners[ix] + VertexList[0];
                }

                underline[0] = underline[0] + VertexList[0];
                underline[1] = underline[1] + VertexList[0];
            }
            // The draw calls read textMatrix, so glyph placement follows this transform. It is
            // copied with the OpenGL variant of the copy routine, unlike the constructors.
            sdMatrix.Past4x4to16MatrixOpenGL(transform.mat, textMatrix);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void SetTextRaw(String text)
        {
            // Sets the text without stripping markers and without rebuilding, and resets
            // textMatrix to the inverse of identity, which is the identity; Corners keep their old
            // values.
            RawText = text;
            sdMatrix mat = new sdMatrix();
            mat.SetIdentity();
            sdMatrix inverse = mat.Inverse();
            sdMatrix.Past4x4to16Matrix(inverse.mat, textMatrix);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal Point3D GetCenter()
        {
            // Midpoint of the diagonal from lower-left to upper-right. With GetHalfDiagonalLength
            // it gives a circle that encloses the box.
            Point3D center = (Corners[0].midPoint(Corners[2]));
            return center;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal Double GetHalfDiagonalLength()
        {
            Double halfDiagonal = ((Corners[0].Distance(Corners[2])) / 2);
            return halfDiagonal;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void AlignToAxis(
            Point3D axis1,
            Point3D axis2)
        {
            sdMatrix mat = new sdMatrix();
            sdMath.GetMatrixAx(axis1, axis2, mat);
            // The axes are transformed to the two given directions, and the OCS matrix then goes
            // straight into textMatrix. This replaces the layout transform until the next
            // RebuildGeometry.
            mat.TransFormPts(ocsPoints, 4);

            sdMatrix ocs = GetOCSMatrix();
            sdMatrix.Past4x4to16MatrixOpenGL(ocs.mat, textMatrix);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void GetTransformedBounds(ref Point3D middle, ref Double boundSphere, ref Double TextLen, sdMatrix mat)
        {
            if (VertexList.Count == 0) return;

            // Corners are copied before transforming, so this method leaves them unchanged.
            Point3D[] pts = new Point3D[4];
            for (Int32 k = 0; k < Corners.Length; k++)
            {
                pts[k] = Corners[k];
            }
            mat.TransFormPts(pts);

            maxBoundPoint = pts[0];
            minBoundPoint = pts[0];
            for (Int32 j = 1; j < 4; j++)
            {
                // A value above the running maximum cannot also be below the running minimum,
                // since both start at pts[0]; the else branch needs to test only the other side.
                if (maxBoundPoint.x < pts[j].x)
                {
                    maxBoundPoint.x = pts[j].x;
                }
                else
                {
                    if (minBoundPoint.x > pts[j].x)
                        minBoundPoint.x = pts[j].x;
                }
                if (maxBoundPoint.y < pts[j].y)
                {
                    maxBoundPoint.y = pts[j].y;
                }
                else
                {
                    if (minBoundPoint.y > pts[j].y)
                        minBoundPoint.y = pts[j].y;
                }
                if (maxBoundPoint.z < pts[j].z)
                {
                    maxBoundPoint.z = pts[j].z;
                }
                else
                {
                    if (minBoundPoint.z > pts[j].z)
                        minBoundPoint.z = pts[j].z;
                }
            }
            middle = maxBoundPoint.midPoint(minBoundPoint);
            boundSphere = middle.Distance(maxBoundPoint);
            // The transformed height edge becomes textSize, so later size choices use the
            // on-screen size under the caller's matrix. For example, a height-2 edge under a
            // scale-3 matrix gives 6.
            TextLen = (pts[1].Distance(pts[2]));
            textSize = TextLen;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void UpdateBounds()
        {
            if (VertexList.Count == 0) return;

            // Same min/max scan as GetTransformedBounds, but on the untransformed world corners.
            maxBoundPoint.X = Corners[0].x;
            maxBoundPoint.Y = Corners[0].y;
            maxBoundPoint.Z = Corners[0].z;
            minBoundPoint.X = Corners[0].x;
            minBoundPoint.Y = Corners[0].y;
            minBoundPoint.Z = Corners[0].z;
            for (Int32 i = 1; i < 4; i++)
            {
                if (maxBoundPoint.x < Corners[i].x)
                {
                    maxBoundPoint.x = Corners[i].x;
                }
                else
                {
                    if (minBoundPoint.x > Corners[i].x)
                        minBoundPoint.x = Corners[i].x;
                }
                if (maxBoundPoint.y < Corners[i].y)
                {
                    maxBoundPoint.y = Corners[i].y;
                }
                else
                {
                    if (minBoundPoint.y > Corners[i].y)
                        minBoundPoint.y = Corners[i].y;
                }
                if (maxBoundPoint.z < Corners[i].z)
                {
                    maxBoundPoint.z = Corners[i].z;
                }
                else
                {
                    if (minBoundPoint.z > Corners[i].z)
                        minBoundPoint.z = Corners[i].z;
                }
            }
            middlePoint = maxBoundPoint.midPoint(minBoundPoint);
            // For example, a flat 10 by 2 box from the origin has middle (5, 1) and radius √26 ≈
            // 5.10.
            BoundingSphereRadius = middlePoint.Distance(maxBoundPoint);
            // textSize becomes the world length of the height edge, replacing any value
            // GetTransformedBounds stored.
            textSize = Corners[1].Distance(Corners[2]);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void ExpandBounds(ref Point3D mak, ref Point3D min, IRenderer render) // whole bound
        {
            //
            for (Int32 j = 0; j < Corners.Length; j++)
            {
                // Each corner is converted to window coordinates first, so the caller's extremes
                // grow in screen space.
                Point3D ptj = render.GetWindowPointEx(Corners[j]);
                if (mak.X < ptj.X)
                {
                    mak.X = ptj.X;
                }
                else if (min.X > ptj.X)
                {
                    min.X = ptj.X;
                }
                if (mak.Y < ptj.Y)
                {
                    mak.Y = ptj.Y;
                }
                else if (min.Y > ptj.Y)
                {
                    min.Y = ptj.Y;
                }
                if (mak.Z < ptj.Z)
                {
                    mak.Z = ptj.Z;
                }
                else if (min.Z > ptj.Z)
                {
                    min.Z = ptj.Z;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void FindExtremeVertices(
            BoundsProbe mostLeft, BoundsProbe mostRight, BoundsProbe
                                                        mostTop, BoundsProbe mostBottom, sdFrustum frus)
        {
            //
            var zoomX = 0d; var zoomY = 0d;
            for (Int32 j = 0; j < Corners.Length; j++) // boundarypoint
            {
                // For each corner, the frustum gives horizontal and vertical zoom values, and each
                // probe keeps the corner with the most extreme value on its side.
                frus.GetFrustumZoomValue(ref Corners[j],
                  ref zoomX, ref zoomY);
                if (zoomX < mostLeft.Distance)
                {
                    mostLeft.Position = Corners[j];
                    mostLeft.Distance = zoomX;
                }
                if (zoomX > mostRight.Distance)
                {
                    mostRight.Position = Corners[j];
                    mostRight.Distance = zoomX;
                }
                // Top keeps the smallest vertical value and bottom the largest.
                if (zoomY < mostTop.Distance)
                {
                    mostTop.Position = Corners[j];
                    mostTop.Distance = zoomY;
                }

                if (zoomY > mostBottom.Distance)
                {
                    mostBottom.Position = Corners[j];
                    mostBottom.Distance = zoomY;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal Double GetFontBaseHeight()
        {
            // The base height comes from the style, but without a document the method returns 0
            // and does not ask the style.
            if (document != null)
            {
                Double width = TextStyleData.GetBaseHeight();
                return width;
            }
            else
            {
                return 0;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal Double GetTextWidth()
        {
            String text = this.RawText;

            // Removes one marker string, then measures with MeasureCellWidth. GetTextWidthWithFlag
            // measures the same string with MeasureTextWidth and the wide flag, and
            // GetWidthDifference subtracts the two.
            text = text.Replace(Resources.StringTable.GetString2(20126), "");
            Double width = TextStyleData.MeasureCellWidth(text);
            return width;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal Double GetTextWidthWithFlag()
        {
            // 左边太空
            String text = RawText;

            text = text.Replace(Resources.StringTable.GetString2(20126), "");
            Double width = TextStyleData.MeasureTextWidth(text, HasWideChars);
            return width;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal Double GetWorldLength()
        {
            Double ptSize = 0;

            ptSize = TextHeight;

            //font
            String text = this.RawText;
            text = text.Replace(Resources.StringTable.GetString2(20126), "");
            Double textWidth = TextStyleData.MeasureCellWidth(text);
            Double baseHeight = GetFontBaseHeight();
            // Same scale as RebuildGeometry. For example, height 5, base height 1000, cell width
            // 4000 and WidthScale 1 give 20 world units.
            Double scale = ptSize / baseHeight;

            Double worldWidth = scale * textWidth * WidthScale;
            return worldWidth;
        }

        /// <summary>
        /// Get the exact length of the text in world unit
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Double GetTextWorldExactLength()
        {
            Double ptSize = 0;

            ptSize = TextHeight;

            // font
            String text = this.RawText;
            text = text.Replace(Resources.StringTable.GetString2(20126), "");
            // Differs from GetWorldLength only in measuring with MeasureTextWidth and the wide
            // flag instead of the cell width.
            Double textWidth = TextStyleData.MeasureTextWidth(text, HasWideChars);
            Double baseHeight = GetFontBaseHeight();
            Double scale = ptSize / baseHeight;

            Double worldWidth = scale * textWidth * WidthScale;
            return worldWidth;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal Double GetWidthDifference()
        {
            return (GetTextWidth() - GetTextWidthWithFlag());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal Double GetStyleSpacing()
        {
            return TextStyleData.BaseDepth;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void CollectPointArray(ref Point3D[] Allpts)
        {
            // The caller's array is replaced by a new four-element copy; when Corners is null the
            // caller's array is left unchanged.
            if (Corners != null)
            {
                Allpts = new Point3D[4];
                Array.Copy(Corners, 0, Allpts, 0, 4);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void ExpandBounds(ref Point3D mak, ref Point3D mini)
        {
            // Frozen texts do not widen the world bounds.
            if (Frozen) return;
            for (Int32 j = 0; j < Corners.Length; j++)
            {
                if (mak.x < Corners[j].x)
                {
                    mak.x = Corners[j].x;
                }
                else
                {
                    if (mini.x > Corners[j].x)
                        mini.x = Corners[j].x;
                }
                if (mak.y < Corners[j].y)
                {
                    mak.y = Corners[j].y;
                }
                else
                {
                    if (mini.y > Corners[j].y)
                        mini.y = Corners[j].y;
                }
                if (mak.Z < Corners[j].Z)
                {
                    mak.Z = Corners[j].Z;
                }
                else
                {
                    if (mini.Z > Corners[j].Z)
                        mini.Z = Corners[j].Z;
                }
            }
        }

        #endregion

        #region Integrate
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Serialize(BinaryWriter writer)
        {
            // A tag string from the table and version 2 come first. Deserialize starts by reading
            // the version, so the tag is read before Deserialize is called.
            writer.Write(Resources.StringTable.GetString2(20892));
            Int32 version = 2;
            writer.Write(version);

            base.Serialize(writer);
            // Field order must match DeserializeV2: base state, text, style name, height, width
            // scale, stacked flag, then the two justifications as Int16. The flip flags, direction
            // and column limit are not written.
            writer.Write(RawText);
            writer.Write(Style);
            writer.Write(TextHeight);
            writer.Write(WidthScale);
            writer.Write(IsStacked);
            writer.Write((Int16)HorizJustification);
            writer.Write((Int16)VertJustification);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Deserialize(BinaryReader reader)
        {
            Int32 version = reader.ReadInt32();
            // Version 1 streams lack the justification fields; any other version throws with a
            // message from the string table.
            switch (version)
            {
                case 1: // version 1 use liberation font
                    DeserializeV1(reader); break;
                case 2: // new version use HZ font
                    DeserializeV2(reader); break;
                default: throw new Exception(Resources.StringTable.GetString2(16));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DeserializeV2(BinaryReader reader)
        {
            //
            base.Deserialize(reader);
            // version 2, remove font name
            RawText = reader.ReadString();
            // version 2 remove style name.
            String style = reader.ReadString();
            // Goes through the Style setter, which needs a document and a matching style name;
            // otherwise the current style stays.
            Style = style;

            // The height is read after the style, so the stored height replaces any height the
            // Style setter took from the style.
            TextHeight = reader.ReadDouble();
            WidthScale = reader.ReadDouble();
            IsStacked = reader.ReadBoolean();

            HorizJustification = (TextHoriJustification)reader.ReadInt16();
            VertJustification = (TextVertJustification)reader.ReadInt16();

            // A rebuild at the end lays the text out with every field read.
            RebuildGeometry();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DeserializeV1(BinaryReader reader)
        {
            //
            base.Deserialize(reader);

            RawText = reader.ReadString();
            // Read and discarded so the stream position stays correct for the style name that
            // follows.
            Int16 fid = reader.ReadInt16(); // don't remove it, but don't use it, do nothing
            String style = reader.ReadString();
            Style = style;

            TextHeight = reader.ReadDouble();
            WidthScale = reader.ReadDouble();
            IsStacked = reader.ReadBoolean();
            // Version 1 has no justification fields, so the object keeps its current justification
            // values.
            RebuildGeometry();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void AssignId(ref Int32 id)
        {
            // A stacked text with more than one child gets no id and does not consume one,
            // matching WriteDxfBody, which writes nothing for it.
            if (GetStacked() == true && tempText.Count > 1) return;
            EntityId = (id);
            id = id + 1;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void WriteDxfBody(StreamWriter sw, DxfWriter dw)
        {
            if (GetStacked() == true && tempText.Count > 1)
                return;
            // Entity name from the string table, handle, subclass markers only when the writer's
            // version supports them, layer as group 8, then the common properties.
            dw.WriteStringValue(0, Resources.StringTable.GetString2(12532));

            dw.WriteHandle(EntityId);

            if (dw.IsSupportedVersion()) dw.WriteStringValue(100, Resources.StringTable.GetString2(12990));
            dw.WriteStringValue(8, LayerName);
            WriteDxfCommon(sw, dw);

            if (dw.IsSupportedVersion()) dw.WriteStringValue(100, Resources.StringTable.GetString2(20912));

            Point3D normal = ocsPoints[2] - ocsPoints[3];
            normal.Normalize();

            sdMatrix ocs = new sdMatrix();
            sdMath.GetOcsMatrix(normal, ocs);
            // DXF text points are written in the object coordinate system, so the insertion point
            // and lower-left corner are mapped through the inverse OCS matrix of the plane normal.
            sdMatrix oecInv2 = ocs.Inverse();
            Point3D corner = Corners[0];
            Point3D insert = VertexList[0];
            oecInv2.TransFormPts(ref insert);
            oecInv2.TransFormPts(ref corner);

            Int32 text_HOR_JUST = (Int32)HorizJustification;
            Int32 text_VER_JUST = (Int32)VertJustification;
            // Non-left justification writes the lower-left corner as the first point. Left writes
            // the insertion point. The insertion point is also written as the second alignment
            // point further down.
            if (HorizJustification != TextHoriJustification.Left)
            {
                dw.WriteDoubleValue(10, corner.x);
                dw.WriteDoubleValue(20, corner.y);
                dw.WriteDoubleValue(30, corner.z);
            }
            else
            {
                dw.WriteDoubleValue(10, insert.x);
                dw.WriteDoubleValue(20, insert.y);
                dw.WriteDoubleValue(30, insert.z);
            }

            if (Text.Length == 1)
            {
                String value = Text;
                Char[] charlist = Text.ToCharArray();
                // A single '^' has a table string appended; every other text goes through
                // EncodeUnicodeText.
                if (charlist[0] == '^')
                    value = Text + Resources.StringTable.GetString2(90);
                else
                    value = EncodeUnicodeText();
                // Any exception from these three writes is caught and discarded, and writing goes
                // on with the rotation group.
                try
                {
                    dw.WriteDoubleValue(40, Height);
                    dw.WriteStringValue(1, value);
                    dw.WriteDoubleValue(41, WidthFactor);
                }
                catch { }
            }
            else
            {
                String value = EncodeUnicodeText(); //  for unicode font
                try
                {
                    dw.WriteDoubleValue(40, Height);
                    dw.WriteStringValue(1, value);
                    dw.WriteDoubleValue(41, WidthFactor);
                }
                catch { }
            }

            Point3D xAxis = ocsPoints[0] - ocsPoints[3];
            oecInv2.TransFormPts(ref xAxis);

            // Rotation is computed again from ocsPoints through the getter, not stored.
            dw.WriteDoubleValue(50, Rotation);

            dw.WriteStringValue(7, Style); // text fontname

            // 有水平对齐的时候，必须发送11 21 31，要不然CAD显示的文字的位置不一样
            Int32 flags = 0;
            if (_backward)
                flags += 2;
            if (_upsideDown)
                flags += 4;

            dw.WriteIntValue(71, flags); //2 = Text is backward (mirrored in X).
                                         //4 = Text is upside down (mirrored in Y).

            dw.WriteIntValue(72, text_HOR_JUST);// Integer codes (not DXF string codes): 
                                                //0 = Left; 1= Center; 2 = Right 
                                                //3 = Aligned (if vertical alignment = 0)
                                                //4 = Middle (if vertical alignment = 0)  
                                                //5 = Fit (if vertical alignment = 0)

            dw.WriteDoubleValue(11, insert.x);
            dw.WriteDoubleValue(21, insert.y);
            dw.WriteDoubleValue(31, insert.z);

            // The plane normal is written as the extrusion direction, matching the OCS used for
            // the points above.
            dw.WriteDoubleValue(210, normal.x); //210,220,230  Extrusion direction (optional; default = 0, 0, 1) 
            dw.WriteDoubleValue(220, normal.y); //DXF: X value; APP: 2D vector
            dw.WriteDoubleValue(230, normal.z); //DXF: Z value of the extrusion direction

            if (dw.IsSupportedVersion()) dw.WriteStringValue(100, Resources.StringTable.GetString2(20912));
            // The vertical justification is written as the enum's integer value after a second
            // subclass marker.
            dw.WriteIntValue(73, text_VER_JUST);//Group 73 can be omitted if the vertical alignment = 0
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private String EncodeUnicodeText()
        {
            String text = "";

            for (Int32 j = 0; j < Text.Length; j++)
            {
                // Codes above 0x100 become a table prefix plus the code formatted with a table
                // format string; other characters are copied. For example, 'A' stays "A".
                if (Text[j] > 0x100)
                {
                    Int32 uni_char_id = Text[j];
                    text += Resources.StringTable.GetString2(13126) + uni_char_id.ToString(Resources.StringTable.GetString2(14870));
                }
                else
                {
                    text += Text[j];
                }
            }
            return text;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Dispose(Boolean disposing)
        {
            // Drops the style, corners and matrix references and empties the text before the base
            // cleanup.
            TextStyleData = null;
            Corners = null;
            // Other objects can also be disposed of from here.
            RawText = "";
            textMatrix = null; // transformation matrix
            Corners = null;
            base.Dispose(disposing);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void UpdateCopyMotion(Point2D pt0)
        {
            base.UpdateCopyMotion(pt0);
            // The base class moves the vertex while copying; the rebuild keeps the preview text in
            // step.
            RebuildGeometry();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void CommitCopyPoint(Point3D pt0)
        {
            // Committing a copy point does not rebuild; the rebuild happens during motion and at
            // EndCopyMotion.
            base.CommitCopyPoint(pt0);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void EndCopyMotion(Boolean undo)
        {
            base.EndCopyMotion(undo);
            RebuildGeometry();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Int32 CompareTo(Object obj)
        {
            // Every pair of texts compares equal, so sorts do not reorder texts by any text
            // property.
            return 0; // don't sort by linecolor in same type
        }

        #endregion

        #region IsDesign
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Move(Point3D t)
        {
            // Translates the cached bounds, corners, underline and every child directly instead of
            // rebuilding, so a move costs no remeasuring.
            base.Move(t);
            maxBoundPoint = maxBoundPoint + t;
            minBoundPoint = minBoundPoint + t;
            middlePoint = middlePoint + t;
            for (Int32 i = 0; i < 4; i++)
            {
                Corners[i] = Corners[i] + t;
            }
            underline[0] = underline[0] + t;
            underline[1] = underline[1] + t;
            for (Int32 k = 0; k < tempText.Count; k++)
            {
                tempText[k].Move(t);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SetWorldVertex(Int32 vertexNum, Point3D point)
        {
            // Indexes past the vertex list are ignored; a valid index marks the text for regen,
            // and RegenAll clears that mark again.
            if (vertexNum >= VertexList.Count)
                return;
            VertexList[vertexNum] = point;
            needsRegen = true;

            RegenAll();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SetWindowVertex(Int32 vertexNum, Point2D pt0)
        {
            base.SetWindowVertex(vertexNum, pt0);
            // The base class converts the window point; RegenAll then rebuilds the layout and the
            // bounds.
            RegenAll(); // for all objects
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void OffsetVertex(Int32 vertexNum, Point3D vec)
        {
            // Only the corners are shifted by the offset here; nothing is rebuilt.
            base.OffsetVertex(vertexNum, vec);
            //
            for (Int32 i = 0; i < Corners.Length; i++)
                Corners[i] += vec;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void ApplyMatrix(sdMatrix mat)
        {
            // Order matters: the base transforms the points first, then the OCS y scale is folded
            // into TextHeight, and only then is the layout rebuilt with the new height.
            base.ApplyMatrix(mat);
            ApplyOcsScaleToHeight();
            RebuildGeometry();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Regen()
        {
            RegenAll();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RegenAll()
        {
            // The non-stacked path of RebuildGeometry does not refresh bounds, so UpdateBounds
            // follows it here.
            RebuildGeometry();
            UpdateBounds(); // Regen bounding box
            needsRegen = false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override sdBase Clone()
        {
            // The default constructor adds no insertion point, but the list is cleared anyway
            // before CloneInto copies the base state.
            sdText result = new sdText();
            result.VertexList.Clear();
            CloneInto(result);
            result.HasWideChars = HasWideChars;
            result.RawText = RawText;
            result.HorizJustification = HorizJustification;
            result.VertJustification = VertJustification;
            // The document is assigned before Style because the Style setter needs it to find the
            // style by name.
            result.document = document;
            result.Style = Style;
            // Height is assigned after Style, so it replaces any height the style setter took from
            // the style.
            result.TextHeight = TextHeight;
            result._backward = _backward;
            result._upsideDown = _upsideDown;
            result.IsStacked = IsStacked;
            result.rightToLeft = rightToLeft;
            result.maxLineWidth = maxLineWidth;
            // Assigned last through the setter, so the final rebuild runs with every copied field;
            // a width scale of zero or less becomes 0.5 in the clone.
            result.WidthFactor = WidthScale;
            // ---------------------------------------------------------
            result.UpdateBounds();
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void OnReset()
        {
            // A reset regenerates layout and bounds through Regen.
            Regen();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override FrustumCullShape CreateCullInfo()
        {
            FrustumCullShape result = new FrustumCullShape();
            for (Int32 k = 0; k < Corners.Length; k++)
            {
                // Four edges, each from corner k to corner (k + 1) % 4, so the last edge closes
                // the loop from upper-left back to lower-left.
                result.Lines.Add(new LineItem(Corners[k], Corners[(k + 1) % Corners.Length]));
            }
            return result;
        }

        #endregion

        #region static ctor

        [MethodImpl(MethodImplOptions.NoInlining)]
        static sdText()
        {
            // LicenseManager.Validate throws when no valid license is found, so the type fails to
            // initialise and no sdText can be used. The static defaults below are set only after
            // validation succeeds.
            LicenseManager.Validate(typeof(sdText));
            LineSpacing = 1.0;
            FastGenBound = false;
            OnXYPlane = false;
        }
        #endregion
    }
}
