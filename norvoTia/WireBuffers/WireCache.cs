/*
 * Bundles wire and color float arrays with their counts, thickness, origin and transform; every
 * field starts at its default.
 */
using norvoTia.Main;
using norvoTia.Utility;
using norvoTia.sdGeometry;
using norvoTia.External;
using norvoTia.Frustum;
using norvoTia.External.Rendering;



namespace WireBuffers
{
	internal class WireCache
	{	public float[] WireLines;
		public float[] ColorLines;
		public int WireCount;
		public int VertexCount;
		public double Thickness;
		public Point3D Origin;
		public sdMatrix Transform;
	}
}
