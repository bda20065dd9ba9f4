using System;

namespace norvoTia.sdGeometry {
    public partial class Point2DList {

        /// <summary>
        /// Turns the points in place by angle (radians, counter-clockwise) about the centre of the
        /// range min..max and maps the bounds of the turned range back onto the range, so what lay
        /// in the range stays in it. The map does not depend on the points, so lists moved with the
        /// same range keep their places relative to each other. A quarter turn of the range
        /// (0,0)..(200,400) sends (0,0) to (200,0) and (200,0) to (200,400).
        /// </summary>
        public void MoveToRange(Point2D min, Point2D max, double angle) {
            double cx = (min.x + max.x) / 2, cy = (min.y + max.y) / 2;
            double cos = Math.Cos(angle), sin = Math.Sin(angle);
            double w = max.x - min.x, h = max.y - min.y;
            // Half sizes of the bounds of the range turned about its centre.
            double hw = (Math.Abs(w * cos) + Math.Abs(h * sin)) / 2;
            double hh = (Math.Abs(w * sin) + Math.Abs(h * cos)) / 2;
            double sx = hw == 0 ? 1 : (w / 2) / hw;
            double sy = hh == 0 ? 1 : (h / 2) / hh;
            for (int i = 0; i < Count; i++) {
                Point2D p = this[i];
                double dx = p.x - cx, dy = p.y - cy;
                this[i] = new Point2D(cx + (dx * cos - dy * sin) * sx, cy + (dx * sin + dy * cos) * sy);
            }
        }
    }
}
