/*
 * Carries a mesh's vertex, index, colour, normal and texture-coordinate arrays, along with its
 * texture and map flags, for IRenderer's mesh drawing and VBO binding calls.
 */
using norvoTia.sdGeometry;

namespace norvoTia.External.Rendering
{
    public interface IMesh
    {
        sdMatrix TextureMat { get; }
        int[] M_nVBOVertices { get; set; }
        float[] Vertex { get; set; }
        int[] ArrayIndex { get; set; }
        float[] PColorList { get; set; }
        float[] PNorList { get; set; }
        float[] TextCor { get; set; }
        int NumVertex { get; set; }
        bool TextureOn { get; set; }
        bool UseVertexColor { get; set; }
        int TextureID { get; set; }
        bool SphereMap { get; set; }
        float[] ColorOGL { get; set; }
        /// <summary>
        /// Wire indices are unsigned, while ArrayIndex holds signed ints.
        /// </summary>
        uint[] WireIndex { get; set; }
        bool CubeMap { get; }
        bool CubeMapReflection { get; }

    }
}
