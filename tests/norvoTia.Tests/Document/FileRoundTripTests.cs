using System;
using System.IO;
using System.Linq;
using norvoTia.Main;
using norvoTia.Objects;
using norvoTia.Objects.Solid;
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
		private static void AssertPoint(Point3D expected, Point3D actual)
		{
			Assert.Equal(expected.x, actual.x, 6);
			Assert.Equal(expected.y, actual.y, 6);
			Assert.Equal(expected.z, actual.z, 6);
		}

		private static void DrawSample(sdDrawArea doc)
		{
			doc.AddLine(new Point3D(0, 0, 0), new Point3D(10, 5, 0));
			doc.AddCircle(new Point3D(20, 5, 0), 5);
		}

		private static void AssertSample(sdDrawArea doc)
		{
			sdLine line = Assert.Single(doc.Entities.OfType<sdLine>());
			AssertPoint(new Point3D(0, 0, 0), line.VertexList[0]);
			AssertPoint(new Point3D(10, 5, 0), line.VertexList[1]);
			sdCircle circle = Assert.Single(doc.Entities.OfType<sdCircle>());
			AssertPoint(new Point3D(20, 5, 0), circle.Center);
			Assert.Equal(5, circle.Radius, 6);
		}

		[Fact]
		public void DocumentWrittenWithWriteFileOpensTheSame()
		{
			string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".sd");
			try
			{
				sdBox written = null;
				int entityCount = 0, vertexCount = 0, faceCount = 0;
				WithDocument(doc =>
				{
					DrawSample(doc);
					sd3dSolid box = doc.AddSolidBox(new Point3D(0, 0, 50), 10, 20, 30);
					box.Label = "piston";
					written = box.GetBoundingBox();
					vertexCount = box.Vertices.Count;
					faceCount = box.Faces.Count;
					// Whatever else the new document holds is written and read back too.
					entityCount = doc.Entities.Count;
					doc.WriteFile(path);
				});

				WithDocument(doc =>
				{
					Assert.True(doc.OpenFile(path));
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
			finally
			{
				File.Delete(path);
			}
		}
	}
}
