/*
 * Wraps an IRenderer supplied at construction and exposes its drawing, pen, text, lighting,
 * depth-test, stipple, clipping and matrix calls. Every method passes its arguments unchanged to
 * the IRenderer member of the same name and returns that member's result, with no checks,
 * conversion or state of its own. Because the wrapped renderer is the only instance state, any
 * required order of calls, such as matrix pushes and pops or choosing a pen before drawing, is
 * left to the caller and the renderer. The other part of this partial class validates the type's
 * license once, before first use.
 */
using norvoTia.sdGeometry;
using System.Drawing;

namespace norvoTia.External.Rendering
{
    /// <summary>
    /// Renderer 插件类
    /// </summary>
    public partial class sdRenderMisc
    {
        #region 字段
        /// <summary>
        /// This is the only instance state, and it is assigned only in the constructor, so all
        /// calls through one wrapper reach the same renderer object.
        /// </summary>
        IRenderer _render;
        #endregion

        #region 构造函数
        /// <summary>
        /// 构造Renderer 插件类
        /// </summary>
        public sdRenderMisc(IRenderer d)
        {
            // The reference is stored without a null check; with null, construction succeeds and
            // the first forwarded call throws NullReferenceException.
            _render = d;
        }
        #endregion

        #region 光照效果
        /// <summary>
        /// 两面光照效果
        /// </summary>
        public void SetLightTwoSide(bool sts)
        {
            // Both true and false are passed straight through; this wrapper keeps no record of the
            // current setting.
            _render.SetLightTwoSide(sts);
        }
        #endregion

        #region 开启直线反锯齿

        /// <summary>
        /// 开启直线反锯齿
        /// </summary>
        public void EnableAntiAliaseLine()
        {
            // Repeated enables are forwarded as they come, since nothing here tracks whether
            // anti-aliasing is already on.
            _render.EnableAntiAliaseLine();
        }
        #endregion

        #region 函数 - 关闭直线反锯齿

        /// <summary>
        /// 关闭直线反锯齿
        /// </summary>
        public void DisableAntiAliaseLine()
        {
            // The wrapper does not remember the earlier setting, so a caller restoring it must
            // know it independently.
            _render.DisableAntiAliaseLine();
        }
        #endregion

        #region 函数 - 填充圆形
        /// <summary>
        /// 填充圆形
        /// </summary>
        /// <param name="c">颜色</param>
        /// <param name="center">中心</param>
        /// <param name="radius">半径</param>
        public void FillCircle(System.Drawing.Color c, norvoTia.sdGeometry.Point3D center, double radius)
        {
            // A zero or negative radius is not rejected here; it reaches the renderer unchanged.
            _render.FillCircle(c, center, radius);
        }
        #endregion

        #region 函数 - 绘制椭圆
        /// <summary>
        /// 绘制椭圆
        /// </summary>
        /// <param name="center">中心</param>
        /// <param name="major">主轴</param>
        /// <param name="minor">副轴</param>
        /// <param name="angle">角度</param>
        public void DrawEllipse(norvoTia.sdGeometry.Point3D center, double major, double minor, double angle)
        {
            // Unlike FillEllipse, this call takes no color argument.
            _render.DrawEllipse(center, major, minor, angle);
        }

        #endregion

        #region 函数 - 填充椭圆
        /// <summary>
        /// 填充椭圆
        /// </summary>
        public void FillEllipse(System.Drawing.Color c, norvoTia.sdGeometry.Point3D center, double major, double minor, double angle)
        {
            // Takes the same geometry arguments as DrawEllipse, plus a fill color placed first.
            _render.FillEllipse(c, center, major, minor, angle);
        }
        #endregion

        #region 函数 - 绘制弧线
        /// <summary>
        /// 绘制弧线
        /// </summary>
        /// <param name="ctr">中心</param>
        /// <param name="startAng">开始角度</param>
        /// <param name="endAng">结束角度</param>
        /// <param name="radius">半径</param>
        public void DrawArc(norvoTia.sdGeometry.Point3D ctr, double startAng, double endAng, double radius)
        {
            // The order is center, start angle, end angle, radius, kept when forwarding; the angle
            // range is not normalized here.
            _render.DrawArc(ctr, startAng, endAng, radius);
        }
        #endregion

        #region 函数 - 绘制文字

        /// <summary>
        /// 点阵文字
        /// </summary>
        /// <param name="text">字符串</param>
        /// <param name="pos">位置</param>
        public void DrawBitmapText(string text, norvoTia.sdGeometry.Point3D pos)
        {
            // The two-argument form maps to the renderer overload without a justification
            // argument.
            _render.DrawBitmapText(text, pos);
        }

        /// <summary>
        /// 点阵文字
        /// </summary>
        /// <param name="text">点阵</param>
        /// <param name="pos">位置</param>
        /// <param name="just">方式</param>
        public void DrawBitmapText(string text, norvoTia.sdGeometry.Point3D pos, TextJustification just)
        {
            // The three-argument call selects the renderer overload that takes a TextJustification
            // at compile time.
            _render.DrawBitmapText(text, pos, just);
        }
        #endregion

        #region 函数 - 选择笔
        /// <summary>
        /// 选择笔
        /// </summary>
        public void SelectPen(System.Drawing.Color color, double lineWidth)
        {
            // Overload resolution picks the IRenderer overload with the same parameter list, here
            // without a line type.
            _render.SelectPen(color, lineWidth);
        }

        /// <summary>
        /// 选择笔
        /// </summary>
        public void SelectPen(ILineType line, System.Drawing.Color color, double lineWidth, double lineTypeScale)
        {
            // This is the fullest overload, adding a line-type scale to the line type, color and
            // width.
            _render.SelectPen(line, color, lineWidth, lineTypeScale);
        }

        /// <summary>
        /// 选择笔
        /// </summary>
        public void SelectPen(ILineType line, System.Drawing.Color color, double lineWidth)
        {
            // Same as the four-argument form but without a scale, which is left to the renderer's
            // overload.
            _render.SelectPen(line, color, lineWidth);
        }
        #endregion

        #region 函数 - 复制矩阵
        /// <summary>
        /// 复制矩阵
        /// </summary>
        public void PushMatrix()
        {
            // Nothing here pairs or counts pushes against PopMatrix calls.
            _render.PushMatrix();
        }

        #endregion

        #region 函数 - 撤销矩阵

        /// <summary>
        /// 撤销矩阵
        /// </summary>
        public void PopMatrix()
        {
            // Forwarded even if no PushMatrix passed through this wrapper, because no count is
            // kept.
            _render.PopMatrix();
        }

        #endregion

        #region 函数 - 打开深度测试
        /// <summary>
        /// 打开深度测试
        /// </summary>
        public void EnableDepthTest()
        {
            // No previous setting is saved, so this class cannot restore the earlier depth-test
            // state.
            _render.EnableDepthTest();
        }
        #endregion

        #region 函数 - 设置颜色
        /// <summary>
        /// 设置颜色
        /// </summary>
        public void SetColor(Color color)
        {
            // Color here is System.Drawing.Color from the using directive, the same type the other
            // members write out in full.
            _render.SetColor(color);
        }

        #endregion

        #region 函数 - 关闭深度测试
        /// <summary>
        /// 关闭深度测试
        /// </summary>
        public void DisableDepthTest()
        {
            // This is the counterpart of EnableDepthTest and is a plain forward.
            _render.DisableDepthTest();
        }
        #endregion

        #region 函数 - 清除矩阵

        /// <summary>
        /// 清除矩阵
        /// </summary>
        public void LoadIdentity()
        {
            _render.LoadIdentity();
        }
        #endregion

        #region 函数 - 从数据读取矩阵

        /// <summary>
        /// 从数据读取矩阵
        /// </summary>
        public void LoadMatrix(double[] mat)
        {
            // The array goes through without a length check; how many elements are read depends on
            // the renderer.
            _render.LoadMatrix(mat);
        }
        #endregion

        #region 函数 - 反向矩阵读取点数据
        /// <summary>
        /// 反向矩阵
        /// </summary>
        public norvoTia.sdGeometry.Point3D GetWorldPointCurrent(norvoTia.sdGeometry.Point3D point)
        {
            // The renderer's point is returned directly, with no transformation or caching here.
            return _render.GetWorldPointCurrent(point);
        }

        #endregion

        #region 函数 - 填充多边形
        /// <summary>
        /// 填充多边形
        /// </summary>
        public void FillPolygon(System.Drawing.Color c, norvoTia.sdGeometry.Point3DList point)
        {
            // The list reference is passed on without being copied here; an empty or null list is
            // not checked.
            _render.FillPolygon(c, point);
        }

        #endregion

        #region 函数 - 矩阵缩放

        /// <summary>
        /// 矩阵缩放
        /// </summary>
        public void Scale(double x, double y, double z)
        {
            // Factors are forwarded in x, y, z order; zero factors are not rejected.
            _render.Scale(x, y,z);
        }
        #endregion

        #region 函数 - 绘制折线段
        /// <summary>
        /// 绘制折线段
        /// </summary>
        public void DrawPolyline(norvoTia.sdGeometry.Point3DList point, bool closed)
        {
            // The closed flag passes through unchanged, so this wrapper never adds a closing point
            // itself.
            _render.DrawPolyline(point, closed);
        }

        #endregion

        #region 函数 - 平移矩阵
        /// <summary>
        /// 平移矩阵
        /// </summary>
        public void Translate(double x, double y, double z)
        {
            _render.Translate(x, y,z);
        }
        #endregion

        #region 函数 - 绘制文字

        /// <summary>
        /// 绘制文字
        /// </summary>
        public void DrawText(norvoTia.sdGeometry.Point3D pt, string text, double height, double angle)
        {
            // The position comes first here, while DrawBitmapText takes the text first; each order
            // is kept when forwarding.
            _render.DrawText(pt, text, height, angle);
        }

        #endregion

        #region 函数 - 返回窗体坐标点
        /// <summary>
        /// 返回窗体坐标点
        /// </summary>
        public norvoTia.sdGeometry.Point3D GetWindowPoint(norvoTia.sdGeometry.Point3D point, bool UpdateCurrentMatrix)
        {
            // This wrapper holds no matrix, so whatever UpdateCurrentMatrix does happens entirely
            // in the renderer.
            return _render.GetWindowPoint(point, UpdateCurrentMatrix);
        }
        #endregion

        #region 函数 - 获取窗体坐标范围
        /// <summary>
        /// 获取窗体坐标范围
        /// </summary>
        public void GetViewport(int[] viewportA)
        {
            // Because this method returns void, viewport values can come back only through the
            // array passed in, and its size is not checked here.
            _render.GetViewport(viewportA);
        }
        #endregion

        #region 函数 - 获取像素大小

        /// <summary>
        /// 获取像素大小
        /// </summary>
        public double GetPixelSize()
        {
            return _render.GetPixelSize();
        }

        #endregion

        #region 函数 - 获取当前矩阵
        /// <summary>
        /// 获取当前矩阵
        /// </summary>
        public double[] GetCurrentMatrix()
        {
            // The array reference is returned as received; no copy is made here.
            return _render.GetCurrentMatrix();
        }
        #endregion

        #region 函数 - 绘制线段数据
        /// <summary>
        /// 绘制线段数据
        /// </summary>
        public void DrawLines(norvoTia.sdGeometry.Point3DList point)
        {
            _render.DrawLines(point);
        }

        #endregion

        #region 函数 - 球形公告板

        /// <summary>
        /// 球形公告板
        /// </summary>
        public void BillboardSpherical()
        {
            _render.BillboardSpherical();
        }

        #endregion

        #region 函数 - 绘制直线
        /// <summary>
        /// 绘制直线
        /// </summary>
        public void DrawLine(norvoTia.sdGeometry.Point3D a, norvoTia.sdGeometry.Point3D b)
        {
            _render.DrawLine(a, b);
        }
        #endregion

        #region 函数 - 关闭灯光
        /// <summary>
        /// 关闭灯光
        /// </summary>
        public void DisableLight()
        {
            _render.DisableLight();
        }
        #endregion

        #region 函数 - 打开多边形点画
        /// <summary>
        /// 打开多边形点画
        /// </summary>
        public void EnablePolygonStipple()
        {
            _render.EnablePolygonStipple();
        }
        #endregion

        #region 函数 - 关闭多边形点画
        /// <summary>
        /// 关闭多边形点画
        /// </summary>
        public void DisablePolygonStipple()
        {
            _render.DisablePolygonStipple();
        }

        #endregion

        #region 函数 - 设置填充点位图

        /// <summary>
        /// 设置填充点位图
        /// </summary>
        public void SetPolystipple(byte[] pattern)
        {
            // Pattern bytes are forwarded unchanged, with no length check.
            _render.SetPolystipple(pattern);
        }

        #endregion

        #region 函数 - 消除所有截面
        /// <summary>
        /// 消除所有截面
        /// </summary>
        public void DisableAllClippingPlane()
        {
            // This class has no matching call to enable a clipping plane.
            _render.DisableAllClippingPlane();
        }
        #endregion

        #region 函数 - 绘制圆形
        /// <summary>
        /// 绘制圆形
        /// </summary>
        public void DrawCircle(norvoTia.sdGeometry.Point3D center, double radius)
        {
            _render.DrawCircle(center, radius);
        }
        #endregion

        #region 函数 - 绘制直线

        /// <summary>
        /// 绘制直线
        /// </summary>
        public void DrawLineEx(norvoTia.sdGeometry.Point3D a, norvoTia.sdGeometry.Point3D b)
        {
            // This method and DrawLine take the same two points; they differ only in which
            // renderer member receives them.
            _render.DrawLineEx(a, b);
        }

        #endregion

        #region 函数 - 填充矩形

        /// <summary>
        /// 填充矩形 
        /// </summary>
        public void FillRect(System.Drawing.Color c, double x, double y, double width, double height)
        {
            // The rectangle is an x, y origin with width and height and no z value, unlike the
            // Point3D-based shapes.
            _render.FillRect(c, x, y, width, height);
        }
        #endregion

        #region 函数 - 打开灯光
        /// <summary>
        /// 打开灯光
        /// </summary>
        public void EnableLight()
        {
            _render.EnableLight();
        }
        #endregion

        #region 函数 - 绘制点

        /// <summary>
        /// 绘制点
        /// </summary>
        public void DrawPoint(norvoTia.sdGeometry.Point3D vert, float PointSize)
        {
            // Point size is a float, while most sizes elsewhere in this class are double.
            _render.DrawPoint(vert, PointSize);
        }
        #endregion

        #region 函数 - 设置绘制线宽
        /// <summary>
        /// 设置绘制线宽
        /// </summary>
        public void SetLineWidth(float width)
        {
            // Width is a float here, whereas SelectPen takes a double width.
            _render.SetLineWidth(width);
        }
        #endregion

        #region 函数 - 乘以4x4矩阵
        /// <summary>
        /// 乘以4x4矩阵
        /// </summary>
        public void MultMatrix44(double[,] matrixUCS)
        {
            // Takes a two-dimensional array, while MultMatrix16 and LoadMatrix take flat arrays;
            // dimensions are not checked.
            _render.MultMatrix44(matrixUCS);
        }

        #endregion

        #region 函数 - 绘制选择
        /// <summary>
        /// 绘制选择
        /// </summary>
        public void DrawNetSelectionLine(norvoTia.sdGeometry.Point2D c_down, norvoTia.sdGeometry.Point2D c_last, System.Drawing.Color FillColor, System.Drawing.Color LineColor,
    bool Fill = false, double lineWidth = 1, int Transparent = 100)
        {
            // When arguments are omitted, the call site supplies Fill false, lineWidth 1 and
            // Transparent 100, and all seven values are then forwarded in order.
            _render.DrawNetSelectionLine(c_down, c_last, FillColor, LineColor, Fill, lineWidth, Transparent);
        }

        #endregion

        #region 函数 - 乘以16元素矩阵

        /// <summary>
        /// 乘以16元素矩阵
        /// </summary>
        public void MultMatrix16(double[] matrixUCS)
        {
            // This is the flat-array form of MultMatrix44, and its length is not checked here.
            _render.MultMatrix16(matrixUCS);
        }
        #endregion

    }
}
