/*
 * Represents a plane with exact rational coefficients, satisfying CoeffA·x + CoeffB·y + CoeffC·z +
 * ConstantTerm = 0, and does exact plane geometry on it. Set builds the plane from three points.
 * IntersectWithPlane and intersectEx find the line shared with another plane and write it into a
 * Line3DRat; intersectPoint and IntersectionPoint meet a line with the plane; the PointDistance
 * methods classify points by the sign of the equation. Only intersectEx reads the separate Dot
 * value instead of ConstantTerm, so Dot must be set before that call. Serialize and Deserialize
 * store the four terms behind a version tag, and ToPlane gives a double-precision copy.
 */
using System;
using System.IO;
using Mathematics.RationalNumbers;

namespace norvoTia.sdGeometry
{
    [System.ComponentModel.LicenseProviderAttribute(typeof(Licensing3.LicenseKeyProvider))]
    public class sdPlaneRat
    {
        /// <summary>
        /// A, B and C of the plane equation, with D in constantTerm, as
        /// PointDistanceFromNonnormalizePlane evaluates it; (A, B, C) is the normal returned by
        /// normal(), and it is not scaled to unit length.
        /// </summary>
        internal Rational coeffA;

        internal Rational coeffB;

        internal Rational coeffC;

        internal Rational constantTerm;

        /// <summary>
        /// A separate constant read only by intersectEx, which treats each plane as normal·p + Dot
        /// = 0. The constructor sets it to zero; Set, CopyFrom and the serialization methods never
        /// write it, and the result of Inverse keeps that zero.
        /// </summary>
        private Rational dot;

        public Rational Dot { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get { return dot; } [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set { dot = value; } }
        public Rational ConstantTerm { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get { return constantTerm; } [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set { constantTerm = value; } }
        public Rational CoeffC { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get { return coeffC; } [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set { coeffC = value; } }
        public Rational CoeffB { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get { return coeffB; } [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set { coeffB = value; } }
        public Rational CoeffA { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get { return coeffA; } [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set { coeffA = value; } }

        /// <summary>
        /// LicenseManager.Validate throws a LicenseException when no valid license is granted, so
        /// the type fails to initialize.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static sdPlaneRat()
        {
            System.ComponentModel.LicenseManager.Validate(typeof(sdPlaneRat));
        }

        /// <summary>
        /// Only dot gets a value here; the four coefficients keep their default Rational value
        /// until Set, CopyFrom, the properties or Deserialize fill them.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public sdPlaneRat()
        {
            dot = (Rational)0;
        }

        /// <summary>
        /// Converts each rational to double, so exactness is lost; the constant term goes into
        /// Distance as it is, with the normal left unnormalised.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public sdPlane ToPlane()
        {
            sdPlane p = new sdPlane();
            p.NormalX = this.CoeffA.ToDouble();
            p.NormalY = this.CoeffB.ToDouble();
            p.NormalZ = this.CoeffC.ToDouble();
            p.Distance = this.ConstantTerm.ToDouble();
            return p;
        }

        /// <summary>
        /// Copies the four coefficients only; Dot keeps its current value.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void CopyFrom(sdPlaneRat p)
        {
            this.coeffA = p.coeffA;
            this.coeffB = p.coeffB;
            this.coeffC = p.coeffC;
            this.constantTerm = p.constantTerm;
        }

        /// <summary>
        /// The normal is the * product of (v2 − v0) and (v1 − v0), which the intersection formulas
        /// treat as a cross product, so swapping v1 and v2 flips its direction. The constant is
        /// −(normal·v0), which puts v0 exactly on the plane.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Set(Point3DRat v0, Point3DRat v1, Point3DRat v2)
        {
            Point3DRat p = v2 - v0;
            Point3DRat p2 = v1 - v0;
            Point3DRat p3 = p * p2;
            p3.ReduceVectorSize();
            CoeffA = p3.X;
            CoeffB = p3.Y;
            CoeffC = p3.Z;
            ConstantTerm = -(this.CoeffA * v0.X + this.CoeffB * v0.Y + this.CoeffC * v0.Z);
        }

        /// <summary>
        /// Negates all four terms: the same set of points, with the normal and the sign of
        /// PointDistanceFromNonnormalizePlane reversed.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public sdPlaneRat Inverse()
        {
            sdPlaneRat p = new sdPlaneRat();
            p.coeffA = -coeffA;
            p.coeffB = -coeffB;
            p.coeffC = -coeffC;
            p.constantTerm = -constantTerm;
            return p;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Point3DRat normal()
        {
            return new Point3DRat(CoeffA, CoeffB, CoeffC);
        }

        /// <summary>
        /// Builds three points on the plane. The fixed triangle (0,0,0), (0,10,0), (10,0,0) is
        /// transformed by the matrix built from the normal, then all three points are moved by the
        /// one vector that carries pts[0] along the normal onto the plane.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Point3DRat[] GetEnclosePoints()
        {
            Point3DRat[] pts = new Point3DRat[3];
            pts[0] = new Point3DRat((Rational)0, (Rational)0, (Rational)0);
            pts[1] = new Point3DRat((Rational)0, (Rational)10, (Rational)0);
            pts[2] = new Point3DRat((Rational)10, (Rational)0, (Rational)0);

            sdMatrixRat m1 = new sdMatrixRat();
            sdMath.BuildRationalAxisMatrixAbs(this.normal(), m1);
            m1.TransFormPts(pts);

            // The line from pts[0] along the normal meets the plane at a single point whenever the
            // normal is non-zero, since the denominator in IntersectionPoint is then n·n.
            Point3DRat temp = intersectPoint(pts[0], pts[0] + this.normal());
            Point3DRat offsetV = temp - pts[0];

            for (int j1 = 0; j1 < 3; j1++)
            {
                pts[j1] += offsetV;
            }
            return pts;
        }

        /// <summary>
        /// Computes the line where this plane meets a and writes it into vH through SetLine; it
        /// returns false and leaves vH untouched when the normals give no single line.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal bool IntersectWithPlane(sdPlaneRat a, Line3DRat vH)
        {
            Point3DRat n3 = this.normal();
            Point3DRat n4 = a.normal();

            // R, S and T are the % products of the normals, used as dot products; U = R·T − S²
            // then equals the squared length of the normals' cross product.
            Rational R = n3 % n3;
            Rational S = n3 % n4;
            Rational T = n4 % n4;

            Rational U = R * T - S * S;
            // Returns early whenever the normals are parallel, including opposite or scaled ones,
            // so the division below never sees U = 0.
            if (U == (Rational)0)
            {
                return false;
            }

            Rational d = (Rational)1.0m / U;
            // Y0 = W·n3 + Z·n4 is solved from n3·Y0 = −D3 and n4·Y0 = −D4 by Cramer's rule. For
            // planes x = 1 as (1,0,0,−1) and y = 2 as (0,1,0,−2): R=1, S=0, T=1, U=1, W=1, Z=2, so
            // Y0=(1,2,0).
            Rational W = (S * a.ConstantTerm - T * this.ConstantTerm) * d;
            Rational Z = (S * this.ConstantTerm - R * a.ConstantTerm) * d;

            Point3DRat Y0 = n3 * W + n4 * Z;
            // The second point steps along n3 × n4, which lies in both planes; in the example it
            // is (0,0,1), giving Y1=(1,2,1).
            Point3DRat Y1 = Y0 + n3 * n4;
            vH.SetLine(Y0, Y1);
            return true;
        }

        /// <summary>
        /// Returns true unless the * product of the normals is the zero vector, that is, unless the
        /// planes are parallel or coincide; the sum of the absolute components is zero only when
        /// all three components are.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool CheckForIntersect(sdPlaneRat p)
        {
            Point3DRat vector = this.normal() * p.normal();
            Rational x = vector.x >= (Rational)0?vector.x:-vector.x;
            Rational y = vector.y >= (Rational)0?vector.y:-vector.y;
            Rational z = vector.z >= (Rational)0?vector.z:-vector.z;
            if (x + y + z == (Rational)0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Gives the same kind of line as IntersectWithPlane, but from the Dot values instead of
        /// ConstantTerm, treating each plane as normal·p + Dot = 0; l receives the result.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool intersectEx(sdPlaneRat p, Line3DRat l, Point3DRat p0, Point3DRat p1)
        {
            Point3DRat n0 = normal();
            Point3DRat n1 = p.normal();
            Point3DRat v = normal() * p.normal();
            Rational x = v.x >= (Rational)0 ? v.x : -v.x;
            Rational y = v.y >= (Rational)0 ? v.y : -v.y;
            Rational z = v.z >= (Rational)0 ? v.z : -v.z;
            if (x + y + z == (Rational)0)
            {
                return false;
            }
            // Picks the direction component with the largest magnitude and sets that coordinate of
            // the line point to zero. That component is non-zero, because it is the largest and
            // the sum is non-zero, so the division is defined. Ties go to the later axis: |x| =
            // |y| > |z| selects y.
            int minDirection;
            if (x > y)
            {
                if (x > z)
                {
                    minDirection = 1;
                }
                else
                {
                    minDirection = 3;
                }
            }
            else if (y > z)
            {
                minDirection = 2;
            }
            else
            {
                minDirection = 3;
            }
            Point3DRat p2 = new Point3DRat((Rational)0, (Rational)0, (Rational)0);
            Rational D0 = this.dot;
            Rational D1 = p.dot;
            switch (minDirection)
            {
                case 1:
                    p2.x = (Rational)0;
                    p2.y = (D1 * n0.z - D0 * n1.z) / v.x;
                    p2.z = (D0 * n1.y - D1 * n0.y) / v.x;
                    break;
                case 2:
                    p2.x = (D0 * n1.z - D1 * n0.z) / v.y;
                    p2.y = (Rational)0;
                    p2.z = (D1 * n0.x - D0 * n1.x) / v.y;
                    break;
                // Solves the x, y system by Cramer's rule with v.z as the determinant; n0=(1,0,0)
                // with Dot −1 and n1=(0,1,0) with Dot −2 give v=(0,0,1) and p2=(1,2,0).
                case 3:
                    p2.x = (D1 * n0.y - D0 * n1.y) / v.z;
                    p2.y = (D0 * n1.x - D1 * n0.x) / v.z;
                    p2.z = (Rational)0;
                    break;
            }
            // The second point is p2 + v, so the line runs along the normals' cross product.
            l.SetLine(p2, p2 + v);
            return true;
        }

        /// <summary>
        /// Takes the line through v0 and v1 and hands it to IntersectionPoint with this plane's
        /// normal and constant.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Point3DRat intersectPoint(Point3DRat v0, Point3DRat v1)
        {
            Point3DRat[] vl = new Point3DRat[2];
            vl[0] = v0;
            vl[1] = v1;
            Point3DRat result = sdPlaneRat.IntersectionPoint(new Point3DRat(this.CoeffA, this.CoeffB, this.CoeffC), vl, this.ConstantTerm);
            return result;
        }

        /// <summary>
        /// Solves the line parametrically: t = −(n·P0 + D)/(n·dir), and the result is P0 + t·dir,
        /// which is correct whichever way sdMath.Vector orients dir. Plane z = 5 as (0,0,1,−5) with
        /// line (0,0,0)–(0,0,1) gives (0,0,5).
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static Point3DRat IntersectionPoint(Point3DRat vNormal, Point3DRat[] vLine, Rational distance)
        {
            Point3DRat vPoint = new Point3DRat((Rational)0, (Rational)0, (Rational)0);
            Point3DRat vLineDir = new Point3DRat((Rational)0, (Rational)0, (Rational)0);
            Rational Numerator = (Rational)0;
            Rational Denominator = (Rational)0;
            Rational dist = (Rational)0;
            vLineDir = sdMath.Vector(vLine[1], vLine[0]);
            Numerator = -(vNormal.X * vLine[0].X + vNormal.Y * vLine[0].Y + vNormal.Z * vLine[0].Z + distance);
            Denominator = sdMath.Dot(vNormal, vLineDir);
            // A line parallel to the plane returns its first point unchanged, so the caller can't
            // tell this case from a hit at vLine[0].
            if (Denominator == (Rational)0.0)
            {
                return vLine[0];
            }
            dist = Numerator / Denominator;
            vPoint.X = vLine[0].X + vLineDir.X * dist;
            vPoint.Y = vLine[0].Y + vLineDir.Y * dist;
            vPoint.Z = vLine[0].Z + vLineDir.Z * dist;
            return vPoint;
        }

        /// <summary>
        /// The signed value of the plane equation at pt: zero on the plane, with the sign showing
        /// the side and the magnitude equal to the true distance times the normal's length. For
        /// (0,0,2,−10) and point (0,0,7) it is 4, while the distance is 2.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Rational PointDistanceFromNonnormalizePlane(Point3DRat pt)
        {
            Rational dist = (Rational)0;
            dist = this.coeffA * pt.x + this.coeffB * pt.y + this.coeffC * pt.z + this.constantTerm;
            return dist;
        }

        /// <summary>
        /// Reduces the same value to its sign as −1, 0 or 1; exact rational arithmetic makes the
        /// zero test reliable for points on the plane.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int PointDistanceFromNonnormalizePlaneInt(Point3DRat pt)
        {
            Rational dist = (Rational)0;
            dist = this.coeffA * pt.x + this.coeffB * pt.y + this.coeffC * pt.z + this.constantTerm;
            if (dist == (Rational)0)
            {
                return 0;
            }
            else if (dist > (Rational)0)
            {
                return 1;
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// Writes version 1, then A, B, C and D through each Rational's own Serialize; Dot is not
        /// stored.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Serialize(BinaryWriter writer)
        {
            int ver = 1;
            writer.Write(ver);

            coeffA.Serialize(writer);
            coeffB.Serialize(writer);
            coeffC.Serialize(writer);
            constantTerm.Serialize(writer);
        }

        /// <summary>
        /// Version 1 reads the four terms in the order Serialize writes them; any version other
        /// than 1 or 2 throws a general Exception.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Deserialize(BinaryReader reader)
        {
            int ver = reader.ReadInt32();
            switch (ver)
            {
                case 1:
                    V1Reading(reader);
                    break;
                case 2:
                    V2Reading(reader);
                    break;

                default:
                    throw new System.Exception("判断版本时出错！");
            }

        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void V2Reading(BinaryReader reader)
        {
            
        }

        /// <summary>
        /// The order must match Serialize: A, B, C, then the constant.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void V1Reading(BinaryReader reader)
        {
            coeffA.deserialize(reader);
            coeffB.deserialize(reader);
            coeffC.deserialize(reader);
            constantTerm.deserialize(reader);
        }
    }

}
