/*
 * Collects input for adding a block. With abst set to pickPt, a click stores InsertPoint3 and
 * calls AddBlock. Otherwise two clicks outline a rectangle whose contents become a dashed
 * selection, with a rubber band drawn between the clicks. Empty typed text goes through SetEnter
 * to AddBlock, and Escape resets drawing.
 */
using norvoTia.Constants;
using norvoTia.External.Rendering;
using norvoTia.Main;
using norvoTia.Tools;
using norvoTia.Utility;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace norvoTia.Tools
{
	[global::System.ComponentModel.LicenseProvider(typeof(global::Licensing3.LicenseKeyProvider))]
	public class ToolAddBlock : sdTool
	{
		public AddBlockSelectType abst;

		public AddBlockType BlockType;

		/// <summary>
		/// True between the first and second rectangle clicks.
		/// </summary>
		private bool isSelecting;

		/// <summary>
		/// World corners of the band drawn on the previous move.
		/// </summary>
		private RubberRecord rubberRecord;

		public string blkName;

		internal sdGeometry.Point3D InsertPoint3;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ToolAddBlock()
		{
			blkName = "";
			InsertPoint3 = default(sdGeometry.Point3D);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static ToolAddBlock()
		{
			LicenseManager.Validate(typeof(ToolAddBlock));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Initialize(sdDrawArea sdraw)
		{
			// Clears the name, the selecting flag and the rubber record, and disables both drawing
			// states before the base reset.
			blkName = "";
			isSelecting = false;
			rubberRecord = null;
			sdraw.Disable(DrawingState.DrawSelectObjectOnly);
			sdraw.Disable(DrawingState.RubberbandRect);
			base.Initialize(sdraw);
			sdraw.Refresh();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void OnMouseDown(sdDrawArea sdraw, sdMouseEventArgs e)
		{
			sdGeometry.Point2D windowPoint = new sdGeometry.Point2D(e.X, e.Y);
			sdraw.Enable(DrawingState.RubberbandRect);
			// Set on every click; it is the fixed corner stored in each rubberRecord.
			sdraw.LastViewPoint = sdraw.GetMapPoint(e);
			if (abst == AddBlockSelectType.pickPt)
			{
				InsertPoint3 = sdraw.GetMapPoint(windowPoint);
				AddBlock(sdraw);
			}
			else if (isSelecting)
			{
				// Second click: band state is cleared, then the rectangle between the
				// interpreter's down and last window points is selected.
				isSelecting = false;
				rubberRecord = null;
				sdraw.Disable(DrawingState.RubberbandRect);
				sdraw.Refresh();
				sdraw.SelectRect(sdraw.DocInter.c_down2d, sdraw.DocInter.c_last2d);
				sdraw.Selections.LineType = EnumLineType.DASHED;
				sdraw.Refresh();
			}
			else
			{
				// First click: records the world point and starts band tracking.
				sdraw.LastWorldPoint = sdraw.GetMapPoint(e);
				isSelecting = true;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void OnMouseUp(sdDrawArea sdraw, sdMouseEventArgs e)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void OnMouseMove(sdDrawArea sdraw, sdMouseEventArgs e)
		{
			if (isSelecting)
			{
				sdGeometry.Point2D point = new sdGeometry.Point2D(e.X, e.Y);
				// Band drawing happens on the front buffer between enable and disable.
				sdraw.RenderGraphic.EnableRubberBand();
				sdraw.RenderGraphic.DrawFrontBuffer();
				// The first move has no record; later moves first draw the previous band again
				// from its stored world corners, converted to window points, then replace the
				// record.
				if (rubberRecord == null)
				{
					rubberRecord = new RubberRecord(sdraw.LastViewPoint, sdraw.GetMapPoint(e));
				}
				else
				{
					sdraw.DrawRubberBands(sdraw.GetWindowPoint(rubberRecord.down3D).To2D, sdraw.GetWindowPoint(rubberRecord.last3D).To2D);
					rubberRecord = new RubberRecord(sdraw.LastViewPoint, sdraw.GetMapPoint(e));
				}
				// The new band runs from the interpreter's down point to the cursor.
				sdraw.DrawRubberBands(sdraw.DocInter.c_down2d, point);
				sdraw.RenderGraphic.DisableRubberBand();
				sdraw.RenderGraphic.DrawBackBuffer();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddBlock(sdDrawArea sdraw)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void SetEnter(sdDrawArea sdraw)
		{
			AddBlock(sdraw);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void InputText(string text, sdInterpreter inter)
		{
			// Empty text acts as Enter.
			if (text == "")
			{
				SetEnter(inter.doc);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void KeyDown(sdDrawArea sdraw, sdKeyEventArgs e)
		{
			if (e.KeyValue == (int)System.Windows.Forms.Keys.Escape)
			{
				// Escape resets the drawing state.
				InitializeDrawing(sdraw);
			}
		}
	}
}
