/*
 * Stores one edge segment, the point where it meets a cutting plane, and the segment's direction.
 * EdgeFaceCrossing compares these fields to find an earlier record for a segment on the same line
 * and reuse its intersection point.
 */
using System.Windows.Forms;
using System.Numerics;
using Mathematics.RationalNumbers;
using norvoTia.Utility;
using norvoTia.Objects.Solid;
using norvoTia.sdGeometry;
namespace IntersectionRecords
{
    internal class SegmentRecord
    {
        
        public Point3DRat Start;
        
        public Point3DRat End;
       public Point3DRat Direction;
      
        public Point3DRat Intersection;
        public SegmentRecord(Point3DRat start, Point3DRat end, Point3DRat intersection)
        {
            this.Start = start;
            this.End = end;
            this.Direction = this.End - this.Start;
            this.Intersection = intersection;
            // The direction is reduced the same way EdgeFaceCrossing reduces its own direction, so
            // the Equal check there can match segments of different lengths.
            this.Direction.ReduceVectorSize();
        }
    }

}
