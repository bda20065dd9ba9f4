using System.IO;
using Mathematics.RationalNumbers;

namespace norvoTia.sdGeometry
{
	using System;

	/// <summary>
	/// A 2D point or vector in double precision, the two-coordinate sibling of Point3D.
	/// </summary>
	[Serializable, System.ComponentModel.TypeConverterAttribute(typeof(System.ComponentModel.ExpandableObjectConverter))]
	public struct Point2D
	{
		public double x;
		public double y;

		public double X { get { return this.x; } set { this.x = value; } }
		public double Y { get { return this.y; } set { this.y = value; } }

		/// <summary>
		/// The point in the XY plane, with z = 0.
		/// </summary>
		public Point3D To3D { get { return new Point3D(this.x, this.y, 0); } }
		/// <summary>
		/// Each component goes through the explicit Rational conversion.
		/// </summary>
		public Point2DRat To2DRat { get { return new Point2DRat((Rational)this.x, (Rational)this.y); } }

		public Point2D(double xx, double yy)
		{
			this.x = xx; this.y = yy;
		}
		public Point2D(Point2D k)
		{
			this.x = k.x; this.y = k.y;
		}
		/// <summary>
		/// z is dropped.
		/// </summary>
		public Point2D(Point3D k)
		{
			this.x = k.x; this.y = k.y;
		}

		//------------------Operator--------------------------------------------
		public static Point2D operator -(Point2D v1, Point2D v2)
		{
			return new Point2D(v1.x - v2.x, v1.y - v2.y);
		}
		public static Point2D operator +(Point2D v1, Point2D v2)
		{
			return new Point2D(v1.x + v2.x, v1.y + v2.y);
		}
		public static Point2D operator *(Point2D v1, double scale)
		{
			return new Point2D(v1.x * scale, v1.y * scale);
		}
		public static Point2D operator *(double scale, Point2D v1)
		{
			return new Point2D(v1.x * scale, v1.y * scale);
		}

		/// <summary>
		/// The output uses the current culture, like Point3D.ToString.
		/// </summary>
		public override string ToString()
		{
			return this.x.ToString() + "," + this.y.ToString();
		}

		/// <summary>
		/// The vector pointing the other way.
		/// </summary>
		public Point2D Inverse()
		{
			return new Point2D(-x, -y);
		}

		public Point2D midPoint(Point2D a)
		{
			return new Point2D((this.x + a.x) / 2, (this.y + a.y) / 2);
		}

		public double Distance(Point2D b)
		{
			return Math.Sqrt(Math.Pow(x - b.x, 2) + Math.Pow(y - b.y, 2));
		}
		/// <summary>
		/// Distance to b seen from above: b's z is ignored.
		/// </summary>
		public double Distance(Point3D b)
		{
			return Math.Sqrt(Math.Pow(x - b.x, 2) + Math.Pow(y - b.y, 2));
		}

		/// <summary>
		/// This compares the distance against a fixed tolerance of 1e-8, as Point3D.Equal does.
		/// </summary>
		public bool Equal(Point2D testPoint)
		{
			return Distance(testPoint) < 0.00000001;
		}
		public bool Equal(Point2D testPoint, double tol)
		{
			return Distance(testPoint) < tol;
		}
		/// <summary>
		/// A looser test used to match wall ends: each coordinate on its own must lie within 1e-6,
		/// so the test is a small square around the point rather than a circle.
		/// </summary>
		public bool EqualEx(Point2D testPoint)
		{
			double tol = 0.000001;
			return Math.Abs(x - testPoint.x) < tol && Math.Abs(y - testPoint.y) < tol;
		}

		//----------Method biner csharp----------------------------------------
		public void Serialize(BinaryWriter writer)
		{
			writer.Write(x);
			writer.Write(y);
		}
		public void Deserialize(BinaryReader reader)
		{
			x = reader.ReadDouble();
			y = reader.ReadDouble();
		}
	}
}
