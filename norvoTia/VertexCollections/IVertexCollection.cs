/*
 * Internal sdVertex collection contract offering a count, synchronization members, array copy from
 * an offset and an IC3dVertexEnumerator, hidden from editor completion lists.
 */
using norvoTia.SymbolTable.Collections;
using System.ComponentModel;

namespace norvoTia.VertexCollections
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal interface IVertexCollection {
        int Count { get; }
        bool IsSynchronized { get; }
        object SyncRoot { get; }

        void CopyTo(norvoTia.MeshIndex.sdVertex[] array, int arrayIndex);
        IC3dVertexEnumerator GetEnumerator();
    }
}
