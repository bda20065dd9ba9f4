/*
 * Models a linear dimension, rotated or aligned, built from five vertices: 0 and 1 are the
 * measured points, 3 and 4 are the ends of the dimension line, and 2 is the text anchor, which
 * RegenAll keeps at the midpoint of 3 and 4. RegenAll drives all layout in a fixed order: it
 * recentres the OCS points, places the text, builds the text frame, lays out the arrows and
 * dimension-line halves, rebuilds the extension lines, adds an optional leader and refreshes the
 * bounds. Its results are cached in point arrays and flags (textMovedOutside, ShowLeader,
 * hideDimLines, isUpdating). The many draw, bounds, culling and export methods read those arrays
 * rather than recomputing them. When ownsBlock is set with a block name, most draw paths draw that
 * named block instead; with no name they regenerate first. Vertex edits go through UpdateVertex,
 * OffsetVertex, SetWorldVertex and UpdateVertexVirtual, and the binary and DXF writers persist the
 * entity.
 */
using norvoTia.Constants;
using norvoTia.External.Rendering;
using norvoTia.Interface;
using norvoTia.Main;
using norvoTia.Professional.Misc;
using norvoTia.sdGeometry;
using norvoTia.SymbolTable;
using norvoTia.Utility;
using System.Windows.Forms;
using System.IO;
using System.Drawing;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System;
using System.Collections.Generic;
using System.Linq;
using Licensing3;
using Resources;
using Export;
using DxfImport;
using DrawState;
using FrustumCulling;
using CullingLines;
using OffsetTools;
namespace norvoTia.Objects
{
    /// <summary>
    /// LicenseProvider names the provider class that LicenseManager.Validate, called from the
    /// static constructor, consults for this type.
    /// </summary>
    [Serializable]
    [LicenseProvider(typeof(LicenseKeyProvider))]
    public class sdDimRotated : sdDimBase, IUnlitGeometry, IRegenAll, IDimExtension, IExplodeBlock
    {
        /// <summary>
        /// Shared by all instances; each constructor call and each OnSelected call adds one to it,
        /// and nothing shown here lowers it.
        /// </summary>
        public static int Counter = 0;
        /// <summary>
        /// Recomputed in RegenAll only while SuppressArrows is on, and otherwise keeps its last
        /// value. When it is true, DrawDimensionLines skips both halves and their arrows, but a
        /// forced full line is still drawn.
        /// </summary>
        bool hideDimLines = false;
        /// <summary>
        /// Cleared at the start of every text placement in UpdateTextLayout and set only when the
        /// text is placed past the V4 end of the dimension line. UpdateArrows then stretches the
        /// second dimension-line half out to reach the text.
        /// </summary>
        bool textMovedOutside = false;
        /// <summary>
        /// Two points running from definition vertex 0 toward vertex 3, after the start offset and
        /// the end extension; filled by ComputeExtLine.
        /// </summary>
        internal Point3D[] ExtLinePoints1;
        /// <summary>
        /// Two points running from definition vertex 1 toward vertex 4, built the same way as the
        /// first extension line.
        /// </summary>
        internal Point3D[] ExtLinePoints2;
        /// <summary>
        /// First half of the dimension line, always starting at vertex 3. Its other end is the
        /// midpoint, the nearest text-frame crossing, vertex 4 or a point outside beyond vertex 3,
        /// depending on which layout branch ran last.
        /// </summary>
        internal Point3D[] DimLinePoints1;
        /// <summary>
        /// Second half, starting at vertex 4 or at the midpoint. When the text has been moved
        /// outside, it reaches past vertex 4.
        /// </summary>
        internal Point3D[] DimLinePoints2;
        /// <summary>
        /// Four corners of the text box grown by the dimension gap. UpdateTextFrame replaces the
        /// array on each run, so any earlier reference held elsewhere goes stale.
        /// </summary>
        internal Point3D[] TextFramePoints;
        /// <summary>
        /// Stays null until LayoutLeaderLine builds its three points; it is drawn only while
        /// ShowLeader is true.
        /// </summary>
        internal Point3D[] LeaderPoints;
        /// <summary>
        /// Cached width of the text, measured by UpdateTextWidth between text vertices 3 and 4. The
        /// room checks compare it with the V3 to V4 distance, so they see the value from the most
        /// recent width update.
        /// </summary>
        double textFrameWidth = 0;
        /// <summary>
        /// Cleared at each text placement and set only when there is not enough room and the
        /// style's text movement is MoveTextAddLeader. RegenAll then calls LayoutLeaderLine.
        /// </summary>
        internal bool ShowLeader = false; 
        #region construction
        /// <summary>
        /// The getter returns the color object held by the style data, so SetColor2 changes the
        /// style's color through it.
        /// </summary>
        [CategoryAttribute("\t\t\t\t\t\tLine and Arrows")]
        public sdColor ExtLineColor
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return dimStyleData.ExtLineColor; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
            }
        }

        /// <summary>
        /// The setter writes straight into the style data and sets no regen flag, so ExtLinePoints1
        /// is not rebuilt until the next RegenAll.
        /// </summary>
        [CategoryAttribute("\t\t\t\t\t\tLine and Arrows")]
        public bool ExtLine1
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return dimStyleData.ExtLine1; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                dimStyleData.ExtLine1 = value;
            }
        }

        [CategoryAttribute("\t\t\t\t\t\tLine and Arrows")]
        public bool ExtLine2
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return dimStyleData.ExtLine2; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                dimStyleData.ExtLine2 = value;
            }
        }

        /// <summary>
        /// Extension beyond vertex 3 or 4, in drawing units before OverallScale, that
        /// ComputeExtLine adds to the far end of each extension line.
        /// </summary>
        [CategoryAttribute("\t\t\t\t\t\tLine and Arrows")]
        public double ExtLineExt
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return dimStyleData.ExtLineExt; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                dimStyleData.ExtLineExt = value;
                // The cached extension lines depend on this value, so a change is flagged for
                // regeneration.
                needsRegen = true;
            }
        }
        /// <summary>
        /// Only the constructor sizes the cached arrays: two points per line and four frame
        /// corners. LeaderPoints is left null here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal sdDimRotated(sdDrawArea d)
            : base(d)
        {
            // The fixed sizes matter, because draw paths copy exactly two points out of each line
            // array and FindNearestIntersection wraps frame corners with modulo 4.
            ExtLinePoints1 = new Point3D[2];
            ExtLinePoints2 = new Point3D[2];
            DimLinePoints1 = new Point3D[2];
            DimLinePoints2 = new Point3D[2];
            TextFramePoints = new Point3D[4];
            Counter++; 
        }
        #endregion

        #region UpdateBounds
        /// <summary>
        /// Builds an axis-aligned box from every vertex and from the visible dimension-line halves
        /// together with their arrow-insert bounds. It also adds the visible extension lines and,
        /// when the text is not empty, the text corners. It then sets middlePoint and
        /// BoundingSphereRadius, which the draw paths compare with the renderer's TooSmallLimit.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void UpdateBounds()
        {
            // An empty vertex list leaves the previous bounds untouched.
            if (VertexList.Count == 0)
                return;
            // Reads the list's backing array directly; only the first Count entries are
            // meaningful.
            Point3D[] grr = VertexList._array;
            maxBoundPoint.x = grr[0].x;
            maxBoundPoint.y = grr[0].y;
            maxBoundPoint.z = grr[0].z;
            minBoundPoint.x = grr[0].x;
            minBoundPoint.y = grr[0].y;
            minBoundPoint.z = grr[0].z;
            // The optional pieces are gathered into one list so a single loop can fold them into
            // the box.
            Point3DList ptlstDimLines = new Point3DList();
            if (DimLine1)
            {
                // An arrow with no insert still has its dimension-line half counted, but not its
                // own extent.
                if (arrowBlocks[0].Insert != null)
                {
                    ptlstDimLines.Add(arrowBlocks[0].Insert.maxBoundPoint);
                    ptlstDimLines.Add(arrowBlocks[0].Insert.minBoundPoint);
                }
                ptlstDimLines.Add(DimLinePoints1[0]);
                ptlstDimLines.Add(DimLinePoints1[1]);
            }
            if (DimLine2)
            {
                if (arrowBlocks[1].Insert != null)
                {
                    ptlstDimLines.Add(arrowBlocks[1].Insert.maxBoundPoint);
                    ptlstDimLines.Add(arrowBlocks[1].Insert.minBoundPoint);
                }
                ptlstDimLines.Add(DimLinePoints2[0]);
                ptlstDimLines.Add(DimLinePoints2[1]);
            }
            if (ExtLine1)
            {
                ptlstDimLines.Add(ExtLinePoints1[0]);
                ptlstDimLines.Add(ExtLinePoints1[1]);
            }
            if (ExtLine2)
            {
                ptlstDimLines.Add(ExtLinePoints2[0]);
                ptlstDimLines.Add(ExtLinePoints2[1]);
            }
            // The else-if is enough because the box starts at a real point: a value above the max
            // cannot also be below the min.
            for (int ind = 0; ind < ptlstDimLines.Count; ind++)
            {
                if (maxBoundPoint.x < ptlstDimLines[ind].x)
                    maxBoundPoint.x = ptlstDimLines[ind].x;
                else if (minBoundPoint.x > ptlstDimLines[ind].x)
                    minBoundPoint.x = ptlstDimLines[ind].x;

                if (maxBoundPoint.y < ptlstDimLines[ind].y)
                    maxBoundPoint.y = ptlstDimLines[ind].y;
                else if (minBoundPoint.y > ptlstDimLines[ind].y)
                    minBoundPoint.y = ptlstDimLines[ind].y;

                if (maxBoundPoint.z < ptlstDimLines[ind].z)
                    maxBoundPoint.z = ptlstDimLines[ind].z;
                else if (minBoundPoint.z > ptlstDimLines[ind].z)
                    minBoundPoint.z = ptlstDimLines[ind].z;
            }
            // Starts at 1 because vertex 0 already seeded the box.
            for (int ind = 1; ind < VertexList.Count; ind++)
            {
                if (maxBoundPoint.x < grr[ind].x)
                    maxBoundPoint.x = grr[ind].x;
                else if (minBoundPoint.x > grr[ind].x)
                    minBoundPoint.x = grr[ind].x;

                if (maxBoundPoint.y < grr[ind].y)
                    maxBoundPoint.y = grr[ind].y;
                else if (minBoundPoint.y > grr[ind].y)
                    minBoundPoint.y = grr[ind].y;

                if (maxBoundPoint.z < grr[ind].z)
                    maxBoundPoint.z = grr[ind].z;
                else if (minBoundPoint.z > grr[ind].z)
                    minBoundPoint.z = grr[ind].z;
            }
            // Text corners count only when the text length exceeds 1e-08, so an empty label does
            // not pull the box toward stale corner positions.
            if (textObject.Length > 1e-08)
            {
                for (int ind = 0; ind < textObject.BoundingCorners.Length; ind++)
                {
                    if (maxBoundPoint.x < textObject.BoundingCorners[ind].x)
                        maxBoundPoint.x = textObject.BoundingCorners[ind].x;
                    else if (minBoundPoint.x > textObject.BoundingCorners[ind].x)
                        minBoundPoint.x = textObject.BoundingCorners[ind].x;

                    if (maxBoundPoint.y < textObject.BoundingCorners[ind].y)
                        maxBoundPoint.y = textObject.BoundingCorners[ind].y;
                    else if (minBoundPoint.y > textObject.BoundingCorners[ind].y)
                        minBoundPoint.y = textObject.BoundingCorners[ind].y;

                    if (maxBoundPoint.z < textObject.BoundingCorners[ind].z)
                        maxBoundPoint.z = textObject.BoundingCorners[ind].z;
                    else if (minBoundPoint.z > textObject.BoundingCorners[ind].z)
                        minBoundPoint.z = textObject.BoundingCorners[ind].z;
                }
            }
            // The radius is half the box diagonal. For example, a box from (0,0,0) to (10,4,0)
            // gives middle (5,2,0) and radius √29 ≈ 5.39.
            middlePoint = maxBoundPoint.midPoint(minBoundPoint);
            BoundingSphereRadius = middlePoint.Distance(maxBoundPoint);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ApplyOverallScale(double scale)
        {
        }
        #endregion

        #region GetMinMax
        /// <summary>
        /// Recomputes this entity's own box, then widens the caller's running max and mini with its
        /// two corners. The caller seeds max and mini before the first entity.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void ExpandBounds(ref Point3D max, ref Point3D mini)
        {
            // Refreshing first means the widening uses geometry from the latest regeneration
            // rather than an older box.
            UpdateBounds();
            Point3DList plist = new Point3DList();
            plist.Add(maxBoundPoint);
            plist.Add(minBoundPoint);
            for (int ind = 0; ind < plist.Count; ind++)
            {
                if (max.x < plist[ind].x)
                    max.x = plist[ind].x;
                else if (mini.x > plist[ind].x)
                    mini.x = plist[ind].x;

                if (max.y < plist[ind].y)
                    max.y = plist[ind].y;
                else if (mini.y > plist[ind].y)
                    mini.y = plist[ind].y;

                if (max.z < plist[ind].z)
                    max.z = plist[ind].z;
                else if (mini.z > plist[ind].z)
                    mini.z = plist[ind].z;
            }
        }
        #endregion

        #region GetList
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void CollectEntities(List<sdBase> col)
        {
        }
        #endregion

        #region GetObjectsPlotList
        /// <summary>
        /// Registers the entity in the wire list. Each arrow block whose dimension-line half is
        /// shown is then listed separately as an annotation.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void ExportTo(DrawLists p)
        {
            // The arrow blocks are listed as annotations apart from the dimension itself. They
            // are active only while the dimension is shown, so hiding it also hides its arrows.
            p.WireObjects.Add(this);
            if (DimLine1)
            {
                arrowBlocks[0].IsActive = !IsHidden;
                p.Annotations.Add(arrowBlocks[0]);
            }
            if (DimLine2)
            {
                arrowBlocks[1].IsActive = !IsHidden;
                p.Annotations.Add(arrowBlocks[1]);
            }
        }
        #endregion

        #region reset counter
        /// <summary>
        /// Each selection adds one to the shared static Counter.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void OnSelected()
        {
            Counter++;
        }
        #endregion

        #region SetColor
        /// <summary>
        /// After the base color changes, the extension-line color follows the new color only when
        /// it is set to ByLayer or ByBlock; an explicit color is left as it is.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void SetColor2(Color c)
        {
            base.SetColor2(c);
            if (ExtLineColor.ByColor == norvoTia.Constants.ByType.ByLayer || ExtLineColor.ByColor == norvoTia.Constants.ByType.ByBlock)
                ExtLineColor.RGBColor = c;
        }
        #endregion

        #region GetWireLine
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void BuildWireLines(float[] wireLine, float[] colorLine, ref int count, ref int NumVert, sdMatrix mat)
        {
        }
        #endregion

        #region Draw
        /// <summary>
        /// Colored or plain drawing through the document's renderer. The order is text, then
        /// extension lines, then dimension lines and arrows, then the text frame and leader.
        /// ApplyLineWidth runs at the end even when nothing was drawn.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void DrawColored(bool color)
        {
            IRenderer r = document.Renderer;
            // Only a complete five-vertex dimension is drawn; a partial one still gets the
            // line-width reset below.
            if (VertexList.Count == 5)
            {
                InteractionAttributes.DispStatus = DisplayStatus.pass;
                // With ByBlock text color, the text takes the entity line color, and only when
                // color is requested.
                if (TextColor.ByColor == ByType.ByBlock)
                {
                    if (color)
                        r.Set2DColor(LineColor._colorOgl);
                    Text.DrawColored(false);
                }
                else
                    Text.DrawTextBody(r, color);

                if (color)
                {
                    float[] cc = null;
                    // ByBlock extension-line color falls back to the entity's LineColor; otherwise
                    // the style's own extension color is used.
                    if (dimStyleData.ExtLineColor.ByColor == ByType.ByBlock)
                    {
                        r.Set2DColor(LineColor._colorOgl);
                        cc = LineColor._colorOgl;
                    }
                    else
                    {
                        r.Set2DColor(dimStyleData.ExtLineColor._colorOgl);
                        cc = dimStyleData.ExtLineColor._colorOgl;
                    }
                    // When ActiveSpaceView is non-zero, a color whose red, green and blue are all
                    // 1 is swapped for opaque black.
                    if (Document.ActiveSpaceView != 0 && cc[0] == 1 && cc[1] == 1 && cc[2] == 1)
                        r.Set2DColor(0f, 0f, 0f, 1f);
                }
                // With a non-zero offset, the extension lines start away from the measured points,
                // so those two points are marked with dots.
                if (ExtLineOffset != 0)
                {
                    r.DrawSinglePoint(VertexList[0]);
                    r.DrawSinglePoint(VertexList[1]);
                }
                // The extension-line weight is set only around these lines and put back to 1
                // afterward, so the text and dimension lines keep the default width.
                if (extLineWeight != 0)
                    r.SetLineWidth(extLineWeight);
                // With both extension lines shown, one DrawLines call takes four points as two
                // separate segments, first points 0–1 and then 2–3.
                if (dimStyleData.ExtLine1 && dimStyleData.ExtLine2)
                {
                    Point3D[] cc = new Point3D[4];
                    Array.Copy(ExtLinePoints1, 0, cc, 0, 2);
                    Array.Copy(ExtLinePoints2, 0, cc, 2, 2);
                    r.DrawLines(cc);
                }
                else
                {
                    if (dimStyleData.ExtLine1)
                        r.DrawLine(ExtLinePoints1, false);
                    if (dimStyleData.ExtLine2)
                        r.DrawLine(ExtLinePoints2, false);
                }
                if (extLineWeight != 0)
                    r.SetLineWidth(1);
                // isUpdating is set by UpdateTextLayout only when a valid text axis was found;
                // without it, the dimension lines are not drawn here.
                if (isUpdating)
                {
                    if (color)
                    {
                        float[] cc = null;
                        if (dimStyleData.DimLineColor.ByColor == ByType.ByBlock)
                        {
                            r.Set2DColor(LineColor._colorOgl);
                            cc = LineColor._colorOgl;
                        }
                        else
                        {
                            r.Set2DColor(dimStyleData.DimLineColor._colorOgl);
                            cc = dimStyleData.DimLineColor._colorOgl;
                        }
                        if (Document.ActiveSpaceView != 0 && cc[0] == 1 && cc[1] == 1 && cc[2] == 1)
                        {
                            r.Set2DColor(0f, 0f, 0f, 1f);
                        }

                        // The colored path draws lines with their arrow inserts, while the plain
                        // path uses DrawDimLines, which hides the inserts instead.
                        DrawDimensionLines(r, false);
                    }
                    else
                        DrawDimLines(r, false);
                }
                if (dimStyleData.TextFrame)
                    r.DrawLineLoop(TextFramePoints);
                if (ShowLeader)
                    r.DrawLine(LeaderPoints, false);
            }
            ApplyLineWidth();
        }
        #endregion

        #region GetGripOut
        /// <summary>
        /// Gives culling four segments, the two extension lines and the two dimension-line halves,
        /// whatever their visibility flags, plus the edges each arrow block exports.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override FrustumCullShape CreateCullInfo()
        {
            FrustumCullShape outputVectors = new FrustumCullShape();
            outputVectors.Lines.Add(new LineItem(ExtLinePoints1[0], ExtLinePoints1[1]));
            outputVectors.Lines.Add(new LineItem(ExtLinePoints2[0], ExtLinePoints2[1]));
            outputVectors.Lines.Add(new LineItem(DimLinePoints1[0], DimLinePoints1[1]));
            outputVectors.Lines.Add(new LineItem(DimLinePoints2[0], DimLinePoints2[1]));

            arrowBlocks[0].ExportEdges(outputVectors);
            arrowBlocks[1].ExportEdges(outputVectors);
            return outputVectors;
        }
        #endregion

        #region GetLineList
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void BuildWireLines(float[] wireLine, float[] colorLine, ref int count, ref int NumVert)
        {
        }
        #endregion

        #region GetFastXY
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void FillWireData(float[] wireLine, float[] colorLine, ref int count, ref int numVert, Point3D[] points)
        {
        }
        #endregion

        #region ExpandBounds
        /// <summary>
        /// Window-space variant: the arrow blocks widen the box themselves, then the extension-line
        /// ends and, for non-empty text, the four text corners are mapped to window coordinates and
        /// folded in. The dimension-line halves are not added here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void ExpandBounds(ref Point3D max, ref Point3D min, IRenderer render)
        {
            arrowBlocks[0].UpdateBounds(ref max, ref min, render);
            arrowBlocks[1].UpdateBounds(ref max, ref min, render);
            List<Point3D> lst = new List<Point3D>();
            lst.Add(ExtLinePoints1[0]);
            lst.Add(ExtLinePoints1[1]);
            lst.Add(ExtLinePoints2[0]);
            // Text corners are skipped when the string is empty, so an empty label adds nothing to
            // the window box.
            lst.Add(ExtLinePoints2[1]); if (Text.Text != "")
            {
                lst.Add(Text.BoundingCorners[0]);
                lst.Add(Text.BoundingCorners[1]);
                lst.Add(Text.BoundingCorners[2]);
                lst.Add(Text.BoundingCorners[3]);
            }

            for (int ind = 0; ind < lst.Count; ind++)
            {
                Point3D pt = render.GetWindowPointEx(lst[ind]);
                if (max.x < pt.x)
                    max.x = pt.x;
                else if (min.x > pt.x)
                    min.x = pt.x;

                if (max.y < pt.y)
                    max.y = pt.y;
                else if (min.y > pt.y)
                    min.y = pt.y;

                if (max.z < pt.z)
                    max.z = pt.z;
                else if (min.z > pt.z)
                    min.z = pt.z;
            }
        }
        #endregion

        #region FindExtremeVertices
        /// <summary>
        /// Updates four extreme-point probes that the caller has seeded. Each extension-line end
        /// and, for non-empty text, each text corner is converted by the frustum into x and y zoom
        /// values.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void FindExtremeVertices(BoundsProbe mostLeft, BoundsProbe mostRight, BoundsProbe mostTop, BoundsProbe mostBottom, sdFrustum frus)
        {
            double xxx = 0, yyy = 0;
            List<Point3D> lst = new List<Point3D>();
            lst.Add(ExtLinePoints1[0]);
            lst.Add(ExtLinePoints1[1]);
            lst.Add(ExtLinePoints2[0]);
            lst.Add(ExtLinePoints2[1]);
            if (Text.Text != "")
            {
                lst.Add(Text.BoundingCorners[0]);
                lst.Add(Text.BoundingCorners[1]);
                lst.Add(Text.BoundingCorners[2]);
                lst.Add(Text.BoundingCorners[3]);
            }

            for (int ind = 0; ind < lst.Count; ind++)
            {
                Point3D pt = lst[ind];
                frus.GetFrustumZoomValue(ref pt, ref xxx, ref yyy);

                // Separate ifs, not else-if, so one point can become both the leftmost and the
                // rightmost, as with the first point tested against seeds that meet.
                if (xxx < mostLeft.Distance)
                {
                    mostLeft.Position = pt;
                    mostLeft.Distance = xxx;
                }

                if (xxx > mostRight.Distance)
                {
                    mostRight.Position = pt;
                    mostRight.Distance = xxx;
                }

                if (yyy < mostTop.Distance)
                {
                    mostTop.Position = pt;
                    mostTop.Distance = yyy;
                }

                if (yyy > mostBottom.Distance)
                {
                    mostBottom.Position = pt;
                    mostBottom.Distance = yyy;
                }
            }
        }
        #endregion

        #region CollectPointArray
        /// <summary>
        /// Always replaces the caller's array with a new eight-point one: four extension-line ends,
        /// then four text corners. Unlike the two methods above, it includes the text corners even
        /// for an empty string.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void CollectPointArray(ref Point3D[] Allpts)
        {
            Allpts = new Point3D[8];
            Allpts[0] = ExtLinePoints1[0];
            Allpts[1] = ExtLinePoints1[1];
            Allpts[2] = ExtLinePoints2[0];
            Allpts[3] = ExtLinePoints2[1];
            Allpts[4] = Text.BoundingCorners[0];
            Allpts[5] = Text.BoundingCorners[1];
            Allpts[6] = Text.BoundingCorners[2];
            Allpts[7] = Text.BoundingCorners[3];
        }
        #endregion

        #region GetTransformedBounds
        /// <summary>
        /// Computes bounds for this entity as seen under mat. A copy of the vertices is
        /// transformed, so VertexList itself stays as it is, but maxBoundPoint and minBoundPoint
        /// are overwritten with the transformed box. TextLen is not touched, and only vertices
        /// count, not lines or text.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void GetTransformedBounds(ref Point3D middle, ref double boundSphere, ref double TextLen, sdMatrix mat)
        {
            // With no vertices, middle and boundSphere keep whatever the caller passed in.
            if (VertexList.Count == 0)
                return;
            Point3DList cpList = new Point3DList(VertexList);
            mat.TransFormPts(cpList, cpList.Count);
            maxBoundPoint = cpList[0];
            minBoundPoint = cpList[0];
            Point3D[] grr = cpList._array;
            for (int cnt = cpList.Count, ind = 1; ind < cnt; ind++)
            {
                if (maxBoundPoint.x < grr[ind].x)
                    maxBoundPoint.x = grr[ind].x;
                else if (minBoundPoint.x > grr[ind].x)
                    minBoundPoint.x = grr[ind].x;

                if (maxBoundPoint.y < grr[ind].y)
                    maxBoundPoint.y = grr[ind].y;
                else if (minBoundPoint.y > grr[ind].y)
                    minBoundPoint.y = grr[ind].y;

                if (maxBoundPoint.z < grr[ind].z)
                    maxBoundPoint.z = grr[ind].z;
                else if (minBoundPoint.z > grr[ind].z)
                    minBoundPoint.z = grr[ind].z;
            }
            middle = maxBoundPoint.midPoint(minBoundPoint);
            boundSphere = middle.Distance(maxBoundPoint);
        }
        #endregion

        #region GetDxfTextHeight
        /// <summary>
        /// Looks up this dimension's block by blockName and returns the height of its first child
        /// that is an sdText or sdMText, in child order. It falls back to TextHeight when the
        /// lookup yields no sdBlock or the block holds no text child.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public double GetDxfTextHeight()
        {
            sdBlock block = Document.Blocks.Blocks[blockName] as sdBlock;

            if (block != null)
            {
                for (int ind = 0; ind < block.Children.Count; ind++)
                {
                    sdText txt = block.Children[ind] as sdText;
                    if (txt != null)
                        return txt.Height;
                    sdMText mTxt = block.Children[ind] as sdMText;
                    if (mTxt != null)
                        return mTxt.Height;
                }
            }
            return TextHeight;
        }

        #endregion

        #region RenderGeometry
        /// <summary>
        /// XOR-style geometry pass. A frozen entity draws nothing. A dimension that owns a named
        /// block draws that block under the DXF matrix and stops. Otherwise the extension lines are
        /// drawn, plus the text and dimension lines while isUpdating holds, before
        /// base.RenderGeometry runs.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void RenderGeometry(IRenderer render)
        {
            if (Frozen)
                return;

            if (ownsBlock)
            {
                if (blockName != "")
                {
                    sdBlock block = Document.Blocks.Find(blockName);
                    // The XOR background color is set even if the block lookup then fails and
                    // nothing is drawn.
                    render.SetXORBackgroundColor(LineColor._colorOgl);
                    if (block != null)
                    {
                        // The plane normal comes from the difference of OCS points 2 and 3.
                        // GetMatrixDxf turns it into the matrix that places the block, and the
                        // push/pop pair keeps the renderer's matrix stack balanced.
                        Point3D v = ocsPoints[2] - ocsPoints[3];
                        v.Normalize();
                        sdMatrix mat = new sdMatrix();
                        sdMath.GetMatrixDxf(v, mat);
                        render.PushMatrix();
                        render.MultMatrix44(mat.mat);
                        block.DrawColored(true);
                        render.PopMatrix();
                    }
                    return;
                }
                // Owning a block with no name means the cached arrays may be stale, so everything
                // is rebuilt; RegenAll also clears ownsBlock, so later frames skip this.
                RegenAll();
            }
            if (VertexList.Count == 5)
            {
                if (!IsVisibleIn(render))
                    return;
                // Below the renderer's TooSmallLimit, the whole dimension collapses to one dot at
                // middlePoint.
                if (BoundingSphereRadius < render.TooSmallLimit)
                {
                    render.DrawSinglePoint(middlePoint);
                }
                else
                {

                    render.SetXORBackgroundColor(ExtLineColor._colorOgl);

                    if (ExtLine1)
                        render.DrawLine(ExtLinePoints1, false);
                    if (ExtLine2)
                        render.DrawLine(ExtLinePoints2, false);

                    if (isUpdating)
                    {
                        Text.RenderGeometry(render);
                        render.SetXORBackgroundColor(dimStyleData.DimLineColor._colorOgl);
                        DrawDimensionLines(render, false);
                    }
                }
            }
            base.RenderGeometry(render);
        }
        #endregion

        #region DrawWithBounds
        /// <summary>
        /// Draw pass that receives bounds and text size. A named owned block is drawn directly,
        /// without the OCS matrix the other block paths push. In the colored branch the dimension
        /// lines are drawn even when isUpdating is false, while the plain branch draws them and the
        /// text only while isUpdating holds.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void DrawWithBounds(IRenderer render, bool drawColor, double boundsphere, double textsize)
        {
            if (ownsBlock)
            {
                if (blockName != "")
                {
                    sdBlock block = Document.Blocks.Blocks[blockName] as sdBlock;
                    if (block != null)
                    {
                        if (drawColor)
                            render.Set2DColor(LineColor._colorOgl);
                        block.DrawColored(drawColor);
                    }
                    return;
                }
                // As in the other draw paths, an owned block with no name forces a full rebuild
                // before drawing.
                RegenAll();
            }
            if (drawColor)
            {
                if (dimStyleData.ExtLineColor.ByColor == ByType.ByBlock)
                    render.Set2DColor(LineColor._colorOgl);
                else
                    render.Set2DColor(dimStyleData.ExtLineColor._colorOgl);

                if (ExtLine1)
                    render.DrawLine(ExtLinePoints1, false);
                if (ExtLine2)
                    render.DrawLine(ExtLinePoints2, false);
                if (isUpdating)
                {
                    if (dimStyleData.TextColor.ByColor == ByType.ByBlock)
                        Text.DrawColored(false);
                    else
                    {
                        render.Set2DColor(Text.LineColor._colorOgl);
                        // Text is drawn through DrawWithDetail with the caller's bound sphere,
                        // after the text's own line color is set.
                        Text.DrawWithDetail(render, boundsphere, 1000, true);
                    }
                }
                if (dimStyleData.DimLineColor.ByColor == ByType.ByBlock)
                    render.Set2DColor(LineColor._colorOgl);
                else
                    render.Set2DColor(dimStyleData.DimLineColor._colorOgl);

                DrawDimensionLines(render, false);
            }
            else
            {
                if (ExtLine1)
                    render.DrawLine(ExtLinePoints1, false);
                if (ExtLine2)
                    render.DrawLine(ExtLinePoints2, false);
                if (isUpdating)
                {
                    DrawDimLines(render, false);
                    Text.DrawBody(render);
                }
            }
        }
        #endregion

        #region RenderOverlay
        /// <summary>
        /// Overlay pass using XOR colors, mirroring DrawColored. It marks the display status as a
        /// point when the entity is too small and as pass otherwise, and it draws the text frame
        /// and leader only when the entity is large enough.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void RenderOverlay(IRenderer render)
        {
            if (Frozen)
                return;

            if (ownsBlock)
            {
                if (blockName != "")
                {
                    sdBlock block = Document.Blocks.Find(blockName);
                    render.SetXorColor(LineColor._colorOgl);
                    // The named block is drawn here without the OCS matrix that RenderGeometry
                    // pushes.
                    if (block != null)
                        block.DrawColored(true);
                    return;
                }
                RegenAll();
            }
            if (VertexList.Count == 5)
            {
                // The status starts at pass and drops to point only on the tiny-entity branch just
                // below.
                InteractionAttributes.DispStatus = DisplayStatus.pass;
                if (BoundingSphereRadius < render.TooSmallLimit)
                {
                    render.DrawSinglePoint(middlePoint);
                    InteractionAttributes.DispStatus = DisplayStatus.point;
                }
                else
                {
                    if (dimStyleData.ExtLineColor.ByColor == ByType.ByBlock)
                        render.SetXorColor(LineColor._colorOgl);
                    else
                        render.SetXorColor(dimStyleData.ExtLineColor._colorOgl);

                    // Dots mark the measured points only when the extension lines are offset away
                    // from them.
                    if (ExtLineOffset != 0)
                    {
                        render.DrawSinglePoint(VertexList[0]);
                        render.DrawSinglePoint(VertexList[1]);
                    }

                    if (extLineWeight != 0)
                        render.SetLineWidth(extLineWeight);
                    if (dimStyleData.ExtLine1 && dimStyleData.ExtLine2)
                    {
                        Point3D[] cc = new Point3D[4];
                        Array.Copy(ExtLinePoints1, 0, cc, 0, 2);
                        Array.Copy(ExtLinePoints2, 0, cc, 2, 2);
                        render.DrawLines(cc);
                    }
                    else
                    {
                        if (dimStyleData.ExtLine1)
                            render.DrawLine(ExtLinePoints1, false);
                        if (dimStyleData.ExtLine2)
                            render.DrawLine(ExtLinePoints2, false);
                    }
                    if (extLineWeight != 0)
                        render.SetLineWidth(1);
                    if (isUpdating)
                    {
                        if (TextColor.ByColor == ByType.ByBlock)
                            Text.DrawColored(false);
                        else
                            Text.DrawTextBody(render, true);

                        if (dimStyleData.DimLineColor.ByColor == ByType.ByBlock)
                            render.SetXorColor(LineColor._colorOgl);
                        else
                            render.SetXorColor(dimStyleData.DimLineColor._colorOgl);

                        DrawDimensionLines(render, false);
                    }
                    if (dimStyleData.TextFrame)
                        render.DrawLineLoop(TextFramePoints);
                    if (ShowLeader)
                        render.DrawLine(LeaderPoints, false);
                }
            }
        }
        #endregion

        #region DrawBody
        /// <summary>
        /// Plain body drawing. An owned named block is drawn under its DXF matrix, uncolored. An
        /// owned block without a name is not regenerated here, unlike the other paths, so the
        /// cached arrays are drawn as they stand.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void DrawBody(IRenderer render)
        {
            if (Frozen)
                return;
            if (ownsBlock)
            {
                if (blockName != "")
                {
                    sdBlock block = Document.Blocks.Blocks[blockName] as sdBlock;
                    if (block != null)
                    {
                        Point3D v = ocsPoints[2] - ocsPoints[3];
                        v.Normalize();
                        sdMatrix mat = new sdMatrix();
                        sdMath.GetMatrixDxf(v, mat);
                        render.PushMatrix();
                        render.MultMatrix44(mat.mat);
                        block.DrawColored(false);
                        render.PopMatrix();
                    }
                    return;
                }
            }
            // Tiny dimensions become a dot and return at once; otherwise the extension lines are
            // drawn, and the dimension lines and text follow while isUpdating holds.
            if (VertexList.Count == 5)
            {
                if (BoundingSphereRadius < render.TooSmallLimit)
                {
                    render.DrawSinglePoint(middlePoint);
                    return;
                }
                if (ExtLine1)
                    render.DrawLine(ExtLinePoints1, false);
                if (ExtLine2)
                    render.DrawLine(ExtLinePoints2, false);
                if (isUpdating)
                {
                    DrawDimLines(render, false);
                    // While the document's selections are in motion, the text body is skipped and
                    // only the lines are drawn.
                    if (Document.Selections.IsInMotion)
                        return;
                    else
                        Text.DrawBody(render);
                }
            }
        }
        #endregion

        #region Draw
        /// <summary>
        /// Wireframe drawing that checks neither Frozen nor ownsBlock and uses the cached arrays
        /// directly; the text is drawn by its own DrawWireframe.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void Draw(IRenderer render)
        {

            if (VertexList.Count == 5)
            {
                if (BoundingSphereRadius < render.TooSmallLimit)
                {
                    render.DrawSinglePoint(middlePoint);
                    return;
                }
                if (ExtLine1)
                    render.DrawLine(ExtLinePoints1, false);
                if (ExtLine2)
                    render.DrawLine(ExtLinePoints2, false);
                if (isUpdating)
                {
                    DrawDimensionLines(render, false);
                    Text.DrawWireframe();
                }
            }
        }
        #endregion

        #region DrawHighlight
        /// <summary>
        /// Returns early when the entity is not visible in this renderer; otherwise it uses the
        /// shared colored drawing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void DrawHighlight(IRenderer render)
        {
            if (!IsVisibleIn(render))
                return;
            DrawInternal(render);
        }
        #endregion

        #region DrawWireframe
        /// <summary>
        /// Uses the document's renderer rather than a passed one and has no visibility check before
        /// the shared drawing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void DrawWireframe()
        {
            IRenderer render = document.Renderer;
            DrawInternal(render);
        }
        #endregion

        #region RenderShaded
        /// <summary>
        /// Shaded rendering of a dimension is the same colored line drawing, gated by visibility.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void RenderShaded(IRenderer render)
        {
            if (!IsVisibleIn(render))
                return;
            DrawInternal(render);
        }
        #endregion

        #region DrawRect
        /// <summary>
        /// Draws a single straight segment between two vertices picked by index, for example 3 and
        /// 4 for the full dimension line.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DrawVertexLine(int startIndex, int endIndex, IRenderer render)
        {
            Point3DList Pts = new Point3DList();
            Pts.Add(VertexList[startIndex]);
            Pts.Add(VertexList[endIndex]);
            render.DrawLine(Pts, false);
        }
        #endregion

        #region LayoutLeaderLine
        /// <summary>
        /// Works in the text's own frame. The vertices are moved into that frame, the leader and
        /// the new text anchor are built there with simple x/y offsets, and then the vertices, the
        /// anchor and the leader are moved back to world space. The vertex list is changed in
        /// place, so the back-transform at the end must always run.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void LayoutLeaderLine()
        {
            sdMatrix mat3 = Text.GetOCSMatrix();
            sdMatrix bbb = mat3.Inverse();
            bbb.TransFormPts(VertexList._array);
            Line3D oLine31 = new Line3D(VertexList[3], VertexList[4]);
            // Trace with V3 (0,0) and V4 (8,0) in the text frame, text height 2.5 and gap 0.5:
            // dist2 = 1. The moved line's midpoint becomes the text anchor at (4+4+1, 1.5·3+0.5) =
            // (9,5).
            double dist2 = oLine31.Length / 8.0;
            oLine31.Move(new Point3D(oLine31.Length / 2 + dist2, (Text.Height + DimGap) * 1.5 + DimGap, 0));
            Point3D pp = oLine31.GetPoint(0.5);
            Point3D ppp = VertexList[3].midPoint(VertexList[4]);
            LeaderPoints = new Point3D[3];
            LeaderPoints[0] = ppp;
            // The leader runs from the dimension-line midpoint up by one text-height-plus-gap
            // while shifting right by dist2, then runs flat for the text-frame width. In the trace
            // above it goes (4,0), (5,3), (4+width,3).
            LeaderPoints[1] = new Point3D(ppp.x + dist2, ppp.y + (Text.Height + DimGap), 0);
            LeaderPoints[2] = new Point3D(ppp.x + (TextFramePoints[0].Distance(TextFramePoints[1])), ppp.y + (Text.Height + DimGap), 0);
            // The anchor is converted back to world space before SetWorldVertex, which expects
            // world coordinates.
            mat3.TransFormPts(ref pp);
            Text.SetWorldVertex(0, pp);
            mat3.TransFormPts(VertexList._array);
            mat3.TransFormPts(LeaderPoints);
        }
        #endregion

        #region GetRealDimLineLength
        /// <summary>
        /// Rebuilds the frame first, then caches the distance between text vertices 3 and 4 as
        /// textFrameWidth, which the room checks use.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void UpdateTextWidth()
        {
            UpdateTextFrame();
            textFrameWidth = Text.VertexList[3].Distance(Text.VertexList[4]);
        }
        #endregion

        #region Regen Text / dim line positions
        /// <summary>
        /// Lays out the label: it sets height and width factor, picks a text x-axis from the
        /// dimension direction and the view, builds the string from the measurement or the
        /// override, and places the anchor. The anchor goes at vertex 2, above it, outside past
        /// vertex 4, or marked for a leader, following the room checks and the style's text
        /// movement. A NaN axis stops all of this and clears isUpdating.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void UpdateTextLayout()
        {
            // The precision format is refreshed before FormatMeasurement is used further down.
            UpdatePrecisionFormat();
            // The final height is the style height times OverallScale, for example 2.5 at scale 2
            // gives 5.
            if (dimStyleData.GetTextStyle().Height == 0)
                Text.TextHeight = dimStyleData.TextHeight * OverallScale;
            else
                Text.TextHeight = dimStyleData.TextHeight * OverallScale;
            Text.RebuildText();
            // A second rebuild happens only when the width factor actually changes, since the
            // first rebuild used the old factor.
            if (Text.WidthScale != dimStyleData.GetTextStyle().WidthFactor)
            {
                Text.WidthScale = dimStyleData.GetTextStyle().WidthFactor;
                Text.RebuildText();
            }
            // The text direction defaults to world X and follows the dimension line only for above
            // justification or aligned horizontal justification.
            Point3D dirX = new Point3D(1, 0, 0);
            Point3D normal = new Point3D(0, 0, 0);
            normal = sdMath.Vector(ocsPoints[2], ocsPoints[3]);
            Text.VertexList[0] = new Point3D(0, 0, 0);
            if (dimStyleData.TextVerJustValue == DimTextVerJust.Above)
                dirX = sdMath.Vector(VertexList[4], VertexList[3]);
            else if (dimStyleData.TextHorJustValue == DimTextHorJust.Align)
                dirX = sdMath.Vector(VertexList[4], VertexList[3]);
            Point3D dirY = new Point3D(0, 0, 0);
            normal.Normalize();
            dirX.Normalize();
            // dirY is the text's up direction, the cross product of the plane normal and dirX.
            dirY.crossProd(normal, dirX);
            dirY.Normalize();
            dirY.Refine();
            Point3D axisY = new Point3D(0.0, 1.0, 0.0);
            // If up points against world Y, dirX is reversed so the label is not upside down. For
            // example, a dirY of (0,-1,0) gives a dot product of -1 and flips dirX.
            double lll = sdMath.Dot(dirY, axisY);
            if (lll < 0.0)
                dirX = dirX.InverseVec();
            // The shown value is the raw measurement times LinearScale, for example 40 × 0.5 = 20.
            double Measurement2 = this.Measurement * LinearScale;
            // A NaN in either axis, from degenerate points, skips all layout and leaves isUpdating
            // false, so the draw paths omit the text and dimension lines.
            if (!normal.IsNaN() && !dirX.IsNaN())
            {
                Text.SetOcsOrigin(new Point3D(0, 0, 0));
                Point3D[] otpts = Document.ActiveView.GetViewAxes();
                // plX keeps AxisX when there is no room and outside text is not aligned.
                Point3D plX = AxisX;


                // This room check runs before UpdateTextWidth further down, so it uses the
                // textFrameWidth left by the previous layout.
                if (!IsNotEnoughRoom())
                {
                    if (TextInsideAlign)
                    {
                        if (DimensionType == DimType.Rotated)
                            plX = dirX;
                        else
                            plX = sdMath.Vector(VertexList[4], VertexList[3]);
                    }
                    else
                        plX = otpts[0];

                }
                else if (TextOutsideAlign)
                {
                    if (DimensionType == DimType.Rotated)
                        plX = dirX;
                    else
                        plX = sdMath.Vector(VertexList[4], VertexList[3]);
                }
                plX.Refine();
                // plX is turned to agree with the view's x-axis. When it is exactly perpendicular
                // and points straight down (y of -1), it is flipped too, so vertical text runs
                // toward +y.
                lll = sdMath.Dot(otpts[0], plX);
                if (lll < 0.0)
                    plX = plX.InverseVec();
                else if (lll == 0.0 && plX.y == -1.0)
                    plX = plX.InverseVec();
                sdMatrix matx = new sdMatrix();
                // The matrix from AxisZ and plX is applied to the text first, and only then is the
                // anchor set to vertex 2, so the rotation does not move the final anchor.
                sdMath.GetMatrixAx(AxisZ, plX, matx);
                Text.ApplyMatrix(matx);
                Text.VertexList[0] = VertexList[2];
                // Without an override the label is prefix, formatted value and suffix joined, for
                // example "L=" + "20" + " mm".
                if (TextOverride == "") //text override.
                    Text.Text = Prefix + FormatMeasurement(Measurement2) + Suffix;
                else
                {
                    // The override string is assigned only when it differs. The first segment of
                    // its layout, kept in layerLink, then has its text replaced by the formatted
                    // measurement.
                    if (Text.Text != TextOverride)
                        Text.Text = TextOverride;
                    layerLink = Text.TextLayout.GetFirstSegment();
                    if (layerLink != null)
                    {
                        layerLink.Text = FormatMeasurement(Measurement2);
                        layerLink.TextObject.Text = layerLink.Text;
                    }
                }
                sdUnits units = new sdUnits();
                units.ParseArchitectural(Text.Text);
                // The text rectangle gets 10% slack, for example a computed width of 10 becomes
                // 11.
                Text.RectWidth = Text.ComputeTextWidth() * 1.1;
                // Both flags are reset here so that only the placement below can set them again
                // for this layout.
                textMovedOutside = false;
                ShowLeader = false;
                // Frame and width are refreshed with the new string, so the room check just after
                // uses the current text.
                UpdateTextWidth();
                //update text position;
                if (IsNotEnoughRoom())
                {
                    // textFits ends false only for Arrows or BestFit fit when the text is not
                    // wider than the dimension line. Its only effect is to force the outside
                    // offset factor to 2 further down.
                    bool textFits = true;
                    if (DimFit == DimFitEnum.Arrows || DimFit == DimFitEnum.BestFit)
                        if (!IsTextWiderThanDimLine())
                            textFits = false;


                    if (dimStyleData.TextMovement == TextMoveEnum.KeepDimLineWithText)
                    {
                        Point3D vctAboveTxt = new Point3D();
                        // For above justification, vctAboveTxt lifts the text off the line. The
                        // text's left edge direction is moved to start at vertex 2, and the offset
                        // points gap·scale plus half the edge length along it. For example, gap
                        // 0.5, scale 2 and edge 3 give 2.5 units.
                        if (dimStyleData.TextVerJustValue == DimTextVerJust.Above)//above.
                        {
                            Line3D wLine = new Line3D(Text.ocsPoints[3], Text.ocsPoints[1]);
                            Point3D shift = VertexList[2] - Text.ocsPoints[3]; //update wline pos
                            wLine.Move(shift);
                            double width = Text.GetLeftEdgeLength();
                            double dist = (DimGap * OverallScale + width / 2) / wLine.Length;
                            vctAboveTxt = wLine.GetPoint(dist) - Text.VertexList[0];

                        }
                        // Forced-inside text keeps its anchor at vertex 2, lifted by the above
                        // offset, which is zero when the text is not above justified.
                        if (TextInside)
                        {
                            Text.VertexList[0] = Text.VertexList[0] + vctAboveTxt;
                            Text.UpdateGeometry();
                        }
                        else
                        {
                            if (dimStyleData.TextVerJustValue == DimTextVerJust.Above)//above.
                            {
                                // Above-justified text is placed past vertex 4 along the V3→V4
                                // line, at ArrowSize·factor·scale + half the text width + the line
                                // length from V3. For example, 2.5·2·1 + 3 + 10 = 18 on a 10-unit
                                // line puts it 8 units beyond V4.
                                double txtWdt = Text.BoundingCorners[0].Distance(Text.BoundingCorners[1]);
                                Line3D vecf = new Line3D(VertexList[3], VertexList[4]);
                                double factor = 1;
                                // Factor 2 leaves room for an arrow outside the line when arrows
                                // sit outside or the fit puts arrows out.
                                if (IsArrowsOutside() || DimFit == DimFitEnum.Arrows || DimFit == DimFitEnum.TextAndArrows)
                                    factor = 2;
                                double oneLen = 0;
                                oneLen = ArrowSize * factor * OverallScale + txtWdt / 2 + vecf.Length;
                                Point3D pt = vecf.GetPoint(oneLen / vecf.Length);
                                Text.VertexList[0] = pt + vctAboveTxt;
                                Text.UpdateGeometry();
                                textMovedOutside = true;
                            }
                            else if (DimFit == DimFitEnum.Text || DimFit == DimFitEnum.TextAndArrows || DimFit == DimFitEnum.BestFit)
                            {
                                double txtWdt = Text.BoundingCorners[0].Distance(Text.BoundingCorners[1]);
                                Line3D vecf = new Line3D(VertexList[3], VertexList[4]);
                                double factor = 1;
                                if (!textFits || IsArrowsOutside() || DimFit == DimFitEnum.Arrows || DimFit == DimFitEnum.TextAndArrows)
                                    factor = 2;
                                double oneLen = 0;
                                oneLen = ArrowSize * factor * OverallScale + txtWdt / 2 + vecf.Length;
                                Point3D pt = vecf.GetPoint(oneLen / vecf.Length);
                                Text.VertexList[0] = pt;
                                Text.UpdateGeometry();
                                textMovedOutside = true;

                            }
                        }
                    }
                    else if (dimStyleData.TextMovement == TextMoveEnum.MoveTextAddLeader)
                    {
                        // The text is not moved here; RegenAll sees ShowLeader and
                        // LayoutLeaderLine repositions the text at the end of the leader.
                        ShowLeader = true;
                        Text.UpdateGeometry();
                    }
                    else
                    {
                        // Any other text movement lifts the text off vertex 2 by gap·scale plus
                        // half the left-edge length, the same offset used for above justification,
                        // with no leader.
                        Line3D wLine = new Line3D(Text.ocsPoints[3], Text.ocsPoints[1]);
                        Point3D shift = VertexList[2] - Text.ocsPoints[3]; //update wline pos
                        wLine.Move(shift);
                        double width = Text.GetLeftEdgeLength();
                        double dist = (DimGap * OverallScale + width / 2) / wLine.Length;
                        Text.VertexList[0] = wLine.GetPoint(dist);
                        Text.UpdateGeometry();

                    }
                }
                else
                {
                    // With enough room, above-justified text is lifted by gap·scale plus half its
                    // left-edge length, while centered text stays on vertex 2 and is only rebuilt.
                    if (dimStyleData.TextVerJustValue == DimTextVerJust.Above)//above.
                    {
                        Line3D wLine = new Line3D(Text.ocsPoints[3], Text.ocsPoints[1]);
                        Point3D shift = VertexList[2] - Text.ocsPoints[3]; //update wline pos
                        wLine.Move(shift);

                        double dist = (DimGap * OverallScale + Text.GetLeftEdgeLength() / 2) / wLine.Length;
                        Text.VertexList[0] = wLine.GetPoint(dist);
                        Text.UpdateGeometry();
                    }
                    else
                    {
                        Text.UpdateGeometry();
                    }
                }
                // Marks the layout as valid; the draw paths show the text and dimension lines only
                // while this holds.
                isUpdating = true;
            }
            else
                isUpdating = false;
        }
        #endregion

        #region Regen ext line vertex
        /// <summary>
        /// Builds one extension line into result. It starts ExtLineOffset·scale away from the start
        /// vertex toward the end vertex and ends ExtLineExt·scale beyond the end vertex. For
        /// example, V0 (0,0), V3 (0,10), offset 0.625, extension 1.25 and scale 1 give (0,0.625) to
        /// (0,11.25).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ComputeExtLine(int startIndex, int endIndex, Point3D[] result)
        {
            Line3D oLine = new Line3D(VertexList[startIndex], VertexList[endIndex]);
            Point3D ptt;
            // Below 1e-5 the direction is undefined, so the start point is used without an offset.
            if (oLine.Length < 0.00001)
                ptt = VertexList[startIndex];
            else
                ptt = oLine.GetPointAbsLen(ExtLineOffset * OverallScale);
            // With no extension, the line ends exactly at the end vertex.
            if (ExtLineExt == 0)
            {
                result[0] = ptt;
                result[1] = VertexList[endIndex];
                return;
            }

            Line3D line = new Line3D(VertexList[startIndex], VertexList[endIndex]);
            // Coincident start and end vertices give a zero-length line at the start vertex.
            if (line.Length == 0)
            {
                result[0] = ptt;
                result[1] = VertexList[startIndex];
                return;
            }

            // The parameter is 1 plus the scaled extension over the line length, 1.25/10·1 + 1 =
            // 1.125 in the example, so GetPoint lands past the end vertex.
            double rat = ExtLineExt / line.Length;
            rat *= OverallScale;
            rat++;
            Point3D pt = line.GetPoint(rat);
            result[0] = ptt;
            result[1] = pt;
        }
        #endregion

        #region GetExenLine
        /// <summary>
        /// Rebuilds both extension lines from the current vertices: 0 toward 3 and 1 toward 4.
        /// RegenAll calls it after the arrows are laid out.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void OnGeometryChanged2()
        {
            ComputeExtLine(0, 3, ExtLinePoints1);
            ComputeExtLine(1, 4, ExtLinePoints2);
        }
        #endregion

        #region Regen dimensin line
        /// <summary>
        /// Alternative arrow layout that uses the unscaled ArrowSize for the line lengths. Without
        /// room, either the arrows are reversed and both halves run outward past the ends, or the
        /// arrows stay inside with the first half up to the midpoint. With room it defers to
        /// LayoutInsideArrows.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void LayoutArrows()
        {
            if (IsNotEnoughRoom())
            {
                // vbb, the direction between text OCS points 2 and 3, is passed to every arrow as
                // its plane direction.
                Point3D vbb = sdMath.Vector(Text.ocsPoints[2], Text.ocsPoints[3]);
                Point3D vecL = new Point3D(), vecR = new Point3D();
                // The outward layout is used when arrows do not fit, when the fit puts arrows out,
                // or when the text was not moved outside.
                if (IsNoEnoughRoomArrow() || DimFit == DimFitEnum.Arrows || DimFit == DimFitEnum.TextAndArrows || !textMovedOutside)
                {
                    Point3D mid = VertexList[3];
                    mid = mid.midPoint(VertexList[4]);

                    vecL = sdMath.Vector(VertexList[3], mid);
                    vecR = sdMath.Vector(VertexList[4], mid);
                    arrowBlocks[0].Configure(vbb, vecL, VertexList[3], LineColor.RGBColor, dimStyleData.ArrowSize * OverallScale);
                    arrowBlocks[1].Configure(vbb, vecR, VertexList[4], LineColor.RGBColor, dimStyleData.ArrowSize * OverallScale);

                    sdBox re = Text.GetBoundingBox();


                    Line3D line = new Line3D(VertexList[3], VertexList[4]);
                    double width = re.GetWidth();
                    // On a 10-unit line with ArrowSize 2.5, the second half reaches parameter 1.5,
                    // 5 units past V4, lengthened by the text-box width when the text sits above.
                    double length = ArrowSize * 2 + line.Length;
                    if (dimStyleData.TextVerJustValue == DimTextVerJust.Above)
                        length += width;
                    Point3D oo = line.GetPoint(length / line.Length);
                    DimLinePoints2[0] = VertexList[4];
                    DimLinePoints2[1] = oo;
                    // A negative parameter reaches backward beyond V3; with the same numbers -0.5
                    // puts the end 5 units before V3.
                    Point3D pp = line.GetPoint(-ArrowSize * 2 / line.Length);
                    DimLinePoints1[0] = VertexList[3];
                    DimLinePoints1[1] = pp;
                }
                else
                {
                    Point3D mid4dimline = new Point3D();
                    mid4dimline = VertexList[3].midPoint(VertexList[4]);
                    vecL = sdMath.Vector(mid4dimline, VertexList[3]);
                    vecR = sdMath.Vector(mid4dimline, VertexList[4]);
                    arrowBlocks[0].Configure(vbb, vecL, VertexList[3], LineColor.RGBColor, dimStyleData.ArrowSize * OverallScale);
                    arrowBlocks[1].Configure(vbb, vecR, VertexList[4], LineColor.RGBColor, dimStyleData.ArrowSize * OverallScale);
                    DimLinePoints1[0] = VertexList[3];
                    DimLinePoints1[1] = mid4dimline;
                    // When the text sits outside, the second half runs from the midpoint past V4
                    // out to the text; otherwise it closes the line back to the midpoint.
                    if (textMovedOutside)
                    {
                        sdBox re = Text.GetBoundingBox();
                        Line3D line = new Line3D(VertexList[3], VertexList[4]);
                        double width = re.GetWidth();
                        double length = ArrowSize * 2 + line.Length;
                        if (dimStyleData.TextVerJustValue == DimTextVerJust.Above)
                            length += width;

                        Point3D oo = line.GetPoint(length / line.Length);
                        DimLinePoints2[0] = mid4dimline;
                        DimLinePoints2[1] = oo;
                    }
                    else
                    {
                        DimLinePoints2[0] = VertexList[4];
                        DimLinePoints2[1] = mid4dimline;
                    }
                }


            }
            else
                LayoutInsideArrows();
        }
        #endregion

        #region Regen Dim Box
        /// <summary>
        /// Builds the text frame by taking the text corners into the text's own frame and scaling
        /// them about the box centre, so the width grows by |DimGap| and the height by 2·|DimGap|.
        /// The corners are then returned to world space. For example, width 10, height 2.5 and gap
        /// 0.625 give scales 1.0625 and 1.5, so the frame is 10.625 × 3.75.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void UpdateTextFrame()
        {
            sdMatrix mat = Text.GetOCSMatrix(); sdMatrix matInv = mat.Inverse();
            // A fresh copy is transformed, so the text's own bounding corners are not modified.
            TextFramePoints = (Point3D[])Text.BoundingCorners.Clone();
            matInv.TransFormPts(TextFramePoints);
            double decs = Math.Abs(DimGap);
            double ggg = Text.BoundingCorners[0].Distance(Text.BoundingCorners[1]);
            decs /= ggg;
            double scaleWidth = decs + 1;
            double decs1 = Math.Abs(DimGap);
            ggg = Text.BoundingCorners[0].Distance(Text.BoundingCorners[3]);
            decs1 /= (ggg / 2);
            decs1++;
            sdMatrix scaleMat = new sdMatrix();
            scaleMat.SetIdentity();
            // Corners 0 and 2 are opposite, so their midpoint is the centre used for the scaling.
            scaleMat.Scale(scaleWidth, decs1, 1, TextFramePoints[0].midPoint(TextFramePoints[2]));
            scaleMat.TransFormPts(TextFramePoints);
            mat.TransFormPts(TextFramePoints);
        }
        #endregion

        #region NoEnoughRoom
        /// <summary>
        /// True only when both the text-room check and the arrow-room check report too little
        /// space.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool IsArrowsOutside()
        {
            if (IsNotEnoughRoom())
                if (IsNoEnoughRoomArrow())
                    return true;
            return false;
        }
        #endregion

        #region Regen Dimline / extenline
        /// <summary>
        /// Arrow layout used by RegenAll. Without room it picks between an outward layout, with
        /// extended halves and arrows reversed when they do not fit, and an inside layout that may
        /// stretch the second half out to moved text. With room it uses LayoutInsideArrows.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void UpdateArrows()
        {
            // A fixed multiplier of 1 applied to the arrow lengths below.
            double txtWdth5 = 1.0f;
            if (IsNotEnoughRoom())
            {
                Point3D vbb = sdMath.Vector(Text.ocsPoints[2], Text.ocsPoints[3]);
                Point3D vecL = new Point3D(), vecR = new Point3D();
                bool xdf = true;
                if (DimFit == DimFitEnum.Arrows || DimFit == DimFitEnum.BestFit)
                    if (!IsTextWiderThanDimLine())
                        xdf = false;



                // The outward layout covers text not wider than the line under Arrows or BestFit
                // fit, arrows that do not fit, and the Arrows and TextAndArrows fits.
                if ((!xdf) || IsNoEnoughRoomArrow() || DimFit == DimFitEnum.Arrows || DimFit == DimFitEnum.TextAndArrows)
                {
                    Point3D mid = VertexList[3];
                    mid = mid.midPoint(VertexList[4]);
                    Line3D line = new Line3D(VertexList[3], VertexList[4]);
                    double txtWdth4 = Text.BoundingCorners[0].Distance(Text.BoundingCorners[1]);
                    // With ArrowSize 2.5, scale 1 and a 10-unit line, the second half reaches 15
                    // (parameter 1.5). Above-justified text moved outside with outside alignment
                    // adds the scaled gap and the text width.
                    double length = txtWdth5 * ArrowSize * 2 * OverallScale + line.Length;
                    if (dimStyleData.TextVerJustValue == DimTextVerJust.Above && !dimStyleData.TextInside
                        && textMovedOutside && TextOutsideAlign)
                    {
                        length += DimGap * OverallScale;
                        length += txtWdth4;
                    }
                    Point3D oo = line.GetPoint(length / line.Length);
                    DimLinePoints2[0] = VertexList[4];
                    DimLinePoints2[1] = oo;
                    Point3D pp = line.GetPoint(-(txtWdth5 * ArrowSize * 2 * OverallScale) / line.Length);
                    DimLinePoints1[0] = VertexList[3];
                    DimLinePoints1[1] = pp;
                    // Arrows that do not fit point inward from outside. When they do fit, they
                    // point outward like the inside layout, and the first half is replaced by the
                    // whole V3–V4 line.
                    if (IsNoEnoughRoomArrow())
                    {
                        vecL = sdMath.Vector(VertexList[3], mid);
                        vecR = sdMath.Vector(VertexList[4], mid);
                    }
                    else
                    {
                        vecL = sdMath.Vector(mid, VertexList[3]);
                        vecR = sdMath.Vector(mid, VertexList[4]);
                        DimLinePoints1[0] = VertexList[3];
                        DimLinePoints1[1] = VertexList[4];
                    }
                    arrowBlocks[0].Configure(vbb, vecL, VertexList[3], LineColor.RGBColor, dimStyleData.ArrowSize * OverallScale);
                    arrowBlocks[1].Configure(vbb, vecR, VertexList[4], LineColor.RGBColor, dimStyleData.ArrowSize * OverallScale);
                }
                else
                {
                    Point3D mid = VertexList[3];
                    mid = mid.midPoint(VertexList[4]);
                    vecL = sdMath.Vector(mid, VertexList[3]);
                    vecR = sdMath.Vector(mid, VertexList[4]);
                    arrowBlocks[0].Configure(vbb, vecL, VertexList[3], LineColor.RGBColor, dimStyleData.ArrowSize * OverallScale);
                    arrowBlocks[1].Configure(vbb, vecR, VertexList[4], LineColor.RGBColor, dimStyleData.ArrowSize * OverallScale);
                    DimLinePoints1[0] = VertexList[3];
                    DimLinePoints1[1] = mid;
                    // In the inside layout, text moved outside makes the second half run from the
                    // midpoint to one scaled arrow length past V4. For text above and not forced
                    // inside, the gap and the text width are added as well.
                    if (textMovedOutside)
                    {
                        Line3D line = new Line3D(VertexList[3], VertexList[4]);
                        double txtWdth = Text.BoundingCorners[0].Distance(Text.BoundingCorners[1]);
                        double length = ArrowSize * txtWdth5 * OverallScale + line.Length;
                        if (dimStyleData.TextVerJustValue == DimTextVerJust.Above && !dimStyleData.TextInside)
                        {
                            length += DimGap * OverallScale;
                            length += txtWdth;
                        }
                        Point3D oo = line.GetPoint(length / line.Length);
                        DimLinePoints2[0] = mid;
                        DimLinePoints2[1] = oo;
                    }
                    else
                    {
                        DimLinePoints2[0] = VertexList[4];
                        DimLinePoints2[1] = mid;
                    }
                }

            }
            else
                LayoutInsideArrows();
        }
        #endregion

        #region LayoutInsideArrows
        /// <summary>
        /// Layout used when everything fits. Arrows sit at V3 and V4 pointing outward from the
        /// midpoint. Each half runs from its end toward vertex 2 and stops at the first crossing
        /// with the text frame, which leaves a gap around the label.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LayoutInsideArrows()
        {
            Point3D vbb = sdMath.Vector(Text.ocsPoints[2], Text.ocsPoints[3]);
            Point3D vecL = new Point3D(), vecR = new Point3D();
            Point3D mid = VertexList[3];
            mid = mid.midPoint(VertexList[4]);
            vecL = sdMath.Vector(mid, VertexList[3]);
            vecR = sdMath.Vector(mid, VertexList[4]);
            // Text above an inside-aligned line does not cover the line, so the two halves simply
            // meet at the midpoint.
            if (dimStyleData.TextVerJustValue == DimTextVerJust.Above && dimStyleData.TextInsideAlign)
            {
                DimLinePoints1[0] = VertexList[3];
                DimLinePoints1[1] = mid;
                DimLinePoints2[0] = VertexList[4];
                DimLinePoints2[1] = mid;
            }
            else
            {
                DimLinePoints1[0] = VertexList[3];
                DimLinePoints1[1] = FindNearestIntersection(VertexList[3], VertexList[2], true);
                DimLinePoints2[0] = VertexList[4];
                DimLinePoints2[1] = FindNearestIntersection(VertexList[4], VertexList[2], true);
            }
            arrowBlocks[0].Configure(vbb, vecL, VertexList[3], LineColor.RGBColor, dimStyleData.ArrowSize * OverallScale);
            arrowBlocks[1].Configure(vbb, vecR, VertexList[4], LineColor.RGBColor, dimStyleData.ArrowSize * OverallScale);
        }
        #endregion

        #region ExplodeBlock
        /// <summary>
        /// This function will convert the dimension to lines (make arrow into lines and text into dbtext)
        /// </summary>
        /// <param name="Add">Not used.</param>
        /// <returns>A List containing the created objects.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<sdBase> ExplodeBlock(bool Add)
        {
            // The text object itself, not a copy, goes first into the result list.
            List<sdBase> lst = new List<sdBase>();
            lst.Add(Text);
            sdBox box = Text.GetBoundingBox();
            // Each dimension-line half becomes a 2D line from its start point to the point half
            // the text-box length along it; for example, a box length of 6 gives 3-unit lines.
            Line2D line1 = new Line2D(DimLinePoints1[0], DimLinePoints1[1]);
            Point2D aa1 = line1.GetPointAbs(box.Length / 2);
            sdLine veee = Document.CreateLine(aa1, DimLinePoints1[0].To2D);
            veee.LineColor.FromSystemColor(dimStyleData.DimLineColor.RGBColor);
            lst.Add(veee);

            Line2D line2 = new Line2D(DimLinePoints2[0], DimLinePoints2[1]);
            Point2D aa2 = line2.GetPointAbs(box.Length / 2);
            veee = Document.CreateLine(aa2, DimLinePoints2[0].To2D);
            veee.LineColor.FromSystemColor(dimStyleData.DimLineColor.RGBColor);
            lst.Add(veee);

            // Extension lines are copied as they are cached and take the style's extension-line
            // color.
            veee = Document.CreateLine(ExtLinePoints1[0], ExtLinePoints1[1]);
            veee.LineColor.FromSystemColor(dimStyleData.ExtLineColor.RGBColor);
            lst.Add(veee);
            veee = Document.CreateLine(ExtLinePoints2[0], ExtLinePoints2[1]);
            veee.LineColor.FromSystemColor(dimStyleData.ExtLineColor.RGBColor);
            lst.Add(veee);

            List<sdBase> aa = new List<sdBase>();
            // Each arrow is broken into its pieces, which are recolored to the dimension-line
            // color before being added.
            aa = arrowBlocks[0].ExplodeToList();
            for (int ind = 0; ind < aa.Count; ind++)
                aa[ind].LineColor.FromSystemColor(dimStyleData.DimLineColor.RGBColor);
            lst.AddRange(aa);

            aa = arrowBlocks[1].ExplodeToList();
            for (int ind = 0; ind < aa.Count; ind++)
                aa[ind].LineColor.FromSystemColor(dimStyleData.DimLineColor.RGBColor);
            lst.AddRange(aa);
            return lst;

        }
        #endregion

        #region IsNoEnoughRoomArrow
        /// <summary>
        /// Tests the V3–V4 distance for room for two arrows and two gaps.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsNoEnoughRoomArrow()
        {
            double dim_distance = VertexList[3].Distance(VertexList[4]);
            return IsTooSmallForArrows(dim_distance);
        }
        #endregion

        #region IsTooSmallForArrows
        /// <summary>
        /// True when (ArrowSize + |DimGap|)·2·OverallScale is at least the distance. For example,
        /// arrow 2.5, gap 0.625 and scale 1 give 6.25, which is too small at 6 and fits at 7.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        bool IsTooSmallForArrows(double dim_distance)
        {
            if ((ArrowSize + Math.Abs(DimGap)) * 2 * OverallScale >= dim_distance)
                return true;
            return false;
        }
        #endregion

        #region IsNotEnoughRoom
        /// <summary>
        /// Room check for the text. Above-justified text fails when the arrows do not fit or when
        /// the frame width reaches the line length. Centered text fails when the frame width plus
        /// two scaled arrows exceeds it. For example, frame 5 with arrow 2.5 fails at 9 but fits at
        /// 10.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        bool IsNotEnoughRoom()
        {
            // Uses the cached textFrameWidth, so the result depends on the last UpdateTextWidth
            // call.
            double txtWid = textFrameWidth;
            double dim_distance = VertexList[3].Distance(VertexList[4]);
            if (dimStyleData.TextVerJustValue == DimTextVerJust.Above)
            {

                if (IsTooSmallForArrows(dim_distance))
                    return true;
                if (txtWid >= dim_distance)
                    return true;
            }
            else
            {
                double length = textFrameWidth + ArrowSize * OverallScale * 2;
                if (length > dim_distance)
                    return true;
            }
            return false;
        }
        #endregion

        #region IsTextWiderThanDimLine
        /// <summary>
        /// Forced-inside text never counts as wider; otherwise the cached frame width is compared
        /// strictly with the V3–V4 distance.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        bool IsTextWiderThanDimLine()
        {
            if (dimStyleData.TextInside)
                return false;
            double txtWid = textFrameWidth;
            double dim_distance = VertexList[3].Distance(VertexList[4]);
            if (txtWid > dim_distance)
                return true;
            return false;
        }
        #endregion

        #region Regenall
        /// <summary>
        /// Full rebuild in dependency order. Text layout needs the recentred OCS, the frame needs
        /// the placed text, arrows need the frame and textMovedOutside, and bounds need every
        /// array. Fewer than five vertices leaves everything unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RegenAll()
        {
            if (VertexList.Count < 5)
                return;
            VertexList[2] = VertexList[3].midPoint(VertexList[4]);
            // The four OCS points are shifted so point 0 lands on the new anchor. For example, V3
            // (0,5) and V4 (10,5) give V2 (5,5), and an OCS origin at (4,5) moves by (1,0,0).
            Point3D cntShift = VertexList[2] - ocsPoints[0];
            for (int ind = 0; ind < 4; ind++)
            {
                ocsPoints[ind].X += cntShift.X;
                ocsPoints[ind].Y += cntShift.Y;
                ocsPoints[ind].Z += cntShift.Z;
            }
            UpdateTextLayout();
            // The frame is rebuilt again because the text placement inside UpdateTextLayout may
            // have moved the text after its own frame update.
            UpdateTextFrame();
            UpdateArrows();
            OnGeometryChanged2();

            // The leader runs after the arrows because it reads the finished text frame width and
            // then repositions the text.
            if (ShowLeader)
                LayoutLeaderLine();

            if (SuppressArrows)
            {
                // Dimension lines are hidden only when arrows are suppressed, the text stayed
                // inside and there is still not enough room.
                if (!textMovedOutside && IsNotEnoughRoom())
                    hideDimLines = true;
                else
                    hideDimLines = false;
            }

            // Clearing ownsBlock makes the draw paths use these rebuilt arrays instead of a named
            // block.
            ownsBlock = false;
            needsRegen = false;
            // Bounds come last, since they read the dimension lines, extension lines and text
            // corners built above.
            UpdateBounds();
        }
        #endregion

        #region FindNearestIntersection
        /// <summary>
        /// Tests the segment pt1–pt2 against the four text-frame edges, edge i running from corner
        /// i to corner (i+1) mod 4, and returns the hit closest to pt1. With no hits it returns
        /// pt2. For example, from V3 (0,0) toward V2 (5,0) with a frame spanning x 3 to 7, it
        /// returns (3,0).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal Point3D FindNearestIntersection(Point3D pt1, Point3D pt2, bool ok)
        {
            Point3DList lstPts = new Point3DList();
            Point3D pt = new Point3D(0, 0, 0);
            for (int ind = 0; ind < Text.BoundingCorners.Length; ind++)
            {
                bool yy = sdMath.LineSegmentIntersectionOrdered(pt1, pt2, TextFramePoints[ind], TextFramePoints[(ind + 1) % 4], ref pt);
                // With ok true only real crossings are kept; with ok false, pt is recorded after
                // every edge test, hit or not.
                if (ok)
                {
                    if (yy)
                        lstPts.Add(pt);
                }
                else
                    lstPts.Add(pt);
            }
            Point3D minPt = pt2;
            if (lstPts.Count > 0)
            {
                double d1 = pt1.Distance(lstPts[0]);
                double d2 = d1;
                minPt = lstPts[0];
                for (int ind = 1; ind < lstPts.Count; ind++)
                {
                    d1 = pt1.Distance(lstPts[ind]);
                    if (d1 < d2)
                    {
                        d2 = d1;
                        minPt = lstPts[ind];
                    }
                }
            }
            return minPt;
        }
        #endregion

        #region DrawWithColorCheck
        /// <summary>
        /// Colored or plain drawing on a given renderer, with block handling like the other paths.
        /// ApplyLineWidth runs only when the dimension has all five vertices.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DrawWithColorCheck(IRenderer render, bool drawColor)
        {
            if (Frozen)
                return;

            if (ownsBlock)
            {
                if (blockName != "")
                {
                    sdBlock block = Document.Blocks.Find(blockName);
                    if (drawColor)
                        render.Set2DColor(LineColor._colorOgl);
                    if (block != null)
                    {
                        Point3D v = ocsPoints[2] - ocsPoints[3];
                        v.Normalize();
                        sdMatrix mat = new sdMatrix();
                        sdMath.GetMatrixDxf(v, mat);
                        render.PushMatrix();
                        render.MultMatrix44(mat.mat);
                        block.DrawColored(drawColor);
                        render.PopMatrix();
                    }
                    return;
                }
                RegenAll();
            }
            if (VertexList.Count == 5)
            {
                InteractionAttributes.DispStatus = DisplayStatus.pass;
                // A tiny dimension draws only its dot and marks the status as point, skipping text
                // and lines.
                if (BoundingSphereRadius < render.TooSmallLimit)
                {
                    render.DrawSinglePoint(middlePoint);
                    InteractionAttributes.DispStatus = DisplayStatus.point;
                }
                else
                {
                    if (TextColor.ByColor == ByType.ByBlock)
                    {
                        if (drawColor)
                            render.Set2DColor(LineColor._colorOgl);
                        Text.DrawColored(false);
                    }
                    else
                        Text.DrawTextBody(render, drawColor);
                    if (drawColor)
                    {
                        if (dimStyleData.ExtLineColor.ByColor == ByType.ByBlock)
                            render.Set2DColor(LineColor._colorOgl);
                        else
                            render.Set2DColor(dimStyleData.ExtLineColor._colorOgl);
                    }
                    if (ExtLineOffset != 0)
                    {
                        render.DrawSinglePoint(VertexList[0]);
                        render.DrawSinglePoint(VertexList[1]);
                    }

                    if (extLineWeight != 0)
                        render.SetLineWidth(extLineWeight);
                    if (dimStyleData.ExtLine1 && dimStyleData.ExtLine2)
                    {
                        Point3D[] cc = new Point3D[4];
                        Array.Copy(ExtLinePoints1, 0, cc, 0, 2);
                        Array.Copy(ExtLinePoints2, 0, cc, 2, 2);
                        render.DrawLines(cc);
                    }
                    else
                    {
                        if (dimStyleData.ExtLine1)
                            render.DrawLine(ExtLinePoints1, false);
                        if (dimStyleData.ExtLine2)
                            render.DrawLine(ExtLinePoints2, false);
                    }
                    if (extLineWeight != 0)
                        render.SetLineWidth(1);
                    if (isUpdating)
                    {
                        if (drawColor)
                        {
                            if (dimStyleData.DimLineColor.ByColor == ByType.ByBlock)
                                render.Set2DColor(LineColor._colorOgl);
                            else
                                render.Set2DColor(dimStyleData.DimLineColor._colorOgl);

                            DrawDimensionLines(render, false);
                        }
                        else
                            DrawDimLines(render, false);
                    }
                    if (dimStyleData.TextFrame)
                        render.DrawLineLoop(TextFramePoints);
                    if (ShowLeader)
                        render.DrawLine(LeaderPoints, false);
                }
                ApplyLineWidth();
            }
        }
        #endregion

        #region DrawInternal
        /// <summary>
        /// Shared colored drawing for highlight, wireframe and shaded passes. It never draws plain,
        /// and a tiny dimension returns right after its dot.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DrawInternal(IRenderer render)
        {
            if (Frozen)
                return;

            if (ownsBlock)
            {
                if (blockName != "")
                {
                    sdBlock block = Document.Blocks.Find(blockName);
                    render.Set2DColor(LineColor._colorOgl);
                    if (block != null)
                    {
                        Point3D v = ocsPoints[2] - ocsPoints[3];
                        v.Normalize();
                        sdMatrix mat = new sdMatrix();
                        sdMath.GetMatrixDxf(v, mat);
                        render.PushMatrix();
                        render.MultMatrix44(mat.mat);
                        block.DrawColored(true);
                        render.PopMatrix();
                    }
                    return;
                }
                RegenAll();
            }
            if (VertexList.Count == 5)
            {
                InteractionAttributes.DispStatus = DisplayStatus.pass;
                if (BoundingSphereRadius < render.TooSmallLimit)
                {
                    render.DrawSinglePoint(middlePoint);
                    InteractionAttributes.DispStatus = DisplayStatus.point;
                    return;
                }

                // ByBlock text color falls back to the entity color; otherwise the text draws
                // itself in its own color.
                if (TextColor.ByColor == ByType.ByBlock)
                {
                    render.Set2DColor(LineColor._colorOgl);
                    Text.DrawColored(false);
                }
                else
                    Text.DrawTextBody(render, true);
                if (dimStyleData.ExtLineColor.ByColor == ByType.ByBlock)
                    render.Set2DColor(LineColor._colorOgl);
                else
                    render.Set2DColor(dimStyleData.ExtLineColor._colorOgl);

                if (ExtLineOffset != 0)
                {
                    render.DrawSinglePoint(VertexList[0]);
                    render.DrawSinglePoint(VertexList[1]);
                }

                if (extLineWeight != 0)
                    render.SetLineWidth(extLineWeight);
                if (dimStyleData.ExtLine1 && dimStyleData.ExtLine2)
                {
                    Point3D[] cc = new Point3D[4];
                    Array.Copy(ExtLinePoints1, 0, cc, 0, 2);
                    Array.Copy(ExtLinePoints2, 0, cc, 2, 2);
                    render.DrawLines(cc);
                }
                else
                {
                    if (dimStyleData.ExtLine1)
                        render.DrawLine(ExtLinePoints1, false);
                    if (dimStyleData.ExtLine2)
                        render.DrawLine(ExtLinePoints2, false);
                }
                if (extLineWeight != 0)
                    render.SetLineWidth(1);

                if (isUpdating)
                {
                    if (dimStyleData.DimLineColor.ByColor == ByType.ByBlock)
                        render.Set2DColor(LineColor._colorOgl);
                    else
                        render.Set2DColor(dimStyleData.DimLineColor._colorOgl);

                    DrawDimensionLines(render, false);
                }
                if (dimStyleData.TextFrame)
                    render.DrawLineLoop(TextFramePoints);

                if (ShowLeader)
                    render.DrawLine(LeaderPoints, false);
            }
        }
        #endregion

        #region DrawDimLines
        /// <summary>
        /// Plain dimension-line drawing: each shown half is drawn and its arrow insert is hidden.
        /// hideDimLines and the line weight are not consulted here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DrawDimLines(IRenderer render, bool selected)
        {
            if(DimLine1)
            {
                render.DrawLine(DimLinePoints1, false);
                arrowBlocks[0].HideInsert(render);
            }

            if(DimLine2)
            {
                render.DrawLine(DimLinePoints2, false);
                arrowBlocks[1].HideInsert(render);
            }
        }
        #endregion

        #region DrawDimensionLines
        /// <summary>
        /// Full dimension-line drawing with weight and arrows. DimLineForce adds the whole V3–V4
        /// line even while hideDimLines is set, and the weight is put back to 1 at the end.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DrawDimensionLines(IRenderer render, bool selected)
        {
            if (dimLineWeight != 0)
                render.SetLineWidth(dimLineWeight);
            if (DimLineForce)
                render.DrawALine(VertexList[3], VertexList[4]);
            if (!hideDimLines)
            {
                // Both halves go in a single DrawLines call as two point pairs when both are
                // shown.
                if (DimLine1 && DimLine2)
                {
                    Point3D[] points = new Point3D[4];
                    Array.Copy(DimLinePoints1, 0, points, 0, 2);
                    Array.Copy(DimLinePoints2, 0, points, 2, 2);
                    render.DrawLines(points);
                }
                else
                {
                    if (DimLine1)
                        render.DrawLine(DimLinePoints1, false);
                    if (DimLine2)
                        render.DrawLine(DimLinePoints2, false);
                }
                if (DimLine1)
                    arrowBlocks[0].DrawInsert(render, selected);
                if (DimLine2)
                    arrowBlocks[1].DrawInsert(render, selected);
            }
            if (dimLineWeight != 0)
                render.SetLineWidth(1);
        }
        #endregion

        #region UpdateVertex
        /// <summary>
        /// Moves a vertex to a screen position. When the screen point cannot be converted, the OCS
        /// and every other vertex are translated by the offset GetOcsOffset gives for the dragged
        /// vertex, and the dragged vertex itself stays put. Otherwise aligned and rotated
        /// dimensions are handled separately, and vertices 3 and 4 are re-derived so they stay on
        /// the extension directions.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void UpdateVertex(int vertexNum, Point2D pt1)
        {
            bool isPt = false;
            Point3D aa = ScreenToWorld(new Point2D(pt1.X, pt1.Y), ref isPt);
            if (!isPt)
            {
                Point3D vect = GetOcsOffset(VertexList[vertexNum]);
                for (int ind = 0; ind < 4; ind++)
                {
                    ocsPoints[ind].X += vect.X;
                    ocsPoints[ind].Y += vect.Y;
                    ocsPoints[ind].Z += vect.Z;
                }
                for (int ind = 0; ind < VertexList.Count; ind++)
                {
                    if (ind != vertexNum)
                    {
                        VertexList[ind] += vect;
                    }
                }
                return;
            }
            // Aligned: vertices 3 and 4 become the definition points moved by the plane offset
            // that reaches vertex 2, so the dimension line passes through the text anchor.
            if (this.DimensionType == DimType.aligned)
            {
                VertexList[vertexNum] = aa;
                Point3D vtt = new Point3D(VertexList[0]),
                    vb1 = new Point3D(VertexList[1]),
                    vb2 = new Point3D(VertexList[2]);
                Point3D vvb1 = sdMath.Vector(vb2, vtt),
                    vvb2 = sdMath.Vector(vb1, vtt);
                // The cross product of the two edge vectors gives a point off the plane of
                // vertices 0, 1 and 2, which PlaneScaledNormal needs as a third plane point.
                Point3D vc1 = sdMath.CrossProduct(vvb1, vvb2);
                Point3D pp1 = new Point3D(0, 0, 0);
                pp1.X = vc1.X + vtt.X;
                pp1.Y = vc1.Y + vtt.Y;
                pp1.Z = vc1.Z + vtt.Z;
                Point3D vv1 = sdMath.PlaneScaledNormal(new Point3D[] { new Point3D(pp1), new Point3D(vtt), new Point3D(vb1) }, vb2);
                VertexList[3] = vtt;
                VertexList[3] += vv1;
                VertexList[4] = vb1;
                VertexList[4] += vv1;
            }
            else if (vertexNum == 3 || vertexNum == 4)
            {
                // Rotated: a dragged end is projected onto both extension-line directions, so the
                // two ends move together.
                Line3D line1 = new Line3D(VertexList[0], VertexList[3]);
                Point3D ppp1 = line1.MapPointToLine(aa); VertexList[3] = ppp1;
                Line3D line2 = new Line3D(VertexList[1], VertexList[4]);
                ppp1 = line2.MapPointToLine(aa); VertexList[4] = ppp1;
            }
            else
            {
                VertexList[vertexNum] = aa;
                Point3D[] bound;
                // Dragging the anchor moves the OCS by the new point minus OCS point 3, then
                // projects vertices 0 and 1 onto the new plane to get 3 and 4.
                if (vertexNum == 2)
                {
                    Point3D vtemp = aa - ocsPoints[3];
                    for (int ind = 0; ind < 4; ind++)
                    {
                        ocsPoints[ind].X += vtemp.X; ocsPoints[ind].Y += vtemp.Y; ocsPoints[ind].Z += vtemp.Z;
                    }
                    bound = GetPlanePointsXZ();
                    Point3D pp = sdMath.ProjectPointOntoPlane(bound, VertexList[0]); VertexList[3] = pp;
                    pp = sdMath.ProjectPointOntoPlane(bound, VertexList[1]); VertexList[4] = pp;
                }
                else if (vertexNum == 0)
                {
                    // Moving either measured point re-projects both ends, so the dimension line
                    // stays in the plane returned by GetPlanePointsXZ.
                    bound = GetPlanePointsXZ();
                    Point3D pp = sdMath.ProjectPointOntoPlane(bound, VertexList[0]); VertexList[3] = pp;
                    pp = sdMath.ProjectPointOntoPlane(bound, VertexList[1]); VertexList[4] = pp;
                }
                else if (vertexNum == 1)
                {
                    bound = GetPlanePointsXZ();
                    Point3D pp = sdMath.ProjectPointOntoPlane(bound, VertexList[0]); VertexList[3] = pp;
                    pp = sdMath.ProjectPointOntoPlane(bound, VertexList[1]); VertexList[4] = pp;
                }
            }
        }
        #endregion

        #region MoveVertexWindow
        /// <summary>
        /// Vertices 3 and 4 cannot be dragged on a complete dimension; other vertices go through
        /// UpdateVertex and a rebuild. A partial dimension moves the vertex by the world distance
        /// between the two screen points.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void MoveVertexWindow(int vertexNum, Point2D pt0, Point2D pt1)
        {
            Point3D pt111 = document.GetMapPoint(new Point2D(pt0.X, pt0.Y));
            Point3D pt222 = document.GetMapPoint(new Point2D(pt1.X, pt1.Y));
            Point3D vectt = pt222 - pt111;
            if (VertexList.Count >= 5)
            {
                if (vertexNum == 3 || vertexNum == 4)
                    return;
                UpdateVertex(vertexNum, pt1);
                RegenAll();
            }
            else
                VertexList[vertexNum] += vectt;
        }
        #endregion

        #region SetWorldVertex
        /// <summary>
        /// Sets a vertex from a world point. The point is first brought into the plane of OCS
        /// points 0, 3 and 1 by subtracting the offset PlaneScaledNormal returns, and the resulting
        /// shift goes through OffsetVertex. For example, if that offset is (0,0,3) for (5,1,3), the
        /// target becomes (5,1,0).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SetWorldVertex(int vertexNum, Point3D point)
        {
            Point3D vv1 = VertexList[vertexNum];
            Point3D vv2 = new Point3D(0, 0, 0);
            Point3D P2 = ocsPoints[0],
                P3 = ocsPoints[1],
                P1 = ocsPoints[3];
            Point3D planeOffset = sdMath.PlaneScaledNormal(new Point3D[] { new Point3D(P2), new Point3D(P1), new Point3D(P3) }, point);
            vv2.X = point.X - planeOffset.X;
            vv2.Y = point.Y - planeOffset.Y;
            vv2.Z = point.Z - planeOffset.Z;

            Point3D offset = new Point3D(0, 0, 0);
            offset.X = vv2.X - vv1.X;
            offset.Y = vv2.Y - vv1.Y;
            offset.Z = vv2.Z - vv1.Z;
            OffsetVertex(vertexNum, offset);

            // The anchor is recentred on the V3–V4 midpoint and the OCS shifted to it, as RegenAll
            // does, but nothing else is rebuilt here.
            if (VertexList.Count >= 5)
            {
                VertexList[2] = VertexList[3].midPoint(VertexList[4]);
                Point3D cntShift = VertexList[2] - ocsPoints[0];
                for (int ind = 0; ind < 4; ind++)
                {
                    ocsPoints[ind].X += cntShift.X;
                    ocsPoints[ind].Y += cntShift.Y;
                    ocsPoints[ind].Z += cntShift.Z;
                }
            }
        }
        #endregion

        #region Serialize
        /// <summary>
        /// Writes a tag string and version 3, then the base data, the text, the dimension type as
        /// Int16, the style, the override and both arrow block names. DeserializeV3 reads these
        /// parts back in this order after the version.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Serialize(BinaryWriter writer)
        {
            //version 3
            writer.Write(StringTable.GetString2(19352));
            int version = 3;
            writer.Write(version);
            base.Serialize(writer);

            textObject.Serialize(writer);
            writer.Write((Int16)DimensionType);
            dimStyleData.Serialize(writer);
            writer.Write(TextOverride);
            writer.Write(arrowBlocks[0].BlockName);
            writer.Write(arrowBlocks[1].BlockName);
        }
        #endregion

        #region Deserialize
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Deserialize(BinaryReader reader)
        {
            // The version is the first value read here. Each known version has its own reader, and
            // any other value throws with a message from the string table.
            int version = reader.ReadInt32();
            switch (version)
            {
                case 1:
                    DeserializeV1(reader);
                    break;
                case 2:
                    DeserializeV2(reader);
                    break;
                case 3:
                    DeserializeV3(reader);
                    break;
                default:
                    throw new Exception(StringTable.GetString2(16));
            }

            // Rebuilds cached geometry after any version; for version 3 this is the second
            // rebuild, since DeserializeV3 also calls RegenAll.
            RegenAll();
        }
        #endregion

        #region DeserializeV1
        /// <summary>
        /// Reads the base data, then one string that is discarded, then a new text object bound to
        /// this document, and finally the dimension kind.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void DeserializeV1(BinaryReader reader)
        {
            base.Deserialize(reader);
            reader.ReadString();
            textObject = new sdMText(document);
            textObject.document = document;
            textObject.Deserialize(reader);
            dimKind = (DimType)reader.ReadInt16();
        }
        #endregion

        #region DeserializeV2
        /// <summary>
        /// Version 2 carries nothing beyond version 1.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void DeserializeV2(BinaryReader reader)
        {
            DeserializeV1(reader);
        }
        #endregion

        #region DeserializeV3
        /// <summary>
        /// Reads the version 1 fields, then a new style, the override and the two arrow block
        /// names. TextFill is copied from the text that was just read.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void DeserializeV3(BinaryReader reader)
        {
            DeserializeV2(reader);
            dimStyleData = new sdDimStyle(document);
            dimStyleData.Deserialize(reader);
            TextFill = Text.Fill;
            TextOverride = reader.ReadString();
            string bb1 = reader.ReadString();
            string bb2 = reader.ReadString();
            arrowBlocks[0].BlockName = bb1;
            arrowBlocks[1].BlockName = bb2;
            // If an arrow's BlockName reads back as null after assignment, the arrow and its
            // stored name are added to sdDrawArea.PendingLinks.
            if (arrowBlocks[0].BlockName == null)
                sdDrawArea.PendingLinks.Add(arrowBlocks[0], bb1);
            if (arrowBlocks[1].BlockName == null)
                sdDrawArea.PendingLinks.Add(arrowBlocks[1], bb2);
            RegenAll();
        }
        #endregion  

        #region Regen 
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Regen()
        {
            RegenAll();
        }
        #endregion

        #region SetWindowVertex
        /// <summary>
        /// Moves a vertex from a screen point. A complete dimension goes through UpdateVertex and a
        /// rebuild; a partial one maps the point to the world and uses SetWorldVertex. The anchor
        /// and OCS are then recentred once more.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SetWindowVertex(int vertexNum, Point2D pt1)
        {
            if (VertexList.Count >= 5)
            {
                UpdateVertex(vertexNum, pt1);
                RegenAll();
            }
            else
            {
                Point3D aa = document.GetMapPoint(new Point2D(pt1.X, pt1.Y));
                SetWorldVertex(vertexNum, aa);
            }
            if (VertexList.Count >= 5)
            {
                VertexList[2] = VertexList[3].midPoint(VertexList[4]);
                Point3D cntShift = VertexList[2] - ocsPoints[0];
                for (int ind = 0; ind < 4; ind++)
                {
                    ocsPoints[ind].X += cntShift.X;
                    ocsPoints[ind].Y += cntShift.Y;
                    ocsPoints[ind].Z += cntShift.Z;
                }
            }
        }
        #endregion

        #region EndCopyMotion
        /// <summary>
        /// Finishes a vertex drag. The target comes from object snap first, then polar tracking,
        /// else the last screen point. The move is recorded for undo when asked, the edit copies
        /// are disposed, the document's object list is cleared and the dimension is rebuilt.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void EndCopyMotion(bool undo)
        {
            if (editEntities == null)
                return;
            Point3D aa1 = VertexList[motionState.Index];
            // The snap is used only when object snap is on and its type is not none; it takes
            // priority over polar tracking.
            if (document.ObjectSnap && document.Osnap.SnapType != OSnapType.none)
            {
                aa1 = document.Osnap.WorldPoint;
                SetWorldVertex(motionState.Index, document.Osnap.WorldPoint);
            }
            else if (document.Polar.PolarStatus)
            {
                aa1 = document.Polar.LastPoint;
                SetWorldVertex(motionState.Index, aa1);
            }
            else
                SetWindowVertex(motionState.Index, motionState.ScreenPoint);
            if (undo)
                document.MoveObject(this, aa1, motionState.Index);
            motionState.ScreenPoint.X = 10000;
            if (editEntities != null)
            {
                sdDimRotated fdma = null;
                for (int ind = 0; ind < editEntities.Count; ind++)
                    if (editEntities[ind] is sdDimRotated)
                    {
                        fdma = editEntities[ind] as sdDimRotated;
                        break;
                    }
                // For aligned dimensions, the anchor is taken from the first dimension among the
                // edit copies, so the dimension line keeps its dragged position.
                if (DimensionType == DimType.aligned && motionState.Index != 2)
                    SetWorldVertex(2, fdma.VertexList[2]);
                // Each edit copy is disposed before the list is cleared and dropped, so none
                // remain after the drag.
                for (int ind = 0; ind < editEntities.Count; ind++)
                    editEntities[ind].Dispose(true);
                editEntities.Clear();
                editEntities = null;
            }
            motionState = null;
            if (editVertexIndices != null)
            {
                editVertexIndices.Clear();
                editVertexIndices = null;
            }
            document.Objects.Clear();
            RegenAll();
        }
        #endregion

        #region UpdateVertexVirtual
        /// <summary>
        /// Offsets a vertex and rebuilds. Vertices 3 and 4 are ignored on a complete dimension. The
        /// aligned case re-derives both ends from the plane through the OCS axis, while the rotated
        /// case moves only the end matching a moved measured point.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void UpdateVertexVirtual(int vertexNum, Point3D vec)
        {
            if (VertexList.Count >= 5)
            {
                if (vertexNum == 3 || vertexNum == 4)
                    return;
                if (this.DimensionType == DimType.aligned)
                {
                    VertexList[vertexNum] += vec;
                    Point3D vtt = new Point3D(VertexList[0]), vb1 = new Point3D(VertexList[1]),
                        vb2 = new Point3D(VertexList[2]);
                    // Unlike UpdateVertex, the third plane point here comes from the OCS axis
                    // vector added to vertex 0, not from a cross product.
                    Point3D vect = sdMath.Vector(ocsPoints[2], ocsPoints[3]);
                    Point3D vc1 = new Point3D(0, 0, 0);
                    vc1.X = vect.X + vtt.X;
                    vc1.Y = vect.Y + vtt.Y;
                    vc1.Z = vect.Z + vtt.Z;

                    Point3D vv1 = sdMath.PlaneScaledNormal(new Point3D[] { new Point3D(vc1), new Point3D(vtt), new Point3D(vb1) }, vb2);

                    VertexList[3] = vtt;
                    VertexList[3] += vv1;
                    VertexList[4] = vb1;
                    VertexList[4] += vv1;
                }
                else
                {
                    VertexList[vertexNum] += vec;
                    if (vertexNum == 2)
                    {
                        for (int ind = 0; ind < 4; ind++)
                        {
                            ocsPoints[ind].X += vec.X; ocsPoints[ind].Y += vec.Y; ocsPoints[ind].Z += vec.Z;
                        }
                        Point3D[] bound = GetPlanePointsXZ();
                        Point3D pp = sdMath.ProjectPointOntoPlane(bound, VertexList[0]); VertexList[3] = pp;
                        pp = sdMath.ProjectPointOntoPlane(bound, VertexList[1]); VertexList[4] = pp;
                    }
                    else if (vertexNum == 0)
                    {
                        Point3D[] bound = GetPlanePointsXZ();
                        Point3D pp = sdMath.ProjectPointOntoPlane(bound, VertexList[0]); VertexList[3] = pp;
                    }
                    else if (vertexNum == 1)
                    {
                        Point3D[] bound = GetPlanePointsXZ();
                        Point3D pp = sdMath.ProjectPointOntoPlane(bound, VertexList[1]); VertexList[4] = pp;
                    }
                }

                RegenAll();
            }
            else
                VertexList[vertexNum] += vec;
        }
        #endregion

        #region OffsetVertex
        /// <summary>
        /// Offsets a vertex without rebuilding. The aligned case re-derives 3 and 4 from the plane,
        /// dragging 3 or 4 on a rotated dimension projects the moved point onto both extension
        /// directions, and other vertices re-project both ends onto the plane.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void OffsetVertex(int vertexNum, Point3D vec)
        {

            if (VertexList.Count >= 5)
            {
                if (this.DimensionType == DimType.aligned)
                {
                    VertexList[vertexNum] += vec;
                    Point3D vtt = new Point3D(VertexList[0]), vb1 = new Point3D(VertexList[1]),
                        vb2 = new Point3D(VertexList[2]);
                    Point3D vect = sdMath.Vector(ocsPoints[2], ocsPoints[3]);
                    Point3D vc1 = new Point3D(0, 0, 0);
                    vc1.X = vect.X + vtt.X;
                    vc1.Y = vect.Y + vtt.Y;
                    vc1.Z = vect.Z + vtt.Z;

                    Point3D vv1 = sdMath.PlaneScaledNormal(new Point3D[] { new Point3D(vc1), new Point3D(vtt), new Point3D(vb1) }, vb2);
                    // On a degenerate plane the offset vertex keeps its move, but 3 and 4 keep
                    // their old positions.
                    if (double.IsNaN(vv1.x))
                        return;
                    VertexList[3] = vtt;
                    VertexList[3] += vv1;
                    VertexList[4] = vb1;
                    VertexList[4] += vv1;
                }
                else if (vertexNum == 3 || vertexNum == 4)
                {
                    Point3D vectagg2 = VertexList[vertexNum] + vec;
                    Line3D line1 = new Line3D(VertexList[0], VertexList[3]);
                    Point3D ppp1 = line1.MapPointToLine(vectagg2); VertexList[3] = ppp1;
                    Line3D line2 = new Line3D(VertexList[1], VertexList[4]);
                    ppp1 = line2.MapPointToLine(vectagg2); VertexList[4] = ppp1;
                }
                else
                {
                    VertexList[vertexNum] += vec;
                    if (vertexNum == 2)
                    {
                        for (int ind = 0; ind < 4; ind++)
                        {
                            ocsPoints[ind].X += vec.X; ocsPoints[ind].Y += vec.Y; ocsPoints[ind].Z += vec.Z;
                        }
                        Point3D[] bound = GetPlanePointsXZ();
                        Point3D pp = sdMath.ProjectPointOntoPlane(bound, VertexList[0]); VertexList[3] = pp;
                        pp = sdMath.ProjectPointOntoPlane(bound, VertexList[1]); VertexList[4] = pp;
                    }
                    else if (vertexNum == 0)
                    {
                        Point3D[] bound = GetPlanePointsXZ();
                        Point3D pp = sdMath.ProjectPointOntoPlane(bound, VertexList[0]); VertexList[3] = pp;
                        pp = sdMath.ProjectPointOntoPlane(bound, VertexList[1]); VertexList[4] = pp;
                    }
                    else if (vertexNum == 1)
                    {
                        Point3D[] bound = GetPlanePointsXZ();
                        Point3D pp = sdMath.ProjectPointOntoPlane(bound, VertexList[0]); VertexList[3] = pp;
                        pp = sdMath.ProjectPointOntoPlane(bound, VertexList[1]); VertexList[4] = pp;
                    }
                }
            }
            else
                VertexList[vertexNum] += vec;
        }
        #endregion

        #region Clone
        /// <summary>
        /// Creates a new instance on the same document and lets CloneInto fill it from this one.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override sdBase Clone()
        {
            sdDimRotated copy = new sdDimRotated(document);
            CloneInto(copy);
            return copy;
        }
        #endregion

        #region Matrix stuff
        /// <summary>
        /// After the base transform, the OCS is rebuilt and OverallScale is adjusted to match the
        /// transform.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void ApplyMatrix(sdMatrix mat)
        {
            base.ApplyMatrix(mat);
            UpdateFromOcs();
        }
        #endregion

        #region UpdateFromOcs
        /// <summary>
        /// Resets the OCS axes and transforms them with the current OCS matrix. OverallScale is
        /// then multiplied by the y value MatrixColumnMagnitudes gives for the second matrix, so a
        /// value of 2 doubles arrows, gaps and text height at the next rebuild.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void UpdateFromOcs()
        {
            sdMatrix mat_new = GetOCSMatrix();
            sdMatrix matInv = GetOCSMatrix(false);
            Point3D pt = new Point3D(0, 0, 0);
            sdMath.MatrixColumnMagnitudes(matInv.mat, ref pt);
            ResetOcsAxes();
            mat_new.TransFormPts(ocsPoints);
            Point3D normal = ocsPoints[2] - ocsPoints[3];
            normal.Normalize();
            Point3D[] arr1 = new Point3D[2];
            arr1[0] = ocsPoints[0];
            arr1[1] = ocsPoints[3];
            sdMatrix tempMat;
            if (normal.x == 0 && normal.y == 0 && normal.z == 1)
                matInv.SetIdentity();
            else
            {
                tempMat = new sdMatrix();
                sdMath.GetOcsMatrix(normal, tempMat);
                matInv = tempMat.Inverse();
                matInv.TransFormPts(arr1);
            }
            OverallScale *= pt.y;
        }
        #endregion

        #region SetOCSAxis
        /// <summary>
        /// The vertices are transformed with the same matrix as the OCS before the rebuild, so the
        /// layout is derived from the moved points.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SetOCSAxis(sdMatrix mat)
        {
            base.SetOCSAxis(mat);
            sdMatrix.TransFormPts(VertexList._array, mat.mat);
            RegenAll();
        }
        #endregion

        #region Rotate stuff
        /// <summary>
        /// The base class rotates; the rebuild then lays the text and arrows out afresh for the new
        /// orientation.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Rotate(Point3D p1, Point3D p2, double angle)
        {
            base.Rotate(p1, p2, angle);
            RegenAll();
        }
        #endregion

        #region Move stuff
        /// <summary>
        /// Translation needs no rebuild: each cached line array, the frame, middlePoint and the
        /// text are shifted by the same vector before the base moves the vertices.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Move(Point3D t)
        {
            for (int ind = 0; ind < ExtLinePoints1.Length; ind++)
            {
                ExtLinePoints1[ind] += t;
            }
            for (int ind = 0; ind < ExtLinePoints2.Length; ind++)
            {
                ExtLinePoints2[ind] += t;
            }
            for (int ind = 0; ind < DimLinePoints1.Length; ind++)
            {
                DimLinePoints1[ind] += t;
            }
            for (int ind = 0; ind < DimLinePoints2.Length; ind++)
            {
                DimLinePoints2[ind] += t;
            }
            middlePoint += t;
            for (int ind = 0; ind < TextFramePoints.Length; ind++)
            {
                TextFramePoints[ind] += t;
            }
            Text.Move(t);
            base.Move(t);
        }
        #endregion

        #region Scale stuff
        /// <summary>
        /// After the base scaling, everything is rebuilt so lines, arrows and text follow the
        /// scaled vertices.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Scaling(double sx, double sy, double sz, Point3D center)
        {
            base.Scaling(sx, sy, sz, center);
            RegenAll();
        }
        #endregion

        #region Dxf over
        /// <summary>
        /// Writes the dimension to DXF as separate pieces: up to four LINE entities, the arrow
        /// blocks and the text, all in the dimension's DXF plane. Points are taken through the
        /// inverse DXF matrix and flattened to z = 0. Each piece gets the next id from the writer's
        /// counter, and the document's active layer is switched to this layer and restored
        /// afterward.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void ExportDxf(StreamWriter sw, DxfWriter dw)
        {
            string Activelayer = document.ActiveLayerStr;
            document.ActiveLayerStr = LayerName;
            sdLine aa = null;
            // An owned block means the cached arrays may be stale, so they are rebuilt before
            // export.
            if (ownsBlock) RegenAll();
            Point3D v = ocsPoints[2] - ocsPoints[3];
            v.Normalize();
            sdMatrix mat = new sdMatrix();
            sdMath.GetMatrixDxf(v, mat);
            sdMatrix invMat = mat.Inverse();
            Point3D[] qq = new Point3D[2];
            if (dimStyleData.ExtLine1)
            {
                qq[0] = ExtLinePoints1[0]; qq[1] = ExtLinePoints1[1];
                invMat.TransFormPts(qq);
                qq[0].z = 0; qq[1].z = 0;
                // Each line is a temporary entity written and then disposed, so nothing is added
                // to the drawing.
                aa = document.CreateLine(qq[0], qq[1]);
                aa.LineColor.RGBColor = dimStyleData.ExtLineColor.RGBColor;
                aa.LineColor.ByColor = dimStyleData.ExtLineColor.ByColor;
                aa.EntityId = dw.EntityIdCounter; dw.EntityIdCounter++;
                aa.WriteDxfBody(sw, dw);
                aa.Dispose();
            }
            if (dimStyleData.ExtLine2)
            {
                qq[0] = ExtLinePoints2[0]; qq[1] = ExtLinePoints2[1];
                invMat.TransFormPts(qq);
                qq[0].z = 0;
                qq[1].z = 0;
                aa = document.CreateLine(qq[0], qq[1]);
                aa.LineColor.RGBColor = dimStyleData.ExtLineColor.RGBColor;
                aa.LineColor.ByColor = dimStyleData.ExtLineColor.ByColor;
                aa.EntityId = dw.EntityIdCounter; dw.EntityIdCounter++;
                aa.WriteDxfBody(sw, dw);
                aa.Dispose();
            }
            if (dimStyleData.DimLine1)
            {
                qq[0] = DimLinePoints1[0]; qq[1] = DimLinePoints1[1];
                invMat.TransFormPts(qq);
                qq[0].z = 0;
                qq[1].z = 0;
                aa = document.CreateLine(qq[0], qq[1]);
                aa.LineColor.RGBColor = dimStyleData.DimLineColor.RGBColor;
                aa.LineColor.ByColor = dimStyleData.DimLineColor.ByColor;
                aa.EntityId = dw.EntityIdCounter; dw.EntityIdCounter++;
                aa.WriteDxfBody(sw, dw);
                aa.Dispose();

                // The arrow is moved into the DXF plane for writing and then moved back with the
                // forward matrix.
                arrowBlocks[0].ApplyTransform(invMat);
                arrowBlocks[0].ExportToStream(sw, dw);
                arrowBlocks[0].ApplyTransform(mat);
            }
            if (dimStyleData.DimLine2)
            {
                qq[0] = DimLinePoints2[0]; qq[1] = DimLinePoints2[1];
                invMat.TransFormPts(qq);
                qq[0].z = 0;
                qq[1].z = 0;
                aa = document.CreateLine(qq[0], qq[1]);
                aa.LineColor.RGBColor = dimStyleData.DimLineColor.RGBColor;
                aa.LineColor.ByColor = dimStyleData.DimLineColor.ByColor;
                aa.EntityId = dw.EntityIdCounter; dw.EntityIdCounter++;
                aa.WriteDxfBody(sw, dw);
                aa.Dispose();
                arrowBlocks[1].ApplyTransform(invMat);
                arrowBlocks[1].ExportToStream(sw, dw);
                arrowBlocks[1].ApplyTransform(mat);
            }
            //text position update...
            string tempTextStr = Text.LayerName;
            // tempColor holds the text's EntityId, which is restored after writing along with the
            // layer name.
            int tempColor = Text.EntityId;
            Point3D basePt = Text.VertexList[0];
            // The text is written in the DXF plane on the dimension's layer with a fresh id, then
            // transformed back.
            Text.ApplyMatrix(invMat);
            Text.VertexList._array[0].z = 0; Text.LayerName = LayerName;
            Text.EntityId = dw.EntityIdCounter; dw.EntityIdCounter++;
            Text.WriteDxfBody(sw, dw);
            //text position update...
            Text.EntityId = tempColor;
            Text.LayerName = tempTextStr;
            Text.ApplyMatrix(mat);
            // The anchor is set back to the value saved before the transforms.
            Text.VertexList[0] = basePt;
            document.ActiveLayerStr = Activelayer;
        }
        #endregion

        #region Dxf stuff
        /// <summary>
        /// Writes a DXF DIMENSION entity: type, handle, layer, color, optional block name, vertex 3
        /// as the definition point and vertex 2 in the DXF plane as the text point. These are
        /// followed by the type flags, override, normal, style name, measured points 0 and 1,
        /// rotation, and extended data holding the style settings.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void WriteDxfBody(StreamWriter sw, DxfWriter dw)
        {
            dw.WriteStringValue(0, StringTable.GetString2(12602));
            dw.WriteHandle(EntityId);
            // Subclass markers are written only when the writer reports a supported version.
            if (dw.IsSupportedVersion()) dw.WriteStringValue(100, StringTable.GetString2(12990));
            dw.WriteStringValue(8, LayerName);
            dw.WriteIntValue(62, DxfEntityReader.GetColorIndex(LineColor.RGBColor, Document));
            if (dw.IsSupportedVersion()) dw.WriteStringValue(100, StringTable.GetString2(19422));
            if (blockName != "")
                dw.WriteStringValue(2, blockName);
            Point3D v = ocsPoints[2] - ocsPoints[3];
            v.Normalize();
            Point3D[] pts = new Point3D[4];
            pts[0] = VertexList[0];
            pts[1] = VertexList[1];
            pts[2] = VertexList[2];
            pts[3] = VertexList[3];
            sdMatrix mat = new sdMatrix();
            sdMath.GetMatrixDxf(v, mat);
            sdMatrix invMat = mat.Inverse();
            dw.WriteDoubleValue(10, pts[3].X);
            dw.WriteDoubleValue(20, pts[3].Y);
            dw.WriteDoubleValue(30, pts[3].Z);
            invMat.TransFormPts(ref pts[2]);
            dw.WriteDoubleValue(11, pts[2].X);
            dw.WriteDoubleValue(21, pts[2].Y);
            dw.WriteDoubleValue(31, pts[2].Z);

            // Flag value: 32 when a block name is present, plus 1 when the kind is not Rotated.
            // For example, an aligned dimension with a block writes 33, and a rotated one without
            // a block writes 0.
            int val = 0;
            if (blockName != "")
                val += 32;
            if (dimKind == DimType.Rotated)
                dw.WriteIntValue(70, val);
            else
                dw.WriteIntValue(70, ++val);
            if (TextOverride != "")
                dw.WriteStringValue(1, TextOverride);

            // The extrusion normal is written only when it differs from (0,0,1).
            if (!v.Equal(new Point3D(0, 0, 1)))//normal?
            {
                dw.WriteDoubleValue(210, v.x);
                dw.WriteDoubleValue(220, v.y);
                dw.WriteDoubleValue(230, v.z);
            }
            dw.WriteStringValue(3, dimStyleData.Name);
            dw.WriteStringValue(100, StringTable.GetString2(20378));
            dw.WriteDoubleValue(13, pts[0].X);
            dw.WriteDoubleValue(23, pts[0].Y);
            dw.WriteDoubleValue(33, pts[0].Z);
            dw.WriteDoubleValue(14, pts[1].X);
            dw.WriteDoubleValue(24, pts[1].Y);
            dw.WriteDoubleValue(34, pts[1].Z);
            // The rotation angle is measured from OCS points 0 and 3 in the DXF plane and written
            // with invariant culture only when it is not zero.
            Point3D[] arr1 = new Point3D[2];
            arr1[0] = ocsPoints[0];
            arr1[1] = ocsPoints[3];
            invMat.TransFormPts(arr1);
            Point3D dir = arr1[0] - arr1[1];
            double angle = sdMath.FindAngle(dir);
            if (angle != 0)
            {
                sw.WriteLine(StringTable.GetString2(11276));
                sw.WriteLine(angle.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
            if (dimKind == DimType.Rotated && dw.IsSupportedVersion())
                dw.WriteStringValue(100, StringTable.GetString2(20328));
            dw.WriteStringValue(1001, StringTable.GetString2(14768));
            dw.WriteStringValue(1000, StringTable.GetString2(12758));
            dw.WriteStringValue(1002, StringTable.GetString2(11066));
            // Each setting in the extended data is a 1070 code number followed by its value.
            dw.WriteIntValue(1070, 75);
            // Extension and dimension line visibility is written inverted: 0 when the line is
            // shown and 1 when it is hidden.
            if (dimStyleData.ExtLine1)
                dw.WriteIntValue(1070, 0);
            else
                dw.WriteIntValue(1070, 1);
            dw.WriteIntValue(1070, 76);
            if (dimStyleData.ExtLine2)
                dw.WriteIntValue(1070, 0);
            else
                dw.WriteIntValue(1070, 1);
            dw.WriteIntValue(1070, 40);
            dw.WriteDoubleValue(1040, dimStyleData.OverallScaleValue);
            dw.WriteIntValue(1070, 41);
            dw.WriteDoubleValue(1040, dimStyleData.ArrowSize);
            dw.WriteIntValue(1070, 44);
            dw.WriteDoubleValue(1040, dimStyleData.ExtLineExt);
            dw.WriteIntValue(1070, 281);
            if (dimStyleData.DimLine1)
                dw.WriteIntValue(1070, 0);
            else
                dw.WriteIntValue(1070, 1);
            dw.WriteIntValue(1070, 282);
            if (dimStyleData.DimLine2)
                dw.WriteIntValue(1070, 0);
            else
                dw.WriteIntValue(1070, 1);
            dw.WriteIntValue(1070, 73);
            if (TextInsideAlign)
                dw.WriteDoubleValue(1070, 0);
            else
                dw.WriteDoubleValue(1070, 1);
            dw.WriteIntValue(1070, 74);
            if (TextOutsideAlign)
                dw.WriteDoubleValue(1070, 0);
            else
                dw.WriteDoubleValue(1070, 1);
            dw.WriteIntValue(1070, 77);
            if (dimStyleData.TextVerJustValue == DimTextVerJust.Above)
                dw.WriteIntValue(1070, 1);
            else
                dw.WriteIntValue(1070, 0);
            dw.WriteIntValue(1070, 140);
            dw.WriteDoubleValue(1040, TextHeight);
            dw.WriteIntValue(1070, 144);
            dw.WriteDoubleValue(1040, LinearScale);
            dw.WriteIntValue(1070, 147);
            dw.WriteDoubleValue(1040, DimGap);
            dw.WriteIntValue(1070, 172);
            if (DimLineForce)
                dw.WriteDoubleValue(1070, 1);
            else
                dw.WriteDoubleValue(1070, 0);
            dw.WriteIntValue(1070, 173);
            dw.WriteDoubleValue(1070, 1);
            dw.WriteIntValue(1070, 174);
            if (TextInside)
                dw.WriteDoubleValue(1070, 1);
            else
                dw.WriteDoubleValue(1070, 0);
            dw.WriteIntValue(1070, 175);
            if (DimLineInside)
                dw.WriteDoubleValue(1070, 1);
            else
                dw.WriteDoubleValue(1070, 0);
            dw.WriteIntValue(1070, 176);
            dw.WriteIntValue(1070, dw.ResolveColorIndex(DimLineColor, Document));
            dw.WriteIntValue(1070, 177);
            dw.WriteIntValue(1070, dw.ResolveColorIndex(ExtLineColor, Document));
            dw.WriteIntValue(1070, 178);
            dw.WriteIntValue(1070, dw.ResolveColorIndex(TextColor, Document));
            WriteArrowBlockHandles(dw);

            // The fit is mapped as TextAndArrows 0, Arrows 1, Text 2, and 3 for any other value.
            dw.WriteIntValue(1070, 287);
            if (DimFit == DimFitEnum.TextAndArrows)
                dw.WriteDoubleValue(1070, 0);
            else if (DimFit == DimFitEnum.Arrows)
                dw.WriteDoubleValue(1070, 1);
            else if (DimFit == DimFitEnum.Text)
                dw.WriteDoubleValue(1070, 2);
            else //BestFit
                dw.WriteDoubleValue(1070, 3);
            dw.WriteIntValue(1070, 277);
            dw.WriteIntValue(1070, (int)dimStyleData.DimUnit);
            dw.WriteStringValue(1002, StringTable.GetString2(10852));
        }
        #endregion

        #region Dispose
        /// <summary>
        /// Releases the arrow blocks, the style references, the text and the precision format,
        /// leaving each field null; any later call that reads them finds null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            arrowBlocks = null;
            if (dimStyleData != null)
                dimStyleData.ReleaseReferences();
            dimStyleData = null;
            if (textObject != null)
                textObject.Dispose(disposing);
            textObject = null;
            precisionFormat = null;
        }
        #endregion

        /// <summary>
        /// Runs once before the type is first used; LicenseManager.Validate throws if the license
        /// provider does not grant a license for this type.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static sdDimRotated()
        {
            LicenseManager.Validate(typeof(sdDimRotated));
        }
    }
}
