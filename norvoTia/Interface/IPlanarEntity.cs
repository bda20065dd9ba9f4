/*
 * Contract exposing a read-only Point3D centroid for planar entities.
 */
using norvoTia.sdGeometry;

namespace norvoTia.Interface
{
    public interface IPlanarEntity
    {
        Point3D Centroid { get; }
    }
}
