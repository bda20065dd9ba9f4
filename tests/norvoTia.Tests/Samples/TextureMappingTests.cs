using System;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;
using norvoTia.Objects;
using norvoTia.Professional;
using norvoTia.sdGeometry;
using TextureMapping;
using Xunit;
using Xunit.Abstractions;
using static norvoTia.Tests.ControlHost;

namespace norvoTia.Tests
{
	// Needs a ProjectReference from the test project to 005_TextureMapping/TextureMapping.csproj;
	// the two pictures are copied beside the tests from there.
	public class TextureMappingTests
	{
		readonly ITestOutputHelper output;

		public TextureMappingTests(ITestOutputHelper output)
		{
			this.output = output;
		}

		static double Radius(Point3D v)
		{
			return Math.Sqrt(v.x * v.x + v.y * v.y + v.z * v.z);
		}

		[Fact]
		public void LoadRaisesTheGlobeByTheShippedHeightMapAndDrawsTheLegend()
		{
			Stopwatch watch = Stopwatch.StartNew();
			// Load reads world4.jpg, builds the 500 x 500 globe and zooms to it.
			CatchingThreadExceptions(errors => WithForm<Form1>((form, control, doc) =>
			{
				output.WriteLine("load: {0} ms", watch.ElapsedMilliseconds);
				Assert.Empty(errors);
				sdPolyface globe = Assert.IsType<sdPolyface>(Assert.Single(doc.Entities));

				Heightmap map = new Heightmap();
				map.LoadBmpFileTriangle("world4.jpg");
				Assert.True(map.max > map.min);

				// The highest point of the map stands 0.1 above the unit sphere.
				double highest = 0;
				for (int i = 0; i < globe.VertexList.Count; i++)
				{
					highest = Math.Max(highest, Radius(globe.VertexList[i]));
				}
				Assert.Equal(1.1, highest, 6);

				// A vertex stands out from the unit sphere by the map's height under its direction.
				Point3D vertex = globe.VertexList[globe.VertexList.Count / 3];
				double radius = Radius(vertex);
				Point3D onSphere = new Point3D(vertex.x / radius, vertex.y / radius, vertex.z / radius);
				Point2D cell = form.SphericalToCylinder(form.CartesianToSpherical(onSphere), map.MAP_SIZEWIDTH, map.MAP_SIZEHEIGHT);
				Assert.Equal(1 + 0.1 * map.Height((int)cell.x, (int)cell.y) / map.max, radius, 6);

				// The orbit centre was fixed at the middle of the raised globe.
				Assert.False(doc.AutoCalCenterOfOrbit);
				Point3D middle = globe.GetBoundingBox().MidPoint();
				AssertPoint(middle, doc.OrbitCtr);

				// A frame draws the overlay: the form's legend handler runs before this one.
				bool overlayDrawn = false;
				doc.OnDrawOverlay += (sender, render, box) => overlayDrawn = true;
				control.Refresh();
				Assert.Empty(errors);
				Assert.True(overlayDrawn);

				// Zoomed in, a middle double-click zooms back to the whole globe.
				Point3D edge = new Point3D(1.1, 0, 0);
				double fitted = doc.RenderGraphic.GetWindowPoint(edge, true).x;
				Point3D centre = doc.RenderGraphic.GetWindowPoint(Point3D.Zero, true);
				doc.ActiveView.Zoomming(2.0, centre);
				Assert.NotEqual(fitted, doc.RenderGraphic.GetWindowPoint(edge, true).x, 0);
				typeof(norvoTiaCtrl).GetMethod("OnMouseDoubleClick", BindingFlags.Instance | BindingFlags.NonPublic)
					.Invoke(control, new object[] { new MouseEventArgs(MouseButtons.Middle, 2, control.Width / 2, control.Height / 2, 0) });
				Assert.Empty(errors);
				Assert.Equal(fitted, doc.RenderGraphic.GetWindowPoint(edge, true).x, 3);
				output.WriteLine("total: {0} ms", watch.ElapsedMilliseconds);
			}));
		}
	
		[Fact]
		public void DirectionsReadTheMapCellsOfTheirLongitudeAndLatitude()
		{
			using (Form1 form = new Form1())
			{
				Heightmap map = new Heightmap();
				map.LoadBmpFileTriangle("world4.jpg");
				int w = map.MAP_SIZEWIDTH, h = map.MAP_SIZEHEIGHT;

				// Longitude 0 is +x, the middle column; +z is the western quarter, -z the eastern.
				Point2D cell = form.SphericalToCylinder(form.CartesianToSpherical(new Point3D(1, 0, 0)), w, h);
				Assert.Equal(w / 2.0, cell.x, 6);
				Assert.Equal(h / 2.0, cell.y, 6);
				Assert.Equal(w / 4.0, form.SphericalToCylinder(form.CartesianToSpherical(new Point3D(0, 0, 1)), w, h).x, 6);
				Assert.Equal(w * 3 / 4.0, form.SphericalToCylinder(form.CartesianToSpherical(new Point3D(0, 0, -1)), w, h).x, 6);

				// Where rounding puts x / cos(b) just past 1, the angle comes from z instead of NaN.
				Point2D nearZero = form.CartesianToSpherical(new Point3D(1 + 1e-15, 0, 1e-9));
				Assert.False(double.IsNaN(nearZero.x));
				Assert.Equal(0, nearZero.x, 6);

				// Longitude pi (-x) lands one past the last column and wraps to column 0.
				Point2D back = form.SphericalToCylinder(form.CartesianToSpherical(new Point3D(-1, 0, 0)), w, h);
				Assert.Equal(w, (int)back.x);
				Assert.Equal(map.Height(0, h / 2), map.Height((int)back.x, h / 2));

				// Row 0 of the height map is the picture's bottom row (latitude -90).
				using (System.Drawing.Bitmap picture = new System.Drawing.Bitmap("world4.jpg"))
				{
					Assert.Equal(picture.GetPixel(5, h - 1).R, map.Height(5, 0));
				}
			}
		}
	}
}
