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
	}
}
