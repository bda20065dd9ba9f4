/*
 * Typed Polygon enumerator exposing Current, MoveNext and Reset.
 */
using norvoTia.SymbolTable;

namespace norvoTia.sdGeometry
{
    public interface IPolygonEnumerator
    {
        Polygon Current { get; }
        bool MoveNext();
        void Reset();
    }
}
