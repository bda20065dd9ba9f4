/*
 * Contract exposing a single read-write integer property, ObjectMvpIndex, to implementers.
 */
namespace norvoTia.External.Rendering
{
    public interface IShaderDepthTest
    {
        int ObjectMvpIndex { get; set; }
    }
}
