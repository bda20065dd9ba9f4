/*
 * Moves the entities held in the area's deletedEntities list. The first mouse move only creates
 * the sdSelection. The next one fills it with those entities and their leaders' annotations and
 * jumps them to the cursor. After that, each move translates them by the cursor delta from
 * lastPoint. A click adds transformed clones to the area, and Escape ends the motion without
 * adding anything.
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

namespace App.Tools.Move {
	[LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
	internal class MoveSelectionTool : sdTool {

		private sdSelection selection = null;

		#region Constructor

		static MoveSelectionTool()
		{
			LicenseManager.Validate(typeof(MoveSelectionTool));
		}

		public MoveSelectionTool()
		{
		}

		#endregion

		#region Mouse Event

		public override void OnMouseDown(sdDrawArea a, sdMouseEventArgs b)
		{
			sdGeometry.Point2D point2d = new sdGeometry.Point2D(b.X, b.Y);
			if (this.selection == null)
				return;
			// Clones, not the originals, receive currMatrix, the transform built up by the
			// TranslationMotion calls.
			this.selection.EndMotion(false);
			for (int i = 0; i < this.selection.m_sObject.Count; i++) {
				sdBase entity = selection.m_sObject[i].Clone();
				entity.ApplyMatrix(this.selection.currMatrix);
				// Inserts get their sub-entities rebuilt after the matrix is applied. Entities
				// implementing IRegenAll use RegenAll instead of Regen.
				if(entity is sdInsert) {
					(entity as sdInsert).BuildSubEntities(a);
				}
				if (entity is IRegenAll) {
					(entity as IRegenAll).RegenAll();
				} else
					entity.Regen();
				a.AddObject(entity);
			}
			this.selection.Initialize();
			InitializeDrawing(a);
			a.ActiveToolType = DrawToolType.none;
			a.Refresh();
		}


		public override void OnMouseMove(sdDrawArea a, sdMouseEventArgs b)
		{

			if (this.selection == null) {
				// Nothing moves on this first call. Filling and moving start on the next mouse
				// move.
				this.selection = new sdSelection(a);
			} else {

				sdGeometry.Point3D wpt;

				// An empty selection means it has not been filled yet. If deletedEntities is empty
				// it stays empty, and this branch runs again on every move.
				if (this.selection.m_sObject.Count == 0) {
					for (int i = 0; i < a.deletedEntities.Count; i++) {
						this.selection.Add(a.deletedEntities[i], true);

						if (a.deletedEntities[i] is sdLeader) {
							sdLeader pLeader = a.deletedEntities[i] as sdLeader;
							if (pLeader.annotationObject != null) {
								this.selection.Add(pLeader.annotationObject, true);
							}
						}
						a.deletedEntities[i].Regen();
					}
					this.selection.StartMotion();

					if (a.deletedEntities.Count > 0) {
						sdGeometry.Point3D wps = a.deletedEntities[0].GetFirstPoint();
						wpt = a.GetMapPoint(new sdGeometry.Point2D(b.X, b.Y));
						// Jumps the set so the first entity's first point sits at the cursor. For
						// example, a first point of (2,3,0) with the cursor at (10,10,0) gives a
						// translation of (8,7,0).
						sdGeometry.Point3D wmove = new sdGeometry.Point3D(wpt - wps);
						this.selection.TranslationMotion(wmove);
						this.lastPoint = wpt;
					}

				} else {
					wpt = a.GetMapPoint(new Point2D(b.X, b.Y));
					// Incremental move: lastPoint (10,10,0) with the cursor at (12,9,0) translates
					// by (2,-1,0).
					Point3D vmove = new Point3D(wpt - lastPoint);
					this.selection.TranslationMotion(vmove);
					lastPoint = wpt;
				}
			}
		}


		public override void OnMouseUp(sdDrawArea a, sdMouseEventArgs b)
		{

		}

		#endregion

		public override void KeyDown(sdDrawArea a, sdKeyEventArgs b)
		{
			if (b.KeyValue == (int)System.Windows.Forms.Keys.Escape) {
				// Escape before any mouse move finds no selection and does nothing.
				if (this.selection != null) {
					this.selection.EndMotion();
					InitializeDrawing(a);

					a.Selections.Initialize();
					a.ActiveToolType = DrawToolType.none;
					a.Refresh();
				}
			}
		}
	}
}
