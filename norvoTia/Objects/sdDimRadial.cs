/*
 * Builds, draws, edits, saves and exports a radial dimension made of a center, points on a circle,
 * a measurement text and two dimension lines with arrowheads. RegenAll is the hub: it places the
 * circle points from the center, Radius and the leader point, records whether the leader point
 * lies inside the circle, then runs UpdateTextStyle, UpdateTextFrame and UpdateArrows in that
 * order, because each step reads what the previous one wrote, and finally recomputes bounds. The
 * drawing, culling and bounds methods only read the cached point arrays, or draw an owned block
 * instead. Editing methods move vertices and the four ocsPoints together and then regenerate;
 * persistence uses a versioned binary layout and two DXF writers.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;
using norvoTia.Constants;
using norvoTia.Interface;
using OffsetTools;
using FrustumCulling;
using CullingLines;
using Export;
using DxfImport;
using DrawState;
using norvoTia.SymbolTable;
using norvoTia.Main;
using norvoTia.Utility;
using norvoTia.Professional.Misc;
using norvoTia.External.Rendering;
using norvoTia.sdGeometry;
namespace norvoTia.Objects
{


	//Represents a radial dimension entity.
	[Serializable]
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    public class sdDimRadial : sdDimBase, IUnlitGeometry, IRegenAll
    {
        /// <summary>
        /// Shared by every instance and never reset here; the constructor and OnSelected both
        /// increment it, so it counts creations plus selections, not live entities.
        /// </summary>
        public static int Counter;
        // VERTEXLIST 0 - CENTERPOINT
        // VERTEXLIST 1 - END POINT1
        // VERTEXLIST 2 - END POINT2
        // VERTEXLIST 3 - LEADER START POINT

        // PRIVATE VARIABLES
        //Variables for current dimension's state
        private bool hideDimLines;
        /// <summary>
        /// Set by UpdateTextStyle when the text is moved past the end of the dimension line;
        /// UpdateArrows2 extends a line to reach it and RegenAll uses it to decide hideDimLines.
        /// </summary>
        private bool textPushedOut;
        private bool textAboveLine;
        private bool TextOutSide;
        private bool LeaderInside;
        /// <summary>
        /// Distance from the center at which RegenAll puts both circle points, once on each side of
        /// the center; defaults to 1 and is copied explicitly by Clone.
        /// </summary>
        internal double Radius;
        
        /// <summary>
        /// Two-point segments filled by UpdateArrows2, CalculateCrossPoints or
        /// CalculateRadialLeaderOut and then read by drawing, bounds, culling and DXF export; the
        /// constructor allocates two slots each and callers index [0] and [1] unchecked, so the
        /// size must stay 2.
        /// </summary>
        internal Point3D[] DimLine1Points;
        internal Point3D[] DimLine2Points;
        /// <summary>
        /// Four corners of the text box enlarged by DimGap, rebuilt by UpdateTextFrame;
        /// FindIntersection clips dimension lines against its edges and the frame is drawn when the
        /// style asks for one.
        /// </summary>
        internal Point3D[] TextFramePoints;
        /// <summary>
        /// Stays null until UpdateTextStyle or UpdateTextPlacement allocates it; it is drawn only
        /// while HasLeader is true.
        /// </summary>
        internal Point3D[] LeaderPoints;

        /// <summary>
        /// Cached text width written by UpdateTextWidth; the fit tests compare it against the
        /// center-to-point distance, so it is stale until UpdateTextWidth has run for the current
        /// text.
        /// </summary>
        private double TextWidth;

        /// <summary>
        /// Set true by UpdateTextStyle only when the text fits and the movement mode uses a leader;
        /// drawing adds LeaderPoints only then.
        /// </summary>
        internal bool HasLeader;
        //Distance from chord
        internal double ChordDistance;
        /// <summary>
        /// Set by RegenAll: true when the leader point VertexList[3] is no farther than Radius from
        /// the center, including exactly on the circle; it selects which way lines are clipped and
        /// arrows point.
        /// </summary>
        private bool RadInside;

        /// <summary>
        /// Alias for VertexList[0]; RegenAll builds every line from this point, so setting it moves
        /// the whole construction at the next regeneration.
        /// </summary>
        public Point3D CenterPoint
        {
            get { return VertexList[0]; }
            set { VertexList[0] = value; }
        }

        /// <summary>
        /// Line from the center to the first circle point; MoveVertexInPlace reads its length
        /// before a drag so the dragged point can be put back at the same distance.
        /// </summary>
        internal Line3D GetBaseLine()
        {
            return new Line3D(VertexList[0], VertexList[1]);
        }

        /// <summary>
        /// Public view of ChordDistance, the distance along the center line at which RegenAll
        /// places the leader point when it has to create or re-aim it.
        /// </summary>
        public double DistFromChord
        {
            get { return ChordDistance; }
            set { this.ChordDistance = value; }
        }

        /// <summary>
        /// Virtual so a derived dimension can supply a different leading string; UpdateTextStyle
        /// puts it in front of Prefix only when there is no TextOverride.
        /// </summary>
        internal virtual string GetMeasurementText()
        {
            return Resources.StringTable.GetString2(20372);
        }
        /// <summary>
        /// Read from the vertex positions rather than from the Radius field, so it reflects
        /// wherever VertexList[1] currently is, even before a regeneration.
        /// </summary>
        public override double Measurement
        {
            get { return sdMath.Distance(VertexList[0], VertexList[1]); }
        }

        /// <summary>
        /// After the base applies the style, the same three text settings the constructor makes are
        /// forced again, so a style cannot change them for this entity.
        /// </summary>
        public override void SetDimStyle(sdDimStyle ds)
        {
            base.SetDimStyle(ds);
            TextVerJust = DimTextVerJust.Center;
            TextOutsideAlign = false;
            TextInsideAlign = false;
        }

        //Constructor
        internal sdDimRadial(sdDrawArea d)
            : base(d)
        {
            TextOutSide = true;
            LeaderInside = true;
            Radius = 1;

            // Fixed sizes: two points per dimension line and four frame corners; later code
            // indexes them directly, so the arrays must never shrink.
            DimLine1Points = new Point3D[2];
            DimLine2Points = new Point3D[2];
            TextFramePoints = new Point3D[4];
            // Counts creations through the shared static field.
            Counter++;
            TextVerJust = DimTextVerJust.Center;
            TextOutsideAlign = false;
            TextInsideAlign = false;
        }

        /// <summary>
        /// Runs once before the type is first used; LicenseManager.Validate throws a
        /// LicenseException when no valid license is granted, so no instance can be created without
        /// one.
        /// </summary>
        static sdDimRadial()
        {
            LicenseManager.Validate(typeof(sdDimRadial));
        }

        //Calculate dimension entity properties
        // BoundingSphereRadius, maxBoundPoint, minBoundPoint

        internal override void UpdateBounds()
        {
            // An entity with no vertices keeps its previous bounds.
            if (VertexList.Count == 0)
                return;
            // Both corners start at vertex 0, which is a real point, so max is never below min;
            // that is why each axis can use else-if: a value above max cannot also be below min.
            Point3D[] _array = VertexList._array;
            maxBoundPoint.x = _array[0].x;
            maxBoundPoint.y = _array[0].y;
            maxBoundPoint.z = _array[0].z;
            minBoundPoint.x = _array[0].x;
            minBoundPoint.y = _array[0].y;
            minBoundPoint.z = _array[0].z;
            // Only enabled dimension lines contribute, together with their arrow insert boxes when
            // the insert exists; hidden lines do not enlarge the box.
            Point3DList pts = new Point3DList();
            if (DimLine1)
            {
                if (arrowBlocks[0].Insert != null)
                {
                    pts.Add(arrowBlocks[0].Insert.maxBoundPoint);
                    pts.Add(arrowBlocks[0].Insert.minBoundPoint);
                }
                pts.Add(DimLine1Points[0]);
                pts.Add(DimLine1Points[1]);
            }
            if (DimLine2)
            {
                if (arrowBlocks[1].Insert != null)
                {
                    pts.Add(arrowBlocks[1].Insert.maxBoundPoint);
                    pts.Add(arrowBlocks[1].Insert.minBoundPoint);
                }
                pts.Add(DimLine2Points[0]);
                pts.Add(DimLine2Points[1]);
            }
            for (int i = 0; i < pts.Count; i++)
            {
                if (maxBoundPoint.x < pts[i].x)
                    maxBoundPoint.x = pts[i].x;
                else
                    if (minBoundPoint.x > pts[i].x)
                        minBoundPoint.x = pts[i].x;
                if (maxBoundPoint.y < pts[i].y)
                    maxBoundPoint.y = pts[i].y;
                else
                    if (minBoundPoint.y > pts[i].y)
                        minBoundPoint.y = pts[i].y;
                if (maxBoundPoint.z < pts[i].z)
                    maxBoundPoint.z = pts[i].z;
                else
                    if (minBoundPoint.z > pts[i].z)
                        minBoundPoint.z = pts[i].z;
            }
            // Starts at 1 because vertex 0 already seeded both corners.
            for (int i = 1; i < VertexList.Count; i++)
            {
                if (maxBoundPoint.x < _array[i].x)
                    maxBoundPoint.x = _array[i].x;
                else if (minBoundPoint.x > _array[i].x)
                    minBoundPoint.x = _array[i].x;
                if (maxBoundPoint.y < _array[i].y)
                    maxBoundPoint.y = _array[i].y;
                else if (minBoundPoint.y > _array[i].y)
                    minBoundPoint.y = _array[i].y;
                if (maxBoundPoint.z < _array[i].z)
                    maxBoundPoint.z = _array[i].z;
                else if (minBoundPoint.z > _array[i].z)
                    minBoundPoint.z = _array[i].z;
            }
            // The text corners are included so a text pushed outside the circle still lies inside
            // the bounds used for culling and zooming.
            for (int i = 0; i < textObject.BoundingCorners.Length; i++)
            {
                if (maxBoundPoint.x < textObject.BoundingCorners[i].x)
                    maxBoundPoint.x = textObject.BoundingCorners[i].x;
                else if (minBoundPoint.x > textObject.BoundingCorners[i].x)
                    minBoundPoint.x = textObject.BoundingCorners[i].x;

                if (maxBoundPoint.y < textObject.BoundingCorners[i].y)
                    maxBoundPoint.y = textObject.BoundingCorners[i].y;
                else if (minBoundPoint.y > textObject.BoundingCorners[i].y)
                    minBoundPoint.y = textObject.BoundingCorners[i].y;

                if (maxBoundPoint.z < textObject.BoundingCorners[i].z)
                    maxBoundPoint.z = textObject.BoundingCorners[i].z;
                else if (minBoundPoint.z > textObject.BoundingCorners[i].z)
                    minBoundPoint.z = textObject.BoundingCorners[i].z;
            }
            // The sphere is centered on the box midpoint with half the diagonal as radius; max
            // (4,3,0) and min (0,0,0) give middle (2,1.5,0) and radius 2.5.
            middlePoint = maxBoundPoint.midPoint(minBoundPoint);
            BoundingSphereRadius = middlePoint.Distance(maxBoundPoint);
        }

        internal void ApplyRadiusScale(double a)
        {

        }

        /// <summary>
        /// Refreshes this entity's own box first, then only widens the caller's corners, so the
        /// caller must pass corners that are already seeded.
        /// </summary>
        internal override void ExpandBounds(ref Point3D max, ref Point3D mini)
        {
            UpdateBounds();
            Point3DList pts = new Point3DList();
            pts.Add(maxBoundPoint);
            pts.Add(minBoundPoint);
            for (int i = 0; i < pts.Count; i++)
            {
                if (max.x < pts[i].x)
                    max.x = pts[i].x;
                else if (mini.x > pts[i].x)
                    mini.x = pts[i].x;
                if (max.y < pts[i].y)
                    max.y = pts[i].y;
                else if (mini.y > pts[i].y)
                    mini.y = pts[i].y;
                if (max.z < pts[i].z)
                    max.z = pts[i].z;
                else if (mini.z > pts[i].z)
                    mini.z = pts[i].z;
            }
        }

        internal override void CollectEntities(List<sdBase> col)
        {
        }

        /// <summary>
        /// The entity itself goes to the wire list while each enabled arrow block is queued as an
        /// annotation, marked active only when the dimension is not hidden.
        /// </summary>
        internal override void ExportTo(DrawLists p)
        {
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

        internal override void OnSelected()
        {
            Counter++;
        }

        internal override void BuildWireLines(float[] wireLine, float[] colorLine, ref int count, ref int NumVert, sdMatrix mat)
        {

        }

        /// <summary>
        /// The color flag is not used; drawing goes through DrawDimension with the document's
        /// renderer.
        /// </summary>
        internal override void DrawColored(bool color)
        {
            IRenderer ren = document.Renderer;
            DrawDimension(ren);
        }
        internal override void BuildWireLines(float[] wireLine, float[] colorLine, ref int count, ref int NumVert)
        {

        }

        internal void AppendRenderLines(float[] wireLine, float[] colorLine, ref int count, ref int numVert, Point3D[] points)
        {

        }

        /// <summary>
        /// Works in window coordinates: the arrow blocks widen the range first, then both dimension
        /// segments and the four text corners are projected with GetWindowPointEx and compared,
        /// whatever the DimLine1 and DimLine2 flags are.
        /// </summary>
        internal override void ExpandBounds(ref Point3D max, ref Point3D min, IRenderer render)
        {
            arrowBlocks[0].UpdateBounds(ref max, ref min, render);
            arrowBlocks[1].UpdateBounds(ref max, ref min, render);

            Point3D[] tmp = new Point3D[8];


            tmp[0] = DimLine1Points[0];
            tmp[1] = DimLine1Points[1];

            tmp[2] = DimLine2Points[0];
            tmp[3] = DimLine2Points[1];

            tmp[4] = Text.BoundingCorners[0];
            tmp[5] = Text.BoundingCorners[1];
            tmp[6] = Text.BoundingCorners[2];
            tmp[7] = Text.BoundingCorners[3];

            for (int i = 0; i < tmp.Length; i++)
            {
                Point3D p = render.GetWindowPointEx(tmp[i]);
                if (max.x < p.x)
                    max.x = p.x;
                else if (min.x > p.x)
                    min.x = p.x;

                if (max.y < p.y)
                    max.y = p.y;
                else if (min.y > p.y)
                    min.y = p.y;

                if (max.z < p.z)
                    max.z = p.z;
                else if (min.z > p.z)
                    min.z = p.z;
            }
        }

        /// <summary>
        /// Uses the same eight points as CollectPointArray; each probe keeps the point with the
        /// smallest or largest frustum value, with n deciding left and right and n1 deciding top
        /// and bottom.
        /// </summary>
        internal override void FindExtremeVertices(BoundsProbe mostLeft, BoundsProbe mostRight, BoundsProbe mostTop, BoundsProbe mostBottom, sdFrustum frus)
        {
            Point3D [] tmp = new Point3D[8];


            tmp[0] = DimLine1Points[0];
            tmp[1] = DimLine1Points[1];

            tmp[2] = DimLine2Points[0];
            tmp[3] = DimLine2Points[1];

            tmp[4] = Text.BoundingCorners[0];
            tmp[5] = Text.BoundingCorners[1];
            tmp[6] = Text.BoundingCorners[2];
            tmp[7] = Text.BoundingCorners[3];
            double n = 0, n1 = 0;


            for (int i = 0; i < tmp.Length; i++)
            {
                Point3D p = tmp[i];
                // Fills n and n1 for the point; they are reset only through this call, so each
                // point's comparison uses its own values.
                frus.GetFrustumZoomValue(ref p, ref n, ref n1);
                if (n < mostLeft.Distance)
                {
                    mostLeft.Position = p;
                    mostLeft.Distance = n;
                }
                if (n > mostRight.Distance)
                {
                    mostRight.Position = p;
                    mostRight.Distance = n;
                }
                if (n1 < mostTop.Distance)
                {
                    mostTop.Position = p;
                    mostTop.Distance = n1;
                }
                if (n1 > mostBottom.Distance)
                {
                    mostBottom.Position = p;
                    mostBottom.Distance = n1;
                }

            }
        }

        /// <summary>
        /// Replaces the caller's array with a new eight-element one in a fixed order: first
        /// segment, second segment, then the four text corners.
        /// </summary>
        internal override void CollectPointArray(ref Point3D[] Allpts)
        {
            Allpts = new Point3D[8];

            Allpts[0] = DimLine1Points[0];
            Allpts[1] = DimLine1Points[1];

            Allpts[2] = DimLine2Points[0];
            Allpts[3] = DimLine2Points[1];

            Allpts[4] = Text.BoundingCorners[0];
            Allpts[5] = Text.BoundingCorners[1];
            Allpts[6] = Text.BoundingCorners[2];
            Allpts[7] = Text.BoundingCorners[3];
        }

        /// <summary>
        /// Only the vertices are measured, without text or arrows; as a side effect maxBoundPoint
        /// and minBoundPoint now hold transformed values, and TextLen is left untouched.
        /// </summary>
        internal override void GetTransformedBounds(ref Point3D middle, ref double boundSphere, ref double TextLen, sdMatrix mat)
        {
            if (VertexList.Count == 0)
                return;
            // Transforms a new list built from the vertices rather than VertexList itself, so the
            // entity's geometry is not changed by the matrix.
            Point3DList pl = new Point3DList(VertexList);
            mat.TransFormPts(pl, pl.Count);
            maxBoundPoint = pl[0];
            minBoundPoint = pl[0];
            Point3D[] _array = pl._array;
            int pointCount = pl.Count;
            for (int i = 1; i < pointCount; i++)
            {
                if (maxBoundPoint.x < _array[i].x)
                    maxBoundPoint.x = _array[i].x;
                else if (minBoundPoint.x > _array[i].x)
                    minBoundPoint.x = _array[i].x;
                if (maxBoundPoint.y < _array[i].y)
                    maxBoundPoint.y = _array[i].y;
                else if (minBoundPoint.y > _array[i].y)
                    minBoundPoint.y = _array[i].y;
                if (maxBoundPoint.z < _array[i].z)
                    maxBoundPoint.z = _array[i].z;
                else if (minBoundPoint.z > _array[i].z)
                    minBoundPoint.z = _array[i].z;
            }
            middle = maxBoundPoint.midPoint(minBoundPoint);
            boundSphere = middle.Distance(maxBoundPoint);
        }

        /// <summary>
        /// Frozen entities draw nothing. An owned, named block is drawn in place of the computed
        /// geometry; an owned block without a name triggers RegenAll, which clears ownsBlock and
        /// rebuilds the own geometry.
        /// </summary>
        internal override void RenderGeometry(IRenderer render)
        {
            if (Frozen)
                return;

            if (ownsBlock)
            {
                if (blockName != "")
                {
                    sdBlock inse = Document.Blocks.Find(blockName);
                    render.SetXORBackgroundColor(LineColor._colorOgl);
                    if (inse != null)
                    {
                        // The plane normal is the difference ocsPoints[2] minus ocsPoints[3],
                        // normalized; the matrix built from it orients the block the same way
                        // DrawDimension and DrawBody do.
                        Point3D vec = ocsPoints[2] - ocsPoints[3];
                        vec.Normalize();
                        sdMatrix ocs = new sdMatrix();
                        sdMath.GetMatrixDxf(vec, ocs);
                        // Push and pop surround the block so its orientation does not leak into
                        // later drawing.
                        render.PushMatrix();
                        render.MultMatrix44(ocs.mat);
                        inse.DrawColored(true);
                        render.PopMatrix();
                    }
                    return;
                }
                RegenAll();
            }
            // Dimension geometry is drawn only for the full four-vertex entity; the base call
            // below still runs in every case.
            if (VertexList.Count == 4)
            {
                if (IsVisibleIn(render) == false)
                    return;
                // When the whole entity is smaller on screen than the renderer limit, a single
                // point at the bounds center is drawn instead.
                if (BoundingSphereRadius < render.TooSmallLimit)
                    render.DrawSinglePoint(middlePoint);
                else
                {
                    // isUpdating is false when UpdateTextStyle met a degenerate normal or axis, in
                    // which case the text and dimension lines are skipped.
                    if (isUpdating)
                    {
                        Text.RenderGeometry(render);
                        render.SetXORBackgroundColor(dimStyleData.DimLineColor._colorOgl);
                        DrawDimLines(render, false);
                    }
                }
            }
            base.RenderGeometry(render);
        }

        /// <summary>
        /// Colored drawing picks each color from the entity's LineColor when the style color is
        /// ByBlock and from the style color otherwise; uncolored drawing only draws the line arrays
        /// and the text body.
        /// </summary>
        internal override void DrawWithBounds(IRenderer render, Boolean drawColor, double boundsphere, double textsize)
        {
            if (ownsBlock)
            {
                if (blockName != "")
                {
                    // The cast yields null when the name maps to something that is not an sdBlock,
                    // and then nothing is drawn before returning.
                    sdBlock inse = Document.Blocks.Blocks[blockName] as sdBlock;
                    if (inse != null)
                    {
                        if (drawColor == true)
                            render.Set2DColor(LineColor._colorOgl);
                        inse.DrawColored(drawColor);
                    }
                    return;
                }
                RegenAll();
            }

            if (drawColor)
            {
                if (dimStyleData.ExtLineColor.ByColor == ByType.ByBlock)
                    render.Set2DColor(LineColor._colorOgl);
                else
                    render.Set2DColor(dimStyleData.ExtLineColor._colorOgl);
                if (isUpdating)
                {
                    if (dimStyleData.TextColor.ByColor == ByType.ByBlock)
                        Text.DrawColored(false);
                    else
                    {
                        render.Set2DColor(Text.LineColor._colorOgl);
                        Text.DrawWithDetail(render, boundsphere, 1000, true);
                    }
                }
                if (dimStyleData.DimLineColor.ByColor == ByType.ByBlock)
                    render.Set2DColor(LineColor._colorOgl);
                else
                    render.Set2DColor(dimStyleData.DimLineColor._colorOgl);
                DrawDimLines(render, false);
            }
            else
            {
                if (isUpdating)
                {
                    DrawExtensionLines(render, false);
                    Text.DrawBody(render);
                }
            }
        }

        /// <summary>
        /// Overlay drawing uses XOR colors and reports its outcome in InteractionAttributes: pass
        /// for a normal draw, point when the entity collapsed to a single point.
        /// </summary>
        internal override void RenderOverlay(IRenderer render)
        {
            if (Frozen)
                return;
            if (ownsBlock)
            {
                if (blockName != "")
                {
                    sdBlock inse = Document.Blocks.Find(blockName);
                    render.SetXorColor(LineColor._colorOgl);
                    if (inse != null)
                        inse.DrawColored(true);
                    return;
                }
                RegenAll();
            }

            if (VertexList.Count == 4)
            {
                InteractionAttributes.DispStatus = DisplayStatus.pass;
                if (BoundingSphereRadius < render.TooSmallLimit)
                {
                    render.DrawSinglePoint(middlePoint);
                    InteractionAttributes.DispStatus = DisplayStatus.point;
                    return;
                }
                if (dimStyleData.ExtLineColor.ByColor == ByType.ByBlock)
                    render.SetXorColor(LineColor._colorOgl);
                else
                    render.SetXorColor(dimStyleData.ExtLineColor._colorOgl);
                // A nonzero extension line offset marks the center and the first circle point with
                // single points.
                if (ExtLineOffset != 0)
                {
                    render.DrawSinglePoint(VertexList[0]);
                    render.DrawSinglePoint(VertexList[1]);
                }
                if (extLineWeight != 0)
                    render.SetLineWidth(extLineWeight);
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
                    DrawDimLines(render, false);
                }

                // The frame and the leader are drawn after the text and lines, using the arrays
                // cached by the last regeneration.
                if (dimStyleData.TextFrame)
                    render.DrawLineLoop(TextFramePoints);
                if (HasLeader)
                    render.DrawLine(LeaderPoints, false);
            }
        }

        /// <summary>
        /// Starts from the text's own cull lines and adds one line item per consecutive point pair
        /// of each enabled dimension line, plus the edges of the arrow block listed next to it; the
        /// first line is listed with arrowBlocks[1] and the second with arrowBlocks[0].
        /// </summary>
        internal override FrustumCullShape CreateCullInfo()
        {
            FrustumCullShape txtBox = Text.CreateCullInfo();
            FrustumCullShape txtBox1 = new FrustumCullShape();
            txtBox1.Lines.AddRange(txtBox.Lines);

            if (DimLine1)
            {
                for (int i = 0; i < DimLine1Points.Length - 1; i++)
                    txtBox1.Lines.Add(new LineItem(DimLine1Points[i], DimLine1Points[i + 1]));
                arrowBlocks[1].ExportEdges(txtBox1);
            }
            if (DimLine2)
            {
                for (int i = 0; i < DimLine2Points.Length - 1; i++)
                    txtBox1.Lines.Add(new LineItem(DimLine2Points[i], DimLine2Points[i + 1]));
                arrowBlocks[0].ExportEdges(txtBox1);
            }
            return txtBox1;
        }

        /// <summary>
        /// Unlike the other draw paths, an owned block without a name does not regenerate here; it
        /// falls through to the cached geometry.
        /// </summary>
        internal override void DrawBody(IRenderer render)
        {
            if (Frozen)
                return;
            if (ownsBlock && blockName != "")
            {
                sdBlock inse = Document.Blocks.Blocks[blockName] as sdBlock;
                if (inse != null)
                {
                    Point3D vec = ocsPoints[2] - ocsPoints[3];
                    vec.Normalize();
                    sdMatrix ocs = new sdMatrix();
                    sdMath.GetMatrixDxf(vec, ocs);
                    render.PushMatrix();
                    render.MultMatrix44(ocs.mat);
                    inse.DrawColored(false);
                    render.PopMatrix();
                }
                return;
            }

            if (VertexList.Count == 4)
            {
                if (BoundingSphereRadius < render.TooSmallLimit)
                {
                    render.DrawSinglePoint(middlePoint);
                    return;
                }
                if (isUpdating == true)
                {
                    DrawExtensionLines(render, false);
                    // While a selection is being dragged only the lines are drawn and the text is
                    // skipped.
                    if (Document.Selections.IsInMotion)
                        return;
                    Text.DrawBody(render);
                }
            }
        }

        /// <summary>
        /// Wireframe path: draws the dimension lines and the text wireframe with no color changes.
        /// </summary>
        internal override void Draw(IRenderer render)
        {
            if (VertexList.Count == 4)
            {
                if (BoundingSphereRadius < render.TooSmallLimit)
                {
                    render.DrawSinglePoint(middlePoint);
                    return;
                }
                if (isUpdating)
                {
                    DrawDimLines(render, false);
                    Text.DrawWireframe();
                }
            }
        }

        /// <summary>
        /// Highlight, wireframe and shaded drawing all go through DrawDimension; highlight and
        /// shaded first skip entities not visible in the renderer.
        /// </summary>
        internal override void DrawHighlight(IRenderer render)
        {
            if (!IsVisibleIn(render))
                return;
            DrawDimension(render);
        }

        internal override void DrawWireframe()
        {
            IRenderer ren = document.Renderer;
            DrawDimension(ren);
        }

        internal override void RenderShaded(IRenderer render)
        {
            if (!IsVisibleIn(render))
                return;
            DrawDimension(render);
        }

        /// <summary>
        /// Both indices must address existing vertices; the two points are drawn as one segment.
        /// </summary>
        internal void DrawExtensionLine(int startIndex, int endIndex, IRenderer render)
        {
            Point3DList pts = new Point3DList();
            pts.Add(VertexList[startIndex]);
            pts.Add(VertexList[endIndex]);
            render.DrawLine(pts, false);
        }

        /// <summary>
        /// Needs at least five vertices, because VertexList[4] is read. Vertices are moved into the
        /// text's plane, the text is placed there, and everything is moved back, so the inverse and
        /// forward matrices must stay paired or the vertices end up displaced.
        /// </summary>
        internal void UpdateTextPlacement()
        {
            sdMatrix ocs = Text.GetOCSMatrix();
            sdMatrix ocsInv = ocs.Inverse();
            ocsInv.TransFormPts(VertexList._array);
            Line3D line = new Line3D(VertexList[3], VertexList[4]);
            // The text sits half the line length plus an eighth to the right and 1.5 rows of text
            // height plus gap, plus one more gap, above; a line length of 8 gives a step of 1 and
            // a shift of 5.
            double step = line.Length / 8;
            line.Move(new Point3D(line.Length / 2 + step, (Text.Height + DimGap) * 1.5 + DimGap, 0));
            Point3D textPos = line.GetPoint(0.5);
            Point3D mid = VertexList[3].midPoint(VertexList[4]);
            // The leader rises one text row from the segment midpoint over one step, then runs
            // horizontally for the frame width, so TextFramePoints must already be current.
            LeaderPoints = new Point3D[3];
            LeaderPoints[0] = mid;
            LeaderPoints[1] = new Point3D(mid.x + step, mid.y + (Text.Height + DimGap), 0);
            LeaderPoints[2] = new Point3D(mid.x + TextFramePoints[0].Distance(TextFramePoints[1]), mid.y + (Text.Height + DimGap), 0);
            ocs.TransFormPts(ref textPos);
            Text.SetWorldVertex(0, textPos);
            ocs.TransFormPts(VertexList._array);
            ocs.TransFormPts(LeaderPoints);
        }

        /// <summary>
        /// Rebuilds the frame first so it matches the current text, then measures width between the
        /// text's vertices 3 and 4.
        /// </summary>
        private void UpdateTextWidth()
        {
            UpdateTextFrame();
            TextWidth = Text.VertexList[3].Distance(Text.VertexList[4]);
        }

        //Calculate the height , width and position of the dimension text
        internal void UpdateTextStyle()
        {
            // Precision is refreshed before any text is formatted so FormatMeasurement uses the
            // current settings.
            UpdatePrecisionFormat();
            // A text style height of 0 means the dimension style's TextHeight scaled by
            // OverallScale is used; TextHeight 2.5 with OverallScale 10 gives 25, while a nonzero
            // style height is used unscaled.
            if (dimStyleData.GetTextStyle().Height == 0)
                Text.TextHeight = dimStyleData.TextHeight * OverallScale;
            else
                Text.TextHeight = dimStyleData.GetTextStyle().Height;
            // The text is rebuilt only when the width factor really changed, which avoids a
            // relayout on every regeneration.
            if (Text.WidthScale != dimStyleData.GetTextStyle().WidthFactor)
            {
                Text.WidthScale = dimStyleData.GetTextStyle().WidthFactor;
                Text.RebuildText();
            }
            // The text axis starts as world X and follows the direction between VertexList[1] and
            // VertexList[0] only for Above vertical or Align horizontal justification.
            Point3D AxisText = new Point3D(1, 0, 0);
            //Perpendicular vector to OCS
            Point3D p = new Point3D(0, 0, 0);
            Point3D p1 = new Point3D(0, 0, 0);
            p1 = sdMath.Vector(ocsPoints[2], ocsPoints[3]);
            Text.VertexList[0] = new Point3D(0, 0, 0);
            if (dimStyleData.TextVerJustValue == DimTextVerJust.Above)
            {
                AxisText = sdMath.Vector(VertexList[1], VertexList[0]);
            }
            else
            {
                if (dimStyleData.TextHorJustValue == DimTextHorJust.Align)
                    AxisText = sdMath.Vector(VertexList[1], VertexList[0]);
            }
            Point3D per = new Point3D(0, 0, 0);
            p1.Normalize();
            AxisText.Normalize();
            per.crossProd(p1, AxisText);
            per.Normalize();
            // Unless the axis is exactly world Y, it is flipped when its cross product with the
            // normal has a non-positive Y component; axes (1,0,0) and (-1,0,0) give cross products
            // of opposite sign, so exactly one is flipped and both end up pointing the same way,
            // keeping the text upright.
            if (!AxisText.Equal(new Point3D(0, 1, 0)))
            {
                p = new Point3D(0, 1, 0);
                Double result = sdMath.Dot(per, p);
                if (result <= 0)
                    AxisText = AxisText.InverseVec();
            }

            Double meas = Measurement;
            // A degenerate normal or axis comes out NaN; then isUpdating is set false and the
            // drawing methods skip the text and the dimension lines.
            if (!p1.IsNaN() && !AxisText.IsNaN())
            {
                Text.SetOcsOrigin(new Point3D(0, 0, 0));
                Point3D[] normView = Document.ActiveView.GetViewAxes();
                Point3D AxisX_text = AxisX;
                UpdateTextWidth();

                // This first fit test uses the width of the previous text string, since the new
                // string is only set further down; it only chooses the text axis.
                if (TextDoesNotFit() == false)
                {
                    // Writes into the style data: inside alignment is turned off for the two
                    // leader-style movement modes and on for the others, and a fitting text is
                    // laid along the view's X axis.
                    if (dimStyleData.TextMovementValue == TextMoveEnum.MoveTextAddLeader ||
                        dimStyleData.TextMovementValue == TextMoveEnum.KeepDimLineWithText)
                        dimStyleData.TextInsideAlign = false;
                    else
                        dimStyleData.TextInsideAlign = true;
                    AxisX_text = normView[0];
                }
                else
                {
                    if (TextOutsideAlign)
                    {
                        if (DimensionType == DimType.Rotated)
                            AxisX_text = AxisText;
                        else
                            AxisX_text = sdMath.Vector(VertexList[1], VertexList[0]);
                    }
                }
                // An axis pointing against the view's X axis is reversed so the text never reads
                // right to left on screen.
                Double dot = sdMath.Dot(normView[0], AxisX_text);
                if (dot < 0)
                    AxisX_text = AxisX_text.InverseVec();
                sdMatrix ocs = new sdMatrix();
                // The text is oriented by AxisZ and the chosen X axis and anchored at the leader
                // point VertexList[3].
                sdMath.GetMatrixAx(AxisZ, AxisX_text, ocs);
                Text.ApplyMatrix(ocs);
                Text.VertexList[0] = VertexList[3];
                // Without an override the text is the measurement string, Prefix, the formatted
                // value and Suffix; a measurement of 5 with LinearScale 2 is formatted as 10.
                if (TextOverride == "")
                {
                    Text.Text = GetMeasurementText() +
                        Prefix + FormatMeasurement(meas * LinearScale) +
                        Suffix;                   
                }
                else
                {
                    // With an override, the override is shown, but when its layout has a first
                    // segment, that segment's text is replaced by the formatted measurement.
                    Text.Text = TextOverride;
                    layerLink = Text.TextLayout.GetFirstSegment();
                    if (layerLink != null)
                    { 
                        layerLink.Text = FormatMeasurement(meas * LinearScale);
                        layerLink.TextObject.Text = layerLink.Text;
                    }
                }
                sdUnits units = new sdUnits();
                units.ParseArchitectural(Text.Text);
                // The text rectangle gets 10% of slack: a computed width of 20 gives 22.
                Text.RectWidth = Text.ComputeTextWidth() * 1.1;
                Text.UpdateGeometry();
                // The placement flags are cleared before the second fit test so nothing from an
                // earlier regeneration carries over.
                textAboveLine = false;
                textPushedOut = false;
                HasLeader = false;
                UpdateTextWidth();
                // This second test uses the width of the new string. When it still does not fit
                // inside the center-to-point distance, the text is moved according to the style's
                // movement mode.
                if (TextDoesNotFit())
                {
                    Boolean TextOutside = true;
                    // For Arrows and BestFit, a text not wider than that distance marks the local
                    // TextOutside false; it only changes the arrow spacing in the centered branch
                    // below.
                    if (DimFit == DimFitEnum.Arrows || DimFit == DimFitEnum.BestFit)
                    {
                        if (!TextWiderThanChord())
                            TextOutside = false;
                    }

                    // In the two leader-style movement modes the offset v is computed only for
                    // Above justification; otherwise it stays zero.
                    if (dimStyleData.TextMovementValue == TextMoveEnum.MoveTextAddLeader ||
                        dimStyleData.TextMovementValue == TextMoveEnum.KeepDimLineWithText)
                    {
                        Point3D v = new Point3D();
                        if (dimStyleData.TextVerJustValue == DimTextVerJust.Above)
                        {
                            // A line along the text's left edge is slid so it starts at the leader
                            // point, and t places the anchor a scaled gap plus half the edge up
                            // it: gap 0.5, scale 2, edge 4 and line length 8 give t = (1 + 2) / 8
                            // = 0.375.
                            Line3D line = new Line3D(Text.ocsPoints[3], Text.ocsPoints[1]);
                            Point3D cp = VertexList[3] - Text.ocsPoints[3];
                            line.Move(cp);

                            double lgh = Text.GetLeftEdgeLength();

                            Double t = ((DimGap * OverallScale) + (lgh / 2)) / line.Length;
                            v = (line.GetPoint(t) - Text.VertexList[0]);
                            textAboveLine = true;
                        }
                        // A text forced inside keeps its anchor at the leader point, only shifted
                        // by v.
                        if (TextInside)
                        {
                            Text.VertexList[0] += v;
                            Text.UpdateGeometry();
                        }
                        else
                        {
                            if (dimStyleData.TextVerJustValue == DimTextVerJust.Above)
                            {
                                // The text is pushed past the circle point: center distance plus
                                // arrow size times val times scale plus half the text height; with
                                // distance 10, arrow 0.25, val 2, scale 1 and height 2 the anchor
                                // lands at 11.5, parameter 1.15 along the line.
                                Double txtHeight = Text.BoundingCorners[0].Distance(Text.BoundingCorners[1]);
                                Line3D DimLine = new Line3D(VertexList[0], VertexList[1]);
                                Double val = 1;
                                if (IsArrowsOutside() || DimFit == DimFitEnum.Arrows || DimFit == DimFitEnum.TextAndArrows)
                                    val = 2;
                                Double HalfLenText = 0;
                                HalfLenText = (ArrowSize * val * OverallScale) + (txtHeight / 2) + DimLine.Length;
                                Point3D cent = DimLine.GetPoint(HalfLenText / DimLine.Length);
                                Text.VertexList[0] = cent + v;
                                Text.UpdateGeometry();
                                textPushedOut = true;
                            }
                            else
                            {
                                // Centered text is pushed out only for Text, TextAndArrows or
                                // BestFit, and without the v offset; for Arrows it stays where it
                                // is.
                                if (DimFit == DimFitEnum.Text || DimFit == DimFitEnum.TextAndArrows ||
                                        DimFit == DimFitEnum.BestFit)
                                {
                                    Double txtHeight = Text.BoundingCorners[0].Distance(Text.BoundingCorners[1]);
                                    Line3D DimLine = new Line3D(VertexList[0], VertexList[1]);
                                    Double val = 1;
                                    if (TextOutside == false || IsArrowsOutside() || DimFit == DimFitEnum.Arrows ||
                                        DimFit == DimFitEnum.TextAndArrows)
                                        val = 2;
                                    Double HalfLenText = 0;
                                    HalfLenText = (ArrowSize * val * OverallScale) + (txtHeight / 2) + DimLine.Length;
                                    Point3D cent = DimLine.GetPoint(HalfLenText / DimLine.Length);
                                    Text.VertexList[0] = cent;
                                    Text.UpdateGeometry();
                                    textPushedOut = true;
                                }
                            }
                        }
                    }
                    else
                    {
                        // The other movement modes always put the text above the line at the
                        // leader point, using the same left-edge offset as above.
                        Line3D line = new Line3D(Text.ocsPoints[3], Text.ocsPoints[1]);
                        Point3D cp = VertexList[3] - Text.ocsPoints[3];
                        line.Move(cp);
                        double lgh = Text.GetLeftEdgeLength();
                        Double t = ((DimGap * OverallScale) + (lgh / 2)) / line.Length;
                        Text.VertexList[0] = line.GetPoint(t);
                        Text.UpdateGeometry();
                        textAboveLine = true;
                    }
                }
                else
                {
                    // When the text fits, the leader-style modes add a short horizontal leader
                    // from the leader point and move the text aside by half its size plus that
                    // leader length.
                    Text.UpdateGeometry();
                    if (dimStyleData.TextMovementValue == TextMoveEnum.MoveTextAddLeader ||
                        dimStyleData.TextMovementValue == TextMoveEnum.KeepDimLineWithText)
                    {
                        HasLeader = true;
                        // The leader length is 0.2 drawing units scaled by OverallScale; with
                        // scale 1 and a corner distance of 4 the text moves by 2 + 0.2 = 2.2.
                        Double gcp = 0.2 * OverallScale;
                        LeaderPoints = new Point3D[2];
                        LeaderPoints[0] = VertexList[3];
                        Point3D v = sdMath.Vector(VertexList[1], VertexList[0]);
                        if (!RadInside)
                            v = v.InverseVec();
                        Double wid = Text.BoundingCorners[0].Distance(Text.BoundingCorners[1]) / 2;
                        // The side is chosen by the sign of the view X axis against the dimension
                        // direction, which is reversed when the leader point is outside the
                        // circle.
                        dot = sdMath.Dot(normView[0], v);
                        if (dot < 0)
                        {
                            Text.Move(new Point3D(wid + gcp, 0, 0));
                            LeaderPoints[1] = LeaderPoints[0] + new Point3D(gcp, 0, 0);
                        }
                        else
                        {
                            Text.Move(new Point3D(-(wid + gcp), 0, 0));
                            LeaderPoints[1] = LeaderPoints[0] - new Point3D(gcp, 0, 0);
                        }
                        Text.UpdateGeometry();
                    }
                    else
                        HasLeader = false;
                }
                // Marks the text and lines as valid for drawing; it is reset only when the axes
                // were degenerate.
                isUpdating = true;
            }
            else
                isUpdating = false;
        }
        //Calculate points for the dimension's arrows and dimension's 
        //lines from centerpoint to the two points on the circle. The 
        //positions of the lines and the arrows are calculated based on the 
        //position of the dimension text
        internal void UpdateArrows2()
        {
            // When the text does not fit, the lines and arrows are laid out around the pushed
            // text; when it fits, CalculateRadialLeaderOut is used instead.
            if (TextDoesNotFit())
            {
                Point3D normv = sdMath.Vector(Text.ocsPoints[2], Text.ocsPoints[3]);

                Point3D DimAxis = new Point3D(0, 0, 0);
                Point3D AA1 = new Point3D(0, 0, 0);

                // In this branch both arrowheads point toward the midpoint and the lines run
                // outward: the second past the circle point, the first back past the center.
                if (ArrowsDontFit() || DimFit == DimFitEnum.Arrows || DimFit == DimFitEnum.TextAndArrows || textPushedOut == false)
                {
                    Point3D midPoint = VertexList[0].midPoint(VertexList[1]);
                    DimAxis = sdMath.Vector(VertexList[0], midPoint);
                    AA1 = sdMath.Vector(VertexList[1], midPoint);

                    arrowBlocks[0].Configure(normv, DimAxis, VertexList[0], LineColor.RGBColor,
                        dimStyleData.ArrowSize * OverallScale);

                    arrowBlocks[1].Configure(normv, AA1, VertexList[1], LineColor.RGBColor,
                         dimStyleData.ArrowSize * OverallScale);

                    sdBox box = Text.GetBoundingBox();
                    Line3D DimLine = new Line3D(VertexList[0], VertexList[1]);
                    Double w = box.GetWidth();
                    // The extension uses ArrowSize without OverallScale: distance 10 and arrow 0.5
                    // give 11, parameter 1.1, and the first line ends at parameter -0.1; Above
                    // justification adds the text box width.
                    Double ArrowLen = ArrowSize * 2 + DimLine.Length;
                    if (dimStyleData.TextVerJustValue == DimTextVerJust.Above)
                        ArrowLen = ArrowLen + w;
                    Point3D dpt2 = DimLine.GetPoint((ArrowLen) / DimLine.Length);

                    DimLine2Points[0] = VertexList[1];
                    DimLine2Points[1] = dpt2;

                    Point3D dpt1 = DimLine.GetPoint(-((ArrowSize * 2) / DimLine.Length));
                    DimLine1Points[0] = VertexList[0];
                    DimLine1Points[1] = dpt1;
                }
                else
                {
                    // Arrows fit: each arrowhead points away from the midpoint and the first line
                    // runs from the center to the midpoint.
                    Point3D midPoint = VertexList[0].midPoint(VertexList[1]);
                    DimAxis = sdMath.Vector(midPoint, VertexList[0]);
                    AA1 = sdMath.Vector(midPoint, VertexList[1]);

                    arrowBlocks[0].Configure(normv, DimAxis, VertexList[0], LineColor.RGBColor,
                        dimStyleData.ArrowSize * OverallScale);

                    arrowBlocks[1].Configure(normv, AA1, VertexList[1], LineColor.RGBColor,
                        dimStyleData.ArrowSize * OverallScale);

                    DimLine1Points[0] = VertexList[0];
                    DimLine1Points[1] = midPoint;

                    // The second line is extended beyond the circle point only when the text was
                    // pushed out; otherwise it ends at the midpoint.
                    if (textPushedOut)
                    {
                        sdBox box = Text.GetBoundingBox();
                        Line3D DimLine = new Line3D(VertexList[0], VertexList[1]);
                        Double w = box.GetWidth();
                        Double ArrowLen = ArrowSize * 2 + DimLine.Length;
                        if (dimStyleData.TextVerJustValue == DimTextVerJust.Above)
                            ArrowLen = ArrowLen + w;
                        Point3D dpt2 = DimLine.GetPoint((ArrowLen) / DimLine.Length);
                        DimLine2Points[0] = midPoint;
                        DimLine2Points[1] = dpt2;
                    }
                    else
                    {
                        DimLine2Points[0] = VertexList[1];
                        DimLine2Points[1] = midPoint;
                    }

                }
            }
            else
                CalculateRadialLeaderOut();
        }

        //Calculate text box bounding polygon points in 3d space
        internal void UpdateTextFrame()
        {
            // The corners are taken into the text's own plane so the enlargement scales along the
            // text's own sides, then moved back with the forward matrix.
            sdMatrix mat = Text.GetOCSMatrix();
            sdMatrix boxMat = mat.Inverse();
            TextFramePoints = (Point3D[])Text.BoundingCorners.Clone();
            boxMat.TransFormPts(TextFramePoints);
            // The first side grows by DimGap in total and the other by twice DimGap, about the box
            // center: gap 1 with corner distances 10 and 4 gives factors 1.1 and 1.5.
            Double w1 = Math.Abs(DimGap);
            Double pos = Text.BoundingCorners[0].Distance(Text.BoundingCorners[1]);
            w1 = w1 / pos;
            Double lw = w1 + 1;
            Double p1 = Math.Abs(DimGap);
            pos = Text.BoundingCorners[0].Distance(Text.BoundingCorners[3]);
            p1 = p1 / (pos / 2);
            p1 = p1 + 1;
            sdMatrix orMat = new sdMatrix();
            orMat.SetIdentity();
            orMat.Scale(lw, p1, 1, TextFramePoints[0].midPoint(TextFramePoints[2]));
            orMat.TransFormPts(TextFramePoints);
            mat.TransFormPts(TextFramePoints);
        }

        //Check if the dimension entity is too small
        internal Boolean IsArrowsOutside()
        {
            // True only when the text does not fit and the arrows do not fit either.
            if (TextDoesNotFit())
            {
                if (ArrowsDontFit() == false)
                    return false;
                else
                    return true;
            }
            else
                return false;
        }

        /// <summary>
        /// The first line runs from the first circle point to the leader point, and arrowBlocks[0]
        /// sits on the circle point pointing along that line; the direction is reversed when the
        /// leader point is outside the circle and the text moves without a leader.
        /// </summary>
        private void CalculateCrossPoints()
        {
            DimLine1Points[0] = VertexList[1];
            DimLine1Points[1] = VertexList[3];
            Point3D normv = sdMath.Vector(Text.ocsPoints[2], Text.ocsPoints[3]);
            Point3D DimAxis = sdMath.Vector(DimLine1Points[1], DimLine1Points[0]);
            if (RadInside == false && TextMovement == TextMoveEnum.MoveTextNoLeader)
                DimAxis = sdMath.Vector(DimLine1Points[0], DimLine1Points[1]);
            arrowBlocks[0].Configure(normv, DimAxis, VertexList[1], LineColor.RGBColor, dimStyleData.ArrowSize * OverallScale);


            // Only when the text moves without a leader are the lines shortened to the text frame
            // and the second arrow set up; otherwise DimLine2Points keeps its earlier values.
            if (TextMovement == TextMoveEnum.MoveTextNoLeader)
            {
                Point3D ex_dimAxis = DimAxis.InverseVec();
                // Leader inside the circle: both the circle-point line and a second line from the
                // center are cut where they first meet the frame on the way to the leader point.
                if (RadInside)
                {
                    DimLine1Points[1] = FindIntersection(DimLine1Points[0], VertexList[3], true);
                    DimLine2Points[0] = VertexList[0];
                    DimLine2Points[1] = FindIntersection(DimLine2Points[0], VertexList[3], true);
                }
                else
                {
                    DimLine1Points[1] = FindIntersection(DimLine1Points[0], VertexList[0], true);
                    DimLine2Points[0] = VertexList[0];
                    DimLine2Points[1] = FindIntersection(DimLine2Points[0], VertexList[0], true);
                }
                // The second arrow sits on the second circle point with the reversed axis.
                arrowBlocks[1].Configure(normv, ex_dimAxis, VertexList[2], LineColor.RGBColor, dimStyleData.ArrowSize * OverallScale);
            }
        }

        /// <summary>
        /// Regeneration of this entity always goes through the cross-point layout.
        /// </summary>
        internal override void UpdateArrows()
        {
            CalculateCrossPoints();
        }

        //Calculate the arrows and dimension lines points 
        //when the begin of the leader outside of the circle
        private void CalculateRadialLeaderOut()
        {
            // Here the center used for the arrow directions is the midpoint of VertexList[0] and
            // VertexList[1], not CenterPoint; out1 lies DistFromChord along the center line.
            Point3D normv = sdMath.Vector(Text.ocsPoints[2], Text.ocsPoints[3]); //OCS NORMAL (without translation)
            Point3D DimAxis = new Point3D(0, 0, 0);
            Point3D AA1 = new Point3D(0, 0, 0);

            Point3D center = VertexList[0].midPoint(VertexList[1]);
            DimAxis = sdMath.Vector(center, VertexList[0]);
            AA1 = sdMath.Vector(center, VertexList[1]);

            Line3D DimLine = new Line3D(VertexList[0], VertexList[1]);
            Point3D out1 = DimLine.GetPointAbs(DistFromChord);

            // For Above text with inside alignment both lines meet at out1; otherwise each line is
            // cut at the text frame.
            if (dimStyleData.TextVerJustValue == DimTextVerJust.Above && dimStyleData.TextInsideAlign == true)
            {
                DimLine1Points[0] = VertexList[0];
                DimLine1Points[1] = out1;
                DimLine2Points[0] = VertexList[1];
                DimLine2Points[1] = out1;
            }
            else
            {
                DimLine1Points[0] = VertexList[0];
                DimLine1Points[1] = FindIntersection(VertexList[0], VertexList[2], true);
                DimLine2Points[0] = VertexList[1];
                DimLine2Points[1] = FindIntersection(VertexList[1], out1, true);
            }

            // Turns the first line off, so later drawing, bounds and culling skip DimLine1Points
            // and the arrow tied to it.
            DimLine1 = false;
            arrowBlocks[0].Configure(normv, DimAxis, VertexList[0], LineColor.RGBColor, dimStyleData.ArrowSize * OverallScale);
            arrowBlocks[1].Configure(normv, AA1, VertexList[1], LineColor.RGBColor, dimStyleData.ArrowSize * OverallScale);
        }

        //Check if arrows are able to fit in the circle area
        private Boolean ArrowsDontFit()
        {
            // The available space is the distance from the center to the first circle point.
            Double wid = VertexList[0].Distance(VertexList[1]);
            return IsTooNarrow(wid);
        }

        private Boolean IsTooNarrow(Double TextPos)
        {
            // Too narrow when two arrows plus two gaps, scaled, reach the width: arrow 0.18, gap
            // 0.09 and scale 1 give 0.54, so a distance of 0.5 is too narrow.
            if (((ArrowSize + Math.Abs(DimGap)) * 2 * OverallScale)
                >= TextPos)
                return true;
            return false;
        }

        /// <summary>
        /// Both tests compare the cached TextWidth with the center-to-point distance, so
        /// UpdateTextWidth must run first.
        /// </summary>
        private Boolean TextDoesNotFit()
        {
            Double TextWidth1 = TextWidth;
            Double TextPos = VertexList[0].Distance(VertexList[1]);
            // Above: too narrow for arrows, or a text at least as wide as the distance, counts as
            // not fitting.
            if (dimStyleData.TextVerJustValue == DimTextVerJust.Above)
            {
                if (IsTooNarrow(TextPos))
                    return true;
                if (TextWidth1 >= TextPos)
                    return true;
            }
            else
            {
                // Centered: text plus two scaled arrows must not exceed the distance; width 3,
                // arrow 0.5 and scale 1 need 4, so a distance of 3.5 fails, while exactly equal
                // still fits.
                Double space = ArrowSize * OverallScale * 2;
                if ((TextWidth1 + space) > TextPos)
                    return true;
            }
            return false;
        }

        private Boolean TextWiderThanChord()
        {
            // Always false when the style keeps the text inside; otherwise true only when the text
            // is strictly wider than the distance.
            if (dimStyleData.TextInside == true)
                return false;
            Double TextWidth1 = TextWidth;
            Double TextPos = VertexList[0].Distance(VertexList[1]);
            if (TextWidth1 > TextPos)
                return true;
            return false;
        }

        /// <summary>
        /// The default mode re-aims the circle points through the leader point.
        /// </summary>
        public void RegenAll()
        {
            RegenAll(3);
        }
        public void RegenAll(int th)
        {
            // Entities with fewer than four vertices are left untouched.
            if (VertexList.Count < 4)
                return;
            Line3D dimLine = null;
            // Mode 1 follows a dragged first circle point and mode 2 a dragged second one; the
            // circle points land on opposite sides of the center (arguments plus and minus Radius)
            // and the leader point is reset to DistFromChord along the same line.
            if (th == 1)
            {
                dimLine = new Line3D(CenterPoint, VertexList[1]);
                VertexList[1] = dimLine.GetPointAbs(Radius);
                VertexList[2] = dimLine.GetPointAbs(-Radius);
                Point3D out1 = dimLine.GetPointAbs(DistFromChord);
                VertexList[3] = out1;
            }
            else if (th == 2)
            {
                dimLine = new Line3D(CenterPoint, VertexList[2]);
                VertexList[1] = dimLine.GetPointAbs(-Radius);
                VertexList[2] = dimLine.GetPointAbs(Radius);
                Point3D out1 = dimLine.GetPointAbs(DistFromChord);
                VertexList[3] = out1;
            }
            else
            {
                Point3D ct = CenterPoint;
                // A leader point on the center would give a zero-length direction, so it is first
                // moved out along the line toward the first circle point.
                if (ct.Distance(VertexList[3]) < 1e-9)
                {
                    dimLine = new Line3D(CenterPoint, VertexList[1]);
                    Point3D out1 = dimLine.GetPointAbs(DistFromChord);
                    VertexList[3] = out1;
                }
                // Mode 3 keeps the leader point and lays both circle points along the line from
                // the center through it.
                dimLine = new Line3D(CenterPoint, VertexList[3]);
                VertexList[1] = dimLine.GetPointAbs(Radius);
                VertexList[2] = dimLine.GetPointAbs(-Radius);

            }
            if (VertexList[3].Distance(CenterPoint) > Radius)
                RadInside = false;
            else
                RadInside = true;
            // All four ocsPoints move by the same offset that brings ocsPoints[0] onto the second
            // circle point, so the OCS keeps its shape and only moves.
            Point3D cp1 = VertexList[2] - ocsPoints[0];
            for (Int32 i = 0; i < 4; i++)
            {
                ocsPoints[i].X = ocsPoints[i].X + cp1.X;
                ocsPoints[i].Y = ocsPoints[i].Y + cp1.Y;
                ocsPoints[i].Z = ocsPoints[i].Z + cp1.Z;
            }
            // Order matters: the style places the text, the frame is built around it, and the
            // arrows are clipped against that frame.
            UpdateTextStyle();
            UpdateTextFrame();
            UpdateArrows();
            // When arrows are suppressed, the lines are hidden if the text neither fits nor was
            // pushed out; when not suppressed, hideDimLines keeps its previous value.
            if (SuppressArrows == true)
            {
                if (textPushedOut == false && TextDoesNotFit())
                {
                    hideDimLines = true;
                }
                else
                {
                    hideDimLines = false;
                }
            }
            // Clearing ownsBlock makes later drawing use the computed geometry; bounds are taken
            // last because they read the new arrays.
            ownsBlock = false;
            needsRegen = false;
            UpdateBounds();
        }

        //Draw grip points for the entity (
        // if it's selected )
        internal override void DrawGrip(IRenderer render, float size)
        {
            // Three grips are drawn: center, first circle point and leader point; the second
            // circle point gets none, which matches SelectVertexNum skipping index 2.
            if (Frozen)
                return;
            Point3DList p1 = new Point3DList();
            p1.Add(VertexList[0]);
            p1.Add(VertexList[1]);
            p1.Add(VertexList[3]);
            render.DrawVertex(p1, size);
        }

        internal Point3D FindIntersection(Point3D a, Point3D b, Boolean NPOF)
        {
            Point3DList col = new Point3DList();
            Point3D bestpoint = new Point3D(0, 0, 0);
            for (int i = 0; i < Text.BoundingCorners.Length; i++)
            {
                // Each frame edge runs from corner i to corner (i + 1) mod 4; TextFramePoints is a
                // clone of the text's corners, so the two lengths match.
                Boolean inter = sdMath.LineSegmentIntersectionOrdered(a, b, TextFramePoints[i], TextFramePoints[((i + 1) % 4)], ref bestpoint);
                // With NPOF true only real hits are kept; with false every edge adds whatever
                // bestpoint holds after the call.
                if (NPOF == true)
                {
                    if (inter == true)
                        col.Add(bestpoint);
                }
                else
                    col.Add(bestpoint);
            }
            // The result is the kept point closest to a, or b itself when nothing was kept, so a
            // line stops at the frame edge nearest its start.
            Point3D bestpos = b;
            if (col.Count > 0)
            {
                Double dis = a.Distance(col[0]);
                Double mindis = dis;
                bestpos = col[0];
                for (int i = 1; i < col.Count; i++)
                {
                    dis = a.Distance(col[i]);
                    if (dis < mindis)
                    {
                        mindis = dis;
                        bestpos = col[i];
                    }
                }
            }
            return bestpos;
        }

        internal void DrawDimension(IRenderer render)
        {
            if (Frozen)
                return;
            // Same block handling as RenderGeometry, but with 2D colors: a named owned block
            // replaces the geometry and an unnamed one triggers regeneration.
            if (ownsBlock)
            {
                if (blockName != "")
                {
                    sdBlock inse = Document.Blocks.Find(blockName);
                    render.Set2DColor(LineColor._colorOgl);
                    if (inse != null)
                    {
                        Point3D vec = ocsPoints[2] - ocsPoints[3];
                        vec.Normalize();
                        sdMatrix m = new sdMatrix();
                        sdMath.GetMatrixDxf(vec, m);
                        render.PushMatrix();
                        render.MultMatrix44(m.mat);
                        inse.DrawColored(true);
                        render.PopMatrix();
                    }
                    return;
                }
                RegenAll();
            }

            if (VertexList.Count == 4)
            {
                InteractionAttributes.DispStatus = DisplayStatus.pass;
                if (BoundingSphereRadius < render.TooSmallLimit)
                {
                    render.DrawSinglePoint(middlePoint);
                    InteractionAttributes.DispStatus = DisplayStatus.point;
                }
                else
                {
                    // A ByBlock text color draws the text with the entity's line color; otherwise
                    // the text's own body is drawn.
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

                    // A nonzero extension line offset marks the center and the first circle point.
                    if (ExtLineOffset != 0)
                    {
                        render.DrawSinglePoint(VertexList[0]);
                        render.DrawSinglePoint(VertexList[1]);
                    }

                    if (extLineWeight != 0)
                        render.SetLineWidth(extLineWeight);
                    if (extLineWeight != 0)
                        render.SetLineWidth(1);
                    if (isUpdating == true)
                    {
                        if (dimStyleData.DimLineColor.ByColor == ByType.ByBlock)
                            render.Set2DColor(LineColor._colorOgl);
                        else
                            render.Set2DColor(dimStyleData.DimLineColor._colorOgl);
                        DrawDimLines(render, false);
                    }

                    if (dimStyleData.TextFrame)
                        render.DrawLineLoop(TextFramePoints);
                    if (HasLeader)
                        render.DrawLine(LeaderPoints, false);
                }
                // Runs for every four-vertex entity, including one that collapsed to a point.
                ApplyLineWidth();
            }
        }

        /// <summary>
        /// Draws the cached dimension line arrays of the enabled lines and calls HideInsert on the
        /// arrow block listed with each.
        /// </summary>
        internal void DrawExtensionLines(IRenderer render, Boolean color)
        {
            if (DimLine1)
            {
                render.DrawLine(DimLine1Points, false);
                arrowBlocks[1].HideInsert(render);
            }
            if (DimLine2)
            {
                render.DrawLine(DimLine2Points, false);
                arrowBlocks[0].HideInsert(render);
            }
        }

        internal void DrawDimLines(IRenderer render, Boolean color)
        {
            if (dimLineWeight != 0)
                render.SetLineWidth(dimLineWeight);
            // DimLineForce adds a plain line from the center to the first circle point,
            // independent of hideDimLines.
            if (DimLineForce)
                render.DrawALine(VertexList[0], VertexList[1]);
            if (hideDimLines == false)
            {
                // With both lines enabled, four points are handed to DrawLines; the second pair is
                // copied in only for no-leader movement with the leader point inside the circle.
                if (DimLine1 && DimLine2)
                {
                    Point3D[] pts = new Point3D[4];
                    Array.Copy(DimLine1Points, 0, pts, 0, 2);
                    if (TextMovement == TextMoveEnum.MoveTextNoLeader && RadInside == true)
                        Array.Copy(DimLine2Points, 0, pts, 2, 2);
                    render.DrawLines(pts);
                }
                else
                {
                    if (DimLine1)
                    {
                        render.DrawLine(DimLine1Points, false);
                        if (TextMovement == TextMoveEnum.MoveTextNoLeader)
                            render.DrawLine(DimLine2Points, false);
                    }
                }
                // Only the arrow tied to the first line is drawn here, and only while that line is
                // enabled and not hidden.
                if (DimLine1)
                    arrowBlocks[0].DrawInsert(render, color);
            }
            if (dimLineWeight != 0)
                render.SetLineWidth(1);
        }

        internal void MoveVertexInPlace(int vertexNum, Point2D t)
        {
            Boolean Outbound = false;
            Point3D vertex3 = ScreenToWorld(new Point2D(t.X, t.Y), ref Outbound);
            // When ScreenToWorld reports Outbound false, the whole entity is translated: every
            // ocsPoint and every vertex except the grabbed one moves by the OCS offset of the
            // grabbed vertex.
            if (Outbound == false)
            {
                Point3D dd = GetOcsOffset(VertexList[vertexNum]);
                for (Int32 i = 0; i < 4; i++)
                {
                    ocsPoints[i].X = ocsPoints[i].X + dd.X;
                    ocsPoints[i].Y = ocsPoints[i].Y + dd.Y;
                    ocsPoints[i].Z = ocsPoints[i].Z + dd.Z;
                }
                for (Int32 i = 0; i < VertexList.Count; i++)
                {
                    if (i != vertexNum)
                        VertexList[i] = VertexList[i] + dd;
                }
            }
            else
            {
                if (vertexNum == 0)
                {
                    VertexList[vertexNum] = vertex3;
                }
                else
                {
                    if (vertexNum == 1)
                    {
                        // Dragging the first circle point changes only its direction: the old
                        // length is restored along the new line, so a 5-unit radius dragged from
                        // the center toward (0,8) ends at (0,5).
                        Line3D cp1 = GetBaseLine();
                        Double leng = cp1.Length;
                        VertexList[vertexNum] = vertex3;
                        cp1 = GetBaseLine();
                        VertexList[1] = cp1.GetPointAbs(leng);
                    }
                    else
                    {
                        if (vertexNum == 2)
                            VertexList[vertexNum] = vertex3;
                        else
                        {
                            if (vertexNum == 3)
                                VertexList[vertexNum] = vertex3;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Needs at least three vertices; after the move a full mode-3 regeneration follows.
        /// </summary>
        internal override void MoveVertexWindow(int vertexNum, Point2D pt0, Point2D pt1)
        {
            if (VertexList.Count >= 3)
            {
                MoveVertexInPlace(vertexNum, pt1);
                RegenAll();
            }
        }
        public override void SetWorldVertex(int vertexNum, Point3D point)
        {
            Point3D vec = VertexList[vertexNum];
            Point3D vec1 = new Point3D(0, 0, 0);
            Point3D centerPoint = ocsPoints[0];
            Point3D midPt = ocsPoints[1];
            Point3D textPoint = ocsPoints[3];
            // The component that PlaneScaledNormal returns for the plane through ocsPoints 0, 3
            // and 1 is removed from the point, and the vertex is offset by the difference to what
            // is left.
            Point3D vec2 = sdMath.PlaneScaledNormal(new Point3D[]{new Point3D(centerPoint),
				new Point3D(textPoint),new Point3D(midPt)}, point);
            vec1.X = point.X - vec2.X;
            vec1.Y = point.Y - vec2.Y;
            vec1.Z = point.Z - vec2.Z;
            Point3D offset = new Point3D(0, 0, 0);
            offset.X = vec1.X - vec.X;
            offset.Y = vec1.Y - vec.Y;
            offset.Z = vec1.Z - vec.Z;
            OffsetVertex(vertexNum, offset);
            // The second circle point becomes the midpoint of center and first point, and the OCS
            // is slid by the same offset; RegenAll then uses the vertex index as its mode, so
            // indices other than 1 and 2 re-aim through the leader point.
            if (VertexList.Count >= 3)
            {
                VertexList[2] = VertexList[0].midPoint(VertexList[1]);
                Point3D cp1 = VertexList[2] - ocsPoints[0];
                for (Int32 i = 0; i < 4; i++)
                {
                    ocsPoints[i].X = ocsPoints[i].X + cp1.X;
                    ocsPoints[i].Y = ocsPoints[i].Y + cp1.Y;
                    ocsPoints[i].Z = ocsPoints[i].Z + cp1.Z;
                }
            }
            RegenAll(vertexNum);
        }
        //Save dimension to binary file
        public override void Serialize(BinaryWriter writer)
        {
            //The serialize order MUST be 
            //the same as Deserialize
            writer.Write(Resources.StringTable.GetString2(19352));
            // The tag string and the version come first, then the base, text, dimension type as
            // Int16, style, override and both arrow block names; Deserialize starts at the
            // version, so the tag is not read there.
            Int32 version = 3;
            writer.Write(version);
            base.Serialize(writer);
            textObject.Serialize(writer);
            writer.Write((Int16)DimensionType);
            dimStyleData.Serialize(writer);
            writer.Write(TextOverride);
            writer.Write(arrowBlocks[0].BlockName);
            writer.Write(arrowBlocks[1].BlockName);         
        }

        public override void Deserialize(BinaryReader reader)
        {
            //The deserialize order MUST be 
            //the same as Serialize
            Int32 version = reader.ReadInt32();

            // Each version loader calls the one below it and adds its own fields; any other
            // version number throws.
            switch (version)
            {
                case 3:
                    {
                        LoadVersion_3(reader);
                        break;
                    }
                case 2:
                    {
                        LoadVersion_2(reader);
                        break;
                    }
                case 1:
                    {
                        LoadVersion_1(reader);
                        break;
                    }
                default:
                    {
                        throw new Exception(Resources.StringTable.GetString2(16));
                    }
            }
            // Recomputes every derived array after loading, since only vertices, text, style and
            // names are stored.
            RegenAll();
        }

        /// <summary>
        /// Version 1 layout: base data, one string that is read and discarded, a new text object,
        /// then the dimension type as Int16.
        /// </summary>
        private void LoadVersion_1(BinaryReader reader)
        {
            base.Deserialize(reader);
            reader.ReadString(); //Downwards Compatibility
            textObject = new sdMText(document);
            textObject.document = document;
            textObject.document = document;
            textObject.Deserialize(reader);
            dimKind = (DimType)reader.ReadInt16();
        }

        /// <summary>
        /// Version 2 has exactly the version 1 layout.
        /// </summary>
        private void LoadVersion_2(BinaryReader reader)
        {
            LoadVersion_1(reader);
        }

        /// <summary>
        /// Version 3 adds the style, the override text and the two arrow block names after the
        /// version 2 data.
        /// </summary>
        private void LoadVersion_3(BinaryReader reader)
        {
            LoadVersion_2(reader);
            dimStyleData = new sdDimStyle(document);
            dimStyleData.Deserialize(reader);
            // TextFill is taken from the loaded text before the override is read.
            TextFill = Text.Fill;
            TextOverride = reader.ReadString();
            String LN1 = reader.ReadString();
            String LN2 = reader.ReadString();
            arrowBlocks[0].BlockName = LN1;
            arrowBlocks[1].BlockName = LN2;
            // When an assigned name reads back as null, the arrow block and the read name are
            // queued in PendingLinks for later resolution.
            if (arrowBlocks[0].BlockName == null)
                sdDrawArea.PendingLinks.Add(arrowBlocks[0], LN1);
            if (arrowBlocks[1].BlockName == null)
                sdDrawArea.PendingLinks.Add(arrowBlocks[1], LN2);

            RegenAll();
        }

        //Update certain entity's properties
        public override void Regen()
        {
            // Regen is a full mode-3 regeneration.
            RegenAll();
        }

        //return selected vertex number :
        //the returned number represents the vertex number which is selected by the user 
        //by pressing the mouse for example to move a certain vertex
        //returns -1 for the whole entity;

        public override Int32 SelectVertexNum(Point2D point, Int32 size)
        {
            // Each non-skipped vertex is hit-tested in window coordinates with a box of half the
            // size on each side; size 10 accepts points within 5 pixels.
            size = size / 2;
            for (Int32 i = 0; i < VertexList.Count; i++)
            {
                // The second circle point is never offered for picking; the first matching index
                // wins, and -1 means no vertex was hit.
                if (i != 2)
                {
                    Point3D p;
                    p = document.Renderer.GetWindowPointEx(VertexList[i], Document.ActiveView);
                    if (point.x <= p.x + size && point.x >= p.x - size && point.y <= p.y + size && point.y >= p.y - size)
                        return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// With at least three vertices the drag is applied in place and regenerated with the
        /// vertex index as mode; otherwise the screen point is mapped to the world and set
        /// directly.
        /// </summary>
        public override void SetWindowVertex(int vertexNum, Point2D pt1)
        {
            if (VertexList.Count >= 3)
            {
                MoveVertexInPlace(vertexNum, pt1);
                RegenAll(vertexNum);
            }
            else
            {
                Point3D vertex2 = document.GetMapPoint(new Point2D(pt1.X, pt1.Y));
                SetWorldVertex(vertexNum, vertex2);
            }
            // Runs after the regeneration, so the second circle point ends as the midpoint of
            // center and first point and the OCS is slid to match.
            if (VertexList.Count >= 3)
            {
                VertexList[2] = VertexList[0].midPoint(VertexList[1]);
                Point3D cp1 = VertexList[2] - ocsPoints[0];
                for (Int32 i = 0; i < 4; i++)
                {
                    ocsPoints[i].X = ocsPoints[i].X + cp1.X;
                    ocsPoints[i].Y = ocsPoints[i].Y + cp1.Y;
                    ocsPoints[i].Z = ocsPoints[i].Z + cp1.Z;
                }
            }
        }

        /// <summary>
        /// Finishes a grip drag: the final point comes from object snap when snapping is on, else
        /// from polar tracking, else from the stored screen point.
        /// </summary>
        internal override void EndCopyMotion(bool undo)
        {
            if (editEntities == null)
                return;
            Point3D cp1 = VertexList[motionState.Index];
            if (document.ObjectSnap && (document.Osnap.SnapType != OSnapType.none))
            {
                cp1 = document.Osnap.WorldPoint;
                SetWorldVertex(motionState.Index, document.Osnap.WorldPoint);
            }
            else
            {
                if (document.Polar.PolarStatus)
                {
                    cp1 = document.Polar.LastPoint;
                    SetWorldVertex(motionState.Index, cp1);
                }
                else
                    SetWindowVertex(motionState.Index, motionState.ScreenPoint);
            }
            // Undo records the final point and the dragged index.
            if (undo)
                document.MoveObject(this, cp1, motionState.Index);
            motionState.ScreenPoint.X = 10000;
            if (editEntities != null)
            {
                //this will move the second generated dimension entity to the first
                //generated dimension entity for the dimension line 
                sdDimRotated dimRotatedAlias = null;
                for (Int32 i = 0; i < editEntities.Count; i++)
                {
                    if (editEntities[i] is sdDimRotated)
                    {
                        dimRotatedAlias = editEntities[i] as sdDimRotated;
                        break;
                    }
                }
                // For aligned dimensions, the second vertex is taken from the first temporary
                // sdDimRotated unless that vertex was the one dragged.
                if (DimensionType == DimType.aligned && motionState.Index != 2)
                    SetWorldVertex(2, dimRotatedAlias.VertexList[2]);
                // The temporary entities are disposed and all motion state is dropped before the
                // document's temporary object list is cleared and the entity regenerated.
                for (int i = 0; i < editEntities.Count; i++)
                {
                    editEntities[i].Dispose(true);
                }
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

        //Modify 3 point dimension
        internal virtual void MoveVertex(int vertexNum, Point3D vec)
        {
            // With fewer than three vertices the vertex is simply offset and nothing is
            // regenerated.
            if (VertexList.Count >= 3)
            {
                // Aligned: after the move, VertexList[3] and [4] become the two base points offset
                // by the plane distance of vertex 2, so the dimension line stays parallel to the
                // base line; five vertices are required.
                if (DimensionType == DimType.aligned)
                {
                    VertexList[vertexNum] = VertexList[vertexNum] + vec;
                    Point3D vertexA = new Point3D(VertexList[0]);
                    Point3D vertexB = new Point3D(VertexList[1]);
                    Point3D vertex9 = new Point3D(VertexList[2]);
                    Point3D normal = sdMath.Vector(ocsPoints[2], ocsPoints[3]);
                    Point3D wt4 = new Point3D(0, 0, 0);
                    wt4.X = normal.X + vertexA.X;
                    wt4.Y = normal.Y + vertexA.Y;
                    wt4.Z = normal.Z + vertexA.Z;
                    Point3D newVec = sdMath.PlaneScaledNormal(new Point3D[]{new Point3D(wt4), new Point3D(vertexA), new Point3D(vertexB)}, vertex9);
                    VertexList[3] = vertexA;
                    VertexList[3] = VertexList[3] + newVec;
                    VertexList[4] = vertexB;
                    VertexList[4] = VertexList[4] + newVec;
                }
                else
                {
                    VertexList[vertexNum] = VertexList[vertexNum] + vec;
                    Point3D[] pts = new Point3D[3];
                    // Moving vertex 2 slides the OCS by the same vector and projects both base
                    // points onto its plane again; moving vertex 0 or 1 re-projects only its own
                    // partner.
                    if (vertexNum == 2)
                    {
                        Point3D p0 = new Point3D(VertexList[3]);
                        Point3D p1 = new Point3D(VertexList[4]);
                        Point3D vd = sdMath.Vector(ocsPoints[2], ocsPoints[3]); //OCS vector
                        Point3D Point = vd + p0;
                        pts[0] = new Point3D(Point);
                        pts[1] = new Point3D(p0);
                        pts[2] = new Point3D(p1);
                        for (Int32 i = 0; i < 4; i++)
                        {
                            ocsPoints[i].X = ocsPoints[i].X + vec.X;
                            ocsPoints[i].Y = ocsPoints[i].Y + vec.Y;
                            ocsPoints[i].Z = ocsPoints[i].Z + vec.Z;
                        }
                        pts = GetPlanePointsXZ(); //OCS POINTS
                        Point3D projected = sdMath.ProjectPointOntoPlane(pts, VertexList[0]);
                        VertexList[3] = projected;
                        projected = sdMath.ProjectPointOntoPlane(pts, VertexList[1]);
                        VertexList[4] = projected;
                    }
                    else
                    {
                        if (vertexNum == 0)
                        {
                            pts = GetPlanePointsXZ(); //OCS POINTS
                            Point3D twx_vector = sdMath.ProjectPointOntoPlane(pts, VertexList[0]);
                            VertexList[3] = twx_vector;
                        }
                        else
                        {
                            if (vertexNum == 1)
                            {
                                pts = GetPlanePointsXZ(); //OCS POINTS
                                Point3D twx_vector = sdMath.ProjectPointOntoPlane(pts, VertexList[1]);
                                VertexList[4] = twx_vector;
                            }
                        }
                    }
                }
                // Every path with three or more vertices ends in a full regeneration.
                RegenAll();
                return;
            }
            VertexList[vertexNum] = VertexList[vertexNum] + vec;
        }

        /// <summary>
        /// Same geometry as MoveVertex but without regeneration; the caller decides when to
        /// regenerate.
        /// </summary>
        internal override void OffsetVertex(int vertexNum, Point3D vec)
        {
            if (VertexList.Count >= 3)
            {
                if (DimensionType == DimType.aligned)
                {
                    VertexList[vertexNum] = VertexList[vertexNum] + vec;
                    Point3D vertexA = new Point3D(VertexList[0]);
                    Point3D vertexB = new Point3D(VertexList[1]);
                    Point3D vertex9 = new Point3D(VertexList[2]);
                    Point3D normal = sdMath.Vector(ocsPoints[2], ocsPoints[3]);
                    Point3D wt4 = new Point3D(0, 0, 0);
                    wt4.X = normal.X + vertexA.X;
                    wt4.Y = normal.Y + vertexA.Y;
                    wt4.Z = normal.Z + vertexA.Z;
                    Point3D newVec = sdMath.PlaneScaledNormal(new Point3D[]{new Point3D(wt4), new Point3D(vertexA), new Point3D(vertexB)}, vertex9);
                    // A degenerate plane gives NaN, and then VertexList[3] and [4] are left as
                    // they were while the moved vertex keeps its offset.
                    if (double.IsNaN(newVec.x))
                        return;
                    VertexList[3] = vertexA;
                    VertexList[3] = VertexList[3] + newVec;
                    VertexList[4] = vertexB;
                    VertexList[4] = VertexList[4] + newVec;
                }
                else
                {
                    // For other dimension types only indices 0 to 3 are moved; other indices are
                    // ignored.
                    if (vertexNum >= 0 && vertexNum < 4)
                    {
                        VertexList[vertexNum] = VertexList[vertexNum] + vec;
                    }
                }
            }
            else
            {
                VertexList[vertexNum] = VertexList[vertexNum] + vec;
            }
        }

        //Clone the entity
        public override sdBase Clone()
        {
            // CloneInto copies the shared dimension state; Radius and ChordDistance are set here
            // because that copy does not cover them.
            sdDimRadial be = new sdDimRadial(document);
            CloneInto(be);
            be.Radius = Radius;
            be.ChordDistance = ChordDistance;
            return be;
        }

        public override void ApplyMatrix(sdMatrix mat)
        {
            // No regeneration follows here.
            base.ApplyMatrix(mat);
        }

        //Set entity's OCS axis and recalculate the points
        public override void SetOCSAxis(sdMatrix mat)
        {
            base.SetOCSAxis(mat);
            // The vertex array is transformed in place after the base has changed the axis, then
            // everything derived is rebuilt.
            sdMatrix.TransFormPts(VertexList._array, mat.mat);
            RegenAll();
        }

        public override void Rotate(Point3D p1, Point3D p2, Double angle)
        {
            // Rotation and scaling both regenerate, because the cached arrays are not transformed.
            base.Rotate(p1, p2, angle);
            RegenAll();
        }

        /// <summary>
        /// A move translates the cached dimension line points directly, because no regeneration
        /// follows and drawing must stay consistent with the moved vertices.
        /// </summary>
        public override void Move(Point3D t)
        {
            for (Int32 i = 0; i < DimLine1Points.Length; i++)
            {
                DimLine1Points[i] += t;
            }
            for (Int32 i = 0; i < DimLine2Points.Length; i++)
            {
                DimLine2Points[i] += t;
            }
            base.Move(t);
        }

        //Scale the entity from specified point by specified values
        public override void Scaling(Double sx, Double sy, Double sz, Point3D center)
        {
            base.Scaling(sx, sy, sz, center);
            RegenAll();
        }

        internal override void ExportDxf(StreamWriter sw, DxfWriter dw)
        {
            // The document's active layer is switched to the entity's layer for the export and
            // restored at the end, so created lines land on the right layer.
            String LayerBackUp = document.ActiveLayerStr;
            document.ActiveLayerStr = LayerName;
            sdLine l = null;

            // An owned block is regenerated first so the exported lines come from the entity's own
            // geometry.
            if (ownsBlock)
                RegenAll();

            Point3D normv = ocsPoints[2] - ocsPoints[3];
            normv.Normalize();
            sdMatrix ocs = new sdMatrix();
            sdMath.GetMatrixDxf(normv, ocs);
            sdMatrix ocsMatInv = ocs.Inverse();
            Point3D[] tmp = new Point3D[2];
            // These flags come from the style data, while drawing uses DimLine1 and DimLine2.
            if (dimStyleData.DimLine1)
            {
                tmp[0] = DimLine1Points[0];
                tmp[1] = DimLine1Points[1];
                // Points are taken into the OCS and flattened to z = 0 before a temporary line is
                // written and disposed; its entity id comes from the writer's counter.
                ocsMatInv.TransFormPts(tmp);
                tmp[0].z = 0;
                tmp[1].z = 0;
                l = document.CreateLine(tmp[0], tmp[1]);
                l.LineColor.RGBColor = dimStyleData.DimLineColor.RGBColor;
                l.LineColor.ByColor = dimStyleData.DimLineColor.ByColor;
                l.EntityId = dw.EntityIdCounter;
                dw.EntityIdCounter++;
                l.WriteDxfBody(sw, dw);
                l.Dispose();
                // The arrow block is moved into the OCS for writing and moved back afterwards, so
                // the in-memory geometry is unchanged.
                arrowBlocks[0].ApplyTransform(ocsMatInv);
                arrowBlocks[0].ExportToStream(sw, dw);
                arrowBlocks[0].ApplyTransform(ocs);
            }
            if (dimStyleData.DimLine2)
            {
                tmp[0] = DimLine2Points[0];
                tmp[1] = DimLine2Points[1];
                ocsMatInv.TransFormPts(tmp);
                tmp[0].z = 0;
                tmp[1].z = 0;
                l = document.CreateLine(tmp[0], tmp[1]);
                l.LineColor.RGBColor = dimStyleData.DimLineColor.RGBColor;
                l.LineColor.ByColor = dimStyleData.DimLineColor.ByColor;
                l.EntityId = dw.EntityIdCounter;
                dw.EntityIdCounter++;
                l.WriteDxfBody(sw, dw);
                l.Dispose();
                arrowBlocks[1].ApplyTransform(ocsMatInv);
                arrowBlocks[1].ExportToStream(sw, dw);
                arrowBlocks[1].ApplyTransform(ocs);
            }

            // The text's layer, id and anchor are saved, the text is written in OCS coordinates,
            // and everything is restored.
            String t1 = Text.LayerName;
            Int32 t2 = Text.EntityId;
            Point3D t3 = Text.VertexList[0];
            Text.ApplyMatrix(ocsMatInv);
            Text.VertexList._array[0].z = 0;
            Text.LayerName = LayerName;
            Text.EntityId = dw.EntityIdCounter;
            dw.EntityIdCounter++;
            Text.WriteDxfBody(sw, dw);
            Text.EntityId = t2;
            Text.LayerName = t1;
            Text.ApplyMatrix(ocs);
            Text.VertexList[0] = t3;

            document.ActiveLayerStr = LayerBackUp;
        }

        /// <summary>
        /// Virtual so a derived dimension can write its own subclass marker.
        /// </summary>
        internal virtual String GetDxfClassName()
        {
            return Resources.StringTable.GetString2(19380);
        }

        /// <summary>
        /// Entity type flag for a radius dimension; WriteDxfBody adds it to the block flag.
        /// </summary>
        internal virtual Int32 GetDxfFlags()
        {
            return 4;
        }

        internal override void WriteDxfBody(StreamWriter sw, DxfWriter dw)
        {
            dw.WriteStringValue(0, Resources.StringTable.GetString2(12602));
            dw.WriteHandle(EntityId);
            if (dw.IsSupportedVersion()) dw.WriteStringValue(100, Resources.StringTable.GetString2(12990));
            dw.WriteStringValue(8, LayerName);
            dw.WriteIntValue(62, DxfEntityReader.GetColorIndex(LineColor.RGBColor, Document));
            if (dw.IsSupportedVersion()) dw.WriteStringValue(100, Resources.StringTable.GetString2(19422));
            // The block name goes into group 2 and, further down, adds 32 to the flags, so a named
            // radial dimension writes 36.
            if (blockName != "")
                dw.WriteStringValue(2, blockName);
            Point3D p = ocsPoints[2] - ocsPoints[3];
            p.Normalize();
            Point3D[] pts = new Point3D[4];
            pts[0] = VertexList[0];
            pts[1] = VertexList[1];
            pts[2] = VertexList[2];
            sdMatrix ocs = new sdMatrix();
            sdMath.GetMatrixDxf(p, ocs);
            sdMatrix ocsMatInv = ocs.Inverse();
            // The center goes out in world coordinates, while VertexList[2] is written in OCS
            // coordinates.
            dw.WriteDoubleValue(10, pts[0].X);
            dw.WriteDoubleValue(20, pts[0].Y);
            dw.WriteDoubleValue(30, pts[0].Z);
            ocsMatInv.TransFormPts(ref pts[2]);
            dw.WriteDoubleValue(11, pts[2].X);
            dw.WriteDoubleValue(21, pts[2].Y);
            dw.WriteDoubleValue(31, pts[2].Z);
            //skip tag 12, 22, and 32, text volumn position
            Int32 type = 0;
            if (blockName != "")
                type = type + 32;
            type += GetDxfFlags();
            dw.WriteIntValue(70, type);

            // The override text is written only when one is set.
            if (TextOverride != "")
                dw.WriteStringValue(1, TextOverride);
            // The extrusion direction is written only when the normal differs from +Z.
            if (!p.Equal(new Point3D(0, 0, 1)))
            {
                dw.WriteDoubleValue(210, p.x);
                dw.WriteDoubleValue(220, p.y);
                dw.WriteDoubleValue(230, p.z);
            }

            dw.WriteStringValue(3, dimStyleData.Name);
            dw.WriteStringValue(100, GetDxfClassName());

            // The first circle point goes out in world coordinates.
            dw.WriteDoubleValue(15, pts[1].X);
            dw.WriteDoubleValue(25, pts[1].Y);
            dw.WriteDoubleValue(35, pts[1].Z);

            Point3D[] tl;
            tl = new Point3D[2];
            tl[0] = ocsPoints[0];
            tl[1] = ocsPoints[3];
            ocsMatInv.TransFormPts(tl);
            // The oblique angle comes from the direction between ocsPoints[0] and ocsPoints[3] in
            // the OCS and is written only when nonzero, using the invariant culture so the decimal
            // separator is a point.
            Point3D textPos = tl[0] - tl[1];
            Double dimOblique = sdMath.FindAngle(textPos);
            if (dimOblique != 0)
            {
                sw.WriteLine(Resources.StringTable.GetString2(11276));
                sw.WriteLine(dimOblique.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }

            // Extended data follows as pairs: a 1070 value naming a dimension setting, then its
            // value; the show/hide flags are written as 0 for shown and 1 for suppressed.
            dw.WriteStringValue(1001, Resources.StringTable.GetString2(14768));
            dw.WriteStringValue(1000, Resources.StringTable.GetString2(12758));
            dw.WriteStringValue(1002, Resources.StringTable.GetString2(11066));
            dw.WriteIntValue(1070, 75); //Upwards compatibility with new features            
            if (dimStyleData.ExtLine1)
                dw.WriteIntValue(1070, 0);
            else
                dw.WriteIntValue(1070, 1);
            dw.WriteIntValue(1070, 76); //Upwards compatibility with new features            
            if (dimStyleData.ExtLine2)
                dw.WriteIntValue(1070, 0);
            else
                dw.WriteIntValue(1070, 1);
            dw.WriteIntValue(1070, 40); //Upwards compatibility with new features
            dw.WriteDoubleValue(1040, dimStyleData.OverallScaleValue);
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

            //dim block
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
            //dimclrd
            dw.WriteIntValue(1070, dw.ResolveColorIndex(DimLineColor, Document));
            dw.WriteIntValue(1070, 178);
            //dimclrt
            dw.WriteIntValue(1070, dw.ResolveColorIndex(TextColor, Document));
            WriteArrowBlockHandles(dw);
            dw.WriteIntValue(1070, 287);
            // The fit mode maps TextAndArrows to 0, Arrows to 1, Text to 2 and any other value to
            // 3.
            if (DimFit == DimFitEnum.TextAndArrows)
                dw.WriteDoubleValue(1070, 0);
            else if (DimFit == DimFitEnum.Arrows)
                dw.WriteDoubleValue(1070, 1);
            else if (DimFit == DimFitEnum.Text)
                dw.WriteDoubleValue(1070, 2);
            else dw.WriteDoubleValue(1070, 3);
            dw.WriteIntValue(1070, 277);
            dw.WriteIntValue(1070, (Int32)dimStyleData.DimUnit );
            dw.WriteStringValue(1002, Resources.StringTable.GetString2(10852));
        }

        #region "Disposing"

        /// <summary>
        /// The base releases first, then the arrow blocks, style references and text are dropped;
        /// the entity must not be drawn or regenerated after this.
        /// </summary>
        public override void Dispose(Boolean disposing)
        {
            base.Dispose(disposing);
            arrowBlocks = null;
            if (dimStyleData != null)
                dimStyleData.ReleaseReferences();
            dimStyleData = null;
            if(textObject!=null)
            	textObject.Dispose (disposing);
            textObject = null;
            precisionFormat = null;
        }

        #endregion
    }
}
