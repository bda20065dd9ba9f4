/*
 * Loads font paths and looks up a font's path by name, and declares its own Dispose call.
 */
namespace norvoTia.External.Rendering
{
    public interface IMeasureString
    {
        void LoadFontPath();

        string GetFontPath(string fontName);

        void Dispose();
    }
}
