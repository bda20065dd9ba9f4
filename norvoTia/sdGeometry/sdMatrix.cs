using System;
using System.IO;
using System.Threading.Tasks;

namespace norvoTia.sdGeometry
{
    /// <summary>
    /// A 4x4 double matrix, the double twin of sdMatrixRat. mat is indexed [row, column]; points are
    /// column vectors, so a point maps as p' = mat·p with the translation in column 3. Every
    /// Translate/Rotate/Scale call left-multiplies, so each new step acts after the steps already
    /// held. OpenGL keeps the same matrix as 16 values in column-major order, so its translation
    /// sits at [12], [13], [14]; the Past*OpenGL converters translate between the two.
    /// </summary>
    [Serializable]
    public class sdMatrix
    {
        #region static functions

        /// <summary>
        /// ad − bc for the matrix [[a, b], [c, d]].
        /// </summary>
        internal static double Determinant2x2(double a, double b, double c, double d)
        { return a * d - b * c; }

        /// <summary>
        /// Cofactor expansion of the 3x3 matrix whose rows are (a,b,c), (d,e,f), (g,h,i), taken
        /// down the first column.
        /// </summary>
        internal static double Determinant3x3(
            double a, double b, double c,
            double d, double e, double f,
            double g, double h, double i)
        {
            return a * Determinant2x2(e, f, h, i) - d * Determinant2x2(b, c, h, i) + g * Determinant2x2(b, c, e, f);
        }

        /// <summary>
        /// Fills inverse with the adjugate (transposed cofactor matrix). Divide every entry by the
        /// 4x4 determinant to get the inverse. inverse must be a different array from matrix.
        /// </summary>
        internal static void ComputeAdjugate(double[,] matrix, double[,] inverse)
        {
            var a = matrix[0, 0]; var b = matrix[0, 1]; var c = matrix[0, 2]; var d = matrix[0, 3];
            var e = matrix[1, 0]; var f = matrix[1, 1]; var g = matrix[1, 2]; var h = matrix[1, 3];
            var i = matrix[2, 0]; var j = matrix[2, 1]; var k = matrix[2, 2]; var l = matrix[2, 3];
            var m = matrix[3, 0]; var n = matrix[3, 1]; var o = matrix[3, 2]; var p = matrix[3, 3];

            inverse[0, 0] = Determinant3x3(f, g, h, j, k, l, n, o, p); inverse[0, 1] = -Determinant3x3(b, c, d, j, k, l, n, o, p); inverse[0, 2] = Determinant3x3(b, c, d, f, g, h, n, o, p); inverse[0, 3] = -Determinant3x3(b, c, d, f, g, h, j, k, l);
            inverse[1, 0] = -Determinant3x3(e, g, h, i, k, l, m, o, p); inverse[1, 1] = Determinant3x3(a, c, d, i, k, l, m, o, p); inverse[1, 2] = -Determinant3x3(a, c, d, e, g, h, m, o, p); inverse[1, 3] = Determinant3x3(a, c, d, e, g, h, i, k, l);
            inverse[2, 0] = Determinant3x3(e, f, h, i, j, l, m, n, p); inverse[2, 1] = -Determinant3x3(a, b, d, i, j, l, m, n, p); inverse[2, 2] = Determinant3x3(a, b, d, e, f, h, m, n, p); inverse[2, 3] = -Determinant3x3(a, b, d, e, f, h, i, j, l);
            inverse[3, 0] = -Determinant3x3(e, f, g, i, j, k, m, n, o); inverse[3, 1] = Determinant3x3(a, b, c, i, j, k, m, n, o); inverse[3, 2] = -Determinant3x3(a, b, c, e, f, g, m, n, o); inverse[3, 3] = Determinant3x3(a, b, c, e, f, g, i, j, k);
        }

        /// <summary>
        /// Cofactor expansion along the first row.
        /// </summary>
        internal static double Determinant4x4(double[,] m)
        {
            return m[0, 0] * Determinant3x3(m[1, 1], m[1, 2], m[1, 3], m[2, 1], m[2, 2], m[2, 3], m[3, 1], m[3, 2], m[3, 3])
                 - m[0, 1] * Determinant3x3(m[1, 0], m[1, 2], m[1, 3], m[2, 0], m[2, 2], m[2, 3], m[3, 0], m[3, 2], m[3, 3])
                 + m[0, 2] * Determinant3x3(m[1, 0], m[1, 1], m[1, 3], m[2, 0], m[2, 1], m[2, 3], m[3, 0], m[3, 1], m[3, 3])
                 - m[0, 3] * Determinant3x3(m[1, 0], m[1, 1], m[1, 2], m[2, 0], m[2, 1], m[2, 2], m[3, 0], m[3, 1], m[3, 2]);
        }

        /// <summary>
        /// Array.Copy treats both 4x4 arrays as 16 elements, so m2 becomes an exact copy of m1.
        /// </summary>
        public static void CopyMatrix(double[,] m1, double[,] m2)
        {
            Array.Copy(m1, 0, m2, 0, 16);
        }

        /// <summary>
        /// Computes b = a × b and writes the result over b. The product goes into a temporary
        /// first, because every b[k, j] is still needed after row i is written.
        /// </summary>
        public static void matrixPreMultiply(double[,] a, double[,] b)
        {
            var m = new double[4, 4];
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                {
                    m[i, j] = a[i, 0] * b[0, j] + a[i, 1] * b[1, j] + a[i, 2] * b[2, j] + a[i, 3] * b[3, j];
                }
            Array.Copy(m, 0, b, 0, 16);
        }

        /// <summary>
        /// Flattens row by row: element [r, c] goes to index 4r + c. A matrix written out in
        /// OpenGL's transposed layout (as the perspective code does) comes out ready for
        /// glLoadMatrixd.
        /// </summary>
        public static void ConvertMatrix(double[,] a, double[] b)
        {
            for (int r = 0; r < 4; r++)
                for (int c = 0; c < 4; c++)
                    b[4 * r + c] = a[r, c];
        }

        //row major
        public static void Past4x4to16Matrix(double[,] s, double[] d)
        {
            for (int r = 0; r < 4; r++)
                for (int c = 0; c < 4; c++)
                    d[4 * r + c] = s[r, c];
        }

        //row major
        public static void Past16to4x4Matrix(double[] d, double[,] s)
        {
            for (int r = 0; r < 4; r++)
                for (int c = 0; c < 4; c++)
                    s[r, c] = d[4 * r + c];
        }

        /// <summary>
        /// Column major, the order OpenGL uses: element [r, c] goes to index 4c + r, so the
        /// translation column [0..2, 3] lands at d[12], d[13], d[14].
        /// </summary>
        public static void Past4x4to16MatrixOpenGL(double[,] s, double[] d)
        {
            for (int r = 0; r < 4; r++)
                for (int c = 0; c < 4; c++)
                    d[4 * c + r] = s[r, c];
        }

        /// <summary>
        /// The reverse of Past4x4to16MatrixOpenGL: index 4c + r goes to element [r, c].
        /// </summary>
        public static void PastOpenGL16to4x4Matrix(double[] d, double[,] s)
        {
            for (int r = 0; r < 4; r++)
                for (int c = 0; c < 4; c++)
                    s[r, c] = d[4 * c + r];
        }

        public static float[] ConvertToFloat(double[] d)
        {
            float[] f = new float[d.Length];
            for (int i = 0; i < d.Length; i++)
                f[i] = (float)d[i];
            return f;
        }

        public static double[] ConvertToDouble(float[] f)
        {
            double[] d = new double[f.Length];
            for (int i = 0; i < f.Length; i++)
                d[i] = f[i];
            return d;
        }

        /// <summary>
        /// Reads the last column, which holds the translation when the bottom row is 0 0 0 1.
        /// </summary>
        public static Point3D GetTranslationVec(double[,] a)
        {
            return new Point3D(a[0, 3], a[1, 3], a[2, 3]);
        }

        /// <summary>
        /// Reads the UCS axes out of a 16-value OpenGL (column-major) view matrix: each axis is
        /// one row of the upper 3x3 block, that is X = (m[0], m[4], m[8]), Y = (m[1], m[5], m[9])
        /// and Z = (m[2], m[6], m[10]). With normalize false the axes keep the view's scale.
        /// </summary>
        public static void GetUCSAxis(double[] m, out Point3D X, out Point3D Y, out Point3D Z, bool normalize)
        {
            X = new Point3D(m[0], m[4], m[8]);
            Y = new Point3D(m[1], m[5], m[9]);
            Z = new Point3D(m[2], m[6], m[10]);
            if (normalize)
            {
                X.Normalize();
                Y.Normalize();
                Z.Normalize();
            }
        }

        /// <summary>
        /// GetUCSAxis with the axes made unit length.
        /// </summary>
        public static void GetUniUCSAxis(double[] m, out Point3D X, out Point3D Y, out Point3D Z)
        {
            GetUCSAxis(m, out X, out Y, out Z, true);
        }

        /// <summary>
        /// Returns a new 16-value matrix holding only the rotation of m: the UCS axes are made unit
        /// length, which removes any zoom scale, and the translation and projective parts are reset
        /// to those of the identity. m itself is not changed.
        /// </summary>
        public static double[] GetUniUCSMatrix(double[] m)
        {
            Point3D X, Y, Z;
            GetUniUCSAxis(m, out X, out Y, out Z);
            double[] d = new double[16];
            d[0] = X.x; d[4] = X.y; d[8] = X.z;
            d[1] = Y.x; d[5] = Y.y; d[9] = Y.z;
            d[2] = Z.x; d[6] = Z.y; d[10] = Z.z;
            d[15] = 1;
            return d;
        }

        /// <summary>
        /// The results are buffered, so all three rows read the original coordinates. The last row
        /// of m is assumed to be 0 0 0 1.
        /// </summary>
        public static void TransformPointRef(ref Point3D pt, double[,] m)
        {
            double x = m[0, 0] * pt.x + m[0, 1] * pt.y + m[0, 2] * pt.z + m[0, 3];
            double y = m[1, 0] * pt.x + m[1, 1] * pt.y + m[1, 2] * pt.z + m[1, 3];
            double z = m[2, 0] * pt.x + m[2, 1] * pt.y + m[2, 2] * pt.z + m[2, 3];
            pt.x = x;
            pt.y = y;
            pt.z = z;
        }

        /// <summary>
        /// Transforms every element of pts by m in place.
        /// </summary>
        public static void TransFormPts(Point3D[] pts, double[,] m)
        {
            TransFormPts(pts, m, pts.Length);
        }

        /// <summary>
        /// Transforms only the first Num points; Num must not exceed pts.Length.
        /// </summary>
        public static void TransFormPts(Point3D[] pts, double[,] m, int Num)
        {
            for (int i = 0; i < Num; i++)
            {
                TransformPointRef(ref pts[i], m);
            }
        }

        /// <summary>
        /// Sets a matrix to identity.
        /// </summary>
        public static void SetIdentity(double[,] m)
        {
            Array.Copy(IdentityMat, 0, m, 0, 16);
        }

        #endregion

        #region// variants

        /// <summary>
        /// Shared by every instance. SetIdentity copies it, so changing an element here would
        /// change every later identity.
        /// </summary>
        public static double[,] IdentityMat = new double[,]
                                                        {
                                                                {1,0,0,0},
                                                                {0,1,0,0},
                                                                {0,0,1,0},
                                                                {0,0,0,1}
                                                        };
        public double[,] mat;
        #endregion

        #region// constructor
        /// <summary>
        /// Starts as the identity, so a matrix nobody has set yet leaves points unchanged.
        /// </summary>
        public sdMatrix()
        {
            mat = new double[4, 4];
            SetIdentity(mat);
        }
        /// <summary>
        /// Copies the 16 values, so later edits to m do not reach this matrix.
        /// </summary>
        public sdMatrix(double[,] m)
        {
            mat = new double[4, 4];
            Array.Copy(m, 0, mat, 0, 16);
        }
        #endregion

        #region// methods
        /// <summary>
        /// Sets the matrix to identity.
        /// </summary>
        public void SetIdentity()
        {
            SetIdentity(mat);
        }

        /// <summary>
        /// Exact comparison with the identity; nearly equal values count as different.
        /// </summary>
        public bool IsIdentity()
        {
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                {
                    if (mat[i, j] != IdentityMat[i, j])
                        return false;
                }
            return true;
        }

        /// <summary>
        /// Returns the inverse as a new matrix: the adjugate divided by the determinant. A singular
        /// matrix divides by zero and gives infinite or NaN entries.
        /// </summary>
        public sdMatrix Inverse()
        {
            sdMatrix im = new sdMatrix();
            ComputeAdjugate(mat, im.mat);
            double determ = Determinant4x4(mat);
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                {
                    im.mat[i, j] /= determ;
                }
            return im;
        }

        /// <summary>
        /// Multiplies a by b and stores the product in b.
        /// </summary>
        public void matrix4x4PreMultiply(double[,] a, double[,] b)
        {
            matrixPreMultiply(a, b);
        }

        /// <summary>
        /// The vectors become columns, so each vector is where the matching unit axis is sent.
        /// There is no translation and the bottom row is 0 0 0 1.
        /// </summary>
        public void SetMatrix(Point3D v0, Point3D v1, Point3D v2)
        {
            mat[0, 0] = v0.x; mat[0, 1] = v1.x; mat[0, 2] = v2.x; mat[0, 3] = 0;
            mat[1, 0] = v0.y; mat[1, 1] = v1.y; mat[1, 2] = v2.y; mat[1, 3] = 0;
            mat[2, 0] = v0.z; mat[2, 1] = v1.z; mat[2, 2] = v2.z; mat[2, 3] = 0;
            mat[3, 0] = 0; mat[3, 1] = 0; mat[3, 2] = 0; mat[3, 3] = 1;
        }

        /// <summary>
        /// The same column layout as SetMatrix: x, y and z become columns 0, 1 and 2.
        /// </summary>
        public void SetFromColumns(Point3D x, Point3D y, Point3D z)
        {
            SetMatrix(x, y, z);
        }

        /// <summary>
        /// Applies the world-to-entity transform of the arbitrary axis frame whose Z is normal,
        /// the frame sdMath.GetOcsMatrix builds: X is world Z × N, or world Y × N when N lies
        /// within 1/64 of the Z axis, and Y is N × X. That frame is orthonormal, so its inverse is
        /// its transpose and the axes become rows. Points in the entity's plane then get x, y in
        /// the plane and z equal to the plane's elevation.
        /// </summary>
        public void ApplyWCS2ECS(Point3D normal)
        {
            Point3D ax = new Point3D(1.0, 0.0, 0.0);
            Point3D ay = new Point3D(0.0, 1.0, 0.0);
            normal.Normalize();
            double threshold = 0.015625;
            if ((Math.Abs(normal.x) < threshold) && (Math.Abs(normal.y) < threshold))
            {
                ax.crossProd(new Point3D(0.0, 1.0, 0.0), normal);
            }
            else
            {
                ax.crossProd(new Point3D(0.0, 0.0, 1.0), normal);
            }
            ay.crossProd(normal, ax);
            var temp = new double[,]
                        {
                                {ax.x, ax.y, ax.z, 0},
                                {ay.x, ay.y, ay.z, 0},
                                {normal.x, normal.y, normal.z, 0},
                                {0, 0, 0, 1}
                        };
            matrix4x4PreMultiply(temp, mat);
        }

        /// <summary>
        /// Creates a translation matrix.
        /// </summary>
        /// <param name="tx">Translation value along the x axis.</param>
        /// <param name="ty">Translation value along the y axis.</param>
        /// <param name="tz">Translation value along the z axis.</param>
        public void Translate(double tx, double ty, double tz)
        {
            double[,] m1 = new double[4, 4];
            Array.Copy(IdentityMat, 0, m1, 0, 16);
            m1[0, 3] = tx;
            m1[1, 3] = ty;
            m1[2, 3] = tz;
            matrix4x4PreMultiply(m1, mat);
        }

        public void Translate(Point3D t)
        {
            Translate(t.x, t.y, t.z);
        }

        /// <summary>
        /// Resets to identity first, so any earlier rotation or scale is lost.
        /// </summary>
        public void TranslateDirect(double dx, double dy, double dz)
        {
            Array.Copy(IdentityMat, 0, mat, 0, 16);
            mat[0, 3] = dx;
            mat[1, 3] = dy;
            mat[2, 3] = dz;
        }

        /// <summary>
        /// Scales about the origin. The scale is applied after the current transform.
        /// </summary>
        public void Scale(double sx, double sy, double sz)
        {
            Scale(sx, sy, sz, new Point3D(0, 0, 0));
        }

        /// <summary>
        /// Scaling about a center: x' = sx·x + (1 − sx)·cx, which keeps the center fixed. The
        /// scale is applied after the current transform.
        /// </summary>
        public void Scale(double sx, double sy, double sz, Point3D center)
        {
            double[,] m1 = new double[,]
                                {
                                        {sx, 0, 0, (1-sx)*center.x},
                                        {0, sy, 0, (1-sy)*center.y},
                                        {0, 0, sz, (1-sz)*center.z},
                                        {0, 0, 0, 1}
                                };
            matrix4x4PreMultiply(m1, mat);
        }

        /// <summary>
        /// Writes only the diagonal, the translation column and [3,3]. Off-diagonal cells keep
        /// whatever they held, so call it on an identity or pure scale matrix.
        /// </summary>
        public void ScaleDirect(double sx, double sy, double sz)
        {
            mat[0, 0] = sx;
            mat[0, 3] = 0;
            mat[1, 1] = sy;
            mat[1, 3] = 0;
            mat[2, 2] = sz;
            mat[2, 3] = 0;
            mat[3, 3] = 1;
        }

        /// <summary>
        /// Same fixed-center form as Scale, but it overwrites the cells instead of combining with
        /// the current matrix. Off-diagonal cells are left as they are.
        /// </summary>
        public void ScaleDirect(double sx, double sy, double sz, Point3D center)
        {
            mat[0, 0] = sx;
            mat[0, 3] = (1 - sx) * center.x;
            mat[1, 1] = sy;
            mat[1, 3] = (1 - sy) * center.y;
            mat[2, 2] = sz;
            mat[2, 3] = (1 - sz) * center.z;
            mat[3, 3] = 1;
        }

        /// <summary>
        /// Overwrites the diagonal and translation cells so that points map as x' = sx·x + dx: the
        /// scale first, then the translation, which is not scaled. Off-diagonal cells are assumed
        /// to be zero already.
        /// </summary>
        public void ScaleDirectTranslate(double sx, double sy, double sz, double dx, double dy, double dz)
        {
            mat[0, 0] = sx;
            mat[0, 3] = dx;
            mat[1, 1] = sy;
            mat[1, 3] = dy;
            mat[2, 2] = sz;
            mat[2, 3] = dz;
            mat[3, 3] = 1;
        }

        /// <summary>
        /// Rotates a matrix in 3D space about the line through p1 and p2.
        /// </summary>
        /// <param name="p1">Point a.</param>
        /// <param name="p2">Point b.</param>
        /// <param name="angle">Angle in degrees.</param>
        public void Rotate(Point3D p1, Point3D p2, double angle)
        {
            // Builds the rotation from a unit quaternion (a, c, d, e), as sdMatrixRat.Rotate does.
            // The negated sine makes a positive angle turn clockwise when looking from p2 back
            // towards p1: about p1=(0,0,0), p2=(0,0,1) by 90, (1,0,0) goes to (0,-1,0). Callers
            // pass -angle for a counter-clockwise turn. p1 and p2 must differ, or len is zero.
            var ang = angle / 180.0 * Math.PI;
            var len = Math.Sqrt((p2.x - p1.x) * (p2.x - p1.x) + (p2.y - p1.y) * (p2.y - p1.y) + (p2.z - p1.z) * (p2.z - p1.z));
            var a = Math.Cos(ang / 2);
            var b = -Math.Sin(ang / 2);
            var c = b * (p2.x - p1.x) / len;
            var d = b * (p2.y - p1.y) / len;
            var e = b * (p2.z - p1.z) / len;

            var temp = new double[,]
                        {
                                {1-2*d*d-2*e*e, 2*c*d-2*a*e, 2*c*e+2*a*d, 0},
                                {2*c*d+2*a*e, 1-2*c*c-2*e*e, 2*d*e-2*a*c, 0},
                                {2*c*e-2*a*d, 2*d*e+2*a*c, 1-2*c*c-2*d*d, 0},
                                {0, 0, 0, 1}
                        };
            // With pre-multiplication the steps run in call order: move p1 to the origin, rotate,
            // then move back.
            Translate(-p1.x, -p1.y, -p1.z);
            matrix4x4PreMultiply(temp, mat);
            Translate(p1.x, p1.y, p1.z);
        }

        /// <summary>
        /// Reflects a matrix in 3D space.
        /// </summary>
        /// <param name="p1">Point a.</param>
        /// <param name="p2">Point b.</param>
        /// <param name="option">1 flips x, 2 flips y, 3 flips z in the frame of the line.</param>
        public void reflection3(Point3D p1, Point3D p2, int option)
        {
            // The line p1→p2 is first rotated onto a coordinate axis, the flip is applied there,
            // and then it is rotated back, as in sdMatrixRat.reflection3.
            // The direction is p1 − p2, as sdMath.Vector gives it.
            var vc = p1 - p2;
            vc.Normalize();
            var rr = Math.Pow(Math.Pow(vc.Y, 2) + Math.Pow(vc.Z, 2), 0.5);
            double c;
            if (rr == 0)
            {
                c = 0;
            }
            else
            {
                c = Math.Acos(vc.Z / rr);
                if (vc.Y < 0) c = -c;
            }
            var r = -Math.Asin(vc.X);
            c = c * 180 / Math.PI;
            r = r * 180 / Math.PI;
            var temp1 = new double[,]
                        {
                                {1, 0, 0, 0},
                                {0, 1, 0, 0},
                                {0, 0, 1, 0},
                                {0, 0, 0, 1}
                        };
            int x = 0, y = 0, z = 0;
            Point3D startpt = new Point3D(0, 0, 0);
            Point3D endpt = new Point3D(0, 0, 0);

            if (option == 1)
            {
                x = -1; y = 1; z = 1;
            }
            else if (option == 2)
            {
                x = 1; y = -1; z = 1;
            }
            else if (option == 3)
            {
                x = 1; y = 1; z = -1;
            }
            Translate(-p1.x, -p1.y, -p1.z);

            startpt.X = 0; startpt.Y = 0; startpt.Z = 0;
            endpt.X = 1; endpt.Y = 0; endpt.Z = 0;
            Rotate(startpt, endpt, -c);
            startpt.X = 0; startpt.Y = 0; startpt.Z = 0;
            endpt.X = 0; endpt.Y = 1; endpt.Z = 0;
            Rotate(startpt, endpt, -r);

            temp1[0, 0] = x;
            temp1[1, 1] = y;
            temp1[2, 2] = z;

            matrix4x4PreMultiply(temp1, mat);
            startpt.X = 0; startpt.Y = 0; startpt.Z = 0;
            endpt.X = 0; endpt.Y = 1; endpt.Z = 0;
            Rotate(startpt, endpt, r);
            startpt.X = 0; startpt.Y = 0; startpt.Z = 0;
            endpt.X = 1; endpt.Y = 0; endpt.Z = 0;
            Rotate(startpt, endpt, c);
            Translate(p1.x, p1.y, p1.z);
        }

        /// <summary>
        /// Assumes the last row is 0 0 0 1. Each index touches only its own element and mat is only
        /// read, so the iterations are independent.
        /// </summary>
        public void TransFormPts(Point3D[] pts)
        {
            double[,] m = mat;
            Parallel.For(0, pts.Length, k =>
            {
                TransformPointRef(ref pts[k], m);
            });
        }

        /// <summary>
        /// Transforms only the first Num points; Num must not exceed pts.Length.
        /// </summary>
        public void TransFormPts(Point3D[] pts, int Num)
        {
            TransFormPts(pts, mat, Num);
        }

        /// <summary>
        /// Transforms the Count points of the list in place, through its backing array.
        /// </summary>
        public void TransFormPts(Point3DList pts)
        {
            TransFormPts(pts._array, mat, pts.Count);
        }

        /// <summary>
        /// Transforms the first Num points of the list; Num must not exceed the backing array's
        /// length.
        /// </summary>
        public void TransFormPts(Point3DList pts, int Num)
        {
            TransFormPts(pts._array, mat, Num);
        }

        /// <summary>
        /// Reads from a copy so the list can be cleared and refilled. Afterwards it holds exactly
        /// Num transformed points, even if it held more before.
        /// </summary>
        public void TransFormPts(ref Point3DList tempList, int Num)
        {
            var pts = new Point3DList(tempList);
            tempList.Clear();
            for (int i = 0; i < Num; i++)
            {
                Point3D p = pts[i];
                TransformPointRef(ref p, mat);
                tempList.Add(p);
            }
        }

        /// <summary>
        /// x, y and z are computed before the point is updated, so each row sees the original
        /// coordinates.
        /// </summary>
        public void TransFormPts(ref Point3D pts)
        {
            TransformPointRef(ref pts, mat);
        }

        /// <summary>
        /// Uses only the upper-left 2x2 and the translation; z is neither read nor changed.
        /// </summary>
        public void TransFormPts2D(Point3DList pts, int Num)//for only 2D
        {
            for (int i = 0; i < Num; i++)
            {
                double x = mat[0, 0] * pts._array[i].x + mat[0, 1] * pts._array[i].y + mat[0, 3];
                double y = mat[1, 0] * pts._array[i].x + mat[1, 1] * pts._array[i].y + mat[1, 3];
                pts._array[i].x = x;
                pts._array[i].y = y;
            }
        }

        /// <summary>
        /// Writes the 16 values row by row.
        /// </summary>
        public void Serialize(BinaryWriter writer)
        {
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                    writer.Write(mat[i, j]);
        }

        public void Deserialize(BinaryReader reader)
        {
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                    mat[i, j] = reader.ReadDouble();
        }
        #endregion
    }
}
