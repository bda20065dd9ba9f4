/*
 * Lets the user place a rotated dimension at angle 0 with three clicks and a rubber-band preview.
 * The first click starts a guide line whose end follows the cursor. The second click replaces it
 * with a dimension from the guide line's start, and the third click adds that dimension to the
 * drawing. Only OnMouseDown drives the sequence, and clickCount, guideLine and dimension hold the
 * state between clicks.
 */
using norvoTia.External.Rendering;
using norvoTia.Main;
using norvoTia.Objects;
using norvoTia.sdGeometry;
using norvoTia.Tools;
using norvoTia.Visual;
using static norvoTia.Visual.RubberXor;
using DrawStateHolder;
using Licensing3;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace LinearDimension
{
    /// <summary>
    /// clickCount is 2 while the guide line is dragged and 3 while the dimension is dragged. At
    /// most one of the two preview objects is set at a time.
    /// </summary>
    [LicenseProvider(typeof(LicenseKeyProvider))]
    internal class LinearDimensionTool : sdTool
    {
        private sdDimRotated dimension;

        private sdLine guideLine;

        private int clickCount;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public LinearDimensionTool()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnMouseDown(sdDrawArea a, sdMouseEventArgs b)
        {
            End = false;
            norvoTia.sdGeometry.Point2D Point2Dobj = new norvoTia.sdGeometry.Point2D(b.X, b.Y);
            norvoTia.sdGeometry.Point3D Point3Dobj = a.GetMapPoint(Point2Dobj);
            // An active object snap overrides the mapped click point.
            if (a.Osnap.SnapType != OSnapType.none)
            {
                Point3Dobj = a.Osnap.WorldPoint;
            }
            // Second click: the point is mapped again from a window point 0.2 to the right of the
            // click while grid snapping is off, and the grid setting is then restored. For
            // example, a click at (100, 50) is mapped from (100.2, 50). An active object snap
            // still takes precedence over that mapped point.
            if (this.clickCount == 2)
            {
                bool snapGrid = a.ActiveView.SnapGrid;
                a.ActiveView.SnapGrid = false;
                Point2Dobj.X = Point2Dobj.X + 2e-001;
                Point3Dobj = a.GetMapPoint(Point2Dobj);
                a.ActiveView.SnapGrid = snapGrid;
                if (a.Osnap.SnapType != OSnapType.none)
                {
                    Point3Dobj = a.Osnap.WorldPoint;
                }
                // Created with angle 0 from the guide line's first vertex to this point. Vertex 2
                // becomes the dragged handle.
                this.dimension = a.CreateDimensionRotated(this.guideLine.VertexList[0], Point3Dobj, Point3Dobj, 0);
                this.pDragHandleNum = 2;
                a.Refresh();
                List<sdBase> bases = new List<sdBase>();
                bases.Add(this.dimension);
                a.GetRubberXorTool().Start(bases);
                a.Selections.Initialize();
                // The guide line is removed so that later drag updates only move the dimension.
                a.DeleteObj(this.guideLine);
                this.guideLine = null;
            }
            // First click: clickCount is forced to 1, and a zero-length guide line is created and
            // dragged by vertex 1. The handler subscribed here is detached in FinishDimension.
            if (this.dimension == null)
            {
                a.Noop();
                this.clickCount = 0;
                this.clickCount++;
                this.guideLine = a.CreateLine(Point3Dobj, Point3Dobj);
                this.pDragHandleNum = 1;
                List<sdBase> bases1 = new List<sdBase>();
                bases1.Add(this.guideLine);
                a.GetRubberXorTool().Start(bases1);
                a.GetRubberXorTool().mouseMove += new RubberXorMouseMove(this.OnRubberMouseMove);
            }
            // Reached with clickCount 3 only on the third click. The dimension keeps the handle
            // position from the last drag move unless a snap is active.
            if (this.clickCount >= 3)
            {
                this.FinishDimension(a);
                return;
            }
            this.lastPoint = Point3Dobj;
            this.DragMode = DragModeType.Selection;
            this.clickCount++;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnMouseMove(sdDrawArea a, sdMouseEventArgs b)
        {
            a.GetRubberXorTool().MouseMove(new Point2D(b.X, b.Y));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnMouseUp(sdDrawArea a, sdMouseEventArgs b)
        {
            base.OnMouseUp(a, b);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void KeyDown(sdDrawArea a, sdKeyEventArgs b)
        {
            if (b.KeyValue == (int)System.Windows.Forms.Keys.Escape)
            {
                // Before the third click the guide line is deleted. An unfinished dimension is
                // regenerated and dropped without being added to the drawing.
                if (this.clickCount < 3)
                {
                    this.clickCount = 0;
                    a.DeleteObj(this.guideLine);
                }
                if (this.dimension != null)
                {
                    this.dimension.Regen();
                    this.dimension = null;
                }
                this.InitializeDrawing(a);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void FinishDimension(sdDrawArea a)
        {
            // An active snap moves the dragged handle onto the snapped point before the dimension
            // is added. A newly built delegate detaches the handler, because delegate removal
            // matches on target and method.
            if (a.Osnap.SnapType != OSnapType.none)
            {
                this.dimension.SetWorldVertex(this.pDragHandleNum, a.Osnap.WorldPoint);
            }
            this.guideLine = null;
            a.AddObject(this.dimension);
            a.GetRubberXorTool().mouseMove -= new RubberXorMouseMove(this.OnRubberMouseMove);
            a.GetRubberXorTool().End();
            this.Initialize(a);
            this.dimension.Regen();
            this.dimension = null;
            this.clickCount = 0;
            a.Refresh();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnRubberMouseMove(object sender, Point2D p)
        {
            // Drag updates in window coordinates: the guide line's end while it exists, otherwise
            // the dimension's handle.
            if (this.guideLine != null)
            {
                this.guideLine.SetWindowVertex(1, p);
            }
            if (this.dimension != null)
            {
                this.dimension.SetWindowVertex(this.pDragHandleNum, p);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static LinearDimensionTool()
        {
            // Validates the license before the type is first used; LicenseManager.Validate throws
            // when no valid license is granted.
            LicenseManager.Validate(typeof(LinearDimensionTool));
        }
    }
}
