/*
 * Places a circle entity held in pObj in the scene through the flat display matrix displayMat. The
 * draw methods skip frozen circles, push displayMat, let the entity draw itself with DrawBody2 or
 * draw precomputed pattern lines, and pop. GetAllPoint and AppendCenterPoints map vertices through
 * the display matrix directly. The circle adds nothing to pattern vertex counts or snap points.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using norvoTia.Constants;
using norvoTia.External;
using norvoTia.External.External;
using norvoTia.sdGeometry;
using Licensing3;

namespace Circles
{
    [Serializable]
    [LicenseProvider(typeof(LicenseKeyProvider))]
    internal class CircleObject : norvoTia.Objects.sdHoldObj
    { 
		/// <summary>
		/// Each constructor raises this; the shown code never lowers it.
		/// </summary>
		public static int CircleCount;

	    public CircleObject(norvoTia.Objects.sdBase parent, norvoTia.Objects.sdBase top) : base(parent, top)
		{
			CircleCount ++;
			parentObj = parent; topParent = top;
		}
        
		internal override void DrawBody(norvoTia.External.Rendering.IRenderer renderer)
		{
			if (IsEffectivelyFrozen())
				return;
            var dCircle = (norvoTia.Objects.sdCircle)pObj;
            if (!CheckFrustumStatus(renderer))
                return;
			// A circle smaller on screen than the renderer's limit is reduced to its middle point.
			// Both this test and culling return before PushMatrix, so the matrix stack stays
			// balanced.
			if (screenSize < renderer.TooSmallLimit)
			{
				renderer.DrawSinglePoint(middlePoint);
				return;
			}
            renderer.PushMatrix();
            renderer.MultMatrix16(displayMat);
			dCircle.DrawBody2(renderer);
            renderer.PopMatrix();
		}

		/// <summary>
		/// This overload does no culling or size test, so it draws unless frozen.
		/// </summary>
		internal override void DrawBody(norvoTia.External.Rendering.IRenderer renderer, bool applyColor)
		{
			if (IsEffectivelyFrozen())	
				return;
            var dCircle = (norvoTia.Objects.sdCircle)pObj;
			if (applyColor)
                SetColor(renderer);
            renderer.PushMatrix();
            renderer.MultMatrix16(displayMat);
            // The stored segments are drawn only for a ByBlock line type when both pattern arrays
            // exist; all other cases fall back to DrawBody2.
            if (dCircle.LineTypePtr.ByLineType == norvoTia.Constants.ByType.ByBlock)
            {
                if (patternStartPoints != null && patternEndPoints != null)
                    renderer.DrawLines(patternStartPoints, patternEndPoints);
                else
                    dCircle.DrawBody2(renderer);
            }
            else if (dCircle.LineTypePtr.ByLineType == norvoTia.Constants.ByType.ByLayer)
            {
                dCircle.DrawBody2(renderer);
            }
            else
            {
                dCircle.DrawBody2(renderer);
            }
            renderer.PopMatrix();
		}

		internal override void DrawLeader(norvoTia.External.Rendering.IRenderer renderer, bool applyColor)
		{
			if (IsEffectivelyFrozen())
				return;
            var dCircle = (norvoTia.Objects.sdCircle)pObj;
			if (!CheckFrustumStatus(renderer))
				return;
			// Unlike DrawBody, a circle below the size limit draws nothing here. Colour is set
			// only once the circle is known to be drawn.
			if (screenSize < renderer.TooSmallLimit)
			{
				return;
			}
			if (applyColor)
                SetColor(renderer);
            renderer.PushMatrix();
            renderer.MultMatrix16(displayMat);
            if (dCircle.LineTypePtr.ByLineType == norvoTia.Constants.ByType.ByBlock)
            {
                if (patternStartPoints != null && patternEndPoints != null)
                    renderer.DrawLines(patternStartPoints, patternEndPoints);
                else
                    dCircle.DrawBody2(renderer);
            }
            else if (dCircle.LineTypePtr.ByLineType == norvoTia.Constants.ByType.ByLayer)
            {
                dCircle.DrawBody2(renderer);
            }
            else
            {
                dCircle.DrawBody2(renderer);
            }
            renderer.PopMatrix();
		}
		
		public override void GetAllPoint(Point3DList points)
		{
			var dCircle = (norvoTia.Objects.sdCircle)pObj;
			dCircle.GetAllPoint(points);
			var sdM = new sdMatrix();
            // The 16-value displayMat is unpacked into 4x4 form before the points are transformed.
            sdMatrix.PastOpenGL16to4x4Matrix(displayMat, sdM.mat);
			sdM.TransFormPts(points);
		}

		internal override bool HasComplexLineStyle()
		{
			return true;
		}


		internal override void CountPatternVertices(ref int count) {}
	    

		internal override void AppendCenterPoints(Point3DList points)
		{
			var dCircle = (norvoTia.Objects.sdCircle) pObj;

			// TransFormPts works on arrays, so the circle's first vertex passes through a
			// one-element array. It is mapped by GetDisplayMatrix and then appended to points.
			var array = new Point3D[1];
			array[0] = dCircle.VertexList[0];
			GetDisplayMatrix().TransFormPts(array); 
			points.Add(array[0]);
		}

		internal override void AddSnapPoints(norvoTia.Objects.sdSelectBase selection, List<SnapPoint> snapPoints)
		{
		}
		static CircleObject()
		{
			// If validation throws here, the type fails with TypeInitializationException on every
			// later use.
			LicenseManager.Validate(typeof(CircleObject));
		}

    }
}
