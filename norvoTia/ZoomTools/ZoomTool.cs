using System.ComponentModel;
using norvoTia.External.Rendering;
using norvoTia.Main;
using norvoTia.Tools;

namespace ZoomTools
{
	/// <summary>
	/// Summary description for ZoomTool.
	/// </summary>
	[LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
	internal class ZoomTool : sdTool
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public ZoomTool()
		{
		}

		static ZoomTool()
		{
			LicenseManager.Validate(typeof(ZoomTool));
		}


		/// <summary>
		/// Mouse Down event handler.
		/// </summary>
		public override void OnMouseDown(sdDrawArea v, sdMouseEventArgs e)
		{
			if (e.Button == ButtonEnum.Left)
			{
				// Left press only; other buttons do not start a zoom.
				v.ViewTransform = ViewNavigation.ZOOM;
				v.BeginViewNavigation(e, ViewNavigation.ZOOM);
			}
		}


		/// <summary>
		/// Mouse Up event handler.
		/// </summary>
		public override void OnMouseUp(sdDrawArea v, sdMouseEventArgs e)
		{
			// Runs for any button, matching the end call in the other navigation tools.
			v.EndViewNavigation(e, ViewNavigation.ZOOM);
		}


		/// <summary>
		/// Mouse Move event handler.
		/// </summary>
		public override void OnMouseMove(sdDrawArea v, sdMouseEventArgs e)
		{
			// Zoom follows only left drags.
			if (e.Button == ButtonEnum.Left)
			{
				v.ContinueViewNavigation(e, ViewNavigation.ZOOM);
				v.Refresh();
			}
		}
		

		/// <summary>
		/// Key Down event handler.
		/// </summary>
		public override void KeyDown(sdDrawArea v, sdKeyEventArgs e)
		{
			int no = e.KeyValue;
		}

	}
}
