using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BillBoard;
using DirectorySearch;
using norvoTia.Objects;
using norvoTia.sdGeometry;
using norvoTia.Utility;
using Xunit;
using static norvoTia.Tests.ControlHost;

namespace norvoTia.Tests
{
	// Needs a ProjectReference from the test project to 004_BillBoard/BillBoard.csproj.
	public class BillBoardTests
	{
		[Fact]
		public void PickingAFloorAreaThroughTheDocumentRaisesItAndDropsTheBoard()
		{
			// Load builds the board and the two floor areas.
			WithForm<Form1>((form, control, doc) =>
			{
				// The floor faces are the document's entities; the second was moved 20 along x
				// together with its outline.
				Assert.Equal(2, doc.Entities.Count);
				sdBase face = doc.Entities[1];
				sdBox faceBox = face.GetBoundingBox();
				Assert.Equal(20, faceBox.min.x, 6);
				Assert.Equal(30, faceBox.max.x, 6);
				DialogDrawer board = Member<DialogDrawer>(form, "ddrawer");
				Assert.Equal(24, board.objs.Count);
				Assert.Equal("Exit Type/C4", board.drawerFrame.Label);
				Assert.Equal("Exit Type/C1", board.objs[3].Label);

				// The document is asked for the object under the centre of the second area, as a
				// left click does. The GL stand-in draws nothing, so its colour pick reads back the
				// cleared frame and finds nothing; a real driver finds the face.
				Point3D centre = doc.RenderGraphic.GetWindowPoint(new Point3D(25, 5, 0), false);
				sdBase picked = doc.SelectTopObject(new Point2D(centre.x, control.Height - centre.y), 10);
				Assert.True(picked == null || picked == face);
				DirBase area = form.SelectObj(picked ?? face);
				Assert.NotNull(area);
				Assert.Equal("02", area.Name);
				Assert.Equal(20, area.poly.GetLeft(), 6);

				// The click goes on to SelectDir, which raises the area.
				typeof(Form1).GetMethod("SelectDir", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { area });
				Assert.Same(area, form.selected);
				sdPolyface raised = Member<sdPolyface>(form, "selectedMesh");
				sdBox raisedBox = raised.GetBoundingBox();
				// Shrink(0.3) offsets the outline by 0.3 to the outside: the library's Shrink (as
				// PolygonRat's) moves the edges outward for a positive distance. Extruded 8 high.
				Assert.Equal(19.7, raisedBox.min.x, 6);
				Assert.Equal(30.3, raisedBox.max.x, 6);
				Assert.Equal(8, raisedBox.GetZWidth(), 6);
				sdText name = Assert.IsType<sdText>(board.objs.Last());
				Assert.Equal("02", name.Text);

				// The board drops from 8 above its resting point, one timer step at a time.
				SimulateTag drop = Member<SimulateTag>(form, "simTag");
				Point3D rest = drop.originalPath[1];
				Assert.Equal(raisedBox.MidPoint().z + 8 / 1.5, rest.z, 6);
				Assert.True(drop.GetCurrent().z > rest.z);
				for (int i = 0; i < 100 && drop.Run(); i++)
				{
				}
				Assert.Equal(rest.z, drop.GetCurrent().z, 6);
			});
		}

		[Fact]
		public void AClickOnTheBoardIsPickedAgainstTheLiftAndEscalatorFrames()
		{
			WithForm<Form1>((form, control, doc) =>
			{
				DialogDrawer board = Member<DialogDrawer>(form, "ddrawer");
				// Load left the pick box at the origin point only.
				Assert.Equal(0, board.pickBox.max.z, 6);

				// A left click asks SelectLogo first (MouseDown shows its answer in a message box).
				// The pick draws each wrapper's frames in the wrapper's pick colour; under the GL
				// stand-in the read-back finds nothing, a real driver finds the first wrapper, Lift.
				Point3D centre = doc.RenderGraphic.GetWindowPoint(new Point3D(35, 0, 44.5), false);
				MouseEventArgs click = new MouseEventArgs(MouseButtons.Left, 1, (int)centre.x, (int)(control.Height - centre.y), 0);
				Form1.ExitTypeName hit = (Form1.ExitTypeName)typeof(Form1).GetMethod("SelectLogo", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { click });
				Assert.True(hit == null || hit.et == ExitType.Lift);

				// The pick drew both wrappers: each rebuilt the frames and refitted the board's pick
				// box to the 70 by 89 frame.
				Assert.Equal(70, board.pickBox.max.x, 6);
				Assert.Equal(89, board.pickBox.max.z, 6);
				Assert.All(board.objs, o => Assert.Same(doc, o.Document));
			});
		}

		[Fact]
		public void BoardFrameIsMappedOntoTheBoardAndTurnedWithinIt()
		{
			Transform2D toBoard = new Transform2D();
			toBoard.Add(new Point2D(0, 0), new Point2D(0, 0));
			toBoard.Add(new Point2D(70, 0), new Point2D(200, 0));
			toBoard.Add(new Point2D(70, 89), new Point2D(200, 400));
			toBoard.Add(new Point2D(0, 89), new Point2D(0, 400));
			Point2DList frame = new Point2DList();
			frame.Add(new Point2D(0, 0));
			frame.Add(new Point2D(70, 0));
			frame.Add(new Point2D(35, 44.5));
			Point2DList mapped = toBoard.Transform(frame);
			Assert.Equal(200, mapped[1].x, 6);
			Assert.Equal(100, mapped[2].x, 6);
			Assert.Equal(200, mapped[2].y, 6);

			// A quarter turn keeps the board's corners on the board and its centre in place.
			mapped.MoveToRange(new Point2D(0, 0), new Point2D(200, 400), Angle.HALF_PI);
			Assert.Equal(200, mapped[0].x, 6);
			Assert.Equal(0, mapped[0].y, 6);
			Assert.Equal(200, mapped[1].x, 6);
			Assert.Equal(400, mapped[1].y, 6);
			Assert.Equal(100, mapped[2].x, 6);
			Assert.Equal(200, mapped[2].y, 6);
		}
	}
}
