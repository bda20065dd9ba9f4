using System.Collections.Generic;
using Mathematics.RationalNumbers;
using norvoTia.sdGeometry;

namespace norvoTia.Objects.Solid
{
	public partial class sd3dFace
	{
		/// <summary>
		/// Normal of the corner at vertex: cross product of the boundary edge arriving at the
		/// vertex and the one leaving it, in loop order. Falls back to the plane normal when the
		/// vertex is not a corner of this face's outer loop.
		/// </summary>
		internal Point3DRat GetCornerNormal(sd3dVertex vertex)
		{
			sd3dEdgePointer incoming = null;
			sd3dEdgePointer outgoing = null;
			for (int i = 0; i < EdgePointers2.Count; i++)
			{
				if (incoming == null && EdgePointers2[i].SecondVertex() == vertex)
				{
					incoming = EdgePointers2[i];
				}
				if (outgoing == null && EdgePointers2[i].FirstVertex() == vertex)
				{
					outgoing = EdgePointers2[i];
				}
			}
			if (incoming == null || outgoing == null)
			{
				return GetRationalNormal();
			}
			return sdMath.CrossProduct(incoming.first_side_direction(), outgoing.first_side_direction());
		}

		/// <summary>
		/// Exact centre of the face: the average of its vertices.
		/// </summary>
		internal Point3DRat ComputeCenterRat()
		{
			Point3DRat[] points = new Point3DRat[VertexList.Count];
			for (int i = 0; i < VertexList.Count; i++)
			{
				points[i] = VertexList[i].rationalPoint;
			}
			return AveragePoint(points);
		}

		/// <summary>
		/// Moves the use of edge in this face's loop to position index.
		/// </summary>
		internal void MoveEdgeUse(sd3dEdge edge, int index)
		{
			int at = IndexOfEdge(edge);
			if (at < 0 || at == index)
			{
				return;
			}
			sd3dEdgePointer pointer = EdgePointers2[at];
			EdgePointers2.RemoveAt(at);
			if (index > EdgePointers2.Count)
			{
				index = EdgePointers2.Count;
			}
			EdgePointers2.Insert(index, pointer);
		}

		/// <summary>
		/// Drops vertex from this face once the two edges meeting there were merged into one
		/// (the vertex is no longer a corner of the face).
		/// </summary>
		internal void ReplaceClosestVertexImpl(sd3dVertex vertex)
		{
			VertexList.Remove(vertex);
			vertex.RemoveFace(this);
		}
	}
}
