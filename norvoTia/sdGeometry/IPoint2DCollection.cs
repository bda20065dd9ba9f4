/*
 * Point2D collection contract with a count, synchronization members, array copy at an offset and
 * typed enumeration, hidden from editor lists.
 */
using System.ComponentModel;

namespace norvoTia.sdGeometry
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public interface IPoint2DCollection
    {
        int Count { get; }
        bool IsSynchronized { get; }
        object SyncRoot { get; }

        void CopyTo(Point2D[] array, int arrayIndex);
        IPoint2DEnumerator GetEnumerator();
    }
}
