/*
 * Represents a polyline as an ordered vertex list with an optional closing segment from the last
 * vertex back to the first, and supplies its drawing, colour picking, snapping, trimming, bounds,
 * binary serialization and DXF export. Most members walk consecutive vertex pairs as segments, and
 * those that honour Closed either add the wrap-around segment or repeat vertex 0 at the end.
 * NotifyChanged builds a scaled dash cache that DrawStyled uses when the line type has a pattern,
 * while Move and Clone refresh bounds through UpdateBounds. When zSurType is not NoFitted, export
 * writes control vertices plus interpPoints, and AssignId reserves one id for each handle the DXF
 * writers emit. A uniform-knot rational B-spline evaluator samples the vertices as control points
 * for DrawBSpline.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using norvoTia.Comparer;
using norvoTia.Constants;
using norvoTia.External.Rendering;
using norvoTia.Interface;
using norvoTia.sdGeometry;

namespace norvoTia.Objects
{
    [Serializable]
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    public class sdPolyline : sdBase, IUnlitGeometry, IBatchLineRender, ITrim
    {
        /// <summary>
        /// Curve-fit mode. NoFitted routes DXF export through WritePolylineDxf and reserves ids for
        /// vertices only, while other values select WriteSplineDxf and also reserve ids for
        /// interpPoints. BezierSur and CubicB also add flag bits to the spline header.
        /// </summary>
        private SmoothSurType zSurType;

        /// <summary>
        /// Shared by all instances; incremented by each constructor call and each OnSelected, and
        /// never reset in this class.
        /// </summary>
        public static int Counter;

        /// <summary>
        /// Cached per-segment objects. OnGeometryChanged and Dispose drop the list, so it must not
        /// be relied on once the geometry changes.
        /// </summary>
        private List<sdBase> _lineSegList;

        /// <summary>
        /// Fitted points that spline export writes after the control vertices, and that AssignId
        /// counts when zSurType is not NoFitted; this class reads the list but never assigns it.
        /// </summary>
        private Point3DList interpPoints;

        /// <summary>
        /// Set to true by the world and window vertex setters; nothing in this class reads it.
        /// </summary>
        private bool UseInterp;

        /// <summary>
        /// When true, culling, drawing, vertex copies, exploding and export treat the last vertex
        /// as joined back to the first.
        /// </summary>
        private bool _closed;

        /// <summary>
        /// Browsable(false) hides this from property grids; the name comes from the resource string
        /// table.
        /// </summary>
        [Browsable(false)]
        public string ObjectType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return Resources.StringTable.GetString2(21762);
            }
        }

        public bool Closed
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _closed;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _closed = value;
            }
        }

        /// <summary>
        /// Runs once before the type is first used. LicenseManager.Validate throws when no valid
        /// license is granted for sdPolyline, so the type cannot be used at all without one.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static sdPolyline()
        {
            LicenseManager.Validate(typeof(sdPolyline));
        }

        /// <summary>
        /// Starts with an empty vertex list; every construction raises the shared Counter.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public sdPolyline()
        {
            VertexList = new Point3DList(8);
            Counter++;
        }

        /// <summary>
        /// Flags UseInterp before delegating, so any direct vertex edit through the
        /// world-coordinate setter is recorded; the window-coordinate setter below does the same.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SetWorldVertex(int vertexNum, Point3D point)
        {
            UseInterp = true;
            base.SetWorldVertex(vertexNum, point);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SetWindowVertex(int vertexNum, Point2D pt0)
        {
            UseInterp = true;
            base.SetWindowVertex(vertexNum, pt0);
        }

        /// <summary>
        /// Translates each vertex by t and then recomputes bounds. An empty polyline returns before
        /// UpdateBounds, so its bounds are left untouched.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Move(Point3D t)
        {
            if (VertexList.Count == 0)
            {
                return;
            }
            for (int i = 0; i < VertexList.Count; i++)
            {
                VertexList[i] = VertexList[i] + t;
            }
            UpdateBounds();
        }

        /// <summary>
        /// Builds one cull line per segment: Count-1 open segments, plus the closing one when
        /// Closed. An empty list gives segmentCount -1 and therefore no lines.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override FrustumCulling.FrustumCullShape CreateCullInfo()
        {
            FrustumCulling.FrustumCullShape cullShape = new FrustumCulling.FrustumCullShape();
            int segmentCount = VertexList.Count - 1;
            if (Closed)
            {
                segmentCount++;
            }
            // The modulo wraps only the closing segment back to vertex 0. For example, 4 closed
            // vertices give 0-1, 1-2, 2-3 and 3-0, because (3+1)%4 is 0.
            for (int i = 0; i < segmentCount; i++)
            {
                cullShape.Lines.Add(new CullingLines.LineItem(VertexList[i], VertexList[(i + 1) % VertexList.Count]));
            }
            return cullShape;
        }

        /// <summary>
        /// Copies only the first Count entries, because the backing array can be longer than the
        /// live vertex count. With no backing array, Allpts is left as it was passed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void CollectPointArray(ref Point3D[] Allpts)
        {
            if (VertexList._array != null)
            {
                Allpts = new Point3D[VertexList.Count];
                Array.Copy(VertexList._array, 0, Allpts, 0, VertexList.Count);
            }
        }

        /// <summary>
        /// Splits the polyline at the segment the user picked and returns up to two new polylines;
        /// pList holds candidate cut points and pt is the pick point. The work is delegated to
        /// temporary sdLine segments, whose own Trim returns the kept pieces. The result is then
        /// stitched back together from the untouched vertices on either side of that segment. Only
        /// the Count-1 open segments are built, so the closing segment of a Closed polyline is
        /// never a trim candidate.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<sdSelectBase> Trim(Point3DList pList, Point3D pt)
        {
            int count;
            List<sdSelectBase> list = new List<sdSelectBase>();
            List<sdSelectBase> segmentLines = new List<sdSelectBase>();
            // Labels each temporary segment with its index, so the picked segment can be mapped
            // back to its vertices with short.Parse further down.
            for (int i = 0; i < VertexList.Count - 1; i++)
            {
                sdLine sdLine = document.CreateLine(VertexList[i], VertexList[i + 1]);
                sdLine.Label = i.ToString();
                segmentLines.Add(sdLine);
            }
            // Fewer than two vertices give no segments and an empty result.
            if (segmentLines.Count == 0)
            {
                return list;
            }
            // If the segment type does not support ITrim, nothing can be trimmed and the empty
            // list is returned.
            sdBase sdBase = segmentLines[0] as sdBase;
            ITrim iTrim = sdBase as ITrim;
            if (iTrim == null)
            {
                return list;
            }
            // With a single segment no pick is needed. Only cut points within 1E-05 of that
            // segment's line are passed to its Trim, and its pieces are returned directly instead
            // of being rebuilt into polylines.
            if (segmentLines.Count == 1)
            {
                Point3DList pointsOnSegment = new Point3DList();
                Line3D segmentLine = new Line3D(sdBase.VertexList[0], sdBase.VertexList[1]);
                for (int j = 0; j < pList.Count; j++)
                {
                    if (segmentLine.distance(pList[j]) < 1E-05)
                    {
                        pointsOnSegment.Add(pList[j]);
                    }
                }
                list = iTrim.Trim(pointsOnSegment, pt);
            }
            else
            {
                // With several segments, the pick point is converted to window coordinates and
                // colour picking with a tolerance of 5 chooses which temporary segment was hit. A
                // miss leaves the result empty.
                Point3D windowPoint = document.GetWindowPoint(pt);
                sdBase = (document.ActiveRenderer.colorPickingDynamic(new Point2D(windowPoint.x, windowPoint.y), 5, segmentLines) as sdBase);
                if (sdBase != null)
                {
                    // Uses the same 1E-05 filter as above, so cut points that lie on other
                    // segments do not affect this one.
                    Point3DList pointsOnSegment = new Point3DList();
                    Line3D segmentLine = new Line3D(sdBase.VertexList[0], sdBase.VertexList[1]);
                    for (int k = 0; k < pList.Count; k++)
                    {
                        if (segmentLine.distance(pList[k]) < 1E-05)
                        {
                            pointsOnSegment.Add(pList[k]);
                        }
                    }
                    List<sdSelectBase> trimmedPieces = (sdBase as ITrim).Trim(pointsOnSegment, pt);
                    if (trimmedPieces.Count > 0)
                    {
                        // Recovers the vertex index from the label; segment segmentIndex runs from
                        // VertexList[segmentIndex] to VertexList[segmentIndex + 1].
                        int segmentIndex = short.Parse(sdBase.Label);
                        // One kept piece means the cut removed one end of the segment. Which end
                        // is decided by comparing the piece's end points with the segment's
                        // vertices within 0.0001; if neither matches, no polyline is produced.
                        if (trimmedPieces.Count == 1)
                        {
                            Point3D point3D = (trimmedPieces[0] as sdBase).VertexList[0];
                            if (point3D.Equal(VertexList[segmentIndex], 0.0001))
                            {
                                // The piece starts at the segment's start vertex, so the head
                                // keeps vertices 0..segmentIndex and ends at the piece's end
                                // point.
                                sdPolyline headPolyline = document.CreatePolyline();
                                for (int l = 0; l <= segmentIndex; l++)
                                {
                                    headPolyline.AddVertex(VertexList[l]);
                                }
                                headPolyline.AddVertex((trimmedPieces[0] as sdBase).VertexList[1]);
                                list.Add(headPolyline);
                                // When this was the last segment, the tail would be a lone vertex,
                                // so it is skipped.
                                if (segmentIndex != VertexList.Count - 2)
                                {
                                    sdPolyline tailPolyline = document.CreatePolyline();
                                    for (int l = segmentIndex + 1; l < VertexList.Count; l++)
                                    {
                                        tailPolyline.AddVertex(VertexList[l]);
                                    }
                                    list.Add(tailPolyline);
                                }
                            }
                            else if ((trimmedPieces[0] as sdBase).VertexList[1].Equal(VertexList[segmentIndex + 1], 0.0001))
                            {
                                // Here the piece ends at the segment's end vertex. The head keeps
                                // vertices 0..segmentIndex unless segmentIndex is 0, where it
                                // would be a single vertex, and the tail starts at the piece's
                                // start point.
                                if (segmentIndex != 0)
                                {
                                    sdPolyline headPolyline = document.CreatePolyline();
                                    for (int l = 0; l <= segmentIndex; l++)
                                    {
                                        headPolyline.AddVertex(VertexList[l]);
                                    }
                                    list.Add(headPolyline);
                                }
                                sdPolyline tailPolyline = document.CreatePolyline();
                                tailPolyline.AddVertex((trimmedPieces[0] as sdBase).VertexList[0]);
                                for (int l = segmentIndex + 1; l < VertexList.Count; l++)
                                {
                                    tailPolyline.AddVertex(VertexList[l]);
                                }
                                list.Add(tailPolyline);
                            }
                        }
                        else if (trimmedPieces.Count == 2)
                        {
                            // Two pieces mean the middle of the segment was removed. For example,
                            // with vertices v0..v3, picked segment 1 and pieces [v1,a] and [b,v2],
                            // the head is v0,v1,a and the tail is b,v2,v3.
                            sdPolyline headPolyline = document.CreatePolyline();
                            for (int l = 0; l <= segmentIndex; l++)
                            {
                                headPolyline.AddVertex(VertexList[l]);
                            }
                            headPolyline.AddVertex((trimmedPieces[0] as sdBase).VertexList[1]);
                            sdPolyline tailPolyline = document.CreatePolyline();
                            tailPolyline.AddVertex((trimmedPieces[1] as sdBase).VertexList[0]);
                            for (int l = segmentIndex + 1; l < VertexList.Count; l++)
                            {
                                tailPolyline.AddVertex(VertexList[l]);
                            }
                            list.Add(headPolyline);
                            list.Add(tailPolyline);
                        }
                        // The pieces were needed only for their end points, so they are disposed
                        // once those have been copied.
                        for (count = 0; count < trimmedPieces.Count; count++)
                        {
                            trimmedPieces[count].Dispose();
                        }
                    }
                }
            }
            // Every path that reaches here disposes the temporary segment lines, whether or not a
            // trim happened.
            for (count = 0; count < segmentLines.Count; count++)
            {
                segmentLines[count].Dispose();
            }
            // Each new polyline inherits this polyline's properties through CopyPropertiesTo.
            for (int i = 0; i < list.Count; i++)
            {
                CopyPropertiesTo(list[i] as sdBase);
            }
            return list;
        }

        /// <summary>
        /// For an sdLine, finds where the line extended beyond its own ends would meet the
        /// polyline. An intersection counts only when it lies on a polyline segment (segmentParam
        /// from 0 to 1) and outside the line itself (lineParam below 0 or above 1). Other object
        /// types add nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void AppendSnapPointsFor(sdSelectBase pObj, Point3DList pList)
        {
            if (pObj is sdLine)
            {
                Point3D p = new Point3D(0);
                sdLine sdLine = pObj as sdLine;
                Line3D line3D = new Line3D(sdLine.StartPoint, sdLine.EndPoint);
                List<double> list = new List<double>();
                double segmentParam;
                double lineParam;
                for (int i = 0; i < VertexList.Count - 1; i++)
                {
                    sdMath.SegmentIntersection3D(VertexList[i], VertexList[i + 1], sdLine.VertexList[0], sdLine.VertexList[1], out p, out segmentParam, out lineParam);
                    if (segmentParam >= 0.0 && segmentParam <= 1.0 && (lineParam < 0.0 || lineParam > 1.0))
                    {
                        list.Add(lineParam);
                    }
                }
                // No qualifying intersection leaves pList unchanged.
                if (list.Count == 0)
                {
                    return;
                }
                // The parameters are sorted with Ascend set, and only the first entry becomes a
                // snap point, placed on the line's extension through Line3D.GetPoint.
                DoubleComparer doubleComparer = new DoubleComparer();
                doubleComparer.Ascend = true;
                list.Sort(doubleComparer);
                pList.Add(line3D.GetPoint(list[0]));
            }
        }

        /// <summary>
        /// Appends intersection points between each open segment and an sdLine, one per hit, or
        /// whatever CollectLineIntersections appends for an sdCircle. The closing segment of a
        /// Closed polyline is not tested.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void AddSnapPointList(sdSelectBase pObj, Point3DList pList)
        {
            if (pObj is sdLine)
            {
                Point3D p = new Point3D(0);
                sdLine sdLine = pObj as sdLine;
                for (int i = 0; i < VertexList.Count - 1; i++)
                {
                    bool intersects = sdMath.LineSegmentIntersectionPlanar(VertexList[i], VertexList[i + 1], sdLine.VertexList[0], sdLine.VertexList[1], ref p);
                    if (intersects)
                    {
                        pList.Add(p);
                    }
                }
            }
            if (pObj is sdCircle)
            {
                sdCircle sdCircle = pObj as sdCircle;
                for (int j = 0; j < VertexList.Count - 1; j++)
                {
                    sdCircle.CollectLineIntersections(VertexList[j], VertexList[j + 1], pList);
                }
            }
        }

        /// <summary>
        /// Draws the polyline in its own selection colour for colour picking. Each byte of
        /// selectionColorId is scaled to the range 0 to 1, so 255 becomes 1.0 and 51 becomes 0.2.
        /// The wireframe is then drawn and the polyline is appended to ColorSelectionList.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void DrawForSelection(IRenderer rend, List<sdSelectBase> ColorSelectionList)
        {
            AssignSelectionColor();
            rend.Set2DColor(new float[]
            {
                selectionColorId[0] / 255f,
                selectionColorId[1] / 255f,
                selectionColorId[2] / 255f
            });
            DrawWireframe();
            ColorSelectionList.Add(this);
        }

        /// <summary>
        /// Invalidates the cached segment objects by disposing each one and dropping the list;
        /// nothing happens when no cache exists.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void OnGeometryChanged()
        {
            if (_lineSegList != null)
            {
                for (int i = 0; i < _lineSegList.Count; i++)
                {
                    _lineSegList[i].Dispose(true);
                    _lineSegList[i] = null;
                }
                _lineSegList.Clear();
                _lineSegList = null;
            }
        }

        /// <summary>
        /// Tests every pair of open segments with i &lt; j for a planar intersection and appends
        /// each hit to pL. Adjacent pairs are included, the closing segment of a Closed polyline is
        /// not tested, and the work grows with the square of the vertex count.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void AddSelfIntersections(Point3DList pL)
        {
            Point3D p = new Point3D(0);
            for (int i = 0; i < VertexList.Count - 1; i++)
            {
                for (int j = i + 1; j < VertexList.Count - 1; j++)
                {
                    bool intersects = sdMath.LineSegmentIntersectionPlanar(VertexList[i], VertexList[i + 1], VertexList[j], VertexList[j + 1], ref p);
                    if (intersects)
                    {
                        pL.Add(p);
                    }
                }
            }
        }

        /// <summary>
        /// Appends one new sdLine per open segment. After the loop, i equals Count - 1, so a Closed
        /// polyline also gets a line from the last vertex back to vertex 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ExplodeToLines(List<sdBase> olist)
        {
            int i;
            for (i = 0; i < VertexList.Count - 1; i++)
            {
                olist.Add(new sdLine(VertexList[i], VertexList[i + 1]));
            }
            if (Closed)
            {
                olist.Add(new sdLine(VertexList[i], VertexList[0]));
            }
        }

        /// <summary>
        /// Sets needsRegen after appending the vertex; bounds are not recomputed here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddVertex(Point3D pt)
        {
            VertexList.Add(pt);
            needsRegen = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void RemoveVertexAt(int vertex)
        {
            VertexList.RemoveAt(vertex);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void OnSelected()
        {
            Counter++;
        }

        /// <summary>
        /// Writes the vertices in order and, for a Closed polyline, repeats vertex 0 at the end,
        /// which matches GetVertexCount. An empty polyline adds nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void CopyVerticesTo(Point3DList pList)
        {
            if (VertexList.Count < 1)
            {
                return;
            }
            for (int i = 0; i < VertexList.Count; i++)
            {
                pList.Add(VertexList[i]);
            }
            if (Closed)
            {
                pList.Add(VertexList[0]);
            }
        }

        /// <summary>
        /// Array form of the method above. When Closed it allocates Count + 1 slots so the last one
        /// repeats vertex 0; for example, 3 vertices give [v0, v1, v2, v0]. An empty polyline
        /// leaves pList unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void CopyVerticesTo(ref Point3D[] pList)
        {
            if (VertexList.Count < 1)
            {
                return;
            }
            if (Closed)
            {
                pList = new Point3D[VertexList.Count + 1];
                Array.Copy(VertexList._array, 0, pList, 0, VertexList.Count);
                pList[VertexList.Count] = VertexList[0];
            }
            else
            {
                pList = new Point3D[VertexList.Count];
                Array.Copy(VertexList._array, 0, pList, 0, VertexList.Count);
            }
        }

        /// <summary>
        /// Includes the repeated first vertex of a Closed polyline, so 3 closed vertices report 4.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override int GetVertexCount()
        {
            int vertexCount = VertexList.Count;
            if (Closed)
            {
                vertexCount++;
            }
            return vertexCount;
        }

        /// <summary>
        /// Sets the XOR colour from LineColor before drawing with the line style and pen width.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void RenderOverlay(IRenderer render)
        {
            render.SetXorColor(LineColor._colorOgl);
            DrawStyled(render);
        }

        /// <summary>
        /// Frozen polylines draw nothing. One whose bounding sphere is below the renderer's
        /// TooSmallLimit collapses to a single point at middlePoint. Otherwise the plain vertex
        /// list is drawn, with no line pattern and no visibility test.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void DrawBody(IRenderer render)
        {
            if (Frozen)
            {
                return;
            }
            if (BoundingSphereRadius < render.TooSmallLimit)
            {
                render.DrawSinglePoint(middlePoint);
            }
            else
            {
                render.DrawLine(VertexList, Closed);
            }
        }

        /// <summary>
        /// Draws through the document's active renderer rather than a passed-in one; frozen objects
        /// return before any colours are set.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void DrawColored(bool color)
        {
            IRenderer iRenderer = document.ActiveRenderer;
            if (Frozen)
            {
                return;
            }
            SetDrawColors(iRenderer);
            iRenderer.DrawLine(VertexList, Closed);
        }

        /// <summary>
        /// Works like DrawBody but also skips polylines that are not visible in the renderer. The
        /// tiny-object point is drawn without that visibility check.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void Draw(IRenderer render)
        {
            if (Frozen)
            {
                return;
            }
            if (BoundingSphereRadius < render.TooSmallLimit)
            {
                render.DrawSinglePoint(middlePoint);
            }
            else if (IsVisibleIn(render))
            {
                if (!Closed)
                {
                    render.DrawLine(VertexList, false);
                }
                else
                {
                    render.DrawLine(VertexList, true);
                }
            }
        }

        /// <summary>
        /// Rebuilds the dashed-line cache, or clears it when the line type has no pattern. The
        /// pattern is copied first so the shared line type itself is not scaled. Each entry is
        /// multiplied by this object's LineTypeScale and the document's gLineTypeScale, so 0.5 with
        /// scales 2 and 1.5 becomes 1.5.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void NotifyChanged()
        {
            if (LineTypePtr.linePattern == null)
            {
                base.ClearLineCache();
                return;
            }
            Point3DList startPoints = new Point3DList();
            Point3DList endPoints = new Point3DList();
            double[] array = new double[LineTypePtr.linePattern.Length];
            Array.Copy(LineTypePtr.linePattern, array, LineTypePtr.linePattern.Length);
            for (int i = 0; i < array.Length; i++)
            {
                array[i] *= LineTypeScale * document.gLineTypeScale;
            }
            // The generated dash start and end points are copied into exact-size arrays,
            // lineStartPoints and lineEndPoints.
            sdMath.GenerateStraightPatternLine(array, VertexList, Closed, startPoints, endPoints);
            lineStartPoints = new Point3D[startPoints.Count];
            Array.Copy(startPoints._array, lineStartPoints, startPoints.Count);
            lineEndPoints = new Point3D[endPoints.Count];
            Array.Copy(endPoints._array, lineEndPoints, endPoints.Count);
            startPoints.Clear();
            startPoints = null;
            endPoints.Clear();
            endPoints = null;
        }

        /// <summary>
        /// Sets the XOR background colour first; the frozen, size and visibility checks then choose
        /// between a single point and the styled line.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void RenderGeometry(IRenderer render)
        {
            if (Frozen)
            {
                return;
            }
            render.SetXORBackgroundColor(LineColor._colorOgl);
            if (BoundingSphereRadius < render.TooSmallLimit)
            {
                render.DrawSinglePoint(middlePoint);
            }
            else
            {
                if (!IsVisibleIn(render))
                {
                    return;
                }
                DrawStyled(render);
            }
        }

        /// <summary>
        /// Draw colours are set on both branches, and ApplyLineWidth runs last, after the styled
        /// line has been drawn.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void RenderShaded(IRenderer render)
        {
            if (Frozen)
            {
                return;
            }
            if (BoundingSphereRadius < render.TooSmallLimit)
            {
                SetDrawColors(render);
                render.DrawSinglePoint(middlePoint);
                return;
            }
            if (!IsVisibleIn(render))
            {
                return;
            }
            SetDrawColors(render);
            DrawStyled(render);
            ApplyLineWidth();
        }

        /// <summary>
        /// Highlights in draw colours with no size or visibility checks, drawing the closing
        /// segment only when Closed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void DrawHighlight(IRenderer render)
        {
            if (Frozen)
            {
                return;
            }
            SetDrawColors(render);
            if (!Closed)
            {
                render.DrawLine(VertexList, false);
                return;
            }

            render.DrawLine(VertexList, true);
        }

        /// <summary>
        /// Draws the wireframe through the active renderer; unlike the other draw paths, it does
        /// not check Frozen.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void DrawWireframe()
        {
            IRenderer iRenderer = document.ActiveRenderer;
            if (BoundingSphereRadius < iRenderer.TooSmallLimit)
            {
                iRenderer.DrawSinglePoint(middlePoint);
                return;
            }
            if (!IsVisibleIn(iRenderer))
            {
                return;
            }
            DrawStyled(iRenderer);
        }

        /// <summary>
        /// Widths above 1 are set only for this draw and reset to 1 afterwards, so a wide pen does
        /// not carry over to later objects. Patterned line types go through DrawLineCache instead
        /// of the raw vertex list.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DrawStyled(IRenderer render)
        {
            if (PenWidth > 1f)
            {
                render.SetLineWidth(PenWidth);
            }
            if (LineTypePtr.linePattern == null)
            {
                render.DrawLine(VertexList, Closed);
            }
            else
            {
                DrawLineCache(render);
            }
            if (PenWidth > 1f)
            {
                render.SetLineWidth(1f);
            }
        }

        /// <summary>
        /// Wraps this polyline in a holder together with its parent, top parent and accumulated
        /// transform, and adds the holder to the group's objects.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void AddToHold(SceneObjects.ObjectGroups list, sdMatrix mat, sdBase p, sdBase topParent)
        {
            PolylineHolders.PolylineHolder holder = new PolylineHolders.PolylineHolder(p, topParent);
            holder.pObj = this;
            holder.transform = mat;
            list.Objects.Add(holder);
        }

        /// <summary>
        /// Computes bounds after transforming a new Point3DList built from the vertices by mat. The
        /// axis-aligned box is stored in the maxBoundPoint and minBoundPoint fields, middle becomes
        /// its centre and boundSphere the distance to the max corner. For example, transformed
        /// points (0,0,0) and (4,2,0) give middle (2,1,0) and a radius of about 2.236. An empty
        /// polyline leaves every output unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void GetTransformedBounds(ref Point3D middle, ref double boundSphere, ref double TextLen, sdMatrix mat)
        {
            if (VertexList.Count == 0)
            {
                return;
            }
            Point3DList point3DList = new Point3DList(VertexList);
            mat.TransFormPts(point3DList, point3DList.Count);
            Point3D[] _array = point3DList._array;
            maxBoundPoint = point3DList[0];
            minBoundPoint = point3DList[0];
            int count = point3DList.Count;
            // Both corners start at the first point, so a value above the current max cannot also
            // be below the min, and the else-if is enough.
            for (int i = 1; i < count; i++)
            {
                if (maxBoundPoint.x < _array[i].x)
                {
                    maxBoundPoint.x = _array[i].x;
                }
                else if (minBoundPoint.x > _array[i].x)
                {
                    minBoundPoint.x = _array[i].x;
                }
                if (maxBoundPoint.y < _array[i].y)
                {
                    maxBoundPoint.y = _array[i].y;
                }
                else if (minBoundPoint.y > _array[i].y)
                {
                    minBoundPoint.y = _array[i].y;
                }
                if (maxBoundPoint.z < _array[i].z)
                {
                    maxBoundPoint.z = _array[i].z;
                }
                else if (minBoundPoint.z > _array[i].z)
                {
                    minBoundPoint.z = _array[i].z;
                }
            }
            middle = maxBoundPoint.midPoint(minBoundPoint);
            boundSphere = middle.Distance(maxBoundPoint);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void OffsetVertex(int vertexNum, Point3D vec)
        {
            base.OffsetVertex(vertexNum, vec);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void MoveVertexWindow(int vertexNum, Point2D pt0, Point2D pt1)
        {
            base.MoveVertexWindow(vertexNum, pt0, pt1);
        }

        /// <summary>
        /// Registers the polyline among the draw lists' wire objects.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void ExportTo(DrawState.DrawLists pUtil)
        {
            pUtil.WireObjects.Add(this);
        }

        /// <summary>
        /// Closed is copied explicitly before CloneInto, and bounds are recomputed on the copy.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override sdBase Clone()
        {
            sdPolyline sdPolyline = new sdPolyline();
            sdPolyline.Closed = Closed;
            CloneInto(sdPolyline);
            sdPolyline.UpdateBounds();
            return sdPolyline;
        }

        /// <summary>
        /// Writes a type tag string, format version 1, the base data and the Closed flag, in that
        /// order.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Serialize(BinaryWriter writer)
        {
            writer.Write(Resources.StringTable.GetString2(21782));
            int value = 1;
            writer.Write(value);
            base.Serialize(writer);
            writer.Write(Closed);
        }

        /// <summary>
        /// Expects the reader to be positioned after the type tag, at the version number. Version 1
        /// reads the base data and then Closed, version 2 also reads and discards a trailing
        /// string, and any other version throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Deserialize(BinaryReader reader)
        {
            int version = reader.ReadInt32();
            if (version == 1)
            {
                base.Deserialize(reader);
                ReadClosed(reader);
                return;
            }
            if (version != 2)
            {
                throw new Exception(Resources.StringTable.GetString2(16));
            }
            base.Deserialize(reader);
            ReadClosedAndName(reader);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReadClosed(BinaryReader a)
        {
            Closed = a.ReadBoolean();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReadClosedAndName(BinaryReader a)
        {
            ReadClosed(a);
            a.ReadString();
        }

        /// <summary>
        /// Reserves consecutive ids to match the DXF handles: one per vertex, plus one per
        /// interpPoints entry for fitted curves, plus one for the end record. For example, 5
        /// unfitted vertices reserve 6, matching handles EntityId+1 to EntityId+6 in
        /// WritePolylineDxf.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void AssignId(ref int id)
        {
            base.AssignId(ref id);
            if (zSurType == SmoothSurType.NoFitted)
            {
                id += VertexList.Count;
                id++;
                return;
            }
            id += VertexList.Count;
            id += interpPoints.Count;
            id++;
        }

        /// <summary>
        /// Writes the polyline header, one vertex record per control vertex, one per fitted point
        /// and then an end record. Header flags add 1 for Closed, 2 for BezierSur and 4 for CubicB,
        /// so a closed CubicB curve writes 5. Handles run from EntityId+1 onward, and the end
        /// record comes after all of them.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void WriteSplineDxf(StreamWriter a, Export.DxfWriter b)
        {
            Point3D point3D = AxisZ;
            point3D.Normalize();
            b.WriteStringValue(0, Resources.StringTable.GetString2(12364));
            base.WriteDxfBody(a, b);
            if (b.IsSupportedVersion())
            {
                b.WriteStringValue(100, Resources.StringTable.GetString2(21806));
            }
            // Group code 66 with value 1 marks that vertex records follow, and the header point is
            // written as zero.
            b.WriteIntValue(66, 1);
            b.WriteDoubleValue(10, 0.0);
            b.WriteDoubleValue(20, 0.0);
            b.WriteDoubleValue(30, 0.0);
            int polylineFlags = 0;
            if (Closed)
            {
                polylineFlags++;
            }
            if (zSurType == SmoothSurType.BezierSur)
            {
                polylineFlags += 2;
            }
            if (zSurType == SmoothSurType.CubicB)
            {
                polylineFlags += 4;
            }
            b.WriteIntValue(70, polylineFlags);
            for (int i = 0; i < VertexList.Count; i++)
            {
                b.WriteStringValue(0, Resources.StringTable.GetString2(12974));
                // Group 330 ties each control vertex to the header's EntityId as its owner;
                // control vertices carry vertex flag 16.
                b.WriteHandle(EntityId + i + 1);
                b.WriteIntegerCode(330, EntityId);
                if (b.IsSupportedVersion())
                {
                    b.WriteStringValue(100, Resources.StringTable.GetString2(12990));
                }
                b.WriteStringValue(8, LayerName);
                if (LineType != "")
                {
                    b.WriteStringValue(6, LineType);
                }
                WriteDxfCommon(a, b);
                if (b.IsSupportedVersion())
                {
                    b.WriteStringValue(100, Resources.StringTable.GetString2(21610));
                    b.WriteStringValue(100, Resources.StringTable.GetString2(21838));
                }
                b.WriteDoubleValue(10, VertexList[i].X);
                b.WriteDoubleValue(20, VertexList[i].Y);
                b.WriteDoubleValue(30, VertexList[i].Z);
                b.WriteIntValue(70, 16);
            }
            for (int i = 0; i < interpPoints.Count; i++)
            {
                b.WriteStringValue(0, Resources.StringTable.GetString2(12974));
                // Handles here continue after the control vertices, which used EntityId+1
                // through EntityId+Count.
                b.WriteHandle(EntityId + i + VertexList.Count + 1);
                if (b.IsSupportedVersion())
                {
                    b.WriteStringValue(100, Resources.StringTable.GetString2(12990));
                }
                b.WriteStringValue(8, LayerName);
                if (LineType != "")
                {
                    b.WriteStringValue(6, LineType);
                }
                WriteDxfCommon(a, b);
                if (b.IsSupportedVersion())
                {
                    b.WriteStringValue(100, Resources.StringTable.GetString2(21610));
                    b.WriteStringValue(100, Resources.StringTable.GetString2(21838));
                }
                b.WriteDoubleValue(10, interpPoints[i].X);
                b.WriteDoubleValue(20, interpPoints[i].Y);
                b.WriteDoubleValue(30, interpPoints[i].Z);
                // Fitted points carry vertex flag 8, which distinguishes them from the control
                // vertices' 16.
                b.WriteIntValue(70, 8);
            }
            b.WriteStringValue(0, Resources.StringTable.GetString2(12718));
            b.WriteHandle(EntityId + interpPoints.Count + VertexList.Count + 1);
            if (b.IsSupportedVersion())
            {
                b.WriteStringValue(100, Resources.StringTable.GetString2(12990));
            }
            b.WriteStringValue(8, LayerName);
        }

        /// <summary>
        /// Exports a plain polyline: header flag 8, or 9 when Closed, then one vertex record
        /// flagged 32 per vertex with handles from EntityId+1 onward. The end record's handle
        /// follows the last vertex.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void WritePolylineDxf(StreamWriter a, Export.DxfWriter b)
        {
            Point3D point3D = AxisZ;
            point3D.Normalize();
            b.WriteStringValue(0, Resources.StringTable.GetString2(12364));
            base.WriteDxfBody(a, b);
            if (b.IsSupportedVersion())
            {
                b.WriteStringValue(100, Resources.StringTable.GetString2(21866));
            }
            b.WriteIntValue(66, 1);
            b.WriteDoubleValue(10, 0.0);
            b.WriteDoubleValue(20, 0.0);
            b.WriteDoubleValue(30, 0.0);
            if (Closed)
            {
                b.WriteIntValue(70, 9);
            }
            else
            {
                b.WriteIntValue(70, 8);
            }
            for (int i = 0; i < VertexList.Count; i++)
            {
                b.WriteStringValue(0, Resources.StringTable.GetString2(12974));
                b.WriteHandle(EntityId + i + 1);
                if (b.IsSupportedVersion())
                {
                    b.WriteStringValue(100, Resources.StringTable.GetString2(12990));
                }
                b.WriteStringValue(8, LayerName);
                if (LineType != "")
                {
                    b.WriteStringValue(6, LineType);
                }
                WriteDxfCommon(a, b);
                // Group 48 is written only when LineTypeScale differs from 1.0.
                if (LineTypeScale != 1.0)
                {
                    b.WriteDoubleValue(48, LineTypeScale);
                }
                if (b.IsSupportedVersion())
                {
                    b.WriteStringValue(100, Resources.StringTable.GetString2(21610));
                    b.WriteStringValue(100, Resources.StringTable.GetString2(21898));
                }
                b.WriteDoubleValue(10, VertexList[i].X);
                b.WriteDoubleValue(20, VertexList[i].Y);
                b.WriteDoubleValue(30, VertexList[i].Z);
                b.WriteIntValue(70, 32);
            }
            b.WriteStringValue(0, Resources.StringTable.GetString2(12718));
            b.WriteHandle(EntityId + VertexList.Count + 1);
            if (b.IsSupportedVersion())
            {
                b.WriteStringValue(100, Resources.StringTable.GetString2(12990));
            }
            b.WriteStringValue(8, LayerName);
        }

        /// <summary>
        /// Chooses the export form from zSurType; each writer's handle layout matches the id count
        /// that AssignId reserves.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void WriteDxfBody(StreamWriter sw, Export.DxfWriter dw)
        {
            if (zSurType == SmoothSurType.NoFitted)
            {
                WritePolylineDxf(sw, dw);
            }
            else
            {
                WriteSplineDxf(sw, dw);
            }
        }

        /// <summary>
        /// Samples a quadratic (order 3) uniform B-spline that uses the vertices as control points,
        /// and draws it as an open polyline of 100 points. Arrays are 1-based with slot 0 unused,
        /// and every weight is 1, so the rational evaluation reduces to a plain B-spline.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DrawBSpline()
        {
            int controlCount = VertexList.Count;
            int sampleCount = 100;
            float[] controlCoords = new float[VertexList.Count * 3 + 1];
            float[] weights = new float[VertexList.Count + 1];
            int coordIndex = 1;
            for (int i = 0; i < VertexList.Count; i++)
            {
                controlCoords[coordIndex++] = (float)VertexList[i].x;
                controlCoords[coordIndex++] = (float)VertexList[i].y;
                controlCoords[coordIndex++] = (float)VertexList[i].z;
                weights[i + 1] = 1f;
            }
            // Holds 100 samples of three coordinates after the unused slot 0; they are read back
            // below from index 1 in steps of 3.
            float[] samples = new float[sampleCount * 3 + 1];
            ComputeBSplinePoints(controlCount, 3, sampleCount, controlCoords, weights, samples);
            Point3DList point3DList = new Point3DList();
            for (int i = 1; i < samples.Length; i += 3)
            {
                point3DList.Add(new Point3D(samples[i], samples[i + 1], samples[i + 2]));
            }
            document.ActiveRenderer.DrawLine(point3DList, false);
        }

        /// <summary>
        /// Evaluates interpPoints samples of the curve of order N over control points P with
        /// weights d, writing x,y,z triples into splinedPoints from index 1. The parameter runs
        /// from N-1 to ctrlPoints in equal steps. For example, 4 control points, order 3 and 100
        /// samples step by 2/99 from 2 to 4.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ComputeBSplinePoints(int ctrlPoints, int N, int interpPoints, float[] P, float[] d, float[] splinedPoints)
        {
            int num;
            int coord;
            int outOffset;
            int pIndex;
            int sample;
            // Scratch sizes follow the knot count and the number of control points.
            int[] knots = new int[ctrlPoints + N + 1];
            int lastKnotIndex = ctrlPoints + N;
            float k;
            float paramStep;
            float term;
            float[] basis = new float[ctrlPoints + 1];
            for (num = 0; num <= ctrlPoints; num++)
            {
                basis[num] = 0f;
            }
            for (num = 0; num <= lastKnotIndex; num++)
            {
                knots[num] = 0;
            }
            BuildKnotVector(ctrlPoints, N, knots);
            outOffset = 0;
            k = N - 1;
            paramStep = (ctrlPoints - (N - 1)) / (float)(interpPoints - 1);
            for (sample = 1; sample <= interpPoints; sample++)
            {
                // Snaps the parameter onto the last knot value when it is within 5E-06 below it or
                // past it, because ComputeBasisFunctions treats an exact match with that knot
                // specially.
                if (knots[lastKnotIndex] - k < 5E-06)
                {
                    k = knots[lastKnotIndex];
                }
                // basis receives the normalised weights for this parameter. Each output coordinate
                // is the sum of basis[i] times the same coordinate of control point i.
                ComputeBasisFunctions(N, k, ctrlPoints, knots, d, basis);
                // Arrays are 1-based: coordinate j of control point i is at P[3*(i-1)+j], so pIndex
                // starts at the coordinate and steps by 3 per control point.
                for (coord = 1; coord <= 3; coord++)
                {
                    pIndex = coord;
                    splinedPoints[outOffset + coord] = 0f;
                    num = 1;
                    while (num <= ctrlPoints)
                    {
                        term = basis[num] * P[pIndex];
                        splinedPoints[outOffset + coord] = splinedPoints[outOffset + coord] + term;
                        pIndex += 3;
                        num++;
                    }
                }
                outOffset += 3;
                k += paramStep;
            }
        }

        /// <summary>
        /// Cox-de Boor recursion: k is the order, t the parameter, n the control point count, t2
        /// the 1-based knot vector and d the weights. The normalised rational basis goes to
        /// N[1..n]. Order 1 puts a 1 on the half-open knot span containing t. Each higher order
        /// blends neighbouring entries in place, which works because entry num+1 is read before it
        /// is overwritten.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ComputeBasisFunctions(int k, float t, int n, int[] t2, float[] d, float[] N)
        {
            int num;
            int i;
            int order;
            float leftTerm;
            float rightTerm;
            float weightSum;
            // Scratch basis array holds one entry per knot, indexed from 1.
            float[] basis = new float[n + k + 1];
            int knotCount = n + k;
            for (num = 1; num <= knotCount - 1; num++)
            {
                if (t >= t2[num] && t < t2[num + 1])
                {
                    basis[num] = 1f;
                }
                else
                {
                    basis[num] = 0f;
                }
            }
            for (order = 2; order <= k; order++)
            {
                for (num = 1; num <= knotCount - order; num++)
                {
                    // Zero entries are skipped, which keeps the 0/0 = 0 convention for repeated
                    // knots.
                    if (basis[num] != 0f)
                    {
                        leftTerm = (t - t2[num]) * basis[num] / (t2[num + order - 1] - t2[num]);
                    }
                    else
                    {
                        leftTerm = 0f;
                    }
                    if (basis[num + 1] != 0f)
                    {
                        rightTerm = (t2[num + order] - t) * basis[num + 1] / (t2[num + order] - t2[num + 1]);
                    }
                    else
                    {
                        rightTerm = 0f;
                    }
                    basis[num] = leftTerm + rightTerm;
                }
            }
            // At the final knot every half-open span misses t, so the last basis function is
            // forced to 1 to put the curve on its end point.
            if (t == t2[knotCount])
            {
                basis[n] = 1f;
            }
            // Dividing by the weighted sum makes the functions add up to 1; a zero sum yields all
            // zeros instead of dividing by zero.
            weightSum = 0f;
            for (i = 1; i <= n; i++)
            {
                weightSum += basis[i] * d[i];
            }
            for (i = 1; i <= n; i++)
            {
                if (weightSum != 0f)
                {
                    N[i] = basis[i] * d[i] / weightSum;
                }
                else
                {
                    N[i] = 0f;
                }
            }
        }

        /// <summary>
        /// Fills t2[1..n+k] with 0, 1, 2, ..., n+k-1, an unclamped uniform knot vector. For
        /// example, n = 4 and k = 3 give 0 to 6 in t2[1..7].
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void BuildKnotVector(int n, int k, int[] t2)
        {
            int knotCount = n + k;
            t2[1] = 0;
            for (int i = 2; i <= knotCount; i++)
            {
                t2[i] = i - 1;
            }
        }

        /// <summary>
        /// Base disposal runs first; then the cached segment list is emptied and dropped.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (_lineSegList != null)
            {
                _lineSegList.Clear();
            }
            _lineSegList = null;
        }
    }
}
