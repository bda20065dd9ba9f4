using System;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

using norvoTia.Frustum;
using norvoTia.External;
using norvoTia.External.Rendering;
using norvoTia.sdGeometry;

using Export;
using OffsetTools;

namespace norvoTia.Hatch
{
    /// <summary>
    /// Represents a boundary path of a hatch.
    /// </summary>
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    public abstract class BoundaryPath
    {
        #region Fields

        /// <summary>
        /// Points of this boundary path.
        /// </summary>
        public Point3DList pList;

        /// <summary>
        /// Midpoint of the XY bounding box with z forced to 0; it is set only by ComputeCenter and
        /// stays at the origin until that runs.
        /// </summary>
        internal Point3D Center;

        /// <summary>
        /// Half the XY bounding box diagonal, measured from Center to the low corner; it stays 0
        /// until ComputeCenter runs on a non-empty list.
        /// </summary>
        internal double Diameter;

        #endregion

        #region Constructor and Destructor

        [MethodImpl(MethodImplOptions.NoInlining)]
        static BoundaryPath()
        {
            // Runs once, before the first use of the type, so every subclass checks the license
            // before any instance is made.
            LicenseManager.Validate(typeof(BoundaryPath));
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public BoundaryPath()
        {
            // Every instance starts with an empty list, so members that read pList need no null
            // check until Dispose in a subclass sets it to null.
            pList = new Point3DList();
            Center = new Point3D(0, 0, 0);
        }

        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual BoundaryPath Clone()
        {
            // The base returns null; callers need a subclass override to get a copy.
            return null;
        }

        #region Serialize and Deserialize

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void Serialize(BinaryWriter writer)
        {

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void Deserialize(BinaryReader reader)
        {

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Header(BinaryReader reader)
        {

        }

        #endregion

        #region GETs

        /// <summary>
        /// Return minimize and maximize coordinate of all points.
        /// </summary>
        /// <param name="mak"></param>
        /// <param name="min"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void GetExtents(ref Point3D mak, ref Point3D min)
        {
            // Widens the ref bounds the caller passes in and never resets them, so several paths
            // can add to one box. The caller must seed them; with empty bounds from 0 to 0, a box
            // lying wholly at positive coordinates keeps min at 0.
            for (var i = 0; i < pList.Count; i++)
            {
                // Because of the else, a point that raises mak is not tested against min. This
                // stays correct only when mak starts at or above min on every axis.
                if (mak.x < pList[i].x)
                    mak.x = pList[i].x;
                else if (min.x > pList[i].x)
                    min.x = pList[i].x;


                if (mak.y < pList[i].y)
                    mak.y = pList[i].y;
                else if (min.y > pList[i].y)
                    min.y = pList[i].y;


                if (mak.z < pList[i].z)
                    mak.z = pList[i].z;
                else if (min.z > pList[i].z)
                    min.z = pList[i].z;
            }
        }

        /// <summary>
        /// Checks that object needs rendering.
        /// </summary>
        /// <param name="rend">An instance that implements <see cref="norvoTia.External.Rendering.IRenderer"/> interface.</param>
        /// <returns>True on success, otherwise false.</returns>

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual bool IsRenderable(IRenderer rend)
        {
            return true;
        }

        /// <summary>
        /// Perform a transform ion the boundary path.
        /// </summary>
        /// <param name="matrix">Transform matrix.</param>

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void Transform(sdMatrix matrix)
        {
            // Transforms the points in place, so the stored outline itself changes.
            matrix.TransFormPts(pList, pList.Count);
        }

        /// <summary>
        /// Get boundary path first point. (only work on polyline boundary path)
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual Point3D GetFirstPoint()
        {
            // Throws on an empty path.
            return pList[0];
        }

        /// <summary>
        /// Get points of this boundary path.
        /// </summary>
        /// <returns></returns>

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual Point3DList GetPoints()
        {
            // Returns the live list, not a copy, so a caller that changes it changes this path.
            return pList;
        }

        /// <summary>
        /// Gets the number of point of this boundary path.
        /// </summary>
        /// <returns>Number of points.</returns>

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual int PointCount()
        {
            return pList.Count;
        }

        #endregion

        #region Frustum relatives
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual bool IsInsideFrustum(sdFrustumClass frus)
        {
            // All points must lie inside; one point outside makes the whole path count as outside.
            // An empty path counts as inside.
            for (var i = 0; i < pList.Count; i++)
                if (!frus.PointInFrustum(pList[i].x, pList[i].y, pList[i].z))
                    return false;

            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ResetState()
        {
        }

        #endregion

        #region Read and Write
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void  WriteDxf(StreamWriter sw, DxfWriter dw)
        {
            throw new Exception();
        }

        #endregion

        #region Draw
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void DrawOutline (IRenderer render)
        {
            // GetPoints returns pList itself unless a subclass overrides it, so this step only has
            // an effect in such an override.
            if (pList.Count == 0)
                pList = GetPoints();

            render.DrawLineLoop(pList);
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void Draw(IRenderer render)
        {
            if (pList.Count == 0)
                pList = GetPoints();
            render.Draw2DPolygon(pList);
        }
        #endregion

        #region Selected and Hover methods
        /// <summary>
        /// Updates the insertion rectangle by objects rectangle.
        /// </summary>
        /// <param name="mak">A <see cref="norvoTia.sdGeometry.Point3D"/> object that represents the most right and top point of the insertion rectangle. </param>
        /// <param name="min">A <see cref="norvoTia.sdGeometry.Point3D"/> object that represents the most left and bottom point of the insertion rectangle.</param>
        /// <param name="mat">Transform matrix.</param>
        /// <remarks> This method updates coordinates of first and second point of insertion retangle. </remarks>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void GetExtents(ref Point3D mak, ref Point3D min, sdMatrix mat)
        {
            // Copies the points first so that the transform does not change the stored outline,
            // unlike Transform.
            var pl = new Point3DList(pList);
            mat.TransFormPts(pl, pl.Count);
            for (var i = 0; i < pl.Count; i++)
            {
                if (mak.X < pl[i].X)
                    mak.X = pl[i].X;
                else if (min.X > pl[i].X)
                    min.X = pl[i].X;


                if (mak.Y < pl[i].Y)
                    mak.Y = pl[i].Y;
                else if (min.Y > pl[i].Y)
                    min.Y = pl[i].Y;


                if (mak.Z < pl[i].Z)
                    mak.Z = pl[i].Z;
                else if (min.Z > pl[i].Z)
                    min.Z = pl[i].Z;
            }
        }


        /// <summary>
        /// Updates the insertion rectangle by objects rectangle.
        /// </summary>
        /// <param name="mak">A <see cref="norvoTia.sdGeometry.Point3D"/> object that represents the most right and top point of the insertion rectangle. </param>
        /// <param name="min">A <see cref="norvoTia.sdGeometry.Point3D"/> object that represents the most left and bottom point of the insertion rectangle.</param>
        /// <param name="render">An object that implement <see cref="norvoTia.External.Rendering.IRenderer"/> interface.</param>
        /// <remarks> This method updates coordinates of first and second point of insertion retangle. </remarks>

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void GetWindowExtents(ref Point3D mak, ref Point3D min, IRenderer render)
        {
            int ptsCount = pList.Count;
            Point3D pt;
            for (int i = 0; i < ptsCount; i++)
            {
                // Maps each point to window space through the renderer; the bounds are gathered in
                // window coordinates, not in drawing coordinates.
                pt = render.GetWindowPointEx(pList._array[i]);

                if (mak.x < pt.x) mak.x = pt.x;
                else if (min.x > pt.x) min.x = pt.x;

                if (mak.y < pt.y) mak.y = pt.y;
                else if (min.y > pt.y) min.y = pt.y;

                if (mak.z < pt.z) mak.z = pt.z;
                else if (min.z > pt.z) min.z = pt.z;
            }
        }



        /// <summary>
        /// Gets a frustum instance, Then extracts most left, right, top and bottom points of this boundary path from matching frustum.
        /// </summary>
        /// <param name="mostLeft">Hold most left point found so far, an instance of <see cref="OffsetTools.BoundsProbe"/>.</param>
        /// <param name="mostRight">Hold most right point found so far, an instance of <see cref="OffsetTools.BoundsProbe"/>.</param>
        /// <param name="mostTop">Hold most top point found so far, an instance of <see cref="OffsetTools.BoundsProbe"/>.</param>
        /// <param name="mostBottom">Hold most bottom point found so far, an instance of <see cref="OffsetTools.BoundsProbe"/>.</param>
        /// <param name="frus">A frustum contained most left, right, top and bottom points of this entity.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void FindExtremes(BoundsProbe mostLeft,
            BoundsProbe mostRight,
            BoundsProbe mostTop,
            BoundsProbe mostBottom,
            sdFrustum frus)
        {
            var ptsCount = pList.Count;
            double l = 0, t = 0;
            for (var i = 0; i < ptsCount; i++)
            {
                // Gives l as the point's horizontal value and t as its vertical value in the
                // frustum's frame. The probes keep the lowest and highest of each, with the lowest
                // t taken as top.
                frus.GetFrustumZoomValue(ref pList._array[i], ref l, ref t);

                if (l < mostLeft.Distance)
                {
                    mostLeft.Position = pList._array[i];
                    mostLeft.Distance = l;
                }
                // A separate if, not an else, so a single point can be both the leftmost and the
                // rightmost, as the first point is.
                if (l > mostRight.Distance)
                {
                    mostRight.Position = pList._array[i];
                    mostRight.Distance = l;
                }
                if (t < mostTop.Distance)
                {
                    mostTop.Position = pList._array[i];
                    mostTop.Distance = t;
                }
                if (t > mostBottom.Distance)
                {
                    mostBottom.Position = pList._array[i];
                    mostBottom.Distance = t;
                }
            }
        }

        #endregion

        #region Diameter method
        /// <summary>
        /// Calculates the diameter and center of the this object.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void ComputeCenter()
        {
            var ptList = GetPoints();
            var ptsCount = ptList.Count;
            // Leaves Center and Diameter unchanged on an empty path.
            if (ptsCount < 1) return;
            var min = ptList[0];
            var mak = ptList[0];
            for (var i = 1; i < ptsCount; i++)
            {
                if (mak.X < ptList[i].X)
                    mak.X = ptList[i].X;
                else if (min.X > ptList[i].X)
                    min.X = ptList[i].X;
                if (mak.Y < ptList[i].Y)
                    mak.Y = ptList[i].Y;
                else if (min.Y > ptList[i].Y)
                    min.Y = ptList[i].Y;
            }
            // The centre is planar; z is dropped so Diameter measures only the XY spread. For
            // corners (0,0) and (4,3), Center is (2,1.5) and Diameter is 2.5.
            min.z = 0;
            mak.z = 0;

            Center = min.midPoint(mak);
            Diameter = Center.Distance(min);
        }
        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void CollectIntersections(ref Point3D from, ref Point3D to, List<double> dList, ref double a10x, ref double a10y)
        {
            double ub, ua;
            Point3D oPt, pPt;
            // Treats the points as a closed loop: the loop covers edges i to i+1, and the last
            // point then joins back to the first. With one point this tests one degenerate edge;
            // with none it reads index -1.
            int count = this.pList.Count - 1;
            Point3D[] array = this.pList._array;
            for (int i = 0; i < count; i++)
            {
                oPt = array[i];
                pPt = array[i + 1];
                sdMathX.LineIntersection2D(ref from, ref to, ref oPt, ref pPt, out ub, out ua, ref a10x, ref a10y);
                // Keeps a hit only when both parameters lie in [0,1], so the hit is on the scan
                // line and on the edge. A shared vertex can then be added twice, once for each
                // edge.
                if (ua >= 0 && ua <= 1 && ub >= 0 && ub <= 1)
                {
                    // Stores ub, the parameter along one of the two segments, not a point; the
                    // caller turns it back into a position.
                    dList.Add(ub);
                }

            }
            Point3D cPt = array[count];
            Point3D oPtt = array[0];
            sdMathX.LineIntersection2D(ref from, ref to, ref cPt, ref oPtt, out ub, out ua, ref a10x, ref a10y);
            if(ua >= 0 && ua <= 1 && ub >= 0 && ub <= 1)
            {
                dList.Add(ub);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void CollectUniqueIntersections(ref Point3D from, ref Point3D to, List<float> dList, ref float a10x, ref float a10y)
        {
            float ub, ua;
            Point3D oPt, pPt;
            int count = this.pList.Count - 1;
            Point3D[] array = this.pList._array;
            for (int i = 0; i < count; i++)
            {
                oPt = array[i];
                pPt = array[i + 1];
                sdMathX.LineIntersection2D_a10xNotEqualTo0(ref from, ref to, ref oPt, ref pPt, out ub, out ua, ref a10x, ref a10y);
                if (ua >= 0 && ua <= 1 && ub >= 0 && ub <= 1)
                {
                    // Drops float parameters that match exactly; near matches are still added
                    // twice.
                    if(!dList.Contains(ub))
                        dList.Add(ub);
                }

            }
            Point3D cPt = array[count];
            Point3D oPtt = array[0];
            sdMathX.LineIntersection2D_a10xNotEqualTo0(ref from, ref to, ref cPt, ref oPtt, out ub, out ua, ref a10x, ref a10y);
            if (ua >= 0 && ua <= 1 && ub >= 0 && ub <= 1)
            {
                if (!dList.Contains(ub))
                    dList.Add(ub);
            }
        }
        /// <summary>
        /// Same loop as CollectIntersections, using the routine for the vertical case where a10x is
        /// 0; duplicates are kept.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void CollectVerticalIntersections(ref Point3D from, ref Point3D to, List<float> dList, ref float a10x, ref float a10y)
        {
            float ub, ua;
            Point3D oPt, pPt;
            int count = this.pList.Count - 1;
            Point3D[] array = this.pList._array;
            for (int i = 0; i < count; i++)
            {
                oPt = array[i];
                pPt = array[i + 1];
                sdMathX.LineIntersection2D_a10xEqualTo0(ref from, ref to, ref oPt, ref pPt, out ub, out ua, ref a10x, ref a10y);
                if (ua >= 0 && ua <= 1 && ub >= 0 && ub <= 1)
                {
                    dList.Add(ub);
                }

            }
            Point3D cPt = array[count];
            Point3D oPtt = array[0];
            sdMathX.LineIntersection2D_a10xEqualTo0(ref from, ref to, ref cPt, ref oPtt, out ub, out ua, ref a10x, ref a10y);
            if (ua >= 0 && ua <= 1 && ub >= 0 && ub <= 1)
            {
                dList.Add(ub);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void Dispose()
        {
            pList.Clear();
        }
    }
}
