using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using norvoTia.External.Rendering;
using norvoTia.Main;
using norvoTia.sdGeometry;
using norvoTia.View;
using OpenGl;
using Platform.Windows;

namespace norvoTia.RenderEngine
{
	/// <summary>
	/// The IRenderer calls that draw primitives, set the pen and the GL state, convert between
	/// window and world coordinates and drive the per-view overlays (cursor, snap, polar, XOR).
	/// </summary>
	public partial class sdRender : IRenderer
	{
		#region contexts

		/// <summary>
		/// Makes the window's GL context current on its device context. Returns false when the
		/// context cannot be made current (for example after DestroyContexts).
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool MakeCurrent()
		{
			return Wgl.wglMakeCurrent(this.DeviceContext, this.glContext2);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void RemoveCurrentContext()
		{
			Wgl.wglMakeCurrent(IntPtr.Zero, IntPtr.Zero);
		}

		/// <summary>
		/// Releases the window's GL context and device context. InitializeContext (through
		/// InitializeRender) builds them again.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DestroyContexts()
		{
			this.RemoveCurrentContext();
			if (this.glContext2 != IntPtr.Zero)
			{
				Wgl.wglDeleteContext(this.glContext2);
				this.glContext2 = IntPtr.Zero;
			}
			if (this.DeviceContext != IntPtr.Zero)
			{
				User.ReleaseDC(this.windowHandle, this.DeviceContext);
				this.DeviceContext = IntPtr.Zero;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Flush()
		{
			Gl.glFlush();
		}

		#endregion

		#region projection and matrices

		/// <summary>
		/// Half width (x) and half height (y) of the orthographic view box of a width x height
		/// view: the shorter side spans -OrthoSize..OrthoSize and the longer one is stretched by
		/// the aspect ratio, for example 800 x 400 with OrthoSize 10 gives x 20 and y 10.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private Point2D OrthoHalfSize(int width, int height)
		{
			double size = this.drawArea.OrthoSize;
			if (width <= height)
			{
				return new Point2D(size, size * height / width);
			}
			return new Point2D(size * width / height, size);
		}

		/// <summary>
		/// Orthographic projection matrix (column-major) of the box left..right, bottom..top with
		/// the depth range -DEPTH..DEPTH.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private double[] OrthographicMatrix(double left, double right, double bottom, double top)
		{
			double near = -this.DEPTH;
			double far = this.DEPTH;
			double[] mat = new double[16];
			mat[0] = 2.0 / (right - left);
			mat[5] = 2.0 / (top - bottom);
			mat[10] = -2.0 / (far - near);
			mat[12] = -(right + left) / (right - left);
			mat[13] = -(top + bottom) / (top - bottom);
			mat[14] = -(far + near) / (far - near);
			mat[15] = 1.0;
			return mat;
		}

		/// <summary>Orthographic projection matrix of a width x height view (OrthoHalfSize).</summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private double[] OrthographicMatrix(int width, int height)
		{
			Point2D half = this.OrthoHalfSize(width, height);
			return this.OrthographicMatrix(-half.x, half.x, -half.y, half.y);
		}

		/// <summary>
		/// Multiplies the current matrix (callers load the identity into GL_PROJECTION first) by
		/// the orthographic projection of a width x height view.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void orthographic(int width, int height)
		{
			Gl.glMultMatrixd(this.OrthographicMatrix(width, height));
		}

		/// <summary>
		/// The same projection as orthographic, returned in single precision for shader uniforms.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public float[] CreateOrthographicMatrix(int width, int height)
		{
			return sdMatrix.ConvertToFloat(this.OrthographicMatrix(width, height));
		}

		/// <summary>
		/// Selects the projection matrix and loads the identity, ready for
		/// ActiveViewMultiplyMatrix.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetMatrixMode()
		{
			Gl.glMatrixMode(Gl.GL_PROJECTION);
			Gl.glLoadIdentity();
		}

		/// <summary>
		/// Refreshes the cached matrices and viewport from the live GL state, so GetWindowPointEx
		/// and GetWorldPoint use whatever transform is current now (for example inside a block).
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void UpdateCurrentMatrix()
		{
			Gl.glGetDoublev(Gl.GL_PROJECTION_MATRIX, this.projectionMatrix);
			Gl.glGetDoublev(Gl.GL_MODELVIEW_MATRIX, this.modelViewMatrix);
			Gl.glGetIntegerv(Gl.GL_VIEWPORT, this.cachedViewport);
		}

		/// <summary>
		/// Loads the view's stored matrices into the cache, so conversions follow that view
		/// without touching GL.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void CopyMatrixFrom(IViewPort view)
		{
			this.RestoreMatrices(view as sdViewport);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PushAttribute()
		{
			// 0x000FFFFF is GL_ALL_ATTRIB_BITS.
			Gl.glPushAttrib(0x000FFFFF);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PopAttribute()
		{
			Gl.glPopAttrib();
		}

		#endregion

		#region window and world coordinates

		/// <summary>
		/// Projects an object point through the given matrices to window coordinates. Window y
		/// counts down from the top, so GL's bottom-up row is flipped against TopOffset, the
		/// inverse of GetWorldPoint. z is the window depth 0..1.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private Point3D ProjectToWindow(Point3D point, double[] model, double[] proj, int[] viewport)
		{
			double[] p = new double[] { point.x, point.y, point.z, 1.0 };
			double[] eye = new double[4];
			double[] clip = new double[4];
			for (int i = 0; i < 4; i++)
			{
				eye[i] = model[i] * p[0] + model[4 + i] * p[1] + model[8 + i] * p[2] + model[12 + i] * p[3];
			}
			for (int i = 0; i < 4; i++)
			{
				clip[i] = proj[i] * eye[0] + proj[4 + i] * eye[1] + proj[8 + i] * eye[2] + proj[12 + i] * eye[3];
			}
			if (clip[3] == 0.0)
			{
				clip[3] = 1.0;
			}
			double ndcX = clip[0] / clip[3];
			double ndcY = clip[1] / clip[3];
			double ndcZ = clip[2] / clip[3];
			double winX = viewport[0] + viewport[2] * (ndcX + 1.0) / 2.0;
			double winY = viewport[1] + viewport[3] * (ndcY + 1.0) / 2.0;
			double winZ = (ndcZ + 1.0) / 2.0;
			return new Point3D(winX, this.TopOffset - winY, winZ);
		}

		/// <summary>
		/// Window position of a world point under the cached matrices; with UpdateCurrentMatrix
		/// set they are first refreshed from the live GL state.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Point3D GetWindowPoint(Point3D point, bool UpdateCurrentMatrix)
		{
			if (UpdateCurrentMatrix)
			{
				this.UpdateCurrentMatrix();
			}
			return this.GetWindowPointEx(point);
		}

		/// <summary>
		/// Window position of a world point under the cached matrices, as last refreshed by
		/// UpdateCurrentMatrix or set by the view being drawn.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Point3D GetWindowPointEx(Point3D point)
		{
			return this.ProjectToWindow(point, this.modelViewMatrix, this.projectionMatrix, this.cachedViewport);
		}

		/// <summary>
		/// Window position of a world point in the given view, using the matrices that view
		/// stored when it was last drawn.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Point3D GetWindowPointEx(Point3D point, IViewPort pView)
		{
			return this.ProjectToWindow(point, pView.ModelMatrix, pView.ProjMatrix, pView.Viewport);
		}

		/// <summary>World length of size window pixels, with toWorld turning window points into world ones.</summary>
		private static double WorldLength(Func<Point3D, Point3D> toWorld, double size)
		{
			return toWorld(new Point3D(0.0, 0.0, 0.0)).Distance(toWorld(new Point3D(size, 0.0, 0.0)));
		}

		/// <summary>World length of one window pixel under the cached matrices.</summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public double GetPixelSize()
		{
			return WorldLength(this.GetWorldPoint, 1.0);
		}

		/// <summary>World length of one window pixel in the overlay's orthographic projection.</summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public double GetPixelSizeFromOverlaidMatrix()
		{
			return WorldLength(this.GetWorldPointFromOverlaidMatrix, 1.0);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void GetMaxTextureSize(out int maxExt, out int maxTextureSize)
		{
			// The largest off-screen image side.
			Gl.glGetIntegerv(Gl.GL_MAX_RENDERBUFFER_SIZE_EXT, out maxExt);
			Gl.glGetIntegerv(Gl.GL_MAX_TEXTURE_SIZE, out maxTextureSize);
		}

		#endregion

		#region lighting, colour and pen

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void EnableLight()
		{
			Gl.glEnable(Gl.GL_LIGHTING);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DisableLight()
		{
			Gl.glDisable(Gl.GL_LIGHTING);
		}

		/// <summary>
		/// Selects which faces glCullFace removes: front faces when front is true, back faces
		/// otherwise. Culling itself is switched by EnableCulling and DisableCulling.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void CullFace(bool front)
		{
			Gl.glCullFace(front ? Gl.GL_FRONT : Gl.GL_BACK);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DisableCulling()
		{
			Gl.glDisable(Gl.GL_CULL_FACE);
		}

		/// <summary>
		/// Switches the front-face winding: clockwise while front is true (mirrored drawing),
		/// counter-clockwise, GL's default, otherwise.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void glFrontFace(bool front)
		{
			// 0x0900 is GL_CW and 0x0901 is GL_CCW.
			Gl.glFrontFace(front ? 0x0900 : 0x0901);
		}

		/// <summary>Sets the colour glClear fills the colour buffer with.</summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetBackgroundColor(Color c)
		{
			Gl.glClearColor(c.R / 255f, c.G / 255f, c.B / 255f, c.A / 255f);
		}

		/// <summary>
		/// Sets the colour for rubber-band (XOR) drawing. While XOR mode is on, the colour is
		/// XOR-ed with the background, so the stroke shows in the wanted colour on screen and a
		/// second stroke restores the background; otherwise the colour is used as it is.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetXorColor(float[] ColorOgl)
		{
			if (sdDrawArea.XORMode)
			{
				Color back = this.drawArea.DocInter.BackGroundColor;
				int r = (int)(ColorOgl[0] * 255f) ^ back.R;
				int g = (int)(ColorOgl[1] * 255f) ^ back.G;
				int b = (int)(ColorOgl[2] * 255f) ^ back.B;
				Gl.glColor3f(r / 255f, g / 255f, b / 255f);
			}
			else
			{
				Gl.glColor3f(ColorOgl[0], ColorOgl[1], ColorOgl[2]);
			}
		}

		/// <summary>Selects a solid pen: colour and width.</summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SelectPen(Color color, double lineWidth)
		{
			this.SelectPen(null, color, lineWidth);
		}

		/// <summary>
		/// Selects a pen with a line type. The line type's dash pattern is applied by the styled
		/// line drawing (DrawStyledPolyline); a null line type draws solid lines.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SelectPen(ILineType line, Color color, double lineWidth)
		{
			this.lineType = line;
			this.LineColor = color;
			this.LineWidth = lineWidth;
			this.SetColor(color);
			this.SetLineWidth((float)lineWidth);
		}

		/// <summary>Selects a pen with a line type whose dashes are scaled by lineTypeScale.</summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SelectPen(ILineType line, Color color, double lineWidth, double lineTypeScale)
		{
			this.lineTypeScale = lineTypeScale;
			this.SelectPen(line, color, lineWidth);
		}

		/// <summary>
		/// Sets a fill colour and remembers it as the pen's fill. A translucent colour is
		/// blended without writing depth; EndFill restores both.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void BeginFill(Color c)
		{
			this.FillColor = c;
			Gl.glDisable(Gl.GL_LIGHTING);
			if (c.A < 255)
			{
				Gl.glEnable(Gl.GL_BLEND);
				Gl.glDepthMask(Gl.GL_FALSE);
				Gl.glBlendFunc(Gl.GL_SRC_ALPHA, Gl.GL_ONE_MINUS_SRC_ALPHA);
			}
			Gl.glColor4f(c.R / 255f, c.G / 255f, c.B / 255f, c.A / 255f);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void EndFill(Color c)
		{
			if (c.A < 255)
			{
				Gl.glDepthMask(Gl.GL_TRUE);
				Gl.glDisable(Gl.GL_BLEND);
			}
		}

		#endregion

		#region lines, points and polygons

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DrawLine(Point3D a, Point3D b)
		{
			Gl.glBegin(Gl.GL_LINES);
			Gl.glVertex3d(a.x, a.y, a.z);
			Gl.glVertex3d(b.x, b.y, b.z);
			Gl.glEnd();
		}

		/// <summary>
		/// Draws the segment only while fewer than numberOfLineLimit objects have been drawn in
		/// the current view pass (viewLineCount, reset at the start of each view), and counts it.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DrawLine(Point3D a, Point3D b, int numberOfLineLimit)
		{
			if (this.viewLineCount >= numberOfLineLimit)
			{
				return;
			}
			this.viewLineCount++;
			this.DrawLine(a, b);
		}

		/// <summary>Draws a segment in the flat current colour, with lighting switched off.</summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DrawLineEx(Point3D a, Point3D b)
		{
			Gl.glDisable(Gl.GL_LIGHTING);
			this.DrawLine(a, b);
		}

		/// <summary>Draws one segment through a client vertex array.</summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DrawALine(Point3D a, Point3D b)
		{
			this.DrawLine(new Point3D[] { a, b }, false);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DrawPolyline(Point3DList point, bool closed)
		{
			this.DrawLine(point, closed);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DrawPoint(Point3D vert, float PointSize)
		{
			this.DrawVertex(vert, PointSize);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DrawPoints(Point3DList point, float PointSize)
		{
			this.DrawVertex(point, PointSize);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DrawPolygon(Point3DList point)
		{
			this.Draw2DPolygon(point._array, point.Count);
		}

		/// <summary>
		/// Draws a lit polygon whose normal is computed from its vertices (Newell's method), so
		/// any winding of a planar polygon is shaded correctly.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DrawPolygonEx(Point3DList point)
		{
			double nx = 0.0, ny = 0.0, nz = 0.0;
			int count = point.Count;
			for (int i = 0; i < count; i++)
			{
				Point3D cur = point[i];
				Point3D next = point[(i + 1) % count];
				nx += (cur.y - next.y) * (cur.z + next.z);
				ny += (cur.z - next.z) * (cur.x + next.x);
				nz += (cur.x - next.x) * (cur.y + next.y);
			}
			double len = Math.Sqrt(nx * nx + ny * ny + nz * nz);
			if (len > 0.0)
			{
				Gl.glNormal3d(nx / len, ny / len, nz / len);
			}
			this.DrawPolygon(point);
		}

		/// <summary>
		/// Draws the four-corner quads of a wide polyline (four points per segment) from the
		/// list's backing array.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DrawExtensionPolygon(Point3DList pList)
		{
			GCHandle gc = GCHandle.Alloc(pList._array, GCHandleType.Pinned);
			Gl.glEnableClientState(Gl.GL_VERTEX_ARRAY);
			Gl.glVertexPointer(3, Gl.GL_DOUBLE, 0, gc.AddrOfPinnedObject());
			Gl.glPolygonMode(Gl.GL_FRONT_AND_BACK, Gl.GL_FILL);
			Gl.glDrawArrays(Gl.GL_QUADS, 0, pList.Count - pList.Count % 4);
			Gl.glDisableClientState(Gl.GL_VERTEX_ARRAY);
			gc.Free();
		}

		/// <summary>
		/// Draws a filled square grip of BoxSize pixels centred on pt, in the flat current
		/// colour.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DrawGrip(Point3D pt, double BoxSize)
		{
			// The size is measured under the live GL matrices, so the grip can be drawn at the local origin.
			double half = WorldLength(this.GetWorldPointEx, BoxSize) / 2.0;
			Gl.glDisable(Gl.GL_LIGHTING);
			Gl.glBegin(Gl.GL_QUADS);
			Gl.glVertex3d(pt.x - half, pt.y - half, pt.z);
			Gl.glVertex3d(pt.x + half, pt.y - half, pt.z);
			Gl.glVertex3d(pt.x + half, pt.y + half, pt.z);
			Gl.glVertex3d(pt.x - half, pt.y + half, pt.z);
			Gl.glEnd();
		}

		#endregion

		#region circles, arcs, ellipses and fills

		/// <summary>
		/// Number of segments for a curve of the given radius: about one segment per three
		/// pixels of circumference, between 12 and 360. Before the first view has set the pixel
		/// size, 64 segments are used.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private int CurveSegments(double radius)
		{
			if (this.TooSmallLimit <= 0.0)
			{
				return 64;
			}
			int num = (int)(2.0 * Math.PI * Math.Abs(radius) / (3.0 * this.TooSmallLimit));
			return Math.Max(12, Math.Min(360, num));
		}

		/// <summary>
		/// Sends the vertices of an ellipse arc around center in the XY plane: semi-axes major
		/// and minor, the major axis rotated by angle, from startAng to endAng (radians).
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void EllipseVertices(Point3D center, double major, double minor, double angle, double startAng, double endAng, int segments)
		{
			double cosA = Math.Cos(angle);
			double sinA = Math.Sin(angle);
			double step = (endAng - startAng) / segments;
			for (int i = 0; i <= segments; i++)
			{
				double t = startAng + i * step;
				double ex = major * Math.Cos(t);
				double ey = minor * Math.Sin(t);
				Gl.glVertex3d(center.x + ex * cosA - ey * sinA, center.y + ex * sinA + ey * cosA, center.z);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DrawCircle(Point3D center, double radius)
		{
			int segments = this.CurveSegments(radius);
			Gl.glBegin(Gl.GL_LINE_LOOP);
			this.EllipseVertices(center, radius, radius, 0.0, 0.0, 2.0 * Math.PI * (segments - 1) / segments, segments - 1);
			Gl.glEnd();
		}

		/// <summary>
		/// Draws a circular arc counter-clockwise from startAng to endAng (radians); an end angle
		/// below the start wraps through 2π.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DrawArc(Point3D ctr, double startAng, double endAng, double radius)
		{
			if (endAng < startAng)
			{
				endAng += 2.0 * Math.PI;
			}
			int segments = Math.Max(2, (int)(this.CurveSegments(radius) * (endAng - startAng) / (2.0 * Math.PI)));
			Gl.glBegin(Gl.GL_LINE_STRIP);
			this.EllipseVertices(ctr, radius, radius, 0.0, startAng, endAng, segments);
			Gl.glEnd();
		}

		/// <summary>Draws an ellipse whose major axis is rotated by angle (radians).</summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DrawEllipse(Point3D center, double major, double minor, double angle)
		{
			int segments = this.CurveSegments(Math.Max(major, minor));
			Gl.glBegin(Gl.GL_LINE_LOOP);
			this.EllipseVertices(center, major, minor, angle, 0.0, 2.0 * Math.PI * (segments - 1) / segments, segments - 1);
			Gl.glEnd();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void FillCircle(Color c, Point3D center, double radius)
		{
			this.FillEllipse(c, center, radius, radius, 0.0);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void FillEllipse(Color c, Point3D center, double major, double minor, double angle)
		{
			int segments = this.CurveSegments(Math.Max(major, minor));
			this.BeginFill(c);
			// 6 is GL_TRIANGLE_FAN: the centre first, then the closed rim.
			Gl.glBegin(6);
			Gl.glVertex3d(center.x, center.y, center.z);
			this.EllipseVertices(center, major, minor, angle, 0.0, 2.0 * Math.PI, segments);
			Gl.glEnd();
			this.EndFill(c);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void FillPolygon(Color c, Point3DList point)
		{
			this.BeginFill(c);
			this.DrawPolygon(point);
			this.EndFill(c);
		}

		/// <summary>Fills the rectangle x..x+width, y..y+height of the XY plane (world units).</summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void FillRect(Color c, double x, double y, double width, double height)
		{
			this.BeginFill(c);
			Gl.glBegin(Gl.GL_QUADS);
			Gl.glVertex3d(x, y, 0.0);
			Gl.glVertex3d(x + width, y, 0.0);
			Gl.glVertex3d(x + width, y + height, 0.0);
			Gl.glVertex3d(x, y + height, 0.0);
			Gl.glEnd();
			this.EndFill(c);
		}

		/// <summary>
		/// Loads a projection in window pixels of the current viewport (origin top-left, y down)
		/// with an identity model-view; EndPixelSpace puts both matrices back.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void BeginPixelSpace()
		{
			int[] viewport = new int[4];
			Gl.glGetIntegerv(Gl.GL_VIEWPORT, viewport);
			double[] mat = new double[16];
			mat[0] = 2.0 / viewport[2];
			mat[5] = -2.0 / viewport[3];
			mat[10] = -1.0;
			mat[12] = -1.0;
			mat[13] = 1.0;
			mat[15] = 1.0;
			Gl.glMatrixMode(Gl.GL_PROJECTION);
			Gl.glPushMatrix();
			Gl.glLoadMatrixd(mat);
			Gl.glMatrixMode(Gl.GL_MODELVIEW);
			Gl.glPushMatrix();
			Gl.glLoadIdentity();
			Gl.glDisable(Gl.GL_DEPTH_TEST);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void EndPixelSpace()
		{
			Gl.glEnable(Gl.GL_DEPTH_TEST);
			Gl.glMatrixMode(Gl.GL_PROJECTION);
			Gl.glPopMatrix();
			Gl.glMatrixMode(Gl.GL_MODELVIEW);
			Gl.glPopMatrix();
		}

		/// <summary>Fills a rectangle given in window pixels over everything drawn so far.</summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void FillRect2D(Color c, double x, double y, double width, double height)
		{
			this.BeginPixelSpace();
			this.FillRect(c, x, y, width, height);
			this.EndPixelSpace();
		}

		/// <summary>Outlines a rectangle given in window pixels in the current colour.</summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DrawRect2D(double x, double y, double width, double height)
		{
			this.BeginPixelSpace();
			Gl.glDisable(Gl.GL_LIGHTING);
			Gl.glBegin(Gl.GL_LINE_LOOP);
			Gl.glVertex3d(x, y, 0.0);
			Gl.glVertex3d(x + width, y, 0.0);
			Gl.glVertex3d(x + width, y + height, 0.0);
			Gl.glVertex3d(x, y + height, 0.0);
			Gl.glEnd();
			this.EndPixelSpace();
		}

		#endregion

		#region text

		/// <summary>
		/// Draws text with the outline font built for fs (Build3DFont): placed at pt, rotated by
		/// angle (radians) about z and scaled to height (DrawText3D with that rotation).
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DrawText(Point3D pt, string text, ITextStyle fs, double height, double angle)
		{
			double c = Math.Cos(angle), s = Math.Sin(angle);
			this.DrawText3D(text, pt, fs.FontId, height, new double[] { c, s, 0, 0, -s, c, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 });
		}

		/// <summary>Draws text with the document's default text style.</summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DrawText(Point3D pt, string text, double height, double angle)
		{
			this.DrawText(pt, text, this.drawArea.DefaultTextStyle, height, angle);
		}

		#endregion

		#region client arrays and buffer objects

		/// <summary>
		/// Draws numVertexFast line vertices (pairs) with one RGB colour per vertex.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DrawExtensionWire(float[] VertexColor, float[] Vertexbuffer, int numVertexFast)
		{
			Gl.glDisable(Gl.GL_LIGHTING);
			this.DrawClientArrays(Gl.GL_LINES, null, VertexColor, Vertexbuffer, numVertexFast);
		}

		/// <summary>
		/// Draws the same lines in the current colour only, as the pick pass needs (its colour
		/// identifies the object).
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DrawSelectExtensionWire(float[] Vertexbuffer, int numVertexFast)
		{
			this.DrawClientArrays(Gl.GL_LINES, null, null, Vertexbuffer, numVertexFast);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DrawExtensionPoints(float[] VertexColor, float[] Vertexbuffer, int numVertexFast)
		{
			Gl.glDisable(Gl.GL_LIGHTING);
			this.DrawClientArrays(Gl.GL_POINTS, null, VertexColor, Vertexbuffer, numVertexFast);
		}

		/// <summary>
		/// Draws lit, filled quads (four vertices per face) from normal, colour and vertex
		/// arrays.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DrawExtensionPolygon(float[] VertexNormal, float[] VertexColor, float[] Vertexbuffer, int numVertexFast)
		{
			Gl.glEnable(Gl.GL_LIGHTING);
			Gl.glPolygonMode(Gl.GL_FRONT_AND_BACK, Gl.GL_FILL);
			this.DrawClientArrays(Gl.GL_QUADS, VertexNormal, VertexColor, Vertexbuffer, numVertexFast);
		}

		/// <summary>
		/// Draws the same quads as outlines; the per-vertex colours are used only when
		/// drawColor is set, otherwise the current colour.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DrawExtensionPolygonWire(float[] VertexNormal, float[] VertexColor, float[] Vertexbuffer, int numVertexFast, bool drawColor)
		{
			Gl.glDisable(Gl.GL_LIGHTING);
			Gl.glPolygonMode(Gl.GL_FRONT_AND_BACK, Gl.GL_LINE);
			this.DrawClientArrays(Gl.GL_QUADS, VertexNormal, drawColor ? VertexColor : null, Vertexbuffer, numVertexFast);
			Gl.glPolygonMode(Gl.GL_FRONT_AND_BACK, Gl.GL_FILL);
		}

		/// <summary>
		/// Draws count vertices as primitives of the given mode from client arrays; null normal
		/// or colour arrays are left out, so the current normal or colour is used.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void DrawClientArrays(int mode, float[] normals, float[] colors, float[] vertices, int count)
		{
			Gl.glEnableClientState(Gl.GL_VERTEX_ARRAY);
			Gl.glVertexPointer(3, Gl.GL_FLOAT, 0, vertices);
			if (normals != null)
			{
				Gl.glEnableClientState(Gl.GL_NORMAL_ARRAY);
				Gl.glNormalPointer(Gl.GL_FLOAT, 0, normals);
			}
			if (colors != null)
			{
				Gl.glEnableClientState(Gl.GL_COLOR_ARRAY);
				Gl.glColorPointer(3, Gl.GL_FLOAT, 0, colors);
			}
			Gl.glDrawArrays(mode, 0, count);
			Gl.glDisableClientState(Gl.GL_COLOR_ARRAY);
			Gl.glDisableClientState(Gl.GL_NORMAL_ARRAY);
			Gl.glDisableClientState(Gl.GL_VERTEX_ARRAY);
		}

		/// <summary>
		/// Uploads data (four bytes an element) into the mesh's buffer object of the given slot
		/// ([0] vertices, [1] normals, [2] wire indices, as DrawShadeMeshVBO reads them), making
		/// the three slots and the slot's buffer name first where they are missing.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UploadMeshBuffer(IMesh mesh, int slot, int target, Array data)
		{
			if (mesh.M_nVBOVertices == null || mesh.M_nVBOVertices.Length < 3)
			{
				int[] slots = new int[3];
				if (mesh.M_nVBOVertices != null)
				{
					Array.Copy(mesh.M_nVBOVertices, slots, mesh.M_nVBOVertices.Length);
				}
				mesh.M_nVBOVertices = slots;
			}
			if (mesh.M_nVBOVertices[slot] == 0)
			{
				int id;
				Gl.glGenBuffersARB(1, out id);
				mesh.M_nVBOVertices[slot] = id;
			}
			Gl.glBindBufferARB(target, mesh.M_nVBOVertices[slot]);
			// 0x88E4 is GL_STATIC_DRAW_ARB.
			Gl.glBufferDataARB(target, new IntPtr(data.Length * 4), data, 0x88E4);
			Gl.glBindBufferARB(target, 0);
		}

		/// <summary>Uploads the mesh's vertices into its vertex buffer object.</summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void BindVBOVertex(IMesh m)
		{
			this.UploadMeshBuffer(m, 0, Gl.GL_ARRAY_BUFFER_ARB, m.Vertex);
		}

		/// <summary>Uploads the mesh's normals into its normal buffer object.</summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void BindVBONormal(IMesh mesh)
		{
			this.UploadMeshBuffer(mesh, 1, Gl.GL_ARRAY_BUFFER_ARB, mesh.PNorList);
		}

		/// <summary>Uploads the mesh's wire indices into its element buffer object.</summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void BindVBOWire(IMesh m)
		{
			// 0x8893 is GL_ELEMENT_ARRAY_BUFFER_ARB.
			this.UploadMeshBuffer(m, 2, 0x8893, m.WireIndex);
		}

		#endregion

		#region shader helpers

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void glUseProgramObjectARB(int id)
		{
			Gl.glUseProgramObjectARB(id);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void glActiveTexture0()
		{
			Gl.glActiveTexture(Gl.GL_TEXTURE0);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void glBindTexture2D(int id)
		{
			Gl.glBindTexture(Gl.GL_TEXTURE_2D, id);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void glUniform1iARB(int location, int v)
		{
			Gl.glUniform1iARB(location, v);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void glUniform2fARB(int location, float v0, float v1)
		{
			Gl.glUniform2fARB(location, v0, v1);
		}

		/// <summary>Sets a 4x4 matrix uniform given column-major (not transposed).</summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void glUniformMatrix4fvARB(int MVPIdx, int count, float[] MVP)
		{
			Gl.glUniformMatrix4fvARB(MVPIdx, count, Gl.GL_FALSE, MVP);
		}

		#endregion

		#region clipping planes

		/// <summary>
		/// Number of user clipping planes: what the context supports, limited to the six that
		/// DisableAllClippingPlane switches off; six before a context exists.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public int GetClipPlaneNumber()
		{
			int max;
			// 0x0D32 is GL_MAX_CLIP_PLANES.
			Gl.glGetIntegerv(0x0D32, out max);
			if (max <= 0 || max > 6)
			{
				max = 6;
			}
			return max;
		}

		/// <summary>GL name of the first clipping plane; plane i is GetFirstClipNum() + i.</summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public int GetFirstClipNum()
		{
			return Gl.GL_CLIP_PLANE0;
		}

		/// <summary>
		/// Sets clipping plane ID to a·x + b·y + c·z + d = 0 in the current model-view space and
		/// enables it.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DrawClippingPlane(double a, double b, double c, double d, int ID)
		{
			Gl.glClipPlane(ID, new double[] { a, b, c, d });
			Gl.glEnable(ID);
		}

		#endregion

		#region navigation

		/// <summary>
		/// Wheel zoom of the view about the window point (x, y): one step in for a positive
		/// delta, out for a negative one. The world point ctr under the cursor stays in place.
		/// An orthographic projection follows only OrthoSize and the view's object matrix, not
		/// the zoom window, so there the object matrix is scaled by ScalingFactor about ctr.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void MouseWheel(IViewPort v, int delta, int x, int y, Point3D ctr)
		{
			sdViewport view = v as sdViewport;
			if (delta == 0)
			{
				return;
			}
			if (view.Projection == ProjType.Orthographic)
			{
				this.ZoomInOutScale(view, delta > 0 ? view.ScalingFactor : 1.0 / view.ScalingFactor, ctr, new Point3D(x, y, ctr.z));
				return;
			}
			view.Zoomming(delta > 0 ? view.ScalingFactor : 1.0 / view.ScalingFactor, new Point3D(x, y, ctr.z));
		}

		/// <summary>
		/// Zooms the view by the factor d about the window point winPos, keeping the world point
		/// under it in place.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ZoomInOut(IViewPort pView, double d, Point3D ctr, Point3D winPos)
		{
			sdViewport view = pView as sdViewport;
			view.Zoomming(d, winPos);
		}

		/// <summary>
		/// Zooms by scaling the view's object matrix by d about the world point ctr, then pans so
		/// that ctr lies under the window point winPos.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ZoomInOutScale(IViewPort v, double d, Point3D ctr, Point3D winPos)
		{
			sdViewport view = v as sdViewport;
			Gl.glMatrixMode(Gl.GL_MODELVIEW);
			Gl.glPushMatrix();
			Gl.glLoadIdentity();
			Gl.glMultMatrixd(view.Object16form);
			Gl.glTranslated(ctr.x, ctr.y, ctr.z);
			Gl.glScaled(d, d, d);
			Gl.glTranslated(-ctr.x, -ctr.y, -ctr.z);
			Gl.glGetDoublev(Gl.GL_MODELVIEW_MATRIX, view.Object16form);
			Gl.glPopMatrix();
			this.UpdateCurrentViewMatrix(view);
			Point3D moved = this.GetWindowPoint(ctr, false);
			view.Pan(moved.x - winPos.x, moved.y - winPos.y);
		}

		/// <summary>
		/// One zoom step of the active view about its centre: in for a positive direction, out
		/// otherwise. An orthographic view scales its object matrix about the world point at the
		/// view centre, as MouseWheel does.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void ZoomCamera(int direction)
		{
			sdViewport view = this.drawArea.ActiveView;
			if (view.Projection == ProjType.Orthographic)
			{
				Point3D centre = new Point3D(view.X + view.Width / 2.0, this.TopOffset - (view.Y + view.Height / 2.0), 0.5);
				this.ZoomInOutScale(view, direction > 0 ? view.ScalingFactor : 1.0 / view.ScalingFactor, this.GetWorldPoint(centre, view), centre);
				return;
			}
			view.ZoomStep(direction);
		}

		/// <summary>
		/// Smallest (x) and largest (y) depth of the drawn pixels in a size x size square around
		/// the window point; 0.5, the middle of the depth range, when nothing is drawn there.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal Point3D GetMaxMinZ(int x, int y, int size)
		{
			float[] depth = new float[size * size];
			int half = size / 2;
			Gl.glPixelStorei(Gl.GL_PACK_ALIGNMENT, 1);
			Gl.glReadBuffer(Gl.GL_BACK);
			Gl.glReadPixels(x - half, this.TopOffset - (y + half), size, size, Gl.GL_DEPTH_COMPONENT, Gl.GL_FLOAT, depth);
			double min = 1.0;
			double max = 0.0;
			bool found = false;
			for (int i = 0; i < depth.Length; i++)
			{
				if (depth[i] < 1.0f && depth[i] > 0.0f)
				{
					found = true;
					min = Math.Min(min, depth[i]);
					max = Math.Max(max, depth[i]);
				}
			}
			if (!found)
			{
				return new Point3D(0.5, 0.5, 0.0);
			}
			return new Point3D(min, max, 0.0);
		}

		#endregion

		#region per-view overlays

		/// <summary>
		/// Prepares drawing over one view: scissor and viewport inset by viewportInset, the view's
		/// projection, its model-view pushed, lighting off. EndViewOverlay pops and flushes.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void BeginViewOverlay(sdViewport view)
		{
			int x = view.X + this.viewportInset;
			int y = view.Y + this.viewportInset;
			int width = view.Width - this.viewportInset - this.viewportInset;
			int height = view.Height - this.viewportInset - this.viewportInset;
			Gl.glScissor(x, y, width, height);
			Gl.glViewport(x, y, width, height);
			Gl.glMatrixMode(Gl.GL_PROJECTION);
			Gl.glLoadIdentity();
			this.ApplyViewPortMatrix(view, true);
			Gl.glDisable(Gl.GL_LIGHTING);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void EndViewOverlay()
		{
			Gl.glPopMatrix();
			Gl.glFlush();
		}

		/// <summary>Draws the document cursor in the view at the world point pt.</summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DrawCursor(IViewPort view, Point3D pt)
		{
			this.BeginViewOverlay(view as sdViewport);
			Gl.glTranslated(pt.x, pt.y, pt.z);
			this.drawArea.DocInter.MainCursor.Draw(this);
			this.EndViewOverlay();
		}

		/// <summary>
		/// Draws the document cursor in the view at the window point pt, placed on the plane in
		/// the middle of the depth range.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DrawCursor(IViewPort view, Point2D pt)
		{
			this.BeginViewOverlay(view as sdViewport);
			Point3D world = this.GetWorldPoint(new Point3D(pt.x, pt.y, 0.5));
			Gl.glTranslated(world.x, world.y, world.z);
			this.drawArea.DocInter.MainCursor.Draw(this);
			this.EndViewOverlay();
		}

		/// <summary>Draws a rubber-band object of a tool at pt in the view.</summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DrawXorObj(IViewPort v, Point3D pt, XorObj obj)
		{
			this.BeginViewOverlay(v as sdViewport);
			obj.Draw(this, pt);
			this.EndViewOverlay();
		}

		/// <summary>Draws the polar tracking guide through pt, with its tooltip at textPos.</summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DrawPolar(IViewPort view, Point3D pt, Point3D textPos)
		{
			this.BeginViewOverlay(view as sdViewport);
			this.drawArea.Polar.Draw(this, pt, textPos);
			this.EndViewOverlay();
		}

		/// <summary>
		/// Draws the marker of the current object snap in the view (DocInter.DrawOSnap: the
		/// OnDrawOSnapBefore handler, then Osnap's look on the OsnapDraw point).
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DrawOSnap(IViewPort view)
		{
			this.BeginViewOverlay(view as sdViewport);
			Point3D pt = this.drawArea.DocInter.OsnapDraw.WorldPoint;
			// The marker is drawn around the local origin moved to the snap point.
			Gl.glTranslated(pt.x, pt.y, pt.z);
			this.drawArea.DocInter.DrawOSnap();
			this.EndViewOverlay();
		}

		/// <summary>
		/// Redraws the view while it is being panned: the scene only, without lights, overlay
		/// and view cube.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DrawPanFast(IViewPort v)
		{
			this.DrawSceneOnly(v as sdViewport);
		}

		/// <summary>
		/// Soft-shadow render of one view into width x height frame buffers for an image: a
		/// depth pass, then a colour pass that reads it through the shadow shader. The colour
		/// texture stays bound for reading back.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DrawNorViewExShadowSaveImage(IViewPort v, int width, int height)
		{
			Gl.glEnable(Gl.GL_DEPTH_TEST);
			Gl.glDepthFunc(Gl.GL_LESS);
			Gl.glEnable(Gl.GL_CULL_FACE);
			this.DepthFrameBuffer.InitializeDepth(width, height);
			this.DepthFrameBuffer.Attach();
			this.DisableAllClippingPlane();
			this.DrawNorViewShadowEx(v, 1);
			Gl.glBindFramebufferEXT(Gl.GL_FRAMEBUFFER_EXT, 0);
			this.ColorFrameBuffer.InitializeColor(width, height);
			this.ColorFrameBuffer.Attach();
			norvoTia.Professional.Shader.ShaderShadow shadowShd = this.drawArea.DocInter.ShadowShd;
			shadowShd.UseProgram();
			Gl.glActiveTexture(Gl.GL_TEXTURE0);
			Gl.glBindTexture(Gl.GL_TEXTURE_2D, this.DepthFrameBuffer.GetDepthTexture());
			Gl.glUniform1iARB(shadowShd.ShadowMapID, 0);
			this.DisableAllClippingPlane();
			this.DrawNorViewShadowEx(v, 2);
			this.ColorFrameBuffer.DetachSaveImage();
			Gl.glDisable(Gl.GL_CULL_FACE);
			Gl.glDepthFunc(Gl.GL_LEQUAL);
		}

		#endregion
	}
}
