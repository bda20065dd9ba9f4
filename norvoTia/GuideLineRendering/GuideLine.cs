/*
 * Draws a dashed guide line from a fixed anchor point toward the cursor, using the orthogonal
 * projection that the active viewport computes, and measures how far a point lies from that guide.
 * Draw stores the projected point in ProjectedPoint, so that field only reflects the cursor passed
 * to the most recent Draw call.
 */
using Licensing3;
using System.ComponentModel;
using norvoTia.Main;
using norvoTia.sdGeometry;
using norvoTia.View;
using norvoTia.External.Rendering;

namespace GuideLineRendering {
    /// <summary>
    /// 实体但又不是真实的绘图对象，覆盖在图形上的一个镜像
    /// </summary>
    [LicenseProvider(typeof(LicenseKeyProvider))]
    internal class GuideLine : XorObj
    {
        /// <summary>
        /// 水平垂直极轴悬浮点
        /// </summary>
        public Point3D AnchorPoint;
        public sdDrawArea OwnerDrawArea;
        /// <summary>
        /// 绘制时的位置，缓存
        /// </summary>
        public Point3D ProjectedPoint;

        static GuideLine()
        {
            // Runs once per type before first use; if the license cannot be granted, the exception
            // from the type initializer leaves the class unusable.
            LicenseManager.Validate(typeof(GuideLine));
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="drawArea"></param>
        /// <param name="anchor"></param>
        public GuideLine(sdDrawArea drawArea, Point3D anchor)
        {
            AnchorPoint = new Point3D(0, 0, 0);
            ProjectedPoint = new Point3D(0, 0, 0);
            OwnerDrawArea = drawArea;
            AnchorPoint = anchor;
        }

        /// <summary>
        /// 获得与任意点向水平垂直极轴线的垂直距离
        /// </summary>
        /// <param name="pt"></param>
        /// <returns>返回与任意点向水平垂直极轴线的垂直距离</returns>

        public double DistanceTo(Point3D pt)
        {
            // Uses whichever viewport is active at call time, so the same point can give a
            // different distance after the active view changes.
            sdViewport view = OwnerDrawArea.ActiveView;
            return view.GetOrthoDistance(AnchorPoint, pt);
        }

        public void Draw(IRenderer renderer, Point3D cursor)
        {
            sdViewport view = OwnerDrawArea.ActiveView;
            Point3D pt = view.GetOrthoPoint(AnchorPoint, cursor);
            ProjectedPoint = pt;
            // The drawn segment is made of two points taken from the anchor-to-projection line at
            // parameters -1000 and 1000, not of the anchor and projected point themselves.
            Line3D line = new Line3D(AnchorPoint, pt);
            Point3DList list = new Point3DList();
            list.Add(line.GetPoint(-1000));
            list.Add(line.GetPoint(1000));
            renderer.DisableLight();
            renderer.Set2DColor(new float[] { 1, 1, 1 });
            short factor = 0x3333;
            int width = 1;
            // Stippling is switched on and off through the draw area's own renderer, not the
            // renderer argument, and is disabled right after the line so it does not carry over to
            // later drawing.
            OwnerDrawArea.Renderer.EnableLineStipple();
            OwnerDrawArea.Renderer.SetLineStipple(width, factor);
            renderer.DrawLine(list, false);
            OwnerDrawArea.Renderer.DisableLineStipple();
        }
    }
}
