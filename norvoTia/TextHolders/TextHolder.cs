/*
 * Wraps a text object held in pObj for drawing and bounds tracking under this holder's display
 * matrix. UpdateDisplayMatrix composes the parent matrix with the local transform and asks the
 * text for its screen middle point, size and extent. It then stores the composed matrix as the
 * 16-element displayMat. The draw methods hand screenSize and screenExtent to the text, and these
 * values are only as recent as the last UpdateDisplayMatrix call.
 */
using System;


using System.ComponentModel;
using System.Windows.Forms;

using Microsoft.Win32.SafeHandles;

using norvoTia.External.Rendering;
using norvoTia.Objects;

using norvoTia.sdGeometry;

namespace TextHolders
{
    [SerializableAttribute()]
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]

    class TextHolder : sdHoldObj
    {
        public static int InstanceCount2 = 0;
        /// <summary>
        /// Filled by GetTransformedBounds in UpdateDisplayMatrix and read by DrawByZoom; it stays
        /// zero until the first update.
        /// </summary>
        double screenExtent;

        static TextHolder()
        {
            // Validate throws a LicenseException when no license is granted, which blocks
            // initialisation of the type.
            LicenseManager.Validate(typeof(TextHolder));
        }

        public TextHolder(sdBase a, sdBase b) :base (a, b) {InstanceCount2++;
            parentObj = a;
        topParent = b;
        }

        internal override void DrawBody(IRenderer render)
        {
if(IsEffectivelyFrozen())
            {
                return;
            }

            sdText pline = pObj as sdText;

            if (!CheckFrustumStatus(render))
                return;

            render.PushMatrix();
            render.MultMatrix16(displayMat);
            // Unlike the other overloads, this one draws through DrawPointOrPolygon with
            // screenSize only and never sets a colour.
            pline.DrawPointOrPolygon(render, screenSize);
            render.PopMatrix();
   
      
        }

        #region Rect Selection
        internal override void DrawBody(IRenderer render, bool setColor)
        {
            if(IsEffectivelyFrozen())
            {
                return;
            }

            sdText pline = pObj as sdText;


       

            // Text applies its own line colour rather than calling SetColor.
            if (setColor)
                render.Set2DColor(pline.LineColor._colorOgl);


            {
                render.PushMatrix();
                render.MultMatrix16(displayMat);
                pline.DrawByZoom(render, screenSize, screenExtent);

                render.PopMatrix();
            }

        }
        internal override void DrawLeader(IRenderer render, bool selecte)
        {
if(IsEffectivelyFrozen())
            {
                return;
            }


            sdText pline = pObj as sdText;
            if (!CheckFrustumStatus(render))
                return;

             // The text's colour is applied only when selecte is true; otherwise the current
             // colour stays.
             if (selecte)
               render.Set2DColor(pline.LineColor._colorOgl);

                 render.PushMatrix();
                render.MultMatrix16(displayMat);
                pline.DrawByZoom(render, screenSize, screenExtent);
                render.PopMatrix();




        }

        internal override bool HasComplexLineStyle()
        {
            return true;
        }
        #endregion Rect Selection
        /// <summary>
        /// Adds nothing to epos, so text reserves no pattern vertices.
        /// </summary>
        internal override void CountPatternVertices(ref int epos)
        {
        }
        internal override void AppendVertices(Point3DList points)
        {

            sdText pt = pObj as sdText;
            var ver = pt.VertexList;
            // Only the first vertex is reported, mapped into display space.
            Point3D[] dd = new Point3D[1] { ver[0] };

            sdMatrix xx = this.GetDisplayMatrix();
            xx.TransFormPts(dd);
            points.Add(dd[0]);

        }
        internal override void UpdateDisplayMatrix(sdMatrix ddd)
        {



            sdMatrix pp = new sdMatrix(); /// sub matrix    
            // With an identity local transform the parent matrix is used as it is. Cloning keeps
            // pp from sharing an array with ddd or transform.
            if (transform.IsIdentity())
            {

                pp.mat = (double[,])ddd.mat.Clone();
            }
            else
            {
                pp.mat = (double[,])transform.mat.Clone();
                // Otherwise the local transform is copied into pp and combined with ddd through
                // matrix4x4PreMultiply.
                ddd.matrix4x4PreMultiply(ddd.mat, pp.mat);
            }

            // middlePoint, screenSize and screenExtent are all refreshed here through ref
            // parameters, using the composed matrix.
            pObj.GetTransformedBounds(ref middlePoint, ref screenSize, ref screenExtent,  pp);
            {
                displayMat = new double[16];
                // Flattens the 4x4 array into the 16 values that MultMatrix16 takes in every draw
                // method.
                sdMatrix.Past4x4to16MatrixOpenGL(pp.mat, displayMat);
            }
        }
        
    }
}
