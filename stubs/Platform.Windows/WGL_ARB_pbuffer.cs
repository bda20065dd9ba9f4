// Stand-in for the WGL binding's pixel-format attribute names (Tao-style
// Platform.Windows.WGL_ARB_pbuffer), at their real WGL_ARB_pixel_format/WGL_ARB_multisample values.
namespace Platform.Windows
{
	public static class WGL_ARB_pbuffer
	{
		public const int WGL_DRAW_TO_WINDOW_ARB = 0x2001;
		public const int WGL_ACCELERATION_ARB = 0x2003;
		public const int WGL_SUPPORT_OPENGL_ARB = 0x2010;
		public const int WGL_DOUBLE_BUFFER_ARB = 0x2011;
		public const int WGL_COLOR_BITS_ARB = 0x2014;
		public const int WGL_ALPHA_BITS_ARB = 0x201B;
		public const int WGL_DEPTH_BITS_ARB = 0x2022;
		public const int WGL_STENCIL_BITS_ARB = 0x2023;
		public const int WGL_FULL_ACCELERATION_ARB = 0x2027;
		public const int WGL_SAMPLE_BUFFERS_ARB = 0x2041;
		public const int WGL_SAMPLES_ARB = 0x2042;
	}
}
