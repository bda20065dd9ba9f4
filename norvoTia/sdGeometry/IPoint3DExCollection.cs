/*
 * Typed collection contract over Point3DEx, with typed CopyTo and enumerator, hidden from editor
 * IntelliSense by the attribute.
 */
using System.ComponentModel;

namespace norvoTia.sdGeometry
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    interface IPoint3DExCollection 
    {
        int Count { get; }
        bool IsSynchronized { get; }
        object SyncRoot { get; }
        void CopyTo(Point3DEx[] array, int arrayIndex);
        IPoint3DExEnumerator GetEnumerator();
    }
}
