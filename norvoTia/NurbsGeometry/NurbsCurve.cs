/*
 * Builds and samples rational B-spline curves. CreateFromPoints cleans up the input points,
 * derives default closing tangents and hands the result to Interpolate. Interpolate sets up a
 * tridiagonal system on chord-length parameters, solves it once per coordinate and wraps the
 * control points and parameters in a new curve. The constructors store control points, weights and
 * a knot vector, and fall back to uniform knots when the supplied knots fail ValidateKnots.
 * Tessellate walks the knot spans and calls EvaluatePoint, which runs de Boor's algorithm in
 * homogeneous coordinates; with custom knots its span comes from LocateSpan and the shared
 * currentSpan cursor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using norvoTia.sdGeometry;
using GeometryHelper = Functions.GeometryHelper;
using LicenseKeyProvider = Licensing3.LicenseKeyProvider;
using Vector3D = Geometry5.Vector3D;

namespace NurbsGeometry
{
	/// <summary>
	/// The licence provider named here is the one LicenseManager.Validate consults from the static
	/// constructor.
	/// </summary>
	[LicenseProvider(typeof(LicenseKeyProvider))]
	internal sealed class NurbsCurve
	{
		/// <summary>
		/// When true, EvaluatePoint ignores the span it is given and finds one with LocateSpan.
		/// Only the second constructor sets it, for degree 3 with a knot vector that validates.
		/// </summary>
		private bool hasCustomKnots;

		/// <summary>
		/// Cursor into the knot vector that LocateSpan reuses between calls, so sampling in
		/// increasing order usually moves at most one span.
		/// </summary>
		private int currentSpan;

		/// <summary>
		/// When set, Tessellate closes its output by repeating the first sample.
		/// </summary>
		private bool closed;

		/// <summary>
		/// Read through GetControlPoint, which wraps any index into range.
		/// </summary>
		private Point3DList controlPoints;

		/// <summary>
		/// The requested degree, clamped to one less than the point count, so three points give at
		/// most a quadratic.
		/// </summary>
		private int degree;

		/// <summary>
		/// Its last index equals the span count, and WrapKnotIndex and GetExtendedKnot treat
		/// knots[0] to knots[Count - 2] as one period.
		/// </summary>
		private List<double> knots;

		/// <summary>
		/// Holds one weight per control point: all 1.0 unless the second constructor receives a
		/// list of matching length.
		/// </summary>
		private List<double> weights;

		/// <summary>
		/// Number of samples Tessellate takes per knot span, never below 8.
		/// </summary>
		private int segmentsPerSpan;

		/// <summary>
		/// Copies the points into a new list, so adding to or removing from the caller's list later
		/// does not change the curve.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public NurbsCurve(Point3DList points, int segments, bool isClosed, int curveDegree)
		{
			segmentsPerSpan = 8;
			degree = 3;
			closed = isClosed;
			if (!isClosed)
			{
				closed = false;
			}
			hasCustomKnots = false;
			controlPoints = new Point3DList();
			controlPoints.AddRange(points);
			if (segments < 8)
			{
				segments = 8;
			}
			// Example: three points with curveDegree 3 give degree 2.
			degree = Math.Min(points.Count - 1, curveDegree);
			segmentsPerSpan = segments;
			weights = new List<double>();
			for (int i = 0; i < points.Count; i++)
			{
				weights.Add(1.0);
			}
			// A closed curve passes degree 0 and gets knots 0, 1, ..., count. An open curve with 5
			// points and degree 3 gets 0, 0, 0, 0, 1, 2.
			knots = BuildUniformKnots(points, isClosed ? 0 : curveDegree);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public NurbsCurve(Point3DList points, int segments, bool isClosed, int curveDegree, List<double> pointWeights, List<double> knotVector)
			: this(points, segments, isClosed, curveDegree)
		{
			closed = isClosed;
			// Custom knots are kept only for degree 3, and only when the supplied vector has more
			// entries than there are points.
			hasCustomKnots = curveDegree == 3;
			if (knotVector != null && knotVector.Count > points.Count)
			{
				knots = new List<double>();
				knots.AddRange(knotVector);
			}
			else
			{
				hasCustomKnots = false;
			}
			// A weight list of any other length is ignored, and the unit weights from the chained
			// constructor remain.
			if (pointWeights != null && pointWeights.Count == points.Count)
			{
				weights = new List<double>();
				weights.AddRange(pointWeights);
			}
			// ValidateKnots can rewrite near-equal knots in place, so it has to run after the list
			// has been copied.
			if (!hasCustomKnots || (hasCustomKnots && !ValidateKnots()))
			{
				hasCustomKnots = false;
				knots = BuildUniformKnots(points, closed ? 0 : curveDegree);
			}
		}

		/// <summary>
		/// Accumulates the Distance2D lengths between successive points and pads each end with
		/// curveDegree copies of the first and last sums. Example for (0,0), (3,4), (3,10) with
		/// degree 3: the sums 0, 5, 11 give 0, 0, 0, 0, 5, 11, 11, 11, 11.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static List<double> BuildChordLengthKnots(Point3DList points, int curveDegree)
		{
			int count = points.Count;
			List<double> lengths = new List<double>(count);
			for (int i = 0; i < count; i++)
			{
				lengths.Add(0.0);
			}
			Point3D previous = points[0];
			lengths[0] = 0.0;
			for (int j = 1; j < count; j++)
			{
				Point3D current = points[j];
				double distance = previous.Distance2D(current);
				lengths[j] = lengths[j - 1] + distance;
				previous = current;
			}
			int size = points.Count + 2 * curveDegree;
			List<double> result = new List<double>(size);
			for (int k = 0; k < size; k++)
			{
				result.Add(0.0);
			}
			for (int l = 0; l < curveDegree; l++)
			{
				result[l] = lengths[0];
			}
			for (int m = 0; m < count; m++)
			{
				result[m + curveDegree] = lengths[m];
			}
			for (int n = 1; n <= curveDegree; n++)
			{
				result[size - n] = lengths[count - 1];
			}
			return result;
		}

		/// <summary>
		/// Halves [low, high] while keeping t at or past knots[low], and returns low once the
		/// indices are equal or adjacent. For non-decreasing knots with t below knots[high], this
		/// is the last index whose knot does not exceed t. An empty range throws a plain Exception.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private int FindSpanBinary(double t, int low, int high)
		{
			if (low > high)
			{
				Exception ex = new Exception();
				throw ex;
			}
			while (true)
			{
				int middle = (low + high) / 2;
				if (middle == low)
				{
					return low;
				}
				if (t >= knots[middle])
				{
					low = middle;
					continue;
				}
				high = middle;
			}
		}

		/// <summary>
		/// Solves for count + 2 control points. Rows 0 and size - 1 pin the first and last data
		/// points, rows 1 and size - 2 hold the end conditions, and each row between makes the
		/// curve pass through one interior data point.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static NurbsCurve Interpolate(Point3DList points, Vector3D startTangent, Vector3D endTangent, int segments, bool isClosed)
		{
			bool hasStartTangent = startTangent != null;
			bool hasEndTangent = endTangent != null;
			int count = points.Count;
			int size = points.Count + 2;
			// Degree 3 gives count + 6 knots, and the data points sit at parameters[3] to
			// parameters[count + 2]. parameters[size] is therefore the total length.
			List<double> parameters = BuildChordLengthKnots(points, 3);
			double[] lower = new double[size];
			double[] diagonal = new double[size];
			double[] upper = new double[size];
			if (hasStartTangent)
			{
				// A cubic's start derivative is 3 * (P1 - P0) / (u4 - u3). Scaling the tangent by
				// a third of the first chord lets row 1 read P1 - P0 = scaled tangent.
				startTangent *= 0.333333333333333 * (parameters[4] - parameters[3]);
				lower[1] = -1.0;
			}
			else
			{
				double first = parameters[4] - parameters[3];
				double second = parameters[5] - parameters[3];
				double sum = first + second;
				// With no tangent, row 1 sets P1 = (second * P0 + first * P2) / sum, weighting by
				// the first chord and the first two chords together.
				lower[1] = -second / sum;
				upper[1] = (0.0 - first) / sum;
				startTangent = new Vector3D(0.0, 0.0, 0.0);
			}
			diagonal[0] = 1.0;
			diagonal[1] = 1.0;
			// Row i interpolates data point i - 1, which sits at parameters[i + 2]; span i + 1 is
			// the cubic piece that ends at that parameter.
			for (int i = 2; i < size - 2; i++)
			{
				// At a knot the first of the four cubic basis values is zero, so only basis[1..3]
				// are needed and the system stays tridiagonal.
				double[] basis = EvaluateBasis(i + 1, parameters[i + 2], parameters);
				lower[i] = basis[1];
				diagonal[i] = basis[2];
				upper[i] = basis[3];
			}
			if (hasEndTangent)
			{
				upper[size - 2] = -1.0;
				// This mirrors the start row with a negative sign, because the end derivative is 3
				// * (Pn - Pn-1) / h.
				endTangent *= -0.333333333333333 * (parameters[size] - parameters[size - 1]);
			}
			else
			{
				// This row gives P(n-1) = (first * P(n-2) + second * P(n)) / sum, where first is
				// the last chord and second is the last two chords.
				double first = parameters[size] - parameters[size - 1];
				double second = parameters[size] - parameters[size - 2];
				double sum = first + second;
				lower[size - 2] = (0.0 - first) / sum;
				upper[size - 2] = (0.0 - second) / sum;
				endTangent = new Vector3D(0.0, 0.0, 0.0);
			}
			diagonal[size - 2] = 1.0;
			diagonal[size - 1] = 1.0;
			// The matrix is factored once and reused for the x, y and z right-hand sides.
			DecomposeTridiagonal(lower, diagonal, upper, out var factors, out var pivots);
			// values is reused for x, y and z, and every slot is rewritten before each solve.
			double[] values = new double[size];
			values[0] = points[0].x;
			values[1] = startTangent.X;
			for (int j = 1; j < count - 1; j++)
			{
				values[j + 1] = points[j].x;
			}
			values[size - 2] = endTangent.X;
			values[size - 1] = points[count - 1].x;
			SolveTridiagonal(factors, pivots, upper, values, out var xs);
			values[0] = points[0].y;
			values[1] = startTangent.Y;
			for (int k = 1; k < count - 1; k++)
			{
				values[k + 1] = points[k].y;
			}
			values[size - 2] = endTangent.Y;
			values[size - 1] = points[count - 1].y;
			SolveTridiagonal(factors, pivots, upper, values, out var ys);
			values[0] = points[0].z;
			values[1] = startTangent.Z;
			for (int l = 1; l < count - 1; l++)
			{
				values[l + 1] = points[l].z;
			}
			values[size - 2] = endTangent.Z;
			values[size - 1] = points[count - 1].z;
			SolveTridiagonal(factors, pivots, upper, values, out var zs);
			// xs, ys and zs each hold size entries, one per control point.
			Point3DList result = new Point3DList();
			for (int m = 0; m < size; m++)
			{
				result.Add(new Point3D(xs[m], ys[m], zs[m]));
			}
			// The chord-length parameters are passed as the knot vector, so the result keeps them
			// when they validate.
			return new NurbsCurve(result, segments, isClosed, 3, null, parameters);
		}

		/// <summary>
		/// With order set to 3, computes the four nonzero degree-3 basis values on span using the
		/// Cox-de Boor triangle. It copies knotVector[span - 2] to knotVector[span + 3], and
		/// GetLocalKnot(k) reads knotVector[span + k]. Row i of basis holds i + 1 values, and row 3
		/// is returned.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static double[] EvaluateBasis(int span, double t, List<double> knotVector)
		{
			int order = 3;
			double[] localKnots = new double[order * 2];
			int index = 0;
			int source = span - order + 1;
			for (; index < 2 * order; index++)
			{
				localKnots[index] = knotVector[source];
				source++;
			}
			double[][] basis = new double[4][];
			basis[0] = new double[1] { 1.0 };
			for (int i = 1; i <= order; i++)
			{
				basis[i] = new double[i + 1];
				basis[i][0] = basis[i - 1][0] * ((GetLocalKnot(1, localKnots) - t) / (GetLocalKnot(1, localKnots) - GetLocalKnot(-i + 1, localKnots)));
				for (int j = 1; j < i; j++)
				{
					basis[i][j] = basis[i - 1][j - 1] * ((t - GetLocalKnot(-i + j, localKnots)) / (GetLocalKnot(j, localKnots) - GetLocalKnot(-i + j, localKnots))) + basis[i - 1][j] * ((GetLocalKnot(j + 1, localKnots) - t) / (GetLocalKnot(j + 1, localKnots) - GetLocalKnot(-i + j + 1, localKnots)));
				}
				basis[i][i] = basis[i - 1][i - 1] * ((t - GetLocalKnot(0, localKnots)) / (GetLocalKnot(i, localKnots) - GetLocalKnot(0, localKnots)));
			}
			return basis[order];
		}

		/// <summary>
		/// Finds the span for t starting from the currentSpan cursor. It tries the cursor, then one
		/// step forward or back, and uses FindSpanBinary on the remaining side only when t lies
		/// further away. On false, EvaluatePoint throws.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool LocateSpan(int hint, double t, ref int span)
		{
			bool result = true;
			int offset = 0;
			int low = -1;
			int high = 0;
			// A vector with period 0 skips normalisation, so t is used as given and offset stays
			// 0.
			if (GetKnotSpanCount() <= 0)
			{
				result = false;
			}
			else if (GetPeriod() != 0.0 && !NormalizeParameter(ref t, ref offset))
			{
				result = false;
			}
			else if (t >= knots[currentSpan])
			{
				if (currentSpan < GetLastKnotIndex() - 1 && t >= knots[currentSpan + 1])
				{
					currentSpan++;
					if (currentSpan < GetLastKnotIndex() - 1 && t >= knots[currentSpan + 1])
					{
						low = currentSpan + 1;
						high = GetLastKnotIndex() - 1;
					}
				}
			}
			else if (currentSpan > 0)
			{
				currentSpan--;
				if (currentSpan > 0 && t < knots[currentSpan])
				{
					low = 0;
					high = currentSpan;
				}
			}
			// low stays -1 unless the cursor missed by more than one span.
			if (low >= 0)
			{
				currentSpan = FindSpanBinary(t, low, high);
				// A t outside the knot range is pinned to the last or first span.
				if (t > knots[GetKnotSpanCount() - 1])
				{
					currentSpan = GetKnotSpanCount() - 1;
				}
				if (t < knots[0])
				{
					currentSpan = 0;
				}
			}
			// Moves past zero-length spans. Example: knots 0, 0, 0, 0, 1 move a cursor at 0 on to
			// 3.
			while (currentSpan < GetKnotSpanCount() - 1 && knots[currentSpan] >= knots[currentSpan + 1])
			{
				currentSpan++;
			}
			// offset adds whole periods in span units, so the index matches the unshifted t that
			// EvaluatePoint keeps using.
			span = currentSpan + offset;
			return result;
		}

		/// <summary>
		/// Wraps the index modulo the point count. With 5 points, index 7 gives 2 and -1 gives 4.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private Point3D GetControlPoint(int index)
		{
			int count = controlPoints.Count;
			for (; index >= count; index -= count)
			{
			}
			while (index < 0)
			{
				index += count;
			}
			return controlPoints[index];
		}

		/// <summary>
		/// Returns null when fewer than three points remain after the closing point is handled. The
		/// out tangents report what is passed to Interpolate: copies when a tangent was given or
		/// derived, otherwise the caller's null.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static NurbsCurve CreateFromPoints(Point3DList points, bool isClosed, int segments, Vector3D startTangent, Vector3D endTangent, out Vector3D resultStartTangent, out Vector3D resultEndTangent)
		{
			resultStartTangent = startTangent;
			resultEndTangent = endTangent;
			Point3DList working = new Point3DList();
			working.AddRange(points);
			int count = working.Count;
			// A closed input gets its first point appended if it is not already there, and is then
			// stripped of it, so both forms of closed input end up alike.
			if (isClosed && !working[0].AreEqual(working[count - 1], 1E-08))
			{
				working.Add(new Point3D(working[0]));
				count++;
			}
			bool endsMatch = working[0].AreEqual(working[count - 1], 1E-08);
			if (endsMatch && isClosed)
			{
				working.RemoveAt(count - 1);
				count--;
			}
			if (segments < 8)
			{
				segments = 8;
			}
			if (count < 3)
			{
				return null;
			}
			// A point within 1E-08 of the last kept point is dropped. Repeats that are not
			// adjacent stay.
			Point3DList distinct = new Point3DList();
			int last = 0;
			distinct.Add(new Point3D(working[0]));
			for (int i = 1; i < working.Count; i++)
			{
				if (!distinct[last].AreEqual(working[i], 1E-08))
				{
					distinct.Add(new Point3D(working[i]));
					last++;
				}
			}
			// The copies keep the caller's vectors apart from the ones passed on and returned.
			Vector3D start = null;
			Vector3D end = null;
			if (startTangent != null)
			{
				start = new Vector3D(startTangent.X, startTangent.Y, startTangent.Z);
			}
			if (endTangent != null)
			{
				end = new Vector3D(endTangent.X, endTangent.Y, endTangent.Z);
			}
			if (isClosed)
			{
				// The closed list ends on its first point again, so the interpolated curve returns
				// to the start.
				distinct.Add(distinct[0]);
				if (!endsMatch || start == null || end == null)
				{
					count = distinct.Count;
					// The default tangent at the closing point is perpendicular to the radius from
					// the circumcenter of the last, first and second points. The sign of the
					// signed area picks the direction. Nearly collinear points leave the tangent
					// null, so the chord-ratio condition applies.
					Point3D center = GeometryHelper.Circumcenter(distinct[count - 2], distinct[0], distinct[1]);
					double area = GeometryHelper.SignedArea(distinct[count - 2], distinct[0], distinct[1]);
					if (!GeometryHelper.AlmostEqual(area, 0.0, 1E-08))
					{
						Point3D origin = new Point3D(0.0, 0.0, 0.0);
						if (start == null)
						{
							// The angle is the direction from the center to the first point less a
							// quarter turn. A negative area makes the length -1, which reverses
							// the vector.
							start = new Vector3D(Point3D.Polar(origin, GeometryHelper.DirectionAngle(center, distinct[0]) + 1.5707963267949 - 3.1415926535898, (area > 0.0) ? 1.0 : (-1.0)));
						}
						if (end == null)
						{
							// A missing end tangent gets the same vector as the start, so the
							// curve leaves and re-enters the seam in one direction.
							end = new Vector3D(Point3D.Polar(origin, GeometryHelper.DirectionAngle(center, distinct[0]) + 1.5707963267949 - 3.1415926535898, (area > 0.0) ? 1.0 : (-1.0)));
						}
					}
				}
			}
			if (start != null)
			{
				resultStartTangent = new Vector3D(start);
			}
			if (end != null)
			{
				resultEndTangent = new Vector3D(end);
			}
			return Interpolate(distinct, start, end, segments, isClosed);
		}

		/// <summary>
		/// Wraps index into [0, knots.Count - 1) and adds whole multiples of knots[last]. With
		/// knots 0, 1, 2, 3, 4, index 6 gives knots[2] + 4 = 6. This matches GetExtendedKnot only
		/// when knots[0] is 0.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private double GetWrappedKnot(int index)
		{
			int periods = 0;
			int last = knots.Count - 1;
			while (index >= last)
			{
				index -= last;
				periods++;
			}
			while (index < 0)
			{
				index += last;
				periods--;
			}
			return knots[index] + periods * knots[last];
		}

		/// <summary>
		/// Evaluates the curve at t using the p + 1 weighted control points span - p to span, then
		/// divides by the blended weight. Without hasCustomKnots the caller's span is used as
		/// given; step is passed only to LocateSpan.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private Point3D EvaluatePoint(double t, int span, int step)
		{
			int p = degree;
			Point3D[] points = new Point3D[p + 1];
			double[] pointWeights = new double[p + 1];
			double[] localKnots = new double[2 * (p + 1)];
			if (hasCustomKnots && !LocateSpan(step, t, ref span))
			{
				Exception ex = new Exception();
				throw ex;
			}
			for (int i = 0; i <= p; i++)
			{
				pointWeights[i] = GetWeight(span + i - p);
				points[i] = GetControlPoint(span + i - p) * pointWeights[i];
			}
			sdMatrix matrix = new sdMatrix();
			// For degree 2 or more, the weighted points are mapped by the inverse of a matrix
			// built from the normal of the first three. They are blended in that frame, and the
			// result is mapped back with the matrix.
			bool planar = p >= 2;
			if (planar)
			{
				Vector3D normal = Vector3D.GetTriangleNormal(points[0], points[1], points[2]);
				sdMath.GetMatrixDxf(new Point3D(normal.X, normal.Y, normal.Z), matrix);
				sdMatrix inverse = matrix.Inverse();
				inverse.TransFormPts(points);
			}
			// It fills 2p + 2 knots, extended periodically beyond either end.
			for (int j = 0; j <= 2 * p + 1; j++)
			{
				localKnots[j] = GetExtendedKnot(span - p + j);
			}
			// Each level blends neighbours into the lower slot, so after p levels index 0 holds
			// the result. For p = 3 the first level reads localKnots[1] to localKnots[6], and the
			// last reads the span's own two knots.
			for (int level = p; level > 0; level--)
			{
				for (int k = 1; k <= level; k++)
				{
					double alpha = (t - localKnots[p - level + k]) / (localKnots[p + k] - localKnots[p - level + k]);
					pointWeights[k - 1] += (pointWeights[k] - pointWeights[k - 1]) * alpha;
					points[k - 1] += (points[k] - points[k - 1]) * alpha;
				}
			}
			// Dividing by the blended weight returns the point from homogeneous to ordinary
			// coordinates.
			Point3D result = points[0] / pointWeights[0];
			if (planar)
			{
				matrix.TransFormPts(ref result);
			}
			return result;
		}

		/// <summary>
		/// Samples each span at segmentsPerSpan evenly spaced parameters from its start, then
		/// appends one closing point. Example: knots 0, 0, 0, 0, 1, 2, 2, 2, 2 with degree 3 and 8
		/// segments start at span 3 and sample 0 to 0.875 and 1 to 1.875. Adding the last control
		/// point gives 17 points. Fewer than two control points give an empty list.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Point3DList Tessellate()
		{
			Point3DList result = new Point3DList();
			if (controlPoints.Count >= 2)
			{
				double parameter;
				int span;
				Point3D point = new Point3D(0.0, 0.0, 0.0);
				double lastKnot = GetLastKnot();
				// A repeated first knot marks a clamped start, whose first real span begins at
				// knots[degree].
				if (knots[0] == knots[1])
				{
					span = degree;
					parameter = knots[degree];
				}
				else
				{
					parameter = knots[0];
					span = 0;
				}
				int currentIndex = span;
				while (parameter < lastKnot)
				{
					// The end of the span is clipped to the last knot.
					double next = GetExtendedKnot(currentIndex + 1);
					if (lastKnot < next)
					{
						next = lastKnot;
					}
					double t = parameter;
					point = EvaluatePoint(t, currentIndex, 0);
					// An evaluated point equal to the previous one is skipped, which avoids
					// duplicates where spans meet.
					if (result.Count <= 0 || !result[result.Count - 1].Equals(point))
					{
						result.Add(point);
					}
					double stepSize = (next - t) / segmentsPerSpan;
					// A span of near-zero length contributes only its start point.
					if (!GeometryHelper.AlmostEqual(stepSize, 0.0, 1E-08))
					{
						for (int i = 1; i < segmentsPerSpan; i++)
						{
							t += stepSize;
							point = EvaluatePoint(t, currentIndex, i);
							result.Add(point);
						}
					}
					parameter = next;
					currentIndex++;
				}
				if (closed)
				{
					// A closed result repeats its first point, and an open one ends on the last
					// control point.
					result.Add(result[0]);
				}
				else
				{
					Point3DList points = GetControlPoints();
					result.Add(points[points.Count - 1]);
				}
			}
			return result;
		}

		/// <summary>
		/// Wraps by the control point count, so weights needs at least that many entries.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private double GetWeight(int index)
		{
			int count = controlPoints.Count;
			for (; index >= count; index -= count)
			{
			}
			while (index < 0)
			{
				index += count;
			}
			return weights[index];
		}

		/// <summary>
		/// Example with knots 0, 1, 2, 3: index 4 gives 1 + 3 = 4, and index -1 gives 2 - 3 = -1.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private double GetExtendedKnot(int index)
		{
			int periods = WrapKnotIndex(ref index);
			return knots[index] + periods * GetKnotRange();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double GetLastKnot()
		{
			return knots[knots.Count - 1];
		}

		/// <summary>
		/// Thomas algorithm LU factorisation without pivoting. factors holds the multipliers of the
		/// lower diagonal and pivots the reduced diagonal. upper is unchanged and is passed on to
		/// SolveTridiagonal, and lower[0] is never read.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void DecomposeTridiagonal(double[] lower, double[] diagonal, double[] upper, out double[] factors, out double[] pivots)
		{
			pivots = new double[diagonal.Length];
			factors = new double[diagonal.Length];
			pivots[0] = diagonal[0];
			for (int i = 1; i < diagonal.Length; i++)
			{
				factors[i] = lower[i] / pivots[i - 1];
				pivots[i] = diagonal[i] - factors[i] * upper[i - 1];
			}
		}

		/// <summary>
		/// Moves index into [0, span count) in steps of the span count and returns the net number
		/// of steps, negative when it stepped upward.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private int WrapKnotIndex(ref int index)
		{
			int periods = 0;
			while (index >= GetKnotSpanCount())
			{
				index -= GetKnotSpanCount();
				periods++;
			}
			while (index < 0)
			{
				index += GetKnotSpanCount();
				periods--;
			}
			return periods;
		}

		/// <summary>
		/// Returns count + 1 knots. If the endpoints are equal under Equals the knots are 0, 1,
		/// ..., count; otherwise the first curveDegree + 1 knots are 0 and the rest count up by
		/// one.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static List<double> BuildUniformKnots(Point3DList points, int curveDegree)
		{
			bool isLoop = points[0].Equals(points[points.Count - 1]);
			int count = points.Count;
			List<double> result = new List<double>(count + 1);
			for (int i = 0; i < count + 1; i++)
			{
				result.Add(0.0);
			}
			if (isLoop)
			{
				for (int j = 0; j <= count; j++)
				{
					result[j] = j;
				}
				return result;
			}
			for (int k = 0; k <= curveDegree; k++)
			{
				result[k] = 0.0;
			}
			for (int l = curveDegree + 1; l <= count; l++)
			{
				result[l] = l - curveDegree;
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double GetPeriod()
		{
			// A vector whose first degree + 1 knots are equal is treated as non-periodic, with
			// period 0.
			if (GetKnotSpanCount() > degree && knots[degree] == knots[0])
			{
				return 0.0;
			}
			return GetKnotRange();
		}

		/// <summary>
		/// Example: knots 0 to 4 (4 spans) and t = 9.5 give t = 1.5 and offset 2, which becomes 8
		/// in span units.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool NormalizeParameter(ref double t, ref int offset)
		{
			double end = knots[0] + GetKnotRange();
			offset = 0;
			while (t > end)
			{
				t -= GetKnotRange();
				offset++;
			}
			while (t < knots[0])
			{
				t += GetKnotRange();
				offset--;
			}
			// A parameter more than 8 periods away is rejected. A kept offset is turned into
			// knot-span units.
			if (Math.Abs(offset) > 8)
			{
				return false;
			}
			offset *= GetKnotSpanCount();
			return true;
		}

		/// <summary>
		/// Requires degree 1 to 9, a range of at least 1E-09 and enough spans. Knots within 1E-09
		/// of the current run's first knot are snapped to exactly that value, and any decrease
		/// fails. The knots are edited in place even when it later returns false, and on success
		/// the span cursor is reset.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool ValidateKnots()
		{
			bool result = false;
			if (degree < 1 || degree > 9 || GetKnotRange() < 1E-09 || GetKnotSpanCount() < Math.Min(degree, 3))
			{
				return false;
			}
			int current = 0;
			while (true)
			{
				int next = current + 1;
				for (; next < GetLastKnotIndex() && GeometryHelper.AlmostEqual(knots[next], knots[current], 1E-09); next++)
				{
					knots[next] = knots[current];
				}
				if (next >= GetKnotSpanCount())
				{
					break;
				}
				if (knots[next] < knots[current])
				{
					return false;
				}
				current = next;
			}
			result = true;
			ResetSpan();
			return result;
		}

		/// <summary>
		/// Puts the cursor on the last span, so the next LocateSpan starts its search from the end.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ResetSpan()
		{
			currentSpan = GetKnotSpanCount() - 1;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private int GetLastKnotIndex()
		{
			return knots.Count - 1;
		}

		/// <summary>
		/// Runs forward substitution with the multipliers, then back substitution with the pivots
		/// and upper. values is not modified, so the caller can refill it for the next coordinate.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void SolveTridiagonal(double[] factors, double[] pivots, double[] upper, double[] values, out double[] solution)
		{
			int size = factors.Length;
			solution = new double[size];
			double[] forward = new double[size];
			forward[0] = values[0];
			for (int i = 1; i < size; i++)
			{
				forward[i] = values[i] - factors[i] * forward[i - 1];
			}
			solution[size - 1] = forward[size - 1] / pivots[size - 1];
			for (int j = size - 2; j >= 0; j--)
			{
				solution[j] = (forward[j] - upper[j] * solution[j + 1]) / pivots[j];
			}
		}

		/// <summary>
		/// The offset of 2 makes index 0 the knot at span in EvaluateBasis; indices -2 to 3 are
		/// valid.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static double GetLocalKnot(int index, double[] localKnots)
		{
			int order = 3;
			return localKnots[order - 1 + index];
		}

		/// <summary>
		/// Returns the internal list itself, so edits to it change the curve.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		public Point3DList GetControlPoints()
		{
			return controlPoints;
		}

		/// <summary>
		/// Returns the live knot list. Edits to it bypass ValidateKnots.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		public List<double> GetKnots()
		{
			return knots;
		}

		/// <summary>
		/// Stores the list as given, without validation and without resetting the span cursor.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		public void SetKnots(List<double> value)
		{
			knots = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		private int GetKnotSpanCount()
		{
			return knots.Count - 1;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		private double GetKnotRange()
		{
			return knots[knots.Count - 1] - knots[0];
		}

		/// <summary>
		/// Returns the live weight list, which GetWeight indexes by control point.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		public List<double> GetWeights()
		{
			return weights;
		}

		/// <summary>
		/// Stores the list as given. GetWeight then expects at least one entry per control point.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		public void SetWeights(List<double> value)
		{
			weights = value;
		}

		/// <summary>
		/// LicenseManager.Validate throws LicenseException when no valid licence is granted. The
		/// first use of the type then fails with a TypeInitializationException.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		static NurbsCurve()
		{
			LicenseManager.Validate(typeof(NurbsCurve));
		}
	}
}
