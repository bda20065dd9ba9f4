/*
 * Draws rays from one fixed start point, one ray per click, under a rubber-band preview. The first
 * click stores the start point and attaches the cursor callback. Every click then builds a ray
 * from that start to the clicked or snapped point and restarts the preview with it. Each later
 * click first regenerates the previous ray and adds it to the drawing. Escape clears the current
 * ray and detaches the preview.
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
namespace RayTools
{
    [LicenseProviderAttribute(typeof(Licensing3.LicenseKeyProvider))]
    internal class RayTool : sdTool
	{
        /// <summary>
        /// The ray currently in the preview; null before the first click and after Escape.
        /// </summary>
        private RayObject ray;
        /// <summary>
        /// The shared start of every ray drawn until Escape; the first click replaces the origin
        /// value set by the constructor.
        /// </summary>
        private Point3D startPoint;
        public RayTool()
		{
            startPoint = new Point3D(0.0, 0.0, 0.0);
		}
        [MethodImpl(MethodImplOptions.NoInlining)]
        static RayTool()
        {
            LicenseManager.Validate(typeof(RayTool));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnMouseDown(sdDrawArea a, sdMouseEventArgs b)
        {
            End = false;
            // A non-null ray is the one being previewed, so the click commits it before a new one
            // is made.
            if (ray != null)
            {
                ray.Regen();
                a.AddObject(ray);
            }
            else
            {
                a.GetRubberXorTool().mouseMove += new RubberXorMouseMove(OnRubberMouseMove);
                startPoint = a.GetMapPoint(new Point2D(b.X, b.Y));
            }
            a.Selections.Initialize();
            Point2D point2D = new Point2D(b.X, b.Y);
            Point3D worldPoint = a.GetMapPoint(point2D);
            if (a.Osnap.SnapType != OSnapType.none)
            {
                if (pDragHandleNum != -1)
                {
                    a.GetRubberXorTool().RemoveExisting();
                    ray.SetWorldVertex(pDragHandleNum, a.Osnap.WorldPoint);
                    a.GetRubberXorTool().RedrawExistingDrawing();
                }
                worldPoint = a.Osnap.WorldPoint;
            }
            // The new ray replaces the committed one in the field, so the next click commits this
            // one; on the first click both ends are the click point unless snapping moved the end.
            ray = a.CreateRay(startPoint, worldPoint);
            List<sdBase> list = new List<sdBase>();
            list.Add(ray);
            a.GetRubberXorTool().Start(list);
            // Handle 1 is the ray's second vertex, the one the callback drags.
            pDragHandleNum = 1;
            List<sdBase> m_sObject = a.Selections.m_sObject;
            pDragHandleNum = 1;
            DragMode = DrawStateHolder.DragModeType.POLAR;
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
                Initialize(a);
                ray = null;
                InitializeDrawing(a);
                // Only Escape removes the cursor handler and ends the preview; any other key
                // leaves the ray following the cursor.
                a.GetRubberXorTool().mouseMove -= new RubberXorMouseMove(OnRubberMouseMove);
                a.GetRubberXorTool().End();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnRubberMouseMove(object a, Point2D b)
        {
            if (HandleMoveLine != null)
            {
                HandleMoveLine.SetWindowVertex(1, b);
            }
            if (ray != null)
            {
                // Moving vertex 1 to the cursor's window point swings the ray around its fixed
                // start.
                ray.SetWindowVertex(pDragHandleNum, b);
            }
        }
	}
}
