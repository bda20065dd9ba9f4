/*
 * Pairs a distance with a position, which starts as a new Point3D.
 */
namespace OffsetTools
{
internal class BoundsProbe
{
	public double Distance;
	public norvoTia.sdGeometry.Point3D Position;
    internal BoundsProbe()
	{	this.Position = new norvoTia.sdGeometry.Point3D();
	}
}
}
