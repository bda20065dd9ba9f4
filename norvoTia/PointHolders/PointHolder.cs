/*
 * Wraps a point object held in pObj so it can be drawn, hit-tested, snapped against and packed
 * into wire-line buffers under this holder's display matrix. The draw methods push displayMat onto
 * the renderer, let the held sdPoint draw itself and pop the matrix again. When screenSize is
 * under the renderer's TooSmallLimit they fall back to a single dot at middlePoint. DrawLeader and
 * DrawBody(render, bool) record a DisplayStatus that DrawBody(render) and DrawForSelectionPoint
 * later read, so a status must have been set before those two run. Vertex, midpoint and snap
 * queries map the held vertices through GetDisplayMatrix before returning them.
 */
using System;
using System.Collections.Generic;


using System.Windows.Forms;
using System.ComponentModel;


using norvoTia.External.External;
using norvoTia.External.Rendering;
using norvoTia.Objects;

using norvoTia.sdGeometry;
using Drawing.Lines;

namespace PointHolders
{
    [SerializableAttribute()]
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    class PointHolder : norvoTia.Objects.sdHoldObj
    {


        /// <summary>
        /// The constructor adds one per instance and nothing in this file decrements it.
        /// </summary>
        public static int InstanceCount4 = 0;

        static PointHolder()
        {
            // LicenseManager.Validate throws a LicenseException when no valid license is granted,
            // so the first use of the type fails with a TypeInitializationException.
            LicenseManager.Validate(typeof(PointHolder));
        }

        public PointHolder(sdBase a, sdBase b) :base (a, b){InstanceCount4++;
            // Sets the parent and the top-level owner again, after the base constructor has
            // already received the same two objects.
            parentObj = a;
        topParent = b;
        }
        internal override void DrawBody(IRenderer render)
        {
// Frozen holders draw nothing and leave DispStatus as it was.
if(IsEffectivelyFrozen())
            {
                return;
            }
            sdPoint pt=pObj as sdPoint;
            // A fail status from an earlier pass suppresses drawing; unlike DrawLeader, this
            // overload does no frustum check.
            if(InteractionAttributes.DispStatus == DisplayStatus.fail)
                return;
   
            // When the point is too small on screen, a single dot at the precomputed middlePoint
            // replaces the transformed geometry.
            if (screenSize < render.TooSmallLimit)
            {
                render.DrawSinglePoint(middlePoint);
                return;
            }

            // The push/pop pair scopes displayMat to this point, so entities drawn afterwards keep
            // the renderer's previous matrix.
            render.PushMatrix();
            render.MultMatrix16(displayMat);
            pt.DrawBody(render);
            render.PopMatrix();
   
      
        }
        /// <summary>
        /// A plain sdLine may add one snap point here. sdSelectLine and the line and point holders
        /// add none. Any other selection is asked to snap against this holder instead, with the
        /// roles swapped.
        /// </summary>
        internal override void AddSnapPoints(sdSelectBase selecte, List<SnapPoint> snapPts)
        {
            if(selecte is sdLine)
            {
                // dd and line below refer to the same selected line. Its endpoints, mapped through
                // this holder's display matrix, are intersected with its own untransformed
                // endpoints.
                sdLine dd =selecte as sdLine;
              Point3D[] v=new Point3D[2] { dd.VertexList[0],dd.VertexList[1]};
               this.GetDisplayMatrix().TransFormPts(v);

          sdLine line = selecte as sdLine;
              SnapPoint ss=new SnapPoint();
        // LineIntersect fills ss by reference and returns whether the segments meet, and ss is
        // kept only in that case.
        bool b=   sdSelectBase.LineIntersect( v[0],v[1], line.VertexList[0], line.VertexList[1],ref ss);
        if(b)
            snapPts.Add(ss);
            }
            else if(selecte is sdSelectLine)
            {

            }
            else if(selecte is LineHoldObject || selecte is PointHolder)
            {

            }
            else
            {
      (selecte as sdBase).AddSnapPoints(this,snapPts);
            }
             

        }

        internal override void DrawBody(IRenderer render, bool setColor)
        {
            if(IsEffectivelyFrozen())
            {
                return;
            }
            // If needsRegen2 is not set, the call does nothing at all, not even the status update.
            if (this.needsRegen2)
            {
                sdPoint pt = pObj as sdPoint;
                // Marks the entity as drawn in full, so DrawForSelectionPoint later takes its
                // full-geometry branch.
                InteractionAttributes.DispStatus = DisplayStatus.pass;
                if (setColor)
                    SetColor(render);

                render.PushMatrix();
                render.MultMatrix16(displayMat);
                // A ByBlock line type with both patternStartPoints and patternEndPoints present
                // draws those precomputed segments as line pairs. Otherwise the point draws
                // itself, as it does for ByLayer and any other type.
                if (pt.LineTypePtr.ByLineType == norvoTia.Constants.ByType.ByBlock)
                {
                    /// utilize the block draw method
                    if (patternStartPoints != null && patternEndPoints != null)
                    {
                        render.DrawLines(patternStartPoints, patternEndPoints);
                    }
                    else
                    {
                        pt.Draw(render);
                    }

                }
                else if (pt.LineTypePtr.ByLineType == norvoTia.Constants.ByType.ByLayer)
                {
                    pt.Draw(render);
                }
                else
                {
                    pt.Draw(render);
                }




                render.PopMatrix();
            }

    
        }
        internal override void DrawLeader(IRenderer render, bool selecte)
        {
            if(IsEffectivelyFrozen())
            {
                return;
            }
             sdPoint pt = pObj as sdPoint;
            // A culled point returns before DispStatus is touched, so the status from the previous
            // pass stays in place.
            if (!CheckFrustumStatus(render))
                return;

            if (screenSize < render.TooSmallLimit)
            {
                // A too-small point records DisplayStatus.point and draws nothing here;
                // DrawForSelectionPoint then renders the single dot for picking.
                InteractionAttributes.DispStatus = DisplayStatus.point;
                return;
            }
                InteractionAttributes.DispStatus = DisplayStatus.pass;
                  
            // The colour is set only when selecte is true; otherwise the renderer's current colour
            // applies.
            if (selecte)
                SetColor(render);

           render.PushMatrix();
            render.MultMatrix16(displayMat);
            if (pt.LineTypePtr.ByLineType == norvoTia.Constants.ByType.ByBlock)
            {
                /// utilize the block draw method
                pt.Draw(render);
            }
            else if (pt.LineTypePtr.ByLineType == norvoTia.Constants.ByType.ByLayer)
            {
                pt.Draw(render);
            }
            else
            {
                pt.Draw(render);
            }

            render.PopMatrix();
   
        }

        /// <summary>
        /// Appends both of the point's first two vertices, mapped into display coordinates, so
        /// VertexList must hold at least two entries.
        /// </summary>
        internal override void AppendVertices(Point3DList points)
        {

            sdPoint pt = pObj as sdPoint;
            var ver=pt.VertexList;
            Point3D[] dd=new Point3D[2]{ver[0],ver[1]};

            sdMatrix xx=this.GetDisplayMatrix();
            xx.TransFormPts(dd);
            points.AddRange(dd);
        }

        /// <summary>
        /// Appends one point computed by midPoint from the two transformed vertices, not the
        /// vertices themselves.
        /// </summary>
        internal override void AppendMidPoints(Point3DList points)
        {


            sdPoint pt = pObj as sdPoint;
            var ver = pt.VertexList;
            Point3D[] dd = new Point3D[2] { ver[0], ver[1] };

            sdMatrix xx = this.GetDisplayMatrix();
            xx.TransFormPts(dd);
            points.Add(dd[0].midPoint(dd[1]));
        }
        
        #region Rect Selection
/// <summary>
/// Draws this entity in its selection colour and registers it in selectboxs. The branch taken
/// depends on the DispStatus left by the last DrawLeader or DrawBody pass.
/// </summary>
internal override void DrawForSelectionPoint(IRenderer render, List<sdSelectBase> selectboxs)
{
  
        sdPoint pt=pObj as sdPoint;



        if (InteractionAttributes.DispStatus == DisplayStatus.fail)
            return;


        AssignSelectionColor();
        // Scales each 0–255 channel of selectionColorId to 0–1, so 255 becomes 1.0 and 51 becomes
        // 0.2.
        render.Set2DColor(new float[3] { selectionColorId[0] / 255f, selectionColorId[1] / 255f, selectionColorId[2] / 255f });
     
        if (InteractionAttributes.DispStatus == DisplayStatus.point)
        {
            render.DrawSinglePoint(middlePoint);
        }
        else
        {
            render.PushMatrix();
            render.MultMatrix16(displayMat);
            pt.DrawBody(render);
            render.PopMatrix();

        }
        // The holder is registered on the point branch as well; only the fail status skips
        // registration.
        selectboxs.Add(this);
       
    
}
/// <summary>
/// Appends one line segment per pair of consecutive vertices to the flat buffers. Each segment puts
/// six floats (two xyz ends) into vertics at vpos and the matching two RGB triples into colors at
/// the same offset.
/// </summary>
internal override void BuildWireLines(float[] vertics, float[] colors, ref int vpos, ref int epos, sdMatrix scmat)
{
if(IsEffectivelyFrozen())
            {
                return;
            }
        float[] cc = GetEffectiveColor();
        Point3D[] pts = null;
   pObj.CopyVerticesTo(ref pts);
        // scmat maps the copied vertex array before its values are written out as floats.
        scmat.TransFormPts(pts, pts.Length);
        int m = vpos;
        for (int j = 0; j < pts.Length - 1; j++)
        {
            // m is reset to vpos on each pass because vpos moves on by 6 per segment.
            m = vpos;
            
            vertics[m + 0] = (float)pts[j].x;
            vertics[m + 1] = (float)pts[j].y;
            vertics[m + 2] = (float)pts[j].Z;

            vertics[m + 3] = (float)pts[j + 1].x;
            vertics[m + 4] = (float)pts[j + 1].y;
            vertics[m + 5] = (float)pts[j + 1].Z;
            // colors is indexed with the vertex offset m, so both buffers must be at least vpos +
            // 6 × segments long.
            Array.Copy(cc, 0, colors, m, 3);
            Array.Copy(cc, 0, colors, m+3, 3);
            vpos += 6;
        }

        // epos grows by two per segment; for example, three vertices give two segments, so vpos +=
        // 12 and epos += 4.
        epos += 2 * (pts.Length - 1);

}
        #endregion Rect Selection


   
    }
}
