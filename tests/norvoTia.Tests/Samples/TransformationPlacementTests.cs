using System.Drawing;
using System.Windows.Forms;
using norvoTia.Main;
using norvoTia.Objects;
using norvoTia.Professional;
using norvoTia.sdGeometry;
using norvoTia.Utility;
using Xunit;
using static norvoTia.Tests.ControlHost;

namespace norvoTia.Tests
{
	// 009_Transformation cannot be referenced (its assembly name Transformation is 010's too), so
	// these run the placements of its Form1_Load through a control's document, call for call.
	public class TransformationPlacementTests
	{
		// Every point of the shape lies on the face's plane: coordinate axis (0 x, 1 y, 2 z) = value.
		static void AssertOnPlane(sdBase shape, int axis, double value)
		{
			for (int i = 0; i < shape.VertexList.Count; i++)
			{
				Point3D p = shape.VertexList[i];
				Assert.Equal(value, axis == 0 ? p.x : axis == 1 ? p.y : p.z, 6);
			}
		}

		// One side face as 009 builds it: a circle and a label at the origin, a quarter turn about
		// the axis and the move onto the face with one matrix.
		static sdCircle Side(sdDrawArea doc, Color color, string label, Point3D axis, Point3D offset, out sdText text)
		{
			doc.ActiveLineColor.FromSystemColor(color);
			sdCircle circle = doc.AddCircle(new Point3D(0, 0, 0), 3);
			text = doc.AddText(label, new Point3D(0, 0));
			sdMatrix matrix = new sdMatrix();
			matrix.SetIdentity();
			matrix.Rotate(new Point3D(0, 0, 0), axis, 90);
			matrix.Translate(offset.x, offset.y, offset.z);
			circle.ApplyMatrix(matrix);
			text.ApplyMatrix(matrix);
			return circle;
		}

		[Fact]
		public void ShapesBuiltAtTheOriginAreTurnedAndMovedOntoTheirFaces()
		{
			using (Form form = new Form())
			{
				norvoTiaCtrl control = new norvoTiaCtrl();
				control.Dock = DockStyle.Fill;
				form.ClientSize = new Size(400, 300);
				form.Controls.Add(control);
				form.Show();
				sdDrawArea doc = control.Document;
				doc.ActiveLineColor.FromSystemColor(Color.Black);

				Polygon plane = new Polygon();
				plane.Add(new Point2D(-10, -10));
				plane.Add(new Point2D(10, -10));
				plane.Add(new Point2D(10, 10));
				plane.Add(new Point2D(-10, 10));
				sdPolyface box = doc.AddExtrudeSurface(plane, 20.0);
				box.Move(new Point3D(0, 0, -10));
				sdBox extent = box.GetBoundingBox();
				AssertPoint(new Point3D(-10, -10, -10), extent.min);
				AssertPoint(new Point3D(10, 10, 10), extent.max);

				sdCircle top = doc.AddCircle(new Point3D(0, 0, 10), 3);
				sdText topText = doc.AddText("Top", new Point3D(0, 0, 10));
				sdCircle bottom = doc.AddCircle(new Point3D(0, 0, -10), 3);

				sdText backText, frontText, leftText, rightText;
				sdCircle back = Side(doc, Color.Blue, "back", new Point3D(1, 0, 0), new Point3D(0, 10, 0), out backText);
				sdCircle front = Side(doc, Color.Pink, "Front", new Point3D(-1, 0, 0), new Point3D(0, -10, 0), out frontText);

				// Left: the arc and the ellipse are given in the face's own coordinates and get the
				// circle's matrix.
				doc.ActiveLineColor.FromSystemColor(Color.Magenta);
				leftText = doc.AddText("Left", new Point3D(0, 0));
				sdCircle left = doc.AddCircle(new Point3D(0, 0, 0), 3);
				ArcEntity arc = doc.AddArc(new Point3D(0, 2, 0), 0d, 135, 3);
				sdEllipse ellipse = doc.AddEllipse(new Point3D(6, 2, 0), 3, 2, 360);
				ellipse.Regen();
				sdMatrix matrix = new sdMatrix();
				matrix.SetIdentity();
				matrix.Rotate(new Point3D(0, 0, 0), new Point3D(0, 1, 0), 90);
				matrix.Translate(-10, 0, 0);
				left.ApplyMatrix(matrix);
				leftText.ApplyMatrix(matrix);
				arc.ApplyMatrix(matrix);
				ellipse.ApplyMatrix(matrix);

				sdCircle right = Side(doc, Color.Green, "Right", new Point3D(0, -1, 0), new Point3D(10, 0, 0), out rightText);
				doc.ZoomAll();
				control.Refresh();

				// Each circle's centre is the middle of its face, and the circle lies in the face.
				AssertPoint(new Point3D(0, 0, 10), top.Center);
				AssertPoint(new Point3D(0, 0, -10), bottom.Center);
				AssertPoint(new Point3D(0, 10, 0), back.Center);
				AssertOnPlane(back, 1, 10);
				AssertPoint(new Point3D(0, -10, 0), front.Center);
				AssertOnPlane(front, 1, -10);
				AssertPoint(new Point3D(-10, 0, 0), left.Center);
				AssertOnPlane(left, 0, -10);
				AssertPoint(new Point3D(10, 0, 0), right.Center);
				AssertOnPlane(right, 0, 10);
				Assert.Equal(3, back.Radius, 6);

				// The labels went with their circles; on the left face the quarter turn about y takes
				// local x to world z.
				AssertPoint(new Point3D(0, 0, 10), topText.VertexList[0]);
				AssertPoint(new Point3D(0, 10, 0), backText.VertexList[0]);
				AssertPoint(new Point3D(0, -10, 0), frontText.VertexList[0]);
				AssertPoint(new Point3D(-10, 0, 0), leftText.VertexList[0]);
				AssertPoint(new Point3D(10, 0, 0), rightText.VertexList[0]);
				AssertPoint(new Point3D(-10, 2, 0), arc.Center);
				AssertOnPlane(arc, 0, -10);
				AssertPoint(new Point3D(-10, 2, 6), ellipse.Center);
				AssertOnPlane(ellipse, 0, -10);

				// Each face keeps the line colour that was active when its shapes were added.
				Assert.Equal(Color.Black.ToArgb(), top.LineColor.RGBColor.ToArgb());
				Assert.Equal(Color.Blue.ToArgb(), back.LineColor.RGBColor.ToArgb());
				Assert.Equal(Color.Pink.ToArgb(), front.LineColor.RGBColor.ToArgb());
				Assert.Equal(Color.Magenta.ToArgb(), ellipse.LineColor.RGBColor.ToArgb());
				Assert.Equal(Color.Green.ToArgb(), right.LineColor.RGBColor.ToArgb());
				form.Close();
			}
		}
	}
}
