// Stand-in for the GDI binding's PIXELFORMATDESCRIPTOR flag values (Platform.Windows), real Win32 values.
namespace Platform.Windows
{
	public static class PixelFormatDescriptorFlags
	{
		public const int PFD_DOUBLEBUFFER = 0x00000001;
		public const int PFD_DRAW_TO_WINDOW = 0x00000004;
		public const int PFD_SUPPORT_OPENGL = 0x00000020;
	}
}
