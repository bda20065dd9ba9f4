// Stand-in for the triangle of the project's renamed Triangle.NET copy (TriangleNetR.Topology.Triangle):
// the ids of its three vertices (input vertex indices), counter-clockwise.
namespace TriangleNetR.Topology
{
	public class Triangle : TriangleNet.Topology.Triangle, TriangleNetR.Geometry.ITriangle
	{
		public Triangle(int p0, int p1, int p2)
			: base(p0, p1, p2)
		{
		}
	}
}
