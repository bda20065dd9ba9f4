using System.IO;
using Mathematics.RationalNumbers;

namespace norvoTia.sdGeometry
{
	using System;

	/// <summary>
	/// Exact 2D point or vector with Rational components; the rational twin of Point2D, used by the
	/// rational polygon boolean code.
	/// </summary>
	[Serializable]
	public struct Point2DRat
	{
		public Rational x;
		public Rational y;

		public Rational X { get { return this.x; } set { this.x = value; } }
		public Rational Y { get { return this.y; } set { this.y = value; } }

		/// <summary>Each component goes through the explicit double conversion.</summary>
		public Point2D To2D { get { return new Point2D((double)this.x, (double)this.y); } }
		public Point3D To3D { get { return new Point3D((double)this.x, (double)this.y, 0); } }
		public Point3DRat To3DRat { get { return new Point3DRat(this.x, this.y, 0); } }

		public Point2DRat(Rational xx, Rational yy)
		{
			this.x = xx; this.y = yy;
		}
		public Point2DRat(Point2DRat k)
		{
			this.x = k.x; this.y = k.y;
		}
		/// <summary>z is dropped.</summary>
		public Point2DRat(Point3DRat k)
		{
			this.x = k.x; this.y = k.y;
		}

		//------------------Operator--------------------------------------------
		public static Point2DRat operator -(Point2DRat v1, Point2DRat v2)
		{
			return new Point2DRat(v1.x - v2.x, v1.y - v2.y);
		}
		public static Point2DRat operator +(Point2DRat v1, Point2DRat v2)
		{
			return new Point2DRat(v1.x + v2.x, v1.y + v2.y);
		}
		public static Point2DRat operator *(Point2DRat v1, Rational scale)
		{
			return new Point2DRat(v1.x * scale, v1.y * scale);
		}
		public static Point2DRat operator *(Rational scale, Point2DRat v1)
		{
			return new Point2DRat(v1.x * scale, v1.y * scale);
		}

		// -------------------------------------------
		public Point2DRat midPoint(Point2DRat a)
		{
			return new Point2DRat((this.x + a.x) / 2, (this.y + a.y) / 2);
		}

		/// <summary>The opposite vector (-x, -y).</summary>
		public Point2DRat Inverse()
		{
			return new Point2DRat(-this.x, -this.y);
		}

		/// <summary>Exact comparison of both components; no tolerance is needed.</summary>
		public bool Equal(Point2DRat testPoint)
		{
			return this.x == testPoint.x && this.y == testPoint.y;
		}

		/// <summary>The same exact comparison as Equal; rational points need no looser form.</summary>
		public bool EqualEx(Point2DRat testPoint)
		{
			return this.Equal(testPoint);
		}

		/// <summary>
		/// True when both vectors point the same way, whatever their lengths: the 2D cross product
		/// is zero and the dot product positive. Two zero vectors are equal.
		/// </summary>
		public bool EqualVec(Point2DRat vec)
		{
			if (this.Equal(vec))
				return true;
			return (this.x * vec.y - this.y * vec.x).Sign == 0 && (this.x * vec.x + this.y * vec.y).Sign > 0;
		}

		/// <summary>Exact when the squared distance is a perfect square, see Rational.Sqrt.</summary>
		public Rational Distance(Point2DRat b)
		{
			Rational dx = this.x - b.x;
			Rational dy = this.y - b.y;
			return Rational.Sqrt(dx * dx + dy * dy);
		}

		//----------Method biner csharp----------------------------------------
		public void Serialize(BinaryWriter writer)
		{
			this.x.Serialize(writer);
			this.y.Serialize(writer);
		}
		public void Deserialize(BinaryReader reader)
		{
			this.x.deserialize(reader);
			this.y.deserialize(reader);
		}

		public override bool Equals(object obj)
		{
			return obj is Point2DRat && this.Equal((Point2DRat)obj);
		}

		public override int GetHashCode()
		{
			return this.x.GetHashCode() ^ (this.y.GetHashCode() * 397);
		}

		/// <summary>The components as doubles, in the current culture, like Point3D.ToString2D.</summary>
		public override string ToString()
		{
			return ((double)this.x).ToString() + "," + ((double)this.y).ToString();
		}
	}
}
