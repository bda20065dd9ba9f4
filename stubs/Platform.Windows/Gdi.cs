// Stand-in for the GDI binding (Tao-style Platform.Windows.Gdi, gdi32.dll). No window system is
// behind it: fonts and other objects are handles kept in a table, a device context remembers the
// object selected into it and the pixel format set on it, so the library's success paths run.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Platform.Windows
{
	public static class Gdi
	{
		/// <summary>The Win32 PIXELFORMATDESCRIPTOR record (40 bytes).</summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct PIXELFORMATDESCRIPTOR
		{
			public short nSize;
			public short nVersion;
			public int dwFlags;
			public byte iPixelType;
			public byte cColorBits;
			public byte cRedBits;
			public byte cRedShift;
			public byte cGreenBits;
			public byte cGreenShift;
			public byte cBlueBits;
			public byte cBlueShift;
			public byte cAlphaBits;
			public byte cAlphaShift;
			public byte cAccumBits;
			public byte cAccumRedBits;
			public byte cAccumGreenBits;
			public byte cAccumBlueBits;
			public byte cAccumAlphaBits;
			public byte cDepthBits;
			public byte cStencilBits;
			public byte cAuxBuffers;
			public byte iLayerType;
			public byte bReserved;
			public int dwLayerMask;
			public int dwVisibleMask;
			public int dwDamageMask;
		}

		private const long StockFont = 0x2000;
		private static long lastHandle = StockFont;
		private static readonly Dictionary<IntPtr, Tuple<string, FontStyle>> objects = new Dictionary<IntPtr, Tuple<string, FontStyle>>();
		private static readonly Dictionary<IntPtr, IntPtr> selected = new Dictionary<IntPtr, IntPtr>();
		private static readonly Dictionary<IntPtr, int> pixelFormats = new Dictionary<IntPtr, int>();
		private static readonly Dictionary<IntPtr, IntPtr> sections = new Dictionary<IntPtr, IntPtr>();

		public static IntPtr CreateFont(int height, int width, int escapement, int orientation, int weight, bool italic, bool underline, bool strikeOut, int charSet, int outputPrecision, int clipPrecision, int quality, int pitchAndFamily, string faceName)
		{
			IntPtr font = new IntPtr(++lastHandle);
			FontStyle style = (weight >= 600 ? FontStyle.Bold : FontStyle.Regular) | (italic ? FontStyle.Italic : FontStyle.Regular);
			objects[font] = Tuple.Create(faceName, style);
			return font;
		}

		/// <summary>The face name and style of the font selected into the device context (null when none was made here).</summary>
		internal static Tuple<string, FontStyle> SelectedFont(IntPtr hdc)
		{
			IntPtr font;
			Tuple<string, FontStyle> description;
			return selected.TryGetValue(hdc, out font) && objects.TryGetValue(font, out description) ? description : null;
		}

		/// <summary>Selects obj into the device context and returns the object selected before.</summary>
		public static IntPtr SelectObject(IntPtr hdc, IntPtr obj)
		{
			IntPtr previous;
			if (!selected.TryGetValue(hdc, out previous))
			{
				previous = new IntPtr(StockFont);
			}
			selected[hdc] = obj;
			return previous;
		}

		public static bool DeleteObject(IntPtr obj)
		{
			IntPtr bits;
			if (sections.TryGetValue(obj, out bits))
			{
				Marshal.FreeHGlobal(bits);
				return sections.Remove(obj);
			}
			return objects.Remove(obj);
		}

		/// <summary>A bottom-up DIB of width x height pixels at bitCount bits: its rows are padded to four bytes
		/// and its memory, cleared to zero, is handed back in bits.</summary>
		public static IntPtr CreateDIBSection(IntPtr hdc, int width, int height, short bitCount, out IntPtr bits)
		{
			int size = ((width * bitCount + 31) / 32) * 4 * Math.Abs(height);
			bits = Marshal.AllocHGlobal(Math.Max(size, 1));
			Marshal.Copy(new byte[Math.Max(size, 1)], 0, bits, Math.Max(size, 1));
			IntPtr bitmap = new IntPtr(++lastHandle);
			sections[bitmap] = bits;
			return bitmap;
		}

		public static IntPtr CreateCompatibleDC(IntPtr hdc)
		{
			return new IntPtr(++lastHandle);
		}

		public static bool DeleteDC(IntPtr hdc)
		{
			pixelFormats.Remove(hdc);
			return selected.Remove(hdc);
		}

		/// <summary>Format 1 (double-buffered RGBA) matches any descriptor the library asks for.</summary>
		public static int ChoosePixelFormat(IntPtr hdc, ref PIXELFORMATDESCRIPTOR pfd)
		{
			return hdc == IntPtr.Zero ? 0 : 1;
		}

		public static bool SetPixelFormat(IntPtr hdc, int format, ref PIXELFORMATDESCRIPTOR pfd)
		{
			if (hdc == IntPtr.Zero || format < 1 || format > Wgl.PixelFormatCount)
			{
				return false;
			}
			pixelFormats[hdc] = format;
			return true;
		}

		public static bool SwapBuffersFast(IntPtr hdc)
		{
			return hdc != IntPtr.Zero;
		}
	}
}
