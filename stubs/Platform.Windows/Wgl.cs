// Stand-in for the WGL binding (Tao-style Platform.Windows.Wgl, opengl32.dll): contexts are handles
// the stand-in hands out, wglMakeCurrent/wglGetCurrent* keep the current device context and context
// consistent, and two pixel formats are described: 1 (double-buffered RGBA, 24-bit depth, 8-bit
// stencil) and 2 (the same with 4x multisampling, found through wglChoosePixelFormatARB). Font
// lists and buffer swaps draw nothing, as the OpenGL stand-in does not render; wglUseFontOutlines
// does return the glyph metrics of the selected font, measured with System.Drawing.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;

namespace Platform.Windows
{
	public static class Wgl
	{
		internal const int PixelFormatCount = 2;
		private const string Extensions = "WGL_ARB_extensions_string WGL_EXT_extensions_string WGL_ARB_pixel_format WGL_ARB_multisample WGL_EXT_swap_control";

		private static long lastHandle = 0x3000;
		private static readonly HashSet<IntPtr> contexts = new HashSet<IntPtr>();
		private static readonly Dictionary<string, IntPtr> procAddresses = new Dictionary<string, IntPtr>();
		private static IntPtr currentDC;
		private static IntPtr currentContext;
		private static HashSet<string> extensions;

		public static IntPtr wglCreateContext(IntPtr hdc)
		{
			if (hdc == IntPtr.Zero)
			{
				return IntPtr.Zero;
			}
			IntPtr context = new IntPtr(++lastHandle);
			contexts.Add(context);
			return context;
		}

		public static bool wglDeleteContext(IntPtr hglrc)
		{
			if (hglrc == currentContext)
			{
				currentContext = IntPtr.Zero;
				currentDC = IntPtr.Zero;
			}
			return contexts.Remove(hglrc);
		}

		public static bool wglMakeCurrent(IntPtr hdc, IntPtr hglrc)
		{
			if (hglrc == IntPtr.Zero)
			{
				currentContext = IntPtr.Zero;
				currentDC = IntPtr.Zero;
				return true;
			}
			if (hdc == IntPtr.Zero || !contexts.Contains(hglrc))
			{
				return false;
			}
			currentDC = hdc;
			currentContext = hglrc;
			return true;
		}

		public static IntPtr wglGetCurrentDC()
		{
			return currentDC;
		}

		public static IntPtr wglGetCurrentContext()
		{
			return currentContext;
		}

		public static int wglChoosePixelFormat(IntPtr hdc, ref Gdi.PIXELFORMATDESCRIPTOR pfd)
		{
			return Gdi.ChoosePixelFormat(hdc, ref pfd);
		}

		/// <summary>Fills pfd with the description of the format and returns the number of formats.</summary>
		public static int wglDescribePixelFormat(IntPtr hdc, int format, int size, ref Gdi.PIXELFORMATDESCRIPTOR pfd)
		{
			if (hdc == IntPtr.Zero || format < 1 || format > PixelFormatCount)
			{
				return 0;
			}
			pfd = new Gdi.PIXELFORMATDESCRIPTOR();
			pfd.nSize = 40;
			pfd.nVersion = 1;
			pfd.dwFlags = PixelFormatDescriptorFlags.PFD_DRAW_TO_WINDOW | PixelFormatDescriptorFlags.PFD_SUPPORT_OPENGL | PixelFormatDescriptorFlags.PFD_DOUBLEBUFFER;
			pfd.iPixelType = (byte)PixelType.PFD_TYPE_RGBA;
			pfd.cColorBits = 32;
			pfd.cRedBits = 8; pfd.cRedShift = 16;
			pfd.cGreenBits = 8; pfd.cGreenShift = 8;
			pfd.cBlueBits = 8; pfd.cBlueShift = 0;
			pfd.cAlphaBits = 8; pfd.cAlphaShift = 24;
			pfd.cAccumBits = 64;
			pfd.cAccumRedBits = 16; pfd.cAccumGreenBits = 16; pfd.cAccumBlueBits = 16; pfd.cAccumAlphaBits = 16;
			pfd.cDepthBits = 24;
			pfd.cStencilBits = 8;
			pfd.iLayerType = (byte)PixelFormatPlanes.PFD_MAIN_PLANE;
			return PixelFormatCount;
		}

		/// <summary>
		/// Reads the attribute pairs (ended by 0) and returns format 2 when sample buffers are asked
		/// for, format 1 otherwise; no format matches more than 32 colour, 8 alpha, 24 depth, 8
		/// stencil bits or 4 samples.
		/// </summary>
		public static bool wglChoosePixelFormatARB(IntPtr hdc, int[] attribIList, float[] attribFList, int maxFormats, int[] formats, int[] numFormats)
		{
			if (hdc == IntPtr.Zero)
			{
				return false;
			}
			bool matches = true;
			bool multisample = false;
			for (int i = 0; attribIList != null && i + 1 < attribIList.Length && attribIList[i] != 0; i += 2)
			{
				int value = attribIList[i + 1];
				switch (attribIList[i])
				{
					case WGL_ARB_pbuffer.WGL_COLOR_BITS_ARB: matches &= value <= 32; break;
					case WGL_ARB_pbuffer.WGL_ALPHA_BITS_ARB: matches &= value <= 8; break;
					case WGL_ARB_pbuffer.WGL_DEPTH_BITS_ARB: matches &= value <= 24; break;
					case WGL_ARB_pbuffer.WGL_STENCIL_BITS_ARB: matches &= value <= 8; break;
					case WGL_ARB_pbuffer.WGL_SAMPLES_ARB: matches &= value <= 4; break;
					case WGL_ARB_pbuffer.WGL_SAMPLE_BUFFERS_ARB: multisample = value != 0; break;
				}
			}
			int count = matches && maxFormats > 0 ? 1 : 0;
			if (count > 0)
			{
				formats[0] = multisample ? 2 : 1;
			}
			numFormats[0] = count;
			return true;
		}

		public static bool wglSwapBuffers(IntPtr hdc)
		{
			return hdc != IntPtr.Zero;
		}

		/// <summary>Reads the WGL extension list of the current context again.</summary>
		public static void ReloadFunctions()
		{
			extensions = new HashSet<string>(Extensions.Split(' '));
		}

		public static bool IsExtensionSupported(string extension)
		{
			if (extensions == null)
			{
				ReloadFunctions();
			}
			return extension != null && extensions.Contains(extension);
		}

		public static string wglGetExtensionsStringEXT()
		{
			return Extensions;
		}

		/// <summary>Hands out one non-zero address per entry point name while a context is current.</summary>
		public static IntPtr wglGetProcAddress(string name)
		{
			if (currentContext == IntPtr.Zero || string.IsNullOrEmpty(name))
			{
				return IntPtr.Zero;
			}
			IntPtr address;
			if (!procAddresses.TryGetValue(name, out address))
			{
				address = new IntPtr(0x100000 + procAddresses.Count * 16);
				procAddresses[name] = address;
			}
			return address;
		}

		public static bool wglUseFontBitmapsA(IntPtr hdc, int first, int count, int listBase)
		{
			return hdc != IntPtr.Zero && count >= 0;
		}

		public static bool wglUseFontBitmapsW(IntPtr hdc, int first, int count, int listBase)
		{
			return hdc != IntPtr.Zero && count >= 0;
		}

		/// <summary>
		/// Fills glyphMetrics (Win32 GLYPHMETRICSFLOAT records: black box X/Y, glyph origin X/Y,
		/// cell increment X/Y) for the characters first..first+count-1 of the font selected into
		/// the device context, in units of the font's em height, as the outline lists are.
		/// </summary>
		public static bool wglUseFontOutlinesA(IntPtr hdc, int first, int count, int listBase, float deviation, float extrusion, int format, Array glyphMetrics)
		{
			if (hdc == IntPtr.Zero || count < 0)
			{
				return false;
			}
			if (glyphMetrics == null)
			{
				return true;
			}
			Tuple<string, FontStyle> font = Gdi.SelectedFont(hdc);
			FontStyle style = font != null ? font.Item2 : FontStyle.Regular;
			FontFamily family;
			try
			{
				family = new FontFamily(font != null ? font.Item1 : "Arial");
			}
			catch (ArgumentException)
			{
				// As GDI does for an unknown face name, a substitute face is used.
				family = FontFamily.GenericSansSerif;
			}
			if (!family.IsStyleAvailable(style))
			{
				style = FontStyle.Regular;
			}
			const float em = 100f;
			float baseline = em * family.GetCellAscent(style) / family.GetEmHeight(style);
			int n = Math.Min(count, glyphMetrics.Length);
			float[] values = new float[n * 6];
			using (Bitmap bitmap = new Bitmap(1, 1))
			using (Graphics graphics = Graphics.FromImage(bitmap))
			using (Font measureFont = new Font(family, em, style, GraphicsUnit.Pixel))
			{
				for (int i = 0; i < n; i++)
				{
					string text = ((char)(first + i)).ToString();
					RectangleF box = RectangleF.Empty;
					using (GraphicsPath path = new GraphicsPath())
					{
						path.AddString(text, family, (int)style, em, PointF.Empty, StringFormat.GenericTypographic);
						if (path.PointCount > 0)
						{
							box = path.GetBounds();
						}
					}
					float advance = graphics.MeasureString(text, measureFont, PointF.Empty, StringFormat.GenericTypographic).Width;
					values[i * 6 + 0] = box.Width / em;
					values[i * 6 + 1] = box.Height / em;
					values[i * 6 + 2] = box.Left / em;
					values[i * 6 + 3] = box.IsEmpty ? 0f : (baseline - box.Top) / em;
					values[i * 6 + 4] = advance / em;
					values[i * 6 + 5] = 0f;
				}
			}
			GCHandle handle = GCHandle.Alloc(glyphMetrics, GCHandleType.Pinned);
			try
			{
				Marshal.Copy(values, 0, handle.AddrOfPinnedObject(), values.Length);
			}
			finally
			{
				handle.Free();
			}
			return true;
		}
	}
}
