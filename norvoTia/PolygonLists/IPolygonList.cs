/*
 * Extends the Polygon collection contract into a list with an indexer and add, insert, remove,
 * search and clear operations. IsFixedSize and IsReadOnly report which of these changes an
 * implementer accepts.
 */
using norvoTia.PolygonCollections;
using System.Runtime.CompilerServices;

namespace norvoTia.PolygonLists
{
    internal interface IPolygonList : IPolygonCollection
    {
        bool IsFixedSize { get; }
        bool IsReadOnly { get; }
        norvoTia.sdGeometry.Polygon this[int index] { get; set; }

        int Add(norvoTia.sdGeometry.Polygon value);
        void Clear();
        bool Contains(norvoTia.sdGeometry.Polygon value);
        int IndexOf(norvoTia.sdGeometry.Polygon value);
        void Insert(int index, norvoTia.sdGeometry.Polygon value);
        void Remove(norvoTia.sdGeometry.Polygon value);
        void RemoveAt(int index);
    }
}
