/*
 * Draws texture-mapped quads as 2D overlays and writes a screen region to a bitmap file.
 * RenderPortionImage sets up an inset viewport, a scissor and an orthographic projection with
 * depth testing off, then calls DrawPortionQuad. DrawPortionQuad unprojects the image rectangle's
 * corners through the live GL matrices to get world vertices, and divides the same rectangle by
 * the image's saizView to get texture coordinates. Both quad drawers switch the texture
 * environment to decal while drawing and set it back to modulate afterwards. SaveScreenshot reads
 * pixels from the current read buffer into a bitmap, flips it upright and saves it as BMP.
 */
using System.Drawing;
using System.Drawing.Imaging;

using OpenGl;
using norvoTia.Main;
using norvoTia.View;
using norvoTia.sdGeometry;
using norvoTia.Frustum;
using norvoTia.Objects;

namespace norvoTia.RenderEngine
{
	public partial class sdRender
	{
		/// <summary>
		/// Draws one textured quad in which vertex k of A gets texture coordinate pt[k], so both
		/// arrays need at least four entries in the same winding order.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void DrawPortionView(Point3D[] pt, Point3D[] A, int ID)
		{

			OpenGl.Gl.glEnable(OpenGl.GlTarget.GL_TEXTURE_2D);
			// Decal mode shows the texture colour in place of the vertex colour for this quad;
			// modulate is set again after glEnd, so later drawing is tinted by vertex colour as
			// before.
			OpenGl.Gl.glTexEnvf(TextureEnvTarget.TEXTURE_ENV, TextureEnvParameter.TEXTURE_ENV_MODE, OpenGl.Gl.GL_DECAL);
			OpenGl.Gl.glBindTexture(OpenGl.GlTarget.GL_TEXTURE_2D, ID);

			OpenGl.Gl.glBegin(OpenGl.PrimitiveType.POLYGON);
			OpenGl.Gl.glTexCoord2d(pt[0].x, pt[0].y);
			OpenGl.Gl.glVertex3d(A[0].x, A[0].y, A[0].z);
			OpenGl.Gl.glTexCoord2d(pt[1].x, pt[1].y);
			OpenGl.Gl.glVertex3d(A[1].x, A[1].y, A[1].z);
			OpenGl.Gl.glTexCoord2d(pt[2].x, pt[2].y);
			OpenGl.Gl.glVertex3d(A[2].x, A[2].y, A[2].z);
			OpenGl.Gl.glTexCoord2d(pt[3].x, pt[3].y);
			OpenGl.Gl.glVertex3d(A[3].x, A[3].y, A[3].z);
			OpenGl.Gl.glEnd();
			OpenGl.Gl.glDisable(OpenGl.GlTarget.GL_TEXTURE_2D);
			OpenGl.Gl.glTexEnvf(TextureEnvTarget.TEXTURE_ENV, TextureEnvParameter.TEXTURE_ENV_MODE, OpenGl.Gl.GL_MODULATE);
		}

		///////////////////////////////////////////////////////////////////////////////
		///////////////////////////////////////////////////////////////////////////////
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal void RenderPortionImage(sdDrawArea a, norvoTia.Utility.sdPortionImage b)
		{
			// With depth testing off, the image draws over whatever is already in the buffer;
			// depth testing is turned back on at the end.
			Gl.glDisable(OpenGl.GlTarget.GL_DEPTH_TEST);
			int x, y, w, h;
			sdViewport view;
			view = a.ActiveView;
			// The view is shrunk by viewportInset on every side; for example, a view at (0,0)
			// sized 800x600 with an inset of 2 gives x=2, y=2, w=796, h=596.
			x = view.X + viewportInset;
			y = view.Y + viewportInset;
			w = view.Width - viewportInset - viewportInset;
			h = view.Height - viewportInset - viewportInset;
			EnableScissor();
			Gl.glScissor(x, y, w, h);
			Gl.glViewport(x, y, w, h);
			Gl.glMatrixMode(OpenGl.GlTarget.GL_PROJECTION);
			Gl.glLoadIdentity();
			orthographic(w, h);
			Gl.glMatrixMode(OpenGl.GlTarget.GL_MODELVIEW);
			Gl.glLoadIdentity();
			// DrawPortionQuad unprojects through the viewport and matrices set just above, so it
			// must come after them.
			DrawPortionQuad(a, b);
			DisableScissor();
			Gl.glEnable(OpenGl.GlTarget.GL_DEPTH_TEST);
		}

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal void DrawPortionQuad(sdDrawArea a, norvoTia.Utility.sdPortionImage b)
		{

			int[] viewport = new int[4];
			Gl.glGetIntegerv(OpenGl.GlTarget.GL_VIEWPORT, viewport);

			// Pushes the current matrix, which is model-view when called from RenderPortionImage,
			// and pops it after the quad.
			Gl.glPushMatrix();
			Gl.glLoadIdentity();
			// Vertices come from the image rectangle's corners in screen pixels, in the order
			// (X,Y), (X,Y+Height), (X+Width,Y+Height), (X+Width,Y); GetWorldPointEx flips y
			// against TopOffset and unprojects at window depth 0.
			Point3D[] tex = new Point3D[4];
			for (int k = 0; k < 4; k++)
			{
				tex[k] = new Point3D(0, 0, 0);
			}
			//$이미 로드를 완료한 이미지를 
			tex[0] = GetWorldPointEx(new Point3D(b.rect.X, b.rect.Y, 0));
			tex[1] = GetWorldPointEx(new Point3D(b.rect.X, b.rect.Y + b.rect.Height, 0));
			tex[2] = GetWorldPointEx(new Point3D(b.rect.X + b.rect.Width, b.rect.Y + b.rect.Height, 0));
			tex[3] = GetWorldPointEx(new Point3D(b.rect.X + b.rect.Width, b.rect.Y, 0));

			double BminY = (canvasHeight - viewport[3]) / (double)b.saizView;
			double BsizeX = viewport[2] / (double)b.saizView;

			//$ 실제 로드할 이미지의 영역
			Point3D[] B = new Point3D[4];
			for (int k = 0; k < 4; k++)
			{
				B[k] = new Point3D(0, 0, 0);
			}
			viewport[0] = (int)b.rect.X;
			viewport[1] = (int)b.rect.Y;
			viewport[2] = (int)b.rect.Width;
			viewport[3] = (int)b.rect.Height;
			float realHeight = b.saizView - TopOffset;
			float tempValue = viewport[1];
			// Texture coordinates are the same corners divided by saizView, with y measured down
			// from TopOffset: with saizView 512, TopOffset 600 and rect (0,100,200,50), corner 0
			// is (0, 500/512 ≈ 0.977) and corner 2 is (200/512 ≈ 0.391, 450/512 ≈ 0.879).
			B[0].x = (double)b.rect.X / b.saizView;
			B[0].y = (double)(TopOffset - tempValue) / b.saizView;
			B[1].x = (double)viewport[0] / b.saizView;
			B[1].y = (double)(TopOffset - (tempValue + viewport[3])) / b.saizView;
			B[2].x = (double)(viewport[0] + viewport[2]) / b.saizView;
			B[2].y = (double)(TopOffset - (tempValue + viewport[3])) / b.saizView;
			B[3].x = (double)(viewport[0] + viewport[2]) / b.saizView;
			B[3].y = (double)(TopOffset - tempValue) / b.saizView;

			Gl.glEnable(OpenGl.GlTarget.GL_TEXTURE_2D);
			Gl.glTexEnvf(TextureEnvTarget.TEXTURE_ENV, TextureEnvParameter.TEXTURE_ENV_MODE, Gl.GL_DECAL);
			// Only the first texture id of the image is used.
			Gl.glBindTexture(GlTarget.GL_TEXTURE_2D, b.TextureIds[0]);
			Gl.glBegin(OpenGl.PrimitiveType.POLYGON);
			Gl.glTexCoord2d(B[0].x, B[0].y);
			Gl.glVertex3d(tex[0].x, tex[0].y, tex[0].z);
			Gl.glTexCoord2d(B[1].x, B[1].y);
			Gl.glVertex3d(tex[1].x, tex[1].y, tex[1].z);
			Gl.glTexCoord2d(B[2].x, B[2].y);
			Gl.glVertex3d(tex[2].x, tex[2].y, tex[2].z);
			Gl.glTexCoord2d(B[3].x, B[3].y);
			Gl.glVertex3d(tex[3].x, tex[3].y, tex[3].z);
			Gl.glEnd();
			Gl.glDisable(OpenGl.GlTarget.GL_TEXTURE_2D);

			Gl.glPopMatrix();
			// Only the environment mode is restored; the texture stays bound to this image's id.
			Gl.glTexEnvf(TextureEnvTarget.TEXTURE_ENV, TextureEnvParameter.TEXTURE_ENV_MODE, Gl.GL_MODULATE);

		}

		//$이미지 저장
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal void SaveScreenshot(string fileName, System.Drawing.Rectangle rect)
		{
			// Rows read back are padded to four bytes, as the bitmap stride is. Without this, 24-bit
			// rows whose width is not a multiple of four would be read with a stride that does not match.
			Gl.glPixelStorei(OpenGl.Gl.GL_PACK_ALIGNMENT, 4);
			// The unpack setting governs uploads, not the read below, and stays at 1 after return.
			Gl.glPixelStorei(OpenGl.Gl.GL_UNPACK_ALIGNMENT, 1);

			int WIDTH = rect.Width;
			int HEIGHT = rect.Height;
			// The bitmap is 64-bit premultiplied ARGB but is locked as 24-bit RGB below; GDI+
			// converts the written bytes into the bitmap's own format when UnlockBits runs.
			Bitmap bitmap = new Bitmap(WIDTH, HEIGHT, PixelFormat.Format64bppPArgb);

			Rectangle rect2 = new Rectangle(0, 0, WIDTH, HEIGHT);
			BitmapData bitmapData = bitmap.LockBits(rect2, ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
			// rect is in GL window coordinates, so its Y counts from the bottom of the
			// framebuffer; GL_BGR_EXT matches the byte order of Format24bppRgb.
			Gl.glReadPixels(rect.X, rect.Y, WIDTH, HEIGHT, OpenGl.Gl.GL_BGR_EXT, OpenGl.Gl.GL_UNSIGNED_BYTE, bitmapData.Scan0);
			bitmap.UnlockBits(bitmapData);
			// Rotate180FlipX amounts to a vertical flip, needed because GL returns the bottom row
			// first while the bitmap's first row is the top.
			bitmap.RotateFlip(RotateFlipType.Rotate180FlipX);

			// Saved as BMP whatever extension fileName has.
			bitmap.Save(fileName, ImageFormat.Bmp);
		}
	}
}
