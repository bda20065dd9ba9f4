/*
 * Builds and draws a small 3D navigation cube and answers pick queries against it. BuildNavigator
 * fills two lists: drawObjects holds what is rendered (the base cube, a ring under it and six
 * black direction texts), and pickObjects holds what can be hit (corner cubes, edge bars, face
 * patches and the same texts). It then strips the inner faces of the pick solids and zooms pView.
 * DrawPerpective or DrawInBox derive modelMatrix from the inverse of the active view's UCS matrix
 * and draw inside a matching push/pop pair. SelectAt reuses that stored modelMatrix, so hits line
 * up with the picture only after a draw has run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using norvoTia.Objects;
using norvoTia.Utility;
using norvoTia.sdGeometry;
using System.ComponentModel;
using Rendering.Selection;

namespace norvoTia.Main
{
    /// <summary>
    /// ExpandableObjectConverter lets a property grid show this object as an expandable node, and
    /// LicenseProvider names the provider that LicenseManager.Validate consults in the static
    /// constructor.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [LicenseProvider(typeof(LicenseKeys.LicenseKeyProvider))]
    public class NaviBox
    {
        /// <summary>
        /// Half the edge length of the base cube (3.5), so the cube spans -3.5 to 3.5 on every
        /// axis; every block, text and ring size in this class is derived from it.
        /// </summary>
        double halfSize;
        /// <summary>
        /// Gap between a cube face and its direction text and face patch: 3.5 + 0.1 puts them at
        /// 3.6 from the centre, just outside the face.
        /// </summary>
        double textOffset;
        // 立方体最底部对角线上的文字离立方体的距离

        List<sdBase> drawObjects;
        /// <summary>
        /// Objects hit-tested by SelectAt. Corner cubes, edge bars and face patches are only here,
        /// not in drawObjects, so the normal draw pass never paints them; a non-text one appears
        /// only when it is highlightedObj.
        /// </summary>
        List<sdBase> pickObjects;
        internal Point2D cursorPoint;
        // 鼠标点击时起始点
        sdBox boundingBox;
        private sdDrawArea drawArea;
        public View.sdViewport pView;
        // 以下为小键盘相关参数
        public sdBase highlightedObj;            // 功能键上有鼠标，则高亮显示
        /// <summary>
        /// Passed to sdCircle.GetCirclePoint as the segment count for both loops of the ring.
        /// </summary>
        int ringSegments;             // 正面大开口圆由多少段组成
        double ringDiameter;               // 正面大开口圆直径
        double finalDiameter;                      // 最终确定的圆直径
        double blockSize;               // 小方块边长
        /// <summary>
        /// Sixteen-value model matrix written by each draw call and read by SelectAt, so picking
        /// uses the transform of the last frame drawn.
        /// </summary>
        double[] modelMatrix;

        /// <summary>
        /// Runs once before the type is first used; LicenseManager.Validate throws a
        /// LicenseException when the provider grants no license, so no instance can be built
        /// without one.
        /// </summary>
        static NaviBox()
        {
            LicenseManager.Validate(typeof(NaviBox));
        }

        /// <summary>
        /// 导航模块，初始化大小及导航条视口
        /// </summary>
        public NaviBox(sdDrawArea area)
        {
            halfSize = 3.5;
            textOffset = 0.1;
            drawObjects = new List<sdBase>();
            pickObjects = new List<sdBase>();
            boundingBox = new sdBox();
            ringSegments = 30;
            ringDiameter = 45;
            blockSize = 20;
            modelMatrix = new double[16];
            drawArea = area;
            // With xr = yr = 0 and wr = hr = 1 the origin is (0, 0) and the size is ScaleX by
            // ClientHeight; the width is taken from ScaleX, not from a width property.
            pView = new View.sdViewport(drawArea, false);     // 创建导航条默认视口
            pView.Fov = 30;
            pView.xr = 0;
            pView.yr = 0;
            pView.wr = 1;                                // 宽度为绘图区1
            pView.hr = 1;                                // 高度也为绘图区的1
            pView.OriginX = (int)(pView.xr * drawArea.ScaleX);
            pView.OriginY = (int)(pView.yr * drawArea.ClientHeight);
            pView.Width = (int)(pView.wr * drawArea.ScaleX);    // 视口大小为绘图区！！
            pView.Height = (int)(pView.hr * drawArea.ClientHeight);

        }

        /// <summary>
        /// 设置导航条视口
        /// </summary>
        public void SetViewport(int x, int y, int width, int height)
        {
            // Only the origin and ViewWidth2/ViewHeight2 are written; Width and Height set in the
            // constructor keep their values.
            pView.OriginX = x;
            pView.OriginY = y;
            pView.ViewWidth2 = width;
            pView.ViewHeight2 = height;
        }
        #region 生成小键盘图素
        // 形面从底面，四个侧面，顶面，分别创建，最后在合成一个实体，颜色相同的可以在一起创建

        /// <summary>
        /// 生成长方体，方向指向面的法线方向（三维）
        /// </summary>
        sdPolyface CreateBar(double halfX, double halfY, double halfZ, Point3D center)
        {
            // The rectangle lies in the XY plane and gives the bar's X and Y extents; Z comes from
            // the extrusion. Example: halfX 2.1, halfY = halfZ = 0.7 at center (0, 2.8, 2.8) spans
            // x -2.1..2.1, y 2.1..3.5, z 2.1..3.5.
            Polygon profile = new Polygon();
            profile.Add(new Point2D(-halfX, -halfY));
            profile.Add(new Point2D(halfX, -halfY));
            profile.Add(new Point2D(halfX, halfY));
            profile.Add(new Point2D(-halfX, halfY));
            // The profile is extruded by twice halfZ and then shifted by -halfZ so the bar is centred on
            // the origin in z before it is moved to center.
            sdPolyface bar = drawArea.CreateExtrudeSurface(profile, halfZ * 2);
            bar.Move(new Point3D(0, 0, -halfZ));
            bar.Move(center);
            bar.ShadedOn = true;
            bar.WireFrameOn = true;
            bar.PenWidth = 1.5f;
            // RegenAll is called after both moves and before the object is returned, so callers
            // get a regenerated shape at its final place.
            bar.RegenAll();
            bar.PointFallback = false;
            return bar;
        }
        /// <summary>
        /// 生成立方体
        /// </summary>
        sdPolyface CreateCube(double half, Point3D center)
        {
            // Same build as CreateBar with equal halves; e.g. half 0.7 at (2.8, 2.8, 2.8) gives a
            // cube spanning 2.1 to 3.5 on each axis, flush with the corner of the 3.5 base cube.
            Polygon profile = new Polygon();
            profile.Add(new Point2D(-half, -half));
            profile.Add(new Point2D(half, -half));
            profile.Add(new Point2D(half, half));
            profile.Add(new Point2D(-half, half));
            // Extruding by twice half and moving down by half makes the cube span -half to half on every axis,
            // centred before it is moved to center.
            sdPolyface cube = drawArea.CreateExtrudeSurface(profile, half * 2);
            cube.Move(new Point3D(0, 0, -half));
            cube.Move(center);
            cube.ShadedOn = true;
            cube.WireFrameOn = true;
            cube.PenWidth = 1.5f;
            cube.RegenAll();
            cube.PointFallback = false;
            return cube;
        }



        /// <summary>
        /// 创建小键盘
        /// </summary>
        internal void BuildNavigator()
        {
            // Only drawObjects is cleared here; everything built below is appended to the two
            // lists.
            drawObjects.Clear();
            #region 下面用来创建中间的大开口，不要删！
            // The ring and its two circles are built first, so they come first in drawObjects and
            // are drawn before the cube.
            BuildRing();  // 创建中间开口
            // Added to drawObjects but not pickObjects; its six faces also give the planes
            // RemoveInnerFaces tests against.
            sdPolyface baseCube = CreateCube(halfSize, Point3D.Zero);
            drawObjects.Add(baseCube);
            // With halfSize 3.5 this is 0.7, and corner blocks are centred at edgeLength -
            // cornerSize = 2.8, so each fills 2.1..3.5 in its octant.
            double cornerSize = halfSize / 5;          // 角落小块的边长
            double edgeLength = halfSize;        // 中间六面体的棱长
            Color keyColor = System.Drawing.Color.Blue;
            int transparency = 100;                      // transparency 透明度
            sdPolyface block;
            #region 生成四面体顶点的8个小方块
            // The eight corner cubes differ only in the sign of each coordinate of their centre;
            // each gets its own label from the string table, blue lines and transparency 100, and
            // goes only into pickObjects.
            block = CreateCube(cornerSize, new Point3D(edgeLength - cornerSize, edgeLength - cornerSize, edgeLength - cornerSize));
            pickObjects.Add(block);
            block.Label = Resources.StringTable.GetString2(26466);
            block.LineColor.FromSystemColor(keyColor);
            block.Transparency = transparency;
            block = CreateCube(cornerSize, new Point3D(-(edgeLength - cornerSize), edgeLength - cornerSize, edgeLength - cornerSize));
            pickObjects.Add(block);
            block.Label = Resources.StringTable.GetString2(26440);
            block.LineColor.FromSystemColor(keyColor);
            block.Transparency = transparency;
            block = CreateCube(cornerSize, new Point3D(-(edgeLength - cornerSize), edgeLength - cornerSize, -(edgeLength - cornerSize)));
            pickObjects.Add(block);
            block.Label = Resources.StringTable.GetString2(26314);
            block.LineColor.FromSystemColor(keyColor);
            block.Transparency = transparency;
            block = CreateCube(cornerSize, new Point3D(edgeLength - cornerSize, edgeLength - cornerSize, -(edgeLength - cornerSize)));
            pickObjects.Add(block);
            block.Label = Resources.StringTable.GetString2(26346);
            block.LineColor.FromSystemColor(keyColor);
            block.Transparency = transparency;
            block = CreateCube(cornerSize, new Point3D(edgeLength - cornerSize, -(edgeLength - cornerSize), edgeLength - cornerSize));
            pickObjects.Add(block);
            block.Label = Resources.StringTable.GetString2(26684);
            block.LineColor.FromSystemColor(keyColor);
            block.Transparency = transparency;
            block = CreateCube(cornerSize, new Point3D(-(edgeLength - cornerSize), -(edgeLength - cornerSize), edgeLength - cornerSize));
            pickObjects.Add(block);
            block.Label = Resources.StringTable.GetString2(26656);
            block.LineColor.FromSystemColor(keyColor);
            block.Transparency = transparency;
            block = CreateCube(cornerSize, new Point3D(-(edgeLength - cornerSize), -(edgeLength - cornerSize), -(edgeLength - cornerSize)));
            pickObjects.Add(block);
            block.Label = Resources.StringTable.GetString2(26520);
            block.LineColor.FromSystemColor(keyColor);
            block.Transparency = transparency;
            block = CreateCube(cornerSize, new Point3D(edgeLength - cornerSize, -(edgeLength - cornerSize), -(edgeLength - cornerSize)));
            pickObjects.Add(block);
            block.Label = Resources.StringTable.GetString2(26554);
            block.LineColor.FromSystemColor(keyColor);
            block.Transparency = transparency;
            #endregion
            #region 生成四面体棱上的12个长方体
            // Edge bars have a long half of halfSize - 2 * cornerSize = 2.1, so they span
            // -2.1..2.1 and meet the corner cubes at 2.1. These four run along X; the next four
            // run along Y and the last four along Z.
            block = CreateBar(halfSize - cornerSize * 2, cornerSize, cornerSize, new Point3D(0, edgeLength - cornerSize, edgeLength - cornerSize));
            pickObjects.Add(block);
            block.Label = Resources.StringTable.GetString2(26422);
            block.LineColor.FromSystemColor(keyColor);
            block.Transparency = transparency;
            block = CreateBar(halfSize - cornerSize * 2, cornerSize, cornerSize, new Point3D(0, -(edgeLength - cornerSize), edgeLength - cornerSize));
            pickObjects.Add(block);
            block.Label = Resources.StringTable.GetString2(26636);
            block.LineColor.FromSystemColor(keyColor);
            block.Transparency = transparency;
            block = CreateBar(halfSize - cornerSize * 2, cornerSize, cornerSize, new Point3D(0, -(edgeLength - cornerSize), -(edgeLength - cornerSize)));
            pickObjects.Add(block);
            block.Label = Resources.StringTable.GetString2(26494);
            block.LineColor.FromSystemColor(keyColor);
            block.Transparency = transparency;
            block = CreateBar(halfSize - cornerSize * 2, cornerSize, cornerSize, new Point3D(0, edgeLength - cornerSize, -(edgeLength - cornerSize)));
            pickObjects.Add(block);
            block.Label = Resources.StringTable.GetString2(26290);
            block.LineColor.FromSystemColor(keyColor);
            block.Transparency = transparency;
            // Here the long half moves to the Y argument, giving bars parallel to Y at x = ±2.8, z
            // = ±2.8.
            block = CreateBar(cornerSize, halfSize - cornerSize * 2, cornerSize, new Point3D(-(edgeLength - cornerSize), 0, edgeLength - cornerSize));
            pickObjects.Add(block);
            block.Label = Resources.StringTable.GetString2(26760);
            block.LineColor.FromSystemColor(keyColor);
            block.Transparency = transparency;
            block = CreateBar(cornerSize, halfSize - cornerSize * 2, cornerSize, new Point3D(-(edgeLength - cornerSize), 0, -(edgeLength - cornerSize)));
            pickObjects.Add(block);
            block.Label = Resources.StringTable.GetString2(26778);
            block.LineColor.FromSystemColor(keyColor);
            block.Transparency = transparency;
            block = CreateBar(cornerSize, halfSize - cornerSize * 2, cornerSize, new Point3D(edgeLength - cornerSize, 0, -(edgeLength - cornerSize)));
            pickObjects.Add(block);
            block.Label = Resources.StringTable.GetString2(26734);
            block.LineColor.FromSystemColor(keyColor);
            block.Transparency = transparency;
            block = CreateBar(cornerSize, halfSize - cornerSize * 2, cornerSize, new Point3D(edgeLength - cornerSize, 0, edgeLength - cornerSize));
            pickObjects.Add(block);
            block.Label = Resources.StringTable.GetString2(26714);
            block.LineColor.FromSystemColor(keyColor);
            block.Transparency = transparency;
            // The long half in the Z argument gives bars parallel to Z at x = ±2.8, y = ±2.8.
            block = CreateBar(cornerSize, cornerSize, halfSize - cornerSize * 2, new Point3D(-(edgeLength - cornerSize), edgeLength - cornerSize, 0));
            pickObjects.Add(block);
            block.Label = Resources.StringTable.GetString2(26380);
            block.LineColor.FromSystemColor(keyColor);
            block.Transparency = transparency;
            block = CreateBar(cornerSize, cornerSize, halfSize - cornerSize * 2, new Point3D(edgeLength - cornerSize, edgeLength - cornerSize, 0));
            pickObjects.Add(block);
            block.Label = Resources.StringTable.GetString2(26400);
            block.LineColor.FromSystemColor(keyColor);
            block.Transparency = transparency;
            block = CreateBar(cornerSize, cornerSize, halfSize - cornerSize * 2, new Point3D(edgeLength - cornerSize, -(edgeLength - cornerSize), 0));
            pickObjects.Add(block);
            block.Label = Resources.StringTable.GetString2(26612);
            block.LineColor.FromSystemColor(keyColor);
            block.Transparency = transparency;
            block = CreateBar(cornerSize, cornerSize, halfSize - cornerSize * 2, new Point3D(-(edgeLength - cornerSize), -(edgeLength - cornerSize), 0));
            pickObjects.Add(block);
            block.Label = Resources.StringTable.GetString2(26590);
            block.LineColor.FromSystemColor(keyColor);
            block.Transparency = transparency;
            #endregion
            #region 底部开口，用来创建纹理，以确保从下方能看到文字，（功能键维文字无法在俯视面上显示，故创建之）
            // The patch is a square from -2.1 to 2.1 at z = 0, exactly the face area left between
            // the edge bars. Each CreateFacePatch call below builds a new polyface from these same
            // points and then moves it onto its face.
            double faceZ = 0;
            Point3DList facePoints = new Point3DList();
            facePoints.Add(new Point3D(-(halfSize - cornerSize * 2), -(halfSize - cornerSize * 2), faceZ));
            facePoints.Add(new Point3D(halfSize - cornerSize * 2, -(halfSize - cornerSize * 2), faceZ));
            facePoints.Add(new Point3D(halfSize - cornerSize * 2, halfSize - cornerSize * 2, faceZ));
            facePoints.Add(new Point3D(-(halfSize - cornerSize * 2), halfSize - cornerSize * 2, faceZ));
            // One matrix serves every side face; SetIdentity before each use stops one face's
            // rotation from carrying into the next.
            sdMatrix matrix = new sdMatrix();
            drawArea.ActiveTextHoriJustification = norvoTia.External.Rendering.TextHoriJustification.Center;
            drawArea.ActiveTextVertJustification = norvoTia.External.Rendering.TextVertJustification.Middle;
            double textHeight = 1;
            #endregion

            // 添加方向字符
            #region 垂直方向
            sdText text = null;
            sdPolyface facePatch = null;// 大文字映射
            // Both justifications are set on the draw area before any CreateText call in this
            // method.
            drawArea.ActiveTextJustification = norvoTia.External.Rendering.TextJustification.middleCenter;
            text = drawArea.CreateText(Resources.StringTable.GetString2(10890), new Point3D(0, 0, halfSize + textOffset), textHeight);
            text.FontType = drawArea.DefaultTextStyle;// 字体类型 

            // The text goes into both lists, while its patch goes only into pickObjects; text and
            // patch share one label for that face.
            pickObjects.Add(text);
            drawObjects.Add(text);
            text.Label = Resources.StringTable.GetString2(26190);
            facePatch = CreateFacePatch(facePoints);  // 添加开口，用来创建纹理
            facePatch.Label = Resources.StringTable.GetString2(26190);
            // The patch was built at z = 0, so this single move puts it at z = 3.6, level with the
            // top text.
            facePatch.Move(new Point3D(0, 0, halfSize + textOffset));// 让开口位于上表面上方一点
            facePatch.LineColor.FromSystemColor(keyColor);
            facePatch.Transparency = transparency; // 让开口透明
            pickObjects.Add(facePatch);

            // The other five texts are created at the origin and placed only by the matrix, which
            // is then applied unchanged to the patch so both land in the same place.
            text = drawArea.CreateText(Resources.StringTable.GetString2(35220), new Point3D(0, 0, 0), textHeight);
            text.FontType = drawArea.DefaultTextStyle;
            matrix.SetIdentity();
            // Turning -180 about X flips the text to face down, and the translation then sets it
            // at z = -3.6 under the bottom face.
            matrix.Rotate(new Point3D(0, 0, 0), new Point3D(1, 0, 0), -180);
            matrix.Translate(0, 0, -(halfSize + textOffset));
            text.ApplyMatrix(matrix);
            drawObjects.Add(text);
            pickObjects.Add(text);
            text.Label = Resources.StringTable.GetString2(35220);
            facePatch = CreateFacePatch(facePoints);
            facePatch.Label = Resources.StringTable.GetString2(35220);
            facePatch.LineColor.FromSystemColor(keyColor);
            facePatch.ApplyMatrix(matrix);
            facePatch.Transparency = transparency;
            pickObjects.Add(facePatch);
            #endregion
            #region 垂直方向
            text = drawArea.CreateText(Resources.StringTable.GetString2(35236), new Point3D(0, 0, 0), textHeight);
            text.FontType = drawArea.DefaultTextStyle;
            matrix.SetIdentity();
            // Turning -90 about X stands the flat text up facing -Y, and the translation moves it
            // to y = -3.6.
            matrix.Rotate(new Point3D(0, 0, 0), new Point3D(1, 0, 0), -90.0);
            matrix.Translate(0, -(halfSize + textOffset), 0);
            text.ApplyMatrix(matrix);
            drawObjects.Add(text);
            pickObjects.Add(text);
            text.Label = Resources.StringTable.GetString2(26264);
            facePatch = CreateFacePatch(facePoints);
            facePatch.Label = Resources.StringTable.GetString2(26264);
            facePatch.LineColor.FromSystemColor(keyColor);
            facePatch.ApplyMatrix(matrix);
            facePatch.Transparency = transparency;
            pickObjects.Add(facePatch);

            text = drawArea.CreateText(Resources.StringTable.GetString2(35250), new Point3D(0, 0, 0), textHeight);
            text.FontType = drawArea.DefaultTextStyle;
            matrix.SetIdentity();
            matrix.Rotate(new Point3D(0, 0, 0), new Point3D(1, 0, 0), -90.0);
            // The extra 180 turn about Z makes this text face +Y before it is moved to y = +3.6.
            matrix.Rotate(new Point3D(0, 0, 0), new Point3D(0, 0, 1), 180.0);
            matrix.Translate(0, halfSize + textOffset, 0);
            text.ApplyMatrix(matrix);
            drawObjects.Add(text);
            pickObjects.Add(text);
            text.Label = Resources.StringTable.GetString2(26278);
            facePatch = CreateFacePatch(facePoints);
            facePatch.Label = Resources.StringTable.GetString2(26278);
            facePatch.LineColor.FromSystemColor(keyColor);
            facePatch.ApplyMatrix(matrix);
            facePatch.Transparency = transparency;
            pickObjects.Add(facePatch);


            text = drawArea.CreateText(Resources.StringTable.GetString2(35262), new Point3D(0, 0, 0), textHeight);
            text.FontType = drawArea.DefaultTextStyle;
            matrix.SetIdentity();
            matrix.Rotate(new Point3D(0, 0, 0), new Point3D(1, 0, 0), -90.0);
            // A 90 turn about Z after the X turn points this text to -X, and it is moved to x =
            // -3.6; the next block uses -90 and +3.6 for the +X side.
            matrix.Rotate(new Point3D(0, 0, 0), new Point3D(0, 0, 1), 90.0);
            matrix.Translate(-(halfSize + textOffset), 0, 0);
            text.ApplyMatrix(matrix);
            drawObjects.Add(text);
            pickObjects.Add(text);
            text.Label = Resources.StringTable.GetString2(26238);
            facePatch = CreateFacePatch(facePoints);
            facePatch.Label = Resources.StringTable.GetString2(26238);
            facePatch.LineColor.FromSystemColor(keyColor);
            facePatch.ApplyMatrix(matrix);
            facePatch.Transparency = transparency;
            pickObjects.Add(facePatch);

            text = drawArea.CreateText(Resources.StringTable.GetString2(35274), new Point3D(0, 0, 0), textHeight);
            text.FontType = drawArea.DefaultTextStyle;
            matrix.SetIdentity();
            matrix.Rotate(new Point3D(0, 0, 0), new Point3D(1, 0, 0), -90.0);
            matrix.Rotate(new Point3D(0, 0, 0), new Point3D(0, 0, 1), -90.0);
            matrix.Translate(halfSize + textOffset, 0, 0);
            text.ApplyMatrix(matrix);
            drawObjects.Add(text);
            pickObjects.Add(text);
            text.Label = Resources.StringTable.GetString2(26250);
            facePatch = CreateFacePatch(facePoints);
            facePatch.Label = Resources.StringTable.GetString2(26250);
            facePatch.LineColor.FromSystemColor(keyColor);
            facePatch.ApplyMatrix(matrix);
            facePatch.Transparency = transparency;
            pickObjects.Add(facePatch);
            #endregion
            #endregion

            // 创建大开口
            double openingDiameter = halfSize * 2.5;              // 点击的圆直径
            _ = sdCircle.GetCirclePoint(ringSegments, new Point3D(0, 0, 0), openingDiameter - halfSize / 2);

            #region 确定键盘形状，生成并改变面与方块碰撞重叠
            // 去除四面体内部的方块
            // 判断方块是否与面有重合，与六个平面比较
            // 判断点是否在面上通过判断该点到平面的距离，小于容差则判断为面上，不用判断点是否在面范围内，
            // 这是因为图素四面体内部去除重合面后余下的面必为视图上的可旋转面。以下重合面删除判断的一个前提
            RemoveInnerFaces(baseCube);
            #endregion

            #region 将所有图素居中并放大
            int i;
            for (i = 0; i < drawObjects.Count; i++)
            {
                // Texts are recoloured black after creation; every other drawn object keeps its
                // own colour.
                if (drawObjects[i] as sdText != null)
                {
                    drawObjects[i].LineColor.FromSystemColor(System.Drawing.Color.Black);
                }
            }

            // 获得图素包围盒
            boundingBox = drawArea.GetBoundingBox(drawObjects);
            // 调整viewport相机位置
            double extend = 2000;    // extend涨幅量
            double areaWidth = drawArea.ScaleX;
            double areaHeight = drawArea.ClientHeight;
            // The zoom window runs 2000 units past the draw area on every side, from (-2000,
            // -2000) to (ScaleX + 2000, ClientHeight + 2000).
            pView.ZoomWindowPerspective(new Point2D(-extend, -extend), new Point2D(areaWidth + extend, areaHeight + extend));
            #endregion
        }
        /// <summary>
        /// 由四个点生成单个面
        /// </summary>
        sdPolyface CreateFacePatch(Point3DList corners)
        {
            // The corners become the vertices, and one four-vertex face joins them in the order
            // given.
            sdPolyface patch = drawArea.CreatePolyface(corners);
            patch.AddFace(new MeshIndex.Face3d(1, 2, 3, 4));

            patch.ShadedOn = true;
            patch.WireFrameOn = true;
            patch.PenWidth = 1.5f;
            patch.RegenAll();
            patch.PointFallback = false;
            return patch;
        }
        #endregion
        #region 键盘细化 
        internal void RegenerateObjects()
        {
            for (int i = 0; i < drawObjects.Count; i++)
            {
                // Only drawObjects are refreshed; objects held solely in pickObjects are not
                // touched.
                drawObjects[i].ApplyBackgroundColor();
            }
        }

        #endregion
        /// <summary>
        /// 去除polyface类图素内部的方块
        /// 
        /// 判断方块是否与面有重合，与六个平面比较
        /// 判断点是否在面上通过判断该点到平面的距离，小于容差则判断为面上，不用判断点是否在面范围内，
        /// 这是因为图素四面体内部去除重合面后余下的面必为视图上的可旋转面。
        /// </summary>
        void RemoveInnerFaces(sdPolyface baseCube)
        {
            //  1,生成四面体平面列表
            List<sdPlane> planes = new List<sdPlane>();
            // Each plane is fixed by the first three vertices of one face of the base cube, giving
            // one plane per face, at ±3.5 on each axis.
            for (int faceIndex = 0; faceIndex < baseCube.FaceList.Count; faceIndex++)
            {
                sdPlane plane = new sdPlane();
                plane.Set(baseCube.VertexList[baseCube.FaceList[faceIndex].RealIndex[0]], baseCube.VertexList[baseCube.FaceList[faceIndex].RealIndex[1]], baseCube.VertexList[baseCube.FaceList[faceIndex].RealIndex[2]]);
                planes.Add(plane);
            }

            // 判断方块不同面是否与上面重合，不在平面上的面删除。
            for (int objIndex = 0; objIndex < pickObjects.Count; objIndex++)
            {
                // Pick objects that are not polyfaces, such as the texts, give null here and are
                // skipped.
                sdPolyface polyface = (pickObjects[objIndex] as sdPolyface);
                if (polyface != null) // 仅限于polyface
                {
                    // Faces are walked from the last index down, so RemoveAt never shifts a face
                    // that has not been checked yet.
                    for (int faceIndex = polyface.FaceList.Count - 1; faceIndex >= 0; faceIndex--)
                    {
                        for (int vertexIndex = 0; vertexIndex < polyface.FaceList[faceIndex].RealIndex.Length; vertexIndex++)
                        {
                            // A face is dropped when any one of its vertices lies off every cube
                            // plane. Example: a corner cube face at x = 2.1 has vertex (2.1, 2.1,
                            // 2.1), which lies on no ±3.5 plane, so it goes; its face at x = 3.5
                            // lies on the x = 3.5 plane and stays.
                            if (!IsOnAnyPlane(planes, polyface.VertexList[polyface.FaceList[faceIndex].RealIndex[vertexIndex]]))
                            {
                                polyface.FaceList.RemoveAt(faceIndex);
                                // The break leaves the vertex loop at once, because this face
                                // index now names the next face or is out of range.
                                break;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 通过该点到所有平面距离判断该点是否在平面上
        /// </summary>
        bool IsOnAnyPlane(List<sdPlane> planes, Point3D point)
        {
            for (int i = 0; i < planes.Count; i++)
            {
                // Returns at the first plane whose DisFromPlane value is below 1e-6; with an empty
                // list the result is false.
                if (planes[i].DisFromPlane(point) < 0.000001)
                {
                    return true;                // 在平面上
                }
            }
            return false;                     // 不在平面上,
        }

        /// <summary>
        /// 获取包围盒(要转换为屏幕坐标)
        /// </summary>
        public sdBox GetWindowBoundBox()
        {
            sdBox windowBox = new sdBox();

            // Only the two corners are projected, so the result is the window image of min and
            // max, not a box around all eight projected corners. Before BuildNavigator it projects
            // a default sdBox.
            windowBox.min = drawArea.Renderer.GetWindowPoint(boundingBox.min, true);
            windowBox.max = drawArea.Renderer.GetWindowPoint(boundingBox.max, true);
            return windowBox;
        }
        /// <summary>
        /// 平移所有图素
        /// </summary>
        void MoveAll(Point3D offset)
        {
            for (int i = 0; i < drawObjects.Count; i++)
            {
                drawObjects[i].Move(offset);
                // Polyfaces are regenerated after each move; other object types are only moved.
                if (drawObjects[i] as sdPolyface != null)
                {
                    (drawObjects[i] as sdPolyface).RegenAll();
                }
            }
        }
        /// <summary>
        /// 创建大开口
        /// </summary>
        internal void BuildRing()
        {
            // With halfSize 3.5 the outer value is 8.75 and the inner one is 8.75 - 1.75 = 7.0, so
            // the ring's width is set by halfSize / 2.
            double outerDiameter = halfSize * 2.5;
            Point3DList outerPoints = sdCircle.GetCirclePoint(ringSegments, new Point3D(0, 0, 0), outerDiameter);
            Point3DList innerPoints = sdCircle.GetCirclePoint(ringSegments, new Point3D(0, 0, 0), outerDiameter - halfSize / 2);
            List<List<Point2D>> holes = new List<List<Point2D>>();       // 内外边界
            List<Point2D> outerBoundary = new List<Point2D>();
            List<int> indices = new List<int>();                           // 内外边界顶点索引值
            List<Point2D> boundaryPoints = new List<Point2D>();                  // 包含边界索引值的boundary顶点
            // The outer points take the first indices and the inner points follow, the same order
            // in which boundaryPoints is filled, so indices from the triangulation match ring
            // vertex positions.
            int nextIndex = 0;
            for (int i = 0; i < outerPoints.Count; i++)
            {
                indices.Add(nextIndex++);
                outerBoundary.Add(new Point2D(outerPoints[i].x, outerPoints[i].y));
                boundaryPoints.Add(new Point2D(outerPoints[i].x, outerPoints[i].y));            // 记录大圆上的顶点
            }
            Polygon innerPolygon = new Polygon();
            for (int i = 0; i < innerPoints.Count; i++)
            {
                indices.Add(nextIndex++);
                boundaryPoints.Add(new Point2D(innerPoints[i].x, innerPoints[i].y));           // 记录内部小圆上的顶点
                innerPolygon.Add(new Point2D(innerPoints[i].x, innerPoints[i].y));
            }
            // The inner loop is passed as a hole, so the faces cover only the band between the two
            // circles.
            holes.Add(innerPolygon.profile);
            bool triangulated;
            // 生成全为4点凸四边形面
            List<MeshIndex.Face3dDecoy> faces = Polygon.TriangulateCore(true, holes, outerBoundary, indices.ToArray(), false, out triangulated);

            // 生成开口polyface面
            sdPolyface ring = drawArea.CreatePolyface();
            for (int i = 0; i < boundaryPoints.Count; i++)
            {
                // Every vertex sits at z = -halfSize - 1 = -4.5, one unit under the cube's bottom
                // face at -3.5.
                ring.AddVertex(new Point3D(boundaryPoints[i], -halfSize - 1));
            }
            #region 底面带开口，为中间开口添加面
            for (int i = 0; i < faces.Count; i++)
            {
                // Each face is built from four indices of the returned face, so this loop expects
                // four-index faces.
                ring.AddFace(new MeshIndex.Face3d(faces[i].Index[0], faces[i].Index[1], faces[i].Index[2], faces[i].Index[3]));
            }
            #endregion

            ring.ShadedOn = true;
            // The shaded band is drawn without a wireframe; its outlines come from the two circles
            // added below, at the same height and with the same two sizes.
            ring.WireFrameOn = false;
            ring.PointFallback = false;
            drawObjects.Add(ring);

            // Both outline circles get ColorIndex 7 and sit at z = -4.5 with the band.
            sdCircle circle = drawArea.CreateCircle(new Point3D(0, 0, 0), outerDiameter);
            circle.Move(new Point3D(0, 0, -halfSize - 1));
            drawObjects.Add(circle);
            circle.LineColor.ColorIndex = 7;
            circle = drawArea.CreateCircle(new Point3D(0, 0, 0), outerDiameter - halfSize / 2);
            circle.Move(new Point3D(0, 0, -halfSize - 1));
            drawObjects.Add(circle);
            circle.LineColor.ColorIndex = 7;
        }
        /// <summary>
        /// 查找小键盘或小键盘相应方向效果图素
        /// </summary>
        internal norvoTia.External.Rendering.ISelect SelectAt(Point2D point)
        {
            List<norvoTia.External.Rendering.ISelect> candidates = new List<norvoTia.External.Rendering.ISelect>(); 
            for (int i = 0; i < pickObjects.Count; i++)
            {
                // Each pick object is wrapped with the current modelMatrix, so results follow the
                // transform left by the most recent draw call.
                SelectionRenderer selectable = new SelectionRenderer(pickObjects[i], modelMatrix);
                candidates.Add(selectable);
            }
            // The point, the value 5 and the wrapped candidates go to the renderer, and its result
            // is returned as is, with no check here.
            norvoTia.External.Rendering.ISelect selected = drawArea.RenderGraphic.SelectTopObjectPerspectiveOverlay(point, 5, candidates);
            return selected;
        }

        /// <summary>
        /// 视口设置将导航条放置于视口中心， 视口的中心不再是中心对齐，需要转换到左下角对齐
        /// 视口坐标系下绘制vp viewport
        /// </summary>
        public void DrawPerpective(norvoTia.External.Rendering.sdRenderMisc render)
        {
            // Nothing is drawn and no matrix is changed until BuildNavigator has filled
            // drawObjects.
            if (drawObjects.Count > 0)
            {
                double blockCount = 10;
                double ratio = 0.1; // 相比视口比例
                // navSize = 3 * 0.1 * 3.5 = 1.05. With Width 1000, relWidth = 1.05 / 10 * 1000 * 2
                // = 210 and the viewport becomes {0, 0, 1790, 1790}; both sizes come from Width.
                double navSize = 3 * (ratio * halfSize);
                double relWidth = navSize / blockCount * drawArea.Width;
                relWidth *= 2;
                int[] viewport = new int[] { 0, 0, (int)((drawArea.Width - relWidth / 2) * 2), (int)((drawArea.Width - relWidth / 2) * 2), };// OpenGL中坐标原点在左下角
                // The trackball gets the larger of Width and Height with the viewport.
                int viewSize = drawArea.Height;
                if (drawArea.Width > drawArea.Height)
                {
                    viewSize = drawArea.Width;
                }
                drawArea.TrackBall.Setviewport(viewport, viewSize);

                // 物体坐标系矩阵载入，把绘制的图形转换到视口中心所在的位置，转换到中心屏幕坐标下绘制小键盘
                render.PushMatrix();
                // The inverse UCS matrix is flattened into the modelMatrix field and multiplied
                // onto the render stack, and it stays in the field for SelectAt.
                sdMatrix viewMatrix = drawArea.ActiveView.GetUniUCSMatrix();
                viewMatrix = viewMatrix.Inverse();
                sdMatrix.Past4x4to16MatrixOpenGL(viewMatrix.mat, modelMatrix);
                render.MultMatrix16(modelMatrix);
                for (int i = 0; i < drawObjects.Count; i++)
                {
                    sdText text = drawObjects[i] as sdText;
                    if (text != null)
                    {
                        // The direction between two of the text's OCS points is turned by the same
                        // view matrix; the dot with (0, 0, -1) is its negated z, so the text is
                        // drawn only when that z is above 0.2.
                        Point3D normal = text.ocsPoints[2] - text.ocsPoints[3];
                        viewMatrix.TransFormPts(ref normal);
                        double dot = sdMath.Dot(normal, new Point3D(0, 0, -1));
                        if (dot < -0.2)
                        {
                            text.Draw(true);
                        }
                    }
                    else
                    {
                        // Every non-text drawn object is painted whatever the view direction.
                        drawObjects[i].Draw(true);
                    }
                }
                // The hovered key is drawn again at the end, inside the same matrix; texts are
                // left out because they are already handled in the loop.
                if (highlightedObj != null && !(highlightedObj is sdText))
                {
                    highlightedObj.Draw(true);                                                  // 若鼠标处于小图标上，则高亮显示
                }
                // PopMatrix pairs with the PushMatrix above, so the caller's matrix is restored
                // after the widget is drawn.
                render.PopMatrix();
            }
        }

        /// <summary>
        /// 导航条平移，使用视口坐标系的2D坐标，在物体坐标系下绘制，注意变换矩阵的先后顺序
        /// 计算物理坐标和视口中心坐标的平移变换矩阵，使导航条显示在包围盒右上角
        /// </summary>
        internal void DrawInBox(norvoTia.External.Rendering.sdRenderMisc render, sdBox box)
        {
            if (drawObjects.Count > 0)
            {
                double boxWidth = box.GetWidth();
                double ratio = 0.1; // 相比视口比例
                double navSize = 3 * (ratio * halfSize); // 3*(0.1 * axis)
                Point3D upperRight = box.GetUpperRight();
                // Same sizing as DrawPerpective, but the divisor is the box width instead of 10,
                // so the viewport size follows the box passed in.
                double relwidth = navSize / boxWidth * drawArea.Width;
                relwidth *= 2;
                int[] viewport = new int[] { 0, 0, (int)((drawArea.Width - relwidth / 2) * 2), (int)((drawArea.Width - relwidth / 2) * 2), };// OpenGL中坐标原点在左下角
                int viewSize = drawArea.Height;
                if (drawArea.Width > drawArea.Height)
                {
                    viewSize = drawArea.Width;
                }
                drawArea.TrackBall.Setviewport(viewport, viewSize);

                // 物体坐标系矩阵载入，把绘制的图形转换到视口中心所在的位置，转换到中心屏幕坐标下绘制小键盘
                render.PushMatrix();
                sdMatrix viewMatrix = drawArea.ActiveView.GetUniUCSMatrix();
                viewMatrix = viewMatrix.Inverse();
                // After the view inverse, the widget is scaled by 0.1 and moved to navSize inside
                // the box's upper-right corner; e.g. upperRight (100, 80) and navSize 1.05 give a
                // shift of (98.95, 78.95, 0).
                viewMatrix.Scale(ratio, ratio, ratio);
                viewMatrix.Translate(upperRight.x - navSize, upperRight.y - navSize, 0);
                sdMatrix.Past4x4to16MatrixOpenGL(viewMatrix.mat, modelMatrix);
                render.MultMatrix16(modelMatrix);
                for (int i = 0; i < drawObjects.Count; i++)
                {
                    // Unlike DrawPerpective, every drawn object, texts included, is painted with
                    // no facing test and no highlight pass.
                    drawObjects[i].Draw(true);
                }
                render.PopMatrix();
            }
        }

    }
}
