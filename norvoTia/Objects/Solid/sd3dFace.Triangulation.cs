/*
 * Splits a planar face of a solid into triangles and supports that with edge-pointer filtering,
 * texture output, normal updates and apex lookup. The outline and holes are moved into the face's
 * plane frame by inverting an axis matrix built from the face normal, then handed to a polygon
 * triangulator. There are three paths. The double-precision path uses tolerances, the rational
 * path uses exact comparisons, and the point-list path returns rational corner points. They share
 * VertexList, DisplayFaceList, HoleList and Triangles. AppendTextureCoords and ToFace3dList read
 * Triangles while VertexList sits in the plane frame, and they move it back afterwards.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using norvoTia.External.Rendering;
using norvoTia.MeshIndex;
using norvoTia.sdGeometry;
using Mathematics.RationalNumbers;
using VertexTransforms;
using System.Runtime.CompilerServices;
using System.Linq;

namespace norvoTia.Objects.Solid
{
	public partial class sd3dFace
	{
		/// <summary>
		/// Keeps the first pointer for each distinct edge, in input order, with edges compared as
		/// dictionary keys. For example, pointers to edges A, B, A, C give A, B, C. The first pass
		/// seeds every edge with false. The second pass emits a pointer only while its edge is
		/// still false, then sets it to true.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal List<sd3dEdgePointer> FilterUniqueEdges(List<sd3dEdgePointer> pointers)
		{
			List<sd3dEdgePointer> result = new List<sd3dEdgePointer>();
			Dictionary<sd3dEdge, bool> added = new Dictionary<sd3dEdge, bool>();
			for (int i = 0;i<pointers.Count; i++)
			{
				if (!added.ContainsKey(pointers[i].GetEdge()))
				{
					added.Add(pointers[i].GetEdge(), false);
				}
			}
			for (int j = 0;j<pointers.Count; j++)
			{
				if (!added[pointers[j].GetEdge()])
				{
					result.Add(pointers[j]);
					added[pointers[j].GetEdge()] = true;
				}
			}
			return result;
		}

		/// <summary>
		/// Drops every pointer whose edge object occurs more than once, and drops all of its
		/// copies, not just the repeats. For example, A, B, A, C gives B, C. This removes edges
		/// that are walked in both directions within one loop. The test is O(n²) by reference. As a
		/// side effect, IsPaired is overwritten on every input pointer.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal List<sd3dEdgePointer> RemoveSharedEdgePointers(List<sd3dEdgePointer> pointers)
		{
			List<sd3dEdgePointer> result = new List<sd3dEdgePointer>();
			for (int i = 0;i<pointers.Count; i++)
			{
				// IsPaired lives on the pointer objects, so a value left by an earlier call would
				// otherwise survive and wrongly exclude a pointer.
				pointers[i].IsPaired = false;
			}
			for (int i = 0;i<pointers.Count; i++)
			{
				for (int j = i + 1;j<pointers.Count; j++)
				{
					if (ReferenceEquals(pointers[i].GetEdge(), pointers[j].GetEdge()))
					{
						pointers[i].IsPaired = true;
						pointers[j].IsPaired = true;
					}
				}
			}
			for (int k = 0;k<pointers.Count; k++)
			{
				if (!pointers[k].IsPaired)
				{
					result.Add(pointers[k]);
				}
			}
			return result;
		}

		/// <summary>
		/// Double-precision triangulation of the first display face and its holes into vertex-Id
		/// triangles. It returns an empty list in several cases: there is no display face, the
		/// outline has near-duplicate points, the outline has fewer than 3 points, the outline
		/// touches itself, or the triangulator reports failure.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private List<Triangle3d> TriangulateInPlane()
		{
			List<Triangle3d> triangles = new List<Triangle3d>();
			List<int> indices = new List<int>();
			Point3D normal = Normal;
			sdMatrix axisMatrix = new sdMatrix();
			sdMath.GetMatrixDxf(normal, axisMatrix);
			// The inverse takes world points into the frame built from the normal; the points are
			// then reduced to 2D with To2D.
			sdMatrix toPlane = axisMatrix.Inverse();
			List<Point2D> outline = new List<Point2D>();
			double tolerance = 1E-05;
			if (DisplayFaceList.Count == 0)
			{
				return triangles;
			}
			// Only the first display face is used as the outer boundary, and only its unshared
			// edges contribute corners.
			List<sd3dEdgePointer> pointers = RemoveSharedEdgePointers(DisplayFaceList[0].EdgePointers);
			for (int k = 0;k<pointers.Count; k++)
			{
				Point3D point = pointers[k].FirstVertex().ToPoint3D();
				toPlane.TransFormPts(ref point);
                // A point within 1E-05 of the last kept outline point is skipped, so a run of
                // coincident vertices collapses to one corner.
                if (k > 0)
                {
                    if (outline.Count != 0)
                    {
                        Point2D last = outline[outline.Count - 1];
                        if (!(last.Distance(point) > tolerance))
                        {
                            continue;
                        }
                    }
                    indices.Add(pointers[k].FirstVertex().Id);
                    outline.Add(point.To2D);
                }
                else
                {
                    // The first point is kept only if the ring does not already end on it, which
                    // avoids a closing duplicate. For a ring P0, P1, P2, P0' with P0' on P0, the
                    // outline becomes P1, P2, P0'.
                    var lastIndex = pointers.Count - 1;
                    Point3D lastPoint = pointers[lastIndex].FirstVertex().ToPoint3D();
                    if (lastPoint.Distance(pointers[0].FirstVertex().ToPoint3D()) > tolerance)
                    {
                        indices.Add(pointers[k].FirstVertex().Id);
                        outline.Add(point.To2D);
                    }
                }
            }
            // Holes follow the same skip rules on their own edge pointers. Hole Ids are appended
            // to indices after the outline Ids, and a hole is kept only if at least 3 points
            // survive.
            List<List<Point2D>> holes = new List<List<Point2D>>();
			for (int u = 0;u<HoleList.Count; u++)
			{
				List<sd3dEdgePointer> holePointers = RemoveSharedEdgePointers(HoleList[u].EdgePointers2);
				List<Point2D> hole = new List<Point2D>();
				for (int x = 0;x<holePointers.Count; x++)
				{
					Point3D holePoint = holePointers[x].FirstVertex().ToPoint3D();
					toPlane.TransFormPts(ref holePoint);

                    if (x > 0)
                    {
                        if (hole.Count != 0)
                        {
                            if (!(hole[hole.Count - 1].Distance(holePoint) > tolerance))
                            {
                                continue;
                            }
                        }
                        indices.Add(holePointers[x].FirstVertex().Id);
                        hole.Add(holePoint.To2D);
                    }
                    else
                    {
                        var lastHoleIndex = holePointers.Count - 1;
                        if (holePointers[lastHoleIndex].FirstVertex().ToPoint3D().Distance(holePointers[0].FirstVertex().ToPoint3D()) > tolerance)
                        {
                            indices.Add(holePointers[x].FirstVertex().Id);
                            hole.Add(holePoint.To2D);
                        }
                    }
                }

                if (hole.Count >= 3)
				{
					holes.Add(hole);
				}
			}
			int[] indexArray = new int[indices.Count];
			indexArray = indices.ToArray();
			// Since any near-duplicate returns here, the flag passed to TriangulateCore below is
			// always false when that call is reached.
			bool hasDuplicates = HasNearDuplicatePoints(outline);
			if (hasDuplicates)
			{
				return triangles;
			}
			if (outline.Count < 3)
			{
				return triangles;
			}
			Polygon polygon = new Polygon();
			polygon.profile.AddRange(outline);
			// An outline that touches itself within 1E-07 is rejected before triangulation.
			if (polygon.IsSelfTouching(1E-07))
			{
				return triangles;
			}
			bool succeeded = false;
			List<Face3dDecoy> faces = Polygon.TriangulateCore(true, holes, outline, indexArray, hasDuplicates, out succeeded);
			for (int ah = 0;ah<faces.Count; ah++)
			{
				triangles.Add(new Triangle3d(faces[ah].Index[0], faces[ah].Index[1], faces[ah].Index[2]));
			}
			// This counter counts four-point outlines even when the failure check below then
			// empties the result.
			if (outline.Count == 4)
			{
				Triangualtion4Counter++;
			}
			if (!succeeded)
			{
				triangles.Clear();
				return triangles;
			}
			return triangles;
		}

		/// <summary>
		/// Exact-arithmetic variant with no distance tolerance, so every unshared pointer's first
		/// vertex becomes an outline corner. Holes come from each hole's VertexList with no minimum
		/// size. Duplicates are passed on as a flag rather than causing a return, and there is no
		/// self-touch or success check.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private List<Triangle3d> TriangulateInPlaneRational()
		{
			List<Triangle3d> triangles = new List<Triangle3d>();
			List<int> indices = new List<int>();
			sdMatrixRat axisMatrix = new sdMatrixRat();
			sdMath.BuildRationalAxisMatrix(GetRationalNormal(), axisMatrix);
			sdMatrixRat toPlane = axisMatrix.Inverse();
			List<Point2DRat> outline = new List<Point2DRat>();
			if (DisplayFaceList.Count == 0)
			{
				return triangles;
			}
			List<sd3dEdgePointer> pointers = RemoveSharedEdgePointers(DisplayFaceList[0].EdgePointers);
			// An outline made only of shared edges leaves nothing to project, so the method
			// returns early.
			if (pointers.Count == 0)
			{
				return triangles;
			}
			for (int j = 0;j<pointers.Count; j++)
			{
				Point3DRat point = pointers[j].FirstVertex().rationalPoint;
				toPlane.TransFormPts(ref point);
				outline.Add(point.To2DRat);
				indices.Add(pointers[j].FirstVertex().Id);
			}
			PolygonsRat holes = new PolygonsRat();
			for (int m = 0;m<HoleList.Count; m++)
			{
				PolygonRat hole = new PolygonRat();
				for (int o = 0;o<HoleList[m].VertexList.Count; o++)
				{
					Point3DRat holePoint = HoleList[m].VertexList[o].rationalPoint;
					toPlane.TransFormPts(ref holePoint);
					hole.profile.Add(holePoint.To2DRat);
					indices.Add(HoleList[m].VertexList[o].Id);
				}
				holes.Add(hole);
			}
			int[] indexArray = new int[indices.Count];
			indexArray = indices.ToArray();
			bool hasDuplicates = HasDuplicatePoints(outline);
			if (outline.Count < 3)
			{
				return triangles;
			}
			List<Face3dDecoy> faces = PolygonRat.TriangulateWithHoles(true, holes, outline, indexArray, hasDuplicates);
			for (int t = 0;t<faces.Count; t++)
			{
				triangles.Add(new Triangle3d(faces[t].Index[0], faces[t].Index[1], faces[t].Index[2]));
			}
			if (outline.Count == 4)
			{
				Triangualtion4CounterR++;
			}
			return triangles;
		}

		/// <summary>
		/// Returns the face as triangles of rational points. A face with three or fewer vertices
		/// comes back as one list of its own vertices, even if there are fewer than 3. A NaN or
		/// near-zero normal gives an empty result. Any exception returns whatever triangles were
		/// already added.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal List<Point3DRatList> GetTriangulatedPolygons()
		{
			List<Point3DRatList> result = new List<Point3DRatList>();
			// A null OwnerSolid does not stop the method; only an owner with no vertices does.
			if (OwnerSolid != null && OwnerSolid.Vertices.Count == 0)
			{
				return result;
			}
			try
			{
				// Triangles is emptied here but not refilled by this method, so readers of
				// Triangles see an empty list afterwards.
				Triangles.Clear();
				if (VertexList.Count <= 3)
				{
					Point3DRatList single = new Point3DRatList();
					for (int c = 0;c<VertexList.Count; c++)
					{
						single.Add(VertexList[c].rationalPoint);
					}
					result.Add(single);
					return result;
				}
				List<Point2D> outline = new List<Point2D>();
				List<int> indices = new List<int>();
				sdMatrixRat axisMatrix = new sdMatrixRat();
				sdMath.BuildRationalAxisMatrix(GetRationalNormal(), axisMatrix);
				sdMatrixRat toPlane = axisMatrix.Inverse();
				if (double.IsNaN((double)GetRationalNormal().x) || double.IsNaN((double)GetRationalNormal().y) || double.IsNaN((double)GetRationalNormal().z) || VertexList.Count < 3 || Math.Abs((double)GetRationalNormal().Length()) < 1E-08)
				{
					return result;
				}
				for (int i = 0;i<DisplayFaceList[0].VertexList.Count; i++)
				{
					Point3DRat point = DisplayFaceList[0].VertexList[i].rationalPoint;
					toPlane.TransFormPts(ref point);
					outline.Add(new Point2D(point.To3D));
					// Outline indices are positions in DisplayFaceList[0].VertexList, so RealIndex
					// values below can index that list directly.
					indices.Add(i);
				}
				List<List<Point2D>> holes = new List<List<Point2D>>();
				for (int l = 0;l<HoleList.Count; l++)
				{
					Polygon hole = new Polygon();
					for (int n = 0;n<HoleList[l].VertexList.Count; n++)
					{
						Point3DRat holePoint = HoleList[l].VertexList[n].rationalPoint;
						toPlane.TransFormPts(ref holePoint);
						hole.profile.Add(new Point2D(holePoint.To3D));
						indices.Add(HoleList[l].VertexList[n].Id);
					}
					holes.Add(hole.profile);
				}
				int[] indexArray = new int[indices.Count];
				indexArray = indices.ToArray();
				// Duplicates are tested exactly on a rational projection, although the
				// triangulator receives double points.
				bool hasDuplicates = ProjectedFaceHasDuplicates();
				List<Face3dDecoy> faces = Polygon.TriangulateWithFlags(true, holes, outline, indexArray, hasDuplicates);
				if (faces.Count > 0)
				{
					// The first triangle's normal is compared exactly with the face normal. On any
					// mismatch, every face is reversed so the output winding follows the face.
					Point3DRat firstNormal = sdMath.NormalSolid(new Point3DRat[]
					{
						DisplayFaceList[0].VertexList[faces[0].RealIndex[0]].rationalPoint,
						DisplayFaceList[0].VertexList[faces[0].RealIndex[1]].rationalPoint,
						DisplayFaceList[0].VertexList[faces[0].RealIndex[2]].rationalPoint
					});
					bool reversed = false;
					if (!firstNormal.Equal(GetRationalNormal()))
					{
						reversed = true;
						for (int v = 0;v<faces.Count; v++)
						{
							faces[v].Reverse();
						}
					}
					for (int w = 0;w<faces.Count; w++)
					{
						Point3DRatList triangle = new Point3DRatList();
						// After Reverse, the corners are read from RealIndex positions 1 to 3
						// instead of 0 to 2.
						if (reversed)
						{
							triangle.Add(DisplayFaceList[0].VertexList[faces[w].RealIndex[1]].rationalPoint);
							triangle.Add(DisplayFaceList[0].VertexList[faces[w].RealIndex[2]].rationalPoint);
							triangle.Add(DisplayFaceList[0].VertexList[faces[w].RealIndex[3]].rationalPoint);
						}
						else
						{
							triangle.Add(DisplayFaceList[0].VertexList[faces[w].RealIndex[0]].rationalPoint);
							triangle.Add(DisplayFaceList[0].VertexList[faces[w].RealIndex[1]].rationalPoint);
							triangle.Add(DisplayFaceList[0].VertexList[faces[w].RealIndex[2]].rationalPoint);
						}
						result.Add(triangle);
					}
				}
				return result;
			}
			catch (Exception)
			{
				return result;
			}
		}

		/// <summary>
		/// Projects the first display face's vertices into the plane frame exactly and reports
		/// whether any two coincide.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool ProjectedFaceHasDuplicates()
		{
			List<Point2DRat> points = new List<Point2DRat>();
			sdMatrixRat axisMatrix = new sdMatrixRat();
			sdMath.BuildRationalAxisMatrix(GetRationalNormal(), axisMatrix);
			sdMatrixRat toPlane = axisMatrix.Inverse();
			for (int i = 0;i<DisplayFaceList[0].VertexList.Count; i++)
			{
				Point3DRat point = DisplayFaceList[0].VertexList[i].rationalPoint;
				toPlane.TransFormPts(ref point);
				points.Add(point.To2DRat);
			}
			return HasDuplicatePoints(points);
		}

		/// <summary>
		/// Compares every ordered pair, not just neighbours, so [a, b, a] returns true. An empty
		/// list or a single point returns false.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool HasDuplicatePoints(List<Point2DRat> points)
		{
			for (int i = 0;i<points.Count; i++)
			{
				for (int j = 0;j<points.Count; j++)
				{
					if (i != j && points[i].Equal(points[j]))
					{
						return true;
					}
				}
			}
			return false;
		}


		/// <summary>
		/// Checks each unordered pair once at 1E-10. On the outline, neighbours are already 1E-05
		/// apart, so this catches a boundary that revisits a point further along.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool HasNearDuplicatePoints(List<Point2D> points)
		{
			for (int i = 0;i<points.Count; i++)
			{
				for (int j = i + 1;j<points.Count; j++)
				{
					if (i != j && points[i].Equal(points[j], 1E-10))
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Appends two floats, X then Y, for each texture point of every stored triangle.
		/// VertexList is passed through toPlane before the texture step and through axisMatrix
		/// after it, the inverse pair, so the vertices end in the frame they started in. An
		/// exception in between skips the second transform.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void AppendTextureCoords(List<float> coords, double textureScale)
		{
			sdMatrixRat axisMatrix = new sdMatrixRat();
			sdMath.BuildRationalAxisMatrix(GetRationalNormal(), axisMatrix);
			sdMatrixRat toPlane = axisMatrix.Inverse();
			VertexTransforms.VertexTransformer.TransformParallel(VertexList, toPlane);
			for (int e = 0;e<Triangles.Count; e++)
			{
				Point2DList texture = new Point2DList();
				Triangles[e].CalTextureCoorEx(BoundsMax, BoundsMin, textureScale, OwnerSolid, texture);
				for (int g = 0;g<texture.Count; g++)
				{
					coords.Add((float)texture[g].X);
					coords.Add((float)texture[g].Y);
				}
			}
			VertexTransforms.VertexTransformer.TransformParallel(VertexList, axisMatrix);
		}

        /// <summary>
        /// Converts stored triangles to Face3d with 1-based indices. The first corner is repeated
        /// as a fourth, so RealIndex 0, 4, 5 gives 1, 5, 6, 1. Texture coordinates are computed
        /// only when textureScale is positive, and their first entry is repeated to match the
        /// fourth corner.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal List<Face3d> ToFace3dList(double textureScale)
		{
			sdMatrixRat axisMatrix = new sdMatrixRat();
			sdMath.BuildRationalAxisMatrix(GetRationalNormal(), axisMatrix);
			sdMatrixRat toPlane = axisMatrix.Inverse();
			VertexTransforms.VertexTransformer.TransformParallel(VertexList, toPlane);
			List<Face3d> faces = new List<Face3d>();
			for (int e = 0;e<Triangles.Count; e++)
			{
				Triangle3d triangle = Triangles[e];
				Face3d face = new Face3d(triangle.RealIndex[0] + 1, triangle.RealIndex[1] + 1, triangle.RealIndex[2] + 1, triangle.RealIndex[0] + 1);
				if (textureScale > 0.0)
				{
					Point2DList texture = new Point2DList();
					triangle.CalTextureCoorEx(BoundsMax, BoundsMin, textureScale, OwnerSolid, texture);
					face.textureCoords = new Point2DList();
					face.textureCoords.AddRange(texture);
					face.textureCoords.Add(texture[0]);
				}
				faces.Add(face);
			}
			VertexTransforms.VertexTransformer.TransformParallel(VertexList, axisMatrix);
			return faces;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal int GetPartIndex()
		{
			return FaceId;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void SetPartIndex(int index)
		{
			FaceId = index;
		}

		/// <summary>
		/// Registers this face on each edge in EdgePointers2, passing along the pointer's
		/// direction.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void AttachEdgesToFace()
		{
			for (int i = 0;i<EdgePointers2.Count; i++)
			{
				EdgePointers2[i].GetEdge().AddFacePointer(this, EdgePointers2[i].get_dir());
			}
		}

		/// <summary>
		/// The edge's intersect value is copied when the pointer is created, so later changes to
		/// the edge are not reflected in the pointer.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void AddEdgePointer(sd3dEdge edge, bool forward, bool marked)
		{
			sd3dEdgePointer pointer = new sd3dEdgePointer(edge, forward);
			EdgePointers2.Add(pointer);
			pointer.intersect = edge.intersect;
			pointer.onFace = marked;
		}

		/// <summary>
		/// Stops at the first pointer whose Replace succeeds, so any later pointer to oldEdge is
		/// left unchanged.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void MatchEdgePair(sd3dEdge oldEdge, sd3dEdge newEdge)
		{
			for (int i = 0;i<EdgePointers2.Count; i++)
			{
				if (EdgePointers2[i].Replace(oldEdge, newEdge))
				{
					return;
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void AddVertexUnique(sd3dVertex vertex)
		{
			if (!VertexList.Contains(vertex))
			{
				VertexList.Add(vertex);
			}
		}

		/// <summary>
		/// Returns true only when the vertex was inserted. The index must lie in 0 to Count, or
		/// List.Insert throws.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool InsertVertexUnique(sd3dVertex vertex, int index)
		{
			if (!VertexList.Contains(vertex))
			{
				VertexList.Insert(index, vertex);
				return true;
			}
			return false;
		}

		/// <summary>
		/// When colorByIntersection is true, edges are coloured by intersect code: 1 red, 2 green,
		/// 3 blue, anything else white. Otherwise the renderer's current colour is kept. Pointers
		/// in EdgePointers are drawn afterwards in black, or in blue when colouring by
		/// intersection.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void DrawEdgesAndHoles(IRenderer renderer, bool colorByIntersection)
		{
			for (int c = 0;c<EdgePointers2.Count; c++)
			{
				sd3dEdge edge = EdgePointers2[c].GetEdge();
				if (colorByIntersection)
				{
					if (edge.intersect == 1)
					{
						renderer.Set2DColor(1f, 0f, 0f, 0f);
					}
					else if (edge.intersect == 2)
					{
						renderer.Set2DColor(0f, 1f, 0f, 0f);
					}
					else if (edge.intersect == 3)
					{
						renderer.Set2DColor(0f, 0f, 1f, 0f);
					}
					else
					{
						renderer.Set2DColor(1f, 1f, 1f, 0f);
					}
				}
				edge.DrawEdge(renderer);
			}
			if (EdgePointers != null)
			{
				for (int e = 0;e<EdgePointers.Count; e++)
				{
					if (!colorByIntersection)
					{
						renderer.Set2DColor(0f, 0f, 0f, 0f);
					}
					else
					{
						renderer.Set2DColor(0f, 0f, 1f, 0f);
					}
					EdgePointers[e].GetEdge().DrawEdge(renderer);
				}
			}
		}

		/// <summary>
		/// With exactly three candidate vertices, returns their normal inverted; any other count
		/// gives +Z.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal Point3D ComputeCornerNormal()
		{
			if (CandidateVertices.Count == 3)
			{
				return sdMath.Normal(new Point3D[]
				{
					CandidateVertices[0].Point,
					CandidateVertices[1].Point,
					CandidateVertices[2].Point
				}).InverseVec();
			}
			Point3D result = Point3D.UnitZ;
			return result;
		}

		/// <summary>
		/// Sets the plane from the first three vertices; with fewer than 3 vertices the plane is
		/// left unchanged.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void UpdateNormal()
		{
			if (VertexList.Count < 3)
			{
				return;
			}
			Point3DRat[] points = new Point3DRat[3];
			points[0] = VertexList[0].rationalPoint;
			points[1] = VertexList[1].rationalPoint;
			points[2] = VertexList[2].rationalPoint;
			SetPlane(points);
		}

		/// <summary>
		/// indices must hold at least three valid positions into VertexList.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void UpdateNormalFromIndices(List<int> indices)
		{
			Point3DRat[] points = new Point3DRat[3];
			points[0] = VertexList[indices[0]].rationalPoint;
			points[1] = VertexList[indices[1]].rationalPoint;
			points[2] = VertexList[indices[2]].rationalPoint;
			SetPlane(points);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal Point3DRat[] GetTransformedVertices(sdMatrixRat matrix, sdMatrixRat inverseMatrix)
		{
			return ProjectVertices(matrix, inverseMatrix, VertexList);
		}

		/// <summary>
		/// Moves the vertices into the plane frame with inverseMatrix, removes redundant collinear
		/// points, and returns the previous, apex and next positions, wrapping around. The apex is
		/// the highest y whose neighbours are not higher. With y values 0, 2, 5, 1 it returns 1, 2,
		/// 3. Because maxY starts at points[0].y and the test is strict, point 0 is never chosen by
		/// the loop and serves only as the default. Any exception gives an empty list.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal List<int> FindApexIndices(sdMatrixRat matrix, sdMatrixRat inverseMatrix, List<sd3dVertex> vertices)
		{
			try
			{
				Point3DRatList points = new Point3DRatList();
				for (int e = 0;e<vertices.Count; e++)
				{
					points.Add(vertices[e].rationalPoint);
				}
				inverseMatrix.TransFormPts(points, points.Count);
				Rational planeZ = (Rational)0;
				if (points.Count > 0)
				{
					// Every rebuilt point uses the first point's z, which assumes the transformed
					// face is flat.
					planeZ = points[0].z;
				}
				int apex = 0;
				Rational maxY = new Rational(-999999.0);
				PolygonRat polygon = new PolygonRat();
				for (int k = 0;k<points.Count; k++)
				{
					polygon.Add(points[k].To2DRat);
				}
				polygon.RemoveStraightRedundantPts();
				points.Clear();
				for (int l = 0;l<polygon.profile.Count; l++)
				{
					points.Add(new Point3DRat(polygon.profile[l].x, polygon.profile[l].y, planeZ));
				}
				// If the simplification removes every point, the untransformed world points are
				// used instead.
				if (points.Count == 0)
				{
					for (int m = 0;m<vertices.Count; m++)
					{
						points.Add(vertices[m].rationalPoint);
					}
				}
				if (points.Count == 0)
				{
					List<int> empty = new List<int>();
					return empty;
				}
				maxY = points[0].y;
				for (int o = 0;o<points.Count; o++)
				{
					if (o == 0)
					{
						if (points[o].y > maxY && IsLessOrEqual(points[points.Count - 1].y, points[o].y) && points[o].y >= points[(o + 1) % points.Count].y)
						{
							apex = o;
							maxY = points[o].y;
						}
					}
					else if (points[o].y > maxY && IsLessOrEqual(points[o - 1].y, points[o].y) && points[o].y >= points[(o + 1) % points.Count].y)
					{
						apex = o;
						maxY = points[o].y;
					}
				}
				List<int> result = new List<int>();
				// Position 0 wraps to the last point for its predecessor. A single point yields 0,
				// 0, 0.
				if (apex == 0)
				{
					result.Add(points.Count - 1);
					result.Add(apex);
					result.Add((apex + 1) % points.Count);
				}
				else
				{
					result.Add(apex - 1);
					result.Add(apex);
					result.Add((apex + 1) % points.Count);
				}
				return result;
			}
			catch (Exception)
			{
				List<int> empty = new List<int>();
				return empty;
			}
		}
	}
}
