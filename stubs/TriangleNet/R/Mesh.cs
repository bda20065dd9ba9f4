// Stand-in for the mesh of the project's renamed Triangle.NET copy (TriangleNetR.Mesh): the
// triangles made by TriangleNetR.Geometry.ExtensionMethods.Triangulate.
using System.Collections.Generic;
using TriangleNetR.Topology;

namespace TriangleNetR
{
	public class Mesh
	{
		private readonly List<Triangle> triangles = new List<Triangle>();

		public ICollection<Triangle> Triangles
		{
			get { return triangles; }
		}
	}
}
