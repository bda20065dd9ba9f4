/*
 * Models a 2D segment or line between two public endpoint fields and answers geometric questions
 * about it: slope, length, point at a parameter, projection, overlap, parallelism, intersection,
 * rotation, offsets and binary persistence. Most calculations use a parameter t where 0 is
 * StartPoint and 1 is EndPoint, obtained through GetPoint and GetIpos. Angle work goes through
 * sdMath.FindAngle and ToradianD with angles in degrees, and intersections are handed to sdMath
 * after a parallel test. The static constructor checks the license before the type can be used,
 * and Serialize and Deserialize share a leading version id.
 */
using System;
using System.Linq;


using System.Drawing;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace norvoTia.sdGeometry
{
    // Class dealing with 2 dimensional lines
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    public class Line2DEx
    {
        public decimal Slope
        {
            // A vertical line has equal x values, so the decimal division throws
            // DivideByZeroException.
            get { return (EndPoint.y - StartPoint.y) / (EndPoint.x - StartPoint.x); }
        }

        // Properties
        public Point2DEx Start { get { return StartPoint; } set { StartPoint = value; } }

        public Point2DEx End { get { return EndPoint; } set { EndPoint = value; } }

        /// <summary>
        /// Zero for coincident endpoints, which makes every method that divides by Length or its
        /// square throw.
        /// </summary>
        public decimal Length { get { return StartPoint.Distance(EndPoint); } }

        public Point2DEx StartPoint;

        public Point2DEx EndPoint;

        /// <summary>
        /// Holds the last vector produced by the Vec getter or stored by its setter.
        /// </summary>
        internal Point2DEx VecBuffer;

        internal Point2DEx GetVecBuffer() {
            return VecBuffer;
        }

        internal void SetVecBuffer(Point2DEx value) {
            VecBuffer = value;
        }

        /// <summary>
        /// The getter recomputes End minus Start on every read and overwrites VecBuffer, so it
        /// always reflects the current endpoints.
        /// </summary>
        public Point2DEx Vec { get { VecBuffer = new Point2DEx(EndPoint.X - StartPoint.X, EndPoint.Y - StartPoint.Y); return VecBuffer; } set { VecBuffer = value; } }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static Line2DEx()
        {
            // LicenseManager.Validate throws a LicenseException when no valid license is found, so
            // the type fails to initialize on first use.
            LicenseManager.Validate(typeof(Line2DEx));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Line2DEx()
        {
            // Both endpoints must be non-null before Move or Deserialize, which act on the
            // existing points.
            Start = new Point2DEx(0, 0);
            End = new Point2DEx(0, 0);
        }

        // Initialize
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Line2DEx(Point2DEx a, Point2DEx b)
        {
            StartPoint = new Point2DEx(a);
            EndPoint = new Point2DEx(b);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Line2DEx(Point3DEx a, Point3DEx b)
        {
            // Builds 2D endpoints from the 3D points; only x and y take part in the later
            // calculations.
            StartPoint = new Point2DEx(a);
            EndPoint = new Point2DEx(b);
        }

        // Check whether the lines are equal
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsEqual(Line2DEx ln)
        {
            // Direction is ignored: a reversed copy of this line counts as equal.
            if ((ln.StartPoint.Equal(StartPoint) == true && ln.EndPoint.Equal(EndPoint) == true)
                || (ln.StartPoint.Equal(EndPoint) == true && ln.EndPoint.Equal(StartPoint) == true))
                return true;
            return false;
        }

        // Get the point that is not the parameter
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Point2DEx GetAlternatePt(Point2DEx pt)
        {
            // Any point that is not StartPoint, including one on neither end, yields StartPoint.
            if (pt.Equal(StartPoint) == true)
                return EndPoint;
            else
                return StartPoint;
        }

        // Get the point at distance t away from the start point
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Point2DEx GetPointAbs(decimal t)
        {
            // Converts an absolute distance into a parameter, e.g. t = 5 on a line of Length 10
            // calls GetPoint(0.5).
            return GetPoint(t / Length);
        }

        // Get the point at pos t 
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Point2DEx GetPoint(decimal t)
        {
            // Values of t outside 0..1 extrapolate along the infinite line, e.g. (0,0)-(10,0) with
            // t = 0.25 gives (2.5,0) and t = 2 gives (20,0).
            Point2DEx v = new Point2DEx(EndPoint - StartPoint);
            return new Point2DEx(StartPoint + v * t);
        }

        // Check whether lines overlap
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsLineOverlap(Line2DEx ln)
        {
            // Only projections onto this line are compared, so the test ignores how far ln lies
            // from it.
            decimal v0 = GetIpos(ln.StartPoint);
            decimal v1 = GetIpos(ln.EndPoint);

            // Ordering the parameters lets the checks below treat [v0, v1] as an interval.
            if (v0 > v1)
            {
                decimal temp = v0;
                v0 = v1;
                v1 = temp;
            }

            // Bounds are strict: an endpoint projecting exactly to 0 or 1 does not count, so v0 =
            // 0 and v1 = 1 returns false, while v0 = -0.5 and v1 = 1.5 passes the third test.
            if ((v0 > 0.00m && v0 < 1.00m) ||
                (v1 > 0.00m && v1 < 1.00m) ||
                (v0 < 0.00m && v1 > 1.00m))
                return true;

            return false;
        }

        // Get parametric value of the pojected point of pt
        [MethodImpl(MethodImplOptions.NoInlining)]
        public decimal GetIpos(Point2DEx a)
        {
            Point2DEx v = new Point2DEx(End - Start);
            decimal l = Length;
            // Dot product of (a - StartPoint) with the direction; dividing by the squared length
            // gives t, e.g. line (0,0)-(10,0) and a = (5,3) give 50 / 100 = 0.5.
            decimal dp = ((a.x - StartPoint.x) * v.x + (a.y - StartPoint.y) * v.y);
            decimal ret = dp / (l * l);
            return ret;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Move(Point2DEx a)
        {
            // Goes through the Start and End setters, so both endpoints shift by the same offset
            // a.
            Start += a;
            End += a;
        }

        // Calculate perpendicular distance
        [MethodImpl(MethodImplOptions.NoInlining)]
        public decimal PerpendicularDist(Point2DEx pt)
        {
            return sdMath.PendDistToLine(pt, StartPoint, EndPoint);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SwapPoint()
        {
            // Reads through Start but writes the fields directly; both refer to the same storage.
            Point2DEx t = Start;
            StartPoint = EndPoint;
            EndPoint = t;
        }

        // Get perpendicular point at ipos on the
        // line in a positive direction
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Point2DEx PerpendicularPoint(decimal ipos, decimal len, bool dir)
        {
            // A dir of true turns the direction by +90 degrees, false by -90; a negative len flips
            // the side again.
            decimal newAng = 90.00m;
            if (dir == false)
                newAng = -newAng;

            decimal ang = sdMath.FindAngle(Vec);
            ang = ang + newAng;

            decimal cs, sn;
            decimal radAng = sdMath.ToradianD(ang);
            cs = (decimal)Math.Cos((double)radAng) * len;
            sn = (decimal)Math.Sin((double)radAng) * len;


            // The offset is added at the point on the line at parameter ipos, which may lie beyond
            // either end.
            Point2DEx result = GetPoint(ipos) + new Point2DEx(cs, sn);
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Point2DEx MapPointToLine(Point2DEx Point)
        {
            // Holds the plain length; squaring it below gives the denominator of the projection
            // parameter.
            decimal LineLengthSqr = this.Length;
            decimal u = ((Point.X - StartPoint.X) * (EndPoint.X - StartPoint.X) + (Point.Y - StartPoint.Y) * (EndPoint.Y - StartPoint.Y));

            u /= (LineLengthSqr * LineLengthSqr);

            // The parameter is not clamped, so the result is the foot of the perpendicular on the
            // infinite line, e.g. (5,3) onto (0,0)-(10,0) gives (5,0).
            return new Point2DEx(StartPoint.X + u * (EndPoint.X - StartPoint.X), StartPoint.Y + u * (EndPoint.Y - StartPoint.Y));
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Point2DEx MapPointToLine(Point3DEx Point)
        {
            decimal LineLengthSqr = this.Length;
            // The z coordinate of Point is ignored.
            decimal u = ((Point.x - StartPoint.x) * (EndPoint.x - StartPoint.x) + (Point.y - StartPoint.y) * (EndPoint.y - StartPoint.y));


            u /= (LineLengthSqr * LineLengthSqr);

            return new Point2DEx(StartPoint.x + u * (EndPoint.x - StartPoint.x), StartPoint.y + u * (EndPoint.y - StartPoint.y));
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public decimal MapPointToLinePos(Point2DEx Point)
        {
            Point2DEx res = MapPointToLine(Point);

            // Equals GetIpos(Point) directly, since projecting first leaves the parameter
            // unchanged.
            return GetIpos(res);
        }

        // Check whether lines are parallel
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsLineParallelEx(Line2DEx ln, decimal ep)
        {
            decimal ang = 0.00m;

            ang = sdMath.GetAngleBetween2Vec(ln.Vec, Vec);
            // ep is in the same degree units as the angle, and results near 180 accept lines
            // pointing in opposite directions as parallel.
            if (ang <= ep || Math.Abs(ang - 180.00m) <= ep)
                return true;

            return false;
        }


        // Get the line intersection point
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool LineIntersection(Line2DEx line, out Point2DEx pt)
        {
            // Uses a fixed tolerance of 0.1; on a parallel result pt is set to (0,0) and the
            // parameters from sdMath are discarded.
            if (IsLineParallelEx(line, 0.1m) == true)
            {
                pt = new Point2DEx(0, 0);
                return false;
            }

            decimal I1, I2;
            return sdMath.LineIntersection(Start, End, line.StartPoint, line.EndPoint, out pt, out I1, out I2);
        }

        // Get the line intersection point
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool LineIntersection(Line2DEx line, ref Point2DEx pt, out decimal a, out decimal b, bool checkParallel)
        {
            // With checkParallel false the angle test is skipped and parallel input is left
            // entirely to sdMath.LineIntersection.
            if (checkParallel == true)
            {
                if (IsLineParallelEx(line, 0.1m) == true)
                {
                    pt = new Point2DEx(0, 0);
                    a = 0.00m;
                    b = 0.00m;
                    return false;
                }
            }
            // pt is passed as out, so the value the caller supplied is overwritten.
            return sdMath.LineIntersection(Start, End, line.StartPoint, line.EndPoint, out pt, out a, out b);
        }

        // Get the line intersection point
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool LineIntersectionLimit(Line2DEx line, out Point2DEx pt, out decimal a, out decimal b, bool checkParallel)
        {
            if (checkParallel == true)
            {
                if (IsLineParallelEx(line, 0.1m) == true)
                {
                    a = 0.00m;
                    b = 0.00m;
                    pt = new Point2DEx(0, 0);
                    return false;
                }
            }
            // Same guard as LineIntersection, but the call goes to sdMath.LineIntersectionLimit.
            return sdMath.LineIntersectionLimit(Start, End, line.StartPoint, line.EndPoint, out pt, out a, out b);
        }
        // Get the line intersection point
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool LineIntersectionLimit(Line2DEx line, out Point2DEx pt, out decimal a, out decimal b,
            bool checkParallel, ref decimal a10x, ref decimal a10y)
        {
            if (checkParallel == true)
            {
                if (IsLineParallelEx(line, 0.1m) == true)
                {
                    a = 0.00m;
                    b = 0.00m;
                    pt = new Point2DEx(0, 0);
                    return false;
                }
            }
            // The extra a10x and a10y references are handed straight through to sdMath.
            return sdMath.LineIntersectionLimit(Start, End, line.StartPoint, line.EndPoint,
                out pt, out a, out b,
                ref a10x, ref a10y);
        }


        // Get the line intersection point at any position
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool LineIntersectionAtAny(Line2DEx line, ref Point2DEx pt, ref decimal a, ref decimal b)
        {
            if (IsLineParallelEx(line, 0.1m) == true)
            {
                // On the parallel path pt, a and b keep the caller's values.
                return false;
            }
            // The result of sdMath is ignored; any non-parallel pair reports true.
            sdMath.LineIntersection(Start, End, line.StartPoint, line.EndPoint, out pt, out a, out b);
            return true;
        }

        // Get the line intersection point at any position
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool LineIntersectionAtAny(Line2DEx line, ref Point2DEx pt, ref decimal a, ref decimal b, decimal tol)
        {
            // Same as the other overload but with a caller-chosen parallel tolerance in degrees.
            if (IsLineParallelEx(line, tol) == true)
            {
                return false;
            }
            sdMath.LineIntersection(Start, End, line.StartPoint, line.EndPoint, out pt, out a, out b);
            if (double.IsNaN((double)a) == true || double.IsNaN((double)b) == true)
                return false;
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Line2DEx Rotate(decimal angle, decimal len)
        {
            decimal ang = sdMath.FindAngle(Vec);
            Point2DEx vecNew;

            vecNew = new Point2DEx();
            // A single wrap keeps the angle in [0, 360) only when the sum lies between -360 and
            // 720.
            ang = ang + angle;
            if (ang >= 360.00m)
                ang -= 360.00m;
            else if (ang < 0.00m)
                ang += 360.00m;

            vecNew.X = len * (decimal)Math.Cos((double)sdMath.ToradianD(ang));
            vecNew.Y = len * (decimal)Math.Sin((double)sdMath.ToradianD(ang));
            // The rotated vector is built at the origin and then moved to Start, so the new line
            // begins at Start with length len, e.g. angle 90 and len 5 on a line whose FindAngle
            // is 0 end at Start + (0,5), within cosine rounding.
            var aLine = new Line2DEx(new Point2DEx(0, 0), vecNew);
            aLine.Move(Start);
            return aLine;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal Point2DEx PerpendicularOffset(decimal len, bool dir)
        {
            // The sign of len is dropped, so only dir chooses the side.
            decimal ilen = Math.Abs(len);
            decimal newAng = 90.00m;
            if (dir == false)
                newAng = -newAng;

            decimal ang = sdMath.FindAngle(Vec);
            ang = ang + newAng;

            decimal radAng = sdMath.ToradianD(ang);

            Point2DEx pt = new Point2DEx(0, 0)
            {
                x = ilen * (decimal)Math.Cos((double)radAng),
                y = ilen * (decimal)Math.Sin((double)radAng)
            };
            // Returns an offset vector from the origin, not a point on or beside the line.
            return pt;
        }

        // Get perpendicular point at ipos on the
        // line in a positive direction
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Point2DEx PerpendicularPointEx(decimal ipos, decimal len, bool dir)
        {
            // Unlike PerpendicularPoint, a negative len cannot flip the side here.
            len = Math.Abs(len);
            decimal newAng = 90.00m;
            if (dir == false)
                newAng = -newAng;

            Line2DEx perpVecLn = Rotate(newAng, len);

            // Rotate anchors the perpendicular at Start; this difference moves it so it begins at
            // the point at ipos, and its EndPoint is the answer.
            Point2DEx midpt = GetPoint(ipos) - perpVecLn.StartPoint;
            perpVecLn.Move(midpt);
            Point2DEx p = perpVecLn.EndPoint;

            return p;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Line2DEx GetParallelLine(decimal dist)
        {
            // The rotated line's Vec is a perpendicular vector of length dist; a negative dist
            // reverses it and puts the copy on the other side.
            Line2DEx pLine = Rotate(90, dist);
            Line2DEx Line = new Line2DEx(StartPoint, EndPoint);

            Line.Move(pLine.Vec);

            return Line;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal Line2DEx RotatedCopy(decimal z)
        {
            Point3DEx pp0, pp1;
            var tstzz = new Transforms.TransformMatrix();
            tstzz.ResetToIdentity();

            pp0 = new Point3DEx(Start.X, Start.Y, 0);
            // Two points differing only in z define an axis through Start normal to the XY plane,
            // so the rotation stays in that plane.
            pp1 = new Point3DEx(Start.X, Start.Y, 10);

            tstzz.RotateAboutAxis(pp0, pp1, z);
            var ptsz = new Point3DEx[2];
            // The first point lies on the axis and stays fixed; only End moves.
            ptsz[0] = new Point3DEx(pp0);
            ptsz[1] = new Point3DEx(End);

            tstzz.TransformPointsInPlace(ptsz);
            // z is dropped when converting back to 2D.
            return new Line2DEx(new Point2DEx(ptsz[0].x, ptsz[0].Y), new Point2DEx(ptsz[1].x, ptsz[1].Y));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Line2DEx RotateLine(decimal ang, decimal len)
        {
            Point3DEx pp0, pp1;
            var tstzz = new Transforms.TransformMatrix();
            var pptz = new Point3DEx[2];
            tstzz.ResetToIdentity();

            pp0 = new Point3DEx(Start.X, Start.Y, 0);
            pp1 = new Point3DEx(Start.X, Start.Y, 10);
            tstzz.RotateAboutAxis(pp0, pp1, ang);
            pptz[0] = new Point3DEx(pp0);
            // The second point lies len along the line from Start, so the result has length len; a
            // zero-length line throws here.
            pptz[1] = new Point3DEx(GetPoint(len / Length));

            tstzz.TransformPointsInPlace(pptz);
            return new Line2DEx(new Point2DEx(pptz[0].x, pptz[0].Y), new Point2DEx(pptz[1].x, pptz[1].Y));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void Serialize(System.IO.BinaryWriter writer)
        {
            // Writes version 1 followed by both endpoints, the layout ReadEndpoints expects.
            Int32 id = 1;
            writer.Write(id);
            StartPoint.Serialize(writer);
            EndPoint.Serialize(writer);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void Deserialize(System.IO.BinaryReader reader)
        {
            Int32 id = reader.ReadInt32();
            switch (id)
            {
                default:
                    // Any id other than 1 to 4 throws, and nothing is read after the id.
                    throw new Exception(Resources.StringTable.GetString2(16));
                case 1:
                    ReadEndpoints(reader);
                    break;

                case 3:
                    ReadEndpointsV3(reader);
                    break;

                case 2:
                    ReadEndpointsV2(reader);
                    break;

                case 4:
                    ReadEndpointsV4(reader);
                    break;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ReadEndpointsV4(System.IO.BinaryReader a)
        {
            // Versions 2 to 4 chain down to ReadEndpoints, so every known id reads the same two
            // points.
            ReadEndpointsV3(a);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ReadEndpointsV3(System.IO.BinaryReader a)
        {
            ReadEndpointsV2(a);
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ReadEndpointsV2(System.IO.BinaryReader a)
        {
            ReadEndpoints(a);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ReadEndpoints(System.IO.BinaryReader a)
        {
            // Reads into the existing endpoint objects, which must already be set, as the
            // constructors do.
            StartPoint.Deserialize(a);
            EndPoint.Deserialize(a);
        }
    }
}
