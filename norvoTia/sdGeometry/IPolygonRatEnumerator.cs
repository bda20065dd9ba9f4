/*
 * Typed PolygonRat enumerator exposing Current, MoveNext and Reset.
 */
using norvoTia.SymbolTable;

namespace norvoTia.sdGeometry
{
    public interface IPolygonRatEnumerator
    {
        PolygonRat Current { get; }
        bool MoveNext();
        void Reset();
    }
}
