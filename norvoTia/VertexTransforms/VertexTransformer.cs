using System.Collections.Generic;
using System.Threading.Tasks;
using norvoTia.Objects.Solid;
using norvoTia.sdGeometry;

namespace VertexTransforms
{
	/// <summary>
	/// Transforms the exact (rational) points of solid vertices in place, spread over threads.
	/// </summary>
	internal static class VertexTransformer
	{
		/// <summary>
		/// Applies matrix to the rational point of every vertex of the list. A vertex listed more
		/// than once is transformed once. The display points are not touched; callers refresh
		/// them with UpdatePoint where needed.
		/// </summary>
		internal static void TransformParallel(List<sd3dVertex> vertices, sdMatrixRat matrix)
		{
			if (vertices == null || vertices.Count == 0)
			{
				return;
			}
			List<sd3dVertex> unique = new List<sd3dVertex>(vertices.Count);
			HashSet<sd3dVertex> seen = new HashSet<sd3dVertex>();
			for (int i = 0; i < vertices.Count; i++)
			{
				if (vertices[i] != null && seen.Add(vertices[i]))
				{
					unique.Add(vertices[i]);
				}
			}
			Parallel.For(0, unique.Count, i =>
			{
				matrix.TransFormPts(ref unique[i].rationalPoint);
			});
		}
	}
}
