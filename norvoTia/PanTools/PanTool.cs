using System.ComponentModel;
using norvoTia.External.Rendering;
using norvoTia.Main;
using norvoTia.Tools;

namespace PanTools
{
	/// <summary>
	/// Summary description for PanTool.
	/// </summary>
	[LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
	internal class PanTool : sdTool
	{
		/// <summary>	
		/// Constructor.
		/// </summary>
		public PanTool()
		{
		}

		static PanTool()
		{
			LicenseManager.Validate(typeof(PanTool));
		}


		/// <summary>
		/// Mouse Down event handler.
		/// </summary>
		public override void OnMouseDown(sdDrawArea v, sdMouseEventArgs e)
		{
			if(e.Button == ButtonEnum.Left)
			{
				// ViewTransform is set only for a left press, while release ends the pan for any
				// button.
				v.ViewTransform = ViewNavigation.PAN;
				v.BeginViewNavigation(e, ViewNavigation.PAN);			
			}
		}


		/// <summary>
		/// Mouse Up event handler.
		/// </summary>
		public override void OnMouseUp(sdDrawArea v, sdMouseEventArgs e)
		{
			// Ends the pan even if it was started by a button other than the left one.
			v.EndViewNavigation(e, ViewNavigation.PAN);
		}


		/// <summary>
		/// Mouse Move event handler.
		/// </summary>
		public override void OnMouseMove(sdDrawArea v, sdMouseEventArgs e)
		{
			if (e.Button == ButtonEnum.Left)
			{
				v.ContinueViewNavigation(e, ViewNavigation.PAN);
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
