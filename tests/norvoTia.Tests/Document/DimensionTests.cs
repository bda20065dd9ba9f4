using norvoTia.External.Rendering;
using norvoTia.Objects;
using norvoTia.sdGeometry;
using Xunit;
using static norvoTia.Tests.ControlHost;

namespace norvoTia.Tests
{
	public class DimensionTests
	{
		// Vertices 3 and 4 are the ends of the dimension line, drawn through the text point (5,8).
		// A rotated dimension at 90 degrees measures along the view's y axis; an aligned one runs
		// parallel to its two points. Both are made as the dimension tools make them (RegenAll is
		// left out: it needs the hidden number format, string 19324).
		[Fact]
		public void RotatedDimensionFollowsItsAngleAndAlignedOneItsPoints()
		{
			WithDocument(doc =>
			{
				Point3D p0 = new Point3D(0, 0, 0), p1 = new Point3D(10, 5, 0), text = new Point3D(5, 8, 0);

				sdDimRotated rotated = doc.CreateDimensionRotated(p0, p1, text, 90);
				Assert.True(rotated.VertexList[3].Equal(new Point3D(5, 0, 0)));
				Assert.True(rotated.VertexList[4].Equal(new Point3D(5, 5, 0)));

				sdDimRotated aligned = doc.CreateDimensionAlign(p0, p1, text);
				Assert.True(aligned.VertexList[3].Equal(new Point3D(-2.2, 4.4, 0)));
				Assert.True(aligned.VertexList[4].Equal(new Point3D(7.8, 9.4, 0)));
			});
		}

		// A grip drag as SelectTool2 runs it: the grip click calls BeginCopyMotion, each mouse move
		// hands its window point to UpdateCopyMotion, the next click calls EndCopyMotion. The edit
		// copy of an aligned dimension draws its line through its own anchor at each step, so
		// dragging end 0 through (0,-20) to (0,-10) leaves the shown line at (-3.5,-6.5)-(6.5,3.5);
		// the released dimension takes it over. Precision 0 keeps RegenAll (run by
		// AddDimensionAlign and the copy) off the hidden number format.
		[Fact]
		public void AlignedDimensionKeepsTheLineItsGripDragShowed()
		{
			WithDocument(doc =>
			{
				// An orthographic view maps each window point back onto the drawing plane.
				doc.ActiveView.Projection = ProjType.Orthographic;
				doc.ActiveDimStyle.Precision = 0;
				sdDimRotated aligned = doc.AddDimensionAlign(new Point3D(0, 0, 0), new Point3D(10, 0, 0), new Point3D(5, 5, 0));

				aligned.BeginCopyMotion(0);
				foreach (Point3D p in new[] { new Point3D(0, -10, 0), new Point3D(0, -20, 0), new Point3D(0, -10, 0) })
				{
					Point3D w = doc.GetWindowPoint(p);
					aligned.UpdateCopyMotion(new Point2D(w.x, w.y));
				}
				aligned.EndCopyMotion(true);

				Assert.True(aligned.VertexList[3].Equal(new Point3D(-3.5, -6.5, 0), 1e-6));
				Assert.True(aligned.VertexList[4].Equal(new Point3D(6.5, 3.5, 0), 1e-6));
			});
		}

		// A dimension drawn with a dimension style whose text style has since been removed from the
		// drawing takes the drawing's first text style, and the style's settings after it (here the
		// text fill) still reach the dimension.
		[Fact]
		public void DimensionStyleWhoseTextStyleWasRemovedGivesTheFirstTextStyle()
		{
			WithDocument(doc =>
			{
				doc.ActiveDimStyle.Precision = 0;
				doc.TextStyles.Add(new sdFont("Tahoma", 10), "Narrow", 0.8, 0);
				doc.ActiveDimStyle.TextStyle = "Narrow";
				doc.ActiveDimStyle.TextFill = true;
				doc.TextStyles.Remove("Narrow");

				sdDimRotated aligned = doc.AddDimensionAlign(new Point3D(0, 0, 0), new Point3D(10, 0, 0), new Point3D(5, 5, 0));
				Assert.Same(doc.TextStyles.FontStyles[0], aligned.dimStyleData.GetTextStyle());
				Assert.Equal(doc.TextStyles.FontStyles[0].Style, aligned.Text.Style);
				Assert.True(aligned.dimStyleData.TextFill);
			});
		}

		// A diameter dimension across a circle of radius 5 with no text override shows the
		// diameter sign before its measured 10, written in the dimension's own number format.
		// Precision 0 keeps the layout off the hidden decimal format (string 19324).
		[Fact]
		public void DiameterDimensionShowsTheDiameterSignBeforeItsValue()
		{
			WithDocument(doc =>
			{
				doc.ActiveDimStyle.Precision = 0;
				sdDimDiameter diameter = doc.AddDimensionDiameter(new Point3D(0, 0, 0), new Point3D(5, 0, 0), 2, "");
				Assert.Equal(10, diameter.Measurement, 6);
				Assert.Equal("\u00D8" + diameter.FormatMeasurement(10), diameter.Text.Text);
			});
		}

		// A diameter dimension written as a DXF entity carries type 3 (diameter) in its group 70
		// flags, so a reader takes it for a diameter and not for a radius (type 4). Bit 32 only
		// marks a dimension with its own block. The diameter's own groups follow the diametric
		// subclass marker. Its definition points (groups 10 and 15) are the two ends of the
		// diameter, here (-5,0,0) and (5,0,0). (The entity is written on its own: the whole-file
		// writer cannot set up its number format in the test run.)
		[Fact]
		public void DiameterDimensionIsWrittenToDxfAsADiameter()
		{
			WithDocument(doc =>
			{
				doc.ActiveDimStyle.Precision = 0;
				sdDimDiameter diameter = doc.AddDimensionDiameter(new Point3D(0, 0, 0), new Point3D(5, 0, 0), 2, "");
				string[] lines = DxfBodyLines(diameter, out string prefix);
				int i = System.Array.FindIndex(lines, l => l == "AcDbDimension");
				i = System.Array.FindIndex(lines, i, l => l == prefix + "70");
				Assert.Equal(3, int.Parse(lines[i + 1]) & ~32);
				Assert.Contains(lines, l => l == "AcDbDiametricDimension");
				Assert.Equal(-5, double.Parse(lines[System.Array.FindIndex(lines, l => l == prefix + "10") + 1]), 6);
				Assert.Equal(5, double.Parse(lines[System.Array.FindIndex(lines, l => l == prefix + "15") + 1]), 6);
			});
		}

		// A rotated dimension whose arrow names match no block has arrows without a block
		// reference, as UpdateBounds allows; it is still written as a DXF entity, to the end of
		// its extended data (string 10852 closes it), only without the arrows' block handles.
		[Fact]
		public void RotatedDimensionWithoutArrowBlocksIsWrittenToDxf()
		{
			WithDocument(doc =>
			{
				doc.ActiveDimStyle.Precision = 0;
				sdMatrix identity = new sdMatrix();
				identity.SetIdentity();
				sdDimRotated rotated = doc.CreateDimensionRotated(new Point3D(0, 0, 0), new Point3D(10, 0, 0), new Point3D(5, 5, 0), identity, 0, "no such arrow", "no such arrow");
				string[] lines = DxfBodyLines(rotated, out string prefix);
				Assert.Equal("10852", lines[lines.Length - 2]);
			});
		}

		// An angular dimension's extended data ends with its text movement under code 279 (here 1,
		// move the text and add a leader), a 1070 pair like every other override, before string
		// 10852 closes it.
		[Fact]
		public void AngularDimensionWritesItsTextMovementToDxf()
		{
			WithDocument(doc =>
			{
				doc.ActiveDimStyle.Precision = 0;
				sdDimAngular angular = doc.AddDimensionAngular(new Point3D(0, 0, 0), new Point3D(10, 0, 0), new Point3D(0, 10, 0), new Point3D(5, 5, 0));
				angular.TextMovement = Constants.TextMoveEnum.MoveTextAddLeader;
				string[] lines = DxfBodyLines(angular, out string c);
				Assert.Equal(new[] { c + "1070", "279", c + "1070", "1", c + "1002", "10852" }, new System.ArraySegment<string>(lines, lines.Length - 7, 6));
			});
		}

		// Dimensions read from DXF: a diameter (type 3) has both its definition points (groups 10 and
		// 15) on the circle, at the two ends of the diameter, and is read as a diameter dimension
		// around the middle of them; a radius (type 4) is centred on group 10 and reaches the circle
		// at group 15, as sdDimRadial writes them. Under the stand-in each group code is its hidden
		// string: 10 is 11896, 15 is 11976, 70 is 10414, and the entity ends at 3172.
		[Fact]
		public void DiameterAndRadiusDimensionsReadFromDxfAreCentredAsWritten()
		{
			WithDocument(doc =>
			{
				doc.ActiveDimStyle.Precision = 0;
				DxfImport.DxfEntityReader reader = (DxfImport.DxfEntityReader)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(DxfImport.DxfEntityReader));
				typeof(DxfImport.DxfEntityReader).GetField("drawArea", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(reader, doc);
				System.Func<string, int, sdDimBase> read = (x, type) => reader.ReadDimension(new System.IO.StreamReader(new System.IO.MemoryStream(System.Text.Encoding.ASCII.GetBytes("11896\n" + x + "\n20\n2\n30\n0\n11976\n7\n25\n2\n35\n0\n10414\n" + type + "\n3172\n"))));
				sdDimDiameter diameter = Assert.IsType<sdDimDiameter>(read("-3", 3));
				AssertPoint(new Point3D(2, 2, 0), diameter.VertexList[0]);
				Assert.Equal(5, diameter.Radius, 6);
				sdDimRadial radial = Assert.IsType<sdDimRadial>(read("2", 4));
				AssertPoint(new Point3D(2, 2, 0), radial.VertexList[0]);
				AssertPoint(new Point3D(7, 2, 0), radial.VertexList[1]);
			});
		}

		// A leader whose annotation is a single-line text, not an MText, keeps its own end on a
		// vertex edit and a gap change: only an MText has the bottom edge the end is snapped to.
		[Fact]
		public void LeaderOnPlainTextKeepsItsEndOnEdits()
		{
			WithDocument(doc =>
			{
				doc.ActiveDimStyle.Precision = 0;
				sdLeader leader = doc.AddLeader(new Point3D(0, 0, 0), new Point3D(10, 0, 0), new Point3D(10, 10, 0));
				leader.AssignAnnotation(doc.AddText("A", new Point3D(12, 10, 0)));
				leader.SetWorldVertex(2, new Point3D(11, 10, 0));
				leader.DimGap = 1;
				AssertPoint(new Point3D(11, 10, 0), leader.VertexList[2]);
			});
		}
	}
}
