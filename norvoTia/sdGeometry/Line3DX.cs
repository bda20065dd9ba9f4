using System.Collections.Generic;

namespace norvoTia.sdGeometry
{
	using System;

	/// <summary>
	/// A single-precision segment from p0 to p1 for the line pattern generator in sdMathX. m is
	/// the unnormalized direction p1 - p0, so a parameter t gives p0 + m*t: 0 is p0 and 1 is p1.
	/// </summary>
	[Serializable]
	public class Line3DX
	{
		public Point2DX p0;
		public Point2DX p1;
		public Point2DX m;

		/// <summary>
		/// Keeps a and b themselves, not copies.
		/// </summary>
		public Line3DX(Point2DX a, Point2DX b)
		{
			p0 = a;
			p1 = b;
			m = new Point2DX(b.x - a.x, b.y - a.y);
		}

		public float Length
		{
			get { return (float)Math.Sqrt(m.x * m.x + m.y * m.y); }
		}

		/// <summary>
		/// Appends the x and y of the point at parameter t to list.
		/// </summary>
		public void GetPointEx(float t, List<float> list)
		{
			list.Add(p0.x + m.x * t);
			list.Add(p0.y + m.y * t);
		}
	}
}
