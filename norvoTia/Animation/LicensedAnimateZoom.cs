/*
 * Animates a zoom from the current view into the window spanned by the two 2D points
 * DocInter.c_down2d and DocInter.c_last2d, instead of the zoom-to-extents target used by the base
 * AnimateZoom. Only Initial is replaced. It runs the window zoom once to capture the end matrix,
 * returns the view to its start state, and stores the base values and per-frame steps. The
 * inherited AdvanceStep then interpolates between them frame by frame.
 */
using System.ComponentModel;
using System.Windows.Forms;
using norvoTia.sdGeometry;
using norvoTia.Main;
using norvoTia.Constants;
using norvoTia.External.Rendering;
using norvoTia.Professional.Misc;
using norvoTia.View;
namespace Animation
{
    [global::System.ComponentModel.LicenseProviderAttribute(typeof(Licensing3.LicenseKeyProvider))]
    internal class LicensedAnimateZoom : AnimateZoom
    {
        /// <summary>
        /// LicenseManager.Validate throws a LicenseException when no license is granted, so the
        /// first use of this type then fails with a TypeInitializationException.
        /// </summary>
        static LicensedAnimateZoom()
        {
            LicenseManager.Validate(typeof(LicensedAnimateZoom));
        }
        public LicensedAnimateZoom()
        {
        }
        public override void Initial(sdDrawArea a)
        {
            Active = true;
            DrawArea = a;
            ScaleFactor = 1;
            if (DrawArea.ActiveView.Projection == ProjType.Orthographic)
            {
                // The viewport's 16-element array is cloned, so the ZoomWindow call below cannot
                // alter OrthoMatrix, which the inherited AdvanceStep reads later.
                OrthoMatrix = (double[]) a.GetActiveViewport().Object16form.Clone();
                sdMatrix.PastOpenGL16to4x4Matrix(OrthoMatrix, StartMatrix);
                sdViewport dp9 = DrawArea.GetActiveViewport();
                dp9.ZoomWindow(DrawArea.DocInter.c_down2d, DrawArea.DocInter.c_last2d);
                double[] dp10 = (double[]) a.GetActiveViewport().Object16form.Clone();
                DrawArea.ActiveView.MultiMatrixView(StartMatrix);
                sdMatrix.PastOpenGL16to4x4Matrix(dp10, EndMatrix);
                // The base class keeps only the OrthoSize change here, but this reads all three
                // axis scales through the view-mode mapping of GetAxisScale. ScaleDelta therefore
                // holds end minus start for each axis.
                BaseScale = GetAxisScale(DrawArea.ActiveView.View, StartMatrix);
                ScaleDelta = GetAxisScaleDelta(DrawArea.ActiveView.View);
                Point3D f8 = sdMatrix.GetTranslationVec(EndMatrix);
                BaseTranslation = sdMatrix.GetTranslationVec(StartMatrix);
                TranslationDelta = f8 - BaseTranslation;
                // Each step is the delta divided by TotalStep: a translation delta of 6 on x with
                // TotalStep 12 gives 0.5 per frame, which reaches the end value at frame 12.
                TranslationStep = new Point3D(TranslationDelta.x / (float) TotalStep, TranslationDelta.y / (float) TotalStep, TranslationDelta.z / (float) TotalStep);
                ScaleStep = new Point3D(ScaleDelta.x / (float) TotalStep, ScaleDelta.y / (float) TotalStep, ScaleDelta.z / (float) TotalStep);
            }
            else
            {
                double[] dp10 = DrawArea.ActiveView.BuildViewMatrixForRect(DrawArea.ActiveView.m_rcCurrent);
                perspectiveMatrix = (double[]) dp10.Clone();
                sdMatrix.PastOpenGL16to4x4Matrix(dp10, StartMatrix);
                OriginalRect = DrawArea.ActiveView.m_rcCurrent;
                sdViewport dp9 = DrawArea.GetActiveViewport();
                dp9.ZoomWindow(DrawArea.DocInter.c_down2d, DrawArea.DocInter.c_last2d);
                dp10 = DrawArea.ActiveView.BuildViewMatrixForRect(DrawArea.ActiveView.m_rcCurrent);
                sdMatrix.PastOpenGL16to4x4Matrix(dp10, EndMatrix);
                ZoomedRect = DrawArea.ActiveView.m_rcCurrent;
                // m_rcCurrent is put back after the zoomed rectangle is captured, so the view
                // keeps its start state until AdvanceStep writes the interpolated matrices.
                DrawArea.ActiveView.m_rcCurrent = OriginalRect;
                BaseScale = new Point3D(
                    StartMatrix[0, 0],
                    StartMatrix[1, 1],
                    StartMatrix[2, 2]);
                ScaleDelta.x = EndMatrix[0, 0] - StartMatrix[0, 0];
                ScaleDelta.y = EndMatrix[1, 1] - StartMatrix[1, 1];
                ScaleDelta.z = EndMatrix[2, 2] - StartMatrix[2, 2];
                Point3D ptrans = sdMatrix.GetTranslationVec(EndMatrix);
                BaseTranslation = sdMatrix.GetTranslationVec(StartMatrix);
                TranslationDelta = ptrans - BaseTranslation;
                TranslationStep = new Point3D(TranslationDelta.x / (float) TotalStep, TranslationDelta.y / (float) TotalStep, TranslationDelta.z / (float) TotalStep);
                ScaleStep = new Point3D(ScaleDelta.x / (float) TotalStep, ScaleDelta.y / (float) TotalStep, ScaleDelta.z / (float) TotalStep);
            }
        }
    }
}
