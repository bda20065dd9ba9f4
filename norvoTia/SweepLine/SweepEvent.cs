/*
 * Defines a sweep event that carries an X coordinate, a point and a polygon, plus a comparer that
 * orders events by X alone. IsSameAs treats two events as the same when their X values lie within
 * 1e-06 and their polygons compare equal, and it ignores the stored point. Each type validates its
 * license in a static constructor, so the first use of either type fails without a license.
 */
using System;
using System.Collections.Generic;
using norvoTia.sdGeometry;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace SweepLine
{
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    internal class SweepEvent
    {
        #region Static Elements
        static SweepEvent()
        {
            LicenseManager.Validate(typeof(SweepEvent));
        }
        #endregion
        public double X;
        public norvoTia.sdGeometry.Point2DRat Point;
        public norvoTia.sdGeometry.PolygonRat Polygon;
        public bool IsStart;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SweepEvent(double a, norvoTia.sdGeometry.Point2DRat b, norvoTia.sdGeometry.PolygonRat c)
        {
            X = a;
            Point = b;
            Polygon = c;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsSameAs(SweepEvent other)
        {
            // For example, X values 3.0 and 3.0000005 differ by 5e-07, so they pass this check and
            // the result depends only on the polygons.
            double tolerance = 1e-06;
            if (Math.Abs(other.X - X) > tolerance) return false;
            return other.Polygon.IsEqual(Polygon);
        }

    }
}

namespace SweepComparers
{
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    internal class SweepEventComparer : IComparer<SweepLine.SweepEvent>
    {
        #region Static Elements
        static SweepEventComparer()
        {
            LicenseManager.Validate(typeof(SweepEventComparer));
        }
        #endregion
        public bool Descending = false;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SweepEventComparer()
        {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        int IComparer<SweepLine.SweepEvent>.Compare(SweepLine.SweepEvent x, SweepLine.SweepEvent y)
        {
            // When Descending is set, a larger X compares greater, so a sort puts events in
            // increasing X; the else branch reverses both tests and sorts by decreasing X.
            if (Descending)
            {
                if (x.X > y.X) return 1;
                // Events with equal X return 0 in both orders, so ties compare as equal.
                if (x.X == y.X) return 0;
                return -1;
            }
            else
            {
                if (x.X < y.X) return 1;
                if (x.X == y.X) return 0;
                return -1;
            }
        }
    }
}
