/*
 * Models an axis-aligned box by two corners, min and max, and derives measurements, corners, edges
 * and containment tests from them, mostly in the XY plane. SetBoundingBox fills the corners from a
 * point list, after which the getters, IsInBox, GetLines and IsIntersect read them. Move shifts
 * the corners, while the two resize methods return a new box built around the midpoint. Serialize
 * and Deserialize exchange a version number, and the static constructor validates the license on
 * first use.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using norvoTia.sdGeometry;

namespace norvoTia.Utility
{
    //유틸리티 모임
    [LicenseProviderAttribute(typeof(Licensing3.LicenseKeyProvider))]
    public class sdBox
    {

        /// <summary>
        /// Both corners start at the origin and are expected to hold min ≤ max on each axis once
        /// SetBoundingBox has run; the corner getters and IsInBox rely on that ordering.
        /// </summary>
        public Point3D max;
        public Point3D min;
        public double Length
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // Distance between the two corners, which is the box diagonal; for min (0,0,0) and
                // max (3,4,0) it is 5.
                return max.Distance(min);
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public sdBox()
        {
            max = new Point3D(0, 0, 0); min = new Point3D(0, 0, 0);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public sdBox(Point3D max1, Point3D mi)
        {
            max = new Point3D(0, 0, 0); min = new Point3D(0, 0, 0);
            // The corners are stored as given with no reordering, so if max1 lies below mi on any
            // axis, IsInBox returns false for every point.
            max = max1; min = mi;
        }
        /// <summary>
        /// The corner getters flatten to z = 0 and take x and y from the stored corners; for
        /// example, GetUppperLeft pairs min.X with max.Y.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Point3D GetUpperRight() { return new Point3D(max.X, max.Y, 0); }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Point3D GetLowerLeft() { return new Point3D(min.X, min.Y, 0); }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Point3D GetUppperLeft() { return new Point3D(min.X, max.Y, 0); }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Point3D GetLowerRight() { return new Point3D(max.X, min.Y, 0); }
        /// <summary>
        /// 영역의 면적
        /// </summary>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public double GetArea() { return GetHeight() * GetWidth(); }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool IsIntersect(Line2D ln)
        {
            // Returns true as soon as ln meets any of the four edges, as judged by
            // Line2D.LineIntersection; the point found is discarded.
            List<Line2D> lineList = GetLines();
            for (int i = 0; i < lineList.Count; i++)
            {
                Point2D pt;
                if (ln.LineIntersection(lineList[i], out pt)) return true;
            }
            return false;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public List<Line2D> GetLines()
        {
            List<Line2D> lnList = new List<Line2D>();
            // The modulo closes the outline: with four corners, i = 3 pairs corner 3 with corner
            // 0, so the edges run min to lower right, to max, to upper left and back to min.
            Point3DList ptList = Get4Corners();
            for (int i = 0; i < ptList.Count; i++)
            {
                lnList.Add(new Line2D(ptList[i], ptList[(i + 1) % ptList.Count]));
            }
            return lnList;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Point3DList Get4Corners()
        {
            // Corners go min, lower right, max, upper left, which is a counter-clockwise walk when
            // min ≤ max; the two middle corners get z = 0, while min and max keep their own z.
            Point3DList a = new Point3DList();
            a.Add(min);
            a.Add(new Point3D(max.x, min.y, 0.0));
            a.Add(max);
            a.Add(new Point3D(min.x, max.y, 0.0));
            return a;
        }
        /// <summary>
        /// 점이 주블럭내에 있는지 리턴
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool IsInBox(Point3D point)
        {
            // Inclusive on all four edges and ignores z, so a point lying exactly at max.x counts
            // as inside.
            if ((point.x >= min.x) && (point.x <= max.x) && (point.y >= min.y) && (point.y <= max.y))
                return true;
            else return false;
        }
        /// <summary>
        /// 점이 주블럭내에 있는지 리턴
        /// </summary>
        /// <param name="point"></param>
        /// <param name="tol">tolderacne</param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool IsInBox(Point3D point, double tol)
        {
            // Each side is widened by tol: for x from 0 to 10 and tol 0.5, x = 10.4 passes and
            // 10.6 fails, and a negative tol shrinks the box.
            if ((point.x >= min.x - tol) && (point.x <= max.x + tol) && (point.y >= min.y - tol) && (point.y <= max.y + tol))
                return true;
            else return false;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Point3D MidPoint()
        {
            return max.midPoint(min);
        }
        /// <summary>
        /// Height and width are absolute differences, so they and the GetArea product stay
        /// non-negative even when the corners are swapped.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public double GetHeight() { return Math.Abs(max.Y - min.Y); }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public double GetWidth() { return Math.Abs(max.X - min.X); }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public double GetZWidth() { return Math.Abs(max.Z - min.Z); }
        #region serialize-deserialize

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        /// <summary>
        /// [ko-KR] 바운더리 정보를 쓰는 함수입니다. [en-US] This function write the boundary information.
        /// </summary>
        /// <param name="writer"></param>
        internal virtual void Serialize(BinaryWriter writer)
        {
            int Version = 1;
            // Writes only the four-byte version tag that Deserialize checks.
            writer.Write(Version);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        /// <summary>
        /// [ko-KR] 바운더리 정보를 읽는 함수입니다. [en-US] This function read the boundary information.
        /// </summary>
        /// <param name="reader"></param>
        internal virtual void Deserialize(BinaryReader reader)
        {
            // Reads the four-byte tag; version 1 continues to ReadBody, and any other value throws
            // with string-table entry 16, leaving the box unchanged.
            int Version = reader.ReadInt32();
            switch (Version)
            {
                case 1:
                    ReadBody(reader);
                    break;
                default:
                    throw new Exception(Resources.StringTable.GetString2(16));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ReadBody(BinaryReader reader)
        {

        }
        #endregion

        #region 바운딩 구한다
        /// <summary>
        /// 좌표 포인트 중 가장큰좌표와 작은좌표점을 구한다
        /// </summary>
        /// <param name="VertexList"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetBoundingBox(Point3DList VertexList)
        {
            SetBoundingBox(VertexList, VertexList.Count);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetBoundingBox(Point3DList VertexList, int pointCount)
        {
            // An empty list leaves the box unchanged. pointCount must not exceed Count.
            if (VertexList.Count == 0)
                return;

            // Both corners start at the first point, so the loop only has to widen them. The
            // else-if is enough because a value above the running max cannot also be below the
            // running min. For points (1,5), (3,2) and (0,4), max.x goes 1 to 3, min.y goes 5 to 2
            // and min.x goes 1 to 0, ending at min (0,2) and max (3,5).
            max = VertexList[0];
            min = VertexList[0];

            // Only the first pointCount points are read; a pointCount of 0 or 1 leaves the box at
            // the first point.
            for (int i = 1; i < pointCount; i++)
            {
                if (max.x < VertexList[i].x) max.x = VertexList[i].x;
                else if (min.x > VertexList[i].x) min.x = VertexList[i].x;

                if (max.y < VertexList[i].y) max.y = VertexList[i].y;
                else if (min.y > VertexList[i].y) min.y = VertexList[i].y;

                if (max.z < VertexList[i].z) max.z = VertexList[i].z;
                else if (min.z > VertexList[i].z) min.z = VertexList[i].z;
            }
        }

        /// <summary>
        /// 2D용
        /// </summary>
        /// <param name="VertexList"></param>
        /// <param name="pointCount"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetBoundingBox2D(Point3DList VertexList, int pointCount)
        {
            // No empty check here. The list must hold at least pointCount points, and z is not updated.
            max = VertexList[0];
            min = VertexList[0];
            // The same widening scan as SetBoundingBox, restricted to x and y, with the same
            // else-if reasoning.
            for (int i = 1; i < pointCount; i++)
            {
                if (max.x < VertexList[i].x) max.x = VertexList[i].x;
                else if (min.x > VertexList[i].x) min.x = VertexList[i].x;
                if (max.y < VertexList[i].y) max.y = VertexList[i].y;
                else if (min.y > VertexList[i].y) min.y = VertexList[i].y;
            }
        }
        #endregion
        /// <summary>
        /// [ko-KR]이동
        /// </summary>
        /// <param name="t"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Move(Point3D t)
        {
            // Shifts both corners by the same vector, so the size is unchanged; for t = (2,1,0), a
            // box (0,0)-(4,4) becomes (2,1)-(6,5).
            max = max + t; min = min + t;
        }
        /// <summary>
        /// [ko-KR]바운더리 박스 크기를 절대(조절)값으로 조절한다
        /// </summary>
        /// <param name="sf"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public sdBox GetResizeAbs(double sf)
        {
            sdBox b = new sdBox();
            b.min = min;
            b.max = max;
            // The result ignores the current size: it is a square of half-width sf around the
            // midpoint, at z = 0. For example, box (0,0)-(10,4) with sf = 2 gives mid (5,2) and
            // corners (3,0)-(7,4).
            Point3D mid = this.MidPoint();
            b.min = new Point3D(mid.x - sf, mid.y - sf, 0);
            b.max = new Point3D(mid.x + sf, mid.y + sf, 0);
            return b;
        }

        /// <summary>
        /// [ko-KR]바운더리 크기를 축소/확대 주어진값 만큼
        /// </summary>
        /// <param name="sf"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public sdBox GetResize(double sf)
        {
            sdBox b = new sdBox();
            b.min = min;
            b.max = max;
            Point3D mid = this.MidPoint();
            // An identity matrix is given scale factor sf on all three axes with mid as its centre
            // and then applied to the new box's corners; sf = 1 leaves the corners where they are.
            sdMatrix m = new sdMatrix();
            m.SetIdentity();
            m.Scale(sf, sf, sf, mid);
            m.TransFormPts(ref b.min);
            m.TransFormPts(ref b.max);
            return b;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static sdBox()
        {
            // Runs once before first use; if validation throws, every later use of sdBox fails to
            // initialize.
            LicenseManager.Validate(typeof(sdBox));
        }
    }//class
}
