/*
 * Works out where two planar faces, FaceA and FaceB, meet along their common line, and splits them
 * there. It can also draw both faces for inspection. ComputeIntersection gathers each face's
 * contour crossings against the other face and turns the outer crossings into events. It then
 * gives every node a parameter along a rational line, sorts the nodes, and pairs them into
 * intervals; each overlapping pair of intervals goes through TryResolveOverlap, then
 * ResolveIntersectionCase, then SplitFacesWithEdge. Shared state written along the way includes
 * HasOverlap, IsComputed, Phase, solid, NormalA/NormalB, EdgeIndexA/EdgeIndexB2 and
 * lastPointA/lastPointB. The static SplitEnclosingArea helpers classify a third 2D vector against
 * the span running from a first vector to a second, using one of four region indices.
 */
using norvoTia.sdGeometry;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using norvoTia.Main;

namespace norvoTia.Objects.Solid
{

	public partial class sdInterectPairRat
	{

		/// <summary>
		/// Returns false when the pair is disabled (unless AllowPassThrough), when either plane
		/// normal is zero, when either face yields fewer than two crossing nodes, or when
		/// AreDisjoint returns false. Returns true early when the faces touch from outside, which
		/// is checked only when d is false. IsComputed becomes true only when the full interval
		/// walk finishes.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool ComputeIntersection(sd3dSolid a, ObjectListRat b, sdDrawArea c, bool d)
		{
			// Cleared first so that every early return leaves both flags false, rather than
			// keeping values from an earlier call.
			HasOverlap = false;
			IsComputed = false;
			if (!IsEnabled)
			{
				if (AllowPassThrough)
				{
					return true;
				}
				return false;
			}
			// Phase is reset and IntersectVertices is emptied, so vertices from an earlier
			// computation never mix into this one.
			Phase = 0;
			IntersectVertices.Clear();
			solid = a;
			// NormalA comes from FaceB's plane and NormalB from FaceA's. A zero vector gives no
			// usable orientation, so the pair is rejected.
			NormalA = FaceB.Plane2.normal();
			NormalB = FaceA.Plane2.normal();
			if (NormalA.IsOrigin() || NormalB.IsOrigin())
			{
				return false;
			}
			int e;
			bool f = false;
			// The outside-touch shortcut applies only when d is false. When d is true, the outer
			// events are built from EdgeList records instead (see the loop below).
			if (!d)
			{
				f = TouchesFromOutside(FaceA, FaceB);
				if (f)
				{
					return true;
				}
			}
			IsDegenerate = false;
			// Only the getters run here; the returned matrices are discarded.
			_ = FaceB.ForwardMatrix;
			_ = FaceA.ForwardMatrix;
			// These counts are passed by ref, so the collector may change them. Note that each
			// call receives the count of the face passed first to it.
			int facetPointCount = FaceB.VertexList.Count;
			int objPointCount = FaceA.VertexList.Count;
			List<IntersectionEvents.ContourNode> facetIntersections = new List<IntersectionEvents.ContourNode>();
			List<IntersectionEvents.ContourNode> objIntersections = new List<IntersectionEvents.ContourNode>();
			List<sd3dVertex> facetInterIntersections = new List<sd3dVertex>();
			List<sd3dVertex> objInterIntersections = new List<sd3dVertex>();
			IntersectionEvents.ContourNode intersectA = new IntersectionEvents.ContourNode();
			IntersectionEvents.ContourNode intersectC = new IntersectionEvents.ContourNode();
			IntersectionEvents.ContourNode intersectB = new IntersectionEvents.ContourNode();
			IntersectionEvents.ContourNode intersectD = new IntersectionEvents.ContourNode();
			bool addA;
			bool addC;
			List<PlaneSplitting.EdgeFaceCrossing> facetOuterIntersection = new List<PlaneSplitting.EdgeFaceCrossing>();
			List<PlaneSplitting.EdgeFaceCrossing> objOuterIntersection = new List<PlaneSplitting.EdgeFaceCrossing>();
			List<Candidate> facettouching = new List<Candidate>();
			List<Candidate> objtouching = new List<Candidate>();
			// A face needs at least two nodes, inner plus outer, to bound an interval on the line.
			// For example, one inner node and no outer node gives 1 < 2, so the method returns
			// false before the second collection runs.
			CollectEndPointIntersections(FaceA, FaceB, facetIntersections, ref objPointCount, facetInterIntersections, facetOuterIntersection, facettouching, false, null, null);
			if (facetIntersections.Count + facetOuterIntersection.Count < 2)
			{
				return false;
			}
			CollectEndPointIntersections(FaceB, FaceA, objIntersections, ref facetPointCount, objInterIntersections, objOuterIntersection, objtouching, false, null, null);
			if (objIntersections.Count + objOuterIntersection.Count < 2)
			{
				return false;
			}
			bool dirOufObjToCurFacet = false;
			// The walk continues only when AreDisjoint returns true for the four lists.
			dirOufObjToCurFacet = AreDisjoint(facetIntersections, objIntersections, facetOuterIntersection, objOuterIntersection);
			if (!dirOufObjToCurFacet)
			{
				return false;
			}
			// Outer crossings from both faces get their events created before their Event values
			// are appended below, because those appends read the Event field.
			List<PlaneSplitting.EdgeFaceCrossing> outers = new List<PlaneSplitting.EdgeFaceCrossing>();
			outers.AddRange(facetOuterIntersection);
			outers.AddRange(objOuterIntersection);
			for (int i4 = 0; i4 < outers.Count; i4++)
			{
				if (d)
				{
					outers[i4].CreateEventFromRecords(EdgeList);
				}
				else
				{
					outers[i4].CreateIntersectionEvent();
				}
			}
			e = 0;
			while (e < facetOuterIntersection.Count)
			{
				facetIntersections.Add(facetOuterIntersection[e].Event);
				e++;
			}
			e = 0;
			while (e < objOuterIntersection.Count)
			{
				objIntersections.Add(objOuterIntersection[e].Event);
				e++;
			}
			// The line and the node parameters are computed only after every node, outer events
			// included, is in its list. Sorting must follow, because the walk compares Parameter
			// values and relies on node order.
			ComputeRationalLine();
			ComputeParameters(facetIntersections, objIntersections, d);
			SortNodesByPositionAndOffset(facetIntersections);
			SortNodesByPositionAndOffset(objIntersections);
			int count = facetIntersections.Count;
			int objcount = objIntersections.Count;
			// Sorted nodes pair up as intervals 0–1, 2–3 and so on, and every facet interval is
			// compared with every object interval. With count = 4 and objcount = 4, EdgeIndexA
			// takes 0 and 2 and EdgeIndexB2 takes 0 and 2, giving four comparisons. An odd
			// trailing node is skipped by the break.
			if (count >= 2 && objcount >= 2)
			{
				EdgeIndexA = 0;
				while (EdgeIndexA < count)
				{
					if (EdgeIndexA + 1 >= count)
					{
						break;
					}
					EdgeIndexB2 = 0;
					while (EdgeIndexB2 < objcount)
					{
						if (EdgeIndexB2 + 1 >= objcount)
						{
							break;
						}
						// Kind = -1 marks the start and end holders as unfilled for this pair.
						// addA and addC record whether the start or end points of the two
						// intervals coincide.
						intersectA.Kind = -1;
						intersectC.Kind = -1;
						addA = false;
						addC = false;
						// Coinciding starts: a Kind 1 node becomes intersectA. When both are Kind
						// 0, the node with State 1 is preferred and its State is raised to 2, and
						// the two share one vertex, taken from intersectB when its VertexFlag is
						// set. When both are Kind 1, the facet node leads.
						if (facetIntersections[EdgeIndexA].Vertex.rationalPoint.Equal(objIntersections[EdgeIndexB2].Vertex.rationalPoint))
						{
							if (facetIntersections[EdgeIndexA].Kind == 1 && objIntersections[EdgeIndexB2].Kind == 0)
							{
								intersectA.CopyFrom(facetIntersections[EdgeIndexA]);
								intersectA.Links = facetIntersections;
								intersectA.LinkCount = count;
								intersectB.CopyFrom(objIntersections[EdgeIndexB2]);
								intersectB.Links = objIntersections;
								intersectB.LinkCount = objcount;
								intersectB.Vertex = intersectA.Vertex;
							}else if (facetIntersections[EdgeIndexA].Kind == 0 && objIntersections[EdgeIndexB2].Kind == 1)
							{
								intersectB.CopyFrom(facetIntersections[EdgeIndexA]);
								intersectB.Links = facetIntersections;
								intersectB.LinkCount = count;
								intersectA.CopyFrom(objIntersections[EdgeIndexB2]);
								intersectA.Links = objIntersections;
								intersectA.LinkCount = objcount;
								intersectB.Vertex = intersectA.Vertex;
							}else if (facetIntersections[EdgeIndexA].Kind == 0 && objIntersections[EdgeIndexB2].Kind == 0)
							{
								if (facetIntersections[EdgeIndexA].State == 1)
								{
									intersectA.CopyFrom(facetIntersections[EdgeIndexA]);
									intersectA.Links = facetIntersections;
									intersectA.LinkCount = count;
									intersectB.CopyFrom(objIntersections[EdgeIndexB2]);
									intersectB.Links = objIntersections;
									intersectB.LinkCount = objcount;
								}
								else if (objIntersections[EdgeIndexB2].State == 1)
								{
									intersectB.CopyFrom(facetIntersections[EdgeIndexA]);
									intersectB.Links = facetIntersections;
									intersectB.LinkCount = count;
									intersectA.CopyFrom(objIntersections[EdgeIndexB2]);
									intersectA.Links = objIntersections;
									intersectA.LinkCount = objcount;
								}else
								{
									intersectA.CopyFrom(facetIntersections[EdgeIndexA]);
									intersectA.Links = facetIntersections;
									intersectA.LinkCount = count;
									intersectB.CopyFrom(objIntersections[EdgeIndexB2]);
									intersectB.Links = objIntersections;
									intersectB.LinkCount = objcount;
								}
								if (intersectA.State == 1)
								{
									intersectA.State = 2;
								}
								if (intersectB.VertexFlag)
								{
									intersectA.Vertex = intersectB.Vertex;
								}else
								{
									intersectB.Vertex = intersectA.Vertex;
								}
							}else if(facetIntersections[EdgeIndexA].Kind == 1 && objIntersections[EdgeIndexB2].Kind == 1)
							{
								intersectA.CopyFrom(facetIntersections[EdgeIndexA]);
								intersectA.Links = facetIntersections;
								intersectA.LinkCount = count;
								intersectB.CopyFrom(objIntersections[EdgeIndexB2]);
								intersectB.Links = objIntersections;
								intersectB.LinkCount = objcount;
							}
							addA = true;
						}else if (facetIntersections[EdgeIndexA].Parameter > objIntersections[EdgeIndexB2].Parameter)
						{
							intersectA.CopyFrom(facetIntersections[EdgeIndexA]);
							intersectA.Links = facetIntersections;
							intersectA.LinkCount = count;
							intersectB.CopyFrom(objIntersections[EdgeIndexB2]);
							intersectB.Links = objIntersections;
							intersectB.LinkCount = objcount;
						}else if (facetIntersections[EdgeIndexA].Parameter < objIntersections[EdgeIndexB2].Parameter)
						{
							intersectA.CopyFrom(objIntersections[EdgeIndexB2]);
							intersectA.Links = objIntersections;
							intersectA.LinkCount = objcount;
							intersectB.CopyFrom(facetIntersections[EdgeIndexA]);
							intersectB.Links = facetIntersections;
							intersectB.LinkCount = count;
						}
						// Ends mirror the starts, but intersectC takes the smaller parameter, the
						// earlier end. For facet [1,5] and object [3,7], intersectA is the object
						// node at 3 and intersectC is the facet node at 5, giving the overlap
						// [3,5].
						if (facetIntersections[EdgeIndexA + 1].Vertex.rationalPoint.Equal(objIntersections[EdgeIndexB2 + 1].Vertex.rationalPoint))
						{
							if (facetIntersections[EdgeIndexA + 1].Kind == 1 && objIntersections[EdgeIndexB2 + 1].Kind == 0)
							{
								intersectC.CopyFrom(facetIntersections[EdgeIndexA + 1]);
								intersectC.Links = facetIntersections;
								intersectC.LinkCount = count;
								intersectD.CopyFrom(objIntersections[EdgeIndexB2 + 1]);
								intersectD.Links = objIntersections;
								intersectD.LinkCount = objcount;
								intersectD.Vertex = intersectC.Vertex;
							}
							else if (facetIntersections[EdgeIndexA + 1].Kind == 0 && objIntersections[EdgeIndexB2 + 1].Kind == 1)
							{
								intersectD.CopyFrom(facetIntersections[EdgeIndexA + 1]);
								intersectD.Links = facetIntersections;
								intersectD.LinkCount = count;
								intersectC.CopyFrom(objIntersections[EdgeIndexB2 + 1]);
								intersectC.Links = objIntersections;
								intersectC.LinkCount = objcount;
								intersectD.Vertex = intersectC.Vertex;
							}
							else if (facetIntersections[EdgeIndexA + 1].Kind == 0 && objIntersections[EdgeIndexB2 + 1].Kind == 0)
							{
								if (facetIntersections[EdgeIndexA + 1].State == 1)
								{
									intersectC.CopyFrom(facetIntersections[EdgeIndexA + 1]);
									intersectC.Links = facetIntersections;
									intersectC.LinkCount = count;
									intersectD.CopyFrom(objIntersections[EdgeIndexB2 + 1]);
									intersectD.Links = objIntersections;
									intersectD.LinkCount = objcount;
								}
								else if (objIntersections[EdgeIndexB2 + 1].State == 1)
								{
									intersectD.CopyFrom(facetIntersections[EdgeIndexA + 1]);
									intersectD.Links = facetIntersections;
									intersectD.LinkCount = count;
									intersectC.CopyFrom(objIntersections[EdgeIndexB2 + 1]);
									intersectC.Links = objIntersections;
									intersectC.LinkCount = objcount;
								}
								else
								{
									intersectC.CopyFrom(facetIntersections[EdgeIndexA + 1]);
									intersectC.Links = facetIntersections;
									intersectC.LinkCount = count;
									intersectD.CopyFrom(objIntersections[EdgeIndexB2 + 1]);
									intersectD.Links = objIntersections;
									intersectD.LinkCount = objcount;
								}
								if (intersectC.State == 1)
								{
									intersectC.State = 2;
								}
								if (intersectD.VertexFlag)
								{
									intersectC.Vertex = intersectD.Vertex;
								}
								else
								{
									intersectD.Vertex = intersectC.Vertex;
								}
							}
							else if (facetIntersections[EdgeIndexA + 1].Kind == 1 && objIntersections[EdgeIndexB2 + 1].Kind == 1)
							{
								intersectC.CopyFrom(facetIntersections[EdgeIndexA + 1]);
								intersectC.Links = facetIntersections;
								intersectC.LinkCount = count;
								intersectD.CopyFrom(objIntersections[EdgeIndexB2 + 1]);
								intersectD.Links = objIntersections;
								intersectD.LinkCount = objcount;
							}
							addC = true;
						}
						else if (facetIntersections[EdgeIndexA + 1].Parameter < objIntersections[EdgeIndexB2 + 1].Parameter)
						{
							intersectC.CopyFrom(facetIntersections[EdgeIndexA + 1]);
							intersectC.Links = facetIntersections;
							intersectC.LinkCount = count;
							intersectD.CopyFrom(objIntersections[EdgeIndexB2 + 1]);
							intersectD.Links = objIntersections;
							intersectD.LinkCount = objcount;
						}
						else if (facetIntersections[EdgeIndexA + 1].Parameter > objIntersections[EdgeIndexB2 + 1].Parameter)
						{
							intersectC.CopyFrom(objIntersections[EdgeIndexB2 + 1]);
							intersectC.Links = objIntersections;
							intersectC.LinkCount = objcount;
							intersectD.CopyFrom(facetIntersections[EdgeIndexA + 1]);
							intersectD.Links = facetIntersections;
							intersectD.LinkCount = count;
						}
						// The chosen overlap endpoints are stored in shared state before any
						// resolution runs.
						lastPointA = intersectA.Vertex.rationalPoint;
						lastPointB = intersectC.Vertex.rationalPoint;
						// The strict comparison skips zero-length overlaps. For facet [1,3] and
						// object [3,6], both intersectA and intersectC land at 3, so nothing is
						// split.
						if (intersectA.Parameter < intersectC.Parameter)
						{
							HasOverlap = true;
							sdMatrixRat identity = new sdMatrixRat();
							identity.SetIdentity();
							// The overlap resolver is tried first with an identity matrix. Only a
							// result of 0 or less falls back to ResolveIntersectionCase, and
							// SplitFacesWithEdge runs unless that fallback returns 1 or -100.
							if (TryResolveOverlap(intersectA, intersectC, solid, intersectB, intersectD, facetIntersections[EdgeIndexA], objIntersections[EdgeIndexB2], addA, addC, identity) <= 0)
							{
								int splitresult = ResolveIntersectionCase(intersectA, intersectC, solid, intersectB, intersectD, facetIntersections[EdgeIndexA], objIntersections[EdgeIndexB2], addA, addC);
								if (splitresult != 1 && splitresult != -100)
								{
									SplitFacesWithEdge(intersectA, intersectC, solid, intersectB, intersectD);
								}
							}
						}
						// Advances by two to the next interval, because nodes are consumed as
						// start/end pairs.
						EdgeIndexB2 += 2;
					}
					EdgeIndexA += 2;
				}
			}
			// Set only here, after the whole walk completes.
			IsComputed = true;
			return true;
		}

		/// <summary>
		/// Merges BoundsA into FaceA's vertex index map and BoundsB into FaceB's.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void CopyDistToVert()
		{
			BoundsA.MergeInto(FaceA.VertexIndexMap);
			BoundsB.MergeInto(FaceB.VertexIndexMap);
		}

		/// <summary>
		/// When the two planes yield an intersection line, draws FaceA in red and FaceB in green,
		/// each in its own plane frame, together with the line. Otherwise both faces are drawn in
		/// FaceB's frame. The lists hold the faces' own vertex objects, so each inverse transform
		/// is followed by the forward one to put them back.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void DrawIntersection(sdDrawArea a)
		{
			int index;
			Line3DRat planeLine = new Line3DRat(default(Point3DRat), default(Point3DRat));
			if (FaceB.Plane2.intersectEx(FaceA.Plane2, planeLine, FaceB.Plane2.GetEnclosePoints()[0], FaceA.Plane2.GetEnclosePoints()[0]))
			{
				Point3DRat P = default(Point3DRat);
				Point3DRat P2 = default(Point3DRat);
				Point3DRat P3 = default(Point3DRat);
				P = planeLine.Start;
				// P2 and P3 are the line's start and end with every coordinate negated.
				P2.x = -P.x;
				P2.y = -P.y;
				P2.z = -P.z;
				P = planeLine.End;
				P3.x = -P.x;
				P3.y = -P.y;
				P3.z = -P.z;
				sdMath.Vector(P3, P2);
				sdMatrixRat LineGoeMat = new sdMatrixRat();
				sdMatrixRat LineFacetMat = new sdMatrixRat();
				sdMatrixRat InverseLineMat = new sdMatrixRat();
				Point3DRat[] Projected = new Point3DRat[2];
				List<sd3dVertex> verlistObj1ProjectedFinal = new List<sd3dVertex>();
				List<sd3dVertex> verlistObj2ProjectedFinal = new List<sd3dVertex>();
				sdMath.BuildRationalAxisMatrix(FaceB.GetRationalNormal(), LineFacetMat);
				sdMath.BuildRationalAxisMatrix(FaceA.GetRationalNormal(), LineGoeMat);
				int TVerCnt = FaceB.VertexList.Count;
				int TVerSimCnt = FaceA.VertexList.Count;
				index = 0;
				while (index < TVerCnt)
				{
					verlistObj1ProjectedFinal.Add(FaceB.VertexList[index]);
					index++;
				}
				index = 0;
				while (index < TVerSimCnt)
				{
					verlistObj2ProjectedFinal.Add(FaceA.VertexList[index]);
					index++;
				}
				IntersectionEvents.ContourNode[] facetNodes = new IntersectionEvents.ContourNode[500];
				IntersectionEvents.ContourNode[] objNodes = new IntersectionEvents.ContourNode[500];
				index = 0;
				while (index < facetNodes.Length)
				{
					facetNodes[index] = new IntersectionEvents.ContourNode();
					index++;
				}
				index = 0;
				while (index < objNodes.Length)
				{
					objNodes[index] = new IntersectionEvents.ContourNode();
					index++;
				}
				InverseLineMat = LineGoeMat.Inverse();
				new IntersectionEvents.ContourNode();
				new IntersectionEvents.ContourNode();
				new IntersectionEvents.ContourNode();
				new IntersectionEvents.ContourNode();
				// Projected is reloaded from P2/P3 again before FaceB's pass, so each face's
				// inverse transform starts from the untransformed endpoints.
				Projected[0] = P2;
				Projected[1] = P3;
				// cuttingLine keeps the endpoints as they were before any frame transform.
				cuttingLine.SetLine(Projected[0], Projected[1]);
				InverseLineMat = LineGoeMat.Inverse();
				InverseLineMat.TransFormPts(Projected);
				// FaceA's vertices move into its plane frame for drawing and return through
				// LineGoeMat after the line is added.
				VertexTransforms.VertexTransformer.TransformParallel(verlistObj2ProjectedFinal, InverseLineMat);
				a.ActiveLineColor.FromSystemColor(System.Drawing.Color.Red);
				sdPolyline polyline = a.AddPolyline();
				polyline.Closed = true;
				index = 0;
				while (index < verlistObj2ProjectedFinal.Count)
				{
					polyline.AddVertex(verlistObj2ProjectedFinal[index].rationalPoint.To3D);
					index++;
				}
				a.AddLine(Projected[0].To3D, Projected[1].To3D);
				VertexTransforms.VertexTransformer.TransformParallel(verlistObj2ProjectedFinal, LineGoeMat);
				Projected[0] = P2;
				Projected[1] = P3;
				InverseLineMat = LineFacetMat.Inverse();
				InverseLineMat.TransFormPts(Projected);
				// Same round trip for FaceB, using its own axis matrix.
				VertexTransforms.VertexTransformer.TransformParallel(verlistObj1ProjectedFinal, InverseLineMat);
				a.ActiveLineColor.FromSystemColor(System.Drawing.Color.Green);
				polyline = a.AddPolyline();
				polyline.Closed = true;
				index = 0;
				while (index < verlistObj1ProjectedFinal.Count)
				{
					polyline.AddVertex(verlistObj1ProjectedFinal[index].rationalPoint.To3D);
					index++;
				}
				a.AddLine(Projected[0].To3D, Projected[1].To3D);
				VertexTransforms.VertexTransformer.TransformParallel(verlistObj1ProjectedFinal, LineFacetMat);
			}
			else
			{
				Phase = 0;
				List<sd3dVertex> facetVertexList = new List<sd3dVertex>();
				List<sd3dVertex> objFacetVertexList = new List<sd3dVertex>();
				List<sd3dVertex> EnclosureVertex = new List<sd3dVertex>();
				int facetPointCount = FaceB.VertexList.Count;
				int objPointCount = FaceA.VertexList.Count;
				List<sd3dEdgePointer> facetInterIntersections = new List<sd3dEdgePointer>();
				List<sd3dEdgePointer> objInterIntersections = new List<sd3dEdgePointer>();
				Dictionary<sd3dVertex, bool> verdict = new Dictionary<sd3dVertex, bool>();
				// The dictionary keeps each vertex only once in EnclosureVertex. A vertex shared
				// by both faces would otherwise be transformed twice and not return to its place.
				index = 0;
				while (index < facetPointCount)
				{
					sd3dVertex curVertex = FaceB.VertexList[index];
					facetVertexList.Add(curVertex);
					if (!verdict.ContainsKey(curVertex))
					{
						EnclosureVertex.Add(curVertex);
						verdict.Add(curVertex, true);
					}
					index++;
				}
				index = 0;
				while (index < FaceB.EdgePointers2.Count)
				{
					facetInterIntersections.Add(FaceB.EdgePointers2[index]);
					index++;
				}
				index = 0;
				while (index < objPointCount)
				{
					sd3dVertex icurVertex = FaceA.VertexList[index];
					objFacetVertexList.Add(icurVertex);
					if (!verdict.ContainsKey(icurVertex))
					{
						EnclosureVertex.Add(icurVertex);
						verdict.Add(icurVertex, true);
					}
					index++;
				}
				index = 0;
				while (index < FaceA.EdgePointers2.Count)
				{
					objInterIntersections.Add(FaceA.EdgePointers2[index]);
					index++;
				}
				sdMatrixRat LineFacetMat2 = new sdMatrixRat();
				sdMatrixRat LineGoeMat2 = new sdMatrixRat();
				sdMath.Vector(facetVertexList[1].rationalPoint, facetVertexList[0].rationalPoint);
				sdMath.BuildRationalAxisMatrix(FaceB.GetRationalNormal(), LineGoeMat2);
				// LineFacetMat2 is the inverse of FaceB's axis matrix; both faces are drawn in
				// FaceB's frame.
				LineFacetMat2 = LineGoeMat2.Inverse();
				// Only the combined vertex set is transformed, and it is transformed back with the
				// forward matrix after drawing.
				VertexTransforms.VertexTransformer.TransformParallel(EnclosureVertex, LineFacetMat2);
				a.ActiveLineColor.FromSystemColor(System.Drawing.Color.Red);
				sdPolyline polyline2 = a.AddPolyline();
				polyline2.Closed = true;
				index = 0;
				while (index < objFacetVertexList.Count)
				{
					polyline2.AddVertex(objFacetVertexList[index].rationalPoint.To3D);
					index++;
				}
				a.ActiveLineColor.FromSystemColor(System.Drawing.Color.Green);
				polyline2 = a.AddPolyline();
				polyline2.Closed = true;
				index = 0;
				while (index < facetVertexList.Count)
				{
					polyline2.AddVertex(facetVertexList[index].rationalPoint.To3D);
					index++;
				}
				VertexTransforms.VertexTransformer.TransformParallel(EnclosureVertex, LineGoeMat2);
			}
		}

		/// <summary>
		/// Drops to 2D rational points and defers entirely to SplitEnclosingAreaEx.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static int SplitEnclosingArea(Point3DRat vek1, Point3DRat vek2, Point3DRat vek3)
		{
			return SplitEnclosingAreaEx(vek1.To2DRat, vek2.To2DRat, vek3.To2DRat);
		}

		/// <summary>
		/// Returns 2 when vek3 equals either bound. Otherwise it marks the regions swept from
		/// vek1's region to vek2's region as opened and returns 1 or 0 by where vek3 falls. Side
		/// tests use double-precision lines through the origin, and any on-line result hands the
		/// case to the rational SplitEnclosingAreaEx.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static int SplitEnclosingAreaFastEx(Point2DRat vek1, Point2DRat vek2, Point2DRat vek3)
		{
			if (vek1.EqualVec(vek3) || vek2.EqualVec(vek3))
			{
				return 2;
			}
			Point2D a = vek1.To2D;
			Point2D b = vek2.To2D;
			Line2D la = new Line2D(new Point2D(0.0, 0.0), a);
			Line2D lb = new Line2D(new Point2D(0.0, 0.0), b);
			int ra = Region(vek1);
			int rb = Region(vek2);
			int rc = Region(vek3);
			List<int> openedRegions = new List<int>();
			List<int> closedRegion = new List<int>();
			bool isOnLine = false;
			// Tests which side of the line through vek2 vek1 lies on; a collinear case cannot be
			// classified by regions alone.
			int posoflinevek2 = lb.PositionOnLine(a, out isOnLine);
			if (isOnLine)
			{
				return SplitEnclosingAreaEx(vek1, vek2, vek3);
			}
			// Same region with vek1 on the -1 side means the span wraps all the way round, so all
			// four regions open. Otherwise regions are walked forward modulo 4 from ra to rb. For
			// example, ra = 3 and rb = 1 step through 3, 0, 1, leaving only region 2 closed.
			if (ra == rb && posoflinevek2 == -1)
			{
				for (int i = 0; i < 4; i++)
				{
					openedRegions.Add(i);
				}
			}
			else
			{
				int cur = ra - 1;
				for (int j = 0; j < 4; j++)
				{
					cur = (cur + 1) % 4;
					openedRegions.Add(cur);
					if (cur == rb)
					{
						break;
					}
				}
			}
			for (int k = 0; k < 4; k++)
			{
				if (!openedRegions.Contains(k))
				{
					closedRegion.Add(k);
				}
			}
			// vek3 in a closed region lies outside the span.
			if (closedRegion.Contains(rc))
			{
				return 0;
			}
			// vek3 in an opened region that holds neither bound is inside the span without further
			// tests.
			if (openedRegions.Contains(rc) && rc != ra && rc != rb)
			{
				return 1;
			}
			// vek3 shares a region with both bounds, so its sides relative to la and lb decide.
			// With all regions open, only a3 = 1 with b3 = -1 gives 0. With one region open, only
			// a3 = -1 with b3 = 1 gives 1.
			if (ra == rb)
			{
				int a3 = la.PositionOnLine(vek3.To2D, out isOnLine);
				if (isOnLine)
				{
					return SplitEnclosingAreaEx(vek1, vek2, vek3);
				}
				int b3 = lb.PositionOnLine(vek3.To2D, out isOnLine);
				if (isOnLine)
				{
					return SplitEnclosingAreaEx(vek1, vek2, vek3);
				}
				if (posoflinevek2 == 1)
				{
					if (a3 == -1 && b3 == 1)
					{
						return 1;
					}
				}
				else
				{
					if (a3 == 1 && b3 == -1)
					{
						return 0;
					}
					return 1;
				}
			}
			else if (ra == rc)
			{
				posoflinevek2 = la.PositionOnLine(vek3.To2D, out isOnLine);
				if (isOnLine)
				{
					return SplitEnclosingAreaEx(vek1, vek2, vek3);
				}
				if (posoflinevek2 == -1)
				{
					return 1;
				}
			}
			else if (rb == rc)
			{
				posoflinevek2 = lb.PositionOnLine(vek3.To2D, out isOnLine);
				if (isOnLine)
				{
					return SplitEnclosingAreaEx(vek1, vek2, vek3);
				}
				if (posoflinevek2 == 1)
				{
					return 1;
				}
			}
			// Every case not accepted above counts as outside.
			return 0;
		}
	}
}
