// Stand-in for Triangulate of the project's renamed Triangle.NET copy
// (TriangleNetR.Geometry.ExtensionMethods): the same constrained Delaunay triangulation as the
// TriangleNet stand-in (TriangleNet.ConstrainedDelaunay), on the vertices' double values. The
// quality options are the library's Meshing.Quality.QualityOptions; no refinement is done.
using TriangleNetR.Meshing;

namespace TriangleNetR.Geometry
{
	public static class ExtensionMethods
	{
		public static Mesh Triangulate(this IPolygon polygon, ConstraintOptions options, object quality, ITriangulator triangulator)
		{
			Mesh mesh = new Mesh();
			TriangleNet.ConstrainedDelaunay.Triangulate(polygon.Points, polygon.Segments.ConvertAll(e => new int[] { e.Vertex0, e.Vertex1 }), polygon.Holes, mesh.Triangles, (a, b, c) => new Topology.Triangle(a, b, c));
			return mesh;
		}
	}
}
