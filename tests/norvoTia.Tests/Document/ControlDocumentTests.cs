using System.Collections.Generic;
using System.Linq;
using Layout;
using norvoTia.External.External;
using norvoTia.External.Rendering;
using norvoTia.Main;
using norvoTia.Objects;
using norvoTia.sdGeometry;
using norvoTia.SymbolTable;
using norvoTia.Utility;
using Xunit;
using static norvoTia.Tests.ControlHost;

namespace norvoTia.Tests
{
	public class ControlDocumentTests
	{
		[Fact]
		public void EntitiesAddedAndRemovedThroughTheControlKeepListAndBounds()
		{
			WithControl(control =>
			{
				// The document is started by the constructor, before any Load handler.
				sdDrawArea doc = control.Document;
				Assert.NotNull(doc.RenderGraphic);

				sdLine line = doc.AddLine(new Point3D(0, 0, 0), new Point3D(10, 0, 0));
				sdCircle circle = doc.AddCircle(new Point3D(20, 5, 0), 5);
				sdLine far = doc.AddLine(new Point3D(-100, -100, 0), new Point3D(-90, -100, 0));
				Assert.Equal(3, doc.Entities.Count);

				// Painting goes through DrawScene, which builds the batched wires of the two lines.
				control.Refresh();
				int wires = doc.RenderCache.wireMeshBuffer.WireCount;
				Assert.True(wires > 0);

				doc.RemoveObj(far);
				Assert.Equal(new sdBase[] { line, circle }, doc.Entities);

				// The next paint rebuilds them without the removed line.
				control.Refresh();
				Assert.Equal(wires / 2, doc.RenderCache.wireMeshBuffer.WireCount);

				// Removing marks the bounds stale, so they are recomputed without the far line.
				doc.DocInter.CalBoundingBox();
				sdBox box = doc.BoundingBox;
				Assert.Equal(0, box.min.x, 3);
				Assert.Equal(0, box.min.y, 3);
				Assert.Equal(25, box.max.x, 3);
				Assert.Equal(10, box.max.y, 3);
			});
		}

		// An absolute height code sizes the text after it, inside a brace group as well, instead
		// of the MText's own height.
		[Fact]
		public void MTextHeightCodeSizesItsTextAndTheBraceGroupAfterIt()
		{
			WithDocument(doc =>
			{
				sdMText mtext = doc.AddMText("\\H2.5;AB{CD}", new Point3D(0, 0, 0), 5);
				Point3D[] underlines;
				List<sdText> texts = mtext.GetAllTexts(out underlines);
				Assert.Equal(2, texts.Count);
				Assert.All(texts, t => Assert.Equal(2.5, t.Height, 6));
			});
		}

		// An arc through three points whose first two share their x: its centre lies on the line
		// y = 1 between them, at x = 5, one unit from each point.
		[Fact]
		public void ArcThroughPointsSharingXHasItsTrueCentre()
		{
			WithDocument(doc =>
			{
				ArcEntity arc = doc.AddArc(new Point3D(5, 0, 0), new Point3D(5, 2, 0), new Point3D(6, 1, 0));
				AssertPoint(5, 1, 0, arc.Center);
				Assert.Equal(1, arc.Radius, 6);
			});
		}

		// Scaling a circle by two about its centre doubles its radius.
		[Fact]
		public void CircleScaledByTwoHasTwiceTheRadius()
		{
			WithDocument(doc =>
			{
				sdCircle circle = doc.AddCircle(new Point3D(20, 5, 0), 5);
				circle.Scaling(2, 2, 2, new Point3D(20, 5, 0));
				Assert.Equal(10, circle.Radius, 6);
				AssertPoint(20, 5, 0, circle.Center);
			});
		}

		// The intersection snap of two circles: one upright in the plane x = 3, and one in the flat
		// circle's own plane but turned over, both cross the flat circle of radius 5 at (3, ±4, 0).
		[Fact]
		public void IntersectionSnapOfTwoCirclesFindsTheirCrossings()
		{
			WithDocument(doc =>
			{
				sdCircle flat = doc.AddCircle(new Point3D(0, 0, 0), 5);
				sdCircle upright = doc.AddCircle(new Point3D(0, 0, 0), 4);
				sdMatrix matrix = new sdMatrix();
				matrix.SetIdentity();
				matrix.Rotate(Point3D.Zero, Point3D.UnitY, 90);
				matrix.Translate(3, 0, 0);
				upright.ApplyMatrix(matrix);
				sdCircle over = doc.AddCircle(new Point3D(0, 0, 0), 5);
				matrix.SetIdentity();
				matrix.Rotate(Point3D.Zero, Point3D.UnitX, 180);
				matrix.Translate(6, 0, 0);
				over.ApplyMatrix(matrix);

				foreach (sdCircle other in new[] { upright, over })
				{
					List<SnapPoint> points = new List<SnapPoint>();
					flat.AddSnapPoints(other, points);
					Assert.Equal(2, points.Count);
					points = points.OrderBy(p => p.point.y).ToList();
					AssertPoint(3, -4, 0, points[0].point);
					AssertPoint(3, 4, 0, points[1].point);
				}
			});
		}

		// The perpendicular snap of a raised, sloped line in the top view: the last snap point
		// (4,3,0) is dropped across the line in plan, at x = 4, and the snap lies on the line there.
		[Fact]
		public void PerpendicularSnapOnARaisedSlopedLineLiesOnTheLine()
		{
			WithDocument(doc =>
			{
				sdLine line = doc.AddLine(new Point3D(0, 0, 5), new Point3D(10, 0, 15));
				doc.LastSnapPoint = new Point3D(4, 3, 0);
				Point3DList snaps = new Point3DList();
				line.AppendPerpendicularPoints(snaps);
				AssertPoint(4, 0, 9, snaps[0]);
			});
		}

		// A layer renamed to a name no layer has takes it: the drawing finds the layer under the new
		// name only, and its circle and the drawing's active layer name report it. Another layer
		// renamed to that taken name keeps its own, so no two layers share a name.
		[Fact]
		public void LayerRenamedToAFreeNameIsFoundUnderItAndATakenNameIsRefused()
		{
			WithDocument(doc =>
			{
				sdLayer first = doc.ActiveLayer;
				string firstName = first.Name;
				sdLayer red = doc.Layers.Add("red");
				doc.ActiveLayerStr = "red";
				sdCircle circle = doc.AddCircle(new Point3D(0, 0, 0), 5);

				red.Name = "walls";
				Assert.Equal("walls", circle.LayerName);
				Assert.Equal("walls", doc.ActiveLayerStr);
				Assert.Same(red, doc.Layers.Find("walls"));
				Assert.Null(doc.Layers.Find("red"));

				sdLayer blue = doc.Layers.Add("blue");
				blue.Name = "walls";
				Assert.Equal("blue", blue.Name);
				Assert.Same(blue, doc.Layers.Find("blue"));
				Assert.Same(red, doc.Layers.Find("walls"));

				// The drawing's first layer, which the DXF export looks up by its name, keeps it.
				first.Name = "floor";
				Assert.Equal(firstName, first.Name);
				Assert.Same(first, doc.Layers.Find(firstName));
			});
		}

		// A bitmap font name the font list lacks keeps the current bitmap font: its name still
		// reads, and new bitmap text is drawn with it.
		[Fact]
		public void UnknownBitmapFontNameKeepsTheCurrentBitmapFont()
		{
			WithDocument(doc =>
			{
				sdBitTextStyle font = doc.ActiveBitmapFont;
				doc.ActiveBitmapFontName = "NOSUCHFONT";
				Assert.Equal(font.Style, doc.ActiveBitmapFontName);
				Assert.Same(font, doc.AddBitmapText("A", new Point3D(0, 0, 0)).FontType);
			});
		}

		// A bitmap text given a font name the font list lacks keeps its font: its style name and
		// its height still read.
		[Fact]
		public void BitmapTextGivenAnUnknownFontNameKeepsItsFont()
		{
			WithDocument(doc =>
			{
				sdBitmapText text = doc.AddBitmapText("A", new Point3D(0, 0, 0));
				double height = text.Height;
				text.Style = "NOSUCHFONT";
				Assert.Equal(doc.ActiveBitmapFontName, text.Style);
				Assert.Equal(height, text.Height, 6);
			});
		}

		/// <summary>
		/// Placing an MText's lines without justification moves the items of a line that starts
		/// a paragraph down by the space it returns for it: 5/3 of the tallest height per
		/// paragraph mark, here 5 for text 3 high.
		/// </summary>
		[Fact]
		public void MTextLinesPlacedWithoutJustificationMoveDownByTheirParagraphSpace()
		{
			WithDocument(doc =>
			{
				sdMText mtext = doc.AddMText("AB\\PCD", new Point3D(0, 0, 0), 3);
				StackLayout second = mtext.TextLayout.Lines[1];
				Assert.Equal(1, second.GapCount);
				Assert.Equal(3, second.Items[0].TextObject.Height, 6);
				mtext.TextLayout.PositionSegments(1);
				Assert.Equal(-5, second.Items[0].OffsetY, 6);
			});
		}

		// The intersection snap of two points placed through a block insert: their holders are a
		// pair the pick hands on, and two points cross nowhere.
		[Fact]
		public void IntersectionSnapOfTwoPointsInAnInsertFindsNothing()
		{
			WithDocument(doc =>
			{
				List<sdBase> parts = new List<sdBase> { doc.AddPoint(new Point3D(0, 0, 0)), doc.AddPoint(new Point3D(1, 0, 0)) };
				sdInsert insert = doc.AddInsert(doc.AddBlock(parts, "points", new Point3D(0, 0, 0), Constants.AddBlockType.retain));
				insert.Update();
				System.Collections.ArrayList holders = Member<SceneObjects.ObjectGroups>(insert, "objectGroups").Objects;
				Assert.Equal(2, holders.Count);

				List<SnapPoint> points = new List<SnapPoint>();
				(holders[0] as sdBase).AddSnapPoints(holders[1] as sdSelectBase, points);
				Assert.Empty(points);
			});
		}

		// The document's text extent cache measures a text or style it has not seen instead of
		// handing back the box of the first text it measured.
		[Fact]
		public void CachedTextExtentIsMeasuredForANewTextOrStyle()
		{
			WithDocument(doc =>
			{
				sdTextStyle first = doc.TextStyles.FontStyles[0];
				sdTextStyle wide = doc.TextStyles.Add(new sdFont("Courier New", 10), "Wide", 2.0, 0);
				double minY;
				double wWidth = first.MeasureTextBox("WWWW", false, out minY).GetWidth();
				double iWidth = first.MeasureTextBox("i", false, out minY).GetWidth();
				double wideWidth = wide.MeasureTextBox("WWWW", false, out minY).GetWidth();
				Assert.NotEqual(wWidth, iWidth, 6);
				Assert.NotEqual(wWidth, wideWidth, 6);

				Assert.Equal(wWidth, doc.DrawState.GetCachedExtent(first, "WWWW", out minY, false).GetWidth(), 6);
				Assert.Equal(iWidth, doc.DrawState.GetCachedExtent(first, "i", out minY, false).GetWidth(), 6);
				Assert.Equal(wideWidth, doc.DrawState.GetCachedExtent(wide, "WWWW", out minY, false).GetWidth(), 6);
			});
		}

		// The box the stacked text takes its column step from is kept per size, width and style:
		// twice the width gives a box twice as wide, and another style its own box.
		[Fact]
		public void CachedTextBoxIsMeasuredForANewWidthOrStyle()
		{
			WithDocument(doc =>
			{
				sdTextStyle first = doc.TextStyles.FontStyles[0];
				sdTextStyle other = doc.TextStyles.Add(new sdFont("Courier New", 10), "Other", 1.0, 0);
				double narrow = doc.DrawState.GetCachedBox(first, 2, 1).GetWidth();
				Assert.True(narrow > 0);
				Assert.Equal(2 * narrow, doc.DrawState.GetCachedBox(first, 2, 2).GetWidth(), 6);
				doc.DrawState.ClearAll();
				double otherWidth = doc.DrawState.GetCachedBox(other, 2, 1).GetWidth();
				Assert.NotEqual(narrow, otherWidth, 6);
				Assert.Equal(narrow, doc.DrawState.GetCachedBox(first, 2, 1).GetWidth(), 6);
			});
		}

		/// <summary>
		/// A layer whose line type was set to none takes a line type by name again: a known name
		/// gives that line type, an unknown one the line type a new layer starts with, the drawing's
		/// first.
		/// </summary>
		[Fact]
		public void LayerWithoutALineTypeTakesOneByName()
		{
			WithDocument(doc =>
			{
				sdLayer layer = doc.Layers.Add("dashed");
				layer.LineType = null;
				layer.LineTypeStr = "ACAD_ISO02W100";
				Assert.Equal("ACAD_ISO02W100", layer.LineTypeStr);
				layer.LineType = null;
				layer.LineTypeStr = "no such line type";
				Assert.Equal(doc.LineTypes.LineTypeList[0].Name, layer.LineTypeStr);
			});
		}

		// GetAllTexts hands back the texts placed in the drawing, and asking again gives the same
		// places: the MText's own segment texts stay where the layout put them.
		[Fact]
		public void MTextGivesTheSameTextPlacesEachTimeItIsAsked()
		{
			WithDocument(doc =>
			{
				sdMText mtext = doc.AddMText("AB", new Point3D(10, 5, 0), 3);
				Point3D[] underlines;
				Point3D first = mtext.GetAllTexts(out underlines)[0].VertexList[0];
				Point3D second = mtext.GetAllTexts(out underlines)[0].VertexList[0];
				AssertPoint(first, second);
				Assert.False(first.Equal(((Layers2.MTextNode)mtext.TextLayout.Segments[0]).TextObject.VertexList[0]));
			});
		}

		// Splitting off the first line of a text of three lines leaves the other two lines with
		// the break between them, in an MText and in a bitmap MText alike. The break placeholder
		// here is the id 40042, so '2' breaks a line.
		[Fact]
		public void MTextSplitAtTheFirstBreakKeepsTheLaterBreaks()
		{
			WithDocument(doc =>
			{
				sdMText mtext = doc.AddMText("A2B2C", new Point3D(0, 0, 0), 3);
				mtext.TextLayout.SplitAtBreak();
				Assert.Equal("B2C", ((Layers2.MTextNode)mtext.TextLayout.Segments[2]).Text);

				sdMTextBit bit = doc.CreateMTextBit("A2B2C", new Point3D(0, 0, 0), TextJustification.left, 1);
				bit.Layout.SplitNextLine();
				Assert.Equal("B2C", ((LabelModel.TextNode)bit.Layout.Entries[2]).Text);
			});
		}

		// An MText and a bitmap MText are made from, and have their codes stripped from, a text
		// whose code ends it without its ';', one with a code argument over 100 characters and one
		// over 1000 plain characters, without an exception.
		[Fact]
		public void MTextCodesAreStrippedFromLongTextAndFromACodeWithoutItsSemicolon()
		{
			WithDocument(doc =>
			{
				foreach (string text in new[] { "AB\\H2.5", "\\H0." + new string('5', 150) + ";AB", new string('a', 1200) + "\\P" })
				{
					Assert.NotNull(doc.AddMText(text, new Point3D(0, 0, 0), 3).ParseMText(text));
					Assert.NotNull(doc.CreateMTextBit(text, new Point3D(0, 0, 0), TextJustification.left, 1).ParseFormatCodes(text));
				}
			});
		}

		// A multiline vertex set to a point in the multiline's own plane goes to that point, and
		// the other vertices stay where they were.
		[Fact]
		public void MlineVertexSetInItsPlaneMovesToThePoint()
		{
			WithDocument(doc =>
			{
				sdMline mline = doc.AddMline();
				mline.AddVertex(new Point3D(0, 0, 0));
				mline.AddVertex(new Point3D(10, 0, 0));
				mline.AddVertex(new Point3D(10, 10, 0));
				mline.Regen();
				mline.SetWorldVertex(1, new Point3D(12, 3, 0));
				AssertPoint(0, 0, 0, mline.VertexList[0]);
				AssertPoint(12, 3, 0, mline.VertexList[1]);
				AssertPoint(10, 10, 0, mline.VertexList[2]);
			});
		}
	}
}
