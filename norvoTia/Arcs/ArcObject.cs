/*
 * Places an arc entity held in pObj in the scene through the flat display matrix displayMat and
 * draws it with an IRenderer. Each draw method returns early when the arc is frozen, culled or too
 * small on screen. Otherwise it pushes displayMat, draws the arc's wireframe or its precomputed
 * pattern lines, and pops. GetAllPoint and BuildWireLines instead map the arc's points into a
 * target space themselves, and BuildWireLines packs them into shared vertex and colour buffers.
 */
using System;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using norvoTia.Constants;
using norvoTia.External;
using norvoTia.External.External;
using norvoTia.sdGeometry;
using norvoTia.Utility;
using Licensing3;

namespace Arcs
{
    [Serializable]
    [LicenseProvider(typeof(LicenseKeyProvider))]
    internal class ArcObject : norvoTia.Objects.sdHoldObj
    { 
		/// <summary>
		/// Each constructor raises this; the shown code never lowers it.
		/// </summary>
		public static int ArcCount;
		
	    public ArcObject(norvoTia.Objects.sdBase parent, norvoTia.Objects.sdBase top) : base(parent, top)
		{
			ArcCount ++;
			parentObj = parent; topParent = top;
		}

		public override void GetAllPoint(Point3DList points)
		{
			var dArc = (norvoTia.Objects.ArcEntity)pObj;
			dArc.GetAllPoint(points);
			var sdM = new sdMatrix();
            // displayMat is kept as 16 values in OpenGL order, so it is unpacked into the 4x4 form
            // that TransFormPts uses.
            sdMatrix.PastOpenGL16to4x4Matrix(displayMat, sdM.mat);
			sdM.TransFormPts(points);
		}

		internal override void DrawBody(norvoTia.External.Rendering.IRenderer renderer)
		{
			if (IsEffectivelyFrozen())
				return;
            var dArc = (norvoTia.Objects.ArcEntity)pObj;
            // Culling and the size test return before PushMatrix, so an early exit never leaves
            // the renderer's matrix stack unbalanced.
            if (!CheckFrustumStatus(renderer))
                return;
			if (screenSize < renderer.TooSmallLimit)
			{
				renderer.DrawSinglePoint(middlePoint);
				return;
			}
            renderer.PushMatrix();
            renderer.MultMatrix16(displayMat);
			dArc.DrawWireframe(renderer);
            renderer.PopMatrix();
		}

		/// <summary>
		/// Unlike the one-argument overload, this one does no culling or size test, so it draws
		/// unless frozen.
		/// </summary>
		internal override void DrawBody(norvoTia.External.Rendering.IRenderer renderer, bool applyColor)
		{
            if (IsEffectivelyFrozen())
                return;
            var dArc = (norvoTia.Objects.ArcEntity)pObj;
			if (applyColor)
                SetColor(renderer);
            renderer.PushMatrix();
            renderer.MultMatrix16(displayMat);
            // The stored pattern segments are drawn only for a ByBlock line type when both arrays
            // exist; every other case draws the plain wireframe.
            if (dArc.LineTypePtr.ByLineType == norvoTia.Constants.ByType.ByBlock)
            {
                if (patternStartPoints != null && patternEndPoints != null)
                    renderer.DrawLines(patternStartPoints, patternEndPoints);
                else
                    dArc.DrawWireframe(renderer);
            }
            else if (dArc.LineTypePtr.ByLineType == norvoTia.Constants.ByType.ByLayer)
            {
                dArc.DrawWireframe(renderer);
            }
            else
            {
                dArc.DrawWireframe(renderer);
            }
            renderer.PopMatrix();
		}

		internal override void DrawLeader(norvoTia.External.Rendering.IRenderer renderer, bool applyColor)
		{
            if (IsEffectivelyFrozen())
                return;
            var dArc = (norvoTia.Objects.ArcEntity)pObj;
			if (!CheckFrustumStatus(renderer))
				return;
			// Colour is set before the size test, so the fallback single point also gets the arc's
			// colour.
			if (applyColor)
                SetColor(renderer);
			if (screenSize < renderer.TooSmallLimit)
			{
				renderer.DrawSinglePoint(middlePoint);
				return;
			}
            renderer.PushMatrix();
            renderer.MultMatrix16(displayMat);
            if (dArc.LineTypePtr.ByLineType == norvoTia.Constants.ByType.ByBlock)
            {
                if (patternStartPoints != null && patternEndPoints != null)
                    renderer.DrawLines(patternStartPoints, patternEndPoints);
                else
                    dArc.DrawWireframe(renderer);
            }
            else if (dArc.LineTypePtr.ByLineType == norvoTia.Constants.ByType.ByLayer)
            {
                dArc.DrawWireframe(renderer);
            }
            else
            {
                dArc.DrawWireframe(renderer);
            }
            renderer.PopMatrix();
		}


		internal override bool HasComplexLineStyle()
		{
			return true;
		}

		internal override void CountPatternVertices(ref int count)
		{
			if (needsRegen2)
				return;
			// SegmentCount is static, so each arc adds the same amount. With SegmentCount 32 the
			// count grows by (32 - 1) * 2 = 62. Nothing is added while needsRegen2 is set.
			count += (norvoTia.Objects.ArcEntity.SegmentCount - 1) * 2;
		}
        
		internal override void BuildWireLines(float[] vertices, float[] colors, ref int vertexIndex, ref int lineCount, norvoTia.sdGeometry.sdMatrix matrix)
		{
			if (pObj.Frozen)
                return;
            float[] vertexColour = GetEffectiveColor();
            Point3D[] arcPoints = null;
            pObj.CopyVerticesTo(ref arcPoints);
            matrix.TransFormPts(arcPoints);
            // Each pair of neighbouring points becomes one segment, written at matching offsets in
            // vertices and colors. With 4 points that is 3 segments, 18 floats, vertexIndex + 18
            // and lineCount + 6. A single point writes nothing.
            for (int i = 0; i < arcPoints.Length - 1; i++)
            {
                int baseIndex = vertexIndex;
                vertices[baseIndex] = (float)arcPoints[i].x;
                vertices[baseIndex + 1] = (float)arcPoints[i].y;
                vertices[baseIndex + 2] = (float)arcPoints[i].Z;
                vertices[baseIndex + 3] = (float)arcPoints[i + 1].x;
                vertices[baseIndex + 4] = (float)arcPoints[i + 1].y;
                vertices[baseIndex + 5] = (float)arcPoints[i + 1].Z;
                Array.Copy(vertexColour, 0, colors, baseIndex, 3);
                Array.Copy(vertexColour, 0, colors, baseIndex + 3, 3);
                vertexIndex += 6;
            }
            lineCount += 2 * (arcPoints.Length - 1);
		}
        
		static ArcObject()
		{
			// LicenseManager.Validate throws when no licence is granted. Thrown from a static
			// constructor, this makes the type fail with TypeInitializationException on every
			// later use.
			LicenseManager.Validate(typeof(ArcObject));
		}

    }
}
