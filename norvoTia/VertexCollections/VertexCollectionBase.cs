using System.ComponentModel;

namespace norvoTia.VertexCollections
{
	/// <summary>
	/// Typed list of mesh vertices, in the style of IList: the list operations of VertexL on top
	/// of the collection members of IVertexCollection.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal interface VertexCollectionBase : IVertexCollection
	{
		bool IsFixedSize { get; }
		bool IsReadOnly { get; }
		norvoTia.MeshIndex.sdVertex this[int index] { get; set; }
		int Add(norvoTia.MeshIndex.sdVertex value);
		void Clear();
		bool Contains(norvoTia.MeshIndex.sdVertex value);
		int IndexOf(norvoTia.MeshIndex.sdVertex value);
		void Insert(int index, norvoTia.MeshIndex.sdVertex value);
		void Remove(norvoTia.MeshIndex.sdVertex value);
		void RemoveAt(int index);
	}
}
