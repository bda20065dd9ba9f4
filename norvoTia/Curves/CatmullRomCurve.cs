/*
 * Samples a Catmull-Rom spline through points added with AddPoint. AddPoint appends to Points and
 * resets segmentWidth to one over the count. PointAt uses that width to map a parameter from 0 to
 * 1 onto a segment and a local parameter, clamps the neighbour indices, and hands four points to
 * Interpolate. BuildPoints samples PointAt at evenly spaced parameters into a list the caller
 * supplies.
 */
using System.ComponentModel;
using norvoTia.sdGeometry;




namespace Curves
{
	#region Class CatmullRomCurve
	/*
	Summary:
		Catmull-Rom curve through a list of control points.
	*/
	[LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
	internal class CatmullRomCurve
	{
		#region Variables
		public Point3DList Points; // A collection of values
		private float segmentWidth;              // Parameter width of one segment
		#endregion

		#region Methods
		[System.Runtime.CompilerServices.MethodImpl(
				System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public CatmullRomCurve() : base()
		{
			Points = new Point3DList();
		}

		[System.Runtime.CompilerServices.MethodImpl(
				System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public CatmullRomCurve(CatmullRomCurve source) : base()
		{
			Points = new Point3DList();
		}

		[System.Runtime.CompilerServices.MethodImpl(
				System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		static CatmullRomCurve()
		{
			LicenseManager.Validate(typeof(CatmullRomCurve));
		}

		[System.Runtime.CompilerServices.MethodImpl(
				System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public Point3D Interpolate(float t, Point3D p0, Point3D p1,
				Point3D p2, Point3D p3)
        {
			float t2 = t * t;
			float t3 = t2 * t;
               
            // Catmull-Rom basis weights: at t = 0 they are 0, 1, 0, 0 and at t = 1 they are 0, 0,
            // 1, 0, so the curve passes through p1 and p2.
            float b0 = 0.5f * (-1f * t3 +  2f* t2 -1 * t + 0);
            float b1 = 0.5f * ( 3f * t3 - 5f * t2      + 0 + 2);
            float b2 = 0.5f * (-3f * t3 + 4f * t2 +      t + 0);
            float b3 = 0.5f * ( 1f * t3 - 1f * t2 +      0 + 0);

            return p0 * b0 + p1 * b1 + p2 * b2 + p3 * b3;
			
		}

		[System.Runtime.CompilerServices.MethodImpl(
				System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void BuildPoints(int numberPoints, Point3DList result)
		{
			for (int i = 0; i < numberPoints; i++)
			{
				// The parameter i / numberPoints runs from 0 up to, but not including, 1. Past
				// 0.8, sampling stops early once a point equals the last control point.
				float interval = i / ((float)numberPoints);
				Point3D crPoint = PointAt(interval);
				result.Add(crPoint);
				if (interval > 0.8)
				{
					if (crPoint.Equal(Points[Points.Count - 1]))
						return;
				}
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(
				System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void AddPoint(Point3D a)
		{
			Points.Add(a);
			segmentWidth = 1.0f / Points.Count;
		}

		[System.Runtime.CompilerServices.MethodImpl(
				System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public Point3D PointAt(float interval)
		{

			// Example with four points and width 0.25: interval 0.6 gives segment 2, neighbour
			// indices 1, 2, 3 and 4 clamped to 3, and a local parameter of (0.6 - 0.5) / 0.25 =
			// 0.4.
			int segment = (int)(interval / segmentWidth);
			int i_1 = segment - 1;
			ClampIndex(ref i_1);
			int i0 = segment;
			ClampIndex(ref i0);
			int i1 = segment + 1;
			ClampIndex(ref i1);
			int i2 = segment + 2;
			ClampIndex(ref i2);
			float interpolationValue = (interval - segmentWidth * segment) / segmentWidth;
			return Interpolate(interpolationValue, Points[i_1], Points[i0], Points[i1], Points[i2]);
		}

		[System.Runtime.CompilerServices.MethodImpl(
				System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public  void ClampIndex(ref int i)
		{
			// Keeps the index within 0 to Count - 1, so the ends of the curve repeat the first or
			// last point.
			if (i < 0)
				i = 0;
			else if (i >= Points.Count - 1)
				i = Points.Count - 1;
		}

		[System.Runtime.CompilerServices.MethodImpl(
				System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public int PointCount()
		{
			return Points.Count;
		}

		[System.Runtime.CompilerServices.MethodImpl(
				System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public Point3D GetPoint(int i)
		{
			return Points[i];
		}
		#endregion
	}
	#endregion
}
