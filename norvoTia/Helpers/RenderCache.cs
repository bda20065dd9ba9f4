/*
 * Sorts a drawing's objects into per-category lists and packed mesh buffers, then draws them in
 * passes: shadows, reflections, opaque meshes, unlit objects, inserts, transparent meshes,
 * wireframes, and buffered faces and wires. The sort and build methods fill the shared lists and
 * buffers, and the draw methods only read them, so a sort or build must run before drawing or the
 * previous contents are drawn again. Rebuilding is gated by the rebuildPending flag, which starts
 * true and is cleared only by the Build methods. Two routines write to unlitObjects with different
 * rules, SortObjects or SortVisibleObjects and CollectUnlitObjects, so whichever ran last decides
 * its contents. Several draw passes also find the view direction at the screen centre and compare
 * it with the ground normal to decide whether shadows or reflections are drawn.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Helpers
{
    using Drawing2;
    using Licensing3;
    using System.ComponentModel;

    /// <summary>
    /// Per-draw-area cache of sorted objects and mesh buffers. The license attribute supplies the
    /// provider that the static constructor validates against before the type can be used.
    /// </summary>
    [Serializable]
    [LicenseProviderAttribute(typeof(LicenseKeyProvider))]
    class RenderCache
    {
        internal bool isBuilt;

        /// <summary>
        /// Packed face geometry built by BuildFromBases. Every draw path checks VertexBuffer for
        /// null first, so faces are skipped until a build has filled it.
        /// </summary>
        internal DxfExport.FaceMeshes.FaceMeshBuffer faceMeshBuffer;

        /// <summary>
        /// Packed line geometry built by BuildLineWires and drawn by DrawWires and DrawSelection.
        /// </summary>
        internal DxfExport.WireMeshes.WireMeshBuffer wireMeshBuffer;

        /// <summary>
        /// Only its needsRebuild flag is touched here, through the NeedsRebuild setter.
        /// </summary>
        internal Rendering.Batching.RenderBatch renderBatch;

        /// <summary>
        /// True when the lists and buffers must be rebuilt. The constructor sets it, and Build,
        /// BuildMeshes and BuildAll clear it. SortObjects and SortVisibleObjects read it but leave
        /// it set.
        /// </summary>
        internal bool rebuildPending;

        /// <summary>
        /// Text, attribute, multiline-text and bitmap-text objects that are not frozen, filled by
        /// CollectTextObjects and drawn by DrawTexts.
        /// </summary>
        internal List<norvoTia.Objects.sdBase> textObjects;

        internal List<norvoTia.Objects.sdBase> auxiliaryObjects;

        /// <summary>
        /// Objects drawn without lighting. The sort methods fill it with every object that is not
        /// an insert, a GouraudObject or an sd3DFace, while CollectUnlitObjects fills it by
        /// interface, pen width and line pattern.
        /// </summary>
        internal List<norvoTia.Objects.sdBase> unlitObjects;

        /// <summary>
        /// Objects that implement ILit, filled by CollectLitObjects and drawn with lighting on in
        /// DrawLit.
        /// </summary>
        internal List<norvoTia.Objects.sdBase> litObjects;

        /// <summary>
        /// Gouraud meshes whose line colour alpha is below 0.9, plus any that inserts add through
        /// CollectShadowCasters. They are drawn after opaque geometry with transparency on.
        /// </summary>
        internal List<GouraudObject> transparentMeshes;

        /// <summary>
        /// Gouraud meshes whose alpha is 0.9 or more, plus any that inserts add. Drawn first with
        /// polygon offset in Draw.
        /// </summary>
        internal List<GouraudObject> opaqueMeshes;

        /// <summary>
        /// Every top-level GouraudObject regardless of alpha. It is used for shadow and reflection
        /// passes, which do not care about transparency.
        /// </summary>
        internal List<GouraudObject> gouraudObjects;

        /// <summary>
        /// Insert objects found by the sort methods. Shadow and reflection passes cast each one to
        /// GouraudObject, so any insert reaching them must also be one, or the cast throws
        /// InvalidCastException.
        /// </summary>
        internal List<norvoTia.Objects.sdInsert> inserts;

        /// <summary>
        /// Grey level used for the red, green and blue of the shadow colour in DrawShadows.
        /// </summary>
        private float shadowGray;

        /// <summary>
        /// Base shadow opacity, multiplied by the alpha passed to DrawShadows.
        /// </summary>
        private float shadowAlpha;

        internal float groundOpacity;

        /// <summary>
        /// Factor and units pair handed to glPolygonOffset before opaque meshes are drawn in Draw.
        /// </summary>
        private float polygonOffsetFactor;

        private float polygonOffsetUnits;

        /// <summary>
        /// Set by Draw to tell callers whether the reflection pass ran during the last frame.
        /// </summary>
        internal bool reflectionDrawn;

        /// <summary>
        /// Cut-off for the dot product of the normalised view direction and the ground normal. Draw
        /// draws reflections only when the dot product is below this value.
        /// </summary>
        private double reflectionThreshold;

        private bool fogEnabled;

        private float lineWidth;

        private float pointSize;

        private int[] fogModes;

        private float fogDensity;

        private float[] fogColor;

        private int fogModeIndex;

        /// <summary>
        /// Extra drawables drawn during the reflection pass after meshes and inserts.
        /// </summary>
        internal List<Transforms2.TransformedDrawable> reflectionDrawables;

        /// <summary>
        /// Re-sorts every object, hidden or not, into the mesh, insert and unlit lists, then
        /// rebuilds the face buffer from all objects. It does nothing unless a rebuild is pending,
        /// and it leaves the flag set for a later Build to clear.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void SortObjects(List<norvoTia.Objects.sdBase> objects)
        {
            // Without a pending rebuild the lists keep whatever the previous sort produced.
            if (rebuildPending)
            {
                // Only these five lists are reset. textObjects, litObjects and auxiliaryObjects
                // keep their contents.
                unlitObjects.Clear();
                transparentMeshes.Clear();
                opaqueMeshes.Clear();
                gouraudObjects.Clear();
                inserts.Clear();

                for (int index = 0; index < objects.Count; index++)
                {
                    // The insert test comes first, so an object that is both an insert and a
                    // GouraudObject goes into inserts only and not into gouraudObjects. The insert
                    // then adds its own shadow-casting meshes to the transparent and opaque lists.
                    if (objects[index] is norvoTia.Objects.sdInsert)
                    {
                        inserts.Add(objects[index] as norvoTia.Objects.sdInsert);
                        (objects[index] as norvoTia.Objects.sdInsert).CollectShadowCasters(transparentMeshes, opaqueMeshes);
                    }
                    else if (objects[index] is GouraudObject)
                    {
                        // Index 3 of the OpenGL colour is alpha. For example, 0.85 sends the mesh
                        // to the transparent list, while 0.9 or 1.0 sends it to the opaque list.
                        if (objects[index].LineColor._colorOgl[3] < 0.9)
                        {
                            transparentMeshes.Add(objects[index] as GouraudObject);
                        }
                        else
                        {
                            opaqueMeshes.Add(objects[index] as GouraudObject);
                        }
                        gouraudObjects.Add(objects[index] as GouraudObject);
                    }
                    else if (!(objects[index] is norvoTia.Objects.sd3DFace))
                    {
                        unlitObjects.Add(objects[index]);
                    }
                }

                // Passing false builds the face buffer from hidden objects as well.
                faceMeshBuffer.BuildFromBases(objects, false);
            }
        }

        /// <summary>
        /// Same sort as SortObjects, but objects whose IsHidden is true are skipped in every list.
        /// visibleOnly is only passed on to the face-buffer build.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void SortVisibleObjects(List<norvoTia.Objects.sdBase> objects, bool visibleOnly)
        {
            if (rebuildPending)
            {
                unlitObjects.Clear();
                transparentMeshes.Clear();
                opaqueMeshes.Clear();
                gouraudObjects.Clear();
                inserts.Clear();

                for (int index = 0; index < objects.Count; index++)
                {
                    // This hidden test runs whatever visibleOnly is, so the lists never hold
                    // hidden objects even when the face buffer is built from all objects.
                    if (!objects[index].IsHidden)
                    {
                        if (objects[index] is norvoTia.Objects.sdInsert)
                        {
                            inserts.Add(objects[index] as norvoTia.Objects.sdInsert);
                            (objects[index] as norvoTia.Objects.sdInsert).CollectShadowCasters(transparentMeshes, opaqueMeshes);
                        }
                        else if (objects[index] is GouraudObject)
                        {
                            if (objects[index].LineColor._colorOgl[3] < 0.9)
                            {
                                transparentMeshes.Add(objects[index] as GouraudObject);
                            }
                            else
                            {
                                opaqueMeshes.Add(objects[index] as GouraudObject);
                            }
                            gouraudObjects.Add(objects[index] as GouraudObject);
                        }
                        else if (!(objects[index] is norvoTia.Objects.sd3DFace))
                        {
                            unlitObjects.Add(objects[index]);
                        }
                    }
                }

                // The face buffer honours visibleOnly, so with false it can hold faces from
                // objects that the lists above skipped.
                faceMeshBuffer.BuildFromBases(objects, visibleOnly);
            }
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void PrepareRenderer(norvoTia.External.Rendering.IRenderer renderer)
        {

        }

        /// <summary>
        /// Draws stencil shadows on each ground, handing each ground only the inserts tagged with
        /// its index. Nothing is drawn unless the view looks against the main ground's normal.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void DrawGroundShadows(norvoTia.Main.sdDrawArea drawArea, float alpha)
        {
            // The screen-centre point is unprojected at depths 0.01 and 0.99 to get two world
            // points on the line of sight through the middle of the view.
            var center = new norvoTia.sdGeometry.Point2D(drawArea.ScaleX / 2, drawArea.ClientHeight / 2);

            var ray = new norvoTia.sdGeometry.Point3D[2];
            ray[0] = new norvoTia.sdGeometry.Point3D(center.X, center.Y, 0.01);
            ray[0] = drawArea.Renderer.GetWorldPointEx(ray[0], drawArea.ActiveView);
            ray[1] = new norvoTia.sdGeometry.Point3D(center.X, center.Y, 0.99);
            ray[1] = drawArea.Renderer.GetWorldPointEx(ray[1], drawArea.ActiveView);

            // direction runs from the near point to the far point. It is not normalised here, so
            // only the sign of the dot product is used.
            var direction = ray[1] - ray[0];
            var groundNormal = drawArea.Ground.plane.normal();
            var dot = norvoTia.sdGeometry.sdMath.Dot(direction, groundNormal);

            // A negative dot means the view direction opposes the ground normal. For example, a
            // direction of (0,0,-5) against a normal of (0,0,1) gives -5 and shadows are drawn,
            // while a view from below gives a positive value and nothing is drawn.
            if (dot < 0)
            {
                for (int groundIndex = 0; groundIndex < drawArea.Grounds.Count; groundIndex++)
                {
                    var meshes = new List<GouraudObject>();
                    var groundInserts = new List<norvoTia.Objects.sdInsert>();

                    // An insert whose attribute ids contain, for example, 0 and 2 is passed to
                    // both ground 0 and ground 2. An insert with no matching id reaches no ground.
                    for (int insertIndex = 0; insertIndex < inserts.Count; insertIndex++)
                    {
                        if (inserts[insertIndex].GetAttributeIds().Contains(groundIndex))
                        {
                            groundInserts.Add(inserts[insertIndex]);
                        }
                    }

                    // meshes is always passed empty, so only the per-ground insert list varies
                    // between calls.
                    drawArea.Grounds[groundIndex].RenderStencilShadows(drawArea, alpha, meshes, groundInserts);
                }
            }
        }

        /// <summary>
        /// Draws projected shadows of all Gouraud meshes and inserts in one flat colour, using the
        /// same view-versus-ground test as DrawGroundShadows. It sets and then resets the renderer
        /// state around the draw calls.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void DrawShadows(norvoTia.Main.sdDrawArea drawArea, float alpha)
        {
            var renderer = drawArea.Renderer;
            var center = new norvoTia.sdGeometry.Point2D(drawArea.ScaleX / 2, drawArea.ClientHeight / 2);

            var ray = new norvoTia.sdGeometry.Point3D[2];
            ray[0] = new norvoTia.sdGeometry.Point3D(center.X, center.Y, 0.01);
            ray[0] = renderer.GetWorldPointEx(ray[0], drawArea.ActiveView);
            ray[1] = new norvoTia.sdGeometry.Point3D(center.X, center.Y, 0.99);
            ray[1] = renderer.GetWorldPointEx(ray[1], drawArea.ActiveView);

            var direction = ray[1] - ray[0];
            var groundNormal = drawArea.Ground.plane.normal();
            var dot = norvoTia.sdGeometry.sdMath.Dot(direction, groundNormal);

            if (dot < 0)
            {
                var lightLine = new norvoTia.sdGeometry.Point3D[2];
                lightLine[0] = norvoTia.sdGeometry.Point3D.Zero;
                lightLine[1] = drawArea.Light1.PPosition;
                var matrix = new norvoTia.sdGeometry.sdMatrix();

                float gray = shadowGray;

                // Polygon offset and culling are enabled with CullFace(false) before any shadow is
                // drawn, and they are turned off again at the end of the method.
                renderer.EnablePolygonOffsetFill();
                renderer.EnableCulling();
                renderer.CullFace(false);

                // Line anti-aliasing is switched on only for partly transparent shadows, and it is
                // not switched off again in this method.
                if (alpha < 1)
                {
                    renderer.EnableAntiAliaseLine();
                }

                // With the defaults and alpha 0.5 the colour is {0.2, 0.2, 0.2, 0.2}, because 0.4
                // × 0.5 = 0.2 for alpha.
                renderer.Set2DColor(new float[] { gray, gray, gray, shadowAlpha * alpha });

                // Top-level meshes draw their shadows first, then inserts. Each insert is drawn
                // through a GouraudObject cast.
                for (int meshIndex = 0; meshIndex < gouraudObjects.Count; meshIndex++)
                {
                    gouraudObjects[meshIndex].DrawShadow(renderer);
                }

                for (int insertIndex = 0; insertIndex < inserts.Count; insertIndex++)
                {
                    ((GouraudObject)inserts[insertIndex]).DrawShadow(renderer);
                }

                // Leaves culling, polygon offset, blending and alpha testing off and depth writes
                // on, so later passes start from that state.
                renderer.DisableCulling();
                renderer.DisablePolygonOffset();
                renderer.DisableBlending();
                renderer.glDepthMask(true);
                renderer.DisableAlphaTest();
            }
        }

        /// <summary>
        /// Draws the same shadow geometry as DrawShadows under the same view test, but sets no
        /// colour or renderer state. The caller must set these before calling.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void DrawShadowGeometry(norvoTia.Main.sdDrawArea drawArea, float alpha)
        {
            var renderer = drawArea.Renderer;
            var center = new norvoTia.sdGeometry.Point2D(drawArea.ScaleX / 2, drawArea.ClientHeight / 2);

            var ray = new norvoTia.sdGeometry.Point3D[2];
            ray[0] = new norvoTia.sdGeometry.Point3D(center.X, center.Y, 0.01);
            ray[0] = renderer.GetWorldPointEx(ray[0], drawArea.ActiveView);
            ray[1] = new norvoTia.sdGeometry.Point3D(center.X, center.Y, 0.99);
            ray[1] = renderer.GetWorldPointEx(ray[1], drawArea.ActiveView);

            var direction = ray[1] - ray[0];
            var groundNormal = drawArea.Ground.plane.normal();
            var dot = norvoTia.sdGeometry.sdMath.Dot(direction, groundNormal);

            if (dot < 0)
            {
                for (int meshIndex = 0; meshIndex < gouraudObjects.Count; meshIndex++)
                {
                    gouraudObjects[meshIndex].DrawShadow(renderer);
                }

                for (int insertIndex = 0; insertIndex < inserts.Count; insertIndex++)
                {
                    ((GouraudObject)inserts[insertIndex]).DrawShadow(renderer);
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void DrawShadowPass(norvoTia.External.Rendering.IRenderer renderer, float alpha)
        {

        }

        /// <summary>
        /// Draws every opaque mesh through DrawPolyfaceFast and ignores its return value. No
        /// lighting or offset state is set here.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void DrawOpaqueMeshes(norvoTia.Main.sdDrawArea drawArea, bool selectedOnly)
        {
            var renderer = drawArea.Renderer;

            for (int meshIndex = 0; meshIndex < opaqueMeshes.Count; meshIndex++)
            {
                opaqueMeshes[meshIndex].DrawPolyfaceFast(renderer);
            }
        }

        /// <summary>
        /// Draws mirrored copies in a fixed order: Gouraud meshes, then inserts, then the extra
        /// reflection drawables, and last a background hatch. Draw calls it only when the view is
        /// steep enough.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void DrawReflections(norvoTia.Main.sdDrawArea drawArea)
        {
            var renderer = drawArea.Renderer;
            int meshIndex;

            for (meshIndex = 0; meshIndex < gouraudObjects.Count; meshIndex++)
            {
                gouraudObjects[meshIndex].DrawReflection(renderer);
            }

            for (int insertIndex = 0; insertIndex < inserts.Count; insertIndex++)
            {
                ((GouraudObject)inserts[insertIndex]).DrawReflection(renderer);
            }

            for (int drawableIndex = 0; drawableIndex < reflectionDrawables.Count; drawableIndex++)
            {
                reflectionDrawables[drawableIndex].DrawTransformed(renderer);
            }

            // The hatch is built from this cache and the draw area and drawn through the
            // renderer's stencil path after all reflected geometry.
            var hatch = new Hatching.BackgroundHatch(this, drawArea);
            renderer.DrawStencilObject(hatch);
        }

        /// <summary>
        /// Main frame draw. It runs an optional reflection pass, then opaque meshes with polygon
        /// offset, then unlit objects and inserts, then transparent meshes, then wireframe
        /// overlays, and last the face buffer. It can stop early when a new redraw is requested
        /// while a transformed view is drawing.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void Draw(norvoTia.Main.sdDrawArea drawArea, bool skipDraw)
        {
            var renderer = drawArea.Renderer;

            // With skipDraw set nothing is drawn and no renderer or draw-area state is changed.
            if (skipDraw)
            {
                return;
            }

            renderer.EnableLight();

            // Collects meshes that need a wireframe overlay during both mesh passes, so the
            // overlays are drawn together after the transparent pass.
            var wireMeshes = new List<GouraudObject>();

            var center = new norvoTia.sdGeometry.Point2D(drawArea.ScaleX / 2, drawArea.ClientHeight / 2);

            var ray = new norvoTia.sdGeometry.Point3D[2];
            ray[0] = new norvoTia.sdGeometry.Point3D(center.X, center.Y, 0.01);
            ray[0] = renderer.GetWorldPointEx(ray[0], drawArea.ActiveView);
            ray[1] = new norvoTia.sdGeometry.Point3D(center.X, center.Y, 0.99);
            ray[1] = renderer.GetWorldPointEx(ray[1], drawArea.ActiveView);

            var direction = ray[1] - ray[0];
            // Normalising here makes the dot product the cosine of the angle between view and
            // normal, so it can be compared with reflectionThreshold.
            direction.Normalize();

            var groundNormal = drawArea.Ground.plane.normal();
            var dot = norvoTia.sdGeometry.sdMath.Dot(direction, groundNormal);
            reflectionDrawn = false;

            // With a threshold of -0.05, a straight-down view (dot -1) draws reflections, while a
            // nearly level view (dot -0.03) does not, and reflectionDrawn stays false.
            if (dot < reflectionThreshold)
            {
                reflectionDrawn = true;
                DrawReflections(drawArea);
            }

            renderer.EnableLight();
            // The offset pushes filled polygons back in depth so that wireframe lines drawn later
            // over the same faces are not hidden by them.
            renderer.EnablePolygonOffsetFill();
            renderer.glPolygonOffset(polygonOffsetFactor, polygonOffsetUnits);

            for (int meshIndex = 0; meshIndex < opaqueMeshes.Count; meshIndex++)
            {
                // The && order means an overlay is queued only when DrawPolyfaceFast returns true
                // and the mesh implements IShadingstatus with WireFrameOn set. Any other mesh is
                // just drawn.
                if (opaqueMeshes[meshIndex].DrawPolyfaceFast(renderer) && opaqueMeshes[meshIndex] is norvoTia.Interface.IShadingstatus && (opaqueMeshes[meshIndex] as norvoTia.Interface.IShadingstatus).WireFrameOn)
                {
                    wireMeshes.Add(opaqueMeshes[meshIndex]);
                }
            }

            renderer.DisablePolygonOffsetFill();
            // The pending flag is cleared before the slower passes. Each early-exit check below
            // then fires only if something sets it again while those passes run.
            drawArea.IsRedrawPending = false;
            drawArea.selectionCount = 0;
            drawArea.lastRedrawTime = System.DateTime.Now;

            renderer.DisableLight();

            // A positive ActiveSpaceView draws unlit objects and inserts with DrawColored, while
            // zero or below uses RenderShaded and DrawShadedPass.
            if (drawArea.ActiveSpaceView > 0)
            {
                for (int objectIndex = 0; objectIndex < unlitObjects.Count; objectIndex++)
                {
                    unlitObjects[objectIndex].DrawColored(true);

                    // The exit applies only when ViewTransform is non-zero. Returning here skips
                    // transparent meshes, overlays and the face buffer for this frame, and leaves
                    // lighting off.
                    if (drawArea.ViewTransform != 0 && drawArea.IsRedrawPending)
                    {
                        return;
                    }
                }

                for (int insertIndex = 0; insertIndex < inserts.Count; insertIndex++)
                {
                    inserts[insertIndex].DrawColored(true);
                }
            }
            else
            {
                // Anti-aliasing is turned on only in this branch and stays on if a later early
                // return is taken.
                if (drawArea.AntiAliaseLine)
                {
                    renderer.EnableAntiAliaseLine();
                }

                for (int objectIndex = 0; objectIndex < unlitObjects.Count; objectIndex++)
                {
                    unlitObjects[objectIndex].RenderShaded(renderer);

                    if (drawArea.ViewTransform != 0 && drawArea.IsRedrawPending)
                    {
                        return;
                    }
                }

                // Blending is switched off before inserts are drawn, after the unlit objects.
                renderer.DisableBlending();

                for (int insertIndex = 0; insertIndex < inserts.Count; insertIndex++)
                {
                    inserts[insertIndex].DrawShadedPass(renderer);

                    if (drawArea.ViewTransform != 0 && drawArea.IsRedrawPending)
                    {
                        return;
                    }
                }
            }

            // Transparent meshes are drawn last among filled geometry, with lighting and
            // transparency on, so they blend over what is already drawn.
            renderer.EnableLight();
            renderer.EnableTransparent();

            for (int meshIndex = 0; meshIndex < transparentMeshes.Count; meshIndex++)
            {
                transparentMeshes[meshIndex].DrawPolyfaceFast(renderer);

                // Unlike the opaque pass, DrawPolyfaceFast's result is not checked here, so any
                // transparent mesh with WireFrameOn gets an overlay.
                if (transparentMeshes[meshIndex] is norvoTia.Interface.IShadingstatus && (transparentMeshes[meshIndex] as norvoTia.Interface.IShadingstatus).WireFrameOn)
                {
                    wireMeshes.Add(transparentMeshes[meshIndex]);
                }
            }

            renderer.DisableTransparent();
            renderer.DisableLight();

            // Overlays are drawn with lighting off. The early exit here skips only the face
            // buffer.
            for (int wireIndex = 0; wireIndex < wireMeshes.Count; wireIndex++)
            {
                wireMeshes[wireIndex].DrawWireEx(renderer);

                if (drawArea.ViewTransform != 0 && drawArea.IsRedrawPending)
                {
                    return;
                }
            }

            // The face buffer is drawn filled when either shading mode is on, as wireframe only
            // when wireframe mode alone is on, and not at all when its VertexBuffer is null.
            if (drawArea.ShadedOn || drawArea.GouroundOn)
            {
                if (faceMeshBuffer.VertexBuffer != null)
                {
                    renderer.DrawExtensionPolygon(faceMeshBuffer.TexCoordBuffer, faceMeshBuffer.NormalBuffer, faceMeshBuffer.VertexBuffer, faceMeshBuffer.VertexCount);
                }
            }
            else if (drawArea.WireFrameOn && faceMeshBuffer.VertexBuffer != null)
            {
                renderer.DrawExtensionPolygonWire(faceMeshBuffer.TexCoordBuffer, faceMeshBuffer.NormalBuffer, faceMeshBuffer.VertexBuffer, faceMeshBuffer.VertexCount, true);
            }
        }

        /// <summary>
        /// Redraws only flagged objects with the same layering as Draw: opaque meshes, then
        /// transparent meshes, then wireframe overlays, then unlit objects. It then draws the whole
        /// face buffer, which has no per-object flag check.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void DrawFlagged(norvoTia.Main.sdDrawArea drawArea)
        {
            var renderer = drawArea.Renderer;
            var wireMeshes = new List<GouraudObject>();

            renderer.EnableLight();
            renderer.EnableVertexArray();
            renderer.EnableNormalArray();

            for (int meshIndex = 0; meshIndex < opaqueMeshes.Count; meshIndex++)
            {
                // An overlay is queued only when the mesh is flagged, DrawPolyfaceFast returns
                // true, and WireFrameOn is set. The as cast is dereferenced without a type check,
                // so each such mesh is expected to implement IShadingstatus.
                if ((opaqueMeshes[meshIndex] as norvoTia.Objects.sdBase).isFlagged && opaqueMeshes[meshIndex].DrawPolyfaceFast(renderer) && (opaqueMeshes[meshIndex] as norvoTia.Interface.IShadingstatus).WireFrameOn)
                {
                    wireMeshes.Add(opaqueMeshes[meshIndex]);
                }
            }

            renderer.DisableLight();
            // Here lighting is turned off before the transparent pass, and vertex and normal
            // arrays stay enabled until after it.
            renderer.EnableTransparent();

            for (int meshIndex = 0; meshIndex < transparentMeshes.Count; meshIndex++)
            {
                if ((transparentMeshes[meshIndex] as norvoTia.Objects.sdBase).isFlagged && transparentMeshes[meshIndex].DrawPolyfaceFast(renderer) && (transparentMeshes[meshIndex] as norvoTia.Interface.IShadingstatus).WireFrameOn)
                {
                    wireMeshes.Add(transparentMeshes[meshIndex]);
                }
            }

            renderer.DisableTransparent();
            renderer.DisableVertexArray();
            renderer.DisableNormalArray();

            // Overlays are drawn with the object's own draw colours, set just before each
            // wireframe.
            for (int wireIndex = 0; wireIndex < wireMeshes.Count; wireIndex++)
            {
                if ((wireMeshes[wireIndex] as norvoTia.Objects.sdBase).isFlagged)
                {
                    (wireMeshes[wireIndex] as norvoTia.Objects.sdBase).SetDrawColors(renderer);
                    (wireMeshes[wireIndex] as norvoTia.Objects.sdBase).DrawWireframe();
                }
            }

            for (int objectIndex = 0; objectIndex < unlitObjects.Count; objectIndex++)
            {
                if (unlitObjects[objectIndex].isFlagged)
                {
                    unlitObjects[objectIndex].RenderShaded(renderer);
                }
            }

            // Unlike Draw, only ShadedOn chooses the filled face buffer here. GouroundOn alone
            // does not.
            if (drawArea.ShadedOn)
            {
                if (faceMeshBuffer.VertexBuffer != null)
                {
                    renderer.DrawExtensionPolygon(faceMeshBuffer.TexCoordBuffer, faceMeshBuffer.NormalBuffer, faceMeshBuffer.VertexBuffer, faceMeshBuffer.VertexCount);
                }
            }
            else if (drawArea.WireFrameOn && faceMeshBuffer.VertexBuffer != null)
            {
                renderer.DrawExtensionPolygonWire(faceMeshBuffer.TexCoordBuffer, faceMeshBuffer.NormalBuffer, faceMeshBuffer.VertexBuffer, faceMeshBuffer.VertexCount, true);
            }
        }

        /// <summary>
        /// Empties the four object lists but leaves the mesh, insert lists and buffers untouched.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ClearLists()
        {
            textObjects.Clear();
            auxiliaryObjects.Clear();
            unlitObjects.Clear();
            litObjects.Clear();
        }

        /// <summary>
        /// Does exactly the same as ClearLists, emptying the same four lists.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void UpdateLists()
        {
            textObjects.Clear();
            auxiliaryObjects.Clear();
            unlitObjects.Clear();
            litObjects.Clear();
        }

        /// <summary>
        /// Frees both buffers and drops the lists. Afterwards any method that uses them, including
        /// the NeedsRebuild setter or a second Release, throws NullReferenceException, so the cache
        /// must not be used again.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void Release()
        {
            faceMeshBuffer.ReleaseBuffers();
            faceMeshBuffer = null;
            wireMeshBuffer.ReleaseAll();
            wireMeshBuffer = null;
            textObjects.Clear();
            textObjects = null;
            auxiliaryObjects.Clear();
            auxiliaryObjects = null;
            unlitObjects.Clear();
            unlitObjects = null;
            litObjects.Clear();
            litObjects = null;
            transparentMeshes.Clear();
            transparentMeshes = null;
            opaqueMeshes.Clear();
            opaqueMeshes = null;
        }

        /// <summary>
        /// Reading returns the field. Setting it also sets the dirty flags of both buffers and the
        /// render batch. The Build methods clear the field directly, so those three flags are not
        /// reset by them.
        /// </summary>
        public bool NeedsRebuild
        {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return rebuildPending; }

            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                rebuildPending = value;
                wireMeshBuffer.IsDirty = value;
                faceMeshBuffer.NeedsRebuild = value;
                renderBatch.needsRebuild = value;
            }
        }

        /// <summary>
        /// Creates empty lists and buffers and sets rebuildPending to true, so the first sort or
        /// build call fills everything. The drawArea argument is not stored.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal RenderCache(norvoTia.Main.sdDrawArea drawArea)
        {
            faceMeshBuffer = new DxfExport.FaceMeshes.FaceMeshBuffer();
            renderBatch = new Rendering.Batching.RenderBatch();
            rebuildPending = true;
            textObjects = new System.Collections.Generic.List<norvoTia.Objects.sdBase>();
            auxiliaryObjects = new System.Collections.Generic.List<norvoTia.Objects.sdBase>();
            unlitObjects = new System.Collections.Generic.List<norvoTia.Objects.sdBase>();
            litObjects = new System.Collections.Generic.List<norvoTia.Objects.sdBase>();
            transparentMeshes = new System.Collections.Generic.List<GouraudObject>();
            opaqueMeshes = new System.Collections.Generic.List<GouraudObject>();
            gouraudObjects = new System.Collections.Generic.List<GouraudObject>();
            inserts = new System.Collections.Generic.List<norvoTia.Objects.sdInsert>();
            // Shadow defaults: 20 % grey at 40 % base opacity before the per-call alpha is
            // applied.
            shadowGray = 0.2f;
            shadowAlpha = 0.4f;
            groundOpacity = 1f;
            polygonOffsetFactor = 0.5f;
            polygonOffsetUnits = 0.1f;
            // Starts true until Draw runs its view test for the first time.
            reflectionDrawn = true;
            // A cosine of -0.05 means the view must point slightly against the ground normal,
            // rather than just across it, for reflections to be drawn.
            reflectionThreshold = -0.05;
            lineWidth = 1f;
            pointSize = 5f;
            fogModes = new int[] { 0x800, 0x801, 0x2601 };
            fogDensity = 0.35f;
            fogColor = new float[4] { 1f, 1f, 1f, 1f, };
            reflectionDrawables = new System.Collections.Generic.List<Transforms2.TransformedDrawable>();
            wireMeshBuffer = new DxfExport.WireMeshes.WireMeshBuffer();
        }

        /// <summary>
        /// Runs the license check once, before first use of the type. If LicenseManager.Validate
        /// throws, the type initializer fails and every later use of RenderCache throws
        /// TypeInitializationException.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static RenderCache()
        {
            LicenseManager.Validate(typeof(RenderCache));
        }

        /// <summary>
        /// Rebuilds both buffers from allObjects when a rebuild is pending, then recollects the
        /// lit, unlit and text lists from visibleObjects on every call. An empty visibleObjects
        /// returns at once, even with a rebuild pending.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void Build(List<norvoTia.Objects.sdBase> visibleObjects, List<norvoTia.Objects.sdBase> allObjects, bool visibleOnly)
        {
            if (visibleObjects.Count == 0)
            {
                return;
            }

            // Only this block depends on the flag. The three collections below run whether or not
            // it was set.
            if (rebuildPending)
            {
                faceMeshBuffer.BuildFromBases(allObjects, visibleOnly);
                wireMeshBuffer.BuildLineWires(allObjects, visibleOnly);
                rebuildPending = false;
            }

            // CollectUnlitObjects here replaces any unlit list built by SortObjects or
            // SortVisibleObjects.
            CollectLitObjects(visibleObjects, visibleOnly);

            CollectUnlitObjects(visibleObjects, visibleOnly);

            CollectTextObjects(visibleObjects, visibleOnly);
        }

        /// <summary>
        /// Rebuilds only the face and wire buffers, and only when a rebuild is pending, leaving
        /// every object list as it is. Unlike Build it runs even on an empty list.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void BuildMeshes(List<norvoTia.Objects.sdBase> objects, bool visibleOnly)
        {
            if (rebuildPending)
            {
                faceMeshBuffer.BuildFromBases(objects, visibleOnly);
                wireMeshBuffer.BuildLineWires(objects, visibleOnly);
                rebuildPending = false;
            }
        }

        /// <summary>
        /// Rebuilds both buffers and all three collected lists from one list, all gated by the
        /// pending flag. On an empty list it returns without clearing the flag.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void BuildAll(List<norvoTia.Objects.sdBase> objects, bool visibleOnly)
        {
            if (objects.Count == 0)
            {
                return;
            }

            if (rebuildPending)
            {
                faceMeshBuffer.BuildFromBases(objects, visibleOnly);
                wireMeshBuffer.BuildLineWires(objects, visibleOnly);
                CollectLitObjects(objects, visibleOnly);
                CollectUnlitObjects(objects, visibleOnly);
                CollectTextObjects(objects, visibleOnly);
                rebuildPending = false;
            }
        }

        /// <summary>
        /// Fills unlitObjects with objects that implement IUnLitSingleRender, have a pen width
        /// above 1, or have a line pattern. Frozen objects are skipped except inserts, and hidden
        /// ones are skipped when visibleOnly is set.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void CollectUnlitObjects(List<norvoTia.Objects.sdBase> objects, bool visibleOnly)
        {
            // The empty check comes before Clear, so an empty input leaves the previous unlit list
            // in place rather than emptying it.
            if (objects.Count == 0)
            {
                return;
            }

            unlitObjects.Clear();

            if (visibleOnly)
            {
                for (int index = 0; index < objects.Count; index++)
                {
                    if (!objects[index].IsHidden)
                    {
                        // Inserts pass even when frozen. Any other frozen object is skipped.
                        if (!objects[index].Frozen || objects[index] is norvoTia.Objects.sdInsert)
                        {
                            // A plain line with PenWidth 2 qualifies through the second test. An
                            // ILit object with a line pattern also qualifies, so it can end up in
                            // both the lit and the unlit lists.
                            if (IsUnlit(objects[index]) || objects[index].PenWidth > 1 || objects[index].LineTypePtr.linePattern != null)
                            {
                                unlitObjects.Add(objects[index]);
                            }
                        }
                    }
                }

                return;
            }

            for (int index = 0; index < objects.Count; index++)
            {
                if (!objects[index].Frozen || objects[index] is norvoTia.Objects.sdInsert)
                {
                    if (IsUnlit(objects[index]) || objects[index].PenWidth > 1 || objects[index].LineTypePtr.linePattern != null)
                    {
                        unlitObjects.Add(objects[index]);
                    }
                }
            }
        }

        /// <summary>
        /// Fills litObjects with objects that implement ILit, using the same hidden, frozen and
        /// insert rules as CollectUnlitObjects. An empty input likewise leaves the old list
        /// unchanged.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void CollectLitObjects(List<norvoTia.Objects.sdBase> objects, bool visibleOnly)
        {
            if (objects.Count == 0)
            {
                return;
            }

            litObjects.Clear();

            if (visibleOnly)
            {
                for (int index = 0; index < objects.Count; index++)
                {
                    if (!objects[index].IsHidden)
                    {
                        if (!objects[index].Frozen || objects[index] is norvoTia.Objects.sdInsert)
                        {
                            if (IsLit(objects[index]))
                            {
                                litObjects.Add(objects[index]);
                            }
                        }
                    }
                }

                return;
            }

            for (int index = 0; index < objects.Count; index++)
            {
                if (!objects[index].Frozen || objects[index] is norvoTia.Objects.sdInsert)
                {
                    if (IsLit(objects[index]))
                    {
                        litObjects.Add(objects[index]);
                    }
                }
            }
        }

        /// <summary>
        /// Pure type test. A null item gives false, because the is check is false for null.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal bool IsUnlit(norvoTia.Objects.sdBase item)
        {
            if (item is norvoTia.Interface.IUnLitSingleRender)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Pure type test for ILit, false for null.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal bool IsLit(norvoTia.Objects.sdBase item)
        {
            if (item is norvoTia.Interface.ILit)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Fills textObjects with the four text-like types. Unlike the other collectors, frozen
        /// objects are always skipped, inserts included. An empty input returns before Clear.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void CollectTextObjects(List<norvoTia.Objects.sdBase> objects, bool visibleOnly)
        {
            if (objects.Count == 0)
            {
                return;
            }

            textObjects.Clear();

            if (visibleOnly)
            {
                for (int index = 0; index < objects.Count; index++)
                {
                    // Both conditions are needed when visibleOnly is set. Without it, only the
                    // frozen test applies.
                    if (!objects[index].IsHidden && !objects[index].Frozen)
                    {
                        if (objects[index] is norvoTia.Objects.sdText || objects[index] is norvoTia.Objects.sdAttribute || objects[index] is norvoTia.Objects.sdMText || objects[index] is norvoTia.Objects.sdBitmapText)
                        {
                            textObjects.Add(objects[index]);
                        }
                    }
                }

                return;
            }

            for (int index = 0; index < objects.Count; index++)
            {
                if (!objects[index].Frozen)
                {
                    if (objects[index] is norvoTia.Objects.sdText || objects[index] is norvoTia.Objects.sdAttribute || objects[index] is norvoTia.Objects.sdMText || objects[index] is norvoTia.Objects.sdBitmapText)
                    {
                        textObjects.Add(objects[index]);
                    }
                }
            }
        }

        /// <summary>
        /// Passes straight to the wire buffer's start-point check.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void ValidateWires()
        {
            wireMeshBuffer.ValidateStartPoints();
        }

        /// <summary>
        /// Draws the line buffer, then optionally the face buffer as wireframe, then unlit objects,
        /// which leaves lighting off afterwards.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void DrawWires(norvoTia.External.Rendering.IRenderer renderer, bool drawFaceWires)
        {
            wireMeshBuffer.DrawExtensionWire(renderer);

            if (drawFaceWires && faceMeshBuffer.VertexBuffer != null)
            {
                renderer.DrawExtensionPolygonWire(faceMeshBuffer.TexCoordBuffer, faceMeshBuffer.NormalBuffer, faceMeshBuffer.VertexBuffer, faceMeshBuffer.VertexCount, true);
            }

            DrawUnlit(renderer);
        }

        /// <summary>
        /// Draws the filled face buffer before turning lighting on, then each lit object shaded.
        /// Lighting is switched off again at the end.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void DrawLit(norvoTia.External.Rendering.IRenderer renderer, bool drawFaces)
        {
            if (drawFaces && faceMeshBuffer.VertexBuffer != null)
            {
                renderer.DrawExtensionPolygon(faceMeshBuffer.TexCoordBuffer, faceMeshBuffer.NormalBuffer, faceMeshBuffer.VertexBuffer, faceMeshBuffer.VertexCount);
            }

            renderer.EnableLight();

            for (int index = 0; index < litObjects.Count; index++)
            {
                var item = litObjects[index];
                item.RenderShaded(renderer);
            }

            renderer.DisableLight();
        }

        /// <summary>
        /// Same as DrawLit, plus a second pass over lit objects that draws their wireframes after
        /// lighting has been switched off.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void DrawLitWithWireframe(norvoTia.External.Rendering.IRenderer renderer, bool drawFaces, bool drawWireframe)
        {
            if (drawFaces && faceMeshBuffer.VertexBuffer != null)
            {
                renderer.DrawExtensionPolygon(faceMeshBuffer.TexCoordBuffer, faceMeshBuffer.NormalBuffer, faceMeshBuffer.VertexBuffer, faceMeshBuffer.VertexCount);
            }

            renderer.EnableLight();

            for (int index = 0; index < litObjects.Count; index++)
            {
                var item = litObjects[index];
                item.RenderShaded(renderer);
            }

            renderer.DisableLight();

            if (drawWireframe)
            {
                for (int index = 0; index < litObjects.Count; index++)
                {
                    var item = litObjects[index];
                    item.DrawWireframe();
                }
            }
        }

        /// <summary>
        /// Fixed order: wires and unlit objects, then faces and lit objects, then text, so text is
        /// drawn over the rest. Lighting is left on because DrawTexts enables it and does not
        /// disable it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void DrawAll(norvoTia.External.Rendering.IRenderer renderer, bool drawFaceWires, bool drawFaces)
        {
            DrawWires(renderer, drawFaceWires);
            DrawLit(renderer, drawFaces);
            DrawTexts(renderer);
        }

        /// <summary>
        /// Turns lighting off and leaves it off after drawing, whatever it was before the call.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void DrawUnlit(norvoTia.External.Rendering.IRenderer renderer)
        {
            renderer.DisableLight();

            for (int index = 0; index < unlitObjects.Count; index++)
            {
                var item = unlitObjects[index];
                item.RenderShaded(renderer);
            }
        }

        /// <summary>
        /// Text is drawn with lighting on and the renderer's text-quality mode enabled. Only the
        /// quality mode is reset afterwards.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void DrawTexts(norvoTia.External.Rendering.IRenderer renderer)
        {
            renderer.EnableLight();
            renderer.ImproveTextQuality();

            for (int index = 0; index < textObjects.Count; index++)
            {
                var item = textObjects[index];
                item.RenderShaded(renderer);
            }

            renderer.DisableImproveTextQuality();
        }

        /// <summary>
        /// Selection highlighting comes only from the wire buffer. No object list is consulted.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void DrawSelection(norvoTia.External.Rendering.IRenderer renderer)
        {
            wireMeshBuffer.DrawSelectionWire(renderer);
        }
    }
}
