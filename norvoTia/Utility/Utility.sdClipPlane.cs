/*
 * Holds user clipping planes for a renderer, each a plane with an on/off flag and the renderer
 * slot it draws into. sdClipPlanes sets up one plane per slot the renderer reports, numbered from
 * the renderer's first clip number, and Draw passes each enabled plane to the renderer.
 * ReleasePlanes drops the planes and the renderer link, so it must be the last call on the
 * collection.
 */
using System;
using System.Collections;
using norvoTia.SymbolTable;
using norvoTia.Main;
using norvoTia.sdGeometry;
using System.ComponentModel;

namespace norvoTia.Utility
{
    //裁剪平面对象
    [Serializable, LicenseProvider(typeof(global::Licensing3.LicenseKeyProvider))]
    public class sdClipPlane
    {
        /// <summary>
        /// Plane stored as normal components and a distance, passed to the renderer unchanged.
        /// </summary>
        sdPlane m_Plane;
        bool m_bEnable;
        /// <summary>
        /// Renderer clip slot; sdClipPlanes assigns it, and it defaults to 0 otherwise.
        /// </summary>
        int m_nIndex;

        #region Properties

        public bool Enable
        {
            get { return m_bEnable; }
            set { m_bEnable = value; }
        }
        #endregion

        #region Methods

        internal sdPlane GetPlane()
        {
            return m_Plane;
        }

        internal void SetPlaneValue(sdPlane value)
        {
            m_Plane = value;
        }

        internal int GetIndex()
        {
            return m_nIndex;
        }

        internal void SetIndex(int value)
        {
            m_nIndex = value;
        }

        //Constructor
        public sdClipPlane(double A, double B, double C, double D)
        {
            // Coefficients are stored as given, without normalizing the normal.
            m_Plane = new sdPlane();

            m_Plane.NormalX = A;
            m_Plane.NormalY = B;
            m_Plane.NormalZ = C;
            m_Plane.Distance = D;
        }
        public sdClipPlane(Point3D v0, Point3D v1, Point3D v2)
        {
            m_Plane = new sdPlane();
            m_Plane.Set(v0, v1, v2);
        }
        public sdClipPlane()
        {
            m_Plane = new sdPlane();
            // Built from three points all at the origin, then left disabled until Enable is set.
            m_Plane.Set(new Point3D(0, 0, 0), new Point3D(0, 0, 0), new Point3D(0, 0, 0));

        }

        static sdClipPlane()
        {
            LicenseManager.Validate(typeof(sdClipPlane));
        }

        internal void Dispose()
        {
            // Later drawing or plane access on this instance would dereference the null plane.
            m_Plane = null;
        }

        internal void DrawClipping(norvoTia.External.Rendering.IRenderer a)
        {
            // Disabled planes send nothing, so the renderer's slot keeps whatever state it had.
            if (m_bEnable)
                a.DrawClippingPlane(m_Plane.NormalX, m_Plane.NormalY, m_Plane.NormalZ, m_Plane.Distance, m_nIndex);
        }

        public void SetPlane(Point3D v0, Point3D v1, Point3D v2)
        {
            m_Plane.Set(v0, v1, v2);
        }
        #endregion

    }

    //裁剪平面管理类
    [Serializable, LicenseProvider(typeof(global::Licensing3.LicenseKeyProvider))]
    public class sdClipPlanes
    {
        ArrayList m_ArrClipPlanes;
        norvoTia.External.Rendering.IRenderer m_Rend;

        internal sdClipPlanes(norvoTia.External.Rendering.IRenderer render)
        {
            //设置平面索引
            m_ArrClipPlanes = new ArrayList();
            // Assigned before the loop because GetClipPlaneNumber reads it. Example: first clip
            // number 5 and a limit of 6 give planes with slots 5 through 10.
            m_Rend = render;
            int j = render.GetFirstClipNum();
            for (int i = 0; i < GetClipPlaneNumber(); i++)
            {
                sdClipPlane clipPlan = new sdClipPlane();
                clipPlan.SetIndex(j + i);
                m_ArrClipPlanes.Add(clipPlan);                
            }
        }

        static sdClipPlanes()
        {
            LicenseManager.Validate(typeof(sdClipPlanes));
        }

        //添加一个平面
        sdClipPlane Add(double A, double B, double C, double D)
        {
            // Returns a new plane only while the list holds fewer than the renderer's limit; the
            // plane is returned without being stored in the list.
            if (!isAdded())
                return null;

            sdClipPlane ClipPlane = new sdClipPlane(A, B, C, D);

            return ClipPlane;
        }
        //添加一个平面
        sdClipPlane Add(Point3D v0, Point3D v1, Point3D v2)
        {
            if (!isAdded())
                return null;

            sdClipPlane ClipPlane = new sdClipPlane(v0, v1, v2);

            return ClipPlane;
        }

        //判断是否可以添加一个平面
        bool isAdded()
        {
            if (m_ArrClipPlanes.Count >= m_Rend.GetClipPlaneNumber())
                return false;
            return true;
        }

        //绘制所有平面
        public void Draw(norvoTia.External.Rendering.IRenderer render)
        {
            for (int i = 0; i < m_ArrClipPlanes.Count; i++)
            {
                sdClipPlane plane = m_ArrClipPlanes[i] as sdClipPlane;
                plane.DrawClipping(render);
            }
        }

        internal void ResetState()
        {
        }

        public int GetClipPlaneNumber()
        {
            return m_Rend.GetClipPlaneNumber();
        }
        //根据索引获取一个平面
        public sdClipPlane GetClipPlane(int Index)
        {
            // Index is checked only against the upper limit; a negative index throws from the
            // ArrayList.
            if (Index >= m_Rend.GetClipPlaneNumber())
                return null;
            return m_ArrClipPlanes[Index] as sdClipPlane;
        }

        //销毁
        internal void ReleasePlanes()
        {
            for (int i = 0; i < m_ArrClipPlanes.Count; i++)
            {
                sdClipPlane plane = m_ArrClipPlanes[i] as sdClipPlane;
                plane.Dispose();
                plane = null;
            }
            // Clears and drops the list and renderer, so any later call on this collection meets
            // null fields.
            m_ArrClipPlanes.Clear();
            m_ArrClipPlanes = null;
            m_Rend = null;
        }

    }
}
