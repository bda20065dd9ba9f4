/*
 * Draws the selected object under its own transform: the matrix is pushed onto the renderer's
 * stack and multiplied in, then the target is drawn and the stack is restored.
 */
using System.ComponentModel;
using norvoTia.External.Rendering;
using norvoTia.Objects;

namespace Rendering.Selection {
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    internal class SelectionRenderer : ISelect {
        public sdBase Target;
        private readonly double[] transformMatrix;

        public SelectionRenderer(sdBase target, double[] matrix) {
            Target = target;
            transformMatrix = matrix;
        }

        static SelectionRenderer() {
            LicenseManager.Validate(typeof(SelectionRenderer));
        }

        public void DrawSelect(sdRenderMisc render) {
            // Push and pop bracket the multiply so the transform applies only to this target and
            // does not leak into later drawing.
            render.PushMatrix();
            render.MultMatrix16(transformMatrix);
            Target.Draw(false);
            render.PopMatrix();
        }
    }
}
