/*
 * Draws a circle through three points: the first point starts a rubber-band line, the second
 * replaces it with a rubber circle, and the third commits the circle. AddPoint runs each step for
 * both mouse clicks and typed points, and m_Nclick counts the steps. Once the second point is
 * taken, pt3DList holds three points. On each cursor move, OnRubberMouseMove rewrites slot 1 and
 * recomputes the center and radius through ArcEntity.ComputeCircumcircleRadius. FinishCircle puts
 * the final point in the same slot, adds the circle to the drawing and resets the counter to 0.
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

namespace ArcThreePointTools
{   
    [System.ComponentModel.LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    class ArcThreePointTool : sdTool
    {
        public ArcThreePointTool():base()
        {
            P3 = new Point3D(0, 0, 0);
            ptCenter = new Point3D(0, 0, 0);
            pt3DList = new Point3DList();
        }
        public ArcThreePointTool(sdTool a) : base()
        {
            P3 = new Point3D(0, 0, 0);
            ptCenter = new Point3D(0, 0, 0);
            pt3DList = new Point3DList();
            CurTools = a;
        }
        static ArcThreePointTool()
        {
            // LicenseManager.Validate throws a LicenseException when no license is granted.
            // Because it runs in the static constructor, the first use of the type then fails with
            // a TypeInitializationException.
            System.ComponentModel.LicenseManager.Validate(typeof(ArcThreePointTool));
        }
        sdCircle circle = null;
        Point3D P3 = default(Point3D);
        /// <summary>
        /// Tool that Escape re-initializes; only the one-argument constructor sets it.
        /// </summary>
        sdTool CurTools;
        /// <summary>
        /// Step counter: 0 before the first point, 2 after it and 3 after the second. A call that
        /// finds 3 finishes the circle.
        /// </summary>
        int m_Nclick = 0;
        Point3D ptCenter = default(Point3D);
        /// <summary>
        /// Once the second point is taken: [0] is the first point, [1] is the cursor point or final
        /// point, and [2] is the second point.
        /// </summary>
        Point3DList pt3DList = null;
        double R = 0;

        /// <summary>
        /// Trace over three calls. The first finds circle null and leaves m_Nclick at 2. The second
        /// sees 2, builds the circle and leaves m_Nclick at 3. The third skips both setup blocks
        /// and reaches FinishCircle. The 2-step block must come before the circle==null test: it
        /// sets circle, which keeps the first-point setup from running again.
        /// </summary>
        public void AddPoint(Point3D pt, sdDrawArea pView)
        {
            if (m_Nclick == 2)
            {
                bool aa = pView.ActiveView.SnapGrid;
                EnablePolar(pView);
                if (pView.Osnap.SnapType != OSnapType.none)
                    pt = pView.Osnap.WorldPoint;

                // The line's first vertex is the first point, so it is read before the line is
                // deleted below. The new point goes in twice, so cursor moves can overwrite slot 1
                // while slot 2 keeps the second point.
                pt3DList.Add(HandleMoveLine.VertexList[0]);
                pt3DList.Add(pt);
                pt3DList.Add(pt);
                ArcEntity.ComputeCircumcircleRadius(pt3DList[0], pt3DList[1], pt3DList[2], out ptCenter, out R);

                circle = pView.CreateCircle(ptCenter, R);
                pView.Refresh();
                List<sdBase> aa1 = new List<sdBase>();

                aa1.Add(circle);
                pView.GetRubberXorTool().Start(aa1);
                // Handle 1 is the circle vertex that FinishCircle sets to the final point.
                pDragHandleNum = 1;

                pView.DeleteObj(HandleMoveLine);
                HandleMoveLine = null;
                pView.Inter.UpdateCommandText(Resources.StringTable.GetString2(40336));
            }
            if (circle == null)
            {
                if (pView.Osnap.SnapType != OSnapType.none)
                    pt = pView.Osnap.WorldPoint;
                // Resetting to 0 and incrementing gives 1 here; the increment near the end of the
                // method then makes it 2.
                m_Nclick = 0;
                m_Nclick++;
                HandleMoveLine = CreateLine(pt, pt, pView);
                pDragHandleNum = 1;
                pView.GetRubberXorTool().mouseMove += new RubberXorMouseMove(OnRubberMouseMove);
                List<sdBase> rubbers = new List<sdBase>();                
                rubbers.Add(HandleMoveLine);
                pView.GetRubberXorTool().Start(rubbers);

                pView.Inter.UpdateCommandText(Resources.StringTable.GetString2(40420));
            }
            if (m_Nclick >= 3)
            {
                FinishCircle(pView, pt);
                return;
            }
            lastPoint = pt;
            DragMode = DrawStateHolder.DragModeType.MouseMove;
            
            m_Nclick++;
            // After the second point, pDragHandleNum is 1, so polar tracking measures from circle
            // vertex 0, the computed center.
            if (pDragHandleNum - 1 >= 0 && pView.EnablePolar && circle != null)
            {
                pView.Polar.FirstPoint = circle.VertexList[pDragHandleNum - 1];
            }
        }

        public override void OnMouseDown(sdDrawArea pView, sdMouseEventArgs pE)
        {
            End = false;
            Point2D ptScreen = new Point2D(pE.X, pE.Y);
            Point3D ptWorld = pView.GetMapPoint(ptScreen);
            AddPoint(ptWorld, pView);
        }

        private void FinishCircle(sdDrawArea pView, Point3D pt)
        {           
            if (pView.Osnap.SnapType != OSnapType.none)
                pt = pView.Osnap.WorldPoint;
            // The last point may be typed or snapped rather than where the preview was last
            // moved, so the circle is put through it as OnRubberMouseMove does.
            pt3DList[1] = pt;
            ArcEntity.ComputeCircumcircleRadius(pt3DList[0], pt3DList[1], pt3DList[2], out ptCenter, out R);
            circle.VertexList[0] = ptCenter;
            circle.SetWorldVertex(pDragHandleNum, pt);
            // Cleared so the next circle starts from an empty list, since AddPoint appends to it.
            pt3DList.Clear();
            pView.AddObject(circle);

            pView.GetRubberXorTool().End();
            Initialize(pView);
            circle.Regen();
            circle = null;
            // Back to 0, so the next point starts a new sequence.
            m_Nclick = 0;
            pView.Refresh();
            pView.Inter.CancelTool();
            InitializeDrawing(pView);
        }
                
        public override void OnMouseMove(sdDrawArea pView, sdMouseEventArgs pE)
        {
            // Nothing is previewed before the first point.
            if(circle == null && HandleMoveLine == null)
                return;

            pView.GetRubberXorTool().MouseMove(new Point2D(pE.X, pE.Y));
        }

        public override void OnMouseUp(sdDrawArea pView, sdMouseEventArgs pE)
        {
            base.OnMouseUp(pView, pE);
        }

        public override void InputText(string strText, sdInterpreter pInterpreter)
        {
            Point3D pt = new Point3D(0, 0, 0);
            if (GetPoint(ref pt, strText))
            {
                AddPoint(pt,pInterpreter.doc);
                pInterpreter.doc.GetRubberXorTool().RedrawExistingDrawing();  
            }
        }

        public override void KeyDown(sdDrawArea pView, sdKeyEventArgs pE)
        {
            if (pE.KeyValue == (uint)Keys.Escape) // not entering any point
            {               
                // Below 3, the count is reset and the preview line removed.
                if (m_Nclick < 3)
                {
                    m_Nclick = 0;
                    pView.DeleteObj(HandleMoveLine);
                }
                if (circle != null)
                {
                    pView.GetRubberXorTool().mouseMove -= new RubberXorMouseMove(OnRubberMouseMove);
                    pView.GetRubberXorTool().End();
                    pView.DeleteObj(HandleMoveLine);
                    HandleMoveLine = null;
                    circle.Regen();
                    circle = null;
                }
                // Clearing the list keeps a stale first point out of the next circle.
                pt3DList.Clear();
                InitializeDrawing(pView);
                pView.Refresh();
                CurTools.Initialize(pView);
            }
        }

        /// <summary>
        /// Before the second point, this handler drags the end of the line. After it, the handler
        /// puts the cursor in slot 1 and moves the circle's center and vertex 1 to fit all three
        /// points.
        /// </summary>
        private void OnRubberMouseMove(object a, Point2D pE)
        {
            if (HandleMoveLine != null)
            {
                HandleMoveLine.SetWindowVertex(1, pE);
            }
            if (circle != null)
            {
                Point3D ptWorld = circle.document.GetMapPoint(pE);
                pt3DList[1] = ptWorld;                
                ArcEntity.ComputeCircumcircleRadius(pt3DList[0], pt3DList[1], pt3DList[2], out ptCenter, out R);
                circle.VertexList[0] = ptCenter;
                circle.SetWorldVertex(1, ptWorld);
            }
        }      
    }
}
