using System;

namespace Native
{
    // Delegate types of the font entry points that NativeFunctions binds at startup to the
    // 32-bit or 64-bit FTGL imports (FontRendering.Interop32/Interop64). Each matches the
    // managed signature of the import it is bound to; the native library itself is outside
    // this assembly.

    /// <summary>Library start-up entry point (two strings).</summary>
    internal delegate void LibraryInitDelegate(string p0, string p1);

    /// <summary>Library shut-down entry point (three strings).</summary>
    internal delegate void LibraryShutdownDelegate(string p0, string p1, string p2);

    /// <summary>Sets the face size of font to size at resolution res.</summary>
    internal delegate bool SetFaceSizeDelegate(IntPtr font, uint size, uint res);

    /// <summary>Returns the face size of font.</summary>
    internal delegate uint GetFaceSizeDelegate(IntPtr font);

    /// <summary>Sets the extrusion depth of font.</summary>
    internal delegate bool SetDepthDelegate(IntPtr font, float depth);

    /// <summary>Returns the ascender of font.</summary>
    internal delegate float GetAscenderDelegate(IntPtr font);

    /// <summary>Returns the descender of font.</summary>
    internal delegate float GetDescenderDelegate(IntPtr font);

    /// <summary>Returns the line height of font.</summary>
    internal delegate float GetLineHeightDelegate(IntPtr font);

    /// <summary>Returns the advance of text in font.</summary>
    internal delegate float GetAdvanceDelegate(IntPtr font, string text);

    /// <summary>Returns the bounding box of text in font as lower-left and upper-right corners.</summary>
    internal delegate bool GetBBoxDelegate(IntPtr font, string text, ref float llx, ref float lly, ref float llz, ref float urx, ref float ury, ref float urz);

    /// <summary>Renders text (Unicode) in font.</summary>
    internal delegate void RenderDelegate(IntPtr font, string text);

    /// <summary>Renders text (ANSI) in font.</summary>
    internal delegate void RenderStringDelegate(IntPtr font, string text);

    /// <summary>Frees font.</summary>
    internal delegate bool DestroyFontDelegate(IntPtr font);

    /// <summary>Creates a texture font from a font file and returns its handle.</summary>
    internal delegate IntPtr CreateTextureFontDelegate(string fontFile);

    /// <summary>Creates a bitmap font from a font file and returns its handle.</summary>
    internal delegate IntPtr CreateBitmapFontDelegate(string fontFile);

    /// <summary>Creates a pixmap font from a font file and returns its handle.</summary>
    internal delegate IntPtr CreatePixmapFontDelegate(string fontFile);

    /// <summary>Creates a polygon font from a font file and returns its handle.</summary>
    internal delegate IntPtr CreatePolygonFontDelegate(string fontFile);

    /// <summary>Creates an outline font from a font file and returns its handle.</summary>
    internal delegate IntPtr CreateOutlineFontDelegate(string fontFile);

    /// <summary>Returns the last error code of font (0 means no error).</summary>
    internal delegate int GetErrorDelegate(IntPtr font);
}
