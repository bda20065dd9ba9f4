/*
 * Point3D is a mutable value type that holds three double coordinates and serves as both a
 * position and a direction vector. The operators give componentwise sum, difference and scaling,
 * while * between two points gives the cross product and % gives the dot product. Length feeds
 * Normalize, and crossProd finishes by calling Normalize. Polar sends its angle through FixAngle
 * and then through Cos and Sin, which snap a few listed angles to exact results. Serialize and
 * Deserialize both handle x, y and z in that order, so a stream written by one is read back by the
 * other.
 */
using System.IO;
using Mathematics.RationalNumbers;

namespace norvoTia.sdGeometry
{
	using System;

    /// <summary>
    /// ExpandableObjectConverter lets a property grid expand the struct into its X, Y and Z
    /// properties.
    /// </summary>
    [Serializable , System.ComponentModel.TypeConverterAttribute(typeof(System.ComponentModel.ExpandableObjectConverter))]
    public struct Point3D
    {
		
		/// <summary>
		/// The fields are public, so callers can change them directly or through the X, Y and Z
		/// properties, which only wrap them.
		/// </summary>
		public double x;
        public double y;
        public double z;

  
        public double X { get { return this.x; } set { this.x = value; } }
        public double Y { get { return this.y; } set { this.y = value; } }
        public double Z { get { return this.z; } set { this.z = value; } }
        public Point3DEx To3DEx { get { return new Point3DEx(this); }}

       


        /// <summary>
        /// Each coordinate uses the default double formatting of the current culture, joined by
        /// commas.
        /// </summary>
        public override string ToString()
        {
            return this.x.ToString() + "," + this.y.ToString() + "," + this.z.ToString() ;
        }

        public string ToString2D()
        {
            return this.x.ToString() + "," + this.y.ToString() ;
        }
        /// <summary>
        /// Snaps any coordinate whose magnitude is below 1e-7 to exactly zero, so that IsOrigin and
        /// printed output do not see leftover rounding noise.
        /// </summary>
        public void Refine()
        {
            double tol = 0.0000001;
            if (Math.Abs(this.x) < tol)
                this.x=0;
            if (Math.Abs(this.y) < tol)
                this.y=0;
            if (Math.Abs(this.z) < tol)
                this.z = 0;
        }
        public string ToString2D(string str)//string:"0"   "0.00"
        {
            return this.x.ToString(str) + "," + this.y.ToString(str);
        }
        public string ToStringEx(string str)//string:"0"   "0.00"
        {
            return this.x.ToString(str) + "," + this.y.ToString(str) + "," + this.z.ToString(str);
        }

        public string ToStringEx(Int32 precision)
        {
            // Each coordinate is truncated toward zero by an Int32 cast, so 2.9 prints as 2 and
            // -2.9 as -2.
            return this.RoundEx(this.x) + "," + this.RoundEx(this.y) + "," + this.RoundEx(this.z);
        }
        private double RoundEx(double val)
        {
            Int32 q = 0;
            q = (Int32)(val);
            return q;
        }



        /// <summary>
        /// Works per coordinate, so the result can match neither input: (1,5,0) and (3,2,0) give
        /// (3,5,0).
        /// </summary>
        public static Point3D GetMax(Point3D a, Point3D b)
        {
            Point3D gl = new Point3D();
            gl.x = Math.Max(a.x, b.x);
            gl.y = Math.Max(a.y, b.y);
            gl.z = Math.Max(a.z, b.z);
            return gl;
        }

        public static Point3D GetMin(Point3D a, Point3D b)
        {
            Point3D gl = new Point3D();
            gl.x = Math.Min(a.x, b.x);
            gl.y = Math.Min(a.y, b.y);
            gl.z = Math.Min(a.z, b.z);
            return gl;
        }


        public Point2DRat To2DRat { get { return new Point2DRat((Rational)this.x, (Rational)this.y); } }
        public Point2D To2D { get { return new Point2D(this.x,this.y); } }
        public Point3DRat To3DRat { get { return new Point3DRat((Rational)this.x, (Rational)this.y, (Rational)this.z); } }
        /// <summary>
        /// Each of these properties builds a new value on every call, so changing the returned copy
        /// never changes the one returned later.
        /// </summary>
        public static Point3D Left { get { return new Point3D(-1, 0, 0); } }
        /// <summary>Gets a vector representing the positive X axis.</summary>
        public static Point3D Right { get { return new Point3D(1, 0, 0); } }

        /// <summary>Gets a vector representing the negative Y axis.</summary>
        public static Point3D Down { get { return new Point3D(0, -1, 0); } }
        /// <summary>Gets a vector representing the positive Y axis.</summary>
        public static Point3D Up { get { return new Point3D(0, 1, 0); } }

        /// <summary>Gets a vector representing the positive Z axis.</summary>
        public static Point3D Forward { get { return new Point3D(0, 0, 1); } }
        /// <summary>Gets a vector representing the negative Z axis.</summary>
        public static Point3D Backward { get { return new Point3D(0, 0, -1); } }
        /// <summary>Gets a vector representing 0.</summary>
        public static Point3D Zero { get { return new Point3D(0, 0, 0); } }
        /// <summary>Gets a vector representing 1.</summary>
        public static Point3D One { get { return new Point3D(1, 1, 1); } }
        /// <summary>gets a unit vector in the x axis</summary>
        public static Point3D UnitX { get { return new Point3D(1, 0, 0); } }
        /// <summary>gets a unit vector in the y axis</summary>
        public static Point3D UnitY { get { return new Point3D(0, 1, 0); } }
        /// <summary>Gets a unit vector in the z axis.</summary>
        public static Point3D UnitZ { get { return new Point3D(0, 0, 1); } }


    /// <summary>
    /// The 2D point is lifted onto the z = 0 plane.
    /// </summary>
    public Point3D(Point2D k)
        {
            this.x = k.X;   this.y = k.Y; this.z = 0;         
        }
    public Point3D(Point2D k, double t)
        {
            this.x = k.X; this.y = k.Y; this.z = t;
        }
    public Point3D(Point3D k)
        {
            this.x = k.x; this.y = k.y; this.z = k.z;
        }

    public Point3D(double xx, double yy)
    {
        this.x = xx;   this.y = yy;   this.z = 0;
    }
    public Point3D(double xx, double yy, double zz)
        {
            this.x = xx;    this.y = yy;    this.z = zz;
        }
    public Point3D(int i)
        {
            this.x = 0;   this.y = 0;   this.z = 0;
        }

//------------------Operator--------------------------------------------
    public static Point3D operator -(Point3D v1, Point3D v2)     
        {
            return new Point3D(v1.x - v2.x, v1.y - v2.y, v1.z - v2.z);
        }
    public static Point3D operator +(Point3D v1, Point3D v2)
        {
            return new Point3D(v1.x + v2.x, v1.y + v2.y, v1.z + v2.z);
        }
    public static Point3D operator *(Point3D v1, double scale)
    {
        return new Point3D(v1.x * scale, v1.y * scale, v1.z * scale);
    }
    public static Point3D operator *(double scale, Point3D v1)
    {
        return new Point3D(v1.x * scale, v1.y * scale, v1.z * scale);
    }
    /// <summary>
    /// Cross product: (1,0,0) * (0,1,0) gives (0,0,1). Swapping the operands flips the sign of the
    /// result.
    /// </summary>
    public static Point3D operator *(Point3D v0, Point3D v1)   
        {
            return new Point3D(v0.y * v1.z - v0.z * v1.y,
                 v0.z * v1.x - v0.x * v1.z,
                 v0.x * v1.y - v0.y * v1.x);
        }
    public static Point3D operator /(Point3D v1, double scale)
        {
            return new Point3D(v1.x / scale, v1.y / scale, v1.z / scale);
        }
    public static Point3D operator /(double scale, Point3D v1)
    {
        return new Point3D(v1.x / scale, v1.y / scale, v1.z / scale);
    }
    /// <summary>
    /// Dot product: (1,2,3) % (4,5,6) = 4 + 10 + 18 = 32.
    /// </summary>
    public static double operator %(Point3D v0, Point3D v1)
        {
            return (v0.x * v1.x + v0.y * v1.y + v0.z * v1.z);
        }

    // -------------------------------------------

public void SetValue(double x1, double y1, double z1)
        {
            this.x = x1;
            this.y = y1;
            this.z = z1;
        }

/// <summary>
/// Midpoint of (0,0,0) and (2,4,6) is (1,2,3). midPoint further down uses the same formula with
/// this as one end.
/// </summary>
public static Point3D MidPoint(Point3D a, Point3D b)
        {
            Point3D outp = new Point3D((b.x + a.x)/2, (b.y + a.y) / 2, (b.z + a.z) / 2);
            return outp;
        }

public Point3D InverseVec()
        {
            Point3D outP = new Point3D(-x, -y, -z);
            return outP;
        }

public bool AreEqual(Point3D testPoint,double tol)
{ return Equal(testPoint, tol); }

/// <summary>
/// Compares the Euclidean distance against a fixed 1e-8 with a strict less-than, so a distance of
/// exactly 1e-8 is not equal.
/// </summary>
public bool Equal(Point3D testPoint)   
    {
        double dis = Distance(testPoint);
         
        if (dis < 0.00000001)
            return true;
        else
            return false;
    }
public bool Equal(Point3D testPoint,double tol)   
    {
        double dis = Distance(testPoint);
        
        if (dis < tol)
            return true;
        else
            return false;
    }
    // -------------------------------------------
public Point3D midPoint(Point3D a)
        {
            Point3D tempP = new Point3D((this.x + a.x)/2 ,(this.y + a.y)/2 ,(this.z + a.z)/2 );
            return tempP;
        }

/// <summary>
/// Overwrites this point with the unit cross product of v1 and v2.
/// </summary>
public void crossProd(Point3D v1, Point3D v2)    
        {
            x = v1.y * v2.z - v1.z * v2.y;
            y = v1.z * v2.x - v1.x * v2.z;
            z = v1.x * v2.y - v1.y * v2.x;

            // When v1 and v2 are parallel, the cross product is zero and Normalize turns every
            // coordinate into NaN (0/0).
            Normalize();
        }
    //------------MethodNormalize----------------------------------
public void Normalize()
        {

            // There is no zero check: a zero length gives NaN coordinates, and IsNaN detects this.
            double l = Length();
            
            x /= l;
            y /= l;
            z /= l;
        }
    //-------------Methodlength---------------------------------------
        public double Length()
        {

            return Math.Sqrt(x * x + y * y + z * z);
        }
    //----------Methoddistance----------------------------------------
        public double Distance(Point3D b)
        {
        return Math.Sqrt(Math.Pow(x - b.x, 2) + Math.Pow(y - b.y, 2) + Math.Pow(z - b.z, 2));
        }
/// <summary>
/// Ignores z, so (0,0,0) and (3,4,100) are 5 apart.
/// </summary>
public double Distance2D(Point3D b)
         {
             return Math.Sqrt(Math.Pow(x - b.x, 2)+ Math.Pow(y - b.y, 2));
         }
/// <summary>
/// Gives the same result as Distance2D. The argument is passed by ref and only read.
/// </summary>
public double Distance2DEx(ref Point3D b)
    {
        return Math.Sqrt(Math.Pow(x - b.x, 2) + Math.Pow(y - b.y, 2));
    }

    //----------Method biner csharp----------------------------------------
public void Serialize(System.IO.BinaryWriter writer )
    {
        // Writes three 8-byte doubles (24 bytes) in x, y, z order, and Deserialize reads them back
        // in the same order.
        writer.Write(x);
        writer.Write(y);
        writer.Write(z);
    }
public void Deserialize(System.IO.BinaryReader reader)
    {
        x = reader.ReadDouble();
        y = reader.ReadDouble();
        z = reader.ReadDouble();
    }
 
//--Trigonometric--
public static Point3D Polar(Point3D pt, double ang, double dst)
    {
        // The angle is normalised first so that the snapped values in Cos and Sin can match. For
        // example, Polar((1,2,3), 0, 5) gives (6,2,3), and z is always copied unchanged.
        ang = Point3D.FixAngle(ang);
        Point3D returnPoint;
        returnPoint = new Point3D(Point3D.Cos(ang) * dst + pt.x, Point3D.Sin(ang) * dst + pt.y, pt.z);
        return returnPoint;
    }
    public static double Cos(double angleRadius)
    {
        double tol3;
        tol3 = 0.0000001;
        // Each angle within 1e-7 of a listed value returns an exact result, so Polar lands on
        // exact coordinates instead of tiny residues such as 6e-17. Any other angle falls through
        // to Math.Cos.
        if (AreEqual(angleRadius, 0.0, tol3)) { return 1; }
        if (AreEqual(angleRadius, 1.5707963267948, tol3)) { return 0; }
        if (AreEqual(angleRadius, 3.1415926535898, tol3)) { return -1; }
        if (AreEqual(angleRadius, 4.7123889803844, tol3)) { return 0; }
        if (AreEqual(angleRadius, 6.2831853071796, tol3)) { return 1; }

        return Math.Cos(angleRadius);
    }
    public static double Sin(double angleRadius)
    {
        double tol3;
        tol3 = 0.0000001;

        if (AreEqual(angleRadius, 0.0, tol3)) { return 0; }
        if (AreEqual(angleRadius, 1.5707963267948, tol3)) { return 1; }
        if (AreEqual(angleRadius, 3.1415926535898, tol3)) { return 0; }
        if (AreEqual(angleRadius, 4.7123889803844, tol3)) { return -1; }
        if (AreEqual(angleRadius, 6.2831853071796, tol3)) { return 0; }
        return Math.Sin(angleRadius);
    }
    /// <summary>
    /// Uses a strict comparison, so a difference exactly equal to eq is not equal.
    /// </summary>
    public static bool AreEqual(double val1, double val2, double eq)
    {
        return Math.Abs(val1 - val2) < eq;
    }
/// <summary>
/// Maps an angle into the range from 0 up to 6.2831853071796 and snaps it within 1e-6 of the listed
/// values.
/// </summary>
public static double FixAngle(double inangle)
    {
        double tol = 0.000001;
        double fixangle = 0;

        // An input near 6.2831853071796 returns that value itself, not 0, before the modulo could
        // reduce it.
        if (AreEqual(inangle, 6.2831853071796, tol)) { return 6.2831853071796; };
        fixangle = inangle;
        {
            // In C#, % keeps the sign of the dividend, so -1 stays -1 here.
            fixangle %= 6.2831853071796;
            if (fixangle > (6.2831853071796 + tol))
                fixangle = fixangle - 6.2831853071796;
            // A negative remainder is shifted up: -1 becomes 5.2831853071796.
            if (fixangle + tol < 0)
                fixangle = fixangle + 6.2831853071796;
        }
        // The remainder is snapped again, so an input such as 7.8539816339744 (reduced to
        // 1.5707963267948) returns that exact listed value.
        if (AreEqual(fixangle, 0, tol)) { return 0; };
        if (AreEqual(fixangle, 1.5707963267948, tol)) { return 1.5707963267948; };
        if (AreEqual(fixangle, 3.1415926535898, tol)) { return 3.1415926535898; };
        if (AreEqual(fixangle, 4.7123889803844, tol)) { return 4.7123889803844; };
        if (AreEqual(fixangle, 6.2831853071796, tol)) { return 6.2831853071796; };

        return fixangle;
    }

    /// <summary>Rounds this vector.</summary>
    /// <param name="tol">The tolerance.</param>
    internal void Round(double tol)
    {
        // Same snapping as Refine, but with a tolerance chosen by the caller.
        if (Math.Abs(this.x) < tol) { this.x = 0; }
        if (Math.Abs(this.y) < tol) { this.y = 0; }
        if (Math.Abs(this.z) < tol) { this.z = 0; }
    }

    internal bool IsEmpty()
    {
        return true;
    }

    public bool IsOrigin()
    {
        // Uses exact comparison: 1e-12 is not treated as zero unless Refine or Round ran first.
        // Negative zero counts as zero.
        if (x==0&&y==0&&z==0)
        {
            return true;
        }
        return false;
    }

    public bool IsNaN()
    {
        // Returns true if any coordinate is NaN, for example after normalizing a zero vector.
        if (double.IsNaN(x)) { return true; }
        if (double.IsNaN(y)) { return true; }
        if (double.IsNaN(z)) { return true; }

        return false;
    }

    internal void Debug(string text)
    {
        System.Console.WriteLine(text + " " + this.X + "," + this.Y + "," + this.Z);
    }
    /// <summary>
    /// Prints the same text as Debug. Both write to the console using default double formatting.
    /// </summary>
    public void Print(string text)
    {
        System.Console.WriteLine(text + " " + this.X + "," + this.Y + "," + this.Z);
    }

public string GetString(int digit)
    {
        string format = "0" ;
        // digit 2 builds the format "0.00", so (1.234,5,0) gives "1.23,5.00,0.00". digit 0 or less
        // keeps "0", which rounds each value to a whole number.
        if (digit > 0)
        {
            format += ".";
            for (int i = 0; i < digit; i++)
            {
                format += "0";
            }
        }

        return X.ToString(format) + "," + Y.ToString(format) + "," + Z.ToString(format);
    }
}

}
