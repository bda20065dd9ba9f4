using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using norvoTia.Constants;
using norvoTia.External.Rendering;
using norvoTia.Interface;
using norvoTia.Main;
using norvoTia.Objects;
using norvoTia.Professional;
using norvoTia.sdGeometry;
using norvoTia.SymbolTable;
using PrintLayout;
using Transformation;
using Xunit;
using static norvoTia.Tests.ControlHost;

namespace norvoTia.Tests
{
	/// <summary>
	/// 010_Transformation's viewer: its Form1 is shown, the control's Load sets up the scene, and
	/// the buttons are pressed as a user presses them. The model the load names is not shipped
	/// (and OpenFile has no .3ds reader), so the scene starts empty apart from the box lines.
	/// </summary>
	public class TransformationViewerTests
	{
		private static void Press(Form1 form, string button)
		{
			Member<Button>(form, button).PerformClick();
		}

		private static void WithViewer(Action<Form1, norvoTiaCtrl, sdDrawArea> body)
		{
			WithForm<Form1>((form, control, doc) =>
			{
				// Load zooms with the orientation animation on; it runs to its end first.
				RunAnimation(doc);
				body(form, control, doc);
			});
		}

		/// <summary>
		/// The form turns the orientation animation on, so view changes and zooms are played by the
		/// control's frame timer; the messages are pumped until the animation has ended.
		/// </summary>
		/// <summary>
		/// Presses Print and runs the body on the layout dialog once it shows, then closes it. The
		/// dialog is modal; a timer running inside its message loop finds it. Gives the dialog, or
		/// null when none showed.
		/// </summary>
		private static PrintLayoutForm OnLayoutDialog(Form1 form, Action<PrintLayoutForm> body)
		{
			PrintLayoutForm shown = null;
			using (Timer timer = new Timer())
			{
				timer.Interval = 100;
				timer.Tick += (sender, e) =>
				{
					PrintLayoutForm dialog = Application.OpenForms.OfType<PrintLayoutForm>().FirstOrDefault();
					if (dialog == null)
					{
						return;
					}
					timer.Stop();
					shown = dialog;
					try
					{
						body(dialog);
					}
					finally
					{
						dialog.Close();
					}
				};
				timer.Start();
				Press(form, "butPrint");
			}
			return shown;
		}

		private static void RunAnimation(sdDrawArea doc)
		{
			Stopwatch watch = Stopwatch.StartNew();
			while (doc.AnimateOrient.AnimateOn && watch.ElapsedMilliseconds < 5000)
			{
				Application.DoEvents();
			}
			Assert.False(doc.AnimateOrient.AnimateOn);
		}

		private static sdPolyline[] BoundLines(sdDrawArea doc)
		{
			return doc.Entities.Where(e => e.Label == "bound").Cast<sdPolyline>().ToArray();
		}

		[Fact]
		public void LoadSetsUpTheSceneAroundAnEmptyModel()
		{
			WithViewer((form, control, doc) =>
			{
				Assert.Contains(Path.Combine(Environment.CurrentDirectory, "Font"), doc.SupportPath.Cast<string>());
				Assert.True(doc.Light1.Enable);
				Assert.True(doc.ActiveView.Fly);
				Assert.True(doc.GouroundOn);
				Assert.False(doc.ShadedOn);
				Assert.Equal(Color.FromArgb(121, 153, 164).ToArgb(), control.BackgroundColor.TopColor.ToArgb());
				Assert.Equal(Color.FromArgb(255, 255, 255).ToArgb(), control.BackgroundColor.BottomColor.ToArgb());

				// sky.jpg, shipped beside the program, is loaded as a cube map.
				sdTextureItem sky = doc.TextureMng.Find("sky.jpg");
				Assert.NotNull(sky);
				Assert.True(sky.IsCubeMap);
				Assert.True(sky.ID > 0);

				// Perspective, with the camera put back at a finite distance by the zoom.
				Assert.Equal(ProjType.Perspective, doc.ActiveView.Projection);
				double depth = doc.ActiveView.Object16form[14];
				Assert.True(depth < 0 && !double.IsInfinity(depth), "camera depth " + depth);

				// The model did not load, so the box around it is four red closed lines at the origin.
				sdPolyline[] bound = BoundLines(doc);
				Assert.Equal(4, bound.Length);
				Assert.Equal(doc.Entities.Count, bound.Length);
				foreach (sdPolyline line in bound)
				{
					Assert.True(line.Closed);
					Assert.Equal(Color.Red.ToArgb(), line.LineColor.RGBColor.ToArgb());
				}
				control.Refresh();
			});
		}

		[Fact]
		public void ViewButtonsTurnTheViewToTheirSide()
		{
			// The columns of the view's rotation for each button, as ProjViewing sets them.
			object[][] views =
			{
				new object[] { "buBottom", ViewMode.BOTTOM, new double[] { 1, 0, 0, 0, -1, 0, 0, 0, -1 } },
				new object[] { "butLeft", ViewMode.LEFT, new double[] { 0, 0, -1, -1, 0, 0, 0, 1, 0 } },
				new object[] { "butRight", ViewMode.RIGHT, new double[] { 0, 0, 1, 1, 0, 0, 0, 1, 0 } },
				new object[] { "butFront", ViewMode.FRONT, new double[] { 1, 0, 0, 0, 0, -1, 0, 1, 0 } },
				new object[] { "butBack", ViewMode.BACK, new double[] { -1, 0, 0, 0, 0, 1, 0, 1, 0 } },
				new object[] { "butTop", ViewMode.TOP, new double[] { 1, 0, 0, 0, 1, 0, 0, 0, 1 } },
			};
			WithViewer((form, control, doc) =>
			{
				doc.AddLine(new Point3D(0, 0, 0), new Point3D(10, 5, 3));
				Press(form, "button5");
				RunAnimation(doc);

				foreach (object[] view in views)
				{
					Press(form, (string)view[0]);
					RunAnimation(doc);
					Assert.Equal((ViewMode)view[1], doc.ActiveView.View);
					double[] matrix = doc.ActiveView.Object16form;
					double[] expected = (double[])view[2];
					for (int column = 0; column < 3; column++)
					{
						for (int row = 0; row < 3; row++)
						{
							Assert.Equal(expected[column * 3 + row], matrix[column * 4 + row], 6);
						}
					}
				}
			});
		}

		[Fact]
		public void ShadingProjectionAndMagnifierButtonsSwitchTheView()
		{
			WithViewer((form, control, doc) =>
			{
				IShadingstatus solid = (IShadingstatus)doc.AddSolidBox(new Point3D(0, 0, 0), 10, 20, 30);

				Press(form, "butWire");
				Assert.True(doc.WireFrameOn && !doc.ShadedOn && !doc.GouroundOn);
				Assert.True(solid.WireFrameOn && !solid.ShadedOn && !solid.GouraudOn);
				Press(form, "butShade");
				Assert.True(!doc.WireFrameOn && doc.ShadedOn && !doc.GouroundOn);
				Assert.True(!solid.WireFrameOn && solid.ShadedOn && !solid.GouraudOn);
				Press(form, "butGouraud");
				Assert.True(!doc.WireFrameOn && !doc.ShadedOn && doc.GouroundOn);
				Assert.True(!solid.WireFrameOn && !solid.ShadedOn && solid.GouraudOn);

				// Orthographic drops the camera distance; perspective puts it back.
				Press(form, "butOrtho");
				Assert.Equal(ProjType.Orthographic, doc.ActiveView.Projection);
				Assert.Equal(0, doc.ActiveView.Object16form[14], 6);
				Press(form, "butPerspective");
				Assert.Equal(ProjType.Perspective, doc.ActiveView.Projection);
				Assert.Equal(-doc.ActiveView.temDist, doc.ActiveView.Object16form[14], 6);
				Assert.True(doc.ActiveView.temDist > 0 && !double.IsInfinity(doc.ActiveView.temDist));

				CheckBox magnifier = Member<CheckBox>(form, "chkMagnifier");
				magnifier.Checked = true;
				Assert.True(doc.ActiveView.EnableMagnifierView);
				magnifier.Checked = false;
				Assert.False(doc.ActiveView.EnableMagnifierView);
			});
		}

		[Fact]
		public void BoundingBoxButtonRedrawsTheBoxAroundTheEntities()
		{
			WithViewer((form, control, doc) =>
			{
				sdLine line = doc.AddLine(new Point3D(0, -2, 0), new Point3D(10, 5, 3));
				sdCircle circle = doc.AddCircle(new Point3D(20, 5, 0), 5);

				// Pressed twice: each press removes the old lines before measuring, so the box
				// neither doubles nor takes in its own lines.
				Press(form, "button2");
				Press(form, "button2");
				sdPolyline[] bound = BoundLines(doc);
				Assert.Equal(4, bound.Length);
				Assert.Equal(6, doc.Entities.Count);

				// The extents of the two entities: x 0..25, y -2..10, z 0..3.
				AssertPoint(0, -2, 0, bound[0].VertexList[0]);
				AssertPoint(0, 10, 0, bound[0].VertexList[1]);
				AssertPoint(25, 10, 0, bound[0].VertexList[2]);
				AssertPoint(25, -2, 0, bound[0].VertexList[3]);
				AssertPoint(0, -2, 3, bound[1].VertexList[0]);
				AssertPoint(25, 10, 3, bound[1].VertexList[2]);
				AssertPoint(0, -2, 0, bound[2].VertexList[0]);
				AssertPoint(0, 10, 3, bound[2].VertexList[2]);
				AssertPoint(25, -2, 0, bound[3].VertexList[0]);
				AssertPoint(25, 10, 3, bound[3].VertexList[2]);
				foreach (sdPolyline polyline in bound)
				{
					Assert.True(polyline.Closed);
					Assert.Equal(Color.Red.ToArgb(), polyline.LineColor.RGBColor.ToArgb());
				}
				// Later entities take blue again.
				Assert.Equal(Color.Blue.ToArgb(), doc.AddLine(new Point3D(0, 0, 0), new Point3D(1, 0, 0)).LineColor.RGBColor.ToArgb());
				control.Refresh();
			});
		}

		[Fact]
		public void SaveImageWritesA1200By1200Picture()
		{
			string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".bmp");
			try
			{
				WithViewer((form, control, doc) =>
				{
					doc.AddCircle(new Point3D(0, 0, 0), 5);
					// What butImage_Click does around its file dialog.
					Image image = control.SaveImage(null, 1200, 1200);
					image.Save(path);
				});
				using (Image saved = Image.FromFile(path))
				{
					Assert.Equal(1200, saved.Width);
					Assert.Equal(1200, saved.Height);
				}
			}
			finally
			{
				File.Delete(path);
			}
		}

		/// <summary>
		/// The print dialog takes its page from the control's PrinterAtt, which reads the printer's
		/// paper sizes: under Mono that needs an installed (CUPS) printer, where .NET Framework
		/// gives an empty list.
		/// </summary>
		[Fact]
		public void PrintButtonOpensTheLayoutDialogOnTheDocument()
		{
			Assert.True(new System.Drawing.Printing.PrinterSettings().IsValid, "no printer is installed; the print dialog needs one under Mono");
			WithViewer((form, control, doc) =>
			{
				PrintLayoutForm dialog = OnLayoutDialog(form, shown => { });
				Assert.NotNull(dialog);
				Assert.Same(control.Document, typeof(PrintLayoutForm).GetField("drawArea", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog));
				Assert.Same(control, typeof(PrintLayoutForm).GetField("drawControl", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog));
			});
		}

		[Fact]
		public void PanAndOrbitButtonsStartTheirTools()
		{
			WithViewer((form, control, doc) =>
			{
				Press(form, "button4");
				Assert.Equal(DrawToolType.Pan, doc.ActiveTool);
				Assert.Equal("PanTool", doc.Inter.activeTool.GetType().Name);

				doc.OrbitCtr = new Point3D(5, 5, 5);
				Press(form, "button3");
				Assert.Equal(DrawToolType.Orbit3D, doc.ActiveTool);
				Assert.Equal("OrbitTool", doc.Inter.activeTool.GetType().Name);
				AssertPoint(0, 0, 0, doc.OrbitCtr);
			});
		}

		[Fact]
		public void OpenReadsBackTheFacesOfAnObjFileTheLibraryWrote()
		{
			string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".obj");
			try
			{
				WithViewer((form, control, doc) =>
				{
					doc.AddBox(new Point3D(0, 0, 0), 10, 20, 30);
					// The same box as a solid, whose placing move is still pending in its transform.
					doc.AddSolidBox(new Point3D(0, 0, 0), 10, 20, 30);
					norvoTia.Utility.sdBox box = doc.GetBoundingBox();
					doc.WriteObj(path);

					// What btOpen_Click does around its file dialog.
					doc.NewDocument();
					Assert.True(doc.OpenFile(path));
					Assert.Equal(2, doc.Entities.Count);
					foreach (sdBase mesh in doc.Entities)
					{
						// The box's six sides, written as two triangles each.
						Assert.Equal(12, Assert.IsType<sdPolyface>(mesh).FaceList.Count);
					}
					AssertPoint(box.min.x, box.min.y, box.min.z, doc.GetBoundingBox().min);
					AssertPoint(box.max.x, box.max.y, box.max.z, doc.GetBoundingBox().max);
				});
			}
			finally
			{
				File.Delete(path);
				File.Delete(Path.ChangeExtension(path, ".mtl"));
			}
		}

		[Fact]
		public void OpenColoursAnObjMeshWithTheColourTheLibraryWrote()
		{
			string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".obj");
			try
			{
				WithViewer((form, control, doc) =>
				{
					doc.AddBox(new Point3D(0, 0, 0), 10, 20, 30).LineColor.FromSystemColor(Color.Red);
					doc.WriteObj(path);

					doc.NewDocument();
					Assert.True(doc.OpenFile(path));
					sdPolyface mesh = Assert.IsType<sdPolyface>(Assert.Single(doc.Entities));
					Assert.Equal(Color.Red.ToArgb(), mesh.LineColor.RGBColor.ToArgb());
				});
			}
			finally
			{
				File.Delete(path);
				File.Delete(Path.ChangeExtension(path, ".mtl"));
			}
		}

		[Fact]
		public void WriteObjKeepsTheTrianglesOfAMeshOpenedFromAnObjFile()
		{
			string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".obj");
			string again = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".obj");
			try
			{
				WithViewer((form, control, doc) =>
				{
					doc.AddBox(new Point3D(0, 0, 0), 10, 20, 30);
					doc.WriteObj(path);
					doc.NewDocument();
					Assert.True(doc.OpenFile(path));

					// The opened mesh is written and opened once more.
					doc.WriteObj(again);
					doc.NewDocument();
					Assert.True(doc.OpenFile(again));
					sdPolyface mesh = Assert.IsType<sdPolyface>(Assert.Single(doc.Entities));
					Assert.Equal(12, mesh.FaceList.Count);
				});
			}
			finally
			{
				foreach (string file in new[] { path, again })
				{
					File.Delete(file);
					File.Delete(Path.ChangeExtension(file, ".mtl"));
				}
			}
		}

		[Fact]
		public void OpenMapsEachTriangleOfATexturedPentagonToItsOwnCorners()
		{
			string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".obj");
			try
			{
				File.WriteAllLines(path, new[]
				{
					"g Face0",
					"v 0 0 0", "v 2 0 0", "v 3 2 0", "v 1 3 0", "v -1 2 0",
					"vt 0 0", "vt 0.25 0", "vt 0.5 0.5", "vt 0.75 0.75", "vt 1 1",
					"f 1/1 2/2 3/3 4/4 5/5",
				});
				WithViewer((form, control, doc) =>
				{
					doc.NewDocument();
					Assert.True(doc.OpenFile(path));
					sdPolyface mesh = Assert.IsType<sdPolyface>(Assert.Single(doc.Entities));
					Assert.Equal(3, mesh.FaceList.Count);
					// The fan's later triangles are (1 3 4) and (1 4 5), each with its own corners'
					// texture coordinates.
					Point2DList second = mesh.FaceList[1].TexCor;
					Assert.Equal(new[] { 0.0, 0.5, 0.75 }, new[] { second[0].x, second[1].x, second[2].x });
					Point2DList third = mesh.FaceList[2].TexCor;
					Assert.Equal(new[] { 0.0, 0.75, 1.0 }, new[] { third[0].x, third[1].x, third[2].x });
				});
			}
			finally
			{
				File.Delete(path);
			}
		}

		[Fact]
		public void MouseShowsASingleSelectionInTheGridAndTheCursorInTheStatusBar()
		{
			WithViewer((form, control, doc) =>
			{
				sdLine line = doc.AddLine(new Point3D(0, 0, 0), new Point3D(10, 0, 0));
				sdCircle circle = doc.AddCircle(new Point3D(20, 5, 0), 5);
				PropertyGrid grid = Member<PropertyGrid>(form, "propertyGrid1");
				MethodInfo mouseUp = typeof(Control).GetMethod("OnMouseUp", BindingFlags.Instance | BindingFlags.NonPublic);
				MethodInfo mouseMove = typeof(Control).GetMethod("OnMouseMove", BindingFlags.Instance | BindingFlags.NonPublic);

				// A picked line is the one selection; the grid shows it when the button comes up.
				doc.Selections.Add(line, true);
				mouseUp.Invoke(control, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 120, 45, 0) });
				Assert.Same(line, grid.SelectedObject);

				// With two selected the grid keeps what it showed.
				doc.Selections.Add(circle, true);
				mouseUp.Invoke(control, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 120, 45, 0) });
				Assert.Same(line, grid.SelectedObject);

				mouseMove.Invoke(control, new object[] { new MouseEventArgs(MouseButtons.None, 0, 120, 45, 0) });
				Point3D world = doc.GetMapPoint(new Point2D(120, 45));
				string status = Member<ToolStripStatusLabel>(form, "toolStripStatusLabel1").Text;
				Assert.Equal("120  45 world " + world.X.ToString("0.00") + " " + world.Y.ToString("0.00") + " " + world.Z.ToString("0.00"), status);
			});
		}

		/// <summary>
		/// The viewer flies, so an orbit drag leaves the view spinning with the system arrow; the
		/// next press stops the spin and gives back the cursor in use before it, the drawing's own.
		/// </summary>
		[Fact]
		public void PressAfterAnOrbitDragStopsTheSpinAndGivesTheOwnCursorBack()
		{
			WithViewer((form, control, doc) =>
			{
				Press(form, "button3");
				doc.DocInter.DrawArea_MouseDown(control, new sdMouseEventArgs(ButtonEnum.Left, 1, 200, 150, 0));
				doc.DocInter.DrawArea_MouseMove(control, new sdMouseEventArgs(ButtonEnum.Left, 0, 260, 120, 0));
				doc.DocInter.DrawArea_MouseUp(control, new sdMouseEventArgs(ButtonEnum.Left, 1, 260, 120, 0));
				Assert.True(doc.ActiveView.Spin);
				Assert.Equal(CursorType.Arrow, control.GetCursor());

				doc.DocInter.DrawArea_MouseDown(control, new sdMouseEventArgs(ButtonEnum.Left, 1, 260, 120, 0));
				Assert.Equal(doc.ArrowCursor.cursor, control.GetCursor());
			});
		}

		/// <summary>
		/// The layout dialog with the standard scale turned off and a scale box mistyped or
		/// emptied: the preview still paints and the margins can still be centred.
		/// </summary>
		[Fact]
		public void LayoutDialogPaintsAndCentresWhileAScaleBoxIsNoNumber()
		{
			Assert.True(new System.Drawing.Printing.PrinterSettings().IsValid, "no printer is installed; the print dialog needs one under Mono");
			WithViewer((form, control, doc) =>
			{
				CatchingThreadExceptions(errors =>
				{
					Assert.NotNull(OnLayoutDialog(form, dialog =>
					{
						Member<CheckBox>(dialog, "standardScaleCheckBox").Checked = false;
						Member<TextBox>(dialog, "drawingUnitsTextBox").Text = "1x";
						dialog.Refresh();
						Member<Button>(dialog, "centerMarginsButton").PerformClick();
						Member<TextBox>(dialog, "paperUnitsTextBox").Text = "";
						dialog.Refresh();
					}));
					Assert.Empty(errors);
				});
			});
		}

		/// <summary>
		/// The centre button sets the top and left margins to the spaces around the scaled image,
		/// in the hundredths of an inch the page bounds are in: for a square image the left margin
		/// exceeds the top one by half of what the page's width exceeds its height.
		/// </summary>
		[Fact]
		public void CentreMarginsButtonTakesTheSpacesInHundredthsOfAnInch()
		{
			Assert.True(new System.Drawing.Printing.PrinterSettings().IsValid, "no printer is installed; the print dialog needs one under Mono");
			WithViewer((form, control, doc) =>
			{
				System.Drawing.Printing.Margins centred = null;
				Rectangle bounds = Rectangle.Empty;
				OnLayoutDialog(form, dialog =>
				{
					dialog.SetPreviewBitmap(new Bitmap(100, 100));
					System.Drawing.Printing.PageSettings page = Member<System.Drawing.Printing.PrintDocument>(dialog, "printDocument").DefaultPageSettings;
					// The button sets the page's margins object in place; the margin boxes then
					// give the page a new one.
					centred = page.Margins = new System.Drawing.Printing.Margins(0, 0, 0, 0);
					bounds = page.Bounds;
					Member<Button>(dialog, "centerMarginsButton").PerformClick();
				});
				Assert.NotNull(centred);
				Assert.True(centred.Top > 0);
				Assert.InRange(centred.Left - centred.Top, (bounds.Width - bounds.Height) / 2 - 1, (bounds.Width - bounds.Height) / 2 + 1);
			});
		}

		/// <summary>
		/// The printed page places the image as the preview does, in hundredths of an inch: from
		/// the left and top margins, its longer side the page's shorter side times the scale (here
		/// a half: paper units 2 to drawing units 1 at a page resolution of 1). The page is printed
		/// onto a bitmap the size of the page bounds.
		/// </summary>
		[Fact]
		public void PrintedPageTakesTheMarginsAndTheScale()
		{
			Assert.True(new System.Drawing.Printing.PrinterSettings().IsValid, "no printer is installed; the print dialog needs one under Mono");
			WithViewer((form, control, doc) =>
			{
				Bitmap printed = null;
				int side = 0;
				OnLayoutDialog(form, dialog =>
				{
					Bitmap image = new Bitmap(100, 100);
					using (Graphics g = Graphics.FromImage(image))
					{
						g.Clear(Color.Black);
					}
					dialog.SetPreviewBitmap(image);
					System.Drawing.Printing.PageSettings page = Member<System.Drawing.Printing.PrintDocument>(dialog, "printDocument").DefaultPageSettings;
					page.Margins = new System.Drawing.Printing.Margins(100, 0, 150, 0);
					control.PrinterAtt.scale = Math.Max(page.Bounds.Width, page.Bounds.Height) * 25.4 / 72.0;
					Member<CheckBox>(dialog, "standardScaleCheckBox").Checked = false;
					Member<TextBox>(dialog, "drawingUnitsTextBox").Text = "1";
					Member<TextBox>(dialog, "paperUnitsTextBox").Text = "2";
					side = Math.Min(page.Bounds.Width, page.Bounds.Height) / 2;
					printed = new Bitmap(page.Bounds.Width, page.Bounds.Height);
					using (Graphics g = Graphics.FromImage(printed))
					{
						typeof(PrintLayoutForm).GetMethod("OnPrintPage", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(dialog, new object[] { null, new System.Drawing.Printing.PrintPageEventArgs(g, page.Bounds, page.Bounds, page) });
					}
				});
				Assert.NotNull(printed);
				Assert.Equal(255, printed.GetPixel(100 + side / 2, 150 + side / 2).A);
				Assert.Equal(0, printed.GetPixel(90, 150 + side / 2).A);
				Assert.Equal(0, printed.GetPixel(100 + side / 2, 140).A);
				Assert.Equal(0, printed.GetPixel(110 + side, 150 + side / 2).A);
				Assert.Equal(0, printed.GetPixel(100 + side / 2, 160 + side).A);
			});
		}
	}
}
