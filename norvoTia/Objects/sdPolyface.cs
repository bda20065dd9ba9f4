/*
 * Holds a mesh of four-index faces that point by signed 1-based index into a shared vertex list,
 * and turns it into OpenGL draw data, solids, binary files and DXF records. Builders such as
 * ExtrudePolygon, AddSphere, AddRevolvedSurface and BuildGridFaces add vertices first and then
 * faces through AddFace, which parents each face and sets needsRegen; triangles are stored as
 * four-index faces with one corner repeated. Drawing runs through DrawMode, which rebuilds the
 * per-corner position, wire and index buffers when buffersDirty is set and recomputes flat or
 * smooth normals when ShadeDirty or GouraudDirty is set; vertex edits, transforms and
 * FinishGeometry raise those flags. A renderer whose GlVersion parses to 1 takes a per-face path
 * over visibleFaces, which DrawWithAssign fills, instead of the mesh buffers. Serialize and
 * Deserialize share a versioned layout, and AssignId reserves the handle range that WriteDxfBody
 * numbers its records from.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using norvoTia.sdGeometry;
using norvoTia.Interface;
using norvoTia.External.Rendering;
using OpenGl;
using norvoTia.Objects.Solid;
using norvoTia.SymbolTable;
using norvoTia.MeshIndex;
using norvoTia.Professional.Shader;
using System.Runtime.InteropServices;
using OffsetTools;

namespace norvoTia.Objects
{
    /// <summary>
    /// The license provider attribute pairs with the static constructor at the end of the class,
    /// whose LicenseManager.Validate call checks this type once before any instance or static
    /// member is used.
    /// </summary>
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    [Serializable()]
    public class sdPolyface : sdBaseSurface, IRegenAll, IShadingstatus, ILit, Drawing2.GouraudObject, Normals.IShadedMesh
    {
        /// <summary>
        /// Backing field for UseVertexColor; Clone copies it to the new polyface directly instead
        /// of going through the property, so cloning does not force a color buffer rebuild.
        /// </summary>
        internal bool VertexColorFlag;
        /// <summary>
        /// Set whenever the vertex color choice changes; DrawMode rebuilds ColorBuffer and clears
        /// this flag only when MeshData.UseVertexColor is on and the call's code argument is false.
        /// </summary>
        internal bool inicializar_bufferColor;
        /// <summary>
        /// Marks the flat normals in NormalBuffer as stale; DrawMode mode 1 calls
        /// ComputeFlatNormals once and clears it, so repeated draws of an unchanged mesh skip the
        /// normal pass.
        /// </summary>
        internal bool ShadeDirty;
        /// <summary>
        /// Marks the smooth normals as stale; DrawMode mode 2 calls ComputeSmoothNormals once and
        /// clears it, mirroring ShadeDirty for the Gouraud path.
        /// </summary>
        internal bool GouraudDirty;
        /// <summary>
        /// Static, so one counter is shared by every polyface; OnSelected increments it on each
        /// selection of any instance.
        /// </summary>
        internal static int ChangeCounter;
        internal float[] DefaultColor;
        /// <summary>
        /// Minus one means no texture has been assigned; GenerateTexture and
        /// GenerateTextureWrapping set it from the texture item's ID.
        /// </summary>
        internal int TextureId;
        internal bool ConvexHint;
        /// <summary>
        /// Four zero-based vertex indices per face when built by BuildFaceBuffers or
        /// BuildVertexBuffers, six per face (two triangles) when built by BuildVertexArrays.
        /// </summary>
        internal int[] IndexBuffer;
        internal double[] DoubleBuffer;
        internal double TextureScale;
        internal string TexturePath;
        /// <summary>
        /// Backing field for SphereMap; ReadVersion3 writes it directly so loading does not trigger
        /// the normal recomputation the property setter runs.
        /// </summary>
        private bool sphere_map;
        private bool show_reflection;
        /// <summary>
        /// Wrapper created with this polyface and handed to every renderer draw and bind call; it
        /// also carries the texture on/off, texture ID, vertex color and cube map flags.
        /// </summary>
        internal App.Rendering.Wrappers.MeshWrapper MeshData;
        internal norvoTia.sdGeometry.sdMatrix TextureMatrix;
        /// <summary>
        /// Only reachable through GetExtraIndices and SetExtraIndices; the getter returns the live
        /// list, so callers can change it in place.
        /// </summary>
        private System.Collections.Generic.List<int> nortexRef;
        /// <summary>
        /// When true, DrawMode may replace a mesh that appears too small on screen with a single
        /// point; the constructor turns it on.
        /// </summary>
        internal bool PointFallback;
        internal System.Collections.Generic.List<norvoTia.MeshIndex.Face3d> faces;
        internal int PendingCount;
        /// <summary>
        /// Pairs of zero-based vertex indices, one pair per wire edge whose starting face index is
        /// non-negative; trimmed to the exact count after each rebuild.
        /// </summary>
        internal uint[] WireIndices;
        /// <summary>
        /// Allocated with four slots per face by the buffer builders; the shown code does not write
        /// to it.
        /// </summary>
        internal bool[] FaceFlags;
        /// <summary>
        /// Three floats per face corner when built by BuildFaceBuffers, or three per shared vertex
        /// when built by BuildVertexArrays; DrawShaderPass pins this array for glDrawArrays.
        /// </summary>
        internal float[] VertexPositions;
        /// <summary>
        /// Three floats per face corner in the same face and corner order as VertexPositions from
        /// BuildFaceBuffers, so position n and normal n describe the same corner.
        /// </summary>
        internal float[] NormalBuffer;
        /// <summary>
        /// Four floats (red, green, blue, alpha) per face corner; built on demand by
        /// BuildColorBuffer.
        /// </summary>
        internal float[] ColorBuffer;
        /// <summary>
        /// Two floats (u, v) per face corner, eight per face, packed by ApplyTextureSize and
        /// BuildTextureCoords.
        /// </summary>
        internal float[] TexCoordBuffer;
        /// <summary>
        /// Number of corners written to VertexPositions; DrawShaderPass passes it as the vertex
        /// count to glDrawArrays.
        /// </summary>
        internal int VertexDrawCount;
        internal int Revision;
        internal bool BuffersReady;
        /// <summary>
        /// Three offsets that FinishGeometry zeroes; BuildVertexBuffers resets only the first
        /// before binding.
        /// </summary>
        internal int[] BindOffsets;
        /// <summary>
        /// Faces drawn by the GlVersion 1 per-face path; DrawWithAssign refills it either with
        /// every face or with only the faces inside the view frustum.
        /// </summary>
        private System.Collections.ArrayList visibleFaces;
        /// <summary>
        /// RenderGeometry draws a single point at the center of each entry; DrawWithAssign and
        /// Dispose clear it.
        /// </summary>
        private System.Collections.ArrayList pointFaces;
        /// <summary>
        /// Chooses, in the depth pass of DrawShaderPass, between the view's MVP matrix and its
        /// dedicated depth matrix.
        /// </summary>
        private bool useLightMatrix;
        private float lightingScale;
        /// <summary>
        /// Set by edits that move vertices or transform the mesh; DrawMode and DrawForShadow call
        /// EnsureBuffers and clear it before drawing.
        /// </summary>
        internal bool buffersDirty;

        public bool SphereMap
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                // The setter stores the flag and then recomputes smooth normals for the whole
                // mesh, whether or not Gouraud shading is on, so each assignment costs a full
                // normal pass.
                sphere_map = value;

                ComputeSmoothNormals();
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return sphere_map;
            }
        }
        public norvoTia.sdGeometry.sdMatrix TextureMat
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return TextureMatrix;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal System.Collections.Generic.List<int> GetExtraIndices()
        {
            return nortexRef;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void SetExtraIndices(System.Collections.Generic.List<int> value)
        {
            nortexRef = value;
        }
        public bool CubeMapReflection
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // No field of this class holds this flag; it lives on MeshData, which is why
                // Serialize and ReadVersion3 go through the property.
                return MeshData.CubeMapReflection;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                MeshData.CubeMapReflection = value;
            }
        }
        public bool UseVertexColor
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return VertexColorFlag;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                // Setting the flag also raises inicializar_bufferColor so the next DrawMode call
                // with code false rebuilds ColorBuffer from the current line color.
                VertexColorFlag = value;
                inicializar_bufferColor = true;
            }
        }
        public bool ShowReflection
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return show_reflection;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                show_reflection = value;
            }
        }
        public bool ShadedOn
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // Flat shading is stored in the base class's IsFilled flag rather than a field of
                // its own, so code reading IsFilled sees the same value.
                return IsFilled;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                // Turning shading on marks flat normals stale; turning it off leaves the flag as
                // it was, so normals are recomputed on the first shaded draw afterwards.
                IsFilled = value;
                if (value)
                    ShadeDirty = true;
            }
        }

        public bool GouraudOn
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // Gouraud shading is stored in the base class's IsClosed flag; enabling it marks
                // the smooth normals stale in the same way ShadedOn does for flat normals.
                return IsClosed;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                IsClosed = value;
                if (value)
                    GouraudDirty = true;
            }
        }
        public bool WireFrameOn
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // Wireframe display is stored in the base class's IsVisible flag.
                return IsVisible;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                IsVisible = value;
            }
        }
        public double TextureSize
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return TextureScale;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                // The scale is stored first and then ApplyTextureSize recomputes every face's
                // texture coordinates and, when texturing is on, repacks TexCoordBuffer.
                TextureScale = value;
                ApplyTextureSize(value);

            }
        }
        public System.Collections.Generic.List<norvoTia.MeshIndex.Face3d> FaceList
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return faces;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                // Replacing the list does not call SetParentSurface or RegisterWithVertices on the
                // new faces and does not set needsRegen, unlike AddFace.
                faces = value;
            }
        }
        //'/default contruction
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public sdPolyface()
        {
            // Both dirty flags and the color flag start raised so the first draw builds the color
            // buffer and computes normals before using them.
            inicializar_bufferColor = true;
            ShadeDirty = true;

            GouraudDirty = true;
            // Four zeroed floats, one slot per RGBA channel.
            DefaultColor = new float[4];
            TextureScale = 10.0;
            TexturePath = "";
            TextureMatrix = new sdGeometry.sdMatrix();
            nortexRef = new System.Collections.Generic.List<int>();
            // New polyfaces may collapse to a single point when too small on screen; see DrawMode.
            PointFallback = true;
            faces = new System.Collections.Generic.List<norvoTia.MeshIndex.Face3d>();
            // Three offset slots, reset by FinishGeometry.
            BindOffsets = new int[3];
            visibleFaces = new System.Collections.ArrayList();
            pointFaces = new System.Collections.ArrayList();
            // Buffers start dirty so the first DrawMode or DrawForShadow call builds them.
            lightingScale = 0.4f;
            buffersDirty = true;
            // TextureScale ends at 50 because this later assignment replaces the 10.0 set above.
            TextureScale = 50;
            ConvexHint = false;
            // Minus one means no texture until GenerateTexture or GenerateTextureWrapping assigns
            // one.
            TextureId = -1;
            VertexList = new Point3DList();
            // The wrapper is created after the vertex list so it can be bound to this fully
            // initialized polyface; TextureMat then starts as identity.
            MeshData = new App.Rendering.Wrappers.MeshWrapper(this);
            TextureMat.SetIdentity();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal bool HasCubeMapTexture()
        {
            // The texture is looked up by its path in the document's texture manager; an empty or
            // unknown path yields null and the method reports false.
            sdTextureItem txtId = document.TextureMng.Find(TexturePath);
            if (txtId != null)
            {
                if (txtId.IsCubeMap)
                    return true;
            }
            return false;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal override void CollectVertexPoints(Point3D[] vLine, System.Collections.Generic.List<Point3D> pts)
        {
            // Each face is tested against the ray from vLine[0] through vLine[1]; every face the
            // intersection routine reports as hit (return value 1) adds its hit point, so a ray
            // crossing several faces adds several points in face order.
            for (int i = 0; i < FaceList.Count; i++)
            {
                Point3D pt_c;
                pt_c = default(Point3D);
                int back = sdMath.intersect_RayTriangle(vLine[0], vLine[1], FaceList[i].GetVertexPoints(), ref pt_c);
                if (back == 1)
                {
                    pts.Add(pt_c);
                }

            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void Normals.IShadedMesh.DrawShadedObj(IRenderer render) { ((Drawing2.GouraudObject)this).DrawShadedObj(render); }

        /// <summary>
        /// Draws only the filled mesh, never the wireframe; ShadedOn wins over GouraudOn when both
        /// are set, so flat mode 1 is chosen before smooth mode 2.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void Drawing2.GouraudObject.DrawShadedObj(IRenderer render)
        {

            if (ShadedOn || GouraudOn)
            {
                // The unlit color is set from the line color before either lit pass, so both modes
                // share the same base color.
                render.NoLightColor(LineColor._colorOgl);
            }
            if (ShadedOn)
            {
                render.EnableLight();

                DrawMode(render, 1, false, false);
            }
            else if (GouraudOn)
            {
                render.EnableLight();
                DrawMode(render, 2, false, false);
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal override void DrawColored(bool color)
        {
            // Draws through the document's active renderer; the color argument is inverted into
            // DrawMode's code flag, so a colored draw passes code false.
            IRenderer render = document.ActiveRenderer;

            if (ShadedOn || GouraudOn)
            {
                // Material color is only needed when a filled mode is on; a pure wireframe skips
                // it.
                SetMaterialColor(render);
            }

            if (ShadedOn)
            {
                render.EnableLight();
                DrawShadedFaces(render, !color);
            }
            else if (GouraudOn)
            {
                render.EnableLight();
                DrawGouraudFaces(render, !color);
            }

            // The wireframe goes on top of the filled faces, drawn through DrawWireEx, which turns
            // the lines black over opaque shading.
            if (WireFrameOn)
            {
                ((Drawing2.GouraudObject)this).DrawWireEx(render);

            }

            ApplyLineWidth();
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void ApplyMatrix(norvoTia.sdGeometry.sdMatrix matrix)
        {
            // The vertex objects, the OCS points and the cached linetype segments are all
            // transformed by the same matrix so the dashed pattern stays on the moved faces
            // without a NotifyChanged call.
            TransformPoints(Vertices, matrix.mat);

            matrix.TransFormPts(ocsPoints);
            // Positions in the GPU buffers are now out of date, so the next draw rebuilds them;
            // normals are not marked stale here.
            this.buffersDirty = true;
            if (lineStartPoints != null)
            {
                matrix.TransFormPts(lineStartPoints);
            }
            if (lineEndPoints != null)
            {
                matrix.TransFormPts(lineEndPoints);
            }

            needsRegen = true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void AddFace(norvoTia.MeshIndex.Face3d face)
        {
            // The face is appended before it is parented and registered with its vertices, so
            // FaceList order is the order faces are added; needsRegen is raised for the base
            // class's regeneration logic.
            FaceList.Add(face);
            face.SetParentSurface(this);
            face.RegisterWithVertices();
            needsRegen = true;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void AddFaces(System.Collections.Generic.List<norvoTia.MeshIndex.Face3d> faces)
        {
            // Each face goes through AddFace so every one is parented and registered; the list
            // passed in is not kept.
            for (int i = 0; i < faces.Count; i++)
            {
                AddFace(faces[i]);
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void SetWindowVertex(int vertexNum, Point2D pt0)
        {
            // The base class moves the vertex from window coordinates; then all three caches are
            // marked stale and Regen runs at once, unlike OffsetVertex, which only calls
            // NotifyChanged.
            base.SetWindowVertex(vertexNum, pt0);
            this.buffersDirty = true;

            ShadeDirty = true;
            GouraudDirty = true;


            Regen();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void SetWorldVertex(int vertexNum, Point3D point)
        {
            // Same sequence as SetWindowVertex, for a point given in world coordinates.
            base.SetWorldVertex(vertexNum, point);

            this.buffersDirty = true;

            ShadeDirty = true;
            GouraudDirty = true;


            Regen();
        }

        //'////cloning function
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override sdBase Clone()
        {

            // A fresh polyface gets the base state through CloneInto, then its vertex list is
            // emptied and rebuilt so each vertex is a new sdVertex owned by the clone rather than
            // shared with this one.
            sdPolyface result = new sdPolyface();

            CloneInto(result);



            result.VertexList.Clear();

            int vcount = VertexList.Count;
            for (int i = 0; i < vcount; i++)
            {
                // Each new vertex is built from the point at the same index and takes the original
                // vertex's colour, so index i still refers to the same position in both meshes.
                norvoTia.MeshIndex.sdVertex v_v = new norvoTia.MeshIndex.sdVertex(VertexList[i], result);
                norvoTia.MeshIndex.sdVertex v_orig = Vertices[i];
                v_v.Colour = v_orig.Colour;
                result.Vertices.Add(v_v);
            }




            //'//copy the FaceList to the new object
            result.VertexColorFlag = VertexColorFlag;
            for (int i = 0; i < FaceList.Count; i++)
            {
                norvoTia.MeshIndex.Face3d f = FaceList[i];
                // Faces are cloned with this polyface passed in, then AddFace re-parents each copy
                // to the clone and registers it with the clone's vertices.
                result.AddFace(f.CloneForSurface(this));
            }

            // Bounds are refreshed once after all vertices and faces exist.
            result.UpdateBounds();

            return result;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void RecomputeFaceNormal()
        {
            //'//recompute the normal
            for (int i = 0; i < FaceList.Count; i++)
            {
                norvoTia.MeshIndex.Face3d face = FaceList[i];
                // Each face recomputes its plane from its vertex indices.
                face.UpdatePlaneFromIndex();
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void reComputeNormVertex()
        {
            for (int i = 0; i < Vertices.Count; i++)
            {
                // Each vertex recomputes its offset data using EdgeAngle, the threshold
                // ComputeSmoothNormals also uses when it matches face normals to normal groups.
                Vertices[i].UpdateOffset(EdgeAngle);
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void Normals.IShadedMesh.ReComputeFaceAndVertexNormal()
        {
            // Face planes are refreshed before vertex offsets; ComputeSmoothNormals, ReadVersion1
            // and RegenAll all call this pair before reading per-vertex normal groups.
            RecomputeFaceNormal();
            reComputeNormVertex();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal override FrustumCulling.FrustumCullShape CreateCullInfo()
        {
            FrustumCulling.FrustumCullShape ctr;
            ctr = new FrustumCulling.FrustumCullShape();
            for (int i = 0; i < FaceList.Count; i++)
            {
                int[] Rid = FaceList[i].RealIndex;
                for (int j = 0; j < Rid.Length; j++)
                {
                    ctr.Lines.Add(new CullingLines.LineItem(VertexList[Rid[j]], VertexList[Rid[(j + 1) % Rid.Length]]));
                }
            }
            return ctr;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void Drawing2.GouraudObject.DrawWireEx(IRenderer render)
        {

            // With a wireframe over fully opaque shading (Transparency 255), lines are drawn black
            // so they stay visible against lit faces; a transparent mesh or a pure wireframe uses
            // the object's normal draw colors.
            if (WireFrameOn && (ShadedOn || GouraudOn)
                && Transparency == 255)
            {

                render.Set2DColor(new float[] { 0, 0, 0, 1 });
                // Widths below 1.5 are left at the renderer's current width; wider pens are
                // applied and then reset to 1 afterwards so later objects are not drawn thick.
                if (PenWidth >= 1.5)
                    render.SetLineWidth(PenWidth);
                DrawWireframe();
                if (PenWidth >= 1.5)
                    render.SetLineWidth(1);
            }
            else if (WireFrameOn)
            {
                SetDrawColors(render);
                DrawWireframe();
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal override void DrawGrip(IRenderer render, float size)
        {
            // Grips are the mesh vertices, drawn by the renderer from MeshData at the requested
            // size.
            render.DrawMeshPoints(MeshData, size);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal override void CollectPointArray(ref Point3D[] Allpts)
        {
            // When the vertex list has no backing array, Allpts is left as the caller passed it;
            // otherwise it is replaced by a new array of exactly Count points, not the array's
            // full capacity.
            if (VertexList._array != null)
            {
                Allpts = new Point3D[VertexList.Count];

                Array.Copy(VertexList._array, 0, Allpts, 0, VertexList.Count);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal override void OffsetVertex(int vertexNum, Point3D vec)
        {
            norvoTia.MeshIndex.sdVertex ver_move = Vertices[vertexNum];
            // RootVertex records the vertex being moved so that Draw and DrawBody, in vertex edit
            // drag mode, draw just that vertex.
            RootVertex = ver_move;
            base.OffsetVertex(vertexNum, vec);


            this.buffersDirty = true;
            ShadeDirty = true;
            GouraudDirty = true;


            // NotifyChanged rebuilds the cached dashed linetype segments from the moved vertices.
            NotifyChanged();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal override void MoveVertexWindow(int vertexNum, Point2D pt0, Point2D pt1)
        {
            norvoTia.MeshIndex.sdVertex ver_move = Vertices[vertexNum];
            // Same bookkeeping as OffsetVertex for a move given as two window points.
            RootVertex = ver_move;
            base.MoveVertexWindow(vertexNum, pt0, pt1);


            this.buffersDirty = true;
            ShadeDirty = true;
            GouraudDirty = true;


            NotifyChanged();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal override void OnSelected()
        {
            // Counts selections across all polyfaces, since the counter is static.
            ChangeCounter += 1;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Dispose(bool disposing)
        {
            // The CPU-side draw arrays are dropped so their memory can be reclaimed; the face loop
            // below releases each face's own resources before the list is cleared.
            IndexBuffer = null;
            DoubleBuffer = null;
            WireIndices = null;
            FaceFlags = null;
            TexCoordBuffer = null;
            VertexPositions = null;
            NormalBuffer = null;

            if (visibleFaces != null)
            {
                visibleFaces.Clear();
            }
            visibleFaces = null;
            if (pointFaces != null)
            {
                pointFaces.Clear();
            }
            pointFaces = null;
            if (faces != null)
            {
                for (int i = 0; i < faces.Count; i++)
                {
                    norvoTia.MeshIndex.Face3d face = faces[i];
                    face.ReleaseResources();
                    face = null;
                }
                faces.Clear();
                faces = null;
            }
            // The base class runs last, after this class's state is gone.
            base.Dispose(disposing);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal override void BeginCopyMotion(int vertexNum)
        {
            // Copy motion starts by emptying the document's object list and then rebuilding a
            // preview: one temporary line for each edge at the chosen vertex, plus one line from
            // that vertex to vertex 0, before this polyface is added back to the list.
            document.Objects.Clear();
            editEntities = new System.Collections.Generic.List<sdBase>();
            editVertexIndices = new System.Collections.Generic.List<int>();
            motionState = new SelectionTools.SelectionContext(Document);
            // The screen point starts at x 10000 so the preview begins far away until the first
            // motion update.
            motionState.ScreenPoint.x = 10000;// 'SHOW FAR AWAY
            motionState.Index = vertexNum;

            ArrayList ar = Vertices[vertexNum].GetEdges();

            for (int i = 0; i < ar.Count; i++)
            {
                var line = ar[i] as norvoTia.sdGeometry.Line3D;
                sdLine l = document.CreateLine(line.Start, line.End);
                editEntities.Add(l);
                // Each preview line gets 1 in editVertexIndices, so all of them are edited through
                // the same endpoint index.
                editVertexIndices.Add(1);
            }
            sdLine tr = document.CreateLine(VertexList[vertexNum], VertexList[0]);
            editEntities.Add(tr);
            editVertexIndices.Add(1);
            // The edge list returned by the vertex is cleared once its lines have been copied into
            // preview entities.
            ar.Clear();

            document.Objects.Add(this);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal override void UpdateCopyMotion(Point2D pt0)
        {
            // After the base class moves the preview, the GPU buffers are flagged for rebuild on
            // the next draw.
            base.UpdateCopyMotion(pt0);
            buffersDirty = true;


        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal override void CommitCopyPoint(Point3D pt0)
        {
            // Same as UpdateCopyMotion for the final committed point.
            base.CommitCopyPoint(pt0);
            buffersDirty = true;
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void reflexionRender(IRenderer render, Point3D camarapos, double[] MPlanar)
        {
            // Draws a mirror image of the mesh below the ground plane: the stack is pushed, a
            // scale of -1 in z about a point at ground height under the camera is applied, then
            // MPlanar, and the stack is popped after drawing.
            render.PushMatrix();

            norvoTia.sdGeometry.sdMatrix m = new norvoTia.sdGeometry.sdMatrix();

            m.SetIdentity();
            // Scaling z by -1 about a point at ground height maps height h + d to h - d; with
            // ground at 0, a vertex at z 5 is drawn at z -5.
            m.Scale(1, 1, -1, new norvoTia.sdGeometry.Point3D(camarapos.x, camarapos.y, Document.Ground.Height));

            double[] ma = new double[16];

            // The 4x4 matrix is flattened into 16 values in the order MultMatrix16 expects.
            norvoTia.sdGeometry.sdMatrix.Past4x4to16MatrixOpenGL(m.mat, ma);
            render.MultMatrix16(ma);

            render.MultMatrix16(MPlanar);

            render.EnableLight();
            render.EnableLight();
            SetMaterialColor(render);

            ((Drawing2.GouraudObject)this).DrawShadedObj(render);
            render.DisableLight();

            render.PopMatrix();
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void Drawing2.GouraudObject.DrawReflection(IRenderer render)
        {

            // Reflection is drawn only when ShowReflection is on; the mirror is taken about the
            // object's middlePoint at ground height, and face culling is on only while the
            // mirrored mesh is drawn.
            if (show_reflection)
            {
                render.PushMatrix();


                norvoTia.sdGeometry.sdMatrix m = new norvoTia.sdGeometry.sdMatrix();

                m.SetIdentity();
                m.Scale(1, 1, -1, new norvoTia.sdGeometry.Point3D(middlePoint.x, middlePoint.y, Document.Ground.Height));

                double[] ma = new double[16];

                norvoTia.sdGeometry.sdMatrix.Past4x4to16MatrixOpenGL(m.mat, ma);
                render.MultMatrix16(ma);
                render.EnableLight();
                SetMaterialColor(render);
                render.CullFace(true);
                ((Drawing2.GouraudObject)this).DrawShadedObj(render);

                render.CullFace(false);
                render.PopMatrix();
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void Drawing2.GouraudObject.DrawShadowStencil(IRenderer render)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void shadowRender(IRenderer render, Point3D camarapos, double[] MPlanar, List<int> planeRefl)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void DrawShadowOffsets(IRenderer render, double[,] baseMatrix)
        {
            // Draws the mesh four times for the shadow pass, each time with the base matrix
            // shifted by 4 units along +x, -x, +y or -y.
            norvoTia.sdGeometry.sdMatrix shifted = new norvoTia.sdGeometry.sdMatrix();
            float[] mvp = new float[16];
            double[] values = new double[16];
            double offset = 4d;
            double[][] shifts = new double[][]
            {
                new double[] { offset, 0d },
                new double[] { -offset, 0d },
                new double[] { 0d, offset },
                new double[] { 0d, -offset }
            };

            foreach (double[] shift in shifts)
            {
                // The base matrix is flattened and read back into shifted on every pass, so each
                // shift starts from baseMatrix instead of adding to the previous one.
                norvoTia.sdGeometry.sdMatrix.Past4x4to16Matrix(baseMatrix, values);
                shifted.SetIdentity();
                norvoTia.sdGeometry.sdMatrix.PastOpenGL16to4x4Matrix(values, shifted.mat);
                shifted.Translate(shift[0], shift[1], 0d);
                norvoTia.sdGeometry.sdMatrix.Past4x4to16MatrixOpenGL(shifted.mat, values);
                // The uniform takes single-precision floats, so the 16 doubles are narrowed one by
                // one.
                for (int k = 0; k < 16; k++)
                {
                    mvp[k] = (float)values[k];
                }
                render.glUniformMatrix4fvARB(render.DepthShadersEx.ObjectMvpIndex, 1, mvp);
                DrawForShadow(render);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void DrawShaderPass()
        {
            // ColorBuffer is built lazily the first time a shader pass needs it; VertexPositions
            // and NormalBuffer must already exist, which DrawMode and the normal methods arrange.
            if (ColorBuffer == null)
            {
                BuildColorBuffer();
            }

            // document.retryCount selects the pass: 1 draws depth with positions only, 2 draws the
            // shadow pass, any other value runs the normal shader with positions, normals, colors
            // and the light position.
            if (document.retryCount == 1)
            {
                ShaderDepth depthShader = document.depthShader;
                depthShader.UseProgram();
                OpenGl.Gl.glEnableVertexAttribArrayARB(0);
                // The position array is pinned so the garbage collector cannot move it while
                // OpenGL reads it as a client-side array during glDrawArrays; the handle is freed
                // only after the attribute array is disabled.
                GCHandle positions = GCHandle.Alloc(VertexPositions, GCHandleType.Pinned);
                OpenGl.Gl.glVertexAttribPointerARB(0, 3, 5126, 0, 0, positions.AddrOfPinnedObject());
                // useLightMatrix chooses the view's MVP matrix instead of its depth matrix for the
                // depth pass.
                if (useLightMatrix)
                {
                    OpenGl.Gl.glUniformMatrix4fvARB(depthShader.depthMatrixID, 1, 0, document.ActiveView.GetMvpMatrix());
                }
                else
                {
                    OpenGl.Gl.glUniformMatrix4fvARB(depthShader.depthMatrixID, 1, 0, document.ActiveView.DepthMatrix);
                }
                // Draws VertexDrawCount corners straight from the unindexed, per-corner layout
                // BuildFaceBuffers produced.
                OpenGl.Gl.glDrawArrays(7, 0, VertexDrawCount);
                OpenGl.Gl.glDisableVertexAttribArrayARB(0);
                positions.Free();
                depthShader.Disable();
                return;
            }

            if (document.retryCount == 2)
            {
                ShaderShadow shadowShader = document.shadowShader;
                OpenGl.Gl.glEnableVertexAttribArrayARB(0);
                GCHandle positions = GCHandle.Alloc(VertexPositions, GCHandleType.Pinned);
                OpenGl.Gl.glVertexAttribPointerARB(0, 3, 5126, 0, 0, positions.AddrOfPinnedObject());
                // The shadow pass uploads both the MVP matrix and the depth bias matrix before
                // drawing.
                OpenGl.Gl.glUniformMatrix4fvARB(shadowShader.MvpUniformId, 1, 0, document.ActiveView.GetMvpMatrix());
                OpenGl.Gl.glUniformMatrix4fvARB(shadowShader.DepthBiasID, 1, 0, document.ActiveView.DepthBiasMatrix);
                OpenGl.Gl.glDrawArrays(7, 0, VertexDrawCount);
                OpenGl.Gl.glDisableVertexAttribArrayARB(0);
                positions.Free();
                return;
            }

            ShaderNormal normalShader = document.normalShader;
            normalShader.UseProgram();
            OpenGl.Gl.glEnableVertexAttribArray(normalShader.mPositionHandle);
            // Positions, normals and colors are each pinned for the draw, since all three are read
            // as client arrays; attribute sizes 3, 3 and 4 match the float counts per corner in
            // those buffers.
            GCHandle vertexHandle = GCHandle.Alloc(VertexPositions, GCHandleType.Pinned);
            OpenGl.Gl.glVertexAttribPointer(normalShader.mPositionHandle, 3, 5126, 0, 0, vertexHandle.AddrOfPinnedObject());
            OpenGl.Gl.glEnableVertexAttribArray(normalShader.mPositionHandle);
            OpenGl.Gl.glUniformMatrix4fv(normalShader.mMVPMatrixHandle, 1, 0, document.ActiveView.GetMvpMatrix());

            GCHandle normalHandle = GCHandle.Alloc(NormalBuffer, GCHandleType.Pinned);
            OpenGl.Gl.glVertexAttribPointer(normalShader.mNormalHandle, 3, 5126, 0, 0, normalHandle.AddrOfPinnedObject());
            OpenGl.Gl.glEnableVertexAttribArray(normalShader.mNormalHandle);

            GCHandle colorHandle = GCHandle.Alloc(ColorBuffer, GCHandleType.Pinned);
            OpenGl.Gl.glVertexAttribPointer(normalShader.mColorHandle, 4, 5126, 0, 0, colorHandle.AddrOfPinnedObject());
            OpenGl.Gl.glEnableVertexAttribArray(normalShader.mColorHandle);

            OpenGl.Gl.glUniformMatrix4fv(normalShader.mMVPMatrixHandleNormal, 1, 0, document.ActiveView.GetMvpMatrix());
            // The first light's position is sent as three single-precision floats.
            Point3D lightPos = document.Light1.GetLightPos();
            OpenGl.Gl.glUniform3f(normalShader.mLightPosHandle, (float)lightPos.x, (float)lightPos.y, (float)lightPos.z);
            OpenGl.Gl.glDrawArrays(7, 0, VertexDrawCount);
            OpenGl.Gl.glDisableVertexAttribArray(normalShader.mPositionHandle);
            OpenGl.Gl.glDisableVertexAttribArray(normalShader.mNormalHandle);
            OpenGl.Gl.glDisableVertexAttribArray(normalShader.mColorHandle);
            // Handles are freed after the draw and after the attribute arrays are disabled, never
            // before.
            vertexHandle.Free();
            normalHandle.Free();
            colorHandle.Free();
            normalShader.Disable();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void Drawing2.GouraudObject.DrawShadow(IRenderer render)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void DrawForShadow(IRenderer render)
        {
            // Buffers are rebuilt before a shadow draw if any edit left them stale.
            if (buffersDirty)
            {
                EnsureBuffers(render);
                buffersDirty = false;
            }
            // Filled meshes cast shadows through the shaded mesh call; a pure wireframe draws its
            // wire mesh instead.
            if (GouraudOn || ShadedOn)
            {
                render.DrawShadeMesh(MeshData, true);
                return;
            }
            render.DrawWireMesh(MeshData);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void TriangulateRegion(bool reverse, Polygons holes, System.Collections.Generic.List<Point2D> outline, int[] vertexMap)
        {
            // The point count is the outline plus every hole ring; points are laid out outline
            // first, then each hole in order, and vertexMap must follow that same order.
            int pointCount = outline.Count;
            if (holes != null)
            {
                for (int i = 0; i < holes.Count; i++)
                {
                    pointCount += holes[i].profile.Count;
                }
            }

            // Coordinates are packed as x, y pairs; outline points take the first slots.
            double[] coords = new double[pointCount * 2];
            int pos = 0;
            for (int i = 0; i < outline.Count; i++)
            {
                coords[pos++] = outline[i].x;
                coords[pos++] = outline[i].y;
            }
            if (holes != null)
            {
                for (int i = 0; i < holes.Count; i++)
                {
                    for (int j = 0; j < holes[i].profile.Count; j++)
                    {
                        Point2D pt = holes[i].profile[j];
                        coords[pos++] = pt.x;
                        coords[pos++] = pt.y;
                    }
                }
            }

            // One segment per point, since every ring is closed: an outline of 4 points and one
            // hole of 3 give segments (0,1),(1,2),(2,3),(3,0),(4,5),(5,6),(6,4).
            int segmentCount = pointCount;
            int[] segments = new int[segmentCount * 2];
            pos = 0;
            int current = 0;
            for (int i = 0; i < outline.Count - 1; i++)
            {
                segments[pos++] = i;
                segments[pos++] = i + 1;
                current++;
            }
            // The outline's closing segment joins its last point back to point 0.
            segments[pos++] = outline.Count - 1;
            segments[pos++] = 0;
            current++;

            if (holes != null)
            {
                for (int i = 0; i < holes.Count; i++)
                {
                    // first remembers each hole's starting index so its closing segment returns to
                    // it rather than to the outline.
                    int first = current;
                    for (int j = 0; j < holes[i].profile.Count - 1; j++)
                    {
                        segments[pos++] = current;
                        segments[pos++] = current + 1;
                        current++;
                    }
                    segments[pos++] = current;
                    segments[pos++] = first;
                    current++;
                }
            }

            int holeCount;
            double[] holeCenters = null;
            if (holes != null)
            {
                pos = 0;
                holeCount = holes.Count;
                holeCenters = new double[holes.Count * 2];
                for (int i = 0; i < holes.Count; i++)
                {
                    // Each hole is marked by its centroid, a seed point the triangulator uses to
                    // leave that region empty.
                    holeCenters[pos++] = holes[i].Centroid.x;
                    holeCenters[pos++] = holes[i].Centroid.y;
                }
            }
            else
            {
                holeCount = 0;
            }

            // Coordinates are rounded to 8 decimal places before meshing.
            for (int i = 0; i < pointCount * 2; i++)
            {
                coords[i] = Math.Round(coords[i], 8);
            }

            TriangleNet.Mesh mesh = new TriangleNet.Mesh();
            TriangleNet.Geometry.IPolygon polygon = new TriangleNet.Geometry.Polygon();
            for (int i = 0; i < pointCount * 2; i += 2)
            {
                polygon.Points.Add(new TriangleNet.Geometry.Vertex(coords[i], coords[i + 1]));
            }
            for (int i = 0; i < holeCount * 2; i += 2)
            {
                polygon.Holes.Add(new TriangleNet.Geometry.Point(holeCenters[i], holeCenters[i + 1]));
            }
            for (int i = 0; i < segmentCount * 2; i += 2)
            {
                polygon.Segments.Add(new TriangleNet.Geometry.Edge(segments[i], segments[i + 1]));
            }

            try
            {
                TriangleNet.Meshing.ConstraintOptions constraints = new TriangleNet.Meshing.ConstraintOptions();
                global::Meshing.Quality.QualityOptions quality = new global::Meshing.Quality.QualityOptions(false, 0);
                // Segment splitting 2 is passed to the triangulator's constraint options together
                // with quality options built from false and 0.
                constraints.SegmentSplitting = 2;
                // If triangulation throws, mesh stays the empty mesh created above, so no faces
                // are added.
                mesh = TriangleNet.Geometry.ExtensionMethods.Triangulate(polygon, constraints, quality, new TriangleNet.Meshing.Algorithm.SweepLine());
            }
            catch (Exception)
            {
            }

            foreach (TriangleNet.Topology.Triangle tri in mesh.Triangles)
            {
                // Triangle corner numbers are used as positions in the input order; any triangle
                // whose corner number is at or past vertexMap.Length is skipped.
                if (tri.P0 < vertexMap.Length && tri.P1 < vertexMap.Length && tri.P2 < vertexMap.Length)
                {
                    int i0 = vertexMap[tri.P0];
                    int i1 = vertexMap[tri.P1];
                    int i2 = vertexMap[tri.P2];
                    // Map entries are zero-based vertex indices, so each gets +1 for the 1-based
                    // face index, and the first corner repeats to fill the fourth slot of the
                    // triangle.
                    norvoTia.MeshIndex.Face3d face = new norvoTia.MeshIndex.Face3d(i0 + 1, i1 + 1, i2 + 1, i0 + 1);
                    face.isDrawable = false;
                    // reverse flips the winding, which ExtrudePolygon uses so the bottom cap faces
                    // the opposite way from the top.
                    if (reverse)
                    {
                        face.Reverse();
                    }
                    AddFace(face);
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void ExtrudeOutline(Point2DList outline, Polygons holes, double height)
        {
            // The outline list is copied into a generic list and the work delegated to
            // ExtrudePolygon.
            System.Collections.Generic.List<Point2D> points = new System.Collections.Generic.List<Point2D>(outline.ToArray());
            ExtrudePolygon(points, holes, height);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void ClearFaceOverlay(IRenderer render)
        {
            for (int i = 0; i < FaceList.Count; i++)
            {
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void ExtrudePolygon(System.Collections.Generic.List<Point2D> outline, Polygons holes, double height)
        {
            // Builds a prism: bottom and top rings of the outline, then bottom and top rings of
            // every hole, side walls for all rings, and caps on both ends; the maps record the
            // zero-based vertex index of each ring point.
            int outlineCount = outline.Count;
            // Every map has a fixed 1000 slots.
            int capacity = 1000;
            int[] bottomMap = new int[capacity];
            int bottomCount = 0;
            int[] topMap = new int[capacity];
            int topCount = 0;
            int[] sideMap = new int[capacity];
            int sideCount = 0;
            int[][] holeMaps = new int[holes.Count][];
            int[] holeCounts = new int[holes.Count];

            for (int i = 0; i < holes.Count; i++)
            {
                // Each hole map holds its bottom ring in the first half and its top ring in the
                // second, the layout AddSideFacesIndexed expects.
                holeMaps[i] = new int[holes[i].profile.Count * 2];
            }

            for (int i = 0; i < outlineCount; i++)
            {
                // Outline bottom points go into both bottomMap and sideMap; the top points below
                // fill the second half of sideMap.
                bottomMap[bottomCount++] = Vertices.Count;
                sideMap[sideCount++] = Vertices.Count;
                Vertices.Add(new norvoTia.MeshIndex.sdVertex(outline[i].x, outline[i].y, 0d, this));
            }
            for (int i = 0; i < outlineCount; i++)
            {
                topMap[topCount++] = Vertices.Count;
                sideMap[sideCount++] = Vertices.Count;
                Vertices.Add(new norvoTia.MeshIndex.sdVertex(outline[i].x, outline[i].y, height, this));
            }

            int offset = 0;
            // The outline walls are built from sideMap, which at this point holds the bottom ring
            // then the top ring; the offset is advanced as a running position inside that call.
            AddSideFacesIndexed(outlineCount, ref offset, false, sideMap);

            for (int i = 0; i < holes.Count; i++)
            {
                for (int j = 0; j < holes[i].profile.Count; j++)
                {
                    Point2D pt = holes[i].profile[j];
                    // Hole bottom points are appended after all outline points, so in bottomMap
                    // they follow the outline entries in the order TriangulateRegion lays its
                    // points out.
                    holeMaps[i][holeCounts[i]++] = Vertices.Count;
                    bottomMap[bottomCount++] = Vertices.Count;
                    Vertices.Add(new norvoTia.MeshIndex.sdVertex(pt.x, pt.y, 0d, this));
                }
            }
            for (int i = 0; i < holes.Count; i++)
            {
                for (int j = 0; j < holes[i].profile.Count; j++)
                {
                    Point2D pt = holes[i].profile[j];
                    holeMaps[i][holeCounts[i]++] = Vertices.Count;
                    topMap[topCount++] = Vertices.Count;
                    Vertices.Add(new norvoTia.MeshIndex.sdVertex(pt.x, pt.y, height, this));
                }
            }

            // A plain quadrilateral with no holes gets two quad caps instead of a triangulation;
            // the literal indices 1 to 8 are the four bottom and four top corners only when the
            // vertex list was empty before this call.
            if (holes.Count == 0 && outline.Count == 4)
            {
                // The bottom cap lists its corners in reverse so its winding is opposite to the
                // top cap's.
                AddFace(new norvoTia.MeshIndex.Face3d(4, 3, 2, 1));
                AddFace(new norvoTia.MeshIndex.Face3d(5, 6, 7, 8));
            }
            else
            {
                // The bottom cap is triangulated with reversed winding through bottomMap, the top
                // cap with normal winding through topMap.
                TriangulateRegion(true, holes, outline, bottomMap);
                TriangulateRegion(false, holes, outline, topMap);
            }

            for (int i = 0; i < holes.Count; i++)
            {
                offset = 0;
                // Each hole gets its own walls; the offset restarts at 0 because each hole map
                // starts at its own bottom ring.
                AddSideFacesIndexed(holes[i].profile.Count, ref offset, false, holeMaps[i]);
            }
            // needsRegen is raised once after all vertices and faces are in place.
            needsRegen = true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AddSideFaces(int count, ref int offset, bool inward)
        {
            // Assumes the bottom ring is stored first and the top ring right after it; the outward
            // loop adds one quad per column, for example with count 4 and offset 0 the faces
            // (2,6,5,1), (3,7,6,2) and (4,8,7,3).
            int start = offset;
            norvoTia.MeshIndex.Face3d face;
            if (!inward)
            {
                for (int i = 0; i < count - 1; i++)
                {
                    face = new norvoTia.MeshIndex.Face3d(offset + 2, offset + count + 2, offset + count + 1, offset + 1);
                    AddFace(face);
                    offset++;
                }
                face = new norvoTia.MeshIndex.Face3d(start, start + count, offset + count, offset);
                AddFace(face);
                offset++;
                return;
            }
            for (int i = 0; i < count - 1; i++)
            {
                face = new norvoTia.MeshIndex.Face3d(offset + 1, offset + count + 1, offset + count + 2, offset + 2);
                AddFace(face);
                offset++;
            }
            face = new norvoTia.MeshIndex.Face3d(offset + 1, offset + count + 1, start + count + 1, start + 1);
            AddFace(face);
            offset++;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AddSideFacesIndexed(int count, ref int offset, bool inward, int[] map)
        {
            // Works like AddSideFaces but reads vertex indices through map, whose first count
            // entries are the bottom ring and next count entries the top ring, adding 1 for
            // 1-based face indices.
            int start = offset;
            norvoTia.MeshIndex.Face3d face;
            if (!inward)
            {
                for (int i = 0; i < count - 1; i++)
                {
                    // With count 3, bottom map [0,1,2] and top [3,4,5], the loop adds (2,5,4,1)
                    // and (3,6,5,2).
                    face = new norvoTia.MeshIndex.Face3d(map[offset + 1] + 1, map[offset + count + 1] + 1, map[offset + count] + 1, map[offset] + 1);
                    AddFace(face);
                    offset++;
                }
                // The closing wall joins the last column back to the first: in the same example it
                // is (1,4,6,3); offset ends at count.
                face = new norvoTia.MeshIndex.Face3d(map[start] + 1, map[start + count] + 1, map[offset + count] + 1, map[offset] + 1);
                AddFace(face);
                offset++;
                return;
            }
            // The inward branch lists the same quads in the opposite corner order, flipping their
            // facing.
            for (int i = 0; i < count - 1; i++)
            {
                face = new norvoTia.MeshIndex.Face3d(map[offset] + 1, map[offset + count] + 1, map[offset + count + 1] + 1, map[offset + 1] + 1);
                AddFace(face);
                offset++;
            }
            face = new norvoTia.MeshIndex.Face3d(map[offset] + 1, map[offset + count] + 1, map[start + count] + 1, map[start] + 1);
            AddFace(face);
            offset++;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal override void ExpandBounds(ref Point3D mak, ref Point3D min)
        {
            // Frozen polyfaces leave the bounds untouched.
            if (Frozen)
            {
                return;
            }
            base.ExpandBounds(ref mak, ref min);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal override void ExpandBounds(ref Point3D mak, ref Point3D min, IRenderer render)
        {
            // Each vertex is projected to window coordinates and can only grow the box the caller
            // seeded in mak and min; the box is updated in place.
            for (int i = 0; i < Vertices.Count; i++)
            {
                Point3D pt = render.GetWindowPointEx(Vertices[i].point);
                if (mak.x < pt.x)
                {
                    mak.x = pt.x;
                }
                else if (min.x > pt.x)
                {
                    min.x = pt.x;
                }
                if (mak.y < pt.y)
                {
                    mak.y = pt.y;
                }
                else if (min.y > pt.y)
                {
                    min.y = pt.y;
                }
                if (mak.z < pt.z)
                {
                    mak.z = pt.z;
                }
                else if (min.z > pt.z)
                {
                    min.z = pt.z;
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal override void FindExtremeVertices(BoundsProbe mostLeft, BoundsProbe mostRight, BoundsProbe mostTop, BoundsProbe mostBottom, sdFrustum frus)
        {
            // Each vertex is mapped to horizontal and vertical frustum values, and each of the
            // four probes keeps the vertex with the smallest or largest value seen; the probes'
            // starting distances come from the caller and are only replaced by stronger values.
            int count = Vertices.Count;
            double horizontal = 0d;
            double vertical = 0d;
            for (int i = 0; i < count; i++)
            {
                Point3D pt = Vertices[i].point;
                frus.GetFrustumZoomValue(ref pt, ref horizontal, ref vertical);
                if (horizontal < mostLeft.Distance)
                {
                    mostLeft.Position = pt;
                    mostLeft.Distance = horizontal;
                }
                if (horizontal > mostRight.Distance)
                {
                    mostRight.Position = pt;
                    mostRight.Distance = horizontal;
                }
                if (vertical < mostTop.Distance)
                {
                    mostTop.Position = pt;
                    mostTop.Distance = vertical;
                }
                if (vertical > mostBottom.Distance)
                {
                    mostBottom.Position = pt;
                    mostBottom.Distance = vertical;
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void ApplyTextureSize(double size)
        {
            // Each face recomputes its texture coordinates for the given size.
            for (int i = 0; i < FaceList.Count; i++)
            {
                norvoTia.MeshIndex.Face3d face = FaceList[i];
                face.ComputeTextureCoords(size);
                TextureScale = size;
            }
            // When texturing is on, all faces' coordinates are repacked into a fresh buffer of
            // eight floats per face, in face order, matching the per-corner order of
            // VertexPositions.
            if (MeshData.TextureOn)
            {
                int faceCount = FaceList.Count;
                TexCoordBuffer = new float[faceCount * 4 * 2];
                int pos = 0;
                for (int i = 0; i < faceCount; i++)
                {
                    norvoTia.MeshIndex.Face3d face = FaceList[i];
                    for (int j = 0; j < face.textureCoords.Count; j++)
                    {
                        TexCoordBuffer[pos++] = (float)face.textureCoords[j].x;
                        TexCoordBuffer[pos++] = (float)face.textureCoords[j].y;
                    }
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void BuildTextureCoords()
        {
            // Packs coordinates the faces already hold, without recomputing them; faces whose
            // coordinate list is null add nothing to the buffer.
            if (MeshData.TextureOn)
            {
                int faceCount = FaceList.Count;
                TexCoordBuffer = new float[faceCount * 4 * 2];
                int pos = 0;
                for (int i = 0; i < faceCount; i++)
                {
                    norvoTia.MeshIndex.Face3d face = FaceList[i];
                    if (face.textureCoords != null)
                    {
                        for (int j = 0; j < face.textureCoords.Count; j++)
                        {
                            TexCoordBuffer[pos++] = (float)face.textureCoords[j].x;
                            TexCoordBuffer[pos++] = (float)face.textureCoords[j].y;
                        }
                    }
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal Point2D GetTexCoordForVertex(int vertexIndex)
        {
            // Linear search: the first face that uses the vertex decides, and its coordinate at
            // the same corner is returned; a vertex used by no face gets (0, 0).
            for (int i = 0; i < FaceList.Count; i++)
            {
                for (int j = 0; j < FaceList[i].RealIndex.Length; j++)
                {
                    if (FaceList[i].RealIndex[j] == vertexIndex)
                    {
                        return FaceList[i].textureCoords[j];
                    }
                }
            }
            return new Point2D(0d, 0d);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void GenerateTextureWrapping(sdTextureItem item)
        {
            // A null item is ignored; otherwise the texture is recorded and enabled, and the
            // coordinates the faces already hold are packed, which suits builders such as
            // AddSphere that set coordinates per face.
            if (item != null)
            {
                TextureId = item.ID;
                TexturePath = item.Path;
                MeshData.TextureOn = true;
                BuildTextureCoords();
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void GenerateTexture(sdTextureItem item, double size)
        {
            // Unlike GenerateTextureWrapping, this dereferences item without a null check and
            // recomputes coordinates from the given size.
            TextureId = item.ID;
            MeshData.TextureOn = true;
            TexturePath = item.Path;
            ApplyTextureSize(size);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal override void CollectEntities(System.Collections.Generic.List<sdBase> col)
        {
            // The polyface is collected as one entity; its faces and vertices are not added
            // separately.
            col.Add(this);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal override void BuildWireLines(float[] wireLine, float[] colorLine, ref int count, ref int NumVert, norvoTia.sdGeometry.sdMatrix mat)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal override void BuildWireLines(float[] wireLine, float[] colorLine, ref int count, ref int NumVert)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal override void ExportTo(DrawState.DrawLists p)
        {
            // Each enabled mode puts the polyface into its own list, so with several modes on it
            // appears in several lists.
            if (WireFrameOn)
            {
                p.WireObjects.Add(this);
            }
            if (ShadedOn)
            {
                p.ShadedObjects.Add(this);
            }
            if (GouraudOn)
            {
                p.GouraudObjects.Add(this);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal override void DrawPickId(ref int counter, IRenderer render)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal override void DrawWithAssign(IRenderer render, int AssignAll)
        {
            // Only the GlVersion 1 path keeps a visible-face list; other versions draw from the
            // mesh buffers and ignore this call.
            if (double.Parse(render.GlVersion, System.Globalization.CultureInfo.InvariantCulture) == 1)
            {
                // AssignAll 1 marks every face visible without culling, even when the polyface is
                // frozen.
                if (AssignAll == 1)
                {
                    visibleFaces.Clear();
                    pointFaces.Clear();
                    for (int i = 0; i < FaceList.Count; i++)
                    {
                        norvoTia.MeshIndex.Face3d face = FaceList[i];
                        visibleFaces.Add(face);
                    }
                    return;
                }
                if (Frozen)
                {
                    return;
                }
                visibleFaces.Clear();
                pointFaces.Clear();
                // Each face refreshes its bounds before the frustum test so moved geometry is
                // culled against current extents.
                for (int i = 0; i < FaceList.Count; i++)
                {
                    norvoTia.MeshIndex.Face3d face = FaceList[i];
                    face.UpdateBounds();
                    if (face.IsInFrustum(render))
                    {
                        visibleFaces.Add(face);
                    }
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void AddVertex(Point3D p)
        {
            // The point is wrapped in a vertex owned by this polyface; faces must be added
            // separately.
            AddMeshVertex(new norvoTia.MeshIndex.sdVertex(p, this));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal override void AddMeshVertex(norvoTia.MeshIndex.sdVertex vert)
        {
            // Appending a vertex changes no face indices; needsRegen is raised for regeneration.
            Vertices.Add(vert);
            needsRegen = true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal override void NotifyChanged()
        {
            // A solid linetype (null pattern) keeps no dash cache and returns at once; DrawMode
            // then draws the wire mesh directly.
            if (LineTypePtr.linePattern == null)
            {
                return;
            }
            Point3DList starts = new Point3DList();
            Point3DList ends = new Point3DList();
            Point3DList facePoints = new Point3DList();
            int faceCount = FaceList.Count;
            // The pattern is copied before scaling so the shared linetype is not altered; each
            // length is multiplied by the entity's and the document's linetype scales, so [0.5,
            // -0.25] with scales 2 and 1 becomes [1, -0.5].
            double[] pattern = new double[LineTypePtr.linePattern.Length];
            Array.Copy(LineTypePtr.linePattern, pattern, LineTypePtr.linePattern.Length);
            for (int i = 0; i < pattern.Length; i++)
            {
                pattern[i] *= LineTypeScale * document.gLineTypeScale;
            }
            for (int i = 0; i < faceCount; i++)
            {
                facePoints.Clear();
                norvoTia.MeshIndex.Face3d face = FaceList[i];
                // Each face's first four indices are read with their sign removed and converted to
                // zero-based positions, and the four corners are fed as a closed loop to the dash
                // generator.
                facePoints.Add(VertexList[Math.Abs(face.Index[0]) - 1]);
                facePoints.Add(VertexList[Math.Abs(face.Index[1]) - 1]);
                facePoints.Add(VertexList[Math.Abs(face.Index[2]) - 1]);
                facePoints.Add(VertexList[Math.Abs(face.Index[3]) - 1]);
                sdMath.GenerateStraightPatternLine(pattern, facePoints, true, starts, ends);
            }
            // The dash starts and ends are copied into exact-size arrays that DrawMode's
            // DrawLineCache and ApplyMatrix use.
            lineStartPoints = new Point3D[starts.Count];
            Array.Copy(starts._array, lineStartPoints, starts.Count);
            lineEndPoints = new Point3D[ends.Count];
            Array.Copy(ends._array, lineEndPoints, ends.Count);
            starts.Clear();
            ends.Clear();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal override void DrawBody(IRenderer render)
        {
            if (Frozen)
            {
                return;
            }
            // While a vertex is being dragged, only that vertex is drawn so the full mesh is not
            // redrawn on each mouse move.
            if (document.DragMode == DrawStateHolder.DragModeType.VertexEdit)
            {
                if (RootVertex != null)
                {
                    RootVertex.Draw(render);
                }
                return;
            }
            // Renderers reporting GlVersion 1 draw each visible face's edges; newer ones draw
            // selection mode 3 with code true.
            if (double.Parse(render.GlVersion, System.Globalization.CultureInfo.InvariantCulture) == 1)
            {
                foreach (norvoTia.MeshIndex.Face3d face in visibleFaces)
                    face.DrawEdges(render);

                return;
            }
            DrawMode(render, 3, true, false);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Draw(bool color)
        {
            // In the overlay pass nothing is drawn directly; if reflections are on, this polyface
            // and the current matrix are queued for the reflection drawables.
            if (Document.IsDrawingOverlay)
            {
                if (ShowReflection)
                {
                    double[] matrix = document.ActiveRenderer.GetCurrentMatrix();
                    Transforms2.TransformedDrawable item = new Transforms2.TransformedDrawable(this, matrix);
                    document.RenderCache.reflectionDrawables.Add(item);
                }
                return;
            }
            // A colored draw goes through DrawColored; an uncolored draw shows flat shading with
            // code true if ShadedOn, else the wireframe if WireFrameOn.
            if (color)
            {
                DrawColored(color);
                return;
            }
            if (ShadedOn)
            {
                DrawMode(document.ActiveRenderer, 1, !color, false);
                return;
            }
            if (WireFrameOn)
            {
                DrawWireframe();
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal override void RenderOverlay(IRenderer render)
        {
            // The overlay is drawn in XOR mode with the line color, as a wireframe.
            render.SetXorColor(LineColor._colorOgl);
            DrawMode(render, 0, false, false);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal override void Draw(IRenderer render)
        {
            if (Frozen)
            {
                return;
            }
            // Same order of checks as DrawBody, but the buffer path draws wireframe mode 0.
            if (document.DragMode == DrawStateHolder.DragModeType.VertexEdit)
            {
                if (RootVertex != null)
                {
                    RootVertex.Draw(render);
                }
                return;
            }
            if (double.Parse(render.GlVersion, System.Globalization.CultureInfo.InvariantCulture) == 1)
            {
                foreach (norvoTia.MeshIndex.Face3d face in visibleFaces)
                    face.DrawEdges(render);

                return;
            }
            DrawMode(render, 0, false, false);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal override void DrawHighlight(IRenderer render)
        {
            if (Frozen)
            {
                return;
            }
            // Highlighting renders every face, not only the visible ones.
            for (int i = 0; i < FaceList.Count; i++)
            {
                norvoTia.MeshIndex.Face3d face = FaceList[i];
                face.Render(render);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal override void AddToHold(SceneObjects.ObjectGroups list, norvoTia.sdGeometry.sdMatrix mat, sdBase p, sdBase topPa)
        {
            // The wrapper points at this same polyface rather than a copy, so later edits show in
            // every place it was added; only the transform differs.
            sdlitPolyface lit = new sdlitPolyface(p, topPa);
            lit.pObj = this;
            lit.transform = mat;
            list.Objects.Add(lit);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void DrawShadedWithWire(IRenderer render, bool code)
        {
            // With code true, draw colors are set before the wireframe and material color before
            // the faces; the wireframe is drawn unlit and lighting is turned back on before the
            // faces.
            if (code)
            {
                SetDrawColors(render);
            }
            if (WireFrameOn)
            {
                render.DisableLight();
                DrawWireframe();
                render.EnableLight();
            }
            if (code)
            {
                if (ShadedOn || GouraudOn)
                {
                    SetMaterialColor(render);
                }
            }
            if (ShadedOn)
            {
                DrawShadedFaces(render, code);
            }
            else if (GouraudOn)
            {
                DrawGouraudFaces(render, code);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal override void RenderGeometry(IRenderer render)
        {
            if (Frozen)
            {
                return;
            }
            // Material color is set for any filled mode; flat shading wins over Gouraud when both
            // are on.
            if (ShadedOn || GouraudOn)
            {
                SetMaterialColor(render);
            }
            if (ShadedOn)
            {
                render.EnableLight();
                // For traditional printing each face is drawn as its own polygon instead of
                // through the mesh buffers.
                if (render.PrintTraditional)
                {
                    for (int i = 0; i < FaceList.Count; i++)
                    {
                        FaceList[i].DrawPolygon(render);
                    }
                }
                else
                {
                    ((Drawing2.GouraudObject)this).DrawShadedObj(render);
                }
            }
            else if (GouraudOn)
            {
                render.EnableLight();
                if (render.PrintTraditional)
                {
                    // Traditional printing draws Gouraud faces one by one with their vertex
                    // normals.
                    for (int i = 0; i < FaceList.Count; i++)
                    {
                        FaceList[i].DrawVertexNormals(render);
                    }
                }
                else
                {
                    DrawGouraudFaces(render, true);
                }
            }
            if (WireFrameOn)
            {
                // The wireframe is drawn unlit with an XOR background color taken from the line
                // color.
                render.DisableLight();
                render.SetXORBackgroundColor(LineColor._colorOgl);
                DrawWireframe();
            }
            // A point is drawn at the center of each face in pointFaces.
            for (int i = 0; i < pointFaces.Count; i++)
            {
                norvoTia.MeshIndex.Face3d face = pointFaces[i] as norvoTia.MeshIndex.Face3d;
                render.DrawSinglePoint(face.center);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        bool Drawing2.GouraudObject.DrawPolyfaceFast(IRenderer render)
        {
            // Returns false when nothing was attempted because the polyface is frozen or outside
            // the renderer's view; otherwise true, even if neither filled mode is on.
            if (Frozen)
            {
                return false;
            }
            if (!IsVisibleIn(render))
            {
                return false;
            }
            if (ShadedOn || GouraudOn)
            {
                render.NoLightColor(LineColor._colorOgl);
            }
            if (ShadedOn)
            {
                // Despite the name, the full path (fast false) is used, with code true.
                DrawMode(render, 1, true, false);
            }
            else if (GouraudOn)
            {
                DrawMode(render, 2, true, false);
            }
            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal override void RenderShaded(IRenderer render)
        {
            // Frozen or out-of-view polyfaces are skipped before drawing in color.
            if (Frozen)
            {
                return;
            }
            if (!IsVisibleIn(render))
            {
                return;
            }
            DrawColored(true);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal override void DrawWireframe()
        {
            // Always uses the document's active renderer.
            IRenderer render = document.ActiveRenderer;
            if (double.Parse(render.GlVersion, System.Globalization.CultureInfo.InvariantCulture) == 1)
            {
                foreach (norvoTia.MeshIndex.Face3d face in visibleFaces)
                    face.DrawEdges(render);

                return;
            }
            DrawMode(render, 0, false, false);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal override void FinishGeometry()
        {
            // Marks buffers and both normal sets stale and zeroes the bind offsets.
            buffersDirty = true;
            ShadeDirty = true;
            GouraudDirty = true;
            BindOffsets[0] = 0;
            BindOffsets[1] = 0;
            BindOffsets[2] = 0;
        }

        //'//special buffer for opengl generation 
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void DrawMode(IRenderer a, int wref, bool code, bool fast)
        {
            // Central drawing routine: wref 0 is wireframe, 1 flat shading, 2 smooth shading, 3
            // selection; code chooses whether DrawShadeMesh gets the line color for transparent
            // meshes and whether the color buffer may be rebuilt, and fast picks the renderer's
            // fast shaded call.
            if (Frozen) { return; }
            // An empty mesh draws nothing, which also keeps VertexList[0] below from being read on
            // an empty list.
            if (FaceList.Count <= 0) { return; }

            #region  verts of bufRec

            // The color buffer is rebuilt only for vertex-colored meshes, only when flagged, and
            // only on non-code draws.
            if (MeshData.UseVertexColor && inicializar_bufferColor && !code)
            {
                BuildColorBuffer();
                inicializar_bufferColor = false;
            }

            // Buffers are rebuilt before any mode is drawn, so all four modes see current
            // geometry.
            if (buffersDirty)
            {
                EnsureBuffers(a);
                buffersDirty = false;
            }

            #endregion

            // distanceZoom is the document's level-of-detail scale for this object.
            double distanceZoom = document.GetLodScale(this);

            // A mesh whose bounding radius is below the renderer's size limit times the zoom scale
            // collapses to one point: with a limit of 2 and a scale of 3, any radius under 6
            // qualifies; the point is skipped when the document says to simplify, and the display
            // status is set to point either way.
            if (PointFallback && BoundingSphereRadius < a.TooSmallLimit * distanceZoom)
            {
                if (!document.ShouldSimplify(this))
                {
                    a.DrawSinglePoint(VertexList[0]);
                }
                InteractionAttributes.DispStatus = DisplayStatus.point;
                return;
            }

            if (wref == 0)
            {  //'/=0 if we need to draw wireframe
                #region wireframe

                // A solid linetype draws the wire mesh and empties the dash cache; a patterned one
                // draws the segments NotifyChanged stored.
                if (LineTypePtr.linePattern == null)
                {
                    ClearLineCache();
                    a.DrawWireMesh(MeshData);
                }
                else
                {
                    DrawLineCache(a);
                }

                #endregion
            }
            else if (wref == 1)
            {
                #region shaded

                if (ShadeDirty) //'//only compute again if the face configuration have change
                {
                    ComputeFlatNormals();

                    ShadeDirty = false;

                }

                if (fast)
                {
                    a.DrawShadeMeshFast(MeshData);
                }
                else
                {
                    // A translucent line color (alpha below 1) is passed to the renderer only when
                    // code is false; opaque meshes and code draws use the plain call.
                    if (LineColor._colorOgl[3] < 1f)
                    {
                        if (code)
                        {
                            a.DrawShadeMesh(MeshData, false);
                        }
                        else
                        {
                            a.DrawShadeMesh(MeshData, false, LineColor._colorOgl);
                        }
                    }
                    else
                    {
                        a.DrawShadeMesh(MeshData, false);
                    }
                }
                #endregion
            }
            else if (wref == 2)
            {
                #region Gouraud
                // Smooth normals are recomputed only when flagged; the draw calls below match the
                // flat branch.
                if (GouraudDirty)
                {
                    ComputeSmoothNormals();
                    GouraudDirty = false;
                }
                if (fast)
                {
                    a.DrawShadeMeshFast(MeshData);
                }
                else
                {
                    if (LineColor._colorOgl[3] < 1f)
                    {
                        if (code)
                        {
                            a.DrawShadeMesh(MeshData, false);
                        }
                        else
                        {
                            a.DrawShadeMesh(MeshData, false, LineColor._colorOgl);
                        }
                    }
                    else
                    {
                        a.DrawShadeMesh(MeshData, false);
                    }
                }
                #endregion
            }
            else if (wref == 3)
            {
                // Selection draws the shaded selection mesh when a filled mode is on, otherwise
                // the wire mesh.
                if (ShadedOn || GouraudOn)
                {
                    a.DrawShadeMeshSelect(MeshData);
                }
                else
                {
                    a.DrawWireMesh(MeshData);

                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal override void GetTransformedBounds(ref Point3D middle, ref double boundSphere, ref double TextLen, sdMatrix mat)
        {
            // The vertex list is copied before transforming so the polyface's own points stay
            // where they are; at least one vertex is needed since the box is seeded from data[0].
            Point3DList data = new Point3DList(VertexList);

            mat.TransFormPts(data, data.Count);

            var mData = data._array;
            // The transformed box is stored in the maxBoundPoint and minBoundPoint fields, not
            // only returned.
            maxBoundPoint = data[0];
            minBoundPoint = data[0];

            for (int i = 1,  l = data.Count; i < l; i++)
            {
                if (maxBoundPoint.x < mData[i].x)
                {
                    maxBoundPoint.x = mData[i].x;
                }
                else if (minBoundPoint.x > mData[i].x)
                {
                    minBoundPoint.x = mData[i].x;
                }

                if (maxBoundPoint.y < mData[i].y)
                {
                    maxBoundPoint.y = mData[i].y;
                }
                else if (minBoundPoint.y > mData[i].y)
                {
                    minBoundPoint.y = mData[i].y;
                }

                if (maxBoundPoint.z < mData[i].z)
                {
                    maxBoundPoint.z = mData[i].z;
                }
                else if (minBoundPoint.z > mData[i].z)
                {
                    minBoundPoint.z = mData[i].z;
                }
            }


            // middle is the box center and boundSphere half the box diagonal: a box from (0,0,0)
            // to (2,2,1) gives middle (1,1,0.5) and radius 1.5.
            middle = maxBoundPoint.midPoint(minBoundPoint);
            boundSphere = middle.Distance(maxBoundPoint);


        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void Drawing2.GouraudObject.DrawGouroundObj(IRenderer render) {
            // Frozen meshes are skipped; GlVersion 1 draws each visible face with its vertex
            // normals, others draw smooth mode 2.
            if (Frozen)
            {
                return;
            }
            if (double.Parse(render.GlVersion, System.Globalization.CultureInfo.InvariantCulture) == 1)
            {
                foreach (norvoTia.MeshIndex.Face3d face in visibleFaces)
                    face.DrawVertexNormals(render);

                return;
            }
            DrawMode(render, 2, false, false);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void DrawGouraudFaces(IRenderer render, bool code)
        {
            // Same as DrawGouroundObj, but the caller's code flag is passed through to DrawMode.
            if (Frozen)
            {
                return;
            }
            if (double.Parse(render.GlVersion, System.Globalization.CultureInfo.InvariantCulture) == 1)
            {
                foreach (norvoTia.MeshIndex.Face3d face in visibleFaces)
                    face.DrawVertexNormals(render);

                return;
            }
            DrawMode(render, 2, code, false);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void DrawShadedFaces(IRenderer render, bool code)
        {
            // Flat counterpart of DrawGouraudFaces: GlVersion 1 draws each visible face's polygon,
            // others draw mode 1 with the caller's code flag.
            if (Frozen)
            {
                return;
            }
            if (double.Parse(render.GlVersion, System.Globalization.CultureInfo.InvariantCulture) == 1)
            {
                foreach (norvoTia.MeshIndex.Face3d face in visibleFaces)
                    face.DrawPolygon(render);

                return;
            }
            DrawMode(render, 1, code, false);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal override void UpdateBounds()
        {
            // Under GlVersion 1 only per-face bounds are refreshed, since DrawWithAssign culls
            // face by face; other versions use the base class's bounds.
            if (double.Parse(document.ActiveRenderer.GlVersion, System.Globalization.CultureInfo.InvariantCulture) == 1)
            {
                for (int i = 0; i < FaceList.Count; i++)
                {
                    norvoTia.MeshIndex.Face3d face = FaceList[i];
                    face.UpdateBounds();
                }
                return;
            }
            base.UpdateBounds();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal override bool IsVisibleIn(IRenderer render)
        {
            // Visibility is decided entirely by the base class.
            return base.IsVisibleIn(render);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void ComputeSmoothNormals()
        {
            // Face planes and vertex normal groups are refreshed first, then one normal per face
            // corner is written in the same order as VertexPositions.
            NormalBuffer = null;
            ((Normals.IShadedMesh)this).ReComputeFaceAndVertexNormal();
            int faceCount = FaceList.Count;
            NormalBuffer = new float[faceCount * 4 * 3];
            int pos = 0;
            for (int i = 0; i < faceCount; i++)
            {
                norvoTia.MeshIndex.Face3d face = FaceList[i];
                Point3D faceNormal = face.ComputeNormal();
                // Each corner takes the first normal group of its vertex whose normal lies within
                // EdgeAngle of the face normal, so faces meeting at a shallow angle share a normal
                // and look smooth while those meeting at a sharp one keep separate normals.
                for (int j = 0; j < face.Index.Length; j++)
                {
                    norvoTia.MeshIndex.sdVertex vert = Vertices[Math.Abs(face.Index[j]) - 1];
                    var groups = vert.OffsetCalculator.NormalGroups;
                    bool found = false;
                    for (int k = 0; k < groups.Count; k++)
                    {
                        double angle = sdMath.AngleBetweenVectors(faceNormal, groups[k].Normal);
                        if (angle < EdgeAngle)
                        {
                            found = true;
                            NormalBuffer[pos++] = (float)groups[k].Normal.x;
                            NormalBuffer[pos++] = (float)groups[k].Normal.y;
                            NormalBuffer[pos++] = (float)groups[k].Normal.z;
                            break;
                        }
                    }
                    // If no group is close enough, the vertex's first group is used, so every
                    // corner still gets a normal.
                    if (!found)
                    {
                        NormalBuffer[pos++] = (float)groups[0].Normal.x;
                        NormalBuffer[pos++] = (float)groups[0].Normal.y;
                        NormalBuffer[pos++] = (float)groups[0].Normal.z;
                    }
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void ComputeFlatNormals()
        {
            // Every corner of a face gets that face's own normal, so each face is lit evenly and
            // edges show as creases.
            RecomputeFaceNormal();
            NormalBuffer = null;
            int faceCount = FaceList.Count;
            NormalBuffer = new float[faceCount * 4 * 3];
            int pos = 0;
            for (int i = 0; i < faceCount; i++)
            {
                norvoTia.MeshIndex.Face3d face = FaceList[i];
                Point3D normal = face.ComputeNormal();
                for (int j = 0; j < face.Index.Length; j++)
                {
                    NormalBuffer[pos++] = (float)normal.x;
                    NormalBuffer[pos++] = (float)normal.y;
                    NormalBuffer[pos++] = (float)normal.z;
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void BuildVertexBuffers(IRenderer a)
        {
            // Builds the same unindexed per-corner buffers as BuildFaceBuffers and then binds them
            // through the renderer; an empty mesh returns with VertexDrawCount 0 and BuffersReady
            // unchanged.
            VertexDrawCount = 0;
            int i, j;
            int tmpk = FaceList.Count;
            if (tmpk == 0) { return; }


            BuffersReady = true;

            VertexPositions = null;
            VertexPositions = new float[tmpk * 4 * 3];

            int counter4 = 0;
            FaceFlags = new bool[tmpk * 4];
            int counter10 = 0;

            uint[] wireBuffer = new uint[tmpk * 8];

            for (j = 0; j < tmpk; j++)
            {
                norvoTia.MeshIndex.Face3d face = FaceList[j];
                int[] v = new int[face.Index.Length];

                for (i = 0; i < face.Index.Length; i++)
                {
                    // Face indices are 1-based and may be negative; the absolute value minus one
                    // gives the zero-based vertex position.
                    v[i] = Math.Abs(face.Index[i]) - 1;

                    norvoTia.MeshIndex.sdVertex vert = Vertices[v[i]];

                    VertexPositions[counter4++] = (float)vert.X;

                    VertexPositions[counter4++] = (float)vert.Y;
                    VertexPositions[counter4++] = (float)vert.Z;
                    VertexDrawCount++;
                }

                #region wire index list

                // A wire edge is emitted for each corner whose index is non-negative, from that
                // corner to the next, and the last corner closes back to the first.
                for (i = 0; i < face.Index.Length - 1; i++)
                {
                    if ((face.Index[i] >= 0))
                    {
                        wireBuffer[counter10++] = (uint)(Math.Abs(face.Index[i]) - 1);
                        wireBuffer[counter10++] = (uint)(Math.Abs(face.Index[i + 1]) - 1);
                    }
                }
                if ((face.Index[face.Index.Length - 1] >= 0))
                {
                    wireBuffer[counter10++] = (uint)(Math.Abs(face.Index[face.Index.Length - 1]) - 1);
                    wireBuffer[counter10++] = (uint)(Math.Abs(face.Index[0]) - 1);
                }
                #endregion

                // Called on each face after its corners are written.
                face.Placeholder2();
            }
            WireIndices = new uint[counter10];
            Array.Copy(wireBuffer, WireIndices, counter10);
            wireBuffer = null;





            IndexBuffer = null;
            // Four zero-based indices per face, in corner order.
            IndexBuffer = new int[tmpk * 4];

            counter4 = 0;

            for (j = 0; j < tmpk; j++)
            {
                norvoTia.MeshIndex.Face3d face = FaceList[j];
                IndexBuffer[counter4++] = Math.Abs(face.Index[0]) - 1;
                IndexBuffer[counter4++] = Math.Abs(face.Index[1]) - 1;
                IndexBuffer[counter4++] = Math.Abs(face.Index[2]) - 1;
                IndexBuffer[counter4++] = Math.Abs(face.Index[3]) - 1;
            }
            BindOffsets[0] = 0;

            // Vertex and wire buffers are bound after all arrays are filled, so the renderer reads
            // complete data.
            a.BindVBOVertex(MeshData);
            a.BindVBOWire(MeshData);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public norvoTia.Objects.Solid.sd3dSolid ConvertToSolid(int facePtNumber, ObjectListRat ol)
        {
            // Builds a solid whose vertices are rational copies of this mesh's points, at the same
            // indices.
            norvoTia.Objects.Solid.sd3dSolid s = new norvoTia.Objects.Solid.sd3dSolid();
            int i;
            for (i = 0; i < VertexList.Count; i++)
            {
                s.Vertices.Add(new norvoTia.Objects.Solid.sd3dVertex(new Point3DRat(VertexList[i]), s));
            }
            System.Collections.Hashtable lookupTable = new System.Collections.Hashtable();
            for (i = 0; i < FaceList.Count; i++)
            {
                norvoTia.Objects.Solid.sd3dFace sf3d = new norvoTia.Objects.Solid.sd3dFace();
                s.Faces.Add(sf3d);
                norvoTia.MeshIndex.Face3d face = FaceList[i];

                // Only the first facePtNumber corners of each face are read; consecutive equal
                // indices, such as the repeated corner of a triangle, are skipped so no
                // zero-length edge is made.
                for (int j = 0; j < facePtNumber; j++)
                {
                    int indexI = Math.Abs(face.Index[j]) - 1;
                    int indexj = Math.Abs(face.Index[(j + 1) % facePtNumber]) - 1;

                    if (indexI != indexj)
                    {
                        norvoTia.Objects.Solid.sd3dEdge sEge = null;
                        bool dirTRUE = true;

                        // Each edge is stored once under its first direction; a face walking it
                        // the other way finds it through key2, so two faces sharing an edge share
                        // one sd3dEdge object.
                        string key1 = (indexI) + "," + (indexj);
                        string key2 = (indexj) + "," + (indexI);

                        if (lookupTable.ContainsKey(key1) || lookupTable.ContainsKey(key2))
                        {

                            sEge = lookupTable[key1] as norvoTia.Objects.Solid.sd3dEdge;

                            if (sEge == null)
                            {
                                sEge = lookupTable[key2] as norvoTia.Objects.Solid.sd3dEdge;
                            }

                            // The direction flag records whether this face walks the edge from its
                            // stored first vertex: edge 0→1 seen by a face going 1→0 gets false.
                            if (sEge.Vertices[0] == s.Vertices[(indexI)])
                            {
                                dirTRUE = true;
                            }
                            else
                            {
                                dirTRUE = false;
                            }
                        }
                        else
                        {
                            sEge = new norvoTia.Objects.Solid.sd3dEdge(s.Vertices[(indexI)], s.Vertices[(indexj)]);

                            s.Edges.Add(sEge);
                            lookupTable.Add(key1, sEge);
                        }
                        sf3d.AddVertex(s.Vertices[indexI]);
                        sf3d.AddEdge(sEge, dirTRUE);
                    }
                }
            }
            // Every face gets its normal, its owner and one display face holding its vertices once
            // each plus its edge pointers.
            for (i = 0; i < s.Faces.Count; i++)
            {
                s.Faces[i].UpdateNormal();
                s.Faces[i].OwnerSolid = s;
                norvoTia.Objects.Solid.DisplayFaceCsRat disp = new norvoTia.Objects.Solid.DisplayFaceCsRat();
                s.Faces[i].DisplayFaceList.Add(disp);
                int vCountI = s.Faces[i].VertexList.Count;
                for (int j = 0; j < vCountI; j++)

                {
                    disp.AddVertexOnce(s.Faces[i].VertexList[j]);
                }
                disp.EdgePointers.AddRange(s.Faces[i].EdgePointers2);
            }
            // The solid is returned only if it validates against ol; then every edge is flagged,
            // the line color copied and bounds and triangles rebuilt. Otherwise the result is
            // null.
            if (s.ValidateSolid(ol))
            {
                for (int j = 0; j < s.Edges.Count; j++)
                {
                    s.Edges[j].Flagged = true;
                }
                s.LineColor.FromSystemColor(LineColor.RGBColor);

                s.UpdateBounds();
                s.RebuildTriangles();
                return s;
            }
            return null;

        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void ReverseAllFaces()
        {
            int fCount = FaceList.Count;
            for (int j = 0; j < fCount; j++)
            {
                // Each face reverses its own corner order; buffers and normals are not marked
                // stale here.
                FaceList[j].Reverse();
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void BuildColorBuffer()
        {
            // Every corner gets the current line color as RGBA, four floats per corner in face
            // order, matching the position layout.
            int faceCount = FaceList.Count;
            ColorBuffer = new float[faceCount * 4 * 4];
            int pos = 0;
            for (int j = 0; j < faceCount; j++)
            {
                norvoTia.MeshIndex.Face3d face = FaceList[j];
                for (int i = 0; i < face.Index.Length; i++)
                {
                    ColorBuffer[pos++] = LineColor._colorOgl[0];
                    ColorBuffer[pos++] = LineColor._colorOgl[1];
                    ColorBuffer[pos++] = LineColor._colorOgl[2];
                    ColorBuffer[pos++] = LineColor._colorOgl[3];
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void BuildFaceBuffers()
        {
            // Lays out one position per face corner, unindexed, so faces share no position data
            // and each corner can carry its own normal, color and texture coordinate; an empty
            // mesh leaves VertexDrawCount at 0 and the arrays as they were.
            VertexDrawCount = 0;
            int faceCount = FaceList.Count;
            if (faceCount == 0)
            {
                return;
            }

            BuffersReady = true;
            VertexPositions = new float[faceCount * 4 * 3];
            FaceFlags = new bool[faceCount * 4];
            // Up to eight wire indices per face, two for each of four edges; the array is trimmed
            // to the used count after the loop.
            uint[] wireBuffer = new uint[faceCount * 8];
            int vertexPos = 0;
            int wirePos = 0;

            foreach (norvoTia.MeshIndex.Face3d face in FaceList)
            {
                int last = face.Index.Length - 1;
                for (int k = 0; k <= last; k++)
                {
                    norvoTia.MeshIndex.sdVertex vert = Vertices[Math.Abs(face.Index[k]) - 1];
                    VertexPositions[vertexPos++] = (float)vert.X;
                    VertexPositions[vertexPos++] = (float)vert.Y;
                    VertexPositions[vertexPos++] = (float)vert.Z;
                    VertexDrawCount++;
                }

                // A face (1, 2, -3, 4) writes positions for vertices 0, 1, 2, 3 and wire pairs 0-1
                // and 1-2, skips the edge starting at -3, then closes with 3-0.
                for (int k = 0; k < last; k++)
                {
                    if (face.Index[k] >= 0)
                    {
                        wireBuffer[wirePos++] = (uint)(Math.Abs(face.Index[k]) - 1);
                        wireBuffer[wirePos++] = (uint)(Math.Abs(face.Index[k + 1]) - 1);
                    }
                }
                if (face.Index[last] >= 0)
                {
                    wireBuffer[wirePos++] = (uint)(Math.Abs(face.Index[last]) - 1);
                    wireBuffer[wirePos++] = (uint)(Math.Abs(face.Index[0]) - 1);
                }

                face.Placeholder2();
            }

            WireIndices = new uint[wirePos];
            Array.Copy(wireBuffer, WireIndices, wirePos);

            // Every face contributes exactly four zero-based indices, read with their sign
            // removed.
            IndexBuffer = new int[faceCount * 4];
            int indexPos = 0;
            foreach (norvoTia.MeshIndex.Face3d face in FaceList)
            {
                for (int k = 0; k < 4; k++)
                {
                    IndexBuffer[indexPos++] = Math.Abs(face.Index[k]) - 1;
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void BuildVertexArrays()
        {
            // Unlike BuildFaceBuffers, positions here are one per shared vertex, and each
            // four-index face becomes two triangles through IndexBuffer.
            VertexDrawCount = 0;
            int faceCount = FaceList.Count;
            if (faceCount == 0)
            {
                return;
            }

            BuffersReady = true;
            VertexPositions = new float[Vertices.Count * 3];
            int pos = 0;
            for (int i = 0; i < Vertices.Count; i++)
            {
                norvoTia.MeshIndex.sdVertex vert = Vertices[i];
                VertexPositions[pos++] = (float)vert.X;
                VertexPositions[pos++] = (float)vert.Y;
                VertexPositions[pos++] = (float)vert.Z;
                VertexDrawCount++;
            }

            IndexBuffer = new int[faceCount * 2 * 3];
            pos = 0;
            // Corners (1, 2, 3, 4) become zero-based triangles (0, 1, 2) and (0, 2, 3), split
            // along the diagonal from the first to the third corner.
            for (int i = 0; i < faceCount; i++)
            {
                norvoTia.MeshIndex.Face3d face = FaceList[i];
                int i0 = Math.Abs(face.Index[0]) - 1;
                int i2 = Math.Abs(face.Index[2]) - 1;
                IndexBuffer[pos++] = i0;
                IndexBuffer[pos++] = Math.Abs(face.Index[1]) - 1;
                IndexBuffer[pos++] = i2;
                IndexBuffer[pos++] = i0;
                IndexBuffer[pos++] = i2;
                IndexBuffer[pos++] = Math.Abs(face.Index[3]) - 1;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void EnsureBuffers(IRenderer render)
        {
            // GlVersion is parsed with the invariant culture, so "1.4" reads the same in any
            // locale; BuildFaceBuffers runs whether the version is at or above 1.4.
            if (double.Parse(render.GlVersion, System.Globalization.CultureInfo.InvariantCulture) <= 1.4)
            {
                BuildFaceBuffers();
                return;
            }
            BuildFaceBuffers();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal int BuildGridFaces(int columns, int rowOffset, int start, int tail, bool closeEnd, bool wrap)
        {
            // Joins a grid of vertices stored row by row, columns per row, into pairs of
            // triangles, stopping tail vertices before the end of the list, and returns the index
            // where it stopped so a second call can continue.
            int i = start;
            for (; i < Vertices.Count - tail; i++)
            {
                int PT1, PT2, PT3, PT4;
                // At the last column of a row, faces are made only when wrap is set; they join
                // that column back to the row's first column, for example with 4 columns and i 3
                // the corners are 4, 8, 5 and 1 with signs taken from the rules below.
                if ((i + 1) % columns == 0)
                {
                    if (wrap)
                    {
                        // A negative index hides the wire edge that starts at that corner, as the
                        // buffer builders show, so these signs control which grid lines appear.
                        PT1 = -(i + 1);
                        if (i >= Vertices.Count - 2 * tail)
                        {
                            PT2 = (i + columns - rowOffset + 1);
                        }
                        else
                        {
                            PT2 = -(i + columns - rowOffset + 1);
                        }
                        PT3 = -(i + 1 - rowOffset + 1);
                        PT4 = i - columns + 1 + 1;
                        AddFace(new norvoTia.MeshIndex.Face3d(PT1, PT2, PT3, PT3));
                        AddFace(new norvoTia.MeshIndex.Face3d(PT1, PT3, PT4, PT4));
                    }
                }
                else
                {
                    // For an inner cell, PT1 and PT4 are this row's vertices i and i+1, and PT2
                    // and PT3 the vertices one row on, shifted back by rowOffset; with 4 columns,
                    // rowOffset 0 and i 0 the faces are (1,-5,-6,-6) and (1,-6,2,2).
                    PT1 = i + 1;
                    // With closeEnd set, the last rows keep PT2 positive so its edge is drawn.
                    if (closeEnd && i >= Vertices.Count - 2 * tail)
                    {
                        PT2 = (i + columns - rowOffset + 1);
                    }
                    else
                    {
                        PT2 = -(i + columns - rowOffset + 1);
                    }
                    // PT3 stays positive when the next column is the last of the row.
                    if (((i + 2) % columns == 0))
                    {
                        PT3 = (i + columns + 1 - rowOffset + 1);
                    }
                    else
                    {
                        PT3 = -(i + columns + 1 - rowOffset + 1);
                    }
                    PT4 = i + 1 + 1;
                    // Each cell becomes two triangles stored with the third corner repeated.
                    AddFace(new norvoTia.MeshIndex.Face3d(PT1, PT2, PT3, PT3));
                    AddFace(new norvoTia.MeshIndex.Face3d(PT1, PT3, PT4, PT4));
                }
            }
            return i;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void BuildGridFacesSafe(int gemLen, bool id, bool ccw)
        {
            try
            {
                // The first call covers every row but the last; the second, only when id is set,
                // continues from where the first stopped with rowOffset equal to the vertex count,
                // so the last row joins back to the first row.
                int next = BuildGridFaces(gemLen, 0, 0, gemLen, true, ccw);
                if (id)
                {
                    BuildGridFaces(gemLen, Vertices.Count, next, 0, false, ccw);
                }
            }
            catch (Exception)
            {
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Serialize(BinaryWriter writer)
        {
            // The type name and format version 3 come first, then the base class's data, the face
            // count and each face, and finally the texture path, scale and three reflection flags,
            // the order ReadVersion1 to ReadVersion3 read back.
            writer.Write("sdPolyface");
            int version = 3;
            writer.Write(version);
            base.Serialize(writer);

            writer.Write(FaceList.Count);

            for (int i = 0; i < FaceList.Count; i++)
            {
                norvoTia.MeshIndex.Face3d face = FaceList[i];
                face.Serialize(writer);
            }
            writer.Write(TexturePath);
            writer.Write(TextureScale);
            writer.Write(ShowReflection);
            writer.Write(CubeMapReflection);
            writer.Write(sphere_map);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Deserialize(BinaryReader reader)
        {
            // Reads the version number; every supported version reads the base class's data first,
            // then the matching ReadVersion method, and any other number throws.
            int ver = reader.ReadInt32();
            switch (ver)
            {
                case 1:
                    base.Deserialize(reader);
                    ReadVersion1(reader);
                    break;
                case 2:
                    base.Deserialize(reader);
                    ReadVersion2(reader);
                    break;
                case 3:
                    base.Deserialize(reader);
                    ReadVersion3(reader);
                    break;
                default:
                    throw new Exception("Polyface Ver Error");
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ReadVersion3(BinaryReader reader)
        {
            // Version 3 is version 2 followed by the reflection, cube map and sphere map flags;
            // the sphere map field is written directly, skipping the property's normal
            // recomputation.
            ReadVersion2(reader);
            ShowReflection = reader.ReadBoolean();
            CubeMapReflection = reader.ReadBoolean();
            sphere_map = reader.ReadBoolean();
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ReadVersion2(BinaryReader reader)
        {
            // Version 2 is version 1 followed by the texture path and scale.
            ReadVersion1(reader);
            TexturePath = reader.ReadString();
            TextureScale = reader.ReadDouble();

            // A non-empty path that the texture manager can find turns texturing on and recomputes
            // coordinates at the stored scale; a path that cannot be found is kept but texturing
            // stays off.
            if (TexturePath != "")
            {
                sdTextureItem id = document.TextureMng.Find(TexturePath);
                if (id != null)
                {
                    MeshData.TextureID = id.ID;
                    MeshData.TextureOn = true;
                    GenerateTexture(id, TextureScale);
                }
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ReadVersion1(BinaryReader reader)
        {
            // The points the base class read are copied, the list is cleared, and each is added
            // back through Vertices as an sdVertex owned by this polyface, so indices stay the
            // same.
            Point3DList p = new Point3DList(VertexList);
            VertexList.Clear();
            for (int i = 0; i < p.Count; i++)
            {
                Vertices.Add(new norvoTia.MeshIndex.sdVertex(p[i], this));
            }
            int fCount = reader.ReadInt32();
            // Each face is parented before it reads itself, then added through AddFace.
            for (int i = 0; i < fCount; i++)
            {
                norvoTia.MeshIndex.Face3d f = new norvoTia.MeshIndex.Face3d();
                f.SetParentSurface(this);
                f.Deserialize(reader);
                AddFace(f);
            }
            ((Normals.IShadedMesh)this).ReComputeFaceAndVertexNormal();
            // Normals, buffers and bounds are rebuilt right after loading, using the document's
            // active renderer.
            EnsureBuffers(document.ActiveRenderer);
            UpdateBounds();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void AddArcPie(Point3D pDirection, double radius, double radius2)
        {
            int i_count = 30;
            int j_count = 30;
            // Generates a 30-point arc from 90 to 270 degrees at the given radius around the
            // origin and revolves it in 30 steps; radius2 is passed through as the sweep angle in
            // degrees.
            Point3DList drawArcCenter = norvoTia.sdGeometry.sdMath.GenerateArcPie(90d, 270d, radius, radius, i_count, new Point3D(0, 0, 0));
            AddRevolvedSurface(pDirection, radius, i_count, j_count, drawArcCenter, radius2);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void AddArcPieWithPlanes(Point3D pDirection, double radius, int i_count, int j_count, double radius2)
        {
            // Same as AddArcPie with caller-chosen step counts; radius2 again becomes the sweep
            // angle.
            Point3DList drawArcCenter = norvoTia.sdGeometry.sdMath.GenerateArcPie(90d, 270d, radius, radius, i_count, new Point3D(0, 0, 0));
            AddRevolvedSurface(pDirection, radius, i_count, j_count, drawArcCenter, radius2);
        }



        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void AddSphere(double r)
        {
            // Builds a sphere of radius r from a 6 by 6 grid of vertices (5 latitude and 5
            // longitude steps, each including both ends), so the poles lie on the second axis at
            // plus and minus r.
            int lats = 5;
            int longs = 5;
            Point2DList l1 = new norvoTia.sdGeometry.Point2DList();
            int counter = 0;
            int i;
            int j;
            for (i = 0; i <= lats; i++)
            {
                // lat0 runs from 0 to pi and lng from 0 to 2 pi; a point is (r cos lng sin lat, r
                // cos lat, r sin lng sin lat).
                double lat0 = (i) * Math.PI / (lats);
                double z0 = Math.Sin(lat0);
                double zr0 = Math.Cos(lat0);

                for (j = 0; j <= longs; j++)
                {
                    double lng = 2 * (j) * Math.PI / (longs);
                    double x = Math.Sin(lng);
                    double y = Math.Cos(lng);
                    double x0 = (y * z0);
                    double z1 = zr0;
                    double y0 = (x * z0);
                    // Texture coordinates run from 1 down to 0 in both directions, stored as (v,
                    // u) in vertex order so l1 is indexed like the vertices.
                    double v = ((1 - ((double)(j) / (longs))));
                    double u = ((1 - ((double)(i) / (lats))));
                    l1.Add(new Point2D(v, u));
                    AddVertex(new Point3D(r * x0, r * z1, r * y0));
                    counter++;
                }
            }
            for (i = 0; i < lats; i++)
            {
                for (j = 0; j < longs; j++)
                {
                    // Vertex (row i, column j) has zero-based index i * 6 + j; it and it3 are the
                    // same value, and it2 and plnn are the matching vertex in the next row.
                    int it = i * (longs + 1) + j;
                    int it2 = it + longs + 1;
                    int it3 = i * (longs + 1) + j;
                    int plnn = it3 + longs + 1;

                    norvoTia.MeshIndex.Face3d face;
                    // Each grid cell becomes two triangles stored with the third corner repeated,
                    // and each corner's texture coordinate is the entry of l1 for the same vertex;
                    // 5 by 5 cells give 50 faces.
                    face = new norvoTia.MeshIndex.Face3d(it3 + 1, plnn + 1, it3 + 1 + 1, it3 + 1 + 1);
                    AddFace(face);

                    face.textureCoords = new Point2DList();
                    face.textureCoords.Add(l1[it]);
                    face.textureCoords.Add(l1[it2]);

                    face.textureCoords.Add(l1[it + 1]);
                    face.textureCoords.Add(l1[it + 1]);

                    face = new norvoTia.MeshIndex.Face3d(plnn + 1, plnn + 1 + 1, it3 + 1 + 1, it3 + 1 + 1);
                    AddFace(face);

                    face.textureCoords = new Point2DList();
                    face.textureCoords.Add(l1[it2]);
                    face.textureCoords.Add(l1[it2 + 1]);

                    face.textureCoords.Add(l1[it + 1]);
                    face.textureCoords.Add(l1[it + 1]);
                }
            }
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void AddSweptSurface(Point3D pDirection, double radius, int i_count, int j_count, Point3DList drawArcCenter, double mAngle)
        {

            //////avoid modify original, clone point list
            Point3DList clone = new Point3DList();
            int j;
            // The profile is reversed in place: the caller's list is cleared and refilled in
            // reverse order, then rotated by each step below, so after the call it holds the last
            // ring.
            for (j = drawArcCenter.Count - 1; j >= 0; j--)
            {
                clone.Add(drawArcCenter[j]);
            }

            drawArcCenter.Clear();
            drawArcCenter.AddRange(clone);

            // a sdMatrix to apply rotation
            norvoTia.sdGeometry.sdMatrix matrix = new norvoTia.sdGeometry.sdMatrix();
            // the center of rotation
            Point3D center = new Point3D(0d, 0d, 0d);
            // only rotation about y axes
            Point3D axis = new Point3D(0d, 0d, 0d);

            axis.x = 0;
            axis.y = 1;
            axis.z = 0;

            // j_count rings are spread from 0 to mAngle degrees inclusive: mAngle 180 with j_count
            // 7 gives rings 30 degrees apart.
            double angle = mAngle / (j_count - 1);

            norvoTia.MeshIndex.sdVertex vertex = null;

            for (int i = 0; i < j_count; i++)
            {
                // Ring 0 is the profile as given; each later ring rotates the list again about the
                // y axis through the origin, so the rotations add up.
                if (i != 0)
                {
                    // rotation
                    matrix.SetIdentity();
                    matrix.Rotate(axis, center, angle);
                    matrix.TransFormPts(drawArcCenter, drawArcCenter.Count);
                }
                for (j = 0; j < drawArcCenter.Count; j++)
                {
                    vertex = new norvoTia.MeshIndex.sdVertex(drawArcCenter[j], this);
                    Vertices.Add(vertex);
                }
            }
            for (int k = 0; k < drawArcCenter.Count - 1; k++)
            {
                for (int i = 0; i < j_count - 1; i++)
                {
                    if (mAngle == 360 || i <= j_count - 2)
                    {
                        norvoTia.MeshIndex.Face3d face = new norvoTia.MeshIndex.Face3d((i) * (j_count) + 1 + k, (i + 1) * (j_count) + 1 + k, (i + 1) * (j_count) + 1 + 1 + k, (i) * (j_count) + 1 + 1 + k);
                        AddFace(face);
                        face.textureCoords = new Point2DList();
                        // Texture u grows with the ring index over j_count and v with the profile
                        // position over Count - 1.
                        face.textureCoords.Add(new Point2D(((double)i) / j_count, ((double)k + 1) / (drawArcCenter.Count - 1)));
                        face.textureCoords.Add(new Point2D(((double)i) / j_count, ((double)k + 2) / (drawArcCenter.Count - 1)));
                        face.textureCoords.Add(new Point2D(((double)i + 1) / j_count, ((double)k + 2) / (drawArcCenter.Count - 1)));
                        face.textureCoords.Add(new Point2D(((double)i + 1) / j_count, ((double)k + 1) / (drawArcCenter.Count - 1)));
                    }
                }
            }

        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void AddRevolvedFan(Point3D pDirection, double radius, int i_count, int j_count, Point3DList drawArcCenter, double mAngle)
        {


            //////avoid modify original, clone point list
            Point3DList clone = new Point3DList();
            int j;
            for (j = drawArcCenter.Count - 1; j >= 0; j--)
            {
                clone.Add(drawArcCenter[j]);
            }

            drawArcCenter.Clear();
            drawArcCenter.AddRange(clone);

            // a sdMatrix to apply rotation
            norvoTia.sdGeometry.sdMatrix matrix = new norvoTia.sdGeometry.sdMatrix();
            // the center of rotation
            Point3D center = new Point3D(0d, 0d, 0d);
            // only rotation about y axes
            Point3D axis = new Point3D(0d, 0d, 0d);

            axis.x = 0;
            axis.y = 1;
            axis.z = 0;

            // Unlike AddSweptSurface, the step is mAngle / j_count, so with 360 degrees the rings
            // stop one step short of the start and the modulo below closes the gap.
            double angle = mAngle / (j_count);

            // The profile's first and last points become vertices 1 and 2, shared by all rings;
            // each ring then adds only its interior points.
            norvoTia.MeshIndex.sdVertex vertex = new norvoTia.MeshIndex.sdVertex(drawArcCenter[0], this);
            Vertices.Add(vertex);

            vertex = new norvoTia.MeshIndex.sdVertex(drawArcCenter[drawArcCenter.Count - 1], this);
            Vertices.Add(vertex);



            for (int i = 0; i < j_count; i++)
            {
                if (i != 0)
                {
                    // rotation
                    matrix.SetIdentity();
                    matrix.Rotate(axis, center, angle);
                    matrix.TransFormPts(drawArcCenter, drawArcCenter.Count);
                }
                //restart avoiding point1 and point2
                for (j = 1; j < drawArcCenter.Count - 1; j++)
                {
                    vertex = new norvoTia.MeshIndex.sdVertex(drawArcCenter[j], this);
                    Vertices.Add(vertex);
                }
            }

            // The first fan joins vertex 1 to the first interior point of ring i and ring i + 1;
            // with mAngle other than 360 the pair from the last ring back to the first is left
            // out.
            for (int i = 0; i < j_count; i++)

            {
                if (mAngle == 360 || i <= j_count - 2)
                {
                    norvoTia.MeshIndex.Face3d face = new norvoTia.MeshIndex.Face3d(1, (i) * (drawArcCenter.Count - 2) + 2 + 1, ((i + 1) % j_count) * (drawArcCenter.Count - 2) + 2 + 1, 1);
                    AddFace(face);

                }

            }
            // Each band between interior points k and k + 1 is split into two triangles, each
            // stored with its first corner repeated.
            for (int k = 0; k < drawArcCenter.Count - 3; k++)
            {
                for (int i = 0; i < j_count; i++)
                {
                    if (mAngle == 360 || i <= j_count - 2)
                    {
                        norvoTia.MeshIndex.Face3d face = new norvoTia.MeshIndex.Face3d((i) * (drawArcCenter.Count - 2) + 2 + k + 1, (i) * (drawArcCenter.Count - 2) + 2 + k + 1 + 1, ((i + 1) % j_count) * (drawArcCenter.Count - 2) + 2 + k + 1 + 1, (i) * (drawArcCenter.Count - 2) + 2 + k + 1);
                        AddFace(face);

                        face = new norvoTia.MeshIndex.Face3d((i) * (drawArcCenter.Count - 2) + 2 + k + 1, ((i + 1) % j_count) * (drawArcCenter.Count - 2) + 2 + k + 1 + 1, ((i + 1) % j_count) * (drawArcCenter.Count - 2) + 2 + k + 1, (i) * (drawArcCenter.Count - 2) + 2 + k + 1);
                        AddFace(face);
                    }
                }
            }
            // The last fan joins vertex 2 to the last interior point of each pair of rings.
            for (int i = 0; i < j_count; i++)
            {
                if (mAngle == 360 || i <= j_count - 2)
                {
                    norvoTia.MeshIndex.Face3d face = new norvoTia.MeshIndex.Face3d(2, ((i + 1) % j_count) * (drawArcCenter.Count - 2) + drawArcCenter.Count - 1 + 1, (i) * (drawArcCenter.Count - 2) + drawArcCenter.Count - 1 + 1, 2);
                    AddFace(face);

                }

            }


        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void AddRevolvedSurface(Point3D pDirection, double radius, int i_count, int j_count, Point3DList drawArcCenter, double mAngle)
        {


            //////avoid modify original, clone point list
            Point3DList clone = new Point3DList();
            int j;
            for (j = drawArcCenter.Count - 1; j >= 0; j--)
            {
                clone.Add(drawArcCenter[j]);
            }

            drawArcCenter.Clear();
            drawArcCenter.AddRange(clone);

            // a sdMatrix to apply rotation
            norvoTia.sdGeometry.sdMatrix matrix = new norvoTia.sdGeometry.sdMatrix();
            // the center of rotation
            Point3D center = new Point3D(0d, 0d, 0d);
            // only rotation about y axes
            Point3D axis = new Point3D(0d, 0d, 0d);

            axis.x = 0;
            axis.y = 1;
            axis.z = 0;

            // Same layout as AddRevolvedFan, but the bands between interior points are quads with
            // texture coordinates and the result is flipped and moved.
            double angle = mAngle / (j_count);

            // The poles become vertices 1 and 2 only if the vertex list was empty before the call;
            // with a 5-point profile and 4 rings there are 2 + 4 * 3 = 14 vertices, ring i's
            // interior point m at 1-based index i * 3 + 2 + m.
            norvoTia.MeshIndex.sdVertex vertex = new norvoTia.MeshIndex.sdVertex(drawArcCenter[0], this);
            Vertices.Add(vertex);

            vertex = new norvoTia.MeshIndex.sdVertex(drawArcCenter[drawArcCenter.Count - 1], this);
            Vertices.Add(vertex);

            for (int i = 0; i < j_count; i++)
            {
                if (i != 0)
                {
                    // rotation
                    matrix.SetIdentity();
                    matrix.Rotate(axis, center, angle);
                    matrix.TransFormPts(drawArcCenter, drawArcCenter.Count);
                }
                //restart avoiding point1 and point2
                for (j = 1; j < drawArcCenter.Count - 1; j++)
                {
                    vertex = new norvoTia.MeshIndex.sdVertex(drawArcCenter[j], this);
                    Vertices.Add(vertex);
                }
            }

            for (int i = 0; i < j_count; i++)

            {
                if (mAngle == 360 || i <= j_count - 2)
                {
                    norvoTia.MeshIndex.Face3d face = new norvoTia.MeshIndex.Face3d(1, (i) * (drawArcCenter.Count - 2) + 2 + 1, ((i + 1) % j_count) * (drawArcCenter.Count - 2) + 2 + 1, 1);
                    AddFace(face);
                    face.textureCoords = new norvoTia.sdGeometry.Point2DList();
                    // Fan faces at vertex 1 take the texture strip from v 0 to 1 / Count.
                    face.textureCoords.Add(new Point2D(((double)i) / j_count, 0));
                    face.textureCoords.Add(new Point2D(((double)i) / j_count, 1.0 / drawArcCenter.Count));
                    face.textureCoords.Add(new Point2D(((double)i + 1) / j_count, 1.0 / drawArcCenter.Count));
                    face.textureCoords.Add(new Point2D(((double)i + 1) / j_count, 0));
                }

            }
            for (int k = 0; k < drawArcCenter.Count - 3; k++)
            {
                for (int i = 0; i < j_count; i++)
                {
                    if (mAngle == 360 || i <= j_count - 2)
                    {
                        // Band k uses interior points k and k + 1 of rings i and i + 1, the last
                        // joined back to the first through the modulo.
                        norvoTia.MeshIndex.Face3d face = new norvoTia.MeshIndex.Face3d((i) * (drawArcCenter.Count - 2) + 2 + k + 1, (i) * (drawArcCenter.Count - 2) + 2 + k + 1 + 1, ((i + 1) % j_count) * (drawArcCenter.Count - 2) + 2 + k + 1 + 1, ((i + 1) % j_count) * (drawArcCenter.Count - 2) + 2 + k + 1);
                        AddFace(face);
                        face.textureCoords = new norvoTia.sdGeometry.Point2DList();
                        face.textureCoords.Add(new Point2D(((double)i) / j_count, ((double)k + 1) / (drawArcCenter.Count - 1)));
                        face.textureCoords.Add(new Point2D(((double)i) / j_count, ((double)k + 2) / (drawArcCenter.Count - 1)));
                        face.textureCoords.Add(new Point2D(((double)i + 1) / j_count, ((double)k + 2) / (drawArcCenter.Count - 1)));
                        face.textureCoords.Add(new Point2D(((double)i + 1) / j_count, ((double)k + 1) / (drawArcCenter.Count - 1)));
                    }
                }
            }
            for (int i = 0; i < j_count; i++)
            {
                if (mAngle == 360 || i <= j_count - 2)
                {
                    // Fan faces at vertex 2 take the strip from (Count - 1) / Count to v 1.
                    norvoTia.MeshIndex.Face3d face = new norvoTia.MeshIndex.Face3d(2, ((i + 1) % j_count) * (drawArcCenter.Count - 2) + drawArcCenter.Count - 1 + 1, (i) * (drawArcCenter.Count - 2) + drawArcCenter.Count - 1 + 1, 2);
                    AddFace(face);
                    face.textureCoords = new norvoTia.sdGeometry.Point2DList();
                    face.textureCoords.Add(new Point2D(((double)i) / j_count, 1));
                    face.textureCoords.Add(new Point2D(((double)i) / j_count, ((double)drawArcCenter.Count - 1) / drawArcCenter.Count));
                    face.textureCoords.Add(new Point2D(((double)i + 1) / j_count, ((double)drawArcCenter.Count - 1) / drawArcCenter.Count));
                    face.textureCoords.Add(new Point2D(((double)i + 1) / j_count, 1));
                }

            }

            // Every face is reversed after building, flipping the winding of the whole surface,
            // including faces that were in FaceList before this call.
            for (int i = 0; i < FaceList.Count; i++)
            {
                FaceList[i].Reverse();
            }

            // Finally the whole polyface moves by pDirection.
            Move(pDirection);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal override void AssignId(ref int id)
        {
            // After the base id, one id is reserved per vertex, one per face and one more, the
            // handles WriteDxfBody counts up from EntityId: 8 vertices and 6 faces use offsets 1
            // to 8, 9 to 14 and 15.
            base.AssignId(ref id);
            id += VertexList.Count;
            id += FaceList.Count;
            id += 1;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal override void WriteDxfBody(System.IO.StreamWriter sw, Export.DxfWriter dw)
        {
            dw.WriteStringValue(0, Resources.StringTable.GetString2(12364));
            base.WriteDxfBody(sw, dw);

            if (dw.IsSupportedVersion())
            {
                dw.WriteStringValue(100, Resources.StringTable.GetString2(21574));
            }

            // The header writes group codes 66 and 70 with the polyface flag, then the vertex
            // count under 71 and the face count under 72.
            dw.WriteIntValue(66, 1);
            dw.WriteIntValue(70, 64); //is polyfaceMesh
            dw.WriteIntValue(71, VertexList.Count);
            dw.WriteIntValue(72, FaceList.Count);



            // Each vertex record carries its layer and its coordinates under codes 10, 20 and 30,
            // with flag value 192 under code 70.
            for (int i = 0; i < VertexList.Count; i++)
            {
                dw.WriteStringValue(0, Resources.StringTable.GetString2(12974));
                dw.WriteHandle(EntityId + i + 1);
                if (dw.IsSupportedVersion())
                {
                    dw.WriteStringValue(100, Resources.StringTable.GetString2(12990));
                }
                dw.WriteStringValue(8, LayerName);
                if (dw.IsSupportedVersion())
                {
                    dw.WriteStringValue(100, Resources.StringTable.GetString2(21610));
                    dw.WriteStringValue(100, Resources.StringTable.GetString2(21634));
                }


                dw.WriteDoubleValue(10, VertexList[i].x);
                dw.WriteDoubleValue(20, VertexList[i].y);
                dw.WriteDoubleValue(30, VertexList[i].z);

                dw.WriteIntValue(70, 192);
            }
            // Face records use a zero position and flag 128, then the four face indices exactly as
            // stored, 1-based and with their signs, so edges hidden by negative indices stay
            // hidden in the export.
            for (int i = 0; i < FaceList.Count; i++)
            {
                norvoTia.MeshIndex.Face3d face = FaceList[i];
                dw.WriteStringValue(0, Resources.StringTable.GetString2(12974));
                dw.WriteHandle(EntityId + i + VertexList.Count + 1);
                if (dw.IsSupportedVersion())
                {
                    dw.WriteStringValue(100, Resources.StringTable.GetString2(12990));
                }
                dw.WriteStringValue(8, LayerName);
                if (dw.IsSupportedVersion())
                {
                    dw.WriteStringValue(100, Resources.StringTable.GetString2(21682));
                }
                dw.WriteDoubleValue(10, 0);
                dw.WriteDoubleValue(20, 0);
                dw.WriteDoubleValue(30, 0);

                dw.WriteIntValue(70, 128);
                dw.WriteIntValue(71, face.Index[0]);
                dw.WriteIntValue(72, face.Index[1]);
                dw.WriteIntValue(73, face.Index[2]);
                dw.WriteIntValue(74, face.Index[3]);
            }
            // A closing record follows the vertices and faces with its own handle, one past the
            // last face's handle.
            dw.WriteStringValue(0, Resources.StringTable.GetString2(12718));
            dw.WriteHandle(EntityId + FaceList.Count + VertexList.Count + 1);
            if (dw.IsSupportedVersion())
            {
                dw.WriteStringValue(100, Resources.StringTable.GetString2(12990));
            }
            dw.WriteStringValue(8, LayerName);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void RegenAll()
        {
            // Buffers always go stale, normals only for the modes that are on; normals are
            // recomputed and Regen runs right away.
            buffersDirty = true;
            if (ShadedOn)
            {
                ShadeDirty = true;
            }
            if (GouraudOn)
            {
                GouraudDirty = true;
            }
            ((Normals.IShadedMesh)this).ReComputeFaceAndVertexNormal();

            Regen();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static sdPolyface()
        {
            // Runs once before first use of the type; LicenseManager.Validate throws if no valid
            // license is granted, so no polyface can be created without one.
            LicenseManager.Validate(typeof(sdPolyface));
        }
    }
}
