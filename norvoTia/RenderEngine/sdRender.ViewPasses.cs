/*
 * Draws scene content for the renderer through legacy OpenGL: styled and dash-patterned polylines,
 * line strips from point arrays, quad meshes held in vertex buffers, and whole-viewport render
 * passes. Each viewport pass insets the viewport rectangle, scissors and clears it, rebuilds the
 * matrices through ApplyViewPortMatrix, recalculates the frustum from them, and then hands drawing
 * of the content to the document interface's OnRender. The soft-shadow export renders every
 * viewport twice, first into a depth framebuffer and then into a color framebuffer with a shadow
 * shader that samples that depth texture, and saves the result as an image. Several kinds of
 * shared state are switched on around a draw and back off afterwards: GL client state, the bound
 * array buffer, and flags on the document interface.
 */
#region <<< using >>>

using norvoTia.External.Rendering;
using System;
using OpenTK;
using OpenGl;
using norvoTia.sdGeometry;
using System.Runtime.InteropServices;
using System.Drawing;
using norvoTia.Professional.Shader;
using norvoTia.View;
using norvoTia.Main;
#endregion

namespace norvoTia.RenderEngine
{
    // sdRender (Inheritances : IRenderer)
    public partial class sdRender : IRenderer
    {
        /// <summary>
        /// Sequential layout keeps the fields in declaration order when the class is marshalled to
        /// unmanaged memory.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private class BitmapInfoHeader
        {
            internal int Size;
            internal int Width;
            internal int Height;
            internal short Planes;
            internal short BitCount;
            internal int Compression;
            internal int ImageSize;
            internal int XPelsPerMeter;
            internal int YPelsPerMeter;
            internal int ColorsUsed;
            internal int ColorsImportant;
            internal int Reserved;
        }

        #region <<< Methods >>>

        #region Drawing

        /// <summary>
        /// Fills the polygon when c is true and otherwise strokes it, either solid or with the
        /// current line type's dash pattern. b is passed on as the closed flag, and d is passed
        /// unchanged to GeneratePatternLine.
        /// </summary>
        internal void DrawStyledPolyline(Point3DList a, bool b, bool c, int d)
        {
            this.SetLineWidth((float)LineWidth);
            if (c)
            {
                float[] c1 = new float[4];
                // Byte channels are scaled to GL's 0..1 range, so R = 128 gives about 0.502. The
                // fill keeps the color's alpha, while the stroke below always uses alpha 1.
                c1[0] = (float)FillColor.R / 255;
                c1[1] = (float)FillColor.G / 255;
                c1[2] = (float)FillColor.B / 255;
                c1[3] = (float)FillColor.A / 255;
                DrawOpaqePolygon(a, c1);
            }
            else
            {
                Set2DColor(LineColor.R / (float)255, LineColor.G / (float)255, LineColor.B / (float)255, 1.0f);
                if (lineType != null && lineType.LinePattern != null)
                {
                    Point3DList m_X = new Point3DList();
                    Point3DList shtMe = new Point3DList();
                    // The pattern is copied before scaling so the line type's own array is not
                    // multiplied again on every draw. For example, with lineTypeScale 2, the
                    // entries {0.5, -0.25} become {1, -0.5}.
                    double[] linePattern = new double[lineType.LinePattern.Length];
                    Array.Copy(lineType.LinePattern, linePattern, lineType.LinePattern.Length);
                    for (int n = 0; n < linePattern.Length; n++) linePattern[n] *= lineTypeScale;
                    // The two lists are filled by GeneratePatternLine and then drawn as separate
                    // line pieces.
                    sdMath.GeneratePatternLine(linePattern, a, b, m_X, shtMe, d);
                    DrawLines(m_X, shtMe);
                }
                else
                {
                    DrawLine(a, b);
                }
            }
            // The width is reset to 1 so that lines drawn later do not inherit this polyline's
            // width.
            SetLineWidth(1);
        }

        // TranslateTransform
        public void TranslateTransform(Point3D p)
        {
            Gl.glTranslated(p.x, p.y, p.z);
        }

        // RotateTransform
        public void RotateTransform(Point3D p0, Point3D p1, double angle)
        {
            // GL post-multiplies, so vertices are first moved by -p0, then rotated by angle
            // degrees about the direction p1 - p0, then moved back. The result is a rotation about
            // the line through p0 and p1.
            Point3D m_V = (p1 - p0);
            Gl.glTranslated(p0.x, p0.y, p0.z);
            Gl.glRotated(angle, m_V.x, m_V.y, m_V.z);
            Gl.glTranslated(-p0.x, -p0.y, -p0.z);
        }


        // DrawVBO

        public void DrawMeshVBO(Int32 m_nVBOVertices)
        {
            Gl.glEnableClientState(Gl.GL_VERTEX_ARRAY);
            double[] m_ptr = null;

            // With a buffer bound, the null pointer passed to glVertexPointer is read as byte
            // offset 0 into that buffer, not as a client address.
            Gl.glBindBufferARB(Gl.GL_ARRAY_BUFFER, m_nVBOVertices);

            Gl.glVertexPointer(3, Gl.GL_DOUBLE, 0, m_ptr);
            Gl.glBindBufferARB(Gl.GL_ARRAY_BUFFER, 0);
            Gl.glDisableClientState(Gl.GL_VERTEX_ARRAY);
        }

        // DrawMesh

        internal void DrawMesh(IMesh iMesh, bool closed)
        {
            // Only the first buffer ID in M_nVBOVertices is used. The vertices are read as tightly
            // packed triples of doubles and drawn as quads, so NumVertex should be a multiple of
            // 4. Any exception raised here is caught and dropped.
            try
            {
                Gl.glEnableClientState(Gl.GL_VERTEX_ARRAY);
                double[] m_ptr = null;

                Gl.glBindBufferARB(Gl.GL_ARRAY_BUFFER, iMesh.M_nVBOVertices[0]);

                Gl.glVertexPointer(3, Gl.GL_DOUBLE, 0, m_ptr);
                Gl.glDrawArrays(Gl.GL_QUADS, 0, iMesh.NumVertex);
                // Unbinding the buffer restores client-memory vertex pointers for the DrawLine
                // methods that follow.
                Gl.glBindBufferARB(Gl.GL_ARRAY_BUFFER, 0);
                Gl.glDisableClientState(Gl.GL_VERTEX_ARRAY);
            }
            catch (Exception) { }
        }


        // DrawLines
        public void DrawLine(Point3D[] point, int num, bool closed)
        {
            if (ImmediateMode)
            {
                if (closed)
                {
                    Gl.glBegin(Gl.GL_LINE_LOOP);
                }
                else
                {
                    Gl.glBegin(Gl.GL_LINE_STRIP);
                }
                for (int i = 0; i < num; i++)
                {
                    Gl.glVertex3d(point[i].x, point[i].y, point[i].z);
                }
                Gl.glEnd();
            }
            else
            {
                // The array is pinned only for the duration of glDrawArrays, because GL reads
                // client-side arrays during that call. The handle is freed right after the draw.
                GCHandle gc = GCHandle.Alloc(point, GCHandleType.Pinned);
                Gl.glEnableClientState(Gl.GL_VERTEX_ARRAY);
                // Without a bound buffer the pinned array is read directly; each Point3D is
                // expected to be three contiguous doubles.
                Gl.glVertexPointer(3, Gl.GL_DOUBLE, 0, gc.AddrOfPinnedObject());

                if (closed)
                {
                    Gl.glDrawArrays(Gl.GL_LINE_LOOP, 0, num);
                }
                else
                {
                    Gl.glDrawArrays(Gl.GL_LINE_STRIP, 0, num);
                }
                Gl.glDisableClientState(Gl.GL_VERTEX_ARRAY);
                gc.Free();
            }
        }

        // DrawLines
        public void DrawLine(Point3DList point, bool closed)
        {
            GCHandle pinnedPoint = GCHandle.Alloc(point._array, GCHandleType.Pinned);

            Gl.glEnableClientState(Gl.GL_VERTEX_ARRAY);
            Gl.glVertexPointer(3, Gl.GL_DOUBLE, 0, pinnedPoint.AddrOfPinnedObject());

            if (closed)
            {
                Gl.glDrawArrays(Gl.GL_LINE_LOOP, 0, point.Count);
            }
            else
            {
                Gl.glDrawArrays(Gl.GL_LINE_STRIP, 0, point.Count);
            }
            Gl.glDisableClientState(Gl.GL_VERTEX_ARRAY);
            pinnedPoint.Free();
        }


        // LookAt
        public float[] LookAt(Point3D eye, Point3D target, Point3D up)
        {
            // Coordinates are narrowed to float, so very large model coordinates lose precision in
            // the view matrix.
            Matrix4 m_mat = Matrix4.LookAt((float)eye.x, (float)eye.y, (float)eye.z,
                                            (float)target.x, (float)target.y, (float)target.z,
                                            (float)up.x, (float)up.y, (float)up.z);
            // The elements are returned in row order, M11 through M44.
            return new float[]
            {
                m_mat.M11, m_mat.M12, m_mat.M13, m_mat.M14,
                m_mat.M21, m_mat.M22, m_mat.M23, m_mat.M24,
                m_mat.M31, m_mat.M32, m_mat.M33, m_mat.M34,
                m_mat.M41, m_mat.M42, m_mat.M43, m_mat.M44
            };
        }

        // DrawSoftShadowExt
        public void DrawSoftShadowExt()
        {
            this.DrawBackBuffer();
            this.DisableAllClippingPlane();
            this.drawArea.DocInter.DrawOnlyIGouround = true;
            Gl.glEnable(Gl.GL_DEPTH_TEST);
            // GL_LESS with back-face culling is used during both passes. Afterwards culling is
            // disabled and the depth function is restored to GL_LEQUAL.
            Gl.glDepthFunc(Gl.GL_LESS);
            Gl.glEnable(Gl.GL_CULL_FACE);
            this.DepthFrameBuffer.InitializeDepth(this.drawArea.Width, this.drawArea.Height);
            this.DepthFrameBuffer.Attach();
            for (int i = 0; i < this.drawArea.ViewList.Count; i++)
            {
                sdViewport a = this.drawArea.ViewList[i];
                // Pixel rectangles are rebuilt from the viewport's fractional fields. For example,
                // xr = 0.5 with a width of 800 gives X = 400.
                a.X = (int)(a.xr * drawArea.Width);
                a.Y = (int)(a.yr * drawArea.Height);
                a.Width = (int)(a.wr * drawArea.Width);
                a.Height = (int)(a.hr * drawArea.Height);
                this.DisableAllClippingPlane();
                this.DrawNorViewShadowEx(a, 1);
            }
            // Binding framebuffer 0 ends the depth pass before the color framebuffer is set up.
            Gl.glBindFramebufferEXT(Gl.GL_FRAMEBUFFER_EXT, 0);
            this.ColorFrameBuffer.InitializeColor(this.drawArea.Width, this.drawArea.Height);
            this.ColorFrameBuffer.Attach();
            ShaderShadow shadowShd = this.drawArea.DocInter.ShadowShd;
            shadowShd.UseProgram();
            Gl.glActiveTexture(Gl.GL_TEXTURE0);
            Gl.glBindTexture(Gl.GL_TEXTURE_2D, this.DepthFrameBuffer.GetDepthTexture());
            // The sampler uniform is given 0 so the shader reads the depth texture bound on
            // texture unit 0.
            Gl.glUniform1iARB(shadowShd.ShadowMapID, 0);
            for (int j = 0; j < this.drawArea.ViewList.Count; j++)
            {
                sdViewport b = this.drawArea.ViewList[j];
                b.X = (int)(b.xr * drawArea.Width);
                b.Y = (int)(b.yr * drawArea.Height);
                b.Width = (int)(b.wr * drawArea.Width);
                b.Height = (int)(b.hr * drawArea.Height);
                this.DisableAllClippingPlane();
                this.DrawNorViewShadowEx(b, 2);
            }
            this.ColorFrameBuffer.DetachSaveImage();
            Gl.glDisable(Gl.GL_CULL_FACE);
            Gl.glDepthFunc(Gl.GL_LEQUAL);
            Bitmap bitmap = new Bitmap(this.drawArea.Width, this.drawArea.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            Rectangle rect = new Rectangle(0, 0, this.drawArea.Width, this.drawArea.Height);
            System.Drawing.Imaging.BitmapData bmpData = bitmap.LockBits(rect, System.Drawing.Imaging.ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            // Reads level 0 of whichever 2D texture is bound on the active unit after
            // DetachSaveImage. GDI+ stores Format32bppArgb pixels as B, G, R, A bytes, which
            // matches GL_BGRA with unsigned bytes.
            Gl.glGetTexImage(Gl.GL_TEXTURE_2D, 0, Gl.GL_BGRA, Gl.GL_UNSIGNED_BYTE, bmpData.Scan0);
            bitmap.UnlockBits(bmpData);
            // Rotate180FlipX is a vertical flip. It turns GL's bottom-up rows into the top-down
            // order a bitmap uses.
            bitmap.RotateFlip(RotateFlipType.Rotate180FlipX);
            bitmap.Save(Resources.ResourceStrings.GetString(6474));
            this.drawArea.DocInter.DrawOnlyIGouround = false;
        }

        // DrawNorView
        public void DrawNorViewEx(IViewPort v)
        {
            // When ShowDepthQuad is set, the depth texture is drawn over the view instead of the
            // scene, and none of the steps in the other branch run.
            if (this.drawArea.DocInter.ShowDepthQuad)
            {
                RenderFullQuad(this.DepthFrameBuffer.GetDepthTexture());
            }
            else
            {
                sdViewport vp = v as sdViewport;

                int vpLeft, vpTop, vpWidth, vpHeight;
                // The viewport is shrunk by viewportInset on every side. With X = 0, Y = 0, an
                // 800×600 viewport and an inset of 2, the result is (2, 2, 796, 596).
                vpLeft = vp.X + viewportInset;
                vpTop = vp.Y + viewportInset;
                vpWidth = vp.Width - viewportInset - viewportInset;
                vpHeight = vp.Height - viewportInset - viewportInset;

                viewLineCount = 0;
                // Scissoring to the same rectangle limits glClear to this viewport, so the other
                // viewports keep their pixels.
                Gl.glScissor(vpLeft, vpTop, vpWidth, vpHeight);
                Gl.glViewport(vpLeft, vpTop, vpWidth, vpHeight);

                glClear();

                // Set Poly Mode
                Gl.glPolygonMode(Gl.GL_FRONT_AND_BACK, Gl.GL_FILL);

                // The background is drawn before the projection is loaded, so it does not depend
                // on the view matrices set up below.
                DrawBackground(vp.Width, vp.Height);
                if (drawArea.ShowUCSIcon)
                {
                    DrawAxes(vp);
                }
                Gl.glMatrixMode(Gl.GL_PROJECTION); // Select The Projection Matrix
                Gl.glLoadIdentity();
                ApplyViewPortMatrix(vp, false);
                drawArea.ClipPlanes.Draw(this);
                UpdateScaleLimits();
                // The frustum is recalculated only after ApplyViewPortMatrix and
                // UpdateScaleLimits, because it is built from the projectionMatrix and
                // modelViewMatrix they leave behind.
                this.frustum.CalculateFrustum(projectionMatrix, modelViewMatrix);
                EnableLight();
                if (this.drawArea.Lights != null)
                {
                    // The loop starts at 1, so DrawLight is never called here for the light at
                    // index 0.
                    for (int i = 1; i < this.drawArea.Lights.Length; i++)
                    {
                        if (this.drawArea.Lights[i].Enable)
                        {
                            this.drawArea.Lights[i].DrawLight(this);
                        }
                    }
                }
                drawArea.DocInter.OnRender(false);
                if (vp.GridDisp != GridDisplay.None)
                {
                    DrawGrid(vp, drawArea);
                }
                this.drawArea.Ground.DrawBlendingFloor(this);
                this.DrawOverlayWithOrtho(vp.Width, vp.Height, false);
                this.DrawViewCube(vp.Width, vp.Height, false);
            }
        }

        /// <summary>
        /// Renders one viewport's content for one shadow pass, with no background, lights, grid or
        /// overlays. The shadow export passes 1 for its depth pass and 2 for its color pass.
        /// </summary>
        public void DrawNorViewShadowEx(IViewPort v, int ShadowPass)
        {
            sdViewport vp = v as sdViewport;

            int vpLeft, vpTop, vpWidth, vpHeight;
            vpLeft = vp.X + viewportInset;
            vpTop = vp.Y + viewportInset;
            vpWidth = vp.Width - viewportInset - viewportInset;
            vpHeight = vp.Height - viewportInset - viewportInset;

            viewLineCount = 0;
            Gl.glScissor(vpLeft, vpTop, vpWidth, vpHeight);
            Gl.glViewport(vpLeft, vpTop, vpWidth, vpHeight);

            glClear();

            // Set Poly Mode
            Gl.glPolygonMode(Gl.GL_FRONT_AND_BACK, Gl.GL_FILL);
            Gl.glMatrixMode(Gl.GL_PROJECTION); // Select The Projection Matrix
            Gl.glLoadIdentity();
            ApplyViewPortMatrix(vp, false);
            UpdateScaleLimits();
            this.frustum.CalculateFrustum(projectionMatrix, modelViewMatrix);
            // bDrawShadow holds the pass number only while OnRender runs and is reset to 0
            // afterwards, so later normal renders see 0.
            drawArea.DocInter.bDrawShadow = ShadowPass;
            drawArea.DocInter.OnRender(false);
            drawArea.DocInter.bDrawShadow = 0;
        }


        #endregion

        #region Fbo

        /// <summary>
        /// Draws a textured quad that fills the viewport with the given texture, using QuadShaders.
        /// </summary>
        public void RenderFullQuad(int textureID)
        {
            glClear();
            Gl.glViewport(0, 0, this.ViewWidth, this.TopOffset);
            // Six vertices form two triangles that together cover normalized device coordinates
            // from -1 to 1 in x and y, at z = 0.
            float[] array = new float[]
            {
				-1f,
				-1f,
				0f,
				1f,
				-1f,
				0f,
				-1f,
				1f,
				0f,
				-1f,
				1f,
				0f,
				1f,
				-1f,
				0f,
				1f,
				1f,
				0f
            };
            this.drawArea.DocInter.QuadShaders.UseProgram();
            Gl.glActiveTexture(Gl.GL_TEXTURE0);
            Gl.glBindTexture(Gl.GL_TEXTURE_2D, textureID);
            Gl.glUniform1iARB(this.drawArea.DocInter.QuadShaders.texID, 0);
            Gl.glEnableVertexAttribArrayARB(0);
            GCHandle gCHandle = GCHandle.Alloc(array, GCHandleType.Pinned);
            // Attribute 0 reads tightly packed float triples from the pinned array. The array is
            // unpinned only after glDrawArrays has returned.
            Gl.glVertexAttribPointerARB(0, 3, Gl.GL_FLOAT, 0, 0, gCHandle.AddrOfPinnedObject());
            Gl.glDrawArrays(Gl.GL_TRIANGLES, 0, 6);
            Gl.glDisableVertexAttribArrayARB(0);
            gCHandle.Free();
            this.drawArea.DocInter.QuadShaders.Disable();
        }

        public class TextureImage
        {
            public byte[] imageData;
            public uint BitsPerPixel;
            public uint width;
            public uint height;
            public uint TextureId;
        }

        #endregion

        #region <<< Render functions >>>
        /// <summary>
        /// Follows the same sequence as DrawNorViewEx, without the depth-quad branch and the view
        /// cube. The overlay is drawn here before the floor and grid, not after them.
        /// </summary>
        public void DrawAllPassEntities(IViewPort v)
        {
            sdViewport vp = v as sdViewport;

            int vpLeft, vpTop, vpWidth, vpHeight;
            vpLeft = vp.X + viewportInset;
            vpTop = vp.Y + viewportInset;
            vpWidth = vp.Width - viewportInset - viewportInset;
            vpHeight = vp.Height - viewportInset - viewportInset;
            
            viewLineCount = 0;
            Gl.glScissor(vpLeft, vpTop, vpWidth, vpHeight);
            Gl.glViewport(vpLeft, vpTop, vpWidth, vpHeight);
            
            glClear();
            // Set Poly Mode
            Gl.glPolygonMode(Gl.GL_FRONT_AND_BACK, Gl.GL_FILL);

            DrawBackground(vp.Width, vp.Height);
            if (drawArea.ShowUCSIcon)
            {
                DrawAxes(vp);
            }
            Gl.glMatrixMode(Gl.GL_PROJECTION); // Select The Projection Matrix
            Gl.glLoadIdentity();
            ApplyViewPortMatrix(vp, false);
            drawArea.ClipPlanes.Draw(this);
            UpdateScaleLimits();
            this.frustum.CalculateFrustum(projectionMatrix, modelViewMatrix);
            EnableLight();
            if (this.drawArea.Lights != null)
            {
                for (int i = 1; i < this.drawArea.Lights.Length; i++)
                {
                    if (this.drawArea.Lights[i].Enable)
                    {
                        this.drawArea.Lights[i].DrawLight(this);
                    }
                }
            }
            drawArea.DocInter.OnRender(false);
            this.DrawOverlayWithOrtho(vp.Width, vp.Height, false);
            this.drawArea.Ground.DrawBlendingFloor(this);
            if (vp.GridDisp != GridDisplay.None)
            {
                DrawGrid(vp, drawArea);
            }
        }


        /// <summary>
        /// Draws the current selection into the viewport on top of the existing frame without
        /// clearing it. The selection is transformed by mymatrix, which is multiplied in after the
        /// view matrix.
        /// </summary>
        public void DrawSelectedObjectViewMatrix(IViewPort v, sdMatrix mymatrix)
        {
            sdViewport vp = v as sdViewport;
            int vpLeft, vpTop, vpWidth, vpHeight;
            vpLeft = vp.X + viewportInset;
            vpTop = vp.Y + viewportInset;
            vpWidth = vp.Width - viewportInset - viewportInset;
            vpHeight = vp.Height - viewportInset - viewportInset;

            Gl.glScissor(vpLeft, vpTop, vpWidth, vpHeight);

            Gl.glViewport(vpLeft, vpTop, vpWidth, vpHeight);
            Gl.glMatrixMode(Gl.GL_PROJECTION); // Select The Projection Matrix
            Gl.glLoadIdentity();
            ApplyViewPortMatrix(vp, true);
            MultMatrix44(mymatrix.mat);
            UpdateScaleLimits();
            // The frustum is built after mymatrix has been applied, so culling works in the
            // object's transformed space.
            this.frustum.CalculateFrustum(projectionMatrix, modelViewMatrix);
            Gl.glEnable(Gl.GL_LIGHTING);
            drawArea.Selections.DrawSelectedObjectExt();
            // This pops the current matrix stack, so a matching push must already be on that stack
            // or GL raises a stack-underflow error.
            Gl.glPopMatrix();
            Gl.glFlush();
        }

        #endregion

        #region <<< overrides >>>
        #endregion

        #endregion

        #region <<< Static Functions >>>
        #endregion


        /// <summary>
        /// Runs once, before the first use of sdRender, and sets InitPending to true and
        /// DefaultScale to 1.
        /// </summary>
        static sdRender()
        {
            InitPending = true;
            DefaultScale = 1f;
        }
    }
}
