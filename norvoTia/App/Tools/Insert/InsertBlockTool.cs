/*
 * Places a block reference interactively. InitialAction reads rotation, insertion point and scale
 * from the interpreter's dialog. The first mouse move builds a preview sdInsert from the area's
 * active block name and puts its first vertex at the cursor, and later moves drag it. A mouse-down
 * adds the preview to the area, snapping it if object snap is active, and leaves the tool. Escape
 * discards the preview.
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

namespace App.Tools.Insert {
	[LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
	internal class InsertBlockTool : sdTool {

		/// <summary>
		/// Scale and InsertPoint2 start at (1,1,1) and the origin in the constructor, and
		/// InitialAction then overwrites them through out parameters.
		/// </summary>
		internal Point3D Scale = default(Point3D);
		internal Point3D InsertPoint2 = default(Point3D);
		internal double Rotation;

		private sdSelection selection = null;
		private sdInsert insert = null;

		#region Constructor

		static InsertBlockTool()
		{
			LicenseManager.Validate(typeof(InsertBlockTool));
		}

		public InsertBlockTool()
		{
			Scale = new Point3D(1.0, 1.0, 1.0);
			InsertPoint2 = new Point3D(0.0, 0.0, 0.0);
		}

		#endregion


		public override void InitialAction(sdInterpreter a)
		{
			// Out arguments must be assigned by the callee, so Rotation, InsertPoint2 and Scale
			// are replaced even when the dialog returns false.
			if (!a.InsertBlockDialog(out Rotation, out InsertPoint2, out Scale)) {
				InitializeDrawing(a.doc);
				return;
			}
		}

		#region Mouse Event

		public override void OnMouseDown(sdDrawArea a, sdMouseEventArgs b)
		{
			sdGeometry.Point2D point2d = new sdGeometry.Point2D(b.X, b.Y);
			// The insert is null if no mouse move has happened yet or the block name was not
			// found. In that case the click only deactivates the tool.
			if (this.insert != null) {

				// The snap point overrides the insert's base vertex only when object snap is
				// enabled and a snap type is active.
				if (a.ObjectSnap && a.Osnap.SnapType != OSnapType.none) {
					this.insert.SetWorldVertex(0, a.Osnap.WorldPoint);
				}
				a.AddObject(this.insert);

				this.insert.Locked = false;
				this.insert.Regen();
				// Clearing the field hands ownership of the insert to the area, so Escape cannot
				// delete it afterwards.
				this.insert = null;

				a.Selections.Initialize();
				InitializeDrawing(a);
			}
			a.ActiveToolType = DrawToolType.none;
			a.Refresh();

		}


		public override void OnMouseMove(sdDrawArea a, sdMouseEventArgs b)
		{


			sdGeometry.Point2D point2d = new sdGeometry.Point2D(b.X, b.Y);
			Point3D wpt = a.GetMapPoint(point2d);

			sdBlock blk;
			Point3D vmove;

			if (this.insert == null) {
				// If the active block name is not found, the move draws nothing. The lookup then
				// repeats on every move.
				blk = a.Blocks.Find(a.ActiveInsertBlkName);
				if (blk == null) {
					return;
				}
				this.insert = a.CreateInsert(blk);
				this.insert.ApplyScaleRotation(this.Scale, this.Rotation);

				this.insert.LineColor = blk.LineColor;
				this.insert.LineType = blk.LineType;

				this.insert.BuildSubEntities(a);
				this.insert.UpdateBounds();

				// Moves the insert so its first vertex lands on the cursor. For example, a vertex
				// at (10,0,0) with the cursor at (15,5,0) gives a move of (5,5,0).
				vmove = wpt - this.insert.VertexList[0];
				this.insert.Move(vmove);

			}

			sdGeometry.Point3D wppt = a.GetMapPoint(new sdGeometry.Point2D(b.X, b.Y));
			Point3D vsmove = new Point3D(wppt - lastPoint);

			if (this.insert != null) {
				a.RefreshQuick();

				// On later moves the base vertex follows the cursor in window coordinates, drawn
				// over a quick refresh.
				this.insert.SetWindowVertex(0, new Point2D(b.X, b.Y));
				a.DrawEntity(this.insert);
				a.UpdateScene();
			}

			lastPoint = wppt;

		}


		public override void OnMouseUp(sdDrawArea a, sdMouseEventArgs b)
		{

		}

		#endregion


		public override void KeyDown(sdDrawArea a, sdKeyEventArgs b)
		{
			if (b.KeyValue == (int)System.Windows.Forms.Keys.Escape) {
				InitializeDrawing(a);
				a.Selections.Initialize();
				a.ActiveToolType = DrawToolType.none;
				// Only a preview built by a mouse move exists to remove. A committed insert was
				// already released on mouse-down.
				if (this.insert != null) {
					a.DeleteObj(this.insert);
				}
				a.Refresh();
			}
		}


	}
}
