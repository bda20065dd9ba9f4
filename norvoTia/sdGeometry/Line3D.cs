/*
 * Models a 3D segment by its Start and End points and the difference Delta between them. On these
 * it builds parametric points, projections, distances, moves and rotation in plan. Constructors,
 * the Start and End setters, ApplyMatrix, SetLine and SwapPoint work Delta out again whenever the
 * endpoints change. MapPointToLine, GetIpos2D, Rotate and PerpendicularPoint work in plan, with
 * the help of sdMath and sdMatrix.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace norvoTia.sdGeometry
{
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    public class Line3D
    {
        public string label = "";

        /// <summary>
        /// Difference End minus Start, kept in step with the points whenever they change, so
        /// GetPoint, GetIposNonNormalize, GetIpos, distance and GetPointAbsLen work from the
        /// current direction.
        /// </summary>
        public Point3D Delta;
        Point3D _P0;
        public Point3D Start
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _P0;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _P0 = value;
                Delta = _P1 - _P0;
            }
        }
        Point3D _P1;
        public Point3D End
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _P1;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _P1 = value;
                Delta = _P1 - _P0;
            }
        }

        /// <summary>
        /// Validates the license for this type once, before first use; a failed check throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static Line3D()
        {
            LicenseManager.Validate(typeof(Line3D));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ToString()
        {
            return "Line3D: (" + _P0.ToString() + "," + _P1.ToString();
        }

        /// <summary>
        /// Direction does not count, so a line equals its reverse; Equal below makes the same test.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsEqual(Line3D ln)
        {
            if ((ln._P0.Equal(_P0) && ln._P1.Equal(_P1)) ||
                (ln._P0.Equal(_P1) && ln._P1.Equal(_P0)))
                return true;
            return false;
        }

        //--------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ApplyMatrix(sdMatrix mat)
        {
            // The points are transformed and Delta is worked out again from them.
            mat.TransFormPts(ref _P0);
            mat.TransFormPts(ref _P1);
            Delta = _P1 - _P0;
        }

        //--------------------------------------------
        public double Length
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _P0.Distance(_P1);
            }
        }

        Point3D _Vec;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal Point3D GetCachedVector()
        {
            return _Vec;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void SetCachedVector(Point3D value)
        {
            _Vec = value;
        }

        public Point3D Vec
        {
            // Worked out and normalised on every read; the result is also stored in _Vec, which
            // GetCachedVector returns until Vec is read again or SetCachedVector replaces it.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Vecはよく計算するので、01には下記
                _Vec = new Point3D(_P1.x - _P0.x,
                                 _P1.y - _P0.y,
                                 _P1.z - _P0.z);
                _Vec.Normalize();
                return _Vec;
            }
        }
       
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Line3D()
        { }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Line3D(Line3D ln)
        {
            _P0 = ln._P0;
            _P1 = ln._P1;
            Delta = _P1 - _P0;

        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Line3D(Point3D a, Point3D b)
        {
            // New Point3D objects are built from the coordinates, so later changes to a or b do
            // not reach this line.
            _P0 = new Point3D(a.x, a.y, a.z);
            _P1 = new Point3D(b.x, b.y, b.z);
            Delta = b - a;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Line3D(Point2D a, Point2D b)
        {
            // Points from 2D input are placed at z 0.
            _P0 = new Point3D(a.x, a.y, 0);
            _P1 = new Point3D(b.x, b.y, 0);
            Delta = _P1 - _P0;
        }

        /// <summary>
        /// 線分上の任意の１点
        /// </summary>
        /// <param name="len"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Point3D GetPointAbs(double len)
        {
            // len is a distance from Start: on a line of Length 10, len 3 gives t 0.3.
            return GetPoint(len / this.Length);
        }

        /// <summary>
        /// 線分上の任意の１点
        /// </summary>
        /// <param name="t">0~1</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Point3D GetPoint(double t)
        {
            // t 0 gives Start and t 1 gives End; t is not clamped, so other values land beyond the
            // ends.
            return new Point3D(
                _P0.x + Delta.x * t,
                _P0.y + Delta.y * t,
                _P0.z + Delta.z * t
                );

        }

        /// <summary>
        /// 線分からポイントを射影した点の位置（正規化なし）
        /// </summary>
        /// <param name="a"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public double GetIposNonNormalize(Point3D a)
        {
            // The dot product of a - Start with Delta is the fraction along the line times the
            // squared length: Delta (2,0,0) and a one unit along x from Start give 0.5 × 4 = 2.
            double d = (a.x-_P0.x)*Delta.x+
                        (a.y-_P0.y)*Delta.y+
                        (a.z-_P0.z)*Delta.z;

            return d;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public double GetIpos(Point3D a)
        {
            #region Old
            double iPos = 0;

            // Uses the axis where Delta is largest in size and divides a's offset from Start on
            // that axis by Delta there, giving GetPoint's t when a lies on the line. Delta (1,4,2)
            // and a 2 above Start in y give 0.5. A tie between x and y goes to the x branch.
            if (Math.Abs(Delta.x) < Math.Abs(Delta.y))
            {
                if (Math.Abs(Delta.y) < Math.Abs(Delta.z))
                {
                    iPos = (a.z - _P0.z) / Delta.z;
                }
                else
                {
                    iPos = (a.y - _P0.y) / Delta.y;
                }
            }
            else
            {
                if (Math.Abs(Delta.x) < Math.Abs(Delta.z))
                {
                    iPos = (a.z - _P0.z) / Delta.z;
                }
                else
                {
                    iPos = (a.x - _P0.x) / Delta.x;
                }
            }

            return iPos;
            #endregion
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public double GetIpos(Point2D a)
        {
            // A plane is laid through the line and a helper point one unit from Start. The helper
            // moves in y when Start and End share y and in x otherwise, which keeps the three
            // points off one line for a segment along x. The vertical through a, from z 0 to 10,
            // is cut with that plane, and GetIpos(Point3D) gives the t of the hit point.
            Point3DList pts = new Point3DList();
            pts.Add(_P0);
            pts.Add(_P1);
            if ((_P0.y - _P1.y) == 0)
            {
                pts.Add(new Point3D(_P0.x, _P0.y + 1, _P0.z));
            }
            else
            {
                pts.Add(new Point3D(_P0.x + 1, _P0.y, _P0.z));
            }
            sdPlane plan = new sdPlane();
            plan.Set(pts[0], pts[1], pts[2]);
            Point3D pt = plan.intersectPoint(a.To3D, new Point3D(a.x, a.y, 10));
            return GetIpos(pt);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public double GetIpos2D(Point2D a)
        {
            Point2D v = new Point2D(End - Start);

            double iPos = 0;

            // Like GetIpos but in plan only: it divides by the larger of the x and y differences,
            // so a plan difference (3,6) uses y, and a point 3 past Start in y gives 0.5.
            if (Math.Abs(v.x) < Math.Abs(v.y))
            {
                iPos = (a.y - _P0.y) / v.y;
            }
            else
            {
                iPos = (a.x - _P0.x) / v.x;
            }

            return iPos;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Equal(Line3D test)
        {
            if ((_P0.Equal(test._P0) && _P1.Equal(test._P1)) ||
                (_P0.Equal(test._P1) && _P1.Equal(test._P0)))
                return true;
            return false;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Point3D PerpendicularPoint(double ipos, double len, bool dir)
        {
            // Starts from GetPoint(ipos) and goes len along Vec's plan direction turned by 90
            // degrees, or by -90 when dir is false. The offset has no z part, so the result keeps
            // the height of the point on the line.
            double dirAng = 90;
            if (!dir)
                dirAng = -dirAng;//***この部分で書く向きが変わる１００改***
            
            Point3D v = Vec;
            double a = sdMath.FindAngle(v);
            
            a += dirAng;

            double x, y;
            double aa = sdMath.Toradian(a);
            x = len * Math.Cos(aa);
            y = len * Math.Sin(aa);

            Point3D p = GetPoint(ipos) + new Point3D(x, y, 0);
            return p;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Move(Point3D v)
        {
            // Delta stays correct here because a translation does not change End minus Start.
            _P0 += v;
            _P1 += v;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Intersection(Line3D line, ref Point3D interPt, out double OnMe, out double OnOther)
        {
            Point3D p0 = new Point3D(_P0);
            Point3D p1 = new Point3D(_P1);
            Point3D p2 = new Point3D(line._P0);
            Point3D p3 = new Point3D(line._P1);

            // The helper's result is not used, so true is returned wherever the lines cross, also
            // beyond the segments; OnMe and OnOther tell whether the point lies within each one.
            // Lines parallel in plan do not cross: OnOther is then infinite or NaN and false is returned.
            sdMath.SegmentIntersection3D(p0, p1, p2, p3, out interPt, out OnMe, out OnOther);
            return !double.IsNaN(OnOther) && !double.IsInfinity(OnOther);


        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetLine(Point3D v0, Point3D v1)
        {
            _P0 = v0;
            _P1 = v1;
            // Delta is updated together with the points, as in the Start/End setters.
            Delta.x = v1.x - v0.x;
            Delta.y = v1.y - v0.y;
            Delta.z = v1.z - v0.z;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SwapPoint()
        {
            // Delta is reversed together with the points.
            Point3D temp = Start;
            _P0 = _P1;
            _P1 = temp;
            Delta = _P1 - _P0;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public double distance(Point3D p)
        {
            Point3D v = new Point3D(p - _P0);
            // Removes the part of p - Start that runs along Delta and returns the length of the
            // rest, which is the distance to the infinite line. When c1 is not positive, the line
            // has no length and the distance to Start is returned.
            double c1 = (Delta) % (Delta);
            if (c1 > 0)
            {
                // get base of perpendicular sub the item from t
                double c2 = Delta % v / c1;

                v -= Delta * c2;
                return v.Length();
            }
            else
            {
                Point3D pp = new Point3D(p - _P0);
                return pp.Length();
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public double DistanceEx(Point3D P)
        {
            // Projects P onto the infinite line with b = w·v / v·v and returns the distance to
            // that foot point: Start (0,0,0), End (10,0,0) and P (3,4,0) give b 0.3, foot (3,0,0)
            // and result 4.
            Point3D v = End - Start;
            Point3D w = P - Start;

            double c1 = sdMath.Dot(w, v);
            double c2 = sdMath.Dot(v, v);
            double b = c1 / c2;

            Point3D Pb = Start + b * v;
            Point3D d = P - Pb;

            return Math.Sqrt(sdMath.Dot(d, d));

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Move(double dis)
        {
            // Rotate builds a line of length dis from Start, turned 90 degrees in plan, so its End
            // minus Start is a sideways offset of dis by which the whole line is moved.
            Line3D line1 = this.Rotate(90, dis);
            Point3D pt1 = line1.End - Start;

            Move(pt1);
        }
        //---------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsLineParallel(Line3D l1)
        {
            // Compares how far both ends and the midpoint of l1 are from this infinite line.
            double dis0 = distance(l1.Start);
            double dis1 = distance(l1.End);
            double disM = distance((l1.Start + l1.End) * 0.5);
            if (Math.Abs(dis0 - dis1) < 0.0001 && Math.Abs(dis0 - disM) < 0.0001)
                return true;

            return false;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Point3D MapPointToLine(Point3D Point)
        {
            // Uses only x and y and returns z 0: Start (0,0), End (10,0) and Point (3,4) give r
            // 0.3 and (3,0,0). A line with no plan length returns Start.
            double lengthSquared = (End.x - Start.x) * (End.x - Start.x) + (End.y - Start.y) * (End.y - Start.y);
            double r = (Point.x - Start.x) * (End.x - Start.x) + (Point.y - Start.y) * (End.y - Start.y);

            if (lengthSquared == 0)
                return Start;

            r = r / lengthSquared;

            return new Point3D(Start.x + r * (End.x - Start.x), Start.y + r * (End.y - Start.y), 0);
        }
        //---------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Point3D GetPointAbsLen(double t)
        {
            // t is a length along the line; dividing it by Length turns it into a fraction of
            // Delta.
            return new Point3D(_P0 + Delta * (t / Length));
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Point3D MapPointToLine(Point3D Point, Point3D AxisZ)
        {
            // The line and the point are taken into the frame that GetMatrixDxf builds from AxisZ
            // by its inverse, projected there in plan, and taken back with m. Because that
            // projection has z 0, a line that is not vertical in the frame gets its height back
            // through GetIpos2D and GetPoint. A vertical line keeps Start.
            sdMatrix m = new sdMatrix();

            sdMath.GetMatrixDxf(AxisZ, m);

            sdMatrix m2 = m.Inverse();

            Point3D[] ln = { Start, End };
            m2.TransFormPts(ln);
            m2.TransFormPts(ref Point);

            Line3D l = new Line3D(ln[0], ln[1]);
            Point3D pt = l.MapPointToLine(Point);
            if (ln[0].x != ln[1].x || ln[0].y != ln[1].y)
                pt = l.GetPoint(l.GetIpos2D(new Point2D(pt)));


            m.TransFormPts(ref pt);

            return pt;
        }
        //今のLine3Dのベクトルangleの角度をつけて回転

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Line3D Rotate(double angle, double len)
        {
            // Vec's plan angle plus angle is brought into 0 to 360 by a single step of 360, which
            // covers sums from -360 up to 720: direction 300 and angle 90 give 30. A line of
            // length len in that direction is built at the origin and moved to Start, so the
            // result is level at Start's height.
            double adir = sdMath.FindAngle(Vec); //Vecの向き

            Point3D p = new Point3D(0, 0, 0);

            //相対的な角度（始めに来るかもしれないから注意）
            adir += angle;

            //絶対的な角度
            //角度が求まれば x,yを出す
            if (adir >= 360)
            {
                adir -= 360;
            }
            else if (adir < 0)
            {
                adir += 360;
            }

            p.X = len * Math.Cos(sdMath.Toradian(adir));
            p.Y = len * Math.Sin(sdMath.Toradian(adir));

            Line3D line = new Line3D(new Point3D(0, 0, 0), p);

            line.Move((Start));

            return line;
        }

    }

}
