// Stand-in for Triangle.NET's TriangleNet.Topology.Triangle: the ids of its three vertices
// (input vertex indices), counter-clockwise.
namespace TriangleNet.Topology
{
	public class Triangle
	{
		public Triangle(int p0, int p1, int p2)
		{
			P0 = p0;
			P1 = p1;
			P2 = p2;
		}

		public int P0 { get; private set; }
		public int P1 { get; private set; }
		public int P2 { get; private set; }
	}
}
