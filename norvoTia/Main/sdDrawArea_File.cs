/*
 * Loads and saves drawing content for sdDrawArea. OpenFile picks a reader by file extension. For
 * the binary path, ReadDocument nests ReadViewSettings, ReadDocumentSettings and
 * ReadTablesAndEntities, so one BinaryReader is read in a fixed order: tables, entities, point
 * settings, view, background colours and multiline styles. DeserializeEntities turns a run of
 * type-tagged records into entity objects and attaches each one to a block or to the drawing. For
 * export, Write3ds flattens polyfaces and 3D solids into a temporary text file through
 * SplitPolyface and WriteMeshText, then passes that file to a native converter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Globalization;

using norvoTia.Main;
using norvoTia.Objects;
using norvoTia.SymbolTable;
using norvoTia.SymbolTable.Collections;
using norvoTia.sdGeometry;
using norvoTia.MeshIndex;

using norvoTia.Objects.Solid;

using MeshExport;
using ArrowSymbols.Primary;

namespace norvoTia.Main
{
    public partial class sdDrawArea
    {
        /// <summary>
        /// Reads count records, each a type string followed by that entity's own serialized data.
        /// The BinaryReader is shared with the caller, so each record's data has to be consumed in
        /// full for the next type string to be read at the right position. A type string that
        /// matches no branch creates nothing and reads nothing more for that record.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DeserializeEntities(int count,System.IO.BinaryReader reader,sdBlock block)
        {
            for(int i=0;i<count;i++)
            {
                // The tag is a length-prefixed string from BinaryReader.ReadString. It is compared
                // with literals or Resources.StringTable entries by exact, case-sensitive
                // equality.
                string strtype=reader.ReadString();
                if (strtype == "circle")
                {
                    sdCircle temp = new sdCircle(5);
                    // With a block the entity is added to the block and only given this
                    // document. Otherwise it goes into the drawing and into loadedObjects. The
                    // object is attached before Deserialize reads its data.
                    if (block != null)
                    { 
                        temp.document = this;
                        block.AddObject(temp);
                    }
                    else
                    { 
                        AddObject(temp);
                        loadedObjects.Add(temp);
                    }
                    temp.Deserialize(reader);
                }
                else if (strtype == Resources.StringTable.GetString2(21714))
                {
                    sdPolyhatch temp = new sdPolyhatch();
                    if (block != null)
                    { 
                        temp.document = this;
                        block.AddObject(temp);
                    }
                    else
                    { 
                        AddObject(temp);
                        loadedObjects.Add(temp);
                    }
                    temp.Deserialize(reader);
                }
                else if (strtype == Resources.StringTable.GetString2(22014))
                {
                    sdSurface temp = new sdSurface();
                    if (block != null)
                    { 
                        temp.document = this;
                        block.AddObject(temp);
                    }
                    else
                    { 
                        AddObject(temp);
                        loadedObjects.Add(temp);
                    }
                    temp.Deserialize(reader);
                }
                else if (strtype == "sd3DFace")
                {
                    sd3DFace temp = new sd3DFace();
                    if (block != null)
                    { 
                        temp.document = this;
                        block.AddObject(temp);
                    }
                    else
                    { 
                        AddObject(temp);
                        loadedObjects.Add(temp);
                    }
                    temp.Deserialize(reader);
                }
                else if (strtype == Resources.StringTable.GetString2(20022))
                {
                    sdLine temp = new sdLine();
                    if (block != null)
                    { 
                        temp.document = this;
                        block.AddObject(temp);
                    }
                    else
                    { 
                        AddObject(temp);temp.Regen();
                        loadedObjects.Add(temp);
                    }
                    temp.Deserialize(reader);
                }
				else if (strtype == Resources.StringTable.GetString2(21942))
				{
					RayObject temp = new RayObject();
					if (block != null)
					{ 
						temp.document = this;
						block.AddObject(temp);
					}
					else
					{ 
						AddObject(temp);
						loadedObjects.Add(temp);
					}
					temp.Deserialize(reader);
				}

				else if (strtype == Resources.StringTable.GetString2(21112))
				{
					sdConstructionLine temp = new sdConstructionLine();
					if (block != null)
					{ 
						temp.document = this;
						block.AddObject(temp);
					}
					else
					{ 
						AddObject(temp);
						loadedObjects.Add(temp);
					}
					temp.Deserialize(reader);
				}

				else if (strtype == Resources.StringTable.GetString2(19472))
                {
                    ArcEntity temp = new ArcEntity();
                    if (block != null)
                    { 
                        temp.document = this;
                        block.AddObject(temp);
                    }
                    else
                    { 
                        AddObject(temp);
                        loadedObjects.Add(temp);
                    }
                    temp.Deserialize(reader);
                }
                else if (strtype == Resources.StringTable.GetString2(20892))
                {
                    sdText temp = new sdText();
                    if (block != null)
                    { 
                        temp.document = this;
                        block.AddObject(temp);
                    }
                    else
                    { 
                        AddObject(temp);
                        loadedObjects.Add(temp);
                    }
                    temp.Deserialize(reader);
                }
                else if (strtype == Resources.StringTable.GetString2(21446))
                {
                    // sdMText, sdDimRotated, sdDimDiameter, sdDimAngular and sdLeader receive the
                    // document in their constructor, and the block branch still sets document
                    // again.
                    sdMText temp = new sdMText(this);
                    if (block != null)
                    { 
                        temp.document = this;
                        block.AddObject(temp);
                    }
                    else
                    { 
                        AddObject(temp);
                        loadedObjects.Add(temp);
                    }
                    temp.Deserialize(reader);
                }
                else if (strtype == Resources.StringTable.GetString2(21030))
                {
                    sdBitmapText temp = new sdBitmapText();
                    if (block != null)
                    { 
                        temp.document = this;
                        block.AddObject(temp);
                    }
                    else
                    { 
                        AddObject(temp);
                        loadedObjects.Add(temp);
                    }
                    temp.Deserialize(reader);
                }
                else if (strtype == Resources.StringTable.GetString2(19486))
                {
                    sdEllipse temp = new sdEllipse(5);
                    if (block != null)
                    { 
                        temp.document = this;
                        block.AddObject(temp);
                    }
                    else
                    { 
                        AddObject(temp);
                        loadedObjects.Add(temp);
                    }
                    temp.Deserialize(reader);
                }
                else if (strtype == "sdPolyface")
                {
                    sdPolyface temp = new sdPolyface();
                    if (block != null)
                    { 
                        temp.document = this;
                        block.AddObject(temp);
                    }
                    else
                    { 
                        AddObject(temp);
                        loadedObjects.Add(temp);
                    }
                    temp.Deserialize(reader);
                }
                else if (strtype == Resources.StringTable.GetString2(19352))
                {
                    sdDimRotated temp = new sdDimRotated(this);
                    if (block != null)
                    { 
                        temp.document = this;
                        block.AddObject(temp);
                    }
                    else
                    { 
                        AddObject(temp);
                        loadedObjects.Add(temp);
                    }
                    temp.Deserialize(reader);
                }
                else if (strtype == "DIAMETER_SELF")
                {
                    sdDimDiameter temp = new sdDimDiameter(this);
                    if (block != null)
                    { 
                        temp.document = this;
                        block.AddObject(temp);
                    }
                    else
                    { 
                        AddObject(temp);
                        loadedObjects.Add(temp);
                    }
                    temp.Deserialize(reader);
                }
				else if (strtype == Resources.StringTable.GetString2(20194))
				{
					sdDimAngular temp = new sdDimAngular(this);
					if (block != null)
					{ 
						temp.document = this;
						block.AddObject(temp);
					}
					else
					{ 
						AddObject(temp);
						loadedObjects.Add(temp);
					}
					temp.Deserialize(reader);
				}
				else if (strtype == Resources.StringTable.GetString2(21306))
                {
                    sdInsert temp = new sdInsert();
                    if (block != null)
                    { 
                        temp.document = this;
                        block.AddObject(temp);
                    }
                    else
                    { 
                        AddObject(temp);
                        loadedObjects.Add(temp);
                    }
                    temp.Deserialize(reader);
                    // BuildSubEntities runs only after Deserialize has filled the insert. It is
                    // given this document even when the insert went into a block.
                    temp.BuildSubEntities(this);
                }
                else if (strtype == Resources.StringTable.GetString2(21510))
                {
                    sdPoint temp = new sdPoint();
                    if (block != null)
                    { 
                        temp.document = this;
                        block.AddObject(temp);
                    }
                    else
                    { 
                        AddObject(temp);
                        loadedObjects.Add(temp);
                    }
                    temp.Deserialize(reader);
                }
                else if (strtype == Resources.StringTable.GetString2(21782))
                {
                    sdPolyline temp = new sdPolyline();
                    if (block != null)
                    { 
                        temp.document = this;
                        block.AddObject(temp);
                    }
                    else
                    { 
                        AddObject(temp);
                        loadedObjects.Add(temp);
                    }
                    temp.Deserialize(reader);
                }
                else if (strtype == Resources.StringTable.GetString2(21174))
                {
                    sdCurve temp = new sdCurve();
                    if (block != null)
                    { 
                        temp.document = this;
                        block.AddObject(temp);
                    }
                    else
                    { 
                        AddObject(temp);
                        loadedObjects.Add(temp);
                    }
                    temp.Deserialize(reader);
                }
                else if (strtype == Resources.StringTable.GetString2(19508))
                {
                    sdLwPolyline temp = new sdLwPolyline();
                    if (block != null)
                    { 
                        temp.document = this;
                        block.AddObject(temp);
                    }
                    else
                    { 
                        AddObject(temp);
                        loadedObjects.Add(temp);
                    }
                    temp.Deserialize(reader); 
                    // An sdLwPolyline whose VertexList comes back empty is passed to RemoveObj
                    // right after reading, in the block case too. Its data has still been read, so
                    // the stream stays in step.
                    if (temp.VertexList.Count == 0) { RemoveObj(temp); }
                }
                else if (strtype == Resources.StringTable.GetString2(21974))
                {
                    sdSolid temp = new sdSolid();
                    if (block != null)
                    { 
                        temp.document = this;
                        block.AddObject(temp);
                    }
                    else
                    { 
                        AddObject(temp);
                        loadedObjects.Add(temp);
                    }
                    temp.Deserialize(reader);
                }
                else if (strtype == Resources.StringTable.GetString2(20422))
                {
                    sdLeader temp = new sdLeader(this);
                    if (block != null)
                    { 
                        temp.document = this;
                        block.AddObject(temp);
                    }
                    else
                    { 
                        AddObject(temp);
                        loadedObjects.Add(temp);
                    }
                    temp.Deserialize(reader);
                }
                else if (strtype == "RasterImage")
                {
                    sdImage temp = new sdImage();
                    if (block != null)
                    { 
                        temp.document = this;
                        block.AddObject(temp);
                    }
                    else
                    { 
                        AddObject(temp);
                        loadedObjects.Add(temp);
                    }
                    // The image record's data is read, then RemoveObj is called on the object,
                    // whichever branch added it.
                    temp.Deserialize(reader);RemoveObj(temp);
                }
                else if (strtype == Resources.StringTable.GetString2(20954))
                {
                    sdAttribute temp = new sdAttribute();
                    if (block != null)
                    { 
                        temp.document = this;
                        block.AddObject(temp);
                    }
                    else
                    { 
                        AddObject(temp);
                        loadedObjects.Add(temp);
                    }
                    temp.Deserialize(reader);
                }
                else if (strtype == Resources.StringTable.GetString2(21398))
                {
                    sdMline temp = new sdMline();
                    if (block != null)
                    { 
                        temp.document = this;
                        block.AddObject(temp);
                    }
                    else
                    { 
                        AddObject(temp);
                        loadedObjects.Add(temp);
                    }
                    temp.Deserialize(reader);
                }
                else if (strtype == Resources.StringTable.GetString2(22248))
                {
                    sd3dSolid temp = new sd3dSolid();
                    if (block != null)
                    { 
                        temp.document = this;
                        block.AddObject(temp);
                    }
                    else
                    {
                        AddObject(temp); loadedObjects.Add(temp);
                    }
                    temp.Deserialize(reader);
                    // UpdateBounds is called on each solid right after its data is read. Triangle
                    // rebuilding waits for the loop below.
                    temp.UpdateBounds();
                }
            }

            // After all records are read, every sd3dSolid currently in Entities rebuilds its
            // triangles, not only those from this call. This also runs when the records went into
            // a block.
            for (int i = 0; i < Entities.Count; i++)
            {
                if (Entities[i] is sd3dSolid)
                {
                    sd3dSolid ss = Entities[i] as sd3dSolid;
                    ss.RebuildTriangles();
                }
            }
        }
        /// <summary>
        /// The extension match is case-insensitive through ToLower, so "Plan.DXF" takes the dxf
        /// branch. .sd goes through LoadFile, while .dxf and .obj are read into a list and added
        /// with AddObjects. Any other extension returns false without opening the file.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool OpenFile(string filename)
        {
            if (filename.ToLower().EndsWith(".sd"))
            { LoadFile(filename); return true; }
            else if (filename.ToLower().EndsWith(".dxf"))
            { List<sdBase> items = new DxfImport.DxfEntityReader().ReadEntities(filename, this); AddObjects(items); return true; }
            else if (filename.ToLower().EndsWith(".obj"))
            { List<sdBase> items= ReadObj(filename); AddObjects(items);  return true; }
            else { return false; }
        }
        /// <summary>
        /// Delegates to MeshExporter.ReadFile with this document and returns the list without
        /// adding it. OpenFile does the adding.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<sdBase> ReadObj(string filename)
        {
            List<sdBase> items = MeshExporter.ReadFile(filename, this);
            return items;
        }
        /// <summary>
        /// Like ReadObj, but also passes folder to MeshExporter.ReadFileWithDirectory. The result
        /// is not added to the drawing here either.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal List<sdBase> ReadEntitiesFrom(string fileName,string folder)
        {
            List<sdBase> items = MeshExporter.ReadFileWithDirectory(fileName, this,folder);
            return items;
        }
        /// <summary>
        /// Appends polyface, or pieces built from it, to the caller's pieces list. A polyface with
        /// an empty FaceList is passed through unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void SplitPolyface(sdPolyface polyface,List<sdBase> pieces)
        {
            if (polyface.FaceList.Count == 0)
            {pieces.Add(polyface); return;}
            // The first face alone decides the limit. When its third and fourth Index are equal,
            // up to 65536 faces stay in one piece; otherwise the limit is 32768.
            if (polyface.FaceList[0].Index[2] == polyface.FaceList[0].Index[3])
            {
                if (polyface.FaceList.Count <= 65536)
                {pieces.Add(polyface);}
                else
                {
                    // Chunking example: 70000 faces gives a first range of 65535 from start 0.
                    // Next, start is 65535 and 65535+65535 exceeds 70000, so count becomes 4465
                    // and the loop stops.
                    List<List<Face3d>> chunks = new List<List<Face3d>>();
                    int start = 0;
                    int count = 65535;
                    bool more = true;
                    while (more)
                    {
                        if (start + count > polyface.FaceList.Count)
                        {
                            count = polyface.FaceList.Count - start;
                            more = false;
                        }
                        List<Face3d> chunk = polyface.FaceList.GetRange(start, count);
                        chunks.Add(chunk);
                        start += 65535;
                    }
                    for (int i = 0; i < chunks.Count; i++)
                    {
                        // Each piece is built from its chunk of faces plus the whole original
                        // VertexList, and takes the original's line colour. The original polyface
                        // itself is not added in this branch.
                        sdPolyface piece = MeshExporter.MeshLayer.CreatePolyfaceFromFaces(chunks[i], polyface.VertexList, this);
                        piece.LineColor.FromSystemColor(polyface.LineColor.RGBColor);
                        pieces.Add(piece);
                    }
                }
            }
            else
            {
                // Same chunking with 32767 faces per piece, so 40000 faces split into 32767 and
                // 7233.
                if (polyface.FaceList.Count <= 32768)
                {pieces.Add(polyface);}
                else
                {
                    List<List<Face3d>> chunks = new List<List<Face3d>>();
                    int start = 0;
                    int count = 32767;
                    bool more = true;
                    while (more)
                    {
                        if (start + count > polyface.FaceList.Count)
                        {
                            count = polyface.FaceList.Count - start;
                            more = false;
                        }
                        List<Face3d> chunk = polyface.FaceList.GetRange(start, count);
                        chunks.Add(chunk);
                        start += 32767;
                    }
                    for (int j = 0; j < chunks.Count; j++)
                    {
                        sdPolyface piece = MeshExporter.MeshLayer.CreatePolyfaceFromFaces(chunks[j], polyface.VertexList, this);
                        piece.LineColor.FromSystemColor(polyface.LineColor.RGBColor);
                        pieces.Add(piece);
                    }
                }
            }
        }
        /// <summary>
        /// Writes each polyface and 3D solid in Objects2 as a text mesh block for the converter
        /// called by Write3ds; other object types are ignored. An existing file is deleted first so
        /// that FileMode.CreateNew does not throw.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void WriteMeshText(string fileName)
        {
            if (File.Exists(fileName))
            File.Delete(fileName);
            FileStream fileStream = new System.IO.FileStream(fileName, System.IO.FileMode.CreateNew, System.IO.FileAccess.Write, FileShare.None);
            StreamWriter streamWriter = new System.IO.StreamWriter(fileStream);
            // Solids are converted with ConvertToPolyface and split through SplitPolyface just
            // like polyfaces, so list holds only sdPolyface pieces.
            List<sdBase> list = new List<sdBase>();
            for (int i = 0; i < Objects2.Count; i++)
            {
                if (Objects2[i] is sdPolyface)
                {
                    sdPolyface sdPolyface = Objects2[i] as sdPolyface;
                    SplitPolyface(sdPolyface, list);
                }
                else if (Objects2[i] is sd3dSolid)
                {
                    sd3dSolid sd3dSolid = Objects2[i] as sd3dSolid;
                    sdPolyface item = sd3dSolid.ConvertToPolyface();
                    SplitPolyface(item, list);
                }
            }

            for (int i = 0; i < list.Count; i++)
            {
                // quad is taken from the first face only: it is true when that face has three
                // RealIndex entries, or when its third and fourth entries are equal. It then
                // governs every face of the piece, both in the face count header and in how each
                // face line is written.
                bool quad = false;
                if (list[i] is sdPolyface)
                {
                    sdPolyface sdPolyface= list[i] as sdPolyface;
                    if (sdPolyface.FaceList.Count > 0)
                    {
                        if (sdPolyface.FaceList[0].RealIndex.Length == 3)
                        { quad = true; }
                        else if (sdPolyface.FaceList[0].RealIndex[2] == sdPolyface.FaceList[0].RealIndex[3])
                        { quad = true; }
                    }
                    streamWriter.WriteLine("*MESH");
                    streamWriter.WriteLine("*MESH_VERTEX_LIST");
                    streamWriter.WriteLine(sdPolyface.VertexList.Count);
                    streamWriter.WriteLine("*MESH_FACE_LIST");
                    // This count has to match the face lines written below. Each face gives one
                    // line when quad is true; otherwise a face of four or more indices gives two
                    // lines and a shorter one gives one, so 10 quad faces write "20".
                    if (quad) { streamWriter.WriteLine(sdPolyface.FaceList.Count); }
                    else
                    {
                        // Example of the count when quad is false: faces with 4, 3 and 4 indices
                        // give 2+1+2 = 5 lines.
                        int lineCount = 0;
                        foreach (Face3d f in sdPolyface.FaceList) { lineCount += f.RealIndex.Length >= 4 ? 2 : 1; }
                        streamWriter.WriteLine(lineCount);
                    }
                    // The colour goes on one line as R,G,B,A byte values separated by commas.
                    streamWriter.WriteLine(sdPolyface.LineColor.RGBColor.R.ToString() + "," + sdPolyface.LineColor.RGBColor.G.ToString() + "," + sdPolyface.LineColor.RGBColor.B.ToString() + "," + sdPolyface.LineColor.RGBColor.A.ToString());

                    // Texture section: "*TEXTURE" then 1 and the texture file name without its
                    // folder, or "*TEXTURE" then 0.
                    if (sdPolyface.MeshData.TextureOn)
                    {
                        streamWriter.WriteLine("*TEXTURE");
                        streamWriter.WriteLine("1");
                        streamWriter.WriteLine(System.IO.Path.GetFileName(sdPolyface.TexturePath));
                    }
                    else
                    {
                        streamWriter.WriteLine("*TEXTURE");
                        streamWriter.WriteLine("0");
                    }

                    // Vertices are written as X,Y,Z with InvariantCulture, so the decimal
                    // separator is a dot.
                    for (int j = 0; j < sdPolyface.VertexList.Count; j++)
                    {
                       streamWriter.WriteLine(sdPolyface.VertexList[j].X.ToString(CultureInfo.InvariantCulture) + "," + sdPolyface.VertexList[j].Y.ToString(CultureInfo.InvariantCulture) + "," + sdPolyface.VertexList[j].Z.ToString(CultureInfo.InvariantCulture));
                    }
                    // With texturing on, one UV line per vertex follows in vertex order, each
                    // value from GetTexCoordForVertex with six decimals.
                    if (sdPolyface.MeshData.TextureOn)
                    {
                        for (int j = 0; j < sdPolyface.VertexList.Count; j++)
                        {
                            Point2D texuv = sdPolyface.GetTexCoordForVertex(j);
                            streamWriter.WriteLine(texuv.x.ToString("f6") + "," + texuv.y.ToString("f6"));
                        }
                    }
                   
                    // Each face line begins with a comma and uses the absolute value of each
                    // RealIndex, so -7 is written as 7.
                    for (int j = 0; j < sdPolyface.FaceList.Count; j++)
                    {
                        Face3d face3d = sdPolyface.FaceList[j];
                        if (face3d.RealIndex.Length >= 4)
                        {
                            // When quad is true, a face of four or more indices writes only its
                            // first three, giving one line per face.
                            if (quad)
                            {
                                streamWriter.WriteLine("," + Math.Abs(face3d.RealIndex[0]) + "," + Math.Abs(face3d.RealIndex[1]) + "," + Math.Abs(face3d.RealIndex[2]));
                            }
                            else
                            {
                                // Otherwise a four-index face a,b,c,d is split into the triangles
                                // a,b,c and c,d,a.
                                streamWriter.WriteLine("," + Math.Abs(face3d.RealIndex[0]) + "," + Math.Abs(face3d.RealIndex[1]) + "," + Math.Abs(face3d.RealIndex[2]));
                                streamWriter.WriteLine("," + Math.Abs(face3d.RealIndex[2]) + "," + Math.Abs(face3d.RealIndex[3]) + "," + Math.Abs(face3d.RealIndex[0]));
                            }
                        }
                        else
                        {
                            // Faces with fewer than four indices write their first three indices
                            // as one line.
                            streamWriter.WriteLine("," + Math.Abs(face3d.RealIndex[0]) + "," + Math.Abs(face3d.RealIndex[1]) + "," + Math.Abs(face3d.RealIndex[2]));
                        }

                    }

                }
            }
            // The writer is closed before the stream, and only then is the file complete for
            // Write3ds to hand on.
            streamWriter.Close();
            fileStream.Close();
        }

        /// <summary>
        /// Export to .obj is handed entirely to MeshExporter.ExportMesh with this document.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void WriteObj(string filename)
        {
            MeshExporter.ExportMesh(filename, this);
        }
        /// <summary>
        /// Writes the mesh text to a new temporary file and passes that path and the target
        /// filename to Native.NativeFunctions.Initialize. It then deletes the temporary file. The
        /// text file is written and closed before the native call runs.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Write3ds(string filename)
        {
            string filename2 = Path.GetTempFileName();
            WriteMeshText(filename2);
            Native.NativeFunctions.Initialize(filename2, filename);
            File.Delete(filename2);
        }
        /// <summary>
        /// Looks up a block by name in Blocks. It is used when linking the inserts held in
        /// LegacyItems.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private sdBlock FindBlock(string name)
        {
            return Blocks.Find(name);
        }
        /// <summary>
        /// Clears the per-load lists and resets each table before any table data is read. Tables
        /// are then read in a fixed order that has to match the stream layout: line types, layers,
        /// text styles, bitmap fonts, dimension styles, textures, hatch patterns, blocks and
        /// multiline styles. Entities are read after all tables.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReadTablesAndEntities(BinaryReader reader)
        {
            // These collections are emptied so that entries from an earlier load are not linked or
            // kept again. loadedObjects then gathers the top-level entities from
            // DeserializeEntities.
            PendingLinks.Clear();
            LegacyItems.Clear();
            loadedObjects.Clear();

            LineTypes.ResetLineTypes();
            Layers.ResetLayers();
            TextStyles.Reset();
            FontBitmapList.ResetStyles();
            DimStyles.ResetStyles();
            TextureMng.Reset();
            HatchPatterns.ResetPatterns();
            Blocks.ResetBlocks();

            LineTypes.Deserialize(reader);
            Layers.Deserialize(reader);
            TextStyles.Deserialize(reader);
            FontBitmapList.Deserialize(reader);
            DimStyles.Deserialize(reader);
            TextureMng.Deserialize(reader);
            HatchPatterns.Deserialize(reader);
            Blocks.Deserialize(reader);

            MlineStyles.Deserialize(reader);

            // Each sdInsert in LegacyItems is tied to its block by Label only once Blocks has been
            // read, and its transform is updated afterwards.
            foreach(sdInsert ns in LegacyItems)
            {
                sdBlock sd=FindBlock(ns.Label);
                ns.SetBlock(sd);
                ns.UpdateTransform();
            }

            {
                // Each PendingLinks entry pairs a DimensionArrow with a block name and is applied
                // only after the block table is loaded. A key that is not a DimensionArrow makes arrow
                // null and throws.
                IDictionaryEnumerator enumerator = PendingLinks.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    DimensionArrow arrow = enumerator.Key as DimensionArrow;
                    arrow.BlockName = enumerator.Value as string;
                }
            }

            // The entity count is an Int32 read directly before the entity records. The null block
            // sends the entities to the top-level drawing.
            int entityCount = reader.ReadInt32();
            DeserializeEntities(entityCount, reader, null);
            // Once every entity is loaded, each object in Objects2 is regenerated and the view
            // zooms to fit everything.
            for (int j = 0; j < Objects2.Count; j++) { Objects2[j].Regen(); }
            ZoomAll();
        }

        /// <summary>
        /// Extends the table and entity read with the active point size, read as a double, and the
        /// point style, read as an int, which follow the entities in the stream.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReadDocumentSettings(BinaryReader reader)
        {
            ReadTablesAndEntities(reader);
            ActivePointSize = reader.ReadDouble();
            ActivePointStyle = reader.ReadInt32();
        }
        /// <summary>
        /// Reads the active view and background colours after the document settings. Each Read
        /// method calls the previous one first, so a full read covers tables, entities, point
        /// settings, view and then colours.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReadViewSettings(BinaryReader reader)
        {
            ReadDocumentSettings(reader);
            ActiveView.Deserialize(reader);
            BackgroundColor.DeserializeColors(reader);
        }
        /// <summary>
        /// Outermost reader: after the view settings, it reads one more multiline style section at
        /// the end of the stream.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReadDocument(BinaryReader reader)
        {
            ReadViewSettings(reader);
            MlineStyles.Deserialize(reader);
        }

    }
}
