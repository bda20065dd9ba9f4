/*
 * An edge made of two vertex indices and a boundary marker. Its properties can be set only by the
 * constructors, and the two-argument form uses boundary 0. The license is validated once, in the
 * static constructor.
 */
namespace TriangleNetR.Geometry
{
    using System.ComponentModel;

    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    public class Edge : IEdge
    {
        public int Vertex0     { get; private set; }
        public int Vertex1     { get; private set; }
        public int Boundary    { get; private set; }

        // Methods
        public Edge(int p0, int p1)
            : this(p0, p1, 0) {
        }

        public Edge(int p0, int p1, int boundary) {
            this.Vertex0 = p0;
            this.Vertex1 = p1;
            this.Boundary = boundary;
        }

        static Edge() {
            LicenseManager.Validate(typeof(Edge));
        }
    }
}
