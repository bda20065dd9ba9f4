/*
 * Builds a solid by revolving a closed planar curve about an axis line given by a start point and
 * a direction, and keeps those inputs so the solid can be rebuilt, cloned and saved. ToSolid
 * passes the stored fields to ExtrudeAlongLine. That method samples the curve, moves the samples
 * into the curve's own coordinate frame, and checks that the axis lies in the profile plane and
 * that the profile stays on one side of it. It then revolves the profile and maps the result back
 * with the curve's OCS matrix. Serialize writes a type identifier first so SolidNode can pick this
 * class when reading a tree.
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
using norvoTia.Objects;
using norvoTia.Objects.Solid;
using norvoTia.Interface;
using Geometry2;
using Geometry.Topology;
namespace App.Solids.LinearExtrusion
{
    [LicenseProvider(typeof(LicenseKeyProvider))]
    internal class LinearExtrusionSolid : SolidModels.SolidBase
    {
        /// <summary>
        /// Source curve for the profile. Only polylines, circles, ellipses, arcs and curves produce
        /// a solid; any other entity makes ExtrudeAlongLine return null.
        /// </summary>
        internal sdBase BaseEntity = null;
        internal int Sections = 0;
        internal double Offset = 0;
        internal Point3D StartPoint = new Point3D();
        /// <summary>
        /// The axis runs from StartPoint to StartPoint + Direction, given in the same frame as the
        /// entity; ExtrudeAlongLine converts both points into the curve's local frame.
        /// </summary>
        internal Point3D Direction = new Point3D();
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal LinearExtrusionSolid(sdBase entity,
          int sections, double offset, Point3D start, Point3D direction)
        {
            BaseEntity = entity;
            Sections = sections;
            Offset = offset;
            StartPoint = start;
            Direction = direction;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override sd3dSolid ToSolid()
        {
            sd3dSolid solid = ExtrudeAlongLine(BaseEntity, Sections, Offset, StartPoint, Direction);
            return solid;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override SolidModels.SolidBase Clone()
        {
            LinearExtrusionSolid copy = new LinearExtrusionSolid(BaseEntity, Sections, Offset, StartPoint, Direction);
            return copy;
        }
        /// <summary>
        /// Writes the type identifier that SolidNode.ReadVersion1 matches, then version 1, then the
        /// fields in the order ReadVersion1 reads them back.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void Serialize(BinaryWriter writer)
        {
            #region id
            writer.Write(Resources.StringTable.GetString2(0x4D16));
            #endregion

            int version = 1;
            writer.Write(version);
            BaseEntity.Serialize(writer);
            writer.Write(Sections);
            writer.Write(Offset);
            StartPoint.Serialize(writer);
            Direction.Serialize(writer);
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
        /// <summary>
        /// BaseEntity is rebuilt by CreateShape from a leading string and the data that follows;
        /// the point fields are read into the existing StartPoint and Direction.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReadVersion1(BinaryReader reader)
        {
            BaseEntity = CreateShape(reader.ReadString(), reader);
            Sections = reader.ReadInt32();
            Offset = reader.ReadDouble();
            StartPoint.Deserialize(reader);
            Direction.Deserialize(reader);
        }
        /// <summary>
        /// Sections and offset are passed unchanged to the revolve routines. Rejected input returns
        /// null rather than throwing: an unsupported entity, fewer than three samples, a
        /// self-intersecting profile, an axis outside the profile plane, a profile on both sides of
        /// the axis, or a failed TryRevolve.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static sd3dSolid ExtrudeAlongLine(sdBase entity, int sections, double offset, Point3D start, Point3D direction)
        {
            if ((!(entity is sdLwPolyline)) && (!(entity is sdCircle)) && (!(entity is sdEllipse)) && (!(entity is ArcEntity)) && (!(entity is sdCurve)))
                return null;
            Point3DList samplePoints = new Point3DList();
            if (entity is sdLwPolyline)
            {
                sdLwPolyline polyline = entity as sdLwPolyline;
                samplePoints = polyline.GetSamplePoints();
            }
            else
                entity.GetAllPoint(samplePoints);
            // A closed region needs at least three points; a curve that yields only two samples
            // gives null.
            if (samplePoints.Count < 3) return null;
            sd3dSolid solid = new sd3dSolid();
            sdMatrix ocs = entity.GetOCSMatrix();
            // In the inverse OCS frame the profile lies at constant z, so its x and y can serve as
            // the 2D polygon and the first sample's z can be compared with the axis.
            sdMatrix toLocal = ocs.Inverse();
            toLocal.TransFormPts(samplePoints, samplePoints.Count);
            Polygon profile = new Polygon();
            int i = 0;
            for (i = 0; i < samplePoints.Count; i++)
            {
                profile.profile.Add(new Point2D(samplePoints[i]));
            }
            // A closed curve's samples can repeat the first point at the end; removing it avoids a
            // zero-length closing edge before the self-intersection test.
            if (profile.profile[0].Equal(profile.profile[profile.profile.Count - 1]))
            {
                profile.profile.Remove(profile.profile[profile.profile.Count - 1]);
            }
            if (profile.IsSelfIntersected())
                return null;
            // Clockwise order fixes the winding passed to the revolve routines, whatever direction
            // the curve was drawn in.
            profile = profile.GetClockWise();
            Point3D[] pts = new Point3D[profile.profile.Count];
            for (i = 0; i < pts.Length; i++)
            {
                pts[i] = new Point3D(profile.profile[i]);
            }
            SolidMesh[] meshes = new SolidMesh[pts.Length];
            EdgeSet[] edgeSets = new EdgeSet[pts.Length * 2];
            Point3D pn1 = start + direction;
            toLocal.TransFormPts(ref start);
            toLocal.TransFormPts(ref pn1);
            double threh = 0.000001;
            // Both axis endpoints must lie within 1e-6 of the profile's plane in local z; an axis
            // tilted out of that plane gives null.
            if (Math.Abs(samplePoints[0].z - start.z) > threh || Math.Abs(samplePoints[0].z - pn1.z) > threh)
                return null;
            Line3D ln = new Line3D(start, pn1);
            sdPlane p = new sdPlane();
            // Plane through the axis and the local Z direction. Signed distances from it tell
            // which side of the axis each profile vertex is on.
            p.Set(start, pn1, start + Point3D.UnitZ);
            double p0 = p.DisFromPlane(pts[0]);
            if (Math.Abs(p0) < 0.0000001)
                p0 = 0;
            // Every vertex must be on the same side as the first nonzero distance. Distances under
            // 1e-7 count as zero, so vertices on the axis plane are allowed, but vertices 2
            // through n-2 may not be within 1e-6 of it. Example with four vertices: distances 0,
            // 2, 3, 1 set p0 to 2 and pass; 0, 2, -1, 1 give 2 * -1 < 0 and return null.
            for (i = 1; i < pts.Length; i++)
            {
                double tp = p.DisFromPlane(pts[i]);
                if (i > 1 && i < pts.Length - 1 && Math.Abs(tp) < threh)
                    return null;
                if (Math.Abs(tp) < 0.0000001)
                    tp = 0;
                if (p0 == 0)
                {
                    p0 = tp;
                }
                if (p0 * tp < 0)
                {
                    return null;
                }
            }
            // When the first nonzero distance is negative, the axis is reversed by swapping its
            // ends. If every distance was zero, p0 stays 0 and the axis is kept as given.
            if (p0 < 0)
            {
                ln = new Line3D(pn1, start);
            }
            bool succ = true;
            // If the first and last profile vertices both lie on the axis, RevolveProfile is used
            // and succ stays true. Otherwise TryRevolve fills meshes and edgeSets (two slots per
            // profile vertex) and reports whether it succeeded.
            if (ln.distance(pts[0]) < threh && ln.distance(pts[pts.Length - 1]) < threh)
                solid.RevolveProfile(pts.Length, sections, new Point3DList(pts), ln.Start, ln.End - ln.Start, offset);
            else
                succ = solid.TryRevolve(pts, meshes, edgeSets, sections, offset, ln.Start, ln.End - ln.Start);
            if (!succ)
                return null;
            if (entity is sdCircle)
            {
                for (i = 0; i < edgeSets.Length; i++)
                {
                    if (edgeSets[i] == null || edgeSets[i].IsMarked)
                        continue;
                }
            }
            else if (entity is sdLwPolyline)
            {
                // For a polyline source, each edge set not yet marked is marked when it contains
                // one of the entity's vertices.
                for (i = 0; i < edgeSets.Length; i++)
                {
                    if (edgeSets[i] != null && (!edgeSets[i].IsMarked))
                    {
                        bool found = false;
                        int j = 0;
                        for (j = 0; j < entity.VertexList.Count; j++)
                        {
                            if (edgeSets[i].ContainsPoint(entity.VertexList[j]))
                            {
                                found = true;
                                edgeSets[i].SetMarked(true);
                                break;
                            }
                        }
                        if (!found)
                        {
                            edgeSets[i].SetMarked(false);
                        }
                    }
                }
            }
            // Maps the solid from the curve's local frame back to the frame the entity is defined
            // in.
            solid.ApplyMatrix(ocs);
            return solid;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        static LinearExtrusionSolid()
        {
            LicenseManager.Validate(typeof(LinearExtrusionSolid));
        }
    }
}
