/*
 * Merges polygon outlines and loose segments into closed regions by treating every edge as a wall
 * in a planar graph. MergePolygons fills Walls and calls ExtractPolygons, which runs the stages in
 * a fixed order. SplitOverlappingWalls cuts crossing and collinear walls so that walls meet only
 * at endpoints, and GetOpenWalls prunes walls with a free end. FindLoops then walks copies of the
 * surviving walls into closed point loops, and SelectOuterPolygons turns those loops into
 * polygons, dropping any polygon that encloses another one's interior point. The walk state is the
 * explorer flag on each Wall, which StepToNextWall sets and the callers reset before each pass.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using PolygonRecords;
using PolygonComparers;

namespace PolygonBuilding
{
    using PolygonRecord = PolygonRecords.PolygonRecord;
    /// <summary>
    /// bool运算的函数集
    /// </summary>
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    class WallPolygonBuilder
    {
        #region property
        /// <summary>
        /// Working set of walls shared by all stages. MergePolygons appends to it without clearing,
        /// and SplitOverlappingWalls replaces, adds and removes entries in place. A second
        /// MergePolygons call on the same instance therefore also processes the walls left from the
        /// first call.
        /// </summary>
        public List<norvoTia.sdGeometry.BooleanOperation.Wall> Walls;
        #endregion

        #region method
        /// <summary>
        /// 构造函数
        /// </summary>
        public WallPolygonBuilder()
        {
            this.Walls = new List<norvoTia.sdGeometry.BooleanOperation.Wall>();
        }

        /// <summary>
        /// 许可验证
        /// </summary>
        static WallPolygonBuilder()
        {
            // LicenseManager.Validate throws when no valid license is granted. Thrown from a
            // static constructor, this surfaces as a TypeInitializationException on first use of
            // the type.
            LicenseManager.Validate(typeof(WallPolygonBuilder));
        }

        /// <summary>
        /// 多个多边形进行合并
        /// </summary>
        /// <param name="target"></param>
        /// <param name="extrawalls"></param>
        /// <returns></returns>
        public norvoTia.sdGeometry.Polygons MergePolygons(norvoTia.sdGeometry.Polygons target, List<norvoTia.sdGeometry.Line2D> extrawalls)
        {
            // Each input polygon gets its own group index: walls from target[0] carry 0, walls
            // from target[1] carry 1, and so on; extra walls keep the default group of 0.
            int group = 0;
            for (int i = 0; i < target.Count; i = i + 1)
            {
                for (int j = 0; j < target[i].profile.Count; j = j + 1)
                {
                    // The modulo closes the ring: for a four-point profile, j = 3 pairs profile[3]
                    // with profile[0], giving four edges for four points.
                    norvoTia.sdGeometry.BooleanOperation.Wall w = new norvoTia.sdGeometry.BooleanOperation.Wall(new norvoTia.sdGeometry.Line2D(target[i].profile[j], target[i].profile[(j + 1) % (target[i].profile.Count)]));
                    this.Walls.Add(w);
                    w.group = group;
                }
                ++group;
            }
            // A null extrawalls list is allowed and simply adds nothing.
            if (extrawalls != null)
            {
                for (int i = 0; i < extrawalls.Count; i = i + 1)
                {
                    norvoTia.sdGeometry.BooleanOperation.Wall w = new norvoTia.sdGeometry.BooleanOperation.Wall(extrawalls[i]);
                    this.Walls.Add(w);
                }
            }

            return this.ExtractPolygons();
        }

        /// <summary>
        /// 这个是主求值过程
        /// </summary>
        /// <returns></returns>
        internal norvoTia.sdGeometry.Polygons ExtractPolygons()
        {
            //预处理合并同线的Wall
            this.SplitOverlappingWalls(this.Walls);

            //第一步，求外边界
            List<norvoTia.sdGeometry.BooleanOperation.Wall> wo = this.GetOpenWalls();
            //第二步：分割封闭的多边形
            List<norvoTia.sdGeometry.BooleanOperation.Wall> lstW = new List<norvoTia.sdGeometry.BooleanOperation.Wall>();
            int i;
            for (i = 0; i < wo.Count; i++)
            {
                // Each surviving wall is copied into a new Wall on a new Line2D. The SwapPoint
                // calls and explorer flags that FindLoops applies therefore land on the copies,
                // not on the walls held in Walls; the copies have group 0.
                norvoTia.sdGeometry.BooleanOperation.Wall w = new norvoTia.sdGeometry.BooleanOperation.Wall(new norvoTia.sdGeometry.Line2D(wo[i].line.StartPoint, wo[i].line.EndPoint));
                lstW.Add(w);
            }
            // FindLoops can return the same face several times, once for each starting wall whose
            // walk goes around it; SelectOuterPolygons removes those repeats.
            List<List<norvoTia.sdGeometry.Point2D>> ptss = this.FindLoops(lstW);
            //第三步，求面积
            List<PolygonRecord> lstAreaWall = this.SelectOuterPolygons(ptss);
            norvoTia.sdGeometry.Polygons lstP = new norvoTia.sdGeometry.Polygons();
            for (i = 0; i < lstAreaWall.Count; i++)
            {
                //目的地的多边形
                lstP.Add(lstAreaWall[i].Polygon);
            }
            // An empty Walls list, or one where every wall is pruned as dangling, yields an empty
            // Polygons collection.
            return lstP;
        }

        /// <summary>
        /// 线性增强算法，来解决大量连续线之间的交点问题。
        /// 如 0-2-4-6不需要对其中的小线进行预处理
        /// 清除重复的墙
        /// </summary>
        /// <param name="walls"></param>
        /// <returns></returns>
        public void SplitOverlappingWalls(List<norvoTia.sdGeometry.BooleanOperation.Wall> walls)
        {
            // minDist keeps cuts away from wall ends: a position within 0.0001 of 0 or 1 along a
            // wall counts as hitting that end, and no split is made there.
            double minDist = 0.0001;
            int j;
            int i;
            //将平行线进行拆分
            for (i = 0; i < walls.Count; i = i + 1)
            {
                bool changed = false;
                for (j = 0; j < walls.Count; j = j + 1)
                {
                    if (i != j)
                    {
                        //求交点

                        norvoTia.sdGeometry.Point2D pt = new norvoTia.sdGeometry.Point2D();
                        double Ipos1 = 0;
                        double Ipos2 = 0;
                        //2014.11.67 增加平行线判断
                        if (walls[i].line.IsLineParallelEx(walls[j].line, 0.1))
                        {
                            //平行判断
                            double dist = walls[i].line.PerpendicularDist(walls[j].line.Start);
                            // Walls that are parallel under IsLineParallelEx with tolerance 0.1
                            // are only treated as collinear when j's start lies within 0.01 of i's
                            // line; parallel walls farther apart are left alone.
                            if (Math.Abs(dist) < 0.01)
                            {
                                // pos1 and pos2 are j's endpoints expressed as positions along i
                                // by GetIpos, sorted so that pos1 <= pos2. i's own ends sit at 0
                                // and 1, as the GetPoint(0) and GetPoint(1) calls below use them.
                                double pos1 = walls[i].line.GetIpos(walls[j].line.Start);
                                double pos2 = walls[i].line.GetIpos(walls[j].line.End);
                                //排序
                                if (pos1 > pos2)
                                {
                                    double pos = pos1;
                                    pos1 = pos2;
                                    pos2 = pos;
                                }
                                // If both ends of j lie inside i's span, within IsWithinSegment's
                                // tolerance, j lies wholly on i and is dropped. An exact copy of i
                                // gives positions 0 and 1 and is removed this way.
                                if (this.IsWithinSegment(pos1) && this.IsWithinSegment(pos2))
                                {
                                    //共线
                                    walls.RemoveAt(j);
                                    changed = true;

                                }
                                else if (pos1 < minDist && pos2 > minDist && pos2 < 1 - minDist)
                                {
                                    //i上增加个Pos点
                                    norvoTia.sdGeometry.Line2D ln = new norvoTia.sdGeometry.Line2D(walls[i].P0, walls[i].P1);
                                    // Here j starts before i and ends inside it, and the span from
                                    // pos1 to 1 is repartitioned: i becomes pos1 to 0, a new wall
                                    // covers 0 to pos2, and j becomes pos2 to 1. For i from (0,0)
                                    // to (10,0) and j from (-5,0) to (5,0), pos1 = -0.5 and pos2 =
                                    // 0.5, giving (-5,0)-(0,0), (0,0)-(5,0) and (5,0)-(10,0).
                                    norvoTia.sdGeometry.BooleanOperation.Wall wretroact = walls[i];
                                    norvoTia.sdGeometry.BooleanOperation.Wall wretroact2 = walls[j];
                                    wretroact.line = new norvoTia.sdGeometry.Line2D(ln.GetPoint(pos1), ln.GetPoint(0));
                                    norvoTia.sdGeometry.BooleanOperation.Wall wretroact3 = new norvoTia.sdGeometry.BooleanOperation.Wall(new norvoTia.sdGeometry.Line2D(ln.GetPoint(0), ln.GetPoint(pos2)));
                                    wretroact2.line = new norvoTia.sdGeometry.Line2D(ln.GetPoint(pos2), ln.GetPoint(1));
                                    //不会形成密闭的多边形，尝试同时加j墙
                                    walls.Add(wretroact3);
                                    changed = true;
                                }
                                else if (pos1 > minDist && pos1 < 1 - minDist && pos2 > 1)
                                {
                                    //j上增加个Pos点,j与lsrc共线
                                    norvoTia.sdGeometry.Line2D ln = new norvoTia.sdGeometry.Line2D(walls[i].P0, walls[i].P1);
                                    // Mirror case: j starts inside i and runs past its end, so i
                                    // becomes 0 to pos1, a new wall covers pos1 to 1, and j
                                    // becomes 1 to pos2. With i at (0,0)-(10,0) and j at
                                    // (5,0)-(15,0), the pieces are (0,0)-(5,0), (5,0)-(10,0) and
                                    // (10,0)-(15,0).
                                    norvoTia.sdGeometry.BooleanOperation.Wall wretroact = walls[i];
                                    norvoTia.sdGeometry.BooleanOperation.Wall wretroact2 = walls[j];
                                    wretroact.line = new norvoTia.sdGeometry.Line2D(ln.GetPoint(0), ln.GetPoint(pos1));
                                    norvoTia.sdGeometry.BooleanOperation.Wall wretroact3 = new norvoTia.sdGeometry.BooleanOperation.Wall(new norvoTia.sdGeometry.Line2D(ln.GetPoint(pos1), ln.GetPoint(1)));
                                    wretroact2.line = new norvoTia.sdGeometry.Line2D(ln.GetPoint(1), ln.GetPoint(pos2));

                                    //不会形成密闭的多边形，尝试同时加j墙
                                    walls.Add(wretroact3);
                                    changed = true;
                                }
                                else
                                {
                                    //方向相同连续或是不连续无须处理
                                }
                            }
                        }
                        else
                        {
                            // For non-parallel walls, Ipos1 and Ipos2 are the crossing's positions
                            // along i and along j; the crossing only counts when it lies on both
                            // segments.
                            walls[i].line.LineIntersection(walls[j].line, out pt, out Ipos1, out Ipos2, false);
                            if (this.IsWithinSegment(Ipos1) && this.IsWithinSegment(Ipos2))
                            {
                                norvoTia.sdGeometry.BooleanOperation.Wall wretroact = walls[i];
                                norvoTia.sdGeometry.BooleanOperation.Wall wretroact2 = walls[j];
                                // A wall is cut only where the crossing is inside it rather than
                                // at its end. A T-junction therefore splits just the crossed wall,
                                // and two walls meeting end to end are left alone. For i at
                                // (0,0)-(10,0) and j at (5,-5)-(5,5), both positions are 0.5, and
                                // each wall is replaced by two halves meeting at (5,0).
                                if (Ipos1 > minDist && Ipos1 < 1 - minDist)
                                {
                                    walls.AddRange(wretroact.SplitWall(pt));
                                    walls.Remove(wretroact);
                                    changed = true;
                                }
                                if (Ipos2 > minDist && Ipos2 < 1 - minDist)
                                {
                                    walls.AddRange(wretroact2.SplitWall(pt));
                                    // Removing by reference stays correct even after the previous
                                    // Remove has shifted list indices.
                                    walls.Remove(wretroact2);
                                    changed = true;
                                }

                            }
                            //重新循环
                        }
                        // Any change restarts the whole scan: setting i to -1 lets the outer
                        // increment bring it back to 0, because RemoveAt, Remove and Add have
                        // shifted the list. The method returns only after a full pass over every
                        // pair makes no change.
                        if (changed)
                        {
                            i = -1;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 由点序列生成多边形，去除重复及被包含的多边形
        /// </summary>
        /// <param name="ptList"></param>
        /// <returns></returns>
        internal List<PolygonRecord> SelectOuterPolygons(List<List<norvoTia.sdGeometry.Point2D>> ptList)
        {
            List<norvoTia.sdGeometry.Polygon> polygons = new List<norvoTia.sdGeometry.Polygon>();
            int j;
            //计算出所有的多边形集合
            for (j = 0; j < ptList.Count; j++)
            {
                norvoTia.sdGeometry.Polygon pl = new norvoTia.sdGeometry.Polygon();
                for (int i = 0; i < ptList[j].Count; i++)
                {
                    // Repeated points within one loop are skipped, judged by Contains with
                    // Point2D's own equality.
                    if (!pl.profile.Contains(ptList[j][i]))
                    {
                        pl.profile.Add(ptList[j][i]);
                    }
                }
                polygons.Add(pl);
            }

            //去除重复的多边形
            int k;
            int i2;
            // Scanning from the end removes a polygon whenever another polygon still in the list
            // equals it, so of each equal set only the lowest-indexed one survives. With A, B, A'
            // where A equals A', k = 2 removes A'; then at k = 0, A has no match left and stays.
            for (k = polygons.Count - 1; k >= 0; k--)
            {
                bool isDuplicate = false;
                for (i2 = polygons.Count - 1; i2 >= 0; i2--)
                {
                    if (k != i2 && polygons[k].IsEqual(polygons[i2]))
                    {
                        isDuplicate = true;
                        break;
                    }
                }
                if (isDuplicate)
                {
                    polygons.RemoveAt(k);
                }
            }
            AreaComparer areaComparer = new AreaComparer();
            areaComparer.Descending = true;
            List<PolygonRecord> polygonRecords = new List<PolygonRecord>();
            for (int j2 = 0; j2 < polygons.Count; j2++)
            {
                // Each record caches the area and a point inside the polygon; the interior point
                // is what the containment pass below tests.
                polygonRecords.Add(new PolygonRecord(polygons[j2].Area, polygons[j2].GetInternalPoint(), polygons[j2]));
            }
            // With Descending set, this comparer orders records by increasing area, so the loop
            // below, which runs from the end, meets the largest polygons first.
            polygonRecords.Sort(areaComparer);
            // A record is dropped when its polygon has another remaining record's interior point
            // inside it, so enclosing loops go and the innermost faces stay. If a loop around a
            // whole square split into two rooms is found, it contains both rooms' points and is
            // removed, while both rooms are kept. Because removal happens during the scan, later
            // checks only see records still present.
            for (int l = polygonRecords.Count - 1; l >= 0; l--)
            {
                bool containsOther = false;
                for (int m = polygonRecords.Count - 1; m >= 0; m--)
                {
                    if (l != m)
                    {
                        // Any ContainTest result other than IN leaves the record in place.
                        norvoTia.sdGeometry.PolygonContainSts polygonContainSts = polygonRecords[l].Polygon.ContainTest(polygonRecords[m].InternalPoint);
                        if (polygonContainSts == norvoTia.sdGeometry.PolygonContainSts.IN)
                        {
                            containsOther = true;
                            break;
                        }
                    }
                }
                if (containsOther)
                {
                    //这里没有无需给内部的点删除
                    polygonRecords.RemoveAt(l);
                }
            }
            // polygons is rebuilt here but only polygonRecords is returned.
            polygons.Clear();
            for (int i3 = 0; i3 < polygonRecords.Count; i3++)
            {
                polygons.Add(polygonRecords[i3].Polygon);
            }
            return polygonRecords;

        }

        /// <summary>
        /// 去除有端点未相连的墙，返回剩余的墙
        /// </summary>
        /// <returns></returns>
        public List<norvoTia.sdGeometry.BooleanOperation.Wall> GetOpenWalls()
        {
            //先进行notexplored
            List<norvoTia.sdGeometry.BooleanOperation.Wall> remainingWalls = new List<norvoTia.sdGeometry.BooleanOperation.Wall>();
            // remainingWalls is a new list over the same Wall objects. Removing dangling walls
            // from it leaves Walls unchanged, but the explorer flags set here are set on the
            // shared walls.
            remainingWalls.AddRange(this.Walls);
            for (int i = 0; i < remainingWalls.Count; i++)
            {
                remainingWalls[i].explorer = false;
            }
            List<norvoTia.sdGeometry.BooleanOperation.Wall> danglingWalls = new List<norvoTia.sdGeometry.BooleanOperation.Wall>();
            for (int j = 0; j < remainingWalls.Count; j++)
            {
                norvoTia.sdGeometry.Point2D startPoint;
                // A dangling wall is marked explored rather than removed at once; because
                // StepToNextWall skips explored walls, a neighbor left with only that wall at one
                // end now dangles too. Setting j to -1 restarts the scan to catch it. In a square
                // with a two-segment spur, the outer spur segment goes first and the inner one on
                // a later pass, while the square's four walls stay.
                if (!remainingWalls[j].explorer && !danglingWalls.Contains(remainingWalls[j]) && this.FindDanglingEnd(remainingWalls, remainingWalls[j], out startPoint))
                {
                    remainingWalls[j].explorer = true;
                    danglingWalls.Add(remainingWalls[j]);
                    //假如有重合则这根线需要返回到开始处进行遍历，直到无重合为止
                    j = -1;
                }
            }
            for (int k = 0; k < danglingWalls.Count; k++)
            {
                remainingWalls.Remove(danglingWalls[k]);
            }
            // The walls left are those with an unexplored neighbor at both ends; an isolated wall
            // or a chain that closes no cycle is removed entirely.
            return remainingWalls;
        }

        /// <summary>
        /// 设置所有墙的遍历状态
        /// </summary>
        /// <param name="walls"></param>
        /// <param name="visited"></param>
        public void SetVisited(List<norvoTia.sdGeometry.BooleanOperation.Wall> walls, bool visited)
        {
            // Sets the same explorer value on every wall in the list; an empty list does nothing.
            for (int i = 0; i < walls.Count; i++)
            {
                walls[i].explorer = visited;
            }
        }

        /// <summary>
        /// 找到一个封闭的多边形
        /// </summary>
        /// <param name="lst"></param>
        /// <param name="startWall"></param>
        /// <param name="startPoint"></param>
        /// <returns></returns>
        public List<norvoTia.sdGeometry.BooleanOperation.Wall> TraceLoop(List<norvoTia.sdGeometry.BooleanOperation.Wall> lst, norvoTia.sdGeometry.BooleanOperation.Wall startWall, norvoTia.sdGeometry.Point2D startPoint)
        {
            List<norvoTia.sdGeometry.BooleanOperation.Wall> loopWalls = new List<norvoTia.sdGeometry.BooleanOperation.Wall>();
            norvoTia.sdGeometry.BooleanOperation.Wall wall = startWall;
            // The start wall is marked explored first, so StepToNextWall and HasBranch never step
            // back onto it.
            wall.explorer = true;
            // The walk leaves from the end of startWall opposite startPoint.
            norvoTia.sdGeometry.Point2D nextPt = startWall.GetAlternatePt(startPoint);
            do
            {
                loopWalls.Add(wall);
                // The walk stops at a point where more than one unexplored wall meets, after
                // adding the wall that reaches it. The result is the unbranched chain from
                // startWall up to the first junction or dead end.
                if (this.HasBranch(nextPt, wall, lst))
                {
                    break;
                }
            } while (this.StepToNextWall(nextPt, wall, lst, ref nextPt, ref wall));
            return loopWalls;
        }

        /// <summary>
        /// 判断墙w是否有一端没有相连的墙
        /// </summary>
        /// <param name="lst"></param>
        /// <param name="w"></param>
        /// <param name="startPoint"></param>
        /// <returns></returns>
        public bool FindDanglingEnd(List<norvoTia.sdGeometry.BooleanOperation.Wall> lst, norvoTia.sdGeometry.BooleanOperation.Wall w, out norvoTia.sdGeometry.Point2D startPoint)
        {
            startPoint = new norvoTia.sdGeometry.Point2D(0, 0);
            //起点
            norvoTia.sdGeometry.BooleanOperation.Wall startWall = w;
            norvoTia.sdGeometry.BooleanOperation.Wall wRe = null;
            norvoTia.sdGeometry.BooleanOperation.Wall nextWall = null;
            norvoTia.sdGeometry.Point2D wPt = new norvoTia.sdGeometry.Point2D();
            norvoTia.sdGeometry.Point2D nextPt = new norvoTia.sdGeometry.Point2D();
            // Both ends are probed with StepToNextWall, which also marks the wall it finds as
            // explored.
            bool bHasNextWall = this.StepToNextWall(w.line.Start, startWall, lst, ref wPt, ref wRe);
            bool bHasNextWall2 = this.StepToNextWall(w.line.End, startWall, lst, ref nextPt, ref nextWall);
            if (bHasNextWall)
            {
                // These marks are undone here so that probing one wall does not hide its neighbors
                // from later probes in GetOpenWalls.
                wRe.explorer = false;
            }
            if (bHasNextWall2)
            {
                nextWall.explorer = false;
            }
            if (bHasNextWall)
            {
                startPoint = startWall.GetAlternatePt(wPt);
            }
            else
            {
                if (bHasNextWall2)
                {
                    startPoint = startWall.GetAlternatePt(nextPt);
                }
            }
            // True when at least one end has no unexplored neighbor; a wall connected at both ends
            // returns false.
            return !bHasNextWall || !bHasNextWall2;
        }

        /// <summary>
        /// 从每面墙出发，找出所有封闭的点序列
        /// </summary>
        /// <param name="walls"></param>
        /// <returns></returns>
        public List<List<norvoTia.sdGeometry.Point2D>> FindLoops(List<norvoTia.sdGeometry.BooleanOperation.Wall> walls)
        {
            List<List<norvoTia.sdGeometry.Point2D>> loops = new List<List<norvoTia.sdGeometry.Point2D>>();
            int i;
            for (i = 0; i < walls.Count; i++)
            {
                // Flags are cleared before each start, so every wall can take part in every walk.
                for (int j = 0; j < walls.Count; j++)
                {
                    walls[j].explorer = false;
                }
                // Before the walk, each wall is oriented so its direction has x >= 0, which fixes
                // which end the walk leaves from; a vertical wall with x = 0 keeps its given
                // orientation. The swap persists on walls[i] for all later iterations.
                if (walls[i].line.Vec.x < 0)
                {
                    walls[i].line.SwapPoint();
                }
                List<norvoTia.sdGeometry.Point2D> loopPoints = new List<norvoTia.sdGeometry.Point2D>();
                norvoTia.sdGeometry.Point2D loopStart = walls[i].line.Start;
                norvoTia.sdGeometry.Point2D currentPoint = loopStart;
                norvoTia.sdGeometry.BooleanOperation.Wall wall = walls[i];
                norvoTia.sdGeometry.Point2D p = new norvoTia.sdGeometry.Point2D();
                p = loopStart;
                loopPoints.Add(p);
                p = walls[i].line.End;
                currentPoint = p;
                wall = walls[i];
                wall.explorer = true;
                do
                {
                    // The loop closes when the walk returns to its first point through a different
                    // wall. The closing point is not appended again, so a square yields four
                    // points.
                    if (loopStart.Equal(p) && wall != walls[i])
                    {
                        loops.Add(loopPoints);
                        break;
                    }
                    // A walk that reaches 100 points is abandoned without recording a loop, which
                    // bounds a walk that never returns to its start.
                    if (loopPoints.Count == 100)
                    {
                        break;
                    }
                    loopPoints.Add(p);
                    // StepToNextWall updates p and wall through ref and returns false at a dead
                    // end, which ends the walk without recording a loop.
                    currentPoint = p;
                } while (this.StepToNextWall(currentPoint, wall, walls, ref p, ref wall));
            }
            return loops;
        }

        /// <summary>
        /// 返回与Wall相连的墙
        /// </summary>
        /// <param name="pt"></param>
        /// <param name="sourceWall"></param>
        /// <param name="walls"></param>
        /// <param name="nextPt"></param>
        /// <param name="nextWall"></param>
        /// <returns></returns>
        public bool StepToNextWall(norvoTia.sdGeometry.Point2D pt, norvoTia.sdGeometry.BooleanOperation.Wall sourceWall, List<norvoTia.sdGeometry.BooleanOperation.Wall> walls, ref norvoTia.sdGeometry.Point2D nextPt, ref norvoTia.sdGeometry.BooleanOperation.Wall nextWall)
        {
            // Candidates are unexplored walls, other than sourceWall, that have an endpoint
            // matching pt under EqualEx.
            List<norvoTia.sdGeometry.BooleanOperation.Wall> candidates = new List<norvoTia.sdGeometry.BooleanOperation.Wall>();
            norvoTia.sdGeometry.Point2D connectPoint = new norvoTia.sdGeometry.Point2D(0, 0);
            for (int i = 0; i < walls.Count; i++)
            {
                if (!walls[i].explorer)
                {
                    if (walls[i] != sourceWall)
                    {
                        if (walls[i].IsConnect(pt, ref connectPoint))
                        {
                            candidates.Add(walls[i]);
                        }
                    }
                }
            }
            // With no candidates, nextPt and nextWall are left as passed in, and false is
            // returned.
            if (candidates.Count == 0)
            {
                return false;
            }
            if (candidates.Count == 1)
            {
                nextPt = candidates[0].GetAlternatePt(pt);
                nextWall = candidates[0];
                nextWall.explorer = true;
                return true;
            }
            //选择在下一下墙中最右的一个拐角
            norvoTia.sdGeometry.Point2D nextPt2 = sourceWall.GetAlternatePt(pt);
            norvoTia.sdGeometry.sdMatrix x = new norvoTia.sdGeometry.sdMatrix();
            norvoTia.sdGeometry.Point3D A = new norvoTia.sdGeometry.Point3D(nextPt2) - new norvoTia.sdGeometry.Point3D(pt);
            norvoTia.sdGeometry.sdMath.GetMatrixAx(new norvoTia.sdGeometry.Point3D(0, 0, 1.0), A, x);
            x = x.Inverse();
            nextPt2 = candidates[0].GetAlternatePt(pt);
            nextPt = nextPt2;
            norvoTia.sdGeometry.Point3D A2 = new norvoTia.sdGeometry.Point3D(nextPt2) - new norvoTia.sdGeometry.Point3D(pt);
            x.TransFormPts(ref A2);
            double angle = norvoTia.sdGeometry.sdMath.FindAngle(A2);
            nextWall = candidates[0];
            double minAngle = angle;
            // The smallest angle wins; on a tie, the earlier candidate in list order is kept,
            // since the comparison is strict.
            for (int i = 1; i < candidates.Count; i++)
            {
                nextPt2 = candidates[i].GetAlternatePt(pt);
                A2 = new norvoTia.sdGeometry.Point3D(nextPt2) - new norvoTia.sdGeometry.Point3D(pt);
                x.TransFormPts(ref A2);
                angle = norvoTia.sdGeometry.sdMath.FindAngle(A2);
                if (angle < minAngle)
                {
                    minAngle = angle;
                    nextWall = candidates[i];
                    nextPt = candidates[i].GetAlternatePt(pt);
                }
            }
            // Marking the chosen wall explored keeps later steps of the same walk from reusing it.
            nextWall.explorer = true;
            return true;
        }

        /// <summary>
        /// 判断点上是否有多于一面未遍历的相连墙
        /// </summary>
        /// <param name="pt"></param>
        /// <param name="sourceWall"></param>
        /// <param name="walls"></param>
        /// <returns></returns>
        public bool HasBranch(norvoTia.sdGeometry.Point2D pt, norvoTia.sdGeometry.BooleanOperation.Wall sourceWall, List<norvoTia.sdGeometry.BooleanOperation.Wall> walls)
        {
            List<norvoTia.sdGeometry.BooleanOperation.Wall> connectedWalls = new List<norvoTia.sdGeometry.BooleanOperation.Wall>();
            norvoTia.sdGeometry.Point2D connectPoint = new norvoTia.sdGeometry.Point2D(0, 0);
            for (int i = 0; i < walls.Count; i++)
            {
                if (!walls[i].explorer)
                {
                    if (walls[i] != sourceWall)
                    {
                        if (walls[i].IsConnect(pt, ref connectPoint))
                        {
                            connectedWalls.Add(walls[i]);
                        }
                    }
                }
            }
            // Applies the same filter as StepToNextWall and returns true only for two or more
            // unexplored walls at pt, so a single continuation is not a branch.
            return connectedWalls.Count > 1;
        }
        /// <summary>
        /// Accepts positions strictly between 0 and 1, plus those within 0.0001 of either end:
        /// -0.00005 and 1.00005 pass, while 1.001 and -0.01 fail.
        /// </summary>
        public bool IsWithinSegment(double pos)
        {
            double tolerance = 0.0001;
            return (pos > 0 && pos < 1) || Math.Abs(pos - 0) < tolerance || Math.Abs(pos - 1) < tolerance;
        }
        #endregion
    }

}
