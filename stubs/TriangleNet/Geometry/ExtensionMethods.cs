// Stand-in for Triangle.NET's TriangleNet.Geometry.ExtensionMethods.Triangulate: a constrained
// Delaunay triangulation of the polygon's vertices and segments with its holes removed (see
// ConstrainedDelaunay). The quality options are the library's own options object; no refinement
// is done, so no vertices are added except where segments cross.
using System.Collections.Generic;
using TriangleNet.Meshing;

namespace TriangleNet.Geometry
{
	public static class ExtensionMethods
	{
		public static Mesh Triangulate(this IPolygon polygon, ConstraintOptions options, object quality, ITriangulator triangulator)
		{
			List<double> x = new List<double>(), y = new List<double>();
			foreach (Vertex v in polygon.Points)
			{
				x.Add(v.X);
				y.Add(v.Y);
			}
			List<int[]> segments = new List<int[]>();
			foreach (Edge e in polygon.Segments)
			{
				segments.Add(new int[] { e.P0, e.P1 });
			}
			List<double[]> holes = new List<double[]>();
			foreach (Point h in polygon.Holes)
			{
				holes.Add(new double[] { h.X, h.Y });
			}
			Mesh mesh = new Mesh();
			foreach (int[] t in ConstrainedDelaunay.Triangulate(x, y, segments, holes))
			{
				mesh.Triangles.Add(new Topology.Triangle(t[0], t[1], t[2]));
			}
			return mesh;
		}
	}
}
