/*
 * Merges faces that lie in one plane, usually taken from two solids, into new faces after a
 * boolean operation. The constructor fixes the plane from one face, and callers gather candidates
 * with AddFace after testing them with IsCoplanar or IsOnPlane. ApplyBooleanOperation or
 * ApplyFaceSplit then pair and discard faces that cancel or repeat, detach the gathered faces from
 * their solids, trace the edges left on the outline into closed loops, group the loops, and attach
 * the resulting faces to a solid. The Faces list and the IsProcessed and IsFlagged flags on each
 * face are shared scratch state; each pass resets IsProcessed before it uses it, and several
 * passes shrink Faces in place.
 */
#pragma warning disable 1591

namespace Solids.FaceSplitting
{
	#region Using directives
	using Mathematics.RationalNumbers;
	using System;
	using System.ComponentModel;
	using System.Collections.Generic;
	using System.Drawing.Drawing2D;
	using System.Drawing.Printing;
	using System.Windows.Forms;
	using System.Runtime.CompilerServices;
	using norvoTia.sdGeometry;
	using Licensing3;
	using norvoTia.Objects.Solid;
	using App.Geometry.Grouping;
	using BooleanOperations;
	using App.Geometry.Merging;
	
	#endregion

	/// <summary>
	/// LicenseManager reads this attribute to find the provider it uses when the static constructor
	/// validates the type.
	/// </summary>
	[LicenseProvider(typeof(LicenseKeyProvider))]
	internal class FaceSplitter
	{
		/// <summary>
		/// Working set of coplanar faces. CollectBoundaryEdges, RemoveRedundantFaces and
		/// ApplyBooleanOperation remove entries from it, and new faces copy FaceId from Faces[0],
		/// so the list must not be empty when faces are emitted.
		/// </summary>
		public List<sd3dFace> Faces;
		/// <summary>
		/// IsCoplanar compares face normals against this vector and its inverse by exact rational
		/// equality, with no tolerance.
		/// </summary>
		public Point3DRat PlaneNormal = new Point3DRat(0,0,0);
		public Point3DRat InversePlaneNormal = new Point3DRat(0,0,0);
		private Point3DRat planePoint;
		private sdPlaneRat plane = new sdPlaneRat();
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal FaceSplitter(sd3dFace face)
		{
			this.Faces = new List<sd3dFace>();
			// The constructor face must have at least one vertex.
			this.planePoint = face.VertexList[0].rationalPoint;
			this.plane.CopyFrom(face.Plane2);
			this.PlaneNormal = this.plane.normal();
			this.InversePlaneNormal = this.PlaneNormal.InverseVec();
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool IsCoplanar(sd3dFace face)
		{
			// A face facing the opposite way still passes. For example, a plane normal of (0,0,2)
			// has the inverse (0,0,-2), so a face with normal (0,0,-2) goes on to the distance
			// test.
			Point3DRat n = face.GetRationalNormal();
			if (!n.Equal(this.PlaneNormal) && !n.Equal(this.InversePlaneNormal))
			{
				return false;
			}
			// Only the first vertex is tested. Once the normal matches, a single point on the
			// plane puts the whole face on it.
			Rational distance = this.plane.PointDistanceFromNonnormalizePlane(face.VertexList[0].rationalPoint);
			return distance == 0;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool IsOnPlane(sd3dFace face)
		{
			// No normal check is made here, so a face that only touches the plane at its first
			// vertex also counts as on the plane.
			Rational distance = this.plane.PointDistanceFromNonnormalizePlane(face.VertexList[0].rationalPoint);
			return distance == 0;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void AddFace(sd3dFace face)
		{
			// Contains uses the list's equality test, so adding the same face twice leaves a
			// single entry.
			if (!this.Faces.Contains(face))
			{
				this.Faces.Add(face);
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool ContainsFace(sd3dFace face)
		{
			return this.Faces.Contains(face);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void ClassifyFaces(List<sd3dFace> pairedFaces, List<sd3dFace> pairedPartnerFaces, List<sd3dFace> unflaggedFaces, List<sd3dFace> flaggedFaces)
		{
			for (int i = 0; i < this.Faces.Count; i++)
			{
				this.Faces[i].IsProcessed = false;
			}
			for (int j = 0; j < this.Faces.Count; j++)
			{
				if (!this.Faces[j].IsProcessed)
				{
					bool paired = false;
					for (int k = 0; k < this.Faces.Count; k++)
					{
						if (j != k && !this.Faces[k].IsProcessed && this.Faces[j].HasSameEdgesAndDirection(this.Faces[k]))
						{
							// The face whose owner solid has Kind 11 becomes the partner, and the
							// other face becomes the paired one, whichever of the two came first
							// in Faces.
							if (this.Faces[j].OwnerSolid.Kind == 11)
							{
								pairedPartnerFaces.Add(this.Faces[j]);
								pairedFaces.Add(this.Faces[k]);
							}
							else
							{
								pairedPartnerFaces.Add(this.Faces[k]);
								pairedFaces.Add(this.Faces[j]);
							}
							this.Faces[j].IsFlagged = true;
							this.Faces[k].IsFlagged = true;
							this.Faces[j].IsProcessed = true;
							this.Faces[k].IsProcessed = true;
							paired = true;
							break;
						}
					}
					if (!paired)
					{
						if (!this.Faces[j].IsFlagged)
						{
							// IsFlagged is never cleared here, so a flag set by an earlier pass
							// carries over.
							this.Faces[j].IsFlagged = this.Faces[j].IsOnOuterSide(this.Faces[j]);
						}
						if (this.Faces[j].IsFlagged)
						{
							flaggedFaces.Add(this.Faces[j]);
						}
						else
						{
							unflaggedFaces.Add(this.Faces[j]);
						}
					}
				}
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void PrepareEdgePointers(List<sd3dEdgePointer> edges, sd3dSolid solid)
		{
			for (int i = 0; i < this.Faces.Count; i++)
			{
				this.Faces[i].IsProcessed = false;
			}
			for (int j = 0; j < this.Faces.Count; j++)
			{
				if (this.Faces[j].OwnerSolid != solid)
				{
					this.Faces[j].ReverseWinding();
				}
				if (this.Faces[j].OwnerSolid != solid)
				{
					this.Faces[j].SetEdgeSolid(this.Faces[j].OwnerSolid);
				}
			}
			this.CollectEdges(edges);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void CollectBoundaryEdges(List<sd3dEdgePointer> boundaryEdges, List<sd3dEdgePointer> allEdges)
		{
			for (int i = 0; i < this.Faces.Count; i++)
			{
				this.Faces[i].IsProcessed = false;
			}
			for (int i = 0; i < this.Faces.Count; i++)
			{
				if (!this.Faces[i].IsProcessed)
				{
					for (int j = i + 1; j < this.Faces.Count; j++)
					{
						if (!this.Faces[j].IsProcessed && this.Faces[i].HasSameEdgesAndDirection(this.Faces[j]))
						{
							// Only the later face is marked, so the first copy of each set of
							// repeats stays. For example, with A, A' and B where A' repeats A,
							// only A' is removed.
							this.Faces[j].IsProcessed = true;
						}
					}
				}
			}
			for (int i = this.Faces.Count - 1; i >= 0; i--)
			{
				if (this.Faces[i].IsProcessed)
				{
					this.Faces.RemoveAt(i);
				}
			}
			for (int i = 0; i < this.Faces.Count; i++)
			{
				this.Faces[i].IsProcessed = false;
			}
			for (int i = 0; i < this.Faces.Count; i++)
			{
				if (!this.Faces[i].IsProcessed)
				{
					for (int j = i + 1; j < this.Faces.Count; j++)
					{
						if (!this.Faces[j].IsProcessed && this.Faces[i].HasSameEdgesOppositeDirection(this.Faces[j]))
						{
							// Face i keeps scanning after it is marked, so one face can cancel
							// several opposite matches in the same pass.
							this.Faces[i].IsProcessed = true;
							this.Faces[j].IsProcessed = true;
						}
					}
				}
			}
			for (int i = this.Faces.Count - 1; i >= 0; i--)
			{
				if (this.Faces[i].IsProcessed)
				{
					this.Faces.RemoveAt(i);
				}
			}
			for (int i = 0; i < this.Faces.Count; i++)
			{
				for (int j = 0; j < this.Faces[i].EdgePointers2.Count; j++)
				{
					// Visit and pair flags are reset here because the next loop uses them to
					// decide which pointers are still free to pair.
					this.Faces[i].EdgePointers2[j].IsVisited = false;
					this.Faces[i].EdgePointers2[j].IsPaired = false;
					allEdges.Add(this.Faces[i].EdgePointers2[j]);
				}
			}
			for (int i = 0; i < allEdges.Count; i++)
			{
				if (!allEdges[i].IsVisited)
				{
					for (int j = i + 1; j < allEdges.Count; j++)
					{
						// Each pointer pairs with at most the first free pointer on the same edge,
						// and only while GetNumberOfNonAndSharedFace on the first pointer returns
						// less than 1. Example: two triangles that share one edge give six
						// pointers; if the test passes, the shared pair is marked and four
						// boundary pointers remain.
						if (!allEdges[j].IsVisited && allEdges[i].GetEdge() == allEdges[j].GetEdge() && allEdges[i].GetNumberOfNonAndSharedFace(this.Faces) < 1)
						{
							allEdges[i].IsVisited = true;
							allEdges[i].IsPaired = true;
							allEdges[j].IsVisited = true;
							allEdges[j].IsPaired = true;
							break;
						}
					}
				}
			}
			for (int i = 0; i < allEdges.Count; i++)
			{
				if (!allEdges[i].IsPaired)
				{
					boundaryEdges.Add(allEdges[i]);
				}
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void CollectEdges(List<sd3dEdgePointer> edges)
		{
			// The full pointer list is thrown away. Callers get only the boundary pointers, plus
			// the side effect of Faces being pruned.
			List<sd3dEdgePointer> allEdges = new List<sd3dEdgePointer>();
			this.CollectBoundaryEdges(edges, allEdges);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void RemoveRedundantFaces(List<sd3dEdgePointer> edges, List<sd3dEdgePointer> boundaryEdges)
		{
			for (int i = 0; i < this.Faces.Count; i++)
			{
				this.Faces[i].IsProcessed = false;
			}
			for (int j = 0; j < this.Faces.Count; j++)
			{
				if (this.Faces[j].IsFlagged)
				{
					bool hasMatch = false;
					for (int k = 0; k < this.Faces.Count; k++)
					{
						if (j != k && this.Faces[j].HasSameEdgesAndDirection(this.Faces[k]))
						{
							hasMatch = true;
							break;
						}
					}
					if (!hasMatch)
					{
						this.Faces[j].IsProcessed = true;
					}
				}
			}
			for (int l = this.Faces.Count - 1; l >= 0; l--)
			{
				if (this.Faces[l].IsProcessed)
				{
					this.Faces.RemoveAt(l);
				}
			}
			this.CollectEdges(boundaryEdges);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool ApplyBooleanOperation(sd3dSolid first, sd3dSolid second, sd3dSolid result, BooleanOperation2 operation, List<sd3dFace> newFaces)
		{
			List<sd3dEdgePointer> edges = new List<sd3dEdgePointer>();
			// When any gathered face has holes, new faces later get their plane from a normal
			// rather than from a copied plane.
			bool hasHoles = false;
			for (int i = 0; i < this.Faces.Count; i++)
			{
				this.Faces[i].AssignEdgeOwners();
				if (this.Faces[i].HoleList.Count > 0)
				{
					hasHoles = true;
				}
			}
			List<sd3dFace> firstFaces = new List<sd3dFace>();
			List<sd3dFace> otherFaces = new List<sd3dFace>();
			for (int i = 0; i < this.Faces.Count; i++)
			{
				if (this.Faces[i].SourceSolid == first)
				{
					firstFaces.Add(this.Faces[i]);
				}
				else
				{
					otherFaces.Add(this.Faces[i]);
				}
			}
			List<sd3dEdgePointer> firstEdges = new List<sd3dEdgePointer>();
			List<sd3dEdgePointer> otherEdges = new List<sd3dEdgePointer>();
			for (int i = 0; i < firstFaces.Count; i++)
			{
				for (int j = 0; j < firstFaces[i].EdgePointers2.Count; j++)
				{
					// These are fresh pointer objects holding each edge and direction of the first
					// solid's faces. They keep that original orientation for the SharesEdgeWith
					// checks made later in subtraction, after Faces has been reshaped.
					sd3dEdgePointer pointer = new sd3dEdgePointer(firstFaces[i].EdgePointers2[j].GetEdge(), firstFaces[i].EdgePointers2[j].get_dir());
					firstEdges.Add(pointer);
				}
			}
			for (int i = 0; i < otherFaces.Count; i++)
			{
				for (int j = 0; j < otherFaces[i].EdgePointers2.Count; j++)
				{
					sd3dEdgePointer pointer = new sd3dEdgePointer(otherFaces[i].EdgePointers2[j].GetEdge(), otherFaces[i].EdgePointers2[j].get_dir());
					otherEdges.Add(pointer);
				}
			}
			List<sd3dFace> pairedFaces = new List<sd3dFace>();
			List<sd3dFace> pairedPartnerFaces = new List<sd3dFace>();
			List<sd3dFace> unflaggedFaces = new List<sd3dFace>();
			List<sd3dFace> flaggedFaces = new List<sd3dFace>();
			this.ClassifyFaces(pairedFaces, pairedPartnerFaces, unflaggedFaces, flaggedFaces);
			// Every classified face is detached from its owner solid here, and paired, partner and
			// flagged faces are removed from result as well. Only the partner faces also leave
			// Faces.
			for (int i = 0; i < pairedPartnerFaces.Count; i++)
			{
				result.RemoveFace(pairedPartnerFaces[i]);
				this.Faces.Remove(pairedPartnerFaces[i]);
			}
			for (int i = 0; i < pairedFaces.Count; i++)
			{
				result.RemoveFace(pairedFaces[i]);
			}
			for (int i = 0; i < pairedFaces.Count; i++)
			{
				pairedFaces[i].OwnerSolid.RemoveFace(pairedFaces[i]);
			}
			for (int i = 0; i < flaggedFaces.Count; i++)
			{
				result.RemoveFace(flaggedFaces[i]);
				flaggedFaces[i].OwnerSolid.RemoveFace(flaggedFaces[i]);
			}
			for (int i = 0; i < pairedPartnerFaces.Count; i++)
			{
				pairedPartnerFaces[i].OwnerSolid.RemoveFace(pairedPartnerFaces[i]);
			}
			for (int i = 0; i < unflaggedFaces.Count; i++)
			{
				unflaggedFaces[i].OwnerSolid.RemoveFace(unflaggedFaces[i]);
			}
			if (operation == BooleanOperation2.Intersection)
			{
				// Intersection rebuilds Faces from the paired and flagged faces alone.
				pairedFaces.AddRange(flaggedFaces);
				this.Faces.Clear();
				this.Faces.AddRange(pairedFaces);
				this.CollectEdges(edges);
			}
			else if (operation == BooleanOperation2.Subtraction)
			{
				pairedFaces.AddRange(flaggedFaces);
				for (int i = 0; i < pairedFaces.Count; i++)
				{
					// ClassifyFaces flags every paired face, so this drops each paired or flagged
					// face from the first solid, while the next loop drops each unflagged face
					// from the second solid.
					if (pairedFaces[i].IsFlagged && pairedFaces[i].SourceSolid == first)
					{
						this.Faces.Remove(pairedFaces[i]);
					}
				}
				for (int i = 0; i < unflaggedFaces.Count; i++)
				{
					if (unflaggedFaces[i].SourceSolid == second)
					{
						this.Faces.Remove(unflaggedFaces[i]);
					}
				}
				this.CollectEdges(edges);
			}
			else if (operation == BooleanOperation2.Union)
			{
				// Union keeps the paired and unflagged faces and drops every flagged face. For any
				// other operation value no branch runs, edges stays empty and nothing is traced.
				for (int i = 0; i < flaggedFaces.Count; i++)
				{
					this.Faces.Remove(flaggedFaces[i]);
				}
				this.CollectEdges(edges);
			}
			for (int i = 0; i < edges.Count; i++)
			{
				edges[i].IsVisited = false;
				// Face pointers on the edges are cleared and the visit and use flags are reset
				// before MergeEdgeUses, whose result replaces the list.
				edges[i].GetEdge().ClearFacePointers();
				edges[i].IsUsed = false;
			}
			FaceGroupCollection groups = new FaceGroupCollection();
			edges = sd3dFace.MergeEdgeUses(edges, 1, null);
			for (int i = 0; i < edges.Count; i++)
			{
				if (!edges[i].IsVisited)
				{
					edges[i].IsVisited = true;
					sd3dFace newFace = new sd3dFace();
					newFace.IsFlipped = true;
					sd3dEdgePointer pointer = edges[i];
					// Follows pointers until one ends at the start pointer's first vertex.
					// Example: a square traced as P0→P1, P1→P2, P2→P3, P3→P0 stops after the
					// fourth pointer and gives four edges and four vertices.
					while (true)
					{
						if (pointer == null)
						{
							return false;
						}
						newFace.EdgePointers2.Add(pointer);
						newFace.VertexList.Add(pointer.FirstVertex());
						if (pointer.SecondVertex() == edges[i].FirstVertex())
						{
							break;
						}
						pointer = sd3dFace.SelectNextEdgeByNormal(pointer, edges);
					}
					if (newFace.EdgePointers2.Count > 0)
					{
						if (hasHoles)
						{
							// The plane comes either from the normal of the first pointer's lf or
							// from a copy of that lf's Plane2, depending on hasHoles.
							newFace.CalculatePlaneFromNormal(newFace.EdgePointers2[0].lf.GetRationalNormal());
						}
						else
						{
							newFace.Plane2.CopyFrom(newFace.EdgePointers2[0].lf.Plane2);
						}
						newFace.IsBuilt = true;
						groups.AddToGroups(newFace);
					}
				}
			}
			// With one group every loop is its own face. Intersection attaches the faces to
			// result. Subtraction attaches them to first, turning around any face that shares no
			// same-direction edge with first's original edges. Any other operation attaches them
			// to first unchanged.
			if (groups.Groups.Count == 1)
			{
				if (operation == BooleanOperation2.Intersection)
				{
					for (int i = 0; i < groups.Groups[0].Faces.Count; i++)
					{
						sd3dFace face = groups.Groups[0].Faces[i];
						face.BuildDisplayFace();
						newFaces.Add(face);
						face.FaceId = this.Faces[0].FaceId;
						face.IsProcessed = false;
						face.OwnerSolid = result;
						result.AddFace(face);
					}
				}
				else if (operation == BooleanOperation2.Subtraction)
				{
					for (int i = 0; i < groups.Groups[0].Faces.Count; i++)
					{
						sd3dFace face = groups.Groups[0].Faces[i];
						face.BuildDisplayFace();
						if (!this.SharesEdgeWith(face, firstEdges))
						{
							face.ReverseWinding();
							face.RepairFace();
						}
						newFaces.Add(face);
						face.FaceId = this.Faces[0].FaceId;
						face.OwnerSolid = first;
						first.AddFace(face);
					}
				}
				else
				{
					for (int i = 0; i < groups.Groups[0].Faces.Count; i++)
					{
						sd3dFace face = groups.Groups[0].Faces[i];
						face.BuildDisplayFace();
						newFaces.Add(face);
						face.FaceId = this.Faces[0].FaceId;
						face.OwnerSolid = first;
						first.AddFace(face);
					}
				}
				return true;
			}
			// Zero groups or more than two groups end the method without attaching any faces.
			if (groups.Groups.Count != 2)
			{
				return true;
			}
			// The groups are tested against each other in both orders. Faces marked in the first
			// call are no longer checked as containers in the second.
			this.MarkOverlappingFaces(groups.Groups[1], groups.Groups[0], first, second, result, operation);
			this.MarkOverlappingFaces(groups.Groups[0], groups.Groups[1], first, second, result, operation);
			List<sd3dFace> remainingFaces = new List<sd3dFace>();
			for (int i = 0; i < groups.Groups[1].Faces.Count; i++)
			{
				sd3dFace face = groups.Groups[1].Faces[i];
				// Faces that MarkOverlappingFaces marked with 1000 have become holes of another
				// face, so they are not emitted themselves.
				if (face.TriangleCount != 1000)
				{
					remainingFaces.Add(face);
				}
			}
			for (int i = 0; i < groups.Groups[0].Faces.Count; i++)
			{
				sd3dFace face = groups.Groups[0].Faces[i];
				if (face.TriangleCount != 1000)
				{
					remainingFaces.Add(face);
				}
			}
			for (int i = 0; i < remainingFaces.Count; i++)
			{
				remainingFaces[i].IsProcessed = false;
				remainingFaces[i].FaceId = this.Faces[0].FaceId;
				if (remainingFaces[i].DisplayFaceList.Count == 0)
				{
					remainingFaces[i].BuildDisplayFace();
				}
				newFaces.Add(remainingFaces[i]);
				if (operation == BooleanOperation2.Union)
				{
					remainingFaces[i].OwnerSolid = first;
					first.AddFace(remainingFaces[i]);
				}
				if (operation == BooleanOperation2.Intersection)
				{
					remainingFaces[i].OwnerSolid = result;
					result.AddFace(remainingFaces[i]);
				}
				else if (operation == BooleanOperation2.Subtraction)
				{
					if (!this.SharesEdgeWith(remainingFaces[i], firstEdges))
					{
						remainingFaces[i].ReverseWinding();
						remainingFaces[i].RepairFace();
					}
					remainingFaces[i].OwnerSolid = first;
					first.AddFace(remainingFaces[i]);
				}
			}
			return true;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool SharesEdgeWith(sd3dFace face, List<sd3dEdgePointer> edges)
		{
			for (int i = 0; i < face.EdgePointers2.Count; i++)
			{
				for (int j = 0; j < edges.Count; j++)
				{
					if (face.EdgePointers2[i].GetEdge() == edges[j].GetEdge() && face.EdgePointers2[i].get_dir() == edges[j].get_dir())
					{
						return true;
					}
				}
			}
			return false;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool SharesEdgeWithAny(sd3dFace face, List<sd3dFace> faces)
		{
			for (int i = 0; i < face.EdgePointers2.Count; i++)
			{
				for (int j = 0; j < faces.Count; j++)
				{
					for (int k = 0; k < faces[j].EdgePointers2.Count; k++)
					{
						if (face.EdgePointers2[i].GetEdge() == faces[j].EdgePointers2[k].GetEdge() && face.EdgePointers2[i].get_dir() == faces[j].EdgePointers2[k].get_dir())
						{
							return true;
						}
					}
				}
			}
			return false;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsPointInsideAny(Point3DRat point, List<sd3dFace> faces)
		{
			// Each face classifies the point in its own frame, reached through its InverseMatrix.
			// A ClassifyPoint result of 1 counts as inside, and the first such face returns true.
			for (int i = 0; i < faces.Count; i++)
			{
				Point3DRat p = point;
				faces[i].InverseMatrix.TransFormPts(ref p);
				if (faces[i].Intersections.ClassifyPoint(p) == 1)
				{
					return true;
				}
			}
			return false;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool ApplyFaceSplit(sd3dSolid solid, BooleanOperation2 operation, List<sd3dFace> newFaces)
		{
			List<sd3dEdgePointer> edges = new List<sd3dEdgePointer>();
			Point3DRat normal = new Point3DRat(0,0,0);
			if (this.Faces.Count <= 1)
			{
				return true;
			}
			if (operation == BooleanOperation2.Union || operation == BooleanOperation2.Subtraction)
			{
				for (int i = 0; i < this.Faces.Count; i++)
				{
					if (this.Faces[i].OwnerSolid == solid && !this.Faces[i].IsInside)
					{
						normal = this.Faces[i].GetRationalNormal();
						break;
					}
				}
			}
			else
			{
				for (int j = 0; j < this.Faces.Count; j++)
				{
					if (this.Faces[j].IsFlagged && !this.Faces[j].IsInside)
					{
						normal = this.Faces[j].GetRationalNormal();
						break;
					}
				}
			}
			for (int k = 0; k < this.Faces.Count; k++)
			{
				this.Faces[k].AssignEdgeOwners();
			}
			List<sd3dEdgePointer> allEdges = new List<sd3dEdgePointer>();
			// Boundary edges are collected for union and subtraction, so the faces removed below
			// are traced again from them. For the other operations the edge list stays empty, so
			// no faces are traced.
			if (operation == BooleanOperation2.Union || operation == BooleanOperation2.Subtraction)
			{
				this.CollectBoundaryEdges(edges, allEdges);
			}
			// Each outline edge drops its links to every gathered face before tracing, so the
			// loops are built without the faces being replaced.
			for (int l = 0; l < edges.Count; l++)
			{
				edges[l].IsVisited = false;
				for (int m = 0; m < this.Faces.Count; m++)
				{
					edges[l].GetEdge().RemoveFacePointer(this.Faces[m]);
				}
				edges[l].IsUsed = false;
			}
			for (int i = 0; i < this.Faces.Count; i++)
			{
				solid.RemoveFace(this.Faces[i]);
			}
			for (int i = 0; i < allEdges.Count; i++)
			{
				// Paired pointers mark edges shared by two gathered faces. After merging, those
				// edges bound no face, so they leave the solid.
				if (allEdges[i].IsPaired)
				{
					solid.RemoveEdge(allEdges[i].GetEdge());
				}
			}
			FaceGroupCollection groups = new FaceGroupCollection();
			for (int i = 0; i < edges.Count; i++)
			{
				if (!edges[i].IsVisited)
				{
					edges[i].IsVisited = true;
					sd3dFace newFace = new sd3dFace();
					newFace.IsFlipped = true;
					sd3dEdgePointer pointer = edges[i];
					while (true)
					{
						if (pointer == null)
						{
							return false;
						}
						newFace.EdgePointers2.Add(pointer);
						newFace.VertexList.Add(pointer.FirstVertex());
						if (pointer.SecondVertex() == edges[i].FirstVertex())
						{
							break;
						}
						pointer = sd3dFace.SelectNextEdgeByNormal(pointer, edges);
					}
					if (newFace.EdgePointers2.Count > 0)
					{
						// Tracing always adds the start pointer, so each new face takes its plane
						// normal from the first pointer's lf.
						normal = newFace.EdgePointers2[0].lf.GetRationalNormal();
					}
					newFace.CalculatePlaneFromNormal(normal);
					newFace.IsBuilt = true;
					groups.AddToGroups(newFace);
				}
			}
			if (groups.Groups.Count == 1)
			{
				if (operation != BooleanOperation2.Intersection)
				{
					for (int i = 0; i < groups.Groups[0].Faces.Count; i++)
					{
						sd3dFace face = groups.Groups[0].Faces[i];
						face.BuildDisplayFace();
						newFaces.Add(face);
						face.FaceId = this.Faces[0].FaceId;
						face.OwnerSolid = solid;
						solid.AddFace(face);
					}
				}
				return true;
			}
			if (groups.Groups.Count != 2)
			{
				return true;
			}
			List<sd3dFace> remainingFaces = new List<sd3dFace>();
			for (int i = 0; i < groups.Groups[1].Faces.Count; i++)
			{
				sd3dFace face = groups.Groups[1].Faces[i];
				if (face.TriangleCount != 1000)
				{
					remainingFaces.Add(face);
				}
			}
			for (int i = 0; i < groups.Groups[0].Faces.Count; i++)
			{
				sd3dFace face = groups.Groups[0].Faces[i];
				if (face.TriangleCount != 1000)
				{
					remainingFaces.Add(face);
				}
			}
			for (int i = 0; i < remainingFaces.Count; i++)
			{
				remainingFaces[i].IsProcessed = false;
				remainingFaces[i].FaceId = this.Faces[0].FaceId;
				if (remainingFaces[i].DisplayFaceList.Count == 0)
				{
					remainingFaces[i].BuildDisplayFace();
				}
				newFaces.Add(remainingFaces[i]);
				// With two groups only union attaches the faces to solid; for other operations
				// they are reported in newFaces only.
				if (operation == BooleanOperation2.Union)
				{
					remainingFaces[i].OwnerSolid = solid;
					solid.AddFace(remainingFaces[i]);
				}
			}
			return true;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void MarkOverlappingFaces(FaceGroup group, FaceGroup otherGroup, sd3dSolid first, sd3dSolid second, sd3dSolid result, BooleanOperation2 operation)
		{
			for (int i = 0; i < group.Faces.Count; i++)
			{
				sd3dFace face = group.Faces[i];
				Point3DRat point = face.VertexList[0].rationalPoint;
				for (int j = 0; j < otherGroup.Faces.Count; j++)
				{
					sd3dFace otherFace = otherGroup.Faces[j];
					if (otherFace.TriangleCount != 1000)
					{
						if (otherFace.DisplayFaceList.Count == 0)
						{
							otherFace.BuildDisplayFace();
						}
						// The outline is loaded again for each face of the group, so the matrix below
						// is applied to it once and not once more on every pass.
						if (otherFace.Intersections != null)
						{
							otherFace.Intersections.Loaded = false;
						}
						otherFace.EnsureIntersections();
						sdMatrixRat matrix = new sdMatrixRat();
						sdMath.BuildRationalAxisMatrix(otherFace.GetRationalNormal(), matrix);
						matrix = matrix.Inverse();
						otherFace.TransformBy(matrix);
						Point3DRat p = point;
						matrix.TransFormPts(ref p);
						if (otherFace.Intersections.ClassifyPoint(p) == 1)
						{
							face.TriangleCount = 1000;
							otherFace.AddHole(face);
							// The outline now includes the new hole, so it is marked to be loaded
							// again before it is next used.
							otherFace.Intersections.Loaded = false;
							break;
						}
					}
				}
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void ClearFaces()
		{
			this.Faces.Clear();
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		static FaceSplitter()
		{
			// This runs once, before the type is first used. If LicenseManager.Validate throws,
			// type initialization fails and the class cannot be used.
			LicenseManager.Validate(typeof(FaceSplitter));
		}
	}
}
