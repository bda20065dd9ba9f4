using System.IO;
using Mathematics.RationalNumbers;

namespace norvoTia.sdGeometry
{
	using System;

	/// <summary>
	/// A 3D point or vector with decimal components, for exact sums and products where double
	/// rounding would matter. Point3D.To3DEx and To3D convert between the two.
	/// </summary>
	[Serializable, System.ComponentModel.TypeConverterAttribute(typeof(System.ComponentModel.ExpandableObjectConverter))]
	public struct Point3DEx
	{
		public decimal x;
		public decimal y;
		public decimal z;

		public decimal X { get { return this.x; } set { this.x = value; } }
		public decimal Y { get { return this.y; } set { this.y = value; } }
		public decimal Z { get { return this.z; } set { this.z = value; } }

		public Point3D To3D { get { return new Point3D((double)this.x, (double)this.y, (double)this.z); } }
		public Point3DRat To3DRat { get { return new Point3DRat((Rational)this.x, (Rational)this.y, (Rational)this.z); } }

		public Point3DEx(decimal xx, decimal yy, decimal zz)
		{
			this.x = xx; this.y = yy; this.z = zz;
		}
		public Point3DEx(Point3DEx k)
		{
			this.x = k.x; this.y = k.y; this.z = k.z;
		}
		/// <summary>
		/// The point in the XY plane, with z = 0.
		/// </summary>
		public Point3DEx(Point2DEx k)
		{
			this.x = k.x; this.y = k.y; this.z = 0;
		}
		/// <summary>
		/// Each component goes through the explicit decimal conversion, which throws
		/// OverflowException for NaN, infinity or values beyond the decimal range.
		/// </summary>
		public Point3DEx(Point3D k)
		{
			this.x = (decimal)k.x; this.y = (decimal)k.y; this.z = (decimal)k.z;
		}

		//------------------Operator--------------------------------------------
		public static Point3DEx operator -(Point3DEx v1, Point3DEx v2)
		{
			return new Point3DEx(v1.x - v2.x, v1.y - v2.y, v1.z - v2.z);
		}
		public static Point3DEx operator +(Point3DEx v1, Point3DEx v2)
		{
			return new Point3DEx(v1.x + v2.x, v1.y + v2.y, v1.z + v2.z);
		}
		public static Point3DEx operator *(Point3DEx v1, decimal scale)
		{
			return new Point3DEx(v1.x * scale, v1.y * scale, v1.z * scale);
		}
		public static Point3DEx operator *(decimal scale, Point3DEx v1)
		{
			return new Point3DEx(v1.x * scale, v1.y * scale, v1.z * scale);
		}
		/// <summary>
		/// This is the cross product, as for Point3D. UnitX * UnitY gives UnitZ.
		/// </summary>
		public static Point3DEx operator *(Point3DEx v0, Point3DEx v1)
		{
			return new Point3DEx(v0.y * v1.z - v0.z * v1.y,
				v0.z * v1.x - v0.x * v1.z,
				v0.x * v1.y - v0.y * v1.x);
		}
		/// <summary>
		/// This is the dot product, as for Point3D. Example: (1,2,3) % (4,5,6) = 32.
		/// </summary>
		public static decimal operator %(Point3DEx v0, Point3DEx v1)
		{
			return (v0.x * v1.x + v0.y * v1.y + v0.z * v1.z);
		}

		public override string ToString()
		{
			return this.x.ToString() + "," + this.y.ToString() + "," + this.z.ToString();
		}

		public Point3DEx InverseVec()
		{
			return new Point3DEx(-x, -y, -z);
		}

		/// <summary>
		/// The result is normalized, like Point3D.crossProd. Parallel or zero inputs divide by zero.
		/// </summary>
		public void crossProd(Point3DEx v1, Point3DEx v2)
		{
			x = v1.y * v2.z - v1.z * v2.y;
			y = v1.z * v2.x - v1.x * v2.z;
			z = v1.x * v2.y - v1.y * v2.x;

			Normalize();
		}

		/// <summary>
		/// A zero vector divides by zero and throws DivideByZeroException.
		/// </summary>
		public void Normalize()
		{
			decimal l = Length();

			x /= l;
			y /= l;
			z /= l;
		}

		/// <summary>
		/// The square root is taken in double precision, so the result carries about 15 digits.
		/// </summary>
		public decimal Length()
		{
			return (decimal)Math.Sqrt((double)(x * x + y * y + z * z));
		}

		public decimal Distance(Point3DEx b)
		{
			return (b - this).Length();
		}

		/// <summary>
		/// This compares the 3D distance against a fixed tolerance of 1e-8.
		/// </summary>
		public bool Equal(Point3DEx testPoint)
		{
			return Distance(testPoint) < 0.00000001m;
		}
		public bool Equal(Point3DEx testPoint, decimal tol)
		{
			return Distance(testPoint) < tol;
		}
	}
}
