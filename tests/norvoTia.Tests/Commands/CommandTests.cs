using System;
using norvoTia.External.Rendering;
using norvoTia.Main;
using norvoTia.Objects;
using norvoTia.Professional;
using norvoTia.sdGeometry;
using Xunit;
using static norvoTia.Tests.ControlHost;

namespace norvoTia.Tests
{
	/// <summary>
	/// Typed commands and the tools they start, driven the way a program hosting the control
	/// drives them: command words through Document.SetCommandDrawEx, typed input through the
	/// document's interpreter, and mouse and key events as the control hands them on.
	/// </summary>
	public class CommandTests
	{
		/// <summary>
		/// "line", then two typed points, then Escape. The line tool reads a typed point as
		/// "x y" (or "x y z"); Escape ends the command, and the segment still following the
		/// cursor is not kept.
		/// </summary>
		private static void DrawLineByCommand(norvoTiaCtrl control, string from, string to)
		{
			sdDrawArea doc = control.Document;
			doc.SetCommandDrawEx("line");
			doc.Inter.ProcessString(from);
			doc.Inter.ProcessString(to);
			Escape(control);
		}

		private static void Escape(norvoTiaCtrl control)
		{
			control.Document.DocInter.DrawArea_KeyDown(control, new sdKeyEventArgs(27));
		}

		private static void Click(norvoTiaCtrl control, int x, int y)
		{
			sdDrawArea doc = control.Document;
			doc.DocInter.DrawArea_MouseMove(control, new sdMouseEventArgs(ButtonEnum.none, 0, x, y, 0));
			doc.DocInter.DrawArea_MouseDown(control, new sdMouseEventArgs(ButtonEnum.Left, 1, x, y, 0));
			doc.DocInter.DrawArea_MouseUp(control, new sdMouseEventArgs(ButtonEnum.Left, 1, x, y, 0));
		}

		private static void Drag(norvoTiaCtrl control, int x0, int y0, int x1, int y1)
		{
			sdDrawArea doc = control.Document;
			doc.DocInter.DrawArea_MouseDown(control, new sdMouseEventArgs(ButtonEnum.Left, 1, x0, y0, 0));
			doc.DocInter.DrawArea_MouseMove(control, new sdMouseEventArgs(ButtonEnum.Left, 0, x1, y1, 0));
			doc.DocInter.DrawArea_MouseUp(control, new sdMouseEventArgs(ButtonEnum.Left, 1, x1, y1, 0));
		}

		/// <summary>The world point under a window pixel, on the view's drawing plane.</summary>
		private static Point3D At(sdDrawArea doc, int x, int y)
		{
			return doc.GetMapPoint(new Point2D(x, y), false);
		}

		/// <summary>
		/// Each drawing command adds its entity with the geometry it was given: the line from two
		/// typed points, the circle from a clicked centre and a typed radius, the polyline from
		/// clicks ended by Escape, the arc from three clicks (start, end, a point on the arc).
		/// After each command the document is back in select mode.
		/// </summary>
		[Fact]
		public void DrawingCommandsAddTheirEntitiesFromTypedPointsAndClicks()
		{
			WithControl(control =>
			{
				sdDrawArea doc = control.Document;
				// An orthographic view, as the BillBoard and TextureMapping samples set it, maps
				// every pixel to a point of the drawing plane.
				doc.ActiveView.Projection = ProjType.Orthographic;

				DrawLineByCommand(control, "0 0", "10 0");
				sdLine line = Assert.IsType<sdLine>(Assert.Single(doc.Entities));
				AssertPoint(new Point3D(0, 0, 0), line.VertexList[0]);
				AssertPoint(new Point3D(10, 0, 0), line.VertexList[1]);
				Assert.Equal(Constants.DrawToolType.Select, doc.ActiveTool);

				doc.SetCommandDrawEx("circle");
				Click(control, 260, 60);
				doc.Inter.ProcessString("1.5");
				sdCircle circle = Assert.IsType<sdCircle>(doc.Entities[1]);
				AssertPoint(At(doc, 260, 60), circle.Center);
				Assert.Equal(1.5, circle.Radius, 6);
				Assert.Equal(Constants.DrawToolType.Select, doc.ActiveTool);

				doc.SetCommandDrawEx("pline");
				Click(control, 60, 60);
				Click(control, 120, 60);
				Click(control, 120, 100);
				Escape(control);
				sdLwPolyline pline = Assert.IsType<sdLwPolyline>(doc.Entities[2]);
				Assert.Equal(3, pline.VertexList.Count);
				AssertPoint(At(doc, 60, 60), pline.VertexList[0]);
				AssertPoint(At(doc, 120, 60), pline.VertexList[1]);
				AssertPoint(At(doc, 120, 100), pline.VertexList[2]);
				Assert.Equal(Constants.DrawToolType.Select, doc.ActiveTool);

				doc.SetCommandDrawEx("arc");
				Click(control, 100, 240);
				Click(control, 160, 200);
				Click(control, 220, 240);
				ArcEntity arc = Assert.IsType<ArcEntity>(doc.Entities[3]);
				Assert.Equal(4, doc.Entities.Count);
				AssertPoint(At(doc, 100, 240), arc.VertexList[0]);
				// The end click is nudged a fifth of a pixel to the right.
				Assert.Equal(At(doc, 160, 200).y, arc.VertexList[2].y, 6);
				Assert.InRange(arc.VertexList[2].x - At(doc, 160, 200).x, 0, 0.01);
				foreach (Point3D p in new[] { At(doc, 100, 240), At(doc, 220, 240) })
				{
					Assert.Equal(arc.Radius, arc.Center.Distance(p), 6);
				}
				Assert.Equal(Constants.DrawToolType.Select, doc.ActiveTool);
			});
		}

		/// <summary>
		/// A radius typed before the circle's centre is clicked is ignored; the centre click and
		/// the radius typed after it make the circle.
		/// </summary>
		[Fact]
		public void CircleRadiusTypedBeforeTheCentreIsIgnored()
		{
			WithControl(control =>
			{
				sdDrawArea doc = control.Document;
				doc.ActiveView.Projection = ProjType.Orthographic;

				doc.SetCommandDrawEx("circle");
				doc.Inter.ProcessString("1.5");
				Assert.Empty(doc.Entities);

				Click(control, 260, 60);
				doc.Inter.ProcessString("2");
				sdCircle circle = Assert.IsType<sdCircle>(Assert.Single(doc.Entities));
				AssertPoint(At(doc, 260, 60), circle.Center);
				Assert.Equal(2, circle.Radius, 6);
			});
		}

		/// <summary>
		/// A polyline given one click and then Escape is dropped; the next "pline" starts a new
		/// polyline from its own clicks.
		/// </summary>
		[Fact]
		public void PolylineAfterAnEscapedSingleClickStartsAfresh()
		{
			WithControl(control =>
			{
				sdDrawArea doc = control.Document;
				doc.ActiveView.Projection = ProjType.Orthographic;

				doc.SetCommandDrawEx("pline");
				Click(control, 60, 60);
				Escape(control);
				Assert.Empty(doc.Entities);

				doc.SetCommandDrawEx("pline");
				Click(control, 100, 60);
				Click(control, 160, 60);
				Escape(control);
				sdLwPolyline pline = Assert.IsType<sdLwPolyline>(Assert.Single(doc.Entities));
				Assert.Equal(2, pline.VertexList.Count);
				AssertPoint(At(doc, 100, 60), pline.VertexList[0]);
				AssertPoint(At(doc, 160, 60), pline.VertexList[1]);
			});
		}

		/// <summary>
		/// "donut" with the offsets 2 and 6 typed, then a click: the slot is a closed two-vertex
		/// polyline 4 wide, its vertices 4 to the left and right of the clicked point.
		/// </summary>
		[Fact]
		public void DonutTakesTheTypedOffsetsForTheSlot()
		{
			WithControl(control =>
			{
				sdDrawArea doc = control.Document;
				doc.ActiveView.Projection = ProjType.Orthographic;

				doc.SetCommandDrawEx("donut");
				doc.Inter.ProcessString("2");
				doc.Inter.ProcessString("6");
				Click(control, 200, 150);

				sdLwPolyline slot = Assert.IsType<sdLwPolyline>(Assert.Single(doc.Entities));
				Point3D at = At(doc, 200, 150);
				Assert.Equal(2, slot.VertexList.Count);
				AssertPoint(at.x - 4, at.y, 0, slot.VertexList[0]);
				AssertPoint(at.x + 4, at.y, 0, slot.VertexList[1]);
				Assert.Equal(4, slot.LineSections[0].StartWidth, 6);
				Assert.Equal(4, slot.LineSections[1].EndWidth, 6);
			});
		}

		/// <summary>
		/// Navigation commands change the view under a left drag: 3dzoom narrows the perspective
		/// window about its centre; in an orthographic view pan shifts the view matrix by the
		/// drag, 3dorbit turns it, and a view word sets the named orientation.
		/// </summary>
		[Fact]
		public void NavigationCommandsChangeTheViewUnderMouseDrags()
		{
			WithControl(control =>
			{
				sdDrawArea doc = control.Document;
				norvoTia.View.sdViewport view = doc.ActiveView;

				// Dragging upward zooms in one step.
				doc.SetCommandDrawEx("3dzoom");
				Assert.Equal(Constants.DrawToolType.zoomRealtime, doc.ActiveTool);
				double width = view.m_rcCurrent.Width(), height = view.m_rcCurrent.Height();
				double cx = (view.m_rcCurrent.left + view.m_rcCurrent.right) / 2;
				Drag(control, 200, 150, 200, 100);
				Assert.InRange(view.m_rcCurrent.Width(), 0.1 * width, 0.99 * width);
				Assert.InRange(view.m_rcCurrent.Height(), 0.1 * height, 0.99 * height);
				Assert.Equal(cx, (view.m_rcCurrent.left + view.m_rcCurrent.right) / 2, 9);

				view.Projection = ProjType.Orthographic;
				doc.SetCommandDrawEx("pan");
				Assert.Equal(Constants.DrawToolType.Pan, doc.ActiveTool);
				double[] before = (double[])view.Object16form.Clone();
				Drag(control, 200, 150, 260, 170);
				double[] panned = view.Object16form;
				// Right and down on the screen: +x and -y in the view; the orientation is kept.
				Assert.True(panned[12] > before[12]);
				Assert.True(panned[13] < before[13]);
				for (int i = 0; i < 12; i++)
				{
					Assert.Equal(before[i], panned[i], 9);
				}

				doc.SetCommandDrawEx("3dorbit");
				Assert.Equal(Constants.DrawToolType.Orbit3D, doc.ActiveTool);
				Drag(control, 200, 150, 260, 120);
				double[] orbited = view.Object16form;
				Assert.NotEqual(1.0, orbited[0], 3);
				// A turn: the axes keep their length.
				for (int c = 0; c < 3; c++)
				{
					double len = Math.Sqrt(orbited[c * 4] * orbited[c * 4] + orbited[c * 4 + 1] * orbited[c * 4 + 1] + orbited[c * 4 + 2] * orbited[c * 4 + 2]);
					Assert.Equal(1.0, len, 6);
				}

				// The front view looks along +y: world z is up on the screen.
				doc.SetCommandDrawEx("front");
				double[] front = view.Object16form;
				double[] expected = { 1, 0, 0, 0, 0, -1, 0, 1, 0 };
				for (int i = 0; i < 9; i++)
				{
					Assert.Equal(expected[i], front[(i / 3) * 4 + i % 3], 9);
				}
			});
		}

		/// <summary>
		/// "mirror" on a selected line: Enter confirms the selection, a click sets the base point,
		/// a second click to its right makes the mirror line horizontal through the base, and a
		/// typed answer ends the command. The object edit tool hands the transform tool its mirror
		/// mode (3), not move (4): the line comes out on the other side of the mirror line.
		/// </summary>
		[Fact]
		public void MirrorCommandMirrorsTheSelectionAboutTheClickedLine()
		{
			WithControl(control =>
			{
				sdDrawArea doc = control.Document;
				doc.ActiveView.Projection = ProjType.Orthographic;
				DrawLineByCommand(control, "0 0", "10 0");
				doc.SelectObject(doc.Entities[0]);

				doc.SetCommandDrawEx("mirror");
				doc.DocInter.DrawArea_KeyDown(control, new sdKeyEventArgs(13));
				Click(control, 200, 100);
				Click(control, 260, 100);
				doc.Inter.ProcessString("n");

				double y = 2 * At(doc, 200, 100).y;
				Assert.Contains(doc.Entities, e => Math.Abs(e.VertexList[0].y - y) < 1e-6 && Math.Abs(e.VertexList[1].y - y) < 1e-6
					&& Math.Abs(e.VertexList[0].x) < 1e-6 && Math.Abs(e.VertexList[1].x - 10) < 1e-6);
			});
		}

		/// <summary>
		/// "chamfer" with the distances 1 and 2 typed: the tool hands the first picked line the
		/// second and a pick point on each (IChamfer.Chamfer); each line is cut back from the
		/// corner by its distance and a new line joins the cut points. A click picks nothing under
		/// the GL stand-in, so the test hands on the two picks as the tool does.
		/// </summary>
		[Fact]
		public void ChamferCommandCutsBothLinesBackAndJoinsTheCutPoints()
		{
			WithControl(control =>
			{
				sdDrawArea doc = control.Document;
				DrawLineByCommand(control, "0 0", "4 0");
				DrawLineByCommand(control, "0 0", "0 4");
				sdLine first = (sdLine)doc.Entities[0], second = (sdLine)doc.Entities[1];

				doc.SetCommandDrawEx("chamfer");
				doc.Inter.ProcessString("1");
				doc.Inter.ProcessString("2");
				Point3DList picks = new Point3DList();
				picks.Add(new Point3D(3, 0, 0));
				picks.Add(new Point3D(0, 3, 0));
				((Interface.IChamfer)first).Chamfer(second, picks);

				AssertPoint(new Point3D(4, 0, 0), first.VertexList[0]);
				AssertPoint(new Point3D(1, 0, 0), first.VertexList[1]);
				AssertPoint(new Point3D(0, 4, 0), second.VertexList[0]);
				AssertPoint(new Point3D(0, 2, 0), second.VertexList[1]);
				sdLine chamfer = Assert.IsType<sdLine>(doc.Entities[2]);
				AssertPoint(new Point3D(1, 0, 0), chamfer.VertexList[0]);
				AssertPoint(new Point3D(0, 2, 0), chamfer.VertexList[1]);
			});
		}

		/// <summary>
		/// The undo history records edits (erasing, moving, transforming, exploding, trimming);
		/// here the line drawn by command is erased, undo brings it back and the "redo" command
		/// takes it away again.
		/// </summary>
		[Fact]
		public void UndoBringsBackTheErasedLineAndRedoTakesItAway()
		{
			WithControl(control =>
			{
				sdDrawArea doc = control.Document;
				DrawLineByCommand(control, "0 0", "10 0");
				sdBase line = Assert.Single(doc.Entities);

				doc.SelectObject(line);
				doc.DeleteSelectedObjects(true);
				Assert.Empty(doc.Entities);

				doc.Undo();
				Assert.Same(line, Assert.Single(doc.Entities));

				doc.SetCommandDrawEx("redo");
				Assert.Empty(doc.Entities);
			});
		}

		/// <summary>
		/// "circle", "D" for three points, then the points typed: the circle is made through all
		/// three, the typed last one too, though no mouse move has put the preview there.
		/// </summary>
		[Fact]
		public void ThreePointCircleGoesThroughATypedLastPoint()
		{
			WithControl(control =>
			{
				sdDrawArea doc = control.Document;
				doc.ActiveView.Projection = ProjType.Orthographic;

				doc.SetCommandDrawEx("circle");
				doc.Inter.ProcessString("D");
				doc.Inter.ProcessString("0,0");
				doc.Inter.ProcessString("10,0");
				doc.Inter.ProcessString("0,10");
				sdCircle circle = Assert.IsType<sdCircle>(Assert.Single(doc.Entities));
				AssertPoint(5, 5, 0, circle.Center);
				Assert.Equal(Math.Sqrt(50), circle.Radius, 6);
			});
		}

		/// <summary>The direction from the base point through the second point, of length 1.</summary>
		private static Point3D Direction(Point3D basePoint, Point3D through)
		{
			Point3D d = through - basePoint;
			double length = d.Length();
			return new Point3D(d.x / length, d.y / length, d.z / length);
		}

		/// <summary>
		/// Runs the command in a 2D parallel view: clicks at (100, 150) and (200, 150), Shift,
		/// a click at (100, 250) and Escape, which leave two entities.
		/// </summary>
		private static sdDrawArea DrawTwoWithAShiftBetween(norvoTiaCtrl control, string command)
		{
			sdDrawArea doc = control.Document;
			doc.ActiveView.Projection = ProjType.Orthographic;

			doc.SetCommandDrawEx(command);
			Click(control, 100, 150);
			Click(control, 200, 150);
			doc.DocInter.DrawArea_KeyDown(control, new sdKeyEventArgs(16));
			Click(control, 100, 250);
			Escape(control);
			Assert.Equal(2, doc.Entities.Count);
			return doc;
		}

		/// <summary>
		/// "ray": the first click sets the base point, and each later click keeps the ray that
		/// follows the cursor. A key other than Escape (here Shift) leaves the command as it is:
		/// the next ray still follows the cursor to the next click.
		/// </summary>
		[Fact]
		public void RaysFollowTheCursorAfterAKeyOtherThanEscape()
		{
			WithControl(control =>
			{
				sdDrawArea doc = DrawTwoWithAShiftBetween(control, "ray");
				Point3D basePoint = At(doc, 100, 150);
				RayObject first = Assert.IsType<RayObject>(doc.Entities[0]);
				RayObject second = Assert.IsType<RayObject>(doc.Entities[1]);
				AssertPoint(Direction(basePoint, At(doc, 200, 150)), Direction(first.BasePoint, first.SecondPoint));
				AssertPoint(basePoint, second.BasePoint);
				AssertPoint(Direction(basePoint, At(doc, 100, 250)), Direction(second.BasePoint, second.SecondPoint));
			});
		}

		/// <summary>
		/// "xline": the first click sets the base point, and each later click keeps the
		/// construction line that follows the cursor. A key other than Escape (here Shift) leaves
		/// the command as it is: the next line still follows the cursor to the next click.
		/// </summary>
		[Fact]
		public void ConstructionLinesFollowTheCursorAfterAKeyOtherThanEscape()
		{
			WithControl(control =>
			{
				sdDrawArea doc = DrawTwoWithAShiftBetween(control, "xline");
				Point3D basePoint = At(doc, 100, 150);
				sdConstructionLine first = Assert.IsType<sdConstructionLine>(doc.Entities[0]);
				sdConstructionLine second = Assert.IsType<sdConstructionLine>(doc.Entities[1]);
				AssertPoint(basePoint, second.BasePoint);
				// A construction line runs both ways from its base point: its second point may lie
				// on either side.
				AssertAlong(At(doc, 200, 150) - basePoint, first.SecondPoint - first.BasePoint);
				AssertAlong(At(doc, 100, 250) - basePoint, second.SecondPoint - second.BasePoint);
			});
		}

		/// <summary>The two vectors lie along one line, pointing the same way or opposite ways.</summary>
		private static void AssertAlong(Point3D expected, Point3D actual)
		{
			double cosine = (expected.x * actual.x + expected.y * actual.y + expected.z * actual.z) / (expected.Length() * actual.Length());
			Assert.Equal(1, Math.Abs(cosine), 6);
		}

		/// <summary>
		/// A release on the view cube ends its press: after a drag on the cube, and after a second
		/// press while the view still turns to the face clicked before, the mouse moves go to the
		/// command again and the ray follows the cursor to the next click. The cube's faces are
		/// found by colour picking, which picks nothing under the OpenGL stand-in, so each press
		/// starts from what a press on a face sets up.
		/// </summary>
		[Fact]
		public void MovesAfterAViewCubeDragOrAPressDuringATurnGoToTheCommandAgain()
		{
			foreach (bool duringTurn in new[] { false, true })
			{
				WithControl(control =>
				{
					sdDrawArea doc = control.Document;
					doc.ActiveView.Projection = ProjType.Orthographic;
					if (duringTurn)
					{
						// The turn to the top view is played by the frame timer, which runs only
						// when messages are pumped: it goes on through all of this.
						doc.AnimateOrient.On = true;
						doc.SetCommandDrawEx("top");
						Assert.True(doc.AnimateOrient.AnimateOn);
					}

					doc.SetCommandDrawEx("ray");
					Click(control, 100, 150);
					Click(control, 200, 150);

					sdMouseEventArgs press = new sdMouseEventArgs(ButtonEnum.Left, 1, 360, 40, 0);
					doc.IsInitialized = true;
					doc.ViewTransform = ViewNavigation.ROTATE;
					doc.BeginViewNavigation(press, doc.NavigationMode);
					doc.naviBox.cursorPoint = new Point2D(press.X, press.Y);
					doc.Tools[(int)doc.ActiveTool].Initialize(doc);
					int releaseX = duringTurn ? 360 : 365;
					int releaseY = duringTurn ? 40 : 42;
					if (!duringTurn)
					{
						doc.DocInter.DrawArea_MouseMove(control, new sdMouseEventArgs(ButtonEnum.Left, 0, releaseX, releaseY, 0));
					}
					doc.DocInter.DrawArea_MouseUp(control, new sdMouseEventArgs(ButtonEnum.Left, 1, releaseX, releaseY, 0));

					Click(control, 100, 250);
					Escape(control);
					Assert.Equal(2, doc.Entities.Count);
					RayObject second = Assert.IsType<RayObject>(doc.Entities[1]);
					AssertPoint(Direction(second.BasePoint, At(doc, 100, 250)), Direction(second.BasePoint, second.SecondPoint));
				});
			}
		}

		/// <summary>
		/// "3dorbit" on a drawing with a point drawn as a cross (style 2): the press collects the
		/// points of every shown entity for the orbit centre, here the four ends of the cross, and
		/// the drag turns the view.
		/// </summary>
		[Fact]
		public void OrbitTurnsAViewWithACrossPoint()
		{
			WithControl(control =>
			{
				sdDrawArea doc = control.Document;
				doc.ActivePointStyle = 2;
				doc.AddPoint(new Point3D(4, 3, 0));

				doc.SetCommandDrawEx("3dorbit");
				Drag(control, 200, 150, 260, 120);
				Assert.NotEqual(1.0, doc.ActiveView.Object16form[0], 3);
			});
		}
	}
}
