/*
 * Draws a rubber-band rectangle between a stored start point and the cursor while isDragging is
 * true. Each move switches rendering to the front buffer in rubber-band mode. It then redraws the
 * band recorded on the previous move, draws the new band, and switches back to the back buffer.
 * Initialize clears the drag state and disables two drawing states, and Escape calls
 * InitializeDrawing.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

using norvoTia.Objects;
using norvoTia.Main;
using norvoTia.Tools;
using norvoTia.External.Rendering;
using norvoTia.sdGeometry;
using norvoTia.Constants;
using norvoTia.Visual;
namespace RubberBandTools
{
	[LicenseProviderAttribute(typeof(Licensing3.LicenseKeyProvider))]
    internal class RubberBandTool : sdTool
	{
        private bool isDragging;
        /// <summary>
        /// Holds down3D and last3D, the map points of the previous band; null before the first
        /// dragging move.
        /// </summary>
        private RubberRecord rubberRecord;
        public RubberBandTool()
	    {
	    }
        [MethodImpl(MethodImplOptions.NoInlining)]
        static RubberBandTool()
        {
            LicenseManager.Validate(typeof(RubberBandTool));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Initialize(sdDrawArea a)
        {
            isDragging = false;
            rubberRecord = null;
            // The selection-only and rubber-band-rectangle states are disabled before the base
            // reset and the refresh that follows.
            a.Disable(DrawingState.DrawSelectObjectOnly);
            a.Disable(DrawingState.RubberbandRect);
            base.Initialize(a);
            a.Refresh();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnMouseDown(sdDrawArea a, sdMouseEventArgs b)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnMouseUp(sdDrawArea a, sdMouseEventArgs b)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnMouseMove(sdDrawArea a, sdMouseEventArgs b)
        {
            // All band drawing happens on the front buffer in rubber-band mode, and rendering goes
            // back to the back buffer at the end of each move, dragging or not.
            a.RenderGraphic.EnableRubberBand();
            a.RenderGraphic.DrawFrontBuffer();
            if (isDragging)
            {
                Point2D point2D = new Point2D(b.X, b.Y);
                // The first move of a drag only creates the record; later moves first redraw the
                // band from the previous record and then replace it.
                if (rubberRecord == null)
                {
                    rubberRecord = new RubberRecord(a.LastViewPoint, a.GetMapPoint(b));
                }
                else
                {
                    // The stored map points are turned back into window points, so the old band is
                    // drawn at the corners recorded on the last move.
                    a.DrawRubberBands(a.GetWindowPoint(rubberRecord.down3D).To2D, a.GetWindowPoint(rubberRecord.last3D).To2D);
                    rubberRecord = new RubberRecord(a.LastViewPoint, a.GetMapPoint(b));
                }
                // The new band runs from the stored start to the current cursor window point,
                // which last3D now also records for the next move.
                a.DrawRubberBands(a.GetWindowPoint(rubberRecord.down3D).To2D, point2D);
            }
            a.RenderGraphic.DisableRubberBand();
            a.RenderGraphic.DrawBackBuffer();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void KeyDown(sdDrawArea a, sdKeyEventArgs b)
        {
            if (b.KeyValue == (int)System.Windows.Forms.Keys.Escape)
            {
                InitializeDrawing(a);
            }
        }
	}
}
