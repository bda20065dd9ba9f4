// Stand-in for the triangulator interface of the project's renamed Triangle.NET copy
// (TriangleNetR.Meshing.ITriangulator); the stand-in builds the same triangulation for any algorithm.
namespace TriangleNetR.Meshing
{
	public interface ITriangulator
	{
	}
}
