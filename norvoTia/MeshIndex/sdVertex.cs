/*
 * A mesh vertex that stores no coordinates of its own: it keeps an index into its owner's
 * VertexList, and X, Y, Z, Pt, point and every move or transform read or write that one slot. The
 * constructors either append a point to the owner's list and take the last index, or adopt an
 * index that already exists. Adjacent faces are held in faceList, and UpdateOffset, GetEdges and
 * Draw each walk that list as Face3d entries. After Detach the owner is null, so the coordinate
 * members can no longer be read.
 */
using System;

using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using norvoTia.Objects;
using norvoTia.sdGeometry;
using norvoTia.Utility;
using norvoTia.External;
using norvoTia.External.Rendering;

namespace norvoTia.MeshIndex
{
    [Serializable]
    public class sdVertex
    {
        
        
        public System.Drawing.Color Colour = Color.White;
        internal bool IsMarked = false;
        internal bool IsStandalone = false;
               
        /// <summary>
        /// Slot in owner.VertexList that holds this vertex's position; every coordinate accessor
        /// indexes with it, so it must stay within the list's range.
        /// </summary>
        internal int MeshSttingIndex = 0;
        internal sdBase owner;
        /// <summary>
        /// Faces that use this vertex, read back as Face3d by UpdateOffset, GetEdges and Draw;
        /// SetFaces replaces the list object itself rather than copying entries into it.
        /// </summary>
        private System.Collections.ArrayList faceList = new System.Collections.ArrayList();
          
        internal bool isProcessed = false;
        /// <summary>
        /// Receives the inverted normals of the adjacent faces in UpdateOffset and builds the
        /// merged normal groups from them.
        /// </summary>
        internal Hull.HullBuilder OffsetCalculator = new Hull.HullBuilder();
        internal Point3D Direction = new Point3D(0, 0, 0);
        public override string ToString()
        {            
            // The three coordinates are joined with the separator held in string table entry 90.
            return X.ToString() + global::Resources.StringTable.GetString2(90) + Y.ToString() + global::Resources.StringTable.GetString2(90) + Z.ToString();
        }
        private bool locked = true;
        public bool Lock
        {
            
            get
            {
                return locked;
            }
            
            set
            {
                locked = value;
            }
        }

        public double X
        {
            get
            {
                return owner.VertexList[MeshSttingIndex].x;
            }
        }

        public double Y
        {
            get
            {
                return owner.VertexList[MeshSttingIndex].y;
            }
        }

        public double Z
        {
            get
            {
                return owner.VertexList[MeshSttingIndex].z;
            }
        }

        /// <summary>
        /// Pt and point read and write the same slot of the owner's list; a set replaces the stored
        /// point and leaves the vertex's index unchanged.
        /// </summary>
        public virtual Point3D Pt
        {
            get
            {
                return owner.VertexList[MeshSttingIndex];
            }
            set
            {
                owner.VertexList[MeshSttingIndex] = value;
            }
        }

        public virtual Point3D point
        {
            get
            {
                return owner.VertexList[MeshSttingIndex];
            }
            set
            {
                owner.VertexList[MeshSttingIndex] = value;
            }
        }

        [System.Runtime.CompilerServices.SpecialName()]
        internal System.Collections.ArrayList GetFaces()
        {
            return faceList;
        }

        [System.Runtime.CompilerServices.SpecialName()]
        internal void SetFaces(System.Collections.ArrayList value)
        {
            faceList = value;
        }

        [System.Runtime.CompilerServices.SpecialName()]
        internal bool GetProcessed()
        {
            return isProcessed;
        }

        [System.Runtime.CompilerServices.SpecialName()]
        internal void SetProcessed(bool value)
        {
            isProcessed = value;
        }
         

        internal Point3D GetPosition()
        {
            return this.point; 
        }
        
        /// <summary>
        /// With a null owner the constructor returns early, leaving owner null and the index 0, so
        /// coordinate members cannot be read from such a vertex. Otherwise the point is appended:
        /// with 5 points already stored it lands at index 5, which is Count minus one after the
        /// Add.
        /// </summary>
        public sdVertex(Point3D point, sdBase pa)
        {
            if (pa == null)
            {
                return;
            }
            this.owner = pa;
            pa.VertexList.Add(point);
            MeshSttingIndex = pa.VertexList.Count - 1 ; 
            this.IsStandalone = false;
        }
        
        /// <summary>
        /// Adopts an existing slot without adding a point; id is not range-checked here, so it must
        /// already be a valid index into pa.VertexList.
        /// </summary>
        public sdVertex(int id, sdBase pa)
        {                        
            this.owner = pa;            
            this.MeshSttingIndex = id;            
            this.IsStandalone = false;
        }
        /// <summary>
        /// Appends a point built from x, y and z, then takes its index as Count - 1, the same way
        /// as the Point3D constructor.
        /// </summary>
        public sdVertex(double x, double y, double z, sdBase pa) 
        {
            this.owner = pa;
            this.owner.VertexList.Add(new Point3D(x, y, z));
            MeshSttingIndex = pa.VertexList.Count - 1; 
        }

      
        internal void Reset()
        {
                 
        }

        internal void TransformPoint(Point3D scale)
        {
            // The compound assignment writes the product back into the list slot, so every vertex
            // that shares this index sees the change.
            owner.VertexList[MeshSttingIndex] *= scale;
        }

        internal int GetIndex()
        {
            return MeshSttingIndex;
        }
        
        /// <summary>
        /// Repoints the vertex to another slot; the point in the old slot stays in the list
        /// unchanged.
        /// </summary>
        internal void SetIndex(int index)
        {
            MeshSttingIndex = index;
        }

        internal void TranslatePoint(Point3D offset)
        {
            owner.VertexList[MeshSttingIndex] += offset;
        }

        internal virtual void SetPoint(Point3D point)
        {
            owner.VertexList[MeshSttingIndex] = point;
        }


        /// <summary>
        /// Rebuilds the smoothing groups (OffsetCalculator.NormalGroups) from the normals of the
        /// adjacent faces, merged within distance degrees. The plane normal is inverted, which
        /// gives Face3d.ComputeNormal's direction, the one the shading compares against. With no
        /// faces, the normals are cleared and Build is not called.
        /// </summary>
        internal void UpdateOffset(double distance)
        {
            // Clearing first means the groups reflect only the current faces, not normals left
            // from an earlier call.
            OffsetCalculator.Normals.Clear();
            if (GetFaces().Count != 0)
            {
                int lcc = GetFaces().Count;

                for (int i = 0; i < lcc; i++)
                {
                    Face3d face = GetFaces()[i] as Face3d;
                    Point3D temppnt = face.Normal.InverseVec();                    
                    OffsetCalculator.Add(temppnt, distance);
                }
                 
                OffsetCalculator.Build();
            }
        }

        
        /// <summary>
        /// Gathers the edges of every adjacent face that touch this vertex's index and keeps each
        /// edge once, tested with Line3D.Equal against the edges already found. For example, two
        /// triangles sharing an edge through the vertex give edges a, b and b, c, and the result is
        /// a, b, c.
        /// </summary>
        internal System.Collections.ArrayList GetEdges()
        {
            System.Collections.ArrayList RE = new System.Collections.ArrayList();
            System.Collections.ArrayList tempall = new System.Collections.ArrayList();
            int fcc = GetFaces().Count;
            for (int i = 0; i < fcc; i++)
            {
                Face3d fa; 
                fa = GetFaces()[i] as Face3d;
                 
                fa.CollectEdgesTouching(MeshSttingIndex, tempall);
                int tcc = tempall.Count;
                for (int k = 0; k < tcc; k++)
                {
                    Line3D tmpln; 
                    tmpln = tempall[k] as Line3D;
                    bool chklinssame = false;
                    int lcc = RE.Count;
                    for (int j = 0; j < lcc; j++)
                    {
                        Line3D aln;
                        aln = RE[j] as Line3D;
                        if (tmpln.Equal(aln) == true)
                        {
                            chklinssame = true;
                            break;
                        }
                    }
                    if (chklinssame == false)
                    {
                        RE.Add(tmpln);
                    }
                     
                }
            }
            return RE;
        }

        internal void Draw(External.Rendering.IRenderer fd)
        {
            // Each adjacent face draws its own edges; unlike GetEdges, nothing here removes edges
            // shared between faces.
            int acc = GetFaces().Count;
            for (int i = 0; i < acc; i++)
            {
                Face3d face1; 
                face1 = GetFaces()[i] as Face3d;
                face1.DrawEdges(fd);
            }
        }

     
        internal void Detach()
        {
            // Clears the face list in place, so any caller holding the same list object from
            // GetFaces sees it empty; with owner null, X, Y, Z, Pt and point can no longer be
            // read.
            faceList.Clear();
            owner = null;
        }
    }
 
}
