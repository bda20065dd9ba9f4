/*
 * Exchanges one set of drawing objects for another in the draw area as a single undoable step.
 * Undo puts the objects from the first list back and regenerates them before taking out the second
 * list. Redo puts the second list back and takes out the first, without regenerating anything.
 * Both lists are copied at construction, and both paths end with a repaint; Dispose disposes only
 * the objects of the first list.
 */
namespace SwapListUndo
{
    [System.ComponentModel.LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    class SwapObjectsAction : UndoBase.DrawingAction
    {
        #region fields

        norvoTia.Main.sdDrawArea drawArea;
        System.Collections.Generic.List<norvoTia.Objects.sdBase> objects;
        System.Collections.Generic.List<norvoTia.Objects.sdBase> objectsPrev;
        norvoTia.sdGeometry.sdMatrix matrix;

        #endregion

        #region constructor

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public SwapObjectsAction(System.Collections.Generic.List<norvoTia.Objects.sdBase> objects, System.Collections.Generic.List<norvoTia.Objects.sdBase> objectsPrev, norvoTia.Main.sdDrawArea drawArea) : base(drawArea)
        {
            // Shallow copies, so the caller's lists can change afterwards without affecting which
            // objects are swapped.
            this.objects = new System.Collections.Generic.List<norvoTia.Objects.sdBase>(objects);
            this.objectsPrev = new System.Collections.Generic.List<norvoTia.Objects.sdBase>(objectsPrev);
            this.drawArea = drawArea;
        }
        #endregion

        #region методы
        //повторить
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Redo()
        {
            base.Redo();
            ApplySwap(false);
        }

        //отменить
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Undo()
        {
            base.Undo();
            ApplySwap(true);
        }
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Register()
        {
            base.Register();
        }

        //добавить и удалить объекты
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ApplySwap(bool addObjects)
        {
            if (addObjects)
            {
                // Example: with objects holding A and B and objectsPrev holding C, Undo adds A and
                // regenerates it, adds B and regenerates it, then removes C.
                for (int i = 0; i < objects.Count; i++)
                {
                    drawArea.AddObject(objects[i]);
                    // Objects that implement IRegenAll get a full RegenAll, and an sdInsert among
                    // them first builds its sub-entities from this draw area before RegenAll runs;
                    // every other object gets a plain Regen.
                    if (objects[i] is norvoTia.Interface.IRegenAll)
                    {
                        if (objects[i] is norvoTia.Objects.sdInsert)
                            (objects[i] as norvoTia.Objects.sdInsert).BuildSubEntities(drawArea);
                        (objects[i] as norvoTia.Interface.IRegenAll).RegenAll();
                    }
                    else objects[i].Regen();
                }
                // Removal happens only after all additions, in one call for the whole list.
                drawArea.RemoveObjectsFast(objectsPrev);
            }
            else
            {
                for (int i = 0; i < objectsPrev.Count; i++)
                {
                    drawArea.AddObject(objectsPrev[i]);
                }
                drawArea.RemoveObjectsFast(objects);
            }
            drawArea.Refresh();
        }

        //удаление объектов
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Dispose()
        {
            // Only the first list is disposed; the objects in objectsPrev are left alone.
            for (int i = 0; i < objects.Count; i++)
                objects[i].Dispose(true);
            base.Dispose();
        }
        #endregion

        #region class initializer

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static SwapObjectsAction()
        {
            System.ComponentModel.LicenseManager.Validate(typeof(SwapObjectsAction));
        }
        #endregion
    }
}
