/*
 * Internal PolygonRat collection contract offering a count, synchronization members, copying into
 * an array at an offset, and typed enumeration.
 */
using System.Runtime.CompilerServices;

namespace norvoTia.PolygonRatCollections
{
    internal interface IPolygonRatCollection
    {
        int Count { get; }
        bool IsSynchronized { get; }
        object SyncRoot { get; }

        void CopyTo(norvoTia.sdGeometry.PolygonRat[] array, int arrayIndex);
        norvoTia.sdGeometry.IPolygonRatEnumerator GetEnumerator();
    }
}
