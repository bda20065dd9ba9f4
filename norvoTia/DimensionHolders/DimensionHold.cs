/*
 * Renders a dimension object (pObj used as sdDimBase) by passing screenSize and extentSize to
 * DrawWithBounds under displayMat. UpdateDisplayMatrix must run before drawing: it combines the
 * holder's local transform with the parent matrix, refreshes middlePoint, screenSize and
 * extentSize from the transformed bounds, and rebuilds displayMat. The draw entry points differ
 * only in whether they check freezing, cull, fall back to a single point and apply colour. No
 * pattern vertices are counted for dimensions.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using norvoTia.External.Rendering;
using norvoTia.Objects;
using norvoTia.sdGeometry;

namespace DimensionHolders
{
	[Serializable]
	[LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
	internal class DimensionHold : sdHoldObj
	{
		public static int DimensionCount;

		/// <summary>
		/// Filled by GetTransformedBounds in UpdateDisplayMatrix and passed to DrawWithBounds; it
		/// stays 0 until the first update.
		/// </summary>
		private double extentSize;

		[MethodImpl(MethodImplOptions.NoInlining)]
		static DimensionHold()
		{
			LicenseManager.Validate(typeof(DimensionHold));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public DimensionHold(sdBase parent, sdBase top) : base(parent, top)
		{
			DimensionHold.DimensionCount++;
			this.parentObj = parent;
			this.topParent = top;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void DrawBody(IRenderer renderer)
		{
			// This overload has no frozen check and always passes false for colour.
			sdDimBase sdDimBase = this.pObj as sdDimBase;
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
			sdDimBase.DrawWithBounds(renderer, false, this.screenSize, this.extentSize);
			renderer.PopMatrix();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void DrawBody(IRenderer renderer, bool applyColor)
		{
			if (this.IsEffectivelyFrozen())
			{
				return;
			}
			sdDimBase sdDimBase = this.pObj as sdDimBase;
			// No culling or too-small fallback here; the dimension is always drawn in full.
			renderer.PushMatrix();
			renderer.MultMatrix16(this.displayMat);
			sdDimBase.DrawWithBounds(renderer, applyColor, this.screenSize, this.extentSize);
			renderer.PopMatrix();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void DrawLeader(IRenderer renderer, bool applyColor)
		{
			if (this.IsEffectivelyFrozen())
			{
				return;
			}
			sdDimBase sdDimBase = this.pObj as sdDimBase;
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
			sdDimBase.DrawWithBounds(renderer, applyColor, this.screenSize, this.extentSize);
			renderer.PopMatrix();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void DrawDirect(IRenderer renderer, bool applyColor)
		{
			sdDimBase sdDimBase = this.pObj as sdDimBase;
			renderer.PushMatrix();
			renderer.MultMatrix16(this.displayMat);
			sdDimBase.DrawWithBounds(renderer, applyColor, this.screenSize, this.extentSize);
			renderer.PopMatrix();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void UpdateDisplayMatrix(sdMatrix parentMatrix)
		{
			sdMatrix sdMatrix = new sdMatrix();
			// With an identity local transform, the parent matrix is used as is. Otherwise the
			// parent is combined with a clone of the local transform, so neither
			// this.transform.mat nor parentMatrix.mat is used as the working array.
			if (this.transform.IsIdentity())
			{
				sdMatrix.mat = (double[,])parentMatrix.mat.Clone();
			}
			else
			{
				sdMatrix.mat = (double[,])this.transform.mat.Clone();
				parentMatrix.matrix4x4PreMultiply(parentMatrix.mat, sdMatrix.mat);
			}
			// Bounds are computed from the combined matrix, so the culling and size tests later
			// match what displayMat draws.
			this.pObj.GetTransformedBounds(ref this.middlePoint, ref this.screenSize, ref this.extentSize, sdMatrix);
			this.displayMat = new double[16];
			// Converts the 4x4 array into the 16-element form that MultMatrix16 consumes.
			sdMatrix.Past4x4to16MatrixOpenGL(sdMatrix.mat, this.displayMat);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override bool HasComplexLineStyle()
		{
			return true;
		}

		/// <summary>
		/// Leaves count unchanged: dimensions add no pattern vertices.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void CountPatternVertices(ref int count)
		{
		}
	}
}
