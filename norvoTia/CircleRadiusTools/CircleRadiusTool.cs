/*
 * Draws a circle from a clicked center and either a second click or a typed radius. The first
 * mouse down creates a zero-radius circle and a preview line and hooks OnRubberMouseMove, which
 * drags the circle's handle with the cursor. A second mouse down, or a number typed through
 * InputText, adds the circle to the drawing and clears the preview. The radius field keeps the
 * last committed radius, and the prompt shows it on the next center click.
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

namespace CircleRadiusTools
{
    [System.ComponentModel.LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    class CircleRadiusTool : sdTool
    {
        public CircleRadiusTool() : base()
        {
            // Value shown in the prompt before any circle has been drawn.
            radius = 1;
        }

        public CircleRadiusTool(sdTool a) : base()
        {
            radius = 1;
            parentTool = a;
        }

        static CircleRadiusTool()
        {
            System.ComponentModel.LicenseManager.Validate(typeof(CircleRadiusTool));
        }

        sdCircle circle = null;        
        double radius;        
        /// <summary>
        /// Tool that Escape re-initializes; only the one-argument constructor sets it.
        /// </summary>
        sdTool parentTool;

        /// <summary>
        /// Typed text is accepted only after a center is clicked and when it parses as a double.
        /// Then the circle is committed with that radius.
        /// </summary>
        public override void InputText(string strText, sdInterpreter pInterpreter)
        {
            double a = 0;            
            if (circle != null && double.TryParse(strText, out a))
            {                  
                sdDrawArea pView = pInterpreter.doc;

                // Example: typing 2.5 stores 2.5, so the next prompt shows it. Text such as abc
                // fails TryParse and changes nothing. TryParse reads numbers in the current
                // culture's format.
                radius = a;
                // A center has already been clicked; text typed before that is ignored.
                circle.Radius = radius;
                pView.AddObject(circle);
                pView.GetRubberXorTool().End();                
                pView.GetRubberXorTool().mouseMove -= new RubberXorMouseMove(OnRubberMouseMove);
                pView.DeleteObj(HandleMoveLine);
                HandleMoveLine = null;
                pView.Selections.Initialize();
                InitializeDrawing(pView);
                circle.Regen();
                circle = null;
                pView.Refresh();                
            }
        }

        public override void OnMouseDown(sdDrawArea pView, sdMouseEventArgs pE)
        {
            End = false;
            Point2D ptScreen = new Point2D(pE.X, pE.Y);
            Point3D ptWorld;
            // circle is the state flag: null means this click sets the center, and non-null means
            // it ends the circle.
            if (circle == null)
            {
                EnablePolar(pView);
                pView.Noop();

                ptWorld = pView.GetMapPoint(ptScreen);
                if (pView.Osnap.SnapType != OSnapType.none)
                    ptWorld = pView.Osnap.WorldPoint;
                

                circle = pView.CreateCircle(ptWorld,0);
                HandleMoveLine = CreateLine(ptWorld,ptWorld,pView);
                pView.GetRubberXorTool().mouseMove += new RubberXorMouseMove(OnRubberMouseMove);
                List<sdBase> rubbers = new List<sdBase>();
                rubbers.Add(HandleMoveLine);
                rubbers.Add(circle);

                pView.GetRubberXorTool().Start(rubbers);
                
                // The prompt puts the stored radius between two resource strings.
                pView.Inter.UpdateCommandText(Resources.StringTable.GetString2(40506) + radius + Resources.StringTable.GetString2(40562));
            }
            else
            {
                // Only a snap point moves the handle here; otherwise the circle keeps the size the
                // last cursor move gave it.
                if (pView.Osnap.SnapType != OSnapType.none)
                    circle.SetWorldVertex(pDragHandleNum, pView.Osnap.WorldPoint);

                
                pView.AddObject(circle);
                pView.GetRubberXorTool().End();

                pView.GetRubberXorTool().mouseMove -= new RubberXorMouseMove(OnRubberMouseMove);
                // Remembered so the next prompt offers the radius just drawn.
                radius = circle.Radius;
                pView.DeleteObj(HandleMoveLine);
                HandleMoveLine = null;
                pView.Selections.Initialize();
                InitializeDrawing(pView);

                circle.Regen();
                circle = null;
                pView.Refresh();
                return;
            }
            // Reached only on the center click: vertex 1 starts at the clicked point and becomes
            // the drag handle.
            ptWorld = pView.GetMapPoint(ptScreen);
            circle.SetWorldVertex(1, ptWorld);
            lastPoint = ptWorld;
            pDragHandleNum = 1;
            DragMode = DrawStateHolder.DragModeType.MouseMove;

            // Polar tracking then measures from vertex 0, the center.
            if (pDragHandleNum - 1 >= 0 && pView.EnablePolar)
            {
                pView.Polar.FirstPoint = circle.VertexList[pDragHandleNum - 1];
            }
        }

        

        public override void OnMouseMove(sdDrawArea pView, sdMouseEventArgs pE)
        {
            if(circle == null)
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
                parentTool.Initialize(pView);
            }
        }

        /// <summary>
        /// Both the end of the line and the circle's drag handle follow the cursor in window
        /// coordinates.
        /// </summary>
        private void OnRubberMouseMove(object a, Point2D pE)
        {
            if (HandleMoveLine != null)
            {
                HandleMoveLine.SetWindowVertex(1, pE);
            }
            if (circle != null)
            {
                circle.SetWindowVertex(pDragHandleNum, pE);
            }
        }
    }
}
