using System;
using System.Collections.Generic;

namespace norvoTia.sdGeometry
{
    /// <summary>
    /// A plane affine map fitted to pairs of points: each Add gives a point and the place it must
    /// go to, and Transform maps other points with the least-squares affine map of all the pairs
    /// (exact when the pairs are related by an affine map, as for a scaled rectangle).
    /// </summary>
    public class Transform2D
    {
        List<Point2D> sources = new List<Point2D>();
        List<Point2D> targets = new List<Point2D>();

        public void Add(Point2D from, Point2D to)
        {
            sources.Add(from);
            targets.Add(to);
        }

        public Point2DList Transform(Point2DList points)
        {
            // x' = m[0] x + m[1] y + m[2],  y' = m[3] x + m[4] y + m[5]
            double[] m = Fit();
            Point2DList ret = new Point2DList(points.Count);
            for (int i = 0; i < points.Count; i++)
            {
                Point2D p = points[i];
                ret.Add(new Point2D(m[0] * p.x + m[1] * p.y + m[2], m[3] * p.x + m[4] * p.y + m[5]));
            }
            return ret;
        }

        /// <summary>
        /// Solves the normal equations of the fit with Cramer's rule. With fewer than three pairs
        /// not on one line the linear part is undetermined, so the map is then the mean shift of
        /// the pairs (the identity when there are none).
        /// </summary>
        double[] Fit()
        {
            int n = sources.Count;
            double sxx = 0, sxy = 0, syy = 0, sx = 0, sy = 0;
            double sux = 0, suy = 0, su = 0, svx = 0, svy = 0, sv = 0;
            for (int i = 0; i < n; i++)
            {
                Point2D s = sources[i];
                Point2D t = targets[i];
                sxx += s.x * s.x; sxy += s.x * s.y; syy += s.y * s.y; sx += s.x; sy += s.y;
                sux += t.x * s.x; suy += t.x * s.y; su += t.x;
                svx += t.y * s.x; svy += t.y * s.y; sv += t.y;
            }
            double det = sdMatrix.Determinant3x3(sxx, sxy, sx, sxy, syy, sy, sx, sy, n);
            if (n < 3 || Math.Abs(det) < 1e-12 * Math.Max(1.0, sxx * syy))
            {
                double dx = n == 0 ? 0 : (su - sx) / n;
                double dy = n == 0 ? 0 : (sv - sy) / n;
                return new double[] { 1, 0, dx, 0, 1, dy };
            }
            return new double[]
            {
                sdMatrix.Determinant3x3(sux, sxy, sx, suy, syy, sy, su, sy, n) / det,
                sdMatrix.Determinant3x3(sxx, sux, sx, sxy, suy, sy, sx, su, n) / det,
                sdMatrix.Determinant3x3(sxx, sxy, sux, sxy, syy, suy, sx, sy, su) / det,
                sdMatrix.Determinant3x3(svx, sxy, sx, svy, syy, sy, sv, sy, n) / det,
                sdMatrix.Determinant3x3(sxx, svx, sx, sxy, svy, sy, sx, sv, n) / det,
                sdMatrix.Determinant3x3(sxx, sxy, svx, sxy, syy, svy, sx, sy, sv) / det,
            };
        }
    }
}
