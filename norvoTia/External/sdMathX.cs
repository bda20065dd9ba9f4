/*
 * Numeric helpers for 2D geometry. The sorts order float and double lists in place. The
 * intersection methods work in float, double, decimal or rational precision, and each solves a0 +
 * Ua·(a10x, a10y) = b0 + Ub·(b1 − b0) for both parameters, with the first line's direction
 * supplied as a10x, a10y. The two pattern generators build one line from pt, walk a dash pattern
 * across pairs of parameter limits, and append the output to the caller's lists. ConverPoints
 * turns flat x,y pairs into 3D points.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace norvoTia.External
{
    public class sdMathX
    {
        /// <summary>
        /// Ascending bubble sort in place. It always makes n full passes with no early exit, so it
        /// does n·(n−1) comparisons. An empty or one-element list is left unchanged. For example,
        /// {3,1,2} becomes {1,2,3} after the first pass.
        /// </summary>
        public static void SortDoubleList(List<double> dList)
        {
            int n = dList.Count;
            double tmp = 0;

            for (int i = 0; i < n; i++)
            {
                // j stops at n − 2 so that j + 1 stays in range. After pass i, the largest i + 1
                // values are in their final places at the end.
                for (int j = 0; j < n - 1; j++)
                {
                    if (dList[j] > dList[j + 1])
                    {
                        tmp = dList[j];
                        dList[j] = dList[j + 1];
                        dList[j + 1] = tmp;
                    }
                }
            }
        }

        /// <summary>
        /// Float overload of the same in-place bubble sort.
        /// </summary>
        public static void SortDoubleList(List<float> dList)
        {
            int n = dList.Count;
            float tmp = 0;

            for (int i = 0; i < n; i++)
            {
                for (int j = 0; j < n - 1; j++)
                {
                    if (dList[j] > dList[j + 1])
                    {
                        tmp = dList[j];
                        dList[j] = dList[j + 1];
                        dList[j + 1] = tmp;
                    }
                }
            }
        }

        /// <summary>
        /// Float solve that recovers Ua from the x coordinate, so a10x must be nonzero. Ub's
        /// denominator is the 2D cross product of the two directions. It is zero for parallel
        /// lines, which gives an infinite or NaN result rather than an exception.
        /// </summary>
        public static void LineIntersection2D_a10xNotEqualTo0(ref sdGeometry.Point3D a0, ref sdGeometry.Point3D a1, ref sdGeometry.Point3D b0, ref sdGeometry.Point3D b1, out float Ua, out float Ub, ref float a10x, ref float a10y)
        {
            float xab = (float)(b1.x - b0.x);
            // Example: a0 (0,0), direction (2,0), b0 (1,−1), b1 (1,1). The numerator is (−1)·2 −
            // 1·0 = −2 and the denominator is 0·0 − 2·2 = −4, so Ub = 0.5. Then pX = 1 and Ua =
            // 0.5, which is the point (1,0).
            Ub = (float)((b0.y - a0.y) * a10x - (b0.x - a0.x) * a10y) / (float)(xab * a10y - (b1.y - b0.y) * a10x);
            float pX = (float)(xab * Ub + b0.x);
            Ua = (float)(pX - a0.x) / a10x;
        }

        /// <summary>
        /// Counterpart that recovers Ua from the y coordinate, for a first line with no x
        /// component. It needs a10y to be nonzero.
        /// </summary>
        public static void LineIntersection2D_a10xEqualTo0(ref sdGeometry.Point3D a0, ref sdGeometry.Point3D a1, ref sdGeometry.Point3D b0, ref sdGeometry.Point3D b1, out float Ua, out float Ub, ref float a10x, ref float a10y)
        {
            Ub = (float)((b0.y - a0.y) * a10x - (b0.x - a0.x) * a10y) / (float)((b1.x - b0.x) * a10y - (b1.y - b0.y) * a10x);
            float pY = (float)((b1.y - b0.y) * Ub + b0.y);
            Ua = (float)((pY - a0.y) / a10y);
        }

        /// <summary>
        /// Point2D overload of the same y-based solve.
        /// </summary>
        public static void LineIntersection2D_a10xEqualTo0(ref sdGeometry.Point2D a0, ref sdGeometry.Point2D a1, ref sdGeometry.Point2D b0, ref sdGeometry.Point2D b1, out float Ua, out float Ub, ref float a10x, ref float a10y)
        {
            Ub = (float)((b0.y - a0.y) * a10x - (b0.x - a0.x) * a10y) / (float)((b1.x - b0.x) * a10y - (b1.y - b0.y) * a10x);
            float pY = (float)((b1.y - b0.y) * Ub + b0.y);
            Ua = (float)((pY - a0.y) / a10y);
        }

        public static void LineIntersection2D(ref sdGeometry.Point3D a0, ref sdGeometry.Point3D a1, ref sdGeometry.Point3D b0, ref sdGeometry.Point3D b1, out double Ua, out double Ub, ref double a10x, ref double a10y)
        {
            Ub = (double)((b0.y - a0.y) * a10x - (b0.x - a0.x) * a10y) / (double)((b1.x - b0.x) * a10y - (b1.y - b0.y) * a10x);

            // An a10x within 1e-7 of zero is treated as a vertical line, so Ua is taken from y.
            // Dividing by a tiny a10x would amplify error.
            if (Math.Abs(a10x) <= 1e-7)
            {
                double pY = (double)((b1.y - b0.y) * Ub + b0.y);
                Ua = (double)((pY - a0.y) / (a10y));
            }
            else
            {
                double pX = (double)((b1.x - b0.x) * Ub + b0.x);
                Ua = (double)((pX - a0.x) / (a10x));
            }
        }

        /// <summary>
        /// Decimal solve that returns the intersection point, with z copied from b0.z.
        /// </summary>
        public static sdGeometry.Point3DEx LineIntersection2DEx(ref sdGeometry.Point3DEx a0, ref sdGeometry.Point3DEx a1, ref sdGeometry.Point3DEx b0, ref sdGeometry.Point3DEx b1, out decimal Ua, out decimal Ub, ref decimal a10x, ref decimal a10y)
        {
            // These differences and axy are computed outside the try, so an overflow here reaches
            // the caller.
            decimal xab = b1.x - b0.x;
            decimal yab = b1.y - b0.y;
            decimal axy = (xab) * a10y - (yab) * a10x;
            sdGeometry.Point3DEx P = new sdGeometry.Point3DEx();
            try
            {
                decimal val = (b0.y - a0.y) * a10x - (b0.x - a0.x) * a10y;
                // Parallel lines make axy zero, and decimal division then throws instead of
                // producing infinity. That throw lands in the catch below.
                Ub = val / axy;

                P.x = xab * Ub + b0.x;
                P.y = yab * Ub + b0.y;
                P.z = b0.z;

                // Ua is divided by the larger-magnitude direction component. This keeps the
                // divisor away from zero unless both components are zero.
                if(Math.Abs(a10x) < Math.Abs(a10y)) 
                {
                    Ua = (P.y - a0.y) / (a10y);
                }
                else
                {
                    Ua = (P.x - a0.x) / (a10x);
                }
                return P;
            }
            catch
            {
                // The bare catch handles any exception from the try, including decimal overflow.
                // Both parameters get this fixed value, and P is returned with whatever fields
                // were set before the throw.
                Ub = 792281625142643375935439503.4m;
                Ua = 792281625142643375935439503.4m;
                return P;
            }
        }

        /// <summary>
        /// Same steps as the decimal version, in Rational arithmetic and with no catch. Whatever
        /// Rational does on a zero axy goes straight to the caller.
        /// </summary>
        public static sdGeometry.Point3DRat LineIntersection2DEx(ref sdGeometry.Point3DRat a0, ref sdGeometry.Point3DRat a1, ref sdGeometry.Point3DRat b0, ref sdGeometry.Point3DRat b1, out Mathematics.RationalNumbers.Rational Ua, out Mathematics.RationalNumbers.Rational Ub, ref Mathematics.RationalNumbers.Rational a10x, ref Mathematics.RationalNumbers.Rational a10y)
        {
            Mathematics.RationalNumbers.Rational xab = b1.x - b0.x;
            Mathematics.RationalNumbers.Rational yab = b1.y - b0.y;
            Mathematics.RationalNumbers.Rational axy = (xab) * a10y - (yab) * a10x;
            sdGeometry.Point3DRat P = new sdGeometry.Point3DRat();
            Mathematics.RationalNumbers.Rational val = (b0.y - a0.y) * a10x - (b0.x - a0.x) * a10y;
            Ub = val / axy;

            P.x = xab * Ub + b0.x;
            P.y = yab * Ub + b0.y;
            P.z = b0.z;

            if (Mathematics.RationalNumbers.Rational.Abs(a10x) < Mathematics.RationalNumbers.Rational.Abs(a10y))
            {
                Ua = (P.y - a0.y) / (a10y);
            }
            else
            {
                Ua = (P.x - a0.x) / (a10x);
            }
            return P;
        }
         

        /// <summary>
        /// Double solve returning the point, with z taken from b0. It uses the same 1e-7 test on
        /// a10x to choose the axis for Ua.
        /// </summary>
        public static sdGeometry.Point3D LineIntersection2DEx(ref sdGeometry.Point3D a0, ref sdGeometry.Point3D a1, ref sdGeometry.Point3D b0, ref sdGeometry.Point3D b1, out double Ua, out double Ub, ref double a10x, ref double a10y)
        {
            Ub = (double)((b0.y - a0.y) * a10x - (b0.x - a0.x) * a10y) / (double)((b1.x - b0.x) * a10y - (b1.y - b0.y) * a10x);
            sdGeometry.Point3D P = new sdGeometry.Point3D();
            P.x = (b1.x - b0.x) * Ub + b0.x;
            P.y = (b1.y - b0.y) * Ub + b0.y;
            P.z = b0.z;
            if (Math.Abs(a10x) <= 1e-7)
            {
                Ua = (double)((P.y - a0.y) / (a10y));
            }
            else
            {
                Ua = (double)((P.x - a0.x) / (a10x));
            }
            return P;
        }

        /// <summary>
        /// Overload taking flat coordinates, with the direction passed by value.
        /// </summary>
        public static void LineIntersection2D(double a0x, double a0y, double a1x, double a1y, double b0x, double b0y, double b1x, double b1y, 
            out double Ua, out double Ub, double a10x, double a10y)
        {
            Ub = (double)((b0y - a0y) * a10x - (b0x - a0x) * a10y) / (double)((b1x - b0x) * a10y - (b1y - b0y) * a10x);

            if (Math.Abs(a10x) <= 1e-7)
            {
                double pY = (double)((b1y - b0y) * Ub + b0y);
                Ua = (double)((pY - a0y) / (a10y));
            }
            else
            {
                double pX = (double)((b1x - b0x) * Ub + b0x);
                Ua = (double)((pX - a0x) / (a10x));
            }
        }        

        /// <summary>
        /// Turns a dash pattern d into output along one line, for each [start, end] pair in limits.
        /// Positive entries are dashes, negative entries are gaps, and zero entries are dots.
        /// </summary>
        public static void GeneratePatternLineExt(List<float> d, float[] pt, List<float> points, List<float> pts, List<float> limits)
        {
            if (limits.Count == 0)
                return;
            System.Collections.ArrayList p = new System.Collections.ArrayList();
            sdGeometry.Point2DX[] qq = new sdGeometry.Point2DX[2];
            // This loop runs exactly once and builds the line from (pt[0], pt[1]) to (pt[3],
            // pt[4]). pt[2] is not read, but pt must hold at least five values.
            for (int i = 0; i < qq.Length - 1; i++)
            {
                qq[i] = new sdGeometry.Point2DX(pt[0], pt[1]);
                qq[i + 1] = new sdGeometry.Point2DX(pt[3], pt[4]);
                sdGeometry.Line3DX L = new sdGeometry.Line3DX(qq[i], qq[i + 1]);
                p.Add(L);
            }

            sdGeometry.Line3DX line = (p[0] as sdGeometry.Line3DX);
            float len = (float)Math.Sqrt(Math.Pow((line.p0.x - line.p1.x), 2) + Math.Pow((line.p0.y - line.p1.y), 2));

            // With no pattern, each limit pair sends both of its ends to GetPointEx on points. A
            // trailing unpaired limit is skipped.
            if (d.Count <= 0)
            {
                for (int q = 0; q < limits.Count - 1; q += 2)
                {
                    line.GetPointEx(limits[q], points);
                    line.GetPointEx(limits[q + 1], points);
                }
            }
            else
            {
                float[] pattern = new float[d.Count];
                float sum = 0;
                for (int sp = 0; sp < pattern.Length; sp++)
                {
                    // Dividing by len puts pattern lengths in the same parameter units as limits.
                    // sum is then one full period in those units.
                    pattern[sp] = d[sp] / len;
                    sum += Math.Abs(pattern[sp]);
                }
                if (sum <= 0)//for some errors being caused due to zero pattern.
                    return;
                float x0 = line.p0.x, y0 = line.p0.y, x2 = line.m.x, y2 = line.m.y;
                for (int q = 0; q < limits.Count - 1; q += 2)
                {
                    // The walk starts at the period boundary at or before limits[q], so the dash
                    // phase stays tied to the start of the line. Dashes are not clipped, so the
                    // first and last ones can extend past the limits. Example with len 1, d {0.5,
                    // −0.25} and limits {1, 2}: sum is 0.75 and p0 is 1. The walk yields the dash
                    // 0.75→1.25, the gap 1.25→1.5, then the dash 1.5→2.0, where it stops.
                    int p0 = (int)(limits[q] / sum);
                    float sta = 0;
                    float end = 0;
                    end = p0 * sum;
                    sta = end;

                    // Because sum is positive, every full pass of the for loop advances end by
                    // sum, so this loop terminates.
                    while (end < limits[q + 1])
                    {
                        for (int l = 0; l < pattern.Length; l++)
                        {
                            end += Math.Abs(pattern[l]);
                            if (pattern[l] >= 0)//this is for holes.
                            {
                                // A zero-length entry gives a single point, which goes to pts
                                // instead of points.
                                if (sta == end)
                                    line.GetPointEx(end, pts);
                                else
                                {
                                    // Each dash is stored as four floats (x, y at sta, then x, y
                                    // at end), computed as p0 + m·t.
                                    points.Add(x0 + x2 * sta); points.Add(y0 + y2 * sta); points.Add(x0 + x2 * end); points.Add(y0 + y2 * end);
                                }
                                // The break leaves only the for loop. end has already reached the
                                // limit, so the while test then fails too. Gaps skip this check
                                // and leave it to the while condition.
                                if (end >= limits[q + 1])
                                    break;
                            }
                            sta = end;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same walk as GeneratePatternLineExt. Here len comes from line.Length, and dash ends are
        /// produced through GetPointEx.
        /// </summary>
        public static void GeneratePatternLineExtEx(List<float> d, float[] pt, ref List<float> points, ref List<float> pts, List<float> limits)
        {
            if (limits.Count == 0)
                return;
            System.Collections.ArrayList p = new System.Collections.ArrayList();
            sdGeometry.Point2DX[] qq = new sdGeometry.Point2DX[2];
            for (int i = 0; i < qq.Length - 1; i++)
            {
                qq[i] = new sdGeometry.Point2DX(pt[0], pt[1]);
                qq[i + 1] = new sdGeometry.Point2DX(pt[3], pt[4]);
                sdGeometry.Line3DX L = new sdGeometry.Line3DX(qq[i], qq[i + 1]);
                p.Add(L);
            }

            sdGeometry.Line3DX line = (p[0] as sdGeometry.Line3DX);
            float len = (line.Length);

            if (d.Count <= 0)
            {
                for (int q = 0; q < limits.Count - 1; q += 2)
                {
                    line.GetPointEx(limits[q], points);
                    line.GetPointEx(limits[q + 1], points);
                }
            }
            else
            {
                float[] pattern = new float[d.Count];
                float sum = 0;
                for (int sp = 0; sp < pattern.Length; sp++)
                {
                    pattern[sp] = d[sp] / len;
                    sum += Math.Abs(pattern[sp]);
                }
                if (sum <= 0)//for some errors being caused due to zero pattern.
                    return;
                for (int q = 0; q < limits.Count - 1; q += 2)
                {
                    int p0 = (int)(limits[q] / sum);
                    float sta = 0;
                    float end = 0;
                    end = p0 * sum;
                    sta = end;

                    while (end < limits[q + 1])
                    {
                        for (int l = 0; l < pattern.Length; l++)
                        {
                            end += Math.Abs(pattern[l]);
                            if (pattern[l] >= 0)//this is for holes.
                            {
                                if (sta == end)
                                    line.GetPointEx(end, pts);
                                else
                                {
                                    // Unlike the direct coordinate math in GeneratePatternLineExt,
                                    // both dash ends go through GetPointEx into points.
                                    line.GetPointEx(sta, points); line.GetPointEx(end, points);
                                }
                                if (end >= limits[q + 1])
                                    break;
                            }
                            sta = end;
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Reads dList as x,y pairs and adds one Point3D per pair, with z set to elevetion. The
        /// count must be even, because an odd count makes dList[i + 1] out of range.
        /// </summary>
        public static void ConverPoints(List<float> dList, sdGeometry.Point3DList points, double elevetion)
        {
            for (int i = 0; i < dList.Count; i += 2)
            {
                points.Add(new sdGeometry.Point3D(dList[i], dList[i + 1], elevetion));
            }
        }
    }
}
