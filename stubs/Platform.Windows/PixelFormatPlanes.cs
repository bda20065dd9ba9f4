// Stand-in for the GDI binding's layer-plane values (Platform.Windows), real Win32 values.
namespace Platform.Windows
{
	public static class PixelFormatPlanes
	{
		public const int PFD_MAIN_PLANE = 0;
	}
}
