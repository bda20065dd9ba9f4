/*
 * Renders the current scene to a bitmap for saving or printing. SaveImage is the public entry and
 * RenderImageScaled is an internal variant that renders at a requested size. When
 * useBitmapRendering is set, each first tries RenderOffScreenImage; when it is not, each goes
 * straight to RenderBackBufferImage. If the off-screen attempt returns null or throws, the code
 * falls through to a GDI path that draws into a 24-bit DIB section through a temporary WGL
 * context, zooming the active view to the selection or to the view's window extent. That path then
 * restores the previous context, view matrix, background colour, textures and fonts, and the ref
 * printer values report the world length the image spans.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using norvoTia.Main;
using norvoTia.RenderEngine;
using norvoTia.Utility;
using norvoTia.Professional;
using norvoTia.Diagnostics;

namespace norvoTia.RenderEngine
{
    public partial class sdRender : External.Rendering.IRenderer
    {
        /// <summary>
        /// Plain accessors over printTraditional. SaveImage's DIB path sets it to true only around
        /// its RenderScreenScene call and sets it back to false right after.
        /// </summary>
        public bool PrintTraditional
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return printTraditional; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { printTraditional = value; }
        }

        /// <summary>
        /// returns a bitmap which contains a copy of the buffer inside norvotia
        /// geometry object render all draw object from the moment the method is
        /// called.
        /// takes the size of the bitmap as parameters, but the size saved
        /// is a logical size, so the bitmap size saved is differnet,
        /// in order to keep the aspec of the image.
        /// </summary>
        /// <param name="boundBox">the bound box to adjust zoom (visibility)</param>
        /// <param name="PageWidth">how much is visible in x</param>
        /// <param name="PageHeight">how much is visible in y</param>
        /// <returns>the bitmap image</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public External.Rendering.IImageGeneral SaveImage(sdBox boundBox, int PageWidth, int PageHeight, bool IsPrinting, ref int PrinterAttWidth, ref int PrinterAttHeight, ref double PrinterAttWorldLen)
        {
            // PrinterAttWidth and PrinterAttHeight are overwritten with the page size just below,
            // so the values the caller passed in are not read. PrinterAttWorldLen is filled by
            // whichever rendering path runs. useSelection is fixed to true here, so the sizing and
            // zoom further down use the selection corners c_down and c_last.
            bool useSelection = true;
            double imageWidth, imageHeight;
            // activeView is the view whose Object16form is cloned before the DIB render and
            // written back after it.
            View.sdViewport activeView = drawArea.ActiveView;
            sdGeometry.Point3D minpoint = new sdGeometry.Point3D(0, 0, 0);
            sdGeometry.Point3D maxpoint = new sdGeometry.Point3D(0, 0, 0);
            PrinterAttWidth = PageWidth;
            PrinterAttHeight = PageHeight;
            int MaxDimensionWidth = 0;
            int MaxDimensionHeight = 0;

            // The first limit is the largest renderbuffer size and the second is the largest
            // texture size. Both are queried from whichever GL context is current when SaveImage
            // is called.
            OpenGl.Gl.glGetIntegerv(OpenGl.Gl.GL_MAX_RENDERBUFFER_SIZE_EXT, out MaxDimensionWidth);
            OpenGl.Gl.glGetIntegerv(OpenGl.Gl.GL_MAX_TEXTURE_SIZE, out MaxDimensionHeight);

            bool useAlternateDrawing = false;
            // Each page side is compared against both limits, so the smaller limit decides. For
            // example, limits of 8192 and 16384 send a page 10000 pixels wide to the alternate
            // path.
            if (PageWidth > MaxDimensionWidth || PageHeight > MaxDimensionWidth ||
                PageWidth > MaxDimensionHeight || PageHeight > MaxDimensionHeight)
            {
                // Logs both limits and the requested page size, then carries on with the
                // back-buffer renderer instead of stopping the export.
                new BugLogger(Resources.ResourceStrings.GetString(4590) + MaxDimensionWidth.ToString() + Resources.ResourceStrings.GetString(4766) + MaxDimensionHeight.ToString() + Resources.ResourceStrings.GetString(4816) + PageWidth.ToString() + Resources.ResourceStrings.GetString(4832) + PageHeight.ToString());
                useAlternateDrawing = true;
            }

            // The off-screen renderer is tried first. If it returns null or throws (the exception
            // is logged), control falls through to the DIB path below, not to
            // RenderBackBufferImage.
            if (useBitmapRendering == true && !useAlternateDrawing)
            {
                try
                {
                    System.Drawing.Image image = RenderOffScreenImage(boundBox, PageWidth, PageHeight, IsPrinting, ref PrinterAttWorldLen);
                    if (image != null)
                    {
                        return new ImageGeneral(image);
                    }
                }
                catch (Exception ex)
                {
                    new BugLogger(ex);
                }
            }
            else
            {
                // Reached when bitmap rendering is off or the page exceeds a GL limit. The
                // back-buffer result is wrapped and returned without a null check, so the DIB path
                // is not tried after it.
                System.Drawing.Image image = RenderBackBufferImage(boundBox, PrinterAttWidth, PrinterAttHeight, true, ref PrinterAttWorldLen);
                return new ImageGeneral(image);
            }
            if (!useSelection)
            {
                // Sizing from the visible window extent reported by GetMaxMinWin after the
                // viewport is set to the page size. It is scaled the same way as the selection
                // branch below.
                SetupViewport(PrinterAttWidth, PrinterAttHeight);
                activeView.GetMaxMinWin(ref minpoint, ref maxpoint, true);
                double TempWidth = Math.Abs(maxpoint.x - minpoint.x);
                double TempHeight = Math.Abs(maxpoint.y - minpoint.y);
                double realMax;
                if (TempWidth > TempHeight)
                    realMax = TempWidth;
                else
                    realMax = TempHeight;
                double realwinratio = PrinterAttWidth / realMax;
                imageWidth = TempWidth * realwinratio;
                imageHeight = TempHeight * realwinratio;
            }
            else
            {
                // The selection box in window coordinates is scaled so its longer side equals the
                // page width. The integer width divided by the double realMax is a double
                // division. For example, a 200 by 100 box on a 1000-wide page gives ratio 5 and an
                // image of 1000 by 500.
                double TempWidth = Math.Abs(drawArea.DocInter.c_down.x - drawArea.DocInter.c_last.x);
                double TempHeight = Math.Abs(drawArea.DocInter.c_down.y - drawArea.DocInter.c_last.y);
                double realMax;
                if (TempWidth > TempHeight)
                    realMax = TempWidth;
                else
                    realMax = TempHeight;
                double realwinratio = PrinterAttWidth / realMax;
                imageWidth = TempWidth * realwinratio;
                imageHeight = TempHeight * realwinratio;
            }
            //protect small size
            double minSize = 0.01;
            // A zero-size selection makes realMax 0, so the ratio is infinite and 0 times infinity
            // is NaN. NaN, or a side under 0.01, falls back to the page side, or to 2 when the
            // page side is below 1.
            if (double.IsNaN(imageWidth) || Math.Abs(imageWidth) < minSize)
            {
                if (PageWidth < 1)
                    imageWidth = 2;
                else
                    imageWidth = PageWidth;
            }
            if (double.IsNaN(imageHeight) || Math.Abs(imageHeight) < minSize)
            {
                if (PageHeight < 1)
                    imageHeight = 2;
                else
                    imageHeight = PageHeight;
            }
            System.Drawing.Rectangle finalrect = new System.Drawing.Rectangle();
            finalrect.X = 0;
            finalrect.Y = 0;
            // The casts truncate, so 1000.7 becomes 1000. viewSize is a field, so this size stays
            // set on the renderer after the method returns.
            finalrect.Width = (int)imageWidth;
            finalrect.Height = (int)imageHeight;
            // Height-over-width ratio of the final rectangle, used to derive the DIB size below.
            float _float = finalrect.Height / (float)finalrect.Width;
            viewSize = new System.Drawing.Size(finalrect.Width, finalrect.Height);


            //iforce not use workaround and use directly the _OLD requested size not the "optimized" size
            System.Drawing.Size printingMemSize = new Size(0, 0);
            // force is false, so the else block runs and the memory size is derived from viewSize
            // and _float rather than copied from finalrect.
            bool force = false;
            if (force == true)
            {
                printingMemSize.Width = finalrect.Width;
                printingMemSize.Height = finalrect.Height;
            }
            else
            {
                //------------------ BILLINEAR WORK-AROUND
                //TO DONT DRAW THE VIEW AS WIDE AS THE SCREEN IS AND MAKE THE NECESSARY ZOOMS
                //TO BE OBTAINED IN A FINAL PICTURE THAT IS SMALLER OR EQUAL TO THE MAX SIZE OF 
                //THE DISPLAY
                if (viewSize.Height > (float)_float * viewSize.Width)
                {
                    // Because _float is Height/Width, _float times Width comes back to Height up
                    // to float rounding, so this branch is taken only when rounding pushes the
                    // product below Height.
                    printingMemSize.Width = viewSize.Width;
                    printingMemSize.Height = (int)((float)_float * viewSize.Width);
                }
                else
                {
                    // For 1000 by 500, _float is 0.5. Since 500 is not greater than 0.5 × 1000,
                    // this branch gives 500 / 0.5 = 1000 by 500, matching viewSize.
                    printingMemSize.Width = (int)(viewSize.Height / (float)_float);
                    printingMemSize.Height = viewSize.Height;
                }
                // Header for an uncompressed 24-bit DIB. 40 is the size of the BITMAPINFOHEADER
                // structure, there is one plane, three bytes per pixel, and ImageSize is width
                // times height times 3. A positive height makes the DIB bottom-up.
                bitmapInfo = new BitmapInfoHeader();
                bitmapInfo.Size = 40;
                bitmapInfo.Width = printingMemSize.Width;
                bitmapInfo.Height = printingMemSize.Height;
                bitmapInfo.Planes = 1;
                bitmapInfo.BitCount = 24;
                bitmapInfo.Compression = 0;
                bitmapInfo.ImageSize = printingMemSize.Width * printingMemSize.Height * 3;
                // CreateDIBSection allocates the pixel memory and returns its address in
                // bitsPointer. Once the section is selected into the memory DC below, it is the
                // surface the temporary GL context draws into.
                IntPtr hBitmap = CreateDIBSection(new IntPtr(0), bitmapInfo, 0, out bitsPointer, new IntPtr(0), 0);

                // The window's DC is released before the memory DC is created. InitializeContext
                // is called near the end, after the memory resources are freed.
                Platform.Windows.User.ReleaseDC(windowHandle, DeviceContext);
                memoryDc = CreateCompatibleDC(new IntPtr(0));
                // If no memory DC can be made, the DIB section is deleted and null is returned.
                if (memoryDc == IntPtr.Zero)
                {
                    Platform.Windows.Gdi.DeleteObject(hBitmap);
                    hBitmap = IntPtr.Zero;
                    return null;
                }

                // Selecting the DIB into the memory DC makes it the target of everything drawn
                // through that DC.
                Platform.Windows.Gdi.SelectObject(memoryDc, hBitmap);

                // set_pixel runs on the memory DC before wglCreateContext, because a WGL context
                // is created for the pixel format its DC carries.
                set_pixel(memoryDc);
                glContext = Platform.Windows.Wgl.wglCreateContext(memoryDc);
                // If context creation fails, the DIB section is deleted and null is returned,
                // before any current context is changed.
                if (glContext == IntPtr.Zero)
                {
                    Platform.Windows.Gdi.DeleteObject(hBitmap);
                    hBitmap = IntPtr.Zero;
                    return null;
                }
                // The current DC and context are saved so the wglMakeCurrent after rendering can
                // switch back to them.
                previousDC = Platform.Windows.Wgl.wglGetCurrentDC();
                previousContext = Platform.Windows.Wgl.wglGetCurrentContext();
                Platform.Windows.Wgl.wglMakeCurrent(memoryDc, glContext);
                // The document background is forced to white for the image. The saved colour is
                // put back after the window context is re-initialised.
                System.Drawing.Color previousBackColor = drawArea.DocInter.BackGroundColor;
                drawArea.DocInter.BackGroundColor = System.Drawing.Color.White;

                // GL state and textures belong to a context, so the new memory context gets
                // InitializeGl and ReloadTextures, and fonts are re-created for it. The same three
                // calls are repeated at the end for the window context.
                InitializeGl();
                ReloadTextures();
                drawArea.DocInter.ReCreateFontDC();
                // Copy of the view matrix. It is written back after RenderScreenScene, so changes
                // made by the zoom below do not outlast the export.
                double[] savedForm = (double[])activeView.Object16form.Clone();

                View.sdViewport RealCurrentView = drawArea.ActiveView;

                if (!useSelection)
                {
                    //------------CALC PROJECTIO SIZOES ACCORDING TO SCREEN / VISIBLE AREA SIZE
                    sdGeometry.Point3D _miin = GetWorldPoint(new sdGeometry.Point3D(maxpoint.x, maxpoint.y, 0.5));
                    sdGeometry.Point3D _max = GetWorldPoint(new sdGeometry.Point3D(maxpoint.x, minpoint.y, 0.5));
                    // PrinterAttWorldLen becomes the longer of two edges of the window box, each
                    // converted to world units at depth 0.5 from the maxpoint corner.
                    double _CalcUnitsWorldLenH = _miin.Distance(_max);
                    _miin = GetWorldPoint(new sdGeometry.Point3D(maxpoint.x, maxpoint.y, 0.5));
                    _max = GetWorldPoint(new sdGeometry.Point3D(minpoint.x, maxpoint.y, 0.5));
                    double _CalcUnitsWorldLenV = _miin.Distance(_max);
                    double calciCalcUnitsWorldLenHHV = 1.0f;
                    if (_CalcUnitsWorldLenH > _CalcUnitsWorldLenV)
                        calciCalcUnitsWorldLenHHV = _CalcUnitsWorldLenH;
                    else
                        calciCalcUnitsWorldLenHHV = _CalcUnitsWorldLenV;
                    PrinterAttWorldLen = calciCalcUnitsWorldLenHHV;
                    //--------------------------------------------------------------------------------
                    OpenGl.Gl.glViewport(0, 0, (int)imageWidth, (int)imageHeight);
                    // The projection is rebuilt from identity for the image-sized viewport of the
                    // memory context.
                    OpenGl.Gl.glMatrixMode(OpenGl.Gl.GL_PROJECTION);
                    OpenGl.Gl.glLoadIdentity();
                    // The orthographic projection is built from the image size. The perspective
                    // one comes from the view's own matrix and frustum.
                    if (RealCurrentView.Projection == External.Rendering.ProjType.Orthographic)
                    {
                        orthographic((int)imageWidth, (int)imageHeight);
                        OpenGl.Gl.glMatrixMode(OpenGl.Gl.GL_MODELVIEW);
                        OpenGl.Gl.glLoadIdentity();
                        OpenGl.Gl.glMultMatrixd(RealCurrentView.Object16form);
                    }
                    else
                    {
                        int x = RealCurrentView.X;
                        int y = RealCurrentView.Y;
                        // The viewport size is reduced by twice viewportInset, once for each side.
                        int width = RealCurrentView.Width - viewportInset - viewportInset;
                        int height = RealCurrentView.Height - viewportInset - viewportInset;
                        float ration = width / (float)height;
                        // SetPerspective's matrix is multiplied in first, then a frustum from
                        // m_rcFull and the view's near and far planes. The image size does not
                        // enter this projection.
                        double[] f = RealCurrentView.SetPerspective();
                        OpenGl.Gl.glMultMatrixd(f);
                        OpenGl.Gl.glFrustum(RealCurrentView.m_rcFull.left, RealCurrentView.m_rcFull.right, RealCurrentView.m_rcFull.top, RealCurrentView.m_rcFull.bottom,   //left,right, top bottom
                        RealCurrentView.zNear, RealCurrentView.zFar);  //near and far

                        OpenGl.Gl.glMatrixMode(OpenGl.Gl.GL_MODELVIEW);
                        OpenGl.Gl.glLoadIdentity();
                        OpenGl.Gl.glMultMatrixd(RealCurrentView.Object16form);
                    }

                    // The projection matrix, modelview matrix and viewport are read back from the
                    // memory context into the cached arrays, so later point conversions use the
                    // image setup.
                    OpenGl.Gl.glGetDoublev(OpenGl.Gl.GL_PROJECTION_MATRIX, projectionMatrix);
                    OpenGl.Gl.glGetDoublev(OpenGl.Gl.GL_MODELVIEW_MATRIX, modelViewMatrix);
                    OpenGl.Gl.glGetIntegerv(OpenGl.Gl.GL_VIEWPORT, cachedViewport);
                    // The window extent is measured again under the new setup, and the view is
                    // zoomed to it, passing the max corner first.
                    activeView.GetMaxMinWin(ref minpoint, ref maxpoint, true);
                    activeView.ZoomWindow(new sdGeometry.Point2D(maxpoint.x, maxpoint.y), new sdGeometry.Point2D(minpoint.x, minpoint.y));
                }
                else
                {
                    // Both selection corners are converted to world points at depth 0.5. This
                    // happens before the cached matrices are refreshed below, so the conversion
                    // uses the on-screen setup.
                    sdGeometry.Point3D _miin = GetWorldPoint(new sdGeometry.Point3D(drawArea.DocInter.c_down.x, drawArea.DocInter.c_down.y, 0.5));
                    sdGeometry.Point3D _max = GetWorldPoint(new sdGeometry.Point3D(drawArea.DocInter.c_last.x, drawArea.DocInter.c_last.y, 0.5));
                    // The world length is the straight-line distance between the two corners,
                    // which is the diagonal of the selection, not its longer side.
                    PrinterAttWorldLen = _miin.Distance(_max);
                    // Viewport set to the truncated image size, starting at the origin of the DIB.
                    OpenGl.Gl.glViewport(0, 0, (int)imageWidth, (int)imageHeight);
                    OpenGl.Gl.glMatrixMode(OpenGl.Gl.GL_PROJECTION);
                    OpenGl.Gl.glLoadIdentity();
                    if (RealCurrentView.Projection == External.Rendering.ProjType.Orthographic)
                    {
                        // The orthographic projection is sized to the image. The modelview is then
                        // the view's stored Object16form.
                        orthographic((int)imageWidth, (int)imageHeight);
                        OpenGl.Gl.glMatrixMode(OpenGl.Gl.GL_MODELVIEW);
                        OpenGl.Gl.glLoadIdentity();
                        OpenGl.Gl.glMultMatrixd(RealCurrentView.Object16form);
                    }
                    else
                    {
                        int x = RealCurrentView.X;
                        int y = RealCurrentView.Y;
                        int width = RealCurrentView.Width - viewportInset - viewportInset;
                        int height = RealCurrentView.Height - viewportInset - viewportInset;
                        float ration = width / (float)height;
                        double[] f = RealCurrentView.SetPerspective();
                        OpenGl.Gl.glMultMatrixd(f);
                        OpenGl.Gl.glFrustum(RealCurrentView.m_rcFull.left, RealCurrentView.m_rcFull.right, RealCurrentView.m_rcFull.top, RealCurrentView.m_rcFull.bottom,   //left,right, top bottom
                        RealCurrentView.zNear, RealCurrentView.zFar);  //near and far

                        OpenGl.Gl.glMatrixMode(OpenGl.Gl.GL_MODELVIEW);
                        OpenGl.Gl.glLoadIdentity();
                        OpenGl.Gl.glMultMatrixd(RealCurrentView.Object16form);
                    }

                    // Cached matrices and viewport are refreshed from the memory context before
                    // the corners are mapped back.
                    OpenGl.Gl.glGetDoublev(OpenGl.Gl.GL_PROJECTION_MATRIX, projectionMatrix);
                    OpenGl.Gl.glGetDoublev(OpenGl.Gl.GL_MODELVIEW_MATRIX, modelViewMatrix);
                    OpenGl.Gl.glGetIntegerv(OpenGl.Gl.GL_VIEWPORT, cachedViewport);
                    // The same world corners are projected into the image's window coordinates and
                    // stored as the new c_down and c_last, so ZoomWindow frames the selection
                    // inside the image. c_down and c_last keep these values after the method
                    // returns.
                    sdGeometry.Point3D milin = GetWindowPoint(new sdGeometry.Point3D(_miin.x, _miin.y, _miin.z), true);
                    sdGeometry.Point3D max = GetWindowPoint(new sdGeometry.Point3D(_max.x, _max.y, _max.z), true);
                    drawArea.DocInter.c_down = milin;
                    drawArea.DocInter.c_last = max;
                    activeView.ZoomWindow(drawArea.DocInter.c_down2d, drawArea.DocInter.c_last2d);
                }

                // Light0 is switched on before drawing. ImmediateMode and PrintTraditional are
                // raised only for this RenderScreenScene call, which draws at the image size and
                // passes IsPrinting through.
                ResetLighting();
                ImmediateMode = true;
                PrintTraditional = true;
                RenderScreenScene((int)imageWidth, (int)imageHeight, IsPrinting);
                ImmediateMode = false;
                PrintTraditional = false;
                // The view matrix saved before the zoom is put back.
                activeView.Object16form = savedForm;

                // The temporary context is unbound and deleted, then the DC and context saved
                // earlier are made current again.
                Platform.Windows.Wgl.wglMakeCurrent(new IntPtr(0), new IntPtr(0));
                Platform.Windows.Wgl.wglDeleteContext(glContext);
                Platform.Windows.Wgl.wglMakeCurrent(previousDC, previousContext);
                float bitmapRatio = bitmapInfo.Height / (float)bitmapInfo.Width;
                System.Drawing.Bitmap bitmap = null;
                // FromHbitmap reads the DIB into a GDI+ bitmap, and a new Bitmap is drawn from it.
                // The result stays valid after dibImage is disposed and the DIB section is
                // deleted. If no section was created, bitmap stays null.
                if (hBitmap != IntPtr.Zero)
                    using (System.Drawing.Bitmap dibImage = System.Drawing.Bitmap.FromHbitmap(hBitmap))
                        bitmap = new System.Drawing.Bitmap(dibImage, dibImage.Width, dibImage.Height);

                // After DestroyContexts, the DIB and memory DC are freed and their fields zeroed,
                // along with previousDC.
                DestroyContexts();

                Platform.Windows.Gdi.DeleteObject(hBitmap);
                hBitmap = IntPtr.Zero;
                DeleteDC(memoryDc);
                memoryDc = IntPtr.Zero;
                previousDC = IntPtr.Zero;

                // The window context is set up again, the background colour is restored, and GL
                // state, textures, fonts and lighting are reloaded for it.
                InitializeContext();
                drawArea.DocInter.BackGroundColor = previousBackColor;
                InitializeGl();
                ReloadTextures();
                drawArea.DocInter.ReCreateFontDC();
                ResetLighting();
                // The bitmap is wrapped even when it is null.
                return new ImageGeneral(bitmap);
            }
            return null;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal System.Drawing.Image RenderImageScaled(double x, double y, bool useSelection, ref int PrinterAttWidth, ref int PrinterAttHeight, ref double PrinterAttWorldLen)
        {
            // Renders at a requested size x by y. On entry, the ref width and height carry the
            // page size. There is no GL size check here, every path passes printing as true, and
            // the result is a plain Image rather than an ImageGeneral.
            double imageWidth, imageHeight;
            View.sdViewport activeView = drawArea.ActiveView;
            sdGeometry.Point3D minpoint = new sdGeometry.Point3D(0, 0, 0);
            sdGeometry.Point3D maxpoint = new sdGeometry.Point3D(0, 0, 0);
            int PageWidth = PrinterAttWidth;
            int PageHeight = PrinterAttHeight;
            // The casts truncate, so x = 1023.9 gives 1023.
            PrinterAttWidth = (int)x;
            PrinterAttHeight = (int)y;
            // Same order as SaveImage: off-screen first, falling through to the DIB path on null
            // or on a logged exception.
            if (useBitmapRendering == true)
            {
                try
                {
                    // x and y are passed through the ref values for this call, and the page values
                    // are put back when it returns an image. When it does not, the ref values keep
                    // x and y for the DIB fallback below, as they do on the other path.
                    System.Drawing.Image image = RenderOffScreenImage(null, PrinterAttWidth, PrinterAttHeight, true, ref PrinterAttWorldLen);
                    if (image != null)
                    {
                        // Only here are the ref width and height set back to the page size.
                        PrinterAttWidth = PageWidth;
                        PrinterAttHeight = PageHeight;
                        return image;
                    }
                }
                catch (Exception ex)
                {
                    new BugLogger(ex);
                }
            }
            else
            {
                // With bitmap rendering off, the back-buffer image is returned directly, and the
                // ref width and height are left at x and y.
                System.Drawing.Image image = RenderBackBufferImage(null, PrinterAttWidth, PrinterAttHeight, true, ref PrinterAttWorldLen);
                return image;
            }
            // useSelection comes from the caller. When it is false, the size comes from the window
            // extent after the viewport is set to x by y.
            if (!useSelection)
            {
                SetupViewport(PrinterAttWidth, PrinterAttHeight);
                activeView.GetMaxMinWin(ref minpoint, ref maxpoint, true);
                double TempWidth = Math.Abs(maxpoint.x - minpoint.x);
                double TempHeight = Math.Abs(maxpoint.y - minpoint.y);
                double realMax;
                if (TempWidth > TempHeight)
                    realMax = TempWidth;
                else
                    realMax = TempHeight;
                double realwinratio = PrinterAttWidth / realMax;
                imageWidth = TempWidth * realwinratio;
                imageHeight = TempHeight * realwinratio;
            }
            else
            {
                // Same scaling as SaveImage: the selection's longer side becomes x. For example, a
                // 300 by 150 box with x = 600 gives 600 by 300.
                double TempWidth = Math.Abs(drawArea.DocInter.c_down.x - drawArea.DocInter.c_last.x);
                double TempHeight = Math.Abs(drawArea.DocInter.c_down.y - drawArea.DocInter.c_last.y);
                double realMax;
                if (TempWidth > TempHeight)
                    realMax = TempWidth;
                else
                    realMax = TempHeight;
                double realwinratio = PrinterAttWidth / realMax;
                imageWidth = TempWidth * realwinratio;
                imageHeight = TempHeight * realwinratio;
            }
            //protect small size
            double minSize = 0.01;
            // A side under 0.01 falls back to x or y, or to 2 when that value is below 1.
            if (Math.Abs(imageWidth) < minSize)
            {
                if (x < 1)
                    imageWidth = 2;
                else
                    imageWidth = x;
            }
            if (Math.Abs(imageHeight) < minSize)
            {
                if (y < 1)
                    imageHeight = 2;
                else
                    imageHeight = y;
            }
            System.Drawing.Rectangle finalrect = new System.Drawing.Rectangle();
            finalrect.X = 0;
            finalrect.Y = 0;
            finalrect.Width = (int)imageWidth;
            // Truncated image size. viewSize, a field, is updated to match.
            finalrect.Height = (int)imageHeight;
            float _float = finalrect.Height / (float)finalrect.Width;
            viewSize = new System.Drawing.Size(finalrect.Width, finalrect.Height);


            //iforce not use workaround and use directly the _OLD requested size not the "optimized" size
            System.Drawing.Size printingMemSize = new Size(0, 0);
            // force is false, so the memory size is derived from viewSize and _float, matching
            // viewSize up to float rounding.
            bool force = false;
            if (force == true)
            {
                printingMemSize.Width = finalrect.Width;
                printingMemSize.Height = finalrect.Height;
            }
            else
            {
                //------------------ BILLINEAR WORK-AROUND
                //TO DONT DRAW THE VIEW AS WIDE AS THE SCREEN IS AND MAKE THE NECESSARY ZOOMS
                //TO BE OBTAINED IN A FINAL PICTURE THAT IS SMALLER OR EQUAL TO THE MAX SIZE OF 
                //THE DISPLAY
                if (viewSize.Height > (float)_float * viewSize.Width)
                {
                    printingMemSize.Width = viewSize.Width;
                    printingMemSize.Height = (int)((float)_float * viewSize.Width);
                }
                else
                {
                    // For 600 by 300, _float is 0.5 and this gives 300 / 0.5 = 600 by 300.
                    printingMemSize.Width = (int)(viewSize.Height / (float)_float);
                    printingMemSize.Height = viewSize.Height;
                }
                // Uncompressed 24-bit header: 40 is the BITMAPINFOHEADER size and ImageSize is
                // width times height times 3.
                bitmapInfo = new BitmapInfoHeader();
                bitmapInfo.Size = 40;
                bitmapInfo.Width = printingMemSize.Width;
                bitmapInfo.Height = printingMemSize.Height;
                bitmapInfo.Planes = 1;
                bitmapInfo.BitCount = 24;
                bitmapInfo.Compression = 0;
                bitmapInfo.ImageSize = printingMemSize.Width * printingMemSize.Height * 3;
                // The pixel memory address is returned in bitsPointer, and the section becomes the
                // draw target once it is selected into the memory DC.
                IntPtr hBitmap = CreateDIBSection(new IntPtr(0), bitmapInfo, 0, out bitsPointer, new IntPtr(0), 0);

                // The window DC is released before the memory DC is made. InitializeContext runs
                // after cleanup.
                Platform.Windows.User.ReleaseDC(windowHandle, DeviceContext);
                memoryDc = CreateCompatibleDC(new IntPtr(0));
                // If creating the memory DC fails, the DIB section is deleted and null is
                // returned.
                if (memoryDc == IntPtr.Zero)
                {
                    Platform.Windows.Gdi.DeleteObject(hBitmap);
                    hBitmap = IntPtr.Zero;
                    return null;
                }

                Platform.Windows.Gdi.SelectObject(memoryDc, hBitmap);

                // The memory DC is prepared before a WGL context is created for it.
                set_pixel(memoryDc);
                glContext = Platform.Windows.Wgl.wglCreateContext(memoryDc);
                // If context creation fails, the DIB is deleted and null is returned while the
                // previous context is still current.
                if (glContext == IntPtr.Zero)
                {
                    Platform.Windows.Gdi.DeleteObject(hBitmap);
                    hBitmap = IntPtr.Zero;
                    return null;
                }
                // The current DC and context are saved for the switch back after rendering.
                previousDC = Platform.Windows.Wgl.wglGetCurrentDC();
                previousContext = Platform.Windows.Wgl.wglGetCurrentContext();
                Platform.Windows.Wgl.wglMakeCurrent(memoryDc, glContext);
                // White background for the image. The old colour is restored at the end.
                System.Drawing.Color previousBackColor = drawArea.DocInter.BackGroundColor;
                drawArea.DocInter.BackGroundColor = System.Drawing.Color.White;

                // The new context needs its own GL state, textures and fonts.
                InitializeGl();
                ReloadTextures();
                drawArea.DocInter.ReCreateFontDC();
                // Copy of the view matrix, written back after rendering.
                double[] savedForm = (double[])activeView.Object16form.Clone();
                View.sdViewport RealCurrentView = drawArea.ActiveView;


                if (!useSelection)
                {
                    //------------CALC PROJECTIO SIZOES ACCORDING TO SCREEN / VISIBLE AREA SIZE
                    sdGeometry.Point3D _miin = GetWorldPoint(new sdGeometry.Point3D(maxpoint.x, maxpoint.y, 0.5));
                    sdGeometry.Point3D _max = GetWorldPoint(new sdGeometry.Point3D(maxpoint.x, minpoint.y, 0.5));
                    double _CalcUnitsWorldLenH = _miin.Distance(_max);
                    _miin = GetWorldPoint(new sdGeometry.Point3D(maxpoint.x, maxpoint.y, 0.5));
                    _max = GetWorldPoint(new sdGeometry.Point3D(minpoint.x, maxpoint.y, 0.5));
                    double _CalcUnitsWorldLenV = _miin.Distance(_max);
                    double calciCalcUnitsWorldLenHHV = 1.0f;
                    if (_CalcUnitsWorldLenH > _CalcUnitsWorldLenV)
                        calciCalcUnitsWorldLenHHV = _CalcUnitsWorldLenH;
                    else
                        calciCalcUnitsWorldLenHHV = _CalcUnitsWorldLenV;
                    // The longer of the two window-box edges, in world units, is reported through
                    // the ref value.
                    PrinterAttWorldLen = calciCalcUnitsWorldLenHHV;
                    //--------------------------------------------------------------------------------
                    OpenGl.Gl.glViewport(0, 0, (int)imageWidth, (int)imageHeight);
                    OpenGl.Gl.glMatrixMode(OpenGl.Gl.GL_PROJECTION);
                    OpenGl.Gl.glLoadIdentity();
                    // Orthographic is sized to the image. Perspective uses the view's matrix and
                    // frustum.
                    if (RealCurrentView.Projection == External.Rendering.ProjType.Orthographic)
                    {
                        orthographic((int)imageWidth, (int)imageHeight);
                        OpenGl.Gl.glMatrixMode(OpenGl.Gl.GL_MODELVIEW);
                        OpenGl.Gl.glLoadIdentity();
                        OpenGl.Gl.glMultMatrixd(RealCurrentView.Object16form);
                    }
                    else
                    {
                        int xx = RealCurrentView.X;
                        int yy = RealCurrentView.Y;
                        int width = RealCurrentView.Width - viewportInset - viewportInset;
                        int height = RealCurrentView.Height - viewportInset - viewportInset;
                        float ration = width / (float)height;
                        double[] f = RealCurrentView.SetPerspective();
                        OpenGl.Gl.glMultMatrixd(f);
                        OpenGl.Gl.glFrustum(RealCurrentView.m_rcFull.left, RealCurrentView.m_rcFull.right, RealCurrentView.m_rcFull.top, RealCurrentView.m_rcFull.bottom,   //left,right, top bottom
                        RealCurrentView.zNear, RealCurrentView.zFar);  //near and far

                        OpenGl.Gl.glMatrixMode(OpenGl.Gl.GL_MODELVIEW);
                        OpenGl.Gl.glLoadIdentity();
                        OpenGl.Gl.glMultMatrixd(RealCurrentView.Object16form);
                    }

                    // The cached matrices and viewport are refreshed from the memory context
                    // before the zoom.
                    OpenGl.Gl.glGetDoublev(OpenGl.Gl.GL_PROJECTION_MATRIX, projectionMatrix);
                    OpenGl.Gl.glGetDoublev(OpenGl.Gl.GL_MODELVIEW_MATRIX, modelViewMatrix);
                    OpenGl.Gl.glGetIntegerv(OpenGl.Gl.GL_VIEWPORT, cachedViewport);
                    activeView.GetMaxMinWin(ref minpoint, ref maxpoint, true);
                    activeView.ZoomWindow(new sdGeometry.Point2D(maxpoint.x, maxpoint.y), new sdGeometry.Point2D(minpoint.x, minpoint.y));
                }
                else
                {
                    // The corners are converted to world points with the on-screen matrices. Their
                    // distance is the reported world length.
                    sdGeometry.Point3D _miin = GetWorldPoint(new sdGeometry.Point3D(drawArea.DocInter.c_down.x, drawArea.DocInter.c_down.y, 0.5));
                    sdGeometry.Point3D _max = GetWorldPoint(new sdGeometry.Point3D(drawArea.DocInter.c_last.x, drawArea.DocInter.c_last.y, 0.5));
                    PrinterAttWorldLen = _miin.Distance(_max);
                    OpenGl.Gl.glViewport(0, 0, (int)imageWidth, (int)imageHeight);
                    OpenGl.Gl.glMatrixMode(OpenGl.Gl.GL_PROJECTION);
                    OpenGl.Gl.glLoadIdentity();
                    if (RealCurrentView.Projection == External.Rendering.ProjType.Orthographic)
                    {
                        orthographic((int)imageWidth, (int)imageHeight);
                        OpenGl.Gl.glMatrixMode(OpenGl.Gl.GL_MODELVIEW);
                        OpenGl.Gl.glLoadIdentity();
                        OpenGl.Gl.glMultMatrixd(RealCurrentView.Object16form);
                    }
                    else
                    {
                        int xx = RealCurrentView.X;
                        int yy = RealCurrentView.Y;
                        int width = RealCurrentView.Width - viewportInset - viewportInset;
                        int height = RealCurrentView.Height - viewportInset - viewportInset;
                        float ration = width / (float)height;
                        double[] f = RealCurrentView.SetPerspective();
                        OpenGl.Gl.glMultMatrixd(f);
                        OpenGl.Gl.glFrustum(RealCurrentView.m_rcFull.left, RealCurrentView.m_rcFull.right, RealCurrentView.m_rcFull.top, RealCurrentView.m_rcFull.bottom,   //left,right, top bottom
                        RealCurrentView.zNear, RealCurrentView.zFar);  //near and far

                        OpenGl.Gl.glMatrixMode(OpenGl.Gl.GL_MODELVIEW);
                        OpenGl.Gl.glLoadIdentity();
                        OpenGl.Gl.glMultMatrixd(RealCurrentView.Object16form);
                    }

                    OpenGl.Gl.glGetDoublev(OpenGl.Gl.GL_PROJECTION_MATRIX, projectionMatrix);
                    OpenGl.Gl.glGetDoublev(OpenGl.Gl.GL_MODELVIEW_MATRIX, modelViewMatrix);
                    OpenGl.Gl.glGetIntegerv(OpenGl.Gl.GL_VIEWPORT, cachedViewport);
                    // The corners are projected back into image coordinates and stored in c_down
                    // and c_last, so ZoomWindow frames the selection, and the new values outlast
                    // the call.
                    sdGeometry.Point3D milin = GetWindowPoint(new sdGeometry.Point3D(_miin.x, _miin.y, _miin.z), true);
                    sdGeometry.Point3D max = GetWindowPoint(new sdGeometry.Point3D(_max.x, _max.y, _max.z), true);
                    drawArea.DocInter.c_down = milin;
                    drawArea.DocInter.c_last = max;
                    activeView.ZoomWindow(drawArea.DocInter.c_down2d, drawArea.DocInter.c_last2d);
                }
                // Unlike SaveImage, lighting is not reset here and PrintTraditional is left as it
                // is. Only ImmediateMode is raised around the render, which is always done as
                // printing.
                ImmediateMode = true;
                RenderScreenScene((int)imageWidth, (int)imageHeight, true);
                ImmediateMode = false;
                // The view matrix saved before the zoom is put back.
                activeView.Object16form = savedForm;

                // The temporary context is deleted and the saved DC and context are made current
                // again.
                Platform.Windows.Wgl.wglMakeCurrent(new IntPtr(0), new IntPtr(0));
                Platform.Windows.Wgl.wglDeleteContext(glContext);
                Platform.Windows.Wgl.wglMakeCurrent(previousDC, previousContext);
                new System.Drawing.Size(0, 0);
                System.Drawing.Bitmap bitmap = null;
                // A GDI+ copy of the DIB that stays valid after the section is deleted. It is null
                // if no section was created.
                if (hBitmap != IntPtr.Zero)
                    using (System.Drawing.Bitmap dibImage = System.Drawing.Bitmap.FromHbitmap(hBitmap))
                        bitmap = new System.Drawing.Bitmap(dibImage, dibImage.Width, dibImage.Height);

                // The contexts, DIB and memory DC are freed, and their handles are zeroed.
                DestroyContexts();

                Platform.Windows.Gdi.DeleteObject(hBitmap);
                hBitmap = IntPtr.Zero;
                DeleteDC(memoryDc);
                memoryDc = IntPtr.Zero;
                previousDC = IntPtr.Zero;

                // The window context, background colour, GL state, textures and fonts are
                // restored. There is no final ResetLighting here, and the bare Bitmap is returned.
                InitializeContext();
                drawArea.DocInter.BackGroundColor = previousBackColor;
                InitializeGl();
                ReloadTextures();
                drawArea.DocInter.ReCreateFontDC();
                return bitmap;
            }
            return null;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void ResetLighting()
        {
            // Loads the identity into whichever matrix stack is current, then enables Light0
            // through drawArea. SaveImage calls it both before its DIB render and after
            // re-creating the window context.
            OpenGl.Gl.glLoadIdentity();
            drawArea.Light0.Enable = true;
        }
    }
}
