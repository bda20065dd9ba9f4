using System;

namespace norvoTia.sdGeometry
{
    public partial class Line3DEx
    {
        public String label;
        public Point3DEx Direction; //2칙좌표 [x2-x1, y2-y1, z2-z1];
        private Point3DEx p0;
        private Point3DEx p1;
        private Point3DEx vec;

        public Point3DEx Start
        {
            get { return p0; }
            set { p0 = value; Direction = p1 - p0; }
        }

        public Point3DEx End
        {
            get { return p1; }
            set { p1 = value; Direction = p1 - p0; }
        }

        /// <summary>
        /// Matches in either orientation, so a segment equals its reversal.
        /// </summary>
        public bool IsEqual(Line3DEx ln)
        {
            if (ln.p0.Equal(p0) && ln.p1.Equal(p1) || ln.p0.Equal(p1) && ln.p1.Equal(p0))
            {
                return true;
            }
            return false;
        }

        public decimal Length
        {
            get
            {
                return p0.Distance(p1);
            }
        }

        internal Point3DEx GetCachedVector()
        {
            return vec;
        }

        internal void SetCachedVector(Point3DEx value)
        {
            vec = value;
        }

        /// <summary>
        /// Recomputes and overwrites the cached vector on every read, so any value set through
        /// SetCachedVector is replaced here. Normalized, unlike Direction.
        /// </summary>
        public Point3DEx Vec
        {
            get
            {
                vec = new Point3DEx(p1.x - p0.x, p1.y - p0.y, p1.z - p0.z);
                vec.Normalize();
                return vec;
            }
        }


        /// <summary>
        /// ##########################################################
        /// 생성자
        /// ##########################################################
        /// </summary>
        public Line3DEx()
        {
            label = "";
        }
        public Line3DEx(Line3DEx ln)
        {
            label = "";
            p0 = ln.p0;
            p1 = ln.p1;
            Direction = p1 - p0;
        }
        public Line3DEx(Point3DEx a, Point3DEx b)
        {
            label = "";
            p0 = new Point3DEx(a.x, a.y, a.z);
            p1 = new Point3DEx(b.x, b.y, b.z);
            Direction = b - a;        
        }

        public Line3DEx(Point2DEx a, Point2DEx b)
        {
            label = "";
            p0 = new Point3DEx(a.x, a.y,0);
            p1 = new Point3DEx(b.x, b.y,0);
            Direction = p1-p0;
        }

        /// <summary>
        /// len is an absolute distance from Start; dividing by Length turns it into the ratio
        /// GetPoint expects. A zero-length segment makes this divide by zero.
        /// </summary>
        public Point3DEx GetPointAbs(decimal len)
        {
            return GetPoint(len / Length);     
        }
        /// <summary>
        /// t is a ratio along Direction: 0 gives Start, 1 gives End, values outside 0..1 extend
        /// past the ends. Direction is set by the constructors, SetLine and the Start and End
        /// setters; Move shifts both ends alike and leaves it unchanged.
        /// </summary>
        public Point3DEx GetPoint(decimal t)
        {
            return new Point3DEx(
                p0.x + Direction.x * t,
                p0.y + Direction.y * t,
                p0.z + Direction.z * t);
        }
        /// <summary>
        /// 선상의 한 점을 지나는, 직교(Orthogonal to)하는 점의 위치를 찾는다.
		/// 해당 점이 선상에 있을 f0
		/// 뒤에 있을 때는 -로 떨어지고,
		/// 앞에 있을 때는 1이상으로 떨어진다.
        /// </summary>
        /// <param name="a"></param>
        /// <returns></returns>
        public decimal GetIpos(Point3DEx a)
        {
            // A degenerate segment returns a very large sentinel instead of dividing by zero;
            // callers comparing against 0..1 see it as far beyond End.
            if (Length==0)
                return 792281625142643375935439503.4m;

            decimal ipos;
            decimal d = Length;
            decimal temp = (a.x - p0.x) * Direction.x + (a.y - p0.y) * Direction.y + (a.z - p0.z) * Direction.z;
            // Dividing by Length squared normalizes the projection, e.g. Start (0,0,0), End
            // (2,0,0) and point (1,5,0) give 2/4 = 0.5.
            ipos = temp / (d * d);
            return ipos;
        }

        /// <summary>
        /// 2D 평면에서 점의 선상 위치 비율을 구한다.
        /// </summary>
        /// <param name="a"></param>
        /// <returns></returns>
        public decimal GetIpos2D(Point2DEx a)
        {
            Point2DEx m = new Point2DEx(End - Start);
            decimal ipos;

            // Divides by the larger of the x and y extents, which keeps the divisor away from zero
            // for near-vertical or near-horizontal segments. The divisor is zero only when both
            // extents are zero.
            if (Math.Abs(m.x) < Math.Abs(m.y))
            {
                ipos = (a.y - Start.y) / m.y;
            }
            else
            {
                ipos = (a.x - Start.x) / m.x;
            }
            return ipos;
        }
        public bool Equal(Line3DEx test)
        {
            if (p0.Equal(test.p0) && p1.Equal(test.p1) || p0.Equal(test.p1) && p1.Equal(test.p0))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// The perpendicular is taken in the XY plane only: the offset has no z part, whatever the
        /// segment's z slope.
        /// </summary>
        public Point3DEx PerpendicularPoint(decimal ipos, decimal len, bool dir)
        {
            decimal degree = new decimal(90);
            // dir true turns +90 degrees from the segment's angle, false turns -90.
            if (dir == false)
                degree = -degree;
            decimal angle = sdMath.FindAngle(Vec);
            angle += degree;

            decimal dx;
            decimal dy;

            decimal fTempTheta = sdMath.ToradianD(angle);
            dx = len * (decimal)Math.Cos((double)fTempTheta);
            dy = len * (decimal)Math.Sin((double)fTempTheta);
            Point3DEx ret;
            ret = GetPoint(ipos) + new Point3DEx(dx, dy, 0);
            return ret;
        }
        public void Move(Point3DEx a)
        {
            p0 += a;
            p1 += a;
        }
        /// <summary>
        /// Line Intersection
        /// ##########################################################
        /// 사용자 임의의 점에서 다른 Line 과의 교차점을 구함.
        /// ##########################################################
        /// </summary>
        /// <param name="line"></param>
        /// <param name="interPt"></param>
        /// <returns></returns>
        public bool Intersection(Line3DEx line, ref Point3DEx interPt, out decimal OnMe, out decimal OnOther)
        {
            Point3DEx p1 = new Point3DEx(this.p0);
            Point3DEx p2 = new Point3DEx(this.p1);
            Point3DEx p3 = new Point3DEx(line.p0);
            Point3DEx p4 = new Point3DEx(line.p1);
            // Lines parallel in plan do not cross, and LineIntersection would divide by zero.
            if ((p4.X - p3.X) * (p2.Y - p1.Y) - (p4.Y - p3.Y) * (p2.X - p1.X) == 0)
            {
                OnMe = 0;
                OnOther = 0;
                return false;
            }
            // Otherwise the result of LineIntersection is not checked, so this returns true; OnMe
            // and OnOther carry the positions along each segment.
            sdMath.LineIntersection(p1, p2, p3, p4, ref interPt, out OnMe, out OnOther);
            return true;
        }
        /// <summary>
        /// Stores v0 and v1 as given, not copies, and writes into the existing Direction object, so
        /// Direction must already be non-null.
        /// </summary>
        public void SetLine(Point3DEx v0, Point3DEx v1)
        {
            p0 = v0;
            p1 = v1;
            Direction.x = v1.x - v0.x;
            Direction.y = v1.y - v0.y;
            Direction.z = v1.z - v0.z;
        }
        public decimal distance(Point3DEx p)
        {
            Point3DEx p2 = new Point3DEx(p - p0);
            decimal c1 = Direction % Direction;
            decimal c2 = Direction % p2;
            // c1 is the squared length; when it is zero the segment is a point and the distance is
            // measured to Start.
            if (c1 > 0)
            {
                decimal b = c2 / c1;
                Point3DEx Pb = new Point3DEx(p - p0);
                Pb -= Direction * b;
                return Pb.Length();
            }
            else
            {
                Point3DEx Pb0 = new Point3DEx(p - p0);
                return Pb0.Length();
            }
        }
        /// <summary>
        /// 점P로부터 직선까지의 가장 짧은 거리
        /// </summary>
        /// <param name="P">점</param>
        /// <returns></returns>
        public decimal DistanceEx(Point3DEx P)
        {
            Point3DEx v = End - Start;
            Point3DEx w = P - Start;

            decimal c1, c2;
            c1 = sdMath.Dot(w, v);
            c2 = sdMath.Dot(v, v);
            // A zero-length segment makes c2 zero and this division fails.
            decimal b = c1 / c2;

            Point3DEx PB = Start + b * v;
            Point3DEx d = P - PB;

            return (decimal)Math.Sqrt((double)sdMath.Dot(d, d));
        }
        
        /// <summary>
        /// Shifts the segment sideways by dis, to the +90 degree side, keeping its length and
        /// direction.
        /// </summary>
        public void Move(decimal dis)
        {
            Line3DEx B = OffsetPoint(90, dis);
            Point3DEx h = B.p1 - p0;
            Move(h);
        }

        /// <summary>
        /// Compares the distances of l1's ends and midpoint to this line, so two segments on the
        /// same infinite line also count as parallel. The tolerance is 0.0001.
        /// </summary>
        public bool IsLineParallel(Line3DEx l1)
        {
            decimal a = distance(l1.Start);
            decimal b = distance(l1.End);
            decimal c = distance((l1.Start + l1.End) * 0.5m);
            if(Math.Abs((double)(a-b))<0.0001 && Math.Abs((double)(a-c))<0.0001)
            {
                return true;
            }
            return false;
        }

        /// ref
        //https://stackoverflow.com/questions/8497287/projecting-a-point-onto-a-line-defined-by-two-points
        
        // p - point to project, p1, p2 - line points
        public Point3DEx MapPointToLine(Point3DEx  Point)
        {
            // Works in the XY plane and returns z = 0; ProjectOntoLine rotates points into a frame
            // where this holds.
            decimal mm = (p1.x - p0.x) * (p1.x - p0.x) + (p1.y - p0.y) * (p1.y - p0.y);
            decimal k = ((Point.x - p0.x) * (p1.x - p0.x) + (Point.y - p0.y) * (p1.y - p0.y));
            if (mm == 0)
                return p0;

            k /= mm;
            return new Point3DEx(p0.x + k * (p1.x - p0.x), p0.y + k * (p1.y - p0.y), 0);
        }

        public Point3DEx GetPointAbsLen(decimal t)
        {
            return new Point3DEx(p0 +  Direction * (t / Length) );
        }
    }
}
