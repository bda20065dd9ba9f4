/*
 * Wraps one line object (pObj cast to sdLine) that is held inside another object, and handles its
 * drawing, snapping, point queries and wire-line buffer output. Every draw path pushes the
 * holder's 16-element displayMat onto the renderer's matrix stack, draws the line, then pops it so
 * later entities see the previous matrix. Geometry queries take the line's first two VertexList
 * entries and transform them by GetDisplayMatrix, so results are in the holder's display space
 * rather than the line's own. DrawLeader and the chained DrawBody write
 * InteractionAttributes.DispStatus, and DrawBody(D) and DrawForSelectionPoint read it to skip the
 * line or fall back to one point.
 */
using System;
using System.Collections.Generic;
using norvoTia.Objects;
using norvoTia.External.Rendering;
using norvoTia.External.External;
using norvoTia.sdGeometry;
using System.Windows.Forms;
using norvoTia.Constants;
namespace Drawing.Lines
{
/// <summary>
/// The static constructor calls LicenseManager.Validate once, before the type is first used; if the
/// Licensing3 provider grants no valid license it throws, and type initialization fails.
/// </summary>
[Serializable]
[System.ComponentModel.LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    class LineHoldObject : sdHoldObj
    {
        /// <summary>
        /// Shared by all instances and incremented once per constructor call.
        /// </summary>
        public static int LineHoldCount;
        #region     构造函数

        /// <summary>
        /// 带图元的构造
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public LineHoldObject(sdBase inObj, sdBase inHoldLine)
            : base(inObj, inHoldLine)
        {
            LineHoldCount++;
            // These two fields get the same arguments that were already passed to the base
            // constructor.
            parentObj = inObj;
            topParent = inHoldLine;
        }

        #endregion

        /// <summary>
        /// 绘图
        /// </summary>
        /// <param name="D"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal override void DrawBody(IRenderer D)
        {
            // A frozen holder draws nothing, not even the middle-point fallback.
            if (IsEffectivelyFrozen())
                return;

            // Precondition: pObj must be an sdLine, because sl is dereferenced without a null
            // check in the full-size branch.
            sdLine sl = this.pObj as sdLine;

            // DrawLeader in this class writes only point or pass, never fail, so this return
            // depends on a status set outside these methods.
            if (InteractionAttributes.DispStatus == DisplayStatus.fail)
                return;

            // screenSize is the cached projected size; for example, a screenSize of 1.5 against a
            // TooSmallLimit of 2 draws only middlePoint.
            if (screenSize < D.TooSmallLimit)
            {
                D.DrawSinglePoint(this.middlePoint);
            }
            else
            {
                // Pushing first limits displayMat to this line; the matching PopMatrix restores
                // the stack for the next entity.
                D.PushMatrix();
                D.MultMatrix16(this.displayMat);
                sl.DrawStyledLine(D);
                D.PopMatrix();
            }

        }

        /// <summary>
        /// 冲刷，双线相交点
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal override void AddSnapPoints(sdSelectBase selectBase, List<SnapPoint> s)
        {
            // Finds where this line, in display space, crosses another selectable and adds that
            // point to s only when LineIntersect returns true. Three line kinds are handled here.
            // Any other type is sent back to the other object's AddSnapPoints, with this holder as
            // the argument.
            if (selectBase is sdLine)
            {
                sdLine l1 = this.pObj as sdLine;
                Point3D[] points = new Point3D[2];
                // Only the first two vertices are used; they go into a local array that is then
                // transformed by the display matrix.
                points[0] = l1.VertexList[0]; points[1] = l1.VertexList[1];
                this.GetDisplayMatrix().TransFormPts(points);

                Point3D pInter = new Point3D(0);
                sdLine l2 = selectBase as sdLine;
                SnapPoint aaa = new SnapPoint();
                // The other sdLine's vertices are passed without transformation, so they are taken
                // to already be in the same space as the transformed endpoints.
                bool IntOK = sdSelectBase.LineIntersect(points[0], points[1], l2.VertexList[0], l2.VertexList[1], ref aaa);
                if (IntOK)
                {
                    s.Add(aaa);
                }

            }
            else if (selectBase is sdSelectLine)
            {
                sdLine l1 = this.pObj as sdLine;
                Point3D[] points = new Point3D[2];
                points[0] = l1.VertexList[0]; points[1] = l1.VertexList[1];
                this.GetDisplayMatrix().TransFormPts(points);

                Point3D pInter = new Point3D(0);
                sdSelectLine l2 = selectBase as sdSelectLine;
                SnapPoint aaa = new SnapPoint();
                // An sdSelectLine supplies its two Endpoints directly, also without
                // transformation.
                bool IntOK = sdSelectBase.LineIntersect(points[0], points[1], l2.Endpoints[0], l2.Endpoints[1], ref aaa);
                if (IntOK)
                {
                    s.Add(aaa);
                }
            }
            else if (selectBase is LineHoldObject)
            {
                // When both sides are holders, each line is transformed by its own display matrix,
                // so two held lines under different transforms are compared in a common space.
                sdLine l1 = this.pObj as sdLine;
                Point3D[] points = new Point3D[2];
                points[0] = l1.VertexList[0]; points[1] = l1.VertexList[1];
                this.GetDisplayMatrix().TransFormPts(points);

                Point3D pInter = new Point3D(0);
                LineHoldObject l2 = selectBase as LineHoldObject;
                sdLine l2Line = l2.pObj as sdLine;//防止多次调用
                Point3D[] l2Points = new Point3D[2];
                l2Points[0] = l2Line.VertexList[0]; l2Points[1] = l2Line.VertexList[1];
                l2.GetDisplayMatrix().TransFormPts(l2Points);
                SnapPoint aaa = new SnapPoint();
                bool IntOK = sdSelectBase.LineIntersect(points[0], points[1], l2Points[0], l2Points[1], ref aaa);
                if (IntOK)
                {
                    s.Add(aaa);
                }
            }
            else
            {
                (selectBase as sdBase).AddSnapPoints(this, s);
            }
        }

        /// <summary>
        /// This redraw runs only when needsRegen2 is set and does no frustum or size culling. If
        /// chain is true, the holder's colour is applied first.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal override void DrawBody(IRenderer D, bool chain)
        {
            if (IsEffectivelyFrozen())
                return;

            if (needsRegen2 == false)
                return;

            sdLine SL = this.pObj as sdLine;
            // Writing pass here makes a later DrawForSelectionPoint draw the full line, even if
            // screenSize is below the limit.
            InteractionAttributes.DispStatus = DisplayStatus.pass;

            if (chain)
            {
                this.SetColor(D);
            }
            D.PushMatrix();
            D.MultMatrix16(this.displayMat);
            if (SL.LineTypePtr.ByLineType == ByType.ByBlock)
            {
                // For a ByBlock line type, the precomputed segment pairs are drawn only when both
                // arrays exist; otherwise the line draws its own style, as it does for ByLayer and
                // every other line type.
                if (patternStartPoints != null && patternEndPoints != null)
                    D.DrawLines(patternStartPoints, patternEndPoints);
                else
                    SL.DrawStyledLine(D);
            }
            else if (SL.LineTypePtr.ByLineType == ByType.ByLayer)
            {

                SL.DrawStyledLine(D);
            }
            else
                SL.DrawStyledLine(D);


            D.PopMatrix();
        }

        /// <summary>
        /// Draws the same way as the chained DrawBody, but culls first and records the result. The
        /// needsRegen2 and frozen returns leave DispStatus unchanged, a too-small line sets point
        /// and draws nothing, and a drawn line sets pass.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal override void DrawLeader(IRenderer D, bool chain)
        {
            if (needsRegen2 == false)
                return;

            if (IsEffectivelyFrozen())
                return;

            sdLine SL = this.pObj as sdLine;


            if (this.CheckFrustumStatus(D) == false)
                return;


            // Unlike DrawBody(D), no point is drawn here; recording point lets
            // DrawForSelectionPoint draw middlePoint later.
            if (screenSize < D.TooSmallLimit)
            {
                InteractionAttributes.DispStatus = DisplayStatus.point;
                return;
            }

            InteractionAttributes.DispStatus = DisplayStatus.pass;

            if (chain)
            {
                this.SetColor(D);
            }
            D.PushMatrix();
            D.MultMatrix16(this.displayMat);
            if (SL.LineTypePtr.ByLineType == ByType.ByBlock)
            {
                if (patternStartPoints != null && patternEndPoints != null)
                    D.DrawLines(patternStartPoints, patternEndPoints);
                else
                    SL.DrawStyledLine(D);
            }
            else if (SL.LineTypePtr.ByLineType == ByType.ByLayer)
            {

                SL.DrawStyledLine(D);
            }
            else
                SL.DrawStyledLine(D);


            D.PopMatrix();
        }

        /// <summary>
        /// Appends exactly two points, the line's endpoints in display space.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal override void AppendVertices(Point3DList s)
        {
            sdLine sl = this.pObj as sdLine;
            Point3D[] polyline3d = new Point3D[2];
            polyline3d[0] = sl.VertexList[0];
            polyline3d[1] = sl.VertexList[1];
            this.GetDisplayMatrix().TransFormPts(polyline3d);
            s.AddRange(polyline3d);
        }

        /// <summary>
        /// Appends one point per call: whatever midPoint returns for the two transformed endpoints.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal override void AppendMidPoints(Point3DList s)
        {
            sdLine sl = this.pObj as sdLine;
            Point3D[] polyline3d = new Point3D[2];
            polyline3d[0] = sl.VertexList[0];
            polyline3d[1] = sl.VertexList[1];
            this.GetDisplayMatrix().TransFormPts(polyline3d);
            s.Add(polyline3d[0].midPoint(polyline3d[1]));
        }

        /// <summary>
        /// Draws the holder in its selection colour for picking. AssignSelectionColor fills
        /// selectionColorId, and each of its three components is divided by 255, so 255,128,0
        /// becomes 1.0, about 0.502 and 0.0.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal override void DrawForSelectionPoint(IRenderer D, List<sdSelectBase> ExtraS)
        {
            if (InteractionAttributes.DispStatus == DisplayStatus.fail)
                return;

            this.AssignSelectionColor();//填充色

            D.Set2DColor(new float[] { this.selectionColorId[0] / 255.0f, this.selectionColorId[1] / 255.0f, this.selectionColorId[2] / 255.0f });

            // A point status draws middlePoint; any other status that got past the fail check
            // draws the line body under displayMat.
            if (InteractionAttributes.DispStatus == DisplayStatus.point)
                D.DrawSinglePoint(this.middlePoint);
            else
            {
                sdLine sl = this.pObj as sdLine;
                D.PushMatrix();
                D.MultMatrix16(this.displayMat);
                // The pick pass calls the line's DrawBody, while the visible passes use
                // DrawStyledLine.
                sl.DrawBody(D);
                D.PopMatrix();
            }

            // Reached for every status except fail, which returned above, so the holder is listed
            // in ExtraS whenever something was drawn.
            ExtraS.Add(this);
        }

        /// <summary>
        /// Maps the screen position pt to a map point through the document, then maps that onto the
        /// 2D line through the transformed endpoints and appends the result as a 3D point.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal override void AppendNearestPoints(Point3DList pList, Point2D pt)
        {
            sdLine xl = this.pObj as sdLine;
            Point3D[] polyline3d = new Point3D[2];
            polyline3d[0] = xl.VertexList[0];
            polyline3d[1] = xl.VertexList[1];
            this.GetDisplayMatrix().TransFormPts(polyline3d);

            Point3D mapPos = this.pObj.Document.GetMapPoint(pt,false);
            // To2D drops the endpoints' Z, so the nearest point is found in the XY plane.
            Line2D L = new Line2D(polyline3d[0].To2D, polyline3d[1].To2D);

            pList.Add(L.MapPointToLine(mapPos).To3D);
        }

        /// <summary>
        ///dispmat、brushmat处理以后
        /// </summary>
        /// <param name="vertList"></param>
        /// <param name="indList"></param>
        /// <param name="vertOffset"></param>
        /// <param name="indOffset"></param>
        /// <param name="outerMat"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal override void BuildWireLines(float[] vertList, float[] colorList, ref int vertOffset, ref int indOffset, sdMatrix outerMat)
        {
            // Writes one segment per pair of consecutive vertices. Each segment puts six floats
            // (x, y, z of both ends) into vertList and six colour floats into colorList at the
            // same offset. vertOffset grows by 6 and indOffset by 2 per segment; two vertices move
            // them from 0 to 6 and from 0 to 2. Callers must size both arrays for the total. A
            // frozen holder leaves both offsets unchanged.
            if (IsEffectivelyFrozen())
                return;

            float[] curColor = GetEffectiveColor();
            Point3D[] polyline3D = null;

            // polyline3D starts null and is filled through ref; its length, not a fixed two,
            // drives the loop. The vertices are transformed by the caller's outerMat, not by this
            // holder's displayMat.
            this.pObj.CopyVerticesTo(ref polyline3D);
            outerMat.TransFormPts(polyline3D, polyline3D.Length);

            for (int i = 0; i < polyline3D.Length - 1; ++i)
            {
                // Captured before vertOffset advances, so the vertex writes and colour writes for
                // this segment share the same start.
                int offset = vertOffset;

                vertList[offset + 0] = (float)polyline3D[i + 0].x;
                vertList[offset + 1] = (float)polyline3D[i + 0].y;
                vertList[offset + 2] = (float)polyline3D[i + 0].Z;

                vertList[offset + 3] = (float)polyline3D[i + 1].x;
                vertList[offset + 4] = (float)polyline3D[i + 1].y;
                vertList[offset + 5] = (float)polyline3D[i + 1].Z;

                // Only the first three colour components are copied, once per end, so colorList
                // stays aligned with vertList at three floats per vertex.
                Array.Copy(curColor, 0, colorList, offset, 3);
                Array.Copy(curColor, 0, colorList, offset + 3, 3);

                vertOffset = vertOffset + 6;
            }
            // With a single vertex, the loop doesn't run and indOffset is unchanged.
            indOffset = indOffset + ((polyline3D.Length - 1) * 2);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
static LineHoldObject()
        {
            // Runs once per application domain, before the first use of LineHoldObject.
            System.ComponentModel.LicenseManager.Validate(typeof(LineHoldObject));
        }

    }
}
