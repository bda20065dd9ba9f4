/*
 * Builds polyhedral solids of revolution into this solid's Vertices, Edges and Faces lists.
 * RevolveProfile and BuildRationalRevolve share one layout. The profile is reversed, its two end
 * points become pole vertices 0 and 1, and each rotation ring adds only its interior points, so
 * for a profile of n points the k-th interior point of ring r sits at index r*(n-2)+k+1. Edges are
 * appended in a fixed order (meridians ring by ring, then latitude rings level by level, then any
 * extra edges), which lets faces find them by formula. Each builder gives every face a display
 * face and ends with RebuildTriangles. BuildArcPie passes an arc profile to BuildRationalRevolve,
 * while BuildRingSolid builds a cone directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Solids.Csg;
using ConeSolids;
using CylinderSolids;

namespace norvoTia.Objects.Solid
{
    using Mathematics.RationalNumbers;
    using sdGeometry;

    /// <seealso cref="T:norvoTia.Objects.sdBase"/>
    /// <summary>
    /// SolidディメンジョンのBaseクラス
    /// </summary>
    public partial class sd3dSolid : sdBase
    {
        /// <summary>
        /// Revolves profile about the line through axisOrigin along axisDirection, using rational
        /// points. Vertices, Edges and Faces must be empty on entry, because every index below
        /// counts from the first pole added here. The profile's end points must lie on the axis,
        /// since each is stored once, unrotated, as a pole. A sweep of exactly 360 closes the
        /// surface with wrap-around faces. Any other sweep leaves an open wedge, which is closed by
        /// two cap faces and an edge along the axis.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void RevolveProfile(int profileDivisions, int divisions, Point3DList profile, Point3D axisOrigin, Point3D axisDirection, double sweepAngle)
        {

            // 回転軸まわりの頂点は、回転軸の上に乗っていなければならない。

            Point3DRatList points = new Point3DRatList();
            // This reversed copy replaces points below, so the last profile point becomes pole 0
            // and the first becomes pole 1.
            Point3DRatList reversed = new Point3DRatList();
            int idx;
            for (idx = 0; idx < profile.Count; idx++)
            {
                // Profile points become Point3DRat so that the rotations below run through
                // sdMatrixRat.
                points.Add(new Point3DRat(profile[idx]));
            }
            for (idx = points.Count - 1; idx >= 0; idx--)
            {
                reversed.Add(points[idx]);
            }

            points.Clear();

            points.AddRange(reversed);

            double sweep = sweepAngle;
            // A full turn spaces divisions rings evenly with none at 360, because ring 0 already
            // stands there. A partial sweep needs both of its ends as rings, so it divides by
            // divisions-1. For example, sweep 90 with divisions 4 gives 30 degrees and rings at 0,
            // 30, 60 and 90.
            double stepAngle = (double)(sweep) / divisions;
            if (sweep != 360) { stepAngle = (double)(sweep) / (divisions - 1); }

            // SetIdentity runs before each use, so the matrix itself never compounds; only the
            // points accumulate rotation.
            sdMatrixRat matrix = new sdMatrixRat();


            sd3dVertex vertex;
            sd3dEdge edge;
            int seg;

            sd3dFace firstFace;
            sd3dFace secondFace;
            sd3dEdge axisEdge;
            sd3dFace upperFace;
            sd3dFace lowerFace;
            Point3DRat startNormal;
            Point3DRat endNormal;
            int k;
            int ring;
            DisplayFaceCsRat displayFace;
            int vertexCount;




            // Poles come from the unrotated profile. Rotation leaves points on the axis in place,
            // so one vertex per pole serves every ring.
            vertex = new sd3dVertex(new Point3DRat(points[0].To3D), this);
            Vertices.Add(vertex);
            vertex = new sd3dVertex(new Point3DRat(points[points.Count - 1].To3D), this);
            Vertices.Add(vertex);
            // Rotations accumulate because TransFormPts rewrites points in place. Each pass turns
            // the previous ring by one more stepAngle, and ring 0 is the profile itself.
            for (ring = 0; ring < (divisions); ring++)
            {
                if (ring != 0)
                {
                    matrix.SetIdentity();
                    matrix.Rotate(new Point3D(axisOrigin), new Point3D(axisOrigin + axisDirection), stepAngle);
                    matrix.TransFormPts(points, points.Count);
                }

                // Only interior points 1..n-2 become vertices, so the k-th point of ring r is at
                // r*(n-2)+k+1. With n = 5, ring 2 occupies indices 8, 9 and 10.
                for (k = 1; k < points.Count - 1; k++)
                {
                    vertex = new sd3dVertex(new Point3DRat(points[k]), this);
                    Vertices.Add(vertex);
                }



            }

            // ここからはArcの四分円のロジック
            int quarterStep = divisions / 4;
            // quarterStep spaces flagged meridians about a quarter turn apart. With fewer than
            // four divisions it would be 0 and the modulo below would divide by zero, so it
            // becomes 1.
            if (quarterStep == 0) { quarterStep = 1; }
            // Caps the flagged meridian rings at four. With divisions 10 and quarterStep 2, rings
            // 0, 2, 4 and 6 are flagged but ring 8 is not.
            int flaggedCount = 0;


            // Appends n-1 meridian edges per ring, from pole 0 through the interior points to pole
            // 1. Meridian j of ring r is therefore Edges[r*(n-1)+j], and the first divisions*(n-1)
            // entries are all meridians.
            for (ring = 0; ring < (divisions); ring++)
            {
                edge = new sd3dEdge(Vertices[0], Vertices[ring * (points.Count - 2) + 2]);
                Edges.Add(edge);
                if (ring % quarterStep == 0 && flaggedCount < 4) { edge.Flagged = true; } else { edge.Flagged = false; }

                for (seg = 1; seg < points.Count - 2; seg++)
                {
                    edge = new sd3dEdge(Vertices[ring * (points.Count - 2) + seg + 1], Vertices[ring * (points.Count - 2) + seg + 2]);
                    Edges.Add(edge);
                    if (ring % quarterStep == 0 && flaggedCount < 4) { edge.Flagged = true; } else { edge.Flagged = false; }
                }

                // Index ring*(n-2)+2+(n-3) is interior point k = n-2, the one next to pole 1.
                edge = new sd3dEdge(Vertices[ring * (points.Count - 2) + 2 + (points.Count - 3)], Vertices[1]);
                Edges.Add(edge);
                if (ring % quarterStep == 0 && flaggedCount < 4) { edge.Flagged = true; } else { edge.Flagged = false; }

                // The count rises only after the whole ring is built, so every edge of one
                // meridian gets the same flag.
                if (ring % quarterStep == 0 && flaggedCount < 4) { flaggedCount++; }


            }

            // ringStep flags about one latitude ring in five profile points. For example, n = 12
            // gives ringStep 2 and flags levels 1, 3, 5, 7 and 9.
            int ringStep = points.Count / 5;
            if (ringStep == 0) { ringStep = 1; }
            // Latitude edges join the same interior level on neighbouring rings, wrapping through
            // the modulo. Level l between rings r and r+1 lands at
            // Edges[divisions*(n-1)+divisions*l+r].
            for (int level = 0; level < points.Count - 2; level++)
            {
                for (seg = 0; seg < divisions; seg++)
                {
                    edge = new sd3dEdge(Vertices[seg * (points.Count - 2) + 2 + level], Vertices[(seg + 1) % divisions * (points.Count - 2) + 2 + level]);
                    Edges.Add(edge);
                    // Level 0 is never flagged. The level < n-2 test always holds inside this
                    // loop.
                    if ((level - 1) % ringStep == 0 && level > 0 && level < points.Count - 2)
                    { edge.Flagged = true; } else { edge.Flagged = false; }
                }
            }

            // For a full turn, the last ring links back to ring 0 through the modulo, so fans and
            // bands run over all divisions.
            if (sweep == 360)
            {

                // 球や円筒のように360度描く立体なら，Seamを設ける
                for (seg = 0; seg < (divisions); seg++)
                {
                    // Triangle fan around pole 0. Its loop runs pole 0, ring seg, next ring, back
                    // to pole 0, using meridian 0 of ring seg forward, the level-0 latitude edge
                    // forward and meridian 0 of the next ring backward.
                    firstFace = new sd3dFace();
                    firstFace.AddVertex(Vertices[0]);
                    firstFace.AddVertex(Vertices[seg * (points.Count - 2) + 2]);
                    firstFace.AddVertex(Vertices[(seg + 1) % divisions * (points.Count - 2) + 2]);
                    firstFace.AddEdge(Edges[seg * (points.Count - 1)], true);
                    firstFace.AddEdge(Edges[(divisions) * (points.Count - 1) + seg], true);
                    firstFace.AddEdge(Edges[(seg + 1) % divisions * (points.Count - 1)], false);
                    Faces.Add(firstFace);

                }

                for (seg = 0; seg < divisions; seg++)
                {
                    // The fan around pole 1 lists the next ring's last interior point before the
                    // current ring's, the reverse of the pole-0 fan. It uses the last meridians (j
                    // = n-2) and the level n-3 latitude edge.
                    secondFace = new sd3dFace();
                    secondFace.AddVertex(Vertices[1]);
                    secondFace.AddVertex(Vertices[(seg + 1) % divisions * (points.Count - 2) + points.Count - 1]);
                    secondFace.AddVertex(Vertices[seg * (points.Count - 2) + points.Count - 1]);

                    secondFace.AddEdge(Edges[(seg + 1) % divisions * (points.Count - 1) + points.Count - 2], false);
                    secondFace.AddEdge(Edges[(divisions) * (points.Count - 1) + (divisions) * (points.Count - 3) + seg], false);
                    secondFace.AddEdge(Edges[seg * (points.Count - 1) + points.Count - 2], true);


                    Faces.Add(secondFace);

                }

                // Each band between levels seg and seg+1 of two rings is split into two triangles
                // by a diagonal from (ring, seg) to (ring+1, seg+1). Diagonals are appended after
                // all meridian and latitude edges, which keeps the formula indices valid.
                for (seg = 0; seg < (points.Count) - 3; seg++)
                {
                    for (ring = 0; ring < (divisions); ring++)
                    {
                        edge = new sd3dEdge(Vertices[ring * (points.Count - 2) + 2 + seg], Vertices[(ring + 1) % divisions * (points.Count - 2) + 2 + seg + 1]);
                        Edges.Add(edge);

                        upperFace = new sd3dFace();
                        upperFace.AddVertex(Vertices[ring * (points.Count - 2) + 2 + seg]);
                        upperFace.AddVertex(Vertices[ring * (points.Count - 2) + 2 + seg + 1]);
                        upperFace.AddVertex(Vertices[(ring + 1) % divisions * (points.Count - 2) + 2 + seg + 1]);
                        // Meridian j = seg+1 is the edge between interior levels seg and seg+1,
                        // because j = 0 is the edge from pole 0.
                        upperFace.AddEdge(Edges[ring * (points.Count - 1) + seg + 1], true);
                        // The latitude edge on the upper level seg+1 sits at
                        // divisions*(n-1)+divisions*(seg+1)+ring.
                        upperFace.AddEdge(Edges[(divisions) * (points.Count - 1) + (divisions) * (seg + 1) + ring], true);
                        upperFace.AddEdge(edge, false);
                        Faces.Add(upperFace);

                        lowerFace = new sd3dFace();
                        lowerFace.AddVertex(Vertices[ring * (points.Count - 2) + 2 + seg]);
                        lowerFace.AddVertex(Vertices[(ring + 1) % divisions * (points.Count - 2) + 2 + seg + 1]);
                        lowerFace.AddVertex(Vertices[(ring + 1) % divisions * (points.Count - 2) + 2 + seg]);
                        // The same diagonal is used forward here, so the two triangles traverse
                        // their shared edge in opposite directions.
                        lowerFace.AddEdge(edge, true);
                        lowerFace.AddEdge(Edges[(ring + 1) % divisions * (points.Count - 1) + seg + 1], false);
                        lowerFace.AddEdge(Edges[(divisions) * (points.Count - 1) + (divisions) * (seg) + ring], false);

                        Faces.Add(lowerFace);


                    }
                }
            }
            else
            {

                // A partial sweep leaves the solid open along the axis. This edge joins the two
                // poles, borders both caps and sits at Edges[divisions*(n-1)+divisions*(n-2)],
                // right after the latitude edges.
                axisEdge = new sd3dEdge(Vertices[0], Vertices[1]);
                Edges.Add(axisEdge);
                // Only divisions-1 fans are built, because the last ring is the sweep's end and
                // does not connect back to ring 0.
                for (seg = 0; seg < divisions - 1; seg++)
                {
                    firstFace = new sd3dFace();
                    firstFace.AddVertex(Vertices[0]);
                    firstFace.AddVertex(Vertices[seg * (points.Count - 2) + 2]);
                    firstFace.AddVertex(Vertices[(seg + 1) % divisions * (points.Count - 2) + 2]);

                    firstFace.AddEdge(Edges[seg * (points.Count - 1)], true);
                    firstFace.AddEdge(Edges[(divisions) * (points.Count - 1) + seg], true);
                    firstFace.AddEdge(Edges[(seg + 1) % divisions * (points.Count - 1)], false);
                    Faces.Add(firstFace);



                }

                for (seg = 0; seg < divisions - 1; seg++)
                {

                    secondFace = new sd3dFace();
                    secondFace.AddVertex(Vertices[1]);
                    secondFace.AddVertex(Vertices[(seg + 1) % divisions * (points.Count - 2) + points.Count - 1]);
                    secondFace.AddVertex(Vertices[seg * (points.Count - 2) + points.Count - 1]);

                    secondFace.AddEdge(Edges[(seg + 1) % divisions * (points.Count - 1) + points.Count - 2], false);
                    secondFace.AddEdge(Edges[(divisions) * (points.Count - 1) + (divisions) * (points.Count - 3) + seg], false);
                    secondFace.AddEdge(Edges[seg * (points.Count - 1) + points.Count - 2], true);

                    Faces.Add(secondFace);



                }
                // Bands likewise stop at ring divisions-2, so no face spans the open gap. Their
                // diagonals are appended after axisEdge.
                for (seg = 0; seg < (points.Count) - 3; seg++)
                {
                    for (ring = 0; ring < (divisions - 1); ring++)
                    {
                        edge = new sd3dEdge(Vertices[ring * (points.Count - 2) + 2 + seg], Vertices[(ring + 1) % divisions * (points.Count - 2) + 2 + seg + 1]);
                        Edges.Add(edge);


                        firstFace = new sd3dFace();
                        firstFace.AddVertex(Vertices[ring * (points.Count - 2) + 2 + seg]);
                        firstFace.AddVertex(Vertices[ring * (points.Count - 2) + 2 + seg + 1]);
                        firstFace.AddVertex(Vertices[(ring + 1) % divisions * (points.Count - 2) + 2 + seg + 1]);


                        firstFace.AddEdge(Edges[ring * (points.Count - 1) + seg + 1], true);
                        firstFace.AddEdge(Edges[(divisions) * (points.Count - 1) + (divisions) * (seg + 1) + ring], true);

                        firstFace.AddEdge(edge, false);


                        Faces.Add(firstFace);

                        secondFace = new sd3dFace();
                        secondFace.AddVertex(Vertices[ring * (points.Count - 2) + 2 + seg]);
                        secondFace.AddVertex(Vertices[(ring + 1) % divisions * (points.Count - 2) + 2 + seg + 1]);
                        secondFace.AddVertex(Vertices[(ring + 1) % divisions * (points.Count - 2) + 2 + seg]);

                        secondFace.AddEdge(edge, true);
                        secondFace.AddEdge(Edges[(ring + 1) % divisions * (points.Count - 1) + seg + 1], false);
                        secondFace.AddEdge(Edges[(divisions) * (points.Count - 1) + (divisions) * (seg) + ring], false);

                        Faces.Add(secondFace);


                    }
                }


                // The start cap's plane is set from +Z directly, and the end cap's from -Z turned
                // by the sweep below.
                startNormal = new Point3DRat(0, 0, 1);
                endNormal = new Point3DRat(0, 0, -1);

                seg = 0;
                // The start cap lies on ring 0 and lists pole 1, then ring 0's interior points
                // from last to first, then pole 0. Its boundary is ring 0's n-1 meridians, each
                // used backward, closed by the axis edge used forward.
                firstFace = new sd3dFace();
                firstFace.AddVertex(Vertices[1]);
                for (idx = points.Count - 2; idx >= 1; idx--)
                {
                    firstFace.AddVertex(Vertices[(seg) * (points.Count - 2) + idx + 1]);
                }


                // Pole 0 closes the loop, so the cap has n vertices and n edges, counting the axis
                // edge.
                firstFace.AddVertex(Vertices[0]);

                for (idx = 0; idx < points.Count - 1; idx++)
                {
                    firstFace.AddEdge(Edges[idx], false);
                }
                firstFace.AddEdge(axisEdge, true);



                Faces.Add(firstFace);


                // The cap takes its plane from the given normal instead of UpdateNormal. The
                // display loop below skips UpdateNormal for the last two faces so that this plane
                // is kept.
                firstFace.CalculatePlaneFromNormal(startNormal);
                firstFace.BuildCoordinateSystem();

                // The end cap lies on the last ring, divisions-1, and lists pole 0 to pole 1, the
                // reverse of the start cap. It uses that ring's meridians forward and the axis
                // edge backward.
                seg = divisions - 1;
                secondFace = new sd3dFace();
                secondFace.AddVertex(Vertices[0]);
                for (idx = 1; idx < points.Count - 1; idx++)
                {
                    secondFace.AddVertex(Vertices[(seg) * (points.Count - 2) + idx + 1]);
                }
                secondFace.AddVertex(Vertices[1]);
                for (idx = 0; idx <= points.Count - 2; idx++)
                {
                    // Edges[(n-1)*seg] through Edges[(n-1)*seg+n-2] are exactly the n-1 meridians
                    // of ring seg.
                    secondFace.AddEdge(Edges[idx + (points.Count - 1) * (seg)], true);
                }
                secondFace.AddEdge(axisEdge, false);
                Faces.Add(secondFace);



                // The end normal is -Z turned by the full sweep about the axis direction, taken
                // through the origin since a normal is a direction and not a point.
                matrix.SetIdentity();
                matrix.Rotate(new Point3D(0, 0, 0), new Point3D(axisDirection), sweep);
                matrix.TransFormPts(ref endNormal);
                secondFace.CalculatePlaneFromNormal(endNormal);
                secondFace.BuildCoordinateSystem();





            }





            // displayface
            for (idx = 0; idx < Faces.Count; idx++)
            {
                // For a full turn, every face gets its normal from its vertices.
                if (sweep == 360)
                {
                    Faces[idx].UpdateNormal();

                }
                else
                {
                    // The two caps are the last faces added, so the test idx < Faces.Count-2
                    // leaves their preset planes untouched.
                    if (idx < Faces.Count - 2)
                    {
                        Faces[idx].UpdateNormal();

                    }
                }

                // Each face gets one DisplayFaceCsRat holding its vertices, added through
                // AddVertexOnce in face order, with the face's EdgePointers2 entries appended.
                Faces[idx].OwnerSolid = this;
                displayFace = new DisplayFaceCsRat();
                Faces[idx].DisplayFaceList.Add(displayFace);


                // ここからDisplayFaceでの作業になる
                vertexCount = Faces[idx].VertexList.Count;
                for (ring = 0; ring < vertexCount; ring++)
                {
                    displayFace.AddVertexOnce(Faces[idx].VertexList[ring]);
                }
                displayFace.EdgePointers.AddRange(Faces[idx].EdgePointers2);

            }
            // Triangles are rebuilt only once all faces and display faces exist.
            RebuildTriangles();
        }


        /// <summary>
        /// Rounds each coordinate to roundDigits decimal places with Math.Round, which rounds ties
        /// to even by default, so the rational vertices built from it get short decimal values.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        Point3D RoundPoint(Point3D point)
        {
            return new Point3D(System.Math.Round(point.x, roundDigits), System.Math.Round(point.y, roundDigits), System.Math.Round(point.z, roundDigits));
        }

        /// <summary>
        /// Does a full 360 revolve of profile about the Y axis through the origin in divisions
        /// equal steps. Rotation runs in doubles, while vertices are rounded rationals. It uses the
        /// same index layout and empty-list precondition as RevolveProfile. Unlike it, a band stays
        /// a single quad when its four corners are exactly coplanar, and no caps or axis edge are
        /// built.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void BuildRationalRevolve(double radius, int arcDivisions, int divisions, Point3DList profile)
        {
            int idx;
            Point3DList points = new Point3DList();
            for (idx = 0; idx < profile.Count; idx++)
            {
                points.Add(new Point3D(profile[idx]));
            }

            Point3DList reversed = new Point3DList();
            sdMatrix matrix = new sdMatrix();
            Point3D axis = new Point3D(0, 0, 0);
            Point3D origin = new Point3D(0, 0, 0);
            sd3dVertex vertex;


            double stepAngle;
            double sweep = 360;
            for (idx = points.Count - 1; idx >= 0; idx--)
            {
                reversed.Add(points[idx]);
            }

            points.Clear();

            points.AddRange(reversed);
            // The direction (0,1,0) is passed to Rotate together with origin, so the rotation line
            // is the Y axis.
            axis.x = 0;
            axis.y = 1;
            axis.z = 0;




            // With no partial case, the step is 360/divisions; 12 divisions gives 30 degrees per
            // ring.
            stepAngle = sweep / divisions;
            // Poles are rounded the same way as the ring points before becoming rational vertices.
            Point3D rounded = RoundPoint(points[0]);
            vertex = new sd3dVertex(rounded.To3DRat, this);
            Vertices.Add(vertex);
            rounded = RoundPoint(points[points.Count - 1]);
            vertex = new sd3dVertex(rounded.To3DRat, this);
            Vertices.Add(vertex);

            for (int ring = 0; ring < divisions; ring++)
            {
                // points stay unrounded while rotating, and rounding applies only to each vertex's
                // copy, so rounding error does not feed into the next ring.
                if (ring != 0)
                {
                    matrix.SetIdentity();
                    matrix.Rotate(axis, origin, stepAngle);
                    matrix.TransFormPts(points, points.Count);
                }

                for (idx = 1; idx < points.Count - 1; idx++)
                {
                    rounded = RoundPoint(points[idx]);
                    vertex = new sd3dVertex(rounded.To3DRat, this);
                    Vertices.Add(vertex);

                }
            }

            // Same quarter-turn flag spacing as in RevolveProfile, with 1 for fewer than four
            // divisions so the modulo stays defined.
            int quarterStep = divisions / 4;
            if (quarterStep == 0)
            {
                quarterStep = 1;
            }

            int flaggedCount = 0;


            // Meridian edges follow the RevolveProfile layout, Edges[r*(n-1)+j], and at most four
            // meridian rings are flagged.
            for (int ring = 0; ring < divisions; ring++)
            {
                sd3dEdge edge = new sd3dEdge(Vertices[0], Vertices[ring * (points.Count - 2) + 2]);
                Edges.Add(edge);
                if (ring % quarterStep == 0 && flaggedCount < 4) { edge.Flagged = true; } else { edge.Flagged = false; }

                for (idx = 1; idx < points.Count - 2; idx++)
                {
                    edge = new sd3dEdge(Vertices[ring * (points.Count - 2) + idx + 1], Vertices[ring * (points.Count - 2) + idx + 2]);
                    Edges.Add(edge);
                    if (ring % quarterStep == 0 && flaggedCount < 4) { edge.Flagged = true; } else { edge.Flagged = false; }
                }
                edge = new sd3dEdge(Vertices[ring * (points.Count - 2) + 2 + (points.Count - 3)], Vertices[1]);
                Edges.Add(edge);
                if (ring % quarterStep == 0 && flaggedCount < 4) { edge.Flagged = true; } else { edge.Flagged = false; }


                if (ring % quarterStep == 0 && flaggedCount < 4) { flaggedCount++; }

            }

            // Latitude edges are Edges[divisions*(n-1)+divisions*l+r], flagged on the same
            // ringStep rule.
            int ringStep = points.Count / 5;
            if (ringStep == 0)
            {
                ringStep = 1;
            }

            for (int level = 0; level < points.Count - 2; level++)
            {
                for (idx = 0; idx < divisions; idx++)
                {
                    sd3dEdge edge = new sd3dEdge(Vertices[idx * (points.Count - 2) + 2 + level], Vertices[(idx + 1) % divisions * (points.Count - 2) + 2 + level]);
                    Edges.Add(edge);
                    if ((level - 1) % ringStep == 0 && level > 0 && level < points.Count - 2) { edge.Flagged = true; } else { edge.Flagged = false; }

                }
            }
            // Pole fans use the same vertex and edge formulas as the full-turn case of
            // RevolveProfile.
            for (idx = 0; idx < divisions; idx++)
            {
                sd3dFace firstFace = new sd3dFace();
                firstFace.AddVertex(Vertices[0]);
                firstFace.AddVertex(Vertices[idx * (points.Count - 2) + 2]);
                firstFace.AddVertex(Vertices[(idx + 1) % divisions * (points.Count - 2) + 2]);

                firstFace.AddEdge(Edges[idx * (points.Count - 1)], true);
                firstFace.AddEdge(Edges[(divisions) * (points.Count - 1) + idx], true);
                firstFace.AddEdge(Edges[(idx + 1) % divisions * (points.Count - 1)], false);

                Faces.Add(firstFace);

            }
            for (idx = 0; idx < divisions; idx++)
            {
                sd3dFace secondFace = new sd3dFace();
                secondFace.AddVertex(Vertices[1]);
                secondFace.AddVertex(Vertices[(idx + 1) % divisions * (points.Count - 2) + points.Count - 1]);
                secondFace.AddVertex(Vertices[idx * (points.Count - 2) + points.Count - 1]);
                secondFace.AddEdge(Edges[(idx + 1) % divisions * (points.Count - 1) + points.Count - 2], false);
                secondFace.AddEdge(Edges[(divisions) * (points.Count - 1) + (divisions) * (points.Count - 3) + idx], false);
                secondFace.AddEdge(Edges[idx * (points.Count - 1) + points.Count - 2], true);


                Faces.Add(secondFace);

            }
            // This sets normals for the 2*divisions fan faces only. Band faces below update their
            // own as they are added.
            for (int faceIndex = 0; faceIndex < Faces.Count; faceIndex++)
            {
                Faces[faceIndex].UpdateNormal();
            }
            for (int level = 0; level < points.Count - 3; level++)
            {
                for (idx = 0; idx < divisions; idx++)
                {
                    // Band corners in loop order: (r,l), (r,l+1), (r+1,l+1), (r+1,l).
                    List<sd3dVertex> quad = new List<sd3dVertex>();
                    quad.Add(Vertices[idx * (points.Count - 2) + 2 + level]);
                    quad.Add(Vertices[idx * (points.Count - 2) + 2 + level + 1]);
                    quad.Add(Vertices[(idx + 1) % divisions * (points.Count - 2) + 2 + level + 1]);
                    quad.Add(Vertices[(idx + 1) % divisions * (points.Count - 2) + 2 + level]);
                    sdPlaneRat plane = new sdPlaneRat();
                    plane.Set(quad[0].rationalPoint, quad[1].rationalPoint, quad[2].rationalPoint);
                    // The fourth corner's distance from the plane through the first three is a
                    // Rational compared with zero. There is no tolerance, so only exact
                    // coplanarity keeps the quad whole.
                    Rational dist = plane.PointDistanceFromNonnormalizePlane(quad[3].rationalPoint);
                    if (dist == 0)
                    {
                        sd3dFace firstFace = new sd3dFace();
                        firstFace.AddVertex(quad[0]);
                        firstFace.AddVertex(quad[1]);
                        firstFace.AddVertex(quad[2]);
                        firstFace.AddVertex(quad[3]);
                        // Quad boundary: ring r's meridian forward, the upper latitude edge
                        // forward, ring r+1's meridian backward and the lower latitude edge
                        // backward.
                        firstFace.AddEdge(Edges[idx * (points.Count - 1) + level + 1], true);
                        firstFace.AddEdge(Edges[(divisions) * (points.Count - 1) + (divisions) * (level + 1) + idx], true);
                        firstFace.AddEdge(Edges[(idx + 1) % divisions * (points.Count - 1) + level + 1], false);
                        firstFace.AddEdge(Edges[(divisions) * (points.Count - 1) + (divisions) * level + idx], false);

                        Faces.Add(firstFace);
                        firstFace.UpdateNormal();

                    }
                    else
                    {
                        // Seamとなるedgeを裏で張る
                        sd3dEdge edge = new sd3dEdge(Vertices[idx * (points.Count - 2) + 2 + level], Vertices[(idx + 1) % divisions * (points.Count - 2) + 2 + level + 1]);
                        // For a non-planar band, the diagonal from (r,l) to (r+1,l+1) is appended
                        // after all formula-indexed edges. The two triangles traverse it in
                        // opposite directions.
                        Edges.Add(edge);
                        sd3dFace firstFace = new sd3dFace();
                        firstFace.AddVertex(quad[0]);
                        firstFace.AddVertex(quad[1]);
                        firstFace.AddVertex(quad[2]);
                        firstFace.AddEdge(Edges[idx * (points.Count - 1) + level + 1], true);
                        firstFace.AddEdge(Edges[(divisions) * (points.Count - 1) + (divisions) * (level + 1) + idx], true);
                        firstFace.AddEdge(edge, false);

                        Faces.Add(firstFace);
                        firstFace.UpdateNormal();
                        sd3dFace secondFace = new sd3dFace();
                        secondFace.AddVertex(quad[0]);
                        secondFace.AddVertex(quad[2]);
                        secondFace.AddVertex(quad[3]);

                        secondFace.AddEdge(edge, true);
                        secondFace.AddEdge(Edges[(idx + 1) % divisions * (points.Count - 1) + level + 1], false);
                        secondFace.AddEdge(Edges[(divisions) * (points.Count - 1) + (divisions) * level + idx], false);
                        Faces.Add(secondFace);
                        secondFace.UpdateNormal();
                    }
                }
            }
            // Each face gets one display face with its vertices and EdgePointers2 entries, as in
            // RevolveProfile.
            for (int faceIndex = 0; faceIndex < Faces.Count; faceIndex++)
            {
                Faces[faceIndex].OwnerSolid = this;

                DisplayFaceCsRat displayFace = new DisplayFaceCsRat();
                Faces[faceIndex].DisplayFaceList.Add(displayFace);
                int vertexCount = Faces[faceIndex].VertexList.Count;
                for (idx = 0; idx < vertexCount; idx++)
                {
                    displayFace.AddVertexOnce(Faces[faceIndex].VertexList[idx]);
                }
                displayFace.EdgePointers.AddRange(Faces[faceIndex].EdgePointers2);

            }

            // Triangles are rebuilt only after every face has its display face.
            RebuildTriangles();



            // VertexList, which is separate from Vertices, is reset to a single origin point once
            // the mesh exists.
            VertexList.Clear();
            VertexList.Add(new Point3D(0, 0, 0));

        }


        /// <summary>
        /// Revolves the points that sdMath.GenerateArcPie returns for the 90 to 270 range, at this
        /// radius and arcDivisions, through BuildRationalRevolve with divisions steps about the Y
        /// axis. With record set, AuxiliaryData first gets a new SolidNode whose Leaf is a
        /// ConeSolid built from the same three values. It always returns true.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal bool BuildArcPie(double radius, int arcDivisions, int divisions, bool record)
        {
            if (record)
            {
                AuxiliaryData = new SolidNode();
                AuxiliaryData.Leaf = new ConeSolid(radius, arcDivisions, divisions);
            }
            Point3DList pointL = sdMath.GenerateArcPie(90, 270, radius, arcDivisions, new Point3D(0, 0, 0));
            BuildRationalRevolve(radius, arcDivisions, divisions, pointL);
            return true;
        }

        /// <summary>
        /// Generate a cone with base(0,0,0)
        /// </summary>
        /// <param name="radius">底面の半径</param>
        /// <param name="height">高さ</param>
        /// <param name="divisions">底面の分割数</param>
        /// <param name="record"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal bool BuildRingSolid(double radius, double height, int divisions, bool record)
        {
            // With record set, AuxiliaryData is replaced by a new SolidNode whose Leaf is a
            // CylinderSolid built from radius, height and divisions.
            if (record)
            {
                AuxiliaryData = new SolidNode();
                AuxiliaryData.Leaf = new CylinderSolid(radius, height, divisions);
            }

            double sweep = 360;
            // Rim points are spaced 360/divisions apart; 8 divisions gives 45 degrees.
            double stepAngle = sweep / divisions;
            sdMatrixRat matrix = new sdMatrixRat();
            Point3DRat rimPoint = new Point3DRat(radius, 0, 0);
            // The apex (0,0,height) is added first. The formulas below treat it as Vertices[0] and
            // rim point i as Vertices[i+1].
            sd3dVertex vertex = new sd3dVertex(new
            Point3DRat(0, 0, height), this);
            Point3D axis = new Point3D(0, 0, 0);
            Point3D origin = new Point3D(0, 0, 0);
            AddVertex(vertex);

            // Z軸周りの円周上の点を生成
            axis.x = 0;
            axis.y = 0;
            axis.z = 1;
            Point3DList rimPoints = new Point3DList();
            Point3D point;
            // The rim point is rotated in place about the Z axis on each pass after the first, so
            // rim point h lies h*stepAngle from (radius,0,0).
            for (int h = 0; h < divisions; h++)
            {
                if (h != 0)
                {
                    matrix.SetIdentity();
                    matrix.Rotate(axis, origin, stepAngle);
                    matrix.TransFormPts(ref rimPoint);
                }
                point = rimPoint.To3D;
                rimPoints.Add(point);
            }
            for (int g = 0; g < rimPoints.Count; g++)
            {

                rimPoint = rimPoints[g].To3DRat;
                // Each coordinate is rounded to 6 decimal places with Rational.RoundEx, so the rim
                // vertices carry short rational values.
                rimPoint = new Point3DRat(Rational.RoundEx(rimPoint.x, 6), Rational.RoundEx(rimPoint.y, 6), Rational.RoundEx(rimPoint.z, 6));
                vertex = new sd3dVertex(rimPoint, this);
                AddVertex(vertex);

            }
            int quarterStep = divisions / 4;
            if (quarterStep == 0)
            {
                quarterStep = 1;
            }
            sd3dEdge edge = null;
            sd3dEdge ringEdge;
            // Side edges run from rim to apex and sit at Edges[idx]. They are flagged every
            // quarterStep with no cap on the count, so divisions 10 flags indices 0, 2, 4, 6 and
            // 8.
            for (int idx = 0; idx < divisions; idx++)
            {
                edge = new sd3dEdge(Vertices[idx + 1], Vertices[0]);
                Edges.Add(edge);


                if (idx % quarterStep == 0)
                {
                    edge.Flagged = true;
                }
                else
                {
                    edge.Flagged = false;
                }

            }
            for (int idx = 0; idx < divisions; idx++)
            {
                // Rim edges Edges[divisions+idx] join rim points idx and idx+1, with the last one
                // wrapping back to rim point 0.
                ringEdge = new sd3dEdge(Vertices[idx + 1], Vertices[(idx + 1) % divisions + 1]);
                Edges.Add(ringEdge);
                ringEdge.Flagged = true;
            }

            // The base face is Faces[0]. It lists all rim vertices in rotation order and uses
            // every rim edge forward.
            sd3dFace face = new sd3dFace();
            Faces.Add(face);
            for (int idx = 0; idx < divisions; idx++)
            {
                face.AddVertex(Vertices[idx + 1]);

                face.AddEdge(Edges[divisions + idx], true);
            }

            // Side triangles list the apex, the next rim point and then the current one. They use
            // each rim edge backward, opposite to the base, and use side edges idx+1 backward and
            // idx forward.
            for (int idx = 0; idx < divisions; idx++)
            {
                face = new sd3dFace();

                face.AddVertex(Vertices[0]);
                face.AddVertex(Vertices[(idx + 1) % divisions + 1]);
                face.AddVertex(Vertices[idx + 1]);

                face.AddEdge(Edges[(idx + 1) % divisions], false);
                face.AddEdge(Edges[(divisions) + idx], false);
                face.AddEdge(Edges[idx], true);

                Faces.Add(face);
            }
            for (int faceIndex = 0; faceIndex < Faces.Count; faceIndex++)
            {
                // Every face, base included, gets its normal from UpdateNormal before its display
                // face is built.
                Faces[faceIndex].UpdateNormal();
                Faces[faceIndex].OwnerSolid = this;

                // ここからDisplayFaceを生成する

                DisplayFaceCsRat displayFace = new DisplayFaceCsRat();
                Faces[faceIndex].DisplayFaceList.Add(displayFace);
                int vertexCount = Faces[faceIndex].VertexList.Count;
                for (int j = 0; j < vertexCount; j++)
                {
                    displayFace.AddVertexOnce(Faces[faceIndex].VertexList[j]);
                }
                displayFace.EdgePointers.AddRange(Faces[faceIndex].EdgePointers2);

            }
            // Triangles are rebuilt after all display faces exist.
            RebuildTriangles();

            // VertexList is reset to exactly two points, (0,0,0) and (0,height,0).
            VertexList.Clear();
            VertexList.Add(new Point3D(0, 0, 0));
            VertexList.Add(new Point3D(0, height, 0));
            return true;
        }
    }
}
