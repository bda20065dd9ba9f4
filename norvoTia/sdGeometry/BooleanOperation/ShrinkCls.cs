using System.ComponentModel;

namespace norvoTia.sdGeometry.BooleanOperation
{
    /// <summary>
    /// 特殊定义的用于进行合并分割等操作的墙
    /// </summary>
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    public class ShrinkCls
    {
        /// <summary>
        /// line
        /// </summary>
        public Line2D line;
        /// <summary>
        /// dist
        /// </summary>
        public double dist;
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="ln"></param>
        /// <param name="d"></param>
        public ShrinkCls(Line2D ln, double d)
        {
            // Holds a line together with a distance value and does no checking of either.
            this.line = ln;
            this.dist = d;
        }
        /// <summary>
        /// 许可验证
        /// </summary>
        static ShrinkCls()
        {
            LicenseManager.Validate(typeof(ShrinkCls));
        }
    }

}
