using norvoTia.sdGeometry;
using norvoTia.Frustum;
using System.Runtime.CompilerServices;

namespace CullingTriangles
{
    /// <summary>
    /// A triangle stored as three vertices in order; its edges wrap from the last vertex back to
    /// the first.
    /// </summary>
    internal class TriangleItem
    {
        public Point3DList Vertices;

        internal TriangleItem(Point3D v76, Point3D v11, Point3D v93)
        {
            this.Vertices = new Point3DList();
            this.Vertices.Add(v76);
            this.Vertices.Add(v11);
            this.Vertices.Add(v93);
        }
    }
}
