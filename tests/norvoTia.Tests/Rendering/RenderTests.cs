using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using norvoTia.External.Rendering;
using norvoTia.Hatch;
using norvoTia.Main;
using norvoTia.Objects;
using norvoTia.Professional;
using norvoTia.RenderEngine;
using norvoTia.sdGeometry;
using Xunit;
using static norvoTia.Tests.ControlHost;

namespace norvoTia.Tests
{
	public class RenderTests
	{
		/// <summary>The capabilities the OpenGL stand-in holds enabled, as a live set.</summary>
		private static HashSet<int> GlEnabled()
		{
			return (HashSet<int>)typeof(OpenGl.Gl).GetField("enabled", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
		}

		/// <summary>
		/// Shows a control holding a line and a circle; no exception may be thrown while painting.
		/// </summary>
		private static void WithLineAndCircle(Action<norvoTiaCtrl> body)
		{
			CatchingThreadExceptions(errors =>
			{
				WithControl(control =>
				{
					control.Document.AddLine(new Point3D(0, 0, 0), new Point3D(10, 0, 0));
					control.Document.AddCircle(new Point3D(20, 5, 0), 5);
					body(control);
				});
				Assert.Empty(errors);
			});
		}

		[Fact]
		public void LineAndCirclePaintThroughTheControlAndSaveAsImageOfAskedSize()
		{
			WithLineAndCircle(control =>
			{
				sdDrawArea doc = control.Document;
				Assert.IsType<sdRender>(doc.RenderGraphic);

				int paints = 0;
				control.Paint += (s, e) => paints++;
				control.Refresh();
				Assert.True(paints > 0);

				doc.DocInter.CalBoundingBox();
				Color screenBackground = doc.DocInter.BackGroundColor;
				Bitmap image = (Bitmap)control.SaveImage(doc.BoundingBox, 320, 200);
				Assert.Equal(new Size(320, 200), image.Size);
				// The image is rendered on white and read back; the screen keeps its own colour.
				Assert.Equal(Color.White.ToArgb(), image.GetPixel(0, 0).ToArgb());
				Assert.Equal(screenBackground, doc.DocInter.BackGroundColor);
			});
		}

		[Fact]
		public void ImageLargerThanTheWindowIsRenderedToFitAndScaledToTheAskedSize()
		{
			WithLineAndCircle(control =>
			{
				// As sample 010 saves its picture: no box, and larger than the 400 x 300 window,
				// so the frame is rendered at 300 x 300 and scaled up.
				Image image = control.SaveImage(null, 1200, 1200);
				Assert.Equal(new Size(1200, 1200), image.Size);
			});
		}

		/// <summary>
		/// With the drawing's own cursor in use (custom cursor none), the frame after a mouse move
		/// draws it at the point under the mouse; a frame without a move hides it again.
		/// </summary>
		[Fact]
		public void OwnCursorIsDrawnAfterAMouseMoveAndHiddenInTheNextFrame()
		{
			WithDocument(doc =>
			{
				doc.DocInter.DrawArea_MouseMove(null, new sdMouseEventArgs(ButtonEnum.none, 0, 60, 40, 0));
				doc.SetCustomCursor(CursorType.none);
				doc.DocInter.DrawArea_MouseMove(null, new sdMouseEventArgs(ButtonEnum.none, 0, 120, 80, 0));
				doc.DocInter.DrawScene();
				Assert.True(doc.GetCursorObject().isCursorDrawn);
				Assert.True(doc.GetWorldPoint(new Point3D(120, 80, 0)).Equal(doc.GetCursorObject().worldPosition, 1e-9));
				doc.DocInter.DrawScene();
				Assert.False(doc.GetCursorObject().isCursorDrawn);
			});
		}

		/// <summary>
		/// A frame with a snap point draws the marker through the document: its OnDrawOSnapBefore
		/// handler runs and the marker takes the size set on Osnap.
		/// </summary>
		[Fact]
		public void SnapMarkerRunsTheBeforeHandlerAndTakesTheSizeSetOnOsnap()
		{
			WithDocument(doc =>
			{
				int calls = 0;
				doc.OnDrawOSnapBefore += (sender, render, size) => { calls++; return true; };
				doc.ObjectSnap = true;
				doc.Osnap.Type = OSnapType.end;
				doc.Osnap.SetSnapSize(12.0);
				doc.DrawOSnapObject = true;
				doc.RefreshQuick();
				Assert.True(calls > 0);
				Assert.Equal(12.0, doc.ObjectSnap2.GetSnapSize());
			});
		}

		/// <summary>
		/// A hatch in a see-through colour is drawn with blending on and depth writes off; once it
		/// is drawn both are switched back, also for an alpha of 0.9 or more, so what is drawn
		/// after it is not blended.
		/// </summary>
		[Fact]
		public void NearlyOpaqueHatchSwitchesBlendingOffAfterItIsDrawn()
		{
			WithDocument(doc =>
			{
				// The pattern table is filled only from a resource that is not here, so the hatch
				// takes a pattern of its own.
				doc.ActiveHatchPattern = new sdHatchPattern();
				sdPolyhatch hatch = doc.AddBox(new Point3D(0, 0, 0), 10, Color.Red);
				hatch.Transparency = 242;
				HashSet<int> enabled = GlEnabled();
				hatch.RenderShaded(doc.RenderGraphic);
				Assert.DoesNotContain(OpenGl.Gl.GL_BLEND, enabled);
			});
		}

		/// <summary>
		/// A textured raw or vertex-array draw switches texturing off once drawn, so untextured
		/// geometry drawn after it is not textured with the last bound texture.
		/// </summary>
		[Fact]
		public void TexturedArrayDrawsSwitchTexturingOffAfterTheyDraw()
		{
			WithDocument(doc =>
			{
				sdRender render = (sdRender)doc.RenderGraphic;
				HashSet<int> enabled = GlEnabled();
				double[] quad = { 0, 0, 0, 1, 0, 0, 1, 1, 0, 0, 1, 0 };
				double[] normals = { 0, 0, 1, 0, 0, 1, 0, 0, 1, 0, 0, 1 };
				double[] texCoords = { 0, 0, 1, 0, 1, 1, 0, 1 };
				float[] white = { 1, 1, 1, 1 };
				render.DrawRawArrays(quad, normals, 4, white, (int)OpenGl.GLDrawMode.Triangle, (int)OpenGl.GLPolygonMode.Fill, texCoords, true);
				Assert.DoesNotContain(OpenGl.Gl.GL_TEXTURE_2D, enabled);
				render.DrawTexturedVertexArrays(quad, normals, 4, white, 1, texCoords, true);
				Assert.DoesNotContain(OpenGl.Gl.GL_TEXTURE_2D, enabled);
			});
		}

		/// <summary>
		/// A 24-bit TGA 3 pixels wide has 9-byte rows with no padding; it is uploaded with unpack
		/// alignment 1, so its rows are not read at a 12-byte stride.
		/// </summary>
		[Fact]
		public void TgaOfOddWidthIsUploadedWithRowsUnpadded()
		{
			WithDocument(doc =>
			{
				string file = System.IO.Path.GetTempFileName();
				byte[] header = { 0, 0, 2, 0, 0, 0, 0, 0, 0, 0, 0, 0, 3, 0, 2, 0, 24, 0 };
				System.IO.File.WriteAllBytes(file, header.Concat(new byte[3 * 2 * 3]).ToArray());
				OpenGl.Gl.glPixelStorei(OpenGl.Gl.GL_UNPACK_ALIGNMENT, 4);
				((sdRender)doc.RenderGraphic).LoadTGA(file, new int[1], new TextureProperty());
				System.IO.File.Delete(file);
				int alignment;
				OpenGl.Gl.glGetIntegerv(OpenGl.Gl.GL_UNPACK_ALIGNMENT, out alignment);
				Assert.Equal(1, alignment);
			});
		}

		/// <summary>
		/// The cursor shown at the mouse keeps the window position of the point it is drawn at,
		/// which is where hiding it in a 2D parallel view, or with snap grid off, draws the erasing
		/// pass.
		/// </summary>
		[Fact]
		public void CursorShownAtTheMouseIsErasedWhereItWasDrawn()
		{
			WithDocument(doc =>
			{
				norvoTia.Utility.sdCursor cursor = doc.GetCursorObject();
				cursor.ShowCursorAtMouse(new sdMouseEventArgs(ButtonEnum.none, 0, 60, 40, 0));
				cursor.ShowCursorAtMouse(new sdMouseEventArgs(ButtonEnum.none, 0, 120, 80, 0));
				Point3D drawn = doc.GetWindowPoint(cursor.worldPosition);
				Assert.Equal(drawn.x, cursor.windowPosition.x, 6);
				Assert.Equal(drawn.y, cursor.windowPosition.y, 6);

				doc.userControl.SetCursor(doc.ArrowCursor.cursor);
				doc.CursorPosition = new Point2D(30, 20);
				doc.IsCursorMoved = true;
				doc.RenderScene();
				Assert.Equal(30, cursor.windowPosition.x, 6);
				Assert.Equal(20, cursor.windowPosition.y, 6);
			});
		}

		/// <summary>
		/// The colour pick pass registers a polyline as its segments: an open one of three
		/// vertices as two, a closed one as three, with the segment back to the first vertex.
		/// </summary>
		[Fact]
		public void ColorPickRegistersTheClosingSegmentOnlyForAClosedPolyline()
		{
			WithDocument(doc =>
			{
				Point3DList points = new Point3DList(new[] { new Point3D(0, 0, 0), new Point3D(10, 0, 0), new Point3D(10, 10, 0) });
				doc.AddPolyline(points, false);
				doc.AddPolyline(points, true);
				sdRender render = (sdRender)doc.RenderGraphic;
				render.isPicking = true;
				render.RenderColorPickPass();
				List<sdSelectBase> picked = doc.DocInter.ColorSelectionList;
				Assert.Equal(5, picked.Count);
				Assert.All(picked, p => Assert.IsType<sdSelectLine>(p));
				Assert.False(picked.Take(2).Any(p => ((sdSelectLine)p).Endpoints[1].Equal(points[0], 1e-9)));
				Assert.True(((sdSelectLine)picked[4]).Endpoints[1].Equal(points[0], 1e-9));
			});
		}
	}
}
