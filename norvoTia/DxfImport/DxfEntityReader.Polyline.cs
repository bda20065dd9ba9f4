using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using norvoTia.MeshIndex;
using norvoTia.Objects;
using norvoTia.sdGeometry;
using Resources;

namespace DxfImport
{
    internal partial class DxfEntityReader
    {
        /// <summary>
        /// Reads a POLYLINE entity and its VERTEX records up to SEQEND, as the exporter writes
        /// them (sdPolyline and the polyface mesh of a solid). A polyface mesh (flag 64) becomes
        /// an sdPolyface: its vertex records (flag 192) give the points and its face records
        /// (flag 128) the 1-based indices in groups 71 to 74. Any other polyline becomes an
        /// sdPolyline, closed by flag 1; vertices made by spline fitting (flag 8) are left out.
        /// Groups are read as code and value pairs, so a code "0" ends each record and leaves the
        /// next record's name for the caller. An invisible entity gives null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public sdBase ReadPolyline(StreamReader reader)
        {
            string layer = "";
            string lineType = StringTable.GetString2(10662);
            int colorIndex = 256;
            int flags = 0;
            bool visible = true;
            Point3DList points = new Point3DList();
            List<Face3d> faces = new List<Face3d>();

            string code = ReadCleanLine(reader);
            while (code != "0")
            {
                string value = ReadRawLine(reader);
                if (code == "8")
                {
                    layer = value;
                }
                else if (code == "6")
                {
                    lineType = value;
                }
                else if (code == "62")
                {
                    colorIndex = ParseInt(value.Trim());
                }
                else if (code == "60")
                {
                    // A value of 1 hides the entity; its records are still read to the end.
                    visible = ParseInt(value.Trim()) != 1;
                }
                else if (code == "70")
                {
                    flags = ParseInt(value.Trim());
                }
                code = ReadCleanLine(reader);
            }

            string name = ReadCleanLine(reader);
            while (name == StringTable.GetString2(12974))
            {
                Point3D point = new Point3D(0, 0, 0);
                int vertexFlags = 0;
                int[] index = new int[4];
                code = ReadCleanLine(reader);
                while (code != "0")
                {
                    string value = ReadCleanLine(reader);
                    if (code == "10")
                    {
                        point.x = ParseDouble(value);
                    }
                    else if (code == "20")
                    {
                        point.y = ParseDouble(value);
                    }
                    else if (code == "30")
                    {
                        point.z = ParseDouble(value);
                    }
                    else if (code == "70")
                    {
                        vertexFlags = ParseInt(value);
                    }
                    else if (code == "71" || code == "72" || code == "73" || code == "74")
                    {
                        index[ParseInt(code) - 71] = ParseInt(value);
                    }
                    code = ReadCleanLine(reader);
                }
                if ((vertexFlags & 128) != 0 && (vertexFlags & 64) == 0)
                {
                    faces.Add(new Face3d(index[0], index[1], index[2], index[3]));
                }
                else if ((vertexFlags & 8) == 0)
                {
                    points.Add(point);
                }
                name = ReadCleanLine(reader);
            }
            // SEQEND carries only its own groups, which are read up to the code that ends it.
            if (name == StringTable.GetString2(12718))
            {
                code = ReadCleanLine(reader);
                while (code != "0")
                {
                    ReadRawLine(reader);
                    code = ReadCleanLine(reader);
                }
            }

            if (!visible)
            {
                return null;
            }

            // As in the other readers, the layer and line type are made active before the entity
            // is created, so that the create call gives them to it.
            drawArea.ActiveLayerStr = layer;
            drawArea.ActiveLineTypeStr = lineType;
            sdBase entity;
            if ((flags & 64) != 0)
            {
                entity = drawArea.CreatePolyface(faces, points);
            }
            else
            {
                sdPolyline polyline = drawArea.CreatePolyline(points);
                polyline.Closed = (flags & 1) != 0;
                entity = polyline;
            }
            SetEntityColor(entity, colorIndex);
            return entity;
        }
    }
}
