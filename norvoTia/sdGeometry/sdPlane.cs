/*
 * Represents a plane by the coefficients of normalX*x + normalY*y + normalZ*z + distance = 0, set
 * from three points by Set or read back by Deserialize. The distance methods evaluate that
 * expression directly. GetEnclosePoints turns the normal into a matrix through sdMath and moves
 * three sample points onto the plane. The intersect methods write the line shared by two planes
 * into a caller's Line3D and return false when the normals are too close to parallel. Serialize
 * and Deserialize share a version-tagged layout of four doubles.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.IO;
namespace norvoTia.sdGeometry
{
    [LicenseProviderAttribute(typeof(Licensing3.LicenseKeyProvider))]
    public class sdPlane
    {
        /// <summary>
        /// These three fields and distance are the plane equation's coefficients; Set normalizes
        /// the normal, but CopyFrom, ReadCoefficients and the property setters store values
        /// unchanged.
        /// </summary>
        private double normalX;

        public double NormalX
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return normalX;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                normalX = value;
            }
        }

        private double normalY;

        public double NormalY
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return normalY;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                normalY = value;
            }
        }

        private double normalZ;

        public double NormalZ
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return normalZ;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                normalZ = value;
            }
        }

        private double distance;

        public double Distance
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return distance;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                distance = value;
            }
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public sdPlane()
        {
        }
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public void Set(Point3D v0, Point3D v1, Point3D v2)
        {
            Point3D planeNormal = (v2 - v0) * (v1 - v0);
            planeNormal.Normalize();
            NormalX = planeNormal.X;
            NormalY = planeNormal.Y;
            NormalZ = planeNormal.Z;
            // Taking d as minus the normal's dot product with v0 puts v0 on the plane: with normal
            // (0,0,1) and v0 = (0,0,5), Distance is -5 and DisFromPlane((0,0,7)) returns 2.
            Distance = -(NormalX * v0.X + NormalY * v0.Y + NormalZ * v0.Z);
        }
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public Point3D normal()
        {
            // A new Point3D is built on each call from the current properties, so changing the
            // result leaves the plane as it is.
            return new Point3D(NormalX, NormalY, NormalZ);
        }
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public void CopyFrom(sdPlane p)
        {
            // The backing fields are copied directly, so p must not be null; afterwards the two
            // planes share no state.
            normalX = p.normalX;
            normalY = p.normalY;
            normalZ = p.normalZ;
            distance = p.distance;
            return;
        }
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public sdMatrix GetMatrix()
        {
            // The matrix is built from the normal as it is now and does not follow later changes
            // to the plane.
            sdMatrix matrix = new sdMatrix();
            sdMath.GetMatrixDxf(normal(), matrix);
            return matrix;
        }
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public Point3D[] GetEnclosePoints()
        {
            // The origin and points 10 units along Y and along X are fixed starting positions,
            // which are then moved by the normal's matrix.
            Point3D[] points = new Point3D[3];
            points[0] = new Point3D(0, 0, 0);
            points[1] = new Point3D(0, 10, 0);
            points[2] = new Point3D(10, 0, 0);
            sdMatrix matrix = new sdMatrix();
            sdMath.GetMatrixDxf(normal(), matrix);
            matrix.TransFormPts(points);
            // The line from points[0] along the normal meets the plane at projected, so adding
            // offset to all three points moves points[0] onto the plane and keeps the other two in
            // place relative to it.
            Point3D projected = intersectPoint(points[0], points[0] + normal());
            Point3D offset = projected - points[0];
            for (int i = 0; i < 3; i++)
            {
                points[i] = points[i] + offset;
            }
            return points;
        }
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public Point3D[] GetEnclosePoints(bool reverse)
        {
            // Swapping the first and last points reverses their order around the triangle; the
            // middle point stays, and a new array is returned in both cases.
            Point3D[] result = new Point3D[3];
            Point3D[] points = this.GetEnclosePoints();

            if (reverse == true)
            {
                result[0] = points[2];
                result[1] = points[1];
                result[2] = points[0];
            }
            else
            {
                result[0] = points[0];
                result[1] = points[1];
                result[2] = points[2];
            }

            return result;
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public bool intersect(sdPlane p, Line3D l, double tolerance)
        {
            Point3D v0 = normal();
            Point3D v1 = p.normal();

            // % is used as a dot product: a and b are the squared lengths of the normals and ab
            // their product, so c = a*b - ab*ab is zero for parallel normals.
            double a = v0 % v0;
            double ab = v0 % v1;
            double b = v1 % v1;

            double c = a * b - ab * ab;

            // With unit normals, c is 1 minus the squared cosine between them, so this rejects
            // planes within about 0.018 degrees of parallel.
            if (Math.Abs(c) < 1.0E-7)
            {
                return false;//can not deal with this case
            }
            double inverse = 1 / c;

            // Solves for the coefficients of the point on the line written as a combination of the
            // two normals. The point found is the line's point mirrored through the origin: the
            // callers (sdCircle.AddSnapPoints, sdInterectPairRat.DrawIntersectionLine) negate both
            // ends.
            double firstScale = (b * Distance - ab * p.Distance) * inverse;
            // Example: normals (1,0,0) and (0,1,0) with Distance -2 and p.Distance -3 give a = b =
            // 1, ab = 0, c = 1, firstScale -2 and secondScale -3, so Start is (-2,-3,0), the
            // negation of (2,3,0) where x = 2 meets y = 3.
            double secondScale = (a * p.Distance - ab * Distance) * inverse;

            // The line direction is the product of the two normals; the End setter keeps Delta.
            l.Start = v0 * firstScale + v1 * secondScale;
            l.End = l.Start + v0 * v1;
            return true;
        }

        /// <summary>
        /// A point on the line is found by setting one coordinate to zero and solving the other two
        /// from both plane equations with Cramer's rule, whose denominator is the matching
        /// component of direction.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public bool intersectExTol(sdPlane p, Line3D l, double tolerance1)
        {
            double tolerance = tolerance1;
            Point3D normal0 = this.normal();
            Point3D normal1 = p.normal();
            Point3D direction = (this.normal() * p.normal());
            double absX = (direction.x >= 0 ? direction.x : -direction.x);
            double absY = (direction.y >= 0 ? direction.y : -direction.y);
            double absZ = (direction.z >= 0 ? direction.z : -direction.z);
            // The plane constants are recomputed from each plane's first enclose point rather than
            // read from Distance; both enclose points are built even when the tolerance test then
            // returns false.
            Point3D[] enclosePoints = this.GetEnclosePoints();
            Point3D point0 = enclosePoints[0];
            enclosePoints = p.GetEnclosePoints();
            Point3D point1 = enclosePoints[0];
            // The test sums absolute components, so a direction of (0.3, 0.4, 0) counts as 0.7.
            if (absX + absY + absZ < tolerance)
            {
                return false;
            }
            int axisIndex;
            // Picking the largest component keeps the denominator as far from zero as possible;
            // ties go to the later axis, so (0.5, 0.5, 0.2) picks Y and equal components pick Z.
            if (absX > absY)
            {
                if (absX > absZ)
                {
                    axisIndex = 1;
                }
                else
                {
                    axisIndex = 3;
                }
            }
            else if (absY > absZ)
            {
                axisIndex = 2;
            }
            else
            {
                axisIndex = 3;
            }
            Point3D linePoint = new Point3D(0, 0, 0);
            double d0 = -sdMath.Dot(this.normal(), point0);
            double d1 = -sdMath.Dot(p.normal(), point1);
            // Example: normals (0,1,0) and (0,0,1) with d0 = -2, d1 = -3 and direction (1,0,0)
            // give the point (0, 2, 3), which lies on both y = 2 and z = 3.
            if (1 == axisIndex)
            {
                linePoint.x = 0;
                linePoint.y = (d1 * normal0.z - d0 * normal1.z) / direction.x;
                linePoint.z = (d0 * normal1.y - d1 * normal0.y) / direction.x;
            }
            else if (2 == axisIndex)
            {
                linePoint.x = (d0 * normal1.z - d1 * normal0.z) / direction.y;
                linePoint.y = 0;
                linePoint.z = (d1 * normal0.x - d0 * normal1.x) / direction.y;
            }
            else if (3 == axisIndex)
            {
                linePoint.x = (d1 * normal0.y - d0 * normal1.y) / direction.z;
                linePoint.y = (d0 * normal1.x - d1 * normal0.x) / direction.z;
                linePoint.z = 0;
            }
            l.Start = linePoint;
            // End is Start plus the raw direction, so the line's length is that of direction
            // rather than one unit.
            l.End = linePoint + direction;
            return true;
        }

        /// <summary>
        /// The same steps as intersectExTol: the same test on summed absolute components, the
        /// largest-component axis, the zeroed coordinate and a Cramer solution from both planes'
        /// first enclose points.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public bool intersectEx(sdPlane p, Line3D l, double tolerance1)
        {
            double tolerance = tolerance1;
            Point3D normal0 = this.normal();
            Point3D normal1 = p.normal();
            Point3D direction = (this.normal() * p.normal());
            double absX = (direction.x >= 0 ? direction.x : -direction.x);
            double absY = (direction.y >= 0 ? direction.y : -direction.y);
            double absZ = (direction.z >= 0 ? direction.z : -direction.z);
            Point3D[] enclosePoints = this.GetEnclosePoints();
            Point3D point0 = enclosePoints[0];
            enclosePoints = p.GetEnclosePoints();
            Point3D point1 = enclosePoints[0];
            if (absX + absY + absZ < tolerance)
            {
                return false;
            }
            int axisIndex;
            if (absX > absY)
            {
                if (absX > absZ)
                {
                    axisIndex = 1;
                }
                else
                {
                    axisIndex = 3;
                }
            }
            else if (absY > absZ)
            {
                axisIndex = 2;
            }
            else
            {
                axisIndex = 3;
            }
            Point3D linePoint = new Point3D(0, 0, 0);
            double d0 = -sdMath.Dot(this.normal(), point0);
            double d1 = -sdMath.Dot(p.normal(), point1);
            if (1 == axisIndex)
            {
                linePoint.x = 0;
                linePoint.y = (d1 * normal0.z - d0 * normal1.z) / direction.x;
                linePoint.z = (d0 * normal1.y - d1 * normal0.y) / direction.x;
            }
            else if (2 == axisIndex)
            {
                linePoint.x = (d0 * normal1.z - d1 * normal0.z) / direction.y;
                linePoint.y = 0;
                linePoint.z = (d1 * normal0.x - d0 * normal1.x) / direction.y;
            }
            else if (3 == axisIndex)
            {
                linePoint.x = (d1 * normal0.y - d0 * normal1.y) / direction.z;
                linePoint.y = (d0 * normal1.x - d1 * normal0.x) / direction.z;
                linePoint.z = 0;
            }
            l.Start = linePoint;
            l.End = linePoint + direction;
            return true;
        }

        /// <summary>
        /// Works like intersectEx, except that the parallel test uses a fixed 1.0E-8 and the plane
        /// constants come from the caller's points. p0 is taken as lying on this plane and p_p0 on
        /// p, so a point off its plane gives the line of the parallel plane through that point.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public bool intersectExt(sdPlane p, Line3D l, double tolerance, Point3D p0, Point3D p_p0)
        {
            double epsilon = 1.0E-8;
            Point3D normal0 = this.normal();
            Point3D normal1 = p.normal();
            Point3D direction = (this.normal() * p.normal());
            double absX = (direction.x >= 0 ? direction.x : -direction.x);
            double absY = (direction.y >= 0 ? direction.y : -direction.y);
            double absZ = (direction.z >= 0 ? direction.z : -direction.z);
            Point3D point0 = p0;
            Point3D point1 = p_p0;
            if (absX + absY + absZ < epsilon)
            {
                return false;
            }
            int axisIndex;
            if (absX > absY)
            {
                if (absX > absZ)
                {
                    axisIndex = 1;
                }
                else
                {
                    axisIndex = 3;
                }
            }
            else if (absY > absZ)
            {
                axisIndex = 2;
            }
            else
            {
                axisIndex = 3;
            }
            Point3D linePoint = new Point3D(0, 0, 0);
            double d0 = -sdMath.Dot(this.normal(), point0);
            double d1 = -sdMath.Dot(p.normal(), point1);
            if (1 == axisIndex)
            {
                linePoint.x = 0;
                linePoint.y = (d1 * normal0.z - d0 * normal1.z) / direction.x;
                linePoint.z = (d0 * normal1.y - d1 * normal0.y) / direction.x;
            }
            else if (2 == axisIndex)
            {
                linePoint.x = (d0 * normal1.z - d1 * normal0.z) / direction.y;
                linePoint.y = 0;
                linePoint.z = (d1 * normal0.x - d0 * normal1.x) / direction.y;
            }
            else if (3 == axisIndex)
            {
                linePoint.x = (d1 * normal0.y - d0 * normal1.y) / direction.z;
                linePoint.y = (d0 * normal1.x - d1 * normal0.x) / direction.z;
                linePoint.z = 0;
            }
            l.Start = linePoint;
            l.End = linePoint + direction;
            return true;
        }
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public Point3D intersectPoint(Point3D v0, Point3D v1)
        {
            Point3D[] line = new Point3D[2];
            line[0] = v0;
            line[1] = v1;
            // The normal, the two-point line and Distance are passed to
            // sdMath.LinePlaneIntersectionPoint, and its result is returned as it is.
            Point3D result = sdMath.LinePlaneIntersectionPoint(new Point3D(NormalX, NormalY, NormalZ), line, Distance);
            return result;
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public double DisFromPlane(Point3D pt)
        {
            double result = 0;
            // Signed value of the plane equation: zero on the plane, positive on the side the
            // normal points to, and a true distance only when the normal has unit length.
            result = normalX * pt.x + normalY * pt.y + normalZ * pt.z + distance;
            return result;
        }
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public double PointDistanceFromPlane(Point3D pt)
        {
            double result = 0;
            result = normalX * pt.x + normalY * pt.y + normalZ * pt.z + distance;
            return result;
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public int PointDistanceFromNonnormalizePlaneInt(Point3D pt, out bool TooClose)
        {
            double result = 0;
            result = normalX * pt.x + normalY * pt.y + normalZ * pt.z + distance;
            TooClose = false;
            // Values within 1.0E-7 of zero, exact zero included, set TooClose and return 1, so
            // callers must check the flag; for example 5e-8 and -5e-8 both give 1 with TooClose
            // true.
            if (Math.Abs(result) < 1.0E-7)
            {
                TooClose = true;
                return 1;
            }
            if (result == 0)
            {
                return 0;
            }
            if (result > 0)
            {
                return 1;
            }
            // A NaN result fails every test above and ends here as -1.
            return -1;
        }
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public void Serialize(BinaryWriter writer)
        {
            // The layout is a 4-byte Int32 version followed by four 8-byte doubles, 36 bytes in
            // all, in the order ReadCoefficients reads them.
            Int32 version = 1;
            writer.Write(version);
            writer.Write(normalX);
            writer.Write(normalY);
            writer.Write(normalZ);
            writer.Write(distance);
        }
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public void Deserialize(BinaryReader reader)
        {
            Int32 version = reader.ReadInt32();
            switch (version)
            {
                case 1: ReadCoefficients(reader); break;
                // Any version other than 1 throws before a field changes; a stream that ends early
                // makes the reader throw, possibly after some coefficients were already replaced.
                default: throw (new Exception(Resources.StringTable.GetString2(16)));
            }
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal void ReadCoefficients(BinaryReader a)
        {
            normalX = a.ReadDouble();
            normalY = a.ReadDouble();
            normalZ = a.ReadDouble();
            distance = a.ReadDouble();
        }
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        static sdPlane()
        {
            // The license check runs once, before first use of the type, and a failure there makes
            // every later use fail.
            LicenseManager.Validate(typeof(sdPlane));
        }
    }
}
