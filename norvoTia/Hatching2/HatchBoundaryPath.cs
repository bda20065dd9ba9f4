/*
 * Stores a hatch boundary as an ordered list of edges (arcs, lines and ellipses) and routes each
 * geometry, export and bounds call to those edges in list order. Binary serialization writes a tag
 * string, a version number and the edges; deserialization starts at the version and rebuilds the
 * edges by tag name. The scan-line intersection methods flatten all edges into one point list with
 * GetPoints and test each consecutive pair, plus the closing pair from last to first, against the
 * segment a–b. Most members read the list through GetHatches, so SetHatches swaps what every later
 * call sees.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using norvoTia.External;
using norvoTia.External.Rendering;
using norvoTia.Frustum;
using norvoTia.Hatch;
using norvoTia.sdGeometry;
using Licensing3;
using OffsetTools;
using Export;

namespace Hatching2
{
    [LicenseProvider(typeof(LicenseKeyProvider))]
    internal class HatchBoundaryPath : BoundaryPath
    {
        /// <summary>
        /// The edge list this path owns. The constructor starts it empty, and Clone, ReadVersion1
        /// and Dispose rebuild or clear it in place.
        /// </summary>
        private List<Hatch> hatches;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<Hatch> GetHatches()
        {
            return this.hatches;
        }

        /// <summary>
        /// Stores the given list reference itself, so later changes made through the caller's list
        /// also show here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetHatches(List<Hatch> a)
        {
            this.hatches = a;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public HatchBoundaryPath() : base()
        {
            this.hatches = new List<Hatch>();
        }

        /// <summary>
        /// Runs once, before the first use of the type; LicenseManager.Validate throws if no valid
        /// license is found, which stops any instance being made.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static HatchBoundaryPath()
        {
            LicenseManager.Validate(typeof(HatchBoundaryPath));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void Serialize(BinaryWriter a)
        {
            a.Write(Resources.StringTable.GetString2(20708));
            // Format version 1 is the only one Deserialize accepts, so the two must change
            // together.
            int i32 = 1;
            a.Write(i32);
            a.Write(GetHatches().Count);
            for (int i = 0; i < GetHatches().Count; i++)
            {
                GetHatches()[i].Serialize(a);
            }
        }

        /// <summary>
        /// Expects the reader to be positioned at the version number; the tag string that Serialize
        /// writes first is not read here. Any version other than 1 throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void Deserialize(BinaryReader a)
        {
            int version = a.ReadInt32();
            switch (version)
            {
                case 1:
                    this.ReadVersion1(a);
                    break;
                default:
                    throw new Exception(Resources.StringTable.GetString2(16));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReadVersion1(BinaryReader a)
        {
            // Existing edges are dropped, so reading replaces the path's contents rather than
            // appending to them.
            GetHatches().Clear();
            int edgeCount = a.ReadInt32();
            for (int i = 0; i < edgeCount; i++)
            {
                string name = a.ReadString();
                // Each entry is a tag name followed by that edge's own data. A name matching none
                // of the three tags adds nothing and reads no further bytes for that entry.
                if (name.Equals(Resources.StringTable.GetString2(20630)))
                {
                    HatchArc hatchArc = new HatchArc();
                    hatchArc.Deserialize(a);
                    GetHatches().Add(hatchArc);
                }
                else if (name.Equals(Resources.StringTable.GetString2(20650)))
                {
                    HatchLine hatchLine = new HatchLine();
                    hatchLine.Deserialize(a);
                    GetHatches().Add(hatchLine);
                }
                else if (name.Equals(Resources.StringTable.GetString2(20602)))
                {
                    HatchEllipse hatchEllipse = new HatchEllipse();
                    hatchEllipse.Deserialize(a);
                    GetHatches().Add(hatchEllipse);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override BoundaryPath Clone()
        {
            HatchBoundaryPath clone = new HatchBoundaryPath();
            int count = GetHatches().Count;
            for (int i = 0; i < count; i++)
            {
                // Each edge is copied with its own Clone, so transforming the copy leaves this
                // path's edges as they are.
                clone.GetHatches().Add(GetHatches()[i].Clone());
            }
            return clone;
        }

        /// <summary>
        /// Appends to c the value reported as scanParam for every edge crossed by segment a–b; d
        /// and e are passed through to the solver. Both parameters must lie in [0,1], ends
        /// included. For example, a scan from (0,0) to (10,0) crossing an edge at x = 4 would add
        /// 0.4. Because the ends are inclusive, a crossing exactly at a shared vertex can be added
        /// once for each of the two edges that meet there.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void CollectIntersections(ref Point3D a, ref Point3D b, List<double> c, ref double d, ref double e)
        {
            Point3DList points = GetPoints();
            // Fewer than three points cannot enclose an area, so nothing is added. The float
            // variants below only stop on an empty list.
            if (points.Count < 3)
            {
                return;
            }
            double edgeParam = 0.0;
            double scanParam = 0.0;
            int i = points.Count - 1;
            Point3D[] _array = points._array;
            for (int j = 0; j < i; j++)
            {
                sdMath.SolveLinearPair3D(a, b, _array[j], _array[j + 1], out scanParam, out edgeParam, d, e);
                if (((edgeParam >= 0.0 && edgeParam <= 1.0) && scanParam >= 0.0) && scanParam <= 1.0)
                {
                    c.Add(scanParam);
                }
            }
            // The closing edge joins the last point back to the first, treating the point list as
            // a closed polygon.
            sdMath.SolveLinearPair3D(a, b, _array[i], _array[0], out scanParam, out edgeParam, d, e);
            if (((edgeParam >= 0.0 && edgeParam <= 1.0) && scanParam >= 0.0) && scanParam <= 1.0)
            {
                c.Add(scanParam);
            }
        }

        /// <summary>
        /// Same edge walk as CollectIntersections, in float and through a different solver. With a
        /// single point, i is 0, so the loop is skipped and only the degenerate edge from that
        /// point to itself is tested.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void CollectUniqueIntersections(ref Point3D a, ref Point3D b, List<float> c, ref float d, ref float e)
        {
            Point3DList points = GetPoints();
            if (points.Count == 0)
            {
                return;
            }
            float edgeParam = 0.0f;
            float scanParam = 0.0f;
            int i = points.Count - 1;
            Point3D[] _array = points._array;
            for (int j = 0; j < i; j++)
            {
                sdMathX.LineIntersection2D_a10xNotEqualTo0(ref a, ref b, ref _array[j], ref _array[j + 1], out scanParam, out edgeParam, ref d, ref e);
                if (((edgeParam >= 0.0f && edgeParam <= 1.0f) && scanParam >= 0.0f) && scanParam <= 1.0f)
                {
                    c.Add(scanParam);
                }
            }
            sdMathX.LineIntersection2D_a10xNotEqualTo0(ref a, ref b, ref _array[i], ref _array[0], out scanParam, out edgeParam, ref d, ref e);
            if (((edgeParam >= 0.0f && edgeParam <= 1.0f) && scanParam >= 0.0f) && scanParam <= 1.0f)
            {
                c.Add(scanParam);
            }
        }

        /// <summary>
        /// Mirrors CollectUniqueIntersections but calls the EqualTo0 solver variant; the edge walk
        /// and the [0,1] filter are the same.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void CollectVerticalIntersections(ref Point3D a, ref Point3D b, List<float> c, ref float d, ref float e)
        {
            Point3DList points = GetPoints();
            if (points.Count == 0)
            {
                return;
            }
            float edgeParam = 0.0f;
            float scanParam = 0.0f;
            // An empty path returns above, so the closing-edge call never indexes element -1.
            int i = points.Count - 1;
            Point3D[] _array = points._array;
            for (int j = 0; j < i; j++)
            {
                sdMathX.LineIntersection2D_a10xEqualTo0(ref a, ref b, ref _array[j], ref _array[j + 1], out scanParam, out edgeParam, ref d, ref e);
                if (((edgeParam >= 0.0f && edgeParam <= 1.0f) && scanParam >= 0.0f) && scanParam <= 1.0f)
                {
                    c.Add(scanParam);
                }
            }
            sdMathX.LineIntersection2D_a10xEqualTo0(ref a, ref b, ref _array[i], ref _array[0], out scanParam, out edgeParam, ref d, ref e);
            if (((edgeParam >= 0.0f && edgeParam <= 1.0f) && scanParam >= 0.0f) && scanParam <= 1.0f)
            {
                c.Add(scanParam);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddHatch(Hatch a)
        {
            GetHatches().Add(a);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void Transform(sdMatrix a)
        {
            // pList is emptied before each edge applies the matrix to its own geometry.
            pList.Clear();
            int i = 0;
            while (i < GetHatches().Count)
            {
                GetHatches()[i].Transform(a);
                i++;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Point3D GetFirstPoint()
        {
            // Throws ArgumentOutOfRangeException when the path has no edges.
            return GetHatches()[0].FirstPoint();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Point3DList GetPoints()
        {
            // A new list is built on every call, so callers such as PointCount and the
            // intersection methods redo the whole concatenation each time. Points shared by
            // adjacent edges are not merged.
            Point3DList points = new Point3DList();
            int i = 0;
            while (i < GetHatches().Count)
            {
                points.AddRange(GetHatches()[i].GetPoints());
                i++;
            }
            return points;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override int PointCount()
        {
            // Counts the points of every edge in the path; an empty path has none.
            return GetPoints().Count;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override bool IsInsideFrustum(sdFrustumClass a)
        {
            // The path counts as inside only if every edge is; one edge outside returns false, and
            // a path with no edges returns true.
            for (int i = 0; i < GetHatches().Count; ++i)
            {
                if (GetHatches()[i].IsWithinFrustum(a))
                {
                    continue;
                }
                return false;
            }
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void WriteDxf(StreamWriter xml, DxfWriter partHeader)
        {
            // In DXF hatch boundary data, group 92 holds the path type flags, 93 the edge count
            // that must match the edges written next, and 97 the number of source boundary
            // objects, written here as 0.
            partHeader.WriteIntValue(92, 1);
            partHeader.WriteIntValue(93, GetHatches().Count);
            for (int i = 0; i < GetHatches().Count; ++i)
            {
                GetHatches()[i].WriteDxf(xml, partHeader);
            }

            partHeader.WriteIntValue(97, 0);
        }

        /// <summary>
        /// Only widens a and b, so the caller must seed them first; an empty path leaves them
        /// unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void GetExtents(ref Point3D a, ref Point3D b)
        {
            int i = 0;
            while (i < GetHatches().Count)
            {
                GetHatches()[i].ExpandBounds(ref a, ref b);
                i++;
            }
        }

        /// <summary>
        /// Same as the overload above, but each edge measures its extent under matrix c.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void GetExtents(ref Point3D a, ref Point3D b, sdMatrix c)
        {
            int j = 0;
            while (j < GetHatches().Count)
            {
                GetHatches()[j].ExpandBounds(ref a, ref b, c);
                ++j;
            }
        }

        /// <summary>
        /// Each edge releases its points first, then the list is emptied; the path stays usable
        /// afterwards, with no edges.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void Dispose()
        {
            int i = 0;
            while (i < GetHatches().Count)
            {
                GetHatches()[i].ReleasePoints();
                i++;
            }
            GetHatches().Clear();
        }

        /// <summary>
        /// Widens a and b by each edge's extent as measured through renderer c, so a and b must be
        /// seeded by the caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void GetWindowExtents(ref Point3D a, ref Point3D b, IRenderer c)
        {
            for (int i = 0; i < GetHatches().Count; i++)
            {
                GetHatches()[i].ExpandWindowBounds(ref a, ref b, c);
            }
        }

        /// <summary>
        /// Each edge updates the shared probes in turn, so the result reflects every edge in the
        /// path.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void FindExtremes(BoundsProbe center, BoundsProbe plane1, BoundsProbe plane2, BoundsProbe plane3, sdFrustum aabb)
        {
            for (int i = 0; i < GetHatches().Count; i++)
            {
                GetHatches()[i].FindExtremePoints(center, plane1, plane2, plane3, aabb);
            }
        }
    }
}
