// Stand-in for Triangle.NET's TriangleNet.Meshing.Algorithm.SweepLine (see ITriangulator).
namespace TriangleNet.Meshing.Algorithm
{
	public class SweepLine : ITriangulator
	{
	}
}
