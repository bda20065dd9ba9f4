/*
 * Captures the rendered picture into square textures and draws it back as a full-viewport quad, so
 * a view can be repainted without drawing the model again. SaveCurrentView,
 * SaveCurrentViewFrontBuffer and CopyViewToTexture pick a power-of-two size and store it in the
 * shared canvasHeight field. DrawTextureToView, DrawCurrentTexture and RestoreCurrentView divide
 * by that same size to turn viewport pixels into texture coordinates, so a capture must come
 * before the matching restore. The file also builds fixed rotations for standard views, reports GL
 * errors, derives zoom-dependent size limits and draws the selection rubber band.
 */
using norvoTia.RenderEngine;
using OpenGl;
using System;

namespace norvoTia.RenderEngine
{
	public partial class sdRender : External.Rendering.IRenderer
	{
		/// <summary>
		/// Loads identity and applies two rotations, so the result is Rx(-90)·Rz(-90) applied to
		/// the current matrix. The read-back uses GL_MODELVIEW_MATRIX, so the modelview matrix mode
		/// must be current for mat to hold these rotations. The modelview stack is left holding
		/// them. mat needs at least 16 elements.
		/// </summary>
		public void RightView(double[] mat)
		{
			Gl.glLoadIdentity();
			Gl.glGetDoublev(Gl.GL_MODELVIEW_MATRIX, mat);
			Gl.glRotatef(90f, -1f, 0f, 0f);
			Gl.glRotatef(-90f, 0f, 0f, 1f);
			Gl.glGetDoublev(Gl.GL_MODELVIEW_MATRIX, mat);
		}

		/// <summary>
		/// Same as RightView but with only the -90 degree turn about X, so the result is Rx(-90).
		/// </summary>
		public void FrontView(double[] mat)
		{
			Gl.glLoadIdentity();
			Gl.glGetDoublev(Gl.GL_MODELVIEW_MATRIX, mat);
			Gl.glRotatef(90f, -1f, 0f, 0f);
			Gl.glGetDoublev(Gl.GL_MODELVIEW_MATRIX, mat);
		}

		/// <summary>
		/// Adds a 180 degree turn about Z after the X turn, giving the view opposite to FrontView.
		/// </summary>
		public void RearView(double[] mat)
		{
			Gl.glLoadIdentity();
			Gl.glGetDoublev(Gl.GL_MODELVIEW_MATRIX, mat);
			Gl.glRotatef(90f, -1f, 0f, 0f);
			Gl.glRotatef(180f, 0f, 0f, 1f);
			Gl.glGetDoublev(Gl.GL_MODELVIEW_MATRIX, mat);
		}

		/// <summary>
		/// Copies the front buffer (GL_FRONT) into texture ViewTextures[0], so what is already on
		/// screen can be redrawn later without rendering the model again.
		/// </summary>
		public void SaveCurrentViewFrontBuffer()
		{
			Gl.glPixelStorei(Gl.GL_UNPACK_ALIGNMENT, 1);
			Gl.glPixelStorei(Gl.GL_PACK_ALIGNMENT, 1);
			// Reading GL_FRONT takes what is already displayed; SaveCurrentView reads GL_BACK
			// instead, and that is the only difference between the two methods.
			Gl.glReadBuffer(Gl.GL_FRONT);
			// Picks the smallest square of 256, 512, 1024 or 2048 that the tests allow. The first
			// test uses drawArea size; the others use ViewWidth and TopOffset. Example: a 300x200
			// drawArea fails the first test, then ViewWidth 300 and TopOffset 200 give 512.
			// Anything that passes no test gets 2048.
			if (this.drawArea.Width <= 256 && this.drawArea.Height <= 256)
			{
				this.canvasHeight = 256;
			}
			else if (this.ViewWidth <= 512 && this.TopOffset <= 512)
			{
				this.canvasHeight = 512;
			}
			else if (this.ViewWidth <= 1024 && this.TopOffset <= 1024)
			{
				this.canvasHeight = 1024;
			}
			else
			{
				this.canvasHeight = 2048;
			}
			// Nearest filtering keeps the copied pixels unblended when the quad is drawn back at
			// the same pixel positions.
			Gl.glBindTexture(Gl.GL_TEXTURE_2D, this.ViewTextures[0]);
			Gl.glTexParameteri(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_WRAP_S, Gl.GL_REPEAT);
			Gl.glTexParameteri(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_WRAP_T, Gl.GL_REPEAT);
			Gl.glTexParameteri(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_MAG_FILTER, Gl.GL_NEAREST);
			Gl.glTexParameteri(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_MIN_FILTER, Gl.GL_NEAREST);
			// Copies a canvasHeight-square block from the lower-left corner of the read buffer
			// into level 0 of the texture as RGB. The texture is replaced each call.
			Gl.glCopyTexImage2D(Gl.GL_TEXTURE_2D, 0, Gl.GL_RGB, 0, 0, this.canvasHeight, this.canvasHeight, 0);
		}

		public void SaveCurrentView()
		{
			Gl.glPixelStorei(Gl.GL_UNPACK_ALIGNMENT, 1);
			Gl.glPixelStorei(Gl.GL_PACK_ALIGNMENT, 1);
			// Reads the back buffer, so the capture holds the frame just rendered before it is
			// swapped.
			Gl.glReadBuffer(Gl.GL_BACK);
			// Same size selection as in SaveCurrentViewFrontBuffer. It overwrites the shared
			// canvasHeight that the restore methods use.
			if (this.drawArea.Width <= 256 && this.drawArea.Height <= 256)
			{
				this.canvasHeight = 256;
			}
			else if (this.ViewWidth <= 512 && this.TopOffset <= 512)
			{
				this.canvasHeight = 512;
			}
			else if (this.ViewWidth <= 1024 && this.TopOffset <= 1024)
			{
				this.canvasHeight = 1024;
			}
			else
			{
				this.canvasHeight = 2048;
			}
			Gl.glBindTexture(Gl.GL_TEXTURE_2D, this.ViewTextures[0]);
			Gl.glTexParameteri(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_WRAP_S, Gl.GL_REPEAT);
			Gl.glTexParameteri(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_WRAP_T, Gl.GL_REPEAT);
			Gl.glTexParameteri(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_MAG_FILTER, Gl.GL_NEAREST);
			Gl.glTexParameteri(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_MIN_FILTER, Gl.GL_NEAREST);
			Gl.glCopyTexImage2D(Gl.GL_TEXTURE_2D, 0, Gl.GL_RGB, 0, 0, this.canvasHeight, this.canvasHeight, 0);
		}

		/// <summary>
		/// Does nothing unless checkErrors is set. Only one glGetError result is fetched per call,
		/// and it stays in lastErrorCode for callers to read.
		/// </summary>
		public void GetError()
		{
			if (this.checkErrors)
			{
				this.lastErrorCode = Gl.glGetError();
				if (this.lastErrorCode != 0)
				{
					switch (this.lastErrorCode)
					{
					// GL_INVALID_ENUM is recorded in lastErrorCode but shows no message.
					case Gl.GL_INVALID_ENUM:
						return;
					case Gl.GL_INVALID_VALUE:
						// Each message box takes its text and caption from ResourceStrings by
						// numeric ID. The caption ID is the same for every case.
						System.Windows.Forms.MessageBox.Show(Resources.ResourceStrings.GetString(5096), Resources.ResourceStrings.GetString(5292), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
						return;
					case Gl.GL_INVALID_OPERATION:
						System.Windows.Forms.MessageBox.Show(Resources.ResourceStrings.GetString(5320), Resources.ResourceStrings.GetString(5292), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
						return;
					case Gl.GL_STACK_OVERFLOW:
						System.Windows.Forms.MessageBox.Show(Resources.ResourceStrings.GetString(5574), Resources.ResourceStrings.GetString(5292), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
						return;
					case Gl.GL_STACK_UNDERFLOW:
						System.Windows.Forms.MessageBox.Show(Resources.ResourceStrings.GetString(5788), Resources.ResourceStrings.GetString(5292), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
						return;
					case 1285:
						System.Windows.Forms.MessageBox.Show(Resources.ResourceStrings.GetString(6006), Resources.ResourceStrings.GetString(5292), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
						return;
					default:
						System.Windows.Forms.MessageBox.Show(Resources.ResourceStrings.GetString(6252), Resources.ResourceStrings.GetString(5292), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
						return;
					}
				}
			}
		}

		/// <summary>
		/// Like SaveCurrentView, but it copies into the caller's texture. Its first size test uses
		/// the area argument rather than drawArea. It still updates canvasHeight, which changes the
		/// coordinates later restores of ViewTextures[0] use.
		/// </summary>
		internal void CopyViewToTexture(norvoTia.Main.sdDrawArea area, int textureId)
		{
			Gl.glPixelStorei(Gl.GL_UNPACK_ALIGNMENT, 1);
			Gl.glPixelStorei(Gl.GL_PACK_ALIGNMENT, 1);
			Gl.glReadBuffer(Gl.GL_BACK);
			if (area.Width <= 256 && area.Height <= 256)
			{
				this.canvasHeight = 256;
			}
			else if (this.ViewWidth <= 512 && this.TopOffset <= 512)
			{
				this.canvasHeight = 512;
			}
			else if (this.ViewWidth <= 1024 && this.TopOffset <= 1024)
			{
				this.canvasHeight = 1024;
			}
			else
			{
				this.canvasHeight = 2048;
			}
			Gl.glBindTexture(Gl.GL_TEXTURE_2D, textureId);
			Gl.glTexParameteri(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_WRAP_S, Gl.GL_REPEAT);
			Gl.glTexParameteri(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_WRAP_T, Gl.GL_REPEAT);
			Gl.glTexParameteri(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_MAG_FILTER, Gl.GL_NEAREST);
			Gl.glTexParameteri(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_MIN_FILTER, Gl.GL_NEAREST);
			Gl.glCopyTexImage2D(Gl.GL_TEXTURE_2D, 0, Gl.GL_RGB, 0, 0, this.canvasHeight, this.canvasHeight, 0);
		}

		/// <summary>
		/// Clears the inset viewport rectangle of sview and paints textureID over it with an
		/// orthographic projection. The view and objs arguments are not read here.
		/// </summary>
		public void RestoreColorPickerViewEx(norvoTia.Main.sdDrawArea view, norvoTia.View.sdViewport sview, System.Collections.Generic.List<norvoTia.Objects.sdSelectBase> objs, int textureID)
		{
			this.EnableScissor();
			int x;
			int y;
			int width;
			int height;
			// The inset is taken off every side. Example: X=0, Width=800, viewportInset=2 gives
			// x=2, width=796.
			x = sview.X + this.viewportInset;
			y = sview.Y + this.viewportInset;
			width = sview.Width - this.viewportInset - this.viewportInset;
			height = sview.Height - this.viewportInset - this.viewportInset;
			Gl.glScissor(x, y, width, height);
			Gl.glViewport(x, y, width, height);
			this.glClear();
			Gl.glMatrixMode(Gl.GL_PROJECTION);
			Gl.glLoadIdentity();
			this.orthographic(width, height);
			Gl.glMatrixMode(Gl.GL_MODELVIEW);
			Gl.glLoadIdentity();
			this.DrawTextureToView(view, textureID);
			this.DisableScissor();
		}

		/// <summary>
		/// Draws textureId over the whole current viewport. Texture coordinates come from
		/// canvasHeight, so it matches a capture taken by the methods above. The area argument is
		/// not read; the quad size comes from drawArea.OrthoSize.
		/// </summary>
		internal void DrawTextureToView(norvoTia.Main.sdDrawArea area, int textureId)
		{
			int[] viewport = new int[4];
			// The current viewport decides both the quad's aspect and which texels are sampled.
			Gl.glGetIntegerv(Gl.GL_VIEWPORT, viewport);
			Gl.glPushMatrix();
			Gl.glLoadIdentity();
			sdGeometry.Point3D[] corners = new sdGeometry.Point3D[4];
			double bottom;
			double top;
			double left;
			double right;
			for (int i = 0; i < 4; i++)
			{
				corners[i] = new sdGeometry.Point3D(0.0, 0.0, 0.0);
			}
			// Widens the shorter axis so the quad fills a non-square viewport. Example: a 400x200
			// viewport with OrthoSize 10 gives x from -20 to 20 and y from -10 to 10.
			if (viewport[2] <= viewport[3])
			{
				left = -this.drawArea.OrthoSize;
				right = this.drawArea.OrthoSize;
				bottom = -this.drawArea.OrthoSize * viewport[3] / viewport[2];
				top = this.drawArea.OrthoSize * viewport[3] / viewport[2];
			}
			else
			{
				left = -this.drawArea.OrthoSize * viewport[2] / viewport[3];
				right = this.drawArea.OrthoSize * viewport[2] / viewport[3];
				bottom = -this.drawArea.OrthoSize;
				top = this.drawArea.OrthoSize;
			}
			// All four corners share quadZ, so the quad lies flat at one depth.
			double z = this.quadZ;
			corners[0].x = left;
			corners[0].y = bottom;
			corners[0].z = z;
			corners[1].x = left;
			corners[1].y = top;
			corners[1].z = z;
			corners[2].x = right;
			corners[2].y = top;
			corners[2].z = z;
			corners[3].x = right;
			corners[3].y = bottom;
			corners[3].z = z;
			sdGeometry.Point3D[] texCoords = new sdGeometry.Point3D[4];
			for (int i = 0; i < 4; i++)
			{
				texCoords[i] = new sdGeometry.Point3D(0.0, 0.0, 0.0);
			}
			// Maps the viewport's pixel rectangle into the canvas square. Example: viewport
			// (10,10,400,200) with canvasHeight 512 gives s from 10/512≈0.020 to 410/512≈0.801 and
			// t from 0.020 to 210/512≈0.410. Each quad pixel then shows the texel captured at that
			// same screen position.
			float offsetY = viewport[1];
			texCoords[0].x = viewport[0] / (double)this.canvasHeight;
			texCoords[0].y = (double)offsetY / canvasHeight;
			texCoords[1].x = viewport[0] / (double)this.canvasHeight;
			texCoords[1].y = (double)(offsetY + viewport[3]) / canvasHeight;
			texCoords[2].x = (viewport[0] + viewport[2]) / (double)this.canvasHeight;
			texCoords[2].y = (double)(offsetY + viewport[3]) / canvasHeight;
			texCoords[3].x = (viewport[0] + viewport[2]) / (double)this.canvasHeight;
			texCoords[3].y = (double)offsetY / canvasHeight;
			Gl.glPolygonMode(Gl.GL_FRONT_AND_BACK, Gl.GL_FILL);
			Gl.glDrawBuffer(Gl.GL_BACK);
			Gl.glEnable(Gl.GL_TEXTURE_2D);
			// DECAL shows the texture colour without mixing in the current vertex colour. MODULATE
			// is set again after the quad is drawn.
			Gl.glTexEnvf(Gl.GL_TEXTURE_ENV, Gl.GL_TEXTURE_ENV_MODE, Gl.GL_DECAL);
			Gl.glBindTexture(Gl.GL_TEXTURE_2D, textureId);
			// The corners run bottom-left, top-left, top-right,
			// bottom-right.
			Gl.glBegin(Gl.GL_POLYGON);
			Gl.glTexCoord2d(texCoords[0].x, texCoords[0].y);
			Gl.glVertex3d(corners[0].x, corners[0].y, corners[0].z);
			Gl.glTexCoord2d(texCoords[1].x, texCoords[1].y);
			Gl.glVertex3d(corners[1].x, corners[1].y, corners[1].z);
			Gl.glTexCoord2d(texCoords[2].x, texCoords[2].y);
			Gl.glVertex3d(corners[2].x, corners[2].y, corners[2].z);
			Gl.glTexCoord2d(texCoords[3].x, texCoords[3].y);
			Gl.glVertex3d(corners[3].x, corners[3].y, corners[3].z);
			Gl.glEnd();
			Gl.glDisable(Gl.GL_TEXTURE_2D);
			// The push/pop pair leaves the caller's modelview matrix unchanged. The viewport is
			// not changed.
			Gl.glPopMatrix();
			Gl.glTexEnvf(Gl.GL_TEXTURE_ENV, Gl.GL_TEXTURE_ENV_MODE, Gl.GL_MODULATE);
		}

		/// <summary>
		/// Puts the viewport at (viewportInset, viewportInset) instead of the viewport's own X and
		/// Y. It then hands the texture, factor, shader and view size to the six-argument
		/// DrawTextureQuad. The level argument is not read.
		/// </summary>
		internal void RenderWithShader(norvoTia.Main.sdDrawArea area, norvoTia.View.sdViewport viewport, int textureId, norvoTia.Professional.Shader.ShaderBase shader, float factor, int level, int viewWidth, int viewHeight)
		{
			// Depth testing is off while the quad is drawn and is turned back on before the
			// magnifier is drawn.
			Gl.glDisable(Gl.GL_DEPTH_TEST);
			int x;
			int y;
			int width;
			int height;
			x = this.viewportInset;
			y = this.viewportInset;
			width = viewWidth - this.viewportInset - this.viewportInset;
			height = viewHeight - this.viewportInset - this.viewportInset;
			this.EnableScissor();
			// The scissor box is scissorInset smaller on the right and top than the viewport, so
			// those edge pixels are not written.
			Gl.glScissor(x, y, width - this.scissorInset, height - this.scissorInset);
			Gl.glViewport(x, y, width, height);
			Gl.glMatrixMode(Gl.GL_PROJECTION);
			Gl.glLoadIdentity();
			this.orthographic(width, height);
			Gl.glMatrixMode(Gl.GL_MODELVIEW);
			Gl.glLoadIdentity();
			this.DrawTextureQuad(area, factor, textureId, shader, viewWidth, viewHeight);
			this.DisableScissor();
			Gl.glEnable(Gl.GL_DEPTH_TEST);
			if (viewport.EnableMagnifierView)
			{
				viewport.DrawMagnifier(this);
			}
		}

		/// <summary>
		/// Same setup as RenderWithShader. It draws the frame buffer's colour texture through
		/// DrawBlurredTextureQuad, which gets the blur flag.
		/// </summary>
		internal void RenderFrameBuffer(norvoTia.Main.sdDrawArea area, norvoTia.View.sdViewport viewport, norvoTia.Professional.Shader.Fbo frameBuffer, bool blur, float factor, int level, int viewWidth, int viewHeight)
		{
			Gl.glDisable(Gl.GL_DEPTH_TEST);
			int x;
			int y;
			int width;
			int height;
			x = this.viewportInset;
			y = this.viewportInset;
			width = viewWidth - this.viewportInset - this.viewportInset;
			height = viewHeight - this.viewportInset - this.viewportInset;
			this.EnableScissor();
			Gl.glScissor(x, y, width - this.scissorInset, height - this.scissorInset);
			Gl.glViewport(x, y, width, height);
			Gl.glMatrixMode(Gl.GL_PROJECTION);
			Gl.glLoadIdentity();
			this.orthographic(width, height);
			Gl.glMatrixMode(Gl.GL_MODELVIEW);
			Gl.glLoadIdentity();
			this.DrawBlurredTextureQuad(area, factor, frameBuffer.GetColorTexture(), blur, viewWidth, viewHeight);
			this.DisableScissor();
			Gl.glEnable(Gl.GL_DEPTH_TEST);
			if (viewport.EnableMagnifierView)
			{
				viewport.DrawMagnifier(this);
			}
		}

		/// <summary>
		/// v must be an sdViewport. Otherwise the as-cast gives null and the first member access
		/// throws. widthSize and heightSize must be the captured texture's size so the texture
		/// coordinates line up.
		/// </summary>
		public void RestoreCurrentView(External.Rendering.IViewPort v, int imageID, int widthSize, int heightSize)
		{
			norvoTia.View.sdViewport viewport = v as norvoTia.View.sdViewport;
			Gl.glDisable(Gl.GL_DEPTH_TEST);
			int x;
			int y;
			int width;
			int height;
			x = viewport.X + this.viewportInset;
			y = viewport.Y + this.viewportInset;
			width = viewport.Width - this.viewportInset - this.viewportInset;
			height = viewport.Height - this.viewportInset - this.viewportInset;
			this.EnableScissor();
			Gl.glScissor(x, y, width, height);
			Gl.glViewport(x, y, width, height);
			// Clears the scissored rectangle before the image is laid over it.
			this.glClear();
			Gl.glMatrixMode(Gl.GL_PROJECTION);
			Gl.glLoadIdentity();
			this.orthographic(width, height);
			Gl.glMatrixMode(Gl.GL_MODELVIEW);
			Gl.glLoadIdentity();
			this.DrawTextureQuad(imageID, widthSize, heightSize);
			this.DisableScissor();
			Gl.glEnable(Gl.GL_DEPTH_TEST);
			if (viewport.EnableMagnifierView)
			{
				viewport.DrawMagnifier(this);
			}
		}

		/// <summary>
		/// Restores ViewTextures[0] at the size recorded by the last capture that set canvasHeight.
		/// </summary>
		public void RestoreCurrentView(External.Rendering.IViewPort v)
		{
			this.RestoreCurrentView(v, this.ViewTextures[0], this.canvasHeight, this.canvasHeight);
		}

		/// <summary>
		/// Same quad as DrawTextureToView, except that texture coordinates use the given width and
		/// height instead of canvasHeight. It also leaves polygon mode and the draw buffer as they
		/// are.
		/// </summary>
		internal void DrawTextureQuad(int textureId, int textureWidth, int textureHeight)
		{
			int[] viewport = new int[4];
			Gl.glGetIntegerv(Gl.GL_VIEWPORT, viewport);
			Gl.glPushMatrix();
			Gl.glLoadIdentity();
			sdGeometry.Point3D[] corners = new sdGeometry.Point3D[4];
			double bottom;
			double top;
			double left;
			double right;
			for (int i = 0; i < 4; i++)
			{
				corners[i] = new sdGeometry.Point3D(0.0, 0.0, 0.0);
			}
			if (viewport[2] <= viewport[3])
			{
				left = -this.drawArea.OrthoSize;
				right = this.drawArea.OrthoSize;
				bottom = -this.drawArea.OrthoSize * viewport[3] / viewport[2];
				top = this.drawArea.OrthoSize * viewport[3] / viewport[2];
			}
			else
			{
				left = -this.drawArea.OrthoSize * viewport[2] / viewport[3];
				right = this.drawArea.OrthoSize * viewport[2] / viewport[3];
				bottom = -this.drawArea.OrthoSize;
				top = this.drawArea.OrthoSize;
			}
			double z = this.quadZ;
			corners[0].x = left;
			corners[0].y = bottom;
			corners[0].z = z;
			corners[1].x = left;
			corners[1].y = top;
			corners[1].z = z;
			corners[2].x = right;
			corners[2].y = top;
			corners[2].z = z;
			corners[3].x = right;
			corners[3].y = bottom;
			corners[3].z = z;
			sdGeometry.Point3D[] texCoords = new sdGeometry.Point3D[4];
			for (int i = 0; i < 4; i++)
			{
				texCoords[i] = new sdGeometry.Point3D(0.0, 0.0, 0.0);
			}
			float offsetY = viewport[1];
			texCoords[0].x = viewport[0] / (double)textureWidth;
			texCoords[0].y = (double)offsetY / textureHeight;
			texCoords[1].x = viewport[0] / (double)textureWidth;
			texCoords[1].y = (double)(offsetY + viewport[3]) / textureHeight;
			texCoords[2].x = (viewport[0] + viewport[2]) / (double)textureWidth;
			texCoords[2].y = (double)(offsetY + viewport[3]) / textureHeight;
			texCoords[3].x = (viewport[0] + viewport[2]) / (double)textureWidth;
			texCoords[3].y = (double)offsetY / textureHeight;
			Gl.glEnable(Gl.GL_TEXTURE_2D);
			Gl.glTexEnvf(Gl.GL_TEXTURE_ENV, Gl.GL_TEXTURE_ENV_MODE, Gl.GL_DECAL);
			Gl.glBindTexture(Gl.GL_TEXTURE_2D, textureId);
			Gl.glBegin(Gl.GL_POLYGON);
			Gl.glTexCoord2d(texCoords[0].x, texCoords[0].y);
			Gl.glVertex3d(corners[0].x, corners[0].y, corners[0].z);
			Gl.glTexCoord2d(texCoords[1].x, texCoords[1].y);
			Gl.glVertex3d(corners[1].x, corners[1].y, corners[1].z);
			Gl.glTexCoord2d(texCoords[2].x, texCoords[2].y);
			Gl.glVertex3d(corners[2].x, corners[2].y, corners[2].z);
			Gl.glTexCoord2d(texCoords[3].x, texCoords[3].y);
			Gl.glVertex3d(corners[3].x, corners[3].y, corners[3].z);
			Gl.glEnd();
			Gl.glDisable(Gl.GL_TEXTURE_2D);
			Gl.glPopMatrix();
			Gl.glTexEnvf(Gl.GL_TEXTURE_ENV, Gl.GL_TEXTURE_ENV_MODE, Gl.GL_MODULATE);
		}

		internal void DrawCurrentTexture()
		{
			this.DrawTextureQuad(this.ViewTextures[0], this.canvasHeight, this.canvasHeight);
		}

		/// <summary>
		/// Positive components of max are taken as they are; min components are taken as absolute
		/// values. Example: max (3,-7,2) and min (-5,-9,1) give 9.
		/// </summary>
		private double MaxAbsCoordinate(sdGeometry.Point3D max, sdGeometry.Point3D min)
		{
			double result;
			result = max.x;
			result = Math.Max(max.y, result);
			result = Math.Max(max.z, result);
			result = Math.Max(Math.Abs(min.x), result);
			result = Math.Max(Math.Abs(min.y), result);
			result = Math.Max(Math.Abs(min.z), result);
			return result;
		}

		/// <summary>
		/// Elements 0, 4 and 8 of ModelMatrix form a vector whose length becomes ModelVectorLength.
		/// That length decides whether DEPTH must grow.
		/// </summary>
		internal void UpdateScaleLimits()
		{
			norvoTia.View.sdViewport activeView = this.drawArea.ActiveView;
			sdGeometry.Point3D axis = new sdGeometry.Point3D(0.0, 0.0, 0.0);
			axis.x = activeView.ModelMatrix[0];
			axis.y = activeView.ModelMatrix[4];
			axis.z = activeView.ModelMatrix[8];
			this.ModelVectorLength = axis.Length();
			// Above 15000, the bounding box is recomputed. DEPTH is raised only if length × max
			// coordinate exceeds DEPTH × OrthoSize. Example: length 20000, max coordinate 50,
			// OrthoSize 100 and DEPTH 3000 give 1,000,000 > 300,000, so DEPTH becomes
			// 1,000,000×2/100 = 20000. At 15000 or below, DEPTH always goes back to 3000.
			if (this.ModelVectorLength > 15000.0)
			{
				this.drawArea.DocInter.CalBoundingBox();
				double maxCoordinate = this.MaxAbsCoordinate(this.drawArea.BoundingBox.max, this.drawArea.BoundingBox.min);
				if (this.ModelVectorLength * maxCoordinate > this.DEPTH * this.drawArea.OrthoSize)
				{
					this.DEPTH = this.ModelVectorLength * maxCoordinate * 2.0 / this.drawArea.OrthoSize;
				}
			}
			else
			{
				this.DEPTH = 3000.0;
			}
			// Each limit is the distance between GetWorldPoint of the origin and of an offset
			// point. The offsets are 1, 3, 6 and 10 along x, and 30 along y. These depend on the
			// current matrices, so this runs after the view matrices are set.
			sdGeometry.Point3D origin = this.GetWorldPoint(new sdGeometry.Point3D(0.0, 0.0, 0.0));
			sdGeometry.Point3D offset = this.GetWorldPoint(new sdGeometry.Point3D(1.0, 0.0, 0.0));
			this.TooSmallLimit = origin.Distance(offset);
			origin = this.GetWorldPoint(new sdGeometry.Point3D(0.0, 0.0, 0.0));
			offset = this.GetWorldPoint(new sdGeometry.Point3D(3.0, 0.0, 0.0));
			this.SmallLimitText = origin.Distance(offset);
			origin = this.GetWorldPoint(new sdGeometry.Point3D(0.0, 0.0, 0.0));
			offset = this.GetWorldPoint(new sdGeometry.Point3D(0.0, 30.0, 0.0));
			this.SmallLimitLine = origin.Distance(offset);
			origin = this.GetWorldPoint(new sdGeometry.Point3D(0.0, 0.0, 0.0));
			offset = this.GetWorldPoint(new sdGeometry.Point3D(6.0, 0.0, 0.0));
			this.SmallLimitHatch = origin.Distance(offset);
			origin = this.GetWorldPoint(new sdGeometry.Point3D(0.0, 0.0, 0.0));
			offset = this.GetWorldPoint(new sdGeometry.Point3D(10.0, 0.0, 0.0));
			this.SmallLimitHatchPattern = origin.Distance(offset);
			// Text scale is recalculated last, after DEPTH and the limits are updated.
			this.drawArea.DocInter.CalculateTextScale();
		}

		public void DrawNetSelectionLine(sdGeometry.Point2D c_down, sdGeometry.Point2D c_last, System.Drawing.Color FillColor, System.Drawing.Color LineColor, bool Fill = false, double lineWidth = 1.0, int Transparent = 100)
		{
			this.DrawSelectionRectangle(this.drawArea.ActiveView, c_down, c_last, Fill, FillColor, LineColor, lineWidth, Transparent);
		}

		/// <summary>
		/// Draws the selection rectangle in a pixel-sized orthographic view. It ends by calling
		/// UpdateCurrentViewMatrix on the active view, whatever viewport was passed in.
		/// </summary>
		internal void DrawSelectionRectangle(norvoTia.View.sdViewport viewport, sdGeometry.Point2D start, sdGeometry.Point2D end, bool fill, System.Drawing.Color fillColor, System.Drawing.Color lineColor, double lineWidth, int transparency = 100)
		{
			Gl.glMatrixMode(Gl.GL_PROJECTION);
			Gl.glLoadIdentity();
			this.orthographic(viewport.Width, viewport.Height);
			Gl.glMatrixMode(Gl.GL_MODELVIEW);
			Gl.glLoadIdentity();
			// The cached projection, modelview and viewport are refreshed to this orthographic
			// setup before the corners are converted.
			Gl.glGetDoublev(Gl.GL_PROJECTION_MATRIX, this.projectionMatrix);
			Gl.glGetDoublev(Gl.GL_MODELVIEW_MATRIX, this.modelViewMatrix);
			Gl.glGetIntegerv(Gl.GL_VIEWPORT, this.cachedViewport);
			sdGeometry.Point3D screenPoint = new sdGeometry.Point3D(0.0, 0.0, 0.0);
			sdGeometry.Point3D worldPoint = new sdGeometry.Point3D(0.0, 0.0, 0.0);
			// All corners use the same depth of 0.1, so the loop lies in one plane.
			double depth = 0.1;
			sdGeometry.Point3DList points = new sdGeometry.Point3DList();
			// Corners go start, (end.x,start.y), end, (start.x,end.y), which makes a closed loop
			// in either drag direction.
			screenPoint.x = start.x;
			screenPoint.y = start.y;
			screenPoint.z = depth;
			worldPoint = this.GetWorldPoint(screenPoint);
			points.Add(new sdGeometry.Point3D(worldPoint));
			screenPoint.x = end.x;
			screenPoint.y = start.y;
			screenPoint.z = depth;
			worldPoint = this.GetWorldPoint(screenPoint);
			points.Add(new sdGeometry.Point3D(worldPoint));
			screenPoint.x = end.x;
			screenPoint.y = end.y;
			screenPoint.z = depth;
			worldPoint = this.GetWorldPoint(screenPoint);
			points.Add(new sdGeometry.Point3D(worldPoint));
			screenPoint.x = start.x;
			screenPoint.y = end.y;
			screenPoint.z = depth;
			worldPoint = this.GetWorldPoint(screenPoint);
			points.Add(new sdGeometry.Point3D(worldPoint));
			float[] color = new float[4]
			{
                lineColor.R / 255f,
                lineColor.G / 255f,
                lineColor.B / 255f,
				255f
			};
			// The fill alpha is transparency out of 255. Example: 100 gives about 0.39.
			float[] fillcolor = new float[4]
			{
                fillColor.R / 255f,
                fillColor.G / 255f,
                fillColor.B / 255f,
                transparency / 255f
			};
			// Dragging leftwards draws a stippled outline. If end.x equals start.x, the line stays
			// solid.
			if (end.x < start.x)
			{
				short linepaten = 170;
				int factor = 1;
				this.EnableLineStipple();
				this.SetLineStipple(factor, linepaten);
			}
			this.DisableLight();
			// The fill is drawn before the outline so the outline stays on top.
			if (fill)
			{
				this.DrawPolygon(points, new sdGeometry.Point3D(0.0, 0.0, 1.0), fillcolor);
			}
			this.SetXorColor(color);
			this.SetLineWidth((float)lineWidth);
			this.DrawLineLoop(points);
			// The stipple is turned off after the loop so later lines are drawn solid.
			this.DisableLineStipple();
			this.UpdateCurrentViewMatrix(this.drawArea.ActiveView);
		}

		internal void CacheViewMatrices(norvoTia.View.sdViewport viewport)
		{
			this.projectionMatrix = viewport.ProjMatrix;
			this.modelViewMatrix = viewport.ModelMatrix;
			this.cachedViewport = viewport.Viewport;
		}

		public void glClear()
		{
			Gl.glClear(17664);
		}

		public void ClearStencil()
		{
			Gl.glClear(1024);
		}

		/// <summary>
		/// MakeCurrent comes first so the GL calls below go to this renderer's context. v must be
		/// an sdViewport, as in RestoreCurrentView.
		/// </summary>
		public void UpdateCurrentViewMatrix(External.Rendering.IViewPort v)
		{
			norvoTia.View.sdViewport viewport = v as norvoTia.View.sdViewport;
			this.MakeCurrent();
			int x;
			int y;
			int width;
			int height;
			x = viewport.X + this.viewportInset;
			y = viewport.Y + this.viewportInset;
			width = viewport.Width - this.viewportInset - this.viewportInset;
			height = viewport.Height - this.viewportInset - this.viewportInset;
			// Outside XOR mode, or when only selected objects are drawn, the saved image is
			// painted back first, with depth testing off. The scissor and viewport are then set
			// again, since RestoreCurrentView disables the scissor before returning.
			if (this.drawArea.GetDrawingState(norvoTia.Constants.DrawingState.DrawSelectObjectOnly) || !norvoTia.Main.sdDrawArea.XORMode)
			{
				Gl.glDisable(Gl.GL_DEPTH_TEST);
				this.RestoreCurrentView(viewport);
				Gl.glEnable(Gl.GL_DEPTH_TEST);
				Gl.glScissor(x, y, width, height);
				Gl.glViewport(x, y, width, height);
			}
			else
			{
				Gl.glScissor(x, y, width, height);
				Gl.glViewport(x, y, width, height);
			}
			Gl.glMatrixMode(Gl.GL_PROJECTION);
			Gl.glLoadIdentity();
			// Projection is reset to identity so ApplyViewPortMatrix builds it again from the
			// viewport.
			this.ApplyViewPortMatrix(viewport, false);
		}

		/// <summary>
		/// Only the active view gets a rectangle; the other views only have their scissor enabled
		/// and disabled.
		/// </summary>
		public void DrawRubberBand(External.Rendering.IViewPort v, sdGeometry.Point2D down, sdGeometry.Point2D last)
		{
			norvoTia.View.sdViewport viewport = v as norvoTia.View.sdViewport;
			int x = viewport.X + this.viewportInset;
			int y = viewport.Y + this.viewportInset;
			int width = viewport.Width - this.viewportInset - this.viewportInset;
			int height = viewport.Height - this.viewportInset - this.viewportInset;
			this.EnableScissor();
			Gl.glScissor(x, y, width, height);
			Gl.glViewport(x, y, width, height);
			if (viewport == this.drawArea.ActiveView)
			{
				System.Drawing.Color windowSelection;
				// Dragging rightwards uses the window-selection colour. Any other drag, including
				// no horizontal movement, uses the cross-selection colour.
				if (down.x < last.x)
				{
					windowSelection = this.drawArea.DocInter.WindowSelectionObj.WindowSelection;
				}
				else
				{
					windowSelection = this.drawArea.DocInter.WindowSelectionObj.CrossSelection;
				}
				this.DrawSelectionRectangle(viewport, down, last, this.drawArea.DocInter.WindowSelectionObj.Fill, windowSelection, this.drawArea.DocInter.WindowSelectionObj.PenColor, this.drawArea.DocInter.WindowSelectionObj.LineSize, this.drawArea.DocInter.WindowSelectionObj.Transparency);
			}
			this.DisableScissor();
		}
	}
}
