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
   internal void BuildRationalPrism(List<norvoTia.sdGeometry.Point2DRat> va, Rational v0, double v1)
   {
      v0 = Rational.Abs(v0);
      sd3dVertex[] va2 = new sd3dVertex[va.Count * 2];
      int i = 0;
      for (int i2 = 0; i2 <= va.Count - 1; i2++)
      {
         va2[i] = new sd3dVertex(new norvoTia.sdGeometry.Point3DRat(va[i2].x, va[i2].y), this); AddVertex(va2[i]); i++;
      }
      norvoTia.sdGeometry.Point3DRatList va4 = new norvoTia.sdGeometry.Point3DRatList();
      for (int i5 = 0; i5 <= va.Count - 1; i5++)
      {
         va4.Add(new norvoTia.sdGeometry.Point3DRat(va[i5].x, va[i5].y));
      }
      for (int i6 = 0; i6 <= va.Count - 1; i6++)
      {
         va2[i] = new sd3dVertex(new norvoTia.sdGeometry.Point3DRat(va4[i6].x, va4[i6].y, v0), this); AddVertex(va2[i]); i++;
      }
      sd3dEdge[] va7 = new sd3dEdge[va.Count * 3];
      i = 0;
      for (int i8 = 0; i8 <= va.Count - 1; i8++)
      {
         va7[i] = new sd3dEdge(va2[i8], va2[(i8 + 1) % va.Count]); Edges.Add(va7[i]); va7[i].Flagged = true; i++;
      }
      for (int i9 = va.Count; i9 <= va.Count * 2 - 1; i9++)
      {
         va7[i] = new sd3dEdge(va2[i9], va2[(i9 + 1) % va.Count + va.Count]); Edges.Add(va7[i]); va7[i].Flagged = true; i++;
      }
      for (int i10 = 0; i10 <= va.Count - 1; i10++)
      {
         va7[i] = new sd3dEdge(va2[i10], va2[i10 + va.Count]); Edges.Add(va7[i]); va7[i].Flagged = true; i++;
      }
      sd3dFace[] va9 = new sd3dFace[va.Count + 2];
      for (int i11 = 0; i11 <= va.Count + 1; i11++)
      {
         va9[i11] = new sd3dFace(); Faces.Add(va9[i11]);
      }
      for (int i12 = va.Count - 1; i12 >= 0; i12 -= 1)
      {
         va9[0].AddVertex(va2[i12]);
         va9[0].AddEdge(va7[i12], false);
      }
      for (int i13 = 0; i13 <= va.Count - 1; i13++)
      {
         va9[1].AddVertex(va2[i13 + va.Count]);
         va9[1].AddEdge(va7[i13 + va.Count], true);
      }
      i = 2;
      for (int i14 = 0; i14 <= va.Count - 1; i14++)
      {
         va9[i].AddVertex(va2[i14]);
         va9[i].AddVertex(va2[(i14 + 1) % va.Count]);
         va9[i].AddVertex(va2[(i14 + 1) % va.Count + va.Count]);
         va9[i].AddVertex(va2[i14 + va.Count]);
         va9[i].AddEdge(va7[i14 + va.Count * 2], false);
         va9[i].AddEdge(va7[i14 + va.Count], false);
         va9[i].AddEdge(va7[(i14 + 1) % va.Count + va.Count * 2], true);
         va9[i].AddEdge(va7[i14], true); i++;
      }
      Faces[0].CalculatePlaneFromNormal(new norvoTia.sdGeometry.Point3DRat(0, 0, -1)); Faces[0].OwnerSolid = this;
      DisplayFaceCsRat vaA = new DisplayFaceCsRat(); Faces[0].DisplayFaceList.Add(vaA);
      int vaB = Faces[0].VertexList.Count;
      for (int i15 = 0; i15 <= vaB - 1; i15++)
      {
         vaA.AddVertexOnce(Faces[0].VertexList[i15]);
      }
      vaA.EdgePointers.AddRange(Faces[0].EdgePointers2);
      Faces[1].CalculatePlaneFromNormal(new norvoTia.sdGeometry.Point3DRat(0, 0, 1)); Faces[1].OwnerSolid = this;
      vaA = new DisplayFaceCsRat(); Faces[1].DisplayFaceList.Add(vaA);
      vaB = Faces[1].VertexList.Count;
      for (int i16 = 0; i16 <= vaB - 1; i16++)
      {
         vaA.AddVertexOnce(Faces[1].VertexList[i16]);
      }
      vaA.EdgePointers.AddRange(Faces[1].EdgePointers2);
      for (int i17 = 2; i17 <= va.Count + 1; i17++)
      {
         Faces[i17].UpdateNormal(); Faces[i17].OwnerSolid = this;
         vaA = new DisplayFaceCsRat(); Faces[i17].DisplayFaceList.Add(vaA);
         vaB = Faces[i17].VertexList.Count;
         for (int i18 = 0; i18 <= vaB - 1; i18++)
         {
            vaA.AddVertexOnce(Faces[i17].VertexList[i18]);
         }
         vaA.EdgePointers.AddRange(Faces[i17].EdgePointers2);
      };
      RebuildTriangles(); UpdateBounds();
   }
   [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
   internal void BuildTaperedPrism(norvoTia.sdGeometry.Point2DList va, double v0, double v1)
   {
      v0 = Math.Abs(v0);
      sd3dVertex[] va2 = new sd3dVertex[va.Count * 2];
      int i = 0;
      for (int i2 = 0; i2 <= va.Count - 1; i2++)
      {
         va2[i] = new sd3dVertex(new norvoTia.sdGeometry.Point3DRat(va[i2]), this); AddVertex(va2[i]); i++;
      }
      norvoTia.sdGeometry.Polygon va4 = new norvoTia.sdGeometry.Polygon();
      va4.profile.AddRange(va.ToArray());
      double v6 = v0 / Math.Tan(norvoTia.sdGeometry.sdMath.Toradian(v1));
      norvoTia.sdGeometry.Point2D v7 = new norvoTia.sdGeometry.Point2D();
      norvoTia.sdGeometry.Point2D v8 = new norvoTia.sdGeometry.Point2D();
      va4.GetBoundBox(ref v7, ref v8);
      norvoTia.sdGeometry.Point3DList va9 = new norvoTia.sdGeometry.Point3DList();
      for (int i10 = 0; i10 <= va.Count - 1; i10++)
      {
         va9.Add(new norvoTia.sdGeometry.Point3D(va[i10]));
      }
      double va10 = v8.x - v7.x;
      double v11 = va10 / (va10 - 2 * v6);
      v11 = 1 / v11; v11 = 1;
      norvoTia.sdGeometry.sdMatrix v12 = new norvoTia.sdGeometry.sdMatrix();
      v12.SetIdentity();
      v12.Scale(v11, v11, 1, new norvoTia.sdGeometry.Point3D(va4.Centroid));
      v12.TransFormPts(va9, va9.Count);
      for (int i13 = 0; i13 <= va.Count - 1; i13++)
      {
         va2[i] = new sd3dVertex(new norvoTia.sdGeometry.Point3DRat((Rational)va9[i13].x, (Rational)va9[i13].y, (Rational)v0),
            this); AddVertex(va2[i]); i++;
      }
      sd3dEdge[] va14 = new sd3dEdge[va.Count * 3];
      i = 0;
      for (int i15 = 0; i15 <= va.Count - 1; i15++)
      {
         va14[i] = new sd3dEdge(va2[i15], va2[(i15 + 1) % va.Count]); Edges.Add(va14[i]); va14[i].Flagged = true; i++;
      }
      for (int i16 = va.Count; i16 <= va.Count * 2 - 1; i16++)
      {
         va14[i] = new sd3dEdge(va2[i16], va2[(i16 + 1) % va.Count + va.Count]); Edges.Add(va14[i]); va14[i].Flagged = true; i++;
      }
      for (int i17 = 0; i17 <= va.Count - 1; i17++)
      {
         va14[i] = new sd3dEdge(va2[i17], va2[i17 + va.Count]); Edges.Add(va14[i]); va14[i].Flagged = true; i++;
      }
      int va16 = va.Count * 2 + 2;
      sd3dFace[] va17 = new sd3dFace[va16];
      for (int i18 = 0; i18 <= va16 - 1; i18++)
      {
         va17[i18] = new sd3dFace(); Faces.Add(va17[i18]);
      }
      for (int i19 = va.Count - 1; i19 >= 0; i19 -= 1)
      {
         va17[0].AddVertex(va2[i19]);
         va17[0].AddEdge(va14[i19], false);
      }
      for (int i20 = 0; i20 <= va.Count - 1; i20++)
      {
         va17[1].AddVertex(va2[i20 + va.Count]);
         va17[1].AddEdge(va14[i20 + va.Count], true);
      }
      i = 2;
      for (int i21 = 0; i21 <= va.Count - 1; i21++)
      {
         sd3dEdge vaB = new sd3dEdge(va2[i21], va2[(i21 + 1) % va.Count + va.Count]); Edges.Add(vaB);
         va17[i].AddVertex(va2[i21]);
         va17[i].AddVertex(va2[(i21 + 1) % va.Count]);
         va17[i].AddVertex(va2[(i21 + 1) % va.Count + va.Count]);
         va17[i].AddEdge(vaB, false);
         va17[i].AddEdge(va14[(i21 + 1) % va.Count + va.Count * 2], true);
         va17[i].AddEdge(va14[i21], true); i++;
         va17[i].AddVertex(va2[i21]);
         va17[i].AddVertex(va2[(i21 + 1) % va.Count + va.Count]);
         va17[i].AddVertex(va2[i21 + va.Count]);
         va17[i].AddEdge(va14[i21 + va.Count * 2], false);
         va17[i].AddEdge(va14[i21 + va.Count], false);
         va17[i].AddEdge(vaB, true); i++;
      }
      Faces[0].CalculatePlaneFromNormal(new norvoTia.sdGeometry.Point3DRat(0, 0, -1)); Faces[0].OwnerSolid = this;
      Faces[0].BuildCoordinateSystem();
      DisplayFaceCsRat vaD = new DisplayFaceCsRat(); Faces[0].DisplayFaceList.Add(vaD);
      int vaE = Faces[0].VertexList.Count;
      for (int i22 = 0; i22 <= vaE - 1; i22++)
      {
         vaD.AddVertexOnce(Faces[0].VertexList[i22]);
      }
      vaD.EdgePointers.AddRange(Faces[0].EdgePointers2);
      Faces[1].CalculatePlaneFromNormal(new norvoTia.sdGeometry.Point3DRat(0, 0, 1)); Faces[1].OwnerSolid = this;
      Faces[1].BuildCoordinateSystem();
      vaD = new DisplayFaceCsRat(); Faces[1].DisplayFaceList.Add(vaD);
      vaE = Faces[1].VertexList.Count;
      for (int i23 = 0; i23 <= vaE - 1; i23++)
      {
         vaD.AddVertexOnce(Faces[1].VertexList[i23]);
      }
      vaD.EdgePointers.AddRange(Faces[1].EdgePointers2);
      for (int i24 = 2; i24 <= va16 - 1; i24++)
      {
         Faces[i24].UpdateNormal(); Faces[i24].OwnerSolid = this;
         vaD = new DisplayFaceCsRat(); Faces[i24].DisplayFaceList.Add(vaD);
         vaE = Faces[i24].VertexList.Count;
         for (int i25 = 0; i25 <= vaE - 1; i25++)
         {
            vaD.AddVertexOnce(Faces[i24].VertexList[i25]);
         }
         vaD.EdgePointers.AddRange(Faces[i24].EdgePointers2);
      };
      RebuildTriangles(); UpdateBounds();
   }
   [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
   internal void AddPolygonFace(norvoTia.sdGeometry.Point3DList va)
   {
      sd3dVertex[] va2 = new sd3dVertex[va.Count];
      int i = 0;
      for (int i3 = 0; i3 <= va.Count - 1; i3++)
      {
         va2[i] = new sd3dVertex(new norvoTia.sdGeometry.Point3DRat(va[i3]), this); AddVertex(va2[i]); i++;
      }
      sd3dEdge[] va6 = new sd3dEdge[va.Count];
      i = 0;
      for (int i7 = 0; i7 <= va.Count - 1; i7++)
      {
         va6[i] = new sd3dEdge(va2[i7], va2[(i7 + 1) % va.Count]); Edges.Add(va6[i]); va6[i].Flagged = true; i++;
      }
      sd3dFace vaA = new sd3dFace(); Faces.Add(vaA);
      for (int i10 = 0; i10 <= va.Count - 1; i10++)
      {
         vaA.AddVertex(va2[i10]);
         vaA.AddEdge(va6[i10], true);
      }
      Faces[0].CalculatePlaneFromNormal(new norvoTia.sdGeometry.Point3DRat(0, 0, -1)); Faces[0].OwnerSolid = this;
      DisplayFaceCsRat vaE = new DisplayFaceCsRat(); Faces[0].DisplayFaceList.Add(vaE);
      int vaF = Faces[0].VertexList.Count;
      for (int i11 = 0; i11 <= vaF - 1; i11++)
      {
         vaE.AddVertexOnce(Faces[0].VertexList[i11]);
      }
      vaE.EdgePointers.AddRange(Faces[0].EdgePointers2);
   }
   [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
   internal void BuildExtrusion(norvoTia.sdGeometry.Point2DList va, double v0)
   {
      v0 = Math.Abs(v0);
      sd3dVertex[] va2 = new sd3dVertex[va.Count * 2];
      int i = 0;
      for (int i2 = 0; i2 <= va.Count - 1; i2++)
      {
         va2[i] = new sd3dVertex(new norvoTia.sdGeometry.Point3DRat(va[i2]), this); AddVertex(va2[i]); i++;
      }
      for (int i3 = 0; i3 <= va.Count - 1; i3++)
      {
         va2[i] = new sd3dVertex(new norvoTia.sdGeometry.Point3DRat((Rational)va[i3].x, (Rational)va[i3].y, (Rational)v0),
            this); AddVertex(va2[i]); i++;
      }
      sd3dEdge[] va6 = new sd3dEdge[va.Count * 3];
      i = 0;
      for (int i7 = 0; i7 <= va.Count - 1; i7++)
      {
         va6[i] = new sd3dEdge(va2[i7], va2[(i7 + 1) % va.Count]); Edges.Add(va6[i]); va6[i].Flagged = true; i++;
      }
      for (int i8 = va.Count; i8 <= va.Count * 2 - 1; i8++)
      {
         va6[i] = new sd3dEdge(va2[i8], va2[(i8 + 1) % va.Count + va.Count]); Edges.Add(va6[i]); va6[i].Flagged = true; i++;
      }
      for (int i9 = 0; i9 <= va.Count - 1; i9++)
      {
         va6[i] = new sd3dEdge(va2[i9], va2[i9 + va.Count]); Edges.Add(va6[i]); va6[i].Flagged = true; i++;
      }
      sd3dFace[] va8 = new sd3dFace[va.Count + 2];
      for (int i9 = 0; i9 <= va.Count + 1; i9++)
      {
         va8[i9] = new sd3dFace(); Faces.Add(va8[i9]);
      }
      for (int i10 = va.Count - 1; i10 >= 0; i10 -= 1)
      {
         va8[0].AddVertex(va2[i10]);
         va8[0].AddEdge(va6[i10], false);
      }
      for (int i11 = 0; i11 <= va.Count - 1; i11++)
      {
         va8[1].AddVertex(va2[i11 + va.Count]);
         va8[1].AddEdge(va6[i11 + va.Count], true);
      }
      i = 2;
      for (int i12 = 0; i12 <= va.Count - 1; i12++)
      {
         va8[i].AddVertex(va2[i12]);
         va8[i].AddVertex(va2[(i12 + 1) % va.Count]);
         va8[i].AddVertex(va2[(i12 + 1) % va.Count + va.Count]);
         va8[i].AddVertex(va2[i12 + va.Count]);
         va8[i].AddEdge(va6[i12 + va.Count * 2], false);
         va8[i].AddEdge(va6[i12 + va.Count], false);
         va8[i].AddEdge(va6[(i12 + 1) % va.Count + va.Count * 2], true);
         va8[i].AddEdge(va6[i12], true); i++;
      }
      Faces[0].CalculatePlaneFromNormal(new norvoTia.sdGeometry.Point3DRat(0, 0, -1)); Faces[0].OwnerSolid = this;
      Faces[0].BuildCoordinateSystem();
      DisplayFaceCsRat va9 = new DisplayFaceCsRat(); Faces[0].DisplayFaceList.Add(va9);
      int va10 = Faces[0].VertexList.Count;
      for (int i14 = 0; i14 <= va10 - 1; i14++)
      {
         va9.AddVertexOnce(Faces[0].VertexList[i14]);
      }
      va9.EdgePointers.AddRange(Faces[0].EdgePointers2);
      Faces[1].CalculatePlaneFromNormal(new norvoTia.sdGeometry.Point3DRat(0, 0, 1)); Faces[1].OwnerSolid = this;
      Faces[1].BuildCoordinateSystem();
      va9 = new DisplayFaceCsRat(); Faces[1].DisplayFaceList.Add(va9);
      va10 = Faces[1].VertexList.Count;
      for (int i10 = 0; i10 <= va10 - 1; i10++)
      {
         va9.AddVertexOnce(Faces[1].VertexList[i10]);
      }
      va9.EdgePointers.AddRange(Faces[1].EdgePointers2);
      for (int i18 = 2; i18 <= va.Count + 1; i18++)
      {
         Faces[i18].UpdateNormal(); Faces[i18].OwnerSolid = this;
         va9 = new DisplayFaceCsRat(); Faces[i18].DisplayFaceList.Add(va9);
         va10 = Faces[i18].VertexList.Count;
         for (int i17 = 0; i17 <= va10 - 1; i17++)
         {
            va9.AddVertexOnce(Faces[i18].VertexList[i17]);
         }
         va9.EdgePointers.AddRange(Faces[i18].EdgePointers2);
      };
      for (int i19 = 0; i19 <= Faces.Count - 1; i19++)
      {
         Faces[i19].RepairFace();
      }
      RebuildTriangles(); UpdateBounds();
   }
   [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
   internal void BuildRevolution(norvoTia.sdGeometry.Point3D[] vaG, int vaH, int vaI)
   {
      Geometry2.SolidMesh[] vaD = new Geometry2.SolidMesh[vaH]; global::Geometry.Topology.EdgeSet[] vaE = new global::Geometry.Topology.EdgeSet[vaH * 2];
      int k0 = 0;
      for (; k0 < vaD.Length; k0++) { vaD[k0] = new Geometry2.SolidMesh(); } k0 = 0;
      for (; k0 < vaE.Length; k0++) { vaE[k0] = new global::Geometry.Topology.EdgeSet(); } int i = 0;
      int k2 = 0;
      norvoTia.sdGeometry.Point3D j = new norvoTia.sdGeometry.Point3D(0, 0, 0);
      norvoTia.sdGeometry.Point3D k = new norvoTia.sdGeometry.Point3D(0, 0, 0);
      j.x = 0; j.y = 1; j.z = 0;
      norvoTia.sdGeometry.Point3D[] l = new norvoTia.sdGeometry.Point3D[1000];
      int m = 0;
      k0 = 0;
      for (; k0 < vaH; k0++) { l[m++] = vaG[k0]; }
      double l2 = 360;
      norvoTia.sdGeometry.sdMatrix matrix = new norvoTia.sdGeometry.sdMatrix();
      if (l2 == 360)
      {
         double s = (double)(l2 / vaI);
         for (k2 = 0; k2 <= vaH - 1; k2++)
         {
            int i3;
            for (i3 = 0; i3 <= vaI - 1; i3++)
            {
               sd3dVertex vertex = new sd3dVertex(l[k2].To3DRat, this); Vertices.Add(vertex); vaD[k2].Points[i3] = l[k2]; vaD[k2].Vertices.Add(vertex); matrix.SetIdentity(); matrix.Rotate(j, k, s); matrix.TransFormPts(ref l[k2]);
            }
            vaD[k2].Index = vaI;
         }
         int i4 = (vaH / 4); int i5 = 0; int i6 = 0;
         for (k2 = 0; k2 <= vaH - 2; k2++)
         {
            if (vaD[k2].Index > 1)
            {
               k0 = 0;
               sd3dEdge v;
               for (; k0 <= vaD[k2].Index - 2; k0++)
               {
                  v = new sd3dEdge(vaD[k2].Vertices[k0], vaD[k2].Vertices[k0 + 1]);
                  Edges.Add(v); if (k2 % i4 == 0 && i5 < 4) { v.Flagged = true; } else { v.Flagged = false; }
                  vaE[i].Edges.Add(v);
               }
               v = new sd3dEdge(vaD[k2].Vertices[k0], vaD[k2].Vertices[0]);
               Edges.Add(v);
               vaE[i].Edges.Add(v);
               i += 1;
               if (k2 % i4 == 0 && i5 < 4) { v.Flagged = true; } else { v.Flagged = false; }
               i6 = 0;
               if (vaD[k2 + 1].Index > 1)
               {
                  k0 = 0;
                  for (; k0 <= vaD[k2].Index - 1; k0++)
                  {
                     v = new sd3dEdge(vaD[k2].Vertices[k0], vaD[k2 + 1].Vertices[k0]);
                     Edges.Add(v);
                     vaE[i].Edges.Add(v);
                     if (k0 % i4 == 0 && i6 < 4)
                     {
                        i6++; v.Flagged = true;
                     }
                     else
                     { v.Flagged = false; }
                  }
               }
               i += 1;
            };
            if (k2 % i4 == 0) { i5++; }
         }
         i6 = 0;
         if (vaD[k2].Index > 1)
         {
            k0 = 0;
            for (; k0 <= vaD[k2].Index - 2; k0++)
            {
               sd3dEdge v = new sd3dEdge(vaD[k2].Vertices[k0], vaD[k2].Vertices[k0 + 1]);
               Edges.Add(v);
               vaE[i].Edges.Add(v);
            }
            sd3dEdge vaS = new sd3dEdge(vaD[k2].Vertices[k0], vaD[k2].Vertices[0]);
            Edges.Add(vaS);
            vaE[i].Edges.Add(vaS);
            i += 1;
            i6 = 0;
            if (vaD[0].Index > 1)
            {
               k0 = 0;
               for (; k0 <= vaD[k2].Index - 1; k0++)
               {
                  sd3dEdge v = new sd3dEdge(vaD[k2].Vertices[k0], vaD[0].Vertices[k0]);
                  Edges.Add(v);
                  vaE[i].Edges.Add(v);
                  if (k0 % i4 == 0 && i6 < 4)
                  {
                     v.Flagged = true;
                     i6++;
                  }
                  else
                  {
                     v.Flagged = false;
                  }
               }
            }
            i += 1;
         }
         for (k2 = 0; k2 <= vaH - 2; k2++)
         {
            if (vaD[k2].Index > 1 && vaD[k2 + 1].Index > 1)
            {
               int a, b, c;
               for (k0 = 0; k0 <= vaD[k2].Index - 2; k0++)
               {
                  a = k2 * 2; b = a + 1; c = a + 2;
                  AddQuadFace(vaD, vaE, k0, k0 + 1, k2, k2 + 1, a, b, c);
               }
               a = k2 * 2; b = a + 1; c = a + 2;
               AddQuadFace(vaD, vaE, k0, 0, k2, k2 + 1, a, b, c);
            }
         }
         if (vaD[k2].Index > 1 && vaD[0].Index > 1)
         {
            int a, b, c;
            for (k0 = 0; k0 <= vaD[k2].Index - 2; k0++)
            {
               a = k2 * 2; b = a + 1; c = 0;
               AddQuadFace(vaD, vaE, k0, k0 + 1, k2, 0, a, b, c);
            }
            a = k2 * 2; b = a + 1; c = 0;
            AddQuadFace(vaD, vaE, k0, 0, k2, 0, a, b, c);
         }
      }
      Parallel.For(0, Faces.Count, ComputeFaceNormal);
      for (k0 = 0; k0 <= Faces.Count - 1; k0++)
      {
         Faces[k0].OwnerSolid = this;
         DisplayFaceCsRat vaS = new DisplayFaceCsRat(); Faces[k0].DisplayFaceList.Add(vaS);
         int vaT = Faces[k0].VertexList.Count;
         for (int i6 = 0; i6 <= vaT - 1; i6++)
         {
            vaS.AddVertexOnce(Faces[k0].VertexList[i6]);
         }
         vaS.EdgePointers.AddRange(Faces[k0].EdgePointers2);
      }
      UpdateBounds(); RebuildTriangles();
   }
#endregion "Subroutines Procedures Functions et cetera"
#endregion "Subroutines Procedures Sort"
}//end of sd3dSolid
}
