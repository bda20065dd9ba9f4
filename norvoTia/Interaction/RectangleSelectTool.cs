/*
 * Runs a two-click rectangle selection. The first press fixes a corner and turns on rubber-band
 * drawing, mouse moves track the opposite corner, and the second press selects using the stored
 * corners. In realtime mode, moves request a refresh and OnRender draws the band; otherwise, moves
 * draw the band straight into the front buffer.
 */
using norvoTia.Constants;
using norvoTia.sdGeometry;
using SelectionMode = norvoTia.Constants.SelectionMode;

namespace Interaction
{
	internal class RectangleSelectTool : InteractiveTool
	{
		internal SelectionMode Mode;

		private int clickCount;

		private norvoTia.Tools.RubberRecord rubberRecord;

		internal norvoTia.Utility.sdSelect Selector;

		private bool redrawRubberBand;

		private Point2D startPoint;

		private Point2D endPoint;

		internal RectangleSelectTool(norvoTia.Main.sdDrawArea a)
			: base(a)
		{
			Mode = SelectionMode.AllInWindow;
			startPoint = default(Point2D);
			endPoint = default(Point2D);
			SetDone(false);
			clickCount = 0;
			Selector = new norvoTia.Utility.sdSelect(a);
		}

		internal override void OnMouseDown(norvoTia.External.Rendering.sdMouseEventArgs a)
		{
			clickCount++;
			if (clickCount == 2)
			{
				if (!DrawArea.RealtimeUpdate)
				{
					DrawArea.UpdateScene();
				}
				SetDone(true);
				// This uses the corners from the first press and the last move, so it must run
				// before the lines below overwrite both corners.
				Selector.SelectRect(Mode, startPoint, endPoint);
			}
			rubberRecord = null;
			DrawArea.Enable(DrawingState.RubberbandRect);
			startPoint = new Point2D(a.X, a.Y);
			endPoint = new Point2D(a.X, a.Y);
		}

		internal override void OnMouseMove(norvoTia.External.Rendering.sdMouseEventArgs a)
		{
			// Cleared on every move, so OnRender draws only after a move that asked for a realtime
			// redraw.
			redrawRubberBand = false;
			// Only moves after the first press track the corner.
			if (clickCount != 1)
			{
				return;
			}
			Point2D point2D = new Point2D(a.X, a.Y);
			if (DrawArea.RealtimeUpdate)
			{
				redrawRubberBand = true;
				if (!DrawArea.AutoRefresh())
				{
					DrawArea.Refresh();
				}
			}
			else
			{
				if (DrawArea.DocInter.RegenRubberObject)
				{
					rubberRecord = null;
					DrawArea.DocInter.RegenRubberObject = false;
				}
				DrawArea.RenderGraphic.EnableRubberBand();
				DrawArea.RenderGraphic.DrawFrontBuffer();
				if (rubberRecord == null)
				{
					rubberRecord = new norvoTia.Tools.RubberRecord(startPoint.To3D, endPoint.To3D);
				}
				else
				{
					// Once a band is on screen, the band for the previous corners is drawn again
					// before the band to the new point is drawn.
					DrawArea.DocInter.DrawRubberBandEx(startPoint, endPoint);
					rubberRecord = new norvoTia.Tools.RubberRecord(startPoint.To3D, endPoint.To3D);
				}
				DrawArea.DocInter.DrawRubberBandEx(startPoint, point2D);
				DrawArea.RenderGraphic.DisableRubberBand();
				DrawArea.RenderGraphic.DrawBackBuffer();
			}
			// This is updated only after drawing, so the next move still sees this move's corner
			// as the previous one.
			endPoint = point2D;
		}

		internal override void OnMouseUp(norvoTia.External.Rendering.sdMouseEventArgs a)
		{
		}

		internal override void OnRender(norvoTia.External.Rendering.sdRenderMisc a)
		{
			if (DrawArea.RealtimeUpdate && redrawRubberBand)
			{
				DrawArea.DocInter.DrawRubberBandEx(startPoint, endPoint);
			}
		}
	}
}
