/*
 * Builds polygons from exact rational outlines by turning every edge into a WallRat, cutting the
 * walls against each other, and walking the resulting graph back into closed loops. Execute and
 * ExecuteExt fill the shared lines list with walls tagged by a group number. ProcessLine then
 * splits walls where walls of different groups cross or overlap, and TraceLoops follows walls from
 * vertex to vertex, choosing the smallest turn, to turn them into PolygonRat loops wrapped in
 * SweepEvent records that carry an internal point. Those records are filtered by containment tests
 * into subdivision cells, the intersection, the difference, a merged outline, the outermost
 * outline, or faces with holes inside a reference polygon. The walls' explorer flags are shared
 * visit marks that several steps set and clear, so each step depends on the flags the previous one
 * left. Neither list field is emptied at the start of Execute or ExecuteExt, so walls from an
 * earlier call on the same instance stay in the set.
 */
using Mathematics.RationalNumbers;
using SweepComparers;
using SweepLine;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace norvoTia.sdGeometry.BooleanOperation
{
    /// <summary>
    /// LicenseManager.Validate checks the license through the provider named in this attribute.
    /// </summary>
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    public class PolygonWindingRat
    {
        /// <summary>
        /// Working wall set for the current operation. Execute and ExecuteExt append to it, and
        /// ProcessLine edits it in place by removing, splitting and reshaping walls, so the list
        /// changes size while it is being processed.
        /// </summary>
        public List<WallRat> lines;

        /// <summary>
        /// Collinear walls that ProcessLine dropped because they lay entirely within another wall
        /// of a different group. It is cleared at the start of every ProcessLine call.
        /// </summary>
        public List<WallRat> OverlapLines;

        /// <summary>
        /// Runs once per AppDomain before the type is first used. If validation fails,
        /// LicenseManager.Validate throws and the type cannot be used.
        /// </summary>
        static PolygonWindingRat()
        {
            LicenseManager.Validate(typeof(PolygonWindingRat));
        }

        public PolygonWindingRat()
        {
            this.lines = new List<WallRat>();
            this.OverlapLines = new List<WallRat>();
        }

        /// <summary>
        /// Splits the polygons in polys, together with the optional cutting lines in lns, into
        /// cells, and keeps only the cells lying within ori. Each kept cell becomes a face, and
        /// later cells whose internal point falls inside it are attached as its holes. A cell that
        /// becomes a hole is also returned as its own entry.
        /// </summary>
        public List<PolygonExtRat> ExecuteExt(PolygonsRat polys, bool ContainSelfIntersect, PolygonRat ori, List<Line2DRat> lns)
        {
            List<PolygonExtRat> result = new List<PolygonExtRat>();
            int nextGroup = 0;
            // Each edge gets its own group, so ProcessLine splits an outline even where it crosses
            // itself. Only the outer region is built: each of its outlines becomes an entry with
            // no holes.
            if (ContainSelfIntersect)
            {
                // The modulo closes each outline. For a 4-vertex profile, j = 3 gives the edge
                // from vertex 3 back to vertex 0.
                for (int i = 0; i < polys.Count; i++)
                {
                    for (int j = 0; j < polys[i].profile.Count; j++)
                    {
                        WallRat item = new WallRat(new Line2DRat(polys[i].profile[j], polys[i].profile[(j + 1) % polys[i].profile.Count]));
                        this.lines.Add(item);
                        item.group = nextGroup;
                        nextGroup++;
                    }
                }
                List<SweepEvent> outer = this.BuildOuterRegion();
                for (int i = 0; i < outer.Count; i++)
                {
                    PolygonExtRat outerRegion = new PolygonExtRat();
                    outerRegion.face = outer[i].Polygon;
                    result.Add(outerRegion);
                }
                return result;
            }
            // All edges of one polygon share one group number, so ProcessLine never splits a
            // polygon's edges against each other, only against other polygons. For inputs with 4
            // and 3 edges, the walls get groups 0,0,0,0 and 1,1,1.
            for (int i = 0; i < polys.Count; i++)
            {
                for (int j = 0; j < polys[i].profile.Count; j++)
                {
                    WallRat wall = new WallRat(new Line2DRat(polys[i].profile[j], polys[i].profile[(j + 1) % polys[i].profile.Count]));
                    this.lines.Add(wall);
                    wall.group = nextGroup;
                }
                nextGroup++;
            }
            // Every cutting line gets the same extra group, one past the last polygon. The cutting
            // lines therefore split the polygon edges but do not split each other.
            if (lns != null)
            {
                for (int j = 0; j < lns.Count; j++)
                {
                    WallRat cutWall = new WallRat(lns[j]);
                    this.lines.Add(cutWall);
                    cutWall.group = nextGroup;
                }
                nextGroup++;
            }
            // The false argument tells CreateSortedEvents to drop loops that enclose another loop
            // whose vertices touch their edges, so only the smallest cells remain.
            List<SweepEvent> list = this.SubdivideRegions(false);
            // Reversing and then walking j downward visits the regions in their sorted order while
            // still letting RemoveAt shift only entries that have already been visited.
            list.Reverse();
            for (int j = list.Count - 1; j >= 0; j--)
            {
                // A cell is dropped if its internal point lies outside ori. It is also dropped if
                // any of its vertices does, which keeps only cells lying wholly within ori,
                // including its boundary.
                PolygonContainSts polygonContainSts = ori.ContainTest(list[j].Point);
                if (polygonContainSts == PolygonContainSts.OUT)
                {
                    list.RemoveAt(j);
                }
                else
                {
                    for (int k = 0; k < list[j].Polygon.profile.Count; k++)
                    {
                        polygonContainSts = ori.ContainTest(list[j].Polygon.profile[k]);
                        if (polygonContainSts == PolygonContainSts.OUT)
                        {
                            list.RemoveAt(j);
                            break;
                        }
                    }
                }
            }
            // IsStart serves as an "already assigned" mark here. A region that has not been
            // assigned starts a new face. Only regions after it in the list are tested as holes,
            // so the list order decides which region owns which hole.
            for (int i = 0; i < list.Count; i++)
            {
                if (!list[i].IsStart)
                {
                    PolygonExtRat polygonExtRat = new PolygonExtRat();
                    list[i].IsStart = true;
                    polygonExtRat.face = list[i].Polygon;
                    result.Add(polygonExtRat);
                    for (int j = i + 1; j < list.Count; j++)
                    {
                        if (i != j && !list[j].IsStart)
                        {
                            // Containment is judged by the candidate's internal point alone. A
                            // region whose point is IN the face becomes a hole and is marked, so
                            // it cannot start a face of its own later.
                            PolygonContainSts regionSts = polygonExtRat.face.ContainTest(list[j].Point);
                            if (regionSts == PolygonContainSts.IN)
                            {
                                list[j].IsStart = true;
                                polygonExtRat.shellist.Add(list[j].Polygon);
                                PolygonExtRat holeRegion = new PolygonExtRat();
                                holeRegion.face = list[j].Polygon;
                                result.Add(holeRegion);
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Combines polygons according to type. subdivied returns every minimal cell. Intersect and
        /// Subtract classify cells from BuildBooleanRegions by containment. Any other type removes
        /// edges shared by two cells and retraces what is left into outlines. The Intersect and
        /// Subtract branches index polys[0] and polys[1] directly, so they expect at least two
        /// inputs.
        /// </summary>
        public PolygonsRat Execute(PolygonsRat polys, BooleanOperateType type, bool ContainSelfIntersect)
        {
            PolygonsRat polygonsRat = new PolygonsRat();
            // Each edge is its own group, so crossings within one outline are split too. The
            // result holds only the single outline that CreateSortedEvents keeps when asked for
            // the outermost one.
            if (ContainSelfIntersect)
            {
                int edgeGroup = 0;
                for (int i = 0; i < polys.Count; i++)
                {
                    for (int j = 0; j < polys[i].profile.Count; j++)
                    {
                        WallRat item = new WallRat(new Line2DRat(polys[i].profile[j], polys[i].profile[(j + 1) % polys[i].profile.Count]));
                        this.lines.Add(item);
                        item.group = edgeGroup;
                        edgeGroup++;
                    }
                }
                List<SweepEvent> list = this.BuildOuterRegion();
                for (int j = 0; j < list.Count; j++)
                {
                    polygonsRat.Add(list[j].Polygon);
                }
                return polygonsRat;
            }
            int polygonGroup = 0;
            for (int i = 0; i < polys.Count; i++)
            {
                for (int j = 0; j < polys[i].profile.Count; j++)
                {
                    WallRat wall = new WallRat(new Line2DRat(polys[i].profile[j], polys[i].profile[(j + 1) % polys[i].profile.Count]));
                    this.lines.Add(wall);
                    wall.group = polygonGroup;
                }
                polygonGroup++;
            }
            // The subdivision path uses the same pipeline as ExecuteExt but keeps every minimal
            // cell without clipping them.
            if (type == BooleanOperateType.subdivied)
            {
                List<SweepEvent> list = this.SubdivideRegions(false);
                for (int i = 0; i < list.Count; i++)
                {
                    polygonsRat.Add(list[i].Polygon);
                }
            }
            else
            {
                bool intersected;
                // intersected is true only when ProcessLine split a wall at a point strictly
                // inside it. Overlap splits and end-to-end touches leave it false, and in that
                // case the regions are simply the input outlines.
                List<SweepEvent> regions = this.BuildBooleanRegions(polys, out intersected);
                if (type == BooleanOperateType.Intersect)
                {
                    if (intersected)
                    {
                        for (int k = 0; k < regions.Count; k++)
                        {
                            // A cell is kept when IsContainInternalPt reports IN for exactly two
                            // of the inputs. With two inputs, that means a cell inside both of
                            // them.
                            int containCount = 0;
                            for (int l = 0; l < polys.Count; l++)
                            {
                                if (polys[l].IsContainInternalPt(regions[k].Polygon) == PolygonContainSts.IN)
                                {
                                    containCount++;
                                }
                            }
                            if (containCount == 2)
                            {
                                polygonsRat.Add(regions[k].Polygon);
                            }
                        }
                    }
                    else
                    {
                        // With no proper crossing, the inputs are either nested or apart. The
                        // contained polygon is returned when one lies inside the other; otherwise
                        // the result is empty. This branch returns its own collection, not
                        // polygonsRat.
                        PolygonsRat intersection = new PolygonsRat();
                        if (polys[0].IsContain(polys[1]) == PolygonContainSts.IN)
                        {
                            intersection.Add(polys[1]);
                        }
                        else if (polys[1].IsContain(polys[0]) == PolygonContainSts.IN)
                        {
                            intersection.Add(polys[0]);
                        }
                        return intersection;
                    }
                }
                else if (type == BooleanOperateType.Subtract)
                {
                    // Walking backward keeps RemoveAt from shifting entries still to be visited. A
                    // cell is discarded when its internal point is IN the second polygon, or when
                    // it is IN two inputs.
                    for (int k = regions.Count - 1; k >= 0; k--)
                    {
                        int containCount = 0;
                        bool inCutter = false;
                        for (int l = 0; l < polys.Count; l++)
                        {
                            if (polys[l].IsContainInternalPt(regions[k].Point) == PolygonContainSts.IN)
                            {
                                containCount++;
                                if (l == 1)
                                {
                                    inCutter = true;
                                }
                            }
                        }
                        if (containCount == 2 || inCutter)
                        {
                            regions.RemoveAt(k);
                        }
                    }
                    for (int k = 0; k < regions.Count; k++)
                    {
                        polygonsRat.Add(regions[k].Polygon);
                    }
                }
                else
                {
                    // The walls are rebuilt from the cell outlines alone, without group numbers.
                    // An edge that two neighbouring cells both have then appears twice, and
                    // deleting both copies leaves only the boundary the cells do not share.
                    this.lines.Clear();
                    for (int k = 0; k < regions.Count; k++)
                    {
                        for (int l = 0; l < regions[k].Polygon.profile.Count; l++)
                        {
                            this.lines.Add(new WallRat(new Line2DRat(regions[k].Polygon.profile[l], regions[k].Polygon.profile[(l + 1) % regions[k].Polygon.profile.Count])));
                        }
                    }
                    List<WallRat> sharedWalls = new List<WallRat>();
                    for (int m = 0; m < this.lines.Count; m++)
                    {
                        // explorer marks walls that are already paired, so each wall joins at most
                        // one pair. The break stops at the first equal partner found.
                        if (!this.lines[m].explorer)
                        {
                            for (int n = m + 1; n < this.lines.Count; n++)
                            {
                                if (!this.lines[n].explorer && this.lines[m].line.IsEqual(this.lines[n].line))
                                {
                                    sharedWalls.Add(this.lines[m]);
                                    sharedWalls.Add(this.lines[n]);
                                    this.lines[m].explorer = true;
                                    this.lines[n].explorer = true;
                                    break;
                                }
                            }
                        }
                    }
                    for (int m = 0; m < sharedWalls.Count; m++)
                    {
                        this.lines.Remove(sharedWalls[m]);
                    }
                    // TraceLoops starts a loop only from walls whose explorer flag is false, so
                    // every remaining wall is reset to unvisited first.
                    for (int m = 0; m < this.lines.Count; m++)
                    {
                        this.lines[m].explorer = false;
                    }
                    // Each traced loop is copied point by point into a new PolygonRat. Loops that
                    // TraceLoops abandoned at a dead end are absent from its result and yield no
                    // polygon.
                    List<List<Point2DRat>> loops = this.TraceLoops(this.lines);
                    for (int o = 0; o < loops.Count; o++)
                    {
                        PolygonRat polygonRat = new PolygonRat();
                        for (int p = 0; p < loops[o].Count; p++)
                        {
                            polygonRat.profile.Add(loops[o][p]);
                        }
                        polygonsRat.Add(polygonRat);
                    }
                }
            }
            return polygonsRat;
        }

        /// <summary>
        /// Pipeline for minimal cells: split the walls, prune walls that lead nowhere, trace loops
        /// from what is left, then keep the loops that do not enclose a touching neighbour. option
        /// is passed through unchanged.
        /// </summary>
        private List<SweepEvent> SubdivideRegions(bool option)
        {
            this.ProcessLine(this.lines);
            // Pruning runs before tracing because a wall with a free end can never close a loop.
            // RemoveDanglingWalls returns a filtered copy and leaves this.lines as it is.
            List<WallRat> walls = this.RemoveDanglingWalls();
            List<List<Point2DRat>> loops = this.TraceLoops(walls);
            List<SweepEvent> result = this.CreateSortedEvents(loops, false, option);
            return result;
        }

        /// <summary>
        /// Traces loops over the split walls after doubling some of them. A wall whose midpoint
        /// lies inside another group's polygon, or on that polygon's boundary against an edge
        /// running the other way, gets a reversed twin. The twin lets the wall be walked in both
        /// directions, so it can bound a cell on each side.
        /// </summary>
        private List<SweepEvent> BuildBooleanRegions(PolygonsRat polys, out bool intersected)
        {
            intersected = this.ProcessLine(this.lines);
            if (!intersected)
            {
                List<List<Point2DRat>> list = new List<List<Point2DRat>>();
                for (int i = 0; i < polys.Count; i++)
                {
                    list.Add(polys[i].profile);
                }
                List<SweepEvent> result = this.CreateEventsFromLoops(list, false, true);
                return result;
            }
            List<WallRat> twins = new List<WallRat>();
            for (int j = 0; j < this.lines.Count; j++)
            {
                for (int k = 0; k < polys.Count; k++)
                {
                    if (this.lines[j].group != k)
                    {
                        // The midpoint (parameter 0.5) stands for the whole wall. After
                        // ProcessLine has split the walls at every crossing, a split wall lies
                        // either wholly inside, wholly outside or along another polygon's
                        // boundary.
                        PolygonContainSts polygonContainSts = polys[k].ContainTest(this.lines[j].line.GetPoint(0.5m));
                        if (polygonContainSts == PolygonContainSts.IN)
                        {
                            WallRat twin = new WallRat(new Line2DRat(this.lines[j].End, this.lines[j].Start));
                            twins.Add(twin);
                            twin.group = this.lines[j].group;
                            break;
                        }
                        // TOUCH means the wall runs along the other polygon's boundary. A twin is
                        // added only when no overlapping edge of that polygon has the same
                        // direction vector, so an edge shared in the same direction stays single.
                        if (polygonContainSts == PolygonContainSts.TOUCH)
                        {
                            bool sameDirection = false;
                            for (int l = 0; l < polys[k].profile.Count; l++)
                            {
                                Line2DRat line2DRat = new Line2DRat(polys[k].profile[l], polys[k].profile[(l + 1) % polys[k].profile.Count]);
                                if (line2DRat.IsLineOverlap(this.lines[j].line) && line2DRat.cachedVector.EqualVec(this.lines[j].line.cachedVector))
                                {
                                    sameDirection = true;
                                    break;
                                }
                            }
                            // Each break leaves the loop over polygons, so a wall gets at most one
                            // twin, even when several other polygons contain it.
                            if (!sameDirection)
                            {
                                WallRat twin = new WallRat(new Line2DRat(this.lines[j].End, this.lines[j].Start));
                                twins.Add(twin);
                                twin.group = this.lines[j].group;
                                break;
                            }
                        }
                    }
                }
            }
            // The twins are added only after the scan so that they are not themselves tested
            // against the polygons while this.lines is being walked.
            this.lines.AddRange(twins);
            List<List<Point2DRat>> loops = this.TraceLoops(this.lines);
            // Loops with fewer than three points enclose no area, for example a wall and its twin
            // traced there and back. They are removed before polygons are built.
            for (int j = loops.Count - 1; j >= 0; j--)
            {
                if (loops[j].Count < 3)
                {
                    loops.RemoveAt(j);
                }
            }
            List<SweepEvent> result2 = this.CreateEventsFromLoops(loops, false, true);
            return result2;
        }

        /// <summary>
        /// Splits the walls, traces loops over all of them without pruning dangling walls, and asks
        /// CreateSortedEvents for only the last event after its descending sort.
        /// </summary>
        private List<SweepEvent> BuildOuterRegion()
        {
            this.ProcessLine(this.lines);
            List<List<Point2DRat>> loops = this.TraceLoops(this.lines);
            List<SweepEvent> result = this.CreateSortedEvents(loops, true, true);
            return result;
        }

        /// <summary>
        /// Turns each loop into a polygon and wraps it in a SweepEvent carrying the polygon's
        /// internal point; the first argument is always 0.0. option1 and option2 do not affect the
        /// result.
        /// </summary>
        private List<SweepEvent> CreateEventsFromLoops(List<List<Point2DRat>> loops, bool option1, bool option2)
        {
            List<PolygonRat> list = new List<PolygonRat>();
            for (int i = 0; i < loops.Count; i++)
            {
                PolygonRat polygonRat = new PolygonRat();
                for (int j = 0; j < loops[i].Count; j++)
                {
                    // A point repeated in a loop is kept only at its first position. A loop that
                    // passes the same vertex twice, such as [A,B,C,B,D], becomes [A,B,C,D].
                    if (!polygonRat.profile.Contains(loops[i][j]))
                    {
                        polygonRat.profile.Add(loops[i][j]);
                    }
                }
                list.Add(polygonRat);
            }
            List<SweepEvent> events = new List<SweepEvent>();
            for (int k = 0; k < list.Count; k++)
            {
                // A polygon with fewer than three distinct vertices has no interior point, so it
                // gets no event.
                if (list[k].profile.Count >= 3)
                {
                    events.Add(new SweepEvent(0.0, list[k].GetInternalPoint(), list[k]));
                }
            }
            return events;
        }

        /// <summary>
        /// Wraps each loop's polygon in a SweepEvent keyed by its area, removes duplicates, fills
        /// in internal points and sorts in descending order. With outermostOnly set, only the last
        /// sorted event is kept. Otherwise, any event whose polygon contains another event's
        /// internal point and has one of that event's vertices on an edge is dropped.
        /// </summary>
        private List<SweepEvent> CreateSortedEvents(List<List<Point2DRat>> loops, bool outermostOnly, bool option)
        {
            List<PolygonRat> list = new List<PolygonRat>();
            for (int i = 0; i < loops.Count; i++)
            {
                PolygonRat polygonRat = new PolygonRat();
                for (int j = 0; j < loops[i].Count; j++)
                {
                    polygonRat.profile.Add(loops[i][j]);
                }
                list.Add(polygonRat);
            }
            List<SweepEvent> events = new List<SweepEvent>();
            for (int i = 0; i < list.Count; i++)
            {
                // The point is a placeholder at the origin. It is replaced with the polygon's
                // internal point just before sorting.
                events.Add(new SweepEvent(list[i].Area, new Point2DRat(0m, 0m), list[i]));
            }
            // An event is removed when some other remaining event IsSameAs it. Because the scan
            // runs from the end, the later copy goes first and the earlier one then has no match.
            // For A, B, A′ with A′ the same as A, index 2 is removed and A stays.
            for (int i = events.Count - 1; i >= 0; i--)
            {
                bool duplicate = false;
                for (int j = events.Count - 1; j >= 0; j--)
                {
                    if (i != j && events[i].IsSameAs(events[j]))
                    {
                        duplicate = true;
                        break;
                    }
                }
                if (duplicate)
                {
                    events.RemoveAt(i);
                }
            }
            SweepEventComparer comparer = new SweepEventComparer();
            comparer.Descending = true;
            for (int k = 0; k < events.Count; k++)
            {
                events[k].Point = events[k].Polygon.GetInternalPoint();
            }
            events.Sort(comparer);
            // RemoveRange(0, Count − 1) deletes every entry but the last. With 5 sorted events,
            // indices 0–3 are removed and the old index 4 is returned. An empty or single-entry
            // list is returned unchanged.
            if (outermostOnly)
            {
                if (events.Count > 1)
                {
                    events.RemoveRange(0, events.Count - 1);
                }
                return events;
            }
            // This removes loops that run around several cells. For a square cut in half by a
            // middle wall, a loop around the whole square contains a half's internal point, and
            // the half's vertices lie on the square's edges, so the square loop is removed and the
            // two halves remain.
            for (int k = events.Count - 1; k >= 0; k--)
            {
                bool enclosing = false;
                for (int m = events.Count - 1; m >= 0; m--)
                {
                    if (k != m)
                    {
                        PolygonContainSts polygonContainSts = events[k].Polygon.ContainTest(events[m].Point);
                        if (polygonContainSts == PolygonContainSts.IN)
                        {
                            // The vertex test is what tells an enclosing loop from a cell that
                            // merely surrounds a separate island. If no vertex of the inner loop
                            // touches this loop's edges, this loop is kept.
                            for (int edgeIndex = 0; edgeIndex < events[k].Polygon.profile.Count; edgeIndex++)
                            {
                                Line2DRat line2DRat = new Line2DRat(events[k].Polygon.profile[edgeIndex], events[k].Polygon.profile[(edgeIndex + 1) % events[k].Polygon.profile.Count]);
                                for (int n = 0; n < events[m].Polygon.profile.Count; n++)
                                {
                                    if (line2DRat.IsOnLine(events[m].Polygon.profile[n]))
                                    {
                                        enclosing = true;
                                        break;
                                    }
                                }
                                if (enclosing)
                                {
                                    break;
                                }
                            }
                            if (enclosing)
                            {
                                break;
                            }
                        }
                    }
                }
                if (enclosing)
                {
                    events.RemoveAt(k);
                }
            }
            return events;
        }

        private List<SweepEvent> CreateUniqueEvents(List<List<Point2DRat>> loops)
        {
            List<PolygonRat> list = new List<PolygonRat>();
            for (int i = 0; i < loops.Count; i++)
            {
                PolygonRat polygonRat = new PolygonRat();
                for (int j = 0; j < loops[i].Count; j++)
                {
                    polygonRat.profile.Add(loops[i][j]);
                }
                list.Add(polygonRat);
            }
            for (int i = list.Count - 1; i >= 0; i--)
            {
                bool duplicate = false;
                for (int j = list.Count - 1; j >= 0; j--)
                {
                    if (i != j && list[i].IsEqual(list[j]))
                    {
                        duplicate = true;
                        break;
                    }
                }
                if (duplicate)
                {
                    list.RemoveAt(i);
                }
            }
            List<SweepEvent> events = new List<SweepEvent>();
            for (int k = 0; k < list.Count; k++)
            {
                events.Add(new SweepEvent(0.0, new Point2DRat(0m, 0m), list[k]));
            }
            return events;
        }

        /// <summary>
        /// Groups walls into vertices by start point, then walks from each unvisited wall through
        /// FindNextWallAtVertex until it returns to the starting point along a different wall.
        /// Closed walks are returned as point lists, without repeating the start. A walk that hits
        /// a dead end or grows too long is discarded.
        /// </summary>
        private List<List<Point2DRat>> TraceLoops(List<WallRat> walls)
        {
            // Only start points are indexed, so at a vertex the candidates are the walls leaving
            // it. A walk therefore follows each wall in its own direction, and reversed twins are
            // needed for travel the other way.
            List<Point2DVectorRat> vertices = new List<Point2DVectorRat>();
            for (int i = 0; i < walls.Count; i++)
            {
                bool found = false;
                for (int j = 0; j < vertices.Count; j++)
                {
                    if (vertices[j].Point.EqualEx(walls[i].line.StartPoint))
                    {
                        vertices[j].AddWall(walls[i]);
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    Point2DVectorRat point2DVectorRat = new Point2DVectorRat(walls[i].line.StartPoint);
                    point2DVectorRat.AddWall(walls[i]);
                    vertices.Add(point2DVectorRat);
                }
            }
            List<List<Point2DRat>> loops = new List<List<Point2DRat>>();
            for (int k = 0; k < walls.Count; k++)
            {
                if (!walls[k].explorer)
                {
                    List<Point2DRat> loop = new List<Point2DRat>();
                    Point2DRat start = walls[k].line.Start;
                    loop.Add(start);
                    Point2DRat current = walls[k].line.End;
                    Point2DRat previous;
                    WallRat wallRat = walls[k];
                    wallRat.explorer = true;
                    do
                    {
                        // The wallRat != walls[k] check keeps a walk from closing before it has
                        // moved past its first wall.
                        if (start.Equal(current) && wallRat != walls[k])
                        {
                            loops.Add(loop);
                            break;
                        }
                        // walls.Count × 2 points is a cap that stops a walk that keeps cycling
                        // without returning to its start. For 6 walls, a walk is dropped once it
                        // reaches 12 points.
                        if (loop.Count == walls.Count * 2)
                        {
                            break;
                        }
                        loop.Add(current);
                        previous = current;
                    }
                    while (this.FindNextWallAtVertex(previous, wallRat, walls, ref current, ref wallRat, vertices));
                }
            }
            return loops;
        }

        private List<List<Point2DRat>> TraceLoopsFromEachWall(List<WallRat> walls)
        {
            List<List<Point2DRat>> loops = new List<List<Point2DRat>>();
            for (int i = 0; i < walls.Count; i++)
            {
                for (int j = 0; j < walls.Count; j++)
                {
                    walls[j].explorer = false;
                }
                if (walls[i].line.Vec.x < 0m)
                {
                    walls[i].line.SwapPoint();
                }
                List<Point2DRat> loop = new List<Point2DRat>();
                Point2DRat start = walls[i].line.Start;
                loop.Add(start);
                Point2DRat current = walls[i].line.End;
                Point2DRat previous;
                WallRat wallRat = walls[i];
                wallRat.explorer = true;
                do
                {
                    if (start.Equal(current) && wallRat != walls[i])
                    {
                        loops.Add(loop);
                        break;
                    }
                    if (loop.Count == 100)
                    {
                        break;
                    }
                    loop.Add(current);
                    previous = current;
                }
                while (this.FindNextWall(previous, wallRat, walls, ref current, ref wallRat));
            }
            return loops;
        }

        /// <summary>
        /// Chooses the wall to follow after arriving at point along current. The candidates are the
        /// walls that start at point, other than current. Returns false at a dead end. With one
        /// candidate, it is taken. With several, the one reached by the smallest positive angle
        /// step from the reversed incoming direction is chosen and marked explored.
        /// </summary>
        private bool FindNextWallAtVertex(Point2DRat point, WallRat current, List<WallRat> walls, ref Point2DRat nextPoint, ref WallRat nextWall, List<Point2DVectorRat> vertices)
        {
            // Any exception inside is caught. The method still returns true, keeping whatever next
            // point and wall were assigned before the failure.
            try
            {
                List<WallRat> list = new List<WallRat>();
                Point2DVectorRat point2DVectorRat = null;
                for (int i = 0; i < vertices.Count; i++)
                {
                    if (vertices[i].Point.EqualEx(point))
                    {
                        point2DVectorRat = vertices[i];
                        break;
                    }
                }
                if (point2DVectorRat == null)
                {
                    return false;
                }
                // A single candidate is taken even when it is already marked explored. Only the
                // extra candidates in the multi-way case are filtered by explorer.
                list.AddRange(point2DVectorRat.walls);
                list.Remove(current);
                if (list.Count == 0)
                {
                    return false;
                }
                if (list.Count == 1)
                {
                    nextPoint = list[0].GetAlternatePt(point);
                    nextWall = list[0];
                    nextWall.explorer = true;
                    return true;
                }
                // baseAngle is the direction from point back to the far end of current, so every
                // turn is measured from the way the walk came in. Angles are doubles computed from
                // the rational coordinates through To2D.
                Point2DRat alternatePt = current.GetAlternatePt(point);
                Point2D direction = (alternatePt - point).To2D;
                double baseAngle = sdMath.FindAngle(direction);
                alternatePt = list[0].GetAlternatePt(point);
                nextPoint = alternatePt;
                Point2DRat offset = alternatePt - point;
                direction = offset.To2D;
                double angle = sdMath.FindAngle(direction);
                nextWall = list[0];
                // The first candidate is accepted whether or not it was explored. If its step is
                // below 0.0001, meaning it runs back along the incoming wall, 400 is used so that
                // any other candidate beats it.
                double bestTurn = this.AngleDifference(angle, baseAngle);
                double tolerance = 0.0001;
                if (Math.Abs(bestTurn) < tolerance)
                {
                    bestTurn = 400.0;
                }
                // Example: with baseAngle 180, a candidate at 270 steps by 90 and one at 90 steps
                // by 270 after wrapping, so the 270 wall is chosen. Steps not above the tolerance
                // are ignored.
                for (int i = 1; i < list.Count; i++)
                {
                    if (!list[i].explorer)
                    {
                        alternatePt = list[i].GetAlternatePt(point);
                        direction = (alternatePt - point).To2D;
                        angle = this.AngleDifference(sdMath.FindAngle(direction), baseAngle);
                        if (angle < bestTurn && angle > tolerance)
                        {
                            bestTurn = angle;
                            nextWall = list[i];
                            nextPoint = list[i].GetAlternatePt(point);
                        }
                    }
                }
                nextWall.explorer = true;
            }
            catch (Exception)
            {
            }
            return true;
        }

        /// <summary>
        /// Same turn rule as FindNextWallAtVertex, but the candidates are found by scanning every
        /// wall for an unexplored one that IsConnect reports as joined at point. There is no
        /// tolerance for collinear back-steps. The chosen wall is marked explored, which
        /// IsDanglingWall undoes afterward.
        /// </summary>
        private bool FindNextWall(Point2DRat point, WallRat current, List<WallRat> walls, ref Point2DRat nextPoint, ref WallRat nextWall)
        {
            List<WallRat> list = new List<WallRat>();
            Point2DRat connection = new Point2DRat(0m, 0m);
            for (int i = 0; i < walls.Count; i++)
            {
                if (!walls[i].explorer && walls[i] != current && walls[i].IsConnect(point, ref connection))
                {
                    list.Add(walls[i]);
                }
            }
            if (list.Count == 0)
            {
                return false;
            }
            if (list.Count == 1)
            {
                nextPoint = list[0].GetAlternatePt(point);
                nextWall = list[0];
                nextWall.explorer = true;
                return true;
            }
            Point2DRat alternatePt = current.GetAlternatePt(point);
            Point2D direction = (alternatePt - point).To2D;
            double baseAngle = sdMath.FindAngle(direction);
            alternatePt = list[0].GetAlternatePt(point);
            nextPoint = alternatePt;
            Point2DRat offset = alternatePt - point;
            direction = offset.To2D;
            double angle = sdMath.FindAngle(direction);
            nextWall = list[0];
            double bestTurn = this.AngleDifference(angle, baseAngle);
            for (int i = 1; i < list.Count; i++)
            {
                alternatePt = list[i].GetAlternatePt(point);
                direction = (alternatePt - point).To2D;
                angle = this.AngleDifference(sdMath.FindAngle(direction), baseAngle);
                if (angle < bestTurn)
                {
                    bestTurn = angle;
                    nextWall = list[i];
                    nextPoint = list[i].GetAlternatePt(point);
                }
            }
            nextWall.explorer = true;
            return true;
        }

        /// <summary>
        /// Measures how far angle lies past baseAngle, wrapped into one turn when both are within
        /// [0, 360). Example: angle 30 and base 350 give −320, which becomes 40.
        /// </summary>
        private double AngleDifference(double angle, double baseAngle)
        {
            double difference = angle - baseAngle;
            if (difference < 0.0)
            {
                difference += 360.0;
            }
            return difference;
        }

        private bool HasBranch(Point2DRat point, WallRat current, List<WallRat> walls)
        {
            List<WallRat> list = new List<WallRat>();
            Point2DRat connection = new Point2DRat(0m, 0m);
            for (int i = 0; i < walls.Count; i++)
            {
                if (!walls[i].explorer && walls[i] != current && walls[i].IsConnect(point, ref connection))
                {
                    list.Add(walls[i]);
                }
            }
            return list.Count > 1;
        }

        /// <summary>
        /// Probes both ends of wall with FindNextWall. The wall is dangling when either end has no
        /// unexplored connecting wall. The explorer marks FindNextWall set on the neighbours are
        /// cleared again, so the probe leaves no wall consumed.
        /// </summary>
        private bool IsDanglingWall(List<WallRat> walls, WallRat wall, out Point2DRat point)
        {
            point = new Point2DRat(0m, 0m);
            WallRat owner = wall;
            WallRat startNeighbor = null;
            WallRat endNeighbor = null;
            Point2DRat startNextPoint = default(Point2DRat);
            Point2DRat endNextPoint = default(Point2DRat);
            bool startConnected = this.FindNextWall(wall.line.Start, owner, walls, ref startNextPoint, ref startNeighbor);
            bool endConnected = this.FindNextWall(wall.line.End, owner, walls, ref endNextPoint, ref endNeighbor);
            if (startConnected)
            {
                startNeighbor.explorer = false;
            }
            if (endConnected)
            {
                endNeighbor.explorer = false;
            }
            if (startConnected)
            {
                point = owner.GetAlternatePt(startNextPoint);
            }
            else if (endConnected)
            {
                point = owner.GetAlternatePt(endNextPoint);
            }
            // Both ends must connect for the wall to be kept. A wall with one free end, or with
            // both ends free, is reported as dangling.
            return !startConnected || !endConnected;
        }

        /// <summary>
        /// Returns a copy of lines without walls that cannot be part of a closed loop. Pruning
        /// repeats until no dangling wall is left, because removing one wall can leave its
        /// neighbour with a free end.
        /// </summary>
        private List<WallRat> RemoveDanglingWalls()
        {
            List<WallRat> list = new List<WallRat>();
            // Working on a copy keeps this.lines intact. The explorer flags are shared with the
            // originals, though, so dangling walls stay marked after the method returns.
            list.AddRange(this.lines);
            for (int i = 0; i < list.Count; i++)
            {
                list[i].explorer = false;
            }
            List<WallRat> dangling = new List<WallRat>();
            for (int i = 0; i < list.Count; i++)
            {
                Point2DRat point;
                // A wall found dangling is marked explored, so FindNextWall no longer offers it as
                // a neighbour. Setting i = −1 restarts the scan at index 0. For a two-wall spur
                // off a square, the tip wall goes first, and on the next pass the wall joining it
                // to the square goes too.
                if (!list[i].explorer && !dangling.Contains(list[i]) && this.IsDanglingWall(list, list[i], out point))
                {
                    list[i].explorer = true;
                    dangling.Add(list[i]);
                    i = -1;
                }
            }
            // The dangling walls are removed only after the scan, so indices do not shift while
            // the restart loop runs.
            for (int i = 0; i < dangling.Count; i++)
            {
                list.Remove(dangling[i]);
            }
            return list;
        }

        /// <summary>
        /// Repeatedly compares every pair of walls in different groups and reshapes the list until
        /// a full pass makes no change. Crossing walls are split at the crossing point. A collinear
        /// wall lying within another is moved to OverlapLines. Partly overlapping collinear walls
        /// are cut into the outer part, the shared part and the other outer part. Returns true if
        /// any wall was split at a point strictly inside it.
        /// </summary>
        public bool ProcessLine(List<WallRat> lines)
        {
            this.OverlapLines.Clear();
            bool result = false;
            for (int i = 0; i < lines.Count; i++)
            {
                bool changed = false;
                for (int j = 0; j < lines.Count; j++)
                {
                    // Walls with the same group are never compared, which is how whole polygons or
                    // single edges are protected from being cut against themselves.
                    if (i != j && lines[i].group != lines[j].group)
                    {
                        Point2DRat intersection = default(Point2DRat);
                        Rational src = 0m;
                        Rational src2 = 0m;
                        if (lines[i].line.IsLineParallelEx(lines[j].line))
                        {
                            if (lines[i].line.IsOnLine(lines[j].line.StartPoint))
                            {
                                // The parameters place j's endpoints along i's line, with 0 at i's
                                // Start and 1 at its End. They are swapped so that ipos ≤ ipos2.
                                // Example: i from (0,0) to (10,0) and j from (14,0) to (4,0) give
                                // 0.4 and 1.4.
                                Rational ipos = lines[i].line.GetIpos(lines[j].line.Start);
                                Rational ipos2 = lines[i].line.GetIpos(lines[j].line.End);
                                if (ipos > ipos2)
                                {
                                    Rational rational = ipos;
                                    ipos = ipos2;
                                    ipos2 = rational;
                                }
                                // If both parameters are within [0, 1], j adds no length beyond i,
                                // so j is removed and recorded in OverlapLines.
                                if (this.IsInBetweenOrTouch(ipos) && this.IsInBetweenOrTouch(ipos2))
                                {
                                    this.OverlapLines.Add(lines[j]);
                                    lines.RemoveAt(j);
                                    changed = true;
                                }
                                else if (ipos < 0m && ipos2 > 0m && ipos2 < 1m)
                                {
                                    // Case where j starts before i and ends inside it. For i from
                                    // 0 to 10 and j from −4 to 6 on the x axis (ipos −0.4, ipos2
                                    // 0.6), i becomes −4→0, a new piece covers 0→6, and j becomes
                                    // 6→10. The new piece is given no group here.
                                    Line2DRat wallLine = new Line2DRat(lines[i].Start, lines[i].End);
                                    WallRat wall = lines[i];
                                    WallRat otherWall = lines[j];
                                    wall.line = new Line2DRat(wallLine.GetPoint(ipos), wallLine.GetPoint(0m));
                                    WallRat overlapPiece = new WallRat(new Line2DRat(wallLine.GetPoint(0m), wallLine.GetPoint(ipos2)));
                                    otherWall.line = new Line2DRat(wallLine.GetPoint(ipos2), wallLine.GetPoint(1m));
                                    lines.Add(overlapPiece);
                                    changed = true;
                                }
                                else if (ipos > 0m && ipos < 1m && ipos2 > 1m)
                                {
                                    // Mirror case where j starts inside i and ends past it. For i
                                    // from 0 to 10 and j from 4 to 14 (ipos 0.4, ipos2 1.4), i
                                    // becomes 0→4, a new piece covers 4→10, and j becomes 10→14.
                                    Line2DRat wallLine = new Line2DRat(lines[i].Start, lines[i].End);
                                    WallRat wall = lines[i];
                                    WallRat otherWall = lines[j];
                                    wall.line = new Line2DRat(wallLine.GetPoint(0m), wallLine.GetPoint(ipos));
                                    WallRat overlapPiece = new WallRat(new Line2DRat(wallLine.GetPoint(ipos), wallLine.GetPoint(1m)));
                                    otherWall.line = new Line2DRat(wallLine.GetPoint(1m), wallLine.GetPoint(ipos2));
                                    lines.Add(overlapPiece);
                                    changed = true;
                                }
                            }
                        }
                        else
                        {
                            // src and src2 are the crossing's parameters along i and along j. They
                            // are accepted only when both lie in [0, 1], which means the segments
                            // themselves meet, not just their extended lines.
                            lines[i].line.LineIntersection(lines[j].line, ref intersection, out src, out src2, false);
                            if (this.IsInBetweenOrTouch(src) && this.IsInBetweenOrTouch(src2))
                            {
                                WallRat wall = lines[i];
                                WallRat otherWall = lines[j];
                                // A wall is split only when the crossing is strictly inside it. At
                                // a T-junction with src 0.5 and src2 0, i is split in two while j,
                                // which already ends there, stays whole.
                                if (src > 0m && src < 1m)
                                {
                                    result = true;
                                    lines.AddRange(wall.SplitWall(intersection));
                                    lines.Remove(wall);
                                    changed = true;
                                }
                                if (src2 > 0m && src2 < 1m)
                                {
                                    result = true;
                                    lines.AddRange(otherWall.SplitWall(intersection));
                                    lines.Remove(otherWall);
                                    changed = true;
                                }
                            }
                        }
                        // Any change shifts or removes list entries. Setting i = −1 and breaking
                        // restarts the outer loop at index 0 after its increment, and the method
                        // ends only after a full pass with no change.
                        if (changed)
                        {
                            i = -1;
                            break;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Closed-interval test on an exact rational parameter: 0, 0.5 and 1 pass, while −0.001 and
        /// 1.001 fail.
        /// </summary>
        public bool IsInBetweenOrTouch(Rational a)
        {
            return (a > 0m && a < 1m) || a == 0m || a == 1m;
        }

        /// <summary>
        /// Moves the endpoint of ln nearer to pt onto pt, changing ln in place. When both endpoints
        /// are equally far away, End is moved.
        /// </summary>
        public void ExtendLine(Line2DRat ln, Point2DRat pt)
        {
            if (pt.Distance(ln.Start) < pt.Distance(ln.End))
            {
                ln.Start = pt;
                return;
            }
            ln.End = pt;
        }

        public void FindTuneThree(List<WallRat> walls, Point2DRat pt)
        {
        }

        public void FindTuneFour(List<WallRat> walls, Point2DRat pt)
        {
        }

        /// <summary>
        /// Collects the walls with an endpoint exactly Equal to pt. A wall with both ends at pt is
        /// added twice, once for each end.
        /// </summary>
        public List<WallRat> CollectWallAtPoint(List<WallRat> walls, Point2DRat pt)
        {
            List<WallRat> list = new List<WallRat>();
            for (int i = 0; i < walls.Count; i++)
            {
                Point2DRat p = walls[i].line.Start;
                if (p.Equal(pt))
                {
                    list.Add(walls[i]);
                }
                if (walls[i].line.End.Equal(pt))
                {
                    list.Add(walls[i]);
                }
            }
            return list;
        }
    }
}
