/*
 * Sweeps a 2D profile along a 3D path to build this solid's mesh, and holds the mesh upkeep the
 * sweep relies on. Both sweep builders place one copy of the profile at every path point, regroup
 * the copies into one rail of vertices per profile corner, and pass the rails to
 * BuildRevolvedTopology for the side faces. They then add a start cap and an end cap, attach
 * display faces, and finish with UpdateBounds and RebuildTriangles. The other methods renumber the
 * mesh, measure its bounds, retriangulate it, copy it to another solid and draw it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using System.Drawing;
using System.Security.Permissions;
using System.Runtime.CompilerServices;
using norvoTia.Interface;
using norvoTia.External;
using norvoTia.External.Rendering;
using norvoTia.MeshIndex;
using norvoTia.sdGeometry;
using norvoTia.Professional;
using Geometry2;
using Geometry.Topology;

namespace norvoTia.Objects.Solid
{
    public partial class sd3dSolid : sdBase, ILit, IShadingstatus, Drawing2.GouraudObject, IParallel
    {
        #region Extrusion Algorithms

        /// <summary>
        /// The caller needs at least two path points and three profile corners, because path[1] and
        /// pts1[0..2] are read. The profile is first mapped through localCs, then turned about the
        /// Z axis and moved to each path point. The new vertices and faces are appended to this
        /// solid's existing Vertices and Faces lists.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void BuildSweptSurface(Point2DList corner, sdMatrix localCs, Point3DList path, List<int> parts)
        {
            int j, i;
            Point3DList nodes = new Point3DList();

            for (j = 0; j < corner.Count; j++)
            {
                nodes.Add(new Point3D(corner[j]));
            }
            localCs.TransFormPts(nodes, nodes.Count);


            int pts = nodes.Count;
            int totalSegs = path.Count;
            SolidMesh[] vertexSeg = new SolidMesh[pts];
            // Three edge sets per profile corner are allocated, but the code below only reads the
            // set at i * 2 + 1 % pts. The 1 % pts is evaluated first, so for pts > 1 that is set
            // 2i + 1, which always falls inside the 3 * pts array.
            EdgeSet[] ptrSeg = new EdgeSet[pts * 3];

            for (j = 0; j < vertexSeg.Length; j++)
                vertexSeg[j] = new SolidMesh();

            for (j = 0; j < ptrSeg.Length; j++)
                ptrSeg[j] = new EdgeSet();



            Point3D cornerTopPt = new Point3D(0.0, 0.0, 1.0);
            Point3D cornerBotPt = new Point3D(0.0, 0.0, -1.0);

            Point3DList obj = new Point3DList();

            sdMatrix refMatrix = new sdMatrix();

            //find the first
            Point3DList pts1 = new Point3DList(nodes);
            // The start section faces across the first segment: the profile is turned by that
            // segment's FindAngle value plus 90, then moved to path[0].
            Point3D lineD = path[1] - path[0];
            double ang = sdMath.FindAngle(lineD);

            refMatrix.SetIdentity();
            refMatrix.Rotate(new Point3D(0.0, 0.0, 1.0), new Point3D(0, 0, 0), ang + 90);
            refMatrix.Translate(path[0].x, path[0].y, path[0].z);
            refMatrix.TransFormPts(pts1, pts1.Count);

            // The start cap normal comes from the first three transformed corners, so those
            // corners must not be collinear.
            cornerTopPt = sdMath.Normal(new Point3D[] { pts1[0], pts1[1], pts1[2] });
            obj.AddRange(pts1);

            for (j = 1; j < path.Count - 1; j++)
            {
                //find segment one
                Point3D ln11 = path[j - 1] - path[j];
                Point3D ln12 = path[j + 1] - path[j];
                double ang11 = sdMath.FindAngle(ln11);
                double ang12 = sdMath.FindAngle(ln12);
                // At an inner point the section follows the mean of the two neighbouring segment
                // angles. For example, angles of 180 and 90 give 135, the bisector of that corner.
                ang = (ang11 + ang12) / 2.0;

                Point3D obj1PtBeforeRotate;
                // This is corner 0 of the section placed just before this one, since each section
                // takes nodes.Count consecutive entries in obj.
                obj1PtBeforeRotate = obj[nodes.Count * (j - 1)];
                //check if rotation is correct
                Point3D obj1ptAfter;
                Point3D obj1ptAfter2;
                obj1ptAfter = nodes[0];
                obj1ptAfter2 = nodes[0];


                refMatrix.SetIdentity();
                refMatrix.Rotate(new Point3D(0.0, 0.0, 1.0), new Point3D(0, 0, 0), ang);
                refMatrix.Translate(path[j].x, path[j].y, path[j].z);
                refMatrix.TransFormPts(ref obj1ptAfter);


                refMatrix.SetIdentity();
                refMatrix.Rotate(new Point3D(0.0, 0.0, 1.0), new Point3D(0, 0, 0), ang - 180);
                refMatrix.Translate(path[j].x, path[j].y, path[j].z);
                refMatrix.TransFormPts(ref obj1ptAfter2);


                Line2D lc = new Line2D(path[j], path[j - 1]);


                // Corner 0, turned by the bisector angle, is compared with the previous section's
                // corner 0 against the line through path[j] and path[j - 1]. If the product of
                // their signed distances is not positive, they are on opposite sides or on the
                // line, and the section is turned a further 180 degrees so it does not flip over.
                if (lc.PerpendicularDist(new Point2D(obj1ptAfter)) * lc.PerpendicularDist(new Point2D(obj1PtBeforeRotate)) > 0.0)
                {
                    //do nothing
                }
                else
                {
                    ang -= 180.0;
                }

                pts1 = new Point3DList(nodes);

                refMatrix.SetIdentity();
                refMatrix.Rotate(new Point3D(0.0, 0.0, 1.0), new Point3D(0, 0, 0), ang);
                refMatrix.Translate(path[j].x, path[j].y, path[j].z);
                refMatrix.TransFormPts(pts1, pts1.Count);
                obj.AddRange(pts1);
            }

            pts1 = new Point3DList(nodes);

            lineD = path[path.Count - 1] - path[path.Count - 2];
            ang = sdMath.FindAngle(lineD);

            refMatrix.SetIdentity();
            refMatrix.Rotate(new Point3D(0.0, 0.0, 1.0), new Point3D(0, 0, 0), ang + 90);
            refMatrix.Translate(path[path.Count - 1].x, path[path.Count - 1].y, path[path.Count - 1].z);
            refMatrix.TransFormPts(pts1, pts1.Count);
            obj.AddRange(pts1);
            cornerBotPt = sdMath.Normal(new Point3D[] { pts1[0], pts1[1], pts1[2] });
            // Sections sit one after another in obj, with section r at obj[pts * r] to obj[pts * r
            // + pts - 1]. This loop regroups them by corner, so vertexSeg[i] runs along the path.
            // With pts = 4 and three path points, corner 1 takes obj[1], obj[5] and obj[9].
            for (i = 0; i < pts; i++)
            {
                for (int r = 0; r < totalSegs; r++)
                {
                    Point3D sec = obj[i + pts * r];
                    sd3dVertex vert = new sd3dVertex(sec.To3DRat, this);
                    Vertices.Add(vert);
                    vertexSeg[i].Points.Add(sec);
                    vertexSeg[i].Vertices.Add(vert);
                }

                // Index is set to the rail length, which is the number of path points.
                vertexSeg[i].Index = totalSegs;
            }

            BuildRevolvedTopology(pts, vertexSeg, ptrSeg, false);


            // Each edge index listed in parts is flagged on every profile corner's edge set. An
            // index that is out of range for that set throws.
            for (j = pts - 1; j >= 0; j--)
            {
                for (i = 0; i < parts.Count; i++)
                {
                    ptrSeg[j * 2 + 1 % pts].Edges[parts[i]].Flagged = true;
                }
            }
            List<sd3dFace> newFaces = new List<sd3dFace>();

            sd3dFace newFace = new sd3dFace();
            newFaces.Add(newFace);

            // The start cap uses the first vertex of each rail in corner order, and the first edge
            // of each set with the forward flag true.
            for (i = 0; i < pts; i++)
            {
                newFace.AddVertex(vertexSeg[i].Vertices[0]);
                newFace.AddEdgePointer(ptrSeg[i * 2 + 1 % pts].Edges[0], true);
                ptrSeg[i * 2 + 1 % pts].Edges[0].Flagged = true;
            }

            Point3DRat normalN;

            normalN = cornerTopPt.To3DRat;
            newFace.CalculatePlaneFromNormal(normalN);
            newFace.OwnerSolid = this;
            newFace.ProjectVerticesOntoPlane();

            newFace = new sd3dFace();
            newFaces.Add(newFace);

            // The end cap walks the corners in reverse, using each rail's last vertex and each
            // set's last edge with the flag false. This gives it the opposite winding to the start
            // cap.
            for (i = pts - 1; i >= 0; i--)
            {
                int highest = ptrSeg[i * 2 + 1 % pts].Edges.Count;
                newFace.AddVertex(vertexSeg[i].Vertices[vertexSeg[i].Vertices.Count - 1]);
                newFace.AddEdgePointer(ptrSeg[i * 2 + 1 % pts].Edges[highest - 1], false);
                ptrSeg[i * 2 + 1 % pts].Edges[highest - 1].Flagged = true;
            }

            normalN = cornerBotPt.To3DRat;
            newFace.CalculatePlaneFromNormal(normalN);
            newFace.OwnerSolid = this;
            newFace.ProjectVerticesOntoPlane();

            // At this point Faces holds only the side faces; the caps are added after this loop.
            // Each side face gets a display face that lists every vertex once, plus its edge
            // pointers.
            for (i = 0; i < Faces.Count; i++)
            {
                Faces[i].OwnerSolid = this;
                Faces[i].BuildDisplayFace();

                DisplayFaceCsRat ss = new DisplayFaceCsRat();
                Faces[i].DisplayFaceList.Add(ss);

                int Z = Faces[i].VertexList.Count;

                for (j = 0; j < Z; j++)
                {
                    ss.AddVertexOnce(Faces[i].VertexList[j]);
                }
                ss.EdgePointers.AddRange(Faces[i].EdgePointers2);
            }

            // The caps get the same display face setup, but without BuildDisplayFace.
            for (i = 0; i < newFaces.Count; i++)
            {
                newFaces[i].OwnerSolid = this;
                DisplayFaceCsRat ss = new DisplayFaceCsRat();
                newFaces[i].DisplayFaceList.Add(ss);

                int Z = newFaces[i].VertexList.Count;

                for (j = 0; j < Z; j++)
                {
                    ss.AddVertexOnce(newFaces[i].VertexList[j]);
                }

                ss.EdgePointers.AddRange(newFaces[i].EdgePointers2);
            }
            // Bounds and triangles are refreshed only once every face, including the caps, is in
            // Faces.
            Faces.AddRange(newFaces);
            UpdateBounds();
            RebuildTriangles();
            return;
        }

        #region Correction
        /// <summary>
        /// Rounds every point in place to three decimal places. Math.Round's default rounds
        /// midpoints to the even digit, and 2.71828 becomes 2.718.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void RoundPoints(Point3DList ptList)
        {
            int decimalPlace = 3;

            for (int i = 0; i < ptList.Count; i++)
            {
                ptList[i] = new Point3D(Math.Round(ptList[i].x, decimalPlace), Math.Round(ptList[i].y, decimalPlace), Math.Round(ptList[i].z, decimalPlace));
            }

            return;
        }

        /// <summary>
        /// Does the same rounding as RoundPoints, applied to a plain List&lt;Point3D&gt;.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void RoundPointItems(List<Point3D> ptList)
        {
            int decimalPlace = 3;

            for (int i = 0; i < ptList.Count; i++)
            {
                ptList[i] = new Point3D(Math.Round(ptList[i].x, decimalPlace), Math.Round(ptList[i].y, decimalPlace), Math.Round(ptList[i].z, decimalPlace));
            }

            return;
        }
        
        #endregion Correction

        /// <summary>
        /// This variant orients each section in the plane of its path corner rather than by a turn
        /// about Z alone. Profile corners are used as given: localCs does not transform them, and
        /// it is overwritten as a working matrix at each inner point. The path list is reduced in
        /// place first, and at least three points must remain, because path[path.Count - 3] is
        /// read.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void BuildRefinedSweptSurface(Point2DList corner, sdMatrix localCs, Point3DList path, List<int> parts)
        {
            // Straight runs are thinned before totalSegs is read, so the section count matches the
            // reduced path.
            sdMath.RemoveStraightRedundantPts(path);

            int j, i;

            Point3DList nodes = new Point3DList();

            for (j = 0; j < corner.Count; j++)
            {
                nodes.Add(new Point3D(corner[j]));
            }

            int pts = nodes.Count;
            int totalSegs = path.Count;
            SolidMesh[] vertexSeg = new SolidMesh[pts];
            EdgeSet[] ptrSeg = new EdgeSet[pts * 3];

            for (j = 0; j < vertexSeg.Length; j++)
                vertexSeg[j] = new SolidMesh();

            for (j = 0; j < ptrSeg.Length; j++)
                ptrSeg[j] = new EdgeSet();

            Point3D ln11 = new Point3D();
            Point3D ln12 = new Point3D();
            sdMatrix matrix1 = new sdMatrix();

            double ang = 0.0;
            sdPlane plane1 = new sdPlane();
            sdPlane plane2 = new sdPlane();

            Point3D cornerTopPt = new Point3D(0, 0, 1);
            Point3D cornerBotPt = new Point3D(0, 0, -1);

            Point3DList obj = new Point3DList();
            Point3D[] triplet = new Point3D[3];
            Point3D tempPt2 = new Point3D();
            sdMatrix refMatrix = new sdMatrix();

            //find the first
            Point3DList pts1 = new Point3DList(nodes);
            Point3D lineD = path[1] - path[0];
            sdMath.GetMatrixDxf(lineD, refMatrix);

            refMatrix.Translate(path[0].x, path[0].y, path[0].z);
            refMatrix.TransFormPts(pts1, pts1.Count);
            // The +Z point goes through the same start matrix and is then normalized to give the
            // start cap normal.
            refMatrix.TransFormPts(ref cornerTopPt);
            cornerTopPt.Normalize();
            obj.AddRange(pts1);


            for (j = 1; j < path.Count - 1; j++)
            {
                //find segment one
                triplet[0] = path[j - 1];
                triplet[1] = path[j];
                triplet[2] = path[j + 1];

                ln11 = path[j - 1] - path[j];
                ln12 = path[j + 1] - path[j];

                tempPt2 = new Point3D();
                // The cross product of the two segment directions is the normal of the plane the
                // corner lies in. Its matrix, inverted, brings the three corner points into that
                // plane's frame so FindAngle can measure them there.
                tempPt2.crossProd(ln12, ln11);

                sdMath.GetMatrixDxf(tempPt2, localCs);
                matrix1 = localCs.Inverse();
                matrix1.TransFormPts(triplet);

                ln11 = triplet[0] - triplet[1];
                ln12 = triplet[2] - triplet[1];

                double ang11 = sdMath.FindAngle(ln11);
                double ang12 = sdMath.FindAngle(ln12);
                ang = (ang11 + ang12) / 2.0;

                Point3D obj1PtBeforeRotate;
                obj1PtBeforeRotate = obj[nodes.Count * (j - 1)];
                matrix1.TransFormPts(ref obj1PtBeforeRotate);

                sdMatrix rMat = new sdMatrix();
                Point3D px1 = Point3D.UnitX;

                // plane1 holds the incoming segment and the corner normal. plane2 holds the
                // incoming segment and a direction perpendicular to it within the corner plane.
                plane1.Set(path[j - 1], path[j], path[j] + tempPt2);
                Point3D newOrigin = new Point3D();
                newOrigin.crossProd(path[j - 1] - path[j], tempPt2);
                plane2.Set(path[j - 1], path[j], path[j] + newOrigin);

                px1 = Point3D.UnitX;
                rMat.SetIdentity();

                // Angles above 180 are reduced by a full turn before the rotation below, so the
                // profile is turned the shorter way.
                if (ang > 180)
                    ang -= 360.0;
                rMat.Rotate(Point3D.Zero, Point3D.UnitZ, -ang);

                // The X axis is carried into the corner frame and turned by the bisector angle.
                // Its cross product with the corner normal, rMatX, sets how the section is
                // oriented.
                localCs.TransFormPts(ref px1);
                rMat.TransFormPts(ref px1);
                pts1 = new Point3DList(nodes);

                refMatrix.SetIdentity();

                Point3D rMatX = new Point3D();
                rMatX.crossProd(px1, tempPt2);

                sdMath.GetMatrixDxf(rMatX, refMatrix);
                refMatrix.Translate(path[j].x, path[j].y, path[j].z);
                refMatrix.TransFormPts(pts1, pts1.Count);

                // A section has twisted if any matching corner, except the last, changes side of
                // plane1 or plane2 between the previous section and this one. A product of exactly
                // zero does not count. Each failed check turns the section 90 degrees about the
                // axis through path[j] along rMatX. Four tries add up to a full turn, and the
                // section from the last try is kept either way.
                for (int attempt = 0; attempt < 4; attempt++)
                {
                    bool crossed = false;

                    for (i = 0; i < pts1.Count - 1; i++)
                    {
                        double prevDist = plane1.DisFromPlane(obj[nodes.Count * (j - 1) + i]);
                        double newDist = plane1.DisFromPlane(pts1[i]);
                        if (prevDist * newDist < 0.0)
                        {
                            crossed = true;
                            break;
                        }

                        prevDist = plane2.DisFromPlane(obj[nodes.Count * (j - 1) + i]);
                        newDist = plane2.DisFromPlane(pts1[i]);
                        if (prevDist * newDist < 0.0)
                        {
                            crossed = true;
                            break;
                        }
                    }

                    if (!crossed)
                        break;

                    refMatrix.SetIdentity();
                    refMatrix.Rotate(path[j], path[j] + rMatX, 90.0);
                    refMatrix.TransFormPts(pts1, pts1.Count);
                }

                obj.AddRange(pts1);
            }

            pts1 = new Point3DList(nodes);
            lineD = path[path.Count - 1] - path[path.Count - 2];
            lineD.Normalize();
            sdMath.GetMatrixDxf(lineD, refMatrix);
            
            refMatrix.Translate(path[path.Count - 1].x, path[path.Count - 1].y, path[path.Count - 1].z);

            refMatrix.TransFormPts(pts1, pts1.Count);

            cornerBotPt = sdMath.Normal(new Point3D[] { pts1[0], pts1[1], pts1[2] });

            // The end cap has its own test plane, built from the last corner of the path.
            ln11 = path[path.Count - 3] - path[path.Count - 2];
            ln12 = path[path.Count - 1] - path[path.Count - 2];
            tempPt2 = new Point3D();
            tempPt2.crossProd(ln12, ln11);
            plane1.Set(path[path.Count - 1], path[path.Count - 2], path[path.Count - 2] + tempPt2);

            for (int attempt = 0; attempt < 4; attempt++)
            {
                bool crossed = false;

                for (i = 0; i < pts1.Count - 1; i++)
                {
                    // After the loop above, j equals path.Count - 1, so this reads the previously
                    // added section, which is the one at the second-to-last point.
                    double prevDist = plane1.DisFromPlane(obj[nodes.Count * (j - 1) + i]);
                    double newDist = plane1.DisFromPlane(pts1[i]);
                    if (prevDist * newDist < 0.0)
                    {
                        crossed = true;
                        break;
                    }
                }

                if (!crossed)
                    break;

                refMatrix.SetIdentity();
                // Failed checks here turn the end section 90 degrees about the final segment.
                refMatrix.Rotate(path[path.Count - 2], path[path.Count - 1], 90.0);
                refMatrix.TransFormPts(pts1, pts1.Count);
            }

            obj.AddRange(pts1);

            // Rails, edge flags, caps and display faces are built in the same way as in
            // BuildSweptSurface.
            for (i = 0; i < pts; i++)
            {
                for (int r = 0; r < totalSegs; r++)
                {
                    Point3D sec = obj[i + pts * r];
                    sd3dVertex vert = new sd3dVertex(new Point3DRat(sec), this);
                    Vertices.Add(vert);
                    vertexSeg[i].Points.Add(sec);
                    vertexSeg[i].Vertices.Add(vert);
                }

                vertexSeg[i].Index = totalSegs;
            }

            BuildRevolvedTopology(pts, vertexSeg, ptrSeg, false);
            for (j = pts - 1; j >= 0; j--)
            {
                for (i = 0; i < parts.Count; i++)
                {
                    ptrSeg[j * 2 + 1 % pts].Edges[parts[i]].Flagged = true;
                }
            }
            List<sd3dFace> newFaces = new List<sd3dFace>();

            sd3dFace newFace = new sd3dFace();
            newFaces.Add(newFace);

            for (i = 0; i < pts; i++)
            {
                newFace.AddVertex(vertexSeg[i].Vertices[0]);
                newFace.AddEdgePointer(ptrSeg[i * 2 + 1 % pts].Edges[0], true);
                ptrSeg[i * 2 + 1 % pts].Edges[0].Flagged = true;
            }

            Point3DRat normalN;
            normalN = new Point3DRat(cornerTopPt);
            newFace.CalculatePlaneFromNormal(normalN);
            newFace.OwnerSolid = this;
            newFace.ProjectVerticesOntoPlane();

            newFace = new sd3dFace();
            newFaces.Add(newFace);

            for (i = pts - 1; i >= 0; i--)
            {
                int highest = ptrSeg[i * 2 + 1 % pts].Edges.Count;
                newFace.AddVertex(vertexSeg[i].Vertices[vertexSeg[i].Vertices.Count - 1]);
                newFace.AddEdgePointer(ptrSeg[i * 2 + 1 % pts].Edges[highest - 1], false);
                ptrSeg[i * 2 + 1 % pts].Edges[highest - 1].Flagged = true;
            }

            normalN = cornerBotPt.To3DRat;
            newFace.CalculatePlaneFromNormal(normalN);
            newFace.OwnerSolid = this;
            newFace.ProjectVerticesOntoPlane();

            for (i = 0; i < Faces.Count; i++)
            {
                Faces[i].OwnerSolid = this;
                Faces[i].BuildDisplayFace();

                DisplayFaceCsRat ss = new DisplayFaceCsRat();

                Faces[i].DisplayFaceList.Add(ss);

                int Z = Faces[i].VertexList.Count;

                for (j = 0; j < Z; j++)
                {
                    ss.AddVertexOnce(Faces[i].VertexList[j]);
                }

                ss.EdgePointers.AddRange(Faces[i].EdgePointers2);
            }

            for (i = 0; i < newFaces.Count; i++)
            {
                newFaces[i].OwnerSolid = this;
                DisplayFaceCsRat ss = new DisplayFaceCsRat();

                newFaces[i].DisplayFaceList.Add(ss);

                int Z = newFaces[i].VertexList.Count;


                for (j = 0; j < Z; j++)
                {
                    ss.AddVertexOnce(newFaces[i].VertexList[j]);
                }

                ss.EdgePointers.AddRange(newFaces[i].EdgePointers2);
            }
            Faces.AddRange(newFaces);

            UpdateBounds();
            RebuildTriangles();
            return;
        }
        #endregion

        /// <summary>
        /// Sets the Index of each edge, the FaceId of each face and the Id of each vertex to its
        /// list position, and clears their per-operation state. Every face is also pointed back at
        /// this solid as owner and source.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void RebuildIndices()
        {
            int i;

            for (i = 0; i < Edges.Count; i++)
            {
                Edges[i].Index = i;
                Edges[i].ResetState();
            }

            for (i = 0; i < Faces.Count; i++)
            {
                Faces[i].OwnerSolid = this;
                Faces[i].SourceSolid = this;
                Faces[i].ResetIntersectionState();
                Faces[i].FaceId = i;
            }

            for (i = 0; i < Vertices.Count; i++)
            {
                Vertices[i].Id = i;
                Vertices[i].ResetFlags();
            }
        }

        /// <summary>
        /// An empty vertex list leaves the previous bounds untouched. The else-if is enough because
        /// max never drops below min, so a value above max cannot also be below min. For example,
        /// vertices (0,0,0) and (2,4,0) give a centre of (1,2,0) and a radius of about 2.236.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void UpdateBounds()
        {
            if (Vertices.Count == 0)
                return;
            maxBoundPoint = Vertices[0].Point;
            minBoundPoint = Vertices[0].Point;

            for (int i = 1; i < Vertices.Count; i++)
            {
                Point3D v1 = Vertices[i].Point;
                if (maxBoundPoint.x < v1.x)
                    maxBoundPoint.x = v1.x; 
                else if (minBoundPoint.x > v1.x)
                    minBoundPoint.x = v1.x;
                if (maxBoundPoint.y < v1.y)
                    maxBoundPoint.y = v1.y; 
                else if (minBoundPoint.y > v1.y)
                    minBoundPoint.y = v1.y;
                if (maxBoundPoint.z < v1.z)
                    maxBoundPoint.z = v1.z; 
                else if (minBoundPoint.z > v1.z)
                    minBoundPoint.z = v1.z;
            }

            middlePoint = maxBoundPoint.midPoint(minBoundPoint);
            BoundingSphereRadius = middlePoint.Distance(maxBoundPoint);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        #region virtual drawing method
        internal override void RenderGeometry(IRenderer render)
        {
            // Frozen solids, and solids not visible in this renderer, draw nothing.
            if (Frozen)
                return;

            if (!IsVisibleIn(render))
                return;

            // Lighting is on only for the shaded and smooth modes and is turned off again before
            // any wireframe drawing. With PrintTraditional the triangles are drawn one by one
            // instead of through the GouraudObject path.
            if (ShadedOn || GouraudOn)
            {
                render.EnableLight();
                
                if (ShadedOn || GouraudOn)
                {
                    SetMaterialColor(render);
                }

                if (ShadedOn)
                {
                    if (render.PrintTraditional)
                    {
                        for (int v = 0; v < Triangles.Count; v++)
                        {
                            Triangles[v].DrawFilledPolygon(this, render);
                        }
                    }
                    else
                        ((Drawing2.GouraudObject)this).DrawShadedObj(render);
                }
                else if (GouraudOn)
                {
                    if (render.PrintTraditional)
                    {
                        for (int v = 0; v < Triangles.Count; v++)
                        {
                            Triangles[v].DrawSmoothPolygon(this, render);
                        }
                    }
                    else
                        ((Drawing2.GouraudObject)this).DrawGouroundObj(render);
                }
                
                render.DisableLight();
            }

            // When wireframe is on over shading, edges are drawn in black. The line width is set
            // only from 1.5 up, and the method returns so the XOR path below is skipped.
            if (WireFrameOn)
            {
                if (ShadedOn || GouraudOn)
                {
                    render.DisableLight();
                    render.Set2DColor(new float[] { 0f, 0f, 0f, 1f });

                    if (PenWidth >= 1.5)
                        render.SetLineWidth(PenWidth);

                    DrawWireframe();
                    if (DrawTriangleEdges)
                    {
                        for (int s = 0; s < Triangles.Count; s++)
                        {
                            Triangles[s].DrawOutline(this, render);
                        }
                    }
                    return;
                }
            }

            // This block is reached with wireframe on only when no shading is active. It draws
            // edges in the line colour using the XOR background colour.
            if (WireFrameOn)
            {
                render.DisableLight();
                render.SetXORBackgroundColor(LineColor._colorOgl);
                DrawWireframe();
                if (DrawTriangleEdges)
                {
                    for (int g = 0; g < Triangles.Count; g++)
                    {
                        Triangles[g].DrawOutline(this, render);
                    }
                }
            }
        }
        #endregion methods
        
        /// <summary>
        /// Copies face geometry to objSolid by list position, so objSolid must hold at least as
        /// many faces, in the same order. The target's vertices are renumbered and refreshed first.
        /// The target's triangle list is then rebuilt from its faces, and each source face's centre
        /// is recomputed and shared with the matching target face. The flags at the end are set the
        /// same way RebuildTriangles sets them.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void CopyTopologyTo(sd3dSolid objSolid)
        {
            objSolid.Triangles.Clear();

            int i;
            for (i = 0; i < objSolid.Vertices.Count; i++)
            {
                objSolid.Vertices[i].Id = i;
                objSolid.Vertices[i].UpdatePoint();
            }

            List<float> rndList = new List<float>();

            for (i = 0; i < Faces.Count; i++)
            {
                Faces[i].CopyGeometryTo(objSolid.Faces[i]);

                objSolid.Triangles.AddRange(objSolid.Faces[i].Triangles);

                Faces[i].CenterPoint = Faces[i].ComputeCenterRat().To3D;
                objSolid.Faces[i].CenterPoint = Faces[i].CenterPoint;
            }
            objSolid.colorData = rndList.ToArray();

            objSolid.NeedsRebuild = true;
            objSolid.IsSeparated = true;
            objSolid.smoothNormalsDirty = true;
            objSolid.IsCached = true;
        }

        /// <summary>
        /// Each vertex is renumbered and refreshed before any non-identity Transform is applied to
        /// its point, so the transform acts on the refreshed position. The triangle list is then
        /// rebuilt from scratch out of each face's triangulation. The method returns true on every
        /// path.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool RebuildTriangles()
        {
            
            Triangles.Clear();

            bool doMatrix = false;
            if (!Transform.IsIdentity())
            {
                doMatrix = true;
            }

            int i;
            for (i = 0; i < Vertices.Count; i++)
            {
                Vertices[i].Id = i;
                Vertices[i].UpdatePoint();

                if (doMatrix)
                {
                    Transform.TransFormPts(ref Vertices[i].Point);
                }
            }

            List<float> rndList = new List<float>();
            for (i = 0; i < Faces.Count; i++)
            {
                List<Triangle3d> faceTriangles = Faces[i].Triangulate();
                Triangles.AddRange(faceTriangles);
            }

            colorData = rndList.ToArray();
            NeedsRebuild = true;
            IsSeparated = true;
            smoothNormalsDirty = true;
            IsCached = true;
            

            return true;
        }

        #region vertice helper calculations
        /// <summary>
        /// An empty solid returns new Point3D(0). Otherwise a new Point3D is built from the first
        /// vertex's point.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Point3D GetFirstPoint()
        {
            if (Vertices.Count == 0)
                return new Point3D(0);

            return new Point3D(Vertices[0].Point);
        }
        #endregion
    }
}
