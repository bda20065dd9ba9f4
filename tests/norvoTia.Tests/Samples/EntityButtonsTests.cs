using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using norvoTia.Main;
using norvoTia.Objects;
using norvoTia.Objects.Solid;
using norvoTia.Professional;
using norvoTia.SymbolTable;
using norvoTia.sdGeometry;
using norvoTia.Utility;
using WindowsFormsApplication1;
using Xunit;
using static norvoTia.Tests.ControlHost;

namespace norvoTia.Tests
{
	// Needs a ProjectReference from the test project to 006_WindowsFormsApplication1.
	public class EntityButtonsTests
	{
		// Presses a button as its Click does, then lets the frame timer run until the animated
		// ZoomAll has finished (Form1_Load turns AnimateOrient on; a ZoomAll that comes while one
		// runs is ignored, as between two real clicks it has long finished).
		static sdBase Press(Form1 form, norvoTiaCtrl control, string button)
		{
			sdDrawArea doc = control.Document;
			int before = doc.Entities.Count;
			typeof(Form1).GetMethod(button + "_Click", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { form, EventArgs.Empty });
			Stopwatch watch = Stopwatch.StartNew();
			do
			{
				Application.DoEvents();
			}
			while (doc.AnimateOrient.AnimateOn && watch.ElapsedMilliseconds < 3000);
			return doc.Entities.Count > before ? doc.Entities[doc.Entities.Count - 1] : null;
		}

		static void AssertVertices(sdBase entity, params double[] xy)
		{
			Assert.Equal(xy.Length / 2, entity.VertexList.Count);
			for (int i = 0; i < xy.Length / 2; i++)
			{
				AssertPoint(xy[2 * i], xy[2 * i + 1], 0, entity.VertexList[i]);
			}
		}

		// PolyHatch, Angular Dimension and Insert are left out: the hatch pattern table is filled
		// only from an embedded resource the product hides (HatchPatterns stays empty, so
		// HatchPatterns[5] cannot be had), and a dimension cuts its number format out of the hidden
		// string 19324 (sdDimBase.UpdatePrecisionFormat), which Insert's rotated dimension needs too.
		[Fact]
		public void EachButtonAddsItsEntityInTurnAndAgainAfterClear()
		{
			WithForm<Form1>((form, control, doc) =>
			{
				Assert.True(doc.AnimateOrient.On);

				for (int round = 0; round < 2; round++)
				{
					ArcEntity arc = Assert.IsType<ArcEntity>(Press(form, control, "buttonArc"));
					AssertPoint(-54, -15, 0, arc.Center);
					Assert.Equal(10, arc.Radius, 6);
					Assert.Equal(45, arc.StartAngle, 6);
					Assert.Equal(270, arc.EndAngle, 6);

					sdCircle circle = Assert.IsType<sdCircle>(Press(form, control, "buttonCircle"));
					AssertPoint(-62, 6, 0, circle.Center);
					Assert.Equal(10, circle.Radius, 6);

					// Major radius 10 at 270 degrees, minor radius 20 across it.
					sdEllipse ellipse = Assert.IsType<sdEllipse>(Press(form, control, "buttonEllipse"));
					AssertPoint(-29, 1, 0, ellipse.Center);
					AssertPoint(-29, -9, 0, ellipse.VertexList[1]);
					AssertPoint(-9, 1, 0, ellipse.VertexList[2]);

					sdText text = Assert.IsType<sdText>(Press(form, control, "buttonText"));
					Assert.Equal("SeeDraw", text.Text);
					Assert.Equal(5, text.Height, 6);
					AssertPoint(-83, -27, 0, text.VertexList[0]);

					sdMText mtext = Assert.IsType<sdMText>(Press(form, control, "buttonMText"));
					Assert.Equal("\\A1;75MM KICKER", mtext.Text);
					Assert.Equal(5, mtext.Height, 6);
					AssertPoint(-45, -57, 0, mtext.VertexList[0]);

					AssertVertices(Assert.IsType<sdLine>(Press(form, control, "buttonLine")), 0, -10, 100, -10);

					AssertVertices(Assert.IsType<sdPolyline>(Press(form, control, "buttonPolyline")), 20, -30, 30, -30, 30, -20, 20, -20);

					sdLwPolyline lw = Assert.IsType<sdLwPolyline>(Press(form, control, "buttonLwPolyline"));
					AssertVertices(lw, 0.4, 31, 10.4, 41, 20.4, 31, 30.4, 41, 40.4, 41);
					Assert.Equal(2, lw.LineSections[0].StartWidth);
					Assert.Equal(2, lw.LineSections[0].EndWidth);
					Assert.Equal(1, lw.LineSections[2].Bulge);
					Assert.Equal(0, lw.LineSections[1].Bulge);

					// The second vertex is the grip, pulled back along the direction (-40,-20).
					RayObject ray = Assert.IsType<RayObject>(Press(form, control, "buttonRay"));
					AssertPoint(0, -20, 0, ray.BasePoint);
					Point3D direction = ray.SecondPoint - ray.BasePoint;
					Assert.True(direction.x < 0);
					Assert.Equal(0.5, direction.y / direction.x, 6);

					// Style 2 is a cross whose arms reach 0.4 of the point size each way.
					sdPoint point = Assert.IsType<sdPoint>(Press(form, control, "buttonPoint"));
					AssertPoint(3, -15, 0, point.VertexList[0]);
					Assert.Equal(10, doc.ActivePointSize);
					Assert.Equal(2, point.get_PointStyle());
					sdBox pointBox = point.GetBoundingBox();
					AssertPoint(-1, -19, 0, pointBox.min);
					AssertPoint(7, -11, 0, pointBox.max);

					AssertVertices(Assert.IsType<sdMline>(Press(form, control, "buttonMLine")), -19, 25, -9, 25, -9, 35, 1, 35);

					sdConstructionLine xline = Assert.IsType<sdConstructionLine>(Press(form, control, "buttonContsLine"));
					AssertPoint(0, 0, 0, xline.BasePoint);
					Assert.Equal(1, xline.SecondPoint.y / xline.SecondPoint.x, 6);

					AssertVertices(Assert.IsType<sd3DFace>(Press(form, control, "button3DFace")), -54, 13, -44, 13, -44, 23, -54, 23);

					// The picture is laid out at 10 units a pixel.
					sdImage image = Assert.IsType<sdImage>(Press(form, control, "buttonImage"));
					sdTextureItem wood = doc.TextureMng.Add("hardwood.jpg");
					Assert.True(wood.Width > 0);
					AssertPoint(-21, 15, 0, image.VertexList[0]);
					AssertPoint(-21 + wood.Width * 10, 15 + wood.Height * 10, 0, image.VertexList[2]);

					sdPolyface box = Assert.IsType<sdPolyface>(Press(form, control, "buttonPolyface"));
					Assert.Equal(6, box.FaceList.Count);
					sdBox boxBounds = box.GetBoundingBox();
					AssertPoint(10, 10, 0, boxBounds.min);
					AssertPoint(20, 20, 10, boxBounds.max);
					Assert.True(box.ShadedOn);
					Assert.False(box.WireFrameOn);

					AssertVertices(Assert.IsType<sdSolid>(Press(form, control, "buttonSolid")), -40, 10, -30, 10, -30, 20, -40, 20);

					sdLeader leader = Assert.IsType<sdLeader>(Press(form, control, "buttonLeader"));
					AssertVertices(leader, 2, -2, 12, -2, 12, 8);
					Assert.Equal(2, leader.ArrowSize);

					// The sphere and the torus give way to their difference. The torus (tube radius 10
					// round a circle of radius 20 about (5,0,0)) cuts the sphere's left side back to
					// x = -7.5, where its tube meets the sphere, and to x = -5 on the equator; what is
					// left is widest in y (9.68 each way) at x = 2.5.
					int beforeSolid = doc.Entities.Count;
					sd3dSolid cut = Assert.IsType<sd3dSolid>(Press(form, control, "button3DSolid"));
					Assert.Equal(beforeSolid + 1, doc.Entities.Count);
					sdBox cutBox = cut.GetBoundingBox();
					Assert.InRange(cutBox.min.x, -7.7, -7.2);
					Assert.InRange(cutBox.max.x, 9.8, 10.01);
					Assert.InRange(cutBox.min.y, -9.9, -9.5);
					Assert.InRange(cutBox.max.y, 9.5, 9.9);
					Assert.InRange(cutBox.min.z, -10.01, -9.8);
					Assert.InRange(cutBox.max.z, 9.8, 10.01);

					int count = doc.Entities.Count;
					Assert.Null(Press(form, control, "buttonZoomAll"));
					Assert.Equal(count, doc.Entities.Count);

					// Form1_Load hooked the mouse: a move over the drawing shows the pixel and the world
					// point under it in the status bar.
					Point3D pixel = doc.ActiveRenderer.GetWindowPointEx(new Point3D(-54, -15, 0), doc.ActiveView);
					int px = (int)Math.Round(pixel.x);
					int py = (int)Math.Round(pixel.y);
					typeof(Control).GetMethod("OnMouseMove", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { new MouseEventArgs(MouseButtons.None, 0, px, py, 0) });
					ToolStripStatusLabel status = Member<ToolStripStatusLabel>(form, "toolStripStatusCoor");
					string[] shown = status.Text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
					Assert.Equal(new[] { px.ToString(), py.ToString(), "world" }, shown.Take(3).ToArray());
					Assert.InRange(double.Parse(shown[3]), -55, -53);
					Assert.InRange(double.Parse(shown[4]), -16, -14);
					Assert.Equal(0, double.Parse(shown[5]), 6);

					Press(form, control, "buttonClear");
					Assert.Same(doc, control.Document);
					Assert.Empty(doc.Entities);
				}
				form.Close();
			});
		}

		// What the Insert button does after its dimension: its entities made into the block
		// "testing" with ToBeBlock, which swaps them for an insert at the base point; a second
		// insert of the block is then moved, and Clear drops the block again.
		[Fact]
		public void EntitiesMadeABlockAreReplacedByAnInsertAndAnotherInsertMoves()
		{
			WithForm<Form1>((form, control, doc) =>
			{
				List<sdBase> parts = new List<sdBase>();
				parts.Add(doc.AddLine(new Point3D(15, 0, 0), new Point3D(15, 20, 0)));
				parts.Add(doc.AddCircle(new Point3D(10, 0, 0), 10));
				parts.Add(doc.AddText("text", new Point3D(0, 0, 0), 10));
				parts.Add(doc.AddMText("\\P{\\fTimes New Roman|b0|i0|c0|p18;XYZ\\P\\PPARTNERS}", new Point3D(0, 50, 0), 5));

				sdBlock block = doc.AddBlock(parts, "testing", new Point3D(0, 0, 0), norvoTia.Constants.AddBlockType.ToBeBlock);
				Assert.Same(block, doc.Blocks["testing"]);
				Assert.Equal(4, block.blockP.Count);
				sdInsert inPlace = Assert.IsType<sdInsert>(Assert.Single(doc.Entities));
				AssertPoint(0, 0, 0, inPlace.VertexList[0]);
				sdBox placed = inPlace.GetBoundingBox();
				Assert.Equal(20, placed.max.x, 6);

				sdInsert moved = doc.AddInsert(block);
				moved.Move(new Point3D(13, -84, 0));
				moved.RegenAll();
				Assert.Equal(2, doc.Entities.Count);
				AssertPoint(13, -84, 0, moved.VertexList[0]);
				sdBox box = moved.GetBoundingBox();
				Assert.Equal(placed.min.x + 13, box.min.x, 6);
				Assert.Equal(placed.max.y - 84, box.max.y, 6);

				doc.NewDocument();
				Assert.Null(doc.Blocks["testing"]);
				form.Close();
			});
		}
	}
}
