/*
 * Places a hatch entity held in pObj in the scene. UpdateDisplayMatrix must run before drawing. It
 * combines the parent matrix with the local transform, asks the entity for its middle point,
 * screen size and hatchSpacing under that matrix, and stores the flattened result in displayMat.
 * Depending on screen size, the draw methods then show a single point, a plain boundary, or the
 * hatch drawn with hatchSpacing.
 */
using System;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using norvoTia.Constants;
using norvoTia.External;
using norvoTia.External.External;
using norvoTia.sdGeometry;
using Licensing3;

namespace Hatches
{
    [Serializable]
    [LicenseProvider(typeof(LicenseKeyProvider))]
    internal class HatchObject : norvoTia.Objects.sdHoldObj
    {
		public static int HatchCount;
		/// <summary>
		/// Only UpdateDisplayMatrix sets this, through GetTransformedBounds; until then it holds 0.
		/// </summary>
		private double hatchSpacing;

	    public HatchObject(norvoTia.Objects.sdBase parent, norvoTia.Objects.sdBase top) : base(parent, top)
		{
	        HatchCount++;
			parentObj = parent; topParent = top;
		}
		
		internal override void DrawBody(norvoTia.External.Rendering.IRenderer renderer, bool applyColor)
		{
			if (IsEffectivelyFrozen())
				return;
		    var dhatch = (norvoTia.Objects.sdPolyhatch) pObj;
            // Colour comes straight from the hatch's line colour, not through SetColor.
            if (applyColor)
                renderer.Set2DColor(dhatch.LineColor._colorOgl);
            renderer.PushMatrix();
            renderer.MultMatrix16(displayMat);
            dhatch.DrawBoundaryWithSpacing(renderer, hatchSpacing);
            renderer.PopMatrix();
		}

		internal override void DrawBody(norvoTia.External.Rendering.IRenderer renderer)
		{
			if (IsEffectivelyFrozen())
				return;
            var dhatch = (norvoTia.Objects.sdPolyhatch)pObj;
            if (!CheckFrustumStatus(renderer))
				return;
            if (screenSize < renderer.TooSmallLimit)
            {
                renderer.DrawSinglePoint(middlePoint);
                return;
            }
            renderer.PushMatrix();
            renderer.MultMatrix16(displayMat);
			dhatch.DrawBoundaryPathsPlain(renderer);
            renderer.PopMatrix();
		}

		internal override void DrawLeader(norvoTia.External.Rendering.IRenderer renderer, bool applyColor)
		{
			if (IsEffectivelyFrozen())
				return;
            var dhatch = (norvoTia.Objects.sdPolyhatch)pObj;
            if (!CheckFrustumStatus(renderer))
				return;
			if (applyColor)
                renderer.Set2DColor(dhatch.LineColor._colorOgl);
			// Below SmallLimitHatch only a point is drawn. Below SmallLimitHatchPattern the entity
			// draws through DrawAllObject. Otherwise the hatch is drawn with the stored spacing.
			if (screenSize < renderer.SmallLimitHatch)
			{
				renderer.DrawSinglePoint(middlePoint);
				return;
			}
            renderer.PushMatrix();
            renderer.MultMatrix16(displayMat);
            if (screenSize < renderer.SmallLimitHatchPattern)
                dhatch.DrawAllObject(renderer);
            else
                dhatch.DrawHatchWithSpacing(renderer, hatchSpacing);
            renderer.PopMatrix();
		}


        internal override void UpdateDisplayMatrix(norvoTia.sdGeometry.sdMatrix parentMatrix)
        {
            var value = new norvoTia.sdGeometry.sdMatrix();
            // With an identity local transform the parent matrix is used unchanged and the
            // multiply is skipped. Cloning keeps value from sharing an array with parentMatrix or
            // transform.
            if (transform.IsIdentity())
            {
                value.mat = (double[,])parentMatrix.mat.Clone();
            }
            else
            {
                value.mat = (double[,])transform.mat.Clone();
                parentMatrix.matrix4x4PreMultiply(parentMatrix.mat, value.mat);
            }
            // The bounds are taken from the combined matrix, so middlePoint, screenSize and
            // hatchSpacing match the displayMat built next.
            pObj.GetTransformedBounds(ref middlePoint, ref screenSize, ref hatchSpacing, value);
            displayMat = new double[16];
            norvoTia.sdGeometry.sdMatrix.Past4x4to16MatrixOpenGL(value.mat, displayMat);
        }

        internal override bool HasComplexLineStyle()
		{
			return true;
		}
        
		internal override void CountPatternVertices(ref int count) { }

		static HatchObject()
		{
			// If validation throws here, the type fails with TypeInitializationException on every
			// later use.
			LicenseManager.Validate(typeof(HatchObject));
		}

    }
}
