/*
 * Keeps a bounded undo and redo history as two stacks of UndoableAction. Recording a new action
 * pushes it on the undo stack and empties the redo stack. Undo and Redo pop from one stack, run
 * the action and push it onto the other, so an action moves back and forth between them. The undo
 * stack is capped at MaxUndoLevels, and actions that fall off its bottom or are removed by
 * ClearHistory are disposed.
 */
namespace UndoHistory
{
    [System.Serializable]
    [System.ComponentModel.LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    class UndoManager
    {
        #region fields

        /// <summary>
        /// Defaults to 10; the cap is checked only when a new action is recorded.
        /// </summary>
        public int MaxUndoLevels;
        Collections.Stacks.ObjectStack undoStack;
        Collections.Stacks.ObjectStack redoStack;
        #endregion

        #region cons

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public UndoManager()
        {
            MaxUndoLevels = 10;
            undoStack = new Collections.Stacks.ObjectStack();
            redoStack = new Collections.Stacks.ObjectStack();
        }

        #endregion

        #region undo/redo

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void RecordAction(UndoCore.UndoableAction action)
        {
            // Example: with the cap at 10 and ten actions stored, recording an eleventh disposes
            // and removes the oldest one at the bottom, so the count stays at 10.
            if (undoStack.Count == MaxUndoLevels)
            {
                UndoCore.UndoableAction oldest = undoStack.PeekBottom();
                undoStack.RemoveBottom();
                oldest.Dispose();
                oldest = null;
            }
            undoStack.Push(action);
            // A new action invalidates anything that was undone before it, so the redo history is
            // discarded.
            redoStack.Clear();
        }
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Undo()
        {
            // Returns silently when there is nothing to undo.
            if (!CanUndo()) return;
            UndoCore.UndoableAction lastAction = undoStack.Pop();
            lastAction.Undo();
            redoStack.Push(lastAction);
        }
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Redo()//redo
        {
            // Likewise does nothing when the redo stack is empty.
            if (!CanRedo()) return;
            UndoCore.UndoableAction lastActionRedo = redoStack.Pop();
            lastActionRedo.Redo();
            undoStack.Push(lastActionRedo);
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool CanUndo()
        {
            if (undoStack.Count > 0)
                return true;
            return false;
        }
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool CanRedo()
        {
            if (redoStack.Count > 0)
                return true;
            return false;
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void ClearHistory()
        {
            for (int i = 0; i < undoStack.Count; i++)
            {
                // Reads the stack's items by index so every action is disposed before the stack
                // itself is emptied.
                UndoCore.UndoableAction action = undoStack.items[i];
                action.Dispose();
                action = null;
            }
            undoStack.Clear();

            for (int i = 0; i < redoStack.Count; i++)
            {
                UndoCore.UndoableAction action = redoStack.items[i];
                action.Dispose();
                action = null;
            }
            redoStack.Clear();
        }

        #endregion

        #region class initializer

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static UndoManager()
        {
            System.ComponentModel.LicenseManager.Validate(typeof(UndoManager));
        }
        #endregion
    }
}
