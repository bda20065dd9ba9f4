/*
 * Renders the active view into an off-screen 24-bit Windows DIB through a temporary WGL context
 * and returns it wrapped as an ImageGeneral. The image shows either the whole model or the dragged
 * zoom rectangle for printing, or a hatch-pattern preview. Both image paths follow the same order:
 * size the bitmap, create the DIB and a memory DC, then create a GL context on it and make it
 * current while remembering the previous DC and context. They then switch the document background
 * to white, rebuild GL state and draw, restore the previous context, copy the pixels into a
 * managed Bitmap, release the GDI handles and rebuild GL state for the screen. The remaining
 * members wrap fixed-function OpenGL calls for lighting, matrices, tessellation callbacks and
 * driver information, sharing renderer fields such as the cached matrices and useBitmapRendering.
 */
using System;
using System.Text;
using OpenGl;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using sap.ftgl;
using System.Collections;
using Platform;
using Platform.Windows;
using norvoTia.External.Rendering;

using norvoTia.Main;
using norvoTia.View;
using norvoTia.sdGeometry;
using norvoTia.Professional;



namespace norvoTia.RenderEngine
{
    public partial class sdRender : IRenderer
    {

        /// <summary>
        /// Produces the print image and reports PrinterAttWorldLen back to the caller: the larger
        /// world-space side of the printed area, or the diagonal of the drag rectangle when
        /// zoomWindow is set. Returns null if the memory DC or the GL context cannot be created.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IImageGeneral PrintingEx(bool zoomWindow, ref int PrinterAttWidth, ref int PrinterAttHeight, ref double PrinterAttWorldLen)
        {


            #region variable

            Image image;
            sdViewport view = drawArea.ActiveView;
            Point3D p1 = new Point3D(0, 0, 0);
            Point3D p2 = new Point3D(0, 0, 0);

            double tempW, tempH;
            double PrinterWidth, PrinterHeight;

            double modelW, modelH, modelT, modelRatio;
            float modelRatioView;
            Color memBackColor;

            #endregion


            #region render Bitmap : useBitmapRendering


            // When InitializeGl has set useBitmapRendering from its extension check, the whole job
            // goes to RenderOffScreenImage and none of the DIB setup below runs.
            if (useBitmapRendering)
            {
                image = RenderOffScreenImage(null, PrinterAttWidth, PrinterAttHeight, true, ref PrinterAttWorldLen);

                ImageGeneral gdiImage = new ImageGeneral(image);
                return gdiImage;
            }
            #endregion



            #region get the size of the print area


            // Whole-model print: the printer width sets the scale so the model's larger extent
            // fills it, and the other side keeps the model's aspect ratio.
            if (!zoomWindow)
            {
                // Builds the printer-sized viewport and projection in the current context before
                // GetMaxMinWin fills the two corner points p1 and p2.
                SetupViewport(PrinterAttWidth, PrinterAttHeight);

                view.GetMaxMinWin(ref p1, ref p2, true);
                modelW = Math.Abs(p2.x - p1.x);
                modelH = Math.Abs(p2.y - p1.y);

                if (modelW > modelH)
                {
                    modelT = modelW;
                }
                else
                {
                    modelT = modelH;
                }
                // A NaN extent falls back to 400 units.
                if (double.IsNaN(modelW))
                {
                    modelW = 400;
                }
                if (double.IsNaN(modelH))
                {
                    modelH = 400;
                }
                // When the larger extent is zero, the active viewport's pixel size is used
                // instead, and the corners are reset to (0,0) and (width,height) so the
                // world-length measurement below spans the whole viewport.
                if (modelT == 0)
                {
                    modelW = drawArea.ActiveView.Width;
                    modelH = drawArea.ActiveView.Height;

                    p2 = new Point3D(0, 0, 0);
                    p1 = new Point3D(modelW, modelH, 0);

                    if (modelW > modelH)
                    {
                        modelT = modelW;
                    }
                    else
                    {
                        modelT = modelH;
                    }

                    // Example: viewport 800 by 600 and PrinterAttWidth 2000 give modelT 800 and
                    // modelRatio 2.5, so the print area is 2000 by 1500. PrinterAttWidth is an int
                    // but modelT is a double, so the division is not truncated.
                    modelRatio = PrinterAttWidth / modelT;

                    PrinterWidth = modelW * modelRatio;
                    PrinterHeight = modelH * modelRatio;


                }
                else
                {
                    // Same scaling for a non-empty extent: a model 200 by 100 with PrinterAttWidth
                    // 1000 gives ratio 5 and a 1000 by 500 print area.
                    modelRatio = PrinterAttWidth / (modelT);

                    PrinterWidth = modelW * modelRatio;
                    PrinterHeight = modelH * modelRatio;
                }

            }
            else
            {
                // Zoom-window print: the extent is the dragged rectangle between c_down and c_last
                // in window coordinates, scaled the same way so its larger side matches the
                // printer width.
                modelW = Math.Abs(drawArea.DocInter.c_down.x - drawArea.DocInter.c_last.x);
                modelH = Math.Abs(drawArea.DocInter.c_down.y - drawArea.DocInter.c_last.y);
                if (modelW > modelH)
                {
                    modelT = modelW;
                }
                else
                {
                    modelT = modelH;
                }

                modelRatio = PrinterAttWidth / (modelT);

                PrinterWidth = modelW * modelRatio;
                PrinterHeight = modelH * modelRatio;

            }
            // A side below 0.01 is forced to 2, so a line-shaped model or a zero-height drag does
            // not give the rectangle, the bitmap or the GL viewport a zero-pixel dimension.
            double span = 0.01;
            if (Math.Abs(PrinterWidth) < span)
            {
                PrinterWidth = 2;
            }
            if (Math.Abs(PrinterHeight) < span)
            {
                PrinterHeight = 2;
            }

            #endregion

            // The print area is truncated to whole pixels here; glViewport and RenderScreenScene
            // later cast PrinterWidth and PrinterHeight the same way, so all three agree.
            Rectangle drawRegion = new Rectangle(0, 0, (int)(PrinterWidth), (int)(PrinterHeight));

            modelRatioView = drawRegion.Height / (float)drawRegion.Width;

            viewSize = new Size(drawRegion.Width, drawRegion.Height);

            Size videoResoluton = new Size(0, 0);
            Boolean bFullSize = false;

            if (bFullSize)
            {
                videoResoluton.Width = drawRegion.Width;
                videoResoluton.Height = drawRegion.Height;
            }
            else
            {
                // Fits the bitmap inside viewSize at the drawRegion aspect ratio. Both come from
                // the same rectangle, so the result normally equals the print area: for 1000 by
                // 500 the ratio is 0.5, and 0.5*1000 = 500 is not greater than 500, so the width
                // is 500/0.5 = 1000 and the height 500.
                if (viewSize.Height > modelRatioView * viewSize.Width)
                {
                    videoResoluton.Width = viewSize.Width;
                    videoResoluton.Height = (int)(modelRatioView * viewSize.Width);
                }
                else
                {
                    videoResoluton.Width = (int)(viewSize.Height / modelRatioView);
                    videoResoluton.Height = viewSize.Height;
                }
            }
            // Header for an uncompressed 24-bit DIB: Size 40 is the byte size of BITMAPINFOHEADER,
            // a positive Height means bottom-up rows, and Compression 0 is BI_RGB.
            bitmapInfo = new BitmapInfoHeader();
            bitmapInfo.Size = 40;
            bitmapInfo.Width = videoResoluton.Width;
            bitmapInfo.Height = videoResoluton.Height;
            bitmapInfo.Planes = 1;
            bitmapInfo.BitCount = 24;
            bitmapInfo.Compression = 0;
            // Three bytes per pixel, so 1000 by 500 gives 1,500,000 bytes.
            bitmapInfo.ImageSize = videoResoluton.Width * videoResoluton.Height * 3;

            User.GetDC(drawArea.DocInter.Handle);
            // CreateDIBSection allocates the pixel memory and returns its address in bitsPointer;
            // the GL context created below renders straight into it.
            IntPtr hbitmap = CreateDIBSection(DeviceContext, bitmapInfo, 0, out bitsPointer, IntPtr.Zero, 0);
            User.ReleaseDC(drawArea.DocInter.Handle, DeviceContext);

            // and a memory device context:
            memoryDc = CreateCompatibleDC(IntPtr.Zero);
            // On failure here the DIB is deleted and null returned; no GL state or background
            // colour has been changed yet, so nothing else needs restoring.
            if (memoryDc == new IntPtr(0))
            {
                Gdi.DeleteObject(hbitmap);
                hbitmap = IntPtr.Zero;
                return null;
            }

            // The DIB is selected into the memory DC before set_pixel and wglCreateContext run, so
            // the new context draws into the DIB's memory.
            Gdi.SelectObject(memoryDc, hbitmap);
            set_pixel(memoryDc);
            // the OpenGL context for it:

            glContext = Wgl.wglCreateContext(memoryDc);
            // Same cleanup as above if no GL context can be made for the memory DC.
            if (glContext == new IntPtr(0))
            {
                Gdi.DeleteObject(hbitmap);
                hbitmap = IntPtr.Zero;
                return null;
            }

            // all this for saving the current OpenGL context to restore it later on:
            currentDC = Wgl.wglGetCurrentDC();
            // The current DC and context are kept in fields so the screen context can be made
            // current again after the off-screen draw.
            previousContext = Wgl.wglGetCurrentContext();

            Wgl.wglMakeCurrent(memoryDc, glContext);


            {
                // Prints get a white background, and the old colour waits in memBackColor until
                // the end. Fonts, textures and GL state are rebuilt because they belong to a GL
                // context and the new one starts empty.
                memBackColor = drawArea.DocInter.BackGroundColor;
                drawArea.DocInter.BackGroundColor = Color.White;
                InitializeGl();
                ReloadTextures();
                drawArea.DocInter.ReCreateFontDC();

                // A copy, not a reference, of the view matrix; it is assigned back after
                // RenderScreenScene, so the print leaves Object16form as it was.
                double[] formMemory = (double[])view.Object16form.Clone();


                view = drawArea.ActiveView;

                if (!zoomWindow)
                {
                    Point3D newP2;
                    Point3D newP1;

                    // Unprojects two corners sharing p2.x at depth 0.5 to measure the area's
                    // height in world units; the next pair shares p2.y and gives the width.
                    newP2 = GetWorldPoint(new Point3D(p2.x, p2.y, 0.5));
                    newP1 = GetWorldPoint(new Point3D(p2.x, p1.y, 0.5));

                    tempH = newP2.Distance(newP1);

                    newP2 = GetWorldPoint(new Point3D(p2.x, p2.y, 0.5));
                    newP1 = GetWorldPoint(new Point3D(p1.x, p2.y, 0.5));

                    tempW = newP2.Distance(newP1);

                    // The larger world side is returned through PrinterAttWorldLen, just as the
                    // larger pixel side was matched to the printer width.
                    modelT = 1;
                    if (tempH > tempW)
                    {
                        modelT = tempH;
                    }
                    else
                    {
                        modelT = tempW;
                    }
                    PrinterAttWorldLen = modelT;

                    // Rebuilds the same projection as SetupViewport, now inside the off-screen
                    // context and at the truncated print size.
                    Gl.glViewport(0, 0, (int)PrinterWidth, (int)PrinterHeight);
                    Gl.glMatrixMode(Gl.GL_PROJECTION);
                    Gl.glLoadIdentity();



                    if (view.Projection == ProjType.Orthographic)
                    {
                        orthographic((int)PrinterWidth, (int)PrinterHeight);
                        Gl.glMatrixMode(Gl.GL_MODELVIEW);
                        Gl.glLoadIdentity();
                        Gl.glMultMatrixd(view.Object16form);
                    }
                    else
                    {
                        // For perspective, the view's SetPerspective matrix is multiplied first
                        // and glFrustum is then applied from m_rcFull and the view's near and far
                        // planes.
                        int left = view.X;
                        int bttom = view.Y;
                        int width = view.Width - this.viewportInset - this.viewportInset;
                        int height = view.Height - this.viewportInset - this.viewportInset;
                        double viewRatio = width / (double)height;
                        double[] mat = view.SetPerspective();


                        Gl.glMultMatrixd(mat);
                        Gl.glFrustum(view.m_rcFull.left, view.m_rcFull.right, view.m_rcFull.top, view.m_rcFull.bottom, view.zNear, view.zFar);
                        Gl.glMatrixMode(Gl.GL_MODELVIEW);
                        Gl.glLoadIdentity();
                        Gl.glMultMatrixd(view.Object16form);
                    }
                    // From here on the shared matrix and viewport fields hold the print-size
                    // values instead of the screen ones; this method does not put the screen
                    // values back.
                    Gl.glGetDoublev(Gl.GL_MODELVIEW_MATRIX, modelViewMatrix);
                    Gl.glGetDoublev(Gl.GL_PROJECTION_MATRIX, projectionMatrix);
                    Gl.glGetIntegerv(Gl.GL_VIEWPORT, cachedViewport);

                    // The corners are read again in the print context and handed to ZoomWindow in
                    // swapped order, p2 first and then p1.
                    view.GetMaxMinWin(ref p1, ref p2, true);
                    view.ZoomWindow(new Point2D(p2.x, p2.y), new Point2D(p1.x, p1.y));

                }
                else
                {
                    // The drag corners are unprojected at depth 0.5 before the print-size matrices
                    // are built; the distance between them, the rectangle's diagonal, is reported
                    // as PrinterAttWorldLen.
                    Point3D p0 = GetWorldPoint(new Point3D(drawArea.DocInter.c_down.x, drawArea.DocInter.c_down.y, 0.5));
                    Point3D p10 = GetWorldPoint(new Point3D(drawArea.DocInter.c_last.x, drawArea.DocInter.c_last.y, 0.5));
                    PrinterAttWorldLen = p0.Distance(p10);

                    Gl.glViewport(0, 0, (int)PrinterWidth, (int)PrinterHeight);
                    Gl.glMatrixMode(Gl.GL_PROJECTION);
                    Gl.glLoadIdentity();

                    if (view.Projection == ProjType.Orthographic)
                    {
                        orthographic((int)PrinterWidth, (int)PrinterHeight);
                        Gl.glMatrixMode(Gl.GL_MODELVIEW);
                        Gl.glLoadIdentity();
                        Gl.glMultMatrixd(view.Object16form);
                    }
                    else
                    {
                        int left = view.X;
                        int bttom = view.Y;
                        int width = view.Width - this.viewportInset - this.viewportInset;
                        int height = view.Height - this.viewportInset - this.viewportInset;
                        double viewRatio = width / (double)height;
                        double[] mat = view.SetPerspective();

                        Gl.glMultMatrixd(mat);
                        Gl.glFrustum(view.m_rcFull.left, view.m_rcFull.right, view.m_rcFull.top, view.m_rcFull.bottom, view.zNear, view.zFar);
                        Gl.glMatrixMode(Gl.GL_MODELVIEW);
                        Gl.glLoadIdentity();
                        Gl.glMultMatrixd(view.Object16form);
                    }
                    Gl.glGetDoublev(Gl.GL_MODELVIEW_MATRIX, modelViewMatrix);
                    Gl.glGetDoublev(Gl.GL_PROJECTION_MATRIX, projectionMatrix);
                    Gl.glGetIntegerv(Gl.GL_VIEWPORT, cachedViewport);

                    // The world corners are projected back with the print-size matrices and
                    // written into c_down and c_last, so the document's drag rectangle stays in
                    // print-viewport coordinates after this call.
                    Point3D p00 = GetWindowPoint(new Point3D(p0.x, p0.y, p0.z), true);
                    Point3D p11 = GetWindowPoint(new Point3D(p10.x, p10.y, p10.z), true);
                    drawArea.DocInter.c_down = p00;
                    drawArea.DocInter.c_last = p11;
                    view.ZoomWindow(drawArea.GetWindowPoint(drawArea.DocInter.c_down).To2D, drawArea.GetWindowPoint(drawArea.DocInter.c_last).To2D);

                }

                // ImmediateMode is true only while this draw runs, and glFlush is issued before
                // the context is unbound so pending drawing reaches the DIB.
                ImmediateMode = true;
                RenderScreenScene((int)PrinterWidth, (int)PrinterHeight, true);
                Gl.glFlush();
                ImmediateMode = false;
                view.Object16form = formMemory;

                // restore everything:
                Wgl.wglMakeCurrent(new IntPtr(0), new IntPtr(0));
                // The off-screen context is unbound before it is deleted, and only after that do
                // the saved screen DC and context become current again.
                Wgl.wglDeleteContext(glContext);
                Wgl.wglMakeCurrent(currentDC, previousContext);


            }

            float modelRationSave = bitmapInfo.Height / ((float)(bitmapInfo.Width));
            Size mSizeSave = new Size(0, 0);

            Bitmap bitImg = null;
            // If the DIB exists, it is first written as BMP to a file named by a resource string
            // and then copied into a managed Bitmap.
            if (hbitmap != IntPtr.Zero)
            {
                //let us save it to a file instead:
                SaveBitmap(hbitmap, Resources.ResourceStrings.GetString(4838), System.Drawing.Imaging.ImageFormat.Bmp);
                // The Bitmap(Image, int, int) constructor scales to the given size, so the copy is
                // stretched 5 rows taller than the DIB. The copy must be made here because the DIB
                // handle is deleted just below.
                using (Bitmap dibImage = Image.FromHbitmap(hbitmap))
                    bitImg = new Bitmap(dibImage, dibImage.Width, dibImage.Height + 5);
            }
            // Cleanup order: DestroyContexts runs, the DIB and memory DC are released and their
            // fields cleared, and InitializeContext runs before the screen GL state is rebuilt.
            DestroyContexts();

            Gdi.DeleteObject(hbitmap);
            hbitmap = IntPtr.Zero;

            DeleteDC(memoryDc);

            memoryDc = IntPtr.Zero;
            currentDC = IntPtr.Zero;
            InitializeContext();

            // The background colour goes back before InitializeGl, which passes it to
            // SetBackgroundColor, so the screen clear colour is the original again.
            drawArea.DocInter.BackGroundColor = memBackColor;
            InitializeGl();
            ReloadTextures();
            drawArea.DocInter.ReCreateFontDC();
            // If the DIB handle was zero, bitImg is still null here and is wrapped as it is.
            var img = new ImageGeneral(bitImg);

            return  img;
        }



        /// <summary>
        /// Sets a w-by-h viewport, the view's projection and its Object16form modelview in whatever
        /// GL context is current. PrintingEx uses it to size the screen context to the printer
        /// before reading the model's window extent.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void SetupViewport(int w, int h)
        {
            sdViewport view = drawArea.ActiveView;
            Gl.glViewport(0, 0, w, h);
            Gl.glMatrixMode(Gl.GL_PROJECTION);
            Gl.glLoadIdentity();



            // Orthographic views get their projection from orthographic(w, h). Both branches end
            // by resetting the modelview to identity and multiplying in the view matrix, which
            // leaves GL_MODELVIEW current for the caller.
            if (view.Projection == ProjType.Orthographic)
            {
                orthographic(w, h);
                Gl.glMatrixMode(Gl.GL_MODELVIEW);
                Gl.glLoadIdentity();
                Gl.glMultMatrixd(view.Object16form);
            }
            else
            {
                double zNear1;
                double zFar1;


                int left = view.X;
                int bttom = view.Y;
                int width = view.Width - this.viewportInset - this.viewportInset;
                int height = view.Height - this.viewportInset - this.viewportInset;
                double viewRatio = width / (double)height;
                double[] mat = view.SetPerspective();


                // Perspective: the projection is SetPerspective's matrix followed by a frustum
                // built from m_rcFull and the view's near and far distances.
                Gl.glMultMatrixd(mat);


                zNear1 = view.zNear;
                zFar1 = view.zFar;


                Gl.glFrustum(view.m_rcFull.left, view.m_rcFull.right, view.m_rcFull.top, view.m_rcFull.bottom, zNear1, zFar1);


                Gl.glMatrixMode(Gl.GL_MODELVIEW);
                Gl.glLoadIdentity();
                Gl.glMultMatrixd(view.Object16form);

            }
        }
        #region printHatchPattern
        /// <summary>
        /// Renders a hatch preview of width1 by height1 pixels into an off-screen DIB, with the
        /// same context switch and white background as PrintingEx. It skips the model extent logic,
        /// the file save and the 5 extra rows, and returns null if the memory DC or GL context
        /// cannot be created.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IImageGeneral PrintHatchPattern(double width1, double height1, double sizeFrame)
        {
            {
                // The sizes are truncated to whole pixels; a zero width makes modelRatio infinite
                // or NaN, so the sizes must be at least 1 by 1.
                Rectangle drawRegion = new Rectangle(0, 0, (int)width1, (int)height1);
                float modelRatio = drawRegion.Height / (float)drawRegion.Width;
                Color memBackColor;

                viewSize = new Size(drawRegion.Width, drawRegion.Height);

                Size videoResoluton = new Size(0, 0);
                Boolean bFullSize = false;

                if (bFullSize)
                {
                    videoResoluton.Width = drawRegion.Width;
                    videoResoluton.Height = drawRegion.Height;
                }
                else
                {
                    if (viewSize.Height > modelRatio * viewSize.Width)
                    {
                        videoResoluton.Width = viewSize.Width;
                        videoResoluton.Height = (int)(modelRatio * viewSize.Width);
                    }
                    else
                    {
                        videoResoluton.Width = (int)(viewSize.Height / modelRatio);
                        videoResoluton.Height = viewSize.Height;
                    }
                }
                bitmapInfo = new BitmapInfoHeader();
                bitmapInfo.Size = 40;
                bitmapInfo.Width = videoResoluton.Width;
                bitmapInfo.Height = videoResoluton.Height;
                bitmapInfo.Planes = 1;
                bitmapInfo.BitCount = 24;
                bitmapInfo.Compression = 0;
                bitmapInfo.ImageSize = videoResoluton.Width * videoResoluton.Height * 3;

                // This DIB is created without a reference DC; the memory DC and context steps then
                // follow as in PrintingEx.
                IntPtr hbitmap = CreateDIBSection(IntPtr.Zero, bitmapInfo, 0, out bitsPointer, IntPtr.Zero, 0);
                User.ReleaseDC(windowHandle, DeviceContext);

                // and a memory device context:
                memoryDc = CreateCompatibleDC(IntPtr.Zero);
                if (memoryDc == new IntPtr(0))
                {
                    Gdi.DeleteObject(hbitmap);
                    hbitmap = IntPtr.Zero;
                    return null;
                }

                Gdi.SelectObject(memoryDc, hbitmap);
                set_pixel(memoryDc);
                // the OpenGL context for it:

                glContext = Wgl.wglCreateContext(memoryDc);
                if (glContext == new IntPtr(0))
                {
                    Gdi.DeleteObject(hbitmap);
                    hbitmap = IntPtr.Zero;
                    return null;
                }

                // all this for saving the current OpenGL context to restore it later on:
                currentDC = Wgl.wglGetCurrentDC();
                previousContext = Wgl.wglGetCurrentContext();

                Wgl.wglMakeCurrent(memoryDc, glContext);


                {
                    memBackColor = drawArea.DocInter.BackGroundColor;
                    drawArea.DocInter.BackGroundColor = Color.White;
                    InitializeGl();
                    ReloadTextures();
                    drawArea.DocInter.ReCreateFontDC();
                    // DrawHatchPreview draws at the same integer size the bitmap was built from.
                    DrawHatchPreview((int)width1, (int)height1);

                    // restore everything:
                    Wgl.wglMakeCurrent(new IntPtr(0), new IntPtr(0));
                    Wgl.wglDeleteContext(glContext);
                    Wgl.wglMakeCurrent(currentDC, previousContext);



                }
                float modelRationSave = bitmapInfo.Height / ((float)(bitmapInfo.Width));
                Size mSizeSave = new Size(0, 0);

                Bitmap bitImg = null;
                if (hbitmap != IntPtr.Zero)
                {
                    // The copy keeps the DIB's own size and is taken before the DIB handle is
                    // deleted.
                    using (Bitmap dibImage = Image.FromHbitmap(hbitmap))
                        bitImg = new Bitmap(dibImage, dibImage.Width, dibImage.Height);
                }

                DestroyContexts();

                Gdi.DeleteObject(hbitmap);
                hbitmap = IntPtr.Zero;

                DeleteDC(memoryDc);

                memoryDc = IntPtr.Zero;
                currentDC = IntPtr.Zero;
                InitializeContext();

                drawArea.DocInter.BackGroundColor = memBackColor;
                InitializeGl();
                ReloadTextures();
                drawArea.DocInter.ReCreateFontDC();
                var pImage = new ImageGeneral(bitImg);

                return pImage;
            }
        }
        #endregion
        /// <summary>
        /// Loads one font file as five FTGL font kinds into ftglFonts slots 0 to 4 and sets each to
        /// face size 50. It then asks the outline font for a sample string's bounding box, logging
        /// every step to the console.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeFonts(string fontPath)
        {
            Console.WriteLine("Loading font: [{0}]", fontPath);

            // Load the five types of font
            ftglFonts[0] = new OutlineFont(fontPath);
            ftglFonts[1] = new TextureFont(fontPath);
            ftglFonts[2] = new PolygonFont(fontPath);
            ftglFonts[3] = new BitmapFont(fontPath);
            ftglFonts[4] = new PixmapFont(fontPath);





            Console.WriteLine("Setting face size to 50 points");
            uint fontSize = 50;
            ftglFonts[0].FaceSize(fontSize);
            ftglFonts[1].FaceSize(fontSize);
            ftglFonts[2].FaceSize(fontSize);
            ftglFonts[3].FaceSize(fontSize);
            ftglFonts[4].FaceSize(fontSize);






            Console.WriteLine("Getting the bounding box of our text");

            // BBox for the first font

            float llx = 0.0f, lly = 0.0f, llz = 0.0f;
            float urx = 0.0f, ury = 0.0f, urz = 0.0f;
            // The lower-left and upper-right box corners come back through the six ref floats.
            ftglFonts[0].BBox("J. Q. Doe", ref llx, ref lly, ref llz, ref urx, ref ury, ref urz);




        }
        /// <summary>
        /// Sets up fixed-function GL state for whichever context is current; the printing methods
        /// call it once in the off-screen context and again after the screen context returns. It
        /// also resets the navigation matrices and Movement, and refreshes useBitmapRendering and
        /// the driver strings.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void InitializeGl()
        {


            BuildFont();

            // Stencil clear value 0, with the document background as the clear colour; the
            // printing methods change BackGroundColor before calling here to get a white print.
            Gl.glClearStencil(0);
            SetBackgroundColor(drawArea.DocInter.BackGroundColor);


            Gl.glEnable(Gl.GL_DEPTH_TEST);

            // GL_NORMALIZE rescales normals to unit length after the modelview transform, so
            // scaled geometry still lights correctly.
            Gl.glEnable(Gl.GL_NORMALIZE);


            // Each call generates new texture names into the given arrays: one each for depth,
            // blur and shadow, and two for the view textures.
            Gl.glGenTextures(1, DepthTexture);
            Gl.glGenTextures(1, BlurTexture);
            Gl.glGenTextures(1, ShadowTexture);
            Gl.glGenTextures(2, ViewTextures);


            // This flag selects the RenderOffScreenImage path at the top of PrintingEx; its value
            // depends on the context that was current when InitializeGl last ran.
            useBitmapRendering = Gl.IsExtensionSupported(Resources.ResourceStrings.GetString(3740));


            // Identity is loaded into the current matrix, and the modelview is then read into the
            // four navigation matrices; they come out as identity only when GL_MODELVIEW is the
            // current mode.
            Gl.glLoadIdentity();

            Gl.glGetDoublev(Gl.GL_MODELVIEW_MATRIX, sceneMatrix);
            Gl.glGetDoublev(Gl.GL_MODELVIEW_MATRIX, rotationMatrix);
            Gl.glGetDoublev(Gl.GL_MODELVIEW_MATRIX, panMatrix);
            Gl.glGetDoublev(Gl.GL_MODELVIEW_MATRIX, zoomMatrix);
            Movement = ViewNavigation.NONE;

            // Shininess 100, inside GL's 0 to 128 range, gives fairly tight highlights on front
            // and back faces; colour comes from glColor because GL_COLOR_MATERIAL is enabled
            // below.
            float[] mat_shininess = { 100.0f };

            Gl.glMaterialfv(Gl.GL_FRONT_AND_BACK, Gl.GL_SHININESS, mat_shininess);

            // Back faces are lit too, with reversed normals, and specular highlights use the real
            // eye position rather than a viewer at infinity.
            Gl.glLightModeli(Gl.GL_LIGHT_MODEL_TWO_SIDE, Gl.GL_TRUE);

            Gl.glLightModeli(Gl.GL_LIGHT_MODEL_LOCAL_VIEWER, Gl.GL_TRUE);

            Gl.glShadeModel(Gl.GL_SMOOTH);

            Gl.glEnable(Gl.GL_COLOR_MATERIAL);
            // With LEQUAL, a fragment at the same depth as the stored one passes, so geometry
            // drawn twice at one depth shows the later pass.
            Gl.glDepthFunc(Gl.GL_LEQUAL);

            Gl.glHint(Gl.GL_PERSPECTIVE_CORRECTION_HINT, Gl.GL_NICEST);
            Gl.glEnable(Gl.GL_DEPTH_TEST);

            // Reads the vendor, version and renderer strings of the context that is now current.
            ReadGlInfo();





        }
        /// <summary>
        /// Switches two-sided lighting on or off; with it off, back faces are lit with their
        /// unflipped front normals.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetLightTwoSide(bool sts)
        {
            if (sts)
            {
                Gl.glLightModeli(Gl.GL_LIGHT_MODEL_TWO_SIDE, Gl.GL_TRUE);

            }
            else
            {
                Gl.glLightModeli(Gl.GL_LIGHT_MODEL_TWO_SIDE, Gl.GL_FALSE);

            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void SetLightPosition()
        {
            // A w of 0 makes LIGHT0 directional, shining from +z. GL transforms the direction by
            // the modelview current at the time of the call, so with identity loaded the light
            // stays fixed to the eye.
            Gl.glLightfv(Gl.GL_LIGHT0, Gl.GL_POSITION, new float[] { 0, 0, 1, 0 });
        }





        /// <summary>
        /// The managed copy keeps the image's size and is saved in the requested format; both
        /// Bitmaps are disposed, while the hbitmap stays owned by the caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void SaveBitmap(IntPtr hbitmap, string fileName, System.Drawing.Imaging.ImageFormat myFormat)
        {
            //Load from windows handle and save to file with the given file name
            using (Bitmap dibImage = Image.FromHbitmap(hbitmap))
            using (Bitmap b1 = new Bitmap(dibImage, dibImage.Width, dibImage.Height))
                b1.Save(fileName, myFormat);
        }

        /// <summary>
        /// Tessellation begin callback: it starts a primitive of the type the tessellator passes,
        /// and EndPrimitive closes it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void BeginPrimitive(int tessType)
        {
            Gl.glBegin(tessType);		// create next tessellated primitive
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void CopyVector3(double[] coords, double[] vertexData, float[] weight, double[] dataOut)
        {
            dataOut = new double[] { coords[0], coords[1], coords[2] };
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void EndPrimitive()
        {
            Gl.glEnd();						// end of this tessellated primitive
        }
        //Callback for tessellation errors
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ExitOnGlError(int errorCode)
        {
            // Tessellation error callback: it prints the GLU error text and ends the whole process
            // with exit code 1.
            Console.WriteLine("Error: {0}", Glu.gluErrorString(errorCode));
            Environment.Exit(1);
        }
        /// <summary>
        /// Vertex callback that draws every tessellated vertex in white.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void DrawWhiteVertex(double[] vertex)
        {
            Gl.glColor3f(1.0f, 1.0f, 1.0f);
            Gl.glVertex3dv(vertex);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void SyncListPair(ArrayList list, ArrayList addedList)
        {
        }




        /// <summary>
        /// Stores the driver strings in GlVendor, GlVersion and GlRenderer, cutting the version
        /// down to its first two separator-delimited parts.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ReadGlInfo()
        {
            GlVendor = Gl.glGetString(Gl.GL_VENDOR);
            GlVersion = Gl.glGetString(Gl.GL_VERSION);
            GlRenderer = Gl.glGetString(Gl.GL_RENDERER);

            if (GlVendor != null) GlVendor.ToLower().Contains(Resources.ResourceStrings.GetString(5066));

            try
            {
                // The separator is a single character read from the resource table, and char.Parse
                // throws if that string is not exactly one character. A version with parts A, B
                // and C becomes A, separator, B.
                string[] version = GlVersion.Split(new char[] { char.Parse(Resources.ResourceStrings.GetString(5080)) });
                GlVersion = version[0] + Resources.ResourceStrings.GetString(5080) + version[1];
            }
            catch
            {
                // Any failure, including a null version or one with fewer than two parts, replaces
                // the version with a fallback resource string.
                GlVersion = Resources.ResourceStrings.GetString(5086);
            }

        }
        /// <summary>
        /// Flattens a 4x4 matrix with Past4x4to16MatrixOpenGL and multiplies it onto the current GL
        /// matrix; MultMatrix differs only in flattening with Past4x4to16Matrix.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void MultMatrix44(double[,] matrixUCS)
        {
            double[] matrixUCS16 = new double[16];
            sdMatrix.Past4x4to16MatrixOpenGL(matrixUCS, matrixUCS16);
            Gl.glMultMatrixd(matrixUCS16);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void MultMatrix(double[,] matrixUCS)
        {
            double[] matrixUCS16 = new double[16];
            sdMatrix.Past4x4to16Matrix(matrixUCS, matrixUCS16);
            Gl.glMultMatrixd(matrixUCS16);
        }
        /// <summary>
        /// glMultMatrixd reads the 16 elements in column-major order.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void MultMatrix16(double[] matrixUCS)
        {
            Gl.glMultMatrixd(matrixUCS);
        }
        /// <summary>
        /// This and the following wrappers act on whichever GL matrix mode is current.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LoadIdentity()
        {
            Gl.glLoadIdentity();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Translate(double x, double y, double z)
        {
            Gl.glTranslated(x, y, z);

        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Rotate(double angle, double x, double y, double z)
        {
            Gl.glRotated(angle, x, y, z);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Scale(double x, double y, double z)
        {
            Gl.glScaled(x, y, z);

        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void glFrustum(double left, double right, double top, double bottom, double near, double far)
        {
            Gl.glFrustum(left, right, top, bottom, near, far);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void gluPerspective(double fov, double aspect_ratio, double near, double far)
        {
            Glu.gluPerspective(fov, aspect_ratio, near, far);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void gluLookAt(double eyeX, double eyeY, double eyeZ, double centerX, double centerY, double centerZ, double upX, double upY, double upZ)
        {
            Glu.gluLookAt(eyeX, eyeY, eyeZ, centerX, centerY, centerZ, upX, upY, upZ);
        }
        /// <summary>
        /// Returns a fresh copy of the modelview matrix, whichever matrix mode is current.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public double[] GetCurrentMatrix()
        {
            double[] mat = new double[16];
            Gl.glGetDoublev(Gl.GL_MODELVIEW_MATRIX, mat);
            return mat;
        }


        /// <summary>
        /// Rewrites mat in place so the centre of the drawing's objects maps to the origin: the
        /// result is mat followed by a translation by minus the point where mat sends that centre.
        /// Example: mat is identity and the centre is (1,2,3), so memMat's translation is (1,2,3)
        /// and the result is a translation by (-1,-2,-3).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ApplyCenteredMatrix(sdDrawArea drawArea, double[] mat)
        {



            #region rotation around center

            double[] memMat = new double[16];


            // Push and pop keep the helper product, mat times the centre translation, out of the
            // current matrix; memMat keeps its translation column, which is where mat sends the
            // centre.
            Gl.glPushMatrix();

            Gl.glLoadIdentity();

            // SpherePoint keeps the object centre after this call.
            SpherePoint = drawArea.GetCtrOfObjects();


            // La matrice que l'on veut detriut au GL en dernier, doit figurer AU DEBUT...(!?), d'ou le
            Gl.glMultMatrixd(mat);


            Gl.glTranslated(SpherePoint.x, SpherePoint.y, SpherePoint.z);

            Gl.glGetDoublev(Gl.GL_MODELVIEW_MATRIX, memMat);

            Gl.glPopMatrix();


            Gl.glLoadIdentity();

            // Elements 12 to 14 form the translation column of a column-major GL matrix.
            Gl.glTranslated(-memMat[12], -memMat[13], -memMat[14]);

            Gl.glMultMatrixd(mat);


            // The result is read back from the modelview, so GL_MODELVIEW must be the current mode
            // for mat to receive it; the result also stays loaded in GL.
            Gl.glGetDoublev(Gl.GL_MODELVIEW_MATRIX, mat);

            #endregion
        }

        /// <summary>
        /// Sets the current matrix to identity and copies it into mat. Like the other view presets,
        /// it assumes GL_MODELVIEW is current and leaves the preset loaded in GL.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void TopView(double[] mat)
        {
            Gl.glLoadIdentity();
            Gl.glGetDoublev(Gl.GL_MODELVIEW_MATRIX, mat);

        }
        /// <summary>
        /// mat ends as a 180-degree rotation about y; the second read overwrites the first.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void BottomView(double[] mat)
        {

            Gl.glLoadIdentity();
            Gl.glGetDoublev(Gl.GL_MODELVIEW_MATRIX, mat);
            Gl.glRotatef(180, 0, 1, 0);
            Gl.glGetDoublev(Gl.GL_MODELVIEW_MATRIX, mat);
        }
        /// <summary>
        /// mat ends as identity rotated 90 degrees about -x and then 90 degrees about z; in GL's
        /// post-multiply order, the z rotation applies to vertices first.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LeftView(double[] mat)
        {
            Gl.glLoadIdentity();
            Gl.glGetDoublev(Gl.GL_MODELVIEW_MATRIX, mat);
            Gl.glRotatef(90, -1, 0, 0);
            Gl.glRotatef(90, 0, 0, 1);
            Gl.glGetDoublev(Gl.GL_MODELVIEW_MATRIX, mat);
        }
    }

}
