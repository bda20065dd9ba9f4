using norvoTia.Objects;
using norvoTia.sdGeometry;
using System.Collections.Generic;

namespace norvoTia.Interface
{
    /// <summary>
    /// Trim objects
    /// </summary>
    public interface ITrim
    {
        /// <summary>
        /// Trim
        /// </summary>
        List<sdSelectBase> Trim(Point3DList pList, Point3D pt);
    }
}
