// Stand-in for the point of the project's renamed Triangle.NET copy (TriangleNetR.Geometry.Point),
// also used for hole points.
namespace TriangleNetR.Geometry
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
