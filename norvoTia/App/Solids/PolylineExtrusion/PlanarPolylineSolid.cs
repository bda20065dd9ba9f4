/*
 * Builds a solid by sweeping a closed planar profile along a lightweight polyline path. It stores
 * the profile entity, the path and an optional anchor vertex index for regeneration, cloning and
 * saving. ExtrudePolyline takes the profile in its own OCS frame and shifts it so the anchor (a
 * chosen vertex or the centroid) sits at the origin. It then sweeps the profile along the path's
 * samples, taken in the path's OCS frame together with the path's vertex sample indices, and
 * places the result with the path's OCS matrix. Serialize writes a type identifier so SolidNode
 * can select this class when loading.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Licensing3;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using norvoTia.sdGeometry;
using norvoTia;
using norvoTia.Interface;
using norvoTia.Objects;
using norvoTia.Objects.Solid;
namespace App.Solids.PolylineExtrusion
{
    [LicenseProvider(typeof(LicenseKeyProvider))]
    internal class PlanarPolylineSolid : SolidModels.SolidBase
    {
        internal sdBase BaseEntity = null;
        internal sdLwPolyline Polyline = null;
        /// <summary>
        /// Index into BaseEntity.VertexList of the point moved to the origin; -1 or an index past
        /// the end uses the centroid instead.
        /// </summary>
        internal int BaseVertexIndex;
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal PlanarPolylineSolid(sdBase entity, sdLwPolyline polyline, int vertexIndex)
        {
            BaseEntity = entity;
            Polyline = polyline;
            BaseVertexIndex = vertexIndex;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override sd3dSolid ToSolid()
        {
            sd3dSolid solid = ExtrudePolyline(BaseEntity, Polyline, BaseVertexIndex);
            return solid;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override SolidModels.SolidBase Clone()
        {
            // The copy shares BaseEntity and Polyline with the source.
            PlanarPolylineSolid copy = new PlanarPolylineSolid(BaseEntity, Polyline, BaseVertexIndex);
            return copy;
        }
        /// <summary>
        /// Layout after the identifier: version 1, profile entity, path polyline, anchor index.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void Serialize(BinaryWriter writer)
        {
            #region id
            writer.Write(Resources.StringTable.GetString2(0x4CF2));
            #endregion

            int version = 1;
            writer.Write(version);
            BaseEntity.Serialize(writer);
            Polyline.Serialize(writer);
            writer.Write(BaseVertexIndex);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void Deserialize(BinaryReader reader)
        {
            int version = reader.ReadInt32();
            switch (version)
            {
                case 1:
                    ReadVersion1(reader);
                    break;
                default:
                    throw new Exception(Resources.StringTable.GetString2(0x10));
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReadVersion1(BinaryReader reader)
        {
            BaseEntity = CreateShape(reader.ReadString(), reader);
            // The path is created the same way and cast. A shape that is not an sdLwPolyline
            // leaves Polyline null, and ExtrudePolyline then returns null.
            Polyline = CreateShape(reader.ReadString(), reader) as sdLwPolyline;
            BaseVertexIndex = reader.ReadInt32();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static sd3dSolid ExtrudePolyline(sdBase entity, sdLwPolyline path, int vertexIndex)
        {
            if (entity as IPlanarEntity == null)
                return null;
            if (path == null) return null;
            List<int> segs = new List<int>();
            Point3DList pts3d = new Point3DList();
            if (entity is sdLwPolyline)
            {
                sdLwPolyline polyline = entity as sdLwPolyline;
                pts3d = polyline.GetSamplePoints();
            }
            else
                entity.GetAllPoint(pts3d);
            if (pts3d.Count < 3) return null;
            sd3dSolid solid = new sd3dSolid();
            sdMatrix ocs = entity.GetOCSMatrix();
            sdMatrix toLocal = ocs.Inverse();
            toLocal.TransFormPts(pts3d, pts3d.Count);
            IPlanarEntity planar = entity as IPlanarEntity;
            Point3D origin = planar.Centroid;
            // Example: with four vertices, index 2 anchors the profile at vertex 2, while -1 or 4
            // keeps the centroid. The chosen point is converted with the profile's inverse OCS,
            // the same as the samples.
            if (vertexIndex != -1 && vertexIndex < entity.VertexList.Count)
            {
                origin = entity.VertexList[vertexIndex];
            }
            toLocal.TransFormPts(ref origin);
            Polygon profile = new Polygon();
            int i = 0;
            for (i = 0; i < pts3d.Count; i++)
            {
                // Each sample is shifted so the anchor lands at the origin of the 2D profile.
                pts3d[i] = pts3d[i] - origin;
                profile.profile.Add(new Point2D(pts3d[i]));
            }
            if (profile.profile[0].Equal(profile.profile[profile.profile.Count - 1]))
            {
                profile.profile.Remove(profile.profile[profile.profile.Count - 1]);
            }
            if (!sd3dSolid.IgnoreSolidExtrudedSelfIntersectCheck && profile.IsSelfIntersected())
                return null;
            profile = profile.GetAntiClockWise();
            // From here on, ocs and toLocal refer to the path's frame; the profile's frame is no
            // longer used, and the path samples are expressed in the path's local coordinates.
            ocs = path.GetOCSMatrix();
            toLocal = ocs.Inverse();
            Point3DList pathPoints = path.GetSamplePoints();
            toLocal.TransFormPts(pathPoints, pathPoints.Count);
            segs = path.GetVertexSampleIndices();
            sdMatrix rotation = new sdMatrix();
            rotation.SetIdentity();
            // The same 90 rotation about the X axis as in SweepPoints, applied to the XY profile
            // for the sweep.
            rotation.Rotate(new Point3D(1, 0, 0), new Point3D(0, 0, 0), 90);
            solid.BuildSweptSurface(new Point2DList(profile.profile.ToArray()), rotation, pathPoints, segs);
            // Maps the swept solid from the path's local frame back to the frame the path is
            // defined in.
            solid.ApplyMatrix(ocs);
            return solid;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        static PlanarPolylineSolid()
        {
            LicenseManager.Validate(typeof(PlanarPolylineSolid));
        }
    }
}
