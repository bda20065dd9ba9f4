/*
 * Draws an image object (pObj used as sdImage) under the holder's displayMat, which this class
 * does not compute itself. The colour-aware DrawBody and DrawLeader optionally set the 2D colour
 * from the image's LineColor and call DrawIfVisible. The plain DrawBody culls, falls back to a
 * single point when small, and calls the image's own DrawBody. The line-style query reports true
 * and no pattern vertices are counted.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using norvoTia.External.Rendering;
using norvoTia.Objects;
using norvoTia.sdGeometry;

namespace ImageHolders
{
	[Serializable]
	[LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
	internal class ImageHold : sdHoldObj
	{
		public static int ImageCount;

		[MethodImpl(MethodImplOptions.NoInlining)]
		static ImageHold()
		{
			LicenseManager.Validate(typeof(ImageHold));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ImageHold(sdBase parent, sdBase top) : base(parent, top)
		{
			ImageHold.ImageCount++;
			this.parentObj = parent;
			this.topParent = top;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void DrawBody(IRenderer renderer, bool applyColor)
		{
			if (this.IsEffectivelyFrozen())
			{
				return;
			}
			sdImage sdImage = this.pObj as sdImage;
			if (applyColor)
			{
				// The colour goes through Set2DColor, using the image's line colour in renderer
				// form.
				renderer.Set2DColor(sdImage.LineColor._colorOgl);
			}
			renderer.PushMatrix();
			renderer.MultMatrix16(this.displayMat);
			// This overload does no frustum or size check before drawing.
			sdImage.DrawIfVisible(renderer);
			renderer.PopMatrix();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void DrawBody(IRenderer renderer)
		{
			if (this.IsEffectivelyFrozen())
			{
				return;
			}
			sdImage sdImage = this.pObj as sdImage;
			if (!this.CheckFrustumStatus(renderer))
			{
				return;
			}
			if (this.screenSize < renderer.TooSmallLimit)
			{
				renderer.DrawSinglePoint(this.middlePoint);
				return;
			}
			renderer.PushMatrix();
			renderer.MultMatrix16(this.displayMat);
			// Unlike the other two paths, this one calls sdImage.DrawBody rather than
			// DrawIfVisible.
			sdImage.DrawBody(renderer);
			renderer.PopMatrix();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void DrawLeader(IRenderer renderer, bool applyColor)
		{
			if (this.IsEffectivelyFrozen())
			{
				return;
			}
			sdImage sdImage = this.pObj as sdImage;
			if (!this.CheckFrustumStatus(renderer))
			{
				return;
			}
			if (applyColor)
			{
				renderer.Set2DColor(sdImage.LineColor._colorOgl);
			}
			if (this.screenSize < renderer.TooSmallLimit)
			{
				renderer.DrawSinglePoint(this.middlePoint);
				return;
			}
			renderer.PushMatrix();
			renderer.MultMatrix16(this.displayMat);
			sdImage.DrawIfVisible(renderer);
			renderer.PopMatrix();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override bool HasComplexLineStyle()
		{
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void CountPatternVertices(ref int count)
		{
		}
	}
}
