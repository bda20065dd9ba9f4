/*
 * Wraps a polyline held in pObj for drawing, pick testing and wire-line export under this holder's
 * display matrix. The plain DrawBody draws only wide or patterned polylines. DrawBody(render,
 * bool) and DrawLeader draw only when HasComplexLineStyle holds, first the raw vertex path and
 * then the styled or precomputed pattern segments on top of it. Picking splits the polyline into
 * per-edge sdSelectLine objects in display space rather than registering the holder itself.
 * BuildWireLines writes segment pairs into shared float buffers and advances the caller's vpos and
 * epos cursors.
 */
using System;
using System.Collections.Generic;


using System.ComponentModel;
using System.Windows.Forms;

using Microsoft.Win32.SafeHandles;


using norvoTia.External.Rendering;
using norvoTia.Objects;

using norvoTia.sdGeometry;

namespace PolylineHolders
{
    [SerializableAttribute()]
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]

    class PolylineHolder : sdHoldObj
    {


        /// <summary>
        /// Incremented once per construction; nothing here decrements it.
        /// </summary>
        public static int InstanceCount3 = 0;


        static PolylineHolder()
        {
            // Validate throws a LicenseException when no license is granted, which makes the type
            // unusable from its first access.
            LicenseManager.Validate(typeof(PolylineHolder));
        }


        public PolylineHolder(sdBase a, sdBase b) :base (a, b) {InstanceCount3++;
            parentObj = a;
        topParent = b;
        }

        internal override void DrawBody(IRenderer render)
        {
if(IsEffectivelyFrozen())
            {
                return;
            }
            // Only pen widths above 1 or a line pattern take this path; a plain thin polyline gets
            // no output from this method.
            if (pObj.PenWidth > 1 || pObj.LineTypePtr.linePattern != null)
            {
                sdPolyline line = pObj as sdPolyline;
                // An off-screen polyline returns before the too-small check is reached.
                if (!CheckFrustumStatus(render))
                    return;

                if (screenSize < render.TooSmallLimit)
                {
                    render.DrawSinglePoint(middlePoint);
                    return;
                }

                render.PushMatrix();
                render.MultMatrix16(displayMat);
                line.DrawStyled(render);
                render.PopMatrix();
            }
   
      
        }

        #region Rect Selection
        internal override void DrawBody(IRenderer render, bool setColor)
        {
if(IsEffectivelyFrozen())
            {
                return;
            }
     // Everything, including SetColor, is skipped unless HasComplexLineStyle returns true.
     if (this.HasComplexLineStyle())
            {
                sdPolyline line = pObj as sdPolyline;

                if (setColor)
                    SetColor(render);

                            render.PushMatrix();
            render.MultMatrix16(displayMat);

            // The vertex path is drawn first, closing back to the start when Closed is set. The
            // style or pattern segments are then drawn over it within the same matrix scope.
            render.DrawLine(line.VertexList,line.Closed);
            // ByBlock uses the precomputed patternStartPoints and patternEndPoints when both
            // exist; ByLayer and every other line type fall through to DrawStyled.
            if (line.LineTypePtr.ByLineType == norvoTia.Constants.ByType.ByBlock)
            {
                /// utilize the block draw method
                if (patternStartPoints != null && patternEndPoints != null)
                {
                    render.DrawLines(patternStartPoints, patternEndPoints);
                }
                else
                {
                    line.DrawStyled(render);
                }

            }
            else if (line.LineTypePtr.ByLineType == norvoTia.Constants.ByType.ByLayer)
            {
                line.DrawStyled(render);
            }
            else
            {
                line.DrawStyled(render);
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
            if (this.HasComplexLineStyle())
            {
                sdPolyline line = pObj as sdPolyline;

                if (!CheckFrustumStatus(render))
                    return;

                // The colour is set before the size test, so even the single dot at middlePoint
                // uses the selection colour.
                if (selecte)
                    SetColor(render);

            if (screenSize < render.TooSmallLimit)
            {
                render.DrawSinglePoint(middlePoint);
                return;
            }

                  

            render.PushMatrix();
            render.MultMatrix16(displayMat);

            render.DrawLine(line.VertexList, line.Closed);

            if (line.LineTypePtr.ByLineType == norvoTia.Constants.ByType.ByBlock)
            {
                /// utilize the block draw method
                if (patternStartPoints != null && patternEndPoints != null)
                {
                    render.DrawLines(patternStartPoints, patternEndPoints);
                }
                else
                {
                    line.DrawStyled(render);
                }

            }
            else if (line.LineTypePtr.ByLineType == norvoTia.Constants.ByType.ByLayer)
            {
                line.DrawStyled(render);
            }
            else
            {
                line.DrawStyled(render);
            }


            render.PopMatrix();
   
            }
        }
        /// <summary>
        /// Registers pickable edges rather than the holder: each edge becomes an sdSelectLine in
        /// display coordinates, which is handed to PickExtra together with selectboxs.
        /// </summary>
        internal override void DrawForSelectionPoint(IRenderer render, List<sdSelectBase> selectboxs)
        {

            if (InteractionAttributes.DispStatus == DisplayStatus.fail)
                    return;

            sdPolyline pline = pObj as sdPolyline;
            // An open polyline with n vertices has n-1 edges, and a closed one adds the edge from
            // the last vertex back to the first.
            int NO = pline.VertexList.Count - 1;
            if (pline.Closed)
                NO += 1; /// including the closing sline from last pt to first one.
            sdMatrix xx = this.GetDisplayMatrix();
            {
                for (int i = 0; i < NO; i++)
                {
                    // The modulo wraps only on the closing edge; for example, with 4 vertices
                    // closed, i = 3 pairs vertex 3 with vertex 0.
                    Point3D[] pp = new Point3D[2] { pline.VertexList[i], pline.VertexList[(i + 1) % pline.VertexList.Count] };

   // Each pair is mapped through the full display matrix, so picking works in the same space as
   // drawing.
   xx.TransFormPts(pp);
            sdSelectLine abc = new sdSelectLine(pp[0], pp[1]);
            abc.PickExtra(render, selectboxs);

                }

            }

        }




        #endregion Rect Selection

        internal override void BuildWireLines(float[] vertics, float[] colors, ref int vpos, ref int epos, sdMatrix scmat)
        {
if(IsEffectivelyFrozen())
            {
                return;
            }
        // Any exception is caught and dropped. vpos advances inside the loop while epos is added
        // only after it, so a failure midway leaves vpos moved for the segments already written
        // and epos unchanged.
        try
        {
        float[] cc = GetEffectiveColor();
        Point3D[] pts = null;
            pObj.CopyVerticesTo(ref pts);
            // A null result from CopyVerticesTo ends the method with both cursors unchanged.
            if (pts == null)
                return;
            scmat.TransFormPts(pts, pts.Length);
        int m = vpos;
        // Each pass writes one segment: six coordinates into vertics and two RGB copies of cc into
        // colors, both at offset vpos, then moves vpos on by 6.
        for (int j = 0; j < pts.Length - 1; j++)
        {
            m = vpos; m = vpos;
            
            vertics[m + 0] = (float)pts[j].x;
            vertics[m + 1] = (float)pts[j].y;
            vertics[m + 2] = (float)pts[j].Z;

            vertics[m + 3] = (float)pts[j + 1].x;
            vertics[m + 4] = (float)pts[j + 1].y;
            vertics[m + 5] = (float)pts[j + 1].Z;
            Array.Copy(cc, 0, colors, m, 3);
            Array.Copy(cc, 0, colors, m+3, 3);
            vpos += 6;
        }

        // Adds two edge entries per segment; for example, 5 vertices give 4 segments, so vpos +=
        // 24 and epos += 8.
        epos += 2 * (pts.Length - 1);
        }
        catch
        {
        }

        }

   
        
    }
}
