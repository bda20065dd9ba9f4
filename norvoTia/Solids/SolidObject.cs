/*
 * Places a solid entity held in pObj in the scene and also acts as a GouraudObject. Drawing checks
 * whether the solid is frozen, optionally culls it and falls back to a point when it is small,
 * then pushes displayMat, draws and pops. applyColor decides both whether the line colour is set
 * and whether the entity renders shaded or plain. Of the GouraudObject methods only
 * DrawPolyfaceFast draws, by calling DrawWithLod; the rest are empty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using norvoTia.Constants;
using norvoTia.External;
using norvoTia.External.External;
using norvoTia.sdGeometry;
using Licensing3;

namespace Solids
{
    [Serializable]
    [LicenseProvider(typeof(LicenseKeyProvider))]
    internal class SolidObject :  norvoTia.Objects.sdHoldObj, Drawing2.GouraudObject
    { 
        public static int SolidCount;
        /// <summary>
        /// The constructor starts this as an empty list. The setter stores whatever reference it is
        /// given, null included.
        /// </summary>
        private List<int> indices;

        public List<int> GetIndices() { return indices; } public void SetIndices(List<int> value) { indices = value; }
        
        public SolidObject(norvoTia.Objects.sdBase parent, norvoTia.Objects.sdBase top) : base(parent, top)
        {
            indices = new List<int>();
            SolidCount ++;
            parentObj = parent;
            topParent = top;
        }
        
        internal override void DrawBody(norvoTia.External.Rendering.IRenderer renderer)
        {
            if (IsEffectivelyFrozen())
                return;
            var sdS = (norvoTia.Objects.sdSolid)pObj;
            if (!CheckFrustumStatus(renderer))
                return;
            if (screenSize < renderer.TooSmallLimit)
            {
                renderer.DrawSinglePoint(middlePoint);
                return;
            }
            renderer.PushMatrix();
            renderer.MultMatrix16(displayMat);
            sdS.DrawBody(renderer);
            renderer.PopMatrix();
        }

        /// <summary>
        /// This overload does no culling or size test, so it draws unless frozen.
        /// </summary>
        internal override void DrawBody(norvoTia.External.Rendering.IRenderer renderer, bool applyColor)
        {
            if (IsEffectivelyFrozen())
                return;
            var sdS = (norvoTia.Objects.sdSolid)pObj;
            if (applyColor)
                renderer.Set2DColor(sdS.LineColor._colorOgl);
            renderer.PushMatrix();
            renderer.MultMatrix16(displayMat);
            // With applyColor the solid is rendered shaded through RenderShaded; without it,
            // plainly through DrawBody.
            if (applyColor)
                sdS.RenderShaded(renderer);
            else
                sdS.DrawBody(renderer);
            renderer.PopMatrix();
        }

        /// <summary>
        /// Matches the two-argument DrawBody but adds culling and the small-size fallback. Colour
        /// is set before the size test, so the fallback point is coloured too.
        /// </summary>
        internal override void DrawWithLod(norvoTia.External.Rendering.IRenderer renderer, bool applyColor)
        {
            if (IsEffectivelyFrozen())
                return;
            var sdS = (norvoTia.Objects.sdSolid)pObj;
            if (!CheckFrustumStatus(renderer))
                return;
            if (applyColor)
                renderer.Set2DColor(sdS.LineColor._colorOgl);
            if (screenSize < renderer.TooSmallLimit)
            {
                renderer.DrawSinglePoint(middlePoint);
                return;
            }
            renderer.PushMatrix();
            renderer.MultMatrix16(displayMat);
            if (applyColor)
                sdS.RenderShaded(renderer);
            else
                sdS.DrawBody(renderer);
            renderer.PopMatrix();
        }
        internal override bool HasComplexLineStyle()
        {
            return true;
        }
        
        /// <summary>
        /// Solids add nothing to the pattern vertex count.
        /// </summary>
        internal override void CountPatternVertices(ref int count) {}
        
        public void DrawWireEx(norvoTia.External.Rendering.IRenderer renderer)
        {
        }

        public bool DrawPolyfaceFast(norvoTia.External.Rendering.IRenderer renderer)
        {
            // Returns true even when DrawWithLod exits early because the solid is frozen, culled
            // or tiny.
            DrawWithLod(renderer, true);
            return true;
        }

        /// <summary>
        /// Like the other empty GouraudObject methods here, this draws nothing.
        /// </summary>
        public void DrawGouroundObj(norvoTia.External.Rendering.IRenderer renderer)
        {
        }

        public void DrawShadedObj(norvoTia.External.Rendering.IRenderer renderer)
        {
        }

        public void DrawReflection(norvoTia.External.Rendering.IRenderer renderer)
        {
        }

        public void DrawShadow(norvoTia.External.Rendering.IRenderer renderer)
        {
        }

        public void DrawShadowStencil(norvoTia.External.Rendering.IRenderer renderer)
        {
        }

        static SolidObject()
        {
            // If validation throws here, the type fails with TypeInitializationException on every
            // later use.
            LicenseManager.Validate(typeof(SolidObject));
        }

    }
}
