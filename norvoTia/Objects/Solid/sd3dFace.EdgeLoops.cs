/*
 * Walks, rebuilds and edits the boundary loops of a face made of directed edge uses
 * (sd3dEdgePointer), and keeps the face's bounding box. The selector methods pick an unvisited use
 * that starts where the current one ends, preferring the smallest turn, and mark it IsVisited.
 * ResetEdgeMarks and ResetIntersectionState clear those marks, so a new walk needs them run first.
 * RebuildLoops and RepairFace regroup the uses into an outer loop and hole loops, while
 * GroupCollinearEdges and MergeCollinearSegments join uses lying on one line. The normal-based
 * selectors read each use's lf face, which AssignEdgeOwners sets, and the bounds tests read the
 * box ComputeBounds fills.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Mathematics.RationalNumbers;
using Support;
using norvoTia.sdGeometry;
using norvoTia.Objects.Solid;

namespace norvoTia.Objects.Solid
{
	public partial class sd3dFace
	{
		/// <summary>
		/// Picks, among uses leaving the current use's end, the one with the smallest turn in the
		/// face's DXF plane, and returns null whenever the choice is not clear-cut. A single
		/// candidate is taken with no geometry check. With several, null comes back if the current
		/// use or any candidate is shorter than 1E-10, if a candidate retraces the current use
		/// within faceTol, or if two turns differ by less than faceTol. Only the returned use is
		/// marked IsVisited.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private sd3dEdgePointer PickNextEdge(List<sd3dEdgePointer> candidates, sd3dEdgePointer current)
		{
			BuildDxfMatrices();
			sdMatrix matrix = this.DxfInverseMatrix;
			double angleDiff;
			int index;
			Point3D start;
			Point3D end;
			if (candidates.Count > 0)
			{
				if (candidates.Count != 1)
				{
					sd3dEdgePointer result = candidates[0];
					double angleTol = faceTol;
					double lengthTol = 1E-10;
					Point3DRat startRat = current.GetFirstVertex();
					start = startRat.To3D;
					Point3DRat endRat = current.GetSecondVertex();
					end = endRat.To3D;
					if (start.Distance(end) >= lengthTol)
					{
						double baseAngle = GetAngle(start, end, matrix);
						Point3DRat firstStartRat = candidates[0].GetFirstVertex();
						start = firstStartRat.To3D;
						Point3DRat firstEndRat = candidates[0].GetSecondVertex();
						end = firstEndRat.To3D;
						if (start.Distance(end) >= lengthTol)
						{
							// Candidates are measured from their far end back to the shared
							// vertex, the same sense as the base angle, so an equal angle means
							// the candidate runs back over the current use.
							double angle = GetAngle(end, start, matrix);
							if (Math.Abs(angle - baseAngle) >= angleTol)
							{
								// Adding 360 keeps every turn positive. Example: with base 90, a
								// candidate at 30 becomes 390 for a turn of 300, while one at 180
								// turns 90 and wins.
								if (angle < baseAngle)
								{
									angle += 360.0;
								}
								double bestDiff = angle - baseAngle;
								for (index = 1; index < candidates.Count; index++)
								{
									Point3DRat candidateStartRat = candidates[index].GetFirstVertex();
									start = candidateStartRat.To3D;
									end = candidates[index].GetSecondVertex().To3D;
									if (start.Distance(end) < lengthTol)
									{
										return null;
									}
									angle = GetAngle(end, start, matrix);
									if (Math.Abs(angle - baseAngle) < angleTol)
									{
										return null;
									}
									if (angle < baseAngle)
									{
										angle += 360.0;
									}
									angleDiff = angle - baseAngle;
									// Two nearly equal turns leave the next edge ambiguous, so the
									// walk gets null instead of an arbitrary pick.
									if (Math.Abs(angleDiff - bestDiff) < angleTol)
									{
										return null;
									}
									if (angleDiff < bestDiff)
									{
										bestDiff = angleDiff;
										result = candidates[index];
									}
								}
								result.IsVisited = true;
								return result;
							}
						}
					}
				}
				else
				{
					candidates[0].IsVisited = true;
					return candidates[0];
				}
			}
			// Reached on an empty list, a degenerate current use or first candidate, or a first
			// candidate that retraces the current use.
			return null;
		}

		/// <summary>
		/// Same smallest-turn rule as PickNextEdge, but angles come from GetAngleOnPlane with the
		/// given normal and there are no length or tolerance checks; on a tie the earlier candidate
		/// stays, since only a strictly smaller turn replaces it.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static sd3dEdgePointer SelectNextEdgeByAngle(sd3dEdgePointer current, List<sd3dEdgePointer> edges, Point3DRat normal)
		{
			List<sd3dEdgePointer> candidates = new List<sd3dEdgePointer>();
			for (int i = 0; i < edges.Count; i++)
			{
				// A candidate must be unvisited, start at the very vertex object where the current
				// use ends, and belong to a different edge, so no use of the current edge can
				// follow it.
				if (!edges[i].IsVisited && ReferenceEquals(edges[i].FirstVertex(), current.SecondVertex()) && !ReferenceEquals(edges[i].GetEdge(), current.GetEdge()))
				{
					candidates.Add(edges[i]);
				}
			}
			if (candidates.Count <= 0)
			{
				return null;
			}
			sd3dEdgePointer best = null;
			Point3DRat startPoint = current.GetFirstVertex();
			Point3DRat endPoint = current.GetSecondVertex();
			double baseAngle = GetAngleOnPlane(startPoint, endPoint, normal);
			startPoint = candidates[0].GetFirstVertex();
			endPoint = candidates[0].GetSecondVertex();
			double angle = GetAngleOnPlane(endPoint, startPoint, normal);
			if (angle < baseAngle)
			{
				angle += 360.0;
			}
			double bestDiff = angle - baseAngle;
			best = candidates[0];
			for (int i = 1; i < candidates.Count; i++)
			{
				startPoint = candidates[i].GetFirstVertex();
				endPoint = candidates[i].GetSecondVertex();
				angle = GetAngleOnPlane(endPoint, startPoint, normal);
				if (angle < baseAngle)
				{
					angle += 360.0;
				}
				double diff = angle - baseAngle;
				if (diff < bestDiff)
				{
					bestDiff = diff;
					best = candidates[i];
				}
			}
			best.IsVisited = true;
			return best;
		}

		/// <summary>
		/// Like SelectNextEdgeByAngle, but only uses whose lf face has the same rational normal
		/// (EqualVec) as the current use's face qualify, and angles are taken with GetAngleRat in
		/// the current face's coordinate system. A single candidate is returned without computing
		/// any angle.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static sd3dEdgePointer SelectNextEdgeByNormal(sd3dEdgePointer current, List<sd3dEdgePointer> edges)
		{
			current.lf.GetRationalNormal();
			List<sd3dEdgePointer> candidates = new List<sd3dEdgePointer>();
			for (int i = 0; i < edges.Count; i++)
			{
				if (!edges[i].IsVisited && ReferenceEquals(edges[i].FirstVertex(), current.SecondVertex()) && !ReferenceEquals(edges[i].GetEdge(), current.GetEdge()) && edges[i].lf.GetRationalNormal().EqualVec(current.lf.GetRationalNormal()))
				{
					candidates.Add(edges[i]);
				}
			}
			if (candidates.Count <= 0)
			{
				return null;
			}
			if (candidates.Count == 1)
			{
				candidates[0].IsVisited = true;
				return candidates[0];
			}
			current.lf.BuildCoordinateSystem();
			sd3dEdgePointer best = null;
			Point3DRat startPoint = current.GetFirstVertex();
			Point3DRat endPoint = current.GetSecondVertex();
			double baseAngle = GetAngleRat(startPoint, endPoint, current.lf.InverseMatrix);
			startPoint = candidates[0].GetFirstVertex();
			endPoint = candidates[0].GetSecondVertex();
			double angle = GetAngleRat(endPoint, startPoint, current.lf.InverseMatrix);
			if (angle < baseAngle)
			{
				angle += 360.0;
			}
			double bestDiff = angle - baseAngle;
			best = candidates[0];
			for (int i = 1; i < candidates.Count; i++)
			{
				startPoint = candidates[i].GetFirstVertex();
				endPoint = candidates[i].GetSecondVertex();
				angle = GetAngleRat(endPoint, startPoint, current.lf.InverseMatrix);
				if (angle < baseAngle)
				{
					angle += 360.0;
				}
				double diff = angle - baseAngle;
				if (diff < bestDiff)
				{
					bestDiff = diff;
					best = candidates[i];
				}
			}
			best.IsVisited = true;
			return best;
		}

		/// <summary>
		/// Returns the first qualifying use in list order with no angle test, comparing face
		/// normals with Equal rather than EqualVec; with several candidates, list order decides.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static sd3dEdgePointer FindMatchingEdge(sd3dEdgePointer current, List<sd3dEdgePointer> edges)
		{
			for (int i = 0; i < edges.Count; i++)
			{
				if (!edges[i].IsVisited && ReferenceEquals(edges[i].FirstVertex(), current.SecondVertex()) && !ReferenceEquals(edges[i].GetEdge(), current.GetEdge()) && edges[i].lf.GetRationalNormal().Equal(current.lf.GetRationalNormal()))
				{
					edges[i].IsVisited = true;
					return edges[i];
				}
			}
			return null;
		}

		/// <summary>
		/// Clears visit marks on both use lists so every use is eligible again for the selectors.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void ResetEdgeMarks()
		{
			for (int i = 0; i < this.EdgePointers2.Count; i++)
			{
				this.EdgePointers2[i].IsVisited = false;
			}
			for (int i = 0; i < this.EdgePointers.Count; i++)
			{
				this.EdgePointers[i].IsVisited = false;
			}
		}

		/// <summary>
		/// The dictionary only records vertices already handled, so a vertex listed twice in
		/// VertexList gets AddFacesToSolid once.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void AttachVertices(sd3dSolid solid)
		{
			Dictionary<sd3dVertex, bool> visited = new Dictionary<sd3dVertex, bool>();
			int i = 0;
			while (i < this.VertexList.Count)
			{
				if (!visited.ContainsKey(this.VertexList[i]))
				{
					visited.Add(this.VertexList[i], true);
					this.VertexList[i].AddFacesToSolid(solid);
				}
				i++;
			}
		}

		/// <summary>
		/// Same de-duplication as AttachVertices, but vertices with Intersect set are skipped and
		/// never entered in the dictionary.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void IntersectVertices(sd3dSolid solid, ObjectListRat objects)
		{
			Dictionary<sd3dVertex, bool> visited = new Dictionary<sd3dVertex, bool>();
			int i = 0;
			while (i < this.VertexList.Count)
			{
				if (!visited.ContainsKey(this.VertexList[i]) && !this.VertexList[i].Intersect)
				{
					visited.Add(this.VertexList[i], true);
					this.VertexList[i].CollectFaces(solid, objects);
				}
				i++;
			}
		}

		/// <summary>
		/// Clears the visit, intersect and status marks on EdgePointers2, replaces intersection
		/// results and inner faces with empty ones, empties the secondary EdgePointers list, points
		/// every use back at OwnerSolid, and recomputes bounds from VertexList.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void ResetIntersectionState()
		{
			for (int i = 0; i < this.EdgePointers2.Count; i++)
			{
				this.EdgePointers2[i].IsVisited = false;
				this.EdgePointers2[i].intersect = 0;
				this.EdgePointers2[i].status = false;
			}
			this.Intersections = new FaceRegion();
			this.IntersectionCount = 0;
			this.FaceId = -1;
			this.IsInside = false;
			this.SourceSolid = this.OwnerSolid;
			this.InnerFaces = new List<sd3dFace>();
			this.IsBuilt = false;
			this.IsProcessed = false;
			this.EdgePointers = new List<sd3dEdgePointer>();
			this.SetEdgeSolid(this.OwnerSolid);
			this.HasCachedData = false;
			this.IsFlagged = false;
			this.IsClipped = false;
			this.ComputeBounds();
		}

		/// <summary>
		/// The normal-based selectors read lf, so this must be set before SelectNextEdgeByNormal or
		/// FindMatchingEdge runs on these uses.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void AssignEdgeOwners()
		{
			for (int i = 0; i < this.EdgePointers2.Count; i++)
			{
				this.EdgePointers2[i].lf = this;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void SetEdgeSolid(sd3dSolid solid)
		{
			for (int i = 0; i < this.EdgePointers2.Count; i++)
			{
				this.EdgePointers2[i].s = solid;
			}
		}

		/// <summary>
		/// Flips the face's orientation. With exactly three candidate vertices the plane is rebuilt
		/// from them in reverse order; otherwise the plane is inverted. Each use's on flag and its
		/// edge's face flag are toggled, and VertexList, the first display face's lists and every
		/// hole's lists are reversed; this face's own EdgePointers2 keeps its order.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void ReverseWinding()
		{
			if (this.CandidateVertices.Count == 3)
			{
				Point3DRat[] points = new Point3DRat[3];
				for (int i = 0; i < 3; i++)
				{
					points[i] = this.CandidateVertices[i].rationalPoint;
				}
				this.Plane2.Set(points[2], points[1], points[0]);
			}
			else
			{
				this.Plane2 = this.Plane2.Inverse();
			}
			for (int i = 0; i < this.EdgePointers2.Count; i++)
			{
				this.EdgePointers2[i].on = !this.EdgePointers2[i].on;
				this.EdgePointers2[i].GetEdge().ToggleFaceFlag(this);
			}
			List<sd3dVertex> reversedVertices = new List<sd3dVertex>();
			List<sd3dEdgePointer> reversedEdges = new List<sd3dEdgePointer>();
			// Reversal copies into a scratch list, then clears and refills the original, so the
			// same list objects are kept and any holder of them sees the new order.
			for (int i = this.VertexList.Count - 1; i >= 0; i--)
			{
				reversedVertices.Add(this.VertexList[i]);
			}
			this.VertexList.Clear();
			for (int i = 0; i < reversedVertices.Count; i++)
			{
				this.VertexList.Add(reversedVertices[i]);
			}
			if (this.DisplayFaceList.Count > 0)
			{
				reversedVertices.Clear();
				for (int i = this.DisplayFaceList[0].VertexList.Count - 1; i >= 0; i--)
				{
					reversedVertices.Add(this.DisplayFaceList[0].VertexList[i]);
				}
				this.DisplayFaceList[0].VertexList.Clear();
				for (int i = 0; i < reversedVertices.Count; i++)
				{
					this.DisplayFaceList[0].VertexList.Add(reversedVertices[i]);
				}
				reversedEdges.Clear();
				for (int i = this.DisplayFaceList[0].EdgePointers.Count - 1; i >= 0; i--)
				{
					reversedEdges.Add(this.DisplayFaceList[0].EdgePointers[i]);
				}
				this.DisplayFaceList[0].EdgePointers.Clear();
				for (int i = 0; i < reversedEdges.Count; i++)
				{
					this.DisplayFaceList[0].EdgePointers.Add(reversedEdges[i]);
				}
			}
			int count = this.HoleList.Count;
			int holeIndex = 0;
			while (holeIndex < count)
			{
				reversedVertices.Clear();
				int holeVertexCount = this.HoleList[holeIndex].VertexList.Count;
				for (int i = holeVertexCount - 1; i >= 0; i--)
				{
					reversedVertices.Add(this.HoleList[holeIndex].VertexList[i]);
				}
				this.HoleList[holeIndex].VertexList.Clear();
				int reversedCount = reversedVertices.Count;
				for (int i = 0; i < reversedCount; i++)
				{
					this.HoleList[holeIndex].VertexList.Add(reversedVertices[i]);
				}
				reversedEdges.Clear();
				for (int i = this.HoleList[holeIndex].EdgePointers2.Count - 1; i >= 0; i--)
				{
					reversedEdges.Add(this.HoleList[holeIndex].EdgePointers2[i]);
				}
				this.HoleList[holeIndex].EdgePointers2.Clear();
				for (int i = 0; i < reversedEdges.Count; i++)
				{
					this.HoleList[holeIndex].EdgePointers2.Add(reversedEdges[i]);
				}
				holeIndex++;
			}
		}

		/// <summary>
		/// Without a display face nothing is added. Hole lists are copies, so later edits to a
		/// hole's EdgePointers2 do not reach the caller's lists.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void CollectEdgesAndHoles(List<sd3dEdgePointer> outerEdges, List<List<sd3dEdgePointer>> holeEdges)
		{
			if (this.DisplayFaceList.Count == 0)
			{
				return;
			}
			outerEdges.AddRange(this.DisplayFaceList[0].EdgePointers);
			for (int i = 0; i < this.HoleList.Count; i++)
			{
				holeEdges.Add(new List<sd3dEdgePointer>(this.HoleList[i].EdgePointers2));
			}
		}

		/// <summary>
		/// Regroups the uses into closed loops and decides which is outer and which are holes.
		/// Returns false when there is no display face, a walk dead-ends, a loop has fewer than
		/// three uses, or there are more hole loops than HoleList entries. EdgePointers2 and
		/// VertexList are cleared first, so after a false return they hold only what was added
		/// before it.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool RebuildLoops()
		{
			if (this.DisplayFaceList.Count == 0)
			{
				return false;
			}
			List<sd3dEdgePointer> allEdges = new List<sd3dEdgePointer>();
			List<sd3dEdgePointer> loop = new List<sd3dEdgePointer>();
			int holeIndex = 0;
			for (int i = 0; i < this.EdgePointers2.Count; i++)
			{
				this.EdgePointers2[i].IsVisited = false;
				allEdges.Add(this.EdgePointers2[i]);
			}
			this.EdgePointers2.Clear();
			this.VertexList.Clear();
			allEdges = MergeEdgeUses(allEdges, 1, null);
			for (int i = 0; i < allEdges.Count; i++)
			{
				if (!allEdges[i].IsVisited)
				{
					sd3dEdgePointer current = allEdges[i];
					allEdges[i].IsVisited = true;
					for (;;)
					{
						if (current == null)
						{
							return false;
						}
						loop.Add(current);
						// A loop closes when the current use ends at the vertex object where the
						// start use begins; otherwise FindNextEdge supplies the next use, and a
						// null from it aborts the rebuild.
						if (ReferenceEquals(current.SecondVertex(), allEdges[i].FirstVertex()))
						{
							break;
						}
						current = FindNextEdge(current, allEdges);
					}
					List<sd3dVertex> loopVertices = new List<sd3dVertex>();
					for (int j = 0; j < loop.Count; j++)
					{
						loopVertices.Add(loop[j].FirstVertex());
					}
					if (loopVertices.Count < 3)
					{
						return false;
					}
					bool isOuter = true;
					// A loop using every edge must be the outer one; otherwise a point from
					// FindInteriorPoint is checked against the face normal to decide outer or
					// hole.
					if (loop.Count != allEdges.Count)
					{
						Point3DRat interiorPoint = FindInteriorPoint(loopVertices, this.GetRationalNormal());
						isOuter = sdMath.DotProductDirection(this.GetRationalNormal(), interiorPoint);
					}
					if (isOuter)
					{
						// VertexList gets each start vertex once, while the display face keeps
						// every start vertex in loop order.
						this.DisplayFaceList[0].EdgePointers.Clear();
						this.DisplayFaceList[0].VertexList.Clear();
						for (int j = 0; j < loop.Count; j++)
						{
							this.AddEdgePointer(loop[j].GetEdge(), loop[j].get_dir(), false);
							if (!this.VertexList.Contains(loop[j].FirstVertex()))
							{
								this.VertexList.Add(loop[j].FirstVertex());
							}
							this.DisplayFaceList[0].VertexList.Add(loop[j].FirstVertex());
						}
						this.DisplayFaceList[0].EdgePointers.AddRange(loop);
					}
					else
					{
						// Holes fill existing HoleList slots in discovery order; none are created,
						// so an extra hole loop fails the rebuild.
						if (holeIndex >= this.HoleList.Count)
						{
							return false;
						}
						this.HoleList[holeIndex].EdgePointers2.Clear();
						this.HoleList[holeIndex].VertexList.Clear();
						for (int j = 0; j < loop.Count; j++)
						{
							this.AddEdgePointer(loop[j].GetEdge(), loop[j].get_dir(), true);
							if (!this.VertexList.Contains(loop[j].FirstVertex()))
							{
								this.VertexList.Add(loop[j].FirstVertex());
							}
							if (!this.HoleList[holeIndex].VertexList.Contains(loop[j].FirstVertex()))
							{
								this.HoleList[holeIndex].VertexList.Add(loop[j].FirstVertex());
							}
						}
						this.HoleList[holeIndex].EdgePointers2.AddRange(loop);
						holeIndex++;
					}
					loop.Clear();
				}
			}
			return true;
		}

		/// <summary>
		/// Reattaches the face to its edges and vertices even when the rebuild failed, then returns
		/// the rebuild's result.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool RepairFace()
		{
			bool result = this.RebuildLoops();
			AttachToEdgesAndVertices();
			return result;
		}

		/// <summary>
		/// Creates an onFace use, copies the edge's intersect value, and registers this face on the
		/// edge with the same orientation.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal sd3dEdgePointer AddEdgePointer(sd3dEdge edge, bool orientation)
		{
			sd3dEdgePointer pointer = new sd3dEdgePointer(edge, orientation);
			pointer.onFace = true;
			this.EdgePointers2.Add(pointer);
			pointer.intersect = edge.intersect;
			edge.AddFacePointer(this, orientation);
			return pointer;
		}

		/// <summary>
		/// Unlike AddEdgePointer, the use is not registered on the edge, and onFace comes from the
		/// caller.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void AddEdgePointerWithFlag(sd3dEdge edge, bool orientation, bool flag)
		{
			sd3dEdgePointer pointer = new sd3dEdgePointer(edge, orientation);
			this.EdgePointers2.Add(pointer);
			pointer.intersect = edge.intersect;
			pointer.onFace = flag;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool ContainsVertex2(sd3dVertex vertex)
		{
			for (int i = 0; i < this.VertexList.Count; i++)
			{
				if (ReferenceEquals(vertex, this.VertexList[i]))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Sets onFace on each use whose edge also belongs to a hole; nothing is reset to false.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void MarkHoleEdges()
		{
			int count = this.EdgePointers2.Count;
			int holeCount = this.HoleList.Count;
			for (int i = 0; i < holeCount; i++)
			{
				for (int j = 0; j < count; j++)
				{
					if (this.HoleList[i].ContainsEdge(this.EdgePointers2[j].GetEdge()))
					{
						this.EdgePointers2[j].onFace = true;
					}
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool ContainsEdge(sd3dEdge edge)
		{
			for (int i = 0; i < this.EdgePointers2.Count; i++)
			{
				if (ReferenceEquals(edge, this.EdgePointers2[i].GetEdge()))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Returns the far end of the first edge that touches vertex and is not excludedEdge; if
		/// none qualifies, the fixed point (-100, -100, -100) is returned instead of null.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal Point3DRat GetOppositeVertexPoint(sd3dVertex vertex, sd3dEdge excludedEdge)
		{
			for (int i = 0; i < this.EdgePointers2.Count; i++)
			{
				if (ReferenceEquals(this.EdgePointers2[i].GetEdge().Vertices[0], vertex) && !ReferenceEquals(this.EdgePointers2[i].GetEdge(), excludedEdge))
				{
					return this.EdgePointers2[i].GetEdge().Vertices[1].rationalPoint;
				}
				if (ReferenceEquals(this.EdgePointers2[i].GetEdge().Vertices[1], vertex) && !ReferenceEquals(this.EdgePointers2[i].GetEdge(), excludedEdge))
				{
					return this.EdgePointers2[i].GetEdge().Vertices[0].rationalPoint;
				}
			}
			Point3DRat result = new Point3DRat((Rational)(-100), (Rational)(-100), (Rational)(-100));
			return result;
		}

		/// <summary>
		/// Removes only the first use of edge; the edge's own face records are left as they are.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void RemoveEdge(sd3dEdge edge)
		{
			for (int i = 0; i < this.EdgePointers2.Count; i++)
			{
				if (ReferenceEquals(this.EdgePointers2[i].GetEdge(), edge))
				{
					this.EdgePointers2.RemoveAt(i);
					return;
				}
			}
		}

		/// <summary>
		/// Splits the uses into rings of consecutive collinear uses, hands each ring to JoinFace,
		/// then repairs every face JoinFace produced and finally this face. Neighbours share a ring
		/// when their direction vectors are equal or opposite and the vertex between them has at
		/// most two edges. Example: a square whose bottom side is split into B1 and B2 at a
		/// two-edge vertex gives rings {A}, {B1, B2}, {C}, {D}.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void GroupCollinearEdges(List<sd3dFace> newFaces)
		{
			if (this.EdgePointers2.Count == 0)
			{
				return;
			}
			List<EdgeRings.EdgeRing> rings = new List<EdgeRings.EdgeRing>();
			EdgeRings.EdgeRing ring = new EdgeRings.EdgeRing();
			rings.Add(ring);
			ring.WireEdges.Add(this.EdgePointers2[0]);
			// The loop runs to Count inclusive and uses i % Count so the pair of last edge and
			// first edge is also checked, closing the ring.
			for (int i = 1; i <= this.EdgePointers2.Count; i++)
			{
				Point3DRat previousVector = sdMath.Vector(this.EdgePointers2[i - 1].get_FirstVertex(), this.EdgePointers2[i - 1].get_lastvertex());
				Point3DRat nextVector = sdMath.Vector(this.EdgePointers2[i % this.EdgePointers2.Count].get_lastvertex(), this.EdgePointers2[i % this.EdgePointers2.Count].get_FirstVertex());
				if (previousVector.EqualVec(nextVector) || previousVector.EqualVec(nextVector.InverseVec()))
				{
					// A vertex with more than two edges in its EdgeList breaks the ring even when
					// the uses are collinear.
					if (this.EdgePointers2[i - 1].SecondVertex().EdgeList.Count <= 2)
					{
						for (int j = 0; j < rings.Count; j++)
						{
							// At the wraparound the first ring, unless it is this one, is removed and
							// all its edges appended here, so the last and first rings join into one.
							if (rings[j].WireEdges.Contains(this.EdgePointers2[i % this.EdgePointers2.Count]))
							{
								if (rings[j] != ring)
								{
									ring.WireEdges.AddRange(rings[j].WireEdges);
									rings.RemoveAt(j);
								}
								break;
							}
						}
						// At the wraparound no use is added, since use 0 already sits in the first
						// ring.
						if (i != this.EdgePointers2.Count)
						{
							ring.WireEdges.Add(this.EdgePointers2[i]);
						}
						continue;
					}
				}
				if (i != this.EdgePointers2.Count)
				{
					ring = new EdgeRings.EdgeRing();
					rings.Add(ring);
					ring.WireEdges.Add(this.EdgePointers2[i]);
				}
			}
			List<sd3dFace> joinedFaces = new List<sd3dFace>();
			for (int j = 0; j < rings.Count; j++)
			{
				rings[j].JoinFace(this, joinedFaces);
			}
			for (int j = 0; j < joinedFaces.Count; j++)
			{
				joinedFaces[j].RepairFace();
			}
			this.RepairFace();
		}

		/// <summary>
		/// Replaces each pair of consecutive collinear uses with one new edge from the first use's
		/// start to the second use's end, then unlinks and detaches the old uses and removes the
		/// middle vertex from OwnerSolid when there is one. This face is appended to changedFaces
		/// if any merge happened.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void MergeCollinearSegments(List<sd3dFace> changedFaces)
		{
			bool changed = false;
			int i = 1;
			// i is not increased after a merge, because the merged use now sits at i - 1 and
			// must be tested against the next one.
			while (i < this.EdgePointers2.Count)
			{
				Point3DRat previousVector = sdMath.Vector(this.EdgePointers2[i - 1].get_FirstVertex(), this.EdgePointers2[i - 1].get_lastvertex());
				Point3DRat nextVector = sdMath.Vector(this.EdgePointers2[i].get_lastvertex(), this.EdgePointers2[i].get_FirstVertex());
				// Same parallel test as GroupCollinearEdges, but the middle vertex's edge count is
				// not checked here.
				if (previousVector.EqualVec(nextVector) || previousVector.EqualVec(nextVector.InverseVec()))
				{
					sd3dEdgePointer firstPointer = this.EdgePointers2[i - 1];
					sd3dEdgePointer secondPointer = this.EdgePointers2[i];
					sd3dEdge newEdge = new sd3dEdge(this.EdgePointers2[i - 1].FirstVertex(), this.EdgePointers2[i].SecondVertex());
					changed = true;
					firstPointer.InsertEdgeIntoFaces(newEdge);
					firstPointer.ReplaceClosestVertex(firstPointer.SecondVertex());
					firstPointer.buildListOfFacesExcept(changedFaces, this);
					firstPointer.FirstVertex().RemoveEdge(firstPointer.GetEdge());
					secondPointer.SecondVertex().RemoveEdge(secondPointer.GetEdge());
					if (this.OwnerSolid != null)
					{
						this.OwnerSolid.RemoveVertex(firstPointer.SecondVertex());
					}
					firstPointer.DetachEdge();
					secondPointer.DetachEdge();
				}
				else
				{
					i++;
				}
			}
			// The last and first uses are tested once as a pair to close the loop; this reads both
			// ends of EdgePointers2, so the list must not be empty here.
			int count = this.EdgePointers2.Count;
			Point3DRat lastVector = sdMath.Vector(this.EdgePointers2[count - 1].get_FirstVertex(), this.EdgePointers2[count - 1].get_lastvertex());
			Point3DRat firstVector = sdMath.Vector(this.EdgePointers2[0].get_lastvertex(), this.EdgePointers2[0].get_FirstVertex());
			if (lastVector.EqualVec(firstVector) || lastVector.EqualVec(firstVector.InverseVec()))
			{
				sd3dEdgePointer lastPointer = this.EdgePointers2[count - 1];
				sd3dEdgePointer firstPointer = this.EdgePointers2[0];
				sd3dEdge newEdge = new sd3dEdge(this.EdgePointers2[count - 1].FirstVertex(), this.EdgePointers2[0].SecondVertex());
				changed = true;
				lastPointer.InsertEdgeIntoFaces(newEdge);
				lastPointer.ReplaceClosestVertex(lastPointer.SecondVertex());
				lastPointer.buildListOfFacesExcept(changedFaces, this);
				lastPointer.FirstVertex().RemoveEdge(lastPointer.GetEdge());
				firstPointer.SecondVertex().RemoveEdge(firstPointer.GetEdge());
				if (this.OwnerSolid != null)
				{
					this.OwnerSolid.RemoveVertex(lastPointer.SecondVertex());
				}
				lastPointer.DetachEdge();
				firstPointer.DetachEdge();
			}
			if (changed)
			{
				changedFaces.Add(this);
			}
		}

		/// <summary>
		/// Searches the secondary EdgePointers list, which ResetIntersectionState empties.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool ContainsSecondaryEdge(sd3dEdge edge)
		{
			for (int i = this.EdgePointers.Count, j = 0; j < i; j++)
			{
				if (ReferenceEquals(edge, this.EdgePointers[j].GetEdge()))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// On an empty VertexList the bounds stay as they were. The else-if is sound because both
		/// bounds start at the first point, so a value above the maximum cannot be below the
		/// minimum. Example: x values 2, 5, 1 give max 5, then min 1.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void ComputeBounds()
		{
			int count = this.VertexList.Count;
			if (count == 0)
			{
				return;
			}
			Point3D point = this.VertexList[0].Point;
			this.BoundsMax = point;
			this.BoundsMin = point;
			for (int i = 1; i < count; i++)
			{
				point = this.VertexList[i].Point;
				if (this.BoundsMax.x < point.x)
				{
					this.BoundsMax.x = point.x;
				}
				else if (this.BoundsMin.x > point.x)
				{
					this.BoundsMin.x = point.x;
				}
				if (this.BoundsMax.y < point.y)
				{
					this.BoundsMax.y = point.y;
				}
				else if (this.BoundsMin.y > point.y)
				{
					this.BoundsMin.y = point.y;
				}
				if (this.BoundsMax.z < point.z)
				{
					this.BoundsMax.z = point.z;
				}
				else if (this.BoundsMin.z > point.z)
				{
					this.BoundsMin.z = point.z;
				}
			}
		}

		/// <summary>
		/// Only x and y are tested against bounds widened by sdInterectPairRat.Tolerance; z is
		/// ignored.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool IsPointInBounds(Point3D point)
		{
			if (point.x < this.BoundsMin.x - sdInterectPairRat.Tolerance || point.x > this.BoundsMax.x + sdInterectPairRat.Tolerance)
			{
				return false;
			}
			if (point.y < this.BoundsMin.y - sdInterectPairRat.Tolerance || point.y > this.BoundsMax.y + sdInterectPairRat.Tolerance)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Box-overlap test on all three axes with tolerance, where min and max are the other box's
		/// corners. Both faces' coordinate systems are built only when the boxes overlap, just
		/// before returning true.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool IsFaceInBounds(Point3D min, Point3D max, sd3dFace other)
		{
			if (max.x < this.BoundsMin.x - sdInterectPairRat.Tolerance || min.x > this.BoundsMax.x + sdInterectPairRat.Tolerance)
			{
				return false;
			}
			if (max.y < this.BoundsMin.y - sdInterectPairRat.Tolerance || min.y > this.BoundsMax.y + sdInterectPairRat.Tolerance)
			{
				return false;
			}
			if (max.z < this.BoundsMin.z - sdInterectPairRat.Tolerance || min.z > this.BoundsMax.z + sdInterectPairRat.Tolerance)
			{
				return false;
			}
			this.BuildCoordinateSystem();
			other.BuildCoordinateSystem();
			return true;
		}
	}
}
