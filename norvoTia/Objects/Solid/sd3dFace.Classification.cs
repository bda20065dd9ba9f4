/*
 * Holds a face's links to its vertices and edge uses, tests points against the face inside a 2D
 * frame built from its plane normal, and decides which side of another solid the face lies on
 * during a boolean operation between solids. AddVertex and AddEdge set both directions of each
 * link, and DetachFromVertices and DetachFromEdges undo the far side. Point tests map the vertices
 * and the point through the inverse of a matrix built from the normal, drop z, and classify in the
 * plane with PolygonRat. ProcessFace is the per-face step of the boolean pass. It uses
 * CheckEdgeCrossing and the edge-use onFace and intersect fields, then either moves the face to
 * the target solid through MarkForRemoval or repairs it.
 */
using App.Geometry.Splitting;
using norvoTia.External.Rendering;
using norvoTia.Objects;
using norvoTia.sdGeometry;
using Mathematics.RationalNumbers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace norvoTia.Objects.Solid
{
	public partial class sd3dFace
	{
		/// <summary>
		/// Picks three consecutive corners around a local top vertex of the face outline, for
		/// FindInteriorPoint to pass to NormalSolid. The vertices are taken into the local frame,
		/// flattened, stripped of collinear points, lifted back to one height, and the chosen
		/// triple is mapped back with toWorld. Any exception yields a new three-element array whose
		/// elements were never assigned.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal Point3DRat[] ProjectVertices(sdMatrixRat toWorld, sdMatrixRat toLocal, List<sd3dVertex> vertices)
		{
			Point3DRat[] result;
			try
			{
				Point3DRatList points = new Point3DRatList();
				for (int i = 0; i < vertices.Count; i++)
				{
					points.Add(vertices[i].rationalPoint);
				}
				// The list is transformed in place. Only the first point's local z is kept, and
				// every rebuilt point is placed at that height.
				toLocal.TransFormPts(points, points.Count);
				Rational planeZ = (Rational)0;
				if (points.Count > 0)
				{
					planeZ = points[0].z;
				}
				int topIndex = 0;
				Rational topY = new Rational(-999999.0);
				PolygonRat polygon = new PolygonRat();
				for (int j = 0; j < points.Count; j++)
				{
					polygon.Add(points[j].To2DRat);
				}
				// Removing collinear points keeps the middle corner a real turn, so the three
				// returned points span a triangle rather than a straight line.
				polygon.RemoveStraightRedundantPts();
				points.Clear();
				for (int k = 0; k < polygon.profile.Count; k++)
				{
					points.Add(new Point3DRat(polygon.profile[k].x, polygon.profile[k].y, planeZ));
				}
				// If simplification left no points, the original vertex positions are used
				// instead, without the toLocal transform.
				if (points.Count == 0)
				{
					for (int l = 0; l < vertices.Count; l++)
					{
						points.Add(vertices[l].rationalPoint);
					}
				}
				if (points.Count == 0)
				{
					Point3DRat[] emptyPoints = new Point3DRat[3];
					result = emptyPoints;
					return result;
				}
				// A vertex is taken only if its y exceeds the best so far and is no lower than
				// both neighbours, with wrap-around through the modulo. For y values [0, 2, 5, 3]
				// the scan starts at topY 0 and tests index 1: 2 is below its next neighbour 5, so
				// it fails. Index 2 passes with 2 ≤ 5 ≥ 3, and index 3 fails because 3 is not
				// above 5. The result is topIndex 2, with corners 1, 2 and 3.
				topY = points[0].y;
				for (int m = 0; m < points.Count; m++)
				{
					if (m == 0)
					{
						if (points[m].y > topY && IsLessOrEqual(points[points.Count - 1].y, points[m].y) && points[m].y >= points[(m + 1) % points.Count].y)
						{
							topIndex = m;
							topY = points[m].y;
						}
					}
					else if (points[m].y > topY && IsLessOrEqual(points[m - 1].y, points[m].y) && points[m].y >= points[(m + 1) % points.Count].y)
					{
						topIndex = m;
						topY = points[m].y;
					}
				}
				Point3DRat[] corner = new Point3DRat[3];
				// At index 0 the previous corner wraps around to the last point.
				if (topIndex == 0)
				{
					corner[0] = points[points.Count - 1];
					corner[1] = points[topIndex];
					corner[2] = points[(topIndex + 1) % points.Count];
				}
				else
				{
					corner[0] = points[topIndex - 1];
					corner[1] = points[topIndex];
					corner[2] = points[(topIndex + 1) % points.Count];
				}
				toWorld.TransFormPts(corner);
				result = corner;
			}
			catch (Exception)
			{
				Point3DRat[] emptyPoints = new Point3DRat[3];
				result = emptyPoints;
			}
			return result;
		}

		/// <summary>
		/// Builds a frame from the given normal, uses its inverse as the local transform, and hands
		/// the three corners from ProjectVertices to NormalSolid.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal Point3DRat FindInteriorPoint(List<sd3dVertex> vertices, Point3DRat normal)
		{
			sdMatrixRat toWorld = new sdMatrixRat();
			sdMath.BuildRationalAxisMatrix(normal, toWorld);
			sdMatrixRat toLocal = toWorld.Inverse();
			Point3DRat[] corner = this.ProjectVertices(toWorld, toLocal, vertices);
			return sdMath.NormalSolid(corner);
		}

		/// <summary>
		/// Each edge use releases its references, but EdgePointers2 keeps its entries. VertexList
		/// is emptied without telling the vertices; DetachFromVertices is what removes this face
		/// from them.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void ClearEdges()
		{
			for (int i = 0; i < this.EdgePointers2.Count; i++)
			{
				this.EdgePointers2[i].ReleaseReferences();
			}
			this.VertexList.Clear();
		}

		/// <summary>
		/// Keeps the link two-way so the vertex also lists this face.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void AddVertex(sd3dVertex vertex)
		{
			this.VertexList.Add(vertex);
			vertex.AddFace(this);
		}

		/// <summary>
		/// Creates an oriented edge use that starts with the edge's intersect code and onFace
		/// cleared. The face is also registered on the edge, so the edge's FacePointers list it;
		/// CheckEdgeCrossing reads that list later.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal sd3dEdgePointer AddEdge(sd3dEdge edge, bool forward)
		{
			sd3dEdgePointer edgePointer = new sd3dEdgePointer(edge, forward);
			this.EdgePointers2.Add(edgePointer);
			edgePointer.intersect = edge.intersect;
			edgePointer.onFace = false;
			edge.AddFacePointer(this, forward);
			return edgePointer;
		}

		/// <summary>
		/// Matches by reference and removes only the first match. The edge's own face pointer is
		/// left untouched.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void RemoveEdgeUse(sd3dEdgePointer edgePointer)
		{
			for (int i = 0; i < this.EdgePointers2.Count; i++)
			{
				if (this.EdgePointers2[i] == edgePointer)
				{
					this.EdgePointers2.RemoveAt(i);
					break;
				}
			}
		}

		/// <summary>
		/// Only the owning solid's face list changes; links to edges and vertices stay.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void Detach()
		{
			this.OwnerSolid.RemoveFace(this);
		}

		/// <summary>
		/// Returns the far end of the first edge use that touches vertex and is not on
		/// excludedEdge. A match on the edge's first stored vertex returns the use's end vertex,
		/// and a match on the second returns its start vertex. foundPointer is left unchanged when
		/// null is returned.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal sd3dVertex FindNeighborVertex(sd3dVertex vertex, sd3dEdge excludedEdge, ref sd3dEdgePointer foundPointer)
		{
			for (int i = 0; i < this.EdgePointers2.Count; i++)
			{
				if (this.EdgePointers2[i].GetEdge().Vertices[0] == vertex && this.EdgePointers2[i].GetEdge() != excludedEdge)
				{
					foundPointer = this.EdgePointers2[i];
					return this.EdgePointers2[i].GetEdgeEndVertex();
				}
				if (this.EdgePointers2[i].GetEdge().Vertices[1] == vertex && this.EdgePointers2[i].GetEdge() != excludedEdge)
				{
					foundPointer = this.EdgePointers2[i];
					return this.EdgePointers2[i].GetEdgeStartVertex();
				}
			}
			return null;
		}

		/// <summary>
		/// Collects the far ends of every matching edge use, not just the first. foundPointer ends
		/// up holding the last match.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal List<sd3dVertex> FindNeighborVertices(sd3dVertex vertex, sd3dEdge excludedEdge, ref sd3dEdgePointer foundPointer)
		{
			List<sd3dVertex> neighbors = new List<sd3dVertex>();
			for (int i = 0; i < this.EdgePointers2.Count; i++)
			{
				if (this.EdgePointers2[i].GetEdge().Vertices[0] == vertex && this.EdgePointers2[i].GetEdge() != excludedEdge)
				{
					foundPointer = this.EdgePointers2[i];
					neighbors.Add(this.EdgePointers2[i].GetEdgeEndVertex());
				}
				else if (this.EdgePointers2[i].GetEdge().Vertices[1] == vertex && this.EdgePointers2[i].GetEdge() != excludedEdge)
				{
					foundPointer = this.EdgePointers2[i];
					neighbors.Add(this.EdgePointers2[i].GetEdgeStartVertex());
				}
			}
			return neighbors;
		}

		/// <summary>
		/// Undoes the edge side of AddEdge; this face's own EdgePointers2 is not emptied.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void DetachFromEdges()
		{
			for (int i = 0; i < this.EdgePointers2.Count; i++)
			{
				this.EdgePointers2[i].GetEdge().RemoveFacePointer(this);
			}
		}

		/// <summary>
		/// Undoes the vertex side of AddVertex; VertexList itself is kept.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void DetachFromVertices()
		{
			for (int i = 0; i < this.VertexList.Count; i++)
			{
				this.VertexList[i].RemoveFace(this);
			}
		}

		/// <summary>
		/// Each display face is drawn as one polygon in double precision. Every polygon uses this
		/// face's rational normal reversed and the same four-value float array.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void Draw(IRenderer renderer)
		{
			for (int i = 0; i < this.DisplayFaceList.Count; i++)
			{
				Point3DList points = new Point3DList();
				for (int j = 0; j < this.DisplayFaceList[i].VertexList.Count; j++)
				{
					points.Add(this.DisplayFaceList[i].VertexList[j].rationalPoint.To3D);
				}
				renderer.DrawPolygonEx(points, this.GetRationalNormal().InverseVec().To3D, new float[]
				{
					1f,
					1f,
					0f,
					0f
				});
			}
		}

		/// <summary>
		/// Compares edges by identity. FindConnectedEdge instead matches by coordinates.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool ContainsEdge2(sd3dEdge edge)
		{
			for (int i = 0; i < this.EdgePointers2.Count; i++)
			{
				if (this.EdgePointers2[i].GetEdge() == edge)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Clears onFace on every edge use; HasUnmarkedEdgeUse later reads that flag.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void ResetEdgeUseFlags()
		{
			for (int i = 0; i < this.EdgePointers2.Count; i++)
			{
				this.EdgePointers2[i].onFace = false;
			}
		}

		/// <summary>
		/// Uses the same projection as ClassifyPoint, but returns true only for IN. Points classed
		/// ON or OUT give false.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool IsPointOutside(Point3DRat point)
		{
			sdMatrixRat toWorld = new sdMatrixRat();
			sdMath.BuildRationalAxisMatrix(this.Plane2.normal(), toWorld);
			sdMatrixRat toLocal = toWorld.Inverse();
			toLocal.TransFormPts(ref point);
			Point3DRatList points = new Point3DRatList();
			for (int i = 0; i < this.VertexList.Count; i++)
			{
				points.Add(this.VertexList[i].rationalPoint);
			}
			toLocal.TransFormPts(points._array);
			PolygonRat polygon = new PolygonRat();
			for (int i = 0; i < points.Count; i++)
			{
				polygon.profile.Add(points[i].To2DRat);
			}
			return polygon.InsidePolygon(point.To2DRat) == PolygonContainSts.IN;
		}

		/// <summary>
		/// z is dropped after the transform, so a point off the plane is classed by its projection.
		/// IsPointInFace checks the plane first for that reason.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal PolygonContainSts ClassifyPoint(Point3DRat point)
		{
			sdMatrixRat toWorld = new sdMatrixRat();
			sdMath.BuildRationalAxisMatrix(this.Plane2.normal(), toWorld);
			sdMatrixRat toLocal = toWorld.Inverse();
			toLocal.TransFormPts(ref point);
			Point3DRatList points = new Point3DRatList();
			for (int i = 0; i < this.VertexList.Count; i++)
			{
				points.Add(this.VertexList[i].rationalPoint);
			}
			toLocal.TransFormPts(points._array);
			PolygonRat polygon = new PolygonRat();
			for (int i = 0; i < points.Count; i++)
			{
				polygon.profile.Add(points[i].To2DRat);
			}
			return polygon.InsidePolygon(point.To2DRat);
		}

		/// <summary>
		/// Returns true when the face has no edge uses, since zero marked equals zero total.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool AllEdgesMarked()
		{
			int markedCount = 0;
			for (int i = 0; i < this.EdgePointers2.Count; i++)
			{
				if (this.EdgePointers2[i].GetEdge().Marked)
				{
					markedCount++;
				}
			}
			return this.EdgePointers2.Count == markedCount;
		}

		/// <summary>
		/// For each edge use, gathers the face uses on its edge whose face comes from a different,
		/// non-deleted solid. The first edge with an even, nonzero count settles the answer through
		/// IsVisibleFrom, using the use's second vertex minus its first as the direction. For
		/// example, a count of 2 or 4 decides, while 0, 1 or 3 moves on to the next edge. If no
		/// edge decides, decided stays false and false is returned.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool CheckEdgeCrossing(sd3dSolid solid, out bool decided)
		{
			decided = false;
			for (int i = 0; i < this.EdgePointers2.Count; i++)
			{
				sd3dEdgePointer edgePointer = this.EdgePointers2[i];
				List<sd3dFacePointer> otherFacePointers = new List<sd3dFacePointer>();
				for (int j = 0; j < edgePointer.GetEdge().FacePointers.Count; j++)
				{
					sd3dFace face = edgePointer.GetEdge().FacePointers[j].GetFace();
					if (!(face.SourceSolid == null) && face.SourceSolid != solid && face.SourceSolid.Kind != sd3dSolid.EnumStatus.Deleted)
					{
						otherFacePointers.Add(edgePointer.GetEdge().FacePointers[j]);
					}
				}
				if (otherFacePointers.Count >= 2 && otherFacePointers.Count % 2 == 0)
				{
					decided = true;
					sd3dEdge edge = edgePointer.GetEdge();
					Point3DRat direction = edgePointer.SecondVertex().rationalPoint - edgePointer.FirstVertex().rationalPoint;
					bool result = edge.IsVisibleFrom(this, otherFacePointers, direction);
					return result;
				}
			}
			return false;
		}

		/// <summary>
		/// Applies the same filter as CheckEdgeCrossing, but reads the edge's FacePointerSnapshot
		/// instead of its live FacePointers.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal List<sd3dFacePointer> GetValidFaceUses(sd3dEdge edge, sd3dSolid solid)
		{
			List<sd3dFacePointer> validUses = new List<sd3dFacePointer>();
			for (int i = 0; i < edge.FacePointerSnapshot.Count; i++)
			{
				sd3dFace face = edge.FacePointerSnapshot[i].GetFace();
				if (!(face.SourceSolid == null) && face.SourceSolid != solid && face.SourceSolid.Kind != sd3dSolid.EnumStatus.Deleted)
				{
					validUses.Add(edge.FacePointerSnapshot[i]);
				}
			}
			return validUses;
		}

		/// <summary>
		/// Matches by equal coordinates, not identity, so it can find this face's copy of an edge
		/// taken from another face. Any exception thrown by the comparison is swallowed, and that
		/// edge is skipped.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal sd3dEdge FindConnectedEdge(sd3dEdgePointer edgePointer)
		{
			for (int i = 0; i < this.EdgePointers2.Count; i++)
			{
				try
				{
					if (edgePointer.GetEdge().HasEqualCoordinates(this.EdgePointers2[i].GetEdge()))
					{
						return this.EdgePointers2[i].GetEdge();
					}
				}
				catch
				{
				}
			}
			return null;
		}

		/// <summary>
		/// Looks for intersect code 2, the same code that IsOnOuterSide and
		/// AreIntersectionVerticesOutside test.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool HasIntersectingEdge()
		{
			for (int i = 0; i < this.EdgePointers2.Count; i++)
			{
				if (this.EdgePointers2[i].intersect == 2)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Tries three tests in order, and the first one that decides wins. The first is
		/// CheckEdgeCrossing on this face's own edges. The second finds the coordinate-equal edge
		/// on the hf face of the first code-2 edge use, then applies the same even-count
		/// IsVisibleFrom test there. The last is a geometric fallback that uses that same edge use.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool IsOnOuterSide(sd3dFace otherFace)
		{
			bool decided;
			bool result = this.CheckEdgeCrossing(this.SourceSolid, out decided);
			if (decided)
			{
				return result;
			}
			sd3dEdgePointer intersectingPointer = null;
			for (int i = 0; i < this.EdgePointers2.Count; i++)
			{
				sd3dEdgePointer edgePointer = this.EdgePointers2[i];
				// Only the first code-2 edge use whose edge code is neither 5 nor 6 is kept,
				// because the null check stops later replacements.
				if (intersectingPointer == null && edgePointer.intersect == 2 && edgePointer.GetEdge().intersect != 6 && edgePointer.GetEdge().intersect != 5)
				{
					intersectingPointer = edgePointer;
				}
			}
			if (intersectingPointer != null && intersectingPointer.hf != null)
			{
				sd3dEdge connectedEdge = intersectingPointer.hf.FindConnectedEdge(intersectingPointer);
				if (connectedEdge != null)
				{
					List<sd3dFacePointer> validUses = new List<sd3dFacePointer>();
					validUses = this.GetValidFaceUses(connectedEdge, this.SourceSolid);
					if (validUses.Count >= 2 && validUses.Count % 2 == 0)
					{
						decided = true;
						result = connectedEdge.IsVisibleFrom(this, validUses, intersectingPointer.SecondVertex().rationalPoint - intersectingPointer.FirstVertex().rationalPoint);
						return result;
					}
				}
			}
			if (intersectingPointer != null)
			{
				// When the owning solid needs repair and the edge use has its other face, the test
				// switches to whether the other solid contains this face's centroid, taken in the
				// other face's frame.
				if (this.SourceSolid.needsRepair && intersectingPointer.hf != null)
				{
					Point3DRat[] transformed = this.GetTransformedVertices(otherFace.ForwardMatrix, otherFace.InverseMatrix);
					Point3DRat center = this.AveragePoint(transformed);
					if (intersectingPointer.hf.SourceSolid.IsContain(center))
					{
						return true;
					}
					return false;
				}
				else if (intersectingPointer.hf != null)
				{
					// The vector from the edge's end and start is crossed with this face's normal,
					// giving a direction within this face's plane. Its dot product with the other
					// face's normal gives the result: true for a negative dot, or for a positive
					// dot when the edge code is 6 or the use code is 3. A zero dot always gives
					// false.
					Point3DRat start = intersectingPointer.FirstVertex().rationalPoint;
					Point3DRat end = intersectingPointer.SecondVertex().rationalPoint;
					Point3DRat otherNormal = intersectingPointer.hf.GetRationalNormal();
					Point3DRat side = sdMath.Vector(end, start);
					side = sdMath.CrossProduct(side, this.GetRationalNormal());
					Rational dot = sdMath.Dot(otherNormal, side);
					if (intersectingPointer.GetEdge().intersect == 6 || intersectingPointer.intersect == 3)
					{
						if (dot > (Rational)0)
						{
							return true;
						}
					}
					else if (dot < (Rational)0)
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Sums the points and divides by their count; for (0,0,0) and (2,4,6) this gives (1,2,3).
		/// Any exception is swallowed, and whatever average holds at that moment is returned. A
		/// null array, for example, returns the origin.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal Point3DRat AveragePoint(Point3DRat[] points)
		{
			Point3DRat average = new Point3DRat((Rational)0, (Rational)0, (Rational)0);
			try
			{
				decimal count = points.Length;
				for (int i = 0; i < (int)count; i++)
				{
					average += points[i];
				}
				average /= (Rational)count;
			}
			catch
			{
			}
			return average;
		}

		/// <summary>
		/// Looks only at edges marked Visited. A code-2 edge use is tested against whichever of
		/// solidA or solidB is not this face's source solid; if the source solid is neither of
		/// them, solidA is used. Other edge uses are tested against the source solid. Any
		/// intersection endpoint found inside an opposing face returns false at once. Otherwise the
		/// result says whether any opposing face was found at all.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool AreIntersectionVerticesOutside(sd3dSolid solidA, sd3dSolid solidB)
		{
			sd3dSolid testSolid = null;
			bool faceFound = false;
			for (int i = 0; i < this.EdgePointers2.Count; i++)
			{
				if (this.EdgePointers2[i].GetEdge().Visited)
				{
					if (this.EdgePointers2[i].intersect == 2)
					{
						if (SourceSolid == solidA)
						{
							testSolid = solidB;
						}
						else
						{
							testSolid = solidA;
						}
					}
					else
					{
						testSolid = this.SourceSolid;
					}
					sd3dEdge edge = this.EdgePointers2[i].GetEdge();
					sd3dVertex vertex = null;
					if (edge.Vertices[0].Intersect)
					{
						vertex = edge.Vertices[0];
						if (this.IsInsideOpposingFace(vertex, edge, testSolid, ref faceFound))
						{
							return false;
						}
					}
					if (edge.Vertices[1].Intersect)
					{
						vertex = edge.Vertices[1];
						if (this.IsInsideOpposingFace(vertex, edge, testSolid, ref faceFound))
						{
							return false;
						}
					}
				}
			}
			return faceFound;
		}

		/// <summary>
		/// Looks around vertex along the edge direction for a face of the given solid. faceFound is
		/// only ever set to true, so it accumulates across calls. The result is true when the edge
		/// midpoint is on that face's plane (side 0, as IsOnPlane reads it) or on any side other
		/// than -1.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool IsInsideOpposingFace(sd3dVertex vertex, sd3dEdge edge, sd3dSolid solid, ref bool faceFound)
		{
			if (vertex != null)
			{
				sd3dFace otherFace = vertex.FindOtherFace(edge.GetDirectionVector(), solid, null);
				if (otherFace != null)
				{
					faceFound = true;
					if (otherFace.GetSideOf(edge.Vertices[0].rationalPoint.midPoint(edge.Vertices[1].rationalPoint)) != -1)
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// IsClipped makes repeat calls return early, so the face is never added to the target
		/// twice. OwnerSolid is not changed here.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void MarkForRemoval(sd3dSolid targetSolid)
		{
			if (this.IsClipped)
			{
				return;
			}
			this.IsClipped = true;
			this.IsFlagged = true;
			this.OwnerSolid.RemoveFace(this);
			targetSolid.AddFace(this);
		}

		/// <summary>
		/// Every vertex and both ends of every use in EdgePointers2 and EdgePointers must lie on
		/// the plane. A face with all three lists empty counts as on its plane.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool IsOnPlane()
		{
			for (int i = 0; i < this.VertexList.Count; i++)
			{
				if (this.GetSideOf(this.VertexList[i].rationalPoint) != 0)
				{
					return false;
				}
			}
			for (int i = 0; i < this.EdgePointers2.Count; i++)
			{
				if (this.GetSideOf(this.EdgePointers2[i].VertexList[0].rationalPoint) != 0)
				{
					return false;
				}
				if (this.GetSideOf(this.EdgePointers2[i].VertexList[1].rationalPoint) != 0)
				{
					return false;
				}
			}
			for (int i = 0; i < this.EdgePointers.Count; i++)
			{
				if (this.GetSideOf(this.EdgePointers[i].VertexList[0].rationalPoint) != 0)
				{
					return false;
				}
				if (this.GetSideOf(this.EdgePointers[i].VertexList[1].rationalPoint) != 0)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Requires the point to lie exactly on the plane. After that, ON counts as inside as well
		/// as IN.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool IsPointInFace(Point3DRat point)
		{
			int side = this.GetSideOf(point);
			if (side != 0)
			{
				return false;
			}
			return this.ClassifyPoint(point) != PolygonContainSts.OUT;
		}

		/// <summary>
		/// A vertex's degree counts only the uses that start at it. For uses A→B, A→C and B→A with
		/// degree 1, A counts 2 and is returned, while B counts 1 and C counts 0. The membership
		/// checks on lists make the cost quadratic in the number of uses.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static List<sd3dVertex> FindVerticesAboveDegree(List<sd3dEdgePointer> edgePointers, int degree)
		{
			List<sd3dVertex> highDegreeVertices = new List<sd3dVertex>();
			List<sd3dVertex> distinctVertices = new List<sd3dVertex>();
			for (int i = 0; i < edgePointers.Count; i++)
			{
				if (!distinctVertices.Contains(edgePointers[i].FirstVertex()))
				{
					distinctVertices.Add(edgePointers[i].FirstVertex());
				}
				if (!distinctVertices.Contains(edgePointers[i].SecondVertex()))
				{
					distinctVertices.Add(edgePointers[i].SecondVertex());
				}
			}
			for (int i = 0; i < distinctVertices.Count; i++)
			{
				int count = 0;
				for (int j = 0; j < edgePointers.Count; j++)
				{
					if (edgePointers[j].FirstVertex() == distinctVertices[i])
					{
						count++;
					}
				}
				if (count > degree)
				{
					highDegreeVertices.Add(distinctVertices[i]);
				}
			}
			return highDegreeVertices;
		}

		/// <summary>
		/// Extra uses count toward degree but are never moved. The passed list is reordered in
		/// place and returned. Because the scan runs backward, moved uses end up reversed at the
		/// tail: for [u0, u1, u2] where u0 and u2 start at a high-degree vertex, the result is [u1,
		/// u2, u0].
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static List<sd3dEdgePointer> MergeEdgeUses(List<sd3dEdgePointer> edgePointers, int degree, List<sd3dEdgePointer> extraEdgePointers)
		{
			List<sd3dEdgePointer> allEdgePointers = new List<sd3dEdgePointer>();
			allEdgePointers.AddRange(edgePointers);
			if (extraEdgePointers != null)
			{
				allEdgePointers.AddRange(extraEdgePointers);
			}
			List<sd3dEdgePointer> moved = new List<sd3dEdgePointer>();
			List<sd3dVertex> highDegreeVertices = FindVerticesAboveDegree(allEdgePointers, degree);
			for (int i = edgePointers.Count - 1; i >= 0; i--)
			{
				if (highDegreeVertices.Contains(edgePointers[i].FirstVertex()))
				{
					moved.Add(edgePointers[i]);
					edgePointers.RemoveAt(i);
				}
			}
			edgePointers.AddRange(moved);
			return edgePointers;
		}

		/// <summary>
		/// Writes only the x and y of each vertex of the first display face, with text and file
		/// path taken from the string table. It throws if DisplayFaceList is empty.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Print()
		{
			StreamWriter streamWriter = new StreamWriter(Resources.StringTable.GetString2(2124));
			streamWriter.WriteLine(Resources.StringTable.GetString2(2014));
			for (int i = 0; i < this.DisplayFaceList[0].VertexList.Count; i++)
			{
				Point3D point = this.DisplayFaceList[0].VertexList[i].ToPoint3D();
				streamWriter.WriteLine(Resources.StringTable.GetString2(2072) + point.x.ToString() + Resources.StringTable.GetString2(78) + point.y.ToString() + Resources.StringTable.GetString2(2114));
			}
			streamWriter.Close();
		}

		/// <summary>
		/// Checks the face passed in, not this one, for an edge use whose onFace flag is still
		/// cleared.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool HasUnmarkedEdgeUse(sd3dFace face)
		{
			for (int i = 0; i < face.EdgePointers2.Count; i++)
			{
				if (!face.EdgePointers2[i].onFace)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Returns true when the face was handled here. It returns false when the face still has
		/// uses in EdgePointers, leaving it to the caller.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool ProcessFace(sd3dSolid targetSolid, List<sd3dFace> keptFaces, BooleanOperations.BooleanOperation2 operation, FaceRegistry registry, sd3dSolid solidA, sd3dSolid solidB, List<sd3dFace> faces, ObjectListRat objects)
		{
			if (this.IsProcessed)
			{
				return true;
			}
			// A face with no edge uses is dropped for Subtract and Intersect and kept for any
			// other operation. It is then marked processed.
			if (this.EdgePointers2.Count == 0)
			{
				if (operation == BooleanOperations.BooleanOperation2.Subtract || operation == BooleanOperations.BooleanOperation2.Intersect)
				{
					this.OwnerSolid.RemoveFace(this);
					this.DetachFromEdges();
				}
				else
				{
					keptFaces.Add(this);
				}
				this.IsProcessed = true;
				return true;
			}
			if (this.EdgePointers.Count == 0)
			{
				// The face is flagged only when some edge is unmarked and IntersectionCount is -1.
				// A flag that is already set stays set.
				bool allMarked = this.AllEdgesMarked();
				if (!allMarked && this.IntersectionCount == -1)
				{
					this.IsFlagged = true;
				}
				// Before the remove-or-repair choice, a face with inner faces is looked up in the
				// registry, marked not inside, and has each edge use's s pointed at its owner.
				if (this.InnerFaces.Count > 0)
				{
					registry.GetBucket(this);
					this.IsInside = false;
					for (int i = 0; i < this.EdgePointers2.Count; i++)
					{
						this.EdgePointers2[i].s = this.OwnerSolid;
					}
					if (this.IsFlagged)
					{
						this.MarkForRemoval(targetSolid);
					}
					else
					{
						this.RepairFace();
					}
				}
				else
				{
					// A decided CheckEdgeCrossing result overrides the flag either way. A flagged
					// face records its old owner as SourceSolid, moves to targetSolid, and takes
					// it as OwnerSolid. RepairFace runs whether or not the face moved.
					bool decided;
					bool crossing = this.CheckEdgeCrossing(this.SourceSolid, out decided);
					if (decided)
					{
						this.IsFlagged = crossing;
					}
					if (this.IsFlagged)
					{
						this.SourceSolid = this.OwnerSolid;
						this.MarkForRemoval(targetSolid);
						this.OwnerSolid = targetSolid;
					}
					this.RepairFace();
				}
				return true;
			}
			// A face with remaining uses and inner faces is taken out of the registry before
			// returning false.
			if (this.InnerFaces.Count > 0)
			{
				registry.RemoveFace(this);
			}
			return false;
		}
	}
}
