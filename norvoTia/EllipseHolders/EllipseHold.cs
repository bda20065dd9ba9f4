/*
 * Draws one ellipse object for display and picking: its body and leader are drawn under a stored
 * 16-element placement matrix, and its points can be read back in display space. Each draw method
 * first returns early for frozen items. DrawBody(renderer) and DrawLeader also return when
 * CheckFrustumStatus fails, and they draw a single middle point for items below the renderer's
 * size limit. DrawBody(renderer, applyColor) skips both tests. Every path that pushes a matrix
 * pops it before returning. The static constructor validates the license before the type is first
 * used, and each instance increments a shared counter.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using norvoTia.Constants;
using norvoTia.External.Rendering;
using norvoTia.Objects;
using norvoTia.sdGeometry;

namespace EllipseHolders
{
	/// <summary>
	/// Display holder for one sdEllipse, drawn as an open shape under its placement matrix.
	/// </summary>
	[Serializable]
	[LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
	internal class EllipseHold : sdHoldObj
	{
		/// <summary>
		/// Incremented by every constructor call and never decremented here.
		/// </summary>
		public static int EllipseCount;

		[MethodImpl(MethodImplOptions.NoInlining)]
		static EllipseHold()
		{
			LicenseManager.Validate(typeof(EllipseHold));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public EllipseHold(sdBase parent, sdBase top) : base(parent, top)
		{
			EllipseHold.EllipseCount++;
			this.parentObj = parent;
			this.topParent = top;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void DrawBody(IRenderer renderer)
		{
			if (this.IsEffectivelyFrozen())
			{
				return;
			}
			sdEllipse sdEllipse = this.pObj as sdEllipse;
			if (!this.CheckFrustumStatus(renderer))
			{
				return;
			}
			if (this.screenSize < renderer.TooSmallLimit)
			{
				renderer.DrawSinglePoint(this.middlePoint);
				return;
			}
			// The matching pop restores the renderer's matrix, so later items are not drawn under
			// this ellipse's placement.
			renderer.PushMatrix();
			renderer.MultMatrix16(this.displayMat);
			sdEllipse.RenderOpenShape(renderer);
			renderer.PopMatrix();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void DrawLeader(IRenderer renderer, bool applyColor)
		{
			if (this.IsEffectivelyFrozen())
			{
				return;
			}
			sdEllipse sdEllipse = this.pObj as sdEllipse;
			if (!this.CheckFrustumStatus(renderer))
			{
				return;
			}
			// Colour is applied before the tiny-item test so the single point also takes the
			// item's colour.
			if (applyColor)
			{
				this.SetColor(renderer);
			}
			if (this.screenSize < renderer.TooSmallLimit)
			{
				renderer.DrawSinglePoint(this.middlePoint);
				return;
			}
			renderer.PushMatrix();
			renderer.MultMatrix16(this.displayMat);
			// By-block styles use the precomputed dash segments when both arrays exist; every
			// other case draws the ellipse's own shape.
			if (sdEllipse.LineTypePtr.ByLineType == ByType.ByBlock)
			{
				if (this.patternStartPoints != null && this.patternEndPoints != null)
				{
					renderer.DrawLines(this.patternStartPoints, this.patternEndPoints);
				}
				else
				{
					sdEllipse.RenderOpenShape(renderer);
				}
			}
			else if (sdEllipse.LineTypePtr.ByLineType == ByType.ByLayer)
			{
				sdEllipse.RenderOpenShape(renderer);
			}
			else
			{
				sdEllipse.RenderOpenShape(renderer);
			}
			renderer.PopMatrix();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void GetAllPoint(Point3DList points)
		{
			sdEllipse sdEllipse = this.pObj as sdEllipse;
			sdEllipse.GetAllPoint(points);
			// The ellipse fills the list in its own space, and the transform below moves those
			// points into display space.
			sdMatrix sdMatrix = new sdMatrix();
			// The stored matrix is the 16-element form, so it is unpacked back into a 4x4 before
			// transforming.
			sdMatrix.PastOpenGL16to4x4Matrix(this.displayMat, sdMatrix.mat);
			sdMatrix.TransFormPts(points);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void DrawBody(IRenderer renderer, bool applyColor)
		{
			if (this.IsEffectivelyFrozen())
			{
				return;
			}
			sdEllipse sdEllipse = this.pObj as sdEllipse;
			// Unlike the single-argument overload, there is no frustum or size test here, so an
			// unfrozen ellipse is always drawn in full.
			if (applyColor)
			{
				this.SetColor(renderer);
			}
			renderer.PushMatrix();
			renderer.MultMatrix16(this.displayMat);
			if (sdEllipse.LineTypePtr.ByLineType == ByType.ByBlock)
			{
				if (this.patternStartPoints != null && this.patternEndPoints != null)
				{
					renderer.DrawLines(this.patternStartPoints, this.patternEndPoints);
				}
				else
				{
					sdEllipse.RenderOpenShape(renderer);
				}
			}
			else if (sdEllipse.LineTypePtr.ByLineType == ByType.ByLayer)
			{
				sdEllipse.RenderOpenShape(renderer);
			}
			else
			{
				sdEllipse.RenderOpenShape(renderer);
			}
			renderer.PopMatrix();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override bool HasComplexLineStyle()
		{
			// Always returns true, without checking the ellipse's actual line style.
			return true;
		}

		/// <summary>
		/// Leaves the count unchanged, so an ellipse adds no pattern vertices.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void CountPatternVertices(ref int count)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void AppendCenterPoints(Point3DList points)
		{
			sdEllipse sdEllipse = this.pObj as sdEllipse;
			Point3D[] array = new Point3D[1];
			// Only vertex 0 is moved into display space and appended. An empty vertex list throws
			// at this index.
			array[0] = sdEllipse.VertexList[0];
			this.GetDisplayMatrix().TransFormPts(array);
			points.Add(array[0]);
		}
	}
}
