/*
 * Builds an open polyline one clicked vertex at a time under a rubber-band preview. The first
 * click creates the polyline and a helper line and hands both to the preview. Every click,
 * including the first, then appends a vertex, using the object-snap point when a snap is active,
 * and increments pDragHandleNum, which after each click equals the vertex count. The preview
 * callback moves either an ortho-constrained vertex or the helper line's end. Escape removes the
 * final vertex, adds the polyline to the drawing and resets.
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

namespace PolylineTools
{
    [LicenseProviderAttribute(typeof(Licensing3.LicenseKeyProvider))]
	internal class PolylineTool : sdTool
	{
        /// <summary>
        /// Null when no polyline is being built; the first click sets it and Escape clears it.
        /// </summary>
        private sdPolyline polyline;
        public PolylineTool()
	    {
	    }
        [MethodImpl(MethodImplOptions.NoInlining)]
        static PolylineTool()
        {
            LicenseManager.Validate(typeof(PolylineTool));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnMouseDown(sdDrawArea a, sdMouseEventArgs b)
        {
            End =  false;
            Point2D point2D = new Point2D(b.X, b.Y);
            Point3D worldPoint;
            if (polyline == null)
            {
                EnablePolar(a);
                worldPoint = a.GetMapPoint(point2D);
                polyline = a.CreatePolyline();
                // Starts at 0 because no vertex exists yet; the increment after each AddVertex
                // keeps it one past the last vertex index.
                pDragHandleNum = 0;
                a.GetRubberXorTool().mouseMove += new RubberXorMouseMove(OnRubberMouseMove);
                // The helper line starts and ends at the first point, and the preview callback
                // drags its second vertex to the cursor when Ortho is off.
                HandleMoveLine = CreateLine(worldPoint, worldPoint, a);
                List<sdBase> list = new List<sdBase>();
                list.Add(polyline);
                list.Add(HandleMoveLine);
                a.GetRubberXorTool().Start(list);
                // After this step the event router holds only the new polyline.
                a.EventRouter.Items.Clear();
                a.EventRouter.Items.Add(polyline);
            }
            List<sdBase> m_sObject = a.Selections.m_sObject;
            worldPoint = a.GetMapPoint(point2D);
            if (a.Osnap.SnapType != OSnapType.none)
            {
                if (pDragHandleNum != -1 && a.Osnap.SnapType != OSnapType.none)
                {
                    // With a snap active, the vertex at pDragHandleNum is moved to the snap point,
                    // wrapped so the preview erases its old drawing first and redraws after the
                    // change.
                    a.GetRubberXorTool().RemoveExisting();
                    polyline.SetWorldVertex(pDragHandleNum, a.Osnap.WorldPoint);
                    a.GetRubberXorTool().RedrawExistingDrawing();
                }
                // The appended vertex also uses the snap point instead of the raw cursor position.
                worldPoint = a.Osnap.WorldPoint;
            }
            polyline.AddVertex(worldPoint);
            pDragHandleNum ++;
            DragMode = DrawStateHolder.DragModeType.POLAR;
            // Example: after the third click three vertices exist and pDragHandleNum is 3, so
            // polar tracking measures from VertexList[2], the point just placed.
            if (pDragHandleNum - 1 >= 0 && a.EnablePolar)
            {
                a.Polar.FirstPoint = polyline.VertexList[pDragHandleNum - 1];
            }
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
                if (polyline != null)
                {
                    polyline.VertexList.RemoveAt(polyline.VertexList.Count - 1);
                    a.AddObject(polyline);
                }
                // If Escape comes before any click, both polyline steps are skipped but the
                // preview still ends and drawing is reset.
                a.GetRubberXorTool().mouseMove -= new RubberXorMouseMove(OnRubberMouseMove);
                a.GetRubberXorTool().End();
                if (polyline != null)
                {
                    polyline.Regen();
                    polyline = null;
                }
                InitializeDrawing(a);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnRubberMouseMove(object a, Point2D b)
        {
            if (polyline != null)
            {
                // In Ortho mode the cursor point is constrained relative to the previous vertex;
                // with one vertex or none, nothing moves and the helper line stays where it was.
                if (polyline.document.Ortho)
                {
                    Point3D orthoPoint = polyline.document.GetMapPoint(b);
                    if (polyline.VertexList.Count > 1)
                    {
                        orthoPoint = polyline.document.ActiveView.GetOrthoPoint(polyline.VertexList[pDragHandleNum - 1], orthoPoint);
                        polyline.SetWorldVertex(pDragHandleNum, orthoPoint);
                        return;
                    }
                }
                else
                {
                    HandleMoveLine.SetWindowVertex(1, b);
                }
            }
        }
	}
}
