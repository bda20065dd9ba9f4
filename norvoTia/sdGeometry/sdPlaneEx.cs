using System;
using System.IO;
using Transforms;
using System.Windows.Forms;
using System.Management;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace norvoTia.sdGeometry
{
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    public class sdPlaneEx
    {

        private decimal normalX = 0;
        private decimal normalY = 0;
        private decimal normalZ = 0;
        private decimal offset = 0;
        public decimal Offset { [MethodImpl(MethodImplOptions.NoInlining)] get { return offset; } [MethodImpl(MethodImplOptions.NoInlining)] set { offset = value; } }
        public decimal NormalZ { [MethodImpl(MethodImplOptions.NoInlining)] get { return normalZ; } [MethodImpl(MethodImplOptions.NoInlining)] set { normalZ = value; } }
        public decimal NormalY { [MethodImpl(MethodImplOptions.NoInlining)] get { return normalY; } [MethodImpl(MethodImplOptions.NoInlining)] set { normalY = value; } }
        public decimal NormalX { [MethodImpl(MethodImplOptions.NoInlining)] get { return normalX; } [MethodImpl(MethodImplOptions.NoInlining)] set { normalX = value; } }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public sdPlaneEx() { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static sdPlaneEx()
        {
            // The license is checked once when the type is first used, before any instance can be
            // built.
            LicenseManager.Validate(typeof(sdPlaneEx));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CopyFrom(sdPlaneEx p)
        {
            normalX = p.normalX;
            normalY = p.normalY;
            normalZ = p.normalZ;
            offset = p.offset;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Set(Point3DEx v0,Point3DEx v1,Point3DEx v2)
        {

            // The cross product of the two edge vectors gives the normal; its sign depends on the
            // order v1, v2, so swapping them flips the normal and the sign of Offset.
            Point3DEx vx = (v2 - v0) * (v1 - v0);
            // When the decimal normalize reports failure, the double path is tried; if that also
            // yields NaN, as for collinear or coincident points, vx keeps its unnormalized value.
            bool result = vx.Length() != 0m;
            if (result) vx.Normalize();
            if (!result)
            {
                Point3D vxxx = vx.To3D;
                vxxx.Normalize();
                if (!double.IsNaN(vxxx.x))
                {
                    vx = vxxx.To3DEx;
                }
            }
            NormalX = vx.X;
            NormalY = vx.Y;
            NormalZ = vx.Z;
            // Offset is chosen so that v0 satisfies n·p + Offset = 0. Example: normal (0,0,1)
            // through (0,0,5) gives Offset = -5.
            Offset = -(NormalX * v0.X + NormalY * v0.Y + NormalZ * v0.Z);
        }

        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Point3DEx normal()
        {
            return new Point3DEx(NormalX,NormalY,NormalZ);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Point3D[] GetEnclosePointsEx()
        {
            // Returns the same three sample points as GetEnclosePoints, converted to the double
            // point type.
            Point3D[] pointsx = new Point3D[3];
            Point3DEx[] points = GetEnclosePoints();

            pointsx[0] = points[0].To3D;
            pointsx[1] = points[1].To3D;
            pointsx[2] = points[2].To3D;

            return pointsx;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Point3DEx[] GetEnclosePoints()
        {
            Point3DEx[] vertices = new Point3DEx[3];
            vertices[0] = new Point3DEx(0m, 0m, 0m);
            vertices[1] = new Point3DEx(0m, 10m, 0m);
            vertices[2] = new Point3DEx(10m, 0m, 0m);



            TransformMatrix rot = new TransformMatrix();

            // The rotation is built from the normal, so the template triangle is turned to lie
            // parallel to the plane but still passes through the origin.
            sdMath.BuildDecimalAxisMatrix(normal(), rot);
            rot.TransformPointsInPlace(vertices);

            // Casting a line from the first vertex along the normal finds the foot point on the
            // plane; shifting all three vertices by the same difference keeps the triangle's shape
            // and moves it onto the plane.
            Point3DEx intersect = intersectPoint(vertices[0], vertices[0] + normal());
            Point3DEx diff = intersect - vertices[0];
            decimal test = PointDistanceFromPlane(vertices[1]);

            for (int i = 0; i < 3; i++)
                vertices[i] += diff;

            test = PointDistanceFromPlane(vertices[1]);
            return vertices;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool ComputeIntersectLine(sdPlaneEx Rotation, Line3DEx R, decimal Tolerance)
        {
            Point3DEx Normal1 = this.normal();
            Point3DEx Normal2 = Rotation.normal();

            // The cross product of the two Plane normals is the direction of
            // the intersection line.

            decimal a = Normal1 % Normal1;
            decimal b = Normal1 % Normal2;
            decimal c = Normal2 % Normal2;
            // The denominator is |n1|²|n2|² - (n1·n2)², which is zero exactly when the normals are
            // parallel. Example: unit normals (0,0,1) and (1,0,0) give a = 1, b = 0, c = 1,
            // denominator 1.
            decimal denominator = (((a * c) - (b * b)));

            // Almost parallel normals, also opposite or scaled ones, give no single line.
            if (Math.Abs(denominator) < 0.0000001M)
            {
                // Planes are basically equal, no single intersection line.
                return false;
            }

            if (denominator == 0)
            {
                // Planes are parallel, not intersecting.
                return false;
            }

            decimal multi = 1.0m / denominator;
            // r and k are the weights of the two normals in a point lying on both planes; they are
            // solved from the two plane equations using the Gram terms a, b and c.
            decimal r = ((b * Rotation.Offset) - (c * Offset)) * multi;
            decimal k = ((b * Offset) - (a * Rotation.Offset)) * multi;

            R.Start = (Normal1 * r) + (Normal2 * k);
            R.Direction = Normal1 * Normal2;
            // End is one direction step past Start, so the line segment has the length of the
            // cross product, not unit length.
            R.End = R.Start + R.Direction;

            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool CheckForIntersect(sdPlaneEx p)
        {
            decimal a = 0.00000000001m;

            // Der norml Vektor muss mit dem Vektor r1xr2 paralel sein,
            // der senkrecht auf den Schnittgerade beider Ebenen ist.
            Point3DEx n = this.normal() * p.normal();

            // Einfachster test für die untersuchung ob die Ebenen paralell sind
            // d.h. den Winkel dazwischen 0° beträgt!
            decimal tx = n.x >= 0 ? n.x : -n.x;
            decimal ty = n.y >= 0 ? n.y : -n.y;
            decimal tz = n.z >= 0 ? n.z : -n.z;

            // The sum of absolute components of the cross product is near zero only when the
            // normals are parallel, which means the planes never cross in a single line.
            if (tx + ty + tz < a)
            {   // die Ebenen sind paralell
                Point3DEx[] p0 = this.GetEnclosePoints();
                Point3DEx[] p1 = p.GetEnclosePoints();

                Point3DEx v = p1[0] - p0[0];
                sdMath.Dot(this.normal(), v);
                return false;

            }
            // Die Ebenen sind nicht paralell
            else
            {
                return true;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool intersectEx(sdPlaneEx p, Line3DEx l, decimal tolerance)
        {
            decimal tol = 0.0000000001m;

            Point3DEx a = this.normal();
            Point3DEx b = p.normal();

            Point3DEx v = this.normal() * p.normal();
            decimal tx = v.x >= 0 ? v.x : -v.x;
            decimal ty = v.y >= 0 ? v.y : -v.y;
            decimal tz = v.z >= 0 ? v.z : -v.z;

            Point3DEx[] p0 = this.GetEnclosePoints();
            Point3DEx[] p1 = p.GetEnclosePoints();

            if (tx + ty + tz < tol)
            {   // die Ebenen sind paralell

                Point3DEx v1 = p1[0] - p0[0];
                sdMath.Dot(this.normal(), v1);
                return false;
            }

            int index;

            // Eine der 3 Koordinaten muss nun auf 0 gesetzt werden, damit überhaupt 
            // eine Schnittgerade ermittelt werden kann...die Koordinate mit dem 
            // größten Betrag sollte aber aus numerischn Gründen gewählt werden. 
            // Schließlich dividiert man dann später  durch diese Variable

            if (tx > ty)
            {
                if (tx > tz)
                    index = 1;
                else
                    index = 3;
            }
            else if (ty > tz)
            {
                index = 2;
            }
            else
            {
                index = 3;
            }

            Point3DEx locr = new Point3DEx(0, 0, 0);

            // Bestimme nun die feste Koordinate in den Ebenendefinitionen mit 
            // Hilfe der Ebenengleichung f(q0) = g und setze die gefundenen 
            // Lösungen ein

            decimal g = -sdMath.Dot(this.normal(), p0[0]);
            decimal h = -sdMath.Dot(p.normal(), p1[0]);

            switch(index)
            {
                case 1:							//x is 0
                    locr.x = 0; // Komponente von r 
                    locr.y = (h * a.z - g * b.z) / v.x; // r1-Komponenten...	
                    locr.z = (g * b.y - h * a.y) / v.x; //r2-Komponenten
                    break;											
		
                case 2:							// y ist 0
                    locr.x = (g * b.z - h * a.z) / v.y; // r0-Komponenten
                    locr.y = 0;						// Komponente von r 	
                    locr.z = (h * a.x - g * b.x) / v.y; // r2-Komponenten
                    break;
		
                case 3:							// z ist 0
                    locr.x = (h * a.y - g * b.y) / v.z; // r0-Komponenten...
                    locr.y = (g * b.x - h * a.x) / v.z; // r1-Komponenten...
                    locr.z = 0;						// Komponente von r
                    break;
            }

            // ...sodass man schlieslich die Schnittgerade als ein Geradenstück ausdrücken 	 
            // kann:
            // r = r0 + m * t
            l.Start = locr;
            l.End = locr + v;
            // Direction is recomputed from the two ends, which gives v.

            l.Direction = l.End - l.Start;
            return true;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool intersectEx(sdPlaneEx p, Line3DEx l, decimal tolerance,Point3DEx p0,Point3DEx p1)
        {
            // Here the caller's tolerance drives the parallel test, unlike the overload above,
            // which uses a fixed threshold and ignores its tolerance argument.
            decimal tol =tolerance;

            Point3DEx a = this.normal();
            Point3DEx b = p.normal();

            Point3DEx v = this.normal() * p.normal();
            decimal tx = v.x >= 0 ? v.x : -v.x;
            decimal ty = v.y >= 0 ? v.y : -v.y;
            decimal tz = v.z >= 0 ? v.z : -v.z;

            if (tx + ty + tz < tol)
            {   // die Ebenen sind paralell

                Point3DEx v1 = p1 - p0;
                sdMath.Dot(this.normal(), v1);
                return false;
            }

            int index;

            // Eine der 3 Koordinaten muss nun auf 0 gesetzt werden, damit überhaupt 
            // eine Schnittgerade ermittelt werden kann...die Koordinate mit dem 
            // größten Betrag sollte aber aus numerischn Gründen gewählt werden. 
            // Schließlich dividiert man dann später  durch diese Variable

            if (tx > ty)
            {
                if (tx > tz)
                    index = 1;
                else
                    index = 3;
            }
            else if (ty > tz)
            {
                index = 2;
            }
            else
            {
                index = 3;
            }

            Point3DEx locr = new Point3DEx(0, 0, 0);

            // Bestimme nun die feste Koordinate in den Ebenendefinitionen mit 
            // Hilfe der Ebenengleichung f(q0) = g und setze die gefundenen 
            // Lösungen ein

            decimal g = -sdMath.Dot(this.normal(), p0);
            decimal h = -sdMath.Dot(p.normal(), p1);

	switch(index)
	{
		case 1:							//x is 0
			locr.x = 0; // Komponente von r 
			locr.y = (h * a.z - g * b.z) / v.x; // r1-Komponenten...	
			locr.z = (g * b.y - h * a.y) / v.x; //r2-Komponenten
			break;											
		
		case 2:							// y ist 0
			locr.x = (g * b.z - h * a.z) / v.y; // r0-Komponenten
			locr.y = 0;						// Komponente von r 	
			locr.z = (h * a.x - g * b.x) / v.y; // r2-Komponenten
			break;
		
		case 3:							// z ist 0
			locr.x = (h * a.y - g * b.y) / v.z; // r0-Komponenten...
			locr.y = (g * b.x - h * a.x) / v.z; // r1-Komponenten...
			locr.z = 0;						// Komponente von r
			break;
	}

            // ...sodass man schlieslich die Schnittgerade als ein Geradenstück ausdrücken 	 
            // kann:
            // r = r0 + m * t
            l.Start = locr;
            l.End = locr + v;

            l.Direction = l.End - l.Start;
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Point3DEx intersectPoint(Point3DEx v0,Point3DEx v1)
        {
            Point3DEx[] points = new Point3DEx[2];
            points[0] = v0;
            points[1] = v1;

            Point3DEx pt = sdMath.IntersectionPoint(new Point3DEx(NormalX, NormalY, NormalZ), points, Offset);
            return pt;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public decimal DisFromPlane(Point3DEx pt)
        {
            decimal result = 0;
            // This is the signed value n·p + Offset; it is a true distance only when the normal
            // has unit length, and its sign tells which side of the plane the point lies on.
            result = (this.normalX * pt.x + this.normalY * pt.y + this.normalZ * pt.z) + this.offset;
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public decimal PointDistanceFromPlane(Point3DEx pt)
        {
            decimal result = 0;

            result = (this.normalX * pt.x + this.normalY * pt.y +
                this.normalZ * pt.z) + this.offset;

            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Serialize(BinaryWriter writer)
        {

            // The version number is written first so Deserialize can pick the matching reader; the
            // four decimals follow in the order X, Y, Z, Offset.
            int _iVersion = 1;
            writer.Write(_iVersion);

            writer.Write(this.normalX);
            writer.Write(this.normalY);
            writer.Write(this.normalZ);
            writer.Write(this.offset);



        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Deserialize(BinaryReader reader)
        {
            // The stream must start with the version written by Serialize; any value other than 1
            // or 2 throws.
            int _iVersion = reader.ReadInt32();

            switch (_iVersion)
            {
                case 1: this.ReadVersion1(reader);
                    break;
                case 2: this.ReadVersion2(reader);
                    break;
                default:
                    throw new Exception(Resources.StringTable.GetString2(16));
            }

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReadVersion2(System.IO.BinaryReader reader)
        {

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReadVersion1(System.IO.BinaryReader reader)
        {
            // The fields are read in the same order Serialize writes them, so that order must stay
            // in step between the two methods.
            normalX = reader.ReadDecimal();
            normalY = reader.ReadDecimal();
            normalZ = reader.ReadDecimal();
            offset = reader.ReadDecimal();
        }

    }
}
