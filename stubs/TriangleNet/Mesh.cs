// Stand-in for Triangle.NET's TriangleNet.Mesh: the triangles made by
// TriangleNet.Geometry.ExtensionMethods.Triangulate.
using System.Collections.Generic;
using TriangleNet.Topology;

namespace TriangleNet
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
