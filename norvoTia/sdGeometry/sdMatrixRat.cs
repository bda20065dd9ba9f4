/*
 * Holds a 4×4 matrix of exact Rational values in row-major [row, column] form, with translation in
 * column 3, and applies it to points treated as column vectors. Builders such as Translate, Scale,
 * Rotate and reflection3 pre-multiply a new 4×4 onto Matrix through MultiplyInto, so each call
 * acts after the transforms already held. Static helpers convert between the 4×4 form and
 * 16-element row- or column-major arrays, compute determinants and the adjugate that Inverse
 * divides by the determinant, and project or unproject points through model and projection arrays
 * and a viewport. Most point transforms use only rows 0–2 and skip the perspective row, while the
 * Rational[] TransFormPts overload and the projection helpers carry w.
 */
using System;
using System.Drawing;
using System.Threading.Tasks;
using Mathematics.RationalNumbers;
using System.Numerics;

namespace norvoTia.sdGeometry
{
    [Serializable]
    public class sdMatrixRat
    {
        #region static functions

        /// <summary>
        /// Arguments are the 2×2 in row order [a b; c d], so the result is ad − bc; a=3, b=1, c=2,
        /// d=4 gives 12 − 2 = 10.
        /// </summary>
        internal static Rational Determinant2x2(Rational a, Rational b, Rational c, Rational d)
        { return a * d - b * c; }

        /// <summary>
        /// Arguments are a 3×3 in row order; expands along the first column (a, d, g) with
        /// alternating signs, each times the 2×2 minor that drops that element's row and column.
        /// Identity arguments give 1·1 − 0 + 0 = 1.
        /// </summary>
        internal static Rational Determinant3x3(
            Rational a, Rational b, Rational c,
            Rational d, Rational e, Rational f,
            Rational g, Rational h, Rational i)
        {
            return a * Determinant2x2(e, f, h, i) - d * Determinant2x2(b, c, h, i) + g * Determinant2x2(b, c, e, f);
        }

        /// <summary>
        /// Copies all 16 elements of m1 into m2; Array.Copy walks a rectangular array in row-major
        /// order, so both need at least 16 elements and m2's old contents are overwritten.
        /// </summary>
        internal static void CopyMatrix(Rational[,] m1, Rational[,] m2)
        {
            Array.Copy(m1, 0, m2, 0, 16);
        }

        /// <summary>
        /// Fills inverse with the adjugate of matrix, the transpose of its cofactor matrix: entry
        /// [r, c] is the 3×3 minor that drops row c and column r, signed (−1)^(r+c). Inverse
        /// divides this by Determinant4x4 to get the inverse. All 16 inputs are read into locals
        /// before any write, so matrix and inverse may be the same array.
        /// </summary>
        internal static void ComputeAdjugate(Rational[,] matrix, Rational[,] inverse)
        {
            var a = matrix[0, 0]; var b = matrix[0, 1]; var c = matrix[0, 2]; var d = matrix[0, 3];
            var e = matrix[1, 0]; var f = matrix[1, 1]; var g = matrix[1, 2]; var h = matrix[1, 3];
            var i = matrix[2, 0]; var j = matrix[2, 1]; var k = matrix[2, 2]; var l = matrix[2, 3];
            var m = matrix[3, 0]; var n = matrix[3, 1]; var o = matrix[3, 2]; var p = matrix[3, 3];

            // The transpose shows here: [0,1] is minus the minor that drops row 1 and column 0 (b
            // c d / j k l / n o p).
            inverse[0, 0] = Determinant3x3(f, g, h, j, k, l, n, o, p); inverse[0, 1] = -Determinant3x3(b, c, d, j, k, l, n, o, p); inverse[0, 2] = Determinant3x3(b, c, d, f, g, h, n, o, p); inverse[0, 3] = -Determinant3x3(b, c, d, f, g, h, j, k, l);
            inverse[1, 0] = -Determinant3x3(e, g, h, i, k, l, m, o, p); inverse[1, 1] = Determinant3x3(a, c, d, i, k, l, m, o, p); inverse[1, 2] = -Determinant3x3(a, c, d, e, g, h, m, o, p); inverse[1, 3] = Determinant3x3(a, c, d, e, g, h, i, k, l);
            inverse[2, 0] = Determinant3x3(e, f, h, i, j, l, m, n, p); inverse[2, 1] = -Determinant3x3(a, b, d, i, j, l, m, n, p); inverse[2, 2] = Determinant3x3(a, b, d, e, f, h, m, n, p); inverse[2, 3] = -Determinant3x3(a, b, d, e, f, h, i, j, l);
            inverse[3, 0] = -Determinant3x3(e, f, g, i, j, k, m, n, o); inverse[3, 1] = Determinant3x3(a, b, c, i, j, k, m, n, o); inverse[3, 2] = -Determinant3x3(a, b, c, e, f, g, m, n, o); inverse[3, 3] = Determinant3x3(a, b, c, e, f, g, i, j, k);
        }

        /// <summary>
        /// Loads m transposed (a..d is column 0) and expands along the first row of that transpose
        /// with alternating signs; a matrix and its transpose share a determinant, so the result is
        /// det(m). The letter m is skipped because the parameter uses it. diag(2, 2, 2, 2) gives
        /// 2·8 = 16.
        /// </summary>
        internal static Rational Determinant4x4(Rational[,] m)
        {
            var a = m[0, 0];
            var b = m[1, 0];
            var c = m[2, 0];
            var d = m[3, 0];

            var e = m[0, 1];
            var f = m[1, 1];
            var g = m[2, 1];
            var h = m[3, 1];

            var i = m[0, 2];
            var j = m[1, 2];
            var k = m[2, 2];
            var l = m[3, 2];

            var n = m[0, 3];
            var o = m[1, 3];
            var p = m[2, 3];
            var q = m[3, 3];

            return (a * Determinant3x3(f, g, h, j, k, l, o, p, q) - e * Determinant3x3(b, c, d, j, k, l, o, p, q) + i * Determinant3x3(b, c, d, f, g, h, o, p, q) - n * Determinant3x3(b, c, d, f, g, h, j, k, l));
        }

        /// <summary>
        /// Writes into m2 a result built only from diagonals and column 3: diagonal i is
        /// m1[i,i]·m2[i,i], translation i is m1[i,3]·m2[3,3], every other entry is set to 0 and
        /// [3,3] to 1; no other input entries are read. From SetScaleAndTranslate with sx = 2 and
        /// dx = 5: [0,0] = 1·2 = 2 and [0,3] = 5·1 = 5.
        /// </summary>
        private void MultiplyScaleTranslation(Rational[,] m1, Rational[,] m2)
        {
            var m = new Rational[4, 4];
            m[0, 0] = m1[0, 0] * m2[0, 0];
            m[0, 1] = 0;
            m[0, 2] = 0;
            m[0, 3] = m1[0, 3] * m2[3, 3];
            m[1, 0] = 0;
            m[1, 1] = m1[1, 1] * m2[1, 1];
            m[1, 2] = 0;
            m[1, 3] = m1[1, 3] * m2[3, 3];
            m[2, 0] = 0;
            m[2, 1] = 0;
            m[2, 2] = m1[2, 2] * m2[2, 2];
            m[2, 3] = m1[2, 3] * m2[3, 3];
            m[3, 0] = 0;
            m[3, 1] = 0;
            m[3, 2] = 0;
            m[3, 3] = 1;
            Array.Copy(m, 0, m2, 0, 16);
        }

        /// <summary>
        /// Multiplies a by b and stores the product in b.
        /// </summary>
        public void matrix4x4PreMultiply(Rational[,] a, Rational[,] b)
        {
            MultiplyInto(a, b);
        }

        /// <summary>
        /// Computes a·b with a on the left and overwrites b with it. The product goes to a
        /// temporary first because b's entries are still being read for later cells, which also
        /// lets a and b be the same array. Pre-multiplying this way makes the transform in a act
        /// after the one already in b.
        /// </summary>
        internal static void MultiplyInto(Rational[,] a, Rational[,] b)
        {
            var m = new Rational[4, 4];
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                {
                    m[i, j] = a[i, 0] * b[0, j] + a[i, 1] * b[1, j] + a[i, 2] * b[2, j] + a[i, 3] * b[3, j];
                }
            Array.Copy(m, 0, b, 0, 16);
        }

        /// <summary>
        /// Flattens a row by row: entry [r, c] goes to b[4r + c], so [2, 1] lands in b[9]; b needs
        /// at least 16 slots.
        /// </summary>
        internal static void ToRowArray(Rational[,] a, Rational[] b)
        {
            b[0] = a[0, 0];
            b[1] = a[0, 1];
            b[2] = a[0, 2];
            b[3] = a[0, 3];
            b[4] = a[1, 0];
            b[5] = a[1, 1];
            b[6] = a[1, 2];
            b[7] = a[1, 3];
            b[8] = a[2, 0];
            b[9] = a[2, 1];
            b[10] = a[2, 2];
            b[11] = a[2, 3];
            b[12] = a[3, 0];
            b[13] = a[3, 1];
            b[14] = a[3, 2];
            b[15] = a[3, 3];
        }

        //row major
        public static void Past4x4to16Matrix(Rational[,] s, Rational[] d)
        {
            // Same layout as ToRowArray, s[r, c] to d[4r + c]; Past16to4x4Matrix reverses it.
            d[0] = s[0, 0];
            d[1] = s[0, 1];
            d[2] = s[0, 2];
            d[3] = s[0, 3];
            d[4] = s[1, 0];
            d[5] = s[1, 1];
            d[6] = s[1, 2];
            d[7] = s[1, 3];
            d[8] = s[2, 0];
            d[9] = s[2, 1];
            d[10] = s[2, 2];
            d[11] = s[2, 3];
            d[12] = s[3, 0];
            d[13] = s[3, 1];
            d[14] = s[3, 2];
            d[15] = s[3, 3];
        }

        //column major
        internal static void FromColumnArray(Rational[] a, Rational[,] b)
        {
            // Reads a column by column, so a[4c + r] lands in b[r, c]; a[12..14] thus becomes the
            // translation b[0..2, 3]. ToColumnArray is the reverse.
            b[0, 0] = a[0];
            b[0, 1] = a[4];
            b[0, 2] = a[8];
            b[0, 3] = a[12];
            b[1, 0] = a[1];
            b[1, 1] = a[5];
            b[1, 2] = a[9];
            b[1, 3] = a[13];
            b[2, 0] = a[2];
            b[2, 1] = a[6];
            b[2, 2] = a[10];
            b[2, 3] = a[14];
            b[3, 0] = a[3];
            b[3, 1] = a[7];
            b[3, 2] = a[11];
            b[3, 3] = a[15];
        }

        /// <summary>
        /// Reads the translation from column 3, rows 0–2; row 3 is not read, so no w is divided
        /// out.
        /// </summary>
        internal static Point3DRat GetTranslation(Rational[,] a)
        {
            return new Point3DRat()
            {
                x = a[0, 3],
                y = a[1, 3],
                z = a[2, 3]
            };

        }

        /// <summary>
        /// Writes s column by column: s[r, c] goes to d[4c + r], so the translation s[0..2, 3] ends
        /// up in d[12..14].
        /// </summary>
        internal static void ToColumnArray(Rational[,] s, Rational[] d)
        {
            d[0] = s[0, 0];
            d[1] = s[1, 0];
            d[2] = s[2, 0];
            d[3] = s[3, 0];
            d[4] = s[0, 1];
            d[5] = s[1, 1];
            d[6] = s[2, 1];
            d[7] = s[3, 1];
            d[8] = s[0, 2];
            d[9] = s[1, 2];
            d[10] = s[2, 2];
            d[11] = s[3, 2];
            d[12] = s[0, 3];
            d[13] = s[1, 3];
            d[14] = s[2, 3];
            d[15] = s[3, 3];
        }

        //row major
        public static void Past16to4x4Matrix(Rational[] d, Rational[,] s)
        {
            // d[4r + c] fills s[r, c]; the projection helpers read their model and projection
            // arrays through this, so those arrays are row-major.
            s[0, 0] = d[0];
            s[0, 1] = d[1];
            s[0, 2] = d[2];
            s[0, 3] = d[3];
            s[1, 0] = d[4];
            s[1, 1] = d[5];
            s[1, 2] = d[6];
            s[1, 3] = d[7];
            s[2, 0] = d[8];
            s[2, 1] = d[9];
            s[2, 2] = d[10];
            s[2, 3] = d[11];
            s[3, 0] = d[12];
            s[3, 1] = d[13];
            s[3, 2] = d[14];
            s[3, 3] = d[15];
        }

        //column major
        internal static Rational[] CreateFromPoints(Rational[] m)
        {

            // Keeps the upper 3×3 of a row-major 16-element array and rebuilds the array with
            // column 3 zeroed and row 3 set to 0, 0, 0, 1. v1, v2 and v3 are read down columns 0,
            // 1 and 2 (indices 0/4/8, 1/5/9, 2/6/10), and SetMatrix writes them back as columns,
            // so each value stays at its old index while m[3], m[7], m[11] and m[12..15] are
            // dropped.
            Rational[] matrix = new Rational[16];
            Point3DRat v1 = new Point3DRat(0, 0, 0), v2 = new Point3DRat(0, 0, 0), v3 = new Point3DRat(0, 0, 0);
            v1.X = m[0];
            v1.Y = m[4];
            v1.Z = m[8];
            v2.X = m[1];
            v2.Y = m[5];
            v2.Z = m[9];
            v3.X = m[2];
            v3.Y = m[6];
            v3.Z = m[10];
            sdMatrixRat Matrix = new sdMatrixRat();
            Matrix.SetMatrix(v1, v2, v3); Past4x4to16Matrix(Matrix.Matrix, matrix);
            return matrix;
        }
        /// <summary>
        /// Splits columns 0, 1 and 2 of the upper 3×3 of a row-major 16-element array into three
        /// points, reading indices 0/4/8, 1/5/9 and 2/6/10; translation and row 3 are not read.
        /// </summary>
        internal static void SplitColumns(Rational[] d, out Point3DRat ptX, out Point3DRat ptY, out Point3DRat ptZ)
        {
            ptX = new Point3DRat(0, 0, 0);
            ptY = new Point3DRat(0, 0, 0);
            ptZ = new Point3DRat(0, 0, 0);
            ptX.X = d[0];
            ptX.Y = d[4];
            ptX.Z = d[8];
            ptY.X = d[1];
            ptY.Y = d[5];
            ptY.Z = d[9];
            ptZ.X = d[2];
            ptZ.Y = d[6];
            ptZ.Z = d[10];
        }
        //column major
        internal static void TransformPointArray(Point3DRat[] pts, Rational[,] m)
        {
            // Applies rows 0–2 of m to each point as an affine map, x' = m[0,0]x + m[0,1]y +
            // m[0,2]z + m[0,3] and likewise for y and z; row 3 is ignored, so there is no
            // perspective divide. A translation of (1, 2, 3) moves (0, 0, 0) to (1, 2, 3).
            int i;
            Rational x = 0;
            Rational y = 0;

            Rational z = 0;
            for (i = 0; i < pts.Length; i++)
            {
                // The new coordinates go to locals first because the y and z lines still need the
                // old x; writing pts[i].x straight away would skew them.
                x = m[0, 0] * pts[i].x + m[0, 1] * pts[i].y + m[0, 2] * pts[i].z + m[0, 3];
                y = m[1, 0] * pts[i].x + m[1, 1] * pts[i].y + m[1, 2] * pts[i].z + m[1, 3];
                z = m[2, 0] * pts[i].x + m[2, 1] * pts[i].y + m[2, 2] * pts[i].z + m[2, 3];
                pts[i].x = x;
                pts[i].y = y;
                pts[i].z = z;
            }

        }

        /// <summary>
        /// Same map as TransformPointArray but only for indices 0 to Num − 1; Num above pts.Length
        /// throws IndexOutOfRangeException, and Num of zero or less does nothing.
        /// </summary>
        internal static void TransformPointArrayCount(Point3DRat[] pts, Rational[,] m, int Num)
        {
            int i;
            Rational x = 0;
            Rational y = 0;

            Rational z = 0;
            for (i = 0; i < Num; i++)
            {
                x = m[0, 0] * pts[i].x + m[0, 1] * pts[i].y + m[0, 2] * pts[i].z + m[0, 3];
                y = m[1, 0] * pts[i].x + m[1, 1] * pts[i].y + m[1, 2] * pts[i].z + m[1, 3];
                z = m[2, 0] * pts[i].x + m[2, 1] * pts[i].y + m[2, 2] * pts[i].z + m[2, 3];
                pts[i].x = x;
                pts[i].y = y;
                pts[i].z = z;
            }

        }
        /// <summary>
        /// Transforms the first Num entries of the list's backing _array, replacing each with a new
        /// point; Num is used as given, without reference to the list's Count.
        /// </summary>
        internal static void TransformPointListCount(Point3DRatList pts, Rational[,] m, int Num)
        {
            int i;
            Rational x = 0;
            Rational y = 0;

            Rational z = 0;
            for (i = 0; i < Num; i++)
            {
                x = m[0, 0] * pts._array[i].x + m[0, 1] * pts._array[i].y + m[0, 2] * pts._array[i].z + m[0, 3];
                y = m[1, 0] * pts._array[i].x + m[1, 1] * pts._array[i].y + m[1, 2] * pts._array[i].z + m[1, 3];
                z = m[2, 0] * pts._array[i].x + m[2, 1] * pts._array[i].y + m[2, 2] * pts._array[i].z + m[2, 3];
                pts._array[i] = new Point3DRat(x, y, z);
            }
        }
        /// <summary>
        /// Applies rows 0–2 of m and replaces pt through ref with a new point; vp holds all three
        /// results, so no coordinate is overwritten before the others are computed.
        /// </summary>
        internal static void TransformPointInPlace(ref Point3DRat pt, Rational[,] m)
        {
            int i;
            Rational[] vp = new Rational[3];
            for (i = 0; i < 3; i++)
            {
                vp[i] = m[i, 0] * pt.X + m[i, 1] * pt.Y + m[i, 2] * pt.Z + m[i, 3];

            }
            pt = new Point3DRat(vp[0], vp[1], vp[2]);
        }

        /// <summary>
        /// model and projection are row-major 16-element arrays. The combined matrix here is projection
        /// × model, so the point is transformed by that product. A w of zero cannot be divided
        /// out, so it returns false with the raw clip coordinates in result.
        /// </summary>
        internal static bool TryProjectPoint(Point3DRat pt, Rational[] model, Rational[] projection, int[] viewport, out Point3DRat result)
        {
            Rational[] v = new Rational[4];
            v[0] = pt.x;
            v[1] = pt.y;
            v[2] = pt.z;
            v[3] = (Rational)1.0m;
            Rational[,] modelMat = new Rational[4, 4];
            Rational[,] projMat = new Rational[4, 4];
            Past16to4x4Matrix(model, modelMat);
            Past16to4x4Matrix(projection, projMat);
            // MultiplyInto leaves projection × model in modelMat, so modelMat holds the combined
            // transform from here on.
            MultiplyInto(projMat, modelMat);
            TransFormPts(v, modelMat);
            if (v[3] == (Rational)0.0m)
            {
                result = new Point3DRat(v[0], v[1], v[2]);
                return false;
            }
            // Perspective divide from clip to normalised device coordinates: (2, 1, 0, 4) becomes
            // (0.5, 0.25, 0).
            v[0] /= v[3];
            v[1] /= v[3];
            v[2] /= v[3];
            // Maps −1..1 to 0..1: 0.5 becomes 0.75 and −1 becomes 0.
            v[0] = v[0] * (Rational)0.5m + (Rational)0.5m;
            v[1] = v[1] * (Rational)0.5m + (Rational)0.5m;
            v[2] = v[2] * (Rational)0.5m + (Rational)0.5m;
            // viewport is read as x, y, width, height: with {0, 0, 800, 600}, x = 0.75 gives 600
            // and y = 0.75 gives 450. z stays in 0..1.
            v[0] = v[0] * (Rational)viewport[2] + (Rational)viewport[0];
            v[1] = v[1] * (Rational)viewport[3] + (Rational)viewport[1];
            result = new Point3DRat(v[0], v[1], v[2]);
            return true;
        }

        /// <summary>
        /// Same mapping as TryProjectPoint, but applies model and then projection to v in two
        /// passes instead of multiplying the matrices, which gives the same point as projection ×
        /// model. Results come back as three separate values. A zero w returns false with the raw
        /// clip coordinates.
        /// </summary>
        internal static bool TryProjectCoordinates(Rational objX, Rational objY, Rational objZ, Rational[] model, Rational[] projection, int[] viewport, out Rational winX, out Rational winY, out Rational winZ)
        {
            Rational[] v = new Rational[4];
            v[0] = objX;
            v[1] = objY;
            v[2] = objZ;
            v[3] = (Rational)1.0m;
            Rational[,] modelMat = new Rational[4, 4];
            Rational[,] projMat = new Rational[4, 4];
            Past16to4x4Matrix(model, modelMat);
            TransFormPts(v, modelMat);
            Past16to4x4Matrix(projection, projMat);
            TransFormPts(v, projMat);
            if (v[3] == (Rational)0.0m)
            {
                winX = v[0];
                winY = v[1];
                winZ = v[2];
                return false;
            }
            v[0] /= v[3];
            v[1] /= v[3];
            v[2] /= v[3];
            v[0] = v[0] * (Rational)0.5m + (Rational)0.5m;
            v[1] = v[1] * (Rational)0.5m + (Rational)0.5m;
            v[2] = v[2] * (Rational)0.5m + (Rational)0.5m;
            v[0] = v[0] * (Rational)viewport[2] + (Rational)viewport[0];
            v[1] = v[1] * (Rational)viewport[3] + (Rational)viewport[1];
            winX = v[0];
            winY = v[1];
            winZ = v[2];
            return true;
        }

        /// <summary>
        /// Runs the projection backwards: window coordinates are mapped back to −1..1, transformed
        /// by the inverse of projection × model, then divided by the resulting w. With viewport {0,
        /// 0, 800, 600}, winX = 600 gives (600 − 0)·2/800 − 1 = 0.5, and winZ = 0.5 gives 0.
        /// viewport[2] and viewport[3] are divisors and must be non-zero, and the combined matrix
        /// needs a non-zero determinant because Inverse divides by it.
        /// </summary>
        internal static bool TryUnprojectCoordinates(Rational winX, Rational winY, Rational winZ, Rational[] model, Rational[] projection, int[] viewport, out Rational objX, out Rational objY, out Rational objZ)
        {
            Rational[] v = new Rational[4];
            v[0] = (winX - (Rational)viewport[0]) * (Rational)2 / (Rational)viewport[2] - (Rational)1.0m;
            v[1] = (winY - (Rational)viewport[1]) * (Rational)2 / (Rational)viewport[3] - (Rational)1.0m;
            v[2] = (Rational)2 * winZ - (Rational)1.0m;
            v[3] = (Rational)1.0m;
            Rational[,] modelMat = new Rational[4, 4];
            Rational[,] projMat = new Rational[4, 4];
            Past16to4x4Matrix(model, modelMat);
            Past16to4x4Matrix(projection, projMat);
            // The clone keeps modelMat unchanged, since MultiplyInto overwrites its second
            // argument.
            Rational[,] combined = (Rational[,])modelMat.Clone();
            MultiplyInto(projMat, combined);
            sdMatrixRat final = new sdMatrixRat();
            final.Matrix = combined;
            sdMatrixRat inverse = final.Inverse();
            TransFormPts(v, inverse.Matrix);
            // A zero w returns false with all three outputs set to 0, unlike the projection
            // helpers, which hand back the raw values.
            if (v[3] == (Rational)0.0m)
            {
                objX = 0;
                objY = 0;
                objZ = 0;
                return false;
            }
            objX = v[0] / v[3];
            objY = v[1] / v[3];
            objZ = v[2] / v[3];
            return true;
        }


        #endregion

        #region// variants


        /// <summary>
        /// Writable shared source for SetIdentity, Translate and SetTranslation and the reference
        /// IsIdentity compares against; they copy from it, so changing its entries changes what all
        /// of them produce.
        /// </summary>
        public static Rational[,] IdentityMat = new Rational[,]
                                                        {
                                                                {1,0,0,0},
                                                                {0,1,0,0},
                                                                {0,0,1,0},
                                                                {0,0,0,1}
                                                        };
        /// <summary>
        /// Row-major [row, column] 4×4 applied to column-vector points: rows 0–2 with column 3 give
        /// the affine map, and row 3 is used only by the Rational[] TransFormPts and the projection
        /// helpers. It is public, so other code may replace or share the array.
        /// </summary>
        public Rational[,] Matrix;
        #endregion




        #region// constructor
        public sdMatrixRat()
        {
            // Entries start at the default value of Rational; SetIdentity, SetRows or SetMatrix
            // fill all 16.
            Matrix = new Rational[4, 4];
        }
        public sdMatrixRat(Rational[,] m)
        {
            Matrix = new Rational[4, 4];
            // Copies m's 16 entries into a new array, so later writes to m's array don't reach
            // Matrix; m needs at least 16 elements.
            System.Array.Copy(m, 0, Matrix, 0, 16);
        }

        /// <summary>
        /// Converts each double with an explicit Rational cast; m must be at least 4×4.
        /// </summary>
        public sdMatrixRat(double[,] m)
        {
            Matrix = new Rational[4, 4];
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                {
                    Matrix[i, j] = (Rational)m[i, j];
                }
        }
        #endregion
        #region// methods
        /// <summary>
        /// Replaces Matrix with a clone of the inverse of whatever sdMath.BuildRationalAxisMatrix
        /// builds from a copy of pt; the earlier contents of Matrix are discarded, not combined.
        /// </summary>
        internal void SetInverseTranslation(Point3DRat pt)
        {
            sdMatrixRat axis = new sdMatrixRat();
            sdMath.BuildRationalAxisMatrix(new Point3DRat(pt.x, pt.y, pt.z), axis);
            axis = axis.Inverse();
            Matrix = (Rational[,])axis.Matrix.Clone();
        }

        /// <summary>
        /// Exact comparison of all 16 entries, stopping at the first mismatch; Rational values
        /// carry no rounding, so no tolerance is used.
        /// </summary>
        internal bool EqualsMatrix(Rational[,] m)
        {
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                {
                    if (Matrix[i, j] != m[i, j])
                        return false;
                }
            return true;
        }

        /// <summary>
        /// Writes one console line per row, the four entries joined by separator strings fetched
        /// from the resource string table by index.
        /// </summary>
        internal void PrintMatrix()
        {
            for (int row = 0; row < 4; row++)
            {
                Console.WriteLine(string.Concat(new object[]
                {
                    Resources.StringTable.GetString2(84), Matrix[row, 0],
                    Resources.StringTable.GetString2(90), Matrix[row, 1],
                    Resources.StringTable.GetString2(90), Matrix[row, 2],
                    Resources.StringTable.GetString2(90), Matrix[row, 3],
                    Resources.StringTable.GetString2(96)
                }));
            }
        }

        /// <summary>
        /// Sets a matrix to identity.
        /// </summary>
        public static void SetIdentity(Rational[,] m)
        {
            // Overwrites all 16 entries of m with copies from IdentityMat, so m never becomes the
            // shared array itself.
            System.Array.Copy(IdentityMat, 0, m, 0, 16);
        }

        /// <summary>
        /// Determines if the matrix is an identity matrix.
        /// </summary>
        /// <returns></returns>
        public bool IsIdentity()
        {
            return EqualsMatrix(IdentityMat);
        }

        /// <summary>
        /// Sets the matrix to identity.
        /// </summary>
        public void SetIdentity()
        {
            SetIdentity(Matrix);
        }


        /// <summary>
        /// Inverts a matrix.
        /// </summary>
        /// <returns></returns>
        public sdMatrixRat Inverse()
        {
            // Builds the inverse as adjugate / determinant in a new matrix and leaves this one
            // unchanged. For diag(2, 2, 2, 2) the adjugate diagonal is 8 and the determinant 16,
            // giving 0.5. The determinant must be non-zero, since every entry is divided by it.
            sdMatrixRat im = new sdMatrixRat();
            ComputeAdjugate(Matrix, im.Matrix);
            Rational determ = Determinant4x4(Matrix);
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                {
                    im.Matrix[i, j] /= determ;
                }
            return im;
        }

        /// <summary>
        /// Writes v0, v1, v2 as rows 0–2 of the upper 3×3 and resets column 3 and row 3 to
        /// identity, discarding any translation; SetMatrix writes the same vectors as columns,
        /// giving the transpose.
        /// </summary>
        internal void SetRows(Point3DRat v0, Point3DRat v1, Point3DRat v2)
        {
            Matrix[0, 0] = v0.x;
            Matrix[0, 1] = v0.y;
            Matrix[0, 2] = v0.z;
            Matrix[0, 3] = 0;
            Matrix[1, 0] = v1.x;
            Matrix[1, 1] = v1.y;
            Matrix[1, 2] = v1.z;
            Matrix[1, 3] = 0;
            Matrix[2, 0] = v2.x;
            Matrix[2, 1] = v2.y;
            Matrix[2, 2] = v2.z;
            Matrix[2, 3] = 0;
            Matrix[3, 0] = 0;
            Matrix[3, 1] = 0;
            Matrix[3, 2] = 0;
            Matrix[3, 3] = 1;
        }

        /// <summary>
        /// Writes v0, v1, v2 as columns 0–2, so the matrix sends the x, y and z unit vectors to v0,
        /// v1 and v2; translation and row 3 are reset to identity.
        /// </summary>
        public void SetMatrix(Point3DRat v0, Point3DRat v1, Point3DRat v2)
        {

            Matrix[0, 0] = v0.x;
            Matrix[0, 1] = v1.x;
            Matrix[0, 2] = v2.x;
            Matrix[0, 3] = 0;
            Matrix[1, 0] = v0.y;
            Matrix[1, 1] = v1.y;
            Matrix[1, 2] = v2.y;
            Matrix[1, 3] = 0;
            Matrix[2, 0] = v0.z;
            Matrix[2, 1] = v1.z;
            Matrix[2, 2] = v2.z;
            Matrix[2, 3] = 0;
            Matrix[3, 0] = 0;
            Matrix[3, 1] = 0;
            Matrix[3, 2] = 0;
            Matrix[3, 3] = 1;
        }

        /// <summary>
        /// Pre-multiplies a translation by (tx, ty, tz), so it acts after the current transform.
        /// </summary>
        private void matrixTranslate(Rational tx, Rational ty, Rational tz)
        {
            var temp = new Rational[,]
                                {
                                        {1, 0, 0, tx},
                                        {0, 1, 0, ty},
                                        {0, 0, 1, tz},
                                        {0, 0, 0, 1}
                                };
            matrix4x4PreMultiply(temp, Matrix);
        }

        /// <summary>
        /// Builds the same translation as matrixTranslate and pre-multiplies it the same way, so
        /// both leave Matrix identical.
        /// </summary>
        private void matrixPreTranslate(Rational tx, Rational ty, Rational tz)
        {
            var temp = new Rational[,]
                                {
                                        {1, 0, 0, tx},
                                        {0, 1, 0, ty},
                                        {0, 0, 1, tz},
                                        {0, 0, 0, 1}
                                };
            matrix4x4PreMultiply(temp, Matrix);
        }
        /// <summary>
        /// Creates a translation matrix.
        /// </summary>
        /// <param name="tx">Translation value along the x axis.</param>
        /// <param name="ty">Translation value along the y axis.</param>
        public void Translate(double tx, double ty, double tz)
        {
            // Converts each offset to Rational and pre-multiplies, so the shift applies after what
            // Matrix already holds: with Matrix scaling x by 2, Translate(1, 0, 0) sends x = 3 to
            // 2·3 + 1 = 7.
            Rational[,] m1 = new Rational[4, 4];
            System.Array.Copy(IdentityMat, 0, m1, 0, 16);
            m1[0, 3] = (Rational)tx;
            m1[1, 3] = (Rational)ty;
            m1[2, 3] = (Rational)tz;
            matrix4x4PreMultiply(m1, Matrix);
        }
        /// <summary>
        /// Creates a translation matrix.
        /// </summary>
        /// <param name="tx">Translation value along the x axis.</param>
        /// <param name="ty">Translation value along the y axis.</param>
        public void Translate(Rational tx, Rational ty, Rational tz)
        {
            // Exact form of the double overload, with no conversion of the offsets.
            Rational[,] m1 = new Rational[4, 4];
            System.Array.Copy(IdentityMat, 0, m1, 0, 16);
            m1[0, 3] = tx;
            m1[1, 3] = ty;
            m1[2, 3] = tz;
            matrix4x4PreMultiply(m1, Matrix);
        }

        internal void SetTranslation(Rational dx, Rational dy, Rational dz)
        {
            // Unlike Translate, this discards the current contents: Matrix becomes identity with
            // (dx, dy, dz) in column 3.
            System.Array.Copy(IdentityMat, 0, Matrix, 0, 16);
            Matrix[0, 3] = dx;
            Matrix[1, 3] = dy;
            Matrix[2, 3] = dz;
        }
        /// <summary>
        /// Creates a scale matrix.
        /// </summary>
        /// <param name="sx">Scale value along the x axis.</param>
        /// <param name="sy">Scale value along the y axis.</param>
        public void Scale(double sx, double sy, double sz, Point3D center)
        {
            // Scales about center by pre-multiplying; the column-3 term (1 − s)·c keeps center
            // fixed. With sx = 2 and center.x = 1, x' = 2x − 1, so x = 1 stays at 1 and x = 3 goes
            // to 5. The offsets are computed in double before the cast.
            Rational[,] m1 = new Rational[,]
                                {
                                        {(Rational)sx, 0, 0, (Rational)((1-sx)*center.x)},
                                        {0, (Rational)sy, 0, (Rational)((1-sy)*center.y)},
                                        {0, 0, (Rational)sz, (Rational)((1-sz)*center.z)},
                                        {0, 0, 0, 1}
                                };
            matrix4x4PreMultiply(m1, Matrix);
        }
        /// <summary>
        /// Creates a scale matrix.
        /// </summary>
        /// <param name="sx">Scale value along the x axis.</param>
        /// <param name="sy">Scale value along the y axis.</param>
        public void Scale(Rational sx, Rational sy, Rational sz, Point3DRat center)
        {
            // Exact version with the same (1 − s)·c offset that keeps center fixed.
            Rational[,] m1 = new Rational[,]
                                {
                                        {sx, 0, 0, (1-sx)*center.x},
                                        {0, sy, 0, (1-sy)*center.y},
                                        {0, 0, sz, (1-sz)*center.z},
                                        {0, 0, 0, 1}
                                };
            matrix4x4PreMultiply(m1, Matrix);
        }


        internal void ApplyScale(Rational sx, Rational sy, Rational sz)
        {
            // Scale about the origin, pre-multiplied with no translation term.
            Rational[,] m1 = new Rational[,]
                                {
                                        {sx, 0, 0, 0},
                                        {0, sy, 0, 0},
                                        {0, 0, sz, 0},
                                        {0, 0, 0, 1}
                                };
            matrix4x4PreMultiply(m1, Matrix);
        }

        internal void SetScale(Rational sx, Rational sy, Rational sz)
        {
            // Writes only the diagonal and column 3, leaving the other off-diagonal entries and
            // the first three of row 3 as they were; those must already be zero for the result to
            // be a pure scale.
            Matrix[0, 0] = sx;
            Matrix[0, 3] = 0;
            Matrix[1, 1] = sy;
            Matrix[1, 3] = 0;
            Matrix[2, 2] = sz;
            Matrix[2, 3] = 0;
            Matrix[3, 3] = 1;

        }

        internal void SetScaleAbout(double sx, double sy, double sz, Point3D center)
        {
            // Writes a scale about center straight into the diagonal and column 3 instead of
            // pre-multiplying, with the same (1 − s)·c offset as Scale; all other entries stay as
            // they were.
            Matrix[0, 0] = (Rational)sx;
            Matrix[0, 3] = (Rational)((1 - sx) * center.x);
            Matrix[1, 1] = (Rational)sy;
            Matrix[1, 3] = (Rational)((1 - sy) * center.y);
            Matrix[2, 2] = (Rational)sz;
            Matrix[2, 3] = (Rational)((1 - sz) * center.z);
            Matrix[3, 3] = 1;

        }

        internal void SetScaleAndTranslate(Rational sx, Rational sy, Rational sz, Rational dx, Rational dy, Rational dz)
        {
            // The diagonal is set first, then MultiplyScaleTranslation writes (dx, dy, dz) into
            // column 3 and zeroes every other off-diagonal entry. The translation is not scaled,
            // so sx = 2 and dx = 5 map x to 2x + 5.
            Matrix[0, 0] = sx;
            Matrix[0, 3] = (Rational)0;
            Matrix[1, 1] = sy;
            Matrix[1, 3] = (Rational)0;
            Matrix[2, 2] = sz;
            Matrix[2, 3] = (Rational)0;
            Matrix[3, 3] = (Rational)1;
            var temp2 = new Rational[,]
                                {
                                        {1, 0, 0, dx},
                                        {0, 1, 0, dy},
                                        {0, 0, 1, dz},
                                        {0, 0, 0, 1}
                                };
            MultiplyScaleTranslation(temp2, Matrix);

        }
        /// <summary>
        /// Rotates a matrix in 3D space.
        /// </summary>
        /// <param name="p1">Point a.</param>
        /// <param name="p2">Point b.</param>
        /// <param name="angle">Angle in degrees.</param>
        public void Rotate(Point3D p1, Point3D p2, double angle)
        {
            // Builds the rotation from a unit quaternion in double: a = cos(θ/2) and (c, d, e) =
            // −sin(θ/2) times the unit direction p1→p2, then casts each entry to Rational.
            // Translate(−p1), the rotation and Translate(p1) are pre-multiplied in that order, so
            // the net change is T(p1)·R·T(−p1)·Matrix, turning about the line through p1. p1 and
            // p2 must differ, since len is a divisor.
            var ang = sdMath.Toradian(angle);
            var len = System.Math.Sqrt((p2.x - p1.x) * (p2.x - p1.x) + (p2.y - p1.y) * (p2.y - p1.y) + (p2.z - p1.z) * (p2.z - p1.z));
            var a = System.Math.Cos(ang / 2);
            var b = -System.Math.Sin(ang / 2);
            var c = b * (p2.x - p1.x) / len;
            var d = b * (p2.y - p1.y) / len;
            var e = b * (p2.z - p1.z) / len;

            var temp = new Rational[,]
                        {
                                {(Rational)(1-2*d*d-2*e*e), (Rational)(2*c*d-2*a*e), (Rational)(2*c*e+2*a*d), 0},
                                {(Rational)(2*c*d+2*a*e), (Rational)(1-2*c*c-2*e*e), (Rational)(2*d*e-2*a*c), 0},
                                {(Rational)(2*c*e-2*a*d), (Rational)(2*d*e+2*a*c), (Rational)(1-2*c*c-2*d*d), 0},
                                {0, 0, 0, 1}
                        };
            Translate(-p1.x, -p1.y, -p1.z);
            matrix4x4PreMultiply(temp, Matrix);
            Translate(p1.x, p1.y, p1.z);

        }
        internal void RotateAboutAxis(Point3D p1, Point3D p2, double angle)
        {
            // Axis-angle form with unit axis u: each diagonal is 1 + (1 − cos θ)(u_i² − 1) = cos θ
            // + (1 − cos θ)u_i², and off-diagonals add or subtract u_k·sin θ. For u = (0, 0, 1)
            // and θ = 90°, [0,0] ≈ 0, [0,1] = −1 and [1,0] = 1, so (1, 0, 0) goes to about (0, 1,
            // 0). The same translate–rotate–translate order as Rotate is used.
            var ang = sdMath.Toradian(angle);
            Point3D axis = p2 - p1;
            axis.Normalize();
            var len = 1 - System.Math.Cos(ang);
            var s = System.Math.Sin(ang);

            var temp = new Rational[,]
                        {
                                {(Rational)(1+len*(axis.x*axis.x-1)), (Rational)(len*axis.x*axis.y-axis.z*s), (Rational)(len*axis.x*axis.z+axis.y*s), 0},
                                {(Rational)(len*axis.x*axis.y+axis.z*s),(Rational)(1+len*(axis.y*axis.y-1)), (Rational)(len*axis.y*axis.z-axis.x*s), 0},
                                {(Rational)(len*axis.x*axis.z-axis.y*s),(Rational)(len*axis.y*axis.z+axis.x*s), (Rational)(1+len*(axis.z*axis.z-1)),  0},
                                {0, 0, 0, 1}
                        };
            Translate(-p1.x, -p1.y, -p1.z);
            matrix4x4PreMultiply(temp, Matrix);
            Translate(p1.x, p1.y, p1.z);

        }
        /// <summary>
        /// Reflects a matrix in 3D space.
        /// </summary>
        /// <param name="p1">Point a.</param>
        /// <param name="p2">Point b.</param>
        public void reflection3(Point3D p1, Point3D p2, int option)
        {
            // Mirrors through a plane through p1: the direction p1→p2 is turned toward a
            // coordinate axis by Rotate about x by −c and about y by −r, one coordinate's sign is
            // flipped (option 1 flips x, 2 flips y, 3 flips z), then the rotations and the
            // translation are undone in reverse order. Every step pre-multiplies onto the existing
            // Matrix. Any other option leaves all three factors at 0, which zeroes the upper 3×3.
            var vc = sdMath.Vector(p1, p2);
            vc.Normalize();
            // rr is the length of the direction's y–z part; it is 0 when the direction lies along
            // x, and the branch below then takes c = 0 instead of dividing by zero.
            var rr = System.Math.Pow(System.Math.Pow(vc.Y, 2) + System.Math.Pow(vc.Z, 2), 0.5);
            double c;
            if (rr == 0)
            {
                c = 0;
            }
            else
            {
                // Acos gives only 0..π, so the sign of y decides which way to turn.
                c = System.Math.Acos(vc.Z / rr);
                if (vc.Y < 0) c = -c;
            }
            var r = -System.Math.Asin(vc.X);
            // Rotate takes degrees, so both angles are converted from radians.
            c = c * 180 / System.Math.PI;
            r = r * 180 / System.Math.PI;
            var temp1 = new Rational[,]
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
            temp1[0, 1] = 0;
            temp1[0, 2] = 0;
            temp1[1, 0] = 0;
            temp1[1, 1] = y;
            temp1[1, 2] = 0;
            temp1[2, 0] = 0;
            temp1[2, 1] = 0;
            temp1[2, 2] = z;

            matrix4x4PreMultiply(temp1, Matrix);
            startpt.X = 0; startpt.Y = 0; startpt.Z = 0;
            endpt.X = 0; endpt.Y = 1; endpt.Z = 0;
            Rotate(startpt, endpt, r);
            startpt.X = 0; startpt.Y = 0; startpt.Z = 0;
            endpt.X = 1; endpt.Y = 0; endpt.Z = 0;
            Rotate(startpt, endpt, c);
            Translate(p1.x, p1.y, p1.z);
        }

        /// <summary>
        /// Full homogeneous transform of a 4-element [x, y, z, w] array in place, including row 3,
        /// so w is updated and not divided out; all four results are computed before any write.
        /// </summary>
        public static void TransFormPts(Rational[] pts, Rational[,] UCSform)
        {
            Rational x = 0, y = 0, z = 0, newW = 0;
            x = UCSform[0, 0] * pts[0] + UCSform[0, 1] * pts[1] + UCSform[0, 2] * pts[2] + UCSform[0, 3] * pts[3];
            y = UCSform[1, 0] * pts[0] + UCSform[1, 1] * pts[1] + UCSform[1, 2] * pts[2] + UCSform[1, 3] * pts[3];
            z = UCSform[2, 0] * pts[0] + UCSform[2, 1] * pts[1] + UCSform[2, 2] * pts[2] + UCSform[2, 3] * pts[3];
            newW = UCSform[3, 0] * pts[0] + UCSform[3, 1] * pts[1] + UCSform[3, 2] * pts[2] + UCSform[3, 3] * pts[3];
            pts[0] = x; pts[1] = y; pts[2] = z; pts[3] = newW;
        }
        public void TransFormPts(Point3DRat[] pts)
        {
            // Each iteration reads and writes only pts[k], so iterations share no written state;
            // Matrix must not change while the loop runs.
            Parallel.For(0, pts.Length, k =>
            {
                Rational x = Matrix[0, 0] * pts[k].x + Matrix[0, 1] * pts[k].y + Matrix[0, 2] * pts[k].z + Matrix[0, 3];
                Rational y = Matrix[1, 0] * pts[k].x + Matrix[1, 1] * pts[k].y + Matrix[1, 2] * pts[k].z + Matrix[1, 3];
                Rational z = Matrix[2, 0] * pts[k].x + Matrix[2, 1] * pts[k].y + Matrix[2, 2] * pts[k].z + Matrix[2, 3];
                pts[k].x = x;
                pts[k].y = y;
                pts[k].z = z;
            });
        }
        /// <summary>
        /// Sequential form for the first Num points; Num above pts.Length throws
        /// IndexOutOfRangeException.
        /// </summary>
        public void TransFormPts(Point3DRat[] pts, int Num)
        {
            int i;
            Rational x = 0, y = 0, z = 0;
            for (i = 0; (i < Num); i++)
            {
                x = Matrix[0, 0] * pts[i].x + Matrix[0, 1] * pts[i].y + Matrix[0, 2] * pts[i].z + Matrix[0, 3];
                y = Matrix[1, 0] * pts[i].x + Matrix[1, 1] * pts[i].y + Matrix[1, 2] * pts[i].z + Matrix[1, 3];
                z = Matrix[2, 0] * pts[i].x + Matrix[2, 1] * pts[i].y + Matrix[2, 2] * pts[i].z + Matrix[2, 3];
                pts[i].x = x;
                pts[i].y = y;
                pts[i].z = z;
            }
        }
        /// <summary>
        /// Walks Count entries of the backing _array and sets the coordinates of each in place.
        /// </summary>
        public void TransFormPts(Point3DRatList pts)
        {
            int i;
            Rational x = 0, y = 0, z = 0;
            for (i = 0; i < pts.Count; i++)
            {
                x = Matrix[0, 0] * pts._array[i].x + Matrix[0, 1] * pts._array[i].y + Matrix[0, 2] * pts._array[i].z + Matrix[0, 3];
                y = Matrix[1, 0] * pts._array[i].x + Matrix[1, 1] * pts._array[i].y + Matrix[1, 2] * pts._array[i].z + Matrix[1, 3];
                z = Matrix[2, 0] * pts._array[i].x + Matrix[2, 1] * pts._array[i].y + Matrix[2, 2] * pts._array[i].z + Matrix[2, 3];
                pts._array[i].x = x;
                pts._array[i].y = y;
                pts._array[i].z = z;
            }

        }

        /// <summary>
        /// Same as the Count overload but for the first Num entries, with Num used as given.
        /// </summary>
        public void TransFormPts(Point3DRatList pts, int Num)
        {
            int i;
            Rational x = 0, y = 0, z = 0;
            for (i = 0; (i < Num); i++)
            {
                x = Matrix[0, 0] * pts._array[i].x + Matrix[0, 1] * pts._array[i].y + Matrix[0, 2] * pts._array[i].z + Matrix[0, 3];
                y = Matrix[1, 0] * pts._array[i].x + Matrix[1, 1] * pts._array[i].y + Matrix[1, 2] * pts._array[i].z + Matrix[1, 3];
                z = Matrix[2, 0] * pts._array[i].x + Matrix[2, 1] * pts._array[i].y + Matrix[2, 2] * pts._array[i].z + Matrix[2, 3];
                pts._array[i].x = x;
                pts._array[i].y = y;
                pts._array[i].z = z;
            }

        }
        /// <summary>
        /// Treats each 2D point as having z = 0, so column 2 is left out. Each element is replaced
        /// by a new point.
        /// </summary>
        public void TransFormPts(System.Collections.Generic.List<Point2DRat> pts)
        {
            int i;
            Rational x = 0, y = 0, z = 0;
            for (i = 0; i < pts.Count; i++)
            {
                x = Matrix[0, 0] * pts[i].x + Matrix[0, 1] * pts[i].y + Matrix[0, 3];
                y = Matrix[1, 0] * pts[i].x + Matrix[1, 1] * pts[i].y + Matrix[1, 3];
                pts[i] = new Point2DRat(x, y);
            }
        }
        /// <summary>
        /// Uses only the upper-left 2×2 and the x, y translation; z is neither read nor written, so
        /// each point keeps its depth.
        /// </summary>
        public void TransFormPts2D(Point3DRatList pts, int Num)//for only 2D
        {
            int i;
            Rational x = 0, y = 0, z = 0;
            for (i = 0; (i < Num); i++)
            {
                x = Matrix[0, 0] * pts._array[i].x + Matrix[0, 1] * pts._array[i].y + Matrix[0, 3];
                y = Matrix[1, 0] * pts._array[i].x + Matrix[1, 1] * pts._array[i].y + Matrix[1, 3];
                pts._array[i].x = x;
                pts._array[i].y = y;
            }

        }
        /// <summary>
        /// Rebuilds tempList: pts is constructed from tempList before Clear, the loop reads from
        /// pts, and only the first Num transformed points are added back, so entries from index Num
        /// on are dropped.
        /// </summary>
        public void TransFormPts(ref Point3DRatList tempList, int Num)
        {
            var pts = new Point3DRatList(tempList);
            tempList.Clear();
            int i;
            Rational x = 0, y = 0, z = 0;
            for (i = 0; (i < Num); i++)
            {
                x = Matrix[0, 0] * pts[i].x + Matrix[0, 1] * pts[i].y + Matrix[0, 2] * pts[i].z + Matrix[0, 3];
                y = Matrix[1, 0] * pts[i].x + Matrix[1, 1] * pts[i].y + Matrix[1, 2] * pts[i].z + Matrix[1, 3];
                z = Matrix[2, 0] * pts[i].x + Matrix[2, 1] * pts[i].y + Matrix[2, 2] * pts[i].z + Matrix[2, 3];
                tempList.Add(new Point3DRat(x, y, z));
            }

        }
        /// <summary>
        /// Transforms one point through ref; the old coordinates are kept until all three new ones
        /// are computed.
        /// </summary>
        public void TransFormPts(ref Point3DRat pts)
        {
            Rational x = 0, y = 0, z = 0;

            x = Matrix[0, 0] * pts.x + Matrix[0, 1] * pts.y + Matrix[0, 2] * pts.z + Matrix[0, 3];
            y = Matrix[1, 0] * pts.x + Matrix[1, 1] * pts.y + Matrix[1, 2] * pts.z + Matrix[1, 3];
            z = Matrix[2, 0] * pts.x + Matrix[2, 1] * pts.y + Matrix[2, 2] * pts.z + Matrix[2, 3];
            pts.x = x;
            pts.y = y;
            pts.z = z;


        }
        #endregion
    }
}
