/*
 * Internal Polygon collection contract offering a count, synchronization members, copying into an
 * array at an offset, and typed enumeration.
 */
using System.Runtime.CompilerServices;

namespace norvoTia.PolygonCollections
{
    internal interface IPolygonCollection
    {
        int Count { get; }
        bool IsSynchronized { get; }
        object SyncRoot { get; }

        void CopyTo(norvoTia.sdGeometry.Polygon[] array, int arrayIndex);
        norvoTia.sdGeometry.IPolygonEnumerator GetEnumerator();
    }
}
