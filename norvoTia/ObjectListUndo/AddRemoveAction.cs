/*
 * Holds a fixed set of drawing objects whose presence in the draw area is toggled by undo and
 * redo. Redo deletes the set from the draw area and Undo adds each object back, so the action as
 * written stands for a removal that Undo reverses. Each change is followed by a repaint. When the
 * history drops the action, Dispose disposes every object in the set.
 */
namespace ObjectListUndo
{
    [System.ComponentModel.LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    class AddRemoveAction : UndoBase.DrawingAction
    {
        #region fields

        norvoTia.Main.sdDrawArea drawArea;
        System.Collections.Generic.List<norvoTia.Objects.sdBase> objects;
        norvoTia.sdGeometry.sdMatrix matrix;

        #endregion

        #region constructor

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public AddRemoveAction(System.Collections.Generic.List<norvoTia.Objects.sdBase> objects, norvoTia.Main.sdDrawArea drawArea) : base(drawArea)
        {
            // Copies the caller's list so later changes to it do not alter which objects this
            // action restores or deletes; the objects themselves are shared, not cloned.
            this.objects = new System.Collections.Generic.List<norvoTia.Objects.sdBase>(objects);
            this.drawArea = drawArea;
        }
        #endregion

        #region методы
        //повторить
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Redo()
        {
            base.Redo();
            SetPresent(false);
        }

        //отменить
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Undo()
        {
            base.Undo();
            SetPresent(true);
        }
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Register()
        {
            base.Register();
        }

        //добавить и удалить объекты
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetPresent(bool present)
        {
            if (present)
            {
                for (int i = 0; i < objects.Count; i++)
                {
                    // Each restored object has its visibility flag cleared before it is added back
                    // to the draw area.
                    objects[i].SetVisibilityFlag(false);
                    drawArea.AddObject(objects[i]);
                }
            }
            else
                drawArea.DeleteObjectsFast(objects);

            drawArea.Refresh();
        }

        //удаление объектов
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Dispose()
        {
            // Disposes every object in the set with Dispose(true), not just the list that holds
            // them.
            for (int i = 0; i < objects.Count; i++)
                objects[i].Dispose(true);
            base.Dispose();
        }
        #endregion

        #region class initializer

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static AddRemoveAction()
        {
            System.ComponentModel.LicenseManager.Validate(typeof(AddRemoveAction));
        }
        #endregion
    }
}
