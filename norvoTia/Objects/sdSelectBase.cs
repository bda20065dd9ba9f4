/*
 * Base for selectable objects: it carries a lock flag and an InterAttrib instance created in the
 * constructor, declares virtual point-collection and vertex-picking hooks that do nothing by
 * default, and implements IDisposable through a virtual Dispose(bool). The static LineIntersect
 * turns a segment intersection from sdMath into a SnapPoint tagged as a real or an apparent
 * intersection.
 */
using System;
using System.ComponentModel;
using norvoTia.sdGeometry;
using norvoTia.External.Rendering;
using System.Runtime.CompilerServices;

namespace norvoTia.Objects
{
    [Serializable()]
    [LicenseProviderAttribute(typeof(Licensing3.LicenseKeyProvider))]
    public class sdSelectBase : IDisposable
    {
        public static int ColorArraySize = 50;
        public static int[] gcolorID;

        public External.External.InterAttrib InteractionAttributes;
        bool locked;
        public bool Locked
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            { return locked; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { locked = value; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [System.ComponentModel.Browsable(false)]
        public sdSelectBase()
        {
            
            InteractionAttributes = new External.External.InterAttrib();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void CollectAllPoint(Point3DList pList) { }

        /// <summary>
        /// The default hooks report no hit: -1 for the vertex number, and false with pt left as it
        /// was passed in.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual int SelectVertexNum(Point2D point, int size) { return -1; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual bool SelectVertex(Point2D point, int size, ref Point3D pt) { return false; }

        #region IDisposable 멤버
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void Dispose(bool disposing)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Dispose()
        {
            // Dispose(true) runs the overridable cleanup, then SuppressFinalize tells the runtime
            // not to call a finalizer for this object.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        /// <summary>
        /// 구성선들 교차점 구하기
        /// </summary>
        /// <param name="a0"></param>
        /// <param name="a1"></param>
        /// <param name="b0"></param>
        /// <param name="b1"></param>
        /// <param name="interSnap"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool LineIntersect(Point3D a0, Point3D a1, Point3D b0, Point3D b1, ref External.External.SnapPoint interSnap)
        {
            Point3D cdPt = new Point3D(0);
            bool apparent = false;
            // cdPt receives the intersection point and apparent says whether it counts as
            // apparent; both are read only when isIntersect is true.
            bool isIntersect = sdMath.LineSegmentIntersectionWithFlag(a0, a1, b0, b1, ref cdPt, out apparent);
            if (isIntersect)
            {
                OSnapType type;
                if (apparent)
                {
                    type = OSnapType.Apparentintersect;
                }
                else
                {
                    type = OSnapType.intersection;
                }
                // On failure interSnap is not touched, so callers keep whatever they passed in and
                // the return value is the only signal.
                interSnap = new External.External.SnapPoint(cdPt, type);
            }
            return isIntersect;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static sdSelectBase()
        {
            LicenseManager.Validate(typeof(sdSelectBase));
        }
    }
}
