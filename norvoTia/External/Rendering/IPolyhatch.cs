/*
 * Lets a hatch draw its pattern and its objects through an IRenderer it is given.
 */
using norvoTia;
using norvoTia.sdGeometry;

namespace norvoTia.External.Rendering
{
    public interface IPolyhatch
    {
        void DrawHatchPatern(IRenderer r);
        void DrawAllObject(IRenderer r);
    }
}
