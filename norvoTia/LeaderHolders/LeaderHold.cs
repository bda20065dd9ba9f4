/*
 * Draws a leader object (pObj used as sdLeader) through DrawOutline, passing screenSize and
 * extentSize so the leader can adapt to its on-screen size. UpdateDisplayMatrix has to run first:
 * it builds the combined matrix, refreshes middlePoint, screenSize and extentSize, and stores
 * displayMat in 16-element form. Each draw path pushes displayMat, draws and pops. They differ in
 * whether they check freezing, cull, use the single-point fallback or pass a colour flag. Leaders
 * report a complex line style and count no pattern vertices.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using norvoTia.External.Rendering;
using norvoTia.Objects;
using norvoTia.sdGeometry;

namespace LeaderHolders
{
	[Serializable]
	[LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
	internal class LeaderHold : sdHoldObj
	{
		public static int LeaderCount;

		/// <summary>
		/// Set only by GetTransformedBounds in UpdateDisplayMatrix; it is 0 before the first
		/// update.
		/// </summary>
		private double extentSize;

		[MethodImpl(MethodImplOptions.NoInlining)]
		static LeaderHold()
		{
			LicenseManager.Validate(typeof(LeaderHold));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public LeaderHold(sdBase parent, sdBase top) : base(parent, top)
		{
			LeaderHold.LeaderCount++;
			this.parentObj = parent;
			this.topParent = top;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void DrawBody(IRenderer renderer)
		{
			// No frozen check here, and the colour flag is always false.
			sdLeader sdLeader = this.pObj as sdLeader;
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
			sdLeader.DrawOutline(renderer, false, this.screenSize, this.extentSize);
			renderer.PopMatrix();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void DrawBody(IRenderer renderer, bool applyColor)
		{
			if (this.IsEffectivelyFrozen())
			{
				return;
			}
			sdLeader sdLeader = this.pObj as sdLeader;
			// Draws without culling or a small-size fallback.
			renderer.PushMatrix();
			renderer.MultMatrix16(this.displayMat);
			sdLeader.DrawOutline(renderer, applyColor, this.screenSize, this.extentSize);
			renderer.PopMatrix();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void DrawLeader(IRenderer renderer, bool applyColor)
		{
			if (this.IsEffectivelyFrozen())
			{
				return;
			}
			sdLeader sdLeader = this.pObj as sdLeader;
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
			sdLeader.DrawOutline(renderer, applyColor, this.screenSize, this.extentSize);
			renderer.PopMatrix();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void DrawDirect(IRenderer renderer, bool applyColor)
		{
			sdLeader sdLeader = this.pObj as sdLeader;
			renderer.PushMatrix();
			renderer.MultMatrix16(this.displayMat);
			sdLeader.DrawOutline(renderer, applyColor, this.screenSize, this.extentSize);
			renderer.PopMatrix();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void UpdateDisplayMatrix(sdMatrix parentMatrix)
		{
			sdMatrix sdMatrix = new sdMatrix();
			// An identity local transform means the parent matrix alone places the leader.
			// Otherwise a cloned local matrix is combined with the parent, leaving both source
			// arrays as working copies untouched.
			if (this.transform.IsIdentity())
			{
				sdMatrix.mat = (double[,])parentMatrix.mat.Clone();
			}
			else
			{
				sdMatrix.mat = (double[,])this.transform.mat.Clone();
				parentMatrix.matrix4x4PreMultiply(parentMatrix.mat, sdMatrix.mat);
			}
			// Bounds come from the same combined matrix that becomes displayMat, so culling and
			// drawing agree.
			this.pObj.GetTransformedBounds(ref this.middlePoint, ref this.screenSize, ref this.extentSize, sdMatrix);
			// A new array is allocated on every update rather than reusing the previous
			// displayMat.
			this.displayMat = new double[16];
			sdMatrix.Past4x4to16MatrixOpenGL(sdMatrix.mat, this.displayMat);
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
