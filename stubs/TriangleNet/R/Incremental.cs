// Stand-in for the incremental algorithm of the project's renamed Triangle.NET copy
// (TriangleNetR.Meshing.Algorithm.Incremental), see ITriangulator.
namespace TriangleNetR.Meshing.Algorithm
{
	public class Incremental : ITriangulator
	{
	}
}
