/*
 * Sits between the drawing actions and UndoableAction, passing the draw area down to the base
 * constructor. Its Redo and Undo do nothing and do not call the base versions, so subclasses that
 * call base.Redo() or base.Undo() run no shared code. Register forwards to UndoableAction, which
 * records the action in the draw area's undo history.
 */
namespace UndoBase
{
    [System.ComponentModel.LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    class DrawingAction : UndoCore.UndoableAction
    {
        #region cons

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal DrawingAction(norvoTia.Main.sdDrawArea drawArea) : base(drawArea)
        {
        }
        #endregion

        #region методы
        //повторить
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Redo()
        {
        }
        //отменить
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Undo()
        {
        }
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Register()
        {
            base.Register();
        }

        #endregion

        #region class initializer

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static DrawingAction()
        {
            System.ComponentModel.LicenseManager.Validate(typeof(DrawingAction));
        }
        #endregion
    }
}
