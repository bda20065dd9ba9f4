/*
 * Snaps the segment from a stored first point to the cursor onto multiples of a step angle and
 * draws guide lines for it in every viewport of the draw area. In XOR mode, MouseMove erases the
 * last guide by drawing it again, runs TrySnapToAngle, then draws the new guide and records that
 * one is on screen. MouseMoveCursor does the same snapping in the other mode without drawing.
 * Changing the first point or the selection calls EraseGuide first, so no stale guide is left on
 * screen.
 */
using System;
using System.Collections.Generic;

using System.Drawing;
using norvoTia.sdGeometry;
using norvoTia.External.Rendering;
using norvoTia.Objects;
using norvoTia.View;
using norvoTia.Main;


namespace norvoTia.Utility
{
    [Serializable(),System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter)),System.ComponentModel.LicenseProvider(typeof(global::Licensing3.LicenseKeyProvider))]
    public class sdPolar
    {

        internal static int SharedCounter;
        norvoTia.Main.sdDrawArea drawarea;
        Color PolarPenColor;
        Color PolarDashPenColor;
        float[] polarColor = new float[4];
        float[] dashColor = new float[4];
        internal norvoTia.sdGeometry.Point3D firstPointStored;
        internal List<norvoTia.Objects.sdBase> polarObjects;
        /// <summary>
        /// True only while a guide drawn by MouseMove is on screen. EraseGuide and the next
        /// MouseMove use it to redraw that guide once, which removes it.
        /// </summary>
        internal bool rubberBandActive;
        public bool PolarStatus;

        /// <summary>
        /// 두번째 클릭 지점
        /// </summary>
        internal Point3D ptLast;

        /// <summary>
        /// Holds screen coordinates (e.X, e.Y), not model coordinates. It is the second argument
        /// that DrawPolarLines draws and later erases with.
        /// </summary>
        internal Point3D cursorPoint;
        internal Point3D snapPoint;
        internal bool enabledFlag;
        /// <summary>
        /// Step between tracked angles, in degrees, default 45. A set of 0 is ignored and a
        /// negative value is stored as its absolute value, so -30 becomes 30.
        /// </summary>
        public double PolarTrackAngle
        {
            get { return trackAngleStep; }
            set
            {
                if (value == 0) { return; }
                trackAngleStep = Math.Abs(value);
            }
        }


        /// <summary>
        /// Gives the length from the first point to the last snapped point, or -1 when the last
        /// move did not snap.
        /// </summary>
        internal double PolarDistance()
        {
            if (PolarStatus == true)
            {
                return ptLast.Distance(firstPointStored);
            }
            else
                return -1;

        }
        internal double trackAngleStep;

        public norvoTia.sdGeometry.Point3D FirstPoint { get { return firstPointStored; } set { EraseGuide(); firstPointStored = value;} }
        /// <summary>
        /// Erases the XOR guide still on screen, by drawing it once more, and drops the erase
        /// bookkeeping.
        /// </summary>
        private void EraseGuide()
        {
            if (rubberBandActive) { drawarea.Renderer.EnableRubberBand(); drawarea.Renderer.DrawFrontBuffer(); DrawPolarLines(ptLast, cursorPoint); drawarea.Renderer.DisableRubberBand(); drawarea.Renderer.DrawBackBuffer(); }
            rubberBandActive = false;
        }
        public norvoTia.sdGeometry.Point3D LastPoint { get { return ptLast; } }

        internal Point3D GetLastPoint() { return ptLast; }
        /// <summary>
        /// Disabling also clears PolarStatus, so PolarDistance returns -1 until a later move snaps
        /// again.
        /// </summary>
        public bool Enable { get { return enabledFlag; } set { enabledFlag = value; if (enabledFlag == false) { PolarStatus = false; } } }


        internal sdPolar(norvoTia.Main.sdDrawArea d)
        {


            // All points start at the origin. The label starts empty and is reused by
            // DrawAngleLabel.
            ptLast = new Point3D(0, 0, 0);
            polarObjects = new List<sdBase>();
            firstPointStored = new Point3D(0, 0, 0);
            cursorPoint = new Point3D(0, 0, 0);
            snapPoint = new Point3D(0, 0, 0);
            trackAngleStep = 45;
            drawPolar = true;
            drawarea = d;
            angleLabel = d.CreateBitmapText("",new Point3D(0,0,0));
        }
        internal void SetSelection(List<sdBase> all)
        {
            // A new selection erases any guide still on screen.
            EraseGuide();
            polarObjects.Clear();
            polarObjects.AddRange(all);
        }
        internal void ClearSelection()
        {

            EraseGuide();
            polarObjects.Clear();

        }
        public void Draw(norvoTia.External.Rendering.IRenderer render, Point3D pt, Point3D textPos)
        {
            render.DisableLight();
            render.Set2DColor(new float[3] { 1, 1, 1 });
            norvoTia.sdGeometry.Point3DList points = new norvoTia.sdGeometry.Point3DList();
            // The guide runs from the first point through pt and is drawn from parameter 0 to
            // parameter 1000 of that line. It uses a line stipple that is turned off again at the
            // end.
            norvoTia.sdGeometry.Line3D LineP1P2 = new norvoTia.sdGeometry.Line3D(this.firstPointStored, pt);
            points.Add(LineP1P2.GetPoint(0));
            points.Add(LineP1P2.GetPoint(1000));
            Int16 pattern = 0x3333;

            int factor = 1;
            this.drawarea.Renderer.EnableLineStipple();
            this.drawarea.Renderer.SetLineStipple(factor, pattern);
            render.DrawLine(points, false);


            render.SelectPen(Color.White, 1);
            // The tooltip anchor moves 40 screen units in y before being converted to world
            // coordinates. It shows the unsnapped measuredAngle with up to three decimals.
            textPos.y = textPos.y + 40;
            textPos = render.GetWorldPoint(textPos);
            drawarea.RaisePolarToolTip(textPos, this.measuredAngle.ToString("##0.###"));
            this.drawarea.Renderer.DisableLineStipple();
        }
        internal void DrawAngleLabel(Point3D pt,norvoTia.External.Rendering.IRenderer render,string Length)
        {

            angleLabel.Text = Length;
            angleLabel.VertexList[0] = pt;
            // UpdateGeometry runs after the text and anchor change, so Corners match the new label
            // when the polygon is drawn.
            angleLabel.UpdateGeometry();
            angleLabel.DrawText(render);

            render.DrawTranparentPolygon(angleLabel.Corners, 4);
            
        }
        internal void drawPerpendication()
        {
            rubberBandActive = false;
        }
        internal void Reserved()
        {
        }
        internal void DrawPolarLines(Point3D current, Point3D pt)
        {
            int i = 0;

            for (i = 0; i < drawarea.Viewports.Count; i++)
            {
                sdViewport d = drawarea.Viewports[i];
                // Each viewport's pixel rectangle is rebuilt from its fractions before drawing.
                // For example, wr 0.5 with ScaleX 800 gives Width 400.
                d.OriginX = (int)(d.xr * drawarea.ScaleX);
                d.OriginY = (int)(d.yr * drawarea.ClientHeight);
                d.Width = (int)(d.wr * drawarea.ScaleX);
                d.Height = (int)(d.hr * drawarea.ClientHeight);

                drawarea.Renderer.DrawPolar(d, current, pt);

            }
            // Clearing drawPolar makes a later non-XOR MouseMove return early.
            drawPolar = false;
        }
        internal void RedrawSnapLines()
        {
            DrawPolarLines(snapPoint, cursorPoint);

        }
        //   간단히 3개의 점을 받아 fangle을 측정한다 
        // false 일때 각도는 찾지 못함 , true 일때 클리핑을 한다 ==>각도를 찾음.
        internal bool TrySnapToAngle(ref Point3D clippedPt, Point3D start, Point3D current)
        {
            // Moves a copy of current onto the nearest step direction from start, keeping its
            // distance, when the angle is close enough. It returns false, leaving clippedPt
            // unchanged, otherwise.
            if (this.PolarTrackAngle == 0) { return false; }
            Point3D move = current - start;

            double distance = 0;
            double fAngle = sdMath.FindAngle(move);
            bool isFind = false;
            // The tolerance is 5 degrees on either side of each step, or half the step when
            // IntersectOrt is set. The bounds are strict, so with step 45 an angle of exactly 50
            // does not snap.
            double fViewAngle = 5;
            if (IntersectOrt == true)
                fViewAngle = this.PolarTrackAngle / 2.0;
            // measuredAngle keeps the raw angle before snapping, and Draw displays that value.
            measuredAngle = fAngle;
            double dIter = 0;

            // Candidates run 0, step, 2·step, and so on up to 360. With step 45, an angle of 47
            // lies in (40, 50) and snaps to 45, and 358 snaps to 360.
            while (dIter <= 360)
            {
                if (fAngle > (dIter - fViewAngle) && fAngle < (dIter + fViewAngle))
                {
                    isFind = true;
                    fAngle = dIter;
                    break;
                }

                dIter = dIter + this.PolarTrackAngle;
            }
            if (isFind == true)
            {


                distance = start.Distance(current);
                // The result keeps the original length. For example, start at the origin and
                // current at (10, 0.5) snaps to 0 degrees, giving about (10.012, 0, 0); the z of
                // start is then added.
                double x = distance * Math.Cos(sdMath.Toradian(fAngle));
                double y = distance * Math.Sin(sdMath.Toradian(fAngle));
                clippedPt = new Point3D(x, y, 0);
                clippedPt = clippedPt + start;

            }

            return isFind;

        }

        internal double measuredAngle;
        /// <summary>
        /// 폴라 라인 체크 부분.
        /// 라인 폴라 trakcer
        /// </summary>
        /// <param name="e"></param>
        public void MouseMove(norvoTia.External.Rendering.sdMouseEventArgs e)
        {
            if (drawarea.EnablePolar == false)
            { return; }
            if (this.Enable == false) { return; }
            if (norvoTia.Main.sdDrawArea.XORMode == false)
            {
                if (drawPolar != true ||
                    PolarStatus != true)
                {
                    return;
                }
            }
            else
            {

                // All work happens in XOR mode: drawing goes to the front buffer in rubber-band
                // mode, and both exits below restore the back buffer.
                Point3D current = drawarea.GetMapPoint(new sdGeometry.Point2D(e.X, e.Y));
                drawarea.Renderer.EnableRubberBand();
                drawarea.Renderer.DrawFrontBuffer();

                if (rubberBandActive == true)
                {//필요없는 라인은 지운다 
                    // Redrawing the previous guide with the same two points removes it. This must
                    // happen before cursorPoint is replaced below.
                    DrawPolarLines(ptLast, cursorPoint);
                    rubberBandActive = false;
                }

                cursorPoint = new Point3D(e.X, e.Y, 0);
                PolarStatus = this.TrySnapToAngle(ref current, firstPointStored, current);
                snapPoint = current;
                // When there is no snap, nothing is drawn and rubberBandActive stays false, so the
                // next move has nothing to erase.
                if (!PolarStatus)
                {
                    ptLast = current;
                    cursorPoint = new Point3D(e.X, e.Y, 0);


                    drawarea.Renderer.DisableRubberBand();
                    drawarea.Renderer.DrawBackBuffer();
                    return;
                }

                DrawPolarLines(current, cursorPoint);
                rubberBandActive = true;
                drawarea.Renderer.DisableRubberBand();
                drawarea.Renderer.DrawBackBuffer();
                // ptLast is set to the same point just drawn, so EraseGuide and the next move
                // redraw exactly this guide.
                ptLast = current;
            }
        }
        public void MouseMoveCursor(norvoTia.External.Rendering.sdMouseEventArgs e)
        {

            if (drawarea.EnablePolar == false)
            { return; }
            if (this.Enable == false) { return; }

            if (norvoTia.Main.sdDrawArea.XORMode == false)
            {
                // Snap-only counterpart of MouseMove for the non-XOR mode. It updates PolarStatus,
                // snapPoint and ptLast without drawing.
                Point3D current = drawarea.GetMapPoint(new sdGeometry.Point2D(e.X, e.Y));


                cursorPoint = new Point3D(e.X, e.Y, 0);
                PolarStatus = this.TrySnapToAngle(ref current, firstPointStored, current);
                snapPoint = current;
                if (!PolarStatus)
                {
                    ptLast = current;
                    cursorPoint = new Point3D(e.X, e.Y, 0);


                    return;
                }
                ptLast = current;
            }

        }
        bool IntersectOrt;
        public bool drawPolar;
        internal norvoTia.Objects.sdBitmapText angleLabel;
        static sdPolar()
        {
            // Runs once before first use of the type; LicenseManager.Validate throws if no valid
            // license is granted.
            global::System.ComponentModel.LicenseManager.Validate(typeof(sdPolar));
        }


    }

}
