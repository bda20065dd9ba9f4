/*
 * Draws screen-space textured quads, hatch fills and overlays, and sets up the scissor, viewport
 * and matrix state for one viewport at a time, working between a document drawing layer
 * (drawArea.DocInter) and raw OpenGL calls. Most viewport routines follow the same sequence:
 * shrink the viewport by viewportInset on every side, scissor and set the GL viewport to that
 * rectangle, optionally clear and draw an orthographic overlay, then load this view's projection
 * and model-view, update clip planes and scale limits, and rebuild the frustum before the document
 * renders itself. The hatch methods use the stencil buffer to limit a hatch pattern to the area
 * covered by a polygon boundary. Several methods briefly change shared state such as
 * drawArea.OrthoSize, the texture environment mode or the matrix stacks, and restore it before
 * returning.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using norvoTia.Constants;
using norvoTia.External.Rendering;
using norvoTia.Objects;
using norvoTia.Utility;
using norvoTia.View;
using norvoTia.Main;
using norvoTia.sdGeometry;
using norvoTia.Professional.Shader;
using OpenGl;

namespace norvoTia.RenderEngine
{
    /// <summary>
    /// draw 엔진 생성
    /// </summary>
    public partial class sdRender : IRenderer
    {
        /// <summary>
        /// backgournd
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DrawTextureQuad(sdDrawArea area, float factor, int textureId, ShaderBase shader, int textureWidth, int textureHeight)
        {
            // The quad is sized from the live GL viewport rather than from the area argument, so
            // it exactly fills whatever viewport the caller has already set.
            int[] viewport = new int[4];
            Gl.glGetIntegerv(Gl.GL_VIEWPORT, viewport);
            // The push saves whichever matrix is current on entry, and the identity load lets the
            // corners below be given directly in orthographic view units; the matching pop is near
            // the end of the method.
            Gl.glPushMatrix();
            Gl.glLoadIdentity();
            Point3D[] corners = new Point3D[4];
            for (int i = 0; i < 4; i++)
            {
                corners[i] = new Point3D(0.0, 0.0, 0.0);
            }
            double top;
            double bottom;
            double left;
            double right;
            // Keeps the shorter viewport side at ±OrthoSize and stretches the longer side by the
            // aspect ratio. For an 800x600 viewport the else branch runs: the x extent becomes
            // ±OrthoSize*800/600 and the y extent stays ±OrthoSize, so the quad keeps square
            // texels.
            if (viewport[2] <= viewport[3])
            {
                left = -drawArea.OrthoSize;
                right = drawArea.OrthoSize;
                bottom = -drawArea.OrthoSize * viewport[3] / viewport[2];
                top = drawArea.OrthoSize * viewport[3] / viewport[2];
            }
            else
            {
                left = -drawArea.OrthoSize * viewport[2] / viewport[3];
                right = drawArea.OrthoSize * viewport[2] / viewport[3];
                bottom = -drawArea.OrthoSize;
                top = drawArea.OrthoSize;
            }
            // Every corner sits at the same depth -DEPTH, so the quad is flat and faces the
            // viewer.
            double depth = -DEPTH;
            // Corner order is bottom-left, top-left, top-right, bottom-right, and texCoords below
            // uses the same order so each vertex gets the matching texel.
            corners[0].x = left;
            corners[0].y = bottom;
            corners[0].z = depth;
            corners[1].x = left;
            corners[1].y = top;
            corners[1].z = depth;
            corners[2].x = right;
            corners[2].y = top;
            corners[2].z = depth;
            corners[3].x = right;
            corners[3].y = bottom;
            corners[3].z = depth;
            Point3D[] texCoords = new Point3D[4];
            for (int j = 0; j < 4; j++)
            {
                texCoords[j] = new Point3D(0.0, 0.0, 0.0);
            }
            // Texture coordinates map the viewport's pixel rectangle into a larger texture. For a
            // viewport at (0,0) of 800x600 on a 1024x1024 texture, s runs from 0 to 800/1024 =
            // 0.78125 and t from 0 to 600/1024 = 0.5859375, so only the part of the texture
            // covered by the viewport is shown.
            float viewportY = viewport[1];
            texCoords[0].x = viewport[0] / (double) textureWidth;
            texCoords[0].y = (double) viewportY / textureHeight;
            texCoords[1].x = viewport[0] / (double) textureWidth;
            texCoords[1].y = (double) (viewportY + viewport[3]) / textureHeight;
            texCoords[2].x = (viewport[0] + viewport[2]) / (double) textureWidth;
            texCoords[2].y = (double) (viewportY + viewport[3]) / textureHeight;
            texCoords[3].x = (viewport[0] + viewport[2]) / (double) textureWidth;
            texCoords[3].y = (double) viewportY / textureHeight;
            Gl.glEnable(Gl.GL_TEXTURE_2D);
            // GL_DECAL lets the texture colour replace the fragment colour, so the current glColor
            // does not tint the background; the mode is set back to GL_MODULATE at the very end.
            Gl.glTexEnvf(Gl.GL_TEXTURE_ENV, Gl.GL_TEXTURE_ENV_MODE, Gl.GL_DECAL);
            // With a shader, texture binding is handed to the shader's ApplyTexture; with no
            // shader, the texture is bound directly to GL_TEXTURE_2D.
            if (shader != null)
            {
                shader.ApplyTexture(textureId);
            }
            else
            {
                Gl.glBindTexture(Gl.GL_TEXTURE_2D, textureId);
            }
            Gl.glBegin(Gl.GL_QUADS);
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
            // The shader is disabled only when it was applied above, so the two checks on shader
            // must stay in step.
            if (shader != null)
            {
                shader.Disable();
            }
            Gl.glPopMatrix();
            // Restoring GL_MODULATE after the pop returns texturing to the mode the rest of the
            // renderer draws with.
            Gl.glTexEnvf(Gl.GL_TEXTURE_ENV, Gl.GL_TEXTURE_ENV_MODE, Gl.GL_MODULATE);
        }

        /// <summary>
        /// Same geometry and texture-coordinate mapping as DrawTextureQuad; the only difference is
        /// that the class's BlurShader is used when useBlur is true, in place of a shader passed in
        /// by the caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DrawBlurredTextureQuad(sdDrawArea area, float factor, int textureId, bool useBlur, int textureWidth, int textureHeight)
        {
            int[] viewport = new int[4];
            Gl.glGetIntegerv(Gl.GL_VIEWPORT, viewport);
            Gl.glPushMatrix();
            Gl.glLoadIdentity();
            Point3D[] corners = new Point3D[4];
            for (int i = 0; i < 4; i++)
            {
                corners[i] = new Point3D(0.0, 0.0, 0.0);
            }
            double top;
            double bottom;
            double left;
            double right;
            if (viewport[2] <= viewport[3])
            {
                left = -drawArea.OrthoSize;
                right = drawArea.OrthoSize;
                bottom = -drawArea.OrthoSize * viewport[3] / viewport[2];
                top = drawArea.OrthoSize * viewport[3] / viewport[2];
            }
            else
            {
                left = -drawArea.OrthoSize * viewport[2] / viewport[3];
                right = drawArea.OrthoSize * viewport[2] / viewport[3];
                bottom = -drawArea.OrthoSize;
                top = drawArea.OrthoSize;
            }
            double depth = -DEPTH;
            corners[0].x = left;
            corners[0].y = bottom;
            corners[0].z = depth;
            corners[1].x = left;
            corners[1].y = top;
            corners[1].z = depth;
            corners[2].x = right;
            corners[2].y = top;
            corners[2].z = depth;
            corners[3].x = right;
            corners[3].y = bottom;
            corners[3].z = depth;
            Point3D[] texCoords = new Point3D[4];
            for (int j = 0; j < 4; j++)
            {
                texCoords[j] = new Point3D(0.0, 0.0, 0.0);
            }
            float viewportY = viewport[1];
            texCoords[0].x = viewport[0] / (double) textureWidth;
            texCoords[0].y = (double) viewportY / textureHeight;
            texCoords[1].x = viewport[0] / (double) textureWidth;
            texCoords[1].y = (double) (viewportY + viewport[3]) / textureHeight;
            texCoords[2].x = (viewport[0] + viewport[2]) / (double) textureWidth;
            texCoords[2].y = (double) (viewportY + viewport[3]) / textureHeight;
            texCoords[3].x = (viewport[0] + viewport[2]) / (double) textureWidth;
            texCoords[3].y = (double) viewportY / textureHeight;
            Gl.glEnable(Gl.GL_TEXTURE_2D);
            Gl.glTexEnvf(Gl.GL_TEXTURE_ENV, Gl.GL_TEXTURE_ENV_MODE, Gl.GL_DECAL);
            if (useBlur)
            {
                BlurShader.ApplyTexture(textureId);
            }
            else
            {
                Gl.glBindTexture(Gl.GL_TEXTURE_2D, textureId);
            }
            Gl.glBegin(Gl.GL_QUADS);
            // Emits the four corners in the same bottom-left, top-left, top-right, bottom-right
            // order as the unrolled calls in DrawTextureQuad.
            for (int k = 0; k < 4; k++)
            {
                Gl.glTexCoord2d(texCoords[k].x, texCoords[k].y);
                Gl.glVertex3d(corners[k].x, corners[k].y, corners[k].z);
            }
            Gl.glEnd();
            Gl.glDisable(Gl.GL_TEXTURE_2D);
            if (useBlur)
            {
                BlurShader.Disable();
            }
            Gl.glPopMatrix();
            Gl.glTexEnvf(Gl.GL_TEXTURE_ENV, Gl.GL_TEXTURE_ENV_MODE, Gl.GL_MODULATE);
        }

        /// <summary>
        /// scissor the given view
        /// </summary>
        /// <param name="view">the view</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void SetupXorViewport(sdViewport view, sdDrawArea area)
        {
            // Insetting by viewportInset on every side shrinks the rectangle by twice the inset in
            // each dimension; a view at (0,0) of 800x600 with an inset of 1 becomes (1,1) with
            // size 798x598.
            int x = view.X + viewportInset;
            int y = view.Y + viewportInset;
            int width = view.Width - viewportInset - viewportInset;
            int height = view.Height - viewportInset - viewportInset;
            Gl.glScissor(x, y, width, height);
            Gl.glViewport(x, y, width, height);
            Gl.glMatrixMode(Gl.GL_PROJECTION);
            Gl.glLoadIdentity();
            // When the DrawSelectObjectOnly state is set, the method ends after the projection
            // reset whether or not the view is the active one, so no XOR objects are drawn in that
            // mode.
            if (area.GetDrawingState(DrawingState.DrawSelectObjectOnly))
            {
                if (view == area.ActiveView)
                {
                    return;
                }
            }
            else
            {
                // ApplyViewPortMatrix runs with projection set to true here, then lighting is
                // turned off so XOR figures are drawn in flat colour; the pop and glFinish run
                // only on this path.
                ApplyViewPortMatrix(view, projection: true);
                Gl.glDisable(Gl.GL_LIGHTING);
                area.DocInter.DrawXor(this, area.DocInter.XORCollection);
                Gl.glPopMatrix();
                Gl.glFinish();
            }
        }

        /// <summary>
        /// These thin public wrappers expose single GL calls to callers that hold the renderer and
        /// not the Gl class.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void glScissor(int x, int y, int wid, int hei)
        {
            Gl.glScissor(x, y, wid, hei);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void glViewport(int x, int y, int wid, int hei)
        {
            Gl.glViewport(x, y, wid, hei);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void glMatrixMode(bool IsProjection)
        {
            // true selects the projection stack and false the model-view stack; no other matrix
            // mode can be chosen through this wrapper.
            if (IsProjection)
            {
                Gl.glMatrixMode(Gl.GL_PROJECTION);
            }
            else
            {
                Gl.glMatrixMode(Gl.GL_MODELVIEW);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void glLoadIdentity()
        {
            Gl.glLoadIdentity();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void glFinish()
        {
            Gl.glFinish();
        }

        /// <summary>
        /// Draws a batch of selection objects, starting at counter and going at most number items,
        /// through the view's matrix multiplied by mymatrix. Callers can call it repeatedly to
        /// spread a long list over several frames.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DrawXorObjectViewMatrix(IViewPort view, sdMatrix mymatrix, List<sdSelectBase> objList, ref int counter, int number, bool once)
        {
            int x = view.OriginX + viewportInset;
            int y = view.OriginY + viewportInset;
            int width = view.Width - viewportInset - viewportInset;
            int height = view.Height - viewportInset - viewportInset;
            Gl.glScissor(x, y, width, height);
            Gl.glViewport(x, y, width, height);
            Gl.glMatrixMode(Gl.GL_PROJECTION);
            Gl.glLoadIdentity();
            ApplyViewPortMatrix(view, projection: true);
            MultMatrix44(mymatrix.mat);
            Gl.glDisable(Gl.GL_LIGHTING);
            // start is copied before the loop so that advancing counter inside the loop does not
            // move the loop bounds.
            int start = counter;
            for (int i = start; i < start + number; i++)
            {
                // Stops at the end of the list. Example: counter 10, number 5, 12 objects and once
                // true draws items 10 and 11, leaves counter at 12 and returns at i = 12. On this
                // early exit lighting stays disabled, and glFlush runs before glPopMatrix.
                if (counter >= objList.Count || i >= objList.Count)
                {
                    Gl.glFlush();
                    Gl.glPopMatrix();
                    return;
                }
                sdSelectBase item = objList[i];
                drawArea.DocInter.DrawSelectBaseObject(item);
                // counter advances, and the item is recorded in DrawedSelectBaseObjs, only when
                // once is true; with once false, repeated calls keep drawing the same batch from
                // the same start index.
                if (once)
                {
                    drawArea.DocInter.CurrentRenderSelection.DrawedSelectBaseObjs.Add(item);
                    counter++;
                }
            }
            Gl.glEnable(Gl.GL_LIGHTING);
            Gl.glPopMatrix();
            Gl.glFlush();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DrawXorObjectViewMatrix(IViewPort v, sdMatrix mymatrix, List<sdSelectBase> objList)
        {
            // The IViewPort is cast to sdViewport because X and Y are read from the concrete type;
            // the batched overload above uses OriginX and OriginY from the interface instead.
            sdViewport sdViewport = v as sdViewport;
            int x = sdViewport.X + viewportInset;
            int y = sdViewport.Y + viewportInset;
            int width = sdViewport.Width - viewportInset - viewportInset;
            int height = sdViewport.Height - viewportInset - viewportInset;
            Gl.glScissor(x, y, width, height);
            Gl.glViewport(x, y, width, height);
            Gl.glMatrixMode(Gl.GL_PROJECTION);
            Gl.glLoadIdentity();
            ApplyViewPortMatrix(sdViewport, projection: true);
            MultMatrix44(mymatrix.mat);
            Gl.glDisable(Gl.GL_LIGHTING);
            // Draws every object in the list in one call, with no batching counter and no glFlush
            // at the end.
            for (int i = 0; i < objList.Count; i++)
            {
                drawArea.DocInter.DrawSelectBaseObject(objList[i]);
            }
            Gl.glEnable(Gl.GL_LIGHTING);
            Gl.glPopMatrix();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DrawXorObjectsInViewport(sdViewport view, sdMatrix matrix, List<sdBase> objects)
        {
            int x = view.X + viewportInset;
            int y = view.Y + viewportInset;
            int width = view.Width - viewportInset - viewportInset;
            int height = view.Height - viewportInset - viewportInset;
            Gl.glScissor(x, y, width, height);
            Gl.glViewport(x, y, width, height);
            Gl.glMatrixMode(Gl.GL_PROJECTION);
            Gl.glLoadIdentity();
            ApplyViewPortMatrix(view, projection: true);
            MultMatrix44(matrix.mat);
            Gl.glDisable(Gl.GL_LIGHTING);
            // Drawing is handed to DocInter.DrawXor with this renderer; the surrounding calls only
            // set up the viewport, the combined matrix and the lighting state.
            drawArea.DocInter.DrawXor(this, objects);
            Gl.glEnable(Gl.GL_LIGHTING);
            Gl.glPopMatrix();
            Gl.glFlush();
        }


        /// <summary>
        /// DrawNotSelectedObject
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DrawNotSelectedObject(IViewPort v, bool notselect1)
        {
            sdViewport view = v as sdViewport;

            int x;
            int y;
            int width;
            int height;
            x = view.X + viewportInset;
            y = view.Y + viewportInset;
            width = view.Width - viewportInset - viewportInset;
            height = view.Height - viewportInset - viewportInset;
            // viewLineCount is reset to zero at the start of each viewport pass, before anything
            // is drawn in this view.
            viewLineCount = 0;

            Gl.glScissor(x, y, width, height);
            Gl.glViewport(x, y, width, height);
            // The clear happens after scissoring, so only the inset rectangle of this view is
            // cleared and neighbouring viewports keep their contents.
            glClear();
            // The overlay box is drawn first, with its own orthographic projection and identity
            // model-view; the projection is reset again below before the scene matrices are
            // loaded.
            DrawOverlayBox(view.Width, view.Height, capturing: false);
            if (drawArea.ShowUCSIcon)
            {
                DrawAxes(view);
            }
            Gl.glMatrixMode(Gl.GL_PROJECTION);
            Gl.glLoadIdentity();
            // projection: false is passed here, unlike the XOR paths, which pass true.
            ApplyViewPortMatrix(view, projection: false);
            drawArea.ClipPlanes.Draw(this);
            UpdateScaleLimits();
            // The frustum is rebuilt from projectionMatrix and modelViewMatrix after this view's
            // matrices and clip planes are set, and before OnRender draws the document, so culling
            // matches the view being drawn.
            frustum.CalculateFrustum(projectionMatrix, modelViewMatrix);

            drawArea.DocInter.OnRender(false);

            drawArea.Ground.DrawBlendingFloor(this);

            // Sets blue as the current colour after the document and floor are drawn, so it is the
            // colour still active when the grid is drawn.
            Gl.glColor3d(0.0, 0.0, 1.0);

            Gl.glDisable(Gl.GL_LINE_STIPPLE);

            // A GridDisp of zero turns the grid off for this view.
            if (view.GridDisp != 0)
            {
                DrawGrid(view, drawArea);
            }
        }

        /// <summary>
        /// These two wrappers differ only in the notselect1 flag passed to DrawNotSelectedObject.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DrawNotSelectedObjectsFlagged(sdViewport view)
        {
            DrawNotSelectedObject(view, true);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DrawNotSelectedObjectsUnflagged(sdViewport view)
        {
            DrawNotSelectedObject(view, false);
        }

        /// <summary>
        /// Same pass as DrawNotSelectedObject, except that the axes are drawn before the overlay
        /// box, and the blending floor and the blue colour change are left out.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DrawSceneOnly(sdViewport view)
        {
            int x;
            int y;
            int width;
            int height;
            x = view.X + viewportInset;
            y = view.Y + viewportInset;
            width = view.Width - viewportInset - viewportInset;
            height = view.Height - viewportInset - viewportInset;
            viewLineCount = 0;

            Gl.glScissor(x, y, width, height);
            Gl.glViewport(x, y, width, height);
            glClear();
            if (drawArea.ShowUCSIcon)
            {
                DrawAxes(view);
            }
            DrawOverlayBox(view.Width, view.Height, capturing: false);
            Gl.glMatrixMode(Gl.GL_PROJECTION);
            Gl.glLoadIdentity();
            ApplyViewPortMatrix(view, projection: false);
            drawArea.ClipPlanes.Draw(this);
            UpdateScaleLimits();
            frustum.CalculateFrustum(projectionMatrix, modelViewMatrix);
            drawArea.DocInter.OnRender(false);
            Gl.glDisable(Gl.GL_LINE_STIPPLE);
            if (view.GridDisp != 0)
            {
                DrawGrid(view, drawArea);
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public void EnableDepthTest()
        {
            Gl.glEnable(Gl.GL_DEPTH_TEST);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DisableDepthTest()
        {
            Gl.glDisable(Gl.GL_DEPTH_TEST);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DrawSoftShadowMotionBlur()
        {
            // The accumulation buffer is cleared before use so earlier frames do not add to this
            // result.
            Gl.glClear(Gl.GL_ACCUM_BUFFER_BIT);
            // The 4x4 loop makes 16 passes of weight 1/16, so the weights add up to 1. No drawing
            // happens between the passes, so each one adds the same read buffer.
            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    Gl.glAccum(Gl.GL_ACCUM, 1f / 16f);
                }
            }

            // GL_RETURN with a factor of 1 writes the accumulated image back to the colour buffer
            // unscaled.
            Gl.glAccum(Gl.GL_RETURN, 1f);
        }



        /// <summary>
        /// DrawNorViewEx
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DrawNorViewExNonShadowObjects(IViewPort v)
        {
            sdViewport view = v as sdViewport;

            int x;
            int y;
            int width;
            int height;
            x = view.X + viewportInset;
            y = view.Y + viewportInset;
            width = view.Width - viewportInset - viewportInset;
            height = view.Height - viewportInset - viewportInset;
            viewLineCount = 0;
            Gl.glScissor(x, y, width, height);
            Gl.glViewport(x, y, width, height);
            // This pass does not clear the colour buffer before drawing, unlike
            // DrawNotSelectedObject and DrawSceneOnly; the overlay is drawn through
            // DrawOverlayWithOrtho, which uses the default ortho size.
            DrawOverlayWithOrtho(view.Width, view.Height, capturing: false);
            if (drawArea.ShowUCSIcon)
            {
                DrawAxes(view);
            }
            Gl.glMatrixMode(Gl.GL_PROJECTION);
            Gl.glLoadIdentity();
            ApplyViewPortMatrix(view, projection: false);
            drawArea.ClipPlanes.Draw(this);
            UpdateScaleLimits();
            frustum.CalculateFrustum(projectionMatrix, modelViewMatrix);
            // Lighting is enabled before the lights are drawn. The loop starts at index 1, so
            // Lights[0] is never drawn here, and only lights whose Enable flag is set are drawn.
            EnableLight();
            for (int i = 1; i < drawArea.Lights.Length; i++)
            {
                if (drawArea.Lights[i].Enable)
                {
                    drawArea.Lights[i].DrawLight(this);
                }
            }
            drawArea.DocInter.OnRender(false);
            drawArea.Ground.DrawBlendingFloor(this);

            if (view.GridDisp != 0)
            {
                DrawGrid(view, drawArea);
            }

        }
        /// <summary>
        /// Sets an orthographic projection for the given window size with an identity model-view,
        /// then lets GetOverlayBox draw the bounding box; the box it returns is discarded.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void SetupOrthoViewBox(int width, int height, bool capturing)
        {
            Gl.glMatrixMode(Gl.GL_PROJECTION);
            Gl.glLoadIdentity();
            orthographic(width, height);
            Gl.glMatrixMode(Gl.GL_MODELVIEW);
            Gl.glLoadIdentity();
            GetOverlayBox(out _, capturing: capturing, DrawBoundBox: true);
        }

        /// <summary>
        /// DrawOverlay
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DrawOverlayWithOrtho(int width, int height, bool capturing)
        {
            // The push runs in whatever matrix mode the caller left, while the matching pop runs
            // after the mode has been switched to GL_MODELVIEW.
            Gl.glPushMatrix();
            // OrthoSize is set to DefaultOrthoSize for the orthographic set-up, overlay box and
            // overlay drawing, so overlays do not change with the view's zoom; the saved value is
            // written back before the pop.
            double orthoSize = drawArea.OrthoSize;
            drawArea.OrthoSize = DefaultOrthoSize;
            Gl.glMatrixMode(Gl.GL_PROJECTION);
            Gl.glLoadIdentity();
            orthographic(width, height);
            Gl.glMatrixMode(Gl.GL_MODELVIEW);
            Gl.glLoadIdentity();
            sdBox overlayBox;
            GetOverlayBox(out overlayBox, capturing: capturing, DrawBoundBox: false);
            drawArea.DocInter.DrawOverlay(overlayBox);
            drawArea.OrthoSize = orthoSize;
            Gl.glPopMatrix();
        }

        /// <summary>
        /// sdDrawArea::DrawNaviCube
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DrawViewCube(int width, int height, bool capturing)
        {
            // When the view cube is hidden nothing is drawn and no GL state is changed.
            if (!drawArea.ShowViewCube)
            {
                return;
            }

            // Back faces are culled and depth testing is off while the cube is drawn, so its faces
            // draw over the scene without depth conflicts.
            Gl.glEnable(Gl.GL_CULL_FACE);
            Gl.glCullFace(Gl.GL_BACK);
            Gl.glDisable(Gl.GL_DEPTH_TEST);

            // After a recalculation the cube view is re-framed once, and the flag is cleared so
            // later frames skip this step. The pop balances the model-view push made inside
            // DrawViewCubeFrame, which is then called again to set up the matrices that are used
            // for drawing.
            if(ReCalculateViewCube)
            {
                DrawViewCubeFrame(width, height, true);
                ReCalculateViewCube = false;
                Gl.glPopMatrix();
            }
            DrawViewCubeFrame(width, height, false);

            drawArea.naviBox.DrawPerpective(drawArea.renderer);
            
            // This pop balances the push from the second DrawViewCubeFrame call. Depth testing is
            // then turned on and face culling off, whatever their state was before.
            Gl.glPopMatrix();
            Gl.glEnable(Gl.GL_DEPTH_TEST);
            Gl.glDisable(Gl.GL_CULL_FACE);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DrawViewCubeFrame(int width, int height, bool recalculate)
        {
            // The navigation box's viewport covers the whole window, and its pView supplies the
            // eye matrix and the frustum bounds from m_rcFull, zNear and zFar.
            drawArea.naviBox.SetViewport(0, 0, width, height);
            sdViewport pView = drawArea.naviBox.pView;
            Gl.glMatrixMode(Gl.GL_PROJECTION);
            Gl.glLoadIdentity();

            double[] eyeMatrix = pView.SetPerspective();
            Gl.glMultMatrixd(eyeMatrix);

            Gl.glFrustum(pView.m_rcFull.left, pView.m_rcFull.right, pView.m_rcFull.top, pView.m_rcFull.bottom, pView.zNear, pView.zFar);

            Gl.glMatrixMode(Gl.GL_MODELVIEW);
            Gl.glLoadIdentity();

            // A model-view matrix is pushed here and not popped in this method, so every caller
            // must pop it once after each call, as DrawViewCube does.
            Gl.glPushMatrix();
            Gl.glTranslated(0.0, 0.0, ViewCubeOffset.z);

            if (recalculate)
            {
                // The cube is centred half the bound-box height in from the right and bottom
                // edges. Example: width 800 and a box height of 120 give the centre (740, 60), and
                // the pan below moves the view by (-340, 240) from the window centre (400, 300).
                sdBox windowBoundBox = drawArea.naviBox.GetWindowBoundBox();
                double halfHeight = windowBoundBox.GetHeight() / 2.0;
                Point2D center = new Point2D(width - halfHeight, halfHeight);

                pView.LoadDefault();
                // Zooming to a window 2000 units larger than the viewport on every side makes the
                // cube small relative to the window before it is panned into place.
                double margin = 2000.0;
                pView.ZoomWindowPerspective(new Point2D(-margin, -margin), new Point2D(width + margin, height + margin));
                pView.Pan(-(center.x - width / 2.0), -(center.y - height / 2.0));
            }
        }

        /// <summary>
        /// sdDrawArea::DrawOverlay
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DrawOverlayBox(int width, int height, bool capturing)
        {
            // OrthoSize is saved on entry and written back at the end, so any change made while
            // the overlay is drawn does not last past this call.
            double orthoSize = drawArea.OrthoSize;
            Gl.glMatrixMode(Gl.GL_PROJECTION);
            Gl.glLoadIdentity();
            orthographic(width, height);
            Gl.glMatrixMode(Gl.GL_MODELVIEW);
            Gl.glLoadIdentity();
            sdBox overlayBox;
            GetOverlayBox(out overlayBox, capturing: capturing, DrawBoundBox: true);
            drawArea.DocInter.DrawOverlay(overlayBox);
            drawArea.OrthoSize = orthoSize;
        }

        /// <summary>
        /// sdDrawArea::DrawBackground
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DrawBackground(int width, int height)
        {
            // Same set-up as DrawOverlayBox, but only the overlay bounding box is drawn and
            // DocInter.DrawOverlay is not called.
            double orthoSize = drawArea.OrthoSize;
            Gl.glMatrixMode(Gl.GL_PROJECTION);
            Gl.glLoadIdentity();
            orthographic(width, height);
            Gl.glMatrixMode(Gl.GL_MODELVIEW);
            Gl.glLoadIdentity();
            GetOverlayBox(out _, capturing: false, DrawBoundBox: true);
            drawArea.OrthoSize = orthoSize;
        }


        /// <summary>
        /// sdDrawArea::DrawCalibrate
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DrawCalibrate(IViewPort view)
        {
            sdViewport sdViewport = view as sdViewport;
            int x;
            int y;
            int width;
            int height;
            x = sdViewport.X + viewportInset;
            y = sdViewport.Y + viewportInset;
            width = sdViewport.Width - viewportInset - viewportInset;
            height = sdViewport.Height - viewportInset - viewportInset;
            viewLineCount = 0;

            Gl.glScissor(x, y, width, height);
            Gl.glViewport(x, y, width, height);
            glClear();
            DrawBackground(sdViewport.Width, sdViewport.Height);

            // DrawBorder is followed by a projection set up directly from the viewport, instead of
            // through ApplyViewPortMatrix, so the orthographic and perspective cases are handled
            // separately here.
            DrawViewBorder(x, y, width, height, drawArea);

            Gl.glMatrixMode(Gl.GL_PROJECTION);
            Gl.glLoadIdentity();
            // In the orthographic case the projection comes from orthographic() and the model-view
            // from Object16form; in the perspective case the eye matrix is multiplied into the
            // projection before glFrustum, and the model-view is then loaded the same way.
            if (sdViewport.Projection == ProjType.Orthographic)
            {
                orthographic(sdViewport.Width, sdViewport.Height);

                Gl.glMatrixMode(Gl.GL_MODELVIEW);
                Gl.glLoadIdentity();
                Gl.glMultMatrixd(sdViewport.Object16form);
            }
            else
            {
                double[] eyeMatrix = sdViewport.SetPerspective();
                Gl.glMultMatrixd(eyeMatrix);

                Gl.glFrustum(sdViewport.m_rcFull.left, sdViewport.m_rcFull.right, sdViewport.m_rcFull.top, sdViewport.m_rcFull.bottom, sdViewport.zNear, sdViewport.zFar);
                Gl.glMatrixMode(Gl.GL_MODELVIEW);
                Gl.glLoadIdentity();
                Gl.glMultMatrixd(sdViewport.Object16form);
            }
            drawArea.ClipPlanes.Draw(this);
            // The matrices just built are copied into the renderer before the scale limits and
            // frustum are computed, so both use this calibrated view.
            CopyCurrentMatrix(sdViewport);
            UpdateScaleLimits();
            frustum.CalculateFrustum(projectionMatrix, modelViewMatrix);
            // As in DrawNorViewExNonShadowObjects the loop starts at index 1, but EnableLight is
            // not called first.
            for (int i = 1; i < drawArea.Lights.Length; i++)
            {
                if (drawArea.Lights[i].Enable)
                {
                    drawArea.Lights[i].DrawLight(this);
                }
            }
            drawArea.DocInter.OnRender(false);
            Gl.glDisable(Gl.GL_LINE_STIPPLE);

            if (sdViewport.GridDisp != 0)
            {
                DrawGrid(sdViewport, drawArea);
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DrawStencilObject(IPolyhatch poly)
        {
            // First pass: with colour writes and depth testing off, every fragment of the boundary
            // writes 1 into the stencil buffer, marking the covered area without drawing it.
            Gl.glDisable(Gl.GL_DEPTH_TEST);
            Gl.glColorMask(Gl.GL_FALSE, Gl.GL_FALSE, Gl.GL_FALSE, Gl.GL_FALSE);
            Gl.glEnable(Gl.GL_STENCIL_TEST);
            Gl.glStencilOp(Gl.GL_REPLACE, Gl.GL_REPLACE, Gl.GL_REPLACE);
            Gl.glStencilFunc(Gl.GL_ALWAYS, 1, uint.MaxValue);
            poly.DrawAllObject(this);
            // Second pass: colour and depth are turned back on, and the hatch pattern passes only
            // where the stencil value equals 1, so it is clipped to the boundary. The stencil bits
            // are left set when the method returns.
            Gl.glColorMask(Gl.GL_TRUE, Gl.GL_TRUE, Gl.GL_TRUE, Gl.GL_TRUE);
            Gl.glEnable(Gl.GL_DEPTH_TEST);
            Gl.glStencilOp(Gl.GL_KEEP, Gl.GL_KEEP, Gl.GL_KEEP);
            Gl.glStencilFunc(Gl.GL_EQUAL, 1, uint.MaxValue);
            poly.DrawHatchPatern(this);
            Gl.glDisable(Gl.GL_STENCIL_TEST);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DrawHatchFinal(IPolyhatch poly)
        {
            Gl.glDisable(Gl.GL_LIGHTING);
            Gl.glEnable(Gl.GL_STENCIL_TEST);
            Gl.glColorMask(Gl.GL_FALSE, Gl.GL_FALSE, Gl.GL_FALSE, Gl.GL_FALSE);
            // Depth writes are off during the stencil passes, so the invisible boundary does not
            // hide later geometry.
            Gl.glDepthMask(Gl.GL_FALSE);
            Gl.glColorMask(Gl.GL_FALSE, Gl.GL_FALSE, Gl.GL_FALSE, Gl.GL_FALSE);
            Gl.glStencilFunc(Gl.GL_ALWAYS, 1, 1);
            // GL_INVERT on both depth-fail and depth-pass flips the stencil for every fragment of
            // the boundary, giving an even-odd fill: a pixel inside the outer loop and one hole is
            // covered twice and ends at 0, so it is not hatched.
            Gl.glStencilOp(Gl.GL_KEEP, Gl.GL_INVERT, Gl.GL_INVERT);
            poly.DrawAllObject(this);
            Gl.glColorMask(Gl.GL_TRUE, Gl.GL_TRUE, Gl.GL_TRUE, Gl.GL_TRUE);
            // The reference and mask of 1 test only the lowest stencil bit, which holds the
            // odd/even coverage count from the pass before.
            Gl.glStencilFunc(Gl.GL_EQUAL, 1, 1);
            Gl.glStencilOp(Gl.GL_KEEP, Gl.GL_KEEP, Gl.GL_KEEP);
            poly.DrawHatchPatern(this);
            Gl.glColorMask(Gl.GL_FALSE, Gl.GL_FALSE, Gl.GL_FALSE, Gl.GL_FALSE);
            // Third pass: drawing the boundary again with reference 0 and GL_REPLACE writes 0
            // wherever the polygon covers, clearing its stencil marks for the next hatch.
            Gl.glStencilFunc(Gl.GL_ALWAYS, 0, 0);
            Gl.glStencilOp(Gl.GL_REPLACE, Gl.GL_REPLACE, Gl.GL_REPLACE);
            poly.DrawAllObject(this);
            Gl.glColorMask(Gl.GL_TRUE, Gl.GL_TRUE, Gl.GL_TRUE, Gl.GL_TRUE);
            // On return depth testing and depth writes are on and the stencil test is off, while
            // lighting is left disabled.
            Gl.glEnable(Gl.GL_DEPTH_TEST);
            Gl.glDepthMask(Gl.GL_TRUE);
            Gl.glDisable(Gl.GL_STENCIL_TEST);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DrawHatchPattern(IPolyhatch poly)
        {
            // Same three-pass stencil sequence as DrawHatchFinal: an even-odd invert pass to mark
            // the boundary, a hatch pass limited to stencil bit 1, then a clearing pass.
            Gl.glDisable(Gl.GL_LIGHTING);
            Gl.glEnable(Gl.GL_STENCIL_TEST);
            Gl.glColorMask(Gl.GL_FALSE, Gl.GL_FALSE, Gl.GL_FALSE, Gl.GL_FALSE);
            Gl.glDepthMask(Gl.GL_FALSE);
            Gl.glColorMask(Gl.GL_FALSE, Gl.GL_FALSE, Gl.GL_FALSE, Gl.GL_FALSE);
            Gl.glStencilFunc(Gl.GL_ALWAYS, 1, 1);
            Gl.glStencilOp(Gl.GL_KEEP, Gl.GL_INVERT, Gl.GL_INVERT);
            poly.DrawAllObject(this);
            Gl.glColorMask(Gl.GL_TRUE, Gl.GL_TRUE, Gl.GL_TRUE, Gl.GL_TRUE);
            Gl.glStencilFunc(Gl.GL_EQUAL, 1, 1);
            Gl.glStencilOp(Gl.GL_KEEP, Gl.GL_KEEP, Gl.GL_KEEP);
            poly.DrawHatchPatern(this);
            // As in DrawHatchFinal, the boundary is drawn again after this state change, so the
            // stencil bits set above are cleared before the method returns.
            Gl.glColorMask(Gl.GL_FALSE, Gl.GL_FALSE, Gl.GL_FALSE, Gl.GL_FALSE);
            Gl.glStencilFunc(Gl.GL_ALWAYS, 0, 0);
            Gl.glStencilOp(Gl.GL_REPLACE, Gl.GL_REPLACE, Gl.GL_REPLACE);
            poly.DrawAllObject(this);
            Gl.glColorMask(Gl.GL_TRUE, Gl.GL_TRUE, Gl.GL_TRUE, Gl.GL_TRUE);
            Gl.glEnable(Gl.GL_DEPTH_TEST);
            Gl.glDepthMask(Gl.GL_TRUE);
            Gl.glDisable(Gl.GL_STENCIL_TEST);
        }

        /// <summary>
        /// Aim Drawing
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DrawAxisMarker()
        {
            // Draws a square turned 45 degrees in the z = 0 plane of the current coordinates, with
            // corners 10 units from the origin along the x and y axes.
            Gl.glBegin(Gl.GL_QUADS);
            Gl.glVertex3f(-10f, 0f, 0f);
            Gl.glVertex3f(0f, 10f, 0f);
            Gl.glVertex3f(10f, 0f, 0f);
            Gl.glVertex3f(0f, -10f, 0f);
            Gl.glEnd();
        }
    }
}
