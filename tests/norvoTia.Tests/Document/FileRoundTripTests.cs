using System;
using System.Drawing;
using System.IO;
using System.Linq;
using norvoTia.Main;
using norvoTia.Objects;
using norvoTia.Objects.Solid;
using norvoTia.Constants;
using norvoTia.External.Rendering;
using norvoTia.sdGeometry;
using norvoTia.Utility;
using Xunit;
using static norvoTia.Tests.ControlHost;

namespace norvoTia.Tests
{
	/// <summary>
	/// A drawing written by the library opens again in the library with the same entities: the
	/// native .sd file through Document.WriteFile, read back by Document.OpenFile in a second
	/// control, as a program saving and reopening a file does.
	/// </summary>
	public class FileRoundTripTests
	{
		private static readonly Color LayerColor = Color.FromArgb(200, 30, 40);
		private static readonly Color LineColor = Color.FromArgb(10, 120, 250);

		/// <summary>
		/// A line with its own RGB colour, and a circle (ByLayer) on a layer with a true colour.
		/// </summary>
		private static void DrawSample(sdDrawArea doc)
		{
			doc.AddLine(new Point3D(0, 0, 0), new Point3D(10, 5, 0)).LineColor.FromRGB(LineColor.R, LineColor.G, LineColor.B);
			doc.Layers.Add("red").LineColor.FromRGB(LayerColor.R, LayerColor.G, LayerColor.B);
			doc.ActiveLayerStr = "red";
			doc.AddCircle(new Point3D(20, 5, 0), 5);
		}

		private static void AssertSample(sdDrawArea doc)
		{
			sdLine line = Assert.Single(doc.Entities.OfType<sdLine>());
			AssertPoint(new Point3D(0, 0, 0), line.VertexList[0]);
			AssertPoint(new Point3D(10, 5, 0), line.VertexList[1]);
			Assert.Equal(LineColor.ToArgb(), line.LineColor.RGBColor.ToArgb());
			sdCircle circle = Assert.Single(doc.Entities.OfType<sdCircle>());
			AssertPoint(new Point3D(20, 5, 0), circle.Center);
			Assert.Equal(5, circle.Radius, 6);
			Assert.Equal(LayerColor.ToArgb(), doc.Layers.Find("red").LineColor.RGBColor.ToArgb());
			Assert.Equal(ByType.ByLayer, circle.LineColor.ByColor);
			Assert.Equal(LayerColor.ToArgb(), circle.LineColor.RGBColor.ToArgb());
		}

		/// <summary>
		/// A box saved as STL through STLDocument.Save: the header line, then seven lines for each
		/// of its twelve triangles (the facet line with the normal, the loop line, three vertex
		/// lines and the two closing lines), then the tail.
		/// </summary>
		/// <summary>
		/// Writes the drawing that build makes with WriteFile, opens the file in a new document and
		/// runs check on that.
		/// </summary>
		private static void WriteFileAndOpen(Action<sdDrawArea> build, Action<sdDrawArea> check)
		{
			string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".sd");
			try
			{
				WithDocument(doc =>
				{
					build(doc);
					doc.WriteFile(path);
				});
				WithDocument(doc =>
				{
					Assert.True(doc.OpenFile(path));
					check(doc);
				});
			}
			finally
			{
				File.Delete(path);
			}
		}

		[Fact]
		public void BoxSavedAsStlWritesEveryTriangle()
		{
			string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".stl");
			try
			{
				WithDocument(doc =>
				{
					doc.AddSolidBox(new Point3D(1, 2, 3), 10, 8, 6);
					new norvoTia.Professional.STLDocument("box").Save(path, doc);
				});
				string[] lines = File.ReadAllLines(path);
				Assert.Equal(2 + 12 * 7, lines.Length);
				Assert.Equal("solid box", lines[0]);
				Assert.EndsWith("solid box", lines[lines.Length - 1]);
			}
			finally
			{
				File.Delete(path);
			}
		}

		[Fact]
		public void DocumentWrittenWithWriteFileOpensTheSame()
		{
			sdBox written = null;
			int entityCount = 0, vertexCount = 0, faceCount = 0;
			WriteFileAndOpen(doc =>
			{
				DrawSample(doc);
				AssertSample(doc);
				sd3dSolid box = doc.AddSolidBox(new Point3D(0, 0, 50), 10, 20, 30);
				box.Label = "piston";
				written = box.GetBoundingBox();
				vertexCount = box.Vertices.Count;
				faceCount = box.Faces.Count;
				// Whatever else the new document holds is written and read back too.
				entityCount = doc.Entities.Count;
			}, doc =>
			{
				Assert.Equal(entityCount, doc.Entities.Count);
				AssertSample(doc);
				sd3dSolid solid = Assert.Single(doc.Entities.OfType<sd3dSolid>());
				Assert.Equal("piston", solid.Label);
				Assert.Equal(vertexCount, solid.Vertices.Count);
				Assert.Equal(faceCount, solid.Faces.Count);
				sdBox read = solid.GetBoundingBox();
				AssertPoint(written.min, read.min);
				AssertPoint(written.max, read.max);
			});
		}

		[Fact]
		public void BitmapTextStyleKeepsItsHeightThroughWriteFile()
		{
			WriteFileAndOpen(doc =>
			{
				doc.FontBitmapList.Add(new sdFont("Tahoma", 30), "BIG30");
			}, doc =>
			{
				Assert.Equal(30, doc.FontBitmapList.Find("BIG30").Height, 6);
			});
		}

		[Fact]
		public void FileOfAnUnknownVersionLeavesTheDrawingAsItIs()
		{
			string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".sd");
			try
			{
				File.WriteAllBytes(path, BitConverter.GetBytes(3));
				WithDocument(doc =>
				{
					DrawSample(doc);
					doc.OpenFile(path);
					AssertSample(doc);
				});
			}
			finally
			{
				File.Delete(path);
			}
		}

		// An attribute written with WriteFile opens again with its tag, prompt, value and height, a
		// fraction included. It is made with the drawing's active text style given by name
		// (AddAttribute leaves it without one).
		[Fact]
		public void AttributeKeepsItsPromptAndHeightThroughWriteFile()
		{
			WriteFileAndOpen(doc =>
			{
				sdAttribute attribute = new sdAttribute();
				doc.AttachEntity(attribute);
				attribute.Style = doc.ActiveTextStyleStr;
				attribute.Tag = "PART";
				attribute.Prompt = "Part number?";
				attribute.Value = "A-12";
				attribute.Height = 2.5;
				attribute.VertexList.Add(new Point3D(0, 0, 0));
				doc.AddObject(attribute);
			}, doc =>
			{
				sdAttribute attribute = Assert.Single(doc.Entities.OfType<sdAttribute>());
				Assert.Equal("PART", attribute.Tag);
				Assert.Equal("Part number?", attribute.Prompt);
				Assert.Equal("A-12", attribute.Value);
				Assert.Equal(2.5, attribute.Height, 6);
			});
		}

		// A dimension style whose text style was removed from the drawing before saving opens with
		// the drawing's first text style, and the drawing saves again.
		[Fact]
		public void DimensionStyleWhoseTextStyleWasRemovedOpensWithTheFirstAndSavesAgain()
		{
			string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".sd");
			try
			{
				WithDocument(doc =>
				{
					doc.TextStyles.Add(new sdFont("Tahoma", 10), "Narrow", 0.8, 0);
					doc.ActiveDimStyle.TextStyle = "Narrow";
					doc.TextStyles.Remove("Narrow");
					doc.WriteFile(path);
				});

				WithDocument(doc =>
				{
					Assert.True(doc.OpenFile(path));
					Assert.Same(doc.TextStyles.FontStyles[0], doc.ActiveDimStyle.GetTextStyle());
					doc.WriteFile(path);
				});
			}
			finally
			{
				File.Delete(path);
			}
		}

		/// <summary>
		/// The lines of the mesh text that the drawing built by build saves. Under the stand-in a
		/// hidden string is its own number: the templates are the files 35180 and 35202 beside
		/// the tests.
		/// </summary>
		private static string[] SaveMeshText(Action<sdDrawArea> build)
		{
			string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".txt");
			try
			{
				File.WriteAllText("35180", "first line, left out\n");
				File.WriteAllText("35202", "");
				WithDocument(doc =>
				{
					build(doc);
					doc.SaveObjects(path);
				});
				return File.ReadAllLines(path);
			}
			finally
			{
				File.Delete(path);
				File.Delete("35180");
				File.Delete("35202");
			}
		}

		/// <summary>
		/// Meshes saved as mesh text write one normal for each position, as many as colours: a
		/// revolved cylinder of 24 sides, whose vertices lie between faces within the mesh's edge
		/// angle of each other, and a sphere whose vertex normals were never worked out. Under
		/// the stand-in each block of values runs from its opening line to the line 22458.
		/// </summary>
		[Fact]
		public void MeshTextWritesOneNormalForEachPosition()
		{
			string[] lines = SaveMeshText(doc =>
			{
				Point3DList profile = new Point3DList();
				profile.Add(new Point3D(5, 0, 0));
				profile.Add(new Point3D(5, 0, 10));
				doc.AddRevolveSurface(new Point3D(0, 0, 0), new Point3D(0, 0, 1), 360, profile, 24);
				doc.AddSphere(new Point3D(20, 0, 0), 5, null, 360);
			});
			Func<string, int> valuesAfter = opening =>
			{
				int count = 0;
				for (int i = Array.IndexOf(lines, opening); i >= 0; i = Array.IndexOf(lines, opening, i + 1))
				{
					count += Array.IndexOf(lines, "22458", i) - i - 1;
				}
				return count;
			};
			int positions = valuesAfter("28978");
			Assert.True(positions > 0);
			Assert.Equal(positions, valuesAfter("29390"));
			Assert.Equal(positions, valuesAfter("29760"));
		}

		/// <summary>
		/// A DXF export that fails part way still closes its file, so the file opens for writing
		/// again: here the layer table fails, its layer 3172 removed. The failure reaches the
		/// caller, and the hatch added for the export of a filled circle (on a layer of its own) is
		/// taken out of the drawing again. The reader is made without its constructor, whose
		/// number format refuses the stand-in's strings as digits.
		/// </summary>
		[Fact]
		public void DxfExportThatFailsClosesItsFile()
		{
			string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".dxf");
			try
			{
				WithDocument(doc =>
				{
					doc.HatchPatterns.Add(new norvoTia.Hatch.sdHatchPattern());
					doc.Layers.Add("circle");
					doc.ActiveLayerStr = "circle";
					doc.AddCircle(new Point3D(0, 0, 0), 5).FillMode = true;
					doc.Layers.Remove(doc.Layers.Find("3172"));
					DxfImport.DxfEntityReader reader = (DxfImport.DxfEntityReader)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(DxfImport.DxfEntityReader));
					reader.ExportHelperOwners = new System.Collections.Hashtable();
					Assert.ThrowsAny<Exception>(() => reader.ExportDrawing(path, doc, norvoTia.DXF.DXFVersion.ver2000));
					Assert.IsType<sdCircle>(Assert.Single(doc.Entities));
					using (new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
					{
					}
				});
			}
			finally
			{
				File.Delete(path);
			}
		}

		/// <summary>
		/// Mesh text declares as many meshes as it writes: a sphere is written, a solid box beside
		/// it is not, so the count is one (markers as in MeshTextWritesOneNormalForEachPosition).
		/// </summary>
		[Fact]
		public void MeshTextDeclaresOnlyTheMeshesItWrites()
		{
			string[] lines = SaveMeshText(doc =>
			{
				doc.AddSphere(new Point3D(20, 0, 0), 5, null, 360);
				doc.AddSolidBox(new Point3D(0, 0, 0), 10, 8, 6);
			});
			Assert.Equal(1, lines.Count(line => line == "28978"));
			Assert.Contains("28018" + 1 + "22328", lines);
		}

		/// <summary>
		/// A leader written as a DXF entity keeps the shape it is drawn with: the point moved only
		/// for the export is put back. A fourth point added to a three-point leader fills its last
		/// display slot, so the slot before it differs from the end. (The entity is written on its
		/// own: the whole-file writer cannot set up its number format in the test run.)
		/// </summary>
		[Fact]
		public void LeaderWrittenToDxfKeepsItsShape()
		{
			WithDocument(doc =>
			{
				sdLeader leader = doc.AddLeader(new Point3D(0, 0, 0), new Point3D(10, 0, 0), new Point3D(10, 10, 0));
				leader.VertexList.Add(new Point3D(20, 10, 0));
				leader.RegenAll();
				Point3D[] shown = (Point3D[])leader.dimLinePoints.Clone();
				var sw = new StreamWriter(new MemoryStream());
				leader.WriteDxfBody(sw, new Export.DxfWriter(sw, DxfImport.DxfEntityReader.DxfVersion2000));
				for (int i = 0; i < shown.Length; i++)
				{
					AssertPoint(shown[i], leader.dimLinePoints[i]);
				}
			});
		}

		/// <summary>
		/// A reopened leader shows a line through every one of its vertices, as it did when built,
		/// and one of two vertices takes a new gap. (Precision 0 keeps the style copy off the hidden
		/// number format.)
		/// </summary>
		[Fact]
		public void LeaderKeepsItsLineThroughWriteFile()
		{
			Point3D[] five = { new Point3D(0, 0, 0), new Point3D(10, 0, 0), new Point3D(10, 10, 0), new Point3D(20, 10, 0), new Point3D(20, 20, 0) };
			WriteFileAndOpen(doc =>
			{
				doc.ActiveDimStyle.Precision = 0;
				doc.AddLeader(new[] { new Point3D(0, 0, 0), new Point3D(10, 10, 0) });
				doc.AddLeader(five);
			}, doc =>
			{
				sdLeader[] leaders = doc.Entities.OfType<sdLeader>().OrderBy(leader => leader.VertexList.Count).ToArray();
				leaders[0].DimGap = 1;
				for (int i = 0; i < five.Length; i++)
				{
					AssertPoint(five[i], leaders[1].dimLinePoints[i]);
				}
			});
		}

		/// <summary>
		/// A surface with its own column and row counts opens with them, so it is evaluated at
		/// the same points as before it was saved.
		/// </summary>
		[Fact]
		public void SurfaceKeepsItsColumnsAndRowsThroughWriteFile()
		{
			int sampleCount = 0;
			WriteFileAndOpen(doc =>
			{
				Point3DList grid = new Point3DList();
				for (int i = 0; i < 16; i++)
				{
					grid.Add(new Point3D(i / 4 * 10, i % 4 * 10, (i * 7) % 5));
				}
				sdSurface surface = doc.AddRationalBSurface(4, 4, grid, false);
				surface.Columns = 6;
				surface.Rows = 8;
				sampleCount = surface.Polyface.VertexList.Count;
			}, doc =>
			{
				sdSurface surface = Assert.Single(doc.Entities.OfType<sdSurface>());
				Assert.Equal(6, surface.Columns);
				Assert.Equal(8, surface.Rows);
				Assert.Equal(sampleCount, surface.Polyface.VertexList.Count);
			});
		}

		/// <summary>
		/// An elliptical arc opens with its own start and end angles, not as a whole ellipse.
		/// </summary>
		[Fact]
		public void EllipticalArcKeepsItsAnglesThroughWriteFile()
		{
			WriteFileAndOpen(doc =>
			{
				sdEllipse arc = doc.AddEllipse(new Point3D(5, 5, 0), 4, 2, 0);
				arc.StartAngle = 30;
				arc.EndAngle = 200;
			}, doc =>
			{
				sdEllipse arc = Assert.Single(doc.Entities.OfType<sdEllipse>());
				Assert.Equal(30, arc.StartAngle, 6);
				Assert.Equal(200, arc.EndAngle, 6);
				Assert.Equal(4, arc.MajorR, 6);
				Assert.Equal(2, arc.MinorR, 6);
			});
		}

		/// <summary>
		/// A curve whose order and sample count were changed opens with them, so it keeps its
		/// shape.
		/// </summary>
		[Fact]
		public void CurveKeepsItsOrderAndPointCountThroughWriteFile()
		{
			Point3DList before = new Point3DList();
			WriteFileAndOpen(doc =>
			{
				sdCurve curve = doc.AddCurve(new Point3DList(new[] { new Point3D(0, 0, 0), new Point3D(5, 8, 0), new Point3D(10, 0, 0), new Point3D(15, 8, 0) }));
				curve.Order = 4;
				curve.PointCount = 20;
				curve.GetAllPoint(before);
			}, doc =>
			{
				sdCurve curve = Assert.Single(doc.Entities.OfType<sdCurve>());
				Assert.Equal(4, curve.Order);
				Assert.Equal(20, curve.PointCount);
				Point3DList after = new Point3DList();
				curve.GetAllPoint(after);
				Assert.Equal(before.Count, after.Count);
				for (int i = 0; i < before.Count; i++)
				{
					AssertPoint(before[i], after[i]);
				}
			});
		}

		/// <summary>
		/// Bitmap text styles written in the table's non-bitmap mode, where a record holds only
		/// the name, the antialias flag and the height, open again with the rest of the drawing.
		/// </summary>
		[Fact]
		public void NonBitmapTextStylesOpenAgainWithTheirHeights()
		{
			WriteFileAndOpen(doc =>
			{
				doc.FontBitmapList.IsBitmap = false;
				doc.FontBitmapList.Add(new sdFont("Tahoma", 30), "BIG30");
				doc.AddLine(new Point3D(0, 0, 0), new Point3D(10, 5, 0));
			}, doc =>
			{
				Assert.Equal(30, doc.FontBitmapList.Find("BIG30").Height, 6);
				Assert.Single(doc.Entities.OfType<sdLine>());
			});
		}

		/// <summary>
		/// A layer keeps a line type that is no longer in the drawing's table through the file,
		/// and a reopened layer given another line type leaves the table's own line types as they
		/// were.
		/// </summary>
		[Fact]
		public void LayerKeepsItsLineTypeThroughWriteFile()
		{
			WriteFileAndOpen(doc =>
			{
				doc.LineTypes.Add("MINE", new double[] { 1, -0.5 });
				doc.Layers.Add("mine").LineTypeStr = "MINE";
				doc.Layers.Add("other");
				doc.LineTypes.Remove("MINE");
			}, doc =>
			{
				Assert.Equal("MINE", doc.Layers.Find("mine").LineTypeStr);
				string first = doc.LineTypes.LineTypeList[0].Name;
				doc.Layers.Find("other").LineTypeStr = "ACAD_ISO02W100";
				Assert.Equal("ACAD_ISO02W100", doc.Layers.Find("other").LineTypeStr);
				Assert.Equal(first, doc.LineTypes.LineTypeList[0].Name);
			});
		}

		/// <summary>
		/// Mesh text writes its numbers with a decimal point whatever the culture of the program:
		/// a sphere saved under German settings, whose decimal separator is a comma, writes its
		/// positions (markers as in MeshTextWritesOneNormalForEachPosition) as under the invariant
		/// culture.
		/// </summary>
		[Fact]
		public void MeshTextWritesNumbersWithAPointInAnyCulture()
		{
			System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
			string[] lines;
			try
			{
				System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
				lines = SaveMeshText(doc => doc.AddSphere(new Point3D(20, 0, 0), 5, null, 360));
			}
			finally
			{
				System.Threading.Thread.CurrentThread.CurrentCulture = culture;
			}
			int opening = Array.IndexOf(lines, "28978");
			string[] positions = lines.Skip(opening + 1).TakeWhile(line => line != "22458").ToArray();
			Assert.Contains(positions, line => line.Contains("."));
			Assert.DoesNotContain(positions, line => line.Contains(","));
		}

		/// <summary>
		/// A diameter dimension opens from the file WriteFile wrote, with its centre, its point on
		/// the circle (so its radius) and its override text, and the rest of the file after it
		/// still reads.
		/// </summary>
		[Fact]
		public void DiameterDimensionKeepsItsPointsThroughWriteFile()
		{
			WriteFileAndOpen(doc =>
			{
				doc.ActiveDimStyle.Precision = 0;
				doc.AddDimensionDiameter(new Point3D(1, 2, 0), new Point3D(6, 2, 0), 2, "D");
			}, doc =>
			{
				sdDimDiameter diameter = Assert.Single(doc.Entities.OfType<sdDimDiameter>());
				AssertPoint(new Point3D(1, 2, 0), diameter.VertexList[0]);
				AssertPoint(new Point3D(6, 2, 0), diameter.VertexList[1]);
				Assert.Equal("D", diameter.TextOverride);
			});
		}

		/// <summary>A closed multiline of three vertices, the corners of a right triangle.</summary>
		private static sdMline AddClosedTriangleMline(sdDrawArea doc)
		{
			sdMline mline = doc.AddMline();
			mline.AddVertex(new Point3D(0, 0, 0));
			mline.AddVertex(new Point3D(10, 0, 0));
			mline.AddVertex(new Point3D(10, 10, 0));
			mline.Closed = true;
			mline.Regen();
			return mline;
		}

		/// <summary>
		/// A closed multiline written as a DXF entity has the closed bit (2) in its group 71 flags,
		/// and a multiline read from DXF with that bit opens closed. Under the stand-in, group 71
		/// is 11284 to the reader and the entity ends at 3172.
		/// </summary>
		[Fact]
		public void ClosedMlineIsWrittenToDxfAndReadBackClosed()
		{
			WithDocument(doc =>
			{
				string[] lines = DxfBodyLines(AddClosedTriangleMline(doc), out string prefix);
				Assert.Equal(2, int.Parse(lines[Array.FindIndex(lines, l => l == prefix + "71") + 1]) & 2);
				DxfImport.DxfEntityReader reader = (DxfImport.DxfEntityReader)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(DxfImport.DxfEntityReader));
				typeof(DxfImport.DxfEntityReader).GetField("drawArea", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(reader, doc);
				typeof(DxfImport.DxfEntityReader).GetField("MlinesByStyleName", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(reader, new System.Collections.Hashtable());
				Assert.True(reader.ReadMline(new StreamReader(new MemoryStream(System.Text.Encoding.ASCII.GetBytes("11284\n3\n3172\n")))).Closed);
			});
		}

		/// <summary>
		/// A closed multiline opens closed from the file WriteFile wrote.
		/// </summary>
		[Fact]
		public void ClosedMlineStaysClosedThroughWriteFile()
		{
			WriteFileAndOpen(doc => AddClosedTriangleMline(doc), doc =>
			{
				sdMline mline = Assert.Single(doc.Entities.OfType<sdMline>());
				Assert.Equal(3, mline.VertexList.Count);
				Assert.True(mline.Closed);
			});
		}

		/// <summary>
		/// A multiline written as a DXF entity places each element where it is drawn: a vertex
		/// (groups 11 and 21) plus the element's first parameter (group 41) along the mitre (groups
		/// 13 and 23). The default style (0.5, then -0.5) draws element 1 one unit to the right of
		/// the path, also at a straight-through vertex, at a corner (mitred) and along a segment
		/// shorter than 0.01; a closed multiline mitres its ends with the closing segment. A style
		/// of one element is written too.
		/// </summary>
		[Fact]
		public void MlineWrittenToDxfPlacesItsElementsAtTheirOffsets()
		{
			WithDocument(doc =>
			{
				Func<Point3D[], bool, Point3D[]> written = (vertices, closed) =>
				{
					sdMline mline = doc.AddMline();
					foreach (Point3D vertex in vertices)
					{
						mline.AddVertex(vertex);
					}
					mline.Closed = closed;
					mline.Regen();
					string[] lines = DxfBodyLines(mline, out string prefix);
					Func<int, double[]> group = code => Enumerable.Range(0, lines.Length - 1).Where(k => lines[k] == prefix + code).Select(k => double.Parse(lines[k + 1], System.Globalization.CultureInfo.InvariantCulture)).ToArray();
					int elements = mline.Style.MelemProp.Count;
					return Enumerable.Range(0, vertices.Length).Select(v => elements < 2 ? new Point3D(0, 0, 0) : new Point3D(group(11)[v] + group(41)[2 * (v * elements + 1)] * group(13)[v], group(21)[v] + group(41)[2 * (v * elements + 1)] * group(23)[v], 0)).ToArray();
				};
				Point3D[] open = written(new[] { new Point3D(0, 0, 0), new Point3D(5, 0, 0), new Point3D(10, 0, 0), new Point3D(10, 10, 0), new Point3D(10, 10.005, 0) }, false);
				Point3D[] expected = { new Point3D(0, -1, 0), new Point3D(5, -1, 0), new Point3D(11, -1, 0), new Point3D(11, 10, 0), new Point3D(11, 10.005, 0) };
				for (int i = 0; i < expected.Length; i++)
				{
					AssertPoint(expected[i], open[i]);
				}
				AssertPoint(new Point3D(-1, -1, 0), written(new[] { new Point3D(0, 0, 0), new Point3D(10, 0, 0), new Point3D(10, 10, 0), new Point3D(0, 10, 0) }, true)[0]);
				doc.ActiveMLineStyle.MelemProp.RemoveAt(1);
				written(new[] { new Point3D(0, 0, 0), new Point3D(10, 0, 0), new Point3D(10, 10, 0) }, false);
			});
		}
	}
}
