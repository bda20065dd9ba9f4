/*
 * Holds a triangle as a three-entry Point3DList in v1, v2, v3 order, whose edges FrustumCullShape
 * tests one by one against a frustum.
 */
using norvoTia.sdGeometry;
using norvoTia.Frustum;
using System.Runtime.CompilerServices;

namespace CullingTriangles
{
    internal class TriangleItem
    {
        public Point3DList Vertices;

        internal TriangleItem(Point3D v1, Point3D v2, Point3D v3)
        {
            this.Vertices = new Point3DList();
            this.Vertices.Add(v1);
            this.Vertices.Add(v2);
            this.Vertices.Add(v3);
        }
    }
}
