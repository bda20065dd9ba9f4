/*
 * Defines a ray entity, RayObject, and a fixed pickable segment, sdSelectLine. A RayObject keeps a
 * base vertex and a direction vertex in VertexList, plus a second two-point list,
 * PrivateModifyingPts, holding the base point and a far point. Many draw, bound, cull and dash
 * routines use that second list, while Draw, DrawColored, snapping, DXF export and transformed
 * bounds use VertexList. GenEndPoint, reached through Regen, rebuilds the far point and
 * repositions the second vertex from the active renderer and view, so a document with an active
 * renderer must exist before it runs. sdSelectLine fixes its endpoints, midpoint and bounding
 * sphere at construction, draws itself in a running pick color, and exchanges intersection
 * snapping with other objects through AddSnapPoints.
 */
using norvoTia.External.Rendering;
using norvoTia.External;
using norvoTia.External.External;
using norvoTia.Interface;
using norvoTia.sdGeometry;
using norvoTia;
using System.Security;
using System.IO;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using norvoTia.Frustum;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using FrustumCulling;
using CullingLines;
using DrawState;
using SceneObjects;
using RayHolders;
using Drawing.Lines;
using Export;


namespace norvoTia.Objects
{
    /// <summary>
    /// A ray built from a base vertex and a direction vertex. GenEndPoint recomputes VertexList[1]
    /// from the base point, the line through both vertices and the current view, so after any Regen
    /// the second vertex is not necessarily where it was placed.
    /// </summary>
    [Serializable()]
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
  public class RayObject:sdBase,IUnlitGeometry,IUnLitSingleRender,IDynamicVertex
    {
        /// <summary>
        /// Drawn points used instead of VertexList by several routines: index 0 is the base point
        /// and index 1 a point far along the ray, both written by GenEndPoint. Constructors and
        /// ReadVersion1 seed two zero points so that indexes 0 and 1 exist before GenEndPoint
        /// writes them.
        /// </summary>
        Point3DList PrivateModifyingPts;
        /// <summary>
        /// Shared by all instances; raised once per constructor call and once per OnSelected call,
        /// and never lowered in this class.
        /// </summary>
        public static int Counter;
        /// <summary>
        /// World length that GenEndPoint finds for 50 window units at the base point; holds 1 until
        /// the first rebuild.
        /// </summary>
        double ModifyPt0;

        /// <summary>
        /// Does not call GenEndPoint, so PrivateModifyingPts stays at two zero points until Regen
        /// runs.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public RayObject(Point3D v0, Point3D v1)
        {
            Counter++;
            this.VertexList = new Point3DList(2);
            this.VertexList.Add(v0);
            this.VertexList.Add(v1);
            PrivateModifyingPts = new Point3DList(2);
            PrivateModifyingPts.Add(new Point3D(0, 0, 0));
            PrivateModifyingPts.Add(new Point3D(0, 0, 0));
            ModifyPt0 = 1;
        }

        /// <summary>
        /// Leaves VertexList empty with room for two points; vertices must be supplied before any
        /// member that reads VertexList[0] or VertexList[1].
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public RayObject()
        {
            PrivateModifyingPts = new Point3DList(2);
            ModifyPt0 = 1;
            this.VertexList = new Point3DList(2);
            Counter++;
            PrivateModifyingPts.Add(new Point3D(0, 0, 0));
            PrivateModifyingPts.Add(new Point3D(0, 0, 0));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static RayObject()
        {
            // Runs once before the type is first used; LicenseManager.Validate throws
            // LicenseException when no licence can be granted, and the type cannot be used after
            // that.
            LicenseManager.Validate(typeof(RayObject));
        }

        public Point3D BasePoint
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.VertexList[0];
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {

            }
        }

        public Point3D SecondPoint
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.VertexList[1];
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {

            }
        }

        /// <summary>
        /// Culls against the drawn segment from the base point to the far point rather than the
        /// shorter vertex segment, so the ray is tested over its whole drawn length.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override FrustumCullShape CreateCullInfo()
        {
            FrustumCullShape ll = new FrustumCullShape();
            ll.Lines.Add(new LineItem(PrivateModifyingPts[0], PrivateModifyingPts[1]));
            return ll;
        }

        /// <summary>
        /// Copies exactly Count points out of the backing array; when that array is null, Allpts is
        /// left as it was passed in.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void CollectPointArray(ref Point3D[] Allpts)
        {
            if (this.VertexList._array != null)
            {
                Allpts = new Point3D[this.VertexList.Count];
                Array.Copy(this.VertexList._array, 0, Allpts, 0, this.VertexList.Count);
            }
        }

        /// <summary>
        /// Adds one point, the midpoint of the two stored vertices, not of the drawn far point.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void AppendMidPoints(Point3DList pList)
        {
            Point3D mid = this.VertexList[0].midPoint(this.VertexList[1]);
            pList.Add(mid);
        }

        /// <summary>
        /// Adds at most one snap point per call. For lines, selection lines and held lines, the
        /// bool returned by LineSegmentIntersectionWithFlag decides whether a point is added, and
        /// its out flag picks Apparentintersect when true and intersection when false. Curves are
        /// handled by asking the curve to intersect itself with this ray. Any other object type
        /// adds nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void AddSnapPoints(sdSelectBase pObj, List<SnapPoint> pList)
        {
            if (pObj is sdLine)
            {
                Point3D intersection = new Point3D(0);
                sdLine line = pObj as sdLine;
                // A line without a vertex list gives no snap point.
                if (line.VertexList == null)
                {
                    return;
                }
                bool found = false;
                bool found11 = sdMath.LineSegmentIntersectionWithFlag(VertexList[0], VertexList[1], line.VertexList[0], line.VertexList[1], ref intersection, out found);
                if (found11)
                {
                    OSnapType osType = OSnapType.none;
                    if (found)
                    {
                        osType = OSnapType.Apparentintersect;
                    }
                    else
                    {
                        osType = OSnapType.intersection;
                    }

                    pList.Add(new SnapPoint(intersection, osType));
                }
            }
            else
            {
                // Reverses the roles: the circle, arc or ellipse computes its points against this
                // ray and appends them to the same list.
                if (pObj is sdCircle || pObj is ArcEntity || pObj is sdEllipse)
                {
                    (pObj as sdBase).AddSnapPoints(this, pList);
                }
                else if (pObj is sdSelectLine)
                {
                    Point3D intersection = new Point3D(0);
                    sdSelectLine l = pObj as sdSelectLine;
                    bool found = false;
                    bool found11 = sdMath.LineSegmentIntersectionWithFlag(VertexList[0], VertexList[1], l.Endpoints[0], l.Endpoints[1], ref intersection, out found);
                    if (found11)
                    {
                        OSnapType osType = OSnapType.none;
                        if (found)
                        {
                            osType = OSnapType.Apparentintersect;
                        }
                        else
                        {
                            osType = OSnapType.intersection;
                        }

                        pList.Add(new SnapPoint(intersection, osType));
                    }

                }
                else if (pObj is LineHoldObject)
                {
                    Point3D intersection = new Point3D(0);
                    LineHoldObject pref = pObj as LineHoldObject;
                    // The held line's two vertices are copied into a new array and only that copy
                    // is transformed by the holder's display matrix. The intersection is therefore
                    // found at the displayed position, and the held line's own vertices are left
                    // unchanged.
                    sdLine l = pref.pObj as sdLine;
                    Point3D[] apt = new Point3D[2];
                    apt[0] = l.VertexList[0];
                    apt[1] = l.VertexList[1];
                    pref.GetDisplayMatrix().TransFormPts(apt);
                    bool found = false;
                    bool found11 = sdMath.LineSegmentIntersectionWithFlag(VertexList[0], VertexList[1], apt[0], apt[1], ref intersection, out found);

                    if (found11)
                    {
                        OSnapType osType = OSnapType.none;
                        if (found)
                        {
                            osType = OSnapType.Apparentintersect;
                        }
                        else
                        {
                            osType = OSnapType.intersection;
                        }

                        pList.Add(new SnapPoint(intersection, osType));
                    }

                }
            }

        }

        /// <summary>
        /// Only raises the shared counter; no other state changes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void OnSelected()
        {
            Counter++;
        }

        /// <summary>
        /// Rebuilds the dash start and end arrays for the drawn segment. With no line pattern, the
        /// line cache is cleared and nothing else is built.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void NotifyChanged()
        {
            if(this.LineTypePtr.linePattern == null)
            {
                this.ClearLineCache();
                return;
            }
            Point3DList pList = new Point3DList();
            Point3DList gList = new Point3DList();

            // Scaling works on a copy so the line type's own pattern is not changed. Each entry is
            // multiplied by the object scale and the document scale: entries 0.5 and -0.25 with
            // scales 2 and 1.5 become 1.5 and -0.75.
            double[] CalPattern = new double[LineTypePtr.linePattern.Length];
            Array.Copy(LineTypePtr.linePattern, CalPattern, LineTypePtr.linePattern.Length);
            for (int i = 0; i < CalPattern.Length; i++)
            {
                CalPattern[i] *= LineTypeScale * document.gLineTypeScale;
            }

            // pList receives dash start points and gList the matching end points.
            sdMath.GenerateStraightPatternLine(CalPattern, this.PrivateModifyingPts, false,pList, gList);

            // The dash segments are built over the drawn points, from the base point to the far
            // point of the ray.
            lineStartPoints = new Point3D[pList.Count];
            // Each copy takes exactly Count entries from the list's backing array.
            Array.Copy(pList._array, lineStartPoints, pList.Count);
            lineEndPoints = new Point3D[gList.Count];
            Array.Copy(gList._array, lineEndPoints, gList.Count);

            pList.Clear();
            pList = null;

            gList.Clear();
            gList = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void DrawGripOverlay(IRenderer render)
        { }

        /// <summary>
        /// Appends the two stored vertices, not the drawn far point.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void CopyVerticesTo(Point3DList pList)
        {
            pList.Add(this.VertexList[0]);
            pList.Add(this.VertexList[1]);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void RenderOverlay(IRenderer render)
        {
            render.SetXorColor(this.LineColor._colorOgl);
            render.DrawLine(PrivateModifyingPts, false);
        }

        /// <summary>
        /// Frozen objects draw nothing. When the bounding sphere radius is under the renderer's
        /// TooSmallLimit, a single point at middlePoint stands in for the line; otherwise the
        /// base-to-far segment is drawn.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void DrawBody(IRenderer render)
        {
            if (Frozen)
                return;
            if (this.BoundingSphereRadius < render.TooSmallLimit)
            {
                render.DrawSinglePoint(this.middlePoint);
                return;
            }

            render.DrawLine(PrivateModifyingPts, false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void RenderGeometry(IRenderer render)
        {
            if (Frozen)
                return;
            if (!IsVisibleIn(render))
                return;
            render.SetXORBackgroundColor(LineColor._colorOgl);
            this.DrawBaseLine(render);
        }

        /// <summary>
        /// Unlike DrawBody, this draws the short segment between the two stored vertices rather
        /// than out to the far point.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void Draw(IRenderer render)
        {
            if (Frozen)
                return;
            if (BoundingSphereRadius < render.TooSmallLimit)
            {
                render.DrawSinglePoint(middlePoint);
                return;
            }
            render.DrawLine(this.VertexList, false);
        }
        /// <summary>
        /// Reports every ray as visible, so in this class RenderGeometry and RenderShaded skip only
        /// frozen rays.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override bool IsVisibleIn(IRenderer render)
        {
            return true;
        }

        /// <summary>
        /// Takes the renderer from the document's active renderer and ignores the color flag; draws
        /// the vertex segment unless the ray is frozen.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void DrawColored(bool color)
        {
            IRenderer render = document.ActiveRenderer;
            if (Frozen)
                return;
            render.DrawLine(this.VertexList, false);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void RenderShaded(IRenderer render)
        {
            if (Frozen)
                return;
            if (!IsVisibleIn(render))
                return;
            base.SetDrawColors(render);
            this.DrawBaseLine(render);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void DrawHighlight(IRenderer render)
        {
            if (Frozen)
                return;
            this.DrawBaseLine(render);
        }

        /// <summary>
        /// Without a line pattern, the base-to-far segment is drawn solid; with one, drawing goes
        /// through DrawLineCache instead.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void DrawWireframe()
        {
            if (Frozen)
            {
                return;
            }
            IRenderer render = document.ActiveRenderer;
            if (LineTypePtr.linePattern == null)
            {
                render.DrawLine(this.PrivateModifyingPts, false);
                return;
            }
            DrawLineCache(render);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override bool IsSphereInFrustum(sdFrustumClass frus)
        {
            return base.IsSphereInFrustum(frus);
        }

        /// <summary>
        /// Bounds come from the drawn points, so they reach out to the far point.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void UpdateBounds()
        {
            UpdateBounds(this.PrivateModifyingPts);
        }

        /// <summary>
        /// Export places the ray in the wire object list.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void ExportTo(DrawLists p)
        {
            p.WireObjects.Add(this);
        }

        /// <summary>
        /// The line width is reset to 1 after drawing, but only when PenWidth is above 1; this
        /// method does not set the width before drawing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DrawBaseLine(IRenderer a)
        {
            a.DrawLine(this.PrivateModifyingPts, false);
            if (this.PenWidth > 1)
                a.SetLineWidth(1);
        }

        /// <summary>
        /// Computes an axis-aligned box of the two stored vertices after transforming a copy by
        /// mat, then returns its centre and the centre-to-corner distance. For transformed points
        /// (0,0,0) and (4,2,0), middle is (2,1,0) and boundSphere is the square root of 5, about
        /// 2.236. The far point is not included, unlike UpdateBounds.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void GetTransformedBounds(ref Point3D middle, ref double boundSphere, ref double TextLen, sdMatrix mat)
        {
            double xmax, ymax, zmax, xmin, ymin, zmin;

            Point3DList pList = new Point3DList(VertexList);
            mat.TransFormPts(pList, pList.Count);
            xmax = pList[0].x;
            ymax = pList[0].y;
            zmax = pList[0].z;
            xmin = pList[0].x;
            ymin = pList[0].y;
            zmin = pList[0].z;
            for (int i = 1; i < pList.Count; i++)
            {
                // The else branches are enough because min and max both start at the first point,
                // so one value cannot both exceed the max and fall below the min.
                if (xmax < pList[i].x) xmax = pList[i].x;
                else if (xmin > pList[i].x) xmin = pList[i].x;
                if (ymax < pList[i].y) ymax = pList[i].y;
                else if (ymin > pList[i].y) ymin = pList[i].y;
                if (zmax < pList[i].z) zmax = pList[i].z;
                else if (zmin > pList[i].z) zmin = pList[i].z;
            }
            // Also overwrites the object's own minBoundPoint and maxBoundPoint with the
            // transformed box; TextLen is not touched.
            maxBoundPoint.x = xmax;
            maxBoundPoint.y = ymax;
            maxBoundPoint.z = zmax;
            minBoundPoint.x = xmin;
            minBoundPoint.y = ymin;
            minBoundPoint.z = zmin;
            middle = maxBoundPoint.midPoint(minBoundPoint);
            boundSphere = middle.Distance(maxBoundPoint);
        }
        /// <summary>
        /// Writes a type tag string, then format version 1, then the base data. Deserialize starts
        /// reading at the version, not at the tag.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Serialize(BinaryWriter writer)
        {
            writer.Write(Resources.StringTable.GetString2(21942));
            Int32 version = 1;
            writer.Write(version);
            base.Serialize(writer);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Deserialize(BinaryReader reader)
        {
            // Version 1 is the only accepted format, and any other number throws. Regen afterwards
            // rebuilds the drawn points and the second vertex.
            Int32 version = reader.ReadInt32();
            switch (version)
            {
                case 1:
                    ReadVersion1(reader);
                    break;
                default:
                    throw new Exception(Resources.StringTable.GetString2(16));
            }
            this.Regen();
        }

        /// <summary>
        /// Restores two zero drawn points after the base data, because GenEndPoint writes indexes 0
        /// and 1 rather than adding points.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void ReadVersion1(BinaryReader a)
        {
            base.Deserialize(a);
            this.PrivateModifyingPts.Clear();
            PrivateModifyingPts.Add(new Point3D(0, 0, 0));
            PrivateModifyingPts.Add(new Point3D(0, 0, 0));
        }

        /// <summary>
        /// Emits the entity name, the base body and, when the writer's version supports it, a
        /// subclass marker. It then writes the base point under group codes 10, 20 and 30 and a
        /// unit direction under 11, 21 and 31.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void WriteDxfBody(StreamWriter sw, DxfWriter dw)
        {
            Point3D p = base.AxisZ;
            p.Normalize();
            dw.WriteStringValue(0, Resources.StringTable.GetString2(12508));
            base.WriteDxfBody(sw, dw);

            if (dw.IsSupportedVersion())
            {
                dw.WriteStringValue(100, Resources.StringTable.GetString2(21956));
            }

            dw.WriteDoubleValue(10, VertexList[0].X);
            dw.WriteDoubleValue(20, VertexList[0].Y);
            dw.WriteDoubleValue(30, VertexList[0].Z);

            // The direction is normalised before writing. Vertices (1,1,0) and (4,5,0) give a
            // difference of (3,4,0), which is written as (0.6,0.8,0).
            Point3D dirVec = (VertexList[1] - VertexList[0]);
            dirVec.Normalize();

            dw.WriteDoubleValue(11, dirVec.X);
            dw.WriteDoubleValue(21, dirVec.Y);
            dw.WriteDoubleValue(31, dirVec.Z);
        }

        /// <summary>
        /// Rebuilds the drawn far point and repositions the second vertex, then runs the base
        /// rebuild. This depends on document.ActiveRenderer and document.ActiveView, so results
        /// change with zoom at the time of the call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GenEndPoint()
        {
            Line3D line = new Line3D(VertexList[0], VertexList[1]);
            this.PrivateModifyingPts[0] = VertexList[0];
            // The drawn far point sits at parameter 100000 on the line through the two vertices.
            this.PrivateModifyingPts[1] = line.GetPoint(100000);
            // Takes the base point into window coordinates, steps 50 units along x and maps that
            // point back to world space. l is its world distance from the base point: 2.5, for
            // example, when 50 window units span 2.5 world units.
            Point3D t0 = document.ActiveRenderer.GetWindowPointEx(VertexList[0], document.ActiveView);
            Point3D t1 = new Point3D(t0.x + 50, t0.y, t0.z);
            t1 = document.ActiveRenderer.GetWorldPoint(t1);
            double l = t1.Distance(VertexList[0]);
            ModifyPt0 = l;
            // The second vertex is placed at parameter l divided by the current vertex segment
            // length on the same line.
            VertexList[1] = line.GetPoint((ModifyPt0 / line.Length));
            // base.Regen runs with the new vertices, and needsRegen is cleared only after it.
            base.Regen();
            needsRegen = false;
        }

        /// <summary>
        /// Wraps the ray in a RayHolder carrying the parent and top parent, points the holder back
        /// at this ray with transform mat, and appends it to list.Objects.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void AddToHold(ObjectGroups list, sdMatrix mat, sdBase p, sdBase topPa)
        {
            RayHolder pdata = new RayHolder(p, topPa);
            pdata.pObj = this;
            pdata.transform = mat;
            list.Objects.Add(pdata);
        }

        /// <summary>
        /// Every rebuild of this class goes through GenEndPoint, which calls base.Regen itself.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Regen()
        {
            this.GenEndPoint();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SetWindowVertex(int vertexNum, Point2D pt0)
        {
            base.SetWindowVertex(vertexNum, pt0);

        }

        /// <summary>
        /// Moving vertex 0 translates the whole ray: the offset the base applied to vertex 0 is
        /// added to vertex 1 and to both drawn points. Moving the base from (0,0,0) to (2,1,0) adds
        /// (2,1,0) to each. Moving any other vertex instead reruns GenEndPoint, which recomputes
        /// the far point and the second vertex.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SetWorldVertex(int vertexNum, Point3D point)
        {
            if (vertexNum == 0)
            {
                Point3D m = VertexList[0];
                base.SetWorldVertex(vertexNum, point);
                Point3D df = VertexList[0] - m;
                this.VertexList[1] = this.VertexList[1] + df;
                this.PrivateModifyingPts[0] = this.PrivateModifyingPts[0] + df;
                this.PrivateModifyingPts[1] = this.PrivateModifyingPts[1] + df;
            }
            else
            {
                base.SetWorldVertex(vertexNum, point);
                this.GenEndPoint();
            }
        }

        /// <summary>
        /// The constructor's vertices are cleared before CloneInto runs. Regen then recomputes the
        /// drawn points and the second vertex from the resulting vertex list.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override sdBase Clone()
        {
            RayObject a = new RayObject(VertexList[0], VertexList[1]);
            a.VertexList.Clear();
            CloneInto(a);

            a.Regen();
            return a;
        }
    }

    /// <summary>
    /// A pickable segment whose endpoints, midpoint and bounding radius are fixed at construction;
    /// it serves colour picking and snapping.
    /// </summary>
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    public class sdSelectLine : sdSelectBase
    {
        /// <summary>
        /// The two segment ends used for drawing, culling, snapping and intersections.
        /// </summary>
        internal Point3D[] Endpoints;
        /// <summary>
        /// The colour this segment was drawn with during its latest PickExtra call.
        /// </summary>
        int[] pickColor;
        public Point3D middlePt;
        /// <summary>
        /// max and min start at the origin and are not updated anywhere in this class.
        /// </summary>
        public Point3D max;
        public Point3D min;

        public Point3D MiddlePt
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.middlePt;
            }
        }

        public Point3D Max
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.max;
            }
        }

        public Point3D Min
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.min;
            }
        }
        /// <summary>
        /// Half the segment length, so a sphere of this radius around middlePt just encloses both
        /// endpoints.
        /// </summary>
        double radius;

        /// <summary>
        /// The middle point and radius come from the endpoints: (0,0,0) and (6,8,0) give middlePt
        /// (3,4,0) and radius 5.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public sdSelectLine(Point3D a, Point3D b)
        {
            pickColor = new int[3];
            this.middlePt = new Point3D(0);
            this.max = new Point3D(0);
            this.min = new Point3D(0);
            Endpoints = new Point3D[2];
            Endpoints[0] = a;
            Endpoints[1] = b;
            this.middlePt = a.midPoint(b);
            radius = middlePt.Distance(b);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static sdSelectLine()
        {
            LicenseManager.Validate(typeof(sdSelectLine));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DrawSegment(IRenderer render)
        {
            render.DrawALine(Endpoints[0], Endpoints[1]);
        }

        /// <summary>
        /// Copies the running gcolorID into pickColor and then advances the counter with carry.
        /// Component 0 counts up to ColorArraySize, then wraps to 0 and raises component 1, and
        /// component 1 carries into component 2 the same way. With ColorArraySize 255 and gcolorID
        /// {255,3,0}, pickColor becomes {255,3,0} and gcolorID becomes {0,4,0}.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void NextPickColor()
        {
            pickColor[0] = gcolorID[0];
            pickColor[1] = gcolorID[1];
            pickColor[2] = gcolorID[2];
            gcolorID[0]++;
            if (gcolorID[0] > ColorArraySize)
            {
                gcolorID[0] = 0;
                gcolorID[1]++;
                if (gcolorID[1] > ColorArraySize)
                {
                    gcolorID[1] = 0;
                    gcolorID[2]++;
                }
            }
        }

        /// <summary>
        /// Coarse test against the bounding sphere only; IsInFrustum tests the segment itself.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool InFrustumEx(sdFrustumClass frus)
        {
            if (!frus.SphereInFrustum(this.middlePt.x, this.middlePt.y, this.middlePt.Z, radius))
                return false;
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        FrustumCullShape CreateCullShape()
        {
            FrustumCullShape ll = new FrustumCullShape();
            ll.Lines.Add(new LineItem(Endpoints[0], Endpoints[1]));
            return ll;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool IsInFrustum(sdFrustumClass a)
        {
            FrustumCullShape c = CreateCullShape();
            return c.TestFrustum(a);
        }

        /// <summary>
        /// Skips objects whose display status is fail without using up a colour. Otherwise it takes
        /// the next pick colour and draws either the middle point or the segment in it, depending
        /// on the display status. It then records this object in ColorSelectionList.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PickExtra(IRenderer rend, List<sdSelectBase> ColorSelectionList)
        {
            if (InteractionAttributes.DispStatus == DisplayStatus.fail)
                return;
            this.NextPickColor();
            // Components from 0 to 255 map to the range 0 to 1; 128, for example, gives about
            // 0.502.
            rend.Set2DColor(new float[] {
                ((float)(this.pickColor[0])) / 255,
                ((float)(this.pickColor[1])) / 255,
                ((float)(this.pickColor[2])) / 255,});
            if (this.InteractionAttributes.DispStatus == DisplayStatus.point)
            {
                rend.DrawSinglePoint(this.middlePt);
            }
            else
            {
                this.DrawSegment(rend);
            }

            ColorSelectionList.Add(this);
        }

        /// <summary>
        /// Line and selection-line partners go through sdSelectBase.LineIntersect, and a SnapPoint
        /// is added only when it reports a hit. Any other partner is asked to add its own snap
        /// points against this segment, which for RayObject reaches its sdSelectLine branch.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GetIntersectPoints(sdSelectBase pObj1, List<SnapPoint> pList)
        {
            if (pObj1 is sdLine)
            {
                Point3D intersection = new Point3D(0);
                sdLine l = pObj1 as sdLine;

                SnapPoint t = new SnapPoint();
                bool found = sdSelectBase.LineIntersect(Endpoints[0], Endpoints[1], l.VertexList[0], l.VertexList[1], ref t);
                if (found)
                {
                    pList.Add(t);
                }
            }
            else if (pObj1 is sdSelectLine)
            {
                Point3D intersection = new Point3D(0);
                sdSelectLine l = pObj1 as sdSelectLine;

                SnapPoint t = new SnapPoint();
                bool found = sdSelectBase.LineIntersect(Endpoints[0], Endpoints[1], l.Endpoints[0], l.Endpoints[1], ref t);

                if (found)
                {
                    pList.Add(t);
                }
            }
            else
            {
                (pObj1 as sdBase).AddSnapPoints(this, pList);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CollectSnapEnd(Point3DList pList)
        {
            pList.Add(Endpoints[0]);
            pList.Add(Endpoints[1]);

        }

        /// <summary>
        /// Midpoint of the two endpoints, equal to middlePt while Endpoints are unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CollectSnapMid(Point3DList pList)
        {
            pList.Add(Endpoints[0].midPoint(Endpoints[1]));
        }

        /// <summary>
        /// Base disposal runs first. Afterwards Endpoints and pickColor are null, so DrawSegment,
        /// PickExtra and the snap methods throw NullReferenceException if called on this object.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            Endpoints = null;
            pickColor = null;
        }
    }
}
