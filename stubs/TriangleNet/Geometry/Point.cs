// Stand-in for Triangle.NET's TriangleNet.Geometry.Point: a 2D point (also used for hole points).
namespace TriangleNet.Geometry
{
	public class Point
	{
		public Point(double x, double y)
		{
			X = x;
			Y = y;
		}

		public double X { get; private set; }
		public double Y { get; private set; }
	}
}
