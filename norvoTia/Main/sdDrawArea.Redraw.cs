/*
 * Draws and refreshes the scene of a multi-viewport drawing area, including the temporary overlays
 * drawn while the user edits, zooms or previews objects. Most drawing methods share one pattern:
 * they first recompute each viewport's pixel rectangle from its ratio fields (xr, yr, wr, hr) and
 * the current client size, and then call the renderer for that viewport. Overlays are drawn into
 * the front buffer between EnableRubberBand/DrawFrontBuffer and DisableRubberBand/DrawBackBuffer.
 * Full frames go through RenderFrame or DrawSpaceView. The timing methods print elapsed seconds to
 * the console.
 */
namespace norvoTia.Main
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using norvoTia;
    using System.Windows.Forms;
    using norvoTia.View;
    using norvoTia.Tools;
    using norvoTia.sdGeometry;
    using norvoTia.Constants;
    using norvoTia.Objects;
    using norvoTia.Visual;
    using norvoTia.Utility;
    using norvoTia.Professional.Misc;
    using norvoTia.External.Rendering;
    using System.Runtime.ConstrainedExecution;

    public partial class sdDrawArea : IDrawArea
    {
        /// <summary>
        /// Updates the drawing area's view.
        /// Calling this method for redraw the entire area(screen)
        /// Only call this method if you have changed the drawing output composition
        /// It will take effect the next time the drawing area's view is redraw
        /// This method is rarely used in certain cases
        /// It particularly helps when you integrate the ODraw engine within your own system
        /// eg. Game design
        /// 刷新绘图区
        /// 调用此方法来更新绘图输出
        /// 只有当改变了绘图输出时才应该调用此方法
        /// 这个方法很少被使用
        /// 当把ODraw集成到用户自己的软件系统中时，这个方法将变得尤其重要
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public void UpdateScene()
        {
            // The cursor flag is set before the swap so that the cursor is part of the frame
            // shown.
            GetCursorObject().drawCursor = true;
            this.Renderer.SwapBuffers();
        }
        /// <summary>
        /// Activate the rendering context
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public void ActivateRender()
        {
            // Makes the renderer's context current, so that later renderer calls act on this
            // drawing area.
            Renderer.MakeCurrent();
        }
        internal void HandleMouseMove(object sender, sdMouseEventArgs e)
        {
            // Mouse moves act here only while AutoZoom is on, and each move performs one zoom step
            // at the mouse position.
            if (this.AutoZoom)
            {
                // The view is saved before the zoom changes it, so the document keeps the view
                // from before this step.
                Document.SaveView(GetCurrentMatrix());
                ZoomAtPoint(e, ActiveView);
                // IsZoomed is only set when the arrow cursor is showing and XOR mode is off.
                if (this.userControl.GetCursor() == this.ArrowCursor.cursor && !XORMode)
                {
                    IsZoomed = true;
                }
                this.Refresh();
                // In XOR mode the refresh redraws the frame, so the last mouse event is sent again
                // to put the cursor overlay back.
                if (XORMode && lastMouseArgs != null && this.userControl.GetCursor() == this.ArrowCursor.cursor)
                {
                    GetCursorObject().MouseMove(lastMouseArgs);
                }
            }
        }
        internal void HandleKeyDown(object sender, sdKeyEventArgs e)
        {
            if (AutoInput || this.IsToolNavigating())
            {
                // The active tool receives keys only when AutoInput is on or a navigation tool is
                // running. ActiveToolType is cast to an index into Tools.
                Tools[(int)this.ActiveToolType].KeyDown(this, e);
            }
            // Key value 27 is Escape, which clears the clipping state in every case.
            if (e.KeyValue == 27)
            {
                this.IsClipped = false;
            }
            // When the camera is on, Escape also switches to the Select tool, passes the key to
            // keyDown and refreshes.
            if (camera.On && e.KeyValue == 27)
            {
                ActiveToolType = DrawToolType.Select;
                this.keyDown(e);
                this.Refresh();
            }
        }
        internal void SendLastMouseMove()
        {
            // Sends the stored lastMouseArgs to the cursor object again. It passes on whatever is
            // stored, including null.
            this.GetCursorObject().MouseMove(lastMouseArgs);
        }
        internal void ZoomAtPoint(sdMouseEventArgs e, sdViewport viewport)
        {
            sdGeometry.Point3D worldPoint = new sdGeometry.Point3D(0, 0, 0);
            // The viewport's matrix is copied into the renderer first, so GetWorldPoint unprojects
            // with this viewport's view and not another one.
            this.Renderer.CopyMatrixFrom(viewport);
            // The screen position is unprojected at depth 0.5 to get the world point that the
            // wheel zoom centres on.
            worldPoint = GetWorldPoint(new sdGeometry.Point3D(e.X, e.Y, 0.5));
            // While ViewTransform is not NONE, RedrawScene returns early, so selection redraws are
            // held back during the zoom.
            ViewTransform = ViewNavigation.ZOOM;
            Renderer.MouseWheel(viewport, e.Delta, e.X, e.Y, worldPoint);
            this.ResetNavigationPending = true;
            viewport.isLinked = true;
            // After the view changes, the color picker, the scene, the rubber band and each
            // object's drag anchor are all marked stale.
            this.Renderer.RegenerateColorPicker = true;
            MarkSceneDirty();
            RubberBand.isDrawn = false;
            for (int i = 0; i < Objects.Count; i++)
            {
                Objects[i].ResetDragAnchor();
            }
        }
        internal void UpdateObjectsNoXor()
        {
            // This performs the same overlay reset as the end of ZoomAtPoint, without changing the
            // view.
            RubberBand.isDrawn = false;
            for (int i = 0; i < Objects.Count; i++)
            {
                Objects[i].ResetDragAnchor();
            }
        }
        internal void SnapToGrid(ref sdGeometry.Point3D point)
        {
            // Perspective views return the point unchanged. Snapping is also skipped when SnapGrid
            // is off.
            if (ActiveView.Projection == ProjType.Perspective)
            {
                return;
            }
            if (ActiveView.SnapGrid)
            {
                sdViewport viewport = GetActiveViewport();
                sdMatrix inverse = viewport.UCSform.Inverse();
                // The point is moved into UCS coordinates by subtracting the viewport origin and
                // then applying the inverse UCS matrix. The grid is laid out in that space.
                point = point - viewport.Origin;
                inverse.TransFormPts(ref point);
                // Z is kept aside, so snapping moves only X and Y.
                double z = point.Z;
                sdGeometry.Point3D snapped = point;
                double ratioX = snapped.X / viewport.SnapXSpace;
                double ratioY = snapped.Y / viewport.SnapYSpace;
                // The cast truncates toward zero. The checks below then round half away from zero.
                // For example, with a spacing of 10, an X of 23 gives ratio 2.3 and cell 2, so X
                // becomes 20. An X of 27 gives ratio 2.7, which moves the cell to 3, so X becomes
                // 30. An X of -27 truncates to -2 and then moves to -3, so X becomes -30.
                int cellX = (int)(snapped.X / viewport.SnapXSpace);
                int cellY = (int)(snapped.Y / viewport.SnapYSpace);
                if (Math.Abs(ratioX - cellX) >= 0.5)
                {
                    if (ratioX < 0) cellX--;
                    else cellX++;
                }
                if (Math.Abs(ratioY - cellY) >= 0.5)
                {
                    if (ratioY < 0) cellY--;
                    else cellY++;
                }
                snapped = new sdGeometry.Point3D(cellX * viewport.SnapXSpace, cellY * viewport.SnapYSpace, z);
                // These steps reverse the entry steps in the opposite order: the UCS matrix is
                // applied first and then the origin is added back.
                viewport.UCSform.TransFormPts(ref snapped);
                snapped += viewport.Origin;
                point = snapped;
            }
        }
        internal void PickMapPoint(sdGeometry.Point2D point)
        {
            // The pick runs with the rubber band enabled and front-buffer drawing on. Both are
            // undone at the end.
            this.Renderer.EnableRubberBand();
            Renderer.DrawFrontBuffer();
            int i = 0;
            for (; i < Viewports.Count; i++)
            {
                sdViewport viewport = Viewports[i];
                // Each viewport's pixel rectangle comes from its ratios. For example, with xr 0.5
                // and ScaleX 800, OriginX is 400. Heights use ClientHeight and widths use ScaleX.
                viewport.OriginX = (int)(viewport.xr * ScaleX);
                viewport.OriginY = (int)(viewport.yr * ClientHeight);
                viewport.Width = (int)(viewport.wr * ScaleX);
                viewport.Height = (int)(viewport.hr * ClientHeight);
            }
            // The mapped point is stored in LastWorldPoint and not returned.
            LastWorldPoint = this.GetMapPoint(point);
            i = 0;
            for (; i < Viewports.Count; i++)
            {
                sdViewport viewport = Viewports[i];
                viewport.OriginX = (int)(viewport.xr * ScaleX);
                viewport.OriginY = (int)(viewport.yr * ClientHeight);
                viewport.Width = (int)(viewport.wr * ScaleX);
                viewport.Height = (int)(viewport.hr * ClientHeight);
            }
            this.Renderer.DisableRubberBand();
            this.Renderer.DrawBackBuffer();
        }
        internal void DrawRubberBands(sdGeometry.Point2D start, sdGeometry.Point2D end)
        {
            // One rubber band from start to end is drawn in each viewport.
            for (int i = 0; i < Viewports.Count; i++)
            {
                sdViewport viewport = Viewports[i];
                viewport.OriginX = (int)(viewport.xr * ScaleX);
                viewport.OriginY = (int)(viewport.yr * ClientHeight);
                viewport.Width = (int)(viewport.wr * ScaleX);
                viewport.Height = (int)(viewport.hr * ClientHeight);
                Renderer.DrawRubberBand(viewport, start, end);
            }
        }
        internal void DrawSelectionMatrix(sdMatrix matrix)
        {
            for (int i = 0; i < Viewports.Count; i++)
            {
                sdViewport viewport = Viewports[i];
                viewport.OriginX = (int)(viewport.xr * ScaleX);
                viewport.OriginY = (int)(viewport.yr * ClientHeight);
                viewport.Width = (int)(viewport.wr * ScaleX);
                viewport.Height = (int)(viewport.hr * ClientHeight);
                // Push and Pop keep the renderer's matrix stack balanced across viewports. Each
                // viewport restores its own view before the selection matrix, taken from
                // Selections.currMatrix, is drawn.
                Renderer.PushMatrix();
                Renderer.RestoreCurrentView(viewport);
                Renderer.DrawSelectedObjectViewMatrix(viewport, Selections.currMatrix);
                Renderer.PopMatrix();
            }
        }
        internal void DrawObjects(IRenderer target, List<sdBase> objects)
        {
            // Each object draws its overlay on the given target and not on this area's Renderer.
            for (int i = 0; i < objects.Count; i++)
            {
                sdBase obj = objects[i];
                obj.RenderOverlay(target);
            }
        }
        internal void RedrawWithMatrix(sdMatrix matrix)
        {
            RedrawScene(matrix);
        }
        internal void RedrawScene(sdMatrix matrix)
        {
            // RedrawScene has two branches. With XOR mode off it draws the full buffered frame.
            // With XOR mode on it only redraws recorded selections on the front buffer.
            if (!XORMode)
            {
                // Nothing is drawn while a view navigation such as ZoomAtPoint is in progress.
                if (ViewTransform != ViewNavigation.NONE) return;
                RefreshQuick();
                for (int i = 0; i < Viewports.Count; i++)
                {
                    sdViewport viewport = Viewports[i];
                    viewport.OriginX = (int)(viewport.xr * ScaleX);
                    viewport.OriginY = (int)(viewport.yr * ClientHeight);
                    viewport.Width = (int)(viewport.wr * ScaleX);
                    viewport.Height = (int)(viewport.hr * ClientHeight);
                    Renderer.PushMatrix();
                    Renderer.DrawSelectedObjectViewMatrix(viewport, matrix);
                    Renderer.PopMatrix();
                }
                // The matrix array is cloned, so later changes to the selection's matrix do not
                // also change CurrentMatrix. RedrawScene's XOR branch draws with this copy.
                CurrentMatrix.mat = (double[,])selection.currMatrix.mat.Clone();
                Renderer.SwapBuffers();
                // XorIndex counts buffered redraws. The XOR branch sets it back to 0.
                XorIndex++;
            }
            else
            {
                XorIndex = 0;
                // Recorded selections are drawn once with CurrentMatrix. The list is then cleared,
                // so the next call does not draw them again.
                if (selection != null && selection.DrawedSelectBaseObjs.Count > 0)
                {
                    DrawXorSelection(this.selection.DrawedSelectBaseObjs, this.CurrentMatrix);
                    selection.DrawedSelectBaseObjs.Clear();
                }
            }
        }
        internal void SetObjectWorldVertex(sdBase obj, sdGeometry.Point3D point, int index)
        {
            // The object is added to the GetBaseObjects list for the length of the edit. That list
            // is cleared at the end, so any other entries are lost as well.
            GetBaseObjects().Add(obj);
            Renderer.EnableRubberBand();
            Renderer.DrawFrontBuffer();
            int i = 0;
            for (; i < Viewports.Count; i++)
            {
                sdViewport viewport = Viewports[i];
                viewport.OriginX = (int)(viewport.xr * ScaleX);
                viewport.OriginY = (int)(viewport.yr * ClientHeight);
                viewport.Width = (int)(viewport.wr * ScaleX);
                viewport.Height = (int)(viewport.hr * ClientHeight);
                // The overlay pass runs before and after the vertex change. Under XOR drawing, the
                // first pass erases the outline already on screen and the second draws the edited
                // shape.
                viewport.DrawXorOverlay(Renderer, this.Objects2, this);
            }
            // The vertex is changed in world coordinates between the two passes.
            // SetObjectWindowVertex does the same with a window point.
            obj.SetWorldVertex(index, point);
            i = 0;
            for (; i < Viewports.Count; i++)
            {
                sdViewport viewport = Viewports[i];
                viewport.OriginX = (int)(viewport.xr * ScaleX);
                viewport.OriginY = (int)(viewport.yr * ClientHeight);
                viewport.Width = (int)(viewport.wr * ScaleX);
                viewport.Height = (int)(viewport.hr * ClientHeight);
                viewport.DrawXorOverlay(Renderer, this.Objects2, this);
            }
            this.Renderer.DisableRubberBand();
            this.Renderer.DrawBackBuffer();
            this.GetBaseObjects().Clear();
            this.Renderer.DisableLineStipple();
        }
        internal void SetObjectWindowVertex(sdBase obj, sdGeometry.Point2D point, int index)
        {
            GetBaseObjects().Add(obj);
            Renderer.EnableRubberBand();
            Renderer.DrawFrontBuffer();
            int i = 0;
            for (; i < Viewports.Count; i++)
            {
                sdViewport viewport = Viewports[i];
                viewport.OriginX = (int)(viewport.xr * ScaleX);
                viewport.OriginY = (int)(viewport.yr * ClientHeight);
                viewport.Width = (int)(viewport.wr * ScaleX);
                viewport.Height = (int)(viewport.hr * ClientHeight);
                viewport.DrawXorOverlay(Renderer, Objects2, this);
            }
            obj.SetWindowVertex(index, point);
            i = 0;
            for (; i < Viewports.Count; i++)
            {
                sdViewport viewport = Viewports[i];
                viewport.OriginX = (int)(viewport.xr * ScaleX);
                viewport.OriginY = (int)(viewport.yr * ClientHeight);
                viewport.Width = (int)(viewport.wr * ScaleX);
                viewport.Height = (int)(viewport.hr * ClientHeight);
                viewport.DrawXorOverlay(Renderer, Objects2, this);
            }
            Renderer.DisableRubberBand();
            Renderer.DrawBackBuffer();
            GetBaseObjects().Clear();
            // Line stipple is turned off after the overlay, so dashed overlay drawing does not
            // carry into later drawing.
            Renderer.DisableLineStipple();
        }
        internal bool ShouldSimplify(object obj)
        {
            // Returns false when no simplify handler is set. Otherwise the handler decides, given
            // the object and the renderer.
            return drawSimplifyHandler != null && drawSimplifyHandler(obj, renderer);
        }
        internal double GetLodScale(object obj)
        {
            // Falls back to a scale of 1 when no LOD handler is set.
            if (lodScaleHandler != null) return lodScaleHandler(obj, renderer);
            return 1d;
        }
        internal void PreviewObjects(List<sdBase> objects)
        {
            // Objects are only added to the base list for a single overlay pass. Unlike
            // SetObjectWorldVertex, there is no erase pass, and the list is cleared afterwards.
            int i = 0;
            for (; i < objects.Count; i++)
            {
                GetBaseObjects().Add(objects[i]);
            }
            Renderer.EnableRubberBand();
            Renderer.DrawFrontBuffer();
            i = 0;
            for (; i < Viewports.Count; i++)
            {
                sdViewport viewport = Viewports[i];
                viewport.OriginX = (int)(viewport.xr * ScaleX);
                viewport.OriginY = (int)(viewport.yr * ClientHeight);
                viewport.Width = (int)(viewport.wr * ScaleX);
                viewport.Height = (int)(viewport.hr * ClientHeight);
                viewport.DrawXorOverlay(Renderer, Objects2, this);
            }
            Renderer.DisableRubberBand();
            Renderer.DrawBackBuffer();
            GetBaseObjects().Clear();
            Renderer.DisableLineStipple();
        }
        internal void DrawXorSelection(List<sdSelectBase> objects, sdMatrix matrix)
        {
            Renderer.EnableRubberBand();
            Renderer.DrawFrontBuffer();
            for (int i = 0; i < Viewports.Count; i++)
            {
                sdViewport viewport = Viewports[i];
                viewport.OriginX = (int)(viewport.xr * ScaleX);
                viewport.OriginY = (int)(viewport.yr * ClientHeight);
                viewport.Width = (int)(viewport.wr * ScaleX);
                viewport.Height = (int)(viewport.hr * ClientHeight);
                // The same selection list and matrix are drawn in every viewport on the front
                // buffer.
                Renderer.DrawXorObjectViewMatrix(viewport, matrix, objects);
            }
            Renderer.DisableRubberBand();
            Renderer.DrawBackBuffer();
        }
        internal void DrawXorObjects(List<sdBase> objects, sdMatrix matrix)
        {
            Renderer.EnableRubberBand();
            Renderer.DrawFrontBuffer();
            for (int i = 0; i < Viewports.Count; i++)
            {
                sdViewport viewport = Viewports[i];
                viewport.OriginX = (int)(viewport.xr * ScaleX);
                viewport.OriginY = (int)(viewport.yr * ClientHeight);
                viewport.Width = (int)(viewport.wr * ScaleX);
                viewport.Height = (int)(viewport.hr * ClientHeight);
                // The object list is converted to select-base entries once per viewport inside the
                // loop.
                Renderer.DrawXorObjectViewMatrix(viewport, matrix, ConvertTosdSelectBase(objects));
            }
            Renderer.DisableRubberBand();
            Renderer.DrawBackBuffer();
        }
        internal void ClearObjectSnap()
        {
            // ClearObjectSnap pops the snap state and RefreshObjectSnap pushes the current snap,
            // so calls should come in pairs to keep the snap stack balanced.
            Osnap.PopSnapPoint();
        }
        internal void RefreshObjectSnap()
        {
            Osnap.PushCurrentSnap();
        }
        internal void RaisePolarToolTip(sdGeometry.Point3D point, string text)
        {
            bool handled = false;
            // The handler can change the text and set handled to true to stop the default angle
            // label from being drawn.
            if (polarToolTipHandler != null) polarToolTipHandler(this, point, ref text, ref handled);
            if (!handled) Polar.DrawAngleLabel(point, Renderer, text);
        }
        internal void DrawByMode()
        {
            // The modes are checked in a fixed order: perspective, points, text only, Shift, then
            // Alt. Only the first match draws, and if none matches nothing is drawn.
            if (IsPerspective)
            {
                for (int i = 0; i < Objects2.Count; i++)
                {
                    Objects2[i].IsVisibleIn(Renderer);
                }
            }
            else if (drawPointsMode)
            {
                for (int i = 0; i < Objects2.Count; i++)
                {
                    Renderer.DrawSinglePoint(new sdGeometry.Point3D(0, 0, 0));
                }
            }
            else if (drawTextOnly)
            {
                for (int i = 0; i < Objects2.Count; i++)
                {
                    if (Objects2[i] is sdText)
                    {
                        Objects2[i].RenderShaded(Renderer);
                    }
                }
            }
            else if (isShiftPressed)
            {
                // The Shift mode builds the render cache from Objects2 and draws wires only. The
                // Alt mode draws both wireframe and shaded output according to the current flags.
                RenderCache.Build(Objects2, Objects2, true);
                RenderCache.DrawWires(Renderer, WireFrameOn);
            }
            else if (isAltPressed)
            {
                RenderCache.Build(Objects2, Objects2, true);
                RenderCache.DrawAll(Renderer, WireFrameOn, ShadedOn);
            }
        }
        internal void ResetScene(int lineCount)
        {
            // Each object is disposed and its slot set to null before the list is cleared. The
            // render cache lists are then emptied to match.
            for (int i = 0; i < Objects2.Count; i++)
            {
                Objects2[i].Dispose(true);
                Objects2[i] = null;
            }
            Objects2.Clear();
            RenderCache.ClearLists();
            // The scene is refilled with lineCount identical lines from (0,0,0) to (10,0,0). A
            // count of zero or less leaves it empty.
            for (int i = 0; i < lineCount; i++)
            {
                AddLine(new sdGeometry.Point3D(0, 0, 0), new sdGeometry.Point3D(10, 0, 0));
            }
        }
        internal void TimeDrawObjects()
        {
            {
                // Times a visibility check over Objects2. Milliseconds are divided by 1000, so the
                // printed figure is in seconds.
                DateTime date1 = DateTime.Now;
                for (int i = 0; i < Objects2.Count; i++)
                    Objects2[i].IsVisibleIn(Renderer);
                DateTime date2 = DateTime.Now;
                TimeSpan sub = date2 - date1;
                string sss = (sub.TotalMilliseconds / 1000).ToString();
                Console.WriteLine(Resources.StringTable.GetString2(27842) + sss);
            }
        }
        internal void BenchmarkTransform()
        {
            {
                sdGeometry.Point3DList points = new sdGeometry.Point3DList();
                points.Add(new sdGeometry.Point3D(0, 0, 0));
                points.Add(new sdGeometry.Point3D(10, 0, 0));
                points.Add(new sdGeometry.Point3D(10, 10, 0));
                // With an identity matrix the points keep their values, so repeated transforms do
                // not drift. This keeps the list-overload and raw-array timings comparable.
                sdMatrix matrix = new sdMatrix();
                matrix.SetIdentity();
                DateTime date1 = DateTime.Now;
                // Each overload runs 10,000,000 times over the three points.
                for (int i = 0; i < 10000000; i++)
                    matrix.TransFormPts(points, points.Count);
                DateTime date2 = DateTime.Now;
                TimeSpan sub = date2 - date1;
                string sss = (sub.TotalMilliseconds / 1000).ToString();
                Console.WriteLine(Resources.StringTable.GetString2(27876) + sss);
                date1 = DateTime.Now;
                for (int i = 0; i < 10000000; i++)
                    matrix.TransFormPts(points._array, points.Count);
                date2 = DateTime.Now;
                sub = date2 - date1;
                sss = (sub.TotalMilliseconds / 1000).ToString();
                Console.WriteLine(Resources.StringTable.GetString2(27914) + sss);
            }
        }
        internal void BenchmarkDrawPolygon()
        {
            {
                sdGeometry.Point3DList points = new sdGeometry.Point3DList();
                points.Add(new sdGeometry.Point3D(0, 0, 0));
                points.Add(new sdGeometry.Point3D(10, 0, 0));
                points.Add(new sdGeometry.Point3D(10, 10, 0));
                DateTime date1 = DateTime.Now;
                // DrawPolygon is timed over 10,000 calls, while DrawPolygonEx is timed for a
                // single call, so the two printed figures cover different call counts.
                for (int i = 0; i < 10000; i++)
                    Renderer.DrawPolygon(points);
                DateTime date2 = DateTime.Now;
                TimeSpan sub = date2 - date1;
                string sss = (sub.TotalMilliseconds / 1000).ToString();
                Console.WriteLine(Resources.StringTable.GetString2(27876) + sss);
                date1 = DateTime.Now;
                Renderer.DrawPolygonEx(points);
                date2 = DateTime.Now;
                sub = date2 - date1;
                sss = (sub.TotalMilliseconds / 1000).ToString();
                Console.WriteLine(Resources.StringTable.GetString2(27914) + sss);
            }
        }
        private void UpdateInserts(bool force)
        {
            // Do actual building of Models
            if (RenderCache.NeedsRebuild)
            {
                // Inserts rebuild their display first, so BuildAll caches their current geometry.
                for (int i = 0; i < Objects2.Count; i++)
                {
                    if (Objects2[i] is sdInsert)
                    {
                        (Objects2[i] as sdInsert).RebuildDisplay();
                    }
                }
                RenderCache.BuildAll(Objects2, true);
                // Clearing the flag means later calls skip the rebuild until something sets
                // NeedsRebuild again. DrawAll below runs on every call.
                RenderCache.NeedsRebuild = false;
            }
            RenderCache.DrawAll(Renderer, WireFrameOn, ShadedOn);
        }
        internal void FlushInserts()
        {
            // Do actual building of Models
            if (RenderCache.NeedsRebuild)
            {
                // This is the same rebuild as UpdateInserts, but without the draw, so callers can
                // draw the cache themselves.
                for (int i = 0; i < Objects2.Count; i++)
                {
                    if (Objects2[i] is sdInsert)
                    {
                        (Objects2[i] as sdInsert).RebuildDisplay();
                    }
                }
                RenderCache.BuildAll(Objects2, true);
                RenderCache.NeedsRebuild = false;
            }
        }
        private void RenderFrame(bool skipObjects)
        {
            // With culling on, the frame comes only from frustum culling and returns before
            // FlushInserts, so pending insert rebuilds are not done on this path.
            if (cullingEnabled)
            {
                DrawCulledObjects();
                return;
            }
            FlushInserts();
            // skipObjects is passed through to the cache draw.
            RenderCache.Draw(this, skipObjects);
        }
        private void DrawCulledObjects()
        {
            List<sdBase> test = new List<sdBase>();
            // The spatial selection model is rebuilt, flags are cleared and objects are sorted
            // only when pageSetup reports a rebuild. The rebuild flag is then reset.
            if (pageSetup.NeedsRebuild)
            {
                SelectionModel.RebuildFromDrawArea(this);
                for (int i = 0; i < Objects2.Count; i++)
                {
                    Objects2[i].isFlagged = false;
                }
                pageSetup.SortObjects(Objects2);
                pageSetup.NeedsRebuild = false;
            }
            // Only objects returned for the renderer's current frustum are drawn, and their count
            // is kept in visibleObjectCount.
            test.AddRange(SelectionModel.GetFrustumObjects(Renderer.Frustum));
            visibleObjectCount = test.Count;
            for (int i = 0; i < test.Count; i++)
            {
                test[i].RenderShaded(Renderer);
            }
            // After drawing, isFlagged is cleared on each returned object, so no flag carries into
            // the next frame.
            for (int i = 0; i < test.Count; i++)
            {
                test[i].isFlagged = false;
            }
            visibleObjectCount = test.Count;
        }
        internal void DrawSpaceView(bool skipObjects)
        {
            // A value of 0 draws the model scene. Other values index the view list from 1, so an
            // ActiveSpaceView of 2 uses GetViewList()[1]. When the list is empty, nothing is
            // drawn.
            if (ActiveSpaceView == 0)
            {
                DrawScene(skipObjects);
            }
            else if (GetViewList().Count > 0)
            {
                int viewIndex = ActiveSpaceView - 1;
                sdGeometry.Point3DList points = null;
                // Lighting is turned off for the flat page drawing. The centered frame is filled
                // white first and then outlined black, so the later parts are drawn over it.
                Renderer.DisableLight();
                points = GetViewList()[viewIndex].GetCenteredFrame();
                Renderer.SetColor(Color.White);
                Renderer.Draw2DPolygon(points);
                Renderer.SetColor(Color.Black);
                Renderer.DrawLineLoop(points);
                points = GetViewList()[viewIndex].GetBoundaryPoints();
                sdLwPolyline frame = CreateLwPolyline();
                int i = 0;
                // Only the first four boundary points form the closed frame, so GetBoundaryPoints
                // must return at least four.
                for (; i < 4; i++)
                {
                    frame.AddVertex(points[i]);
                }
                frame.LineColor.FromSystemColor(Color.Black);
                frame.LineType = Resources.StringTable.GetString2(24378);
                frame.LineTypeScale = 10;
                frame.Closed = true;
                frame.Draw(true);
                // The temporary polyline is disposed right after it is drawn.
                frame.Dispose();
                points = GetViewList()[viewIndex].GetRulerPoints();
                Renderer.SetColor(Color.Black);
                Renderer.Draw2DPolygon(points);
                points = GetViewList()[viewIndex].GetShadowPoints();
                Renderer.SetColor(Color.Black);
                Renderer.Draw2DPolygon(points);
                // The view's own scene is drawn after the frame, ruler and shadow. The box outline
                // is drawn last.
                GetViewList()[viewIndex].RenderScene(Renderer, this, skipObjects);
                GetViewList()[viewIndex].GetBoxOutline().Draw(true);
            }
        }
    }
}
