/*
 * Handles rectangle selection, bounding-box and centre calculation, zooming, viewport activation,
 * quick redraws and tool setup for the draw area. Rectangle picks build a frustum from a screen
 * rectangle and keep only unfrozen objects that pass both a bounding-sphere test and a finer cull
 * test. Bounds start from one seed point and are widened by each object's ExpandBounds.
 * BoundingBox is cached behind the BoundsDirty flag. The viewport list is reordered so that the
 * activated viewport moves to the end. Each tool lives in the Tools array at the slot given by its
 * DrawToolType value, so InitializeTools must run before keyDown or StartPrinting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using norvoTia.Constants;
using norvoTia.External.Rendering;
using norvoTia.Frustum;
using norvoTia.Objects;
using norvoTia.Professional.Misc;
using norvoTia.sdGeometry;
using norvoTia.Tools;
using norvoTia.Utility;
using norvoTia.View;

namespace norvoTia.Main
{
    public partial class sdDrawArea : IDrawArea
    {
        /// <summary>
        /// Returns the items that lie inside the screen rectangle. Entries that are sdBase get the
        /// same tests as GetObjectsInRect. Every other entry is treated as an sdSelectLine and must
        /// pass both InFrustumEx and IsInFrustum.
        /// </summary>
        private System.Collections.Generic.List<norvoTia.Objects.sdSelectBase> FilterSelectBases(norvoTia.Utility.sdRect rect, System.Collections.Generic.List<norvoTia.Objects.sdSelectBase> items)
        {
            var result = new System.Collections.Generic.List<norvoTia.Objects.sdSelectBase>();
            // Width and height use absolute differences, so a rectangle dragged in either
            // direction gives the same size.
            var width = (int)System.Math.Abs(rect.right - rect.left);
            var height = (int)System.Math.Abs(rect.top - rect.bottom);
            // A zero-size rectangle is widened to one pixel so the frustum is never built with no
            // area. For example, left = right = 10 gives width 0, which becomes 1.
            if (width <= 0)
            {
                width = 1;
            }
            if (height <= 0)
            {
                height = 1;
            }
            // The frustum covers the pick rectangle, anchored at rect.left and rect.top, with the
            // clamped width and height, and it uses the current Renderer.
            var frustum = new norvoTia.Frustum.sdFrustumClass(new norvoTia.sdGeometry.Point2D(0d, 0d), rect.left, rect.top, width, height, Renderer);
            for (var index = 0; index < items.Count; index++)
            {
                var obj = items[index] as norvoTia.Objects.sdBase;
                if (obj != null)
                {
                    // Frozen objects are never picked. The cheaper sphere test runs first and
                    // short-circuits, so CullFrustum only runs on objects whose sphere is already
                    // inside.
                    if (!obj.Frozen && obj.IsSphereInFrustum(frustum) && obj.CullFrustum(frustum))
                    {
                        result.Add(obj);
                    }
                }
                else if ((items[index] as norvoTia.Objects.sdSelectLine).InFrustumEx(frustum) &&
                        (items[index] as norvoTia.Objects.sdSelectLine).IsInFrustum(frustum))
                {
                    result.Add(items[index]);
                }
            }
            return result;
        }

        /// <summary>
        /// Same rectangle-to-frustum steps as FilterSelectBases, but for a list that holds only
        /// sdBase objects. The input list is left unchanged and a new list of hits is returned.
        /// </summary>
        internal System.Collections.Generic.List<norvoTia.Objects.sdBase> GetObjectsInRect(norvoTia.Utility.sdRect rect, System.Collections.Generic.List<norvoTia.Objects.sdBase> objects)
        {
            var result = new System.Collections.Generic.List<norvoTia.Objects.sdBase>();
            var width = (int)System.Math.Abs(rect.right - rect.left);
            var height = (int)System.Math.Abs(rect.top - rect.bottom);
            if (width <= 0)
            {
                width = 1;
            }
            if (height <= 0)
            {
                height = 1;
            }
            var frustum = new norvoTia.Frustum.sdFrustumClass(new norvoTia.sdGeometry.Point2D(0d, 0d), rect.left, rect.top, width, height, Renderer);
            for (var index = 0; index < objects.Count; index++)
            {
                var obj = objects[index];
                if (!obj.Frozen && obj.IsSphereInFrustum(frustum) && obj.CullFrustum(frustum))
                {
                    result.Add(obj);
                }
            }
            return result;
        }

        public void SelectRect(norvoTia.Utility.sdRect rect)
        {
            // Only the Objects2 collection is searched. Each hit is added to the current selection
            // and nothing is removed from it, so repeated rectangles add to the selection.
            var found = GetObjectsInRect(rect, Objects2);
            for (var index = 0; index < found.Count; index++)
            {
                Selections.Add(found[index], true);
            }
        }

        public void SelectRect(norvoTia.sdGeometry.Point2D down, norvoTia.sdGeometry.Point2D last)
        {
            // Builds the rectangle from the mouse-down point and the latest point. Because the
            // sizes are absolute, the order of the two corners does not change the width or
            // height.
            var rect = new norvoTia.Utility.sdRect(down.X, down.Y, last.X, last.Y);
            SelectRect(rect);
        }

        public void keyDown(sdKeyEventArgs e)
        {
            // Sends the key event to the tool in the slot for ActiveToolType, passing this draw
            // area so the tool can act on it.
            Tools[(int)ActiveToolType].KeyDown(this, e);
        }

        /// <summary>
        /// Returns null when Objects2 is empty or every object in it is frozen.
        /// </summary>
        private sdBase GetFirstUnfrozenObject()
        {
            for (var i = 0; i < Objects2.Count; i++)
            {
                if (!Objects2[i].Frozen)
                {
                    return Objects2[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Builds the extents from up to two seeds: the points that NotifyMaxMinWindow puts into
        /// the list, and the first point of the first unfrozen object. Each unfrozen object then
        /// widens the bounds through ExpandBounds, and finally the collected points are folded in
        /// axis by axis.
        /// </summary>
        private void ComputeBoundingBox(ref Point3D max, ref Point3D min)
        {
            var point3DList = new Point3DList();
            NotifyMaxMinWindow(point3DList);
            // An object-count cutoff of 1000000 applies: with that many objects or more the
            // bounds are left exactly as passed in.
            var maxObjectCount = 1000000;
            if (Objects2.Count >= maxObjectCount)
            {
                return;
            }
            sdBase sdBase = GetFirstUnfrozenObject();
            if (sdBase != null)
            {
                point3DList.Add(sdBase.GetFirstPoint());
            }
            // With no collected points and no unfrozen object, max and min keep the values the
            // caller passed in.
            if (point3DList.Count == 0)
            {
                return;
            }
            // Both corners start at the first collected point, so the box has zero size before it
            // is widened. A seed of (3,5,0) gives max = min = (3,5,0).
            max.X = point3DList[0].X;
            max.Y = point3DList[0].Y;
            max.Z = point3DList[0].Z;
            min.X = max.X;
            min.Y = max.Y;
            min.Z = max.Z;
            foreach (sdBase obj in Objects2)
            {
                if (!obj.Frozen)
                {
                    obj.ExpandBounds(ref max, ref min);
                }
            }
            for (var i = 0; i < point3DList.Count; i++)
            {
                // Each axis is checked against max first. Only a value that is not above max is
                // then checked against min.
                if (max.x < point3DList[i].x)
                {
                    max.x = point3DList[i].x;
                }
                else if (min.x > point3DList[i].x)
                {
                    min.x = point3DList[i].x;
                }
                if (max.y < point3DList[i].y)
                {
                    max.y = point3DList[i].y;
                }
                else if (min.y > point3DList[i].y)
                {
                    min.y = point3DList[i].y;
                }
                if (max.Z < point3DList[i].Z)
                {
                    max.Z = point3DList[i].Z;
                }
                else if (min.Z > point3DList[i].Z)
                {
                    min.Z = point3DList[i].Z;
                }
            }
        }

        /// <summary>
        /// Recomputes BoundingBox only when BoundsDirty is set, then clears the flag. Code that
        /// changes the geometry must set BoundsDirty again, or the cached box stays as it is.
        /// </summary>
        internal void UpdateBoundingBox()
        {
            if (BoundsDirty)
            {
                ComputeBoundingBox(ref BoundingBox.max, ref BoundingBox.min);
                BoundsDirty = false;
            }
        }

        /// <summary>
        /// An empty list returns at once and leaves max and min unchanged. Otherwise both corners
        /// are seeded from the first object's middlePoint and then widened by every object,
        /// including frozen ones.
        /// </summary>
        internal void ExpandBounds(ref norvoTia.sdGeometry.Point3D max, ref norvoTia.sdGeometry.Point3D min, System.Collections.Generic.List<norvoTia.Objects.sdBase> objects)
        {
            if (objects.Count <= 0)
            {
                return;
            }
            var first = objects[0];
            var middle = first.middlePoint;
            max.X = middle.X;
            max.Y = middle.Y;
            max.Z = middle.Z;
            min.X = max.X;
            min.Y = max.Y;
            min.Z = max.Z;
            for (var index = 0; index < objects.Count; index++)
            {
                var obj = objects[index];
                obj.ExpandBounds(ref max, ref min);
            }
        }

        /// <summary>
        /// Uses the same seeding and widening as ExpandBounds, on fresh local corners, and returns
        /// max.midPoint(min). An empty list gives the origin.
        /// </summary>
        internal norvoTia.sdGeometry.Point3D GetObjectsCenter(System.Collections.Generic.List<norvoTia.Objects.sdBase> objects)
        {
            if (objects.Count <= 0)
            {
                return new norvoTia.sdGeometry.Point3D(0d, 0d, 0d);
            }
            var max = new norvoTia.sdGeometry.Point3D(0d, 0d, 0d);
            var min = new norvoTia.sdGeometry.Point3D(0d, 0d, 0d);
            var sdBase = objects[0];
            var middle = sdBase.middlePoint;
            max.X = middle.X;
            max.Y = middle.Y;
            max.Z = middle.Z;
            min.X = max.X;
            min.Y = max.Y;
            min.Z = max.Z;
            for (var i = 0; i < objects.Count; i++)
            {
                var obj = objects[i];
                obj.ExpandBounds(ref max, ref min);
            }
            return max.midPoint(min);
        }

        /// <summary>
        /// Works like GetObjectsCenter but in window coordinates. The seed is the first object's
        /// middlePoint projected through Renderer.GetWindowPoint, and each element of the ArrayList
        /// is cast to sdBase and widened with ExpandBoundsWindow.
        /// </summary>
        internal norvoTia.sdGeometry.Point3D GetWindowCenter(System.Collections.ArrayList objects)
        {
            if (objects.Count <= 0)
            {
                return new norvoTia.sdGeometry.Point3D(0d, 0d, 0d);
            }
            var max = new norvoTia.sdGeometry.Point3D(0d, 0d, 0d);
            var min = new norvoTia.sdGeometry.Point3D(0d, 0d, 0d);
            var sdBase = objects[0] as
            norvoTia.Objects.sdBase;
            var windowPoint = Renderer.GetWindowPoint(sdBase.middlePoint, true);
            max.X = windowPoint.X;
            max.Y = windowPoint.Y;
            max.Z = windowPoint.Z;
            min.X = max.X;
            min.Y = max.Y;
            min.Z = max.Z;
            for (var i = 0; i < objects.Count; i++)
            {
                var obj = objects[i] as norvoTia.Objects.sdBase;
                obj.ExpandBoundsWindow(Renderer, ref max, ref min);
            }
            return max.midPoint(min);
        }

        /// <summary>
        /// Seeds like ComputeBoundingBox. Unlike it, every object in Objects2 widens the box,
        /// frozen or not, and a collected point after the first counts only if a sphere of radius 1
        /// around it passes Renderer.Frustum.SphereInFrustum.
        /// </summary>
        public norvoTia.sdGeometry.Point3D GetCtrOfObjects()
        {
            var max = new norvoTia.sdGeometry.Point3D(0d, 0d, 0d);
            var min = new norvoTia.sdGeometry.Point3D(0d, 0d, 0d);
            var point3DList = new Point3DList();
            NotifyMaxMinWindow(point3DList);
            if (Objects2.Count > 0)
            {
                sdBase sdBase = GetFirstUnfrozenObject();
                if (sdBase != null)
                {
                    point3DList.Add(sdBase.GetFirstPoint());
                }
            }
            // Returns the origin when there are no collected points and no unfrozen object.
            if (point3DList.Count == 0)
            {
                return new norvoTia.sdGeometry.Point3D(0d, 0d, 0d);
            }
            max.X = point3DList[0].X;
            max.Y = point3DList[0].Y;
            max.Z = point3DList[0].Z;
            min.X = max.X;
            min.Y = max.Y;
            min.Z = max.Z;
            foreach (sdBase obj in Objects2)
            {
                obj.ExpandBounds(ref max, ref min);
            }
            // The loop starts at index 1 because the point at index 0 is already the seed.
            for (var i = 1; i < point3DList.Count; i++)
            {
                if (Renderer.Frustum.SphereInFrustum((float)point3DList[i].x, (float)point3DList[i].y, (float)point3DList[i].z, 1f))
                {
                    norvoTia.sdGeometry.Point3D point = point3DList[i];
                    if (max.x < point.x)
                    {
                        max.x = point.x;
                    }
                    else if (min.x > point.x)
                    {
                        min.x = point.x;
                    }
                    if (max.y < point.y)
                    {
                        max.y = point.y;
                    }
                    else if (min.y > point.y)
                    {
                        min.y = point.y;
                    }
                    if (max.z < point.z)
                    {
                        max.z = point.z;
                    }
                    else if (min.z > point.z)
                    {
                        min.z = point.z;
                    }
                }
            }
            return max.midPoint(min);
        }

        internal bool IsAnimating()
        {
            return animateOrientation.On;
        }

        /// <summary>
        /// While an orientation animation is on, the zoom is handed to the animator in ZoomAll mode
        /// and the viewport is not changed here directly.
        /// </summary>
        public void ZoomAll()
        {
            if (IsAnimating())
            {
                animateOrientation.AnimationMode = AnimateMode.ZoomAll;
                animateOrientation.Start(this);
                return;
            }
            norvoTia.View.sdViewport sdViewport = GetActiveViewport();
            // A viewport with zero width or height is skipped before the view is saved, so no view
            // entry is recorded for it.
            if (sdViewport.Width == 0 || sdViewport.Height == 0)
            {
                return;
            }
            // The current matrix is saved to the Document before the viewport changes, so the
            // saved entry holds the view as it was before the zoom.
            Document.SaveView(GetCurrentMatrix());
            sdViewport.ZoomAll();
            this.IsZoomed = false;
        }

        /// <summary>
        /// Same steps as ZoomAll without the animation hand-off: check the size, save the current
        /// matrix, zoom the active viewport, then clear IsZoomed.
        /// </summary>
        public void ZoomExtend()
        {
            norvoTia.View.sdViewport sdViewport = GetActiveViewport();
            if (sdViewport.Width == 0 || sdViewport.Height == 0)
            {
                return;
            }
            Document.SaveView(GetCurrentMatrix());
            sdViewport.ZoomExtend();
            this.IsZoomed = false;
        }

        /// <summary>
        /// Unlike ZoomAll and ZoomExtend, this neither checks the viewport size nor saves the view
        /// before zooming to the two screen corners.
        /// </summary>
        public void ZoomWindow(norvoTia.sdGeometry.Point2D pt1, norvoTia.sdGeometry.Point2D pt2)
        {
            norvoTia.View.sdViewport sdViewport = GetActiveViewport();
            sdViewport.ZoomWindow(pt1, pt2);
            this.IsZoomed = false;
        }

        /// <summary>
        /// Does nothing unless an animation is on. Both screen corners are converted to world
        /// points and stored in LastViewPoint and LastWorldPoint, where the ZoomWindow animation
        /// started next can read them.
        /// </summary>
        public void ZoomWindowAnimate(norvoTia.sdGeometry.Point2D pt1, norvoTia.sdGeometry.Point2D pt2)
        {
            if (IsAnimating())
            {
                LastViewPoint = GetWorldPoint(pt1.To3D);
                LastWorldPoint = GetWorldPoint(pt2.To3D);
                animateOrientation.AnimationMode = AnimateMode.ZoomWindow;
                animateOrientation.Start(this);
            }
        }

        /// <summary>
        /// Converts from window to world coordinates through the Renderer, using the active view's
        /// state.
        /// </summary>
        public norvoTia.sdGeometry.Point3D GetWorldPoint(norvoTia.sdGeometry.Point3D point)
        {
            return Renderer.GetWorldPoint(point, ActiveView);
        }

        /// <summary>
        /// Converts from world to window coordinates with GetWindowPointEx for the active view.
        /// </summary>
        public norvoTia.sdGeometry.Point3D GetWindowPoint(norvoTia.sdGeometry.Point3D point)
        {
            return Renderer.GetWindowPointEx(point, ActiveView);
        }

        public double[] GetCurrentMatrix()
        {
            return Renderer.GetCurrentMatrix();
        }

        internal norvoTia.View.sdViewport GetActiveViewport()
        {
            // Returns null when ActiveViewIndex is past the end of the list. The callers shown
            // here dereference the result without checking for null.
            return (ActiveViewIndex >= Viewports.Count) ? null : Viewports[ActiveViewIndex];
        }

        /// <summary>
        /// Returns true only when a click lands in a viewport that was not already active. That
        /// viewport moves to the end of the list, ActiveViewPosition is set to the new last index,
        /// and IsLayoutActive is set.
        /// </summary>
        internal bool ActivateViewportAt(norvoTia.External.Rendering.sdMouseEventArgs args)
        {
            var x = args.X;
            // Mouse Y is flipped into the viewport's coordinates. With ClientHeight 600, a click
            // at Y = 100 is tested as y = 500.
            var y = ClientHeight - args.Y;
            var index = 0;
            while (index < Viewports.Count)
            {
                norvoTia.View.sdViewport viewport = Viewports[index];
                if (viewport.IsInsideView(x, y))
                {
                    if (ActiveViewIndex == index)
                    {
                        return false;
                    }
                    // The first viewport that contains the point wins. After it is removed and
                    // added again at the end, the method returns at once, so the changed indexes
                    // are never read by this loop.
                    Viewports.RemoveAt(index);
                    Viewports.Add(viewport);
                    ActiveViewPosition = Viewports.Count - 1;
                    IsLayoutActive = true;
                    return true;
                }
                else
                {
                    index++;
                }
            }
            return false;
        }

        public bool SetActiveViewPort(int count)
        {
            // Count is one-based: count 0 is rejected and count 1 selects the first viewport.
            if (count <= 0 || count > Viewports.Count)
            {
                return false;
            }
            // For example, count 2 with three viewports moves the viewport at index 1 to the end
            // and sets ActiveViewPosition to 2. It returns true even when that viewport was
            // already active.
            for (var num = 0; num < Viewports.Count; num++)
            {
                norvoTia.View.sdViewport viewport = Viewports[num];
                if (count - 1 == num)
                {
                    if (ActiveViewIndex != num)
                    {
                        Viewports.RemoveAt(num);
                        Viewports.Add(viewport);
                        ActiveViewPosition = Viewports.Count - 1;
                        IsLayoutActive = true;
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Compares the mode text with string-table entries 26006 and 26022 and sets ViewTransform
        /// to ROTATE or PAN. Any other text leaves ViewTransform unchanged.
        /// </summary>
        internal void SetViewTransformMode(string mode)
        {
            if (mode == Resources.StringTable.GetString2(26006))
            {
                ViewTransform = ViewNavigation.ROTATE;
                return;
            }
            if (mode == Resources.StringTable.GetString2(26022))
            {
                ViewTransform = ViewNavigation.PAN;
            }
        }

        internal void Noop()
        {
        }

        internal void StartPrinting()
        {
            ActiveTool = DrawToolType.Print;
            // The AddBlock slot holds ToolAddBlock, set up in InitializeTools, while the active tool is set
            // to Print. Both must keep agreeing if the table changes.
            Tools[(int)DrawToolType.AddBlock].Initialize(this);
            Refresh();
        }

        /// <summary>
        /// Redraws quickly by putting the saved view back for each viewport and then adding the
        /// snap and polar overlays. It returns false, without drawing, while the view is being
        /// navigated or flown.
        /// </summary>
        public bool RefreshQuick()
        {
            if (NavigationMode != ViewNavigation.NONE || ActiveView.IsFlyOn())
            {
                // Setting SceneDirty here means the next call that gets past this check does the
                // full render it would have skipped.
                SceneDirty = true;
                return false;
            }
            ActivateRender();
            // A full render runs only when SceneDirty is set. Its time in seconds is written to
            // the console after string-table entry 26032, and the flag is then cleared.
            if (SceneDirty)
            {
                UpdateObjectsNoXor();
                var startTime = DateTime.Now;
                RenderViewports(false);
                var elapsed = (DateTime.Now - startTime).TotalSeconds;
                Console.WriteLine(Resources.StringTable.GetString2(26032) + elapsed);
                SceneDirty = false;
            }
            Renderer.EnableScissor();
            foreach (norvoTia.View.sdViewport viewport in Viewports)
            {
                // The pixel rectangle comes from the viewport's stored fractions, truncated to
                // int. Width uses ScaleX and height uses ClientHeight. For example, xr = 0.5 with
                // ScaleX = 800 gives OriginX = 400.
                viewport.OriginX = (int)(viewport.xr * ScaleX);
                viewport.OriginY = (int)(viewport.yr * ClientHeight);
                viewport.Width = (int)(viewport.wr * ScaleX);
                viewport.Height = (int)(viewport.hr * ClientHeight);
                // The push and pop around RestoreCurrentView leave the renderer's matrix stack as
                // it was after each viewport.
                Renderer.PushMatrix();
                Renderer.RestoreCurrentView(viewport);
                Renderer.PopMatrix();
            }
            // Snap markers are drawn only when object snap is on, a snap type is set and
            // DrawOSnapObject is true. hasSnapPoint is then cleared.
            if (ObjectSnap && Osnap.SnapType != 0 && DrawOSnapObject)
            {
                foreach (norvoTia.View.sdViewport viewport in Viewports)
                {
                    viewport.OriginX = (int)(viewport.xr * ScaleX);
                    viewport.OriginY = (int)(viewport.yr * ClientHeight);
                    viewport.Width = (int)(viewport.wr * ScaleX);
                    viewport.Height = (int)(viewport.hr * ClientHeight);
                    Renderer.DrawOSnap(viewport);
                }
                hasSnapPoint = false;
            }
            if (EnablePolar && Polar.Enable && Polar.PolarStatus)
            {
                Polar.RedrawSnapLines();
            }
            Renderer.DisableScissor();
            // IsUpdatingMatrix is set only while the current view matrix is being refreshed from
            // the renderer.
            ActiveView.IsUpdatingMatrix = true;
            Renderer.UpdateCurrentViewMatrix(ActiveView);
            ActiveView.IsUpdatingMatrix = false;
            return true;
        }

        /// <summary>
        /// Builds the highlight lists from every object in Objects2 once, then draws each viewport
        /// at its recomputed pixel rectangle with DrawNorViewEx. The view is saved before
        /// scissoring is turned off, which is the saved view RefreshQuick later puts back.
        /// </summary>
        internal void RenderNorthViews()
        {
            ResetClippingAndDrawBorders(true);
            Renderer.EnableScissor();
            Renderer.DisableRubberBand();
            Highlighter.ClearLists();
            foreach (sdBase obj in Objects2)
            {
                Highlighter.Collect(obj);
            }
            foreach (norvoTia.View.sdViewport viewport in Viewports)
            {
                viewport.OriginX = (int)(viewport.xr * ScaleX);
                viewport.OriginY = (int)(viewport.yr * ClientHeight);
                viewport.Width = (int)(viewport.wr * ScaleX);
                viewport.Height = (int)(viewport.hr * ClientHeight);
                Renderer.DrawNorViewEx(viewport);
            }
            Renderer.SaveCurrentView();
            Renderer.DisableScissor();
        }

        /// <summary>
        /// Leaves Select as the active tool. Slot names do not always match the class in the slot
        /// (the Zoom slot holds a CommandInputTool, and the Print slot holds a RubberBandTool), so
        /// follow the class when tracing what a tool does.
        /// </summary>
        internal virtual void InitializeTools()
        {
            ActiveToolType = DrawToolType.Select;
            // The slots are indexed by the int value of DrawToolType, so the array must hold the
            // largest value plus one. keyDown and StartPrinting index it directly. The Polygon
            // slot is never filled and stays null.
            Tools = new sdTool[(int)DrawToolType.NumberOfDrawTools];
            Tools[(int)DrawToolType.none] = new ToolNone();
            Tools[(int)DrawToolType.Rectangle] = new LwPolylineTools.ClosedLwPolylineTool();
            Tools[(int)DrawToolType.Polyline] = new PolylineTools.PolylineTool();
            Tools[(int)DrawToolType.Circle] = new norvoTia.Tools.Circle.CircleTool();
            Tools[(int)DrawToolType.Arc] = new App.Arcs.DrawArcTool();
            Tools[(int)DrawToolType.Ellipse] = new norvoTia.CustomTools.EllipseDrawing.EllipseTool();
            Tools[(int)DrawToolType.Image] = new App.Tools.Image.ImageTool();
            Tools[(int)DrawToolType.DimensionAngular] = new App.Dimensions.Angular.AngularDimensionTool();
            Tools[(int)DrawToolType.Select] = new App.SelectTool.SelectTool2();
            Tools[(int)DrawToolType.ZoomWindow] = new LineTools.RubberbandRectTool();
            Tools[(int)DrawToolType.Zoom] = new CommandInputTools.CommandInputTool();
            Tools[(int)DrawToolType.RubberBand] = new App.RubberBand.RubberBandTool();
            Tools[(int)DrawToolType.Text] = new App.TextTool.TextInsertTool();
            Tools[(int)DrawToolType.DimX] = new LinearDimension.LinearDimensionTool();
            Tools[(int)DrawToolType.DimY] = new App.Dimensions.Rotated.RotatedDimensionTool();
            Tools[(int)DrawToolType.DimAlign] = new AlignedDimension.AlignedDimensionTool(null);
            Tools[(int)DrawToolType.DimDiameter] = new CircleArcPick.CircleArcPickTool();
            Tools[(int)DrawToolType.DimRadius] = new App.Dimensions.Radial.RadialDimensionTool();
            Tools[(int)DrawToolType.Curve] = new norvoTia.CustomTools.CurveDrawing.CurveTool();
            Tools[(int)DrawToolType.MainEx] = new ObjectEditTools.ObjectEditTool();
            Tools[(int)DrawToolType.Rotate] = new App.Transforms.TransformSelectionTool();
            Tools[(int)DrawToolType.Point2D] = new App.Tools.Point.PointTool();
            Tools[(int)DrawToolType.Revolve] = new RevolveSurfaceTools.RevolveSurfaceTool();
            Tools[(int)DrawToolType.UCS] = new DrawingTools.UcsThreePointTool();
            Tools[(int)DrawToolType.Paste] = new App.Tools.Move.MoveSelectionTool();
            Tools[(int)DrawToolType.InsertBlock] = new App.Tools.Insert.InsertBlockTool();
            Tools[(int)DrawToolType.Trim] = new TrimTools.TrimTool();
            Tools[(int)DrawToolType.Pan] = new PanTools.PanTool();
            Tools[(int)DrawToolType.Orbit3D] = new OrbitTools.OrbitTool();
            Tools[(int)DrawToolType.Walk3D] = new WalkTools.WalkTool();
            Tools[(int)DrawToolType.Cloud] = new norvoTia.CustomTools.PolylineDrawing.PolylineTool();
            Tools[(int)DrawToolType.Donut] = new norvoTia.CustomTools.SlotDrawing.SlotTool();
            Tools[(int)DrawToolType.Ray] = new RayTools.RayTool();
            Tools[(int)DrawToolType.ConstructionLine] = new norvoTia.CustomTools.ConstructionLineDrawing.ConstructionLineTool();
            Tools[(int)DrawToolType.Extend] = new ExtendLineTools.ExtendLineTool();
            Tools[(int)DrawToolType.Multiline] = new App.Tools.Mline.MlineTool();
            Tools[(int)DrawToolType.Fillet] = new FilletTools.FilletTool();
            Tools[(int)DrawToolType.Chamfer] = new App.Chamfer.ChamferTool();
            Tools[(int)DrawToolType.Offset] = new OffsetTools2.OffsetTool();
            Tools[(int)DrawToolType.zoomRealtime] = new ZoomTools.ZoomTool();
            Tools[(int)DrawToolType.lwPolyline] = new App.Tools.Polyline.PolylineTool();
            Tools[(int)DrawToolType.Dim] = new CircleCommandTools.CircleCommandTool();
            Tools[(int)DrawToolType.DimLinear] = new RotatedDimension.RotatedDimensionTool(null);
            Tools[(int)DrawToolType.AddBlock] = new ToolAddBlock();
            Tools[(int)DrawToolType.Print] = new RubberBandTools.RubberBandTool();
            // Only this tool gets the draw area in its constructor. The others get it later,
            // through calls such as KeyDown(this, e) and Initialize(this).
            Tools[(int)DrawToolType.Line] = new PolylineTools2.PolylineDrawTool(this);
        }
    }
}
