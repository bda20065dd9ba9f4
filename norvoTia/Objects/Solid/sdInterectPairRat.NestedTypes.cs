/*
 * These are nested helpers of sdInterectPairRat used while computing where two faces interfere
 * along the cutting line. SplitEdgeAtIntersection replaces an edge at an intersection vertex with
 * two new edges, which it registers in the other face's solid and faces. ParallelPointNormalizer
 * and EdgeStateWorker each expose a method that takes an index m and writes one entry into a
 * shared list or dictionary. Their fields must be set before that method is called. Candidate
 * checks whether the cutting line passes into a vertex's corner and appends contour nodes.
 * AngleSortedPoint carries points together with an origin.
 */
using System;
using System.Collections.Generic;

using System.Windows.Forms;
using System.Drawing;
using System.Numerics;
using Mathematics.RationalNumbers;

using norvoTia.Utility;
using norvoTia.Objects.Solid;
using norvoTia.sdGeometry;

/// <summary>
/// 这是一个实体干涉单位。有两个面生成。
/// </summary>
/// 
namespace norvoTia.Objects.Solid
{
    public partial class sdInterectPairRat
    {

        #region 工具方法：计算两个面的干涉线路
        #region 方法一：判断线关系，应用于计算干涉线.

        /// <summary>
        /// Splits the edge of node.EdgePointer at node.Vertex. It creates the halves
        /// Vertices[0]→vertex and vertex→Vertices[1], which inherit the old edge's index and flags,
        /// are marked fresh, and are linked to the pointer's faces. The pointer is then detached,
        /// and ReplaceEndpoint is called with the vertex on the edge it returns.
        /// </summary>
        private void SplitEdgeAtIntersection(IntersectionEvents.ContourNode node)
        {
            sd3dEdge firstEdge = new sd3dEdge(node.EdgePointer.GetEdge().Vertices[0], node.Vertex);
            // The split vertex is marked as an intersection point and becomes flagged if the edge
            // it splits was flagged.
            node.Vertex.Intersect = true;
            if (node.EdgePointer.GetEdge().Flagged)
            {
                node.Vertex.IsFlagged = true;
            }
            sd3dEdge secondEdge = new sd3dEdge(node.Vertex, node.EdgePointer.GetEdge().Vertices[1]);
            firstEdge.Index = node.EdgePointer.GetEdge().Index;
            secondEdge.Index = node.EdgePointer.GetEdge().Index;
            firstEdge.IsFresh = true;
            secondEdge.IsFresh = true;
            node.EdgePointer.GetEdge().CopyFlagTo(firstEdge);
            node.EdgePointer.GetEdge().CopyFlagTo(secondEdge);
            // The halves and the vertex are added to the solid that owns the other face. If that
            // face has no owner solid, they are still linked to faces below but are not added to
            // any solid's lists.
            sd3dSolid solid = node.OtherFace.OwnerSolid;
            if (solid != null)
            {
                solid.Edges.Add(firstEdge);
                solid.Edges.Add(secondEdge);
                solid.Vertices.Add(node.Vertex);
            }
            node.EdgePointer.LinkEdgeToFaces(firstEdge);
            node.EdgePointer.LinkEdgeToFaces(secondEdge);
            // Only the first half whose intersect equals 1 is passed to SetEdgeIntersect on the
            // other face. If both halves equal 1, the second is not passed.
            if (firstEdge.intersect == 1)
            {
                node.OtherFace.SetEdgeIntersect(firstEdge, 1);
            }
            else if (secondEdge.intersect == 1)
            {
                node.OtherFace.SetEdgeIntersect(secondEdge, 1);
            }
            node.EdgePointer.DetachEdge();
            node.EdgePointer.GetEdge().ReplaceEndpoint(node.Vertex);
            // In the degenerate case with node kind 1, the non-normalized parameters of the edge's
            // second vertex and of the split vertex on the cutting line decide which end was
            // replaced. For example, an end parameter of 5 against a split parameter of 3 selects
            // Vertices[0]. Otherwise Vertices[1] is selected.
            if (IsDegenerate && node.Kind == 1)
            {
                Mathematics.RationalNumbers.Rational endParameter = cuttingLine.GetIposNonNormalize(node.EdgePointer.GetEdge().Vertices[1].rationalPoint);
                Mathematics.RationalNumbers.Rational splitParameter = cuttingLine.GetIposNonNormalize(node.Vertex.rationalPoint);
                sd3dVertex replacedVertex = null;
                if (endParameter > splitParameter)
                {
                    var lastPointer = node.OtherFace.EdgePointers2[node.OtherFace.EdgePointers2.Count - 1];
                    replacedVertex = node.EdgePointer.GetEdge().Vertices[0];
                }
                else
                {
                    var previousPointer = node.OtherFace.EdgePointers2[node.OtherFace.EdgePointers2.Count - 1 - 1];
                    replacedVertex = node.EdgePointer.GetEdge().Vertices[1];
                }
                //The next step is to adjust the sort results of other segments.
                sd3dEdgePointer edgePointer = node.EdgePointer;
                // Any linked node on the same edge pointer that still refers to the replaced
                // vertex is moved onto the split vertex and takes its parameter. A later ordering
                // by Parameter then sees the split point instead of the old end.
                for (int i = 0; i < node.LinkCount; i++)
                {
                    if (edgePointer == node.Links[i].EdgePointer && node.Links[i].Vertex == replacedVertex)
                    {
                        node.Links[i].Vertex = node.Vertex;

                        node.Links[i].Parameter = splitParameter;
                    }
                }
            }

        }
        #endregion

        sealed private class ParallelPointNormalizer
        {
            public List<IntersectionEvents.ContourNode> parallelPts;

            public sdInterectPairRat Owner;

            /// <summary>
            /// Sets the node at index m to its non-normalized position along the owner's cutting
            /// line. Owner and parallelPts must both be set first.
            /// </summary>
            public void NormalizeParameter(int m)
            {
                this.parallelPts[m].Parameter = this.Owner.cuttingLine.GetIposNonNormalize(this.parallelPts[m].Vertex.rationalPoint);
            }
        }

        sealed private class EdgeStateWorker
        {
            public sd3dFace InterFace;
            public norvoTia.Utility.sdBox Box;
            public List<sd3dEdgePointer> temp;
            public Dictionary<sd3dEdgePointer, int> edgeSts;

            /// <summary>
            /// Stores a classification for the edge at index m. The value is -1 if InterFace
            /// already contains the edge. Otherwise it is the face's ClassifyPoint result for the
            /// edge midpoint, but only when that midpoint lies in Box within 0.0001. An edge
            /// outside the box gets no entry at all.
            /// </summary>
            public void ClassifyEdge(int m)
            {
                #region 进行边切分的事情
                sd3dEdgePointer edgePointer = this.temp[m];
                sd3dEdge edge = edgePointer.GetEdge();
                int j;
                
                if (InterFace.IsEdgeExist(edge))
                {
                    j = -1;
                    this.edgeSts[edgePointer] = j;
                }
                else
                {
                    norvoTia.sdGeometry.Point3DRat midPoint = edge.Vertices[0].rationalPoint.midPoint(edge.Vertices[1].rationalPoint);
                    if (this.Box.IsInBox(midPoint.To3D, 0.0001))
                    {
                        j = InterFace.Intersections.ClassifyPoint(midPoint);
                        this.edgeSts[edgePointer] = j;
                    }
                }
                #endregion
            }
        }

        /// <summary>
        /// Holds a vertex's corner as Corners[0..2], along with the two faces and the edge pointer
        /// it belongs to. It tests whether the cutting line enters the region enclosed by that
        /// corner.
        /// </summary>
        sealed private class Candidate
        {
            internal List<sd3dVertex> Vertices;
            internal Point3DRat[] Corners;

            private sdInterectPairRat Owner;

            // Fields
            private sd3dFace FaceA;
            private sd3dFace FaceB;
            private Point3DRat Point;
            private sd3dVertex Vertex;
            private sd3dEdgePointer EdgePointer;

            internal Candidate(List<sd3dVertex> vertices, Point3DRat[] corners, sdInterectPairRat owner, sd3dFace faceB, sd3dFace faceA, Point3DRat point, sd3dVertex vertex, sd3dEdgePointer edgePointer)
            {
                this.Vertices = new List<sd3dVertex>();
                this.Corners = new Point3DRat[5];
                this.Vertices.AddRange(vertices);
                // Corners keeps the caller's array, so the writes to Corners[3] and Corners[4]
                // below are visible to the caller.
                this.Corners = corners;
                this.Owner = owner;
                this.FaceB = faceB;
                this.FaceA = faceA;
                this.Point = point;
                this.Vertex = vertex;
                this.EdgePointer = edgePointer;
            }
            // Methods
            internal void CollectIntersections(List<IntersectionEvents.ContourNode> nodes)
            {
                // The cutting line's endpoints are stored in Corners[3] and Corners[4] so that all
                // five points are transformed into FaceB's local coordinates together.
                // BuildCoordinateSystem must run before InverseMatrix is used.
                this.Owner.ComputeRationalLine();
                this.Corners[3] = this.Owner.cuttingLine.Start;
                this.Corners[4] = this.Owner.cuttingLine.End;
                this.FaceB.BuildCoordinateSystem();
                this.FaceB.InverseMatrix.TransFormPts(this.Corners);
                Point3DRat firstVector = norvoTia.sdGeometry.sdMath.Vector(this.Corners[0], this.Corners[1]);
                Point3DRat secondVector = norvoTia.sdGeometry.sdMath.Vector(this.Corners[2], this.Corners[1]);
                Point3DRat lineVector = norvoTia.sdGeometry.sdMath.Vector(this.Corners[4], this.Corners[3]);
                // The line vector is tested both as computed and inverted against the two corner
                // sides built around Corners[1]. When both results are 2, no node is added.
                int relate = sdInterectPairRat.SplitEnclosingArea(firstVector, secondVector, lineVector);
                Point3DRat inverseVector = lineVector.InverseVec();
                int relate2 = sdInterectPairRat.SplitEnclosingArea(firstVector, secondVector, inverseVector);
                if (relate == 2 && relate2 == 2)
                {
                    return;
                }

                // The two checks are independent. Each direction that yields 1 marks the vertex as
                // an intersection and appends a node, so both checks can append a node.
                if (relate == 1)
                {
                    this.Vertex.Intersect = true;
                    nodes.Add(new IntersectionEvents.ContourNode(this.FaceB, this.FaceA, this.EdgePointer, this.Vertex, 0,
                        true, 0, this.Vertex));
                }
                if (relate2 == 1)
                {
                    this.Vertex.Intersect = true;
                    nodes.Add(new IntersectionEvents.ContourNode(this.FaceB, this.FaceA, this.EdgePointer, this.Vertex, 0,
                        true, 0, this.Vertex));
                }
            }
        }
       
        
        /// <summary>
        /// A plain container of points, an origin and a double offset. It performs no sorting
        /// itself.
        /// </summary>
        internal class AngleSortedPoint
        {
            
            public List<Point3DRat> Points = new List<Point3DRat>();

           
            public Point3DRat Origin = new Point3DRat();

    
            public double Offset ;
        }

        #endregion
    }

}
