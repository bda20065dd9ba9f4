/*
 * Animates a zoom from the current view to the ZoomAll view over TotalStep frames. Initial runs
 * ZoomAll once to capture EndMatrix beside StartMatrix, undoes the view change, and derives base
 * values and per-frame steps. Each later AdvanceStep call builds the matrix for frame ScaleFactor
 * and refreshes the draw area. Once ScaleFactor passes TotalStep, the animation clears Active. The
 * orthographic path writes into ActiveView.Object16form and grows DrawArea.OrthoSize step by step.
 * The perspective path writes into perspectiveMatrix.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using norvoTia.sdGeometry;
using norvoTia.Main;
using norvoTia.Constants;
using norvoTia.External.Rendering;
using norvoTia.Professional.Misc;
namespace norvoTia.Professional.Misc
{
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    public class AnimateZoom : AnimateBase
    {
        private Point3D pStart;
        private Point3D pEnd;
        private Point3D pMove;
        private Point3D diff;
        private Point3D diff2;
        private Point3D diff3;
        private Point3D mat_diag;
        private Point3D step_diag;
        private Point3D half_step_diag;
        private double oldViewZoomScaleX;
        private double oldViewZoomScaleY;
        private double oldViewZoomScaleZ;
        private double oldOrthoSizeX;
        private double oldOrthoSizeY;
        [MethodImpl(MethodImplOptions.NoInlining)]
        static AnimateZoom()
        {
            LicenseManager.Validate(typeof(AnimateZoom));
        }
        public AnimateZoom()
        {
            pStart = new Point3D();
            pEnd = new Point3D();
            pMove = new Point3D();
            diff = new Point3D();
            diff2 = new Point3D();
            diff3 = new Point3D();
        }
        /// <summary>
        /// Checks whether all three vectors (x, y, z) have the same length.
        /// Tolerance is 0.001.
        /// </summary>
        /// <param name="mat">The matrix containing the vectors as columns.</param>
        /// <returns>True if lengths match with small tolerance, false otherwise.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool VectorSameLength(double[,] mat)
        {
            // create the base data: current matrix vectors
            Point3D px = new Point3D(mat[0, 0], mat[1, 0], mat[2, 0]);
            Point3D py = new Point3D(mat[0, 1], mat[1, 1], mat[2, 1]);
            Point3D pz = new Point3D(mat[0, 2], mat[1, 2], mat[2, 2]);
            // if same length (which should be! to proceed)
            double tolerance = 0.001;
            // Only px is compared with py and with pz, so py and pz may differ by up to twice the
            // tolerance. For example, lengths 1.0, 1.0008 and 0.9995 pass, even though py and pz
            // differ by 0.0013.
            if (Math.Abs(px.Length() - py.Length()) > tolerance || Math.Abs(px.Length() - pz.Length()) > tolerance)
            {
                return false;
            }
            return true;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Initial(sdDrawArea d)
        {
            Active = true;
            DrawArea = d;
            ScaleFactor = 1;
            if (DrawArea.ActiveView.Projection == ProjType.Orthographic)
            {
                OrthoMatrix = (double[])d.GetActiveViewport().Object16form.Clone();
                sdMatrix.PastOpenGL16to4x4Matrix(OrthoMatrix, StartMatrix);
                // OrthoSize is saved because ZoomAll can change it, and it is restored once the
                // difference is taken. The animation therefore starts from the old size, and
                // ApplyZoomMatrix adds ScaleStep.x to it on each frame.
                double odlOrthoSize = d.OrthoSize;
                DrawArea.ActiveView.ZoomAll();
                double[] dp9 = (double[])d.GetActiveViewport().Object16form.Clone();
                DrawArea.ActiveView.MultiMatrixView(StartMatrix);
                sdMatrix.PastOpenGL16to4x4Matrix(dp9, EndMatrix);
                BaseScale = GetAxisScale(DrawArea.ActiveView.View, StartMatrix);
                // In this path only the x component of ScaleDelta is written, and it carries the
                // OrthoSize change rather than a matrix scale.
                ScaleDelta.x = d.OrthoSize - odlOrthoSize;
                d.OrthoSize = odlOrthoSize;
                Point3D f8 = sdMatrix.GetTranslationVec(EndMatrix);
                BaseTranslation = sdMatrix.GetTranslationVec(StartMatrix);
                TranslationDelta = f8 - BaseTranslation;
            }
            else
            {
                double[] dp10 = DrawArea.ActiveView.BuildViewMatrixForRect(DrawArea.ActiveView.m_rcCurrent);
                perspectiveMatrix = (double[])dp10.Clone();
                sdMatrix.PastOpenGL16to4x4Matrix(dp10, StartMatrix);
                // The current rectangle is saved before ZoomAll changes m_rcCurrent. It is put
                // back once the end matrix and ZoomedRect are captured.
                OriginalRect = DrawArea.ActiveView.m_rcCurrent;
                DrawArea.ActiveView.ZoomAll();
                dp10 = DrawArea.ActiveView.BuildViewMatrixForRect(DrawArea.ActiveView.m_rcCurrent);
                sdMatrix.PastOpenGL16to4x4Matrix(dp10, EndMatrix);
                ZoomedRect = DrawArea.ActiveView.m_rcCurrent;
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
            }
            // Both paths share this step: delta divided by TotalStep. For example, a delta of 5
            // with TotalStep 10 gives 0.5, so frame 10 lands on the end value.
            TranslationStep = new Point3D(TranslationDelta.x / TotalStep, TranslationDelta.y / TotalStep, TranslationDelta.z / TotalStep);
            ScaleStep = new Point3D(ScaleDelta.x / TotalStep, ScaleDelta.y / TotalStep, ScaleDelta.z / TotalStep);
        }
        /// <summary>
        /// Fills matrix a for frame c. The upper-left 3x3 block is taken from StartMatrix, and the
        /// translation column is interpolated. The fourth row keeps whatever a already held, which
        /// is EndMatrix's row when AdvanceStep is the caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ApplyZoomMatrix(double[,] a, ViewMode b, int c)
        {
            Point3D targetScale = new Point3D(ScaleStep.x * ScaleFactor + BaseScale.x, ScaleStep.y * ScaleFactor + BaseScale.y, ScaleStep.z * ScaleFactor + BaseScale.z);
            double x = 1;
            double y = 1;
            double z = 1;
            Point3D startScale = GetAxisScale(b, StartMatrix);
            if (b == ViewMode.TOP || b == ViewMode.BOTTOM)
            {
                x = targetScale.x / startScale.x;
                y = targetScale.y / startScale.y;
                z = targetScale.z / startScale.z;
            }
            else if (b == ViewMode.LEFT || b == ViewMode.RIGHT)
            {
                x = targetScale.z / startScale.z;
                y = targetScale.x / startScale.x;
                z = targetScale.y / startScale.y;
            }
            else if (b == ViewMode.FRONT || b == ViewMode.BACK)
            {
                x = targetScale.x / startScale.x;
                y = targetScale.z / startScale.z;
                z = targetScale.y / startScale.y;
            }
            else
            {
                x = targetScale.x / startScale.x;
                y = targetScale.y / startScale.y;
                z = targetScale.z / startScale.z;
            }
            if (double.IsNaN(x) || double.IsInfinity(x)) x = 1;
            if (double.IsNaN(y) || double.IsInfinity(y)) y = 1;
            if (double.IsNaN(z) || double.IsInfinity(z)) z = 1;
            // OrthoSize grows by one step on every call, so it must start from the restored size
            // and be called once per frame. For example, going from 100 to 140 with TotalStep 20
            // adds 2 per call, giving 140 after 20 calls.
            DrawArea.OrthoSize = DrawArea.OrthoSize + ScaleStep.x;
            a[0, 0] = StartMatrix[0, 0];
            a[1, 0] = StartMatrix[1, 0];
            a[2, 0] = StartMatrix[2, 0];
            a[0, 1] = StartMatrix[0, 1];
            a[1, 1] = StartMatrix[1, 1];
            a[2, 1] = StartMatrix[2, 1];
            a[0, 2] = StartMatrix[0, 2];
            a[1, 2] = StartMatrix[1, 2];
            a[2, 2] = StartMatrix[2, 2];
            // Translation for frame c is the base plus c steps, so c equal to TotalStep yields
            // EndMatrix's translation.
            a[0, 3] = TranslationStep.x * c + BaseTranslation.x;
            a[1, 3] = TranslationStep.y * c + BaseTranslation.y;
            a[2, 3] = TranslationStep.z * c + BaseTranslation.z;
        }
        /// <summary>
        /// TOP, BOTTOM and any unlisted mode read the diagonal. LEFT and RIGHT read entries [0,1],
        /// [1,2] and [2,0]. FRONT and BACK read [0,0], [1,2] and [2,1].
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal Point3D GetAxisScale(ViewMode mode, double[,] matrix)
        {
            Point3D scale = new Point3D(0.0, 0.0, 0.0);
            if (mode == ViewMode.TOP || mode == ViewMode.BOTTOM)
            {
                scale.x = matrix[0, 0];
                scale.y = matrix[1, 1];
                scale.z = matrix[2, 2];
            }
            else if (mode == ViewMode.LEFT || mode == ViewMode.RIGHT)
            {
                scale.x = matrix[0, 1];
                scale.y = matrix[1, 2];
                scale.z = matrix[2, 0];
            }
            else if (mode == ViewMode.FRONT || mode == ViewMode.BACK)
            {
                scale.x = matrix[0, 0];
                scale.y = matrix[1, 2];
                scale.z = matrix[2, 1];
            }
            else
            {
                scale.x = matrix[0, 0];
                scale.y = matrix[1, 1];
                scale.z = matrix[2, 2];
            }
            return scale;
        }
        /// <summary>
        /// Reads both stored matrices through the same mode mapping, so each component is end minus
        /// start for the same entry.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal Point3D GetAxisScaleDelta(ViewMode mode)
        {
            Point3D endScale = GetAxisScale(mode, EndMatrix);
            Point3D startScale = GetAxisScale(mode, StartMatrix);
            Point3D delta = endScale - startScale;
            return delta;
        }
        /// <summary>
        /// Initial sets ScaleFactor to 1, so frames 1 through TotalStep are drawn. The next call
        /// clears Active and refreshes once more. ScaleFactor is incremented on every call,
        /// including that last one.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void AdvanceStep()
        {
            if (ScaleFactor <= TotalStep)
            {
                if (DrawArea.ActiveView.Projection == ProjType.Orthographic)
                {
                    DrawArea.Renderer.LoadIdentity();
                    double[,] dp14 = new double[4, 4];
                    sdMatrix.PastOpenGL16to4x4Matrix(OrthoMatrix, dp14);
                    sdMatrix sdMatrix6 = new sdMatrix();
                    sdMatrix6.SetIdentity();
                    // Working on a clone of EndMatrix leaves EndMatrix itself unchanged across
                    // frames.
                    dp14 = (double[,])EndMatrix.Clone();
                    ApplyZoomMatrix(dp14, DrawArea.ActiveView.View, ScaleFactor);
                    sdMatrix.Past4x4to16MatrixOpenGL(dp14, DrawArea.ActiveView.Object16form);
                }
                else
                {
                    double[,] dp14 = new double[4, 4];
                    dp14 = (double[,])EndMatrix.Clone();
                    // Example: a start diagonal of 2, an end of 3 and TotalStep 10 give
                    // ScaleStep.x 0.1. At frame 5 this sets dp14[0,0] to 2.5 and Sx to 1.25.
                    dp14[0, 0] = ScaleStep.x * ScaleFactor + BaseScale.x;
                    // Each off-diagonal entry in a column is scaled by the same ratio as its
                    // diagonal, so the column keeps its direction while its length changes. A zero
                    // start diagonal falls back to a ratio of 1.
                    double Sx = dp14[0, 0] / StartMatrix[0, 0];
                    if (double.IsNaN(Sx) || double.IsInfinity(Sx)) Sx = 1;
                    dp14[1, 0] = StartMatrix[1, 0] * Sx;
                    dp14[2, 0] = StartMatrix[2, 0] * Sx;
                    dp14[1, 1] = ScaleStep.y * ScaleFactor + BaseScale.y;
                    double Sy = dp14[1, 1] / StartMatrix[1, 1];
                    if (double.IsNaN(Sy) || double.IsInfinity(Sy)) Sy = 1;
                    dp14[0, 1] = StartMatrix[0, 1] * Sy;
                    dp14[2, 1] = StartMatrix[2, 1] * Sy;
                    dp14[2, 2] = ScaleStep.z * ScaleFactor + BaseScale.z;
                    double Sz = dp14[2, 2] / StartMatrix[2, 2];
                    if (double.IsNaN(Sz) || double.IsInfinity(Sz)) Sz = 1;
                    dp14[0, 2] = StartMatrix[0, 2] * Sz;
                    dp14[1, 2] = StartMatrix[1, 2] * Sz;
                    dp14[0, 3] = TranslationStep.x * ScaleFactor + BaseTranslation.x;
                    dp14[1, 3] = TranslationStep.y * ScaleFactor + BaseTranslation.y;
                    dp14[2, 3] = TranslationStep.z * ScaleFactor + BaseTranslation.z;
                    // perspectiveMatrix was cloned in Initial, so this overwrite leaves the array
                    // that built StartMatrix untouched.
                    sdMatrix.Past4x4to16MatrixOpenGL(dp14, perspectiveMatrix);
                }
                DrawArea.Refresh();
            }
            else
            {
                Active = false;
                DrawArea.Refresh();
            }
            ScaleFactor++;
        }
    }
}
