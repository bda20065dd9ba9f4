/*
 * Wraps a solid face with an orientation flag so the face can be used as is or reversed, and lets
 * callers read and edit the face's ordered edge pointer list (EdgePointers2) through it. Edge
 * lookups scan that list in order and stop at the first match, while RemoveEdge drops every match.
 * The face object is stored by reference, so edits made here change the face itself for anything
 * else holding it. The type validates its license once, before first use.
 */
using norvoTia.sdGeometry;
using System;
using System.ComponentModel;


namespace norvoTia.Objects.Solid 
{
    [Serializable]
    [LicenseProvider(typeof(Licensing3.LicenseChecker))]
    public class sd3dFacePointer
    {
        /// <summary>
        /// The face this pointer refers to; ClearFace sets it to null, after which most other
        /// methods throw a NullReferenceException.
        /// </summary>
        internal sd3dFace   face;
        /// <summary>
        /// True when the face is used in its own orientation; false makes TransformPoint negate its
        /// result.
        /// </summary>
        internal bool		isOn;
        public override string ToString()
        { 
            // Appends the flag and edge count only when the face has an edge list, so face 7, on,
            // with three edges gives "7 True 3".
            if (face.EdgePointers2 != null)
            {
                return face.FaceId.ToString() + " " + isOn.ToString() + " " + face.EdgePointers2.Count.ToString();
            }
            return face.FaceId.ToString(); 
        }
        /// <summary>
        /// Starts with a new face rather than null, so ToString and GetFace work on a default
        /// instance.
        /// </summary>
        public sd3dFacePointer()
        { face = new sd3dFace(); }
        internal void ClearFace()
        { face = null; }
        internal bool IsOn()
        { return isOn; }
        internal sd3dFacePointer(sd3dFace face, bool on)
        {
            this.face = face;
            this.isOn = on;
        }

        internal int IndexOfEdge(sd3dEdge a)
        {
            // Scans in list order and returns the first position whose edge equals a, or -1 when
            // no pointer matches.
            for (int i = 0; i < face.EdgePointers2.Count; i++)
                if(face.EdgePointers2[i].GetEdge() == a)
                { return i; }
            return -1;
        }
        internal int GetFaceIndex()
        { return face.FaceId; }
        internal Point3DRat GetPoint()
        { return face.GetRationalNormal(); }
        internal Point3DRat GetPointOnEdge(sd3dEdge a)
        { return face.GetRationalNormal(); }
        /// <summary>
        /// The vector crossed with the face normal; a pointer used reversed (isOn false) negates
        /// it, so (1, -2, 3) becomes (-1, 2, -3); a pointer used as is returns it unchanged.
        /// </summary>
        internal Point3DRat TransformPoint(Point3DRat a)
        { 
            Point3DRat b = face.CrossWithNormal(a); 

            if(isOn)
            { return b; }

            b.x = -b.x;
            b.y = -b.y;
            b.z = -b.z;
            return b;
        }
        internal sd3dFace GetFace()
        { return face; }
        internal void InsertEdge(sd3dEdge a, bool dir, bool on, int at)
        {
            sd3dEdgePointer b = new sd3dEdgePointer(a, dir);
            // The pointer is already in the list, so setting intersect and onFace afterwards still
            // applies to the stored entry.
            face.EdgePointers2.Insert(at, b);
            b.intersect = 0;
            b.onFace = on;
        }
        internal void AddEdge(sd3dEdge a, bool dir, bool on)
        {
            sd3dEdgePointer b = new sd3dEdgePointer(a, dir);
            face.EdgePointers2.Add(b);
            b.intersect = 0;
            b.onFace = on;
        }
        internal bool HasEdgeBetween(sd3dVertex a, sd3dVertex b)
        {
            for (int i = 0; i < face.EdgePointers2.Count; i++)
            {
                if(face.EdgePointers2[i].GetEdge().ConnectsVertices(a, b))
                    return true;
            }
            return false;
        }
        internal void RemoveEdge(sd3dEdge a)
        {
            for (int i = 0; i < face.EdgePointers2.Count; i++)
            {
                if(face.EdgePointers2[i].GetEdge() == a)
                { face.EdgePointers2.RemoveAt(i); i--; }
            }
        }
        internal void RemoveEdgeFromFace(sd3dEdge a)
        { face.RemoveEdgePointers(a); }
        internal bool GetEdgeFlag(sd3dEdge a)
        {
            // Only the first pointer to a counts; an edge with no pointer on this face reads as
            // false.
            for (int i = 0; i < face.EdgePointers2.Count; i++)
            {
                if (face.EdgePointers2[i].GetEdge() == a)
                {
                    return face.EdgePointers2[i].onFace;
                }
            }
            return false;
        }
        internal int FindEdgeIndex(sd3dEdge a)
        { return face.IndexOfEdge(a); }
        internal void InsertEdgeAt(sd3dEdge a, bool dir, bool on, int time)
        {
            sd3dEdgePointer b = new sd3dEdgePointer(a, dir);
            face.EdgePointers2.Insert(time, b);
            b.intersect = 0;
            b.onFace = on;
        }
        static sd3dFacePointer()
        {
            // Runs once before the type is first used; LicenseManager.Validate throws a
            // LicenseException when no valid license is granted, so no instance can then be
            // created.
            LicenseManager.Validate(typeof(sd3dFacePointer));
        }
    }
}
