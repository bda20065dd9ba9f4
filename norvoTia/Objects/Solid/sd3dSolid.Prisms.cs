using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using norvoTia.Interface;
using norvoTia.Professional;
using Mathematics.RationalNumbers;
namespace norvoTia.Objects.Solid
{
public partial class sd3dSolid : sdBase, norvoTia.Interface.ILit, norvoTia.Interface.IShadingstatus, Drawing2.GouraudObject, IParallel
{
#region "Data Structures and Variables of Structures"

   #region "Structures"
   #endregion "Structures"

#endregion "Data Structures and Variables of Structures"
#region "Subroutines Procedures Sort"
#region "Subroutines Procedures Functions et cetera"

   [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
   internal override void ExportTo(DrawState.DrawLists collector)
   {
   }
   [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
   internal override void RenderOverlay(norvoTia.External.Rendering.IRenderer render)
   {
      RenderShaded(render);
   }
   [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
   internal void AddFace(sd3dFace a)
   {
      // The Contains check keeps a face from being listed twice; OwnerSolid is set only when the
      // face is actually added.
      if (!Faces.Contains(a)) { Faces.Add(a); a.OwnerSolid = this; }
   }
   [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
   internal void RemoveFace(sd3dFace a)
   {
      Faces.Remove(a);
   }
   [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
   internal override void AppendVertices(norvoTia.sdGeometry.Point3DList pList)
   {
      // The exact vertices are read below, so a pending lazy transform is baked in first.
      ApplyPendingTransform();
      for (int i = 0; i <= Vertices.Count - 1; i++)
      {
         pList.Add(Vertices[i].rationalPoint.To3D);
      }
   }
   [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
   internal void BuildRationalPrism(List<norvoTia.sdGeometry.Point2DRat> profile, Rational height, double taperAngle)
   {
      // Negative heights are folded to positive, so the top always lies on the +z side of the
      // profile.
      height = Rational.Abs(height);
      // Vertex layout: 0..n-1 is the bottom ring on the profile, and n..2n-1 is the top ring at
      // height, with top k directly above bottom k. Every index below relies on this offset of n.
      sd3dVertex[] vertices = new sd3dVertex[profile.Count * 2];
      int i = 0;
      for (int i2 = 0; i2 <= profile.Count - 1; i2++)
      {
         vertices[i] = new sd3dVertex(new norvoTia.sdGeometry.Point3DRat(profile[i2].x, profile[i2].y), this); AddVertex(vertices[i]); i++;
      }
      norvoTia.sdGeometry.Point3DRatList basePoints = new norvoTia.sdGeometry.Point3DRatList();
      for (int i5 = 0; i5 <= profile.Count - 1; i5++)
      {
         basePoints.Add(new norvoTia.sdGeometry.Point3DRat(profile[i5].x, profile[i5].y));
      }
      for (int i6 = 0; i6 <= profile.Count - 1; i6++)
      {
         vertices[i] = new sd3dVertex(new norvoTia.sdGeometry.Point3DRat(basePoints[i6].x, basePoints[i6].y, height), this); AddVertex(vertices[i]); i++;
      }
      // Edge layout: 0..n-1 is the bottom ring, n..2n-1 the top ring, and 2n..3n-1 the verticals
      // from bottom k to top k. The modulo joins the last point to the first, so a profile that
      // repeats its first point yields a zero-length edge.
      sd3dEdge[] edges = new sd3dEdge[profile.Count * 3];
      i = 0;
      for (int i8 = 0; i8 <= profile.Count - 1; i8++)
      {
         edges[i] = new sd3dEdge(vertices[i8], vertices[(i8 + 1) % profile.Count]); Edges.Add(edges[i]); edges[i].Flagged = true; i++;
      }
      for (int i9 = profile.Count; i9 <= profile.Count * 2 - 1; i9++)
      {
         edges[i] = new sd3dEdge(vertices[i9], vertices[(i9 + 1) % profile.Count + profile.Count]); Edges.Add(edges[i]); edges[i].Flagged = true; i++;
      }
      for (int i10 = 0; i10 <= profile.Count - 1; i10++)
      {
         edges[i] = new sd3dEdge(vertices[i10], vertices[i10 + profile.Count]); Edges.Add(edges[i]); edges[i].Flagged = true; i++;
      }
      sd3dFace[] faces = new sd3dFace[profile.Count + 2];
      for (int i11 = 0; i11 <= profile.Count + 1; i11++)
      {
         faces[i11] = new sd3dFace(); Faces.Add(faces[i11]);
      }
      // The bottom cap walks the profile backwards and each edge against its stored direction. Its
      // winding therefore runs opposite to the top cap, matching the normals (0,0,-1) and (0,0,1)
      // set below.
      for (int i12 = profile.Count - 1; i12 >= 0; i12 -= 1)
      {
         faces[0].AddVertex(vertices[i12]);
         faces[0].AddEdge(edges[i12], false);
      }
      for (int i13 = 0; i13 <= profile.Count - 1; i13++)
      {
         faces[1].AddVertex(vertices[i13 + profile.Count]);
         faces[1].AddEdge(edges[i13 + profile.Count], true);
      }
      i = 2;
      // Side face k is the quad bottom k, bottom k+1, top k+1, top k. The edge flag is true
      // exactly where the face walks an edge from its first to its second vertex. That means the
      // bottom edge and the vertical at k+1 run forward, and the top edge and the vertical at k
      // run backward.
      for (int i14 = 0; i14 <= profile.Count - 1; i14++)
      {
         faces[i].AddVertex(vertices[i14]);
         faces[i].AddVertex(vertices[(i14 + 1) % profile.Count]);
         faces[i].AddVertex(vertices[(i14 + 1) % profile.Count + profile.Count]);
         faces[i].AddVertex(vertices[i14 + profile.Count]);
         faces[i].AddEdge(edges[i14 + profile.Count * 2], false);
         faces[i].AddEdge(edges[i14 + profile.Count], false);
         faces[i].AddEdge(edges[(i14 + 1) % profile.Count + profile.Count * 2], true);
         faces[i].AddEdge(edges[i14], true); i++;
      }
      // Faces is indexed from zero here while the new faces were appended to it. Faces[k] is
      // faces[k] only when the solid had no faces before this call. Otherwise planes and display
      // faces land on older faces.
      Faces[0].CalculatePlaneFromNormal(new norvoTia.sdGeometry.Point3DRat(0, 0, -1)); Faces[0].OwnerSolid = this;
      // A display face is filled from VertexList and EdgePointers2, so it must be built after the
      // loops above have filled those for its face.
      DisplayFaceCsRat displayFace = new DisplayFaceCsRat(); Faces[0].DisplayFaceList.Add(displayFace);
      int vertexCount = Faces[0].VertexList.Count;
      for (int i15 = 0; i15 <= vertexCount - 1; i15++)
      {
         displayFace.AddVertexOnce(Faces[0].VertexList[i15]);
      }
      displayFace.EdgePointers.AddRange(Faces[0].EdgePointers2);
      Faces[1].CalculatePlaneFromNormal(new norvoTia.sdGeometry.Point3DRat(0, 0, 1)); Faces[1].OwnerSolid = this;
      displayFace = new DisplayFaceCsRat(); Faces[1].DisplayFaceList.Add(displayFace);
      vertexCount = Faces[1].VertexList.Count;
      for (int i16 = 0; i16 <= vertexCount - 1; i16++)
      {
         displayFace.AddVertexOnce(Faces[1].VertexList[i16]);
      }
      displayFace.EdgePointers.AddRange(Faces[1].EdgePointers2);
      for (int i17 = 2; i17 <= profile.Count + 1; i17++)
      {
         Faces[i17].UpdateNormal(); Faces[i17].OwnerSolid = this;
         displayFace = new DisplayFaceCsRat(); Faces[i17].DisplayFaceList.Add(displayFace);
         vertexCount = Faces[i17].VertexList.Count;
         for (int i18 = 0; i18 <= vertexCount - 1; i18++)
         {
            displayFace.AddVertexOnce(Faces[i17].VertexList[i18]);
         }
         displayFace.EdgePointers.AddRange(Faces[i17].EdgePointers2);
      };
      RebuildTriangles(); UpdateBounds();
   }
   [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
   internal void BuildTaperedPrism(norvoTia.sdGeometry.Point2DList profile, double height, double taperAngle)
   {
      height = Math.Abs(height);
      sd3dVertex[] vertices = new sd3dVertex[profile.Count * 2];
      int i = 0;
      for (int i2 = 0; i2 <= profile.Count - 1; i2++)
      {
         vertices[i] = new sd3dVertex(new norvoTia.sdGeometry.Point3DRat(profile[i2]), this); AddVertex(vertices[i]); i++;
      }
      norvoTia.sdGeometry.Polygon polygon = new norvoTia.sdGeometry.Polygon();
      polygon.profile.AddRange(profile.ToArray());
      double inset = height * Math.Tan(norvoTia.sdGeometry.sdMath.Toradian(taperAngle));
      norvoTia.sdGeometry.Point2D boundsMin = new norvoTia.sdGeometry.Point2D();
      norvoTia.sdGeometry.Point2D boundsMax = new norvoTia.sdGeometry.Point2D();
      polygon.GetBoundBox(ref boundsMin, ref boundsMax);
      norvoTia.sdGeometry.Point3DList topPoints = new norvoTia.sdGeometry.Point3DList();
      for (int i10 = 0; i10 <= profile.Count - 1; i10++)
      {
         topPoints.Add(new norvoTia.sdGeometry.Point3D(profile[i10]));
      }
      double width = boundsMax.x - boundsMin.x;
      // The factor comes from the x extent only, and y shrinks by the same amount. Example: height
      // 10 and taper 45 give inset 10. With width 40 the ratio is 40/20 = 2, and inverted 0.5, so
      // the top is half size about the centroid. A negative taper makes the top wider. When
      // 2*inset equals width, the factor becomes 0 and the top collapses onto the centroid. Beyond
      // that the factor is negative and the top ring is mirrored through the centroid.
      double scale = width / (width - 2 * inset);
      scale = 1 / scale;
      norvoTia.sdGeometry.sdMatrix scaleMatrix = new norvoTia.sdGeometry.sdMatrix();
      scaleMatrix.SetIdentity();
      // The z scale is 1 and z is replaced by height when the top vertices are made, so only x and
      // y change.
      scaleMatrix.Scale(scale, scale, 1, new norvoTia.sdGeometry.Point3D(polygon.Centroid));
      scaleMatrix.TransFormPts(topPoints, topPoints.Count);
      for (int i13 = 0; i13 <= profile.Count - 1; i13++)
      {
         // Top coordinates are converted from double to Rational here, so they carry the rounding
         // of the tangent and the scaling.
         vertices[i] = new sd3dVertex(new norvoTia.sdGeometry.Point3DRat((Rational)topPoints[i13].x, (Rational)topPoints[i13].y, (Rational)height),
            this); AddVertex(vertices[i]); i++;
      }
      sd3dEdge[] edges = new sd3dEdge[profile.Count * 3];
      i = 0;
      for (int i15 = 0; i15 <= profile.Count - 1; i15++)
      {
         edges[i] = new sd3dEdge(vertices[i15], vertices[(i15 + 1) % profile.Count]); Edges.Add(edges[i]); edges[i].Flagged = true; i++;
      }
      for (int i16 = profile.Count; i16 <= profile.Count * 2 - 1; i16++)
      {
         edges[i] = new sd3dEdge(vertices[i16], vertices[(i16 + 1) % profile.Count + profile.Count]); Edges.Add(edges[i]); edges[i].Flagged = true; i++;
      }
      for (int i17 = 0; i17 <= profile.Count - 1; i17++)
      {
         edges[i] = new sd3dEdge(vertices[i17], vertices[i17 + profile.Count]); Edges.Add(edges[i]); edges[i].Flagged = true; i++;
      }
      // Each side quad is split into two triangles, giving 2n side faces plus the two caps. Side k
      // occupies faces 2+2k and 3+2k.
      int faceCount = profile.Count * 2 + 2;
      sd3dFace[] faces = new sd3dFace[faceCount];
      for (int i18 = 0; i18 <= faceCount - 1; i18++)
      {
         faces[i18] = new sd3dFace(); Faces.Add(faces[i18]);
      }
      for (int i19 = profile.Count - 1; i19 >= 0; i19 -= 1)
      {
         faces[0].AddVertex(vertices[i19]);
         faces[0].AddEdge(edges[i19], false);
      }
      for (int i20 = 0; i20 <= profile.Count - 1; i20++)
      {
         faces[1].AddVertex(vertices[i20 + profile.Count]);
         faces[1].AddEdge(edges[i20 + profile.Count], true);
      }
      i = 2;
      for (int i21 = 0; i21 <= profile.Count - 1; i21++)
      {
         // The diagonal runs from bottom k to top k+1 and is shared by both triangles. It is
         // walked backward in the first and forward in the second. It is appended to Edges after
         // the 3n ring and vertical edges, is not kept in edges, and has no Flagged value set
         // here.
         sd3dEdge diagonal = new sd3dEdge(vertices[i21], vertices[(i21 + 1) % profile.Count + profile.Count]); Edges.Add(diagonal);
         faces[i].AddVertex(vertices[i21]);
         faces[i].AddVertex(vertices[(i21 + 1) % profile.Count]);
         faces[i].AddVertex(vertices[(i21 + 1) % profile.Count + profile.Count]);
         faces[i].AddEdge(diagonal, false);
         faces[i].AddEdge(edges[(i21 + 1) % profile.Count + profile.Count * 2], true);
         faces[i].AddEdge(edges[i21], true); i++;
         faces[i].AddVertex(vertices[i21]);
         faces[i].AddVertex(vertices[(i21 + 1) % profile.Count + profile.Count]);
         faces[i].AddVertex(vertices[i21 + profile.Count]);
         faces[i].AddEdge(edges[i21 + profile.Count * 2], false);
         faces[i].AddEdge(edges[i21 + profile.Count], false);
         faces[i].AddEdge(diagonal, true); i++;
      }
      Faces[0].CalculatePlaneFromNormal(new norvoTia.sdGeometry.Point3DRat(0, 0, -1)); Faces[0].OwnerSolid = this;
      Faces[0].BuildCoordinateSystem();
      DisplayFaceCsRat displayFace = new DisplayFaceCsRat(); Faces[0].DisplayFaceList.Add(displayFace);
      int vertexCount = Faces[0].VertexList.Count;
      for (int i22 = 0; i22 <= vertexCount - 1; i22++)
      {
         displayFace.AddVertexOnce(Faces[0].VertexList[i22]);
      }
      displayFace.EdgePointers.AddRange(Faces[0].EdgePointers2);
      Faces[1].CalculatePlaneFromNormal(new norvoTia.sdGeometry.Point3DRat(0, 0, 1)); Faces[1].OwnerSolid = this;
      Faces[1].BuildCoordinateSystem();
      displayFace = new DisplayFaceCsRat(); Faces[1].DisplayFaceList.Add(displayFace);
      vertexCount = Faces[1].VertexList.Count;
      for (int i23 = 0; i23 <= vertexCount - 1; i23++)
      {
         displayFace.AddVertexOnce(Faces[1].VertexList[i23]);
      }
      displayFace.EdgePointers.AddRange(Faces[1].EdgePointers2);
      for (int i24 = 2; i24 <= faceCount - 1; i24++)
      {
         Faces[i24].UpdateNormal(); Faces[i24].OwnerSolid = this;
         displayFace = new DisplayFaceCsRat(); Faces[i24].DisplayFaceList.Add(displayFace);
         vertexCount = Faces[i24].VertexList.Count;
         for (int i25 = 0; i25 <= vertexCount - 1; i25++)
         {
            displayFace.AddVertexOnce(Faces[i24].VertexList[i25]);
         }
         displayFace.EdgePointers.AddRange(Faces[i24].EdgePointers2);
      };
      RebuildTriangles(); UpdateBounds();
   }
   [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
   internal void AddPolygonFace(norvoTia.sdGeometry.Point3DList points)
   {
      sd3dVertex[] vertices = new sd3dVertex[points.Count];
      int i = 0;
      for (int i3 = 0; i3 <= points.Count - 1; i3++)
      {
         vertices[i] = new sd3dVertex(new norvoTia.sdGeometry.Point3DRat(points[i3]), this); AddVertex(vertices[i]); i++;
      }
      sd3dEdge[] edges = new sd3dEdge[points.Count];
      i = 0;
      for (int i7 = 0; i7 <= points.Count - 1; i7++)
      {
         edges[i] = new sd3dEdge(vertices[i7], vertices[(i7 + 1) % points.Count]); Edges.Add(edges[i]); edges[i].Flagged = true; i++;
      }
      sd3dFace face = new sd3dFace(); Faces.Add(face);
      for (int i10 = 0; i10 <= points.Count - 1; i10++)
      {
         face.AddVertex(vertices[i10]);
         // Every edge was created from point k to k+1, which is the order the face walks, so each
         // is added with true.
         face.AddEdge(edges[i10], true);
      }
      // The plane comes from the fixed normal (0,0,-1) whatever the points are. Faces[0] is the
      // new face only when the solid had no faces before.
      Faces[0].CalculatePlaneFromNormal(new norvoTia.sdGeometry.Point3DRat(0, 0, -1)); Faces[0].OwnerSolid = this;
      DisplayFaceCsRat displayFace = new DisplayFaceCsRat(); Faces[0].DisplayFaceList.Add(displayFace);
      int vertexCount = Faces[0].VertexList.Count;
      for (int i11 = 0; i11 <= vertexCount - 1; i11++)
      {
         displayFace.AddVertexOnce(Faces[0].VertexList[i11]);
      }
      displayFace.EdgePointers.AddRange(Faces[0].EdgePointers2);
   }
   [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
   internal void BuildExtrusion(norvoTia.sdGeometry.Point2DList profile, double height)
   {
      height = Math.Abs(height);
      sd3dVertex[] vertices = new sd3dVertex[profile.Count * 2];
      int i = 0;
      for (int i2 = 0; i2 <= profile.Count - 1; i2++)
      {
         vertices[i] = new sd3dVertex(new norvoTia.sdGeometry.Point3DRat(profile[i2]), this); AddVertex(vertices[i]); i++;
      }
      for (int i3 = 0; i3 <= profile.Count - 1; i3++)
      {
         vertices[i] = new sd3dVertex(new norvoTia.sdGeometry.Point3DRat((Rational)profile[i3].x, (Rational)profile[i3].y, (Rational)height),
            this); AddVertex(vertices[i]); i++;
      }
      sd3dEdge[] edges = new sd3dEdge[profile.Count * 3];
      i = 0;
      for (int i7 = 0; i7 <= profile.Count - 1; i7++)
      {
         edges[i] = new sd3dEdge(vertices[i7], vertices[(i7 + 1) % profile.Count]); Edges.Add(edges[i]); edges[i].Flagged = true; i++;
      }
      for (int i8 = profile.Count; i8 <= profile.Count * 2 - 1; i8++)
      {
         edges[i] = new sd3dEdge(vertices[i8], vertices[(i8 + 1) % profile.Count + profile.Count]); Edges.Add(edges[i]); edges[i].Flagged = true; i++;
      }
      for (int i9 = 0; i9 <= profile.Count - 1; i9++)
      {
         edges[i] = new sd3dEdge(vertices[i9], vertices[i9 + profile.Count]); Edges.Add(edges[i]); edges[i].Flagged = true; i++;
      }
      sd3dFace[] faces = new sd3dFace[profile.Count + 2];
      for (int i9 = 0; i9 <= profile.Count + 1; i9++)
      {
         faces[i9] = new sd3dFace(); Faces.Add(faces[i9]);
      }
      for (int i10 = profile.Count - 1; i10 >= 0; i10 -= 1)
      {
         faces[0].AddVertex(vertices[i10]);
         faces[0].AddEdge(edges[i10], false);
      }
      for (int i11 = 0; i11 <= profile.Count - 1; i11++)
      {
         faces[1].AddVertex(vertices[i11 + profile.Count]);
         faces[1].AddEdge(edges[i11 + profile.Count], true);
      }
      i = 2;
      for (int i12 = 0; i12 <= profile.Count - 1; i12++)
      {
         faces[i].AddVertex(vertices[i12]);
         faces[i].AddVertex(vertices[(i12 + 1) % profile.Count]);
         faces[i].AddVertex(vertices[(i12 + 1) % profile.Count + profile.Count]);
         faces[i].AddVertex(vertices[i12 + profile.Count]);
         faces[i].AddEdge(edges[i12 + profile.Count * 2], false);
         faces[i].AddEdge(edges[i12 + profile.Count], false);
         faces[i].AddEdge(edges[(i12 + 1) % profile.Count + profile.Count * 2], true);
         faces[i].AddEdge(edges[i12], true); i++;
      }
      Faces[0].CalculatePlaneFromNormal(new norvoTia.sdGeometry.Point3DRat(0, 0, -1)); Faces[0].OwnerSolid = this;
      Faces[0].BuildCoordinateSystem();
      DisplayFaceCsRat displayFace = new DisplayFaceCsRat(); Faces[0].DisplayFaceList.Add(displayFace);
      int vertexCount = Faces[0].VertexList.Count;
      for (int i14 = 0; i14 <= vertexCount - 1; i14++)
      {
         displayFace.AddVertexOnce(Faces[0].VertexList[i14]);
      }
      displayFace.EdgePointers.AddRange(Faces[0].EdgePointers2);
      Faces[1].CalculatePlaneFromNormal(new norvoTia.sdGeometry.Point3DRat(0, 0, 1)); Faces[1].OwnerSolid = this;
      Faces[1].BuildCoordinateSystem();
      displayFace = new DisplayFaceCsRat(); Faces[1].DisplayFaceList.Add(displayFace);
      vertexCount = Faces[1].VertexList.Count;
      for (int i10 = 0; i10 <= vertexCount - 1; i10++)
      {
         displayFace.AddVertexOnce(Faces[1].VertexList[i10]);
      }
      displayFace.EdgePointers.AddRange(Faces[1].EdgePointers2);
      for (int i18 = 2; i18 <= profile.Count + 1; i18++)
      {
         Faces[i18].UpdateNormal(); Faces[i18].OwnerSolid = this;
         displayFace = new DisplayFaceCsRat(); Faces[i18].DisplayFaceList.Add(displayFace);
         vertexCount = Faces[i18].VertexList.Count;
         for (int i17 = 0; i17 <= vertexCount - 1; i17++)
         {
            displayFace.AddVertexOnce(Faces[i18].VertexList[i17]);
         }
         displayFace.EdgePointers.AddRange(Faces[i18].EdgePointers2);
      };
      // RepairFace runs over every face in Faces, not only the ones this call added.
      for (int i19 = 0; i19 <= Faces.Count - 1; i19++)
      {
         Faces[i19].RepairFace();
      }
      RebuildTriangles(); UpdateBounds();
   }
   [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
   internal void BuildRevolution(norvoTia.sdGeometry.Point3D[] profile, int profileCount, int segments)
   {
      // There is one ring per profile point, and edge sets come in pairs. Set 2k holds ring k's
      // circumferential edges and set 2k+1 the edges from ring k to the next ring. The last ring
      // connects back to ring 0, so the profile is treated as a closed loop.
      Geometry2.SolidMesh[] rings = new Geometry2.SolidMesh[profileCount]; global::Geometry.Topology.EdgeSet[] edgeSets = new global::Geometry.Topology.EdgeSet[profileCount * 2];
      int k0 = 0;
      for (; k0 < rings.Length; k0++) { rings[k0] = new Geometry2.SolidMesh(); } k0 = 0;
      for (; k0 < edgeSets.Length; k0++) { edgeSets[k0] = new global::Geometry.Topology.EdgeSet(); } int i = 0;
      int k2 = 0;
      norvoTia.sdGeometry.Point3D yAxisPoint = new norvoTia.sdGeometry.Point3D(0, 0, 0);
      norvoTia.sdGeometry.Point3D origin = new norvoTia.sdGeometry.Point3D(0, 0, 0);
      yAxisPoint.x = 0; yAxisPoint.y = 1; yAxisPoint.z = 0;
      // The working buffer holds 1000 points, so a profileCount above that throws
      // IndexOutOfRangeException.
      norvoTia.sdGeometry.Point3D[] points = new norvoTia.sdGeometry.Point3D[1000];
      int pointCount = 0;
      k0 = 0;
      for (; k0 < profileCount; k0++) { points[pointCount++] = profile[k0]; }
      double sweepAngle = 360;
      norvoTia.sdGeometry.sdMatrix matrix = new norvoTia.sdGeometry.sdMatrix();
      // sweepAngle is fixed at 360, so this branch always runs.
      if (sweepAngle == 360)
      {
         // The step is in degrees; segments 12 gives 30. Each vertex is placed first, then its
         // point is rotated about the y axis through the origin for the next one. After segments
         // steps the point has turned a full circle, and the closing edge back to vertex 0
         // completes the ring.
         double step = (double)(sweepAngle / segments);
         for (k2 = 0; k2 <= profileCount - 1; k2++)
         {
            int i3;
            for (i3 = 0; i3 <= segments - 1; i3++)
            {
               sd3dVertex vertex = new sd3dVertex(points[k2].To3DRat, this); Vertices.Add(vertex); rings[k2].Points.Add(points[k2]); rings[k2].Vertices.Add(vertex); matrix.SetIdentity(); matrix.Rotate(yAxisPoint, origin, step); matrix.TransFormPts(ref points[k2]);
            }
            // Index holds the vertex count of the ring; the edge and face loops use it as the ring
            // size.
            rings[k2].Index = segments;
         }
         // Example: profileCount 10 gives interval 2, so rings 0, 2, 4 and 6 get flagged ring
         // edges, and no more than four rings are marked. The same interval picks connecting edges
         // by segment index k0, at most four per ring pair.
         int markInterval = Math.Max(1, profileCount / 4); int markedRings = 0; int markedEdges = 0;
         for (k2 = 0; k2 <= profileCount - 2; k2++)
         {
            if (rings[k2].Index > 1)
            {
               k0 = 0;
               sd3dEdge edge;
               for (; k0 <= rings[k2].Index - 2; k0++)
               {
                  edge = new sd3dEdge(rings[k2].Vertices[k0], rings[k2].Vertices[k0 + 1]);
                  Edges.Add(edge); if (k2 % markInterval == 0 && markedRings < 4) { edge.Flagged = true; } else { edge.Flagged = false; }
                  edgeSets[i].Edges.Add(edge);
               }
               edge = new sd3dEdge(rings[k2].Vertices[k0], rings[k2].Vertices[0]);
               Edges.Add(edge);
               edgeSets[i].Edges.Add(edge);
               i += 1;
               if (k2 % markInterval == 0 && markedRings < 4) { edge.Flagged = true; } else { edge.Flagged = false; }
               markedEdges = 0;
               if (rings[k2 + 1].Index > 1)
               {
                  k0 = 0;
                  for (; k0 <= rings[k2].Index - 1; k0++)
                  {
                     edge = new sd3dEdge(rings[k2].Vertices[k0], rings[k2 + 1].Vertices[k0]);
                     Edges.Add(edge);
                     edgeSets[i].Edges.Add(edge);
                     if (k0 % markInterval == 0 && markedEdges < 4)
                     {
                        markedEdges++; edge.Flagged = true;
                     }
                     else
                     { edge.Flagged = false; }
                  }
               }
               // Inside the outer test, i advances even when the next ring has no connecting
               // edges. This keeps ring k's sets at 2k and 2k+1, which AddQuadFace expects.
               i += 1;
            };
            if (k2 % markInterval == 0) { markedRings++; }
         }
         // The loop has left k2 at profileCount - 1, so this block builds the last ring and its
         // connecting edges back to ring 0. Flagged is not set on this ring's own edges.
         markedEdges = 0;
         if (rings[k2].Index > 1)
         {
            k0 = 0;
            for (; k0 <= rings[k2].Index - 2; k0++)
            {
               sd3dEdge edge = new sd3dEdge(rings[k2].Vertices[k0], rings[k2].Vertices[k0 + 1]);
               Edges.Add(edge);
               edgeSets[i].Edges.Add(edge);
            }
            sd3dEdge closingEdge = new sd3dEdge(rings[k2].Vertices[k0], rings[k2].Vertices[0]);
            Edges.Add(closingEdge);
            edgeSets[i].Edges.Add(closingEdge);
            i += 1;
            markedEdges = 0;
            if (rings[0].Index > 1)
            {
               k0 = 0;
               for (; k0 <= rings[k2].Index - 1; k0++)
               {
                  sd3dEdge edge = new sd3dEdge(rings[k2].Vertices[k0], rings[0].Vertices[k0]);
                  Edges.Add(edge);
                  edgeSets[i].Edges.Add(edge);
                  if (k0 % markInterval == 0 && markedEdges < 4)
                  {
                     edge.Flagged = true;
                     markedEdges++;
                  }
                  else
                  {
                     edge.Flagged = false;
                  }
               }
            }
            i += 1;
         }
         for (k2 = 0; k2 <= profileCount - 2; k2++)
         {
            if (rings[k2].Index > 1 && rings[k2 + 1].Index > 1)
            {
               int a, b, c;
               for (k0 = 0; k0 <= rings[k2].Index - 2; k0++)
               {
                  // a, b and c select ring k's set, its connecting set and the next ring's set.
                  // After the loop, k0 is Index - 1, and pairing it with 0 closes the seam.
                  a = k2 * 2; b = a + 1; c = a + 2;
                  AddQuadFace(rings, edgeSets, k0, k0 + 1, k2, k2 + 1, a, b, c);
               }
               a = k2 * 2; b = a + 1; c = a + 2;
               AddQuadFace(rings, edgeSets, k0, 0, k2, k2 + 1, a, b, c);
            }
         }
         // k2 is again profileCount - 1, and c = 0 picks ring 0's set, closing the surface between
         // the last and first profile points.
         if (rings[k2].Index > 1 && rings[0].Index > 1)
         {
            int a, b, c;
            for (k0 = 0; k0 <= rings[k2].Index - 2; k0++)
            {
               a = k2 * 2; b = a + 1; c = 0;
               AddQuadFace(rings, edgeSets, k0, k0 + 1, k2, 0, a, b, c);
            }
            a = k2 * 2; b = a + 1; c = 0;
            AddQuadFace(rings, edgeSets, k0, 0, k2, 0, a, b, c);
         }
      }
      // Normals are computed concurrently, one ComputeFaceNormal call per face index, before the
      // serial loop below sets OwnerSolid and builds the display faces.
      Parallel.For(0, Faces.Count, ComputeFaceNormal);
      for (k0 = 0; k0 <= Faces.Count - 1; k0++)
      {
         Faces[k0].OwnerSolid = this;
         DisplayFaceCsRat displayFace = new DisplayFaceCsRat(); Faces[k0].DisplayFaceList.Add(displayFace);
         int vertexCount = Faces[k0].VertexList.Count;
         for (int i6 = 0; i6 <= vertexCount - 1; i6++)
         {
            displayFace.AddVertexOnce(Faces[k0].VertexList[i6]);
         }
         displayFace.EdgePointers.AddRange(Faces[k0].EdgePointers2);
      }
      UpdateBounds(); RebuildTriangles();
   }
#endregion "Subroutines Procedures Functions et cetera"
#endregion "Subroutines Procedures Sort"
}//end of sd3dSolid
}
