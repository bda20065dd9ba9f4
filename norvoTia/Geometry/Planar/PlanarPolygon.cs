/*
 * Holds a polygon's vertices in 3D and measures it: ComputeArea moves the vertices into a frame
 * lying in the polygon's plane with ToLocalFrame and applies the shoelace formula to the new x and
 * y coordinates. ComputeNormal and ToLocalFrame both derive the plane from the first three
 * vertices, so at least three are needed and they must not be collinear. The area is signed:
 * positive when the winding agrees with the turn at the second vertex, negative otherwise.
 */
#region
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using norvoTia.sdGeometry;
#endregion

namespace Geometry.Planar
{
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    internal class PlanarPolygon
    {
        internal Point3DList Vertices;

        [MethodImpl(MethodImplOptions.NoInlining)]
        static PlanarPolygon()
        {
            LicenseManager.Validate(typeof(PlanarPolygon));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public PlanarPolygon(Point3DList points)
        {
            Vertices = new Point3DList();
            Vertices = new Point3DList(points);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public PlanarPolygon()
        {
            Vertices = new Point3DList();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public double ComputeArea()
        {
            var local = ToLocalFrame();
            var count = local.Vertices.Count;
            var sum = 0.0;
            var dx = 0.0;
            var dy = 0.0;
            // Unit square (0,0,0),(1,0,0),(1,1,0),(0,1,0): the frame is the identity, the edge
            // terms are 0, 1, 1 and the closing term 0, so the area is 2 / 2 = 1.
            for (var i = 0; i < count - 1; i++)
            {
                dx = local.Vertices[i + 1].x - local.Vertices[i].x;
                dy = local.Vertices[i + 1].y - local.Vertices[i].y;
                sum += local.Vertices[i].x*dy - local.Vertices[i].y*dx;
            }
            // The closing edge runs from the last vertex back to the first.
            dx = local.Vertices[0].x - local.Vertices[count - 1].x;
            dy = local.Vertices[0].y - local.Vertices[count - 1].y;
            sum += local.Vertices[count - 1].x*dy - local.Vertices[count - 1].y*dx;
            return sum/2.0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal Point3D ComputeNormal()
        {
            // Crosses edge 0→1 with edge 1→2, so the normal follows the right-hand rule for the
            // turn at the second vertex.
            var dx = Vertices[1].x - Vertices[0].x;
            var dy = Vertices[1].y - Vertices[0].y;
            var dz = Vertices[1].z - Vertices[0].z;
            var first = new Point3D(dx, dy, dz);
            dx = Vertices[2].x - Vertices[1].x;
            dy = Vertices[2].y - Vertices[1].y;
            dz = Vertices[2].z - Vertices[1].z;
            var second = new Point3D(dx, dy, dz);
            var normal = new Point3D();
            normal.crossProd(first, second);
            normal.Normalize();
            return normal;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private PlanarPolygon ToLocalFrame()
        {
            var local = new PlanarPolygon(Vertices);
            var ox = local.Vertices[0].x;
            var oy = local.Vertices[0].y;
            var oz = local.Vertices[0].z;
            int i;
            for (i = 0; i < local.Vertices.Count; i++)
                local.Vertices[i] = new Point3D(local.Vertices[i].x - ox, local.Vertices[i].y - oy, local.Vertices[i].z - oz);
            var dx = local.Vertices[1].x - local.Vertices[0].x;
            var dy = local.Vertices[1].y - local.Vertices[0].y;
            var dz = local.Vertices[1].z - local.Vertices[0].z;
            var edge = new Point3D(dx, dy, dz);
            edge.Normalize();
            var xAxis = edge;
            dx = local.Vertices[2].x - local.Vertices[1].x;
            dy = local.Vertices[2].y - local.Vertices[1].y;
            dz = local.Vertices[2].z - local.Vertices[1].z;
            var second = new Point3D(dx, dy, dz);
            var zAxis = new Point3D();
            zAxis.crossProd(xAxis, second);
            zAxis.Normalize();
            var yAxis = new Point3D();
            // z and x are unit length and perpendicular, so y = z × x is already unit length and
            // needs no normalization.
            yAxis.crossProd(zAxis, xAxis);
            for (var k = 0; k < local.Vertices.Count; k++)
            {
                var projected = new Point3D(0.0, 0.0, 0.0);
                var point = new Point3D(local.Vertices[k].x, local.Vertices[k].y, local.Vertices[k].z);
                // Dot products with the unit axes give each vertex's coordinates in the new frame;
                // for a planar polygon z ends up near 0, and ComputeArea ignores it.
                projected.x = sdMath.Dot(xAxis, point);
                projected.y = sdMath.Dot(yAxis, point);
                projected.z = sdMath.Dot(zAxis, point);
                local.Vertices[k] = projected;
            }
            return local;
        }
    }
}
