/*
 * Draws the viewport scene, overlays, snap markers and ground, and gathers objects and their
 * bounds for display, printing and export. DrawScene first returns if regeneration is locked or
 * redraws are off. Otherwise it runs the after-draw handler, lets the before-draw handler cancel
 * the frame, and picks a full render or a selection-only redraw from the navigation mode and the
 * selection state. It then runs the after-draw handler again, marks the orbit centre when clipped
 * and lets the active tool draw last. The other draw methods use the same pattern: optional
 * handler hooks around the built-in drawing.
 */
namespace norvoTia.Main
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Linq;
    using System.Management;
    using System.Numerics;
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;
    using norvoTia;
    using norvoTia.Constants;
    using norvoTia.External.Rendering;
    using norvoTia.Objects;
    using norvoTia.Objects.Solid;
    using norvoTia.Professional.Misc;
    using norvoTia.sdGeometry;
    using norvoTia.Tools;
    using norvoTia.Utility;
    using norvoTia.View;
    using Drawing2;

    public partial class sdDrawArea : IDrawArea
    {
        /// <summary>
        /// Sets up the shared static state: empty PendingLinks and ObjectCache tables, with XORMode
        /// on.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static sdDrawArea()
        {
            PendingLinks = new Hashtable();
            XORMode = true;
            ObjectCache = new Hashtable();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DrawScene(bool skipObjects)
        {
            // Returning here skips every handler, the orbit marker and the tool pass.
            if (IsRegenLocked || !AllowRedraw)
            {
                return;
            }
            // Clears the reflection list at the start of each frame, so entries from the previous
            // frame are not reused.
            RenderCache.reflectionDrawables.Clear();
            // The flag is true only during this first after-draw call, so a handler that reads it
            // can tell this call from the one after the frame.
            IsDrawingOverlay = true;
            if (drawAfterHandler != null)
            {
                drawAfterHandler(this, renderer);
            }
            IsDrawingOverlay = false;
            bool drawFrame = true;
            // A false result from the before-draw handler skips only the scene render. The second
            // after-draw call, the orbit marker and the tool pass still run.
            if (drawBeforeHandler != null)
            {
                drawFrame = drawBeforeHandler(this, renderer);
            }
            if (drawFrame)
            {
                // Skips all scene drawing when the selection is moving and the select-only state
                // is set together.
                if (!Selections.IsInMotion || !GetDrawingState(DrawingState.DrawSelectObjectOnly))
                {
                    if (ViewTransform != ViewNavigation.ROTATE)
                    {
                        // A pending layout change resets the scene to LayoutIndex before
                        // rendering, and the flag is cleared first so the reset runs once.
                        if (NeedsLayoutUpdate)
                        {
                            NeedsLayoutUpdate = false;
                            ResetScene(LayoutIndex);
                        }
                        sdPolyhatch.Counter = 0;
                        RenderFrame(skipObjects);
                        Selections.DrawSelectedObjectExt();
                    }
                    else
                    {
                        // While rotating, only the selection is redrawn when select-only drawing
                        // is set and the back view is not drawn. Otherwise the full frame is
                        // rendered, as in the non-rotating branch.
                        if (GetDrawingState(DrawingState.DrawSelectObjectOnly) && !IsBackViewDrawn)
                        {
                            Selections.DrawSelectedObjectExt();
                        }
                        else
                        {
                            sdPolyhatch.Counter = 0;
                            RenderFrame(skipObjects);
                            Selections.DrawSelectedObjectExt();
                        }
                    }
                }
            }
            if (drawAfterHandler != null)
            {
                drawAfterHandler(this, renderer);
            }
            // Depth testing is off while the marker is drawn, so scene geometry cannot hide it.
            // Multiplying by the pixel size keeps the sphere the same on screen: with 0.5 units
            // per pixel, the first argument is 5 units.
            if (IsClipped)
            {
                double pixelSize = Renderer.GetPixelSize();
                Renderer.DisableDepthTest();
                Renderer.SetColor(Color.Green);
                Renderer.DrawSphere(10.0 * pixelSize, OrbitCtr, true);
                Renderer.EnableDepthTest();
            }
            // ActiveToolType is cast to an index into Tools, so its value must fall within the
            // array.
            Tools[(int)ActiveToolType].DrawAfter(this);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void InvokeDrawAfter()
        {
            if (drawAfterHandler != null)
            {
                drawAfterHandler(this, renderer);
            }
        }

        /// <summary>
        /// Runs the overlay handler, then draws the overlay item, then draws the label fitted along
        /// the given box.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DrawOverlay(sdBox box)
        {
            if (drawOverlayHandler != null)
            {
                drawOverlayHandler(this, renderer, box);
            }
            if (OverlayItem != null && OverlayEnabled)
            {
                // The overlay geometry is built only when it is missing and is then reused by
                // later calls.
                if (OverlayItem.Geometry == null)
                {
                    OverlayItem.Build();
                }
                OverlayItem.Draw(renderer, ScreenOrigin);
            }
            if (!HideLabel)
            {
                Renderer.DisableDepthTest();
                // The label text is created once at the origin and kept in LabelText for later
                // calls.
                if (LabelText == null)
                {
                    LabelText = CreateText(Resources.StringTable.GetString2(27956), new norvoTia.sdGeometry.Point3D(0.0, 0.0, 0.0), 1.0, TextHoriJustification.Center, TextVertJustification.Middle);
                    LabelText.Height = 10.0;
                }
                // If the text has an OCS rotation, applying its inverse returns it to an unrotated
                // state before RegenAll and the bounding box measurement.
                norvoTia.sdGeometry.sdMatrix rotation = LabelText.GetOcsMatrixIfRotated();
                if (rotation != null)
                {
                    rotation = rotation.Inverse();
                    LabelText.ApplyMatrix(rotation);
                }
                LabelText.RegenAll();
                sdBox textBox = LabelText.GetBoundingBox();
                // Scales the text so its length is 90% of the box length: a 100-unit box and
                // 20-unit text give 4.5, so the text becomes 90 units.
                double scale = box.Length / textBox.Length * 0.9;
                LabelText.Scaling(scale, scale, scale, new norvoTia.sdGeometry.Point3D(0.0, 0.0, 0.0));
                // The text is rotated to the angle of the box diagonal, from lower left to upper
                // right.
                double angle = sdMath.FindAngle(box.GetUpperRight() - box.GetLowerLeft());
                LabelText.Rotation = angle;
                Renderer.SetColor(Color.Magenta);
                LabelText.DrawTextBody(Renderer);
                Renderer.EnableDepthTest();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DrawObjectSnap()
        {
            bool drawMarker = true;
            // The handler receives the current snap size, and returning false suppresses the
            // marker.
            if (OSnapBeforeEventHandler != null)
            {
                drawMarker = OSnapBeforeEventHandler(this, renderer, ObjectSnap2.GetSnapSize());
            }
            if (drawMarker)
            {
                // Copies the current Osnap state into ObjectSnap2 before drawing, so the marker
                // shows the latest snap.
                ObjectSnap2.CopyFrom(Osnap);
                ObjectSnap2.DrawSnapMarker(Renderer, Width);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DrawGround(int width, int height)
        {
            // Uses the same before/after handler hooks as DrawScene. The blending floor is drawn
            // even when the handler skips the polyfaces.
            bool drawPolyfaces = true;
            if (drawBeforeHandler != null)
            {
                drawPolyfaces = drawBeforeHandler(this, renderer);
            }
            if (drawPolyfaces)
            {
                DrawPolyfaces(width, height);
            }
            if (drawAfterHandler != null)
            {
                drawAfterHandler(this, renderer);
            }
            Ground.DrawBlendingFloor(Renderer);
        }

        /// <summary>
        /// Inserts sort their shadow casters into two lists; those in opaqueMeshes are drawn with
        /// lighting and those in transparentMeshes without, in that order.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DrawPolyfaces(int width, int height)
        {
            List<GouraudObject> opaqueMeshes = new List<GouraudObject>();
            List<GouraudObject> transparentMeshes = new List<GouraudObject>();
            int i = 0;
            for (; i < Objects2.Count; i++)
            {
                sdBase obj = Objects2[i];
                // Each object renders its own geometry first, and inserts also add their shadow
                // casters to the two lists.
                obj.RenderGeometry(Renderer);
                if (obj is sdInsert)
                {
                    (obj as sdInsert).CollectShadowCasters(transparentMeshes, opaqueMeshes);
                }
            }
            Renderer.EnableLight();
            i = 0;
            for (; i < opaqueMeshes.Count; i++)
            {
                opaqueMeshes[i].DrawPolyfaceFast(Renderer);
            }
            // Lighting stays disabled when the method returns.
            Renderer.DisableLight();
            i = 0;
            for (; i < transparentMeshes.Count; i++)
            {
                transparentMeshes[i].DrawPolyfaceFast(Renderer);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void CollectObjects(List<sdBase> objects, ref norvoTia.sdGeometry.Point3D max, ref norvoTia.sdGeometry.Point3D min, bool skipFrozen)
        {
            // A positive ActiveSpaceView is a one-based index into the view list, so 1 selects
            // entry 0 as a layout, adding its outline and its objects. An out-of-range value adds
            // nothing. Zero or less uses the model objects.
            if (ActiveSpaceView > 0)
            {
                if (ActiveSpaceView - 1 < GetViewList().Count)
                {
                    sdLayout layout = (GetViewList()[ActiveSpaceView - 1]) as sdLayout;
                    objects.Add(layout.GetBoxOutline());
                    objects.AddRange(layout.Objects);
                }
            }
            else
            {
                objects.AddRange(Objects2);
            }
            // Bounds cover everything in the list, including entries the caller added before this
            // call.
            ActiveView.GetObjectsBounds(objects, ref max, ref min, skipFrozen);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void NotifyMaxMinWindow(norvoTia.sdGeometry.Point3DList points)
        {
            if (MaxMinWinHandler != null)
            {
                // The current matrix is updated first, so the handler works against the current
                // view transform.
                Renderer.UpdateCurrentMatrix();
                MaxMinWinHandler(this, points);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void CollectPrintObjects(List<sdBase> objects, ref norvoTia.sdGeometry.Point3D max, ref norvoTia.sdGeometry.Point3D min, bool skipFrozen)
        {
            if (PrintMaxMinWinHandler != null)
            {
                // The print handler may add objects and adjust max and min first. The model
                // objects are appended after it, and the bounds are taken over the combined list.
                PrintMaxMinWinHandler(this, objects, ref max, ref min);
            }
            objects.AddRange(Objects2);
            ActiveView.GetObjectsBounds(objects, ref max, ref min, skipFrozen);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void SaveObjects(string fileName)
        {
            // Writes every model object to fileName with the mesh text exporter.
            App.MeshExport.MeshTextExporter exporter = new App.MeshExport.MeshTextExporter();
            exporter.Export(fileName, Objects2);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DrawInsertSelection(sdInsert insert, List<sdSelectBase> selection)
        {
            insert.RenderHoldObjects(RenderGraphic, selection);
        }

        /// <summary>
        /// Holds a pair of 3D faces and the result of a bounds-based overlap test between them.
        /// </summary>
        internal class FacePairCheck
        {
            /// <summary>
            /// Stays false until TestIntersection runs.
            /// </summary>
            internal bool HasIntersection;
            internal sd3dFace FaceA;
            internal sd3dFace FaceB;

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal FacePairCheck(sd3dFace faceA, sd3dFace faceB)
            {
                FaceA = faceA;
                FaceB = faceB;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void TestIntersection()
            {
                // FaceA is tested against FaceB's bounding box (BoundsMin to BoundsMax), and the
                // result is stored in HasIntersection.
                if (FaceA.IsFaceInBounds(FaceB.BoundsMin, FaceB.BoundsMax, FaceB))
                {
                    HasIntersection = true;
                    return;
                }
                HasIntersection = false;
            }
        }
    }
}
