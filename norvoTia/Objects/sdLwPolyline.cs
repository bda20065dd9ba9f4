/*
 * Models a polyline whose vertices live in the inherited VertexList, paired index for index with
 * the LineSection objects in LineSections. Each section holds the start width, end width and bulge
 * of the segment that leaves its vertex. Regen turns vertices and sections into cached render
 * data: RenderPoints for thin segments, ExtensionPoints for the four-corner polygons of widened
 * segments, and lineStartPoints/lineEndPoints for patterned line types. The drawing, culling and
 * bounds methods only read those caches. The builders shift VertexList into the entity's OCS with
 * the inverse matrix, build there, then map VertexList and the caches back. So VertexList is
 * briefly held in the other frame, and any step added between those two transforms sees OCS
 * coordinates. The editing methods (fillet, trim, extend, vertex moves) rebuild the vertex and
 * section lists; other methods write DXF and binary data and draw a NURBS preview through the
 * vertices.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using CullingLines;
using CullingPoints;
using CullingTriangles;
using DrawState;
using Drawing.Polylines;
using Export;
using norvoTia.Comparer;
using norvoTia.Constants;
using norvoTia.Diagnostics;
using norvoTia.External.Rendering;
using norvoTia.Interface;
using norvoTia.Main;
using norvoTia.sdGeometry;
using norvoTia.Utility;
using FrustumCulling;
using OffsetTools;
using SceneObjects;

#endregion

namespace norvoTia.Objects
{
    [Serializable]
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    public class sdLwPolyline : sdBase, IUnlitGeometry, IUnLitSingleRender, IExtendableLine, ITrim, IPlanarEntity
    {
        internal static int ClassVersion = 16;
        /// <summary>
        /// Static, so one count is shared by every instance; the constructor and OnSelected both
        /// raise it.
        /// </summary>
        internal static int InstanceCounter = 0;
        /// <summary>
        /// Points produced by the builders: the segment points of zero-width sections in solid
        /// mode, and the outline points from AppendOutline in pattern mode. Each build clears it
        /// first. CreateCullInfo reads it as a chain of consecutive points, and the sampling code
        /// takes it in steps of two.
        /// </summary>
        internal Point3DList RenderPoints;
        /// <summary>
        /// Width polygons of widened sections, stored four corners per quad. CreateCullInfo splits
        /// every four entries into two triangles, and GetStartCorners/GetEndCorners address corners
        /// by these four-point offsets. JoinSegments rewrites the shared corners in place after a
        /// build.
        /// </summary>
        internal Point3DList ExtensionPoints;
        private bool _closed;
        private double _globalWidth;
        /// <summary>
        /// Entities that OnGeometryChanged disposes and releases; Dispose only clears the list.
        /// </summary>
        private List<sdBase> _sourceGeometrys;
        /// <summary>
        /// Backing list for LineSections; entry i describes the segment that starts at vertex i.
        /// AddVertex and RemoveVertexAt change both lists together to keep the indices aligned.
        /// Dispose sets the list to null.
        /// </summary>
        private List<LineSection> _vertexWidth;

        /// <summary>
        /// Arithmetic mean of GetSamplePoints, not an area centroid, so densely sampled arcs pull
        /// it toward themselves. For samples (0,0,0), (2,0,0) and (2,2,0) the sum is (4,2,0),
        /// giving (4/3, 2/3, 0).
        /// </summary>
        public Point3D Centroid
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                var basePoint = new Point3D(0.0, 0.0, 0.0);
                Point3DList points = GetSamplePoints();
                for (int i = 0; i < points.Count; i++)
                {
                    basePoint += points[i];
                }
                // With no sample points this is 0.0/0 in double arithmetic, so every coordinate
                // becomes NaN rather than throwing.
                basePoint.x = basePoint.x / points.Count;
                basePoint.y = basePoint.y / points.Count;
                basePoint.z = basePoint.z / points.Count;
                return basePoint;
            }
        }

        /// <summary>
        /// Returns the live list, not a copy, so callers that add, remove or edit entries change
        /// this polyline directly.
        /// </summary>
        public List<LineSection> LineSections
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _vertexWidth; }
        }

        /// <summary>
        /// Display name taken from the string table; Browsable(false) hides it from property grids.
        /// </summary>
        [Browsable(false)]
        public string ObjectType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Resources.StringTable.GetString2(21346); }
        }

        public double GlobalWidth
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _globalWidth; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _globalWidth = value; }
        }

        /// <summary>
        /// Setting Closed marks the entity for regeneration, because closing adds a wrap-around
        /// segment from the last vertex to the first; GlobalWidth has no such flag.
        /// </summary>
        public bool Closed
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _closed; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _closed = value;
                needsRegen = true;
            }
        }

        /// <summary>
        /// Runs once per type before first use; LicenseManager.Validate throws a LicenseException
        /// when no valid license is granted, so the class cannot be used without one.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static sdLwPolyline()
        {
            LicenseManager.Validate(typeof(sdLwPolyline));
        }

        /// <summary>
        /// Starts with empty caches and no sections; VertexList gets an initial capacity of 8.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public sdLwPolyline()
        {
            ExtensionPoints = new Point3DList(0);
            RenderPoints = new Point3DList(0);
            _vertexWidth = new List<LineSection>();
            VertexList = new Point3DList(8);
            InstanceCounter++;
        }

        /// <summary>
        /// The base call transforms the geometry; widths are then scaled by the length of the
        /// matrix's first column only. A uniform scale of 2 turns a width of 1 into 2, while a
        /// non-uniform scale uses the x factor for every width. No regen is triggered here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void ApplyMatrix(sdMatrix matrix)
        {
            base.ApplyMatrix(matrix);

            var p7 = new Point3D(0.0, 0.0, 0.0);
            sdMath.MatrixColumnMagnitudes(matrix.mat, ref p7);
            for (int i = 0; i < LineSections.Count; i++)
            {
                LineSections[i].StartWidth *= p7.x;
                LineSections[i].EndWidth *= p7.x;
            }
        }

        /// <summary>
        /// Moves whichever end vertex is nearer pt onto pt, stores the move in disp, and returns
        /// the moved index or -1 when nothing moved. With two vertices the nearer end always moves,
        /// and a tie goes to the last vertex. With more vertices the nearer end must also be closer
        /// to pt than its own neighbour, so a point lying back along the polyline is refused.
        /// Example: (0,0), (10,0), (20,0) and pt (25,0): the end is 5 away against 15 for its
        /// neighbour, so vertex 2 moves and disp is (5,0).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int UpdateExtendLine(Point3D pt, ref Point3D disp)
        {
            // Fewer than two vertices means there is no end segment to extend.
            if (VertexList.Count < 2) return -1;
            if (VertexList.Count == 2)
            {
                if (VertexList[0].Distance(pt) < VertexList[VertexList.Count - 1].Distance(pt))
                {
                    disp = pt - VertexList[0];
                    VertexList[0] = pt;
                    return 0;
                }

                disp = pt - VertexList[VertexList.Count - 1];
                VertexList[VertexList.Count - 1] = pt;
                return VertexList.Count - 1;
            }
            else
            {
                if (VertexList[0].Distance(pt) < VertexList[VertexList.Count - 1].Distance(pt))
                {
                    if (VertexList[0].Distance(pt) < VertexList[1].Distance(pt))
                    {
                        disp = pt - VertexList[0];
                        VertexList[0] = pt;
                        return 0;
                    }
                    else
                        return -1;
                }
                else
                {
                    if (VertexList[VertexList.Count - 1].Distance(pt) <
                        VertexList[VertexList.Count - 2].Distance(pt))
                    {
                        disp = pt - VertexList[VertexList.Count - 1];
                        VertexList[VertexList.Count - 1] = pt;
                        return VertexList.Count - 1;
                    }
                    return -1;
                }
            }
        }

        /// <summary>
        /// </summary>
        /// <param name="pList"></param>
        /// <param name="pt"> pt </param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<sdSelectBase> Trim(Point3DList pList, Point3D pt)
        {
            // Collects the polylines that replace this one; it stays empty when nothing can be
            // trimmed.
            var sbL = new List<sdSelectBase>();
            List<sdSelectBase> tempSelL = new List<sdSelectBase>();

            // Builds one temporary line per segment and labels it with its segment index, so a
            // picked line can be mapped back to its vertices. The closing segment of a closed
            // polyline is not included.
            for (int i = 0; i < VertexList.Count - 1; i++)
            {
                var line = document.CreateLine(VertexList[i], VertexList[i + 1]);
                line.Label = i.ToString();
                tempSelL.Add(line);
            }
            // A polyline with fewer than two vertices yields no segments and nothing to trim.
            if (tempSelL.Count == 0)
                return sbL;

            var selO = tempSelL[0] as sdBase;
            var trim = selO as ITrim;
            if (trim == null)
                return sbL;

            // With a single segment there is nothing to pick between. Only the cut points lying
            // within 0.00001 of the segment's line are kept, and the line's own trim result is
            // returned as the new pieces.
            if (tempSelL.Count == 1)
            {
                var pl = new Point3DList();
                var line = new Line3D(selO.VertexList[0], selO.VertexList[1]);
                for (int i = 0; i < pList.Count; i++)
                {
                    if (line.distance(pList[i]) < 0.00001)
                    {
                        pl.Add(pList[i]);
                    }
                }
                sbL = trim.Trim(pl, pt);
            }
            else
            {
                // The segment under the cursor is found by color picking at the window position of
                // pt, with a tolerance of 5, among the temporary lines.
                Point3D wPt0 = document.GetWindowPoint(pt);
                selO =
                    document.Renderer.colorPickingDynamic(new Point2D(wPt0.x, wPt0.y), 5, tempSelL) as sdBase;

                if (selO != null)
                {
                    Point3DList pl = new Point3DList();
                    var line = new Line3D(selO.VertexList[0], selO.VertexList[1]);
                    for (int i = 0; i < pList.Count; i++)
                    {
                        if (line.distance(pList[i]) < 0.00001)
                        {
                            pl.Add(pList[i]);
                        }
                    }
                    List<sdSelectBase> resL = trim.Trim(pl, pt);
                    if (resL.Count > 0)
                    {
                        // The picked line's label gives back the segment index ind, which spans
                        // vertices ind and ind+1.
                        var ind = Int16.Parse(selO.Label); //get label

                        // One surviving piece means one side of the segment was cut away; which
                        // segment vertex the piece still touches shows which side.
                        if (resL.Count == 1)
                        {
                            // The piece starts at vertex ind, so the far part of the segment was
                            // removed. The first result is vertices 0..ind plus the piece's end
                            // point; a second result keeps vertices ind+1 onward unless ind is the
                            // last segment. Example with four vertices and ind 1: results V0,V1,P
                            // and V2,V3.
                            if (((resL[0] as sdBase).VertexList[0]).Equal(VertexList[ind], 0.0001))
                            {
                                var pline = document.CreatePolyline();

                                for (int i = 0; i <= ind; i++)
                                {
                                    pline.AddVertex(VertexList[i]);
                                }
                                pline.AddVertex((resL[0] as sdBase).VertexList[1]);
                                sbL.Add(pline);
                                if (ind != VertexList.Count - 2)
                                {
                                    var secPoly = document.CreatePolyline();
                                    for (int i = ind + 1; i < VertexList.Count; i++)
                                    {
                                        secPoly.AddVertex(VertexList[i]);
                                    }
                                    sbL.Add(secPoly);
                                }
                            }
                            else if ((resL[0] as sdBase).VertexList[1].Equal(VertexList[ind + 1], 0.0001))
                            {
                                if (ind != 0)
                                {
                                    var pl1 = document.CreatePolyline();
                                    for (int i = 0; i <= ind; i++)
                                    {
                                        pl1.AddVertex(VertexList[i]);
                                    }
                                    sbL.Add(pl1);
                                }
                                var pl2 = document.CreatePolyline();
                                pl2.AddVertex((resL[0] as sdBase).VertexList[0]);
                                for (int i = ind + 1; i < VertexList.Count; i++)
                                {
                                    pl2.AddVertex(VertexList[i]);
                                }
                                sbL.Add(pl2);
                            }
                        }
                        else if (resL.Count == 2)
                        {
                            var pline1 = document.CreatePolyline();
                            for (int i = 0; i <= ind; i++)
                            {
                                pline1.AddVertex(VertexList[i]);
                            }
                            pline1.AddVertex((resL[0] as sdBase).VertexList[1]);

                            var pline2 = document.CreatePolyline();
                            pline2.AddVertex((resL[1] as sdBase).VertexList[0]);
                            for (int i = ind + 1; i < VertexList.Count; i++)
                            {
                                pline2.AddVertex(VertexList[i]);
                            }

                            sbL.Add(pline1);
                            sbL.Add(pline2);
                        }

                        // The trimmed pieces only supply coordinates for the new polylines, so
                        // they are disposed once read.
                        for (int i = 0; i < resL.Count; i++)
                            resL[i].Dispose();
                    }
                }
            }

            // The temporary segment lines are always disposed, whichever branch ran.
            for (int i = 0; i < tempSelL.Count; i++)
                tempSelL[i].Dispose();

            // CopyPropertiesTo is applied from this polyline onto every new piece.
            for (int i = 0; i < sbL.Count; i++)
                CopyPropertiesTo((sbL[i] as sdBase));

            return sbL;
        }

        /// <summary>
        /// Binds the section to this polyline before appending it; no vertex is added, so the
        /// caller must keep the two lists the same length.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void AddLineSection(LineSection section)
        {
            section.polyline = this;
            LineSections.Add(section);
        }

        /// <summary>
        /// Same as the overload above, with the section built from the given widths and bulge.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void AddLineSection(double startWidth, double endWidth, double bulge)
        {
            var c2 = new LineSection(startWidth, endWidth, bulge);
            c2.polyline = this;
            LineSections.Add(c2);
        }

        /// <summary>
        /// Moves one vertex to a world point and regenerates.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SetWorldVertex(int vertexNum, Point3D point)
        {
            Point3D pt0 = VertexList[vertexNum];
            Point3D pt3 = point - pt0;
            // Adding the difference leaves VertexList[vertexNum] equal to point.
            VertexList[vertexNum] += pt3;
            Point3D mypt = point;

            // When the moved vertex gives an OCS offset longer than 0.001, that offset is added to
            // the four ocsPoints and to every other vertex, so the rest of the shape follows while
            // the moved vertex keeps its new position.
            Point3D pt4 = GetOcsOffset(VertexList[vertexNum]);
            if (pt4.Length() > 0.001)
            {
                for (int i = 0; i < 4; i++)
                {
                    ocsPoints[i].X += pt4.X;
                    ocsPoints[i].Y += pt4.Y;
                    ocsPoints[i].Z += pt4.Z;
                }
                for (int i = 0; i < VertexList.Count; i++)
                {
                    if (i == vertexNum) continue;
                    VertexList[i] += pt4;
                }
            }
            else
            {
                // Otherwise the point is set again; a NaN point returns here before Regen, so the
                // caches keep the previous shape.
                VertexList[vertexNum] = mypt;
                if (mypt.IsNaN()) return;
            }
            Regen();
            // NotifyChanged is an empty override in this class, so nothing further happens here.
            NotifyChanged();
        }

        /// <summary>
        /// Converts the screen point to world space and reuses SetWorldVertex; the flag filled in
        /// by ScreenToWorld is not read.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SetWindowVertex(int vertexNum, Point2D pt1)
        {
            bool pp = false;
            var mypt = ScreenToWorld(new Point2D(pt1.X, pt1.Y), ref pp);
            SetWorldVertex(vertexNum, mypt);
        }

        /// <summary>
        /// Closed is set on the copy before CloneInto runs. The cached point lists are copied as
        /// they are, and each section is rebuilt from its widths, bulge and cached index range and
        /// bound to the copy, so the copy shares no section objects with this one.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override sdBase Clone()
        {
            var lw = new sdLwPolyline();
            lw.Closed = Closed;
            CloneInto(lw);
            lw.ExtensionPoints.AddRange(ExtensionPoints);
            lw.RenderPoints.AddRange(RenderPoints);
            for (int i = 0; i < LineSections.Count; i++)
            {
                var l = new LineSection(LineSections[i].StartWidth, LineSections[i].EndWidth, LineSections[i].Bulge);
                l.CachedStartIndex = LineSections[i].CachedStartIndex;
                l.CachedCount = LineSections[i].CachedCount;
                lw.AddLineSection(l);
            }

            lw.UpdateBounds();
            return lw;
        }

        /// <summary>
        /// Picks the builder from the line type: no pattern gives solid geometry, a pattern gives
        /// dashed geometry. Without a line type no caches are rebuilt; only the bounds are
        /// refreshed and needsRegen is still cleared.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Regen()
        {
            if (LineTypePtr != null)
            {
                if (LineTypePtr.linePattern == null)
                {
                    BuildSolidGeometry();
                }
                else
                {
                    BuildPatternGeometry();
                }
            }
            UpdateBounds();
            needsRegen = false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Serialize(BinaryWriter writer)
        {
            // A type tag from the string table is written ahead of the version; Deserialize starts
            // reading at the version, not at the tag.
            writer.Write(Resources.StringTable.GetString2(19508)); //write first
            int i = 0;

            // The writer always emits version 1, while Deserialize also accepts 2.
            int cversion = 1;
            writer.Write(cversion);

            base.Serialize(writer);

            writer.Write(Closed);

            writer.Write((double) GlobalWidth);
            // The section count is stored as a short, so counts above 32767 do not fit and wrap
            // around.
            writer.Write((short) LineSections.Count);
            for (i = 0; i < LineSections.Count; i++)
            {
                LineSections[i].Save(writer);
            }
        }

        /// <exception cref="Exception"></exception>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Deserialize(BinaryReader reader)
        {
            // Version 1 holds base data followed by the body; version 2 adds one trailing string
            // after the body.
            int version = reader.ReadInt32();
            switch (version)
            {
                case 1:
                    base.Deserialize(reader);
                    ReadBody(reader);

                    break;
                case 2:
                    base.Deserialize(reader);
                    ReadBodyV2(reader);

                    break;
                default:
                    // Any other version stops loading with an exception whose message comes from
                    // the string table.
                    throw new Exception(Resources.StringTable.GetString2(16));
            }
        }

        /// <summary>
        /// The vertices come from base.Deserialize; this reads the closed flag, the global width
        /// and the sections, binds each section to this polyline, and then rebuilds the caches.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReadBody(BinaryReader reader)
        {
            // Going through the Closed setter also sets needsRegen, which the Regen call below
            // clears again.
            Closed = reader.ReadBoolean();
            _globalWidth = reader.ReadDouble();
            int sectionCount = reader.ReadInt16();
            for (int i = 0; i < sectionCount; i++)
            {
                var ls = new LineSection();
                ls.Load(reader);
                AddLineSection(ls);
            }
            Regen();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReadBodyV2(BinaryReader reader)
        {
            ReadBody(reader);
            // The extra version 2 string is read only to move past it; its value is discarded.
            reader.ReadString();
        }

        /// <summary>
        /// Every vertex gets a zero-width, unbulged section, so the two lists stay the same length.
        /// For an open polyline the last vertex's section has no end vertex; the builders drop it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddVertex(Point3D pt)
        {
            VertexList.Add(pt);
            var ls = new LineSection(0.0, 0.0, 0.0);
            LineSections.Add(ls);
            ls.polyline = this;
            needsRegen = true;
        }

        /// <summary>
        /// Empties both lists without flagging a regen or clearing the cached render points.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveAll()
        {
            VertexList.Clear();
            LineSections.Clear();
        }

        /// <summary>
        /// Out-of-range indices are ignored. Otherwise the section at the same index goes too,
        /// keeping vertex i paired with section i.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveVertexAt(int number)
        {
            if (number < 0 || number >= VertexList.Count)
            {
                return;
            }
            VertexList.RemoveAt(number);
            LineSections.RemoveAt(number);
        }

        /// <summary>
        /// Feeds the cached geometry to frustum culling. RenderPoints become a chain of lines,
        /// ExtensionPoints become two triangles per quad, dash points from lineStartPoints become a
        /// line chain, and dot points from lineEndPoints become point items.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override FrustumCullShape CreateCullInfo()
        {
            var linePtr = new FrustumCullShape();
            // Open: n points give n-1 lines; closed adds the wrap line from the last point back to
            // point 0 through the modulo. For four points that is three lines open and four
            // closed. With no points the count is -1 and the loop does not run.
            int ptCount = RenderPoints.Count - 1;
            if (Closed) ptCount++;
            for (int i = 0; i < ptCount; i++)
            {
                linePtr.Lines.Add(new LineItem(RenderPoints[i], RenderPoints[(i + 1)%RenderPoints.Count]));
            }

            // Each quad (0,1,2,3) is split along its diagonal into triangles (0,1,2) and (0,2,3);
            // a final group with fewer than four corners is ignored.
            for (int i = 0; i <= ExtensionPoints.Count - 4; i += 4)
            {
                linePtr.Triangles.Add(new TriangleItem(ExtensionPoints[i], ExtensionPoints[i + 1],
                                                       ExtensionPoints[i + 2]));
                linePtr.Triangles.Add(new TriangleItem(ExtensionPoints[i], ExtensionPoints[i + 2],
                                                       ExtensionPoints[i + 3]));
            }

            if (lineStartPoints != null)
            {
                for (int i = 0; i < lineStartPoints.Length - 1; i++)
                {
                    linePtr.Lines.Add(new LineItem(lineStartPoints[i], lineStartPoints[i + 1]));
                }
            }
            if (lineEndPoints != null)
            {
                // Every dot point except the last entry is added.
                for (int i = 0; i < lineEndPoints.Length - 1; i++)
                {
                    linePtr.Points.Add(new PointItem(lineEndPoints[i]));
                }
            }
            return linePtr;
        }

        /// <summary>
        /// Builds a section already tied to this polyline with an explicit vertex index range.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void AddLineSection(int startIndex, int endIndex, double startWidth, double endWidth, double bulge)
        {
            LineSections.Add(new LineSection(this, startIndex, endIndex, startWidth, endWidth, bulge));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void AppendSnapPointsFor(sdSelectBase pObj, Point3DList pList)
        {
            // Snap points use the non-swapped mode: where the picked line, if extended, would meet
            // a polyline segment.
            CollectExtensionIntersections(pObj, pList, false);
        }

        /// <summary>
        /// Adds at most one point per call, and only when target is an sdLine; other types are
        /// ignored.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void CollectExtensionIntersections(sdSelectBase target, Point3DList points, bool swapRoles)
        {
            if (target is sdLine)
            {
                var basept = new Point3D(0);
                var line = target as sdLine;
                var middle = new Line3D(line.StartPoint, line.EndPoint);
                var tList = new List<double>();
                for (int i = 0; i < VertexList.Count - 1; i++)
                {
                    double t1, t2;
                    // t1 is the crossing's parameter along the polyline segment and t2 its
                    // parameter along the target line; a value in [0,1] means the crossing lies
                    // within that piece.
                    sdMath.SegmentIntersection3D(VertexList[i], VertexList[i + 1], line.VertexList[0], line.VertexList[1],
                                                 out basept, out t1, out t2);
                    if (swapRoles)
                    {
                        // Swapped mode keeps crossings inside the target line but beyond the
                        // polyline segment's ends.
                        if (t2 >= 0 && t2 <= 1)
                        {
                            if (t1 < 0 || t1 > 1)
                            {
                                tList.Add(t2);
                            }
                        }
                    }
                    else
                    {
                        // Normal mode keeps crossings inside the polyline segment but beyond the
                        // target line's ends, which are the places the line reaches when extended.
                        if (t1 >= 0 && t1 <= 1)
                        {
                            if (t2 < 0 || t2 > 1)
                            {
                                tList.Add(t2);
                            }
                        }
                    }
                }
                // No qualifying crossing leaves points unchanged.
                if (tList.Count == 0) return;

                var comp = new DoubleComparer();
                comp.Ascend = true;
                // After the ascending sort the lowest t2 is used and evaluated on the target line.
                // Example: for a line from (0,0) to (1,0), crossings at t2 = 3 and t2 = -2 yield
                // the point at t2 = -2, i.e. (-2,0).
                tList.Sort(comp);
                points.Add(middle.GetPoint(tList[0]));
            }
        }

        /// <summary>
        /// Adds every crossing of the polyline's segments with a picked line or circle. The closing
        /// segment of a closed polyline is not tested.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void AddSnapPointList(sdSelectBase pObj, Point3DList pList)
        {
            if (pObj is sdLine)
            {
                var basept = new Point3D(0);
                var line = pObj as sdLine;
                for (int i = 0; i < VertexList.Count - 1; i++)
                {
                    // Planar test per segment; every hit is appended, so a line crossing several
                    // segments contributes several points.
                    bool res = sdMath.LineSegmentIntersectionPlanar(VertexList[i], VertexList[i + 1], line.VertexList[0],
                                                                    line.VertexList[1], ref basept);
                    if (res) // ray intersects with line
                    {
                        pList.Add(basept);
                    }
                }
            }
            if (pObj is sdCircle)
            {
                var c = (pObj as sdCircle);
                for (int i = 0; i < VertexList.Count - 1; i++)
                {
                    // The circle adds its own intersections with each segment.
                    c.CollectLineIntersections(VertexList[i], VertexList[i + 1], pList);
                }
            }
        }

        /// <summary>
        /// Appends, in section order, whatever each section has cached.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void CollectCachedPoints(Point3DList points)
        {
            int i = 0;
            for (i = 0; i < LineSections.Count; i++)
            {
                LineSections[i].CollectCachedPoints(points);
            }
        }

        /// <summary>
        /// Mitres the join between two widened segments. Each side edge of the first quad is
        /// intersected with the matching side edge of the second, and the two corners meeting there
        /// are moved to that point, at height patternDist. Parallel edges leave their corners
        /// unchanged. Any exception, such as a corner index outside ExtensionPoints, is swallowed
        /// and leaves that join as built.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void JoinSegments(int seg1index, int seg2index, double patternDist, List<LineSection> list)
        {
            try
            {
                // Guards: the second segment must exist and differ from the first, and on an open
                // polyline there is no segment after the last vertex to join.
                if (seg2index >= list.Count) return;
                if (seg1index == seg2index) return;
                if (!Closed && seg2index >= VertexList.Count - 1) return;
                // Without a global width, a zero width at either end of the joint means no quad
                // edge to mitre there.
                if (GlobalWidth == 0.0)
                {
                    if (list[seg1index].EndWidth == 0.0)
                        return;
                    if (list[seg2index].StartWidth == 0.0)
                        return;
                }

                // Corner offsets come from summing GetPointCount over LineSections, so those
                // counts must match what each section actually added to ExtensionPoints.
                int[] endCorners = GetEndCorners(seg1index);
                int[] startCorners = GetStartCorners(seg2index);

                var l1 = new Line2D(ExtensionPoints[endCorners[0]], ExtensionPoints[endCorners[1]]);
                var l2 = new Line2D(ExtensionPoints[startCorners[0]], ExtensionPoints[startCorners[1]]);
                var l3 = new Line2D(ExtensionPoints[endCorners[2]], ExtensionPoints[endCorners[3]]);
                var l4 = new Line2D(ExtensionPoints[startCorners[2]], ExtensionPoints[startCorners[3]]);
                var i1 = new Point2D();

                // Example: a quad at 0..3 followed by a quad at 4..7. Edge 0-3 meets edge 4-7 and
                // the result is written into corners 3 and 4; edge 1-2 meets edge 5-6 and the
                // result goes into corners 2 and 5.
                if (l1.LineIntersection(l2, out i1))
                {
                    ExtensionPoints[endCorners[1]] = ExtensionPoints[startCorners[0]] = new Point3D(i1.x, i1.y, patternDist);
                }

                if (l3.LineIntersection(l4, out i1))
                {
                    ExtensionPoints[endCorners[3]] = ExtensionPoints[startCorners[2]] = new Point3D(i1.x, i1.y, patternDist);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Corners at the start of a segment's quad, which begins after the points of all earlier
        /// sections. The order (c, c+3, c+1, c+2) groups the pairs that form the two side edges.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int[] GetStartCorners(int segIndex)
        {
            int count = 0;
            for (int i = 0; i < segIndex; i++)
            {
                count += LineSections[i].GetPointCount();
            }
            return new[]
                       {
                           count, count + 3, count + 1, count + 2
                       };
        }

        /// <summary>
        /// Same grouping as GetStartCorners, but counted back from the end of the segment's own
        /// quad: with c past its last point, the quad starts at c-4.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int[] GetEndCorners(int segIndex)
        {
            int count = 0;
            for (int i = 0; i <= segIndex; i++)
            {
                count += LineSections[i].GetPointCount();
            }
            return new[]
                       {
                           count - 4, count - 1, count - 3, count - 2
                       };
        }

        /// <summary>
        /// Joins every neighbouring pair. The final pair (Count-1, Count) is dropped by
        /// JoinSegments' range check, and a closed polyline also joins its last segment to its
        /// first.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void JoinAllSegments(double patternDist, List<LineSection> sections)
        {
            int i = 0;
            for (i = 0; i < sections.Count; i++)
            {
                JoinSegments(i, i + 1, patternDist, sections);
            }
            if (Closed)
            {
                JoinSegments(sections.Count - 1, 0, patternDist, sections);
            }
        }

        /// <summary>
        /// Rebuilds RenderPoints and ExtensionPoints for a line type without a pattern.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void BuildSolidGeometry()
        {
            var Lin = new List<LineSection>();
            // Working on a copy means dropping the trailing open section below does not remove it
            // from LineSections.
            Lin.AddRange(LineSections); //operate with a copy of LineSection

            // With no sections the method returns before clearing, so the previous caches stay in
            // place.
            if (LineSections.Count == 0) return;

            // One section per vertex on an open polyline leaves the last section without an end
            // vertex, so it gets no geometry.
            if (!Closed && VertexList.Count == Lin.Count)
            {
                Lin.RemoveAt(Lin.Count - 1); //remove last to do stuff
            }

            RenderPoints.Clear();
            ExtensionPoints.Clear();
            sdMatrix mat = GetOCSMatrix();
            bool isIdentity = mat.IsIdentity();
            // Vertices are mapped into the OCS plane for building and mapped back at the end
            // together with both caches.
            if (!isIdentity)
            {
                var inv = new sdMatrix();
                inv = mat.Inverse();
                inv.TransFormPts(VertexList, VertexList.Count);
            }
            // The first vertex's OCS z serves as the elevation at which all section geometry is
            // built.
            double patternDist = VertexList[0].z;
            for (int i = 0; i < Lin.Count; i++)
            {
                // Section i spans vertex i to vertex i+1; a closed polyline's last section wraps
                // back to vertex 0.
                Lin[i].StartIndex = i;
                Lin[i].mP1Index = i + 1;
            }
            if (Closed)
            {
                Lin[Lin.Count - 1].mP1Index = 0;
            }
            // A single section is forced to span vertices 0 to 1, since the closed wrap would
            // otherwise make it run from vertex 0 back to vertex 0.
            if (Lin.Count == 1)
            {
                Lin[0].StartIndex = 0;
                Lin[0].mP1Index = 1;
            }

            for (int i = 0; i < Lin.Count; i++)
            {
                LineSection s = Lin[i];

                // Zero-width sections yield segment or arc points for RenderPoints; widened ones
                // yield quads for ExtensionPoints.
                if (s.HasZeroWidth())
                {
                    try
                    {
                        Point3D[] arc = s.GetSegmentPoints(patternDist);
                        if (arc != null)
                        {
                            // Section points that do not start at the section's start vertex
                            // (within 0.0001) are reversed, so RenderPoints runs in vertex order.
                            if (arc[0].Equal(Lin[i].StartVertex(), 0.0001))
                            {
                                RenderPoints.AddRange(arc);
                            }
                            else
                            {
                                var B = new Point3DList(arc);
                                B.Reverse();
                                RenderPoints.AddRange(B);
                            }
                        }
                    }
                    catch (Exception expt)
                    {
                        // A section that throws is logged and contributes no geometry; the build
                        // goes on with the next section.
                        new BugLogger(expt);
                    }
                }
                else
                {
                    try
                    {
                        Point3D[] tris = s.GetWidthPolygon(patternDist);

                        if (tris != null)
                        {
                            ExtensionPoints.AddRange(tris);
                        }
                    }
                    catch (Exception expt)
                    {
                        new BugLogger(expt);
                    }
                }
            }

            // Mitring happens in OCS before the back transform, so the joins are worked out in the
            // polyline's plane.
            JoinAllSegments(patternDist, Lin);
            if (!isIdentity)
            {
                mat.TransFormPts(VertexList, VertexList.Count);
                mat.TransFormPts(RenderPoints, RenderPoints.Count);
                mat.TransFormPts(ExtensionPoints, ExtensionPoints.Count);
            }
        }

        /// <summary>
        /// Builds segment points the same way as BuildSolidGeometry for every section, whatever its
        /// width, and records one sample point per section. It is meant for a zero-width copy,
        /// because it overwrites the caches of the object it runs on.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<int> ComputeVertexSampleIndices()
        {
            var Res = new List<int>();
            var verts = new Point3DList();
            var Lin = new List<LineSection>();
            Lin.AddRange(LineSections); //operate with a copy of LineSection

            if (!Closed && VertexList.Count == Lin.Count)
            {
                Lin.RemoveAt(Lin.Count - 1); //remove last to do stuff
            }

            RenderPoints.Clear();
            ExtensionPoints.Clear();
            sdMatrix mat = GetOCSMatrix();
            bool isIdentity = mat.IsIdentity();
            if (!isIdentity)
            {
                var inv = new sdMatrix();
                inv = mat.Inverse();
                inv.TransFormPts(VertexList, VertexList.Count);
            }
            // Unlike BuildSolidGeometry there is no guard for an empty section list here, so the
            // index steps below assume at least one section.
            double patternDist = VertexList[0].z;
            int i;

            for (i = 0; i < Lin.Count; i++)
            {
                Lin[i].StartIndex = i;
                Lin[i].mP1Index = i + 1;
            }
            if (Closed)
            {
                Lin[Lin.Count - 1].mP1Index = 0;
            }

            if (Lin.Count == 1)
            {
                Lin[0].StartIndex = 0;
                Lin[0].mP1Index = 1;
            }

            for (i = 0; i < Lin.Count; i++)
            {
                LineSection s = Lin[i];

                try
                {
                    Point3D[] arc = s.GetSegmentPoints(patternDist);
                    if (arc != null)
                    {
                        // A straight section gives two points and is sampled at its start, unless
                        // the section before it is curved; an arc is sampled at its middle point.
                        if (arc.Length == 2)
                        {
                            if (i > 0 && Lin[i - 1].Bulge != 0) continue;
                            verts.Add(arc[0]);
                        }
                        else
                        {
                            verts.Add(arc[arc.Length/2]);
                        }
                        if (arc[0].Equal(Lin[i].StartVertex(), 0.0001))
                        {
                            RenderPoints.AddRange(arc);
                        }
                        else
                        {
                            var B = new Point3DList(arc);
                            B.Reverse();
                            RenderPoints.AddRange(B);
                        }
                    }
                }
                catch (Exception expt)
                {
                    new BugLogger(expt);
                }
            }
            // Takes every second render point, i.e. index 0, 2, 4 and so on.
            var list = new Point3DList();
            for (int p = 0; p < RenderPoints.Count; p = p + 2)
            {
                list.Add(RenderPoints[p]);
            }

            // Each sample is matched to its position in that halved list by IndexOf. A sample not
            // present there, such as an arc middle at an odd index, gives -1. Example: one
            // straight section A→B gives RenderPoints [A,B], list [A] and index 0.
            for (int p = 0; p < verts.Count; p++)
            {
                Res.Add(list.IndexOf(verts[p]));
            }
            JoinAllSegments(patternDist, Lin);
            if (!isIdentity)
            {
                mat.TransFormPts(VertexList, VertexList.Count);
                mat.TransFormPts(RenderPoints, RenderPoints.Count);
                mat.TransFormPts(ExtensionPoints, ExtensionPoints.Count);
            }

            return Res;
        }

        /// <summary>
        /// Runs the index computation on a clone with all widths set to zero, so every section
        /// takes the segment-point path and this polyline's caches stay untouched; the clone is
        /// disposed afterwards.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal List<int> GetVertexSampleIndices()
        {
            var Res = new List<int>();
            var copy = Clone() as sdLwPolyline;
            for (int i = 0; i < copy.LineSections.Count; i++)
            {
                copy.LineSections[i].StartWidth = 0.0;
                copy.LineSections[i].EndWidth = 0.0;
            }
            Res = copy.ComputeVertexSampleIndices();
            copy.Dispose();
            return Res;
        }

        /// <summary>
        /// Returns the segment and arc points of every section in vertex order, whatever its width,
        /// without writing the caches. It does rewrite StartIndex and mP1Index on the live
        /// sections.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal Point3DList GetOutlinePoints()
        {
            // Unlike the builders, this removes the trailing section from LineSections itself
            // and puts it back before returning.
            LineSection removedSection = null;
            // One section per vertex on an open polyline means the last section has no end vertex.
            if (!Closed && VertexList.Count == LineSections.Count)
            {
                removedSection = LineSections[LineSections.Count - 1];
                LineSections.RemoveAt(LineSections.Count - 1); //remove last to do stuff
            }

            var tt = new Point3DList();
            sdMatrix mat = GetOCSMatrix();
            bool isIdentity = mat.IsIdentity();
            if (!isIdentity)
            {
                var inv = new sdMatrix();
                inv = mat.Inverse();
                inv.TransFormPts(VertexList, VertexList.Count);
            }
            // Points are built at the first vertex's OCS z, as in the builders.
            double patternDist = VertexList[0].z;
            for (int i = 0; i < LineSections.Count; i++)
            {
                LineSections[i].StartIndex = i;
                LineSections[i].mP1Index = i + 1;
            }
            if (Closed)
            {
                LineSections[LineSections.Count - 1].mP1Index = 0;
            }
            if (LineSections.Count == 1)
            {
                LineSections[0].StartIndex = 0;
                LineSections[0].mP1Index = 1;
            }
            for (int i = 0; i < LineSections.Count; i++)
            {
                LineSection s = LineSections[i];

                try
                {
                    Point3D[] arc = s.GetSegmentPoints(patternDist);
                    if (arc != null)
                    {
                        if (arc[0].Equal(LineSections[i].StartVertex(), 0.0001))
                        {
                            tt.AddRange(arc);
                        }
                        else
                        {
                            var B = new Point3DList(arc);
                            B.Reverse();
                            tt.AddRange(B);
                        }
                    }
                }
                catch (Exception expt)
                {
                    new BugLogger(expt);
                }
            }
            if (!isIdentity)
            {
                mat.TransFormPts(VertexList, VertexList.Count);
                mat.TransFormPts(tt, tt.Count);
            }
            // The trailing section is restored only after both transforms, so LineSections has its
            // original length on return.
            if (removedSection != null)
                LineSections.Add(removedSection);
            return tt;
        }

        /// <summary>
        /// Rebuilds the caches for a patterned line type. Zero-width sections are broken into
        /// dashes and dots collected across the whole polyline. Widened sections get patterned
        /// outline and fill points, or the plain quad when the section returns no fill points.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void BuildPatternGeometry()
        {
            var Lin = new List<LineSection>();
            Lin.AddRange(LineSections); //operate with a copy of LineSection

            if (!Closed && VertexList.Count == Lin.Count)
            {
                Lin.RemoveAt(Lin.Count - 1); //remove last to do stuff
            }

            RenderPoints.Clear();
            ExtensionPoints.Clear();
            sdMatrix mat = GetOCSMatrix();
            bool isIdentity = mat.IsIdentity();
            if (!isIdentity)
            {
                var inv = new sdMatrix();
                inv = mat.Inverse();
                inv.TransFormPts(VertexList, VertexList.Count);
            }
            double patternDist = VertexList[0].z;
            for (int i = 0; i < Lin.Count; i++)
            {
                Lin[i].StartIndex = i;
                Lin[i].mP1Index = i + 1;
            }
            if (Closed)
            {
                Lin[Lin.Count - 1].mP1Index = 0;
            }

            if (Lin.Count == 1)
            {
                Lin[0].StartIndex = 0;
                Lin[0].mP1Index = 1;
            }

            // The pattern is copied before scaling so the line type's own array is not changed.
            var linePattern = new double[LineTypePtr.linePattern.Length];
            Array.Copy(LineTypePtr.linePattern, linePattern, LineTypePtr.linePattern.Length);

            // Every pattern length is multiplied by the entity scale times the document scale.
            // Example: [0.5, -0.25] with scales 2 and 1 becomes [1.0, -0.5].
            for (int i = 0; i < linePattern.Length; i++)
            {
                linePattern[i] *= LineTypeScale*document.gLineTypeScale;
            }

            var bulgewView = new Point3DList();
            var bulgewViewPart2 = new Point3DList();
            Point3D[] outArcMatPart2 = null;
            Point3D[] outArcMatPart3 = null;
            for (int i = 0; i < Lin.Count; i++)
            {
                LineSection s = Lin[i];

                if (s.HasZeroWidth())
                {
                    try
                    {
                        Point3D[] arc = s.GetSegmentPoints(patternDist);

                        if (arc != null)
                        {
                            // Points are put in vertex order before patterning, so dashes start
                            // from each section's start vertex.
                            if (arc[0].Equal(Lin[i].StartVertex(), 0.0001))
                            {
                                // ApplyLinePattern replaces both arrays on every call; their
                                // contents are appended to the running dash and dot lists straight
                                // away.
                                ApplyLinePattern(ref outArcMatPart2, ref outArcMatPart3, arc);
                                bulgewView.AddRange(outArcMatPart2);
                                bulgewViewPart2.AddRange(outArcMatPart3);
                            }
                            else
                            {
                                var B = new Point3DList(arc);
                                B.Reverse();
                                ApplyLinePattern(ref outArcMatPart2, ref outArcMatPart3, B._array);
                                bulgewView.AddRange(outArcMatPart2);
                                bulgewViewPart2.AddRange(outArcMatPart3);
                            }
                        }
                    }
                    catch (Exception expt)
                    {
                        new BugLogger(expt);
                    }
                }
                else
                {
                    try
                    {
                        var points = new Point3DList();
                        var points1 = new Point3DList();
                        // AppendOutline fills points1, which goes to ExtensionPoints, and points,
                        // which goes to RenderPoints.
                        s.AppendOutline(patternDist, linePattern, points1, points);
                        // With no fill points from the pattern, the section falls back to its
                        // plain width polygon.
                        if (points1.Count == 0)
                        {
                            Point3D[] tris = s.GetWidthPolygon(patternDist);

                            if (tris != null)
                            {
                                ExtensionPoints.AddRange(tris);
                            }
                        }
                        else
                        {
                            if (points1 != null)
                                ExtensionPoints.AddRange(points1);
                            if (points != null)
                                RenderPoints.AddRange(points);
                        }
                    }
                    catch (Exception expt)
                    {
                        new BugLogger(expt);
                    }
                }
            }
            // Only the first Count entries of each list's backing array are copied, because that
            // array can be longer than the list.
            lineStartPoints = new Point3D[bulgewView.Count];
            Array.Copy(bulgewView._array, lineStartPoints, bulgewView.Count);

            lineEndPoints = new Point3D[bulgewViewPart2.Count];
            Array.Copy(bulgewViewPart2._array, lineEndPoints, bulgewViewPart2.Count);

            // The dash and dot arrays are mapped back from OCS as well, together with the vertices
            // and the other caches.
            if (!isIdentity)
            {
                mat.TransFormPts(VertexList, VertexList.Count);
                mat.TransFormPts(RenderPoints, RenderPoints.Count);
                mat.TransFormPts(ExtensionPoints, ExtensionPoints.Count);
                mat.TransFormPts(lineStartPoints);
                mat.TransFormPts(lineEndPoints);
            }
        }

        /// <summary>
        /// Draws the polyline in its own selection color and registers it, so a picked color can be
        /// traced back to this object. Each id component is divided by 255 to get a 0–1 value: 255
        /// becomes 1.0 and 51 becomes 0.2.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void DrawForSelection(IRenderer rend, List<sdSelectBase> ColorSelectionList)
        {
            AssignSelectionColor();
            rend.Set2DColor(new[] {selectionColorId[0]/255F, selectionColorId[1]/255F, selectionColorId[2]/255F});
            DrawWireframe();
            ColorSelectionList.Add(this);
        }

        /// <summary>
        /// Disposes each source geometry, then drops the list, so the next access finds it null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void OnGeometryChanged()
        {
            if (_sourceGeometrys != null)
            {
                for (int i = 0; i < _sourceGeometrys.Count; i++)
                {
                    _sourceGeometrys[i].Dispose(true);
                    _sourceGeometrys[i] = null;
                }
                _sourceGeometrys.Clear();
                _sourceGeometrys = null;
            }
        }

        /// <summary>
        /// Tests every pair of segments i &lt; j, adjacent pairs included, and appends each planar
        /// hit. The closing segment is not tested. Work grows with the square of the count: 100
        /// vertices give 99 segments and 4851 pairs.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void CollectSelfIntersections(Point3DList points)
        {
            var pt1 = new Point3D(0);
            for (int i = 0; i < VertexList.Count - 1; i++)
            {
                for (int j = i + 1; j < VertexList.Count - 1; j++)
                {
                    bool res = sdMath.LineSegmentIntersectionPlanar(VertexList[i], VertexList[i + 1], VertexList[j],
                                                                    VertexList[j + 1], ref pt1);
                    if (res)
                    {
                        points.Add(pt1);
                    }
                }
            }
        }

        /// <summary>
        /// Appends one sdLine per segment. After the loop i is Count-1, so a closed polyline gets
        /// its closing line from the last vertex to vertex 0. Three vertices give two lines open
        /// and three closed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ExplodeToLines(List<sdBase> lines)
        {
            int i = 0;
            for (i = 0; i < VertexList.Count - 1; i++)
                lines.Add(new sdLine(VertexList[i], VertexList[i + 1]));
            if (Closed)
                lines.Add(new sdLine(VertexList[i], VertexList[0]));
        }

        /// <summary>
        /// Unlike RemoveVertexAt, this leaves LineSections unchanged, so the caller must keep the
        /// two lists the same length.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void RemoveVertexPoint(int index)
        {
            VertexList.RemoveAt(index);
        }

        /// <summary>
        /// Selecting raises the same shared counter that the constructor raises.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void OnSelected()
        {
            InstanceCounter++;
        }

        /// <summary>
        /// A closed polyline repeats its first vertex at the end: four vertices give five points.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void CopyVerticesTo(Point3DList pL)
        {
            if (VertexList.Count < 1)
                return;
            for (int i = 0; i < VertexList.Count; i++)
            {
                pL.Add(VertexList[i]);
            }
            if (Closed)
                pL.Add(VertexList[0]);
        }

        /// <summary>
        /// Replaces the caller's array only when there is at least one vertex; an empty polyline
        /// leaves pList as it was.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void CopyVerticesTo(ref Point3D[] pList)
        {
            if (VertexList.Count < 1)
                return;
            if (Closed)
            {
                pList = new Point3D[VertexList.Count + 1];
                Array.Copy(VertexList._array, 0, pList, 0, VertexList.Count);
                pList[VertexList.Count] = VertexList[0];
                return;
            }
            pList = new Point3D[VertexList.Count];
            Array.Copy(VertexList._array, 0, pList, 0, VertexList.Count);
        }

        /// <summary>
        /// Counts the repeated first vertex of a closed polyline, matching what CopyVerticesTo
        /// produces.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override int GetVertexCount()
        {
            int g = VertexList.Count;
            if (Closed) g++;
            return g;
        }

        /// <summary>
        /// Builds the axis-aligned box from the vertices and width corners and derives a bounding
        /// sphere from it. An empty vertex list leaves the old bounds.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void UpdateBounds()
        {
            if (VertexList.Count == 0)
                return;
            Point3D[] vertListPts = VertexList._array;
            maxBoundPoint.x = vertListPts[0].x;
            maxBoundPoint.y = vertListPts[0].y;
            maxBoundPoint.z = vertListPts[0].z;

            minBoundPoint.x = vertListPts[0].x;
            minBoundPoint.y = vertListPts[0].y;
            minBoundPoint.z = vertListPts[0].z;

            for (int i = 1; i < VertexList.Count; i++)
            {
                // Seeding max and min from the first point makes the else-if enough: a value above
                // max cannot also be below min.
                if (maxBoundPoint.x < vertListPts[i].x)
                    maxBoundPoint.x = vertListPts[i].x;
                else if (minBoundPoint.x > vertListPts[i].x)
                    minBoundPoint.x = vertListPts[i].x;

                if (maxBoundPoint.y < vertListPts[i].y)
                    maxBoundPoint.y = vertListPts[i].y;
                else if (minBoundPoint.y > vertListPts[i].y)
                    minBoundPoint.y = vertListPts[i].y;

                if (maxBoundPoint.z < vertListPts[i].z)
                    maxBoundPoint.z = vertListPts[i].z;
                else if (minBoundPoint.z > vertListPts[i].z)
                    minBoundPoint.z = vertListPts[i].z;
            }

            if (ExtensionPoints.Count > 0)
            {
                for (int i = 1; i < ExtensionPoints.Count; i++)
                {
                    if (maxBoundPoint.x < ExtensionPoints[i].x)
                        maxBoundPoint.x = ExtensionPoints[i].x;
                    else if (minBoundPoint.x > ExtensionPoints[i].x)
                        minBoundPoint.x = ExtensionPoints[i].x;

                    if (maxBoundPoint.y < ExtensionPoints[i].y)
                        maxBoundPoint.y = ExtensionPoints[i].y;
                    else if (minBoundPoint.y > ExtensionPoints[i].y)
                        minBoundPoint.y = ExtensionPoints[i].y;

                    if (maxBoundPoint.z < ExtensionPoints[i].z)
                        maxBoundPoint.z = ExtensionPoints[i].z;
                    else if (minBoundPoint.z > ExtensionPoints[i].z)
                        minBoundPoint.z = ExtensionPoints[i].z;
                }
            }

            // The sphere is centered on the box and reaches its max corner. A box from (0,0,0) to
            // (4,3,0) gives center (2,1.5,0) and radius 2.5.
            middlePoint = maxBoundPoint.midPoint(minBoundPoint);
            BoundingSphereRadius = middlePoint.Distance(maxBoundPoint);
        }

        /// <summary>
        /// Builds a three-vertex preview of a fillet. Two 10-unit lines meet at the origin, the
        /// second rotated by the given value. The corner is rounded with the radius, and the arc is
        /// stored as a bulge on the middle section.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static sdLwPolyline CreateFilletPreview(double radius, sdDrawArea doc, double bulge)
        {
            double lineL = 10;
            var line = doc.CreateLwPolyline();
            var perp = new Line3D(new Point2D(0, 0), new Point2D(lineL, 0));
            Line3D line1 = perp.Rotate(bulge, perp.Length);
            var points = new Point3DList();
            sdLine.ComputeCornerFillet(ref perp, ref line1, radius, points);
            var line11 = new Line2D(points[0], points[2]);
            double dist = line11.PerpendicularDist(new Point2D(points[1]));
            // A bulge is twice the sagitta over the chord. For a quarter circle of radius 1, the
            // chord is 1.414 and the sagitta 0.293, so the bulge is 0.414, which is tan(22.5°).
            double newBulge = 2.0*dist/line11.Length;

            line.AddVertex(points[3]);
            line.AddVertex(points[0]);
            line.AddVertex(points[2]);
            // Section 1 leaves the second vertex, so the arc runs from points[0] to points[2].
            line.LineSections[1].Bulge = newBulge;

            return line;
        }

        /// <summary>
        /// Same preview as CreateFilletPreview, with the two lines fixed along the y and x axes so
        /// they meet at a right angle.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static sdLwPolyline CreateRightAngleFilletPreview(double radius, sdDrawArea doc)
        {
            double lineL = 10;
            var line = doc.CreateLwPolyline();
            var perp = new Line3D(new Point2D(0, 0), new Point2D(0, lineL));
            var perp1 = new Line3D(new Point2D(0, 0), new Point2D(lineL, 0));
            var points = new Point3DList();
            sdLine.ComputeCornerFillet(ref perp, ref perp1, radius, points);
            var line11 = new Line2D(points[0], points[2]);
            double dist = line11.PerpendicularDist(new Point2D(points[1]));
            double newBulge = 2.0*dist/line11.Length;

            line.AddVertex(points[3]);
            line.AddVertex(points[0]);
            line.AddVertex(points[2]);
            line.LineSections[1].Bulge = newBulge;

            return line;
        }

        #region IFilletChamfer Members

        /// <summary>
        /// Rounds every corner whose incoming segment is straight, working in OCS. Corner i+1 lies
        /// between segments i and i+1, and parallel pairs are skipped. The vertex lists are then
        /// rebuilt: each rounded corner vertex is replaced by the fillet's start point, carrying
        /// the arc's bulge, and its end point. The return value is always false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool FilletRadius(double radius)
        {
            sdMatrix mat = GetOCSMatrix();
            bool isIdentity = mat.IsIdentity();
            if (!isIdentity)
            {
                var inv = new sdMatrix();
                inv = mat.Inverse();
                inv.TransFormPts(VertexList, VertexList.Count);
            }

            var L1Lists = new List<FilletResult>();

            for (int i = 0; i < VertexList.Count; i++)
            {
                // An open polyline has no segment after its last two vertices, so it stops there.
                // Example: (0,0), (10,0), (10,10) fillets only vertex 1 and ends with four
                // vertices. A closed polyline wraps through the modulo, which includes the corner
                // at vertex 0.
                if (i >= VertexList.Count - 2 && !Closed) break;
                if (LineSections[i].Bulge == 0.0)
                {
                    var l1 = new Line3D(VertexList[i], VertexList[(i + 1)%VertexList.Count]);
                    var l2 = new Line3D(VertexList[(i + 1)%VertexList.Count], VertexList[(i + 2)%VertexList.Count]);

                    if (!l1.IsLineParallel(l2))
                    {
                        var points = new Point3DList();
                        sdLine.CreateFillet(ref l1, ref l2, radius, points);

                        var line1 = new Line2D(points[0], points[2]);
                        double dist = line1.PerpendicularDist(new Point2D(points[1]));
                        double bulgee = 2.0*dist/line1.Length;
                        // The result is keyed by the corner vertex it replaces, not by the segment
                        // index.
                        L1Lists.Add(new FilletResult(points[0], points[2], bulgee, (i + 1)%VertexList.Count));
                    }
                }
            }

            // Fillet points are mapped back to world space together with the vertices before the
            // lists are rebuilt.
            if (!isIdentity)
            {
                mat.TransFormPts(VertexList, VertexList.Count);

                for (int i = 0; i < L1Lists.Count; i++)
                {
                    L1Lists[i].Transform(mat);
                }
            }
            var vertClone = new Point3DList(VertexList);
            VertexList.Clear();
            // The sections are cleared and AddVertex creates zero sections, so earlier widths and
            // bulges are not carried into the rebuilt polyline; only the fillet bulges are set
            // again.
            LineSections.Clear();

            for (int i = 0; i < vertClone.Count; i++)
            {
                bool found = false;
                int index = 0;
                for (int j = 0; j < L1Lists.Count; j++)
                {
                    if (L1Lists[j].Index == i)
                    {
                        found = true;
                        index = j;
                        break;
                    }
                }

                if (!found)
                {
                    AddVertex(vertClone[i]);
                }
                else
                {
                    AddVertex(L1Lists[index].StartPoint);
                    LineSections[LineSections.Count - 1].Bulge = L1Lists[index].Bulge;
                    AddVertex(L1Lists[index].EndPoint);
                }
            }

            // Only the solid builder runs here, whatever the line type.
            BuildSolidGeometry();
            return false;
        }

        /// <summary>
        /// Like FilletRadius(double), but only segment indices listed in FilInd are filleted, each
        /// with its own radius. An entry i rounds corner i+1, so FilInd {0} rounds vertex 1.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool FilletRadius(Hashtable radius, List<int> FilInd)
        {
            sdMatrix mat = GetOCSMatrix();
            bool isIdentity = mat.IsIdentity();
            if (!isIdentity)
            {
                var inv = new sdMatrix();
                inv = mat.Inverse();
                inv.TransFormPts(VertexList, VertexList.Count);
            }

            var L1Lists = new List<FilletResult>();

            for (int i = 0; i < VertexList.Count; i++)
            {
                if (i >= VertexList.Count - 2 && !Closed) break;

                if (FilInd.Contains(i) && LineSections[i].Bulge == 0.0)
                {
                    var l1 = new Line3D(VertexList[i], VertexList[(i + 1)%VertexList.Count]);
                    var l2 = new Line3D(VertexList[(i + 1)%VertexList.Count], VertexList[(i + 2)%VertexList.Count]);

                    if (!l1.IsLineParallel(l2))
                    {
                        var points = new Point3DList();
                        // radius must hold a boxed double under each listed index; a missing key
                        // gives null and the unboxing cast throws.
                        sdLine.CreateFillet(ref l1, ref l2, (double) radius[i], points);

                        var line1 = new Line2D(points[0], points[2]);
                        double dist = line1.PerpendicularDist(new Point2D(points[1]));
                        double bulgee = 2.0*dist/line1.Length;
                        L1Lists.Add(new FilletResult(points[0], points[2], bulgee, (i + 1)%VertexList.Count));
                    }
                }
            }

            if (!isIdentity)
            {
                mat.TransFormPts(VertexList, VertexList.Count);

                for (int i = 0; i < L1Lists.Count; i++)
                {
                    L1Lists[i].Transform(mat);
                }
            }
            var vertClone = new Point3DList(VertexList);
            VertexList.Clear();
            LineSections.Clear();

            for (int i = 0; i < vertClone.Count; i++)
            {
                bool found = false;
                int index = 0;
                for (int j = 0; j < L1Lists.Count; j++)
                {
                    if (L1Lists[j].Index == i)
                    {
                        found = true;
                        index = j;
                        break;
                    }
                }

                if (!found)
                {
                    AddVertex(vertClone[i]);
                }
                else
                {
                    AddVertex(L1Lists[index].StartPoint);
                    LineSections[LineSections.Count - 1].Bulge = L1Lists[index].Bulge;
                    AddVertex(L1Lists[index].EndPoint);
                }
            }
            BuildSolidGeometry();
            return false;
        }

        /// <summary>
        /// Like FilletRadius(double), restricted to the segment indices in FilInd, all with one
        /// radius.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool FilletRadius(double radius, List<int> FilInd)
        {
            sdMatrix mat = GetOCSMatrix();
            bool isIdentity = mat.IsIdentity();
            if (!isIdentity)
            {
                var inv = new sdMatrix();
                inv = mat.Inverse();
                inv.TransFormPts(VertexList, VertexList.Count);
            }

            var L1Lists = new List<FilletResult>();

            for (int i = 0; i < VertexList.Count; i++)
            {
                if (i >= VertexList.Count - 2 && !Closed) break;

                if (FilInd.Contains(i) && LineSections[i].Bulge == 0.0)
                {
                    var l1 = new Line3D(VertexList[i], VertexList[(i + 1)%VertexList.Count]);
                    var l2 = new Line3D(VertexList[(i + 1)%VertexList.Count], VertexList[(i + 2)%VertexList.Count]);

                    if (!l1.IsLineParallel(l2))
                    {
                        var points = new Point3DList();
                        sdLine.CreateFillet(ref l1, ref l2, radius, points);

                        var line1 = new Line2D(points[0], points[2]);
                        double dist = line1.PerpendicularDist(new Point2D(points[1]));
                        double bulgee = 2.0*dist/line1.Length;
                        L1Lists.Add(new FilletResult(points[0], points[2], bulgee, (i + 1)%VertexList.Count));
                    }
                }
            }

            if (!isIdentity)
            {
                mat.TransFormPts(VertexList, VertexList.Count);

                for (int i = 0; i < L1Lists.Count; i++)
                {
                    L1Lists[i].Transform(mat);
                }
            }
            var vertClone = new Point3DList(VertexList);
            VertexList.Clear();
            LineSections.Clear();

            for (int i = 0; i < vertClone.Count; i++)
            {
                bool found = false;
                int index = 0;
                for (int j = 0; j < L1Lists.Count; j++)
                {
                    if (L1Lists[j].Index == i)
                    {
                        found = true;
                        index = j;
                        break;
                    }
                }

                if (!found)
                {
                    AddVertex(vertClone[i]);
                }
                else
                {
                    AddVertex(L1Lists[index].StartPoint);
                    LineSections[LineSections.Count - 1].Bulge = L1Lists[index].Bulge;
                    AddVertex(L1Lists[index].EndPoint);
                }
            }
            BuildSolidGeometry();
            return false;
        }

        #endregion

        /// <summary>
        /// Samples the centre line with widths removed. The builder runs on a zero-width clone,
        /// every second render point is kept, and the final point is added unless it already
        /// appears within 0.001 in x and y.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Point3DList GetSamplePoints()
        {
            var alpha = new Point3DList();

            sdLwPolyline lw = Clone() as sdLwPolyline;
            for (int i = 0; i < lw.LineSections.Count; i++)
            {
                lw.LineSections[i].StartWidth = 0.0;
                lw.LineSections[i].EndWidth = 0.0;
            }
            lw.BuildSolidGeometry(); //to get RenderPoints

            // Assuming two points per straight segment, these are the segment starts. Example:
            // (0,0)→(10,0)→(10,10) gives RenderPoints [(0,0),(10,0),(10,0),(10,10)], so (0,0) and
            // (10,0) are kept and (10,10) is added as the final point.
            for (int i = 0; i < lw.RenderPoints.Count; i = i + 2)
            {
                alpha.Add(lw.RenderPoints[i]);
            }

            if (lw.RenderPoints.Count > 0 &&
                !alpha.Contains2DValue(lw.RenderPoints[lw.RenderPoints.Count - 1], 0.001))
                alpha.Add(lw.RenderPoints[lw.RenderPoints.Count - 1]);

            lw.Dispose();
            return alpha;
        }

        /// <summary>
        /// Draws in XOR color. Without a pattern: thin segments, then width polygons. With a
        /// pattern: cached dashes, then polygons, then the outline points. Unlike Regen, this reads
        /// LineTypePtr without a null check.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void RenderOverlay(IRenderer render)
        {
            render.SetXorColor(LineColor._colorOgl);
            if (LineTypePtr.linePattern == null)
            {
                render.DrawLines(RenderPoints);

                if (ExtensionPoints.Count > 0)
                {
                    render.DrawExtensionPolygon(ExtensionPoints);
                }
            }
            else
            {
                DrawLineCache(render);

                if (ExtensionPoints.Count > 0)
                {
                    render.DrawExtensionPolygon(ExtensionPoints);
                }
                render.DrawLines(RenderPoints);
            }
        }

        /// <summary>
        /// Frozen entities draw nothing. Anything smaller than the renderer's limit collapses to
        /// one point at its center, and entities outside the view are skipped before any geometry
        /// is sent.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void DrawBody(IRenderer render)
        {
            if (Frozen) return;
            if (BoundingSphereRadius < render.TooSmallLimit)
            {
                render.DrawSinglePoint(middlePoint);
                return;
            }
            if (!IsVisibleIn(render))
                return;

            if (LineTypePtr.linePattern == null)
            {
                render.DrawLines(RenderPoints);

                if (ExtensionPoints.Count > 0)
                {
                    render.DrawExtensionPolygon(ExtensionPoints);
                }
            }
            else
            {
                DrawLineCache(render);

                if (ExtensionPoints.Count > 0)
                {
                    render.DrawExtensionPolygon(ExtensionPoints);
                }
                render.DrawLines(RenderPoints);
            }
        }

        /// <summary>
        /// Same drawing order as DrawBody, without the size and visibility tests.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void Draw(IRenderer render)
        {
            if (Frozen) return;

            if (LineTypePtr.linePattern == null)
            {
                render.DrawLines(RenderPoints);

                if (ExtensionPoints.Count > 0)
                {
                    render.DrawExtensionPolygon(ExtensionPoints);
                }
            }
            else
            {
                DrawLineCache(render);

                if (ExtensionPoints.Count > 0)
                {
                    render.DrawExtensionPolygon(ExtensionPoints);
                }
                render.DrawLines(RenderPoints);
            }
        }

        /// <summary>
        /// Empty here, so change notifications from vertex edits stop at this class.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void NotifyChanged()
        {
        }

        /// <summary>
        /// Splits one run of points into dashes and dots with the scaled line pattern and returns
        /// both as new arrays through the ref parameters. Any earlier contents are replaced, not
        /// appended to.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ApplyLinePattern(ref Point3D[] segmentPoints, ref Point3D[] dotPoints, Point3D[] source)
        {
            var segmentList = new Point3DList();
            var dotList = new Point3DList();
            var sourceList = new Point3DList();

            for (int i = 0; i < source.Length; i++)
            {
                sourceList.Add(source[i]);
            }

            var linePattern = new double[LineTypePtr.linePattern.Length];
            Array.Copy(LineTypePtr.linePattern, linePattern, LineTypePtr.linePattern.Length);

            for (int i = 0; i < linePattern.Length; i++)
            {
                linePattern[i] *= LineTypeScale*document.gLineTypeScale;
            }
            
            // The false flag and the scaled pattern go to the shared generator, which fills the
            // dash list and the dot list.
            sdMath.GenerateStraightPatternLine(linePattern, sourceList, false, segmentList, dotList);

            segmentPoints = new Point3D[segmentList.Count];
            Array.Copy(segmentList._array, segmentPoints, segmentList.Count);

            dotPoints = new Point3D[dotList.Count];
            Array.Copy(dotList._array, dotPoints, dotList.Count);

            segmentList.Clear();
            segmentList = null;
            dotList.Clear();
            dotList = null;
        }

        /// <summary>
        /// Sets the XOR background color first in every path. ApplyLineWidth runs after full
        /// drawing but not after the tiny single-point case.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void RenderGeometry(IRenderer render)
        {
            if (Frozen) return;

            if (BoundingSphereRadius < render.TooSmallLimit)
            {
                render.SetXORBackgroundColor(LineColor._colorOgl);
                render.DrawSinglePoint(middlePoint);
                return;
            }

            render.SetXORBackgroundColor(LineColor._colorOgl);

            if (LineTypePtr.linePattern == null)
            {
                render.DrawLines(RenderPoints);

                if (ExtensionPoints.Count > 0)
                {
                    render.DrawExtensionPolygon(ExtensionPoints);
                }
            }
            else
            {
                DrawLineCache(render);

                if (ExtensionPoints.Count > 0)
                {
                    render.DrawExtensionPolygon(ExtensionPoints);
                }
                render.DrawLines(RenderPoints);
            }

            ApplyLineWidth();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void DrawColored(bool color)
        {
            IRenderer renda = document.Renderer;

            if (color)
            {
                // Colors are set only when asked for and the color is not ByBlock; otherwise
                // drawing uses whatever color the renderer already has.
                if (LineColor.ByColor != ByType.ByBlock)

                    SetDrawColors(renda);
            }

            if (LineTypePtr.linePattern == null)
            {
                renda.DrawLines(RenderPoints);

                if (ExtensionPoints.Count > 0)
                {
                    renda.DrawExtensionPolygon(ExtensionPoints);
                }
            }
            else
            {
                DrawLineCache(renda);

                if (ExtensionPoints.Count > 0)
                {
                    renda.DrawExtensionPolygon(ExtensionPoints);
                }
                renda.DrawLines(RenderPoints);
            }
        }

        /// <summary>
        /// Like DrawBody, but sets the entity's draw colors first and applies the line width
        /// afterwards.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void RenderShaded(IRenderer render)
        {
            if (Frozen)
                return;
            if (BoundingSphereRadius < render.TooSmallLimit)
            {
                SetDrawColors(render);

                render.DrawSinglePoint(middlePoint);
                return;
            }
            if (!IsVisibleIn(render))
                return;

            SetDrawColors(render);

            if (LineTypePtr.linePattern == null)
            {
                render.DrawLines(RenderPoints);

                if (ExtensionPoints.Count > 0)
                {
                    render.DrawExtensionPolygon(ExtensionPoints);
                }
            }
            else
            {
                DrawLineCache(render);

                if (ExtensionPoints.Count > 0)
                {
                    render.DrawExtensionPolygon(ExtensionPoints);
                }
                render.DrawLines(RenderPoints);
            }

            ApplyLineWidth();
        }

        /// <summary>
        /// Draws the raw vertex chain, passing Closed as the wrap flag, so arcs and widths do not
        /// appear in the highlight.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void DrawHighlight(IRenderer render)
        {
            if (Frozen)
                return;

            SetDrawColors(render);

            if (!Closed)
            {
                render.DrawLine(VertexList, false);
            }
            else
            {
                render.DrawLine(VertexList, true);
            }
        }

        /// <summary>
        /// Draws through the document's renderer, using the same order as the other draw methods.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void DrawWireframe()
        {
            IRenderer render = document.Renderer;

            if (LineTypePtr.linePattern == null)
            {
                render.DrawLines(RenderPoints);

                if (ExtensionPoints.Count > 0)
                {
                    render.DrawExtensionPolygon(ExtensionPoints);
                }
            }
            else
            {
                DrawLineCache(render);

                if (ExtensionPoints.Count > 0)
                {
                    render.DrawExtensionPolygon(ExtensionPoints);
                }
                render.DrawLines(RenderPoints);
            }
        }

        /// <summary>
        /// Returns the render points, or the width corners only when there are no render points.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void CollectPointArray(ref Point3D[] Allpts)
        {
            var agg = new Point3DList();
            if (RenderPoints.Count > 0)
            {
                agg.AddRange(RenderPoints);
            }
            else
            {
                agg.AddRange(ExtensionPoints);
            }
            Allpts = new Point3D[agg.Count];
            Array.Copy(agg._array, 0, Allpts, 0, agg.Count);
        }

        /// <summary>
        /// Compares every render point, width corner and vertex against the four probes in frustum
        /// zoom terms; each probe keeps the most extreme point found. Left and right take the
        /// smallest and largest horizontal value, top and bottom the smallest and largest vertical
        /// value. The caller seeds the probes' starting distances.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void FindExtremeVertices(BoundsProbe mostLeft, BoundsProbe mostRight,
                                                   BoundsProbe mostTop,
                                                   BoundsProbe mostBottom, sdFrustum frus)
        {
            double horizontal = 0.0, vertical = 0.0;
            for (int i = 0; i < RenderPoints.Count; i++)
            {
                Point3D id = RenderPoints[i];
                frus.GetFrustumZoomValue(ref id, ref horizontal, ref vertical);
                if (horizontal < mostLeft.Distance)
                {
                    mostLeft.Position = id;
                    mostLeft.Distance = horizontal;
                }
                if (horizontal > mostRight.Distance)
                {
                    mostRight.Position = id;
                    mostRight.Distance = horizontal;
                }
                if (vertical < mostTop.Distance)
                {
                    mostTop.Position = id;
                    mostTop.Distance = vertical;
                }
                if (vertical > mostBottom.Distance)
                {
                    mostBottom.Position = id;
                    mostBottom.Distance = vertical;
                }
            }
            for (int i = 0; i < ExtensionPoints.Count; i++)
            {
                Point3D id = ExtensionPoints[i];
                frus.GetFrustumZoomValue(ref id, ref horizontal, ref vertical);
                if (horizontal < mostLeft.Distance)
                {
                    mostLeft.Position = id;
                    mostLeft.Distance = horizontal;
                }
                if (horizontal > mostRight.Distance)
                {
                    mostRight.Position = id;
                    mostRight.Distance = horizontal;
                }
                if (vertical < mostTop.Distance)
                {
                    mostTop.Position = id;
                    mostTop.Distance = vertical;
                }
                if (vertical > mostBottom.Distance)
                {
                    mostBottom.Position = id;
                    mostBottom.Distance = vertical;
                }
            }
            for (int i = 0; i < VertexList.Count; i++)
            {
                Point3D id = VertexList[i];
                frus.GetFrustumZoomValue(ref id, ref horizontal, ref vertical);
                if (horizontal < mostLeft.Distance)
                {
                    mostLeft.Position = id;
                    mostLeft.Distance = horizontal;
                }
                if (horizontal > mostRight.Distance)
                {
                    mostRight.Position = id;
                    mostRight.Distance = horizontal;
                }
                if (vertical < mostTop.Distance)
                {
                    mostTop.Position = id;
                    mostTop.Distance = vertical;
                }
                if (vertical > mostBottom.Distance)
                {
                    mostBottom.Position = id;
                    mostBottom.Distance = vertical;
                }
            }
        }

        /// <summary>
        /// Grows caller-seeded window-space bounds with the projected render points and width
        /// corners; vertices are not included.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void ExpandBounds(ref Point3D mak, ref Point3D min, IRenderer render)
        {
            for (int i = 0; i < RenderPoints.Count; i++)
            {
                Point3D pt = render.GetWindowPointEx(RenderPoints[i]);
                if (mak.x < pt.x)
                    mak.x = pt.x;
                else if (min.x > pt.x)
                    min.x = pt.x;

                if (mak.y < pt.y)
                    mak.y = pt.y;
                else if (min.y > pt.y)
                    min.y = pt.y;

                if (mak.z < pt.z)
                    mak.z = pt.z;
                else if (min.z > pt.z)
                    min.z = pt.z;
            }
            for (int i = 0; i < ExtensionPoints.Count; i++)
            {
                Point3D pt = render.GetWindowPointEx(ExtensionPoints[i]);

                if (mak.x < pt.x)
                    mak.x = pt.x;
                else if (min.x > pt.x)
                    min.x = pt.x;

                if (mak.y < pt.y)
                    mak.y = pt.y;
                else if (min.y > pt.y)
                    min.y = pt.y;

                if (mak.z < pt.z)
                    mak.z = pt.z;
                else if (min.z > pt.z)
                    min.z = pt.z;
            }
        }

        /// <summary>
        /// Widens the pen only when PenWidth is above 1 and resets it to 1 afterwards. Without a
        /// pattern it draws the raw vertex chain, otherwise the cached dashes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DrawCenterLine(IRenderer renderer)
        {
            if (PenWidth > 1.0f)
            {
                renderer.SetLineWidth(PenWidth);
            }

            if (LineTypePtr.linePattern == null)
            {
                renderer.DrawLine(VertexList, Closed);
            }
            else
            {
                DrawLineCache(renderer);
            }

            if (PenWidth > 1.0f)
            {
                renderer.SetLineWidth(1.0f);
            }
        }

        /// <summary>
        /// Wraps this polyline with its parent, top parent and transform in a hold object and adds
        /// it to the group.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void AddToHold(ObjectGroups list, sdMatrix mat, sdBase p, sdBase topPa)
        {
            var fc = new PolylineHoldObject(p, topPa);
            fc.pObj = this;
            fc.transform = mat;
            list.Objects.Add(fc);
        }

        /// <summary>
        /// Finds the sphere around the vertices after applying mat, using a copy so VertexList is
        /// untouched. It overwrites this entity's maxBoundPoint and minBoundPoint with the
        /// transformed box. Width corners are not considered.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void GetTransformedBounds(ref Point3D middle, ref double boundSphere, ref double TextLen,
                                                    sdMatrix mat)
        {
            if (VertexList.Count == 0)
                return;
            var possList = new Point3DList(VertexList);
            mat.TransFormPts(possList, possList.Count);

            Point3D[] vertListPts = possList._array;
            maxBoundPoint = possList[0];
            minBoundPoint = possList[0];
            int i, j = possList.Count;

            for (i = 1; i < j; i++)
            {
                if (maxBoundPoint.x < vertListPts[i].x)
                    maxBoundPoint.x = vertListPts[i].x;
                else if (minBoundPoint.x > vertListPts[i].x)
                    minBoundPoint.x = vertListPts[i].x;

                if (maxBoundPoint.y < vertListPts[i].y)
                    maxBoundPoint.y = vertListPts[i].y;
                else if (minBoundPoint.y > vertListPts[i].y)
                    minBoundPoint.y = vertListPts[i].y;

                if (maxBoundPoint.z < vertListPts[i].z)
                    maxBoundPoint.z = vertListPts[i].z;
                else if (minBoundPoint.z > vertListPts[i].z)
                    minBoundPoint.z = vertListPts[i].z;
            }

            middle = maxBoundPoint.midPoint(minBoundPoint);
            boundSphere = middle.Distance(maxBoundPoint);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void OffsetVertex(int vertexNum, Point3D vec)
        {
            base.OffsetVertex(vertexNum, vec);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void MoveVertexWindow(int vertexNum, Point2D pt0, Point2D pt1)
        {
            base.MoveVertexWindow(vertexNum, pt0, pt1);
        }

        /// <summary>
        /// The polyline is exported among the wire objects.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void ExportTo(DrawLists p)
        {
            p.WireObjects.Add(this);
        }

        /// <summary>
        /// this handles OCS /AutoCAD conversions
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal int GetBulgeDirection()
        {
            var Lin = new List<LineSection>();
            Lin.AddRange(LineSections); //operate with a copy of LineSection

            // The open trailing section has no end vertex, so it is left out of the search.
            if (!Closed && VertexList.Count == Lin.Count)
            {
                Lin.RemoveAt(Lin.Count - 1); //remove last to do stuff
            }

            int i = 0;
            LineSection x11 = null;
            for (i = 0; i < Lin.Count; i++)
            {
                if (Math.Abs(Lin[i].Bulge) > 0.0)
                {
                    if (VertexList[i].Distance(VertexList[(i + 1)%VertexList.Count]) > 0.0000001)
                    {
                        x11 = Lin[i];
                        break;
                    }
                }
            }

            if (x11 == null) return 1; //nothing was done, reversal does not require correction

            var wors = AxisZ;
            wors.Normalize();
            sdMatrix mat = GetOCSMatrix();
            var inv = new sdMatrix();
            inv = mat.Inverse();
            inv.TransFormPts(VertexList, VertexList.Count);
            Point3D[] arccc = x11.GetSegmentPoints(0.0);
            mat.TransFormPts(VertexList, VertexList.Count);
            Point3D middle0 = arccc[(arccc.Length/2)];
            mat.TransFormPts(ref middle0); //for the matrix transform

            // GetMatrixDxf fills mat with the DXF frame for this normal, and the later transforms
            // use that frame.
            sdMath.GetMatrixDxf(wors, mat);

            inv = mat.Inverse();
            inv.TransFormPts(ref middle0);

            // The vertices go into the new frame and back again, with the arc rebuilt in between,
            // so VertexList ends where it started.
            inv.TransFormPts(VertexList, VertexList.Count);
            Point3D[] arccc1 = x11.GetSegmentPoints(0.0);
            mat.TransFormPts(VertexList, VertexList.Count);

            if ((arccc1[(arccc.Length/2)].Distance(middle0) < 0.0001))
            {
                return 1;
            }
            return -1;
        }

        ///<summary>
        /// Tests whether the test direction lies between the start and end directions, measured from start.
        ///</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool IsAngleBetween(Point3D start, Point3D end, Point3D test)
        {
            double t1, t2, t3;
            t1 = sdMath.FindAngle(start);
            t2 = sdMath.FindAngle(end);
            t3 = sdMath.FindAngle(test);
            double baseAngle = sdMath.GetAngle(new Point3D(start), new Point3D(end));
            double h1, u1;
            double toTestAngle = sdMath.GetAngle(new Point3D(start), new Point3D(test));
            if (baseAngle > 0)
            {
                h1 = t1;
                u1 = t1 + baseAngle;
            }
            else
            {
                h1 = t1 + baseAngle;
                u1 = t1;
            }
            t3 = t1 + toTestAngle;
            if (t3 >= h1 && t3 <= u1)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Writes the entity as a DXF LWPOLYLINE. The vertices are mapped into the OCS defined by
        /// the normalized Z axis, only their x and y are written, and the elevation comes from the
        /// first vertex's OCS z. The normal is written last.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void WriteDxfBody(StreamWriter sw, DxfWriter dw)
        {
            Point3D worldUcsDirection = AxisZ;
            worldUcsDirection.Normalize();
            var newMatrix = new sdMatrix();
            sdMath.GetMatrixDxf(worldUcsDirection, newMatrix);

            var dxfUcsMatrix = new sdMatrix();
            dxfUcsMatrix = newMatrix.Inverse();
            Point3D basePt = VertexList[0];
            dxfUcsMatrix.TransFormPts(ref basePt);

            dw.WriteStringValue(0, "LWPOLYLINE");
            base.WriteDxfBody(sw, dw); //handle
            if (dw.IsSupportedVersion())
            {
                dw.WriteStringValue(100, "AcDbPolyline");
            }
            // The vertex count is written as the full vertex list, with no repeated closing
            // vertex.
            dw.WriteIntValue(90, VertexList.Count);

            /*
            Closed	--> 1
            PLine Generation	--> 128
             */
            if (Closed)
            {
                dw.WriteIntValue(70, 1);
            }
            else
            {
                dw.WriteIntValue(70, 0);
            }

            /*
            constant width	--> 43
            elevation	--> 38
            DXF: X and Y values of vertex in OCS	--> 10 and 20
            start width	--> 40
            end width	--> 41
            bulge	--> 42
            thickness	--> 39
            normal direction	--> 210, 220, 230
             */
            if (GlobalWidth != 0.0)
            {
                dw.WriteDoubleValue(43, GlobalWidth); //constant width
            }
            dw.WriteDoubleValue(38, basePt.z); //elevation

            Point3DList s = new Point3DList(VertexList);
            dxfUcsMatrix.TransFormPts(s._array);

            // Bulges are multiplied by this sign so arcs keep their direction in the written OCS.
            int bulgeSign = GetBulgeDirection();
            for (int i = 0; i < s.Count; i++)
            {
                // Each vertex is written in its own try, so a failure is logged and the remaining
                // vertices are still written.
                try
                {
                    dw.WriteDoubleValue(10, s[i].x);
                    dw.WriteDoubleValue(20, s[i].y);

                    // An open polyline's last vertex still has a section, so any width or bulge on
                    // it is written too. Zero values are left out of the output.
                    if (i < LineSections.Count)
                    {
                        if (LineSections[i].StartWidth != 0.0)
                        {
                            dw.WriteDoubleValue(40, LineSections[i].StartWidth);
                        }
                        if (LineSections[i].EndWidth != 0.0)
                        {
                            dw.WriteDoubleValue(41, LineSections[i].EndWidth);
                        }
                        if (LineSections[i].Bulge != 0.0)
                        {
                            dw.WriteDoubleValue(42, LineSections[i].Bulge*bulgeSign);
                        }
                    }
                }
                catch (Exception exp)
                {
                    new BugLogger(exp);
                }
            }

            dw.WriteDoubleValue(210, worldUcsDirection.x); //normal
            dw.WriteDoubleValue(220, worldUcsDirection.y);
            dw.WriteDoubleValue(230, worldUcsDirection.z);
        }

        /// <summary>
        /// Treats the vertices as control points of an order-3 B-spline with all weights 1. It
        /// evaluates 100 points along it and draws them as an open line, so the curve does not
        /// reach the first and last vertices.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DrawNurbsPreview()
        {
            int poleCount = VertexList.Count; // num of ctrl pts
            const int initSize = 100;
            // The arrays are 1-based with index 0 unused, hence the +1 sizes: four vertices give
            // 13 coordinate slots and 5 weights.
            var inPts = new float[VertexList.Count*3 + 1];
            var weights = new float[VertexList.Count + 1];
            int cc = 1; //   Next entry of input array: +3 for dimensional

            //get ctrl pts
            int i = 0;
            for (i = 0; i < VertexList.Count; i++)
            {
                inPts[cc++] = (float) VertexList[i].x;
                inPts[cc++] = (float) VertexList[i].y;
                inPts[cc++] = (float) VertexList[i].z;
                weights[i + 1] = 1.0f;
            }

            var output = new float[initSize*3 + 1];
            ComputeNurbs(poleCount, 3, initSize, inPts, weights, output);

            var rest = new Point3DList();
            // 301 output slots hold xyz triples from index 1, so i runs 1, 4, …, 298 and yields
            // 100 points.
            for (i = 1; i < output.Length; i = i + 3)
            {
                rest.Add(new Point3D(output[i], output[i + 1], output[i + 2]));
            }

            document.Renderer.DrawLine(rest, false);
        }

        /// <summary>
        /// All arrays are 1-based, with xyz triples starting at index 1. The work buffers are
        /// sized from poleCount and order.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ComputeNurbs(int poleCount, int order, int outputCount, float[] inArray, float[] weights, float[] outArray)
        {
            int i, idx, j, l;

            int[] t = new int[poleCount + order + 1];
            int n;
            float step;
            float vv;
            float[] nbasis = new float[poleCount + 1];

            //calculate n+k
            n = poleCount + order;
            i = 0;
            for (; i <= poleCount; i++)
            {
                nbasis[i] = 0.0f;
            }

            i = 0;
            for (; i <= n; i++)
            {
                t[i] = 0;
            }

            //create our knot vector
            BuildKnotVector(poleCount, order, t);
            // The parameter runs from order-1 up to poleCount, the span where a full set of basis
            // functions is active on the uniform knots. Example: 4 poles, order 3 and 100 outputs
            // go from 2 to 4 in steps of 2/99.
            idx = 0;
            vv = order - 1;

            step = (poleCount - (order - 1)) / (float) (outputCount - 1);
            for (l = 1; l <= outputCount; l++)
            {
                // vv is snapped to the last knot when it comes within 5E-06 below it.
                if ((t[n] - vv) < 5E-06)
                {
                    vv = t[n];
                }

                // create basis
                ComputeBasis(order, vv, poleCount, t, weights, nbasis);

                // Pole k's coordinate j sits at inArray[j + 3(k-1)], so i starts at j and moves 3
                // per pole.
                for (j = 1; j <= 3; j++)
                {
                    i = j;
                    outArray[idx + j] = 0.0f;
                    for (int k2 = 1; k2 <= poleCount; k2++)
                    {
                        float tt = nbasis[k2]*inArray[i];
                        outArray[idx + j] = outArray[idx + j] + tt;
                        i = i + 3;
                    }
                }
                // move on to next step
                idx = idx + 3;
                vv = vv + step;
            }
        }

        /// <summary>
        /// Cox–de Boor recursion on 1-based arrays: degree-zero indicators are raised one order at
        /// a time up to order. The results are then weighted and divided by their weighted sum,
        /// giving rational basis values.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ComputeBasis(int order, float param, int poleCount, int[] knots, float[] weights, float[] basis)
        {
            int j, i;
            float tVal;
            float bVal;
            float value;
            var temp = new float[poleCount + order + 1];

            j = poleCount + order;
            // A knot span counts as half-open: param 2.5 with knots 0..6 at indices 1..7 sets only
            // temp[3], since knots[3] is 2 and knots[4] is 3.
            for (i = 1; i <= (j - 1); i++)
            {
                if ((param >= knots[i]) && (param < knots[i + 1]))
                {
                    temp[i] = 1.0f;
                }
                else
                {
                    temp[i] = 0.0f;
                }
            }

            for (j = 2; j <= order; j++)
            {
                for (i = 1; i <= ((poleCount + order) - j); i++)
                {
                    // Terms with a zero lower-order value are skipped, which also avoids dividing
                    // by a zero-length span between repeated knots.
                    if (temp[i] != 0.0f)
                    {
                        tVal = ((param - (knots[i])))*temp[i]/(knots[i + j - 1] - (knots[i]));
                    }
                    else
                    {
                        tVal = 0.0f;
                    }
                    if (temp[i + 1] != 0.0f)
                    {
                        bVal = ((knots[i + j]) - param)*temp[i + 1]/((knots[i + j]) - (knots[i + 1]));
                    }
                    else
                    {
                        bVal = 0.0f;
                    }
                    temp[i] = tVal + bVal;
                }
            }

            // At the very last knot no half-open span contains the parameter, so the last pole is
            // given full weight.
            if (param == (knots[poleCount + order]))
            {
                temp[poleCount] = 1.0f;
            }

            value = 0.0f;
            for (i = 1; i <= poleCount; i++)
            {
                value = value + temp[i]*weights[i];
            }

            for (i = 1; i <= poleCount; i++)
            {
                // A zero weighted sum yields all-zero basis values instead of a division by zero.
                if (value != 0)
                {
                    basis[i] = temp[i]*weights[i]/value;
                }
                else
                    basis[i] = 0.0f;
            }
        }

        /// <summary>
        /// Fills indices 1..poleCount+order with 0, 1, 2, … (uniform, unclamped knots) and leaves
        /// index 0 untouched. Example: 4 poles of order 3 give knots 0..6 at indices 1..7.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void BuildKnotVector(int poleCount, int order, int[] knots)
        {
            int i;
            int n = poleCount + order;
            knots[1] = 0;
            for (i = 2; i <= n; i++)
            {
                knots[i] = i - 1;
            }
        }

        /// <summary>
        /// After the base cleanup each section is detached and the list is set to null, so
        /// LineSections returns null and members that read it fail. Source geometries are only
        /// cleared here, not disposed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (_sourceGeometrys != null)
            {
                _sourceGeometrys.Clear();
            }

            if (LineSections != null)
            {
                for (int i = 0; i < LineSections.Count; i++)
                {
                    LineSections[i].Detach(disposing);
                }

                LineSections.Clear();
                _vertexWidth = null;
            }

            _sourceGeometrys = null;
        }

        /// <summary>
        /// One computed fillet: where the arc starts and ends, its bulge, and the index of the
        /// corner vertex it replaces. It is kept apart from the vertex lists until they are
        /// rebuilt.
        /// </summary>
        [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
        private class FilletResult
        {
            public Point3D StartPoint;
            public Point3D EndPoint;
            public double Bulge;
            public int Index;

            [MethodImpl(MethodImplOptions.NoInlining)]
            static FilletResult()
            {
                // Same license check as the outer class, run once for this nested type.
                LicenseManager.Validate(typeof(FilletResult));
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public FilletResult(Point3D start, Point3D end, double bulge, int index)
            {
                StartPoint = new Point3D(0.0, 0.0, 0.0);
                EndPoint = new Point3D(0.0, 0.0, 0.0);
                StartPoint = start;
                EndPoint = end;
                Bulge = bulge;
                Index = index;
            }

            /// <summary>
            /// Maps both end points in place, here from OCS back to world coordinates.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void Transform(sdMatrix matrix)
            {
                matrix.TransFormPts(ref StartPoint);
                matrix.TransFormPts(ref EndPoint);
            }
        }
    }
}
