/*
 * Draws a three-point arc as a click sequence counted in clickCount. The first click starts a
 * rubber line from the picked point. The second click swaps that line for an arc whose vertex 1
 * follows the cursor, and the third click adds the arc to the drawing. OnMouseMove passes cursor
 * positions to the rubber tool, and OnRubberMouseMove, subscribed to that tool's mouseMove event,
 * moves the live vertex. At each click an active object snap replaces the raw cursor point.
 */
using norvoTia.Constants;
using norvoTia.External.Rendering;
using norvoTia.Main;
using norvoTia.Objects;
using norvoTia.Tools;
using norvoTia.Visual;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using App.Arcs;
using sdGeometry = norvoTia.sdGeometry;

namespace App.Arcs
{
	[global::System.ComponentModel.LicenseProvider(typeof(global::Licensing3.LicenseKeyProvider))]
	internal class DrawArcTool : sdTool
	{
		/// <summary>
		/// The arc in progress; set only from the second click until FinishArc or Escape clears it.
		/// </summary>
		private ArcEntity arc;

		/// <summary>
		/// Clicks taken so far: 0 when idle, 2 after the first click (it is advanced twice in
		/// OnMouseDown), 3 after the second.
		/// </summary>
		private int clickCount;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public DrawArcTool()
		{
			clickCount = 0;
		}

		/// <summary>
		/// LicenseManager.Validate throws LicenseException when the provider named on the class
		/// grants no license, so the type cannot initialize without one.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		static DrawArcTool()
		{
			LicenseManager.Validate(typeof(DrawArcTool));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void OnMouseDown(sdDrawArea drawArea, sdMouseEventArgs e)
		{
			End = false;
			sdGeometry.Point2D point2d = new sdGeometry.Point2D(e.X, e.Y);
			sdGeometry.Point3D mapPoint = drawArea.GetMapPoint(point2d);
			// Second click: the window point is nudged 0.2 right before mapping, so without a snap
			// the arc's later vertices start just off the clicked pixel.
			if (clickCount == 2)
			{
				point2d.X += 0.2;
				mapPoint = drawArea.GetMapPoint(point2d);
				EnablePolar(drawArea);
				if (drawArea.Osnap.SnapType != 0)
				{
					mapPoint = drawArea.Osnap.WorldPoint;
				}
				// Vertex 0 comes from the rubber line's start (the first click), and vertices 1
				// and 2 both start at the new point; pDragHandleNum = 1 makes vertex 1 the one
				// that tracks the cursor.
				arc = drawArea.CreateArc(HandleMoveLine.VertexList[0], mapPoint, mapPoint);
				drawArea.Refresh();
				List<sdBase> rubberArcList = new List<sdBase>();
				rubberArcList.Add(arc);
				drawArea.GetRubberXorTool().Start(rubberArcList);
				pDragHandleNum = 1;
				drawArea.DeleteObj(HandleMoveLine);
				HandleMoveLine = null;
			}
			if (arc == null)
			{
				if (drawArea.Osnap.SnapType != 0)
				{
					mapPoint = drawArea.Osnap.WorldPoint;
				}
				// With no arc yet, the count is reset and set to 1 here, then reaches 2 at the end
				// of the method.
				clickCount = 0;
				clickCount++;
				HandleMoveLine = CreateLine(mapPoint, mapPoint, drawArea);
				pDragHandleNum = 1;
				drawArea.GetRubberXorTool().mouseMove += OnRubberMouseMove;
				List<sdBase> rubberLineList = new List<sdBase>();
				rubberLineList.Add(HandleMoveLine);
				drawArea.GetRubberXorTool().Start(rubberLineList);
			}
			// Third click: the count reached 3 at the end of the second click.
			if (clickCount >= 3)
			{
				FinishArc(drawArea);
				return;
			}
			lastPoint = mapPoint;
			DragMode = DrawStateHolder.DragModeType.RESELECT;
			clickCount++;
			// After the second click, polar tracking measures from arc vertex 0, the vertex before
			// the dragged one.
			if (pDragHandleNum - 1 >= 0 && drawArea.EnablePolar && arc != null)
			{
				drawArea.Polar.FirstPoint = arc.VertexList[pDragHandleNum - 1];
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void OnMouseMove(sdDrawArea drawArea, sdMouseEventArgs e)
		{
			if (arc != null || HandleMoveLine != null)
			{
				drawArea.GetRubberXorTool().MouseMove(new sdGeometry.Point2D(e.X, e.Y));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void OnMouseUp(sdDrawArea drawArea, sdMouseEventArgs e)
		{
			base.OnMouseUp(drawArea, e);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void KeyDown(sdDrawArea drawArea, sdKeyEventArgs e)
		{
			if (e.KeyValue == (int)System.Windows.Forms.Keys.Escape)
			{
				// Before the third click the rubber line may still be on the drawing, so it is
				// deleted and the count reset.
				if (clickCount < 3)
				{
					clickCount = 0;
					drawArea.DeleteObj(HandleMoveLine);
				}
				if (arc != null)
				{
					arc.Regen();
					arc = null;
				}
				drawArea.GetRubberXorTool().End();
				InitializeDrawing(drawArea);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void FinishArc(sdDrawArea editor)
		{
			// A snap overrides the last dragged position of the live vertex before the arc is
			// added.
			if (editor.Osnap.SnapType != 0)
			{
				arc.SetWorldVertex(pDragHandleNum, editor.Osnap.WorldPoint);
			}
			editor.AddObject(arc);
			editor.GetRubberXorTool().End();
			Initialize(editor);
			arc.Regen();
			// Clearing arc and clickCount lets the next click start a new arc.
			arc = null;
			clickCount = 0;
			editor.Refresh();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnRubberMouseMove(object sender, sdGeometry.Point2D point)
		{
			if (HandleMoveLine != null)
			{
				HandleMoveLine.SetWindowVertex(1, point);
			}
			if (arc != null)
			{
				arc.SetWindowVertex(pDragHandleNum, point);
			}
		}
	}
}
