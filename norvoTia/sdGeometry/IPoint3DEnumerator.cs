/*
 * Typed enumerator contract over Point3D, following the Current, MoveNext and Reset pattern.
 */
using System.ComponentModel;

namespace norvoTia.sdGeometry
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public interface IPoint3DEnumerator
    {
        Point3D Current { get; }
        bool MoveNext();
        void Reset();
    }
}
