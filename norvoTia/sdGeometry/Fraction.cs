using System;

namespace norvoTia.sdGeometry
{
	/// <summary>
	/// A decimal value as a reduced fraction of two longs, for the fractional and architectural
	/// dimension formats. The sign is carried by the numerator.
	/// </summary>
	[Serializable]
	public struct Fraction
	{
		public long Numerator;
		public long Denominator;

		public Fraction(long numerator, long denominator)
		{
			this.Numerator = numerator;
			this.Denominator = denominator;
		}

		/// <summary>
		/// The exact fraction of the decimal, reduced. A decimal is an integer over a power of ten:
		/// 3.5 gives 7/2 and 0.375 gives 3/8. Values with more than 18 decimal places are first
		/// rounded to 18 so that the denominator fits a long.
		/// </summary>
		public static Fraction ToFraction(decimal value)
		{
			int scale = (decimal.GetBits(value)[3] >> 16) & 0xFF;
			if (scale > 18)
			{
				scale = 18;
				value = decimal.Round(value, scale);
			}
			long denominator = 1;
			for (int i = 0; i < scale; i++)
				denominator *= 10;
			long numerator = checked((long)(value * denominator));
			long a = Math.Abs(numerator);
			long b = denominator;
			while (b != 0)
			{
				long t = a % b;
				a = b;
				b = t;
			}
			if (a > 1)
			{
				numerator /= a;
				denominator /= a;
			}
			return new Fraction(numerator, denominator);
		}
	}
}
