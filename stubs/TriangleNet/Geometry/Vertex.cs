// Stand-in for Triangle.NET's TriangleNet.Geometry.Vertex: an input vertex of a polygon.
namespace TriangleNet.Geometry
{
	public class Vertex : Point
	{
		public Vertex(double x, double y)
			: base(x, y)
		{
		}
	}
}
