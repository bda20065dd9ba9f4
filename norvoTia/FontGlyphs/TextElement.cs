/*
 * Loads a vector font from a file path, plus an optional second file, and exposes the resulting
 * metrics and glyph geometry for drawing and outlining text. Loading is lazy: nearly every
 * accessor calls EnsureLoaded, which returns at once when the layout already holds glyphs.
 * Otherwise it copies a matching entry from a static cache, or resolves the files, sets them on
 * Layout and derives the metrics from it. Setting Source, FallbackSource or Format calls Reset,
 * which clears the layout's fonts and every metric, so the next accessor loads again. The cache is
 * one static Dictionary shared by all instances.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using norvoTia.Constants;
using norvoTia.External.Rendering;
using norvoTia.sdGeometry;
using TextFormatting;

namespace FontGlyphs {
  [LicenseProvider(typeof( Licensing3.LicenseKeyProvider ))]
  internal class TextElement {
    private double width;
    private CodePageEnum codePage;
    private double height;
    private double diagonal;
    private CharacterFormat textFormat;
    private double cellWidth;
    private double cellHeight;
    private string source;
    /// <summary>
    /// Filled only by AddToCache and read only by FindCached; it is a plain Dictionary with no
    /// locking.
    /// </summary>
    private static Dictionary<string, TextElement> cache;
    private double lineSpacing;
    /// <summary>
    /// Holds the glyph data; both constructors register this instance as its code page provider.
    /// </summary>
    internal VectorFonts.VectorFont Layout;
    private string fallbackSource;
    private double baseline;
    private double halfWidth;
    /// <summary>
    /// Passed to DrawString by Render; neither Reset nor CopyFrom touches it.
    /// </summary>
    private double tolerance;
    private double skew;
    private double leftOffset;
    private static int[] codePages;

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal TextElement() {
      Layout = new VectorFonts.VectorFont();
      source = Resources.StringTable.GetString2(10276);
      fallbackSource = "";
      textFormat = new CharacterFormat();
      Layout.codePageProvider = this;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal TextElement(string fileName) {
      Layout = new VectorFonts.VectorFont();
      source = Resources.StringTable.GetString2(10276);
      fallbackSource = "";
      textFormat = new CharacterFormat();
      Layout.codePageProvider = this;
      // Goes through the Source setter, so the name is trimmed and a blank one is replaced by the
      // default; nothing loads until an accessor calls EnsureLoaded.
      Source = fileName;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void AddToCache(string key) {
      // The cache stores a separate instance filled by CopyFrom, so a later Reset of this one
      // clears this instance's metrics, not the cached entry's.
      TextElement newFontDuck = new TextElement();
      newFontDuck.CopyFrom(this);
      // Dictionary.Add throws on a duplicate key; EnsureLoaded only reaches this after FindCached
      // missed the same key.
      cache.Add(key, newFontDuck);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private string GetCacheKey() {
      string fontFileKey = "";
      string textStyleFileKey = "";

      // If either call throws, each key keeps what was assigned before the throw.
      try {
        fontFileKey = Path.GetFileName(Source.ToLower());
        textStyleFileKey = Path.GetFileName(FallbackSource.ToLower());
      }
      catch {
      }

      if (fontFileKey == "") {
        fontFileKey = Resources.StringTable.GetString2(10276);
      }

      return fontFileKey + textStyleFileKey + CodePage + Format.Italic + Format.Bold;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static int LookupCodePage(int codePageIndex) {
      // Clamps the index twice, to 0..45 and then to the table's last slot. For example, -3 reads
      // slot 0, and 50 becomes 45 and then 32, because the table has 33 entries.
      const int maxIndex = 45;
      int index = codePageIndex;
      index = Math.Max(0, index);
      index = Math.Min(maxIndex, index);
      index = Math.Min(codePages.Length - 1, index);
      return codePages[index];
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal void EnsureLoaded() {
      if (!Layout.IsEmpty()) {
        return;
      }

      string fontFileKey = GetCacheKey();
      TextElement newFontDuck = FindCached(fontFileKey);
      if (newFontDuck != null) {
        CopyFrom(newFontDuck);
        return;
      }

      string fontFileName = source;
      if (fontFileName == null || fontFileName == "") {
        fontFileName = Resources.StringTable.GetString2(10276);
      }

      // Only a name ending in the suffix from resource 10290 is loaded. Any other name leaves the
      // layout empty, and every later accessor retries the whole method.
      if (!fontFileName.ToLower().EndsWith(Resources.StringTable.GetString2(10290))) {
        return;
      }

      string systemDirectoryFontFileName = ResolveFilePath(fontFileName);
      if (systemDirectoryFontFileName == null) {
        return;
      }

      Layout.SetPrimaryFilePath(systemDirectoryFontFileName);
      // The fallback file is used when it ends in the same suffix, or when it is non-empty and has
      // no extension at all.
      if (fallbackSource.ToLower().EndsWith(Resources.StringTable.GetString2(10290)) || (fallbackSource != "" && Path.GetExtension(fallbackSource) == "")) {
        string textStyleFileName = fallbackSource;
        // A bare name is tried with the suffix appended. On success, the name plus suffix is
        // passed on, not the full path that ResolveFilePath returned.
        if (textStyleFileName != "" && Path.GetExtension(textStyleFileName) == "" && ResolveFilePath(textStyleFileName + Resources.StringTable.GetString2(10290)) != null) {
          textStyleFileName += Resources.StringTable.GetString2(10290);
        }
        else {
          textStyleFileName = ResolveFilePath(textStyleFileName);
        }

        if (textStyleFileName != null) {
          Layout.SetExtendedFilePath(textStyleFileName);
        }
      }

      // Derived metrics, e.g. reference height 9 and spacing 3 give diagonal 12, lineSpacing 15,
      // leftOffset -9 and halfWidth 4.5.
      width = Layout.GetReferenceHeight();
      height = Layout.GetSpacing();
      diagonal = width + height;
      cellWidth = width;
      cellHeight = height;
      lineSpacing = width * 5.0 / 3.0;
      skew = 0.0;
      leftOffset = -width;
      halfWidth = width / 2.0;
      // If no glyphs loaded, the metrics above stay set but nothing is cached, and the next
      // accessor repeats the load.
      if (!Layout.IsEmpty()) {
        baseline = Layout.MeasureOverhang();
        AddToCache(fontFileKey);
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal bool Render(object context, IRenderer renderer, CharacterFormat format, string text) {
      EnsureLoaded();
      if (!Layout.IsEmpty()) {
        Layout.DrawString(context, renderer, format, text, Tolerance);
        return true;
      }

      return false;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected virtual string ResolveFilePath(string fileName) {
      FileInfo file = new FileInfo(fileName);
      if (file.Exists) {
        return file.FullName;
      }
      return null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static TextElement FindCached(string key) {
      // Count check is a shortcut; an empty cache cannot match.
      if (cache.Count == 0) {
        return null;
      }

      if (!cache.TryGetValue(key, out TextElement fontDuck)) {
        return null;
      }

      return fontDuck;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal bool TryGetGlyphIndex(string name, out ushort code) {
      EnsureLoaded();
      return Layout.TryGetCodeByName(name, out code);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected virtual string PreprocessText(string text) {
      return text;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal GlyphPath CreateGlyphPath(string text, CharacterFormat format) {
      CharacterFormat fontDuckTextRenderProperties = format ?? Format;
      GlyphPath newTextBox = new GlyphPath();
      EnsureLoaded();
      if (text.Length != 0) {
        if (!Layout.IsEmpty()) {
          newTextBox = Layout.GetTextPath(text, fontDuckTextRenderProperties);
        }

        if (fontDuckTextRenderProperties.UnderLine) {
          // After a normal load leftOffset equals -width, so with width 10 the underline sits at y
          // = -2 - 10 + 10 = -2 and the overline at 12 - 10 + 10 = 12.
          newTextBox.AddRuleTo(new Point3D(newTextBox.GetRight(), -Width() * 0.2 - Width() - LeftOffset()));
        }

        if (fontDuckTextRenderProperties.OverLine) {
          newTextBox.AddRuleTo(new Point3D(newTextBox.GetRight(), Width() * 1.2 - Width() - LeftOffset()));
        }
      }

      return newTextBox;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static TextElement CreateFromLayout() {
      TextElement newFontDuck = new TextElement
          {Layout = VectorFonts.VectorFont.GetNullFont()};
      if (newFontDuck.Layout != null) {
        newFontDuck.width = newFontDuck.Layout.GetReferenceHeight();
        newFontDuck.height = newFontDuck.Layout.GetSpacing();
        newFontDuck.source = newFontDuck.Layout.GetPrimaryFilePath();
        newFontDuck.diagonal = newFontDuck.width + newFontDuck.height;
        newFontDuck.cellWidth = newFontDuck.width;
        newFontDuck.cellHeight = newFontDuck.height;
        newFontDuck.lineSpacing = newFontDuck.width * 5.0 / 3.0;
        newFontDuck.skew = 0.0;
        newFontDuck.leftOffset = -newFontDuck.width;
        newFontDuck.halfWidth = newFontDuck.width / 2.0;
        newFontDuck.baseline = newFontDuck.Layout.MeasureOverhang();
      }
      else {
        // Without a layout, only the default source name is set and every metric stays zero.
        newFontDuck.Source = Resources.StringTable.GetString2(10276);
      }

      return newFontDuck;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static bool IsValidSource(string fileName) {
      // Static check delegated to VectorFont; it loads nothing into any instance.
      return VectorFonts.VectorFont.HasHeaderOneFile(fileName);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal bool IsLayoutEmpty() {
      EnsureLoaded();
      return Layout.IsEmpty();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void CopyFrom(TextElement other) {
      if (ReferenceEquals(other, this)) {
        return;
      }

      source = other.source;
      diagonal = other.diagonal;
      cellWidth = other.cellWidth;
      cellHeight = other.cellHeight;
      lineSpacing = other.lineSpacing;
      width = other.width;
      height = other.height;
      skew = other.skew;
      leftOffset = other.leftOffset;
      halfWidth = other.halfWidth;
      baseline = other.baseline;
      Layout.CopyFrom(other.Layout);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal List<Point3DList> GetCharPoints(char character, out double charWidth, out double charHeight) {
      charWidth = charHeight = 0.0;
      if (!HasContent()) {
        return null;
      }

      return Layout.GetCharacterOutline(character, out charWidth, out charHeight);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal virtual void Reset() {
      if (Layout != null) {
        Layout.ResetFonts();
      }

      width = 0.0;
      height = 0.0;
      diagonal = 0.0;
      skew = 0.0;
      leftOffset = 0.0;
      halfWidth = 0.0;
      baseline = 0.0;
      lineSpacing = 0.0;
      cellWidth = 0.0;
      cellHeight = 0.0;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal double Width() {
      EnsureLoaded();
      if (width == 0.0) {
        width = 1.0;
      }

      return width;
    }

    /// <summary>
    /// Part of the cache key. Unlike the Source setter, this setter does not call Reset.
    /// </summary>
    internal virtual CodePageEnum CodePage {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get {
        return codePage;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set {
        codePage = value;
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal double Height() {
      EnsureLoaded();
      return height;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal float Diagonal() {
      EnsureLoaded();
      return (float) diagonal;
    }

    internal CharacterFormat Format {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get {
        return textFormat;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set {
        // Resets before copying, so a style change reloads on the next accessor. The value's
        // fields are copied into the existing object, so the value must not be null.
        Reset();
        textFormat.CopyFrom(value);
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal double CellWidth() {
      EnsureLoaded();
      return cellWidth;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal double CellHeight() {
      EnsureLoaded();
      return cellHeight;
    }

    internal string Source {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get {
        return source;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set {
        // Null or blank names become the default resource string; others are trimmed, e.g. "
        // a.fnt " becomes "a.fnt".
        Reset();
        string sourceName = value;
        if (sourceName == null || sourceName.Trim() == "") {
          sourceName = Resources.StringTable.GetString2(10276);
        }

        sourceName = sourceName.Trim();
        source = sourceName;
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal bool IsModified() {
      EnsureLoaded();
      return false;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal bool HasContent() {
      EnsureLoaded();
      return !Layout.IsEmpty();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal double LineSpacing() {
      EnsureLoaded();
      return lineSpacing;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal virtual string DisplayText() {
      return "";
    }

    internal string FallbackSource {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get {
        return fallbackSource;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set {
        Reset();
        string trimmedName;

        if (value == null) {
          trimmedName = "";
        }
        else {
          trimmedName = value.Trim();
        }

        fallbackSource = trimmedName;
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal double Baseline() {
      EnsureLoaded();
      return baseline;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal double HalfWidth() {
      EnsureLoaded();
      return halfWidth;
    }

    internal double Tolerance {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get {
        return tolerance;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set {
        tolerance = value;
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal double Skew() {
      EnsureLoaded();
      return skew;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal double LeftOffset() {
      EnsureLoaded();
      return leftOffset;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    static TextElement() {
      LicenseManager.Validate(typeof(TextElement));
      cache = new Dictionary<string, TextElement>();
      codePages = new int[] {0, 0, 28591, 28592, 28593, 28594, 437, 850, 852, 855, 857, 860, 861, 863, 1000, 950, 949, 1361, 866, 1250, 1251, 1252, 20936, 1253, 1254, 1255, 1256, 1257, 874, 932, 0, 1258, 0};
    }
  }
}
