// Stand-in for Triangle.NET's TriangleNet.Meshing.ConstraintOptions. SegmentSplitting is kept as
// set; the stand-in never splits boundary segments, which is what the values the library uses ask for.
namespace TriangleNet.Meshing
{
	public class ConstraintOptions
	{
		public int SegmentSplitting { get; set; }
	}
}
