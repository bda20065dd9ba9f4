/*
 * Draws meshes, point sets, circles and line primitives through fixed-function OpenGL, and
 * switches the GL state that other drawing code toggles around them: blending, stencil, culling,
 * scissor, stipple, clip planes, draw buffer and matrices. Mesh drawing reads flat float arrays of
 * vertices, normals and texture coordinates from an IMesh and issues one glDrawArrays per call, as
 * quads or triangles. Most methods enable what they need and disable it again before returning.
 * The Fast draws and the Begin helpers instead rely on the caller to enable client arrays or to
 * close a primitive. Pairs such as EnableTransparent/DisableTransparent, StartStencil/EndStencil
 * and SetupTextureMapping/TeardownTextureMapping must be called in order, since the second undoes
 * what the first set.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using norvoTia.External.Rendering;
using norvoTia.MeshIndex;
using norvoTia.sdGeometry;
using norvoTia.SymbolTable;
using norvoTia.SymbolTable.Collections;
using norvoTia.Main;
using norvoTia.Objects.Solid;
using OpenGl;
using System.Runtime.CompilerServices;

namespace norvoTia.RenderEngine
{
    /// <summary>
    /// Drawer.
    /// </summary>
    public partial class sdRender : IRenderer
    {
        /// <summary>
        /// Draw shade mesh.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DrawShadeMesh(IMesh mesh)
        {
            // A mesh is drawn textured only when texturing is switched on and it holds a texture
            // id; a TextureID of -1 or lower falls through to the plain path even if TextureOn is
            // true.
            if (mesh.TextureOn && mesh.TextureID > -1)
            {
                Gl.glEnable(Gl.GL_TEXTURE_2D);
                // ColorOGL must hold four components; under the default texture environment this
                // RGBA colour modulates the texel colours.
                Gl.glColor4f(mesh.ColorOGL[0], mesh.ColorOGL[1], mesh.ColorOGL[2], mesh.ColorOGL[3]);
                Gl.glBindTexture(Gl.GL_TEXTURE_2D, mesh.TextureID); // Bind the ID texture specified by the 2nd parameter
                                                                    // Specify the texture coordinates and vertices:
                Gl.glEnableClientState(Gl.GL_TEXTURE_COORD_ARRAY);
                // The textured path always enables the normal array and passes PNorList, so a
                // textured mesh needs normals; only the untextured path tolerates a null PNorList.
                Gl.glEnableClientState(Gl.GL_NORMAL_ARRAY);
                Gl.glEnableClientState(Gl.GL_VERTEX_ARRAY);
                Gl.glPolygonMode(Gl.GL_FRONT_AND_BACK, Gl.GL_FILL);

                Gl.glTexCoordPointer(2, Gl.GL_FLOAT, 0, mesh.TextCor);
                Gl.glNormalPointer(Gl.GL_FLOAT, 0, mesh.PNorList);
                Gl.glVertexPointer(3, Gl.GL_FLOAT, 0, mesh.Vertex);

                // Every four consecutive vertices make one quad, so 24 vertices give 6 quads; each
                // pointer array must cover NumVertex entries, two floats each for TextCor and
                // three each for PNorList and Vertex.
                Gl.glDrawArrays(Gl.GL_QUADS, 0, mesh.NumVertex);

                // All the state enabled above is switched off again, so the next draw starts with
                // texturing and client arrays off.
                Gl.glDisable(Gl.GL_TEXTURE_2D);
                Gl.glDisableClientState(Gl.GL_TEXTURE_COORD_ARRAY);
                Gl.glDisableClientState(Gl.GL_NORMAL_ARRAY);
                Gl.glDisableClientState(Gl.GL_VERTEX_ARRAY);
            }
            else
            {
                // Normals are optional here; without them only the vertex array is enabled, and
                // lighting uses whatever current normal GL already holds.
                if (mesh.PNorList != null)
                {
                    Gl.glEnableClientState(Gl.GL_NORMAL_ARRAY);
                }

                Gl.glEnableClientState(Gl.GL_VERTEX_ARRAY);

                if (mesh.PNorList != null)
                {
                    Gl.glNormalPointer(Gl.GL_FLOAT, 0, mesh.PNorList);
                }

                Gl.glVertexPointer(3, Gl.GL_FLOAT, 0, mesh.Vertex);
                Gl.glPolygonMode(Gl.GL_FRONT_AND_BACK, Gl.GL_FILL);
                Gl.glDrawArrays(Gl.GL_QUADS, 0, mesh.NumVertex);

                // Disabled only under the same null test that enabled it, keeping enable and
                // disable paired.
                if (mesh.PNorList != null)
                {
                    Gl.glDisableClientState(Gl.GL_NORMAL_ARRAY);
                }

                Gl.glDisableClientState(Gl.GL_VERTEX_ARRAY);
            }
        }
        /// <summary>
        /// Sets up texture coordinate generation and binding for a textured mesh, choosing cube
        /// map, sphere map or plain 2D texture from the mesh flags. It must be followed by
        /// TeardownTextureMapping with the same mesh, because for sphere and cube maps it leaves a
        /// pushed texture matrix and GL_TEXTURE as the current matrix mode.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetupTextureMapping(IMesh mesh)
        {
            if (mesh.CubeMap)
            {
                // For cube maps GL generates the S, T and R coordinates from normals or reflection
                // vectors, so the TextCor array supplied later is overridden on those axes.
                Gl.glEnable(Gl.GL_TEXTURE_CUBE_MAP);
                Gl.glEnable(Gl.GL_TEXTURE_GEN_S);
                Gl.glEnable(Gl.GL_TEXTURE_GEN_T);
                Gl.glEnable(Gl.GL_TEXTURE_GEN_R);

                // Reflection mapping makes the lookup follow the eye's reflected direction; normal
                // mapping indexes the cube by the surface normal instead.
                if (mesh.CubeMapReflection)
                {
                    Gl.glTexGeni(Gl.GL_S, Gl.GL_TEXTURE_GEN_MODE, Gl.GL_REFLECTION_MAP);
                    Gl.glTexGeni(Gl.GL_T, Gl.GL_TEXTURE_GEN_MODE, Gl.GL_REFLECTION_MAP);
                    Gl.glTexGeni(Gl.GL_R, Gl.GL_TEXTURE_GEN_MODE, Gl.GL_REFLECTION_MAP);
                }
                else
                {
                    Gl.glTexGeni(Gl.GL_S, Gl.GL_TEXTURE_GEN_MODE, Gl.GL_NORMAL_MAP);
                    Gl.glTexGeni(Gl.GL_T, Gl.GL_TEXTURE_GEN_MODE, Gl.GL_NORMAL_MAP);
                    Gl.glTexGeni(Gl.GL_R, Gl.GL_TEXTURE_GEN_MODE, Gl.GL_NORMAL_MAP);
                }

                Gl.glBindTexture(Gl.GL_TEXTURE_CUBE_MAP, mesh.TextureID);
            }
            else
            {
                // Sphere mapping generates only S and T and uses an ordinary 2D texture; the plain
                // case binds the texture and leaves coordinates to the TextCor array.
                if (mesh.SphereMap)
                {
                    Gl.glTexGeni(Gl.GL_S, Gl.GL_TEXTURE_GEN_MODE, Gl.GL_SPHERE_MAP);
                    Gl.glTexGeni(Gl.GL_T, Gl.GL_TEXTURE_GEN_MODE, Gl.GL_SPHERE_MAP);
                    Gl.glEnable(Gl.GL_TEXTURE_GEN_S);
                    Gl.glEnable(Gl.GL_TEXTURE_GEN_T);
                    Gl.glEnable(Gl.GL_TEXTURE_2D);
                    Gl.glBindTexture(Gl.GL_TEXTURE_2D, mesh.TextureID);
                }
                else
                {
                    Gl.glEnable(Gl.GL_TEXTURE_2D);
                    Gl.glBindTexture(Gl.GL_TEXTURE_2D, mesh.TextureID);
                }
            }

            // Only the generated-coordinate modes adjust the texture matrix; the push here is the
            // one popped in TeardownTextureMapping.
            if (mesh.SphereMap || mesh.CubeMap)
            {
                Gl.glMatrixMode(Gl.GL_TEXTURE);
                Gl.glPushMatrix();

                // An identity texture matrix is skipped because multiplying by it changes nothing;
                // otherwise the 4x4 matrix is flattened into the 16-element layout glMultMatrixd
                // expects.
                if (!mesh.TextureMat.IsIdentity())
                {
                    double[] m = new double[16];
                    norvoTia.sdGeometry.sdMatrix.Past4x4to16MatrixOpenGL(mesh.TextureMat.mat, m);
                    Gl.glMultMatrixd(m);
                }

                // The active view's InverseCubeMapMatrix is applied last on the texture stack, so
                // generated coordinates pass through it; it must hold 16 doubles.
                Gl.glMultMatrixd(drawArea.ActiveView.InverseCubeMapMatrix);
            }
        }

        /// <summary>
        /// Undoes SetupTextureMapping for the same mesh flags: it pops the texture matrix, returns
        /// the matrix mode to GL_MODELVIEW, and disables the texture target and coordinate
        /// generation that setup enabled.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void TeardownTextureMapping(IMesh mesh)
        {
            if (mesh.SphereMap || mesh.CubeMap)
            {
                // The pop happens while GL_TEXTURE is still the current mode, so it restores the
                // texture stack; switching the mode first would pop the modelview stack instead.
                Gl.glPopMatrix();
                Gl.glMatrixMode(Gl.GL_MODELVIEW);
            }

            // The branches mirror setup: a cube map turns off three generated axes, a sphere map
            // two axes plus 2D texturing, and the plain case only 2D texturing.
            if (mesh.CubeMap)
            {
                Gl.glDisable(Gl.GL_TEXTURE_CUBE_MAP);
                Gl.glDisable(Gl.GL_TEXTURE_GEN_S);
                Gl.glDisable(Gl.GL_TEXTURE_GEN_T);
                Gl.glDisable(Gl.GL_TEXTURE_GEN_R);
            }
            else if (mesh.SphereMap)
            {
                Gl.glDisable(Gl.GL_TEXTURE_2D);
                Gl.glDisable(Gl.GL_TEXTURE_GEN_S);
                Gl.glDisable(Gl.GL_TEXTURE_GEN_T);
            }
            else //if this model is not using a parameter-texture mapping system.
            {
                Gl.glDisable(Gl.GL_TEXTURE_2D);
            }
        }

        /// <summary>
        /// Draw shade mesh.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DrawShadeMesh(IMesh mesh, bool IsTriangle, bool shadow)
        {
            // Uses the same textured test as the single-argument overload, but texturing goes
            // through SetupTextureMapping so cube and sphere maps work; the shadow flag has no
            // effect on this path.
            if (mesh.TextureOn && mesh.TextureID > -1)
            {
                SetupTextureMapping(mesh);
                Gl.glEnableClientState(Gl.GL_TEXTURE_COORD_ARRAY);
                Gl.glEnableClientState(Gl.GL_NORMAL_ARRAY);
                Gl.glEnableClientState(Gl.GL_VERTEX_ARRAY);
                Gl.glPolygonMode(Gl.GL_FRONT_AND_BACK, Gl.GL_FILL);

                Gl.glTexCoordPointer(2, Gl.GL_FLOAT, 0, mesh.TextCor);
                Gl.glNormalPointer(Gl.GL_FLOAT, 0, mesh.PNorList);
                Gl.glVertexPointer(3, Gl.GL_FLOAT, 0, mesh.Vertex);

                // IsTriangle picks three vertices per primitive instead of four, so 12 vertices
                // make 4 triangles or 3 quads.
                if (IsTriangle)
                {
                    Gl.glDrawArrays(Gl.GL_TRIANGLES, 0, mesh.NumVertex);
                }
                else
                {
                    Gl.glDrawArrays(Gl.GL_QUADS, 0, mesh.NumVertex);
                }

                // TEXTURE_2D is disabled here and again in TeardownTextureMapping for non-cube
                // meshes; teardown runs last so the texture matrix is popped only after the draw
                // that used it.
                Gl.glDisable(Gl.GL_TEXTURE_2D);
                Gl.glDisableClientState(Gl.GL_TEXTURE_COORD_ARRAY);
                Gl.glDisableClientState(Gl.GL_NORMAL_ARRAY);
                Gl.glDisableClientState(Gl.GL_VERTEX_ARRAY);
                TeardownTextureMapping(mesh);
            }
            else
            {
                // A shadow pass feeds positions only, with no normals or texture coordinates, and
                // returns before the normal handling below.
                if (shadow)
                {
                    Gl.glEnableClientState(Gl.GL_VERTEX_ARRAY);
                    Gl.glVertexPointer(3, Gl.GL_FLOAT, 0, mesh.Vertex);
                    Gl.glPolygonMode(Gl.GL_FRONT_AND_BACK, Gl.GL_FILL);

                    if (IsTriangle)
                    {
                        Gl.glDrawArrays(Gl.GL_TRIANGLES, 0, mesh.NumVertex);
                    }
                    else
                    {
                        Gl.glDrawArrays(Gl.GL_QUADS, 0, mesh.NumVertex);
                    }

                    Gl.glDisableClientState(Gl.GL_VERTEX_ARRAY);
                    return;
                }


                // Same optional-normal handling as the single-argument overload, extended with the
                // triangle or quad choice.
                if (mesh.PNorList != null)
                {
                    Gl.glEnableClientState(Gl.GL_NORMAL_ARRAY);
                }

                Gl.glEnableClientState(Gl.GL_VERTEX_ARRAY);

                if (mesh.PNorList != null)
                {
                    Gl.glNormalPointer(Gl.GL_FLOAT, 0, mesh.PNorList);
                }

                Gl.glVertexPointer(3, Gl.GL_FLOAT, 0, mesh.Vertex);
                Gl.glPolygonMode(Gl.GL_FRONT_AND_BACK, Gl.GL_FILL);

                if (IsTriangle)
                {
                    Gl.glDrawArrays(Gl.GL_TRIANGLES, 0, mesh.NumVertex);
                }
                else
                {
                    Gl.glDrawArrays(Gl.GL_QUADS, 0, mesh.NumVertex);
                }

                if (mesh.PNorList != null)
                {
                    Gl.glDisableClientState(Gl.GL_NORMAL_ARRAY);
                }

                Gl.glDisableClientState(Gl.GL_VERTEX_ARRAY);
            }
        }

        /// <summary>
        /// Draw shade mesh fast.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DrawShadeMeshFast(IMesh mesh)
        {
            // The Fast variants enable no vertex or normal arrays themselves. The caller must
            // enable them, for example through EnableVertexArray and EnableNormalArray, and
            // disable them afterwards. Only the texture coordinate array and 2D texturing are
            // switched on and off here.
            if (mesh.TextureOn && mesh.TextureID > -1)
            {
                // No texture is bound here, so whatever texture is currently bound to
                // GL_TEXTURE_2D is used, and no colour is set.
                Gl.glEnable(Gl.GL_TEXTURE_2D);
                Gl.glEnableClientState(Gl.GL_TEXTURE_COORD_ARRAY);
                Gl.glPolygonMode(Gl.GL_FRONT_AND_BACK, Gl.GL_FILL);

                Gl.glTexCoordPointer(2, Gl.GL_FLOAT, 0, mesh.TextCor);
                Gl.glNormalPointer(Gl.GL_FLOAT, 0, mesh.PNorList);
                Gl.glVertexPointer(3, Gl.GL_FLOAT, 0, mesh.Vertex);
                Gl.glDrawArrays(Gl.GL_QUADS, 0, mesh.NumVertex);

                Gl.glDisableClientState(Gl.GL_TEXTURE_COORD_ARRAY);
                Gl.glDisable(Gl.GL_TEXTURE_2D);
            }
            else
            {
                // Normals are passed without a null check, unlike DrawShadeMesh, so a null
                // PNorList is only workable if the caller left the normal array disabled.
                Gl.glNormalPointer(Gl.GL_FLOAT, 0, mesh.PNorList);
                Gl.glVertexPointer(3, Gl.GL_FLOAT, 0, mesh.Vertex);
                Gl.glPolygonMode(Gl.GL_FRONT_AND_BACK, Gl.GL_FILL);
                Gl.glDrawArrays(Gl.GL_QUADS, 0, mesh.NumVertex);
            }
        }

        /// <summary>
        /// Draw shade mesh fast.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DrawShadeMeshFast(IMesh mesh, bool IsTriangle)
        {
            // Same as the one-argument Fast variant with the primitive type chosen by IsTriangle;
            // the caller still owns the vertex and normal array state.
            if (mesh.TextureOn && mesh.TextureID > -1)
            {
                Gl.glEnable(Gl.GL_TEXTURE_2D);
                Gl.glEnableClientState(Gl.GL_TEXTURE_COORD_ARRAY);
                Gl.glPolygonMode(Gl.GL_FRONT_AND_BACK, Gl.GL_FILL);

                Gl.glTexCoordPointer(2, Gl.GL_FLOAT, 0, mesh.TextCor);
                Gl.glNormalPointer(Gl.GL_FLOAT, 0, mesh.PNorList);
                Gl.glVertexPointer(3, Gl.GL_FLOAT, 0, mesh.Vertex);

                if (IsTriangle)
                {
                    Gl.glDrawArrays(Gl.GL_TRIANGLES, 0, mesh.NumVertex);
                }
                else
                {
                    Gl.glDrawArrays(Gl.GL_QUADS, 0, mesh.NumVertex);
                }

                Gl.glDisableClientState(Gl.GL_TEXTURE_COORD_ARRAY);
                Gl.glDisable(Gl.GL_TEXTURE_2D);
            }
            else
            {
                // This branch draws triangles or quads according to IsTriangle.
                Gl.glNormalPointer(Gl.GL_FLOAT, 0, mesh.PNorList);
                Gl.glVertexPointer(3, Gl.GL_FLOAT, 0, mesh.Vertex);
                Gl.glPolygonMode(Gl.GL_FRONT_AND_BACK, Gl.GL_FILL);
                Gl.glDrawArrays(IsTriangle ? Gl.GL_TRIANGLES : Gl.GL_QUADS, 0, mesh.NumVertex);
            }
        }

        /// <summary>
        /// Draw mesh points.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DrawMeshPoints(IMesh mesh, float size)
        {
            // Only Vertex is read, NumVertex positions of three floats each. Point size is
            // restored to 1 afterwards so later point draws are not enlarged.
            Gl.glPointSize(size);
            Gl.glEnableClientState(Gl.GL_VERTEX_ARRAY);
            Gl.glVertexPointer(3, Gl.GL_FLOAT, 0, mesh.Vertex);
            Gl.glDrawArrays(Gl.GL_POINTS, 0, mesh.NumVertex);
            Gl.glDisableClientState(Gl.GL_VERTEX_ARRAY);
            Gl.glPointSize(1.0f);
        }

        /// <summary>
        /// Enable transparent.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void EnableTransparent()
        {
            // Standard alpha blending gives src*alpha + dst*(1-alpha), so alpha 0.25 keeps 75% of
            // what was behind. Depth writes are turned off so transparent surfaces do not hide
            // ones drawn after them, while depth testing still applies.
            Gl.glEnable(Gl.GL_BLEND);         // Turn Blending On
            Gl.glDepthMask(Gl.GL_FALSE);
            Gl.glBlendFunc(Gl.GL_SRC_ALPHA, Gl.GL_ONE_MINUS_SRC_ALPHA);
        }

        /// <summary>
        /// Disable transparent.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DisableTransparent()
        {
            // Restores opaque drawing. Code that called EnableTransparent must call this to turn
            // depth writes back on, or later opaque geometry will not update the depth buffer.
            Gl.glDisable(Gl.GL_BLEND);
            Gl.glDepthMask(Gl.GL_TRUE);
        }

        /// <summary>
        /// Client-array toggles for callers of the Fast draws, which do not manage array state
        /// themselves.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void EnableTextureArray()
        {
            Gl.glEnableClientState(Gl.GL_TEXTURE_COORD_ARRAY);
        }

        /// <summary>
        /// Enable vertex array.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void EnableVertexArray()
        {
            Gl.glEnableClientState(Gl.GL_VERTEX_ARRAY);
        }

        /// <summary>
        /// Enable normal array.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void EnableNormalArray()
        {
            Gl.glEnableClientState(Gl.GL_NORMAL_ARRAY);
        }

        /// <summary>
        /// Enable stencil test.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void EnableStencil()
        {
            // Only turns the test on; the stencil function and operations come from
            // StartStencil/EndStencil or BeginStencilWrite/EndStencilWrite.
            Gl.glEnable(Gl.GL_STENCIL_TEST);
        }

        /// <summary>
        /// Disable stencil test.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DisableStencil()
        {
            Gl.glDisable(Gl.GL_STENCIL_TEST);
        }

        /// <summary>
        /// Start stencil test.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void StartStencil()
        {
            // we are not going to draw into the color buffer.
            Gl.glDisable(Gl.GL_DEPTH_TEST);
            // With depth testing off every fragment passes, so whatever is drawn next writes the
            // reference 1 into the stencil buffer under its full footprint, with colour writes
            // suppressed.
            Gl.glColorMask(Gl.GL_FALSE, Gl.GL_FALSE, Gl.GL_FALSE, Gl.GL_FALSE);
            Gl.glEnable(Gl.GL_STENCIL_TEST);
            Gl.glStencilOp(Gl.GL_REPLACE, Gl.GL_REPLACE, Gl.GL_REPLACE);
            Gl.glStencilFunc(Gl.GL_ALWAYS, 1, 0xffffffff);                   
        }

        /// <summary>
        /// End stencil test.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void EndStencil()
        {
            // After this, later draws are confined to pixels marked 1 by the geometry drawn since
            // StartStencil, and the mask is left unchanged. The stencil test stays enabled until
            // DisableStencil.
            Gl.glColorMask(Gl.GL_TRUE, Gl.GL_TRUE, Gl.GL_TRUE, Gl.GL_TRUE);
            Gl.glEnable(Gl.GL_DEPTH_TEST);
            Gl.glStencilFunc(Gl.GL_EQUAL, 1, 0xffffffff);                   // draw only when there is stencil
            Gl.glStencilOp(Gl.GL_KEEP, Gl.GL_KEEP, Gl.GL_KEEP);                   // don't modify the stencil buffer
        }

        /// <summary>
        /// Parity marking: each fragment that passes or fails the depth test inverts the stencil
        /// value, so a pixel covered an odd number of times ends with a nonzero low bit. Stencil
        /// testing must already be enabled, since this method does not enable it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void BeginStencilWrite()
        {
            Gl.glColorMask(Gl.GL_FALSE, Gl.GL_FALSE, Gl.GL_FALSE, Gl.GL_FALSE);
            Gl.glStencilFunc(Gl.GL_ALWAYS, 1, 1);
            Gl.glStencilOp(Gl.GL_KEEP, Gl.GL_INVERT, Gl.GL_INVERT);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void EndStencilWrite()
        {
            Gl.glColorMask(Gl.GL_TRUE, Gl.GL_TRUE, Gl.GL_TRUE, Gl.GL_TRUE);
            // Draws only where the low stencil bit is 0, meaning pixels covered an even number of
            // times during the write pass, such as zero or two overlapping faces, and leaves the
            // buffer as it is.
            Gl.glStencilFunc(Gl.GL_EQUAL, 0, 1);
            Gl.glStencilOp(Gl.GL_KEEP, Gl.GL_KEEP, Gl.GL_KEEP);
        }


        /// <summary>
        /// Disable vertex array.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DisableVertexArray()
        {
            Gl.glDisableClientState(Gl.GL_VERTEX_ARRAY);
        }

        /// <summary>
        /// Disable normal array.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DisableNormalArray()
        {
            Gl.glDisableClientState(Gl.GL_NORMAL_ARRAY);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DisableTextureArray()
        {
            Gl.glDisableClientState(Gl.GL_TEXTURE_COORD_ARRAY);
        }

        /// <summary>
        /// Draw shade mesh VBO.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DrawShadeMeshVBO(IMesh mesh)
        {
            // Textured meshes are not drawn by this path at all; only untextured meshes stored in
            // buffer objects are rendered.
            if (mesh.TextureOn)
            {
                return;
            }

            Gl.glPolygonMode(Gl.GL_FRONT_AND_BACK, Gl.GL_FILL);
            Gl.glEnableClientState(Gl.GL_NORMAL_ARRAY);
            Gl.glEnableClientState(Gl.GL_VERTEX_ARRAY);

            // M_nVBOVertices[0] holds the vertex buffer and [1] the normal buffer. With a buffer
            // bound, the pointer argument is an offset into it, so 0 means the start of the
            // buffer.
            Gl.glBindBufferARB(Gl.GL_ARRAY_BUFFER_ARB, mesh.M_nVBOVertices[1]);          // Bind the normal buffer
            Gl.glNormalPointer(Gl.GL_FLOAT, 0, (IntPtr)0);                          // Set the normal pointer to the normal buffer

            Gl.glBindBufferARB(Gl.GL_ARRAY_BUFFER_ARB, mesh.M_nVBOVertices[0]);          // Bind the vertex buffer
            Gl.glVertexPointer(3, Gl.GL_FLOAT, 0, (IntPtr)0);                        // Set the vertex pointer to the vertex buffer

            Gl.glDrawArrays(Gl.GL_QUADS, 0, mesh.NumVertex);                    // Draw the object with the specified vertices
            Gl.glDisableClientState(Gl.GL_NORMAL_ARRAY);                     // Turn off the normal pointer state
            Gl.glDisableClientState(Gl.GL_VERTEX_ARRAY);                     // Turn off the vertex pointer state

            // Unbinding matters for later client-array draws that pass managed arrays: with a
            // buffer still bound, their pointers would be read as offsets into it.
            Gl.glBindBufferARB(Gl.GL_ARRAY_BUFFER_ARB, 0);                              // Unbind any VBO's
            // Leaves the polygon mode as GL_LINE rather than restoring the previous mode, so a
            // following draw that sets no polygon mode renders as wireframe.
            Gl.glPolygonMode(Gl.GL_FRONT_AND_BACK, Gl.GL_LINE);
        }

        /// <summary>
        /// Draws caller-supplied double arrays in one flat colour: blended and unlit for
        /// translucent filled geometry, lit with a material colour otherwise. drawMode and
        /// polygonMode are compared with GLDrawMode and GLPolygonMode values, and count is the
        /// vertex count passed to glDrawArrays.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DrawRawArrays(double[] vertices, double[] normals, int count, float[] color, int drawMode, int polygonMode, double[] texCoords, bool textured)
        {
            Gl.glEnableClientState(Gl.GL_NORMAL_ARRAY);
            Gl.glEnableClientState(Gl.GL_VERTEX_ARRAY);

            // texCoords is read only when textured is true, with two doubles expected per vertex.
            if (textured)
            {
                Gl.glEnable(Gl.GL_TEXTURE_2D);
                Gl.glEnableClientState(Gl.GL_TEXTURE_COORD_ARRAY);
                Gl.glTexCoordPointer(2, Gl.GL_DOUBLE, 0, texCoords);
            }

            // color with transparency
            if (color[3] < 1.0f && polygonMode == (int)GLPolygonMode.Fill)
            {
                // The colour array is sized from the normals array at three doubles per vertex,
                // not from count; for example, 12 normal values give 4 vertices and a 16-float
                // array repeating the RGBA colour.
                int vertexCount = normals.Length / 3;
                float[] colors = new float[vertexCount * 4];
                for (int i = 0; i < vertexCount; i++)
                {
                    colors[i * 4 + 0] = color[0];
                    colors[i * 4 + 1] = color[1];
                    colors[i * 4 + 2] = color[2];
                    colors[i * 4 + 3] = color[3];
                }

                // Lighting is turned off so the per-vertex colour array, alpha included, reaches
                // the fragments directly; with lighting on, the colour array would be ignored in
                // favour of material colours.
                Gl.glDisable(Gl.GL_LIGHTING);
                Gl.glEnable(Gl.GL_BLEND);
                Gl.glDepthMask(Gl.GL_FALSE);
                Gl.glBlendFunc(Gl.GL_SRC_ALPHA, Gl.GL_ONE_MINUS_SRC_ALPHA);

                Gl.glEnableClientState(Gl.GL_COLOR_ARRAY);
                Gl.glColorPointer(4, Gl.GL_FLOAT, 0, colors);
            }
            else
            {
                // On the lit path the colour becomes the ambient material for both faces, so color
                // must have four components. Lighting stays enabled on return, just as the other
                // branch leaves it disabled.
                Gl.glEnable(Gl.GL_LIGHTING);

                Gl.glMaterialfv(Gl.GL_FRONT_AND_BACK, Gl.GL_AMBIENT, color);
            }

            Gl.glNormalPointer(Gl.GL_DOUBLE, 0, normals);
            Gl.glVertexPointer(3, Gl.GL_DOUBLE, 0, vertices);

            // Flat shading is set and not restored, so each face takes one colour and the setting
            // remains in effect for later draws.
            Gl.glShadeModel(Gl.GL_FLAT);

            if (polygonMode == (int)GLPolygonMode.Line)
            {
                Gl.glPolygonMode(Gl.GL_FRONT_AND_BACK, Gl.GL_LINE);
            }
            else
            {
                Gl.glPolygonMode(Gl.GL_FRONT_AND_BACK, Gl.GL_FILL);
            }

            if (drawMode == (int)GLDrawMode.Triangle)
            {
                Gl.glDrawArrays(Gl.GL_TRIANGLES, 0, count);
            }
            else
            {
                Gl.glDrawArrays(Gl.GL_QUADS, 0, count);
            }

            // Every array, texturing and the blend and depth-mask state are reset unconditionally,
            // whichever branch ran. Disabling an array that was never enabled has no effect.
            Gl.glDisableClientState(Gl.GL_NORMAL_ARRAY);
            Gl.glDisableClientState(Gl.GL_VERTEX_ARRAY);
            Gl.glDisableClientState(Gl.GL_COLOR_ARRAY);
            Gl.glDisable(Gl.GL_TEXTURE_2D);
            Gl.glDisableClientState(Gl.GL_TEXTURE_COORD_ARRAY);
            Gl.glDisable(Gl.GL_BLEND);
            Gl.glDepthMask(Gl.GL_TRUE);
        }

        /// <summary>
        /// Draws each vertex position as an immediate-mode point at the given size, then resets the
        /// size to 1; an empty list produces an empty glBegin/glEnd pair.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DrawVertex3DPoints(List<sd3dVertex> points, float size)
        {
            Gl.glPointSize(size);

            Gl.glBegin(Gl.GL_POINTS);
            for (int i = 0; i < points.Count; i++)
            {
                Gl.glVertex3d(points[i].Point.x, points[i].Point.y, points[i].Point.z);
            }
            Gl.glEnd();

            Gl.glPointSize(1.0f);
        }

        /// <summary>
        /// Same as DrawVertex3DPoints for sdVertex items, reading their lower-case point field.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DrawMeshVertexPoints(List<sdVertex> points, float size)
        {
            Gl.glPointSize(size);

            Gl.glBegin(Gl.GL_POINTS);
            for (int i = 0; i < points.Count; i++)
            {
                Gl.glVertex3d(points[i].point.x, points[i].point.y, points[i].point.z);
            }
            Gl.glEnd();

            Gl.glPointSize(1.0f);
        }

        /// <summary>
        /// Draw vertex.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DrawVertex(Point3DList pList, float size)
        {
            Gl.glPointSize(size);

            Gl.glBegin(Gl.GL_POINTS);
            for (int i = 0; i < pList.Count; i++)
            {
                Gl.glVertex3d(pList[i].x, pList[i].y, pList[i].z);
            }
            Gl.glEnd();

            Gl.glPointSize(1.0f);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DrawVertexListPoints(VertexL points)
        {
            // Uses fixed 5-pixel points; DrawVertexListPointsSized takes the size as a parameter
            // instead.
            Gl.glPointSize(5.0f);
            Gl.glBegin(Gl.GL_POINTS);
            for (int i = 0; i < points.Count; i++)
            {
                Gl.glVertex3d(points[i].X, points[i].Y, points[i].Z);
            }
            Gl.glEnd();
            Gl.glPointSize(1.0f);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DrawVertexListPointsSized(VertexL points, float size)
        {
            Gl.glPointSize(size);
            Gl.glBegin(Gl.GL_POINTS);
            for (int i = 0; i < points.Count; i++)
            {
                Gl.glVertex3d(points[i].X, points[i].Y, points[i].Z);
            }
            Gl.glEnd();
            Gl.glPointSize(1.0f);
        }

        /// <summary>
        /// Draw vertex.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DrawVertex(Point3D vert, float size)
        {
            Gl.glPointSize(size);
            Gl.glBegin(Gl.GL_POINTS);
            Gl.glVertex3d(vert.x, vert.y, vert.z);
            Gl.glEnd();
            Gl.glPointSize(1.0f);
        }

        /// <summary>
        /// Draw vertex.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DrawVertex(Point3D vert)
        {
            // Unlike the other point draws, this leaves the point size at 4 instead of resetting
            // it to 1, so the size carries over to later point drawing.
            Gl.glPointSize(4.0f);
            Gl.glBegin(Gl.GL_POINTS);
            Gl.glVertex3d(vert.x, vert.y, vert.z);
            Gl.glEnd();
        }

        /// <summary>
        /// Opens a primitive without closing it. Vertices are then supplied with CallVertex or
        /// CallVertexList, and a glEnd must follow before any non-vertex GL call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void BeginLineLoop()
        {
            Gl.glBegin(Gl.GL_LINE_LOOP);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void BeginLines()
        {
            // GL_LINES pairs consecutive vertices into separate segments, so with an odd count the
            // last vertex is unused; the line loop above instead joins the last vertex back to the
            // first.
            Gl.glBegin(Gl.GL_LINES);
        }

        /// <summary>
        /// Call vertex.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CallVertex(Point3D vert)
        {
            // Valid only between glBegin and glEnd, such as after BeginLineLoop or BeginLines.
            Gl.glVertex3d(vert.x, vert.y, vert.z);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void CallVertexList(VertexL points)
        {
            for (int i = 0; i < points.Count; i++)
            {
                Gl.glVertex3d(points[i].X, points[i].Y, points[i].Z);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ProcessMeshVertex(sdVertex vertex)
        {
        }


        /// <summary>
        /// Enable culling.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void EnableCulling()
        {
            Gl.glEnable(Gl.GL_CULL_FACE);
        }

        /// <summary>
        /// Enable rubber band.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void EnableRubberBand()
        {
            // The XOR logic op means drawing the same shape twice restores the original pixels, so
            // a rubber band can be erased by redrawing it. The depth test is off so the band is
            // never hidden by geometry.
            Gl.glEnable(Gl.GL_COLOR_LOGIC_OP);
            Gl.glLogicOp(Gl.GL_XOR);
            Gl.glDisable(Gl.GL_DEPTH_TEST);
        }

        /// <summary>
        /// Disable rubber band.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DisableRubberBand()
        {
            // The depth test is re-enabled unconditionally, even if it was off before
            // EnableRubberBand.
            Gl.glDisable(Gl.GL_COLOR_LOGIC_OP);
            Gl.glEnable(Gl.GL_DEPTH_TEST);
        }

        /// <summary>
        /// Draw front buffer.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DrawFrontBuffer()
        {
            // Later drawing goes straight to the visible front buffer rather than to the back
            // buffer that SwapBuffers presents.
            Gl.glDrawBuffer(Gl.GL_FRONT);
        }

        /// <summary>
        /// Draw back buffer.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DrawBackBuffer()
        {
            Gl.glDrawBuffer(Gl.GL_BACK);
        }

        /// <summary>
        /// Get view port.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GetViewport(int[] viewportA)
        {
            // viewportA needs at least four ints; it receives the x, y, width and height of the
            // current viewport.
            Gl.glGetIntegerv(Gl.GL_VIEWPORT, viewportA);
        }

        /// <summary>
        /// Disable scissor.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DisableScissor()
        {
            Gl.glDisable(Gl.GL_SCISSOR_TEST);
        }

        /// <summary>
        /// Enable scissor.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void EnableScissor()
        {
            Gl.glEnable(Gl.GL_SCISSOR_TEST);
        }
        /// <summary>
        /// Swaps the buffers.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SwapBuffers()
        {
            // Presents the back buffer on the device context held by this renderer.
            Platform.Windows.Gdi.SwapBuffersFast(DeviceContext);
        }

        /// <summary>
        /// Billboard with spherical coordination.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void BillboardSpherical()
        {
            // Removes rotation and scale from the current modelview so the geometry drawn next
            // faces the viewer. It reads the modelview matrix, overwrites its upper-left 3x3 with
            // identity and loads it back, leaving translation (elements 12 to 14 in GL's
            // column-major layout) untouched. The load goes into the current matrix mode, so
            // GL_MODELVIEW must be current, and pairing with PushMatrix/PopMatrix keeps the
            // original matrix.
            float[] matrix = new float[16];
            Gl.glGetFloatv(Gl.GL_MODELVIEW_MATRIX, matrix);
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    // Indices i*4+j with i and j below 3 cover elements 0-2, 4-6 and 8-10; for
                    // example, i=1, j=1 sets element 5 to 1 and i=1, j=2 sets element 6 to 0.
                    if (i == j)
                        matrix[i * 4 + j] = 1.0f;
                    else
                        matrix[i * 4 + j] = 0.0f;
                }
            }
            Gl.glLoadMatrixf(matrix);
        }

        /// <summary>
        /// Load matrix.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LoadMatrix(double[] mat)
        {
            // mat must hold 16 doubles in column-major order; it replaces the matrix of the
            // current matrix mode.
            Gl.glLoadMatrixd(mat);
        }

        /// <summary>
        /// Push matrix.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PushMatrix()
        {
            // Acts on the stack of the current matrix mode, and every push needs a matching
            // PopMatrix.
            Gl.glPushMatrix();
        }

        /// <summary>
        /// Pop matrix.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PopMatrix()
        {
            Gl.glPopMatrix();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ProcessEdge(Point3D start, Point3D end, double[,] matrix)
        {
        }

        /// <summary>
        /// Sets the width of the line.
        /// </summary>
        /// <param name="width">Width.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetLineWidth(float width)
        {
            // Non-positive widths are ignored and the previous width stays, since GL rejects them
            // with an error.
            if (width > 0f)
            {
                Gl.glLineWidth(width);
            }
        }

        /// <summary>
        /// Enables the line stipple pattern.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void EnableLineStipple()
        {
            Gl.glEnable(Gl.GL_LINE_STIPPLE);
        }

        /// <summary>
        /// Disables the line stipple pattern.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DisableLineStipple()
        {
            Gl.glDisable(Gl.GL_LINE_STIPPLE);
        }

        /// <summary>
        /// Sets the line stipple pattern.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetLineStipple(int factor, short pattern)
        {
            // Each of the 16 pattern bits is repeated factor times along the line; the pattern
            // applies only while EnableLineStipple is in effect.
            Gl.glLineStipple(factor, pattern);
        }

        /// <summary>
        /// Enables the poly stipple pattern.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void EnablePolygonStipple()
        {
            Gl.glEnable(Gl.GL_POLYGON_STIPPLE);
        }

        /// <summary>
        /// Disables the poly stipple pattern.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DisablePolygonStipple()
        {
            Gl.glDisable(Gl.GL_POLYGON_STIPPLE);
        }

        /// <summary>
        /// Sets the polystipple pattern.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetPolystipple(byte[] pattern)
        {
            // pattern is a 32x32 bitmap of 128 bytes, used while polygon stippling is enabled.
            Gl.glPolygonStipple(pattern);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void EnableCapability(int capability)
        {
            // Enables whichever GL capability constant is passed in.
            Gl.glEnable(capability);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ResetCapability(int capability)
        {
        }

        /// <summary>
        /// Draws a circle.
        /// </summary>
        /// <param name="radius">Radius.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DrawCircle(double radius)
        {
            // Draws a closed loop of pointCount - 2 points on a circle of the given radius about
            // the origin in the z = 0 plane, with pi taken as 22/7. With pointCount 10, step =
            // (44/7)/8 = 11/14 ≈ 0.786 rad, and the eight angles run from (0-1)*step ≈ -0.786 to
            // 6*step ≈ 4.714 rad. GL_LINE_LOOP adds the closing segment from the last point back
            // to the first.
            int i;
            double ang, pi2, step;
            const double pi = 22.0 / 7.0;
            pi2 = 2 * pi;
            int pointCount = 10;
            step = pi2 / (pointCount - 2);
            Gl.glBegin(Gl.GL_LINE_LOOP);
            for (i = 0; i < pointCount - 2; i++)
            {
                ang = (i - 1) * step;
                Point3D vert = new Point3D(0d, 0d, 0d);
                vert.x = radius * Math.Cos(ang);
                vert.y = radius * Math.Sin(ang);
                vert.z = 0;
                Gl.glVertex3d(vert.x, vert.y, vert.z);
            }
            Gl.glEnd();
        }

        /// <summary>
        /// Draws a circle.
        /// </summary>
        /// <param name="radius">Radius.</param>
        /// <param name="number">Number.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DrawCircle(double radius, int number)
        {
            // Same construction as the one-argument overload, with number in place of 10: number -
            // 2 points spaced 2*pi/(number - 2) apart, starting one step before angle zero. For
            // number 2 the step divides by zero but the loop runs no times, and any number up to 2
            // yields an empty loop.
            int i;
            double ang, pi2, step;
            const double pi = 22.0 / 7.0;
            pi2 = 2 * pi;
            int pointCount = number;
            step = pi2 / (pointCount - 2);
            Gl.glBegin(Gl.GL_LINE_LOOP);
            for (i = 0; i < pointCount - 2; i++)
            {
                ang = (i - 1) * step;
                Point3D vert = new Point3D(0d, 0d, 0d);
                vert.x = radius * Math.Cos(ang);
                vert.y = radius * Math.Sin(ang);
                vert.z = 0;
                Gl.glVertex3d(vert.x, vert.y, vert.z);
            }
            Gl.glEnd();
        }

        /// <summary>
        /// Disable all clipping plane.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DisableAllClippingPlane()
        {
            // Turns off all six clip planes, GL_CLIP_PLANE0 to GL_CLIP_PLANE5, whichever of them
            // were enabled.
            Gl.glDisable(Gl.GL_CLIP_PLANE0);
            Gl.glDisable(Gl.GL_CLIP_PLANE1);
            Gl.glDisable(Gl.GL_CLIP_PLANE2);
            Gl.glDisable(Gl.GL_CLIP_PLANE3);
            Gl.glDisable(Gl.GL_CLIP_PLANE4);
            Gl.glDisable(Gl.GL_CLIP_PLANE5);
        }
    }
}
