/*
 * Collects three clicked points and passes them to the active viewport's SetUCS, then resets for a
 * new set. Moving the mouse turns object snap on; completing the set or pressing Escape turns it
 * off and resets the count.
 */
using System.ComponentModel;
using norvoTia.External.Rendering;
using norvoTia.Main;
using norvoTia.sdGeometry;
using norvoTia.Tools;
using norvoTia.View;
using Licensing3;

namespace DrawingTools
{
    [LicenseProvider(typeof(LicenseKeyProvider))]
    internal class UcsThreePointTool : sdTool
    {
        /// <summary>
        /// Points collected so far, which is also the index of the next free slot in points; it is
        /// reset to 0 before it can reach 3.
        /// </summary>
        private int pointCount;
        private Point3D[] points;

        static UcsThreePointTool()
        {
            // Runs once per type before first use; LicenseManager.Validate throws if no valid
            // license is granted.
            LicenseManager.Validate(typeof(UcsThreePointTool));
        }

        public UcsThreePointTool()
        {
            points = new Point3D[3];
        }

        public override void KeyDown(sdDrawArea drawArea, sdKeyEventArgs e)
        {
            if (e.KeyValue == (int)System.Windows.Forms.Keys.Escape)
            {
                drawArea.ObjectSnap = false;
                pointCount = 0;
                Initialize(drawArea);
            }
        }

        public override void OnMouseDown(sdDrawArea drawArea, sdMouseEventArgs e)
        {
            Point2D point2D = new Point2D(e.X, e.Y);
            // A nonzero snap type takes the snapped world point instead of mapping the cursor
            // position.
            if (drawArea.Osnap.SnapType != 0)
            {
                points[pointCount] = drawArea.Osnap.WorldPoint;
            }
            else
            {
                points[pointCount] = drawArea.GetMapPoint(point2D);
            }

            pointCount++;
            // On the third click the array is full, so it goes to SetUCS and the count restarts.
            if (pointCount >= 3)
            {
                drawArea.ObjectSnap = false;
                sdViewport currentViewport = drawArea.GetActiveViewport();
                currentViewport.SetUCS(points);
                drawArea.Refresh();
                pointCount = 0;
                Initialize(drawArea);
                InitializeDrawing(drawArea);
            }
        }

        public override void OnMouseMove(sdDrawArea drawArea, sdMouseEventArgs e)
        {
            drawArea.ObjectSnap = true;
        }

        public override void OnMouseUp(sdDrawArea drawArea, sdMouseEventArgs e)
        {
        }
    }
}
