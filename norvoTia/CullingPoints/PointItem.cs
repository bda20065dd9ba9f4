/*
 * Wraps one Point3D position so FrustumCullShape can test a single point against a frustum.
 */
using norvoTia.sdGeometry;
using norvoTia.Frustum;
using System.Runtime.CompilerServices;

namespace CullingPoints
{
    internal class PointItem
    {
        internal Point3D Position;

        internal PointItem(Point3D v1)
        {
            this.Position = v1;
        }
    }
}
