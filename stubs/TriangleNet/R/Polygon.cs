// Stand-in for the polygon of the project's renamed Triangle.NET copy (TriangleNetR.Geometry.Polygon).
using System.Collections.Generic;

namespace TriangleNetR.Geometry
{
	public class Polygon : IPolygon
	{
		private readonly List<Vertex> points = new List<Vertex>();
		private readonly List<Point> holes = new List<Point>();
		private readonly List<IEdge> segments = new List<IEdge>();

		public List<Vertex> Points { get { return points; } }
		public List<Point> Holes { get { return holes; } }
		public List<IEdge> Segments { get { return segments; } }
	}
}
