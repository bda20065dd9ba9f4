using System.ComponentModel;
using norvoTia.External.Rendering;
using norvoTia.Main;
using norvoTia.Tools;

namespace OrbitTools
{
	/// <summary>
	/// Summary description for OrbitTool.
	/// </summary>
	[LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
	internal class OrbitTool : sdTool
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public OrbitTool()
		{
		}

		static OrbitTool()
		{
			LicenseManager.Validate(typeof(OrbitTool));
		}


		/// <summary>
		/// Mouse Down event handler.
		/// </summary>
		public override void OnMouseDown(sdDrawArea v, sdMouseEventArgs e)
		{
			// The orbit center is worked out again at each press, so it follows objects added or
			// moved since the last orbit.
			v.OrbitCtr = v.ActiveView.GetCenterPoint(v.Objects2);
			v.BeginViewNavigation(e, ViewNavigation.ROTATE);
			// Spin is off while the button is held and on again at release.
			v.ActiveView.Spin = false;
			v.Refresh();
		}


		/// <summary>
		/// Mouse Up event handler.
		/// </summary>
		public override void OnMouseUp(sdDrawArea v, sdMouseEventArgs e)
		{
			v.EndViewNavigation(e, ViewNavigation.ROTATE);
			// Spin turns back on at release, matching the off set at press.
			v.ActiveView.Spin = true;
		}


		/// <summary>
		/// Mouse Move event handler.
		/// </summary>
		public override void OnMouseMove(sdDrawArea v, sdMouseEventArgs e)
		{
			if (e.Button == ButtonEnum.Left)
			{
				// Spin is on while dragging, unlike at press where it is turned off.
				v.ActiveView.Spin = true;
				v.ContinueViewNavigation(e, ViewNavigation.ROTATE);				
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
