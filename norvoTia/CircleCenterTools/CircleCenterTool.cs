/*
 * Draws a circle whose diameter runs from a first point to a second. ProcessPoint, reached here
 * through InputText, creates a zero-radius circle and a preview line at the first point and stores
 * that point in MidPoint. OnRubberMouseMove then puts vertex 1 at the cursor and the center at the
 * midpoint between MidPoint and the cursor. The next point commits the circle, unhooks the handler
 * and hands control back to CurTools.
 */
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using norvoTia.sdGeometry;
using norvoTia.Objects;
using norvoTia.Main;
using norvoTia.Tools;
using norvoTia.Utility;
using norvoTia.Visual;
using static norvoTia.Visual.RubberXor;
using norvoTia.External;
using norvoTia.External.Rendering;

namespace CircleCenterTools
{    
    [System.ComponentModel.LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    class CircleCenterTool : sdTool
    {
        public CircleCenterTool() : base()
        {
            MidPoint = new Point3D(0, 0, 0);
        }

        public CircleCenterTool(sdTool N) : base()
        {
            MidPoint = new Point3D(0, 0, 0);
            CurTools = N;
        }

        static CircleCenterTool()
        {
            // Validation in the static constructor makes the first use of the type fail when no
            // license is granted.
            System.ComponentModel.LicenseManager.Validate(typeof(CircleCenterTool));
        }

        sdCircle circle = null;
        /// <summary>
        /// Holds the first point, not a midpoint; the midpoint is computed from it on each cursor
        /// move.
        /// </summary>
        Point3D MidPoint = default(Point3D);
        sdTool CurTools;

        public override void OnMouseDown(sdDrawArea pView, sdMouseEventArgs pE)
        {
            End = false;
            
            Point2D ptScreen = new Point2D(pE.X, pE.Y);
        }

        public override void InputText(string strText, sdInterpreter pInterpreter)
        {
            Point3D pt = new Point3D(0, 0, 0);
            if (GetPoint(ref pt, strText))
            {
                ProcessPoint(pt,pInterpreter.doc);
                pInterpreter.doc.GetRubberXorTool().RedrawExistingDrawing();                
            }
        }

        /// <summary>
        /// With circle null, the point starts the preview and falls through to set vertex 1, the
        /// drag handle and polar tracking. With a circle present, the point commits it and the
        /// method returns before that tail.
        /// </summary>
        public void ProcessPoint(Point3D pt, sdDrawArea pView)
        {
            if (circle == null)
            {
                EnablePolar(pView);
                
                pView.Noop();
                if (pView.Osnap.SnapType != OSnapType.none)
                    pt = pView.Osnap.WorldPoint;
                // Radius 0, so the circle starts as a point until the cursor moves.
                circle = pView.CreateCircle(pt,0);
                HandleMoveLine = CreateLine(pt, pt, pView);
                pView.GetRubberXorTool().mouseMove += new RubberXorMouseMove(OnRubberMouseMove);
                List<sdBase> aa = new List<sdBase>();
                aa.Add(HandleMoveLine);
                aa.Add(circle);
                pView.GetRubberXorTool().Start(aa);
                MidPoint = pt;
                pView.Inter.UpdateCommandText(Resources.StringTable.GetString2(40250));
            }
            else
            {
                // The given point sets the handle first; an active snap point then overrides it.
                circle.SetWorldVertex(pDragHandleNum, pt);
                if (pView.Osnap.SnapType != OSnapType.none)
                {
                    circle.SetWorldVertex(pDragHandleNum, pView.Osnap.WorldPoint);
                }

                pView.AddObject(circle);
                
                pView.GetRubberXorTool().End();                
                // Unhooked so the next first point can hook the handler again without it being
                // subscribed twice, which would run it twice per move.
                pView.GetRubberXorTool().mouseMove -= new RubberXorMouseMove(OnRubberMouseMove);
                pView.DeleteObj(HandleMoveLine);
                HandleMoveLine = null;
                pView.Selections.Initialize();
                Initialize(pView);
                circle.Regen();
                circle = null;
                
                pView.Refresh();
                // CurTools is set only by the one-argument constructor.
                CurTools.Initialize(pView);
                InitializeDrawing(pView);


                return;
            }
            circle.SetWorldVertex(1, pt);
            lastPoint = pt;
            pDragHandleNum = 1;
            DragMode = DrawStateHolder.DragModeType.MouseMove;
            if (pDragHandleNum - 1 >= 0 && pView.EnablePolar)
            {
                // Polar tracking measures from vertex 0, the circle's center.
                pView.Polar.FirstPoint = circle.VertexList[pDragHandleNum - 1];
            }
        }

        public override void OnMouseMove(sdDrawArea pView, sdMouseEventArgs pE)
        {
            if (circle == null)
                return;
            Point2D ptScreen = new Point2D(pE.X, pE.Y);
            pView.GetRubberXorTool().MouseMove(ptScreen);

        }

        public override void OnMouseUp(sdDrawArea pView, sdMouseEventArgs pE)
        {
            base.OnMouseUp(pView, pE);
        }

        public override void KeyDown(sdDrawArea pView, sdKeyEventArgs pE)
        {
            if (pE.KeyValue == (uint)Keys.Escape) // not entering any point
            {
                if (circle != null)
                {
                    pView.GetRubberXorTool().mouseMove -= new RubberXorMouseMove(OnRubberMouseMove);
                    pView.GetRubberXorTool().End();
                    pView.DeleteObj(HandleMoveLine);
                    HandleMoveLine = null;
                    circle.Regen();
                    circle = null;
                }
                InitializeDrawing(pView);
                pView.Refresh();
                CurTools.Initialize(pView);
            }
        }

        private void OnRubberMouseMove(object a, Point2D pE)
        {            
            if (HandleMoveLine != null)
            {
                HandleMoveLine.SetWindowVertex(1, pE);
            }
            if (circle != null)
            {
                Point3D ptWorld = circle.document.GetMapPoint(pE);
                circle.SetWindowVertex(pDragHandleNum, pE);
                // Example: a first point of (0,0) and a cursor at (4,0) give a center of (2,0),
                // with vertex 1 at (4,0).
                Point3D fPoint = MidPoint.midPoint(ptWorld);                                              
                circle.SetWorldVertex(0, fPoint);
            }
        }
    }
}
