/*
 * Reads Wavefront OBJ text and its companion MTL file into polyface entities for a drawing area,
 * and writes the drawing's polyfaces back out as an OBJ and MTL pair. On import, ParseStream fills
 * static vertex and texture-coordinate lists and sends each face line to the current MeshLayer in
 * a LayerCollection. It then applies material lines from the .mtl of the same base name, and each
 * layer with faces becomes one polyface through BuildPolyface. On export, CollectPolyfaces gathers
 * the meshes, WritePolyface writes each one with running index offsets, and WriteInfoFile writes
 * one material per mesh in the same order. The parse lists and export counters are static fields,
 * reset at the start of each run, so two runs at once would share them.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using System.IO;
using System.Collections;

using norvoTia.MeshIndex;
using norvoTia.Objects;
using norvoTia.sdGeometry;
using norvoTia.Main;
using norvoTia.Utility;
using norvoTia.SymbolTable;

namespace MeshExport
{
    /// <summary>
    /// Every nested type here carries the same attribute and calls LicenseManager.Validate in its
    /// static constructor, so the licence check runs the first time each type is touched.
    /// </summary>
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    class MeshExporter
    {
        #region Def_var

        /// <summary>
        /// These flags are shared by all parsing on this class. A "vt" line sets hasTextures, and a
        /// group line "g" clears it again. Manual_Split and the "f" branch read a texture index
        /// only while hasTextures is set.
        /// </summary>
        static bool hasTextures = false;
        /// <summary>
        /// ParseStream sets these on "v" and "vn" lines and clears them on "g" lines, and
        /// Manual_Split checks all three flags when it picks its separator array.
        /// </summary>
        static bool  hasVertices = false, hasNormals = false;

        /// <summary>
        /// Lines are trimmed and split on single spaces, so two spaces in a row give an empty
        /// token; parsing that token throws and the line is skipped.
        /// </summary>
        static char[] spaceSeparator = { ' ' };

        /// <summary>
        /// Manual_Split reassigns this array on every call before splitting a face corner.
        /// </summary>
        static char[] slashSeparator = { '/' };

        /// <summary>
        /// One layer is kept per group or material name. It collects faces whose indices point into
        /// the shared parse-wide vertex list, plus the colour, transparency and texture path that
        /// BuildPolyface later applies.
        /// </summary>
        [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
        internal class MeshLayer
        {
            public string Label, GroupName;
            /// <summary>
            /// Offset receives the three "Kd" values and Color receives the three "Ka" values from
            /// the MTL file, each read as a plain number per channel.
            /// </summary>
            public double[] Offset, Color;
            public List<Face3d> Faces;
            /// <summary>
            /// Taken from the MTL "d" line, with a default of 1. BuildPolyface scales it by 255 and
            /// truncates, so 1 gives 255 and 0.5 gives 127.
            /// </summary>
            public float Transparency;
            /// <summary>
            /// Set from "map_Kd". An empty string means BuildPolyface attaches no texture.
            /// </summary>
            public string TexturePath;
            public MeshLayer()
            {
                GroupName = "";
                Faces = new List<Face3d>();
                Offset = new double[3] { 0, 0, 0 };
                Color = new double[3] { 0, 0, 0 };
                Transparency = 1f;
                TexturePath = "";
                Label = "";
            }

            static MeshLayer()
            {
                // LicenseManager.Validate throws a LicenseException when no valid licence is
                // granted, so MeshLayer cannot be used at all without one.
                LicenseManager.Validate(typeof(MeshLayer));
            }

            #region Method
            /// <summary>
            /// Add a polyface
            /// </summary>
            public void AddPolyfaceTo(sdDrawArea dwg, Point3DList PList, List<sdBase> ent)
            {
                sdPolyface pl;

                // BuildPolyface returns null for a layer with no faces, and this method adds the
                // result unchecked, so ent can receive a null entry here; AddAllPolyfaces filters
                // nulls instead.
                pl = BuildPolyface(Faces, PList, dwg);
                ent.Add(pl);
            }


            /// <summary>
            /// Does the same vertex compaction and index rewrite as BuildPolyface but sets no
            /// colour, label, transparency or texture. An empty face list still produces a polyface
            /// with no vertices. The faces are changed in place, so the same list must not be
            /// passed through twice or the already-local indices would be remapped again.
            /// </summary>
            static internal sdPolyface CreatePolyfaceFromFaces(List<Face3d> FList, Point3DList PList, sdDrawArea dwg)
            {
                // Index maps each global 0-based vertex number to its slot in NPList. For example,
                // RealIndex {7,3,7,9} gives NPList [P7,P3,P9] with 7→0, 3→1 and 9→2.
                Hashtable Index = new Hashtable();
                Point3DList NPList = new Point3DList();

                int i = 0, j, k, count = 0;

                // All four slots are scanned, and the hashtable check keeps a triangle's repeated
                // fourth index from adding a second copy of the same point.
                for (i = 0; i < FList.Count; i++)
                    for (j = 0; j < 4; j++)
                    {
                        k = FList[i].RealIndex[j];
                        if (!Index.Contains(k))
                        {
                            NPList.Add(PList[k]);
                            Index.Add(k, count++);
                        }

                    }
                sdPolyface pl = dwg.CreatePolyface(NPList);

                // A second pass is needed because the full map must exist before any face can be
                // rewritten.
                for (i = 0; i < FList.Count; i++)
                {
                    for (j = 0; j < 4; j++)
                    {
                        k = FList[i].RealIndex[j];
                        // RealIndex becomes the 0-based local slot and Index the 1-based local
                        // number, so global vertex 9 from the example becomes RealIndex 2 and
                        // Index 3.
                        FList[i].RealIndex[j] = (int)Index[k];
                        FList[i].Index[j] = (int)Index[k] + 1;
                    }
                    pl.AddFace(FList[i]);
                }
                return pl;
            }

            #endregion
            /// <summary>
            /// Turns the layer's faces into one polyface that holds only the vertices those faces
            /// use. It returns null when there are no faces, then applies the layer's colour, label
            /// and transparency and rewrites each face's indices to the new local numbering. Like
            /// CreatePolyfaceFromFaces, it changes the Face3d objects in place.
            /// </summary>
            internal sdPolyface BuildPolyface(List<Face3d> FList, Point3DList PList, sdDrawArea dwg)
            {
                if (FList.Count == 0)
                    return null;
                Hashtable Index = new Hashtable();
                Point3DList NPList = new Point3DList();

                int i = 0, j, k, count = 0;

                // PList is the whole file's vertex list, shared by every layer, and this pass
                // picks out just this layer's subset in first-use order.
                for (i = 0; i < FList.Count; i++)
                    for (j = 0; j < 4; j++)
                    {
                        k = FList[i].RealIndex[j];
                        if (!Index.Contains(k))
                        {
                            NPList.Add(PList[k]);
                            Index.Add(k, count++);
                        }

                    }
                sdPolyface pl = dwg.CreatePolyface(NPList);

                // Offset holds 0..1 components taken from the "Kd" lines, so 0.5 becomes 127 after
                // truncation.
                pl.LineColor.FromRGB((int)(Offset[0] * 255), (int)(Offset[1] * 255), (int)(Offset[2] * 255));
                pl.Label = Label;
                // Transparency holds the MTL "d" value, so 1 becomes 255 and 0.25 becomes 63.
                pl.Transparency = (int)(Transparency * 255);

                for (i = 0; i < FList.Count; i++)
                {
                    for (j = 0; j < 4; j++)
                    {
                        k = FList[i].RealIndex[j];
                        FList[i].RealIndex[j] = (int)Index[k];
                        FList[i].Index[j] = (int)Index[k] + 1;
                    }
                    pl.AddFace(FList[i]);
                }

                // Only the first face is checked for texture coordinates, and that result decides
                // texturing for the whole mesh. The image is registered with the drawing's texture
                // manager and then wrapped onto the polyface.
                if (FList[0].textureCoords != null && TexturePath != "")
                {
                    sdTextureItem Item = dwg.TextureMng.Add(TexturePath, false, false);

                    pl.GenerateTextureWrapping(Item);
                }
                return pl;
            }
            
        }

        /// <summary>
        /// Holds the layers in creation order, and AddAllPolyfaces emits polyfaces in that same
        /// order.
        /// </summary>
        [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
        internal class LayerCollection
        {
            public List<MeshLayer> Layers;

            public LayerCollection()
            {
                Layers = new List<MeshLayer>();
            }

            static LayerCollection()
            {
                LicenseManager.Validate(typeof(LayerCollection));
            }


            /// <summary>
            /// Searches by Label in order and returns the first match. A new layer keeps an empty
            /// Label, so a later lookup of the same name finds it only if the caller has set Label
            /// in the meantime.
            /// </summary>
            public MeshLayer GetOrAddLayer(string MName)
            {
                int i;
                for (i = 0; i < Layers.Count; i++)
                    if (Layers[i].Label == MName)
                        return Layers[i];

                MeshLayer mt = new MeshLayer();
                Layers.Add(mt);
                return mt;
            }


            /// <summary>
            /// Uses the same search-then-append logic as GetOrAddLayer, and this is the variant
            /// ParseStream calls.
            /// </summary>
            public MeshLayer FindOrAddLayer(string MName)
            {
                int i;
                for (i = 0; i < Layers.Count; i++)
                    if (Layers[i].Label == MName)
                        return Layers[i];

                MeshLayer mt = new MeshLayer();
                Layers.Add(mt);
                return mt;
            }

            /// <summary>
            /// Every layer is built against the same global vertex list, and layers with no faces
            /// yield null and are left out of ent.
            /// </summary>
            public void AddAllPolyfaces(sdDrawArea dwg, Point3DList PList, List<sdBase> ent)
            {
                sdPolyface pl;

                for (int i = 0; i < Layers.Count; i++)
                {
                    pl = Layers[i].BuildPolyface(Layers[i].Faces, PList, dwg);

                    if (pl != null)
                        ent.Add(pl);
                }
            }
        }

        /// <summary>
        /// Sorts ColorEntry items by Order. Ascending when sortAsc is true; sortAsc defaults to
        /// false, which gives descending order.
        /// </summary>
        [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
        public class OrderComparer : IComparer<ColorEntry>
        {
            public bool sortAsc;

            static OrderComparer()
            {
                LicenseManager.Validate(typeof(OrderComparer));
            }

            int IComparer<ColorEntry>.Compare(ColorEntry o1, ColorEntry o2)
            {
                double dbNumber1 = o1.Order;
                double dbNumber2 = o2.Order;

                if (sortAsc)
                {
                    if (dbNumber1 > dbNumber2)
                        return 1;
                    else if (dbNumber1 == dbNumber2)
                        return 0;
                    else
                        return -1;
                }
                else
                {
                    if (dbNumber1 < dbNumber2)
                        return 1;
                    else if (dbNumber1 == dbNumber2)
                        return 0;
                    else
                        return -1;
                }
            }

        }

        /// <summary>
        /// Pairs a texture-coordinate key of the form "x,y" with its 1-based number, so the keys
        /// can be sorted back into number order before the "vt" lines are written.
        /// </summary>
        [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
        internal class ColorEntry
        {
            //先簡單設定 兩個屬性
            public string Name;
            public int Order;
            //建構子
            public ColorEntry(String name, int order)
            {
                Name = "";
                this.Order = -1;
                this.Name = name;
                this.Order = order;
            }

            static ColorEntry()
            {
                LicenseManager.Validate(typeof(ColorEntry));
            }

        }

        /// <summary>
        /// These are export counters. OBJ indices count across the whole file, so each polyface's
        /// local vertex and texture numbers are shifted by the totals already written, and
        /// faceCounter numbers the group and material names. WriteObjFile resets all four.
        /// </summary>
        static int vertexOffset = 0, textureOffset = 0, faceCounter = 0, normalOffset = 0;
        /// <summary>
        /// These hold the current parse's data. ParseStream creates them at the start and sets them
        /// to null at the end, and Manual_Split reads their counts to resolve negative indices.
        /// </summary>
        static Point3DList vertices = null;
        static List<Point3D> normals = null;
        static List<Point2D> textureCoords = null;

        /// <summary>
        /// Holds vertex keys, triangles and quads as arrays behind get and set methods; the
        /// constructor leaves all of them unset.
        /// </summary>
        [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
        public class MeshTables
        {
            private VertexKey[] vertexKeys;
            private IndexTriple[] indexTriples;
            private IndexQuad[] indexQuads;
            private int vertexCount, triangleCount, quadCount;
            public MeshTables(string fileName)
            {
            }

            static MeshTables()
            {
                LicenseManager.Validate(typeof(MeshTables));
            }

            public VertexKey[] GetVertexKeys()
            {
                return vertexKeys;
            }

            public void SetVertexKeys(VertexKey[] value)
            {
                vertexKeys = value;
            }

            public IndexTriple[] GetIndexTriples()
            {
                return indexTriples;
            }

            public void SetIndexTriples(IndexTriple[] value)
            {
                indexTriples = value;
            }

            public IndexQuad[] GetIndexQuads()
            {
                return indexQuads;
            }

            public void SetIndexQuads(IndexQuad[] value)
            {
                indexQuads = value;
            }

            /// <summary>
            /// Combines position, texture coordinate and normal. As a struct dictionary key it uses
            /// the default value-type equality, which compares all three fields.
            /// </summary>
            public struct VertexKey
            {
                public Point2D TexCoord;
                public Point3D Normal;
                public Point3D Vertex;
            }

            public struct IndexTriple
            {
                public int FirstIndex, SecondIndex, ThirdIndex;
            }

            public struct IndexQuad
            {
                public int FirstIndex, SecondIndex, ThirdIndex, FourthIndex;
            }
        };


        /// <summary>
        /// These work as a pair: the list keeps unique vertex keys in first-seen order and the
        /// dictionary maps each key to its list position.
        /// </summary>
        static Dictionary<MeshTables.VertexKey, int> vertexKeyIndex = null;
        static List<MeshTables.VertexKey> vertexKeyList = null;
        static List<MeshTables.IndexTriple> triangleList = null;
        static List<MeshTables.IndexQuad> quadList = null;

        #endregion
        #region Method

        static MeshExporter()
        {
            // Validates the licence for the outer class, so the first use of any static member
            // fails without one.
            LicenseManager.Validate(typeof(MeshExporter));
        }

        /// <summary>
        /// IO for Object format.
        /// </summary>
        /// <param name="fileName">File's Path</param>
        /// <param name="wn">drawarea</param>
        /// <returns></returns>
        static public List<sdBase> ReadFile(string fileName, sdDrawArea wn)
        {
            // Any exception escaping ParseStream becomes a null result. That includes a missing
            // file and a bad number in the MTL pass, which has no per-line catch.
            try
            {
                using (StreamReader sr = new StreamReader(fileName))
                {
                    // The OBJ file's own directory doubles as the folder searched for texture
                    // images.
                    List<sdBase> ents = ParseStream(sr, wn, fileName, Path.GetDirectoryName(fileName));
                    sr.Close(); return ents;
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Works like ReadFile, but texture images are looked up under Folder; the .mtl file is
        /// still read from beside fileName.
        /// </summary>
        static public List<sdBase> ReadFileWithDirectory(string fileName, sdDrawArea wn, string Folder)
        {
            try
            {
                using (StreamReader sr = new StreamReader(fileName))
                {
                    List<sdBase> ents = ParseStream(sr, wn, fileName, Folder);
                    sr.Close(); return ents;
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Writes the .obj and then a .mtl with the same base name in the same directory, which is
        /// the file named on the OBJ's "mtllib" line. Each writer calls CollectPolyfaces on its
        /// own, so material TextureN lines up with group FaceN only while the entity list stays the
        /// same between the two calls.
        /// </summary>
        static internal void ExportMesh(string fileName, sdDrawArea wn)
        {

            WriteObjFile(fileName, wn);
            WriteInfoFile(Path.Combine(Path.GetDirectoryName(fileName)
                , Path.GetFileNameWithoutExtension(fileName) + ".mtl"), wn);
        }

        /// <summary>
        /// Only three entity kinds contribute. Polyfaces are used as they are, solids are converted
        /// and have all faces reversed, and for block inserts a clone is exploded and only the
        /// polyfaces it directly yields are kept. Every other entity is skipped.
        /// </summary>
        static internal List<sdPolyface> CollectPolyfaces(sdDrawArea wn)
        {
            List<sdPolyface> pfs = new List<sdPolyface>();
            for (int i = 0; i < wn.Entities.Count; i++)
            {
                if (wn.Entities[i] as sdPolyface != null)
                {
                    pfs.Add(wn.Entities[i] as sdPolyface);
                    continue;
                }
                if (wn.Entities[i] as norvoTia.Objects.Solid.sd3dSolid != null)
                {
                    norvoTia.Objects.Solid.sd3dSolid sd = wn.Entities[i] as norvoTia.Objects.Solid.sd3dSolid;
                    sdPolyface pf = sd.ConvertToPolyface();
                    pf.ReverseAllFaces();
                    pfs.Add(pf);
                    continue;
                }
                if (wn.Entities[i] as sdInsert != null)
                {
                    sdInsert ins = wn.Entities[i].Clone() as sdInsert;
                    List<sdBase> ents = ins.ExplodeBlock(false);
                    for (int j = 0; j < ents.Count; j++)
                    {
                        if (ents[j] as sdPolyface != null)
                            pfs.Add(ents[j] as sdPolyface);
                    }
                    continue;
                }

            }
            return pfs;
        }

        /// <summary>
        /// The offsets must be reset here because they are static; otherwise a second export would
        /// keep numbering from where the last one stopped.
        /// </summary>
        static internal void WriteObjFile(string fileName, sdDrawArea wn)
        {
            vertexOffset = 0;
            textureOffset = 0;
            faceCounter = 0;
            normalOffset = 0;
            StreamWriter sw = new StreamWriter(fileName);
            // Only the base name is written, which relies on the .mtl sitting next to the .obj, as
            // ExportMesh arranges.
            sw.WriteLine("mtllib " + Path.GetFileNameWithoutExtension(fileName) + ".mtl");
            List<sdPolyface> FL = CollectPolyfaces(wn);
            for (int i = 0; i < FL.Count; i++)
            {

                WritePolyface(sw, FL[i]);

            }
            sw.Close();
        }

        static internal void WritePolyface(StreamWriter sw, sdPolyface pl)
        {
            // haveTexture ends up true only when the mesh has a texture path and its texture is
            // switched on; it then controls whether "vt" lines and "/t" face suffixes are written.
            bool haveTexture = true;
            if (pl.TexturePath != "")
            {
                if (pl.MeshData.TextureOn)
                    haveTexture = true;
                else
                    haveTexture = false;
            }
            else
                haveTexture = false;

            // faceCounter starts at 0 for each export and WriteInfoFile numbers materials from 0
            // over the same list, so "Texture" plus faceCounter names the matching material.
            sw.WriteLine("g Face" + faceCounter.ToString());
            sw.WriteLine("usemap Texture" + faceCounter.ToString());
            // Vertices are written in VertexList order, so local 1-based index n becomes global
            // OBJ index n + vertexOffset.
            for (int i = 0; i < pl.VertexList.Count; i++)
                sw.WriteLine("v " + pl.VertexList[i].x + " " + pl.VertexList[i].y + " " + pl.VertexList[i].z);

            sw.WriteLine("#" + pl.VertexList.Count + " vertices");

            // ht maps each distinct "x,y" texture key to its 1-based local number.
            Hashtable ht = null;
            if (haveTexture)
            {
                List<ColorEntry> L = new List<ColorEntry>();

                //建立HashTable
                ht = BuildTextureCoordTable(pl);
                // Hashtable enumeration order is unspecified, so entries are sorted by number
                // below to make the n-th "vt" line match number n. For example, "0,0"→1 and
                // "1,0"→2 write "vt 0 0" and then "vt 1 0".
                foreach (DictionaryEntry myDE in ht)
                    L.Add(new ColorEntry((string)myDE.Key, (int)myDE.Value));

                OrderComparer win = new OrderComparer();
                //升序
                win.sortAsc = true;
                L.Sort(win);

                for (int i = 0; i < L.Count; i++)
                {
                    string[] words = L[i].Name.Split(',');
                    sw.WriteLine("vt " + words[0] + " " + words[1]);

                }
                sw.WriteLine("#" + ht.Count + " vertices textures");
            }

            sw.WriteLine("usemtl " + "Texture" + faceCounter);

            for (int i = 0; i < pl.FaceList.Count; i++)
            {

                // Index holds 1-based local vertex numbers. A triangle repeats its first or its
                // third vertex as the fourth, and only the first three are written here.
                if (pl.FaceList[i].Index[0] == pl.FaceList[i].Index[3] || Math.Abs(pl.FaceList[i].Index[2]) == Math.Abs(pl.FaceList[i].Index[3]))
                {
                    //triangle
                    sw.Write("f ");
                    // Index.Length - 1 writes only the first three of the four slots. For example,
                    // Index {1,2,3,3} with vertexOffset 10 writes "f 11 12 13".
                    for (int j = 0; j < pl.FaceList[i].Index.Length - 1; j++)
                    {
                        Face3d pf = pl.FaceList[i];
                        sw.Write((Math.Abs(pl.FaceList[i].Index[j]) + vertexOffset).ToString());
                        if (haveTexture)
                        {
                            // The key is built the same way as in BuildTextureCoordTable, so it
                            // finds that table's number, which is then shifted by the texture
                            // lines written for earlier meshes.
                            string key = pf.textureCoords[j].x + "," + pf.textureCoords[j].y;
                            sw.Write("/" + ((int)ht[key]
                                + textureOffset).ToString());
                        }
                        sw.Write(" ");
                    }
                    sw.WriteLine("");
                }
                else
                {
                    //quad
                    sw.Write("f ");
                    // A quad is written as two triangles, corners 0-1-2 and then 0-2-3. For
                    // example, Index {1,2,3,4} with offset 0 writes "f 1 2 3" and "f 1 3 4".
                    for (int j = 0; j < pl.FaceList[i].Index.Length - 1; j++)
                    {
                        Face3d pf = pl.FaceList[i];
                        sw.Write((Math.Abs(pl.FaceList[i].Index[j]) + vertexOffset).ToString());
                        if (haveTexture)
                        {
                            string key = pf.textureCoords[j].x + "," + pf.textureCoords[j].y;
                            sw.Write("/" + ((int)ht[key]
                                + textureOffset).ToString());
                        }
                        sw.Write(" ");
                    }
                    sw.WriteLine("");
                    sw.Write("f ");
                    sw.Write((Math.Abs(pl.FaceList[i].Index[0]) + vertexOffset).ToString());
                    if (haveTexture)
                    {
                        string key = pl.FaceList[i].textureCoords[0].x + "," + pl.FaceList[i].textureCoords[0].y;
                        sw.Write("/" + ((int)ht[key]
                            + textureOffset).ToString());
                    }
                    sw.Write(" ");
                    sw.Write((Math.Abs(pl.FaceList[i].Index[2]) + vertexOffset).ToString());
                    if (haveTexture)
                    {
                        string key = pl.FaceList[i].textureCoords[2].x + "," + pl.FaceList[i].textureCoords[2].y;
                        sw.Write("/" + ((int)ht[key]
                            + textureOffset).ToString());
                    }
                    sw.Write(" ");
                    sw.Write((Math.Abs(pl.FaceList[i].Index[3]) + vertexOffset).ToString());
                    if (haveTexture)
                    {
                        string key = pl.FaceList[i].textureCoords[3].x + "," + pl.FaceList[i].textureCoords[3].y;
                        sw.Write("/" + ((int)ht[key]
                            + textureOffset).ToString());
                    }
                    sw.Write(" ");
                    sw.WriteLine("");
                }
            }
            // The counters move on only after the faces are written, and textureOffset grows only
            // when this mesh actually wrote "vt" lines.
            faceCounter++;
            vertexOffset += pl.VertexList.Count;
            if (haveTexture)
                textureOffset += ht.Count;
        }

        /// <summary>
        /// 取得文字列map
        /// </summary>
        static internal Hashtable BuildTextureCoordTable(sdPolyface pl)
        {
            //input type ex.  0.0,1.0
            Hashtable Map = new Hashtable();

            // Numbering starts at 1 to match OBJ's 1-based "vt" references and follows first-seen
            // order across faces. A coordinate repeated on several faces keeps its first number.
            // Every face's textureCoords is read, so each face must carry texture coordinates.
            int Index = 1;
            for (int i = 0; i < pl.FaceList.Count; i++)
            {
                Face3d f = pl.FaceList[i];
              
                for (int j = 0; j < f.textureCoords.Count; j++)
                {
                    string key = f.textureCoords[j].x + "," + f.textureCoords[j].y;
                    if (!Map.ContainsKey(key))
                        Map.Add(key, Index++);
                }
            }
            return Map;
        }

        /// <summary>
        /// Writes one "newmtl TextureN" block per collected polyface, in the order WriteObjFile
        /// uses. The diffuse colour and "d" come from the line colour's four channels with one
        /// decimal, so 0.47 is written as "0.5". For a texture, only the image's file name is
        /// written on the "map_Kd" line.
        /// </summary>
        static internal void WriteInfoFile(string fileName,sdDrawArea wn)
        {
            StreamWriter sw = new StreamWriter(fileName);
            List<sdPolyface> FL = CollectPolyfaces(wn);
            for (int i = 0; i < FL.Count; i++)
            {
                sw.WriteLine("newmtl Texture" + i.ToString());
                sw.WriteLine("illum 1");
                sw.WriteLine("Kd " + FL[i].LineColor._colorOgl[0].ToString("F1") + " " + FL[i].LineColor._colorOgl[1].ToString("F1") + " " + FL[i].LineColor._colorOgl[2].ToString("F1"));
                sw.WriteLine("Ka 0.000 0.000 0.000");
                sw.WriteLine("Ks 0.000 0.000 0.000");
                sw.WriteLine("Ns 50.000");
                sw.WriteLine("d " + FL[i].LineColor._colorOgl[3].ToString("F1"));
                if (FL[i].TexturePath != "")
                    sw.WriteLine("map_Kd " + Path.GetFileName(FL[i].TexturePath));
                sw.WriteLine();
            }
            sw.Close();
        }

        /// <summary>
        /// Works in three phases: it reads OBJ lines into the static lists and layers, applies
        /// materials from the .mtl next to fileName, and then builds one polyface per layer. An
        /// exception on an OBJ line skips only that line, and the static lists are released before
        /// returning.
        /// </summary>
        static internal List<sdBase> ParseStream(TextReader sr, sdDrawArea wn, string fileName, string Folder)
        {
            // Fresh lists are created on each call, so indices in this file never refer to data
            // left from an earlier parse.
            vertices = new Point3DList();
            normals = new List<Point3D>();
            textureCoords = new List<Point2D>();
            List<sdBase> ents = new List<sdBase>();

            MeshLayer CMaterial = null;
            LayerCollection CMaterialMng = new LayerCollection();
            vertexKeyIndex = new Dictionary<MeshTables.VertexKey, int>();
            vertexKeyList = new List<MeshTables.VertexKey>();
            triangleList = new List<MeshTables.IndexTriple>();
            quadList = new List<MeshTables.IndexQuad>();

            // PList is one scratch list, cleared and refilled with four texture coordinates for
            // every face that gets textured.
            Point2DList PList = new Point2DList();
            string Line;
            string[] sLine;
            while ((Line = sr.ReadLine()) != null)
            {
                // Tabs are replaced after the trim, so a line indented with a tab starts with an
                // empty token and matches no case.
                Line = Line.Trim(spaceSeparator); Line = Line.Replace("\t", " ");
                sLine = Line.Split(spaceSeparator);
                // A short line, a bad number or a face read before any layer was selected
                // (CMaterial still null) throws here, and the catch drops just that line.
                try
                {
                    switch (sLine[0])
                    {
                        case "v":
                            // Vertices are kept in file order, so OBJ index n refers to list
                            // position n-1.
                            hasVertices = true;
                            {
                                float x = float.Parse(sLine[1]);
                                float y = float.Parse(sLine[2]);
                                float z = float.Parse(sLine[3]);
                                vertices.Add(new Point3D(x, y, z));
                            }
                            break;
                        case "vt":
                            // Setting hasTextures lets later face lines read their texture
                            // indices, until the next "g" line clears it.
                            hasTextures = true;
                            {
                                float x = float.Parse(sLine[1]);
                                float y = float.Parse(sLine[2]);
                                textureCoords.Add(new Point2D(x, y));
                            }
                            break;
                        case "vn":
                            hasNormals = true;
                            {
                                float x = float.Parse(sLine[1]);
                                float y = float.Parse(sLine[2]);
                                float z = float.Parse(sLine[3]);
                                normals.Add(new Point3D(x, y, z));
                            }
                            break;
                        case "g":
                            {
                                {
                                    // A "g" line clears the flags that say vertices, normals and
                                    // texture coordinates have been read. Faces parsed afterwards
                                    // pick up texture indices only after another "vt" line.
                                    hasVertices = false;
                                    hasNormals = false;
                                    hasTextures = false;
                                    // A group line with a name selects or creates the layer of
                                    // that name, as "usemap" does.
                                    if (sLine.Length == 2)
                                    {
                                        CMaterial = CMaterialMng.FindOrAddLayer(sLine[1]);
                                        CMaterial.Label = sLine[1];
                                        CMaterial.GroupName = sLine[1];
                                    }
                                    break;
                                }
                            }
                        case "usemap":
                            {
                                {
                                    if (sLine.Length == 2)
                                    {
                                        CMaterial = CMaterialMng.FindOrAddLayer(sLine[1]);
                                        CMaterial.Label = sLine[1];
                                        CMaterial.GroupName = sLine[1];
                                    }
                                    break;
                                }
                            }
                        // Here in the OBJ pass, "Kd" selects or creates the layer named by its
                        // first argument.
                        case "Kd":
                            {
                                {
                                    string MName = sLine[1];
                                    CMaterial = CMaterialMng.FindOrAddLayer(sLine[1]);
                                    break;
                                }
                            }
                        // Faces are built from "f" lines. Each face stores four indices, and a
                        // triangle repeats its third vertex as the fourth.
                        case "f":
                            {
                                // Manual_Split gives the vertex number at [0] and, when texture
                                // indices are being read, the texture number at [1]; the third
                                // corner is repeated as the fourth.
                                if (sLine.Length == 4)
                                {
                                    int[] FData1, FData2, FData3;
                                    FData1 = Manual_Split(sLine[1]);
                                    FData2 = Manual_Split(sLine[2]);
                                    FData3 = Manual_Split(sLine[3]);
                                    Face3d f = new Face3d(FData1[0], FData2[0], FData3[0], FData3[0]);
                                    {
                                        if (FData1.Length > 1 && hasTextures)
                                        {
                                            try
                                            {
                                                // Here continue jumps to the next input line, so a
                                                // face whose texture index runs past the list is
                                                // dropped rather than added without texture. Any
                                                // other failure in this block is swallowed, and the
                                                // face is then added without texture.
                                                if (FData1[1] > textureCoords.Count ||
                                                    FData2[1] > textureCoords.Count || FData3[1] > textureCoords.Count)
                                                    continue;
                                                PList.Clear();
                                                PList.Add(textureCoords[FData1[1] - 1]);
                                                PList.Add(textureCoords[FData2[1] - 1]);
                                                PList.Add(textureCoords[FData3[1] - 1]);
                                                PList.Add(textureCoords[FData3[1] - 1]);
                                                f.SetTextureCoor(PList);
                                            }
                                            catch
                                            { }

                                        }
                                    }
                                    CMaterial.Faces.Add(f);
                                }
                                // A four-corner face is split into corners 1-2-3 and 3-4-1. For
                                // example, "f 1 2 3 4" becomes faces (1,2,3,3) and (3,4,1,1), each
                                // with texture set only when its three texture indices are in
                                // range.
                                if (sLine.Length == 5)
                                {
                                    int[] FData1, FData2, FData3, FData4;
                                    FData1 = Manual_Split(sLine[1]);
                                    FData2 = Manual_Split(sLine[2]);
                                    FData3 = Manual_Split(sLine[3]);
                                    FData4 = Manual_Split(sLine[4]);
                                    Face3d f = new Face3d(FData1[0], FData2[0], FData3[0], FData3[0]);
                                    if (FData1.Length > 1 && hasTextures)
                                    {
                                        PList.Clear();
                                        if ((FData1[1] <= textureCoords.Count && FData2[1] <= textureCoords.Count && FData3[1] <= textureCoords.Count))
                                        {
                                            PList.Add(textureCoords[FData1[1] - 1]);
                                            PList.Add(textureCoords[FData2[1] - 1]);
                                            PList.Add(textureCoords[FData3[1] - 1]);
                                            PList.Add(textureCoords[FData3[1] - 1]);
                                            f.SetTextureCoor(PList);
                                        }
                                    }
                                    CMaterial.Faces.Add(f);

                                    //cut into quand
                                    f = new Face3d(FData3[0], FData4[0], FData1[0], FData1[0]);
                                    if (FData1.Length > 1 && hasTextures
                                        && FData3[1] <= textureCoords.Count && FData4[1]
                                        <= textureCoords.Count && FData1[1] <= textureCoords.Count)
                                    {
                                        PList.Clear();
                                        PList.Add(textureCoords[FData3[1] - 1]);
                                        PList.Add(textureCoords[FData4[1] - 1]);
                                        PList.Add(textureCoords[FData1[1] - 1]);
                                        PList.Add(textureCoords[FData1[1] - 1]);
                                        f.SetTextureCoor(PList);
                                    }
                                    CMaterial.Faces.Add(f);
                                }
                                else if (sLine.Length > 5)
                                {
                                    int[] FData1, FData2, FData3;
                                    FData1 = Manual_Split(sLine[1]);
                                    FData2 = Manual_Split(sLine[2]);
                                    FData3 = Manual_Split(sLine[3]);
                                    {
                                        Point3DList PointList = new Point3DList();
                                        Point3DList TextureList = new Point3DList();

                                        int txindex = 0;
                                        PointList.Add(new Point3D(FData1[0],
                                            FData2[0], FData3[0]));
                                        if (FData1.Length > 1)
                                            TextureList.Add(new Point3D(FData1[1],
                                            FData2[1], FData3[1]));
                                        // txindex is one past the last entry in PointList, so
                                        // txindex - 1 reads the fan triangle just added.
                                        txindex++;
                                        //insert in next line
                                        for (int fdata4Len = 4; fdata4Len < sLine.Length; fdata4Len++)
                                        {
                                            FData1[0] = (int)PointList[txindex - 1].x;
                                            FData2[0] = (int)PointList[txindex - 1].z;
                                            FData3 = Manual_Split(sLine[fdata4Len]);
                                            PointList.Add(new Point3D(FData1[0],
                                            FData2[0], FData3[0]));
                                            // Texture entries follow the same fan: FData1[1] still
                                            // holds the first corner's texture number, and the
                                            // middle number comes from the previous texture
                                            // entry's last slot.
                                            if (FData3.Length > 1 && hasTextures)
                                                TextureList.Add(new Point3D(FData1[1],
                                            (int)TextureList[TextureList.Count - 1].z, FData3[1]));
                                            txindex++;
                                        }
                                        for (int i = 0; i < PointList.Count; i++)
                                        {
                                            Face3d f = new Face3d((int)PointList[i].x, (int)PointList[i].y, (int)PointList[i].z, (int)PointList[i].z);
                                            // Texture coordinates are attached only when
                                            // TextureList has at least two entries, and
                                            // TextureList[i] must then exist for every fan
                                            // triangle.
                                            if (TextureList.Count > 1)
                                            {
                                                PList.Clear();
                                                PList.Add(textureCoords[(int)TextureList[i].x - 1]);
                                                PList.Add(textureCoords[(int)TextureList[i].y - 1]);
                                                PList.Add(textureCoords[(int)TextureList[i].z - 1]);
                                                PList.Add(textureCoords[(int)TextureList[i].z - 1]);
                                                f.SetTextureCoor(PList);
                                            }
                                            CMaterial.Faces.Add(f);
                                        }
                                    }
                                }
                                break;
                            }

                    }
                }
                catch
                {
                    continue;
                }
            }

            //處理Material

            string WorkDir = Path.GetDirectoryName(fileName);
            // The material file is always looked for beside fileName, whatever Folder was passed.
            // If it is missing, the layers keep their defaults: black, transparency 1 and no
            // texture.
            string MtlLibFile = Path.Combine(WorkDir, Path.GetFileNameWithoutExtension(fileName) + ".mtl");
            if (File.Exists(MtlLibFile))
            {
                StreamReader SR = new StreamReader(MtlLibFile);
                while ((Line = SR.ReadLine()) != null)
                {
                    Line = Line.Trim(spaceSeparator); Line = Line.Replace("\t", " ");
                    sLine = Line.Split(spaceSeparator);
                    switch (sLine[0])
                    {
                        // Material names are matched against layer labels, so a material block
                        // lands on the layer whose group, "usemap" or "Kd" line used the same
                        // name.
                        case "newmtl":
                            {
                                string MName = sLine[1];
                                CMaterial = CMaterialMng.FindOrAddLayer(sLine[1]);
                                break;
                            }
                        // The diffuse colour is stored in Offset, which BuildPolyface colours
                        // the mesh from.
                        case "Kd":
                            {
                                // CMaterial still holds the last layer selected in the OBJ pass,
                                // so this check skips the line only when neither file has selected
                                // a layer yet.
                                if (CMaterial == null)
                                    break;
                                // A parse failure here has no local catch; it ends the whole read,
                                // and ReadFile then returns null.
                                double r = double.Parse(sLine[1]);
                                double g = double.Parse(sLine[2]);
                                double b = double.Parse(sLine[3]);
                                CMaterial.Offset[0] = r;
                                CMaterial.Offset[1] = g;
                                CMaterial.Offset[2] = b;
                                break;
                            }
                        case "Ka":
                            {
                                if (CMaterial == null)
                                    break;
                                double r = double.Parse(sLine[1]);
                                double g = double.Parse(sLine[2]);
                                double b = double.Parse(sLine[3]);
                                CMaterial.Color[0] = r;
                                CMaterial.Color[1] = g;
                                CMaterial.Color[2] = b;
                                break;
                            }
                        case "d":
                            {
                                if (CMaterial == null)
                                    break;
                                double r = double.Parse(sLine[1]);

                                CMaterial.Transparency = (float)r;
                                break;
                            }
                        // The image is tried under its given name, then with a .bmp extension and
                        // then with a .jpg extension, each through ResolveFilePath. The last path
                        // tried is stored even if no such file exists.
                        case "map_Kd":
                            {
                                if (CMaterial != null && sLine.Length > 1)
                                {

                                    string ImgPath = ResolveFilePath(sLine[1], Folder);

                                    if (!File.Exists(ImgPath))
                                    {
                                        string fName = Path.GetFileNameWithoutExtension(sLine[1]) + ".bmp";

                                        ImgPath = ResolveFilePath(fName, Folder);

                                        if (!File.Exists(ImgPath))
                                        {
                                            fName = Path.GetFileNameWithoutExtension(sLine[1]) + ".jpg";

                                            ImgPath = ResolveFilePath(fName, Folder);
                                        }
                                    }
                                    CMaterial.TexturePath = ImgPath;
                                }
                                break;
                            }
                    }
                }

                SR.Close();
            }

            // vertices is the whole file's list, and each layer's polyface copies just the points
            // its faces use.
            CMaterialMng.AddAllPolyfaces(wn, vertices, ents);

            // Clearing the statics frees the parse data and makes any later use outside a parse
            // fail fast rather than read stale values.
            vertexKeyIndex = null;

            vertices = null;
            normals = null;
            textureCoords = null;
            vertexKeyList = null;
            triangleList = null;
            quadList = null;

            return ents;
        }

        /// <summary>
        /// Returns the list position of an identical vertex key, appending the key first if it is
        /// new. For example, the first key returns 0, the same key again returns 0, and a different
        /// key returns 1. The key table and list must be non-null, which holds only while
        /// ParseStream is running.
        /// </summary>
        static int GetVertexKeyIndex(ref Point3D v, ref Point2D u, ref Point3D n)
        {

            MeshTables.VertexKey VUN = new MeshTables.VertexKey();
            VUN.Vertex = v;
            VUN.TexCoord = u;
            VUN.Normal = n;

            int index;

            if (vertexKeyIndex.TryGetValue(VUN, out index))
                return index;
            vertexKeyList.Add(VUN);
            vertexKeyIndex[VUN] = vertexKeyList.Count - 1;
            return vertexKeyList.Count - 1;

        }

        static public string ResolveFilePath(string imgName, string Folder)
        {
            // The direct path under Folder is tried first. If that file is missing, each immediate
            // subfolder is tried in order and the first hit wins. If nothing matches, the path in
            // the last subfolder checked is returned, or the direct path when there are no
            // subfolders.
            string ImgPath = Path.Combine(Folder, imgName);
            if (!File.Exists(ImgPath))
            {
                try
                {
                    foreach (string sf in Directory.GetDirectories(Folder))
                    {
                        ImgPath = Path.Combine(sf, imgName);
                        if (File.Exists(ImgPath))
                            break;
                    }
                }
                catch
                {
                    // Failing to list Folder's subdirectories, for example when Folder does not
                    // exist, gives an empty path.
                    return "";
                }
            }
            return ImgPath;
        }

        /// <summary>
        /// Returns the first layer whose Label matches exactly, or null when none does.
        /// </summary>
        public static MeshLayer FindLayerByName(string material, List<MeshLayer> bList)
        {
            for (int i = 0; i < bList.Count; i++)
            {
                if (bList[i].Label == material) return bList[i];
            }
            return null;
        }

        /// <summary>
        /// Get list's material.
        /// </summary>
        public static List<MeshLayer> FindLayersByGroup(string objSource, List<MeshLayer> bList)
        {
            // Collects every layer whose GroupName matches, in list order; the result is empty
            // rather than null when none match.
            List<MeshLayer> mtls = new List<MeshLayer>();
            for (int i = 0; i < bList.Count; i++)
            {
                if (bList[i].GroupName == objSource)
                    mtls.Add(bList[i]);
            }
            return mtls;
        }
        /// <summary>
        /// Parses one face corner such as "5/2/7" into an int array sized by its non-empty tokens.
        /// Slot 0 holds the vertex number and slot 1 the texture number, which is read only while
        /// hasTextures is set; any other slot stays 0, so "5/2/7" gives {5,2,0}.
        /// </summary>
        static int[] Manual_Split(string txt)
        {
            if (hasVertices && hasTextures && hasNormals)
                slashSeparator = new char[] { '/' };
            else
                slashSeparator = "/".ToCharArray();

            string[] sData = txt.Split(slashSeparator);
            List<string> ld = new List<string>();
            // Empty tokens are dropped, so token positions shift whenever a corner has an empty
            // field between slashes.
            for (int i = 0; i < sData.Length; i++)
                if (sData[i] != "")
                    ld.Add(sData[i]);
            int[] data = new int[ld.Count];
            // A corner with no usable token makes ld[0] throw, and ParseStream's per-line catch
            // then skips the face.
            int v = int.Parse(ld[0]);
            if (v < 0)
                v = vertices.Count + v + 1;
            data[0] = v;
            if (ld.Count > 1 && hasTextures)
            {
                int vu = int.Parse(ld[1]);
                // Negative texture indices are resolved the same way against the
                // texture-coordinate count; with 4 coordinates, -1 becomes 4.
                if (vu < 0)
                    vu = textureCoords.Count + vu + 1;
                data[1] = vu;
            }
            if (ld.Count > 2)
            {
                int vn = int.Parse(ld[2]);
                if (vn < 0)
                    vn = normals.Count + vn;
                else
                    vn--;
            }
            return data;

        }
        #endregion
    }

}
