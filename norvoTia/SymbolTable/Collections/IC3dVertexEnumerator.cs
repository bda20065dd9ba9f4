/*
 * Typed sdVertex enumerator (Current, MoveNext, Reset), hidden from editor completion lists by
 * EditorBrowsable.
 */
using System.ComponentModel;

namespace norvoTia.SymbolTable.Collections
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public interface IC3dVertexEnumerator
    {
        norvoTia.MeshIndex.sdVertex Current { get; }
        bool MoveNext();
        void Reset();
    }
}
