/*
 * Represents an axis-aligned rectangle in double precision as a lower-left corner (x1, y1) plus a
 * width and a height, with y growing upward so that Top is y1 plus the height. Every edge, corner,
 * area and centre is recomputed from those four public fields on each call, so moving or resizing
 * through any setter, Inflate or Offset keeps them all consistent. Static factories and
 * constructors turn edges, a centre or two opposite corners into that form. The Contains overloads
 * test with strict bounds, Rect2Poly turns the corners into a Polygon, and Serialize and
 * Deserialize write and read the fields behind a version tag.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Drawing;
using System.Drawing.Design;
using System.IO;

namespace norvoTia.sdGeometry
{
    /// <summary>
    /// Mutable reference type: copying a variable shares the same rectangle, so in-place calls such
    /// as Inflate or Offset are seen by every holder of that reference.
    /// </summary>
    [Serializable]
    [System.ComponentModel.LicenseProviderAttribute(typeof(Licensing3.LicenseKeyProvider))]
    public class RectangleD
    {
        /// <summary>
        /// Lower-left corner; Left and Bottom return these directly, while Right and Top add the
        /// extents to them.
        /// </summary>
        public double x1;
        public double y1;
        /// <summary>
        /// Width and height. Nothing keeps them non-negative: the four-double and lower-left
        /// constructors and the setters store them as given, and only the two-point constructor
        /// always yields values of zero or more.
        /// </summary>
        public double _w;
        public double _h;

        /// <summary>
        /// Shared instance with all fields zero; since the class is mutable, a write through its
        /// setters, Inflate or Offset changes it for every user.
        /// </summary>
        public static readonly RectangleD Empty;

        /// <summary>
        /// LicenseManager.Validate throws a LicenseException when the provider grants no valid
        /// license, which aborts type initialization before Empty is assigned.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static RectangleD()
        {
            System.ComponentModel.LicenseManager.Validate(typeof(RectangleD));
            Empty = new RectangleD();
        }

        /// <summary>
        /// The bottom edge becomes the origin and the height is t − b, so t must be the larger y
        /// for a positive height; l=1, t=6, r=4, b=2 gives X=1, Y=2, Width=3, Height=4.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static RectangleD FromLTRB(double l,double t,double r, double b)
        {
            return new RectangleD(l, b, r - l, t - b);
        }

        /// <summary>
        /// Centres the rectangle on the point by backing off half of each extent; centre (4,4) with
        /// width 2 and height 6 gives X=3, Y=1.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static RectangleD CreateAlternate(Point2D centre, double width, double height)
        {
            return new RectangleD(centre.X - width * 0.5, centre.Y - height * 0.5, width, height);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static RectangleD CreateAlternate(double cx,double cy, double width, double height)
        {
            return new RectangleD(cx - width * 0.5, cy - height * 0.5, width, height);
        }

        /// <summary>
        /// Leaves all four fields at zero, the same state as Empty.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public RectangleD()
        {
        }

        /// <summary>
        /// Accepts any two opposite corners in any order and normalises them: corners (5,1) and
        /// (2,4) give X=2, Y=1, Width=3, Height=3, so width and height are never negative here.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public RectangleD(Point2D firstPoint, Point2D secondPoint)
        {
            x1 = Math.Min(firstPoint.X, secondPoint.X);
            y1 = Math.Min(firstPoint.Y, secondPoint.Y);
            _w = Math.Max(firstPoint.X, secondPoint.X) - x1;
            _h = Math.Max(firstPoint.Y, secondPoint.Y) - y1;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public RectangleD(double x, double y, double width, double height)
        {
            this._w = width;
            this._h = height;
            this.x1 = x;
            this.y1 = y;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public RectangleD(Point2D lowerleft, double width,double height)
        {
            this._w = width;
            this._h = height;
            this.x1 = lowerleft.X;
            this.y1 = lowerleft.Y;
        }

        /// <summary>
        /// Corners in counterclockwise order from the lower-left (0 bottom-left, 1 bottom-right, 2
        /// top-right, 3 top-left); any other index returns a new point at the origin instead of
        /// throwing.
        /// </summary>
        public Point2D this[int i]
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                switch (i)
                {
                    case 0: return BotLeft;
                    case 1: return BotRight;
                    case 2: return TopRight;
                    case 3: return TopLeft;
                    default: return new Point2D(0, 0); ;
                }
            }
        }

        /// <summary>
        /// Edges follow the y-up convention: Bottom and Left are the stored corner, Top and Right
        /// add height and width, so a negative extent puts Top below Bottom.
        /// </summary>
        public double Bottom
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return y1; }
        }

        public double Top
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return y1 + _h; }
        }

        public double Left
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return x1; }
        }

        public double Right
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return x1 + _w; }
        }

        /// <summary>
        /// X, Y and Location move the rectangle without changing its size, because the far edges
        /// are always recomputed from the extents.
        /// </summary>
        public double X
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return x1; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { x1 = value; }
        }

        public double Y
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return y1; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { y1 = value; }
        }

        public Point2D Location
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return new Point2D(x1, y1); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                x1 = value.X;
                y1 = value.Y;
            }
        }

        public Point2D BotLeft
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return new Point2D(x1, y1); }
        }

        public Point2D BotRight
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return new Point2D(x1+_w, y1); }
        }

        public Point2D TopLeft
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return new Point2D(x1, y1+_h); }
        }

        public Point2D TopRight
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return new Point2D(x1 + _w, y1 + _h); }
        }

        /// <summary>
        /// Perimeter and Area use the raw extents, so a negative width yields a negative area.
        /// </summary>
        public double Perimeter
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return 2 * (_w + _h); }
        }

        public double Area
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return _w * _h; }
        }

        public double Height
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return _h; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { _h = value; }
        }

        public double Width
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return _w; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { _w = value; }
        }

        /// <summary>
        /// Packs the width into the point's x and the height into its y; the setter reads the
        /// point's lowercase x and y members.
        /// </summary>
        public Point2D Size
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return new Point2D(_w, _h); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                _w = value.x;
                _h = value.y;
            }
        }

        /// <summary>
        /// Lower-left corner plus half of each extent; (0,0,10,4) gives (5,2).
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Point2D Centroid()
        {
            return new Point2D(x1 + _w * 0.5, y1 + _h * 0.5);
        }


        /// <summary>
        /// Strict comparisons exclude the boundary: for (0,0,10,5), the point (5,2) is inside, but
        /// (10,2) and (0,0) are not.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool Contains(double x, double y)
        {
            if (x < Right && x > Left && y > Bottom && y < Top)
            {
                return true;
            }
            return false;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool Contains(Point2D pt)
        {
            if (pt.X < Right && pt.X > Left && pt.Y > Bottom && pt.Y < Top)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Requires all four edges of rect to lie strictly inside this one, so a rectangle never
        /// contains an equal copy of itself or one sharing an edge with it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool Contains(RectangleD rect)
        {
            if (rect.Left < Right && rect.Left > Left && rect.Top > Bottom && rect.Top < Top
            && rect.Right < Right && rect.Right > Left && rect.Bottom > Bottom && rect.Bottom < Top)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Tests each vertex with the strict point test, stops at the first vertex outside, and
        /// returns true for a polygon with no vertices; because the rectangle is convex, having
        /// every vertex inside puts the whole polygon inside.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool Contains(Polygon Poly)
        {
            for (int i = 0; i < Poly.profile.Count; i++)
            {
                if (!Contains(Poly[i]))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Combines the four field hashes with XOR, so swapping the values of any two fields leaves
        /// the hash unchanged.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int GetHashCode()
        {
            return x1.GetHashCode() ^ y1.GetHashCode() ^ _w.GetHashCode() ^ _h.GetHashCode();
        }

        /// <summary>
        /// Grows the rectangle by size on every side, so each extent gains twice the amount:
        /// (0,0,10,5) inflated by (1,2) becomes (-1,-2,12,9). Negative amounts shrink it and can
        /// drive the extents below zero.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Inflate(Point2D size)
        {
            x1 -= size.x;
            _w += size.x * 2;
            y1 -= size.y;
            _h += size.y * 2;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Inflate(double width, double height)
        {
            x1 -= width;
            _w += width * 2;
            y1 -= height;
            _h += height * 2;
        }

        /// <summary>
        /// Moves the corner only; the width and height stay fixed.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Offset(Point2D pos)
        {
            x1 += pos.X;
            y1 += pos.Y;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Offset(double x, double y)
        {
            x1 += x;
            y1 += y;
        }
        /// <summary>
        /// Under the y-up convention, true lists the corners bottom-left, top-left, top-right,
        /// bottom-right (clockwise) and false lists bottom-left, bottom-right, top-right, top-left
        /// (counterclockwise); this holds while the width and height are positive.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Polygon Rect2Poly(bool DrawDirection)
        {
            Polygon mpg = new Polygon();
            if (DrawDirection)
            {
                mpg.Add(new Point2D(x1, y1));
                mpg.Add(new Point2D(x1, y1 + _h));
                mpg.Add(new Point2D(x1 + _w, y1 + _h));
                mpg.Add(new Point2D(x1 + _w, y1));
            }
            else
            {
                mpg.Add(new Point2D(x1, y1));
                mpg.Add(new Point2D(x1 + _w, y1));
                mpg.Add(new Point2D(x1 + _w, y1 + _h));
                mpg.Add(new Point2D(x1, y1 + _h));
            }
            return mpg;
        }
        /// <summary>
        /// Same counterclockwise order as Rect2Poly(false).
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Polygon Rect2Poly()
        {
            Polygon mpg = new Polygon();
            mpg.Add(new Point2D(x1, y1));
            mpg.Add(new Point2D(x1 + _w, y1));
            mpg.Add(new Point2D(x1 + _w, y1 + _h));
            mpg.Add(new Point2D(x1, y1 + _h));
            return mpg;
        }
        /// <summary>
        /// Formats the raw fields; the doubled braces produce literal braces, for example
        /// {X=0,Y=0,Width=2,Height=3}.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string ToString()
        {
            return string.Format("{{X={0},Y={1},Width={2},Height={3}}}", new object[]{x1,y1,_w,_h});
        }


        /// <summary>
        /// Smallest rectangle covering both. The locals reuse field names: x1 and x2 are left and
        /// right, y1 and y2 are top and bottom. (0,0,2,2) and (1,-1,3,2) give left 0, right 4, top
        /// 2, bottom -1, which is (0,-1,4,3).
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static RectangleD Union(RectangleD a, RectangleD b)
        {
            double x1 = Math.Min(a.Left, b.Left);
            double x2 = Math.Max(a.Right, b.Right);
            double y1 = Math.Max(a.Top, b.Top);
            double y2 = Math.Min(a.Bottom, b.Bottom);
            return new RectangleD(x1, y2, x2 - x1, y1 - y2);
        }

        /// <summary>
        /// The layout is a 32-bit version tag of 1, then X, Y, Width and Height as doubles, 36
        /// bytes in all; Deserialize reads them in the same order.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Serialize(BinaryWriter writer)
        {
            writer.Write(1);

            writer.Write(this.x1);
            writer.Write(this.y1);
            writer.Write(this._w);
            writer.Write(this._h);
        }

        /// <summary>
        /// Rejects any version tag other than 1 with a general Exception before reading the
        /// doubles, so the fields stay unchanged in that case.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Deserialize(BinaryReader reader)
        {
            int ver = reader.ReadInt32();
            if (ver != 1)
            {
                throw new Exception("判断版本时出错！");
            }
            this.x1 = reader.ReadDouble();
            this.y1 = reader.ReadDouble();
            this._w = reader.ReadDouble();
            this._h = reader.ReadDouble();
        }
    }
    
}
