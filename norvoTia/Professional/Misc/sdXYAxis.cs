/*
 * Draws a small orientation indicator near a viewport corner, either as 2D line arrows with X, Y
 * and Z labels or as lit 3D arrows. The constructor builds the indicator's point arrays in fixed
 * units and doubles them. DrawAxis then removes the view's object scale, puts it back together
 * with the model-view orientation, and measures the label anchors with GetLabelBounds. It shifts
 * everything to a world point found from the viewport corner and either draws the 2D lines or,
 * when draw3D is set, passes that point to DrawAxes3D. The point arrays are instance state that
 * every transform step rewrites, and later steps read the rewritten values.
 */
using System.ComponentModel;
using norvoTia.sdGeometry;
using norvoTia.External.Rendering;
using norvoTia.View;
namespace norvoTia.Professional.Misc
{
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    public class sdXYAxis
    {
        /// <summary>
        /// Segment from the origin along +Z (0 to 5, so 10 after doubling), drawn only in the 2D
        /// branch and only when the view's Z axis is not (0,0,1).
        /// </summary>
        Point3D[] start;
        /// <summary>
        /// Shaft along +Y starting at Quad's edge (0.5) and ending where the YAxis arrowhead
        /// begins.
        /// </summary>
        Point3D[] direction;
        /// <summary>
        /// Shaft along +X, likewise starting at Quad's edge.
        /// </summary>
        Point3D[] XAxis;
        /// <summary>
        /// Three-point arrowhead at the tip of the +Y shaft, apex one unit past it before doubling.
        /// </summary>
        Point3D[] YAxis;
        /// <summary>
        /// Three-point arrowhead at the tip of the XAxis shaft, apex at x = 6 before doubling.
        /// </summary>
        Point3D[] ZAxis;
        /// <summary>
        /// Unit square centred on the origin, marking where the axes meet.
        /// </summary>
        Point3D[] Quad;
        /// <summary>
        /// Label anchors 6.5 units out on X, Y and Z (13 after doubling); the labels are drawn here
        /// and GetLabelBounds measures only these points.
        /// </summary>
        Point3D[] PlaneZ;
        /// <summary>
        /// True (the default) draws lit 3D arrows; false draws the 2D line version.
        /// </summary>
        public bool draw3D;
        /// <summary>
        /// Runs once before first use; LicenseManager.Validate throws a LicenseException if the
        /// attributed provider refuses a license.
        /// </summary>
        static sdXYAxis()
        {
            LicenseManager.Validate(typeof(sdXYAxis));
        }
        /// <summary>
        /// Builds the geometry in base units, then scales every point by 2 about the origin, so
        /// XAxis runs from 1 to 10 and the anchors sit at 13.
        /// </summary>
        public sdXYAxis()
        {
            this.start = new Point3D[2];
            this.direction = new Point3D[2];
            this.XAxis = new Point3D[2];
            this.YAxis = new Point3D[3];
            this.ZAxis = new Point3D[3];
            this.Quad = new Point3D[4];
            this.PlaneZ = new Point3D[3];
            this.draw3D = true;
            start[0] = new Point3D(0F, 0F, 0f);
            start[1] = new Point3D(0f, 0f, 5f);
            direction[0] = new Point3D(0f, 0.5f, 0f);
            direction[1] = new Point3D(0f, 5f, 0f);
            XAxis[0] = new Point3D(0.5f, 0f, 0f);
            XAxis[1] = new Point3D(5f, 0f, 0f);
            YAxis[0] = new Point3D(-0.5f, 5, 0f);
            YAxis[1] = new Point3D(0f, 6f, 0f);
            YAxis[2] = new Point3D(0.5f, 5, 0f);
            ZAxis[0] = new Point3D(5, -0.5f, 0f);
            ZAxis[1] = new Point3D(6f, 0, 0f);
            ZAxis[2] = new Point3D(5, 0.5f, 0f);
            Quad[0] = new Point3D(-0.5, -0.5, 0);
            Quad[1] = new Point3D(0.5, -0.5, 0);
            Quad[2] = new Point3D(0.5, 0.5, 0);
            Quad[3] = new Point3D(-0.5, 0.5, 0);
            PlaneZ[0] = new Point3D(6.5, 0f, 0f);
            PlaneZ[1] = new Point3D(0f, 6.5, 0f);
            PlaneZ[2] = new Point3D(0f, 0f, 6.5);

            double scale = 2f;
            sdGeometry.sdMatrix m = new sdGeometry.sdMatrix();
            m.SetIdentity();
            m.Scale(scale, scale, scale, new sdGeometry.Point3D(0, 0, 0));
            m.TransFormPts(start);
            m.TransFormPts(direction);
            m.TransFormPts(XAxis);
            m.TransFormPts(YAxis);
            m.TransFormPts(ZAxis);
            m.TransFormPts(Quad);
            m.TransFormPts(PlaneZ);
        }
        /// <summary>
        /// Only the label anchors set the bounds, so the arrows' own points never change the offset
        /// DrawAxis computes.
        /// </summary>
        internal void GetLabelBounds(ref Point3D min, ref Point3D max)
        {
            UpdateBounds(ref min, ref max, PlaneZ);
        }
        /// <summary>
        /// For each point and axis, a coordinate above min is stored in min; otherwise, one below
        /// max goes into max. Starting from (0,0,0), as DrawAxis does, min ends as the largest
        /// coordinate or 0 and max as the smallest or 0. For example, X values 13, 0, 0 give min.X
        /// 13 and max.X 0.
        /// </summary>
        internal void UpdateBounds(ref Point3D min, ref Point3D max, Point3D[] v)
        {
            for (int i = 0; i < v.Length; i++)
            {
                if (min.X < v[i].X) min.X = v[i].X;
                else if (max.X > v[i].X) max.X = v[i].X;

                if (min.Y < v[i].Y) min.Y = v[i].Y;
                else if (max.Y > v[i].Y) max.Y = v[i].Y;

                if (min.Z < v[i].Z) min.Z = v[i].Z;
                else if (max.Z > v[i].Z) max.Z = v[i].Z;
            }
        }


        /// <summary>
        /// Height is the window height used to flip the corner's y coordinate into the renderer's
        /// window space.
        /// </summary>
        public void DrawAxis(norvoTia.View.sdViewport sview,IRenderer rend, double orthoSize, double Height)
        {
            // Lighting stays off for the 2D lines; DrawAxes3D turns it back on for the lit arrows.
            rend.DisableLight();
            rend.ModelMatrix = rend.GetCurrentMatrix();
            // Orientation taken from the current model matrix, applied later to turn the points
            // like the view.
            double[] mat = sdMatrix.GetUniUCSMatrix(rend.ModelMatrix);

            Point3D scaleXYZ = new Point3D(1, 1, 1);
            sdGeometry.sdMatrix nmat = new sdGeometry.sdMatrix();
            sdGeometry.sdMatrix.PastOpenGL16to4x4Matrix(sview.Object16form, nmat.mat);
            // Only the length of the X column is used, for all three axes; for example, an object
            // scale of 4 gives umScale 0.25.
            sdGeometry.sdMath.MatrixColumnMagnitudes(nmat.mat, ref scaleXYZ);
            double umScale = 1.0 / scaleXYZ.x;
            sdGeometry.sdMatrix m = new sdGeometry.sdMatrix();

            m.SetIdentity();
            m.Scale(umScale, umScale, umScale, new sdGeometry.Point3D(0, 0, 0));
            m.TransFormPts(start);
            m.TransFormPts(direction);
            m.TransFormPts(XAxis);
            m.TransFormPts(YAxis);
            m.TransFormPts(ZAxis);
            m.TransFormPts(Quad);
            m.TransFormPts(PlaneZ);


            //--------------Frustum calc--------
            Point3D v=new Point3D(0,0,0);
            norvoTia.External.Rendering.sdFrustum frs = new norvoTia.External.Rendering.sdFrustum();
            frs.CalculateFrustum(rend.ProjMatrix, rend.ModelMatrix);
            Point3D pt = new Point3D(0,0,0);
            frs.PointInFrustum((float)pt.x, (float)pt.y, (float)pt.z);
            v = PlaneZ[0];
            if (!frs.PointInFrustum((float)v.x, (float)v.y, (float)v.z))
            {
                frs.PointInFrustumDist((float)v.x, (float)v.y, (float)v.z);
            }
            v = PlaneZ[1];
            if (!frs.PointInFrustum((float)v.x, (float)v.y, (float)v.z))
            {
                frs.PointInFrustumDist((float)v.x, (float)v.y, (float)v.z);
            }
            v = PlaneZ[2];
            if (!frs.PointInFrustum((float)v.x, (float)v.y, (float)v.z))
            {
                frs.PointInFrustumDist((float)v.x, (float)v.y, (float)v.z);
            }
            //-----------------------------------
            Point3D X, Y, Z;
            // Z later decides whether the 2D branch draws the Z label and the start segment.
            sdMatrix.GetUniUCSAxis(sview.Object16form, out X, out Y, out Z);

            rend.SetLineWidth(1.0f);
            int[] vp = new int[4];
            rend.GetViewport(vp);
            double AspectRatio = vp[2] / (double)vp[3];
            // The 2D branch draws under an identity matrix, which PopMatrix restores before
            // DrawAxes3D sets up its own.
            rend.PushMatrix();
            rend.LoadIdentity();

            // Unprojects a point 10 pixels in from the viewport's left edge, with y flipped
            // through Height: Height 600 and vp[1] 0 give window y 590.
            Point3D pos = rend.GetWorldPointEx(new Point3D(vp[0] + 10, Height - vp[1] - 10, 0));
            m.SetIdentity();
            // Inverting umScale gives back the object scale removed above, so together with the
            // orientation in mt the points return to their constructor size, turned like the view.
            umScale = 1.0 / umScale;
            m.Scale(umScale, umScale, umScale, new sdGeometry.Point3D(0, 0, 0));
            double[,] mt = new double[4, 4];
            sdGeometry.sdMatrix.PastOpenGL16to4x4Matrix(mat, mt);
            m.matrix4x4PreMultiply(mt, m.mat);
            Point3D mint, maxt;
            mint = new Point3D(0, 0, 0);
            maxt = new Point3D(0, 0, 0);
            m.TransFormPts(start);
            m.TransFormPts(direction);
            m.TransFormPts(XAxis);
            m.TransFormPts(YAxis);
            m.TransFormPts(ZAxis);
            m.TransFormPts(Quad);
            m.TransFormPts(PlaneZ);

            // mint and maxt must start at the origin for UpdateBounds to produce the largest and
            // smallest anchor coordinates.
            GetLabelBounds(ref mint, ref maxt);

            m.SetIdentity();
            // Shifts by pos minus maxt, the smallest anchor coordinates, so the lowest label (or
            // the origin) lands on pos; a smallest X of -4 moves everything by pos.x + 4.
            m.Translate(pos.x - maxt.x, pos.y - maxt.y, 0);

            // The translation is applied to the points only here; the 3D path passes the same
            // offset to DrawAxes3D instead.
            if (draw3D == false)
            {
                m.TransFormPts(start);
                m.TransFormPts(direction);
                m.TransFormPts(XAxis);
                m.TransFormPts(YAxis);
                m.TransFormPts(ZAxis);
                m.TransFormPts(Quad);
                m.TransFormPts(PlaneZ);
                float[] col = { 1, 1, 1, 1};
                rend.SetXORBackgroundColor(col);
                rend.DrawLine(direction, false);
                rend.DrawLine(XAxis, false);
                rend.DrawLine(YAxis, true);
                rend.DrawLine(ZAxis, true);
                rend.DrawLine(Quad, true);
                rend.DrawBitmapText("X", PlaneZ[0], rend.Font2D);
                rend.DrawBitmapText("Y", PlaneZ[1], rend.Font2D);
                // The Z label and the segment along Z are skipped when the view's Z axis equals
                // (0,0,1).
                if (!Z.Equal(new Point3D(0, 0, 1)))
                {
                    rend.DrawBitmapText("Z", PlaneZ[2], rend.Font2D);
                    rend.DrawLine(start, false);
                }
            }
            rend.PopMatrix();
            if (draw3D == true)
            {
                Point3D p = new Point3D(pos.x - maxt.x, pos.y - maxt.y, 0);
                DrawAxes3D(rend, p);
            }
        }
        /// <summary>
        /// Draws three lit arrows at pos. Each one starts from identity, then translates to pos,
        /// applies the model-view orientation, scales by 0.2 and rotates onto its axis, and each
        /// gets a label at its tip. Pushes and pops balance: there is one outer push, kept until
        /// the end, and one push per arrow.
        /// </summary>
        internal void DrawAxes3D(IRenderer rend, Point3D pos)
        {
            rend.EnableLight();
            float[] ambColor = { 1, 0, 0, 0 };
            float[] GreenColor = { 0, 1, 0, 0 };
            float[] BlueColor = { 0, 0, 1, 0 };
            float[] labelColor = { 1, 0, 0 };


            double nLenght = 30;
            double BaseNlen = 2.0;
            double TipNlen = 5;
            double Radius = 5;
            int div = 5, mdiv = 10;


            // Radius becomes half the arrow length, 15.
            Radius = nLenght / 2;


            // Shrinks each 30-unit arrow to 6 units in pos's frame.
            double Nscale = 0.2;
            //------Arrows---------
            rend.GetModelViewMatrix(rend.ModelMatrix);
            // Reads the model-view matrix again, because DrawAxis has already popped its matrix,
            // and keeps only its orientation.
            double[] clmat = sdMatrix.GetUniUCSMatrix(rend.ModelMatrix);
            rend.PushMatrix();
            // This second push belongs to the X arrow; the first is popped last to restore the
            // caller's matrix.
            rend.PushMatrix();


            {
                rend.LoadIdentity();

                rend.Translate(pos.x, pos.y, pos.z);
                rend.MultMatrix16(clmat);

                rend.Scale(Nscale, Nscale, Nscale);
                rend.MaterialColor(ambColor);
                // A 90° turn about +Y moves local +Z onto +X; the Z arrow has no turn, so each
                // arrow is drawn along local +Z.
                rend.Rotate(90, 0, 1, 0);
                rend.DrawSingleAxis(nLenght, BaseNlen, TipNlen,Radius, div, mdiv);

                rend.Set2DColor(labelColor);
                // Moves to the arrow tip so the label sits at its end; the Y and Z labels go a
                // further 8 units along z.
                rend.Translate(0, 0, nLenght);
                rend.DrawBitmapText("X", new sdGeometry.Point3D(0, 0, 0), rend.Font2D);
                rend.PopMatrix();
                //----------
                rend.PushMatrix();
                rend.LoadIdentity();
                rend.Translate(pos.x, pos.y, pos.z);
                rend.MultMatrix16(clmat);
                rend.Scale(Nscale, Nscale, Nscale);
                rend.MaterialColor(GreenColor);

                // A 90° turn about -X moves local +Z onto +Y.
                rend.Rotate(90, -1, 0, 0);
                rend.DrawSingleAxis( nLenght, BaseNlen, TipNlen,Radius, div, mdiv);

                rend.Translate(0, 0, nLenght);
                rend.DrawBitmapText("Y", new sdGeometry.Point3D(0, 0, 8), rend.Font2D);
                rend.PopMatrix();
                //----------
                rend.PushMatrix();
                rend.LoadIdentity();
                rend.Translate(pos.x, pos.y, pos.z);
                rend.MultMatrix16(clmat);
                rend.Scale(Nscale, Nscale, Nscale);

                rend.MaterialColor(BlueColor);
                rend.DrawSingleAxis(nLenght, BaseNlen, TipNlen, Radius, div, mdiv);
                rend.Translate(0, 0, nLenght);
                rend.DrawBitmapText("Z", new sdGeometry.Point3D(0, 0, 8), rend.Font2D);

                rend.PopMatrix();
            }

            rend.PopMatrix();
        }
    }
}
