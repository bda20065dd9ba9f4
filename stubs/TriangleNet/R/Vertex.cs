// Stand-in for the vertex of the project's renamed Triangle.NET copy (TriangleNetR.Geometry.Vertex).
namespace TriangleNetR.Geometry
{
	public class Vertex : Point
	{
		public Vertex(double x, double y)
			: base(x, y)
		{
		}
	}
}
