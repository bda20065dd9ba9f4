/*
 * Computes planar faces from sets of polygons and loose segments, and derives union, subtract,
 * subdivide and edge-merge results from those faces. Each entry point first turns polygon edges
 * into Wall objects in the shared lines list and tags each wall with a group. ProcessLine then
 * cuts walls of different groups against each other at crossings and collinear overlaps. The cut
 * walls are walked into closed point loops, either by FindWindingPolygon over directed walls
 * indexed by start point or by FindWindingPolygonAa over undirected connections, and
 * TrimWallFromInAndNext can prune dead-end walls before that. The loops become PolygonRecord
 * entries that are deduplicated, sorted by area and filtered by containment tests against the
 * inputs. The lines list, OverlapLines and each wall's explorer flag are instance state that later
 * steps read and change, so walls added by an earlier call on the same instance remain in lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using norvoTia.sdGeometry;
using System.Collections.Concurrent;
using PolygonRecords;
using PolygonComparers;

namespace norvoTia.sdGeometry.BooleanOperation
{
    using PolygonRecord = PolygonRecords.PolygonRecord;
    /// <summary>
    /// Holds the working wall set for one boolean or subdivision run; the public Execute methods
    /// fill it and the private helpers consume and mutate it in place.
    /// </summary>
    public class PolygonWinding
    {
        /// <summary>
        /// Working walls. ProcessLine splits and rewrites entries here, the tracing helpers set
        /// their explorer flags, and no entry point clears the list before adding to it.
        /// </summary>
        public List<Wall> lines;
        /// <summary>
        /// Walls that ProcessLine found lying entirely within a parallel collinear wall of another
        /// group and took out of lines; cleared at the start of each ProcessLine call.
        /// </summary>
        public List<Wall> OverlapLines;
        public PolygonWinding()
        {
            lines = new List<Wall>();
            OverlapLines = new List<Wall>();
        }

        /// <summary>
        /// Splits the input polygons, plus the optional lns segments, into faces and reports each
        /// face as a PolygonExt, attaching faces that lie inside a face as its shellist entries.
        /// With ContainSelfIntersect every edge gets its own group, so even edges of one polygon
        /// are cut against each other, and only the one record kept by onlybigone is returned.
        /// Otherwise faces whose internal point or any vertex falls OUT of ori are discarded before
        /// nesting. lns may be null.
        /// </summary>
        public List<PolygonExt> ExecuteExt(Polygons polys, bool ContainSelfIntersect, Polygon ori, List<Line2D> lns)
        {
            List<PolygonExt> polygonExts = new List<PolygonExt>();
            int nGroup = 0;
            if (ContainSelfIntersect)
            {
                for (int i = 0; i < polys.Count; i++)
                {
                    for (int j = 0; j < polys[i].profile.Count; j++)
                    {
                        // Edge j runs from vertex j to vertex j+1, and the modulo closes the ring:
                        // for a 4-vertex profile, j = 3 gives the edge from vertex 3 back to
                        // vertex 0.
                        var aWall = new Wall(new Line2D(polys[i].profile[j], polys[i].profile[(j + 1) % polys[i].profile.Count]));
                        this.lines.Add(aWall);
                        // A fresh group per edge makes ProcessLine, which only compares walls of
                        // different groups, also split a polygon's own edges where they cross each
                        // other.
                        aWall.group = nGroup++;
                    }
                }

                // In self-intersect mode the result is the single record kept by onlybigone,
                // wrapped as one PolygonExt with no shells.
                List<PolygonRecord> bbs = this.GetSubDivide_Ray_NT();
                for (int i = 0; i < bbs.Count; i++)
                {
                    var aPolygonExt = new PolygonExt();
                    aPolygonExt.face = bbs[i].Polygon;
                    polygonExts.Add(aPolygonExt);
                }
                return polygonExts;
            }
            // In this branch all edges of polygon i share group i, so ProcessLine cuts polygons
            // against each other but never a polygon against itself.
            for (int i = 0; i < polys.Count; i++)
            {
                for (int j = 0; j < polys[i].profile.Count; j++)
                {
                    var aWall = new Wall(new Line2D(polys[i].profile[j], polys[i].profile[(j + 1) % polys[i].profile.Count]));
                    this.lines.Add(aWall);
                    aWall.group = nGroup;
                }

                nGroup++;
            }
            // The extra segments all share one group after the polygons, so they are cut by the
            // polygons but not by one another.
            if( lns != null) 
            {
                for (int i = 0; i < lns.Count; i++)
                {
                    var aWall = new Wall(lns[i]);
                    this.lines.Add(aWall);
                    aWall.group = nGroup;
                }

                nGroup++;
            }
            // Faces come from pruned walls without shell filtering, so nested faces are still
            // present for the containment pass below.
            List<PolygonRecord> tags = this.GetSubDivide_Ray_TT(false);
            // After reversal, the backward loop below visits records in the order the area sort
            // produced them, and removing at i while walking down leaves the unvisited indices
            // unchanged.
            tags.Reverse();

            for (int i = tags.Count - 1  ; i >= 0 ; i--)
            {
                // A face survives only if its internal point and every vertex are not OUT of ori;
                // TOUCH and IN both count as inside, so faces sharing ori's boundary are kept.
                var aContainSts = ori.ContainTest(tags[i].InternalPoint);
                if (aContainSts == PolygonContainSts.OUT)
                {
                    tags.RemoveAt(i);
                }
                else 
                {
                    for (int j = 0; j < tags[i].Polygon.profile.Count; j++)
                    {
                        aContainSts = ori.ContainTest(tags[i].Polygon.profile[j]);
                        if (aContainSts == PolygonContainSts.OUT)
                        {
                            // The break is needed because tags[i] no longer exists after removal,
                            // and continuing the vertex loop would read the next record instead.
                            tags.RemoveAt(i);
                            break;
                        }
                    }
                }
            }
      
            // Nesting pass: each still-unmarked face becomes a top-level PolygonExt, and any later
            // unmarked face whose internal point is IN it is marked, added to its shellist and
            // also emitted as its own PolygonExt. A face can only collect faces that come after it
            // in tags, so a containing face must precede the faces it contains.
            for (int i = 0; i < tags.Count; i++)
            {
                if (!tags[i].IsMarked)
                {
                    var aPolygonExt = new PolygonExt();
                    tags[i].IsMarked = true;
                    
                    aPolygonExt.face = tags[i].Polygon;
                    polygonExts.Add(aPolygonExt);

                    for (int j = i + 1; j < tags.Count; j++)
                    {
                        // The marked check stops a face already claimed by an earlier container
                        // from being claimed again.
                        if (i != j && !tags[j].IsMarked)
                        {
                            var aContainSts = aPolygonExt.face.ContainTest(tags[j].InternalPoint);
                            if (aContainSts == PolygonContainSts.IN)
                            {
                                tags[j].IsMarked = true;
                                aPolygonExt.shellist.Add(tags[j].Polygon);
                                var shellPolyExt = new PolygonExt();
                                shellPolyExt.face = tags[j].Polygon;
                                polygonExts.Add(shellPolyExt);
                            }
                        }
                    }
                }
            }

            return polygonExts;
        }

        /// <summary>
        /// Runs the chosen BooleanOperateType over polys. ContainSelfIntersect bypasses type and
        /// returns the single face kept by GetSubDivide_Ray_NT. The union, subtract and fallback
        /// branches count containment by exactly two inputs or index polys[0] and polys[1]
        /// directly, so they rely on two polygons, while subdivied accepts any number.
        /// </summary>
        public Polygons Execute(Polygons polys, BooleanOperateType type, bool ContainSelfIntersect)
        {
            var result = new Polygons();

            if (ContainSelfIntersect)
            {
                int nGroup = 0;
                for (int i = 0; i < polys.Count; i++)
                {
                    for (int j = 0; j < polys[i].profile.Count; j++)
                    {
                        var aWall = new Wall(new Line2D(polys[i].profile[j], polys[i].profile[(j + 1) % polys[i].profile.Count]));
                        this.lines.Add(aWall);
                        aWall.group = nGroup++;
                    }
                }

                List<PolygonRecord> bbs = this.GetSubDivide_Ray_NT();
                for (int i = 0; i < bbs.Count; i++)
                {
                    result.Add(bbs[i].Polygon);
                }
                return result;
            }
            else
            {
                int nGroup = 0;
                for (int i = 0; i < polys.Count; i++)
                {
                    for (int j = 0; j < polys[i].profile.Count; j++)
                    {
                        var aWall = new Wall(new Line2D(polys[i].profile[j], polys[i].profile[(j + 1) % polys[i].profile.Count]));
                        this.lines.Add(aWall);
                        aWall.group = nGroup;
                        // A two-point profile is an open segment, so only its one edge is added;
                        // without the break the modulo step would add the same segment reversed as
                        // a second wall.
                        if (polys[i].profile.Count == 2) break;
                    }

                    nGroup++;
                }

                if (type == BooleanOperateType.subdivied)
                {
                    // Subdivision uses the undirected tracer on pruned walls and
                    // BuildDistinctFaces, which keeps only faces that contain no other face's
                    // internal point.
                    var tags = this.GetSubDivide_Ray_Faces(true);
                    for (int i = 0; i < tags.Count; i++)
                    {
                        result.Add(tags[i].Polygon);
                    }
                }
                else
                {
                    bool bcontain = false; 

                    // bcontain reports whether ProcessLine split any walls at a crossing; when it
                    // is false the records are just the input profiles.
                    List<PolygonRecord> bbs = this.GetUnion_Ray_TT(polys, out bcontain );

                    if (type == BooleanOperateType.Union)
                    {
                        // With crossings present, a face is kept when exactly two input polygons
                        // report it IN, which for two inputs means the faces lying in both.
                        if (bcontain)
                        {
                            for (int i = 0; i < bbs.Count; i++)
                            {
                                int count = 0;
                                for (int j = 0; j < polys.Count; j++)
                                {      
                                    if (polys[j].IsContainInternalPt(bbs[i].Polygon) == PolygonContainSts.IN )
                                    {
                                        count++;
                                    }
                                }
                                
                                if (count == 2 )
                                {                              
                                    result.Add(bbs[i].Polygon);
                                }
                            }                            
                        }
                        else
                        {                            
                            // Without crossings the outlines are either disjoint or nested: the
                            // inner polygon is returned when one contains the other, and an empty
                            // set otherwise. Example: a 10x10 square as polys[0] and a 2x2 square
                            // inside it give just the 2x2 square.
                            Polygons polygonsTemp = new Polygons();
                            if (polys[0].IsContain(polys[1]) == PolygonContainSts.IN)
                            {
                                polygonsTemp.Add(polys[1]);
                            }
                            else if (polys[1].IsContain(polys[0]) == PolygonContainSts.IN)
                            {
                                polygonsTemp.Add(polys[0]);
                            }
                            return polygonsTemp;
                        }
                    }
                    else if (type == BooleanOperateType.Subtract)
                    {
                        // Walks backward so RemoveAt keeps the unvisited indices valid. A face is
                        // dropped when its internal point lies in both inputs or in polys[1]
                        // (giveup), so only faces that polys[1] does not contain remain.
                        for (int i = bbs.Count - 1; i >= 0; i--)
                        {
                            int count = 0;
                            bool giveup = false;
                            for (int j = 0; j < polys.Count; j++)
                            {                               
                                if (polys[j].IsContainInternalPt(bbs[i].InternalPoint) == PolygonContainSts.IN )
                                {
                                    count++;
                                    if (j == 1 ) giveup = true;
                                }
                            }

                            if (count == 2 || giveup )
                            {
                                bbs.RemoveAt(i);
                                continue;
                            }                            
                        }

                        for (int i = 0; i < bbs.Count; i++)
                        {
                            result.Add(bbs[i].Polygon);
                        }
                    }
                    else  
                    {
                        // Fallback branch: rebuild lines from the edges of every face, so an edge
                        // shared by two adjacent faces appears twice, once per face.
                        lines.Clear();
                        for (int i = 0; i < bbs.Count; i++)
                        {
                            for (int j = 0; j < bbs[i].Polygon.profile.Count; j++)
                            {
                                lines.Add(new Wall(new Line2D(bbs[i].Polygon.profile[j], bbs[i].Polygon.profile[(j + 1) % bbs[i].Polygon.profile.Count])));
                            }
                        }

                        // Each unflagged wall is paired with the first later unflagged wall whose
                        // line IsEqual to it; both go into double0 and are flagged so neither
                        // pairs again. Example: two unit squares sharing the edge x = 1 contribute
                        // that edge twice, and the two copies become one pair.
                        List<Wall> double0 = new List<Wall>();
                        //挑出所有重合线
                        for (int i = 0; i < lines.Count; i++)
                        {
                            if (lines[i].explorer) continue;
                            for (int j = i + 1; j < lines.Count; j++)
                            {
                                if (lines[j].explorer) continue;
                                if (lines[i].line.IsEqual(lines[j].line))
                                {
                                    double0.Add(lines[i]);
                                    double0.Add(lines[j]);
                                    lines[i].explorer = true;
                                    lines[j].explorer = true;
                                    break;
                                }
                            }
                        }

                        //删掉所有重线
                        for (int i = 0; i < double0.Count; i++)
                        {
                            // Removing both copies of each pair deletes the edges between adjacent
                            // faces, leaving the outer boundary of the merged region.
                            lines.Remove(double0[i]);
                        }

                        //恢复
                        for (int i = 0; i < lines.Count; i++)
                        {
                            // The explorer flags served as pairing markers above;
                            // FindWindingPolygon skips flagged walls as starting walls, so they
                            // must be cleared before tracing.
                            lines[i].explorer = false;
                        }
                        // Traces the remaining directed walls into closed point loops, and each
                        // loop becomes an output polygon with its points in trace order.
                        List<List<Point2D>> doublelines = this.FindWindingPolygon(lines); //寻找图形然后直接丢出点列表
                        for (int i = 0; i < doublelines.Count; i++)
                        {
                            Polygon polygon = new Polygon();
                            for (int j = 0; j < doublelines[i].Count; j++)
                            {
                                polygon.profile.Add(doublelines[i][j]);
                            }
                            result.Add(polygon);
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Variant of Execute that builds faces with the undirected tracer and
        /// GetUnion_Ray_TT(winding) instead of adding reversed walls. Its subtract branch tests
        /// each face's polygon rather than its internal point. Its fallback branch sets aside the
        /// faces inside both inputs, removes their edges and the earlier overlap walls, and
        /// re-traces what remains.
        /// </summary>
        public Polygons ExecuteBackUp(Polygons polys, BooleanOperateType type, bool ContainSelfIntersect)
        {
            var result = new Polygons();

            if (ContainSelfIntersect)
            {
                int nGroup = 0;
                for (int i = 0; i < polys.Count; i++)
                {
                    for (int j = 0; j < polys[i].profile.Count; j++)
                    {
                        var aWall = new Wall(new Line2D(polys[i].profile[j], polys[i].profile[(j + 1) % polys[i].profile.Count]));
                        this.lines.Add(aWall);
                        aWall.group = nGroup++;
                    }
                }

                List<PolygonRecord> bbs = this.GetSubDivide_Ray_NT();
                for (int i = 0; i < bbs.Count; i++)
                {
                    result.Add(bbs[i].Polygon);
                }
                return result;
            }
            else
            {
                int nGroup = 0;
                for (int i = 0; i < polys.Count; i++)
                {
                    for (int j = 0; j < polys[i].profile.Count; j++)
                    {
                        var aWall = new Wall(new Line2D(polys[i].profile[j], polys[i].profile[(j + 1) % polys[i].profile.Count]));
                        this.lines.Add(aWall);
                        aWall.group = nGroup;
                    }

                    nGroup++;
                }

                if (type == BooleanOperateType.subdivied)
                {
                    var tags = this.GetSubDivide_Ray_TT(false);
                    for (int i = 0; i < tags.Count; i++)
                    {
                        result.Add(tags[i].Polygon);
                    }
                }
                else
                {
                    // Runs ProcessLine and the undirected tracer over lines, then drops duplicate
                    // loops and any face that contains another face's internal point while
                    // touching it within 0.0001.
                    List<PolygonRecord> polyTags = this.GetSubDivide_Ray_TT(polys);
                    if (type == BooleanOperateType.Union)
                    {
                        for (int i = 0; i < polyTags.Count; i++)
                        {
                            int count = 0;
                            for (int j = 0; j < polys.Count; j++)
                            {
                                if (polys[j].IsContainInternalPt(polyTags[i].Polygon) == PolygonContainSts.IN)
                                {
                                    count++;
                                }
                            }

                            if (count == 2)
                            {
                                result.Add(polyTags[i].Polygon);
                            }
                        }
                    }
                    else if (type == BooleanOperateType.Subtract)
                    {
                        for (int i = polyTags.Count - 1; i >= 0; i--)
                        {
                            int count = 0;
                            bool giveup = false;
                            for (int j = 0; j < polys.Count; j++)
                            {
                                if (polys[j].IsContainInternalPt(polyTags[i].Polygon) == PolygonContainSts.IN)
                                {
                                    count++;
                                    if (j == 1 ) giveup = true;
                                }
                            }

                            if (count == 2 || giveup )
                            {
                                polyTags.RemoveAt(i);
                                continue;
                            }                            
                        }

                        for (int i = 0; i < polyTags.Count; i++)
                        {
                            result.Add(polyTags[i].Polygon);
                        }
                    }
                    else  
                    {
                        // Faces inside both inputs are moved to getPolygons; the backward loop
                        // lets RemoveAt run without skipping records.
                        List<Polygon> getPolygons = new List<Polygon>();
                        for (int i = polyTags.Count - 1; i >= 0; i--)
                        {
                            int count = 0;
                            for (int j = 0; j < polys.Count; j++)
                            {
                                if (polys[j].IsContainInternalPt(polyTags[i].Polygon) == PolygonContainSts.IN)
                                {
                                    count++;
                                }
                            }

                            if (count == 2)
                            {
                                getPolygons.Add(polyTags[i].Polygon);
                                polyTags.RemoveAt(i);
                                continue;
                            }
                        }

                        // From here lines holds only the edges of faces not in both inputs; the
                        // earlier wall set is discarded.
                        lines.Clear();

                        for (int i = 0; i < polyTags.Count; i++)
                        {
                            for (int j = 0; j < polyTags[i].Polygon.profile.Count; j++)
                            {
                                lines.Add(new Wall(new Line2D(polyTags[i].Polygon.profile[j], polyTags[i].Polygon.profile[(j + 1) % polyTags[i].Polygon.profile.Count])));
                            }
                        }

                        // An edge lying on the boundary of a common face is dropped, so the region
                        // shared by both inputs is cut out of the rebuilt edge set.
                        for (int i = lines.Count - 1; i >= 0; i--)
                        {
                            for (int j = 0; j < getPolygons.Count; j++)
                            {
                                if (getPolygons[j].HasEdge(lines[i].line))
                                {
                                    lines.RemoveAt(i);
                                    break;
                                }
                            }
                        }

                        // OverlapLines still holds the walls the first ProcessLine run removed as
                        // collinear overlaps, and rebuilt edges equal to them are dropped too.
                        // This has to happen before GetSubDivide_Ray_TT below, whose own
                        // ProcessLine call clears OverlapLines.
                        for (int i = lines.Count - 1; i >= 0; i--)
                        {
                            for (int j = 0; j < OverlapLines.Count; j++)
                            {
                                if ( lines[i].line.IsEqual(OverlapLines[j].line) )
                                {
                                    lines.RemoveAt(i);
                                    break;
                                }
                            }
                        }

                        // Re-splits, prunes and traces the remaining edges, keeping only shell
                        // faces.
                        polyTags = this.GetSubDivide_Ray_TT(true);
                        for (int i = 0; i < polyTags.Count; i++)
                        {
                            result.Add(polyTags[i].Polygon);
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Subdivision pipeline: split walls at crossings, prune dead-end walls, trace undirected
        /// loops starting from every wall, then deduplicate and drop containing faces in
        /// BuildDistinctFaces.
        /// </summary>
        private List<PolygonRecord> GetSubDivide_Ray_Faces(bool onlyShell)
        {
            // ProcessLine mutates the lines field itself, so TrimWallFromInAndNext sees the split
            // walls.
            this.ProcessLine(lines);
            List<Wall> trimmedLines = this.TrimWallFromInAndNext();
            List<List<Point2D>> winding = this.FindWindingPolygonAa(trimmedLines);
            List<PolygonRecord> polyTags = this.BuildDistinctFaces(winding);

            return polyTags;
        }

        /// <summary>
        /// Same split and prune steps as GetSubDivide_Ray_Faces, but loops are traced over directed
        /// walls and records are filtered by GetSubDivide_Ray_TT(winding, false, onlyShell).
        /// </summary>
        private List<PolygonRecord> GetSubDivide_Ray_TT(bool onlyShell)
        {
            this.ProcessLine(lines);
            List<Wall> trimmedLines = this.TrimWallFromInAndNext();
            List<List<Point2D>> winding = this.FindWindingPolygon(trimmedLines);
            List<PolygonRecord> polyTags = this.GetSubDivide_Ray_TT(winding, false, onlyShell);

            return polyTags;
        }

        /// <summary>
        /// Builds faces for Union and Subtract. When no crossing split occurred, the input profiles
        /// are returned as records directly. Otherwise each wall that lies inside another input
        /// polygon, or touches it without running along one of its edges, gets a reversed twin, so
        /// the directed tracer can walk that wall from both sides and close the pieces on either
        /// side of it.
        /// </summary>
        private List<PolygonRecord> GetUnion_Ray_TT(Polygons contain, out bool bfinded)
        {
            bfinded = this.ProcessLine(lines); //碰撞探测
            if (!bfinded)
            {
                List<List<Point2D>> winding__ = new List<List<Point2D>>();
                for (int i = 0; i < contain.Count; i++)
                {
                    winding__.Add(contain[i].profile);
                }

                List<PolygonRecord> polyTags__ = this.GetRecords_Ray(winding__, false, true); 
                return polyTags__;
            }

            // Only polygons with at least three vertices are tested, and a wall is never tested
            // against its own polygon, since Execute assigns each polygon's index as its group.
            // The break after adding a twin means a wall gets at most one twin even if several
            // polygons contain it.
            List<Wall> newlines = new List<Wall>();
            for (int i = 0; i < lines.Count; i++)
            {              
                for (int j = 0; j < contain.Count; j++)
                {
                    if (contain[j].profile.Count >= 3 && lines[i].group != j )
                    {
                        // The wall's midpoint, at parameter 0.5, decides whether the wall lies
                        // inside polygon j.
                        var aaa = contain[j].ContainTest(lines[i].line.GetPoint(0.5));

                        if (aaa == PolygonContainSts.IN)
                        {
                            var Wall2 = new Wall(new Line2D(lines[i].P1, lines[i].P0));
                            newlines.Add(Wall2);
                            Wall2.group = lines[i].group;
                            break;
                        }
                        else if (aaa == PolygonContainSts.TOUCH)
                        {
                            // A midpoint on j's boundary needs a twin only if the wall is not part
                            // of one of j's edges running the same way; an edge that overlaps it
                            // at an angle under 0.0001 shows the wall already belongs to j's
                            // outline.
                            bool bTouch = false;
                            for (int k = 0; k < contain[j].profile.Count; k++)
                            {
                                Line2D ln = new Line2D(contain[j].profile[k], contain[j].profile[(k + 1) % contain[j].profile.Count] );
                                if (ln.IsLineOverlap(lines[i].line) && sdMath.GetAngleBetween2Vec(ln.CachedVector, lines[i].line.CachedVector) < 0.0001)
                                {
                                    bTouch = true;
                                    break;
                                }
                            }
                            if (!bTouch)
                            {
                                var Wall2 = new Wall(new Line2D(lines[i].P1, lines[i].P0));
                                newlines.Add(Wall2);
                                Wall2.group = lines[i].group;
                                break;
                            }
                        }
                    }
                }
            }
            this.lines.AddRange(newlines);

            // Traces the directed walls, now including twins, into loops; loops with fewer than
            // three points cannot enclose area and are removed before record building.
            List<List<Point2D>> winding = this.FindWindingPolygon(lines);
            for (int mm = winding.Count -1; mm >=0 ;mm --)
            {
                if (winding[mm].Count < 3) 
                {
                    winding.RemoveAt(mm);
                }
            }
            List<PolygonRecord> polyTags = this.GetRecords_Ray(winding, false, true);

            return polyTags;
        }

        /// <summary>
        /// Used by ExecuteBackUp: splits lines, traces undirected loops from every wall without
        /// pruning, and filters them through GetUnion_Ray_TT(winding, false, true).
        /// </summary>
        private List<PolygonRecord> GetSubDivide_Ray_TT( Polygons contain )
        {
            this.ProcessLine(lines);
            List<List<Point2D>> winding = this.FindWindingPolygonAa(lines);
            List<PolygonRecord> polyTags = this.GetUnion_Ray_TT(winding, false, true);

            return polyTags;
        }

        /// <summary>
        /// Used when edges can self-intersect: split, trace directed loops without pruning, and
        /// keep a single record through onlybigone.
        /// </summary>
        private List<PolygonRecord> GetSubDivide_Ray_NT()
        {
            this.ProcessLine(lines);
            List<List<Point2D>> winding = this.FindWindingPolygon(lines);

            List<PolygonRecord> polyTags = this.GetSubDivide_Ray_TT(winding, true, true);

            return polyTags;
        }

        /// <summary>
        /// Turns loops into records with area 0 and a computed internal point. Points that
        /// List.Contains finds already present are skipped per loop, which also drops a closing
        /// point equal to the first, and loops left with fewer than three points produce no record.
        /// </summary>
        private List<PolygonRecord> GetRecords_Ray(List<List<Point2D>> winding, bool onlybigone, bool onlyShell)
        {
            List<Polygon> polys = new List<Polygon>();

            for (int i = 0; i < winding.Count; i++)
            {
                Polygon poly = new Polygon();
                for (int j = 0; j < winding[i].Count; j++)
                {
                    if (!poly.profile.Contains(winding[i][j]))
                    {
                        poly.profile.Add(winding[i][j]);
                    }
                }
                polys.Add(poly);
            }

            List<PolygonRecord> tags = new List<PolygonRecord>();
            for (int i = 0; i < polys.Count; i++)
            {
                if (polys[i].profile.Count >= 3)
                {
                    bool bInter = false;
                    tags.Add(new PolygonRecord(0, polys[i].GetInternalPoint(out bInter), polys[i]));
                }
            }

            return tags;
        }

        /// <summary>
        /// Builds the final subdivision faces from traced loops: drops repeated points per loop,
        /// removes duplicate polygons, computes area and internal point, sorts by area, then drops
        /// every face whose polygon contains another face's internal point.
        /// </summary>
        internal List<PolygonRecord> BuildDistinctFaces(List<List<Point2D>> winding)
        {
            List<Polygon> polys = new List<Polygon>();

            for (int i = 0; i < winding.Count; i++)
            {
                Polygon poly = new Polygon();
                for (int j = 0; j < winding[i].Count; j++)
                {
                    if (!poly.profile.Contains(winding[i][j]))
                    {
                        poly.profile.Add(winding[i][j]);
                    }
                }
                polys.Add(poly);
            }

            // Duplicate removal walks from the end and drops polygon i if any other remaining
            // polygon IsEqual to it. For two equal copies at indices 2 and 5, index 5 is dropped
            // first; when index 2 is reached its partner is gone, so exactly one copy survives.
            for (int i = polys.Count - 1; i >= 0; i--)
            {
                bool EqualExit = false;
                for (int j = polys.Count - 1; j >= 0; j--)
                {
                    if (i != j && polys[i].IsEqual(polys[j]))
                    {
                        EqualExit = true;
                        break;
                    }
                }
                if (EqualExit)
                {
                    polys.RemoveAt(i);
                }
            }

            var comparer1 = new AreaComparer();
            comparer1.Descending = true;

            List<PolygonRecord> tagsx = new List<PolygonRecord>();

            for (int i = 0; i < polys.Count; i++)
            {
                tagsx.Add(new PolygonRecord(polys[i].Area, polys[i].GetInternalPoint(), polys[i]));
            }

            tagsx.Sort(comparer1);
            // A face is dropped if another remaining face's internal point is IN it, and the
            // comparison set shrinks as faces are removed. Example: if tracing a square split by a
            // segment yields both halves plus the whole square, each half's internal point is IN
            // the whole square, so only the two halves remain.
            for (int i = tagsx.Count - 1; i >= 0; i--)
            {
                bool bcontain = false;
                for (int j = tagsx.Count - 1; j >= 0; j--)
                {
                    if (i != j)
                    {
                        PolygonContainSts aContainSts = tagsx[i].Polygon.ContainTest(tagsx[j].InternalPoint);

                        if (aContainSts == PolygonContainSts.IN)
                        {
                            bcontain = true;
                            break;
                        }
                    }
                }
                if (bcontain)
                {
                    tagsx.RemoveAt(i);
                }
            }

            polys.Clear();
            for (int i = 0; i < tagsx.Count; i++)
            {
                polys.Add(tagsx[i].Polygon);
            }

            return tagsx;
        }

        /// <summary>
        /// Builds records from directed loops: dedupes with IsSameAs, drops zero-area and
        /// self-intersecting loops, computes internal points and sorts by area. onlybigone keeps
        /// just the last record after sorting. onlyShell removes each face that contains another
        /// face's internal point and has one of that face's vertices within 0.0001 of one of its
        /// edge lines.
        /// </summary>
        private List<PolygonRecord> GetSubDivide_Ray_TT(List<List<Point2D>> winding, bool onlybigone, bool onlyShell)
        {
            List<Polygon> polys = new List<Polygon>();
            List<PolygonRecord> tags = new List<PolygonRecord>();

            for (int i = 0; i < winding.Count; i++)
            {
                Polygon poly = new Polygon();
                for (int j = 0; j < winding[i].Count; j++)
                {
                    poly.profile.Add(winding[i][j]);
                }
                polys.Add(poly);
            }

            for (int i = 0; i < polys.Count; i++)
            {
                // Internal points are left at the origin here and filled in only after invalid
                // loops are removed, so GetInternalPoint runs only on loops with nonzero area that
                // do not self-intersect.
                tags.Add(new PolygonRecord(polys[i].Area, new Point2D(0, 0), polys[i]));
            }

            for (int i = tags.Count - 1; i >= 0; i--)
            {
                bool EqualExit = false;
                for (int j = tags.Count - 1; j >= 0; j--)
                {
                    if (i != j && tags[i].IsSameAs(tags[j]))
                    {
                        EqualExit = true;
                        break;
                    }
                }
                if (EqualExit)
                {
                    tags.RemoveAt(i);
                }
            }

            var comparer1 = new AreaComparer();
            comparer1.Descending = true;

            for (int i = tags.Count - 1; i >= 0; i--)
            {
                // This is an exact comparison: an Area of exactly 0 is dropped, while a very small
                // nonzero one is kept.
                if (tags[i].Area == 0 || tags[i].Polygon.IsSelfIntersected() )
                {
                    tags.RemoveAt(i);
                }
            }

            for (int i = 0; i < tags.Count; i++)
            {
                bool bInter = false;
                tags[i].InternalPoint = tags[i].Polygon.GetInternalPoint(out bInter);
            }

            tags.Sort(comparer1);

            if (onlybigone)
            {
                if (tags.Count > 0)
                {
                    // RemoveRange(0, Count - 1) deletes every record but the last; with 5 sorted
                    // records it removes indices 0 to 3 and keeps the former index 4.
                    tags.RemoveRange(0, tags.Count - 1);
                }
                return tags;
            }


            if (onlyShell)
            {

                // Face i is removed when it contains face j's internal point and face j touches
                // it, meaning some vertex of j lies within 0.0001 perpendicular distance of the
                // line through one of i's edges. A face that encloses j with no vertex of j near
                // any of its edge lines is kept.
                for (int i = tags.Count - 1; i >= 0; i--)
                {
                    bool bcontain = false;
                    for (int j = tags.Count - 1; j >= 0; j--)
                    {
                        if (i != j)
                        {
                            PolygonContainSts aContainSts = tags[i].Polygon.ContainTest(tags[j].InternalPoint);
                            
                            if (aContainSts == PolygonContainSts.IN )
                            {

                                for (int m = 0; m < tags[i].Polygon.profile.Count; m++)
                                {
                                    Line2D ln = new Line2D(tags[i].Polygon.profile[m], tags[i].Polygon.profile[(m + 1) % tags[i].Polygon.profile.Count]);
                                    for (int k = 0; k < tags[j].Polygon.profile.Count; k++)
                                    {
                                        double ddd = ln.PerpendicularDist(tags[j].Polygon.profile[k]);
                                        if (Math.Abs(ddd) < 0.0001) bcontain = true;
                                    }
                                    if (bcontain)
                                    {
                                        break;
                                    }
                                }

                                if (bcontain)
                                {
                                    break;
                                }
                            }
                        }
                    }
                    if (bcontain)
                    {
                        tags.RemoveAt(i);
                    }
                }
                
            }

            polys.Clear();
            for (int i = 0; i < tags.Count; i++)
            {
                polys.Add(tags[i].Polygon);
            }
            return tags;

        }

        /// <summary>
        /// Same steps as BuildDistinctFaces, with duplicates removed by IsEqual and internal points
        /// computed up front, except that a face is removed only if it contains another face's
        /// internal point and also touches that face under the 0.0001 vertex-to-edge-line test.
        /// onlybigone keeps the last record after sorting.
        /// </summary>
        private List<PolygonRecord> GetUnion_Ray_TT(List<List<Point2D>> winding, bool onlybigone, bool onlyShell)
        {

            List<Polygon> polys = new List<Polygon>();

            for (int i = 0; i < winding.Count; i++)
            {
                Polygon poly = new Polygon();
                for (int j = 0; j < winding[i].Count; j++)
                {
                    poly.profile.Add(winding[i][j]);
                }
                polys.Add(poly);
            }

            for (int i = polys.Count - 1; i >= 0; i--)
            {
                bool EqualExit = false;
                for (int j = polys.Count - 1; j >= 0; j--)
                {
                    if (i != j && polys[i].IsEqual(polys[j]))
                    {
                        EqualExit = true;
                        break;
                    }
                }
                if (EqualExit)
                {
                    polys.RemoveAt(i);
                }
            }

            var comparer1 = new AreaComparer();
            comparer1.Descending = true;

            List<PolygonRecord> tagsx = new List<PolygonRecord>();

            for (int i = 0; i < polys.Count; i++)
            {
                bool bInter = false;
                tagsx.Add(new PolygonRecord(polys[i].Area, polys[i].GetInternalPoint( out bInter  ), polys[i]));
            }

            tagsx.Sort(comparer1);

            if (onlybigone)
            {
                tagsx.RemoveRange(0, tagsx.Count - 1);
                return tagsx;
            }

            // Backward removal keeps the unvisited indices stable while faces are taken out, and
            // the shrinking list is what later faces are compared against.
            for (int i = tagsx.Count - 1; i >= 0; i--)
            {
                bool bcontain = false;
                for (int j = tagsx.Count - 1; j >= 0; j--)
                {
                    if (i != j)
                    {
                        PolygonContainSts aContainSts = tagsx[i].Polygon.ContainTest(tagsx[j].InternalPoint);

                        if (aContainSts == PolygonContainSts.IN)
                        {
                            for (int m = 0; m < tagsx[i].Polygon.profile.Count; m++)
                            {
                                Line2D ln = new Line2D(tagsx[i].Polygon.profile[m], tagsx[i].Polygon.profile[(m + 1) % tagsx[i].Polygon.profile.Count]);
                                for (int k = 0; k < tagsx[j].Polygon.profile.Count; k++)
                                {
                                    double ddd = ln.PerpendicularDist(tagsx[j].Polygon.profile[k]);
                                    if (Math.Abs(ddd) < 0.0001)
                                    {
                                        bcontain = true;
                                        break;
                                    }
                                }
                                if (bcontain)
                                {
                                    break;
                                }
                            }

                            if (bcontain)
                            {
                                break;
                            }
                        }
                    }
                }
                if (bcontain)
                {
                    tagsx.RemoveAt(i);
                }
            }

            polys.Clear();
            for (int i = 0; i < tagsx.Count; i++)
            {
                polys.Add(tagsx[i].Polygon );
            }

            return tagsx;
        }

        /// <summary>
        /// Turns loops into polygons, removes duplicates by IsEqual as BuildDistinctFaces does, and
        /// wraps each polygon in a record with area 0 and the origin as internal point, so those
        /// fields carry no computed values.
        /// </summary>
        private List<PolygonRecord> BuildDistinctTags(List<List<Point2D>> winding)
        {
            List<Polygon> polys = new List<Polygon>();

            for (int i = 0; i < winding.Count; i++)
            {
                Polygon poly = new Polygon();
                for (int j = 0; j < winding[i].Count; j++)
                {
                    poly.profile.Add(winding[i][j]);
                }
                polys.Add(poly);
            }

            for (int i = polys.Count - 1; i >= 0; i--)
            {
                bool EqualExit = false;
                for (int j = polys.Count - 1; j >= 0; j--)
                {
                    if (i != j && polys[i].IsEqual(polys[j]))
                    {
                        EqualExit = true;
                        break;
                    }
                }
                if (EqualExit)
                {
                    polys.RemoveAt(i);
                }
            }

            List<PolygonRecord> tags = new List<PolygonRecord>();
            for (int i = 0; i < polys.Count; i++)
            {
                tags.Add(new PolygonRecord(0, new Point2D(0, 0), polys[i]));
            }

            return tags;
        }

        /// <summary>
        /// Traces directed walls into closed loops. Walls are grouped by start point (EqualEx) in
        /// Point2DVector buckets, so a wall can only be followed from its start to its end. Each
        /// unexplored wall starts a walk, and GetClockWise picks and flags the next wall at every
        /// reached point. A walk that hits a dead end or grows to twice the wall count in points is
        /// discarded.
        /// </summary>
        private List<List<Point2D>> FindWindingPolygon(List<Wall> walls)
        {
            List<Point2DVector> potectorWall = new List<Point2DVector>();
            for (int i = 0; i < walls.Count; i++)
            {
                bool bExit = false; 
                // Linear search per wall, so building the buckets takes time quadratic in the wall
                // count.
                for( int j = 0 ; j < potectorWall.Count ; j ++ ) 
                {
                    if ( potectorWall[j].pt.EqualEx(walls[i].line.StartPoint))
                    {
                        potectorWall[j].AddWall( walls[i] );
                        bExit = true;
                        break;
                    }
                }
                if (!bExit) 
                {
                    var pt2do = new Point2DVector( walls[i].line.StartPoint);
                    pt2do.AddWall(walls[i]);
                    potectorWall.Add(pt2do);
                }
            }

            List<List<Point2D>> windings = new List<List<Point2D>>();
            for (int i = 0; i < walls.Count; i++)
            {
                // Walls flagged by an earlier walk are not used as starting walls.
                if (walls[i].explorer) continue;

                List<Point2D> tempPointWall = new List<Point2D>();
                Point2D startPt = walls[i].line.Start;
                Point2D pointer = walls[i].line.End;
                Wall frnext = walls[i];

                tempPointWall.Add(startPt);
                frnext.explorer = true;

                bool bReturn;
                do
                {
                    // Closing test: the pointer is back at the start point and the current wall is
                    // not the starting wall, which keeps a zero-length first wall from closing at
                    // once.
                    if (startPt.Equal(pointer) && frnext != walls[i])
                    {
                        windings.Add(tempPointWall);
                        break;
                    }
                    // Guard against endless cycling: a walk that reaches 2 * walls.Count points
                    // without returning to its start stops, and its points are not kept.
                    if (tempPointWall.Count == walls.Count * 2) break;
                    tempPointWall.Add(pointer);
                    Point2D pointer2 = pointer;
                    // pointer and frnext are passed by ref and advanced to the chosen wall's far
                    // end and to the chosen wall itself; a false return ends the walk without
                    // recording it.
                    bReturn = GetClockWise(pointer2, frnext, walls, ref pointer, ref frnext, potectorWall);
                } while (bReturn);
            }
            return windings;
        }

        /// <summary>
        /// Undirected tracer. It starts a walk from every wall and resets all explorer flags first,
        /// so the same loop can be found from several starting walls; callers remove the
        /// duplicates. Walls whose direction has negative x are flipped in place before use, which
        /// changes the shared Wall objects in lines.
        /// </summary>
        private List<List<Point2D>> FindWindingPolygonAa(List<Wall> walls)
        {
            List<List<Point2D>> windings = new List<List<Point2D>>();
            for (int i = 0; i < walls.Count; i++)
            {
                for (int j = 0; j < walls.Count; j++)
                {
                    walls[j].explorer = false;
                }
                // Flipping makes every starting wall point toward non-negative x before its walk
                // begins; the flip stays in the wall afterwards.
                if (walls[i].line.Vec.x < 0)
                {
                    walls[i].line.SwapPoint();
                }

                List<Point2D> tempPointWall = new List<Point2D>();
                Point2D startPt = walls[i].line.Start;
                Point2D pointer = walls[i].line.End;
                Wall frnext = walls[i];

                tempPointWall.Add(startPt);
                frnext.explorer = true;

                bool bReturn;
                do
                {
                    if (startPt.Equal(pointer) && frnext != walls[i])
                    {
                        windings.Add(tempPointWall);
                        break;
                    }
                    // Fixed cap of 100 points, checked after the closing test, so only a face with
                    // more than 100 vertices fails to be recorded by this tracer.
                    if (tempPointWall.Count == 100) break;
                    tempPointWall.Add(pointer);
                    Point2D pointer2 = pointer;
                    bReturn = GetAntiClockWise(pointer2, frnext, walls, ref pointer, ref frnext);
                } while (bReturn);
            }
            return windings;
        }

        /// <summary>
        /// Prunes dead-end walls: it repeatedly finds an unflagged wall with an end where no other
        /// unflagged wall connects, flags it and restarts the scan, because flagging one wall can
        /// leave its neighbour dangling. Example: a spur A-B-C hanging off a face at A loses B-C
        /// first, then A-B on the rescan. Returns a new list; lines keeps every wall, with the
        /// pruned ones left flagged.
        /// </summary>
        private List<Wall> TrimWallFromInAndNext()
        {
            List<Wall> walls = new List<Wall>();
            for (int i = 0; i < lines.Count; i++)
            {
                lines[i].explorer = false;
            }

            walls.AddRange(lines);
            List<Wall> trimmedAndRemovedWalls = new List<Wall>();
            for (int i = 0; i < walls.Count; i++)
            {
                Point2D PT;
                if (walls[i].explorer == false && !trimmedAndRemovedWalls.Contains( walls[i] ) && this.IsDanglingWall( walls, walls[i] , out PT  ))
                {
                    walls[i].explorer = true;
                    trimmedAndRemovedWalls.Add(walls[i]);
                    // Setting i to -1 makes the for loop resume at 0 after its increment.
                    i = -1;
                }
            }

            for (int i = 0; i < trimmedAndRemovedWalls.Count; i++)
            {
                walls.Remove(trimmedAndRemovedWalls[i]);
            }         

            return walls;
        }

        /// <summary>
        /// Splits walls of different groups against each other. A collinear overlap within 0.01 is
        /// either moved to OverlapLines, when wall j lies within wall i, or cut into three pieces
        /// at the overlap ends. A proper crossing is split with SplitWall at the intersection
        /// point. After any change the scan restarts from the first wall. Returns true only if a
        /// crossing split happened; overlap handling alone leaves the result false.
        /// </summary>
        public bool ProcessLine(List<Wall> lines)
        {
            // precess is the parameter tolerance for treating an intersection as an endpoint; the
            // collinear test uses a separate offset limit of 0.01.
            this.OverlapLines.Clear();
            double precess = 0.0001;
            bool bfinded = false; 
            for (int i = 0; i < lines.Count; i++)
            {
                bool bcontianed = false; 
                for (int j = 0; j < lines.Count; j++)
                {
                    if ( (i != j) && (lines[i].group != lines[j].group) )
                    {
                       
                        Point2D pt = new Point2D();
                        double b1, b2;
                        pt = new Point2D(0, 0);
                        b1 = 0; b2 = 0;

                        // Parallel test with tolerance 0.00001; only parallel pairs whose
                        // perpendicular offset is under 0.01 are then treated as collinear.
                        if ( lines[i].line.IsLineParallelEx( lines[j].line , 0.00001 ) )
                        {

                            double ddd = lines[i].line.PerpendicularDist(lines[j].line.Start);
                            
                            if ( Math.Abs( ddd ) < 0.01 )
                            {

                                // The positions of j's ends along i are read as parameters on i,
                                // where 0 and 1 mark i's ends, and are swapped so biPos is not
                                // greater than biPos1.
                                var biPos = lines[i].line.GetIpos(lines[j].line.Start);
                                var biPos1 = lines[i].line.GetIpos(lines[j].line.End); 

                                if( biPos > biPos1 )
                                {
                                    var swap = biPos;
                                    biPos = biPos1;
                                    biPos1 = swap;                                
                                }

                                // Both ends of j lie within i, with 0.0001 tolerance, so j
                                // duplicates part of i and is removed. Example: i from (0,0) to
                                // (10,0) and j from (2,0) to (5,0) give 0.2 and 0.5, so j moves to
                                // OverlapLines.
                                if (this.IsInBetweenOrTouch(biPos) && this.IsInBetweenOrTouch( biPos1) )
                                {
                                    this.OverlapLines.Add(lines[j]);
                                    lines.RemoveAt(j);
                                    bcontianed = true;

                                }
                                else if ( biPos < precess &&  biPos1 > precess && biPos1 < 1 - precess )
                                {
                                    // j starts before i and ends inside it, so the covered span is
                                    // cut at 0 and biPos1: wall i becomes the part outside i, a
                                    // new wall covers the shared part and wall j becomes the rest
                                    // of i. Example: i from x=0 to 10 and j from x=-2 to 4 give
                                    // biPos -0.2 and biPos1 0.4, producing 0 to -2 (reversed), 0
                                    // to 4 and 4 to 10.
                                    var orignalLn = new Line2D(lines[i].P0, lines[i].P1); 

                                    Wall removeWall = lines[i];
                                    Wall eremoveWall = lines[j];
                                    removeWall.line = new Line2D( orignalLn.GetPoint(biPos), orignalLn.GetPoint(0) );
                                    Wall twWall = new Wall(new Line2D(orignalLn.GetPoint(0), orignalLn.GetPoint(biPos1)));
                                    eremoveWall.line = new Line2D(orignalLn.GetPoint(biPos1), orignalLn.GetPoint(1));
                                    lines.Add(twWall);
                                    bcontianed = true;
                                }
                                else if (biPos > precess && biPos < 1 - precess && biPos1 > 1)
                                {
                                    // Mirror case: j starts inside i and runs past its end. Wall i
                                    // keeps 0 to biPos, a new wall covers biPos to 1, and wall j
                                    // becomes the part beyond i. Example: i from x=0 to 10 and j
                                    // from x=6 to 13 give 0.6 and 1.3, producing 0 to 6, 6 to 10
                                    // and 10 to 13.
                                    var orignalLn = new Line2D(lines[i].P0, lines[i].P1);
                                    Wall removeWall = lines[i];
                                    Wall eremoveWall = lines[j];                                    
                                    removeWall.line = new Line2D( orignalLn.GetPoint(0), orignalLn.GetPoint(biPos) );
                                    Wall twWall = new Wall(new Line2D(orignalLn.GetPoint(biPos), orignalLn.GetPoint(1)));
                                    eremoveWall.line = new Line2D(orignalLn.GetPoint(1), orignalLn.GetPoint(biPos1));
                                    lines.Add(twWall);
                                    bcontianed = true;
                                }
                                
                            }

                        }
                        else
                        {
                            // b1 and b2 are the intersection's parameters on walls i and j; both
                            // must fall in [0, 1] within 0.0001 for the segments to meet.
                            lines[i].line.LineIntersection(lines[j].line, out pt, out b1, out b2, false);
                            
                            if ( IsInBetweenOrTouch( b1 ) && IsInBetweenOrTouch( b2 ) )
                            {
                                var removeWall = lines[i];
                                var eremoveWall = lines[j];

                                // Wall i is split only if the intersection is strictly inside it,
                                // more than 0.0001 from either end, so a T-junction at i's end
                                // leaves i whole. The continue moves on to the next j when the
                                // point coincides with the wall's P0.
                                if (b1 > precess && b1 < 1 - precess)
                                {
                                    
                                    Point3D aa = removeWall.P0; 
                                    if (aa.Distance2D(pt.To3D) < 0.0000001) continue;                                                                      
                                    aa = removeWall.P0; 
                                    if ( aa.Distance2D(pt.To3D) < 0.0000001 ) continue;
                                    bfinded = true; 
                                    // SplitWall's pieces are appended and the original wall
                                    // removed, and bcontianed then restarts the whole scan.
                                    // Example: two segments crossing at their midpoints (b1 = b2 =
                                    // 0.5) are both split, so two walls become four.
                                    lines.AddRange(removeWall.SplitWall(pt));
                                    lines.Remove(removeWall);
                                    bcontianed = true;
                                }
                                if (b2 > precess && b2 < 1 - precess)
                                {
                                    Point3D aa = eremoveWall.P0;
                                    if (aa.Distance2D(pt.To3D) < 0.0000001) continue;
                                    if ( eremoveWall.P0.Distance2D(pt.To3D) < 0.0000001) continue;
                                    bfinded = true;
                                    lines.AddRange(eremoveWall.SplitWall(pt));
                                    lines.Remove(eremoveWall);
                                    bcontianed = true;
                                }
                            }
                        }


                        // Any change restarts from i = 0 because indices have shifted; the outer
                        // increment turns -1 into 0.
                        if (bcontianed)
                        {
                            i = -1;
                            break;
                        }
                    }

                }
            }
            return bfinded;
        }

        /// <summary>
        /// True when testNum is in the open interval (0, 1) or within 0.0001 of either end.
        /// Examples: 0.5 and -0.00005 give true, 1.0002 gives false.
        /// </summary>
        public bool IsInBetweenOrTouch( double testNum) 
        {
            double precess = 0.0001;
           
            if ( testNum > 0 && testNum < 1 || ( Math.Abs(testNum - 0) < precess || Math.Abs(testNum - 1) < precess) )
            return true;
            return false;
        }


        /// <summary>
        /// Moves whichever end of ln is nearer to pt onto pt, changing ln in place; on a tie the
        /// End is the one moved.
        /// </summary>
        public void ExtendLine(Line2D ln, Point2D pt)
        {
            if (pt.Distance(ln.Start) < pt.Distance(ln.End))
            {
                ln.Start = pt; 
            }
            else 
            {
                ln.End = pt; 
            }
        }

        public void FindTuneThree(List<Wall> walls, Point2D pt)
        {
            
        }

        public void FindTuneFour(List<Wall> walls , Point2D pt)
        {

        }




        /// <summary>
        /// Collects the walls with an end equal to pt; a wall whose start and end both equal pt is
        /// added twice.
        /// </summary>
        public List<Wall> CollectWallAtPoint(List<Wall> walls , Point2D pt) 
        {
            List<Wall> TempWall = new List<Wall>(); 
            for (int i = 0; i < walls.Count; i++)
            {
                Point2D Ptp = walls[i].line.Start;
                if (Ptp.Equal( pt)) 
                {
                    TempWall.Add(walls[i]);
                }
                if ( walls[i].line.End.Equal(pt))
                {
                    TempWall.Add(walls[i]);
                }
            }

            return TempWall;
        
        }


        /// <summary>
        /// Chooses the next directed wall leaving potector, which the walk reached along frnext.
        /// Candidates are the walls in potector's Point2DVector bucket other than frnext. A single
        /// candidate is taken directly; with several, each candidate's direction is measured as a
        /// turn angle from the direction back along frnext, and the smallest turn above 0.0001
        /// wins. The chosen wall goes to twall and is flagged, and its far end goes to tpt.
        /// </summary>
        private bool GetClockWise(Point2D potector, Wall frnext, List<Wall> lines, ref Point2D tpt, ref Wall twall, List<Point2DVector> pv) //对上个入射点，上个边界线 顺时针探测
        {

            try
            {
                List<Wall> tempWall = new List<Wall>();
                Point2DVector pv2 = null;

                for (int i = 0; i < pv.Count; i++)
                {
                    if (pv[i].pt.EqualEx(potector))
                    {
                        pv2 = pv[i];
                        break;
                    }

                }
                if (pv2 == null) return false;
                tempWall.AddRange(pv2.walls);
                tempWall.Remove(frnext);

                // No outgoing wall other than the incoming one, so the walk is at a dead end.
                if (tempWall.Count == 0)
                {
                    return false;
                }
                else if (tempWall.Count == 1)
                {
                    // GetAlternatePt gives the wall's end opposite potector, which becomes the
                    // next point of the walk.
                    tpt = tempWall[0].GetAlternatePt(potector);

                    twall = tempWall[0];
                    twall.explorer = true;
                    return true;
                }
                else
                {
                    // The base direction points from potector back to the previous point, so a
                    // turn angle of 0 means going straight back along frnext.
                    Point2D alterPt = frnext.GetAlternatePt(potector);
                    Point2D straight = alterPt - potector;
                    double baseAngle = sdMath.FindAngle(straight);

                    alterPt = tempWall[0].GetAlternatePt(potector);
                    tpt = alterPt;
                    straight = alterPt - potector;
                    double nextAngle = sdMath.FindAngle(straight);

                    twall = tempWall[0];
                    double turnAngle = FindTurnAngle( nextAngle , baseAngle);
                    double smallAngle = 0.0001; 
                    
                    // A zero turn means the first candidate reverses onto the incoming line, such
                    // as the reversed twin of frnext; 400 exceeds any turn in [0, 360), so any
                    // other qualifying candidate replaces it.
                    if (Math.Abs(turnAngle) < smallAngle)
                    {
                        turnAngle = 400; 
                    }

                    for (int i = 1; i < tempWall.Count; i++)
                    {
                        // Example: base angle 180 with candidates at 90 and 270 gives turns of 270
                        // and 90, so the wall toward 270 is chosen.
                        if (!tempWall[i].explorer)
                        {                            
                            alterPt = tempWall[i].GetAlternatePt(potector);
                            straight = alterPt - potector;
                            nextAngle = FindTurnAngle(sdMath.FindAngle(straight), baseAngle);
                            if (nextAngle < turnAngle && nextAngle > smallAngle)
                            {
                                turnAngle = nextAngle;
                                twall = tempWall[i];
                                tpt = tempWall[i].GetAlternatePt(potector);
                            }
                        }
                    }
                    twall.explorer = true;                    
                }

            }
            catch (Exception)
            {
                
            }
            // Exceptions from the search are caught, and the method then returns true with
            // whatever twall and tpt were last assigned.
            return true;
        }

        /// <summary>
        /// Undirected variant: scans all walls for unexplored ones other than frnext that IsConnect
        /// reports as meeting pointer, then picks the one with the smallest turn angle from the
        /// direction back along frnext, with no small-angle exclusion. The chosen wall is flagged
        /// and its far end from pointer is returned in tpt; false means pointer has no other
        /// unexplored wall, so it is a dead end.
        /// </summary>
        private bool GetAntiClockWise(Point2D pointer, Wall frnext, List<Wall> lines, ref Point2D tpt, ref Wall twall)
        {
            List<Wall> tempWall = new List<Wall>();
            Point2D tempPt = new Point2D(0, 0);

            for (int i = 0; i < lines.Count; i++)
            {
                if (!lines[i].explorer && lines[i] != frnext)
                {
                    if( lines[i].IsConnect( pointer , ref tempPt ) ) 
                    {
                        tempWall.Add(lines[i]);
                    }
                } 

            }

            if (tempWall.Count == 0)
            {
                return false;
            }
            else if (tempWall.Count == 1)
            {
                tpt = tempWall[0].GetAlternatePt(pointer);

                twall = tempWall[0];
                twall.explorer = true;
                return true;
            }
            else
            {
                Point2D alterPt = frnext.GetAlternatePt(pointer);
                Point2D straight = alterPt - pointer;
                double baseAngle = sdMath.FindAngle(straight);

                alterPt = tempWall[0].GetAlternatePt(pointer);
                tpt = alterPt;
                straight = alterPt - pointer;
                double nextAngle = sdMath.FindAngle(straight);

                twall = tempWall[0];
                double turnAngle =  FindTurnAngle(nextAngle, baseAngle);
                

                for (int i = 1; i < tempWall.Count; i++)
                {
                    alterPt = tempWall[i].GetAlternatePt(pointer);
                    straight = alterPt - pointer;
                    nextAngle = FindTurnAngle(sdMath.FindAngle(straight), baseAngle);
                    if (nextAngle < turnAngle)
                    {
                        turnAngle = nextAngle;
                        twall = tempWall[i];
                        tpt = tempWall[i].GetAlternatePt(pointer);
                    }
                }
                twall.explorer = true;
                
            }
            return true;
        }

        /// <summary>
        /// Difference of two angles, wrapped by adding 360 once, so inputs in [0, 360) give a
        /// result in [0, 360). Example: current 30 and base 300 give -270 + 360 = 90.
        /// </summary>
        private double FindTurnAngle(double currentAngle , double baseAngle )
        {
            double turnAngle = currentAngle - baseAngle; 
            if (turnAngle < 0)
            {
                turnAngle += 360;
            }
            return turnAngle;
        }


        /// <summary>
        /// True when more than one unexplored wall other than twall connects at checkPt, so checkPt
        /// is a branching point for a walk.
        /// </summary>
        private bool NegativeTest(Point2D checkPt, Wall twall, List<Wall> lines)
        {
            List<Wall> tempWall = new List<Wall>();
            Point2D tempPt = new Point2D(0, 0);
            for (int i = 0; i < lines.Count; i++)
            {
                if (!lines[i].explorer && lines[i] != twall)
                {
                    if (lines[i].IsConnect(checkPt, ref tempPt))
                    {
                        tempWall.Add(lines[i]);
                    }
                }
            }
            if (tempWall.Count > 1)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Probes each end of twall with GetAntiClockWise. That call flags the wall it chooses, so
        /// the flag is reset right after; otherwise probing would make that neighbour look removed
        /// to later probes. The wall dangles, and true is returned, when either end has no other
        /// unexplored connecting wall.
        /// </summary>
        private bool IsDanglingWall(List<Wall> lines , Wall twall , out Point2D tpt )
        {
            tpt = new Point2D(0, 0);
            Wall frWall = twall; 
            Wall twall1 = null;
            Wall twall2 = null;
            Point2D tp1 = new Point2D();
            Point2D tp2 = new Point2D();

            bool bR = this.GetAntiClockWise(twall.line.Start, frWall, lines, ref tp1, ref twall1);
            bool bR2 = this.GetAntiClockWise(twall.line.End, frWall, lines, ref tp2, ref twall2);
            if (bR)  twall1.explorer = false;
            if (bR2) twall2.explorer = false; 

            if ( bR ) tpt = frWall.GetAlternatePt(tp1 ); 
                else  if (bR2) tpt = frWall.GetAlternatePt(tp2);

            if (!bR || !bR2) return true;
            return false; 
        }


    }
}
