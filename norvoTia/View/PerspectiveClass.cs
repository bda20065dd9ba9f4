/*
 * Drives an OpenGL perspective view and mouse navigation for an sdDrawArea. PerspectiveClass turns
 * its view distance and the active viewport's field of view into seven frustum values in camera.
 * It loads a projection and a modelview built from the 4x3 matrixRotate, and turns depth-buffer
 * reads into objectPoint. A pick records the anchor screenPoint1 and a depth; each later
 * BeginNavigation measures the drag from that anchor, pans or rotates matrixRotate in place, then
 * moves the anchor to the new point. VirtualTrackBall separately maps viewport pixels onto a unit
 * hemisphere.
 */
using System;
using System.ComponentModel;

using OpenGl;

using norvoTia.sdGeometry;
using norvoTia.Main;
using Licensing3;
using Geometry3;
using norvoTia.External.Rendering;

namespace norvoTia.View
{

    [LicenseProvider(typeof(LicenseKeyProvider))]
    #region Public Class PerspectiveClass
    public class PerspectiveClass
    {
        #region PerspectiveClass(sdDrawArea draw)
        public PerspectiveClass(sdDrawArea draw)
        {
            dragPoint1 = new Point3D();
            UseDepthReadback = true;
            objectPoint = new float[3];
            // Rows 0-2 are identity axes and row 3 is a zero translation, the layout
            // Configure_Perspective_Matrix reads.
            matrixRotate = new float[4, 3] { { 1.0f, 0.0f, 0.0f }, { 0.0f, 1.0f, 0.0f }, { 0.0f, 0.0f, 1.0f }, { 0.0f, 0.0f, 0.0f } };
            // Initial half-extent of the view plane; ResetRotation uses 1000 instead.
            distanceToPerspectiveVolume = 100.0f;
            camera = new float[7];
            screenPoint1 = new Point2D();
            pos1C = new Point3D();
            pos2C = new Point3D();
            // Drags and axis lengths below this are treated as no motion.
            dragTreshold = 0.000001f;
            max = 1000.0f;
            tmpPosZ = 100.0f;
            tmpMaxZ = 100.0f;
            this.draw = draw;

        }
        #endregion

        /// <summary>
        /// compute z coordinate at screen point/(x,y)
        /// </summary>
        #region SampleDepthAt(Point2D point)
        internal virtual void SampleDepthAt(Point2D point)
        {

            draw.GetActiveViewport();
            // Depth is sampled only while dimensioning; otherwise zCoord and zCoordValid keep
            // their previous values.
            if (draw.IsDimensioning)
            {
                int buffSize = 10;

                Single[] depth = new Single[buffSize * buffSize];
                // The block starts at the cursor with y flipped, because OpenGL window coordinates
                // start at the bottom-left. It therefore covers pixels to the right of and above
                // the cursor, and its minimum is the nearest surface.
                OpenGl.Gl.glReadPixels((Int32)point.X, draw.ClientHeight - (Int32)point.Y, buffSize, buffSize, OpenGl.Gl.GL_DEPTH_COMPONENT, OpenGl.Gl.GL_FLOAT, depth);
                float minz = depth[0];
                for (int i = 1; i < (buffSize * buffSize); i++)
                {
                    minz = Math.Min(minz, depth[i]);
                }
                zCoordValid = true;
                zCoord = minz;
            }
        }
        #endregion

        #region ResetRotation()
        internal void ResetRotation()
        {
            // Restores identity axes and zero translation; the next BuildFrustum then uses the
            // 1000 half-extent set below.
            matrixRotate = new float[4, 3] { { 1.0f, 0.0f, 0.0f }, { 0.0f, 1.0f, 0.0f }, { 0.0f, 0.0f, 1.0f }, { 0.0f, 0.0f, 0.0f } };
            distanceToPerspectiveVolume = 1000.0f;
        }
        #endregion

        #region ComputeObjectPoint(float[] win, bool Perspective_ViewerCoord)
        internal void ComputeObjectPoint(float[] win, bool Perspective_ViewerCoord)
        {
            float[] ViewMatrixPerspective = new float[7];
            // Builds a fresh frustum in a local array, so converting a point never alters camera.
            BuildFrustum(ViewMatrixPerspective);
            ViewParameters tmpfrusrum = new ViewParameters(ViewMatrixPerspective);
            float Sx = win[0];
            float Sy = win[1];
            float Sz = win[2];
            float Wz;
            // A sample of 1.0, the far end of the depth range, keeps the previous depth instead of
            // being converted.
            if (Sz == 1.0f)
            {
                Wz = objectPoint[2];
            }
            else
            {
                // Converts window depth back to a view depth for this frustum; for example Sz = 0
                // reduces to Wz = Component2.
                float dzdx = -((1.0f - tmpfrusrum.Component3 * tmpfrusrum.Component4) / (tmpfrusrum.Component2 - tmpfrusrum.Component3));//Z'
                Wz = (Sz + dzdx * tmpfrusrum.Component2) / (Sz * tmpfrusrum.Component4 + dzdx);
            }
            // Pixels map linearly onto the view plane, with x running from -Component0 to
            // +Component0 and y flipped. For example, Width 800 and Component0 100 give 0.25 units
            // per pixel, and pixel 400 maps to 0. The same scale serves y because BuildFrustum
            // keeps Component0/Width equal to Component1/Height.
            float tmp = 2 * tmpfrusrum.Component0 / draw.Width;
            float Wx = Sx * tmp - tmpfrusrum.Component0;
            float Wy = -(Sy * tmp - tmpfrusrum.Component1);

            // Scales the view-plane point to depth Wz by the factor (1 - Wz*Component4), which is
            // 1 at Wz = 0; Component5 and Component6 add an off-axis shift that BuildFrustum sets
            // to 0.
            Wx = Wx + (-Wx * Wz * tmpfrusrum.Component4 + tmpfrusrum.Component5 * Wz);
            Wy = Wy + (-Wy * Wz * tmpfrusrum.Component4 + tmpfrusrum.Component6 * Wz);
            objectPoint[0] = Wx;
            objectPoint[1] = Wy;
            objectPoint[2] = Wz;
            return;
        }
        #endregion

        #region BuildFrustum(float[] camera)
        internal void BuildFrustum(float[] camera)
        {

            sdViewport vp = draw.ActiveView;
            ViewParameters frustum = new ViewParameters(camera);


            // Both half-extents start at distanceToPerspectiveVolume; the aspect step below widens
            // the longer side.
            frustum.Component0 = frustum.Component1 = distanceToPerspectiveVolume;

            // Component4 is tan of half the field of view divided by the half-extent. Its
            // reciprocal is the eye distance at which that half-extent fills half the field of
            // view, and Configure_Perspective_Matrix uses it as z.
            frustum.Component4 = (float)Math.Tan(0.5 * sdMath.Toradian(vp.Fov)) / distanceToPerspectiveVolume;

            // Component2 sits just inside the eye distance; Component3 is the negative of the eye
            // distance plus vp.SceneExtent. The projection uses both as its depth planes.
            frustum.Component2 = (1.0f / frustum.Component4) * 0.999f;

            frustum.Component3 = -(1.0f * (1.0f / frustum.Component4) + (float)vp.SceneExtent);

            frustum.Component5 = frustum.Component6 = 0.0f;

            float width = draw.Width;
            float height = draw.Height;

            // Example: 800x600 with distance 100 gives Component0 133.3 and Component1 100,
            // keeping pixels square.
            if (width >= height)
                frustum.Component0 = frustum.Component0 * (width / height);
            else
                frustum.Component1 = frustum.Component1 * (height / width);

            // Results reach callers through the camera array.
            frustum.CopyTo(camera);
        }
        #endregion

        #region ConfigurePerspectiveMatrix(bool pushMatrix)
        public void ConfigurePerspectiveMatrix(bool pushMatrix)
        {

            // Rebuilds camera from distanceToPerspectiveVolume and the viewport on every call, so
            // zoom values held only in camera[0] and camera[1] are replaced here.
            BuildFrustum(camera);

            Configure_Perspective_Matrix(camera, matrixRotate, pushMatrix);
        }
        #endregion

        #region Configure_Perspective_Matrix(float[] camera, float[,] axes, bool pushMatrix)
        internal void Configure_Perspective_Matrix(float[] camera, float[,] axes, bool pushMatrix)
        {



            ViewParameters frustum = new ViewParameters(camera);

            // z is the eye distance 1/Component4.
            float z = 1.0f / frustum.Component4;//1/z
            float xZ = frustum.Component0;
            float yZ = frustum.Component1;
            float f = frustum.Component2;
            float n = frustum.Component3;
            float ex = frustum.Component5;
            float ey = frustum.Component6;

            double[,] Projection = new double[4, 4]{ 
				{z/xZ,0,0,0},
				{0,z/yZ,0,0},
				{-z*ex/xZ,-z*ey/yZ,-(2.0f*z-(f+n))/(f-n),-1.0f},
				{0,0,-2.0f*(z*(z-(f+n))+f*n)/(f-n),0}
			};

            double[] matrix = new double[16];

            // sdMatrix.ConvertMatrix flattens the 4x4 array into the 16 values that glLoadMatrixd
            // takes.
            sdMatrix.ConvertMatrix(Projection, matrix);

            // glLoadMatrixd loads into whichever matrix mode is current, so the caller selects the
            // projection mode beforehand; the method leaves GL_MODELVIEW current.
            OpenGl.Gl.glLoadMatrixd(matrix);
            OpenGl.Gl.glMatrixMode(OpenGl.Gl.GL_MODELVIEW);
            OpenGl.Gl.glLoadIdentity();
            if (pushMatrix == true)
            {
                // Pushing the identity lets the caller pop back to an untransformed modelview
                // later; each push needs a matching glPopMatrix.
                OpenGl.Gl.glPushMatrix();
            }
            OpenGl.Gl.glTranslatef(-z * ex, -z * ey, -z);

            // Rows of this array are the columns of axes, i.e. the transposed rotation.
            double[,] Modelview = new double[4, 4]{
				{axes[0,0],axes[1,0],axes[2,0],0},
				{axes[0,1],axes[1,1],axes[2,1],0},
				{axes[0,2],axes[1,2],axes[2,2],0},
				{0,0,0,1}
			};
            double[] matrix1 = new double[16];
            sdMatrix.ConvertMatrix(Modelview, matrix1);

            OpenGl.Gl.glMultMatrixd(matrix1);
            // OpenGL post-multiplies, so vertices get this negated row-3 translation first, then
            // the rotation, then the eye offset.
            OpenGl.Gl.glTranslatef(-axes[3, 0], -axes[3, 1], -axes[3, 2]);

        }
        #endregion

        #region BeginNavigation(Point2D point)
        internal void BeginNavigation(Point2D point)
        {
            BuildFrustum(camera);
            // Passing matrixRotate itself, not a copy, makes the pan or rotation modify the live
            // view matrix. objectPoint[2] from the last pick sets the pan depth.
            StartNavigation(point, objectPoint[2], camera, matrixRotate);
        }
        #endregion

        #region PickAt(Point2D point)
        internal void PickAt(Point2D point)
        {
            int buffSize = 10;

            // Samples a 10x10 depth block at the point.
            ScreenToWorld3DforceGivenZ(point, true, buffSize, buffSize);
        }
        #endregion

        #region StartNavigation(Point2D point, float Z, float[] camera, float[,] axes)
        internal void StartNavigation(Point2D point, float Z, float[] camera, float[,] axes)
        {
            // Arrays are reference types, so matrixRotateL aliases axes and every later edit lands
            // in the caller's matrix.
            matrixRotateL = axes;

            dragZ1Value = Z;

            // frustum1 keeps this frustum for the rotate step and for ZoomFrustum.
            frustum1 = new ViewParameters(camera);

            ViewParameters frustum = new ViewParameters(camera);

            // View-plane units per pixel, as in ComputeObjectPoint.
            kCoord = frustum.Component0 * 2.0f / draw.Width;
            // pos1C is the previous anchor screenPoint1 and pos2C the current point, both placed
            // on the view plane.
            pos1C.x = screenPoint1.X * kCoord - frustum.Component0;

            pos1C.y = -(screenPoint1.Y * kCoord - frustum.Component1);
            pos1C.z = 0;


            pos2C.x = point.X * kCoord - frustum.Component0;

            pos2C.y = -(point.Y * kCoord - frustum.Component1);
            pos2C.z = 0;
            // Advancing the anchor makes each call apply only the motion since the previous call.
            screenPoint1 = point;

            // Other ViewTransform values only advance the anchor.
            if (draw.ViewTransform == ViewNavigation.PAN)
            {
                MoveWorld3DZnCircular();
            }
            else if (draw.ViewTransform == ViewNavigation.ROTATE)
            {
                ConvertMatrixWorld3DOnScreen();
            }
        }
        #endregion

        #region ConvertMatrixWorld3DOnScreen()
        void ConvertMatrixWorld3DOnScreen()
        {
            Point3D vect01 = pos2C - pos1C; //   v1 - v0


            float length = (float)vect01.Length();


            // Tiny drags return without rotating, which also keeps the division below away from
            // zero.
            if (length < dragTreshold)
                return;

            vect01 /= length;

            // The angle is drag length times pi over the larger half-extent; with half-extent 100,
            // a 50-unit drag rotates by pi/2.
            float len = Math.Max(frustum1.Component0, frustum1.Component1);

            float norm2D = length * (float)Math.PI / len;

            // The rotation axis combines the view axis (0,0,1) with the drag direction through
            // Point3D's * operator.
            Point3D normaleUpVec = new Point3D(0.0f, 0.0f, 1.0f) * vect01;

            float[,] rotmat = Compute_Rotation_Matrix(norm2D, normaleUpVec);

            // Premultiplies the current axes by the new rotation and writes the 3x3 result back in
            // place; row 3, the translation, is kept.
            CopyTo33x33(matrixRotateL, MatrixTimes(rotmat, matrixRotateL));
        }
        #endregion

        /// <summary>
        /// Copy s to d
        /// </summary>
        /// <param name="s">float[,]</param>
        /// <param name="d">float[,]</param>
        #region CopyTo33x33(float[,] s, float[,] d)
        public void CopyTo33x33(float[,] s, float[,] d)
        {
            // Copies the top-left 3x3 of d into s, so s is the target; any row 3 of s stays as it
            // was.
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    s[i, j] = d[i, j];
                }
            }
        }
        #endregion

        #region UpdateFrustumZoom()
        void UpdateFrustumZoom()
        {

            float lenv0 = (float)pos1C.Length();
            float lenv1 = (float)pos2C.Length();

            if (Math.Abs(lenv0) < dragTreshold || Math.Abs(lenv1) < dragTreshold)
                return;
            float len = lenv0 / lenv1;
            frustum1.Component0 = frustum1.Component0 * len;
            frustum1.Component1 = frustum1.Component1 * len;
            camera[0] = frustum1.Component0;
            camera[1] = frustum1.Component1;
        }
        #endregion

        #region Zoom3DRect(Point2D pointD, Point2D pointU)
        internal void Zoom3DRect(Point2D pointD, Point2D pointU)
        {
            // Only the rectangle's size is used; its position on screen does not change the
            // result.
            double xmin = Math.Min(pointD.X, pointU.X);
            double xmax = Math.Max(pointD.x, pointU.X);
            double ymin = Math.Min(pointD.y, pointU.Y);
            double ymax = Math.Max(pointD.y, pointU.Y);
            BuildFrustum(camera);

            frustum1 = new ViewParameters(camera);



            float tmpWidth = (float)(xmax - xmin) / draw.ScaleX;
            float tmpHeight = (float)(ymax - ymin) / draw.ClientHeight;



            float Xm = tmpHeight;

            // The larger fraction wins, so the whole rectangle fits. For example, fractions 0.25
            // and 0.17 give Xm 0.25 and shrink both half-extents to a quarter. A zero-size
            // rectangle gives Xm 0.
            if (tmpWidth > tmpHeight)
            {
                Xm = tmpWidth;
            }


            frustum1.Component0 = frustum1.Component0 * Xm;
            frustum1.Component1 = frustum1.Component1 * Xm;

            camera[0] = frustum1.Component0;
            camera[1] = frustum1.Component1;

            // Storing the smaller half-extent lets the next BuildFrustum rebuild the same view,
            // since it sets the shorter side to this distance and widens the other.
            distanceToPerspectiveVolume = Math.Min(camera[0], camera[1]);
        }
        #endregion

        #region ZoomFrustum(float Z, Point2D pt2)
        internal void ZoomFrustum(float Z, Point2D pt2)
        {
            // Z scales the half-extents in frustum1 from the last StartNavigation or Zoom3DRect; Z
            // 0.5 halves the visible width.
            frustum1.Component0 = frustum1.Component0 * Z;
            frustum1.Component1 = frustum1.Component1 * Z;
            camera[0] = frustum1.Component0;
            camera[1] = frustum1.Component1;
            distanceToPerspectiveVolume = Math.Min(camera[0], camera[1]);

        }
        #endregion

        #region MoveWorld3DZnCircular()
        void MoveWorld3DZnCircular()
        {
            // Pan: both view-plane points are carried to depth dragZ1Value with the scaling
            // ComputeObjectPoint uses.
            ViewParameters frustum = frustum1;

            pos1C.x += -pos1C.x * dragZ1Value * frustum.Component4 + frustum.Component5 * dragZ1Value;
            pos1C.y += -pos1C.y * dragZ1Value * frustum.Component4 + frustum.Component5 * dragZ1Value;
            pos1C.z = dragZ1Value;

            pos2C.x += -pos2C.x * dragZ1Value * frustum.Component4 + frustum.Component5 * dragZ1Value;
            pos2C.y += -pos2C.y * dragZ1Value * frustum.Component4 + frustum.Component5 * dragZ1Value;
            pos2C.z = dragZ1Value;

            Point3D move = pos2C - pos1C;

            // Expresses the screen-space move in the rotated axes before adjusting the translation
            // row.
            move = ApplyTransMatrix(move, matrixRotateL);

            // The modelview applies row 3 negated, so subtracting the move shifts the scene by it.
            matrixRotateL[3, 0] -= (float)move.x;

            matrixRotateL[3, 1] -= (float)move.y;
            matrixRotateL[3, 2] -= (float)move.z;

        }
        #endregion

        #region ScreenToWorld3DforceGivenZ(Point2D point, bool Perspective_ViewerCoord, int Width, int Height)
        internal void ScreenToWorld3DforceGivenZ(Point2D point, bool Perspective_ViewerCoord, int Width, int Height)
        {
            // Records the anchor for the next StartNavigation even when no depth is read.
            screenPoint1 = point;

            if (UseDepthReadback)
            {
                // Z is obtained from the depth buffer
                Gl.glPixelTransferf(OpenGl.Gl.GL_DEPTH_SCALE, 1.0f);
                // Scale 1 and bias 0 leave depth values raw in 0..1 for the far-end test in
                // ComputeObjectPoint.
                Gl.glPixelTransferf(OpenGl.Gl.GL_DEPTH_BIAS, 0.0f);
                // Width and Height must be positive: with either at 0 the array is empty and
                // depth[0] throws.
                float[] depth = new float[Width * Height];
                OpenGl.Gl.glReadPixels((Int32)point.X, (int)(draw.ClientHeight - point.Y), Width, Height, Gl.GL_DEPTH_COMPONENT, Gl.GL_FLOAT, depth);
                float minZ = depth[0];
                for (int i = 1; i < (Width * Height); i++)
                {
                    minZ = Math.Min(minZ, depth[i]);
                }

                float[] win = new float[3] { (float)point.X, (float)point.Y, minZ };

                ComputeObjectPoint(win, Perspective_ViewerCoord);
            }
        }
        #endregion

        #region Compute_Rotation_Matrix(float a, Point3D normal)
        float[,] Compute_Rotation_Matrix(float a, Point3D normal)
        {


            float[,] resultat = new float[3, 3];
            float normal_norme = (float)normal.Length();


            // A near-zero axis yields the identity.
            if (normal_norme < dragTreshold)
                return (new float[,]{{1.0f,0.0f,0.0f},
				{0.0f,1.0f,0.0f},
				{0.0f,0.0f,1.0f}
			});
            // Axis-angle rotation about the unit axis n: cos a on the diagonal, plus (1 - cos a) n
            // n^T, plus sin a times the cross-product matrix of n.
            double cos_a = Math.Cos((double)a);
            double sin_a = Math.Sin((double)a);
            Point3D pt3_n = normal / (double)normal_norme;
            Point3D pt3_n_n = pt3_n * (1.0f - cos_a);
            Point3D pt3_n_sina = pt3_n * sin_a;
            resultat[0, 0] = (float)((pt3_n.x) * (pt3_n_n.x) + (cos_a));

            resultat[0, 1] = (float)((pt3_n.x) * (pt3_n_n.y) - (pt3_n_sina.z));

            resultat[0, 2] = (float)((pt3_n.x) * (pt3_n_n.z) + (pt3_n_sina.y));

            resultat[1, 0] = (float)((pt3_n.y) * (pt3_n_n.x) + (pt3_n_sina.z));

            resultat[1, 1] = (float)((pt3_n.y) * (pt3_n_n.y) + (cos_a));

            resultat[1, 2] = (float)((pt3_n.y) * (pt3_n_n.z) - (pt3_n_sina.x));


            resultat[2, 0] = (float)((pt3_n.z) * (pt3_n_n.x) - (pt3_n_sina.y));

            resultat[2, 1] = (float)((pt3_n.z) * (pt3_n_n.y) + (pt3_n_sina.x));

            resultat[2, 2] = (float)((pt3_n.z) * (pt3_n_n.z) + (cos_a));


            return resultat;
        }
        #endregion

        #region ApplyTransMatrix(Point3D pt, float[,] matrix)
        Point3D ApplyTransMatrix(Point3D pt, float[,] matrix)
        {
            Point3D tmp = new Point3D(0, 0, 0);
            // Row vector times matrix over the upper 3x3, so row 3 of a 4x3 matrix is ignored.
            tmp.x = pt.x * matrix[0, 0] + pt.y * matrix[1, 0] + pt.z * matrix[2, 0];

            tmp.y = pt.x * matrix[0, 1] + pt.y * matrix[1, 1] + pt.z * matrix[2, 1];
            tmp.z = pt.x * matrix[0, 2] + pt.y * matrix[1, 2] + pt.z * matrix[2, 2];
            return tmp;
        }
        #endregion

        #region MatrixTimes(float[,] lhs, float[,] rhs)
        float[,] MatrixTimes(float[,] lhs, float[,] rhs)
        {
            int i, j;
            float[,] product = new float[3, 3];
            for (i = 0; i < 3; i++)
            {
                for (j = 0; j < 3; j++)
                {
                    // Product lhs*rhs over the first three rows and columns; a 4x3 rhs works and
                    // its translation row is dropped.
                    product[i, j] = lhs[i, 0] * rhs[0, j] + lhs[i, 1] * rhs[1, j] + lhs[i, 2] * rhs[2, j];
                }
            }
            return product;
        }
        #endregion

        #region static PerspectiveClass()
        static PerspectiveClass()
        {
            // Runs once before first use; without a valid license Validate throws, which surfaces
            // as TypeInitializationException.
            LicenseManager.Validate(typeof(PerspectiveClass));
        }
        #endregion
        bool zCoordValid;
        double zCoord;
        private sdDrawArea draw;
        /// <summary>
        /// When false, ScreenToWorld3DforceGivenZ only records the anchor point.
        /// </summary>
        internal bool UseDepthReadback;
        float[] objectPoint;//array with point coordinates in 3d space - simple geometry
        float[,] matrixRotate;//3x3 rotation of the coordinate system followed by a translation row
        /// <summary>
        /// Half-extent of the view plane; BuildFrustum derives the half-extents and the eye
        /// distance from it.
        /// </summary>
        float distanceToPerspectiveVolume;
        /// <summary>
        /// Seven frustum values from BuildFrustum, read through ViewParameters; the zoom methods
        /// write Component0 and Component1 back to indices 0 and 1.
        /// </summary>
        float[] camera;
        /// <summary>
        /// Previous and current drag points on the view plane, rewritten by each StartNavigation.
        /// </summary>
        Point3D pos1C, pos2C, dragPoint1;
        /// <summary>
        /// Anchor from which drags are measured.
        /// </summary>
        Point2D screenPoint1;
        /// <summary>
        /// Alias of the axes passed to StartNavigation.
        /// </summary>
        float[,] matrixRotateL;
        ViewParameters frustum1;
        /// <summary>
        /// Depth at which pan motion is measured.
        /// </summary>
        float dragZ1Value;
        float kCoord;
        float dragTreshold;
        float max;
        float tmpPosZ, tmpMaxZ;
    }
    #endregion

    [LicenseProvider(typeof(LicenseKeyProvider))]
    public class VirtualTrackBall
    {
        #region VirtualTrackBall()
        public VirtualTrackBall()
        {
            // Holds zeros until Setviewport; trackBallMapping divides by viewport[2] and
            // viewport[3], so those must be set first.
            viewport = new int[4];
        }
        #endregion

        #region Setviewport(int[] v, int sh)
        public void Setviewport(int[] v, int sh)
        {
            // Keeps the caller's array itself, so later changes to it are seen here; indices 0 and
            // 1 are the origin, 2 and 3 the width and height.
            viewport = v;
            screenHeight = sh;
        }
        #endregion

        #region trackBallMapping(Point2D point)
        public Point3D trackBallMapping(Point2D point)
        {
            Point3D result = new Point3D(0, 0, 0);
            // Maps 0..width and 0..height to -1..1 without flipping y; the center pixel maps to
            // (0,0).
            result.x = (2.0f * point.X - viewport[2]) / viewport[2];
            result.y = (2.0f * point.Y - viewport[3]) / viewport[3];
            result.z = 0.0f;
            double d2 = result.Length();
            // Points outside the unit circle clamp to radius 1. The 1.001 leaves z near 0.032 on
            // the rim instead of 0; at the center z is about 1.0005 before normalizing to (0,0,1).
            d2 = (d2 < 1.0f) ? d2 : 1.0f;
            result.z = Math.Sqrt(1.001 - d2 * d2);
            result.Normalize();
            return result;

        }
        #endregion

        #region MapToViewPoint(int x1, int y1)
        public Point2D MapToViewPoint(int x1, int y1)
        {
            Point2D result = new Point2D();
            // Converts window coordinates to viewport-relative ones by subtracting the viewport
            // origin.
            result.X = x1 - viewport[0];
            result.Y = y1 - viewport[1];
            return result;
        }
        #endregion

        #region static VirtualTrackBall()
        static VirtualTrackBall()
        {
            // Same license check as PerspectiveClass, run once before first use.
            LicenseManager.Validate(typeof(VirtualTrackBall));
        }
        #endregion
        public int screenHeight;
        public int[] viewport;
    }
}
