/*
 * Declares P/Invoke bindings for a 32-bit process. Two entries in Math32.dll take three or two
 * ANSI strings. The entries in ftglc32.dll work on a font object held by the native side. One of
 * the five *Make functions builds that object from an ANSI string and returns it as an IntPtr
 * handle. That handle is then passed as p0 to the size, depth, metric, bounding-box, render, error
 * and free calls. The static constructor runs LicenseManager.Validate before the class is first
 * used.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Security;
using System.Runtime.CompilerServices;


using System.ComponentModel;

namespace FontRendering.Interop32
{
    /// <summary>
    /// LicenseManager.Validate uses the provider named here to decide whether this type may be
    /// used.
    /// </summary>
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    internal class FtglInterop32
    {



        /// <summary>
        /// All members are static, so this empty instance constructor does no work.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] public FtglInterop32() : base()
        {
        }
        /// <summary>
        /// If Validate throws LicenseException here, type initialization fails, and every later use
        /// of the class in the same AppDomain throws TypeInitializationException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] static FtglInterop32()
        {
            LicenseManager.Validate(typeof(FtglInterop32));
        }
        /// <summary>
        /// Cdecl is stated on each x86 import because DllImport otherwise assumes the Winapi
        /// (StdCall) convention. A mismatch leaves the stack unbalanced after the call.
        /// </summary>
        [DllImport("Math32.dll", EntryPoint = "Export3DS", CallingConvention = CallingConvention.Cdecl)]
        public static extern void Export3DS([MarshalAs(UnmanagedType.LPStr)] string p0, [MarshalAs(UnmanagedType.LPStr)] string p1, [MarshalAs(UnmanagedType.LPStr)] string p2);
        [DllImport("Math32.dll", EntryPoint = "WriteTo3DS", CallingConvention = CallingConvention.Cdecl)]
        public static extern void WriteTo3DS([MarshalAs(UnmanagedType.LPStr)] string p0, [MarshalAs(UnmanagedType.LPStr)] string p1);
        /// <summary>
        /// SetLastError lets Marshal.GetLastWin32Error read the error code set by the native call.
        /// SuppressUnmanagedCodeSecurity skips the code-access-security stack walk on each call.
        /// </summary>
        [DllImport("ftglc32.dll", EntryPoint = "Testdouble", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        [SuppressUnmanagedCodeSecurity]
        public static extern double Testdouble();
        /// <summary>
        /// The bool return has no MarshalAs attribute, so it is marshaled as a 4-byte Win32 BOOL
        /// where any nonzero value reads as true.
        /// </summary>
        [DllImport("ftglc32.dll", EntryPoint = "ftglcSetFaceSize", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool ftglcSetFaceSize(IntPtr p0, uint p1, uint p2);
        [DllImport("ftglc32.dll", EntryPoint = "ftglcGetFaceSize", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint ftglcGetFaceSize(IntPtr p0);
        [DllImport("ftglc32.dll", EntryPoint = "ftglcSetDepth", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool ftglcSetDepth(IntPtr p0, float p1);
        [DllImport("ftglc32.dll", EntryPoint = "ftglcAscender", CallingConvention = CallingConvention.Cdecl)]
        public static extern float ftglcAscender(IntPtr p0);
        [DllImport("ftglc32.dll", EntryPoint = "ftglcDescender", CallingConvention = CallingConvention.Cdecl)]
        public static extern float ftglcDescender(IntPtr p0);
        [DllImport("ftglc32.dll", EntryPoint = "ftlgcLineHeight", CallingConvention = CallingConvention.Cdecl)]
        public static extern float ftlgcLineHeight(IntPtr p0);
        [DllImport("ftglc32.dll", EntryPoint = "ftglcAdvance", CallingConvention = CallingConvention.Cdecl)]
        public static extern float ftglcAdvance(IntPtr p0, [MarshalAs(UnmanagedType.LPStr)] string p1);
        /// <summary>
        /// The text goes out as UTF-16. The six floats are passed by reference, so the native side
        /// writes the box coordinates back into the caller's variables.
        /// </summary>
        [DllImport("ftglc32.dll", EntryPoint = "ftglcBBox", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool ftglcBBox(IntPtr p0, [MarshalAs(UnmanagedType.LPWStr)] string p1, ref float p2, ref float p3, ref float p4, ref float p5, ref float p6, ref float p7);
        /// <summary>
        /// RenderUnicode and Render bind the same export, ftglcRender. The first sends the string
        /// as UTF-16 and the second as ANSI bytes, so the same text arrives in different encodings
        /// depending on which one is called.
        /// </summary>
        [DllImport("ftglc32.dll", EntryPoint = "ftglcRender", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern void RenderUnicode(IntPtr p0, [MarshalAs(UnmanagedType.LPWStr)] string p1);
        [DllImport("ftglc32.dll", EntryPoint = "ftglcRender", CallingConvention = CallingConvention.Cdecl)]
        public static extern void Render(IntPtr p0, [MarshalAs(UnmanagedType.LPStr)] string p1);
        [DllImport("ftglc32.dll", EntryPoint = "ftglcFree", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool ftglcFree(IntPtr p0);
        /// <summary>
        /// Each of these creators turns an ANSI string into the handle that the other ftglc calls
        /// take as p0.
        /// </summary>
        [DllImport("ftglc32.dll", EntryPoint = "ftglcTextureMake", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr ftglcTextureMake([MarshalAs(UnmanagedType.LPStr)] string p0);
        [DllImport("ftglc32.dll", EntryPoint = "ftglcBitmapMake", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr ftglcBitmapMake([MarshalAs(UnmanagedType.LPStr)] string p0);
        [DllImport("ftglc32.dll", EntryPoint = "ftglcPixmapMake", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr ftglcPixmapMake([MarshalAs(UnmanagedType.LPStr)] string p0);
        [DllImport("ftglc32.dll", EntryPoint = "ftglcPolygonMake", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr ftglcPolygonMake([MarshalAs(UnmanagedType.LPStr)] string p0);
        [DllImport("ftglc32.dll", EntryPoint = "ftglcOutlineMake", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr ftglcOutlineMake([MarshalAs(UnmanagedType.LPStr)] string p0);
        /// <summary>
        /// Returns an int error code for the given handle.
        /// </summary>
        [DllImport("ftglc32.dll", EntryPoint = "ftglcGetFTError", CallingConvention = CallingConvention.Cdecl)]
        public static extern int ftglcGetFTError(IntPtr p0);
    }
}
