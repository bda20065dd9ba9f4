/*
 * Builds a solid by sweeping a closed planar profile along a list of path points, and keeps the
 * profile entity and path so the solid can be regenerated, cloned and saved. SweepPoints centres
 * the profile samples on the entity's centroid and flattens them into a counter-clockwise polygon.
 * It then rotates the polygon by 90 about the X axis and passes it with the path to
 * BuildRefinedSweptSurface. Serialize writes a type identifier first so SolidNode can choose this
 * class when loading a tree; the remaining fields are read back in the order written.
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
using Geometry2;
namespace App.Solids.PointSweep
{
    [LicenseProvider(typeof(LicenseKeyProvider))]
    internal class PointListSolid : SolidModels.SolidBase
    {
        internal sdBase BaseEntity = null;
        internal Point3DList Points = null;
        internal int Reserved;
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal PointListSolid(sdBase entity, Point3DList points)
        {
            BaseEntity = entity;
            // A null argument leaves Points null; otherwise the solid keeps a new Point3DList
            // built from the argument, not the caller's list object. Serialize needs Points to be
            // set.
            if (points != null)
                Points = new Point3DList(points);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override sd3dSolid ToSolid()
        {
            sd3dSolid solid = SweepPoints(BaseEntity, Points);
            return solid;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override SolidModels.SolidBase Clone()
        {
            // The constructor builds a new point list from Points, while BaseEntity is shared with
            // the source.
            PointListSolid copy = new PointListSolid(BaseEntity, Points);
            return copy;
        }
        /// <summary>
        /// Layout after the identifier: version 1, the entity, a point count, then that many
        /// points.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void Serialize(BinaryWriter writer)
        {
            #region id
            writer.Write(Resources.StringTable.GetString2(0x4D34));
            #endregion

            int version = 1;
            writer.Write(version);
            BaseEntity.Serialize(writer);
            writer.Write(Points.Count);
            for (int i = 0; i < Points.Count; i++)
            {
                Points[i].Serialize(writer);
            }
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
            // Points is replaced with a new list and filled with exactly the stored count; a count
            // of 0 leaves it empty.
            Points = new Point3DList();
            BaseEntity = CreateShape(reader.ReadString(), reader);
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                Point3D point = new Point3D();
                point.Deserialize(reader);
                Points.Add(point);
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static sd3dSolid SweepPoints(sdBase entity, Point3DList path)
        {
            if (entity as IPlanarEntity == null)
                return null;
            if (path == null) return null;
            List<int> segments = new List<int>();
            Point3DList samplePoints = new Point3DList();
            if (entity is sdLwPolyline)
            {
                sdLwPolyline polyline = entity as sdLwPolyline;
                samplePoints = polyline.GetSamplePoints();
            }
            else
                entity.GetAllPoint(samplePoints);
            if (samplePoints.Count < 3) return null;
            sd3dSolid solid = new sd3dSolid();
            sdMatrix ocs = entity.GetOCSMatrix();
            sdMatrix toLocal = ocs.Inverse();
            toLocal.TransFormPts(samplePoints, samplePoints.Count);
            IPlanarEntity planar = entity as IPlanarEntity;
            Point3D centroid = planar.Centroid;
            toLocal.TransFormPts(ref centroid);
            Polygon profile = new Polygon();
            int i = 0;
            for (i = 0; i < samplePoints.Count; i++)
            {
                // Subtracting the centroid, which has also been moved into the local frame, puts
                // the profile's centre at the origin. Example: a sample at (5, 3) with centroid
                // (4, 2) becomes (1, 1).
                samplePoints[i] = samplePoints[i] - centroid;
                profile.profile.Add(new Point2D(samplePoints[i]));
            }
            if (profile.profile[0].Equal(profile.profile[profile.profile.Count - 1]))
            {
                profile.profile.Remove(profile.profile[profile.profile.Count - 1]);
            }
            // The self-intersection test is skipped when the global
            // IgnoreSolidExtrudedSelfIntersectCheck flag is set.
            if (!sd3dSolid.IgnoreSolidExtrudedSelfIntersectCheck && profile.IsSelfIntersected())
                return null;
            try
            {
                // Counter-clockwise order here, unlike the clockwise order LinearExtrusionSolid
                // uses before revolving.
                profile = profile.GetAntiClockWise();
                sdMatrix matrix = new sdMatrix();
                toLocal = matrix.Inverse();
                sdMatrix rotation = new sdMatrix();
                rotation.SetIdentity();
                // The profile lies in the XY plane; this matrix is a 90 rotation about the X axis
                // through the origin and is applied to the profile during the sweep.
                rotation.Rotate(new Point3D(1, 0, 0), new Point3D(0, 0, 0), 90);
                // The path points are passed as stored, without the entity's inverse OCS, and
                // segments is an empty list.
                solid.BuildRefinedSweptSurface(new Point2DList(profile.profile.ToArray()), rotation, path, segments);
                solid.Regen();
            }
            catch (Exception)
            {
                return null;
            }
            return solid;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        static PointListSolid()
        {
            LicenseManager.Validate(typeof(PointListSolid));
        }
    }
}
