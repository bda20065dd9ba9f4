/*
 * Declares a six-value direction enum and a three-byte color struct ordered blue, green, red.
 */
namespace ImageMapper
{
    public enum Direction
    {
        Top,
        Bottom,
        Front,
        Rear,
        Left,
        Right
    }

    public struct PixelData
    {
        public byte blue;
        public byte green;
        public byte red;
    }
}
