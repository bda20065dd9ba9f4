/*
 * Writes a solid to a binary stream, reads it back and exports it as DXF. Serialize writes a
 * leading string, mode 4, the base data, vertex, edge and face counts, each list, the transform,
 * an optional auxiliary node and three flags. Deserialize dispatches on the mode to one of four
 * readers. Each newer reader calls the older one, then reads the fields that were added after it.
 * WriteDxfBody emits the vertices and triangles as a polyface mesh, using the handle range that
 * AssignId reserves. SolidPlaneBuilder turns the solid's triangles into planes with unit normals.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Linq;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using norvoTia.Professional;
using norvoTia.Objects.Solid;
using norvoTia.Objects;
using Resources;
namespace norvoTia.Objects.Solid
{
    public partial class sd3dSolid : sdBase, norvoTia.Interface.ILit, norvoTia.Interface.IShadingstatus, Drawing2.GouraudObject, norvoTia.Professional.IParallel
    {
        /// <summary>
        /// Sets the type-wide defaults once, before the class is first used: triangle edges are not
        /// drawn, the self-intersection check and face repair flags are off, and ambient and
        /// diffuse light start at 0.4 and 0.2.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        static sd3dSolid()
        {
            DrawTriangleEdges = false;
            IgnoreSolidExtrudedSelfIntersectCheck = false;
            ambientLight = 0.4f;
            diffuseLight = 0.2f;
            cloneTime = 0;
            lastCloneTime = 1;
            RepairFaceb = false;
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public override void Serialize(BinaryWriter writer)
        {
            writer.Write(StringTable.GetString2(22248));
            {
                // Mode 4 sends this stream to ReadVersion4 on load, so the writes below must keep
                // exactly the order in which ReadVersion4 and the readers it chains to consume
                // them.
                int Mode = 4;
                writer.Write(Mode);
            }
            base.Serialize(writer);
            // All three counts come before any element, so the reader can create every placeholder
            // before it fills any of them.
            writer.Write(Vertices.Count);
            writer.Write(Edges.Count);
            writer.Write(Faces.Count);


            // Every vertex, edge and face gets its list position as its number before any record
            // is written, so the numbers are current whatever a later record's serializer reads.
            for (int i = 0; i < Vertices.Count; i++)
            {
                Vertices[i].SetId(i);
            }

            for (int i = 0; i < Edges.Count; i++)
            {
                Edges[i].SetIndex(i);
            }

            for (int i = 0; i < Faces.Count; i++)
            {
                Faces[i].SetPartIndex(i);
            }


            for (int i = 0; i < Vertices.Count; i++)
            {
                Vertices[i].Serialize(writer);
            }

            for (int i = 0; i < Edges.Count; i++)
            {
                Edges[i].Serialize(writer);
            }

            for (int i = 0; i < Faces.Count; i++)
            {
                Faces[i].SerializeFace(writer);
                // Both counts are written before either list, matching ReadVersion2, which reads
                // the hole count and the display-face count before it reads the holes and then the
                // display faces.
                writer.Write(Faces[i].HoleList.Count);
                writer.Write(Faces[i].DisplayFaceList.Count);

                for (int j = 0; j < Faces[i].HoleList.Count; j++)
                {
                    Faces[i].HoleList[j].SerializeBoundary(writer);
                }

                for (int j = 0; j < Faces[i].DisplayFaceList.Count; j++)
                {
                    Faces[i].DisplayFaceList[j].SerializeEdges(writer);
                }
            }
            {
                // The transform and the auxiliary block are the fields that ReadVersion3 adds on
                // top of the version 2 layout.
                Transform.Serialize(writer);
            }
            {
                // A boolean presence flag comes before the optional node, so the reader knows
                // whether to create and read a SolidNode.
                if (AuxiliaryData != null)
                {
                    writer.Write(true);
                    AuxiliaryData.Serialize(writer);
                }
                else
                {
                    writer.Write(false);
                }
            }

            {
                // These two flags and isClosed2 are the fields that only ReadVersion4 reads.
                writer.Write(ShowReflection);
                writer.Write(CubeMapReflection);
            }


            writer.Write(isClosed2);
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public override void Deserialize(BinaryReader reader)
        {
            // Resets the transform and clears the lists first. Version 1 and 2 streams carry no
            // transform, so loading them leaves the identity, and loading into a used object does
            // not append to old geometry.
            Transform.SetIdentity();
            selectionColorId = new int[3];

            Faces.Clear();
            Edges.Clear();
            Vertices.Clear();

            // Any mode other than 1 to 4 throws before anything further is read.
            int Mode = reader.ReadInt32();
            switch (Mode)
            {
                case 1:
                    {
                        ReadVersion1(reader);
                    }
                    break;
                case 2:
                    {
                        ReadVersion2(reader);
                    }
                    break;
                case 3:
                    {
                        ReadVersion3(reader);
                    }
                    break;
                case 4:
                    {
                        ReadVersion4(reader);
                    }
                    break;
                default:
                    throw new Exception(StringTable.GetString2(16));
            }
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        void ReadVersion4(BinaryReader a)
        {
            // Version 4 is the version 3 layout followed by three booleans.
            ReadVersion3(a);
            ShowReflection = a.ReadBoolean();
            CubeMapReflection = a.ReadBoolean();
            isClosed2 = a.ReadBoolean();
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        void ReadVersion3(BinaryReader a)
        {
            // Version 3 is the version 2 layout followed by the transform and the optional
            // auxiliary node.
            ReadVersion2(a);
            Transform.Deserialize(a);
            bool floreflect = a.ReadBoolean();
            if (floreflect)
            {
                AuxiliaryData = new App.Solids.Csg.SolidNode();
                AuxiliaryData.Deserialize(a);
            }
        }


        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        void ReadVersion2(BinaryReader a)
        {
            // Reads the base data, then the three element counts, in the order Serialize wrote
            // them.
            base.Deserialize(a);
            int VertLength = a.ReadInt32();
            int EdgeCount = a.ReadInt32();
            int FaceCount = a.ReadInt32();
            // Each count is checked against the bytes left, so a corrupt count fails before
            // thousands of empty elements are allocated.
            CheckRecordCount(a, VertLength);
            CheckRecordCount(a, EdgeCount);
            CheckRecordCount(a, FaceCount);

            // Empty vertices, edges and faces are all created before any record is read, so that
            // whole lists already exist when Vertices[i].Deserialize, Edges[i].Deserialize(a,
            // this) and DeserializeFace run.
            for (int i = 0; i < VertLength; i++)
            {
                sd3dVertex v1 = new sd3dVertex(0, this);
                Vertices.Add(v1);
            }

            for (int i = 0; i < EdgeCount; i++)
            {
                sd3dEdge Edge1 = new sd3dEdge();
                Edges.Add(Edge1);
            }

            for (int i = 0; i < FaceCount; i++)
            {
                sd3dFace face1 = new sd3dFace();
                Faces.Add(face1);
            }

            for (int i = 0; i < VertLength; i++)
            {
                Vertices[i].Deserialize(a);
            }

            for (int i = 0; i < EdgeCount; i++)
            {
                Edges[i].Deserialize(a, this);
            }

            for (int i = 0; i < FaceCount; i++)
            {
                // The owner is set before DeserializeFace runs. Holes and display faces get the
                // same owner as they are created.
                Faces[i].OwnerSolid = this;
                Faces[i].DeserializeFace(a);
                int LocalHoleListCount = a.ReadInt32();
                int DisplayFaceListCount = a.ReadInt32();


                for (int j = 0; j < LocalHoleListCount; j++)
                {
                    sd3dFace face2 = new sd3dFace();
                    face2.OwnerSolid = this;
                    face2.DeserializeBoundary(a);
                    Faces[i].HoleList.Add(face2);
                }

                for (int j = 0; j < DisplayFaceListCount; j++)
                {
                    DisplayFaceCsRat face2 = new DisplayFaceCsRat();
                    face2.OwnerSolid = this;
                    face2.DeserializeData(a);
                    Faces[i].DisplayFaceList.Add(face2);
                }

                // Hole edges are marked and the face repaired only after all of its holes and
                // display faces are attached.
                Faces[i].MarkHoleEdges();
                Faces[i].RepairFace();
            }
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        void ReadVersion1(BinaryReader a)
        {
            // Reads the same layout as ReadVersion2: base data, counts, vertices, edges, then
            // faces with their holes and display faces.
            base.Deserialize(a);
            int VertLength = a.ReadInt32();
            int EdgeCount = a.ReadInt32();
            int FaceCount = a.ReadInt32();
            CheckRecordCount(a, VertLength);
            CheckRecordCount(a, EdgeCount);
            CheckRecordCount(a, FaceCount);

            for (int i = 0; i < VertLength; i++)
            {
                sd3dVertex v1 = new sd3dVertex(0, this);
                Vertices.Add(v1);
            }

            for (int i = 0; i < EdgeCount; i++)
            {
                sd3dEdge Edge1 = new sd3dEdge();
                Edges.Add(Edge1);
            }

            for (int i = 0; i < FaceCount; i++)
            {
                sd3dFace face1 = new sd3dFace();
                Faces.Add(face1);
            }

            for (int i = 0; i < VertLength; i++)
            {
                Vertices[i].Deserialize(a);
            }

            for (int i = 0; i < EdgeCount; i++)
            {
                Edges[i].Deserialize(a, this);
            }

            for (int i = 0; i < FaceCount; i++)
            {
                Faces[i].OwnerSolid = this;
                Faces[i].DeserializeFace(a);
                int LocalHoleListCount = a.ReadInt32();
                int DisplayFaceListCount = a.ReadInt32();


                for (int j = 0; j < LocalHoleListCount; j++)
                {
                    sd3dFace face2 = new sd3dFace();
                    face2.OwnerSolid = this;
                    face2.DeserializeBoundary(a);
                    Faces[i].HoleList.Add(face2);
                }

                for (int j = 0; j < DisplayFaceListCount; j++)
                {
                    DisplayFaceCsRat face2 = new DisplayFaceCsRat();
                    face2.OwnerSolid = this;
                    face2.DeserializeData(a);
                    Faces[i].DisplayFaceList.Add(face2);
                }

                Faces[i].OwnerSolid = this;
                Faces[i].MarkHoleEdges();
                Faces[i].RepairFace();
            }
        }


        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private static void CheckRecordCount(BinaryReader a, int count)
        {
            // Only seekable streams are checked. The count is compared with the remaining bytes.
            // Example: length 100, position 40, count 70 gives 70 > 60, which throws. A negative
            // count passes, and the loops that use it then run zero times.
            Stream s = a.BaseStream;
            if (s.CanSeek && count > s.Length - s.Position)
            {
                throw new Exception(StringTable.GetString2(16));
            }
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal override void AssignId(ref int id)
        {
            // Reserves one id per vertex, one per triangle and one more. With V vertices and T
            // triangles this covers the handles EntityId+1 through EntityId+V+T+1 that
            // WriteDxfBody writes.
            base.AssignId(ref id);
            id += Vertices.Count;
            id += Triangles.Count;
            id++;
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal void DumpToFile()
        {
            // Writes a text dump of the vertex coordinates and triangle indices, with every line
            // built from string-table fragments. The writer is closed only on the normal path at
            // the end.
            StreamWriter sw = new StreamWriter(StringTable.GetString2(22276));
            sw.WriteLine(StringTable.GetString2(22300) + Vertices.Count.ToString() + StringTable.GetString2(22328));
            for (int i = 0; i < Vertices.Count; i++)
            {
                sw.WriteLine(StringTable.GetString2(22334) + i.ToString() + StringTable.GetString2(22356) + Vertices[i].rationalPoint.x.ToString() + StringTable.GetString2(22328));
                sw.WriteLine(StringTable.GetString2(22334) + i.ToString() + StringTable.GetString2(22370) + Vertices[i].rationalPoint.y.ToString() + StringTable.GetString2(22328));
                sw.WriteLine(StringTable.GetString2(22334) + i.ToString() + StringTable.GetString2(22384) + Vertices[i].rationalPoint.z.ToString() + StringTable.GetString2(22328));
            }
            sw.WriteLine(StringTable.GetString2(22398) + Triangles.Count.ToString() + StringTable.GetString2(22328));
            for (int i = 0; i < Triangles.Count; i++)
            {
                sw.WriteLine(StringTable.GetString2(22426) + i.ToString() + StringTable.GetString2(22458));
                sw.WriteLine(StringTable.GetString2(22466));
                sw.WriteLine(StringTable.GetString2(22494));
                for (int j = 0; j < Triangles[i].RealIndex.Length - 1; j++)
                {
                    sw.WriteLine(StringTable.GetString2(22526) + j.ToString() + StringTable.GetString2(22548) + Triangles[i].RealIndex[j].ToString() + StringTable.GetString2(22328));
                }
            }
            sw.Close();
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal override void WriteDxfBody(StreamWriter sw, Export.DxfWriter dw)
        {
            // Writes the mesh header, then one record per vertex, one per triangle, and a closing
            // record, in that order.
            dw.WriteStringValue(0, StringTable.GetString2(12364));
            base.WriteDxfBody(sw, dw);

            if (dw.IsSupportedVersion())
            {
                dw.WriteStringValue(100, StringTable.GetString2(21574));
            }

            dw.WriteIntValue(66, 1);

            // In DXF polyline flags, 64 marks a polyface mesh. Group codes 71 and 72 then give its
            // vertex count and face count.
            dw.WriteIntValue(70, 64);

            dw.WriteIntValue(71, Vertices.Count);
            dw.WriteIntValue(72, Triangles.Count);


            for (int i = 0; i < Vertices.Count; i++)
            {
                dw.WriteStringValue(0, StringTable.GetString2(12974));
                // Vertex handles start one past EntityId. Example: with EntityId 10 and three
                // vertices, the vertices get 11, 12 and 13, the first triangle gets 14, and the
                // closing record gets 15 when there is one triangle.
                dw.WriteHandle(EntityId + i + 1);
                if (dw.IsSupportedVersion())
                {
                    dw.WriteStringValue(100, StringTable.GetString2(12990));
                }
                sw.WriteLine(StringTable.GetString2(11014));
                sw.WriteLine(LayerName);
                if (dw.IsSupportedVersion())
                {
                    dw.WriteStringValue(100, StringTable.GetString2(21610));
                    dw.WriteStringValue(100, StringTable.GetString2(21634));
                }

                dw.WriteDoubleValue(10, (double)Vertices[i].rationalPoint.x);
                dw.WriteDoubleValue(20, (double)Vertices[i].rationalPoint.y);
                dw.WriteDoubleValue(30, (double)Vertices[i].rationalPoint.z);
                // Flag 192 (128 + 64) marks a polyface mesh vertex. The face records below use
                // 128.
                dw.WriteIntValue(70, 192);
            }


            for (int i = 0; i < Triangles.Count; i++)
            {
                MeshIndex.Triangle3d triangle = Triangles[i];
                dw.WriteStringValue(0, StringTable.GetString2(12974));
                dw.WriteHandle(EntityId + i + Vertices.Count + 1);
                if (dw.IsSupportedVersion())
                {
                    dw.WriteStringValue(100, StringTable.GetString2(12990));
                }
                sw.WriteLine(StringTable.GetString2(11014));
                sw.WriteLine(LayerName);
                if (dw.IsSupportedVersion())
                {
                    dw.WriteStringValue(100, StringTable.GetString2(21682));
                }

                // A face record's position is written as zeros, since its shape comes only from
                // its vertex indices.
                dw.WriteDoubleValue(10, 0);
                dw.WriteDoubleValue(20, 0);
                dw.WriteDoubleValue(30, 0);
                dw.WriteIntValue(70, 128);

                // The first corner is repeated as the fourth index, so each triangle fills the
                // four index slots 71 to 74.
                int[] indices = new int[4];
                indices[0] = triangle.RealIndex[0];
                indices[1] = triangle.RealIndex[1];
                indices[2] = triangle.RealIndex[2];
                indices[3] = triangle.RealIndex[0];

                // When triangle lines are hidden, each index gets the sign from GetEdgeSign for
                // the side that starts at it. Example: for corners 4, 7 and 9 where 7 to 9 is not
                // a solid edge, group 72 is written as -(7+1) = -8.
                if (hideDxfTriangleline)
                {
                    try
                    {
                        for (int j = 0; j < 4; j++)
                        {
                            int n = GetEdgeSign(Vertices[indices[j]], Vertices[indices[(j + 1) % 4]]);
                            // Indices are written one-based, so vertex 0 is written as 1 or -1.
                            dw.WriteIntValue(71 + j, (indices[j] + 1) * n);
                        }
                    }
                    catch (Exception)
                    { }
                }
                else
                {
                    // Without hiding, all four indices are written positive and one-based.
                    dw.WriteIntValue(71, indices[0] + 1);
                    dw.WriteIntValue(72, indices[1] + 1);
                    dw.WriteIntValue(73, indices[2] + 1);
                    dw.WriteIntValue(74, indices[3] + 1);
                }
            }

            // The closing record takes the handle just past the last triangle's.
            dw.WriteStringValue(0, StringTable.GetString2(12718));
            dw.WriteHandle(EntityId + Triangles.Count + Vertices.Count + 1);
            if (dw.IsSupportedVersion())
            {
                dw.WriteStringValue(100, StringTable.GetString2(12990));
            }
            dw.WriteStringValue(8, LayerName);

        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        int GetEdgeSign(sd3dVertex a, sd3dVertex b)
        {
            // Scans every edge in either direction, so it costs a full pass over Edges per call,
            // and each triangle makes four calls. It returns 1 if any edge joins a and b,
            // otherwise -1.
            for (int i = 0; i < Edges.Count; i++)
            {
                if (Edges[i].PVertexList[0] == a && Edges[i].PVertexList[1] == b || Edges[i].PVertexList[0] == b && Edges[i].PVertexList[1] == a)
                {
                    return 1;
                }
            }
            return -1;
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        void norvoTia.Professional.IParallel.RunParallel()
        {
            // On this interface the parallel work is just rebuilding the triangles.
            RebuildTriangles();
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        void ComputeFaceNormal(int a)
        {
            // The face plane is built from the face's first three vertices, so the face must have
            // at least three of them.
            Faces[a].Plane2.Set(Faces[a].VertexList[0].rationalPoint, Faces[a].VertexList[1].rationalPoint, Faces[a].VertexList[2].rationalPoint);
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        void RecalculateFaceNormal(int a)
        {
            Faces[a].Plane2.Set(Faces[a].VertexList[0].rationalPoint, Faces[a].VertexList[1].rationalPoint, Faces[a].VertexList[2].rationalPoint);
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        static bool IsMarked(sd3dFace a)
        {
            // A face counts as marked exactly when its IsProcessed flag is set.
            return a.IsProcessed;
        }

        /// <summary>
        /// Holds one matrix and the solid it applies to. ApplyTransform takes a single face index,
        /// so each call touches only that face.
        /// </summary>
        sealed class ParallelTransformJob
        {
            public sdGeometry.sdMatrixRat transform;
            public sd3dSolid owner;

            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            public void ApplyTransform(int m)
            {
                // The outline is updated from the matrix before the face's cached matrices are
                // cleared.
                owner.Faces[m].UpdateOutline(transform);
                owner.Faces[m].ClearMatrices();
            }
        }
    }
}
namespace FacePlanes
{
    /// <summary>
    /// One triangle's plane: indices into the builder's VertexCoords rows, a unit normal and an
    /// offset such that n·p + Offset = 0 for points p on the plane.
    /// </summary>
    class FacePlane
    {
        internal int VertexCount;

        /// <summary>
        /// Rows of Owner.VertexCoords. The builder adds exactly three per plane.
        /// </summary>
        internal List<int> VertexIndices = new List<int>();

        /// <summary>
        /// Unit normal taken from the cross product of the triangle's two edge vectors. It stays
        /// zero until the builder computes it.
        /// </summary>
        internal double[] Normal = new double[3];

        /// <summary>
        /// The negated dot product of the normal with the first vertex.
        /// </summary>
        internal double Offset;

        internal Volume.SolidPlaneBuilder Owner;
    }
}
namespace Volume
{
    /// <summary>
    /// Copies a solid's vertices to doubles and builds one plane per triangle, dropping triangles
    /// whose normal has zero length.
    /// </summary>
    class SolidPlaneBuilder
    {
        internal norvoTia.Objects.Solid.sd3dSolid Solid;

        internal int VertexTotal, PlaneCount;

        internal List<FacePlanes.FacePlane> Planes
            = new List<FacePlanes.FacePlane>();

        /// <summary>
        /// One row per vertex, with columns 0, 1 and 2 for x, y and z, converted from the vertices'
        /// rational coordinates.
        /// </summary>
        internal double[,] VertexCoords;

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal SolidPlaneBuilder(norvoTia.Objects.Solid.sd3dSolid a)
        {
            Solid = a;
            this.VertexTotal = Solid.Vertices.Count;

            this.VertexCoords = new double[Solid.Vertices.Count, 3];
            for (int i = 0; i < Solid.Vertices.Count; i++)
            {
                this.VertexCoords[i, 0] = (double)Solid.Vertices[i].rationalPoint.x;
                this.VertexCoords[i, 1] = (double)Solid.Vertices[i].rationalPoint.y;
                this.VertexCoords[i, 2] = (double)Solid.Vertices[i].rationalPoint.z;
            }
            // Planes are first created in triangle order with only their indices set. Normals are
            // computed in a second pass.
            for (int i = 0; i < Solid.Triangles.Count; i++)
            {
                FacePlanes.FacePlane newPlane
                    = new FacePlanes.FacePlane();

                Planes.Add(newPlane);

                newPlane.VertexCount = 3;

                for (int j = 0; j < 3; j++)
                {
                    newPlane.VertexIndices.Add(Solid.Triangles[i].RealIndex[j]);
                }
            }
            int x = 0;
            int y = 1;
            int z = 2;

            // The loop walks backwards so that RemoveAt(i) shifts only entries already visited.
            // Exceptions from a plane are caught and the loop moves on.
            for (int i = Planes.Count - 1; i >= 0; i--)
            {
                try
                {
                    FacePlanes.FacePlane plane = Planes[i];
                    plane.Owner = this;
                    var ax = VertexCoords[plane.VertexIndices[1], x] - VertexCoords[plane.VertexIndices[0], x];
                    var ay = VertexCoords[plane.VertexIndices[1], y] - VertexCoords[plane.VertexIndices[0], y];
                    var az = VertexCoords[plane.VertexIndices[1], z] - VertexCoords[plane.VertexIndices[0], z];
                    var bx = VertexCoords[plane.VertexIndices[2], x] - VertexCoords[plane.VertexIndices[1], x];
                    var by = VertexCoords[plane.VertexIndices[2], y] - VertexCoords[plane.VertexIndices[1], y];
                    var bz = VertexCoords[plane.VertexIndices[2], z] - VertexCoords[plane.VertexIndices[1], z];
                    // Cross product of (v1 - v0) and (v2 - v1). Example: (0,0,2), (1,0,2), (1,1,2)
                    // give a = (1,0,0) and b = (0,1,0), so n = (0,0,1) with length 1.
                    var nx = ay * bz - by * az;
                    var ny = az * bx - bz * ax;
                    var nz = ax * by - bx * ay;

                    var length = System.Math.Sqrt(nx * nx + ny * ny + nz * nz);

                    // Collinear or repeated corners give a zero cross product, and that plane is
                    // removed rather than divided by zero.
                    if (length == 0) { Planes.RemoveAt(i); continue; }

                    plane.Normal[x] = nx / length;
                    plane.Normal[y] = ny / length;
                    plane.Normal[z] = nz / length;
                    // Continuing the example, Offset = -(0·0 + 0·0 + 1·2) = -2, so the plane is z
                    // - 2 = 0.
                    plane.Offset = -plane.Normal[x] * VertexCoords[plane.VertexIndices[0], x]
                                                   - plane.Normal[y] * VertexCoords[plane.VertexIndices[0], y]
                                                   - plane.Normal[z] * VertexCoords[plane.VertexIndices[0], z];
                }
                catch (Exception) { }
            }
            // The count is taken after removals, so it can be smaller than the triangle count.
            this.PlaneCount = Planes.Count;
        }
    }
}
