// Stand-in for the GLU binding (Tao-style OpenGl.Glu): the matrix helpers (gluPerspective,
// gluLookAt, gluPickMatrix) multiply the stand-in's current matrix with the real GLU math
// (column-major); gluUnProject is the real inverse mapping. Quadrics and mipmap building draw or
// upload nothing, since the stand-in does not render.
using System;

namespace OpenGl
{
	/// <summary>
	/// Builds column-major 4x4 arrays (index col*4+row) and multiplies them onto the current Gl
	/// matrix, while gluUnProject forms projection times modelview itself, inverts the product with
	/// Invert and maps window coordinates into the -1..1 cube before dividing by w.
	/// </summary>
	public static class Glu
	{
		/// <summary>A quadric object as handed out by gluNewQuadric.</summary>
		public class GLUquadric
		{
		}

		public static GLUquadric gluNewQuadric()
		{
			return new GLUquadric();
		}

		public static void gluDeleteQuadric(GLUquadric quad) { }

		public static void gluCylinder(GLUquadric quad, double baseRadius, double topRadius, double height, int slices, int stacks) { }
		public static void gluDisk(GLUquadric quad, double innerRadius, double outerRadius, int slices, int loops) { }
		public static void gluSphere(GLUquadric quad, double radius, int slices, int stacks) { }

		/// <summary>
		/// Real GLU scales the image to power-of-two sizes and uploads every mipmap level down to
		/// 1x1. This stub passes on only level 0, unscaled.
		/// </summary>
		public static int gluBuild2DMipmaps(int target, int internalFormat, int width, int height, int format, int type, object data)
		{
			// Records the level-0 size of the bound texture like glTexImage2D; returns 0 (success).
			Gl.glTexImage2D(target, 0, internalFormat, width, height, 0, format, type, data);
			return 0;
		}

		public static string gluErrorString(int errorCode)
		{
			switch (errorCode)
			{
				case Gl.GL_NO_ERROR: return "no error";
				case Gl.GL_INVALID_ENUM: return "invalid enumerant";
				case Gl.GL_INVALID_VALUE: return "invalid value";
				case Gl.GL_INVALID_OPERATION: return "invalid operation";
				case Gl.GL_STACK_OVERFLOW: return "stack overflow";
				case Gl.GL_STACK_UNDERFLOW: return "stack underflow";
				case 0x0505: return "out of memory";
			}
			// GLU's own error codes give null in this stub, whereas real GLU returns a message for
			// them.
			return null;
		}

		public static void gluPerspective(double fovy, double aspect, double zNear, double zFar)
		{
			double radians = fovy / 2.0 * Math.PI / 180.0;
			double deltaZ = zFar - zNear;
			double sine = Math.Sin(radians);
			if (deltaZ == 0.0 || sine == 0.0 || aspect == 0.0)
			{
				return;
			}
			double cotangent = Math.Cos(radians) / sine;
			double[] m = new double[16];
			m[0] = cotangent / aspect;
			m[5] = cotangent;
			m[10] = -(zFar + zNear) / deltaZ;
			m[11] = -1.0;
			m[14] = -2.0 * zNear * zFar / deltaZ;
			Gl.glMultMatrixd(m);
		}

		public static void gluLookAt(double eyeX, double eyeY, double eyeZ, double centerX, double centerY, double centerZ, double upX, double upY, double upZ)
		{
			double[] f = Normalize(new double[] { centerX - eyeX, centerY - eyeY, centerZ - eyeZ });
			double[] s = Normalize(Cross(f, new double[] { upX, upY, upZ }));
			double[] u = Cross(s, f);
			double[] m = new double[16];
			m[0] = s[0]; m[4] = s[1]; m[8] = s[2];
			m[1] = u[0]; m[5] = u[1]; m[9] = u[2];
			m[2] = -f[0]; m[6] = -f[1]; m[10] = -f[2];
			m[15] = 1.0;
			Gl.glMultMatrixd(m);
			Gl.glTranslated(-eyeX, -eyeY, -eyeZ);
		}

		public static void gluPickMatrix(double x, double y, double deltaX, double deltaY, int[] viewport)
		{
			if (deltaX <= 0 || deltaY <= 0)
			{
				return;
			}
			Gl.glTranslated((viewport[2] - 2 * (x - viewport[0])) / deltaX, (viewport[3] - 2 * (y - viewport[1])) / deltaY, 0);
			Gl.glScaled(viewport[2] / deltaX, viewport[3] / deltaY, 1.0);
		}

		/// <summary>
		/// Maps window coordinates back to object coordinates through the inverse of
		/// projection * modelview. Returns GL_FALSE when the matrix cannot be inverted.
		/// </summary>
		public static int gluUnProject(double winX, double winY, double winZ, double[] modelMatrix, double[] projMatrix, int[] viewport, out double objX, out double objY, out double objZ)
		{
			objX = objY = objZ = 0.0;
			double[] final = new double[16];
			for (int col = 0; col < 4; col++)
			{
				for (int row = 0; row < 4; row++)
				{
					double sum = 0.0;
					for (int k = 0; k < 4; k++)
					{
						sum += projMatrix[k * 4 + row] * modelMatrix[col * 4 + k];
					}
					final[col * 4 + row] = sum;
				}
			}
			double[] inverse = Invert(final);
			if (inverse == null)
			{
				return Gl.GL_FALSE;
			}
			double[] v = new double[]
			{
				(winX - viewport[0]) / viewport[2] * 2.0 - 1.0,
				(winY - viewport[1]) / viewport[3] * 2.0 - 1.0,
				winZ * 2.0 - 1.0,
				1.0
			};
			double[] o = new double[4];
			for (int row = 0; row < 4; row++)
			{
				o[row] = inverse[row] * v[0] + inverse[4 + row] * v[1] + inverse[8 + row] * v[2] + inverse[12 + row] * v[3];
			}
			if (o[3] == 0.0)
			{
				return Gl.GL_FALSE;
			}
			objX = o[0] / o[3];
			objY = o[1] / o[3];
			objZ = o[2] / o[3];
			return Gl.GL_TRUE;
		}

		private static double[] Cross(double[] a, double[] b)
		{
			return new double[] { a[1] * b[2] - a[2] * b[1], a[2] * b[0] - a[0] * b[2], a[0] * b[1] - a[1] * b[0] };
		}

		private static double[] Normalize(double[] v)
		{
			double len = Math.Sqrt(v[0] * v[0] + v[1] * v[1] + v[2] * v[2]);
			return len == 0.0 ? v : new double[] { v[0] / len, v[1] / len, v[2] / len };
		}

		/// <summary>Inverse of a 4x4 matrix by Gauss-Jordan elimination with partial pivoting.</summary>
		private static double[] Invert(double[] m)
		{
			double[,] a = new double[4, 8];
			for (int r = 0; r < 4; r++)
			{
				for (int c = 0; c < 4; c++)
				{
					a[r, c] = m[c * 4 + r];
				}
				a[r, 4 + r] = 1.0;
			}
			for (int c = 0; c < 4; c++)
			{
				int pivot = c;
				for (int r = c + 1; r < 4; r++)
				{
					if (Math.Abs(a[r, c]) > Math.Abs(a[pivot, c])) pivot = r;
				}
				if (a[pivot, c] == 0.0)
				{
					return null;
				}
				for (int k = 0; k < 8; k++)
				{
					double t = a[c, k]; a[c, k] = a[pivot, k]; a[pivot, k] = t;
				}
				double p = a[c, c];
				for (int k = 0; k < 8; k++) a[c, k] /= p;
				for (int r = 0; r < 4; r++)
				{
					if (r == c) continue;
					double f = a[r, c];
					if (f == 0.0) continue;
					for (int k = 0; k < 8; k++) a[r, k] -= f * a[c, k];
				}
			}
			double[] result = new double[16];
			for (int r = 0; r < 4; r++)
			{
				for (int c = 0; c < 4; c++)
				{
					result[c * 4 + r] = a[r, 4 + c];
				}
			}
			return result;
		}
	}
}
