/*
 * The idle tool. Its mouse handlers change nothing except that a mouse-down clears the End flag.
 * Escape resets the drawing state and repaints.
 */
using System.ComponentModel;

using norvoTia.Interface;
using norvoTia.Objects;
using norvoTia.Constants;
using norvoTia.Main;
using norvoTia.Utility;
using norvoTia.sdGeometry;
using norvoTia.External.Rendering;
using System.Xml.Serialization;

namespace norvoTia.Tools {
	[LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
	public class ToolNone : sdTool {
		#region Constructor

		static ToolNone()
		{
			// LicenseManager.Validate throws a LicenseException when validation fails, which
			// blocks every use of the type.
			LicenseManager.Validate(typeof(ToolNone));
		}

		public ToolNone()
		{
		}

		#endregion
		#region Mouse Event

		public override void OnMouseDown(sdDrawArea draw, sdMouseEventArgs e)
		{
			this.End = false;
		}

		public override void OnMouseMove(sdDrawArea sdraw, sdMouseEventArgs e)
		{

		}

		public override void OnMouseUp(sdDrawArea sdraw, sdMouseEventArgs e)
		{

		}

		#endregion

		public override void KeyDown(sdDrawArea sdraw, sdKeyEventArgs e)
		{
			if (e.KeyValue == (int)System.Windows.Forms.Keys.Escape) {
				InitializeDrawing(sdraw);
				sdraw.Refresh();
			}
		}

	}
}
