using System;
using System.Collections.Generic;
using Mathematics.RationalNumbers;
using norvoTia.Objects.Solid;

namespace IntersectionEvents
{
	/// <summary>
	/// One point where the cutting line of a face-face intersection meets the boundary of a face:
	/// the face whose edge is met, the other face of the pair, the edge use and the vertex (an
	/// existing vertex or a new one on the edge), with its parameter along the cutting line. The
	/// boolean sweep sorts these nodes by Parameter, pairs the nodes of the two faces and splits
	/// the edges at them.
	/// </summary>
	internal class ContourNode
	{
		// The face the edge is cut against; pieces of the edge that lie in it are registered in
		// its EdgePointers.
		internal sd3dFace Face;
		// Face whose edge this node lies on; given to those edge uses as their other face, and
		// its newest edge use stands in for a split edge.
		internal sd3dFace OtherFace;
		internal sd3dEdgePointer EdgePointer;
		internal sd3dVertex Vertex;
		// Far end of an edge lying on the cutting line (the node spans Vertex..EndVertex).
		internal sd3dVertex EndVertex;
		// 1: the edge lies on the cutting line (an overlap run, Vertex..EndVertex); 0: a single
		// point. Reset to -1 on working copies.
		internal int Kind;
		// 1: the line crosses the interior of the edge, which must be split at Vertex (the
		// splitters test State == 1); raised to 2 once used as a shared start. 0: an end vertex.
		internal int State;
		// True when Vertex is an existing vertex of the solid, false when it was created here;
		// where two nodes meet at one point the existing vertex is kept.
		internal bool VertexFlag;
		// Set once the edge has been split at this node.
		internal bool IsSplit;
		// Position of Vertex and of EndVertex along the cutting line (non-normalised parameter).
		internal Rational Parameter;
		internal Rational EndParameter;
		internal object Reference;
		// The node list this node was taken from and its count; after a split the nodes of the
		// list that refer to the split edge and vertex are moved to the new vertex.
		internal List<ContourNode> Links;
		internal int LinkCount;

		internal ContourNode()
		{
			Kind = -1;
			Parameter = (Rational)0;
			EndParameter = (Rational)0;
		}

		internal ContourNode(sd3dFace edgeFace, sd3dFace cutFace, sd3dEdgePointer edgePointer, sd3dVertex vertex, int state, bool vertexFlag, int kind, sd3dVertex endVertex)
		{
			Face = cutFace;
			OtherFace = edgeFace;
			EdgePointer = edgePointer;
			Vertex = vertex;
			Kind = kind;
			VertexFlag = vertexFlag;
			State = state;
			EndVertex = endVertex;
			Parameter = (Rational)0;
			EndParameter = (Rational)0;
		}

		internal ContourNode(sd3dFace edgeFace, sd3dFace cutFace, sd3dEdgePointer edgePointer, sd3dVertex vertex, int state, bool vertexFlag, int kind, int split, Rational parameter, Rational endParameter, object reference)
		{
			Face = cutFace;
			OtherFace = edgeFace;
			EdgePointer = edgePointer;
			Vertex = vertex;
			Kind = kind;
			VertexFlag = vertexFlag;
			State = state;
			IsSplit = split != 0;
			Parameter = parameter;
			EndParameter = endParameter;
			Reference = reference;
		}

		/// <summary>
		/// Takes over every value of a, except the node list and its count, which the callers set
		/// for the list the copy stands for.
		/// </summary>
		internal void CopyFrom(ContourNode a)
		{
			Face = a.Face;
			OtherFace = a.OtherFace;
			EdgePointer = a.EdgePointer;
			Vertex = a.Vertex;
			EndVertex = a.EndVertex;
			Kind = a.Kind;
			State = a.State;
			VertexFlag = a.VertexFlag;
			IsSplit = a.IsSplit;
			Parameter = a.Parameter;
			EndParameter = a.EndParameter;
			Reference = a.Reference;
		}
	}
}
