using norvoTia.Objects;
using norvoTia.sdGeometry;

namespace norvoTia.Interface
{
    /// <summary>
    ///  Fillet objects
    /// </summary>
    public interface IFillet
    {
        /// <summary>
        /// Fillet
        /// </summary>
        ArcEntity Fillet(IFillet pObj, double radius);
    }
}
