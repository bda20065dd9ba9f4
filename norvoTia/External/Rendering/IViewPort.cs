/*
 * Contract holding a viewport's origin and size, model and projection matrices as double arrays,
 * an int viewport array, a ProjType and an auto-spin rotation axis.
 */
using norvoTia.sdGeometry;

namespace norvoTia.External.Rendering
{
    public interface IViewPort
    {
        int OriginX { get; set; }
        int OriginY { get; set; }
        int Width { get; set; }
        int Height { get; set; }
        double[] Object16form { get; set; }
        double[] ModelMatrix { get; set; }
        double[] ProjMatrix { get; set; }
        int[] Viewport { get; set; }
        ProjType Projection { get; set; }
        Point3D RotAxisAutoSpin { get; set; }
    }
}
