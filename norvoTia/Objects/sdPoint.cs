/*
 * Represents a single-vertex point entity whose visible shape is a set of child entities (lines, a
 * circle, a closed polyline, a point object). The children are built around the origin, then
 * scaled and moved onto the vertex according to a numeric style code. SelectPointStyle disposes
 * and rebuilds that child list; the two setters and Clone call it with the document's
 * ActualPointSize. Every transform of the point moves the children only by the vertex's
 * displacement, so markers keep their size and orientation. Bounds, extreme-vertex search, drawing
 * and point collection go through the children, while culling, snap nodes and DXF output use the
 * vertex alone.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

using norvoTia.External.Rendering;
using norvoTia.Frustum;
using norvoTia.Interface;
using norvoTia.Main;
using norvoTia.sdGeometry;
using norvoTia.View;
using Microsoft.Win32;
namespace norvoTia.Objects
{
    /// <summary>
    /// The provider named here is the one LicenseManager.Validate consults in the static
    /// constructor; if validation throws there, the type fails to initialize and no sdPoint can be
    /// created.
    /// </summary>
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    [Serializable()]
    public class sdPoint : sdBase, IUnlitGeometry,IUnLitSingleRender
    {
        /// <summary>
        /// Child entities that draw the marker, already in world coordinates. Only SelectPointStyle
        /// fills it, and it is emptied and set to null on Dispose.
        /// </summary>
        private List<sdBase> m_pEntityList;
        /// <summary>
        /// Stored size value; it is copied by Clone but not passed to SelectPointStyle, which
        /// scales by the document's ActualPointSize instead.
        /// </summary>
        private double m_dPointSize;
        /// <summary>
        /// Style code chosen in SelectPointStyle; any code it does not list leaves the marker list
        /// empty.
        /// </summary>
        private int m_iPointStyle;
        /// <summary>
        /// Marker half-size before scaling: the circle radius, the square's half-side and the basis
        /// for the 0.8 cross arms.
        /// </summary>
        private double m_dRadius;

        [MethodImpl(MethodImplOptions.NoInlining)]
        static sdPoint()
        {
            // Runs once, before the type is first used, so every sdPoint construction depends on
            // this check having passed.
            LicenseManager.Validate(typeof(sdPoint));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal double get_PointSize()
        {
            return m_dPointSize;
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void set_PointSize(double value)
        {
            m_dPointSize = value;
            // Rebuilds the markers so the change becomes visible; the scale comes from the
            // document, not from the value just stored.
            SelectPointStyle(m_iPointStyle, Document.ActualPointSize);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal int get_PointStyle()
        {
            return m_iPointStyle;
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void set_PointStyle(int value)
        {
            m_iPointStyle = value;
            // SelectPointStyle sets m_iPointStyle again itself, then rebuilds the child list for
            // the new code.
            SelectPointStyle(value, Document.ActualPointSize);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public sdPoint(Point3D v0)
        {
            // Both constructors leave the marker list empty; nothing is drawn until
            // SelectPointStyle runs.
            m_dRadius = 0.5;

            // A point always holds exactly one vertex, and the other methods read it as
            // VertexList[0].
            VertexList = new Point3DList(1);
            VertexList.Add(v0);

            m_pEntityList = new List<sdBase>();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public sdPoint()
        {
            m_dRadius = 0.5;

            m_pEntityList = new List<sdBase>();
            // The vertex list starts empty here, so VertexList[0] exists only after a vertex is
            // added or deserialized.
            VertexList = new Point3DList(1);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Scaling(double sx, double sy, double sz, Point3D center)
        {
            // The vertex is copied before and after the base transform so dv compares two separate
            // snapshots of its position.
            Point3D pt0 = new Point3D(this.VertexList[0]);
            base.Scaling(sx, sy, sz, center);
            Point3D pt1 = new Point3D(this.VertexList[0]);
            Point3D dv = pt1 - pt0;

            // Children are only translated by the vertex displacement, never scaled, so markers
            // keep their size. Example: scaling by 2 about the origin moves a vertex at (1,0,0) to
            // (2,0,0), so each child moves by (1,0,0) and keeps its size.
            for (int i = 0; i < m_pEntityList.Count; i++)
            {
                m_pEntityList[i].Move(dv);
            }
            // Bounds are recomputed after both the vertex and its children have moved.
            UpdateBounds();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Move(Point3D t)
        {
            Point3D pt0 = new Point3D(this.VertexList[0]);
            base.Move(t);
            Point3D pt1 = new Point3D(this.VertexList[0]);
            Point3D dv = pt1 - pt0;

            for (int i = 0; i < m_pEntityList.Count; i++)
            {
                m_pEntityList[i].Move(dv);
            }
            UpdateBounds();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Rotate(Point3D p1, Point3D p2, double angle)
        {
            // A rotation about the p1–p2 axis moves the vertex; the children follow that
            // displacement but are not rotated, so the marker keeps its screen-aligned
            // orientation.
            Point3D pt0 = new Point3D(this.VertexList[0]);
            base.Rotate(p1, p2, angle);
            Point3D pt1 = new Point3D(this.VertexList[0]);
            Point3D dv = pt1 - pt0;

            for (int i = 0; i < m_pEntityList.Count; i++)
            {
                m_pEntityList[i].Move(dv);
            }
            UpdateBounds();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void ApplyMatrix(sdMatrix mat)
        {
            // Any matrix, including shear or scale, reaches the children only as a translation
            // equal to the vertex's displacement.
            Point3D pt0 = new Point3D(this.VertexList[0]);
            base.ApplyMatrix(mat);
            Point3D pt1 = new Point3D(this.VertexList[0]);
            Point3D dv = pt1 - pt0;

            for (int i = 0; i < m_pEntityList.Count; i++)
            {
                m_pEntityList[i].Move(dv);
            }
            UpdateBounds();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SetWindowVertex(int vertexNum, Point2D pt0)
        {
            // The current world position, read before SetWorldVertex replaces it, is the origin of
            // the displacement.
            Point3D pointM = this.VertexList[vertexNum];
          

            sdViewport sdViewportClass = this.document.Viewports[this.document.ActiveViewIndex];
            Point3D[] point3D = new Point3D[3];
            point3D[0] = new Point3D(sdViewportClass.Anchors[0]);
            point3D[1] = new Point3D(sdViewportClass.Anchors[3]);
            point3D[2] = new Point3D(sdViewportClass.Anchors[1]);
            point3D[0] += pointM;
            point3D[1] += pointM;
            point3D[2] += pointM;
            // The screen point is mapped to world space, and the children are moved by the
            // difference from the old vertex, so they arrive where the vertex is about to be.
            Point3D worldPoint = document.GetMapPoint(new Point2D(pt0.X, pt0.Y));
            Point3D dv = worldPoint - pointM;

            for (int i = 0; i < m_pEntityList.Count; i++)
            {
                m_pEntityList[i].Move(dv);
            }

            // The vertex is set last; the displacement above was measured against its old value.
            SetWorldVertex(vertexNum, worldPoint);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override FrustumCulling.FrustumCullShape CreateCullInfo()
        {
            // Culling uses just the vertex as one point; the marker's extent is not included.
            FrustumCulling.FrustumCullShape shape = new FrustumCulling.FrustumCullShape();
            shape.Points.Add(new CullingPoints.PointItem(VertexList[0]));
            return shape;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void AddToHold(SceneObjects.ObjectGroups list, sdMatrix mat, sdBase pa, sdBase topPa)
        {
            // The holder records the parent entities and the accumulated transform, so the point
            // can later be processed with that context.
            PointHolders.PointHolder holder = new PointHolders.PointHolder(pa, topPa);
            holder.pObj = this;
            holder.transform = mat;
            list.Objects.Add(holder);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void FindExtremeVertices(OffsetTools.BoundsProbe mostLeft, OffsetTools.BoundsProbe mostRight, OffsetTools.BoundsProbe mostTop, OffsetTools.BoundsProbe mostBottom, sdFrustum frus)
        {
            // Only the children are searched; with an empty marker list this adds nothing, not
            // even the vertex.
            for (int i = 0; i < m_pEntityList.Count; i++)
            {
                m_pEntityList[i].FindExtremeVertices(mostLeft, mostRight, mostTop, mostBottom, frus);
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void ExpandBounds(ref Point3D mak, ref Point3D min, IRenderer render)
        {
            // The vertex is not added here, only the children's extents.
            for (int i = 0; i < m_pEntityList.Count; i++)
            {
                m_pEntityList[i].ExpandBounds(ref mak, ref min, render);
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void AttachToDocument(sdDrawArea d)
        {
            // The document is set first so that the layer lookup and child attachment below use
            // it.
            document = d;
            layerRef = d.Layers.Find(LayerName);
            LineType = LineType;

            // Children are attached to the same document so they resolve layers and renderer
            // against it as well.
            for (int i = 0; i < m_pEntityList.Count; i++)
            {
                m_pEntityList[i].AttachToDocument(d);
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void CollectPointArray(ref Point3D[] Allpts)
        {
            Point3D[] points = null;

            // Points from every child are gathered into one list in child order.
            Point3DList pList = new Point3DList();
            for (int i = 0; i < m_pEntityList.Count; i++)
            {
                // A child may leave the array null, which is why the result is checked before
                // adding.
                m_pEntityList[i].CollectPointArray(ref points);
                if (points != null)
                {
                    pList.AddRange(points);
                    // The array is reset after each child so points from one child are never added
                    // twice when the next child returns nothing.
                    points = null;
                }
            }

            // The caller's array is replaced by a new one holding exactly the collected points.
            Allpts = new Point3D[pList.Count];
            // Only the first Count items of the list's backing array are copied, since the array
            // may be larger than the list.
            Array.Copy(pList._array, 0, Allpts, 0, pList.Count);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override bool IsSphereInFrustum(sdFrustumClass frus)
        {
            // The test sphere is centred on the vertex with the document's ActivePointSize as
            // radius, so a marker partly on screen still counts as visible.
            if (!frus.SphereInFrustum(this.VertexList[0].X, this.VertexList[0].Y, this.VertexList[0].Z, document.ActivePointSize))
            {
                return false;
            }
            return true;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void CollectEntities(List<sdBase> col)
        {
            // The point adds itself, not its marker children, so callers see one entity per point.
            col.Add(this);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void MoveVertexWindow(int vertexNum, Point2D pt0, Point2D pt1)
        {
            // Both screen points are mapped to world space so the children move by a world-space
            // delta.
            Point3D startPoint = document.GetMapPoint(pt0);
            Point3D endPoint = document.GetMapPoint(pt1);

            Point3D dv = endPoint - startPoint;
            for (int i = 0; i < m_pEntityList.Count; i++)
            {
                m_pEntityList[i].Move(dv);
            }
            // The base call moves the vertex itself after the children have been moved.
            base.MoveVertexWindow(vertexNum, pt0, pt1);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void ExportTo(DrawState.DrawLists p)
        {
            // Points are exported to the wire-object list, not to a shaded list.
            p.WireObjects.Add(this);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void RenderOverlay(IRenderer render)
        {
            // Overlay drawing sets an XOR colour from the line colour and has no Frozen check,
            // unlike the other draw paths.
            render.SetXorColor(LineColor._colorOgl);
            DrawChildren(render);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void DrawBody(IRenderer render)
        {
            // A frozen point draws nothing; the same early return appears in each Frozen-guarded
            // draw path below.
            if (this.Frozen)
            {
                return;
            }
            DrawChildren(render);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void Draw(IRenderer render)
        {
            if (this.Frozen)
            {
                return;
            }
            DrawChildren(render);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void RenderGeometry(IRenderer render)
        {
            if (this.Frozen)
            {
                return;
            }
            // An XOR background colour from the line colour is set before the children draw.
            render.SetXORBackgroundColor(LineColor._colorOgl);
            DrawChildren(render);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void DrawColored(bool color)
        {

            IRenderer iRenderer = document.Renderer;
            // Colours are applied only when requested; otherwise children draw with whatever state
            // the renderer already has.
            if (color)
            {
                SetDrawColors(iRenderer);
            }
            DrawChildren(iRenderer);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void RenderShaded(IRenderer render)
        {
            if (this.Frozen)
            {
                return;
            }
            // Shaded output is skipped when the point is not visible in this renderer, before any
            // colour state is changed.
            if(!IsVisibleIn(render))
            {
                return;
            }
            SetDrawColors(render);
            DrawChildren(render);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void DrawHighlight(IRenderer render)
        {
            if (this.Frozen)
            {
                return;
            }
            DrawChildren(render);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void DrawWireframe()
        {
            if (this.Frozen)
            {
                return;
            }

            IRenderer iRenderer = document.Renderer;

            DrawChildren(iRenderer);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DrawChildren(IRenderer iRenderer)
        {
            // Each child draws through its own DrawWireframe, so the renderer argument is not
            // passed on to them.
            for (int i = 0; i < m_pEntityList.Count; i++)
            {
                m_pEntityList[i].DrawWireframe();
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void UpdateBounds()
        {
            // Bounds start at the vertex and grow to cover the children. With an empty marker list
            // the box is the vertex alone and the radius is 0.
            Point3D maxPoint = this.VertexList[0];
            Point3D minPoint = this.VertexList[0];
            for (int i = 0; i < m_pEntityList.Count; i++)   
            {
                m_pEntityList[i].ExpandBounds(ref maxPoint, ref minPoint);
            }
            maxBoundPoint = maxPoint;
            minBoundPoint = minPoint;
            // Example: max (1,1,0) and min (-1,-1,0) give a middle point at the origin and a
            // radius of about 1.414.
            middlePoint = maxPoint.midPoint(minPoint);
            BoundingSphereRadius = middlePoint.Distance(maxPoint);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override sdBase Clone()
        {
            // The copy gets its own vertex and then its own freshly built markers, so no child
            // entity is shared with the original.
            sdPoint point = new sdPoint(this.VertexList[0]);
            CloneInto(point);
            point.m_dPointSize = this.m_dPointSize;
            point.m_iPointStyle = this.m_iPointStyle;

            // The marker scale is taken from this point's document, and the copy is then rebuilt
            // and its bounds refreshed.
            point.SelectPointStyle(m_iPointStyle,this.Document.ActualPointSize);
            point.UpdateBounds();

            return point;
        }
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Serialize(BinaryWriter writer)
        {
            // A string from the resource table is written before the version number.
            writer.Write(Resources.StringTable.GetString2(21510));
            int _version = 1;
            // The version written here must match a case in Deserialize, which accepts only 1.
            writer.Write(_version);

            base.Serialize(writer);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Deserialize(BinaryReader reader)
        {
            // After the leading string, fields are read in the order Serialize writes them:
            // version, then base data.
            int version = reader.ReadInt32();

            switch (version)
            {
                case 1:
                    base.Deserialize(reader);
                    this.DeserializerLatestVersion(reader);
                    break;
                default:
                    // Any version other than 1 stops loading with an exception whose text comes
                    // from the resource table.
                    throw new Exception(Resources.StringTable.GetString2(16));
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DeserializerLatestVersion(BinaryReader a)
        {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void WriteDxfBody(StreamWriter sw, Export.DxfWriter dw)
        {
            // Group code 0 begins the entity record, with its type string taken from the resource
            // table.
            dw.WriteStringValue(0, Resources.StringTable.GetString2(12574));
            base.WriteDxfBody(sw, dw);

            // The group-100 subclass marker is written only when the writer reports a supported
            // version.
            if (dw.IsSupportedVersion())
            {
                dw.WriteStringValue(100, Resources.StringTable.GetString2(21528));
            }
            // Group codes 10, 20 and 30 carry the vertex's x, y and z.
            dw.WriteDoubleValue(10, this.VertexList[0].x);
            dw.WriteDoubleValue(20, this.VertexList[0].y);
            dw.WriteDoubleValue(30, this.VertexList[0].z);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal List<sdBase> CreateCenterMarker()
        {
            List<sdBase> createentitylist = new List<sdBase>();
            // A single point object with no coordinates given; SelectPointStyle later scales and
            // translates it onto the vertex.
            PointObjects.PointObject centerPoint = new PointObjects.PointObject();

            createentitylist.Add(centerPoint);
            return createentitylist;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal List<sdBase> CreateCrossMarker()
        {
            List<sdBase> createentitylist = new List<sdBase>();

            // Each arm reaches 0.8 of the radius: with m_dRadius 0.5 the lines run from -0.4 to
            // 0.4 on the x and y axes.
            double sqrt2_2_radius = m_dRadius * 0.8;


            sdLine line1 = new sdLine(new Point3D(-sqrt2_2_radius, 0.0, 0.0), new Point3D(sqrt2_2_radius, 0.0, 0.0));
            sdLine line2 = new sdLine(new Point3D(0.0, -sqrt2_2_radius, 0.0), new Point3D(0.0, sqrt2_2_radius, 0.0));

            createentitylist.Add(line1);
            createentitylist.Add(line2);

            return createentitylist;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal List<sdBase> CreateDiagonalCrossMarker()
        {
            List<sdBase> createentitylist = new List<sdBase>();

            Point3D[] ppt = new Point3D[4];
            // dist is the radius times √2, so the points at 45° steps land on the corners (±r,
            // ±r). With r 0.5 that gives (0.5, 0.5) and so on.
            double dist = Math.Pow(m_dRadius * m_dRadius * 2, 0.5);

            ppt[0] = new Point3D(dist * Math.Cos(sdMath.Toradian(45)), dist * Math.Sin(sdMath.Toradian(45)), 0.0);
            ppt[1] = new Point3D(dist * Math.Cos(sdMath.Toradian(135)), dist * Math.Sin(sdMath.Toradian(135)), 0.0);
            ppt[2] = new Point3D(dist * Math.Cos(sdMath.Toradian(225)), dist * Math.Sin(sdMath.Toradian(225)), 0.0);
            ppt[3] = new Point3D(dist * Math.Cos(sdMath.Toradian(315)), dist * Math.Sin(sdMath.Toradian(315)), 0.0);
            // Each line joins opposite corners: 45° to 225° and 135° to 315°, which forms an X.
            sdLine line1 = new sdLine(ppt[0], ppt[2]);
            sdLine line2 = new sdLine(ppt[1], ppt[3]);

            createentitylist.Add(line1);
            createentitylist.Add(line2);

            return createentitylist;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal List<sdBase> CreateVerticalTick()
        {
            List<sdBase> createentitylist = new List<sdBase>();

            double sqrt2_radius = m_dRadius * 0.8;

            // One line from the origin upward to 0.8 of the radius; with r 0.5 it ends at (0, 0.4,
            // 0).
            sdLine line = new sdLine(new Point3D(0, 0, 0), new Point3D(0.0, sqrt2_radius, 0.0));
            createentitylist.Add(line);
            return createentitylist;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal List<sdBase> CreateSquareMarker()
        {
            List<sdBase> createentitylist = new List<sdBase>();

            Point3D[] ppt = new Point3D[4];
            // The same corner points as the diagonal cross, joined in order and closed into an
            // axis-aligned square of side 2r that encloses the circle marker.
            double dist = Math.Pow(m_dRadius * m_dRadius * 2, 0.5);

            ppt[0] = new Point3D(dist * Math.Cos(sdMath.Toradian(45)), dist * Math.Sin(sdMath.Toradian(45)), 0.0);
            ppt[1] = new Point3D(dist * Math.Cos(sdMath.Toradian(135)), dist * Math.Sin(sdMath.Toradian(135)), 0.0);
            ppt[2] = new Point3D(dist * Math.Cos(sdMath.Toradian(225)), dist * Math.Sin(sdMath.Toradian(225)), 0.0);
            ppt[3] = new Point3D(dist * Math.Cos(sdMath.Toradian(315)), dist * Math.Sin(sdMath.Toradian(315)), 0.0);
            sdPolyline polyline = this.document.CreatePolyline();
            polyline.AddVertex(ppt[0]);
            polyline.AddVertex(ppt[1]);
            polyline.AddVertex(ppt[2]);
            polyline.AddVertex(ppt[3]);
            // Regen runs before Closed is set to true.
            polyline.Regen();
            polyline.Closed = true;
            createentitylist.Add(polyline);
            return createentitylist;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal List<sdBase> CreateCircleMarker()
        {
            List<sdBase> createentitylist = new List<sdBase>();

            // The circle is created through the document, centred on the origin with the unscaled
            // radius.
            sdCircle circle = this.document.CreateCircle(new Point3D(0, 0, 0), m_dRadius);
            createentitylist.Add(circle);
            return createentitylist;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SelectPointStyle(int type, double pointsize)
        {
            // Old markers are disposed and removed before new ones are built, so repeated calls do
            // not pile up children.
            for(int k=0;k<m_pEntityList.Count;k++)
            {
                m_pEntityList[k].Dispose();
            }
            m_pEntityList.Clear();
            m_iPointStyle = type;

            // Codes 0, 2, 3 and 4 pick a single figure. Adding 32 adds a circle, adding 64 adds a
            // square, and adding 96 adds both. Example: 98 gives cross, square and circle.
            if (type == 0)
            {
                m_pEntityList.AddRange(CreateCenterMarker());
            }
            else if (type == 2)
            {
                m_pEntityList.AddRange(CreateCrossMarker());
            }
            else if (type == 3)
            {
                m_pEntityList.AddRange(CreateDiagonalCrossMarker());
            }
            else if (type == 4)
            {
                m_pEntityList.AddRange(CreateVerticalTick());
            }
            else if (type == 32)
            {
                m_pEntityList.AddRange(CreateCenterMarker());
                m_pEntityList.AddRange(CreateCircleMarker());
            }
            else if (type == 33)
            {
                m_pEntityList.AddRange(CreateCircleMarker());
            }
            else if (type == 34)
            {
                m_pEntityList.AddRange(CreateCrossMarker());
                m_pEntityList.AddRange(CreateCircleMarker());
            }
            else if (type == 35)
            {
                m_pEntityList.AddRange(CreateDiagonalCrossMarker());
                m_pEntityList.AddRange(CreateCircleMarker());
            }
            else if (type == 36)
            {
                m_pEntityList.AddRange(CreateVerticalTick());
                m_pEntityList.AddRange(CreateCircleMarker());
            }
            else if (type == 64)
            {
                m_pEntityList.AddRange(CreateCenterMarker());
                m_pEntityList.AddRange(CreateSquareMarker());
            }
            else if (type == 65)
            {
                m_pEntityList.AddRange(CreateSquareMarker());
            }
            else if (type == 66)
            {
                m_pEntityList.AddRange(CreateCrossMarker());
                m_pEntityList.AddRange(CreateSquareMarker());
            }
            else if (type == 67)
            {
                m_pEntityList.AddRange(CreateDiagonalCrossMarker());
                m_pEntityList.AddRange(CreateSquareMarker());
            }
            else if (type == 68)
            {
                m_pEntityList.AddRange(CreateVerticalTick());
                m_pEntityList.AddRange(CreateSquareMarker());
            }
            else if (type == 96)
            {
                m_pEntityList.AddRange(CreateCenterMarker());
                m_pEntityList.AddRange(CreateSquareMarker());
                m_pEntityList.AddRange(CreateCircleMarker());
            }
            else if (type == 97)
            {
                m_pEntityList.AddRange(CreateSquareMarker());
                m_pEntityList.AddRange(CreateCircleMarker());
            }
            else if (type == 98)
            {
                m_pEntityList.AddRange(CreateCrossMarker());
                m_pEntityList.AddRange(CreateSquareMarker());
                m_pEntityList.AddRange(CreateCircleMarker());
            }
            else if (type == 99)
            {
                m_pEntityList.AddRange(CreateDiagonalCrossMarker());
                m_pEntityList.AddRange(CreateSquareMarker());
                m_pEntityList.AddRange(CreateCircleMarker());
            }
            else if (type == 100)
            {
                m_pEntityList.AddRange(CreateVerticalTick());
                m_pEntityList.AddRange(CreateSquareMarker());
                m_pEntityList.AddRange(CreateCircleMarker());
            }
            // All markers were built around the origin, so scaling about it keeps them centred.
            // The translation then moves them onto the vertex. Example: pointsize 2 turns the
            // cross's 0.4 half-arm into 0.8.
            sdMatrix mat = new sdMatrix();
            mat.SetIdentity();
            mat.Scale(pointsize, pointsize, pointsize, new Point3D(0, 0, 0));
            mat.Translate(this.VertexList[0].X, this.VertexList[0].Y, this.VertexList[0].Z);
            for (int i = 0; i < m_pEntityList.Count; i++)
            {
                // Each child is attached to the document before the matrix and regen are applied,
                // so it uses the document's settings while being rebuilt.
                Document.AttachEntity(m_pEntityList[i]);
                m_pEntityList[i].ApplyMatrix(mat);
                m_pEntityList[i].Regen();
            }
        }
        /// <summary>
        ///     Releases the unmanaged resources used and optionally disposes of the managed resources.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Dispose(bool disposing)
        {
            // Base resources are released first, then every child with the same disposing flag.
            base.Dispose(disposing);
            if (m_pEntityList != null)
            {
                for (int i = 0; i < m_pEntityList.Count; i++)
                {
                    sdBase entity = m_pEntityList[i];
                    entity.Dispose(disposing);
                    entity = null;    
                }
                m_pEntityList.Clear();
                // Setting the list to null makes a second Dispose skip the loop through the null
                // check.
                m_pEntityList = null;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void AppendNodePoints(Point3DList pList)
        {
            // Only the vertex is offered as a node point; the marker geometry is not.
            pList.Add(VertexList[0]);
        }
	}
}
