// Stand-in for the edge interface of the project's renamed Triangle.NET copy
// (TriangleNetR.Geometry.IEdge), implemented by the library's TriangleNetR.Geometry.Edge.
namespace TriangleNetR.Geometry
{
	public interface IEdge
	{
		int Vertex0 { get; }
		int Vertex1 { get; }
	}
}
