using norvoTia.External.Rendering;
using norvoTia.Objects;
using norvoTia.Utility;
using System;
using System.Collections.Generic;

namespace norvoTia.Main
{
    /// <summary>
    /// Delegate types of the drawing area's events. Each is raised by the drawing area itself,
    /// which passes itself as sender, except DrawSimplify and GetLODScale, which pass the object
    /// being drawn.
    /// </summary>
    public partial class sdDrawArea
    {
        /// <summary>
        /// Mouse-down meant for the tools; when attached it is raised instead of the active
        /// tool's OnMouseDown.
        /// </summary>
        public delegate void ObjectChangedHandler(object sender, sdMouseEventArgs e);

        /// <summary>
        /// Mouse-move meant for the tools; when attached it is raised instead of the active
        /// tool's OnMouseMove.
        /// </summary>
        public delegate void ViewChangedHandler(object sender, sdMouseEventArgs e);

        /// <summary>
        /// Mouse-up meant for the tools; when attached it is raised instead of the active
        /// tool's OnMouseUp.
        /// </summary>
        public delegate void GenericEventHandler(object sender, sdMouseEventArgs e);

        /// <summary>
        /// Raised after every mouse-down, whatever tool is active.
        /// </summary>
        public delegate void MouseDownEventHandler(object sender, sdMouseEventArgs e);

        /// <summary>
        /// Raised after every mouse-move, whatever tool is active.
        /// </summary>
        public delegate void MouseMoveEventHandler(object sender, sdMouseEventArgs e);

        /// <summary>
        /// Raised after every mouse-up, whatever tool is active.
        /// </summary>
        public delegate void MouseUpEventHandler(object sender, sdMouseEventArgs e);

        /// <summary>
        /// Lets the host add its own points to pList when the view extents are computed.
        /// </summary>
        public delegate bool GetMaxMinWinHandler(object sender, norvoTia.sdGeometry.Point3DList pList);

        /// <summary>
        /// Asked per object; returning true draws that object simplified.
        /// </summary>
        public delegate bool DrawSimplifyEventHandler(object obj, sdRenderMisc render);

        /// <summary>
        /// Asked per object; returns the level-of-detail scale to draw it with (1 is full
        /// detail).
        /// </summary>
        public delegate double GetLODScaleEventHandler(object obj, sdRenderMisc render);

        /// <summary>
        /// Lets the host add objects to the print list and widen the print extents min and max.
        /// </summary>
        public delegate void GetPrintMaxMinWinHandler(object sender, List<sdBase> objects, ref norvoTia.sdGeometry.Point3D min, ref norvoTia.sdGeometry.Point3D max);

        /// <summary>
        /// Raised before the object snap marker of the given size is drawn; returning false
        /// suppresses the marker.
        /// </summary>
        public delegate bool DrawOSnapBeforeEventHandler(object sender, sdRenderMisc render, double snapSize);

        /// <summary>
        /// Raised before the scene is drawn; returning false skips the scene.
        /// </summary>
        public delegate bool DrawBeforeEventHandler(object sender, sdRenderMisc render);

        /// <summary>
        /// Raised after the scene is drawn, so the host can draw its own geometry.
        /// </summary>
        public delegate void DrawAfterEventHandler(object sender, sdRenderMisc render);

        /// <summary>
        /// Raised when the overlay is drawn, with the box the overlay covers.
        /// </summary>
        public delegate void DrawOverlayEventHandler(object sender, sdRenderMisc render, sdBox box);

        /// <summary>
        /// An object is being added to the document.
        /// </summary>
        public delegate void AddObjectEventHandler(object sender, sdBase obj);

        /// <summary>
        /// An object is being removed from the document.
        /// </summary>
        public delegate void RemoveObjEventHandler(object sender, sdBase obj);

        /// <summary>
        /// An object has been added to the document.
        /// </summary>
        public delegate void AfterAddObjectEventHandler(object sender, sdBase obj);

        /// <summary>
        /// Raised by NewDocument after the document has been cleared and set up.
        /// </summary>
        public delegate void AfterNewDocumentEventHandler(object sender);

        /// <summary>
        /// Raised before the polar tooltip at point is shown; the handler may change text, and
        /// setting handled to true suppresses the built-in tooltip.
        /// </summary>
        public delegate void PolarToolTipEventHandler(object sender, norvoTia.sdGeometry.Point3D point, ref string text, ref bool handled);

        /// <summary>
        /// Animation frame callback (UpdateFrame); raised once per frame with null event data.
        /// </summary>
        public delegate void TimerHandler(object sender, EventArgs e);
    }
}
