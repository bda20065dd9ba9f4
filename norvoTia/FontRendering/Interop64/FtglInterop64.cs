/*
 * Declares the same bindings as the 32-bit class, but against Math64.dll and ftglc64.dll for a
 * 64-bit process. A process can only load native DLLs that match its own bitness, so the class
 * that matches the running process has to be used. The sequence is the same: create a handle with
 * a *Make call, pass it as p0 to the font calls, then call ftglcFree. A license check in the
 * static constructor guards first use.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Security;
using System.Runtime.CompilerServices;


using System.ComponentModel;

namespace FontRendering.Interop64
{
    /// <summary>
    /// LicenseManager.Validate uses this provider when the static constructor runs.
    /// </summary>
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    internal class FtglInterop64
    {

        [MethodImpl(MethodImplOptions.NoInlining)] public FtglInterop64() : base()
        {
        }
        /// <summary>
        /// A LicenseException thrown here makes the type unusable for the rest of the AppDomain.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] static FtglInterop64()
        {
            LicenseManager.Validate(typeof(FtglInterop64));
        }
        /// <summary>
        /// No CallingConvention is given because x64 has a single native calling convention, so the
        /// default matches the export.
        /// </summary>
        [DllImport("Math64.dll", EntryPoint = "Export3DS")]
        public static extern void Export3DS([MarshalAs(UnmanagedType.LPStr)] string p0, [MarshalAs(UnmanagedType.LPStr)] string p1, [MarshalAs(UnmanagedType.LPStr)] string p2);
        [DllImport("Math64.dll", EntryPoint = "WriteTo3DS")]
        public static extern void WriteTo3DS([MarshalAs(UnmanagedType.LPStr)] string p0, [MarshalAs(UnmanagedType.LPStr)] string p1);
        /// <summary>
        /// SetLastError makes the native error readable through Marshal.GetLastWin32Error. The
        /// security attribute removes the per-call stack walk.
        /// </summary>
        [DllImport("ftglc64.dll", EntryPoint = "Testdouble", SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        public static extern double Testdouble();
        [DllImport("ftglc64.dll", EntryPoint = "ftglcSetFaceSize")]
        public static extern bool ftglcSetFaceSize(IntPtr p0, uint p1, uint p2);
        [DllImport("ftglc64.dll", EntryPoint = "ftglcGetFaceSize")]
        public static extern uint ftglcGetFaceSize(IntPtr p0);
        [DllImport("ftglc64.dll", EntryPoint = "ftglcSetDepth")]
        public static extern bool ftglcSetDepth(IntPtr p0, float p1);
        [DllImport("ftglc64.dll", EntryPoint = "ftglcAscender")]
        public static extern float ftglcAscender(IntPtr p0);
        [DllImport("ftglc64.dll", EntryPoint = "ftglcDescender")]
        public static extern float ftglcDescender(IntPtr p0);
        [DllImport("ftglc64.dll", EntryPoint = "ftlgcLineHeight")]
        public static extern float ftlgcLineHeight(IntPtr p0);
        [DllImport("ftglc64.dll", EntryPoint = "ftglcAdvance")]
        public static extern float ftglcAdvance(IntPtr p0, [MarshalAs(UnmanagedType.LPStr)] string p1);
        /// <summary>
        /// The string is passed as UTF-16, and the six ref floats receive the bounding box from
        /// native code.
        /// </summary>
        [DllImport("ftglc64.dll", EntryPoint = "ftglcBBox", CharSet = CharSet.Unicode)]
        public static extern bool ftglcBBox(IntPtr p0, [MarshalAs(UnmanagedType.LPWStr)] string p1, ref float p2, ref float p3, ref float p4, ref float p5, ref float p6, ref float p7);
        /// <summary>
        /// Both render bindings target ftglcRender. This one passes UTF-16, and the next one passes
        /// ANSI.
        /// </summary>
        [DllImport("ftglc64.dll", EntryPoint = "ftglcRender", CharSet = CharSet.Unicode)]
        public static extern void RenderUnicode(IntPtr p0, [MarshalAs(UnmanagedType.LPWStr)] string p1);
        [DllImport("ftglc64.dll", EntryPoint = "ftglcRender")]
        public static extern void Render(IntPtr p0, [MarshalAs(UnmanagedType.LPStr)] string p1);
        [DllImport("ftglc64.dll", EntryPoint = "ftglcFree")]
        public static extern bool ftglcFree(IntPtr p0);
        /// <summary>
        /// These creators return the handle that the later calls take as their first argument.
        /// </summary>
        [DllImport("ftglc64.dll", EntryPoint = "ftglcTextureMake")]
        public static extern IntPtr ftglcTextureMake([MarshalAs(UnmanagedType.LPStr)] string p0);
        [DllImport("ftglc64.dll", EntryPoint = "ftglcBitmapMake")]
        public static extern IntPtr ftglcBitmapMake([MarshalAs(UnmanagedType.LPStr)] string p0);
        [DllImport("ftglc64.dll", EntryPoint = "ftglcPixmapMake")]
        public static extern IntPtr ftglcPixmapMake([MarshalAs(UnmanagedType.LPStr)] string p0);
        [DllImport("ftglc64.dll", EntryPoint = "ftglcPolygonMake")]
        public static extern IntPtr ftglcPolygonMake([MarshalAs(UnmanagedType.LPStr)] string p0);
        [DllImport("ftglc64.dll", EntryPoint = "ftglcOutlineMake")]
        public static extern IntPtr ftglcOutlineMake([MarshalAs(UnmanagedType.LPStr)] string p0);
        [DllImport("ftglc64.dll", EntryPoint = "ftglcGetFTError")]
        public static extern int ftglcGetFTError(IntPtr p0);
    }
}
