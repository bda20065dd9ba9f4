using System.ComponentModel;
using UndoCore;

namespace Collections.Stacks
{
	/// <summary>
	/// Typed collection of undo steps, in the style of ICollection; ObjectStack implements it
	/// and can be filled from any other implementation.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal interface ItemCollectionBase
	{
		int Count { get; }
		bool IsSynchronized { get; }
		object SyncRoot { get; }
		void CopyTo(UndoableAction[] array, int arrayIndex);
		IStackEnumerator GetEnumerator();
	}
}
