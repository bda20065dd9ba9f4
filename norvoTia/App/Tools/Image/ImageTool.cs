/*
 * An image tool with very little behavior. A mouse-down clears the End flag and changes nothing
 * else. Only Escape does anything: it regenerates and drops any image the tool holds, then resets
 * the shared drawing state.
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


namespace App.Tools.Image {
	[LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
	internal class ImageTool : sdTool {

		#region Field

		private sdImage image = null;

		#endregion

		#region Constructor

		static ImageTool()
		{
			// Runs once, before the type is first used. If validation fails,
			// LicenseManager.Validate throws a LicenseException, so no ImageTool can be created.
			LicenseManager.Validate(typeof(ImageTool));
		}

		public ImageTool()
		{
		}

		#endregion

		#region Mouse Event

		public override void OnMouseDown(sdDrawArea a, sdMouseEventArgs b)
		{
			this.End = false;
			sdGeometry.Point2D point2d = new sdGeometry.Point2D(b.X, b.Y);
			if (this.image == null) {
				return;
			}
		}


		public override void OnMouseMove(sdDrawArea a, sdMouseEventArgs b)
		{
		}

		public override void OnMouseUp(sdDrawArea a, sdMouseEventArgs b)
		{
			base.OnMouseUp(a, b);
		}

		#endregion

		public override void KeyDown(sdDrawArea a, sdKeyEventArgs b)
		{
			if (b.KeyValue == (int)System.Windows.Forms.Keys.Escape) {
				// The image is regenerated before its reference is cleared, because once the field
				// is set to null the object can no longer be reached here.
				if (image != null) {
					image.Regen();
					image = null;
				}
				InitializeDrawing(a);
			}
		}
	}
}
