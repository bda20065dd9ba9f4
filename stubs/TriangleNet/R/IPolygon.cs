// Stand-in for the polygon interface of the project's renamed Triangle.NET copy
// (TriangleNetR.Geometry.IPolygon): the input of a triangulation.
using System.Collections.Generic;

namespace TriangleNetR.Geometry
{
	public interface IPolygon
	{
		List<Vertex> Points { get; }
		List<Point> Holes { get; }
		List<IEdge> Segments { get; }
	}
}
