// Stand-in for Triangle.NET's TriangleNet.Meshing.Algorithm.Incremental (see ITriangulator).
namespace TriangleNet.Meshing.Algorithm
{
	public class Incremental : ITriangulator
	{
	}
}
