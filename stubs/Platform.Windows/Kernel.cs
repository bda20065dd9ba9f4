// Stand-in for the kernel32 binding (Tao-style Platform.Windows.Kernel): the working-set request
// is accepted for a valid process handle; nothing is trimmed.
using System;

namespace Platform.Windows
{
	public static class Kernel
	{
		public static bool SetProcessWorkingSetSize(IntPtr process, int minimumWorkingSetSize, int maximumWorkingSetSize)
		{
			return process != IntPtr.Zero;
		}
	}
}
