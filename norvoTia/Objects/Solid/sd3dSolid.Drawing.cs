/*
 * Computes screen extents and builds and draws the render data of a polygon solid made of
 * Vertices, Edges, Faces and Triangles. BuildMeshBuffers flattens Triangles into float and index
 * arrays: corner positions in normals, edge index pairs in indexBuffer, corner indices in
 * heightIndices and texture coordinates in colorData. BuildFaceNormals and BuildSmoothNormals fill
 * lightValues with one normal per corner, in the same corner order as normals. DrawMesh and
 * DrawBody rebuild the buffers when NeedsRebuild is set, then draw through IRenderer, while
 * DrawMeshShader feeds the same arrays straight to GL. A Label that parses as an integer selects
 * one face for grips and wireframe annotations.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using norvoTia;
using norvoTia.External.Rendering;
using norvoTia.Interface;
using norvoTia.MeshIndex;
using norvoTia.Objects;
using norvoTia.Professional;
using norvoTia.Professional.Shader;
using norvoTia.sdGeometry;
using OpenGl;

namespace norvoTia.Objects.Solid
{
	public partial class sd3dSolid : sdBase, ILit, IShadingstatus, Drawing2.GouraudObject, IParallel
	{
		/// <summary>
		/// Widens four in/out probes with the frustum zoom value of every vertex. A probe moves
		/// only when a point lies strictly beyond its current Distance, so the caller must seed the
		/// probes and ties keep the earlier point. Example: left and right probes seeded at 0, with
		/// vertex zoomX values -2 and 3, end with left at -2 and right at 3.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void FindExtremeVertices(OffsetTools.BoundsProbe mostLeft, OffsetTools.BoundsProbe mostRight, OffsetTools.BoundsProbe mostTop, OffsetTools.BoundsProbe mostBottom, sdFrustum frus)
		{
			double zoomX = 0.0;
			double zoomY = 0.0;
			for (global::System.Int32 i = 0; i < Vertices.Count; i++)
			{
				Point3D Point3D = Vertices[i].Point;
				// zoomX, zoomY and the point are passed by ref, so the values compared and stored
				// are the ones this call leaves behind.
				frus.GetFrustumZoomValue(ref Point3D, ref zoomX, ref zoomY);
				if (zoomX < mostLeft.Distance)
				{
					mostLeft.Position = Point3D;
					mostLeft.Distance = zoomX;
				}
				if (zoomX > mostRight.Distance)
				{
					mostRight.Position = Point3D;
					mostRight.Distance = zoomX;
				}
				if (zoomY < mostTop.Distance)
				{
					mostTop.Position = Point3D;
					mostTop.Distance = zoomY;
				}
				if (zoomY > mostBottom.Distance)
				{
					mostBottom.Position = Point3D;
					mostBottom.Distance = zoomY;
				}
			}
			// A shown reflection also counts toward the extents. Every vertex is mirrored in z
			// about ground height h, giving z' = 2h - z, so with h = 0 a vertex at z = 5 lands at
			// -5.
			if (ShowReflection)
			{
				// This one-element array is replaced by CollectPointArray whenever Vertices is not
				// null.
				Point3D[] Allpts = new Point3D[1];
				CollectPointArray(ref Allpts);
				sdMatrix sdMatrix = new sdMatrix();
				sdMatrix.SetIdentity();
				sdMatrix.Scale(1, 1, -1, new Point3D(middlePoint.x, middlePoint.y, Document.Ground.Height));
				sdMatrix.TransFormPts(Allpts);
				for (global::System.Int32 i = 0; i < Allpts.Length; i++)
				{
					Point3D Point3D = Allpts[i];
					frus.GetFrustumZoomValue(ref Point3D, ref zoomX, ref zoomY);
					if (zoomX < mostLeft.Distance)
					{
						mostLeft.Position = Point3D;
						mostLeft.Distance = zoomX;
					}
					if (zoomX > mostRight.Distance)
					{
						mostRight.Position = Point3D;
						mostRight.Distance = zoomX;
					}
					if (zoomY < mostTop.Distance)
					{
						mostTop.Position = Point3D;
						mostTop.Distance = zoomY;
					}
					if (zoomY > mostBottom.Distance)
					{
						mostBottom.Position = Point3D;
						mostBottom.Distance = zoomY;
					}
				}
			}
		}

		/// <summary>
		/// Replaces Allpts with the positions of the vertices in vertex order, gathered through a
		/// Point3DList whose `_array` becomes the result. When Vertices is null, the caller's array
		/// is left as passed.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void CollectPointArray(ref Point3D[] Allpts)
		{
			if (Vertices != null)
			{
				Allpts = new Point3D[Vertices.Count];
				Point3DList Point3DList = new Point3DList();
				for (int i = 0; i < Vertices.Count; i++)
				{
					Point3DList.Add(Vertices[i].Point);
				}
				Allpts = Point3DList._array;
			}
		}

		/// <summary>
		/// Returns the positions of flagged vertices in vertex order, or an empty list when none
		/// are flagged.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal Point3DList GetSelectedPoints()
		{
			Point3DList Point3DList = new Point3DList();
			for (int i = 0; i < Vertices.Count; i++)
			{
				if (Vertices[i].IsFlagged)
				{
					Vertices[i].IsFlagged = true;
					Point3DList.Add(Vertices[i].Point);
				}
			}
			return Point3DList;
		}

		/// <summary>
		/// Draws grip markers only at the vertices of the face whose index is held in Label.
		/// Nothing is drawn for a frozen solid or when GetLabelIndex gives a value outside
		/// 0..Faces.Count-1, such as -1 for a non-numeric label.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void DrawGrip(IRenderer render, float size)
		{
			if (Frozen)
			{
				return;
			}
			int meshIndex = GetLabelIndex();
			if (meshIndex >= 0 && meshIndex < Faces.Count)
			{
				for (int i = 0; i < Faces[meshIndex].VertexList.Count; i++)
				{
					render.DrawVertex(Faces[meshIndex].VertexList[i].Point, size);
				}
			}
		}

		/// <summary>
		/// Hands drawing to RenderShaded on the document's active renderer, unless the solid is
		/// frozen.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void DrawColored(global::System.Boolean color)
		{
			if (Frozen)
			{
				return;
			}
			RenderShaded(document.ActiveRenderer);
		}

		/// <summary>
		/// Concatenates each face's texture coordinates into colorData in face order. This runs
		/// only with a texture item and texturing on; otherwise colorData keeps its previous
		/// contents.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void BuildTextureCoords()
		{
			if (TextureItem != null && m_draw.TextureOn)
			{
				List<global::System.Single> list = new List<global::System.Single>();
				for (int i = 0; i < Faces.Count; i++)
				{
					Faces[i].AppendTextureCoords(list, TextureSize);
				}
				colorData = list.ToArray();
			}
		}

		/// <summary>
		/// Flattens Triangles into the draw arrays. A RealIndex entry's absolute value is a vertex
		/// index, and a negative sign suppresses the edge that starts at that corner.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void BuildMeshBuffers()
		{
			// Returning here leaves every buffer and vertexStamp untouched. The later return for
			// zero triangles happens after vertexStamp is reset to 0.
			if (Vertices.Count == 0)
			{
				return;
			}
			vertexStamp = 0;
			int i, l;
			int m = Triangles.Count;
			if (m == 0)
			{
				return;
			}
			needsRebuild = true;
			normals = null;
			// Sized for three corners per triangle with three floats each. It holds corner
			// positions, not normals, and DrawMeshShader feeds it as the position attribute.
			normals = new float[m * 3 * 3];
			int triangle3dIdx = 0;
			faceFlags = new bool[m * 3];
			int indicesIdx = 0;
			// Three edges per triangle yield at most six indices, which fits in the eight reserved
			// per triangle; the array is trimmed afterwards.
			uint[] indicesArray = new uint[m * 8];
			for (l = 0; l < m; l++)
			{
				Triangle3d currentTriangle = Triangles[l];
				int[] triInd = new int[currentTriangle.RealIndex.Length];
				for (i = 0; i < currentTriangle.RealIndex.Length; i++)
				{
					// Example: RealIndex {4, -7, 2} writes the positions of vertices 4, 7 and 2 in
					// that order.
					triInd[i] = Math.Abs(currentTriangle.RealIndex[i]);
					Point3D v1 = Vertices[triInd[i]].Point;
					normals[triangle3dIdx++] = ((global::System.Single)(v1.x));
					normals[triangle3dIdx++] = ((global::System.Single)(v1.y));
					normals[triangle3dIdx++] = ((global::System.Single)(v1.z));
					vertexStamp++;
				}
				// Emits the edge from corner i to corner i+1 only when corner i is non-negative.
				// With {4, -7, 2}, the pair (4, 7) is written and (7, 2) is skipped.
				for (i = 0; i < currentTriangle.RealIndex.Length - 1; i++)
				{
					if (currentTriangle.RealIndex[i] >= 0)
					{
						indicesArray[indicesIdx++] = (uint)Math.Abs(currentTriangle.RealIndex[i]);
						indicesArray[indicesIdx++] = (uint)Math.Abs(currentTriangle.RealIndex[i + 1]);
					}
				}
				// After the loop, i is the last corner, so this closes the outline back to corner
				// 0. For {4, -7, 2}, the entry 2 is non-negative and adds the pair (2, 4).
				if (currentTriangle.RealIndex[i] >= 0)
				{
					indicesArray[indicesIdx++] = (uint)Math.Abs(currentTriangle.RealIndex[i]);
					indicesArray[indicesIdx++] = (uint)Math.Abs(currentTriangle.RealIndex[0]);
				}
			}
			// Copies only the indicesIdx entries actually written.
			indexBuffer = new uint[indicesIdx];
			Array.Copy(indicesArray, indexBuffer, indicesIdx);
			indicesArray = null;
			heightIndices = null;
			// Three absolute corner indices per triangle, in the same corner order as the
			// positions in normals.
			heightIndices = new int[m * 3];
			triangle3dIdx = 0;
			for (l = 0; l < m; l++)
			{
				Triangle3d triangle = Triangles[l];
				heightIndices[triangle3dIdx++] = Math.Abs(triangle.RealIndex[0]);
				heightIndices[triangle3dIdx++] = Math.Abs(triangle.RealIndex[1]);
				heightIndices[triangle3dIdx++] = Math.Abs(triangle.RealIndex[2]);
			}
			if (TextureItem != null && m_draw.TextureOn)
			{
				List<global::System.Single> list = new List<global::System.Single>();
				for (l = 0; l < Faces.Count; l++)
				{
					Faces[l].AppendTextureCoords(list, TextureSize);
				}
				colorData = list.ToArray();
			}
		}

		/// <summary>
		/// Rebuilds the mesh buffers through BuildMeshBuffers after reading the renderer's GL
		/// version.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void PrepareMeshForVersion(IRenderer renderer)
		{
			// The version is parsed with the invariant culture; a version string that does not
			// parse takes the same path as a newer version.
			double glVersion;
			if (global::System.Double.TryParse(renderer.GlVersion, global::System.Globalization.NumberStyles.Float, global::System.Globalization.CultureInfo.InvariantCulture, out glVersion) && glVersion <= 1.4)
			{
				BuildMeshBuffers();
				return;
			}
			BuildMeshBuffers();
		}

		/// <summary>
		/// Gives every corner of a triangle that triangle's solid normal, so lighting is flat per
		/// triangle. Triangle t, corner k lands at offset (t*3+k)*3, matching the layout of
		/// normals. ClearState runs before the array is rebuilt.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void BuildFaceNormals()
		{
			ClearState();
			lightValues = null;
			int i, l;
			int m = Triangles.Count;
			lightValues = new float[m * 3 * 3];
			int n = 0;
			for (i = 0; i < m; i++)
			{
				Triangle3d triangle = Triangles[i];
				Point3D normal = triangle.GetSolidNormal(this);
				for (l = 0; l < triangle.RealIndex.Length; l++)
				{
					lightValues[n++] = ((global::System.Single)normal.x);
					lightValues[n++] = ((global::System.Single)normal.y);
					lightValues[n++] = ((global::System.Single)normal.z);
				}
			}
		}

		/// <summary>
		/// Runs RebuildShading first, then gives each corner the first normal group of its vertex
		/// that lies within EdgeAngle of the face normal. A corner with no such group falls back to
		/// group 0, so every vertex needs at least one normal group. Example: with groups [side,
		/// up] and an upward face, the side group fails the test and the up group is taken.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void BuildSmoothNormals()
		{
			lightValues = null;
			RebuildShading();
			int i, l;
			int m = Triangles.Count;
			lightValues = new float[m * 3 * 3];
			int n = 0;
			for (i = 0; i < m; i++)
			{
				Triangle3d triangle = Triangles[i];
				Point3D face = triangle.GetSolidNormal(this);
				for (l = 0; l < triangle.RealIndex.Length; l++)
				{
					int id = Math.Abs(triangle.RealIndex[l]);
					sd3dVertex vertex = Vertices[id];
					bool added = false;
					for (int k = 0; k < vertex.Hull.NormalGroups.Count; k++)
					{
						double angle = sdMath.AngleBetweenVectors(face, vertex.Hull.NormalGroups[k].Normal);
						if (angle < EdgeAngle)
						{
							added = true;
							lightValues[n++] = ((global::System.Single)vertex.Hull.NormalGroups[k].Normal.x);
							lightValues[n++] = ((global::System.Single)vertex.Hull.NormalGroups[k].Normal.y);
							lightValues[n++] = ((global::System.Single)vertex.Hull.NormalGroups[k].Normal.z);
							break;
						}
					}
					if (!added)
					{
						lightValues[n++] = ((global::System.Single)vertex.Hull.NormalGroups[0].Normal.x);
						lightValues[n++] = ((global::System.Single)vertex.Hull.NormalGroups[0].Normal.y);
						lightValues[n++] = ((global::System.Single)vertex.Hull.NormalGroups[0].Normal.z);
					}
				}
			}
		}

		/// <summary>
		/// renderType 0 draws wire, 1 flat shading, 2 smooth shading and 3 the selection pass; any
		/// other value draws nothing. Frozen, empty and tiny solids are handled first, then the
		/// buffers are rebuilt when needed.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void DrawMesh(IRenderer render, global::System.Int32 renderType, global::System.Boolean transparent, global::System.Boolean fast)
		{
			if (Frozen)
			{
				return;
			}
			if (Triangles.Count <= 0)
			{
				return;
			}
			// A solid smaller than the renderer's limit is drawn as its first vertex. Its display
			// status is set to point, which DrawForSelectionPoint later reads to draw middlePoint
			// instead of the body.
			if (BoundingSphereRadius < render.TooSmallLimit)
			{
				render.DrawSinglePoint(Vertices[0].ToPoint3D());
				InteractionAttributes.DispStatus = DisplayStatus.point;
				return;
			}
			if (NeedsRebuild)
			{
				PrepareMeshForVersion(render);
				NeedsRebuild = false;
			}
			if (renderType == 0)
			{
				// Without a line pattern, the line cache is cleared and a plain wire mesh is
				// drawn; with one, the cached patterned lines are drawn.
				if (LineTypePtr.linePattern == null)
				{
					ClearLineCache();
					render.DrawWireMesh(m_draw);
				}
				else
				{
					DrawLineCache(render);
				}
			}
			else if (renderType == 1)
			{
				// Flat normals are rebuilt once each time IsSeparated is set, then the flag is
				// cleared.
				if (IsSeparated)
				{
					BuildFaceNormals();
					IsSeparated = false;
				}
				if (fast)
				{
					render.DrawShadeMeshFast(m_draw, true);
					return;
				}
				// A line color with alpha below 1, outside a transparent pass, is drawn with that
				// color; other cases draw opaque.
				if (LineColor._colorOgl[3] < 1.0f && !transparent)
				{
					render.DrawShadeMesh(m_draw, true, LineColor._colorOgl);
					return;
				}
				double glVersion;
				if (global::System.Double.TryParse(render.GlVersion, global::System.Globalization.NumberStyles.Float, global::System.Globalization.CultureInfo.InvariantCulture, out glVersion) && glVersion >= 1.4)
				{
					render.DrawShadeMesh(m_draw, true, false);
					return;
				}
				render.DrawShadeMesh(m_draw, true, false);
			}
			else if (renderType == 2)
			{
				// Smooth normals are rebuilt only when smoothNormalsDirty is set.
				if (smoothNormalsDirty)
				{
					BuildSmoothNormals();
					smoothNormalsDirty = false;
				}
				if (fast)
				{
					render.DrawShadeMeshFast(m_draw, true);
					return;
				}
				if (LineColor._colorOgl[3] < 1.0f && !transparent)
				{
					render.DrawShadeMesh(m_draw, true, LineColor._colorOgl);
					return;
				}
				render.DrawShadeMesh(m_draw, true, false);
			}
			else if (renderType == 3)
			{
				if (IsSeparated)
				{
					BuildFaceNormals();
					IsSeparated = false;
				}
				// The selection pass draws shaded geometry when shading or Gouraud is on, and a
				// wire mesh otherwise.
				if (ShadedOn || GouraudOn)
				{
					render.DrawShadeMeshSelect(m_draw);
				}
				else
				{
					render.DrawWireMesh(m_draw);
				}
			}
		}

		/// <summary>
		/// Binds normals as the position attribute and lightValues as the normal attribute through
		/// pinned handles. It uploads the projection and model matrices and the light position,
		/// then draws normals.Length/3 vertices as triangles. The pins are released only after
		/// glDrawArrays, because client-side pointers are read at draw time. Both arrays must
		/// already be built with matching lengths, and lightParams needs at least three entries.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DrawMeshShader()
		{
			ShaderNormal currentShader = document.normalShader;
			Gl.glEnableVertexAttribArray(currentShader.mPositionHandle);
			GCHandle normalsHandle = GCHandle.Alloc(normals, GCHandleType.Pinned);
			Gl.glVertexAttribPointer(currentShader.mPositionHandle, 3, Gl.GL_FLOAT, 0, 0, normalsHandle.AddrOfPinnedObject());
			Gl.glEnableVertexAttribArray(currentShader.mPositionHandle);
			// The double matrices are narrowed to float, and 0 passes them without transposing.
			Gl.glUniformMatrix4fv(currentShader.mMVPMatrixHandle, 1, 0, ToFloatMatrix(document.ActiveView.ProjMatrix));
			GCHandle lightValuesHandle = GCHandle.Alloc(lightValues, GCHandleType.Pinned);
			Gl.glVertexAttribPointer(currentShader.mNormalHandle, 3, Gl.GL_FLOAT, 0, 0, lightValuesHandle.AddrOfPinnedObject());
			Gl.glEnableVertexAttribArray(currentShader.mNormalHandle);
			Gl.glUniformMatrix4fv(currentShader.mMVPMatrixHandleNormal, 1, 0, ToFloatMatrix(document.ActiveView.ModelMatrix));
			Gl.glUniform3f(currentShader.mLightPosHandle, lightParams[0], lightParams[1], lightParams[2]);
			Gl.glDrawArrays(Gl.GL_TRIANGLES, 0, normals.Length / 3);
			Gl.glDisableVertexAttribArray(currentShader.mPositionHandle);
			normalsHandle.Free();
			lightValuesHandle.Free();
		}

		/// <summary>
		/// Copies the first 16 entries, narrowed to float; the input must hold at least 16.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private float[] ToFloatMatrix(double[] matrix)
		{
			float[] _matrix = new float[16];
			for (int i = 0; i < 16; i++)
			{
				_matrix[i] = (float)matrix[i];
			}
			return _matrix;
		}


		/// <summary>
		/// Returns false at the first vertex outside the frustum; a solid with no vertices yields
		/// true.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override bool IsAllPointsInFrustum(Frustum.sdFrustumClass frus)
		{
			for (int i = 0; i < Vertices.Count; i++)
			{
				var pt = Vertices[i].Point;
				if (!frus.PointInFrustum(pt.x, pt.y, pt.z))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Parses Label as an integer, or returns -1 when it does not parse. A negative label comes
		/// back as is, so callers range-check the result.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal int GetLabelIndex()
		{
			var ret = default(int);
			if (int.TryParse(Label, out ret))
			{
				return ret;
			}
			return -1;
		}

		/// <summary>
		/// Lighting is enabled only around the shaded or Gouraud draw, and ShadedOn wins when both
		/// flags are set. A wireframe over shading uses black lines, plus the pen width when
		/// PenWidth is at least 1.5. A wireframe alone uses the solid's own colors. Triangle
		/// outlines follow only when DrawTriangleEdges is set.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void RenderShaded(IRenderer render)
		{
			if (Vertices.Count == 0)
			{
				return;
			}
			if (ShadedOn || GouraudOn)
			{
				render.EnableLight();
				if (ShadedOn || GouraudOn)
				{
					SetMaterialColor(render);
				}
				if (ShadedOn)
				{
					((Drawing2.GouraudObject)this).DrawShadedObj(render);
				}
				else if (GouraudOn)
				{
					((Drawing2.GouraudObject)this).DrawGouroundObj(render);
				}
				render.DisableLight();
			}
			if (WireFrameOn && (ShadedOn || GouraudOn))
			{
				render.DisableLight();
				render.Set2DColor(new float[] {0, 0, 0, 1f});
				if (PenWidth >= 1.5)
				{
					render.SetLineWidth(PenWidth);
				}
				DrawWireframe();
				if (DrawTriangleEdges)
				{
					for (int i = 0; i < Triangles.Count; i++)
					{
						Triangles[i].DrawOutline(this, render);
					}
				}
				// Returning here keeps the plain-wireframe branch below from drawing the wireframe
				// a second time.
				return;
			}
			if (WireFrameOn)
			{
				render.DisableLight();
				SetDrawColors(render);
				DrawWireframe();
				if (DrawTriangleEdges)
				{
					for (int i = 0; i < Triangles.Count; i++)
					{
						Triangles[i].DrawOutline(this, render);
					}
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void SetOrigin(Point3D mousePosAbsolute2)
		{
			centerPoint = mousePosAbsolute2;
		}

		/// <summary>
		/// Finds the first edge joining the vertices at pos1 and pos2. retIs1 is true when that
		/// edge's first vertex is pos1's vertex by reference, meaning the edge runs pos1 to pos2.
		/// When no edge matches, it returns false with retEdge null and retIs1 true.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal global::System.Boolean TryFindEdge(global::System.Int32 pos1, global::System.Int32 pos2, out sd3dEdge retEdge, out global::System.Boolean retIs1)
		{
			retEdge = null;
			retIs1 = true;
			for (int i = 0; i < Edges.Count; i++)
			{
				if (Edges[i].ConnectsVertices(Vertices[pos1], Vertices[pos2]))
				{
					if (object.ReferenceEquals(Edges[i].Vertices[0], Vertices[pos1]))
					{
						retIs1 = true;
					}
					else
					{
						retIs1 = false;
					}
					retEdge = Edges[i];
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// For each face with at least three vertices, takes a centre and passes it to
		/// GetWindowPoint. The centre is the centroid of the first triangle, or the midpoint of
		/// vertices 0 and 2 when the face has no triangles. It returns false.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal global::System.Boolean ProjectFaceCenters(Point3D point)
		{
			for (int i = 0; i < Faces.Count; i++)
			{
				if (Faces[i].VertexList.Count >= 3)
				{
					Point3D pt1 = Faces[i].VertexList[0].Point;
					Point3D pt3 = Faces[i].VertexList[2].Point;
					Point3D pt = pt1.midPoint(pt3);
					if (Faces[i].Triangles.Count != 0)
					{
						pt = Faces[i].Triangles[0].GetCentroid(this);
					}
					Document.GetWindowPoint(pt);
				}
			}
			return false;
		}

		/// <summary>
		/// Draws annotation overlays chosen by flags. A numeric Label restricts most overlays to
		/// that face through meshItem; an empty or non-numeric label leaves meshItem at -1, which
		/// means all faces. An identity matrix is flattened into viewRotate for the 3D text calls.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void DrawWireframe()
		{
			IRenderer renderer = document.ActiveRenderer;
			sdMatrix mat = new sdMatrix();
			mat.SetIdentity();
			var viewRotate = new double[16];
			sdMatrix.Past4x4to16Matrix(mat.mat, viewRotate);
			int pos;
			int meshItem = -1;
			if (Label != "")
			{
				if (int.TryParse(Label, out meshItem))
				{
					int meshIndex = GetLabelIndex();
					if (meshIndex >= 0 && meshIndex < Faces.Count)
					{
						// With inverted set, writes each vertex's coordinates as bitmap text,
						// using a separator taken from the string table, for the outer boundary
						// and then each hole.
						if (inverted)
						{
							for (pos = 0; pos < Faces[meshIndex].VertexList.Count; pos++)
							{
								var pt = Faces[meshIndex].VertexList[pos].Point;
								Document.GetWindowPoint(pt);
								var text = pt.x + Resources.StringTable.GetString2(16458) + pt.y + Resources.StringTable.GetString2(16458) + pt.z;
								Document.ActiveRenderer.DrawBitmapText(text, pt);
							}
							if (Faces[meshIndex].HoleList != null)
							{
								for (pos = 0; pos < Faces[meshIndex].HoleList.Count; pos++)
								{
									for (int i = 0; i < Faces[meshIndex].HoleList[pos].VertexList.Count; i++)
									{
										var pt = Faces[meshIndex].HoleList[pos].VertexList[i].Point;
										Document.GetWindowPoint(pt);
										var text = pt.x + Resources.StringTable.GetString2(16458) + pt.y + Resources.StringTable.GetString2(16458) + pt.z;
										Document.ActiveRenderer.DrawBitmapText(text, pt);
									}
								}
							}
						}
						if (Faces[meshIndex].FilTriangle)
						{
							for (int tri = 0; tri < Faces[meshIndex].Triangles.Count; tri++)
							{
								Faces[meshIndex].Triangles[tri].DrawFilledPolygon(this, renderer);
							}
						}
						// With selfIntersecting set, draws a cone along each edge pointer of the
						// selected face, sized by tolerance.
						if (selfIntersecting)
						{
							for (int tri = 0; tri < Faces[meshIndex].EdgePointers2.Count; tri++)
							{
								var pointA = Faces[meshIndex].EdgePointers2[tri].FirstVertex().Point;
								var pointB = Faces[meshIndex].EdgePointers2[tri].SecondVertex().Point;
								renderer.DrawCone(pointA, pointB, tolerance);
							}
						}
						// With boundaryDirty set, labels each edge of the selected face with its
						// edge Index at the edge midpoint.
						if (boundaryDirty)
						{
							for (global::System.Int32 i = 0; i < Faces[meshIndex].EdgePointers2.Count; i++)
							{
								var mid = Faces[meshIndex].EdgePointers2[i].VertexList[0].Point.midPoint(Faces[meshIndex].EdgePointers2[i].VertexList[1].Point);
								renderer.DrawText3D(Faces[meshIndex].EdgePointers2[i].GetEdge().Index.ToString(), mid, document.ActiveTextStyle.FontId, tolerance, viewRotate);
							}
						}
						// Draws the face normal from the first triangle's centroid, scaled by
						// cutoffValue; this assumes the face has at least one triangle.
						if (hasHoles)
						{
							var mid = Faces[meshIndex].Triangles[0].GetCentroid(this);
							var normal = Faces[meshIndex].Normal * cutoffValue;
							var var = new Point3DList();
							var.Add(mid);
							var.Add(mid + normal);
							renderer.DrawLine(var, false);
						}
					}
				}
				else
				{
					meshItem = -1;
				}
			}
			// Flagged edges are drawn whatever the label holds.
			for (pos = 0; pos < Edges.Count; pos++)
			{
				if (Edges[pos].Flagged)
				{
					Edges[pos].DrawEdge(renderer);
				}
			}
			// Displays the Mesh Numbers
			if (hasTexture)
			{
				renderer.Set2DColor(1f, 1f, 1f, 0f);
				// Labels each face, or only the selected one, with its index at the centroid of
				// its first triangle; faces without triangles are skipped.
				for (int i = 0; i < Faces.Count; i++)
				{
					if (meshItem == -1 || i == meshItem)
					{
						if (Faces[i].Triangles.Count != 0)
						{
							var mid = Faces[i].Triangles[0].GetCentroid(this);
							renderer.DrawText3D(i.ToString(), mid, document.ActiveTextStyle.FontId, tolerance, viewRotate);
						}
					}
				}
			}
			// Displays the Mesh normals
			if (hasHoles)
			{
				// Draws a normal line of length cutoffValue for each face, or only the selected
				// one, starting at the first triangle's centroid when the face has triangles.
				for (int i = 0; i < Faces.Count; i++)
				{
					if (meshItem == -1 || i == meshItem)
					{
						if (Faces[i].VertexList.Count != 0)
						{
							var pt1 = Faces[i].VertexList[0].Point;
							var pt3 = Faces[i].VertexList[2].Point;
							var mid = pt1.midPoint(pt3);
							if (Faces[i].Triangles.Count != 0)
							{
								mid = Faces[i].Triangles[0].GetCentroid(this);
							}
							var normal = Faces[i].Normal * cutoffValue;
							var var = new Point3DList();
							var.Add(mid);
							var.Add(mid + normal);
							renderer.DrawLine(var, false);
						}
					}
				}
			}
			// Mesh Vertex Numbers (model) Vertex indices
			if (sphereDirty)
			{
				// Labels vertex positions within the selected face starting at 0, or global vertex
				// indices when no valid face is selected.
				if (meshItem != -1 && meshItem < Faces.Count)
				{
					for (pos = 0; pos < Faces[meshItem].VertexList.Count; pos++)
					{
						renderer.DrawText3D(pos.ToString(), Faces[meshItem].VertexList[pos].Point, document.ActiveTextStyle.FontId, tolerance, viewRotate);
					}
				}
				else
				{
					for (pos = 0; pos < Vertices.Count; pos++)
					{
						renderer.DrawText3D(pos.ToString(), Vertices[pos].Point, document.ActiveTextStyle.FontId, tolerance, viewRotate);
					}
				}
			}
			// Mesh Edges Numbers (model) Edge indices
			if (boundaryDirty && meshItem == -1)
			{
				for (pos = 0; pos < Edges.Count; pos++)
				{
					var mid = Edges[pos].Vertices[0].Point.midPoint(Edges[pos].Vertices[1].Point);
					renderer.DrawText3D(pos.ToString(), mid, document.ActiveTextStyle.FontId, tolerance, viewRotate);
				}
			}
		}

		/// <summary>
		/// Draws nothing.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void DrawHighlight(IRenderer renderer)
		{
		}

		/// <summary>
		/// Rebuilds the buffers when needed, then draws only the flagged edges.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void DrawBody(IRenderer renderer)
		{
			if (NeedsRebuild)
			{
				PrepareMeshForVersion(renderer);
				NeedsRebuild = false;
			}
			for (int i = 0; i < Edges.Count; i++)
			{
				if (Edges[i].Flagged)
				{
					Edges[i].DrawEdge(renderer);
				}
			}
		}

		/// <summary>
		/// Draws the solid in its own pick color and adds it to ColorSelectionList, so a picked
		/// color can be matched back to this object. Color bytes are scaled to 0..1; for example
		/// (12, 0, 255) becomes about (0.047, 0, 1). Point-status solids draw middlePoint, and the
		/// rest draw their body.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void DrawForSelectionPoint(IRenderer rend, List<sdSelectBase> ColorSelectionList)
		{
			AssignSelectionColor();
			rend.Set2DColor(new float[]{ selectionColorId[0] / 255f, selectionColorId[1] / 255f, selectionColorId[2] / 255f });
			if (InteractionAttributes.DispStatus == DisplayStatus.point)
			{
				rend.DrawSinglePoint(middlePoint);
			}
			else
			{
				DrawBody(rend);
			}
			ColorSelectionList.Add(this);
		}
	}

}
