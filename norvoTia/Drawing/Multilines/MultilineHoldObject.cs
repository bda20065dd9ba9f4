/*
 * Draws a held multiline under the holder's display matrix and builds its selection picks.
 * DrawBody(D) and DrawLeader skip objects outside the view frustum and draw only the middle point
 * when the object is below the renderer's size limit. DrawBody(D, chain) skips both of those tests
 * and always draws the full wireframe. Selection builds one temporary pick line per segment in
 * display space. The wire-line buffer pass adds nothing for multilines.
 */
using System;
using System.Collections.Generic;
using norvoTia.Objects;
using norvoTia.External.Rendering;
using norvoTia.sdGeometry;
using norvoTia.Constants;

namespace Drawing.Multilines
{
/// <summary>
/// Holder for an sdMline, drawn as wireframe. It also builds per-segment pick lines for selection.
/// </summary>
[Serializable]
[System.ComponentModel.LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    class MultilineHoldObject : sdHoldObj
    {
        /// <summary>
        /// Creation counter only; nothing here decrements it.
        /// </summary>
        public static int MultilineHoldCount;
        #region     构造函数

        /// <summary>
        /// 带图元的构造
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public MultilineHoldObject(sdBase inObj, sdBase inHoldLine)
            : base(inObj, inHoldLine)
        {
            // Raised once per construction, for every holder created.
            MultilineHoldCount++;
            // Both links are set after the base constructor has run, so these arguments replace
            // anything the base stored.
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

            sdMline Mline = this.pObj as sdMline;

            // Outside the view frustum the method returns before drawing anything, not even the
            // middle point.
            if (this.CheckFrustumStatus(D) == false)
                return;

            // Below the size limit the multiline collapses to its middle point, and the matrix
            // push is skipped on that branch.
            if (screenSize < D.TooSmallLimit)
            {
                D.DrawSinglePoint(this.middlePoint);
            }
            else
            {
                // The push and pop must stay paired around MultMatrix16 so the display matrix does
                // not carry over to the next object drawn.
                D.PushMatrix();
                D.MultMatrix16(this.displayMat);
                Mline.DrawWireframe();
                D.PopMatrix();
            }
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

            sdMline Mline = this.pObj as sdMline;

            if (this.CheckFrustumStatus(D) == false)
                return;


            if (chain)
            {
                // The colour is set before the size test, so when chain is true the middle-point
                // fallback is also drawn in the chain colour.
                this.SetColor(D);
            }
            if (screenSize < D.TooSmallLimit)
            {
                D.DrawSinglePoint(this.middlePoint);
                // Returning here skips the push, so no pop is needed on this branch.
                return;
            }
            D.PushMatrix();
            D.MultMatrix16(this.displayMat);
            // The wireframe is always drawn once first; the line-type branches then draw it again,
            // or add the pen-width version for by-block without pattern points.
            Mline.DrawWireframe();
            if (Mline.LineTypePtr.ByLineType == ByType.ByBlock)
            {
                if (patternStartPoints != null && patternEndPoints != null)
                    Mline.DrawWireframe();
                else
                    Mline.DrawWithPenWidth(D);
            }
            else if (Mline.LineTypePtr.ByLineType == ByType.ByLayer)
            {
                Mline.DrawWireframe();
            }
            else
                Mline.DrawWireframe();
            D.PopMatrix();
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal override void DrawBody(IRenderer D, bool chain)
        {
            if (IsEffectivelyFrozen())
                return;

            sdMline Mline = this.pObj as sdMline;

            // This path has no frustum or size check, so even a tiny multiline is drawn as a full
            // wireframe.
            if (chain)
            {
                this.SetColor(D);
            }
            D.PushMatrix();
            D.MultMatrix16(this.displayMat);
            Mline.DrawWireframe();
            if (Mline.LineTypePtr.ByLineType == ByType.ByBlock)
            {
                if (patternStartPoints != null && patternEndPoints != null)
                    Mline.DrawWireframe();
                else
                    Mline.DrawWithPenWidth(D);
            }
            else if (Mline.LineTypePtr.ByLineType == ByType.ByLayer)
            {
                Mline.DrawWireframe();
            }
            else
                Mline.DrawWireframe();
            D.PopMatrix();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal override void DrawForSelectionPoint(IRenderer D, List<sdSelectBase> ExtraS)
        {
            // Unlike the draw paths, this method checks neither the frozen state nor the display
            // status before building picks.
            sdMline Mline = this.pObj as sdMline;
            // One temporary pick line per consecutive vertex pair in display space; fewer than two
            // vertices give no picks.
            for (int i = 0; i < Mline.VertexList.Count - 1; i++)
            {
                Point3D[] points = new Point3D[2];
                points[0] = Mline.VertexList[i];
                points[1] = Mline.VertexList[i + 1];
                // Each segment's end points are transformed by the holder's display matrix, so the
                // picks lie in the same space as the drawn wireframe. For four vertices the loop
                // makes three pick lines, from 0 to 1, 1 to 2 and 2 to 3.
                this.GetDisplayMatrix().TransFormPts(points);
                sdSelectLine tempLine = new sdSelectLine(points[0], points[1]);
                // Every pick line receives the same renderer and the same shared ExtraS list.
                tempLine.PickExtra(D, ExtraS);
            }
        }
        /// <summary>
        /// Adds no floats and leaves both offsets unchanged, so multilines take no space in the
        /// wire buffers.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal override void BuildWireLines(float[] vertList, float[] colorList, ref int vertOffset, ref int indOffset, sdMatrix outerMat)
        {

        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
static MultilineHoldObject()
        {
            // The license is checked once, at type initialisation, so a failure surfaces as a
            // TypeInitializationException the first time the type is used.
            System.ComponentModel.LicenseManager.Validate(typeof(MultilineHoldObject));
        }

    }
}
