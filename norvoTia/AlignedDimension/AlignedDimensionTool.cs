/*
 * Lets the user place an aligned dimension from three points, either clicked or typed, with a
 * rubber-band preview. The first point starts a temporary guide line whose free end follows the
 * cursor. The second point swaps that line for a dimension that starts at the guide line's start,
 * and the third point adds the dimension to the drawing. Mouse clicks and typed points both go
 * through AddAlignedPoint, and clickCount, guideLine and dimension carry the state from one call
 * to the next. When a circle command tool is supplied, Escape and InitializeDrawing return control
 * to it instead of resetting this tool.
 */
using norvoTia.External.Rendering;
using norvoTia.Main;
using norvoTia.Objects;
using norvoTia.sdGeometry;
using norvoTia.Tools;
using norvoTia.Utility;
using norvoTia.Visual;
using static norvoTia.Visual.RubberXor;
using DrawStateHolder;
using Resources;
using Licensing3;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using CircleCommandTools;

namespace AlignedDimension
{
    /// <summary>
    /// State across points: clickCount is 2 while the guide line is dragged and 3 while the
    /// dimension is dragged. At most one of guideLine and dimension is non-null between calls.
    /// </summary>
    [LicenseProvider(typeof(LicenseKeyProvider))]
    internal class AlignedDimensionTool : sdTool
    {
        private sdDimRotated dimension;

        private sdLine guideLine;

        private int clickCount;

        /// <summary>
        /// Optional owner command; when non-null it takes over on Escape and on InitializeDrawing.
        /// </summary>
        private CircleCommandTool circleCommand;

        private int step;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public AlignedDimensionTool(CircleCommandTool a)
        {
            this.circleCommand = a;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void InitialAction(sdInterpreter a)
        {
            this.step = 0;
            a.UpdateCommandText(StringTable.GetString2(40734));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void InputText(string txt, sdInterpreter a)
        {
            norvoTia.sdGeometry.Point3D Point3D = new norvoTia.sdGeometry.Point3D(0, 0, 0);
            // Only text that GetPoint parses into a point advances the sequence and redraws the
            // preview; other text is ignored.
            if (this.GetPoint(ref Point3D, txt))
            {
                this.AddAlignedPoint(Point3D, a.doc);
                a.doc.GetRubberXorTool().RedrawExistingDrawing();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddAlignedPoint(norvoTia.sdGeometry.Point3D a, sdDrawArea b)
        {
            // An active object snap replaces the given point with the snapped world point, for
            // clicks and typed points alike.
            if (b.Osnap.SnapType != OSnapType.none)
            {
                a = b.Osnap.WorldPoint;
            }
            // Second point: the dimension is created from the guide line's first vertex to this
            // point, which is passed twice. Vertex 2 becomes the dragged handle that
            // OnRubberMouseMove moves.
            if (this.clickCount == 2)
            {
                bool snapGrid = b.ActiveView.SnapGrid;
                b.ActiveView.SnapGrid = false;
                b.ActiveView.SnapGrid = snapGrid;
                if (b.Osnap.SnapType != OSnapType.none)
                {
                    a = b.Osnap.WorldPoint;
                }
                this.dimension = b.CreateDimensionAlign(this.guideLine.VertexList[0], a, a);
                this.pDragHandleNum = 2;
                b.Refresh();
                // The rubber band restarts with only the dimension. The guide line is deleted and
                // set to null so that drag updates stop touching it.
                List<sdBase> bases = new List<sdBase>();
                bases.Add(this.dimension);
                b.GetRubberXorTool().Start(bases);
                b.Selections.Initialize();
                b.DeleteObj(this.guideLine);
                this.guideLine = null;
            }
            // First point: clickCount is forced to 1 whatever it held before, and a zero-length
            // guide line is created at the point and dragged by its handle 1. The mouseMove
            // subscription added here is removed in FinishDimension.
            if (this.dimension == null)
            {
                b.Noop();
                this.clickCount = 0;
                this.clickCount++;
                this.guideLine = b.CreateLine(a, a);
                this.pDragHandleNum = 1;
                List<sdBase> bases1 = new List<sdBase>();
                bases1.Add(this.guideLine);
                b.GetRubberXorTool().Start(bases1);
                b.GetRubberXorTool().mouseMove += new RubberXorMouseMove(this.OnRubberMouseMove);
            }
            // Only the third point arrives with clickCount 3. The point passed in is not written
            // to the dimension; its handle stays wherever the last drag move or the snap in
            // FinishDimension puts it.
            if (this.clickCount >= 3)
            {
                this.FinishDimension(b);
                return;
            }
            // Advances the count: 1 becomes 2 after the first point, and 2 becomes 3 after the
            // second.
            this.lastPoint = a;
            this.DragMode = DragModeType.Selection;
            this.clickCount++;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnMouseDown(sdDrawArea a, sdMouseEventArgs b)
        {
            End = false;
            Point2D Point2D = new norvoTia.sdGeometry.Point2D(b.X, b.Y);
            norvoTia.sdGeometry.Point3D Point3D = a.GetMapPoint(Point2D);
            // The click is mapped from window to world coordinates and then follows the same path
            // as typed input.
            this.AddAlignedPoint(Point3D, a);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnMouseMove(sdDrawArea a, sdMouseEventArgs b)
        {
            // Hands the cursor position to the rubber-band tool; OnRubberMouseMove is subscribed
            // to that tool's mouseMove event.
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
            // Without an owner, Escape deletes the guide line before the third point, drops an
            // unfinished dimension without adding it to the drawing, and reinitializes the tool.
            if (b.KeyValue == (int)System.Windows.Forms.Keys.Escape)
            {
                if (this.circleCommand == null)
                {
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
                    return;
                }
                // With an owner, Escape resets the owner's mode and restarts it, and this tool's
                // fields are left untouched.
                this.circleCommand.mode = CircleCommandMode.NONE;
                this.circleCommand.InitialAction(a.Inter);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void FinishDimension(sdDrawArea a)
        {
            // Commits the dimension: an active snap moves the dragged handle to the snapped point,
            // and then the object is added to the drawing. Removing a newly built delegate
            // detaches the earlier handler, because delegate equality compares target and method.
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
            // Resetting the count lets the next click start a new dimension.
            this.clickCount = 0;
            a.Refresh();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void InitializeDrawing(sdDrawArea a)
        {
            // An owner command replaces the base reset.
            if (this.circleCommand != null)
            {
                this.circleCommand.mode = CircleCommandMode.NONE;
                this.circleCommand.InitialAction(a.Inter);
                return;
            }
            base.InitializeDrawing(a);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnRubberMouseMove(object sender, Point2D p)
        {
            // Moves whichever preview exists, in window coordinates: the guide line's vertex 1 or
            // the dimension's dragged handle.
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
        static AlignedDimensionTool()
        {
            // Runs once before the type is first used. LicenseManager.Validate throws a
            // LicenseException when no valid license is granted.
            LicenseManager.Validate(typeof(AlignedDimensionTool));
        }
    }
}
