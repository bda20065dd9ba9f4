/*
 * Contract grouping read-write font settings (family, charset, weight, height and ids), a
 * GLYPHMETRICSFLOAT array and an sdFont, plus a parameterless FillText operation that implementers
 * supply.
 */
namespace norvoTia.External.Rendering
{
    public interface ITextStyle
    {
        int IDWireFont { get; set; }
        int GdiCharSet { get; set; }
        string FontFamilyName { get; set; }
        int FontId { get; set; }
        int NumList { get; set; }
        bool ReOpenFreeType { get; set; }
        int FontWeight { get; set; }
        double Height { get; set; }
        GLYPHMETRICSFLOAT[] GlyphMetrics { get; set; }
        sdFont Font { get; set; }

        void FillText();
    }
}
