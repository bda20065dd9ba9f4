using norvoTia.sdGeometry;

namespace norvoTia.Interface
{
    /// <summary>
    /// Chamfer objects
    /// </summary>
    public interface IChamfer
    {
        /// <summary>
        /// Chamfer
        /// </summary>
        void Chamfer(IChamfer pObj, Point3DList pickList);
    }
}
