// Stand-in for the OpenGL binding (Tao-style OpenGl.Gl) and the driver behind it. Nothing is
// rendered: drawing calls draw nothing. What the library reads back is kept consistent with what
// it set: the viewport, the matrix mode and the modelview/projection/texture matrix stacks
// (column-major, as in OpenGL), enable state, names handed out by glGen*, the error flag, the
// pixel-store alignment, and glReadPixels/glGetTexImage return the frame as glClear would have
// left it (the colour set by glClearColor, depth 1, stencil 0).
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace OpenGl
{
	public static partial class Gl
	{
		private const int GL_MATRIX_MODE = 0x0BA0;
		private const int MaxStackDepth = 32;
		private const int MaxTextureSize = 8192;
		private const int MaxViewportSize = 16384;

		private static int matrixMode = GL_MODELVIEW;
		private static readonly Dictionary<int, List<double[]>> matrixStacks = new Dictionary<int, List<double[]>>
		{
			{ GL_MODELVIEW, new List<double[]> { Identity() } },
			{ GL_PROJECTION, new List<double[]> { Identity() } },
			{ GL_TEXTURE, new List<double[]> { Identity() } },
		};
		/// <summary>
		/// The viewport starts as all zeros here, whereas OpenGL sets it to the window size when
		/// the context is first made current.
		/// </summary>
		private static readonly int[] viewport = new int[4];
		private static readonly int[] scissorBox = new int[4];
		private static readonly HashSet<int> enabled = new HashSet<int> { GL_DITHER, GL_MULTISAMPLE };
		private static readonly HashSet<int> clientStates = new HashSet<int>();
		private static readonly float[] clearColor = new float[4];
		private static int clearStencil;
		private static int packAlignment = 4;
		private static int unpackAlignment = 4;
		private static int errorFlag = GL_NO_ERROR;
		private static int listBase;
		private static readonly Stack<int> attribStack = new Stack<int>();
		private static int lastName;
		private static int lastList;
		private static readonly Dictionary<int, int> boundTextures = new Dictionary<int, int>();
		private static readonly Dictionary<int, int[]> textureSizes = new Dictionary<int, int[]>();
		private static readonly Dictionary<string, int> shaderLocations = new Dictionary<string, int>();
		private static HashSet<string> extensions;

		private const string Vendor = "norvoTia.Stubs";
		private const string Renderer = "OpenGL stand-in (no rendering)";
		private const string Version = "2.1.0 stand-in";
		private const string Extensions = "GL_ARB_multitexture GL_ARB_texture_cube_map GL_ARB_depth_texture GL_ARB_shadow " +
			"GL_ARB_vertex_buffer_object GL_ARB_shader_objects GL_ARB_vertex_shader GL_ARB_fragment_shader " +
			"GL_ARB_shading_language_100 GL_ARB_texture_non_power_of_two GL_ARB_multisample GL_EXT_bgra " +
			"GL_EXT_framebuffer_object GL_EXT_packed_depth_stencil GL_SGIS_generate_mipmap";

		// ---- state kept for read-back ----

		private static double[] Identity()
		{
			return new double[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 };
		}

		private static List<double[]> CurrentStack
		{
			get { return matrixStacks[matrixMode]; }
		}

		private static double[] CurrentMatrix
		{
			get { List<double[]> stack = CurrentStack; return stack[stack.Count - 1]; }
		}

		private static void SetError(int code)
		{
			// As in OpenGL, the first error is kept until glGetError reads it.
			if (errorFlag == GL_NO_ERROR)
			{
				errorFlag = code;
			}
		}

		/// <summary>Multiplies the current matrix on the right by m (column-major).</summary>
		private static void Multiply(double[] m)
		{
			double[] c = CurrentMatrix;
			double[] r = new double[16];
			for (int col = 0; col < 4; col++)
			{
				for (int row = 0; row < 4; row++)
				{
					double sum = 0.0;
					for (int k = 0; k < 4; k++)
					{
						sum += c[k * 4 + row] * m[col * 4 + k];
					}
					r[col * 4 + row] = sum;
				}
			}
			Array.Copy(r, c, 16);
		}

		private static int Components(int format)
		{
			switch (format)
			{
				case GL_DEPTH_COMPONENT:
				case GL_STENCIL_INDEX:
					return 1;
				case GL_RGB:
				case GL_BGR_EXT:
				case GL_RGB16:
					return 3;
				default:
					return 4;
			}
		}

		private static int TypeSize(int type)
		{
			switch (type)
			{
				case GL_UNSIGNED_BYTE: return 1;
				case GL_UNSIGNED_SHORT: return 2;
				default: return 4;
			}
		}

		/// <summary>
		/// Builds w x h pixels of a cleared frame in the given format and type, rows padded to the
		/// pack alignment, and copies them to the destination (a primitive array or an IntPtr).
		/// </summary>
		private static void WriteClearedPixels(int width, int height, int format, int type, object destination)
		{
			if (width <= 0 || height <= 0 || destination == null)
			{
				return;
			}
			float[] value;
			switch (format)
			{
				case GL_DEPTH_COMPONENT: value = new float[] { 1f }; break;
				case GL_STENCIL_INDEX: value = new float[] { clearStencil }; break;
				case GL_BGR_EXT: value = new float[] { clearColor[2], clearColor[1], clearColor[0] }; break;
				case GL_BGRA: value = new float[] { clearColor[2], clearColor[1], clearColor[0], clearColor[3] }; break;
				case GL_RGB:
				case GL_RGB16: value = new float[] { clearColor[0], clearColor[1], clearColor[2] }; break;
				default: value = (float[])clearColor.Clone(); break;
			}
			int size = TypeSize(type);
			byte[] pixel = new byte[value.Length * size];
			for (int i = 0; i < value.Length; i++)
			{
				byte[] b;
				float v = format == GL_STENCIL_INDEX ? value[i] : Math.Max(0f, Math.Min(1f, value[i]));
				switch (type)
				{
					case GL_UNSIGNED_BYTE: b = new byte[] { (byte)Math.Round(v * (format == GL_STENCIL_INDEX ? 1 : 255)) }; break;
					case GL_UNSIGNED_SHORT: b = BitConverter.GetBytes((ushort)Math.Round(v * (format == GL_STENCIL_INDEX ? 1 : 65535))); break;
					case GL_UNSIGNED_INT: b = BitConverter.GetBytes((uint)Math.Round(v * (format == GL_STENCIL_INDEX ? 1.0 : 4294967295.0))); break;
					default: b = BitConverter.GetBytes(v); break;
				}
				Array.Copy(b, 0, pixel, i * size, size);
			}
			int rowBytes = width * pixel.Length;
			int stride = (rowBytes + packAlignment - 1) / packAlignment * packAlignment;
			byte[] data = new byte[stride * (height - 1) + rowBytes];
			for (int y = 0; y < height; y++)
			{
				for (int x = 0; x < width; x++)
				{
					Array.Copy(pixel, 0, data, y * stride + x * pixel.Length, pixel.Length);
				}
			}
			if (destination is IntPtr)
			{
				IntPtr p = (IntPtr)destination;
				if (p != IntPtr.Zero)
				{
					Marshal.Copy(data, 0, p, data.Length);
				}
			}
			else if (destination is Array)
			{
				Array array = (Array)destination;
				Buffer.BlockCopy(data, 0, array, 0, Math.Min(data.Length, Buffer.ByteLength(array)));
			}
		}

		private static int NewName()
		{
			return ++lastName;
		}

		// ---- strings and extensions ----

		public static string glGetString(int name)
		{
			switch (name)
			{
				case GL_VENDOR: return Vendor;
				case GL_RENDERER: return Renderer;
				case GL_VERSION: return Version;
				case GL_EXTENSIONS: return Extensions;
			}
			SetError(GL_INVALID_ENUM);
			return null;
		}

		/// <summary>Reads the extension list of the current context again.</summary>
		public static void ReloadFunctions()
		{
			extensions = new HashSet<string>(glGetString(GL_EXTENSIONS).Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
		}

		public static bool IsExtensionSupported(string extension)
		{
			if (extensions == null)
			{
				ReloadFunctions();
			}
			return extension != null && extensions.Contains(extension);
		}

		public static int glGetError()
		{
			int e = errorFlag;
			errorFlag = GL_NO_ERROR;
			return e;
		}

		// ---- enable state ----

		public static void glEnable(int cap) { enabled.Add(cap); }
		/// <summary>
		/// Any capability is accepted here and by glEnable without raising GL_INVALID_ENUM, which
		/// OpenGL sets for a capability it does not know.
		/// </summary>
		public static void glDisable(int cap) { enabled.Remove(cap); }
		public static void glEnableClientState(int array) { clientStates.Add(array); }
		public static void glDisableClientState(int array) { clientStates.Remove(array); }

		// ---- viewport, matrices ----

		public static void glViewport(int x, int y, int width, int height)
		{
			if (width < 0 || height < 0)
			{
				SetError(GL_INVALID_VALUE);
				return;
			}
			viewport[0] = x; viewport[1] = y;
			viewport[2] = Math.Min(width, MaxViewportSize); viewport[3] = Math.Min(height, MaxViewportSize);
		}

		public static void glScissor(int x, int y, int width, int height)
		{
			if (width < 0 || height < 0)
			{
				SetError(GL_INVALID_VALUE);
				return;
			}
			scissorBox[0] = x; scissorBox[1] = y; scissorBox[2] = width; scissorBox[3] = height;
		}

		public static void glMatrixMode(int mode)
		{
			if (!matrixStacks.ContainsKey(mode))
			{
				SetError(GL_INVALID_ENUM);
				return;
			}
			matrixMode = mode;
		}

		public static void glLoadIdentity()
		{
			Array.Copy(Identity(), CurrentMatrix, 16);
		}

		public static void glLoadMatrixd(double[] m)
		{
			Array.Copy(m, CurrentMatrix, 16);
		}

		public static void glLoadMatrixf(float[] m)
		{
			double[] c = CurrentMatrix;
			for (int i = 0; i < 16; i++) c[i] = m[i];
		}

		public static void glMultMatrixd(double[] m)
		{
			Multiply(m);
		}

		public static void glPushMatrix()
		{
			List<double[]> stack = CurrentStack;
			if (stack.Count >= MaxStackDepth)
			{
				SetError(GL_STACK_OVERFLOW);
				return;
			}
			stack.Add((double[])stack[stack.Count - 1].Clone());
		}

		public static void glPopMatrix()
		{
			List<double[]> stack = CurrentStack;
			if (stack.Count <= 1)
			{
				SetError(GL_STACK_UNDERFLOW);
				return;
			}
			stack.RemoveAt(stack.Count - 1);
		}

		public static void glTranslated(double x, double y, double z)
		{
			double[] m = Identity();
			m[12] = x; m[13] = y; m[14] = z;
			Multiply(m);
		}

		public static void glTranslatef(float x, float y, float z)
		{
			glTranslated(x, y, z);
		}

		public static void glScaled(double x, double y, double z)
		{
			double[] m = Identity();
			m[0] = x; m[5] = y; m[10] = z;
			Multiply(m);
		}

		public static void glRotated(double angle, double x, double y, double z)
		{
			double len = Math.Sqrt(x * x + y * y + z * z);
			if (len == 0.0)
			{
				return;
			}
			x /= len; y /= len; z /= len;
			double a = angle * Math.PI / 180.0;
			double c = Math.Cos(a), s = Math.Sin(a), t = 1.0 - c;
			double[] m = Identity();
			m[0] = x * x * t + c; m[4] = x * y * t - z * s; m[8] = x * z * t + y * s;
			m[1] = y * x * t + z * s; m[5] = y * y * t + c; m[9] = y * z * t - x * s;
			m[2] = x * z * t - y * s; m[6] = y * z * t + x * s; m[10] = z * z * t + c;
			Multiply(m);
		}

		public static void glRotatef(float angle, float x, float y, float z)
		{
			glRotated(angle, x, y, z);
		}

		public static void glFrustum(double left, double right, double bottom, double top, double zNear, double zFar)
		{
			if (zNear <= 0 || zFar <= 0 || left == right || bottom == top || zNear == zFar)
			{
				SetError(GL_INVALID_VALUE);
				return;
			}
			double[] m = new double[16];
			m[0] = 2 * zNear / (right - left);
			m[5] = 2 * zNear / (top - bottom);
			m[8] = (right + left) / (right - left);
			m[9] = (top + bottom) / (top - bottom);
			m[10] = -(zFar + zNear) / (zFar - zNear);
			m[11] = -1;
			m[14] = -2 * zFar * zNear / (zFar - zNear);
			Multiply(m);
		}

		// ---- queries ----

		public static void glGetDoublev(int pname, double[] values)
		{
			// Only the modelview and projection matrices and the viewport are answered; every
			// other name sets GL_INVALID_ENUM, where OpenGL answers any queryable state, the
			// texture matrix and matrix mode included.
			switch (pname)
			{
				case GL_MODELVIEW_MATRIX:
				case GL_PROJECTION_MATRIX:
					List<double[]> stack = matrixStacks[pname == GL_MODELVIEW_MATRIX ? GL_MODELVIEW : GL_PROJECTION];
					Array.Copy(stack[stack.Count - 1], values, 16);
					return;
				case GL_VIEWPORT:
					for (int i = 0; i < 4; i++) values[i] = viewport[i];
					return;
			}
			SetError(GL_INVALID_ENUM);
		}

		public static void glGetFloatv(int pname, float[] values)
		{
			double[] d = new double[16];
			glGetDoublev(pname, d);
			// Up to 16 values are copied whatever the query, so after the four viewport values,
			// and for a name that raised GL_INVALID_ENUM, zeros are written, where OpenGL writes
			// only the values the query has.
			for (int i = 0; i < values.Length && i < 16; i++) values[i] = (float)d[i];
		}

		public static void glGetIntegerv(int pname, int[] values)
		{
			switch (pname)
			{
				case GL_VIEWPORT: Array.Copy(viewport, values, 4); return;
				case GL_MAX_TEXTURE_SIZE:
				// A fixed 8192 is returned for both limits, where OpenGL reports the limits of the
				// implementation.
				case GL_MAX_RENDERBUFFER_SIZE_EXT: values[0] = MaxTextureSize; return;
				case GL_PACK_ALIGNMENT: values[0] = packAlignment; return;
				case GL_UNPACK_ALIGNMENT: values[0] = unpackAlignment; return;
				case GL_MATRIX_MODE: values[0] = matrixMode; return;
			}
			// Any name not listed sets GL_INVALID_ENUM here, while OpenGL returns a value for
			// every integer state.
			SetError(GL_INVALID_ENUM);
		}

		public static void glGetIntegerv(int pname, out int value)
		{
			int[] v = new int[4];
			glGetIntegerv(pname, v);
			value = v[0];
		}

		// ---- pixels ----

		public static void glPixelStorei(int pname, int param)
		{
			// The 1, 2, 4, 8 check is applied to every name, and names other than the two
			// alignments are then ignored; OpenGL takes other pixel-store names, such as row
			// lengths, with their own value ranges.
			if (param != 1 && param != 2 && param != 4 && param != 8)
			{
				SetError(GL_INVALID_VALUE);
				return;
			}
			if (pname == GL_PACK_ALIGNMENT) packAlignment = param;
			else if (pname == GL_UNPACK_ALIGNMENT) unpackAlignment = param;
		}

		public static void glClearColor(float red, float green, float blue, float alpha)
		{
			clearColor[0] = Math.Max(0f, Math.Min(1f, red));
			clearColor[1] = Math.Max(0f, Math.Min(1f, green));
			clearColor[2] = Math.Max(0f, Math.Min(1f, blue));
			clearColor[3] = Math.Max(0f, Math.Min(1f, alpha));
		}

		public static void glClearStencil(int s) { clearStencil = s; }

		public static void glReadPixels(int x, int y, int width, int height, int format, int type, object pixels)
		{
			// x and y are ignored, and an IntPtr.Zero destination receives nothing.
			WriteClearedPixels(width, height, format, type, pixels);
		}

		public static void glGetTexImage(int target, int level, int format, int type, object pixels)
		{
			int name;
			int[] size;
			// Nothing is written unless the bound texture got a size from a level 0 glTexImage2D
			// or glCopyTexImage2D; the bytes are never the texels that were uploaded, unlike
			// OpenGL, which returns the stored image.
			if (boundTextures.TryGetValue(target, out name) && textureSizes.TryGetValue(name, out size))
			{
				WriteClearedPixels(Math.Max(1, size[0] >> level), Math.Max(1, size[1] >> level), format, type, pixels);
			}
		}

		// ---- names: textures, lists, buffers, shader objects ----

		public static void glGenTextures(int n, int[] textures)
		{
			for (int i = 0; i < n; i++) textures[i] = NewName();
		}

		public static void glGenTextures(int n, out int texture)
		{
			texture = NewName();
		}

		public static void glDeleteTextures(int n, int[] textures)
		{
			// Deleting leaves boundTextures unchanged, whereas OpenGL reverts a binding to texture
			// 0 when its texture is deleted; here the binding stays, and glGetTexImage then writes
			// nothing for that target.
			for (int i = 0; i < n; i++) textureSizes.Remove(textures[i]);
		}

		public static void glDeleteTextures(int n, ref int texture)
		{
			textureSizes.Remove(texture);
		}

		public static void glBindTexture(int target, int texture)
		{
			boundTextures[target] = texture;
		}

		private static void RecordTextureSize(int target, int width, int height)
		{
			int name;
			if (boundTextures.TryGetValue(target, out name) && name != 0)
			{
				textureSizes[name] = new int[] { width, height };
			}
		}

		public static void glTexImage2D(int target, int level, int internalformat, int width, int height, int border, int format, int type, object pixels)
		{
			// Only the level 0 width and height are kept; the pixels, formats and border are
			// ignored, unlike OpenGL, which stores the image.
			if (level == 0) RecordTextureSize(target, width, height);
		}

		public static void glCopyTexImage2D(int target, int level, int internalformat, int x, int y, int width, int height, int border)
		{
			if (level == 0) RecordTextureSize(target, width, height);
		}

		public static int glGenLists(int range)
		{
			if (range < 0)
			{
				SetError(GL_INVALID_VALUE);
				return 0;
			}
			int first = lastList + 1;
			lastList += range;
			return range == 0 ? 0 : first;
		}

		public static void glGenFramebuffersEXT(int n, out int framebuffer) { framebuffer = NewName(); }
		public static void glGenRenderbuffersEXT(int n, out int renderbuffer) { renderbuffer = NewName(); }
		public static void glGenBuffersARB(int n, out int buffer) { buffer = NewName(); }
		public static void glDeleteFramebuffersEXT(int n, ref int framebuffer) { }
		public static void glDeleteRenderbuffersEXT(int n, ref int renderbuffer) { }
		/// <summary>
		/// Always reports complete, whatever is attached, where OpenGL checks the attachments of
		/// the bound framebuffer.
		/// </summary>
		public static int glCheckFramebufferStatusEXT(int target) { return GL_FRAMEBUFFER_COMPLETE_EXT; }

		public static int glCreateProgramObjectARB() { return NewName(); }
		public static int glCreateShaderObjectARB(int shaderType) { return NewName(); }

		public static void glGetObjectParameterivARB(int obj, int pname, out int param)
		{
			// Compile and link always succeed: there is no shader compiler behind the stand-in.
			param = (pname == GL_OBJECT_COMPILE_STATUS_ARB || pname == GL_OBJECT_LINK_STATUS_ARB) ? GL_TRUE : 0;
		}

		/// <summary>
		/// Every program and name pair gets its own location, numbered in the order first asked for
		/// and shared between uniforms and attributes; no name ever gives -1, which OpenGL returns
		/// for a name that is not an active uniform or attribute.
		/// </summary>
		private static int Location(int program, string name)
		{
			string key = program + ":" + name;
			int location;
			if (!shaderLocations.TryGetValue(key, out location))
			{
				location = shaderLocations.Count;
				shaderLocations[key] = location;
			}
			return location;
		}

		public static int glGetUniformLocationARB(int program, string name) { return Location(program, name); }
		public static int glGetAttribLocationARB(int program, string name) { return Location(program, name); }

		// ---- display lists: only the list base is state the library reads back through attrib push/pop ----

		public static void glListBase(int b) { listBase = b; }

		public static void glPushAttrib(int mask)
		{
			// The mask is ignored and only the list base is saved; there is no depth limit, where
			// OpenGL raises GL_STACK_OVERFLOW when the attribute stack is full.
			attribStack.Push(listBase);
		}

		public static void glPopAttrib()
		{
			if (attribStack.Count == 0)
			{
				SetError(GL_STACK_UNDERFLOW);
				return;
			}
			// The list base is restored whatever mask was pushed, while OpenGL restores only the
			// groups named in the pushed mask.
			listBase = attribStack.Pop();
		}

		// ---- calls that only affect rendering: nothing is rendered by the stand-in ----

		public static void glNewList(int list, int mode) { }
		public static void glEndList() { }
		public static void glCallList(int list) { }
		public static void glCallLists(int n, int type, object lists) { }
		public static void glDeleteLists(int list, int range) { }
		public static void glBegin(int mode) { }
		public static void glEnd() { }
		public static void glVertex3d(double x, double y, double z) { }
		public static void glVertex3f(float x, float y, float z) { }
		public static void glVertex3dv(double[] v) { }
		public static void glVertex3dv(ref double v) { }
		public static void glNormal3d(double x, double y, double z) { }
		public static void glTexCoord2d(double s, double t) { }
		public static void glRasterPos3d(double x, double y, double z) { }
		public static void glColor3d(double red, double green, double blue) { }
		public static void glColor3f(float red, float green, float blue) { }
		public static void glColor3fv(float[] v) { }
		public static void glColor4d(double red, double green, double blue, double alpha) { }
		public static void glColor4f(float red, float green, float blue, float alpha) { }
		public static void glColor4fv(float[] v) { }
		public static void glVertexPointer(int size, int type, int stride, object pointer) { }
		public static void glNormalPointer(int type, int stride, object pointer) { }
		public static void glColorPointer(int size, int type, int stride, object pointer) { }
		public static void glTexCoordPointer(int size, int type, int stride, object pointer) { }
		public static void glDrawArrays(int mode, int first, int count) { }
		public static void glDrawElements(int mode, int count, int type, object indices) { }
		public static void glBindBufferARB(int target, int buffer) { }
		public static void glVertexAttribPointer(int index, int size, int type, int normalized, int stride, object pointer) { }
		public static void glVertexAttribPointerARB(int index, int size, int type, int normalized, int stride, object pointer) { }
		public static void glEnableVertexAttribArray(int index) { }
		public static void glDisableVertexAttribArray(int index) { }
		public static void glEnableVertexAttribArrayARB(int index) { }
		public static void glDisableVertexAttribArrayARB(int index) { }
		public static void glClear(int mask) { }
		public static void glAccum(int op, float value) { }
		public static void glFlush() { }
		public static void glFinish() { }
		public static void glDrawBuffer(int mode) { }
		public static void glReadBuffer(int mode) { }
		public static void glColorMask(byte red, byte green, byte blue, byte alpha) { }
		public static void glDepthMask(byte flag) { }
		public static void glDepthFunc(int func) { }
		public static void glBlendFunc(int sfactor, int dfactor) { }
		public static void glAlphaFunc(int func, float reference) { }
		public static void glLogicOp(int opcode) { }
		public static void glCullFace(int mode) { }
		public static void glFrontFace(int mode) { }
		public static void glClipPlane(int plane, double[] equation) { }
		public static void glBufferDataARB(int target, IntPtr size, object data, int usage) { }
		public static void glShadeModel(int mode) { }
		public static void glPolygonMode(int face, int mode) { }
		public static void glPolygonOffset(float factor, float units) { }
		public static void glPolygonStipple(byte[] mask) { }
		public static void glLineStipple(int factor, short pattern) { }
		public static void glLineWidth(float width) { }
		public static void glPointSize(float size) { }
		public static void glHint(int target, int mode) { }
		public static void glStencilFunc(int func, int reference, int mask) { }
		public static void glStencilFunc(int func, int reference, uint mask) { }
		public static void glStencilOp(int fail, int zfail, int zpass) { }
		public static void glLightfv(int light, int pname, float[] values) { }
		public static void glLightModeli(int pname, int param) { }
		public static void glMaterialfv(int face, int pname, float[] values) { }
		public static void glMaterialfv(int face, int pname, ref float value) { }
		public static void glPixelTransferf(int pname, float param) { }
		public static void glTexEnvf(int target, int pname, float param) { }
		public static void glTexGeni(int coord, int pname, int param) { }
		public static void glTexParameteri(int target, int pname, int param) { }
		public static void glTexParameterf(int target, int pname, float param) { }
		public static void glActiveTexture(int texture) { }
		public static void glGenerateMipmapEXT(int target) { }
		public static void glBindFramebufferEXT(int target, int framebuffer) { }
		public static void glBindRenderbufferEXT(int target, int renderbuffer) { }
		public static void glRenderbufferStorageEXT(int target, int internalformat, int width, int height) { }
		public static void glFramebufferRenderbufferEXT(int target, int attachment, int renderbuffertarget, int renderbuffer) { }
		public static void glFramebufferTexture2DEXT(int target, int attachment, int textarget, int texture, int level) { }
		public static void glFramebufferTextureEXT(int target, int attachment, int texture, int level) { }
		public static void glShaderSourceARB(int shader, int count, string[] source, object length) { }
		public static void glCompileShaderARB(int shader) { }
		public static void glAttachObjectARB(int program, int shader) { }
		public static void glLinkProgramARB(int program) { }
		public static void glUseProgramObjectARB(int program) { }
		public static void glDeleteObjectARB(int obj) { }
		public static void glUniform1fARB(int location, float v0) { }
		public static void glUniform2fARB(int location, float v0, float v1) { }
		public static void glUniform1iARB(int location, int v0) { }
		public static void glUniform3f(int location, float v0, float v1, float v2) { }
		public static void glUniformMatrix4fv(int location, int count, int transpose, float[] value) { }
		public static void glUniformMatrix4fvARB(int location, int count, int transpose, float[] value) { }
	}
}
