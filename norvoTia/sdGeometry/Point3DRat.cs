using System.IO;
using System.Numerics;
using Mathematics.RationalNumbers;

namespace norvoTia.sdGeometry
{
	using System;

	/// <summary>
	/// Exact 3D point or vector with Rational components; the rational twin of Point3D, used by the
	/// solid boolean and splitting code so that equal points compare equal without a tolerance.
	/// </summary>
	[Serializable]
	public struct Point3DRat
	{
		public Rational x;
		public Rational y;
		public Rational z;

		public Rational X { get { return this.x; } set { this.x = value; } }
		public Rational Y { get { return this.y; } set { this.y = value; } }
		public Rational Z { get { return this.z; } set { this.z = value; } }

		/// <summary>Each component goes through the explicit double conversion.</summary>
		public Point3D To3D { get { return new Point3D((double)this.x, (double)this.y, (double)this.z); } }
		public Point2D To2D { get { return new Point2D((double)this.x, (double)this.y); } }
		/// <summary>z is dropped.</summary>
		public Point2DRat To2DRat { get { return new Point2DRat(this.x, this.y); } }

		public static Point3DRat Zero { get { return new Point3DRat(0, 0, 0); } }
		public static Point3DRat UnitX { get { return new Point3DRat(1, 0, 0); } }
		public static Point3DRat UnitY { get { return new Point3DRat(0, 1, 0); } }
		public static Point3DRat UnitZ { get { return new Point3DRat(0, 0, 1); } }

		public Point3DRat(Rational xx, Rational yy, Rational zz)
		{
			this.x = xx; this.y = yy; this.z = zz;
		}
		public Point3DRat(Rational xx, Rational yy)
		{
			this.x = xx; this.y = yy; this.z = 0;
		}
		public Point3DRat(Point3DRat k)
		{
			this.x = k.x; this.y = k.y; this.z = k.z;
		}
		public Point3DRat(Point3D k)
		{
			this.x = (Rational)k.x; this.y = (Rational)k.y; this.z = (Rational)k.z;
		}
		/// <summary>z is 0.</summary>
		public Point3DRat(Point2D k)
		{
			this.x = (Rational)k.x; this.y = (Rational)k.y; this.z = 0;
		}

		//------------------Operator--------------------------------------------
		public static Point3DRat operator -(Point3DRat v1, Point3DRat v2)
		{
			return new Point3DRat(v1.x - v2.x, v1.y - v2.y, v1.z - v2.z);
		}
		public static Point3DRat operator +(Point3DRat v1, Point3DRat v2)
		{
			return new Point3DRat(v1.x + v2.x, v1.y + v2.y, v1.z + v2.z);
		}
		public static Point3DRat operator *(Point3DRat v1, Rational scale)
		{
			return new Point3DRat(v1.x * scale, v1.y * scale, v1.z * scale);
		}
		public static Point3DRat operator *(Rational scale, Point3DRat v1)
		{
			return new Point3DRat(v1.x * scale, v1.y * scale, v1.z * scale);
		}
		/// <summary>
		/// Cross product, as for Point3D: right-handed, UnitX * UnitY gives UnitZ. Exact.
		/// </summary>
		public static Point3DRat operator *(Point3DRat v0, Point3DRat v1)
		{
			return new Point3DRat(v0.y * v1.z - v0.z * v1.y,
				v0.z * v1.x - v0.x * v1.z,
				v0.x * v1.y - v0.y * v1.x);
		}
		public static Point3DRat operator /(Point3DRat v1, Rational scale)
		{
			return new Point3DRat(v1.x / scale, v1.y / scale, v1.z / scale);
		}
		/// <summary>Dot product. Example: (1,2,3) % (4,5,6) = 32.</summary>
		public static Rational operator %(Point3DRat v0, Point3DRat v1)
		{
			return v0.x * v1.x + v0.y * v1.y + v0.z * v1.z;
		}

		// -------------------------------------------
		public void SetValue(Rational x1, Rational y1, Rational z1)
		{
			this.x = x1; this.y = y1; this.z = z1;
		}

		public Point3DRat midPoint(Point3DRat a)
		{
			return new Point3DRat((this.x + a.x) / 2, (this.y + a.y) / 2, (this.z + a.z) / 2);
		}

		public Point3DRat InverseVec()
		{
			return new Point3DRat(-this.x, -this.y, -this.z);
		}

		/// <summary>The vector from b to this point, this - b (as sdMath.Vector(this, b)).</summary>
		public Point3DRat Vector(Point3DRat b)
		{
			return this - b;
		}

		/// <summary>Exact comparison of all three components; no tolerance is needed.</summary>
		public bool Equal(Point3DRat testPoint)
		{
			return this.x == testPoint.x && this.y == testPoint.y && this.z == testPoint.z;
		}

		/// <summary>
		/// True when both vectors point the same way, whatever their lengths: the cross product is
		/// zero and the dot product positive. Opposite vectors give false (compare with
		/// InverseVec for that). Two zero vectors are equal.
		/// </summary>
		public bool EqualVec(Point3DRat vec)
		{
			if (this.Equal(vec))
				return true;
			Point3DRat cross = this * vec;
			return cross.IsOrigin() && (this % vec).Sign > 0;
		}

		public bool IsOrigin()
		{
			return this.x.Sign == 0 && this.y.Sign == 0 && this.z.Sign == 0;
		}

		/// <summary>
		/// The exact cross product v1 × v2. Unlike Point3D.crossProd the result is not normalized,
		/// so it stays exact; call Normalize where a unit vector is needed.
		/// </summary>
		public void crossProd(Point3DRat v1, Point3DRat v2)
		{
			this = v1 * v2;
		}

		/// <summary>
		/// Scales to unit length. The length comes from Rational.Sqrt, which is exact only for
		/// perfect squares, so the result is in general a close approximation. A zero vector stays
		/// zero.
		/// </summary>
		public void Normalize()
		{
			Rational l = this.Length();
			if (l.Sign == 0)
				return;
			this.x /= l;
			this.y /= l;
			this.z /= l;
		}

		public Rational Length()
		{
			return Rational.Sqrt(this % this);
		}

		public double Distance(Point3DRat b)
		{
			return (double)(this - b).Length();
		}

		/// <summary>
		/// Scales the vector, keeping its direction and sense, so that its largest component is 1
		/// or -1. Vectors that point the same way therefore end up equal, and the components stay
		/// small, as the double-precision side tests of planes built from such a normal need.
		/// Example: (1/2, 3/4, 0) becomes (2/3, 1, 0). A zero vector is unchanged.
		/// </summary>
		public void ReduceVectorSize()
		{
			if (this.IsOrigin())
				return;
			Rational m = Rational.Max(Rational.Max(Rational.Abs(this.x), Rational.Abs(this.y)), Rational.Abs(this.z));
			this.x = this.x / m;
			this.y = this.y / m;
			this.z = this.z / m;
		}

		//----------Method biner csharp----------------------------------------
		public void Serialize(BinaryWriter writer)
		{
			this.x.Serialize(writer);
			this.y.Serialize(writer);
			this.z.Serialize(writer);
		}
		public void Deserialize(BinaryReader reader)
		{
			this.x.deserialize(reader);
			this.y.deserialize(reader);
			this.z.deserialize(reader);
		}

		public override bool Equals(object obj)
		{
			return obj is Point3DRat && this.Equal((Point3DRat)obj);
		}

		public override int GetHashCode()
		{
			return this.x.GetHashCode() ^ (this.y.GetHashCode() * 397) ^ (this.z.GetHashCode() * 7919);
		}

		/// <summary>The components as doubles, in the current culture, like Point3D.ToString.</summary>
		public override string ToString()
		{
			return ((double)this.x).ToString() + "," + ((double)this.y).ToString() + "," + ((double)this.z).ToString();
		}

		/// <summary>
		/// The exact components (Rational.ToString, numerator/denominator) joined by commas, so
		/// equal points give the same text; used as a dictionary key.
		/// </summary>
		public string ToHashString()
		{
			return this.x.ToString() + "," + this.y.ToString() + "," + this.z.ToString();
		}
	}
}
