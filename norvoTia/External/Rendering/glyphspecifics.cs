/*
 * Plain value types holding float glyph measurements: the black-box size, the glyph origin point,
 * and the cell increment along x and y.
 */
namespace norvoTia.External.Rendering
{
    public struct GLYPHMETRICSFLOAT
    {
        public float gmfBlackBoxX;
        public float gmfBlackBoxY;
        public POINTFLOAT gmfptGlyphOrigin;
        public float gmfCellIncX;
        public float gmfCellIncY;
    }

    public struct POINTFLOAT
    {
        public float X;
        public float Y;
    }
}
