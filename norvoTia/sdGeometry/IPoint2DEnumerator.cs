/*
 * Typed Point2D enumerator with Current, MoveNext and Reset, hidden from editor lists.
 */
using System.ComponentModel;

namespace norvoTia.sdGeometry
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public interface IPoint2DEnumerator
    {
        Point2D Current { get; }
        bool MoveNext();
        void Reset();
    }
}
