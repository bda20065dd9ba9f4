/*
 * Exercises the exact rational number type and the geometry built on it, as xUnit facts and
 * theories. The early tests cover arithmetic, equality and hashing of unreduced forms, ordering,
 * conversions to and from double and decimal, powers and roots, and a binary round trip through a
 * MemoryStream. The later tests move to points, point lists and polygons with rational
 * coordinates. The RatPolygon helper builds those polygons from flat x, y pairs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Mathematics.RationalNumbers;
using norvoTia.sdGeometry;
using Xunit;

namespace norvoTia.Tests
{
	public class RationalTests
	{
		[Fact]
		public void ArithmeticIsExactWhereDoublesRound()
		{
			Rational third = new Rational(1, 3);
			Assert.True(third * 3 == 1);
			Assert.True(third + third + third == Rational.One);

			// 0.1 + 0.2 != 0.3 in double, but the conversion takes each double at its decimal value.
			Assert.NotEqual(0.3, 0.1 + 0.2);
			// If the conversion reads 0.1 as 1/10, ten of them add to exactly 10/10 = 1, which the
			// loop below checks.
			Assert.True((Rational)0.1 + (Rational)0.2 == (Rational)0.3);
			Rational sum = 0;
			for (int i = 0; i < 10; i++)
				sum += (Rational)0.1;
			Assert.True(sum == 1);

			// 1e16 + 1 is lost in double, not in a rational.
			Rational big = (Rational)1e16;
			Assert.True(big + 1 > big);
			// Above 2^53 neighbouring doubles are 2 apart, so 1e16 + 1 rounds back to 1e16 in
			// double.
			Assert.True(big + 1 - big == 1);
		}

		[Fact]
		public void EqualValuesWithDifferentFormsAreEqualAndHashAlike()
		{
			Assert.Equal(new Rational(1, 2), new Rational(2, 4));
			// Equal values must hash alike, or 1/2 and 50/100 would land in different dictionary
			// buckets.
			Assert.Equal(new Rational(1, 2).GetHashCode(), new Rational(50, 100).GetHashCode());
			Assert.True(new Rational(1, -2) == new Rational(-1, 2));
			Assert.True(new Rational(3, 6) == (Rational)0.5m);
			Assert.True(new Rational(0, 5) == Rational.Zero);

			// default(Rational), as in a new Rational[] array, is zero and usable.
			Rational[] cells = new Rational[2];
			// Array cells are zero-filled without any constructor running, so these checks cover
			// comparison, hashing, addition and double conversion on that raw default.
			Assert.True(cells[0] == 0);
			Assert.Equal(Rational.Zero.GetHashCode(), cells[0].GetHashCode());
			Assert.True(cells[0] + new Rational(1, 4) == new Rational(1, 4));
			Assert.Equal(0.0, (double)cells[1]);
		}

		[Fact]
		public void ComparisonFollowsSignAndMagnitude()
		{
			Assert.True(new Rational(-1, 2) < new Rational(1, 3));
			Assert.True(new Rational(-3, 4) < 0);
			Assert.True(new Rational(-1, 3) > new Rational(-1, 2));
			Assert.True(new Rational(2, 3) >= new Rational(4, 6));
			Assert.False(new Rational(2, 3) > new Rational(4, 6));
			// The double 1.0 / 3 is a terminating fraction, so its exact rational cannot equal
			// 1/3.
			Assert.True(new Rational(1, 3) != (Rational)(1.0 / 3));
			Assert.Equal(new Rational(3, 4), Rational.Abs(new Rational(-3, 4)));
			Assert.Equal(new Rational(1, 2), Rational.Max(new Rational(-1, 1), new Rational(1, 2)));
			// -7/2 is -3.5, which lies below -3.
			Assert.True(new Rational(-7, 2).CompareTo(new Rational(-3, 1)) < 0);
		}

		[Theory]
		[InlineData(0.1)]
		[InlineData(-123456.789)]
		[InlineData(1.0 / 3)]
		[InlineData(1e-300)]
		[InlineData(6.02214076e23)]
		public void DoubleRoundTripsThroughRational(double value)
		{
			// The cases run from very small to very large magnitudes and include a non-terminating
			// quotient.
			Assert.Equal(value, (double)(Rational)value);
		}

		[Fact]
		public void ConversionsOutTruncateOrRoundAsDocumented()
		{
			Assert.Equal(1.0 / 3, (double)new Rational(1, 3));
			// -3.5 becomes -3, so the conversion truncates toward zero rather than flooring to -4.
			Assert.Equal(-3, (int)new Rational(-7, 2));
			Assert.Equal(0.375m, (decimal)new Rational(3, 8));
			// 1/3 is 0.333333… and is cut to six places as 333333/1000000.
			Assert.Equal(new Rational(333333, 1000000), Rational.RoundEx(new Rational(1, 3), 6));
			// -0.0000005 sits exactly halfway and rounds away from zero to -0.000001.
			Assert.Equal(new Rational(-1, 1000000), Rational.RoundEx((Rational)(-0.0000005), 6));
		}

		[Fact]
		public void PowSqrtAndDivisionByZero()
		{
			Assert.Equal(new Rational(4, 9), Rational.Pow(new Rational(2, 3), 2));
			// A negative exponent inverts the base: (2/3)^-2 = (3/2)^2 = 9/4.
			Assert.Equal(new Rational(9, 4), Rational.Pow(new Rational(2, 3), -2));
			Assert.Equal(new Rational(3, 2), Rational.Sqrt(new Rational(9, 4)));
			// The square root of 2 is irrational, so the result is compared only to 12 decimal
			// places.
			Assert.Equal(Math.Sqrt(2), (double)Rational.Sqrt(2), 12);
			Assert.Throws<DivideByZeroException>(() => new Rational(1, 2) / Rational.Zero);
		}

		[Fact]
		public void SerializeThenDeserializeGivesTheSameValue()
		{
			// -22e20 / 7 has a numerator far beyond the range of long, so the round trip must keep
			// large parts.
			Rational value = new Rational(-22, 7) * (Rational)1e20;
			MemoryStream stream = new MemoryStream();
			value.Serialize(new BinaryWriter(stream));
			// The writer leaves the position at the end, and reading from there would find no
			// data.
			stream.Position = 0;
			Rational read = new Rational();
			read.deserialize(new BinaryReader(stream));
			Assert.Equal(value, read);
		}

		[Fact]
		public void Point3DRatReducesDirectionsToOneFormAndComparesDirections()
		{
			// Callers reduce segment directions so that parallel, same-sense directions compare Equal.
			Point3DRat a = new Point3DRat(new Rational(1, 2), new Rational(3, 4), 0);
			Point3DRat b = new Point3DRat(4, 6, 0);
			// (1/2, 3/4) and (4, 6) are both multiples of (2, 3), and both reduce to (2/3, 1, 0),
			// as checked next.
			a.ReduceVectorSize();
			b.ReduceVectorSize();
			Assert.True(a.Equal(b));
			Assert.True(a.Equal(new Point3DRat(new Rational(2, 3), 1, 0)));
			Point3DRat opposite = new Point3DRat(-2, -3, 0) * 5;
			opposite.ReduceVectorSize();
			// (-10, -15) reduces to the negated form, so the sense of the direction survives
			// reduction.
			Assert.False(opposite.Equal(a));
			Assert.True(opposite.Equal(a.InverseVec()));

			// EqualVec accepts positive multiples without prior reduction, but rejects the
			// opposite sense and a different direction.
			Assert.True(new Point3DRat(1, 2, 0).EqualVec(new Point3DRat(3, 6, 0)));
			Assert.False(new Point3DRat(1, 2, 0).EqualVec(new Point3DRat(-1, -2, 0)));
			Assert.False(new Point3DRat(1, 2, 0).EqualVec(new Point3DRat(1, 3, 0)));

			// * is the cross product, X × Y = Z; % is the dot product, 4 + 10 + 18 = 32.
			Assert.True((Point3DRat.UnitX * Point3DRat.UnitY).Equal(Point3DRat.UnitZ));
			Assert.True(new Point3DRat(1, 2, 3) % new Point3DRat(4, 5, 6) == 32);
		}

		[Fact]
		public void Point3DRatListGrowsAndKeepsItemsInItsArray()
		{
			Point3DRatList list = new Point3DRatList();
			// Forty additions check that the list grows and that _array keeps each item at its
			// index.
			for (int i = 0; i < 40; i++)
				list.Add(new Point3DRat(i, 0, 0));
			Assert.Equal(40, list.Count);
			Assert.True(list._array[39].Equal(new Point3DRat(39, 0, 0)));
			Assert.True(new Point3DRatList(list)[20].Equal(list[20]));
			list.RemoveAt(0);
			Assert.True(list[0].Equal(new Point3DRat(1, 0, 0)));
			// IndexOf compares by value: 4/2 equals 2, which sits at index 1 once the 0 is
			// removed.
			Assert.Equal(1, list.IndexOf(new Point3DRat(new Rational(4, 2), 0, 0)));
		}

		static PolygonRat RatPolygon(params int[] xy)
		{
			PolygonRat poly = new PolygonRat();
			// xy is read as consecutive x, y pairs, so its length must be even.
			for (int i = 0; i < xy.Length; i += 2)
				poly.Add(xy[i], xy[i + 1]);
			return poly;
		}

		[Fact]
		public void PolygonRatAreaFollowsAddedAndSetPoints()
		{
			PolygonRat poly = RatPolygon(0, 0, 10, 0, 10, 10);
			// The triangle is half of a 10 by 10 square, 50; adding (0, 10) makes the square, 100;
			// moving vertex 2 to (20, 10) makes a trapezoid, (10 + 20) / 2 × 10 = 150.
			Assert.Equal(50, poly.Area, 6);
			poly.Add(0, 10);
			Assert.Equal(100, poly.Area, 6);
			poly[2] = new Point2DRat(20, 10);
			Assert.Equal(150, poly.Area, 6);
		}

		[Fact]
		public void PolygonRatShrinkKeepsAVertexBetweenCollinearEdges()
		{
			// (5,0) lies on the straight bottom edge; its moved edges are parallel and its vertex
			// moves with them instead of landing on the origin.
			PolygonRat moved = RatPolygon(0, 0, 5, 0, 10, 0, 10, 10, 0, 10).Shrink(1, true);
			// Each vertex lands on the square running from -1 to 11, so all five keep distance 1
			// from the original edges.
			Assert.Equal(5, moved.profile.Count);
			foreach (Point2DRat pt in moved.profile)
			{
				Point2D p = pt.To2D;
				Assert.True(Math.Abs(Math.Abs(p.X - 5) - 6) < 1e-6 || Math.Abs(Math.Abs(p.Y - 5) - 6) < 1e-6, p.X + ", " + p.Y);
			}
		}

		[Fact]
		public void PolygonRatFindsCrossingEdgesAndClipsASegmentFromItsBoundary()
		{
			PolygonRat square = RatPolygon(0, 0, 10, 0, 10, 10, 0, 10);
			// The crossings are edge 0 with edge 0, and edge 3 with edge 1.
			Assert.True(square.IsIntersected(RatPolygon(5, -5, 5, 5, -5, 5, -5, -5)));
			// The triangle spans x from 20 to 30 and touches no edge of the square.
			Assert.False(square.IsIntersected(RatPolygon(20, 0, 30, 0, 30, 10)));

			// From a point on the left edge, a segment going in lies inside and one going out does not.
			List<Line2DRat> inside = square.Intersect(new Line2DRat(new Point2DRat(0, 5), new Point2DRat(5, 5)));
			// The whole segment from (0, 5) to (5, 5) lies inside, so it comes back as one piece
			// ending at (5, 5).
			Assert.Single(inside);
			Assert.True(inside[0].EndPoint.Equal(new Point2DRat(5, 5)));
			Assert.Empty(square.Intersect(new Line2DRat(new Point2DRat(0, 5), new Point2DRat(-5, 5))));
		}

		[Fact]
		public void FractionIsTheReducedExactDecimal()
		{
			// 3.5 is 35/10 and reduces to 7/2; the sign goes on the numerator, and zero becomes
			// 0/1.
			Fraction f = Fraction.ToFraction(3.5m);
			Assert.Equal(7, f.Numerator);
			Assert.Equal(2, f.Denominator);
			f = Fraction.ToFraction(-1.250m);
			Assert.Equal(-5, f.Numerator);
			Assert.Equal(4, f.Denominator);
			f = Fraction.ToFraction(0m);
			Assert.Equal(0, f.Numerator);
			Assert.Equal(1, f.Denominator);
		}

		/// <summary>
		/// The unique view of a rational polygon list refuses a batch that holds one polygon
		/// twice, as an array or as a list, and is left as it was.
		/// </summary>
		[Fact]
		public void UniquePolygonsRatRefusesABatchHoldingAPolygonTwice()
		{
			PolygonRat poly = RatPolygon(0, 0, 10, 0, 10, 10);
			PolygonsRat unique = PolygonsRat.Unique(new PolygonsRat());
			// Both overloads are covered: a plain array and a PolygonsRat.
			Assert.Throws<ArgumentException>(() => unique.AddRange(new[] { poly, poly }));
			Assert.Throws<ArgumentException>(() => unique.AddRange(new PolygonsRat(new[] { poly, poly })));
			// The refused batch leaves not even its first polygon behind.
			Assert.Empty(unique);
		}

		/// <summary>
		/// With the self-intersection flag, ExecuteExt hands back the outer region it finds: for a
		/// plain square, the square itself.
		/// </summary>
		[Fact]
		public void ExecuteExtWithTheSelfIntersectionFlagReturnsTheOuterRegion()
		{
			PolygonRat square = RatPolygon(0, 0, 10, 0, 10, 10, 0, 10);
			PolygonsRat polys = new PolygonsRat();
			polys.Add(square);
			List<PolygonExtRat> result = new norvoTia.sdGeometry.BooleanOperation.PolygonWindingRat().ExecuteExt(polys, true, null, null);
			Assert.Single(result);
			// The face comes back equal to the input square, and its shellist is empty.
			Assert.True(result[0].face.IsEqual(square));
			Assert.Empty(result[0].shellist);
		}
	}
}
