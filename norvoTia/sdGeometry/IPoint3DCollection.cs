/*
 * Typed collection contract over Point3D, with typed CopyTo and enumerator, hidden from editor
 * IntelliSense by the attribute.
 */
using System.ComponentModel;

namespace norvoTia.sdGeometry
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    interface IPoint3DCollection 
    {
        int Count { get; }
        bool IsSynchronized { get; }
        object SyncRoot { get; }
        void CopyTo(Point3D[] array, int arrayIndex);
        IPoint3DEnumerator GetEnumerator();
    }
}
