/*
 * Attaches subscribers to the delegate fields the draw area keeps for mouse input, drawing stages,
 * object add and remove notices, and polar tooltips, and exposes several of its settings as
 * properties. Each add or remove builds a new multicast delegate with Delegate.Combine or
 * Delegate.Remove and writes it back to the field, so the rest of the class sees the current
 * subscribers the next time it reads that field. Mouse handlers are attached through internal
 * methods rather than public events, so code outside the assembly cannot attach them. Most
 * properties only read and write a backing field, while ActiveSpaceView also redraws.
 */
using norvoTia.External.Rendering;
using norvoTia.SymbolTable;
using norvoTia.Utility;
using System;

namespace norvoTia.Main
{
    public partial class sdDrawArea : IDrawArea
    {
        /// <summary>
        /// Removes the given handler from panHandler. Delegate.Remove takes out the last matching
        /// entry in the invocation list. If the handler is not in the list, the field is left
        /// unchanged. Removing the only entry sets the field to null, so code that invokes the
        /// field must handle null.
        /// </summary>
        internal void RemoveGenericHandler(GenericEventHandler value)
        {
            panHandler = (GenericEventHandler)Delegate.Remove(panHandler, value);
        }

        /// <summary>
        /// Delegate.Combine on a null field returns just the new handler, so the field needs no
        /// initial value. Adding the same handler twice puts it in the list twice, and it then runs
        /// twice for each event.
        /// </summary>
        internal void AddMouseDownHandler(MouseDownEventHandler value)
        {
            mouseDownHandler = (MouseDownEventHandler)Delegate.Combine(mouseDownHandler, value);
        }

        /// <summary>
        /// To detach a handler fully, call this once for each earlier AddMouseDownHandler call with
        /// that handler.
        /// </summary>
        internal void RemoveMouseDownHandler(MouseDownEventHandler value)
        {
            mouseDownHandler = (MouseDownEventHandler)Delegate.Remove(mouseDownHandler, value);
        }

        internal void AddMouseMoveHandler(MouseMoveEventHandler value)
        {
            mouseMoveHandler = (MouseMoveEventHandler)Delegate.Combine(mouseMoveHandler, value);
        }

        internal void RemoveMouseMoveHandler(MouseMoveEventHandler value)
        {
            mouseMoveHandler = (MouseMoveEventHandler)Delegate.Remove(mouseMoveHandler, value);
        }

        internal void AddMouseUpHandler(MouseUpEventHandler value)
        {
            mouseUpHandler = (MouseUpEventHandler)Delegate.Combine(mouseUpHandler, value);
        }

        internal void RemoveMouseUpHandler(MouseUpEventHandler value)
        {
            mouseUpHandler = (MouseUpEventHandler)Delegate.Remove(mouseUpHandler, value);
        }

        /// <summary>
        /// These custom add and remove accessors store subscribers in a named field instead of a
        /// compiler-generated one, so the rest of the class can invoke that field directly. Every
        /// event below uses the same pattern.
        /// </summary>
        public event GetMaxMinWinHandler OnGetMaxMin
        {
            add { MaxMinWinHandler = (GetMaxMinWinHandler)Delegate.Combine(MaxMinWinHandler, value); }
            remove { MaxMinWinHandler = (GetMaxMinWinHandler)Delegate.Remove(MaxMinWinHandler, value); }
        }
        public event DrawSimplifyEventHandler OnDrawSimplify
        {
            add { drawSimplifyHandler = (DrawSimplifyEventHandler)Delegate.Combine(drawSimplifyHandler, value); }
            remove { drawSimplifyHandler = (DrawSimplifyEventHandler)Delegate.Remove(drawSimplifyHandler, value); }
        }
        public event GetLODScaleEventHandler OnGetLODScale
        {
            add { lodScaleHandler = (GetLODScaleEventHandler)Delegate.Combine(lodScaleHandler, value); }
            remove { lodScaleHandler = (GetLODScaleEventHandler)Delegate.Remove(lodScaleHandler, value); }
        }
        public event GetPrintMaxMinWinHandler OnGetPrintMaxMin
        {
            add { PrintMaxMinWinHandler = (GetPrintMaxMinWinHandler)Delegate.Combine(PrintMaxMinWinHandler, value); }
            remove { PrintMaxMinWinHandler = (GetPrintMaxMinWinHandler)Delegate.Remove(PrintMaxMinWinHandler, value); }
        }
        public event DrawOSnapBeforeEventHandler OnDrawOSnapBefore
        {
            add { OSnapBeforeEventHandler = (DrawOSnapBeforeEventHandler)Delegate.Combine(OSnapBeforeEventHandler, value); }
            remove { OSnapBeforeEventHandler = (DrawOSnapBeforeEventHandler)Delegate.Remove(OSnapBeforeEventHandler, value); }
        }
        public event DrawBeforeEventHandler OnDrawBefore
        {
            add { drawBeforeHandler = (DrawBeforeEventHandler)Delegate.Combine(drawBeforeHandler, value); }
            remove { drawBeforeHandler = (DrawBeforeEventHandler)Delegate.Remove(drawBeforeHandler, value); }
        }
        public event DrawAfterEventHandler OnDrawAfter
        {
            add { drawAfterHandler = (DrawAfterEventHandler)Delegate.Combine(drawAfterHandler, value); }
            remove { drawAfterHandler = (DrawAfterEventHandler)Delegate.Remove(drawAfterHandler, value); }
        }
        public event DrawOverlayEventHandler OnDrawOverlay
        {
            add { drawOverlayHandler = (DrawOverlayEventHandler)Delegate.Combine(drawOverlayHandler, value); }
            remove { drawOverlayHandler = (DrawOverlayEventHandler)Delegate.Remove(drawOverlayHandler, value); }
        }
        public event AddObjectEventHandler OnAddObject
        {
            add { addObjectHandler = (AddObjectEventHandler)Delegate.Combine(addObjectHandler, value); }
            remove { addObjectHandler = (AddObjectEventHandler)Delegate.Remove(addObjectHandler, value); }
        }
        public event RemoveObjEventHandler OnRemoveObj
        {
            add { removeObjectHandler = (RemoveObjEventHandler)Delegate.Combine(removeObjectHandler, value); }
            remove { removeObjectHandler = (RemoveObjEventHandler)Delegate.Remove(removeObjectHandler, value); }
        }
        public event AfterAddObjectEventHandler OnAfterAddObject
        {
            add { afterAddObjectHandler = (AfterAddObjectEventHandler)Delegate.Combine(afterAddObjectHandler, value); }
            remove { afterAddObjectHandler = (AfterAddObjectEventHandler)Delegate.Remove(afterAddObjectHandler, value); }
        }
        public event AfterNewDocumentEventHandler OnAfterNewDocument
        {
            add { afterNewDocumentHandler = (AfterNewDocumentEventHandler)Delegate.Combine(afterNewDocumentHandler, value); }
            remove { afterNewDocumentHandler = (AfterNewDocumentEventHandler)Delegate.Remove(afterNewDocumentHandler, value); }
        }
        public event PolarToolTipEventHandler OnPolarToolTip
        {
            add { polarToolTipHandler = (PolarToolTipEventHandler)Delegate.Combine(polarToolTipHandler, value); }
            remove { polarToolTipHandler = (PolarToolTipEventHandler)Delegate.Remove(polarToolTipHandler, value); }
        }

        public sdFilterObject ActiveFilter { get { return FilterObject; } set { FilterObject = value; } }
        public bool ApplyActiveFilter { get { return applyActiveFilter; } set { applyActiveFilter = value; } }
        public bool AntiAliaseLine { get { return antiAliasLine; } set { antiAliasLine = value; } }
        /// <summary>
        /// Reads and writes IsActive.
        /// </summary>
        public bool AutoCalCenterOfOrbit { get { return IsActive; } set { IsActive = value; } }
        /// <summary>
        /// The internal setter makes this property read-only for callers outside the assembly.
        /// BoundingBox and DocInter follow the same rule.
        /// </summary>
        public sdBitTextStyle ToolTipsFont { get { return currentBitTextStyle; } internal set { currentBitTextStyle = value; } }
        public norvoTia.Professional.Misc.sdGround Ground { get { return Ground2; } set { Ground2 = value; } }
        public norvoTia.Professional.Misc.AnimateOrientation AnimateOrient { get { return animateOrientation; } }
        public sdBox BoundingBox { get { return BoundingBox2; } internal set { BoundingBox2 = value; } }
        /// <summary>
        /// Refresh runs after the field is stored, so any redraw it starts uses the new view.
        /// Setting the same value again still calls Refresh.
        /// </summary>
        public int ActiveSpaceView { get { return activeSpaceView; } set { activeSpaceView = value; Refresh(); } }

        /// <summary>
        /// This static property does a new lookup of string-table entry 23634 on every read, and
        /// the result is not cached here.
        /// </summary>
        public static string ConstantDefaultDimArrow { get { return Resources.StringTable.GetString2(23634); } }

        public DocumentInternal DocInter { get { return document; } internal set { document = value; } }

        public bool UseAxis3D { get { return useAxis3D; } set { useAxis3D = value; } }

        /// <summary>
        /// The getter returns the PendingNames list itself, so changes made through the returned
        /// reference change the list the draw area holds.
        /// </summary>
        public System.Collections.Generic.List<string> SupportPath { get { return PendingNames; } set { PendingNames = value; } }

        /// <summary>
        /// Returns the isGridVisible field. SetOSnapFlag below writes to the same field.
        /// </summary>
        internal bool GetOSnapFlag()
        {
            return isGridVisible;
        }

        internal void SetOSnapFlag(bool value)
        {
            isGridVisible = value;
        }

        /// <summary>
        /// A plain get and set over drawOSnapObject. Unlike ActiveSpaceView, setting it does not
        /// call Refresh.
        /// </summary>
        public bool DrawOSnapObject
        {
            get { return drawOSnapObject; }
            set { drawOSnapObject = value; }
        }
    }
}
