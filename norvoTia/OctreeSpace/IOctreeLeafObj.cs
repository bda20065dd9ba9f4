using norvoTia.sdGeometry;

namespace norvoTia.OctreeSpace
{
    /// <summary>
    /// Object held in an octree leaf, bounded by a min/max box.
    /// </summary>
    public interface IOctreeLeafObj
    {
        /// <summary>
        /// search max deep
        /// </summary>
        bool Explore { get; set; }
        /// <summary>
        /// middle vertex
        /// </summary>
        Point3D mid { get; }
        /// <summary>
        /// min
        /// </summary>
        Point3D minPoint { get; set; }
        /// <summary>
        /// max
        /// </summary>
        Point3D maxPoint { get; set; }
    }
}
