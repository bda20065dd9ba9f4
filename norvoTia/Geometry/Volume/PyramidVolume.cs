/*
 * Computes a pyramid's volume over a planar polygon base as one third of base area times height.
 * The height is the distance from the apex to the base plane, measured along the base's unit
 * normal from its first vertex.
 */
#region
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using norvoTia.sdGeometry;
using Geometry.Planar;
#endregion

namespace Geometry.Volume
{
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    internal class PyramidVolume
    {
        private PlanarPolygon basePolygon;
        private Point3D apex;

        [MethodImpl(MethodImplOptions.NoInlining)]
        static PyramidVolume()
        {
            LicenseManager.Validate(typeof(PyramidVolume));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public PyramidVolume(PlanarPolygon polygon, Point3D apexPoint)
        {
            basePolygon = new PlanarPolygon();
            apex = new Point3D();
            basePolygon = polygon;
            apex = apexPoint;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal double Volume()
        {
            var height = ComputeHeight();
            var area = basePolygon.ComputeArea();
            // Height is never negative, so the sign comes from the base's signed area. A unit
            // square at z = 0 with apex (0, 0, 3) gives 3 × 1 / 3 = 1, and an apex in the base
            // plane gives 0.
            var volume = height*area/3.0;
            return volume;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private double ComputeHeight()
        {
            var dx = apex.x - basePolygon.Vertices[0].x;
            var dy = apex.y - basePolygon.Vertices[0].y;
            var dz = apex.z - basePolygon.Vertices[0].z;
            var offset = new Point3D(dx, dy, dz);
            var normal = basePolygon.ComputeNormal();
            // Projecting the apex offset onto the unit normal gives a signed distance that is
            // negative when the apex lies opposite the normal; hence the absolute value below.
            var distance = sdMath.Dot(normal, offset);
            var height = 0.0;
            if (distance < 0.0)
                height = Math.Abs(distance);
            else
                height = distance;
            return height;
        }
    }
}
