/*
 * Draws a closed four-vertex lightweight polyline as a rectangle with two clicks. The first click
 * puts all four vertices on the picked point and starts a rubber-band preview. During the preview,
 * the cursor callback drags the opposite corner and recomputes the two side corners from the
 * active viewport axes. The second click adds the shape to the drawing, detaches the callback and
 * resets the tool, while Escape drops the shape without adding it.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

using norvoTia.Objects;
using norvoTia.Main;
using norvoTia.Tools;
using norvoTia.External.Rendering;
using norvoTia.sdGeometry;
using norvoTia.Constants;
using norvoTia.Visual;
using static norvoTia.Visual.RubberXor;
using norvoTia.View;

namespace LwPolylineTools
{
	[LicenseProviderAttribute(typeof(Licensing3.LicenseKeyProvider))]
	internal class ClosedLwPolylineTool : sdTool
	{
        /// <summary>
        /// Null between shapes and non-null while a rectangle is being dragged, which is how
        /// OnMouseDown tells whether a click starts or finishes a shape.
        /// </summary>
        private sdLwPolyline rectangle;
        /// <summary>
        /// Copies of the four vertices, refreshed on each preview move while a shape exists; index
        /// 0 is the first click and index 2 is the dragged corner.
        /// </summary>
        private Point3D corner0;
        private Point3D corner1;
        private Point3D corner2;
        private Point3D corner3;
        public ClosedLwPolylineTool()
	    {
	    }
        [MethodImpl(MethodImplOptions.NoInlining)]
        static ClosedLwPolylineTool()
        {
            // Validate throws a LicenseException when no valid license is granted, so the type
            // initializer fails and the tool cannot be used.
            LicenseManager.Validate(typeof(ClosedLwPolylineTool));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnMouseDown(sdDrawArea a, sdMouseEventArgs b)
        {
            End =  false;
            Point2D point2D = new Point2D(b.X, b.Y);
            if (rectangle == null)
            {
                Point3D worldPoint = a.GetMapPoint(point2D);
                rectangle = a.CreateLwPolyline();
                // Four identical vertices are added so that indexes 1 to 3 already exist when the
                // preview callback overwrites them with SetWorldVertex.
                rectangle.AddVertex(worldPoint);
                rectangle.AddVertex(worldPoint);
                rectangle.AddVertex(worldPoint);
                rectangle.AddVertex(worldPoint);
                rectangle.Closed = true;
                // The preview calls OnRubberMouseMove with each cursor position until the handler
                // is removed when the shape is finished.
                a.GetRubberXorTool().mouseMove += new RubberXorMouseMove(OnRubberMouseMove);
                List<sdBase> list = new List<sdBase>();
                list.Add(rectangle);
                a.GetRubberXorTool().Start(list);
            }
            else
            {
                // On the second click the previewed shape becomes a drawing object before the
                // preview ends and the handler is detached.
                a.AddObject(rectangle);
                a.GetRubberXorTool().End();
                // A new delegate over the same method and instance removes the one added on the
                // first click, because delegates compare by target and method.
                a.GetRubberXorTool().mouseMove -= new RubberXorMouseMove(OnRubberMouseMove);
                rectangle.Regen();
                Initialize(a);
                // Clearing the field makes the next click start a new rectangle.
                rectangle = null;
            }
            DragMode = DrawStateHolder.DragModeType.POLAR;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnMouseMove(sdDrawArea a, sdMouseEventArgs b)
        {
            if (rectangle == null)
            {
                DragMode = DrawStateHolder.DragModeType.POLAR;
                return;
            }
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
            // Escape acts only while a shape is in progress and discards it without adding it to
            // the drawing.
            if (b.KeyValue == (int)System.Windows.Forms.Keys.Escape && rectangle != null)
            {
                a.GetRubberXorTool().mouseMove -= OnRubberMouseMove;
                rectangle.Regen();
                InitializeDrawing(a);
                rectangle = null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnRubberMouseMove(object a, Point2D b)
        {
            if (rectangle != null)
            {
                Point2D p2d = new Point2D(b.X, b.Y);
                Point3D mapPoint = default (Point3D);
                // The callback receives only a window point, so the polyline's document supplies
                // the map conversion and the active viewport.
                sdDrawArea drawArea = rectangle.document;
                mapPoint = drawArea.GetMapPoint(p2d);
                // Vertex 2 is diagonally opposite vertex 0 and follows the cursor.
                rectangle.SetWorldVertex(2, mapPoint);
                corner0 = rectangle.VertexList[0];
                corner1 = rectangle.VertexList[1];
                corner2 = rectangle.VertexList[2];
                corner3 = rectangle.VertexList[3];
                sdViewport viewport = drawArea.GetActiveViewport();
                Point3D axisX = viewport.AxisX;
                Point3D axisY = viewport.AxisY;
                new Line3D(corner0, corner0 + axisX);
                new Line3D(corner0, corner0 + axisY);
                new Line3D(corner2, corner2 + axisX);
                new Line3D(corner2, corner2 + axisY);
                // These three points define a plane through corner0 containing the viewport Z and
                // X directions; projecting corner2 onto it gives vertex 1, and the Y plane below
                // gives vertex 3.
                Point3D[] points = new Point3D[3];
                points[0] = corner0;
                points[1] = corner0 + viewport.AxisZ;
                points[2] = corner0 + viewport.AxisX;
                Point3D[] planeYPoints = new Point3D[3];
                planeYPoints[0] = corner0;
                planeYPoints[1] = corner0 + viewport.AxisZ;
                planeYPoints[2] = corner0 + viewport.AxisY;
                Point3D projectedOnX = new Point3D(0.0, 0.0, 0.0);
                Point3D projectedOnY = new Point3D(0.0, 0.0, 0.0);
                // Example: with viewport axes along world X, Y and Z, corner0 at (0,0,0) and the
                // cursor at (4,3,0), projecting straight onto the two planes gives vertex 1 at
                // (4,0,0) and vertex 3 at (0,3,0), so the sides follow the view axes.
                projectedOnX = sdMath.ProjectPointOntoPlane(points, corner2);
                projectedOnY = sdMath.ProjectPointOntoPlane(planeYPoints, corner2);
                rectangle.SetWorldVertex(1, projectedOnX);
                rectangle.SetWorldVertex(3, projectedOnY);
            }
        }
	}
}
