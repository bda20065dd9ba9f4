/*
 * Flattens 3D face entities into float arrays of vertices, normals and texture coordinates, sized
 * at four vertices per face and three floats per vertex. Each builder first counts faces to size
 * the arrays. It then lets each item write its own data, sharing a running offset and vertex count
 * by ref. NeedsRebuild gates both builders: a completed build clears it, and the buffers stay
 * unchanged until it is set again. BuildFromBases reuses arrays while they are large enough,
 * whereas BuildFromHoldObjects allocates new ones on every build.
 */
namespace DxfExport.FaceMeshes
{
    using System;
    using System.Collections;
    using LicenseKeyProvider = Licensing3.LicenseKeyProvider;
    using sd3DFace = norvoTia.Objects.sd3DFace;
    using sdBase = norvoTia.Objects.sdBase;
    using sdHoldObj = norvoTia.Objects.sdHoldObj;

    [Serializable]
    [global::System.ComponentModel.LicenseProviderAttribute(typeof(LicenseKeyProvider))]
    internal class FaceMeshBuffer
    {
        /// <summary>
        /// Starts true so that the first build runs. Both builders return at once while it is
        /// false.
        /// </summary>
        internal bool NeedsRebuild = true;
        internal bool IsRenderable = true;
        internal bool IsEnabled = true;
        internal float[] NormalBuffer;
        internal float[] VertexBuffer;
        internal float[] TexCoordBuffer;
        /// <summary>
        /// Count of vertices actually written. It can be lower than the array length divided by
        /// three when BuildFromBases reuses larger arrays.
        /// </summary>
        internal int VertexCount;
        /// <summary>
        /// Vertex capacity of the arrays allocated by BuildFromBases, and set only there. It is
        /// zero until the first allocation, so the first non-empty build always allocates.
        /// </summary>
        internal int BufferCapacity;

        /// <summary>
        /// Drops the three array references only. NeedsRebuild, VertexCount and BufferCapacity keep
        /// their values.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void ReleaseBuffers()
        {
            NormalBuffer = null;
            VertexBuffer = null;
            TexCoordBuffer = null;
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public FaceMeshBuffer()
        {
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static FaceMeshBuffer()
        {
            global::System.ComponentModel.LicenseManager.Validate(typeof(FaceMeshBuffer));
        }

        /// <summary>
        /// Each ArrayList item is cast with "as", so an item that is not an sdHoldObj becomes null
        /// and throws when its pObj is read.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void BuildFromHoldObjects(ArrayList holdObjects, bool skipHidden, norvoTia.sdGeometry.sdMatrix matrix)
        {
            if (NeedsRebuild)
            {
                int index;
                int vertexTotal = 0;

                sdHoldObj faceHold;
                sdHoldObj holdItem;
                if (skipHidden)
                {
                    for (index = 0; index < holdObjects.Count; index++)
                    {
                        faceHold = holdObjects[index] as sdHoldObj;
                        if (faceHold.pObj is sd3DFace)
                        {
                            vertexTotal += 4;
                        }
                    }
                }
                else
                {
                    for (index = 0; index < holdObjects.Count; index++)
                    {
                        holdItem = holdObjects[index] as sdHoldObj;
                        if (holdItem.pObj is sd3DFace)
                        {
                            vertexTotal += 4;
                        }
                    }
                }
                // The arrays are cleared before the empty check. With no faces they end up null,
                // VertexCount keeps its old value and NeedsRebuild stays true, so the next call
                // counts again.
                this.VertexBuffer = null;
                this.TexCoordBuffer = null;
                this.NormalBuffer = null;
                if (vertexTotal == 0)
                {
                    return;
                }
                // Four vertices per face and three floats per vertex: two faces give 8 vertices
                // and arrays of 24 floats each.
                this.VertexBuffer = new float[vertexTotal * 3];
                this.NormalBuffer = new float[vertexTotal * 3];
                this.TexCoordBuffer = new float[vertexTotal * 3];
                int offset = 0;
                this.VertexCount = 0;
                // Every hold object is passed to FillBuffers along with the matrix. Offset and
                // VertexCount are shared by ref across these calls.
                for (index = 0; index < holdObjects.Count; index++)
                {
                    sdHoldObj holdObj = holdObjects[index] as sdHoldObj;
                    holdObj.FillBuffers(this.VertexBuffer, this.NormalBuffer, this.TexCoordBuffer, ref offset, ref this.VertexCount, matrix);
                }
                this.NeedsRebuild = false;
            }
        }

        /// <summary>
        /// Only faces that are not Frozen are counted, and the fill loop below skips frozen faces
        /// in the same way.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void BuildFromBases(global::System.Collections.Generic.List<sdBase> entities, bool skipHidden)
        {
            if (NeedsRebuild)
            {
                int index;
                int vertexTotal = 0;
                if (skipHidden)
                {
                    for (index = 0; index < entities.Count; index++)
                    {
                        sdBase entity = entities[index];
                        if (!entity.Frozen && (entity is sd3DFace))
                        {
                            vertexTotal += 4;
                        }
                    }
                }
                else
                {
                    foreach (sdBase item in entities)
                    {
                        if (!item.Frozen && (item is sd3DFace))
                        {
                            vertexTotal += 4;
                        }
                    }
                }
                // With no faces, VertexCount is 0 and the build counts as done, while any earlier
                // arrays stay in place.
                VertexCount = vertexTotal;
                if (vertexTotal == 0)
                {
                    NeedsRebuild = false;
                    return;
                }
                // Growth adds 10000 vertices of headroom. For example, 3 faces give 12 vertices,
                // which exceeds the initial capacity of 0, so capacity becomes 10012 and each
                // array holds 30036 floats. A later build of 20 faces (80 vertices) then reuses
                // them.
                if (vertexTotal > BufferCapacity)
                {
                    BufferCapacity = vertexTotal + 10000;
                    VertexBuffer = null;
                    TexCoordBuffer = null;
                    NormalBuffer = null;
                    VertexBuffer = new float[BufferCapacity * 3];
                    NormalBuffer = new float[BufferCapacity * 3];
                    TexCoordBuffer = new float[BufferCapacity * 3];
                }
                {
                    // Offset and VertexCount restart at zero for each build. GetTriangles receives
                    // only the unfrozen faces counted above.
                    sdBase face; int offset = 0;
                    VertexCount = 0;
                    for (index = 0; index < entities.Count; index++)
                    {
                        face = entities[index];
                        if (!face.Frozen && (face is sd3DFace))
                        {
                            face.GetTriangles(VertexBuffer, NormalBuffer, TexCoordBuffer, ref offset, ref VertexCount);
                        }
                    }
                    NeedsRebuild = false;
                }
            }
        }
    }
}
