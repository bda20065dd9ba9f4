/*
 * Holds per-text style settings: italic, bold, a font size and a set of line decorations stored as
 * flags. TextElement reads the italic and bold flags for its cache key and the underline and
 * overline flags for glyph paths. CopyFrom copies all four settings from another instance.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace TextFormatting {
  [LicenseProvider(typeof( Licensing3.LicenseKeyProvider ))]
  internal sealed class CharacterFormat {
    private bool italic;
    private bool bold;
    private double fontSize;
    /// <summary>
    /// Bit flags; UnderLine and OverLine each map to one bit, and other bits are reachable only
    /// through Decorations.
    /// </summary>
    private TextDecorations decorations;

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal CharacterFormat() {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal CharacterFormat(CharacterFormat other) {
      CopyFrom(other);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal void CopyFrom(CharacterFormat other) {
      decorations = other.decorations;
      fontSize = other.fontSize;
      italic = other.italic;
      bold = other.Bold;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override string ToString() {
      // Joins the four settings with the separator from resource 78.
      return Decorations + Resources.StringTable.GetString2(78) + FontSize + Resources.StringTable.GetString2(78) + Italic + Resources.StringTable.GetString2(78) + Bold;
    }

    internal bool Italic {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get {
        return italic;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set {
        italic = value;
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static double DefaultFontSize() {
      return 21.0;
    }

    internal bool Bold {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get {
        return bold;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set {
        bold = value;
      }
    }

    internal bool OverLine {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get {
        return (decorations & TextDecorations.OverLine) != 0;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set {
        decorations |= TextDecorations.OverLine;
        decorations ^= TextDecorations.OverLine;
        if (value) {
          decorations |= TextDecorations.OverLine;
        }
      }
    }

    internal bool UnderLine {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get {
        return (decorations & TextDecorations.UnderLine) != 0;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set {
        decorations |= TextDecorations.UnderLine;
        decorations ^= TextDecorations.UnderLine;
        if (value) {
          decorations |= TextDecorations.UnderLine;
        }
      }
    }

    internal double FontSize {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get {
        return fontSize;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set {
        if (Math.Abs(value) <= 85.0) {
          fontSize = value;
        }
      }
    }

    internal TextDecorations Decorations {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get {
        return decorations;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set {
        decorations = value;
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    static CharacterFormat() {
      LicenseManager.Validate(typeof(CharacterFormat));
    }

    [Flags()]
    [ComVisible( true )]
    internal enum TextDecorations {
      None = 0,
      UnderLine = 1,
      OverLine = 2,
      UnderAndOver = 3,
      CenterLine = 4,
      UnderAndCenter = 5,
      OverAndCenter = 6,
      All = 7,
    }
  }
}
