/*
 * UpdateExtendLine contract: takes a point, may rewrite disp by reference, and returns an int.
 */
using norvoTia.sdGeometry;

namespace norvoTia.Interface
{
    public interface IExtendableLine
    {
        int UpdateExtendLine(Point3D pt, ref Point3D disp);
    }
}
