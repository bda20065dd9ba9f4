using norvoTia.External.Rendering;

namespace Drawing2
{
    /// <summary>
    /// A mesh object the render passes draw face by face: smooth (Gouraud) and flat shaded,
    /// as a fast polyface, as wireframe, and as its ground shadow, shadow stencil and
    /// reflection.
    /// </summary>
    public interface GouraudObject
    {
        /// <summary>
        /// Draws the object with smooth (per-vertex normal) shading.
        /// </summary>
        void DrawGouroundObj(IRenderer render);

        /// <summary>
        /// Draws the object flat shaded.
        /// </summary>
        void DrawShadedObj(IRenderer render);

        /// <summary>
        /// Draws the object through the fast polyface path; returns whether it was drawn that way.
        /// </summary>
        bool DrawPolyfaceFast(IRenderer render);

        /// <summary>
        /// Draws the object's wireframe.
        /// </summary>
        void DrawWireEx(IRenderer render);

        /// <summary>
        /// Draws the object's shadow on the ground.
        /// </summary>
        void DrawShadow(IRenderer render);

        /// <summary>
        /// Draws the object into the stencil buffer for the shadow pass.
        /// </summary>
        void DrawShadowStencil(IRenderer render);

        /// <summary>
        /// Draws the object's reflection on the ground.
        /// </summary>
        void DrawReflection(IRenderer render);
    }
}
