/*
 * Records one vertex displacement on a drawing object as an undoable step. Redo passes the stored
 * offset to OffsetVertex for the chosen vertex, and Undo passes the result of the offset's
 * InverseVec; both then repaint the draw area. The action keeps its own draw area reference
 * alongside the one given to the base class. Dispose drops the object reference when the history
 * lets the action go.
 */
namespace MoveObjectUndo
{
    [System.ComponentModel.LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    class MoveObjectAction : UndoBase.DrawingAction
    {
        #region fields

        norvoTia.Main.sdDrawArea drawArea;
        norvoTia.Objects.sdBase obj;
        norvoTia.sdGeometry.Point3D offset;
        /// <summary>
        /// Handed unchanged to OffsetVertex along with the offset.
        /// </summary>
        int vertexIndex;

        norvoTia.sdGeometry.sdMatrix matrix;

        #endregion

        #region constructor

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public MoveObjectAction(norvoTia.Objects.sdBase obj, norvoTia.Main.sdDrawArea drawArea,
                    norvoTia.sdGeometry.Point3D offset, int vertexIndex) : base(drawArea)
        {
            this.offset = new norvoTia.sdGeometry.Point3D();
            this.vertexIndex = -1;
            this.obj = obj;
            this.drawArea = drawArea;
            this.vertexIndex = vertexIndex;
            this.offset = offset;
        }
        #endregion

        #region методы
        //повторить
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Redo()
        {
            base.Redo();
            ApplyMove(false);
        }

        //отменить
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Undo()
        {
            base.Undo();
            ApplyMove(true);
        }
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Register()
        {
            base.Register();
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ApplyMove(bool inverse)
        {
            // Both directions share this method and differ only in the vector sent to
            // OffsetVertex, so Undo moves the vertex by the inverse of what Redo applied.
            if (inverse)
                obj.OffsetVertex(vertexIndex, offset.InverseVec());
            else
                obj.OffsetVertex(vertexIndex, offset);

            drawArea.Refresh();

        }

        //удаление объектов
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Dispose()
        {
            // After this, ApplyMove would dereference a null object, so the action must not be
            // undone or redone once disposed.
            obj = null;
            base.Dispose();
        }
        #endregion

        #region class initializer

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static MoveObjectAction()
        {
            System.ComponentModel.LicenseManager.Validate(typeof(MoveObjectAction));
        }
        #endregion
    }
}
