using norvoTia.External.Rendering;
using norvoTia.sdGeometry;
using Xunit;
using static norvoTia.Tests.ControlHost;

namespace norvoTia.Tests
{
	public class ViewTests
	{
		/// <summary>
		/// 004's orthographic scene (two 10 x 10 areas, 0..30 along x) after Load's ZoomAll: the
		/// view's own matrices fit it inside the view and centre it. A wheel step then zooms the
		/// orthographic view about the cursor, and 3dzoom's upward drag zooms about the centre.
		/// </summary>
		[Fact]
		public void OrthographicViewIsFittedByZoomAllAndZoomedByWheelAndThreeDZoom()
		{
			WithForm<BillBoard.Form1>((form, control, doc) =>
			{
				norvoTia.View.sdViewport view = doc.ActiveView;
				Assert.Equal(ProjType.Orthographic, view.Projection);
				IRenderer renderer = doc.ActiveRenderer;
				Point3D a = renderer.GetWindowPointEx(new Point3D(0, 0, 0), view);
				Point3D b = renderer.GetWindowPointEx(new Point3D(30, 10, 0), view);
				// Window y counts down from the top; the scene's width fills all but the border.
				Assert.InRange(a.x, 0, 10);
				Assert.InRange(b.x, view.Width - 10, view.Width);
				Assert.InRange((a.x + b.x) / 2, view.Width / 2.0 - 1, view.Width / 2.0 + 1);
				double middle = control.Height - view.Y - view.Height / 2.0;
				Assert.InRange((a.y + b.y) / 2, middle - 1, middle + 1);

				// One wheel step in at the cursor: 1.2 times larger, the point under it stays.
				Point3D under = renderer.GetWorldPoint(new Point3D(100, 200, 0.5), view);
				doc.DocInter.DrawArea_MouseWheel(control, new sdMouseEventArgs(ButtonEnum.none, 0, 100, 200, 120));
				Point3D a2 = renderer.GetWindowPointEx(new Point3D(0, 0, 0), view);
				Point3D b2 = renderer.GetWindowPointEx(new Point3D(30, 10, 0), view);
				Assert.Equal(1.2 * (b.x - a.x), b2.x - a2.x, 3);
				Point3D stays = renderer.GetWindowPointEx(under, view);
				Assert.Equal(100, stays.x, 3);
				Assert.Equal(200, stays.y, 3);

				// 3dzoom: dragging upward zooms in one step about the view centre. 004 turns
				// AutoInput off, which keeps mouse events from the tools, so it is turned back on.
				doc.AutoInput = true;
				doc.SetCommandDrawEx("3dzoom");
				Point3D centre = renderer.GetWorldPoint(new Point3D(view.Width / 2.0, control.Height - view.Y - view.Height / 2.0, 0.5), view);
				doc.DocInter.DrawArea_MouseDown(control, new sdMouseEventArgs(ButtonEnum.Left, 1, 300, 250, 0));
				doc.DocInter.DrawArea_MouseMove(control, new sdMouseEventArgs(ButtonEnum.Left, 0, 300, 200, 0));
				doc.DocInter.DrawArea_MouseUp(control, new sdMouseEventArgs(ButtonEnum.Left, 1, 300, 200, 0));
				Point3D a3 = renderer.GetWindowPointEx(new Point3D(0, 0, 0), view);
				Point3D b3 = renderer.GetWindowPointEx(new Point3D(30, 10, 0), view);
				Assert.Equal(1.2 * (b2.x - a2.x), b3.x - a3.x, 3);
				Assert.Equal(view.Width / 2.0, renderer.GetWindowPointEx(centre, view).x, 3);

				// Viewports are counted from 1: the first is the one there is.
				Assert.True(doc.SetActiveViewPort(1));
				Assert.Same(view, doc.ActiveView);
				form.Close();
			});
		}

		/// <summary>
		/// Fitting the clipping planes about a midpoint leaves the drawing's bounding box and the
		/// view's perspective bound box as they were, so doing it again gives the same distance.
		/// </summary>
		[Fact]
		public void ClippingPlanesFittedAboutAMidpointLeaveTheBoxesAlone()
		{
			WithDocument(doc =>
			{
				doc.AddLine(new Point3D(0, 0, 0), new Point3D(10, 0, 0));
				norvoTia.View.sdViewport view = doc.ActiveView;
				view.ReAdjustNearFarClippingPlaneValue(new Point3D(5, 0, 0));
				AssertPoint(0, 0, 0, doc.BoundingBox.min);
				AssertPoint(10, 0, 0, doc.BoundingBox.max);

				view.SetPerspectiveBoundBox(new Point3D(0, 0, 0), new Point3D(4, 4, 4));
				view.ReAdjustNearFarClippingPlaneValue(new Point3D(5, 0, 0));
				double distance = view.temDist;
				view.ReAdjustNearFarClippingPlaneValue(new Point3D(5, 0, 0));
				Assert.Equal(distance, view.temDist, 9);
				AssertPoint(4, 4, 4, view.ClipBox.max);
				view.SetPerspectiveBoundBox(new Point3D(0, 0, 0), new Point3D(0.001, 0.001, 0.001));
				view.ReAdjustNearFarClippingPlaneValueAfterZoomOrPan();
				AssertPoint(0.001, 0.001, 0.001, view.ClipBox.max);
			});
		}
	}
}
