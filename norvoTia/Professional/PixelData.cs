/*
 * Holds one pixel as blue, green, red, then alpha bytes.
 */
namespace norvoTia.Professional
{
    /// <summary>
    /// 图形绘制数据
    /// </summary>
    public struct PixelData
    {
        public byte blue;
        public byte green;
        public byte red;
        public byte alpha;
    }
}
