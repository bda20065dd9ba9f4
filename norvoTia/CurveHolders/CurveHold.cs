/*
 * Wraps a curve object (pObj used as sdCurve) for display, picking and wireframe export. The draw
 * methods return early for frozen holders, cull with CheckFrustumStatus, and draw just middlePoint
 * when screenSize is below the renderer's TooSmallLimit. Otherwise they wrap drawing in
 * PushMatrix, MultMatrix16(displayMat) and PopMatrix, so the cached display matrix applies only to
 * this curve. Picking turns each segment into an sdSelectLine in display space. BuildWireLines
 * appends segment endpoints and colours to caller-owned flat arrays and advances the shared offset
 * and lineCount.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using norvoTia.Constants;
using norvoTia.External.Rendering;
using norvoTia.Objects;
using norvoTia.sdGeometry;

namespace CurveHolders
{
	/// <summary>
	/// The license is checked in the static constructor, so it runs once per type before the first
	/// instance or static member use.
	/// </summary>
	[Serializable]
	[LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
	internal class CurveHold : sdHoldObj
	{
		/// <summary>
		/// Every constructor call adds one and nothing here subtracts, so this counts
		/// constructions, not live instances.
		/// </summary>
		public static int CurveCount;

		[MethodImpl(MethodImplOptions.NoInlining)]
		static CurveHold()
		{
			// LicenseManager.Validate throws when no valid license is granted, which makes the
			// type initializer fail and the class unusable.
			LicenseManager.Validate(typeof(CurveHold));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public CurveHold(sdBase parent, sdBase top) : base(parent, top)
		{
			CurveHold.CurveCount++;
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
			// This overload draws nothing for a solid curve of width 1 or less; only wide or
			// patterned curves are drawn here.
			if (this.pObj.PenWidth > 1f || this.pObj.LineTypePtr.linePattern != null)
			{
				sdCurve curve = this.pObj as sdCurve;
				// Culling comes before the size test, so off-screen curves draw neither the body
				// nor the fallback point.
				if (!this.CheckFrustumStatus(renderer))
				{
					return;
				}
				if (this.screenSize < renderer.TooSmallLimit)
				{
					renderer.DrawSinglePoint(this.middlePoint);
					return;
				}
				// Every PushMatrix is matched by a PopMatrix with no return in between, so the
				// matrix stack stays balanced.
				renderer.PushMatrix();
				renderer.MultMatrix16(this.displayMat);
				curve.DrawWithLimit(renderer);
				renderer.PopMatrix();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void DrawBody(IRenderer renderer, bool applyColor)
		{
			if (this.IsEffectivelyFrozen())
			{
				return;
			}
			// Unlike the other DrawBody, this one does no frustum or too-small check; the caller
			// decides visibility.
			if (this.HasComplexLineStyle())
			{
				sdCurve curve = this.pObj as sdCurve;
				if (applyColor)
				{
					this.SetColor(renderer);
				}
				renderer.PushMatrix();
				renderer.MultMatrix16(this.displayMat);
				// The plain polyline is drawn first and the line-type overlay second, both under
				// displayMat.
				renderer.DrawLine(curve.VertexList, curve.Closed);
				// For ByBlock, the precomputed pattern segments are used only when both start and
				// end arrays exist. All other cases fall back to DrawWithLimit, as do ByLayer and
				// any other line type.
				if (curve.LineTypePtr.ByLineType == ByType.ByBlock)
				{
					if (this.patternStartPoints != null && this.patternEndPoints != null)
					{
						renderer.DrawLines(this.patternStartPoints, this.patternEndPoints);
					}
					else
					{
						curve.DrawWithLimit(renderer);
					}
				}
				else if (curve.LineTypePtr.ByLineType == ByType.ByLayer)
				{
					curve.DrawWithLimit(renderer);
				}
				else
				{
					curve.DrawWithLimit(renderer);
				}
				renderer.PopMatrix();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void DrawLeader(IRenderer renderer, bool applyColor)
		{
			if (this.IsEffectivelyFrozen())
			{
				return;
			}
			if (this.HasComplexLineStyle())
			{
				sdCurve curve = this.pObj as sdCurve;
				if (!this.CheckFrustumStatus(renderer))
				{
					return;
				}
				// Colour is set before the size test, so the fallback single point is also drawn
				// in the curve's colour.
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
				renderer.DrawLine(curve.VertexList, curve.Closed);
				if (curve.LineTypePtr.ByLineType == ByType.ByBlock)
				{
					if (this.patternStartPoints != null && this.patternEndPoints != null)
					{
						renderer.DrawLines(this.patternStartPoints, this.patternEndPoints);
					}
					else
					{
						curve.DrawWithLimit(renderer);
					}
				}
				else if (curve.LineTypePtr.ByLineType == ByType.ByLayer)
				{
					curve.DrawWithLimit(renderer);
				}
				else
				{
					curve.DrawWithLimit(renderer);
				}
				renderer.PopMatrix();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void DrawForSelectionPoint(IRenderer renderer, List<sdSelectBase> selection)
		{
			// Picking checks only DispStatus, not the frozen state used by the draw methods.
			if (this.InteractionAttributes.DispStatus != DisplayStatus.fail)
			{
				// An open curve with n vertices has n-1 segments, and a closed one adds the
				// closing edge. For example, 4 closed vertices give 4 segments, and i = 3 pairs
				// vertex 3 with vertex (3+1)%4 = 0.
				int segmentCount = (this.pObj as sdCurve).VertexList.Count - 1;
				if ((this.pObj as sdCurve).Closed)
				{
					segmentCount++;
				}
				sdMatrix displayMatrix = this.GetDisplayMatrix();
				for (int i = 0; i < segmentCount; i++)
				{
					Point3D[] segmentEnds = new Point3D[2];
					segmentEnds[0] = (this.pObj as sdCurve).VertexList[i];
					segmentEnds[1] = (this.pObj as sdCurve).VertexList[(i + 1) % (this.pObj as sdCurve).VertexList.Count];
					// Endpoints are moved into display space before the pick line is built, so
					// picking matches what is drawn.
					displayMatrix.TransFormPts(segmentEnds);
					sdSelectLine selectLine = new sdSelectLine(segmentEnds[0], segmentEnds[1]);
					selectLine.PickExtra(renderer, selection);
				}
				return;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void BuildWireLines(float[] vertices, float[] colors, ref int offset, ref int lineCount, sdMatrix parentMatrix)
		{
			if (!this.IsEffectivelyFrozen())
			{
				try
				{
					float[] vertexColour = this.GetEffectiveColor();
					Point3D[] curvePoints = null;
					// CopyVerticesTo fills curvePoints; if it stays null, nothing is written and
					// the counters are untouched.
					this.pObj.CopyVerticesTo(ref curvePoints);
					if (curvePoints != null)
					{
						// Points are transformed in place by the caller's parentMatrix, not by
						// displayMat.
						parentMatrix.TransFormPts(curvePoints, curvePoints.Length);
						// Each segment takes 6 floats (two xyz points) in vertices and the 6
						// colour floats at the same index; only the first three colour components
						// are copied per point. For example, 3 points give 2 segments: offset
						// advances by 12 and lineCount by 4.
						for (int i = 0; i < curvePoints.Length - 1; i++)
						{
							int baseIndex = offset;
							vertices[baseIndex] = (float)curvePoints[i].x;
							vertices[baseIndex + 1] = (float)curvePoints[i].y;
							vertices[baseIndex + 2] = (float)curvePoints[i].Z;
							vertices[baseIndex + 3] = (float)curvePoints[i + 1].x;
							vertices[baseIndex + 4] = (float)curvePoints[i + 1].y;
							vertices[baseIndex + 5] = (float)curvePoints[i + 1].Z;
							Array.Copy(vertexColour, 0, colors, baseIndex, 3);
							Array.Copy(vertexColour, 0, colors, baseIndex + 3, 3);
							offset += 6;
						}
						// lineCount grows by two per segment, one for each endpoint written.
						lineCount += 2 * (curvePoints.Length - 1);
					}
				}
				catch
				{
				}
				return;
			}
		}
	}
}
