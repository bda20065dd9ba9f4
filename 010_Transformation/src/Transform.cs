/*
 * Reads and moves the center of a control's active view one coordinate at a time. Each setter
 * copies the other two coordinates from the current center, passes all three to SetViewPoint, then
 * refreshes the control.
 */
using System.Windows.Forms;
using norvoTia.Professional;

namespace Transformation
{
    public class Transform
    {
        private norvoTiaCtrl draw;
        /// <summary>
        /// No view is cached, so each access follows whichever view is active then.
        /// </summary>
        public Transform(norvoTiaCtrl sd)
        {
            draw = sd;
        }

        public double ViewPointX
        {
            get { return draw.Document.ActiveView.ViewCenter.X; }
            set
            {
                // With center (1, 2, 3), setting 5 calls SetViewPoint(5, 2, 3).
                draw.Document.ActiveView.SetViewPoint(value, draw.Document.ActiveView.ViewCenter.Y, draw.Document.ActiveView.ViewCenter.Z);
                // Redraws the control so the moved view shows.
                draw.Refresh();
            }
        }
        public double ViewPointY
        {
            get { return draw.Document.ActiveView.ViewCenter.Y; }
            set
            {
                draw.Document.ActiveView.SetViewPoint(draw.Document.ActiveView.ViewCenter.X, value, draw.Document.ActiveView.ViewCenter.Z);
                draw.Refresh();
            }
        }
        public double ViewPointZ
        {
            get { return draw.Document.ActiveView.ViewCenter.Z; }
            set
            {
                draw.Document.ActiveView.SetViewPoint(draw.Document.ActiveView.ViewCenter.X, draw.Document.ActiveView.ViewCenter.Y, value);
                draw.Refresh();
            }
        }
    }
}
