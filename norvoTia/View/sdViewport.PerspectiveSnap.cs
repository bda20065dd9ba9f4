/*
 * Keeps track of which part of a perspective view is visible, and finds snap points for the
 * cursor. ResetPerspective sets m_rcFull to the square near-plane extent, and m_rcCurrent is the
 * part of it now on screen. ZoomAtPoint and Pan describe their change as a pixel rectangle, which
 * MapCurrentRect turns into a new m_rcCurrent; the three matrix builders turn such a window into a
 * scale-and-translate matrix fitted to the viewport's aspect ratio. Snapping either projects
 * vertices into a per-pixel buffer searched outward from the cursor, or compares every candidate
 * point of an object list by window distance. Both ways report through DrawArea.Osnap's Type and
 * WorldPoint.
 */
using System;

namespace norvoTia.View
{
    public partial class sdViewport : norvoTia.External.Rendering.IViewPort
    {
        /// <summary>
        /// Zooms by one ScalingFactor step while keeping the world point under window point wp
        /// fixed on screen. A positive value shrinks a viewport-sized rectangle by an inset s,
        /// which zooms in; any other value, zero included, uses the zoom-out formula. The rectangle
        /// is centred on wp and mapped into m_rcCurrent. A final Pan then removes the drift between
        /// where q now projects and wp.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void ZoomAtPoint(int value ,norvoTia.sdGeometry.Point3D wp)
        {
            int s = 0;
            if (value > 0)
            {
                int s1 = (int)( ViewWidth2 - ViewWidth2 / ScalingFactor);
                int s2 = (int)(ViewHeight2 - ViewHeight2 / ScalingFactor);
                // The inset with the smaller magnitude is used for both axes so the rectangle
                // keeps the same margin on every side. For example, with ViewWidth2 = 800,
                // ViewHeight2 = 600 and ScalingFactor = 1.25, zooming in gives s1 = 160 and s2 =
                // 120, so s = 120.
                if(Math.Abs(s1)<Math.Abs(s2))
                {
                    s = s1;
                }
                else
                {
                    s = s2;
                }
            }
            else
            {
                // Zooming out makes the inset negative when ScalingFactor exceeds 1. With
                // ViewWidth2 = 800, ViewHeight2 = 600 and ScalingFactor = 1.25, s1 = -200 and s2 =
                // -150, so s = -150 and the rectangle grows by 150 pixels on each side.
                int s1 = (int)(ViewWidth2 - ViewWidth2 * ScalingFactor);
                int s2 = (int)(ViewHeight2 - ViewHeight2 * ScalingFactor);
                if (Math.Abs(s1) < Math.Abs(s2))
                {
                    s = s1;
                }
                else
                {
                    s = s2;
                }
            }

            // The matrix is refreshed before GetWorldPoint so that q is the world point under wp
            // in the view as it stands now.
            DrawArea.Renderer.UpdateCurrentViewMatrix(this);

            norvoTia.sdGeometry.Point3D q = DrawArea.GetWorldPoint(wp);

            // Y2 converts the viewport's bottom-based ViewOriginY into a top-based window row, so
            // the rectangle lines up with the window coordinates used by wp.
            var Y2=DrawArea.ClientHeight - (ViewOriginY + ViewHeight2);
            // With s = 120 this is the viewport shrunk by 120 pixels on every side, expressed in
            // window coordinates.
            var recta = new  norvoTia.Utility.sdRect(ViewOriginX + s, Y2+ s, ViewOriginX + ViewWidth2 - s, Y2 + ViewHeight2 -s);
            // Subtracting the origins again leaves the rectangle in viewport-local pixels: left =
            // top = s, right = ViewWidth2 - s, bottom = ViewHeight2 - s. ViewOriginX and Y2 cancel
            // out.
            var rcCentered = new CRectD();
            rcCentered.left = recta.left - ViewOriginX;
            rcCentered.right = recta.right - ViewOriginX;
            rcCentered.bottom = recta.bottom - Y2;
            rcCentered.top = recta.top - Y2;

           // Moving the rectangle so its centre lands on wp makes the zoom focus there rather than
           // on the viewport centre. With s = 120 the centre is (400, 300), so wp = (500, 350)
           // gives a shift of (100, 50).
           var shifting=new norvoTia.sdGeometry.Point2D(wp.x-rcCentered.Center.x, wp.y - rcCentered.Center.y);
           rcCentered.Move(shifting);

            var rcFull = new CRectD();
            rcFull.left = 0;
            rcFull.right = ViewWidth2;
            rcFull.top = 0 ;
            rcFull.bottom = ViewHeight2;
                    
            // rcFull is the whole viewport in the same local pixels. MapCurrentRect therefore
            // reads rcCentered as a sub-area of the screen and narrows or widens m_rcCurrent to
            // match.
            MapCurrentRect(rcFull, rcCentered);
            // The matrix must be refreshed again before GetWindowPoint; otherwise q would be
            // projected through the pre-zoom view and the correcting pan would not reflect the
            // zoom.
            DrawArea.Renderer.UpdateCurrentViewMatrix(this);

            norvoTia.sdGeometry.Point3D finalWindowP = DrawArea.GetWindowPoint(q);
            // Panning by the pixel gap between q's new screen position and wp puts q back under
            // wp.
            Pan(finalWindowP.x - wp.x, finalWindowP.y - wp.y);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void Zoom1()
        {
        }
        /// <summary>
        /// Shifts the visible window by X and Y pixels without changing its size. The viewport
        /// rectangle is offset by (X, Y) and reduced to local pixels: left = X, top = Y, right =
        /// ViewWidth2 + X, bottom = ViewHeight2 + Y. It is then mapped into m_rcCurrent. With a
        /// linear mapping, X = 80 on an 800-pixel viewport moves a 2-unit-wide current window by
        /// 0.2 units along x.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Pan(double X, double Y)
        {
            var Y2=DrawArea.ClientHeight - (ViewOriginY + ViewHeight2);
            var RectAngle = new norvoTia.Utility.sdRect(ViewOriginX + X, Y2 + Y, ViewOriginX + ViewWidth2 + X, Y2 + ViewHeight2 + Y);
            var rcCentered = new CRectD();         
            rcCentered.left = RectAngle.left - ViewOriginX;
            rcCentered.right = RectAngle.right - ViewOriginX;
            rcCentered.bottom = RectAngle.bottom - Y2;
            rcCentered.top = RectAngle.top - Y2;

            CRectD rcFull = new CRectD();
            rcFull.left = 0;
            rcFull.right = ViewWidth2;
            rcFull.top = 0;
            rcFull.bottom = ViewHeight2;
            MapCurrentRect(rcFull, rcCentered);
        }
        /// <summary>
        /// Stores the projection settings and rebuilds m_rcFull as a square whose half-size is
        /// zNear * tan(angle / 2), with angle in degrees. For angle = 90 and zNear = 1 the
        /// half-size is 1, so m_rcFull spans -1 to 1 on both axes. Copying it into m_rcCurrent
        /// discards any zoom or pan made so far.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void ResetPerspective(double angle, double zNear,double zFar)
        {
            double radangle = angle * Math.PI / 180;
            this.DefaultFovDegrees = angle;
            this.nearPlane = zNear;
            this.farPlane = zFar;
            
            m_rcFull.bottom = zNear * System.Math.Tan((double)(radangle * 0.5));
            m_rcFull.top = -m_rcFull.bottom;
            m_rcFull.left = m_rcFull.top;
            m_rcFull.right = m_rcFull.bottom;

            m_rcCurrent.Set(m_rcFull);
        }
        /// <summary>
        /// Stores the angle and the clip planes. temDist becomes zFar divided by the tangent of the
        /// full angle passed through Toradian, and zFar is also kept in SizeAllObject. Unlike
        /// ResetPerspective, this leaves m_rcFull and m_rcCurrent unchanged, so the visible window
        /// keeps its zoom and pan.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetPerspectiveZNearFar(double angle, double zNear,double zFar)
        {
            this.DefaultFovDegrees = angle;
            
            double h = zFar;
            double d = h / Math.Tan(norvoTia.sdGeometry.sdMath.Toradian(this.DefaultFovDegrees));
            temDist = d;
            SizeAllObject = zFar;

            this.nearPlane=zNear;
            this.farPlane = zFar;
        }
        /// <summary>
        /// Turns w2, a rectangle given in w1's coordinates, into the matching part of m_rcCurrent
        /// and stores it there. The mapper links m_rcCurrent as source to w1 as target, and the
        /// Unmap calls carry w2's corners back into source coordinates. With a linear mapping,
        /// m_rcCurrent spanning -1 to 1, w1 spanning 0 to 800 and w2 spanning 200 to 600 give a new
        /// x range of -0.5 to 0.5.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void MapCurrentRect(CRectD w1, CRectD w2)
        {
            Mapping.LinearMapper r = new Mapping.LinearMapper();
            r.SetSourceRect(m_rcCurrent.left, m_rcCurrent.top, m_rcCurrent.right, m_rcCurrent.bottom);
            
            r.SetTargetRect(w1.left, w1.top, w1.right, w1.bottom);
            var X1 = r.UnmapX(w2.left);
            var Y1 = r.UnmapY(w2.top);
            var X2 = r.UnmapX(w2.right);
            var Y2 = r.UnmapY(w2.bottom);
            
            // Min and Max keep left <= right and top <= bottom even when the mapping reverses an
            // axis or w2 arrives with swapped edges.
            m_rcCurrent.left = Math.Min(X1,X2);
            m_rcCurrent.top = Math.Min(Y1,Y2);

            m_rcCurrent.right = Math.Max(X1,X2);
            m_rcCurrent.bottom = Math.Max(Y1,Y2);
        }
        /// <summary>
        /// Computes the same matrix as SetPerspective, but for rect in place of m_rcCurrent, and
        /// changes no field.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal double[] BuildViewMatrixForRect(CRectD rect)
        {
            int[] vpO = new int[4];
            DrawArea.Renderer.GetViewport(vpO);

            // sx is the width-to-height ratio taken from entries 2 and 3 of the viewport array,
            // which later code uses as width and height.
            double sx = vpO[2] / (double)vpO[3];
            double hx = 1.0;
            double hy = 1.0;
            double tx = 0;
            double ty = 0;
            double[] s = new double[] {
                                        1,0,0,0,
                                        0,1,0,0,
                                        0,0,1,0,
                                        0,0,0,1};

            double rw = m_rcFull.Width();
            double x1 = rw * 0.5;

            double zoomx = rw / rect.Width();
            double zoomy = rw / rect.Height();

            if (zoomx * sx > zoomy)
                hx = zoomy / sx;
            else
                hx = zoomx;

            hy = hx * sx;

            double w2 = (rect.right + rect.left) * 0.5;
            double h2 = (rect.bottom + rect.top) * 0.5;

            double vw = vpO[2];
            double vh = vpO[3];

            double vx = (w2 + x1) * vw / rw + vpO[0];
            double vy = (h2 + x1) * vh / rw + vpO[1];

            double zx = (double)vw / hx;
            double zy = (double)vh / hy;

            tx = (vw + 2 * (vpO[0] - vx)) / zx;
            ty = (vh + 2 * (vpO[1] - vy)) / zy;

            s[0] = hx; s[12] = tx;
            s[5] = hy; s[13] = ty;

            return s;
        }
        /// <summary>
        /// Builds the 4x4 matrix that shows m_rcCurrent across the renderer's viewport, from the
        /// current viewport size and the two view rectangles.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public double[] SetPerspective()
        {
            int[] vpO = new int[4];
            DrawArea.Renderer.GetViewport(vpO);

            double sx = vpO[2] / (double)vpO[3];
            double hx = 1.0;
            double hy = 1.0;
            double tx = 0;
            double ty = 0;
            double[] s = new double[] {
                                        1,0,0,0,
                                        0,1,0,0,
                                        0,0,1,0,
                                        0,0,0,1};

            double rw = m_rcFull.Width();
            double x1 = rw * 0.5;

            // Each zoom says how many times smaller the current window is than the full one on
            // that axis. Both divide the full width, which works because ResetPerspective builds
            // m_rcFull square.
            double zoomx = rw / m_rcCurrent.Width();
            double zoomy = rw / m_rcCurrent.Height();

            // The smaller effective zoom is chosen so the whole current window stays visible, and
            // hy = hx * sx keeps the two scales in the viewport's aspect ratio. For an 800 x 600
            // viewport, sx = 1.333. If m_rcCurrent equals a 2 x 2 m_rcFull, both zooms are 1;
            // since 1.333 > 1, hx = 0.75 and hy = 1.
            if (zoomx * sx > zoomy)
                hx = zoomy / sx;
            else
                hx = zoomx;

            hy = hx * sx;

            double w2 = (m_rcCurrent.right + m_rcCurrent.left) * 0.5;
            double h2 = (m_rcCurrent.bottom + m_rcCurrent.top) * 0.5;

            double vw = vpO[2];
            double vh = vpO[3];

            double vx = (w2 + x1) * vw / rw + vpO[0];
            double vy = (h2 + x1) * vh / rw + vpO[1];

            double zx = (double)vw / hx;
            double zy = (double)vh / hy;

            // The viewport offset vpO[0] cancels out, so tx reduces to -2 * hx * w2 / rw, the
            // scaled shift that brings the window's centre to the middle. For w2 = 0.5, rw = 2 and
            // hx = 1, tx = -0.5. A centred window gives zero translation.
            tx = (vw + 2*(vpO[0] - vx)) / zx;
            ty = (vh + 2*(vpO[1] - vy)) / zy;

            // In a column-major 4x4 layout, indices 0 and 5 hold the x and y scales and 12 and 13
            // the x and y translation. The z and w parts stay identity.
            s[0] = hx; s[12] = tx;
            s[5] = hy; s[13] = ty;

            return s;
        }
        /// <summary>
        /// Returns the same matrix as SetPerspective for the present m_rcCurrent and viewport.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal double[] BuildMatrixAtOffset(double tx, double ty)
        {
            int[] vpO = new int[4];
            DrawArea.Renderer.GetViewport(vpO);

            double sx = vpO[2] / (double)vpO[3];
            double hx = 1.0;
            double hy = 1.0;

            double[] s = new double[] {
                                        1,0,0,0,
                                        0,1,0,0,
                                        0,0,1,0,
                                        0,0,0,1};
            

            double rw = m_rcFull.Width();
            double x1 = rw * 0.5;

            double zoomx = rw / m_rcCurrent.Width();
            double zoomy = rw / m_rcCurrent.Height();

            if (zoomx * sx > zoomy)
                hx = zoomy / sx;
            else
                hx = zoomx;

            hy = hx * sx;

            double w2 = (m_rcCurrent.right + m_rcCurrent.left) * 0.5;
            double h2 = (m_rcCurrent.bottom + m_rcCurrent.top) * 0.5;

            double vw = vpO[2];
            double vh = vpO[3];

            double vx = (w2 + x1) * vw / rw + vpO[0];
            double vy = (h2 + x1) * vh / rw + vpO[1];

            double zx = (double)vw / hx; 
            double zy = (double)vh / hy;

            tx = (vw + 2 * (vpO[0] - vx)) / zx;
            ty = (vh + 2 * (vpO[1] - vy)) / zy;

            s[0] = hx; s[12] = tx;
            s[5] = hy; s[13] = ty;

            return s;
        }
        /// <summary>
        /// Rebuilds the per-pixel snap buffer from every vertex of DrawArea.Objects2, but only when
        /// object snap is on and isLinked is set. Clearing isLinked makes later calls return at
        /// once until it is set again, so FindSnapPoint searches the same buffer across repeated
        /// calls.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void RebuildSnapBuffer()
        {
            if(DrawArea.ObjectSnap==false || isLinked==false){return;}
            isLinked=false;

            int w= ViewWidth2, h= ViewHeight2;
            int viewX = ViewOriginX, viewY = ViewOriginY;
   
            int off_y = 0;

            // Rows are shifted only when the viewport starts at Y 0 and is shorter than the client
            // area. For ClientHeight = 700 and h = 600 the shift is 100 rows, which lines the
            // buffer up with top-based window rows.
            if (viewY != 0 || h == DrawArea.ClientHeight) 
                off_y = 0;
            else if (viewY!=h)
                off_y = DrawArea.ClientHeight - h;
            
            // The buffers hold one cell per viewport pixel, row by row, so pixel (x, y) lives at x
            // + w * y. With w = 800, pixel (10, 5) is cell 4010.
            int sz=h*w;

            PixelVertices = new norvoTia.sdGeometry.Point3D[sz];
            PixelDepths=new double[sz];  


            // -9999 marks a cell with no vertex yet; every lookup tests for that exact value.
            for (var z = 0 ;z< sz;  z++)
            {
                PixelDepths[z] = -9999;
            }

            var maxY  = h - 1; var minY = 0; 
            var maxX = w - 1; var minX = 0;
             
            for (var s = 0; s < DrawArea.Objects2.Count; s++)
            {
                var o = DrawArea.Objects2[s];
                var len = o.VertexList.Count;

                for (var i = 0; i < len; i++)
                {
                    var v = DrawArea.Renderer.GetWindowPointEx(o.VertexList[i]);
                    v.X-= viewX;
                    v.Y-= off_y;
                    // The index is computed before the bounds test but used only after it. The
                    // truncating casts put an X of 10.7 in column 10.
                    int mn = (int)v.X + w*(int)v.Y;

                    // Vertices on the outermost pixel ring or outside the viewport are skipped,
                    // which also keeps mn inside the arrays.
                    if(v.X<=minX || v.X>=maxX||v.Y>=maxY || v.Y<=minY ){  continue; }

                    // The first vertex to reach a cell is stored, and a later one replaces it only
                    // if its window Z is strictly smaller, so on equal depth the earlier vertex
                    // stays. A copy of the world vertex is kept, not the projected point.
                    if (PixelDepths[mn] == -9999)
                    {
                        PixelDepths[mn] = v.Z;

                        PixelVertices[mn] = new norvoTia.sdGeometry.Point3D(o.VertexList[i]);
                    }
                    else if (v.Z < PixelDepths[mn])
                    {
                        PixelDepths[mn] = v.Z;

                        PixelVertices[mn] = new norvoTia.sdGeometry.Point3D(o.VertexList[i]);
                    }

                }
            }
        }
        /// <summary>
        /// Builds the buffer the same way as RebuildSnapBuffer, but from the given list and without
        /// requiring isLinked. It still clears isLinked, so a following FindSnapPoint keeps this
        /// buffer instead of rebuilding from Objects2.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void RebuildSnapBufferFrom(System.Collections.Generic.List<norvoTia.Objects.sdBase> objects)
        {
            if (DrawArea.ObjectSnap == false) { return; }
            isLinked = false;

            int w = ViewWidth2, h = ViewHeight2;
            int viewX = ViewOriginX, viewY = ViewOriginY;

            int off_y = 0;

            if (viewY != 0 || h == DrawArea.ClientHeight) 
                off_y = 0;
            else if (viewY != h)
                off_y = DrawArea.ClientHeight - h;

            int sz = h * w;

            PixelVertices = new norvoTia.sdGeometry.Point3D[sz];
            PixelDepths = new double[sz];

            for (var z = 0; z < sz; z++)
            {
                PixelDepths[z] = -9999;
            }

            var maxY = h - 1; var minY = 0;
            var maxX = w - 1; var minX = 0;

            for (var s = 0; s < objects.Count; s++)
            {
                var o = objects[s];
                var len = o.VertexList.Count;

                for (var i = 0; i < len; i++)
                {
                    var v = DrawArea.Renderer.GetWindowPointEx(o.VertexList[i]);
                    v.X -= viewX;
                    v.Y -= off_y;
                    int mn = (int)v.X + w * (int)v.Y;

                    if (v.X <= minX || v.X >= maxX || v.Y >= maxY || v.Y <= minY) { continue; }

                    if (PixelDepths[mn] == -9999)
                    {
                        PixelDepths[mn] = v.Z;

                        PixelVertices[mn] = new norvoTia.sdGeometry.Point3D(o.VertexList[i]);
                    }
                    else if (v.Z < PixelDepths[mn])
                    {
                        PixelDepths[mn] = v.Z;

                        PixelVertices[mn] = new norvoTia.sdGeometry.Point3D(o.VertexList[i]);
                    }

                }
            }
        }
        /// <summary>
        /// Adds one world point to an existing snap buffer, using the same projection, border and
        /// smaller-Z rules as the rebuilds; before the first rebuild it does nothing. The index
        /// uses the current ViewWidth2, so the viewport must still have the size the buffer was
        /// built for.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void UpdateSnapBuffer(norvoTia.sdGeometry.Point3D pc)
        {
            if (PixelVertices == null || PixelDepths == null) { return; }

            int w = ViewWidth2, h = ViewHeight2;
            int viewX = ViewOriginX, viewY = ViewOriginY;

            int off_y = 0;

            if (viewY != 0 || h == DrawArea.ClientHeight) 
                off_y = 0;
            else if (viewY != h)
                off_y = DrawArea.ClientHeight - h;

           

            var maxY = h - 1; var minY = 0;
            var maxX = w - 1; var minX = 0;

             
                var v = DrawArea.Renderer.GetWindowPointEx(pc);
                v.X -= viewX;
                v.Y -= off_y;
                int mn = (int)v.X + w * (int)v.Y;

                if (v.X <= minX || v.X >= maxX || v.Y >= maxY || v.Y <= minY) { return; }

                if (PixelDepths[mn] == -9999)
                {
                    PixelDepths[mn] = v.Z;

                    PixelVertices[mn] = new norvoTia.sdGeometry.Point3D(pc);
                }
                else if (v.Z < PixelDepths[mn])
                {
                    PixelDepths[mn] = v.Z;

                    PixelVertices[mn] = new norvoTia.sdGeometry.Point3D(pc);
                }
        }
        /// <summary>
        /// Searches square rings of growing radius a, from 0 up to limit - 1 pixels, around the
        /// cursor cell for a stored vertex. The first filled cell wins and is reported through
        /// Osnap as an end snap. If nothing is found, or snapping is off, Osnap.Type becomes none
        /// and the origin is returned, so callers should test Osnap.Type rather than the point. A
        /// limit of zero or less searches nothing.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal norvoTia.sdGeometry.Point3D FindSnapPoint(norvoTia.sdGeometry.Point2D arg,int limit)
        {
                   
                // This rebuilds from Objects2 only if isLinked is set; otherwise the buffer from
                // the last build is searched.
                RebuildSnapBuffer();

                if (DrawArea.ObjectSnap == false)
                {
                    DrawArea.Osnap.Type = norvoTia.External.Rendering.OSnapType.none;
                    return new  norvoTia.sdGeometry.Point3D(0, 0, 0);
                }

                if (PixelVertices == null)
                {
                    DrawArea.Osnap.Type = norvoTia.External.Rendering.OSnapType.none;
                    return new norvoTia.sdGeometry.Point3D(0, 0, 0); 
                }

                var w = ViewWidth2;
                var h = ViewHeight2;
                int viewX = ViewOriginX, viewY = ViewOriginY;
                int sz = h * w;

                int x = (int)arg.X;int y = (int)arg.Y;int offy = 0;
                // The y -= offy at the end of the else-if line sits outside the if/else and always
                // runs, but offy stays 0 unless that branch set it.
                if (viewY != 0 || h== DrawArea.ClientHeight) 
                    offy = 0;
                else if (viewY != h)
                    offy = DrawArea.ClientHeight - h;y -= offy;           

                 x-= viewX;       var maxY = h - 1; var minY = 0; 
                 var maxX = w - 1; var minX = 0; 

                // Within one ring the order is top row, bottom row, left column, then right
                // column, each scanned in increasing order, and ties at one radius follow that
                // order. At a = 0 all four checks look at the cursor cell itself. Rings rank cells
                // by the larger of the x and y offsets, so a diagonal hit at radius 3 beats a
                // straight one at 4.
                for (var a = 0; a < limit; a++)
                {
                    var y1 = y - a;    var y2 = y + a;
                    var x1 = x - a;     var x2 = x + a;
                
                    if (y1 > minY && y1 < maxY)//row ymin
                    {
                       
                        for (int xs = x1; xs <= x2; xs++)
                        {
                            var tmp = xs + w * y1;
                       
                            // Reaching the right border ends the row scan; cells on or left of the
                            // left border are skipped, but the scan carries on.
                            if (xs >= maxX) { break; }
                            else if (tmp < sz && tmp>=0 && xs > minX && tmp<PixelVertices.Length && PixelDepths[tmp] != -9999)
                            {                                                
                                var k = new norvoTia.sdGeometry.Point3D(PixelVertices[tmp]);                          
                                DrawArea.Osnap.WorldPoint = k;
                                DrawArea.Osnap.Type = norvoTia.External.Rendering.OSnapType.end;
                                return k;
                            }


                        }

                    }

                    if (y2 < maxY && y2 > minY)//row ymax
                    {
         
                        for (int xs = x1; xs <= x2; xs++)
                        {
                            var tmp = xs + w * y2;

                            if (xs >= maxX) { break; }
                            else if (tmp < sz && tmp >= 0 && xs > minX && tmp < PixelVertices.Length && PixelDepths[tmp] != -9999)
                            {
                                
                                var k = new norvoTia.sdGeometry.Point3D(PixelVertices[tmp]);
                                DrawArea.Osnap.WorldPoint = k;
                                DrawArea.Osnap.Type = norvoTia.External.Rendering.OSnapType.end;
                                return k;
                            }


                        }

                    }

                    if ( x1 > minX && x1 < maxX) //col xmin
                    {
                       
                        for (int ys = y1; ys <= y2; ys++)
                        {
                            var tmp = x1 + w * ys;
                         
                            if (ys >= maxY) { break; }
                            else if (tmp < sz && tmp >= 0 && ys > minY && tmp < PixelVertices.Length && PixelDepths[tmp] != -9999)
                            {
                                
                                var k = new norvoTia.sdGeometry.Point3D(PixelVertices[tmp]);
                                DrawArea.Osnap.WorldPoint = k;
                                DrawArea.Osnap.Type = norvoTia.External.Rendering.OSnapType.end;
                                return k;
                            }

                        }

                    }

                    if (x2 < maxX && x2 > minX) //col xmax
                    {
                       
                        for (int ys = y1; ys <= y2; ys++)
                        {
                            var tmp = x2 + w * ys;

                            if (ys >= maxY) { break; }
                            else if (tmp < sz && tmp >= 0 && ys > minY && tmp < PixelVertices.Length && PixelDepths[tmp] != -9999)
                            {
                                
                                var k = new norvoTia.sdGeometry.Point3D(PixelVertices[tmp]);
                                DrawArea.Osnap.WorldPoint = k;
                                DrawArea.Osnap.Type = norvoTia.External.Rendering.OSnapType.end;
                                return k;
                            }

                        }

                    }
                
                   
                }
           
            
            DrawArea.Osnap.Type = norvoTia.External.Rendering.OSnapType.none;
            return new norvoTia.sdGeometry.Point3D(0, 0, 0);
        }
        /// <summary>
        /// Picks, among the end, centre and mid points of the objects in pList, the one whose
        /// projected window position lies closest to point, and writes its kind and world point to
        /// Osnap. Each entry of pList must be an sdBase. If no candidate is gathered, Osnap.Type
        /// stays none.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void GetSnapToEx(norvoTia.sdGeometry.Point2D point, int langkah, System.Collections.Generic.List<norvoTia.Objects.sdSelectBase> pList)
        {
            DrawArea.Osnap.Type = norvoTia.External.Rendering.OSnapType.none;

            // minLength and bindex are shared by all passes. The first candidate of any kind seeds
            // the minimum, and later candidates replace it only when strictly closer, so on a tie
            // the earlier pass keeps the snap.
            var minLength = 0.0; bool bindex = true;

            if (DrawArea.Osnap.EndPoint == true)
            {
                norvoTia.sdGeometry.Point3DList snapPoints = new norvoTia.sdGeometry.Point3DList();

                for (int j = 0; j < pList.Count; j++)
                {
                    (pList[j] as norvoTia.Objects.sdBase).AppendVertices(snapPoints);
                }

                for (int j = 0; j < snapPoints.Count; j++)
                {
                    // Distance uses only the window X and Y; the depth from GetWindowPointEx is
                    // ignored, so a point behind geometry can still win.
                    var p1 = DrawArea.Renderer.GetWindowPointEx(snapPoints[j]);
                    var p2 = new norvoTia.sdGeometry.Point2D(p1.X, p1.Y);
                    var tl = p2.Distance(point);
                    if (bindex)
                    {
                        minLength = tl;
                        DrawArea.Osnap.Type = norvoTia.External.Rendering.OSnapType.end;
                        DrawArea.Osnap.WorldPoint = snapPoints[j];
                        bindex = false;
                    }
                    else if (tl < minLength)
                    {
                        minLength = tl;
                        DrawArea.Osnap.Type = norvoTia.External.Rendering.OSnapType.end;
                        DrawArea.Osnap.WorldPoint = snapPoints[j];
                    }
                }
            }

            if (DrawArea.Osnap.Center == true)
            {
                norvoTia.sdGeometry.Point3DList snapPoints = new norvoTia.sdGeometry.Point3DList();

                for (int j = 0; j < pList.Count; j++)
                {
                    (pList[j] as norvoTia.Objects.sdBase).AppendCenterPoints(snapPoints);

                }

                for (int j = 0; j < snapPoints.Count; j++)
                {
                    var p1 = DrawArea.Renderer.GetWindowPointEx(snapPoints[j]);
                    var p2 = new norvoTia.sdGeometry.Point2D(p1.X, p1.Y);
                    var tl = p2.Distance(point);
                    if (bindex)
                    {
                        minLength = tl;
                        DrawArea.Osnap.Type = norvoTia.External.Rendering.OSnapType.center;
                        DrawArea.Osnap.WorldPoint = snapPoints[j];
                        bindex = false;
                    }
                    else if (tl < minLength)
                    {
                        minLength = tl;
                        DrawArea.Osnap.Type = norvoTia.External.Rendering.OSnapType.center;
                        DrawArea.Osnap.WorldPoint = snapPoints[j];
                    }
                }
            }
        
            if (DrawArea.Osnap.Center == true)
            {
                norvoTia.sdGeometry.Point3DList snapPoints = new norvoTia.sdGeometry.Point3DList();

                for (int j = 0; j < pList.Count; j++)
                {
                    (pList[j] as norvoTia.Objects.sdBase).AppendMidPoints(snapPoints);

                }

                for (int j = 0; j < snapPoints.Count; j++)
                {
                    var p1 = DrawArea.Renderer.GetWindowPointEx(snapPoints[j]);
                    var p2 = new norvoTia.sdGeometry.Point2D(p1.X, p1.Y);
                    var tl = p2.Distance(point);
                    if (bindex)
                    {
                        minLength = tl;
                        DrawArea.Osnap.Type = norvoTia.External.Rendering.OSnapType.mid;
                        DrawArea.Osnap.WorldPoint = snapPoints[j];
                        bindex = false;
                    }
                    else if (tl < minLength)
                    {
                        minLength = tl;
                        DrawArea.Osnap.Type = norvoTia.External.Rendering.OSnapType.mid;
                        DrawArea.Osnap.WorldPoint = snapPoints[j];
                    }
                }
            }
        }
    }
}
