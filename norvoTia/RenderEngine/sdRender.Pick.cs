/*
 * Handles picking and screen-to-world conversion for the renderer, plus thin wrappers over GL
 * matrix and display-list calls. The two pick passes run only while isPicking is set. Each clears
 * the back buffer to black, turns off texturing, fog, lighting and dithering, and restarts the
 * shared colour-ID counter at (1,0,0). Each then clears ColorSelectionList before registering pick
 * items, and clears isPicking. ConfigureProjection builds the matrices for orthographic,
 * camera-driven perspective or trackball perspective views, and CopyCurrentMatrix snapshots them
 * into both shared cached fields and the viewport. The GetWorldPoint family unprojects window
 * points through those snapshots or the live GL state, flipping y against TopOffset, while
 * GetOGLPos searches the depth buffer for the nearest drawn depth and unprojects it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;

using OpenGl;
using norvoTia.Main;
using norvoTia.Objects;
using norvoTia.View;
using norvoTia.sdGeometry;
using norvoTia.Frustum;
using norvoTia.External;
using norvoTia.External.Rendering;
using norvoTia.Professional.Misc;
namespace norvoTia.RenderEngine
{
	public partial class sdRender
	{
		//////////////////////////////////////////////////////////////////////////////
		//////////////////////////////////////////////////////////////////////////////
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal void RenderColorPickPass()
		{
			// Runs only when a pick was requested; the flag is cleared at the end, so each request
			// produces one pass.
			if (isPicking == false)
			{
				return;
			}

			int w = drawArea.Width;
			int h = drawArea.Height;

			float f_col = 0;
			Gl.glDrawBuffer(OpenGl.Gl.GL_BACK);
			// Black is cleared in so that uncovered pixels read as (0,0,0), distinct from the
			// first ID colour (1,0,0) set below.
			Gl.glClearColor(f_col, f_col, f_col, 1f);
			glClear();
			Gl.glDrawBuffer(OpenGl.Gl.GL_BACK);
			// Texturing, fog, lighting and dithering would each alter the flat ID colours written
			// per item, so all four are off for this pass.
			Gl.glDisable(OpenGl.GlTarget.GL_TEXTURE_2D);
			Gl.glDisable(OpenGl.GlTarget.GL_FOG);
			Gl.glDisable(OpenGl.GlTarget.GL_LIGHTING);
			Gl.glDisable(OpenGl.GlTarget.GL_DITHER);
			// Restarts the shared ID counter in sdSelectBase, so IDs are handed out afresh on
			// every pass.
			sdSelectBase.gcolorID[0] = 1;
			sdSelectBase.gcolorID[1] = 0;
			sdSelectBase.gcolorID[2] = 0;

			Gl.glMatrixMode(OpenGl.GlTarget.GL_PROJECTION);
			Gl.glLoadIdentity();
			drawArea.DocInter.ActiveViewMultiplyMatrix(true);

			//$화면에 보이는 외곽선들을 Pick리스트에 등록
			int i;
			// Line items created by the previous pass are disposed before the list is cleared; any
			// other entries are only removed from the list, not disposed.
			for (i = 0; i < drawArea.DocInter.ColorSelectionList.Count; i++)
			{
				sdSelectBase a = drawArea.DocInter.ColorSelectionList[i];
				if (a is sdSelectLine)
				{
					a.Dispose(true);
					a = null;
				}
			}
			drawArea.DocInter.ColorSelectionList.Clear();

			for (i = 0; i < drawArea.Entities.Count; i++)
			{
				// Frozen entities, sdPolyhatch entities and entities whose DispStatus is fail are
				// left out of the pick list.
				if (drawArea.Entities[i].Frozen == false && (drawArea.Entities[i] is sdPolyhatch) == false)
				{
					sdSelectBase a = drawArea.Entities[i];
					if (a.InteractionAttributes.DispStatus != DisplayStatus.fail)
					{
						if (a is sdInsert)
						{
							//$ 형상을 분해해서 pick리스트에 등록
							drawArea.DocInter.PickExtraMan(a as sdInsert, drawArea.DocInter.ColorSelectionList);
						}
						else if (a is sdPolyline)
						{
							//$ 형계의 Pick단위를 선들로 바꾼다.
							sdPolyline lineTarget = a as sdPolyline;
							int countLo = lineTarget.VertexList.Count;
							// An open polyline with n vertices yields n−1 segments and a closed
							// one yields n: with 4 vertices, open gives 0-1, 1-2, 2-3 and closed
							// adds 3-0. An open polyline with 0 or 1 vertex yields none, and a
							// closed one with a single vertex yields one segment from vertex 0 to
							// itself.
							int segmentCount = lineTarget.Closed ? countLo : countLo - 1;
							for (int j = 0; j < segmentCount; j++)
							{
								// Only a closed polyline gets the segment that the modulo joins
								// from the last vertex back to the first.
								sdSelectLine aLine = new sdSelectLine(lineTarget.VertexList[j], lineTarget.VertexList[(j + 1) % countLo]);
								drawArea.DocInter.PickExtra(aLine);
							}
						}
						else
						{
							drawArea.DocInter.PickExtra(a);
						}
					}
				}
			}
			// Balances the push requested by passing true to ActiveViewMultiplyMatrix above.
			Gl.glPopMatrix();
			isPicking = false;

			//$드로잉버퍼를 기본상태로 되돌림
			CopyViewToTexture(drawArea, DepthTexture[0]);

			// Assigning BackGroundColor to itself runs its setter again, after the clear colour
			// was set to black for this pass.
			drawArea.DocInter.BackGroundColor = drawArea.DocInter.BackGroundColor;
		}

		//////////////////////////////////////////////////////////////////////////////
		//////////////////////////////////////////////////////////////////////////////
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal void RenderFrustumPickPass()
		{
			// Same setup as the colour pass, but the list is cleared without disposing any
			// entries, and registration is left to DrawPickExtra with the frustum held in frus.
			if (isPicking == false)
			{
				return;
			}

			int w = drawArea.Width;
			int h = drawArea.Height;

			float f_col = 0;
			Gl.glDrawBuffer(OpenGl.Gl.GL_BACK);
			Gl.glClearColor(f_col, f_col, f_col, 1f);
			glClear();
			Gl.glDrawBuffer(OpenGl.Gl.GL_BACK);
			Gl.glDisable(OpenGl.GlTarget.GL_TEXTURE_2D);
			Gl.glDisable(OpenGl.GlTarget.GL_FOG);
			Gl.glDisable(OpenGl.GlTarget.GL_LIGHTING);
			Gl.glDisable(OpenGl.GlTarget.GL_DITHER);
			sdSelectBase.gcolorID[0] = 1;
			sdSelectBase.gcolorID[1] = 0;
			sdSelectBase.gcolorID[2] = 0;

			Gl.glMatrixMode(OpenGl.GlTarget.GL_PROJECTION);
			Gl.glLoadIdentity();
			drawArea.DocInter.ActiveViewMultiplyMatrix(true);

			drawArea.DocInter.ColorSelectionList.Clear();


			drawArea.DocInter.DrawPickExtra(frus);

			Gl.glPopMatrix();
			isPicking = false;

			//$드로잉버퍼를 기본상태로 되돌림
			CopyViewToTexture(drawArea, DepthTexture[0]);

			drawArea.DocInter.BackGroundColor = drawArea.DocInter.BackGroundColor;
		}

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public ISelect SelectTopObject(Point2D point, double regionSize, List<ISelect> selects)
		{
			// regionSize is truncated to whole pixels, so 4.9 becomes 4.
			return colorPickingDynamic(point, (int)regionSize, selects);
		}

		//////////////////////////////////////////////////////////////////////////////////
		//$ ProjectionMatrix * PoseMatrix 에서 ProjectionMatrix * PoseMatrix * UserDefinedMatrix로 변화되는 함수
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ActiveViewMultiplyMatrix(bool pushMatrix)
		{
			drawArea.DocInter.ActiveViewMultiplyMatrix(pushMatrix);
		}

		//$ 뷰포트 ProjectionMatrix & Model-View 업데이트
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal void ApplyViewPortMatrix(IViewPort a, bool projection)
		{
			// a must be an sdViewport, since the cast gives null otherwise and ConfigureProjection
			// reads its members; the matrices left current are then cached by CopyCurrentMatrix.
			ConfigureProjection(a as sdViewport, projection, a.Width, a.Height);
			CopyCurrentMatrix(a);
		}

		//$ 뷰포트 ProjectionMatrix & Model-View 업데이트
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal void ConfigureProjection(sdViewport a, bool b, int c, int d)
		{
			// The projection calls in both branches act on whichever matrix mode is current at
			// entry, so projection must be current when this is called. Here c and d are the width
			// and height, and b makes it push the model-view matrix, which then needs a matching
			// pop.
			if (a.Projection == ProjType.Orthographic)
			{
				orthographic(c, d);

				Gl.glMatrixMode(OpenGl.GlTarget.GL_MODELVIEW);
				if (b)
				{
					Gl.glPushMatrix();
				}
				Gl.glLoadIdentity();

				// glMultMatrixd reads 16 column-major values from Object16form onto the identity
				// just loaded.
				Gl.glMultMatrixd(a.Object16form);

				//$앞이 스핀 상태일때
				if (a.Fly && a.Spin)
				{
					UpdateAutoSpin(a);
				}
			}
			else if (a.Projection == ProjType.Perspective)
			{
				int x, y, w, h;

				// Unlike the orthographic branch, the perspective size is inset on each side and
				// the aspect ratio comes from it: c=800, d=600 and an inset of 2 give 796/596 ≈
				// 1.336.
				x = a.X + viewportInset;
				y = a.Y + viewportInset;
				w = c - viewportInset - viewportInset;
				h = d - viewportInset - viewportInset;

				double ratio = (w / (double)h);


				//$일반 원근 카메라 뷰
				if (drawArea.camera.On)
				{
					//$카메라 드래그를 이용한 공간 이동
					if (drawArea.camera.GameMode)
					{
						// In game mode the camera is updated with the screen-space centre of the
						// inset viewport, found by converting its two corners with PointToScreen
						// and averaging them.
						Point2D pt = new Point2D(x, y);
						Point2D winPt = drawArea.DocInter.Parent.PointToScreen(pt);
						Point2D pt2 = new Point2D(x + w, y + h);
						Point2D winPt2 = drawArea.DocInter.Parent.PointToScreen(pt2);
						Point2D center = new Point2D((winPt2.X + winPt.X) / 2, (winPt2.Y + winPt.Y) / 2);

						drawArea.camera.Update((int)center.X, (int)center.Y);
					}

					double nearC = a.zNear - a.temDist;
					Point3D point = drawArea.camera.Position;
					nearC = point.Distance(a.offsetOfPerpective) - a.SizeAllObject;
					if (nearC < 0)
					{
						nearC = 1;
					}

					// Multiplies a perspective projection onto the current matrix using the view's
					// Fov, the inset aspect ratio, zNear and zFar.
					Glu.gluPerspective(a.Fov, ratio, a.zNear, a.zFar);

					Gl.glMatrixMode(OpenGl.GlTarget.GL_MODELVIEW);
					if (b)
					{
						Gl.glPushMatrix();
					}
					Gl.glLoadIdentity();

					//$카메라 줌
					double[] temp = new double[16] { drawArea.camera.ScreenZoom.x, 0, 0, 0,
						0, drawArea.camera.ScreenZoom.y, 0, 0,
						0, 0, 1, 0,
						0, 0, 0, 1 };

					// Multiplied before the look-at, this scales eye-space x and y by ScreenZoom,
					// stretching the image without moving the camera.
					Gl.glMultMatrixd(temp);


					//$ThirdPerson일때 위치좌표
					Point3D Position = drawArea.camera.ViewVector - drawArea.camera.Position;
					Position.Normalize();
					if (drawArea.camera.ThirdPersonPos != 0)
					{
						Position *= drawArea.camera.ThirdPersonPos;
					}

					Position = new Point3D(0, 0, 0);

					// Position is zero here, so the eye is camera.Position itself; ViewVector is
					// passed as the point looked at, not as a direction.
					Glu.gluLookAt(drawArea.camera.Position.x - Position.x, drawArea.camera.Position.y - Position.y, drawArea.camera.Position.z - Position.z,
						drawArea.camera.ViewVector.x, drawArea.camera.ViewVector.y, drawArea.camera.ViewVector.z,
						drawArea.camera.UpVector.x, drawArea.camera.UpVector.y, drawArea.camera.UpVector.z);
				}
				else
				{
					//$Trackball일때 Perspective
					if (drawArea.DocInter.SpecialPerpectivePan)
					{
						// This path leaves the matrix work to perspectView and returns without
						// setting the model-view here.
						a.perspectView.ConfigurePerspectiveMatrix(b);
						return;
					}
					else
					{
						//$Perspective 의 애니메이션이 있으면
						bool aAnim = false;
						if (aAnim)
						{
							a.CalNearFarClipPlane();
						}
						double[] matrix = a.SetPerspective();
						// During a zoom animation, the animation's perspective matrix replaces the
						// one SetPerspective returned, though SetPerspective is still called
						// either way.
						if (drawArea.AnimateOrient.AnimateOn && drawArea.AnimateOrient.GetCurrent() is AnimateZoom)
						{
							AnimateZoom az = drawArea.AnimateOrient.GetCurrent() as AnimateZoom;
							Gl.glMultMatrixd(az.perspectiveMatrix);

						}
						else
						{
							Gl.glMultMatrixd(matrix);
						}
						// A zFar of 0 gives a far plane of 100; the frustum is multiplied on top
						// of the matrix just applied.
						if (a.zFar == 0)
						{
							Gl.glFrustum(a.m_rcFull.left, a.m_rcFull.right, a.m_rcFull.top, a.m_rcFull.bottom, a.zNear, 100);
						}
						else
						{
							Gl.glFrustum(a.m_rcFull.left, a.m_rcFull.right, a.m_rcFull.top, a.m_rcFull.bottom, a.zNear, a.zFar);
						}
					}

					// Identity is loaded before the optional push here, so the pushed copy is the
					// identity, whereas the orthographic branch pushes first.
					Gl.glMatrixMode(OpenGl.GlTarget.GL_MODELVIEW);
					Gl.glLoadIdentity();
					if (b)
					{
						Gl.glPushMatrix();
					}

					Gl.glMultMatrixd(a.Object16form);

					//$뷰가 스핀 상태일때
					if (a.Fly && a.Spin)
					{
						UpdateAutoSpin(a);
					}
				}
			}
		}

		/////////////////////////////////////////////////////////////////////////////
		/////////////////////////////////////////////////////////////////////////////
		//$ resize 할때
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void GetProjectionMatrix(double[] projMatrix)
		{
			// The array must hold at least 16 doubles; GL writes the matrix in column-major order.
			Gl.glGetDoublev(OpenGl.GlTarget.GL_PROJECTION_MATRIX, projMatrix);
		}

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void GetModelViewMatrix(double[] modelMatrix)
		{
			Gl.glGetDoublev(OpenGl.GlTarget.GL_MODELVIEW_MATRIX, modelMatrix);
		}

		//////////////////////////////////////////////////////////
		//$display list
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public int glGenLists(int range)
		{
			// Returns the first of range consecutive list names, or 0 if GL cannot allocate them.
			int id = Gl.glGenLists(range);
			return id;
		}

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void glListBase(int baseId)
		{
			Gl.glListBase(baseId);
		}

		//$display list
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void glNewList(int id)
		{
			// With GL_COMPILE, the following commands are only recorded into list id and not
			// executed until the list is called.
			Gl.glNewList(id, Gl.GL_COMPILE);
		}

		//$display list
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void glEndList()
		{
			Gl.glEndList();
		}

		//$ 각 뷰에 대한 저장
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void CopyCurrentMatrix(IViewPort v)
		{
			// Reads the live matrices and viewport into the shared fields that
			// GetWorldPoint(Point3D) uses, then clones them into the view so later reads into
			// those fields leave the view's copies unchanged.
			sdViewport view = v as sdViewport;
			//$ selection 일때는 GL_RENDER 이 아닐때도 가져와도 상관이 없도록 함.
			Gl.glGetDoublev(OpenGl.GlTarget.GL_PROJECTION_MATRIX, projectionMatrix);
			Gl.glGetDoublev(OpenGl.GlTarget.GL_MODELVIEW_MATRIX, modelViewMatrix);
			Gl.glGetIntegerv(OpenGl.GlTarget.GL_VIEWPORT, cachedViewport);

			view.ProjMatrix = (double[])projectionMatrix.Clone();
			view.ModelMatrix = (double[])modelViewMatrix.Clone();
			view.Viewport = (int[])cachedViewport.Clone();

			view.GetCenter();

			view.CalCombineMatrix();
			view.CalCubeMapMatrix();
		}

		//$ 콤바인할때 모델뷰, proj
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal void RestoreMatrices(sdViewport a)
		{
			// Reverse of CopyCurrentMatrix: reloads the shared fields from a's copies, cloned so
			// the two sides do not share arrays.
			projectionMatrix = (double[])a.ProjMatrix.Clone();
			modelViewMatrix = (double[])a.ModelMatrix.Clone();
			cachedViewport = (int[])a.Viewport.Clone();
		}

		////////////////////////////////////////////////////////////////////////////
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal void SetPickMatrix(Rectangle a, sdViewport b)
		{
			// The pick region is centred on the rectangle: (100,200,10,10) gives centre (105,205),
			// and with TopOffset 600 gluPickMatrix gets y 395, because GL counts y from the
			// bottom.
			int centerX = a.X + a.Width / 2;
			int centerY = a.Y + a.Height / 2;
			Gl.glGetIntegerv(OpenGl.GlTarget.GL_VIEWPORT, b.Viewport);
			Gl.glMatrixMode(OpenGl.GlTarget.GL_PROJECTION);
			Gl.glLoadIdentity();
			Glu.gluPickMatrix(centerX, TopOffset - centerY, a.Width, a.Height, b.Viewport);
			orthographic(b.Width, b.Height);
			// zoomMatrix is multiplied in and the resulting projection is read back into it, so
			// each call builds on the value left by the previous one.
			Gl.glMultMatrixd(b.zoomMatrix);
			Gl.glGetDoublev(OpenGl.GlTarget.GL_PROJECTION_MATRIX, b.zoomMatrix);
		}

		//$Dims.z 로 Pick 매트릭스 거리에서 돌려주는 월드좌표값구하기
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public Point3D GetWorldPointEx(Point3D point, IViewPort view)
		{
			double wx, wy, wz;
			// point.z is window depth, 0 at the near plane and 1 at the far plane; the matrices
			// come from the view's stored copies, not the live GL state.
			double newY = TopOffset - point.y;
			Glu.gluUnProject(point.x, newY, point.z, view.ModelMatrix, view.ProjMatrix, view.Viewport, out wx, out wy, out wz);

			Point3D temp = new Point3D(0, 0, 0);
			temp.x = wx;
			temp.y = wy;
			temp.z = wz;

			return temp;
		}

		//$Dims.z 로 Pick 매트릭스 거리에서 돌려주는 월드좌표값구하기
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public Point3D GetWorldPoint(Point3D point)
		{
			double wx, wy, wz;
			double newY = TopOffset - point.y;
			// Uses the shared cached matrices, which hold whatever CopyCurrentMatrix or
			// RestoreMatrices last stored.
			Glu.gluUnProject(point.x, newY, point.z, modelViewMatrix, projectionMatrix, cachedViewport, out wx, out wy, out wz);

			Point3D temp = new Point3D(0, 0, 0);
			temp.x = wx;
			temp.y = wy;
			temp.z = wz;

			return temp;
		}
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public Point3D GetWorldPoint(Point3D point, IViewPort pView)
		{
			double wx, wy, wz;
			double newY = TopOffset - point.y;
			// Same computation as GetWorldPointEx(Point3D, IViewPort).
			Glu.gluUnProject(point.x, newY, point.z, pView.ModelMatrix, pView.ProjMatrix, pView.Viewport, out wx, out wy, out wz);

			Point3D temp = new Point3D(0, 0, 0);
			temp.x = wx;
			temp.y = wy;
			temp.z = wz;

			return temp;
		}

		//$화면좌표 (x,y) 체인된 데이터로만 점을 구함
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public Point3D GetWorldPointFromOverlaidMatrix(Point3D point)
		{
			int w = drawArea.Width;
			int h = drawArea.Height;
			int x, y, width, height;
			sdViewport view;
			view = drawArea.ActiveView;
			x = view.X + viewportInset;
			y = view.Y + viewportInset;
			width = view.Width - viewportInset - viewportInset;
			height = view.Height - viewportInset - viewportInset;

			viewLineCount = 0;
			// Scissor and viewport are set to the active view, inset on each side, and stay that
			// way after return.
			Gl.glScissor(x, y, width, height);
			Gl.glViewport(x, y, width, height);

			Gl.glPushMatrix();
			// OrthoSize is saved and put back, so any change orthographic makes to it does not
			// last; the projection loaded here is not restored.
			double temp = drawArea.OrthoSize;
			Gl.glMatrixMode(OpenGl.GlTarget.GL_PROJECTION);
			Gl.glLoadIdentity();
			// The orthographic size uses the whole draw area, not the inset view set above.
			orthographic(w, h);
			Gl.glMatrixMode(OpenGl.GlTarget.GL_MODELVIEW);
			Gl.glLoadIdentity();
			Point3D ret = GetWorldPointCurrent(point);
			drawArea.OrthoSize = temp;
			Gl.glPopMatrix();
			return ret;
		}

		//$Dims.z 로 Pick 매트릭스 거리에서 돌려주는 월드좌표값구하기
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public Point3D GetWorldPointCurrent(Point3D point)
		{
			double wx, wy, wz;
			double[] pMatrix = new double[16];
			double[] modelMatrix = new double[16];
			int[] viewPort = new int[4];
			// Reads the live GL state at call time, so the result depends on whichever matrices
			// are current; GetWorldPointEx(Point3D) does the same.
			Gl.glGetDoublev(OpenGl.GlTarget.GL_PROJECTION_MATRIX, pMatrix);
			Gl.glGetDoublev(OpenGl.GlTarget.GL_MODELVIEW_MATRIX, modelMatrix);
			Gl.glGetIntegerv(OpenGl.GlTarget.GL_VIEWPORT, viewPort);
			double newY = TopOffset - point.y;
			Glu.gluUnProject(point.x, newY, point.z, modelMatrix, pMatrix, viewPort, out wx, out wy, out wz);

			Point3D temp = new Point3D(0, 0, 0);
			temp.x = wx;
			temp.y = wy;
			temp.z = wz;

			return temp;
		}

		//$Dims.z 로 Pick 매트릭스 거리에서 돌려주는 월드좌표값구하기
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public Point3D GetWorldPointEx(Point3D point)
		{
			double wx, wy, wz;
			double[] pMatrix = new double[16];
			double[] modelMatrix = new double[16];
			int[] viewPort = new int[4];
			Gl.glGetDoublev(OpenGl.GlTarget.GL_PROJECTION_MATRIX, pMatrix);
			Gl.glGetDoublev(OpenGl.GlTarget.GL_MODELVIEW_MATRIX, modelMatrix);
			Gl.glGetIntegerv(OpenGl.GlTarget.GL_VIEWPORT, viewPort);
			double newY = TopOffset - point.y;
			Glu.gluUnProject(point.x, newY, point.z, modelMatrix, pMatrix, viewPort, out wx, out wy, out wz);

			Point3D temp = new Point3D(0, 0, 0);
			temp.x = wx;
			temp.y = wy;
			temp.z = wz;
			return temp;
		}

		//$마우스 위치에서 가시화 체인 없이 zCoord 를 구함
		//$해당 좌표값을 계산하는데 사용되는 메서드
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public Point3D GetOGLPos(int x, int y, int size, out bool foundObject)
		{
			double wx, wy, wz;
			double[] pMatrix = new double[16];
			double[] modelMatrix = new double[16];
			int[] viewPort = new int[4];
			// Unprojection uses the active view's stored matrices, while depth comes from a fresh
			// render below.
			pMatrix = drawArea.ActiveView.ProjMatrix;
			modelMatrix = drawArea.ActiveView.ModelMatrix;
			viewPort = drawArea.ActiveView.Viewport;
			double newY = TopOffset - y;

			sdViewport viewport = drawArea.ActiveView;
			// The read window is size×size pixels around the cursor: size 5, x 100, y 50 and
			// TopOffset 600 give PICKSIZE 2 (the division is integer), xForRead 98 and yForRead
			// 548.
			int pickSizeSqrt = size * size;
			double PICKSIZE = size / 2;
			int xForRead = (int)(x - PICKSIZE);
			int yForRead = (int)((TopOffset) - (y + PICKSIZE));
			float[] pickingData = new float[pickSizeSqrt];

			// Re-renders the scene into the back buffer so that the depth read reflects the
			// current view.
			RenderOverlayForPick();

			Gl.glPixelStorei(Gl.GL_PACK_ALIGNMENT, 1);
			Gl.glPixelStorei(Gl.GL_UNPACK_ALIGNMENT, 1);

			Gl.glReadBuffer(OpenGl.Gl.GL_BACK);
			Gl.glReadPixels(xForRead, yForRead, size, size, OpenGl.Gl.GL_DEPTH_COMPONENT, OpenGl.Gl.GL_FLOAT, pickingData);


			// zCoord keeps the smallest depth strictly between 0 and 1, the nearest drawn surface
			// in the window; samples {1, 0.42, 0.37, 0} give 0.37.
			float zCoord = 1;
			for (int j = 0; j < pickSizeSqrt; j++)
			{
				//$ 1보다 작을때는 zCoord 의 시작은 1 이므로 1보다 작은 값들이 선택되고
				if (zCoord > pickingData[j] && pickingData[j] < 1 && pickingData[j] != 0)
				{
					zCoord = pickingData[j];
				}
			}

			//$  x,y 에서 Pick 윈도우영역 범위내에 없으면 Pick 영역을 변경하지 마라
			if (zCoord == 0 || zCoord == 1)
			{
				// With no drawn pixel in the window, this falls back to the whole-view search,
				// which sets foundObject itself.
				return GetOGLPos(x, y, out foundObject);
			}

			// The cursor's own x and flipped y are unprojected with the nearest depth found, not
			// the position of that nearest sample.
			Glu.gluUnProject(x, newY, zCoord, modelMatrix, pMatrix, viewPort, out wx, out wy, out wz);

			Point3D temp = new Point3D(0, 0, 0);
			temp.x = wx;
			temp.y = wy;
			temp.z = wz;
			pickingData = null;
			foundObject = true;
			return temp;
		}

		////////////////////////////////////////////////////////////////////////////////
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void RenderOverlayForPick()
		{
			// Clears and renders the active view's full area (m_ndelta is 0, so there is no inset)
			// with the same effects off as the pick passes.
			EnableScissor();

			sdViewport viewport = drawArea.ActiveView;
			int x, y, width, height;
			int m_ndelta = 0;

			x = viewport.X + m_ndelta;
			y = viewport.Y + m_ndelta;
			width = viewport.Width - m_ndelta - m_ndelta;
			height = viewport.Height - m_ndelta - m_ndelta;

			Gl.glScissor(x, y, width, height);
			Gl.glViewport(x, y, width, height);

			glClear();

			Gl.glDrawBuffer(OpenGl.Gl.GL_BACK);
			Gl.glDisable(OpenGl.GlTarget.GL_TEXTURE_2D);
			Gl.glDisable(OpenGl.GlTarget.GL_FOG);
			Gl.glDisable(OpenGl.GlTarget.GL_LIGHTING);
			Gl.glDisable(OpenGl.GlTarget.GL_DITHER);

			Gl.glMatrixMode(OpenGl.GlTarget.GL_PROJECTION);
			Gl.glLoadIdentity();
			drawArea.DocInter.ActiveViewMultiplyMatrix(true);
			drawArea.DocInter.OnRender(false);
			// Balances the push requested by passing true above.
			Gl.glPopMatrix();
			DisableScissor();
		}
		////////////////////////////////////////////////////////////////////////////////
		//$마우스 위치에서 가시화 체인 없이 zCoord 를 구함
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public Point3D GetOGLPos(int x, int y, out bool foundObject)
		{
			double wx, wy, wz;
			double[] pMatrix = new double[16];
			double[] modelMatrix = new double[16];
			int[] viewPort = new int[4];
			// Reads the back buffer as it stands, without rendering again.
			pMatrix = drawArea.ActiveView.ProjMatrix;
			modelMatrix = drawArea.ActiveView.ModelMatrix;
			viewPort = drawArea.ActiveView.Viewport;
			Gl.glPixelStorei(Gl.GL_PACK_ALIGNMENT, 1);
			Gl.glPixelStorei(Gl.GL_UNPACK_ALIGNMENT, 1);
			Gl.glReadBuffer(OpenGl.Gl.GL_BACK);
			double newY = TopOffset - y;

			sdViewport viewport = drawArea.ActiveView;
			int w = viewport.Width;
			int h = viewport.Height;
			int pickSizeSqrt = w * h;

			float[] pickingData = new float[pickSizeSqrt];
			// The whole view is read from window origin (0,0), not from the view's X and Y; a
			// 1920×1080 view allocates about 2.07 million floats (≈8.3 MB) per call.
			Gl.glReadPixels(0, 0, w, h, OpenGl.Gl.GL_DEPTH_COMPONENT, OpenGl.Gl.GL_FLOAT, pickingData);


			// Same nearest-depth rule as the windowed overload but over the whole view, so the
			// depth may belong to a pixel far from (x,y).
			float zCoord = 1;
			for (int j = 0; j < pickSizeSqrt; j++)
			{
				//$ 1보다 작을때는 zCoord 의 시작은 1 이므로 1보다 작은 값들이 선택되고
				if (zCoord > pickingData[j] && pickingData[j] < 1 && pickingData[j] != 0)
				{
					zCoord = pickingData[j];
				}
			}

			//$  x,y 에서 Pick 윈도우영역 범위내에 없으면 Pick 영역을 변경하지 마라
			if (zCoord == 0 || zCoord == 1)
			{
				foundObject = false;
			}
			else
			{
				foundObject = true;
			}
			// Runs even when nothing was found; zCoord is then 1, so the point lies on the far
			// plane and foundObject is false.
			Glu.gluUnProject(x, newY, zCoord, modelMatrix, pMatrix, viewPort, out wx, out wy, out wz);

			Point3D temp = new Point3D(0, 0, 0);
			temp.x = wx;
			temp.y = wy;
			temp.z = wz;
			pickingData = null;

			return temp;
		}
	}
}
