// Stand-in for Triangulate of the project's renamed Triangle.NET copy
// (TriangleNetR.Geometry.ExtensionMethods): the same constrained Delaunay triangulation as the
// TriangleNet stand-in (TriangleNet.ConstrainedDelaunay), on the vertices' double values. The
// quality options are the library's Meshing.Quality.QualityOptions; no refinement is done.
using System.Collections.Generic;
using TriangleNetR.Meshing;

namespace TriangleNetR.Geometry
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
			foreach (IEdge e in polygon.Segments)
			{
				segments.Add(new int[] { e.Vertex0, e.Vertex1 });
			}
			List<double[]> holes = new List<double[]>();
			foreach (Point h in polygon.Holes)
			{
				holes.Add(new double[] { h.X, h.Y });
			}
			Mesh mesh = new Mesh();
			foreach (int[] t in TriangleNet.ConstrainedDelaunay.Triangulate(x, y, segments, holes))
			{
				mesh.Triangles.Add(new Topology.Triangle(t[0], t[1], t[2]));
			}
			return mesh;
		}
	}
}
