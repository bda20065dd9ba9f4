/*
 * Draws a translucent white fill over the drawing area and renders reflections of cached objects,
 * as one IPolyhatch implementation. The constructor fixes the fill's alpha from the area's
 * settings. DrawHatchPatern paints the fill, and DrawAllObject walks three RenderCache lists in
 * turn.
 */
using Helpers;
using System;
using System.Linq;
using Drawing2;
using norvoTia.External.Rendering;
using System.Drawing;
using System.Security.Cryptography;
using System.Windows.Forms;
using norvoTia.Main;
namespace Hatching
{
    [System.ComponentModel.LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    internal class BackgroundHatch : IPolyhatch
    {
        /// <summary>
        /// Alpha for the fill. The constructor replaces the default with the area's GroundOpacity,
        /// capped at 255, so a GroundOpacity of 300 becomes 255.
        /// </summary>
        internal int hatchOpacity;

        sdDrawArea drawArea;

        RenderCache renderCache;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal BackgroundHatch(RenderCache cache, sdDrawArea area)
        {
            hatchOpacity = 178; // 70% alpha

            renderCache = cache;

            drawArea = area;

            if (area.GlobalVisualProperty != null)
            {
                hatchOpacity = Math.Min(area.GlobalVisualProperty.GroundOpacity, 255);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static BackgroundHatch()
        {
            System.ComponentModel.LicenseManager.Validate(typeof(BackgroundHatch));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void IPolyhatch.DrawHatchPatern(IRenderer renderer)
        {
            // Depth testing is switched off so depth values already in the buffer cannot reject
            // the 2D fill, then switched back on for later drawing.
            renderer.DisableDepthTest();
            renderer.FillRect2D(Color.FromArgb(hatchOpacity, Color.White), 0, 0, drawArea.ScaleX, drawArea.ClientHeight);
            renderer.EnableDepthTest();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void IPolyhatch.DrawAllObject(IRenderer renderer)
        {
            for (int i = 0; i < renderCache.gouraudObjects.Count; i++)
            {
                renderCache.gouraudObjects[i].DrawReflection(renderer);
            }

            // Each insert is cast to GouraudObject, so an entry of another type throws
            // InvalidCastException and the remaining draws in this call do not run.
            for (int i = 0; i < renderCache.inserts.Count; i++)
            {
                ((GouraudObject)renderCache.inserts[i]).DrawReflection(renderer);
            }

            for (int i = 0; i < renderCache.reflectionDrawables.Count; i++)
            {
                renderCache.reflectionDrawables[i].DrawTransformed(renderer);
            }
        }
    }
}
