/*
 * Lets the user place a rotated dimension at a chosen angle from three points, clicked or typed,
 * with a rubber-band preview. With an owner circle command, the tool first waits for the angle as
 * text and then for points; without one, it starts directly at the points and Angle keeps its
 * current value. Points pass through AddRotatedPoint, which creates a guide line, then the
 * dimension at Angle, and then commits it. While the dimension is dragged and there is no owner,
 * OnRubberMouseMove sets its axes to 0 or 90 depending on where the cursor falls against two
 * segments in a frame built from the dimension's points.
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

namespace RotatedDimension
{
    [LicenseProvider(typeof(LicenseKeyProvider))]
    internal class RotatedDimensionTool : sdTool
    {
        private sdDimRotated dimension;

        private sdLine guideLine;

        /// <summary>
        /// 2 while the guide line is dragged and 3 while the dimension is dragged.
        /// </summary>
        private int clickCount;

        /// <summary>
        /// 0 while an angle is expected as text, 1 once points are expected.
        /// </summary>
        private int inputStage;

        /// <summary>
        /// Rotation passed to CreateDimensionRotated. It is public, so code outside this class can
        /// set it before points are given.
        /// </summary>
        public double Angle;

        private CircleCommandTool circleCommand;

        /// <summary>
        /// Overwritten at the second point with the dimension's ocsPoints; elements 2 and 3 give
        /// the direction used to build the frame in OnRubberMouseMove.
        /// </summary>
        private Point3D[] dimensionPoints;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public RotatedDimensionTool(CircleCommandTool a)
        {
            this.dimensionPoints = new Point3D[4];
            this.circleCommand = a;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void InitialAction(sdInterpreter a)
        {
            // Without an owner there is no angle step, so input goes straight to points and the
            // prompt is shown. With an owner, stage 0 waits for an angle and no prompt is shown
            // here.
            if (this.circleCommand == null)
            {
                this.inputStage = 1;
                a.UpdateCommandText(StringTable.GetString2(40734));
                return;
            }
            this.inputStage = 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void InputText(string txt, sdInterpreter a)
        {
            // Stage 1 handles points the same way the other dimension tools do.
            if (this.inputStage != 0)
            {
                norvoTia.sdGeometry.Point3D Point3D = new norvoTia.sdGeometry.Point3D(0, 0, 0);
                if (this.GetPoint(ref Point3D, txt))
                {
                    this.AddRotatedPoint(Point3D, a.doc);
                    a.doc.GetRubberXorTool().RedrawExistingDrawing();
                }
            }
            else if (double.TryParse(txt, out this.Angle))
            {
                this.inputStage = 1;
                a.UpdateCommandText(StringTable.GetString2(40734));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddRotatedPoint(norvoTia.sdGeometry.Point3D a, sdDrawArea b)
        {
            // An active object snap replaces the given point.
            if (b.Osnap.SnapType != OSnapType.none)
            {
                a = b.Osnap.WorldPoint;
            }
            if (this.clickCount == 2)
            {
                bool snapGrid = b.ActiveView.SnapGrid;
                b.ActiveView.SnapGrid = false;
                b.ActiveView.SnapGrid = snapGrid;
                if (b.Osnap.SnapType != OSnapType.none)
                {
                    a = b.Osnap.WorldPoint;
                }
                // Second point: the dimension is created at Angle. Its ocsPoints are kept for the
                // axis test during dragging, and vertex 2 becomes the dragged handle.
                this.dimension = b.CreateDimensionRotated(this.guideLine.VertexList[0], a, a, this.Angle);
                this.dimensionPoints = this.dimension.ocsPoints;
                this.pDragHandleNum = 2;
                b.Refresh();
                List<sdBase> bases = new List<sdBase>();
                bases.Add(this.dimension);
                b.GetRubberXorTool().Start(bases);
                b.Selections.Initialize();
                b.DeleteObj(this.guideLine);
                this.guideLine = null;
            }
            // First point: clickCount is forced to 1, a zero-length guide line starts the preview,
            // the drag handler is attached, and the prompt changes to the next step.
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
                b.Inter.UpdateCommandText(StringTable.GetString2(40850));
            }
            // Only the third point reaches this with clickCount 3. The handle position comes from
            // the last drag move, or from the snap in FinishDimension.
            if (this.clickCount >= 3)
            {
                this.FinishDimension(b);
                return;
            }
            this.lastPoint = a;
            this.DragMode = DragModeType.Selection;
            this.clickCount++;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnMouseDown(sdDrawArea a, sdMouseEventArgs b)
        {
            End = new bool();
            Point2D Point2D = new norvoTia.sdGeometry.Point2D(b.X, b.Y);
            norvoTia.sdGeometry.Point3D Point3D = a.GetMapPoint(Point2D);
            this.AddRotatedPoint(Point3D, a);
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
                // Without an owner, Escape removes the guide line before the third point, drops an
                // unfinished dimension without adding it, and reinitializes. With an owner, Escape
                // only restarts the owner.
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
                this.circleCommand.mode = CircleCommandMode.NONE;
                this.circleCommand.InitialAction(a.Inter);
            }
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
        private void FinishDimension(sdDrawArea a)
        {
            // An active snap moves the dragged handle before the dimension is added. A new
            // delegate with the same target and method detaches the handler.
            if (a.Osnap.SnapType != OSnapType.none)
            {
                this.dimension.SetWorldVertex(this.pDragHandleNum, a.Osnap.WorldPoint);
            }
            this.guideLine = null;
            a.AddObject(this.dimension);
            a.GetRubberXorTool().mouseMove -= new RubberXorMouseMove(this.OnRubberMouseMove);
            a.GetRubberXorTool().End();
            this.Initialize(a);
            // RegenAll matches the full regeneration that each drag move performs.
            this.dimension.RegenAll();
            this.dimension = null;
            this.clickCount = 0;
            a.Refresh();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnRubberMouseMove(object sender, Point2D p)
        {
            // Moves the guide line's end, or the dimension's handle followed by a full
            // regeneration.
            if (this.guideLine != null)
            {
                this.guideLine.SetWindowVertex(1, p);
            }
            if (this.dimension != null)
            {
                this.dimension.SetWindowVertex(this.pDragHandleNum, p);
                this.dimension.RegenAll();
            }
            // The axis test runs only without an owner and only once the dimension exists.
            // Vertices 0 and 1, and later the cursor, are transformed by the inverse of a matrix
            // built from the direction between ocsPoints 2 and 3.
            if (this.circleCommand == null && this.dimension != null)
            {
                sdMatrix a = new sdMatrix();
                sdMath.GetMatrixDxf(this.dimensionPoints[2] - this.dimensionPoints[3], a);
                sdMatrix aInverse = a.Inverse();
                norvoTia.sdGeometry.Point3D Point3D = this.dimension.VertexList[0];
                norvoTia.sdGeometry.Point3D vertex = this.dimension.VertexList[1];
                aInverse.TransFormPts(ref Point3D);
                aInverse.TransFormPts(ref vertex);
                // In that frame the two segments form an L with vertex 0 at one end. The first
                // runs from vertex 0 to the corner at vertex 1's x and vertex 0's y, and the
                // second runs from vertex 1 to the same corner. Example: vertex 0 at (0,0) and
                // vertex 1 at (4,3) give (0,0)-(4,0) and (4,3)-(4,0).
                norvoTia.sdGeometry.Line2D Line2D = new norvoTia.sdGeometry.Line2D(new Point2D(Point3D), new Point2D(vertex.x, Point3D.y));
                norvoTia.sdGeometry.Line2D line2D1 = new norvoTia.sdGeometry.Line2D(new Point2D(vertex), new Point2D(vertex.x, Point3D.y));
                // The cursor is mapped to world coordinates and then into the same frame, so all
                // three points are compared in that frame.
                norvoTia.sdGeometry.Point3D Point3D1 = this.dimension.Document.GetMapPoint(p);
                aInverse.TransFormPts(ref Point3D1);
                double lLMapPointToLinePos = Line2D.MapPointToLinePos(new Point2D(Point3D1));
                // A position strictly between 0 and 1 on the first segment sets axis 0; the values
                // 0 and 1 themselves do not count.
                if (lLMapPointToLinePos > 0 && lLMapPointToLinePos < 1)
                {
                    this.dimension.Document.SetViewAxes(this.dimension, 0);
                }
                lLMapPointToLinePos = line2D1.MapPointToLinePos(new Point2D(Point3D1));
                // This test runs after the first one, so when both pass the axis is left at 90.
                if (lLMapPointToLinePos > 0 && lLMapPointToLinePos < 1)
                {
                    this.dimension.Document.SetViewAxes(this.dimension, 90);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static RotatedDimensionTool()
        {
            // Validates the license before the type is first used; LicenseManager.Validate throws
            // when no valid license is granted.
            LicenseManager.Validate(typeof(RotatedDimensionTool));
        }
    }
}
