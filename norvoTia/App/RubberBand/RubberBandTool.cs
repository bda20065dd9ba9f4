/*
 * Draws a rubber-band rectangle that follows the mouse on an sdDrawArea, starting from the point
 * where the button went down. OnMouseDown fixes the anchor, snapped to the grid when grid snap is
 * on, and enables the RubberbandRect state. OnMouseMove draws the band in one of three ways,
 * chosen by RealtimeUpdate and the static XORMode flag. OnMouseUp and KeyDown disable that state
 * again. The realtime path paints later from DrawAfter using downPoint and currentPoint, while the
 * XOR path and ApplyRubberClick keep the last band in a RubberRecord so it can be drawn over
 * before the next one.
 */
using System.ComponentModel;
using System;
using System.Windows.Forms;
using norvoTia.sdGeometry;
using norvoTia.Main;
using norvoTia.Objects;
using norvoTia.External.Rendering;
using norvoTia.Utility;
using norvoTia.Constants;
using norvoTia.Tools; namespace norvoTia.Tools
{
	/// <summary>
	/// Map-space corners of the band drawn last, so the next draw can go over exactly that band
	/// first.
	/// </summary>
	[LicenseProvider (typeof (Licensing3.LicenseKeyProvider))]
	public class RubberRecord
	{
		public norvoTia.sdGeometry.Point3D down3D;
		public norvoTia.sdGeometry.Point3D last3D;
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public RubberRecord (norvoTia.sdGeometry.Point3D d, norvoTia.sdGeometry.Point3D l)
		{
			down3D = new norvoTia.sdGeometry.Point3D();
			last3D = new norvoTia.sdGeometry.Point3D();
			down3D = d;
			last3D = l;
		}
		/// <summary>
		/// Validates the type through LicenseManager once, before first use; a failed check throws.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] static RubberRecord ()
		{
			LicenseManager.Validate(typeof (RubberRecord));
		}
	}
}
namespace App.RubberBand
{
	[LicenseProvider (typeof (Licensing3.LicenseKeyProvider))]
	internal class RubberBandTool : norvoTia.Tools.sdTool
	{
		private bool cursorChanged;
		/// <summary>
		/// Null means there is no recorded band on screen to draw over; every reset path sets it to
		/// null.
		/// </summary>
		private norvoTia.Tools.RubberRecord rubberRecord;
		/// <summary>
		/// Set only by a realtime move; DrawAfter paints the band only while it is true.
		/// </summary>
		private bool rubberBandPending;
		private norvoTia.sdGeometry.Point2D currentPoint;
		private norvoTia.sdGeometry.Point2D downPoint;
		 [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public  RubberBandTool ()
		{
			currentPoint = new norvoTia.sdGeometry.Point2D(0, 0);
			downPoint = new norvoTia.sdGeometry.Point2D(0, 0);
		}
		 [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public  void ClearRubberRecord ()
		{
			rubberRecord = null;
		}
		 /// <summary>
		 /// Paints the band in the redraw that a realtime OnMouseMove asked for; the base DrawAfter
		 /// runs only in that case.
		 /// </summary>
		 [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public override void DrawAfter (norvoTia.Main.sdDrawArea area)
		{
			if ((area.RealtimeUpdate && rubberBandPending))
			{
				area.DrawRubberBands(downPoint, currentPoint);
				base.DrawAfter(area);
			}
		}
		 [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public override void OnMouseDown (norvoTia.Main.sdDrawArea area, norvoTia.External.Rendering.sdMouseEventArgs e)
		{
			norvoTia.sdGeometry.Point3D mapPoint;
			norvoTia.sdGeometry.Point3D windowPoint;
			norvoTia.sdGeometry.Point3D snappedPoint;
			norvoTia.sdGeometry.Point2D cursorPoint;
			norvoTia.sdGeometry.Point2D cursorOffset;
			if (area.ActiveView.SnapGrid)
			{
				mapPoint = area.GetMapPoint(new norvoTia.sdGeometry.Point2D(e.X, e.Y));
				windowPoint = area.Renderer.GetWindowPointEx(mapPoint, area.ActiveView);
				snappedPoint = new norvoTia.sdGeometry.Point3D(windowPoint);
				cursorPoint = area.Inter.RequestMouseCursor();
				// The difference between the reported cursor position and the event position is
				// added so the cursor lands on the snapped point in the cursor's own coordinates.
				// Example: cursor (510, 310), event (10, 10) and snapped point (12, 8) move the
				// cursor to (512, 308).
				cursorOffset = new norvoTia.sdGeometry.Point2D(((int) cursorPoint.X - e.X), ((int) cursorPoint.Y - e.Y));
				windowPoint.x += cursorOffset.X;
				windowPoint.y += cursorOffset.Y;
				area.Inter.RaiseSetMouseCursor(windowPoint.To2D);
				// The event is rebuilt from snappedPoint, which was taken before the offset was
				// added, and keeps its button, clicks and delta.
				e = new norvoTia.External.Rendering.sdMouseEventArgs(e.Button, e.Clicks, (int) snappedPoint.x, (int) snappedPoint.y, e.Delta);
			}
			if (area.PanCursor == null)
			{
				cursorChanged = true;
				area.SetCustomCursor(CursorType.Arrow);
			}
			rubberRecord = null;
			area.Enable(DrawingState.RubberbandRect);
			downPoint = new norvoTia.sdGeometry.Point2D(e.X, e.Y);
			// LastViewPoint stays the band's map-space anchor for all later moves.
			area.LastViewPoint = area.GetMapPoint(e);
			area.LastWorldPoint = area.GetMapPoint(e);
		}
		 [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public override void OnMouseUp (norvoTia.Main.sdDrawArea area, norvoTia.External.Rendering.sdMouseEventArgs e)
		{
			if (cursorChanged)
			{
				area.SetCustomCursor(CursorType.none);
			}
			rubberRecord = null;
			area.Disable(DrawingState.DrawSelectObjectOnly);
			area.Disable(DrawingState.RubberbandRect);
		}
		 [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public override void OnMouseLeave (norvoTia.Main.sdDrawArea area, System.EventArgs e)
		{
			ClearRubberRecord();
		}
		 [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public  void ApplyRubberClick (norvoTia.Main.sdDrawArea area, norvoTia.External.Rendering.sdMouseEventArgs e)
		{
			// When drawing was blocked, the recorded band is dropped instead of drawn over, and
			// the block is lifted.
			if (area.IsDrawingBlocked)
			{
				rubberRecord = null;
				area.IsDrawingBlocked = false;
			}
			area.Renderer.EnableRubberBand();
			area.Renderer.ClearStencil();
			// Grid snap is off while map points are taken here and is restored to its saved value
			// at the end.
			var snapGrid = area.ActiveView.SnapGrid;
			area.ActiveView.SnapGrid = false;
			norvoTia.sdGeometry.Point2D mousePoint = new norvoTia.sdGeometry.Point2D(e.X, e.Y);
			if (rubberRecord == null)
			{
				rubberRecord = new norvoTia.Tools.RubberRecord(area.LastViewPoint, area.GetMapPoint(e));
			}
			else
			{
				area.DrawRubberBands(area.GetWindowPoint(rubberRecord.down3D).To2D, area.GetWindowPoint(rubberRecord.last3D).To2D);
				rubberRecord = new norvoTia.Tools.RubberRecord(area.LastViewPoint, area.GetMapPoint(e));
			}
			// Here the new band starts at DocInter.c_down2d, not at the recorded anchor.
			area.DrawRubberBands(area.DocInter.c_down2d, mousePoint);
			area.Renderer.DisableRubberBand();
			area.UpdateScene();
			area.LastWorldPoint = area.GetMapPoint(e);
			area.ActiveView.SnapGrid = snapGrid;
		}
		 [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public override void OnMouseMove (norvoTia.Main.sdDrawArea area, norvoTia.External.Rendering.sdMouseEventArgs e)
		{
			bool snapGrid;
			norvoTia.sdGeometry.Point2D point;
			norvoTia.sdGeometry.Point2D quickPoint;
			// Cleared first so that DrawAfter draws nothing unless this move takes the realtime
			// path.
			rubberBandPending = false;
			snapGrid = area.ActiveView.SnapGrid;
			area.ActiveView.SnapGrid = false;
			if (area.RealtimeUpdate)
			{
				rubberBandPending = true;
				point = new norvoTia.sdGeometry.Point2D(e.X, e.Y);
				currentPoint = point;
				area.LastWorldPoint = area.GetMapPoint(e);
				// Refresh is called explicitly only when AutoRefresh returns false.
				if (!area.AutoRefresh())
				{
					area.Refresh();
				}
				area.ActiveView.SnapGrid = snapGrid;
			}
			else
			{
				// Non-XOR path: a quick refresh, then the band from the window position of
				// LastViewPoint to the mouse.
				if (!(norvoTia.Main.sdDrawArea.XORMode))
				{
					area.RefreshQuick();
					quickPoint = new norvoTia.sdGeometry.Point2D(e.X, e.Y);
					area.DrawRubberBands(area.GetWindowPoint(area.LastViewPoint).To2D, quickPoint);
					area.UpdateScene();
					area.LastWorldPoint = area.GetMapPoint(e);
					area.ActiveView.SnapGrid = snapGrid;
				}
				else
				{
					// XOR
					area.Renderer.EnableRubberBand();
					// XOR path: draws on the front buffer, going over the recorded band before
					// drawing the new one, then returns to the back buffer.
					area.Renderer.DrawFrontBuffer();
					if (area.IsDrawingBlocked)
					{
						rubberRecord = null;
						area.IsDrawingBlocked = false;
					}
					norvoTia.sdGeometry.Point2D mousePoint = new norvoTia.sdGeometry.Point2D(e.X, e.Y);
					if (rubberRecord == null)
					{
						rubberRecord = new norvoTia.Tools.RubberRecord(area.LastViewPoint, area.GetMapPoint(e));
					}
					else
					{
						area.DrawRubberBands(area.GetWindowPoint(rubberRecord.down3D).To2D, area.GetWindowPoint(rubberRecord.last3D).To2D);
						rubberRecord = new norvoTia.Tools.RubberRecord(area.LastViewPoint, area.GetMapPoint(e));
					}
					area.DrawRubberBands(area.GetWindowPoint(rubberRecord.down3D).To2D, mousePoint);
					area.Renderer.DisableRubberBand();
					area.Renderer.DrawBackBuffer();
					area.LastWorldPoint = area.GetMapPoint(e);
					area.ActiveView.SnapGrid = snapGrid;
				}
			}
		}
		 /// <summary>
		 /// Any key drops the band state and disables both drawing states after the base handling.
		 /// </summary>
		 [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public override void KeyDown (norvoTia.Main.sdDrawArea area, norvoTia.Main.sdKeyEventArgs e)
		{
			base.KeyDown(area, e);
			rubberRecord = null;
			rubberBandPending = false;
			area.Disable(DrawingState.DrawSelectObjectOnly);
			area.Disable(DrawingState.RubberbandRect);
		}
		 [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] static RubberBandTool ()
		{
			LicenseManager.Validate(typeof (RubberBandTool));
		}
	}
}
