using System.ComponentModel;
using norvoTia.External.Rendering;
using norvoTia.Main;
using norvoTia.Tools;

namespace WalkTools
{
	/// <summary>
	/// Summary description for WalkTool.
	/// </summary>
	[LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
	internal class WalkTool : sdTool
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public WalkTool()
		{
		}

		static WalkTool()
		{
			LicenseManager.Validate(typeof(WalkTool));
		}


		/// <summary>
		/// Mouse Down event handler.
		/// </summary>
		public override void OnMouseDown(sdDrawArea v, sdMouseEventArgs e)
		{
			// Walk starts on any button, but only left or middle drags move the view.
			v.BeginViewNavigation(e, ViewNavigation.WALK);
			v.Refresh();
		}


		/// <summary>
		/// Mouse Up event handler.
		/// </summary>
		public override void OnMouseUp(sdDrawArea v, sdMouseEventArgs e)
		{
			v.EndViewNavigation(e, ViewNavigation.WALK);
		}


		/// <summary>
		/// Mouse Move event handler.
		/// </summary>
		public override void OnMouseMove(sdDrawArea v, sdMouseEventArgs e)
		{
			if (e.Button == ButtonEnum.Left)
			{
				v.ContinueViewNavigation(e, ViewNavigation.WALK);
				// The left and middle buttons give the same walk motion.
				v.Refresh();
			}
			else if (e.Button == ButtonEnum.Middle)
			{
				v.ContinueViewNavigation(e, ViewNavigation.WALK);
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
