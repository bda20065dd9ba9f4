// Stand-in for the triangle interface of the project's renamed Triangle.NET copy
// (TriangleNetR.Geometry.ITriangle, named by Meshing.Quality.QualityOptions' size function).
namespace TriangleNetR.Geometry
{
	public interface ITriangle
	{
		int P0 { get; }
		int P1 { get; }
		int P2 { get; }
	}
}
