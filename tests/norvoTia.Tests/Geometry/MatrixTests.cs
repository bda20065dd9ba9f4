using System;
using norvoTia.sdGeometry;
using Xunit;

namespace norvoTia.Tests
{
	public class MatrixTests
	{
		const double Tol = 1e-9;

		static void AssertPoint(double x, double y, double z, Point3D p)
		{
			Assert.Equal(x, p.x, 9);
			Assert.Equal(y, p.y, 9);
			Assert.Equal(z, p.z, 9);
		}

		[Fact]
		public void RotateTakesDegreesAndTurnsClockwiseAboutTheAxisFromP1ToP2()
		{
			// 90 (degrees, not radians) about +Z: (1,0,0) goes to (0,-1,0). The view animation
			// relies on this sign: it passes the negated angle to turn one axis onto another.
			sdMatrix m = new sdMatrix();
			m.Rotate(Point3D.Zero, Point3D.UnitZ, 90);
			Point3D p = new Point3D(1, 0, 0);
			m.TransFormPts(ref p);
			AssertPoint(0, -1, 0, p);

			// Swapping p1 and p2 reverses the axis and so the direction.
			m.SetIdentity();
			m.Rotate(Point3D.UnitZ, Point3D.Zero, 90);
			p = new Point3D(1, 0, 0);
			m.TransFormPts(ref p);
			AssertPoint(0, 1, 0, p);

			// The axis passes through p1, not the origin: the pivot itself stays put.
			Point3D pivot = new Point3D(5, 5, 0);
			m.SetIdentity();
			m.Rotate(pivot, pivot + Point3D.UnitZ, 180);
			Point3D q = new Point3D(6, 5, 3);
			Point3D c = pivot;
			m.TransFormPts(ref q);
			m.TransFormPts(ref c);
			AssertPoint(4, 5, 3, q);
			AssertPoint(5, 5, 0, c);
		}

		[Fact]
		public void StepsApplyInCallOrderAndInverseUndoesThem()
		{
			// Each call acts after the ones before: rotate first, then translate.
			sdMatrix m = new sdMatrix();
			m.Rotate(Point3D.Zero, Point3D.UnitZ, 90);
			m.Translate(10, 0, 0);
			Point3D p = new Point3D(1, 0, 0);
			m.TransFormPts(ref p);
			AssertPoint(10, -1, 0, p);

			m.Rotate(new Point3D(1, 2, 3), new Point3D(-2, 4, 7), 33.3);
			m.Scale(2, 3, 0.5, new Point3D(1, 1, 1));
			sdMatrix inv = m.Inverse();
			Point3DList pts = new Point3DList();
			pts.Add(new Point3D(1.5, -2, 7));
			pts.Add(new Point3D(-3, 0.25, 4));
			Point3D[] original = pts.ToArray();
			m.TransFormPts(pts);
			Assert.False(pts[0].Equal(original[0], 1e-3));
			inv.TransFormPts(pts);
			for (int i = 0; i < original.Length; i++)
				Assert.True(pts[i].Equal(original[i], Tol));

			// M × M⁻¹ is the identity.
			sdMatrix.matrixPreMultiply(m.mat, inv.mat);
			for (int r = 0; r < 4; r++)
				for (int col = 0; col < 4; col++)
					Assert.Equal(r == col ? 1.0 : 0.0, inv.mat[r, col], 9);
		}

		[Fact]
		public void OpenGlOrderIsColumnMajorWithTranslationAt12To14()
		{
			sdMatrix m = new sdMatrix();
			m.Rotate(Point3D.Zero, Point3D.UnitZ, 90);
			m.Translate(7, 8, 9);
			double[] gl = new double[16];
			sdMatrix.Past4x4to16MatrixOpenGL(m.mat, gl);
			Assert.Equal(7, gl[12], 12);
			Assert.Equal(8, gl[13], 12);
			Assert.Equal(9, gl[14], 12);
			Assert.Equal(0, gl[3]);
			Assert.Equal(1, gl[15]);
			// The first four values are the image of the X axis: (0,-1,0).
			Assert.Equal(-1, gl[1], 12);
			Assert.Equal(m.mat[1, 0], gl[1]);
			Assert.Equal(m.mat[0, 1], gl[4]);

			// The row-major form keeps the translation in the last column instead.
			double[] rows = new double[16];
			sdMatrix.Past4x4to16Matrix(m.mat, rows);
			Assert.Equal(7, rows[3], 12);
			Assert.Equal(8, rows[7], 12);

			// Both round trips give the matrix back, and GetTranslationVec reads the same column.
			double[,] back = new double[4, 4];
			sdMatrix.PastOpenGL16to4x4Matrix(gl, back);
			Assert.Equal(m.mat, back);
			sdMatrix.Past16to4x4Matrix(rows, back);
			Assert.Equal(m.mat, back);
			AssertPoint(7, 8, 9, sdMatrix.GetTranslationVec(back));
		}

		[Fact]
		public void UniUcsMatrixDropsScaleAndTranslation()
		{
			sdMatrix m = new sdMatrix();
			m.Rotate(Point3D.Zero, Point3D.UnitZ, 30);
			m.Scale(4, 4, 4);
			m.Translate(1, 2, 3);
			double[] gl = new double[16];
			sdMatrix.Past4x4to16MatrixOpenGL(m.mat, gl);
			double[] uni = sdMatrix.GetUniUCSMatrix(gl);
			Assert.Equal(0, uni[12]);
			Assert.Equal(0, uni[13]);
			Assert.Equal(0, uni[14]);
			Assert.Equal(1, uni[15]);
			Point3D x, y, z;
			sdMatrix.GetUCSAxis(uni, out x, out y, out z, false);
			Assert.Equal(1, x.Length(), 12);
			Assert.Equal(1, y.Length(), 12);
			AssertPoint(0, 0, 1, z);
			Assert.Equal(4, gl[0] / uni[0], 9);
		}

		[Fact]
		public void Point3DListGrowsPastItsCapacityAndKeepsCountSeparateFromTheArray()
		{
			Point3DList list = new Point3DList(2);
			Assert.Equal(0, list.Count);
			Assert.Equal(2, list._array.Length);
			for (int i = 0; i < 5; i++)
				Assert.Equal(i, list.Add(new Point3D(i, 0, 0)));
			Assert.Equal(5, list.Count);
			// The array is replaced on growth and keeps spare slots beyond Count.
			Assert.True(list._array.Length >= 5);
			for (int i = 0; i < 5; i++)
				Assert.Equal(i, list._array[i].x);
			Assert.Throws<ArgumentOutOfRangeException>(() => list[5]);

			// A list made empty by Clear or RemoveAt keeps working; AddRange copies only Count items.
			Point3DList other = new Point3DList();
			other.AddRange(list);
			other.RemoveAt(0);
			Assert.Equal(4, other.Count);
			Assert.Equal(1, other[0].x);
			list.Clear();
			Assert.Equal(0, list.Count);
			Assert.Equal(4, other.Count);

			// The copy constructor does not share storage with its source.
			Point3DList copy = new Point3DList(other);
			copy[0] = new Point3D(99, 0, 0);
			Assert.Equal(1, other[0].x);

			// The matrix transforms only the listed points, through _array.
			sdMatrix t = new sdMatrix();
			t.Translate(0, 0, 5);
			t.TransFormPts(other);
			Assert.Equal(5, other[3].z);
			Assert.Equal(0, other._array[4].z);
		}

		[Fact]
		public void PolygonAreaFollowsEditsAndSubdivideLeavesThePolygonInPlace()
		{
			Polygon poly = new Polygon();
			poly.Add(0, 0);
			poly.Add(10, 0);
			poly.Add(10, 10);
			Assert.Equal(50, poly.Area, 6);
			poly.Add(0, 10);
			Assert.Equal(100, poly.Area, 6);
			sdMatrix m = new sdMatrix();
			m.SetIdentity();
			m.Scale(2, 2, 2, Point3D.Zero);
			poly.ApplyMatrix(m);
			Assert.Equal(400, poly.Area, 6);

			// Subdividing works on a copy: the result is mapped back and the polygon stays put.
			Polygon sq = new Polygon();
			sq.Add(10, 20);
			sq.Add(30, 20);
			sq.Add(30, 40);
			sq.Add(10, 40);
			Polygons parts = sq.SubdivideIntersectedPolygon();
			Assert.Equal(1, parts.Count);
			Assert.Equal(400, parts[0].Area, 6);
			Assert.True(sq[0].Equal(new Point2D(10, 20), 1e-9));
			Assert.True(sq[2].Equal(new Point2D(30, 40), 1e-9));
		}

		/// <summary>
		/// The unique view of a point list refuses a batch that holds one point twice, as an array
		/// or as a list, and is left as it was.
		/// </summary>
		[Fact]
		public void UniquePointListRefusesABatchHoldingAPointTwice()
		{
			Point2D point = new Point2D(1, 2);
			Point2DList unique = Point2DList.Unique(new Point2DList());
			Assert.Throws<ArgumentException>(() => unique.AddRange(new[] { point, point }));
			Assert.Throws<ArgumentException>(() => unique.AddRange(new Point2DList(new[] { point, point })));
			Assert.Empty(unique);
		}

		/// <summary>
		/// The unique view of a polygon list refuses a batch that holds one polygon twice, as an
		/// array or as a list, and is left as it was.
		/// </summary>
		[Fact]
		public void UniquePolygonsRefusesABatchHoldingAPolygonTwice()
		{
			Polygon poly = new Polygon();
			poly.Add(0, 0);
			Polygons unique = Polygons.Unique(new Polygons());
			Assert.Throws<ArgumentException>(() => unique.AddRange(new[] { poly, poly }));
			Assert.Throws<ArgumentException>(() => unique.AddRange(new Polygons(new[] { poly, poly })));
			Assert.Empty(unique);
		}

		// Ends set one at a time move the direction with them, so points, ratios and distances
		// follow the new segment.
		[Fact]
		public void Line3DExWorksFromEndsSetThroughStartAndEnd()
		{
			Line3DEx line = new Line3DEx(new Point3DEx(0, 0, 0), new Point3DEx(1, 0, 0));
			line.Start = new Point3DEx(2, 0, 0);
			line.End = new Point3DEx(2, 4, 0);
			Point3DEx mid = line.GetPoint(0.5m);
			Assert.Equal(2m, mid.x);
			Assert.Equal(2m, mid.y);
			Assert.Equal(0.25m, line.GetIpos(new Point3DEx(7, 1, 0)));
			Assert.Equal(5.0, (double)line.distance(new Point3DEx(7, 1, 0)), 9);
		}

		// y = x + 5 touches x*x/9 + y*y/16 = 1 at (-1.8, 3.2) only.
		[Fact]
		public void LineTangentToAnEllipseMeetsItAtTheTouchingPoint()
		{
			Point3DList points = new Point3DList();
			Assert.True(sdMath.LineCircleIntersectionPoints2D(new Point3D(0, 5, 0), new Point3D(1, 6, 0), new Point3D(0, 0, 0), 3, 4, points));
			Assert.Equal(1, points.Count);
			AssertPoint(-1.8, 3.2, 0, points[0]);
		}

		// An empty list copies into an empty array, through each list's own CopyTo and through
		// ICollection.
		[Fact]
		public void EmptyListsCopyIntoAnEmptyArray()
		{
			new norvoTia.SymbolTable.Collections.VertexL().CopyTo(new norvoTia.MeshIndex.sdVertex[0]);
			((System.Collections.ICollection)new norvoTia.SymbolTable.Collections.VertexL()).CopyTo(new norvoTia.MeshIndex.sdVertex[0], 0);
			new Point2DList().CopyTo(new Point2D[0], 0);
			new Polygons().CopyTo(new Polygon[0], 0);
			new PolygonsRat().CopyTo(new PolygonRat[0], 0);
			new Collections.Stacks.ObjectStack().CopyTo(new UndoCore.UndoableAction[0], 0);
			// A list with items still needs room for them.
			Point2DList one = new Point2DList(new[] { new Point2D(1, 2) });
			Assert.Throws<ArgumentException>(() => one.CopyTo(new Point2D[1], 1));
		}

		// Ranges are fractions of the segment, for the dots as for the dashes: on a segment ten
		// long, the dot at 3 (0.3) lies in (0.25, 0.5) and the dot at 7 (0.7) does not.
		[Fact]
		public void DashPatternKeepsTheDotsWhoseFractionLiesInARange()
		{
			Point3DList segments = new Point3DList();
			Point3DList dots = new Point3DList();
			sdMath.FilterSegmentsByRangeArray(new double[] { 2, -1, 0, -1 }, new[] { new Point3D(0, 0, 0), new Point3D(10, 0, 0) }, segments, dots, new double[] { 0.25, 0.5 });
			Assert.Equal(1, dots.Count);
			AssertPoint(3, 0, 0, dots[0]);
		}

		// Measured about vek1 x vek2, the turn from x to a vector below it, slightly or steeply
		// out of the XY plane, is the same +90 degrees.
		[Fact]
		public void AngleAboutTheCrossAxisHasOneSignOutOfTheXYPlane()
		{
			Assert.Equal(90.0, (double)sdMath.GetAngleAnyAxis(new Point3DEx(1, 0, 0), new Point3DEx(0, -1, 0.01m)), 6);
			Assert.Equal(90.0, (double)sdMath.GetAngleAnyAxis(new Point3DEx(1, 0, 0), new Point3DEx(0, -1, 1)), 6);
		}

		// Parallel and opposite vectors have no cross-product axis; their angle is still 0 and 180.
		[Fact]
		public void AngleAboutTheCrossAxisOfParallelVectors()
		{
			Assert.Equal(0.0, (double)sdMath.GetAngleAnyAxis(new Point3DEx(1, 0, 0), new Point3DEx(2, 0, 0)), 6);
			Assert.Equal(180.0, (double)sdMath.GetAngleAnyAxis(new Point3DEx(0, 1, 1), new Point3DEx(0, -1, -1)), 6);
		}

		// Lines parallel in plan have no crossing, in the double, decimal and rational line classes;
		// lines that cross beyond their ends still do.
		[Fact]
		public void LineIntersectionOfLinesParallelInPlanIsFalse()
		{
			Point3D pt = new Point3D();
			double onMe, onOther;
			Line3D line = new Line3D(new Point3D(0, 0, 0), new Point3D(4, 0, 0));
			Assert.False(line.Intersection(new Line3D(new Point3D(0, 1, 0), new Point3D(4, 1, 3)), ref pt, out onMe, out onOther));
			Assert.True(line.Intersection(new Line3D(new Point3D(6, 1, 0), new Point3D(6, 2, 0)), ref pt, out onMe, out onOther));
			AssertPoint(6, 0, 0, pt);

			Point3DEx ptEx = new Point3DEx(0, 0, 0);
			decimal onMeEx, onOtherEx;
			Line3DEx lineEx = new Line3DEx(new Point3DEx(0, 0, 0), new Point3DEx(4, 0, 0));
			Assert.False(lineEx.Intersection(new Line3DEx(new Point3DEx(0, 1, 0), new Point3DEx(4, 1, 3)), ref ptEx, out onMeEx, out onOtherEx));
			Assert.True(lineEx.Intersection(new Line3DEx(new Point3DEx(6, 1, 0), new Point3DEx(6, 2, 0)), ref ptEx, out onMeEx, out onOtherEx));
			Assert.Equal(6m, ptEx.x);

			Point3DRat ptRat = new Point3DRat(0, 0, 0);
			Mathematics.RationalNumbers.Rational onMeRat, onOtherRat;
			Line3DRat lineRat = new Line3DRat(new Point3DRat(0, 0, 0), new Point3DRat(4, 0, 0));
			Assert.False(lineRat.Intersection(new Line3DRat(new Point3DRat(0, 1, 0), new Point3DRat(4, 1, 3)), ref ptRat, out onMeRat, out onOtherRat));
		}

		// A hit on the edge opposite the first corner is on an edge (3) wherever along it it lies.
		[Fact]
		public void RayHitOnTheEdgeOppositeTheFirstCornerIsOnAnEdge()
		{
			Point3D[] triangle = { new Point3D(0, 0, 0), new Point3D(4, 0, 0), new Point3D(0, 4, 0) };
			Point3D hit = new Point3D();
			Assert.Equal(3, sdMath.RayTriangleWithTolerance(new Point3D(1, 3, 1), new Point3D(1, 3, -1), triangle, ref hit, 1e-6));
			Assert.Equal(3, sdMath.RayTriangleWithTolerance(new Point3D(3, 1, 1), new Point3D(3, 1, -1), triangle, ref hit, 1e-6));
			AssertPoint(3, 1, 0, hit);
		}

		/// <summary>
		/// A U-shaped outline is split into triangles that all lie within it: none of them spans
		/// the notch, and together they cover the outline's area.
		/// </summary>
		[Fact]
		public void TriangulationOfAConcaveOutlineKeepsOutOfItsNotch()
		{
			Polygon outline = new Polygon();
			outline.Add(0, 0);
			outline.Add(3, 0);
			outline.Add(3, 3);
			outline.Add(2, 3);
			outline.Add(2, 1);
			outline.Add(1, 1);
			outline.Add(1, 3);
			outline.Add(0, 3);
			norvoTia.Triangulation.Triangulationclass triangulation = new norvoTia.Triangulation.Triangulationclass();
			triangulation.Execute(outline, new System.Collections.Generic.List<Polygon>());
			double area = 0;
			foreach (norvoTia.Triangulation.TriangleClass tri in triangulation.triangles)
			{
				Point2D a = triangulation.vertList[tri.idx[0]];
				Point2D b = triangulation.vertList[tri.idx[1]];
				Point2D c = triangulation.vertList[tri.idx[2]];
				Assert.NotEqual(PolygonContainSts.OUT, outline.ContainTest(new Point2D((a.X + b.X + c.X) / 3, (a.Y + b.Y + c.Y) / 3)));
				area += Math.Abs((b.X - a.X) * (c.Y - a.Y) - (c.X - a.X) * (b.Y - a.Y)) / 2;
			}
			Assert.Equal(7, area, 6);
		}
	}
}
