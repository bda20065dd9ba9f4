/*
 * PolygonRecord caches a polygon's area and an interior point so that sorting and containment
 * tests do not recompute them. AreaComparer orders records by Area for List.Sort. IsSameAs
 * compares two records by area before falling back to the costlier polygon comparison.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using norvoTia.sdGeometry.BooleanOperation;
using PolygonRecords;

namespace PolygonRecords
{
    /// <summary>
    /// 计算的辅助类，目的在于生成封闭的多边形
    /// </summary>
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    class PolygonRecord
    {
        #region property

        public double Area;
        public norvoTia.sdGeometry.Point2D InternalPoint;
        public norvoTia.sdGeometry.Polygon Polygon;
        public bool IsMarked;
        #endregion

        #region method
        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="area"></param>
        /// <param name="internalPoint"></param>
        /// <param name="polygon"></param>
        public PolygonRecord(double area, norvoTia.sdGeometry.Point2D internalPoint, norvoTia.sdGeometry.Polygon polygon)
        {
            this.Area = area;
            this.InternalPoint = internalPoint;
            this.Polygon = polygon;
        }
        /// <summary>
        /// 许可验证
        /// </summary>
        static PolygonRecord()
        {
            // Validation runs once, before the first record is created; a failure makes the type
            // unusable.
            LicenseManager.Validate(typeof(PolygonRecord));
        }
        public bool IsSameAs(PolygonRecord other)
        {
            // The area check is a cheap early exit: areas differing by more than 0.000001 are
            // never equal, and only close areas go on to Polygon.IsEqual.
            double num = 0.000001;
            if (Math.Abs(other.Area - this.Area) > num)
            {
                return false;
            }
            return other.Polygon.IsEqual(this.Polygon);
        }
        #endregion
    }
}

namespace PolygonComparers
{
    using PolygonRecord = PolygonRecords.PolygonRecord;
    /// <summary>
    /// 同样是一个辅助类
    /// </summary>
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    class AreaComparer : IComparer<PolygonRecord>
    {
        #region property
        /// <summary>
        /// Selects which branch of Compare runs; with the default false, larger areas sort first.
        /// </summary>
        public bool Descending;
        #endregion

        #region method
        /// <summary>
        /// 许可验证
        /// </summary>
        static AreaComparer()
        {
            LicenseManager.Validate(typeof(AreaComparer));
        }
        /// <summary>
        /// 比较函数，返回大于小于等于用于快速排序
        /// </summary>
        /// <param name="o1"></param>
        /// <param name="o2"></param>
        /// <returns></returns>
        int IComparer<PolygonRecord>.Compare(PolygonRecord o1, PolygonRecord o2)
        {
            // Equal areas compare as 0 in either direction,
            // and Descending = true actually puts smaller areas first.
            if (this.Descending)
            {
                if (o1.Area > o2.Area)
                {
                    return 1;
                }
                // Records with the same area are treated as equal.
                if (o1.Area == o2.Area)
                {
                    return 0;
                }
                return -1;
            }
            else
            {
                if (o1.Area < o2.Area)
                {
                    return 1;
                }
                if (o1.Area == o2.Area)
                {
                    return 0;
                }
                return -1;
            }
        }
        #endregion
    }

}
