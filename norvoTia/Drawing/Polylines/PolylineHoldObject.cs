/*
 * Wraps one polyline object (pObj cast to sdLwPolyline) that is held inside another object, and
 * draws it as a wireframe. Each draw path uses the same push, MultMatrix16 with displayMat, draw,
 * pop sequence on the renderer's matrix stack. DrawBody(D) culls by frustum and shrinks small
 * polylines to middlePoint, DrawLeader culls the same way but skips small ones entirely, and the
 * chained DrawBody checks only the frozen state. None of these paths reads or writes
 * InteractionAttributes.DispStatus.
 */
using System;
using System.Collections.Generic;
using norvoTia.Objects;
using norvoTia.External.Rendering;
using norvoTia.sdGeometry;

namespace Drawing.Polylines
{
/// <summary>
/// License validation runs in the static constructor; a rejected license makes type initialization
/// throw.
/// </summary>
[Serializable]
    [System.ComponentModel.LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    class PolylineHoldObject: sdHoldObj
    {
        public static int PolylineHoldCount;
        #region     构造函数

        /// <summary>
        /// 带图元的构造
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public PolylineHoldObject(sdBase inObj, sdBase inHoldLine)
            : base(inObj, inHoldLine)
        {
            PolylineHoldCount++;

            parentObj = inObj;
            topParent = inHoldLine;
        }

        #endregion

        /// <summary>
        /// 绘制
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal override void DrawBody(IRenderer D)
        {
            if (IsEffectivelyFrozen())
                return;

            sdLwPolyline sL = this.pObj as sdLwPolyline;

            if (this.CheckFrustumStatus(D) == false)
                return;

            // For example, a screenSize of 1.5 against a TooSmallLimit of 2 draws only
            // middlePoint.
            if (screenSize < D.TooSmallLimit)
            {
                D.DrawSinglePoint(this.middlePoint);
            }
            else
            {
                D.PushMatrix();
                D.MultMatrix16(this.displayMat);
                sL.DrawWireframe();
                D.PopMatrix();
            }

        }

        /// <summary>
        /// 多链图元绘制
        /// </summary>
        /// <param name="D"></param>
        /// <param name="chain"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal override void DrawBody(IRenderer D, bool chain)
        {
            if (IsEffectivelyFrozen())
                return;

            sdLwPolyline sL = this.pObj as sdLwPolyline;

            // When chain is false, no colour is set here and the renderer keeps its current
            // colour.
            if (chain)
            {
                this.SetColor(D);
            }
            D.PushMatrix();
            D.MultMatrix16(this.displayMat);
            sL.DrawWireframe();
            D.PopMatrix();

        }
        /// <summary>
        /// 单链图元绘制
        /// </summary>
        /// <param name="D"></param>
        /// <param name="chain"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal override void DrawLeader(IRenderer D, bool chain)
        {
            if (IsEffectivelyFrozen())
                return;

            sdLwPolyline sL = this.pObj as sdLwPolyline;

            if (this.CheckFrustumStatus(D) == false)
                return;

            // Unlike DrawBody(D), a too-small polyline is dropped without drawing its middle
            // point.
            if (screenSize < D.TooSmallLimit)
                return;


            if (chain)
            {
                this.SetColor(D);
            }
            D.PushMatrix();
            D.MultMatrix16(this.displayMat);
            sL.DrawWireframe();
            D.PopMatrix();
        }

        /// <summary>
        /// Reports a complex line style, while CountPatternVertices leaves num unchanged, so this
        /// holder adds no pattern vertices to the caller's count.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal override bool HasComplexLineStyle()
        {
            return true;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal override void CountPatternVertices(ref int num)
        {
        }
        /// <summary>
        /// Every vertex, not just two, goes into a new list, which is transformed by the display
        /// matrix and appended to s in its original order.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal override void AppendVertices(Point3DList s)
        {
            sdLwPolyline sl = this.pObj as sdLwPolyline;
            Point3DList polyline3d = new Point3DList();
            polyline3d.AddRange(sl.VertexList);
            this.GetDisplayMatrix().TransFormPts(polyline3d);
            for (int i = 0; i < polyline3d.Count; ++i)
                s.Add(polyline3d[i]);
        }
        /// <summary>
        /// Runs once before the first use of PolylineHoldObject; LicenseManager.Validate throws if
        /// no valid license is granted.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
static PolylineHoldObject()
        {
            System.ComponentModel.LicenseManager.Validate(typeof(PolylineHoldObject));
        }

    }
}
