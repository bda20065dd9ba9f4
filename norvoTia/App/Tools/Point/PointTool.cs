/*
 * Places a point in the drawing at each clicked position, converting the window coordinates to a
 * world point first. Mouse move and mouse up do nothing. Escape resets the tool's drawing state.
 */
using System.ComponentModel;

using norvoTia.Interface;
using norvoTia.Objects;
using norvoTia.Constants;
using norvoTia.Main;
using norvoTia.Utility;
using norvoTia.sdGeometry;
using norvoTia.External.Rendering;
using norvoTia.Tools;
using System.Xml.Serialization;
using sdGeometry = norvoTia.sdGeometry;

namespace App.Tools.Point {
	[LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
	internal class PointTool : sdTool {
		#region Field

		/// <summary>
		/// 점 객체
		/// </summary>
		private sdPoint point = null;

		#endregion

		#region Constructor

		/// <summary>
		/// Runs the licence check once per type, so a failed check appears as a type initializer
		/// exception on first use of the tool.
		/// </summary>
		static PointTool()
		{
			LicenseManager.Validate(typeof(PointTool));
		}

		public PointTool()
		{
		}

		#endregion

		#region Mouse Event

		/// <summary>
		/// Every click adds a point at the cursor position; snapping is not applied.
		/// </summary>
		public override void OnMouseDown(sdDrawArea a, sdMouseEventArgs b)
		{
			this.End = false;
			sdGeometry.Point2D point2d = new sdGeometry.Point2D(b.X, b.Y);
			// GetMapPoint turns the window pixel position into the world point that gets stored.
			sdGeometry.Point3D point3d = a.GetMapPoint(point2d);

			a.AddPoint(point3d);
			// Repaints right away so the new point shows without waiting for another event.
			a.Refresh();
		}


		public override void OnMouseMove(sdDrawArea a, sdMouseEventArgs b)
		{
		}
		
		public override void OnMouseUp(sdDrawArea a, sdMouseEventArgs b)
		{
		}
		#endregion

		public override void KeyDown(sdDrawArea a, sdKeyEventArgs b)
		{
			// Escape regenerates any held point before resetting the tool.
			if (b.KeyValue == (int)System.Windows.Forms.Keys.Escape) {
				if (this.point != null) {
					this.point.Regen();
					this.point = null;
				}
				InitializeDrawing(a);
			}
		}
		
	}
}
