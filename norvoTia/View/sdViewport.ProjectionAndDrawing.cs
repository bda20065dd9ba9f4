/*
 * Sets up a viewport's projection, camera-distance and drawing state. The constructor seeds
 * identity matrices, the field of view and the zoom factor, then calls ResetProjection, and can
 * attach a second sdViewport as a magnifier. Both ReAdjustNearFarClippingPlaneValue overloads work
 * out scene size and camera distance from the draw area's bounding box (or ClipBox). They then
 * call CalNearFarClipPlane for the near/far planes and write the camera translation into GlMatrix.
 * BuildFrustum packs those values into a ViewParameters that TestPerpectiveMousePick and the pan
 * path (UpdatePickedPoint → UpdateMouseTrack → ApplyPanTransform) use to turn window pixels into
 * view coordinates. Drawing methods hand the actual rendering to an IRenderer.
 */
using System;
using System.Collections.Generic;
using norvoTia.Diagnostics;
using norvoTia.External.Rendering;
using norvoTia.Main;
using norvoTia.Objects;
using norvoTia.View;
using norvoTia.sdGeometry;
using norvoTia.Utility;
using System.Runtime.CompilerServices;
using Geometry3;


namespace norvoTia
{
    namespace View
    {
        /// <summary>
        /// Performs perspective associated handling
        /// </summary>
        public partial class sdViewport : IViewPort
        {
            /// <summary>
            /// View 的构造函数
            /// </summary>
            /// <param name="draw">draw</param>
            /// <param name="createMagnifier"></param>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public sdViewport(sdDrawArea draw, bool createMagnifier)
            {
                DrawArea = draw;
                // Anchors 0..2 are the unit points on the x, y and z axes and Anchors 3 is the
                // origin; AxisNormals below repeat the three unit axes with a zero vector in the
                // last slot.
                Anchors[0] = new Point3D(1.0, 0, 0);
                Anchors[1] = new Point3D(0, 1.0, 0);
                Anchors[2] = new Point3D(0, 0, 1.0);
                Anchors[3] = new Point3D(0, 0, 0);

                AxisNormals[0] = new Point3D(1, 0, 0);
                AxisNormals[1] = new Point3D(0, 1, 0);
                AxisNormals[2] = new Point3D(0, 0, 1);
                AxisNormals[3] = new Point3D(0, 0, 0);

                // init the matrix
                sdMatrix.SetIdentity(Ident);

                // Ident becomes the identity and is copied into GlMatrix; GlMatrix must be filled
                // before the next line unpacks it into UCSform.mat, so the UCS transform also
                // starts as identity.
                sdMatrix.ConvertMatrix(Ident, GlMatrix);

                sdMatrix.Past16to4x4Matrix(GlMatrix, UCSform.mat);
             
                // zoomMatrix starts as an identity copy of Ident, separate from GlMatrix.
                sdMatrix.ConvertMatrix(Ident, zoomMatrix);

                // Initialise View properties. The field of view is given before the projection is
                // built from it; nothing else gives a new view one (the view cube sets its own 30).
                DefaultFovDegrees = 30;
                // The factor of one zoom step (Zoomming, ZoomStep); nothing else sets it. 1.2 is the
                // step the perspective branch of Zoomming takes (ZoomFrustum 1.2 and 1/1.2).
                ZoomFactor = 1.2;
                ResetProjection();
                // If we need to create a magnifier
                if (createMagnifier)
                {
                    // The magnifier starts hidden, so DrawNorViewEx takes its plain branch until
                    // EnableMagnifierView is turned on. CreateMagnifier builds it with
                    // createMagnifier false, so the magnifier never gets a magnifier of its own.
                    EnableMagnifierView = false;
                    CreateMagnifier(draw);
                    Magnifier.DrawArea = draw;
                    // CreateMagnifier copied this viewport's origin, which may not be set yet
                    // during construction; these lines put the magnifier origin at (0,0).
                    Magnifier.ViewOriginX = 0;
                    Magnifier.ViewOriginY = 0;
                }
                // New views start with no grid drawn.
                GridDisp = norvoTia.External.Rendering.GridDisplay.None;

                // vtb is needed by the non-magnifier branch of DrawNorViewEx, which passes it the
                // viewport and the draw-area height before each draw.
                perspectView = new PerspectiveClass(draw);
                vtb = new norvoTia.View.VirtualTrackBall();

            }
            /// <summary>
            /// 获取边框多段线
            /// </summary>
            /// <returns></returns>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal norvoTia.Objects.sdPolyline GetBoxOutline()
            {
                // Get Ctrl space bounds
                if (BoxOutline == null)
                {
                    // The outline is built once and cached; later changes to BoxWidth, BoxHeight
                    // or BoxCenter do not rebuild it. The four vertices are a BoxWidth by
                    // BoxHeight rectangle in the z = 0 plane with one corner at the origin.
                    BoxOutline = DrawArea.CreatePolyline();
                    BoxOutline.AddVertex(new Point3D(0, 0, 0));
                    BoxOutline.AddVertex(new Point3D(BoxWidth, 0, 0));
                    BoxOutline.AddVertex(new Point3D(BoxWidth, BoxHeight, 0));
                    BoxOutline.AddVertex(new Point3D(0, BoxHeight, 0));

                    BoxOutline.LineColor.FromSystemColor(System.Drawing.Color.Black);
                    BoxOutline.Closed = true;

                    //  移动矩形到指定的中心位置
                    Point3D mid = BoxOutline.VertexList[0].midPoint(BoxOutline.VertexList[2]);
                    // Vertices 0 and 2 are opposite corners, so their midpoint is the rectangle
                    // centre. Example: width 4, height 2 gives mid (2,1,0); with BoxCenter
                    // (10,10,0) the move is (8,9,0) and the corners end at (8,9) and (12,11).
                    BoxOutline.Move(BoxCenter - mid);
                }

                return BoxOutline;
            }
            #region MatrixOperation

            /// <summary>
            /// Calculate boundary is the main target object bounding box
            /// </summary>
            /// <param name="min"></param>
            /// <param name="max"></param>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void SetPerspectiveBoundBox(Point3D min, Point3D max)
            {
                // ClipBox is built from the two given corners; once its Length is above zero, both
                // ReAdjustNearFarClippingPlaneValue overloads size the view from it instead of the
                // scene bounding box.
                ClipBox = new sdBox(max, min);
            }

            /// <summary>
            /// Loads the default.
            /// 加载默认试图
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void LoadDefault()
            {
                // Public entry to ResetProjection; nothing else is reset here.
                ResetProjection();
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            private void ResetProjection()
            {
                // Uses the current DefaultFovDegrees with a fixed near value of 0.01 and far value
                // of 100.0.
                ResetPerspective(DefaultFovDegrees, 0.01, 100.0);
            }

            /// <summary>
            /// 对透视视角的释放, 主要是设计drawarea的成员变量赋值
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void ReleaseResources()
            {
                // A Dispose that throws is logged and the loop moves on; that slot is not set to
                // null, but the list is cleared and dropped afterwards anyway. After this call
                // Objects, DrawArea, m_rcCurrent and m_rcFull are null, so methods that read them,
                // such as BuildFrustum or CalNearFarClipPlane, cannot run on this viewport any
                // more.
                for (int i = 0; i < Objects.Count; i++)
                    try
                    {
                        Objects[i].Dispose(true);
                        Objects[i] = null;
                    }
                    catch (Exception ex)
                    {
                        new BugLogger(ex);
                    }
                Objects.Clear();
                Objects = null;
                DrawArea = null;
                m_rcCurrent = null;
                m_rcFull = null;
            }

            /// <summary>
            /// 
            /// </summary>
            /// <param name="a"></param>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void CreateMagnifier(norvoTia.Main.sdDrawArea a)
            {
                // Initialise the object
                Magnifier = new norvoTia.View.sdViewport(a, false);
                // The magnifier copies this viewport's origin and gets a fixed 200 by 200 size;
                // IsInsideView on the magnifier tests against these values.
                Magnifier.ViewOriginX = ViewOriginX;
                Magnifier.ViewOriginY = ViewOriginY;
                Magnifier.ViewWidth2 = 200;
                Magnifier.ViewHeight2 = 200;
            }


            #endregion;

            /// <summary>
            /// Determines whether Walk Mode is ON
            /// </summary>
            /// <returns>true if walk mode is true, else return false</returns>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public bool IsFlyOn()
            {
                // Fly mode counts as on only when all four checks pass: flying enabled, spin
                // active, an auto-spin direction longer than 0.01, and a non-zero rotation axis.
                // For example, a direction of length 0.005 returns false even while spinning.
                if (!FlyEnabled)
                {
                    return false;
                }

                if (!SpinActive)
                {
                    return false;
                }

                // Distance to the origin is the vector's length.
                if (dirAutoSpin.Distance(new Point3D(0, 0, 0)) <= 0.01)
                {
                    return false;
                }

                if (RotAxisAutoSpin.Distance(new Point3D(0, 0, 0)) == 0)
                {
                    return false;
                }

                return true;
            }

            /// <summary>
            /// 计算平截头体的相关参数
            /// </summary>
            /// <returns>视景体参数</returns>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal ViewParameters BuildFrustum()
            {
                // halfExtent is cos 45° (about 0.7071) times half of SizeAllObject. Component0/1
                // are half width/height, Component2/3 near/far, Component4 is
                // tan(Fov/2)/halfExtent, and Component5/6 are zero offsets. Example: SizeAllObject
                // 20 gives halfExtent 7.071; Fov 30 gives Component4 ≈ 0.2679/7.071 ≈ 0.0379.
                double halfSize = SizeAllObject / 2.0;
                double halfExtent = Math.Cos(sdMath.Toradian(45.0)) * halfSize;
                ViewParameters frustum = default(ViewParameters);
                frustum.Component0 = frustum.Component1 = (float)halfExtent;
                frustum.Component2 = (float)nearPlane;
                frustum.Component3 = (float)farPlane;
                frustum.Component4 = (float)(Math.Tan(0.5 * sdMath.Toradian(Fov)) / halfExtent);
                frustum.Component5 = frustum.Component6 = 0f;
                // Stretch the longer side by the aspect ratio
                float width = DrawArea.Width;
                float height = DrawArea.Height;
                // Only the longer side is stretched. Example: an 800×600 area gives Component0 =
                // 7.071 × 1.333 ≈ 9.43 while Component1 stays 7.071; a 600×800 area stretches
                // Component1 instead.
                if (width >= height)
                {
                    frustum.Component0 = frustum.Component0 * (width / height);
                }
                else
                {
                    frustum.Component1 = frustum.Component1 * (height / width);
                }
                return frustum;
            }

            /// <summary>
            /// Draws the view while panning
            /// </summary>
            /// <param name="renderObj">Render instance</param>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void RenderPan(IRenderer renderObj)
            {
                // Panning frames are drawn entirely by the renderer's fast pan path with this
                // viewport.
                renderObj.DrawPanFast(this);
            }


            #region IViewPortMethods

            #region MagnifierView



            /// <summary>
            /// Draws the magnifier this will be our zoom 实现放大器视图,
            /// </summary>
            /// <param name="renderObj">Render instance</param>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void DrawMagnifier(IRenderer renderObj)
            {
                // Make current
                renderObj.PushMatrix();
                // Begin scissor cutting
                renderObj.EnableScissor();
                // Update the position and size of the magnifier
                RefreshMagnifier();
                // render the magnifier view
                renderObj.DrawCalibrate(Magnifier);
                // End scissor cutting
                renderObj.DisableScissor();
                // Restore previous matrix
                renderObj.PopMatrix();
            }

            /// <summary>
            /// Draws a view with the specified render object. For.透视视图
            /// </summary>
            /// <param name="renderObj">Render object</param>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal virtual void DrawNorViewEx(IRenderer renderObj)
            {
                // If we have enables magnifier view or not
                if (EnableMagnifierView)
                {
                    // Check if we are using the view optimisation feaure
                    if (!DrawArea.RefreshQuick())
                    {
                        // With the magnifier on, the main view is redrawn only when
                        // DrawArea.RefreshQuick() returns false; the magnifier is drawn on top in
                        // every case.
                        renderObj.DrawNorViewEx(this);
                    }

                    // Draw the magnifier view   
                    DrawMagnifier(renderObj);
                }
                else
                {
                    // Only this branch gives the trackball the current viewport and the draw-area
                    // height, so trackball input is not brought up to date while the magnifier is
                    // shown.
                    vtb.Setviewport(Viewport, DrawArea.Height);
                    renderObj.DrawNorViewEx(this);
                }
            }

            #endregion;

            /// <summary>
            /// 以异或方式绘制视图
            /// </summary>
            /// <param name="renderObj">渲染</param>
            /// <param name="queue">图元信息</param>
            /// <param name="draw">绘制区域</param>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void DrawXorOverlay(IRenderer renderObj, List<sdBase> queue, sdDrawArea draw)
            {
                // Drawing goes through the draw area's rendererInterpreter, which is handed this
                // viewport, the renderer and the draw area.
                draw.rendererInterpreter.DrawXorView(this, renderObj, draw);
            }
            #endregion;

            #region MathMethods

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal bool IsInsideView(int x, int y)
            {
                // The test is strict and inset by MagnifierMargin on every side. Example: origin
                // (0,0), size 200×200 and margin 10 accept integer x and y from 11 to 189 only.
                if (x > ViewOriginX + MagnifierMargin && x < ViewWidth2 + ViewOriginX - MagnifierMargin && y > ViewOriginY + MagnifierMargin && y < ViewHeight2 + ViewOriginY - MagnifierMargin)
                {
                    return true;
                }
                else
                {
                    return false;
                }

            }
            /// <summary>
            /// 
            /// </summary>
            /// <param name="x1"></param>
            /// <param name="y1"></param>
            /// <returns></returns>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public norvoTia.sdGeometry.Point2D MapToViewPoint(int x1, int y1)
            {
                // Window pixel to viewport-local pixel by subtracting the origin, with no y flip.
                // Example: (150,80) with origin (100,50) gives (50,30).
                return new Point2D
                {
                    X = x1 - ViewOriginX,
                    Y = y1 - ViewOriginY
                };

            }

            #endregion;

      

            #region ViewAndZoomMethods

            /// <summary>
            /// Marks win rect
            /// </summary>
            /// <param name="rect">Rect<em>rect.</em></param>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void CheckRectangleCenter(RectangleD rect)
            {
            }
            /// <summary>
            /// Initialises the view  Clipping filed of plane views of value according to .
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void ReAdjustNearFarClippingPlaneValue()
            {
                // Update the bounding box
                DrawArea.BoundsDirty = true;
                // The bounds are flagged dirty before the update is requested, so the box read
                // next comes from this call.
                DrawArea.UpdateBoundingBox();
                // calculated bounding box of the object
                sdBox box = DrawArea.BoundingBox;
                // A new box is built from the scene min, max and the origin, so it always contains
                // (0,0,0). Example: a scene from (5,5,5) to (7,7,7) becomes (0,0,0) to (7,7,7).
                norvoTia.sdGeometry.Point3DList points = new norvoTia.sdGeometry.Point3DList();
                points.Add(box.min);
                points.Add(box.max);
                points.Add(Point3D.Zero);
                // Create a new bounding box
                box = new sdBox();
                box.SetBoundingBox(points);
                // Use the perspective bounding box if one was set
                if (ClipBox.Length > 0)
                {
                    box = ClipBox;
                }
                // The view is sized at four times the box length, with 10 as a fallback for an
                // empty box. Example: Length 5 gives 20; with min.z = -2 val becomes 22, and with
                // Fov 30 zDis = 11/tan 15° ≈ 41.05, which is the distance at which val fits the
                // vertical field of view.
                double val = box.Length * 4;
                if (val == 0)
                {
                    val = 10;
                }

                SceneExtent = val;
                offsetOfPerpective = box.MidPoint();
                val += Math.Abs(box.min.z);
                double zDis = val / 2.0 / Math.Tan(sdMath.Toradian(Fov / 2.0));
                temDist = zDis;

                // SizeAllObject and temDist must both be set before CalNearFarClipPlane reads
                // them. In the example above, near ≈ 41.05 - 22 = 19.05 and far ≈ 41.05 + 44 =
                // 85.05.
                SizeAllObject = val;
                CalNearFarClipPlane();

                // Only the z translation of the column-major GlMatrix is changed here; x and y are
                // left as they were, unlike the overload taking mid.
                GlMatrix[14] = -temDist;//重定相机的深度
            }
            #endregion;

            #region GetCenterGeneric
            /// <summary>
            /// Gets the centre point of the geometry for rotation that will be anyway our sysAxie
            /// </summary>
            /// <param name="objs">Objects list</param>
            /// <returns>A new Point3D object</returns>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public norvoTia.sdGeometry.Point3D GetCenterPoint(List<sdBase> objs)
            {
                // If no visible object and no window point passes the frustum test, both bounds
                // stay at zero and the result is the origin.
                Point3D max = new Point3D(0, 0, 0);
                Point3D min = new Point3D(0, 0, 0);
           
                bool Initial = true;
                for (int i = 0; i < objs.Count; i++)
                {
                    // Only objects visible in the current renderer count, and the first of them
                    // seeds both bounds with its middlePoint.
                    if (objs[i].IsVisibleIn(DrawArea.Renderer))
                    {
                        Point3D[] pts = new Point3D[2];
                        // Retrive tbe object points
                        (objs[i]).CollectPointArray(ref pts);
                        if (Initial)
                        {
                            max = objs[i].middlePoint;
                            min = objs[i].middlePoint;
                            Initial = false;
                        }
                        for (int j = 0; j < pts.Length; j++)
                        {
                            // Each point is tested as a sphere of radius 1 against the renderer
                            // frustum, so points just outside the frustum still count.
                            if (DrawArea.Renderer.Frustum.SphereInFrustum((float)pts[j].x, (float)pts[j].y, (float)pts[j].z, 1.0f))
                            {
                                // Each axis uses if/else-if, so a point that raises max is not
                                // checked against min on that axis.
                                if (max.x < pts[j].x)
                                {
                                    max.x = pts[j].x;
                                }
                                else if (min.x > pts[j].x)
                                {
                                    min.x = pts[j].x;
                                }
                                if (max.y < pts[j].y)
                                {
                                    max.y = pts[j].y;
                                }
                                else if (min.y > pts[j].y)
                                {
                                    min.y = pts[j].y;
                                }
                                if (max.z < pts[j].z)
                                {
                                    max.z = pts[j].z;
                                }
                                else if (min.z > pts[j].z)
                                {
                                    min.z = pts[j].z;
                                }
                            }
                        }
                    }
                }

                norvoTia.sdGeometry.Point3DList points = new norvoTia.sdGeometry.Point3DList();
                // The draw area fills points with window extremes. The loop below starts at index
                // 1, so points[0] is not taken into the bounds.
                DrawArea.NotifyMaxMinWindow(points);

                for (int i = 1; i < points.Count; i++)
                {
                    if (DrawArea.Renderer.Frustum.SphereInFrustum((float)points[i].x, (float)points[i].y, (float)points[i].z, 1.0f))
                    {
                        Point3D pts = points[i];

                        if (Initial)
                        {
                            max = pts;
                            min = pts;
                            Initial = false;
                        }

                        if (max.x < pts.x)
                        {
                            max.x = pts.x;
                        }
                        else if (min.x > pts.x)
                        {
                            min.x = pts.x;
                        }
                        if (max.y < pts.y)
                        {
                            max.y = pts.y;
                        }
                        else if (min.y > pts.y)
                        {
                            min.y = pts.y;
                        }
                        if (max.z < pts.z)
                        {
                            max.z = pts.z;
                        }
                        else if (min.z > pts.z)
                        {
                            min.z = pts.z;
                        }
                    }
                }

                // The result is the centre of the box gathered from both passes.
                return max.midPoint(min);
            }

            #endregion;

            /// <summary>
            /// 根据opengl坐标信息第三维深度位置反算世界坐标
            /// </summary>
            /// <param name="PickedPoint">3opengl信息</param>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void TestPerpectiveMousePick(float[] PickedPoint)
            {
                //得到平截头体的相关信息
                ViewParameters fepHr = BuildFrustum();
                //窗口坐标
                float x = PickedPoint[0], y = PickedPoint[1], z = PickedPoint[2];
                //计算结果值
                float px, py, pz;
                // A depth of exactly 1.0 keeps the previous PickedWorldPoint[2] instead of
                // inverting the depth.
                if (z == 1.0)  //如果是一个投影的点，就不要迭代
                {
                    pz = PickedWorldPoint[2];
                }
                else
                {
                    // With n = Component2, f = Component3 and s = Component4, B = -(1 - f·s)/(n -
                    // f) and pz = (z + B·n)/(z·s + B) turn the depth value back into a view depth.
                    float B = -(1 - fepHr.Component3 * fepHr.Component4) / (fepHr.Component2 - fepHr.Component3);
                    pz = (z + B * fepHr.Component2) / (z * fepHr.Component4 + B);
                }

                // step is the world width of one pixel across the stretched half width. Example:
                // Component0 9.43 and width 800 give step ≈ 0.02357, so pixel x = 400 maps to px =
                // 0. Y is flipped because window rows grow downward.
                float step = fepHr.Component0 * 2 / DrawArea.Width;
                px = x * step - fepHr.Component0;
                py = -(y * step - fepHr.Component1);

                // Add if we have our camera offseted
                px += -px * pz * fepHr.Component4 + fepHr.Component5 * pz;
                py += -py * pz * fepHr.Component4 + fepHr.Component6 * pz;
                PickedWorldPoint[0] = px;
                PickedWorldPoint[1] = py;
                PickedWorldPoint[2] = pz;
            }

            /// <summary>
            /// 根据视景体参数更新拾取点
            /// </summary>
            /// <param name="m_LastMouse">最近的鼠标移动，主要得到变化的手法量度</param>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void UpdatePickedPoint(Point2D m_LastMouse)
            {
                //获取第一个视景体的各种属性值
                BuildFrustum().CopyTo(FrustumValues);
                //重新调整完毕视图
                UpdateMouseTrack(m_LastMouse, PickedWorldPoint[2], FrustumValues, RotationBasis);
            }
            /// <summary>
            /// 根据深度信息重新调整透视投影的视图, 主要是move 不会调整整个的camera位置
            /// </summary>
            /// <param name="v1"></param>
            /// <param name="v2"></param>
            /// <param name="frustumValues"></param>
            /// <param name="basis"></param>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void UpdateMouseTrack(Point2D v1, float v2, float[] frustumValues, float[,] basis)
            {
                // Basis, depth and frustum are stored in fields because ApplyPanTransform reads
                // them instead of taking parameters.
                LastBasis = basis;
                DepthStep = v2;
                CurrentFrustum = new ViewParameters(frustumValues);
                ViewParameters frustum = new ViewParameters(frustumValues);
                //计算得到的pick坐标与实际的值可能有稍许的偏离
                PixelScale = (frustum.Component0 * 2) / DrawArea.Width;
                StartWorldPoint.x = m_LastMouse.X * PixelScale - frustum.Component0;
                StartWorldPoint.y = -(m_LastMouse.Y * PixelScale - frustum.Component1);
                StartWorldPoint.z = 0;

                EndWorldPoint.x = v1.X * PixelScale - frustum.Component0;
                EndWorldPoint.y = -(v1.Y * PixelScale - frustum.Component1);
                EndWorldPoint.z = 0;

                // The field moves to the new position so the next call measures the drag from
                // here.
                m_LastMouse = v1;

                // Only pan mode changes the camera; in other modes the start and end points are
                // just stored.
                if (DrawArea.ViewTransform == norvoTia.External.Rendering.ViewNavigation.PAN)
                {
                    ApplyPanTransform();
                }
            }
            /// <summary>
            /// 拖动模型
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            private void ApplyPanTransform()
            {
                ViewParameters frustum = CurrentFrustum;
                // Both points get the same depth scaling as a picked point, (1 -
                // DepthStep·Component4), plus Component5 times DepthStep on both x and y.
                StartWorldPoint.x += -StartWorldPoint.x * DepthStep * frustum.Component4 + frustum.Component5 * DepthStep;
                StartWorldPoint.y += -StartWorldPoint.y * DepthStep * frustum.Component4 + frustum.Component5 * DepthStep;
                StartWorldPoint.z = DepthStep;

                EndWorldPoint.x += -EndWorldPoint.x * DepthStep * frustum.Component4 + frustum.Component5 * DepthStep;
                EndWorldPoint.y += -EndWorldPoint.y * DepthStep * frustum.Component4 + frustum.Component5 * DepthStep;
                EndWorldPoint.z = DepthStep;

                // The drag vector is end minus start. GlMatrix is unpacked to 4×4, a translation
                // of (-dx, -dy, 0) is combined in through matrix4x4PreMultiply, and the result is
                // packed back. Example: at depth 0 a 10-pixel drag with PixelScale 0.02 gives a
                // translation of -0.2 on that axis.
                Point3D Yup = EndWorldPoint - StartWorldPoint;
                double[,] Yup4x4 = new double[4, 4];
                sdMatrix.PastOpenGL16to4x4Matrix(GlMatrix, Yup4x4);

                sdMatrix Yup2Zup = new sdMatrix();
                Yup2Zup.SetIdentity();
                Yup2Zup.Translate(-Yup.x, -Yup.y, 0.0);
                Yup2Zup.matrix4x4PreMultiply(Yup2Zup.mat, Yup4x4);
                sdMatrix.Past4x4to16MatrixOpenGL(Yup4x4, GlMatrix);
            }

            #region 视图转换
            /// <summary>
            /// Calcuulates the near and far clipping planes
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void CalNearFarClipPlane()
            {
                // Near is the camera distance minus the scene size, never less than 1, and far is
                // the distance plus twice the size. temDist, SizeAllObject and Fov must be set
                // first, and m_rcFull must not be null.
                nearPlane = Math.Abs(temDist) - SizeAllObject;
                if (nearPlane <= 1)
                {
                    nearPlane = 1;
                }
                farPlane = temDist + SizeAllObject * 2.0;
                double tmp = 1;
                // The full window is square (tmp = 1) and symmetric: bottom = near·tan(Fov/2) and
                // top is its negative. Example: near 19.05 and Fov 30 give bottom ≈ 5.10 and top ≈
                // -5.10.
                m_rcFull.bottom = nearPlane * Math.Tan(sdMath.Toradian(Fov * 0.5));
                m_rcFull.top = -m_rcFull.bottom;
                m_rcFull.left = m_rcFull.top * tmp;
                m_rcFull.right = m_rcFull.bottom * tmp;
            }

            /// <summary>
            /// Initialises the view  Clipping filed of plane views of value according to .
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void ReAdjustNearFarClippingPlaneValue(Point3D mid)
            {
                DrawArea.BoundsDirty = true;
                DrawArea.UpdateBoundingBox();

                sdBox box = DrawArea.BoundingBox;
                // ClipBox, when set, wins over the scene box here too; only its Length is used
                // below.
                if (ClipBox.Length > 0)
                {
                    box = ClipBox;
                }
          
                norvoTia.sdGeometry.Point3DList points = new norvoTia.sdGeometry.Point3DList();
            
                // A cube of half-size box.Length around mid replaces the scene box, so the frustum
                // is centred on mid whatever the model extent. The cube goes into a new box, so
                // neither the scene box nor ClipBox is changed.
                points.Add(new Point3D(mid.x - box.Length, mid.y - box.Length, mid.z - box.Length));
            
                points.Add(new Point3D(mid.x + box.Length, mid.y + box.Length, mid.z + box.Length));
            
                box = new sdBox();
                box.SetBoundingBox(points);


                // Unlike the other overload there is no factor of four, and the scene box is not
                // widened to include the origin. offsetOfPerpective becomes the cube centre, which
                // is mid.
                double val = box.Length;
                if (val == 0)
                {
                    val = 10;
                }

                SceneExtent = val;
                offsetOfPerpective = box.MidPoint();
                val += Math.Abs(box.min.z);
                double zDis = val / 2.0 / Math.Tan(sdMath.Toradian(Fov / 2.0));
                temDist = zDis;

                SizeAllObject = val;
                // Update the clipping planes
                CalNearFarClipPlane();

                // Setting the x and y translation to minus mid centres the camera on mid; the z
                // translation then sets the depth as in the other overload.
                GlMatrix[12] = -offsetOfPerpective.x;
                GlMatrix[13] = -offsetOfPerpective.y;
                GlMatrix[14] = -temDist;//重定相机的深度
            }
            #endregion;
        }
    }
}
