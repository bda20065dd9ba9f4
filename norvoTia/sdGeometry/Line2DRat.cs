/*
 * Models a 2D line segment with exact rational endpoints and offers equality, parametric points,
 * side-of-line tests, projection, intersection, offsets, rotation and binary persistence. Most
 * queries are parametric: GetIpos maps a point to t, where 0 is StartPoint and 1 is EndPoint, and
 * GetPoint, MapPointToLine and IsLineOverlap build on that value. Every intersection overload ends
 * in one shared formula that yields Ub along the other segment and Ua along this one; the instance
 * overloads can first screen out parallel lines with IsLineParallelEx, since that formula divides
 * by their cross term. Angle-based operations go through doubles, sdMath and sdMatrix, so their
 * results are no longer exact rationals. Start and End are property views of the public fields
 * StartPoint and EndPoint, and each read of Vec rewrites cachedVector.
 */
using System;
using Mathematics.RationalNumbers;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.Drawing;
using norvoTia.sdGeometry;
using System.IO;

namespace norvoTia.sdGeometry
{
    /// <summary>
    /// The license attribute works with the static constructor at the end of the class, which
    /// validates it before the type is first used.
    /// </summary>
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    public class Line2DRat
    {
        /// <summary>
        /// Creates a zero-length segment at the origin, so both endpoints coincide until they are
        /// assigned.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Line2DRat()
        {
            Start = new Point2DRat(0, 0);
            End = new Point2DRat(0, 0);
        }

        /// <summary>
        /// Each endpoint is built through a Point2DRat constructor from the argument rather than
        /// stored as the argument itself.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Line2DRat(Point2DRat a, Point2DRat b)
        {
            StartPoint = new Point2DRat(a);
            EndPoint = new Point2DRat(b);

        }

        /// <summary>
        /// Builds the 2D endpoints from 3D points through Point2DRat's constructor.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Line2DRat(Point3DRat a, Point3DRat b)
        {
            StartPoint = new Point2DRat(a);
            EndPoint = new Point2DRat(b);
        }

        //------------------------Public Functions --------------------------------

        //-------------------------------------------------------------------------
        /// <summary>
        /// check All the parameters..ie.. 
        /// both points are equal
        /// </summary>
        /// <param name="ln"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsEqual(Line2DRat ln)
        {
            // Direction does not matter: (0,0)-(1,1) and (1,1)-(0,0) compare equal, because both
            // the same-order and the swapped pairing are tested.
            if ((ln.StartPoint.Equal(this.StartPoint) && ln.EndPoint.Equal(this.EndPoint)) || (ln.StartPoint.Equal(this.EndPoint) && ln.EndPoint.Equal(this.StartPoint)))
            {
                return true;
            }
            return false;
        }

        //-------------- Geneal functions

        /// <summary>
        /// Returns the point diametrically opposite to given Point on the line.
        /// </summary>
        /// <param name="pt"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Point2DRat GetAlternatePt(Point2DRat pt)
        {
            // Any point that is not equal to StartPoint yields StartPoint, even a point that is
            // not on the segment at all.
            if (pt.Equal(StartPoint)) return EndPoint;
            else return StartPoint;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Point2DRat GetPoint(Rational t)
        {
            // Parametric point Start + (End - Start) * t: t = 0 gives Start, t = 1 gives End, t =
            // 0.5 the midpoint, and values outside [0,1] extend beyond the ends.
            var v = new Point2DRat(End - Start);
            return new Point2DRat(Start + v * t);
        }
        //-----------Line Functions
        /// <summary>
        /// Check the cross products of two lines. 
        /// Touch point is false EXCEPT...Line Overlap
        /// </summary>
        /// <param name="ln"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsLineOverlap(Line2DRat ln)
        {
            // Projects both endpoints of ln onto this segment's parameter axis; only the
            // projections are compared, not whether ln is collinear.
            Rational Ipos1 = GetIpos(ln.StartPoint);
            Rational Ipos2 = GetIpos(ln.EndPoint);
            // Sorting makes Ipos1 the smaller value, so the straddle test below only has to check
            // one ordering.
            if (Ipos1 > Ipos2)
            {
                Rational temp = Ipos1;
                Ipos1 = Ipos2;
                Ipos2 = temp;
            }
            // check cross points
            if ((Ipos1 > 0 && Ipos1 < 1) ||
                (Ipos2 > 0 && Ipos2 < 1) ||
                (Ipos1 < 0 && Ipos2 > 1))
            {
                // Reached when an end of ln projects strictly inside (0,1) or when ln's projection
                // spans the whole segment, such as -1 and 2; projections of 1 and 2 only touch the
                // end and give false.
                return true;
            }
            return false;
        }
        /// <summary>
        /// function to find whether the point lies on the line
        /// </summary>
        /// <param name="pt"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsOnLine(Point2DRat pt)
        {
            // Zero from PositionOnLine means a zero cross product, so the point is collinear with
            // the infinite line, not necessarily between the endpoints.
            int val = PositionOnLine(pt);
            if (val == 0)
            {
                return true;
            }
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int PositionOnLine(Point2DRat pt)
        {
            // These deltas are the segment's direction; the overload below accepts them
            // precomputed.
            Rational bx_ax = EndPoint.x - StartPoint.x;
            Rational by_ay = EndPoint.y - StartPoint.y;

            Rational ay_py = StartPoint.y - pt.y;
            Rational ax_px = StartPoint.x - pt.x;
            // Sign of the cross product of the direction and the offset to pt. For (0,0)-(4,0) and
            // pt (2,3): ay_py = -3, ax_px = -2, result = -3*4 - (-2)*0 = -12, so the method
            // returns -1.
            Rational result = ay_py * bx_ax - ax_px * by_ay;

            if (result == 0) return 0;
            if (result > 0)
            {
                // right side
                return 1;
            }
            else
            {
                // left side
                return -1;
            }
        }

        /// <summary>
        /// Same test as above, but the caller passes End - Start as bx_ax and by_ay, so a loop over
        /// many points against one line avoids recomputing them.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int PositionOnLine(Point2DRat pt, Rational bx_ax, Rational by_ay)
        {
            Rational ay_py = StartPoint.y - pt.y;
            Rational ax_px = StartPoint.x - pt.x;
            Rational result = ay_py * bx_ax - ax_px * by_ay;

            if (result == 0) return 0;
            if (result > 0)
            {
                // right side
                return 1;
            }
            else
            {
                // left side
                return -1;
            }
        }

        /// <summary>
        /// Computes the cross point of a line with a point.
        /// </summary>
        /// <param name="a"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Rational GetIpos(Point2DRat a)
        {
            // Projection parameter of a onto the line: 0 at StartPoint and 1 at EndPoint,
            // unbounded outside. For a line (0,0)-(4,0) and a = (2,3): mag = 2*4 = 8, magSq = 16,
            // result 0.5. magSq and the direction are both taken from the current Start/End.
            Rational magSq = Rational.Pow(Start.x - End.x, 2) + Rational.Pow(Start.y - End.y, 2);
            // GetUnscaledIpos gives the dot product of (a - StartPoint) with the direction;
            // dividing by the squared length turns it into the parameter t.
            Rational mag = GetUnscaledIpos(a);
            Rational Ipos = mag / magSq;
            return Ipos;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal Rational GetUnscaledIpos(Point2DRat a)
        {
            // Direction End - Start; the result is not normalized, which is why GetIpos divides by
            // the squared length.
            Point2DRat direction = EndPoint - StartPoint;
            Rational mag = (a.x - StartPoint.x) * direction.x + (a.y - StartPoint.y) * direction.y;
            return mag;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Move(Point2DRat a)
        {
            // Translates both endpoints by the same vector a, so length and direction stay
            // unchanged.
            Start += a;
            End += a;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public double PerpendicularDist(Point2DRat pt)
        {
            // Converts all three points to their double form before delegating, so this result is
            // a double rather than an exact rational.
            return sdMath.PendDistToLine(pt.To2D, StartPoint.To2D, EndPoint.To2D);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SwapPoint()
        {
            // Point2DRat is a value type, since the intersection methods assign an out parameter
            // of that type field by field, so tempPt holds a copy that survives the reassignment.
            Point2DRat tempPt = Start;
            StartPoint = EndPoint;
            EndPoint = tempPt;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Point2DRat PerpendicularPoint(double ipos, double len, bool dir)
        {
            // dir true turns +90 degrees from the segment's angle and false turns -90; a negative
            // len puts the point on the opposite side, because cos and sin are scaled by it.
            double turnAng = 90;
            if (dir == false) turnAng = -turnAng;
            double ang = sdMath.FindAngle(Vec.To2D);
            ang = ang + turnAng;
            double x, y;
            double r = sdMath.Toradian(ang);
            x = len * Math.Cos(r);
            y = len * Math.Sin(r);
            // The perpendicular offset is added to the point at parameter ipos along the segment.
            Point2DRat pt = GetPoint(ipos) + new Point2DRat(x, y);
            return pt;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public Point2DRat MapPointToLine(Point2DRat Point)
        {
            // u is the projection parameter of Point. For (0,0)-(4,0) and (2,3), u = 0.5 and the
            // result is the foot of the perpendicular, (2,0).
            Rational u = GetIpos(Point);
            return new Point2DRat(StartPoint.X + u * (EndPoint.X - StartPoint.X), StartPoint.Y + u * (EndPoint.Y - StartPoint.Y));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Point2DRat MapPointToLine(Point3DRat Point)
        {
            // Converts the 3D point with To2DRat and projects it with the 2D overload.
            return MapPointToLine(Point.To2DRat);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Rational MapPointToLinePos(Point2DRat Point)
        {
            // The projected point lies on the line, so this returns the same parameter that
            // GetIpos gives for the original point.
            Point2DRat map_pt = MapPointToLine(Point);
            return GetIpos(map_pt);
        }

        /// <summary>
        /// checks only the slope
        /// </summary>
        /// <param name="ln"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsLineParallelEx(Line2DRat ln)
        {
            // dont check normal parallel
            if ((StartPoint.x - EndPoint.x) != 0 && (ln.StartPoint.x - ln.EndPoint.x) != 0)
            {
                // slope is 0 means horizontal line
                if (Slope == ln.Slope)
                {
                    // Both segments are non-vertical here, so Slope is a real quotient for each of
                    // them and not the vertical-line value.
                    return true;
                }
                else if (ln.Slope != 0)
                {

                    // This comparison is made only when ln's slope is non-zero.
                    if (Slope == ln.Slope.Inverse)
                    {
                        return true;
                    }
                }
            }
            else if ((StartPoint.x - EndPoint.x) == 0 && (ln.StartPoint.x - ln.EndPoint.x) == 0)
            {
                // Both segments are vertical; their slopes are never compared. A vertical segment
                // paired with a non-vertical one falls through to false.
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gives a position along the Line at which the intersection occurs.
        /// 
        /// http://stackoverflow.com/a/8510520/2538
        /// http://stackoverflow.com/a/5176210/2538
        /// http://pastebin.com/qvNhsFM5 ..StackOverFlow Solution
        /// </summary>
        /// <param name="a0"></param>
        /// <param name="a1"></param>
        /// <param name="b0"></param>
        /// <param name="b1"></param>
        /// <param name="silang"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool LineIntersection(Point2DRat a0, Point2DRat a1, Point2DRat b0, Point2DRat b1,
            out Point2DRat silang, out Rational Ua, out Rational Ub)
        {
            // we omit test for zero in the denominator for sake of permormance
            // Make sure those conditions are checked before this function is called

            Ub = ((b0.y - a0.y) * (a1.x - a0.x) - (b0.x - a0.x) * (a1.y - a0.y)) /
                ((b1.x - b0.x) * (a1.y - a0.y) - (b1.y - b0.y) * (a1.x - a0.x));

            // The candidate point is b0 + (b1 - b0) * Ub, the point at parameter Ub on the
            // infinite line through b.
            silang.x = (b1.x - b0.x) * Ub + (b0.x);
            silang.y = (b1.y - b0.y) * Ub + (b0.y);
            // Ua is taken from whichever coordinate of a has a non-zero extent: y in general, x
            // when a is horizontal.
            if (a1.y != a0.y) // for avoiding zero problem.
            {
                Ua = (silang.y - a0.y) / (a1.y - a0.y);
            }
            else
            {
                Ua = (silang.x - a0.x) / (a1.x - a0.x);
            }
            // Both bounds are inclusive, so a meeting at a segment end counts. For a (0,0)-(4,0)
            // and b (2,-1)-(2,1): Ub = -4 / -8 = 0.5, silang = (2,0), a is horizontal so Ua = 2/4
            // = 0.5, and the result is true.
            if ((Ub >= 0 && Ub <= 1) && (Ua >= 0 && Ua <= 1))
            {
                return true;
            }
            return false;

        }

        /// <summary>
        /// Same computation as LineIntersection, but only Ub decides the result, so this tests the
        /// infinite line through a against segment b.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool LineIntersectionLimit(Point2DRat a0, Point2DRat a1, Point2DRat b0, Point2DRat b1,
            out Point2DRat silang, out Rational Ua, out Rational Ub)
        {
            // we omit test for zero in the denominator for sake of permormance
            // Make sure those conditions are checked before this function is called

            Ub = ((b0.y - a0.y) * (a1.x - a0.x) - (b0.x - a0.x) * (a1.y - a0.y)) /
                ((b1.x - b0.x) * (a1.y - a0.y) - (b1.y - b0.y) * (a1.x - a0.x));

            // The point on b at parameter Ub, as in LineIntersection.
            silang.x = (b1.x - b0.x) * Ub + (b0.x);
            silang.y = (b1.y - b0.y) * Ub + (b0.y);
            // for avoid precision problem..pick either x or y. not both
            if (Rational.Abs(a1.x - a0.x) < 0.1)
            {
                // An x extent smaller than 0.1 sends Ua through the y difference instead of the x
                // difference.
                Ua = (silang.y - a0.y) / (a1.y - a0.y);
            }
            else
            {
                Ua = (silang.x - a0.x) / (a1.x - a0.x);
            }

            // Ua is computed and returned but does not affect the result.
            if (Ub >= 0 && Ub <= 1)
            {
                return true;
            }
            return false;

        }


        /// <summary>
        /// pass dx1,dy1 and dx0 and dy0.. so reduces two subtract per inner loop
        /// </summary>
        /// <param name="a0"></param>
        /// <param name="a1"></param>
        /// <param name="b0"></param>
        /// <param name="b1"></param>
        /// <param name="silang"></param>
        /// <param name="Ua"></param>
        /// <param name="Ub"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool LineIntersectionLimit(Point2DRat a0, Point2DRat a1, Point2DRat b0, Point2DRat b1,
            out Point2DRat silang, out Rational Ua, out Rational Ub,
            ref Rational a10x, ref Rational a10y)
        {
            // we omit test for zero in the denominator for sake of permormance
            // Make sure those conditions are checked before this function is called

            Ub = ((b0.y - a0.y) * (a10x) - (b0.x - a0.x) * (a10y)) /
                ((b1.x - b0.x) * (a10y) - (b1.y - b0.y) * (a10x));

            // only validate Ub as Ub need to be checked for next line
            if (Ub < 0 || Ub > 1)
            {
                // Early exit when the crossing is off segment b: Ua, Ub and silang are reset to
                // zero values and the remaining division is skipped.
                Ua = 0;
                Ub = 0;
                silang = new Point2DRat();
                return false;

            }
            // Reached only when Ub is within [0,1]; the point is placed on b at that parameter.
            silang.x = (b1.x - b0.x) * Ub + (b0.x);
            silang.y = (b1.y - b0.y) * Ub + (b0.y);
            // for avoid precision problem..pick either x or y. not both
            if (Rational.Abs(a10x) == 0)
            {
                // The y difference is used only when the caller's x extent is exactly zero.
                Ua = (silang.y - a0.y) / (a10y);
            }
            else
            {
                Ua = (silang.x - a0.x) / (a10x);
            }

            // Unlike the other Limit overload, this one also requires Ua in [0,1], so it returns
            // true only when the crossing lies on both segments.
            if (Ua >= 0 && Ua <= 1)
            {
                return true;
            }
            return false;

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool LineIntersection(Line2DRat line, out Point2DRat pt)
        {
            // Parallel or coincident lines are reported as no intersection with pt at the origin,
            // which keeps them out of the static formula.
            if (IsLineParallelEx(line))
            {
                pt = new Point2DRat(0, 0);
                return false;
            }
            Rational a, b;
            // The static overload returns true only when the crossing lies within both segments.
            return LineIntersection(this.Start, this.End,
                line.StartPoint, line.EndPoint, out pt, out  a, out b);

        }

        /// <summary>
        /// When rejected as parallel, Ua and Ub come back as -1, a value outside the [0,1] range
        /// that a real hit would have.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool LineIntersection(Line2DRat line, ref Point2DRat pt, out Rational a, out Rational b, bool checkParallel)
        {
            // With checkParallel false the caller must ensure the lines are not parallel before
            // the formula runs.
            if (checkParallel && IsLineParallelEx(line))
            {
                pt = new Point2DRat(0, 0);
                a = -1;
                b = -1;
                return false;
            }
            return LineIntersection(this.Start, this.End, line.StartPoint, line.EndPoint, out pt, out  a, out b);
        }

        /// <summary>
        /// Returns true when the infinite line through this segment crosses segment line; a and b
        /// receive Ua and Ub.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool LineIntersectionLimit(Line2DRat line, out Point2DRat pt, out Rational a, out Rational b, bool checkParallel)
        {
            // A parallel rejection reports a and b as 0 and pt at the origin.
            if (checkParallel && IsLineParallelEx(line))
            {
                a = 0;
                b = 0;
                pt = new Point2DRat(0, 0);
                return false;
            }
            return LineIntersectionLimit(this.Start, this.End, line.StartPoint, line.EndPoint, out pt, out  a, out b);
        }

        /// <summary>
        /// The caller passes this segment's End - Start as a10x and a10y; these refs are read and
        /// never assigned here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool LineIntersectionLimit(Line2DRat line, out Point2DRat pt, out Rational a, out Rational b, bool checkParallel,
            ref Rational a10x, ref Rational a10y)
        {
            // A parallel rejection reports a and b as 0 and pt at the origin.
            if (checkParallel && IsLineParallelEx(line))
            {
                a = 0;
                b = 0;
                pt = new Point2DRat(0, 0);
                return false;
            }
            return LineIntersectionLimit(this.Start, this.End, line.StartPoint, line.EndPoint, out pt, out  a, out b,
                ref a10x, ref a10y);
        }

        /// <summary>
        /// Returns true whenever the formula runs, no matter where the crossing falls; a and b
        /// carry Ua and Ub so the caller can judge the segment bounds.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool LineIntersectionAtAny(Line2DRat line, ref Point2DRat pt, ref Rational a, ref Rational b, bool CheckParallel)
        {
            if (CheckParallel && IsLineParallelEx(line))
            {
                // When rejected as parallel, pt, a and b keep the values the caller passed in.
                return false;
            }
            LineIntersection(this.Start, this.End, line.StartPoint, line.EndPoint, out pt, out a, out b);
            return true;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public Line2DRat Rotate(double angle, double len)
        {
            // The segment's current angle, which the 360-degree wrap below treats as degrees.
            double ang = sdMath.FindAngle(Vec.To2D);
            Point2DRat ln;
            ln = new Point2DRat();
            ang += angle;
            // A single wrap step keeps ang within one turn of the range [0,360).
            if (ang >= 360)
            {
                ang -= 360;
            }
            else if (ang < 0)
            {
                ang += 360;
            }

            ln.X = len * Math.Cos(sdMath.Toradian(ang));
            ln.Y = len * Math.Sin(sdMath.Toradian(ang));

            // Builds a vector of length len at the new angle from the origin, then moves it so the
            // result starts at this segment's Start.
            Line2DRat retln = new Line2DRat(
            new Point2DRat(0, 0), ln);
            retln.Move(Start);
            return retln;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal Point2DRat PerpendicularOffsetPoint(double len, bool dir)
        {
            // The absolute value is taken, so only dir chooses the side of the segment.
            len = Math.Abs(len);
            double turnAng = 90;
            if (dir == false) turnAng = -turnAng;
            double ang = sdMath.FindAngle(Vec.To2D);
            ang = ang + turnAng;
            double r = sdMath.Toradian(ang);
            // This is an offset vector measured from the origin, not a point on the segment; the
            // caller adds it to a base point.
            Point2DRat retln = new Point2DRat(len * Math.Cos(r), len * Math.Sin(r));
            return retln;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Point2DRat PerpendicularPointEx(double ipos, double len, bool dir)
        {
            // Unlike PerpendicularPoint, the absolute value of len is used here, so a negative
            // length does not flip the side.
            len = Math.Abs(len);
            double turnAng = 90;
            if (dir == false) turnAng = -turnAng;
            Line2DRat rotatedLine = Rotate(turnAng, len);
            // Rotate's result starts at Start; shifting it by GetPoint(ipos) - Start moves its
            // start onto the point at ipos, and its end is the point returned.
            Point2DRat a = GetPoint(ipos) - rotatedLine.StartPoint;
            rotatedLine.Move(a);
            return rotatedLine.EndPoint;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Line2DRat GetParallelLine(double dist)
        {
            // ln's vector is perpendicular to this segment (+90 degrees) with length dist; a
            // negative dist points to the other side.
            Line2DRat ln = this.Rotate(90, dist);
            // Copies the endpoints, so moving the copy leaves this segment unchanged.
            Line2DRat nln = new Line2DRat(this.StartPoint, this.EndPoint);
            nln.Move(ln.Vec);
            return nln;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal Line2DRat RotateAbout3DAxis(double ang)
        {
            Point3D c, d;
            // c and d share x and y and differ only in z, so the rotation axis is parallel to z
            // through Start and turns points within the XY plane.
            c = new Point3D(Start.X.ToDouble(), Start.Y.ToDouble(), 0);
            d = new Point3D(Start.X.ToDouble(), Start.Y.ToDouble(), 10);
            sdMatrix mtrx;
            mtrx = new sdMatrix();
            mtrx.SetIdentity();
            mtrx.Rotate(c, d, (double)ang);

            Point3D[] pts;
            pts = new Point3D[2];
            // Start lies on the axis, so the first transformed point stays at Start; only End
            // moves.
            pts[0] = new Point3D(c);
            pts[1] = new Point3D(End.X.ToDouble(), End.Y.ToDouble(), 0);

            mtrx.TransFormPts(pts);
            // The rotated endpoints are converted back from doubles, so exact rational values from
            // before are not kept.
            return new Line2DRat(new Point2DRat(pts[0].x, pts[0].Y), new Point2DRat(pts[1].x, pts[1].Y));

        }

        /// <summary>
        /// Same rotation about the axis through Start as RotateAbout3DAxis, but the end is first
        /// placed at distance len from Start along this segment.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Line2DRat RotateLine(double ang, double len)
        {
            Point3D c, d;

            c = new Point3D(Start.X.ToDouble(), Start.Y.ToDouble(), 0);
            d = new Point3D(Start.X.ToDouble(), Start.Y.ToDouble(), 10);

            sdMatrix mtrx;
            mtrx = new sdMatrix();
            mtrx.SetIdentity();
            mtrx.Rotate(c, d, (double)ang);

            Point3D[] pts;
            pts = new Point3D[2];
            pts[0] = new Point3D(c);
            // len / Length is the parameter of the point at distance len from Start, so the
            // rotated line has length len.
            pts[1] = new Point3D((GetPoint(len / Length).To2D));

            mtrx.TransFormPts(pts);
            return new Line2DRat(new Point2DRat(pts[0].x, pts[0].Y), new Point2DRat(pts[1].x, pts[1].Y));
        }

        //-----------------

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void Serialize(BinaryWriter writer)
        {
            // The format is an Int32 version followed by the two points, each written by
            // Point2DRat.Serialize.
            Int32 ver = 1;			//Version
            writer.Write(ver);
            StartPoint.Serialize(writer);
            EndPoint.Serialize(writer);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void Deserialize(BinaryReader reader)
        {
            Int32 ver = reader.ReadInt32();
            // Versions 2 to 4 chain down to ReadPoints, so every accepted version reads the same
            // two points; any other number throws.
            switch (ver)
            {
                case 1: ReadPoints(reader); return;
                case 2: ReadVersion2(reader); return;
                case 3: ReadVersion3(reader); return;
                case 4: ReadVersion4(reader); return;
                default: throw new System.Exception("Not a valid Version to open");
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ReadVersion4(BinaryReader reader)
        {
            ReadVersion3(reader);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ReadVersion3(BinaryReader reader)
        {
            ReadVersion2(reader);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ReadVersion2(BinaryReader reader)
        {
            ReadPoints(reader);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ReadPoints(BinaryReader reader)
        {
            // StartPoint and EndPoint are fields, so Deserialize fills them in place instead of
            // filling a copy.
            StartPoint.Deserialize(reader);
            EndPoint.Deserialize(reader);
        }

        public Rational Slope
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // A vertical segment returns new Rational(0, 0) instead of dividing by zero;
                // IsLineParallelEx checks for vertical segments before comparing slopes.
                if (this.EndPoint.x - this.StartPoint.x == 0)
                {
                    return new Rational(0, 0);
                }
                return (this.EndPoint.y - this.StartPoint.y) / (this.EndPoint.x - this.StartPoint.x);
            }
        }

        /// <summary>
        /// Start and End read and write the public fields StartPoint and EndPoint directly.
        /// </summary>
        public Point2DRat Start
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return StartPoint;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                StartPoint = value;
            }
        }

        public Point2DRat End
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return EndPoint;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                EndPoint = value;
            }
        }

        public Rational Length //get length of line
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // The exact distance between the endpoints; RotateLine divides by it.
                return StartPoint.Distance(EndPoint);
            }
        }

        /// <summary>
        /// Returns the vector most recently stored by Vec's getter or setter or by SetCachedVector.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal Point2DRat GetCachedVector()
        {
            return cachedVector;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void SetCachedVector(Point2DRat value)
        {
            cachedVector = value;
        }

        public Point2DRat Vec
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Each read recomputes End - Start and overwrites cachedVector, so a value stored
                // by the setter lasts only until the next read of Vec.
                cachedVector = new Point2DRat(EndPoint.X - StartPoint.X, EndPoint.Y - StartPoint.Y);
                return cachedVector;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                cachedVector = value;
            }
        }

        //------------------------Private (Memeber) Variables------------------------
        internal Point2DRat cachedVector;
        public Point2DRat StartPoint;
        public Point2DRat EndPoint;
        [MethodImpl(MethodImplOptions.NoInlining)]
        static Line2DRat()
        {
            // Runs once before the type is first used; LicenseManager.Validate throws a
            // LicenseException when no valid license is granted, which blocks any use of the
            // class.
            LicenseManager.Validate(typeof(Line2DRat));
        }
    }
}
