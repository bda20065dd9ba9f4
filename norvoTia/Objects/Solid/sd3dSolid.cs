/*
 * Represents a 3D solid as lists of vertices, edges, faces and display triangles, together with
 * rendering flags, texture settings and a lazily computed volume. Transformations take one of two
 * paths. In lazy mode they fold into a pending Transform matrix that ApplyPendingTransform later
 * bakes into the rational vertex data. Otherwise they are applied at once through a rational
 * matrix. Both paths mark rebuild, separation and shading as dirty, refresh the bounds and mark
 * the cached volume stale. Drawing goes through a MeshWrapper, line clipping tests lines against
 * the display triangles, CopyInto deep-copies the solid by index, and boundary extraction chains
 * single-face edges into a polygon.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using App.EdgeLoops;
using App.Rendering.Wrappers;
using App.Solids.Csg;
using Culling;
using CullingTriangles;
using Drawing2;
using norvoTia.External.Rendering;
using norvoTia.Interface;
using norvoTia.MeshIndex;
using norvoTia.Professional;
using norvoTia.sdGeometry;
using norvoTia.SymbolTable;
using FrustumCulling;
using Licensing3;
using VertexTransforms;

namespace norvoTia.Objects.Solid
{
    #region solid

    [Serializable]
    [LicenseProvider(typeof (LicenseKeyProvider))]
    public partial class sd3dSolid : sdBase, ILit, IShadingstatus, GouraudObject,
        IParallel
    {
        #region Data Definition

        /// <summary>
        /// Receives a copy of the pending Transform in ApplyPendingTransform and is duplicated with
        /// CloneNode in CopyInto.
        /// </summary>
        internal SolidNode AuxiliaryData;
        /// <summary>
        /// Accumulated pending transform used in lazy mode; identity means nothing is waiting to be
        /// baked into the vertices.
        /// </summary>
        internal sdMatrix Transform = new sdMatrix();
        private static bool DrawTriangleEdges;

        internal uint[] indexBuffer;
        internal bool[] faceFlags;
        internal float[] colorData;
        internal float[] normals;
        internal float[] lightValues;
        internal int vertexStamp;
        internal int faceStamp;
        internal bool needsRebuild;

        public bool hideDxfTriangleline = false;

        internal bool isClosed = true;
        internal bool needsRepair;

        public bool IsManifold = true;

        /// <summary>
        /// Exposed only through GetIndexList and SetIndexList; the setter stores the caller's list
        /// reference and does not copy it.
        /// </summary>
        private List<int> indexList = new List<int>();

        private bool IsSeparated = true;
        /// <summary>
        /// Raised by every transform, by turning GouraudOn on and by any EdgeAngle change.
        /// </summary>
        private bool shadingChanged = true;

        internal sdTextureItem texture;
        internal bool smoothNormals;
        internal int[] heightIndices;
        internal double[] edgeLengths;

        // texture params
        private double textureSizeValue = 10;

        internal int[] cornerIndices = new int[3];

        internal bool gouraudOn;
        internal bool wireFrameOn = true;
        internal bool shadedOn;

        private int roundDigits = 2;

        internal List<sd3dSolid> childSolids = new List<sd3dSolid>();
        internal List<sd3dVertex> Vertices = new List<sd3dVertex>();
        internal List<sd3dEdge> Edges = new List<sd3dEdge>();
        internal List<sd3dFace> Faces = new List<sd3dFace>();
        internal List<Triangle3d> Triangles = new List<Triangle3d>();

        private bool showEdges;
        private bool HasReflection;
        internal int Kind;
        /// <summary>
        /// Differs from the needsRebuild field only by case; it is the one the transform routines
        /// set.
        /// </summary>
        private bool NeedsRebuild = true;
        private bool frozenFlag;
        private bool hasHoles;
        private bool hasTexture;
        private bool boundaryDirty;
        private bool sphereDirty;
        private double tolerance = 0.1;
        private bool inverted;
        private bool selfIntersecting;
        private bool volumeDirty;
        private bool hasCubeMap;

        internal MeshWrapper m_draw;
        internal sdMatrix textureMatrix = new sdMatrix();

        // cube map sphere mapping
        private bool isClosed2;
        private bool IsSingleBody;

        /// <summary>
        /// True means the cached volume is stale, so the next Volume read recomputes it; it starts
        /// true so the first read always computes.
        /// </summary>
        private bool IsCached = true;
        private double cachedVolume;

        internal SpatialIndexer Registry = new SpatialIndexer();

        public static bool IgnoreSolidExtrudedSelfIntersectCheck = false;

        private double edgeAngleValue = 20;
        private double cutoffValue = 10;
        private double m_ddistance = 0.2;
        private Point3D centerPoint = new Point3D(0, 0, 0);

        private static float ambientLight = 0;
        private static float diffuseLight = 0;

        private int smoothingPasses = 3;
        /// <summary>
        /// When true, ApplyMatrix only composes into Transform and moves the float points, and no
        /// rational matrix is applied until ApplyPendingTransform.
        /// </summary>
        private bool lazyTransform = true;

        public static double cloneTime = 0;
        private static double lastCloneTime = 0;

        private bool lightingEnabled = true;
        private float[] lightParams = new float[] { 0, 0, 5000, 1 };
        private string FilePath = "";

        internal sd3dSolid Backup;

        public static bool RepairFaceb;

        internal bool vertexColorFlag;
        internal bool vertexColorChanged;

        internal List<int> GetIndexList()
        {
            return indexList;
        }

        internal void SetIndexList(List<int> value)
        {
            indexList = value;
        }

        public sdMatrix TextureMat
        {
            get { return textureMatrix; }
        }

        /// <summary>
        /// Every assignment rebuilds the smooth normals, even when the value does not change.
        /// </summary>
        public bool SphereMap
        {
            get { return isClosed2; }
            set
            {
                isClosed2 = value;
                BuildSmoothNormals();
            }
        }

        public bool TextureOn
        {
            get { return m_draw.TextureOn; }
            set { m_draw.TextureOn = value; }
        }

        public bool CubeMapReflection
        {
            get { return m_draw.CubeMapReflection; }
            set { m_draw.CubeMapReflection = value; }
        }

        /// <summary>
        /// Every assignment raises vertexColorChanged, including one that sets the same value
        /// again.
        /// </summary>
        public bool UseVertexColor
        {
            get { return vertexColorFlag; }
            set
            {
                vertexColorFlag = value;
                vertexColorChanged = true;
            }
        }

        /// <summary>
        /// Marks the volume stale first, so the returned text always comes from a fresh ComputeArea
        /// call.
        /// </summary>
        public override string ToString()
        {
            IsCached = true;
            return Volume.ToString();
        }

        public List<Triangle3d> EDisplayFace
        {
            get { return Triangles; }
        }

        public override string LineType
        {
            get { return ""; }
            set { base.LineType = value; }
        }

        /// <summary>
        /// Computed on demand by ComputeArea and reused until a transform, CopyInto's caller or
        /// ToString sets IsCached back to true.
        /// </summary>
        public double Volume
        {
            get
            {
                if (IsCached)
                {
                    cachedVolume = ComputeArea();
                    IsCached = false;
                }
                return cachedVolume;
            }
        }

        public List<sd3dFace> EFaceList
        {
            get { return Faces; }
        }

        public List<sd3dEdge> EEdgeList
        {
            get { return Edges; }
        }

        public List<sd3dVertex> EVertices
        {
            get { return Vertices; }
        }

        public bool ShowReflection
        {
            get { return HasReflection; }
            set { HasReflection = value; }
        }

        internal bool GetShowEdges()
        {
            return showEdges;
        }

        internal void SetShowEdges(bool value)
        {
            showEdges = value;
        }

        /// <summary>
        /// Changing the size immediately regenerates the texture coordinates.
        /// </summary>
        public double TextureSize
        {
            get { return textureSizeValue; }
            set
            {
                textureSizeValue = value;
                BuildTextureCoords();
            }
        }

        /// <summary>
        /// Assigning a texture, including null, regenerates the texture coordinates.
        /// </summary>
        public norvoTia.SymbolTable.sdTextureItem TextureItem
        {
            get { return texture; }
            set
            {
                texture = value;
                BuildTextureCoords();
            }
        }

        /// <summary>
        /// Only switching shading on marks the solid as needing separation; switching it off leaves
        /// IsSeparated unchanged.
        /// </summary>
        public bool ShadedOn
        {
            get { return shadedOn; }
            set
            {
                shadedOn = value;
                if (value)
                {
                    IsSeparated = true;
                }
            }
        }

        /// <summary>
        /// Only enabling Gouraud shading flags the shading as changed; disabling it leaves the flag
        /// unchanged.
        /// </summary>
        public bool GouraudOn
        {
            get { return gouraudOn; }
            set
            {
                gouraudOn = value;
                if (value)
                {
                    shadingChanged = true;
                }
            }
        }

        public bool WireFrameOn
        {
            get { return wireFrameOn; }
            set { wireFrameOn = value; }
        }

        /// <summary>
        /// The same angle is passed to OffsetVertices by RebuildShading.
        /// </summary>
        public double EdgeAngle
        {
            get { return edgeAngleValue; }
            set
            {
                edgeAngleValue = value;
                shadingChanged = true;
            }
        }

        #endregion

        #region Constructor&Destructor

        /// <summary>
        /// m_draw must be created here because TextureOn and CubeMapReflection read and write it
        /// directly; both matrices start as identity, so no transform is pending.
        /// </summary>
        public sd3dSolid()
        {
            VertexList = new Point3DList();
            m_draw = new MeshWrapper(this);
            Transform.SetIdentity();
            textureMatrix.SetIdentity();
        }

        internal bool HasCubeMapTexture()
        {
            return (texture != null && texture.IsCubeMap);
        }

        #endregion

        #region Protected Routines

        /// <summary>
        /// Builds one cull triangle per display triangle, looking up each corner through RealIndex
        /// into the float vertex points; in lazy mode those points already include the pending
        /// Transform.
        /// </summary>
        internal override FrustumCullShape CreateCullInfo()
        {
            FrustumCullShape faceInfo = new FrustumCullShape();
            for (int i = 0; i < EDisplayFace.Count; i++)
            {
                faceInfo.Triangles.Add(new TriangleItem(
                                              Vertices[EDisplayFace[i].RealIndex[0]].Point,
                                              Vertices[EDisplayFace[i].RealIndex[1]].Point,
                                              Vertices[EDisplayFace[i].RealIndex[2]].Point));
            }
            return faceInfo;
        }

        // try to intersect a bunch of lines and return the intersected ones
        private PointLocation ClassifyLine(Line3D ln, List<Line3D> remainlns)
        {
            // Stops at the first triangle the segment hits and splits it there; for example, a
            // segment from (0,0,0) to (10,0,0) that crosses a face at x=4 yields (0,0,0)-(4,0,0)
            // and (4,0,0)-(10,0,0) in remainlns.
            for (int i = 0; i < Triangles.Count; i++)
            {
                Point3D[] tri_v = Triangles[i].GetSolidPoints(this);
                Point3D ip = default(Point3D);
                if (sdMath.intersect_RayTriangle(ln.Start, ln.End, tri_v, ref ip) == 1)
                {
                    remainlns.Add(new Line3D(ln.Start, ip));
                    remainlns.Add(new Line3D(ip, ln.End));
                    return PointLocation.Intersecting;
                }
            }
            // A segment that hits no triangle lies wholly on one side of the surface, so its
            // midpoint alone decides inside or outside.
            if (IsContain((ln.Start.midPoint(ln.End).To3DRat)))
                return PointLocation.Inside;
            else
                return PointLocation.Outside;
        }

        /// <summary>
        /// Consumes the caller's list: it walks lns from the end and removes lines that are wholly
        /// inside or outside, keeping the inside ones. A line that hits a triangle is replaced by
        /// its two halves, and the scan restarts through the outer while. The result holds only the
        /// pieces that lie inside the solid.
        /// </summary>
        public List<Line3D> Intersect(List<Line3D> lns)
        {
            var ilns = new List<Line3D>();
            while (lns.Count > 0)
            {
                var remainlns = new List<Line3D>();
                for (int j = lns.Count - 1; j >= 0; j--)
                {
                    var i = ClassifyLine(lns[j], remainlns);
                    if (i == PointLocation.Inside)
                    {
                        ilns.Add(lns[j]);
                        lns.RemoveAt(j);
                    }
                    else if (i == PointLocation.Outside) lns.RemoveAt(j);
                    else
                    {
                        lns.RemoveAt(j);
                        lns.AddRange(remainlns);
                        // Leaving the for loop is required because AddRange has just changed lns,
                        // which would invalidate the descending index j.
                        break;
                    }
                }
            }
            return ilns;
        }

        #endregion

        #region Transformation routine

        /// <summary>
        /// Applies the matrix at once, whatever lazyTransform is set to. Unlike the non-lazy
        /// ApplyMatrix path, it neither clears face matrices nor calls base.ApplyMatrix.
        /// </summary>
        internal void TransformByRatMatrix(sdMatrixRat mat4x4)
        {
            VertexTransformer.TransformParallel(Vertices, mat4x4);
            NotifyChanged();
            needsRegen = true;

            int iFaceCount = Faces.Count;
            for (int i = 0; i < iFaceCount; i++)
            {
                Faces[i].UpdateOutline(mat4x4);
            }
            NeedsRebuild = true;
            IsSeparated = true;
            shadingChanged = true;

            // Float points are refreshed only after the rational vertices and face outlines have
            // been transformed.
            for (int i = 0; i < Vertices.Count; i++)
            {
                Vertices[i].UpdatePoint();
            }
            UpdateBounds();
            // The volume is marked stale because the geometry has moved.
            IsCached = true;
        }

        /// <summary>
        /// In lazy mode the matrix is composed into Transform and the float points are recomputed
        /// from it. Otherwise the rational vertices are transformed in parallel, face outlines are
        /// updated and their matrices cleared, and then the base class is notified.
        /// </summary>
        public override void ApplyMatrix(sdMatrix matrix)
        {
            if (lazyTransform)
            {
                // Composes the new matrix with the accumulated one, so each vertex below is mapped
                // by the whole pending transform in one step.
                sdMatrix.matrixPreMultiply(matrix.mat, Transform.mat);
                for (int i = 0; i < Vertices.Count; i++)
                {
                    Vertices[i].UpdatePoint();
                    Transform.TransFormPts(ref Vertices[i].Point);
                }
                for (int i = 0, n = Faces.Count; i < n; i++)
                {
                    // Face centres must follow the moved points; they are recomputed from the
                    // rational data and then transformed by the accumulated Transform.
                    Point3D center = Faces[i].ComputeCenterRat().To3D;
                    Transform.TransFormPts(ref center);
                    Faces[i].CenterPoint = center;
                }
                NeedsRebuild = true;
                IsSeparated = true;
                shadingChanged = true;
                UpdateBounds();
                IsCached = true;
                // The lazy path skips base.ApplyMatrix; the base class sees the combined matrix
                // later, when ApplyPendingTransform runs.
                return;
            }
            // Converts the float matrix to the rational form that the vertex and outline
            // transforms require.
            sdMatrixRat matRat = new sdMatrixRat(matrix.mat);
            VertexTransformer.TransformParallel(Vertices, matRat);
            NotifyChanged();
            needsRegen = true;

            for (int i = 0; i < Vertices.Count; i++)
            {
                Vertices[i].UpdatePoint();
            }

            int iFaceCount = Faces.Count;

            for (int i = 0; i < iFaceCount; i++)
            {
                Faces[i].UpdateOutline(matRat);
                Faces[i].ClearMatrices();
            }

            NeedsRebuild = true;
            IsSeparated = true;
            shadingChanged = true;
            UpdateBounds();
            IsCached = true;

            // The base class is notified last, after the solid's own data is consistent.
            base.ApplyMatrix(matrix);
        }

        // optimized routine uisng matrix concatenation
        internal void ApplyPendingTransform()
        {
            // Nothing to do when lazy mode is off, because transforms were already applied, or
            // when no transform is pending.
            if (!lazyTransform)
                return;
            if (Transform.IsIdentity())
                return;
            // Both copies must be taken before Transform is reset below, since they are the only
            // record of the pending matrix.
            sdMatrixRat mat4x4 = new sdMatrixRat(Transform.mat);
            if (AuxiliaryData != null)
                AuxiliaryData.Transform = new sdMatrix(Transform.mat);
            sdMatrix appliedMatrix = new sdMatrix(Transform.mat);
            // Resetting first means later lazy ApplyMatrix calls compose onto identity instead of
            // re-applying the transform being baked here.
            Transform.SetIdentity();

            VertexTransformer.TransformParallel(Vertices, mat4x4);
            NotifyChanged();
            needsRegen = true;
            for (int i = 0; i < Vertices.Count; i++)
            {
                Vertices[i].UpdatePoint();
            }

            int iFaceCount = Faces.Count;
            // Each iteration touches only its own face, so the outlines can be updated in
            // parallel.
            Parallel.For(0, iFaceCount, i =>  {
                Faces[i].UpdateOutline(mat4x4);
                Faces[i].ClearMatrices();
            }
                );
            NeedsRebuild = true;
            IsSeparated = true;
            shadingChanged = true;
            UpdateBounds();
            IsCached = true;

            // Transform is identity at this point, so the base call receives the saved applied
            // matrix.
            base.ApplyMatrix(appliedMatrix);
        }


        /// <summary>
        /// Goes through ApplyMatrix, so in lazy mode the move is only accumulated; t=(5,0,0) adds a
        /// translation of 5 along x.
        /// </summary>
        public override void Move(Point3D t)
        {
            sdMatrix mat = new sdMatrix();
            mat.SetIdentity();
            mat.Translate(t.x, t.y, t.z);
            ApplyMatrix(mat);
        }

        /// <summary>
        /// Goes straight through TransformByRatMatrix, so the translation takes effect at once even
        /// in lazy mode.
        /// </summary>
        internal void TranslateByRat(Point3DRat t)
        {
            sdMatrixRat mat = new sdMatrixRat();
            mat.SetIdentity();
            mat.Translate(t.x, t.y, t.z);
            TransformByRatMatrix(mat);
        }

        #endregion

        #region Draw routine

        /// <summary>
        /// Frozen solids draw nothing; otherwise the mesh is drawn in mode 1.
        /// </summary>
        void GouraudObject.DrawShadedObj(IRenderer render)
        {
            if (Frozen)
            {
                return;
            }
            DrawMesh(render, 1, false, false);
        }

        /// <summary>
        /// Clears the shading state and then re-offsets the vertices using the current EdgeAngle.
        /// </summary>
        internal void RebuildShading()
        {
            ClearState();
            OffsetVertices(EdgeAngle);
        }

        void GouraudObject.DrawGouroundObj(IRenderer render)
        {
            if (Frozen)
            {
                return;
            }
            // GlVersion must parse as a number under the invariant culture. Only a value equal to
            // exactly 1, such as "1" or "1.0", takes the per-triangle path; "1.1" goes to DrawMesh
            // mode 2.
            if (double.Parse(render.GlVersion, System.Globalization.CultureInfo.InvariantCulture) == 1)
            {
                for (int i = 0; i < Triangles.Count; i++)
                {
                    Triangle3d triangle = Triangles[i];
                    triangle.DrawNormalPolygon(render);
                }
                return;
            }
            DrawMesh(render, 2, false, false);
        }

        #endregion

        #region X copy

        /// <summary>
        /// Assumes the clone's lists are empty, because copies are matched to the source purely by
        /// position.
        /// </summary>
        internal void CopyInto(sd3dSolid clone)
        {
            int i;
            // Stamps each source element with its position, so CopyTo can resolve cross references
            // to the clone's element at the same index.
            for (i = 0; i < Vertices.Count; i++)
            {
                Vertices[i].SetId(i);
            }
            for (i = 0; i < Edges.Count; i++)
            {
                Edges[i].SetIndex(i);
            }
            for (i = 0; i < Faces.Count; i++)
            {
                Faces[i].SetPartIndex(i);
            }
            // Blank placeholders are created for every element before any CopyTo runs, so
            // references to later vertices, edges or faces already have a target.
            for (i = 0; i < Vertices.Count; i++)
            {
                sd3dVertex c = new sd3dVertex(0, clone);
                clone.Vertices.Add(c);
            }
            for (i = 0; i < Edges.Count; i++)
            {
                sd3dEdge c = new sd3dEdge(true);
                clone.Edges.Add(c);
            }
            for (i = 0; i < Faces.Count; i++)
            {
                sd3dFace c = new sd3dFace(true);
                clone.Faces.Add(c);
            }


            for (i = 0; i < clone.Vertices.Count; i++)
            {
                // A vertex whose copy throws is kept as a blank placeholder, and copying continues
                // with the next one.
                try
                {
                    Vertices[i].CopyTo(clone.Vertices[i]);
                }
                catch (Exception)
                {
                }
            }
            for (i = 0; i < clone.Edges.Count; i++)
            {
                Edges[i].CopyTo(clone.Edges[i], clone);
            }
            for (i = 0; i < clone.Faces.Count; i++)
            {
                // Ownership is set before CopyTo, and each hole gets a fresh face owned by the
                // clone.
                clone.Faces[i].OwnerSolid = clone;
                Faces[i].CopyTo(clone.Faces[i]);
                for (int j = 0; j < Faces[i].HoleList.Count; j++)
                {
                    sd3dFace hole = new sd3dFace();
                    hole.OwnerSolid = clone;
                    Faces[i].HoleList[j].CopyTo(hole);
                    clone.Faces[i].HoleList.Add(hole);
                }
                // Each display face is added before it is filled, so if CopyTo throws, the partly
                // copied entry stays and the rest of that face's display faces are skipped.
                try
                {
                    for (int j = 0; j < Faces[i].DisplayFaceList.Count; j++)
                    {
                        var t = new DisplayFaceCsRat();
                        t.OwnerSolid = clone;
                        clone.Faces[i].DisplayFaceList.Add(t);
                        Faces[i].DisplayFaceList[j].CopyTo(t);
                    }
                }
                catch (Exception)
                {
                }
            }
            // Copied after all CopyTo calls, so these two flags always match the source.
            for (i = 0; i < Vertices.Count; i++)
            {
                clone.Vertices[i].Intersect = Vertices[i].Intersect;
                clone.Vertices[i].IsFlagged = Vertices[i].IsFlagged;
            }
            // Copied through the properties, so enabling ShadedOn or GouraudOn on the clone also
            // raises its separation or shading flags.
            clone.ShadedOn = this.ShadedOn;
            clone.WireFrameOn = this.WireFrameOn;
            clone.GouraudOn = this.GouraudOn;

            // The clone inherits any pending lazy transform as its own copy of the matrix.
            clone.Transform = new sdMatrix(Transform.mat);
            try
            {
                if (AuxiliaryData != null)
                    clone.AuxiliaryData = AuxiliaryData.CloneNode();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Boundary edges are those that belong to exactly one face. With fewer than two, an empty
        /// polygon is returned; otherwise the chained loop is converted to 2D points and collinear
        /// points are removed.
        /// </summary>
        public norvoTia.sdGeometry.Polygon CreateBoundary()
        {
            norvoTia.sdGeometry.Polygon polygon = new norvoTia.sdGeometry.Polygon();

            Point3DRatList pointlist = new Point3DRatList();
            List<sd3dEdge> boundaryedgelist = new List<sd3dEdge>();
            for (int i = 0; i < EEdgeList.Count; i++)
            {
                if (EEdgeList[i].GetFaceCount() == 1)
                {
                    boundaryedgelist.Add(EEdgeList[i]);
                }
            }
            if (boundaryedgelist.Count < 2)
            {return polygon;}
            pointlist= ChainBoundaryEdges(boundaryedgelist);
            for (int i = 0; i < pointlist.Count; i++)
            {
                polygon.profile.Add(new Point2D( pointlist[i].To3D));
            }
            polygon.RemoveStraightRedundantPts();
            return polygon;
        }
        /// <summary>
        /// Same boundary extraction as CreateBoundary, but the profile keeps rational coordinates
        /// through To2DRat.
        /// </summary>
        internal norvoTia.sdGeometry.PolygonRat CreateBoundaryRat()
        {
            norvoTia.sdGeometry.PolygonRat polygon = new norvoTia.sdGeometry.PolygonRat();

            Point3DRatList pointlist = new Point3DRatList();
            List<sd3dEdge> boundaryedgelist = new List<sd3dEdge>();
            for (int i = 0; i < EEdgeList.Count; i++)
            {
                if (EEdgeList[i].GetFaceCount() == 1)
                {
                    boundaryedgelist.Add(EEdgeList[i]);
                }
            }
            if (boundaryedgelist.Count < 2)
            { return polygon; }
            pointlist = ChainBoundaryEdges(boundaryedgelist);
            for (int i = 0; i < pointlist.Count; i++)
            {
                polygon.profile.Add(pointlist[i].To2DRat);
            }
            polygon.RemoveStraightRedundantPts();
            return polygon;
        }
        /// <summary>
        /// Each edge becomes a rational segment between its first two vertices, and TraceLoop links
        /// these segments into an ordered point list.
        /// </summary>
        private Point3DRatList ChainBoundaryEdges(List<sd3dEdge> edgelist)
        {
            List<EdgeLinkNode> lines = new List<EdgeLinkNode>();

            for (int i = 0; i < edgelist.Count; i++)
            {
                lines.Add(new EdgeLinkNode(new Line3DRat(
                                        edgelist[i].PVertexList[0].rationalPoint,
                                        edgelist[i].PVertexList[1].rationalPoint
                        )));
            }
            return EdgeLinkNode.TraceLoop(lines);
        }
        #endregion
    }

    #endregion
}
