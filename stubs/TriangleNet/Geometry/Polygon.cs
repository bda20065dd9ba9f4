// Stand-in for Triangle.NET's TriangleNet.Geometry.Polygon: vertices, hole points and segments.
using System.Collections.Generic;

namespace TriangleNet.Geometry
{
	/// <summary>
	/// Unlike Triangle.NET's Polygon, this stub has no Add methods or Regions; its lists are filled
	/// directly.
	/// </summary>
	public class Polygon : IPolygon
	{
		private readonly List<Vertex> points = new List<Vertex>();
		private readonly List<Point> holes = new List<Point>();
		private readonly List<Edge> segments = new List<Edge>();

		public List<Vertex> Points { get { return points; } }
		public List<Point> Holes { get { return holes; } }
		public List<Edge> Segments { get { return segments; } }
	}
}
