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
        [MethodImpl(MethodImplOptions.NoInlining)]
        static sdDrawArea()
        {
            PendingLinks = new Hashtable();
            XORMode = true;
            ObjectCache = new Hashtable();
        }

        /// <summary>
        /// Redraws the scene unless regeneration is locked or redraw is off. The after-draw hook
        /// runs twice: once first with IsDrawingOverlay set, then again after the frame, so
        /// handlers can tell the two passes apart by that flag.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DrawScene(bool a)
        {
            if (IsRegenLocked || !AllowRedraw)
            {
                return;
            }
            // The render cache is emptied on every redraw, so entries never outlive one frame.
            RenderCache.reflectionDrawables.Clear();
            IsDrawingOverlay = true;
            if (drawAfterHandler != null)
            {
                drawAfterHandler(this, renderer);
            }
            IsDrawingOverlay = false;
            // Without a before-draw handler the frame is always drawn; a handler returning false
            // skips the scene and selection but not the after-draw hook, the clip marker or the
            // tool's DrawAfter.
            bool b = true;
            if (drawBeforeHandler != null)
            {
                b = drawBeforeHandler(this, renderer);
            }
            if (b)
            {
                // While a selection is in motion with DrawSelectObjectOnly set, the whole scene
                // pass is skipped.
                if (!Selections.IsInMotion || !GetDrawingState(DrawingState.DrawSelectObjectOnly))
                {
                    if (ViewTransform != ViewNavigation.ROTATE)
                    {
                        // A pending layout update is applied once and the flag is cleared first,
                        // so ResetScene runs at most once per request.
                        if (NeedsLayoutUpdate)
                        {
                            NeedsLayoutUpdate = false;
                            ResetScene(LayoutIndex);
                        }
                        // The polyhatch counter is reset before each full frame so counting starts
                        // from zero for that frame.
                        sdPolyhatch.Counter = 0;
                        RenderFrame(a);
                        Selections.DrawSelectedObjectExt();
                    }
                    else
                    {
                        // In the twisted 3D view, only the selection is drawn when
                        // DrawSelectObjectOnly is set and the back view has not been drawn;
                        // otherwise the full frame is rendered.
                        if (GetDrawingState(DrawingState.DrawSelectObjectOnly) && !IsBackViewDrawn)
                        {
                            Selections.DrawSelectedObjectExt();
                        }
                        else
                        {
                            sdPolyhatch.Counter = 0;
                            RenderFrame(a);
                            Selections.DrawSelectedObjectExt();
                        }
                    }
                }
            }
            if (drawAfterHandler != null)
            {
                drawAfterHandler(this, renderer);
            }
            if (IsClipped)
            {
                // The orbit centre marker is sized in pixels, so it keeps the same screen size at
                // any zoom; depth testing is off so geometry cannot hide it.
                double c = Renderer.GetPixelSize();
                Renderer.DisableDepthTest();
                Renderer.SetColor(Color.Green);
                Renderer.DrawSphere(10.0 * c, OrbitCtr, true);
                Renderer.EnableDepthTest();
            }
            // The active tool draws last, on top of everything else.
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

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DrawOverlay(sdBox a)
        {
            if (drawOverlayHandler != null)
            {
                drawOverlayHandler(this, renderer, a);
            }
            if (OverlayItem != null && OverlayEnabled)
            {
                if (OverlayItem.Geometry == null)
                {
                    OverlayItem.Build();
                }
                OverlayItem.Draw(renderer, ScreenOrigin);
            }
            // The label is built lazily once, then reset to unrotated, scaled to 90% of the box
            // length and turned to the box diagonal. Example: box length 200 and text length 50
            // give a scale of 3.6.
            if (!HideLabel)
            {
                Renderer.DisableDepthTest();
                if (LabelText == null)
                {
                    LabelText = CreateText(Resources.StringTable.GetString2(27956), new norvoTia.sdGeometry.Point3D(0.0, 0.0, 0.0), 1.0, TextHoriJustification.Center, TextVertJustification.Middle);
                    LabelText.Height = 10.0;
                }
                // Undoing any existing rotation first keeps the bounding box measured along the
                // text, so the scale ratio stays right.
                norvoTia.sdGeometry.sdMatrix b = LabelText.GetOcsMatrixIfRotated();
                if (b != null)
                {
                    b = b.Inverse();
                    LabelText.ApplyMatrix(b);
                }
                LabelText.RegenAll();
                sdBox c = LabelText.GetBoundingBox();
                double d = a.Length / c.Length * 0.9;
                LabelText.Scaling(d, d, d, new norvoTia.sdGeometry.Point3D(0.0, 0.0, 0.0));
                double e = sdMath.FindAngle(a.GetUpperRight() - a.GetLowerLeft());
                LabelText.Rotation = e;
                Renderer.SetColor(Color.Magenta);
                LabelText.DrawTextBody(Renderer);
                Renderer.EnableDepthTest();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DrawObjectSnap()
        {
            // A before-snap handler returning false suppresses the snap marker.
            bool a = true;
            if (OSnapBeforeEventHandler != null)
            {
                a = OSnapBeforeEventHandler(this, renderer, ObjectSnap2.GetSnapSize());
            }
            if (a)
            {
                ObjectSnap2.CopyFrom(Osnap);
                ObjectSnap2.DrawSnapMarker(Renderer, Width);
            }
        }

        /// <summary>
        /// Same hook order as DrawScene: the before-draw handler may skip the polyfaces, the
        /// after-draw handler always runs, and the blending floor is drawn last.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DrawGround(int a, int b)
        {
            bool c = true;
            if (drawBeforeHandler != null)
            {
                c = drawBeforeHandler(this, renderer);
            }
            if (c)
            {
                DrawPolyfaces(a, b);
            }
            if (drawAfterHandler != null)
            {
                drawAfterHandler(this, renderer);
            }
            Ground.DrawBlendingFloor(Renderer);
        }

        /// <summary>
        /// Inserts sort their shadow casters into two lists; those in c are drawn with lighting and
        /// those in d without, in that order.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DrawPolyfaces(int a, int b)
        {
            List<GouraudObject> c = new List<GouraudObject>();
            List<GouraudObject> d = new List<GouraudObject>();
            int e = 0;
            for (; e < Objects2.Count; e++)
            {
                sdBase f = Objects2[e];
                f.RenderGeometry(Renderer);
                if (f is sdInsert)
                {
                    (f as sdInsert).CollectShadowCasters(d, c);
                }
            }
            Renderer.EnableLight();
            e = 0;
            for (; e < c.Count; e++)
            {
                c[e].DrawPolyfaceFast(Renderer);
            }
            Renderer.DisableLight();
            e = 0;
            for (; e < d.Count; e++)
            {
                d[e].DrawPolyfaceFast(Renderer);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void CollectObjects(List<sdBase> a, ref norvoTia.sdGeometry.Point3D b, ref norvoTia.sdGeometry.Point3D c, bool d)
        {
            // ActiveSpaceView is one-based for layouts; zero or less means model space. An
            // out-of-range index adds nothing but extents are still collected.
            if (ActiveSpaceView > 0)
            {
                if (ActiveSpaceView - 1 < GetViewList().Count)
                {
                    sdLayout e = (GetViewList()[ActiveSpaceView - 1]) as sdLayout;
                    a.Add(e.GetBoxOutline());
                    a.AddRange(e.Objects);
                }
            }
            else
            {
                a.AddRange(Objects2);
            }
            ActiveView.GetObjectsBounds(a, ref b, ref c, d);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void NotifyMaxMinWindow(norvoTia.sdGeometry.Point3DList a)
        {
            if (MaxMinWinHandler != null)
            {
                Renderer.UpdateCurrentMatrix();
                MaxMinWinHandler(this, a);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void CollectPrintObjects(List<sdBase> a, ref norvoTia.sdGeometry.Point3D b, ref norvoTia.sdGeometry.Point3D c, bool d)
        {
            // The print handler may adjust the extents and add objects before the model objects
            // are appended.
            if (PrintMaxMinWinHandler != null)
            {
                PrintMaxMinWinHandler(this, a, ref b, ref c);
            }
            a.AddRange(Objects2);
            ActiveView.GetObjectsBounds(a, ref b, ref c, d);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void SaveObjects(string a)
        {
            App.MeshExport.MeshTextExporter b = new App.MeshExport.MeshTextExporter();
            b.Export(a, Objects2);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DrawInsertSelection(sdInsert a, List<sdSelectBase> b)
        {
            a.RenderHoldObjects(RenderGraphic, b);
        }

        internal class FacePairCheck
        {
            internal bool HasIntersection;
            internal sd3dFace FaceA;
            internal sd3dFace FaceB;

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal FacePairCheck(sd3dFace a, sd3dFace b)
            {
                FaceA = a;
                FaceB = b;
            }

            /// <summary>
            /// Any overlap reported by the bounds test of FaceA against FaceB's bounds sets the
            /// flag; the result is recomputed on every call.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void TestIntersection()
            {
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
