/*
 * Represents a 2D segment through two public endpoint fields and derives from them its slope,
 * length, direction vector, parametric points, projections, side tests, parallel and perpendicular
 * tests, and intersections. Positions along the segment use a parameter t, where GetPoint(0) is
 * StartPoint and GetPoint(1) is EndPoint; GetIpos and MapPointToLinePos turn points back into that
 * parameter, and IsLineOverlap and the perpendicular helpers build on them. Angles come from
 * sdMath.FindAngle on Vec and are shifted in degrees before sdMath.Toradian. Every read of Vec
 * rewrites CachedVector. Serialize writes a version tag and then both endpoints, and Deserialize
 * reads that tag first. The static constructor runs license validation before the type can be
 * used.
 */
using System;
using System.IO;


using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace norvoTia.sdGeometry
{
	/// <summary>
	/// A segment from StartPoint to EndPoint; direction matters for Vec, Angle, side tests and
	/// rotations but not for IsEqual or slope-based parallelism.
	/// </summary>
	[Serializable]
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    public class Line2D
    {
        /// <summary>
        /// Public fields; Start, End and p0 are property views onto these same two fields, so
        /// writing through any of them changes the line.
        /// </summary>
        public Point2D StartPoint;
        public Point2D EndPoint;

        #region LINERATEDPROPERTIES
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ToString()
        {
            // Joins the two point strings with bracket and dash separators; the text comes from
            // Point2D.ToString.
            return "[ " + StartPoint.ToString() + " ]-" + "[ " + EndPoint.ToString();
        }

        /// <summary>
        /// Rise over run from start to end. A vertical line has a zero denominator, so double
        /// division gives an infinity, or NaN when both endpoints coincide.
        /// </summary>
        public double Slope { [MethodImpl(MethodImplOptions.NoInlining)] get { return (EndPoint.y - StartPoint.y) / (EndPoint.x - StartPoint.x); } }

        public Point2D Start { [MethodImpl(MethodImplOptions.NoInlining)] get { return StartPoint; } [MethodImpl(MethodImplOptions.NoInlining)] set { StartPoint = value; } }

        public Point2D End { [MethodImpl(MethodImplOptions.NoInlining)] get { return EndPoint; } [MethodImpl(MethodImplOptions.NoInlining)] set { EndPoint = value; } }

        /// <summary>
        /// A second name for StartPoint, with no matching alias for EndPoint.
        /// </summary>
        public Point2D p0 { [MethodImpl(MethodImplOptions.NoInlining)] get { return StartPoint; } [MethodImpl(MethodImplOptions.NoInlining)] set { StartPoint = value; } }

        /// <summary>
        /// True only when pt matches one of the two endpoints under Point2D.Equal; points strictly
        /// between them are not tested.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ContainPoint(Point2D pt)
        {
            if (StartPoint.Equal(pt) == true || EndPoint.Equal(pt) == true)
                return true;
            return false;
        }

        /// <summary>
        /// Euclidean distance between the endpoints, used as the divisor in GetPointAbs,
        /// MapPointToLine and RotateLine.
        /// </summary>
        public double Length { [MethodImpl(MethodImplOptions.NoInlining)] get { return StartPoint.Distance(EndPoint); } }

        /// <summary>
        /// Reads Vec, so it also overwrites CachedVector as a side effect.
        /// </summary>
        public double Angle { [MethodImpl(MethodImplOptions.NoInlining)] get { return sdMath.FindAngle(this.Vec); } }
        #endregion


        /// <summary>
        /// Last direction vector produced by the Vec getter or stored by its setter or
        /// SetCachedVector.
        /// </summary>
        internal Point2D CachedVector;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal Point2D GetCachedVector()
        {
            return CachedVector;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void SetCachedVector(Point2D value)
        {
            CachedVector = value;
        }

        /// <summary>
        /// The getter always recomputes End minus Start and stores it, so a value assigned through
        /// the setter lasts only until the next read of Vec, Angle or any method that uses Vec.
        /// </summary>
        public Point2D Vec
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { CachedVector = new Point2D(this.EndPoint.X - this.StartPoint.X, this.EndPoint.Y - this.StartPoint.Y); return this.CachedVector; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { CachedVector = value; }
        }

        #region INITFROMPOINTS
        /// <summary>
        /// Degenerate line with both endpoints at the origin, set through the Start and End
        /// properties.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Line2D()
        {
            this.Start = new Point2D(0, 0);
            this.End = new Point2D(0, 0);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Line2D(double x0, double y0, double x1, double y1)
        {
            this.Start = new Point2D(x0, y0);
            this.End = new Point2D(x1, y1);
        }

        /// <summary>
        /// Builds new Point2D instances from a and b through the Point2D(Point2D) constructor
        /// instead of storing the arguments themselves.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Line2D(Point2D a, Point2D b)
        {
            this.StartPoint = new Point2D(a);
            this.EndPoint = new Point2D(b);
        }

        /// <summary>
        /// Builds the endpoints from 3D points through the Point2D(Point3D) constructor.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Line2D(Point3D a, Point3D b)
        {
            this.StartPoint = new Point2D(a);
            this.EndPoint = new Point2D(b);
        }

        #endregion

        #region FUNCTIONS
        /// <summary>
        /// Orientation-independent equality: (A,B) matches both (A,B) and (B,A) under
        /// Point2D.Equal.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsEqual(Line2D ln)
        {
            if ((ln.StartPoint.Equal(StartPoint) == true && ln.EndPoint.Equal(EndPoint) == true) || (ln.StartPoint.Equal(EndPoint) == true && ln.EndPoint.Equal(StartPoint) == true))
                return true;
            return false;
        }

        /// <summary>
        /// Side test against a direction supplied by the caller (bx_ax, by_ay) instead of End minus
        /// Start, with the looser threshold 0.0001. Otherwise it has the same sign convention as
        /// the overload below.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int PositionOnLine(Point2D pt, double bx_ax, double by_ay, out bool TooClose)
        {
            // Ax holds a y difference and Ay an x difference; the determinant below depends on
            // this pairing.
            double Ax, Ay, Bx, By;
            Ax = StartPoint.y - pt.y;
            Ay = StartPoint.x - pt.x;

            Bx = bx_ax;
            By = by_ay;

            // Works out to the negated cross product of the direction with (pt - StartPoint). The
            // threshold applies to this raw value, so it grows with the direction's length and the
            // point's distance.
            double d = (Ax * Bx) - (Ay * By);
            TooClose = false;
            if (Math.Abs(d) < 0.0001) { TooClose = true; return 0; }

            if (d > 0)
                return 1;

            return -1;
        }

        /// <summary>
        /// Reports which side of the infinite line through the endpoints pt lies on: 0 with
        /// TooClose set when nearly collinear, otherwise 1 or -1. Example: Start (0,0), End (1,0),
        /// pt (0,1) gives Ax = -1, Ay = 0, d = -1, so it returns -1 for a point left of the
        /// direction when y points up.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int PositionOnLine(Point2D pt, out bool TooClose)
        {
            double Bx, By, Ax, Ay;
            Bx = EndPoint.x - StartPoint.x;
            By = EndPoint.y - StartPoint.y;

            Ax = StartPoint.y - pt.y;
            Ay = StartPoint.x - pt.x;

            double d = (Ax * Bx) - (Ay * By);
            TooClose = false;
            if (Math.Abs(d) < 1e-08) { TooClose = true; return 0; }

            if (d > 0)
                return 1;

            return -1;
        }

        /// <summary>
        /// Returns the other end of the line when pt is its start. Any pt that is not the start,
        /// including one matching neither end, gets StartPoint.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Point2D GetAlternatePt(Point2D pt)
        {
            if (pt.Equal(StartPoint) == true)
                return EndPoint;
            else
                return StartPoint;
        }

        /// <summary>
        /// Converts a distance along the line into a parameter. Example: Length 10 and t = 2.5 give
        /// GetPoint(0.25).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Point2D GetPointAbs(double t)
        {
            return GetPoint(t / Length);
        }


        /// <summary>
        /// Linear interpolation Start + (End - Start) * t. Values of t outside 0..1 extrapolate
        /// beyond the endpoints.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Point2D GetPoint(double t)
        {
            Point2D vec = new Point2D(End - Start);
            return new Point2D(Start + vec * t);

        }

        /// <summary>
        /// Uses tolerance 1e-6 for both the offset distance and the parameter margin, with the
        /// parallel check enabled.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsLineOverlap(Line2D ln)
        {
            return IsLineOverlap(ln, 0.000001, true);
        }


        /// <summary>
        /// Collinear overlap test. It first requires near-parallel directions (within 0.1 through
        /// IsLineParallelEx) when asked. It then requires ln's start to lie within tol of this
        /// line, and finally compares both of ln's endpoint parameters on this line with the 0..1
        /// range.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsLineOverlap(Line2D ln, double tol, bool CheckForParallel)
        {
            if (CheckForParallel == true && ln.IsLineParallelEx(this, 0.1) == false)
                return false;

            // Only ln.StartPoint is measured, so the test takes ln's collinearity from the
            // parallel check and this single point.
            double d = Math.Abs(this.PerpendicularDist(ln.StartPoint));
            if (d > tol) 
				return false;
			

            // Sorting the two parameters lets the tests below ignore ln's orientation.
            double iposp0 = GetIpos(ln.StartPoint), iposp1 = GetIpos(ln.EndPoint);
            if (iposp0 > iposp1) { double temp = iposp0; iposp0 = iposp1; iposp1 = temp; }

            // Overlap if either end of ln falls within this segment (with tol as slack), or ln
            // spans it entirely. Example: this (0,0)-(10,0) and ln (12,0)-(-2,0) give -0.2 and 1.2
            // after sorting; neither lies inside, but the span covers 0..1, so the result is true.
            if ((iposp0 > (0 - tol) && iposp0 < (1 + tol)) || (iposp1 > (0 - tol) && iposp1 < (1 + tol)) || (iposp0 < 0 && iposp1 > 1))
                return true;

            return false;
        }


        /// <summary>
        /// Parameter of point a along the line, taken from whichever axis has the larger component
        /// of End - Start. This avoids dividing by a small component. Example: Start (0,0), End
        /// (2,10), a (1,5) uses y and gives 0.5. The point is not projected first, so a point off
        /// the line gets the parameter of its coordinate on that one axis.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public double GetIpos(Point2D a)
        {
            Point2D vec = new Point2D(End - Start);
            double ipos;

            // For a zero-length line both components are zero, so the x branch divides by zero and
            // yields NaN or an infinity.
            if (Math.Abs(vec.x) < Math.Abs(vec.y))
                ipos = (a.y - Start.y) / vec.y;
            else
                ipos = (a.x - Start.x) / vec.x;

            return ipos;
        }

        /// <summary>
        /// Translates both endpoints by the vector a through the Start and End properties.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Move(Point2D a)
        {
            Start += a;
            End += a;
        }


        /// <summary>
        /// Unsigned form of PerpendicularDist; IsLineOverlap uses the signed one and takes its
        /// absolute value itself.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public double PerpendicularDistAbs(Point2D pt)
        {
            return Math.Abs(sdMath.PendDistToLine(pt, StartPoint, EndPoint));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public double PerpendicularDist(Point2D pt)
        {
            return sdMath.PendDistToLine(pt, StartPoint, EndPoint);
        }


        /// <summary>
        /// Reverses direction by exchanging the two fields, which flips Vec, Angle and the sign
        /// from PositionOnLine.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SwapPoint()
        {
            Point2D temp = this.Start;
            this.StartPoint = this.EndPoint;
            this.EndPoint = temp;
        }


        /// <summary>
        /// Point at parameter ipos offset by len at 90 degrees to the direction, counterclockwise
        /// when dir is true and clockwise otherwise. len is not made absolute here, so a negative
        /// len lands on the opposite side.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Point2D PerpendicularPoint(double ipos, double len, bool dir)
        {
            double perpAngle = 90.0;
            if (dir == false) perpAngle = -perpAngle;
            double angle = sdMath.FindAngle(this.Vec);
            angle = angle + perpAngle;
            double x, y;
            x = len * Math.Cos(sdMath.Toradian(angle));
            y = len * Math.Sin(sdMath.Toradian(angle));
            Point2D temp = GetPoint(ipos) + new Point2D(x, y);
            return temp;
        }


        /// <summary>
        /// Orthogonal projection onto the infinite line, u = dot(P - S, E - S) / |E - S|^2, left
        /// unclamped so the foot can fall outside the segment. Example: S (0,0), E (4,0), P (1,3)
        /// gives u = 4/16 = 0.25 and returns (1,0). A zero-length line divides 0 by 0 and gives NaN
        /// coordinates.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Point2D MapPointToLine(Point2D Point)
        {
            double Length = this.Length;
            double u = ((Point.X - StartPoint.X) * (EndPoint.X - StartPoint.X) + (Point.Y - StartPoint.Y) * (EndPoint.Y - StartPoint.Y));

            u = u / (Length * Length);

            return new Point2D(StartPoint.X + u * (EndPoint.X - StartPoint.X), StartPoint.Y + u * (EndPoint.Y - StartPoint.Y));
        }


        /// <summary>
        /// Same projection for a 3D point; its z coordinate is ignored.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Point2D MapPointToLine(Point3D Point)
        {
            double Length = this.Length;
            double u = ((Point.x - StartPoint.x) * (EndPoint.x - StartPoint.x) + (Point.y - StartPoint.y) * (EndPoint.y - StartPoint.y));

            u = u / (Length * Length);

            return new Point2D(StartPoint.x + u * (EndPoint.x - StartPoint.x), StartPoint.y + u * (EndPoint.y - StartPoint.y));
        }


        /// <summary>
        /// Projects the point, then converts the foot into a line parameter. For the example above
        /// it returns 0.25.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public double MapPointToLinePos(Point2D Point)
        {
            Point2D p = this.MapPointToLine(Point);
            double r = this.GetIpos(p);

            return r;
        }

        /// <summary>
        /// Perpendicular when the angle reported by sdMath.GetAngleBetween2Vec is within ep of 90
        /// or of 270.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsLinePerpendicular(Line2D ln, double ep)
        {
            double d = 0;
            d = sdMath.GetAngleBetween2Vec(ln.Vec, this.Vec);
            if (Math.Abs(d - 90) <= ep || Math.Abs(d - 270) <= ep)
                return true;

            return false;
        }

        /// <summary>
        /// Slope comparison, which ignores direction, so reversed lines still match. Two exactly
        /// vertical lines are caught first because their slopes are infinite. One vertical line
        /// against a non-vertical one gives an infinite difference and so false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsLineParallel(Line2D ln, double ep)
        {
            if (EndPoint.x - StartPoint.x == 0 && ln.EndPoint.x - ln.StartPoint.x == 0)
                return true;

            if (Math.Abs(this.Slope - ln.Slope) < ep)
                return true;

            return false;
        }


        /// <summary>
        /// Angle-based parallel test that accepts both same-direction (near 0) and
        /// opposite-direction (near 180) vectors. All intersection and overlap methods here call it
        /// with 0.1 unless a tolerance is passed in.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsLineParallelEx(Line2D ln, double ep)
        {
            double d = 0;
            d = sdMath.GetAngleBetween2Vec(ln.Vec, this.Vec);

            if (d <= ep || Math.Abs(d - 180) <= ep)
                return true;

            return false;
        }


        /// <summary>
        /// Optional near-parallel rejection with pt set to the origin. Otherwise the outcome and pt
        /// come from sdMath.SegmentIntersection2D, and its two extra outputs are discarded.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool LineIntersection(Line2D line, out Point2D pt, bool checkParallel)
        {
            if (checkParallel && IsLineParallelEx(line, 0.1))
            {
                pt = new Point2D(0, 0);
                return false;
            }

            double a, b;
            return sdMath.SegmentIntersection2D(this.Start, this.End, line.StartPoint, line.EndPoint, out pt, out a, out b);
        }


        /// <summary>
        /// Same as the overload above, except the parallel rejection always runs.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool LineIntersection(Line2D line, out Point2D pt)
        {
            if (IsLineParallelEx(line, 0.1))
            {
                pt = new Point2D();
                return false;
            }

            double a, b;
            return sdMath.SegmentIntersection2D(this.Start, this.End, line.StartPoint, line.EndPoint, out pt, out a, out b);
        }


        /// <summary>
        /// Also exposes the a and b outputs of sdMath.SegmentIntersection2D. They are set to 0 when
        /// the lines are rejected as parallel.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool LineIntersection(Line2D line, out Point2D pt, out double a, out double b, bool checkParallel)
        {
            if (checkParallel && IsLineParallelEx(line, 0.1))
            {
                a = 0;
                b = 0;
                pt = new Point2D();
                return false;
            }

            return sdMath.SegmentIntersection2D(this.Start, this.End, line.StartPoint, line.EndPoint, out pt, out a, out b);
        }




        /// <summary>
        /// Convenience form that discards a and b from the bounded variant below.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool LineIntersectionLimit(Line2D line, out Point2D pt, bool checkParallel)
        {
            double a = 0;
            double b = 0;
            return LineIntersectionLimit(line, out pt, out  a, out  b, checkParallel);
        }

        /// <summary>
        /// Like LineIntersection but delegates to sdMath.BoundedSegmentIntersection2D, whose
        /// boolean is returned unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool LineIntersectionLimit(Line2D line, out Point2D pt, out double a, out double b, bool checkParallel)
        {
            if (checkParallel && IsLineParallelEx(line, 0.1))
            {
                pt = new Point2D();
                a = 0;
                b = 0;
                return false;
            }

            return sdMath.BoundedSegmentIntersection2D(this.Start, this.End, line.StartPoint, line.EndPoint, out pt, out a, out b);
        }

        /// <summary>
        ///  It returns TRUE incase the lines are not
        ///  parallell, hence the intersection point can always be 
        ///  found.
        ///  Note: The condition that the itersection point must lie with in the 2 line along both
        ///  lines is NOT checked in this routine
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool LineIntersectionLimitTol(Line2D line, out Point2D pt, out double a, out double b, bool checkParallel)
        {
            if (checkParallel && IsLineParallelEx(line, 0.1))
            {
                pt = new Point2D();
                a = 0;
                b = 0;
                return false;
            }

            // The bounded routine's own result is ignored, so any non-parallel pair returns true.
            // Callers must inspect pt, a and b themselves.
            sdMath.BoundedSegmentIntersection2D(this.Start, this.End, line.StartPoint, line.EndPoint, out pt, out a, out b);
            return true;
        }

        /// <summary>
        /// Bounded intersection that also passes the caller's a10x and a10y by reference to
        /// sdMath.BoundedSegmentIntersection2DWithDelta.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool LineIntersectionLimit(Line2D line, out Point2D pt, out double a, out double b, bool checkParallel, ref double a10x, ref double a10y)
        {
            if (checkParallel && IsLineParallelEx(line, 0.1))
            {
                pt = new Point2D();
                a = 0;
                b = 0;
                return false;
            }

            return sdMath.BoundedSegmentIntersection2DWithDelta(this.Start, this.End, line.StartPoint, line.EndPoint, out pt, out a, out b, ref a10x, ref a10y);
        }

        /// <summary>
        /// The parallel check always runs with 0.1. Past it, the result is true regardless of what
        /// SegmentIntersection2D returns, so pt may lie on the extensions of either segment.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool LineIntersectionAtAny(Line2D line, out Point2D pt, out double a, out double b)
        {
            if (IsLineParallelEx(line, 0.1))
            {
                pt = new Point2D(0, 0); a = 0; b = 0;
                return false;
            }

            sdMath.SegmentIntersection2D(this.Start, this.End, line.StartPoint, line.EndPoint, out pt, out a, out b);
            return true;
        }


        /// <summary>
        /// As above, but the parallel rejection is optional.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool LineIntersectionAtAny(Line2D line, out Point2D pt, out double a, out double b, bool CheckParallel)
        {

            if (CheckParallel && IsLineParallelEx(line, 0.1))
            {
                pt = new Point2D(0, 0); a = 0; b = 0;
                return false;
            }

            sdMath.SegmentIntersection2D(this.Start, this.End, line.StartPoint, line.EndPoint, out pt, out a, out b);
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool LineIntersectionAtAny(Line2D line, out Point2D pt)
        {
            double a = 0;
            double b = 0;
            return LineIntersectionAtAny(line, out pt, out a, out b);
        }


        /// <summary>
        /// Caller-chosen parallel tolerance. It also returns false when SegmentIntersection2D
        /// leaves a or b as NaN, which the other AtAny overloads do not check.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool LineIntersectionAtAny(Line2D line, out Point2D pt, out double a, out double b, double tol)
        {
            if (IsLineParallelEx(line, tol))
            {
                pt = new Point2D(0, 0); a = 0; b = 0;
                return false;
            }

            sdMath.SegmentIntersection2D(this.Start, this.End, line.StartPoint, line.EndPoint, out pt, out a, out b);

            if (double.IsNaN(a) || double.IsNaN(b))
                return false;
            return true;
        }

        #region GETNEWLINE
        /// <summary>
        /// New line from this Start with length len, pointing at this line's angle plus angle.
        /// Example: a line at 0 degrees with Rotate(90, 3) gives an end about (0,3) relative to
        /// Start. A negative len points the opposite way.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Line2D Rotate(double angle, double len)
        {
            double Pangle = sdMath.FindAngle(this.Vec);
            Point2D pt; pt = new Point2D();
            Pangle = Pangle + angle;
            // A single wrap brings sums up to one turn outside 0..360 back into range; cos and sin
            // give the same point either way.
            if (Pangle >= 360) Pangle = Pangle - 360;
            else if (Pangle < 0) Pangle = Pangle + 360;

            pt.X = len * Math.Cos(sdMath.Toradian(Pangle));
            pt.Y = len * Math.Sin(sdMath.Toradian(Pangle));

            Line2D line = new Line2D(new Point2D(0, 0), pt);
            line.Move(this.Start);
            return line;
        }

        /// <summary>
        /// Rotates by angle, keeps the current length, and then shifts the result so its start sits
        /// at pos.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Line2D RotateAt(double angle, Point2D pos)
        {
            Line2D ln = this.Rotate(angle, this.Length);
            ln.Move(pos - this.StartPoint);
            return ln;
        }

        /// <summary>
        /// Returns only an offset vector of length |len| perpendicular to the direction, not a
        /// point on or near the line; callers add it to a base point themselves.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Point2D PerpendicularPoint(double len, bool dir)
        {
            len = Math.Abs(len);

            double perpAngle = 90.0;
            if (dir == false) perpAngle = -perpAngle;
            double angle = sdMath.FindAngle(this.Vec);
            angle = angle + perpAngle;
            double x, y;
            angle = sdMath.Toradian(angle);
            x = len * Math.Cos(angle);
            y = len * Math.Sin(angle);
            Point2D temp = new Point2D(0, 0) { x = x, y = y };

            return temp;
        }

        /// <summary>
        /// Same result as PerpendicularPoint(ipos, len, dir), but built through Rotate and Move,
        /// and len is forced positive, so only dir chooses the side.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Point2D PerpendicularPointEx(double ipos, double len, bool dir)
        {
            len = Math.Abs(len);
            double perpAngle = 90.0;
            if (dir == false) perpAngle = -perpAngle;
            //find perpendicular point with relative origin 
            Line2D ln = this.Rotate(perpAngle, len);

            //move to actual origin
            Point2D Mvec = this.GetPoint(ipos) - ln.StartPoint;
            ln.Move(Mvec);
            return ln.EndPoint;
        }

        /// <summary>
        /// Copy shifted sideways by dist at +90 degrees from the direction. A negative dist shifts
        /// to the other side, because Rotate does not take the absolute value of len.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Line2D GetParallelLine(double dist)
        {
            Line2D perpLn = this.Rotate(90, dist);
            Line2D line = new Line2D(this.StartPoint, this.EndPoint);
            line.Move(perpLn.Vec);
            return line;
        }





        /// <summary>
        /// Rotates End about a vertical axis through Start, built from two 3D points that differ
        /// only in z, with sdMatrix. Start lies on the axis and stays put, and the result drops z.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal Line2D RotateAboutVerticalAxis(double dAngle)
        {
            Point3D p;
            Point3D p1;
            sdMatrix mat;

            p = new Point3D(Start.X, Start.Y, 0);
            p1 = new Point3D(Start.X, Start.Y, 10);

            mat = new sdMatrix();
            mat.SetIdentity();
            mat.Rotate(p, p1, dAngle);

            Point3D[] pts = new Point3D[2];
            pts[0] = new Point3D(p);
            pts[1] = new Point3D(End.X, End.Y, 0);

            mat.TransFormPts(pts);

            return new Line2D(new Point2D(pts[0].x, pts[0].Y), new Point2D(pts[1].x, pts[1].Y));
        }

        /// <summary>
        /// Copy of this line translated so that it passes through pt. It is shifted by pt minus the
        /// foot of pt's projection, so direction and length are kept.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Line2D Clone(Point2D pt)
        {
            Line2D newline = new Line2D(StartPoint, EndPoint);
            Point2D p = newline.MapPointToLine(pt);
            newline.Move(pt - p);
            return newline;
        }


        /// <summary>
        /// Like RotateAboutVerticalAxis, but the rotated end is the point at distance len along
        /// this line, so the result has length len. Example: Length 10 and len 4 rotate
        /// GetPoint(0.4).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Line2D RotateLine(double ang, double len)
        {
            Point3D p;
            Point3D p1;
            sdMatrix mat;

            p = new Point3D(Start.X, Start.Y, 0);
            p1 = new Point3D(Start.X, Start.Y, 10);

            mat = new sdMatrix();

            mat.SetIdentity();
            mat.Rotate(p, p1, ang);

            Point3D[] pts = new Point3D[2];
            pts[0] = new Point3D(p);
            pts[1] = new Point3D(this.GetPoint(len / this.Length));

            mat.TransFormPts(pts);

            return new Line2D(new Point2D(pts[0].x, pts[0].Y), new Point2D(pts[1].x, pts[1].Y));
        }

        /// <summary>
        /// Segment from the point at parameter ipos to a point len away on the counterclockwise
        /// (+90 degree) side.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Line2D GetPerpendicularLine(double ipos, double len)
        {
            return new Line2D(this.GetPoint(ipos), this.PerpendicularPoint(ipos, len, true));
        }
        #endregion


        #endregion

        #region SERIAL
        [MethodImpl(MethodImplOptions.NoInlining)]
        public  virtual void Serialize(System.IO.BinaryWriter writer)
        {
            // Version tag 1 precedes the two endpoints, which are written start first. Deserialize
            // needs this order.
            writer.Write(1);
            this.StartPoint.Serialize(writer);
            this.EndPoint.Serialize(writer);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public  virtual void Deserialize(System.IO.BinaryReader reader)
        {

            int ver = reader.ReadInt32();

            // Versions 1 through 4 all end in ReadEndpoints and so read the same layout. Any other
            // tag throws before either endpoint is read.
            switch (ver)
            {
                case 1:
                    ReadEndpoints(reader);
                    break;
                case 2:
                    this.ReadEndpointsFormat2(reader);
                    break;
                case 3:
                    this.ReadEndpointsFormat3(reader);
                    break;

                case 4:
                    this.ReadEndpointsFormat4(reader);
                    break;

                default:
                    throw new System.Exception("Incorrect Serialized Version");
            }
        }

        /// <summary>
        /// Each newer format forwards to the previous one, so all of them read the same two
        /// endpoints.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ReadEndpointsFormat4(System.IO.BinaryReader a)
        {
            this.ReadEndpointsFormat3(a);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ReadEndpointsFormat3(System.IO.BinaryReader a)
        {
            this.ReadEndpointsFormat2(a);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ReadEndpointsFormat2(System.IO.BinaryReader a)
        {
            this.ReadEndpoints(a);
        }

        /// <summary>
        /// Deserializes into the existing StartPoint and EndPoint in the order Serialize wrote
        /// them.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ReadEndpoints(System.IO.BinaryReader a)
        {
            this.StartPoint.Deserialize(a);
            this.EndPoint.Deserialize(a);
        }

        #endregion

        #region LIC
        /// <summary>
        /// Runs once before first use of Line2D. If LicenseManager.Validate throws, the runtime
        /// wraps the error in a TypeInitializationException, and the type cannot be used
        /// afterwards.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static Line2D()
        {
            System.ComponentModel.LicenseManager.Validate(typeof(Line2D));
        }

        #endregion



    }





}
