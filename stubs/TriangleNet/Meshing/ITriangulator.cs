// Stand-in for Triangle.NET's TriangleNet.Meshing.ITriangulator: the algorithm chosen for the
// Delaunay step. The stand-in builds the same triangulation whichever algorithm is named.
namespace TriangleNet.Meshing
{
	public interface ITriangulator
	{
	}
}
