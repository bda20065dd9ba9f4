// Stand-in for Triangle.NET's TriangleNet.Geometry.Edge: a constraint segment between two vertex
// indices of the polygon.
namespace TriangleNet.Geometry
{
	public class Edge
	{
		public Edge(int p0, int p1)
		{
			P0 = p0;
			P1 = p1;
		}

		public int P0 { get; private set; }
		public int P1 { get; private set; }
	}
}
