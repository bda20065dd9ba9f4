/*
 * Represents an axis-aligned box by its six face coordinates, with Min and Max corners, a Center
 * and a bounding-sphere Radius equal to half the diagonal, all derived once in the constructor.
 * The overlap, containment, circle, sphere and distance tests all compare against these stored
 * fields. Overlap comes in a lenient form and a strict form, and the circle and sphere checks use
 * the bounding sphere rather than the box faces. The static constructor calls
 * LicenseManager.Validate, which throws on first use if validation fails.
 */
using Licensing3;
using System;
using System.ComponentModel;
using norvoTia.sdGeometry;

namespace Spatial {
    [Serializable]
    [LicenseProvider( typeof( LicenseKeyProvider ) )]
    class Cuboid {
        /// <summary>
        /// Overwritten with half the diagonal in the constructor, so the initial 1 is never seen
        /// after construction.
        /// </summary>
        public float Radius = 1;
        public Point3D Center = new Point3D( 0, 0, 0 );

        internal float MaxZ;
        internal float MinZ;

        internal float MinX;
        internal float MaxX;

        internal float MaxY;
        internal float MinY;

        internal Point3D Min = new Point3D();
        internal Point3D Max = new Point3D();

        static Cuboid() {
            LicenseManager.Validate( typeof( Cuboid ) );
        }

        /// <summary>
        /// 设置边界
        /// </summary>
        /// <param name="a">右边 x</param>
        /// <param name="b">左边 x</param>
        /// <param name="c">上边 y</param>
        /// <param name="d">下边 y</param>
        /// <param name="e">前部 z</param>
        /// <param name="f">后面 z</param>
        public Cuboid(float a,float b,float c,float d,float e,float f) {
            // Arguments arrive as max, min pairs per axis, so Max takes the first of each pair and
            // Min the second; callers must pass each max before its min.
            Min = new Point3D( b, d, f );
            Max = new Point3D( a, c, e );
            MaxX = a;//right
            MinX = b;//left
            MaxY = c;//up
            MinY = d;//down
            MaxZ = e;//forward
            MinZ = f;//back
            // Bounds of 0 to 2 on every axis give a diagonal of sqrt(12), about 3.46, so Radius is
            // about 1.73 and Center is (1,1,1); a sphere of that radius around Center encloses
            // every corner.
            Radius = ( float )Math.Sqrt( ( Math.Pow( MaxX - MinX, 2 ) + Math.Pow( MaxY - MinY, 2 ) + Math.Pow( MaxZ - MinZ, 2 ) ) );
            Radius = Radius / 2;
            Center.x = ( MaxX + MinX ) / 2;
            Center.y = ( MaxY + MinY ) / 2;
            Center.z = ( MaxZ + MinZ ) / 2;
        }
        public Cuboid(double a, double b, double c, double d, double e, double f)
            : this ( ( float )a, ( float )b, ( float )c, ( float )d, ( float )e, ( float )f) {

        }
        #region methods
        public bool Overlaps( Cuboid a ) {
            return Overlaps( a.MaxX, a.MinX, a.MaxY, a.MinY, a.MaxZ, a.MinZ );
        }

        /// <summary>
        /// 判断是否与给定边界的长方体相交
        /// </summary>
        /// <param name="a">右边 x</param>
        /// <param name="b">左边 x</param>
        /// <param name="c">上边 y</param>
        /// <param name="d">下边 y</param>
        /// <param name="e">前部 z</param>
        /// <param name="f">后面 z</param>
        public bool Overlaps( float a, float b, float c, float d, float e, float f ) {
            // Separation on any single axis means no overlap, but contact is treated differently
            // by side. The other box's min equal to this max counts as separated, while its max
            // equal to this min still overlaps on x and y; on z both contacts count as separated.
            // With x from 0 to 1, an other box from 1 to 2 is separated, and one from -1 to 0
            // still passes the x test.
            if ( b >= MaxX || a < MinX || d >= MaxY || c < MinY || f >= MaxZ || e <= MinZ ) {
                return false;
            }
            return true;
        }

        public bool OverlapsStrict(double a, double b, double c, double d, double e, double f) {
            // All six comparisons count shared faces as separation, so a box from -1 to 0 against
            // one from 0 to 1 on x returns false here but passes the x test in Overlaps.
            if ( b >= MaxX || a <= MinX || d >= MaxY || c <= MinY || f >= MaxZ || e <= MinZ ) {
                return false;
            }
            return true;
        }
        public bool IntersectsCircle(float a, float b, float c) {
            // Only x and y enter the distance, so z is ignored; the result is true when the circle
            // of radius c reaches strictly inside the bounding sphere, and an exactly touching
            // circle gives false.
            double aa = Math.Sqrt( ( a - Center.x ) * ( a - Center.x ) + ( b - Center.y ) * ( b - Center.y ) );
            if ( aa < Radius + c ) {
                return true;
            }
            return false;
        }
        public bool IntersectsSphere(float a, float b, float c, float d) {
            // Tests against the bounding sphere, so a sphere near a corner can return true without
            // touching the box itself.
            double aa = Math.Sqrt( ( a - Center.x ) * ( a - Center.x ) + ( b - Center.y ) * ( b - Center.y )  +  ( c - Center.z ) * ( c - Center.z ) );
            if ( aa < Radius + d ) {
                return true;
            }
            return false;
        }


        public bool ContainsPoint(float a,float b,float c) {
            // Bounds are inclusive on every side, so points lying on a face count as inside.
            if ( a <= MaxX && a >= MinX && b <= MaxY && b >= MinY && c <= MaxZ && c >= MinZ )
                return true;
            return false;
        }
        public bool ContainsPointExact(double a,double b,double c) {
            // Compares the double inputs against the float fields without first rounding the
            // inputs to float.
            if ( a <= MaxX && a >= MinX && b <= MaxY && b >= MinY && c <= MaxZ && c >= MinZ )
                return true;
            return false;
        }
        /// <summary>
        /// 返回八个顶点
        /// </summary>
        public Point3D[] GetCorners() {
            // Indices 0 to 3 trace the MaxZ face, and 4 to 7 repeat the same x, y pattern on the
            // MinZ face, so corners i and i+4 share an edge along z.
            Point3D[] aaa = new Point3D[8];
            aaa[0] = new Point3D( MinX, MaxY, MaxZ );
            aaa[1] = new Point3D( MinX, MinY, MaxZ );
            aaa[2] = new Point3D( MaxX, MinY, MaxZ );
            aaa[3] = new Point3D( MaxX, MaxY, MaxZ );

            aaa[4] = new Point3D( MinX, MaxY, MinZ );
            aaa[5] = new Point3D( MinX, MinY, MinZ );
            aaa[6] = new Point3D( MaxX, MinY, MinZ );
            aaa[7] = new Point3D( MaxX, MaxY, MinZ );
            return aaa;
        }
        public double DistanceToPoint(float a,float b,float c) {
            // On each axis the gap is zero inside the range and otherwise the distance to the
            // nearer face; the three gaps combine as a Euclidean length. For a box from 0 to 1 on
            // each axis and the point (3, 0.5, -1), the gaps are 2, 0 and 1, giving sqrt(5), about
            // 2.24; inside points return 0.
            double xDistance;
            if ( MinX <= a && a <= MaxX )
                xDistance = 0;
            else {
                xDistance = Math.Min( Math.Abs( a - MaxX ),
                          Math.Abs( a - MinX ) );
            }

            double yDistance;
            if ( MinY <= b && b <= MaxY )
                yDistance = 0;
            else {
                yDistance = Math.Min( Math.Abs( b - MinY ),
                          Math.Abs( b - MaxY ) );
            }

            double zDistance;
            if ( MinZ <= c && c <= MaxZ )
                zDistance = 0;
            else {
                zDistance = Math.Min( Math.Abs( c - MaxZ ),
                          Math.Abs( c - MinZ ) );
            }

            return Math.Sqrt( zDistance * zDistance +
                              xDistance * xDistance +
                              yDistance * yDistance );
        }
        public double DistanceToPointDouble(double a,double b,double c) {
            // The inputs are cast to float first, so any precision beyond float is lost before the
            // distance is computed.
            return DistanceToPoint( ( float )a, ( float )b, ( float )c );
        }
        #endregion
    }
}
