// Stand-in for the point of the project's renamed Triangle.NET copy (TriangleNetR.Geometry.Point),
// also used for hole points.
namespace TriangleNetR.Geometry
{
	public class Point : TriangleNet.Geometry.Point
	{
		public Point(double x, double y)
			: base(x, y)
		{
		}
	}
}
