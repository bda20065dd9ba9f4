using System.Drawing;
using System.Windows.Forms;
using norvoTia.External.Rendering;
using norvoTia.Main;
using norvoTia.Objects;
using norvoTia.Professional;
using Xunit;

namespace norvoTia.Tests
{
	/// <summary>
	/// Typed commands and the tools they start, driven the way a program hosting the control
	/// drives them: command words through Document.SetCommandDrawEx, typed input through the
	/// document's interpreter, and mouse and key events as the control hands them on.
	/// </summary>
	public class CommandTests
	{
		private static norvoTiaCtrl ShowControl(Form form)
		{
			norvoTiaCtrl control = new norvoTiaCtrl();
			control.Size = new Size(400, 300);
			form.Controls.Add(control);
			form.Show();
			return control;
		}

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
			doc.DocInter.DrawArea_KeyDown(control, new sdKeyEventArgs(27));
		}

		[Fact]
		public void LineCommandWithTypedPointsAddsTheLine()
		{
			using (Form form = new Form())
			using (norvoTiaCtrl control = ShowControl(form))
			{
				sdDrawArea doc = control.Document;
				DrawLineByCommand(control, "0 0", "10 0");

				sdLine line = Assert.IsType<sdLine>(Assert.Single(doc.Entities));
				Assert.Equal(0, line.VertexList[0].x, 6);
				Assert.Equal(0, line.VertexList[0].y, 6);
				Assert.Equal(10, line.VertexList[1].x, 6);
				Assert.Equal(0, line.VertexList[1].y, 6);
				// The command is over: the document is back in select mode.
				Assert.Equal(Constants.DrawToolType.Select, doc.ActiveTool);
			}
		}

		[Fact]
		public void PanCommandMovesTheViewUnderAMouseDrag()
		{
			using (Form form = new Form())
			using (norvoTiaCtrl control = ShowControl(form))
			{
				sdDrawArea doc = control.Document;
				doc.SetCommandDrawEx("pan");
				Assert.Equal(Constants.DrawToolType.Pan, doc.ActiveTool);

				double[] before = (double[])doc.ActiveView.Object16form.Clone();
				doc.DocInter.DrawArea_MouseDown(control, new sdMouseEventArgs(ButtonEnum.Left, 1, 200, 150, 0));
				doc.DocInter.DrawArea_MouseMove(control, new sdMouseEventArgs(ButtonEnum.Left, 0, 260, 170, 0));
				doc.DocInter.DrawArea_MouseUp(control, new sdMouseEventArgs(ButtonEnum.Left, 1, 260, 170, 0));

				Assert.NotEqual(before, doc.ActiveView.Object16form);
			}
		}

		/// <summary>
		/// The undo history records edits (erasing, moving, transforming, exploding, trimming);
		/// here the line drawn by command is erased, undo brings it back and the "redo" command
		/// takes it away again.
		/// </summary>
		[Fact]
		public void UndoBringsBackTheErasedLineAndRedoTakesItAway()
		{
			using (Form form = new Form())
			using (norvoTiaCtrl control = ShowControl(form))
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
			}
		}
	}
}
