/*
 * Draws a multiline with XOR rubber-banding. The first click creates the sdMline, subscribes
 * OnRubberMouseMove and starts the rubber tool on it. After each click pDragHandleNum indexes the
 * last vertex, which trails the cursor through the rubber callback. Each click fixes that vertex
 * and appends a new trailing one. Escape removes the trailing vertex, adds the multiline to the
 * area and stops rubber-banding.
 */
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

namespace App.Tools.Mline {
	[LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
	internal class MlineTool : sdTool {

		/// <summary>
		/// 멀티라인
		/// </summary>
		private sdMline mline = null;
		#region Constructor

		static MlineTool()
		{
			LicenseManager.Validate(typeof(MlineTool));
		}

		public MlineTool()
		{
		}

		#endregion

		#region Mouse Event

		public override void OnMouseDown(sdDrawArea a, sdMouseEventArgs b)
		{
			this.End = false;
			sdGeometry.Point2D point2d = new sdGeometry.Point2D(b.X, b.Y);
            sdGeometry.Point3D point3d;
			if (this.mline == null) {
                EnablePolar(a);
                point3d = a.GetMapPoint(point2d);
                this.mline = a.CreateMline();
                
                this.mline.AddVertex(point3d);
                // The start vertex is index 0. The AddVertex below appends index 1, and the
                // increment makes that the dragged vertex.
                pDragHandleNum = 0;
				
                a.GetRubberXorTool().mouseMove += new RubberXorMouseMove(this.OnRubberMouseMove);
				
                List<sdBase> obList2 = new List<sdBase>();
				obList2.Add(this.mline);

				a.GetRubberXorTool().Start(obList2);
			}

			point3d = a.GetMapPoint(point2d);

			if (a.Osnap.SnapType != OSnapType.none) {
				if (pDragHandleNum != -1) {
					if (a.Osnap.SnapType != OSnapType.none) {
						
						// The XOR image is erased before the dragged vertex jumps to the snap
						// point and redrawn afterwards, so the screen matches the geometry.
						a.GetRubberXorTool().RemoveExisting();
						this.mline.SetWorldVertex(pDragHandleNum, a.Osnap.WorldPoint);
						a.GetRubberXorTool().RedrawExistingDrawing();


					}
				}
				point3d = a.Osnap.WorldPoint;
			}

			// Appends the next trailing vertex. After the first click there are 2 vertices with
			// handle 1, after the second there are 3 with handle 2.
			this.mline.AddVertex(point3d);
			
			pDragHandleNum++;
			this.DragMode = DrawStateHolder.DragModeType.SelectPoint;
			if (pDragHandleNum - 1 >= 0) {
				if (a.EnablePolar) {
					// Polar tracking starts from the vertex just fixed, the one before the
					// trailing vertex.
					a.Polar.FirstPoint = this.mline.VertexList[pDragHandleNum-1];
				}
			}

		}


		#region 동적이벤트 코드

		private void OnRubberMouseMove(object a, sdGeometry.Point2D b)
		{
			if (this.mline != null) {
				this.mline.SetWindowVertex(pDragHandleNum, b);
			}
		}
		#endregion


		public override void OnMouseMove(sdDrawArea a, sdMouseEventArgs b)
		{
			// The rubber tool raises its mouseMove event, which reaches OnRubberMouseMove and
			// moves the trailing vertex.
			a.GetRubberXorTool().MouseMove(new sdGeometry.Point2D(b.X, b.Y));
		}
		

		public override void OnMouseUp(sdDrawArea a, sdMouseEventArgs b)
		{
			base.OnMouseUp(a, b);
		}

		#endregion

		public override void KeyDown(sdDrawArea a, sdKeyEventArgs b)
		{
			if (b.KeyValue == (int)System.Windows.Forms.Keys.Escape && this.mline != null) {
				// Drops the trailing cursor vertex before the multiline is committed. After a
				// single click this leaves only the start point.
				this.mline.VertexList.RemoveAt(mline.VertexList.Count - 1);
				a.AddObject(this.mline);
				// A new delegate still unsubscribes, because delegates compare equal by target and
				// method.
				a.GetRubberXorTool().mouseMove -= new RubberXorMouseMove(this.OnRubberMouseMove);
				a.GetRubberXorTool().End();
				if (this.mline != null) {
					this.mline.Regen();
					this.mline = null;
				}
				InitializeDrawing(a);
			}
		}
	}
}
