// Stand-in for the user32 binding (Tao-style Platform.Windows.User): GetDC hands out a non-zero
// device-context handle per window and ReleaseDC takes it back.
using System;
using System.Collections.Generic;

namespace Platform.Windows
{
	public static class User
	{
		private static long lastHandle = 0x1000;
		private static readonly Dictionary<IntPtr, IntPtr> deviceContexts = new Dictionary<IntPtr, IntPtr>();

		public static IntPtr GetDC(IntPtr hWnd)
		{
			IntPtr hdc = new IntPtr(++lastHandle);
			deviceContexts[hdc] = hWnd;
			return hdc;
		}

		/// <summary>Returns 1 when the device context belonged to the window, 0 otherwise.</summary>
		public static int ReleaseDC(IntPtr hWnd, IntPtr hDC)
		{
			IntPtr owner;
			if (deviceContexts.TryGetValue(hDC, out owner) && owner == hWnd)
			{
				deviceContexts.Remove(hDC);
				return 1;
			}
			return 0;
		}
	}
}
