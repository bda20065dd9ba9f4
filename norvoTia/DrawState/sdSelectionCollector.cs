/*
 * Sorts drawable objects into per-style lists and then draws those lists through the draw area's
 * renderer. Collect passes each non-null, unfrozen object to that object's own ExportTo, which
 * decides which DrawLists buckets it joins. The render methods then walk the buckets. Wire and
 * flat passes run with lighting off, and shaded and Gouraud passes run with lighting on. The lists
 * keep their contents between calls until ClearLists or SubmitLists empties them. Release tears
 * down the cache, the lists and the draw area reference.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections.Generic;

using norvoTia.Objects;
using norvoTia.Tools;
using norvoTia.Main;
using norvoTia.External.Rendering;

namespace DrawState {
    /// <summary>
    /// Holds the buckets one collection pass fills. Annotations is an untyped ArrayList, and
    /// RenderAnnotations casts each of its entries to DimensionArrow.
    /// </summary>
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    class DrawLists {
        public ArrayList Annotations;
        public List<sdBase> PlainObjects;
        public List<sdBase> FlatObjects;
        public List<sdBase> WireObjects;
        public List<sdBase> ShadedObjects;
        public List<sdBase> GouraudObjects;
        /// <summary>
        /// All six lists start empty rather than null, so the render loops can read Count straight
        /// away.
        /// </summary>
        public DrawLists() {
            Annotations = new ArrayList();

            PlainObjects = new List<sdBase>();
            FlatObjects = new List<sdBase>();
            WireObjects = new List<sdBase>();
            ShadedObjects = new List<sdBase>();
            GouraudObjects = new List<sdBase>();
        }

        /// <summary>
        /// Runs once before the type is first used. LicenseManager.Validate throws a
        /// LicenseException when no valid license is found, and that leaves the type unusable.
        /// </summary>
        static DrawLists() {
            LicenseManager.Validate(typeof(DrawLists));
        }

        /// <summary>
        /// Empties each list and then drops it. After this every list field is null, so the
        /// instance can no longer be collected into or drawn. Release calls it as its last step on
        /// the lists.
        /// </summary>
        public void ClearAll() {
            Annotations.Clear();
            Annotations = null;

            PlainObjects.Clear();
            PlainObjects = null;
            FlatObjects.Clear();
            FlatObjects = null;
            WireObjects.Clear();
            WireObjects = null;
            ShadedObjects.Clear();
            ShadedObjects = null;
            GouraudObjects.Clear();
            GouraudObjects = null;

        }
    }
}

namespace Rendering {
    [Serializable]
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    class SceneRenderer {
        /// <summary>
        /// Built from the same draw area as the renderer uses. Release releases it before dropping
        /// the reference.
        /// </summary>
        Helpers.RenderCache renderCache;
        internal DrawState.DrawLists Lists;
        sdDrawArea drawArea;

        internal SceneRenderer( sdDrawArea area) {
            Lists = new DrawState.DrawLists();
            drawArea = area;
            renderCache = new Helpers.RenderCache(area);
        }

        static SceneRenderer() {
            LicenseManager.Validate(typeof(SceneRenderer));
        }

        /// <summary>
        /// Null and frozen objects are skipped. Bucket choice lives in the object's ExportTo, so a
        /// new object type picks its lists there rather than here.
        /// </summary>
        public void Collect( sdBase obj) {
            if (obj == null) {
                return;
            }
            if (obj.Frozen) {
                return;
            }
            obj.ExportTo(Lists);
        }

        /// <summary>
        /// Empties the lists but keeps them allocated, so the same instances are reused for the
        /// next collection pass.
        /// </summary>
        public void ClearLists() {
            Lists.Annotations.Clear();
            Lists.FlatObjects.Clear();
            Lists.ShadedObjects.Clear();
            Lists.GouraudObjects.Clear();
            Lists.WireObjects.Clear();
            Lists.PlainObjects.Clear();
        }

        /// <summary>
        /// Empties the same six lists as ClearLists and leaves them allocated.
        /// </summary>
        public void SubmitLists() {
            Lists.Annotations.Clear();
            Lists.FlatObjects.Clear();
            Lists.ShadedObjects.Clear();
            Lists.GouraudObjects.Clear();
            Lists.WireObjects.Clear();
            Lists.PlainObjects.Clear();
        }

        /// <summary>
        /// Returns at once when drawArea.Objects2 is empty, so in that case the wire, shaded and
        /// Gouraud lists are not drawn either. None of the passes here checks IsHidden. Objects2
        /// entries and wireframes are drawn unlit. Then stippling is turned off and lighting on
        /// before the material-coloured shaded and Gouraud passes.
        /// </summary>
        internal void RenderSelected() {
            List<sdBase> selectedObjects = drawArea.Objects2;
            if (selectedObjects.Count == 0) return;

            drawArea.Renderer.DisableLight();
            int icbuff = selectedObjects.Count;
            for (int iii = 0; iii < icbuff; iii++) {
                sdBase aobj = selectedObjects[iii];
                aobj.DrawWithAssign(drawArea.Renderer, 0);
            }

            for (int iii = 0; iii < Lists.WireObjects.Count; iii++) {
                sdBase aobj = Lists.WireObjects[iii];
                aobj.DrawWireframe();
            }
            drawArea.Renderer.DisablePolygonStipple();
            drawArea.Renderer.EnableLight();
            for (int iii = 0; iii < Lists.ShadedObjects.Count; iii++) {
                // Entries that do not implement IShadedMesh are passed over without a draw.
                // Otherwise the material colour comes from the object's LineColor before
                // DrawShadedObj.
                if (Lists.ShadedObjects[iii] is Normals.IShadedMesh) {
                    drawArea.Renderer.MaterialColor(Lists.ShadedObjects[iii].LineColor._colorOgl);
                    ((Lists.ShadedObjects[iii] as Normals.IShadedMesh)).DrawShadedObj(drawArea.Renderer);
                }
            }
            for (int iii = 0; iii < Lists.GouraudObjects.Count; iii++) {
                if (Lists.GouraudObjects[iii] is Drawing2.GouraudObject) {
                    drawArea.Renderer.MaterialColor(Lists.GouraudObjects[iii].LineColor._colorOgl);
                    ((Lists.GouraudObjects[iii] as Drawing2.GouraudObject)).DrawGouroundObj(drawArea.Renderer);
                }
            }
        }
        /// <summary>
        /// Calls RenderShaded on every flat object, hidden ones included. It changes no lighting
        /// state, so the caller's current state applies.
        /// </summary>
        internal void RenderFlat() {
            IRenderer irEngine = drawArea.Renderer;
            for (int iii = 0; iii < Lists.FlatObjects.Count; iii++) {
                sdBase aobj = Lists.FlatObjects[iii];
                aobj.RenderShaded(drawArea.Renderer);
            }
        }

        /// <summary>
        /// Turns lighting off and then draws as wireframes, in their line colour, only the flat
        /// objects that are not hidden and that IsVisibleIn reports visible for this renderer.
        /// </summary>
        internal void RenderFlatVisible() {
            IRenderer irEngine = drawArea.Renderer;
            irEngine.DisableLight();

            for (int iii = 0; iii < Lists.FlatObjects.Count; iii++) {
                sdBase aobj = Lists.FlatObjects[iii];
                if (aobj.IsHidden) { continue; }
                if (aobj.IsVisibleIn(irEngine)) {
                    drawArea.Renderer.Set2DColor(aobj.LineColor._colorOgl);
                    aobj.DrawWireframe();
                }
            }
        }
        /// <summary>
        /// Turns lighting on before the arrows are drawn.
        /// </summary>
        internal void RenderAnnotations() {
            IRenderer irEngine = drawArea.Renderer;
            irEngine.EnableLight();

            for (int iii = 0; iii < Lists.Annotations.Count; iii++) {
                ArrowSymbols.Primary.DimensionArrow aobj = Lists.Annotations[iii] as ArrowSymbols.Primary.DimensionArrow;
                aobj.RenderArrow(drawArea.Renderer);
            }
        }

        /// <summary>
        /// A true ifsh draws every wire object, and a false one skips hidden ones. For example,
        /// three objects with one hidden give three draws for true and two for false.
        /// </summary>
        internal void DrawWireObjects(bool ifsh) {
            IRenderer irEngine = drawArea.Renderer;

            if (ifsh) {
                for (int iii = 0; iii < Lists.WireObjects.Count; iii++) {
                    sdBase aobj = Lists.WireObjects[iii];
                    drawArea.Renderer.Set2DColor(aobj.LineColor._colorOgl);
                    aobj.DrawWireframe();
                }
            }
            else {
                for (int iii = 0; iii < Lists.WireObjects.Count; iii++) {
                    sdBase aobj = Lists.WireObjects[iii];
                    if (aobj.IsHidden) continue;
                    drawArea.Renderer.Set2DColor(aobj.LineColor._colorOgl);
                    aobj.DrawWireframe();
                }
            }
        }

        /// <summary>
        /// The flag sense here is the reverse of DrawWireObjects. A false ifsh draws every shaded
        /// mesh, and a true one skips hidden entries.
        /// </summary>
        public void DrawShadedObjects(bool ifsh) {
            IRenderer irEngine = drawArea.Renderer;

            if (ifsh == false) {
                for (int iii = 0; iii < Lists.ShadedObjects.Count; iii++) {
                    if (Lists.ShadedObjects[iii] is Normals.IShadedMesh) {
                        drawArea.Renderer.MaterialColor(Lists.ShadedObjects[iii].LineColor._colorOgl);
                        ((Lists.ShadedObjects[iii] as Normals.IShadedMesh)).DrawShadedObj(drawArea.Renderer);
                    }
                }
            }
            else {
                for (int iii = 0; iii < Lists.ShadedObjects.Count; iii++) {
                    if (Lists.ShadedObjects[iii].IsHidden) continue;
                    if (Lists.ShadedObjects[iii] is Normals.IShadedMesh) {
                        drawArea.Renderer.MaterialColor(Lists.ShadedObjects[iii].LineColor._colorOgl);
                        ((Lists.ShadedObjects[iii] as Normals.IShadedMesh)).DrawShadedObj(drawArea.Renderer);
                    }
                }
            }
        }

        /// <summary>
        /// A false ifsh skips hidden Gouraud objects, and a true one draws them all. This matches
        /// DrawWireObjects, not DrawShadedObjects.
        /// </summary>
        public void DrawGouraudObjects(bool ifsh) {
            IRenderer irEngine = drawArea.Renderer;

            if (ifsh == false) {
                for (int iii = 0; iii < Lists.GouraudObjects.Count; iii++) {
                    if (Lists.GouraudObjects[iii].IsHidden) continue;
                    if (Lists.GouraudObjects[iii] is Drawing2.GouraudObject) {
                        drawArea.Renderer.MaterialColor(Lists.GouraudObjects[iii].LineColor._colorOgl);
                        ((Lists.GouraudObjects[iii] as Drawing2.GouraudObject)).DrawGouroundObj(drawArea.Renderer);
                    }
                }
            }
            else {
                for (int iii = 0; iii < Lists.GouraudObjects.Count; iii++) {
                    if (Lists.GouraudObjects[iii] is Drawing2.GouraudObject) {
                        drawArea.Renderer.MaterialColor(Lists.GouraudObjects[iii].LineColor._colorOgl);
                        ((Lists.GouraudObjects[iii] as Drawing2.GouraudObject)).DrawGouroundObj(drawArea.Renderer);
                    }
                }
            }
        }

        /// <summary>
        /// Also returns early when drawArea.Objects2 is empty, yet it never draws the Objects2
        /// entries themselves. Every pass here skips hidden objects. The order is: unlit wires,
        /// RenderFlatVisible (also unlit), stippling off, lighting on, then shaded and then
        /// Gouraud.
        /// </summary>
        internal void RenderAllObjects() {
            List<sdBase> selectedObjects = drawArea.Objects2;
            if (selectedObjects.Count == 0) return;

            drawArea.Renderer.DisableLight();
            int icbuff = selectedObjects.Count;
            for (int iii = 0; iii < Lists.WireObjects.Count; iii++) {
                sdBase aobj = Lists.WireObjects[iii];
                if (aobj.IsHidden) continue;
                drawArea.Renderer.Set2DColor(aobj.LineColor._colorOgl);
                aobj.DrawWireframe();
            }
            RenderFlatVisible();
            drawArea.Renderer.DisablePolygonStipple();
            drawArea.Renderer.EnableLight();

            for (int iii = 0; iii < Lists.ShadedObjects.Count; iii++) {
                if (Lists.ShadedObjects[iii].IsHidden) continue;
                if (Lists.ShadedObjects[iii] is Normals.IShadedMesh) {
                    drawArea.Renderer.MaterialColor(Lists.ShadedObjects[iii].LineColor._colorOgl);
                    ((Lists.ShadedObjects[iii] as Normals.IShadedMesh)).DrawShadedObj(drawArea.Renderer);
                }
            }
            for (int iii = 0; iii < Lists.GouraudObjects.Count; iii++) {
                if (Lists.GouraudObjects[iii].IsHidden) continue;
                if (Lists.GouraudObjects[iii] is Drawing2.GouraudObject) {
                    drawArea.Renderer.MaterialColor(Lists.GouraudObjects[iii].LineColor._colorOgl);
                    ((Lists.GouraudObjects[iii] as Drawing2.GouraudObject)).DrawGouroundObj(drawArea.Renderer);
                }
            }
        }

        /// <summary>
        /// Frees the cache first, then drops the draw area, then empties and drops the lists. Once
        /// this runs, the instance cannot render or collect again.
        /// </summary>
        internal void Release() {
            renderCache.Release();
            renderCache = null;

            drawArea = null;

            Lists.ClearAll();
            Lists = null;
        }
    }
}
