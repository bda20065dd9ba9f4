/*
 * Offset contract taking a distance, a position and an sdBase list, and returning bool.
 */
using norvoTia.Objects;
using norvoTia.sdGeometry;
using System.Collections.Generic;

namespace norvoTia.Interface
{
    public interface IOffset
    {
        bool Offset(double dist, Point3D pos, List<sdBase> objList);
    }
}
