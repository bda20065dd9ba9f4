using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Runtime.CompilerServices;
using norvoTia.Diagnostics;
using norvoTia.External.Rendering;
using norvoTia.Main;
using norvoTia.sdGeometry;
using norvoTia.Utility;
using norvoTia.View;
using OpenGl;
using Platform.Windows;

namespace norvoTia.RenderEngine
{
	/// <summary>
	/// Images of the document (SaveImage, printing) and the helpers of the off-screen renders:
	/// frame read-back, the memory DC's pixel format, the background and overlay box.
	/// </summary>
	public partial class sdRender : IRenderer
	{
		#region images

		/// <summary>Same as the overload with IsPrinting, for a screen image (IsPrinting false).</summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public IImageGeneral SaveImage(sdBox boundBox, int PageWidth, int PageHeight, ref int PrinterAttWidth, ref int PrinterAttHeight, ref double PrinterAttWorldLen)
		{
			return this.SaveImage(boundBox, PageWidth, PageHeight, false, ref PrinterAttWidth, ref PrinterAttHeight, ref PrinterAttWorldLen);
		}

		/// <summary>Writes the current frame of the draw area to filename (bitmap format).</summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SaveAsImage(string filename)
		{
			Gl.glReadBuffer(Gl.GL_BACK);
			this.SaveScreenshot(filename, new Rectangle(0, 0, this.drawArea.Width, this.drawArea.Height));
		}

		/// <summary>
		/// Reads the width x height frame at the lower-left corner of the read buffer into a
		/// 24-bit bitmap, turned upright (GL rows run bottom-up).
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal Bitmap ReadFrame(int width, int height)
		{
			Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb);
			BitmapData data = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
			// Bitmap rows are padded to four bytes, which is what pack alignment 4 gives.
			Gl.glPixelStorei(Gl.GL_PACK_ALIGNMENT, 4);
			Gl.glReadPixels(0, 0, width, height, Gl.GL_BGR_EXT, Gl.GL_UNSIGNED_BYTE, data.Scan0);
			bitmap.UnlockBits(data);
			bitmap.RotateFlip(RotateFlipType.RotateNoneFlipY);
			return bitmap;
		}

		/// <summary>
		/// Renders the active view off-screen into a frame buffer of exactly width x height and
		/// reads it back. Returns null when the frame buffer cannot be made, so SaveImage falls
		/// back to the DIB path.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal Image RenderOffScreenImage(sdBox boundBox, int width, int height, bool IsPrinting, ref double PrinterAttWorldLen)
		{
			return this.RenderToImage(boundBox, width, height, IsPrinting, true, ref PrinterAttWorldLen);
		}

		/// <summary>
		/// Renders the active view into the window's back buffer at the largest size of the
		/// page's aspect that fits the window, reads it back and scales it to width x height.
		/// Used when frame buffers are missing or the page exceeds the GL size limits.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal Image RenderBackBufferImage(sdBox boundBox, int width, int height, bool IsPrinting, ref double PrinterAttWorldLen)
		{
			return this.RenderToImage(boundBox, width, height, IsPrinting, false, ref PrinterAttWorldLen);
		}

		/// <summary>
		/// Shared body of the two image renders. The view is zoomed to boundBox (when given) on
		/// a white background; PrinterAttWorldLen receives the world length across the image
		/// width. The view matrix and background colour are restored before returning.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private Image RenderToImage(sdBox boundBox, int width, int height, bool IsPrinting, bool offScreen, ref double PrinterAttWorldLen)
		{
			sdViewport view = this.drawArea.ActiveView;
			int renderWidth = width;
			int renderHeight = height;
			if (!offScreen)
			{
				double scale = Math.Min(1.0, Math.Min((double)this.drawArea.Width / width, (double)this.drawArea.Height / height));
				renderWidth = Math.Max(1, (int)(width * scale));
				renderHeight = Math.Max(1, (int)(height * scale));
			}

			if (offScreen)
			{
				// The frame buffers exist only on the legacy context path (InitializeContext).
				if (this.ColorFrameBuffer == null || !this.ColorFrameBuffer.InitializeColor(renderWidth, renderHeight))
				{
					return null;
				}
			}

			double[] savedForm = (double[])view.Object16form.Clone();
			Color previousBackColor = this.drawArea.DocInter.BackGroundColor;
			this.drawArea.DocInter.BackGroundColor = Color.White;

			// The box corners are taken to window coordinates of the screen view, the space
			// ZoomWindow works in, before the projection is changed for the image.
			if (boundBox != null)
			{
				Point3D corner0 = this.GetWindowPointEx(boundBox.min, view);
				Point3D corner1 = this.GetWindowPointEx(boundBox.max, view);
				view.ZoomWindow(new Point2D(corner0.x, corner0.y), new Point2D(corner1.x, corner1.y));
			}

			if (offScreen)
			{
				this.ColorFrameBuffer.Attach();
			}
			else
			{
				Gl.glDrawBuffer(Gl.GL_BACK);
			}

			this.SetupViewport(renderWidth, renderHeight);
			this.UpdateCurrentMatrix();
			Point3D left = this.GetWorldPoint(new Point3D(0.0, 0.0, 0.5));
			Point3D right = this.GetWorldPoint(new Point3D(renderWidth, 0.0, 0.5));
			PrinterAttWorldLen = left.Distance(right);

			this.ImmediateMode = true;
			this.PrintTraditional = true;
			this.RenderScreenScene(renderWidth, renderHeight, IsPrinting);
			Gl.glFinish();
			if (!offScreen)
			{
				Gl.glReadBuffer(Gl.GL_BACK);
			}
			Bitmap frame = this.ReadFrame(renderWidth, renderHeight);
			this.ImmediateMode = false;
			this.PrintTraditional = false;

			if (offScreen)
			{
				this.ColorFrameBuffer.Detach();
			}
			view.Object16form = savedForm;
			this.drawArea.DocInter.BackGroundColor = previousBackColor;

			if (renderWidth == width && renderHeight == height)
			{
				return frame;
			}
			Bitmap image = new Bitmap(width, height, PixelFormat.Format24bppRgb);
			using (Graphics g = Graphics.FromImage(image))
			{
				g.InterpolationMode = InterpolationMode.HighQualityBicubic;
				g.DrawImage(frame, 0, 0, width, height);
			}
			frame.Dispose();
			return image;
		}

		#endregion

		#region memory device context

		/// <summary>
		/// Sets a pixel format that draws into a bitmap with OpenGL on the memory DC, as
		/// wglCreateContext needs before it can make a context for it.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void set_pixel(IntPtr hdc)
		{
			Gdi.PIXELFORMATDESCRIPTOR pfd = new Gdi.PIXELFORMATDESCRIPTOR();
			pfd.nSize = (short)System.Runtime.InteropServices.Marshal.SizeOf(pfd);
			pfd.nVersion = 1;
			// 0x08 is PFD_DRAW_TO_BITMAP and 0x10 PFD_SUPPORT_GDI; no double buffer for a bitmap.
			pfd.dwFlags = 0x08 | PixelFormatDescriptorFlags.PFD_SUPPORT_OPENGL | 0x10;
			pfd.iPixelType = PixelType.PFD_TYPE_RGBA;
			pfd.cColorBits = 24;
			pfd.cDepthBits = this.depthBits;
			pfd.cStencilBits = this.stencilBits;
			pfd.iLayerType = PixelFormatPlanes.PFD_MAIN_PLANE;
			int format = Gdi.ChoosePixelFormat(hdc, ref pfd);
			Gdi.SetPixelFormat(hdc, format, ref pfd);
		}

		/// <summary>
		/// Creates the 24-bit DIB section described by bmi; bits receives its pixel memory.
		/// </summary>
		private static IntPtr CreateDIBSection(IntPtr hdc, BitmapInfoHeader bmi, int usage, out IntPtr bits, IntPtr section, int offset)
		{
			return Gdi.CreateDIBSection(hdc, bmi.Width, bmi.Height, bmi.BitCount, out bits);
		}

		private static IntPtr CreateCompatibleDC(IntPtr hdc)
		{
			return Gdi.CreateCompatibleDC(hdc);
		}

		private static bool DeleteDC(IntPtr hdc)
		{
			return Gdi.DeleteDC(hdc);
		}

		/// <summary>
		/// Reads the GL error flag and logs it with the place it was checked at (where).
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void LogGlError(string where)
		{
			int error = Gl.glGetError();
			if (error != 0)
			{
				this.lastErrorCode = error;
				new BugLogger(where + error.ToString());
			}
		}

		#endregion

		#region background and overlay box

		/// <summary>
		/// Works out the world rectangle the current orthographic view box covers (the same
		/// extents as orthographic: the shorter side spans ±OrthoSize) and returns it in
		/// overlayBox, for the overlay to lay itself out against. With DrawBoundBox set, outside a
		/// capture, it also fills that box at the far depth with the background gradient,
		/// BottomColor at the bottom and TopColor at the top; a capture keeps the plain clear
		/// colour.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void GetOverlayBox(out sdBox overlayBox, bool capturing, bool DrawBoundBox)
		{
			int[] viewport = new int[4];
			Gl.glGetIntegerv(Gl.GL_VIEWPORT, viewport);
			Point2D half = this.OrthoHalfSize(viewport[2], viewport[3]);
			double left = -half.x, right = half.x, bottom = -half.y, top = half.y;
			overlayBox = new sdBox(new Point3D(right, top, 0.0), new Point3D(left, bottom, 0.0));

			if (DrawBoundBox && !capturing)
			{
				Color topColor = this.drawArea.BackgroundColor.TopColor;
				Color bottomColor = this.drawArea.BackgroundColor.BottomColor;
				double depth = -this.DEPTH;
				Gl.glDisable(Gl.GL_LIGHTING);
				Gl.glDisable(Gl.GL_TEXTURE_2D);
				Gl.glDepthMask(Gl.GL_FALSE);
				Gl.glBegin(Gl.GL_QUADS);
				Gl.glColor3f(bottomColor.R / 255f, bottomColor.G / 255f, bottomColor.B / 255f);
				Gl.glVertex3d(left, bottom, depth);
				Gl.glVertex3d(right, bottom, depth);
				Gl.glColor3f(topColor.R / 255f, topColor.G / 255f, topColor.B / 255f);
				Gl.glVertex3d(right, top, depth);
				Gl.glVertex3d(left, top, depth);
				Gl.glEnd();
				Gl.glDepthMask(Gl.GL_TRUE);
			}
		}

		/// <summary>
		/// Projection of the axis icon: one unit per pixel, with the origin axisSize pixels in
		/// from the lower-left corner of a width x height view, so the icon sits in that corner
		/// whatever the zoom.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void ApplyAxisIconProjection(int width, int height, double axisSize)
		{
			Gl.glMultMatrixd(this.OrthographicMatrix(-axisSize, width - axisSize, -axisSize, height - axisSize));
		}

		#endregion
	}
}
