/*
 * Draws a lightweight polyline from clicks or typed coordinates. The first point creates the
 * polyline, adds it to the area at once and starts a rubber-band HandleMoveLine. That line's start
 * is anchored at the last vertex, and its end follows the cursor through OnRubberMouseMove. Mouse
 * and typed input share the polyline, pDragHandleNum and HandleMoveLine, so points can be mixed.
 * Escape stops rubber-banding, deletes a polyline left with one vertex and disposes the rubber
 * line.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using norvoTia.Interface;
using norvoTia.Objects;
using norvoTia.Constants;
using norvoTia.Main;
using norvoTia.Utility;
using norvoTia.sdGeometry;
using norvoTia.External.Rendering;
using norvoTia.Tools;
using norvoTia.Visual;
using static norvoTia.Visual.RubberXor;
using System.Xml.Serialization;
using sdGeometry = norvoTia.sdGeometry;


namespace App.Tools.Polyline {
	[LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
	internal class PolylineTool : sdTool {

		#region Field

		/// <summary>
		/// 폴리라인
		/// </summary>
		private sdLwPolyline polyline = null;
		#endregion

		#region Constructor

		static PolylineTool()
		{
			LicenseManager.Validate(typeof(PolylineTool));
		}

		public PolylineTool()
		{
		}

		#endregion

		#region Mouse Event

		public override void OnMouseDown(sdDrawArea a, sdMouseEventArgs b)
		{
			this.End = false;
			sdGeometry.Point2D point2d = new sdGeometry.Point2D(b.X, b.Y);

			sdGeometry.Point3D point3d;

			List<sdBase> obList2;

			if (this.polyline == null) {
				EnablePolar(a);
				point3d = a.GetMapPoint(point2d);
				this.polyline = a.CreateLwPolyline();
				a.AddObject(this.polyline);
				// Starts at -1 so the increment after the first AddVertex makes it 0. After each
				// point it therefore equals the last vertex's index.
				pDragHandleNum = -1;

				HandleMoveLine = CreateLine(point3d, point3d, a);

				a.GetRubberXorTool().mouseMove += new RubberXorMouseMove(this.OnRubberMouseMove);

				obList2 = new List<sdBase>();
				obList2.Add(HandleMoveLine);

				a.GetRubberXorTool().Start(obList2);

				a.EventRouter.Items.Clear();
				a.EventRouter.Items.Add(this.polyline);
			}


			point3d = a.GetMapPoint(point2d);

			// pDragHandleNum is -1 only on the first click, so the first point is never snapped.
			if (a.Osnap.SnapType != OSnapType.none) {
				if (pDragHandleNum != -1) {
					if (a.Osnap.SnapType != OSnapType.none) {
						point3d = a.Osnap.WorldPoint;
						a.GetRubberXorTool().RemoveExisting();
						sdGeometry.Point3D pointVec = a.GetWindowPoint(point3d);
						point2d = new sdGeometry.Point2D(pointVec);
					}
				}
			}

			List<sdBase> obList = new List<sdBase>();
			obList.Add(this.polyline);
			a.PreviewObjects(obList);

			a.GetRubberXorTool().RemoveExisting();
			// The rubber line's start moves to the new point while the XOR image is removed, so
			// its next drawing begins at the new vertex.
			HandleMoveLine.SetWorldVertex(0, point3d);
			this.polyline.AddVertex(point3d);

			this.polyline.Regen();
			a.PreviewObjects(obList);

			pDragHandleNum++;
			this.DragMode = DrawStateHolder.DragModeType.SelectPoint;
			// Runs from the second point on, when pDragHandleNum is at least 1. Polar tracking
			// then starts at the newest vertex, for example vertex 1 after the second click.
			if (pDragHandleNum - 1 >= 0) {
				if (a.EnablePolar) {
					a.Polar.FirstPoint = this.polyline.VertexList[pDragHandleNum];
				}
			}
		}


		public override void InitialAction(sdInterpreter a)
		{
			// Shows the command prompt text from the string table when the tool starts.
			a.UpdateCommandText(Resources.StringTable.GetString2(0xA48E));
		}


		public override void InputText(string inputCommand, sdInterpreter doc)
		{
			string[] strPtArray;

			string separator = Resources.StringTable.GetString2(0x4E);
			char[] charSeparators = separator.ToCharArray();
			// Each character of the separator string acts as a split character, and at most 100
			// parts are returned.
			strPtArray = inputCommand.Split(charSeparators, 100);

			// Two numbers give a point with z = 0, so two fields reading 3 and 4 add (3,4,0).
			// Three numbers give a full point.
			if (strPtArray.Length == 2) {
				double ptx, pty;
				if (!double.TryParse(strPtArray[0], out ptx)) {
					// An unparsable field returns without adding a point or updating the prompt.
					return;
				}
				if (!double.TryParse(strPtArray[1], out pty)) {
					return;
				}
				this.AddPoint(new sdGeometry.Point3D(ptx, pty, 0.0), doc.doc);
				doc.UpdateCommandText(Resources.StringTable.GetString2(0xA4BA));
			} else if (strPtArray.Length == 3) {

				double ptx, pty, ptz;

				if (!double.TryParse(strPtArray[0], out ptx)) {
					return;
				}
				if (!double.TryParse(strPtArray[1], out pty)) {
					return;
				}

				if (!double.TryParse(strPtArray[2], out ptz)) {
					return;
				}

				this.AddPoint(new sdGeometry.Point3D(ptx, pty, ptz), doc.doc);
				doc.UpdateCommandText(Resources.StringTable.GetString2(0xA4BA));
			} else {

				// Any other field count only re-shows the prompt.
				doc.UpdateCommandText(Resources.StringTable.GetString2(0xA4BA));
			}
		}

		/// <summary>
		/// Does the keyboard counterpart of a click: it starts the polyline and rubber line if
		/// needed, then appends the point. Unlike a click it applies no snapping and sets neither
		/// polar tracking nor DragMode.
		/// </summary>
		private void AddPoint(sdGeometry.Point3D pCurPt, sdDrawArea pCadView)
		{
			if (this.polyline == null) {
				EnablePolar(pCadView);
				this.polyline = pCadView.CreateLwPolyline();

				pDragHandleNum = -1;

				pCadView.AddObject(this.polyline);
				HandleMoveLine = CreateLine(pCurPt, pCurPt, pCadView);
				pCadView.GetRubberXorTool().mouseMove += new RubberXorMouseMove(this.OnRubberMouseMove);

				List<sdBase> obList2 = new List<sdBase>();
				obList2.Add(HandleMoveLine);

				pCadView.GetRubberXorTool().Start(obList2);

				pCadView.EventRouter.Items.Clear();
				pCadView.EventRouter.Items.Add(this.polyline);
			}
			// The rubber drawing is redrawn before and after the line's start moves to the new
			// vertex, so the XOR image matches the geometry.
			pCadView.GetRubberXorTool().RedrawExistingDrawing();
			this.polyline.AddVertex(pCurPt);

			pDragHandleNum++;

			this.polyline.Regen();

			this.polyline.NotifyChanged();
			HandleMoveLine.SetWorldVertex(0, pCurPt);
			pCadView.GetRubberXorTool().RedrawExistingDrawing();

		}

		#endregion

		#region Mouse Event

		public override void OnMouseMove(sdDrawArea a, sdMouseEventArgs b)
		{
			a.GetRubberXorTool().MouseMove(new sdGeometry.Point2D(b.X, b.Y));
		}


		public override void OnMouseUp(sdDrawArea a, sdMouseEventArgs b)
		{
			base.OnMouseUp(a, b);
		}


		#endregion


		public override void KeyDown(sdDrawArea a, sdKeyEventArgs b)
		{

			// Escape before any point has been placed does nothing.
			if (b.KeyValue == (int)System.Windows.Forms.Keys.Escape && this.polyline != null) {
				a.GetRubberXorTool().mouseMove -= new RubberXorMouseMove(this.OnRubberMouseMove);
				a.GetRubberXorTool().End();

				if (this.polyline != null) {
					// A polyline with one vertex is deleted, because it was added to the area when
					// it was created.
					if (this.polyline.VertexList.Count == 1) {
						a.DeleteObj(this.polyline);
						this.polyline = null;
					} else {
						this.polyline.Regen();
						this.polyline = null;
					}
				}

				if (HandleMoveLine != null) {
					HandleMoveLine.Dispose();
					HandleMoveLine = null;
				}
				InitializeDrawing(a);
				a.Refresh();

			}
		}

		#region 동적이벤트 코드

		private void OnRubberMouseMove(object a, sdGeometry.Point2D b)
		{
			// Index 1 is the rubber line's free end, and index 0 stays on the last vertex.
			HandleMoveLine.SetWindowVertex(1, b);
		}
		#endregion
	}
}
