// Stand-in for Triangle.NET's TriangleNet.Geometry.IPolygon: the input of a triangulation.
using System.Collections.Generic;

namespace TriangleNet.Geometry
{
	public interface IPolygon
	{
		List<Vertex> Points { get; }
		List<Point> Holes { get; }
		List<Edge> Segments { get; }
	}
}
