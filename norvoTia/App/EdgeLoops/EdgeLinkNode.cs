/*
 * Turns an unordered list of 3D edges into an ordered point loop by walking from edge to edge
 * through shared endpoints. TraceLoop starts at the first edge's start point, takes the other end
 * of the current edge, and then asks FindNextUnvisited for the first unvisited edge touching that
 * point. It returns the collected points once the walk reaches the start again, or null for an
 * empty list or an open chain. IsVisited is shared state on the nodes, and nothing here clears it,
 * so a second trace over the same list sees edges that are already marked.
 */
namespace App.EdgeLoops
{
    [global::System.ComponentModel.LicenseProvider(typeof(global::Licensing3.LicenseKeyProvider))]
    class EdgeLinkNode
    {
        internal norvoTia.sdGeometry.Line3DRat Edge;
        internal bool IsVisited;
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public EdgeLinkNode( norvoTia.sdGeometry.Line3DRat edge )
        {
            Edge = edge;
        }
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static norvoTia.sdGeometry.Point3DRatList TraceLoop( global::System.Collections.Generic.List<EdgeLinkNode> nodes )
        {
            // An empty list gives null rather than an empty point list, so callers see the same
            // result as for an open chain.
            if( nodes.Count == 0 )
            {
                return null;
            }
            norvoTia.sdGeometry.Point3DRatList points = new norvoTia.sdGeometry.Point3DRatList();
            norvoTia.sdGeometry.Point3DRat current;
            current = new norvoTia.sdGeometry.Point3DRat();
            norvoTia.sdGeometry.Point3DRatList result = new norvoTia.sdGeometry.Point3DRatList();
            EdgeLinkNode node = nodes[ 0 ];
            // The start edge is marked before the walk so that, from its far end,
            // FindNextUnvisited cannot hand the same edge back.
            node.IsVisited = true;
            points.Add( node.Edge.Start );
            current = node.Edge.Start;
            while( true )
            {
                // FindNextUnvisited returns null when no unvisited edge touches the current point,
                // so an open chain ends here with null.
                if( node == null )
                {
                    return null;
                }
                // For example, with edges A(p0,p1), B(p1,p2) and C(p2,p0), the walk goes p0→p1
                // (via A), p1→p2 (via B), then p2→p0 (via C), which matches the first point,
                // giving [p0, p1, p2].
                current = node.OtherEnd( current );
                // Reaching the first point again closes the loop, and the closing point is not
                // added twice.
                if( current.Equal( points[ 0 ] ) )
                {
                    break;
                }
                points.Add( current );
                // Takes the first matching unvisited edge in list order, so branching points
                // follow whichever edge comes first in the list.
                EdgeLinkNode next = FindNextUnvisited( node, nodes, current );
                node = next;
            }
            int index;
            for( index = 0; index < points.Count; index++ )
            {
                result.Add( points[ index ] );
            }
            return result;
        }
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private norvoTia.sdGeometry.Point3DRat OtherEnd( norvoTia.sdGeometry.Point3DRat point )
        {
            // A point that matches neither end still returns Start, so the caller must pass an
            // endpoint of this edge.
            if( Edge.Start.Equal( point ) )
            {
                return Edge.End;
            }
            return Edge.Start;
        }
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool SharesEndpoint( EdgeLinkNode other )
        {
            if(
            Edge.Start.Equal( other.Edge.Start ) ||
            Edge.Start.Equal( other.Edge.End ) ||
            Edge.End.Equal( other.Edge.Start ) ||
            Edge.End.Equal( other.Edge.End ) )
            {
                return true;
            }
            return false;
        }
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static EdgeLinkNode FindNextUnvisited( EdgeLinkNode current, global::System.Collections.Generic.List<EdgeLinkNode> nodes, norvoTia.sdGeometry.Point3DRat point )
        {
            int index;
            for( index = 0; index < nodes.Count; index++ )
            {
                if( !nodes[ index ].IsVisited )
                {
                    if( point.Equal( nodes[ index ].Edge.Start ) || point.Equal( nodes[ index ].Edge.End ) )
                    {
                        // The chosen edge is marked here, so each edge is followed at most once
                        // per trace.
                        nodes[ index ].IsVisited = true;
                        return nodes[ index ];
                    }
                }
            }
            return null;
        }
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static EdgeLinkNode()
        {
            // LicenseManager.Validate throws when no valid license is granted, so the type then
            // fails to initialise before any trace can run.
            global::System.ComponentModel.LicenseManager.Validate( typeof( EdgeLinkNode ) );
        }
    }
}
