/*
 * Draws a rubber-band marker that follows the mouse or a given 3D point across every viewport of
 * one draw area. Two paths exist. When sdDrawArea.XORMode is off, a move stores the point and asks
 * the draw area for a quick refresh, drawing into the active view only if that refresh returns
 * false. When it is on, the marker is drawn again at its last position to take it off, then drawn
 * at the new one, all between EnableRubberBand/DrawFrontBuffer and
 * DisableRubberBand/DrawBackBuffer. IsXorShown, LastPoint3D and LastPoint2D are shared by all
 * methods and must match what is on screen, and drawing reads XorObjects[0], so SetXorObjects must
 * supply at least one object first.
 */
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using norvoTia.sdGeometry;
using norvoTia.External.Rendering;
using norvoTia.Main;
namespace NorvoTia.RubberBand
{
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    internal class RubberBandTool
    {
        internal System.Collections.Generic.List<XorObj> XorObjects; //type of wicket
        /// <summary>
        /// True while a marker is on screen at the last points; it decides whether the next
        /// XOR-mode draw first goes over the old spot.
        /// </summary>
        internal bool IsXorShown; // if the wicket is displaying
        internal static int UsageCount;
        norvoTia.Main.sdDrawArea drawArea;
        internal Point3D LastPoint3D; //3D position of displayed wicket
        /// <summary>
        /// Kept alongside LastPoint3D because in perspective views the old marker is drawn over
        /// from this screen point rather than from the 3D point.
        /// </summary>
        internal Point2D LastPoint2D; // screen position of displayed wicket
        /// <summary>
        /// Starts true. Outside XOR mode each DrawXorAt call clears it, and OnMouseMove and MoveTo
        /// then return at once until something sets it true again.
        /// </summary>
        public bool NeedsRedraw; // draw trigger


        [MethodImpl(MethodImplOptions.NoInlining)]
        public Point3D GetLastPoint3D()
        {
            return LastPoint3D;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static RubberBandTool()
        {
            LicenseManager.Validate(typeof(RubberBandTool));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal RubberBandTool(sdDrawArea a)
        {

            XorObjects = new System.Collections.Generic.List<XorObj>();
            LastPoint3D = new Point3D(0.0, 0.0, 0.0);
            LastPoint2D = new Point2D(0.0, 0.0);
            NeedsRedraw = true;
            drawArea = a;

            Initialize();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void SetXorObjects(System.Collections.Generic.List<XorObj> a)
        {
            // Resets the flag without drawing, so the next move draws fresh at the new point
            // instead of first going over the old position.
            IsXorShown = false;
            XorObjects.Clear();
            // AddRange copies the references, so later changes to the caller's list do not affect
            // this one.
            XorObjects.AddRange(a);
        }

        // Erase the wicket types from the wicket collection
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ClearXorObjects()
        {
            IsXorShown = false;
            XorObjects.Clear();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Initialize()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void AttachRenderer(IRenderer a)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ResetDrawState()
        {
            IsXorShown = false;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void Finish()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DrawXorAt3D(Point3D a)
        {
            // Recomputes each viewport's pixel rectangle from its fractional xr, yr, wr and hr
            // before drawing. For example, xr 0.25 and wr 0.5 with ScaleX 800 give OriginX 200 and
            // Width 400. Likewise, yr 0 and hr 1 with ClientHeight 600 give OriginY 0 and Height
            // 600, and the int casts drop any fraction.
            for (int i = 0; i < drawArea.Viewports.Count; i++)
            {
                var vp = drawArea.Viewports[i];
                vp.OriginX = (int)(vp.xr * drawArea.ScaleX);
                vp.OriginY = (int)(vp.yr * drawArea.ClientHeight);
                vp.Width = (int)(vp.wr * drawArea.ScaleX);
                vp.Height = (int)(vp.hr * drawArea.ClientHeight);
                drawArea.Renderer.DrawXorObj(vp, a, XorObjects[0]);
            }
            // Outside XOR mode one draw is enough until NeedsRedraw is set again; in XOR mode the
            // flag stays true, so every move draws.
            if (!sdDrawArea.XORMode)
                NeedsRedraw = false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DrawXorAt2D(Point2D a)
        {
            for (int i = 0; i < drawArea.Viewports.Count; i++)
            {
                var vp = drawArea.Viewports[i];
                vp.OriginX = (int)(vp.xr * drawArea.ScaleX);
                vp.OriginY = (int)(vp.yr * drawArea.ClientHeight);
                vp.Width = (int)(vp.wr * drawArea.ScaleX);
                vp.Height = (int)(vp.hr * drawArea.ClientHeight);
                drawArea.Renderer.DrawXorObj(vp, a.To3D, XorObjects[0]);
            }
            if (!sdDrawArea.XORMode)
                NeedsRedraw = false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void PlaceAtMouse(sdMouseEventArgs a)
        {
            // Unlike OnMouseMove, this path clears the stencil and ends with UpdateScene rather
            // than switching to the front buffer.
            drawArea.Renderer.EnableRubberBand();
            drawArea.Renderer.ClearStencil();
            // Draws at the old point first so that the previous marker is taken off before the new
            // one appears.
            if (IsXorShown)
                DrawXorAt3D(LastPoint3D);
            var point = drawArea.GetMapPoint(new Point2D(a.X, a.Y));
            DrawXorAt3D(point);
            IsXorShown = true;
            LastPoint3D = point;
            LastPoint2D = new Point2D(a.X, a.Y);
            drawArea.Renderer.DisableRubberBand();
            drawArea.UpdateScene();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateLastPoint(sdMouseEventArgs a)
        {
            // The points are recorded without drawing only outside XOR mode. In XOR mode they must
            // keep matching the drawn marker, so they are left alone.
            if (!sdDrawArea.XORMode)
            {
                Point3D des = drawArea.GetMapPoint(new Point2D(a.X, a.Y));
                LastPoint3D = des;
                LastPoint2D = new Point2D(a.X, a.Y);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RefreshXor()
        {
            // Takes the marker off by drawing it again at its last position and then marks it as
            // not shown. The 2D point is used for perspective views. Nothing happens when no
            // marker is shown.
            if (IsXorShown)
            {
                drawArea.Renderer.EnableRubberBand();
                drawArea.Renderer.DrawFrontBuffer();
                if (drawArea.ActiveView.Projection == ProjType.Perspective)
                    DrawXorAt2D(LastPoint2D);
                else
                    DrawXorAt3D(LastPoint3D);
                IsXorShown = false;
                drawArea.Renderer.DisableRubberBand();
                drawArea.Renderer.DrawBackBuffer();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ShowXor()
        {
            // Returns early so the marker is not drawn a second time, which would take it off
            // again.
            if (IsXorShown)
            {
                return;
            }

            drawArea.Renderer.EnableRubberBand();
            drawArea.Renderer.DrawFrontBuffer();

            DrawXorAt3D(LastPoint3D);
            IsXorShown = true;
            drawArea.Renderer.DisableRubberBand();
            drawArea.Renderer.DrawBackBuffer();
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnMouseMove(sdMouseEventArgs a)
        {
            if (a == null)
                return;
            if (!sdDrawArea.XORMode)
            {
                if (!NeedsRedraw)
                {
                    return;
                }

                // Only LastPoint3D is updated on this path; LastPoint2D keeps its earlier value.
                Point3D point = drawArea.GetMapPoint(new Point2D(a.X, a.Y));
                LastPoint3D = point;
                // When RefreshQuick returns false, the marker is drawn straight into the active
                // view; otherwise nothing is drawn here.
                bool retval = drawArea.RefreshQuick();
                if (!retval)
                    drawArea.Renderer.DrawXorObj(drawArea.ActiveView, point, XorObjects[0]);
                drawArea.UpdateScene();
            }
            else
            {
                if (!NeedsRedraw)
                {
                    return;
                }

                drawArea.Renderer.Flush();
                drawArea.Renderer.EnableRubberBand();
                drawArea.Renderer.DrawFrontBuffer();

                // Takes off the old marker where it was drawn, using the screen point in
                // perspective views and the 3D point otherwise.
                if (IsXorShown)
                    if (drawArea.ActiveView.Projection == ProjType.Perspective)
                        DrawXorAt2D(LastPoint2D);
                    else
                        DrawXorAt3D(LastPoint3D);

                Point3D point = drawArea.GetMapPoint(new Point2D(a.X, a.Y));

                // The new marker is always drawn from the mapped 3D point. Both last points are
                // stored so the next move can take it off.
                DrawXorAt3D(point);
                IsXorShown = true;
                LastPoint3D = point;
                LastPoint2D = new Point2D(a.X, a.Y);

                drawArea.Renderer.DisableRubberBand();
                drawArea.Renderer.DrawBackBuffer();
            }
        }

        // Display the wickets at (x,y,z)
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void MoveTo(Point3D a)
        {
            if (!sdDrawArea.XORMode)
            {
                if (!NeedsRedraw)
                {
                    return;
                }
                Point3D point = a;
                LastPoint3D = point;
                bool retval = drawArea.RefreshQuick();
                if (!retval)
                    drawArea.Renderer.DrawXorObj(drawArea.ActiveView, point, XorObjects[0]);
                drawArea.UpdateScene();
            }
            else
            {
                if (!NeedsRedraw)
                {
                    return;
                }
                drawArea.Renderer.Flush();
                drawArea.Renderer.EnableRubberBand();
                drawArea.Renderer.DrawFrontBuffer();
                if (IsXorShown)
                    if (drawArea.ActiveView.Projection == ProjType.Perspective)
                        DrawXorAt2D(LastPoint2D);
                    else
                        DrawXorAt3D(LastPoint3D);
                Point3D point = a;
                // In perspective views the point is converted to window coordinates with
                // GetWindowPointEx and drawn as a 2D point. Otherwise it is drawn in 3D and
                // GetWindowPoint supplies the screen point. Either way LastPoint2D is ready for a
                // later perspective erase.
                if (drawArea.ActiveView.Projection == ProjType.Perspective)
                {
                    Point3D xyz = drawArea.Renderer.GetWindowPointEx(point, drawArea.ActiveView);
                    DrawXorAt2D(new Point2D(xyz.x, xyz.y));
                    LastPoint2D = new Point2D(xyz.x, xyz.y);
                }
                else
                {
                    DrawXorAt3D(point);
                    Point3D XorPos = drawArea.GetWindowPoint(a);
                    LastPoint2D = new Point2D(XorPos.X, XorPos.Y);
                }

                IsXorShown = true;
                LastPoint3D = point;
                drawArea.Renderer.DisableRubberBand();
                drawArea.Renderer.DrawBackBuffer();
            }
        }
    }
}
