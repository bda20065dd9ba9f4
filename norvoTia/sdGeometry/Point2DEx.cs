using System.IO;

namespace norvoTia.sdGeometry
{
	using System;

	/// <summary>
	/// A 2D point or vector with decimal components, the two-coordinate sibling of Point3DEx.
	/// </summary>
	[Serializable, System.ComponentModel.TypeConverterAttribute(typeof(System.ComponentModel.ExpandableObjectConverter))]
	public struct Point2DEx
	{
		public decimal x;
		public decimal y;

		public decimal X { get { return this.x; } set { this.x = value; } }
		public decimal Y { get { return this.y; } set { this.y = value; } }

		public Point2DEx(decimal xx, decimal yy)
		{
			this.x = xx; this.y = yy;
		}
		public Point2DEx(Point2DEx k)
		{
			this.x = k.x; this.y = k.y;
		}
		/// <summary>
		/// z is dropped.
		/// </summary>
		public Point2DEx(Point3DEx k)
		{
			this.x = k.x; this.y = k.y;
		}

		//------------------Operator--------------------------------------------
		public static Point2DEx operator -(Point2DEx v1, Point2DEx v2)
		{
			return new Point2DEx(v1.x - v2.x, v1.y - v2.y);
		}
		public static Point2DEx operator +(Point2DEx v1, Point2DEx v2)
		{
			return new Point2DEx(v1.x + v2.x, v1.y + v2.y);
		}
		public static Point2DEx operator *(Point2DEx v1, decimal scale)
		{
			return new Point2DEx(v1.x * scale, v1.y * scale);
		}
		public static Point2DEx operator *(decimal scale, Point2DEx v1)
		{
			return new Point2DEx(v1.x * scale, v1.y * scale);
		}

		public override string ToString()
		{
			return this.x.ToString() + "," + this.y.ToString();
		}

		/// <summary>
		/// The vector pointing the other way.
		/// </summary>
		public Point2DEx Inverse()
		{
			return new Point2DEx(-x, -y);
		}

		/// <summary>
		/// The square root is taken in double precision, so the result carries about 15 digits.
		/// </summary>
		public decimal Distance(Point2DEx b)
		{
			decimal dx = x - b.x, dy = y - b.y;
			return (decimal)Math.Sqrt((double)(dx * dx + dy * dy));
		}

		/// <summary>
		/// Each coordinate must lie within 1e-8 of the other point's.
		/// </summary>
		public bool Equal(Point2DEx testPoint)
		{
			decimal tol = 0.00000001m;
			return Math.Abs(x - testPoint.x) < tol && Math.Abs(y - testPoint.y) < tol;
		}

		public void Serialize(BinaryWriter writer)
		{
			writer.Write(x);
			writer.Write(y);
		}
		public void Deserialize(BinaryReader reader)
		{
			x = reader.ReadDecimal();
			y = reader.ReadDecimal();
		}
	}
}
