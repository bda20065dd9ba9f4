using System;
using System.Linq;
using norvoTia.sdGeometry;
using Functions;
using System.ComponentModel;
using Licensing3;

namespace Geometry5

{
    /// <summary>
    /// Class defining a 3 dimensional vector
    /// </summary>
    [LicenseProvider(typeof(LicenseKeyProvider))]

    internal class Vector3D
    {
        public double X;
        public double Y;
        public double Z;

        /// <summary>
        /// Runs once, before the first use of the type; if LicenseManager.Validate throws, the type
        /// fails to initialize and every later use of Vector3D throws as well.
        /// </summary>
        static Vector3D()
        {
            LicenseManager.Validate(typeof(Vector3D));
            UnitZ = new Vector3D(0.0, 0.0, 1.0);
        }

        /// <summary>
        /// Construct a zero vector
        /// </summary>
        public Vector3D() {
        }

        /// <summary>
        /// Construct a unit vector in the X,Y plane from an angle
        /// </summary>
        /// <param name="a">angle from the X axis</param>
        public Vector3D(double a)
        {
            // Builds a point at distance 1 and angle a from the origin. Normalize only tidies
            // near-0 and near-1 components to exact values.
            Point3D p3StartBulge = new Point3D(0, 0, 0);
            Point3D p3EndBulge = Point3D.Polar(p3StartBulge, a, 1);

            X = p3EndBulge.x;
            Y = p3EndBulge.y;
            Z = p3EndBulge.z;

            Normalize();
        }

        public Vector3D(Point3D a) {
            X = a.x;
            Y = a.y;
            Z = a.z;
        }

        public Vector3D(Vector3D a) {
            X = a.X;
            Y = a.Y;
            Z = a.Z;
        }

        /// <summary>
        /// The vector is unit length, or the Z axis when a and b coincide.
        /// </summary>
        public Vector3D(Point3D a, Point3D b) {
            Point3D d = b - a;

            X = d.x;
            Y = d.y;
            Z = d.z;

            Normalize();
        }

        public Vector3D(double vInit, double vInit2, double vInit3) {
            X = vInit; Y = vInit2; Z = vInit3;
        }

        /// <summary>
        /// Get the angle from the X axis of the projection onto the X,Y plane
        /// </summary>
        public double PolarAngle() {
            // Returns radians in [0, 2π). An X within 1e-8 of zero is treated as vertical, so the
            // zero vector gives 3π/2. The constants are π/2, 3π/2, π and 2π rounded to 13
            // decimals.
            double p = 0;

            // Special Cases:

            if (GeometryHelper.AlmostEqual(X, 0, 0.00000001) == true)
            // Vertical Cases:
            {
                // since its near to 0 its basiclly == 0
                if (Y > 0)
                    return 1.5707963267948;
                else
                    return 4.7123889803844;
            }
            else if (GeometryHelper.AlmostEqual(Y, 0, 0.00000001) == true)
            // horizontal cases
            {

                if (X > 0)
                    return 0.0;
                else
                    return 3.1415926535898;
            }

            // The quadrant is rebuilt from the signs: Q2 gives π - p, Q3 gives π + p, and Q4 gives
            // 2π - p. For example (-1, 1) gives π - π/4 ≈ 2.356.
            p = Math.Atan(Math.Abs(Y) / Math.Abs(X));
            if (Y > 0) {
                if (X < 0)
                    return 3.1415926535898 - p;
            }
            else {
                if (X < 0)
                    return 3.1415926535898 + p;
                else
                    p = 6.2831853071796 - p;
            }

            return p;
        }

        /// <summary>
        /// Generate the unit normal of the plane containing three points.
        /// </summary>
        /// <param name="pA">Start point</param>
        /// <param name="pB">Second point</param>
        /// <param name="pC">Third point</param>
        /// <param name="normal">The resulting normal</param>
        /// <returns>False if the points do not span a plane</returns>
        public static bool TryGetTriangleNormal(Point3D pA, Point3D pB, Point3D pC, out Vector3D normal) {
            Vector3D v1 = new Vector3D(pB.x - pA.x, pB.y - pA.y, pB.z - pA.z);
            Vector3D v2 = new Vector3D(pC.x - pA.x, pC.y - pA.y, pC.z - pA.z);
            // The sign follows the order pA, pB, pC: counter-clockwise points seen from +Z give
            // +Z.
            normal = Cross(v1, v2);
            double dLengthSquared = normal.LengthSquared();
            // The squared length is compared with GeometryHelper.Tolerance, not the length itself,
            // so the cutoff on length is the square root of that tolerance. On false, normal still
            // holds the unnormalized cross product.
            if (dLengthSquared < 0 || GeometryHelper.AlmostEqual(dLengthSquared, 0, GeometryHelper.Tolerance))
                return false;
            normal.Normalize();
            return true;
        }

        /// <summary>
        /// Get the unit direction from one point to another
        /// </summary>
        /// <param name="pA">Start point</param>
        /// <param name="pB">End point</param>
        /// <returns>A vector</returns>
        public static Vector3D DirectionBetween(Point3D pA, Point3D pB) {
            Vector3D v = new Vector3D();
            v.X = pB.x - pA.x;
            v.Y = pB.y - pA.y;
            v.Z = pB.z - pA.z;
            v.Normalize();
            return v;
        }

        /// <summary>
        /// Get the unit bisector of the directions from the first to the second and from the second to the third point
        /// </summary>
        /// <param name="pA">Start point</param>
        /// <param name="pB">Second point</param>
        /// <param name="pC">Third point</param>
        /// <returns>A vector</returns>
        public static Vector3D BisectorOfPoints(Point3D pA, Point3D pB, Point3D pC) {
            Vector3D v1 = new Vector3D();
            Vector3D v2 = new Vector3D();
            v1.X = pB.x - pA.x;
            v1.Y = pB.y - pA.y;
            v1.Z = pB.z - pA.z;
            v1.Normalize();
            v2.X = pC.x - pB.x;
            v2.Y = pC.y - pB.y;
            v2.Z = pC.z - pB.z;
            v2.Normalize();
            Vector3D v3 = new Vector3D();
            // If the two directions are opposite, the average is zero and Normalize turns it into
            // the Z axis.
            v3.X = (v1.X + v2.X) / 2.0;
            v3.Y = (v1.Y + v2.Y) / 2.0;
            v3.Z = (v1.Z + v2.Z) / 2.0;
            v3.Normalize();
            return v3;
        }

        /// <summary>
        /// Replace <c>this</c> vector by its cross product with another vector
        /// </summary>
        /// <param name="a">The vector to right of the cross operator</param>
        public void CrossInPlace(Vector3D a) {
            // The temporaries are needed because each component reads the old X, Y and Z;
            // assigning in place would corrupt the later terms.
            double dX = Y * a.Z - a.Y * Z;
            double dY = Z * a.X - a.Z * X;
            double dZ = X * a.Y - a.X * Y;
            X = dX;
            Y = dY;
            Z = dZ;
        }

        /// <summary>
        /// Calculate the cross product of two vectors
        /// </summary>
        /// <param name="a">The vector to left of the cross operator</param>
        /// <param name="b">The vector to right of the cross operator</param>
        /// <returns>A vector</returns>
        public static Vector3D Cross(Vector3D a, Vector3D b) {
            // Copies a first so the left operand is not modified.
            Vector3D c = new Vector3D(a);

            c.CrossInPlace(b);
            return c;
        }

        /// <summary>
        /// Calculate the dot product of two vectors
        /// </summary>
        /// <param name="a">The vector to the right of the dot operator</param>
        /// <returns>A double</returns>
        public double Dot(Vector3D a) {
            return (X * a.X) +
                    (Y * a.Y) +
                    (Z * a.Z);
        }

        /// <summary>
        /// Test to see if the vector is equal to another vector
        /// </summary>
        /// <param name="a">The second vector for the check</param>
        /// <returns>A Boolean True of False</returns>

        public bool IsNear(Vector3D a) {
            return IsNearWithin(a, GeometryHelper.Tolerance);
        }

        public bool IsNearWithin(Vector3D a, double b) {
            // A null argument counts as not near instead of throwing.
            if (a == null)
                return false;
            return IsNearComponents(a.X, a.Y, a.Z, b);
        }

        public bool IsNearComponents(double a, double b, double c, double d) {

            // Each component is compared on its own against tolerance d, so this is a per-axis box
            // test, not a distance test.
            if (GeometryHelper.AlmostEqual(X, a, d) == false) {

                return false;

            }

            if (GeometryHelper.AlmostEqual(Y, b, d) == false) {

                return false;

            }

            return GeometryHelper.AlmostEqual(Z, c, d);

        }

        /// <summary>
        /// Calculate the scale factor from the angle between the first edge and the bisector
        /// of the edges meeting at the second point.
        /// </summary>
        internal static double GetAreaScaleFactor(Point3D p1, Point3D p2, Point3D p3) {
            // The points are rotated into the triangle's own plane, so the angles below can be
            // measured in X,Y. p1 to p3 are passed by value, so the caller's points are unchanged.
            Vector3D normal = GetTriangleNormal(p1, p2, p3);

            sdMatrix rotMatrix = new sdMatrix();
            sdMath.GetMatrixDxf(new Point3D(normal.X, normal.Y, normal.Z), rotMatrix);
            rotMatrix = rotMatrix.Inverse();
            rotMatrix.TransFormPts(ref p1);
            rotMatrix.TransFormPts(ref p2);
            rotMatrix.TransFormPts(ref p3);

            Point3D ptA = p1, ptB = p2, ptC = p3;

            Vector3D v1 = new Vector3D();
            v1.X = ptA.x - ptB.x;
            v1.Y = ptA.y - ptB.y;
            v1.Z = ptA.z - ptB.z;
            v1.Normalize();

            Vector3D v2 = new Vector3D();
            v2.X = ptC.x - ptB.x;
            v2.Y = ptC.y - ptB.y;
            v2.Z = ptC.z - ptB.z;
            v2.Normalize();


            Vector3D v3 = new Vector3D();
            v3.X = (v1.X + v2.X) / 2.0;
            v3.Y = (v1.Y + v2.Y) / 2.0;
            v3.Z = (v1.Z + v2.Z) / 2.0;
            v3.Normalize();

            // Normalize never leaves a zero length, so this check only catches input that was
            // already degenerate.
            if (GeometryHelper.AlmostEqual(v3.Length(), 0.0, 1e-8) == true) {
                return 1.0;
            }
            // a is the angle from edge v1 to the bisector v3. For a right angle at p2, a is 45
            // degrees and the factor is 1/sin 45 ≈ 1.414. The difference is not wrapped, so it can
            // be negative.
            double a = GeometryHelper.Atan2Positive(v3.X, v3.Y) -
                                GeometryHelper.Atan2Positive(v1.X, v1.Y);

            if (GeometryHelper.AlmostEqual(a, Math.PI / 2.0, 1e-8) == true)
                return 1.0;

            return Math.Abs(1.0 / Math.Sin(a));
        }

        /// <summary>
        /// Calculate the scale factor from the angle between the two edges meeting at the second point.
        /// </summary>
        internal static double GetEdgeScaleFactor(Point3D p1, Point3D p2, Point3D p3) {
            Vector3D normal = GetTriangleNormal(p1, p2, p3);

            sdMatrix rotMatrix = new sdMatrix();
            sdMath.GetMatrixDxf(new Point3D(normal.X, normal.Y, normal.Z), rotMatrix);
            rotMatrix = rotMatrix.Inverse();
            rotMatrix.TransFormPts(ref p1);
            rotMatrix.TransFormPts(ref p2);
            rotMatrix.TransFormPts(ref p3);

            Point3D ptA = p1, ptB = p2, ptC = p3;

            Vector3D v1 = new Vector3D();
            v1.X = ptA.x - ptB.x;
            v1.Y = ptA.y - ptB.y;
            v1.Z = ptA.z - ptB.z;
            v1.Normalize();

            Vector3D v2 = new Vector3D();
            v2.X = ptC.x - ptB.x;
            v2.Y = ptC.y - ptB.y;
            v2.Z = ptC.z - ptB.z;
            v2.Normalize();

            // Here a is the angle between the two edges. For a 60 degree corner, |1/sin(60° -
            // 90°)| = 2.
            double a = GeometryHelper.Atan2Positive(v2.X, v2.Y) -
                                GeometryHelper.Atan2Positive(v1.X, v1.Y);

            if (GeometryHelper.AlmostEqual(Math.Cos(a), 0.0, 1e-8) == true)
                return 1.0;
            // As a approaches 0 or pi, the sine approaches ±1 and the factor approaches 1.
            // Colinear-but-opposite edges give a = pi, and then the factor is 1.
            return Math.Abs(1.0 / Math.Sin(a - 1.5707963267948));
        }

        /// <summary>
        /// Check to see if any component of the source Vector3D is greater than that of <c>this</c> Vector3D
        /// </summary>
        /// <param name="a">The Vector3D for the comparison</param>
        /// <returns>A Boolean</returns>
        public virtual bool HasComponentGreaterThan(Vector3D a) {
            // True if any single component of a exceeds this one; this is not an ordering of the
            // vectors.
            if (a.X > X)

                return true;

            if (a.Y > Y)

                return true;

            return a.Z > Z;
        }

        public bool IsUnitLength() {
            // The tolerance of 1e-6 is looser than the 1e-8 used in Normalize.
            return GeometryHelper.AlmostEqual(Length(), 1.0, 0.000001);
        }

        public bool HasComponentLessThan(Vector3D a) {
            if (a.X < X)

                return true;

            if (a.Y < Y)

                return true;

            return a.Z < Z;
        }

        /// <summary>
        /// Scale <c>this</c> vector to unit length.
        /// </summary>
        public void Normalize() {
            // A zero or near-zero vector (magnitude within 1e-8) becomes the unit Z vector, never
            // NaN, so callers cannot tell a degenerate input from a real Z direction.
            double dMagnitude = Math.Sqrt(X * X + Y * Y + Z * Z);

            if (GeometryHelper.AlmostEqual(dMagnitude, 0, 1e-8) == true) {
                X = Y = 0;
                Z = 1;
                return;
            }

            X /= dMagnitude;
            Y /= dMagnitude;
            Z /= dMagnitude;

            // Components within 1e-8 of 0 or 1 are snapped to exactly 0 or 1, so axis-aligned
            // results compare exactly. A component near -1 is left as it is.
            if (GeometryHelper.AlmostEqual(X, 0, 1e-8) == true) {
                X = 0.0;
            }

            if (GeometryHelper.AlmostEqual(X, 1.0, 1e-8) == true) {
                X = 1.0;
            }

            if (GeometryHelper.AlmostEqual(Y, 0, 1e-8) == true) {
                Y = 0.0;
            }

            if (GeometryHelper.AlmostEqual(Y, 1.0, 1e-8) == true) {
                Y = 1.0;
            }

            if (GeometryHelper.AlmostEqual(Z, 0, 1e-8) == true) {
                Z = 0.0;
            }

            if (GeometryHelper.AlmostEqual(Z, 1.0, 1e-8) == true) {
                Z = 1.0;
            }

        }

        /// <summary>
        /// Given three points generate the normal to the plane containing those points. The vector points if going ccw.
        /// </summary>
        public static Vector3D GetTriangleNormal(Point3D pA, Point3D pB, Point3D pC) {
            // The edges run from pB, so the result is (pA - pB) × (pC - pB). For points ordered
            // counter-clockwise seen from +Z, this points along -Z, the opposite of
            // TryGetTriangleNormal for the same order.
            Vector3D v1 = new Vector3D(pA.x - pB.x, pA.y - pB.y, pA.z - pB.z);
            Vector3D v2 = new Vector3D(pC.x - pB.x, pC.y - pB.y, pC.z - pB.z);
            Vector3D v3 = Cross(v1, v2);
            v3.Normalize();
            return v3;
        }

        /// <summary>
        /// Given four points generate the normal to the plane containing those points. The vector points if going ccw.
        /// </summary>
        /// <param name="a">Start point</param>
        /// <param name="b">Second point</param>
        /// <param name="c">Third point </param>
        /// <param name="d">Fourth point </param>
        /// <returns>A vector</returns>
        public static Vector3D GetQuadNormal(Point3D a, Point3D b, Point3D c, Point3D d) {

            // Each case builds the normal from three corners that skip one point of the coincident
            // pair, so the triangle is not degenerate. The default case cannot be reached because
            // FindCoincidentCorner only returns 0 to 4.
            switch (FindCoincidentCorner(a, b, c, d)) {

                case 0:
                    return GetTriangleNormal(a, b, c);

                case 1:
                    return GetTriangleNormal(b, c, d);

                case 2:
                    return GetTriangleNormal(a, c, d);

                case 3:
                    return GetTriangleNormal(a, b, d);

                default:
                    return GetTriangleNormal(a, b, c);

            }
        }

        /// <summary>
        /// Generate the normal to the plane containing three points. The vector points if going ccw
        /// </summary>
        /// <param name="pA">Start point</param>
        /// <param name="pB">Second point</param>
        /// <param name="pC">Third point </param>
        /// <returns> A reference Vector3D </returns>
        public static bool TryComputeNormal(Point3D pA, Point3D pB, Point3D pC, ref Vector3D v3) {
            // The preset of (0, 0, 1) is overwritten straight away, so on a false return v3 holds
            // the raw, unnormalized cross product of (pA - pB) and (pC - pB), not the Z axis.
            v3.X = v3.Y = 0;
            v3.Z = 1;
            v3.X = (pA.y - pB.y) * (pC.z - pB.z) - (pC.y - pB.y) * (pA.z - pB.z);
            v3.Y = (pA.z - pB.z) * (pC.x - pB.x) - (pC.z - pB.z) * (pA.x - pB.x);
            v3.Z = (pA.x - pB.x) * (pC.y - pB.y) - (pC.x - pB.x) * (pA.y - pB.y);
            double dMag = Math.Sqrt(v3.X * v3.X + v3.Y * v3.Y + v3.Z * v3.Z);
            if (GeometryHelper.AlmostEqual(dMag, 0.0, 1e-8) == true)
                return false;
            v3.X /= dMag;
            v3.Y /= dMag;
            v3.Z /= dMag;
            return true;
        }

        /// <summary>
        /// Given four points generate the normal to the plane containing those points. The vector points if going ccw.
        /// </summary>
        /// <param name="a">Start point</param>
        /// <param name="b">Second point</param>
        /// <param name="c">Third point</param>
        /// <param name="d">Fourth point</param>
        /// <param name="v3">a reference parameter vector</param>
        /// <returns>A boolean</returns>
        public static bool TryComputeQuadNormal(Point3D a, Point3D b, Point3D c, Point3D d, ref Vector3D v3) {
            switch (FindCoincidentCorner(a, b, c, d)) {
                case 0:
                    return TryComputeNormal(a, b, c, ref v3);

                case 1:
                    return TryComputeNormal(b, c, d, ref v3);

                case 2:
                    return TryComputeNormal(a, c, d, ref v3);

                case 3:
                    return TryComputeNormal(a, b, d, ref v3);

                // Here case 4 is handled explicitly, and the default case returns false without
                // touching v3.
                case 4:
                    return TryComputeNormal(a, b, c, ref v3);

                default:
                    return false;

            }
        }

        /// <summary>
        /// Generate the normals to the planes at the four corners of a face. The vectors point if going ccw
        /// </summary>
        /// <param name="a">Start point</param>
        /// <param name="b">Second point</param>
        /// <param name="c">Third point</param>
        /// <param name="d">Fourth point</param>
        /// <returns>Returns an array of 4 vectors surrounding the vertex.</returns>
        public static Vector3D[] GetFaceNormals(Point3D a, Point3D b, Point3D c, Point3D d) {
            Vector3D[] ary =
            {
                new Vector3D(),
                new Vector3D(),
                new Vector3D(),
                new Vector3D()
            };

            // Which corner normals get computed depends on the coincident pair found. The bool
            // results are ignored, so a degenerate corner leaves its entry as an unnormalized,
            // near-zero cross product.
            switch (FindCoincidentCorner(a, b, c, d)) {

                case 0:

                    TryComputeNormal(d, a, b, ref ary[0]);
                    TryComputeNormal(a, b, c, ref ary[1]);
                    TryComputeNormal(b, c, d, ref ary[2]);
                    TryComputeNormal(c, d, a, ref ary[3]);
                    return ary;

                case 1:

                    TryComputeNormal(d, a, c, ref ary[0]);
                    TryComputeNormal(d, b, c, ref ary[1]);
                    TryComputeNormal(b, c, d, ref ary[2]);
                    TryComputeNormal(c, d, a, ref ary[3]);
                    return ary;

                case 2:

                    TryComputeNormal(d, a, b, ref ary[0]);
                    TryComputeNormal(a, b, d, ref ary[1]);
                    TryComputeNormal(a, c, d, ref ary[2]);
                    TryComputeNormal(c, d, a, ref ary[3]);
                    return ary;

                case 3:

                    TryComputeNormal(d, a, b, ref ary[0]);
                    TryComputeNormal(a, b, c, ref ary[1]);
                    TryComputeNormal(b, c, a, ref ary[2]);
                    TryComputeNormal(b, d, a, ref ary[3]);
                    return ary;

                case 4:

                    TryComputeNormal(c, a, b, ref ary[0]);
                    TryComputeNormal(a, b, c, ref ary[1]);
                    TryComputeNormal(b, c, d, ref ary[2]);
                    TryComputeNormal(c, d, b, ref ary[3]);
                    return ary;

            }

            // Only reached if FindCoincidentCorner returns something other than 0 to 4; the
            // entries then stay zero vectors.
            return ary;

        }

        /// <summary>
        /// Add two vectors together
        /// </summary>
        /// <param name="a">Vector a</param>
        /// <param name="b">Vector b</param>
        /// <returns>The sum</returns>
        public static Vector3D operator+(Vector3D a, Vector3D b) {
             Vector3D ret =

                     new Vector3D(a.X + b.X, a.Y + b.Y, a.Z + b.Z);

             return ret;
         }

        /// <summary>
        /// There is no guard against dividing by zero; b = 0 gives infinite or NaN components.
        /// </summary>
        public static Vector3D operator/(Vector3D a, double b) {
            Vector3D ret = new Vector3D();
            ret.X = a.X / b;
            ret.Y = a.Y / b;
            ret.Z = a.Z / b;
            return ret;
        }

        public static Vector3D operator*(Vector3D a, double b) {

            Vector3D ret = new Vector3D(a.X * b, a.Y * b, a.Z * b);
            return ret;
        }

        public static Vector3D operator-(Vector3D a, Vector3D b) {
            Vector3D ret = new Vector3D(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
             return ret;
        }

        /// <summary>
        /// Returns 1 when a and b coincide, 2 for b and c, 3 for c and d, 4 for d and a, and 0 when
        /// no neighbouring corners coincide. Only the first match in that order is reported.
        /// </summary>
        private static int FindCoincidentCorner(Point3D a, Point3D b, Point3D c, Point3D d) {

            if (a.AreEqual(b, 1e-8)) {
                return 1;
            }

            if (b.AreEqual(c, 1e-8)) {
                return 2;
            }

            if (c.AreEqual(d, 1e-8)) {
                return 3;
            }

            if (d.AreEqual(a, 1e-8)) {
                return 4;
            }

            return 0;
        }

        public double LengthSquared() {
            return Dot(this);
        }

        public virtual double Length() {
            return Math.Sqrt(Dot(this));
        }

        /// <summary>
        /// Assigned in the static constructor, so it exists only after the license check has
        /// passed. The field is public and mutable, so changing its components affects every user.
        /// </summary>
        public static Vector3D UnitZ;

    }
}
