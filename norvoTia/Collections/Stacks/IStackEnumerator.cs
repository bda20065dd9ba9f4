using System.ComponentModel;
using UndoCore;

namespace Collections.Stacks
{
	/// <summary>
	/// Typed enumerator over the undo steps of an ItemCollectionBase, in the style of IEnumerator;
	/// ObjectStack walks it from the newest step to the oldest.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal interface IStackEnumerator
	{
		UndoableAction Current { get; }
		bool MoveNext();
		void Reset();
	}
}
