// Stand-in for the GDI binding's pixel-type values (Platform.Windows), real Win32 values.
namespace Platform.Windows
{
	public static class PixelType
	{
		public const int PFD_TYPE_RGBA = 0;
	}
}
