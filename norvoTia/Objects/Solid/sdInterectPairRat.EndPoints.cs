/*
 * Finds where the edges of one face meet the plane of another face, turns those meetings into
 * ContourNode records, and then orders and resolves the records. CollectEndPointIntersections
 * walks Face1's unique edges and classifies each end vertex by its side of Face2's plane. It adds
 * nodes for vertices on the plane and for edges lying in it, using angle tests in Face1's local
 * frame against the cutting line. ClassifyFaceEdges runs a parallel per-edge classification, then
 * records crossing, overlapping and untouched edges on the calling thread. The bubble sorts order
 * nodes or points by Parameter, ResolveEndPointCases splits edges at matched nodes, and several
 * steps read the shared cuttingLine and IsSwapped members.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Mathematics.RationalNumbers;
using norvoTia.sdGeometry;
using norvoTia.Utility;

namespace norvoTia.Objects.Solid
{
	public partial class sdInterectPairRat
	{
		#region private methodsX
		//current record is larger than next record then current record move down;
		[MethodImpl(MethodImplOptions.NoInlining)]

		private void SortNodesByPosition(List<IntersectionEvents.ContourNode> LogIntersectionPair)
		{
			// Bubble sort in place, ascending by Parameter, using Count-1 passes of adjacent
			// swaps, so an empty or one-item list is left as it is. A tie on Parameter is ordered
			// by EndParameter only when both nodes have a non-null Reference and the pair does not
			// start at index 0; otherwise tied nodes keep their order. Example: Parameters 3, 1, 2
			// become 1, 3, 2 and then 1, 2, 3 in the first pass.
			IntersectionEvents.ContourNode temp;
			for (int j = 1; j < LogIntersectionPair.Count; j++)
			{
				for (int i = 0; i < LogIntersectionPair.Count - 1; i++)
				{
					if (LogIntersectionPair[i].Parameter > LogIntersectionPair[i + 1].Parameter)
					{
						temp = LogIntersectionPair[i];
						LogIntersectionPair[i] = LogIntersectionPair[i + 1];
						LogIntersectionPair[i + 1] = temp;
					}
					else if (LogIntersectionPair[i].Parameter == LogIntersectionPair[i + 1].Parameter)
					{

						if (i > 0)
						{
							if ((LogIntersectionPair[i].Reference != null) && (LogIntersectionPair[i + 1].Reference != null))
							{
								// Among tied nodes the smaller EndParameter moves first; equal
								// EndParameter leaves the pair unchanged.
								if (LogIntersectionPair[i].EndParameter > LogIntersectionPair[i + 1].EndParameter)
								{
									temp = LogIntersectionPair[i];
									LogIntersectionPair[i] = LogIntersectionPair[i + 1];
									LogIntersectionPair[i + 1] = temp;
								}
							}
						}
					}
				}
			}
		}
		//current record is larger than next record then current record move down;
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void SortNodesByPositionAndOffset(List<IntersectionEvents.ContourNode> LogIntersectionPair)
		{
			// Same bubble sort as SortNodesByPosition, but any tie on Parameter, at any index and
			// whatever Reference holds, is settled by EndParameter, giving order by (Parameter,
			// EndParameter). Example: (2,5), (2,1), (1,9) ends as (1,9), (2,1), (2,5).
			IntersectionEvents.ContourNode temp;
			for (int j = 1; j < LogIntersectionPair.Count; j++)
			{
				for (int i = 0; i < LogIntersectionPair.Count - 1; i++)
				{
					if (LogIntersectionPair[i].Parameter > LogIntersectionPair[i + 1].Parameter)
					{
						temp = LogIntersectionPair[i];
						LogIntersectionPair[i] = LogIntersectionPair[i + 1];
						LogIntersectionPair[i + 1] = temp;
					}
					else if (LogIntersectionPair[i].Parameter == LogIntersectionPair[i + 1].Parameter)
					{
						if (LogIntersectionPair[i].EndParameter > LogIntersectionPair[i + 1].EndParameter)
						{
							temp = LogIntersectionPair[i];
							LogIntersectionPair[i] = LogIntersectionPair[i + 1];
							LogIntersectionPair[i + 1] = temp;
						}
					}
				}
			}
		}

		//current record is larger than next record then current record move down;
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void SortParameterPoints(List<SegmentParameters.ParameterPoint> logIntFaceMid)
		{
			// Bubble sort in place by Parameter alone; only a strictly larger Parameter swaps, so
			// points with equal Parameter keep their input order.
			SegmentParameters.ParameterPoint temp;
			for (int j = 1; j < logIntFaceMid.Count; j++)
			{
				for (int i = 0; i < logIntFaceMid.Count - 1; i++)
				{
					if (logIntFaceMid[i].Parameter > logIntFaceMid[i + 1].Parameter)
					{
						temp = logIntFaceMid[i];
						logIntFaceMid[i] = logIntFaceMid[i + 1];
						logIntFaceMid[i + 1] = temp;
					}
				}
			}
		}
		/// <summary>
		/// Appends two ContourNodes for the edge's ends in the pointer's direction: when Direction
		/// is false the edge's second vertex is added first. Each node carries the vertex's
		/// unnormalized position from GetIpos2DNonNormalize against the shared cuttingLine, which
		/// must already be built.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AddEdgeEndNodes(sd3dFace Face1, sd3dFace Face2, List<IntersectionEvents.ContourNode> IntersectionPairs, ref int PairIndex, sd3dEdgePointer Edges1Ptr, Line2DRat l2L)
		{
			sd3dVertex vertex1 = null;
			sd3dVertex vertex2 = null;
			sd3dEdge edge = Edges1Ptr.GetEdge();
			if (Edges1Ptr.Direction)
			{
				vertex1 = edge.Vertices[0];
				vertex2 = edge.Vertices[1];
			}
			else
			{
				vertex1 = edge.Vertices[1];
				vertex2 = edge.Vertices[0];
			}
			Rational v1ToL0Dis = cuttingLine.GetIpos2DNonNormalize(vertex1.rationalPoint);
			Rational v2ToLODis = cuttingLine.GetIpos2DNonNormalize(vertex2.rationalPoint);
			// Both nodes use the same fixed codes and a null last argument; only the vertex and
			// its line value differ.
			IntersectionPairs.Add(new IntersectionEvents.ContourNode(Face1, Face2, Edges1Ptr, vertex1, 1, true, 1, 0, v1ToL0Dis, 0, null));
			IntersectionPairs.Add(new IntersectionEvents.ContourNode(Face1, Face2, Edges1Ptr, vertex2, 1, true, 1, 0, v2ToLODis, 0, null));
		}
		/// <summary>
		/// Splits edges at the nodes of both ends of a pair, with Kind 0 or 1 and the two end-point
		/// flags choosing the case. A node is split only when its State is 1, except in the case
		/// that passes all four nodes, Face2, temp1 and temp2 to the seven-argument
		/// SplitEdgeAtIntersection.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private int ResolveEndPointCases(IntersectionEvents.ContourNode IPOnEdge1Vertex1, IntersectionEvents.ContourNode IPOnEdge2Vertex1, sd3dSolid Face2, IntersectionEvents.ContourNode IPOnvertexEdge1Vertex1, IntersectionEvents.ContourNode IPOnvertexEdge1Vertex2, Point3DRat temp1, Point3DRat temp2, IntersectionEvents.ContourNode IPOnEdge1Vertex2, IntersectionEvents.ContourNode IPOnEdge2Vertex2, bool endPointOnEdge1Vertex1, bool endPointOnEdge1Vertex2)
		{
			try
			{
				// The cases are tried in order and the first match returns 1. A result of 0 means
				// no case matched; a split that throws is passed on. The first two cases need
				// exactly one of the end-point flags set.
				if (IPOnEdge1Vertex1.Kind == 0 && endPointOnEdge1Vertex2 == true && endPointOnEdge1Vertex1 == false)
				{
					// Exactly one of these two nodes must have Kind 1. The splits then run in this
					// order: the vertex node of end 2, the edge node of end 1, then the vertex
					// node of end 1.
					if (((IPOnvertexEdge1Vertex2.Kind == 1) && (IPOnEdge2Vertex1.Kind == 0)) || ((IPOnvertexEdge1Vertex2.Kind == 0) && (IPOnEdge2Vertex1.Kind == 1)))
					{
						if (IPOnvertexEdge1Vertex2.State == 1)
						{
							SplitEdgeAtIntersection(IPOnvertexEdge1Vertex2);
						}
						if (IPOnEdge1Vertex1.State == 1)
						{
							SplitEdgeAtIntersection(IPOnEdge1Vertex1);
						}

						if (IPOnvertexEdge1Vertex1.State == 1)
						{
							// The vertex is taken over before SplitEdgeAtIntersection, so this edge is
							// split at the point of IPOnEdge1Vertex1.
							IPOnvertexEdge1Vertex1.Vertex = IPOnEdge1Vertex1.Vertex;
							SplitEdgeAtIntersection(IPOnvertexEdge1Vertex1);
						}

						return 1;
					}
				}
				// Mirror of the first case: the end-point flag is set for vertex 1 only, and
				// exactly one of IPOnEdge1Vertex1 and IPOnvertexEdge1Vertex1 has Kind 1.
				if (IPOnEdge2Vertex1.Kind == 0 && endPointOnEdge1Vertex1 == true && endPointOnEdge1Vertex2 == false)
				{

					if (((IPOnEdge1Vertex1.Kind == 1) && (IPOnvertexEdge1Vertex1.Kind == 0)) || ((IPOnEdge1Vertex1.Kind == 0) && (IPOnvertexEdge1Vertex1.Kind == 1)))
					{
						if (IPOnvertexEdge1Vertex1.State == 1)
						{
							SplitEdgeAtIntersection(IPOnvertexEdge1Vertex1);
						}
						// The vertex is copied before the State checks, so IPOnvertexEdge1Vertex2
						// takes IPOnEdge2Vertex1's vertex even when it is not split afterwards.
						IPOnvertexEdge1Vertex2.Vertex = IPOnEdge2Vertex1.Vertex;
						if (IPOnEdge2Vertex1.State == 1)
						{
							SplitEdgeAtIntersection(IPOnEdge2Vertex1);
						}
						if (IPOnvertexEdge1Vertex2.State == 1)
						{
							SplitEdgeAtIntersection(IPOnvertexEdge1Vertex2);
						}
						return 1;
					}
				}
				// Both edge nodes have Kind 1. Each flagged end whose vertex node has State 1 and
				// is not yet split is split at its edge node's vertex. This case returns 1 even
				// when neither flag is set and nothing is split.
				if ((IPOnEdge1Vertex1.Kind == 1) && (IPOnEdge2Vertex1.Kind == 1))
				{
					if ((endPointOnEdge1Vertex1 == true) && (IPOnvertexEdge1Vertex1.State == 1) && (IPOnvertexEdge1Vertex1.IsSplit == false))
					{
						IPOnvertexEdge1Vertex1.Vertex = IPOnEdge1Vertex1.Vertex;
						SplitEdgeAtIntersection(IPOnvertexEdge1Vertex1);
					}
					if ((endPointOnEdge1Vertex2 == true) && (IPOnvertexEdge1Vertex2.State == 1) && (IPOnvertexEdge1Vertex2.IsSplit == false))
					{
						IPOnvertexEdge1Vertex2.Vertex = IPOnEdge2Vertex1.Vertex;
						SplitEdgeAtIntersection(IPOnvertexEdge1Vertex2);
					}
					return 1;
				}
				// Both vertex nodes have Kind 1 and both edge nodes Kind 0, whatever the flags, so
				// all four nodes go to one combined split together with Face2 and the two points.
				if ((IPOnvertexEdge1Vertex1.Kind == 1) && (IPOnvertexEdge1Vertex2.Kind == 1) && (IPOnEdge1Vertex1.Kind == 0) && (IPOnEdge2Vertex1.Kind == 0))
				{
					SplitEdgeAtIntersection(IPOnvertexEdge1Vertex1, IPOnvertexEdge1Vertex2, IPOnEdge1Vertex1, IPOnEdge2Vertex1, Face2, temp1, temp2);
					return 1;
				}
				// No end-point flags, Kind 1 on end 1 and Kind 0 on end 2: only end 2's nodes are
				// split, the vertex node at the edge node's vertex.
				if ((IPOnEdge1Vertex1.Kind == 1) && (IPOnEdge2Vertex1.Kind == 0) && (endPointOnEdge1Vertex1 == false) && (endPointOnEdge1Vertex2 == false))
				{
					if (IPOnEdge2Vertex1.State == 1)
					{
						SplitEdgeAtIntersection(IPOnEdge2Vertex1);
					}
					if (IPOnvertexEdge1Vertex2.State == 1)
					{
						IPOnvertexEdge1Vertex2.Vertex = IPOnEdge2Vertex1.Vertex;
						SplitEdgeAtIntersection(IPOnvertexEdge1Vertex2);
					}
					return 1;
				}
				// Mirror of the case above: Kind 0 on end 1 and Kind 1 on end 2, so only end 1's
				// nodes are split.
				if ((IPOnEdge1Vertex1.Kind == 0) && (IPOnEdge2Vertex1.Kind == 1) && (endPointOnEdge1Vertex1 == false) && (endPointOnEdge1Vertex2 == false))
				{
					if (IPOnEdge1Vertex1.State == 1)
					{
						SplitEdgeAtIntersection(IPOnEdge1Vertex1);
					}
					if (IPOnvertexEdge1Vertex1.State == 1)
					{
						IPOnvertexEdge1Vertex1.Vertex = IPOnEdge1Vertex1.Vertex;
						SplitEdgeAtIntersection(IPOnvertexEdge1Vertex1);
					}
					return 1;
				}
			}
			catch (Exception)
			{
				throw;
			}
			return 0;
		}
		/// <summary>
		/// Marks every given edge as lying in the other face's plane. The edge is Marked, both its
		/// vertices get Intersect, and the pointer's hf comes from getOtherFace with theFace and
		/// theInterFace's SourceSolid. The list itself is not changed, and an empty list does
		/// nothing.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void MarkCoplanarEdges(sd3dFace theFace, sd3dFace theInterFace, ref List<sd3dEdgePointer> theEdges)
		{
			for (int i = 0; i < theEdges.Count; ++i)
			{
				sd3dEdge edge = theEdges[i].GetEdge();
				edge.Marked = true;
				edge.Vertices[0].Intersect = true;
				edge.Vertices[1].Intersect = true;
				//将StartPair存入edge的FirstFacePair中,因为很多时候InterPiared和StartPair可以自动匹配,这样可优化效率;
				theEdges[i].hf = theEdges[i].getOtherFace(theFace, theInterFace.SourceSolid);
				// Edge and pointer always receive the same intersect code, 3 or 4, chosen by
				// IsSwapped.
				if (!IsSwapped)
				{
					edge.intersect = 3;
					theEdges[i].intersect = 3;
				}
				else
				{
					edge.intersect = 4;
					theEdges[i].intersect = 4;
				}
			}
		}
		/// <summary>
		/// Classifies the first countIEdges pointers of tempIntersectEdgeList against Face2 and
		/// returns whether any came out with status 1. Each pointer starts at status 2 in the
		/// worker's edgeSts map. Parallel.For then calls ClassifyEdge once per index
		/// 0..countIEdges-1, and the statuses are read back on the calling thread. countIEdges must
		/// not exceed the list's Count, and a pointer listed twice makes Dictionary.Add throw.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool ClassifyFaceEdges(sd3dFace Face1, sd3dFace Face2, List<sd3dEdgePointer> tempIntersectEdgeList, int countIEdges, sdMatrixRat iMat, List<sd3dEdge> allEdgesInFace1)
		{
			Point3DRat[] gPos = new Point3DRat[2];
			bool hasIntersect = false;
			EdgeStateWorker loop = new EdgeStateWorker();
			loop.InterFace = Face2;
			loop.temp = tempIntersectEdgeList;

			// The worker is given a bounding box of Face2's vertices, converted with To3D, before
			// the parallel pass starts.
			loop.Box = new sdBox();
			Point3DList iVertexPosList = new Point3DList();
			//inital box
			for (int i = 0; i < loop.InterFace.VertexList.Count; i++)
			{
				iVertexPosList.Add(loop.InterFace.VertexList[i].rationalPoint.To3D);
			}
			loop.Box.SetBoundingBox(iVertexPosList);
			loop.edgeSts = new Dictionary<sd3dEdgePointer, int>();
			for (int i = 0; i < countIEdges; i++)
			{
				// Status 2 is the default, so a pointer that ClassifyEdge leaves unchanged is
				// skipped in the loop below.
				loop.edgeSts.Add(loop.temp[i], 2);
			}
			Parallel.For(0, countIEdges, loop.ClassifyEdge);

			// Status 1 edges are added to Face2 as crossing edges and status -1 edges are treated
			// as overlaps. Any other status except 2 adds the edge to allEdgesInFace1 unless it is
			// already Marked.
			foreach (sd3dEdgePointer item in loop.edgeSts.Keys)
			{
				sd3dEdge edge = item.GetEdge();
				int status = loop.edgeSts[item];
				if (status == 2) continue;
				if (status == 1)
				{
					hasIntersect = true;
					// An edge that Face2 already contains sets hasIntersect but gets no new
					// pointers.
					if (!loop.InterFace.ContainsEdge(edge))
					{
						sd3dFace theNewVertex = null;
						theNewVertex = item.getOtherFace(Face1, loop.InterFace.SourceSolid);
						// Intersect code 6 is written only when IsSwapped is false; otherwise the
						// edge keeps its current code.
						if (!IsSwapped)
						{
							edge.intersect = 6;
						}
						edge.Flagged = true;
						edge.Vertices[0].Intersect = true;
						edge.Vertices[1].Intersect = true;
						edge.NotifyFace(loop.InterFace);
						// Face2 receives two pointers to the same edge, one per direction, both
						// with intersect 2 and the same hf from getOtherFace. Face2 is then
						// flagged as built.
						sd3dEdgePointer coItemPointer = new sd3dEdgePointer(edge, true);
						coItemPointer.hf = theNewVertex;
						loop.InterFace.EdgePointers.Add(coItemPointer);
						coItemPointer.intersect = 2;
						sd3dEdgePointer interItemPointer = new sd3dEdgePointer(edge, false);
						loop.InterFace.EdgePointers.Add(interItemPointer);
						interItemPointer.hf = theNewVertex;
						interItemPointer.intersect = 2;
						loop.InterFace.IsBuilt = true;
						// gPos is reused for each edge. Both endpoints go through
						// iMat.TransFormPts, and their midpoint is passed to
						// UpdateIntersectionPoints along with them.
						gPos[0] = edge.Vertices[0].rationalPoint;
						gPos[1] = edge.Vertices[1].rationalPoint;
						iMat.TransFormPts(gPos);
						Point3DRat midPos = gPos[0].midPoint(gPos[1]);
						edge.UpdateIntersectionPoints(loop.InterFace, midPos, gPos);
					}
				}
				else if (status == -1)
				{
					// Same marking as MarkCoplanarEdges, done inline for this pointer, with
					// HasOverlap recording that the faces overlap.
					HasOverlap = true;
					edge.Marked = true;
					edge.Vertices[0].Intersect = true;
					edge.Vertices[1].Intersect = true;
					//将startpair存入edge.FirstFacePair中,因为很多时候startPair和interPaired可自动匹配,这样哦能优化效率;
					item.hf = item.getOtherFace(Face1, loop.InterFace.SourceSolid);
					if (!IsSwapped)
					{
						edge.intersect = 3;
						item.intersect = 3;
					}
					else
					{
						edge.intersect = 4;
						item.intersect = 4;
					}
				}
				else if (!edge.Marked)
				{
					// An edge reached through two pointers with such a status is added once per
					// pointer.
					allEdgesInFace1.Add(edge);
				}
			}
			return hasIntersect;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool DetectEdgeIntersections(sd3dFace Face1, sd3dFace Face2, List<sd3dEdgePointer> tempIntersectEdgeList, int countIEdges, sdMatrixRat iMat, List<sd3dEdge> allEdgesInFace1)
		{
			// Forwards unchanged to ClassifyFaceEdges and returns its result.
			return ClassifyFaceEdges(Face1, Face2, tempIntersectEdgeList, countIEdges, iMat, allEdgesInFace1);
		}

		/// <summary>
		/// Appends ContourNodes to IntersectionPairs for Face1 vertices on Face2's plane and for
		/// Face1 edges lying in it. Edges crossing the plane strictly are only logged in
		/// FaceIntersectErrors, and edges wholly on one side are skipped. When faceHasIntersect is
		/// not null, the scan stops after adding Face1 to it at the first on-plane vertex with one
		/// non-collinear neighbour, or at the first in-plane edge. An exception on one edge is
		/// swallowed; nodes already added for that edge stay, and the scan goes on.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CollectEndPointIntersections(sd3dFace Face1, sd3dFace Face2, List<IntersectionEvents.ContourNode> IntersectionPairs, ref int PairIndex, List<sd3dVertex> MarkVertError, List<PlaneSplitting.EdgeFaceCrossing> FaceIntersectErrors, List<Candidate> LogIntersectionPair, bool logWhenEndPointOnMethod, VertexLabeling.VertexLabelMap TriangleErrors, List<sd3dFace> faceHasIntersect)
		{
			int F1_edgeNum = Face1.EdgePointers2.Count;
			List<sd3dEdgePointer> F1_edges = Face1.FilterUniqueEdges(Face1.EdgePointers2);
			F1_edgeNum = F1_edges.Count;
			Point3DRat L1Vertex1 = new Point3DRat(0, 0, 0);
			Point3DRat L1Vertex2 = new Point3DRat(0, 0, 0);
			sdPlane f2Plane = new sdPlane();
			f2Plane.NormalX = Face2.Plane2.CoeffA.ToDouble();
			f2Plane.NormalY = Face2.Plane2.CoeffB.ToDouble();
			f2Plane.NormalZ = Face2.Plane2.CoeffC.ToDouble();
			f2Plane.Distance = Face2.Plane2.ConstantTerm.ToDouble();
			int s, e;
			bool isCycled = false;
			bool normalize1 = false, normalize2 = false;
			List<sd3dVertex> crossVertices;
			sd3dVertex crossVertex;
			Point3DRat vector1;
			Point3DRat vector2;
			Point3DRat[] p2L;
			Candidate isp;
			Point3DRat v2L;
			Point3DRat dircF1L;
			Point3DRat dircF1C;
			int rCse;
			Point3DRat ov2L;
			int LCse;
			int i1;
			int j1;
			Point3DRat vLF2;
			int distCrossVertex;

			for (int i = 0; i < F1_edgeNum; i++)
			{
				try
				{
					sd3dEdgePointer Edges1Ptr = F1_edges[i];
					sd3dEdge edge = F1_edges[i].GetEdge();
					sd3dVertex Vertex1 = null, Vertex2 = null;
					if (F1_edges[i].Direction)
					{
						Vertex1 = edge.Vertices[0];
						Vertex2 = edge.Vertices[1];
					}
					else
					{
						Vertex1 = edge.Vertices[1];
						Vertex2 = edge.Vertices[0];
					}
					L1Vertex1 = Vertex1.rationalPoint;
					L1Vertex2 = Vertex2.rationalPoint;
					isCycled = false;
					// Without logging, each vertex's side is computed once and cached in
					// Face2.VertexIndexMap, so later edges sharing the vertex reuse it. With
					// logging it is always recomputed and stored in TriangleErrors instead.
					if (!logWhenEndPointOnMethod)
					{
						if (Face2.VertexIndexMap.ContainsKey(Vertex1))
						{
							s = Face2.VertexIndexMap[Vertex1];
						}
						else
						{
							// The double-precision copy of the plane is tried first; when it sets
							// normalize1, the side is recomputed from the rational Plane2.
							s = f2Plane.PointDistanceFromNonnormalizePlaneInt(L1Vertex1.To3D, out normalize1);
							if (normalize1)
							{
								s = Face2.Plane2.PointDistanceFromNonnormalizePlaneInt(L1Vertex1);
							}
							Face2.VertexIndexMap.Add(Vertex1, s);
						}
					}
					else
					{
						s = f2Plane.PointDistanceFromNonnormalizePlaneInt(L1Vertex1.To3D, out normalize1);
						if (normalize1)
						{
							s = Face2.Plane2.PointDistanceFromNonnormalizePlaneInt(L1Vertex1);
						}
						TriangleErrors.AddLabel(Vertex1, s);
					}

					if (!logWhenEndPointOnMethod)
					{
						if (Face2.VertexIndexMap.ContainsKey(Vertex2))
						{
							e = Face2.VertexIndexMap[Vertex2];
						}
						else
						{
							e = f2Plane.PointDistanceFromNonnormalizePlaneInt(L1Vertex2.To3D, out normalize2);
							if (normalize2)
							{
								e = Face2.Plane2.PointDistanceFromNonnormalizePlaneInt(L1Vertex2);
							}
							Face2.VertexIndexMap.Add(Vertex2, e);
						}
					}
					else
					{
						e = f2Plane.PointDistanceFromNonnormalizePlaneInt(L1Vertex2.To3D, out normalize2);
						if (normalize2)
						{
							e = Face2.Plane2.PointDistanceFromNonnormalizePlaneInt(L1Vertex2);
						}
						TriangleErrors.AddLabel(Vertex2, e);
					}

					// A side value of 0 means the vertex lies on the plane, so both ends being 0
					// means the whole edge lies in Face2's plane.
					if (s == 0 && e == 0)
					{
						isCycled = true;
					}
					else
					{
						// Ends with the same nonzero sign put the edge wholly on one side, so it
						// adds nothing. Example: s = 1, e = 1 gives 1 > 0, and the edge is
						// skipped.
						if ((s * e > 0) && s != 0)
							continue;
						// isCycled is false in this branch, so any edge that ends on the plane
						// without starting on it is skipped here.
						if ((e == 0) && (!isCycled))
						{
							continue;
						}
						// Reaching here with s nonzero means s and e have opposite signs. The
						// strict crossing is only logged; no node is added for it in this method.
						if (s != 0)
						{
							FaceIntersectErrors.Add(new PlaneSplitting.EdgeFaceCrossing(Face1, Face2, F1_edges[i], L1Vertex1, L1Vertex2));
						}
					}
					// Vertex1 lies on the plane and Vertex2 does not. The other edges of Face1 at
					// Vertex1 then decide, by angle tests, whether Vertex1 gets a node.
					if ((s == 0) && (!isCycled))
					{
						sd3dEdgePointer EdgePtr = null;
						// FindNeighborVertices also fills EdgePtr through ref; an empty result
						// adds nothing for this edge.
						crossVertices = Face1.FindNeighborVertices(Vertex1, edge, ref EdgePtr);

						if (crossVertices.Count == 1)
						{
							crossVertex = crossVertices[0];
							distCrossVertex = Face2.Plane2.PointDistanceFromNonnormalizePlaneInt(crossVertex.rationalPoint);
							if (distCrossVertex == 0) continue; // fused
							// Vertex1 is logged in MarkVertError at most once, whatever the later
							// tests decide.
							if (!MarkVertError.Contains(Vertex1))
								MarkVertError.Add(Vertex1);
							vector1 = crossVertex.rationalPoint.Vector(L1Vertex1);
							vector2 = Vertex2.rationalPoint.Vector(L1Vertex1);
							// When EqualVec finds the neighbour vector equal to the reversed
							// vector to Vertex2, the three points lie on one line through Vertex1.
							// Vertex1 then gets a Kind 0 node without an angle test.
							if (vector1.EqualVec(vector2.InverseVec()))
							{
								Vertex1.Intersect = true;
								IntersectionPairs.Add(new IntersectionEvents.ContourNode(Face1, Face2, F1_edges[i], Vertex1, 0, true, 0, Vertex1));
							}
							else
							{
								// break leaves the whole edge loop, not just this edge.
								if (faceHasIntersect != null)
								{
									faceHasIntersect.Add(Face1);
									break;
								}
								// ComputeRationalLine and BuildInverseMatrix must run before
								// cuttingLine.Start/End and Face1.InverseMatrix are read below.
								ComputeRationalLine();
								Face1.BuildCoordinateSystem();
								// The points are, in order: the neighbour, Vertex1, Vertex2, and
								// the cutting line's start and end. The Candidate is logged before
								// InverseMatrix moves them into Face1's local frame.
								p2L = new Point3DRat[5];
								p2L[0] = crossVertex.rationalPoint;
								p2L[1] = L1Vertex1;
								p2L[2] = Vertex2.rationalPoint;
								p2L[3] = cuttingLine.Start;
								p2L[4] = cuttingLine.End;
								//record log
								isp = new Candidate(crossVertices, p2L, this, Face1, Face2, L1Vertex1, Vertex1, Edges1Ptr);
								//下面存储当前的错误顶点是为了在出错的时候定位出错数据;
								LogIntersectionPair.Add(isp);
								Face1.InverseMatrix.TransFormPts(p2L);
								v2L = p2L[0].Vector(p2L[1]);
								dircF1L = p2L[2].Vector(p2L[1]);
								dircF1C = p2L[4].Vector(p2L[3]);
								// SplitEnclosingArea is asked twice, for the cutting line
								// direction and for its reverse, each against the two edges at
								// Vertex1. A 1 from either adds a node, so Vertex1 can get two
								// nodes; 2 from both adds none.
								rCse = SplitEnclosingArea(v2L, dircF1L, dircF1C);
								ov2L = dircF1C.InverseVec();
								LCse = SplitEnclosingArea(v2L, dircF1L, ov2L);
								if ((rCse == 2) && (LCse == 2)) continue;

								if (rCse == 1)
								{
									Vertex1.Intersect = true;

									IntersectionPairs.Add(new IntersectionEvents.ContourNode(Face1, Face2, Edges1Ptr, Vertex1, 0, true, 0, Vertex1));
								}
								if (LCse == 1)
								{
									Vertex1.Intersect = true;
									IntersectionPairs.Add(new IntersectionEvents.ContourNode(Face1, Face2, Edges1Ptr, Vertex1, 0, true, 0, Vertex1));
								}
							}
						}
						else if (crossVertices.Count > 0)
						{
							// With two or more neighbours, any neighbour on the plane ends the
							// work for this edge.
							bool a = false;
							for (int j = 0; j < crossVertices.Count; j++)
							{
								int dd = Face2.Plane2.PointDistanceFromNonnormalizePlaneInt(crossVertices[j].rationalPoint);
								if (dd == 0)
								{
									a = true; break;
								}
							}
							if (a) continue;

							// Vertex2 is appended to the returned list so that the angular fan
							// around Vertex1 includes this edge.
							crossVertices.Add(Vertex2);
							Point3DRatList crossVertices2 = new Point3DRatList();
							for (int ak = 0; ak < crossVertices.Count; ak++)
							{
								crossVertices2.Add(crossVertices[ak].rationalPoint);
							}
							ComputeRationalLine();
							Face1.BuildCoordinateSystem();
							p2L = new Point3DRat[5];
							p2L[0] = L1Vertex1;
							p2L[1] = L1Vertex2;
							p2L[2] = cuttingLine.Start;
							p2L[3] = cuttingLine.End;
							Face1.InverseMatrix.TransFormPts(p2L);
							Face1.InverseMatrix.TransFormPts(crossVertices2);
							// vLF2 runs along the cutting line in local coordinates.
							// FindEnclosingSide on it and on its reverse plays the role of the two
							// SplitEnclosingArea calls above, and this branch does not check
							// faceHasIntersect.
							vLF2 = p2L[3].Vector(p2L[2]);
							List<AngleSortedPoint> l3WithV2 = BuildAngularSegments(crossVertices2, L1Vertex1, crossVertices, Face1.InverseMatrix, Face1);
							int lSeg1 = FindEnclosingSide(l3WithV2, vLF2);
							Point3DRat ovLF2 = vLF2.InverseVec();
							int rSeg1 = FindEnclosingSide(l3WithV2, ovLF2);
							if ((lSeg1 == 2) && (rSeg1 == 2)) continue;
							if (rSeg1 == 1)
							{
								IntersectionPairs.Add(new IntersectionEvents.ContourNode(Face1, Face2, Edges1Ptr, Vertex1, 0, true, 0, Vertex1));
								Vertex1.Intersect = true;
							}

							if (lSeg1 == 1)
							{
								IntersectionPairs.Add(new IntersectionEvents.ContourNode(Face1, Face2, Edges1Ptr, Vertex1, 0, true, 0, Vertex1));
								Vertex1.Intersect = true;
							}
						}
					}
					else
					{
						// For an edge in the plane, each end may get a Kind 0 node after its angle
						// test, and the edge itself always gets two Kind 1 nodes.
						if (isCycled)
						{
							if (faceHasIntersect != null)
							{
								faceHasIntersect.Add(Face1);
								break;
							}
							ComputeRationalLine();
							Face1.BuildCoordinateSystem();

							Point3DRat[] p2LL;

							// This first p2LL holds only the cutting line ends, moved to local
							// coordinates to get vv2L; the array is then replaced.
							p2LL = new Point3DRat[2];
							p2LL[0] = cuttingLine.Start;
							p2LL[1] = cuttingLine.End;
							Face1.InverseMatrix.TransFormPts(p2LL);
							Point3DRat vv2L = p2LL[1].Vector(p2LL[0]);
							sd3dEdgePointer vertex1_crossPtrCorss = null;
							sd3dEdgePointer vertex2_crossPtrCorss = null;
							sd3dVertex vertex1Cross = Face1.FindNeighborVertex(Vertex1, edge,ref vertex1_crossPtrCorss);
							sd3dVertex vertex2Cross = Face1.FindNeighborVertex(Vertex2, edge,ref vertex2_crossPtrCorss);
							// A missing neighbour leaves (0,0,0) in its slot, and that slot is
							// read only when the neighbour exists.
							p2LL = new Point3DRat[4];
							if (vertex1Cross != null)
							{
								p2LL[0] = vertex1Cross.rationalPoint;
							}
							else
							{
								p2LL[0] = new Point3DRat(0, 0, 0);
							}
							if (vertex2Cross != null)
							{
								p2LL[1] = vertex2Cross.rationalPoint;
							}
							else
							{
								p2LL[1] = new Point3DRat(0, 0, 0);
							}
							p2LL[2] = L1Vertex1;
							p2LL[3] = L1Vertex2;
							Face1.InverseMatrix.TransFormPts(p2LL);

							// i1 and j1 start at 1. So when Vertex1 has at most two neighbours and
							// FindNeighborVertex found none, the end node is added without an
							// angle test.
							i1 = 1; j1 = 1;
							crossVertices = Face1.FindNeighborVertices(Vertex1, edge,ref vertex1_crossPtrCorss);

							// More than two neighbours use the sorted angular fan around Vertex1
							// with Vertex2 appended last. Otherwise the single neighbour and
							// Vertex2 bound the angle that is tested.
							if (crossVertices.Count > 2)
							{
								crossVertices.Add(Vertex2);
								Point3DRatList crossVertices2 = new Point3DRatList();
								for (int j = 0; j < crossVertices.Count; j++)
								{
									crossVertices2.Add(crossVertices[j].rationalPoint);
								}
								Face1.InverseMatrix.TransFormPts(crossVertices2);
								List<AngleSortedPoint> l3WithV2 = BuildAngularSegments(crossVertices2, L1Vertex1, crossVertices, Face1.InverseMatrix, Face1);
								i1 = FindEnclosingSide(l3WithV2, vv2L);
								dircF1L = vv2L.InverseVec();
								j1 = FindEnclosingSide(l3WithV2, dircF1L);
							}
							else if (vertex1Cross != null)
							{
								vector1 = p2LL[0].Vector(p2LL[2]);
								vector2 = p2LL[3].Vector(p2LL[2]);
								i1 = SplitEnclosingArea(vector1, vector2, vv2L);
								dircF1L = vv2L.InverseVec();
								j1 = SplitEnclosingArea(vector1, vector2, dircF1L);
							}
							// The pointer holds whatever the last ref lookup wrote; when that is
							// null, the end node uses this edge's own pointer.
							if (vertex1_crossPtrCorss == null)
							{
								vertex1_crossPtrCorss = Edges1Ptr;
							}
							if ((i1 == 1) || (j1 == 1))
							{
								IntersectionPairs.Add(new IntersectionEvents.ContourNode(Face1, Face2, vertex1_crossPtrCorss, Vertex1, 0, true, 0, Vertex1));
							}


							// One Kind 1 node per end, each naming the opposite end as its last
							// argument.
							IntersectionPairs.Add(new IntersectionEvents.ContourNode(Face1, Face2, Edges1Ptr, Vertex1, 1, true, 1, Vertex2));
							IntersectionPairs.Add(new IntersectionEvents.ContourNode(Face1, Face2, Edges1Ptr, Vertex2, 1, true, 1, Vertex1));



							// The Vertex2 end repeats the test with the roles swapped: Vertex1
							// goes first in the fan, and the single-neighbour vectors start at
							// Vertex2.
							i1 = 1; j1 = 1;
							crossVertices = Face1.FindNeighborVertices(Vertex2, edge,ref vertex2_crossPtrCorss);

							if (crossVertices.Count > 2)
							{
								crossVertices.Insert(0, Vertex1);
								Point3DRatList crossVertices2 = new Point3DRatList();
								for (int j = 0; j < crossVertices.Count; j++)
								{
									crossVertices2.Add(crossVertices[j].rationalPoint);
								}
								Face1.InverseMatrix.TransFormPts(crossVertices2);
								List<AngleSortedPoint> l3WithV1 = BuildAngularSegments(crossVertices2, L1Vertex2, crossVertices, Face1.InverseMatrix, Face1);
								i1 = FindEnclosingSide(l3WithV1, vv2L);
								dircF1L = vv2L.InverseVec();
								j1 = FindEnclosingSide(l3WithV1, dircF1L);
							}
							else if (vertex2Cross != null)
							{
								vector1 = p2LL[2].Vector(p2LL[3]);
								vector2 = p2LL[1].Vector(p2LL[3]);
								i1 = SplitEnclosingArea(vector1, vector2, vv2L);
								dircF1L = vv2L.InverseVec();
								j1 = SplitEnclosingArea(vector1, vector2, dircF1L);
							}
							if (vertex2_crossPtrCorss == null)
							{
								vertex2_crossPtrCorss = Edges1Ptr;
							}
							if ((i1 == 1) || (j1 == 1))
							{
								IntersectionPairs.Add(new IntersectionEvents.ContourNode(Face1, Face2, vertex2_crossPtrCorss, Vertex2, 0, true, 0, Vertex2));
							}
						}
					}
				}
				catch (Exception)
				{
				}
			}
		}
		#endregion


	}
}
