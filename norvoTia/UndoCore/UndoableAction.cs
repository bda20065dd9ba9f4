/*
 * Base for every undoable step: it keeps the draw area it was made for and, on Register, hands
 * itself to that draw area's UndoManager. Redo, Undo and Dispose are empty virtual hooks that
 * subclasses override. UndoManager calls Undo and Redo as it moves the action between its stacks,
 * and calls Dispose when it drops the action.
 */
namespace UndoCore
{
    [System.ComponentModel.LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    class UndoableAction
    {
        #region fields

        norvoTia.Main.sdDrawArea drawArea;

        #endregion

        #region constructor

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal UndoableAction(norvoTia.Main.sdDrawArea drawArea)
        {
            this.drawArea = drawArea;
        }

        #endregion

        #region методы
        //повторить
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual void Redo()
        {
        }
        //отменить
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual void Undo()
        {
        }
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual void Register()
        {
            // RecordAction also empties the redo stack, and it may dispose the oldest recorded
            // action when the history is full.
            drawArea.UndoManager.RecordAction(this);
        }
        //удаление объектов
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual void Dispose()
        {
        }
        #endregion

        #region class initializer

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static UndoableAction()
        {
            System.ComponentModel.LicenseManager.Validate(typeof(UndoableAction));
        }
        #endregion

    }
}
