/*
 * Represents one planar face of a solid: its boundary vertices, edge pointers, holes, triangles
 * and display faces, plus an exact rational plane (Plane2) from which every normal, matrix and
 * same-plane test here is derived. Plane2 is set from three points by CalculatePlane,
 * CalculatePlaneFromNormal or AlignPlaneWith. BuildCoordinateSystem and BuildDxfMatrices then
 * build matrices from its normal and cache them; FindNextEdgePointer and CalculatePlane reuse
 * those matrices until ClearMatrices drops them. The two crossing counters classify another face's
 * edges against this plane, one with a float tolerance and one in exact arithmetic.
 * FindSamePlaneFace walks InnerFaces links guarded by a visited flag, and Release takes apart the
 * lists and references the face holds.
 */
namespace norvoTia.Objects.Solid //norvoTia.Objects.Solid
{

    /// <summary>
    /// Summary description for sdFace.
    /// </summary>
    [System.Serializable]
    [System.ComponentModel.LicenseProvider(typeof(Licensing3.LicenseChecker))]
    public partial class sd3dFace
    {
        internal bool IsFlipped= false;

        /// <summary>
        /// Both constructors replace this list with a new empty one, and Release clears it.
        /// </summary>
        internal System.Collections.Generic.List<norvoTia.MeshIndex.Triangle3d> Triangles= new System.Collections.Generic.List<norvoTia.MeshIndex.Triangle3d>();
        internal sd3dSolid OwnerSolid;
        internal sd3dSolid SourceSolid;

        /// <summary>
        /// Keyed by the vertex object itself, so two distinct vertex objects at the same position
        /// get separate entries; both constructors start it empty.
        /// </summary>
        internal System.Collections.Generic.Dictionary<sd3dVertex, int> VertexIndexMap= new System.Collections.Generic.Dictionary<sd3dVertex, int>();	//dictionary for quick search.
        /// <summary>
        /// Get the vertex list of the sd3dFace.
        /// </summary>
        public System.Collections.Generic.List<sd3dVertex> VertexList;

        /// <summary>
        /// The face's own boundary edges: PEdgeList returns this list, the crossing counters read
        /// it from the other face, and Release releases each entry before clearing it.
        /// </summary>
        internal System.Collections.Generic.List<sd3dEdgePointer> EdgePointers2;
        /// <summary>
        /// Get a list of holes within the face.
        /// </summary>
        public System.Collections.Generic.List<sd3dFace> HoleList;

        /// <summary>
        /// Get a list of CSG Display Faces
        /// </summary>
        public System.Collections.Generic.List<DisplayFaceCsRat> DisplayFaceList;

        /// <summary>
        /// No constructor creates this list, so it stays null until assigned; PInterSegList can
        /// therefore return null, and Release checks for null before using it.
        /// </summary>
        internal System.Collections.Generic.List<sd3dEdgePointer> EdgePointers;

        /// <summary>
        /// Also null until assigned; FindSamePlaneFace follows these links and checks for null
        /// first.
        /// </summary>
        internal System.Collections.Generic.List<sd3dFace> InnerFaces;	//All the faces sharing a face. Same normal direction.
        internal int IntersectionCount= 0;
        internal bool IsFlagged= false;

        internal int FaceId;
        internal bool IsProcessed= false;
        /// <summary>
        /// Set by FindSamePlaneFace and not cleared anywhere here, so a later search over the same
        /// faces skips any face marked in an earlier one.
        /// </summary>
        internal bool VisitedInSamePlane= false;
        /// <summary>
        /// Cache behind the Area property, where 0 means "not computed yet".
        /// </summary>
        internal double Area2= 0.0;

        internal bool HasCachedData= false;
        internal bool IsClipped= false;

        /// <summary>
        /// Both constructors start BoundsMin and BoundsMax at the origin.
        /// </summary>
        internal norvoTia.sdGeometry.Point3D BoundsMin;

        internal norvoTia.sdGeometry.Point3D BoundsMax;

        internal bool IsBuilt= false;

        internal bool IsInside= false;

        internal int TriangleCount= 0;
        /// <summary>
        /// Exact rational plane of the face; Normal, Plane, GetRationalNormal, the matrices and
        /// both crossing counters all read it.
        /// </summary>
        internal norvoTia.sdGeometry.sdPlaneRat Plane2;

        /// <summary>
        /// Built together with InverseMatrix by BuildCoordinateSystem from the plane normal; null
        /// means not built yet, and ClearMatrices resets both.
        /// </summary>
        internal norvoTia.sdGeometry.sdMatrixRat ForwardMatrix= null;
        internal norvoTia.sdGeometry.sdMatrixRat InverseMatrix= null;

        /// <summary>
        /// ClearMatrices sets this to null, and GetIncludeBoundary, SetIncludeBoundary,
        /// TransformRegion and IntersectsLine all dereference it, so they throw
        /// NullReferenceException until a region is assigned again.
        /// </summary>
        internal Support.FaceRegion Intersections= null;
        /// <summary>
        /// Double-precision matrices built lazily by BuildDxfMatrices, separate from the rational
        /// ForwardMatrix and InverseMatrix.
        /// </summary>
        internal norvoTia.sdGeometry.sdMatrix DxfMatrix= null;
        internal norvoTia.sdGeometry.sdMatrix DxfInverseMatrix= null;
        internal System.Collections.Generic.List<sd3dVertex> CandidateVertices= new System.Collections.Generic.List<sd3dVertex>();

        /// <summary>
        /// CacheNormal replaces this point with the face normal.
        /// </summary>
        internal norvoTia.sdGeometry.Point3D CenterPoint= new norvoTia.sdGeometry.Point3D();
        /// <summary>
        /// Get or Set a boolean to determine if face can be filled without holes.
        /// The default value is false.
        /// </summary>
        private bool triangleFlag= false;
        public bool FilTriangle
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return triangleFlag;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                triangleFlag= value;
            }
        }

        /// <summary>
        /// Get the area of the sd3dFace.
        /// </summary>
        public double Area
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                try
                {
                    // Because 0 also means "not computed", a face whose real area is 0 calls
                    // UpdateArea again on every read. An exception inside UpdateArea makes the
                    // property return 0 without storing anything.
                    if(Area2 == 0)
                    {
                        UpdateArea();
                    }
                    return Area2;
                }
                catch(System.Exception)
                {					
                    return 0;
                }
            }
        }
        /// <summary>
        /// These static fields are shared by every face instance.
        /// </summary>
        internal static int MaxIterations;

        public static int Triangualtion4Counter= 0;
        public static int Triangualtion4CounterR= 0;

        internal bool HasOpenLoop= false;
        internal int ActiveIndex= 0;

        /// <summary>
        /// Static, so one value applies to all faces at once.
        /// </summary>
        public static double faceTol;
        /// <summary>
        /// Get a list of the intersection edge pointers.
        /// </summary>
        public System.Collections.Generic.List<sd3dEdgePointer> PInterSegList
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return EdgePointers;
            }
        }
        /// <summary>
        /// Get a list of all the vertices.
        /// </summary>
        public System.Collections.Generic.List<sd3dVertex> PVertexList
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return VertexList;
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal bool GetIncludeBoundary()
        {
            // Reads the boundary flag of the intersection region, so Intersections must be
            // non-null here.
            return Intersections.IncludeBoundary;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void SetIncludeBoundary(bool value)
        {
            Intersections.IncludeBoundary= value;
        }

        private System.Collections.Generic.List<sd3dFace> InvertedFaces;
        private System.Collections.Generic.List<sd3dFace> OuterFaces;
        /// <summary>
        /// Get a list of all the edges.
        /// </summary>
        public System.Collections.Generic.List<sd3dEdgePointer> PEdgeList
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return EdgePointers2;
            }
        }
        /// <summary>
        /// Get the normal (Normalized) of the plane.
        /// </summary>
        public norvoTia.sdGeometry.Point3D Normal
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // Converts the rational normal to doubles on every read, so it always reflects the
                // current Plane2.
                return Plane2.normal().To3D;
            }
        }

        /// <summary>
        /// Get the plane of the face.
        /// </summary>
        public norvoTia.sdGeometry.sdPlaneRat Plane
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return Plane2;
            }
        }
        /// <summary>
        /// Get sd3dFace normal.
        /// </summary>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal norvoTia.sdGeometry.Point3DRat GetRationalNormal()
        {
            // Returns the normal of Plane2 as given by the plane, in exact rational form.
            return Plane2.normal();
        }
        /// <summary>
        /// Constructor of the sd3dFace.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal sd3dFace(bool ByPassCreateNonUseList)
        {
            // Unlike the parameterless constructor, this one leaves FaceId at its default of 0 and
            // keeps the other flags at their field initial values.
            Triangles= new System.Collections.Generic.List<norvoTia.MeshIndex.Triangle3d>();
            VertexIndexMap= new System.Collections.Generic.Dictionary<sd3dVertex, int>();
            VertexList= new System.Collections.Generic.List<sd3dVertex>();
            EdgePointers2= new System.Collections.Generic.List<sd3dEdgePointer>();
            HoleList= new System.Collections.Generic.List<sd3dFace>();
            DisplayFaceList= new System.Collections.Generic.List<DisplayFaceCsRat>();
            Plane2= new norvoTia.sdGeometry.sdPlaneRat();
            CandidateVertices= new System.Collections.Generic.List<sd3dVertex>();
            CenterPoint= new norvoTia.sdGeometry.Point3D();
            BoundsMin= new norvoTia.sdGeometry.Point3D(0, 0, 0);
            BoundsMax= new norvoTia.sdGeometry.Point3D(0, 0, 0);
        }
        /// <summary>
        /// Constructor of the sd3dFace.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal sd3dFace()
        {
            Triangles= new System.Collections.Generic.List<norvoTia.MeshIndex.Triangle3d>();
            VertexIndexMap= new System.Collections.Generic.Dictionary<sd3dVertex, int>();
            VertexList= new System.Collections.Generic.List<sd3dVertex>();
            EdgePointers2= new System.Collections.Generic.List<sd3dEdgePointer>();
            HoleList= new System.Collections.Generic.List<sd3dFace>();
            DisplayFaceList= new System.Collections.Generic.List<DisplayFaceCsRat>();
            Plane2= new norvoTia.sdGeometry.sdPlaneRat();
            CandidateVertices= new System.Collections.Generic.List<sd3dVertex>();
            CenterPoint= new norvoTia.sdGeometry.Point3D();
            BoundsMin= new norvoTia.sdGeometry.Point3D(0, 0, 0);
            BoundsMax= new norvoTia.sdGeometry.Point3D(0, 0, 0);
            IsClipped= false;
            IntersectionCount= 0;
            // ToString prints -1 for a face built this way until an id is assigned.
            FaceId= -1;
            IsInside= false;
            SourceSolid= null;
            IsBuilt= false;
            IsProcessed= false;
            HasCachedData= false;
        }
        /// <summary>
        /// Find all the faces sharing the same plane and form a set to build its final coincide list.
        /// </summary>
        /// <param name="sameFaces">A list of faces storing all the face sharing the same plane.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void FindSamePlaneFace(System.Collections.Generic.List<sd3dFace> sameFaces)
        {
            // Depth-first walk over the InnerFaces links. The visited flag stops cycles from
            // recursing forever, and each reached face is added once. This face is not marked
            // before the walk starts, so it is added only if a link leads back to it. Example: A
            // links to B and B links to A; starting at A, B is marked and added, then A is reached
            // from B and added, and the walk stops at B, already marked, giving [B, A].
            if(InnerFaces != null)
            {
                for(int a= 0; a < InnerFaces.Count; a++)
                {
                    if(!InnerFaces[a].VisitedInSamePlane)
                    {
                        InnerFaces[a].VisitedInSamePlane= true;
                        sameFaces.Add(InnerFaces[a]);
                        InnerFaces[a].FindSamePlaneFace(sameFaces);
                    }
                }
            }    

        }
        /// <summary>
        /// Check if a face is in the same plane of the base face.
        /// </summary>
        /// <param name="face"></param>
        /// <param name="DistTolerate"></param>
        /// <param name="NormalTol"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool IsSamePlane(norvoTia.sdGeometry.sdPlane face,double DistTolerate,double NormalTol)
        {
            norvoTia.sdGeometry.Point3D normal;

            // This normalized double copy is used only for the direction test below.
            normal= GetRationalNormal().To3D;
            normal.Normalize();

            // A normal that is reversed also passes. Example: this normal is (0,0,1) and the other
            // face's normal is (0,0,-1); the first distance is 2, which exceeds a small NormalTol,
            // but the distance to the inverted vector (0,0,-1) is 0, so the test goes on to the
            // offset check.
            if(face.normal().Distance(normal) > NormalTol)
            {
                if(face.normal().Distance(normal.InverseVec()) > NormalTol)
                    return false;
            }
            // Once the normals are parallel within tolerance, one point of the other plane is
            // enough to decide whether the two planes coincide.
            norvoTia.sdGeometry.Point3DEx p= face.GetEnclosePoints()[0].To3DEx;
            double planeD= 0.0;
            double Dis= 0.0;

            // The plane offset is taken from the first vertex, so VertexList must be non-empty
            // here.
            planeD= norvoTia.sdGeometry.sdMath.PlaneOffset(GetRationalNormal().To3D,VertexList[0].ToPoint3D());
            // Evaluates the plane equation of this face at p with the rational normal, giving the
            // signed offset of p from this face's plane.
            Dis= (double)GetRationalNormal().x * (double)p.x + (double)GetRationalNormal().y * (double)p.y + (double)GetRationalNormal().z * (double)p.z + planeD;//Distance of a point to Plane.
            if(System.Math.Abs(Dis) < DistTolerate)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Get the Bounding Box.
        /// </summary>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public norvoTia.Utility.sdBox GetBoundingBox()
        {
            // The box covers only this face's own vertex positions; holes are not added.
            norvoTia.Utility.sdBox box= new norvoTia.Utility.sdBox();
            norvoTia.sdGeometry.Point3DList list= new norvoTia.sdGeometry.Point3DList();
            for(int a= 0; a < VertexList.Count; a++)
            {
                list.Add(VertexList[a].ToPoint3D());
            }
            box.SetBoundingBox(list);
            return box;
        }
        /// <summary>
        /// Get a description of the Face.
        /// </summary>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string ToString()
        {
            if(SourceSolid != null)
            {
                // Adds the kind of the source solid when one is set, which tells apart faces with
                // the same id that come from different solids.
                return FaceId.ToString() + " " + SourceSolid.Kind.ToString();
            }
            return FaceId.ToString();
        }
        /// <summary>
        /// Function to generate coordinate system
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void BuildCoordinateSystem()
        {
            // Builds the matrices only on the first call. After that they are reused until
            // ClearMatrices resets them, so a change to Plane2 needs ClearMatrices first.
            // The face pairs are prepared in parallel, so two tasks may build the same face's
            // matrices at once: each builds its own matrix, and ForwardMatrix is set only once
            // the matrix and its inverse are complete.
            if(ForwardMatrix == null)
            {
                norvoTia.sdGeometry.sdMatrixRat matrix= new norvoTia.sdGeometry.sdMatrixRat();
                bool lockTaken= false;
                object lockObject= matrix;
                System.Threading.Monitor.Enter(lockObject,ref lockTaken);
                try
                {
                    // Only the plane normal feeds the matrix, so two faces with equal normals get
                    // equal matrices whatever their vertices are.
                    norvoTia.sdGeometry.sdMath.BuildRationalAxisMatrix(GetRationalNormal(),matrix);
                    InverseMatrix= matrix.Inverse();
                    ForwardMatrix= matrix;
                }
                finally
                {
                    if(lockTaken)
                        System.Threading.Monitor.Exit(lockObject);
                }
            }
        }
        /// <summary>
        /// Build the DXF matrix and its inverse.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void BuildDxfMatrices()
        {
            // Each matrix is checked on its own, so an existing DxfInverseMatrix is kept even when
            // DxfMatrix is rebuilt; ClearMatrices nulls both together.
            if(DxfMatrix == null)
            {
                DxfMatrix= new norvoTia.sdGeometry.sdMatrix();
                norvoTia.sdGeometry.sdMath.GetMatrixDxf(GetRationalNormal().To3D,DxfMatrix);
            }
            if(DxfInverseMatrix == null)
            {
                DxfInverseMatrix= DxfMatrix.Inverse();
            }
        }
        /// <summary>
        /// Clear the cached matrices and the intersection region.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void ClearMatrices()
        {
            // After this call, BuildCoordinateSystem and BuildDxfMatrices rebuild the matrices on
            // their next call from the current Plane2, and any use of Intersections needs a new
            // region first.
            ForwardMatrix= null;
            InverseMatrix= null;
            DxfMatrix= null;
            DxfInverseMatrix= null;
            Intersections= null;	//Clear the sd3dTriangle Facet.
        }
        /// <summary>
        /// Count the intersection number of the intersection edge in the face bordering to the intersection points.
        /// </summary>
        /// <param name="a"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal int CountPlaneCrossings(sd3dFace a)
        {
            double d;
            // Distances smaller than 1e-11 in magnitude count as touching the plane.
            double t= 0.0000000000100;
            int cnt= 0;

            // Copies the rational plane coefficients into a double plane so the distances below
            // are computed in floating point.
            norvoTia.sdGeometry.sdPlane fa= new norvoTia.sdGeometry.sdPlane();
            fa.NormalX= (double)Plane2.CoeffA;
            fa.NormalY= (double)Plane2.CoeffB;
            fa.NormalZ= (double)Plane2.CoeffC;
            fa.Distance= (double)Plane2.ConstantTerm;
            // Caches distances by vertex object, so a vertex shared by two consecutive edges is
            // measured only once.
            System.Collections.Hashtable mtbl= new System.Collections.Hashtable();
            for(int i= 0; i < a.EdgePointers2.Count; i++)
            {
                if(mtbl.Contains(a.EdgePointers2[i].VertexList[0]))
                {
                    d= (double)mtbl[a.EdgePointers2[i].VertexList[0]];
                }
                else
                {
                    d= fa.DisFromPlane(a.EdgePointers2[i].VertexList[0].ToPoint3D());
                    mtbl.Add(a.EdgePointers2[i].VertexList[0],d);
                }
                double e;
                if(mtbl.Contains(a.EdgePointers2[i].VertexList[1]))
                {
                    e= (double)mtbl[a.EdgePointers2[i].VertexList[1]];
                }
                else
                {
                    e= fa.DisFromPlane(a.EdgePointers2[i].VertexList[1].ToPoint3D());
                    mtbl.Add(a.EdgePointers2[i].VertexList[1],e);
                }
                // An edge counts if its endpoints lie on opposite sides or either endpoint is
                // within tolerance. Example: d = 0.5 and e = -0.2 give a product of -0.1 < 0, so
                // it counts. A vertex lying on the plane is an endpoint of two edges, so it alone
                // raises the count to 2.
                if(d * e < 0 || System.Math.Abs(d) < t || System.Math.Abs(e) < t)
                {
                    cnt++;
                    // The loop stops at 2, so the result is only ever 0, 1 or 2 and tells apart no
                    // crossing, one crossing and at least two.
                    if(cnt >= 2)
                    {
                        break;
                    }
                }
            }
            return cnt;
        }
        /// <summary>
        /// Count the intersection number of the intersection edge in the face bordering to the intersection points.
        /// </summary>
        /// <param name="a"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal int CountRationalPlaneCrossings(sd3dFace a)
        {
            Mathematics.RationalNumbers.Rational d;
            Mathematics.RationalNumbers.Rational e;

            int cnt= 0;
            // Copies the coefficients exactly, with no conversion to double.
            norvoTia.sdGeometry.sdPlaneRat fa= new norvoTia.sdGeometry.sdPlaneRat();
            fa.CoeffA= Plane2.CoeffA;
            fa.CoeffB= Plane2.CoeffB;
            fa.CoeffC= Plane2.CoeffC;
            fa.ConstantTerm= Plane2.ConstantTerm;
            System.Collections.Hashtable mtbl= new System.Collections.Hashtable();
            for(int i= 0; i < a.EdgePointers2.Count; i++)
            {
                if(mtbl.Contains(a.EdgePointers2[i].VertexList[0]))
                {
                    d= (Mathematics.RationalNumbers.Rational)mtbl[a.EdgePointers2[i].VertexList[0]];
                }
                else
                {
                    // The plane is not normalized, so d is a scaled signed distance; only its sign
                    // matters for the test below.
                    d= fa.PointDistanceFromNonnormalizePlane(a.EdgePointers2[i].VertexList[0].rationalPoint);

                    mtbl.Add(a.EdgePointers2[i].VertexList[0],d);
                }
                if(mtbl.Contains(a.EdgePointers2[i].VertexList[1]))
                {
                    e= (Mathematics.RationalNumbers.Rational)mtbl[a.EdgePointers2[i].VertexList[1]];
                }
                else
                {
                    e= fa.PointDistanceFromNonnormalizePlane(a.EdgePointers2[i].VertexList[1].rationalPoint);

                    mtbl.Add(a.EdgePointers2[i].VertexList[1],e);
                }
                // Exact test with no tolerance: an endpoint lying on the plane has distance 0,
                // making the product 0, so that edge is not counted. Example: d = 1/3 and e = 0
                // give 0, so the edge is not counted, while d = 1/3 and e = -1/2 give -1/6, so it
                // is counted.
                if(d * e < (Mathematics.RationalNumbers.Rational)0)
                {
                    cnt++;
                    if(cnt >= 2)
                    {
                        break;
                    }
                }
            }
            return cnt;
        }
        /// <summary>
        /// Release the display faces, holes, edges and references held by the face.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void Release()
        {
            // Each display face, hole and edge is released before the lists are cleared; clearing
            // the lists first would lose the references needed to release their contents.
            int j= 0;
            for(; j < DisplayFaceList.Count; j++)
            {
                DisplayFaceList[j].Clear();
            }
            for(j= 0; j < HoleList.Count; j++)
            {
                // Holes are faces themselves, so they are released recursively down to any nested
                // holes.
                HoleList[j].Release();
            }
            for(j= 0; j < EdgePointers2.Count; j++)
            {
                EdgePointers2[j].ReleaseReferences();
            }
            DisplayFaceList.Clear();
            HoleList.Clear();
            VertexList.Clear();
            EdgePointers2.Clear();
            // Owner and source links are dropped as well, so ToString shows only the id
            // afterwards.
            OwnerSolid= null;
            SourceSolid= null;
            if(EdgePointers != null)
            {
                for(j= 0; j < EdgePointers.Count; j++)
                {
                    EdgePointers[j].ReleaseReferences();
                }
                EdgePointers.Clear();
            }
            if(InnerFaces != null)
            {
                InnerFaces.Clear();
            }

            if(Triangles != null)
            {
                Triangles.Clear();
            }
        }
        /// <summary>
        /// Cross product of the input vector with the face normal.
        /// </summary>
        /// <param name="a"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal norvoTia.sdGeometry.Point3DRat CrossWithNormal(norvoTia.sdGeometry.Point3DRat a)
        {
            // The zero vector is overwritten by the next line. The product is a × n with the
            // unnormalized rational normal, and swapping the operands would negate the result.
            norvoTia.sdGeometry.Point3DRat result= new norvoTia.sdGeometry.Point3DRat(Mathematics.RationalNumbers.Rational.Zero,Mathematics.RationalNumbers.Rational.Zero,Mathematics.RationalNumbers.Rational.Zero);
            result= norvoTia.sdGeometry.sdMath.CrossProduct(a,GetRationalNormal());
            return result;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal norvoTia.sdGeometry.Point3DRat GetNormalVector()
        {
            return GetRationalNormal();
        }
        /// <summary>
        /// Revise the Outer-most normal of the face if it is inverted.
        /// </summary>
        /// <param name="a"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void AlignPlaneWith(sd3dFace a)
        {
            // With fewer than three vertices no orientation can be found, and Plane2 is left
            // unchanged.
            if(VertexList.Count < 3)
            {
                return;
            }
            // GetTransformedVertices needs the other face's matrices, so they are built first if
            // they are not cached yet.
            a.BuildCoordinateSystem();
            norvoTia.sdGeometry.Point3DRat[] points= new norvoTia.sdGeometry.Point3DRat[3];
            norvoTia.sdGeometry.Point3DRat[] vertexPoints=
                    new norvoTia.sdGeometry.Point3DRat[3];
            // A triangle uses its three vertices directly; the array is cloned, so points is a
            // separate array from vertexPoints.
            if(VertexList.Count == 3)
            {
                vertexPoints[0]= VertexList[0].rationalPoint;
                vertexPoints[1]= VertexList[1].rationalPoint;
                vertexPoints[2]= VertexList[2].rationalPoint;
                points= (norvoTia.sdGeometry.Point3DRat[])vertexPoints.Clone();
            }
            else
            {
                // A face with more vertices takes its three points from vertices transformed with
                // the other face's matrices.
                points= GetTransformedVertices(a.ForwardMatrix,a.InverseMatrix);
            }

            norvoTia.sdGeometry.Point3DRat p3tmp= norvoTia.sdGeometry.sdMath.NormalSolidFast(points);
            // Checks whether the normal of these three points points the same way as the other
            // face's normal.
            bool bRes= norvoTia.sdGeometry.sdMath.DotProductDirection(p3tmp,a.GetRationalNormal());

            if(bRes == true)//Dotproduct Direction is the same(not inverted)
            {
                // When the normals agree, this face takes on the other face's plane exactly.
                Plane2.CopyFrom(a.Plane2);
                return;
            }
            norvoTia.sdGeometry.Point3DRat[] point3Drats= a.Plane2.GetEnclosePoints();

            // Otherwise the plane is rebuilt from the other plane's three enclose points in
            // reverse order: the same plane with the opposite winding.
            Plane2.Set(point3Drats[2],point3Drats[1],point3Drats[0]); //Rollback
            return;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal System.Collections.Generic.List<int> GetApexIndices(norvoTia.sdGeometry.Point3DRat normal)
        {
            // Fewer than three vertices give an empty list, a triangle gives 0, 1 and 2, and
            // larger faces get indices chosen in the frame built from the given normal.
            System.Collections.Generic.List<int> list= new System.Collections.Generic.List<int>();
            if(VertexList.Count < 3)
            {
                return list;
            }
            if(VertexList.Count == 3)
            {
                list.Add(0);
                list.Add(1);
                list.Add(2);
            }
            else
            {
                return FindApexIndicesForNormal(normal);
            }
            return list;
        }
        /// <summary>
        /// Calculate the plane, using the given normal for the coordinate system.
        /// </summary>
        /// <param name="normal"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void CalculatePlaneFromNormal(norvoTia.sdGeometry.Point3DRat normal)
        {
            // Same point selection as CalculatePlane, except that for more than three vertices the
            // frame comes from the given normal instead of the cached matrices.
            if(VertexList.Count < 3)
            {
                return;
            }
            norvoTia.sdGeometry.Point3DRat[] points= new norvoTia.sdGeometry.Point3DRat[3];
            norvoTia.sdGeometry.Point3DRat[] vertexPoints=
                    new norvoTia.sdGeometry.Point3DRat[3];
            if(VertexList.Count == 3)
            {
                vertexPoints[0]= VertexList[0].rationalPoint;
                vertexPoints[1]= VertexList[1].rationalPoint;
                vertexPoints[2]= VertexList[2].rationalPoint;
                points= (norvoTia.sdGeometry.Point3DRat[])vertexPoints.Clone();
            }
            else
            {
                points= TransformVertices(normal);
            }

            SetPlane(points);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void ProjectVerticesOntoPlane()
        {
            // The copy is used only to read the normal; the projection itself is done against
            // Plane2.
            norvoTia.sdGeometry.sdPlaneRat converter= new norvoTia.sdGeometry.sdPlaneRat();
            converter.CopyFrom(Plane2);
            norvoTia.sdGeometry.Point3DRat n3Normal= converter.normal();
            for(int i= 0; i < VertexList.Count; i++)
            {
                // The line runs from the vertex one step along the normal, and the point where
                // Plane2 meets that line replaces the vertex in place. Example: with plane z = 0
                // and normal (0,0,1), vertex (1,2,3) gives the line to (1,2,4), which meets the
                // plane at (1,2,0).
                norvoTia.sdGeometry.Point3DRat p= Plane2.intersectPoint(VertexList[i].rationalPoint,VertexList[i].rationalPoint + n3Normal);
                VertexList[i].rationalPoint= p;
            }
        }
        /// <summary>
        /// Calculate Plane.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void CalculatePlane()
        {
            // Fewer than three vertices leave Plane2 unchanged.
            if(VertexList.Count < 3)
            {
                return;
            }
            norvoTia.sdGeometry.Point3DRat[] points= new norvoTia.sdGeometry.Point3DRat[3];
            if(VertexList.Count == 3)
            {
                points[0]= VertexList[0].rationalPoint;
                points[1]= VertexList[1].rationalPoint;
                points[2]= VertexList[2].rationalPoint;
            }
            else
            {
                // Uses the cached ForwardMatrix and InverseMatrix as they are; this method does
                // not build them, so BuildCoordinateSystem must already have run.
                points= GetTransformedVertices(ForwardMatrix,InverseMatrix);
            }

            SetPlane(points);
        }

        /// <summary>
        /// Calculate Plane.
        /// </summary>
        /// <param name="pointList"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void SetPlane(norvoTia.sdGeometry.Point3DRat[] pointList)
        {
            // Only the first three entries are used, so the array needs at least three points.
            Plane2.Set(pointList[0],pointList[1],pointList[2]);
        }
        /// <summary>
        /// Transform the vertices in the sd3dVertexList of the face in the solid to new coordinates.
        /// </summary>
        /// <param name="b"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal norvoTia.sdGeometry.Point3DRat[] TransformVertices(norvoTia.sdGeometry.Point3DRat b)
        {
            // Builds a temporary frame from b without touching the cached matrices of this face.
            norvoTia.sdGeometry.sdMatrixRat cvtTransferMatrix= new norvoTia.sdGeometry.sdMatrixRat();

            norvoTia.sdGeometry.sdMath.BuildRationalAxisMatrix(b,cvtTransferMatrix);
            norvoTia.sdGeometry.sdMatrixRat cvtInverseMatrix= cvtTransferMatrix.Inverse();
            return GetTransformedVertices(cvtTransferMatrix,cvtInverseMatrix);
        }
        /// <summary>
        /// Transform the vertices into coordinate z=0
        /// </summary>
        /// <param name="b">Normal to use for coordinate system</param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal System.Collections.Generic.List<int> FindApexIndicesForNormal(norvoTia.sdGeometry.Point3DRat b)
        {
            // Same temporary frame as TransformVertices, but the result is vertex indices instead
            // of points.
            norvoTia.sdGeometry.sdMatrixRat cvtTransferMatrix= new norvoTia.sdGeometry.sdMatrixRat();

            norvoTia.sdGeometry.sdMath.BuildRationalAxisMatrix(b,cvtTransferMatrix);
            norvoTia.sdGeometry.sdMatrixRat cvtInverseMatrix= cvtTransferMatrix.Inverse();
            return FindApexIndices(cvtTransferMatrix,cvtInverseMatrix,VertexList);
        }
        /// <summary>
        /// Function to compare two Rationals if a &lt;= b.
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal bool IsLessOrEqual(Mathematics.RationalNumbers.Rational a,Mathematics.RationalNumbers.Rational b)
        {
            if(a <= b)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Find the sd3dEdgePointer after the input sd3dEdgePointer.
        /// </summary>
        /// <param name="a">sd3dEdgePointer in the triangulation ring sequence.</param>
        /// <param name="b">A list containing all the edges'</param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal sd3dEdgePointer FindNextEdgePointer(sd3dEdgePointer a,System.Collections.Generic.List<sd3dEdgePointer> b)
        {
            // First pass: unused edges that start where a ends and lie on a different edge, so the
            // walk does not turn straight back along the edge it came on.
            System.Collections.Generic.List<sd3dEdgePointer> candidate= new System.Collections.Generic.List<sd3dEdgePointer>();
            for(int i= 0; i < b.Count; i++)
            {
                if(!b[i].IsUsed)
                {
                    if(b[i].FirstVertex() == a.SecondVertex())
                    {
                        if(b[i].GetEdge() != a.GetEdge())
                            candidate.Add(b[i]);
                    }
                }
            }
            // If only the same edge continues from that vertex, the second pass allows it, so an
            // open spur can still be walked back.
            if(candidate.Count == 0)
            {
                for(int i= 0; i < b.Count; i++)
                {
                    if(!b[i].IsUsed)
                    {
                        if(b[i].FirstVertex() == a.SecondVertex())
                        {
                            candidate.Add(b[i]);
                        }
                    }
                }
            }
            // A single candidate needs no angle test and is marked used so later calls skip it.
            if(candidate.Count == 1)
            {
                candidate[0].IsUsed= true;
                return candidate[0];
            }

            //Check Cross Product Direction to find out the next connected sd3dEdgePointer
            //For the purpose of sequence of polygon.
            if(InverseMatrix == null)
                BuildCoordinateSystem();

            // The angles below are measured after transforming the points by InverseMatrix, the
            // inverse of the matrix built from this face's normal.
            norvoTia.sdGeometry.sdMatrixRat csTransform= InverseMatrix;

            if(candidate.Count > 0)
            {
                sd3dEdgePointer select= null;
                double maxAngle;

                norvoTia.sdGeometry.Point3DRat vp0w, vp1w;
                vp0w= a.GetFirstVertex();
                vp1w= a.GetSecondVertex();
                // The incoming edge is measured from its first to its second vertex, while each
                // candidate below is measured with its vertices swapped.
                double vangl= GetAngleRat(vp0w,vp1w,csTransform);

                vp0w= candidate[0].GetFirstVertex();
                vp1w= candidate[0].GetSecondVertex();
                double tangl= GetAngleRat(vp1w,vp0w,csTransform);

                // Adding 360 keeps every difference in the range [0, 360).
                if(tangl < vangl)
                    tangl= tangl + 360.0;

                maxAngle= tangl - vangl;
                select= candidate[0];

                //Find the maximum angle.
                for(int i= 1; i < candidate.Count; i++)
                {
                    vp0w= candidate[i].GetFirstVertex();
                    vp1w= candidate[i].GetSecondVertex();
                    tangl= GetAngleRat(vp1w,vp0w,csTransform);
                    if(tangl < vangl)
                        tangl= tangl + 360;

                    // The smallest difference wins, and on ties the earlier candidate is kept.
                    // Example: vangl = 90; a candidate at 30 becomes 390 for a difference of 300,
                    // and one at 120 gives 30, so the one at 120 is chosen.
                    double curAngle= tangl - vangl;
                    if(curAngle < maxAngle)
                    {
                        maxAngle= curAngle;
                        select= candidate[i];
                    }
                }
                // The chosen edge is marked used so it cannot be picked again in the same ring.
                select.IsUsed= true;
                return select;
            }
            // Reached only when no unused edge starts at a's end vertex.
            return null;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static double GetAngle(norvoTia.sdGeometry.Point3D a,norvoTia.sdGeometry.Point3D b,norvoTia.sdGeometry.sdMatrix c)
        {
            // Double-precision version of GetAngleRat; swapping a and b reverses the vector and so
            // changes the angle.
            c.TransFormPts(ref a);
            c.TransFormPts(ref b);
            norvoTia.sdGeometry.Point3D vector= norvoTia.sdGeometry.sdMath.Vector(b,a);
            double r= norvoTia.sdGeometry.sdMath.FindAngle(vector);
            return r;
        }
        /// <summary>
        /// Calculate the angle of the vector between two transformed rational points.
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <param name="c"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static double GetAngleRat(norvoTia.sdGeometry.Point3DRat a,norvoTia.sdGeometry.Point3DRat b,norvoTia.sdGeometry.sdMatrixRat c)
        {
            c.TransFormPts(ref a);
            c.TransFormPts(ref b);
            norvoTia.sdGeometry.Point3DRat p3dVector= norvoTia.sdGeometry.sdMath.Vector(b,a);
            double r= norvoTia.sdGeometry.sdMath.FindAngle(p3dVector.To3D);
            return r;
        }
        /// <summary>
        /// Calculate angle between two 3D points on a plane.
        /// Transform 3d points to 2d points on a 3d planes.
        /// </summary>
        /// <param name="a">First 3D Point.</param>
        /// <param name="b">Second 3D Point.</param>
        /// <param name="c">Plane normal.</param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static double GetAngleOnPlane(norvoTia.sdGeometry.Point3DRat a,norvoTia.sdGeometry.Point3DRat b,norvoTia.sdGeometry.Point3DRat c)
        {
            // Unlike FindNextEdgePointer, this builds and inverts a fresh matrix from c on every
            // call, so repeated calls with the same normal repeat that work.
            norvoTia.sdGeometry.sdMatrixRat mat3DCvt= new norvoTia.sdGeometry.sdMatrixRat();
            norvoTia.sdGeometry.sdMath.BuildRationalAxisMatrix(c,mat3DCvt);

            mat3DCvt= mat3DCvt.Inverse();//Transfer to new Workplane.

            mat3DCvt.TransFormPts(ref a);
            mat3DCvt.TransFormPts(ref b);
            norvoTia.sdGeometry.Point3DRat p3dVector= norvoTia.sdGeometry.sdMath.Vector(b,a);
            double r= norvoTia.sdGeometry.sdMath.FindAngle(p3dVector.To3D);
            return r;
        }
        /// <summary>
        /// Function to determine if all points are on the face plane.
        /// </summary>
        /// <param name="pointarray"></param>
        /// <param name="validpoints"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal bool AreAllPointsOnPlane(norvoTia.sdGeometry.Point3DRat[] pointarray,int validpoints)
        {
            // Checks only the first validpoints entries, which must not exceed the array length; a
            // validpoints of 0 returns true. The test is exact, so any nonzero rational distance
            // fails.
            for(int i= 0; i < validpoints; i++)
            {
                Mathematics.RationalNumbers.Rational r= Plane2.PointDistanceFromNonnormalizePlane(pointarray[i]);
                if(r != (Mathematics.RationalNumbers.Rational)0)
                {
                    return false;
                }
            }

            return true;
        }
        /// <summary>
        /// Transform the points of the intersection region.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void TransformRegion(norvoTia.sdGeometry.sdMatrixRat c)
        {
            // Moves the region's points with matrix c; Intersections must be non-null.
            Intersections.TransformPoints(c);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal bool IntersectsLine(norvoTia.sdGeometry.Line2DRat a)
        {

            // Tests the 2D line against the region's outline; Intersections must be non-null.
            return Intersections.CrossesOutline(a);
        }
        /// <summary>
        /// Cache the face normal.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void CacheNormal()
        {
            // Stores the normal, converted to doubles, in CenterPoint and replaces the earlier
            // point object there.
            CenterPoint= GetRationalNormal().To3D;
        }
    }
}
