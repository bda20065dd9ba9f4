/*
 * Runs a two-corner zoom window driven by mouse clicks or typed points. The first corner sets
 * rubber-band state and stores the point in both LastViewPoint and LastWorldPoint. Mouse moves
 * then draw a rectangle from that corner to the cursor. The second corner overwrites
 * LastWorldPoint and calls ZoomToWindow, after which all state returns to the first step.
 * numberPressed is the step counter shared by the mouse and text paths. Realtime mode draws the
 * band inside DrawAfter during repaints, while the other mode draws directly on the front buffer.
 */
using norvoTia.sdGeometry;
using norvoTia.External.Rendering;
using System.ComponentModel;
using norvoTia.Tools;
using norvoTia.Main;
using norvoTia.Constants;
using norvoTia.Utility;

namespace LineTools
{
    //화면교차경계
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    class RubberbandRectTool : sdTool
    {
        /// <summary>
        /// Step counter where 0 waits for the first corner and 1 waits for the opposite one; it
        /// returns to 0 after each zoom or on Escape.
        /// </summary>
        int numberPressed;
        /// <summary>
        /// Corner pair drawn on the previous non-realtime move; null means no band has been drawn
        /// since the first corner.
        /// </summary>
        RubberRecord lastMover = null;
        /// <summary>
        /// Window-pixel cursor and first corner, read only by DrawAfter in realtime mode.
        /// </summary>
        Point2D pLastMouse;
        Point2D pDown;
        /// <summary>
        /// True only while a first corner is set in realtime mode; every move clears it first.
        /// </summary>
        bool bDraw;

        static RubberbandRectTool()
        {
            // LicenseManager.Validate throws LicenseException without a valid license, so the
            // first use of the type fails before any instance is built.
            LicenseManager.Validate(typeof(RubberbandRectTool));
        }

        public RubberbandRectTool()
        {
            pLastMouse = new Point2D(0, 0);
            pDown = new Point2D(0, 0);
        }

        public override void DrawAfter(sdDrawArea kc)
        {
            // Only the realtime path draws here; the other path draws directly in OnMouseMove.
            if (kc.RealtimeUpdate &&
                bDraw)
            {
                kc.DrawRubberBands(pDown, pLastMouse);
                base.DrawAfter(kc);
            }
        }

        //마우스 버튼을 누르면 호출됨.
        public override void OnMouseDown(sdDrawArea m_KCanvas, sdMouseEventArgs wn)
        {
            if (numberPressed == 0)
            {
                Point2D ptWndDown = new Point2D(wn.X, wn.Y);
                m_KCanvas.Enable(DrawingState.RubberbandRect);
                // Both points start at the first corner; LastViewPoint keeps it, while
                // LastWorldPoint is overwritten by the opposite corner.
                m_KCanvas.LastViewPoint = m_KCanvas.GetMapPoint(wn);
                m_KCanvas.LastWorldPoint = m_KCanvas.GetMapPoint(wn);
                pLastMouse = new Point2D(wn.X, wn.Y);
                pDown = new Point2D(wn.X, wn.Y);
                numberPressed++;
            }
            else
            {
                // Second press: the opposite corner is stored before ZoomToWindow runs, and the
                // step counter is reset afterwards.
                bDraw = false;
                m_KCanvas.LastWorldPoint = m_KCanvas.GetMapPoint(wn);
                lastMover = null;
                m_KCanvas.ZoomToWindow();
                m_KCanvas.Disable(DrawingState.DrawSelectObjectOnly);
                m_KCanvas.Disable(DrawingState.RubberbandRect);
                m_KCanvas.IsMatrixDirty = true;
                // Repaints explicitly only when neither an animation nor realtime updating will
                // repaint.
                if (!m_KCanvas.IsAnimating() && !m_KCanvas.RealtimeUpdate)
                {
                    m_KCanvas.Refresh();
                }
                numberPressed = 0;

                base.InitializeDrawing(m_KCanvas);
            }
        }

        //마우스 버튼에서 손을 떼면 호출됨.
        public override void OnMouseUp(sdDrawArea kc, sdMouseEventArgs wn)
        {

        }

        //마우스가 움직일때 호출됨.
        public override void OnMouseMove(sdDrawArea kc, sdMouseEventArgs wn)
        {
            // Cleared on every move, so DrawAfter draws nothing unless this move sets it again.
            bDraw = false;

            if (numberPressed == 1)
            {
                if (kc.RealtimeUpdate)
                {
                    bDraw = true;


                    Point2D pp = new Point2D(wn.X, wn.Y);
                    pLastMouse = pp;
                    // When the area does not refresh by itself, an explicit Refresh repaints with
                    // the new pLastMouse.
                    if (!kc.AutoRefresh())
                    {
                        kc.Refresh();
                    }
                }
                else
                {
                    // Rubber-band drawing on the front buffer is enabled only for these draws and
                    // switched back to the back buffer afterwards.
                    kc.Renderer.EnableRubberBand();
                    kc.Renderer.DrawFrontBuffer();

                    Point2D p = new Point2D(wn.X, wn.Y);
                    if (lastMover == null)
                    {
                        lastMover = new RubberRecord(kc.LastViewPoint, kc.GetMapPoint(wn));
                    }
                    else
                    {
                        // Draws the previously recorded rectangle once more, then records the
                        // current corners for the next move.
                        kc.DrawRubberBands(kc.GetWindowPoint(lastMover.down3D).To2D, kc.GetWindowPoint(lastMover.last3D).To2D);
                        lastMover = new RubberRecord(kc.LastViewPoint, kc.GetMapPoint(wn));
                    }

                    kc.DrawRubberBands(kc.DocInter.c_down2d, p);
                    kc.LastWorldPoint = kc.GetMapPoint(wn);
                    kc.Renderer.DisableRubberBand();
                    kc.Renderer.DrawBackBuffer();
                }
            }
        }

        //키보드 누르면 호출됨.
        public override void KeyDown(sdDrawArea kc, sdKeyEventArgs ke)
        {
            if (ke.KeyValue == (int)System.Windows.Forms.Keys.Escape)
            {
                // Escape abandons a half-made window by resetting drawing and the step counter.
                InitializeDrawing(kc);

                numberPressed = 0;
            }
        }

        public override void InitialAction(sdInterpreter cui)
        {
            cui.UpdateCommandText("\t화면 교차경계창: 첫 코너 Specify opposite corner:");
        }

        public override void InputText(string s, sdInterpreter cui)
        {
            sdDrawArea kc = cui.doc;
            Point3D gp = new Point3D(0, 0, 0);

            // A parsed point advances the step; typed input converts it to window and map
            // coordinates, like a click.
            if (GetPoint(ref gp, s) == true)
            {
                numberPressed++;

                Point3D wp = kc.GetWindowPoint(gp);
                Point2D pp = new Point2D(wp.x, wp.y);
                if (numberPressed == 1)
                {
                    kc.Enable(DrawingState.RubberbandRect);
                    kc.LastViewPoint = kc.GetMapPoint(pp);
                    kc.LastWorldPoint = kc.GetMapPoint(pp);
                    kc.Inter.UpdateCommandText("\t화면 교차경계창: 반대 코너 지정:");
                }
                else if (numberPressed == 2)
                {
                    kc.LastWorldPoint = kc.GetMapPoint(pp);
                    lastMover = null;
                    kc.ZoomToWindow();
                    kc.Disable(DrawingState.DrawSelectObjectOnly);
                    kc.Disable(DrawingState.RubberbandRect);
                    kc.IsMatrixDirty = true;
                    kc.Refresh();
                    numberPressed = 0;

                    base.InitializeDrawing(kc);
                }
            }
            else
            {
                // Unparsable text only re-shows the prompt for the current step.
                if (numberPressed == 1)
                {
                    kc.Inter.UpdateCommandText("\t화면 교차경계창: 반대 코너 지정:");
                }
                else if (numberPressed == 0)
                {
                    kc.Inter.UpdateCommandText("\t화면 교차경계창: 첫 코너 Specify opposite corner:");
                }
            }
        }
    }
}
