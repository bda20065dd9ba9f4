using norvoTia.sdGeometry;
using norvoTia.Utility;

namespace norvoTia.External.Rendering
{
    /// <summary>
    /// A box that grows around the points and boxes added to it, used as the pick extent of
    /// something drawn outside the entity list.
    /// </summary>
    public class sdPickBox : sdBox
    {
        /// <summary>
        /// Number of points taken in since the last Clear, Initiate or Reset; while it is 0 the box
        /// is empty and the next point sets both corners.
        /// </summary>
        int count;

        /// <summary>
        /// Empties the box and puts both corners back at the origin.
        /// </summary>
        public void Clear()
        {
            count = 0;
            min = new Point3D(0, 0, 0);
            max = new Point3D(0, 0, 0);
        }

        /// <summary>
        /// Opens the box for growing: the corners are turned inside out (min at +MaxValue, max at
        /// -MaxValue) so that any added point lies outside and widens it.
        /// </summary>
        public void Initiate()
        {
            count = 0;
            min = new Point3D(double.MaxValue, double.MaxValue, double.MaxValue);
            max = new Point3D(-double.MaxValue, -double.MaxValue, -double.MaxValue);
        }

        /// <summary>
        /// Drops the points taken in so far; the box grows again from the next added point.
        /// </summary>
        public void Reset()
        {
            Initiate();
        }

        internal bool IsEmpty
        {
            get { return count == 0; }
        }

        public void AddPoint(Point3D p)
        {
            if (count == 0)
            {
                min = p;
                max = p;
            }
            else
            {
                min = Point3D.GetMin(min, p);
                max = Point3D.GetMax(max, p);
            }
            count++;
        }

        public void AddBox(sdBox box)
        {
            AddPoint(box.min);
            AddPoint(box.max);
        }
    }
}
