/*
 * Wraps a ray held in pObj so it draws as a wireframe under this holder's display matrix and can
 * be picked as a segment. DrawBody(render) and DrawLeader skip rays outside the frustum and reduce
 * tiny ones to a dot at middlePoint. DrawBody(render, bool) draws whenever the ray is not frozen.
 * All drawing goes through RayObject.DrawWireframe, which receives no renderer argument and runs
 * between the PushMatrix and PopMatrix calls made here.
 */
using System;
using System.Collections.Generic;


using System.ComponentModel;
using System.Windows.Forms;

using Microsoft.Win32.SafeHandles;


using norvoTia.External.Rendering;
using norvoTia.Objects;

using norvoTia.sdGeometry;

namespace RayHolders
{
    [SerializableAttribute()]
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]

    class RayHolder : norvoTia.Objects.sdHoldObj
    {


        /// <summary>
        /// One increment per construction; nothing here decrements it.
        /// </summary>
        public static int InstanceCount5 = 0;


        static RayHolder()
        {
            // A LicenseException from Validate stops the type from initialising when no license is
            // granted.
            LicenseManager.Validate(typeof(RayHolder));
        }


        public RayHolder(sdBase a, sdBase b) :base (a, b) {InstanceCount5++;
            parentObj = a;
            topParent = b;
        }

        internal override void DrawBody(IRenderer render)
        {
            if (IsEffectivelyFrozen())
            {
                return;
            }

            RayObject pline = pObj as RayObject;

                // A culled ray returns before the size test and draws nothing.
                if (!CheckFrustumStatus(render))
                    return;

                if (screenSize < render.TooSmallLimit)
                {
                    render.DrawSinglePoint(middlePoint);
                    return;
                }

                render.PushMatrix();
                render.MultMatrix16(displayMat);

            pline.DrawWireframe();
            render.PopMatrix();
   
      
        }

        #region Rect Selection

        internal override void DrawLeader(IRenderer render, bool selecte)
        {
            if (IsEffectivelyFrozen())
            {
                return;
            }
            RayObject pline = pObj as RayObject;

                if (!CheckFrustumStatus(render))
                    return;
            
                // The colour is set before the too-small test, so a ray reduced to a dot is still
                // drawn in the selection colour.
                if (selecte)
                    SetColor(render);

            if (screenSize < render.TooSmallLimit)
            {
                render.DrawSinglePoint(middlePoint);
                return;
            }

                 

            render.PushMatrix();
            render.MultMatrix16(displayMat);

            pline.DrawWireframe();
            render.PopMatrix();
   
        }
        /// <summary>
        /// There is no frustum or size test here, so a non-frozen ray is always drawn in full.
        /// </summary>
        internal override void DrawBody(IRenderer render, bool setColor)
        {
            if (IsEffectivelyFrozen())
            {
                return;
            }
            RayObject pline = pObj as RayObject;

            if (setColor)
                SetColor(render);

            render.PushMatrix();
            render.MultMatrix16(displayMat);
            pline.DrawWireframe();
            render.PopMatrix();

        }
        internal override void DrawForSelectionPoint(IRenderer render, List<sdSelectBase> selectboxs)
        {

            RayObject pline = pObj as RayObject;
            // The ray's first two vertices are mapped to display space and passed as an
            // sdSelectLine to PickExtra, once for each of VertexList.Count - 1 passes; fewer than
            // two vertices means no pass at all.
            int NO = pline.VertexList.Count - 1;
            sdMatrix xx = this.GetDisplayMatrix();
            {
                for (int i = 0; i < NO; i++)
                {
                    Point3D[] aaa = new Point3D[2] { pline.VertexList[0], pline.VertexList[1] };
                    xx.TransFormPts(aaa);

                    sdSelectLine abc = new sdSelectLine(aaa[0], aaa[1]);
                    abc.PickExtra(render, selectboxs);

                }

            }

        }
        #endregion Rect Selection

        internal override void BuildWireLines(float[] vertics, float[] colors, ref int vpos, ref int epos, sdMatrix scmat)
        {
        }
    }
}
