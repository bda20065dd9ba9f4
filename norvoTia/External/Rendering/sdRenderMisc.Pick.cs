using norvoTia.sdGeometry;

namespace norvoTia.External.Rendering
{
    public partial class sdRenderMisc
    {
        /// <summary>
        /// True when the pick box, moved by pos, shows at least partly in the current viewport:
        /// its eight corners are taken to window coordinates and the rectangle they span is tested
        /// against the viewport. An empty box never shows.
        /// </summary>
        public bool IsInBox(Point3D pos, sdPickBox pb)
        {
            if (pb == null || pb.IsEmpty)
                return false;
            int[] viewport = new int[4];
            _render.GetViewport(viewport);
            double left = double.MaxValue, bottom = double.MaxValue;
            double right = -double.MaxValue, top = -double.MaxValue;
            for (int i = 0; i < 8; i++)
            {
                Point3D corner = new Point3D((i & 1) == 0 ? pb.min.x : pb.max.x, (i & 2) == 0 ? pb.min.y : pb.max.y, (i & 4) == 0 ? pb.min.z : pb.max.z) + pos;
                // The matrices are read back once, for the first corner; the rest reuse them.
                Point3D w = _render.GetWindowPoint(corner, i == 0);
                if (w.x < left) left = w.x;
                if (w.x > right) right = w.x;
                if (w.y < bottom) bottom = w.y;
                if (w.y > top) top = w.y;
            }
            return right >= viewport[0] && left <= viewport[0] + viewport[2] && top >= viewport[1] && bottom <= viewport[1] + viewport[3];
        }
    }
}
