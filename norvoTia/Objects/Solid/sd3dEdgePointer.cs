/*
 * Wraps one edge of a solid together with an orientation flag, so that a face can walk the edge in
 * either direction. The flag on picks which of the edge's two stored vertices counts as first and
 * which as second. Most queries read through lowest_e, and the face-editing methods loop over the
 * edge's face pointers to link, insert, move or remove edges in every face that uses the edge. The
 * constructor sets lowest_e and on; after ReleaseReferences clears the references, any method that
 * dereferences lowest_e throws a NullReferenceException. Two small hit-record classes follow, one
 * holding Point3D coordinates and one holding Point3DRat coordinates, and each of the three types
 * validates its license on first use.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Runtime.CompilerServices;
using System.Management;
using norvoTia.sdGeometry;
using norvoTia.Objects.Solid;
namespace norvoTia.Objects.Solid
{
    #region Attributes

    [TypeConverter(typeof(ExpandableObjectConverter))]
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    [Serializable]
    public partial class sd3dEdgePointer
    {
        /// <summary>
        /// ReleaseReferences clears lf, s and hf. copyNewEdge takes over s and hf from another
        /// pointer, but it does not take over lf.
        /// </summary>
        internal sd3dFace lf;
        internal sd3dSolid s;
        /// <summary>
        /// This is the wrapped edge, and nearly every member delegates to it. It can be swapped
        /// through Replace and is set to null by ReleaseReferences.
        /// </summary>
        internal sd3dEdge lowest_e;
        internal sd3dFace hf;
        /// <summary>
        /// isLikeTwin compares this field and copyNewEdge copies it.
        /// </summary>
        internal bool status = false;
        internal bool onx = false;
        internal bool Air_Or_MaterialEnergy;
        /// <summary>
        /// This is the orientation flag. When it is true the edge's Vertices[0] comes first and
        /// Vertices[1] comes second; when it is false the order is reversed.
        /// </summary>
        internal bool on;

        /// <summary>
        /// This backs the intersect property. It is separate from lowest_e.intersect, which
        /// GetEdgeIntersect reads.
        /// </summary>
        int intersectValue = 0;

        public List<sd3dVertex> Vertex
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Returns the edge's vertex list in its stored order. The on flag does not reorder
                // it.
                return lowest_e.Vertices;
            }//get_Vertex
        }

        public List<sd3dFacePointer> PFaceList
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Returns the edge's face pointers, meaning every face that uses this edge. The
                // face-editing methods below loop over this same list.
                return lowest_e.FacePointers;
            }//get_PFaceList
        }
        #endregion
        #region Internal_funcs
        //---------------------------------------
        // Internal functions
        //---------------------------------------

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool get_dir()
        {
            // Returns the same flag as Direction.
            return on;
        }

        internal int intersect
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return intersectValue;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                intersectValue = value;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ToString()
        {
            sd3dEdge e = GetEdge();
            // Joins the edge length (the distance between stored vertices 0 and 1), the hash codes
            // of the first and second vertex in traversal order, and the first vertex's text.
            // String-table entries separate the parts.
            return string.Concat(new object[] { e.Vertices[0].rationalPoint.Distance(e.Vertices[1].rationalPoint).ToString(), Resources.StringTable.GetString2(22130), FirstVertex().GetHashCode(), Resources.StringTable.GetString2(22130), SecondVertex().GetHashCode(), Resources.StringTable.GetString2(90), FirstVertex().ToString() });
        }

        internal bool Direction
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return on;
            }
        }

        internal List<sd3dVertex> VertexList
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return lowest_e.Vertices;
            }
        }


        #endregion
        #region Constructors
        //Internal_Constructors-------------------------------------------
        //---------------------------------------
        // Internal Constructor
        //---------------------------------------

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal sd3dEdgePointer(sd3dEdge edge, bool on)
        {
            // The constructor starts with status false, intersect 0 and hf null. The lf and s
            // fields stay null until some other code assigns them.
            status = false;
            lowest_e = edge;
            this.on = on;
            Air_Or_MaterialEnergy = false;
            intersectValue = 0;
            hf = null;

        }//sd3dEdgePointer

        [MethodImpl(MethodImplOptions.NoInlining)]
        static sd3dEdgePointer()
        {
            // This runs once, before the first use of the type. LicenseManager.Validate throws a
            // LicenseException if the provider named in the attribute grants no valid license, so
            // the type becomes unusable.
            LicenseManager.Validate(typeof(sd3dEdgePointer));
        }


        #endregion
        #region Internal_funcs2
        //---------------------------------------
        // Internal functions
        //---------------------------------------

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ReleaseReferences()
        {
            lf = null;
            s = null;
            lowest_e = null;
            hf = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public sd3dEdge GetEdge()
        {
            return lowest_e;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool Replace(sd3dEdge a, sd3dEdge b)
        {
            // The test is by reference, not by geometry. The return value tells the caller whether
            // this pointer was the one that held a.
            if (lowest_e == a)
            {
                lowest_e = b;
                return true;
            }
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetNumberOfNonAndSharedFace(List<sd3dFace> faces)
        {
            int count = 0;
            // A face is counted only if it is absent from faces, still has an owner solid and is
            // not flagged. Example: with three face pointers, one whose face is in faces and one
            // whose OwnerSolid is null, the result is 1. A face that is reachable through two
            // pointers is counted twice.
            for (int i = 0; i < lowest_e.FacePointers.Count; i++)
            {
                if (!faces.Contains(lowest_e.FacePointers[i].GetFace()) && lowest_e.FacePointers[i].GetFace().OwnerSolid != null && lowest_e.FacePointers[i].GetFace().IsFlagged == false)
                {
                    count++;
                }
            }
            return count;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public sd3dVertex FirstVertex()
        {

            // Example: if Vertices holds A then B, on true gives A and on false gives B.
            // SecondVertex always returns the other one. The edge must have at least two vertices.
            if (on)
                return lowest_e.Vertices[0];
            else
                return lowest_e.Vertices[1];

        }//firstVertex

        [MethodImpl(MethodImplOptions.NoInlining)]
        public sd3dVertex SecondVertex()
        {
            if (on)
                return lowest_e.Vertices[1];
            else
                return lowest_e.Vertices[0];

        }//SecondVertex

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal Point3DRat first_side_direction()
        {
            // Gives the vector from the first to the second vertex in traversal order. Flipping on
            // flips the sign of the result.
            return SecondVertex().rationalPoint - FirstVertex().rationalPoint;
        }

        /// <summary>
        /// Returns the same point as get_FirstVertex and FirstVertex().rationalPoint.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal Point3DRat GetFirstVertex()
        {
            if (on)
                return lowest_e.Vertices[0].rationalPoint;
            else
                return lowest_e.Vertices[1].rationalPoint;

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal Point3DRat GetSecondVertex()
        {
            if (on)
                return lowest_e.Vertices[1].rationalPoint;
            else
                return lowest_e.Vertices[0].rationalPoint;

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal int GetEdgeIndex()
        {
            // This is the index that isLikeTwin compares.
            return lowest_e.GetIndex();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void CLEAR_ENERGY_STATUS()
        {

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void SetEdgeProcessed(bool a)
        {
            // This sets the flag on the shared edge, so every pointer to that edge sees the
            // change.
            lowest_e.Processed = a;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ENABLE_ENERGY_STATUS()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void copyDirTo(List<sd3dVertex> a)
        {
            // Appends in stored order, not in traversal order, and leaves any existing items in a
            // untouched.
            a.AddRange(lowest_e.Vertices);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void copyNewEdge(sd3dEdgePointer a)
        {
            // Copies s, hf, on, intersect and status. It keeps this pointer's own edge and leaves
            // lf and Air_Or_MaterialEnergy as they are.
            s = a.s;
            hf = a.hf;
            on = a.on;
            intersect = a.intersect;
            status = a.status;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void SET_ENERGY_STATUS(sd3dEdge s1)
        {


        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void AddDifferentEdgeInSameFaceInPointerSet(sd3dEdge ls)
        {
            // Adds ls to every face that uses the current edge. Each face keeps its own
            // orientation flag p and the edge flag of the current edge. This is like
            // LinkEdgeToFaces but has no direction test, so p is never inverted.
            for (int i = 0; i < lowest_e.FacePointers.Count; i++)
            {
                bool p = lowest_e.FacePointers[i].IsOn();
                ls.Visited = true;
                lowest_e.FacePointers[i].AddEdge(ls, p, lowest_e.FacePointers[i].GetEdgeFlag(lowest_e));
                ls.AddFacePointer(lowest_e.FacePointers[i].GetFace(), p);
            }

            SET_ENERGY_STATUS(ls);

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool isSameIgnorePositition(sd3dEdgePointer other)
        {
            // Compares endpoints in traversal order. Example: two pointers to the same edge from A
            // to B, one with on true and one with on false, give A-B and B-A, so the result is
            // false unless A equals B.
            if (FirstVertex().rationalPoint.Equal(other.FirstVertex().rationalPoint) && SecondVertex().rationalPoint.Equal(other.SecondVertex().rationalPoint))
            {
                return true;
            }
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ComputeEdgeMatrix()
        {
            lowest_e.compute_matrix();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal int GetEdgeIntersect()
        {
            // Reads the edge's own intersect value, not this pointer's intersect property.
            return lowest_e.intersect;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void RemoveFaceFromEdge(sd3dFace s1)
        {
            lowest_e.RemoveFacePointer(s1);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal sd3dVertex GetFirstVertex_By_Using_Face_Direction()
        {

            // Returns the same vertex as FirstVertex.
            if (on)
                return lowest_e.Vertices[0];
            else
                return lowest_e.Vertices[1];

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal sd3dVertex GetSecondVertex_By_Using_Face_Direction()
        {
            // Returns the same vertex as SecondVertex.
            if (on)
                return lowest_e.Vertices[1];
            else
                return lowest_e.Vertices[0];

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal Point3DRat get_FirstVertex()
        {
            if (on)
                return lowest_e.Vertices[0].rationalPoint;
            else
                return lowest_e.Vertices[1].rationalPoint;

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal Point3DRat get_lastvertex()
        {
            if (on)
                return lowest_e.Vertices[1].rationalPoint;
            else
                return lowest_e.Vertices[0].rationalPoint;

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal Point3DRat GetEdgeStartPoint()
        {
            // Reads the stored Vertices[0], ignoring on. Compare GetFirstVertex, which follows the
            // traversal direction.
            return lowest_e.Vertices[0].rationalPoint;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal Point3DRat GetEdgeEndPoint()
        {
            return lowest_e.Vertices[1].rationalPoint;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal sd3dVertex GetEdgeEndVertex()
        {
            // Reads the stored Vertices[1], ignoring on.
            return lowest_e.Vertices[1];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal sd3dVertex GetEdgeStartVertex()
        {
            return lowest_e.Vertices[0];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool isConnectedToFace(sd3dFace face)
        {
            for (int i = 0; i < lowest_e.FacePointers.Count; i++)
            {
                // Faces are matched by reference.
                if (lowest_e.FacePointers[i].GetFace() == face)
                {
                    return true;
                }
            }
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal sd3dVertex GetOtherVertex(sd3dVertex vertex)
        {
            return lowest_e.GetOtherVertex(vertex);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool findVertextEdge(sd3dVertex p, sd3dVertex q)
        {
            for (int index = 0; index < lowest_e.FacePointers.Count; index++)
            {
                // Returns true as soon as any face that uses this edge reports an edge between p
                // and q. It scans the faces, not only the current edge.
                if (lowest_e.FacePointers[index].HasEdgeBetween(p, q))
                {
                    return true;
                }

            }
            return false;

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void LinkEdgeToFaces(sd3dEdge s1)
        {
            // Both vectors run from stored vertex 0 to vertex 1, so the test compares the stored
            // directions of s1 and the current edge. The on flag plays no part in it.
            Point3DRat v1 = sdMath.Vector(s1.Vertices[0].rationalPoint, s1.Vertices[1].rationalPoint);
            Point3DRat v2 = sdMath.Vector(lowest_e.Vertices[0].rationalPoint, lowest_e.Vertices[1].rationalPoint);
            bool NormalDirection = sdMath.DotProductDirection(v1, v2);

            s1.Visited = true;
            // When the direction test holds, s1 joins each face with that face's flag p unchanged.
            // Otherwise it joins with !p, which keeps s1 consistent with a face that walks the
            // current edge the other way. Each face pointer appends s1, and s1 records each face,
            // so the links run both ways.
            if (NormalDirection)
            {

                for (int i = 0; i < lowest_e.FacePointers.Count; i++)
                {
                    bool p = lowest_e.FacePointers[i].IsOn();
                    lowest_e.FacePointers[i].AddEdge(s1, p, lowest_e.FacePointers[i].GetEdgeFlag(lowest_e));
                    s1.AddFacePointer(lowest_e.FacePointers[i].GetFace(), p);
                }

            }
            else
            {
                for (int i = 0; i < lowest_e.FacePointers.Count; i++)
                {
                    bool p = lowest_e.FacePointers[i].IsOn();
                    lowest_e.FacePointers[i].AddEdge(s1, !p, lowest_e.FacePointers[i].GetEdgeFlag(lowest_e));
                    s1.AddFacePointer(lowest_e.FacePointers[i].GetFace(), !p);
                }

            }

            SET_ENERGY_STATUS(s1);

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ReplaceClosestVertex(sd3dVertex c)
        {

            // For every face that uses this edge, the face's ReplaceClosestVertexImpl runs first,
            // and then c is removed from that face's first display list. Each face must have at
            // least one display list.
            for (int i = 0; i < lowest_e.FacePointers.Count; i++)
            {
                lowest_e.FacePointers[i].GetFace().ReplaceClosestVertexImpl(c);

                lowest_e.FacePointers[i].GetFace().DisplayFaceList[0].RemoveVertex(c);

            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void InsertEdgeIntoFaces(sd3dEdge s1)
        {
            Point3DRat v1 = sdMath.Vector(s1.Vertices[0].rationalPoint, s1.Vertices[1].rationalPoint);
            Point3DRat v2 = sdMath.Vector(lowest_e.Vertices[0].rationalPoint, lowest_e.Vertices[1].rationalPoint);
            // Same direction test as LinkEdgeToFaces; only the insertion position differs.
            bool NormalDirection = sdMath.DotProductDirection(v1, v2);

            s1.Visited = true;
            if (NormalDirection)
            {

                for (int i = 0; i < lowest_e.FacePointers.Count; i++)
                {
                    bool p = lowest_e.FacePointers[i].IsOn();
                    s1.Visited = true;
                    // The index is looked up separately for each face, because the current edge
                    // can sit at a different position in each face's list. s1 is then inserted at
                    // that position with the same flag rule as LinkEdgeToFaces.
                    int index = lowest_e.FacePointers[i].FindEdgeIndex(lowest_e);
                    lowest_e.FacePointers[i].InsertEdgeAt(s1, p, lowest_e.FacePointers[i].GetEdgeFlag(lowest_e), index);
                    s1.AddFacePointer(lowest_e.FacePointers[i].GetFace(), p);
                }

            }
            else
            {
                for (int i = 0; i < lowest_e.FacePointers.Count; i++)
                {
                    bool p = lowest_e.FacePointers[i].IsOn();
                    s1.Visited = true;
                    int index = lowest_e.FacePointers[i].FindEdgeIndex(lowest_e);
                    lowest_e.FacePointers[i].InsertEdgeAt(s1, !p, lowest_e.FacePointers[i].GetEdgeFlag(lowest_e), index);
                    s1.AddFacePointer(lowest_e.FacePointers[i].GetFace(), !p);
                }

            }

            SET_ENERGY_STATUS(s1);

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void InsertEdgeIntoFacesAt(sd3dEdge s1, int offset)
        {

            // Uses the same offset in every face and keeps each face's flag p unchanged, with no
            // direction test. The offset must therefore be valid for every face that uses this
            // edge.
            for (int i = 0; i < lowest_e.FacePointers.Count; i++)
            {
                bool p = lowest_e.FacePointers[i].IsOn();


                s1.Visited = true;
                lowest_e.FacePointers[i].InsertEdgeAt(s1, p, lowest_e.FacePointers[i].GetEdgeFlag(lowest_e), offset);
                s1.AddFacePointer(lowest_e.FacePointers[i].GetFace(), p);
            }

            SET_ENERGY_STATUS(s1);

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void MoveEdgeInFaces(int index)
        {
            // Each face moves its own use of the current edge to the given index.
            for (int i = 0; i < lowest_e.FacePointers.Count; i++)
            {
                lowest_e.FacePointers[i].GetFace().MoveEdgeUse(lowest_e, index);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void RemoveFromOpposedFaces(List<sd3dFace> planeC)
        {
            // Removes the current edge from any face whose normal has a dot product within 1e-7 of
            // -1 with the normal of any face in planeC; for unit normals this means the two point
            // opposite ways. Example: a dot product of -0.99999995 removes the edge, while -0.9999
            // does not. The break stops the inner loop once the edge has been removed from that
            // face.
            double th = 0.0000001d;
            for (int i = 0; i < lowest_e.FacePointers.Count; i++)
            {
                sd3dFace f = lowest_e.FacePointers[i].GetFace();


                for (int j = 0; j < planeC.Count; j++)
                {
                    double dot = (double)sdMath.Dot(f.GetRationalNormal(), planeC[j].GetRationalNormal());
                    if (dot > -1 - th && dot < -1 + th)
                    {
                        lowest_e.FacePointers[i].RemoveEdge(lowest_e);
                        break;
                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void builtListOfFaces(List<sd3dFace> clistFaces)
        {

            for (int i = 0; i < lowest_e.FacePointers.Count; i++)
            {
                // Appends only faces that are not already listed, so repeated calls over several
                // edges build a list without duplicates. Existing entries are kept.
                if (clistFaces.Contains(lowest_e.FacePointers[i].GetFace()) == false)
                {
                    clistFaces.Add(lowest_e.FacePointers[i].GetFace());
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void buildListOfFacesExcept(List<sd3dFace> clistFaces, sd3dFace self)
        {
            for (int i = 0; i < lowest_e.FacePointers.Count; i++)
            {
                // Works like builtListOfFaces but never adds self.
                if (lowest_e.FacePointers[i].GetFace() != self && clistFaces.Contains(lowest_e.FacePointers[i].GetFace()) == false)
                {
                    clistFaces.Add(lowest_e.FacePointers[i].GetFace());
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal sd3dFace get_other_face_in_pointer(sd3dFace notf)
        {
            // Returns the first face that is not notf, in face-pointer order, or null when every
            // face is notf or the edge has no faces.
            for (int i = 0; i < lowest_e.FacePointers.Count; i++)
            {
                if (lowest_e.FacePointers[i].GetFace() != notf)
                {
                    return lowest_e.FacePointers[i].GetFace();
                }
            }
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal sd3dFace getOtherFace(sd3dFace notf, sd3dSolid notSolid)
        {
            for (int i = 0; i < lowest_e.FacePointers.Count; i++)
            {
                // The face must differ from notf and must also come from a solid other than
                // notSolid. The first face that passes is returned, and null is returned if none
                // passes.
                if (lowest_e.FacePointers[i].GetFace() != notf && lowest_e.FacePointers[i].GetFace().SourceSolid != notSolid)
                {
                    return lowest_e.FacePointers[i].GetFace();
                }
            }
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DetachEdge()
        {
            // The current edge is removed from every face that uses it first, and only then is it
            // detached from its vertices.
            for (int i = 0; i < lowest_e.FacePointers.Count; i++)
            {
                lowest_e.FacePointers[i].RemoveEdge(lowest_e);
            }

            GetEdge().DetachFromVertices();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool isLikeTwin(sd3dEdgePointer other)
        {
            // GetEdgeIndex returns the edge's index, so this compares indexes, not face
            // counts. No geometry is compared.
            if (GetEdgeIndex() != other.GetEdgeIndex())
            {
                return false;
            }
            // The pointer-level intersect value is compared here, not the edge's own value.
            if (intersectValue != other.intersect)
            {
                return false;
            }
            // Two pointers to the same edge that run opposite ways are not twins.
            if (on != other.on)
            {
                return false;
            }
            if (status != other.status)
            {
                return false;
            }
            return true;
        }


        #endregion
    }
}//namespace

namespace SolidHitPoints
{
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    class PointHitRecord
    {
        /// <summary>
        /// The constructor fills Location and Closest; sqr starts at 0 and lfp starts as null.
        /// </summary>
        public Point3D Location; public double sqr; public Point3D Closest; public sd3dFacePointer lfp;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public PointHitRecord()
        {
            Location = new Point3D();
            Closest = new Point3D();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static PointHitRecord()
        {
            // Like the edge pointer, this throws a LicenseException on first use of the type
            // unless the license provider grants a license.
            LicenseManager.Validate(typeof(PointHitRecord));
        }
    }
}

namespace SolidHitRecords
{
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    class RayHitRecord
    {
        /// <summary>
        /// This matches PointHitRecord but uses Point3DRat coordinates. The constructor gives
        /// non-null points, and lfp stays null.
        /// </summary>
        public Point3DRat Location; public double sqr; public Point3DRat Closest; public sd3dFacePointer lfp;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public RayHitRecord()
        {
            Location = new Point3DRat();
            Closest = new Point3DRat();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static RayHitRecord()
        {
            // License validation runs once on first use, in the same way as the two classes above.
            LicenseManager.Validate(typeof(RayHitRecord));
        }
    }
}
