using System;
using System.Globalization;
using System.IO;
using System.Numerics;
using norvoTia.sdGeometry;

namespace Mathematics.RationalNumbers
{
	/// <summary>
	/// Exact rational number: a reduced fraction of two BigIntegers with a positive denominator.
	/// Sums, products and comparisons are exact; only Sqrt, Cos, PI and the double conversions
	/// approximate.
	/// </summary>
	[Serializable]
	public struct Rational : IComparable, IComparable<Rational>, IEquatable<Rational>
	{
		private BigInteger numerator;
		// Zero only in default(Rational), which stands for 0/1, so arrays of Rational start at zero.
		private BigInteger denominator;

		public BigInteger Numerator { get { return this.numerator; } }
		public BigInteger Denominator { get { return this.denominator.IsZero ? BigInteger.One : this.denominator; } }

		public static Rational Zero { get { return new Rational(BigInteger.Zero, BigInteger.One); } }
		public static Rational One { get { return new Rational(BigInteger.One, BigInteger.One); } }
		/// <summary>Math.PI taken as an exact fraction, so it is the double value of pi, not pi.</summary>
		public static Rational PI { get { return (Rational)Math.PI; } }

		/// <summary>1/x. Throws DivideByZeroException for zero.</summary>
		public Rational Inverse { get { return new Rational(this.Denominator, this.numerator); } }

		public Rational(double value)
		{
			this = FromDouble(value);
		}

		public Rational(int numerator, int denominator) : this((BigInteger)numerator, (BigInteger)denominator)
		{
		}

		public Rational(long numerator, long denominator) : this((BigInteger)numerator, (BigInteger)denominator)
		{
		}

		/// <summary>
		/// Reduces by the greatest common divisor and moves the sign to the numerator, so equal
		/// values always have the same fields.
		/// </summary>
		public Rational(BigInteger numerator, BigInteger denominator)
		{
			if (denominator.IsZero)
				throw new DivideByZeroException();
			if (denominator.Sign < 0)
			{
				numerator = -numerator;
				denominator = -denominator;
			}
			BigInteger gcd = BigInteger.GreatestCommonDivisor(numerator, denominator);
			if (!gcd.IsOne && !gcd.IsZero)
			{
				numerator /= gcd;
				denominator /= gcd;
			}
			this.numerator = numerator;
			this.denominator = denominator;
		}

		public int Sign { get { return this.numerator.Sign; } }

		#region conversions

		/// <summary>
		/// Takes the shortest decimal text that reads back as the same double (at most 17
		/// digits), so 0.1 becomes exactly 1/10 and (double)(Rational)d gives d again.
		/// </summary>
		private static Rational FromDouble(double value)
		{
			if (double.IsNaN(value) || double.IsInfinity(value))
				throw new OverflowException("Rational cannot hold " + value.ToString(CultureInfo.InvariantCulture));
			if (value == 0)
				return Zero;
			string text = null;
			for (int digits = 15; digits <= 17; digits++)
			{
				text = value.ToString("E" + (digits - 1).ToString(CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
				if (double.Parse(text, CultureInfo.InvariantCulture) == value)
					break;
			}
			// text is "-d.dddE+xxx": the digits without the point, and the power of ten of the last digit.
			int e = text.IndexOf('E');
			string mantissa = text.Substring(0, e).Replace(".", "");
			int exponent = int.Parse(text.Substring(e + 1), CultureInfo.InvariantCulture);
			int fraction = text.Substring(0, e).Length - text.IndexOf('.') - 1;
			BigInteger num = BigInteger.Parse(mantissa, CultureInfo.InvariantCulture);
			int power = exponent - fraction;
			if (power >= 0)
				return new Rational(num * BigInteger.Pow(10, power), BigInteger.One);
			return new Rational(num, BigInteger.Pow(10, -power));
		}

		public static implicit operator Rational(int value)
		{
			return new Rational((BigInteger)value, BigInteger.One);
		}

		public static implicit operator Rational(long value)
		{
			return new Rational((BigInteger)value, BigInteger.One);
		}

		/// <summary>
		/// Implicit, so that doubles mix with rationals in arithmetic and comparisons; the value
		/// is taken exactly as its shortest decimal form (see FromDouble).
		/// </summary>
		public static implicit operator Rational(double value)
		{
			return FromDouble(value);
		}

		/// <summary>Exact: a decimal is an integer over a power of ten.</summary>
		public static implicit operator Rational(decimal value)
		{
			int[] bits = decimal.GetBits(value);
			BigInteger num = ((BigInteger)(uint)bits[2] << 64) | ((BigInteger)(uint)bits[1] << 32) | (uint)bits[0];
			if (bits[3] < 0)
				num = -num;
			int scale = (bits[3] >> 16) & 0xFF;
			return new Rational(num, BigInteger.Pow(10, scale));
		}

		/// <summary>
		/// The nearest double (halves to even), found from a 53-bit quotient so that numerators
		/// and denominators beyond the double range still convert.
		/// </summary>
		public static explicit operator double(Rational value)
		{
			if (value.numerator.IsZero)
				return 0;
			BigInteger a = BigInteger.Abs(value.numerator);
			BigInteger b = value.Denominator;
			// The quotient gets 54 or 55 bits; the bits beyond 53 and the remainder decide the rounding.
			int shift = 54 - (BitLength(a) - BitLength(b));
			BigInteger rest;
			BigInteger q = shift >= 0 ? BigInteger.DivRem(a << shift, b, out rest) : BigInteger.DivRem(a, b << -shift, out rest);
			int extra = BitLength(q) - 53;
			BigInteger half = BigInteger.One << (extra - 1);
			BigInteger low = q & ((BigInteger.One << extra) - 1);
			q >>= extra;
			shift -= extra;
			if (low > half || (low == half && (!rest.IsZero || !q.IsEven)))
				q += 1;
			double result = ScaleByPowerOfTwo((double)q, -shift);
			return value.numerator.Sign < 0 ? -result : result;
		}

		/// <summary>
		/// Rounds to as many decimal places as fit in a decimal (at most 28); overflows like decimal
		/// does.
		/// </summary>
		public static explicit operator decimal(Rational value)
		{
			BigInteger abs = BigInteger.Abs(value.numerator);
			BigInteger den = value.Denominator;
			BigInteger max = (BigInteger.One << 96) - 1;
			for (int scale = 28; scale >= 0; scale--)
			{
				BigInteger q = (abs * BigInteger.Pow(10, scale) * 2 + den) / (den * 2);
				if (q > max)
					continue;
				// Trailing zeros are dropped, so 3/8 gives 0.375 rather than 0.3750...0.
				while (scale > 0 && (q % 10).IsZero)
				{
					q /= 10;
					scale--;
				}
				return new decimal(unchecked((int)(uint)(q & uint.MaxValue)), unchecked((int)(uint)((q >> 32) & uint.MaxValue)), unchecked((int)(uint)(q >> 64)), value.numerator.Sign < 0, (byte)scale);
			}
			throw new OverflowException();
		}

		/// <summary>Truncates toward zero, like a cast from double.</summary>
		public static explicit operator int(Rational value)
		{
			return (int)BigInteger.Divide(value.numerator, value.Denominator);
		}

		public static explicit operator long(Rational value)
		{
			return (long)BigInteger.Divide(value.numerator, value.Denominator);
		}

		public double ToDouble()
		{
			return (double)this;
		}

		/// <summary>The nearest double after rounding to the given number of decimal places.</summary>
		public double ToDouble(int digits)
		{
			return (double)RoundEx(this, digits);
		}

		private static int BitLength(BigInteger value)
		{
			byte[] bytes = value.ToByteArray();
			int top = bytes.Length - 1;
			while (top > 0 && bytes[top] == 0)
				top--;
			int bits = top * 8;
			for (int b = bytes[top]; b != 0; b >>= 1)
				bits++;
			return bits;
		}

		private static double ScaleByPowerOfTwo(double value, int exponent)
		{
			while (exponent > 1000) { value *= Math.Pow(2, 1000); exponent -= 1000; }
			while (exponent < -1000) { value *= Math.Pow(2, -1000); exponent += 1000; }
			return value * Math.Pow(2, exponent);
		}

		#endregion

		#region operators

		public static Rational operator +(Rational a, Rational b)
		{
			return new Rational(a.numerator * b.Denominator + b.numerator * a.Denominator, a.Denominator * b.Denominator);
		}

		public static Rational operator -(Rational a, Rational b)
		{
			return new Rational(a.numerator * b.Denominator - b.numerator * a.Denominator, a.Denominator * b.Denominator);
		}

		public static Rational operator *(Rational a, Rational b)
		{
			return new Rational(a.numerator * b.numerator, a.Denominator * b.Denominator);
		}

		/// <summary>Throws DivideByZeroException when b is zero.</summary>
		public static Rational operator /(Rational a, Rational b)
		{
			return new Rational(a.numerator * b.Denominator, a.Denominator * b.numerator);
		}

		public static Rational operator -(Rational a)
		{
			return new Rational(-a.numerator, a.Denominator);
		}

		public static Rational operator +(Rational a)
		{
			return a;
		}

		public static bool operator ==(Rational a, Rational b)
		{
			return a.numerator == b.numerator && a.Denominator == b.Denominator;
		}

		public static bool operator !=(Rational a, Rational b)
		{
			return !(a == b);
		}

		public static bool operator <(Rational a, Rational b)
		{
			return a.CompareTo(b) < 0;
		}

		public static bool operator >(Rational a, Rational b)
		{
			return a.CompareTo(b) > 0;
		}

		public static bool operator <=(Rational a, Rational b)
		{
			return a.CompareTo(b) <= 0;
		}

		public static bool operator >=(Rational a, Rational b)
		{
			return a.CompareTo(b) >= 0;
		}

		#endregion

		#region comparison

		/// <summary>Cross-multiplies; both denominators are positive, so the order is kept.</summary>
		public int CompareTo(Rational other)
		{
			return (this.numerator * other.Denominator).CompareTo(other.numerator * this.Denominator);
		}

		public int CompareTo(object obj)
		{
			if (obj == null)
				return 1;
			return CompareTo((Rational)obj);
		}

		public bool Equals(Rational other)
		{
			return this == other;
		}

		public override bool Equals(object obj)
		{
			return obj is Rational && this == (Rational)obj;
		}

		public override int GetHashCode()
		{
			return this.numerator.GetHashCode() ^ (this.Denominator.GetHashCode() * 31);
		}

		#endregion

		#region functions

		public static Rational Abs(Rational value)
		{
			return value.numerator.Sign < 0 ? -value : value;
		}

		public static Rational Max(Rational a, Rational b)
		{
			return a >= b ? a : b;
		}

		public static Rational Min(Rational a, Rational b)
		{
			return a <= b ? a : b;
		}

		/// <summary>Exact for any whole exponent; a negative one inverts.</summary>
		public static Rational Pow(Rational value, int exponent)
		{
			if (exponent < 0)
				return Pow(value.Inverse, -exponent);
			return new Rational(BigInteger.Pow(value.numerator, exponent), BigInteger.Pow(value.Denominator, exponent));
		}

		/// <summary>
		/// Exact when numerator and denominator are both perfect squares (Sqrt(9/4) = 3/2);
		/// otherwise the double square root taken as a fraction.
		/// </summary>
		public static Rational Sqrt(Rational value)
		{
			if (value.numerator.Sign > 0)
			{
				BigInteger n = IntegerSqrt(value.numerator);
				BigInteger d = IntegerSqrt(value.Denominator);
				if (n * n == value.numerator && d * d == value.Denominator)
					return new Rational(n, d);
			}
			else if (value.numerator.IsZero)
			{
				return Zero;
			}
			return (Rational)Math.Sqrt((double)value);
		}

		private static BigInteger IntegerSqrt(BigInteger value)
		{
			if (value < 2)
				return value;
			// Newton's method from above, starting at a power of two not below the root.
			BigInteger x = BigInteger.One << ((BitLength(value) + 1) / 2);
			while (true)
			{
				BigInteger y = (x + value / x) >> 1;
				if (y >= x)
					return x;
				x = y;
			}
		}

		/// <summary>Goes through double; the result is Math.Cos as a fraction.</summary>
		public static Rational Cos(Rational radian)
		{
			return (Rational)Math.Cos((double)radian);
		}

		/// <summary>
		/// Rounds to the given number of decimal places, halves away from zero, so points that
		/// differ by noise below that step become exactly equal.
		/// </summary>
		public static Rational RoundEx(Rational value, int digits)
		{
			BigInteger scale = BigInteger.Pow(10, digits);
			BigInteger twice = value.numerator * scale * 2;
			BigInteger den = value.Denominator * 2;
			BigInteger rounded = BigInteger.Divide(twice + (twice.Sign < 0 ? -value.Denominator : value.Denominator), den);
			return new Rational(rounded, scale);
		}

		/// <summary>
		/// Degrees to radians with pi cut to 14 decimals, like sdMath.ToradianD for decimals.
		/// </summary>
		public static Rational ToradianD(Rational degree)
		{
			return degree / (Rational)180 * (Rational)3.14159265358979m;
		}

		/// <summary>
		/// Polar angle of a 2D rational vector in degrees, in the range [0, 360), like
		/// sdMath.FindAngle for Point2DEx: axis directions are exact, other angles come from
		/// Math.Atan, and the zero vector returns the sentinel 1000.
		/// </summary>
		public static Rational FindAngle(Point2DRat vector)
		{
			int sx = vector.x.Sign;
			int sy = vector.y.Sign;
			if (sx == 0 && sy == 0)
				return (Rational)1000;
			if (sx == 0)
				return (Rational)(sy > 0 ? 90 : 270);
			if (sy == 0)
				return (Rational)(sx > 0 ? 0 : 180);
			Rational angle = Abs((Rational)(Math.Atan((double)(vector.y / vector.x)) * 180.0 / Math.PI));
			if (sx > 0 && sy > 0)
				return angle;
			if (sx < 0 && sy < 0)
				return (Rational)180 + angle;
			if (sx < 0)
				return (Rational)180 - angle;
			return (Rational)360 - angle;
		}

		#endregion

		#region storage

		/// <summary>Numerator then denominator, each as a length-prefixed two's-complement byte array.</summary>
		public void Serialize(BinaryWriter writer)
		{
			byte[] num = this.numerator.ToByteArray();
			byte[] den = this.Denominator.ToByteArray();
			writer.Write(num.Length);
			writer.Write(num);
			writer.Write(den.Length);
			writer.Write(den);
		}

		public void deserialize(BinaryReader reader)
		{
			BigInteger num = new BigInteger(reader.ReadBytes(reader.ReadInt32()));
			BigInteger den = new BigInteger(reader.ReadBytes(reader.ReadInt32()));
			this = new Rational(num, den);
		}

		#endregion

		public override string ToString()
		{
			if (this.Denominator.IsOne)
				return this.numerator.ToString(CultureInfo.InvariantCulture);
			return this.numerator.ToString(CultureInfo.InvariantCulture) + "/" + this.Denominator.ToString(CultureInfo.InvariantCulture);
		}
	}
}
