/*
 * Pairs a start and an end Point3D into one segment, which FrustumCullShape tests against a
 * frustum by its two ends.
 */
using norvoTia.sdGeometry;
using norvoTia.Frustum;
using System.Runtime.CompilerServices;

namespace CullingLines
{
    internal class LineItem
    {
        public Point3D Start;

        public Point3D End;

        internal LineItem(Point3D v1, Point3D v2)
        {
            this.Start = new Point3D();
            this.End = new Point3D();
            this.Start = v1;
            this.End = v2;
        }
    }
}
