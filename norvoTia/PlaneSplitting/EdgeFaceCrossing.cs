/*
 * Turns one edge segment that crosses a cutting face into a contour node at the point where the
 * segment meets the face's plane. The constructor only stores the faces, the edge pointer and the
 * endpoints. Each method then computes the crossing point, wraps it in a new vertex, and either
 * stores the node in Event or appends it to a list. CreateEventFromRecords and AddRecordEvent
 * share a list of SegmentRecord, so a segment on an already-recorded line can reuse the point
 * found earlier.
 */
using System.Collections.Generic;

using System.Windows.Forms;
using System.Numerics;
using Mathematics.RationalNumbers;
using norvoTia.Utility;
using norvoTia.Objects.Solid;
using norvoTia.sdGeometry;
/// <summary>
/// 这是一个干涉数据单位，当两个面的关系是干涉时，生成两个对面的干涉界.
/// </summary>
namespace PlaneSplitting
{
    internal class EdgeFaceCrossing
    {
        
        internal IntersectionEvents.ContourNode Event;
        
        private Point3DRat start;
        
        private Point3DRat end;
        
        private sd3dFace sourceFace;
        
        private sd3dFace cuttingFace;
      
        private sd3dEdgePointer edgePointer;
        
        internal EdgeFaceCrossing(sd3dFace sourceFace, sd3dFace cuttingFace, sd3dEdgePointer edgePointer, Point3DRat start, Point3DRat end)
        {
            this.sourceFace = sourceFace;
            this.cuttingFace = cuttingFace;
            this.start = start;
            this.end = end;
            this.edgePointer = edgePointer;
        }


        
        /// <summary>
        /// The point is taken from the cutting face's rational plane Plane2. The new vertex is
        /// passed as both vertex arguments of the node.
        /// </summary>
        internal void CreateIntersectionEvent()
        {
            Point3DRat point = this.cuttingFace.Plane2.intersectPoint(this.start, this.end);
            sd3dVertex vertex = new sd3dVertex(point, null);
            this.Event = new IntersectionEvents.ContourNode(this.sourceFace, this.cuttingFace, this.edgePointer, vertex, 1, false, 0, vertex);
        }

        
        /// <summary>
        /// Searches for a record with the same reduced direction that shares this segment's start
        /// or its end, and the first match supplies the point. For example, a record A→B and this
        /// segment A→C in the same direction reuse the record's point. Without a match, the point
        /// is computed from Plane2.
        /// </summary>
        internal void CreateEventFromRecords(List<IntersectionRecords.SegmentRecord> records)
        {
            Point3DRat point = new Point3DRat((Rational)0, (Rational)0, (Rational)0);
            bool flag = false;
            Point3DRat direction = this.end - this.start;
            direction.ReduceVectorSize();
            for (int i = 0; i < records.Count; i++)
            {
                if (records[i].Direction.Equal(direction))
                {
                    if (records[i].Start.Equal(this.start) || records[i].End.Equal(this.end))
                    {
                        flag = true;
                        point = records[i].Intersection;
                        break;
                    }
                }
            }
            if (!flag)
            {
                point = this.cuttingFace.Plane2.intersectPoint(this.start, this.end);
            }
            sd3dVertex vertex = new sd3dVertex(point, null);
            this.Event = new IntersectionEvents.ContourNode(this.sourceFace, this.cuttingFace, this.edgePointer, vertex, 1, false, 0, vertex);
        }
        
        
        /// <summary>
        /// Computes the point as CreateIntersectionEvent does, and also records the segment so
        /// later calls to CreateEventFromRecords can find it.
        /// </summary>
        internal void AddRecordEvent(List<IntersectionRecords.SegmentRecord> records)
        {
                Point3DRat point = this.cuttingFace.Plane2.intersectPoint(this.start, this.end);
                records.Add(new IntersectionRecords.SegmentRecord(this.start, this.end, point));
                sd3dVertex vertex = new sd3dVertex(point, null);
                this.Event = new IntersectionEvents.ContourNode(this.sourceFace, this.cuttingFace, this.edgePointer, vertex, 1, false, 0, vertex);
        }

        
        /// <summary>
        /// Appends the node to nodes and leaves Event unchanged.
        /// </summary>
        internal void AddIntersectionEvent(List<IntersectionEvents.ContourNode> nodes)
        {
                Point3DRat point = this.cuttingFace.Plane2.intersectPoint(this.start, this.end);
                sd3dVertex vertex = new sd3dVertex(point, null);
                nodes.Add(new IntersectionEvents.ContourNode(this.sourceFace, this.cuttingFace, this.edgePointer, vertex, 1, false, 0, vertex));
        }
        /// <summary>
        /// Works in double precision against any given plane. A segment shorter than 1e-7 returns
        /// false and adds no node. Otherwise the double intersection point is converted back to
        /// rational, and a node is appended.
        /// </summary>
        internal bool TryIntersectPlane(List<IntersectionEvents.ContourNode> nodes, norvoTia.sdGeometry.sdPlane plane)
        {
            if (this.start.To3D.Distance(this.end.To3D) < 0.0000001)
            {
                return false;
            }
            norvoTia.sdGeometry.Point3D point = plane.intersectPoint(this.start.To3D, this.end.To3D);
            norvoTia.Objects.Solid.sd3dVertex vertex = new sd3dVertex(point.To3DRat, null);
            nodes.Add(new IntersectionEvents.ContourNode(this.sourceFace, this.cuttingFace, this.edgePointer, vertex, 1, false, 0, vertex));
            return true;
        }
    }
}
