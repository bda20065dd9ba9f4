/*
 * Wraps one octree root, Index, behind insert and query methods that each forward to a single
 * OctreeNode call, and rebuilds that root from a list of leaf objects, the faces of a solid, or
 * the objects of a draw area. Each rebuild resets static counters on LicensedComponent and
 * OctreeNode and creates a new root spanning the input's bounds. It then makes two passes, first
 * inserting each item at its centre and then inserting it again with a radius. The face and leaf
 * queries drop repeated hits by marking a flag on each returned object, and they clear that flag
 * again before returning. The static constructor runs LicenseManager.Validate before the type is
 * first used.
 */
using Licensing3;
using App.Licensing;
using Spatial;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using norvoTia.External.Rendering;
using norvoTia.Main;
using norvoTia.Objects;
using norvoTia.Objects.Solid;
using norvoTia.OctreeSpace;
using norvoTia.sdGeometry;
using norvoTia.Utility;
using System.Drawing;

namespace Culling {
    /// <summary>
    /// LicenseManager.Validate in the static constructor uses the provider named here, and it
    /// throws a LicenseException when validation fails, so the class cannot be used without passing
    /// it.
    /// </summary>
    [LicenseProvider( typeof( LicenseKeyProvider ) )]
    class SpatialIndexer {
        /// <summary>
        /// Each rebuild replaces this root, and every forwarding method reads it at call time, so
        /// queries always see the tree built last.
        /// </summary>
        internal OctreeNode Index;
        /// <summary>
        /// Static, so it is shared by all instances: once Rebuild sets it to 1000, later
        /// RebuildFromSolid or RebuildFromDrawArea calls on any instance pass 1000 instead of 15.
        /// </summary>
        static int nodeCapacity = 15;
        /// <summary>
        /// Read only by GetObjectsNearOrigin; Rebuild and RebuildFromSolid lower it to 20, while
        /// RebuildFromDrawArea leaves it unchanged.
        /// </summary>
        private double searchRadius = 100000;
        /// <summary>
        /// Never reassigned here, so GetObjectsNearOrigin always searches around (0, 0, 0).
        /// </summary>
        private Point3D searchOrigin = new Point3D( 0, 0, 0 );

        static SpatialIndexer() {
            LicenseManager.Validate( typeof( SpatialIndexer ) );
        }

        /// <summary>
        /// In the max-then-min argument order the rebuild methods follow, this spans 0 to 1 on each
        /// axis and passes 20 and -1 as the last two arguments.
        /// </summary>
        public SpatialIndexer()
            : this( 1, 0, 1, 0, 1, 0, 20, -1 ) {
        }

        internal SpatialIndexer(float a,float b,float c,float d,float e,float f,int g)
            : this( a, b, c, d, e, f, g, -1 ) {
        }

        /// <summary>
        /// Differs from the float seven-argument overload only in passing 5 rather than -1 as the
        /// final argument.
        /// </summary>
        internal SpatialIndexer(int a,int b,int c,int d,int e,int f,int g)
            : this( a, b, c, d, e, f, g, 5 ) {

        }

        /// <summary>
        /// Only constructor that builds the tree; the rebuild methods call OctreeNode with
        /// arguments in the order max x, min x, max y, min y, max z, min z, followed by the
        /// capacity.
        /// </summary>
        internal SpatialIndexer(float a,float b,float c,float d,float e,float f,int g,float h) {
            Index = new OctreeNode( a, b, c, d, e, f, g, h );
        }

        public object Remove(float a, float b, float c, object d) {
            return ( Index.Remove( a, b, c, d ) );
        }

        public bool TryInsert(float a, float b, float c, object d) {
            return ( Index.Add( a, b, c, d ) );
        }

        public bool TryInsertBox(float a, float b, float c, object d, float e) {
            return ( Index.AddWithRadius( a, b, c, d, e ) );
        }

        /// <summary>
        /// The rebuild methods use this for their second pass, passing each item's centre and a
        /// size value as e.
        /// </summary>
        public bool TryInsertSphere(float a, float b, float c, object d, float e) {
            return ( Index.AddWithRadiusNoSplit( a, b, c, d, e ) );
        }

        public ArrayList QueryRange(float a, float b, float c, double d, double e) {
            return ( Index.FindBetweenRadii( a, b, c, d, e ) );
        }

        public ArrayList QueryBox(double a, double b, double c, double d) {
            return ( Index.FindPendingWithinRadius( a, b, c, d ) );
        }

        public Hashtable CollectBoxHashes(double a, double b, double c, double d) {
            return ( Index.FindWithinRadius( a, b, c, d ) );
        }

        public Hashtable CollectSphereHashes(double a, double b, double c, double d) {
            return Index.FindUniqueWithinRadius( a, b, c, d );
        }

        public ArrayList QuerySphere(double a, double b, double c, double d) {
            return ( Index.FindListWithinRadius( a, b, c, d ) );
        }

        /// <summary>
        /// e and f pass through unchanged to FindWithinBox; CollectUniqueFaces feeds them from the
        /// c and d of QueryFacesBetween.
        /// </summary>
        public ArrayList QueryRangeBetween(double a, double b, double c, double d, Point3D e, Point3D f) {
            return ( Index.FindWithinBox( a, b, c, d, e, f ) );
        }

        internal Hashtable QueryFrustumHashes(sdFrustum a) {
            return ( Index.FindUniqueInFrustum( a ) );
        }

        internal List<sdBase> QueryFrustumList(sdFrustum a) {
            return ( Index.FindInFrustum( a ) );
        }

        public void Rebuild(List<IOctreeLeafObj> a) {
            
            // The capacity and radius changes and the static resets all happen before the empty
            // check, so they stick even when a is empty; in that case the method returns with
            // Index still holding the previous tree.
            nodeCapacity = 1000;

            searchRadius = 20;
            LicensedComponent.InstanceCount = 0;
            OctreeNode.AllNodes.Clear();
            OctreeNode.NextNodeId = 0;
            OctreeNode.TotalCreated = 0;

            Point3D centerPoint = new Point3D( 0, 0, 0 );
            Point3D minPoint = new Point3D( 0, 0, 0 );
            if ( a.Count == 0 )
                return;
            // Builds the component-wise maximum of every maxPoint and minimum of every minPoint,
            // so centerPoint ends as the far corner and not a centre; boxes (0,0,0)-(1,1,1) and
            // (-2,0,0)-(0,3,1) give max (1,3,1) and min (-2,0,0).
            centerPoint = a[0].maxPoint;
            minPoint = a[0].minPoint;
            for ( int i = 1; i < a.Count; i++ ) {
                centerPoint.x = Math.Max( centerPoint.x, a[i].maxPoint.x );
                centerPoint.y = Math.Max( centerPoint.y, a[i].maxPoint.y );
                centerPoint.z = Math.Max( centerPoint.z, a[i].maxPoint.z );
                minPoint.x = Math.Min( minPoint.x, a[i].minPoint.x );
                minPoint.y = Math.Min( minPoint.y, a[i].minPoint.y );
                minPoint.z = Math.Min( minPoint.z, a[i].minPoint.z );
            }

            // Arguments alternate max and min per axis, matching Cuboid's right, left, up, down,
            // front, back order.
            Index = new OctreeNode( (float)centerPoint.x, (float)minPoint.x, (float)centerPoint.y, (float)minPoint.y, (float)centerPoint.z, (float)minPoint.z, nodeCapacity );
            // Every point insertion finishes before any radius insertion starts; each object is
            // placed at the midpoint of its box.
            for ( int i = 0; i < a.Count; i++ ) {
                var obj = a[i];
                Point3D cp = obj.minPoint.midPoint( obj.maxPoint );
                TryInsert( (float)cp.x, (float)cp.y, (float)cp.z, obj );
            }
            for ( int i = 0; i < a.Count; i++ ) {
                var obj = a[i];
                Point3D cp = obj.minPoint.midPoint( obj.maxPoint );
                // The radius is the full min-to-max diagonal, not half of it: a box from (0,0,0)
                // to (2,2,2) is inserted at (1,1,1) with about 3.46.
                double distance = obj.minPoint.Distance( obj.maxPoint );
                TryInsertSphere( (float)cp.x, (float)cp.y, (float)cp.z, obj, (float)distance );
            }
        }

        /// <summary>
        /// Leaves nodeCapacity alone, so it uses 15 or 1000 depending on whether Rebuild has run;
        /// the root spans the solid's own bound points, and an empty face list leaves the new root
        /// empty.
        /// </summary>
        public void RebuildFromSolid(sd3dSolid a) {

            searchRadius = 20;
            LicensedComponent.InstanceCount = 0;
            OctreeNode.AllNodes.Clear();
            OctreeNode.NextNodeId = 0;
            OctreeNode.TotalCreated = 0;

            Point3D centerPoint = new Point3D( 0, 0, 0 );
            Point3D minPoint = new Point3D( 0, 0, 0 );
            centerPoint = a.maxBoundPoint;
            minPoint = a.minBoundPoint;
            Index = new OctreeNode( (float)centerPoint.x, (float)minPoint.x, (float)centerPoint.y, (float)minPoint.y, (float)centerPoint.z, (float)minPoint.z, nodeCapacity );
            for ( int i = 0; i < a.Faces.Count; i++ ) {
                sd3dFace obj = a.Faces[i];
                Point3D cp = obj.BoundsMin.midPoint( obj.BoundsMax );
                TryInsert( (float)cp.x, (float)cp.y, (float)cp.z, obj );
            }
            for ( int i = 0; i < a.Faces.Count; i++ ) {
                sd3dFace obj = a.Faces[i];
                Point3D cp = obj.BoundsMin.midPoint( obj.BoundsMax );
                // As in Rebuild, the full diagonal of each face's bounds serves as the radius.
                double distance = obj.BoundsMin.Distance( obj.BoundsMax );
                TryInsertSphere( (float)cp.x, (float)cp.y, (float)cp.z, obj, (float)distance );
            }
        }

        /// <summary>
        /// Changes neither searchRadius nor nodeCapacity; bounds come from the draw area's bounding
        /// box, each object's middlePoint is its insertion point and BoundingSphereRadius its
        /// radius.
        /// </summary>
        public void RebuildFromDrawArea(sdDrawArea a) {
            DateTime dtBegin = DateTime.Now;

            LicensedComponent.InstanceCount = 0;
            OctreeNode.AllNodes.Clear();
            OctreeNode.NextNodeId = 0;
            OctreeNode.TotalCreated = 0;
            Point3D centerPoint = new Point3D( 0, 0, 0 );
            Point3D minPoint = new Point3D( 0, 0, 0 );
            sdBox bx = a.GetBoundingBox();
            centerPoint = bx.max;
            minPoint = bx.min;
            
            Index = new OctreeNode( (float)centerPoint.x, (float)minPoint.x, (float)centerPoint.y, (float)minPoint.y, (float)centerPoint.z, (float)minPoint.z, nodeCapacity );
            for ( int i = 0; i < a.Objects2.Count; i++ ) {
                sdBase obj = a.Objects2[i];
                TryInsert( (float)obj.middlePoint.x, (float)obj.middlePoint.y, (float)obj.middlePoint.z, obj );
            }
            for ( int i = 0; i < a.Objects2.Count; i++ ) {
                sdBase obj = a.Objects2[i];
                TryInsertSphere( (float)obj.middlePoint.x, (float)obj.middlePoint.y, (float)obj.middlePoint.z, obj, (float)obj.BoundingSphereRadius );
            }
            
            DateTime dtEnd = DateTime.Now;
            TimeSpan ts = dtEnd - dtBegin;
            // Dividing TotalMilliseconds by 1000 prints seconds, so 250 ms is shown as 0.25.
            string time = ( ts.TotalMilliseconds / 1000f ).ToString();
            Console.WriteLine( "计算查询系统耗时：" + time );
        }

        internal List<sd3dFace> QueryFaces(Point3D a, double b) {
            return ( CollectUniqueFacesInRadius( a, b ) );
        }
        internal List<sd3dFace> QueryFacesBetween(Point3D a, double b, Point3D c, Point3D d) {
            return ( CollectUniqueFaces( a, b, c, d ) );
        }

        /// <summary>
        /// Runs a box query and then drops repeated references to the same face; each element
        /// returned must be an sd3dFace, or the foreach cast throws InvalidCastException.
        /// </summary>
        internal List<sd3dFace> CollectUniqueFaces(Point3D a, double b,Point3D c,Point3D d) {
            List<sd3dFace> arrSd3dFace = new List<sd3dFace>();
            ArrayList selectObjects = QueryRangeBetween( a.x, a.y, a.z, b,c,d);
            // Flags are cleared first so that marks left by earlier callers cannot drop faces from
            // this result.
            foreach ( sd3dFace face in selectObjects ) {
                face.IsProcessed = false;
            }
            {
                // Walking backwards keeps the highest-index copy of each face: for [A, B, A],
                // index 2 marks A, index 1 marks B, and index 0 finds A marked and removes it,
                // leaving [B, A]. Going backwards also means RemoveAt never shifts elements that
                // have not yet been visited.
                for ( int i = selectObjects.Count - 1; i >= 0; i-- ) {
                    var face = selectObjects[i] as sd3dFace;
                    if ( face.IsProcessed ) {
                        selectObjects.RemoveAt( i );
                    }
                    face.IsProcessed = true;
                }
            }
            // Resets every flag to false so the next query starts clean, and copies the survivors
            // into a typed list.
            foreach ( sd3dFace face in selectObjects ) {
                face.IsProcessed = false;
                arrSd3dFace.Add( face );
            }
            return ( arrSd3dFace );
        }


        /// <summary>
        /// Same duplicate removal as CollectUniqueFaces, applied to a sphere query of radius b
        /// around a.
        /// </summary>
        internal List<sd3dFace> CollectUniqueFacesInRadius(Point3D a, double b) {
            List<sd3dFace> arrSd3dFace = new List<sd3dFace>();
            ArrayList selectObjects = QuerySphere( a.x, a.y, a.z, b );
            foreach ( sd3dFace face in selectObjects ) {
                face.IsProcessed = false;
            }
            {
                for ( int i = selectObjects.Count - 1; i >= 0; i-- ) {
                    sd3dFace face = selectObjects[i] as sd3dFace;
                    if ( face.IsProcessed ) {
                        selectObjects.RemoveAt( i );
                    }
                    face.IsProcessed = true;
                }
            }
            foreach ( sd3dFace face in selectObjects ) {
                face.IsProcessed = false;
                arrSd3dFace.Add( face );
            }
            return ( arrSd3dFace );
        }

        /// <summary>
        /// Same duplicate-removal pattern, but using the Explore flag, so it works on what Rebuild
        /// inserted; each hit must implement IOctreeLeafObj.
        /// </summary>
        public List<IOctreeLeafObj> QueryUniqueLeaves(Point3D a, double b) {
            List<IOctreeLeafObj> arr = new List<IOctreeLeafObj>();
            ArrayList selectObjects = QuerySphere( a.x, a.y, a.z, b );
            foreach ( IOctreeLeafObj face in selectObjects ) {
                face.Explore = false;
            }
            {
                for ( int i = selectObjects.Count - 1; i >= 0; i-- ) {
                    var face = selectObjects[i] as IOctreeLeafObj;
                    if ( face.Explore ) {
                        selectObjects.RemoveAt( i );
                    }
                    face.Explore = true;
                }
            }
            foreach ( IOctreeLeafObj face in selectObjects ) {
                face.Explore = false;
                arr.Add( face );
            }
            return ( arr );
        }

        #region methods


        /// <summary>
        /// Resets the same static counters as the rebuilds and then clears the current tree in
        /// place; Index is kept rather than replaced.
        /// </summary>
        public void ClearIndex() {
            LicensedComponent.InstanceCount = 0;
            OctreeNode.AllNodes.Clear();
            OctreeNode.NextNodeId = 0;
            OctreeNode.TotalCreated = 0;
            Index.ClearRecursive();
        }

        internal List<sdBase> GetObjectsNearOrigin( ) {
            List<sdBase> arr = new List<sdBase>();
            // The radius is 100000 on a fresh instance and 20 after Rebuild or RebuildFromSolid;
            // values that are not sdBase become null entries through the as cast.
            Hashtable aaa = CollectBoxHashes( searchOrigin.x, searchOrigin.y, searchOrigin.z, searchRadius );
            foreach ( DictionaryEntry o in aaa ) {
                arr.Add( o.Value as sdBase );
            }
            return ( arr );
        }
        internal List< sdBase> CollectFrustumObjects(sdFrustum a) {
            List<sdBase> b = new List<sdBase>();
            // Results follow Hashtable enumeration order, not insertion order, and values that are
            // not sdBase become null.
            Hashtable c = QueryFrustumHashes( a );
            foreach ( DictionaryEntry item in c ) {
                b.Add( item.Value as sdBase );
            }
            return b;
        }
        internal List<sdBase> GetFrustumObjects(sdFrustum sdFrl) {
            // Returns the list from QueryFrustumList as is, with no copy and no duplicate removal.
            List<sdBase> arr = QueryFrustumList( sdFrl );
            return arr;
        }

        public void Draw(IRenderer renderer) {
            // The pen is selected first because DrawBounds receives only the renderer.
            renderer.SelectPen( Color.White, 1 );
            Index.DrawBounds( renderer );
        }
        #endregion
    }
}
