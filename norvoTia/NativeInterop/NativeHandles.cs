/*
 * Holds three native handle pointers for interop, each starting as IntPtr.Zero so an unset handle
 * can be told apart.
 */
using System;

namespace NativeInterop
{
    class NativeHandles
    {
        internal IntPtr firstHandle;
        internal IntPtr secondHandle;
        internal IntPtr thirdHandle;
    #region constructor
        internal NativeHandles()
        {
            firstHandle = IntPtr.Zero;
            secondHandle = IntPtr.Zero;
            thirdHandle = IntPtr.Zero;
        }
    #endregion
    }
}
