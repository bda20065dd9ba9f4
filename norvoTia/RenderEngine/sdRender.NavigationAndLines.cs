/*
 * Drives mouse navigation of a viewport (rotate, pan, zoom, walk) and draws lines, points, loops,
 * triangles and spheres with OpenGL. MouseDownRotatePan runs at button-down: it records the
 * trackball start point, the pressed world point and a depth reference. RotateAndPan then runs on
 * each move and turns the change since lastMousePosition and LastTrackBallPoint into view changes.
 * Orthographic and depth-scaled pans rewrite the view's 16-element Object16form matrix; other
 * moves go to view.Pan, ApplyAutoSpin, ZoomCamera or camera methods. Each drawing method opens and
 * closes its own glBegin/glEnd pair or client vertex-array state, and pins managed arrays only for
 * the length of the draw call.
 */
using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using OpenGl;
using Gl=OpenGl.Gl;
using Glu=OpenGl.Glu;

namespace norvoTia.RenderEngine
{
	//The Class For used to rendering
	public partial class sdRender : norvoTia.External.Rendering.IRenderer 
		{		
		
		#region to rotate the body
		
		/// <summary>
		/// Samples depth around the pressed pixel and stores it in depthReference. It also passes
		/// the draw-area corners (0,0) and (Width,Height), with that depth as z, to GetWorldPoint
		/// and keeps the results as worldOrigin and worldCorner.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		internal void UpdateWorkingBounds(Point position)
		{
			// depthReference.x is later read as a window depth by the perspective branch of PAN in
			// RotateAndPan. A press must therefore come before a drag for that pan to scale
			// against the depth under the cursor. The 5 is passed on unchanged.
			depthReference = GetMaxMinZ(position.X, position.Y, 5);
			worldOrigin = GetWorldPoint(new norvoTia.sdGeometry.Point3D(0, 0, depthReference.x));
			worldCorner = GetWorldPoint(new norvoTia.sdGeometry.Point3D(drawArea.Width, drawArea.Height, depthReference.x));
			GetWorldPoint(new norvoTia.sdGeometry.Point3D(0, 0, 1));
			GetWorldPoint(new norvoTia.sdGeometry.Point3D(0, 0, 0));
		}

		//旋转视图
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public void MouseDownRotatePan(norvoTia.External.Rendering.sdMouseEventArgs e, norvoTia.External.Rendering.ViewNavigation move)
		{
			// Button-down handler. It must run before the first RotateAndPan of a drag, because it
			// seeds LastTrackBallPoint, which the non-view-cube rotate computes its first delta
			// from.
			norvoTia.View.sdViewport view = drawArea.ActiveView;
			int height = drawArea.ActiveView.Height;
			Movement = move;

			int mouseX = e.X;
			// Mouse Y grows downward and OpenGL window Y grows upward, so Y is flipped against the
			// viewport height. For example, height 600 and e.Y 100 give 500.
			int mouseY = height - e.Y;
			
			norvoTia.sdGeometry.Point2D viewPoint = view.vtb.MapToViewPoint(mouseX, mouseY);
			LastTrackBallPoint = view.vtb.trackBallMapping(viewPoint);
			
			// With the view cube on, the start point is mapped again through the cube's own screen
			// height and trackball and overwrites the viewport value just computed.
			if (drawArea.DocInter.EnableViewCube) {
				mouseX = e.X;
				mouseY = drawArea.DocInter.viewCube.screenHeight - e.Y;
				
				norvoTia.sdGeometry.Point2D LastPos =drawArea.DocInter.viewCube.MapToViewPoint(mouseX, mouseY);
				
				LastTrackBallPoint = drawArea.DocInter.viewCube.trackBallMapping(LastPos);
			}
			pressedWorldPoint = drawArea.GetMapPoint(new norvoTia.sdGeometry.Point2D(e.X, e.Y),false);
			UpdateWorkingBounds(new System.Drawing.Point(e.X,e.Y));
		}

		/// <summary>
		/// Converts a pixel drag (x, y) into a pan of the given viewport. In orthographic mode it
		/// does this by editing the object matrix; in perspective mode it calls view.Pan.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public void PanTransform(norvoTia.External.Rendering.IViewPort v, double x, double y)
		{
			norvoTia.View.sdViewport view = v as norvoTia.View.sdViewport;
			
			int[] viewportSize = new int[4];
			
			// Reads the viewport of the current OpenGL context as x, y, width, height, so indices
			// 2 and 3 are width and height. A context must be current.
			OpenGl.Gl.glGetIntegerv(Gl.GL_VIEWPORT, viewportSize);

			double height = viewportSize[3];
			double width = viewportSize[2];
			if (view.Projection == norvoTia.External.Rendering.ProjType.Orthographic) {
				// World units per pixel come from OrthoSize*2 over the smaller viewport side. For
				// example, OrthoSize 10 and an 800x600 viewport give 20/600, about 0.033, so a
				// 30-pixel drag moves 1.0.
				if (width <= height) {
					x = x * drawArea.OrthoSize * 2 / (width);
					y = y * drawArea.OrthoSize * 2 / (width);
				} else {
					x = x * drawArea.OrthoSize * 2 / (height);
					y = y * drawArea.OrthoSize * 2 / (height);
				}				
				
				double[,] objectMatrix = new double[4,4];
				
				norvoTia.sdGeometry.sdMatrix.PastOpenGL16to4x4Matrix(view.Object16form, objectMatrix);
				norvoTia.sdGeometry.sdMatrix translation = new norvoTia.sdGeometry.sdMatrix();
				translation.SetIdentity();
				// Y is negated because screen Y grows downward while the view's Y grows upward.
				translation.Translate(x, -y, 0);
				// The translation is multiplied in front of the object matrix, and objectMatrix is
				// what gets copied back into Object16form, so the shift is applied after the
				// existing transform.
				translation.matrix4x4PreMultiply(translation.mat, objectMatrix);
				
				norvoTia.sdGeometry.sdMatrix.Past4x4to16MatrixOpenGL(objectMatrix, view.Object16form);
			} else if(view.Projection == norvoTia.External.Rendering.ProjType.Perspective)
			{ 
				//使用方法2
				view.Pan((int)(-x), (int)(-y));
			}
		}
		
		/// <summary>
		/// Checks whether the first three columns of the upper-left 3x3 have the same length within
		/// 0.001, which is the case when scaling is uniform. The second and third lengths are
		/// compared only through the first. For example, 1.0, 1.0009 and 0.9992 pass, although the
		/// last two differ by 0.0017.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		static bool HasEqualAxisLengths(double[,] mat4x4)
		{
			norvoTia.sdGeometry.Point3D px = new norvoTia.sdGeometry.Point3D(mat4x4[0,0],mat4x4[1,0],mat4x4[2,0]);
			norvoTia.sdGeometry.Point3D py = new norvoTia.sdGeometry.Point3D(mat4x4[0,1],mat4x4[1,1],mat4x4[2,1]);
			norvoTia.sdGeometry.Point3D pz = new norvoTia.sdGeometry.Point3D(mat4x4[0,2],mat4x4[1,2],mat4x4[2,2]);
			double eps = 0.001;
			double l1 = px.Length();
			double l2 = py.Length();
			double l3 = pz.Length();
			if (Math.Abs(l1-l2)>eps||Math.Abs(l1-l3)>eps)
			{
				return false;
			}
			return true;
		}

		//获取视点到屏幕的距离
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public double GetDistanceFromScreen(double z)
		{
			// Turns a depth-buffer value in [0,1] into an eye-space distance. It maps z to NDC
			// (2z-1), then inverts the perspective depth mapping with the view's near and far
			// planes. With near 1 and far 100: z=0 gives 1, z=0.5 gives about 1.98, and z=1 gives
			// 100.
			norvoTia.View.sdViewport view = drawArea.ActiveView;
			float z2 = (float)z;
			float z_n = 2.0f * z2 - 1;
			// The arithmetic is done in float, so the returned double carries only float
			// precision.
			float z_e = (float)(2.0f * view.zNear * view.zFar / (view.zFar + view.zNear - z_n * (view.zFar - view.zNear)));
			return z_e;
		}

		/// <summary>
		/// Same orthographic pan as PanTransform, but the viewport size is supplied by the caller
		/// rather than read from OpenGL. RotateAndPan passes Viewport[2] as width and Viewport[3]
		/// as height.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		void ApplyPanToMatrix (norvoTia.External.Rendering.IViewPort viewport, double x, double y, double width, double height)
		{
			norvoTia.View.sdViewport viewport1 = viewport as norvoTia.View.sdViewport;
			if (width <= height) {
				x = x * drawArea.OrthoSize * 2 / (width);
				y = y * drawArea.OrthoSize * 2 / (width);
			} else {
				x = x * drawArea.OrthoSize * 2 / (height);
				y = y * drawArea.OrthoSize * 2 / (height);
			}				
				
			double[,] mat4x4 = new double[4,4];
				
			norvoTia.sdGeometry.sdMatrix.PastOpenGL16to4x4Matrix(viewport1.Object16form, mat4x4);
			norvoTia.sdGeometry.sdMatrix mat = new norvoTia.sdGeometry.sdMatrix();
			mat.SetIdentity();
			mat.Translate(x, -y, 0);
			mat.matrix4x4PreMultiply(mat.mat, mat4x4);
			norvoTia.sdGeometry.sdMatrix.Past4x4to16MatrixOpenGL(mat4x4, viewport1.Object16form);
		}
		
		//旋转、平移视图
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public void RotateAndPan(norvoTia.External.Rendering.IViewPort v, norvoTia.External.Rendering.sdMouseEventArgs e, norvoTia.External.Rendering.ViewNavigation Move)
		{
			// Handles one mouse-move step for the chosen navigation mode. In every mode,
			// lastMousePosition is updated at the end, so each call acts on the movement since the
			// previous event only.
			norvoTia.View.sdViewport view = v as norvoTia.View.sdViewport;
		
			switch (Move) {

					case norvoTia.External.Rendering.ViewNavigation.ZOOM:
						// Mouse moved up (smaller Y) zooms with +1. No vertical change, or moving
						// down, zooms with -1.
						if (lastMousePosition.Y>e.Y)
						{
							ZoomCamera (1);
						} else {
							ZoomCamera (-1);
						}
						break;
				case norvoTia.External.Rendering.ViewNavigation.ROTATE:
					int MouseX1 = e.X;
					int MouseY1 = drawArea.Height - e.Y;
	
					norvoTia.sdGeometry.Point2D viewPoint = view.MapToViewPoint(MouseX1, MouseY1);
					
					norvoTia.sdGeometry.Point3D vector = new norvoTia.sdGeometry.Point3D(0, 0, 0);
					norvoTia.sdGeometry.Point3D trackBallPoint = new norvoTia.sdGeometry.Point3D(0, 0, 0);
					// Maps the pixel onto a unit hemisphere. Only the non-view-cube branch uses
					// this result.
					trackBallPoint = ProjectToTrackBall(viewPoint, view);
					double rotatespeed = 5;
					if (drawArea.DocInter.EnableViewCube) {
						MouseX1 = e.X;
						MouseY1 = drawArea.DocInter.viewCube.screenHeight - e.Y;
		
						// The view-cube branch takes its previous position from LastP, not
						// LastTrackBallPoint, and maps both positions through the cube's screen
						// height and trackball.
						int LastMouseX = (int)LastP.x;
						int LastMouseY = (int)(drawArea.DocInter.viewCube.screenHeight - LastP.y);

						norvoTia.sdGeometry.Point2D PointObj1 = drawArea.DocInter.viewCube.MapToViewPoint(MouseX1, MouseY1);
						norvoTia.sdGeometry.Point2D PointOb2 = drawArea.DocInter.viewCube.MapToViewPoint(LastMouseX, LastMouseY);

						norvoTia.sdGeometry.Point3D NewPos = drawArea.DocInter.viewCube.trackBallMapping(PointObj1);
						norvoTia.sdGeometry.Point3D OldPos = drawArea.DocInter.viewCube.trackBallMapping(PointOb2);

						rotatespeed = 50;
						vector = NewPos - OldPos;
						
						// Angle is the chord length between the two trackball points times the
						// speed. For example, a chord of 0.01 gives 0.5 at speed 50 and 0.05 at
						// speed 5. Angles of 0.0001 or less are skipped.
						double angle = vector.Length() * rotatespeed;
						if (angle > 0.0001)
						{
							norvoTia.sdGeometry.Point3D axis = new norvoTia.sdGeometry.Point3D(0, 0, 0);
							// The rotation axis is perpendicular to both trackball points. It is
							// stored on the view together with the drag vector before
							// ApplyAutoSpin uses them.
							axis.crossProd(OldPos, NewPos);
							view.dirAutoSpin = vector;
							view.RotAxisAutoSpin = axis;
							ApplyAutoSpin(view, angle);
						}
					}
						else
					{
						vector = trackBallPoint - LastTrackBallPoint;
							double angle = vector.Length() * rotatespeed;
							if (angle > 0.0001)
							{
								norvoTia.sdGeometry.Point3D axis = new norvoTia.sdGeometry.Point3D(0, 0, 0);
								axis.crossProd(LastTrackBallPoint, trackBallPoint);
								view.dirAutoSpin = vector;
								view.RotAxisAutoSpin = axis;
								ApplyAutoSpin(view, angle);
							}
							// Advances even when the angle was below the threshold, so very small
							// moves are dropped rather than added up.
							LastTrackBallPoint = trackBallPoint;
						}
									
					break;
					
				case norvoTia.External.Rendering.ViewNavigation.PAN:
					double dx = e.X - lastMousePosition.X;
					double dy = e.Y - lastMousePosition.Y;
					int[] viewportSize = new int[4];
					// Unlike PanTransform, the size comes from the active view's Viewport array.
					// Here x1 holds the height (index 3) and y1 the width (index 2).
					viewportSize = drawArea.ActiveView.Viewport;
					double x1 = viewportSize[3];
					double y1 = viewportSize[2];
					if (view.Projection == norvoTia.External.Rendering.ProjType.Orthographic) {
						ApplyPanToMatrix(v, dx, dy, y1, x1);	
						
					}
					else if(view.Projection == norvoTia.External.Rendering.ProjType.Perspective)
					{
					
						// Scales the pan so the point under the cursor tracks the mouse. The eye
						// distance at depthReference.x uses the same formula as
						// GetDistanceFromScreen.
						if (usePerspectiveZoom) {
							float k = (float)depthReference.x;
							float z_n = 2.0f * k - 1;
							float z_e = (float)(2.0f * view.zNear * view.zFar / (view.zFar + view.zNear - z_n * (view.zFar - view.zNear)));
							view.SetPerspective();							
						
							// Full frustum width and height at the near plane, taken from m_rcFull
							// after SetPerspective.
							double m_LtRt = Math.Abs(view.m_rcFull.left) + Math.Abs(view.m_rcFull.right);
						
							double m_TpBm = Math.Abs(view.m_rcFull.top) + Math.Abs(view.m_rcFull.bottom);

							// By similar triangles, the near-plane size times z_e/zNear is the
							// visible size at the picked depth.
							double rLtRt = z_e * (m_LtRt / view.zNear);
							
							double rTpBm = z_e * (m_TpBm / view.zNear);

							// Dividing by viewport pixels gives world units per pixel. For
							// example, left -0.5, right 0.5, zNear 1 and z_e 20 give rLtRt 20.
							// With width 800, a 40-pixel drag gives dx 1.0.
							dx = dx * rLtRt / y1;
							dy = dy * rTpBm / x1;

							double[,] objectMatrix = new double[4, 4];
							norvoTia.sdGeometry.sdMatrix.PastOpenGL16to4x4Matrix(view.Object16form, objectMatrix);
							norvoTia.sdGeometry.sdMatrix translation = new norvoTia.sdGeometry.sdMatrix();
							translation.SetIdentity();
							translation.Translate(dx, -dy, 0);
							translation.matrix4x4PreMultiply(translation.mat, objectMatrix);
							norvoTia.sdGeometry.sdMatrix.Past4x4to16MatrixOpenGL(objectMatrix, view.Object16form);
						}
						else
						{
						
							//使用方法2
							dx = e.X - lastMousePosition.X;
							dy = e.Y - lastMousePosition.Y;
							// Deltas are negated and cast to int, so any fractional part is
							// dropped.
							view.Pan((int)(-dx), (int)(-dy));
						}
					}
					break;
				case norvoTia.External.Rendering.ViewNavigation.WALK:
					// Left drag: a mainly horizontal move turns the camera, and a vertical move
					// steps it by kSpeed. A move down gives +kSpeed. A move up, or no move at all
					// (both deltas zero fall into this branch), gives -kSpeed.
					if (e.Button == norvoTia.External.Rendering.ButtonEnum.Left)
					{
						norvoTia.sdGeometry.Point3D current = new norvoTia.sdGeometry.Point3D(e.X, e.Y, 0);
						norvoTia.sdGeometry.Point3D previous = new norvoTia.sdGeometry.Point3D(lastMousePosition.X, lastMousePosition.Y, 0);
						norvoTia.sdGeometry.Point3D delta = current - previous;
						if (Math.Abs(delta.x) > Math.Abs(delta.y))
						{
							drawArea.camera.UpdateDirection(current, previous);
						}
						else
						{
							if (delta.y > 0)
							{
								drawArea.camera.MoveCamera(drawArea.camera.kSpeed);
							}
							else
							{
								drawArea.camera.MoveCamera(-drawArea.camera.kSpeed);
							}
						}
					}
					else if (e.Button == norvoTia.External.Rendering.ButtonEnum.Middle)
					{
						norvoTia.sdGeometry.Point3D current = new norvoTia.sdGeometry.Point3D(e.X, e.Y, 0);
						norvoTia.sdGeometry.Point3D previous = new norvoTia.sdGeometry.Point3D(lastMousePosition.X, lastMousePosition.Y, 0);
						norvoTia.sdGeometry.Point3D delta = current - previous;
						if (Math.Abs(delta.x) > Math.Abs(delta.y))
						{
							if (delta.x < 0)
							{
								drawArea.camera.StrafeCamera((float)drawArea.camera.kSpeed);
							}
							else
							{
								drawArea.camera.StrafeCamera((float)-drawArea.camera.kSpeed);
							}
						}
						else
						{
							if (delta.y > 0)
							{
								drawArea.camera.MoveCameraVert(drawArea.camera.kSpeed);
							}
							else
							{
								drawArea.camera.MoveCameraVert(-drawArea.camera.kSpeed);
							}
						}
					}
					// Only walk mode asks the draw area to refresh here; other buttons still reach
					// this call with no camera change.
					drawArea.Refresh();
					break;
			}
			lastMousePosition.X = e.X;
			lastMousePosition.Y = e.Y;
		}

		/// <summary>
		/// Virtual trackball. Each coordinate is scaled to [-1,1] against the viewport size. For
		/// example, width 800 and X 600 give (1200-800)/800 = 0.5.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		internal norvoTia.sdGeometry.Point3D ProjectToTrackBall(norvoTia.sdGeometry.Point2D point, norvoTia.View.sdViewport view)
		{
			norvoTia.sdGeometry.Point3D result = new norvoTia.sdGeometry.Point3D(0, 0, 0);
			double length;
			int[] viewport = view.Viewport;
			result.x = (2.0 * point.X - viewport[2]) / viewport[2];
			result.y = (2.0 * point.Y - viewport[3]) / viewport[3];
			result.z = 0.0;
			length = result.Length();
			// The planar length is capped at 1, so points outside the circle are placed on the
			// rim.
			length = (length < 1.0) ? length : 1.0;
			// The 1.001 keeps z above zero even at the rim (about 0.0316) so the square root never
			// gets a negative or zero argument. Normalize then puts the point on the unit sphere.
			result.z = Math.Sqrt(1.001 - length * length);
			result.Normalize();
			return result;
		}
		#endregion

		#region rendering plotting

		/// <summary>
		/// GL_LINES takes vertices in pairs, so an odd trailing vertex draws nothing. Neither array
		/// is checked for null.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public void DrawLinesPrint(norvoTia.sdGeometry.Point3D[] point, norvoTia.sdGeometry.Point3D[] pts)
		{
			Gl.glBegin(Gl.GL_LINES);
			for (int i = 0; i < point.Length; i++)
			{
				Gl.glVertex3d(point[i].x, point[i].y, point[i].z);
			}
			Gl.glEnd();
			Gl.glBegin(Gl.GL_POINTS);
			for (int i = 0; i < pts.Length; i++)
			{
				Gl.glVertex3d(pts[i].x, pts[i].y, pts[i].z);
			}
			Gl.glEnd();
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public void DrawLines(norvoTia.sdGeometry.Point3DList point)
		{
			Gl.glBegin(Gl.GL_LINES);
			for (int i = 0; i < point.Count; i++)
			{
				// Reads the list's backing array directly up to Count, so slots beyond Count are
				// not drawn.
				Gl.glVertex3d(point._array[i].x, point._array[i].y, point._array[i].z);
			}
			Gl.glEnd();
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public void DrawLines(norvoTia.sdGeometry.Point3D[] point)
		{
			Gl.glBegin(Gl.GL_LINES);
			for (int i = 0; i < point.Length; i++)
			{
				Gl.glVertex3d(point[i].x, point[i].y, point[i].z);
			}
			Gl.glEnd();
		}

		/// <summary>
		/// r holds packed x,y,z triples and j is the vertex count. Each glVertex3dv receives the
		/// address of the triple's first element, so r needs at least 3*j entries.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		internal void DrawPackedVertices(double[] r, int j)
		{
			Gl.glBegin(Gl.GL_LINES);
			for (int i = 0; i < j; i++)
			{
				Gl.glVertex3dv(ref r[i * 3]);
			}
			Gl.glEnd();

		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public void DrawLines(norvoTia.sdGeometry.Point3DList point, norvoTia.sdGeometry.Point3DList pts)
		{
			{
				// The pin keeps the array in place while OpenGL reads it. Client-array data is
				// read during glDrawArrays, which is why the handle can be freed right after.
				GCHandle gc = GCHandle.Alloc(point._array, GCHandleType.Pinned);

				Gl.glEnableClientState(Gl.GL_VERTEX_ARRAY);
				// A stride of 0 with three doubles means each element must be laid out as exactly
				// three consecutive doubles.
				Gl.glVertexPointer(3, Gl.GL_DOUBLE, 0, gc.AddrOfPinnedObject());
				Gl.glDrawArrays(Gl.GL_LINES, 0, point.Count);
				// The vertex-array state is turned off again so later glBegin-based drawing is not
				// affected.
				Gl.glDisableClientState(Gl.GL_VERTEX_ARRAY);
				gc.Free();
				
			}
			{
				GCHandle gc = GCHandle.Alloc(pts._array, GCHandleType.Pinned);

				Gl.glEnableClientState(Gl.GL_VERTEX_ARRAY);
				Gl.glVertexPointer(3, Gl.GL_DOUBLE, 0, gc.AddrOfPinnedObject());
				Gl.glDrawArrays(Gl.GL_POINTS, 0, pts.Count);
				Gl.glDisableClientState(Gl.GL_VERTEX_ARRAY);
				gc.Free();
				
			}
		}
		
		/// <summary>
		/// Flat 2D arrays with two floats (x, y) per vertex. The vertex count is Length/2, so a
		/// 7-float array draws 3 vertices. Empty arrays are skipped.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public void DrawLines(float[] point, float[] pts)
		{
			if (point.Length > 0)
			{
				GCHandle gc = GCHandle.Alloc(point, GCHandleType.Pinned);
				Gl.glEnableClientState(Gl.GL_VERTEX_ARRAY);
				Gl.glVertexPointer(2, Gl.GL_FLOAT, 0, gc.AddrOfPinnedObject());
				Gl.glDrawArrays(Gl.GL_LINES, 0, point.Length / 2);
				Gl.glDisableClientState(Gl.GL_VERTEX_ARRAY);
				gc.Free();
			}
			if (pts.Length > 0)
			{
				GCHandle gc = GCHandle.Alloc(pts, GCHandleType.Pinned);
				Gl.glEnableClientState(Gl.GL_VERTEX_ARRAY);
				Gl.glVertexPointer(2, Gl.GL_FLOAT, 0, gc.AddrOfPinnedObject());
				Gl.glDrawArrays(Gl.GL_POINTS, 0, pts.Length / 2);
				Gl.glDisableClientState(Gl.GL_VERTEX_ARRAY);
				gc.Free();
			}
		}
		
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public void DrawLines(norvoTia.sdGeometry.Point3D[] point, norvoTia.sdGeometry.Point3D[] pts)
		{
			// Either array may be null, and that part is skipped.
			if (point != null)
			{
				Gl.glBegin(Gl.GL_LINES);
				for (int i = 0; i < point.Length; i++)
				{
					Gl.glVertex3d(point[i].x, point[i].y, point[i].z);
				}
				Gl.glEnd();
			}
			if (pts != null)
			{
				Gl.glBegin(Gl.GL_POINTS);
				for (int i = 0; i < pts.Length; i++)
				{
					Gl.glVertex3d(pts[i].x, pts[i].y, pts[i].z);
				}
				Gl.glEnd();
			}
		}
		
		/// <summary>
		/// Draws each segment with a repeating dash pattern. Positive entries are drawn dashes and
		/// the others are gaps of their absolute length. The pattern restarts at the start of every
		/// segment.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		internal void DrawDashedLines(double[] DashedMode, norvoTia.sdGeometry.Point3DList ptList, bool closed)
		{
			int i;
			
			System.Collections.ArrayList linelist = new System.Collections.ArrayList();
			for (i = 0; i < ptList.Count - 1; i++)
			{
				norvoTia.sdGeometry.Line3D lin_Seg = new norvoTia.sdGeometry.Line3D(ptList[i], ptList[i+1]);
				linelist.Add(lin_Seg);
			}
			if (closed)
			{
				// After the loop, i is Count-1, so the closing segment runs from the last point
				// back to the first.
				norvoTia.sdGeometry.Line3D lin_Seg = new norvoTia.sdGeometry.Line3D(ptList[i], ptList[0]);
				linelist.Add(lin_Seg);
			}
			for (i = 0; i < linelist.Count; i++)
			{
				norvoTia.sdGeometry.Line3D line = linelist[i] as norvoTia.sdGeometry.Line3D;	
				double curPos = 0;
				double nextPos = 0;
				// Positions are passed to GetPoint as fractions of the segment length. For
				// example, length 10 with pattern {3,-2} draws 0-3 and 5-8, then the gap reaches
				// 10 and stops. A zero-length segment draws nothing.
				while (nextPos<line.Length)
				{
					for (int j = 0; j < DashedMode.Length; j++)
					{
						nextPos += Math.Abs(DashedMode[j]);
						if (DashedMode[j] > 0)//画实线
						{
							if (nextPos > line.Length)
							{
								// A dash that would run past the end is clipped to the end of the
								// segment.
								nextPos = line.Length;
							}
							norvoTia.sdGeometry.Point3D startPoint = line.GetPoint(curPos / line.Length);
							norvoTia.sdGeometry.Point3D endPoint = line.GetPoint(nextPos / line.Length);
							Gl.glBegin(Gl.GL_LINES);
							Gl.glVertex3d(startPoint.x, startPoint.y, startPoint.z);
							Gl.glVertex3d(endPoint.x, endPoint.y, endPoint.z);
							Gl.glEnd();

							if (nextPos >= line.Length)
							{
								break;
							}
						}
						curPos = nextPos;//画虚线
						if (curPos >= line.Length)
						{
							break;
						}
					}					
				}
			}
		}
		
		/// <summary>
		/// Vertex-array version of DrawLines for one list. Only the first Count elements of the
		/// backing array are drawn.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		internal void DrawLinesVertexArray(norvoTia.sdGeometry.Point3DList point)
		{
			GCHandle gc = GCHandle.Alloc(point._array, GCHandleType.Pinned);
			Gl.glEnableClientState(Gl.GL_VERTEX_ARRAY);
			Gl.glVertexPointer(3, Gl.GL_DOUBLE, 0, gc.AddrOfPinnedObject());
			Gl.glDrawArrays(Gl.GL_LINES, 0, point.Count);
			Gl.glDisableClientState(Gl.GL_VERTEX_ARRAY);
			gc.Free();
		}

		/// <summary>
		/// A closed path is drawn as a loop that joins the last vertex to the first; an open path
		/// is drawn as a strip.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		internal void DrawVertexPath(norvoTia.SymbolTable.Collections.VertexL A, bool closed)
		{
			if (closed)
			{
				Gl.glBegin(Gl.GL_LINE_LOOP);
			}
			else
			{
				Gl.glBegin(Gl.GL_LINE_STRIP);
			}
			
			
			for (int i = 0; i < A.Count; i++)
			{
				Gl.glVertex3d(A[i].X, A[i].Y, A[i].Z);
			}
			Gl.glEnd();
		}
		
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public void DrawLine(norvoTia.sdGeometry.Point3D[] point, bool closed)
		{
			// ImmediateMode chooses between per-vertex glVertex calls and one pinned vertex-array
			// draw of the same points.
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
			
			
			for (int i = 0; i < point.Length; i++)
			{
				Gl.glVertex3d(point[i].x, point[i].y, point[i].z);
			}
			Gl.glEnd();
			}
			else
			{
				GCHandle gc = GCHandle.Alloc(point, GCHandleType.Pinned);
				Gl.glEnableClientState(Gl.GL_VERTEX_ARRAY);
				Gl.glVertexPointer(3, Gl.GL_DOUBLE, 0, gc.AddrOfPinnedObject());
				if (closed)
				{
					Gl.glDrawArrays(Gl.GL_LINE_LOOP, 0, point.Length);
				}
				else
				{
					Gl.glDrawArrays(Gl.GL_LINE_STRIP, 0, point.Length);
				}
				Gl.glDisableClientState(Gl.GL_VERTEX_ARRAY);
				gc.Free();
			}
		}


		/// <summary>
		/// The caller owns the pinned handle and must free it after this returns. Vertices come
		/// only from gc's pinned address; ptList is not read. count may be smaller than the array.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		internal void DrawPinnedArray(GCHandle gc,norvoTia.sdGeometry.Point3D[] ptList, int count,bool closed)
		{
			Gl.glEnableClientState(Gl.GL_VERTEX_ARRAY);
			Gl.glVertexPointer(3, Gl.GL_DOUBLE, 0, gc.AddrOfPinnedObject());
			if (closed)
			{
				Gl.glDrawArrays(Gl.GL_LINE_LOOP, 0, count);
			}
			else
			{
				Gl.glDrawArrays(Gl.GL_LINE_STRIP, 0, count);
			}
			Gl.glDisableClientState(Gl.GL_VERTEX_ARRAY);
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public void DrawSphere(double radius, norvoTia.sdGeometry.Point3D center, bool IsWire)
		{
			// Wire mode draws polygon edges only. The mode is reset to fill at the end so it does
			// not affect later drawing.
			if (IsWire)
			{
				Gl.glPolygonMode(Gl.GL_FRONT_AND_BACK, Gl.GL_LINE);
			}
			else
			{
				Gl.glPolygonMode(Gl.GL_FRONT_AND_BACK, Gl.GL_FILL);
			}
			Glu.GLUquadric quadric = Glu.gluNewQuadric();
			// Push and pop keep the translation to the centre from changing the caller's matrix.
			// The quadric is created and deleted on each call, with 10 slices and 10 stacks.
			Gl.glPushMatrix();
			Gl.glTranslated(center.x, center.y, center.z);
			Glu.gluSphere(quadric, radius, 10, 10);
			Gl.glPopMatrix();
			Glu.gluDeleteQuadric(quadric);
			Gl.glPolygonMode(Gl.GL_FRONT_AND_BACK, Gl.GL_FILL);
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		internal void DrawLineStrip(norvoTia.sdGeometry.Point3DList ptList)
		{
			// An open polyline: N points give N-1 segments.
			Gl.glBegin(Gl.GL_LINE_STRIP);
			{
				for (int i = 0; i < ptList.Count; i++)
				{
					Gl.glVertex3d(ptList[i].x, ptList[i].y, ptList[i].z);
				}
			}
			Gl.glEnd();
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		internal void DrawVertexLineLoop(norvoTia.SymbolTable.Collections.VertexL A)
		{
			Gl.glBegin(Gl.GL_LINE_LOOP);
			{
				for (int i = 0; i < A.Count; i++)
				{
					norvoTia.sdGeometry.Point3D vertex = A[i].Pt;
					Gl.glVertex3d(vertex.x, vertex.y,vertex.z);
				}
			}
			Gl.glEnd();
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public void DrawLineLoop(norvoTia.sdGeometry.Point3D[] vertList)
		{
			Gl.glBegin(Gl.GL_LINE_LOOP);
			{
				for (int i = 0; i < vertList.Length; i++)
				{
					norvoTia.sdGeometry.Point3D vertex = vertList[i];
					Gl.glVertex3d(vertex.x, vertex.y, vertex.z);
				}
			}
			Gl.glEnd();
		}
		
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public void DrawLineLoop(norvoTia.sdGeometry.Point3DList vertList)
		{
			Gl.glBegin(Gl.GL_LINE_LOOP);
			{
				for (int i = 0; i < vertList.Count; i++)
				{
					norvoTia.sdGeometry.Point3D vertex = vertList[i];
					Gl.glVertex3d(vertex.x, vertex.y, vertex.z);
				}
			}
			Gl.glEnd();
		}
		
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public void DrawLineLoop(norvoTia.sdGeometry.Point3DList vertList, float[] color)
		{
			// Lighting is turned off so glColor sets the line colour directly. It is turned back
			// on afterwards, whatever its state was before. color needs four entries.
			Gl.glDisable(Gl.GL_LIGHTING);
			Gl.glColor4d(color[0], color[1], color[2], color[3]);
			Gl.glBegin(Gl.GL_LINE_LOOP);
			{
				for (int i = 0; i < vertList.Count; i++)
				{
					norvoTia.sdGeometry.Point3D vertex = vertList[i];
					Gl.glVertex3d(vertex.x, vertex.y, vertex.z);
				}
			}
			Gl.glEnd();
			Gl.glEnable(Gl.GL_LIGHTING);
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		internal void DrawColoredVertexLineLoop(norvoTia.SymbolTable.Collections.VertexL A, float[] color)
		{
			// Same colour and lighting handling as DrawLineLoop with a colour, but vertices come
			// from each element's Pt.
			Gl.glDisable(Gl.GL_LIGHTING);
			
			Gl.glColor4d(color[0], color[1], color[2], color[3]);
			
			Gl.glBegin(Gl.GL_LINE_LOOP);
			{
				for (int i = 0; i < A.Count; i++)
				{
					norvoTia.sdGeometry.Point3D vertex = A[i].Pt;
					Gl.glVertex3d(vertex.x, vertex.y, vertex.z);
				}
			}
			Gl.glEnd();
			Gl.glEnable(Gl.GL_LIGHTING);
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public void DrawTriangles(norvoTia.sdGeometry.Point3D[] vertList, float[] color)
		{
			// SHADED uses one normal, from sdMath.Normal over the whole array, for every triangle
			// drawn.
			if (CurrentDisplayMode == norvoTia.Constants.DisplayType.SHADED)
			{
				norvoTia.sdGeometry.Point3D NormalDir = norvoTia.sdGeometry.sdMath.Normal(vertList);
				// With alpha below 1, depth writes are turned off and blending uses source colour
				// and source alpha as factors, while lighting is left as it was. Depth writes and
				// blending are restored after glEnd, and depth testing is turned on.
				if (color[3] < 1.0f)
				{
					Gl.glDepthMask(Gl.GL_FALSE);
					Gl.glBlendFunc(Gl.GL_SRC_COLOR, Gl.GL_SRC_ALPHA);
					Gl.glEnable(Gl.GL_BLEND);
					Gl.glColor4fv(color);
					Gl.glNormal3d(NormalDir.x, NormalDir.y, NormalDir.z);
				}
				else
				{
					Gl.glEnable(Gl.GL_LIGHTING);
					Gl.glColor4fv(color);
					Gl.glNormal3d(NormalDir.x, NormalDir.y, NormalDir.z);
				}
				Gl.glBegin(Gl.GL_TRIANGLES);
				for (int i = 0; i < vertList.Length; i++)
				{
					norvoTia.sdGeometry.Point3D vertex = vertList[i];
					Gl.glVertex3d(vertex.x, vertex.y, vertex.z);
				}
				Gl.glEnd();
				Gl.glDepthMask(Gl.GL_TRUE);
				Gl.glDisable(Gl.GL_BLEND);
				Gl.glEnable(Gl.GL_DEPTH_TEST);
			}
			else if (CurrentDisplayMode == norvoTia.Constants.DisplayType.WIRE)
			{
				// In WIRE mode the whole array is outlined as one loop. For example, six vertices
				// give a single hexagon path, not two triangle outlines.
				Gl.glDisable(Gl.GL_LIGHTING);
				Gl.glColor4d(color[0], color[1], color[2], color[3]);
				Gl.glBegin(Gl.GL_LINE_LOOP);
				for (int i = 0; i < vertList.Length; i++)
				{
					Gl.glVertex3d(vertList[i].x, vertList[i].y, vertList[i].z);
				}
				Gl.glEnd();
				Gl.glEnable(Gl.GL_LIGHTING);
			}
			else
			{
				// Other display modes draw filled triangles with the current colour, and color is
				// not used.
				Gl.glBegin(Gl.GL_TRIANGLES);
				for (int i = 0; i < vertList.Length; i++)
				{
					norvoTia.sdGeometry.Point3D vertex = vertList[i];
					Gl.glVertex3d(vertex.x, vertex.y, vertex.z);
				}
				Gl.glEnd();
			}
		}
		
		
		/// <summary>
		/// Draws the outline of the vertex list as a line loop using only the RGB entries of color.
		/// Lighting is left turned off on return.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public void DrawTriangle(norvoTia.sdGeometry.Point3DList vertList, float[] color)
		{
			Gl.glDisable(Gl.GL_LIGHTING);
			Gl.glColor3f(color[0], color[1], color[2]);
			Gl.glBegin(Gl.GL_LINE_LOOP);
			
			for (int i = 0; i < vertList.Count; i++)
			{
				norvoTia.sdGeometry.Point3D vertex = vertList[i];
				Gl.glVertex3d(vertex.x, vertex.y, vertex.z);
			}
			
			Gl.glEnd();
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		internal void ReserveVertexColors(norvoTia.SymbolTable.Collections.VertexL A, float[] color)
		{
		}


		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		internal void ReservePointColors(norvoTia.sdGeometry.Point3D[] A, float[] color)
		{
		}
		#endregion
	}

}
