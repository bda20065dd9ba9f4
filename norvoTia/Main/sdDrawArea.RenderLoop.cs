using System;
using norvoTia.Constants;
using norvoTia.Objects;
using norvoTia.Tools;
using norvoTia.View;
using norvoTia.Visual;
using norvoTia.sdGeometry;
using norvoTia.Utility;
using norvoTia.Professional.Misc;
using norvoTia.External.Rendering;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using App.RubberBand;
using Drawing2;


namespace norvoTia.Main
{
    /// <summary>
    /// sdDrawArea Class
    /// </summary>
    public partial class sdDrawArea : IDrawArea
    {
        /// <summary>
        /// Turns a screen point into a world point on the active viewport's plane. Two world points
        /// are built from the same screen x and y at the depths 0.01 and 0.99, giving a line
        /// through the scene. That line is cut with the viewport plane, and the hit point is
        /// grid-snapped. Object snap is refreshed only when GetSnap is true.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public norvoTia.sdGeometry.Point3D GetMapPoint(Point2D point, bool GetSnap)
        {
            var viewPort = Viewports[ActiveViewIndex];

            var rayPoints = new Point3D[2];
            rayPoints[0] = new Point3D(point.X, point.Y, 0.01d);
            // The active viewport is passed explicitly, so the conversion uses that view even if
            // the renderer currently holds another view's matrix.
            rayPoints[0] = Renderer.GetWorldPointEx(rayPoints[0], viewPort);
            rayPoints[1] = new Point3D(point.X, point.Y, 0.99d);
            rayPoints[1] = Renderer.GetWorldPointEx(rayPoints[1], viewPort);

            var intersection = new Point3D(0.0, 0.0, 0.0);
            double t = 0.0;

            var plane = new Point3D[3];
            plane = viewPort.GetPlane();

            // The call fills intersection and t through ref. The next line depends on both being
            // set here, since they start at zero.
            sdMath.AreEndpointsOnOppositeSidesWithNormal(plane, rayPoints, ref intersection, ref t);

            Point3D point_new = sdMath.LinePlaneIntersectionPoint(intersection, rayPoints, t);

            // Grid snapping changes the returned point itself. Object snap below is fed the
            // original screen point and does not alter point_new.
            SnapToGrid(ref point_new);

            if (GetSnap)
            {
                // Snap detection works in screen space with the configured OsnapSize, so it runs
                // on the raw Point2D rather than the projected world point.
                UpdateObjectSnap(point, visualProperty.OsnapSize);
            }

            return point_new;
        }

        /// <summary>
        /// Same as GetMapPoint(point, true): it always refreshes object snap.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public norvoTia.sdGeometry.Point3D GetMapPoint(Point2D point)
        {
            return GetMapPoint(point, true);
        }

        /// <summary>
        /// Works like GetMapPoint but converts through GetWorldPointCurrent, which takes no
        /// viewport. The plane still comes from the active viewport, and object snap is never
        /// updated here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal Point3D GetCurrentMapPoint(norvoTia.sdGeometry.Point2D point)
        {
            var viewPort = Viewports[ActiveViewIndex];

            Point3D[] rayPoints = new Point3D[2];
            rayPoints[0] = new Point3D(point.X, point.Y, 0.01);
            rayPoints[0] = Renderer.GetWorldPointCurrent(rayPoints[0]);
            rayPoints[1] = new Point3D(point.X, point.Y, 0.99);
            rayPoints[1] = Renderer.GetWorldPointCurrent(rayPoints[1]);

            Point3D intersection = new Point3D(0, 0, 0);
            double t = 0;

            Point3D[] plane = new Point3D[3];
            plane = viewPort.GetPlane();

            sdMath.AreEndpointsOnOppositeSidesWithNormal(plane, rayPoints, ref intersection, ref t);

            Point3D result = sdMath.LinePlaneIntersectionPoint(intersection, rayPoints, t);

            SnapToGrid(ref result);

            return result;
        }

        /// <summary>
        /// Projects onto the plane of a given triangle instead of the viewport plane. Only
        /// triangle[0..2] are read, so the array must hold at least three points or indexing
        /// throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Point3D GetMapPoint(Point2D point, Point3D[] triangle)
        {
            var viewPort = Viewports[ActiveViewIndex];

            var rayPoints = new norvoTia.sdGeometry.Point3D[2];
            rayPoints[0] = new Point3D(point.X, point.Y, 0.01d);
            rayPoints[0] = Renderer.GetWorldPointEx(rayPoints[0], viewPort);
            rayPoints[1] = new Point3D(point.X, point.Y, 0.99d);
            rayPoints[1] = Renderer.GetWorldPointEx(rayPoints[1], viewPort);

            var intersection = new norvoTia.sdGeometry.Point3D(0.0, 0.0, 0.0);
            double t = 0.0;

            sdMath.AreEndpointsOnOppositeSidesWithNormal(new norvoTia.sdGeometry.Point3D[] { triangle[0], triangle[1], triangle[2] },
                rayPoints, ref intersection, ref t);

            norvoTia.sdGeometry.Point3D result = sdMath.LinePlaneIntersectionPoint(intersection, rayPoints, t);

            // Object snap is updated before Osnap.Type is tested below, so the test sees the snap
            // state for this point.
            SnapToGrid(ref result); UpdateObjectSnap(point, visualProperty.OsnapSize);

            // When no snap is active, the projected, grid-snapped point is stored as the snap's
            // world point, so Osnap.WorldPoint always holds a usable position after this call.
            if (Osnap.Type == OSnapType.none)
            {
                Osnap.WorldPoint = result;
            }

            return result;
        }

        /// <summary>
        /// After the undo manager rolls state back, Regen runs before Refresh so the screen shows
        /// regenerated geometry rather than stale display data. Redo below follows the same order.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Undo()
        {
            UndoManager.Undo();
            Regen();
            Refresh();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Redo()
        {
            UndoManager.Redo();
            Regen();
            Refresh();
        }

        /// <summary>
        /// Full redraw for a new client size. The width goes into ScaleX and the height into
        /// ClientHeight, and every viewport's fractional rectangle is multiplied by them. The size
        /// is stored before the early exits, so a skipped frame still keeps the new dimensions.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ResizeAndRedraw(int width, int height)
        {
            ScaleX = width;
            ClientHeight = height;

            // A zero or negative dimension would give empty viewports, so nothing is drawn.
            if (ClientHeight <= 0 || ScaleX <= 0)
                return;
            if (IsRegenLocked)
                return;

            // IsRubberbandRedrawing is cleared only at the end of a full redraw, so while a rubber
            // band rectangle is being redrawn, further redraw requests are dropped.
            if (GetDrawingState(norvoTia.Constants.DrawingState.RubberbandRect) && IsRubberbandRedrawing)
                return;
            // Fast path while a selection is moving: each viewport is drawn, the view is saved,
            // the moving selection is drawn on top, and buffers are swapped. It returns early, so
            // cursor, snap and per-frame flag resets below don't run for this frame.
            if (Selections.IsInMotion)
            {
                if (GetDrawingState(DrawingState.DrawSelectObjectOnly) || !XORMode)
                {
                    for (var i = 0; i < Viewports.Count; i++)
                    {
                        var viewPort = Viewports[i];
                        // Viewport bounds are stored as fractions of the client area. For example,
                        // xr 0.5 and wr 0.5 with ScaleX 800 give OriginX 400 and Width 400. The
                        // int casts truncate.
                        viewPort.OriginX = (int)(viewPort.xr * ScaleX);
                        viewPort.OriginY = (int)(viewPort.yr * ClientHeight);
                        viewPort.Width = (int)(viewPort.wr * ScaleX);
                        viewPort.Height = (int)(viewPort.hr * ClientHeight);
                        Renderer.DrawNorViewEx(viewPort);
                    }

                    // The plain views are saved before the second pass, which draws only the
                    // selected objects.
                    Renderer.SaveCurrentView();
                    IsBackViewDrawn = false;
                    for (var i = 0; i < Viewports.Count; i++)
                    {
                        var viewPort = Viewports[i];
                        viewPort.OriginX = (int)(viewPort.xr * ScaleX);
                        viewPort.OriginY = (int)(viewPort.yr * ClientHeight);
                        viewPort.Width = (int)(viewPort.wr * ScaleX);
                        viewPort.Height = (int)(viewPort.hr * ClientHeight);
                        // Push and Pop surround each viewport so the selection matrix applied for
                        // one view doesn't carry into the next.
                        Renderer.PushMatrix();
                        Renderer.DrawSelectedObjectViewMatrix(viewPort, Selections.currMatrix);
                        Renderer.PopMatrix();
                    }

                    Renderer.SwapBuffers();
                    return;
                }
            }

            Renderer.WinHeight = ClientHeight;
            Renderer.WinWidth = ScaleX;
            var navigationIdle = IsNavigationIdle();
            Renderer.DisableLineStipple();
            // Borders are reset in layout mode only while navigation is not idle. IsLayoutActive
            // is cleared later in this method, so the flag affects one redraw.
            if (IsLayoutActive && !navigationIdle)
            {
                ResetClippingAndDrawBorders(true);
            }
            else
            {
                ResetClippingAndDrawBorders(false);
            }

            Renderer.EnableScissor();

            // The highlight lists are rebuilt from Objects2. Each object's display status is reset
            // to pass as it is collected, and sdInsert objects also get SetDisplayStatus(pass).
            Highlighter.ClearLists();
            for (var i = 0; i < Objects2.Count; i++)
            {
                Objects2[i].InteractionAttributes.DispStatus = DisplayStatus.pass;
                Highlighter.Collect(Objects2[i]);
                if (Objects2[i] is sdInsert)
                {
                    (Objects2[i] as sdInsert).SetDisplayStatus(DisplayStatus.pass);

                }
            }

            // Rubber band, drag anchor and selection motion lists are reset so the new frame
            // starts without leftover motion state.
            RubberBand.isDrawn = false;
            for (var i = 0; i < Objects.Count; i++)
            {
                Objects[i].ResetDragAnchor();
            }
            if (selection != null)
            {
                selection.MovingObjects.Clear();
                selection.DrawedSelectBaseObjs.Clear();
            }

            // A nonzero ViewTransform means a view navigation is in progress. IsDrawingBlocked is
            // set, and every viewport is redrawn without the clipping-plane reset that the idle
            // branch does.
            if (ViewTransform != 0)
            {
                IsDrawingBlocked = true;
                if (selection != null)
                {
                    selection.MovingObjects.Clear();
                    selection.DrawedSelectBaseObjs.Clear();
                }
                Renderer.DrawBackBuffer();
                for (var i = 0; i < Viewports.Count; i++)
                {
                    var viewPort = Viewports[i];
                    viewPort.OriginX = (int)(viewPort.xr * ScaleX);
                    viewPort.OriginY = (int)(viewPort.yr * ClientHeight);
                    viewPort.Width = (int)(viewPort.wr * ScaleX);
                    viewPort.Height = (int)(viewPort.hr * ClientHeight);
                    viewPort.DrawNorViewEx(Renderer);
                }

                // A pending reset ends the navigation only after this frame has been drawn with
                // the old transform.
                if (ResetNavigationPending)
                {
                    ResetNavigationPending = false;
                    ViewTransform = ViewNavigation.NONE;
                }
            }
            else
            {
                Renderer.DrawBackBuffer();
                // Clipping planes are disabled once up front and again before each viewport, so a
                // plane enabled while drawing one view is off for the next.
                Renderer.DisableAllClippingPlane();
                for (var i = 0; i < Viewports.Count; i++)
                {
                    var viewPort = Viewports[i];
                    viewPort.OriginX = (int)(viewPort.xr * ScaleX);
                    viewPort.OriginY = (int)(viewPort.yr * ClientHeight);
                    viewPort.Width = (int)(viewPort.wr * ScaleX);
                    viewPort.Height = (int)(viewPort.hr * ClientHeight);
                    Renderer.DisableAllClippingPlane();
                    viewPort.DrawNorViewEx(Renderer);
                }
            }

            // The current snap marker is redrawn only outside XOR motion, and only when both
            // DrawOSnapObject and SnapOnRedraw are set.
            if (!IsXorMotion && DrawOSnapObject)
            {
                if (SnapOnRedraw)
                {
                    Osnap.RedrawCurrentSnap();
                }
            }

            // After all viewports are drawn, the renderer's matrix is set from the active viewport
            // rather than left with whichever view was drawn last.
            Renderer.CopyMatrixFrom(Viewports[ActiveViewIndex]);

            IsMatrixDirty = false;
            // ZOOM lasts one frame and is cleared here. Other navigation modes stay until
            // ResetNavigationPending is handled.
            if (ViewTransform == ViewNavigation.ZOOM)
                ViewTransform = ViewNavigation.NONE;
            IsLayoutActive = false;

            Renderer.DisableScissor();

            // The custom cursor is drawn, and its world and window positions recorded, only for
            // the arrow cursor after the mouse has moved. Otherwise it is hidden.
            if (userControl.GetCursor() == ArrowCursor.cursor && IsCursorMoved)
            {
                var worldPoint = GetWorldPoint(new Point3D(CursorPosition.x, CursorPosition.y, 0));
                GetCursorObject().DrawCursorAt(worldPoint);
                GetCursorObject().isCursorDrawn = true;
                GetCursorObject().worldPosition = worldPoint;
                GetCursorObject().windowPosition = new Point2D(CursorPosition.x, CursorPosition.y);
            }
            else
            {
                GetCursorObject().HideCursor();
            }
            // After the swap, per-frame state is reset. Clearing IsCursorMoved means the next
            // frame draws the cursor only if the mouse moves again.
            Renderer.SwapBuffers();
            IsRubberbandRedrawing = false;
            Renderer.RegenerateColorPicker = true;
            Osnap.ClearHistory();

            RubberBand.isDrawn = false;
            for (var i = 0; i < DirtyItems.Count; i++)
            {
                DirtyItems[i].IsXorShown = false;
            }
            FrameNotifierField.DeactivateGuides();
            Polar.drawPerpendication();
            IsCursorMoved = false;
        }

        /// <summary>
        /// Main scene render, following the same steps as ResizeAndRedraw. The differences: the
        /// size comes from the control's Width and Height, pan and soft shadows are handled,
        /// Objects2 statuses are not reset, and RunPostRenderTool runs at the end.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void RenderScene()
        {
            // Without an object list nothing is done, not even ActivateRender.
            if (Objects == null) return;

            // The render context is activated before any renderer call. The early exits below can
            // still return after activation.
            ActivateRender();
            ScaleX = Width;
            ClientHeight = Height;
            if (ClientHeight <= 0 || ScaleX <= 0)
                return;
            if (IsRegenLocked)
                return;
            if (GetDrawingState(DrawingState.RubberbandRect) && IsRubberbandRedrawing)
                return;
            // Same motion fast path as in ResizeAndRedraw, returning before post-render tool
            // cleanup.
            if (Selections.IsInMotion)
            {
                if (GetDrawingState(DrawingState.DrawSelectObjectOnly) || !XORMode)
                {
                    for (var i = 0; i < Viewports.Count; i++)
                    {
                        var viewPort = Viewports[i];
                        viewPort.OriginX = (int)(viewPort.xr * ScaleX);
                        viewPort.OriginY = (int)(viewPort.yr * ClientHeight);
                        viewPort.Width = (int)(viewPort.wr * ScaleX);
                        viewPort.Height = (int)(viewPort.hr * ClientHeight);
                        Renderer.DrawNorViewEx(viewPort);
                    }

                    Renderer.SaveCurrentView();
                    IsBackViewDrawn = false;
                    for (var i = 0; i < Viewports.Count; i++)
                    {
                        var viewPort = Viewports[i];
                        viewPort.OriginX = (int)(viewPort.xr * ScaleX);
                        viewPort.OriginY = (int)(viewPort.yr * ClientHeight);
                        viewPort.Width = (int)(viewPort.wr * ScaleX);
                        viewPort.Height = (int)(viewPort.hr * ClientHeight);
                        Renderer.PushMatrix();
                        Renderer.DrawSelectedObjectViewMatrix(viewPort, Selections.currMatrix);
                        Renderer.PopMatrix();
                    }

                    Renderer.SwapBuffers();
                    return;
                }
            }

            Renderer.WinHeight = ClientHeight;
            Renderer.WinWidth = ScaleX;
            var navigationIdle = IsNavigationIdle();
            Renderer.DisableLineStipple();
            if (IsLayoutActive && !navigationIdle)
            {
                ResetClippingAndDrawBorders(true);
            }
            else
            {
                ResetClippingAndDrawBorders(false);
            }

            Renderer.EnableScissor();

            // Unlike ResizeAndRedraw, only the highlighter lists are cleared. Objects2 display
            // statuses are left as they are.
            Highlighter.ClearLists();

            RubberBand.isDrawn = false;

            for (var i = 0; i < Objects.Count; i++)
            {
                Objects[i].ResetDragAnchor();
            }
            if (selection != null)
            {
                selection.MovingObjects.Clear();
                selection.DrawedSelectBaseObjs.Clear();
            }

            if (ViewTransform != 0)
            {
                // Panning redraws every viewport except the last through the normal path, then
                // lets ActiveView.RenderPan draw.
                if (IsPanEnabled && ViewTransform == ViewNavigation.PAN)
                {
                    IsDrawingBlocked = true;
                    if (selection != null)
                    {
                        selection.MovingObjects.Clear();
                        selection.DrawedSelectBaseObjs.Clear();
                    }
                    Renderer.DrawBackBuffer();
                    for (var i = 0; i < Viewports.Count; i++)
                    {
                        // The final index is skipped. With one viewport the loop draws nothing and
                        // RenderPan does all the drawing.
                        if (i == Viewports.Count - 1)
                            break;

                        var viewPort = Viewports[i];
                        viewPort.OriginX = (int)(viewPort.xr * ScaleX);
                        viewPort.OriginY = (int)(viewPort.yr * ClientHeight);
                        viewPort.Width = (int)(viewPort.wr * ScaleX);
                        viewPort.Height = (int)(viewPort.hr * ClientHeight);
                        viewPort.DrawNorViewEx(Renderer);
                    }

                    ActiveView.RenderPan(Renderer);

                    if (ResetNavigationPending)
                    {
                        ResetNavigationPending = false;
                        ViewTransform = ViewNavigation.NONE;
                    }
                }
                else
                {
                    IsDrawingBlocked = true;
                    if (selection != null)
                    {
                        selection.MovingObjects.Clear();
                        selection.DrawedSelectBaseObjs.Clear();
                    }

                    // When soft shadows are supported, DrawSoftShadow replaces both the
                    // view-matrix updates and the per-viewport loop.
                    if(Renderer.IsSoftShadowSupported())
                    {
                        DrawSoftShadow();
                    }
                    else
                    {
                        // Each entry of GetViewList updates the renderer's current view matrix
                        // before the viewports are drawn. GetViewList is called again on every
                        // iteration.
                        for (var i = 0; i < GetViewList().Count; i++)
                            Renderer.UpdateCurrentViewMatrix(GetViewList()[i]);

                        Renderer.DrawBackBuffer();
                        for (var i = 0; i < Viewports.Count; i++)
                        {
                            var viewPort = Viewports[i];
                            viewPort.OriginX = (int)(viewPort.xr * ScaleX);
                            viewPort.OriginY = (int)(viewPort.yr * ClientHeight);
                            viewPort.Width = (int)(viewPort.wr * ScaleX);
                            viewPort.Height = (int)(viewPort.hr * ClientHeight);
                            viewPort.DrawNorViewEx(Renderer);
                        }
                    }

                    if (ResetNavigationPending)
                    {
                        ResetNavigationPending = false;
                        ViewTransform = ViewNavigation.NONE;
                    }
                }
            }
            else
            {
                // Idle rendering uses the soft shadow path when available. Otherwise it takes the
                // same clipping-reset loop as ResizeAndRedraw.
                if (Renderer.IsSoftShadowSupported())
                {
                    DrawSoftShadow();
                }
                else
                {
                    Renderer.DrawBackBuffer();
                    Renderer.DisableAllClippingPlane();
                    for (var i = 0; i < Viewports.Count; i++)
                    {
                        var viewPort = Viewports[i];
                        viewPort.OriginX = (int)(viewPort.xr * ScaleX);
                        viewPort.OriginY = (int)(viewPort.yr * ClientHeight);
                        viewPort.Width = (int)(viewPort.wr * ScaleX);
                        viewPort.Height = (int)(viewPort.hr * ClientHeight);
                        Renderer.DisableAllClippingPlane();
                        viewPort.DrawNorViewEx(Renderer);
                    }
                }
            }

            if (!IsXorMotion && DrawOSnapObject)
            {
                if (SnapOnRedraw)
                {
                    // Unlike ResizeAndRedraw, the snap is redrawn only when a snap type is
                    // actually set.
                    if (Osnap.Type != OSnapType.none)
                    {
                        Osnap.RedrawCurrentSnap();
                    }
                }
            }

            Renderer.CopyMatrixFrom(Viewports[ActiveViewIndex]);

            IsMatrixDirty = false;
            if (ViewTransform == ViewNavigation.ZOOM)
                ViewTransform = ViewNavigation.NONE;
            IsLayoutActive = false;

            Renderer.DisableScissor();

            if (userControl.GetCursor() == ArrowCursor.cursor && IsCursorMoved)
            {
                var worldPoint = GetWorldPoint(new Point3D(CursorPosition.x, CursorPosition.y, 0));
                GetCursorObject().DrawCursorAt(worldPoint);
                GetCursorObject().isCursorDrawn = true;
                GetCursorObject().worldPosition = worldPoint;
                GetCursorObject().windowPosition = new Point2D(CursorPosition.x, CursorPosition.y);
            }
            else
            {
                GetCursorObject().HideCursor();
            }

            Renderer.SwapBuffers();
            IsRubberbandRedrawing = false;
            Renderer.RegenerateColorPicker = true;
            Osnap.ClearHistory();

            RubberBand.isDrawn = false;
            for (var i = 0; i < DirtyItems.Count; i++)
            {
                DirtyItems[i].IsXorShown = false;
            }
            FrameNotifierField.DeactivateGuides();
            Polar.drawPerpendication();
            IsCursorMoved = false;

            // Runs last, after the buffers are swapped and per-frame flags are reset.
            RunPostRenderTool();
        }

        /// <summary>
        /// ResolutionLevel counts calls. Calls 1 to 29 return at once. On the 30th call the counter
        /// reaches 30, is reset to 0, and the parent's text is updated, so the title changes once
        /// per 30 calls.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void UpdateFrameRateTitle()
        {
            if (30 > (ResolutionLevel = ResolutionLevel + 1))
                return;
            ResolutionLevel = 0;

            // The parent text is set twice. It ends as the frame rate, a separator and
            // visibleObjectCount, for example "60 | 1200".
            string title = GetFrameRate().ToString();
            userControl.SetParentText(title);

            title = title + " | " + visibleObjectCount;
            userControl.SetParentText(title);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DrawSoftShadow()
        {
            Renderer.DrawSoftShadowExt();
        }

        /// <summary>
        /// The main Ground renders its shadow first, then each entry in Grounds in list order. Each
        /// receives this draw area.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ProcessGroundAndObjects()
        {
            Ground.RenderShadow(this);
            for (var i = 0; i < Grounds.Count; ++i)
            {
                Grounds[i].RenderShadow(this);
            }
        }

        /// <summary>
        /// Multiplies two 16-element OpenGL-layout matrices. Both are unpacked to 4x4 form and
        /// combined by matrixPreMultiply. The product is read from m2, so the second argument holds
        /// the result, which is packed back into a new array. The inputs a and b are not written.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double[] Multiply(double[] a, double[] b)
        {
            var h = new double[16];
            var m1 = new sdMatrix();
            var m2 = new sdMatrix();

            sdMatrix.PastOpenGL16to4x4Matrix(a, m1.mat);
            sdMatrix.PastOpenGL16to4x4Matrix(b, m2.mat);
            sdMatrix.matrixPreMultiply(m1.mat, m2.mat);
            sdMatrix.Past4x4to16MatrixOpenGL(m2.mat, h);

            return h;
        }

        /// <summary>
        /// With FilterByType on, only GouraudObject instances are drawn and everything else is
        /// skipped. With it off, every object is drawn colored.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DrawEntity(sdBase pObj)
        {
            if (FilterByType)
            {
                if (!(pObj is GouraudObject))
                    return;
            }

            pObj.DrawColored(true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DrawAllViewports()
        {
            Renderer.DrawBackBuffer();
            Renderer.DisableAllClippingPlane();
            for (var i = 0; i < Viewports.Count; i++)
            {
                var viewPort = Viewports[i];
                viewPort.OriginX = (int)(viewPort.xr * ScaleX);
                viewPort.OriginY = (int)(viewPort.yr * ClientHeight);
                viewPort.Width = (int)(viewPort.wr * ScaleX);
                viewPort.Height = (int)(viewPort.hr * ClientHeight);
                Renderer.DisableAllClippingPlane();
                // The line width is reset before every viewport, so each draw starts from 1.1
                // whatever the previous one left.
                DefaultLineWidth = 1.1f;
                viewPort.DrawNorViewEx(Renderer);
            }
        }

        /// <summary>
        /// Exposes the flag that ProcessFrame sets once the display-time limit is passed. Nothing
        /// here clears it again.
        /// </summary>
        public bool RuntimeLimitReach
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return isMirrored; }
        }


        /// <summary>
        /// Per-tick step. Returns true when fly navigation is active or animationTimer was invoked,
        /// and false otherwise. In XOR motion it draws the moving selection, either by full redraw
        /// or by XOR drawing on the front buffer.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool ProcessFrame()
        {
            // Without a license, the elapsed display time divided by 60 is compared with
            // FieldOfView. For example, 600 against a FieldOfView of 5 gives 10, which exceeds it
            // and sets isMirrored.
            if (!IsLicense)
            {
                DisplayTimer.GetEndTime();
                var lastTime = DisplayTimer.GetDisplayTime() / 60.0;
                if (lastTime > FieldOfView)
                {
                    isMirrored = true;
                }
            }

            // Orientation animation takes priority. One step is advanced and the method returns
            // false, skipping XOR motion and animationTimer for this tick.
            if (animateOrientation.AnimateOn)
            {
                animateOrientation.Advance();
                IsFlyNavigating = true;
                return false;
            }

            if (IsXorMotion)
            {
                if (selection == null)
                    return false;
                // XorIndex is passed by ref to the XOR draw below. Once it reaches the count of
                // MotionSelectBases, later ticks return here without drawing.
                if (XorIndex >= selection.MotionSelectBases.Count)
                    return false;
                // Full-redraw motion: the scene is refreshed quickly, then the selection is drawn
                // in every viewport inside a single Push/Pop pair before swapping.
                if (GetDrawingState(DrawingState.DrawSelectObjectOnly) || !XORMode)
                {
                    RefreshQuick();

                    Renderer.PushMatrix();
                    for (var i = 0; i < Viewports.Count; i++)
                    {
                        var viewPort = Viewports[i];
                        viewPort.OriginX = (int)(viewPort.xr * ScaleX);
                        viewPort.OriginY = (int)(viewPort.yr * ClientHeight);
                        viewPort.Width = (int)(viewPort.wr * ScaleX);
                        viewPort.Height = (int)(viewPort.hr * ClientHeight);
                        Renderer.DrawSelectedObjectViewMatrix(viewPort, selection.currMatrix);
                    }
                    Renderer.PopMatrix();

                    // The selection matrix is copied into CurrentMatrix. Cloning a double[,]
                    // copies the values, so later changes to the selection matrix don't alter it.
                    CurrentMatrix.mat = (double[,])selection.currMatrix.mat.Clone();
                    Renderer.SwapBuffers();
                }
                else
                {
                    // XOR path: drawing goes straight to the front buffer with rubber band mode
                    // on, so nothing is swapped.
                    Renderer.EnableRubberBand();

                    Renderer.DrawFrontBuffer();
                    bool lastViewPort = false;
                    for (var i = 0; i < Viewports.Count; i++)
                    {
                        var viewPort = Viewports[i];
                        viewPort.OriginX = (int)(viewPort.xr * ScaleX);
                        viewPort.OriginY = (int)(viewPort.yr * ClientHeight);
                        viewPort.Width = (int)(viewPort.wr * ScaleX);
                        viewPort.Height = (int)(viewPort.hr * ClientHeight);
                        // Only the final viewport gets lastViewPort true. With three viewports the
                        // flags are false, false, true.
                        if (i == Viewports.Count - 1)
                            lastViewPort = true;
                        Renderer.DrawXorObjectViewMatrix(viewPort, selection.currMatrix, selection.MotionSelectBases, ref XorIndex, 100, lastViewPort);
                    }

                    CurrentMatrix.mat = (double[,])selection.currMatrix.mat.Clone();

                    // Rubber band mode and back-buffer drawing are restored before the snap marker
                    // is refreshed or cleared. Both snap steps require DrawOSnapObject.
                    Renderer.DisableRubberBand();
                    Renderer.DrawBackBuffer();
                    if (ObjectSnap2.Type != OSnapType.none && DrawOSnapObject == true)
                        RefreshObjectSnap();

                    if (ObjectSnap2.Type == OSnapType.none && DrawOSnapObject == true)
                        ClearObjectSnap();
                }


            }
            else
            {
                // Flying View
                if (ActiveView != null && ActiveView.IsFlyOn())
                {
                    // While flying, only the magnifier is refreshed here and true is returned
                    // before animationTimer is checked.
                    if (ActiveView.magnifierEnabled)
                        ActiveView.RefreshMagnifier();

                    IsFlyNavigating = true;
                    return true;
                }
                else
                    IsFlyNavigating = false;
            }
            // Reached after XOR motion or when not flying. If the animation callback is set, it is
            // invoked with this and a null argument, and the result is true.
            if (animationTimer != null)
            {
                animationTimer(this, null);
                return true;
            }

            return false;
        }
        /// <summary>
        /// Returns the same condition that makes ProcessFrame invoke animationTimer: true only when
        /// a callback is set.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool AutoRefresh()
        {
            if (animationTimer != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Called only at the end of RenderScene, so rubber band records are cleared after each
        /// completed scene render but not after ResizeAndRedraw or the motion fast path.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void RunPostRenderTool()
        {
            // The RubberBand slot of the tool list is expected to hold the rubber band tool; any other tool
            // there is ignored.
            var rubberBandTool = Tools[(int)DrawToolType.RubberBand] as RubberBandTool;
            if (rubberBandTool != null)
            {
                rubberBandTool.ClearRubberRecord();
            }
        }
    }
}
