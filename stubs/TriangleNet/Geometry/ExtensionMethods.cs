// Stand-in for Triangle.NET's TriangleNet.Geometry.ExtensionMethods.Triangulate: a constrained
// Delaunay triangulation of the polygon's vertices and segments with its holes removed (see
// ConstrainedDelaunay). The quality options are the library's own options object; no refinement
// is done, so no vertices are added except where segments cross.
using TriangleNet.Meshing;

namespace TriangleNet.Geometry
{
	public static class ExtensionMethods
	{
		public static Mesh Triangulate(this IPolygon polygon, ConstraintOptions options, object quality, ITriangulator triangulator)
		{
			Mesh mesh = new Mesh();
			ConstrainedDelaunay.Triangulate(polygon.Points, polygon.Segments.ConvertAll(e => new int[] { e.P0, e.P1 }), polygon.Holes, mesh.Triangles, (a, b, c) => new Topology.Triangle(a, b, c));
			return mesh;
		}
	}
}
