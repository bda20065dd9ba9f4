/*
 * Groups solid edges so the group can be searched by endpoint and flagged as a whole; the static
 * constructor runs the license check before first use.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using norvoTia.sdGeometry;
using norvoTia.Objects.Solid;

namespace Geometry.Topology
{
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    internal class EdgeSet
    {
        internal bool IsMarked;
        internal int Index;
        internal List<sd3dEdge> Edges;

        [MethodImpl(MethodImplOptions.NoInlining)]
        static EdgeSet()
        {
            LicenseManager.Validate(typeof(EdgeSet));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal EdgeSet()
        {
            Edges = new List<sd3dEdge>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool ContainsPoint(Point3D point)
        {
            // Converts both endpoints of each edge to 3D and compares them with Equal, returning
            // at the first match; an empty set gives false.
            for (var i = 0; i < Edges.Count; i++)
            {
                var first = Edges[i].Vertices[0].rationalPoint.To3D;
                if (!first.Equal(point))
                    if (!Edges[i].Vertices[1].rationalPoint.To3D.Equal(point))
                        continue;
                return true;
            }
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void SetMarked(bool marked)
        {
            // Sets Flagged on every contained edge; the set's own IsMarked field is left
            // unchanged.
            for (var i = 0; i < Edges.Count; i++)
                Edges[i].Flagged = marked;
        }
    }
}
