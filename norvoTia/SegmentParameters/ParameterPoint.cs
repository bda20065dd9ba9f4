/*
 * Pairs a double parameter along a line with its 3D position. SegmentPair holds two of these to
 * compare the ends of a segment.
 */
using System.Windows.Forms;
using System.Numerics;
using Mathematics.RationalNumbers;
using norvoTia.Utility;
using norvoTia.Objects.Solid;
using norvoTia.sdGeometry;
namespace SegmentParameters
{
    internal class ParameterPoint
    {
        
        public double Parameter;
     
        public Point3D Position = new Point3D();

        internal ParameterPoint()
        {
        }
    }

}
