/*
 * Holds a 4x4 decimal transform in Elements, indexed [row, column] with points as column vectors,
 * together with the static matrix algebra it rests on: determinants, the adjugate, products and
 * conversions between the 2D array and 16-value row-major or column-major arrays. The translate,
 * scale, rotate and reflect edits build a small matrix and pre-multiply it into Elements through
 * MultiplyInto, so each new step acts after those already held, while the Set methods overwrite
 * cells directly. A new instance starts all zero, so a caller composing steps needs
 * ResetToIdentity first. The point methods apply a matrix as an affine map that ignores row 3,
 * whereas the projection methods use the full 4-row product and divide by w to move between world
 * and window coordinates. Decimal arithmetic throws on division by zero and on overflow, and
 * values from Math functions pass through double first.
 */
using norvoTia.sdGeometry;
using System;
using System.Collections.Generic;
using System.ComponentModel;
namespace Transforms
{
	/// <summary>
	/// Elements is the only instance state; the static helpers take every matrix as a parameter, so
	/// they work on any 4x4 decimal array whether or not it belongs to an instance.
	/// </summary>
	[Serializable, LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
	internal class TransformMatrix
	{
		/// <summary>
		/// Shared and not read-only: CopyIdentity, IsIdentity, ResetToIdentity, TranslateBy,
		/// SetTranslation and SetTransformAndTranslate all read it, so writing to one of its cells
		/// would change every later identity.
		/// </summary>
		internal static decimal[,] Identity;

		/// <summary>
		/// A point maps as p' = Elements·p, so the translation sits in column 3, rows 0 to 2. The
		/// point methods read only rows 0 to 2; row 3 counts only in TransformVector4 and the
		/// projections. SetTranslationInverse replaces this array with a new one, so code holding a
		/// reference to the old array stops seeing this instance's changes.
		/// </summary>
		public decimal[,] Elements;

		static TransformMatrix()
		{
			// LicenseManager.Validate throws a LicenseException when no valid license is granted
			// for the type; it runs before Identity is built, so on failure the type initializer
			// fails and every later use of the class throws TypeInitializationException.
			LicenseManager.Validate(typeof(TransformMatrix));
			// A new decimal array is all zero, so only the four diagonal cells need setting.
			decimal[,] array = new decimal[4, 4];
			array[0, 0] = 1m;
			array[1, 1] = 1m;
			array[2, 2] = 1m;
			array[3, 3] = 1m;
			TransformMatrix.Identity = array;
		}

		/// <summary>
		/// Starts as the zero matrix, not the identity: pre-multiplying a step into zero keeps it
		/// zero, so composing transforms needs ResetToIdentity first. Methods that write all 16
		/// cells, such as SetFromColumns, SetFromAxes or SetTranslation, don't need it.
		/// </summary>
		public TransformMatrix()
		{
			this.Elements = new decimal[4, 4];
		}

		/// <summary>
		/// Array.Copy treats both rank-2 arrays as flat row-order elements, so a must be a rank-2
		/// decimal array with at least 16 elements; the copy means later changes to a don't reach
		/// this instance.
		/// </summary>
		public TransformMatrix(decimal[,] a)
		{
			this.Elements = new decimal[4, 4];
			Array.Copy(a, 0, this.Elements, 0, 16);
		}

		public TransformMatrix(double[,] a)
		{
			this.Elements = new decimal[4, 4];
			for (int i = 0; i < 4; i++)
			{
				for (int j = 0; j < 4; j++)
				{
					// The explicit double-to-decimal conversion throws OverflowException for NaN,
					// infinity or a magnitude beyond decimal's range.
					this.Elements[i, j] = (decimal)a[i, j];
				}
			}
		}

		internal static decimal Determinant2x2(decimal a, decimal b, decimal c, decimal d)
		{
			return a * d - b * c;
		}

		/// <summary>
		/// Expands along the first column of the rows (a b c), (d e f), (g h i). Example: a = 2, e
		/// = 3, i = 4 and the rest zero give 2·(3·4 − 0) − 0 + 0 = 24.
		/// </summary>
		internal static decimal Determinant3x3(decimal a, decimal b, decimal c, decimal d, decimal e, decimal f, decimal g, decimal h, decimal i)
		{
			return a * TransformMatrix.Determinant2x2(e, f, h, i) - d * TransformMatrix.Determinant2x2(b, c, h, i) + g * TransformMatrix.Determinant2x2(b, c, e, f);
		}

		internal static void CopyMatrix(decimal[,] a, decimal[,] b)
		{
			Array.Copy(a, 0, b, 0, 16);
		}

		/// <summary>
		/// Writes the transposed cofactor matrix into b: b[i, j] is the signed minor of a with row
		/// j and column i removed, so b[0, 1] drops row 1 and column 0 and is negated. Dividing
		/// every entry by Determinant(a) gives the inverse, as Inverse does. All 16 inputs are read
		/// into locals before any write, so b may be the same array as a.
		/// </summary>
		internal static void Adjugate(decimal[,] a, decimal[,] b)
		{
			decimal m00 = a[0, 0];
			decimal m01 = a[0, 1];
			decimal m02 = a[0, 2];
			decimal m03 = a[0, 3];
			decimal m10 = a[1, 0];
			decimal m11 = a[1, 1];
			decimal m12 = a[1, 2];
			decimal m13 = a[1, 3];
			decimal m20 = a[2, 0];
			decimal m21 = a[2, 1];
			decimal m22 = a[2, 2];
			decimal m23 = a[2, 3];
			decimal m30 = a[3, 0];
			decimal m31 = a[3, 1];
			decimal m32 = a[3, 2];
			decimal m33 = a[3, 3];
			b[0, 0] = TransformMatrix.Determinant3x3(m11, m12, m13, m21, m22, m23, m31, m32, m33);
			b[0, 1] = -TransformMatrix.Determinant3x3(m01, m02, m03, m21, m22, m23, m31, m32, m33);
			b[0, 2] = TransformMatrix.Determinant3x3(m01, m02, m03, m11, m12, m13, m31, m32, m33);
			b[0, 3] = -TransformMatrix.Determinant3x3(m01, m02, m03, m11, m12, m13, m21, m22, m23);
			b[1, 0] = -TransformMatrix.Determinant3x3(m10, m12, m13, m20, m22, m23, m30, m32, m33);
			b[1, 1] = TransformMatrix.Determinant3x3(m00, m02, m03, m20, m22, m23, m30, m32, m33);
			b[1, 2] = -TransformMatrix.Determinant3x3(m00, m02, m03, m10, m12, m13, m30, m32, m33);
			b[1, 3] = TransformMatrix.Determinant3x3(m00, m02, m03, m10, m12, m13, m20, m22, m23);
			b[2, 0] = TransformMatrix.Determinant3x3(m10, m11, m13, m20, m21, m23, m30, m31, m33);
			b[2, 1] = -TransformMatrix.Determinant3x3(m00, m01, m03, m20, m21, m23, m30, m31, m33);
			b[2, 2] = TransformMatrix.Determinant3x3(m00, m01, m03, m10, m11, m13, m30, m31, m33);
			b[2, 3] = -TransformMatrix.Determinant3x3(m00, m01, m03, m10, m11, m13, m20, m21, m23);
			b[3, 0] = -TransformMatrix.Determinant3x3(m10, m11, m12, m20, m21, m22, m30, m31, m32);
			b[3, 1] = TransformMatrix.Determinant3x3(m00, m01, m02, m20, m21, m22, m30, m31, m32);
			b[3, 2] = -TransformMatrix.Determinant3x3(m00, m01, m02, m10, m11, m12, m30, m31, m32);
			b[3, 3] = TransformMatrix.Determinant3x3(m00, m01, m02, m10, m11, m12, m20, m21, m22);
		}

		/// <summary>
		/// Cofactor expansion along row 0. Each minor is passed to Determinant3x3 column by column,
		/// which is its transpose and has the same determinant. Example: the identity gives 1·1 − 0
		/// + 0 − 0 = 1; a zero row or two equal rows give 0, and Inverse then divides by zero.
		/// </summary>
		internal static decimal Determinant(decimal[,] a)
		{
			decimal m00 = a[0, 0];
			decimal m10 = a[1, 0];
			decimal m20 = a[2, 0];
			decimal m30 = a[3, 0];
			decimal m01 = a[0, 1];
			decimal m11 = a[1, 1];
			decimal m21 = a[2, 1];
			decimal m31 = a[3, 1];
			decimal m02 = a[0, 2];
			decimal m12 = a[1, 2];
			decimal m22 = a[2, 2];
			decimal m32 = a[3, 2];
			decimal m03 = a[0, 3];
			decimal m13 = a[1, 3];
			decimal m23 = a[2, 3];
			decimal m33 = a[3, 3];
			return m00 * TransformMatrix.Determinant3x3(m11, m21, m31, m12, m22, m32, m13, m23, m33) - m01 * TransformMatrix.Determinant3x3(m10, m20, m30, m12, m22, m32, m13, m23, m33) + m02 * TransformMatrix.Determinant3x3(m10, m20, m30, m11, m21, m31, m13, m23, m33) - m03 * TransformMatrix.Determinant3x3(m10, m20, m30, m11, m21, m31, m12, m22, m32);
		}

		/// <summary>
		/// Builds only the diagonal and translation cells of a×b and zeros the rest, forcing row 3
		/// to 0 0 0 1. Each translation cell keeps just a's offset times b[3, 3], so the result
		/// equals the full product only when both are diagonal plus translation and b's translation
		/// column is zero, as SetTransformAndTranslate arranges. The result overwrites b; no
		/// instance state is read.
		/// </summary>
		private void MultiplyScaleTranslate(decimal[,] a, decimal[,] b)
		{
			decimal[,] array = new decimal[4, 4];
			array[0, 0] = a[0, 0] * b[0, 0];
			array[0, 1] = 0m;
			array[0, 2] = 0m;
			array[0, 3] = a[0, 3] * b[3, 3];
			array[1, 0] = 0m;
			array[1, 1] = a[1, 1] * b[1, 1];
			array[1, 2] = 0m;
			array[1, 3] = a[1, 3] * b[3, 3];
			array[2, 0] = 0m;
			array[2, 1] = 0m;
			array[2, 2] = a[2, 2] * b[2, 2];
			array[2, 3] = a[2, 3] * b[3, 3];
			array[3, 0] = 0m;
			array[3, 1] = 0m;
			array[3, 2] = 0m;
			array[3, 3] = 1m;
			Array.Copy(array, 0, b, 0, 16);
		}

		/// <summary>
		/// Computes a×b and writes it over b, leaving a unchanged; no instance state is read. The
		/// product goes into a temporary because every b[k, j] is still needed after a row is
		/// written. Passing the new step as a and Elements as b is how the instance edits make a
		/// step act after the existing transform.
		/// </summary>
		public void MultiplyInto(decimal[,] a, decimal[,] b)
		{
			decimal[,] array = new decimal[4, 4];
			array[0, 0] = a[0, 0] * b[0, 0] + a[0, 1] * b[1, 0] + a[0, 2] * b[2, 0] + a[0, 3] * b[3, 0];
			array[0, 1] = a[0, 0] * b[0, 1] + a[0, 1] * b[1, 1] + a[0, 2] * b[2, 1] + a[0, 3] * b[3, 1];
			array[0, 2] = a[0, 0] * b[0, 2] + a[0, 1] * b[1, 2] + a[0, 2] * b[2, 2] + a[0, 3] * b[3, 2];
			array[0, 3] = a[0, 0] * b[0, 3] + a[0, 1] * b[1, 3] + a[0, 2] * b[2, 3] + a[0, 3] * b[3, 3];
			array[1, 0] = a[1, 0] * b[0, 0] + a[1, 1] * b[1, 0] + a[1, 2] * b[2, 0] + a[1, 3] * b[3, 0];
			array[1, 1] = a[1, 0] * b[0, 1] + a[1, 1] * b[1, 1] + a[1, 2] * b[2, 1] + a[1, 3] * b[3, 1];
			array[1, 2] = a[1, 0] * b[0, 2] + a[1, 1] * b[1, 2] + a[1, 2] * b[2, 2] + a[1, 3] * b[3, 2];
			array[1, 3] = a[1, 0] * b[0, 3] + a[1, 1] * b[1, 3] + a[1, 2] * b[2, 3] + a[1, 3] * b[3, 3];
			array[2, 0] = a[2, 0] * b[0, 0] + a[2, 1] * b[1, 0] + a[2, 2] * b[2, 0] + a[2, 3] * b[3, 0];
			array[2, 1] = a[2, 0] * b[0, 1] + a[2, 1] * b[1, 1] + a[2, 2] * b[2, 1] + a[2, 3] * b[3, 1];
			array[2, 2] = a[2, 0] * b[0, 2] + a[2, 1] * b[1, 2] + a[2, 2] * b[2, 2] + a[2, 3] * b[3, 2];
			array[2, 3] = a[2, 0] * b[0, 3] + a[2, 1] * b[1, 3] + a[2, 2] * b[2, 3] + a[2, 3] * b[3, 3];
			array[3, 0] = a[3, 0] * b[0, 0] + a[3, 1] * b[1, 0] + a[3, 2] * b[2, 0] + a[3, 3] * b[3, 0];
			array[3, 1] = a[3, 0] * b[0, 1] + a[3, 1] * b[1, 1] + a[3, 2] * b[2, 1] + a[3, 3] * b[3, 1];
			array[3, 2] = a[3, 0] * b[0, 2] + a[3, 1] * b[1, 2] + a[3, 2] * b[2, 2] + a[3, 3] * b[3, 2];
			array[3, 3] = a[3, 0] * b[0, 3] + a[3, 1] * b[1, 3] + a[3, 2] * b[2, 3] + a[3, 3] * b[3, 3];
			Array.Copy(array, 0, b, 0, 16);
		}

		/// <summary>
		/// Flattens row by row: [r, c] goes to b[4r + c], so the translation lands at b[3], b[7]
		/// and b[11].
		/// </summary>
		internal static void ToRowMajorArray(decimal[,] a, decimal[] b)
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

		/// <summary>
		/// Same layout as ToRowMajorArray; FromRowMajor reverses it.
		/// </summary>
		public static void ToRowMajor(decimal[,] a, decimal[] b)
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

		/// <summary>
		/// Column-major order: [r, c] goes to b[4c + r], so the translation lands at b[12], b[13]
		/// and b[14]. FromColumnMajor reverses it.
		/// </summary>
		internal static void ToColumnMajor(decimal[,] a, decimal[] b)
		{
			b[0] = a[0, 0];
			b[4] = a[0, 1];
			b[8] = a[0, 2];
			b[12] = a[0, 3];
			b[1] = a[1, 0];
			b[5] = a[1, 1];
			b[9] = a[1, 2];
			b[13] = a[1, 3];
			b[2] = a[2, 0];
			b[6] = a[2, 1];
			b[10] = a[2, 2];
			b[14] = a[2, 3];
			b[3] = a[3, 0];
			b[7] = a[3, 1];
			b[11] = a[3, 2];
			b[15] = a[3, 3];
		}

		/// <summary>
		/// Reads column 3, rows 0 to 2, where TranslateBy and SetTranslation put the offset.
		/// </summary>
		internal static Point3DEx GetTranslation(decimal[,] a)
		{
			return new Point3DEx
			{
				x = a[0, 3],
				y = a[1, 3],
				z = a[2, 3]
			};
		}

		/// <summary>
		/// Reverses ToColumnMajor: a[4c + r] becomes [r, c].
		/// </summary>
		internal static void FromColumnMajor(decimal[] a, decimal[,] b)
		{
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

		public static void FromRowMajor(decimal[] a, decimal[,] b)
		{
			b[0, 0] = a[0];
			b[0, 1] = a[1];
			b[0, 2] = a[2];
			b[0, 3] = a[3];
			b[1, 0] = a[4];
			b[1, 1] = a[5];
			b[1, 2] = a[6];
			b[1, 3] = a[7];
			b[2, 0] = a[8];
			b[2, 1] = a[9];
			b[2, 2] = a[10];
			b[2, 3] = a[11];
			b[3, 0] = a[12];
			b[3, 1] = a[13];
			b[3, 2] = a[14];
			b[3, 3] = a[15];
		}

		/// <summary>
		/// Takes the index triples (0, 4, 8), (1, 5, 9) and (2, 6, 10) as three vectors, normalizes
		/// each, and through SetFromColumns and ToRowMajor writes them back at the same indices of
		/// a fresh array, with the translation cells zero and [15] = 1. Example: a[0] = 2, a[4] =
		/// 0, a[8] = 0 give result[0] = 1, result[4] = 0, result[8] = 0. The input array is not
		/// changed.
		/// </summary>
		internal static decimal[] BasisToArray(decimal[] a)
		{
			decimal[] result = new decimal[16];
			Point3DEx xAxis = new Point3DEx(0m, 0m, 0m);
			Point3DEx yAxis = new Point3DEx(0m, 0m, 0m);
			Point3DEx zAxis = new Point3DEx(0m, 0m, 0m);
			xAxis.X = a[0];
			xAxis.Y = a[4];
			xAxis.Z = a[8];
			yAxis.X = a[1];
			yAxis.Y = a[5];
			yAxis.Z = a[9];
			zAxis.X = a[2];
			zAxis.Y = a[6];
			zAxis.Z = a[10];
			xAxis.Normalize();
			yAxis.Normalize();
			zAxis.Normalize();
			TransformMatrix sdMatrix = new TransformMatrix();
			sdMatrix.SetFromColumns(xAxis, yAxis, zAxis);
			TransformMatrix.ToRowMajor(sdMatrix.Elements, result);
			return result;
		}

		/// <summary>
		/// Reads the same three index triples as BasisToArray and returns them normalized as
		/// separate points instead of packing them into an array.
		/// </summary>
		internal static void ExtractBasis(decimal[] a, out Point3DEx pt0, out Point3DEx pt1, out Point3DEx pt2)
		{
			pt0 = new Point3DEx(0m, 0m, 0m);
			pt1 = new Point3DEx(0m, 0m, 0m);
			pt2 = new Point3DEx(0m, 0m, 0m);
			pt0.X = a[0];
			pt0.Y = a[4];
			pt0.Z = a[8];
			pt1.X = a[1];
			pt1.Y = a[5];
			pt1.Z = a[9];
			pt2.X = a[2];
			pt2.Y = a[6];
			pt2.Z = a[10];
			pt0.Normalize();
			pt1.Normalize();
			pt2.Normalize();
		}

		/// <summary>
		/// Applies transmatrix as an affine map to every point in place: rows 0 to 2 give x, y and
		/// z, row 3 is ignored, so there is no divide by w. All three results are computed before
		/// any write, so each row reads the original coordinates. Example: an identity 3x3 block
		/// with translation (1, 2, 3) turns (1, 1, 1) into (2, 3, 4).
		/// </summary>
		internal static void TransformPointArray(Point3DEx[] srcpt, decimal[,] transmatrix)
		{
			decimal x = 0m;
			decimal y = 0m;
			decimal z = 0m;
			for (int i = 0; i < srcpt.Length; i++)
			{
				x = transmatrix[0, 0] * srcpt[i].x + transmatrix[0, 1] * srcpt[i].y + transmatrix[0, 2] * srcpt[i].z + transmatrix[0, 3];
				y = transmatrix[1, 0] * srcpt[i].x + transmatrix[1, 1] * srcpt[i].y + transmatrix[1, 2] * srcpt[i].z + transmatrix[1, 3];
				z = transmatrix[2, 0] * srcpt[i].x + transmatrix[2, 1] * srcpt[i].y + transmatrix[2, 2] * srcpt[i].z + transmatrix[2, 3];
				srcpt[i].x = x;
				srcpt[i].y = y;
				srcpt[i].z = z;
			}
		}

		/// <summary>
		/// The same map for the first dstpt points only; dstpt must not exceed srcpt.Length, and a
		/// dstpt of zero or less leaves the array unchanged.
		/// </summary>
		internal static void TransformPointArrayCount(Point3DEx[] srcpt, decimal[,] transmatrix, int dstpt)
		{
			decimal x = 0m;
			decimal y = 0m;
			decimal z = 0m;
			for (int i = 0; i < dstpt; i++)
			{
				x = transmatrix[0, 0] * srcpt[i].x + transmatrix[0, 1] * srcpt[i].y + transmatrix[0, 2] * srcpt[i].z + transmatrix[0, 3];
				y = transmatrix[1, 0] * srcpt[i].x + transmatrix[1, 1] * srcpt[i].y + transmatrix[1, 2] * srcpt[i].z + transmatrix[1, 3];
				z = transmatrix[2, 0] * srcpt[i].x + transmatrix[2, 1] * srcpt[i].y + transmatrix[2, 2] * srcpt[i].z + transmatrix[2, 3];
				srcpt[i].x = x;
				srcpt[i].y = y;
				srcpt[i].z = z;
			}
		}

		/// <summary>
		/// Reads and writes the list's _array directly for indices below dstpt, so dstpt is limited
		/// by that array's length; each slot gets a new Point3DEx built from the buffered x, y, z.
		/// </summary>
		internal static void TransformPointListCount(Point3DExList srcpt, decimal[,] transmatrix, int dstpt)
		{
			decimal x = 0m;
			decimal y = 0m;
			decimal z = 0m;
			for (int i = 0; i < dstpt; i++)
			{
				x = transmatrix[0, 0] * srcpt._array[i].x + transmatrix[0, 1] * srcpt._array[i].y + transmatrix[0, 2] * srcpt._array[i].z + transmatrix[0, 3];
				y = transmatrix[1, 0] * srcpt._array[i].x + transmatrix[1, 1] * srcpt._array[i].y + transmatrix[1, 2] * srcpt._array[i].z + transmatrix[1, 3];
				z = transmatrix[2, 0] * srcpt._array[i].x + transmatrix[2, 1] * srcpt._array[i].y + transmatrix[2, 2] * srcpt._array[i].z + transmatrix[2, 3];
				srcpt._array[i] = new Point3DEx(x, y, z);
			}
		}

		/// <summary>
		/// The three results go into a buffer and are written back as one new point, so every row
		/// reads the original coordinates; the caller's variable is replaced through ref.
		/// </summary>
		internal static void TransformPointRef(ref Point3DEx srcpt, decimal[,] transmatrix)
		{
			decimal[] transformed = new decimal[3];
			for (int i = 0; i < 3; i++)
			{
				transformed[i] = transmatrix[i, 0] * srcpt.X + transmatrix[i, 1] * srcpt.Y + transmatrix[i, 2] * srcpt.Z + transmatrix[i, 3];
			}
			srcpt = new Point3DEx(transformed[0], transformed[1], transformed[2]);
		}

		/// <summary>
		/// Fills a fresh matrix through sdMath.BuildDecimalAxisMatrix from a copy of pt0, inverts
		/// it and stores a clone as Elements, discarding the previous transform. Inverse throws
		/// DivideByZeroException when the built matrix has determinant zero.
		/// </summary>
		internal void SetTranslationInverse(Point3DEx pt0)
		{
			TransformMatrix sdMatrix = new TransformMatrix();
			sdMath.BuildDecimalAxisMatrix(new Point3DEx(pt0.x, pt0.y, pt0.z), sdMatrix);
			sdMatrix = sdMatrix.Inverse();
			this.Elements = (decimal[,])sdMatrix.Elements.Clone();
		}

		/// <summary>
		/// Exact cell-by-cell decimal comparison that stops at the first mismatch. Decimal equality
		/// compares values, not scale, so 1.0m equals 1m, but a cell off by 0.0000000001 counts as
		/// different.
		/// </summary>
		internal bool IsEqualTo(decimal[,] b)
		{
			return this.Elements[0, 0] == b[0, 0] && this.Elements[0, 1] == b[0, 1] && this.Elements[0, 2] == b[0, 2] && this.Elements[0, 3] == b[0, 3] && this.Elements[1, 0] == b[1, 0] && this.Elements[1, 1] == b[1, 1] && this.Elements[1, 2] == b[1, 2] && this.Elements[1, 3] == b[1, 3] && this.Elements[2, 0] == b[2, 0] && this.Elements[2, 1] == b[2, 1] && this.Elements[2, 2] == b[2, 2] && this.Elements[2, 3] == b[2, 3] && this.Elements[3, 0] == b[3, 0] && this.Elements[3, 1] == b[3, 1] && this.Elements[3, 2] == b[3, 2] && this.Elements[3, 3] == b[3, 3];
		}

		/// <summary>
		/// Writes one console line per row, each as [a,b,c,d] in decimal's default string form.
		/// </summary>
		internal void PrintMatrix()
		{
			Console.WriteLine("[" + this.Elements[0, 0] + "," + this.Elements[0, 1] + "," + this.Elements[0, 2] + "," + this.Elements[0, 3] + "]");
			Console.WriteLine("[" + this.Elements[1, 0] + "," + this.Elements[1, 1] + "," + this.Elements[1, 2] + "," + this.Elements[1, 3] + "]");
			Console.WriteLine("[" + this.Elements[2, 0] + "," + this.Elements[2, 1] + "," + this.Elements[2, 2] + "," + this.Elements[2, 3] + "]");
			Console.WriteLine("[" + this.Elements[3, 0] + "," + this.Elements[3, 1] + "," + this.Elements[3, 2] + "," + this.Elements[3, 3] + "]");
		}

		/// <summary>
		/// The static twin of MultiplyInto: b becomes a×b and a is unchanged.
		/// </summary>
		internal static void MultiplyMatrices(decimal[,] a, decimal[,] b)
		{
			decimal[,] array = new decimal[4, 4];
			array[0, 0] = a[0, 0] * b[0, 0] + a[0, 1] * b[1, 0] + a[0, 2] * b[2, 0] + a[0, 3] * b[3, 0];
			array[0, 1] = a[0, 0] * b[0, 1] + a[0, 1] * b[1, 1] + a[0, 2] * b[2, 1] + a[0, 3] * b[3, 1];
			array[0, 2] = a[0, 0] * b[0, 2] + a[0, 1] * b[1, 2] + a[0, 2] * b[2, 2] + a[0, 3] * b[3, 2];
			array[0, 3] = a[0, 0] * b[0, 3] + a[0, 1] * b[1, 3] + a[0, 2] * b[2, 3] + a[0, 3] * b[3, 3];
			array[1, 0] = a[1, 0] * b[0, 0] + a[1, 1] * b[1, 0] + a[1, 2] * b[2, 0] + a[1, 3] * b[3, 0];
			array[1, 1] = a[1, 0] * b[0, 1] + a[1, 1] * b[1, 1] + a[1, 2] * b[2, 1] + a[1, 3] * b[3, 1];
			array[1, 2] = a[1, 0] * b[0, 2] + a[1, 1] * b[1, 2] + a[1, 2] * b[2, 2] + a[1, 3] * b[3, 2];
			array[1, 3] = a[1, 0] * b[0, 3] + a[1, 1] * b[1, 3] + a[1, 2] * b[2, 3] + a[1, 3] * b[3, 3];
			array[2, 0] = a[2, 0] * b[0, 0] + a[2, 1] * b[1, 0] + a[2, 2] * b[2, 0] + a[2, 3] * b[3, 0];
			array[2, 1] = a[2, 0] * b[0, 1] + a[2, 1] * b[1, 1] + a[2, 2] * b[2, 1] + a[2, 3] * b[3, 1];
			array[2, 2] = a[2, 0] * b[0, 2] + a[2, 1] * b[1, 2] + a[2, 2] * b[2, 2] + a[2, 3] * b[3, 2];
			array[2, 3] = a[2, 0] * b[0, 3] + a[2, 1] * b[1, 3] + a[2, 2] * b[2, 3] + a[2, 3] * b[3, 3];
			array[3, 0] = a[3, 0] * b[0, 0] + a[3, 1] * b[1, 0] + a[3, 2] * b[2, 0] + a[3, 3] * b[3, 0];
			array[3, 1] = a[3, 0] * b[0, 1] + a[3, 1] * b[1, 1] + a[3, 2] * b[2, 1] + a[3, 3] * b[3, 1];
			array[3, 2] = a[3, 0] * b[0, 2] + a[3, 1] * b[1, 2] + a[3, 2] * b[2, 2] + a[3, 3] * b[3, 2];
			array[3, 3] = a[3, 0] * b[0, 3] + a[3, 1] * b[1, 3] + a[3, 2] * b[2, 3] + a[3, 3] * b[3, 3];
			Array.Copy(array, 0, b, 0, 16);
		}

		/// <summary>
		/// Model-view and projection arrive row-major. The view-projection product is PrjMtx*VpMtx,
		/// applied to (x,y,z,1).
		/// </summary>
		internal static bool ProjectPoint(Point3DEx ipt, decimal[] VpMtx, decimal[] PrjMtx, int[] ViewPort, out Point3DEx wndpt)
		{
			// The point in homogeneous form (x, y, z, 1).
			decimal[] array = new decimal[4];
			array[0] = ipt.x;
			array[1] = ipt.y;
			array[2] = ipt.z;
			array[3] = 1.0m;
			decimal[,] vpMatrix = new decimal[4, 4];
			decimal[,] prjMatrix = new decimal[4, 4];
			TransformMatrix.FromRowMajor(VpMtx, vpMatrix);
			TransformMatrix.FromRowMajor(PrjMtx, prjMatrix);
			// vpMatrix now holds PrjMtx·VpMtx, so the point goes through the view matrix first and
			// the projection second.
			TransformMatrix.MultiplyMatrices(prjMatrix, vpMatrix);
			TransformMatrix.TransformVector4(array, vpMatrix);
			// With w = 0 no perspective divide is possible; the raw clip x, y, z come back with
			// false so the caller can tell they are not window coordinates.
			if (array[3] == 0m)
			{
				wndpt.x = array[0];
				wndpt.y = array[1];
				wndpt.z = array[2];
				return false;
			}
			// Perspective divide to normalized coordinates, which lie in −1..1 for points inside
			// the view volume.
			array[0] /= array[3];
			array[1] /= array[3];
			array[2] /= array[3];
			// Maps −1..1 to 0..1; z stops here and is returned as the depth value.
			array[0] = array[0] * 0.5m + 0.5m;
			array[1] = array[1] * 0.5m + 0.5m;
			array[2] = array[2] * 0.5m + 0.5m;
			// ViewPort holds x, y, width and height. Example: ViewPort (0, 0, 800, 600) and
			// normalized x = 0 give 0.5 and then 0.5·800 + 0 = 400; normalized y = −1 gives 0 and
			// then 0.
			array[0] = array[0] * ViewPort[2] + ViewPort[0];
			array[1] = array[1] * ViewPort[3] + ViewPort[1];
			wndpt.x = array[0];
			wndpt.y = array[1];
			wndpt.z = array[2];
			return true;
		}

		/// <summary>
		/// The same mapping as ProjectPoint, but the view matrix and then the projection are
		/// applied as two TransformVector4 calls instead of being multiplied first; by
		/// associativity the result matches apart from rounding. The coordinates come in and go out
		/// as three separate decimals.
		/// </summary>
		internal static bool ProjectPointPair(decimal ipt1, decimal ipt2, decimal ipt3, decimal[] VpMtx, decimal[] PrjMtx, int[] ViewPort, out decimal outpt1, out decimal outpt2, out decimal outpt3)
		{
			decimal[] array = new decimal[4];
			array[0] = ipt1;
			array[1] = ipt2;
			array[2] = ipt3;
			array[3] = 1.0m;
			decimal[,] prjMatrix = new decimal[4, 4];
			decimal[,] vpMatrix = new decimal[4, 4];
			TransformMatrix.FromRowMajor(VpMtx, vpMatrix);
			TransformMatrix.TransformVector4(array, vpMatrix);
			TransformMatrix.FromRowMajor(PrjMtx, prjMatrix);
			TransformMatrix.TransformVector4(array, prjMatrix);
			if (array[3] == 0m)
			{
				outpt1 = array[0];
				outpt2 = array[1];
				outpt3 = array[2];
				return false;
			}
			array[0] /= array[3];
			array[1] /= array[3];
			array[2] /= array[3];
			array[0] = array[0] * 0.5m + 0.5m;
			array[1] = array[1] * 0.5m + 0.5m;
			array[2] = array[2] * 0.5m + 0.5m;
			array[0] = array[0] * ViewPort[2] + ViewPort[0];
			array[1] = array[1] * ViewPort[3] + ViewPort[1];
			outpt1 = array[0];
			outpt2 = array[1];
			outpt3 = array[2];
			return true;
		}

		/// <summary>
		/// Reverses ProjectPoint: window coordinates go back to normalized −1..1, then through the
		/// inverse of PrjMtx·VpMtx and a divide by w. Example: ViewPort (0, 0, 800, 600) and sx =
		/// 400 give (400 − 0)·2/800 − 1 = 0. A zero width or height throws DivideByZeroException,
		/// as does Inverse when the combined matrix is singular.
		/// </summary>
		internal static bool UnprojectPoint(decimal sx, decimal sy, decimal sz, decimal[] VpMtx, decimal[] PrjMtx, int[] ViewPort, out decimal outpt1, out decimal outpt2, out decimal outpt3)
		{
			decimal[,] combined = new decimal[4, 4];
			decimal[] point = new decimal[4];
			point[0] = (sx - ViewPort[0]) * 2m / ViewPort[2] - 1m;
			point[1] = (sy - ViewPort[1]) * 2m / ViewPort[3] - 1m;
			point[2] = 2m * sz - 1m;
			point[3] = 1m;
			decimal[,] vpMatrix = new decimal[4, 4];
			decimal[,] prjMatrix = new decimal[4, 4];
			TransformMatrix.FromRowMajor(VpMtx, vpMatrix);
			TransformMatrix.FromRowMajor(PrjMtx, prjMatrix);
			combined = (decimal[,])vpMatrix.Clone();
			TransformMatrix.MultiplyMatrices(prjMatrix, combined);
			TransformMatrix sdMatrix = new TransformMatrix();
			// The instance wraps combined without copying; only Inverse reads it.
			sdMatrix.Elements = combined;
			TransformMatrix inverse = sdMatrix.Inverse();
			TransformMatrix.TransformVector4(point, inverse.Elements);
			// w = 0 means the inverse sends the point to infinity; zeros come back with false.
			if (point[3] == 0m)
			{
				outpt1 = 0m;
				outpt2 = 0m;
				outpt3 = 0m;
				return false;
			}
			outpt1 = point[0] / point[3];
			outpt2 = point[1] / point[3];
			outpt3 = point[2] / point[3];
			return true;
		}

		/// <summary>
		/// Copies the shared Identity, so arrOutMatrix gets its own cells and later changes to it
		/// leave Identity intact.
		/// </summary>
		public static void CopyIdentity(decimal[,] arrOutMatrix)
		{
			Array.Copy(TransformMatrix.Identity, 0, arrOutMatrix, 0, 16);
		}

		/// <summary>
		/// Exact comparison through IsEqualTo, so nearly equal values count as different.
		/// </summary>
		public bool IsIdentity()
		{
			return this.IsEqualTo(TransformMatrix.Identity);
		}

		public void ResetToIdentity()
		{
			TransformMatrix.CopyIdentity(this.Elements);
		}

		/// <summary>
		/// Returns a new matrix and leaves Elements unchanged. Example: after SetTranslation(1, 2,
		/// 3) the determinant is 1 and the adjugate holds the negated offsets, so the inverse is
		/// the translation (−1, −2, −3). A determinant of zero makes the decimal division throw
		/// DivideByZeroException rather than give infinities.
		/// </summary>
		public TransformMatrix Inverse()
		{
			TransformMatrix sdMatrix = new TransformMatrix();
			TransformMatrix.Adjugate(this.Elements, sdMatrix.Elements);
			decimal det = TransformMatrix.Determinant(this.Elements);
			for (int i = 0; i < 4; i++)
			{
				for (int j = 0; j < 4; j++)
				{
					sdMatrix.Elements[i, j] /= det;
				}
			}
			return sdMatrix;
		}

		/// <summary>
		/// The vectors become rows 0 to 2, so a point maps to its dot products with m0, m1 and m2;
		/// for orthonormal vectors this is the transpose, that is the inverse, of what
		/// SetFromColumns builds. All 16 cells are written and any translation is cleared.
		/// </summary>
		internal void SetFromAxes(Point3DEx m0, Point3DEx m1, Point3DEx m2)
		{
			this.Elements[0, 0] = m0.x;
			this.Elements[0, 1] = m0.y;
			this.Elements[0, 2] = m0.z;
			this.Elements[0, 3] = 0m;
			this.Elements[1, 0] = m1.x;
			this.Elements[1, 1] = m1.y;
			this.Elements[1, 2] = m1.z;
			this.Elements[1, 3] = 0m;
			this.Elements[2, 0] = m2.x;
			this.Elements[2, 1] = m2.y;
			this.Elements[2, 2] = m2.z;
			this.Elements[2, 3] = 0m;
			this.Elements[3, 0] = 0m;
			this.Elements[3, 1] = 0m;
			this.Elements[3, 2] = 0m;
			this.Elements[3, 3] = 1m;
		}

		/// <summary>
		/// The vectors become columns 0 to 2, so each is where the matching unit axis is sent.
		/// Example: x = (0, 1, 0), y = (−1, 0, 0), z = (0, 0, 1) turns 90° about z, taking (1, 0,
		/// 0) to (0, 1, 0). All 16 cells are written.
		/// </summary>
		public void SetFromColumns(Point3DEx x, Point3DEx y, Point3DEx z)
		{
			this.Elements[0, 0] = x.x;
			this.Elements[0, 1] = y.x;
			this.Elements[0, 2] = z.x;
			this.Elements[0, 3] = 0m;
			this.Elements[1, 0] = x.y;
			this.Elements[1, 1] = y.y;
			this.Elements[1, 2] = z.y;
			this.Elements[1, 3] = 0m;
			this.Elements[2, 0] = x.z;
			this.Elements[2, 1] = y.z;
			this.Elements[2, 2] = z.z;
			this.Elements[2, 3] = 0m;
			this.Elements[3, 0] = 0m;
			this.Elements[3, 1] = 0m;
			this.Elements[3, 2] = 0m;
			this.Elements[3, 3] = 1m;
		}

		/// <summary>
		/// Pre-multiplies, so the move acts after the transform already held. Example: from the
		/// identity, TranslateBy(1, 2, 3) followed by ApplyScale(2, 2, 2) sends (0, 0, 0) first to
		/// (1, 2, 3) and then to (2, 4, 6).
		/// </summary>
		public void TranslateBy(decimal x, decimal y, decimal z)
		{
			decimal[,] translation = new decimal[4, 4];
			Array.Copy(TransformMatrix.Identity, 0, translation, 0, 16);
			translation[0, 3] = x;
			translation[1, 3] = y;
			translation[2, 3] = z;
			this.MultiplyInto(translation, this.Elements);
		}

		/// <summary>
		/// Replaces the whole matrix with a pure translation, dropping any earlier rotation or
		/// scale.
		/// </summary>
		internal void SetTranslation(decimal x, decimal y, decimal z)
		{
			Array.Copy(TransformMatrix.Identity, 0, this.Elements, 0, 16);
			this.Elements[0, 3] = x;
			this.Elements[1, 3] = y;
			this.Elements[2, 3] = z;
		}

		/// <summary>
		/// Scaling about ref_pt: x' = x·sx + (1 − sx)·ref_pt.x keeps ref_pt fixed. Example: sx = 2
		/// and ref_pt.x = 5 send 5 to 10 − 5 = 5 and 6 to 12 − 5 = 7. Pre-multiplied like
		/// TranslateBy, so it acts after the current transform.
		/// </summary>
		public void ApplyScalingAbout(decimal x, decimal y, decimal z, Point3DEx ref_pt)
		{
			decimal[,] array = new decimal[4, 4];
			array[0, 0] = x;
			array[0, 1] = 0m;
			array[0, 2] = 0m;
			array[0, 3] = (1m - x) * ref_pt.x;
			array[1, 0] = 0m;
			array[1, 1] = y;
			array[1, 2] = 0m;
			array[1, 3] = (1m - y) * ref_pt.y;
			array[2, 0] = 0m;
			array[2, 1] = 0m;
			array[2, 2] = z;
			array[2, 3] = (1m - z) * ref_pt.z;
			array[3, 0] = 0m;
			array[3, 1] = 0m;
			array[3, 2] = 0m;
			array[3, 3] = 1m;
			this.MultiplyInto(array, this.Elements);
		}

		/// <summary>
		/// ApplyScalingAbout with the center at the origin.
		/// </summary>
		internal void ApplyScale(decimal x, decimal y, decimal z)
		{
			decimal[,] array = new decimal[4, 4];
			array[0, 0] = x;
			array[0, 1] = 0m;
			array[0, 2] = 0m;
			array[0, 3] = 0m;
			array[1, 0] = 0m;
			array[1, 1] = y;
			array[1, 2] = 0m;
			array[1, 3] = 0m;
			array[2, 0] = 0m;
			array[2, 1] = 0m;
			array[2, 2] = z;
			array[2, 3] = 0m;
			array[3, 0] = 0m;
			array[3, 1] = 0m;
			array[3, 2] = 0m;
			array[3, 3] = 1m;
			this.MultiplyInto(array, this.Elements);
		}

		/// <summary>
		/// Overwrites only the diagonal and the translation column; off-diagonal cells and the
		/// first three cells of row 3 keep what they held, so any rotation terms stay in place.
		/// </summary>
		internal void SetScale(decimal x, decimal y, decimal z)
		{
			this.Elements[0, 0] = x;
			this.Elements[0, 3] = 0m;
			this.Elements[1, 1] = y;
			this.Elements[1, 3] = 0m;
			this.Elements[2, 2] = z;
			this.Elements[2, 3] = 0m;
			this.Elements[3, 3] = 1m;
		}

		/// <summary>
		/// Like SetScale, but with ApplyScalingAbout's center offsets in column 3; the other cells
		/// are left as they were.
		/// </summary>
		internal void SetScalingAbout(decimal x, decimal y, decimal z, Point3DEx ref_pt)
		{
			this.Elements[0, 0] = x;
			this.Elements[0, 3] = (1m - x) * ref_pt.x;
			this.Elements[1, 1] = y;
			this.Elements[1, 3] = (1m - y) * ref_pt.y;
			this.Elements[2, 2] = z;
			this.Elements[2, 3] = (1m - z) * ref_pt.z;
			this.Elements[3, 3] = 1m;
		}

		/// <summary>
		/// Ends with x' = x·(scale x) + delx on each axis: scale first, then an offset that is not
		/// scaled, with every other cell zero and row 3 = 0 0 0 1. The translation is zeroed first
		/// so that MultiplyScaleTranslate, which keeps only a's offset times b[3, 3], gives the
		/// exact product. Example: x = 2 and delx = 3 map 1 to 5.
		/// </summary>
		internal void SetTransformAndTranslate(decimal x, decimal y, decimal z, decimal delx, decimal dely, decimal delz)
		{
			this.Elements[0, 0] = x;
			this.Elements[0, 3] = 0m;
			this.Elements[1, 1] = y;
			this.Elements[1, 3] = 0m;
			this.Elements[2, 2] = z;
			this.Elements[2, 3] = 0m;
			this.Elements[3, 3] = 1m;
			decimal[,] translation = new decimal[4, 4];
			Array.Copy(TransformMatrix.Identity, 0, translation, 0, 16);
			translation[0, 3] = delx;
			translation[1, 3] = dely;
			translation[2, 3] = delz;
			this.MultiplyScaleTranslate(translation, this.Elements);
		}

		/// <summary>
		/// The angle is in degrees. The rotation is built from a unit quaternion with half-angle
		/// cos and negated sin, scaled by the axis direction. Start and end points that coincide
		/// make length zero and throw DivideByZeroException.
		/// </summary>
		public void RotateAroundLine(Point3DEx ptStart, Point3DEx ptEnd, decimal s_angle)
		{
			decimal d = sdMath.ToradianD(s_angle);
			// The length goes through double in Math.Sqrt, so it carries double precision, not
			// decimal.
			decimal length = (decimal)Math.Sqrt((double)((ptEnd.x - ptStart.x) * (ptEnd.x - ptStart.x) + (ptEnd.y - ptStart.y) * (ptEnd.y - ptStart.y) + (ptEnd.z - ptStart.z) * (ptEnd.z - ptStart.z)));
			decimal qw = (decimal)Math.Cos((double)d / 2d);
			decimal negSinHalf = -(decimal)Math.Sin((double)d / 2d);
			decimal qx = negSinHalf * (ptEnd.x - ptStart.x) / length;
			decimal qy = negSinHalf * (ptEnd.y - ptStart.y) / length;
			decimal qz = negSinHalf * (ptEnd.z - ptStart.z) / length;
			decimal[,] rotation = new decimal[4, 4];
			// With pre-multiplication the three steps act in call order: move ptStart to the
			// origin, rotate, move back.
			this.TranslateBy(-ptStart.x, -ptStart.y, -ptStart.z);
			// Worked case: ptStart (0, 0, 0), ptEnd (0, 0, 1), 90°: qw ≈ 0.7071, qz ≈ −0.7071, qx
			// = qy = 0, so [0,0] = 0, [0,1] = 1, [1,0] = −1, and (1, 0, 0) goes to (0, −1, 0), a
			// clockwise turn seen from ptEnd towards ptStart.
			rotation[0, 0] = 1m - 2m * qy * qy - 2m * qz * qz;
			rotation[0, 1] = 2m * qx * qy - 2m * qw * qz;
			rotation[0, 2] = 2m * qx * qz + 2m * qw * qy;
			rotation[1, 0] = 2m * qx * qy + 2m * qw * qz;
			rotation[1, 1] = 1m - 2m * qx * qx - 2m * qz * qz;
			rotation[1, 2] = 2m * qy * qz - 2m * qw * qx;
			rotation[2, 0] = 2m * qx * qz - 2m * qw * qy;
			rotation[2, 1] = 2m * qy * qz + 2m * qw * qx;
			rotation[2, 2] = 1m - 2m * qx * qx - 2m * qy * qy;
			// Row 3 and column 3 stay zero from the array's creation except [3, 3], so the
			// rotation carries no translation of its own.
			rotation[3, 3] = 1m;
			this.MultiplyInto(rotation, this.Elements);
			this.TranslateBy(ptStart.x, ptStart.y, ptStart.z);
		}

		/// <summary>
		/// Rodrigues form with the angle in degrees. versine is 1-cos, and the diagonal versine*(u*u-1)+1
		/// equals cos+u*u*(1-cos).
		/// </summary>
		internal void RotateAboutAxis(Point3DEx ptStart, Point3DEx ptEnd, decimal s_angle)
		{
			decimal d = sdMath.ToradianD(s_angle);
			Point3DEx axis = ptEnd - ptStart;
			axis.Normalize();
			decimal versine = 1m - (decimal)Math.Cos((double)d);
			decimal sin = (decimal)Math.Sin((double)d);
			decimal[,] rotation = new decimal[4, 4];
			// The same translate, rotate, translate order as RotateAroundLine.
			this.TranslateBy(-ptStart.x, -ptStart.y, -ptStart.z);
			// Worked case: axis (0, 0, 1) and 90°: versine ≈ 1 and sin = 1 give [0,0] ≈ 0, [0,1] =
			// −1, [1,0] = 1, so (1, 0, 0) goes to about (0, 1, 0), a counter-clockwise turn seen
			// from ptEnd. At the same angle this turns the opposite way to RotateAroundLine. The
			// trigonometric values come from double, so results are close to, not exactly, the
			// ideal ones.
			rotation[0, 0] = versine * (axis.x * axis.x - 1m) + 1m;
			rotation[0, 1] = versine * axis.x * axis.y - axis.z * sin;
			rotation[0, 2] = versine * axis.x * axis.z + axis.y * sin;
			rotation[1, 0] = versine * axis.x * axis.y + axis.z * sin;
			rotation[1, 1] = versine * (axis.y * axis.y - 1m) + 1m;
			rotation[1, 2] = versine * axis.y * axis.z - axis.x * sin;
			rotation[2, 0] = versine * axis.x * axis.z - axis.y * sin;
			rotation[2, 1] = versine * axis.y * axis.z + axis.x * sin;
			rotation[2, 2] = versine * (axis.z * axis.z - 1m) + 1m;
			rotation[3, 3] = 1m;
			this.MultiplyInto(rotation, this.Elements);
			this.TranslateBy(ptStart.x, ptStart.y, ptStart.z);
		}

		/// <summary>
		/// The line from start is turned onto the z axis, one axis of that frame is flipped, and
		/// then the turns and the move are undone. AxisOrder 3 flips along the line itself, a
		/// mirror in the plane through start perpendicular to it; 1 and 2 flip the two axes across
		/// the line.
		/// </summary>
		public void ReflectAboutAxis(Point3DEx start, Point3DEx end, int AxisOrder)
		{
			Point3DEx direction = sdMath.Vector(start, end);
			direction.Normalize();
			// Length of the direction's projection on the yz plane; zero means the direction lies
			// along x.
			decimal yzLength = (decimal)Math.Pow(Math.Pow((double)direction.Y, 2.0) + Math.Pow((double)direction.Z, 2.0), 0.5);
			decimal xAngle;
			if (yzLength == 0m)
			{
				xAngle = 0m;
			}
			else
			{
				// Angle from +z to that projection.
				xAngle = (decimal)Math.Acos((double)(direction.Z / yzLength));
				// Acos gives no sign; a negative y needs the turn the other way.
				if (direction.Y < 0m)
				{
					xAngle = -xAngle;
				}
			}
			// Taking the normalized direction as unit length, the two turns carry it onto +z.
			// Example: direction (0, 1, 0) gives yzLength 1, xAngle = acos(0) = 90° and yAngle =
			// 0, and the first turn sends (0, 1, 0) to (0, 0, 1). Direction (1, 0, 0) gives xAngle
			// 0 and yAngle −90°, which carries x onto z.
			decimal yAngle = -(decimal)Math.Asin((double)direction.X);
			// Converted to degrees because RotateAroundLine takes degrees.
			xAngle = xAngle * 180m / 3.14159265358979m;
			yAngle = yAngle * 180m / 3.14159265358979m;
			decimal[,] mirror = new decimal[4, 4];
			int xFactor = 0;
			int yFactor = 0;
			int zFactor = 0;
			Point3DEx axisStart = new Point3DEx(0m, 0m, 0m);
			Point3DEx axisEnd = new Point3DEx(0m, 0m, 0m);
			// Any other AxisOrder leaves all three factors 0, so the mirror step collapses every
			// point onto the frame's origin and, when row 3 is 0 0 0 1, the whole transform sends
			// everything to start.
			if (AxisOrder == 1)
			{
				xFactor = -1;
				yFactor = 1;
				zFactor = 1;
			}
			else if (AxisOrder == 2)
			{
				xFactor = 1;
				yFactor = -1;
				zFactor = 1;
			}
			else if (AxisOrder == 3)
			{
				xFactor = 1;
				yFactor = 1;
				zFactor = -1;
			}
			// Pre-multiplication makes these steps act in call order: move start to the origin,
			// turn about x by −xAngle and about y by −yAngle, which with RotateAroundLine's
			// negated sine are the turns that align the line, flip, then the same turns reversed
			// in reverse order and the move back.
			this.TranslateBy(-start.X, -start.Y, -start.Z);
			axisStart.X = 0m;
			axisStart.Y = 0m;
			axisStart.Z = 0m;
			axisEnd.X = 1m;
			axisEnd.Y = 0m;
			axisEnd.Z = 0m;
			this.RotateAroundLine(axisStart, axisEnd, -xAngle);
			axisStart.X = 0m;
			axisStart.Y = 0m;
			axisStart.Z = 0m;
			axisEnd.X = 0m;
			axisEnd.Y = 1m;
			axisEnd.Z = 0m;
			this.RotateAroundLine(axisStart, axisEnd, -yAngle);
			// The mirror starts from the identity so its translation stays zero and [3, 3] stays
			// 1.
			TransformMatrix.CopyIdentity(mirror);
			mirror[0, 0] = xFactor;
			mirror[0, 1] = 0m;
			mirror[0, 2] = 0m;
			mirror[1, 0] = 0m;
			mirror[1, 1] = yFactor;
			mirror[1, 2] = 0m;
			mirror[2, 0] = 0m;
			mirror[2, 1] = 0m;
			mirror[2, 2] = zFactor;
			this.MultiplyInto(mirror, this.Elements);
			axisStart.X = 0m;
			axisStart.Y = 0m;
			axisStart.Z = 0m;
			axisEnd.X = 0m;
			axisEnd.Y = 1m;
			axisEnd.Z = 0m;
			this.RotateAroundLine(axisStart, axisEnd, yAngle);
			axisStart.X = 0m;
			axisStart.Y = 0m;
			axisStart.Z = 0m;
			axisEnd.X = 1m;
			axisEnd.Y = 0m;
			axisEnd.Z = 0m;
			this.RotateAroundLine(axisStart, axisEnd, xAngle);
			this.TranslateBy(start.X, start.Y, start.Z);
		}

		/// <summary>
		/// Full 4-row product including w, buffered so every row reads the original pt, which is
		/// then overwritten. This is the only point transform that uses row 3, and the projection
		/// methods rely on it for w.
		/// </summary>
		public static void TransformVector4(decimal[] pt, decimal[,] setLine)
		{
			decimal x = 0m;
			decimal y = 0m;
			decimal z = 0m;
			decimal w = 0m;
			x = setLine[0, 0] * pt[0] + setLine[0, 1] * pt[1] + setLine[0, 2] * pt[2] + setLine[0, 3] * pt[3];
			y = setLine[1, 0] * pt[0] + setLine[1, 1] * pt[1] + setLine[1, 2] * pt[2] + setLine[1, 3] * pt[3];
			z = setLine[2, 0] * pt[0] + setLine[2, 1] * pt[1] + setLine[2, 2] * pt[2] + setLine[2, 3] * pt[3];
			w = setLine[3, 0] * pt[0] + setLine[3, 1] * pt[1] + setLine[3, 2] * pt[2] + setLine[3, 3] * pt[3];
			pt[0] = x;
			pt[1] = y;
			pt[2] = z;
			pt[3] = w;
		}

		/// <summary>
		/// Affine map by Elements over the whole array in place, ignoring row 3, with each point's
		/// results buffered before writing.
		/// </summary>
		public void TransformPointsInPlace(Point3DEx[] srcpt)
		{
			decimal x = 0m;
			decimal y = 0m;
			decimal z = 0m;
			for (int i = 0; i < srcpt.Length; i++)
			{
				x = this.Elements[0, 0] * srcpt[i].x + this.Elements[0, 1] * srcpt[i].y + this.Elements[0, 2] * srcpt[i].z + this.Elements[0, 3];
				y = this.Elements[1, 0] * srcpt[i].x + this.Elements[1, 1] * srcpt[i].y + this.Elements[1, 2] * srcpt[i].z + this.Elements[1, 3];
				z = this.Elements[2, 0] * srcpt[i].x + this.Elements[2, 1] * srcpt[i].y + this.Elements[2, 2] * srcpt[i].z + this.Elements[2, 3];
				srcpt[i].x = x;
				srcpt[i].y = y;
				srcpt[i].z = z;
			}
		}

		/// <summary>
		/// As TransformPointsInPlace for the first dstpt points; dstpt must not exceed
		/// srcpt.Length.
		/// </summary>
		public void TransformPointArrayInPlace(Point3DEx[] srcpt, int dstpt)
		{
			decimal x = 0m;
			decimal y = 0m;
			decimal z = 0m;
			for (int i = 0; i < dstpt; i++)
			{
				x = this.Elements[0, 0] * srcpt[i].x + this.Elements[0, 1] * srcpt[i].y + this.Elements[0, 2] * srcpt[i].z + this.Elements[0, 3];
				y = this.Elements[1, 0] * srcpt[i].x + this.Elements[1, 1] * srcpt[i].y + this.Elements[1, 2] * srcpt[i].z + this.Elements[1, 3];
				z = this.Elements[2, 0] * srcpt[i].x + this.Elements[2, 1] * srcpt[i].y + this.Elements[2, 2] * srcpt[i].z + this.Elements[2, 3];
				srcpt[i].x = x;
				srcpt[i].y = y;
				srcpt[i].z = z;
			}
		}

		/// <summary>
		/// Runs to srcpt.Count but reads and writes the backing _array, changing each point's
		/// coordinates in place.
		/// </summary>
		public void TransformPointListInPlace(Point3DExList srcpt)
		{
			decimal x = 0m;
			decimal y = 0m;
			decimal z = 0m;
			for (int i = 0; i < srcpt.Count; i++)
			{
				x = this.Elements[0, 0] * srcpt._array[i].x + this.Elements[0, 1] * srcpt._array[i].y + this.Elements[0, 2] * srcpt._array[i].z + this.Elements[0, 3];
				y = this.Elements[1, 0] * srcpt._array[i].x + this.Elements[1, 1] * srcpt._array[i].y + this.Elements[1, 2] * srcpt._array[i].z + this.Elements[1, 3];
				z = this.Elements[2, 0] * srcpt._array[i].x + this.Elements[2, 1] * srcpt._array[i].y + this.Elements[2, 2] * srcpt._array[i].z + this.Elements[2, 3];
				srcpt._array[i].x = x;
				srcpt._array[i].y = y;
				srcpt._array[i].z = z;
			}
		}

		/// <summary>
		/// As TransformPointListInPlace for indices below dstpt, which is bounded by the backing
		/// array's length rather than by Count.
		/// </summary>
		public void TransformPointListCountInPlace(Point3DExList srcpt, int dstpt)
		{
			decimal x = 0m;
			decimal y = 0m;
			decimal z = 0m;
			for (int i = 0; i < dstpt; i++)
			{
				x = this.Elements[0, 0] * srcpt._array[i].x + this.Elements[0, 1] * srcpt._array[i].y + this.Elements[0, 2] * srcpt._array[i].z + this.Elements[0, 3];
				y = this.Elements[1, 0] * srcpt._array[i].x + this.Elements[1, 1] * srcpt._array[i].y + this.Elements[1, 2] * srcpt._array[i].z + this.Elements[1, 3];
				z = this.Elements[2, 0] * srcpt._array[i].x + this.Elements[2, 1] * srcpt._array[i].y + this.Elements[2, 2] * srcpt._array[i].z + this.Elements[2, 3];
				srcpt._array[i].x = x;
				srcpt._array[i].y = y;
				srcpt._array[i].z = z;
			}
		}

		/// <summary>
		/// 2D affine map: only columns 0, 1 and 3 of rows 0 and 1 are used, so points act as if z =
		/// 0, and each slot gets a new Point2DEx. Example: a 90° turn about z with translation (1,
		/// 0) sends (1, 0) to (0 − 0 + 1, 1 + 0 + 0) = (1, 1).
		/// </summary>
		public void TransformPoints2D(List<Point2DEx> srcpt)
		{
			decimal x = 0m;
			decimal y = 0m;
			for (int i = 0; i < srcpt.Count; i++)
			{
				x = this.Elements[0, 0] * srcpt[i].x + this.Elements[0, 1] * srcpt[i].y + this.Elements[0, 3];
				y = this.Elements[1, 0] * srcpt[i].x + this.Elements[1, 1] * srcpt[i].y + this.Elements[1, 3];
				srcpt[i] = new Point2DEx(x, y);
			}
		}

		/// <summary>
		/// The same 2D map on the first dstpt entries of the backing array; z is neither read nor
		/// changed.
		/// </summary>
		public void TransformPointList2DCount(Point3DExList srcpt, int dstpt)
		{
			decimal x = 0m;
			decimal y = 0m;
			for (int i = 0; i < dstpt; i++)
			{
				x = this.Elements[0, 0] * srcpt._array[i].x + this.Elements[0, 1] * srcpt._array[i].y + this.Elements[0, 3];
				y = this.Elements[1, 0] * srcpt._array[i].x + this.Elements[1, 1] * srcpt._array[i].y + this.Elements[1, 3];
				srcpt._array[i].x = x;
				srcpt._array[i].y = y;
			}
		}

		/// <summary>
		/// Reads from the copy made first so the list can be cleared and refilled; afterwards it
		/// holds exactly n transformed points, even if it held more before.
		/// </summary>
		public void TransformPointListRef(ref Point3DExList srcpt, int n)
		{
			Point3DExList original = new Point3DExList(srcpt);
			srcpt.Clear();
			decimal x = 0m;
			decimal y = 0m;
			decimal z = 0m;
			for (int i = 0; i < n; i++)
			{
				x = this.Elements[0, 0] * original[i].x + this.Elements[0, 1] * original[i].y + this.Elements[0, 2] * original[i].z + this.Elements[0, 3];
				y = this.Elements[1, 0] * original[i].x + this.Elements[1, 1] * original[i].y + this.Elements[1, 2] * original[i].z + this.Elements[1, 3];
				z = this.Elements[2, 0] * original[i].x + this.Elements[2, 1] * original[i].y + this.Elements[2, 2] * original[i].z + this.Elements[2, 3];
				srcpt.Add(new Point3DEx(x, y, z));
			}
		}

		/// <summary>
		/// Buffered like TransformPointRef but using Elements, and it writes the coordinates into
		/// the caller's point through ref.
		/// </summary>
		public void TransformPointInPlace(ref Point3DEx srcpt)
		{
			decimal x = this.Elements[0, 0] * srcpt.x + this.Elements[0, 1] * srcpt.y + this.Elements[0, 2] * srcpt.z + this.Elements[0, 3];
			decimal y = this.Elements[1, 0] * srcpt.x + this.Elements[1, 1] * srcpt.y + this.Elements[1, 2] * srcpt.z + this.Elements[1, 3];
			decimal z = this.Elements[2, 0] * srcpt.x + this.Elements[2, 1] * srcpt.y + this.Elements[2, 2] * srcpt.z + this.Elements[2, 3];
			srcpt.x = x;
			srcpt.y = y;
			srcpt.z = z;
		}
	}
}
