/*
 * Implements click-based selection on an sdDrawArea. A click on a hidden object arms a move, a
 * click on any other object adds it to the selection, and a click on empty space opens a rectangle
 * that a second click closes. A click on a grip of the only selected object starts a vertex drag,
 * which the next click or typed coordinates commit. ProcessSelectClick is the state machine behind
 * OnMouseDown, and OnMouseMove and OnMouseUp continue whatever mode it left in DragMode. While a
 * rectangle is open, events go to the tool at the RubberBand index of area.Tools.
 */
using System.ComponentModel;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using norvoTia;
using norvoTia.Constants;
using norvoTia.External.Rendering;
using norvoTia.Interface;
using norvoTia.Main;
using norvoTia.Objects;
using norvoTia.sdGeometry;
using norvoTia.Tools;
using norvoTia.Utility; namespace App.SelectTool
{
	[LicenseProvider (typeof (Licensing3.LicenseKeyProvider))]
	internal class SelectTool2 : norvoTia.Tools.sdTool
	{
		/// <summary>
		/// Index into area.Tools of the tool that draws the selection rectangle.
		/// </summary>
		private const int SelectRectToolIndex = (int)DrawToolType.RubberBand;
		/// <summary>
		/// 0/1 flag set once a left-drag has translated the selection, so that OnMouseUp ends the
		/// motion.
		/// </summary>
		public int SelectionMoved;
		/// <summary>
		/// 0/1 flag set when a click hit a hidden object; the next left-button move then starts
		/// moving the selection.
		/// </summary>
		public int PendingDrag;
		/// <summary>
		/// Map-space corners of the open rectangle: both are set by the opening click, and rectEnd
		/// is updated on each move.
		/// </summary>
		private norvoTia.sdGeometry.Point3D rectStart;
		private norvoTia.sdGeometry.Point3D rectEnd;
		/// <summary>
		/// rectSelecting is 1 from the opening click to the closing click. rectClosing is 1 only
		/// during the closing click's forwarded mouse-up and refreshes, and moves and ups arriving
		/// then are ignored.
		/// </summary>
		private int rectSelecting;
		private int rectClosing;
		/// <summary>
		/// The single selected object whose vertex is being edited; InputText and vertex drags act
		/// on it.
		/// </summary>
		private norvoTia.Objects.sdBase editedObject;
		/// <summary>
		/// True between the click that grabs a vertex and the click that commits it.
		/// </summary>
		private bool vertexEditing;
		/// <summary>
		/// Set by a move in rectangle mode so that DrawAfter forwards to the rectangle tool;
		/// cleared when the rectangle closes.
		/// </summary>
		private bool drawSelectRect;
		 [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public  SelectTool2 ()
		{
			rectStart = new norvoTia.sdGeometry.Point3D();
			rectEnd = new norvoTia.sdGeometry.Point3D();
		}
		 /// <summary>
		 /// Escape cancels the rectangle in the rectangle tool and resets this tool's state; base
		 /// handling runs for every key.
		 /// </summary>
		 [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public override void KeyDown (norvoTia.Main.sdDrawArea area, norvoTia.Main.sdKeyEventArgs e)
		{
			if (e.KeyValue == ((int) Keys.Escape))
			{
				area.Tools[SelectRectToolIndex].KeyDown(area, e);
				vertexEditing = false;
				rectSelecting = 0;
				Initialize(area);
			}
			base.KeyDown(area, e);
		}
		 [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public override void Initialize (norvoTia.Main.sdDrawArea area)
		{
			ClearAll(area);
			vertexEditing = false;
			base.Initialize(area);
		}
		 /// <summary>
		 /// Typed input during a vertex drag: the point, converted to window pixels, becomes the
		 /// final drag position. The edit is committed, the selection is cleared and the tool is
		 /// cancelled, then SendLastMouseMove replays the last mouse position.
		 /// </summary>
		 [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public override void InputText (string text, norvoTia.Utility.sdInterpreter interpreter)
		{
			norvoTia.sdGeometry.Point3D point = new norvoTia.sdGeometry.Point3D(0, 0, 0);
			bool isPoint = GetPoint(ref point, text);
			if (isPoint)
			{
				if ((DragMode == DrawStateHolder.DragModeType.DragVertex && editedObject != null))
				{
					norvoTia.Objects.sdBase target = null;
					target = editedObject;
					if (target != null)
					{
						interpreter.doc.DrawOSnapObject = false;
						vertexEditing = false;
						DragMode = DrawStateHolder.DragModeType.None;
						pDragHandleNum = -1;
						norvoTia.sdGeometry.Point3D windowPoint = interpreter.doc.GetWindowPoint(point);
						target.UpdateCopyMotion(new norvoTia.sdGeometry.Point2D(windowPoint.x, windowPoint.y));
						target.EndCopyMotion(true);
						target.Regen();
						interpreter.doc.Selections.Initialize();
						interpreter.CancelTool();
						interpreter.doc.Refresh();
						rectSelecting = 0;
						interpreter.doc.SendLastMouseMove();
					}
				}
			}
			else
			{
				// Text that does not parse as a point only shows a message from the string table.
				interpreter.RaiseUpdateBigDisplayBox(Resources.StringTable.GetString2(35312));
			}
		}
		 /// <summary>
		 /// Handles one click and leaves the next mode in DragMode, rectSelecting, PendingDrag and
		 /// pDragHandleNum. It returns false when the click was fully handled and true when it
		 /// falls through to the end.
		 /// </summary>
		 [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public  bool ProcessSelectClick (norvoTia.Main.sdDrawArea area, norvoTia.External.Rendering.sdMouseEventArgs e)
		{
			lastWindPt.X = e.X;
			lastWindPt.Y = e.Y;
			norvoTia.Objects.sdBase selected = null;
			double gripSize = area.GripSize;
			PendingDrag = 0;
			if ((rectSelecting == 1))
			{
				drawSelectRect = false;
				DragMode = DrawStateHolder.DragModeType.SelectRect;
				rectClosing = 1;
				rectSelecting = 0;
				area.Tools[SelectRectToolIndex].OnMouseUp(area, e);
				area.Refresh();
				norvoTia.sdGeometry.Point2D start = area.GetWindowPoint(rectStart).To2D;
				norvoTia.sdGeometry.Point2D end = area.GetWindowPoint(rectEnd).To2D;
				norvoTia.Utility.sdRect rect = new norvoTia.Utility.sdRect(start.X, start.Y, end.X, end.Y);
				DragMode = DrawStateHolder.DragModeType.None;
				rectClosing = 0;
				area.Refresh();
				// A rectangle drawn right-to-left selects in CrossWindow mode; otherwise
				// area.SelectRect applies. Example: start (200, 100) and end (50, 300) give end.X
				// < start.X, so crossing.
				if (end.X < start.X)
				{
					norvoTia.Utility.sdSelect select = new norvoTia.Utility.sdSelect(area);
					select.SelectRect(norvoTia.Constants.SelectionMode.CrossWindow, start, end);
					System.Collections.Generic.List<norvoTia.Objects.sdBase> found = select.SelectedObjs;
					for (int i = 0; i < found.Count; i ++)
					{
						area.SelectObject(found[i]);
					}
					if (area.ApplyActiveFilter)
					{
						area.Selections.ApplyFilter(area.ActiveFilter);
						area.ApplyActiveFilter = false;
					}
				}
				else
				{
					area.SelectRect(rect);
				}
				area.Refresh();
				if (area.PanCursor == null)
				{
					area.GetCursorObject().DrawLastCursor();
				}
				return false;
			}
			System.Collections.Generic.List<norvoTia.Objects.sdBase> selection = area.Selections.m_sObject;
			DragMode = DrawStateHolder.DragModeType.None;
			norvoTia.sdGeometry.Point2D mousePoint = new norvoTia.sdGeometry.Point2D(e.X, e.Y);
			norvoTia.sdGeometry.Point3D mapPoint = area.GetMapPoint(mousePoint);
			lastPoint = mapPoint;
			// With exactly one object selected, a click either grabs one of its grips or commits a
			// vertex edit in progress; a click that misses every grip falls through to picking.
			if ((selection.Count == 1))
			{
				selected = selection[0];
				editedObject = selected;
				if (!(vertexEditing))
				{
					norvoTia.sdGeometry.Point3D windowPoint = area.Renderer.GetWindowPointEx(mapPoint, area.ActiveView);
					int vertex = selected.SelectVertexNum(new norvoTia.sdGeometry.Point2D(windowPoint.x, windowPoint.y), (int) gripSize);
					if ((vertex != -1))
					{
						area.DrawOSnapObject = true;
						norvoTia.sdGeometry.Point3D vertexPoint = area.Renderer.GetWindowPointEx(selected.GetVertex(vertex), area.ActiveView);
						norvoTia.sdGeometry.Point2D cursorPoint = area.Inter.RequestMouseCursor();
						norvoTia.sdGeometry.Point2D cursorOffset = new norvoTia.sdGeometry.Point2D(((int) cursorPoint.X - e.X), ((int) cursorPoint.Y - e.Y));
						vertexPoint.x += cursorOffset.X;
						vertexPoint.y += cursorOffset.Y;
						area.Inter.RaiseSetMouseCursor(vertexPoint.To2D);
						vertexEditing = true;
						DragMode = DrawStateHolder.DragModeType.DragVertex;
						// Clicking the handle already recorded in pDragHandleNum ends the edit at
						// once instead of starting a new drag.
						if ((pDragHandleNum == vertex))
						{
							DragMode = DrawStateHolder.DragModeType.None;
							pDragHandleNum = -1;
							selected.Regen();
							area.Disable(DrawingState.DrawSelectObjectOnly);
							selected.EndCopyMotion(true);
							area.Polar.Enable = false;
							area.DrawOSnapObject = false;
							selected.Regen();
							area.Refresh();
							return false;
						}
						// Polar tracking starts from the grabbed vertex, and BeginCopyMotion is
						// called before OnMouseMove feeds each mouse position to UpdateCopyMotion.
						area.Polar.Enable = true;
						area.Polar.FirstPoint = selected.GetVertex(vertex);
						selected.BeginCopyMotion(vertex);
						area.Inter.UpdateCommandText(Resources.StringTable.GetString2(42516));
						pDragHandleNum = vertex;
						return false;
					}
				}
				else
				{
					// Second click while vertexEditing commits the edit; objects implementing
					// IBatchLineRender also trigger a Regen of the whole area.
					area.GetBoundaryProfile().ClearGuides();
					area.DrawOSnapObject = false;
					vertexEditing = false;
					DragMode = DrawStateHolder.DragModeType.None;
					pDragHandleNum = -1;
					area.Disable(DrawingState.DrawSelectObjectOnly);
					selected.EndCopyMotion(true);
					selected.Regen();
					if ((selected is IBatchLineRender))
					{
						area.Regen();
					}
					area.Polar.Enable = false;
					area.Inter.CancelTool();
					area.Refresh();
					return false;
				}
			}
			if ((DragMode == DrawStateHolder.DragModeType.None))
			{
				selected = area.SelectTopObject(mousePoint, area.GlobalVisualProperty.GetPickTolerance() * 2);
				if (selected != null)
				{
					norvoTia.Objects.sdBase hit = selected;
					DragMode = DrawStateHolder.DragModeType.None;
					// Hidden hits only arm a move through PendingDrag; other hits are added to the
					// selection and end the click.
					if (hit.IsHidden)
					{
						PendingDrag = 1;
						selected = hit;
					}
					else
					{
						area.Selections.Add(hit, true);
						area.Refresh();
						return false;
					}
				}
			}
			// Nothing was hit, no grip is recorded and no move is armed, so this click opens a
			// selection rectangle in the rectangle tool.
			if ((DragMode == DrawStateHolder.DragModeType.None && pDragHandleNum == -1 && PendingDrag == 0))
			{
				rectSelecting = 1;
				rectClosing = 0;
				DragMode = DrawStateHolder.DragModeType.SelectRect;
				area.Tools[SelectRectToolIndex].OnMouseDown(area, e);
				rectStart = area.GetMapPoint(e);
				rectEnd = area.GetMapPoint(e);
			}
			pDragHandleNum = -1;
			return true;
		}
		 [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public override void DrawAfter (norvoTia.Main.sdDrawArea area)
		{
			if (drawSelectRect)
			{
				area.Tools[SelectRectToolIndex].DrawAfter(area);
			}
			base.DrawAfter(area);
		}
		 [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public override void OnMouseDown (norvoTia.Main.sdDrawArea area, norvoTia.External.Rendering.sdMouseEventArgs e)
		{
			if (area.AutoRefreshEnabled)
			{
				ProcessSelectClick(area, e);
			}
		}
		 [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public override void OnMouseLeave (norvoTia.Main.sdDrawArea area, System.EventArgs e)
		{
			if ((DragMode == DrawStateHolder.DragModeType.SelectRect))
			{
				area.Tools[SelectRectToolIndex].OnMouseLeave(area, e);
			}
			base.OnMouseLeave(area, e);
		}
		 [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public override void OnMouseMove (norvoTia.Main.sdDrawArea area, norvoTia.External.Rendering.sdMouseEventArgs e)
		{
			norvoTia.sdGeometry.Point2D mousePoint;
			norvoTia.sdGeometry.Point3D mapPoint;
			int vertex;
			if (!(area.AutoRefreshEnabled))
			{
				return;
			}
			// The snap point's x becomes NaN on every move while y and z are kept; the hover
			// branch below may set a real snap point.
			area.SetSnapPoint3D(new norvoTia.sdGeometry.Point3D(double.NaN, area.GetSnapPoint3D().y, area.GetSnapPoint3D().z));
			if ((e.X == lastWindPt.X && e.Y == lastWindPt.Y))
			{
				return;
			}
			if ((rectClosing == 1 && DragMode == DrawStateHolder.DragModeType.SelectRect))
			{
				return;
			}
			if ((e.Button == ButtonEnum.Left && PendingDrag == 1))
			{
				DragMode = DrawStateHolder.DragModeType.MoveSelection;
				area.Selections.StartMotion();
				PendingDrag = 0;
			}
			mousePoint = new norvoTia.sdGeometry.Point2D(e.X, e.Y);
			mapPoint = area.GetMapPoint(mousePoint);
			if ((DragMode == DrawStateHolder.DragModeType.SelectRect))
			{
				area.Tools[SelectRectToolIndex].OnMouseMove(area, e);
				rectEnd = area.GetMapPoint(e);
				lastWindPt = mousePoint;
				drawSelectRect = true;
				return;
			}
			if ((DragMode == DrawStateHolder.DragModeType.MoveSelection || DragMode == DrawStateHolder.DragModeType.DragVertex))
			{
				// The delta is taken against the previous move's map point, which is updated at
				// the end of the method, so each step applies only the increment. Example:
				// lastPoint (10, 5, 0) and mapPoint (12, 5, 0) translate by (2, 0, 0).
				norvoTia.sdGeometry.Point3D delta = new norvoTia.sdGeometry.Point3D(mapPoint - lastPoint);
				if ((DragMode == DrawStateHolder.DragModeType.MoveSelection))
				{
					if ((e.Button == ButtonEnum.Left))
					{
						area.Selections.TranslationMotion(delta);
						SelectionMoved = 1;
					}
				}
				else if ((DragMode == DrawStateHolder.DragModeType.DragVertex && editedObject != null))
				{
					norvoTia.Objects.sdBase target = null;
					target = editedObject;
					target.UpdateCopyMotion(mousePoint);
				}
			}
			else
			{
				// Hovering within 10 pixels over a hidden selected object moves the cursor,
				// dimension and snap point onto a grip under the mouse, and returns before
				// lastWindPt and lastPoint are updated.
				if ((area.Selections.m_sObject.Count > 0))
				{
					int tolerance = 10;
					norvoTia.Objects.sdBase hit = area.SelectTopObject(mousePoint, tolerance, area.Selections.m_sObject);
					if ((hit != null && hit.IsHidden))
					{
						vertex = hit.SelectVertexNum(mousePoint, (int) area.GripSize);
						if ((vertex != -1))
						{
							area.MoveCursorTo(hit.GetVertex(vertex));
							area.activeDimension.MoveTo(hit.GetVertex(vertex));
							area.SetSnapPoint3D(hit.GetVertex(vertex));
							return;
						}
					}
				}
				area.activeDimension.RefreshXor();
			}
			lastWindPt = mousePoint;
			lastPoint = mapPoint;
		}
		 /// <summary>
		 /// Only a finished selection move does anything here: it ends the motion, clears the
		 /// selection and refreshes.
		 /// </summary>
		 [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public override void OnMouseUp (norvoTia.Main.sdDrawArea area, norvoTia.External.Rendering.sdMouseEventArgs e)
		{
			if (!(area.AutoRefreshEnabled))
			{
				return;
			}
			if ((rectClosing == 1 && DragMode == DrawStateHolder.DragModeType.SelectRect))
			{
				return;
			}
			if ((SelectionMoved == 1))
			{
				area.Disable(DrawingState.DrawSelectObjectOnly);
				DragMode = DrawStateHolder.DragModeType.None;
				area.Selections.EndMotion();
				SelectionMoved = 0;
				area.Selections.Initialize();
				area.Refresh();
			}
		}
		 [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] static SelectTool2 ()
		{
			LicenseManager.Validate(typeof (SelectTool2));
		}
	}
}
