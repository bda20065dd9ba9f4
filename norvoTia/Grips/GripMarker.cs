/*
 * Draws a grip marker at one point, at the draw area's grip size, in two passes on the same
 * vertex: pure blue first, then the hover grip colour from the draw area's visual properties. The
 * static constructor validates the license when the type is first used.
 */
using System.ComponentModel;
using norvoTia.External.Rendering;
using norvoTia.Main;
using norvoTia.Objects;
using norvoTia.Professional.Misc;
using norvoTia.sdGeometry;
using Licensing3;

namespace Grips
{
	[LicenseProvider(typeof(LicenseKeyProvider))]
	internal class GripMarker : XorObj
	{
		public float[] gripRgb;

		private sdDrawArea drawArea;

		public GripMarker(sdDrawArea area)
		{
			gripRgb = new float[4] { 0f, 1f, 0f, 0f };
			drawArea = area;
		}

		/// <summary>
		/// The shared gripRgb array is overwritten on each call, so it ends holding the hover
		/// colour; its fourth component stays 0.
		/// </summary>
		public void Draw(IRenderer renderer, Point3D point)
		{
			gripRgb[0] = 0f;
			gripRgb[1] = 0f;
			gripRgb[2] = 1f;
			renderer.Set2DColor(gripRgb);
			renderer.DrawVertex(point, drawArea.GripSize);
			gripRgb[0] = drawArea.GlobalVisualProperty.HoverGripColor.R / 255f;
			gripRgb[1] = drawArea.GlobalVisualProperty.HoverGripColor.G / 255f;
			gripRgb[2] = drawArea.GlobalVisualProperty.HoverGripColor.B / 255f;
			renderer.Set2DColor(gripRgb);
			renderer.DrawVertex(point, drawArea.GripSize);
		}

		static GripMarker()
		{
			LicenseManager.Validate(typeof(GripMarker));
		}
	}
}
