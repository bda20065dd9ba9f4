/*
 * Extends the PolygonRat collection contract into a list with an indexer and add, insert, remove,
 * search and clear operations. IsFixedSize and IsReadOnly report which of these changes an
 * implementer accepts.
 */
using norvoTia.PolygonRatCollections;
using System.Runtime.CompilerServices;

namespace norvoTia.PolygonRatLists
{
    internal interface IPolygonRatList : IPolygonRatCollection
    {
        bool IsFixedSize { get; }
        bool IsReadOnly { get; }
        norvoTia.sdGeometry.PolygonRat this[int index] { get; set; }

        int Add(norvoTia.sdGeometry.PolygonRat value);
        void Clear();
        bool Contains(norvoTia.sdGeometry.PolygonRat value);
        int IndexOf(norvoTia.sdGeometry.PolygonRat value);
        void Insert(int index, norvoTia.sdGeometry.PolygonRat value);
        void Remove(norvoTia.sdGeometry.PolygonRat value);
        void RemoveAt(int index);
    }
}
