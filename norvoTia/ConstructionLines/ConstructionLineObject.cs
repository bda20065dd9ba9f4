/*
 * Places a construction line entity held in pObj in the scene through displayMat. Drawing pushes
 * displayMat and calls the entity's parameterless DrawWireframe, after the frozen, culling and
 * size checks that each method applies. DrawForSelectionPoint builds pick segments in display
 * space. BuildWireLines writes nothing, so this object adds no data to shared wire buffers.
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

namespace ConstructionLines
{
    [Serializable]
    [LicenseProvider(typeof(LicenseKeyProvider))]
    internal class ConstructionLineObject : norvoTia.Objects.sdHoldObj
    { 
		/// <summary>
		/// Each constructor raises this; the shown code never lowers it.
		/// </summary>
		public static int ConstructionLineCount;
		
	    public ConstructionLineObject(norvoTia.Objects.sdBase parent, norvoTia.Objects.sdBase top) : base(parent, top)
		{
			ConstructionLineCount ++;
			parentObj = parent; topParent = top;
		}

		internal override void DrawBody(norvoTia.External.Rendering.IRenderer renderer)
		{
			if (IsEffectivelyFrozen())
				return;
            var dConstructionLine = (norvoTia.Objects.sdConstructionLine)pObj;
            if (!CheckFrustumStatus(renderer))
                return;
			// A line below the size limit is reduced to its middle point. The return comes before
			// PushMatrix, so the stack stays balanced.
			if (screenSize < renderer.TooSmallLimit)
			{
				renderer.DrawSinglePoint(middlePoint);
				return;
			}

            renderer.PushMatrix();
            renderer.MultMatrix16(displayMat);
            dConstructionLine.DrawWireframe();
            renderer.PopMatrix();
		}

		/// <summary>
		/// This overload does no culling or size test, so it draws unless frozen.
		/// </summary>
		internal override void DrawBody(norvoTia.External.Rendering.IRenderer renderer, bool applyColor)
		{
			if (IsEffectivelyFrozen())	
				return;
            var dConstructionLine = (norvoTia.Objects.sdConstructionLine)pObj;
			if (applyColor)
                SetColor(renderer);

            renderer.PushMatrix();
            renderer.MultMatrix16(displayMat);
            dConstructionLine.DrawWireframe();
            renderer.PopMatrix();
		}

		internal override void DrawLeader(norvoTia.External.Rendering.IRenderer renderer, bool applyColor)
		{
			if (IsEffectivelyFrozen())
				return;
            var dConstructionLine = (norvoTia.Objects.sdConstructionLine)pObj;
			if (!CheckFrustumStatus(renderer))
				return;
			// Colour is set before the size test, so the fallback point is coloured as well.
			if (applyColor)
                SetColor(renderer);
			if(screenSize < renderer.TooSmallLimit)
			{
				renderer.DrawSinglePoint(middlePoint);
				return;
			}

            renderer.PushMatrix();
            renderer.MultMatrix16(displayMat);
            dConstructionLine.DrawWireframe();
            renderer.PopMatrix();
		}

		internal override void DrawForSelectionPoint(norvoTia.External.Rendering.IRenderer renderer, List<norvoTia.Objects.sdSelectBase> selections)
		{
			var dConstructionLine = (norvoTia.Objects.sdConstructionLine)pObj;
			// The loop runs VertexList.Count - 1 times and does nothing with fewer than two
			// vertices. Each pass maps the first two vertices through GetDisplayMatrix, wraps them
			// in an sdSelectLine, and hands the renderer and selection list to PickExtra.
			for (int i = 0; i < dConstructionLine.VertexList.Count - 1; i++)
			{
				var array = new norvoTia.sdGeometry.Point3D[2];
				array[0] = dConstructionLine.VertexList[0];
				array[1] = dConstructionLine.VertexList[1];
				GetDisplayMatrix().TransFormPts(array);
				var dScline = new norvoTia.Objects.sdSelectLine(array[0], array[1]);
				dScline.PickExtra(renderer, selections);
			}
		}
        
		/// <summary>
		/// Leaves both buffers, vertexIndex and lineCount unchanged.
		/// </summary>
		internal override void BuildWireLines(float[] vertices, float[] colors, ref int vertexIndex, ref int lineCount, norvoTia.sdGeometry.sdMatrix matrix)
		{
		}

		static ConstructionLineObject()
		{
			// If validation throws here, the type fails with TypeInitializationException on every
			// later use.
			LicenseManager.Validate(typeof(ConstructionLineObject));
		}
    }
}
