/*
 * Sets OpenGL colours and render state, and draws normals, points, polygons and meshes, using
 * either immediate mode or client-side arrays. Polygon drawers wrap their vertices in
 * glBegin(GL_POLYGON)/glEnd. Those that take a colour pick one of two paths. A blended path turns
 * depth writes off when alpha is below 1; otherwise the colour is used as given. Most of them then
 * switch blending off and depth writes back on. Several methods work in pairs through shared GL
 * state and must be called in order: Start3DColor/End3DColor, StartAlphaColor/EndAlphaColor,
 * EnableAntiAliaseLine/DisableAntiAliaseLine and EnablePolygonOffset/DisablePolygonOffset.
 * EnableBlending is undone by DisableBlending plus glDepthMask(true).
 */
using System;
using System.Collections.Generic;
using norvoTia.External.Rendering;
using norvoTia.sdGeometry;

using System.Runtime.CompilerServices;
using OpenGL = OpenGl.Gl;

namespace norvoTia.RenderEngine
{
    public partial class sdRender : IRenderer
    {
        #region
        /// <summary>
        /// Draws the normal as a line segment from pos to pos + nor in an unlit colour. Lighting is
        /// turned off so that glColor3d shows as given. It is turned back on at the end whatever
        /// its earlier state, so lighting is on after every call. Example: pos (1,2,3) and nor
        /// (0,0,1) give a segment from (1,2,3) to (1,2,4).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DrawNormal(Point3D nor, Point3D pos, float[] color)
        {
            OpenGL.glDisable(OpenGl.Gl.GL_LIGHTING);
            OpenGL.glPushMatrix();
            OpenGL.glColor3d(color[0], color[1], color[2]);
            // The translation is applied inside the pushed matrix, so both line vertices are
            // relative to pos, and glPopMatrix discards it afterwards.
            OpenGL.glTranslated(pos.x, pos.y, pos.z);
            OpenGL.glBegin(OpenGl.Gl.GL_LINES);
            OpenGL.glVertex3d(0, 0, 0);
            Point3D endPoint = new Point3D(nor.x, nor.y, nor.z);
            OpenGL.glVertex3d(endPoint.x, endPoint.y, endPoint.z);
            OpenGL.glEnd();

            OpenGL.glPopMatrix();
            OpenGL.glEnable(OpenGl.Gl.GL_LIGHTING);
        }
        #endregion

        #region OpenGL白而言，都是呼叫這個
        /// <summary>
        /// Passes the four-float RGBA array straight to glColor4fv, so color must hold at least
        /// four entries. It has the same effect as NoLightColor.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void MaterialColor(float[] color)
        {
            OpenGL.glColor4fv(color);
        }

        /// <summary>
        /// Turns on source-over alpha blending and stops depth writes, then sets the RGBA colour.
        /// Surfaces drawn next are still depth-tested but do not hide later ones. End3DColor must
        /// follow to restore depth writes. Unlike StartAlphaColor, lighting is left as it is.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Start3DColor(float[] color)
        {
            OpenGL.glEnable(OpenGl.Gl.GL_BLEND);
            OpenGL.glDepthMask(OpenGl.Gl.GL_FALSE);
            OpenGL.glBlendFunc(OpenGl.Gl.GL_SRC_ALPHA, OpenGl.Gl.GL_ONE_MINUS_SRC_ALPHA);
            OpenGL.glColor4fv(color);
        }

        /// <summary>
        /// Ends blending and turns depth writes back on, whatever the colour's alpha, as
        /// Start3DColor turned them on and off for any colour.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void End3DColor(float[] color)
        {
            OpenGL.glDisable(OpenGl.Gl.GL_BLEND);
            OpenGL.glDepthMask(OpenGl.Gl.GL_TRUE);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void NoLightColor(float[] color)
        {
            OpenGL.glColor4fv(color);
        }

        /// <summary>
        /// Reads only the first three entries. glColor3 sets the current alpha to 1, so any alpha
        /// in the array has no effect.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Set2DColor(float[] color)
        {
            OpenGL.glColor3fv(color);
        }

        /// <summary>
        /// Converts the 0–255 byte channels to the 0–1 range GL uses. For example, R=255, G=128,
        /// B=0 gives (1.0, about 0.502, 0.0). The colour's own alpha is not passed on, and glColor3
        /// sets the current alpha to 1.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetColor(System.Drawing.Color color)
        {
            OpenGL.glColor3fv(new float[] {
                color.R / 255.0f,
                color.G / 255.0f,
                color.B / 255.0f
            });
        }

        /// <summary>
        /// Unlike the array overload, this one sets alpha explicitly.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Set2DColor(float r, float g, float b, float a)
        {
            OpenGL.glColor4f(r, g, b, a);
        }

        #region 绘制一个点
        /// <summary>
        /// Emits a single GL_POINTS vertex. Colour and point appearance come from the current GL
        /// state.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DrawSinglePoint(Point3D p)
        {
            OpenGL.glBegin(OpenGl.Gl.GL_POINTS);
            OpenGL.glVertex3d(p.x, p.y, p.z);
            OpenGL.glEnd();
        }
        #endregion

        #region
        /// <summary>
        /// Emits every vertex in the list as one polygon without a normal or colour of its own, so
        /// the current normal and colour apply. GL ignores a polygon with fewer than three
        /// vertices.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DrawVertexList(SymbolTable.Collections.VertexL vertices)
        {
            OpenGL.glBegin(OpenGl.Gl.GL_POLYGON);
            for (int i = 0; i < vertices.Count; i++)
            {
                OpenGL.glVertex3d(vertices[i].X, vertices[i].Y, vertices[i].Z);
            }
            OpenGL.glEnd();
        }
        #endregion


        #region 绘制一个2D平面
        /// <summary>
        /// Passes a reference to each stored point's x field to glVertex3dv, which reads three
        /// consecutive doubles from there. This depends on y and z following x inside Point3D. The
        /// backing _array is read directly, and only the first Count entries are used.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Draw2DPolygon(Point3DList vert)
        {
            OpenGL.glBegin(OpenGl.Gl.GL_POLYGON);
            for (int i = 0; i < vert.Count; i++)
            {
                OpenGL.glVertex3dv(ref vert._array[i].x);
            }
            OpenGL.glEnd();
        }

        /// <summary>
        /// Only the first num entries are drawn and later ones are ignored. A num larger than the
        /// array length throws an IndexOutOfRangeException partway through, after glBegin.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Draw2DPolygon(Point3D[] vert, int num)
        {
            OpenGL.glBegin(OpenGl.Gl.GL_POLYGON);
            for (int i = 0; i < num; i++)
            {
                OpenGL.glVertex3d(vert[i].x, vert[i].y, vert[i].z);
            }
            OpenGL.glEnd();
        }
        #endregion

        #region
        /// <summary>
        /// For alpha below 1, blending is turned on with GL_SRC_ALPHA for both factors, depth
        /// writes are stopped, and the class's TransparentAlpha is sent in place of color[3].
        /// Otherwise the colour goes out unchanged under whatever blend state is current. Either
        /// way, blending ends off and depth writes on. Example: (1,0,0,0.5) takes the blended path
        /// and (1,0,0,1) the plain one. Lighting is not changed here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DrawAlphaPolygon(Point3DList vertList, float[] color)
        {
            if (color[3] < 1.0f)
            {
                OpenGL.glEnable(OpenGl.Gl.GL_BLEND);
                OpenGL.glDepthMask(OpenGl.Gl.GL_FALSE);
                OpenGL.glBlendFunc(OpenGl.Gl.GL_SRC_ALPHA, OpenGl.Gl.GL_SRC_ALPHA);
                OpenGL.glColor4d(color[0], color[1], color[2], TransparentAlpha);
            }
            else
            {
                OpenGL.glColor4d(color[0], color[1], color[2], color[3]);
            }
            OpenGL.glBegin(OpenGl.Gl.GL_POLYGON);
            for (int i = 0; i < vertList.Count; i++)
            {
                Point3D tp = vertList[i];
                OpenGL.glVertex3d(tp.x, tp.y, tp.z);
            }
            OpenGL.glEnd();
            OpenGL.glDisable(OpenGl.Gl.GL_BLEND);
            OpenGL.glDepthMask(OpenGl.Gl.GL_TRUE);
        }

        /// <summary>
        /// Follows the same steps as DrawAlphaPolygon, but for a plain array in which every element
        /// is drawn.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DrawTransparentPolygon(Point3D[] vertList, float[] color)
        {
            if (color[3] < 1.0f)
            {
                OpenGL.glEnable(OpenGl.Gl.GL_BLEND);
                OpenGL.glDepthMask(OpenGl.Gl.GL_FALSE);
                OpenGL.glBlendFunc(OpenGl.Gl.GL_SRC_ALPHA, OpenGl.Gl.GL_SRC_ALPHA);
                OpenGL.glColor4d(color[0], color[1], color[2], TransparentAlpha);
            }
            else
            {
                OpenGL.glColor4d(color[0], color[1], color[2], color[3]);
            }
            OpenGL.glBegin(OpenGl.Gl.GL_POLYGON);
            for (int i = 0; i < vertList.Length; i++)
            {
                Point3D tp = vertList[i];
                OpenGL.glVertex3d(tp.x, tp.y, tp.z);
            }
            OpenGL.glEnd();
            OpenGL.glDisable(OpenGl.Gl.GL_BLEND);
            OpenGL.glDepthMask(OpenGl.Gl.GL_TRUE);
        }

        /// <summary>
        /// Draws one polygon from client-side arrays, as wire outline when mode is 0 and filled
        /// otherwise. vert and norm hold three doubles per vertex, and vertexCount vertices are read from
        /// each.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DrawVertexArrays(double[] vert, double[] norm, int vertexCount, float[] cDif, int mode)
        {
            OpenGL.glEnableClientState(OpenGl.Gl.GL_NORMAL_ARRAY);
            OpenGL.glEnableClientState(OpenGl.Gl.GL_VERTEX_ARRAY);

            // The colour-array path applies only to translucent filled draws. Lighting is turned
            // off there, so the per-vertex colours show directly with source-over blending and no
            // depth writes. In every other case, lighting is on and cDif becomes the ambient and
            // diffuse material of both faces.
            if (cDif[3] < 1.0f && mode == 1)
            {
                // The colour array is sized from norm.Length, not vertexCount, and the division
                // truncates. For example, 10 doubles give 3 colours and 12 floats.
                int totalArray = norm.Length / 3;
                float[] colorArray = new float[totalArray * 4];
                int index = 0;
                for (int i = 0; i < totalArray; i++)
                {
                    colorArray[index++] = cDif[0];
                    colorArray[index++] = cDif[1];
                    colorArray[index++] = cDif[2];
                    colorArray[index++] = cDif[3];
                }
                OpenGL.glDisable(OpenGl.Gl.GL_LIGHTING);
                OpenGL.glEnable(OpenGl.Gl.GL_BLEND);
                OpenGL.glDepthMask(OpenGl.Gl.GL_FALSE);
                OpenGL.glBlendFunc(OpenGl.Gl.GL_SRC_ALPHA, OpenGl.Gl.GL_ONE_MINUS_SRC_ALPHA);

                OpenGL.glEnableClientState(OpenGl.Gl.GL_COLOR_ARRAY);
                OpenGL.glColorPointer(4, OpenGl.Gl.GL_FLOAT, 0, colorArray);
            }
            else
            {
                OpenGL.glEnable(OpenGl.Gl.GL_LIGHTING);
                OpenGL.glMaterialfv(OpenGl.Gl.GL_FRONT_AND_BACK, OpenGl.Gl.GL_AMBIENT_AND_DIFFUSE, cDif);
            }
            // glDrawArrays reads these pointers, so vert and norm must each hold at least
            // vertexCount triples.
            OpenGL.glNormalPointer(OpenGl.Gl.GL_DOUBLE, 0, norm);
            OpenGL.glVertexPointer(3, OpenGl.Gl.GL_DOUBLE, 0, vert);

            // With flat shading, each polygon takes a single colour, the one computed at its first
            // vertex.
            OpenGL.glShadeModel(OpenGl.Gl.GL_FLAT);
            if (mode == 0)
            {
                OpenGL.glPolygonMode(OpenGl.Gl.GL_FRONT_AND_BACK, OpenGl.Gl.GL_LINE);
            }
            else
            {
                OpenGL.glPolygonMode(OpenGl.Gl.GL_FRONT_AND_BACK, OpenGl.Gl.GL_FILL);
            }

            // Afterwards all three client arrays are disabled, including the colour array when it
            // was never enabled. Lighting, shade model, polygon mode, blending and the depth mask
            // stay as this call set them. After the translucent path, blending is still on and
            // depth writes are off.
            OpenGL.glDrawArrays(OpenGl.Gl.GL_POLYGON, 0, vertexCount);
            OpenGL.glDisableClientState(OpenGl.Gl.GL_NORMAL_ARRAY);
            OpenGL.glDisableClientState(OpenGl.Gl.GL_VERTEX_ARRAY);
            OpenGL.glDisableClientState(OpenGl.Gl.GL_COLOR_ARRAY);
        }

        /// <summary>
        /// Works like DrawVertexArrays with optional texture coordinates, two doubles per vertex.
        /// At the end it also switches texturing and blending off and depth writes on. Lighting,
        /// shade model and polygon mode stay as set here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DrawTexturedVertexArrays(double[] vert, double[] norm, int vertexCount, float[] cDif, int mode, double[] textCoord,
            bool hasTexture)
        {
            OpenGL.glEnableClientState(OpenGl.Gl.GL_NORMAL_ARRAY);
            OpenGL.glEnableClientState(OpenGl.Gl.GL_VERTEX_ARRAY);
            if (hasTexture)
            {
                // Only texturing is enabled, and no texture name is bound, so the texture already
                // bound by the caller is the one used.
                OpenGL.glEnable(OpenGl.Gl.GL_TEXTURE_2D);
                OpenGL.glEnableClientState(OpenGl.Gl.GL_TEXTURE_COORD_ARRAY);
                OpenGL.glTexCoordPointer(2, OpenGl.Gl.GL_DOUBLE, 0, textCoord);
            }
            if (cDif[3] < 1.0f && mode == 1)
            {
                // One RGBA entry per normal, alpha taken from cDif[3]. For example, 9 doubles in
                // norm give 3 colours and 12 floats.
                int totalArray = norm.Length / 3;
                float[] colorArray = new float[totalArray * 4];
                int index = 0;
                for (int i = 0; i < totalArray; i++)
                {
                    colorArray[index++] = cDif[0];
                    colorArray[index++] = cDif[1];
                    colorArray[index++] = cDif[2];
                    colorArray[index++] = cDif[3];
                }
                OpenGL.glDisable(OpenGl.Gl.GL_LIGHTING);
                OpenGL.glEnable(OpenGl.Gl.GL_BLEND);
                OpenGL.glDepthMask(OpenGl.Gl.GL_FALSE);
                OpenGL.glBlendFunc(OpenGl.Gl.GL_SRC_ALPHA, OpenGl.Gl.GL_ONE_MINUS_SRC_ALPHA);

                OpenGL.glEnableClientState(OpenGl.Gl.GL_COLOR_ARRAY);
                OpenGL.glColorPointer(4, OpenGl.Gl.GL_FLOAT, 0, colorArray);
            }
            else
            {
                OpenGL.glEnable(OpenGl.Gl.GL_LIGHTING);
                OpenGL.glMaterialfv(OpenGl.Gl.GL_FRONT_AND_BACK, OpenGl.Gl.GL_AMBIENT_AND_DIFFUSE, cDif);
            }
            OpenGL.glNormalPointer(OpenGl.Gl.GL_DOUBLE, 0, norm);
            // The vertex and normal pointers are set after the colour choice. Both arrays must
            // hold at least vertexCount triples.
            OpenGL.glVertexPointer(3, OpenGl.Gl.GL_DOUBLE, 0, vert);
            OpenGL.glShadeModel(OpenGl.Gl.GL_FLAT);
            if (mode == 0)
            {
                OpenGL.glPolygonMode(OpenGl.Gl.GL_FRONT_AND_BACK, OpenGl.Gl.GL_LINE);
            }
            else
            {
                OpenGL.glPolygonMode(OpenGl.Gl.GL_FRONT_AND_BACK, OpenGl.Gl.GL_FILL);
            }
            OpenGL.glDrawArrays(OpenGl.Gl.GL_POLYGON, 0, vertexCount);
            OpenGL.glDisableClientState(OpenGl.Gl.GL_NORMAL_ARRAY);
            OpenGL.glDisableClientState(OpenGl.Gl.GL_VERTEX_ARRAY);
            OpenGL.glDisableClientState(OpenGl.Gl.GL_COLOR_ARRAY);
            // Texturing is switched off with the coordinate array, so later untextured draws are
            // not textured.
            OpenGL.glDisable(OpenGl.Gl.GL_TEXTURE_2D);
            OpenGL.glDisableClientState(OpenGl.Gl.GL_TEXTURE_COORD_ARRAY);
            OpenGL.glDisable(OpenGl.Gl.GL_BLEND);
            OpenGL.glDepthMask(OpenGl.Gl.GL_TRUE);
        }

        /// <summary>
        /// 绘制带顶点法向量的多边形
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DrawPolygonVertexNormal(Point3DList vertList, Point3DList norList)
        {
            OpenGL.glBegin(OpenGl.Gl.GL_POLYGON);
            for (int i = 0; i < vertList.Count; i++)
            {
                Point3D tp = vertList[i];
                // The normal is sent before each vertex, so every vertex gets its own. norList
                // must have at least as many entries as vertList.
                OpenGL.glNormal3d(norList[i].x, norList[i].y, norList[i].z);
                OpenGL.glVertex3d(tp.x, tp.y, tp.z);
            }
            OpenGL.glEnd();
        }
        #endregion

        #region 绘制透明、半透明多边形
        /// <summary>
        /// Draws with the current colour, unlit and blended. The alpha test drops every fragment
        /// whose alpha is not above 0.1. For example, a current alpha of 0.05 draws nothing, while
        /// 0.5 blends at half strength. Afterwards blending and the alpha test are off and depth
        /// writes are on, but lighting stays off.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DrawTranparentPolygon(Point3D[] vertList, int num)
        {
            OpenGL.glDisable(OpenGl.Gl.GL_LIGHTING);
            OpenGL.glEnable(OpenGl.Gl.GL_BLEND);
            OpenGL.glDepthMask(OpenGl.Gl.GL_FALSE);
            OpenGL.glEnable(OpenGl.Gl.GL_ALPHA_TEST);
            OpenGL.glAlphaFunc(OpenGl.Gl.GL_GREATER, 0.1f);
            OpenGL.glBlendFunc(OpenGl.Gl.GL_SRC_ALPHA, OpenGl.Gl.GL_ONE_MINUS_SRC_ALPHA);

            OpenGL.glBegin(OpenGl.Gl.GL_POLYGON);
            for (int i = 0; i < num; i++)
            {
                Point3D tp = vertList[i];
                OpenGL.glVertex3d(tp.x, tp.y, tp.z);
            }
            OpenGL.glEnd();

            OpenGL.glDisable(OpenGl.Gl.GL_BLEND);
            OpenGL.glDepthMask(OpenGl.Gl.GL_TRUE);
            OpenGL.glDisable(OpenGl.Gl.GL_ALPHA_TEST);
        }
        #endregion

        #region
        /// <summary>
        /// One face normal is set before glBegin, so it applies to every vertex of the polygon.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DrawSolidVertices(List<Objects.Solid.sd3dVertex> vert, Point3D normal)
        {
            OpenGL.glNormal3d(normal.x, normal.y, normal.z);
            OpenGL.glBegin(OpenGl.Gl.GL_POLYGON);
            for (int i = 0; i < vert.Count; i++)
            {
                OpenGL.glVertex3d(vert[i].Point.x, vert[i].Point.y, vert[i].Point.z);
            }
            OpenGL.glEnd();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DrawVertexListWithNormal(SymbolTable.Collections.VertexL vertices, Point3D normal)
        {
            // The same single-normal approach as DrawSolidVertices, here for a vertex list.
            OpenGL.glNormal3d(normal.x, normal.y, normal.z);
            OpenGL.glBegin(OpenGl.Gl.GL_POLYGON);
            for (int i = 0; i < vertices.Count; i++)
            {
                OpenGL.glVertex3d(vertices[i].X, vertices[i].Y, vertices[i].Z);
            }
            OpenGL.glEnd();
        }
        #endregion

        /// <summary>
        /// 绘制模型面有法向量的多边形
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DrawPolygon(Point3DList vertList, Point3D normal)
        {
            // After drawing, blending is switched off and depth writes on. This happens even
            // though the method never enabled them, so it also ends any translucent state left by
            // earlier calls.
            OpenGL.glNormal3d(normal.x, normal.y, normal.z);
            OpenGL.glBegin(OpenGl.Gl.GL_POLYGON);
            for (int i = 0; i < vertList.Count; i++)
            {
                Point3D tp = vertList[i];
                OpenGL.glVertex3d(tp.x, tp.y, tp.z);
            }
            OpenGL.glEnd();
            OpenGL.glDisable(OpenGl.Gl.GL_BLEND);
            OpenGL.glDepthMask(OpenGl.Gl.GL_TRUE);
        }



        #region 启用透明绘制
        /// <summary>
        /// Matches StartAlphaColor except that no colour is set. To undo it, DisableBlending and
        /// glDepthMask(true) are needed, and neither of them turns lighting back on.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void EnableBlending()
        {
            OpenGL.glDisable(OpenGl.Gl.GL_LIGHTING);
            OpenGL.glEnable(OpenGl.Gl.GL_BLEND);
            OpenGL.glDepthMask(OpenGl.Gl.GL_FALSE);
            OpenGL.glBlendFunc(OpenGl.Gl.GL_SRC_ALPHA, OpenGl.Gl.GL_ONE_MINUS_SRC_ALPHA);
        }
        #endregion

        #region 线框抗锯齿
        /// <summary>
        /// Smoothed lines store edge coverage in alpha, so blending with source-over weights is
        /// turned on here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void EnableAntiAliaseLine()
        {
            OpenGL.glEnable(OpenGl.Gl.GL_LINE_SMOOTH);
            OpenGL.glEnable(OpenGl.Gl.GL_BLEND);
            OpenGL.glBlendFunc(OpenGl.Gl.GL_SRC_ALPHA, OpenGl.Gl.GL_ONE_MINUS_SRC_ALPHA);
            // GL_LINE_SMOOTH_HINT的效果随硬件厂商的不同而不同
            OpenGL.glHint(OpenGl.Gl.GL_LINE_SMOOTH_HINT, OpenGl.Gl.GL_DONT_CARE);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DisableAntiAliaseLine()
        {
            // Turns blending off as well, which also ends any blending that was enabled before
            // EnableAntiAliaseLine.
            OpenGL.glDisable(OpenGl.Gl.GL_LINE_SMOOTH);
            OpenGL.glDisable(OpenGl.Gl.GL_BLEND);
        }
        #endregion

        #region
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DisableBlending()
        {
            OpenGL.glDisable(OpenGl.Gl.GL_BLEND);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DisableAlphaTest()
        {
            OpenGL.glDisable(OpenGl.Gl.GL_ALPHA_TEST);
        }
        #endregion

        #region 是否更新Z轴深度
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void glDepthMask(bool sts)
        {
            // Maps the bool to GL_TRUE or GL_FALSE. Passing false keeps depth testing but stops
            // later draws from updating the depth buffer.
            if (sts)
                OpenGL.glDepthMask(OpenGl.Gl.GL_TRUE);
            else
                OpenGL.glDepthMask(OpenGl.Gl.GL_FALSE);
        }
        #endregion

        
        #region 启用多边形偏移
        /// <summary>
        /// Pulls the depth of filled polygons toward the viewer by a factor of -2 times the depth
        /// slope plus -1 units. Fills drawn at the same depth as other geometry then pass the depth
        /// test. Only fill mode is affected, not line or point mode.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void EnablePolygonOffset()
        {
            OpenGL.glEnable(OpenGl.Gl.GL_POLYGON_OFFSET_FILL);
            OpenGL.glPolygonOffset(-2.0f, -1.0f);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DisablePolygonOffset()
        {
            OpenGL.glDisable(OpenGl.Gl.GL_POLYGON_OFFSET_FILL);
        }
        #endregion

        #endregion

        #region 以图元方式输出
        /// <summary>
        /// The translucent path turns lighting off, blends with GL_SRC_ALPHA for both factors and
        /// sends TransparentAlpha. The opaque path sends the colour as given and does not touch
        /// lighting. The face normal is set in both cases. After the translucent path, lighting
        /// stays off.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DrawPolygon(Point3DList vertList, Point3D normal, float[] color)
        {
            // 绘制2D平面
            if (color[3] < 1.0)
            {
                OpenGL.glDisable(OpenGl.Gl.GL_LIGHTING);
                OpenGL.glEnable(OpenGl.Gl.GL_BLEND);
                OpenGL.glDepthMask(OpenGl.Gl.GL_FALSE);
                OpenGL.glBlendFunc(OpenGl.Gl.GL_SRC_ALPHA, OpenGl.Gl.GL_SRC_ALPHA);
                OpenGL.glColor4d(color[0], color[1], color[2], TransparentAlpha);
            }
            else
            {
                OpenGL.glColor4d(color[0], color[1], color[2], color[3]);
            }
            OpenGL.glNormal3d(normal.x, normal.y, normal.z);
            OpenGL.glBegin(OpenGl.Gl.GL_POLYGON);
            for (int i = 0; i < vertList.Count; i++)
            {
                Point3D tp = vertList[i];
                OpenGL.glVertex3d(tp.x, tp.y, tp.z);
            }
            OpenGL.glEnd();
            OpenGL.glDisable(OpenGl.Gl.GL_BLEND);
            OpenGL.glDepthMask(OpenGl.Gl.GL_TRUE);
        }

        /// <summary>
        /// For alpha below 1, it blends with color[3] itself using source-over weights, without
        /// lighting. At alpha 1 it only sets the colour. Both branches send the same colour and
        /// differ only in GL state. The alpha test is also switched off at the end.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DrawOpaqePolygon(Point3DList vertList, float[] color)
        {
            // 绘制2D平面
            if (color[3] < 1.0)
            {
                OpenGL.glDisable(OpenGl.Gl.GL_LIGHTING);
                OpenGL.glEnable(OpenGl.Gl.GL_BLEND);
                OpenGL.glDepthMask(OpenGl.Gl.GL_FALSE);
                OpenGL.glBlendFunc(OpenGl.Gl.GL_SRC_ALPHA, OpenGl.Gl.GL_ONE_MINUS_SRC_ALPHA);
                OpenGL.glColor4d(color[0], color[1], color[2], color[3]);
            }
            else
            {
                OpenGL.glColor4d(color[0], color[1], color[2], color[3]);
            }
            OpenGL.glBegin(OpenGl.Gl.GL_POLYGON);
            for (int i = 0; i < vertList.Count; i++)
            {
                Point3D tp = vertList[i];
                OpenGL.glVertex3d(tp.x, tp.y, tp.z);
            }
            OpenGL.glEnd();
            OpenGL.glDisable(OpenGl.Gl.GL_BLEND);
            OpenGL.glDepthMask(OpenGl.Gl.GL_TRUE);
            OpenGl.Gl.glDisable(OpenGl.Gl.GL_ALPHA_TEST);
        }

        /// <summary>
        /// The translucent path is unlit, sends TransparentAlpha and no normal. The opaque path
        /// turns lighting on, uses color as the ambient and diffuse material, and sends the face
        /// normal. In both paths color needs four floats.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DrawVertexListWithColor(SymbolTable.Collections.VertexL vertices, Point3D normal, float[] color)
        {
            // 绘制2D平面
            if (color[3] < 1.0)
            {
                OpenGL.glDisable(OpenGl.Gl.GL_LIGHTING);
                OpenGL.glEnable(OpenGl.Gl.GL_BLEND);
                OpenGL.glDepthMask(OpenGl.Gl.GL_FALSE);
                OpenGL.glBlendFunc(OpenGl.Gl.GL_SRC_ALPHA, OpenGl.Gl.GL_SRC_ALPHA);
                OpenGL.glColor4d(color[0], color[1], color[2], TransparentAlpha);
            }
            else
            {
                OpenGL.glEnable(OpenGl.Gl.GL_LIGHTING);
                OpenGL.glMaterialfv(OpenGl.Gl.GL_FRONT_AND_BACK, OpenGl.Gl.GL_AMBIENT_AND_DIFFUSE, color);
                OpenGL.glNormal3d(normal.x, normal.y, normal.z);
            }
            OpenGL.glBegin(OpenGl.Gl.GL_POLYGON);
            for (int i = 0; i < vertices.Count; i++)
            {
                OpenGL.glVertex3d(vertices[i].X, vertices[i].Y, vertices[i].Z);
            }
            OpenGL.glEnd();
            OpenGL.glDisable(OpenGl.Gl.GL_BLEND);
            OpenGL.glDepthMask(OpenGl.Gl.GL_TRUE);
        }
        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetPolygonMode(bool wire)
        {
            // Sets both faces to outlines or to fills. The mode stays in effect for every later
            // polygon until it is changed again.
            if (wire)
                OpenGL.glPolygonMode(OpenGl.Gl.GL_FRONT_AND_BACK, OpenGl.Gl.GL_LINE);
            else
                OpenGL.glPolygonMode(OpenGl.Gl.GL_FRONT_AND_BACK, OpenGl.Gl.GL_FILL);
        }

        /// <summary>
        /// Sets the material and face normal, then draws. Lighting, blending and polygon mode are
        /// left as the caller set them.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        
        public void DrawPolygonEx(Point3DList vList, Point3D normal, float[] color)
        {
            OpenGL.glMaterialfv(OpenGl.Gl.GL_FRONT_AND_BACK, OpenGl.Gl.GL_AMBIENT_AND_DIFFUSE, color);
            OpenGL.glNormal3d(normal.x, normal.y, normal.z);
            OpenGL.glBegin(OpenGl.Gl.GL_POLYGON);
            for (int i = 0; i < vList.Count; i++)
            {
                OpenGL.glVertex3d(vList[i].x, vList[i].y, vList[i].z);
            }
            OpenGL.glEnd();
        }

        /// <summary>
        /// Draws mesh.Vertex, three floats per vertex, as quad outlines. Every four vertices make
        /// one quad, and GL drops a trailing incomplete quad. Per-vertex colours from PColorList
        /// are used only when UseVertexColor is set and the list exists; otherwise the current
        /// colour applies. Both branches reset polygon mode to fill.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DrawWireMesh(IMesh mesh)
        {
            if (mesh.UseVertexColor && mesh.PColorList != null)
            {
                OpenGL.glPolygonMode(OpenGl.Gl.GL_FRONT_AND_BACK, OpenGl.Gl.GL_LINE);
                OpenGL.glEnableClientState(OpenGl.Gl.GL_VERTEX_ARRAY);
                OpenGL.glEnableClientState(OpenGl.Gl.GL_COLOR_ARRAY);
                OpenGL.glColorPointer(3, OpenGl.Gl.GL_FLOAT, 0, mesh.PColorList);
                OpenGL.glVertexPointer(3, OpenGl.Gl.GL_FLOAT, 0, mesh.Vertex);
                OpenGL.glDrawArrays(OpenGl.Gl.GL_QUADS, 0, mesh.NumVertex);
                OpenGL.glDisableClientState(OpenGl.Gl.GL_COLOR_ARRAY);
                OpenGL.glDisableClientState(OpenGl.Gl.GL_VERTEX_ARRAY);
                OpenGL.glPolygonMode(OpenGl.Gl.GL_FRONT_AND_BACK, OpenGl.Gl.GL_FILL);
            }
            else
            {
                OpenGL.glPolygonMode(OpenGl.Gl.GL_FRONT_AND_BACK, OpenGl.Gl.GL_LINE);
                OpenGL.glEnableClientState(OpenGl.Gl.GL_VERTEX_ARRAY);
                OpenGL.glVertexPointer(3, OpenGl.Gl.GL_FLOAT, 0, mesh.Vertex);
                OpenGL.glDrawArrays(OpenGl.Gl.GL_QUADS, 0, mesh.NumVertex);
                OpenGL.glDisableClientState(OpenGl.Gl.GL_VERTEX_ARRAY);
                OpenGL.glPolygonMode(OpenGl.Gl.GL_FRONT_AND_BACK, OpenGl.Gl.GL_FILL);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DrawShadeMeshSelect(IMesh mesh)
        {
            // A zero first entry in M_nVBOVertices is read as meaning there is no buffer, so the
            // vertices come from client memory. Otherwise the buffer is bound, drawn from and
            // unbound.
            if (mesh.M_nVBOVertices[0] == 0)
            {
                OpenGL.glEnableClientState(OpenGl.Gl.GL_VERTEX_ARRAY);
                OpenGL.glVertexPointer(3, OpenGl.Gl.GL_FLOAT, 0, mesh.Vertex);
                OpenGL.glPolygonMode(OpenGl.Gl.GL_FRONT_AND_BACK, OpenGl.Gl.GL_FILL);
                OpenGL.glDrawArrays(OpenGl.Gl.GL_QUADS, 0, mesh.NumVertex);
                OpenGL.glDisableClientState(OpenGl.Gl.GL_VERTEX_ARRAY);
            }
            else
            {
                OpenGL.glPolygonMode(OpenGl.Gl.GL_FRONT_AND_BACK, OpenGl.Gl.GL_FILL);
                OpenGL.glEnableClientState(OpenGl.Gl.GL_VERTEX_ARRAY);
                OpenGL.glBindBufferARB(OpenGl.Gl.GL_ARRAY_BUFFER, mesh.M_nVBOVertices[0]);
                // While a buffer is bound, the pointer argument is a byte offset into that buffer,
                // so 0 means its start.
                OpenGL.glVertexPointer(3, OpenGl.Gl.GL_FLOAT, 0, (IntPtr)(0));
                OpenGL.glDrawArrays(OpenGl.Gl.GL_QUADS, 0, mesh.NumVertex);
                OpenGL.glDisableClientState(OpenGl.Gl.GL_VERTEX_ARRAY);
                OpenGL.glBindBufferARB(OpenGl.Gl.GL_ARRAY_BUFFER, 0);
                OpenGL.glPolygonMode(OpenGl.Gl.GL_FRONT_AND_BACK, OpenGl.Gl.GL_LINE);//恢复3D的默认方式
            }
        }

        /// <summary>
        /// Starts an unlit, source-over blended pass with depth writes off and sets the RGBA
        /// colour. EndAlphaColor restores blending and depth writes but not lighting.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void StartAlphaColor(float[] color)
        {
            OpenGL.glDisable(OpenGl.Gl.GL_LIGHTING);
            OpenGL.glEnable(OpenGl.Gl.GL_BLEND);
            OpenGL.glDepthMask(OpenGl.Gl.GL_FALSE);
            OpenGL.glBlendFunc(OpenGl.Gl.GL_SRC_ALPHA, OpenGl.Gl.GL_ONE_MINUS_SRC_ALPHA);
            OpenGL.glColor4f(color[0], color[1], color[2], color[3]);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void EndAlphaColor()
        {
            OpenGL.glDisable(OpenGl.Gl.GL_BLEND);
            OpenGL.glDepthMask(OpenGl.Gl.GL_TRUE);
        }

        /// <summary>
        /// Blending is always on with the given colour. Geometry is drawn only when the mesh is not
        /// textured; for a textured mesh, only the blend and depth state is toggled and restored.
        /// Triangles take three vertices each and quads four. PNorList supplies one normal per
        /// vertex.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DrawShadeMesh(IMesh mesh, bool IsTriangle, float[] color)
        {
            OpenGL.glEnable(OpenGl.Gl.GL_BLEND);
            OpenGL.glDepthMask(OpenGl.Gl.GL_FALSE);
            OpenGL.glBlendFunc(OpenGl.Gl.GL_SRC_ALPHA, OpenGl.Gl.GL_ONE_MINUS_SRC_ALPHA);
            OpenGL.glColor4f(color[0], color[1], color[2], color[3]);
            if (!mesh.TextureOn)
            {
                OpenGL.glEnableClientState(OpenGl.Gl.GL_NORMAL_ARRAY);
                OpenGL.glEnableClientState(OpenGl.Gl.GL_VERTEX_ARRAY);
                OpenGL.glNormalPointer(OpenGl.Gl.GL_FLOAT, 0, mesh.PNorList);
                OpenGL.glVertexPointer(3, OpenGl.Gl.GL_FLOAT, 0, mesh.Vertex);
                OpenGL.glPolygonMode(OpenGl.Gl.GL_FRONT_AND_BACK, OpenGl.Gl.GL_FILL);
                if (IsTriangle)
                {
                    OpenGL.glDrawArrays(OpenGl.Gl.GL_TRIANGLES, 0, mesh.NumVertex);
                }
                else
                {
                    OpenGL.glDrawArrays(OpenGl.Gl.GL_QUADS, 0, mesh.NumVertex);
                }
                OpenGL.glDisableClientState(OpenGl.Gl.GL_NORMAL_ARRAY);
                OpenGL.glDisableClientState(OpenGl.Gl.GL_VERTEX_ARRAY);
            }
            OpenGL.glDisable(OpenGl.Gl.GL_BLEND);
            OpenGL.glDepthMask(OpenGl.Gl.GL_TRUE);
        }


        /// <summary>
        /// There are three paths: textured, vertex-coloured and plain. The textured path calls
        /// SetupTextureMapping first and TeardownTextureMapping last, takes its colour from
        /// ColorOGL and ignores shadow. In shadow mode only positions are sent, without normals or
        /// colours, so the current colour and state decide the look.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DrawShadeMesh(IMesh mesh, bool shadow)
        {
            if (mesh.TextureOn)
            {
                SetupTextureMapping(mesh);
                OpenGL.glColor4f(mesh.ColorOGL[0], mesh.ColorOGL[1], mesh.ColorOGL[2], mesh.ColorOGL[3]);
                OpenGL.glEnableClientState(OpenGl.Gl.GL_TEXTURE_COORD_ARRAY);
                OpenGL.glEnableClientState(OpenGl.Gl.GL_NORMAL_ARRAY);
                OpenGL.glEnableClientState(OpenGl.Gl.GL_VERTEX_ARRAY);
                OpenGL.glPolygonMode(OpenGl.Gl.GL_FRONT_AND_BACK, OpenGl.Gl.GL_FILL);
                OpenGL.glTexCoordPointer(2, OpenGl.Gl.GL_FLOAT, 0, mesh.TextCor);
                OpenGL.glNormalPointer(OpenGl.Gl.GL_FLOAT, 0, mesh.PNorList);
                OpenGL.glVertexPointer(3, OpenGl.Gl.GL_FLOAT, 0, mesh.Vertex);
                OpenGL.glDrawArrays(OpenGl.Gl.GL_QUADS, 0, mesh.NumVertex);
                OpenGL.glDisableClientState(OpenGl.Gl.GL_TEXTURE_COORD_ARRAY);
                OpenGL.glDisableClientState(OpenGl.Gl.GL_NORMAL_ARRAY);
                OpenGL.glDisableClientState(OpenGl.Gl.GL_VERTEX_ARRAY);
                TeardownTextureMapping(mesh);
            }
            else if (mesh.UseVertexColor && mesh.PColorList != null)
            {
                if (!shadow)
                {
                    OpenGL.glEnableClientState(OpenGl.Gl.GL_NORMAL_ARRAY);
                    OpenGL.glEnableClientState(OpenGl.Gl.GL_VERTEX_ARRAY);
                    OpenGL.glEnableClientState(OpenGl.Gl.GL_COLOR_ARRAY);
                    OpenGL.glNormalPointer(OpenGl.Gl.GL_FLOAT, 0, mesh.PNorList);
                    OpenGL.glColorPointer(3, OpenGl.Gl.GL_FLOAT, 0, mesh.PColorList);
                    OpenGL.glVertexPointer(3, OpenGl.Gl.GL_FLOAT, 0, mesh.Vertex);
                    OpenGL.glPolygonMode(OpenGl.Gl.GL_FRONT_AND_BACK, OpenGl.Gl.GL_FILL);
                    OpenGL.glDrawArrays(OpenGl.Gl.GL_QUADS, 0, mesh.NumVertex);
                    OpenGL.glDisableClientState(OpenGl.Gl.GL_COLOR_ARRAY);
                    OpenGL.glDisableClientState(OpenGl.Gl.GL_VERTEX_ARRAY);
                    OpenGL.glDisableClientState(OpenGl.Gl.GL_NORMAL_ARRAY);
                }
                else
                {
                    OpenGL.glEnableClientState(OpenGl.Gl.GL_VERTEX_ARRAY);
                    OpenGL.glVertexPointer(3, OpenGl.Gl.GL_FLOAT, 0, mesh.Vertex);
                    OpenGL.glPolygonMode(OpenGl.Gl.GL_FRONT_AND_BACK, OpenGl.Gl.GL_FILL);
                    OpenGL.glDrawArrays(OpenGl.Gl.GL_QUADS, 0, mesh.NumVertex);
                    OpenGL.glDisableClientState(OpenGl.Gl.GL_VERTEX_ARRAY);
                }
            }
            else
            {
                if (!shadow)
                {
                    OpenGL.glEnableClientState(OpenGl.Gl.GL_NORMAL_ARRAY);
                    OpenGL.glEnableClientState(OpenGl.Gl.GL_VERTEX_ARRAY);
                    OpenGL.glNormalPointer(OpenGl.Gl.GL_FLOAT, 0, mesh.PNorList);
                    OpenGL.glVertexPointer(3, OpenGl.Gl.GL_FLOAT, 0, mesh.Vertex);
                    OpenGL.glPolygonMode(OpenGl.Gl.GL_FRONT_AND_BACK, OpenGl.Gl.GL_FILL);
                    OpenGL.glDrawArrays(OpenGl.Gl.GL_QUADS, 0, mesh.NumVertex);
                    OpenGL.glDisableClientState(OpenGl.Gl.GL_VERTEX_ARRAY);
                    OpenGL.glDisableClientState(OpenGl.Gl.GL_NORMAL_ARRAY);
                }
                else
                {
                    OpenGL.glEnableClientState(OpenGl.Gl.GL_VERTEX_ARRAY);
                    OpenGL.glVertexPointer(3, OpenGl.Gl.GL_FLOAT, 0, mesh.Vertex);
                    OpenGL.glPolygonMode(OpenGl.Gl.GL_FRONT_AND_BACK, OpenGl.Gl.GL_FILL);
                    OpenGL.glDrawArrays(OpenGl.Gl.GL_QUADS, 0, mesh.NumVertex);
                    OpenGL.glDisableClientState(OpenGl.Gl.GL_VERTEX_ARRAY);
                }
            }
        }

        /// <summary>
        /// Draws indexed triangles: each three entries of ArrayIndex refer to vertices in
        /// mesh.Vertex. Only front faces are set to fill, and the polygon mode of back faces is
        /// left as it was.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DrawElement(IMesh mesh)
        {
            OpenGL.glPolygonMode(OpenGl.Gl.GL_FRONT, OpenGl.Gl.GL_FILL);
            OpenGL.glEnableClientState(OpenGl.Gl.GL_VERTEX_ARRAY);
            OpenGL.glVertexPointer(3, OpenGl.Gl.GL_FLOAT, 0, mesh.Vertex);
            OpenGL.glDrawElements(OpenGl.Gl.GL_TRIANGLES, mesh.ArrayIndex.Length, OpenGl.Gl.GL_UNSIGNED_INT, mesh.ArrayIndex);
            OpenGL.glDisableClientState(OpenGl.Gl.GL_VERTEX_ARRAY);
        }
    }
}
