/*
 * Holds a face's boundary as one outline polygon plus hole polygons and classifies points against
 * them. LoadFromFace fills the polygons from a face's edge loops or from its vertex list, and
 * TransformPoints moves them by a matrix. The Classify methods combine the LocatePoint results of
 * the outline and the holes, each returning 1, 0 or -1. Clear empties both and resets Loaded.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using Mathematics.RationalNumbers;

using norvoTia.sdGeometry;
using norvoTia.Objects.Solid;
using PolygonPoints;

namespace Support
{
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    internal class FaceRegion
        //----------------------------------------
        //CLASS FaceRegion
        //----------------------------------------
        //This class stores the outline and the
        //holes of a single 3d Face of a solid
        //model for point classification.
        //----------------------------------------
    {
        //-------------------------------
        // Variables
        //-------------------------------
        internal bool Loaded;
        internal PolygonPointBuffer Outline;

        /// <summary>
        /// One polygon per hole, in the order the face reported them.
        /// </summary>
        internal List<PolygonPointBuffer> Holes;

        /// <summary>
        /// Passed to every LocatePoint call, for the outline and for each hole.
        /// </summary>
        internal bool IncludeBoundary;
        /// <summary>
        /// Total points copied by the last LoadFromFace, outline and holes together.
        /// </summary>
        internal int LoadedVertexCount;

        internal FaceRegion()
        {
            Outline = new PolygonPointBuffer();
            Holes = new List<PolygonPointBuffer>();
            Loaded = false;
            Outline.PointCount = 0;
            Outline.Points = null;
        }

        static FaceRegion()
        {
            LicenseManager.Validate(typeof(FaceRegion));
        }

        //===========================================
        // Functions
        //===========================================
        internal void Reset()
        //--------------------------------
        //Reset FaceRegion
        //--------------------------------
        {
            Clear();
        }

        internal int ClassifyPoint(Point3DRat _Point)
        //--------------------------------
        //Classifies a point against the
        //outline and all holes
        //--------------------------------
        {
            // A result of 0 or -1 from the outline is returned at once, so the holes are checked
            // only for points inside the outline.
            int result = Outline.LocatePoint(_Point, IncludeBoundary);

            if (result == 0)
            {
                return 0;
            }

            if (result == -1)
            {
                return -1;
            }

            for (int i = 0; i < Holes.Count; i++)
            {
                result = Holes[i].LocatePoint(_Point, IncludeBoundary);

                // Inside a hole counts as outside the face, so 0 is returned.
                if (result == 1)
                {
                    return 0;
                }

                if (result == -1)
                {
                    return -1;
                }
            }

            // Inside the outline and in no hole.
            return 1;
        }

        internal bool CrossesOutline(Line2DRat _Line)
        //--------------------------------
        //Checks whether the line crosses
        //an edge of the outline
        //--------------------------------
        {
            Point2DRat IP = default(Point2DRat);
            Rational T = (Rational)0;
            Rational U = (Rational)0;

            for (int i = 0; i < Outline.PointCount; i++)
            {
                // The modulo closes the polygon: with 4 points, edge 3 runs from point 3 back to
                // point 0. With no points the loop is skipped and false is returned.
                Line2DRat Edge = new Line2DRat(Outline.Points[i], Outline.Points[(i + 1) % Outline.PointCount]);
                _Line.LineIntersectionAtAny(Edge, ref IP, ref T, ref U, false);

                // Hits within 0.00001 of either end of the given line do not count, while hits
                // anywhere on the edge, ends included, do.
                if (T > (Rational)0.00001m && T < (Rational)0.99999m && U >= (Rational)0 && U <= (Rational)1)
                {
                    return true;
                }
            }

            return false;
        }

        internal int ClassifyAgainstOutline(Point3DRat _Point)
        {
            // Same as ClassifyPoint but ignores the holes.
            int result = Outline.LocatePoint(_Point, IncludeBoundary);

            if (result == 0)
            {
                return 0;
            }

            if (result == -1)
            {
                return -1;
            }

            return 1;
        }

        internal int ClassifyAgainstHoles(Point3DRat _Point)
        {
            int result;

            for (int i = 0; i < Holes.Count; i++)
            {
                result = Holes[i].LocatePoint(_Point, IncludeBoundary);

                // Unlike ClassifyPoint, a hole result of 0 is returned as 0 and a result of 1 goes
                // on to the next hole. With no holes the result is 1.
                if (result == 0)
                {
                    return 0;
                }

                if (result == -1)
                {
                    return -1;
                }
            }

            return 1;
        }

        //--------------------------------------
        // TRANSFORMED VECTORS
        //--------------------------------------
        internal void TransformPoints(sdMatrixRat _Matrix)
        {
            // The outline and each hole array are passed to the same matrix.
            _Matrix.TransFormPts(Outline.Points);

            for (int i = 0; i < Holes.Count; i++)
            {
                _Matrix.TransFormPts(Holes[i].Points);
            }
        }

        internal void Clear()
        {
            Loaded = false;
            Outline.Clear();
            Holes.Clear();
        }

        internal void LoadFromFace(sd3dFace _Face)
        //--------------------------------
        //Loads the outline and the holes
        //from a 3d Face
        //--------------------------------
        {
            // A loaded region is cleared first, so holes from an earlier face do not pile up.
            if (Outline.PointCount != 0)
            {
                Clear();
            }

            Loaded = true;
            int count = 0;

            // A face with display loops supplies its points as the first vertex of each outline
            // edge and each hole edge, in edge order.
            if (_Face.DisplayFaceList.Count > 0)
            {
                List<sd3dEdgePointer> edges = new List<sd3dEdgePointer>();
                List<List<sd3dEdgePointer>> holeEdges = new List<List<sd3dEdgePointer>>();

                _Face.CollectEdgesAndHoles(edges, holeEdges);
                Outline.Allocate(edges.Count);
                LoadedVertexCount = 0;

                // An exception during the copy stops it, and count then holds only the points
                // copied before the failure.
                try
                {
                    for (int i = 0; i < Outline.PointCount; i++)
                    {
                        Outline.Points[i] = edges[i].FirstVertex().rationalPoint;
                        count++;
                    }
                }
                catch (Exception)
                {
                }

                for (int j = 0; j < holeEdges.Count; j++)
                {
                    PolygonPointBuffer hole = new PolygonPointBuffer();
                    hole.Allocate(holeEdges[j].Count);

                    for (int k = 0; k < hole.PointCount; k++)
                    {
                        hole.Points[k] = holeEdges[j][k].FirstVertex().rationalPoint;
                        count++;
                    }

                    Holes.Add(hole);
                }
            }
            else
            {
                // Without display loops the outline is the face's vertex list, and no holes are
                // added.
                Outline.Allocate(_Face.VertexList.Count);
                LoadedVertexCount = 0;

                for (int i = 0; i < Outline.PointCount; i++)
                {
                    Outline.Points[i] = _Face.VertexList[i].rationalPoint;
                    count++;
                }
            }

            // Example: a 4-edge outline with one 3-edge hole gives 7.
            LoadedVertexCount = count;
        }
    }
}
