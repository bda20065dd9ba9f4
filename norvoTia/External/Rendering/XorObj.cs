/*
 * Contract for objects drawn through an IRenderer at a given point.
 */
using norvoTia.External.Rendering;
using norvoTia.sdGeometry;

namespace norvoTia.External.Rendering
{
    public interface XorObj
    {
        void Draw(IRenderer render, Point3D pt);
    }
}
