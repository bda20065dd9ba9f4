/*
 * Binds the native font library's entry points to static delegates, picking the 32-bit or 64-bit
 * interop class by pointer size the first time NativeFunctions is touched, and wraps them in
 * FTFont and its five subclasses. Each subclass constructor creates one native font of its kind
 * from a font file path, keeps the returned handle, and throws FTGLError when the library's error
 * code is nonzero. FTFont then passes that handle into the delegates for sizing, metrics, bounding
 * boxes and drawing, and Dispose frees it. TransformedDrawable draws one GouraudObject's
 * reflection under a matrix of its own. Every type here runs a license check in its static
 * constructor.
 */
using Drawing2;
using System;
using norvoTia.External.Rendering;
using norvoTia.Main;
using System.Drawing;
using System.Xml.Schema;
using System.Windows.Forms;
using System.Reflection.Emit;
using System.Resources;
using System.Diagnostics.CodeAnalysis;
using FontRendering.Interop32;
using FontRendering.Interop64;
using Native;
using Resources;
using static Native.NativeFunctions;

namespace Native
{
    [System.ComponentModel.LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    internal static partial class NativeFunctions
    {
        /// <summary>
        /// The static constructor fills these in once. FTFont reaches them unqualified through the
        /// static import, passing its font handle to every one it calls except the Create
        /// delegates, which take the font file path instead.
        /// </summary>
        public static LibraryShutdownDelegate Shutdown;
        public static LibraryInitDelegate Initialize;
        public static SetFaceSizeDelegate SetFaceSize;
        public static GetFaceSizeDelegate GetFaceSize;
        public static SetDepthDelegate SetDepth;
        public static GetAscenderDelegate GetAscender;
        public static GetDescenderDelegate GetDescender;
        public static GetLineHeightDelegate GetLineHeight;
        public static GetAdvanceDelegate GetAdvance;
        public static GetBBoxDelegate GetBBox;
        public static RenderDelegate Render;
        public static RenderStringDelegate RenderString;
        public static DestroyFontDelegate DestroyFont;
        public static CreateTextureFontDelegate CreateTextureFont;
        public static CreateBitmapFontDelegate CreateBitmapFont;
        public static CreatePixmapFontDelegate CreatePixmapFont;
        public static CreatePolygonFontDelegate CreatePolygonFont;
        public static CreateOutlineFontDelegate CreateOutlineFont;
        public static GetErrorDelegate GetError;

        /// <summary>
        /// Runs before any delegate is read. The license check comes first, so if it throws, no
        /// delegate is assigned and every later use of NativeFunctions fails with a
        /// TypeInitializationException.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static NativeFunctions()
        {
            System.ComponentModel.LicenseManager.Validate(typeof(NativeFunctions));

            // A 4-byte pointer means a 32-bit process, so the 32-bit interop class is bound; any
            // other size takes the 64-bit branch. Both branches assign the same nineteen fields,
            // so callers never need to know the process bitness.
            if (IntPtr.Size == 4)
            {
                // Initialize and Shutdown are bound to the interop members WriteTo3DS and
                // Export3DS; neither delegate is called by the font classes in this file.
                Initialize = new LibraryInitDelegate(FtglInterop32.WriteTo3DS);
                Shutdown = new LibraryShutdownDelegate(FtglInterop32.Export3DS);
                SetFaceSize = new SetFaceSizeDelegate(FtglInterop32.ftglcSetFaceSize);
                GetFaceSize = new GetFaceSizeDelegate(FtglInterop32.ftglcGetFaceSize);
                SetDepth = new SetDepthDelegate(FtglInterop32.ftglcSetDepth);
                GetAscender = new GetAscenderDelegate(FtglInterop32.ftglcAscender);
                GetDescender = new GetDescenderDelegate(FtglInterop32.ftglcDescender);
                GetLineHeight = new GetLineHeightDelegate(FtglInterop32.ftlgcLineHeight);
                GetAdvance = new GetAdvanceDelegate(FtglInterop32.ftglcAdvance);
                GetBBox = new GetBBoxDelegate(FtglInterop32.ftglcBBox);
                // The names cross here: Render is bound to RenderUnicode and RenderString to the
                // interop member named Render, so FTFont.Render ends up in RenderUnicode.
                Render = new RenderDelegate(FtglInterop32.RenderUnicode);
                RenderString = new RenderStringDelegate(FtglInterop32.Render);
                DestroyFont = new DestroyFontDelegate(FtglInterop32.ftglcFree);
                CreateTextureFont = new CreateTextureFontDelegate(FtglInterop32.ftglcTextureMake);
                CreateBitmapFont = new CreateBitmapFontDelegate(FtglInterop32.ftglcBitmapMake);
                CreatePixmapFont = new CreatePixmapFontDelegate(FtglInterop32.ftglcPixmapMake);
                CreatePolygonFont = new CreatePolygonFontDelegate(FtglInterop32.ftglcPolygonMake);
                CreateOutlineFont = new CreateOutlineFontDelegate(FtglInterop32.ftglcOutlineMake);
                GetError = new GetErrorDelegate(FtglInterop32.ftglcGetFTError);
            }
            else
            {
                // The same nineteen bindings as the 32-bit branch, made against the 64-bit interop
                // class.
                Initialize = new LibraryInitDelegate(FtglInterop64.WriteTo3DS);
                Shutdown = new LibraryShutdownDelegate(FtglInterop64.Export3DS);
                SetFaceSize = new SetFaceSizeDelegate(FtglInterop64.ftglcSetFaceSize);
                GetFaceSize = new GetFaceSizeDelegate(FtglInterop64.ftglcGetFaceSize);
                SetDepth = new SetDepthDelegate(FtglInterop64.ftglcSetDepth);
                GetAscender = new GetAscenderDelegate(FtglInterop64.ftglcAscender);
                GetDescender = new GetDescenderDelegate(FtglInterop64.ftglcDescender);
                GetLineHeight = new GetLineHeightDelegate(FtglInterop64.ftlgcLineHeight);
                GetAdvance = new GetAdvanceDelegate(FtglInterop64.ftglcAdvance);
                GetBBox = new GetBBoxDelegate(FtglInterop64.ftglcBBox);
                Render = new RenderDelegate(FtglInterop64.RenderUnicode);
                RenderString = new RenderStringDelegate(FtglInterop64.Render);
                DestroyFont = new DestroyFontDelegate(FtglInterop64.ftglcFree);
                CreateTextureFont = new CreateTextureFontDelegate(FtglInterop64.ftglcTextureMake);
                CreateBitmapFont = new CreateBitmapFontDelegate(FtglInterop64.ftglcBitmapMake);
                CreatePixmapFont = new CreatePixmapFontDelegate(FtglInterop64.ftglcPixmapMake);
                CreatePolygonFont = new CreatePolygonFontDelegate(FtglInterop64.ftglcPolygonMake);
                CreateOutlineFont = new CreateOutlineFontDelegate(FtglInterop64.ftglcOutlineMake);
                GetError = new GetErrorDelegate(FtglInterop64.ftglcGetFTError);
            }
        }
    }
}

namespace Transforms2
{
    /// <summary>
    /// Pairs one GouraudObject with a transform array so that object's reflection can be drawn at a
    /// placement of its own.
    /// </summary>
    [System.ComponentModel.LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    internal class TransformedDrawable
    {
        GouraudObject drawable;

        public double[] Matrix;
        /// <summary>
        /// A null obj is accepted here and fails only when DrawTransformed runs.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public TransformedDrawable(GouraudObject obj, double[] matrix)
        {
            Matrix = new double[16];

            drawable = obj;

            // Stores a reference to the caller's array rather than a copy, so any later change the
            // caller makes to that array shows up in the next DrawTransformed.
            Matrix = matrix;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static TransformedDrawable()
        {
            System.ComponentModel.LicenseManager.Validate(typeof(TransformedDrawable));
        }

        /// <summary>
        /// Saves the current transform, resets to identity and applies Matrix alone, so the object
        /// lands at Matrix's placement whatever transform was active before. PopMatrix then
        /// restores the saved transform so later drawing does not inherit Matrix.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void DrawTransformed(IRenderer renderer)
        {
            renderer.PushMatrix();
            renderer.LoadIdentity();
            renderer.MultMatrix16(Matrix);
            drawable.DrawReflection(renderer);
            renderer.PopMatrix();
        }
    }
}

namespace sap.ftgl
{
    /// <summary>
    /// Base for all font kinds. A subclass constructor sets fontFile and nativeFontObject, and
    /// every non-constructor method here forwards that handle to a native delegate. Most methods
    /// swallow any exception from the native call and return 0 or do nothing, so a failure shows up
    /// only as a zero metric or missing output.
    /// </summary>
    [System.ComponentModel.LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    public abstract class FTFont : IDisposable
    {
        protected string fontFile;
        protected IntPtr nativeFontObject;

        /// <summary>
        /// Guards Dispose so DestroyFont runs at most once per instance.
        /// </summary>
        private bool disposed;
        private uint resolution;

        /// <summary>
        /// Runs before each subclass constructor, so every font starts undisposed, with its default
        /// resolution set, before its handle is created.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public FTFont()
        {
            disposed = false;
            // Default resolution for FaceSize(size). For example, FaceSize(24) sends size 24 at
            // resolution 72 to the native call.
            resolution = 72;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static FTFont()
        {
            System.ComponentModel.LicenseManager.Validate(typeof(FTFont));
        }

        /// <summary>
        /// Frees the native font on the first call only; repeat calls skip DestroyFont and just set
        /// the flag again.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Dispose()
        {
            if (!disposed)
            {
                DestroyFont( nativeFontObject );
            }

            this.disposed = true;
        }
        
        #region Properties

        /// <summary>
        /// Unlike the other wrappers, this getter has no try/catch, so an exception from the native
        /// call reaches the caller.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public uint FaceSize()
        {
            return GetFaceSize( nativeFontObject );
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void FaceSize( uint size )
        {
            FaceSize( size, resolution );
        }

        /// <summary>
        /// Any exception from the native call is swallowed, so a failed call returns with no signal
        /// to the caller; Depth below behaves the same way.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void FaceSize( uint size, uint res )
        {
            try
            {
                SetFaceSize( nativeFontObject, size, res );
            }
            catch (Exception)
            {
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Depth( float depth )
        {
            try
            {
                SetDepth( nativeFontObject, depth );
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns 0 when the native call throws, which a caller cannot tell apart from a real
        /// zero. Descender, LineHeight and Advance follow the same pattern.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public float Ascender()
        {
            try
            {
                return GetAscender( nativeFontObject );
            }
            catch (Exception)
            {
            }

            return 0;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public float Descender()
        {
            try
            {
                return GetDescender( nativeFontObject );
            }
            catch (Exception)
            {
            }

            return 0;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public float LineHeight()
        {
            try
            {
                return GetLineHeight( nativeFontObject );
            }
            catch (Exception)
            {
            }

            return 0;
        }

        #endregion

        /// <summary>
        /// Forwards str and the six ref coordinates to GetBBox, which writes its results through
        /// them. The bare catch swallows every exception, so a failed call returns normally with
        /// whatever values the arguments then hold.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void BBox( string str, ref float llx, ref float lly, ref float llz, ref float urx, ref float ury, ref float urz )
        {
            try
            {
                GetBBox( nativeFontObject, str, ref llx, ref lly, ref llz, ref urx, ref ury, ref urz );
            }
            catch
            {
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public float Advance( string str )
        {
            try
            {
                return GetAdvance( nativeFontObject, str );
            }
            catch (Exception)
            {
            }

            return 0;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Render( string output )
        {
            try
            {
                // Qualified as NativeFunctions.Render because inside FTFont the simple name Render
                // resolves to this class's own Render method, not to the imported delegate; the
                // same holds for RenderString below.
                NativeFunctions.Render( nativeFontObject, output );
            }
            catch
            {
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void RenderString( string output )
        {
            try
            {
                NativeFunctions.RenderString( nativeFontObject, output );
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Reads the native error code through this font's handle. It returns 0 if the read itself
        /// throws, and the subclass constructors treat 0 as success.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected int Error()
        {
            try
            {
                return GetError( nativeFontObject );
            }
            catch (Exception)
            {
            }
            return 0;
        }
    }

    [System.ComponentModel.LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    public class BitmapFont : FTFont
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public BitmapFont( string font )
        {
            this.fontFile = font;
            // The handle is stored before Error() runs, because Error reads the code through
            // nativeFontObject. A nonzero code throws FTGLError out of the constructor, so no
            // instance is returned.
            nativeFontObject = CreateBitmapFont( fontFile );

            if (Error() != 0)
            {
                throw new FTGLError( StringTable.GetString2(16478) );
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static BitmapFont()
        {
            System.ComponentModel.LicenseManager.Validate(typeof(BitmapFont));
        }
    }

    /// <summary>
    /// Same create-then-check sequence as BitmapFont, using the outline creator and its own message
    /// entry.
    /// </summary>
    [System.ComponentModel.LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    public class OutlineFont : FTFont
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public OutlineFont( string font )
        {
            this.fontFile = font;

            // Like BitmapFont, any failure here, including the FTGLError thrown below, is caught
            // and rethrown, so a bad font file is reported to the caller.
            try
            {
                nativeFontObject = CreateOutlineFont( fontFile );

                if (Error() != 0)
                {
                    throw new FTGLError( StringTable.GetString2(16526) );
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static OutlineFont()
        {
            System.ComponentModel.LicenseManager.Validate(typeof(OutlineFont));
        }
    }

    /// <summary>
    /// Pixmap counterpart of OutlineFont; only the create delegate and the message entry differ.
    /// </summary>
    [System.ComponentModel.LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    public class PixmapFont : FTFont
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public PixmapFont( string font )
        {
            this.fontFile = font;

            // Failures are rethrown here just as in OutlineFont, so construction reports a
            // bad font file.
            try
            {
                nativeFontObject = CreatePixmapFont( fontFile );

                if (Error() != 0)
                {
                    throw new FTGLError( StringTable.GetString2(16576) );
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static PixmapFont()
        {
            System.ComponentModel.LicenseManager.Validate(typeof(PixmapFont));
        }

    }

    /// <summary>
    /// Polygon counterpart of OutlineFont; only the create delegate and the message entry differ.
    /// </summary>
    [System.ComponentModel.LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    public class PolygonFont : FTFont
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public PolygonFont( string font )
        {
            this.fontFile = font;

            // Failures are rethrown here just as in OutlineFont, so construction reports a
            // bad font file.
            try
            {
                nativeFontObject = CreatePolygonFont( fontFile );

                if (Error() != 0)
                {
                    throw new FTGLError( StringTable.GetString2(16624) );
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static PolygonFont()
        {
            System.ComponentModel.LicenseManager.Validate(typeof(PolygonFont));
        }

    }

    /// <summary>
    /// Texture counterpart of OutlineFont; only the create delegate and the message entry differ.
    /// </summary>
    [System.ComponentModel.LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    public class TextureFont : FTFont
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public TextureFont( string font )
        {
            this.fontFile = font;

            // Failures are rethrown here just as in OutlineFont, so construction reports a
            // bad font file.
            try
            {
                nativeFontObject = CreateTextureFont( fontFile );

                if (Error() != 0)
                {
                    throw new FTGLError( StringTable.GetString2(16674) );
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static TextureFont()
        {
            System.ComponentModel.LicenseManager.Validate(typeof(TextureFont));
        }

    }

    /// <summary>
    /// Thrown when creating a native font reports an error; the font constructors let it
    /// reach the caller.
    /// </summary>
    [System.ComponentModel.LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    public class FTGLError : Exception
    {
        /// <summary>
        /// These three constructors mirror those of Exception; the font classes here use only the
        /// message form.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public FTGLError()
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public FTGLError( string message )
            : base( message )
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public FTGLError( string message, Exception inner )
            : base( message, inner )
        {
        }

        /// <summary>
        /// As with the other types here, a throwing license check makes type initialisation fail,
        /// so FTGLError itself cannot then be constructed.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static FTGLError()
        {
            System.ComponentModel.LicenseManager.Validate(typeof(FTGLError));
        }
    }
}
