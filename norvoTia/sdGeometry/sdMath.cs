namespace norvoTia.sdGeometry
{
    using Drawing.Clipping;
    using Mathematics.RationalNumbers;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using Transforms;

    /// <summary>
    /// The static constructor runs the license check before it sets the two tolerances, so a failed
    /// check leaves every member of this class unusable.
    /// </summary>
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    public abstract class sdMath
    {
        /// <summary>
        /// Largest distance, in drawing units, that a point may lie off a plane and still count as
        /// in it. The static constructor sets it to 1E-08 and both IsInTheSamePlane overloads read
        /// it.
        /// </summary>
        public static decimal gPlaneDistTol;
        /// <summary>
        /// Denominators smaller than this (1E-10 by default) count as zero, and SafeRatio and
        /// SafeDivideEx then return the sentinel 100 instead of dividing.
        /// </summary>
        public static decimal gPointDis;

        /// <summary>
        /// Takes the first three columns of a 4x4 or larger matrix as the X, Y and Z axis
        /// directions and scales each to unit length, so any scale in the matrix is dropped.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void MatrixColumnsToNormalizedVectors(double[,] matrix, ref Point3D xAxis, ref Point3D yAxis, ref Point3D zAxis)
        {
            xAxis = new Point3D(matrix[0, 0], matrix[1, 0], matrix[2, 0]);
            yAxis = new Point3D(matrix[0, 1], matrix[1, 1], matrix[2, 1]);
            zAxis = new Point3D(matrix[0, 2], matrix[1, 2], matrix[2, 2]);
            xAxis.Normalize();
            yAxis.Normalize();
            zAxis.Normalize();
        }

        /// <summary>
        /// Reports the length of each of the first three matrix columns, which is the scale along
        /// that axis. A column (2, 0, 0) gives scale.x = 2.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void MatrixColumnMagnitudes(double[,] matrix, ref Point3D scale)
        {
            Point3D xColumn = new Point3D(matrix[0, 0], matrix[1, 0], matrix[2, 0]);
            Point3D yColumn = new Point3D(matrix[0, 1], matrix[1, 1], matrix[2, 1]);
            Point3D zColumn = new Point3D(matrix[0, 2], matrix[1, 2], matrix[2, 2]);
            scale.x = Magnitude(xColumn);
            scale.y = Magnitude(yColumn);
            scale.z = Magnitude(zColumn);
        }

        /// <summary>
        /// Same column extraction as MatrixColumnsToNormalizedVectors, but without normalizing, so
        /// the column lengths (the scale) are kept.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void MatrixColumnsToPoints(double[,] matrix, ref Point3D xAxis, ref Point3D yAxis, ref Point3D zAxis)
        {
            xAxis = new Point3D(matrix[0, 0], matrix[1, 0], matrix[2, 0]);
            yAxis = new Point3D(matrix[0, 1], matrix[1, 1], matrix[2, 1]);
            zAxis = new Point3D(matrix[0, 2], matrix[1, 2], matrix[2, 2]);
        }

        /// <summary>
        /// Builds an object coordinate system from an extrusion normal using the DXF arbitrary axis
        /// rule. The X axis comes from a world axis crossed with N, Y = N x X, and Z = N.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void GetMatrixDxf(Point3D N, sdMatrix MatrixForm)
        {
            Point3D worldY = new Point3D(0.0, 1.0, 0.0);
            Point3D worldZ = new Point3D(0.0, 0.0, 1.0);
            Point3D yAxis = new Point3D(0.0, 1.0, 0.0);
            Point3D xAxis = new Point3D(1.0, 0.0, 0.0);
            N.Normalize();
            // 1/64. When both |N.x| and |N.y| are below it, N is within about 0.9 degrees of the Z
            // axis. Crossing world Z with N would then give a vector close to zero, so world Y is
            // used as the helper axis instead.
            double axisThreshold = 0.015625;
            if ((Math.Abs(N.x) < axisThreshold) && (Math.Abs(N.y) < axisThreshold))
            {
                xAxis.crossProd(worldY, N);
            }
            else
            {
                xAxis.crossProd(worldZ, N);
            }
            // Y completes the right-handed frame. crossProd normalizes its result, so the X and Y
            // columns have unit length.
            yAxis.crossProd(N, xAxis);
            MatrixForm.SetMatrix(xAxis, yAxis, N);
        }

        /// <summary>
        /// Frame with N as Z and Ax as X. Ax is only normalized, not made perpendicular to N, so
        /// the result is orthonormal only if the caller passes an Ax that is already perpendicular
        /// to N.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void GetMatrixAx(Point3D N, Point3D Ax, sdMatrix MatrixForm)
        {
            Point3D v = new Point3D(0.0, 0.0, 0.0);
            N.Normalize();
            Ax.Normalize();
            // Y = N x Ax, so for N = (0,0,1) and Ax = (1,0,0) the Y column is (0,1,0).
            v.crossProd(N, Ax);
            v.Normalize();
            MatrixForm.SetMatrix(Ax, v, N);
        }

        /// <summary>
        /// Frame with N as Z and Ay as Y. X = Ay x N, which for Ay = (0,1,0) and N = (0,0,1) gives
        /// (1,0,0). Ay must already be perpendicular to N.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void GetMatrixAy(Point3D N, Point3D Ay, sdMatrix MatrixForm)
        {
            Point3D v = new Point3D(0.0, 0.0, 0.0);
            N.Normalize();
            Ay.Normalize();
            v.crossProd(Ay, N);
            v.Normalize();
            MatrixForm.SetMatrix(v, Ay, N);
        }

        /// <summary>
        /// Exact rational version of the Y-and-normal frame. No normalization is done, so the
        /// columns keep the lengths of the inputs and X's length is |yAxis|*|normal|*sin of the
        /// angle between them.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void BuildRationalMatrixFromVectors(Point3DRat normal, Point3DRat yAxis, sdMatrixRat matrix)
        {
            Point3DRat xAxis = new Point3DRat((Rational)0, (Rational)0, (Rational)0);
            xAxis.crossProd(yAxis, normal);
            matrix.SetMatrix(xAxis, yAxis, normal);
        }

        /// <summary>
        /// Frame from given X and Y directions, with Z = Ax x Ay. Ax and Ay are not orthogonalized
        /// against each other.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void GetMatrixAxAy(Point3D Ax, Point3D Ay, sdMatrix MatrixForm)
        {
            Point3D v = new Point3D(0.0, 0.0, 0.0);
            Ax.Normalize();
            Ay.Normalize();
            v.crossProd(Ax, Ay);
            v.Normalize();
            MatrixForm.SetMatrix(Ax, Ay, v);
        }

        /// <summary>
        /// True only when the two ends of the segment lie strictly on opposite sides of the plane
        /// of the first three points. An end lying exactly on the plane gives a product of 0 and so
        /// reports no crossing. offset receives D of the plane equation N.P + D = 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool AreEndpointsOnOppositeSides(Point3D[] plane, Point3D[] line, ref double offset)
        {
            double startDistance = 0.0, endDistance = 0.0;
            Point3D N = Normal(plane);
            offset = PlaneOffset(N, plane[0]);
            // Signed distance of each end from the plane. Normal returns a unit vector, so the
            // value is in drawing units.
            startDistance = (((N.X * line[0].X) + (N.Y * line[0].Y)) + (N.Z * line[0].Z)) + offset;
            endDistance = (((N.X * line[1].X) + (N.Y * line[1].Y)) + (N.Z * line[1].Z)) + offset;
            // A negative product means the signs differ. NaN, which comes from a degenerate plane,
            // also gives false.
            return !((startDistance * endDistance) >= 0.0);
        }

        /// <summary>
        /// Same test as AreEndpointsOnOppositeSides, but also returns the unit plane normal so
        /// callers can go straight to LinePlaneIntersectionPoint.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool AreEndpointsOnOppositeSidesWithNormal(Point3D[] plane, Point3D[] line, ref Point3D normal, ref double offset)
        {
            double startDistance = 0.0, endDistance = 0.0;
            normal = Normal(plane);
            offset = PlaneOffset(normal, plane[0]);
            startDistance = (((normal.X * line[0].X) + (normal.Y * line[0].Y)) + (normal.Z * line[0].Z)) + offset;
            endDistance = (((normal.X * line[1].X) + (normal.Y * line[1].Y)) + (normal.Z * line[1].Z)) + offset;
            return !((startDistance * endDistance) >= 0.0);
        }

        /// <summary>
        /// Rotates v0 about +Z by half the signed angle from v0 to v1, as GetAngle measures it,
        /// which gives the direction halfway between the two.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Point2D GetMidVec(Point2D v0, Point2D v1)
        {
            double angle = GetAngle(v0.To3D, v1.To3D);
            double halfAngle = angle / 2.0;
            double midAngle = FindAngle(v0);
            midAngle += halfAngle;
            Point3D rotated = v0.To3D;
            sdMatrix rotation = new sdMatrix();
            rotation.SetIdentity();
            rotation.Rotate(Point3D.Zero, Point3D.UnitZ, halfAngle);
            rotation.TransFormPts(ref rotated);
            return rotated.To2D;
        }

        /// <summary>
        /// Samples a polyline at every multiple of d[0] along its length. For each sample it also
        /// records points 0.1 units before and after on the same segment, which callers can use to
        /// get the local direction. Only d[0] is read.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void GenerateSameDistancePoint3D(double[] d, Point3DList point, bool closed, Point3DList pList, Point3DList preTemp, Point3DList postTemp)
        {
            int index = 0;
            List<Line3D> segments = new List<Line3D>();
            for (index = 0; index < (point.Count - 1); index++)
            {
                Line3D segment = new Line3D(point[index], point[index + 1]);
                segments.Add(segment);
            }
            // After the first loop, index equals Count - 1, so this adds the closing segment from
            // the last point back to the first.
            if (closed)
            {
                Line3D closingSegment = new Line3D(point[index], point[0]);
                segments.Add(closingSegment);
            }
            double totalLength = 0.0;
            for (index = 0; index < segments.Count; index++)
            {
                Line3D line3 = segments[index];
                totalLength += line3.Length;
            }
            // Number of whole steps along the total length. For a total of 10 and d[0] = 3 this is
            // 3, and the loop below samples distances 0, 3, 6 and 9.
            int stepCount = (int) (totalLength / d[0]);
            for (int i = 0; i <= stepCount; i++)
            {
                double segmentStart = 0.0;
                double sampleDistance = i * d[0];
                for (index = 0; index < segments.Count; index++)
                {
                    // The half-open range means a distance that falls exactly on a segment joint
                    // is taken once, by the later segment. A distance equal to the full length
                    // matches no segment and adds nothing.
                    if ((sampleDistance >= segmentStart) && (sampleDistance < (segmentStart + segments[index].Length)))
                    {
                        pList.Add(segments[index].GetPointAbs(sampleDistance - segmentStart));
                        // The 0.1 offsets are absolute lengths and are not limited to the segment,
                        // so near a joint these points fall outside the segment they are measured
                        // on.
                        preTemp.Add(segments[index].GetPointAbs((sampleDistance - segmentStart) - 0.1));
                        postTemp.Add(segments[index].GetPointAbs((sampleDistance - segmentStart) + 0.1));
                    }
                    segmentStart += segments[index].Length;
                }
            }
        }

        /// <summary>
        /// Signed angle in degrees from vek1 to vek2, with its sign taken from the direction of
        /// rotation about world Z. Both arguments are normalized in place first.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double GetAngle(Point3D vek1, Point3D vek2)
        {
            vek1.Normalize();
            vek2.Normalize();
            double length1 = vek1.Length();
            double length2 = vek2.Length();
            // After normalizing, the lengths are 1 unless a vector was zero, so this returns 0 for
            // a zero-length input.
            if ((length1 * length2) <= 0.0001)
            {
                return 0.0;
            }
            // No clamping is done, so rounding that pushes the cosine past +1 or -1 gives NaN from
            // Acos. Any such NaN is reported as 180.
            double angle = Math.Acos(Dot(vek1, vek2) / (length1 * length2));
            if (double.IsNaN(angle))
            {
                return 180.0;
            }
            // Radians to degrees, 180/pi.
            angle = angle * 57.29577951308232;
            // The sign test rotates a copy of vek1 by the angle about -Z, which is a clockwise
            // turn seen from +Z. If that lands on vek2 within 1E-06, the turn from vek1 to vek2 is
            // clockwise and the angle is returned negative. counterClockwiseCopy is rotated about
            // +Z but never compared.
            Point3D clockwiseCopy = new Point3D(vek1);
            Point3D counterClockwiseCopy = new Point3D(vek1);
            clockwiseCopy.Normalize();
            counterClockwiseCopy.Normalize();
            Point3D origin = new Point3D(0.0, 0.0, 0.0);
            Point3D axis = new Point3D(0.0, 0.0, 1.0);
            sdMatrix rotation = new sdMatrix();
            rotation.SetIdentity();
            rotation.Rotate(origin, axis, angle);
            sdMatrix.TransformPointRef(ref counterClockwiseCopy, rotation.mat);
            axis.Z = -1.0;
            rotation.SetIdentity();
            rotation.Rotate(origin, axis, angle);
            sdMatrix.TransformPointRef(ref clockwiseCopy, rotation.mat);
            vek2.Normalize();
            double tol = 0.000001;
            if (clockwiseCopy.Equal(vek2, tol))
            {
                return -angle;
            }
            return angle;
        }

        /// <summary>
        /// Intersects two lines using only their X and Y. Z of the hit is interpolated along b. ub
        /// and ua are the parameters along b and a, where 0 is the start and 1 the end, and true
        /// means both lie in [0, 1].
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool SegmentIntersection3D(Point3D a0, Point3D a1, Point3D b0, Point3D b1, out Point3D intersection, out double ua, out double ub)
        {
            intersection = new Point3D(0.0, 0.0, 0.0);
            // Cramer's rule on the 2D line equations. For parallel lines the denominator is 0, so
            // ub becomes infinite or NaN, and the range checks below then fail.
            ub = 1.0 * (((((b0.Y - a0.Y) * (a1.X - a0.X)) - ((b0.X - a0.X) * (a1.Y - a0.Y))) / (((b1.X - b0.X) * (a1.Y - a0.Y)) - ((b1.Y - b0.Y) * (a1.X - a0.X)))));
            intersection.X = ((b1.X - b0.X) * ub) + b0.X;
            intersection.Y = ((b1.Y - b0.Y) * ub) + b0.Y;
            intersection.Z = ((b1.Z - b0.Z) * ub) + b0.Z;
            // ua is recovered from whichever coordinate of a has a span of at least 0.1 units,
            // which avoids dividing by a nearly vertical or nearly horizontal span. If both X and
            // Y spans are small, Z is used.
            if (Math.Abs((double) (a1.X - a0.X)) < 0.1)
            {
                if (Math.Abs((double) (a1.Y - a0.Y)) < 0.1)
                {
                    ua = 1.0 * ((intersection.Z - a0.Z) / (a1.Z - a0.Z));
                }
                else
                {
                    ua = 1.0 * ((intersection.Y - a0.Y) / (a1.Y - a0.Y));
                }
            }
            else
            {
                ua = 1.0 * ((intersection.X - a0.X) / (a1.X - a0.X));
            }
            // The margin is 0, so hits exactly at segment ends count as intersections.
            double margin = 0.0;
            return (((ub >= margin) && (ub <= (1.0 - margin))) && ((ua >= margin) && (ua <= (1.0 - margin))));
        }

        /// <summary>
        /// 2D form of SegmentIntersection3D. It has the same formula and the same 0.1 span rule for
        /// choosing the coordinate that gives ua.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool SegmentIntersection2D(Point2D a0, Point2D a1, Point2D b0, Point2D b1, out Point2D intersection, out double ua, out double ub)
        {
            ua = 10.0;
            ub = 10.0;
            ub = 1.0 * (((((b0.y - a0.y) * (a1.x - a0.x)) - ((b0.x - a0.x) * (a1.y - a0.y))) / (((b1.x - b0.x) * (a1.y - a0.y)) - ((b1.y - b0.y) * (a1.x - a0.x)))));
            intersection.x = ((b1.x - b0.x) * ub) + b0.x;
            intersection.y = ((b1.y - b0.y) * ub) + b0.y;
            if (Math.Abs((double) (a1.x - a0.x)) < 0.1)
            {
                ua = 1.0 * ((intersection.y - a0.y) / (a1.y - a0.y));
            }
            else
            {
                ua = 1.0 * ((intersection.x - a0.x) / (a1.x - a0.x));
            }
            double margin = 0.0;
            return (((ub >= margin) && (ub <= (1.0 - margin))) && ((ua >= margin) && (ua <= (1.0 - margin))));
        }

        /// <summary>
        /// Like SegmentIntersection2D but returns early when the hit is off segment b. ub may
        /// overshoot [0, 1] by 1E-07 to absorb rounding, while ua is checked exactly.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool BoundedSegmentIntersection2D(Point2D a0, Point2D a1, Point2D b0, Point2D b1, out Point2D intersection, out double ua, out double ub)
        {
            double tolerance = 1E-07;
            ub = 1.0 * (((((b0.y - a0.y) * (a1.x - a0.x)) - ((b0.x - a0.x) * (a1.y - a0.y))) / (((b1.x - b0.x) * (a1.y - a0.y)) - ((b1.y - b0.y) * (a1.x - a0.x)))));
            // On rejection all outputs are zeroed, so callers must not read the intersection when
            // false is returned.
            if ((ub < -tolerance) || (ub > (1.0 + tolerance)))
            {
                ua = 0.0;
                ub = 0.0;
                intersection = new Point2D();
                return false;
            }
            intersection.x = ((b1.x - b0.x) * ub) + b0.x;
            intersection.y = ((b1.y - b0.y) * ub) + b0.y;
            if (Math.Abs((double) (a1.x - a0.x)) < 0.1)
            {
                ua = 1.0 * ((intersection.y - a0.y) / (a1.y - a0.y));
            }
            else
            {
                ua = 1.0 * ((intersection.x - a0.x) / (a1.x - a0.x));
            }
            return ((ua >= 0.0) && (ua <= 1.0));
        }

        /// <summary>
        /// Variant where the caller passes dx and dy (the span of segment a) already computed, so a
        /// can be tested against many b segments without recomputing it. dx and dy must equal a1 -
        /// a0.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool BoundedSegmentIntersection2DWithDelta(Point2D a0, Point2D a1, Point2D b0, Point2D b1, out Point2D intersection, out double ua, out double ub, ref double dx, ref double dy)
        {
            ub = 1.0 * (((((b0.y - a0.y) * dx) - ((b0.x - a0.x) * dy)) / (((b1.x - b0.x) * dy) - ((b1.y - b0.y) * dx))));
            // Unlike BoundedSegmentIntersection2D, there is no tolerance on ub here.
            if ((ub < 0.0) || (ub > 1.0))
            {
                ua = 0.0;
                ub = 0.0;
                intersection = new Point2D();
                return false;
            }
            intersection.x = ((b1.x - b0.x) * ub) + b0.x;
            intersection.y = ((b1.y - b0.y) * ub) + b0.y;
            if (Math.Abs(dx) < 0.1)
            {
                ua = 1.0 * ((intersection.y - a0.y) / dy);
            }
            else
            {
                ua = 1.0 * ((intersection.x - a0.x) / dx);
            }
            return ((ua >= 0.0) && (ua <= 1.0));
        }

        /// <summary>
        /// True 3D intersection of segments a and b. Each segment is widened into a plane that
        /// contains it and the common perpendicular, and each plane is intersected with the other
        /// segment. If the two resulting points coincide, the lines really meet.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool LineSegmentIntersectionPlanar(Point3D a0, Point3D a1, Point3D b0, Point3D b1, ref Point3D intersection)
        {
            Line3D lineA = new Line3D(a0, a1);
            Line3D lineB = new Line3D(b0, b1);
            // Segments whose directions differ by less than 0.01 degree are treated as parallel
            // and have no single intersection.
            if (GetAngleBetween2Vec(lineA.Vec, lineB.Vec) < 0.01)
            {
                return false;
            }
            Point3D perpendicular = new Point3D(0);
            // Direction perpendicular to both segments. Adding it to a0 gives the third point that
            // fixes the plane through segment a.
            perpendicular.crossProd(lineA.Vec, lineB.Vec);
            sdPlane planeA = new sdPlane();
            planeA.Set(a0, a1, a0 + perpendicular);
            Point3D pointOnB = planeA.intersectPoint(b0, b1);
            sdPlane planeB = new sdPlane();
            planeB.Set(b0, b1, b0 + perpendicular);
            Point3D pointOnA = planeB.intersectPoint(a0, a1);
            // The two closest points must agree within 1E-04. Otherwise the lines are skew and
            // pass each other without meeting.
            if (pointOnB.Distance(pointOnA) < 0.0001)
            {
                // Both parameters must lie in [0, 1], ends included, for the hit to be on both
                // segments.
                double ua = lineA.GetIpos(pointOnB);
                double ub = lineB.GetIpos(pointOnB);
                if ((ua < 0.0) || (ua > 1.0))
                {
                    return false;
                }
                if ((ub < 0.0) || (ub > 1.0))
                {
                    return false;
                }
                intersection = pointOnB;
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same construction as LineSegmentIntersectionPlanar. Here skew only reports whether the
        /// closest points differ. The segment range test still runs on the point found on b, so
        /// skew lines can still return true with that point.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool LineSegmentIntersectionWithFlag(Point3D a0, Point3D a1, Point3D b0, Point3D b1, ref Point3D intersection, out bool skew)
        {
            Line3D lineA = new Line3D(a0, a1);
            Line3D lineB = new Line3D(b0, b1);
            if (GetAngleBetween2Vec(lineA.Vec, lineB.Vec) < 0.01)
            {
                skew = false;
                return false;
            }
            Point3D perpendicular = new Point3D(0);
            perpendicular.crossProd(lineA.Vec, lineB.Vec);
            sdPlane planeA = new sdPlane();
            planeA.Set(a0, a1, a0 + perpendicular);
            Point3D pointOnB = planeA.intersectPoint(b0, b1);
            sdPlane planeB = new sdPlane();
            planeB.Set(b0, b1, b0 + perpendicular);
            Point3D pointOnA = planeB.intersectPoint(a0, a1);
            if (pointOnB.Distance(pointOnA) < 0.0001)
            {
                skew = false;
            }
            else
            {
                skew = true;
            }
            double ua = lineA.GetIpos(pointOnB);
            double ub = lineB.GetIpos(pointOnB);
            if ((ua < 0.0) || (ua > 1.0))
            {
                return false;
            }
            if ((ub < 0.0) || (ub > 1.0))
            {
                return false;
            }
            intersection = pointOnB;
            return true;
        }

        /// <summary>
        /// Same as LineSegmentIntersectionPlanar except that intersection is written before the
        /// range checks, so callers also get the point of the infinite lines when the hit lies off
        /// a segment.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool LineSegmentIntersectionOrdered(Point3D a0, Point3D a1, Point3D b0, Point3D b1, ref Point3D intersection)
        {
            Line3D lineA = new Line3D(a0, a1);
            Line3D lineB = new Line3D(b0, b1);
            if (GetAngleBetween2Vec(lineA.Vec, lineB.Vec) < 0.01)
            {
                return false;
            }
            Point3D perpendicular = new Point3D(0);
            perpendicular.crossProd(lineA.Vec, lineB.Vec);
            sdPlane planeA = new sdPlane();
            planeA.Set(a0, a1, a0 + perpendicular);
            Point3D pointOnB = planeA.intersectPoint(b0, b1);
            sdPlane planeB = new sdPlane();
            planeB.Set(b0, b1, b0 + perpendicular);
            Point3D pointOnA = planeB.intersectPoint(a0, a1);
            if (pointOnB.Distance(pointOnA) < 0.0001)
            {
                double ua = lineA.GetIpos(pointOnB);
                double ub = lineB.GetIpos(pointOnB);
                intersection = pointOnB;
                if ((ua < 0.0) || (ua > 1.0))
                {
                    return false;
                }
                if ((ub < 0.0) || (ub > 1.0))
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Forwards to LineEllipseIntersection, which solves against an axis-aligned ellipse
        /// centred on the origin. p0 and p1 must therefore already be expressed relative to the
        /// centre.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool LineCircleIntersectionPoints2D(Point3D p0, Point3D p1, Point3D center, double radiusX, double radiusY, Point3DList points)
        {
            return LineEllipseIntersection(p0, p1, radiusX, radiusY, points);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double Magnitude(Point3D vector)
        {
            return Math.Sqrt(((vector.X * vector.X) + (vector.Y * vector.Y)) + (vector.Z * vector.Z));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Point3D CrossProduct(Point3D Vector1, Point3D Vector2)
        {
            Point3D cross = new Point3D(0.0, 0.0, 0.0);
            cross.x = (Vector1.y * Vector2.z) - (Vector1.z * Vector2.y);
            cross.y = (Vector1.z * Vector2.x) - (Vector1.x * Vector2.z);
            cross.z = (Vector1.x * Vector2.y) - (Vector1.y * Vector2.x);
            return cross;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double Distance(Point3D a, Point3D b)
        {
            return Math.Sqrt(Math.Pow(a.X - b.X, 2.0) + Math.Pow(a.Y - b.Y, 2.0) + Math.Pow(a.Z - b.Z, 2.0));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Point3D Vector(Point3D Point1, Point3D Point2)
        {
            return Point1 - Point2;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Point2D Vector2D(Point2D Point1, Point2D Point2)
        {
            return Point1 - Point2;
        }

        /// <summary>
        /// Arithmetic mean of the points. An empty list divides 0 by 0 and yields NaN in every
        /// component.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Point3D PointListCentroid(Point3DList points)
        {
            Point3D centroid = new Point3D(0.0, 0.0, 0.0);
            for (int i = 0; i < points.Count; i++)
            {
                centroid += points[i];
            }
            centroid.x = centroid.x / points.Count;
            centroid.y = centroid.y / points.Count;
            centroid.z = centroid.z / points.Count;
            return centroid;
        }

        /// <summary>
        /// Unit normal (T2 - T1) x (T0 - T1). For T0 = (0,0,0), T1 = (1,0,0), T2 = (0,1,0), which
        /// is counter-clockwise seen from +Z, it gives (0,0,1). Collinear points give a zero vector
        /// before normalizing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Point3D Normal(Point3D[] Triangle)
        {
            Point3D toT2 = Vector(Triangle[2], Triangle[1]);
            Point3D toT0 = Vector(Triangle[0], Triangle[1]);
            Point3D normal = new Point3D(0.0, 0.0, 0.0);
            normal = CrossProduct(toT2, toT0);
            normal.Normalize();
            return normal;
        }

        /// <summary>
        /// Unit normal (T2 - T0) x (T1 - T0). For the same counter-clockwise triangle as in Normal
        /// it gives (0,0,-1), so the two methods point opposite ways for one winding.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Point3D TriangleUnitNormal(Point3D[] triangle)
        {
            Point3D toT2 = Vector(triangle[2], triangle[0]);
            Point3D toT1 = Vector(triangle[1], triangle[0]);
            Point3D normal = new Point3D(0.0, 0.0, 0.0);
            normal = CrossProduct(toT2, toT1);
            normal.Normalize();
            return normal;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int intersect_RayTriangleNoRayLimit(Point3D P0, Point3D P1, Point3D[] T, ref Point3D I)
        {
            Point3D edgeU = new Point3D();
            Point3D edgeV = new Point3D();
            Point3D planeNormal = new Point3D();
            Point3D direction = new Point3D();
            Point3D startOffset = new Point3D();
            Point3D hitOffset = new Point3D();
            edgeU = T[1] - T[0];
            edgeV = T[2] - T[0];
            // planeNormal serves as the plane normal. When it is the origin, the edges are
            // parallel and the triangle is degenerate.
            if ((planeNormal = edgeU * edgeV).IsOrigin())
            {
                return -1;
            }
            direction = P1 - P0;
            startOffset = P0 - T[0];
            double numerator = -Dot(planeNormal, startOffset);
            double denominator = Dot(planeNormal, direction);
            // A line parallel to the plane either lies in it (numerator is also 0, so 2) or
            // misses it (0). These comparisons are exact, not toleranced.
            if (denominator == 0.0)
            {
                if (numerator == 0.0)
                {
                    return 2;
                }
                return 0;
            }
            // Parameter along P0 to P1 where the plane is met. It is not limited to [0, 1], so the
            // whole infinite line is tested.
            double lineParam = numerator / denominator;
            I = P0 + (lineParam * direction);
            // The barycentric test runs in Rational so that the boundary comparisons below are
            // exact for the values converted from double.
            Rational uu = (Rational) Dot(edgeU, edgeU);
            Rational uv = (Rational) Dot(edgeU, edgeV);
            Rational vv = (Rational) Dot(edgeV, edgeV);
            hitOffset = I - T[0];
            Rational wu = (Rational) Dot(hitOffset, edgeU);
            Rational wv = (Rational) Dot(hitOffset, edgeV);
            // Denominator uv*uv - uu*vv of the barycentric solve. It is non-zero because the
            // triangle has area.
            Rational baryDenominator = (uv * uv) - (uu * vv);
            // First barycentric coordinate, the weight of edge T2 - T0. A hit needs it in [0, 1].
            Rational weightU = ((uv * wv) - (vv * wu)) / baryDenominator;
            if ((weightU < (Rational) 0.0) || (weightU > (Rational) 1.0))
            {
                return 0;
            }
            // Second coordinate, the weight of edge T1 - T0. The point is inside when both
            // coordinates are non-negative and their sum is at most 1.
            Rational weightV = ((uv * wu) - (uu * wv)) / baryDenominator;
            if ((weightV < (Rational) 0.0) || ((weightU + weightV) > (Rational) 1.0))
            {
                return 0;
            }
            // Any coordinate exactly at 0 or 1, or a sum exactly 1, puts the point on the
            // triangle's border.
            if (((weightU == (Rational) 0) || (weightU == (Rational) 1)) || ((weightV == (Rational) 0) || ((weightU + weightV) == (Rational) 1)))
            {
                return 2;
            }
            return 1;
        }

        /// <summary>
        /// Fully rational form of intersect_RayTriangleNoRayLimit with the same return codes. Every
        /// comparison is exact and the line is unbounded.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int RayTriangleRational(Point3DRat p0, Point3DRat p1, Point3DRat[] triangle, ref Point3DRat intersection)
        {
            Point3DRat edgeU = new Point3DRat();
            Point3DRat edgeV = new Point3DRat();
            Point3DRat planeNormal = new Point3DRat();
            Point3DRat direction = new Point3DRat();
            Point3DRat startOffset = new Point3DRat();
            Point3DRat hitOffset = new Point3DRat();
            edgeU = triangle[1] - triangle[0];
            edgeV = triangle[2] - triangle[0];
            if ((planeNormal = edgeU * edgeV).IsOrigin())
            {
                return -1;
            }
            direction = p1 - p0;
            startOffset = p0 - triangle[0];
            Rational numerator = -Dot(planeNormal, startOffset);
            Rational denominator = Dot(planeNormal, direction);
            if (denominator == (Rational) 0)
            {
                if (numerator == (Rational) 0)
                {
                    return 2;
                }
                return 0;
            }
            Rational lineParam = numerator / denominator;
            intersection = p0 + (lineParam * direction);
            Rational uu = Dot(edgeU, edgeU);
            Rational uv = Dot(edgeU, edgeV);
            Rational vv = Dot(edgeV, edgeV);
            hitOffset = intersection - triangle[0];
            Rational wu = Dot(hitOffset, edgeU);
            Rational wv = Dot(hitOffset, edgeV);
            Rational baryDenominator = (uv * uv) - (uu * vv);
            Rational weightU = ((uv * wv) - (vv * wu)) / baryDenominator;
            if ((weightU < (Rational) 0.0) || (weightU > (Rational) 1.0))
            {
                return 0;
            }
            Rational weightV = ((uv * wu) - (uu * wv)) / baryDenominator;
            if ((weightV < (Rational) 0.0) || ((weightU + weightV) > (Rational) 1.0))
            {
                return 0;
            }
            if (((weightU == (Rational) 0) || (weightU == (Rational) 1)) || ((weightV == (Rational) 0) || ((weightU + weightV) == (Rational) 1)))
            {
                return 2;
            }
            return 1;
        }

        /// <summary>
        /// Rational ray-triangle test with the hit restricted to the segment P0..P1, ends included.
        /// The return codes are the same as for intersect_RayTriangleNoRayLimit.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int intersect_RayTriangle(Point3DRat P0, Point3DRat P1, Point3DRat[] T, ref Point3DRat I)
        {
            Point3DRat edgeU = new Point3DRat();
            Point3DRat edgeV = new Point3DRat();
            Point3DRat planeNormal = new Point3DRat();
            Point3DRat direction = new Point3DRat();
            Point3DRat startOffset = new Point3DRat();
            Point3DRat hitOffset = new Point3DRat();
            edgeU = T[1] - T[0];
            edgeV = T[2] - T[0];
            if ((planeNormal = edgeU * edgeV).IsOrigin())
            {
                return -1;
            }
            direction = P1 - P0;
            startOffset = P0 - T[0];
            Rational numerator = -Dot(planeNormal, startOffset);
            Rational denominator = Dot(planeNormal, direction);
            if (denominator == (Rational) 0)
            {
                if (numerator == (Rational) 0)
                {
                    return 2;
                }
                return 0;
            }
            Rational lineParam = numerator / denominator;
            if (lineParam < (Rational) 0.0)
            {
                return 0;
            }
            if (lineParam > (Rational) 1.0)
            {
                return 0;
            }
            I = P0 + (lineParam * direction);
            Rational uu = Dot(edgeU, edgeU);
            Rational uv = Dot(edgeU, edgeV);
            Rational vv = Dot(edgeV, edgeV);
            hitOffset = I - T[0];
            Rational wu = Dot(hitOffset, edgeU);
            Rational wv = Dot(hitOffset, edgeV);
            Rational baryDenominator = (uv * uv) - (uu * vv);
            Rational weightU = ((uv * wv) - (vv * wu)) / baryDenominator;
            if ((weightU < (Rational) 0.0) || (weightU > (Rational) 1.0))
            {
                return 0;
            }
            Rational weightV = ((uv * wu) - (uu * wv)) / baryDenominator;
            if ((weightV < (Rational) 0.0) || ((weightU + weightV) > (Rational) 1.0))
            {
                return 0;
            }
            if (((weightU == (Rational) 0) || (weightU == (Rational) 1)) || ((weightV == (Rational) 0) || ((weightU + weightV) == (Rational) 1)))
            {
                return 2;
            }
            return 1;
        }

        /// <summary>
        /// Double version restricted to the open segment. A hit on a triangle edge returns 1, not
        /// 2. Code 2 comes only from a segment lying in the plane.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int intersect_RayTriangle(Point3D P0, Point3D P1, Point3D[] T, ref Point3D I)
        {
            Point3D edgeU = new Point3D();
            Point3D edgeV = new Point3D();
            Point3D planeNormal = new Point3D();
            Point3D direction = new Point3D();
            Point3D startOffset = new Point3D();
            Point3D hitOffset = new Point3D();
            double lineParam;
            double numerator;
            double denominator;
            double parallelTolerance = 1E-08;
            edgeU = T[1] - T[0];
            edgeV = T[2] - T[0];
            if ((planeNormal = edgeU * edgeV).IsOrigin())
            {
                return -1;
            }
            direction = P1 - P0;
            startOffset = P0 - T[0];
            numerator = -Dot(planeNormal, startOffset);
            denominator = Dot(planeNormal, direction);
            // Plane parallelism is judged with a tolerance of 1E-08 on the dot product, but
            // coplanarity is still tested with exact zero.
            if (Math.Abs(denominator) < parallelTolerance)
            {
                if (numerator == 0.0)
                {
                    return 2;
                }
                return 0;
            }
            // Hits within 1E-05 of either end of the segment, in parameter units, are rejected, so
            // a segment that only touches the triangle at an end point does not count.
            double endMargin = 0.00001;
            lineParam = numerator / denominator;
            if (lineParam < (0.0 + endMargin))
            {
                return 0;
            }
            if (lineParam > (1.0 - endMargin))
            {
                return 0;
            }
            I = P0 + (lineParam * direction);
            double uu = Dot(edgeU, edgeU);
            double uv = Dot(edgeU, edgeV);
            double vv = Dot(edgeV, edgeV);
            hitOffset = I - T[0];
            double wu = Dot(hitOffset, edgeU);
            double wv = Dot(hitOffset, edgeV);
            double baryDenominator = (uv * uv) - (uu * vv);
            double weightU = ((uv * wv) - (vv * wu)) / baryDenominator;
            if ((weightU < 0.0) || (weightU > 1.0))
            {
                return 0;
            }
            double weightV = ((uv * wu) - (uu * wv)) / baryDenominator;
            if ((weightV < 0.0) || ((weightU + weightV )> 1.0))
            {
                return 0;
            }
            return 1;
        }

        /// <summary>
        /// Ray-triangle test that reports 3 when the hit lies within tolerance of a triangle edge.
        /// tolerance is in barycentric units, not in length. The other codes match
        /// intersect_RayTriangle, and the segment ends are included.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int RayTriangleWithTolerance(Point3D p0, Point3D p1, Point3D[] triangle, ref Point3D intersection, double tolerance)
        {
            Point3D edgeU = new Point3D();
            Point3D edgeV = new Point3D();
            Point3D planeNormal = new Point3D();
            Point3D direction = new Point3D();
            Point3D startOffset = new Point3D();
            Point3D hitOffset = new Point3D();
            double lineParam;
            double numerator;
            double denominator;
            double parallelTolerance = 1E-08;
            edgeU = triangle[1] - triangle[0];
            edgeV = triangle[2] - triangle[0];
            if ((planeNormal = edgeU * edgeV).IsOrigin())
            {
                return -1;
            }
            direction = p1 - p0;
            startOffset = p0 - triangle[0];
            numerator = -Dot(planeNormal, startOffset);
            denominator = Dot(planeNormal, direction);
            if (Math.Abs(denominator) < parallelTolerance)
            {
                if (numerator == 0.0)
                {
                    return 2;
                }
                return 0;
            }
            lineParam = numerator / denominator;
            if (lineParam < 0.0)
            {
                return 0;
            }
            if (lineParam > 1.0)
            {
                return 0;
            }
            intersection = p0 + (lineParam * direction);
            double uu = Dot(edgeU, edgeU);
            double uv = Dot(edgeU, edgeV);
            double vv = Dot(edgeV, edgeV);
            hitOffset = intersection - triangle[0];
            double wu = Dot(hitOffset, edgeU);
            double wv = Dot(hitOffset, edgeV);
            double baryDenominator = (uv * uv) - (uu * vv);
            double weightU = ((uv * wv) - (vv * wu)) / baryDenominator;
            // Which edges are checked for nearness depends on whether the first coordinate is
            // below 0.5.
            if (weightU < 0.5)
            {
                if ((Math.Abs(weightU) < tolerance) || (Math.Abs(weightU - 1.0) < tolerance))
                {
                    return 3;
                }
            }
            else if (Math.Abs(weightU) < tolerance)
            {
                return 3;
            }
            if ((weightU < 0.0) || (weightU > 1.0))
            {
                return 0;
            }
            double weightV = ((uv * wu) - (uu * wv)) / baryDenominator;
            if (weightU < 0.5)
            {
                if ((Math.Abs(weightV) < tolerance) || (Math.Abs((weightU + weightV) - 1.0) < tolerance))
                {
                    return 3;
                }
            }
            else if ((Math.Abs(weightV) < tolerance) || (Math.Abs((weightU + weightV) - 1.0) < tolerance))
            {
                return 3;
            }
            if ((weightV < 0.0) || ((weightU + weightV) > 1.0))
            {
                return 0;
            }
            return 1;
        }

        /// <summary>
        /// Foot of the perpendicular from point onto the triangle's plane.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Point3D ProjectPointToTrianglePlane(Point3D point, Point3D[] triangle)
        {
            Point3D vek = Normal(triangle);
            return (point - TriangleOffsetAlongNormal(point, triangle, vek));
        }

        /// <summary>
        /// Returns the displacement from the triangle's plane to point, measured along normal. Its
        /// length is the distance from the plane and its direction follows the sign of that
        /// distance. The triangle is read in whichever winding has its normal closer to the given
        /// one, so the sign agrees with normal.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Point3D TriangleOffsetAlongNormal(Point3D point, Point3D[] triangle, Point3D normal)
        {
            double distance = 0.0;
            Point3D[] chosen = new Point3D[3];
            Point3D[] forward = new Point3D[3];
            Point3D[] reversed = new Point3D[3];
            forward[0] = triangle[0];
            forward[1] = triangle[1];
            forward[2] = triangle[2];
            reversed[0] = triangle[2];
            reversed[1] = triangle[1];
            reversed[2] = triangle[0];
            Point3D forwardNormal = Normal(forward);
            Point3D reversedNormal = Normal(reversed);
            Point3D unitNormal = normal;
            unitNormal.Normalize();
            Point3D chosenNormal = new Point3D(0.0, 0.0, 0.0);
            // If any component of the reversed-winding normal is closer to normal, the reversed
            // order is used.
            if ((((Math.Abs((double) (forwardNormal.x - unitNormal.x)) > Math.Abs((double) (reversedNormal.x - unitNormal.x))) || (Math.Abs((double) (forwardNormal.y - unitNormal.y)) > Math.Abs((double) (reversedNormal.y - unitNormal.y)))) || (Math.Abs((double) (forwardNormal.Z - unitNormal.Z)) > Math.Abs((double) (reversedNormal.Z - unitNormal.Z)))))
            {
                chosen[0] = reversed[0];
                chosen[1] = reversed[1];
                chosen[2] = reversed[2];
            }
            else
            {
                chosen[0] = forward[0];
                chosen[1] = forward[1];
                chosen[2] = forward[2];
            }
            chosenNormal = Normal(chosen);
            double offset = PlaneOffset(chosenNormal, chosen[0]);
            distance = ((((chosenNormal.x * point.x) + (chosenNormal.y * point.y)) + (chosenNormal.Z * point.Z)) + offset);
            Point3D result = new Point3D(0.0, 0.0, 0.0);
            // Length of normal. The result is scaled by distance / length so that a non-unit
            // normal still gives the true distance. A zero normal yields a zero vector.
            double normalLength = Math.Pow((Math.Pow(normal.x, 2.0) + Math.Pow(normal.y, 2.0)) + Math.Pow(normal.Z, 2.0), 0.5);
            double scale = 0.0;
            if (normalLength != 0.0)
            {
                scale = distance / normalLength;
            }
            result.x = scale * normal.X;
            result.y = scale * normal.y;
            result.Z = scale * normal.Z;
            return result;
        }

        /// <summary>
        /// Signed distance of pt from the plane through the first three points of vPoly, positive
        /// on the side its Normal points to.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double PointDistanceFromPlane(Point3D[] vPoly, Point3D pt)
        {
            double distance = 0.0;
            Point3D normal = Normal(vPoly);
            double offset = PlaneOffset(normal, vPoly[0]);
            distance = ((((normal.x * pt.x) + (normal.y * pt.y)) + (normal.z * pt.z)) + offset);
            return distance;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Rational Dot(Point3DRat Vector1, Point3DRat Vector2)
        {
            return (((Vector1.x * Vector2.x) + (Vector1.y * Vector2.y)) + (Vector1.z * Vector2.z));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double Dot(Point3D Vector1, Point3D Vector2)
        {
            return (((Vector1.x * Vector2.x) + (Vector1.y * Vector2.y)) + (Vector1.z * Vector2.z));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double Dot(Point2D Vector1, Point2D Vector2)
        {
            return ((Vector1.x * Vector2.x) + (Vector1.y * Vector2.y));
        }

        /// <summary>
        /// Treats profile as closed and removes any vertex whose incoming and outgoing edges are
        /// collinear, including a 180-degree reversal. The scan restarts after each removal because
        /// indices shift.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RemoveStraightRedundantPts(Point3DList profile)
        {
            bool removed = true;
            while (removed)
            {
                removed = false;
                for (int i = 0; i < profile.Count; i++)
                {
                    // The modulo wraps indices, so the last two checks look at the closing edge
                    // and the first edge.
                    Point3D incoming = profile[(i + 1) % profile.Count] - profile[i];
                    Point3D outgoing = profile[(i + 2) % profile.Count] - profile[(i + 1) % profile.Count];
                    double angle = GetAngleBetween2Vec(incoming, outgoing);
                    // Tolerance of 0.001 degree. A zero-length edge from duplicate points gives
                    // NaN here, and NaN never passes this test, so duplicate points are not
                    // removed.
                    if ((Math.Abs(angle) < 0.001) || (Math.Abs((double) (angle - 180.0)) < 0.001))
                    {
                        profile.RemoveAt((i + 1) % profile.Count);
                        removed = true;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Unsigned angle between two 3D vectors, in degrees from 0 to 180. A zero vector gives NaN
        /// because the clamps below do not catch NaN.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double GetAngleBetween2Vec(Point3D vek1, Point3D vek2)
        {
            double length1 = vek1.Length();
            double length2 = vek2.Length();
            double cosine = Dot(vek1, vek2) / (length1 * length2);
            // Rounding can push the cosine slightly past plus or minus 1. Without the clamp, Acos
            // would return NaN for nearly parallel vectors.
            if (cosine > 1.0)
            {
                cosine = 1.0;
            }
            else if (cosine < -1.0)
            {
                cosine = -1.0;
            }
            double radians = Math.Acos(cosine);
            return (radians * 57.29577951308232);
        }

        /// <summary>
        /// Smaller angle between two 2D directions, from 0 to 180 degrees. It is built from their
        /// polar angles, so 350 and 10 first differ by 340, and adding 360 to 10 gives 370 - 350 =
        /// 20.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double GetAngleBetween2Vec(Point2D vek1, Point2D vek2)
        {
            double angle1 = FindAngle(vek1);
            double angle2 = FindAngle(vek2);
            double difference = Math.Abs(angle1 - angle2);
            if (difference > 180.0)
            {
                if (angle1 < angle2)
                {
                    angle1 += 360.0;
                }
                else
                {
                    angle2 += 360.0;
                }
            }
            return Math.Abs(angle1 - angle2);
        }

        /// <summary>
        /// Same formula as TriangleUnitNormal, applied to the double projection of decimal points.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Point3D NormalSolidFast(Point3DEx[] Triangle)
        {
            Point3D toT2 = Vector(Triangle[2].To3D, Triangle[0].To3D);
            Point3D toT1 = Vector(Triangle[1].To3D, Triangle[0].To3D);
            Point3D normal = new Point3D(0.0, 0.0, 0.0);
            normal = CrossProduct(toT2, toT1);
            normal.Normalize();
            return normal;
        }

        /// <summary>
        /// Rational form. (T2 - T0) x (T1 - T0) is computed exactly, then scaled to unit length.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Point3DRat NormalSolidFast(Point3DRat[] Triangle)
        {
            Point3DRat toT2 = Vector(Triangle[2], Triangle[0]);
            Point3DRat toT1 = Vector(Triangle[1], Triangle[0]);
            Point3DRat normal = CrossProduct(toT2, toT1);
            normal.Normalize();
            return normal;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static decimal Dot(Point3DEx Vector1, Point3DEx Vector2)
        {
            return (((Vector1.x * Vector2.x) + (Vector1.y * Vector2.y)) + (Vector1.z * Vector2.z));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static decimal Dot(Point2DEx Vector1, Point2DEx Vector2)
        {
            return ((Vector1.x * Vector2.x) + (Vector1.y * Vector2.y));
        }

        /// <summary>
        /// Decimal form of the unsigned angle. Acos itself runs in double, so precision is limited
        /// to double.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static decimal GetAngleBetween2Vec(Point3DEx vek1, Point3DEx vek2)
        {
            decimal length1 = vek1.Length();
            decimal length2 = vek2.Length();
            decimal cosine = Dot(vek1, vek2) / (length1 * length2);
            if (cosine > 1m)
            {
                cosine = 1m;
            }
            else if (cosine < -1m)
            {
                cosine = -1m;
            }
            // A zero vector makes the ratio a division by decimal zero, which throws
            // DivideByZeroException before this point.
            decimal angle = (decimal) Math.Acos((double) cosine);
            angle *= 57.29577951308237993927443245m;
            return angle;
        }

        /// <summary>
        /// Decimal form of the 2D smaller-angle rule, from 0 to 180 degrees.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static decimal GetAngleBetween2Vec(Point2DEx vek1, Point2DEx vek2)
        {
            decimal angle1 = FindAngle(vek1);
            decimal angle2 = FindAngle(vek2);
            decimal difference = Math.Abs(angle1 - angle2);
            if (difference > 180m)
            {
                if (angle1 < angle2)
                {
                    angle1 += 360m;
                }
                else
                {
                    angle2 += 360m;
                }
            }
            return Math.Abs(angle1 - angle2);
        }

        /// <summary>
        /// Decimal form of the signed angle about world Z.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static decimal GetAngle(Point3DEx vek1, Point3DEx vek2)
        {
            vek1.Normalize();
            vek2.Normalize();
            decimal length1 = vek1.Length();
            decimal length2 = vek2.Length();
            if ((length1 * length2) <= 0.0001m)
            {
                return 0m;
            }
            decimal angle = 0;
            try
            {
                // A zero-length vector or any other failure inside this block leaves the angle at
                // 0. Casting a NaN from Acos to decimal throws OverflowException, which the catch
                // absorbs.
                double cosine = (double) (Dot(vek1, vek2) / (length1 * length2));
                // Cosines within 1E-09 of plus or minus 1 are snapped, so nearly parallel vectors
                // give 0 or 180 instead of NaN.
                if (Math.Abs((double) (cosine - 1.0)) < 1E-09)
                {
                    cosine = 1.0;
                }
                else if (Math.Abs((double) (cosine + 1.0)) < 1E-09)
                {
                    cosine = -1.0;
                }
                angle = (decimal) Math.Acos(cosine);
            }
            catch
            {
            }
            angle *= 57.29577951308237993927443245m;
            Point3DEx clockwiseCopy = new Point3DEx(vek1);
            Point3DEx counterClockwiseCopy = new Point3DEx(vek1);
            clockwiseCopy.Normalize();
            counterClockwiseCopy.Normalize();
            Point3DEx tEx = new Point3DEx(0, 0, 0);
            Point3DEx tEx2 = new Point3DEx(0, 0, 1);
            TransformMatrix transform = new TransformMatrix();
            transform.ResetToIdentity();
            transform.RotateAboutAxis(tEx, tEx2, angle);
            TransformMatrix.TransformPointRef(ref counterClockwiseCopy, transform.Elements);
            tEx2.Z = -1m;
            transform.ResetToIdentity();
            transform.RotateAboutAxis(tEx, tEx2, angle);
            TransformMatrix.TransformPointRef(ref clockwiseCopy, transform.Elements);
            vek2.Normalize();
            decimal tol = 0.000001m;
            if (clockwiseCopy.Equal(vek2, tol))
            {
                return -angle;
            }
            return angle;
        }

        /// <summary>
        /// Signed angle like GetAngle, but the rotation axis is vek1 x vek2 instead of world Z, so
        /// vectors in any plane are handled. About that axis vek1 turns counter-clockwise onto
        /// vek2, so the result lies in 0..180.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static decimal GetAngleAnyAxis(Point3DEx vek1, Point3DEx vek2)
        {
            vek1.Normalize();
            vek2.Normalize();
            decimal length1 = vek1.Length();
            decimal length2 = vek2.Length();
            if ((length1 * length2) <= 0.0001m)
            {
                return 0m;
            }
            decimal angle = 0;
            try
            {
                double cosine = (double) (Dot(vek1, vek2) / (length1 * length2));
                if (Math.Abs((double) (cosine - 1.0)) < 1E-09)
                {
                    cosine = 1.0;
                }
                else if (Math.Abs((double) (cosine + 1.0)) < 1E-09)
                {
                    cosine = -1.0;
                }
                angle = (decimal) Math.Acos(cosine);
            }
            catch
            {
            }
            angle *= 57.29577951308237993927443245m;
            Point3DEx vek = new Point3DEx(vek1);
            Point3DEx vek3 = new Point3DEx(vek1);
            vek.Normalize();
            vek3.Normalize();
            Point3DEx tEx = new Point3DEx(0, 0, 0);
            Point3DEx tEx2 = CrossProduct(vek1, vek2);
            // When the decimal Normalize reports failure, the axis is normalized again through
            // double. It is kept only if that gives a number; with no axis at all the vectors are
            // parallel or opposite, and the angle, 0 or 180, has no sign to find.
            bool axisNonZero = tEx2.Length() != 0m;
            if (axisNonZero) tEx2.Normalize();
            if (!axisNonZero)
            {
                Point3D doubleAxis = tEx2.To3D;
                doubleAxis.Normalize();
                if (!double.IsNaN(doubleAxis.x))
                {
                    tEx2 = doubleAxis.To3DEx;
                }
                else
                {
                    return angle;
                }
            }
            TransformMatrix transform = new TransformMatrix();
            transform.ResetToIdentity();
            transform.RotateAboutAxis(tEx, tEx2, angle);
            TransformMatrix.TransformPointRef(ref vek3, transform.Elements);
            tEx2 = tEx2 * -1m;
            transform.ResetToIdentity();
            transform.RotateAboutAxis(tEx, tEx2, angle);
            TransformMatrix.TransformPointRef(ref vek, transform.Elements);
            vek2.Normalize();
            decimal tol = 0.000001m;
            if (vek.Equal(vek2, tol))
            {
                return -angle;
            }
            return angle;
        }

        /// <summary>
        /// Decimal signed distance of point from the plane of vPoly's first three points.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static decimal DistanceFromPlane(Point3DEx[] vPoly, Point3DEx point)
        {
            decimal distance = 0;
            Point3DEx tEx = new Point3DEx(0, 0, 0);
            decimal offset = 0;
            tEx = Normal(vPoly);
            offset = PlaneDistance(tEx, vPoly[0]);
            distance = (((tEx.x * point.x) + (tEx.y * point.y)) + (tEx.z * point.z)) + offset;
            return distance;
        }

        /// <summary>
        /// Decimal frame with xAxis as X, normal x xAxis as Y, and normal as Z. xAxis must already
        /// be perpendicular to normal for the result to be orthonormal.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void BuildDecimalBasisMatrix(Point3DEx normal, Point3DEx xAxis, TransformMatrix matrix)
        {
            Point3DEx yAxis = new Point3DEx(0, 0, 0);
            normal.Normalize();
            xAxis.Normalize();
            yAxis.crossProd(normal, xAxis);
            yAxis.Normalize();
            matrix.SetFromColumns(xAxis, yAxis, normal);
        }

        /// <summary>
        /// Degrees to radians with pi cut to 14 decimals, so 180 gives 3.14159265358979.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static decimal ToradianD(decimal degree)
        {
            return ((degree / 180.0m) * 3.14159265358979m);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Point3DEx Normal(Point3DEx[] Triangle)
        {
            Point3DEx toT2 = Vector(Triangle[2], Triangle[1]);
            Point3DEx toT0 = Vector(Triangle[0], Triangle[1]);
            Point3DEx normal = new Point3DEx(0, 0, 0);
            normal = CrossProduct(toT2, toT0);
            normal.Normalize();
            return normal;
        }

        /// <summary>
        /// True when the first NumOfPoint entries of point all lie within gPlaneDistTol of the
        /// plane through vPoly's first three points. NumOfPoint = 0 gives true.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsInTheSamePlane(Point3DEx[] vPoly, Point3DEx[] point, int NumOfPoint)
        {
            decimal tolerance = gPlaneDistTol;
            decimal distance = 0;
            Point3DEx tEx = new Point3DEx(0, 0, 0);
            decimal offset = 0;
            tEx = Normal(vPoly);
            offset = PlaneDistance(tEx, vPoly[0]);
            for (int i = 0; i < NumOfPoint; i++)
            {
                distance = (((tEx.x * point[i].x) + (tEx.y * point[i].y)) + (tEx.z * point[i].z)) + offset;
                if ((distance > tolerance) || (distance < -tolerance))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The square root runs in double, so the result carries only double precision.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static decimal Magnitude(Point3DEx vector)
        {
            return (decimal) Math.Sqrt((double) (((vector.X * vector.X) + (vector.Y * vector.Y)) + (vector.Z * vector.Z)));
        }

        /// <summary>
        /// Component-wise maximum, as used for the upper corner of a bounding box.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Point3D Max(Point3D p, Point3D p1)
        {
            return new Point3D { x = Math.Max(p.x, p1.x), y = Math.Max(p.y, p1.y), z = Math.Max(p.z, p1.z) };
        }

        /// <summary>
        /// Component-wise minimum, as used for the lower corner of a bounding box.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Point3D Min(Point3D p, Point3D p1)
        {
            return new Point3D { x = Math.Min(p.x, p1.x), y = Math.Min(p.y, p1.y), z = Math.Min(p.z, p1.z) };
        }

        /// <summary>
        /// Unsigned angle in degrees between decimal vectors. A zero-length vector returns 0
        /// instead of failing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static decimal AngleBetweenVectorsDecimal(Point3DEx vector1, Point3DEx vector2)
        {
            decimal dot = Dot(vector1, vector2);
            decimal lengthProduct = Magnitude(vector1) * Magnitude(vector2);
            if (lengthProduct == 0)
            {
                return 0;
            }
            decimal cosine = dot / lengthProduct;
            if (cosine > 1m)
            {
                cosine = 1;
            }
            else if (cosine < -1m)
            {
                cosine = -1;
            }
            decimal angle = (decimal) Math.Acos((double) cosine);
            angle *= 57.29577951308237993927443245m;
            return angle;
        }

        /// <summary>
        /// Classifies point against a closed polygon using a vertical scanline through point.x. It
        /// returns 1 inside, 0 outside and -1 on the boundary. The first count vertices are used
        /// and count must be at least 3. All comparisons are exact.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int ClassifyPointInPolygonRat(Point2DRat point, Point2DRat[] polygon, int count)
        {
            if (polygon.Length < 3)
            {
                return -1;
            }
            List<Point2DRat> crossings = new List<Point2DRat>();
            int num = 0;
            // Upward direction (0, 10) of the scanline. The vertex classifiers use it and its
            // inverse to decide whether the polygon passes through a vertex or only touches it.
            Point2DRat upward = new Point2DRat((Rational) 0, (Rational) 10);
            int i = 1;
            // Each call handles the edge from polygon[i] to polygon[i+1], and its neighbours
            // supply the incoming and outgoing directions. This loop covers the edges 1..count-3.
            for (; i < (count - 2); i++)
            {
                CollectScanlineCrossingRat(crossings, ref num, point, polygon[i - 1], polygon[i], polygon[i + 1], polygon[i + 2], upward);
                // -100 means the point lies on a vertical edge, which is the boundary.
                if (num == -100)
                {
                    return -1;
                }
            }
            // The three calls after the loop handle the last three edges, wrapping through
            // polygon[0], so every edge is visited exactly once. For count = 3 the loop is skipped
            // and these calls cover edges 1-2, 2-0 and 0-1.
            CollectScanlineCrossingRat(crossings, ref num, point, polygon[i - 1], polygon[i], polygon[i + 1], polygon[0], upward);
            i++;
            if (num == -100)
            {
                return -1;
            }
            CollectScanlineCrossingRat(crossings, ref num, point, polygon[i - 1], polygon[i], polygon[0], polygon[1], upward);
            i++;
            if (num == -100)
            {
                return -1;
            }
            CollectScanlineCrossingRat(crossings, ref num, point, polygon[i - 1], polygon[0], polygon[1], polygon[2], upward);
            i++;
            if (num == -100)
            {
                return -1;
            }
            num = crossings.Count;
            // Sorts the crossings by Y. Consecutive pairs (0,1), (2,3) and so on then bound the
            // parts of the scanline that lie inside the polygon.
            for (i = 1; i < num; i++)
            {
                for (int j = 0; j < (num - 1); j++)
                {
                    if (crossings[j].Y > crossings[j + 1].Y)
                    {
                        Point2DRat swap = crossings[j];
                        crossings[j] = crossings[j + 1];
                        crossings[j + 1] = swap;
                    }
                }
            }
            if (num == -100)
            {
                return -1;
            }
            // Fewer than two crossings means the scanline never enters the polygon.
            if (num < 2)
            {
                return 0;
            }
            return ClassifyScanlineRat(num, crossings, point);
        }

        /// <summary>
        /// Walks the sorted crossings in pairs. The point is inside when its Y lies strictly
        /// between a pair, and on the boundary when it equals a crossing's Y.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int ClassifyScanlineRat(int count, List<Point2DRat> crossings, Point2DRat point)
        {
            for (int i = 0; i < count; i += 2)
            {
                if ((i + 1) >= crossings.Count)
                {
                    break;
                }
                if ((point.Y == crossings[i].Y) || (point.Y == crossings[i + 1].Y))
                {
                    return -1;
                }
                if (point.Y > crossings[i].Y)
                {
                    if (point.Y < crossings[i + 1].Y)
                    {
                        return 1;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Decimal form of the scanline classification. Boundary tests use tolerance instead of
        /// exact equality.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int ClassifyPointInPolygonEx(Point2DEx point, Point2DEx[] polygon, int count, decimal tolerance)
        {
            List<Point2DEx> crossings = new List<Point2DEx>();
            int num = 0;
            Point2DEx upward = new Point2DEx(0, 10);
            int i = 1;
            for (; i < (count - 2); i++)
            {
                CollectScanlineCrossingEx(crossings, ref num, point, polygon[i - 1], polygon[i], polygon[i + 1], polygon[i + 2], upward, tolerance);
                if (num == -100)
                {
                    return -1;
                }
            }
            CollectScanlineCrossingEx(crossings, ref num, point, polygon[i - 1], polygon[i], polygon[i + 1], polygon[0], upward, tolerance);
            i++;
            if (num == -100)
            {
                return -1;
            }
            CollectScanlineCrossingEx(crossings, ref num, point, polygon[i - 1], polygon[i], polygon[0], polygon[1], upward, tolerance);
            i++;
            if (num == -100)
            {
                return -1;
            }
            CollectScanlineCrossingEx(crossings, ref num, point, polygon[i - 1], polygon[0], polygon[1], polygon[2], upward, tolerance);
            i++;
            if (num == -100)
            {
                return -1;
            }
            num = crossings.Count;
            for (i = 1; i < num; i++)
            {
                for (int j = 0; j < (num - 1); j++)
                {
                    if (crossings[j].Y > crossings[j + 1].Y)
                    {
                        Point2DEx swap = crossings[j];
                        crossings[j] = crossings[j + 1];
                        crossings[j + 1] = swap;
                    }
                }
            }
            if (num == -100)
            {
                return -1;
            }
            if (num < 2)
            {
                return 0;
            }
            return ClassifyScanlineEx(num, crossings, point, tolerance);
        }

        /// <summary>
        /// Decimal pair walk. A point within tolerance of a crossing is reported as boundary. The
        /// inside test runs first, so a point inside an earlier pair wins.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int ClassifyScanlineEx(int count, List<Point2DEx> crossings, Point2DEx point, decimal tolerance)
        {
            for (int i = 0; i < count; i += 2)
            {
                if ((i + 1) >= crossings.Count)
                {
                    break;
                }
                if (point.Y > (crossings[i].Y + tolerance))
                {
                    if (point.Y < (crossings[i + 1].Y - tolerance))
                    {
                        return 1;
                    }
                }
                if ((Math.Abs(point.Y - crossings[i].Y) < tolerance) || (Math.Abs(point.Y - crossings[i + 1].Y) < tolerance))
                {
                    return -1;
                }
            }
            return 0;
        }

        /// <summary>
        /// Divides numerator by denominator, but returns the sentinel 100 when the denominator's
        /// magnitude is below gPointDis. Callers read 100 as a vertical edge. tolerance is not
        /// used.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static decimal SafeDivideEx(decimal numerator, decimal denominator, decimal tolerance)
        {
            if (Math.Abs(denominator) < gPointDis)
            {
                return new decimal(100);
            }
            return (numerator / denominator);
        }

        /// <summary>
        /// Tells whether direction lies in the angular sweep going counter-clockwise from the from
        /// direction to the to direction. It returns 2 when direction coincides with either edge, 1
        /// when strictly inside, and 0 otherwise. Angles come from FindAngle in degrees.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int ClassifyDirectionRat(Point2DRat from, Point2DRat to, Point2DRat direction)
        {
            double fromAngle = FindAngle(from.To2D);
            double toAngle = FindAngle(to.To2D);
            double directionAngle = FindAngle(direction.To2D);
            // A to direction at angle 0 is moved to 360 so the sweep from from to to stays
            // increasing.
            if (Math.Abs(toAngle) == 0.0)
            {
                toAngle += 360.0;
            }
            // Unwraps to so it lies above from. For from = 300 and to = 30 the sweep becomes 300
            // to 390.
            if (toAngle < fromAngle)
            {
                toAngle += 360.0;
            }
            // Directions a hair below from, by up to 0.001 degree, are not wrapped, so they still
            // compare as close to from.
            if (directionAngle < (fromAngle - 0.001))
            {
                directionAngle += 360.0;
            }
            if (direction.EqualVec(from) || direction.EqualVec(to))
            {
                return 2;
            }
            if ((directionAngle < toAngle) && (directionAngle > fromAngle))
            {
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Decimal form of the sweep test, with angle differences compared against tolerance in
        /// degrees.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int ClassifyDirectionExTol(Point2DEx from, Point2DEx to, Point2DEx direction, decimal tolerance)
        {
            decimal fromAngle = FindAngle(from);
            decimal toAngle = FindAngle(to);
            decimal directionAngle = FindAngle(direction);
            if (Math.Abs(toAngle) < tolerance)
            {
                toAngle += 360m;
            }
            if (toAngle < fromAngle)
            {
                toAngle += 360;
            }
            if (directionAngle < (fromAngle - 0.001m))
            {
                directionAngle += 360m;
            }
            if ((Math.Abs(directionAngle - fromAngle) < tolerance) || (Math.Abs(directionAngle - toAngle) < tolerance))
            {
                return 2;
            }
            if ((directionAngle < toAngle) && (directionAngle > fromAngle))
            {
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Decimal form of the sweep test with a fixed tolerance of 1E-09 degree.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int ClassifyDirectionEx(Point2DEx from, Point2DEx to, Point2DEx direction)
        {
            double tolerance = 1E-09;
            decimal fromAngle = FindAngle(from);
            decimal toAngle = FindAngle(to);
            decimal directionAngle = FindAngle(direction);
            if (Math.Abs((double) toAngle) < tolerance)
            {
                toAngle += 360m;
            }
            if (toAngle < fromAngle)
            {
                toAngle += 360m;
            }
            if (directionAngle < (fromAngle - 0.001m))
            {
                directionAngle += 360m;
            }
            if ((Math.Abs((double) (directionAngle - fromAngle)) < tolerance) || (Math.Abs((double) (directionAngle - toAngle)) < tolerance))
            {
                return 2;
            }
            if ((directionAngle < toAngle) && (directionAngle > fromAngle))
            {
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Adds the places where the vertical scanline through point.x meets the edge start..end.
        /// prev and next are the neighbouring vertices, used when the scanline hits a vertex. It
        /// sets state to -100 when the point lies on a vertical edge.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void CollectScanlineCrossingEx(List<Point2DEx> crossings, ref int state, Point2DEx point, Point2DEx prev, Point2DEx start, Point2DEx end, Point2DEx next, Point2DEx direction, decimal tolerance)
        {
            decimal spanX = end.x - start.x;
            decimal offsetX = point.x - start.x;
            // Fraction of the way along the edge, in X, at which the scanline crosses it. It is
            // 100 when the edge is vertical.
            decimal ratio = SafeDivideEx(offsetX, spanX, tolerance);
            // A scanline through the edge's end vertex is left for the next edge, where that
            // vertex is the start. Otherwise the vertex would be counted twice.
            if ((Math.Abs(end.X - point.X) < tolerance) && (ratio != 100))
            {
                return;
            }
            // Scanline through the start vertex. The polygon is counted as crossing the scanline
            // there only if the upward or the downward direction falls between the incoming and
            // outgoing edges. A direction lying on an edge gives no crossing.
            if ((Math.Abs(offsetX) < tolerance) && (ratio != 100))
            {
                Point2DEx toPrevious = Vector2D(prev, start);
                Point2DEx toNext = Vector2D(end, start);
                int upClass = ClassifyDirectionExTol(toPrevious, toNext, direction, tolerance);
                Point2DEx downward = new Point2DEx(0, 0);
                downward = direction.Inverse();
                int downClass = ClassifyDirectionExTol(toPrevious, toNext, downward, tolerance);
                if ((upClass == 2) || (downClass == 2))
                {
                    return;
                }
                if (upClass == 1)
                {
                    crossings.Add(start);
                }
                if (downClass == 1)
                {
                    crossings.Add(start);
                }
            }
            else if ((ratio > 0) && (ratio < 1))
            {
                Line2DEx edge = new Line2DEx(start, end);
                edge.MapPointToLine(point);
                Point2DEx crossing = edge.GetPoint(ratio);
                crossings.Add(new Point2DEx(crossing));
            }
            else if ((ratio == 100) && (Math.Abs(start.X - point.X) < tolerance))
            {
                decimal maxY;
                decimal minY;
                if (start.Y > end.Y)
                {
                    maxY = start.Y;
                    minY = end.Y;
                }
                else
                {
                    maxY = end.Y;
                    minY = start.Y;
                }
                if ((point.Y > (minY + tolerance)) && (point.Y < (maxY - tolerance)))
                {
                    state = -100;
                    return;
                }
                Point2DEx toPrevious = Vector2D(prev, start);
                Point2DEx toNext = Vector2D(end, start);
                int upClass = ClassifyDirectionEx(toPrevious, toNext, direction);
                Point2DEx downward = new Point2DEx(0, 0);
                downward = direction.Inverse();
                int downClass = ClassifyDirectionEx(toPrevious, toNext, downward);
                // Both ends of the vertical edge are added, plus an extra copy of an end wherever
                // the neighbouring edges make that end a real crossing. This keeps the pairs in
                // the sorted list consistent.
                if ((upClass == 1) || (downClass == 1))
                {
                    crossings.Add(start);
                }
                crossings.Add(start);
                crossings.Add(end);
                toPrevious = Vector2D(start, end);
                toNext = Vector2D(next, end);
                upClass = ClassifyDirectionEx(toPrevious, toNext, direction);
                downward = direction.Inverse();
                downClass = ClassifyDirectionEx(toPrevious, toNext, downward);
                if ((upClass == 1) || (downClass == 1))
                {
                    crossings.Add(end);
                }
            }
        }

        /// <summary>
        /// Rational form of CollectScanlineCrossingEx with exact comparisons. A vertical edge is
        /// detected by a zero X span instead of by the sentinel ratio.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void CollectScanlineCrossingRat(List<Point2DRat> crossings, ref int state, Point2DRat point, Point2DRat prev, Point2DRat start, Point2DRat end, Point2DRat next, Point2DRat direction)
        {
            Rational spanX = end.x - start.x;
            Rational offsetX = point.x - start.x;
            Rational ratio;
            if (spanX == (Rational) 0)
            {
                ratio = (Rational) 100;
                if (start.x == point.x)
                {
                    Rational maxY;
                    Rational minY;
                    if (start.Y > end.Y)
                    {
                        maxY = start.Y;
                        minY = end.Y;
                    }
                    else
                    {
                        maxY = end.Y;
                        minY = start.Y;
                    }
                    if ((point.Y > minY) && (point.Y < maxY))
                    {
                        state = -100;
                        return;
                    }
                    Point2DRat toPrevious = Vector2D(prev, start);
                    Point2DRat toNext = Vector2D(end, start);
                    int upClass = ClassifyDirectionRat(toPrevious, toNext, direction);
                    Point2DRat downward = new Point2DRat((Rational) 0, (Rational) 0);
                    downward = direction.Inverse();
                    int downClass = ClassifyDirectionRat(toPrevious, toNext, downward);
                    if ((upClass == 1) || (downClass == 1))
                    {
                        crossings.Add(start);
                    }
                    crossings.Add(start);
                    crossings.Add(end);
                    toPrevious = Vector2D(start, end);
                    toNext = Vector2D(next, end);
                    upClass = ClassifyDirectionRat(toPrevious, toNext, direction);
                    downward = direction.Inverse();
                    downClass = ClassifyDirectionRat(toPrevious, toNext, downward);
                    if ((upClass == 1) || (downClass == 1))
                    {
                        crossings.Add(end);
                    }
                    return;
                }
            }
            else
            {
                ratio = offsetX / spanX;
                if (end.x == point.x)
                {
                    return;
                }
                if (offsetX == (Rational) 0)
                {
                    Point2DRat toPrevious = Vector2D(prev, start);
                    Point2DRat toNext = Vector2D(end, start);
                    int upClass = ClassifyDirectionRat(toPrevious, toNext, direction);
                    Point2DRat downward = new Point2DRat((Rational) 0, (Rational) 0);
                    downward = direction.Inverse();
                    int downClass = ClassifyDirectionRat(toPrevious, toNext, downward);
                    if ((upClass == 2) || (downClass == 2))
                    {
                        return;
                    }
                    if (upClass == 1)
                    {
                        crossings.Add(start);
                    }
                    if (downClass == 1)
                    {
                        crossings.Add(start);
                    }
                    return;
                }
                if ((ratio > (Rational) 0) && (ratio < (Rational) 1))
                {
                    Line2DRat edge = new Line2DRat(start, end);
                    Point2DRat crossing = edge.GetPoint(ratio);
                    crossings.Add(new Point2DRat(crossing));
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static decimal ToDegreeD(decimal radian)
        {
            return ((radian * 180.0m) / 3.14159265358979m);
        }

        /// <summary>
        /// Signed perpendicular distance of point from the line through p0, given the line's span
        /// bx_ax and by_ay and its length l, so that many points can be tested against one line
        /// cheaply. l2 is not used. A zero length returns a very large sentinel instead of
        /// dividing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static decimal PendDistToLine(Point2DEx p0, Point2DEx point, decimal l2, decimal l, decimal bx_ax, decimal by_ay)
        {
            decimal offsetY = p0.y - point.y;
            decimal offsetX = p0.x - point.x;
            if (l == 0)
            {
                return 79228162514264337593543950.34m;
            }
            return ((((offsetY * bx_ax) - (offsetX * by_ay)) / l));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static decimal PendDistToLine(Point2DEx p0, Point3DEx point, decimal l2, decimal l, decimal bx_ax, decimal by_ay)
        {
            decimal offsetY = p0.y - point.y;
            decimal offsetX = p0.x - point.x;
            if (l == 0)
            {
                return 79228162514264337593543950.34m;
            }
            return ((((offsetY * bx_ax) - (offsetX * by_ay)) / l));
        }

        /// <summary>
        /// D of the plane equation N.P + D = 0 for a plane through Point with normal Normal.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static decimal PlaneDistance(Point3DEx Normal, Point3DEx Point)
        {
            decimal offset = 0;
            offset = -((((Normal.X * Point.X) + (Normal.Y * Point.Y)) + (Normal.Z * Point.Z)));
            return offset;
        }

        /// <summary>
        /// Decimal frame with yAxis as Y, yAxis x normal as X, and normal as Z.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void BuildDecimalBasisMatrixReversed(Point3DEx normal, Point3DEx yAxis, TransformMatrix matrix)
        {
            Point3DEx xAxis = new Point3DEx(0, 0, 0);
            normal.Normalize();
            yAxis.Normalize();
            xAxis.crossProd(yAxis, normal);
            xAxis.Normalize();
            matrix.SetFromColumns(xAxis, yAxis, normal);
        }

        /// <summary>
        /// Decimal normal (T2 - T0) x (T1 - T0), scaled to unit length.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Point3DEx NormalSolid(Point3DEx[] Triangle)
        {
            Point3DEx toT2 = Vector(Triangle[2], Triangle[0]);
            Point3DEx toT1 = Vector(Triangle[1], Triangle[0]);
            Point3DEx normal = new Point3DEx(0, 0, 0);
            normal = CrossProduct(toT2, toT1);
            normal.Normalize();
            return normal;
        }

        /// <summary>
        /// Rational normal (T2 - T0) x (T1 - T0), left unnormalized so it stays exact.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Point3DRat NormalSolid(Point3DRat[] Triangle)
        {
            Point3DRat toT2 = Vector(Triangle[2], Triangle[0]);
            Point3DRat toT1 = Vector(Triangle[1], Triangle[0]);
            Point3DRat normal = new Point3DRat((Rational) 0, (Rational) 0, (Rational) 0);
            return (normal = CrossProduct(toT2, toT1));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Point3DEx CrossProduct(Point3DEx Vector1, Point3DEx Vector2)
        {
            return new Point3DEx(0, 0, 0) { X = (Vector1.Y * Vector2.Z) - (Vector1.Z * Vector2.Y), Y = (Vector1.Z * Vector2.X) - (Vector1.X * Vector2.Z), Z = (Vector1.X * Vector2.Y) - (Vector1.Y * Vector2.X) };
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Point3DRat CrossProduct(Point3DRat Vector1, Point3DRat Vector2)
        {
            return new Point3DRat((Rational) 0, (Rational) 0, (Rational) 0) { X = (Vector1.Y * Vector2.Z) - (Vector1.Z * Vector2.Y), Y = (Vector1.Z * Vector2.X) - (Vector1.X * Vector2.Z), Z = (Vector1.X * Vector2.Y) - (Vector1.Y * Vector2.X) };
        }

        /// <summary>
        /// True only for a strictly positive dot product. Perpendicular vectors give false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool DotProductDirection(Point3DEx vek1, Point3DEx vek2)
        {
            decimal dot = Dot(vek1, vek2);
            if (dot > 0m)
            {
                return true;
            }
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool DotProductDirection(Point3DRat vek1, Point3DRat vek2)
        {
            Rational dot = Dot(vek1, vek2);
            if (dot > (Rational) 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Point where the line through vLine[0] and vLine[1] meets the plane N.P + distance = 0. A
        /// line parallel to the plane returns vLine[0].
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Point3DEx IntersectionPoint(Point3DEx vNormal, Point3DEx[] vLine, decimal distance)
        {
            Point3DEx result = new Point3DEx(0, 0, 0);
            Point3DEx direction = new Point3DEx(0, 0, 0);
            decimal numerator = 0.0m;
            decimal denominator = 0.0m;
            decimal distanceAlong = 0.0m;
            direction = Vector(vLine[1], vLine[0]);
            // With a unit direction, distanceAlong is a distance in drawing units along the line
            // instead of a fraction of the segment.
            direction.Normalize();
            numerator = -((((vNormal.X * vLine[0].X) + (vNormal.Y * vLine[0].Y)) + (vNormal.Z * vLine[0].Z)) + distance);
            denominator = Dot(vNormal, direction);
            if (denominator == 0.0m)
            {
                return vLine[0];
            }
            distanceAlong = numerator / denominator;
            result.X = vLine[0].X + (direction.X * distanceAlong);
            result.Y = vLine[0].Y + (direction.Y * distanceAlong);
            result.Z = vLine[0].Z + (direction.Z * distanceAlong);
            return result;
        }

        /// <summary>
        /// Decimal form of SegmentIntersection3D. Parallel lines make the decimal division by zero
        /// throw DivideByZeroException instead of producing infinity.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool LineIntersection(Point3DEx a0, Point3DEx a1, Point3DEx b0, Point3DEx b1, ref Point3DEx silang, out decimal Ua, out decimal Ub)
        {
            Ub = ((((b0.Y - a0.Y) * (a1.X - a0.X)) - ((b0.X - a0.X) * (a1.Y - a0.Y))) / (((b1.X - b0.X) * (a1.Y - a0.Y)) - ((b1.Y - b0.Y) * (a1.X - a0.X))));
            silang.X = ((b1.X - b0.X) * Ub) + b0.X;
            silang.Y = ((b1.Y - b0.Y) * Ub) + b0.Y;
            silang.Z = ((b1.Z - b0.Z) * Ub) + b0.Z;
            if (Math.Abs((double) (a1.X - a0.X)) < 0.1)
            {
                if (Math.Abs((double) (a1.Y - a0.Y)) < 0.1)
                {
                    Ua = (silang.Z - a0.Z) / (a1.Z - a0.Z);
                }
                else
                {
                    Ua = (silang.Y - a0.Y) / (a1.Y - a0.Y);
                }
            }
            else
            {
                Ua = (silang.X - a0.X) / (a1.X - a0.X);
            }
            decimal margin = 0.0000m;
            return (((Ub >= margin) && (Ub <= (1 - margin))) && ((Ua >= margin) && (Ua <= (1 - margin))));
        }

        /// <summary>
        /// Decimal 2D form. It throws DivideByZeroException for parallel lines.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool LineIntersection(Point2DEx a0, Point2DEx a1, Point2DEx b0, Point2DEx b1, out Point2DEx silang, out decimal Ua, out decimal Ub)
        {
            Ua = 10m;
            Ub = 10m;
            Ub = ((((b0.y - a0.y) * (a1.x - a0.x)) - ((b0.x - a0.x) * (a1.y - a0.y))) / (((b1.x - b0.x) * (a1.y - a0.y)) - ((b1.y - b0.y) * (a1.x - a0.x))));
            silang.x = ((b1.x - b0.x) * Ub) + b0.x;
            silang.y = ((b1.y - b0.y) * Ub) + b0.y;
            if (Math.Abs((double) (a1.x - a0.x)) < 0.1)
            {
                Ua = (silang.y - a0.y) / (a1.y - a0.y);
            }
            else
            {
                Ua = (silang.x - a0.x) / (a1.x - a0.x);
            }
            decimal margin = 0.0000m;
            return (((Ub >= margin) && (Ub <= (1 - margin))) && ((Ua >= margin) && (Ua <= (1 - margin))));
        }

        /// <summary>
        /// Decimal form with an early exit when the hit lies off segment b. There is no tolerance.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool LineIntersectionLimit(Point2DEx a0, Point2DEx a1, Point2DEx b0, Point2DEx b1, out Point2DEx silang, out decimal Ua, out decimal Ub)
        {
            Ub = ((((b0.y - a0.y) * (a1.x - a0.x)) - ((b0.x - a0.x) * (a1.y - a0.y))) / (((b1.x - b0.x) * (a1.y - a0.y)) - ((b1.y - b0.y) * (a1.x - a0.x))));
            if ((Ub < 0m) || (Ub > 1m))
            {
                Ua = 0m;
                Ub = 0m;
                silang = new Point2DEx(0, 0);
                return false;
            }
            silang.x = ((b1.x - b0.x) * Ub) + b0.x;
            silang.y = ((b1.y - b0.y) * Ub) + b0.y;
            if (Math.Abs((double) (a1.x - a0.x)) < 0.1)
            {
                Ua = (silang.y - a0.y) / (a1.y - a0.y);
            }
            else
            {
                Ua = (silang.x - a0.x) / (a1.x - a0.x);
            }
            return ((Ua >= 0m) && (Ua <= 1m));
        }

        /// <summary>
        /// As the overload above, with a's span (a10x, a10y) supplied by the caller. The span must
        /// equal a1 - a0.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool LineIntersectionLimit(Point2DEx a0, Point2DEx a1, Point2DEx b0, Point2DEx b1, out Point2DEx silang, out decimal Ua, out decimal Ub, ref decimal a10x, ref decimal a10y)
        {
            Ub = ((((b0.y - a0.y) * a10x) - ((b0.x - a0.x) * a10y)) / (((b1.x - b0.x) * a10y) - ((b1.y - b0.y) * a10x)));
            if ((Ub < 0m) || (Ub > 1m))
            {
                Ua = 0m;
                Ub = 0m;
                silang = new Point2DEx(0, 0);
                return false;
            }
            silang.x = ((b1.x - b0.x) * Ub) + b0.x;
            silang.y = ((b1.y - b0.y) * Ub) + b0.y;
            if (Math.Abs((double) a10x) < 0.1)
            {
                Ua = (silang.y - a0.y) / a10y;
            }
            else
            {
                Ua = (silang.x - a0.x) / a10x;
            }
            return ((Ua >= 0m) && (Ua <= 1m));
        }

        /// <summary>
        /// Decimal arbitrary axis frame. The helper-axis choice is made in double with the same
        /// 1/64 threshold as GetMatrixDxf.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void BuildDecimalAxisMatrix(Point3DEx normal, TransformMatrix matrix)
        {
            Point3DEx worldY = new Point3DEx(0, 1, 0);
            Point3DEx worldZ = new Point3DEx(0, 0, 1);
            Point3DEx yAxis = new Point3DEx(0, 1, 0);
            Point3DEx xAxis = new Point3DEx(1, 0, 0);
            normal.Normalize();
            double axisThreshold = 0.015625;
            if ((Math.Abs((double) normal.x) < axisThreshold) && (Math.Abs((double) normal.y) < axisThreshold))
            {
                xAxis.crossProd(worldY, normal);
            }
            else
            {
                xAxis.crossProd(worldZ, normal);
            }
            yAxis.crossProd(normal, xAxis);
            matrix.SetFromColumns(xAxis, yAxis, normal);
        }

        /// <summary>
        /// Rational arbitrary axis frame. The 1/64 choice is made on a normalized double copy so
        /// the rational normal stays exact until the final Normalize.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void BuildRationalAxisMatrix(Point3DRat normal, sdMatrixRat matrix)
        {
            Point3DRat worldY = new Point3DRat((Rational) 0, (Rational) 1, (Rational) 0);
            Point3DRat worldZ = new Point3DRat((Rational) 0, (Rational) 0, (Rational) 1);
            Point3DRat yAxis = new Point3DRat((Rational) 0, (Rational) 1, (Rational) 0);
            Point3DRat xAxis = new Point3DRat((Rational) 1, (Rational) 0, (Rational) 0);
            double axisThreshold = 0.015625;
            Point3D unitNormal = normal.To3D;
            unitNormal.Normalize();
            if ((Math.Abs(unitNormal.x) < axisThreshold) && (Math.Abs(unitNormal.y) < axisThreshold))
            {
                xAxis.crossProd(worldY, normal);
            }
            else
            {
                xAxis.crossProd(worldZ, normal);
            }
            yAxis.crossProd(normal, xAxis);
            xAxis.Normalize();
            yAxis.Normalize();
            normal.Normalize();
            matrix.SetMatrix(xAxis, yAxis, normal);
        }

        /// <summary>
        /// Like BuildRationalAxisMatrix, but the normal is normalized first and the X and Y axes
        /// are not normalized.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void BuildRationalAxisMatrixAbs(Point3DRat normal, sdMatrixRat matrix)
        {
            Point3DRat worldY = new Point3DRat((Rational) 0, (Rational) 1, (Rational) 0);
            Point3DRat worldZ = new Point3DRat((Rational) 0, (Rational) 0, (Rational) 1);
            Point3DRat yAxis = new Point3DRat((Rational) 0, (Rational) 1, (Rational) 0);
            Point3DRat xAxis = new Point3DRat((Rational) 1, (Rational) 0, (Rational) 0);
            double axisThreshold = 0.015625;
            normal.Normalize();
            if ((Rational.Abs(normal.x) < (Rational) axisThreshold) && (Rational.Abs(normal.y) < (Rational) axisThreshold))
            {
                xAxis.crossProd(worldY, normal);
            }
            else
            {
                xAxis.crossProd(worldZ, normal);
            }
            yAxis.crossProd(normal, xAxis);
            matrix.SetMatrix(xAxis, yAxis, normal);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Point3DEx Vector(Point3DEx Point1, Point3DEx Point2)
        {
            return Point1 - Point2;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Point3DRat Vector(Point3DRat Point1, Point3DRat Point2)
        {
            return Point1 - Point2;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Point2DRat Vector2D(Point3DRat Point1, Point3DRat Point2)
        {
            return new Point2DRat(Point1.x - Point2.x, Point1.y - Point2.y);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Point2DEx Vector2D(Point2DEx Point1, Point2DEx Point2)
        {
            return Point1 - Point2;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Point2DRat Vector2D(Point2DRat Point1, Point2DRat Point2)
        {
            return Point1 - Point2;
        }

        /// <summary>
        /// Degrees to radians. 90 gives 1.5707963267948966.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double Toradian(double degree)
        {
            return (((degree / 180.0) * Math.PI));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double ToDegree(double radian)
        {
            return (((radian * 180.0) / Math.PI));
        }

        /// <summary>
        /// Newton iteration for a decimal square root, starting from number / 2. The first step may
        /// rise above the root, and from then on each step falls. The loop stops once a step no
        /// longer decreases, or after 100 steps. For 1 the estimates go 0.5, 1.25, 1.025, and so on
        /// toward 1.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static decimal Sqrt(decimal number)
        {
            decimal estimate = number / 2;
            decimal lastCalculationValue = estimate;
            // A zero input returns 0 at once, which avoids dividing by zero in the first step.
            if (estimate == 0)
            {
                return 0;
            }
            for (int i = 0; i < 100; i++)
            {
                estimate = (estimate + (number / estimate)) / 2;
                if ((estimate >= lastCalculationValue) && (i > 0))
                {
                    return estimate;
                }
                lastCalculationValue = estimate;
            }
            return estimate;
        }

        /// <summary>
        /// Same arbitrary axis construction as GetMatrixDxf.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void GetOcsMatrix(Point3D N, sdMatrix MatrixForm)
        {
            Point3D worldY = new Point3D(0.0, 1.0, 0.0);
            Point3D worldZ = new Point3D(0.0, 0.0, 1.0);
            Point3D yAxis = new Point3D(0.0, 1.0, 0.0);
            Point3D xAxis = new Point3D(1.0, 0.0, 0.0);
            N.Normalize();
            double axisThreshold = 0.015625;
            if ((Math.Abs(N.X) < axisThreshold) && (Math.Abs(N.Y) < axisThreshold))
            {
                xAxis.crossProd(worldY, N);
            }
            else
            {
                xAxis.crossProd(worldZ, N);
            }
            yAxis.crossProd(N, xAxis);
            MatrixForm.SetMatrix(xAxis, yAxis, N);
        }

        /// <summary>
        /// Polar angle of a 2D decimal vector in degrees, in the range [0, 360). Axis directions
        /// are exact. The zero vector returns the sentinel 1000.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static decimal FindAngle(Point2DEx vector)
        {
            if (vector.x == 0m && vector.y == 0m)
            {
                return 1000;
            }
            if ((vector.x == 0m) && (vector.y > 0m))
            {
                return 90;
            }
            if ((vector.x == 0m) && (vector.y < 0m))
            {
                return 270;
            }
            if ((vector.x < 0m) && (vector.y == 0m))
            {
                return 180;
            }
            if ((vector.x > 0m) && (vector.y == 0m))
            {
                return 0;
            }
            // Atan only covers -90 to 90, so the quadrant decides how its magnitude is turned into
            // the full angle. (-1,-1) gives 180 + 45 = 225.
            if ((vector.x > 0m) && (vector.y > 0m))
            {
                return ToDegreeD((decimal) Math.Atan((double) vector.y / (double) vector.x));
            }
            if ((vector.x < 0m) && (vector.y < 0m))
            {
                return (180 + Math.Abs(ToDegreeD((decimal) Math.Atan((double) vector.y / (double) vector.x))));
            }
            if ((vector.x < 0m) && (vector.y > 0m))
            {
                return (180 - Math.Abs(ToDegreeD((decimal) Math.Atan((double) vector.y / (double) vector.x))));
            }
            return (360 - Math.Abs(ToDegreeD((decimal) Math.Atan((double) vector.y / (double) vector.x))));
        }

        /// <summary>
        /// Decimal polar angle of the X and Y components. A zero vector reaches Atan(NaN), and
        /// casting that to decimal throws, so the handler logs the error and 0 is returned.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static decimal FindAngle(Point3DEx vector)
        {
            try
            {
                if ((vector.x == 0m) && (vector.y > 0m))
                {
                    return 90;
                }
                if ((vector.x == 0m) && (vector.y < 0m))
                {
                    return 270;
                }
                if ((vector.x < 0m) && (vector.y == 0m))
                {
                    return 180;
                }
                if ((vector.x > 0m) && (vector.y == 0m))
                {
                    return 0;
                }
                if ((vector.x > 0m) && (vector.y > 0m))
                {
                    return ToDegreeD((decimal) Math.Atan((double) vector.y / (double) vector.x));
                }
                if ((vector.x < 0m) && (vector.y < 0m))
                {
                    return (180 + Math.Abs(ToDegreeD((decimal) Math.Atan((double) vector.y / (double) vector.x))));
                }
                if ((vector.x < 0m) && (vector.y > 0m))
                {
                    return (180 - Math.Abs(ToDegreeD((decimal) Math.Atan((double) vector.y / (double) vector.x))));
                }
                return (360 - Math.Abs(ToDegreeD((decimal) Math.Atan((double) vector.y / (double) vector.x))));
            }
            catch (Exception exception)
            {
                Console.WriteLine(Resources.StringTable.GetString2(0xa7c) + exception.ToString());
            }
            return 0;
        }

        /// <summary>
        /// Polar angle in degrees, in the range [0, 360). The zero vector falls through every test
        /// and returns NaN.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double FindAngle(Point2D vector)
        {
            if ((vector.x == 0.0) && (vector.y > 0.0))
            {
                return 90.0;
            }
            if ((vector.x == 0.0) && (vector.y < 0.0))
            {
                return 270.0;
            }
            if ((vector.x < 0.0) && (vector.y == 0.0))
            {
                return 180.0;
            }
            if ((vector.x > 0.0) && (vector.y == 0.0))
            {
                return 0.0;
            }
            if ((vector.x > 0.0) && (vector.y > 0.0))
            {
                return ToDegree(Math.Atan(vector.y / vector.x));
            }
            if ((vector.x < 0.0) && (vector.y < 0.0))
            {
                return (180.0 + Math.Abs(ToDegree(Math.Atan(vector.y / vector.x))));
            }
            if ((vector.x < 0.0) && (vector.y > 0.0))
            {
                return (180.0 - Math.Abs(ToDegree(Math.Atan(vector.y / vector.x))));
            }
            return (360.0 - Math.Abs(ToDegree(Math.Atan(vector.y / vector.x))));
        }

        /// <summary>
        /// Polar angle of a 3D vector's X and Y components only. Z is ignored.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double FindAngle(Point3D vector)
        {
            if ((vector.X == 0.0) && (vector.Y > 0.0))
            {
                return 90.0;
            }
            if ((vector.X == 0.0) && (vector.Y < 0.0))
            {
                return 270.0;
            }
            if ((vector.X < 0.0) && (vector.Y == 0.0))
            {
                return 180.0;
            }
            if ((vector.X > 0.0) && (vector.Y == 0.0))
            {
                return 0.0;
            }
            if ((vector.X > 0.0) && (vector.Y > 0.0))
            {
                return ToDegree(Math.Atan(vector.Y / vector.X));
            }
            if ((vector.X < 0.0) && (vector.Y < 0.0))
            {
                return (180.0 + Math.Abs(ToDegree(Math.Atan(vector.Y / vector.X))));
            }
            if ((vector.X < 0.0) && (vector.Y > 0.0))
            {
                return (180.0 - Math.Abs(ToDegree(Math.Atan(vector.Y / vector.X))));
            }
            return (360.0 - Math.Abs(ToDegree(Math.Atan(vector.Y / vector.X))));
        }

        /// <summary>
        /// Unsigned angle from 0 to 180 degrees, clamped against rounding. A zero vector gives NaN.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double AngleBetweenVectors(Point3D Vector1, Point3D Vector2)
        {
            double dot = Dot(Vector1, Vector2);
            double lengthProduct = Magnitude(Vector1) * Magnitude(Vector2);
            double cosine = dot / lengthProduct;
            if (cosine > 1.0)
            {
                cosine = 1.0;
            }
            else if (cosine < -1.0)
            {
                cosine = -1.0;
            }
            double radians = Math.Acos(cosine);
            return (radians * 57.29577951308232);
        }

        /// <summary>
        /// Signed distance of point from the line through StartPoint and EndPoint. Start (0,0), end
        /// (2,0) and point (1,3) give (-3*2 - (-1)*0) / 4 * 2 = -3, so points to the left of the
        /// direction are negative.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double PendDistToLine(Point2D point, Point2D StartPoint, Point2D EndPoint)
        {
            double lineDx = EndPoint.x - StartPoint.x;
            double lineDy = EndPoint.y - StartPoint.y;
            double offsetY = StartPoint.y - point.y;
            double offsetX = StartPoint.x - point.x;
            double length = Math.Sqrt((lineDx * lineDx) + (lineDy * lineDy));
            double distanceOverLength = ((offsetY * lineDx) - (offsetX * lineDy)) / (length * length);
            return (distanceOverLength * length);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static decimal PendDistToLine(Point2DEx point, Point2DEx p0, Point2DEx EndPoint)
        {
            decimal lineDx = EndPoint.x - p0.x;
            decimal lineDy = EndPoint.y - p0.y;
            decimal offsetY = p0.y - point.y;
            decimal offsetX = p0.x - point.x;
            decimal length = (decimal) Math.Sqrt((double) ((lineDx * lineDx) + (lineDy * lineDy)));
            decimal distanceOverLength = ((offsetY * lineDx) - (offsetX * lineDy)) / (length * length);
            return (distanceOverLength * length);
        }

        /// <summary>
        /// Unsigned distance from point to its projection on the infinite line. A zero-length line
        /// divides 0 by 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double PendDistToLineTest(Point2D point, Point2D p0, Point2D EndPoint)
        {
            Point2D u = EndPoint - p0;
            Point2D v = point - p0;
            double projection = Dot(v, u);
            double lengthSquared = Dot(u, u);
            double lineParam = projection / lengthSquared;
            Point2D foot = p0 + (lineParam * u);
            Point2D offset = point - foot;
            return Math.Sqrt(Dot(offset, offset));
        }

        /// <summary>
        /// Signed distance with the line's squared length l2 and length l precomputed by the
        /// caller. Dividing by l2 and multiplying by l equals dividing by l.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double PendDistToLine(Point2D p0, Point2D point, double l2, double l, double bx_ax, double by_ay)
        {
            double offsetY = p0.y - point.y;
            double offsetX = p0.x - point.x;
            double distanceOverLength = ((offsetY * bx_ax) - (offsetX * by_ay)) / l2;
            return (distanceOverLength * l);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double PendDistToLine(Point2D p0, Point3D point, double l2, double l, double bx_ax, double by_ay)
        {
            double offsetY = p0.y - point.y;
            double offsetX = p0.x - point.x;
            double distanceOverLength = ((offsetY * bx_ax) - (offsetX * by_ay)) / l2;
            return (distanceOverLength * l);
        }

        /// <summary>
        /// Vector from the plane to point along the unit normal: the normal scaled by the signed
        /// distance.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Point3D PlaneScaledNormal(Point3D[] plane, Point3D point)
        {
            Point3D N = Normal(plane);
            double distance = 0.0;
            double offset = PlaneOffset(N, plane[0]);
            distance = (((N.X * point.X) + (N.Y * point.Y)) + (N.Z * point.Z)) + offset;
            double normalLength = Magnitude(N);
            if (normalLength != 0.0)
            {
                N.X *= distance / normalLength;
                N.Y *= distance / normalLength;
                N.Z *= distance / normalLength;
            }
            return N;
        }

        /// <summary>
        /// Points on an arc from start to end in the XY plane, at start's Z. bulge is the ratio of
        /// the arc's height to half the chord, so 1 gives a half circle. A negative bulge swaps the
        /// angles so the arc turns the other way. Coincident ends give null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Point3D[] ArcThroughTwoPoints(Point3D start, Point3D end, double bulge, int count)
        {
            Line2D chord = new Line2D(new Point2D(start.x, start.y), new Point2D(end.x, end.y));
            Point3D center = new Point3D();
            double radius = 0.0, startAngle = 0.0;
            double endAngle = 0.0;
            double chordLength = start.Distance(end);
            if (chordLength == 0.0)
            {
                return null;
            }
            Point3D midpoint = start.midPoint(end);
            // Height of the arc above the chord. For a chord of 2 and a bulge of 1 it is 1.
            double height = (bulge * chordLength) / 2.0;
            // Radius from half-chord c and height s: r = (c*c + s*s) / (2s). For c = 1 and s = 1
            // the radius is 1.
            radius = ((((chordLength / 2.0) * (chordLength / 2.0)) + (height * height)) / (height * 2.0));
            // The end of the chord line rotated by 90 degrees and sized to r - s, then moved to
            // the chord's midpoint, is taken as the centre.
            Line2D toCenter = chord.Rotate(90.0, radius - height);
            toCenter.Move(new Point2D(midpoint.x - start.x, midpoint.Y - start.Y));
            center = new Point3D(toCenter.End.x, toCenter.End.Y, start.z);
            Point3D startVector = start - center;
            Point3D endVector = end - center;
            startAngle = FindAngle(startVector);
            endAngle = FindAngle(endVector);
            double swap = 0.0;
            if (bulge < 0.0)
            {
                swap = startAngle;
                startAngle = endAngle;
                endAngle = swap;
            }
            Point3D[] points = new Point3D[count];
            // count must be at least 2, because FillArcPoints divides by count - 1.
            FillArcPoints(startAngle, endAngle, Math.Abs(radius), count, points);
            for (int i = 0; i < points.Length; i++)
            {
                points[i] += center;
            }
            return points;
        }

        /// <summary>
        /// count points from startAngle through startAngle + sweep, in degrees, centred on the
        /// origin. Start 0, sweep 90 and count 5 give angles 0, 22.5, 45, 67.5 and 90. Fewer than 5
        /// points returns null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Point3DList GenerateArcPoints(double startAngle, double sweep, double radius, int count)
        {
            double step;
            if (count < 5)
            {
                return null;
            }
            double angle = startAngle;
            Point3DList points = new Point3DList();
            step = sweep / (count - 1);
            for (int i = 0; i < count; i++)
            {
                Point3D point = new Point3D(0.0, 0.0, 0.0);
                point.X = radius * Math.Cos(Toradian(angle));
                point.Y = radius * Math.Sin(Toradian(angle));
                point.Z = 0.0;
                angle += step;
                points.Add(point);
            }
            return points;
        }

        /// <summary>
        /// Fills points with count positions around the origin, from startAngle to endAngle, with
        /// the angles in degrees.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void FillArcPoints(double startAngle, double endAngle, double radius, int count, Point3D[] points)
        {
            double step;
            double angle = startAngle;
            int slot = 0;
            // An end angle below the start is moved up by 360, so the sweep always runs
            // counter-clockwise. Start 300 and end 30 become a 90-degree sweep.
            if (endAngle < startAngle)
            {
                endAngle += 360.0;
            }
            step = (endAngle - startAngle) / (count - 1);
            if (startAngle > endAngle)
            {
                step = Math.Abs(step);
            }
            int steps = 0;
            while (true)
            {
                // At most 33 points are written in the loop. For a larger count, the next slot
                // receives the exact end angle and later slots stay as they were.
                if (slot >= 0x21)
                {
                    break;
                }
                points[slot].X = radius * Math.Cos(Toradian(angle));
                points[slot].Y = radius * Math.Sin(Toradian(angle));
                points[slot++].Z = 0.0;
                angle += step;
                steps++;
                if (steps >= count)
                {
                    break;
                }
            }
            if (slot < count)
            {
                points[slot].X = radius * Math.Cos(Toradian(endAngle));
                points[slot].Y = radius * Math.Sin(Toradian(endAngle));
                points[slot++].Z = 0.0;
            }
        }

        /// <summary>
        /// As GenerateArcPoints, but with an end angle instead of a sweep. An end below the start
        /// runs clockwise and is not wrapped.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Point3DList GenerateArcPointsRange(double startAngle, double endAngle, double radius, int count)
        {
            double step;
            if (count < 5)
            {
                return null;
            }
            double angle = startAngle;
            Point3DList points = new Point3DList();
            step = (endAngle - startAngle) / (count - 1);
            for (int i = 0; i < count; i++)
            {
                Point3D point = new Point3D(0.0, 0.0, 0.0);
                point.X = radius * Math.Cos(Toradian(angle));
                point.Y = radius * Math.Sin(Toradian(angle));
                point.Z = 0.0;
                angle += step;
                points.Add(point);
            }
            return points;
        }

        /// <summary>
        /// As GenerateArcPointsRange, with the points offset by center.X and center.Y. Z is always
        /// 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Point3DList GenerateArcPointsAroundCenter(double startAngle, double endAngle, double radius, int count, Point3D center)
        {
            double step;
            if (count < 5)
            {
                return null;
            }
            double angle = startAngle;
            Point3DList points = new Point3DList();
            step = (endAngle - startAngle) / (count - 1);
            for (int i = 0; i < count; i++)
            {
                Point3D point = new Point3D(0.0, 0.0, 0.0);
                point.X = center.x + (radius * Math.Cos(Toradian(angle)));
                point.Y = center.Y + (radius * Math.Sin(Toradian(angle)));
                point.Z = 0.0;
                angle += step;
                points.Add(point);
            }
            return points;
        }

        /// <summary>
        /// 2D pie outline points around ctr from start to end degrees. At least 5 points are
        /// required, or null is returned.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<Point2D> GenerateArcPie(double start, double end, double radius, int numOfPoints, Point2D ctr)
        {
            double step;
            List<Point2D> points;
            if (numOfPoints < 5)
            {
                return null;
            }
            double angle = start;
            points = new List<Point2D>();
            step = (end - start) / (numOfPoints - 1);
            for (int i = 0; i < numOfPoints; i++)
            {
                Point2D point = new Point2D(0.0, 0.0);
                point.X = ctr.x + (radius * Math.Cos(Toradian(angle)));
                point.Y = ctr.Y + (radius * Math.Sin(Toradian(angle)));
                angle += step;
                points.Add(point);
            }
            return points;
        }

        /// <summary>
        /// 3D form. Only 4 points are required. Z is left at 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Point3DList GenerateArcPie(double start, double end, double radius, int numOfPoints, Point3D ctr)
        {
            double step;
            Point3DList points;
            if (numOfPoints < 4)
            {
                return null;
            }
            double angle = start;
            points = new Point3DList();
            step = (end - start) / (numOfPoints - 1);
            for (int i = 0; i < numOfPoints; i++)
            {
                Point3D point = new Point3D(0.0, 0.0, 0.0);
                point.X = ctr.x + (radius * Math.Cos(Toradian(angle)));
                point.Y = ctr.Y + (radius * Math.Sin(Toradian(angle)));
                angle += step;
                points.Add(point);
            }
            return points;
        }

        /// <summary>
        /// Elliptical form with separate X and Y radii. The angle is the parametric angle, not the
        /// polar angle of the resulting point.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Point3DList GenerateArcPie(double start, double end, double radiusX, double radiusY, int numOfPoints, Point3D ctr)
        {
            double step;
            Point3DList points;
            if (numOfPoints < 4)
            {
                return null;
            }
            double angle = start;
            points = new Point3DList();
            step = (end - start) / (numOfPoints - 1);
            for (int i = 0; i < numOfPoints; i++)
            {
                Point3D point = new Point3D(0.0, 0.0, 0.0);
                point.X = ctr.x + (radiusX * Math.Cos(Toradian(angle)));
                point.Y = ctr.Y + (radiusY * Math.Sin(Toradian(angle)));
                angle += step;
                points.Add(point);
            }
            return points;
        }

        /// <summary>
        /// Splits a polyline into dashes of a line type and turns each dash into a quad whose width
        /// tapers along the whole length. Positive pattern entries are dashes, negative entries are
        /// gaps and zero entries are dots. Dots become a pair of points across the line in markers.
        /// A null or empty pattern copies the points unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void GenerateDashedLineSegments(double[] pattern, Point3DList points, bool closed, Point3DList segments, Point3DList markers, double startWidth, double endWidth, double z)
        {
            int index;
            if (pattern == null)
            {
                segments.AddRange(points);
            }
            else if (pattern.Length <= 0)
            {
                segments.AddRange(points);
            }
            else
            {
                ArrayList lines = new ArrayList();
                index = 0;
                Line3D line;
                for (; index < (points.Count - 1); index++)
                {
                    line = new Line3D(points[index], points[index + 1]);
                    lines.Add(line);
                }
                if (closed)
                {
                    Line3D closingLine = new Line3D(points[index], points[0]);
                    lines.Add(closingLine);
                }
                int length = pattern.Length;
                // Length of one pattern repeat, the sum of absolute entries.
                double patternLength = 0.0;
                foreach (double entry in pattern)
                {
                    patternLength += Math.Abs(entry);
                }
                index = 0;
                while (index < lines.Count)
                {
                    Line3D checkedLine = lines[index] as Line3D;
                    double repeats = checkedLine.Length / patternLength;
                    // If any segment would hold more than 150 repeats, the whole polyline is drawn
                    // solid as start and end pairs, which bounds the output. A pattern summing to
                    // 0 gives an infinite ratio and also takes this path, so the dash loop below
                    // never runs without advancing.
                    if (repeats > 150.0)
                    {
                        for (int i = 0; i < lines.Count; i++)
                        {
                            Line3D solidLine = lines[i] as Line3D;
                            segments.Add(solidLine.Start);
                            segments.Add(solidLine.End);
                        }
                        return;
                    }
                    index++;
                }
                ArrayList clippers = new ArrayList();
                double totalLength = 0.0;
                for (index = 0; index < lines.Count; index++)
                {
                    Line3D clippedLine = lines[index] as Line3D;
                    double rangeStart = totalLength;
                    double rangeEnd = totalLength + clippedLine.Length;
                    // Each clipper covers the segment's span of distance along the whole polyline,
                    // so a dash can cross joints and is clipped piece by piece.
                    LineClipper3D clipper = new LineClipper3D(clippedLine, rangeStart, rangeEnd);
                    clippers.Add(clipper);
                    totalLength = rangeEnd;
                }
                double dashStart = 0.0;
                double dashEnd = 0.0;
                new Point3DList();
                // The pattern repeats until the running distance passes the total length. The last
                // dash is clipped at the end by the clippers.
                while (dashEnd < totalLength)
                {
                    for (int j = 0; j < length; j++)
                    {
                        dashEnd += Math.Abs(pattern[j]);
                        if (pattern[j] >= 0.0)
                        {
                            if (dashStart == dashEnd)
                            {
                                foreach (LineClipper3D dotClipper in clippers)
                                {
                                    if (dotClipper.IsInRange(dashStart))
                                    {
                                        double fraction = (dashStart - dotClipper.RangeStart) / dotClipper.Segment.Length;
                                        Point3D dotPoint = dotClipper.Segment.GetPoint(fraction);
                                        Point2D[] markerPair = new Point2D[2];
                                        // The width offset grows linearly from startWidth at
                                        // distance 0 to (startWidth + endWidth) / 2 at the end.
                                        // With start 2 and end 6, the offset halfway along is 2 +
                                        // 1 = 3.
                                        double alfa = ((endWidth - startWidth) / 2.0) * dashStart / totalLength;
                                        Line2D dotLine = new Line2D(dotClipper.Segment.Start, dotClipper.Segment.End);
                                        markerPair[0] = dotLine.PerpendicularPoint(startWidth + alfa, true) + new Point2D(dotPoint);
                                        markerPair[1] = dotLine.PerpendicularPoint(startWidth + alfa, false) + new Point2D(dotPoint);
                                        markers.Add(new Point3D(markerPair[0].x, markerPair[0].y, z));
                                        markers.Add(new Point3D(markerPair[1].x, markerPair[1].y, z));
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                foreach (LineClipper3D dashClipper in clippers)
                                {
                                    Point3DList piece = dashClipper.Clip(dashStart, dashEnd);
                                    if ((piece != null) && (piece.Count > 0))
                                    {
                                        double startOffset = ((endWidth - startWidth) / 2.0) * dashStart / totalLength;
                                        double endOffset = ((endWidth - startWidth) / 2.0) * dashEnd / totalLength;
                                        Point3D[] quad = BuildTaperedQuad(piece[0], piece[1], startWidth + startOffset, startWidth + endOffset, z);
                                        segments.AddRange(quad);
                                    }
                                }
                            }
                        }
                        dashStart = dashEnd;
                        if (dashEnd > totalLength)
                        {
                            break;
                        }
                    }
                }
                for (index = 0; index < clippers.Count; index++)
                {
                    LineClipper3D clipperToRelease = clippers[index] as LineClipper3D;
                    clipperToRelease.Release();
                    clipperToRelease = null;
                }
                clippers.Clear();
                clippers = null;
                lines.Clear();
                lines = null;
            }
        }

        /// <summary>
        /// Overload with a limit of 100 pattern repeats per segment before falling back to solid
        /// lines.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void GenerateStraightPatternLine(double[] d, Point3DList point, bool closed, Point3DList points, Point3DList pts)
        {
            GenerateStraightPatternLine(d, point, closed, points, pts, 100);
        }

        /// <summary>
        /// Splits a polyline into dash end-point pairs in points and zero-length dots in pts,
        /// carrying the pattern phase across joints. It keeps the same sign rules as
        /// GenerateDashedLineSegments.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void GenerateStraightPatternLine(double[] d, Point3DList point, bool closed, Point3DList points, Point3DList pts, int lineLimit)
        {
            if (d == null)
            {
                points.AddRange(point);
            }
            else if (d.Length <= 0)
            {
                points.AddRange(point);
            }
            else
            {
                ArrayList lines = new ArrayList();
                int index = 0;
                Line3D line;
                for (; index < (point.Count - 1); index++)
                {
                    line = new Line3D(point[index], point[index + 1]);
                    lines.Add(line);
                }
                if (closed)
                {
                    Line3D closingLine = new Line3D(point[index], point[0]);
                    lines.Add(closingLine);
                }
                int length = d.Length;
                double patternLength = 0.0;
                foreach (double entry in d)
                {
                    patternLength += Math.Abs(entry);
                }
                index = 0;
                while (index < lines.Count)
                {
                    Line3D checkedLine = lines[index] as Line3D;
                    double repeats = checkedLine.Length / patternLength;
                    // A segment holding more than lineLimit repeats makes the whole polyline
                    // solid, which keeps the point count bounded.
                    if (repeats > lineLimit)
                    {
                        for (int i = 0; i < lines.Count; i++)
                        {
                            Line3D solidLine = lines[i] as Line3D;
                            points.Add(solidLine.Start);
                            points.Add(solidLine.End);
                        }
                        return;
                    }
                    index++;
                }
                ArrayList clippers = new ArrayList();
                double totalLength = 0.0;
                for (index = 0; index < lines.Count; index++)
                {
                    Line3D clippedLine = lines[index] as Line3D;
                    double from = totalLength;
                    double to = totalLength + clippedLine.Length;
                    LineClipper3D clipper = new LineClipper3D(clippedLine, from, to);
                    clippers.Add(clipper);
                    totalLength = to;
                }
                double dashStart = 0.0;
                double dashEnd = 0.0;
                new Point3DList();
                while (dashEnd < totalLength)
                {
                    for (int j = 0; j < length; j++)
                    {
                        dashEnd += Math.Abs(d[j]);
                        if (d[j] >= 0.0)
                        {
                            if (dashStart == dashEnd)
                            {
                                foreach (LineClipper3D dotClipper in clippers)
                                {
                                    if (dotClipper.IsInRange(dashStart))
                                    {
                                        double fraction = (dashStart - dotClipper.RangeStart) / dotClipper.Segment.Length;
                                        Point3D dotPoint = dotClipper.Segment.GetPoint(fraction);
                                        pts.Add(dotPoint);
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                foreach (LineClipper3D dashClipper in clippers)
                                {
                                    dashClipper.ClipInto(dashStart, dashEnd, points);
                                }
                            }
                        }
                        dashStart = dashEnd;
                        if (dashEnd > totalLength)
                        {
                            break;
                        }
                    }
                }
                for (index = 0; index < clippers.Count; index++)
                {
                    LineClipper3D clipperToRelease = clippers[index] as LineClipper3D;
                    clipperToRelease.Release();
                    clipperToRelease = null;
                }
                clippers.Clear();
                clippers = null;
                lines.Clear();
                lines = null;
            }
        }

        /// <summary>
        /// Matrix whose columns are the unit directions from quad[3] to quad[0], quad[1] and
        /// quad[2]. They are not orthogonalized, so the result is a rotation only when those
        /// directions are perpendicular.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void BuildMatrixFromQuad(Point3D[] quad, sdMatrix matrix)
        {
            Point3D xAxis = new Point3D(0.0, 0.0, 0.0);
            Point3D yAxis = new Point3D(0.0, 0.0, 0.0);
            Point3D zAxis = new Point3D(0.0, 0.0, 0.0);
            matrix.SetIdentity();
            xAxis = Vector(quad[0], quad[3]);
            yAxis = Vector(quad[1], quad[3]);
            zAxis = Vector(quad[2], quad[3]);
            xAxis.Normalize();
            yAxis.Normalize();
            zAxis.Normalize();
            matrix.SetMatrix(xAxis, yAxis, zAxis);
        }

        /// <summary>
        /// Points where the lines from point touch the circle. It returns false when point is on or
        /// inside the circle. Centre (0,0), radius 1 and point (2,0) give Acos(0.5) = 60 degrees
        /// and tangent points (0.5, 0.866) and (0.5, -0.866).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool TangentPointsFromCircle(Point2D center, double radius, Point2D point, out Point2D[] tangents)
        {
            double num = radius;
            double distance = center.Distance(point);

            if (distance <= num)
            {
                tangents = new Point2D[2];
                return false;
            }

            point -= center;
            double tangentAngle = Math.Acos(num / distance);
            // Atan gives only -90 to 90 degrees. Points in the left half, with a polar angle
            // between 90 and 270, get 180 degrees added below. For x = 0, Atan of plus or minus
            // infinity gives plus or minus 90 degrees, which needs no correction.
            double pointAngle = Math.Atan(point.y / point.x);
            double quadrantShift = 0.0;
            double polarAngle = FindAngle(point);
            if ((polarAngle > 90.0) && (polarAngle < 270.0))
            {
                quadrantShift = Toradian(180.0);
            }
            double firstAngle = (tangentAngle + pointAngle) + quadrantShift;
            double secondAngle = (-tangentAngle + pointAngle) + quadrantShift;
            tangents = new Point2D[2];
            tangents[0].x = num * Math.Cos(firstAngle);
            tangents[0].y = num * Math.Sin(firstAngle);
            tangents[1].x = num * Math.Cos(secondAngle);
            tangents[1].y = num * Math.Sin(secondAngle);
            tangents[0] += center;
            tangents[1] += center;
            return true;
        }

        /// <summary>
        /// Foot of the perpendicular from point onto the plane. Normal is unit length, so
        /// subtracting distance times normal lands exactly on the plane.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Point3D ProjectPointOntoPlane(Point3D[] plane, Point3D point)
        {
            double distance = 0.0;
            Point3D vek = Normal(plane);
            double offset = PlaneOffset(vek, plane[0]);
            distance = (((vek.X * point.X) + (vek.Y * point.Y)) + (vek.Z * point.Z)) + offset;
            return new Point3D(0.0, 0.0, 0.0) { X = point.X - (vek.X * distance), Y = point.Y - (vek.Y * distance), Z = point.Z - (vek.Z * distance) };
        }

        /// <summary>
        /// Double frame with yAxis as Y, yAxis x normal as X, and normal as Z, written column-wise.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void BuildBasisMatrix(Point3D normal, Point3D yAxis, sdMatrix matrix)
        {
            Point3D xAxis = new Point3D(0.0, 0.0, 0.0);
            normal.Normalize();
            yAxis.Normalize();
            xAxis.crossProd(yAxis, normal);
            xAxis.Normalize();
            matrix.SetFromColumns(xAxis, yAxis, normal);
        }

        /// <summary>
        /// Double form of the scanline point-in-polygon test, with a tolerance of 1E-08 on Y. It
        /// returns 1 inside, 0 outside and -1 on the boundary. Any exception in the final walk
        /// gives 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int ClassifyPointInPolygon3D(Point3D point, Point3D[] polygon, int count)
        {
            Point3DList crossings = new Point3DList();
            int num = 0;
            Point3D upward = new Point3D(0.0, 10.0, 0.0);
            double tolerance = 1E-08;
            int i = 1;
            while (i < (count - 2))
            {
                CollectScanlineCrossing3D(crossings, ref num, point, polygon[i - 1], polygon[i], polygon[i + 1], polygon[i + 2], upward);
                if (num == -100)
                {
                    return -1;
                }
                i++;
            }
            CollectScanlineCrossing3D(crossings, ref num, point, polygon[i - 1], polygon[i], polygon[i + 1], polygon[0], upward);
            i++;
            if (num == -100)
            {
                return -1;
            }
            CollectScanlineCrossing3D(crossings, ref num, point, polygon[i - 1], polygon[i], polygon[0], polygon[1], upward);
            i++;
            if (num == -100)
            {
                return -1;
            }
            CollectScanlineCrossing3D(crossings, ref num, point, polygon[i - 1], polygon[0], polygon[1], polygon[2], upward);
            i++;
            if (num == -100)
            {
                return -1;
            }
            num = crossings.Count;
            for (i = 1; i < num; i++)
            {
                for (int j = 0; j < (num - 1); j++)
                {
                    if (crossings[j].Y > crossings[j + 1].Y)
                    {
                        Point3D swap = crossings[j];
                        crossings[j] = crossings[j + 1];
                        crossings[j + 1] = swap;
                    }
                }
            }
            if (num == -100)
            {
                return -1;
            }
            if (num < 2)
            {
                return 0;
            }
            try
            {
                i = 0;
                while (i < num)
                {
                    if ((i + 1) >= crossings.Count)
                    {
                        break;
                    }
                    if (point.Y > (crossings[i].Y + tolerance))
                    {
                        if (point.Y < (crossings[i + 1].Y - tolerance))
                        {
                            return 1;
                        }
                    }
                    if ((Math.Abs((double) (point.Y - crossings[i].Y)) < tolerance) || (Math.Abs((double) (point.Y - crossings[i + 1].Y)) < tolerance))
                    {
                        return -1;
                    }
                    i += 2;
                }
            }
            catch
            {
            }
            return 0;
        }

        /// <summary>
        /// Midpoint between the two lowest crossings of the vertical scanline through point.x. It
        /// returns the origin when there are fewer than two, and a vertical edge on the scanline
        /// does not stop the search.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Point3D PolygonMidpointOfScanline(Point3D point, Point3D[] polygon, int count)
        {
            Point3DList crossings = new Point3DList();
            int num = 0;
            Point3D upward = new Point3D(0.0, 10.0, 0.0);
            int i = 1;
            for (; i < (count - 2); i++)
            {
                CollectScanlineCrossing3D(crossings, ref num, point, polygon[i - 1], polygon[i], polygon[i + 1], polygon[i + 2], upward);
            }
            CollectScanlineCrossing3D(crossings, ref num, point, polygon[i - 1], polygon[i], polygon[i + 1], polygon[0], upward);
            i++;
            CollectScanlineCrossing3D(crossings, ref num, point, polygon[i - 1], polygon[i], polygon[0], polygon[1], upward);
            i++;
            CollectScanlineCrossing3D(crossings, ref num, point, polygon[i - 1], polygon[0], polygon[1], polygon[2], upward);
            i++;
            num = crossings.Count;
            for (i = 1; i < num; i++)
            {
                for (int j = 0; j < (num - 1); j++)
                {
                    if (crossings[j].Y > crossings[j + 1].Y)
                    {
                        Point3D swap = crossings[j];
                        crossings[j] = crossings[j + 1];
                        crossings[j + 1] = swap;
                    }
                }
            }
            if (num < 2)
            {
                return new Point3D(0.0, 0.0, 0.0);
            }
            return crossings[0].midPoint(crossings[1]);
        }

        /// <summary>
        /// Double form of the coplanarity check, using gPlaneDistTol converted to double.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsInTheSamePlane(Point3D[] vPoly, Point3D[] point, int NumOfPoint)
        {
            double tolerance = (double) gPlaneDistTol;
            double distance = 0.0, offset = 0.0;
            Point3D N = Normal(vPoly);
            offset = PlaneOffset(N, vPoly[0]);
            for (int i = 0; i < NumOfPoint; i++)
            {
                distance = (((N.x * point[i].x) + (N.y * point[i].y)) + (N.z * point[i].z)) + offset;
                if ((distance > tolerance) || (distance < -tolerance))
                {
                    return false;
                }
            }
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static double PlanePointDistance(Point3D[] plane, Point3D point)
        {
            double distance = 0.0;
            Point3D N = new Point3D(0.0, 0.0, 0.0);
            double offset = 0.0;
            N = Normal(plane);
            offset = PlaneOffset(N, plane[0]);
            distance = (((N.x * point.x) + (N.y * point.y)) + (N.z * point.z)) + offset;
            return distance;
        }

        /// <summary>
        /// Scales a copy of the pattern, so the caller's array is not changed, splits an open
        /// polyline with it, and copies the results into exact-length arrays.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SplitPatternLines(ref Point3D[] segments, ref Point3D[] dots, Point3DList points, double[] pattern, double scale)
        {
            Point3DList segmentPoints = new Point3DList();
            Point3DList dotPoints = new Point3DList();
            double[] scaledPattern = new double[pattern.Length];
            Array.Copy(pattern, scaledPattern, pattern.Length);
            for (int i = 0; i < scaledPattern.Length; i++)
            {
                scaledPattern[i] *= scale;
            }
            GenerateStraightPatternLine(scaledPattern, points, false, segmentPoints, dotPoints);
            segments = new Point3D[segmentPoints.Count];
            // Copies only Count entries from the list's backing array, which may be longer.
            Array.Copy(segmentPoints._array, segments, segmentPoints.Count);
            dots = new Point3D[dotPoints.Count];
            Array.Copy(dotPoints._array, dots, dotPoints.Count);
        }

        /// <summary>
        /// Draws the pattern only within parameter ranges of the first segment of points. Ranges
        /// come as pairs (from, to), and the pattern is divided by that segment's length so
        /// everything is in fractions of it. points needs at least two entries.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void GenerateDashedArcSegments(double[] pattern, Point3D[] points, Point3DList segments, Point3DList dots, List<double> ranges)
        {
            if (ranges.Count == 0)
            {
                return;
            }
            int index;
            ArrayList lines = new ArrayList();
            index = 0;
            Line3D line;
            for (; index < (points.Length - 1); index++)
            {
                line = new Line3D(points[index], points[index + 1]);
                lines.Add(line);
            }
            Line3D firstLine = lines[0] as Line3D;
            double length = firstLine.Length;
            // With an empty pattern each range is drawn as one solid piece.
            if (pattern.Length <= 0)
            {
                index = 0;
                while (index < (ranges.Count - 1))
                {
                    Point3D p0 = firstLine.GetPoint(ranges[index]);
                    Point3D p2 = firstLine.GetPoint(ranges[index + 1]);
                    segments.Add(p0);
                    segments.Add(p2);
                    index += 2;
                }
                return;
            }
            double[] scaledPattern = new double[pattern.Length];
            double period = 0.0;
            for (index = 0; index < scaledPattern.Length; index++)
            {
                scaledPattern[index] = pattern[index] / length;
                period += Math.Abs(scaledPattern[index]);
            }
            if (period <= 0.0)
            {
                return;
            }
            index = 0;
            while (index < (ranges.Count - 1))
            {
                // Starts at the last whole repeat before the range, so the dash phase is the same
                // in every range. Period 0.25 and a range start of 0.6 give int(2.4) = 2, so the
                // start is 0.5.
                int wholeRepeats = (int)(ranges[index] / period);
                double dashStart = 0.0;
                double dashEnd = 0.0;
                dashEnd = wholeRepeats * period;
                dashStart = dashEnd;
                while (dashEnd < ranges[index + 1])
                {
                    for (int i = 0; i < scaledPattern.Length; i++)
                    {
                        dashEnd += Math.Abs(scaledPattern[i]);
                        if (scaledPattern[i] >= 0.0)
                        {
                            if (dashStart == dashEnd)
                            {
                                Point3D dotPoint = firstLine.GetPoint(dashEnd);
                                dots.Add(dotPoint);
                            }
                            else
                            {
                                Point3D dashStartPoint = firstLine.GetPoint(dashStart);
                                Point3D dashEndPoint = firstLine.GetPoint(dashEnd);
                                segments.Add(dashStartPoint);
                                segments.Add(dashEndPoint);
                            }
                            if (dashEnd >= ranges[index + 1])
                            {
                                break;
                            }
                        }
                        dashStart = dashEnd;
                    }
                }
                index += 2;
            }
        }

        /// <summary>
        /// Restarts the pattern on each segment and keeps a dash when either of its ends, as a
        /// fraction of the segment, lies strictly inside one of the open ranges. Dots are kept
        /// under the same rule.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void FilterSegmentsByDashRanges(double[] pattern, Point3D[] points, Point3DList segments, Point3DList dots, List<double> ranges)
        {
            if (pattern.Length <= 0)
            {
                segments.AddRange(points);
            }
            else
            {
                ArrayList lines = new ArrayList();
                int index = 0;
                Line3D line;
                for (; index < (points.Length - 1); index++)
                {
                    line = new Line3D(points[index], points[index + 1]);
                    lines.Add(line);
                }
                int length = pattern.Length;
                index = 0;
                while (index < lines.Count)
                {
                    Line3D dashedLine = lines[index] as Line3D;
                    double lineLength = dashedLine.Length;
                    double dashStart = 0.0;
                    double dashEnd = 0.0;
                    while (dashEnd < lineLength)
                    {
                        for (int i = 0; i < length; i++)
                        {
                            dashEnd += Math.Abs(pattern[i]);
                            if (pattern[i] >= 0.0)
                            {
                                if (dashStart == dashEnd)
                                {
                                    double dotRatio = dashStart / lineLength;
                                    bool inRange = IsInRangeList(ranges, dotRatio);
                                    if (inRange)
                                    {
                                        Point3D dotPoint = dashedLine.GetPoint(dotRatio);
                                        dots.Add(dotPoint);
                                    }
                                }
                                else
                                {
                                    double startRatio = dashStart / lineLength;
                                    double endRatio = dashEnd / lineLength;
                                    bool startInRange = IsInRangeList(ranges, startRatio);
                                    bool endInRange = IsInRangeList(ranges, endRatio);
                                    if (startInRange || endInRange)
                                    {
                                        Point3D dashStartPoint = dashedLine.GetPoint(startRatio);
                                        Point3D dashEndPoint = dashedLine.GetPoint(endRatio);
                                        segments.Add(dashStartPoint);
                                        segments.Add(dashEndPoint);
                                    }
                                }
                                if (dashEnd >= lineLength)
                                {
                                    break;
                                }
                            }
                            dashStart = dashEnd;
                        }
                    }
                    index++;
                }
                lines.Clear();
            }
        }

        /// <summary>
        /// Dashes each segment separately, restarting the pattern at every vertex. A dash running
        /// past the segment end is cut at the end.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void GenerateDashedPoints(double[] pattern, Point3DList points, bool closed, Point3DList segments, Point3DList dots, List<double> ranges)
        {
            if (pattern == null)
            {
                segments.AddRange(points);
            }
            else if (pattern.Length <= 0)
            {
                segments.AddRange(points);
            }
            else
            {
                ArrayList lines = new ArrayList();
                int index = 0;
                Line3D line;
                for (; index < (points.Count - 1); index++)
                {
                    line = new Line3D(points[index], points[index + 1]);
                    lines.Add(line);
                }
                if (closed)
                {
                    Line3D closingLine = new Line3D(points[index], points[0]);
                    lines.Add(closingLine);
                }
                int length = pattern.Length;
                index = 0;
                while (index < lines.Count)
                {
                    Line3D dashedLine = lines[index] as Line3D;
                    double lineLength = dashedLine.Length;
                    double dashStart = 0.0;
                    double dashEnd = 0.0;
                    while (dashEnd < lineLength)
                    {
                        for (int i = 0; i < length; i++)
                        {
                            dashEnd += Math.Abs(pattern[i]);
                            if (pattern[i] >= 0.0)
                            {
                                if (dashEnd > dashedLine.Length)
                                {
                                    dashEnd = dashedLine.Length;
                                }
                                if (dashStart == dashEnd)
                                {
                                    Point3D dotPoint = dashedLine.GetPoint(dashStart / dashedLine.Length);
                                    dots.Add(dotPoint);
                                }
                                else
                                {
                                    Point3D dashStartPoint = dashedLine.GetPoint(dashStart / dashedLine.Length);
                                    Point3D dashEndPoint = dashedLine.GetPoint(dashEnd / dashedLine.Length);
                                    segments.Add(dashStartPoint);
                                    segments.Add(dashEndPoint);
                                }
                                if (dashEnd >= dashedLine.Length)
                                {
                                    break;
                                }
                            }
                            dashStart = dashEnd;
                        }
                    }
                    index++;
                }
                lines.Clear();
                lines = null;
            }
        }

        /// <summary>
        /// Dashes each segment separately like GenerateDashedPoints, but first falls back to solid
        /// lines when a segment would hold more than numberOfLineLimit repeats.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void GeneratePatternLine(double[] d, Point3DList point, bool closed, Point3DList points, Point3DList pts, int numberOfLineLimit)
        {
            if (d == null)
            {
                points.AddRange(point);
            }
            else if (d.Length <= 0)
            {
                points.AddRange(point);
            }
            else
            {
                ArrayList lines = new ArrayList();
                int index = 0;
                Line3D line;
                for (; index < (point.Count - 1); index++)
                {
                    line = new Line3D(point[index], point[index + 1]);
                    lines.Add(line);
                }
                if (closed)
                {
                    Line3D closingLine = new Line3D(point[index], point[0]);
                    lines.Add(closingLine);
                }
                int length = d.Length;
                double patternLength = 0.0;
                foreach (double entry in d)
                {
                    patternLength += Math.Abs(entry);
                }
                index = 0;
                while (index < lines.Count)
                {
                    Line3D checkedLine = lines[index] as Line3D;
                    double repeats = checkedLine.Length / patternLength;
                    if (repeats > numberOfLineLimit)
                    {
                        for (int i = 0; i < lines.Count; i++)
                        {
                            Line3D solidLine = lines[i] as Line3D;
                            points.Add(solidLine.Start);
                            points.Add(solidLine.End);
                        }
                        return;
                    }
                    index++;
                }
                for (index = 0; index < lines.Count; index++)
                {
                    Line3D dashedLine = lines[index] as Line3D;
                    double lineLength = dashedLine.Length;
                    double dashStart = 0.0;
                    double dashEnd = 0.0;
                    while (dashEnd < lineLength)
                    {
                        for (int j = 0; j < length; j++)
                        {
                            dashEnd += Math.Abs(d[j]);
                            if (d[j] >= 0.0)
                            {
                                if (dashEnd > dashedLine.Length)
                                {
                                    dashEnd = dashedLine.Length;
                                }
                                if (dashStart == dashEnd)
                                {
                                    Point3D dotPoint = dashedLine.GetPoint(dashStart / dashedLine.Length);
                                    pts.Add(dotPoint);
                                }
                                else
                                {
                                    Point3D dashStartPoint = dashedLine.GetPoint(dashStart / dashedLine.Length);
                                    Point3D dashEndPoint = dashedLine.GetPoint(dashEnd / dashedLine.Length);
                                    points.Add(dashStartPoint);
                                    points.Add(dashEndPoint);
                                }
                                if (dashEnd >= dashedLine.Length)
                                {
                                    break;
                                }
                            }
                            dashStart = dashEnd;
                        }
                    }
                }
                lines.Clear();
                lines = null;
            }
        }

        /// <summary>
        /// Quad around the segment from start to end, in the order start-left, start-right,
        /// end-right, end-left, so the four points trace its outline. A width of 0 or less
        /// collapses that end to the centre point and yields a triangle.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Point3D[] BuildTaperedQuad(Point3D start, Point3D end, double startWidth, double endWidth, double z)
        {
            Line2D centerLine = new Line2D(new Point2D(start.x, start.y), new Point2D(end.x, end.y));
            Point2D[] flatCorners = new Point2D[4];
            Point3D[] corners = null;
            if (startWidth > 0.0)
            {
                flatCorners[0] = centerLine.PerpendicularPoint(startWidth, true) + centerLine.Start;
                flatCorners[1] = centerLine.PerpendicularPoint(startWidth, false) + centerLine.Start;
            }
            else
            {
                flatCorners[0] = new Point2D(start.x, start.y);
                flatCorners[1] = new Point2D(start.x, start.y);
            }
            if (endWidth > 0.0)
            {
                flatCorners[2] = centerLine.PerpendicularPoint(endWidth, false) + centerLine.End;
                flatCorners[3] = centerLine.PerpendicularPoint(endWidth, true) + centerLine.End;
            }
            else
            {
                flatCorners[2] = new Point2D(end.x, end.y);
                flatCorners[3] = new Point2D(end.x, end.y);
            }
            corners = new Point3D[4];
            for (int i = 0; i < 4; i++)
            {
                corners[i] = new Point3D(flatCorners[i].x, flatCorners[i].y, z);
            }
            return corners;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void FilterSegmentsByRangeArray(double[] pattern, Point3D[] points, Point3DList segments, Point3DList dots, double[] ranges)
        {
            if (pattern.Length <= 0)
            {
                segments.AddRange(points);
            }
            else
            {
                ArrayList lines = new ArrayList();
                int index = 0;
                Line3D line;
                for (; index < (points.Length - 1); index++)
                {
                    line = new Line3D(points[index], points[index + 1]);
                    lines.Add(line);
                }
                int length = pattern.Length;
                index = 0;
                while (index < lines.Count)
                {
                    Line3D dashedLine = lines[index] as Line3D;
                    double lineLength = dashedLine.Length;
                    double dashStart = 0.0;
                    double dashEnd = 0.0;
                    while (dashEnd < lineLength)
                    {
                        for (int i = 0; i < length; i++)
                        {
                            dashEnd += Math.Abs(pattern[i]);
                            if (pattern[i] >= 0.0)
                            {
                                if (dashStart == dashEnd)
                                {
                                    double dotRatio = dashStart / lineLength;
                                    bool inRange = IsInRangeArray(ranges, dotRatio);
                                    if (inRange)
                                    {
                                        Point3D dotPoint = dashedLine.GetPoint(dotRatio);
                                        dots.Add(dotPoint);
                                    }
                                }
                                else
                                {
                                    double startRatio = dashStart / lineLength;
                                    double endRatio = dashEnd / lineLength;
                                    bool startInRange = IsInRangeArray(ranges, startRatio);
                                    bool endInRange = IsInRangeArray(ranges, endRatio);
                                    if (startInRange || endInRange)
                                    {
                                        Point3D dashStartPoint = dashedLine.GetPoint(startRatio);
                                        Point3D dashEndPoint = dashedLine.GetPoint(endRatio);
                                        segments.Add(dashStartPoint);
                                        segments.Add(dashEndPoint);
                                    }
                                }
                                if (dashEnd >= lineLength)
                                {
                                    break;
                                }
                            }
                            dashStart = dashEnd;
                        }
                    }
                    index++;
                }
                lines.Clear();
                lines = null;
            }
        }

        /// <summary>
        /// True when value lies strictly inside any (ranges[i], ranges[i+1]) pair. Interval ends
        /// are excluded, and a trailing unpaired entry is ignored.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool IsInRangeArray(double[] ranges, double value)
        {
            int length = ranges.Length;
            for (int i = 0; i < length - 1; i += 2)
            {
                if ((value > ranges[i]) && (value < ranges[i + 1]))
                {
                    return true;
                }
            }
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool IsInRangeList(List<double> ranges, double value)
        {
            int count = ranges.Count;
            for (int i = 0; i < count - 1; i += 2)
            {
                if ((value > ranges[i]) && (value < ranges[i + 1]))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Dashes each segment separately, with the pattern restarted at every vertex. It has no
        /// repeat limit and does not cut the last dash at the segment end.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void GenerateSegmentsWithGaps(double[] pattern, Point3D[] points, bool closed, Point3DList segments, Point3DList dots)
        {
            if (pattern.Length <= 0)
            {
                segments.AddRange(points);
            }
            else
            {
                ArrayList lines = new ArrayList();
                int index = 0;
                while (index < (points.Length - 1))
                {
                    Line3D line = new Line3D(points[index], points[index + 1]);
                    lines.Add(line);
                    index++;
                }
                if (closed)
                {
                    Line3D closingLine = new Line3D(points[index], points[0]);
                    lines.Add(closingLine);
                }
                for (index = 0; index < lines.Count; index++)
                {
                    Line3D dashedLine = lines[index] as Line3D;
                    double dashStart = 0.0;
                    double dashEnd = 0.0;
                    while (dashEnd < dashedLine.Length)
                    {
                        for (int i = 0; i < pattern.Length; i++)
                        {
                            dashEnd += Math.Abs(pattern[i]);
                            if (pattern[i] >= 0.0)
                            {
                                if (dashStart == dashEnd)
                                {
                                    Point3D dotPoint = dashedLine.GetPoint(dashStart / dashedLine.Length);
                                    dots.Add(dotPoint);
                                }
                                else
                                {
                                    Point3D dashStartPoint = dashedLine.GetPoint(dashStart / dashedLine.Length);
                                    Point3D dashEndPoint = dashedLine.GetPoint(dashEnd / dashedLine.Length);
                                    segments.Add(dashStartPoint);
                                    segments.Add(dashEndPoint);
                                }
                                if (dashEnd >= dashedLine.Length)
                                {
                                    break;
                                }
                            }
                            dashStart = dashEnd;
                        }
                    }
                }

                lines.Clear();
            }
        }

        /// <summary>
        /// True only for a strictly positive dot product, which means the angle is under 90
        /// degrees.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsSameDirection(Point3D vector1, Point3D vector2)
        {
            double dot = Dot(vector1, vector2);
            if (dot > 0.0)
            {
                return true;
            }
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddCircleIntersections(Point3D p0, Point3D p1, Point3D center, double radius, bool checkSegment, Point3DList points)
        {
            LineCircleIntersection(p0, p1, points, checkSegment, center, radius);
        }

        /// <summary>
        /// Adds where the line p0..p1 meets the sphere of radius rad around ctr, which is a circle
        /// for points in a plane through ctr. With CheckSegment only hits on the segment are kept.
        /// A tangent line adds the same point twice.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool LineCircleIntersection(Point3D p0, Point3D p1, Point3DList pList, bool CheckSegment, Point3D ctr, double rad)
        {
            double mu1 = 0.0;
            double mu2 = 0.0;
            bool hits = RaySphere(p0, p1, ctr, rad, ref mu1, ref mu2);
            if (!hits)
            {
                return false;
            }
            Line3D line = new Line3D(p0, p1);
            if (CheckSegment)
            {
                if ((mu1 >= 0.0) && (mu1 <= 1.0))
                {
                    pList.Add(line.GetPoint(mu1));
                }
                if ((mu2 >= 0.0) && (mu2 <= 1.0))
                {
                    pList.Add(line.GetPoint(mu2));
                }
            }
            else
            {
                pList.Add(line.GetPoint(mu1));
                pList.Add(line.GetPoint(mu2));
            }
            return true;
        }

        /// <summary>
        /// Array form. count is added to, not reset, when CheckSegment is set, so it must start at
        /// 0, and pList needs room for two points.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool LineCircleIntersection(Point3D p0, Point3D p1, Point3D[] pList, bool CheckSegment, Point3D ctr, double rad, ref int count)
        {
            double mu1 = 0.0;
            double mu2 = 0.0;
            bool hits = RaySphere(p0, p1, ctr, rad, ref mu1, ref mu2);
            if (!hits)
            {
                return false;
            }
            Point3D direction = p1 - p0;
            if (CheckSegment)
            {
                if ((mu1 >= 0.0) && (mu1 <= 1.0))
                {
                    count++;
                    pList[0] = new Point3D(p0 + (direction * mu1));
                }
                if ((mu2 >= 0.0) && (mu2 <= 1.0))
                {
                    count++;
                    pList[count - 1] = new Point3D(p0 + (direction * mu2));
                }
            }
            else
            {
                count = 2;
                pList[0] = new Point3D(p0 + (direction * mu1));
                pList[1] = new Point3D(p0 + (direction * mu2));
            }
            return true;
        }

        /// <summary>
        /// Intersects circle 0 with circle 1 and circle 0 with circle 2, and returns the point of
        /// the first pair that also appears in the second pair. If neither matches, the second
        /// point of the first pair is returned.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool CircleCircleCommonPoint(double x0, double y0, double r0, double x1, double y1, double r1, double x2, double y2, double r2, ref Point2D point)
        {
            double x1First = 0.0;
            double y1First = 0.0;
            double x1Second = 0.0;
            double y1Second = 0.0;
            if (circle_circle_intersection(x0, y0, r0, x1, y1, r1, ref x1First, ref y1First, ref x1Second, ref y1Second) == 1)
            {
                double x2First = 0.0;
                double y2First = 0.0;
                double x2Second = 0.0;
                double y2Second = 0.0;
                if (circle_circle_intersection(x0, y0, r0, x2, y2, r2, ref x2First, ref y2First, ref x2Second, ref y2Second) == 1)
                {
                    Point2D point1First = new Point2D(x1First, y1First);
                    Point2D point1Second = new Point2D(x1Second, y1Second);
                    Point2D point2First = new Point2D(x2First, y2First);
                    Point2D point2Second = new Point2D(x2Second, y2Second);
                    if (point1First.Equal(point2First))
                    {
                        point = point1First;
                    }
                    else if (point1First.Equal(point2Second))
                    {
                        point = point1First;
                    }
                    else
                    {
                        point = point1Second;
                    }
                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Returns 1 and the two meeting points, which coincide when the circles touch. It returns
        /// 0 when the circles are apart or one lies inside the other. Centres (0,0) and (8,0) with
        /// radii 5 and 5 give a = 4, h = 3, and points (4,3) and (4,-3).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int circle_circle_intersection(double x0, double y0, double r0, double x1, double y1, double r1, ref double xi, ref double yi, ref double xi_prime, ref double yi_prime)
        {
            double mid;
            double dx = x1 - x0;
            double dy = y1 - y0;
            double distance = Math.Sqrt((dy * dy) + (dx * dx));
            if (distance > (r0 + r1))
            {
                return 0;
            }
            if (distance < Math.Abs((double) (r0 - r1)))
            {
                return 0;
            }
            // Distance from centre 0 along the line of centres to the chord joining the two
            // points.
            double chordDistance = (((r0 * r0) - (r1 * r1)) + (distance * distance)) / (2.0 * distance);
            double halfChord = Math.Sqrt((r0 * r0) - (chordDistance * chordDistance));
            double offsetX = -dy * (halfChord / distance);
            double offsetY = dx * (halfChord / distance);
            mid = x0 + ((dx * chordDistance) / distance);
            xi = mid + offsetX;
            xi_prime = mid - offsetX;
            mid = y0 + ((dy * chordDistance) / distance);
            yi = mid + offsetY;
            yi_prime = mid - offsetY;
            return 1;
        }

        /// <summary>
        /// Solves |p1 + mu*(p2 - p1) - sc| = r for mu. mu1 is never below mu2. Values 0 and 1 are
        /// the segment ends.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool RaySphere(Point3D p1, Point3D p2, Point3D sc, double r, ref double mu1, ref double mu2)
        {
            double quadA;
            double quadB;
            double quadC;
            double discriminant;
            Point3D dir = new Point3D(p2.x - p1.x, p2.y - p1.y, p2.z - p1.z);
            quadA = ((dir.x * dir.x) + (dir.y * dir.y)) + (dir.z * dir.z);
            quadB = 2.0 * (((dir.x * (p1.x - sc.x)) + (dir.y * (p1.y - sc.y))) + (dir.z * (p1.z - sc.z)));
            quadC = (((((((sc.x * sc.x) + (sc.y * sc.y)) + (sc.z * sc.z)) + (p1.x * p1.x)) + (p1.y * p1.y)) + (p1.z * p1.z)) - (2.0 * (((sc.x * p1.x) + (sc.y * p1.y)) + (sc.z * p1.z)))) - (r * r);
            discriminant = (quadB * quadB) - ((4.0 * quadA) * quadC);
            // A segment shorter than about 0.0316, whose squared length is under 0.001, is treated
            // as degenerate. A negative discriminant means the line misses the sphere.
            if ((Math.Abs(quadA) < 0.001) || (discriminant < 0.0))
            {
                mu1 = 0.0;
                mu2 = 0.0;
                return false;
            }
            mu1 = (-quadB + Math.Sqrt(discriminant)) / (2.0 * quadA);
            mu2 = (-quadB - Math.Sqrt(discriminant)) / (2.0 * quadA);
            return true;
        }

        /// <summary>
        /// XY-only form of RaySphere. It intersects with a circle and ignores Z.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool RaySphereSolve(Point3D p1, Point3D p2, Point3D center, double radius, ref double mu1, ref double mu2)
        {
            double quadA;
            double quadB;
            double quadC;
            double discriminant;
            Point3D direction = new Point3D(0.0, 0.0, 0.0);
            direction.X = p2.X - p1.X;
            direction.Y = p2.Y - p1.Y;
            quadA = (direction.X * direction.X) + (direction.Y * direction.Y);
            quadB = 2.0 * ((direction.X * (p1.X - center.X)) + (direction.Y * (p1.Y - center.Y)));
            quadC = (center.X * center.X) + (center.Y * center.Y);
            quadC += (p1.X * p1.X) + (p1.Y * p1.Y);
            quadC -= 2.0 * ((center.X * p1.X) + (center.Y * p1.Y));
            quadC -= radius * radius;
            discriminant = (quadB * quadB) - ((4.0 * quadA) * quadC);
            if ((Math.Abs(quadA) < 0.001) || (discriminant < 0.0))
            {
                mu1 = 0.0;
                mu2 = 0.0;
                return false;
            }
            mu1 = (-quadB + Math.Sqrt(discriminant)) / (2.0 * quadA);
            mu2 = (-quadB - Math.Sqrt(discriminant)) / (2.0 * quadA);
            return true;
        }

        /// <summary>
        /// Point where line crosses the plane of the first three points. Unless noBoundary is set,
        /// the ends must lie strictly on opposite sides. Hits within tol of either end, in
        /// parameter units, are rejected.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool LinePlaneIntersection(Point3D[] plane, Line3D line, ref Point3D intersection, bool noBoundary, double tol)
        {
            Point3D N = new Point3D(0.0, 0.0, 0.0);
            double offset = 0.0;
            Point3D[] ends = new Point3D[2];
            ends[0] = line.Start;
            ends[1] = line.End;
            bool crosses = AreEndpointsOnOppositeSidesWithNormal(plane, ends, ref N, ref offset);
            if (!noBoundary && !crosses)
            {
                return false;
            }
            intersection = LinePlaneIntersectionPoint(N, ends, offset);
            double iPos = line.GetIpos(intersection);
            if ((Math.Abs(iPos) < tol) || (Math.Abs((double) (iPos - 1.0)) < tol))
            {
                return false;
            }
            if ((iPos > 0.0) && (iPos < 1.0))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// D of the plane equation N.P + D = 0, so that N.P + D gives the signed distance when N is
        /// unit length.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static double PlaneOffset(Point3D normal, Point3D point)
        {
            double offset = 0.0;
            offset = -((((normal.X * point.X) + (normal.Y * point.Y)) + (normal.Z * point.Z)));
            return offset;
        }

        /// <summary>
        /// Point where the line through line[0] and line[1] meets the plane N.P + offset = 0. A
        /// line exactly parallel to the plane returns line[0].
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Point3D LinePlaneIntersectionPoint(Point3D normal, Point3D[] line, double offset)
        {
            Point3D result = new Point3D(0.0, 0.0, 0.0);
            Point3D direction = new Point3D(0.0, 0.0, 0.0);
            double numerator = 0.0, denominator = 0.0, distanceAlong = 0.0;
            direction = Vector(line[1], line[0]);
            direction.Normalize();
            numerator = -((((normal.X * line[0].X) + (normal.Y * line[0].Y)) + (normal.Z * line[0].Z)) + offset);
            denominator = Dot(normal, direction);
            if (denominator == 0.0)
            {
                return line[0];
            }
            distanceAlong = numerator / denominator;
            result.X = line[0].X + (direction.X * distanceAlong);
            result.Y = line[0].Y + (direction.Y * distanceAlong);
            result.Z = line[0].Z + (direction.Z * distanceAlong);
            return result;
        }

        /// <summary>
        /// Fraction of the way from start to end at which value lies. It returns the sentinel 100
        /// when the span is below gPointDis, meaning a vertical edge.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static double SafeRatio(double value, double start, double end)
        {
            double minSpan = (double) gPointDis;
            if (Math.Abs((double) (end - start)) < minSpan)
            {
                return 100;
            }
            return ((value - start) / (end - start));
        }

        /// <summary>
        /// Double form of the sweep test with a tolerance of 1E-08 degree. Angles use only X and Y.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int ClassifyDirection3D(Point3D from, Point3D to, Point3D direction)
        {
            double tolerance = 1E-08;
            double fromAngle = FindAngle(from);
            double toAngle = FindAngle(to);
            double directionAngle = FindAngle(direction);
            if (Math.Abs(toAngle) < tolerance)
            {
                toAngle += 360.0;
            }
            if (toAngle < fromAngle)
            {
                toAngle += 360.0;
            }
            if (directionAngle < (fromAngle - 0.001))
            {
                directionAngle += 360.0;
            }
            if ((Math.Abs((double) (directionAngle - fromAngle)) < tolerance) || (Math.Abs((double) (directionAngle - toAngle)) < tolerance))
            {
                return 2;
            }
            if ((directionAngle < toAngle) && (directionAngle > fromAngle))
            {
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Parameters ua and ub of the crossing of line a with line b, with a's span dx and dy
        /// supplied by the caller. Below 1E-07 in X, ua is taken from Y. No range check is made.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SolveLinearPair2D(Point2D a0, Point2D a1, Point3D b0, Point3D b1, out double ua, out double ub, double dx, double dy)
        {
            ub = ((((b0.y - a0.y) * dx) - ((b0.x - a0.x) * dy)) / (((b1.x - b0.x) * dy) - ((b1.y - b0.y) * dx)));
            if (Math.Abs(dx) <= 1E-07)
            {
                double hitY = ((b1.y - b0.y) * ub) + b0.y;
                ua = (hitY - a0.y) / dy;
            }
            else
            {
                double hitX = ((b1.x - b0.x) * ub) + b0.x;
                ua = (hitX - a0.x) / dx;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SolveLinearPair3D(Point3D a0, Point3D a1, Point3D b0, Point3D b1, out double ua, out double ub, double dx, double dy)
        {
            ub = ((((b0.y - a0.y) * dx) - ((b0.x - a0.x) * dy)) / (((b1.x - b0.x) * dy) - ((b1.y - b0.y) * dx)));
            if (Math.Abs(dx) <= 1E-07)
            {
                double hitY = ((b1.y - b0.y) * ub) + b0.y;
                ua = (hitY - a0.y) / dy;
            }
            else
            {
                double hitX = ((b1.x - b0.x) * ub) + b0.x;
                ua = (hitX - a0.x) / dx;
            }
        }

        /// <summary>
        /// Parameters of the crossing of two segments, in X and Y. It is true only when both lie in
        /// [0, 1].
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool SegmentIntersectionParameters(Point3D a0, Point3D a1, Point3D b0, Point3D b1, out double ua, out double ub)
        {
            ub = ((((b0.y - a0.y) * (a1.x - a0.x)) - ((b0.x - a0.x) * (a1.y - a0.y))) / (((b1.x - b0.x) * (a1.y - a0.y)) - ((b1.y - b0.y) * (a1.x - a0.x))));
            if ((ub < 0.0) || (ub > 1.0))
            {
                ua = 0.0;
                return false;
            }
            double hitX = ((b1.x - b0.x) * ub) + b0.x;
            double hitY = ((b1.y - b0.y) * ub) + b0.y;
            if (Math.Abs((double) (a1.x - a0.x)) < 0.1)
            {
                ua = (hitY - a0.y) / (a1.y - a0.y);
            }
            else
            {
                ua = (hitX - a0.x) / (a1.x - a0.x);
            }
            if ((ua < 0.0) || (ua > 1.0))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Double form of the scanline crossing collector with a tolerance of 1E-10 in ratio and
        /// position.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void CollectScanlineCrossing3D(Point3DList crossings, ref int state, Point3D point, Point3D prev, Point3D start, Point3D end, Point3D next, Point3D direction)
        {
            double tolerance = 1E-10;
            double ratio = SafeRatio(point.X, start.X, end.X);
            // The crossing lies strictly inside the edge. A crossing at the end vertex is left for
            // the next edge.
            if ((ratio > (0.0 + tolerance)) && (ratio < (1.0 - tolerance)))
            {
                Line2D edge = new Line2D(start, end);
                edge.MapPointToLine(point);
                Point2D crossing = edge.GetPoint(ratio);
                crossings.Add(new Point3D(crossing));
            }
            else if ((ratio > -tolerance) && (ratio < tolerance))
            {
                Point3D toPrevious = Vector(prev, start);
                Point3D toNext = Vector(end, start);
                int upClass = ClassifyDirection3D(toPrevious, toNext, direction);
                Point3D downward = new Point3D(0, 0, 0);
                downward = direction.InverseVec();
                int downClass = ClassifyDirection3D(toPrevious, toNext, downward);
                if ((upClass == 2) || (downClass == 2))
                {
                    return;
                }
                if (upClass == 1)
                {
                    crossings.Add(start);
                }
                if (downClass == 1)
                {
                    crossings.Add(start);
                }
            }
            else if ((ratio == 100) && (Math.Abs((double) (start.X - point.X)) < tolerance))
            {
                double maxY;
                double minY;
                if (start.Y > end.Y)
                {
                    maxY = start.Y;
                    minY = end.Y;
                }
                else
                {
                    maxY = end.Y;
                    minY = start.Y;
                }
                if ((point.Y > (minY + tolerance)) && (point.Y < (maxY - tolerance)))
                {
                    state = -100;
                    return;
                }
                Point3D toPrevious = Vector(prev, start);
                Point3D toNext = Vector(end, start);
                int upClass = ClassifyDirection3D(toPrevious, toNext, direction);
                Point3D downward = new Point3D(0, 0, 0);
                downward = direction.InverseVec();
                int downClass = ClassifyDirection3D(toPrevious, toNext, downward);
                if ((upClass == 1) || (downClass == 1))
                {
                    crossings.Add(start);
                }
                crossings.Add(start);
                crossings.Add(end);
                toPrevious = Vector(start, end);
                toNext = Vector(next, end);
                upClass = ClassifyDirection3D(toPrevious, toNext, direction);
                downward = direction.InverseVec();
                downClass = ClassifyDirection3D(toPrevious, toNext, downward);
                if ((upClass == 1) || (downClass == 1))
                {
                    crossings.Add(end);
                }
            }
        }

        /// <summary>
        /// Meets the line through p0 and p1 with the axis-aligned ellipse x*x/(a*a) + y*y/(b*b) = 1
        /// centred on the origin.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool LineEllipseIntersection(Point3D p0, Point3D p1, double radiusX, double radiusY, Point3DList points)
        {
            double slope = (p1.y - p0.y) / (p1.x - p0.x);
            // A vertical line has infinite slope and is solved directly at x = p1.x. |x| <=
            // radiusX gives two points, equal when the line is tangent.
            if (double.IsInfinity(slope))
            {
                if ((p1.x > radiusX) || (p1.x < -radiusX))
                {
                    return false;
                }
                double halfHeight = Math.Pow((1.0 - ((p1.x * p1.x) / (radiusX * radiusX))) * (radiusY * radiusY), 0.5);
                points.Add(new Point3D(p1.x, halfHeight, 0.0));
                points.Add(new Point3D(p1.x, -halfHeight, 0.0));
                return true;
            }
            double rx = radiusX;
            double ry = radiusY;
            // Substituting y = m*x + c gives (b*b + m*m*a*a)x*x + 2*m*c*a*a*x + a*a*c*c - a*a*b*b
            // = 0, and these are its coefficients.
            double intercept = p1.y - (slope * p1.x);
            double quadA = (ry * ry) + ((slope * slope) * (rx * rx));
            double quadB = ((2.0 * slope) * intercept) * (rx * rx);
            double quadC = ((rx * rx) * (intercept * intercept)) - ((rx * rx) * (ry * ry));
            double discriminant = (quadB * quadB) - ((4.0 * quadA) * quadC);
            if (discriminant < 0.0)
            {
                return false;
            }
            if (discriminant == 0.0)
            {
                Point3D tangentPoint = new Point3D(-quadB / (2.0 * quadA), 0.0, 0.0);
                tangentPoint.y = (slope * tangentPoint.x) + intercept;
                points.Add(tangentPoint);
                return true;
            }
            Point3D first = new Point3D(0.0, 0.0, 0.0);
            Point3D second = new Point3D(0.0, 0.0, 0.0);
            first.x = (-quadB + Math.Pow(discriminant, 0.5)) / (2.0 * quadA);
            second.x = (-quadB - Math.Pow(discriminant, 0.5)) / (2.0 * quadA);
            first.y = (slope * first.x) + intercept;
            second.y = (slope * second.x) + intercept;
            points.Add(first);
            points.Add(second);
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static sdMath()
        {
            // Validation runs before the tolerances are set. If it throws, the type cannot be
            // used.
            LicenseManager.Validate(typeof(sdMath));
            gPlaneDistTol = 0.00000001m;
            gPointDis = 0.0000000001m;
        }
    }
}
