/*
 * Holds an index with a point list and a list of solid vertices; the constructor creates both
 * lists empty, and the static constructor runs the license check first.
 */
#region
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using norvoTia.sdGeometry;
using norvoTia.Objects.Solid;
#endregion

namespace Geometry2
{
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    internal class SolidMesh
    {
        internal int Index;
        internal Point3DList Points;
        internal List<sd3dVertex> Vertices;

        [MethodImpl(MethodImplOptions.NoInlining)]
        static SolidMesh()
        {
            LicenseManager.Validate(typeof(SolidMesh));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal SolidMesh()
        {
            Points = new Point3DList();
            Vertices = new List<sd3dVertex>();
        }
    }
}
