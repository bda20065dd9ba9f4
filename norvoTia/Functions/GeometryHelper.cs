using System;
using System.ComponentModel;
using norvoTia.sdGeometry;

namespace Functions
{
	#region Class GeometryHelper
	/*
	Summary:
		Helper methods for plane geometry: angles, exact trigonometric values, areas and line intersections.
	*/
	[LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
	internal class GeometryHelper
	{
		#region Variables
		public static double Tolerance;                             // Epsilon.

		private const double pi90 = 1.5707963267948;
		private const double pi180 = 3.1415926535898;
		private const double pi270 = 4.7123889803844;
		private const double pi2 = 6.2831853071796;
		#endregion

		#region Methods

		/// <summary>
		/// Method: Circumcenter. Center of the circle through three points.
		/// </summary>
		/// <param name="a">First point.</param>
		/// <param name="b">Second point.</param>
		/// <param name="c">Third point.</param>
		[System.Runtime.CompilerServices.MethodImpl(
				System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static Point3D Circumcenter(Point3D a, Point3D b, Point3D c)
        {
			// The centre is where the perpendicular bisectors of AB and BC meet, so each bisector
			// is built from an edge midpoint.
			Point3D ab_mid = Point3D.MidPoint(a, b);
            Point3D bc_mid = Point3D.MidPoint(b, c);

			// A point one unit away along the edge direction plus a quarter turn gives a second
			// point on the bisector.
			Point3D ab_rightPlus90 = Point3D.Polar(ab_mid, DirectionAngle(a, b)
				+ pi90, 1);

			Point3D bc_rightPlus90 = Point3D. Polar(bc_mid, DirectionAngle(b, c)
				+ pi90, 1);

			// If the three points are collinear, the bisectors are parallel and this point is
			// returned as constructed.
			Point3D centerPt = new Point3D();

			// Intersection of two perpendicular lines.
			IntersectLines(ab_mid, ab_rightPlus90, bc_mid, bc_rightPlus90, centerPt);

			return centerPt;
		}

		/// <summary>
		/// Method: NormalizeAngle. Brings an angle into the range 0 to 2*PI.
		/// </summary>
		/// <param name="a">Angle in radians.</param>
		[System.Runtime.CompilerServices.MethodImpl(
				System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static double NormalizeAngle(double a)
		{
			// Results within 1e-6 of 0, PI/2, PI, 3PI/2 or 2PI snap to the exact constant, so
			// ExactSin and ExactCos can recognise them later.
			double epsilon = 0.000001;

			// Inputs near 2PI return 2PI instead of wrapping to 0, so the result range is 0 to 2PI
			// inclusive.
			if (AlmostEqual(a, pi2, epsilon))
				return pi2;

			double angle = a;

			// The remainder keeps the sign of the input, so negative angles still need the shift
			// below. For example, -PI/2 gives -PI/2 here, then 3PI/2 after the shift.
			angle = angle % pi2;

			if (angle > pi2 + epsilon) angle -= pi2;


			if (angle + epsilon < 0) angle += pi2;

			if (AlmostEqual(angle, 0, epsilon))
				return 0;
			if (AlmostEqual(angle, pi90, epsilon))
				return pi90;
			if (AlmostEqual(angle, pi180, epsilon))
				return pi180;
            if (AlmostEqual(angle, pi270, epsilon))
				return pi270;
			if (AlmostEqual(angle, pi2, epsilon))
				return pi2;

			return angle;


		}
		/// <summary>
		/// Method: DirectionAngle. Angle of the line from a to b.
		/// </summary>
		/// <param name="a">Start point.</param>
		/// <param name="b">End point.</param>
		[System.Runtime.CompilerServices.MethodImpl(
				System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static double DirectionAngle(Point3D a, Point3D b)
		{
			// Coincident points have no direction, so they return angle 0.
			if (AlmostEqual(a.Distance2D(b), 0.0D, 0.00000001D))
				return 0.0D;
			return NormalizeAngle(Math.Atan2(b.y - a.y,
				b.x - a.x));
		}
		/// <summary>
		/// Method: Atan2Positive. Angle of the vector (a, b) to the X axis.
		/// </summary>
		/// <param name="a">X component.</param>
		/// <param name="b">Y component.</param>
		[System.Runtime.CompilerServices.MethodImpl(
				System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static double Atan2Positive(double a, double b)
		{
			double theta = 0d;

			// A vertical vector is handled here, before the quotient below could divide by zero.
			// If both components are zero, the result is 3PI/2.
			if (AlmostEqual(a, 0d, 0.00000001D))
			{
				if (b > 0)
					return Math.PI / 2.0D;
				else
					return 3.0D * Math.PI / 2.0D;
			}

			if (AlmostEqual(b, 0d, 0.00000001D))
			{
				if (a > 0)
					return 0d;
				else
					return Math.PI;
			}

			// The reference angle in the first quadrant is mirrored into the quadrant given by the
			// component signs. The result lies in 0 to 2PI.
			theta = Math.Atan(Math.Abs(b) / Math.Abs(a));

			if (b > 0 && a < 0)
				return Math.PI - theta;
			if (b < 0 && a < 0)
				return Math.PI + theta;
			if (b < 0 && a > 0)
				theta = (2.0D * Math.PI - theta);
			return theta;


		}
		/// <summary>
		/// Method: SignedArea. Signed area of the triangle a, b, c.
		/// </summary>
		/// <param name="a">First point.</param>
		/// <param name="b">Second point.</param>
		/// <param name="c">Third point.</param>
		[System.Runtime.CompilerServices.MethodImpl(
				System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static double SignedArea(Point3D a, Point3D b, Point3D c)
		{
			double areaSum1 = 0.0D;
			double areaSum2 = 0.0D;

			areaSum1 = areaSum1 + (a.x * b.y);
			areaSum2 = areaSum2 + (a.y * b.x);

			areaSum1 = areaSum1 + (b.x * c.y);
			areaSum2 = areaSum2 + (b.y * c.x);

			areaSum1 = areaSum1 + (c.x * a.y);
			areaSum2 = areaSum2 + (c.y * a.x);

			// The sign depends on orientation. For (0,0), (1,0), (0,1), which is counterclockwise,
			// the result is -0.5.
			return (areaSum2 - areaSum1) / 2d;
		}
		/// <summary>
		/// Method: AlmostEqual
		/// </summary>
		/// <param name="a">First number.</param>
		/// <param name="b">Second number.</param>
		/// <param name="c">Epsilon.</param>
		[System.Runtime.CompilerServices.MethodImpl(
				System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static bool AlmostEqual(double a, double b, double c)
		{
			// The comparison is strict, so an epsilon of zero never reports equality.
			return Math.Abs(a - b) < c;
		}

		[System.Runtime.CompilerServices.MethodImpl(
				System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static double ExactCos(double a)
		{
			double epsilon = 0.0000001;

			// Angles are matched only near the constants, not modulo 2PI, so they should be
			// normalized first.
			if (AlmostEqual(a, 0, epsilon))
				return 1;
            else if (AlmostEqual(a, pi90, epsilon))
				return 0;
			else if (AlmostEqual(a, pi180, epsilon))
				return -1;
			else if (AlmostEqual(a, pi270, epsilon))
				return 0;
			else if (AlmostEqual(a, pi2, epsilon))
				return 1;

			return Math.Cos(a);

		}

		[System.Runtime.CompilerServices.MethodImpl(
				System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static double ExactSin(double a)
		{
			double epsilon = 0.0000001;

			if (AlmostEqual(a, 0, epsilon))
				return 0;
			else if (AlmostEqual(a, pi90, epsilon))
				return 1;
			else if (AlmostEqual(a, pi180, epsilon))
				return 0;
			else if (AlmostEqual(a, pi270, epsilon))
				return -1;
			else if (AlmostEqual(a, pi2, epsilon))
				return 0;

			return Math.Sin(a);
		}

		[System.Runtime.CompilerServices.MethodImpl(
				System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static int IntersectLines(Point3D a, Point3D b, Point3D c, Point3D d, Point3D e)
		{
			double A1 = a.x;
			double A2 = b.x;
			double B1 = c.x;
			double B2 = d.x;

			double C1 = a.y;
			double C2 = b.y;
			double D1 = c.y;
			double D2 = d.y;

            // Move the points to the average of the 4 points.
            double x = (A1 + A2 + B1 + B2) / 4d;
            // Centring on the mean of the four points keeps the products below small, which limits
            // cancellation for coordinates far from the origin.
            double y = (C1 + C2 + D1 + D2) / 4d;
            A1 -= x;
            A2 -= x;
            B1 -= x;
            B2 -= x;
            C1 -= y;
            C2 -= y;
            D1 -= y;
            D2 -= y;
            // A zero denominator means the directions AB and CD are parallel.
            double denominator = ((D2 - D1) * (A1 - A2)) -
				((C2 - C1) * (B1 - B2));

			double x_denominator = ((B2 * D1) - (B1 * D2));
			double y_denominator = ((A2 * C1) - (A1 * C2));

			double x_numerator = (((B1 - B2) * y_denominator) -
				((A1 - A2) * x_denominator));
			
			double y_numerator = ((C2 - C1) * x_denominator) -
				((D2 - D1) * y_denominator);

            // Is the intersection at infinity?  Are the lines parallel?
            if (AlmostEqual(denominator, 0, Tolerance))
						return 0;

			// Return the intersection of AB and CD.
			e.x = (x_numerator / denominator + x);
			e.y = (y_numerator / denominator + y);
			// The z value is taken from the first point. The result is a 2D intersection.
			e.z = a.z;
			return 1;
		}


		#endregion

		#region Constructor/Destructor

		/// <summary>
		/// Constructor.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(
				System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public GeometryHelper() :
		base()
		{
		}

		[System.Runtime.CompilerServices.MethodImpl(
				System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		static GeometryHelper()
		{
			// This runs once before the first use of the class and throws if the license is not
			// valid.
			LicenseManager.Validate(typeof(GeometryHelper));
		}
		#endregion
	}
	#endregion
}
