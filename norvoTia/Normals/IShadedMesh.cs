using norvoTia.External.Rendering;

namespace Normals
{
    /// <summary>
    /// An object drawn as a shaded mesh from face and vertex normals.
    /// </summary>
    public interface IShadedMesh
    {
        /// <summary>
        /// Recomputes the face normals and the vertex normals from them, after the geometry
        /// changed.
        /// </summary>
        void ReComputeFaceAndVertexNormal();

        /// <summary>
        /// Draws the object shaded.
        /// </summary>
        void DrawShadedObj(IRenderer render);
    }
}
