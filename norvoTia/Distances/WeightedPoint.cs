/*
 * Pairs a 3D position with the Distance value that DistanceComparer sorts on. The constructor
 * stores both arguments as given, and the static constructor checks the type's license before
 * first use.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace Distances
{
  [LicenseProvider(typeof (Licensing3.LicenseKeyProvider))]
  internal class WeightedPoint
  {
    public norvoTia.sdGeometry.Point3D Position;
    public double Distance;

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal WeightedPoint(norvoTia.sdGeometry.Point3D Pnt3D, double lastSegment)
    {
      this.Position = Pnt3D;
      // The lastSegment argument becomes Distance, the only value DistanceComparer compares.
      this.Distance = lastSegment;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    static WeightedPoint()
    {
      LicenseManager.Validate(typeof (WeightedPoint));
    }
  }
}
