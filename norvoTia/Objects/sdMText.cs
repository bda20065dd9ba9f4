/*
 * Holds a multi-line, wrapped text entity. The content string is parsed into a layout of text
 * segments in local space. UpdateGeometry wraps that layout to RectWidth, derives four world-space
 * corners and builds the 16-value matrix that draws the layout at the insertion point. The
 * RectWidth, WidthFactor, FontType and Align setters rerun UpdateGeometry, while Text and Height
 * only re-parse through RebuildText, so RegenAll or UpdateGeometry must follow before the corners
 * match the content. The corners and the matrix feed drawing, culling, bounds, grip editing,
 * binary serialization and DXF output; the layout is owned here and released in Dispose.
 */
namespace norvoTia.Objects
{
    #region Using Directives

    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Runtime.CompilerServices;

    using Converters.TextStyle;
    using CullingLines;
    using Drawing.Texts;
    using DrawState;
    using Export;
    using External.Rendering;
    using DxfText;
    using Frustum;
    using FrustumCulling;
    using norvoTia;
    using Interface;
    using Layers2;
    using Layout;
    using Licensing3;
    using Main;
    using OffsetTools;
    using Resources;
    using SceneObjects;
    using sdGeometry;
    using SymbolTable;
    using Utility;

    #endregion

    [Serializable]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [LicenseProvider(typeof(LicenseKeyProvider))]
    public class sdMText : sdBase, IText, IRegenAll
    {
        #region Fields

        /// <summary>
        /// Shared across all instances and incremented by both constructors and by OnSelected;
        /// nothing in this class reads it.
        /// </summary>
        public static int Counter;

        private bool m_Antialiase;

        /// <summary>
        /// When this owner is an sdDimBase, UpdateGeometry skips both the overflow capture and the
        /// clamping of the corners to RectWidth.
        /// </summary>
        internal sdBase DimensionOwner;

        /// <summary>
        /// Owns the parsed segments and lines in layout space; it is drawn through m_matrix16 and
        /// is null after Dispose, which makes UpdateGeometry return at once.
        /// </summary>
        internal MTextNode TextLayout;

        /// <summary>
        /// Wrap width passed by reference to WrapObjects, so wrapping may change it. A zero set
        /// through RectWidth is replaced by 1000000.
        /// </summary>
        internal double WidthValue;

        /// <summary>
        /// Line spacing passed to WrapObjects. Setting it through LineSpaceFactor stores the value
        /// only; the layout changes on the next UpdateGeometry.
        /// </summary>
        internal double LineSpacingValue;

        private bool m_drawFrame;

        private norvoTia.Professional.Misc.sdColor m_color;

        private bool m_fill;

        /// <summary>
        /// Set by UpdateGeometry only when the wrapped layout is wider than RectWidth, and
        /// transformed to world space with the corners. When it is non-null, GetCorners returns it
        /// in place of BoundingCorners.
        /// </summary>
        private Point3D[] m_trapeziumRenderInfo;

        internal sdLeader Leader;

        /// <summary>
        /// Written by RecalculateOrientation from the in-plane angle of the X axis, and stored in
        /// binary serialization.
        /// </summary>
        internal double RotationAngle;

        /// <summary>
        /// Raw content string, which may carry backslash-escaped format codes; the layout is
        /// rebuilt from it by RebuildText.
        /// </summary>
        internal string Content;

        internal double TextHeight;

        /// <summary>
        /// Chooses which corner or edge midpoint UpdateGeometry pins to the insertion point (see
        /// GetTextPos).
        /// </summary>
        internal TextJustification Justification;

        /// <summary>
        /// Only controls whether the fill colour is written and read during binary serialization.
        /// </summary>
        private bool m_hasFillColor;

        /// <summary>
        /// World-space corners after UpdateGeometry. GetTextPos treats index 0 as bottom-left, 1 as
        /// bottom-right, 2 as top-right and 3 as top-left.
        /// </summary>
        internal Point3D[] BoundingCorners;

        internal sdTextStyle CurrentStyle;

        /// <summary>
        /// Horizontal scale copied into the layout's Scale by RebuildText; the WidthFactor setter
        /// replaces values at or below zero with 0.5.
        /// </summary>
        internal double WidthScale;

        /// <summary>
        /// Text height divided by the style's base height, recomputed by the Text and Height
        /// setters; for example, a height of 2.5 with a base height of 5 gives 0.5.
        /// </summary>
        private double m_heightRatio;

        /// <summary>
        /// Distance between the second and third transformed corners, refreshed by UpdateBounds and
        /// compared with the renderer's SmallLimitText.
        /// </summary>
        private double m_totalTextLength;

        /// <summary>
        /// Layout-to-world transform in the 16-value form that MultMatrix16 takes, starting as
        /// identity; UpdateGeometry rewrites it from the OCS matrix plus the justification shift.
        /// </summary>
        private double[] m_matrix16;

        #endregion

        #region Properties

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override bool GetPurged()
        {
            return base.GetPurged();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void SetPurged(bool value)
        {
            // Purging propagates in this order: to the style, to the base entity, then to the
            // visibility of every text in the layout.
            this.CurrentStyle.Purged = value;
            base.SetPurged(value);
            this.TextLayout.SetTextVisibility(value);
        }

        public double LineSpaceFactor
        {
            [MethodImpl(MethodImplOptions.NoInlining)]

            get
            {
                return this.LineSpacingValue;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.LineSpacingValue = value;
            }
        }

        public double RectWidth
        {
            [MethodImpl(MethodImplOptions.NoInlining)]

            get
            {
                return this.WidthValue;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Only zero (or negative zero) matches here; any non-zero width, even a negative
                // one, is stored as given before the layout is rewrapped.
                if (Math.Abs(value) <= 0)
                {
                    value = 1000000;
                }

                this.WidthValue = value;
                this.UpdateGeometry();
            }
        }

        public double Rotation
        {
            [MethodImpl(MethodImplOptions.NoInlining)]

            get
            {
                // The Z axis (axis point 2 minus origin point 3) defines the text plane. The
                // X-axis point and the origin are mapped into that plane through the inverse OCS
                // matrix, so the angle is measured within the plane rather than in world XY.
                Point3D refVars = this.ocsPoints[2] - this.ocsPoints[3];
                refVars.Normalize();

                sdMatrix m1 = new sdMatrix();
                sdMath.GetOcsMatrix(refVars, m1);

                sdMatrix m1Inv = m1.Inverse();

                Point3D[] t1 = new Point3D[2];
                t1[0] = this.ocsPoints[0];
                t1[1] = this.ocsPoints[3];

                m1Inv.TransFormPts(t1);

                Point3D vars = t1[0] - t1[1];
                double aa = sdMath.FindAngle(vars);

                return aa;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                Point3D Factor = new Point3D(1, 1, 1);

                // Each scale factor is the axis point's distance from the origin divided by 10.
                // For example, an X axis point 20 units away gives X = 2; ApplyScaleAndRotation
                // then applies this scale together with the new angle.
                Factor.X = this.ocsPoints[0].Distance(this.ocsPoints[3]) / 10.0;
                Factor.Y = this.ocsPoints[1].Distance(this.ocsPoints[3]) / 10.0;
                Factor.Z = this.ocsPoints[2].Distance(this.ocsPoints[3]) / 10.0;

                this.ApplyScaleAndRotation(Factor, value);
            }
        }

        public double WidthFactor
        {
            [MethodImpl(MethodImplOptions.NoInlining)]

            get
            {
                return this.WidthScale;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.WidthScale = value;
                if (this.WidthScale <= 0)
                {
                    this.WidthScale = 0.5;
                }

                this.UpdateGeometry();
            }
        }

        public sdTextStyle FontType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]

            get
            {
                return this.CurrentStyle;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.CurrentStyle = value;
                this.UpdateGeometry();
            }
        }

        [TypeConverter(typeof(TextStyleConverter))]
        public string Style
        {
            [MethodImpl(MethodImplOptions.NoInlining)]

            get
            {
                return this.CurrentStyle.Style;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Without a document, or when the name is not found, the assignment is ignored and
                // the current style stays. On success only the layout's font is reapplied; the
                // corners are not recomputed here.
                if (this.document == null)
                {
                    return;
                }

                sdTextStyle pStly =
                    this.document.TextStyles.Find(value);

                if (pStly == null)
                {
                    return;
                }

                this.CurrentStyle = pStly;
                this.TextLayout.ApplyFontStyle(this.CurrentStyle);
            }
        }

        public bool DrawFrame
        {
            [MethodImpl(MethodImplOptions.NoInlining)]

            get
            {
                return this.m_drawFrame;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.m_drawFrame = value;
            }
        }

        public string Text
        {
            [MethodImpl(MethodImplOptions.NoInlining)]

            get
            {
                return this.Content;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.Content = value;
                // The ratio is computed before the empty-string check, so it stays current even
                // when the layout is cleared.
                double baseHeight = this.GetBaseHeight();
                this.m_heightRatio = baseHeight;
                this.m_heightRatio = this.TextHeight / this.m_heightRatio;

                // An empty string clears the layout without parsing; any other value, including
                // null, goes through RebuildText.
                if (this.Content == "")
                {
                    this.TextLayout.ClearAll();
                    return;
                }

                this.RebuildText();
            }
        }

        public TextJustification Align
        {
            [MethodImpl(MethodImplOptions.NoInlining)]

            get
            {
                return this.Justification;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.Justification = value;
                this.UpdateGeometry();
            }
        }

        public double Height
        {
            [MethodImpl(MethodImplOptions.NoInlining)]

            get
            {
                return this.TextHeight;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.TextHeight = value;

                // The height is always stored, but the ratio and the layout are refreshed only
                // when content exists.
                if (this.Content != null)
                {
                    double baseHeight = this.GetBaseHeight();
                    this.m_heightRatio = baseHeight;
                    this.m_heightRatio = this.TextHeight / this.m_heightRatio;

                    this.RebuildText();
                }
            }
        }

        public double Length
        {
            [MethodImpl(MethodImplOptions.NoInlining)]

            get
            {
                return this.GetTextExactLength();
            }
        }

        public Professional.Misc.sdColor FillColor
        {
            [MethodImpl(MethodImplOptions.NoInlining)]

            get
            {
                return this.m_color;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
            }
        }

        public bool Fill
        {
            [MethodImpl(MethodImplOptions.NoInlining)]

            get
            {
                return this.m_fill;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.m_fill = value;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal sdFont GetFont()
        {
            return this.CurrentStyle.Font;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void SetFont(sdFont value)
        {
            // The font is set on the shared style object, so every entity using that style sees
            // the change; only this entity's geometry is refreshed here.
            this.CurrentStyle.CurrentFont = value;
            this.UpdateGeometry();
        }

        #endregion

        #region Constructors and Destructors

        [MethodImpl(MethodImplOptions.NoInlining)]
        static sdMText()
        {
            // Runs once, before the type is first used, and checks for a licence; a failed check
            // throws, and the type cannot be constructed.
            LicenseManager.Validate(typeof(sdMText));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public sdMText(sdDrawArea d)
        {
            // The matrix starts as identity, so the layout draws untransformed until
            // UpdateGeometry runs.
            this.m_matrix16 = new double[16];

            this.WidthValue = 1;
            this.LineSpacingValue = 1;

            this.Content = "";
            this.BoundingCorners = new Point3D[4];

            this.WidthScale = 1;

            // This constructor seeds four zero vertices; the positional constructor seeds five
            // copies of the position. UpdateGeometry later replaces the list with the layout's
            // bounding points.
            this.VertexList = new Point3DList(1);

            this.BoundingCorners[0] = new Point3D(0, 0, 0);
            this.BoundingCorners[1] = new Point3D(0, 0, 0);
            this.BoundingCorners[2] = new Point3D(0, 0, 0);
            this.BoundingCorners[3] = new Point3D(0, 0, 0);

            var m = new sdMatrix();
            sdMatrix.SetIdentity(m.mat);
            sdMatrix.Past4x4to16Matrix(m.mat, this.m_matrix16);

            this.m_color = new Professional.Misc.sdColor(this);

            this.VertexList.Add(new Point3D(0, 0, 0));
            this.VertexList.Add(new Point3D(0, 0, 0));
            this.VertexList.Add(new Point3D(0, 0, 0));
            this.VertexList.Add(new Point3D(0, 0, 0));

            Counter++;
            // Content is empty and the layout holds no segments until Text is set or RebuildText
            // is called.
            this.TextLayout = new MTextNode(d);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public sdMText(string tmptext, Point3D pos, sdDrawArea d)
        {
            this.m_matrix16 = new double[16];

            this.WidthValue = 1;
            this.LineSpacingValue = 1;
            this.Content = "";
            this.BoundingCorners = new Point3D[4];

            this.WidthScale = 1;

            // Every vertex starts at the insertion position, so grips and bounds coincide at that
            // point until the first UpdateGeometry.
            this.VertexList = new Point3DList(5);
            this.VertexList.Add(pos);
            this.VertexList.Add(pos);
            this.VertexList.Add(pos);
            this.VertexList.Add(pos);
            this.VertexList.Add(pos);

            this.BoundingCorners[0] = new Point3D(0, 0, 0);
            this.BoundingCorners[1] = new Point3D(0, 0, 0);
            this.BoundingCorners[2] = new Point3D(0, 0, 0);
            this.BoundingCorners[3] = new Point3D(0, 0, 0);

            // The content is stored but not parsed; the layout stays empty until RebuildText runs.
            this.Content = tmptext;

            var m = new sdMatrix();
            m.SetIdentity();

            sdMatrix.Past4x4to16Matrix(m.mat, this.m_matrix16);
            Counter++;

            this.m_color = new Professional.Misc.sdColor(this);
            this.TextLayout = new MTextNode(d);
        }

        #endregion

        #region Public Properties

        public bool Antialiase
        {
            [MethodImpl(MethodImplOptions.NoInlining)]

            get
            {
                return this.m_Antialiase;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.m_Antialiase = value;

                // The flag is pushed down to each segment's existing text object, and segments
                // without one are skipped. Segments created by a later re-parse do not get it from
                // this loop.
                foreach (MTextNode mt in this.TextLayout.Segments)
                {
                    if (mt.TextObject != null)
                    {
                        mt.TextObject.Antialiase = value;
                    }
                }
            }
        }

        #endregion

        #region Methods

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal Point3D[] GetCorners()
        {
            // Prefers the overflow quadrilateral so that the fill, the frame and culling cover
            // text that runs past the wrap width.
            if (this.m_trapeziumRenderInfo != null)
            {
                return this.m_trapeziumRenderInfo;
            }

            return this.BoundingCorners;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override FrustumCullShape CreateCullInfo()
        {
            var vbWorldPoints = new FrustumCullShape();

            Point3D[] points = this.GetCorners();

            for (int z = 0; z < points.Length; z++)
            {
                // Closes the outline with the modulo: four corners give the edges 0-1, 1-2, 2-3
                // and 3-0.
                vbWorldPoints.Lines.Add(new LineItem(points[z], points[(z + 1) % points.Length]));
            }

            return vbWorldPoints;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override bool IsAllPointsInFrustum(sdFrustumClass frus)
        {
            Point3D[] pts = this.GetCorners();

            // Returns false on the first corner outside the frustum, so the result is true only
            // when every corner is inside.
            for (int i = 0; i < pts.Length; i++)
            {
                if (!frus.PointInFrustum(pts[i].x, pts[i].y, pts[i].z))
                {
                    return false;
                }
            }

            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<sdText> GetAllTexts(out Point3D[] underlines)
        {
            var m1 = new sdMatrix();
            // The stored 16-value matrix is unpacked back into 4x4 form so it can be applied to
            // each clone.
            sdMatrix.PastOpenGL16to4x4Matrix(this.m_matrix16, m1.mat);

            List<sdText> contexts = new List<sdText>();

            foreach (MTextNode mt in this.TextLayout.Segments)
            {
                if (mt.TextObject != null)
                {
                    // The matrix is applied to a copy of each segment's sdText, so the layout's own
                    // texts stay in layout space.
                    var worldText = mt.TextObject.Clone() as sdText;
                    worldText.ApplyMatrix(m1);
                    contexts.Add(worldText);
                }
            }

            underlines = null;

            // Underlines stay null when the layout has no outline; otherwise a copy is moved into
            // world space with the same matrix.
            if (this.TextLayout.Outline != null)
            {
                underlines = (Point3D[])this.TextLayout.Outline.Clone();
                m1.TransFormPts(underlines);
            }

            return contexts;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<sdText> GetAllTextsCombineSamePara(out Point3D[] underlines)
        {
            var m1 = new sdMatrix();
            sdMatrix.PastOpenGL16to4x4Matrix(this.m_matrix16, m1.mat);

            List<sdText> contexts = new List<sdText>();

            // Produces one text per layout line. The texts of the line's items are concatenated
            // and placed on a clone of the first item, so that item's style and position apply to
            // the whole line, and each line needs at least one item.
            foreach (StackLayout l in this.TextLayout.Lines)
            {
                string words = "";

                for (int cc = 0; cc < l.Items.Count; cc++)
                {
                    words += l.Items[cc].TextObject.Text;
                }

                var sdTxt = l.Items[0].TextObject.Clone() as sdText;
                sdTxt.Text = words;
                // Regenerating after the text is replaced rebuilds the clone's geometry for the
                // joined string before the matrix moves it.
                sdTxt.RegenAll();

                sdTxt.ApplyMatrix(m1);
                contexts.Add(sdTxt);
            }

            underlines = null;

            if (this.TextLayout.Outline != null)
            {
                underlines = (Point3D[])this.TextLayout.Outline.Clone();
                m1.TransFormPts(underlines);
            }

            return contexts;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void AddToHold(ObjectGroups list, sdMatrix mat, sdBase p, sdBase topPa)
        {
            // Queues this entity, with its parent, its top parent and the given transform, as one
            // hold object instead of adding its geometry.
            TextHoldObject dc = new TextHoldObject(p, topPa);
            dc.pObj = this;
            dc.transform = mat;
            list.Objects.Add(dc);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ApplyScaleAndRotation(Point3D a, double b)
        {
            // The plane normal is taken before the axes are rewritten, so the final DXF-style
            // plane matrix uses the orientation the text had on entry.
            Point3D n = this.ocsPoints[2] - this.ocsPoints[3];
            n.Normalize();

            this.SetOcsOrigin(this.VertexList[0]);
            var tmpPos = new Point3D(0, 0, 0);
            var m = new sdMatrix();
            m.SetIdentity();

            // Absolute values keep the scale from mirroring the axes; only the first three points
            // (the axis ends) are scaled about the local origin.
            m.Scale(Math.Abs(a.X), Math.Abs(a.Y), Math.Abs(a.Z), tmpPos);

            sdMatrix.TransFormPts(this.ocsPoints, m.mat, 3);

            m.SetIdentity();
            // The angle is negated before rotating about axis point 2, and the rotation applies
            // only to the three axis points.
            m.Rotate(tmpPos, this.ocsPoints[2], -b);
            sdMatrix.TransFormPts(this.ocsPoints, m.mat, 3);

            m.SetIdentity();
            sdMath.GetMatrixDxf(n, m);
            m.TransFormPts(this.ocsPoints, 4);

            // The axis ends are moved back so they sit relative to origin point 3 again after the
            // plane transform.
            for (int i = 0; i < 3; i++)
            {
                this.ocsPoints[i].X += this.ocsPoints[3].X;
                this.ocsPoints[i].Y += this.ocsPoints[3].Y;
                this.ocsPoints[i].Z += this.ocsPoints[3].Z;
            }

            this.UpdateGeometry();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Point3D GetTextPos()
        {
            // 출력 위치가 최좌하단으로 되어 있으므로,  실제 출력 위치를 반환하려면  4개의 점을 이용해야함.
            if (this.Align == TextJustification.topLeft || this.Align == default(TextJustification))
            {
                return this.BoundingCorners[3];
            }

            // Center is grouped with top-center, right with top-right and middle with middle-left;
            // the default enum value is handled as top-left.
            if (this.Align == TextJustification.topCenter
                || this.Align == TextJustification.center)
            {
                return this.BoundingCorners[3].midPoint(this.BoundingCorners[2]);
            }

            if (this.Align == TextJustification.topRight || this.Align == TextJustification.right)
            {
                return this.BoundingCorners[2];
            }

            if (this.Align == TextJustification.middleLeft || this.Align == TextJustification.middle)
            {
                return this.BoundingCorners[3].midPoint(this.BoundingCorners[0]);
            }

            if (this.Align == TextJustification.middleCenter)
            {
                // The midpoint of the diagonal between corners 3 and 1 is the centre of the box.
                return this.BoundingCorners[3].midPoint(this.BoundingCorners[1]);
            }

            if (this.Align == TextJustification.middleRight)
            {
                return this.BoundingCorners[1].midPoint(this.BoundingCorners[2]);
            }

            if (this.Align == TextJustification.bottomLeft)
            {
                return this.BoundingCorners[0];
            }

            if (this.Align == TextJustification.bottomCenter)
            {
                return this.BoundingCorners[0].midPoint(this.BoundingCorners[1]);
            }

            if (this.Align == TextJustification.bottomRight)
            {
                return this.BoundingCorners[1];
            }

            // Any justification not listed yields the world origin, so UpdateGeometry shifts the
            // text by the whole insertion point.
            return new Point3D(0, 0, 0);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void DrawForSelectionPoint(IRenderer rend, List<sdSelectBase> ColorSelectionList)
        {
            this.AssignSelectionColor();

            // The selection ID is drawn as a flat colour so that a pick can be read back from the
            // pixel; for example, a byte of 128 becomes about 0.502.
            rend.Set2DColor(new[] { this.selectionColorId[0] / 255f, this.selectionColorId[1] / 255f, this.selectionColorId[2] / 255f });

            if (this.InteractionAttributes.DispStatus == DisplayStatus.point)
            {
                // In point display mode, only the centre of the bounds is drawn for picking.
                rend.DrawSinglePoint(this.middlePoint);
            }
            else
            {
                this.DrawBody(rend);
            }

            ColorSelectionList.Add(this);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void SetRgbColor(Color color)
        {
            // Converts each byte to the 0-1 range the renderer uses; for example, R = 255 gives
            // 1.0. Alpha is left unchanged.
            this.LineColor._colorOgl[0] = color.R / 255f;
            this.LineColor._colorOgl[1] = color.G / 255f;
            this.LineColor._colorOgl[2] = color.B / 255f;

            if (this.TextLayout != null)
            {
                this.TextLayout.ReapplyLineColors();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void RenderOverlay(IRenderer render)
        {
            // The XOR colour lets the overlay be drawn over the scene and then erased by drawing
            // it again.
            render.SetXorColor(this.LineColor._colorOgl);
            render.PushMatrix();
            render.MultMatrix16(this.m_matrix16);
            this.TextLayout.Draw(render, false);
            render.PopMatrix();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void RenderGeometry(IRenderer render)
        {
            render.PushMatrix();
            render.MultMatrix16(this.m_matrix16);
            this.TextLayout.Render(render);
            render.PopMatrix();

            // The fill and the frame use world-space corners, so they are drawn after the matrix
            // is popped. The fill is tinted at a fixed alpha of 0.4.
            if (this.m_fill)
            {
                var f = new float[4];
                this.m_color.WriteComponents(ref f);
                f[3] = 0.4f;
                Point3D[] pts = this.GetCorners();

                render.DrawTransparentPolygon(pts, f);
            }

            if (this.m_drawFrame)
            {
                Point3D[] pts = this.GetCorners();

                render.DrawLineLoop(pts);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void DrawColored(bool color)
        {
            IRenderer render = this.document.Renderer;

            render.PushMatrix();
            render.MultMatrix16(this.m_matrix16);

            // A ByBlock colour leaves whatever colour the renderer already holds, so the block's
            // colour shows through.
            if (color && this.LineColor.ByColor != Constants.ByType.ByBlock)
            {
                render.Set2DColor(this.LineColor._colorOgl);

                // When ActiveSpaceView is non-zero, pure white (255, 255, 255) is swapped for
                // opaque black.
                if (this.Document.ActiveSpaceView != 0 && this.LineColor.RGBColor.R == 255 && this.LineColor.RGBColor.G == 255
                    && this.LineColor.RGBColor.B == 255)
                {
                    render.Set2DColor(0f, 0f, 0f, 1f);
                }
            }

            this.TextLayout.Draw(render, color);
            render.PopMatrix();

            if (this.m_fill)
            {
                var f = new float[4];
                this.m_color.WriteComponents(ref f);
                f[3] = 0.4f;
                Point3D[] pts = this.GetCorners();

                render.DrawTransparentPolygon(pts, f);
            }

            if (this.m_drawFrame)
            {
                Point3D[] pts = this.GetCorners();

                render.DrawLineLoop(pts);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void RenderShaded(IRenderer render)
        {
            // Frozen or hidden entities draw nothing. Entities whose bounding sphere is below the
            // renderer's TooSmallLimit collapse to one point at the insertion vertex. Both
            // remaining cases draw the full coloured body.
            if (this.Frozen)
            {
                return;
            }

            if (!this.IsVisibleIn(render))
            {
                return;
            }

            if (this.BoundingSphereRadius < render.TooSmallLimit)
            {
                render.DrawSinglePoint(this.VertexList[0]);
                return;
            }

            if (this.m_totalTextLength < render.SmallLimitText)
            {
                this.DrawTextBody(render, true);
                return;
            }

            this.DrawTextBody(render, true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DrawTextBody(IRenderer r, bool color)
        {
            r.PushMatrix();
            r.MultMatrix16(this.m_matrix16);

            if (color)
            {
                if (this.LineColor.ByColor != Constants.ByType.ByBlock)
                {
                    r.Set2DColor(this.LineColor._colorOgl);
                }

                if (this.Document.ActiveSpaceView != 0 && this.LineColor.RGBColor.R == 255 && this.LineColor.RGBColor.G == 255
                    && this.LineColor.RGBColor.B == 255)
                {
                    r.Set2DColor(0f, 0f, 0f, 1f);
                }
            }

            this.TextLayout.Draw(r, true);
            r.PopMatrix();

            if (this.m_fill)
            {
                var f = new float[4];
                this.m_color.WriteComponents(ref f);
                f[3] = 0.4f;
                Point3D[] pts = this.GetCorners();

                // In colour mode the fill is the translucent overflow-aware quadrilateral;
                // otherwise it is an opaque polygon over BoundingCorners.
                if (color)
                {
                    r.DrawTransparentPolygon(pts, f);
                }
                else
                {
                    r.Draw2DPolygon(this.BoundingCorners, 4);
                }
            }

            if (this.m_drawFrame)
            {
                Point3D[] pts = this.GetCorners();

                r.DrawLineLoop(pts);
            }

            // The line width is applied after all drawing in this method.
            this.ApplyLineWidth();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void DrawWireframe()
        {
            IRenderer render = this.document.Renderer;

            render.PushMatrix();
            render.MultMatrix16(this.m_matrix16);
            this.TextLayout.Draw(render, true);
            render.PopMatrix();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DrawOutline(IRenderer render)
        {
            this.TextLayout.DrawHighlight(render, true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void DrawHighlight(IRenderer render)
        {
            this.DrawContents(render);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void DrawBody(IRenderer render)
        {
            if (this.Frozen)
            {
                return;
            }

            // Three levels of detail: a single point below TooSmallLimit, just the box when the
            // text length is below SmallLimitText, and otherwise the glyphs without colour.
            if (this.BoundingSphereRadius < render.TooSmallLimit)
            {
                render.DrawSinglePoint(this.VertexList[0]);
            }
            else if (this.m_totalTextLength < render.SmallLimitText)
            {
                render.Draw2DPolygon(this.BoundingCorners, 4);
            }
            else
            {
                // 텍스트 글자의 실제 모양을 렌더해준다.
                this.DrawGeometry(render, false);
            }

            if (this.m_fill)
            {
                render.Draw2DPolygon(this.BoundingCorners, 4);
            }

            if (this.m_drawFrame)
            {
                render.DrawLineLoop(this.BoundingCorners);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void Draw(IRenderer render)
        {
            this.DrawContents(render);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void ExportTo(DrawLists p)
        {
            // The entity goes to the flat-object list as a whole instead of being broken into
            // primitives.
            p.FlatObjects.Add(this);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void GetTriangles(
            float[] vert,
            float[] color,
            float[] normal,
            ref int count,
            ref int NumVert)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void GetTriangles(
            float[] vert,
            float[] color,
            float[] normal,
            ref int count,
            ref int NumVert,
            sdMatrix mat)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void BuildWireLines(
            float[] wireLine,
            float[] colorLine,
            ref int count,
            ref int NumVert)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void BuildWireLines(
            float[] wireLine,
            float[] colorLine,
            ref int count,
            ref int NumVert,
            sdMatrix mat)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void OnSelected()
        {
            Counter++;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SetWorldVertex(int vertexNum, Point3D point)
        {
            // After the base moves the vertex, the text is re-placed, any leader is told to update
            // its offset, and the bounds are refreshed, in that order.
            base.SetWorldVertex(vertexNum, point);

            this.UpdateGeometry();

            if (this.Leader != null)
            {
                this.Leader.ApplyAnnotationOffset();
            }

            this.UpdateBounds();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void AppendVertices(Point3DList pList)
        {
            // Adds five points: the insertion point followed by the four world corners.
            pList.Add(this.VertexList[0]);
            pList.AddRange(this.BoundingCorners);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SetWindowVertex(int vertexNum, Point2D pt0)
        {
            if (vertexNum == 0)
            {
                // Grip 0 moves the text. When the screen-to-world flag comes back false, the local
                // axes are also shifted by the OCS offset of the new insertion point.
                bool re = false;
                Point3D t_pos1 = this.ScreenToWorld(pt0, ref re);
                this.SetWorldVertex(0, t_pos1);

                if (!re)
                {
                    Point3D vdVer = this.GetOcsOffset(this.VertexList[vertexNum]);

                    for (int i = 0; i < 4; i++)
                    {
                        this.ocsPoints[i].X += vdVer.X;
                        this.ocsPoints[i].Y += vdVer.Y;
                        this.ocsPoints[i].Z += vdVer.Z;
                    }
                }
            }
            else
            {
                // Any other grip resizes the wrap width, but only when the screen point converts
                // to world space with the flag set.
                var rs = false;
                Point3D t_pos = this.ScreenToWorld(pt0, ref rs);

                if (rs)
                {
                    Point3D nV = this.AxisZ;
                    nV.Normalize();

                    // This plane holds the origin, axis point 1 and the plane normal. A grip lying
                    // within 0.0001 of it is left alone, and the method returns without
                    // regenerating.
                    var planePoints = new Point3D[3];
                    planePoints[0] = this.ocsPoints[3];
                    planePoints[1] = this.ocsPoints[1];
                    planePoints[2] = this.ocsPoints[3] + nV;

                    double yt = sdMath.PointDistanceFromPlane(planePoints, this.VertexList[vertexNum]);
                    if (Math.Abs(yt) < 0.0001)
                    {
                        return;
                    }

                    // Grips 1 and 4 measure from the plane through corners 1 and 2; every other
                    // grip measures from the plane through corners 0 and 3.
                    if (vertexNum == 1 || vertexNum == 4)
                    {
                        planePoints[0] = this.BoundingCorners[1];
                        planePoints[1] = this.BoundingCorners[2];
                        planePoints[2] = this.BoundingCorners[1] + nV;
                    }
                    else
                    {
                        planePoints[0] = this.BoundingCorners[0];
                        planePoints[1] = this.BoundingCorners[3];
                        planePoints[2] = this.BoundingCorners[0] + nV;
                    }

                    yt = sdMath.PointDistanceFromPlane(planePoints, t_pos);

                    // The absolute distance becomes the new width. For example, a dragged point 12
                    // units from the chosen plane sets RectWidth to 12, and a point on the plane
                    // leaves the width unchanged.
                    if (Math.Abs(yt) > 0)
                    {
                        this.RectWidth = Math.Abs(yt);
                    }
                }
            }

            // Runs after either branch, except for the early return above.
            this.RegenAll();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private double GetPlaneDistance(Point3D p)
        {
            var pln = new Point3D[3];
            pln[0] = new Point3D(this.ocsPoints[1]);
            pln[1] = new Point3D(this.ocsPoints[2]);
            pln[2] = new Point3D(this.ocsPoints[3]);

            // Distance from p to its foot on the plane through axis points 1, 2 and 3.
            return sdMath.ProjectPointOntoPlane(pln, p).Distance(p);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void OnVertexPress(int vertexNum, Point2D pt0)
        {
            var rs = false;
            // Converts the press point to world space; neither the point nor the flag is kept.
            this.ScreenToWorld(pt0, ref rs);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void UpdateCopyMotion(Point2D pt0)
        {
            base.UpdateCopyMotion(pt0);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void EndCopyMotion(bool undo)
        {
            if (this.editEntities == null)
            {
                return;
            }

            sdMText m_pText = null;
            int cnt;

            // The first sdMText among the preview entities is taken as the dragged copy.
            for (cnt = 0; cnt < this.editEntities.Count; cnt++)
            {
                if (this.editEntities[cnt] is sdMText)
                {
                    m_pText = this.editEntities[cnt] as sdMText;
                    break;
                }
            }

            // For grips other than 0, the preview's corners are copied back before the final
            // vertex is applied.
            if (this.motionState.Index != 0)
            {
                for (cnt = 0; cnt < 4; cnt++)
                {
                    this.BoundingCorners[cnt] = m_pText.BoundingCorners[cnt];
                }
            }

            Point3D nob = this.VertexList[this.motionState.Index];
            // With object snap on and a snap type set, the snapped world point is used directly;
            // otherwise the stored screen point goes through the window-vertex path.
            if (this.document.ObjectSnap && this.document.Osnap.SnapType != 0)
            {
                nob = this.document.Osnap.WorldPoint;
                this.SetWorldVertex(this.motionState.Index, this.document.Osnap.WorldPoint);
            }
            else
            {
                this.SetWindowVertex(this.motionState.Index, this.motionState.ScreenPoint);
            }

            // Only a move of grip 0 is recorded in the document when undo is requested.
            if (undo && this.motionState.Index == 0)
            {
                this.document.MoveObject(this, nob, this.motionState.Index);
            }

            this.motionState.ScreenPoint.x = 10000;

            // Disposes the preview entities and drops the drag state, so a new drag starts clean.
            if (this.editEntities != null)
            {
                for (int cnt1 = 0; cnt1 < this.editEntities.Count; cnt1++)
                {
                    this.editEntities[cnt1].Dispose(true);
                }

                this.editEntities.Clear();
                this.editEntities = null;
            }

            this.motionState = null;

            if (this.editVertexIndices != null)
            {
                this.editVertexIndices.Clear();
                this.editVertexIndices = null;
            }

            // This clears the document's list of objects in motion, which holds only this text.
            this.document.Objects.Clear();

            // Regenerates once at the end, after vertex, state and list changes are complete.
            this.Regen();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DrawGeometry(IRenderer a, bool b)
        {
            // Draws the layout in local space under the placement matrix; the flag is passed
            // through to the layout's Draw.
            a.PushMatrix();
            a.MultMatrix16(this.m_matrix16);
            this.TextLayout.Draw(a, b);
            a.PopMatrix();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void GetAllPoint(Point3DList points)
        {
            // Supplies the four world corners only, without the insertion point.
            for (int i = 0; i < this.BoundingCorners.Length; i++)
            {
                points.Add(this.BoundingCorners[i]);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DrawWithLimit(IRenderer render, double dist)
        {
            if (this.Frozen)
            {
                return;
            }

            // The caller supplies the size measure; below TooSmallLimit, only the insertion point
            // is drawn.
            if (dist < render.TooSmallLimit)
            {
                render.DrawSinglePoint(this.VertexList[0]);
                return;
            }

            this.DrawGeometry(render, false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DrawWithDetail(IRenderer render, double dist, double dist1, bool color)
        {
            if (this.Frozen)
            {
                return;
            }

            if (dist < render.TooSmallLimit)
            {
                render.DrawSinglePoint(this.VertexList[0]);
            }
            else if (dist1 < render.SmallLimitText)
            {
                this.DrawGeometry(render, color);
            }
            else
            {
                this.DrawGeometry(render, color);
            }

            // This path fills with the opaque fill colour over BoundingCorners, unlike the
            // translucent fill in RenderGeometry.
            if (this.m_fill)
            {
                render.Set2DColor(this.m_color._colorOgl);

                render.Draw2DPolygon(this.BoundingCorners, 4);
            }

            if (this.m_drawFrame)
            {
                render.DrawLineLoop(this.BoundingCorners);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DrawContents(IRenderer render)
        {
            if (this.Frozen)
            {
                return;
            }

            // Below TooSmallLimit the text collapses to its insertion point; in both other cases
            // the glyphs are drawn in colour.
            if (this.BoundingSphereRadius < render.TooSmallLimit)
            {
                render.DrawSinglePoint(this.VertexList[0]);
            }
            else if (this.m_totalTextLength < render.SmallLimitText)
            {
                this.DrawGeometry(render, true);
            }
            else
            {
                this.DrawGeometry(render, true);
            }

            if (this.m_fill)
            {
                render.Set2DColor(this.m_color._colorOgl);

                render.Draw2DPolygon(this.BoundingCorners, 4);
            }

            if (this.m_drawFrame)
            {
                render.DrawLineLoop(this.BoundingCorners);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void SetTextStyle(sdTextStyle value)
        {
            // Stores the style without reapplying fonts or geometry; RebuildText or UpdateGeometry
            // must follow for the change to show.
            this.CurrentStyle = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void UpdateGeometry()
        {
            if (this.TextLayout == null)
            {
                return;
            }

            // Wraps the segments first; WidthValue is passed by reference, so wrapping may adjust
            // it before the width checks below.
            this.TextLayout.WrapObjects(this.LineSpacingValue, ref this.WidthValue, this);

            // Points 1 to 4 of this list become the corners, and the whole list becomes the new
            // vertex list.
            Point3DList bounds = this.TextLayout.GetBoundingPoints();

            if (!(this.DimensionOwner is sdDimBase))
            {
                // When the second and third points are further apart than RectWidth, the first
                // four points are kept as the overflow quadrilateral before any clamping.
                // Otherwise any earlier overflow quadrilateral is dropped.
                if (Math.Abs(bounds._array[1].x - bounds._array[2].x) > this.RectWidth)
                {
                    this.m_trapeziumRenderInfo = new Point3D[4];
                    Array.Copy(bounds._array, this.m_trapeziumRenderInfo, 4);
                }
                else
                {
                    this.m_trapeziumRenderInfo = null;
                }

                // Clamps the box to 0..RectWidth on x. For example, with a width of 10 and point 2
                // at x = 14, the corners become x = 0 and x = 10, while the overflow copy keeps
                // 14.
                if (bounds[2].x > this.RectWidth)
                {
                    bounds._array[1].x = 0;
                    bounds._array[2].x = this.RectWidth;
                    bounds._array[3].x = this.RectWidth;
                    bounds._array[4].x = 0;
                }
            }

            this.BoundingCorners[0] = bounds[1];
            this.BoundingCorners[1] = bounds[2];
            this.BoundingCorners[2] = bounds[3];
            this.BoundingCorners[3] = bounds[4];

            // The insertion point is saved because the vertex list is overwritten below and
            // restored at the end.
            Point3D b = this.VertexList[0];

            sdMatrix t_mat = this.GetOCSMatrix();

            sdMatrix m1 = new sdMatrix(t_mat.mat);

            this.VertexList.Clear();
            this.VertexList.AddRange(bounds);

            // Moves the corners, the vertices and any overflow quadrilateral from layout space
            // into the text's OCS.
            m1.TransFormPts(this.BoundingCorners, 4);
            m1.TransFormPts(this.VertexList, this.VertexList.Count);

            if (this.m_trapeziumRenderInfo != null)
            {
                m1.TransFormPts(this.m_trapeziumRenderInfo, 4);
            }

            // The anchor must be read after the OCS transform so it is in the same space as the
            // insertion point. For example, an insertion point of (5, 5, 0) with an anchor of (2,
            // 1, 0) shifts everything by (3, 4, 0).
            Point3D ps = this.GetTextPos();
            Point3D a = b - ps;

            var m2 = new sdMatrix();
            m2.TranslateDirect(a.x, a.y, a.z);
            m2.TransFormPts(this.BoundingCorners, 4);
            m2.TransFormPts(this.VertexList, this.VertexList.Count);

            if (this.m_trapeziumRenderInfo != null)
            {
                m2.TransFormPts(this.m_trapeziumRenderInfo, 4);
            }

            // Folds the shift into the OCS matrix and stores the result, so the layout is drawn
            // exactly where the corners now lie.
            m1.matrix4x4PreMultiply(m2.mat, m1.mat);
            sdMatrix.Past4x4to16MatrixOpenGL(m1.mat, this.m_matrix16);

            this.TextLayout.RefreshTextObjects();

            // Puts the insertion point back as vertex 0 and moves the axes so their origin sits on
            // it.
            this.VertexList[0] = b;
            this.TranslateAxes(b - this.ocsPoints[3]);

            this.UpdateBounds();

            // Bounds are refreshed last, once the matrix, corners and layout are final.
            this.TextLayout.ComputeBounds();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Point3D[] GetBoundingPoint()
        {
            return (Point3D[])this.BoundingCorners.Clone();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal double ComputeTextWidth()
        {
            // With no segments, the wrap width stands in for the measured width.
            MTextNode text = this.TextLayout.GetFirstSegment();

            if (text == null)
            {
                return this.RectWidth;
            }

            sdText aText = text.TextObject;
            string tmpString = "";
            int cnt;
            MTextNode mcc2;

            // Measures all segment texts joined together, using the first segment's style and
            // height at a scale of 1, so the line breaks and the other segments' styles do not
            // affect the result.
            for (cnt = 0; cnt < this.TextLayout.Segments.Count; cnt++)
            {
                mcc2 = this.TextLayout.Segments[cnt] as MTextNode;
                tmpString += mcc2.Text;
            }

            sdBox widBox = this.Document.TextStyles[aText.Style]
                .GetBoundingBox(tmpString, aText.Height, 1);

            return widBox.GetWidth();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void RebuildText()
        {
            // The width factor is copied before parsing so new segments are built with it. The
            // result is not placed until UpdateGeometry runs.
            this.TextLayout.Scale = this.WidthFactor;
            this.TextLayout.ClearAll();

            this.TextLayout.ParseText(this.Content, this.TextHeight, this);
            this.TextLayout.ApplyFontStyle(this.CurrentStyle);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void MoveOrigin(Point3D a)
        {
            // The translation is combined with the OCS matrix for the stored matrix, then applied
            // through ApplyMatrix, which recomputes orientation, geometry and bounds.
            sdMatrix t_mat = this.GetOCSMatrix();

            var m3 = new sdMatrix();
            m3.TranslateDirect(a.x, a.y, a.z);
            m3.matrix4x4PreMultiply(m3.mat, t_mat.mat);

            sdMatrix.Past4x4to16MatrixOpenGL(t_mat.mat, this.m_matrix16);

            this.ApplyMatrix(m3);

            this.UpdateBounds();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void SetTextContent(string a)
        {
            // Stores raw content without re-parsing, and resets the placement matrix to identity
            // (the inverse of identity).
            this.Content = a;

            var m = new sdMatrix();
            m.SetIdentity();

            sdMatrix minvm1 = m.Inverse();

            sdMatrix.Past4x4to16Matrix(minvm1.mat, this.m_matrix16);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal Point3D GetMidPoint()
        {
            // The midpoint of the diagonal from corner 0 to corner 2 is the box centre.
            return this.BoundingCorners[0].midPoint(this.BoundingCorners[2]);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal double GetHalfWidth()
        {
            // Half the diagonal from corner 0 to corner 2; for example, a 6 by 8 box gives 5.
            return this.BoundingCorners[0].Distance(this.BoundingCorners[2]) / 2;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal double GetLeftEdgeLength()
        {
            // Length of the edge between corners 0 and 3.
            return this.BoundingCorners[0].Distance(this.BoundingCorners[3]);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void AlignToAxis(Point3D a, Point3D b)
        {
            sdMatrix t_mat = new sdMatrix();
            sdMath.GetMatrixAx(a, b, t_mat);

            // Only the four axis points are moved. The stored matrix is rebuilt from them, but the
            // corners are not recomputed here.
            t_mat.TransFormPts(this.ocsPoints, 4);

            sdMatrix tmpMat = this.GetOCSMatrix();
            sdMatrix.Past4x4to16MatrixOpenGL(tmpMat.mat, this.m_matrix16);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void OffsetVertex(int vertexNum, Point3D vec)
        {
            base.OffsetVertex(vertexNum, vec);

            // Keeps the world corners in step with the base vertex offset, so no regeneration is
            // needed for a pure move.
            for (int i = 0; i < this.BoundingCorners.Length; i++)
            {
                this.BoundingCorners[i] += vec;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void GetTransformedBounds(ref Point3D middle, ref double boundSphere, ref double TextLen, sdMatrix mat)
        {
            // An entity with no vertices leaves the caller's outputs untouched.
            if (this.VertexList.Count == 0)
            {
                return;
            }

            // Writes this entity's own min and max points as a side effect, besides the ref
            // outputs.
            Point3D[] pts = this.GetTransformedCorners();

            mat.TransFormPts(pts);

            this.maxBoundPoint.X = pts[0].X;
            this.maxBoundPoint.Y = pts[0].Y;
            this.maxBoundPoint.Z = pts[0].Z;

            this.minBoundPoint.X = pts[0].X;
            this.minBoundPoint.Y = pts[0].Y;
            this.minBoundPoint.Z = pts[0].Z;

            // Both extremes start at the first point, so a point that raises the maximum cannot
            // also lower the minimum; the else-if therefore skips no case.
            for (int z = 1; z < 4; z++)
            {
                if (this.maxBoundPoint.X < pts[z].X)
                {
                    this.maxBoundPoint.X = pts[z].X;
                }
                else if (this.minBoundPoint.X > pts[z].X)
                {
                    this.minBoundPoint.X = pts[z].X;
                }

                if (this.maxBoundPoint.Y < pts[z].Y)
                {
                    this.maxBoundPoint.Y = pts[z].Y;
                }
                else if (this.minBoundPoint.Y > pts[z].Y)
                {
                    this.minBoundPoint.Y = pts[z].Y;
                }

                if (this.maxBoundPoint.Z < pts[z].Z)
                {
                    this.maxBoundPoint.Z = pts[z].Z;
                }
                else if (this.minBoundPoint.Z > pts[z].Z)
                {
                    this.minBoundPoint.Z = pts[z].Z;
                }
            }

            middle = this.maxBoundPoint.midPoint(this.minBoundPoint);
            boundSphere = middle.Distance(this.maxBoundPoint);
            // Text length is the distance between the second and third transformed points.
            TextLen = pts[1].Distance(pts[2]);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void UpdateBounds()
        {
            if (this.VertexList.Count == 0)
            {
                return;
            }

            // Corners come from the layout through the placement matrix, so they follow the last
            // UpdateGeometry.
            Point3D[] pts = this.GetTransformedCorners();
            this.maxBoundPoint = pts[0];
            this.minBoundPoint = pts[0];

            for (int z = 1; z < 4; z++)
            {
                if (this.maxBoundPoint.x < pts[z].x)
                {
                    this.maxBoundPoint.x = pts[z].x;
                }
                else if (this.minBoundPoint.x > pts[z].x)
                {
                    this.minBoundPoint.x = pts[z].x;
                }

                if (this.maxBoundPoint.y < pts[z].y)
                {
                    this.maxBoundPoint.y = pts[z].y;
                }
                else if (this.minBoundPoint.y > pts[z].y)
                {
                    this.minBoundPoint.y = pts[z].y;
                }

                if (this.maxBoundPoint.z < pts[z].z)
                {
                    this.maxBoundPoint.z = pts[z].z;
                }
                else if (this.minBoundPoint.z > pts[z].z)
                {
                    this.minBoundPoint.z = pts[z].z;
                }
            }

            this.middlePoint = this.maxBoundPoint.midPoint(this.minBoundPoint);
            this.BoundingSphereRadius = this.middlePoint.Distance(this.maxBoundPoint);

            // This length is what the drawing paths compare with SmallLimitText.
            this.m_totalTextLength = pts[1].Distance(pts[2]);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void CollectPointArray(ref Point3D[] Allpts)
        {
            Point3D[] pts = this.GetTransformedCorners();
            if (pts != null)
            {
                // Replaces the caller's array with a new array holding the four transformed
                // corners.
                Allpts = new Point3D[pts.Length];
                Array.Copy(pts, 0, Allpts, 0, pts.Length);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Point3D GetFirstPoint()
        {
            Point3D[] pts = this.GetTransformedCorners();

            return pts[0];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void ExpandBounds(ref Point3D max, ref Point3D mini)
        {
            Point3D[] pts = this.GetTransformedCorners();

            // Only grows the caller's box, so the caller must seed max and mini beforehand.
            foreach (Point3D p in pts)
            {
                if (max.X < p.X)
                {
                    max.X = p.X;
                }
                else if (mini.X > p.X)
                {
                    mini.X = p.X;
                }

                if (max.Y < p.Y)
                {
                    max.Y = p.Y;
                }
                else if (mini.Y > p.Y)
                {
                    mini.Y = p.Y;
                }

                if (max.Z < p.Z)
                {
                    max.Z = p.Z;
                }
                else if (mini.Z > p.Z)
                {
                    mini.Z = p.Z;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void WriteWireVertex(float[] wireLine, float[] colorLine, ref int count, ref int NumVert)
        {
        }

        /// <summary>
        /// 오브젝트의 로컬좌표 네점을 월드좌표로 리턴해준다.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal Point3D[] GetTransformedCorners()
        {
            Point3D[] pts = new Point3D[4];
            Point3DList lPt = this.TextLayout.GetBoundingPoints();

            int cnt;
            for (cnt = 0; cnt < 4; cnt++)
            {
                pts[cnt] = lPt[cnt];
            }

            var tMat = new sdMatrix();
            sdMatrix.PastOpenGL16to4x4Matrix(this.m_matrix16, tMat.mat);
            tMat.TransFormPts(pts);

            return pts;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void ExpandBounds(ref Point3D mak, ref Point3D min, IRenderer render)
        {
            // An entity whose bounds were never computed, or are degenerate, is skipped.
            if (this.BoundingSphereRadius <= 0)
            {
                return;
            }

            Point3D[] pts = this.GetTransformedCorners();

            for (int z = 0; z < pts.Length; z++)
            {
                // Grows the box in window coordinates, taken from each corner's projected point.
                Point3D v = render.GetWindowPointEx(pts[z]);
                if (mak.X < v.X)
                {
                    mak.X = v.X;
                }
                else if (min.X > v.X)
                {
                    min.X = v.X;
                }

                if (mak.Y < v.Y)
                {
                    mak.Y = v.Y;
                }
                else if (min.Y > v.Y)
                {
                    min.Y = v.Y;
                }

                if (mak.Z < v.Z)
                {
                    mak.Z = v.Z;
                }
                else if (min.Z > v.Z)
                {
                    min.Z = v.Z;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void FindExtremeVertices(BoundsProbe mostLeft, BoundsProbe mostRight, BoundsProbe mostTop, BoundsProbe mostBottom, sdFrustum frus)
        {
            Point3D[] pts = this.GetTransformedCorners();
            int pnCnt = pts.Length;
            double A = 0, B = 0;

            for (int i = 0; i < pnCnt; i++)
            {
                Point3D p = pts[i];

                // A corner replaces a probe only when it lies strictly beyond that probe's stored
                // distance, so on ties the first corner found is kept.
                frus.GetFrustumZoomValue(ref p, ref A, ref B);

                if (A < mostLeft.Distance)
                {
                    mostLeft.Position = p;
                    mostLeft.Distance = A;
                }

                if (A > mostRight.Distance)
                {
                    mostRight.Position = p;
                    mostRight.Distance = A;
                }

                if (B < mostTop.Distance)
                {
                    mostTop.Position = p;
                    mostTop.Distance = B;
                }

                if (B > mostBottom.Distance)
                {
                    mostBottom.Position = p;
                    mostBottom.Distance = B;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string ReadUntilSemicolon(ref int angle, string subject)
        {
            var n = new char[subject.Length];
            int m = 0;

            // This scans from the index up to the next ';' and leaves the index on it, so the
            // caller's loop increment steps past it. Without a ';' the argument runs to the end of
            // the string, and the index is left at the length, which ends the caller's loop.
            while (angle < subject.Length && subject[angle] != ';')
            {
                n[m++] = subject[angle];
                angle++;
            }

            // Returns the characters read, without the semicolon.
            return new string(n, 0, m);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal ArrayList ParseMText(string tmpStr)
        {
            var aCon = new ArrayList();

            // Plain characters are gathered into this buffer, sized to the input length because
            // the output can never be longer than the input.
            var lStr = new char[tmpStr == null ? 0 : tmpStr.Length];

            if (tmpStr == null)
            {
                return null;
            }

            int length = tmpStr.Length;
            int length_1 = length - 1;

            int cstIndex = 0;

            int i;
            // The loop stops one character before the end, so reading i + 1 is always in range,
            // and a lone final character is never visited.
            for (i = 0; i < length_1; i++)
            {
                // A backslash starts a format code. The codes A, C, F, H, M, Q, S, T, U and W
                // carry an argument up to ';', which is skipped. For example, "\H2.5;x" skips
                // "H2.5" and resumes at 'x'.
                if (tmpStr[i] == 92)
                {
                    if (tmpStr[i + 1] == 'A')
                    {
                        i = i + 1;
                        this.ReadUntilSemicolon(ref i, tmpStr);
                    }
                    else if (tmpStr[i + 1] == 'C')

                        // Changes the text color
                    {
                        i = i + 1;
                        this.ReadUntilSemicolon(ref i, tmpStr);
                    }
                    else if (tmpStr[i + 1] == 'F')
                    {
                        i = i + 1;
                        this.ReadUntilSemicolon(ref i, tmpStr);
                    }
                    else if (tmpStr[i + 1] == 'H')
                    {
                        i = i + 1;
                        this.ReadUntilSemicolon(ref i, tmpStr);
                    }
                    else if (tmpStr[i + 1] == 'L')
                    {
                        // L, l, O, o and P are single-letter switches; only the letter is
                        // consumed.
                        i = i + 1;
                    }
                    else if (tmpStr[i + 1] == 'l')
                    {
                        i = i + 1;
                    }
                    else if (tmpStr[i + 1] == 'M')
                    {
                        i = i + 1;
                        this.ReadUntilSemicolon(ref i, tmpStr);
                    }
                    else if (tmpStr[i + 1] == 'O')
                    {
                        i = i + 1;
                    }
                    else if (tmpStr[i + 1] == 'o')
                    {
                        i = i + 1;
                    }
                    else if (tmpStr[i + 1] == 'P')
                    {
                        i = i + 1;
                    }
                    else if (tmpStr[i + 1] == 'Q')
                    {
                        i = i + 1;
                        this.ReadUntilSemicolon(ref i, tmpStr);
                    }
                    else if (tmpStr[i + 1] == 'S')

                        // StackNumber
                    {
                        i = i + 1;
                        this.ReadUntilSemicolon(ref i, tmpStr);
                    }
                    else if (tmpStr[i + 1] == 'T')
                    {
                        i = i + 1;
                        this.ReadUntilSemicolon(ref i, tmpStr);
                    }
                    else if (tmpStr[i + 1] == 'U')
                    {
                        i = i + 1;
                        this.ReadUntilSemicolon(ref i, tmpStr);
                    }
                    else if (tmpStr[i + 1] == 'W')
                    {
                        i = i + 1;
                        this.ReadUntilSemicolon(ref i, tmpStr);
                    }
                    else
                    {
                        // Any other escaped character is kept literally, so a doubled backslash
                        // yields one backslash.
                        i = i + 1;
                        lStr[cstIndex++] = tmpStr[i];
                    }
                }
                else if (tmpStr[i] != 123 && tmpStr[i] != 125)
                {
                    lStr[cstIndex++] = tmpStr[i];
                }
            }

            return aCon;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal double GetBaseHeight()
        {
            return this.CurrentStyle.BaseHeight;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal double MeasureText()
        {
            return this.CurrentStyle.MeasureCellWidth(this.Content);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public double GetTextExactLength()
        {
            Point3D[] o = this.GetCorners();
            double ghost = this.TextLayout.GetTotalWidth();

            // Length of the edge from corner 0 to corner 1 minus the layout's total width; for
            // example, 12 - 2 = 10. Overflow corners are used when present.
            double ret = o[0].Distance(o[1]);

            return ret - ghost;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Serialize(BinaryWriter writer)
        {
            // A header string and version 1 come before the base data. The fields then follow in a
            // fixed order that ReadTextBody reads back identically.
            writer.Write(StringTable.GetString2(21446));
            const int VALIDATION = 1;
            writer.Write(VALIDATION);

            base.Serialize(writer);

            writer.Write(this.Content);
            writer.Write((short)this.Justification);
            writer.Write(this.Style);
            writer.Write(this.TextHeight);
            writer.Write(this.WidthScale);
            writer.Write(this.WidthValue);
            writer.Write(this.RotationAngle);

            // The flag is written first so the reader knows whether colour data follows.
            writer.Write(this.m_hasFillColor);

            if (this.m_hasFillColor)
            {
                this.m_color.Serialize(writer);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Deserialize(BinaryReader reader)
        {
            // Clears the vertices so the base data rebuilds them, and rejects any version other
            // than 1 by throwing.
            this.VertexList.Clear();

            int dxfClassID, validation;
            dxfClassID = reader.ReadInt32();
            validation = dxfClassID;
            switch (validation)
            {
                case 1:
                    base.Deserialize(reader);
                    this.ReadTextBody(reader);
                    break;
                default:
                    throw new Exception(StringTable.GetString2(16));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ReadTextBody(BinaryReader br)
        {
            this.Content = br.ReadString();
            this.Justification = (TextJustification)br.ReadInt16();

            string s = br.ReadString();
            // Goes through the Style setter, so it needs an attached document and a matching style
            // name; otherwise the current style stays.
            this.Style = s;

            this.TextHeight = br.ReadDouble();
            this.WidthScale = br.ReadDouble();
            this.WidthValue = br.ReadDouble();
            this.RotationAngle = br.ReadDouble();

            this.m_hasFillColor = br.ReadBoolean();

            if (this.m_hasFillColor)
            {
                this.m_color.Deserialize(br);
            }

            // Rebuilds the layout from the loaded content, but placement waits for a later
            // UpdateGeometry or RegenAll.
            this.RebuildText();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void WriteDxfBody(StreamWriter sw, DxfWriter dw)
        {
            dw.WriteStringValue(0, StringTable.GetString2(12544));
            dw.WriteHandle(this.EntityId);

            // A leader is referenced by its handle inside a pair of group 102 markers.
            if (this.Leader != null)
            {
                dw.WriteStringValue(102, StringTable.GetString2(10814));
                dw.WriteIntegerCode(330, this.Leader.EntityId);
                dw.WriteStringValue(102, StringTable.GetString2(10852));
            }

            if (dw.IsSupportedVersion())
            {
                dw.WriteStringValue(100, StringTable.GetString2(12990));
            }

            dw.WriteStringValue(8, this.LayerName);
            this.WriteDxfCommon(sw, dw);

            if (dw.IsSupportedVersion())
            {
                dw.WriteStringValue(100, StringTable.GetString2(21464));
            }

            Point3D n = this.ocsPoints[2] - this.ocsPoints[3];
            n.Normalize();

            var m = new sdMatrix();

            sdMath.GetOcsMatrix(n, m);

            // The insertion point is written in the text's OCS, obtained by inverting the matrix
            // built from the plane normal.
            sdMatrix minvm =
                m.Inverse();
            Point3D start = this.VertexList[0];

            minvm.TransFormPts(ref start);

            dw.WriteDoubleValue(10, start.x);
            dw.WriteDoubleValue(20, start.y);
            dw.WriteDoubleValue(30, start.z);

            dw.WriteDoubleValue(40, this.Height);
            string tmpStr = MarkerText.EncodeMarkers(this.Text);
            dw.WriteStringValue(1, tmpStr);

            dw.WriteStringValue(7, this.Style);

            // Groups 41 and 42 both carry the wrap width.
            dw.WriteDoubleValue(41, this.RectWidth);
            dw.WriteDoubleValue(42, this.RectWidth);

            // Maps justification to a value from 1 to 9 for group 71. Values not listed, and the
            // default value, write 1.
            if (this.Align == TextJustification.topLeft || this.Align == default(TextJustification))
            {
                dw.WriteIntValue(71, (1));
            }
            else if (this.Align == TextJustification.topCenter || this.Align == TextJustification.center)
            {
                dw.WriteIntValue(71, (2));
            }
            else if (this.Align == TextJustification.topRight || this.Align == TextJustification.right)
            {
                dw.WriteIntValue(71, (3));
            }
            else if (this.Align == TextJustification.middleLeft)
            {
                dw.WriteIntValue(71, (4));
            }
            else if (this.Align == TextJustification.middleCenter)
            {
                dw.WriteIntValue(71, (5));
            }
            else if (this.Align == TextJustification.middleRight)
            {
                dw.WriteIntValue(71, (6));
            }
            else if (this.Align == TextJustification.bottomLeft)
            {
                dw.WriteIntValue(71, (7));
            }
            else if (this.Align == TextJustification.bottomCenter)
            {
                dw.WriteIntValue(71, (8));
            }
            else if (this.Align == TextJustification.bottomRight)
            {
                dw.WriteIntValue(71, (9));
            }
            else
            {
                dw.WriteIntValue(71, (1));
            }

            dw.WriteDoubleValue(44, this.LineSpaceFactor);

            // The angle of the X axis relative to the origin, taken from the axis points without
            // mapping them into the plane.
            Point3D vector = this.ocsPoints[0] - this.ocsPoints[3];
            double t = sdMath.FindAngle(vector);

            dw.WriteDoubleValue(50, t);

            // The plane normal goes out as the three components of groups 210, 220 and 230.
            dw.WriteDoubleValue(210, n.x);
            dw.WriteDoubleValue(220, n.y);
            dw.WriteDoubleValue(230, n.z);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void RecalculateOrientation()
        {
            sdMatrix m1 = this.GetOCSMatrix();
            sdMatrix m1Inv = this.GetOCSMatrix(false);

            var utPutScaleFactor = new Point3D(0, 0, 0);

            // Reads the scale held in each column of the OCS matrix before the axes are reset to
            // unit form.
            sdMath.MatrixColumnMagnitudes(m1Inv.mat, ref utPutScaleFactor);
            this.ResetOcsAxes();
            m1.TransFormPts(this.ocsPoints);

            Point3D ss = this.ocsPoints[2] - this.ocsPoints[3];
            ss.Normalize();

            Point3D[] t1 = new Point3D[2];
            t1[0] = this.ocsPoints[0];
            t1[1] = this.ocsPoints[3];

            // Only an exact (0, 0, 1) normal skips the plane mapping; otherwise both points are
            // taken into the plane before the angle is measured.
            if ((ss.x == 0) && (ss.y == 0) && (ss.z == 1))
            {
                m1Inv.SetIdentity();
            }
            else
            {
                var mn = new sdMatrix();
                sdMath.GetOcsMatrix(ss, mn);
                m1Inv = mn.Inverse();
                m1Inv.TransFormPts(t1);
            }

            Point3D vars = t1[0] - t1[1];
            double aa = sdMath.FindAngle(vars);

            this.RotationAngle = aa;

            // Height follows the Y scale; for example, a scale of 2 turns a height of 2.5 into 5.
            // The ratio and the layout are not rebuilt here.
            this.TextHeight *= utPutScaleFactor.y;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void ApplyMatrix(sdMatrix mat)
        {
            base.ApplyMatrix(mat);

            // Orientation and height are recomputed before UpdateGeometry, because placement reads
            // the updated axes.
            this.RecalculateOrientation();

            this.UpdateGeometry();

            this.UpdateBounds();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void AttachToDocument(sdDrawArea d)
        {
            // The layout gets the new draw area before the base attaches the entity.
            this.TextLayout.SetDrawArea(d);

            base.AttachToDocument(d);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RegenAll()
        {
            this.UpdateGeometry();
            this.UpdateBounds();

            // Clears the flag only after both the geometry and the bounds are current.
            this.needsRegen = false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public sdBase CloneFast()
        {
            // The new instance starts with identity state. Its vertex list is emptied so that
            // CloneInto can fill it from this entity.
            var atmptxt = new sdMText(this.document);
            atmptxt.VertexList.Clear();

            this.CloneInto(atmptxt);
            // The cloned layout is replaced when RebuildText re-parses the copied content.
            atmptxt.TextLayout = this.TextLayout.Clone();

            atmptxt.Content = this.Content;
            atmptxt.Justification = this.Justification;
            atmptxt.document = this.document;

            // The style is looked up by name in this document, so the copy shares the document's
            // style object.
            sdTextStyle hng = this.document.TextStyles.Find(this.Style);

            atmptxt.CurrentStyle = hng;
            atmptxt.TextHeight = this.TextHeight;
            atmptxt.WidthScale = this.WidthScale;

            atmptxt.RotationAngle = this.RotationAngle;

            atmptxt.WidthValue = this.WidthValue;

            atmptxt.RebuildText();

            // The overflow quadrilateral and the corners are copied last, so the copy keeps this
            // entity's placement without running UpdateGeometry.
            if (this.m_trapeziumRenderInfo != null)
            {
                if (atmptxt.m_trapeziumRenderInfo == null)
                {
                    atmptxt.m_trapeziumRenderInfo = new Point3D[4];
                }

                Array.Copy(this.m_trapeziumRenderInfo, atmptxt.m_trapeziumRenderInfo, 4);
            }

            Array.Copy(this.BoundingCorners, atmptxt.BoundingCorners, 4);

            return atmptxt;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override sdBase Clone()
        {
            var atmptxt = new sdMText(this.document);
            atmptxt.VertexList.Clear();

            this.CloneInto(atmptxt);
            atmptxt.TextLayout = this.TextLayout.Clone();

            atmptxt.Content = this.Content;
            atmptxt.Justification = this.Justification;
            atmptxt.document = this.document;

            sdTextStyle hng = this.document.TextStyles.Find(this.Style);

            atmptxt.CurrentStyle = hng;
            atmptxt.TextHeight = this.TextHeight;
            atmptxt.WidthScale = this.WidthScale;

            atmptxt.RotationAngle = this.RotationAngle;

            atmptxt.WidthValue = this.WidthValue;

            atmptxt.RebuildText();
            // Unlike CloneFast, this also refreshes the copy's bounds from its rebuilt layout.
            atmptxt.UpdateBounds();

            if (this.m_trapeziumRenderInfo != null)
            {
                if (atmptxt.m_trapeziumRenderInfo == null)
                {
                    atmptxt.m_trapeziumRenderInfo = new Point3D[4];
                }

                Array.Copy(this.m_trapeziumRenderInfo, atmptxt.m_trapeziumRenderInfo, 4);
            }

            Array.Copy(this.BoundingCorners, atmptxt.BoundingCorners, 4);

            return atmptxt;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Regen()
        {
            this.RegenAll();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Dispose(bool disposing)
        {
            this.DimensionOwner = null;

            if (this.TextLayout != null)
            {
                // The layout is released and dropped, so any later UpdateGeometry returns at once.
                this.TextLayout.Release();
                this.TextLayout = null;
            }

            this.CurrentStyle = null;
            this.BoundingCorners = null;
            this.Content = "";

            this.m_matrix16 = null;
            this.m_color = null;

            this.Leader = null;

            base.Dispose(disposing);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void OnReset()
        {
            // Re-parses the content first so that the following regeneration places fresh
            // segments.
            this.RebuildText();
            this.RegenAll();
        }

        #endregion
    }
}
