/*
 * Cuts the client outlines out of the boss outline in plan view and returns what is left of the
 * boss outline as chains of 3D points. Clipping3DLines flattens every outline to a clockwise 2D
 * polygon and subtracts each client in turn from the current set of pieces. It then keeps only the
 * piece edges that overlap a boss segment and gives their ends heights taken from that segment.
 * The edges are wrapped in WrapLine3D, whose Added flag is the state that FindLineLoop and the
 * recursive FindLine share to link touching edges into chains, using each edge at most once.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace norvoTia.sdGeometry
{
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    public class Clipping3DLine
    {
        /// <summary>
        /// LicenseManager validates the class through the named key provider once, before the type
        /// is first used; if validation fails, it throws and the type cannot be used.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static Clipping3DLine()
        {
            LicenseManager.Validate(typeof(Clipping3DLine));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Clipping3DLine()
        {
        }


        /// <summary>
        /// boss内の対象物のクリッピングを行う
        /// パスまたはパス群を配列にして返す。
        /// パス群の時は子供から親になる
        /// </summary>
        /// <param name="boss"></param>
        /// <param name="client"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<Point3DList> Clipping3DLines(Point3DList boss, List<Point3DList> client)
        {
            // When boss or client is empty, the else branch returns a one-element list holding
            // boss itself, unclipped.
            if (boss.Count > 0 && client.Count > 0)
            {
                Polygons a = new Polygons();
                Polygon ball = new Polygon();

                for (int i = 0; i < boss.Count; i++)
                {
                    ball.Add(boss[i].To2D);
                }
                a.Add(ball.GetClockWise());

                for (int j = 0; j < client.Count; j++)
                {
                    Polygon c1 = new Polygon();
                    for (int ii = 0; ii < client[j].Count; ii++)
                    {
                        c1.Add(client[j][ii].To2D);
                    }

                    c1 = c1.GetClockWise();

                    // b1 records that a piece was dropped; without it, a client that removes every
                    // piece would leave c empty and the old pieces would be kept.
                    bool b1 = false;
                    Polygons c = new Polygons();
                    for (int k = 0; k < a.Count; k++)
                    {
                        // Each current piece is cut by the client and any pieces that remain
                        // replace it; when nothing remains, the piece is kept if IsContain reports
                        // anything but OUT, and dropped otherwise.
                        Polygons i2 = a[k].Subtract(c1);
                        //内部にある、クローズ曲線ならば、穴を作る
                        if (i2.Count > 0)
                        {
                            c.AddRange(i2);
                        }
                        else
                        {
                            if (c1.IsContain(a[k]) != PolygonContainSts.OUT)
                            {
                                c.Add(a[k]);
                            }
                            else
                            {
                                b1 = true;
                            }
                        }
                    }

                    if (c.Count > 0 || b1)
                    {
                        a.Clear();
                        a.AddRange(c);
                    }
                }


                for (int jj = 0; jj < a.Count; jj++)
                {
                    a[jj].RemoveStraightRedundantPts();
                    a[jj] = a[jj].GetClockWise();
                }

                #region 部分的に2次元の外部補完を行っているので、
                // 2次元の交差部分の高さを前後の補完から求める

                List<Line3D> astr = new List<Line3D>();

                // Only consecutive boss points are paired, so the segment from the last point back
                // to the first is not visited. grad is the rise per unit of plan distance: boss[i]
                // at z 0 and boss[i+1] 10 away in plan at z 5 give grad 0.5. On a level segment
                // grad stays 1 and is not used.
                for (int i = 0; i < boss.Count - 1; i++)
                {
                    double lenZ = 0;
                    lenZ = boss[i + 1].z - boss[i].z;
                    double grad = 1;
                    if (lenZ != 0)
                    {
                        grad = lenZ / boss[i].Distance2D(boss[i + 1]);
                    }
                    Line2D bln = new Line2D(boss[i], boss[i + 1]);
                    for (int k = 0; k < a.Count; k++)
                    {
                        for (int l = 0; l < a[k].profile.Count; l++)
                        {
                            Line2D ln = new Line2D(a[k].profile[l], a[k].profile[(l + 1) % a[k].profile.Count]);

                            // An edge counts only when it overlaps the boss segment within 1e-07,
                            // so cut edges that do not lie on the boss outline produce no 3D line.
                            if (bln.IsLineOverlap(ln, 1e-07, true) == true)
                            {
                                if (lenZ == 0)
                                {
                                    Line3D dln = new Line3D(new Point3D(a[k].profile[l], boss[i].z),
                                                            new Point3D(a[k].profile[(l + 1) % a[k].profile.Count], boss[i].z));
                                    astr.Add(dln);
                                }
                                else
                                {
                                    // Heights grow from boss[i] with plan distance: with grad 0.5
                                    // and boss[i].z 0, an edge end 4 away gets h 2.
                                    double di1 = a[k].profile[l].Distance(boss[i].To2D);
                                    double z1 = grad;
                                    double h1 = z1 * di1 + boss[i].z;

                                    double di2 = a[k].profile[(l + 1) % a[k].profile.Count].Distance(boss[i].To2D);
            
                                    double h2 = z1 * di2 + boss[i].z;

                                    Line3D dln = new Line3D(new Point3D(a[k].profile[l],h1),
                                                            new Point3D(a[k].profile[(l + 1) % a[k].profile.Count], h2));
                                    astr.Add(dln);
                                }
                            }
                        }
                    }
                }
                #endregion
                //得られた線を整理してパスポイントを配列にして格納した二次元配列を返す
                List < WrapLine3D > wrapLines = new List<WrapLine3D>();
                for (int i = 0; i < astr.Count; i++)
                {
                    wrapLines.Add(new WrapLine3D(astr[i]));
                }

                // Edges whose ends meet within 0.0001 are joined, and the joined chains are
                // returned rather than single edges.
                List<Point3DList> lns = FindLineLoop(wrapLines, 0.0001);

                return lns;
            }
            else
            {
                List<Point3DList> list = new List<Point3DList>();
                list.Add(boss);
                return list;
            }
        }
        /// <summary>
        /// Each unused edge seeds a chain. The chain is grown from the edge's Start into pts and
        /// from its End into pts2, then pts is reversed and pts2 appended, so the points run in one
        /// direction. Edges AB, BC, DA give D, A, B, C. A ring AB, BC, CA gives B, C, A, B, whose
        /// first and last points are equal. Flags are never reset, so a second call on the same
        /// list returns an empty list.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<Point3DList> FindLineLoop(List<WrapLine3D> wrap, double tol)
        {
            List<Point3DList> gr = new List<Point3DList>();
            for (int i = 0; i < wrap.Count; i++)
            {
                if (wrap[i].Added == false)
                {
                    wrap[i].Added = true;
                    Point3DList pts = new Point3DList();
                    Point3DList pts2 = new Point3DList();
                    pts.Add(wrap[i].ln.Start);
                    pts2.Add(wrap[i].ln.End);
                    FindLine(wrap, wrap[i].ln.Start, pts, tol);
                    FindLine(wrap, wrap[i].ln.End, pts2, tol);
                    pts.Reverse();
                    pts.AddRange(pts2);
                    gr.Add(pts);
                }
            }

            return gr;
        }

        /// <summary>
        /// Takes the first unused edge, in list order, with an end within tol of pt, marks it,
        /// appends its other end and continues from there recursively. Where several edges meet,
        /// only the first is followed, and the recursion is as deep as the run. Returns true when
        /// at least one edge was added.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool FindLine(List<WrapLine3D> allLines, Point3D pt, Point3DList collected, double tol)
        {
            for (int i = 0; i < allLines.Count; i++)
            {
                if (allLines[i].Added == false)
                {
                    Point3D p0 = allLines[i].ln.Start;
                    if (p0.Equal(pt, tol))
                    {
                        allLines[i].Added = true;
                        collected.Add(allLines[i].ln.End);
                        FindLine(allLines, allLines[i].ln.End, collected, tol);
                        return true;
                    }
                    else if (allLines[i].ln.End.Equal(pt, tol))
                    {
                        allLines[i].Added = true;
                        collected.Add(allLines[i].ln.Start);
                        FindLine(allLines, allLines[i].ln.Start, collected, tol);
                        return true;
                    }
                }
            }
            return false;
        }
    }
    /// <summary>
    /// Pairs a Line3D with the Added flag that FindLineLoop and FindLine set once the line has
    /// joined a chain; a new instance starts with Added false.
    /// </summary>
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    public class WrapLine3D
    {
        public bool Added;
        public Line3D ln;

        [MethodImpl(MethodImplOptions.NoInlining)]
        static WrapLine3D()
        {
            LicenseManager.Validate(typeof(WrapLine3D));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public WrapLine3D(Line3D l)
        {
            ln = l;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ToString()
        {
            return ln.ToString();
        }
    }
}
